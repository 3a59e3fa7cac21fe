/*
 * Turns a pushed packet into a notice of a streak of kills, rendered in the connector's locale.
 * The constructor resolves three references in order: the group from the packet header, the
 * account from the 16-bit id in slot 2 and then, only if that account is found, the unit's info
 * from the account's controllables by the packet's Ship field. ToString prints each of the three,
 * or a placeholder where one is null.
 */
using System.Text;

namespace Mirorio
{
    /// <summary>
    /// A player's unit has destroyed several units in a row. Slot 3 holds how many.
    /// </summary>
    public class PlayerKilledInARowMessage : GameMessage
    {
        public readonly UniverseGroup UniverseGroup;
        public readonly Account Account;
        public readonly ControllableInfo ControllableInfo;
        public readonly int Kills;

        internal PlayerKilledInARowMessage(Connector connector, Packet packet) : base(connector, packet)
        {
            UniverseGroup = connector.UniverseGroups.UniverseGroupMap[packet.UniverseGroup];
            Account = connector.accounts[(ushort)packet.Datas[2]];

            // Without an account there is no table to look the unit up in, so ControllableInfo
            // stays null and is printed as a placeholder.
            if (Account != null)
                ControllableInfo = Account.controllables[packet.Ship];

            // Slot 3 must hold a boxed int; unboxing fails for any other boxed type.
            Kills = (int)packet.Datas[3];
        }

        public override string ToString()
        {
            StringBuilder returnValue = new StringBuilder();

            returnValue.Append('-');
            returnValue.Append(timeStamp.ToString("HH:mm:ss"));
            returnValue.Append("- ");

            // The two locales order the parts differently: DE names the unit before the count, EN
            // names the group before the unit.
            switch (Connector.Locale)
            {
                case Locale.DE:
                    if (Account == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(Account.Name);
                    // With unit Explorer, 3 kills and group Beta this gives "-18:02:33- Pilot hat
                    // mit Einheit Explorer 3 Einheiten in Folge in der Universengruppe Beta
                    // zerstört."
                    returnValue.Append(" hat mit Einheit ");
                    if (ControllableInfo == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(ControllableInfo.Name);
                    returnValue.Append(' ');
                    returnValue.Append(Kills);
                    returnValue.Append(" Einheiten in Folge in der Universengruppe ");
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
                    // The same case in EN reads "-18:02:33- Pilot has destroyed 3 units in a row
                    // in universegroup Beta with unit Explorer."
                    returnValue.Append(" has destroyed ");
                    returnValue.Append(Kills);
                    returnValue.Append(" units in a row in universegroup ");
                    if (UniverseGroup == null)
                        returnValue.Append("unknown");
                    else
                        returnValue.Append(UniverseGroup.Name);
                    returnValue.Append(" with unit ");
                    // The EN placeholder is lowercase, unlike the one for the account.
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
