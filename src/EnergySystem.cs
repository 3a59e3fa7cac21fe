namespace Mirorio {
	/// <summary>
	/// One of a controllable's energy systems: its pump capacity, given at construction and by the
	/// server afterwards, and the energy and flow the server sends.
	/// </summary>
	public class EnergySystem {
		public readonly Controllable Controllable;
		public readonly EnergySystemKind Kind;
		private float pumpCapacity;
		private float energy;
		private float flow;

		internal EnergySystem( Controllable controllable, EnergySystemKind kind, float pumpCapacity ) {
			this.Controllable = controllable;
			this.Kind = kind;
			this.pumpCapacity = pumpCapacity;
		}

		internal void UpdateCapacity( float pumpCapacity ) {
			this.pumpCapacity = pumpCapacity;
		}

		internal void UpdateEnergy( float energy ) {
			this.energy = energy;
		}

		internal void UpdateFlow( float flow ) {
			this.flow = flow;
		}

		public float PumpCapacity {
			get {
				return this.pumpCapacity;
			}
		}

		/// <summary>
		/// The slots the pump takes of the controllable's MaxSlots: one for every 10 of capacity.
		/// </summary>
		public float Slots {
			get {
				return this.pumpCapacity / 10f;
			}
		}

		public float Energy {
			get {
				return this.energy;
			}
		}

		public float Flow {
			get {
				return this.flow;
			}
		}

		public override string ToString() {
			return this.Kind.ToString();
		}
	}
}
