// Stand-in for the NetworkComms.Net library's connections (NetworkCommsDotNet.Connections), not served on NuGet.
// One TCP socket per Connection. A frame is: packet-type length and payload length (int32, little-endian), the
// packet type (UTF-8), then the payload (serialized, then passed through the data processors). Received packets
// are handed to the handlers registered for their type on the connection's own receive thread.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace NetworkCommsDotNet.Connections
{
    public abstract class Connection : IDisposable
    {
        #region Fields
        readonly SendReceiveOptions m_options;
        readonly TcpClient m_client;
        readonly object m_sendLock = new object();
        readonly object m_handlersLock = new object();
        readonly Dictionary<string, List<(Type type, Action<PacketHeader, Connection, object> handler)>> m_packetHandlers =
            new Dictionary<string, List<(Type, Action<PacketHeader, Connection, object>)>>();
        readonly List<ConnectionEstablishShutdownDelegate> m_shutdownHandlers = new List<ConnectionEstablishShutdownDelegate>();
        NetworkStream m_stream;
        int m_closed;
        #endregion

        protected Connection(ConnectionInfo connectionInfo, SendReceiveOptions options, TcpClient client)
        {
            ConnectionInfo = connectionInfo;
            m_options = options;
            m_client = client;
        }

        public ConnectionInfo ConnectionInfo { get; }

        #region Establish / close
        /// <summary>
        /// Connects the socket (an accepted socket is already connected), then starts the receive thread.
        /// </summary>
        public void EstablishConnection()
        {
            if (ConnectionInfo.ConnectionState == ConnectionState.Established)
            {
                return;
            }

            ConnectionInfo.ConnectionState = ConnectionState.Establishing;
            try
            {
                if (!m_client.Connected)
                {
                    m_client.Connect(ConnectionInfo.RemoteHost, ConnectionInfo.RemotePort);
                }
                m_stream = m_client.GetStream();
            }
            catch
            {
                ConnectionInfo.ConnectionState = ConnectionState.Shutdown;
                throw;
            }

            ConnectionInfo.LocalEndPoint = m_client.Client.LocalEndPoint;
            ConnectionInfo.ConnectionState = ConnectionState.Established;
            new Thread(ReceiveLoop) { IsBackground = true, Name = "NetworkComms receive" }.Start();
        }

        /// <summary>
        /// Closes the socket once (bytes already sent still reach the peer), then runs the shutdown handlers.
        /// Safe to call from a packet handler.
        /// </summary>
        public void CloseConnection(bool closeDueToError, int logLocation = 0)
        {
            if (Interlocked.Exchange(ref m_closed, 1) == 1)
            {
                return;
            }

            ConnectionInfo.ConnectionState = ConnectionState.Shutdown;
            if (closeDueToError)
            {
                Trace.TraceWarning($"NetworkComms: connection closed due to error (location {logLocation}).");
            }
            try
            {
                m_client.Client.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
                // Not connected, or already reset by the peer.
            }
            m_client.Close();

            ConnectionEstablishShutdownDelegate[] handlers;
            lock (m_handlersLock)
            {
                handlers = m_shutdownHandlers.ToArray();
            }
            foreach (var handler in handlers)
            {
                handler(this);
            }
        }

        public void Dispose()
        {
            CloseConnection(false);
        }
        #endregion

        #region Handlers
        public void AppendShutdownHandler(ConnectionEstablishShutdownDelegate handlerToAppend)
        {
            lock (m_handlersLock)
            {
                m_shutdownHandlers.Add(handlerToAppend);
            }
        }

        public void RemoveShutdownHandler(ConnectionEstablishShutdownDelegate handlerToRemove)
        {
            lock (m_handlersLock)
            {
                m_shutdownHandlers.Remove(handlerToRemove);
            }
        }

        public void AppendIncomingPacketHandler<T>(string packetTypeStr, PacketHandlerCallBackDelegate<T> packetHandlerDelgatePointer)
        {
            lock (m_handlersLock)
            {
                if (!m_packetHandlers.TryGetValue(packetTypeStr, out var list))
                {
                    m_packetHandlers[packetTypeStr] = list = new List<(Type, Action<PacketHeader, Connection, object>)>();
                }
                list.Add((typeof(T), (header, connection, obj) => packetHandlerDelgatePointer(header, connection, (T)obj)));
            }
        }

        /// <summary>Removes every packet handler of this connection.</summary>
        public void RemoveIncomingPacketHandler()
        {
            lock (m_handlersLock)
            {
                m_packetHandlers.Clear();
            }
        }
        #endregion

        #region Send / receive
        public void SendObject<T>(string sendingPacketType, T objectToSend)
        {
            if (ConnectionInfo.ConnectionState != ConnectionState.Established)
            {
                throw new InvalidOperationException("The connection is not established.");
            }

            byte[] payload = m_options.DataSerializer.Serialize(objectToSend);
            foreach (var processor in m_options.DataProcessors)
            {
                payload = processor.Forward(payload);
            }
            byte[] type = Encoding.UTF8.GetBytes(sendingPacketType);
            // This frame layout (two lengths, the type string, then the payload) belongs to this
            // stub only, unlike NetworkComms.Net, which sends its own serialized packet header, so
            // the stub can exchange packets only with another copy of itself.
            var frame = new byte[8 + type.Length + payload.Length];
            BinaryPrimitives.WriteInt32LittleEndian(frame.AsSpan(0), type.Length);
            BinaryPrimitives.WriteInt32LittleEndian(frame.AsSpan(4), payload.Length);
            type.CopyTo(frame, 8);
            payload.CopyTo(frame, 8 + type.Length);
            lock (m_sendLock)
            {
                m_stream.Write(frame, 0, frame.Length);
            }
        }

        void ReceiveLoop()
        {
            bool error = false;
            try
            {
                var lengths = new byte[8];
                while (true)
                {
                    m_stream.ReadExactly(lengths);
                    int typeLength = BinaryPrimitives.ReadInt32LittleEndian(lengths);
                    int payloadLength = BinaryPrimitives.ReadInt32LittleEndian(lengths.AsSpan(4));
                    var frame = new byte[typeLength + payloadLength];
                    m_stream.ReadExactly(frame);

                    byte[] payload = frame[typeLength..];
                    for (int i = m_options.DataProcessors.Count - 1; i >= 0; i--)
                    {
                        payload = m_options.DataProcessors[i].Reverse(payload);
                    }
                    Dispatch(new PacketHeader(Encoding.UTF8.GetString(frame, 0, typeLength)), payload);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is EndOfStreamException)
            {
                // Closed by either side.
            }
            catch (Exception ex)
            {
                error = true;
                Trace.TraceError($"NetworkComms: {ex.Message}");
            }
            finally
            {
                CloseConnection(error);
            }
        }

        void Dispatch(PacketHeader header, byte[] payload)
        {
            (Type type, Action<PacketHeader, Connection, object> handler)[] handlers;
            lock (m_handlersLock)
            {
                handlers = m_packetHandlers.TryGetValue(header.PacketType, out var list) ? list.ToArray() : null;
            }
            if (handlers == null || handlers.Length == 0)
            {
                if (NetworkComms.IgnoreUnknownPacketTypes)
                {
                    return;
                }
                throw new InvalidDataException($"No handler for packet type '{header.PacketType}'.");
            }

            foreach (var (type, handler) in handlers)
            {
                try
                {
                    handler(header, this, m_options.DataSerializer.Deserialize(payload, type));
                }
                catch (Exception ex)
                {
                    // A failing handler is logged; the connection stays up.
                    Trace.TraceError($"NetworkComms: handler for '{header.PacketType}' failed: {ex.Message}");
                }
            }
        }
        #endregion
    }
}

namespace NetworkCommsDotNet.Connections.TCP
{
    public sealed class TCPConnection : Connection
    {
        TCPConnection(ConnectionInfo connectionInfo, SendReceiveOptions options, TcpClient client)
            : base(connectionInfo, options, client)
        {
        }

        /// <summary>A new connection to the given end point; connected now only if establishIfRequired.</summary>
        public static TCPConnection GetConnection(ConnectionInfo connectionInfo, SendReceiveOptions defaultSendReceiveOptions,
            bool establishIfRequired = true)
        {
            // Each call here makes a new TcpClient and connection, unlike NetworkComms.Net, whose
            // GetConnection returns an existing connection to the same end point when there is
            // one.
            var connection = new TCPConnection(connectionInfo, defaultSendReceiveOptions, new TcpClient());
            if (establishIfRequired)
            {
                connection.EstablishConnection();
            }
            return connection;
        }

        /// <summary>
        /// Wraps a socket accepted by a listener (the stand-in messages server); append handlers, then
        /// EstablishConnection starts receiving.
        /// </summary>
        public static TCPConnection GetConnection(TcpClient acceptedClient, SendReceiveOptions options)
        {
            var remote = (IPEndPoint)acceptedClient.Client.RemoteEndPoint;
            return new TCPConnection(new ConnectionInfo(remote.Address.ToString(), remote.Port), options, acceptedClient);
        }
    }
}
