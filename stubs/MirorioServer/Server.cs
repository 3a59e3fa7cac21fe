// A stand-in for the game's server, not the game: it keeps accounts, universe groups, universes,
// units and ships as the clients' requests change them, answers every request of the library in the
// packet format of src/Mirorio.cs, moves units by their movement on every tick, and pushes what
// follows from the requests. Deaths, mission targets and other game rules are not simulated; the
// operator pushes those messages with commands on standard input (see Command).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using Mirorio;

namespace MirorioServer
{
    /// <summary>
    /// A request that the server refuses with an error code.
    /// </summary>
    class Refusal : Exception
    {
        public readonly ErrorCode Code;

        public Refusal(ErrorCode code) : base(code.ToString())
        {
            Code = code;
        }
    }

    /// <summary>
    /// One connected client.
    /// </summary>
    class Client
    {
        public TcpClient Tcp;
        public AccountData Account;
        public bool Handshaken;
        public byte Platform;
        public List<List<object>> PendingLocations = new List<List<object>>();

        /// <summary>
        /// Writes one packet; a broken connection is left to its reader thread.
        /// </summary>
        public void Push(Packet packet)
        {
            lock (this)
                try
                {
                    MemoryStream buffer = new MemoryStream();

                    packet.Encode(new BinaryWriter(buffer));
                    Tcp.GetStream().Write(buffer.ToArray(), 0, (int)buffer.Length);
                }
                catch (Exception)
                {
                }
        }
    }

    /// <summary>
    /// An account, online or not.
    /// </summary>
    class AccountData
    {
        public ushort Id;
        public string Name;
        public byte[] Hash;
        public Team Team;
        public byte Platform;
        public byte[] Avatar;
        public List<byte> Achievements = new List<byte>();
        public long Kills, Deaths;
        public DateTime Login;
        public Client Client;
        public GroupData Group;
        public OwnUnit[] Units = new OwnUnit[256];
    }

    /// <summary>
    /// A ship, probe or starbase of an account.
    /// </summary>
    class OwnUnit
    {
        public AccountData Owner;
        public byte Slot;
        public byte Kind; // 1 probe, 2 ship, 3 starbase
        public string Name;
        public float Radius, MaxEnergy, Cells, Reactor, Energy, TransferCorona;
        public float[] Pumps = new float[7];
        public bool Alive = true;
        public long Kills, Deaths;
        public UniverseData Universe;
        public UnitData Unit;
    }

    /// <summary>
    /// A unit of a universe in the layout that View and Scan send: [0] kind, [1] name, [2] gravity, [3] radius,
    /// [4, 5] position, [6, 7] movement, then what the unit's class reads.
    /// </summary>
    class UnitData
    {
        public List<object> Datas;
        public int Time = -1;
        public OwnUnit Own;

        public string Name { get { return (string)Datas[1]; } }
        public float X { get { return (float)Datas[4]; } }
        public float Y { get { return (float)Datas[5]; } }
    }

    class UniverseData
    {
        public GroupData Group;
        public byte Id;
        public string Name, En = "", De = "";
        public bool AutoJoin = true, Accessible = true;
        public DateTime Created = DateTime.Now;
        public List<UnitData> Units = new List<UnitData>();
        public List<List<object>> Locations = new List<List<object>>();
    }

    class GroupData
    {
        public ushort Id;
        public string Name;
        public bool AutoJoin;
        public DateTime Created = DateTime.Now;
        public UniverseData[] Universes = new UniverseData[256];
        public long[,] TeamScores = new long[9, 3]; // kills, deaths, mission
    }

    class Server
    {
        static readonly Dictionary<string, byte> kinds = new Dictionary<string, byte>
        {
            { "sun", 1 }, { "explosion", 4 }, { "missiontarget", 5 }, { "planet", 6 }, { "moon", 7 }, { "meteoroid", 8 },
            { "blackhole", 9 }, { "wall", 10 }, { "aiship", 11 }, { "aiprobe", 12 }, { "aibase", 13 }, { "aimine", 14 },
            { "asteroid", 15 }, { "wormhole", 16 }, { "buoy", 17 }
        };

        object world = new object();
        List<Client> clients = new List<Client>();
        AccountData[] accounts = new AccountData[512];
        GroupData[] groups = new GroupData[32];
        List<Action> due = new List<Action>(), later = new List<Action>();
        int tick;

