namespace Mirorio
{
	/// <summary>
	/// The Team to assign an Account or a TeamUnit to.
	/// </summary>
	/// <remarks>
	/// You only should use team-colors, when the Universe per se is configured as a Team-Universe.
	/// Alpha-Kind Universes are eventually initialized with team-color assignments (for instance forum-admins),
	/// although you will get a GameException when trying to set a TeamUnit to any team, since it's an Alpha-Universe.
	/// You shouldn't use an color while in non-duel modes like mission, race or just since everyone belongs to the
	/// same meta team is useless. In these a GameException will already be thrown when assigning the Account it
	/// shouldn't be changed.
	/// All game duels evaluates diplomacy the same style: (!=Team.None) && (value1 != value2).
	/// </remarks>
	public enum Team
	{
		/// <summary>
		/// An available team-color, but without color, or an Unit that is in a non-team-game, as well as
		/// it's being of a Mission duel.
		/// </summary>
		None = 0,
		/// <summary>
		/// Game duels treat two units as hostile when both teams are not None and differ. The Team
		/// setter sends the value as one byte.
		/// </summary>
		Blue = 1,
		Red = 2,
		Green = 3,
		Yellow = 4,
		Cyan = 5,
		Magenta = 6,
		Orange = 7,
		/// <summary>
		/// The highest value; it still fits in the byte the Team setter sends.
		/// </summary>
		Black = 8
	}

	/// <summary>
	/// The platform the client is currently running on.
	/// </summary>
	/// <remarks>
	/// This information will only be available for logged in users on the server. The server will attempt to autodetect the platform by the login ident string, but can
	/// also be configured manually in case the autodetection fails. This information is useful for admins to identify possible browser-client-sided bugs sent by chat or to be blamed
	/// about.
	/// </remarks>
	public enum Platform
	{
		/// <summary>
		/// The connector didn't/couldn't detect the platform this application is running on. Unknown isn't a good indicator and you shouldn't report any bugs to me when reporting to be unknown 
		/// platform.
		/// </summary>
		Unknown,
		/// <summary>
		/// The Windows connector, that means both Windows-.NET as well Windows-Mirorio connectors.
		/// </summary>
		WinC = 4,
		/// <summary>
		/// The Linux connector.
		/// </summary>
		LinuxC = 5,
		/// <summary>
		/// The embedded connector.
		/// </summary>
		EmbeddedC = 6,
		/// <summary>
		/// The .NET connector.
		/// </summary>
		DotNet = 32,
		/// <summary>
		/// OSX and eventually Linux DotNet from Novell with Mono execution engine.
		/// </summary>
		Mono = 33,
		/// <summary>
		/// For instance Java on Windows.
		/// </summary>
		SunJava = 36,
		/// <summary>
		/// Java on Unix, Linux, OSX, SunOS, FreeBSD, ...
		/// </summary>
		OtherJava = 37
	}

}
