using System;

namespace Mirorio
{
	/// <summary>
	/// A player's unit as View and Scan see it. Entry 9 is the unit's slot, entry 10 the player's
	/// account id; both are resolved through the connector as Shot does. PlayerProbe and
	/// PlayerStarbase are read the same way.
	/// </summary>
	public class PlayerShip : TeamUnit
	{
		public readonly Account Account;
		public readonly ControllableInfo ControllableInfo;

		internal PlayerShip( Packet packet, Connector connector )
			: base( packet )
		{
			if ( packet.Datas[10] != null )
			{
				this.Account = connector.accounts[(UInt16)packet.Datas[10]];

				if ( this.Account != null )
					ControllableInfo = this.Account.controllables[(Byte)packet.Datas[9]];
			}
		}
	}
}
