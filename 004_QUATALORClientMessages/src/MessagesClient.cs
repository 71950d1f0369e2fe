/*
 * Runs a client for a messages service over one NetworkComms TCP connection, with protobuf
 * serialization and QuickLZ compression. Connect opens the connection, attaches packet handlers,
 * sends an authentication request and then blocks up to five seconds for the server's list of
 * message types. The Request methods send typed requests stamped with a caller-chosen id and
 * return at once. Replies arrive asynchronously and are raised as events that carry that id back,
 * so callers can pair them with their requests. Handlers share state with the request methods:
 * m_verified is set by the auth reply, and m_messageTypes by the types reply. ConnectionClosed
 * clears those flags.
 */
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

namespace QUATALOR.Client.Messages;

public class MessagesClient : IDisposable
{
    /// <summary>
    /// Processors applied to every packet; only QuickLZ compression is registered.
    /// </summary>
    List<DataProcessor> m_processors;
    DataSerializer m_serializer;
    SendReceiveOptions m_options;
    Connection? m_connection;
    /// <summary>
    /// Serializes the two Connect overloads so two connections cannot be opened at once.
    /// </summary>
    object m_syncConnect = new object();
    string ip_addr;
    int port;
    /// <summary>
    /// Set from the server's auth reply; request methods refuse to send until it is true.
    /// </summary>
    bool m_verified = false;
    bool m_msgTypesReceived = false;
    /// <summary>
    /// Signalled by the message-types handler to wake a Connect call blocked in WaitOne.
    /// </summary>
    ManualResetEvent m_msgTypesEv = new ManualResetEvent(false);
    /// <summary>
    /// Used to resolve type ids in received messages; it stays null until the types packet arrives.
    /// </summary>
    MessageType[]? m_messageTypes;

    /// <summary>
    /// Event signatures; an int id parameter echoes the id passed to the matching Request method.
    /// </summary>
    public delegate void ConnectedDelegate(bool result, int error_code, string? error_message);
    public delegate void DisconnectedDelegate();
    public delegate void OkMsgDelegate(int id);
    public delegate void BeginMsgDelegate(int id, int msg_count);
    public delegate void EndMsgDelegate(int id);
    public delegate void ErrorMsgDelegate(int id, int error_code, string? error_message);
    public delegate void UnreadMessagesMsgDelegate(int id, Message[] messages);
    public delegate void MessageBodyMsgDelegate(int id, string message_body, int msg_id);
    public delegate void MessageTypesMsgDelegate(MessageType[] types);
    public delegate void RMClientsMsgDelegate(string[] rm_clients);
    public delegate void SentMessageIdDelegate(int id, int messageId);
    public delegate void NewMessagesMsgDelegate(Message message);
    public delegate void ActionDoneDelegate(int id);
    public delegate void MessageEditedDelegate(int messageId, string title, MessageType type, bool isBodyExist);
    public delegate void MessageDeletedDelegate(int messageId);


    /// <summary>
    /// Sent as DllVer in every auth request.
    /// </summary>
    const int SvcClientVer = 2;
    const ClientAuthSvc AuthSvc = ClientAuthSvc.Messages;

    /// <summary>
    /// The send/receive options are built once here and reused for every connection that Connect
    /// opens.
    /// </summary>
    public MessagesClient(string ip, int port)
    {
        m_processors = new List<DataProcessor>();
        m_processors.Add(DPSManager.GetDataProcessor<QuickLZ>());

        m_serializer = DPSManager.GetDataSerializer<ProtobufSerializer>();
        m_options = new SendReceiveOptions(m_serializer, m_processors,
            new Dictionary<string, string>());

        ip_addr = ip;
        this.port = port;
        // This is a static NetworkComms setting, so it applies to every connection in the process,
        // not just this client's.
        NetworkComms.IgnoreUnknownPacketTypes = true;
    }

