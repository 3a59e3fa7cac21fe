namespace Mirorio
{
	/// <summary>
	/// A Planet.
	/// </summary>
	/// <remarks>
	/// A planet is like a base with a bit more gravity. Right now planets are anihilated when flown into. This might change in future versions of Mirorio.
	/// </remarks>
	public class Planet : SteadyUnit
	{
		internal Planet( Packet packet ) : base( packet )
		{
		}
	}
}
