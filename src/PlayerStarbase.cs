/*
 * No members of its own; PlayerShip's constructor reads the whole packet.
 */
namespace Mirorio
{
	public class PlayerStarbase : PlayerShip
	{
		internal PlayerStarbase( Packet packet, Connector connector ) : base( packet, connector )
		{
		}
	}
}