        public Server(IEnumerable<string> logins, string worldXml)
        {
            ushort id = 1;

            foreach (string login in logins)
            {
                string[] parts = login.Split(new[] { ':' }, 2);

                accounts[id] = new AccountData { Id = id, Name = parts[0], Hash = Hash(parts[1]) };
                id++;
            }

            GroupData group = new GroupData { Id = 1, Name = "Open", AutoJoin = true };
            UniverseData universe = new UniverseData { Group = group, Id = 1, Name = "Lobby", En = "The first universe.", De = "Das erste Universum." };

            groups[1] = group;
            group.Universes[1] = universe;
            AddUnits(universe, worldXml);
            universe.Locations.Add(new List<object> { (byte)Team.None, "Lobby center", -1000f, -1000f, 1000f, 1000f, false, false, false, true, (byte)0 });
        }

        static byte[] Hash(string password)
        {
            return new SHA512Managed().ComputeHash(Encoding.UTF8.GetBytes(password));
        }

        public void Start(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);

            listener.Start();
            new Thread(() => { while (true) { Client client = new Client { Tcp = listener.AcceptTcpClient() }; new Thread(() => Serve(client)).Start(); } }) { IsBackground = true }.Start();
            new Thread(Ticks) { IsBackground = true }.Start();
        }

        #region packets
        static Packet Make(byte pathA, byte pathB, ushort group, byte universe, byte ship, params object[] datas)
        {
            Packet packet = new Packet { PathA = pathA, PathB = pathB, UniverseGroup = group, Universe = universe, Ship = ship };

            packet.Datas.AddRange(datas);
            return packet;
        }

        static Packet Message(byte kind, ushort group, byte universe, byte ship, params object[] values)
        {
            return Make(0, 2, group, universe, ship, new object[] { kind, DateTime.Now.Ticks }.Concat(values).ToArray());
        }

        static Packet AccountPacket(AccountData account)
        {
            long online = account.Client == null ? 0 : (DateTime.Now - account.Login).Ticks;

            return Make(2, 0, account.Id, 0, 0, account.Name, (byte)Locale.EN, online, false, false, false, false, true, false, account.Kills, account.Deaths, (byte)account.Team, account.Platform);
        }

        static Packet GroupPacket(GroupData group)
        {
            return Make(3, 0, group.Id, 0, 0, group.Name, group.Created.Ticks, "", "", "", "", (byte)GameType.Plain, new byte[] { 0, 1, 2 }, (byte)8, (ushort)512, (byte)8, (byte)2, group.AutoJoin, true, (byte)Difficulty.Easy, false);
        }

        static Packet UniversePacket(UniverseData universe)
        {
            return Make(4, 0, universe.Group.Id, universe.Id, 0, universe.Name, universe.Created.Ticks, universe.En, universe.De, universe.AutoJoin, universe.Accessible);
        }

        static Packet InfoPacket(OwnUnit unit)
        {
            return Make(2, 4, unit.Owner.Id, 0, unit.Slot, unit.Kind, unit.Name, unit.Alive, (string)null, unit.Radius, false);
        }

        static Packet OwnPacket(OwnUnit unit)
        {
            object[] pumps = unit.Pumps.Cast<object>().ToArray();

            return Make(5, 0, 0, 0, unit.Slot, new object[] { unit.Kind, unit.Name, unit.Radius, unit.MaxEnergy, unit.Cells, unit.Reactor }.Concat(pumps).Concat(new object[] { (string)null, unit.TransferCorona }).ToArray());
        }

        static Packet EnergyPacket(OwnUnit unit)
        {
            return Make(5, 0, 0, 0, unit.Slot, unit.Energy, 0f, 0f, 0f, 0f, 0f, 0f, 0f);
        }

        void ToAll(Packet packet)
        {
            foreach (Client client in clients)
                if (client.Account != null)
                    client.Push(packet);
        }

        void ToGroup(GroupData group, Packet packet)
        {
            foreach (Client client in clients)
                if (client.Account != null && client.Account.Group == group)
                    client.Push(packet);
        }

        void ToOwner(AccountData account, Packet packet)
        {
            if (account.Client != null)
                account.Client.Push(packet);
        }
        #endregion

