/*
 * Models one client's view of a networked space game: units decoded from server packets, ships and
 * starbases the client drives by sending commands, and the binary packet format both sides use.
 * Unit.FromPacket picks a Unit subclass from the type code in Datas[0], and each constructor in
 * the chain reads its own fixed positions of Datas. Controllable, Starbase and their subclasses
 * build a Packet with PathA 5 and a command code in PathB. They put a fresh Blocker's ID in
 * Session, send the packet through the Connector and call Block. A few getters
 * (Controllable.Energy, Buoy.Message) also send a one-time unflushed notice when a matching
 * Connector.CourseTracking flag is set, clearing the flag first so it fires once.
 */
using System;
using System.Drawing;
using System.Text;
using System.IO;
using System.Collections.Generic;

namespace Mirorio {
	/// <summary>
	/// Holds the properties of the place a ship is in, filled by update; the public surface is
	/// read-only.
	/// </summary>
	public class Location {
		private string name;
		private bool cantShoot;
		private bool cantCreateStarbase;
		private bool cantEnergy;
		private int protectiveMissionScore;

		internal Location() {

		}

		/// <summary>
		/// Copies every field, so later update calls on the source leave the copy as it was.
		/// </summary>
		internal Location( Location location ) {
			this.name = location.name;
			this.cantShoot = location.cantShoot;
			this.cantCreateStarbase = location.cantCreateStarbase;
			this.cantEnergy = location.cantEnergy;
			this.protectiveMissionScore = location.protectiveMissionScore;
		}

		/// <summary>
		/// The score arrives as a byte (0 to 255) and is widened into the int field.
		/// </summary>
		internal void update( string name, bool cantShoot, bool cantCreateStarbase, bool cantEnergy, byte protectiveMissionScore ) {
			this.name = name;
			this.cantShoot = cantShoot;
			this.cantCreateStarbase = cantCreateStarbase;
			this.cantEnergy = cantEnergy;
			this.protectiveMissionScore = protectiveMissionScore;
		}

		public string Name {
			get {
				return name;
			}
		}

		public bool CantShoot {
			get {
				return cantShoot;
			}
		}

		public bool CantCreateStarbase {
			get {
				return cantCreateStarbase;
			}
		}

		public bool CantEnergy {
			get {
				return cantEnergy;
			}
		}

		public int ProtectiveMissionScore {
			get {
				return protectiveMissionScore;
			}
		}

	}

	/// <summary>
	/// Base for everything decoded from a unit packet; the Datas layout it reads is [0] type code,
	/// [1] name, [2] gravity, [3] radius, [4..5] position X/Y, [6..7] movement X/Y, with subclasses
	/// reading from index 8 on.
	/// </summary>
	public class Unit {
		private string name;
		protected Vector position;
		private Vector movement;
		private float radius;
		private float gravity;
		/// <summary>
		/// Free slot for callers to attach their own data; nothing here reads it.
		/// </summary>
		public object Tag;

		/// <summary>
		/// Each cast unboxes, so every slot must hold exactly the boxed type named (a float in
		/// [2]..[7]); an Int32 or Double there throws InvalidCastException.
		/// </summary>
		internal Unit( Packet packet ) {
			this.name = ( string )packet.Datas[1];
			// A null name is replaced by a fixed placeholder, so Name and ToString never return
			// null.
			if ( this.name == null )
				this.name = "☼";

			this.gravity = ( float )packet.Datas[2];
			this.radius = ( float )packet.Datas[3];

			this.position = Vector.FromXY( ( float )packet.Datas[4], ( float )packet.Datas[5] );
			this.movement = Vector.FromXY( ( float )packet.Datas[6], ( float )packet.Datas[7] );
		}

		/// <summary>
		/// Dispatches on the byte in Datas[0]; a code outside 1 to 19 falls through the switch and
		/// yields null, so callers must handle a null unit.
		/// </summary>
		internal static Unit FromPacket( Packet packet, Connector connector ) {
			switch( ( byte )packet.Datas[0] ) {
			case 1:
				// Sun gets the connector only while CourseTracking entry 2 or 3 is set; a null
				// CourseTracking array means no tracking at all.
				if ( connector.CourseTracking != null && ( connector.CourseTracking[2] || connector.CourseTracking[3] ) )
					return new Sun( packet, connector );
				else
					return new Sun( packet );
			case 2:
				return new PlayerShip( packet, connector );
			case 3:
				return new Shot( packet, connector );
			case 4:
				return new Explosion( packet, connector );
			case 5:
				// MissionTarget is tied to tracking entry 4 in the same way.
				if ( connector.CourseTracking != null && connector.CourseTracking[4] )
					return new MissionTarget( packet, connector );
				else
					return new MissionTarget( packet );
			case 6:
				return new Planet( packet );
			case 7:
				return new Moon( packet );
			case 8:
				return new Meteoroid( packet );
			case 9:
				return new BlackHole( packet );
			case 10:
				return new Wall( packet );
			case 11:
				return new AIShip( packet );
			case 12:
				return new AIProbe( packet );
			case 13:
				return new AIBase( packet );
			case 14:
				return new AIMine( packet );
			case 15:
				return new Asteroid( packet );
			case 16:
				return new Wormhole( packet );
			case 17:
				// Only a Buoy built while entry 5 is set keeps the connector, which is what lets
				// its Message getter send the notice later.
				if ( connector.CourseTracking != null && connector.CourseTracking[5] )
					return new Buoy( packet, connector );
				else
					return new Buoy( packet );
			case 18:
				return new PlayerProbe( packet, connector );
			case 19:
				return new PlayerStarbase( packet, connector );
			}
			return null;
		}

