/*
 * Holds a scan sector as two angles normalized to 0-359 and a range kept as given.
 */
using System;

namespace Mirorio
{
	public class ScanInfo
	{
		public readonly Int32 FromDegree;
		public readonly Int32 ToDegree;
		public readonly Int32 Range;

		public ScanInfo( Int32 fromDegree, Int32 toDegree, Int32 range )
		{
			// Negative angles are raised by 36000000, a multiple of 360, so -90 ends as 270.
			while ( fromDegree < 0 )
				fromDegree += 360 * 100000;

			while ( toDegree < 0 )
				toDegree += 360 * 100000;

			FromDegree = fromDegree % 360;
			ToDegree = toDegree % 360;
			Range = range;
		}
	}
}
