namespace Mirorio {
	/// <summary>
	/// A position or a movement. A vector made with a connector watches course-tracking flag 2:
	/// the first read of X or Y while it is set sends the one notice for it.
	/// </summary>
	public class Vector {
		private float x;
		private float y;
		private Connector connector;

		public static Vector FromXY( float x, float y ) {
			Vector vector = new Vector();
			vector.x = x;
			vector.y = y;
			return vector;
		}

		private Vector() {
		}

		public Vector( Vector vector ) {
			this.x = vector.x;
			this.y = vector.y;
		}

		internal Vector( Vector vector, Connector connector )
			: this( vector ) {
			this.connector = connector;
		}

		private void notice() {
			if ( this.connector != null && this.connector.CourseTracking[ 2 ] == true ) {
				this.connector.CourseTracking[ 2 ] = false;
				Packet packet = new Packet();
				packet.PathB = 4;
				packet.Ship = 2;
				this.connector.SendUnflushed( packet );
			}
		}

		public float X {
			get {
				this.notice();
				return this.x;
			}
		}

		public float Y {
			get {
				this.notice();
				return this.y;
			}
		}

		public override string ToString() {
			return "(" + this.x + ", " + this.y + ")";
		}
	}
}
