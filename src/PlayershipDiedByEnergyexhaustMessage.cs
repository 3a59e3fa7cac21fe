/*
 * Builds a log line for a player unit destroyed by running out of energy. The owning account and
 * unit info come from the ShipRemoved base constructor. ToString writes the time and a German or
 * English sentence with the owner's name and the unit's name, using a placeholder for either one
 * that was not resolved. The universe group resolved by the base is not named in this text.
 */
using System.Text;

namespace Mirorio
{
    public class PlayershipDiedByEnergyexhaustMessage : ShipRemoved
    {
        public readonly string Causer;

        /// <summary>
        /// The body is empty: nothing beyond what the base reads from the packet is taken here.
        /// </summary>
        internal PlayershipDiedByEnergyexhaustMessage(Connector connector, Packet packet) : base(connector, packet)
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
                    if (Account == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(Account.Name);
                    returnValue.Append("'s Einheit ");
                    if (ControllableInfo == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(ControllableInfo.Name);
                    returnValue.Append(" wurde durch Energieveschwendung zerstört.");
                    break;
                // Example: owner P1 with unit Alpha and Locale EN gives "P1's unit Alpha has been
                // destroyed by energy exhaustion."
                case Locale.EN:
                    if (Account == null)
                        returnValue.Append("Unknown");
                    else
                        returnValue.Append(Account.Name);
                    returnValue.Append("'s unit ");
                    if (ControllableInfo == null)
                        returnValue.Append("unknown");
                    else
                        returnValue.Append(ControllableInfo.Name);
                    returnValue.Append(" has been destroyed by energy exhaustion.");
                    break;
            }

            return returnValue.ToString();
        }
    }
}
