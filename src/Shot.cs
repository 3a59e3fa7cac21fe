/*
 * A team unit decoded from a packet, which finds its originator through the connector's accounts
 * and their controllable slots.
 */
using System;

namespace Mirorio
{
	public class Shot : TeamUnit
	{
		public readonly ControllableInfo Originator;
		public readonly Account Account;
		public readonly String originatorName;
		public readonly Single Load;
		public readonly Int32 Time;

		internal Shot( Packet packet, Connector connector )
			: base( packet )
		{
			// Datas[9] holds either a name string or a byte slot index into the account's
			// controllables.
			if ( packet.Datas[9] == null || packet.Datas[9] is String )
				originatorName = (String)packet.Datas[9];

			if ( packet.Datas[10] != null )
			{
				this.Account = connector.accounts[(UInt16)packet.Datas[10]];

				if ( this.Account != null && packet.Datas[9] != null && packet.Datas[9] is Byte )
				{
					Originator = this.Account.controllables[(Byte)packet.Datas[9]];

					// If the slot is empty, originatorName stays null.
					if ( Originator != null )
						originatorName = Originator.Name;
				}
			}

			Load = (Single)packet.Datas[11];
			Time = (Int32)packet.Datas[12];
		}

		/// <summary>
		/// Shots never block scans.
		/// </summary>
		public override bool ScanBlocking
		{
			get
			{
				return false;
			}
		}
	}
}
