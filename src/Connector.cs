using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Diagnostics;

namespace Mirorio
{
    /// <summary>
    /// The connection between client and the mirorio.
    /// </summary>
    public class Connector : IEnumerable<Controllable>
    {
        /// <summary>
        /// This locale affects the server regarding messages sent from the server.
        /// </summary>
        public static Locale Locale;

        #region properties
        /// <summary>
        /// The connection to Mirorio.
        /// </summary>
        private Connection connection;

        /// <summary>
        /// The account used to play Mirorio.
        /// </summary>
        private Account account;

        /// <summary>
        /// Will contain all accounts on the currently connected gameserver known by this connection.
        /// </summary>
        internal Account[] accounts = new Account[512];

        /// <summary>
        /// Will contain all bound controllables of the logged in player.
        /// </summary>
        internal Controllable[] controllables = new Controllable[256];

        /// <summary>
        /// This object is used to safely get a snapshot of controllables.
        /// </summary>
        internal object SyncControllables = new object();

        /// <summary>
        /// The universeHolder of all universegroups this account is member of.
        /// </summary>
        private UniverseHolder universeHolder;

        /// <summary>
        /// The list of messages which haven't read yet.
        /// </summary>
        private List<Message> messages = new List<Message>();

        /// <summary>
        /// Used to synchronize access to the message list.
        /// </summary>
        private object syncMessages = new object();

        /// <summary>
        /// The configuration section of the server.
        /// </summary>
        public readonly Configuration Configuration;

        /// <summary>
        /// A counter which is increased with every tick of the server.
        /// </summary>
        internal volatile int turnCounter = 1;

        /// <summary>
        /// A stopwatch.
        /// </summary>
        internal Stopwatch SW = new Stopwatch();

        /// <summary>
        /// All damn packets which are tracked according to their events.
        /// </summary>
        internal bool[] CourseTracking = new bool[6];
        #endregion

        #region public code
        /// <summary>
        /// Creates a new connection to Mirorio.
        /// </summary>
        /// <exception cref="GameException">Thrown when creation failed, perhaps there is another game already in progress.</exception>
        public Connector()
        {
            // The stopwatch runs from construction on, so it measures time since this connector
            // was created.
            SW.Start();

            try
            {
                // Configuration is built before the connection exists, because incoming tick
                // packets write to Configuration.load and call NextTick as soon as the handler is
                // attached.
                Configuration = new Configuration(this);
                // The holder exists before the connection, so that universe group packets pushed
                // right after the handshake find it.
                universeHolder = new UniverseHolder(this);

                connection = new Connection("galaxy.example", 22);
                // The handler is attached before the first packet is sent, so that the reply
                // carrying this session id reaches Blocker.Unblock instead of being dropped.
                connection.PacketReceived += new Connection.PacketDelegate(PacketReceived);

                // The blocker's ID goes out as the packet session; a reply with the same nonzero
                // session releases Block below and is not routed to the PathA handlers.
                Blocker blocker = new Blocker();
                Packet packet = new Packet();

                packet.Session = blocker.ID;
                packet.PathB = 0x01;

                // The handshake payload is, in order, a UInt16, a platform byte and the value from
                // GenHash.Get; the order is part of the exchange with the server.
                packet.Datas.Add((UInt16)11);

                // The platform byte tells Mono apart from the Microsoft runtime by probing for the
                // type Mono.Runtime: Platform.Mono when it is found, Platform.DotNet when it is not.
                if (Type.GetType("Mono.Runtime") == null)
                    packet.Datas.Add((byte)Platform.DotNet);
                else
                    packet.Datas.Add((byte)Platform.Mono);

                packet.Datas.Add(GenHash.Get());

                Send(packet);

                // The constructor does not return until the server has answered the handshake.
                blocker.Block();
            }
            catch (GameException exception)
            {
                // A GameException is passed on unchanged, so a specific failure state from the
                // handshake is kept. Any other exception becomes ConnectFailed below. The opened
                // connection is closed in both cases.
                if (connection != null)
                    connection.Close();
                throw exception;
            }
            catch (Exception)
            {
                if (connection != null)
                    connection.Close();
                throw new GameException(GameExceptionState.ConnectFailed);
            }
        }