		public string Name {
			get {
				return this.name;
			}
		}

		public override string ToString() {
			return this.name;
		}

		/// <summary>
		/// Builds a new Vector from the stored position on each read.
		/// </summary>
		public virtual Vector Position {
			get {
				return new Vector( this.position );
			}
		}

		public Vector Movement {
			get {
				return new Vector( this.movement );
			}
		}

		public float Radius {
			get {
				return this.radius;
			}
		}

		public float Gravity {
			get {
				return this.gravity;
			}
		}

		/// <summary>
		/// Defaults for the unit flags are all false; the subclasses below override them by
		/// category.
		/// </summary>
		public virtual bool Fixed {
			get {
				return false;
			}
		}

		public virtual bool Solid {
			get {
				return false;
			}
		}

		public virtual bool Manageable {
			get {
				return false;
			}
		}

		public virtual bool ScanBlocking {
			get {
				return false;
			}
		}
	}

	/// <summary>
	/// Unit whose Datas[8] may name an orbit, with the int in Datas[9] passed alongside; Fixed is
	/// true only when [8] was null, so no Orbit was built.
	/// </summary>
	public class SteadyUnit : Unit {
		public readonly Orbit Orbit;
		internal SteadyUnit( Packet packet )
			: base( packet ) {
			if ( packet.Datas[8] != null ) {
				this.Orbit = new Orbit( ( string )packet.Datas[8], ( int )packet.Datas[9] );
			}
		}

		public override bool Fixed {
			get {
				return this.Orbit == null;
			}
		}

		public override bool Manageable {
			get {
				return true;
			}
		}

		public override bool ScanBlocking {
			get {
				return true;
			}
		}

		public override bool Solid {
			get {
				return true;
			}

		}
	}

	/// <summary>
	/// Steady unit carrying a text message in Datas[10]; unlike other steady units it is neither
	/// solid nor scan-blocking.
	/// </summary>
	public class Buoy : SteadyUnit {
		private string message;
		private Connector connector;

		internal Buoy( Packet packet )
			: base( packet ) {
			message = ( string )packet.Datas[10];
		}

		internal Buoy( Packet packet, Connector connector )
			: base( packet ) {
			message = ( string )packet.Datas[10];
			this.connector = connector;
		}

		/// <summary>
		/// The first read after CourseTracking[5] is set clears the flag and sends a PathB 4 / Ship
		/// 5 notice; later reads just return the message. The flag is cleared before sending so the
		/// notice is not repeated.
		/// </summary>
		public string Message {
			get {
				if ( this.connector != null && this.connector.CourseTracking[5] == true ) {
					this.connector.CourseTracking[5] = false;
					Packet packet = new Packet();
					packet.PathB = 4;
					packet.Ship = 5;
					this.connector.SendUnflushed( packet );
				}
				return message;
			}
		}

		public override bool Solid {
			get {
				return false;
			}
		}

		public override bool ScanBlocking {
			get {
				return false;
			}
		}
	}

	/// <summary>
	/// Immutable box given by its four edges; used for AI environments and wormhole targets.
	/// </summary>
	public class Rectangle {
		public readonly float Left;
		public readonly float Top;
		public readonly float Right;
		public readonly float Bottom;

		internal Rectangle( float left, float top, float right, float bottom ) {
			this.Left = left;
			this.Top = top;
			this.Right = right;
			this.Bottom = bottom;
		}
	}

	/// <summary>
	/// Moving units are never fixed or manageable, but they do block scans and are solid.
	/// </summary>
	public class MobileUnit : Unit {
		internal MobileUnit( Packet packet )
			: base( packet ) {
		}

		public override bool Fixed {
			get {
				return false;
			}
		}

		public override bool Manageable {
			get {
				return false;
			}
		}

		public override bool ScanBlocking {
			get {
				return true;
			}
		}

		public override bool Solid {
			get {
				return true;
			}
		}
	}

	/// <summary>
	/// Datas[8] must be a boxed byte; it is unboxed as byte before the cast to Team.
	/// </summary>
	public class TeamUnit : MobileUnit {
		private Team team;

		internal TeamUnit( Packet packet )
			: base( packet ) {
			this.team = ( Team )( byte )packet.Datas[8];
		}

		public Team Team {
			get {
				return this.team;
			}
		}
	}

	/// <summary>
	/// Datas[9] holds the level byte; Datas[10..13] hold the environment edges only when [10] is
	/// non-null, otherwise Environment stays null.
	/// </summary>
	public class AIUnit : TeamUnit {
		public readonly AILevel Level;
		public readonly Rectangle Environment;

		internal AIUnit( Packet packet )
			: base( packet ) {
			this.Level = ( AILevel )( byte )packet.Datas[9];
			if ( packet.Datas[10] != null )
				this.Environment = new Rectangle( ( float )packet.Datas[10], ( float )packet.Datas[11], ( float )packet.Datas[12], ( float )packet.Datas[13] );
		}

		public override bool Manageable {
			get {
				return true;
			}
		}
	}

	public class AIMine : AIUnit {
		internal AIMine( Packet packet )
			: base( packet ) {
		}
	}

	/// <summary>
	/// Reads past SteadyUnit's slots: [10] target universe name, [11..14] target rectangle, each
	/// optional by a null check. Passing through is not blocked, so it is neither solid nor
	/// scan-blocking.
	/// </summary>
	public class Wormhole : SteadyUnit {
		public readonly Rectangle Target;
		public readonly string TargetUniverse;

