/*
 * Turns a pushed packet into a group chat line, rendered in the connector's locale. The
 * constructor resolves the group from the packet header and the sender from a 16-bit id in the
 * connector's account table. ToString prints the time, the sender and the text, but not the group.
 */
using System.Text;

namespace Mirorio
{
    /// <summary>
    /// A chat message to everyone in the sender's universe group. Slot 2 holds the sender's account
    /// id, slot 3 the text.
    /// </summary>
    public class MulticastChatMessage : Message
    {
        public readonly UniverseGroup UniverseGroup;
        public readonly Account Account;
        public readonly string Text;

        internal MulticastChatMessage(Connector connector, Packet packet) : base(packet)
        {
            UniverseGroup = connector.UniverseGroups.UniverseGroupMap[packet.UniverseGroup];
            // A null Account is allowed; ToString puts a placeholder in place of the name.
            Account = connector.accounts[(ushort)packet.Datas[2]];
            Text = (string)packet.Datas[3];
        }

        public override string ToString()
        {
            StringBuilder returnValue = new StringBuilder();

            returnValue.Append('-');
            returnValue.Append(timeStamp.ToString("HH:mm:ss"));
            returnValue.Append("- ");

            // Any locale other than DE or EN leaves only the time prefix.
            switch (Connector.Locale)
            {
                case Locale.DE:
                    if (Account == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(Account.Name);
                    returnValue.Append(" an alle: ");
                    returnValue.Append(Text);
                    break;
                case Locale.EN:
                    if (Account == null)
                        returnValue.Append("Unknown");
                    else
                        returnValue.Append(Account.Name);
                    // A sender Pilot writing "hi" gives "-20:45:10- Pilot to all: hi".
                    returnValue.Append(" to all: ");
                    returnValue.Append(Text);
                    break;
            }

            return returnValue.ToString();
        }
    }
}
