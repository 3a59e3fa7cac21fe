/*
 * Decodes one 8-byte corona record with BinaryReader as two little-endian floats, radius first and
 * then energy offset.
 */
using System;
using System.IO;

namespace Mirorio
{
	public class SunCorona
	{
		private Single radius;
		private Single energyOffset;

		internal SunCorona( Byte[] data )
		{
			using ( MemoryStream stream = new MemoryStream( data ) )
			{
				BinaryReader reader = new BinaryReader( stream );

				radius = reader.ReadSingle();
				energyOffset = reader.ReadSingle();

				reader.Close();
			}
		}

		public Single Radius
		{
			get
			{
				return radius;
			}
		}

		public Single EnergyOffset
		{
			get
			{
				return energyOffset;
			}
		}
	}
}
