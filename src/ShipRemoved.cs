/*
 * Resolves from a packet the universe group, the owning account and the unit info shared by the
 * unit-removal messages, which their ToString overrides then format.
 */
namespace Mirorio
{
    public class ShipRemoved : GameMessage
    {
        public readonly UniverseGroup UniverseGroup;
        public readonly Account Account;
        public readonly ControllableInfo ControllableInfo;

        internal ShipRemoved(Connector connector, Packet packet) : base(connector, packet)
        {
            UniverseGroup = connector.UniverseGroups.UniverseGroupMap[packet.UniverseGroup];
            Account = connector.accounts[(ushort)packet.Datas[2]];

            // The unit id is looked up in the account's own table, so it is skipped when no
            // account resolved.
            if(Account != null)
                ControllableInfo = Account.controllables[packet.Ship];
        }
    }
}