		internal Wormhole( Packet packet )
			: base( packet ) {
			if ( packet.Datas[10] != null )
				this.TargetUniverse = ( string )packet.Datas[10];
			if ( packet.Datas[11] != null )
				this.Target = new Rectangle( ( float )packet.Datas[11], ( float )packet.Datas[12], ( float )packet.Datas[13], ( float )packet.Datas[14] );
		}

		public override bool Solid {
			get {
				return false;
			}
		}

		public override bool ScanBlocking {
			get {
				return false;
			}
		}
	}

	/// <summary>
	/// A ship-like object the client controls. Settings can be changed before Activate sets
	/// isActive; after that, commands go to the server and state is refreshed through the internal
	/// Update overloads.
	/// </summary>
	public class Controllable : System.Collections.Generic.IEnumerable< EnergySystem > {
		private string name;
		protected byte id;

		private float energy;
		/// <summary>
		/// Defaults used by the name-only constructor: 20000 max energy, 1 cell, radius 50.
		/// </summary>
		private float maxEnergy = 20000;
		private float cellsEnergy = 1;
		private float reactorEnergy;

		protected float radius = 50;

		private string tagLine;

		/// <summary>
		/// Slot i holds the system whose EnergySystemKind has int value i; the indexer relies on
		/// this order, so the constructors and the Update overloads must keep it.
		/// </summary>
		private EnergySystem[] energySystems = new EnergySystem[ 7 ];

		private Scores scores = new Scores();

		protected Connector connector;
		protected bool isActive;

		private Universe universe;

		private float transferCorona;

		/// <summary>
		/// Filled while a Scan is in progress and reset to null afterwards; syncScan guards the
		/// swap so concurrent scans get separate lists.
		/// </summary>
		internal List< Unit > scanUnits = new List< Unit >();
		private object syncScan = new object();

		public readonly Location Location = new Location();

		/// <summary>
		/// Default pump sizes are 10 for the engine, 15 for scanner and gunner, and 0 for the other
		/// four systems.
		/// </summary>
		internal Controllable( string name ) {
			if ( name == null || !this.checkName( name ) )
				throw new GameException( ErrorCode.ShipInvalidName );

			this.energySystems[ 0 ] = new EnergySystem( this, EnergySystemKind.Engine, 10 );
			this.energySystems[ 1 ] = new EnergySystem( this, EnergySystemKind.Scanner, 15 );
			this.energySystems[ 2 ] = new EnergySystem( this, EnergySystemKind.Gunner, 15 );
			this.energySystems[ 3 ] = new EnergySystem( this, EnergySystemKind.Transfer, 0 );
			this.energySystems[ 4 ] = new EnergySystem( this, EnergySystemKind.Cloak, 0 );
			this.energySystems[ 5 ] = new EnergySystem( this, EnergySystemKind.Shields, 0 );
			this.energySystems[ 6 ] = new EnergySystem( this, EnergySystemKind.Builder, 0 );

			this.name = name;
		}

		/// <summary>
		/// Every numeric argument is checked for NaN and infinity before any field is set, so a
		/// rejected call leaves the object unbuilt.
		/// </summary>
		internal Controllable( string name, float radius, float energy, float maxEnergy, float energyCells, float pumpEngine, float pumpScanner, float pumpGunner, float pumpTransfer, float pumpCloak, float pumpShields, float pumpBuilder ) {
			if ( name == null || !this.checkName( name ) )
				throw new GameException( ErrorCode.ShipInvalidName );

			if ( float.IsNaN( radius ) || float.IsInfinity( radius ) )
				throw new GameException( ErrorCode.InvalidParameter );

			if ( float.IsNaN( energy ) || float.IsInfinity( energy ) )
				throw new GameException( ErrorCode.InvalidParameter );

			if ( float.IsNaN( maxEnergy ) || float.IsInfinity( maxEnergy ) )
				throw new GameException( ErrorCode.InvalidParameter );

			if ( float.IsNaN( energyCells ) || float.IsInfinity( energyCells ) )
				throw new GameException( ErrorCode.InvalidParameter );

			if ( float.IsNaN( pumpEngine ) || float.IsInfinity( pumpEngine ) )
				throw new GameException( ErrorCode.InvalidParameter );

			if ( float.IsNaN( pumpScanner ) || float.IsInfinity( pumpScanner ) )
				throw new GameException( ErrorCode.InvalidParameter );

			if ( float.IsNaN( pumpGunner ) || float.IsInfinity( pumpGunner ) )
				throw new GameException( ErrorCode.InvalidParameter );

			if ( float.IsNaN( pumpTransfer ) || float.IsInfinity( pumpTransfer ) )
				throw new GameException( ErrorCode.InvalidParameter );

			if ( float.IsNaN( pumpCloak ) || float.IsInfinity( pumpCloak ) )
				throw new GameException( ErrorCode.InvalidParameter );

			if ( float.IsNaN( pumpShields ) || float.IsInfinity( pumpShields ) )
				throw new GameException( ErrorCode.InvalidParameter );

			if ( float.IsNaN( pumpBuilder ) || float.IsInfinity( pumpBuilder ) )
				throw new GameException( ErrorCode.InvalidParameter );

			this.energySystems[ 0 ] = new EnergySystem( this, EnergySystemKind.Engine, pumpEngine );
			this.energySystems[ 1 ] = new EnergySystem( this, EnergySystemKind.Scanner, pumpScanner );
			this.energySystems[ 2 ] = new EnergySystem( this, EnergySystemKind.Gunner, pumpGunner );
			this.energySystems[ 3 ] = new EnergySystem( this, EnergySystemKind.Transfer, pumpTransfer );
			this.energySystems[ 4 ] = new EnergySystem( this, EnergySystemKind.Cloak, pumpCloak );
			this.energySystems[ 5 ] = new EnergySystem( this, EnergySystemKind.Shields, pumpShields );
			this.energySystems[ 6 ] = new EnergySystem( this, EnergySystemKind.Builder, pumpBuilder );

			this.name = name;
			this.radius = radius;
			this.energy = energy;
			this.maxEnergy = maxEnergy;
			this.cellsEnergy = energyCells;

			// Clamps the radius into [3, 200]: 1 becomes 3 and 250 becomes 200.
			if ( this.radius < 3 || float.IsNegativeInfinity( this.radius ) || float.IsNaN( this.radius ) )
				this.radius = 3;
			if ( this.radius > 200 || float.IsPositiveInfinity( this.radius ) )
				this.radius = 200;
		}

