namespace Mirorio
{
    /// <summary>
    /// A ship is a controllable unit which can interact with a Mirorio server.
    /// </summary>
    public class Ship : Controllable
    {
        #region constructors
        /// <summary>
        /// Like the command instanciation "ship.AddShip("moep");", which will create a new ship defined by the user. This new ship must be bound to an universegroup by the user using AddShip(Ship).
        /// </summary>
        /// <param name="name">The name of the ship.</param>
        public Ship(string name) : base(name)
        {
        }

        /// <summary>
        /// Will create a new ship instance according to the parameters. The ship must be initialised later by Account.InitShip. This is like the command instanciation "ship.AddShip("moep", ...);"
        /// </summary>
        /// <param name="name">The name of the ship.</param>
        /// <param name="radius">The radius of the ship.</param>
        /// <param name="maxEnergy">The max available energy of the ship.</param>
        /// <param name="energyCells">The amount of energy cells the ship will have.</param>
        /// <param name="pumpEngine">The pumping rating of the Engine.</param>
        /// <param name="pumpScanner">The pumping rating of the Scanner.</param>
        /// <param name="pumpGunner">The pumping rating of the Gunner.</param>
        /// <param name="pumpTransfer">The pumping rating of the Transfer.</param>
        /// <param name="pumpCloak">The pumping rating of the Cloak.</param>
        /// <param name="pumpShields">The pumping rating of the Shield.</param>
        /// <param name="pumpBuilder">The pumping rating of the Builder.</param>
        public Ship(string name, float radius, float maxEnergy, float energyCells, float pumpEngine, float pumpScanner, float pumpGunner, float pumpTransfer, float pumpCloak, float pumpShields, float pumpBuilder) : base(name, radius, maxEnergy / 2.0f, maxEnergy, energyCells, pumpEngine, pumpScanner, pumpGunner, pumpTransfer, pumpCloak, pumpShields, pumpBuilder)
        {
            // The radius is clamped to the range 5 to 150. NaN and negative infinity become 5, and
            // positive infinity becomes 150.
            if (this.radius < 5f || float.IsNegativeInfinity(this.radius) || float.IsNaN(this.radius))
                this.radius = 5f;

            if (this.radius > 150f || float.IsPositiveInfinity(this.radius))
                this.radius = 150f;
        }
        #endregion

        #region public code
        /// <summary>
        /// Used to get / set the radius of the unit.
        /// </summary>
        public override float Radius
        {
            get
            {
                return radius;
            }
            set
            {
                // Once the ship is active its radius can no longer be set, and an attempt throws
                // ReadOnlyRadius. Before that, values are clamped like in the constructor.
                if (isActive)
                    throw new GameException(GameExceptionState.ReadOnlyRadius);

                if (value < 5f || float.IsNegativeInfinity(value) || float.IsNaN(value))
                    radius = 5f;
                else
                    if (value > 150f || float.IsPositiveInfinity(value))
                        radius = 150f;
                    else
                        radius = value;
            }
        }

        /// <summary>
        /// Converts the ship to a probe.
        /// </summary>
        /// <param name="name">The name of the new unit.</param>
        /// <param name="position">The position of the new unit.</param>
        /// <returns>The probe on success, null otherwise.</returns>
        public Probe AssembleProbe(string name, Vector position)
        {
            Blocker blocker = new Blocker();
            Packet packet = new Packet();

            packet.Session = blocker.ID;
            packet.Ship = id;
            packet.PathA = 0x05;
            packet.PathB = 0x07;

            // All four conversions send PathA 0x05, PathB 0x07. Only this first byte tells them
            // apart: 1 probe, 2 heavy probe, 3 starbase, 4 heavy starbase.
            packet.Datas.Add((byte)0x01);
            packet.Datas.Add(name);
            packet.Datas.Add(position.X);
            packet.Datas.Add(position.Y);

            connector.Send(packet);

            blocker.Block();

            // The new unit is read from the slot named in the reply. If that slot is empty the
            // result is null. If it holds a different type, the cast throws InvalidCastException.
            return (Probe)connector.controllables[blocker.Packet.Ship];
        }

        /// <summary>
        /// Converts the ship to a heavy probe.
        /// </summary>
        /// <param name="name">The name of the new unit.</param>
        /// <param name="position">The position of the new unit.</param>
        /// <returns>The probe on success, null otherwise.</returns>
        public Probe AssembleHeavyProbe(string name, Vector position)
        {
            Blocker blocker = new Blocker();
            Packet packet = new Packet();

            packet.Session = blocker.ID;
            packet.Ship = id;
            packet.PathA = 0x05;
            packet.PathB = 0x07;

            packet.Datas.Add((byte)0x02);
            packet.Datas.Add(name);
            packet.Datas.Add(position.X);
            packet.Datas.Add(position.Y);

            connector.Send(packet);

            blocker.Block();

            return (Probe)connector.controllables[blocker.Packet.Ship];
        }

        /// <summary>
        /// Converts the ship to a starbase.
        /// </summary>
        /// <param name="name">The name of the new unit.</param>
        /// <param name="position">The position of the new unit.</param>
        /// <returns>The starbase on success, null otherwise.</returns>
        public Starbase AssembleStarbase(string name, Vector position)
        {
            Blocker blocker = new Blocker();
            Packet packet = new Packet();

            packet.Session = blocker.ID;
            packet.Ship = id;
            packet.PathA = 0x05;
            packet.PathB = 0x07;

            packet.Datas.Add((byte)0x03);
            packet.Datas.Add(name);
            packet.Datas.Add(position.X);
            packet.Datas.Add(position.Y);

            connector.Send(packet);

            blocker.Block();

            return (Starbase)connector.controllables[blocker.Packet.Ship];
        }

        /// <summary>
        /// Converts the ship to a heavy starbase.
        /// </summary>
        /// <param name="name">The name of the new unit.</param>
        /// <param name="position">The position of the new unit.</param>
        /// <returns>The starbase on success, null otherwise.</returns>
        public Starbase AssembleHeavyStarbase(string name, Vector position)
        {
            Blocker blocker = new Blocker();
            Packet packet = new Packet();

            packet.Session = blocker.ID;
            packet.Ship = id;
            packet.PathA = 0x05;
            packet.PathB = 0x07;

            packet.Datas.Add((byte)0x04);
            packet.Datas.Add(name);
            packet.Datas.Add(position.X);
            packet.Datas.Add(position.Y);

            connector.Send(packet);

            blocker.Block();

            return (Starbase)connector.controllables[blocker.Packet.Ship];
        }
        #endregion
    }
}
