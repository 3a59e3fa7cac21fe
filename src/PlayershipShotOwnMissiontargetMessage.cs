/*
 * Builds a log line reporting that a player's unit shot a mission target of its own side. The
 * constructor resolves the group by packet.UniverseGroup and the account by the ushort in
 * packet.Datas[2]. When that account exists, it takes the unit info from the account's
 * controllables by packet.Ship. It then reads the target's name as a string from packet.Datas[3].
 * ToString writes the time and a German or English sentence, with placeholders for an unresolved
 * account, unit or group.
 */
using System.Text;

namespace Mirorio
{
    public class PlayershipShotOwnMissiontargetMessage : GameMessage
    {
        public readonly UniverseGroup UniverseGroup;
        public readonly Account Account;
        public readonly ControllableInfo ControllableInfo;
        public readonly string MissionTarget;

        internal PlayershipShotOwnMissiontargetMessage(Connector connector, Packet packet) : base(connector, packet)
        {
            UniverseGroup = connector.UniverseGroups.UniverseGroupMap[packet.UniverseGroup];
            // The (ushort) cast unboxes Datas[2], so it must be exactly a boxed ushort.
            Account = connector.accounts[(ushort)packet.Datas[2]];

            // A missing account leaves ControllableInfo null, which prints as the placeholder.
            if (Account != null)
                ControllableInfo = Account.controllables[packet.Ship];

            // Index 3 holds the target's name; unlike the numbered mission-target message, no
            // sequence number is read.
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
                    // German names the unit before the target and group, while English puts the
                    // unit last.
                    returnValue.Append(" hat mit Einheit ");
                    if (ControllableInfo == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(ControllableInfo.Name);
                    returnValue.Append(" das eigene Missionsziel ");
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
                    // Example: P1, target T, group G, unit Alpha gives "P1 has shot his own
                    // mission target T in universegroup G with unit Alpha."
                    returnValue.Append(" has shot his own mission target ");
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
