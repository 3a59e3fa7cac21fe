/*
 * A steady unit type built from a received packet, with no members of its own.
 */
namespace Mirorio
{
	public class BlackHole : SteadyUnit
	{
		internal BlackHole( Packet packet ) : base( packet )
		{
		}
	}
}