        #region connection
        void Serve(Client client)
        {
            lock (world)
                clients.Add(client);

            try
            {
                BinaryReader reader = new BinaryReader(client.Tcp.GetStream());

                while (true)
                {
                    Packet request = new Packet(reader);

                    lock (world)
                        try
                        {
                            Packet reply = Handle(client, request);

                            if (request.Session != 0)
                            {
                                if (reply == null)
                                    reply = new Packet { PathA = request.PathA, PathB = request.PathB };

                                reply.Session = request.Session;
                                client.Push(reply);
                            }
                        }
                        catch (Exception exception)
                        {
                            ErrorCode code = exception is Refusal ? ((Refusal)exception).Code : ErrorCode.InvalidParameter;

                            Console.WriteLine("refused " + request.PathA + "/" + request.PathB + ": " + code + (exception is Refusal ? "" : " (" + exception.Message + ")"));

                            if (request.Session != 0)
                                client.Push(new Packet { PathA = 0xFF, Session = request.Session, Datas = { (byte)code } });
                        }
                }
            }
            catch (Exception)
            {
            }

            lock (world)
            {
                clients.Remove(client);

                AccountData account = client.Account;

                if (account != null && account.Client == client)
                {
                    for (int slot = 0; slot < 256; slot++)
                        if (account.Units[slot] != null)
                            Remove(account.Units[slot]);

                    account.Client = null;
                    account.Group = null;
                    ToAll(Make(2, 1, account.Id, 0, 0));
                    Console.WriteLine(account.Name + " disconnected");
                }
            }
        }

        void Ticks()
        {
            while (true)
            {
                Thread.Sleep(100);

                lock (world)
                {
                    tick++;

                    foreach (GroupData group in groups.Where(g => g != null))
                        foreach (UniverseData universe in group.Universes.Where(u => u != null))
                        {
                            foreach (UnitData unit in universe.Units)
                            {
                                unit.Datas[4] = unit.X + (float)unit.Datas[6];
                                unit.Datas[5] = unit.Y + (float)unit.Datas[7];
                                if (unit.Time > 0)
                                    unit.Time--;
                            }

                            universe.Units.RemoveAll(unit => unit.Time == 0);
                        }

                    List<Action> run = due;

                    due = later;
                    later = new List<Action>();
                    run.ForEach(action => action());

                    int online = clients.Count(c => c.Account != null);

                    foreach (Client client in clients)
                        if (client.Handshaken)
                        {
                            client.Push(Make(0, 1, 0, 0, 0, (byte)Math.Min(online, (int)ServerLoad.Critical)));

                            if (client.Account != null && tick % 20 == 1)
                                client.Push(Make(0, 0, 0, 0, 0, DateTime.Now.Ticks));
                        }
                }
            }
        }
        #endregion

        #region requests
        Packet Handle(Client client, Packet request)
        {
            if (request.PathA == 0)
                return Generic(client, request);

            if (request.PathA == 1)
                return Login(client, request);

            AccountData own = client.Account;

            if (own == null)
                throw new Refusal(ErrorCode.UseOfUninitializedVariable);

            switch (request.PathA)
            {
                case 2:
                    return AccountRequest(own, accounts[request.UniverseGroup], request);
                case 3:
                    GroupData group = new GroupData { Id = (ushort)Array.FindIndex(groups, 1, g => g == null), Name = (string)request.Datas[0] };

                    groups[group.Id] = group;
                    ToAll(GroupPacket(group));
                    return null;
                case 4:
                    GroupData universeGroup = groups[request.UniverseGroup];
                    UniverseData universe = universeGroup == null ? null : universeGroup.Universes[request.Universe];

                    if (universe == null)
                        throw new Refusal(ErrorCode.InvalidParameter);

                    return UniverseRequest(client, universe, request);
                case 5:
                    if (request.PathB == 0)
                        return Register(own, request);

                    OwnUnit unit = own.Units[request.Ship];

                    if (unit == null)
                        throw new Refusal(ErrorCode.NotAlive);

                    return UnitRequest(unit, request);
            }

            throw new Refusal(ErrorCode.InvalidParameter);
        }

