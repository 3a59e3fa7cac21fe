namespace Mirorio
{
	/// <summary>
	/// Can be setup according to the probe kind or directly assigned to an AI. Note: Very hard AI's don't upgrade.
	/// </summary>
	public enum AILevel
	{
		/// <summary>
		/// The order sets each level's number; reordering changes what each number means.
		/// </summary>
		VeryStupid,
		Stupid,
		Low,
		Medium,
		Average,
		Hard,
		VeryHard,
		Insane
	}
}
