/*
 * Adds nothing to PlayerShip, whose constructors do all the reading.
 */
namespace Mirorio
{
	public class PlayerProbe : PlayerShip
	{
		internal PlayerProbe( Packet packet, Connector connector ) : base( packet, connector )
		{
		}
	}
}
