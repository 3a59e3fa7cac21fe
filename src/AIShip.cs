/*
 * Another AIUnit kind adding nothing; the packet passes straight to AIUnit's constructor.
 */
namespace Mirorio
{
	public class AIShip : AIUnit
	{
		internal AIShip( Packet packet ) : base( packet )
		{
		}
	}
}
