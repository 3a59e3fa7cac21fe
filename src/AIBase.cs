/*
 * Adds nothing to AIUnit: its packet goes unchanged to AIUnit's constructor.
 */
namespace Mirorio
{
	public class AIBase : AIUnit
	{
		internal AIBase( Packet packet ) : base( packet )
		{
		}
	}
}
