using System;
using System.Collections.Generic;
using System.Threading;

namespace Mirorio
{
	/// <summary>
	/// A Universe where Ships can act.
	/// </summary>
	public class Universe
	{
		/// <summary>
		/// Guards View and both Locations accessors, since each parks its result in a shared field
		/// that the receive path fills while the caller blocks.
		/// </summary>
		private readonly object syncView = new object();
		private Byte id;
		private String name;
		private DateTime created;
		private String description_en;
		private String description_de;
		private Boolean autojoin;
		private Boolean accessible;
		private UniverseGroup universeGroup;
		private Connector connector;
		/// <summary>
		/// Non-null only while View is waiting for its reply; the receive side adds Units here, and
		/// View resets it to null afterwards.
		/// </summary>
		internal List<Unit> viewUnits;
		/// <summary>
		/// Non-null only while the Locations getter is waiting; filled by the receive side and
		/// reset to null once returned.
		/// </summary>
		internal List<AdministrativeLocation> locations;

		internal Universe( Connector connector, UniverseGroup universeGroup, Byte id, String name, DateTime created, String description_en, String description_de, Boolean autojoin, Boolean accessible )
		{
			this.connector = connector;
			this.universeGroup = universeGroup;
			this.id = id;
			this.name = name;
			this.created = created;
			this.description_en = description_en;
			this.description_de = description_de;
			this.autojoin = autojoin;
			this.accessible = accessible;
		}

		/// <summary>
		/// Refreshes the local copy from server data without sending anything, unlike the public
		/// setters, which go through configure.
		/// </summary>
		internal void Update( String name, DateTime created, String description_en, String description_de, Boolean autojoin, Boolean accessible )
		{
			this.name = name;
			this.created = created;
			this.description_en = description_en;
			this.description_de = description_de;
			this.autojoin = autojoin;
			this.accessible = accessible;
		}

		/// <summary>
		/// Changes the Universes name.
		/// </summary>
		public String Name
		{
			get
			{
				return name;
			}
			set
			{
				// Names must be 1 to 64 characters; null and empty are rejected here rather than
				// sent on.
				if ( value == null || value.Length > 64 || value == "" )
					throw new GameException( GameExceptionKind.wrongUniverseNameExceptionInstance );

				// Only the name is set; the other null arguments are passed as null in the
				// configure packet.
				configure( value, null, null, null, null );
			}
		}

		/// <summary>
		/// Returns the creation time of this Universe.
		/// </summary>
		public DateTime Created
		{
			get
			{
				return created;
			}
		}

		/// <summary>
		/// Changes the Universe's description to the language of the connector-session.
		/// </summary>
		/// <remarks>
		/// Retrieves the description for the language set for the connector-session. When the connector-session's language is set to Locale.EN english will be returned. When it's set to Locale.DE german will be returned.
		/// </remarks>
		public String Description
		{
			get
			{
				// Reads the session-wide Connector.Locale, not this Account's locale, so the same
				// Universe can show different text per session.
				switch ( Connector.Locale )
				{
					case Locale.EN:
						return description_en;
					case Locale.DE:
						return description_de;
					default:
						return "Wrong locale setup.";
				}
			}
			set
			{
				// Null is allowed and sent as an empty string; an explicit empty string is
				// rejected.
				if ( value != null && value == "" )
					throw new GameException( GameExceptionKind.wrongUniverseDescriptionExceptionInstance );

				// With any locale other than EN or DE nothing is sent and no exception is thrown.
				switch ( Connector.Locale )
				{
					case Locale.EN:
						configure( null, value == null ? "" : value, null, null, null );
						break;
					case Locale.DE:
						configure( null, null, value == null ? "" : value, null, null );
						break;
				}
			}
		}

		/// <summary>
		/// Retrieves the Universe's description in the given language.
		/// </summary>
		/// <param name="locale">Language of the required description.</param>
		/// <returns>String containing the Universe's description.</returns>
		public String GetDescription( Locale locale )
		{
			switch ( locale )
			{
				case Locale.EN:
					return description_en;
				case Locale.DE:
					return description_de;
				default:
					return "Wrong locale setup.";
			}
		}

		/// <summary>
		/// Sets the Universe's description to the given language (locale).
		/// </summary>
		/// <param name="locale">Language of the given description.</param>
		/// <param name="description">The description of the Universe in the given language.</param>
		public void SetDescription( Locale locale, String description )
		{
			// Same rule as the Description setter: null is allowed and sent as an empty string,
			// while an explicit empty string is rejected.
			if ( description != null && description == "" )
				throw new GameException( GameExceptionKind.wrongUniverseDescriptionExceptionInstance );

			// A locale other than EN or DE sends nothing.
			switch ( locale )
			{
				case Locale.EN:
					configure( null, description == null ? "" : description, null, null, null );
					break;
				case Locale.DE:
					configure( null, null, description == null ? "" : description, null, null );
					break;
			}
		}