		internal void Update( Universe universe ) {
			this.universe = universe;
		}

		public Universe Universe {
			get {
				return this.universe;
			}
		}

		public string Name {
			get {
				return this.name;
			}
		}

		internal byte ID {
			get {
				return this.id;
			}
		}

		/// <summary>
		/// Sums the per-system slots in double, then adds maxEnergy times 0.00005 and the cells;
		/// with the defaults, 20000 gives 1 and cells add 1, so the total is 2 plus the systems'
		/// slots.
		/// </summary>
		public float Slots {
			get {
				double energySum = 0;

				foreach( EnergySystem energySystem in this.energySystems ) {
					energySum += energySystem.Slots;
				}

				return ( float )( this.maxEnergy * 0.00005 + this.cellsEnergy + energySum );
			}
		}

		/// <summary>
		/// Enumerates the seven systems in slot order; both interface forms share the same array.
		/// </summary>
		public IEnumerator< EnergySystem > GetEnumerator() {
			return new GenericEnumerator< EnergySystem >( this.energySystems );
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return new GenericEnumerator< EnergySystem >( this.energySystems );
		}

		public EnergySystem this[ EnergySystemKind kind ] {
			get {
				return this.energySystems[ ( int )kind ];
			}
		}

		public override string ToString() {
			return this.name;
		}

		public float MaxSlots {
			get {
				// The slot limit grows with radius: for radius 50, 50 / 9.743343863 ≈ 5.132,
				// raised to 1.5 ≈ 11.62, doubled ≈ 23.25, plus 14 gives about 37.25.
				return ( float )( Math.Pow( this.radius / 9.743343863, 1.5 ) * 2.0 + 14.0 );
			}
		}

		public float Gravity {
			get {
				// Linear in radius: radius 50 gives 45 × 0.0075 = 0.3375, and the minimum radius
				// of 3 gives a slightly negative value.
				return ( this.radius - 5 ) * 0.0075f;
			}
		}

		/// <summary>
		/// Reads connector.CourseTracking without a null check, so Activate must have supplied the
		/// connector first. As in Buoy.Message, the flag is cleared before the PathB 4 notice goes
		/// out so it is sent once.
		/// </summary>
		public float Energy {
			get {
				if ( this.connector.CourseTracking[ 0 ] == true ) {
					this.connector.CourseTracking[ 0 ] = false;
					Packet packet = new Packet();
					packet.PathB = 4;
					this.connector.SendUnflushed( packet );
				}

				return this.energy;
			}
			// Energy is set only by the internal Update; any assignment throws.
			set {
				throw new GameException( ErrorCode.UseOfUninitializedVariable );
			}
		}

		public float MaxEnergy {
			get {
				return this.maxEnergy;
			}
			// The setters for MaxEnergy, EnergyCells, TagLine and Radius work only before
			// activation and throw once isActive is true.
			set {
				if ( this.isActive )
					throw new GameException( ErrorCode.UseOfUninitializedVariable );

				this.maxEnergy = value;
			}
		}

		public float ReactorEnergy {
			get {
				return this.reactorEnergy;
			}
		}

		public float EnergyCells {
			get {
				return this.cellsEnergy;
			}
			set {
				if ( this.isActive )
					throw new GameException( ErrorCode.UseOfUninitializedVariable );

				this.cellsEnergy = value;
			}
		}

		public bool Cloaked {
			get {
				return false;
			}
		}

		public string TagLine {
			get {
				return this.tagLine;
			}
			set {
				if ( this.isActive )
					throw new GameException( ErrorCode.UseOfUninitializedVariable );

				this.tagLine = value;
			}
		}

		public virtual float Radius {
			get {
				return this.radius;
			}
			// Out-of-range values are clamped: 2.5 and NaN become 3, and 300 or +infinity become
			// 200.
			set {
				if ( this.isActive )
					throw new GameException( ErrorCode.UseOfUninitializedVariable );

				if ( value < 3 || float.IsNegativeInfinity( value ) || float.IsNaN( value ) )
					this.radius = 3;
				else if ( value > 200 || float.IsPositiveInfinity( value ) )
					this.radius = 200;
				else
					this.radius = value;
			}
		}

		/// <summary>
		/// Only available while active; Activate replaces the Scores object, so counts start fresh
		/// on each activation.
		/// </summary>
		public Scores Scores {
			get {
				if ( !this.isActive )
					throw new GameException( ErrorCode.NotAlive );

				return this.scores;
			}
		}

