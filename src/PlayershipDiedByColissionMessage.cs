/*
 * Builds a log line for a player unit destroyed in a collision. The ShipRemoved base constructor
 * resolves the victim's group, account and unit first. This constructor then inspects
 * packet.Datas[3] to learn what was hit. A UInt16 there is taken as another player's account id,
 * with a byte unit id at index 4. Anything else is read as a plain causer name, and ToString picks
 * between the two sentence forms by whether CauserAccount is set.
 */
using System;
using System.Text;

namespace Mirorio
{
    public class PlayershipDiedByColissionMessage : ShipRemoved
    {
        /// <summary>
        /// Set only on the UInt16 path, and only when the accounts lookup yields a value.
        /// </summary>
        public readonly Account CauserAccount;
        /// <summary>
        /// Looked up in the causer account's own controllables, so it is null whenever
        /// CauserAccount is.
        /// </summary>
        public readonly ControllableInfo CauserControllableInfo;
        /// <summary>
        /// Holds either the raw string from Datas[3] or, on the account path, the resolved unit's
        /// Name; it stays null when that account or unit could not be resolved.
        /// </summary>
        public readonly string Causer;

        internal PlayershipDiedByColissionMessage(Connector connector, Packet packet) : base(connector, packet)
        {
            // The runtime type picks the layout. Example: a boxed UInt16 7 leads to accounts[7]
            // and then that account's controllables at the byte in Datas[4]. A boxed string such
            // as "Rock" becomes Causer directly, and Datas[4] is not read.
            if (packet.Datas[3] is UInt16)
            {
                CauserAccount = connector.accounts[(ushort)packet.Datas[3]];

                if (CauserAccount != null)
                {
                    // The (byte) cast unboxes Datas[4], so on this path that element must be a
                    // boxed byte.
                    CauserControllableInfo = CauserAccount.controllables[(byte)packet.Datas[4]];

                    if (CauserControllableInfo != null)
                        Causer = CauserControllableInfo.Name;
                }
            }
            else
                Causer = (string)packet.Datas[3];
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
                    returnValue.Append("'s Einheit ");
                    if (ControllableInfo == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(ControllableInfo.Name);
                    returnValue.Append(" wurde durch eine Kolission mit ");
                    // With no causer account, only the Causer string is written; otherwise the
                    // causer account's name, "'s Einheit " and the causer unit's name or a
                    // placeholder.
                    if (CauserAccount == null)
                        returnValue.Append(Causer);
                    else
                    {
                        returnValue.Append(CauserAccount.Name);
                        returnValue.Append("'s Einheit ");
                        if (CauserControllableInfo == null)
                            returnValue.Append("Unbekannt");
                        else
                            returnValue.Append(CauserControllableInfo.Name);
                    }
                    returnValue.Append(" in Universengruppe ");
                    if (UniverseGroup == null)
                        returnValue.Append("Unbekannt");
                    else
                        returnValue.Append(UniverseGroup.Name);
                    returnValue.Append(" zerstört.");
                    break;
                case Locale.EN:
                    if (Account == null)
                        returnValue.Append("Unknown");
                    else
                        returnValue.Append(Account.Name);
                    returnValue.Append("'s unit ");
                    if (ControllableInfo == null)
                        returnValue.Append("unknown");
                    else
                        returnValue.Append(ControllableInfo.Name);
                    returnValue.Append(" has been destroyed by a collision with ");
                    // Example: victim P1 with Alpha, causer P2 with Beta, group G gives "P1's unit
                    // Alpha has been destroyed by a collision with P2's unit Beta in universegroup
                    // G."
                    if (CauserAccount == null)
                        returnValue.Append(Causer);
                    else
                    {
                        returnValue.Append(CauserAccount.Name);
                        returnValue.Append("'s unit ");
                        if (CauserControllableInfo == null)
                            returnValue.Append("unknown");
                        else
                            returnValue.Append(CauserControllableInfo.Name);
                    }
                    returnValue.Append(" in universegroup ");
                    if (UniverseGroup == null)
                        returnValue.Append("unknown");
                    else
                        returnValue.Append(UniverseGroup.Name);
                    returnValue.Append(".");
                    break;
            }

            return returnValue.ToString();
        }
    }
}