        Packet Generic(Client client, Packet request)
        {
            switch (request.PathB)
            {
                case 0: // ping echo
                    ToAll(Make(2, 8, client.Account.Id, 0, 0, DateTime.Now.Ticks - (long)request.Datas[0]));
                    break;
                case 1: // handshake
                    if ((ushort)request.Datas[0] != 11)
                        throw new Refusal(ErrorCode.InvalidParameter);

                    client.Handshaken = true;
                    client.Platform = (byte)request.Datas[1];
                    return Make(0, 1, 0, 0, 0, (byte)request.Datas[1]);
                case 4:
                    Console.WriteLine("course tracking acknowledged: " + (client.Account == null ? "?" : client.Account.Name) + " flag " + request.Ship);
                    break;
            }

            return null;
        }

        Packet Login(Client client, Packet request)
        {
            AccountData account = accounts.FirstOrDefault(a => a != null && a.Name == (string)request.Datas[0]);

            if (account == null || !account.Hash.SequenceEqual((byte[])request.Datas[1]))
                throw new Refusal(ErrorCode.LoginFailed);

            account.Client = client;
            account.Login = DateTime.Now;
            account.Platform = client.Platform;
            account.Group = groups.First(g => g != null && g.AutoJoin);
            client.Account = account;

            foreach (GroupData group in groups.Where(g => g != null))
            {
                client.Push(GroupPacket(group));

                foreach (UniverseData universe in group.Universes.Where(u => u != null))
                    client.Push(UniversePacket(universe));
            }

            foreach (AccountData other in accounts.Where(a => a != null && a.Client != null && a != account))
            {
                client.Push(AccountPacket(other));
                client.Push(Make(2, 2, other.Id, 0, 0, other.Group.Id));

                foreach (OwnUnit unit in other.Units.Where(u => u != null))
                    client.Push(InfoPacket(unit));
            }

            ToAll(AccountPacket(account));
            ToAll(Make(2, 2, account.Id, 0, 0, account.Group.Id));
            Console.WriteLine(account.Name + " logged in");

            // The course-tracking requests follow the login reply, once each.
            due.Add(() =>
            {
                for (byte flag = 0; flag < 6; flag++)
                    ToOwner(account, Make(0, 4, 0, 0, flag));
            });

            return AccountPacket(account);
        }

        /// <summary>
        /// The account of that name; an operator's unknown name fails the command.
        /// </summary>
        AccountData Named(string name)
        {
            return accounts.First(a => a != null && a.Name == name);
        }

        /// <summary>
        /// The account's unit of that name; an operator's unknown name fails the command.
        /// </summary>
        static OwnUnit Named(AccountData account, string name)
        {
            return account.Units.First(u => u != null && u.Name == name);
        }

        void Later(Action action)
        {
            later.Add(action);
        }

        void Achieve(AccountData account, AchievementKind kind)
        {
            if (account.Achievements.Where((value, index) => index % 3 == 0).Contains((byte)kind))
                return;

            account.Achievements.AddRange(new byte[] { (byte)kind, (byte)AchivementGroup.MultiplayerGood, 0 });
            ToAll(Message(0x13, account.Id, 0, 0, (byte)kind, (byte)AchivementGroup.MultiplayerGood, (byte)0));
        }

        Packet AccountRequest(AccountData own, AccountData target, Packet request)
        {
            if (target == null)
                throw new Refusal(ErrorCode.InvalidParameter);

            switch (request.PathB)
            {
                case 3:
                    own.Team = (Team)(byte)request.Datas[0];
                    ToAll(Make(2, 9, own.Id, 0, (byte)own.Team));
                    break;
                case 4:
                    return Make(2, 4, target.Id, 0, 0, target.Avatar);
                case 5:
                    own.Avatar = (byte[])request.Datas[0];
                    if (own.Avatar != null)
                        Achieve(own, AchievementKind.DidAvatar);
                    break;
                case 6:
                    if (target == own)
                    {
                        ToGroup(own.Group, Message(0x01, own.Group.Id, 0, 0, own.Id, (string)request.Datas[0]));
                        Achieve(own, AchievementKind.DidChat);
                    }
                    else
                    {
                        ToOwner(target, Message(0x02, 0, 0, 0, own.Id, (string)request.Datas[0]));
                        Achieve(own, AchievementKind.DidPrivChat);
                    }
                    break;
                case 7:
                    ToOwner(target, Message(0x03, 0, 0, 0, own.Id, (byte[])request.Datas[0]));
                    break;
                case 8:
                    return Make(2, 8, target.Id, 0, 0, target.Achievements.ToArray());
            }

            return null;
        }