		/// <summary>
		/// True if this Universe should be automatically entered when a new Universe-Join request was sent by a Player-Account and no Universe was given.
		/// </summary>
		public Boolean AutoJoin
		{
			get
			{
				return autojoin;
			}
			set
			{
				configure( null, null, null, value, null );
			}
		}

		/// <summary>
		/// True if this Universe can be joined by Players-Accounts (also for server-administration joins). Otherwise not and you need to register user-ships manually, that means server-side.
		/// </summary>
		public Boolean Accessible
		{
			get
			{
				return accessible;
			}
			set
			{
				configure( null, null, null, null, value );
			}
		}

		/// <summary>
		/// Deletes this Universe.
		/// </summary>
		/// <remarks>
		/// Any don't have the need of this Universe anymore, because it got deleted. Any further calls on any methods may throw exceptions! Make sure this object gets deleted by any garbage collector.
		/// </remarks>
		public void Delete()
		{
			// Send, then Block: the Blocker's ID goes out as the session, so the reply carrying
			// that ID releases Block.
			Blocker finished = new Blocker();

			Packet packet = new Packet();

			packet.PathA = 4; // universe
			packet.PathB = 1; // delete

			packet.UniverseGroup = universeGroup.ID;
			packet.Universe = id;
			packet.Session = finished.ID;

			connector.Send( packet );

			finished.Block();
		}

		/// <summary>
		/// Sets the Unit-Layout to the given string.
		/// </summary>
		/// <remarks>
		/// <para>
		/// The layout is an xml string. The prefered method is to work with the Mirorio Server-Tool, because this one will change format. A definition will be provided once the Server-Tool reaches 1.0.
		/// </para>
		/// <para>
		/// Multiple layouts can be given. If you access the layout again you will receive all layouts as a big string. Use vertical bars to seperate them. Also there is a termination tag to identify end of file, since you are not allowed to send any vertical bars or backslashes to the server. Also very large instructions will most likely cause the server to throw exceptions. Try to keep the length below 8 KiBytes.
		/// </para>
		/// <para>
		/// This call will send the given string exactly like <code>CreateUnit("&lt;mirorio&gt;" + xml + "&lt;/mirorio&gt;")</code>. Therefore any xml sent will be expected to start with a Header or another leading tag. An exception will be thrown in case the server finds something wrong in what you sent.
		/// </para>
		/// </remarks>
		/// <param name="xml">A string containing an xml-document of the Unit-Layout to configure but only the part encapsulated inside the &lt;mirorio&gt;&lt;/mirorio&gt; tags.</param>
		public void CreateUnit( String xml )
		{
			// Up to 8192 characters, so an xml of exactly 8192 is accepted and 8193 throws.
			if ( xml == null || xml == "" || xml.Length > 8192 )
				throw new GameException( GameExceptionKind.wrongUnitCreationCodeExceptionInstance );

			Blocker finished = new Blocker();

			Packet packet = new Packet();

			packet.PathA = 4; // universe
			packet.PathB = 3; // unit

			packet.UniverseGroup = universeGroup.ID;
			packet.Universe = id;
			packet.Datas.Add( xml );
			packet.Session = finished.ID;

			connector.Send( packet );

			finished.Block();
		}

		/// <summary>
		/// Deletes the given Unit.
		/// </summary>
		/// <remarks>
		/// Will cause a GameException to be thrown in case the Unit can't be found or is not allowed to be deleted by deleting. Note that user-ships won't delete, since they are recreated once they die.
		/// </remarks>
		/// <param name="unit">The Unit to delete.</param>
		public void DeleteUnit( Unit unit )
		{
			Blocker finished = new Blocker();

			Packet packet = new Packet();

			packet.PathA = 4; // universe
			packet.PathB = 4; // delete unit

			packet.UniverseGroup = universeGroup.ID;
			packet.Universe = id;
			// The Unit is identified to the server only by its Name.
			packet.Datas.Add( unit.Name );
			packet.Session = finished.ID;

			connector.Send( packet );

			finished.Block();
		}

