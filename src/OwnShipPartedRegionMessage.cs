/*
 * Builds a log line reporting that one of the player's own units left a region. As in the
 * entered-region message, the constructor resolves the unit by packet.Ship and keeps a new
 * Location built from the unit's current Location. ToString then writes a timestamped German or
 * English sentence by Connector.Locale, with an unknown-region phrase when the region has no name.
 */
using System.Text;

namespace Mirorio
{
    public class OwnShipPartedRegionMessage : GameMessage
    {
        public readonly Controllable Controllable;
        public readonly Location Location;

        internal OwnShipPartedRegionMessage(Connector connector, Packet packet) : base(connector, packet)
        {
            Controllable = connector.controllables[packet.Ship];

            // Copying fixes whatever Controllable.Location holds when the message is built, so
            // later changes to the unit's location do not change the region named in the text.
            Location = new Location(Controllable.Location);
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
                    // Example: a Probe named Beta in a region named Core gives "Your probe Beta
                    // has left region Core." in English; with a null Name it reads "... has left
                    // an unknown region."
                    if (Location == null || Location.Name == null)
                        returnValue.Append(" hat eine unbekannte Region");
                    else
                    {
                        returnValue.Append(" hat die Region ");
                        returnValue.Append(Location.Name);
                    }
                    // German puts the verb last, so " verlassen." closes the sentence after either
                    // region phrase.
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
                    if (Location == null || Location.Name == null)
                        returnValue.Append(" has left an unknown region");
                    else
                    {
                        returnValue.Append(" has left region ");
                        returnValue.Append(Location.Name);
                    }
                    returnValue.Append(".");
                    break;
            }

            return returnValue.ToString();
        }
    }
}
