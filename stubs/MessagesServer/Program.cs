// MessagesServer: a stand-in for the messages service, for the messages client's tests and example.
// Start: dotnet run --project stubs/MessagesServer -- PORT   (listens on 127.0.0.1)
namespace MessagesServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
        }
    }
}
