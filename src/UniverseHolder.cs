using System.Collections;
using System.Collections.Generic;

namespace Mirorio
{
    /// <summary>
    /// A class containing all UniverseGroup's of the currently log in player.
    /// </summary>
    public class UniverseHolder : IEnumerable<UniverseGroup>
    {
        #region properties
        /// <summary>
        /// The connection to the server.
        /// </summary>
        private Connector connector;

        /// <summary>
        /// The containing UniverseGroup's.
        /// </summary>
        internal UniverseGroup[] UniverseGroupMap = new UniverseGroup[32];
        #endregion

        #region constructors
        /// <summary>
        /// Creates a new global collection for UniverseGroup's. There is only one UniverseHolder per connection.
        /// </summary>
        /// <param name="connector">The connector to which this universeHolder belongs.</param>
        internal UniverseHolder(Connector connector)
        {
            this.connector = connector;
        }
        #endregion

        #region public code
        /// <summary>
        /// Adds a new UniverseGroup. One can connec an account to an UniverseGroup.
        /// </summary>
        /// <param name="name">The name of the new UniverseGroup.</param>
        /// <returns>Returns the new UniverseGroup, if successfull.</returns>
        /// <exception cref="GameException">Thrown when protocol failes.</exception>
        public UniverseGroup CreateUniverseGroup(string name)
        {
            Blocker blocker = new Blocker();
            Packet packet = new Packet();

            packet.PathA = 0x03;
            packet.Session = blocker.ID;
            packet.Datas.Add(name);

            connector.Send(packet);
            blocker.Block();

            // The new group is found by name after the reply, so it must already be in the map by
            // then. If several groups have the same name, the lowest slot wins.
            foreach (UniverseGroup universeGroup in UniverseGroupMap)
                if (universeGroup != null && universeGroup.Name == name)
                    return universeGroup;

            throw new GameException(GameExceptionState.UnknownUniverseGroup);
        }
        #endregion

        #region methods
        /// <summary>
        /// Indexer to index a universe group using its name.
        /// </summary>
        /// <param name="name">The name of the universegroup one wants to receive.</param>
        /// <returns>The requested universegroup if found.</returns>
        /// <exception cref="GameException">Thrown when there is no universegroup with the specified name.</exception>
        public UniverseGroup this[string name]
        {
            get
            {
                foreach (UniverseGroup universeGroup in UniverseGroupMap)
                    if (universeGroup != null && universeGroup.Name == name)
                        return universeGroup;

                throw new GameException(GameExceptionState.UnknownUniverseGroupName);
            }
        }

        /// <summary>
        /// This method deals with the task of returning the universe (AutoJoin) in the first universegroup (AutoJoin).
        /// </summary>
        /// <returns>The selected universe.</returns>
        /// <exception cref="GameException">Thrown when there is no AutoJoinUniverse available.</exception>
        internal Universe GetStartUniverse()
        {
            // This returns the first universe that has AutoJoin set, taken from the first group
            // that has AutoJoin set. Groups are searched in slot order and universes in map order.
            foreach (UniverseGroup universeGroup in UniverseGroupMap)
                if (universeGroup != null && universeGroup.AutoJoin)
                    foreach (Universe universe in universeGroup.UniverseMap)
                        if (universe != null && universe.AutoJoin)
                            return universe;

            throw new GameException(GameExceptionState.NoAutoJoinUniverseAvailable);
        }
        #endregion

        #region get
        /// <summary>
        /// Returns an enumerator that iterates through the UniverseGroups.
        /// </summary>
        /// <returns>An UniverseGroup enumerator.</returns>
        public IEnumerator<UniverseGroup> GetEnumerator()
        {
            return new GenericEnumerator<UniverseGroup>(UniverseGroupMap);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the UniverseGroups.
        /// </summary>
        /// <returns>An UniverseGroup enumerator.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new GenericEnumerator<UniverseGroup>(UniverseGroupMap);
        }
        #endregion
    }
}