    /// <summary>
    /// Returns false if a connection is already up or being established, or if no message-types
    /// packet arrives within 5000 ms. It returns true once types arrive, whether or not
    /// authentication succeeded; that outcome is reported through OnConnected. Connection or send
    /// failures close the connection and rethrow.
    /// </summary>
    public bool Connect(string key, string? version, EndpointClientType client_type, string[]? accounts = null)
    {
        lock (m_syncConnect)
        {
            if ((m_connection?.ConnectionInfo.ConnectionState == ConnectionState.Established) ||
                (m_connection?.ConnectionInfo.ConnectionState == ConnectionState.Establishing))
            {
                return false;
            }

            m_verified = false;

            if (accounts is not null)
            {
                // Cleans the account list: for example [" a ", "", "a", "b"] loses "" to Where, "
                // a " becomes "a" through Trim, and Distinct then yields ["a", "b"].
                accounts = accounts.Where(acc => !String.IsNullOrWhiteSpace(acc))
                    .Select(acc => acc.Trim()).Distinct().ToArray();
            }
            else
            {
                accounts = new string[0];
            }

            // Handlers are attached before EstablishConnection, so replies that arrive right after
            // the connection opens already have a receiver.
            var connection = TCPConnection.GetConnection(new ConnectionInfo(ip_addr, port), m_options, false);
            AddListeners(connection);
            try
            {
                connection.EstablishConnection();
                m_connection = connection;

                // The auth request always uses id 0 and reports the local address the socket bound
                // to.
                m_connection.SendObject(req_auth_msg.MsgType,
                    new req_auth_msg()
                    {
                        Id = 0,
                        ClientKey = key,
                        Version = version,
                        DllVer = SvcClientVer,
                        Accounts = accounts,
                        LocalIP = ((IPEndPoint)connection.ConnectionInfo.LocalEndPoint).Address.ToString(),
                        AuthSvc = (byte)AuthSvc,
                        ClientType = (byte)client_type
                    });

                // Set as soon as the auth request is sent, before any reply; readiness for
                // requests also depends on m_verified.
                m_isConnected = true;
            }
            catch
            {
                m_connection?.CloseConnection(false,0);
                throw;
            }

            // The handler sets m_msgTypesReceived before signalling, so checking the flag covers
            // both a wake-up and a timeout. Reset re-arms the event for the next Connect.
            m_msgTypesEv.WaitOne(5000);
            m_msgTypesEv.Reset();
            if (!m_msgTypesReceived)
            {
                m_connection?.CloseConnection(false, 0);
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Same flow as the key-based overload, but authenticates with a JWT instead of a client key
    /// and version.
    /// </summary>
    public bool Connect(string token, EndpointClientType client_type, string[]? accounts = null)
    {
        lock (m_syncConnect)
        {
            if ((m_connection?.ConnectionInfo.ConnectionState == ConnectionState.Established) ||
                (m_connection?.ConnectionInfo.ConnectionState == ConnectionState.Establishing))
            {
                return false;
            }

            m_verified = false;

            if (accounts is not null)
            {
                accounts = accounts.Where(acc => !String.IsNullOrWhiteSpace(acc))
                    .Select(acc => acc.Trim()).Distinct().ToArray();
            }
            else
            {
                accounts = new string[0];
            }

            var connection = TCPConnection.GetConnection(new ConnectionInfo(ip_addr, port), m_options, false);
            AddListeners(connection);
            try
            {
                connection.EstablishConnection();
                m_connection = connection;

                m_connection.SendObject(req_auth_msg.MsgType,
                    new req_auth_msg()
                    {
                        Id = 0,
                        JWT = token,
                        DllVer = SvcClientVer,
                        Accounts = accounts,
                        LocalIP = ((IPEndPoint)connection.ConnectionInfo.LocalEndPoint).Address.ToString(),
                        AuthSvc = (byte)AuthSvc,
                        ClientType = (byte)client_type
                    });

                m_isConnected = true;
            }
            catch
            {
                m_connection?.CloseConnection(false, 0);
                throw;
            }

            m_msgTypesEv.WaitOne(5000);
            m_msgTypesEv.Reset();
            if (!m_msgTypesReceived)
            {
                m_connection?.CloseConnection(false, 0);
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// The disconnect request is sent only on an established connection, and its failures are
    /// swallowed. The close in finally always runs, and the shutdown handler then clears state and
    /// raises OnDisconnected.
    /// </summary>
    public void Disconnect()
    {
        try
        {
            if (m_connection?.ConnectionInfo.ConnectionState == ConnectionState.Established)
            {
                m_connection?.SendObject(req_disconnect_msg.MsgType,
                    new req_disconnect_msg() { Id = 0 });
            }
        }
        catch { }
        finally
        {
            m_connection?.CloseConnection(false, 0);
        }
    }

    public bool IsConnected => m_isConnected;
    /// <summary>
    /// Volatile because Connect writes it on the caller's thread, while ConnectionClosed writes it
    /// from connection shutdown handling.
    /// </summary>
    volatile bool m_isConnected = false;

    /// <summary>
    /// Also requires message types, because the reply handler converts each entry into a Message
    /// using m_messageTypes. Returns true when the request is sent, not when it is answered;
    /// results come through OnUnreadMessagesReceived with the same id.
    /// </summary>
    public bool RequestUnreadMessages(int id, int startMessageId)
    {
        if (!IsConnected || !m_verified || !m_msgTypesReceived) return false;

        try
        {
            m_connection?.SendObject(req_unreadmsg_msg.MsgType,
              new req_unreadmsg_msg()
              {
                  Id = id,
                  StartMessageId = startMessageId
              });
        }
        catch
        {
            m_connection?.CloseConnection(false, 0);
            throw;
        }

        return true;
    }

    /// <summary>
    /// The body arrives through OnMessageBodyReceived, together with the request id and the message
    /// id.
    /// </summary>
    public bool RequestMessageBody(int id, int messageId)
    {
        if (!IsConnected || !m_verified) return false;

        try
        {
            m_connection?.SendObject(req_msgbody_msg.MsgType,
              new req_msgbody_msg()
              {
                  Id = id,
                  MessageId = messageId,
              });
        }
        catch
        {
            m_connection?.CloseConnection(false, 0);
            throw;
        }

        return true;
    }

    /// <summary>
    /// Title and body are normalised before sending: whitespace-only text becomes empty, titles
    /// over 150 characters and bodies over 1000 are cut. For example, a 200-character title is sent
    /// as its first 150 characters. The new message's id comes back through
    /// OnSentMessageIdReceived.
    /// </summary>
    public bool RequestSendMessage(int id, string title, string body, MessageType type, bool for_all,
        ClientType recievers_type, string[]? receivers, string sender_account)
    {
        if (!IsConnected || !m_verified) return false;

        try
        {
            if (String.IsNullOrWhiteSpace(title))
            {
                title = String.Empty;
            }
            else if (title.Length > 150)
            {
                title = title.Substring(0, 150);
            }

            if (String.IsNullOrWhiteSpace(body))
            {
                body = String.Empty;
            }
            else if (body.Length > 1000)
            {
                body = body.Substring(0, 1000);
            }

            m_connection?.SendObject(req_addmessage_msg.MsgType,
              new req_addmessage_msg()
              {
                  Id = id,
                  Title = title,
                  Body = body,
                  MsgTypeId = type.Id,
                  ForAll = for_all,
                  ReceiversType = recievers_type,
                  Receivers = receivers,
                  SenderAccount = sender_account,
              });
        }
        catch
        {
            m_connection?.CloseConnection(false, 0);
            throw;
        }

        return true;
    }

    /// <summary>
    /// Sends a reply linked to orig_msg_id, with the same 150/1000 character limits. Its new id is
    /// also reported through OnSentMessageIdReceived.
    /// </summary>
    public bool RequestSendResponseMessage(int id, int orig_msg_id, string title, string body, MessageType type,
        string sender_account)
    {
        if (!IsConnected || !m_verified) return false;

        try
        {
            if (String.IsNullOrWhiteSpace(title))
            {
                title = String.Empty;
            }
            else if (title.Length > 150)
            {
                title = title.Substring(0, 150);
            }

            if (String.IsNullOrWhiteSpace(body))
            {
                body = String.Empty;
            }
            else if (body.Length > 1000)
            {
                body = body.Substring(0, 1000);
            }

            m_connection?.SendObject(req_addrespmsg_msg.MsgType,
              new req_addrespmsg_msg()
              {
                  Id = id,
                  Title = title,
                  Body = body,
                  MsgTypeId = type.Id,
                  OrigMessageId = orig_msg_id,
                  SenderAccount = sender_account,
              });
        }
        catch
        {
            m_connection?.CloseConnection(false, 0);
            throw;
        }

        return true;
    }

    /// <summary>
    /// Applies the same title and body normalisation as when sending. Edits are announced through
    /// OnMessageEdited.
    /// </summary>
    public bool RequestEditMessage(int id, int messageId, string title, string body, MessageType type)
    {
        if (!IsConnected || !m_verified) return false;

        try
        {
            if (String.IsNullOrWhiteSpace(title))
            {
                title = String.Empty;
            }
            else if (title.Length > 150)
            {
                title = title.Substring(0, 150);
            }

            if (String.IsNullOrWhiteSpace(body))
            {
                body = String.Empty;
            }
            else if (body.Length > 1000)
            {
                body = body.Substring(0, 1000);
            }

            m_connection?.SendObject(req_editmsg_msg.MsgType,
              new req_editmsg_msg()
              {
                  Id = id,
                  MessageId = messageId,
                  Title = title,
                  Body = body,
                  MsgTypeId = type.Id,
              });
        }
        catch
        {
            m_connection?.CloseConnection(false, 0);
            throw;
        }

        return true;
    }

    /// <summary>
    /// A delete is announced through OnMessageDeleted.
    /// </summary>
    public bool RequestDeleteMessage(int id, int messageId)
    {
        if (!IsConnected || !m_verified) return false;

        try
        {
            m_connection?.SendObject(req_delmsg_msg.MsgType,
              new req_delmsg_msg()
              {
                  Id = id,
                  MessageId = messageId,
              });
        }
        catch
        {
            m_connection?.CloseConnection(false, 0);
            throw;
        }

        return true;
    }

    /// <summary>
    /// Registered as the shutdown handler, so it runs for every close path: Disconnect, failed
    /// auth, a send failure or a remote drop. Clearing the flags makes request methods return false
    /// until the next Connect succeeds.
    /// </summary>
    private void ConnectionClosed(Connection connection)
    {
        m_isConnected = false;
        m_verified = false;
        m_msgTypesReceived = false;
        connection?.RemoveShutdownHandler(ConnectionClosed);
        // Removes all packet handlers from the closed connection; a later Connect attaches a fresh
        // set to its new connection.
        connection?.RemoveIncomingPacketHandler();

        OnDisconnected?.Invoke();
    }

    /// <summary>
    /// Maps each response packet type to an event. These handlers run outside the thread that
    /// called Connect, which is why Connect can block on m_msgTypesEv while the types handler
    /// signals it.
    /// </summary>
    private void AddListeners(Connection connection)
    {
        connection.AppendShutdownHandler(ConnectionClosed);
        connection.AppendIncomingPacketHandler<rsp_auth_msg>(rsp_auth_msg.MsgType, (header, conn, message) =>
        {
            // A rejected auth closes the connection, and ConnectionClosed then raises
            // OnDisconnected after OnConnected has reported the failure.
            m_verified = message.Result;
            OnConnected?.Invoke(message.Result, message.ErrorCode, message.ErrorMessage);
            if (!m_verified)
            {
                m_connection?.CloseConnection(false, 0);
            }
        });
        connection.AppendIncomingPacketHandler<rsp_ok_msg>(rsp_ok_msg.MsgType, (header, conn, message) =>
        {
            OnOk?.Invoke(message.Id);
        });
        connection.AppendIncomingPacketHandler<rsp_error_msg>(rsp_error_msg.MsgType, (header, conn, message) =>
        {
            OnError?.Invoke(message.Id, message.ErrorCode, message.ErrorMessage);
        });
        connection.AppendIncomingPacketHandler<rsp_begin_msg>(rsp_begin_msg.MsgType, (header, conn, message) =>
        {
            OnBegin?.Invoke(message.Id, message.MsgCount);
        });
        connection.AppendIncomingPacketHandler<rsp_end_msg>(rsp_end_msg.MsgType, (header, conn, message) =>
        {
            OnEnd?.Invoke(message.Id);
        });
        connection.AppendIncomingPacketHandler<rsp_msgtypes_msg>(rsp_msgtypes_msg.MsgType,
            (header, conn, message) =>
            {
                // Types and flag are stored before Set so the woken Connect sees
                // m_msgTypesReceived as true.
                m_messageTypes = message.MessageTypes;
                m_msgTypesReceived = true;
                OnMessageTypesReceived?.Invoke(message.MessageTypes);
                m_msgTypesEv.Set();
            });
        connection.AppendIncomingPacketHandler<rsp_rmclients_msg>(rsp_rmclients_msg.MsgType, (header, conn, message) =>
        {
            OnRMClientsReceived?.Invoke(message.RmClients);
        });
        connection.AppendIncomingPacketHandler<rsp_msgbody_msg>(rsp_msgbody_msg.MsgType, (header, conn, message) =>
        {
            OnMessageBodyReceived?.Invoke(message.Id, message.MessageBody, message.MsgId);
        });
        connection.AppendIncomingPacketHandler<rsp_unreadmsg_msg>(rsp_unreadmsg_msg.MsgType, (header, conn, message) =>
        {
            // Each Message constructor looks up its type in m_messageTypes and throws if the id is
            // missing, which would stop the whole batch from being delivered.
            var messages = new Message[message.Messages.Length];
            for (int i = 0; i < message.Messages.Length; i++)
            {
                messages[i] = new Message(message.Messages[i], m_messageTypes!);
            }
            OnUnreadMessagesReceived?.Invoke(message.Id, messages);
        });
        connection.AppendIncomingPacketHandler<rsp_addmessage_msg>(rsp_addmessage_msg.MsgType, (header, conn, message) =>
        {
            OnSentMessageIdReceived?.Invoke(message.Id, message.MessageId);
        });
        connection.AppendIncomingPacketHandler<rsp_addrespmsg_msg>(rsp_addrespmsg_msg.MsgType, (header, conn, message) =>
        {
            OnSentMessageIdReceived?.Invoke(message.Id, message.MessageId);
        });
        connection.AppendIncomingPacketHandler<rsp_newmessage_msg>(rsp_newmessage_msg.MsgType, (header, conn, message) =>
        {
            // Pushed by the server without a request, so there is no request id to echo.
            OnNewMessageReceived?.Invoke(new Message(message.Message, m_messageTypes!));
        });
        connection.AppendIncomingPacketHandler<rsp_done_msg>(rsp_done_msg.MsgType, (header, conn, message) =>
        {
            OnActionDone?.Invoke(message.Id);
        });
        connection.AppendIncomingPacketHandler<rsp_editedmsg_msg>(rsp_editedmsg_msg.MsgType, (header, conn, message) =>
        {
            // First() throws if the edited message carries a type id that m_messageTypes lacks.
            OnMessageEdited?.Invoke(message.MessageId, message.Title, m_messageTypes!.Where(mt => mt.Id == message.MsgTypeId).First(), message.IsBodyExist);
        });
        connection.AppendIncomingPacketHandler<rsp_deletedmsg_msg>(rsp_deletedmsg_msg.MsgType, (header, conn, message) =>
        {
            OnMessageDeleted?.Invoke(message.MessageId);
        });
    }


    #region Events
    /// <summary>
    /// Each event is raised with ?.Invoke, so a packet with no subscriber is simply dropped.
    /// </summary>
    public event ConnectedDelegate OnConnected;
    public event DisconnectedDelegate OnDisconnected;
    public event OkMsgDelegate OnOk;
    public event BeginMsgDelegate OnBegin;
    public event EndMsgDelegate OnEnd;
    public event ErrorMsgDelegate OnError;
    public event UnreadMessagesMsgDelegate OnUnreadMessagesReceived;
    public event MessageBodyMsgDelegate OnMessageBodyReceived;
    public event MessageTypesMsgDelegate OnMessageTypesReceived;
    public event RMClientsMsgDelegate OnRMClientsReceived;
    public event SentMessageIdDelegate OnSentMessageIdReceived;
    public event NewMessagesMsgDelegate OnNewMessageReceived;
    public event ActionDoneDelegate OnActionDone;
    public event MessageEditedDelegate OnMessageEdited;
    public event MessageDeletedDelegate OnMessageDeleted;
    #endregion

    #region IDisposable

    bool m_disposed = false;
    /// <summary>
    /// The disposed flag is set only when a connection exists, so calling Dispose before any
    /// Connect leaves the instance able to dispose a later connection.
    /// </summary>
    public void Dispose()
    {
        if (!m_disposed)
        {
            if (m_connection is not null)
            {
                m_disposed = true;
                m_connection.Dispose();
            }
        }
    }


    #endregion
}
