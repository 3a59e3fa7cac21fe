using System;

namespace Mirorio
{
	public class ProbeInfo : ControllableInfo
	{
		/// <summary>
		/// Adds nothing to ControllableInfo; it exists as its own type for probes.
		/// </summary>
		internal ProbeInfo( String name,
							   Single radius,
							   String tagline,
							   Boolean alive,
							   Boolean transferring )
			: base( name, radius, tagline, alive, transferring )
		{
		}
	}
}