        /// <summary>
        /// Sends a packet immediately.
        /// </summary>
        /// <param name="packet">The packet to be sent out.</param>
        internal void Send(Packet packet)
        {
            // Any failure in sending or flushing is reported as NetworkConnectionReset, and the
            // original exception is discarded.
            try
            {
                connection.Send(packet);
                connection.Flush();
            }
            catch
            {
                throw new GameException(GameExceptionState.NetworkConnectionReset);
            }
        }

        /// <summary>
        /// Sends a packet, but doesn't flush out the data and sends the packet.
        /// </summary>
        /// <param name="packet">The packet to be put in the outgoing queue.</param>
        internal void SendUnflushed(Packet packet)
        {
            try
            {
                // The packet only goes into the connection's outgoing data. It leaves together
                // with the next Send, which flushes.
                connection.Send(packet);
            }
            catch
            {
                throw new GameException(GameExceptionState.NetworkConnectionReset);
            }
        }

        /// <summary>
        /// Will be called whenever a packet is received.
        /// </summary>
        /// <param name="connection">The connection which received the packet.</param>
        /// <param name="packet">The packet received.</param>
        private void PacketReceived(Connection connection, Packet packet)
        {
            // Packets with a nonzero session are replies to a blocking request and go only to the
            // waiting Blocker. Only session 0 packets are server pushes that reach the dispatch
            // below.
            if (packet.Session > 0)
                Blocker.Unblock(packet.Session, packet);
            else
                try
                {
                    // A PathA value without a case, including 0x01, is ignored without notice.
                    switch (packet.PathA)
                    {
                        case 0x00:
                            PacketReceived_Generic(connection, packet);
                            break;
                        case 0x02:
                            PacketReceived_AccountManagement(connection, packet);
                            break;
                        case 0x03:
                            PacketReceived_UniverseGroup(connection, packet);
                            break;
                        case 0x04:
                            PacketReceived_Universe(connection, packet);
                            break;
                        case 0x05:
                            PacketReceived_Controllable(connection, packet);
                            break;
                    }
                }
                catch (Exception exception)
                {
                    // A failure while handling one pushed packet is printed to the console in red
                    // and then swallowed, so the receive loop continues with the next packet. The
                    // previous console colour is restored afterwards.
                    ConsoleColor oldColor = Console.ForegroundColor;

                    Console.ForegroundColor = ConsoleColor.Red;

                    Console.WriteLine("!!!   !!!   !!!   !!!   !!!   !!!   !!!   !!!   !!!   !!!   !!!\n" + exception.Message + "\nStackTrace:\n" + exception.StackTrace + "\nPacket:\n" + packet.ToString() + "!!!   !!!   !!!   !!!   !!!   !!!   !!!   !!!   !!!   !!!   !!!");

                    Console.ForegroundColor = oldColor;
                }
        }

