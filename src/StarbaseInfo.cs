/*
 * A ControllableInfo for starbases that passes name, radius, tagline, alive and transferring state
 * to the base and adds nothing else.
 */
using System;

namespace Mirorio
{
	public class StarbaseInfo : ControllableInfo
	{
		internal StarbaseInfo( String name,
							   Single radius,
							   String tagline,
							   Boolean alive,
							   Boolean transferring )
			: base( name, radius, tagline, alive, transferring )
		{
		}
	}
}