        Packet UniverseRequest(Client client, UniverseData universe, Packet request)
        {
            switch (request.PathB)
            {
                case 1:
                    universe.Group.Universes[universe.Id] = null;
                    ToAll(Make(4, 1, universe.Group.Id, universe.Id, 0));
                    break;
                case 2:
                    if ((string)request.Datas[0] == "")
                        throw new Refusal(ErrorCode.InvalidParameter);

                    universe.Name = (string)request.Datas[0] ?? universe.Name;
                    universe.En = (string)request.Datas[1] ?? universe.En;
                    universe.De = (string)request.Datas[2] ?? universe.De;
                    universe.AutoJoin = (bool?)request.Datas[3] ?? universe.AutoJoin;
                    universe.Accessible = (bool?)request.Datas[4] ?? universe.Accessible;
                    ToAll(UniversePacket(universe));
                    break;
                case 3:
                    AddUnits(universe, (string)request.Datas[0]);
                    break;
                case 4:
                    UnitData unit = universe.Units.FirstOrDefault(u => u.Name == (string)request.Datas[0] && u.Own == null);

                    if (unit == null)
                        throw new Refusal(ErrorCode.InvalidParameter);

                    universe.Units.Remove(unit);
                    break;
                case 5:
                    foreach (UnitData seen in universe.Units)
                        client.Push(Make(4, 2, universe.Group.Id, universe.Id, 0, seen.Datas.ToArray()));
                    break;
                case 6:
                    if (request.PathC == 3)
                        foreach (List<object> location in universe.Locations)
                            client.Push(Make(4, 3, universe.Group.Id, universe.Id, 0, location.ToArray()));
                    else if (request.PathC == 0)
                        client.PendingLocations = new List<List<object>>();
                    else if (request.PathC == 1)
                        client.PendingLocations.Add(request.Datas);
                    else
                    {
                        universe.Locations = client.PendingLocations;
                        foreach (UnitData own in universe.Units.Where(u => u.Own != null))
                            Region(own.Own);
                    }
                    break;
            }

            return null;
        }

        /// <summary>
        /// Adds the units that an xml of CreateUnit describes.
        /// </summary>
        void AddUnits(UniverseData universe, string xml)
        {
            XmlDocument document = new XmlDocument();
            List<UnitData> units = new List<UnitData>();

            document.LoadXml("<mirorio>" + xml + "</mirorio>");

            foreach (XmlElement element in document.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                byte kind;

                if (!kinds.TryGetValue(element.Name, out kind) || element.GetAttribute("name") == "")
                    throw new Refusal(ErrorCode.InvalidParameter);

                List<object> datas = new List<object> { kind, element.GetAttribute("name"), Float(element, "gravity"), Float(element, "radius"), Float(element, "x"), Float(element, "y"), Float(element, "mx"), Float(element, "my") };

                if (kind == 5 || kind >= 11 && kind <= 14)
                {
                    datas.Add((byte)(Team)Enum.Parse(typeof(Team), element.GetAttribute("team") == "" ? "None" : element.GetAttribute("team"), true));

                    if (kind == 5)
                        datas.Add(element.HasAttribute("sequence") ? int.Parse(element.GetAttribute("sequence")) : 0);
                    else
                    {
                        datas.Add((byte)(AILevel)Enum.Parse(typeof(AILevel), element.GetAttribute("level") == "" ? "Medium" : element.GetAttribute("level"), true));
                        AddRectangle(element, datas);
                    }
                }
                else if (kind != 4)
                {
                    datas.Add(element.HasAttribute("orbit") ? element.GetAttribute("orbit") : null);
                    datas.Add(element.HasAttribute("period") ? int.Parse(element.GetAttribute("period")) : 0);

                    if (kind == 1)
                    {
                        MemoryStream coronas = new MemoryStream();
                        BinaryWriter writer = new BinaryWriter(coronas);

                        foreach (XmlElement corona in element.GetElementsByTagName("corona"))
                        {
                            writer.Write(Float(corona, "radius"));
                            writer.Write(Float(corona, "energy"));
                        }

                        datas.Add(coronas.ToArray());
                    }
                    else if (kind == 10)
                    {
                        datas.Add(Float(element, "width"));
                        datas.Add(Float(element, "height"));
                    }
                    else if (kind == 16)
                    {
                        datas.Add(element.HasAttribute("universe") ? element.GetAttribute("universe") : null);
                        AddRectangle(element, datas);
                    }
                    else if (kind == 17)
                        datas.Add(element.GetAttribute("message"));
                }

                units.Add(new UnitData { Datas = datas });
            }

            universe.Units.AddRange(units);
        }