		/// <summary>
		/// Sends command code 1 for this ship and waits on the blocker; it throws before sending
		/// when the ship is not active.
		/// </summary>
		public void Close() {
			if ( !this.isActive )
				throw new GameException( ErrorCode.NotAlive );

			Blocker blocker = new Blocker();

			Packet packet = new Packet();
			packet.Session = blocker.ID;
			packet.Ship = this.id;
			packet.PathA = 5;
			packet.PathB = 1;

			this.connector.Send( packet );

			blocker.Block();
		}

		internal void Send( Packet packet ) {
			this.connector.Send( packet );
		}

		public bool IsActive {
			get {
				return this.isActive;
			}
		}

		/// <summary>
		/// An active ship with zero or negative energy counts as not alive.
		/// </summary>
		public bool IsAlive {
			get {
				if ( !this.isActive )
					return false;

				return this.energy > 0;
			}
		}

		/// <summary>
		/// Sends command code 2 without checking isActive first.
		/// </summary>
		public void Continue() {
			Blocker blocker = new Blocker();

			Packet packet = new Packet();
			packet.PathA = 5;
			packet.PathB = 2;
			packet.Ship = this.id;
			packet.Session = blocker.ID;

			this.connector.Send( packet );

			blocker.Block();
		}

		public float TransferCorona {
			get {
				return this.transferCorona;
			}
			// Sends command code 9 with the new value and stores it locally only after Block
			// returns, so an exception from the send or block leaves the old value.
			set {
				Blocker blocker = new Blocker();

				Packet packet = new Packet();
				packet.PathA = 5;
				packet.PathB = 9;
				packet.Ship = this.id;
				packet.Session = blocker.ID;
				packet.Datas.Add( value );

				this.connector.Send( packet );

				blocker.Block();

				this.transferCorona = value;
			}
		}

		/// <summary>
		/// Scans a 90-degree sector centred on degree: 90 gives a sector from 45 to 135 at the
		/// given range.
		/// </summary>
		public List< Unit > Scan( int degree, int range ) {
			List< ScanInfo > list = new List< ScanInfo >();

			list.Add( new ScanInfo( degree - 45, degree + 45, range ) );
			return this.Scan( list );
		}

		public List< Unit > Scan( ScanInfo scanInfo ) {
			List< ScanInfo > list = new List< ScanInfo >();

			list.Add( scanInfo );
			return this.Scan( list );
		}

		/// <summary>
		/// At most 27 sectors are allowed; each adds three values, so the largest request carries
		/// 81 Datas entries.
		/// </summary>
		public List< Unit > Scan( List< ScanInfo > scanList ) {
			if ( !this.isActive )
				throw new GameException( ErrorCode.NotAlive );

			if ( scanList.Count > 27 )
				throw new GameException( ErrorCode.ToManyScanRequests );

			Blocker blocker = new Blocker();

			Packet packet = new Packet();
			packet.PathA = 5;
			packet.PathB = 3;
			packet.Ship = this.id;
			packet.Session = blocker.ID;

			foreach( ScanInfo scanInfo in scanList ) {
				packet.Datas.Add( scanInfo.FromDegree );
				packet.Datas.Add( scanInfo.ToDegree );
				packet.Datas.Add( scanInfo.Range );
			}

			// A new list is published in scanUnits before the request is sent so that units
			// arriving during Block land in it. The field is cleared afterwards, and the captured
			// reference is returned.
			lock ( this.syncScan ) {
				this.scanUnits = new List< Unit >();

				List< Unit > result = this.scanUnits;

				this.connector.Send( packet );

				blocker.Block();

				this.scanUnits = null;

				return result;
			}
		}

		public float MaxMoveLength {
			get {
				// Shrinks with size: radius 50 gives 15 − 45 / 16.25096 ≈ 12.23, and radius 200
				// gives about 3.0.
				return 15f - ( radius - 5f ) / 16.25096f;
			}
		}

		/// <summary>
		/// Command code 4 carries the vector's X and Y.
		/// </summary>
		public void Move( Vector vector ) {
			if ( !this.isActive )
				throw new GameException( ErrorCode.NotAlive );

			Blocker blocker = new Blocker();

			Packet packet = new Packet();
			packet.PathA = 5;
			packet.PathB = 4;
			packet.Ship = this.id;
			packet.Session = blocker.ID;
			packet.Datas.Add( vector.X );
			packet.Datas.Add( vector.Y );

			this.connector.Send( packet );

			blocker.Block();
		}

		/// <summary>
		/// Command code 6 carries X, Y, load and time in that order, sent through this.Send, which
		/// forwards to the connector.
		/// </summary>
		public void Shoot( Vector vector, float load, int time ) {
			if ( !this.isActive )
				throw new GameException( ErrorCode.NotAlive );

			Blocker blocker = new Blocker();

			Packet packet = new Packet();
			packet.PathA = 5;
			packet.PathB = 6;
			packet.Ship = this.id;
			packet.Session = blocker.ID;
			packet.Datas.Add( vector.X );
			packet.Datas.Add( vector.Y );
			packet.Datas.Add( load );
			packet.Datas.Add( time );

			this.Send( packet );

			blocker.Block();
		}

		/// <summary>
		/// Binds the server-assigned id and connector; most commands and the Energy getter depend
		/// on both, and activation also resets the scores.
		/// </summary>
		internal void Activate( byte id, Connector connector ) {
			this.id = id;

			this.connector = connector;

			this.scores = new Scores();

			this.isActive = true;
		}

