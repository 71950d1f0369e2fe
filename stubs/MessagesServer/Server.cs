// MessagesServer.Server: a stand-in for the messages service (not available here), for the messages client's
// tests and example. Speaks the NetworkCommsDotNet stand-in's framing (QuickLZ + Protobuf) on 127.0.0.1, accepts
// only KnownKey or KnownToken, sends the message types, and keeps messages in memory; a sent message shows in
// the unread lists and is announced to every signed-in client that may see it.
using NetworkCommsDotNet;
using NetworkCommsDotNet.Connections;
using NetworkCommsDotNet.Connections.TCP;
using NetworkCommsDotNet.DPSBase;
using NetworkCommsDotNet.Tools;
using QUATALOR.Services.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace MessagesServer
{
    public class Server
    {
        public const string KnownKey = "stand-in-key";
        public const string KnownToken = "stand-in-token";
        public const int ErrorUnauthorized = 401;
        public const int ErrorNotFound = 404;
        public const int ErrorUnknownType = 400;

        public static readonly MessageType[] Types = { new MessageType { Id = 1 }, new MessageType { Id = 2 } };

        class Stored
        {
            public MessageInfo Info;
            public string Body;
            public Connection Sender;
            public HashSet<Connection> ReadBy = new HashSet<Connection>();
        }

        #region Fields
        readonly SendReceiveOptions m_options = new SendReceiveOptions(DPSManager.GetDataSerializer<ProtobufSerializer>(),
            new List<DataProcessor> { DPSManager.GetDataProcessor<QuickLZ>() }, new Dictionary<string, string>());
        readonly object m_lock = new object();
        readonly List<Stored> m_messages = new List<Stored>();
        // Open connections; the value is the signed-in client's accounts, null until it signs in.
        readonly Dictionary<Connection, string[]> m_sessions = new Dictionary<Connection, string[]>();
        TcpListener m_listener;
        int m_lastId;
        #endregion

        #region Start / stop
        /// <summary>Listens on 127.0.0.1:port (0 picks a free port) and returns the bound port.</summary>
        public int Start(int port)
        {
            m_listener = new TcpListener(IPAddress.Loopback, port);
            m_listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "MessagesServer accept" }.Start();
            return ((IPEndPoint)m_listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            m_listener.Stop();
            Connection[] open;
            lock (m_lock)
            {
                open = m_sessions.Keys.ToArray();
            }
            foreach (var connection in open)
            {
                connection.CloseConnection(false);
            }
        }

        void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    var connection = TCPConnection.GetConnection(m_listener.AcceptTcpClient(), m_options);
                    lock (m_lock)
                    {
                        m_sessions[connection] = null;
                    }
                    connection.AppendShutdownHandler(c => { lock (m_lock) { m_sessions.Remove(c); } });
                    connection.AppendIncomingPacketHandler<req_auth_msg>(req_auth_msg.MsgType, (h, c, m) => Auth(c, m));
                    connection.EstablishConnection();
                }
            }
            catch (SocketException)
            {
                // Listener stopped.
            }
        }
        #endregion

        #region Requests
        void Auth(Connection c, req_auth_msg m)
        {
            bool ok = m.ClientKey == KnownKey || m.JWT == KnownToken;
            c.SendObject(rsp_auth_msg.MsgType, new rsp_auth_msg
            {
                Result = ok,
                ErrorCode = ok ? 0 : ErrorUnauthorized,
                ErrorMessage = ok ? null : "Unknown client key or token."
            });
            if (!ok)
            {
                c.CloseConnection(false);
                return;
            }

            lock (m_lock)
            {
                m_sessions[c] = m.Accounts ?? new string[0];
            }
            // Requests are only handled once signed in.
            c.AppendIncomingPacketHandler<req_disconnect_msg>(req_disconnect_msg.MsgType, (h, conn, r) => conn.CloseConnection(false));
            c.AppendIncomingPacketHandler<req_unreadmsg_msg>(req_unreadmsg_msg.MsgType, (h, conn, r) => Unread(conn, r));
            c.AppendIncomingPacketHandler<req_msgbody_msg>(req_msgbody_msg.MsgType, (h, conn, r) => Body(conn, r));
            c.AppendIncomingPacketHandler<req_addmessage_msg>(req_addmessage_msg.MsgType, (h, conn, r) => Add(conn, r));
            c.AppendIncomingPacketHandler<req_addrespmsg_msg>(req_addrespmsg_msg.MsgType, (h, conn, r) => AddResponse(conn, r));
            c.AppendIncomingPacketHandler<req_editmsg_msg>(req_editmsg_msg.MsgType, (h, conn, r) => Edit(conn, r));
            c.AppendIncomingPacketHandler<req_delmsg_msg>(req_delmsg_msg.MsgType, (h, conn, r) => Delete(conn, r));
            c.SendObject(rsp_msgtypes_msg.MsgType, new rsp_msgtypes_msg { MessageTypes = Types });
        }

        void Unread(Connection c, req_unreadmsg_msg r)
        {
            MessageInfo[] list;
            lock (m_lock)
            {
                list = m_messages.Where(s => s.Info.Id >= r.StartMessageId && !s.Info.IsDeleted && !s.ReadBy.Contains(c) && Visible(s, c))
                    .Select(s => View(s, c)).ToArray();
            }
            c.SendObject(rsp_unreadmsg_msg.MsgType, new rsp_unreadmsg_msg { Id = r.Id, Messages = list });
        }

        void Body(Connection c, req_msgbody_msg r)
        {
            Stored s;
            lock (m_lock)
            {
                s = Find(r.MessageId, c);
                s?.ReadBy.Add(c);
            }
            if (s == null)
            {
                Error(c, r.Id, ErrorNotFound, "No such message.");
                return;
            }
            c.SendObject(rsp_msgbody_msg.MsgType, new rsp_msgbody_msg { Id = r.Id, MessageBody = s.Body, MsgId = r.MessageId });
        }

        void Add(Connection c, req_addmessage_msg r)
        {
            var s = Store(c, r.Id, r.Title, r.Body, r.MsgTypeId, r.ForAll, r.Receivers, r.SenderAccount);
            if (s != null)
            {
                c.SendObject(rsp_addmessage_msg.MsgType, new rsp_addmessage_msg { Id = r.Id, MessageId = s.Info.Id });
                AnnounceNew(s);
            }
        }

        /// <summary>A reply goes to the sender of the original message.</summary>
        void AddResponse(Connection c, req_addrespmsg_msg r)
        {
            Stored orig;
            lock (m_lock)
            {
                orig = Find(r.OrigMessageId, c);
            }
            if (orig == null)
            {
                Error(c, r.Id, ErrorNotFound, "No such message to reply to.");
                return;
            }
            var s = Store(c, r.Id, r.Title, r.Body, r.MsgTypeId, false, new[] { orig.Info.SenderName }, r.SenderAccount);
            if (s != null)
            {
                c.SendObject(rsp_addrespmsg_msg.MsgType, new rsp_addrespmsg_msg { Id = r.Id, MessageId = s.Info.Id });
                AnnounceNew(s);
            }
        }

        /// <summary>Keeps a new message and returns it; null (after an error reply) for an unknown type.</summary>
        Stored Store(Connection c, int id, string title, string body, int typeId, bool forAll, string[] receivers, string sender)
        {
            if (!Types.Any(t => t.Id == typeId))
            {
                Error(c, id, ErrorUnknownType, "Unknown message type.");
                return null;
            }

            var s = new Stored
            {
                Info = new MessageInfo
                {
                    Title = title,
                    CreateDt = DateTime.UtcNow,
                    ForAll = forAll,
                    IsBodyExist = body.Length > 0,
                    SenderName = sender,
                    Receivers = receivers,
                    MsgTypeId = typeId
                },
                Body = body,
                Sender = c
            };
            lock (m_lock)
            {
                s.Info.Id = ++m_lastId;
                m_messages.Add(s);
            }
            return s;
        }

        void AnnounceNew(Stored s)
        {
            Broadcast(s, conn => new rsp_newmessage_msg { Message = View(s, conn) }, rsp_newmessage_msg.MsgType);
        }

        void Edit(Connection c, req_editmsg_msg r)
        {
            Stored s;
            lock (m_lock)
            {
                s = Find(r.MessageId, c);
            }
            if (s == null || !Types.Any(t => t.Id == r.MsgTypeId))
            {
                Error(c, r.Id, s == null ? ErrorNotFound : ErrorUnknownType, s == null ? "No such message." : "Unknown message type.");
                return;
            }
            lock (m_lock)
            {
                s.Info.Title = r.Title;
                s.Info.MsgTypeId = r.MsgTypeId;
                s.Info.IsBodyExist = r.Body.Length > 0;
                s.Info.IsEdited = true;
                s.Body = r.Body;
            }
            c.SendObject(rsp_done_msg.MsgType, new rsp_done_msg { Id = r.Id });
            Broadcast(s, conn => new rsp_editedmsg_msg
            {
                MessageId = s.Info.Id,
                Title = s.Info.Title,
                MsgTypeId = s.Info.MsgTypeId,
                IsBodyExist = s.Info.IsBodyExist
            }, rsp_editedmsg_msg.MsgType);
        }

        void Delete(Connection c, req_delmsg_msg r)
        {
            Stored s;
            lock (m_lock)
            {
                s = Find(r.MessageId, c);
                if (s != null)
                {
                    s.Info.IsDeleted = true;
                }
            }
            if (s == null)
            {
                Error(c, r.Id, ErrorNotFound, "No such message.");
                return;
            }
            c.SendObject(rsp_done_msg.MsgType, new rsp_done_msg { Id = r.Id });
            Broadcast(s, conn => new rsp_deletedmsg_msg { MessageId = s.Info.Id }, rsp_deletedmsg_msg.MsgType);
        }
        #endregion

        #region Helpers
        /// <summary>Call under m_lock: a message that is not deleted and that this client may see.</summary>
        Stored Find(int messageId, Connection c)
        {
            return m_messages.FirstOrDefault(s => s.Info.Id == messageId && !s.Info.IsDeleted && Visible(s, c));
        }

        /// <summary>Call under m_lock: for all, own, or addressed to one of the client's accounts.</summary>
        bool Visible(Stored s, Connection c)
        {
            return s.Info.ForAll || s.Sender == c ||
                (m_sessions.TryGetValue(c, out var accounts) && accounts != null && (s.Info.Receivers ?? new string[0]).Intersect(accounts).Any());
        }

        MessageInfo View(Stored s, Connection c)
        {
            var i = s.Info;
            return new MessageInfo
            {
                Id = i.Id, Title = i.Title, CreateDt = i.CreateDt, IsDeleted = i.IsDeleted, IsEdited = i.IsEdited,
                WasRead = s.ReadBy.Contains(c), ForAll = i.ForAll, IsOwn = s.Sender == c, IsBodyExist = i.IsBodyExist,
                IsReceived = true, SenderName = i.SenderName, Receivers = i.Receivers, MsgTypeId = i.MsgTypeId
            };
        }

        void Error(Connection c, int id, int code, string text)
        {
            c.SendObject(rsp_error_msg.MsgType, new rsp_error_msg { Id = id, ErrorCode = code, ErrorMessage = text });
        }

        /// <summary>Sends a notification to every signed-in client that may see the message.</summary>
        void Broadcast<T>(Stored s, Func<Connection, T> make, string packetType)
        {
            var notes = new List<(Connection, T)>();
            lock (m_lock)
            {
                foreach (var (conn, accounts) in m_sessions)
                {
                    if (accounts != null && Visible(s, conn))
                    {
                        notes.Add((conn, make(conn)));
                    }
                }
            }
            foreach (var (conn, note) in notes)
            {
                try
                {
                    conn.SendObject(packetType, note);
                }
                catch (Exception)
                {
                    // That client has gone; its shutdown handler drops the session.
                }
            }
        }
        #endregion
    }
}
