using System;

namespace Mirorio
{
	public class ShipInfo : ControllableInfo
	{
		/// <summary>
		/// Adds nothing to ControllableInfo; it exists as its own type for ships.
		/// </summary>
		internal ShipInfo( String name,
							   Single radius,
							   String tagline,
							   Boolean alive,
							   Boolean transferring )
			: base( name, radius, tagline, alive, transferring )
		{
		}
	}
}
