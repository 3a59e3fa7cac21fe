/*
 * Builds a log line reporting that one of the player's own units entered a universe. The
 * constructor resolves the unit by packet.Ship and the universe group by packet.UniverseGroup.
 * Only when a group is found does it look up the universe in that group's own UniverseMap by
 * packet.Universe. ToString writes the time and a German or English sentence chosen by
 * Connector.Locale, naming the universe or a placeholder.
 */
using System.Text;

namespace Mirorio
{
    public class OwnShipEnteredUniverseMessage : GameMessage
    {
        public readonly Controllable Controllable;
        public readonly UniverseGroup UniverseGroup;
        public readonly Universe Universe;

        internal OwnShipEnteredUniverseMessage(Connector connector, Packet packet) : base(connector, packet)
        {
            Controllable = connector.controllables[packet.Ship];
            // The group must be resolved first, because universe ids are looked up inside the
            // group's UniverseMap, not in a connector-wide table.
            UniverseGroup = connector.UniverseGroups.UniverseGroupMap[packet.UniverseGroup];
            // Without a group, Universe keeps its default null, which ToString turns into the
            // placeholder.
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
                    // Example: with Universe null, a probe named Alpha gives "Deine Sonde Alpha
                    // hat das Universum Unbekannt betreten."; the English branch writes lowercase
                    // "unknown" instead.
                    if (Universe == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(Universe.Name);
                    returnValue.Append(" betreten.");
                    break;
                case Locale.EN:
                    if (Controllable is Probe)
                        returnValue.Append("Your probe ");
                    else if (Controllable is Starbase)
                        returnValue.Append("Your starbase ");
                    else
                        returnValue.Append("Your ship ");
                    returnValue.Append(Controllable.Name);
                    returnValue.Append(" has entered the universe ");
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
