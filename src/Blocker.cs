using System.Threading;

namespace Mirorio
{
    /// <summary>
    /// Holds a session id until the server's reply with that id has come.
    /// </summary>
    internal class Blocker
    {
        #region properties
        /// <summary>
        /// The blockers waiting for a reply, by session id. Id 0 is never used: it marks a packet that isn't a reply.
        /// </summary>
        private static Blocker[] blockers = new Blocker[256];

        /// <summary>
        /// The session id of the request, 1 to 255.
        /// </summary>
        internal readonly byte ID;

        /// <summary>
        /// The reply, once it has come.
        /// </summary>
        internal Packet Packet;

        /// <summary>
        /// Set when the reply has come.
        /// </summary>
        private ManualResetEvent replied = new ManualResetEvent(false);
        #endregion

        #region constructors
        /// <summary>
        /// Takes a free session id, waiting for one if all 255 are taken.
        /// </summary>
        internal Blocker()
        {
            lock (blockers)
                while (true)
                {
                    for (int id = 1; id < 256; id++)
                        if (blockers[id] == null)
                        {
                            blockers[id] = this;
                            ID = (byte)id;
                            return;
                        }

                    Monitor.Wait(blockers);
                }
        }
        #endregion

        #region methods
        /// <summary>
        /// Waits for the reply and frees the session id.
        /// </summary>
        /// <exception cref="GameException">Thrown when the server refused the request.</exception>
        internal void Block()
        {
            replied.WaitOne();

            lock (blockers)
            {
                blockers[ID] = null;
                Monitor.PulseAll(blockers);
            }

            if (Packet.PathA == 0xFF)
                throw new GameException((ErrorCode)(byte)Packet.Datas[0]);
        }

        /// <summary>
        /// Hands a reply to the blocker waiting for its session.
        /// </summary>
        /// <param name="session">The session id of the reply.</param>
        /// <param name="packet">The reply.</param>
        internal static void Unblock(byte session, Packet packet)
        {
            Blocker blocker;

            lock (blockers)
                blocker = blockers[session];

            if (blocker != null)
            {
                blocker.Packet = packet;
                blocker.replied.Set();
            }
        }
        #endregion
    }
}
