namespace Mirorio
{
	/// <summary>
	/// An explosion; it moves and ends by itself.
	/// </summary>
	public class Explosion : MobileUnit
	{
		internal Explosion( Packet packet, Connector connector ) : base( packet )
		{
		}

		public override bool Solid
		{
			get
			{
				return false;
			}
		}
	}
}
