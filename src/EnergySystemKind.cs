namespace Mirorio
{
	/// <summary>
	/// Defines the EnergySystemKind. It's straight forward to also use this value to define an index inside of the Ship.EnergySystems array.
	/// </summary>
	public enum EnergySystemKind
	{
		/// <summary>
		/// Defines an instance as the Ship's Engine.
		/// </summary>
		Engine = 0,

		/// <summary>
		/// Defines an instance as the Ship's Scanner.
		/// </summary>
		Scanner = 1,

		/// <summary>
		/// Defines an instance as the Ship's Gunner.
		/// </summary>
		Gunner = 2,

		/// <summary>
		/// Defines an instance as the Ship's Transfer.
		/// </summary>
		Transfer = 3,

		/// <summary>
		/// Defines an instance as the Ship's Cloak.
		/// </summary>
		Cloak = 4,

		/// <summary>
		/// Defines an instance as the Ship's Shields.
		/// </summary>
		Shields = 5,

		/// <summary>
		/// Defines an instance as the Ship's Builder.
		/// </summary>
		Builder = 6
	}
}
