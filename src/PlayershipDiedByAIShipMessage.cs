/*
 * Builds a log line for a player unit destroyed by an AI ship. The ShipRemoved base constructor
 * runs before this body and supplies the group, the account and the unit info. This class only
 * adds the causer's name, read as a string from packet.Datas[3]. ToString writes the time and a
 * German or English sentence naming owner, unit, causer and group, with placeholders for an
 * unresolved owner, unit or group.
 */
using System.Text;

namespace Mirorio
{
    public class PlayershipDiedByAIShipMessage : ShipRemoved
    {
        public readonly string Causer;

        internal PlayershipDiedByAIShipMessage(Connector connector, Packet packet) : base(connector, packet)
        {
            // The (string) cast takes index 3 as the AI ship's name; Datas[2] was already used by
            // the base for the victim's account.
            Causer = (string)packet.Datas[3];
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
                    returnValue.Append(" wurde durch das AI-Schiff ");
                    // Causer is appended as it stands, with no placeholder branch of its own.
                    returnValue.Append(Causer);
                    returnValue.Append(" in Universengruppe ");
                    if (UniverseGroup == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(UniverseGroup.Name);
                    returnValue.Append(" zerstört.");
                    break;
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
                    // Example: owner P1, unit Alpha, causer Drone, group G gives "P1's unit Alpha
                    // has been destroyed by AI-ship Drone in universegroup G."
                    returnValue.Append(" has been destroyed by AI-ship ");
                    returnValue.Append(Causer);
                    returnValue.Append(" in universegroup ");
                    if (UniverseGroup == null)
                        returnValue.Append("unknown");
                    else
                        returnValue.Append(UniverseGroup.Name);
                    returnValue.Append(".");
                    break;
            }

            return returnValue.ToString();
        }
    }
}
