/*
 * Builds a log line reporting that a player's unit shot an enemy mission target. The constructor
 * resolves the group by packet.UniverseGroup and the account by the ushort in packet.Datas[2].
 * When that account exists, it takes the unit info from the account's controllables by
 * packet.Ship. It then reads the target's name as a string from packet.Datas[3]. ToString writes
 * the time and a German or English sentence, with placeholders for an unresolved account, unit or
 * group.
 */
using System.Text;

namespace Mirorio
{
    public class PlayershipShotEnemyMissiontargetMessage : GameMessage
    {
        public readonly UniverseGroup UniverseGroup;
        public readonly Account Account;
        public readonly ControllableInfo ControllableInfo;
        public readonly string MissionTarget;

        internal PlayershipShotEnemyMissiontargetMessage(Connector connector, Packet packet) : base(connector, packet)
        {
            UniverseGroup = connector.UniverseGroups.UniverseGroupMap[packet.UniverseGroup];
            // The (ushort) cast unboxes Datas[2], so it must hold exactly a boxed ushort.
            Account = connector.accounts[(ushort)packet.Datas[2]];

            // Without an account there is no table to search, so ControllableInfo stays null.
            if (Account != null)
                ControllableInfo = Account.controllables[packet.Ship];

            // The (string) cast accepts a null element; a non-string value there throws
            // InvalidCastException.
            MissionTarget = (string)packet.Datas[3];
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
                    // The German text calls the unit "Schiff" here, while the English text says
                    // "unit".
                    returnValue.Append(" hat mit Schiff ");
                    if (ControllableInfo == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(ControllableInfo.Name);
                    returnValue.Append(" das gegnerische Missionsziel ");
                    // MissionTarget has no placeholder branch and is appended as read from the
                    // packet.
                    returnValue.Append(MissionTarget);
                    returnValue.Append(" in der Universengruppe ");
                    if (UniverseGroup == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(UniverseGroup.Name);
                    returnValue.Append(" abgeschossen.");
                    break;
                case Locale.EN:
                    if (Account == null)
                        returnValue.Append("Unknown");
                    else
                        returnValue.Append(Account.Name);
                    // Example: P1, target T, group G, unit Alpha gives "P1 has shot the enemy
                    // mission target T in universegroup G with unit Alpha."
                    returnValue.Append(" has shot the enemy mission target ");
                    returnValue.Append(MissionTarget);
                    returnValue.Append(" in universegroup ");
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
