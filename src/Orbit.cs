namespace Mirorio {
	/// <summary>
	/// The orbit of a steady unit: the unit it circles and the number the server gives with it.
	/// </summary>
	public class Orbit {
		public readonly string Center;
		public readonly int Period;

		internal Orbit( string center, int period ) {
			this.Center = center;
			this.Period = period;
		}
	}
}
