/*
 * Builds a log line for a player unit destroyed for an unspecified reason. The owning account and
 * unit info come from the ShipRemoved base constructor, and this constructor reads nothing further
 * from the packet. ToString writes the time and a German or English sentence with the owner's name
 * and the unit's name, each replaced by a placeholder when it was not resolved. The group is not
 * named.
 */
using System.Text;

namespace Mirorio
{
    public class PlayershipDiedByUnknownMessage : ShipRemoved
    {
        public readonly string Causer;

        internal PlayershipDiedByUnknownMessage(Connector connector, Packet packet) : base(connector, packet)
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
                    // The German placeholder is capitalised "Unbekannt", the English one lowercase
                    // "unknown", except for the leading owner, which uses "Unknown".
                    if (Account == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(Account.Name);
                    returnValue.Append("'s Einheit ");
                    if (ControllableInfo == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(ControllableInfo.Name);
                    returnValue.Append(" wurde durch einen nicht näher feststellbaren Grund zerstört.");
                    break;
                case Locale.EN:
                    // Example: owner unresolved, unit Alpha, Locale EN gives "Unknown's unit Alpha
                    // has been destroyed by an unknown cause."
                    if (Account == null)
                        returnValue.Append("Unknown");
                    else
                        returnValue.Append(Account.Name);
                    returnValue.Append("'s unit ");
                    if (ControllableInfo == null)
                        returnValue.Append("unknown");
                    else
                        returnValue.Append(ControllableInfo.Name);
                    returnValue.Append(" has been destroyed by an unknown cause.");
                    break;
            }

            return returnValue.ToString();
        }
    }
}
