/*
 * Keeps the unread count from the packet and renders it as a timestamp between dashes, followed by
 * a sentence in the language Connector.Locale names when ToString runs.
 */
using System.Text;

namespace Mirorio
{
    /// <summary>
    /// Tells this account how many mails it hasn't read. Slot 2 holds the count.
    /// </summary>
    public class UnreadMailsMessage : Message
    {
        public readonly int Count;

        internal UnreadMailsMessage(Connector connector, Packet packet) : base(packet)
        {
            // Unboxing needs a boxed int in slot 2; any other boxed type throws
            // InvalidCastException.
            Count = (int)packet.Datas[2];
        }

        public override string ToString()
        {
            StringBuilder returnValue = new StringBuilder();

            returnValue.Append('-');
            returnValue.Append(timeStamp.ToString("HH:mm:ss"));
            returnValue.Append("- ");

            switch (Connector.Locale)
            {
                case Locale.DE:
                    returnValue.Append("Du hast ");
                    // A count of 3 under EN gives "-09:00:00- You have 3 unread mails."
                    returnValue.Append(Count);
                    returnValue.Append(" ungelesene Nachrichten.");
                    break;
                case Locale.EN:
                    returnValue.Append("You have ");
                    returnValue.Append(Count);
                    returnValue.Append(" unread mails.");
                    break;
            }

            return returnValue.ToString();
        }
    }
}
