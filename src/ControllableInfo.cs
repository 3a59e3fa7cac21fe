/*
 * Keeps what a player's unit shows to others, as the server updates it. The name is fixed at
 * construction, while the Update overloads refresh the rest in layers: setting radius and tagline
 * also sets the alive and transferring flags through the two-flag overload, and the three-number
 * overload hands the scores on to the Scores object.
 */
using System;

namespace Mirorio
{
	/// <summary>
	/// What every player sees of a player's unit: its name, size, tagline, state and scores.
	/// </summary>
	public class ControllableInfo
	{
		private String name;
		private Single radius;
		private String tagline;
		private Boolean alive;
		private Boolean transferring;
		/// <summary>
		/// Created once and only updated in place, so a Scores reference taken from the property
		/// stays current.
		/// </summary>
		private Scores scores = new Scores();

		internal ControllableInfo( String name,
								   Single radius,
								   String tagline,
								   Boolean alive,
								   Boolean transferring )
		{
			this.name = name;
			// Goes through the same Update path as later changes, so the first values and later
			// ones are stored alike.
			Update( radius, tagline, alive, transferring );
		}

		internal void Update( Single radius, String tagline, Boolean alive, Boolean transferring )
		{
			this.radius = radius;
			this.tagline = tagline;
			Update( alive, transferring );
		}

		internal void Update( Boolean alive, Boolean transferring )
		{
			this.alive = alive;
			this.transferring = transferring;
		}

		internal void Update( Int64 mission, Int64 kills, Int64 deaths )
		{
			scores.update( mission, kills, deaths );
		}

		public String Name
		{
			get
			{
				return name;
			}
		}

		public Single Radius
		{
			get
			{
				return radius;
			}
		}

		public String TagLine
		{
			get
			{
				return tagline;
			}
		}

		public Boolean Alive
		{
			get
			{
				return alive;
			}
		}

		public Boolean Transferring
		{
			get
			{
				return transferring;
			}
		}

		public Scores Scores
		{
			get
			{
				return scores;
			}
		}

		public override string ToString()
		{
			return name;
		}
	}
}
