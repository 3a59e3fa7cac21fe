namespace Mirorio
{
    /// <summary>
    /// A probe is a special ship. A Probe uses the energycells.
    /// </summary>
    public class Probe : Controllable
    {
        #region constructors
        /// <summary>
        /// Will create a new Probe instance. The ship must be initialised later by Account.InitShip. This is like the command instanciation "ship.AddProbe("moep", ...);"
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
        public Probe(string name, float radius, float maxEnergy, float energyCells, float pumpEngine, float pumpScanner, float pumpGunner, float pumpTransfer, float pumpCloak, float pumpShields, float pumpBuilder) : base(name, radius, 1.0f, maxEnergy, energyCells, pumpEngine, pumpScanner, pumpGunner, pumpTransfer, pumpCloak, pumpShields, pumpBuilder)
        {
        }
        #endregion
    }
}
