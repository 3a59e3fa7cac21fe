using System;

namespace Mirorio
{
	/// <summary>
	/// A region of a universe as its administrators set it: the team it belongs to, its name, its
	/// rectangle and the rules inside it. Change the values and set Universe.Locations to send them.
	/// </summary>
	public class AdministrativeLocation
	{
		public Team Team;
		public String Name;
		public Single Left;
		public Single Top;
		public Single Right;
		public Single Bottom;
		public Boolean CantShoot;
		public Boolean CantCreateStarbase;
		public Boolean CantEnergy;
		public Boolean Spawn;
		public Byte ProtectiveMissionScore;

		public AdministrativeLocation( Team team, String name, Single left, Single top, Single right, Single bottom, Boolean cantShoot, Boolean cantCreateStarbase, Boolean cantEnergy, Boolean spawn, Byte protectiveMissionScore )
		{
			Team = team;
			Name = name;
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
			CantShoot = cantShoot;
			CantCreateStarbase = cantCreateStarbase;
			CantEnergy = cantEnergy;
			Spawn = spawn;
			ProtectiveMissionScore = protectiveMissionScore;
		}

		/// <summary>
		/// A packet holding the 11 values in the order of the constructor.
		/// </summary>
		internal Packet AdminPacket
		{
			get
			{
				Packet packet = new Packet();

				packet.Datas.Add( (Byte)Team );
				packet.Datas.Add( Name );
				packet.Datas.Add( Left );
				packet.Datas.Add( Top );
				packet.Datas.Add( Right );
				packet.Datas.Add( Bottom );
				packet.Datas.Add( CantShoot );
				packet.Datas.Add( CantCreateStarbase );
				packet.Datas.Add( CantEnergy );
				packet.Datas.Add( Spawn );
				packet.Datas.Add( ProtectiveMissionScore );

				return packet;
			}
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
