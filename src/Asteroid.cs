/*
 * A SteadyUnit kind adding nothing; the packet passes straight to SteadyUnit's constructor.
 */
namespace Mirorio
{
	public class Asteroid : SteadyUnit
	{
		internal Asteroid( Packet packet ) : base( packet )
		{
		}
	}
}
