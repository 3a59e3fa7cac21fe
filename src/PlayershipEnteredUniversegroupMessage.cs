/*
 * Builds a log line reporting that a player joined a universe group with a unit. The constructor
 * resolves the group by packet.UniverseGroup and the account by the ushort in packet.Datas[2].
 * Only when the account exists does it take the unit info from that account's controllables by
 * packet.Ship. This matches the lookups in ShipRemoved, though the class derives from GameMessage
 * directly. ToString writes the time and a German or English sentence with placeholders for
 * unresolved parts.
 */
using System.Text;

namespace Mirorio
{
    public class PlayershipEnteredUniversegroupMessage : GameMessage
    {
        public readonly UniverseGroup UniverseGroup;
        public readonly Account Account;
        public readonly ControllableInfo ControllableInfo;

        internal PlayershipEnteredUniversegroupMessage(Connector connector, Packet packet) : base(connector, packet)
        {
            UniverseGroup = connector.UniverseGroups.UniverseGroupMap[packet.UniverseGroup];
            // The (ushort) cast unboxes Datas[2], so that element must be exactly a boxed ushort.
            Account = connector.accounts[(ushort)packet.Datas[2]];

            // The unit id is only meaningful within an account's own controllables, hence the
            // lookup waits for a resolved account.
            if (Account != null)
                ControllableInfo = Account.controllables[packet.Ship];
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
                    // German names the unit before the group, while English names the group first
                    // and appends " with unit ..." at the end.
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
                    returnValue.Append(" betreten.");
                    break;
                case Locale.EN:
                    if (Account == null)
                        returnValue.Append("Unknown");
                    else
                        returnValue.Append(Account.Name);
                    // Example: P1, group G, unit Alpha gives "P1 has joined the universegroup G
                    // with unit Alpha."
                    returnValue.Append(" has joined the universegroup ");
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