        /// <summary>
        /// Will be called whenever a packet with pathA 0x00 is received.
        /// </summary>
        /// <param name="connection">The connection which received the packet.</param>
        /// <param name="packet">The packet received.</param>
        private void PacketReceived_Generic(Connection connection, Packet packet)
        {
            switch (packet.PathB)
            {
                // A ping is answered by sending the same packet object back unchanged.
                case 0x00: // Ping
                    Send(packet);
                    break;
                case 0x01: // Compute
                    // Each compute packet is one server tick. Wait() polls turnCounter for a
                    // change, so it is bumped first, before load and NextTick.
                    turnCounter++;
                    Configuration.load = (ServerLoad)((byte)packet.Datas[0]);
                    Configuration.NextTick();

                    // The counter is reset to 0 before it can reach int.MaxValue, so ++ never
                    // overflows. Wait() only needs the value to change, not to grow.
                    if (turnCounter > int.MaxValue - 1)
                        turnCounter = 0;
                    break;
                case 0x02: // Message
                    // The first data byte picks the message class, from 0x00 to 0x18. Any other
                    // value adds nothing. Each constructor reads the rest of the packet itself.
                    lock (syncMessages)
                    {
                        switch ((byte)packet.Datas[0])
                        {
                            case 0x00:
                                messages.Add(new SystemMessage(this, packet));
                                break;
                            case 0x01:
                                messages.Add(new MulticastChatMessage(this, packet));
                                break;
                            case 0x02:
                                messages.Add(new UnicastChatMessage(this, packet));
                                break;
                            case 0x03:
                                messages.Add(new BinaryChatMessage(this, packet));
                                break;
                            case 0x04:
                                messages.Add(new PlayershipEnteredUniversegroupMessage(this, packet));
                                break;
                            case 0x05:
                                messages.Add(new PlayershipPartedUniversegroupMessage(this, packet));
                                break;
                            case 0x06:
                                messages.Add(new PlayershipDiedByColissionMessage(this, packet));
                                break;
                            case 0x07:
                                messages.Add(new PlayershipDiedByPlayershipMessage(this, packet));
                                break;
                            case 0x08:
                                messages.Add(new PlayershipDiedByAIShipMessage(this, packet));
                                break;
                            case 0x09:
                                messages.Add(new PlayershipDiedByEnergyexhaustMessage(this, packet));
                                break;
                            case 0x0A:
                                messages.Add(new PlayershipDiedByUnknownMessage(this, packet));
                                break;
                            case 0x0B:
                                messages.Add(new PlayershipContinuedGameMessage(this, packet));
                                break;
                            case 0x0C:
                                messages.Add(new PlayershipShotMissiontargetMessage(this, packet));
                                break;
                            case 0x0D:
                                messages.Add(new PlayershipShotOwnMissiontargetMessage(this, packet));
                                break;
                            case 0x0E:
                                messages.Add(new PlayershipShotEnemyMissiontargetMessage(this, packet));
                                break;
                            case 0x0F:
                                messages.Add(new OwnShipEnteredRegionMessage(this, packet));
                                break;
                            case 0x10:
                                messages.Add(new OwnShipPartedRegionMessage(this, packet));
                                break;
                            case 0x11:
                                messages.Add(new OwnShipEnteredUniverseMessage(this, packet));
                                break;
                            case 0x12:
                                messages.Add(new OwnShipPartedUniverseMessage(this, packet));
                                break;
                            case 0x13:
                                messages.Add(new PlayerReceivedAchievementMessage(this, packet));
                                break;
                            case 0x14:
                                messages.Add(new PlayerKilledInARowMessage(this, packet));
                                break;
                            case 0x15:
                                messages.Add(new DidntConfirmOptinMessage(this, packet));
                                break;
                            case 0x16:
                                messages.Add(new UnreadMailsMessage(this, packet));
                                break;
                            case 0x17:
                                messages.Add(new MissiontargetAvailableAgainMessage(this, packet));
                                break;
                            case 0x18:
                                messages.Add(new MissiontargetUnavailableMessage(this, packet));
                                break;
                        }
                    }
                    break;
                case 0x04: // Course tracking
                    // Only slots 0 to 5 exist in CourseTracking. A larger Ship value is ignored
                    // rather than causing an out-of-range write.
                    if (packet.Ship < CourseTracking.Length)
                        CourseTracking[packet.Ship] = true;
                    break;
            }
        }

