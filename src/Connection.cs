using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace Mirorio
{
    /// <summary>
    /// The TCP connection to a Mirorio server. Outgoing packets are collected in a buffer until Flush, incoming packets are read
    /// by a receive thread and handed on through PacketReceived.
    /// </summary>
    internal class Connection
    {
        #region properties
        /// <summary>
        /// The signature of the handlers of received packets.
        /// </summary>
        /// <param name="connection">The connection which received the packet.</param>
        /// <param name="packet">The packet received.</param>
        internal delegate void PacketDelegate(Connection connection, Packet packet);

        /// <summary>
        /// Raised on the receive thread for every packet, in the order in which they arrive.
        /// </summary>
        internal event PacketDelegate PacketReceived;

        /// <summary>
        /// The socket to the server.
        /// </summary>
        private TcpClient client;

        /// <summary>
        /// The packets sent but not yet flushed.
        /// </summary>
        private MemoryStream outgoing = new MemoryStream();

        /// <summary>
        /// Guards the outgoing buffer, since the receive thread answers pings while the user sends.
        /// </summary>
        private object syncOutgoing = new object();
        #endregion

        #region constructors
        /// <summary>
        /// Connects to the server and starts reading from it. The environment setting MIRORIO_SERVER (host:port) takes the place
        /// of the given address.
        /// </summary>
        /// <param name="host">The server's host name.</param>
        /// <param name="port">The server's port.</param>
        internal Connection(string host, int port)
        {
            string server = Environment.GetEnvironmentVariable("MIRORIO_SERVER");

            if (!string.IsNullOrEmpty(server))
            {
                int colon = server.LastIndexOf(':');

                host = server.Substring(0, colon);
                port = int.Parse(server.Substring(colon + 1));
            }

            client = new TcpClient(host, port);
            client.NoDelay = true;

            Thread receiver = new Thread(Receive);

            receiver.IsBackground = true;
            receiver.Start();
        }
        #endregion

        #region methods
        /// <summary>
        /// Reads packets back to back until the connection ends.
        /// </summary>
        private void Receive()
        {
            try
            {
                BinaryReader reader = new BinaryReader(client.GetStream());

                while (true)
                {
                    Packet packet = new Packet(reader);

                    if (PacketReceived != null)
                        PacketReceived(this, packet);
                }
            }
            catch (Exception)
            {
                // The connection was closed or broke: no more packets come.
            }
        }

        /// <summary>
        /// Puts the packet into the outgoing buffer.
        /// </summary>
        /// <param name="packet">The packet to be sent.</param>
        internal void Send(Packet packet)
        {
            lock (syncOutgoing)
                packet.Encode(new BinaryWriter(outgoing));
        }

        /// <summary>
        /// Writes the outgoing buffer to the server.
        /// </summary>
        internal void Flush()
        {
            lock (syncOutgoing)
            {
                client.GetStream().Write(outgoing.GetBuffer(), 0, (int)outgoing.Length);
                outgoing.SetLength(0);
            }
        }

        /// <summary>
        /// Closes the connection; the receive thread ends with it.
        /// </summary>
        internal void Close()
        {
            client.Close();
        }
        #endregion
    }
}
