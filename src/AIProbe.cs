/*
 * An AIUnit subtype built from a received packet, with no members of its own.
 */
namespace Mirorio
{
	public class AIProbe : AIUnit
	{
		internal AIProbe( Packet packet ) : base( packet )
		{
		}
	}
}