        /// <summary>
        /// Will be called whenever a packet with pathA 0x02 is received.
        /// </summary>
        /// <param name="connection">The connection which received the packet.</param>
        /// <param name="packet">The packet received.</param>
        private void PacketReceived_AccountManagement(Connection connection, Packet packet)
        {
            switch (packet.PathB)
            {
                case 0x00: // Update self
                    // In this path the UniverseGroup field of the packet is used as the account
                    // index into the 512-slot array, not as a universe group id.
                    if (accounts[packet.UniverseGroup] == null)
                        accounts[packet.UniverseGroup] = new Account(this, packet.UniverseGroup, (string)packet.Datas[0], (Locale)(byte)packet.Datas[1], new TimeSpan((long)packet.Datas[2]), (bool)packet.Datas[3], (bool)packet.Datas[4], (bool)packet.Datas[5], (bool)packet.Datas[6], (bool)packet.Datas[7], (bool)packet.Datas[8], (long)packet.Datas[9], (long)packet.Datas[10], (Team)(byte)packet.Datas[11], (Platform)(byte)packet.Datas[12]);
                    else
                        accounts[packet.UniverseGroup].Update((Locale)(byte)packet.Datas[1], new TimeSpan((long)packet.Datas[2]), (bool)packet.Datas[3], (bool)packet.Datas[4], (bool)packet.Datas[5], (bool)packet.Datas[6], (bool)packet.Datas[7], (bool)packet.Datas[8], (long)packet.Datas[9], (long)packet.Datas[10], (Team)(byte)packet.Datas[11]);
                    break;
                case 0x01: // Zero account
                    if (accounts[packet.UniverseGroup] != null)
                    {
                        // The slot is cleared first and the account is then removed from its
                        // group, so a lookup by slot no longer finds the account while it is being
                        // detached.
                        Account deadGuy = accounts[packet.UniverseGroup];

                        accounts[packet.UniverseGroup] = null;

                        if (deadGuy.universeGroup != null)
                        {
                            deadGuy.universeGroup.RemoveAccount(deadGuy);
                            deadGuy.universeGroup = null;
                        }
                    }
                    break;
                case 0x02: // Attach account to universegroup
                    Account account = accounts[packet.UniverseGroup];
                    // Here the universe group id comes from Datas[0] as a ushort, while the
                    // account index comes from the UniverseGroup header field.
                    UniverseGroup universeGroup = universeHolder.UniverseGroupMap[(ushort)packet.Datas[0]];

                    if (account != null && universeGroup != null)
                    {
                        universeGroup.AddAccount(account);
                        account.universeGroup = universeGroup;
                    }
                    break;
                case 0x03: // Detach account
                    Account account2 = accounts[packet.UniverseGroup];

                    if (account2 != null)
                    {
                        // This returns from the whole handler rather than only leaving the switch.
                        // Nothing follows the switch, so the effect is the same as break.
                        if (account2.universeGroup == null)
                            return;

                        account2.universeGroup.RemoveAccount(account2);
                        account2.universeGroup = null;
                    }
                    break;
                case 0x04: // Update controllable
                    Account account3 = accounts[packet.UniverseGroup];

                    if (account3 != null)
                    {
                        ControllableInfo info = account3.controllables[packet.Ship];

                        if (info == null)
                        {
                            // A new entry is only made from a full 6-item packet. The first byte
                            // picks probe (1), ship (2) or starbase (3). The Datas order is name,
                            // flag, string, float, flag, which differs from the constructor's
                            // parameter order.
                            if (packet.Datas.Count == 6)
                                switch ((byte)packet.Datas[0])
                                {
                                    case 0x01:
                                        account3.controllables[packet.Ship] = new ProbeInfo((string)packet.Datas[1], (float)packet.Datas[4], (string)packet.Datas[3], (bool)packet.Datas[2], (bool)packet.Datas[5]);
                                        break;
                                    case 0x02:
                                        account3.controllables[packet.Ship] = new ShipInfo((string)packet.Datas[1], (float)packet.Datas[4], (string)packet.Datas[3], (bool)packet.Datas[2], (bool)packet.Datas[5]);
                                        break;
                                    case 0x03:
                                        account3.controllables[packet.Ship] = new StarbaseInfo((string)packet.Datas[1], (float)packet.Datas[4], (string)packet.Datas[3], (bool)packet.Datas[2], (bool)packet.Datas[5]);
                                        break;
                                }
                        }
                        else
                        {
                            // For an existing entry, 6 items is a full update and 2 items updates
                            // only the two flags. Other counts are ignored.
                            if (packet.Datas.Count == 6)
                                info.Update((float)packet.Datas[4], (string)packet.Datas[3], (bool)packet.Datas[2], (bool)packet.Datas[5]);
                            else
                                if (packet.Datas.Count == 2)
                                    info.Update((bool)packet.Datas[0], (bool)packet.Datas[1]);
                        }
                    }
                    break;
                case 0x05: // Zero controllable
                    Account account4 = accounts[packet.UniverseGroup];

                    if (account4 != null && account4.controllables[packet.Ship] != null)
                        account4.controllables[packet.Ship] = null;
                    break;
                case 0x06: // Update controllable Score
                    Account account5 = accounts[packet.UniverseGroup];

                    if (account5 != null)
                    {
                        ControllableInfo info2 = account5.controllables[packet.Ship];

                        // The score fields are passed as Datas[2], [0], [1], in that order. Both
                        // the account's info and the player's own controllable in the same slot
                        // get the same values.
                        if (info2 != null)
                            info2.Update((long)packet.Datas[2], (long)packet.Datas[0], (long)packet.Datas[1]);

                        // Only the logged-in player's account also mirrors the score onto the live
                        // Controllable, because controllables holds only that player's units.
                        if (account5 == this.account && controllables[packet.Ship] != null)
                            controllables[packet.Ship].Scores.update((long)packet.Datas[2], (long)packet.Datas[0], (long)packet.Datas[1]);
                    }
                    break;
                case 0x07: // Update Account Score
                    Account account6 = accounts[packet.UniverseGroup];

                    if (account6 != null)
                        account6.Update((long)packet.Datas[0], (long)packet.Datas[1]);
                    break;
                case 0x08: // Update Account Game Status
                    Account account7 = accounts[packet.UniverseGroup];

                    if (account7 != null)
                        account7.Update((long)packet.Datas[0]);
                    break;
                case 0x09: // Update Account Team
                    Account account8 = accounts[packet.UniverseGroup];

                    // For a team change the team value travels in the Ship header field, not in
                    // Datas.
                    if (account8 != null)
                        account8.team = (Team)packet.Ship;
                    break;
            }
        }

