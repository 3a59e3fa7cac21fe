namespace Mirorio
{
	/// <summary>
	/// The difficulty to use for an Universe in missions.
	/// </summary>
	/// <remarks>
	/// This value will only be applied on missions, since the stats of powerups are defined by the administrator in multiplayer games and in team-duels and shoot the flag anyways.
	/// This annotation will be added once the engine is able to handle multiple AI's as well human players in a single TDM or STF Universe.
	/// </remarks>
	public enum Difficulty
	{
		Easy,
		Medium,
		Hard
	}

	public enum GameType
	{
		Plain,
		Mission,
		TDM,
		STF
	}

	/// <summary>
	/// Universe's Description and GetDescription handle only these two values.
	/// </summary>
	public enum Locale
	{
		/// <summary>
		/// English language / locale.
		/// </summary>
		EN,
		/// <summary>
		/// German language / locale.
		/// </summary>
		DE
	}

	public enum ServerLoad
	{
		None,
		VeryLow,
		Low,
		Medium,
		High,
		VeryHigh,
		Critical
	}

	/// <summary>
	/// The order sets each value's number; insert nothing between existing entries.
	/// </summary>
	public enum BinaryMessageConfiguration
	{
		NoMessages,
		Few1K,
		Few4K,
		Few16K,
		Few64K,
		Few256K,
		Unlimited
	}
}
