namespace Mirorio
{
    /// <summary>
    /// A wall is a special SteadyUnit.
    /// </summary>
    public class Wall : SteadyUnit
    {
        /// <summary>
        /// The width of the Wall.
        /// </summary>
        public readonly float Width;

        /// <summary>
        /// The Height of the Wall.
        /// </summary>
        public readonly float Height;
        #region public code
        /// <summary>
        /// Width and height are read from Datas[10] and Datas[11], after the fields that the base
        /// SteadyUnit reads from the same packet.
        /// </summary>
        internal Wall(Packet packet) : base(packet)
        {
           Width = (float)packet.Datas[10];
           Height = (float)packet.Datas[11];
        }
        #endregion
    }
}