        /// <summary>
        /// Will be called whenever a packet with pathA 0x03 is received.
        /// </summary>
        /// <param name="connection">The connection which received the packet.</param>
        /// <param name="packet">The packet received.</param>
        private void PacketReceived_UniverseGroup(Connection connection, Packet packet)
        {
            switch (packet.PathB)
            {
                case 0x00: // Update
                    // As with accounts, the first packet for an id creates the group and later
                    // packets update it in place with the same 16 fields.
                    if (universeHolder.UniverseGroupMap[packet.UniverseGroup] == null)
                        universeHolder.UniverseGroupMap[packet.UniverseGroup] = new UniverseGroup(this, packet.UniverseGroup, (string)packet.Datas[0], new DateTime((long)packet.Datas[1]), (string)packet.Datas[2], (string)packet.Datas[3], (string)packet.Datas[4], (string)packet.Datas[5], (GameType)(byte)packet.Datas[6], (byte[])packet.Datas[7], (byte)packet.Datas[8], (ushort)packet.Datas[9], (byte)packet.Datas[10], (byte)packet.Datas[11], (bool)packet.Datas[12], (bool)packet.Datas[13], (Difficulty)(byte)packet.Datas[14], (bool)packet.Datas[15]);
                    else
                        universeHolder.UniverseGroupMap[packet.UniverseGroup].Update((string)packet.Datas[0], new DateTime((long)packet.Datas[1]), (string)packet.Datas[2], (string)packet.Datas[3], (string)packet.Datas[4], (string)packet.Datas[5], (GameType)(byte)packet.Datas[6], (byte[])packet.Datas[7], (byte)packet.Datas[8], (ushort)packet.Datas[9], (byte)packet.Datas[10], (byte)packet.Datas[11], (bool)packet.Datas[12], (bool)packet.Datas[13], (Difficulty)(byte)packet.Datas[14], (bool)packet.Datas[15]);
                    break;
                case 0x01: // Zero universegroup
                    universeHolder.UniverseGroupMap[packet.UniverseGroup] = null;
                    break;
                case 0x02: // Score
                    // This does not check for null. A score for an unknown group throws, and the
                    // exception is logged and swallowed by PacketReceived.
                    universeHolder.UniverseGroupMap[packet.UniverseGroup].updateScores((Team)packet.Ship, (long)packet.Datas[2], (long)packet.Datas[0], (long)packet.Datas[1]);
                    break;
            }
        }