		internal void Deactivate() {
			this.isActive = false;
		}

		internal void Update( long mission, long kills, long deaths ) {
			this.scores.update( mission, kills, deaths );
		}

		/// <summary>
		/// Applies a full configuration from the server, bypassing the clamping and the isActive
		/// checks of the public setters.
		/// </summary>
		internal void Update( float radius, float maxEnergy, float cellsEnergy, float reactorEnergy, float pumpEngine, float pumpScanner, float pumpGunner, float pumpTransfer, float pumpCloak, float pumpShields, float pumpBuilder, string tagLine, float transferCorona ) {
			this.radius = radius;
			this.maxEnergy = maxEnergy;
			this.cellsEnergy = cellsEnergy;
			this.reactorEnergy = reactorEnergy;
			this.energySystems[ 0 ].UpdateCapacity( pumpEngine );
			this.energySystems[ 1 ].UpdateCapacity( pumpScanner );
			this.energySystems[ 2 ].UpdateCapacity( pumpGunner );
			this.energySystems[ 3 ].UpdateCapacity( pumpTransfer );
			this.energySystems[ 4 ].UpdateCapacity( pumpCloak );
			this.energySystems[ 5 ].UpdateCapacity( pumpShields );
			this.energySystems[ 6 ].UpdateCapacity( pumpBuilder );
			this.tagLine = tagLine;
			this.transferCorona = transferCorona;
		}

		/// <summary>
		/// Per-tick state: total energy plus each system's current energy, in slot order.
		/// </summary>
		internal void Update( float energy, float pumpEngine, float pumpScanner, float pumpGunner, float pumpTransfer, float pumpCloak, float pumpShields, float pumpBuilder ) {
			this.energy = energy;
			this.energySystems[ 0 ].UpdateEnergy( pumpEngine );
			this.energySystems[ 1 ].UpdateEnergy( pumpScanner );
			this.energySystems[ 2 ].UpdateEnergy( pumpGunner );
			this.energySystems[ 3 ].UpdateEnergy( pumpTransfer );
			this.energySystems[ 4 ].UpdateEnergy( pumpCloak );
			this.energySystems[ 5 ].UpdateEnergy( pumpShields );
			this.energySystems[ 6 ].UpdateEnergy( pumpBuilder );
		}

		/// <summary>
		/// Looks the system up by casting kind to its slot index.
		/// </summary>
		internal void Update( EnergySystemKind kind, float energyFlow ) {
			this.energySystems[ ( int )kind ].UpdateFlow( energyFlow );
		}

		/// <summary>
		/// Accepts 2 to 64 characters from ASCII letters and digits, three Latin ranges (which
		/// leave out × and ÷), and space, dot, underscore and hyphen. For example "Ship-1" passes,
		/// "a" is too short and "x×y" fails; null is screened out by the callers.
		/// </summary>
		private bool checkName( string name ) {
			if ( name.Length < 2 || name.Length > 64 )
				return false;

			foreach( char character in name ) {
				if ( character >= 'a' && character <= 'z' )
					continue;
				if ( character >= 'A' && character <= 'Z' )
					continue;
				if ( character >= '0' && character <= '9' )
					continue;
				if ( character >= 'À' && character <= 'Ö' )
					continue;
				if ( character >= 'Ø' && character <= 'ö' )
					continue;
				if ( character >= 'ø' && character <= 'ʯ' )
					continue;

				switch( character ) {
				case ' ':
				case '.':
				case '_':
				case '-':
					continue;
				}

				return false;
			}

			return true;
		}
	}

	/// <summary>
	/// Passes 1 as the starting energy to the full constructor, so a new starbase cannot choose it.
	/// </summary>
	public class Starbase : Controllable {
		public Starbase( string name, float radius, float maxEnergy, float energyCells, float pumpEngine, float pumpScanner, float pumpGunner, float pumpTransfer, float pumpCloak, float pumpShields, float pumpBuilder )
			: base( name, radius, 1f, maxEnergy, energyCells, pumpEngine, pumpScanner, pumpGunner, pumpTransfer, pumpCloak, pumpShields, pumpBuilder ) {
		}

		/// <summary>
		/// Each public upgrade method maps to an option byte from 0 to 7 that upgrade sends;
		/// Shields is 4, Builder 5, Cells 6 and Reactor 7.
		/// </summary>
		public void UpgradeEnergy() {
			this.upgrade( 0 );
		}

		public void UpgradeScanner() {
			this.upgrade( 1 );
		}

		public void UpgradeGunner() {
			this.upgrade( 2 );
		}

		public void UpgradeTransfer() {
			this.upgrade( 3 );
		}

		public void UpgradeShields() {
			this.upgrade( 4 );
		}

		public void UpgradeBuilder() {
			this.upgrade( 5 );
		}

		public void UpgradeCells() {
			this.upgrade( 6 );
		}

		public void UpgradeReactor() {
			this.upgrade( 7 );
		}

		/// <summary>
		/// Command code 8 with the option byte; there is no isActive check here.
		/// </summary>
		private void upgrade( byte option ) {
			Blocker blocker = new Blocker();

			Packet packet = new Packet();
			packet.Session = blocker.ID;
			packet.Ship = this.id;
			packet.PathA = 5;
			packet.PathB = 8;
			packet.Datas.Add( option );

			this.connector.Send( packet );

			blocker.Block();
		}

