/*
 * Exercises the Mirorio client library end to end. Each test opens a StandIn in a using block,
 * logs in one or more Connector instances through StandIn.Login, drives them through public
 * properties and methods, and asserts on the state and messages that come back. Server-side events
 * are injected with StandIn.Command strings. Because results arrive asynchronously, tests call
 * StandIn.Settle or StandIn.Until before reading state that depends on them. Failures are checked
 * through Refused, and disposing the StandIn ends the server for that test, as the Connect test
 * shows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Xunit;

namespace Mirorio.Tests
{
    /// <summary>
    /// One test for each use of the library, through its public calls against the stand-in server.
    /// </summary>
    public class ConnectorTests
    {
        /// <summary>
        /// Assert.Throws in xUnit demands exactly GameException, not a subclass, and the reason is
        /// compared verbatim with Message. Some reasons look like instance names (for example
        /// avatarSizeExceptionInstance) and must be copied as they stand.
        /// </summary>
        static void Refused(string reason, Action action)
        {
            Assert.Equal(reason, Assert.Throws<GameException>(action).Message);
        }

        /// <summary>
        /// Both indexers throw a GameException on an unknown name, as the UniverseGroups test
        /// shows. Tests that use this helper rely on a fresh login seeing group Open with universe
        /// Lobby.
        /// </summary>
        static Universe Lobby(Connector connector)
        {
            return connector.UniverseGroups["Open"]["Lobby"];
        }

        [Fact]
        public void Connect()
        {
            // Constructing a Connector opens the connection. The second construction runs after
            // the using block has disposed the StandIn, so it must fail with ConnectFailed.
            using (new StandIn())
                new Connector().Disconnect();

            Refused("ConnectFailed", () => new Connector());
        }

        [Fact]
        public void LogIn()
        {
            using (new StandIn())
            {
                Connector connector = new Connector();

                // The braces are needed because a bare property read is not a valid lambda body.
                // Before login the getter throws NotConnected rather than returning null.
                Refused("NotConnected", () => { Account account = connector.Account; });
                // A failed login leaves the same connector usable, since the next line logs in on
                // it.
                Refused("LoginFailed", () => connector.Login("alice", "wrong"));
                connector.Login("alice", "secret");

                // These are the account defaults a fresh login is expected to report: no team, EN
                // locale, Mono platform and group Open.
                Assert.Equal("alice", connector.Account.Name);
                Assert.Equal(Mirorio.Team.None, connector.Account.Team);
                Assert.Equal(Locale.EN, connector.Account.Locale);
                Assert.Equal(Platform.Mono, connector.Account.Platform);
                Assert.Equal("Open", connector.Account.UniverseGroup.Name);
            }
        }

        [Fact]
        public void OtherPlayers()
        {
            using (StandIn standIn = new StandIn())
            {
                // Login and Settle are called on the type, so only Command needs the StandIn
                // instance kept by the using statement.
                Connector alice = StandIn.Login("alice", "secret");
                Connector bob = StandIn.Login("bob", "pw");

                alice.RegisterShip(new Ship("Explorer"));
                // The team is set before the command so that the group score lookup below finds
                // alice's death under Blue.
                alice.Account.Team = Mirorio.Team.Blue;
                standIn.Command("0x0A alice Explorer a:alice");
                // Settle waits on bob, not alice, because every assertion below reads bob's view
                // of alice.
                StandIn.Settle(bob);

                Account seen = bob.GetAccount("alice");

                Assert.Equal("alice", seen.Name);
                Assert.Equal(Mirorio.Team.Blue, seen.Team);
                Assert.Equal(1, seen.Deaths);
                // The indexer on an Account looks up one of its controllables by name, and
                // enumerating the account yields the same entries. For another player's account
                // the entry is exactly ShipInfo, not the Ship alice registered.
                Assert.Equal("Explorer", seen["Explorer"].Name);
                Assert.False(seen["Explorer"].Alive);
                Assert.Equal(1, seen["Explorer"].Scores.Deaths);
                Assert.Equal(new[] { "Explorer" }, seen.Select(info => info.Name));
                Assert.IsType<ShipInfo>(seen["Explorer"]);
                Assert.Equal(1, bob.UniverseGroups["Open"].GetScores(Mirorio.Team.Blue).Deaths);
                // Contains compares with the instance returned by GetAccount, so the group's
                // Accounts list is expected to hold that same Account.
                Assert.Contains(seen, bob.UniverseGroups["Open"].Accounts);
                Assert.Equal("bob", alice.GetAccount("bob").Name);
                // Ping stays null until a round trip has been measured, so this polls with Until
                // instead of asserting at once.
                StandIn.Until(() => seen.Ping != null);
            }
        }

        [Fact]
        public void Ticks()
        {
            using (new StandIn())
            {
                Connector connector = StandIn.Login("alice", "secret");

                StandIn.Settle(connector);

                // Configuration is filled from server ticks, which is why Settle runs first. The
                // tick time is checked only against the range 50 to 1000 milliseconds, not an
                // exact value.
                Assert.Equal(ServerLoad.VeryLow, connector.Configuration.Load);
                Assert.InRange(connector.Configuration.TickTime.TotalMilliseconds, 50, 1000);
            }
        }

        [Fact]
        public void Messages()
        {
            using (StandIn standIn = new StandIn())
            {
                Connector alice = StandIn.Login("alice", "secret");
                Ship ship = new Ship("Explorer");
                Message message;

                alice.RegisterShip(ship);
                alice.RegisterShip(new Ship("Scout"));
                // Registering ships already queues messages. Draining them here ensures the queue
                // holds only what the commands below produce.
                StandIn.Settle(alice);
                while (alice.NextMessage(out message)) ;

                // Each entry is a command code, an account, a controllable (or -), then parameters
                // marked by a letter and a colon. The sequence assertion below expects exactly one
                // message per command, in the same order as kinds, so the two arrays must be
                // edited together.
                string[] commands =
                {
                    "0 - - t:Restart in five minutes", "6 alice Explorer a:alice s:Sol", "7 alice Explorer a:alice a:alice u:alice/Scout",
                    "8 alice Explorer a:alice s:Drone", "9 alice Explorer a:alice", "10 alice Explorer a:alice",
                    "0x0C alice Explorer a:alice s:Flag i:2", "0x0D alice Explorer a:alice s:Flag", "0x0E alice Explorer a:alice s:Flag",
                    "0x0F alice Explorer", "0x10 alice Explorer", "0x14 alice Explorer a:alice i:3", "0x15 alice -",
                    "0x16 alice - i:4", "0x17 alice - s:Flag", "0x18 alice - s:Flag"
                };
                Type[] kinds =
                {
                    typeof(SystemMessage), typeof(PlayershipDiedByColissionMessage), typeof(PlayershipDiedByPlayershipMessage),
                    typeof(PlayershipDiedByAIShipMessage), typeof(PlayershipDiedByEnergyexhaustMessage), typeof(PlayershipDiedByUnknownMessage),
                    typeof(PlayershipShotMissiontargetMessage), typeof(PlayershipShotOwnMissiontargetMessage), typeof(PlayershipShotEnemyMissiontargetMessage),
                    typeof(OwnShipEnteredRegionMessage), typeof(OwnShipPartedRegionMessage), typeof(PlayerKilledInARowMessage), typeof(DidntConfirmOptinMessage),
                    typeof(UnreadMailsMessage), typeof(MissiontargetAvailableAgainMessage), typeof(MissiontargetUnavailableMessage)
                };

                // The commands are sent back to back and settled once. Their order is kept in the
                // queue, which the positional checks below depend on.
                foreach (string command in commands)
                    standIn.Command(command);
                StandIn.Settle(alice);

                List<Message> messages = new List<Message>();

                while (alice.NextMessage(out message))
                    messages.Add(message);

                Assert.Equal(kinds, messages.Select(m => m.GetType()));
                // ToString puts a time stamp before the text, so only the ending is compared.
                // Indexes 0, 2, 11, 13 and 15 map to the command at the same position.
                Assert.EndsWith("- System message: Restart in five minutes", messages[0].ToString());
                Assert.EndsWith("- alice's unit Explorer has been destroyed by alice's unit Scout in universegroup Open.", messages[2].ToString());
                Assert.EndsWith("- alice has destroyed 3 units in a row in universegroup Open with unit Explorer.", messages[11].ToString());
                Assert.EndsWith("- You have 4 unread mails.", messages[13].ToString());
                Assert.EndsWith("- Mission target Flag in universegroup Open is unavailable.", messages[15].ToString());

                // The getter returns a list; the rename takes effect only when the list is
                // assigned back.
                List<AdministrativeLocation> locations = Lobby(alice).Locations;

                locations[0].Name = "Center";
                Lobby(alice).Locations = locations;
                StandIn.Settle(alice);
                // The ship's Location reflects the new name after Settle. The entered-region
                // message checked next still reports Lobby center, so a message keeps the region
                // name it arrived with.
                Assert.Equal("Center", ship.Location.Name);
                Assert.EndsWith("- Your ship Explorer has entered region Lobby center.", messages[9].ToString());

                // Locale is set on the Connector type, not on alice. Already received messages
                // change language when formatted again, so the text is built in ToString rather
                // than on arrival.
                Connector.Locale = Locale.DE;
                Assert.EndsWith("- Systemnachricht: Restart in five minutes", messages[0].ToString());
                Assert.EndsWith("- alice hat mit Einheit Explorer 3 Einheiten in Folge in der Universengruppe Open zerstört.", messages[11].ToString());
                Assert.EndsWith("- Du hast deine Anmeldung noch nicht bestätigt.", messages[12].ToString());
                Assert.EndsWith("- Das Missionsziel Flag in der Universengruppe Open ist wieder verfügbar.", messages[14].ToString());
                // Every message, whatever its kind and locale, must start with a dash, hh:mm:ss,
                // another dash and a space.
                Assert.All(messages, m => Assert.Matches("^-\\d\\d:\\d\\d:\\d\\d- .+", m.ToString()));
            }
        }

        [Fact]
        public void Chat()
        {
            using (new StandIn())
            {
                Connector alice = StandIn.Login("alice", "secret");
                Connector bob = StandIn.Login("bob", "pw");
                Message message;

                // Chat on one's own account reaches everyone as a MulticastChatMessage. Chat on
                // another account reaches only that account as a UnicastChatMessage, and the byte
                // overload as a BinaryChatMessage.
                alice.Account.Chat("Hello all");
                alice.GetAccount("bob").Chat("Hello bob");
                alice.GetAccount("bob").Chat(new byte[] { 1, 2, 3 });
                StandIn.Settle(bob);

                List<Message> messages = new List<Message>();

                // Achievement messages are skipped because a first chat unlocks DidChat, as the
                // Achievements test shows. Without the filter the indexes below would shift.
                while (bob.NextMessage(out message))
                    if (!(message is PlayerReceivedAchievementMessage))
                        messages.Add(message);

                Assert.Equal("Hello all", Assert.IsType<MulticastChatMessage>(messages[0]).Text);
                Assert.Equal("alice", ((MulticastChatMessage)messages[0]).Account.Name);
                Assert.Equal("Hello bob", Assert.IsType<UnicastChatMessage>(messages[1]).Text);
                Assert.Equal(new byte[] { 1, 2, 3 }, Assert.IsType<BinaryChatMessage>(messages[2]).Data);
                Assert.EndsWith("- alice to you: Hello bob", messages[1].ToString());
                Assert.Equal(3, messages.Count);

                // The sender's own queue must not receive the unicast or binary messages it sent.
                while (alice.NextMessage(out message))
                    Assert.False(message is UnicastChatMessage || message is BinaryChatMessage);
            }
        }

        [Fact]
        public void Avatar()
        {
            using (new StandIn())
            {
                Account account = StandIn.Login("alice", "secret").Account;

                // A new account has no avatar. A 300 by 200 bitmap is accepted and read back with
                // the same size, while 100 by 100 is refused; no other sizes are tested.
                Assert.Null(account.Avatar);
                account.Avatar = new Bitmap(300, 200);

                Bitmap avatar = account.Avatar;

                Assert.Equal(new Size(300, 200), avatar.Size);
                Refused("avatarSizeExceptionInstance", () => account.Avatar = new Bitmap(100, 100));
            }
        }

        [Fact]
        public void Achievements()
        {
            using (new StandIn())
            {
                Connector connector = StandIn.Login("alice", "secret");
                Message message;

                // The achievement list is read right after Chat with no Settle, so the unlock is
                // expected to show in the account state at once.
                Assert.Empty(connector.Account.Achievements);
                connector.Account.Chat("Hello");

                // The loop drains the queue up to and including the first achievement message,
                // leaving it in message for the text check.
                Assert.Equal(AchievementKind.DidChat, connector.Account.Achievements.Single().Kind);
                while (connector.NextMessage(out message) && !(message is PlayerReceivedAchievementMessage)) ;
                Assert.EndsWith("- alice has unlocked the achievement \"DidChat\".", message.ToString());
            }
        }

        [Fact]
        public void Team()
        {
            using (new StandIn())
            {
                Account account = StandIn.Login("alice", "secret").Account;

                // The new team is expected to be readable immediately after the set, without
                // Settle.
                account.Team = Mirorio.Team.Red;

                Assert.Equal(Mirorio.Team.Red, account.Team);
            }
        }

        [Fact]
        public void UniverseGroups()
        {
            using (new StandIn())
            {
                UniverseHolder groups = StandIn.Login("alice", "secret").UniverseGroups;

                // At login there is one group, Open, with one universe, Lobby.
                Assert.Equal(new[] { "Open" }, groups.Select(group => group.Name));
                Assert.True(groups["Open"].AutoJoin);
                Assert.Equal(new[] { "Lobby" }, groups["Open"].Select(universe => universe.Name));
                // Unknown group and unknown universe names fail with different reasons.
                Refused("UnknownUniverseGroupName", () => { UniverseGroup group = groups["Arena"]; });
                Refused("wrongUniverseNameExceptionInstance", () => { Universe universe = groups["Open"]["Arena"]; });

                // The created group is returned, cached so the indexer yields the same instance,
                // and appended after Open in enumeration order.
                UniverseGroup arena = groups.CreateUniverseGroup("Arena");

                Assert.Equal("Arena", arena.Name);
                Assert.Same(arena, groups["Arena"]);
                Assert.Equal(new[] { "Open", "Arena" }, groups.Select(group => group.Name));
            }
        }

        [Fact]
        public void UniverseSettings()
        {
            using (new StandIn())
            {
                Connector connector = StandIn.Login("alice", "secret");
                Universe universe = Lobby(connector);

                // Each setter is read back at once. The German description is stored beside the
                // default one rather than replacing it.
                universe.Name = "Hall";
                universe.Description = "A hall.";
                universe.SetDescription(Locale.DE, "Eine Halle.");
                universe.AutoJoin = false;
                universe.Accessible = false;

                Assert.Equal("Hall", universe.Name);
                Assert.Equal("A hall.", universe.Description);
                Assert.Equal("Eine Halle.", universe.GetDescription(Locale.DE));
                Assert.False(universe.AutoJoin);
                Assert.False(universe.Accessible);
                // An empty name is refused with the same reason as an unknown universe name.
                Refused("wrongUniverseNameExceptionInstance", () => universe.Name = "");
                // After the settings above, registering a ship into this universe is refused with
                // InvalidParameter.
                Refused("InvalidParameter", () => universe.RegisterShip(new Ship("Explorer")));

                // Deleting the only universe leaves group Open enumerating as empty.
                universe.Delete();
                Assert.Empty(connector.UniverseGroups["Open"]);
            }
        }

        [Fact]
        public void Units()
        {
            using (new StandIn())
            {
                Universe universe = Lobby(StandIn.Login("alice", "secret"));

                // Units are created from XML markup whose element name picks the unit type and
                // whose attributes set its fields; x becomes Position.X.
                universe.CreateUnit("<moon name=\"Luna\" x=\"1700\" radius=\"20\"/>");
                Unit luna = universe.View().Single(unit => unit.Name == "Luna");

                Assert.IsType<Moon>(luna);
                Assert.Equal(1700f, luna.Position.X);

                // Malformed markup and deleting a unit that is already gone are both refused with
                // InvalidParameter.
                universe.DeleteUnit(luna);
                Assert.DoesNotContain(universe.View(), unit => unit.Name == "Luna");
                Refused("InvalidParameter", () => universe.CreateUnit("<moon name=\"Luna\""));
                Refused("InvalidParameter", () => universe.DeleteUnit(luna));
            }
        }

        [Fact]
        public void View()
        {
            using (new StandIn())
            {
                Connector connector = StandIn.Login("alice", "secret");
                Universe universe = Lobby(connector);

                connector.RegisterShip(new Ship("Explorer"));
                // One call may carry several elements and creates each of them. AIShip takes its
                // environment from the left, top, right and bottom attributes.
                universe.CreateUnit("<asteroid name=\"Rock\"/><aiship name=\"Drone\" team=\"Red\" level=\"Hard\" left=\"1\" top=\"2\" right=\"3\" bottom=\"4\"/>" +
                    "<aibase name=\"Hive\"/><explosion name=\"Boom\"/><wormhole name=\"Gate\" universe=\"Lobby\"/>");
                // Keys are unit names, so ToDictionary would throw on a duplicate name. Sol,
                // Terra, Barrier, Welcome and Flag come from the universe's starting content, the
                // rest from the markup above.
                Dictionary<string, Unit> units = universe.View().ToDictionary(unit => unit.Name);

                Sun sun = Assert.IsType<Sun>(units["Sol"]);
                // Coronas are listed in order of radius, 500 then 800, and the second one carries
                // an energy offset of 0.5.
                Assert.Equal(new[] { 500f, 800f }, sun.Coronas.Select(corona => corona.Radius));
                Assert.Equal(0.5f, sun.Coronas[1].EnergyOffset);
                Assert.Equal("Sol", Assert.IsType<Planet>(units["Terra"]).Orbit.Center);
                Assert.Equal(400f, Assert.IsType<Wall>(units["Barrier"]).Width);
                Assert.Equal("Welcome to the stand-in.", Assert.IsType<Buoy>(units["Welcome"]).Message);
                Assert.Equal(Mirorio.Team.Red, Assert.IsType<MissionTarget>(units["Flag"]).Team);
                Assert.IsType<Asteroid>(units["Rock"]);
                Assert.Equal(AILevel.Hard, Assert.IsType<AIShip>(units["Drone"]).Level);
                Assert.Equal(4f, ((AIShip)units["Drone"]).Environment.Bottom);
                Assert.IsType<AIBase>(units["Hive"]);
                Assert.IsType<Explosion>(units["Boom"]);
                Assert.Equal("Lobby", Assert.IsType<Wormhole>(units["Gate"]).TargetUniverse);
                // The player's own ship appears in View as a PlayerShip whose ControllableInfo
                // names it.
                Assert.Equal("Explorer", Assert.IsType<PlayerShip>(units["Explorer"]).ControllableInfo.Name);
            }
        }

        [Fact]
        public void Regions()
        {
            using (new StandIn())
            {
                Universe universe = Lobby(StandIn.Login("alice", "secret"));
                List<AdministrativeLocation> locations = universe.Locations;

                Assert.Equal("Lobby center", locations.Single().Name);
                locations[0].Name = "Center";
                // The sixth constructor argument is read back as Bottom and the eleventh as
                // ProtectiveMissionScore, per the assertions below.
                locations.Add(new AdministrativeLocation(Mirorio.Team.Red, "Red base", 2000, 2000, 3000, 3000, true, false, true, true, 5));
                // Assigning the list replaces the universe's locations; reading again returns the
                // renamed first entry and the new one in order.
                universe.Locations = locations;

                locations = universe.Locations;
                Assert.Equal(new[] { "Center", "Red base" }, locations.Select(location => location.Name));
                Assert.Equal(Mirorio.Team.Red, locations[1].Team);
                Assert.Equal(3000f, locations[1].Bottom);
                Assert.Equal(5, locations[1].ProtectiveMissionScore);
            }
        }

        [Fact]
        public void RegisterShip()
        {
            using (new StandIn())
            {
                Connector connector = StandIn.Login("alice", "secret");
                Universe universe = Lobby(connector);
                Ship explorer = new Ship("Explorer");
                Ship scout = new Ship("Scout");
                Ship hunter = new Ship("Hunter");

                // Ships can be registered on a universe, with or without a password, or on the
                // connector, which puts them into Lobby.
                universe.RegisterShip(explorer);
                universe.RegisterShip(scout, "password");
                connector.RegisterShip(hunter);

                Assert.True(explorer.IsActive);
                Assert.Same(universe, scout.Universe);
                Assert.Same(universe, hunter.Universe);
                Assert.Same(scout, connector["Scout"]);
                // The connector enumerates its controllables in registration order and looks them
                // up by name.
                Assert.Equal(new Controllable[] { explorer, scout, hunter }, connector.ToArray());
                // Registering the same object twice and registering a new ship under a taken name
                // fail with different reasons.
                Refused("controllableAlreadyRegisteredExceptionInstance", () => universe.RegisterShip(explorer));
                Refused("ShipInvalidName", () => universe.RegisterShip(new Ship("Explorer")));
                Refused("UnknownControllableName", () => { Controllable controllable = connector["Nobody"]; });
            }
        }

        [Fact]
        public void Fly()
        {
            using (new StandIn())
            {
                Connector connector = StandIn.Login("alice", "secret");
                Ship ship = new Ship("Explorer", 50, 20000, 1, 10, 15, 12, 0, 0, 0, 0);

                connector.RegisterShip(ship);
                StandIn.Settle(connector);
                // The starting X is read after Settle so the move can be measured from where the
                // ship actually is.
                float x = ship.Universe.View().Single(unit => unit.Name == "Explorer").Position.X;

                ship.Move(Vector.FromXY(5, 0));
                // After one Settle the ship must have advanced at least 5 along X, and exactly one
                // shot must exist. It carries the load passed here and the ship's name as
                // originator.
                ship.Shoot(Vector.FromXY(0, 3), 2, 50);
                StandIn.Settle(connector);
                List<Unit> units = ship.Universe.View();

                Assert.True(units.Single(unit => unit.Name == "Explorer").Position.X >= x + 5);
                Assert.Equal(2f, Assert.IsType<Shot>(units.Single(unit => unit is Shot)).Load);
                Assert.Equal("Explorer", ((Shot)units.Single(unit => unit is Shot)).originatorName);
                // The single-sector scan from 0 to 1000 sees Sol, the 90 to 270 sector does not. A
                // list of sectors returns the union, so adding -30 to 30 brings Sol back.
                Assert.Contains(ship.Scan(0, 1000), unit => unit.Name == "Sol");
                Assert.DoesNotContain(ship.Scan(new ScanInfo(90, 270, 1000)), unit => unit.Name == "Sol");
                Assert.Contains(ship.Scan(new List<ScanInfo> { new ScanInfo(90, 270, 100), new ScanInfo(-30, 30, 1000) }), unit => unit.Name == "Sol");
                // Twenty-eight scan requests in one call are refused with ToManyScanRequests.
                Refused("ToManyScanRequests", () => ship.Scan(Enumerable.Repeat(new ScanInfo(0, 10, 10), 28).ToList()));

                Assert.Equal(10000f, ship.Energy);
                Assert.Equal(12f, ship[EnergySystemKind.Gunner].Flow);
                Assert.Equal("Lobby center", ship.Location.Name);
                Assert.Equal(0, ship.Scores.Kills);
                // TransferCorona is read back as set, without Settle.
                ship.TransferCorona = 0.5f;
                Assert.Equal(0.5f, ship.TransferCorona);
            }
        }

        [Fact]
        public void CloseAndContinue()
        {
            using (StandIn standIn = new StandIn())
            {
                Connector connector = StandIn.Login("alice", "secret");
                Ship ship = new Ship("Explorer");
                Message message;

                connector.RegisterShip(ship);
                standIn.Command("0x0A alice Explorer a:alice");
                StandIn.Settle(connector);

                // The command leaves the ship dead with one death. Continue revives it at once,
                // with no Settle needed before IsAlive turns true.
                Assert.False(ship.IsAlive);
                Assert.Equal(1, ship.Scores.Deaths);
                ship.Continue();
                Assert.True(ship.IsAlive);

                // Close only takes effect on the server, so Settle is needed before IsActive turns
                // false. A closed ship is also gone from the connector and refuses Move with
                // NotAlive.
                ship.Close();
                StandIn.Settle(connector);
                Assert.False(ship.IsActive);
                Refused("UnknownControllableName", () => { Controllable controllable = connector["Explorer"]; });
                Refused("NotAlive", () => ship.Move(Vector.FromXY(1, 1)));

                List<Type> kinds = new List<Type>();

                while (connector.NextMessage(out message))
                    kinds.Add(message.GetType());
                // The first three messages come before Continue and are skipped; the remaining
                // three must follow in this order.
                Assert.Equal(new[] { typeof(PlayershipContinuedGameMessage), typeof(OwnShipPartedUniverseMessage), typeof(PlayershipPartedUniversegroupMessage) }, kinds.Skip(3));
            }
        }

        [Fact]
        public void Assemble()
        {
            using (new StandIn())
            {
                Connector connector = StandIn.Login("alice", "secret");
                Ship ship = new Ship("Explorer");

                connector.RegisterShip(ship);
                // Each Assemble call returns the new unit at once. Heavy variants must have a
                // larger radius than their plain ones, and a starbase can assemble probes too.
                Probe probe = ship.AssembleProbe("Probe", Vector.FromXY(0, 900));
                Probe heavyProbe = ship.AssembleHeavyProbe("Heavy probe", Vector.FromXY(0, 950));
                Starbase starbase = ship.AssembleStarbase("Base", Vector.FromXY(0, 1100));
                Starbase heavyStarbase = ship.AssembleHeavyStarbase("Heavy base", Vector.FromXY(0, 1300));

                Assert.Equal("Probe", probe.Name);
                Assert.True(heavyProbe.Radius > probe.Radius);
                Assert.True(heavyStarbase.Radius > starbase.Radius);
                Assert.Same(ship.Universe, starbase.Universe);
                Assert.Equal("Base probe", starbase.AssembleProbe("Base probe", Vector.FromXY(0, 1200)).Name);
                Assert.IsType<Probe>(starbase.AssembleHeavyProbe("Base heavy probe", Vector.FromXY(0, 1250)));

                // In View, assembled units appear as PlayerProbe and PlayerStarbase, and the
                // account lists the starbase as StarbaseInfo.
                List<Unit> units = ship.Universe.View();
                Assert.IsType<PlayerProbe>(units.Single(unit => unit.Name == "Probe"));
                Assert.IsType<PlayerStarbase>(units.Single(unit => unit.Name == "Base"));
                Assert.IsType<StarbaseInfo>(connector.Account["Base"]);
            }
        }

        [Fact]
        public void UpgradeStarbase()
        {
            using (new StandIn())
            {
                Connector connector = StandIn.Login("alice", "secret");
                Ship ship = new Ship("Explorer");

                connector.RegisterShip(ship);
                Starbase starbase = ship.AssembleStarbase("Base", Vector.FromXY(0, 1100));
                // values and upgrades are parallel arrays: the upgrade at each index must raise
                // the value at the same index. The loops below hard-code 8, so both arrays must
                // keep eight entries in matching order.
                Func<Starbase, float>[] values =
                {
                    s => s.MaxEnergy, s => s[EnergySystemKind.Scanner].PumpCapacity, s => s[EnergySystemKind.Gunner].PumpCapacity,
                    s => s[EnergySystemKind.Transfer].PumpCapacity, s => s[EnergySystemKind.Shields].PumpCapacity,
                    s => s[EnergySystemKind.Builder].PumpCapacity, s => s.EnergyCells, s => s.ReactorEnergy
                };
                Action[] upgrades =
                {
                    starbase.UpgradeEnergy, starbase.UpgradeScanner, starbase.UpgradeGunner, starbase.UpgradeTransfer,
                    starbase.UpgradeShields, starbase.UpgradeBuilder, starbase.UpgradeCells, starbase.UpgradeReactor
                };

                for (int option = 0; option < 8; option++)
                {
                    // The snapshot is taken before each upgrade, so each pass checks one upgrade
                    // against the state the earlier ones left.
                    float[] before = values.Select(value => value(starbase)).ToArray();

                    upgrades[option]();

                    // Only the value matching the upgrade may rise; every other value must be
                    // unchanged, which catches an upgrade touching the wrong system.
                    for (int value = 0; value < 8; value++)
                        if (value == option)
                            Assert.True(values[value](starbase) > before[value], "upgrade " + option);
                        else
                            Assert.Equal(before[value], values[value](starbase));
                }
            }
        }

        [Fact]
        public void CourseTracking()
        {
            using (StandIn standIn = new StandIn())
            {
                Connector connector = StandIn.Login("alice", "secret");
                Ship ship = new Ship("Explorer");
                Message message;

                connector.RegisterShip(ship);
                // The dictionary holds the units of one View call, and the loop reads the same
                // objects twice.
                Dictionary<string, Unit> units = ship.Universe.View().ToDictionary(unit => unit.Name);

                // Each property is read twice and must give the same value. NextMessage must also
                // succeed twice, so at least two messages are queued after registration.
                for (int read = 0; read < 2; read++)
                {
                    Assert.Equal(10000f, ship.Energy);
                    Assert.True(connector.NextMessage(out message));
                    Assert.Equal(0f, units["Sol"].Position.X);
                    Assert.Equal(2, ((Sun)units["Sol"]).Coronas.Count);
                    Assert.Equal(1, ((MissionTarget)units["Flag"]).SequenceNumber);
                    Assert.NotNull(((Buoy)units["Welcome"]).Message);
                }

                // Each acknowledgement from alice for flags 0 to 5 is awaited on its own and must
                // appear exactly once in the StandIn's count.
                connector.Account.Team = Mirorio.Team.None;
                for (int flag = 0; flag < 6; flag++)
                    StandIn.Until(() => standIn.Count("acknowledged: alice flag " + flag) == 1);

                connector.Account.Team = Mirorio.Team.None;
                // The total of six is checked right after a second assignment of the same team.
                Assert.Equal(6, standIn.Count("acknowledged"));
            }
        }

        [Fact]
        public void Ping()
        {
            using (new StandIn())
            {
                Account account = StandIn.Login("alice", "secret").Account;

                StandIn.Until(() => account.Ping != null);

                // The measured ping must lie between zero and one second.
                Assert.InRange(account.Ping.Value.TotalSeconds, 0, 1);
            }
        }

        [Fact]
        public void Disconnect()
        {
            using (StandIn standIn = new StandIn())
            {
                Connector alice = StandIn.Login("alice", "secret");
                Connector bob = StandIn.Login("bob", "pw");

                alice.RegisterShip(new Ship("Explorer"));
                Assert.NotNull(bob.GetAccount("alice"));
                // Disconnect is observed through the StandIn's count, and then bob is settled
                // before he is checked. GetAccount returns null for the departed player rather
                // than throwing.
                alice.Disconnect();

                StandIn.Until(() => standIn.Count("alice disconnected") == 1);
                StandIn.Settle(bob);
                Assert.Null(bob.GetAccount("alice"));
                // After Disconnect, Account throws NotConnected and the connector enumerates no
                // controllables, even though a ship was registered.
                Refused("NotConnected", () => { Account account = alice.Account; });
                Assert.Empty(alice);
            }
        }
    }
}