        /// <summary>
        /// Will be called whenever a packet with pathA 0x04 is received.
        /// </summary>
        /// <param name="connection">The connection which received the packet.</param>
        /// <param name="packet">The packet received.</param>
        private void PacketReceived_Universe(Connection connection, Packet packet)
        {
            // The group is looked up once for every case. If it is missing, any universe packet
            // for it throws, and the exception is logged by the dispatcher.
            UniverseGroup universeGroup = universeHolder.UniverseGroupMap[packet.UniverseGroup];

            switch (packet.PathB)
            {
                case 0x00: // Update
                    if (universeGroup.UniverseMap[packet.Universe] == null)
                        universeGroup.UniverseMap[packet.Universe] = new Universe(this, universeGroup, packet.Universe, (string)packet.Datas[0], new DateTime((long)packet.Datas[1]), (string)packet.Datas[2], (string)packet.Datas[3], (bool)packet.Datas[4], (bool)packet.Datas[5]);
                    else
                        universeGroup.UniverseMap[packet.Universe].Update((string)packet.Datas[0], new DateTime((long)packet.Datas[1]), (string)packet.Datas[2], (string)packet.Datas[3], (bool)packet.Datas[4], (bool)packet.Datas[5]);
                    break;
                case 0x01: // Zero universe
                    universeGroup.UniverseMap[packet.Universe] = null;
                    break;
                case 0x02: // ViewUnit
                    // View units and locations are appended and never replaced here, so repeated
                    // packets add entries again.
                    universeGroup.UniverseMap[packet.Universe].viewUnits.Add(Unit.FromPacket(packet, this));
                    break;
                case 0x03: // AdministrativeLocation
                    universeGroup.UniverseMap[packet.Universe].locations.Add(new AdministrativeLocation((Team)(byte)packet.Datas[0], (string)packet.Datas[1], (float)packet.Datas[2], (float)packet.Datas[3], (float)packet.Datas[4], (float)packet.Datas[5], (bool)packet.Datas[6], (bool)packet.Datas[7], (bool)packet.Datas[8], (bool)packet.Datas[9], (byte)packet.Datas[10]));
                    break;
            }
        }

