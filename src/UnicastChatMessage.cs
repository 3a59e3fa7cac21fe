/*
 * Resolves the sender through the connector's account table and keeps the text, then renders both
 * after a 24-hour timestamp between dashes, in the language Connector.Locale names at the moment
 * ToString is called.
 */
using System.Text;

namespace Mirorio
{
    /// <summary>
    /// A chat message to this account alone. Slot 2 holds the sender's account id, slot 3 the text.
    /// </summary>
    public class UnicastChatMessage : Message
    {
        public readonly Account Account;
        public readonly string Text;

        internal UnicastChatMessage(Connector connector, Packet packet) : base(packet)
        {
            // The unbox to ushort needs slot 2 to hold exactly a boxed ushort; any other boxed
            // numeric type throws InvalidCastException.
            Account = connector.accounts[(ushort)packet.Datas[2]];
            Text = (string)packet.Datas[3];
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
                    // A null sender prints a placeholder. For EN, sender Pilot and text hi, the
                    // line reads "-10:00:00- Pilot to you: hi".
                    if (Account == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(Account.Name);
                    returnValue.Append(" an dich: ");
                    returnValue.Append(Text);
                    break;
                case Locale.EN:
                    if (Account == null)
                        returnValue.Append("Unknown");
                    else
                        returnValue.Append(Account.Name);
                    returnValue.Append(" to you: ");
                    returnValue.Append(Text);
                    break;
            }

            return returnValue.ToString();
        }
    }
}
