/*
 * Turns a pushed packet into a notice that a mission target can no longer be shot, rendered in the
 * connector's locale. The universe group is resolved from the packet's header field through the
 * connector's group map, and the target is kept as its name string only. ToString prints the time,
 * the target name and the group, with a placeholder for a missing group.
 */
using System.Text;

namespace Mirorio
{
    /// <summary>
    /// A mission target of the universe group can no longer be shot. Slot 2 holds its name.
    /// </summary>
    public class MissiontargetUnavailableMessage : GameMessage
    {
        public readonly UniverseGroup UniverseGroup;
        public readonly string MissionTarget;

        internal MissiontargetUnavailableMessage(Connector connector, Packet packet) : base(connector, packet)
        {
            // The group comes from the packet header, not from the data slots, and may be null
            // here; ToString copes with that.
            UniverseGroup = connector.UniverseGroups.UniverseGroupMap[packet.UniverseGroup];
            MissionTarget = (string)packet.Datas[2];
        }

        public override string ToString()
        {
            StringBuilder returnValue = new StringBuilder();

            returnValue.Append('-');
            returnValue.Append(timeStamp.ToString("HH:mm:ss"));
            returnValue.Append("- ");

            // Only DE and EN produce text; any other locale leaves just the time prefix.
            switch (Connector.Locale)
            {
                case Locale.DE:
                    returnValue.Append("Das Missionsziel ");
                    returnValue.Append(MissionTarget);
                    returnValue.Append(" in der Universengruppe ");
                    if (UniverseGroup == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(UniverseGroup.Name);
                    returnValue.Append(" ist nicht mehr verfügbar.");
                    break;
                case Locale.EN:
                    // For a target Alpha in group Beta the line reads "-09:15:00- Mission target
                    // Alpha in universegroup Beta is unavailable."
                    returnValue.Append("Mission target ");
                    returnValue.Append(MissionTarget);
                    returnValue.Append(" in universegroup ");
                    if (UniverseGroup == null)
                        returnValue.Append("unknown");
                    else
                        returnValue.Append(UniverseGroup.Name);
                    returnValue.Append(" is unavailable.");
                    break;
            }

            return returnValue.ToString();
        }
    }
}
