/*
 * Builds a log line reporting that one of the player's own units left a universe. Its lookups
 * mirror the entered-universe message: the unit by packet.Ship, the group by packet.UniverseGroup,
 * and the universe inside that group's UniverseMap by packet.Universe, only when the group was
 * found. ToString writes the time and a German or English sentence, using a placeholder when no
 * universe was resolved.
 */
using System.Text;

namespace Mirorio
{
    public class OwnShipPartedUniverseMessage : GameMessage
    {
        public readonly Controllable Controllable;
        public readonly UniverseGroup UniverseGroup;
        public readonly Universe Universe;

        internal OwnShipPartedUniverseMessage(Connector connector, Packet packet) : base(connector, packet)
        {
            Controllable = connector.controllables[packet.Ship];
            // The group must be resolved before the universe, because the universe id is only
            // meaningful within that group's map.
            UniverseGroup = connector.UniverseGroups.UniverseGroupMap[packet.UniverseGroup];
            // When the group lookup yields null, the universe lookup is skipped and Universe stays
            // null.
            if (UniverseGroup != null)
                Universe = UniverseGroup.UniverseMap[packet.Universe];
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
                    if (Controllable is Probe)
                        returnValue.Append("Deine Sonde ");
                    else if (Controllable is Starbase)
                        returnValue.Append("Deine Basis ");
                    else
                        returnValue.Append("Dein Schiff ");
                    returnValue.Append(Controllable.Name);
                    returnValue.Append(" hat das Universum ");
                    // Example: Starbase named Home, Universe null, Locale DE gives "Deine Basis
                    // Home hat das Universum Unbekannt verlassen."
                    if (Universe == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(Universe.Name);
                    returnValue.Append(" verlassen.");
                    break;
                case Locale.EN:
                    if (Controllable is Probe)
                        returnValue.Append("Your probe ");
                    else if (Controllable is Starbase)
                        returnValue.Append("Your starbase ");
                    else
                        returnValue.Append("Your ship ");
                    returnValue.Append(Controllable.Name);
                    returnValue.Append(" has left the universe ");
                    if (Universe == null)
                        returnValue.Append("unknown");
                    else
                        returnValue.Append(Universe.Name);
                    returnValue.Append(".");
                    break;
            }

            return returnValue.ToString();
        }
    }
}
