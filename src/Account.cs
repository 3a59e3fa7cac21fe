/*
 * Mirrors one player account on the client and sends account requests to the server. The
 * constructor fills the fields, and the Update overloads refresh them. Chat, Avatar, Achievements
 * and the Team setter each build a Packet, set its Session to the ID of a new Blocker, hand it to
 * Send, and wait in Block until the reply is available on finished.Packet. The controllables array
 * holds the account's controllables by byte slot. Deactivate empties it, after which IsAlive is
 * false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace Mirorio
{
	public class Account : IEnumerable<ControllableInfo>
	{
		private Connector connector;
		private String name;
		private readonly UInt16 id;
		internal UniverseGroup universeGroup;
		private Locale locale;
		/// <summary>
		/// Null while the server reports no ping; see Update(Int64).
		/// </summary>
		private TimeSpan? ping = null;
		private TimeSpan online;
		private Boolean gameAdmin;
		private Boolean webAdmin;
		private Boolean message;
		private Boolean forum;
		private Boolean game;
		private Boolean web;
		private Int64 kills;
		private Int64 deaths;
		private Platform platform;
		internal Team team;
		private Boolean isAlive = true;
		/// <summary>
		/// One slot per byte value from 0 to 255. Shot looks up an originator here by a byte index,
		/// and empty slots stay null.
		/// </summary>
		internal ControllableInfo[] controllables = new ControllableInfo[256];

		internal Account( Connector connector,
						  UInt16 id,
						  String name,
						  Locale locale,
						  TimeSpan online,
						  Boolean gameAdmin,
						  Boolean webAdmin,
						  Boolean message,
						  Boolean forum,
						  Boolean game,
						  Boolean web,
						  Int64 kills,
						  Int64 deaths,
						  Team team,
						  Platform platform )
		{
			this.connector = connector;
			this.id = id;
			this.name = name;
			this.locale = locale;
			this.online = online;
			this.gameAdmin = gameAdmin;
			this.webAdmin = webAdmin;
			this.message = message;
			this.forum = forum;
			this.game = game;
			this.web = web;
			this.kills = kills;
			this.deaths = deaths;
			this.team = team;
			this.platform = platform;
		}

		internal void Update( Int64 pingTicks )
		{
			// -1 marks an unknown ping. Any other value is read as TimeSpan ticks of 100 ns, so
			// 500000 gives 50 ms.
			if ( pingTicks == -1 )
				ping = null;
			else ping = new TimeSpan( pingTicks );
		}

		internal void Update( Int64 kills, Int64 deaths )
		{
			this.kills = kills;
			this.deaths = deaths;
		}

		internal void Update( Locale locale,
						  TimeSpan online,
						  Boolean gameAdmin,
						  Boolean webAdmin,
						  Boolean message,
						  Boolean forum,
						  Boolean game,
						  Boolean web,
						  Int64 kills,
						  Int64 deaths,
						  Team team )
		{
			this.locale = locale;
			this.online = online;
			this.gameAdmin = gameAdmin;
			this.webAdmin = webAdmin;
			this.message = message;
			this.forum = forum;
			this.game = game;
			this.web = web;
			this.kills = kills;
			this.deaths = deaths;
			this.team = team;
		}

		/// <summary>
		/// Marks the account as no longer alive and nulls every controllable slot, so the array
		/// keeps no references to them.
		/// </summary>
		internal void Deactivate()
		{
			isAlive = false;

			for ( int i = 0; i < controllables.Length; ++i )
				controllables[i] = null; // or we will get memory leaks.
		}

		/// <summary>
		/// Sends a chat message.
		/// </summary>
		/// <remarks>
		/// This chat-message will be send to every participant of the UniverseGroup the Account is registered to. The message also has to be quite less than hundreds of characters, because you can send a new message once per second per participant only.
		/// </remarks>
		/// <param name="text">The actual chat message. The message is allowed to be up to 255 UTF-8 bytes long.</param>
		public void Chat( String text )
		{
			// Block returns only once the reply for this session ID has arrived, so Chat does not
			// return before then.
			Blocker finished = new Blocker();

			Packet packet = new Packet();
			packet.PathA = 2; // account
			packet.PathB = 6; // chat

			packet.Session = finished.ID;

			// A null text is sent as an empty string.
			packet.Datas.Add( text == null ? "" : text );

			Send( packet );

			finished.Block();
		}

		/// <summary>
		/// Sends a binary encoded private message. These private messages are intended for communication of players and with Administrators via scripting. Read the Help of the server-tool to learn more.
		/// </summary>
		/// <param name="data">The binary message to send.</param>
		public void Chat( Byte[] data )
		{
			Blocker finished = new Blocker();

			Packet packet = new Packet();
			packet.PathA = 2; // account
			packet.PathB = 7; // binary message

			packet.Session = finished.ID;

			// The data is added exactly as given, null included.
			packet.Datas.Add( data );

			Send( packet );

			finished.Block();
		}

		public Bitmap Avatar
		{
			get
			{
				Blocker finished = new Blocker();

				Packet packet = new Packet();
				packet.PathA = 2; // account
				packet.PathB = 4; // avatar / retrieve

				packet.Session = finished.ID;

				Send( packet );

				finished.Block();

				// The first reply datum is the compressed image, or null when the account has
				// none.
				Byte[] compressedAvatar = (Byte[])finished.Packet.Datas[0];

				if ( compressedAvatar == null )
					return null;

				// The Bitmap is copied into a new one so the returned image does not depend on the
				// stream that the using blocks close.
				using ( MemoryStream imageDataStream = new MemoryStream( compressedAvatar ) )
				using ( Bitmap bmpReader = new Bitmap( imageDataStream ) )
					return new Bitmap( bmpReader );
			}
			set
			{
				// A null value skips the size check. Otherwise both width and height must be from
				// 200 to 500 pixels, so 300x600 throws.
				if ( value != null )
					if ( value.Width > 500 || value.Height > 500 || value.Width < 200 || value.Height < 200 )
						throw new GameException( GameExceptionKind.avatarSizeExceptionInstance );

				Blocker finished = new Blocker();

				Packet packet = new Packet();
				packet.PathA = 2; // account
				packet.PathB = 5; // avatar / upload

				// Null is sent as the upload datum in place of image bytes.
				if ( value == null )
					packet.Datas.Add( null );
				else
				{
					ImageCodecInfo encoder = null;

					// give the encoder a try.
					foreach ( ImageCodecInfo info in ImageCodecInfo.GetImageEncoders() )
						if ( info.MimeType == "image/jpeg" )
							encoder = info;

					// If several encoders report the JPEG MIME type, the last one found is used.
					// If none is found, an exception is thrown.
					if ( encoder == null )
						throw new GameException( GameExceptionKind.avatarEncoderNotFoundExceptionInstance );

					// find the best image quality while limiting to 80 KiByte.
					Byte[] imageBytes = null;

					// Tries quality 100 down to 3 and keeps the first encoding under 81920 bytes.
					// For example, if 100 gives 95000 bytes and 99 gives 79000, the quality-99
					// bytes are sent.
					for ( int quality = 100; quality > 2; quality-- )
					{
						using ( MemoryStream memoryStream = new MemoryStream() )
						{
							EncoderParameters encoderParameters = new EncoderParameters( 1 );
							encoderParameters.Param[0] = new EncoderParameter( System.Drawing.Imaging.Encoder.Quality, (Int64)quality );
							value.Save( memoryStream, encoder, encoderParameters );

							memoryStream.Flush();

							imageBytes = memoryStream.ToArray();

							if ( imageBytes.Length < 80 * 1024 )
								break;

							// Reset so that a loop ending without a small enough result leaves
							// null and reaches the exception below.
							imageBytes = null;
						}
					}

					if ( imageBytes == null )
						throw new GameException( GameExceptionKind.avatarCompressionExceptionInstance );

					packet.Datas.Add( imageBytes );
				}

				packet.Session = finished.ID;

				Send( packet );

				finished.Block();
			}
		}

		public override string ToString()
		{
			return name;
		}

		public List<Achievement> Achievements
		{
			get
			{
				Blocker finished = new Blocker();

				Packet packet = new Packet();
				packet.PathA = 2; // account
				packet.PathB = 8; // achievement

				packet.Session = finished.ID;

				Send( packet );

				finished.Block();

				List<Achievement> achievements = new List<Achievement>();

				Byte[] all = (Byte[])finished.Packet.Datas[0];

				// The reply is a flat byte array read three bytes at a time as kind, group and
				// level, so six bytes yield two achievements.
				for ( int i = 0; i < all.Length; i += 3 )
					achievements.Add( new Achievement( all[i], all[i + 1], all[i + 2] ) );

				return achievements;
			}
		}

		/// <summary>
		/// An online-player is always alive. Otherwise this instance must not be used anymore.
		/// </summary>
		public Boolean IsAlive
		{
			get
			{
				return isAlive;
			}
		}

		public String Name
		{
			get
			{
				return name;
			}
		}

		public Platform Platform
		{
			get
			{
				return platform;
			}
		}

		public Team Team
		{
			get
			{
				return team;
			}
			// The setter only sends the request. The local team field stays unchanged until Update
			// supplies the new value.
			set
			{
				Blocker finished = new Blocker();

				Packet packet = new Packet();
				packet.PathA = 2; // account
				packet.PathB = 3; // set team

				packet.Session = finished.ID;

				// The team is sent as its byte value, for example Red as 2.
				packet.Datas.Add( (Byte)value );

				Send( packet );

				finished.Block();
			}
		}

		public TimeSpan? Ping
		{
			get
			{
				return ping;
			}
		}

		public UniverseGroup UniverseGroup
		{
			get
			{
				return universeGroup;
			}
		}

		public Locale Locale
		{
			get
			{
				return locale;
			}
		}

		public TimeSpan Online
		{
			get
			{
				return online;
			}
		}

		public Boolean GameAdmin
		{
			get
			{
				return gameAdmin;
			}
		}

		public Boolean WebAdmin
		{
			get
			{
				return webAdmin;
			}
		}

		public Boolean Message
		{
			get
			{
				return message;
			}
		}

		public Boolean Forum
		{
			get
			{
				return forum;
			}
		}

		public Boolean Game
		{
			get
			{
				return game;
			}
		}

		public Boolean Web
		{
			get
			{
				return web;
			}
		}

		public Int64 Kills
		{
			get
			{
				return kills;
			}
		}

		public Int64 Deaths
		{
			get
			{
				return deaths;
			}
		}

		public ControllableInfo this[String name]
		{
			get
			{
				// Scans linearly, skips empty slots, and returns the first controllable whose name
				// matches.
				foreach ( ControllableInfo controllable in controllables )
					if ( controllable != null && controllable.Name == name )
						return controllable;

				// When nothing matches, an exception is thrown rather than null returned.
				throw new GameException( GameExceptionKind.controllableNotFoundExceptionInstance );
			}
		}

		private void Send( Packet packet )
		{
			// PathA is forced to 2 here, so every packet sent through this method goes to the
			// account path whatever the caller set.
			packet.PathA = 2;

			// The account id is carried in the packet's UniverseGroup field.
			packet.UniverseGroup = id;
			connector.Send( packet );
		}

		/// <summary>
		/// Both enumerators walk the controllables array through GenericEnumerator.
		/// </summary>
		public IEnumerator<ControllableInfo> GetEnumerator()
		{
			return new GenericEnumerator<ControllableInfo>( controllables );
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new GenericEnumerator<ControllableInfo>( controllables );
		}
	}
}
