/*
 * Wraps one earned achievement decoded from three reply bytes. The first two bytes are cast to the
 * kind and group enums and the third is kept as the level.
 */
namespace Mirorio
{
	public enum AchivementGroup
	{
		MultiplayerGood,
		SingleplayerGood,
		SingleplayerBad,
		MultiplayerBad
	}

	public enum AchievementKind
	{
		MissionLifespan,
		Mission1,
		MissionLane,
		OnlineTime,
		Course,
		Alpha,
		Beta,
		MissionKIShips,
		Collisions,
		BadWord,
		Mission1Superior,
		Charge,
		WastedMove,
		WastedShoot,
		ContShootedShips,
		FoundWheatley,
		DidAvatar,
		DidContinue,
		CollisionKills,
		WaitFails,
		DidWormhole,
		ForumPosts,
		GoodForumPosts,
		DidChat,
		DidPrivChat,
		Labyrinth1,
		Mission2,
		Labyrinth2,
		Mission3,
		Mission2Superior,
		Mission3Superior,
		OwnFlags,
		EnemyFlags,
		ShootedShips,
		DidBase,
		DidProbe,
		TotalLane,
		CourseWinner,
		CreatorsLost,
		CreatorsWon,
		SupportFood,
		SupportInterview
	}

	/// <summary>
	/// An achievement an account has earned: its kind, its group and the level reached.
	/// </summary>
	public class Achievement
	{
		public readonly AchievementKind Kind;
		public readonly AchivementGroup Group;
		public readonly byte Level;

		/// <summary>
		/// The bytes are cast without range checks, so an out-of-range byte becomes an undefined
		/// enum value.
		/// </summary>
		internal Achievement( byte kind, byte group, byte level )
		{
			Kind = (AchievementKind)kind;
			Group = (AchivementGroup)group;
			Level = level;
		}

		public override string ToString()
		{
			// Shows only the kind name, for example "Charge".
			return Kind.ToString();
		}
	}
}
