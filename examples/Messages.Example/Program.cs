// Example: the messages client against a messages service (e.g. the stand-in: dotnet run --project stubs/MessagesServer -- 5090).
// Usage: dotnet run --project examples/Messages.Example -- HOST PORT KEY
using QUATALOR.Client.Messages;
using QUATALOR.Services.Messages;
using System;
using System.Threading;

string host = args.Length > 0 ? args[0] : "127.0.0.1";
// int.Parse throws FormatException when the second argument is not a number.
int port = args.Length > 1 ? int.Parse(args[1]) : 5090;
string key = args.Length > 2 ? args[2] : "stand-in-key";

using var client = new MessagesClient(host, port);
// The main thread waits on reply after each request. With an AutoResetEvent, each Set releases
// exactly one WaitOne, and the event then closes again for the next request.
var reply = new AutoResetEvent(false);
// types stays empty until OnMessageTypesReceived fires. If no types have arrived by the send
// below, types[0] throws IndexOutOfRangeException.
MessageType[] types = Array.Empty<MessageType>();
client.OnConnected += (ok, code, text) => Console.WriteLine(ok ? "Signed in." : $"Refused: {code} {text}");
client.OnMessageTypesReceived += t => types = t;
client.OnUnreadMessagesReceived += (id, messages) =>
{
    Console.WriteLine($"{messages.Length} unread:");
    foreach (var m in messages)
    {
        Console.WriteLine($"  #{m.Id} [{m.Type.Id}] {m.Title} from {m.Sender}");
    }
    reply.Set();
};
client.OnSentMessageIdReceived += (id, messageId) => { Console.WriteLine($"Sent as #{messageId}."); reply.Set(); };
client.OnError += (id, code, text) => { Console.WriteLine($"Error {code}: {text}"); reply.Set(); };

// A false result ends the program with exit code 1 before any request is sent.
if (!client.Connect(key, "1.0", default, new[] { "example" }))
{
    Console.WriteLine("Could not connect.");
    return 1;
}

client.RequestUnreadMessages(1, 0);
// WaitOne(5000) also returns after five seconds with no reply. Its result is not checked, so the
// next request goes out either way.
reply.WaitOne(5000);
client.RequestSendMessage(2, "Hello", "Sent by the example.", types[0], true, default, null, "example");
reply.WaitOne(5000);
// This second unread request, sent after the message, lets the output be compared with the first
// list.
client.RequestUnreadMessages(3, 0);
reply.WaitOne(5000);
client.Disconnect();
return 0;
