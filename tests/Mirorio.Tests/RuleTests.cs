/*
 * Checks library rules in-process by building packets, blockers, controllables and scan arcs
 * directly. Packet tests encode into a memory stream and decode it again, then compare header
 * fields, values and runtime types. Refusals are asserted through the message of the thrown
 * GameException, which carries the error code's name. The remaining tests cover name and parameter
 * validation, radius clamping per controllable type, the settings that are locked after Activate,
 * and angle normalization.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Mirorio.Tests
{
    /// <summary>
    /// The rules that the library rests on and that need no server.
    /// </summary>
    public class RuleTests
    {
        static Packet RoundTrip(Packet packet)
        {
            MemoryStream stream = new MemoryStream();

            // The stream must be rewound after writing, or the reader would start at the end and
            // find nothing to decode.
            packet.Encode(new BinaryWriter(stream));
            stream.Position = 0;
            return new Packet(new BinaryReader(stream));
        }

        static void Refused(string reason, Action action)
        {
            Assert.Equal(reason, Assert.Throws<GameException>(action).Message);
        }

        [Fact]
        public void PacketKeepsHeaderAndEveryDataType()
        {
            Packet packet = new Packet { PathA = 5, PathC = 3, UniverseGroup = 300, Universe = 7, Ship = 9, Session = 255 };
            object[] datas = { null, true, false, (byte)200, (ushort)60000, -5, long.MinValue, 1.5f, 2.25, "", "Grüße", new byte[] { 1, 2 }, new ushort[] { 1, 65535 } };

            packet.Datas.AddRange(datas);
            Packet decoded = RoundTrip(packet);

            // PathB is never set, so it must come back as its default of 0; casting every field to
            // int lets the boxed values compare whatever each field's own type is.
            Assert.Equal(new object[] { 5, 0, 3, 300, 7, 9, 255 }, new object[] { (int)decoded.PathA, (int)decoded.PathB, (int)decoded.PathC, (int)decoded.UniverseGroup, (int)decoded.Universe, (int)decoded.Ship, (int)decoded.Session });
            Assert.Equal(datas, decoded.Datas);
            // Equal values are not enough: each element must also decode to its original CLR type,
            // for example a byte stays a byte and a long stays a long, while null stays null.
            Assert.Equal(datas.Select(data => data == null ? null : data.GetType()), decoded.Datas.Select(data => data == null ? null : data.GetType()));
            Assert.Empty(RoundTrip(new Packet()).Datas);
            // An empty byte array must come back as an empty array rather than being dropped from
            // Datas.
            Assert.Equal(new byte[0], RoundTrip(new Packet { Datas = { new byte[0] } }).Datas[0]);
        }

        [Fact]
        public void PacketRejectsWhatItCannotCarry()
        {
            // A char has no encoding, and the oversized string, byte array and ushort array are
            // refused too, each with ApplicationException.
            Assert.Throws<ApplicationException>(() => RoundTrip(new Packet { Datas = { 'c' } }));
            Assert.Throws<ApplicationException>(() => RoundTrip(new Packet { Datas = { new string('x', 65536) } }));
            Assert.Throws<ApplicationException>(() => RoundTrip(new Packet { Datas = { new byte[131073] } }));
            Assert.Throws<ApplicationException>(() => RoundTrip(new Packet { Datas = { new ushort[256] } }));
        }

        [Fact]
        public void RefusalBecomesGameException()
        {
            Blocker refused = new Blocker();
            Blocker answered = new Blocker();

            Assert.NotEqual(refused.ID, answered.ID);
            // A reply whose PathA is 0xFF is a refusal whose first data byte is the error code;
            // the unblocked replies are delivered even though Block is only called afterwards.
            Blocker.Unblock(refused.ID, new Packet { PathA = 0xFF, Datas = { (byte)ErrorCode.ShipInvalidName } });
            Blocker.Unblock(answered.ID, new Packet { PathA = 5, Ship = 4 });

            Refused("ShipInvalidName", refused.Block);
            answered.Block();
            Assert.Equal(4, answered.Packet.Ship);
        }

        [Fact]
        public void ControllableNamesAndValuesAreChecked()
        {
            // Refused names cover null, too short, 65 characters, a multiplication sign and a
            // slash; the accepted name below shows that letters with diacritics, underscore,
            // hyphen, dot and space pass.
            foreach (string name in new[] { null, "x", new string('x', 65), "a×b", "a/b" })
                Refused("ShipInvalidName", () => new Ship(name));

            Assert.Equal("Ünïcode_ship-1.0 ok", new Ship("Ünïcode_ship-1.0 ok").Name);
            Refused("InvalidParameter", () => new Ship("Explorer", float.NaN, 20000, 1, 10, 15, 15, 0, 0, 0, 0));
            Refused("InvalidParameter", () => new Probe("Probe", 10, 1000, 1, 5, 10, 0, 0, 0, float.PositiveInfinity, 0));
        }

        [Fact]
        public void RadiusIsClamped()
        {
            // The radius argument is clamped per type: 1 becomes 3 for a probe, 500 becomes 200
            // for a starbase, and a ship stays within 5 to 150.
            Assert.Equal(3f, new Probe("Probe", 1, 1000, 1, 0, 0, 0, 0, 0, 0, 0).Radius);
            Assert.Equal(200f, new Starbase("Base", 500, 1000, 1, 0, 0, 0, 0, 0, 0, 0).Radius);
            Assert.Equal(5f, new Ship("Explorer", 1, 20000, 1, 0, 0, 0, 0, 0, 0, 0).Radius);
            Assert.Equal(150f, new Ship("Explorer", 180, 20000, 1, 0, 0, 0, 0, 0, 0, 0).Radius);

            Ship ship = new Ship("Explorer");

            ship.Radius = 2;
            Assert.Equal(5f, ship.Radius);
            ship.Radius = 1000;
            Assert.Equal(150f, ship.Radius);
        }

        [Fact]
        public void ActiveControllableKeepsItsSettings()
        {
            Ship ship = new Ship("Explorer");

            // A ship that has not been activated is not alive, so Move and Scan are refused.
            Refused("NotAlive", () => ship.Move(Vector.FromXY(1, 0)));
            Refused("NotAlive", () => ship.Scan(0, 100));
            Assert.False(ship.IsAlive);

            ship.Activate(1, null);

            // After activation the radius is read-only, and the other settings are refused with
            // UseOfUninitializedVariable.
            Refused("ReadOnlyRadius", () => ship.Radius = 60);
            Refused("UseOfUninitializedVariable", () => ship.MaxEnergy = 1);
            Refused("UseOfUninitializedVariable", () => ship.EnergyCells = 1);
            Refused("UseOfUninitializedVariable", () => ship.TagLine = "x");
        }

        [Fact]
        public void ScanArcsAreNormalized()
        {
            // Angles are wrapped into 0 to 360: -90 becomes 270 and 450 becomes 90.
            ScanInfo scanInfo = new ScanInfo(-90, 450, 100);

            Assert.Equal(270, scanInfo.FromDegree);
            Assert.Equal(90, scanInfo.ToDegree);
        }
    }
}
