/*
 * Turns a pushed packet into a binary message and renders it as one line in the connector's
 * locale. The constructor looks up the sender in the connector's account table by a 16-bit id and
 * keeps the byte array; ToString prints the time, the sender and the byte count, never the bytes
 * themselves.
 */
using System.Text;

namespace Mirorio
{
    /// <summary>
    /// A binary message to this account alone. Slot 2 holds the sender's account id, slot 3 the
    /// bytes.
    /// </summary>
    public class BinaryChatMessage : Message
    {
        public readonly Account Account;
        public readonly byte[] Data;

        internal BinaryChatMessage(Connector connector, Packet packet) : base(packet)
        {
            // ToString allows Account to be null and prints a placeholder in place of the name.
            Account = connector.accounts[(ushort)packet.Datas[2]];
            // The cast keeps a reference to the packet's own array, so no copy is made here.
            Data = (byte[])packet.Datas[3];
        }

        public override string ToString()
        {
            StringBuilder returnValue = new StringBuilder();

            returnValue.Append('-');
            returnValue.Append(timeStamp.ToString("HH:mm:ss"));
            returnValue.Append("- ");

            // Connector.Locale is static, so every message follows one locale; any locale other
            // than DE or EN leaves only the time prefix, such as "-14:03:27- ".
            switch (Connector.Locale)
            {
                case Locale.DE:
                    if (Account == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(Account.Name);
                    returnValue.Append(" hat dir ");
                    returnValue.Append(Data.Length);
                    returnValue.Append(" Bytes gesendet.");
                    break;
                case Locale.EN:
                    if (Account == null)
                        returnValue.Append("Unknown");
                    else
                        returnValue.Append(Account.Name);
                    // With a sender named Pilot and 12 bytes the line reads "-14:03:27- Pilot has
                    // sent you 12 bytes."
                    returnValue.Append(" has sent you ");
                    returnValue.Append(Data.Length);
                    returnValue.Append(" bytes.");
                    break;
            }

            return returnValue.ToString();
        }
    }
}