        /// <summary>
        /// Will be called whenever a packet with pathA 0x05 is received.
        /// </summary>
        /// <param name="connection">The connection which received the packet.</param>
        /// <param name="packet">The packet received.</param>
        internal void PacketReceived_Controllable(Connection connection, Packet packet)
        {
            // The Ship header field indexes the 256-slot controllables array of the logged-in
            // player.
            Controllable controllable = controllables[packet.Ship];

            switch (packet.PathB)
            {
                case 0x00: // Update
                    if (controllable == null)
                    {
                        // Only a 15-item packet of kind 1 (probe) or kind 3 (starbase) creates a
                        // unit here. Ships are not created from this packet. Other kinds or counts
                        // leave the slot empty.
                        if (packet.Datas.Count == 15)
                            switch ((byte)packet.Datas[0])
                            {
                                case 0x01:
                                    controllables[packet.Ship] = new Probe((string)packet.Datas[1], (float)packet.Datas[2], (float)packet.Datas[3], (float)packet.Datas[4], (float)packet.Datas[6], (float)packet.Datas[7], (float)packet.Datas[8], (float)packet.Datas[9], (float)packet.Datas[10], (float)packet.Datas[11], (float)packet.Datas[12]);
                                    // Activate receives the slot index, which becomes the unit's
                                    // id in later packets.
                                    controllables[packet.Ship].Activate(packet.Ship, this);
                                    break;
                                case 0x03:
                                    controllables[packet.Ship] = new Starbase((string)packet.Datas[1], (float)packet.Datas[2], (float)packet.Datas[3], (float)packet.Datas[4], (float)packet.Datas[6], (float)packet.Datas[7], (float)packet.Datas[8], (float)packet.Datas[9], (float)packet.Datas[10], (float)packet.Datas[11], (float)packet.Datas[12]);
                                    controllables[packet.Ship].Activate(packet.Ship, this);
                                    break;
                            }
                    }
                    else
                        if (packet.Datas.Count == 2)
                            controllable.Update((EnergySystemKind)(byte)packet.Datas[0], (float)packet.Datas[1]);
                        else
                            if (packet.Datas.Count == 8)
                                controllable.Update((float)packet.Datas[0], (float)packet.Datas[1], (float)packet.Datas[2], (float)packet.Datas[3], (float)packet.Datas[4], (float)packet.Datas[5], (float)packet.Datas[6], (float)packet.Datas[7]);
                            else
                                controllable.Update((float)packet.Datas[2], (float)packet.Datas[3], (float)packet.Datas[4], (float)packet.Datas[5], (float)packet.Datas[6], (float)packet.Datas[7], (float)packet.Datas[8], (float)packet.Datas[9], (float)packet.Datas[10], (float)packet.Datas[11], (float)packet.Datas[12], (string)packet.Datas[13], (float)packet.Datas[14]);
                    break;
                case 0x01: // Delete
                    // The slot is cleared before Deactivate, so enumerations and lookups stop
                    // returning the unit first.
                    controllables[packet.Ship] = null;

                    if (controllable != null)
                        controllable.Deactivate();
                    break;
                case 0x02: // Location
                    if (controllable != null)
                        controllable.Location.update((string)packet.Datas[0], (bool)packet.Datas[1], (bool)packet.Datas[2], (bool)packet.Datas[3], (byte)packet.Datas[4]);
                    break;
                case 0x03: // Scan for units primitive
                    if (controllable != null)
                        controllable.scanUnits.Add(Unit.FromPacket(packet, this));
                    break;
                case 0x04: // Guess current Universe
                    // The universe is looked up in the logged-in account's own group. Without an
                    // account or a group the packet is ignored.
                    if (controllable != null && account != null && account.universeGroup != null)
                        controllable.Update(account.universeGroup.UniverseMap[packet.Universe]);
                    break;
            }
        }

        /// <summary>
        /// Session login. Should be the first method to be called.
        /// </summary>
        /// <param name="accountName">The name of the account being used.</param>
        /// <param name="password">The password of the account.</param>
        public void Login(string accountName, string password)
        {
            // This blocks until the server replies to this session. The reply is then handled as
            // an account update, so the reply must have the account-management layout with PathB
            // 0x00.
            Blocker blocker = new Blocker();
            Packet packet = new Packet();

            packet.PathA = 0x01;
            packet.Session = blocker.ID;

            packet.Datas.Add(accountName);
            packet.Datas.Add(HashPassword(password));

            Send(packet);

            blocker.Block();

            PacketReceived_AccountManagement(connection, blocker.Packet);
            // The logged-in account is the one in the slot named by the reply's UniverseGroup
            // field. It is only set after that slot has been filled by the line above.
            account = accounts[blocker.Packet.UniverseGroup];
        }

        /// <summary>
        /// Pops the next message from the list.
        /// </summary>
        /// <param name="message">The message popped.</param>
        /// <returns>True if there was a message, false otherwise.</returns>
        public bool NextMessage(out Message message)
        {
            // Count is read outside the lock. Only this method removes messages, so an empty list
            // seen here means no message is returned on this call even if one arrives just after.
            if (messages.Count == 0)
            {
                message = null;

                return false;
            }

            lock (syncMessages)
            {
                message = messages[0];
                messages.RemoveAt(0);
            }

            // When the server has asked for course tracking on event 1, the next pop acknowledges
            // it once. The flag is cleared first, so only one acknowledgement goes out per
            // request.
            if (CourseTracking[1])
            {
                CourseTracking[1] = false;

                Packet packet = new Packet();

                packet.PathB = 0x04;
                packet.Ship = 1;

                // The acknowledgement is not flushed and goes out with the next flushed Send.
                SendUnflushed(packet);
            }

            return true;
        }