		/// <summary>
		/// Command code 7 with kind byte 1, the name and the position. After Block, the reply's
		/// Ship field picks the new entry in connector.controllables, and the cast throws if that
		/// entry is not a Probe.
		/// </summary>
		public Probe AssembleProbe( string name, Vector position ) {
			Blocker blocker = new Blocker();

			Packet packet = new Packet();
			packet.Session = blocker.ID;
			packet.Ship = this.id;
			packet.PathA = 5;
			packet.PathB = 7;
			packet.Datas.Add( ( byte )1 );
			packet.Datas.Add( name );
			packet.Datas.Add( position.X );
			packet.Datas.Add( position.Y );

			this.connector.Send( packet );

			blocker.Block();

			return ( Probe )this.connector.controllables[ blocker.Packet.Ship ];
		}

		/// <summary>
		/// Same as AssembleProbe except that kind byte 2 is sent.
		/// </summary>
		public Probe AssembleHeavyProbe( string name, Vector position ) {
			Blocker blocker = new Blocker();

			Packet packet = new Packet();
			packet.Session = blocker.ID;
			packet.Ship = this.id;
			packet.PathA = 5;
			packet.PathB = 7;
			packet.Datas.Add( ( byte )2 );
			packet.Datas.Add( name );
			packet.Datas.Add( position.X );
			packet.Datas.Add( position.Y );

			this.connector.Send( packet );

			blocker.Block();

			return ( Probe )this.connector.controllables[ blocker.Packet.Ship ];
		}
	}

	/// <summary>
	/// Wire message: a flags byte, then the header fields whose flag bits are set, then an optional
	/// typed value list. A zero header field is left out when writing and reads back as zero, so
	/// zero and absent cannot be told apart.
	/// </summary>
	internal class Packet {
		public byte PathA;
		public byte PathB;
		public byte PathC;
		public ushort UniverseGroup;
		public byte Universe;
		public byte Ship;
		public byte Session;
		public List< object > Datas = new List< object >();

		/// <summary>
		/// Flag bits are 0x80 PathA, 0x40 PathB, 0x20 PathC, 0x08 UniverseGroup (two bytes), 0x04
		/// Universe, 0x02 Ship, 0x01 Session, and 0x10 for a value list; fields are read in that
		/// fixed order.
		/// </summary>
		internal Packet( BinaryReader reader ) {
			byte flags = reader.ReadByte();

			if ( ( flags & 0x80 ) == 0x80 )
				this.PathA = reader.ReadByte();

			if ( ( flags & 0x40 ) == 0x40 )
				this.PathB = reader.ReadByte();

			if ( ( flags & 0x20 ) == 0x20 )
				this.PathC = reader.ReadByte();

			if ( ( flags & 0x08 ) == 0x08 )
				this.UniverseGroup = reader.ReadUInt16();

			if ( ( flags & 0x04 ) == 0x04 )
				this.Universe = reader.ReadByte();

			if ( ( flags & 0x02 ) == 0x02 )
				this.Ship = reader.ReadByte();

			if ( ( flags & 0x01 ) == 0x01 )
				this.Session = reader.ReadByte();

			if ( ( flags & 0x10 ) == 0 )
				return;

			// The count byte holds the number of values minus one, so a list has 1 to 256 entries:
			// a stored 2 means three values.
			int count = reader.ReadByte();

			for ( int i = 0; i < count + 1; i++ ) {
				// Each value starts with a type code: 0 null, 1 bool, 2 byte, 3 ushort, 4 int, 5
				// long, 6 float, 7 double, 8 string, 9 byte array, 10 ushort array.
				switch( reader.ReadByte() ) {
				case 0:
					this.Datas.Add( null );
					break;
				case 1:
					this.Datas.Add( reader.ReadByte() == 1 );
					break;
				case 2:
					this.Datas.Add( reader.ReadByte() );
					break;
				case 3:
					this.Datas.Add( reader.ReadUInt16() );
					break;
				case 4:
					this.Datas.Add( reader.ReadInt32() );
					break;
				case 5:
					this.Datas.Add( reader.ReadInt64() );
					break;
				case 6:
					this.Datas.Add( reader.ReadSingle() );
					break;
				case 7:
					this.Datas.Add( reader.ReadDouble() );
					break;
				case 8:
					// Strings are a ushort byte count followed by UTF-8 bytes; a count of zero
					// gives an empty string without a read.
					int length = reader.ReadUInt16();

					if ( length == 0 )
						this.Datas.Add( "" );
					else
						this.Datas.Add( Encoding.UTF8.GetString( reader.ReadBytes( length ) ) );
					break;
				case 9:
					int byteLength = reader.ReadInt32();

					// Byte arrays are prefixed by an int length and are capped at 131072 bytes,
					// matching the limit in Encode.
					if ( byteLength > 131072 ) throw new System.ApplicationException( "Too long byte[]." );

					if ( byteLength > 0 )
						this.Datas.Add( reader.ReadBytes( byteLength ) );
					else
						this.Datas.Add( new byte[ 0 ] );
					break;
				case 10:
					// Ushort arrays have a one-byte count, so at most 255 elements.
					int shortLength = reader.ReadByte();

					ushort[] shorts = new ushort[ shortLength ];
					for ( int j = 0; j < shortLength; j++ )
						shorts[ j ] = reader.ReadUInt16();

					this.Datas.Add( shorts );
					break;
				}
			}
		}

		public Packet() {
		}

