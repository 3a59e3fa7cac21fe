using System;

namespace Mirorio
{
    /// <summary>
    /// What the server tells about itself with every tick.
    /// </summary>
    public class Configuration
    {
        #region properties
        /// <summary>
        /// The connector whose stopwatch times the ticks.
        /// </summary>
        private Connector connector;

        /// <summary>
        /// The server's load, written by every tick.
        /// </summary>
        internal ServerLoad load;

        /// <summary>
        /// The stopwatch's time at the last tick.
        /// </summary>
        private TimeSpan lastTick;

        /// <summary>
        /// The time between the last two ticks.
        /// </summary>
        private TimeSpan tickTime;
        #endregion

        #region constructors
        /// <summary>
        /// Creates the configuration of a connector.
        /// </summary>
        /// <param name="connector">The connector whose ticks are measured.</param>
        internal Configuration(Connector connector)
        {
            this.connector = connector;
        }
        #endregion

        #region methods
        /// <summary>
        /// Called on every tick: measures the time since the last one.
        /// </summary>
        internal void NextTick()
        {
            TimeSpan now = connector.SW.Elapsed;

            tickTime = now - lastTick;
            lastTick = now;
        }
        #endregion

        #region get
        /// <summary>
        /// The server's load, as of the last tick.
        /// </summary>
        public ServerLoad Load
        {
            get { return load; }
        }

        /// <summary>
        /// The time between the last two ticks, as this side measured it.
        /// </summary>
        public TimeSpan TickTime
        {
            get { return tickTime; }
        }
        #endregion
    }
}
