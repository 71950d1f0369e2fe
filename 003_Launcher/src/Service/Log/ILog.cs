/*
 * Logging contract: Initialize it with a target, write messages with an optional tree position and
 * level, and Close it when done. MessagesCount exposes a message count.
 */
namespace Launcher.Service.Log
{
    public interface ILog
    {
        int MessagesCount { get; }
        void Initialize(string target);
        void Close();
        void DebugPrint(string message, LogMessageSubordinate ordinate, LogMessageLevel level);
        void DebugPrint(string message, LogMessageSubordinate ordinate);
        void DebugPrint(string message);
        void MessagesLevelUp();
    }
}
