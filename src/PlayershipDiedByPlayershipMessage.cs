/*
 * Builds a log line for a player unit destroyed by another player's unit. ShipRemoved resolves the
 * victim's group, account and unit before this body runs. The constructor then resolves the causer
 * account from the ushort in packet.Datas[3]. Only if that account exists does it look up the
 * causer's unit in that account's controllables by the byte in packet.Datas[4]. ToString names the
 * victim's owner and unit, the causer's owner and unit, and the group, each with its own
 * placeholder.
 */
using System.Text;

namespace Mirorio
{
    public class PlayershipDiedByPlayershipMessage : ShipRemoved
    {
        public readonly Account CauserAccount;
        public readonly ControllableInfo CauserControllableInfo;

        internal PlayershipDiedByPlayershipMessage(Connector connector, Packet packet) : base(connector, packet)
        {
            // Unlike the collision message, there is no type test here: index 3 is always unboxed
            // as ushort, so it must hold that type.
            CauserAccount = connector.accounts[(ushort)packet.Datas[3]];

            // Datas[4] is read only when the causer account resolved, so a missing account skips
            // the byte cast entirely.
            if (CauserAccount != null)
                CauserControllableInfo = CauserAccount.controllables[(byte)packet.Datas[4]];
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
                    returnValue.Append(" wurde durch ");
                    // The causer's owner and unit have separate placeholders, so a found account
                    // with an unknown unit prints "P2's Einheit Unbekannt".
                    if (CauserAccount == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(CauserAccount.Name);
                    returnValue.Append("'s Einheit ");
                    if (CauserControllableInfo == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(CauserControllableInfo.Name);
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
                    // Example: victim P1 with Alpha, causer P2 with Beta, group G gives "P1's unit
                    // Alpha has been destroyed by P2's unit Beta in universegroup G."
                    returnValue.Append(" has been destroyed by ");
                    if (CauserAccount == null)
                        returnValue.Append("unknown");
                    else
                        returnValue.Append(CauserAccount.Name);
                    returnValue.Append("'s unit ");
                    if (CauserControllableInfo == null)
                        returnValue.Append("unknown");
                    else
                        returnValue.Append(CauserControllableInfo.Name);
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
