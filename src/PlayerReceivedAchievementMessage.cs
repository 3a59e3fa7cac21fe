/*
 * Builds a log line reporting that a player account received an achievement. The constructor finds
 * the account in connector.accounts, using packet.UniverseGroup as the key. It builds an
 * Achievement from packet.Datas entries 2, 3 and 4, each cast to byte. ToString writes the time,
 * the account name or a placeholder, and the achievement's own text in quotes, adding a level
 * suffix only when Level is nonzero.
 */
using System.Text;

namespace Mirorio
{
    public class PlayerReceivedAchievementMessage : GameMessage
    {
        public readonly Account Account;
        public readonly Achievement Achievement;

        internal PlayerReceivedAchievementMessage(Connector connector, Packet packet) : base(connector, packet)
        {
            // The account key is packet.UniverseGroup here, not an entry of Datas as in the other
            // player messages.
            Account = connector.accounts[packet.UniverseGroup];
            // Each (byte) cast unboxes its element, so each entry must hold a boxed byte; the
            // three values go to the Achievement constructor in index order.
            Achievement = new Achievement((byte)packet.Datas[2], (byte)packet.Datas[3], (byte)packet.Datas[4]);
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
                    if (Account == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(Account.Name);
                    returnValue.Append(" hat das Achievement \"");
                    returnValue.Append(Achievement.ToString());
                    // Level 0 means no level text: Level 0 ends with quote, " erhalten."; Level 3
                    // ends with quote, " (Level 3) erhalten.".
                    if (Achievement.Level == 0)
                        returnValue.Append("\" erhalten.");
                    else
                    {
                        returnValue.Append("\" (Level ");
                        returnValue.Append(Achievement.Level);
                        returnValue.Append(") erhalten.");
                    }
                    break;
                case Locale.EN:
                    if (Account == null)
                        returnValue.Append("Unknown");
                    else
                        returnValue.Append(Account.Name);
                    returnValue.Append(" has unlocked the achievement \"");
                    returnValue.Append(Achievement.ToString());
                    if (Achievement.Level == 0)
                        returnValue.Append("\".");
                    else
                    {
                        returnValue.Append("\" (Level ");
                        returnValue.Append(Achievement.Level);
                        returnValue.Append(").");
                    }
                    break;
            }

            return returnValue.ToString();
        }
    }
}