        static float Float(XmlElement element, string name)
        {
            return element.HasAttribute(name) ? float.Parse(element.GetAttribute(name), CultureInfo.InvariantCulture) : 0f;
        }

        static void AddRectangle(XmlElement element, List<object> datas)
        {
            if (element.HasAttribute("left"))
                datas.AddRange(new object[] { Float(element, "left"), Float(element, "top"), Float(element, "right"), Float(element, "bottom") });
            else
                datas.Add(null);
        }
        #endregion

        #region units
        OwnUnit NewUnit(AccountData own, byte kind, string name, UniverseData universe, float x, float y)
        {
            if (name == null || name.Length < 2 || name.Length > 64 || universe.Units.Any(u => u.Name == name) || own.Units.Any(u => u != null && u.Name == name))
                throw new Refusal(ErrorCode.ShipInvalidName);

            byte slot = (byte)Array.IndexOf(own.Units, null);
            OwnUnit unit = new OwnUnit { Owner = own, Slot = slot, Kind = kind, Name = name, Universe = universe };

            unit.Unit = new UnitData { Own = unit, Datas = new List<object> { (byte)(kind == 2 ? 2 : kind == 1 ? 18 : 19), name, 0f, 0f, x, y, 0f, 0f, (byte)own.Team, slot, own.Id } };
            own.Units[slot] = unit;
            universe.Units.Add(unit.Unit);
            return unit;
        }

        void Sized(OwnUnit unit, float radius, float maxEnergy, float cells, float reactor, params float[] pumps)
        {
            unit.Radius = radius;
            unit.MaxEnergy = maxEnergy;
            unit.Cells = cells;
            unit.Reactor = reactor;
            unit.Pumps = pumps;
            unit.Unit.Datas[2] = (radius - 5) * 0.0075f;
            unit.Unit.Datas[3] = radius;
        }

        Packet Register(AccountData own, Packet request)
        {
            GroupData group = groups[request.UniverseGroup];
            UniverseData universe = group == null ? null : group.Universes[request.Universe];

            if (universe == null || !universe.Accessible)
                throw new Refusal(ErrorCode.InvalidParameter);

            float[] values = request.Datas.Skip(1).Take(10).Cast<float>().ToArray();
            OwnUnit unit = NewUnit(own, 2, (string)request.Datas[0], universe, -800f, 200f * own.Id + 50f * own.Units.Count(u => u != null));

            Sized(unit, values[0], values[1], values[2], 0f, values.Skip(3).ToArray());
            unit.Energy = unit.MaxEnergy / 2;

            if (own.Group != group)
            {
                own.Group = group;
                ToAll(Make(2, 2, own.Id, 0, 0, group.Id));
            }

            // The client stores the ship under its slot only after the reply, so what refers to the slot
            // follows a tick later.
            Later(() =>
            {
                if (own.Units[unit.Slot] != unit)
                    return;

                ToAll(InfoPacket(unit));
                ToOwner(own, Make(5, 4, group.Id, universe.Id, unit.Slot));
                ToOwner(own, EnergyPacket(unit));

                for (byte kind = 0; kind < 7; kind++)
                    ToOwner(own, Make(5, 0, 0, 0, unit.Slot, kind, unit.Pumps[kind]));

                Region(unit);
                ToGroup(group, Message(0x04, group.Id, 0, unit.Slot, own.Id));
                ToOwner(own, Message(0x11, group.Id, universe.Id, unit.Slot));
            });

            return OwnPacket(unit);
        }

        /// <summary>
        /// Tells the owner the region that the unit stands in, if it stands in one.
        /// </summary>
        void Region(OwnUnit unit)
        {
            List<object> location = unit.Universe.Locations.FirstOrDefault(l => unit.Unit.X >= (float)l[2] && unit.Unit.Y >= (float)l[3] && unit.Unit.X <= (float)l[4] && unit.Unit.Y <= (float)l[5]);

            if (location != null)
                ToOwner(unit.Owner, Make(5, 2, 0, 0, unit.Slot, location[1], location[6], location[7], location[8], location[10]));
        }

