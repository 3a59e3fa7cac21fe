/*
 * Builds a 32-byte machine fingerprint. Net, Disk and Generic each collect a fixed-size block,
 * from network interfaces, fixed drives and the operating environment respectively. Each falls
 * back to a zero-filled block of the same size if anything throws. Get packs the three blocks into
 * 31 bytes, appends an XOR check byte and returns the SHA-256 hash of the result.
 */
using System;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using System.IO;

namespace Mirorio
{
	static class GenHash
	{
		private static Byte[] BytesFromString( String str )
		{
			// Every two hex characters make one byte, so a six-character string gives three bytes.
			Byte[] retVal = new Byte[str.Length / 2];

			for ( int i = 0; i < str.Length; i += 2 )
				retVal[i / 2] = ByteFromString( str.Substring( i, 2 ) );

			return retVal;
		}

		private static Byte ByteFromString( String str )
		{
			Byte retVal = 0;
			str = str.ToUpper();

			// Digits map through '0'. Letters also subtract 7, the gap between '9' and 'A' in
			// ASCII, so "A" gives 10 and "3F" gives 3*16+15 = 63.
			if ( str[0] < 'A' )
				retVal += (Byte)( str[0] - '0' );
			else
				retVal += (Byte)( str[0] - 7 - '0' );

			retVal *= 16;

			if ( str[1] < 'A' )
				retVal += (Byte)( str[1] - '0' );
			else
				retVal += (Byte)( str[1] - 7 - '0' );

			return retVal;
		}

		/// <summary>
		/// Returns 10 bytes.
		/// </summary>
		private static Byte[] Net()
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter streamer = new BinaryWriter( stream );

			try
			{
				int count = 0;

				foreach ( NetworkInterface info in NetworkInterface.GetAllNetworkInterfaces() )
					if ( info.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
						info.NetworkInterfaceType == NetworkInterfaceType.Ethernet3Megabit ||
						info.NetworkInterfaceType == NetworkInterfaceType.FastEthernetFx ||
						info.NetworkInterfaceType == NetworkInterfaceType.FastEthernetT )
						if ( info.Id.Length == 38 )
						{
							count++;
							// Characters 1-2 and 33-36 of the interface Id give six hex
							// characters, which become three bytes.
							String bedit = info.Id.Substring( 1, 2 );
							bedit += info.Id.Substring( 33, 4 );
							streamer.Write( BytesFromString( bedit ) );

							// At most three interfaces are used.
							if ( count >= 3 )
								break;
						}

				// Each missing interface is padded with three zero bytes, so this part always
				// takes 9 bytes.
				for ( int i = 0; i < 3 - count; i++ )
					streamer.Write( new Byte[3] );

				// The count is written as a char, which takes one byte for 0 to 3 under
				// BinaryWriter's default UTF-8 encoding, bringing the block to 10 bytes.
				streamer.Write( (Char)count );

				streamer.Flush();
				stream.Flush();

				return stream.ToArray();
			}
			catch { }
			finally
			{
				try
				{
					streamer.Close();
					stream.Dispose();
				}
				catch { }
			}

			// Reached only when the try block threw.
			return new Byte[10];
		}

		/// <summary>
		/// Returns 10 bytes.
		/// </summary>
		private static Byte[] Disk()
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter streamer = new BinaryWriter( stream );

			try
			{
				int count = 0;

				foreach ( DriveInfo drive in DriveInfo.GetDrives() )
					if ( drive.DriveType == DriveType.Fixed )
					{
						count++;
						// Size in whole GiB, capped at 65535 to fit the UInt16 written below.
						long gig = drive.TotalSize / 1024 / 1024 / 1024;

						if ( gig > UInt16.MaxValue )
							gig = UInt16.MaxValue;

						// The first character of the root name plus the two-byte size make three
						// bytes per drive when that character is ASCII.
						if ( drive.RootDirectory.Name.Length > 0 )
							streamer.Write( drive.RootDirectory.Name[0] );
						else
							streamer.Write( (Byte)0 );

						streamer.Write( (UInt16)gig );

						if ( count >= 3 )
							break;
					}

				for ( int i = 0; i < 3 - count; i++ )
					streamer.Write( new Byte[3] );

				streamer.Write( (Char)count );

				streamer.Flush();
				stream.Flush();

				return stream.ToArray();
			}
			catch { }
			finally
			{
				try
				{
					streamer.Close();
					stream.Dispose();
				}
				catch { }
			}

			return new Byte[10];
		}

		/// <summary>
		/// Returns 11 bytes.
		/// </summary>
		private static Byte[] Generic()
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter streamer = new BinaryWriter( stream );

			try
			{
				try
				{
					// One byte codes the platform, with 0 for unlisted or unreadable values.
					switch ( Environment.OSVersion.Platform )
					{
						case PlatformID.MacOSX:
							streamer.Write( (Byte)1 );
							break;
						case PlatformID.Unix:
							streamer.Write( (Byte)2 );
							break;
						case PlatformID.Win32NT:
							streamer.Write( (Byte)3 );
							break;
						case PlatformID.Win32S:
							streamer.Write( (Byte)4 );
							break;
						case PlatformID.Win32Windows:
							streamer.Write( (Byte)5 );
							break;
						case PlatformID.WinCE:
							streamer.Write( (Byte)6 );
							break;
						case PlatformID.Xbox:
							streamer.Write( (Byte)7 );
							break;
						default:
							streamer.Write( (Byte)0 );
							break;
					}
				}
				catch
				{
					streamer.Write( (Byte)0 );
				}

				int build = 0;

				try
				{
					build = Environment.OSVersion.Version.Build;
				}
				catch { }

				// The build is clamped to fit two bytes and the processor count to fit one.
				if ( build > UInt16.MaxValue )
					build = UInt16.MaxValue;

				streamer.Write( (UInt16)build );

				int processors = 0;

				try
				{
					processors = Environment.ProcessorCount;
				}
				catch { }

				if ( processors > Byte.MaxValue )
					processors = Byte.MaxValue;

				streamer.Write( (Byte)processors );

				String computerName = null;

				try
				{
					computerName = Environment.MachineName;
				}
				catch { }

				if ( computerName == null )
					streamer.Write( new Byte[7] );
				else
				{
					// The machine name is cut or zero-padded to exactly 7 bytes, keeping only the
					// low byte of each character. The block totals 1+2+1+7 = 11 bytes.
					if ( computerName.Length > 7 )
						computerName = computerName.Substring( 0, 7 );

					foreach ( Char c in computerName )
						streamer.Write( (Byte)c );

					if ( computerName.Length < 7 )
						streamer.Write( new Byte[7 - computerName.Length] );
				}

				streamer.Flush();
				stream.Flush();

				return stream.ToArray();
			}
			catch { }
			finally
			{
				try
				{
					streamer.Close();
					stream.Dispose();
				}
				catch { }
			}

			return new Byte[11];
		}

		public static Byte[] Get()
		{
			Byte[] raw = new Byte[32];

			// Bytes 0-9 come from Net, 10-19 from Disk and 20-30 from Generic. Only the first 10
			// or 11 bytes of each block are copied.
			Array.Copy( Net(), raw, 10 );
			Array.Copy( Disk(), 0, raw, 10, 10 );
			Array.Copy( Generic(), 0, raw, 20, 11 );

			// Byte 31 starts at zero and ends as the XOR of bytes 0 to 30.
			for ( int i = 0; i < 31; i++ )
				raw[31] ^= raw[i];

			SHA256 sha256 = new SHA256Managed();

			return sha256.ComputeHash( raw );
		}
	}
}
