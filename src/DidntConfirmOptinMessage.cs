using System.Text;

namespace Mirorio
{
    /// <summary>
    /// A reminder to this account that it has not yet confirmed its opt-in. The packet carries
    /// nothing beyond kind and time.
    /// </summary>
    public class DidntConfirmOptinMessage : Message
    {
        internal DidntConfirmOptinMessage(Connector connector, Packet packet) : base(packet)
        {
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
                    returnValue.Append("Du hast deine Anmeldung noch nicht bestätigt.");
                    break;
                case Locale.EN:
                    returnValue.Append("You haven't confirmed your registration yet.");
                    break;
            }

            return returnValue.ToString();
        }
    }
}
