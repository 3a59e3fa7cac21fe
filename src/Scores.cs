namespace Mirorio {
	/// <summary>
	/// Mission points, kills and deaths, as the server last sent them.
	/// </summary>
	public class Scores {
		private long mission;
		private long kills;
		private long deaths;

		internal void update( long mission, long kills, long deaths ) {
			this.mission = mission;
			this.kills = kills;
			this.deaths = deaths;
		}

		public long Mission {
			get {
				return this.mission;
			}
		}

		public long Kills {
			get {
				return this.kills;
			}
		}

		public long Deaths {
			get {
				return this.deaths;
			}
		}
	}
}
