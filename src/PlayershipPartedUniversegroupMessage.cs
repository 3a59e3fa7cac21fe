/*
 * Builds a log line reporting that a player left a universe group with a unit. It derives from
 * ShipRemoved and adds no fields, so the group, the account and the unit info are exactly what the
 * base constructor resolved. ToString writes the time and a German or English sentence, using a
 * placeholder for any of the three that is null.
 */
using System.Text;

namespace Mirorio
{
    public class PlayershipPartedUniversegroupMessage : ShipRemoved
    {
        /// <summary>
        /// The empty body relies on the base constructor, which runs first and sets every field the
        /// text needs.
        /// </summary>
        internal PlayershipPartedUniversegroupMessage(Connector connector, Packet packet) : base(connector, packet)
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
                    // Example in German: P1, unit Alpha, group G gives "P1 hat mit Einheit Alpha
                    // die Universengruppe G verlassen."; the English text puts the group before
                    // the unit.
                    if (Account == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(Account.Name);
                    returnValue.Append(" hat mit Einheit ");
                    if (ControllableInfo == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(ControllableInfo.Name);
                    returnValue.Append(" die Universengruppe ");
                    if (UniverseGroup == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(UniverseGroup.Name);
                    returnValue.Append(" verlassen.");
                    break;
                case Locale.EN:
                    if (Account == null)
                        returnValue.Append("Unknown");
                    else
                        returnValue.Append(Account.Name);
                    returnValue.Append(" has left the universegroup ");
                    if (UniverseGroup == null)
                        returnValue.Append("unknown");
                    else
                        returnValue.Append(UniverseGroup.Name);
                    returnValue.Append(" with unit ");
                    if (ControllableInfo == null)
                        returnValue.Append("unknown");
                    else
                        returnValue.Append(ControllableInfo.Name);
                    returnValue.Append(".");
                    break;
            }

            return returnValue.ToString();
        }
    }
}
