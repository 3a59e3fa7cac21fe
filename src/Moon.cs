namespace Mirorio
{
	public class Moon : SteadyUnit
	{
		internal Moon( Packet packet ) : base( packet )
		{
		}
	}
}