		/// <summary>
		/// Retrieves a list of all Units in this Universe filtered by the Account handling this Session.
		/// </summary>
		/// <remarks>
		/// This function will retrieve and update the positions of all Units (controllables as well their shots). Units that are located outside the User-Account's scanning range as well as shots that are not within his scanning range will return null values for their position and speedvector.
		/// </remarks>
		/// <returns>Collection of Units in this Universe that are viewable by the handling Account of this connection (connection-session).</returns>
		public List<Unit> View()
		{
			lock ( syncView )
			{
				// Set before sending, so replies arriving during Block have a list to add to.
				viewUnits = new List<Unit>();

				Blocker finished = new Blocker();

				Packet packet = new Packet();

				packet.PathA = 4; // universe
				packet.PathB = 5; // view

				packet.UniverseGroup = universeGroup.ID;
				packet.Universe = id;
				packet.Session = finished.ID;

				connector.Send( packet );

				finished.Block();

				// Taken before the lock is released; a later call replaces viewUnits, so the
				// returned list is not shared.
				List<Unit> returner = viewUnits;
				viewUnits = null;
				return returner;
			}
		}

		/// <summary>
		/// Joins a Universe as a ship that can be controlled from the Account (or in case of a Server-Control session any Account).
		/// </summary>
		/// <remarks>
		/// In case the ship can't be registered to the Universe because of some reason like invalid configuration a GameException will be thrown.
		/// </remarks>
		public void RegisterShip( Ship ship )
		{
			// A ship that is already active can't be registered twice; it is rejected before
			// anything is sent.
			if ( ship.IsActive )
				throw new GameException( GameExceptionKind.controllableAlreadyRegisteredExceptionInstance );

			Blocker blocker = new Blocker();

			Packet packet = new Packet();

			packet.PathA = 5; // controllable
			
			packet.UniverseGroup = universeGroup.ID;
			packet.Universe = id;
			packet.Session = blocker.ID;

			// The server reads these fields by position: name, radius, max energy, cells, then
			// pump capacities in EnergySystemKind order, Engine through Builder. Reordering breaks
			// registration.
			packet.Datas.Add( ship.Name );

			packet.Datas.Add( ship.Radius );
			packet.Datas.Add( ship.MaxEnergy );
			packet.Datas.Add( ship.EnergyCells );
			packet.Datas.Add( ship[EnergySystemKind.Engine].PumpCapacity );
			packet.Datas.Add( ship[EnergySystemKind.Scanner].PumpCapacity );
			packet.Datas.Add( ship[EnergySystemKind.Gunner].PumpCapacity );
			packet.Datas.Add( ship[EnergySystemKind.Transfer].PumpCapacity );
			packet.Datas.Add( ship[EnergySystemKind.Cloak].PumpCapacity );
			packet.Datas.Add( ship[EnergySystemKind.Shields].PumpCapacity );
			packet.Datas.Add( ship[EnergySystemKind.Builder].PumpCapacity );

			connector.Send( packet );

			blocker.Block();

			// The ship id assigned by the server comes back in the reply; the ship must be
			// activated and stored under that id before the reply is replayed through
			// PacketReceived_Controllable.
			ship.Activate( blocker.Packet.Ship, connector );
			connector.controllables[blocker.Packet.Ship] = ship;
			connector.PacketReceived_Controllable( null, blocker.Packet );

			// Busy-waits in 1 ms steps until the ship's Universe is set; it has no timeout, so it
			// never returns if Universe stays null.
			while ( ship.Universe == null ) // quite a hack, unfortunatly, but... aaaa... i can't say... ahhh... oh well. ;)
				Thread.Sleep( 1 );

			// changes are high you can encounter a nasty exception by not doing so.
		}

		/// <summary>
		/// Joins a Universe as a ship that can be controlled from the Account (or in case of a Server-Control session any Account).
		/// </summary>
		/// <remarks>
		/// In case the ship can't be registered to the Universe because of some reason like invalid configuration a GameException will be thrown.
		/// </remarks>
		public void RegisterShip( Ship ship, String password )
		{
			if ( ship.IsActive )
				throw new GameException( GameExceptionKind.controllableAlreadyRegisteredExceptionInstance );

			Blocker blocker = new Blocker();

			Packet packet = new Packet();

			packet.PathA = 5; // controllable
			
			packet.UniverseGroup = universeGroup.ID;
			packet.Universe = id;
			packet.Session = blocker.ID;

			packet.Datas.Add( ship.Name );

			packet.Datas.Add( ship.Radius );
			packet.Datas.Add( ship.MaxEnergy );
			packet.Datas.Add( ship.EnergyCells );
			packet.Datas.Add( ship[EnergySystemKind.Engine].PumpCapacity );
			packet.Datas.Add( ship[EnergySystemKind.Scanner].PumpCapacity );
			packet.Datas.Add( ship[EnergySystemKind.Gunner].PumpCapacity );
			packet.Datas.Add( ship[EnergySystemKind.Transfer].PumpCapacity );
			packet.Datas.Add( ship[EnergySystemKind.Cloak].PumpCapacity );
			packet.Datas.Add( ship[EnergySystemKind.Shields].PumpCapacity );
			packet.Datas.Add( ship[EnergySystemKind.Builder].PumpCapacity );

			// The password is appended after the same fields as the overload without a password,
			// so it is always the last entry.
			packet.Datas.Add( password );

			connector.Send( packet );

			blocker.Block();

			ship.Activate( blocker.Packet.Ship, connector );
			connector.controllables[blocker.Packet.Ship] = ship;
			connector.PacketReceived_Controllable( null, blocker.Packet );

			while ( ship.Universe == null ) // quite a hack, unfortunatly, but... aaaa... i can't say... ahhh... oh well. ;)
				Thread.Sleep( 1 );

			// changes are high you can encounter a nasty exception by not doing so.
		}

