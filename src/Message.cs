using System;

namespace Mirorio
{
    /// <summary>
    /// A message the server pushed. Datas[0] of its packet is the kind, Datas[1] the time in ticks.
    /// </summary>
    public abstract class Message
    {
        /// <summary>
        /// When the server sent the message.
        /// </summary>
        protected DateTime timeStamp;

        internal Message(Packet packet)
        {
            timeStamp = new DateTime((long)packet.Datas[1]);
        }

        /// <summary>
        /// When the server sent the message.
        /// </summary>
        public DateTime TimeStamp
        {
            get { return timeStamp; }
        }
    }
}