		/// <summary>
		/// Debug text: the header fields on one line, then one line per value with its index,
		/// runtime type and text, or "null".
		/// </summary>
		public override string ToString() {
			StringBuilder builder = new StringBuilder();

			builder.Append( "A=" );
			builder.Append( this.PathA );
			builder.Append( " B=" );
			builder.Append( this.PathB );
			builder.Append( " C=" );
			builder.Append( this.PathC );
			builder.Append( " UG=" );
			builder.Append( this.UniverseGroup );
			builder.Append( " U=" );
			builder.Append( this.Universe );
			builder.Append( " S=" );
			builder.Append( this.Ship );
			builder.Append( " SES=" );
			builder.Append( this.Session );
			builder.Append( " (" );
			builder.Append( this.Datas.Count );
			builder.Append( " Datas)\n" );

			int index = 0;
			foreach( object data in this.Datas ) {
				builder.Append( index.ToString().PadLeft( 2 ) );
				builder.Append( ": " );
				index++;
				if ( data == null ) {
					builder.AppendLine( "null" );
				} else {
					builder.Append( data.GetType().ToString() );
					builder.Append( " - " );
					builder.AppendLine( data.ToString() );
				}
			}

			return builder.ToString();
		}

		/// <summary>
		/// Builds the whole message in a memory buffer and hands it to writer in one Write call.
		/// Any value of a type outside the eleven handled types throws before anything reaches
		/// writer.
		/// </summary>
		internal void Encode( BinaryWriter writer ) {
			using( MemoryStream memoryStream = new MemoryStream() ) {
				BinaryWriter w = new BinaryWriter( memoryStream );

				byte flags = 0;

				if ( this.PathA != 0 )
					flags |= 0x80;

				if ( this.PathB != 0 )
					flags |= 0x40;

				if ( this.PathC != 0 )
					flags |= 0x20;

				if ( this.UniverseGroup != 0 )
					flags |= 0x08;

				if ( this.Universe != 0 )
					flags |= 0x04;

				if ( this.Ship != 0 )
					flags |= 0x02;

				if ( this.Session != 0 )
					flags |= 0x01;

				// Sets the list bit only for a non-empty list, which matches the count-minus-one
				// encoding (an empty list cannot be written as a count).
				if ( this.Datas.Count != 0 )
					flags |= 0x10;

				w.Write( flags );

				if ( this.PathA != 0 )
					w.Write( this.PathA );

				if ( this.PathB != 0 )
					w.Write( this.PathB );

				if ( this.PathC != 0 )
					w.Write( this.PathC );

				if ( this.UniverseGroup != 0 )
					w.Write( this.UniverseGroup );

				if ( this.Universe != 0 )
					w.Write( this.Universe );

				if ( this.Ship != 0 )
					w.Write( this.Ship );

				if ( this.Session != 0 )
					w.Write( this.Session );

				if ( this.Datas.Count > 0 ) {
					w.Write( ( byte )( this.Datas.Count - 1 ) );

					foreach( object data in this.Datas ) {
						if ( data == null ) {
							w.Write( ( byte )0 );
						} else if ( data is Boolean ) {
							w.Write( ( byte )1 );
							w.Write( ( ( Boolean )data ? ( byte )1 : ( byte )0 ) );
						} else if ( data is Byte ) {
							w.Write( ( byte )2 );
							w.Write( ( byte )data );
						} else if ( data is UInt16 ) {
							w.Write( ( byte )3 );
							w.Write( ( UInt16 )data );
						} else if ( data is Int32 ) {
							w.Write( ( byte )4 );
							w.Write( ( Int32 )data );
						} else if ( data is Int64 ) {
							w.Write( ( byte )5 );
							w.Write( ( Int64 )data );
						} else if ( data is Single ) {
							w.Write( ( byte )6 );
							w.Write( ( Single )data );
						} else if ( data is Double ) {
							w.Write( ( byte )7 );
							w.Write( ( Double )data );
						} else if ( data is String ) {
							w.Write( ( byte )8 );
							byte[] utf8 = Encoding.UTF8.GetBytes( ( String )data );
							// The UTF-8 byte count, not the character count, must fit in a ushort;
							// a 40000-character string of two-byte characters is 80000 bytes and
							// throws.
							if ( utf8.Length > 65535 ) throw new System.ApplicationException( "Too long string." );
							w.Write( ( UInt16 )utf8.Length );
							if ( utf8.Length > 0 )
								w.Write( utf8 );
						} else if ( data is byte[] ) {
							w.Write( ( byte )9 );
							if ( ( ( byte[] )data ).Length > 131072 ) throw new System.ApplicationException( "Too long byte[]." );
							w.Write( ( ( byte[] )data ).Length );
							if ( ( ( byte[] )data ).Length > 0 )
								w.Write( ( byte[] )data );
						} else if ( data is UInt16[] ) {
							w.Write( ( byte )10 );
							if ( ( ( UInt16[] )data ).Length > 255 ) throw new System.ApplicationException( "Too long short[]." );
							w.Write( ( byte )( ( UInt16[] )data ).Length );
							foreach( UInt16 value in ( UInt16[] )data ) {
								w.Write( value );
							}
						} else throw new System.ApplicationException( "Can't handle Datatype: " + data.GetType().ToString() );
					}
				}

				writer.Write( memoryStream.ToArray() );
			}
		}
	}

	/// <summary>
	/// Plain steady unit that reads no extra packet data.
	/// </summary>
	public class Meteoroid : SteadyUnit {
		internal Meteoroid( Packet packet )
			: base( packet ) {
		}
	}
}