        void Remove(OwnUnit unit)
        {
            unit.Universe.Units.Remove(unit.Unit);
            unit.Owner.Units[unit.Slot] = null;
            ToAll(Make(2, 5, unit.Owner.Id, 0, unit.Slot));
        }

        Packet UnitRequest(OwnUnit unit, Packet request)
        {
            AccountData own = unit.Owner;
            GroupData group = unit.Universe.Group;

            switch (request.PathB)
            {
                case 1: // close
                    ToOwner(own, Message(0x12, group.Id, unit.Universe.Id, unit.Slot));
                    ToGroup(group, Message(0x05, group.Id, 0, unit.Slot, own.Id));
                    Remove(unit);
                    ToOwner(own, Make(5, 1, 0, 0, unit.Slot));
                    break;
                case 2: // continue
                    unit.Alive = true;
                    unit.Energy = unit.MaxEnergy / 2;
                    ToOwner(own, EnergyPacket(unit));
                    ToAll(Make(2, 4, own.Id, 0, unit.Slot, true, false));
                    ToGroup(group, Message(0x0B, group.Id, 0, unit.Slot, own.Id));
                    break;
                case 3: // scan
                    HashSet<UnitData> seen = new HashSet<UnitData>();

                    for (int index = 0; index + 2 < request.Datas.Count; index += 3)
                    {
                        int from = (int)request.Datas[index], to = (int)request.Datas[index + 1], range = (int)request.Datas[index + 2];

                        foreach (UnitData other in unit.Universe.Units)
                        {
                            double dx = other.X - unit.Unit.X, dy = other.Y - unit.Unit.Y;
                            double angle = (Math.Atan2(dy, dx) * 180 / Math.PI + 360) % 360;
                            bool inArc = from <= to ? angle >= from && angle <= to : angle >= from || angle <= to;

                            if (other != unit.Unit && inArc && Math.Sqrt(dx * dx + dy * dy) - (float)other.Datas[3] <= range && seen.Add(other))
                                ToOwner(own, Make(5, 3, 0, 0, unit.Slot, other.Datas.ToArray()));
                        }
                    }
                    break;
                case 4: // move
                    unit.Unit.Datas[6] = (float)request.Datas[0];
                    unit.Unit.Datas[7] = (float)request.Datas[1];
                    break;
                case 6: // shoot
                    List<object> shot = new List<object> { (byte)3, null, 0f, 1f, unit.Unit.X, unit.Unit.Y, request.Datas[0], request.Datas[1], (byte)own.Team, unit.Slot, own.Id, request.Datas[2], request.Datas[3] };

                    unit.Universe.Units.Add(new UnitData { Datas = shot, Time = (int)request.Datas[3] });
                    break;
                case 7: // assemble
                    byte option = (byte)request.Datas[0];
                    OwnUnit made = NewUnit(own, option <= 2 ? (byte)1 : (byte)3, (string)request.Datas[1], unit.Universe, (float)request.Datas[2], (float)request.Datas[3]);
                    float size = option % 2 == 0 ? 2f : 1f;

                    if (made.Kind == 1)
                        Sized(made, 10f * size, 1000f * size, 1f, 0f, 5f * size, 10f * size, 0f, 0f, 0f, 0f, 0f);
                    else
                        Sized(made, 100f * size, 50000f * size, 10f * size, 0f, 0f, 20f * size, 20f * size, 10f * size, 0f, 10f * size, 10f * size);

                    made.Energy = 1f;
                    ToOwner(own, OwnPacket(made));
                    ToOwner(own, Make(5, 4, group.Id, unit.Universe.Id, made.Slot));
                    ToAll(InfoPacket(made));
                    return Make(5, 7, 0, 0, made.Slot);
                case 8: // upgrade: energy, scanner, gunner, transfer, shields, builder, cells, reactor
                    switch ((byte)request.Datas[0])
                    {
                        case 0: unit.MaxEnergy += 1000f; break;
                        case 1: unit.Pumps[1]++; break;
                        case 2: unit.Pumps[2]++; break;
                        case 3: unit.Pumps[3]++; break;
                        case 4: unit.Pumps[5]++; break;
                        case 5: unit.Pumps[6]++; break;
                        case 6: unit.Cells++; break;
                        case 7: unit.Reactor++; break;
                        default: throw new Refusal(ErrorCode.InvalidParameter);
                    }

                    ToOwner(own, OwnPacket(unit));
                    break;
                case 9:
                    unit.TransferCorona = (float)request.Datas[0];
                    break;
                default:
                    throw new Refusal(ErrorCode.InvalidParameter);
            }

            return null;
        }
        #endregion

