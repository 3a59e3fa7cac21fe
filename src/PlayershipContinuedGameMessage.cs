/*
 * Builds a log line reporting that a player continued the game with one unit in a universe group.
 * The constructor resolves the group by packet.UniverseGroup and the account by the ushort in
 * packet.Datas[2]. If that account exists, it then takes the unit info from the account's
 * controllables by packet.Ship. ToString writes the time and a German or English sentence, with a
 * placeholder for each of the three parts that was not resolved.
 */
using System.Text;

namespace Mirorio
{
    public class PlayershipContinuedGameMessage : GameMessage
    {
        public readonly UniverseGroup UniverseGroup;
        public readonly Account Account;
        public readonly ControllableInfo ControllableInfo;

        internal PlayershipContinuedGameMessage(Connector connector, Packet packet) : base(connector, packet)
        {
            UniverseGroup = connector.UniverseGroups.UniverseGroupMap[packet.UniverseGroup];
            // The (ushort) cast unboxes Datas[2], so that element must hold exactly a boxed
            // ushort.
            Account = connector.accounts[(ushort)packet.Datas[2]];

            // Unit info lives in the account's own controllables table, so without an account
            // ControllableInfo stays null and prints as the placeholder.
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
                    returnValue.Append(" hat mit Einheit ");
                    if (ControllableInfo == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(ControllableInfo.Name);
                    returnValue.Append(" das Spiel in der Universengruppe ");
                    if (UniverseGroup == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(UniverseGroup.Name);
                    returnValue.Append(" fortgesetzt.");
                    break;
                case Locale.EN:
                    if (Account == null)
                        returnValue.Append("Unknown");
                    else
                        returnValue.Append(Account.Name);
                    // Example: account P1, unit Alpha, group G gives "P1 has continued the game
                    // with Alpha in universegroup G."; both languages put the unit before the
                    // group.
                    returnValue.Append(" has continued the game with ");
                    if (ControllableInfo == null)
                        returnValue.Append("unknown");
                    else
                        returnValue.Append(ControllableInfo.Name);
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
