using System;

namespace Mirorio
{
	/// <summary>
	/// A target of a mission, held by a team. Entry 9 is its sequence number; built with a
	/// connector, the first read of it sends the one notice for course-tracking flag 4.
	/// </summary>
	public class MissionTarget : TeamUnit
	{
		private Int32 sequenceNumber;
		private Connector connector;

		internal MissionTarget( Packet packet ) : base( packet )
		{
			sequenceNumber = (Int32)packet.Datas[9];
		}

		internal MissionTarget( Packet packet, Connector connector ) : this( packet )
		{
			this.connector = connector;
		}

		public Int32 SequenceNumber
		{
			get
			{
				if ( connector != null && connector.CourseTracking[4] )
				{
					connector.CourseTracking[4] = false;

					Packet packet = new Packet();
					packet.PathB = 4;
					packet.Ship = 4;
					connector.SendUnflushed( packet );
				}

				return sequenceNumber;
			}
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
