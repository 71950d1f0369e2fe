// Stand-in for the NetworkComms.Net library (NetworkCommsDotNet), which is not served on NuGet.
// Only the members the messages client calls, written from its use: settings, connection info and state,
// packet header, send/receive options and the handler delegates.
using System.Collections.Generic;
using System.Net;
using NetworkCommsDotNet.Connections;
using NetworkCommsDotNet.DPSBase;

namespace NetworkCommsDotNet
{
    public static class NetworkComms
    {
        /// <summary>
        /// Process-wide: when true a packet with no handler is dropped; when false it closes its connection.
        /// </summary>
        public static bool IgnoreUnknownPacketTypes { get; set; }
    }

    public enum ConnectionState
    {
        Undefined,
        Establishing,
        Established,
        Shutdown
    }

    public delegate void PacketHandlerCallBackDelegate<T>(PacketHeader packetHeader, Connection connection, T incomingObject);

    public delegate void ConnectionEstablishShutdownDelegate(Connection connection);

    public class PacketHeader
    {
        public PacketHeader(string packetType)
        {
            PacketType = packetType;
        }

        public string PacketType { get; }
    }

    public class ConnectionInfo
    {
        public ConnectionInfo(string remoteIPAddress, int remotePort)
        {
            RemoteHost = remoteIPAddress;
            RemotePort = remotePort;
        }

        internal string RemoteHost { get; }

        internal int RemotePort { get; }

        public ConnectionState ConnectionState { get; internal set; }

        /// <summary>The local end of the socket (an IPEndPoint), known once the connection is established.</summary>
        public EndPoint LocalEndPoint { get; internal set; }
    }

    public class SendReceiveOptions
    {
        public SendReceiveOptions(DataSerializer dataSerializer, List<DataProcessor> dataProcessors, Dictionary<string, string> options)
        {
            DataSerializer = dataSerializer;
            DataProcessors = dataProcessors;
        }

        public DataSerializer DataSerializer { get; }

        /// <summary>Applied in order when sending, in reverse order when receiving.</summary>
        public List<DataProcessor> DataProcessors { get; }
    }
}
