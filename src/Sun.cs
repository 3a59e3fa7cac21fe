/*
 * A steady unit whose packet datum 10 holds its coronas as 8-byte records. When built with a
 * connector, its Position is built with that connector. Also, the first read of Coronas or
 * CoronaRadius while course-tracking flag 3 is set clears the flag and queues an unflushed info
 * request for ship 3.
 */
using System;
using System.Collections.Generic;

namespace Mirorio
{
	public class Sun : SteadyUnit
	{
		private Connector connector;
		private List<SunCorona> coronas = new List<SunCorona>();

		internal Sun( Packet packet ) : base( packet )
		{
			Byte[] data = (Byte[])packet.Datas[10];

			// A length that is not a multiple of 8 leaves the list empty, while 24 bytes give
			// three coronas.
			if ( data.Length % 8 == 0 )
				for ( int pos = 0; pos < data.Length; pos += 8 )
				{
					Byte[] segment = new Byte[8];

					Array.Copy( data, pos, segment, 0, 8 );

					coronas.Add( new SunCorona( segment ) );
				}
		}

		internal Sun( Packet packet, Connector connector ) : base( packet )
		{
			Byte[] data = (Byte[])packet.Datas[10];

			if ( data.Length % 8 == 0 )
				for ( int pos = 0; pos < data.Length; pos += 8 )
				{
					Byte[] segment = new Byte[8];

					Array.Copy( data, pos, segment, 0, 8 );

					coronas.Add( new SunCorona( segment ) );
				}

			this.connector = connector;
		}

		public override Vector Position
		{
			get
			{
				// Without a connector, the position is wrapped without one.
				if ( connector == null )
					return new Vector( position );

				return new Vector( position, connector );
			}
		}

		public List<SunCorona> Coronas
		{
			get
			{
				if ( connector != null && connector.CourseTracking[3] )
				{
					connector.CourseTracking[3] = false;

					Packet packet = new Packet();
					packet.PathB = 4; // controllable / info
					packet.Ship = 3;
					connector.SendUnflushed( packet );
				}

				// A copy is returned, so callers cannot change the stored list.
				return new List<SunCorona>( coronas );
			}
		}

		public Single CoronaRadius
		{
			get
			{
				if ( connector != null && connector.CourseTracking[3] )
				{
					connector.CourseTracking[3] = false;

					Packet packet = new Packet();
					packet.PathB = 4; // controllable / info
					packet.Ship = 3;
					connector.SendUnflushed( packet );
				}

				// Uses the last corona's radius, or the sun's own Radius when there are no
				// coronas.
				if ( coronas.Count > 0 )
					return coronas[coronas.Count - 1].Radius;

				return Radius;
			}
		}
	}
}
