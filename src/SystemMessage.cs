/*
 * Keeps the notice text cast from the packet and renders it as one line: a 24-hour timestamp
 * between dashes, then a label and the text, in the language Connector.Locale names at the moment
 * ToString runs.
 */
using System.Text;

namespace Mirorio
{
    /// <summary>
    /// A notice of the server to everyone, such as an announced restart. Slot 2 holds its text.
    /// </summary>
    public class SystemMessage : Message
    {
        public readonly string Text;

        internal SystemMessage(Connector connector, Packet packet) : base(packet)
        {
            Text = (string)packet.Datas[2];
        }

        public override string ToString()
        {
            StringBuilder returnValue = new StringBuilder();

            // With EN and a stamp of 14:05:09 this yields "-14:05:09- System message: " followed
            // by the text.
            returnValue.Append('-');
            returnValue.Append(timeStamp.ToString("HH:mm:ss"));
            returnValue.Append("- ");

            switch (Connector.Locale)
            {
                case Locale.DE:
                    returnValue.Append("Systemnachricht: ");
                    returnValue.Append(Text);
                    break;
                case Locale.EN:
                    returnValue.Append("System message: ");
                    returnValue.Append(Text);
                    break;
            }

            return returnValue.ToString();
        }
    }
}
