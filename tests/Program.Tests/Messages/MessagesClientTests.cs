/*
 * Tests a messages client against an in-process server that each test instance starts on a free
 * port and stops in Dispose. Each test hooks client events into BlockingCollections and reads them
 * with Next, which keeps assertions on the test thread and checks events in the order they were
 * added. The first test covers sign-in by key, with and without a valid key. The second runs a
 * numbered sequence of requests and matches each reply event to its request id.
 */
using System.Collections.Concurrent;
using MessagesServer;
using QUATALOR.Client.Messages;
using QUATALOR.Services.Messages;
using Xunit;

namespace Program.Tests.Messages
{
    public class MessagesClientTests : IDisposable
    {
        readonly Server _server = new Server();
        readonly int _port;

        public MessagesClientTests()
        {
            // Port 0 lets the server choose a free port, and the port Start returns is the one the
            // clients dial.
            _port = _server.Start(0);
        }

        public void Dispose()
        {
            _server.Stop();
        }

        /// <summary>
        /// Waits up to 10 seconds for the oldest queued item and fails the test with "event not
        /// raised" on timeout, so a missing event never hangs the run.
        /// </summary>
        static T Next<T>(BlockingCollection<T> events)
        {
            Assert.True(events.TryTake(out var item, 10000), "event not raised");
            return item;
        }

        [Fact]
        public void Connect_KnownKeySignsInWithTypes_WrongKeyIsRefused()
        {
            using var client = new MessagesClient("127.0.0.1", _port);
            var connected = new BlockingCollection<(bool, int)>();
            var types = new BlockingCollection<MessageType[]>();
            client.OnConnected += (ok, code, _) => connected.Add((ok, code));
            client.OnMessageTypesReceived += t => types.Add(t);
            Assert.True(client.Connect(Server.KnownKey, "1.0", default, new[] { " alice ", "" }));
            Assert.Equal((true, 0), Next(connected));
            // Only the type ids are compared, in the server's order.
            Assert.Equal(Server.Types.Select(t => t.Id), Next(types).Select(t => t.Id));

            using var refused = new MessagesClient("127.0.0.1", _port);
            // Shares the connected collection, whose first item was already taken, so the next
            // item must come from this refused client.
            refused.OnConnected += (ok, code, _) => connected.Add((ok, code));
            // Connect returns false for a wrong key, yet OnConnected still fires with the
            // unauthorized code.
            Assert.False(refused.Connect("wrong-key", "1.0", default));
            Assert.Equal((false, Server.ErrorUnauthorized), Next(connected));
        }

        [Fact]
        public void Requests_ReachTheirEvents_AndOtherClientsAreNotified()
        {
            using var client = new MessagesClient("127.0.0.1", _port);
            using var other = new MessagesClient("127.0.0.1", _port);
            var unread = new BlockingCollection<(int, Message[])>();
            var sent = new BlockingCollection<(int, int)>();
            var news = new BlockingCollection<Message>();
            var bodies = new BlockingCollection<(int, string, int)>();
            var errors = new BlockingCollection<(int, int)>();
            var done = new BlockingCollection<int>();
            var edited = new BlockingCollection<(int, string, int, bool)>();
            var deleted = new BlockingCollection<int>();
            var disconnected = new ManualResetEventSlim();
            client.OnUnreadMessagesReceived += (id, list) => unread.Add((id, list));
            client.OnSentMessageIdReceived += (id, messageId) => sent.Add((id, messageId));
            client.OnMessageBodyReceived += (id, body, messageId) => bodies.Add((id, body, messageId));
            client.OnError += (id, code, _) => errors.Add((id, code));
            client.OnActionDone += id => done.Add(id);
            client.OnMessageEdited += (messageId, title, type, hasBody) => edited.Add((messageId, title, type.Id, hasBody));
            client.OnMessageDeleted += messageId => deleted.Add(messageId);
            client.OnDisconnected += () => disconnected.Set();
            other.OnNewMessageReceived += m => news.Add(m);
            Assert.True(client.Connect(Server.KnownKey, "1.0", default, new[] { "alice" }));
            // The second client signs in with a token rather than a key.
            Assert.True(other.Connect(Server.KnownToken, default, new[] { "bob" }));
            var type = Server.Types[0];

            Assert.True(client.RequestUnreadMessages(1, 0));
            // Before anything is sent, the unread list is empty.
            Assert.Empty(Next(unread).Item2);

            Assert.True(client.RequestSendMessage(2, "Hello", "Body", type, true, default, null, "alice"));
            var (sentId, messageId) = Next(sent);
            Assert.Equal(2, sentId);
            var note = Next(news);
            // The other client is notified of the new message with IsOwn false, while the sender
            // later sees it with IsOwn true.
            Assert.Equal((messageId, "Hello", "alice", false), (note.Id, note.Title, note.Sender, note.IsOwn));

            Assert.True(client.RequestUnreadMessages(3, 0));
            var (unreadId, list) = Next(unread);
            var message = Assert.Single(list);
            Assert.Equal((3, messageId, type.Id, true), (unreadId, message.Id, message.Type.Id, message.IsOwn));

            Assert.True(client.RequestMessageBody(4, messageId));
            Assert.Equal((4, "Body", messageId), Next(bodies));
            // Id 999 was never issued, so the reply is an error event that carries request id 5.
            Assert.True(client.RequestMessageBody(5, 999));
            Assert.Equal((5, Server.ErrorNotFound), Next(errors));

            Assert.True(client.RequestSendResponseMessage(6, messageId, "Re", "Reply", type, "alice"));
            var (replyRequestId, replyId) = Next(sent);
            Assert.Equal(6, replyRequestId);
            // The reply gets a fresh id, expected to be larger than the original message's id.
            Assert.True(replyId > messageId);

            // The body here is a single space, and the expected edit event reports no body.
            Assert.True(client.RequestEditMessage(7, messageId, "Edited", " ", Server.Types[1]));
            Assert.Equal(7, Next(done));
            Assert.Equal((messageId, "Edited", Server.Types[1].Id, false), Next(edited));

            Assert.True(client.RequestDeleteMessage(8, messageId));
            // The action-done event is expected before the deleted notification.
            Assert.Equal(8, Next(done));
            Assert.Equal(messageId, Next(deleted));

            client.Disconnect();
            Assert.True(disconnected.Wait(10000));
            // Once disconnected, requests return false instead of being sent.
            Assert.False(client.RequestUnreadMessages(9, 0));
        }
    }
}
