/*
 * Builds a log line reporting that a player's unit shot a numbered mission target. The constructor
 * resolves the group by packet.UniverseGroup and the account by the ushort in packet.Datas[2].
 * When that account exists, it looks up the unit info by packet.Ship in the account's
 * controllables. It also reads the target's name from packet.Datas[3] and its sequence number from
 * packet.Datas[4]. ToString writes the time and a German or English sentence that shows the number
 * after a "#".
 */
using System.Text;

namespace Mirorio
{
    public class PlayershipShotMissiontargetMessage : GameMessage
    {
        public readonly UniverseGroup UniverseGroup;
        public readonly Account Account;
        public readonly ControllableInfo ControllableInfo;
        public readonly string MissionTarget;
        /// <summary>
        /// Unboxed from Datas[4] with (int), so that element must be a boxed int.
        /// </summary>
        public readonly int SequenceNumber;

        internal PlayershipShotMissiontargetMessage(Connector connector, Packet packet) : base(connector, packet)
        {
            UniverseGroup = connector.UniverseGroups.UniverseGroupMap[packet.UniverseGroup];
            Account = connector.accounts[(ushort)packet.Datas[2]];

            // The unit lookup depends on the resolved account, because the unit id indexes that
            // account's own controllables.
            if (Account != null)
                ControllableInfo = Account.controllables[packet.Ship];

            // The target's name comes from index 3 and its number from index 4; Datas[2] is
            // already used for the account.
            MissionTarget = (string)packet.Datas[3];
            SequenceNumber = (int)packet.Datas[4];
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
                    returnValue.Append(" das Missionsziel ");
                    returnValue.Append(MissionTarget);
                    // Example: target T with SequenceNumber 3 renders as "T (#3)", followed by the
                    // group phrase.
                    returnValue.Append(" (#");
                    returnValue.Append(SequenceNumber);
                    returnValue.Append(") in der Universengruppe ");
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
                    // Example: P1, target T number 3, group G, unit Alpha gives "P1 has shot
                    // mission target T (#3) in universegroup G with unit Alpha."
                    returnValue.Append(" has shot mission target ");
                    returnValue.Append(MissionTarget);
                    returnValue.Append(" (#");
                    returnValue.Append(SequenceNumber);
                    returnValue.Append(") in universegroup ");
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
