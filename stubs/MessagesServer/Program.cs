// MessagesServer: a stand-in for the messages service, for the messages client's tests and example.
// Start: dotnet run --project stubs/MessagesServer -- PORT   (listens on 127.0.0.1)
using System;
using System.Threading;

namespace MessagesServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new Server();
            int port = server.Start(args.Length > 0 ? int.Parse(args[0]) : 5090);
            Console.WriteLine($"Messages stand-in on 127.0.0.1:{port} (key '{Server.KnownKey}', token '{Server.KnownToken}'); Ctrl+C stops it.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
