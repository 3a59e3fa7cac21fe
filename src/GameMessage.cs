namespace Mirorio
{
    /// <summary>
    /// A message about what happened in the game, as opposed to a chat message.
    /// </summary>
    public class GameMessage : Message
    {
        internal GameMessage(Connector connector, Packet packet) : base(packet)
        {
        }
    }
}