		/// <summary>
		/// Retrieves or sets the locations of the Administrative-Ships in this Universe. While you try to get a List of AdministrativeLocations they might actually not respond in time depending on the server. Using this funtion is therefor not recommended.
		/// </summary>
		/// <remarks>
		/// If you retrieve the locations and modify a value in one of the retrieved PositionVectors the modified value will be send back to the server and applied straight away when setting the locations the next time. A GameException will be thrown if the contents aren't handable by the server (like missing admins) or an Administrator had configured a word which couldn't be handled. This will eventually lead to unreachability of the Universe.
		/// </remarks>
		public List<AdministrativeLocation> Locations
		{
			get
			{
				lock ( syncView )
				{
					Blocker finished = new Blocker();

					Packet packet = new Packet();

					packet.Session = finished.ID;

					packet.PathA = 4; // universe
					packet.PathB = 6; // locations
					packet.PathC = 3; // retriever

					packet.UniverseGroup = universeGroup.ID;
					packet.Universe = id;

					// Created before Send, so replies arriving during Block are collected here.
					locations = new List<AdministrativeLocation>();

					connector.Send( packet );

					finished.Block();

					List<AdministrativeLocation> returner = locations;
					locations = null;
					return returner;
				}
			}
			set
			{
				lock ( syncView )
				{
					Packet packet = new Packet();

					packet.PathA = 4; // universe
					packet.PathB = 6; // locations

					packet.UniverseGroup = universeGroup.ID;
					packet.Universe = id;
					// The setter is a sequence: a header with no PathC, then one sender packet
					// (PathC 1) per location, then an executing signal (PathC 2). Only the last
					// one is flushed and awaited.
					connector.SendUnflushed( packet );

					foreach ( AdministrativeLocation administrativeLocation in value )
					{
						// The location's own AdminPacket is reused and its routing fields are
						// overwritten before it is sent.
						packet = administrativeLocation.AdminPacket;

						packet.PathA = 4; // universe
						packet.PathB = 6; // locations
						packet.PathC = 1; // sender

						packet.UniverseGroup = universeGroup.ID;
						packet.Universe = id;
						connector.SendUnflushed( packet );
					}

					Blocker finished = new Blocker();

					packet = new Packet();

					packet.Session = finished.ID;

					packet.PathA = 4; // universe
					packet.PathB = 6; // locations
					packet.PathC = 2; // executing signal

					packet.UniverseGroup = universeGroup.ID;
					packet.Universe = id;

					connector.Send( packet );

					finished.Block();
				}
			}
		}

		/// <summary>
		/// Returns the name of this Universe.
		/// </summary>
		/// <returns>Name of the Universe.</returns>
		public override string ToString()
		{
			return name;
		}

		/// <summary>
		/// Every setter funnels through here. A null argument means that field is passed as null;
		/// the five Datas entries keep a fixed order.
		/// </summary>
		private void configure( String name, String description_en, String description_de, Boolean? autoJoin, Boolean? accessible )
		{
			Blocker finished = new Blocker();

			Packet packet = new Packet();

			packet.PathA = 4; // universe
			packet.PathB = 2; // configure

			packet.UniverseGroup = universeGroup.ID;
			packet.Universe = id;
			packet.Session = finished.ID;

			packet.Datas.Add( name ); // full name
			packet.Datas.Add( description_en ); // description english
			packet.Datas.Add( description_de ); // description deutsch
			packet.Datas.Add( autoJoin ); // autojoin
			packet.Datas.Add( accessible ); // accesible

			connector.Send( packet );

			finished.Block();
		}
	}
}