        #region operator
        /// <summary>
        /// Pushes a message of any kind: "KIND ACCOUNT UNIT VALUE...", where KIND is a number (0x.. for hex), ACCOUNT and
        /// UNIT name the account and its unit the message is about ("-" for none) and give the header's group, universe and
        /// slot, and each VALUE is typed: a:NAME an account's id, u:ACCOUNT/UNIT a unit's slot, i:N an int, b:N a byte,
        /// s:WORD a string, and t:TEXT the rest of the line as a string. Kinds 0x06 to 0x0A destroy the unit; for 0x07 the u: value names the destroyer.
        /// Messages about the own units, opt-in and mails go to the account alone, all others to everyone.
        /// </summary>
        public void Command(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 4);
            byte kind = Convert.ToByte(words[0], words[0].StartsWith("0x") ? 16 : 10);

            lock (world)
            {
                AccountData account = words.Length > 1 && words[1] != "-" ? Named(words[1]) : null;
                OwnUnit unit = words.Length > 2 && words[2] != "-" ? Named(account, words[2]) : null;
                OwnUnit causer = null;
                List<object> values = new List<object>();
                string rest = words.Length > 3 ? words[3] : "";

                while (rest != "")
                {
                    string value = rest.StartsWith("t:") ? rest : rest.Split(' ')[0];

                    rest = rest.Substring(Math.Min(rest.Length, value.Length + 1));

                    string text = value.Substring(2);

                    switch (value[0])
                    {
                        case 'a': values.Add(Named(text).Id); break;
                        case 'u':
                            string[] names = text.Split('/');

                            causer = Named(Named(names[0]), names[1]);
                            values.Add(causer.Slot);
                            break;
                        case 'i': values.Add(int.Parse(text)); break;
                        case 'b': values.Add(byte.Parse(text)); break;
                        case 's':
                        case 't': values.Add(text); break;
                    }
                }

                Packet message = Message(kind, account == null || account.Group == null ? (ushort)0 : account.Group.Id, unit == null ? (byte)0 : unit.Universe.Id, unit == null ? (byte)0 : unit.Slot, values.ToArray());

                if (account != null && (kind >= 0x0F && kind <= 0x12 || kind == 0x15 || kind == 0x16))
                    ToOwner(account, message);
                else
                    ToAll(message);

                if (unit != null && kind >= 0x06 && kind <= 0x0A)
                {
                    unit.Alive = false;
                    unit.Energy = 0f;
                    ToOwner(account, EnergyPacket(unit));
                    ToAll(Make(2, 4, account.Id, 0, unit.Slot, false, false));
                    Score(unit, 0, 1);

                    if (kind == 0x07 && causer != null)
                        Score(causer, 1, 0);
                }
            }

            Console.WriteLine("pushed message " + kind);
        }

        void Score(OwnUnit unit, long kills, long deaths)
        {
            AccountData account = unit.Owner;
            GroupData group = unit.Universe.Group;

            unit.Kills += kills;
            unit.Deaths += deaths;
            account.Kills += kills;
            account.Deaths += deaths;
            group.TeamScores[(int)account.Team, 0] += kills;
            group.TeamScores[(int)account.Team, 1] += deaths;
            ToAll(Make(2, 6, account.Id, 0, unit.Slot, unit.Kills, unit.Deaths, 0L));
            ToAll(Make(2, 7, account.Id, 0, 0, account.Kills, account.Deaths));
            ToAll(Make(3, 2, group.Id, 0, (byte)account.Team, group.TeamScores[(int)account.Team, 0], group.TeamScores[(int)account.Team, 1], group.TeamScores[(int)account.Team, 2]));
        }
        #endregion
    }
}
