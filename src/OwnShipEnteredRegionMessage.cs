/*
 * Builds a log line reporting that one of the player's own units entered a region. The constructor
 * looks up the unit in the connector's controllables by packet.Ship and keeps a new Location made
 * from the unit's Location. ToString then writes a time prefix and a German or English sentence,
 * chosen by Connector.Locale. The sentence names the unit by its runtime type and uses an
 * unknown-region phrase when no region name is available.
 */
using System.Text;

namespace Mirorio
{
    public class OwnShipEnteredRegionMessage : GameMessage
    {
        /// <summary>
        /// Resolved once in the constructor, but ToString reads Name at call time, not at
        /// construction.
        /// </summary>
        public readonly Controllable Controllable;
        public readonly Location Location;

        internal OwnShipEnteredRegionMessage(Connector connector, Packet packet) : base(connector, packet)
        {
            Controllable = connector.controllables[packet.Ship];

            // The region is copied, so the text names the region entered at message time even
            // after the unit's own Location has been updated.
            Location = new Location(Controllable.Location);
        }

        public override string ToString()
        {
            StringBuilder returnValue = new StringBuilder();

            returnValue.Append('-');
            // The HH:mm:ss pattern is a 24-hour clock, so a message stamped 14:05:09 starts with
            // "-14:05:09- ".
            returnValue.Append(timeStamp.ToString("HH:mm:ss"));
            returnValue.Append("- ");

            // Only DE and EN produce a sentence; any other Locale value falls through the switch,
            // and the result is just the time prefix.
            switch (Connector.Locale)
            {
                case Locale.DE:
                    // Probe is tested before Starbase, and every other runtime type gets the ship
                    // wording.
                    if (Controllable is Probe)
                        returnValue.Append("Deine Sonde ");
                    else if (Controllable is Starbase)
                        returnValue.Append("Deine Basis ");
                    else
                        returnValue.Append("Dein Schiff ");
                    returnValue.Append(Controllable.Name);
                    // Example: a plain ship named Alpha in a region whose Name is null gives "Dein
                    // Schiff Alpha hat eine unbekannte Region betreten."
                    if (Location == null || Location.Name == null)
                        returnValue.Append(" hat eine unbekannte Region");
                    else
                    {
                        returnValue.Append(" hat die Region ");
                        returnValue.Append(Location.Name);
                    }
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
                    if (Location == null || Location.Name == null)
                        returnValue.Append(" has entered an unknown region");
                    else
                    {
                        returnValue.Append(" has entered region ");
                        returnValue.Append(Location.Name);
                    }
                    returnValue.Append(".");
                    break;
            }

            return returnValue.ToString();
        }
    }
}
