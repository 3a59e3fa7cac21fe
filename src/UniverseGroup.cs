using System;
using System.Collections;
using System.Collections.Generic;

namespace Mirorio
{
    /// <summary>
    /// A group of universes that accounts join to play together.
    /// </summary>
    public class UniverseGroup : IEnumerable<Universe>
    {
        #region properties
        /// <summary>
        /// The id of this group on the server.
        /// </summary>
        private ushort id;

        private string name;
        private DateTime created;
        private string description_en;
        private string description_de;
        private string rules_en;
        private string rules_de;
        private GameType gameType;
        private byte[] teams;
        private byte maxShips;
        private ushort maxPlayers;
        private byte maxProbes;
        private byte maxStarbases;
        private bool autoJoin;
        private bool accessible;
        private Difficulty difficulty;
        private bool ranked;

        /// <summary>
        /// The universes of this group by their id, a byte.
        /// </summary>
        internal Universe[] UniverseMap = new Universe[256];

        /// <summary>
        /// The accounts that are members of this group.
        /// </summary>
        private List<Account> accounts = new List<Account>();

        /// <summary>
        /// The scores of each team, by the team's number.
        /// </summary>
        private Scores[] teamScores = new Scores[9];
        #endregion

        #region constructors
        /// <summary>
        /// Creates a group as the server describes it.
        /// </summary>
        internal UniverseGroup(Connector connector, ushort id, string name, DateTime created, string description_en, string description_de, string rules_en, string rules_de, GameType gameType, byte[] teams, byte maxShips, ushort maxPlayers, byte maxProbes, byte maxStarbases, bool autoJoin, bool accessible, Difficulty difficulty, bool ranked)
        {
            this.id = id;

            for (int team = 0; team < teamScores.Length; team++)
                teamScores[team] = new Scores();

            Update(name, created, description_en, description_de, rules_en, rules_de, gameType, teams, maxShips, maxPlayers, maxProbes, maxStarbases, autoJoin, accessible, difficulty, ranked);
        }
        #endregion

        #region methods
        /// <summary>
        /// Takes the values of the server's update.
        /// </summary>
        internal void Update(string name, DateTime created, string description_en, string description_de, string rules_en, string rules_de, GameType gameType, byte[] teams, byte maxShips, ushort maxPlayers, byte maxProbes, byte maxStarbases, bool autoJoin, bool accessible, Difficulty difficulty, bool ranked)
        {
            this.name = name;
            this.created = created;
            this.description_en = description_en;
            this.description_de = description_de;
            this.rules_en = rules_en;
            this.rules_de = rules_de;
            this.gameType = gameType;
            this.teams = teams;
            this.maxShips = maxShips;
            this.maxPlayers = maxPlayers;
            this.maxProbes = maxProbes;
            this.maxStarbases = maxStarbases;
            this.autoJoin = autoJoin;
            this.accessible = accessible;
            this.difficulty = difficulty;
            this.ranked = ranked;
        }

        /// <summary>
        /// Notes an account that joined this group.
        /// </summary>
        internal void AddAccount(Account account)
        {
            lock (accounts)
                if (!accounts.Contains(account))
                    accounts.Add(account);
        }

        /// <summary>
        /// Notes an account that left this group.
        /// </summary>
        internal void RemoveAccount(Account account)
        {
            lock (accounts)
                accounts.Remove(account);
        }

        /// <summary>
        /// Takes the scores of a team.
        /// </summary>
        internal void updateScores(Team team, long mission, long kills, long deaths)
        {
            teamScores[(int)team].update(mission, kills, deaths);
        }
        #endregion

        #region public code
        /// <summary>
        /// Indexer to find a universe of this group by its name.
        /// </summary>
        /// <param name="name">The name of the universe.</param>
        /// <exception cref="GameException">Thrown when this group has no universe of that name.</exception>
        public Universe this[string name]
        {
            get
            {
                foreach (Universe universe in UniverseMap)
                    if (universe != null && universe.Name == name)
                        return universe;

                throw new GameException(GameExceptionKind.wrongUniverseNameExceptionInstance);
            }
        }

        /// <summary>
        /// The scores of a team in this group.
        /// </summary>
        /// <param name="team">The team.</param>
        public Scores GetScores(Team team)
        {
            return teamScores[(int)team];
        }

        /// <summary>
        /// Returns the description in the given language.
        /// </summary>
        public string GetDescription(Locale locale)
        {
            return locale == Locale.DE ? description_de : description_en;
        }

        /// <summary>
        /// Returns the rules in the given language.
        /// </summary>
        public string GetRules(Locale locale)
        {
            return locale == Locale.DE ? rules_de : rules_en;
        }

        /// <summary>
        /// Returns the name of this group.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
        #endregion

        #region get
        public ushort ID
        {
            get { return id; }
        }

        public string Name
        {
            get { return name; }
        }

        public DateTime Created
        {
            get { return created; }
        }

        public GameType GameType
        {
            get { return gameType; }
        }

        /// <summary>
        /// The teams that can be chosen in this group.
        /// </summary>
        public Team[] Teams
        {
            get { return Array.ConvertAll(teams, team => (Team)team); }
        }

        public byte MaxShips
        {
            get { return maxShips; }
        }

        public ushort MaxPlayers
        {
            get { return maxPlayers; }
        }

        public byte MaxProbes
        {
            get { return maxProbes; }
        }

        public byte MaxStarbases
        {
            get { return maxStarbases; }
        }

        /// <summary>
        /// True if a ship registered without a universe joins this group.
        /// </summary>
        public bool AutoJoin
        {
            get { return autoJoin; }
        }

        public bool Accessible
        {
            get { return accessible; }
        }

        public Difficulty Difficulty
        {
            get { return difficulty; }
        }

        public bool Ranked
        {
            get { return ranked; }
        }

        /// <summary>
        /// The accounts that are members of this group.
        /// </summary>
        public List<Account> Accounts
        {
            get
            {
                lock (accounts)
                    return new List<Account>(accounts);
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the universes of this group.
        /// </summary>
        public IEnumerator<Universe> GetEnumerator()
        {
            return new GenericEnumerator<Universe>(UniverseMap);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the universes of this group.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new GenericEnumerator<Universe>(UniverseMap);
        }
        #endregion
    }
}