        /// <summary>
        /// Waits until next tick.
        /// </summary>
        public void Wait()
        {
            // This busy-polls every millisecond until a compute packet changes the counter. After
            // Disconnect no more ticks arrive, so the loop does not end.
            int turn = turnCounter;

            while (turn == turnCounter)
                Thread.Sleep(1);
        }

        /// <summary>
        /// Closes the connection and forgets all accounts, universegroups and controllables.
        /// </summary>
        public void Disconnect()
        {
            connection.Close();

            account = null;

            for (int position = 0; position < accounts.Length; position++)
                if (accounts[position] != null)
                {
                    accounts[position].Deactivate();
                    accounts[position] = null;
                }

            // All universe groups are dropped by replacing the whole array. The 32 entries must
            // match UniverseHolder's own size.
            universeHolder.UniverseGroupMap = new UniverseGroup[32];

            for (int position = 0; position < controllables.Length; position++)
                if (controllables[position] != null)
                {
                    controllables[position].Deactivate();
                    controllables[position] = null;
                }

            // This is set to -1, a value that ticks never produce, because they reset to 0.
            turnCounter = -1;
        }
        #endregion

        #region get
        /// <summary>
        /// The holder of all universegroups.
        /// </summary>
        public UniverseHolder UniverseGroups
        {
            get { return universeHolder; }
        }

        /// <summary>
        /// The account used to play Mirorio.
        /// </summary>
        public Account Account
        {
            get
            {
                // Until Login has completed, reading Account throws NotConnected instead of
                // returning null.
                if (account == null)
                    throw new GameException(GameExceptionState.NotConnected);

                return account;
            }
        }

        /// <summary>
        /// Returns an account specified by name or null.
        /// </summary>
        /// <param name="name">The name of the account one is looking for.</param>
        /// <returns></returns>
        public Account GetAccount(string name)
        {
            // This is a linear scan over all 512 slots. If several accounts have the same name,
            // the lowest slot wins.
            foreach (Account account in accounts)
                if (account != null && account.Name == name)
                    return account;

            return null;
        }

        /// <summary>
        /// Returns an enumerator that iterates through the controllables of the current player.
        /// </summary>
        /// <returns>A controllable enumerator.</returns>
        public IEnumerator<Controllable> GetEnumerator()
        {
            return new GenericEnumerator<Controllable>(controllables);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the controllables of the current player.
        /// </summary>
        /// <returns>A controllable enumerator.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new GenericEnumerator<Controllable>(controllables);
        }

        /// <summary>
        /// Indexer to get a controllable by name.
        /// </summary>
        /// <param name="name">The name of the controllable one is looking for.</param>
        /// <exception cref="GameException">Thrown if there is no such controllable with said name.</exception>
        public Controllable this[string name]
        {
            get
            {
                foreach (Controllable controllable in controllables)
                    if (controllable != null && controllable.Name == name)
                        return controllable;

                throw new GameException(GameExceptionState.UnknownControllableName);
            }
        }

        /// <summary>
        /// This method will be called by a new ship with undefined universegroup to attach it to a provided universegroup, if any.
        /// </summary>
        /// <param name="ship">The ship to be initialized.</param>
        /// <exception cref="GameException">Thrown when there is no bindable universegroup available.</exception>
        public void RegisterShip(Ship ship)
        {
            universeHolder.GetStartUniverse().RegisterShip(ship);
        }
        #endregion

        #region static methods
        /// <summary>
        /// Converts a string password into a SHA512 encrypted byte array.
        /// </summary>
        /// <param name="password">The password one wants to encrypted.</param>
        /// <returns>The encrypted password.</returns>
        private static byte[] HashPassword(string password)
        {
            HashAlgorithm hash = new SHA512Managed();

            // The password is encoded as UTF-8 and hashed with SHA-512, giving 64 bytes. The
            // server receives only this hash.
            return hash.ComputeHash(Encoding.UTF8.GetBytes(password));
        }
        #endregion
    }
}
