/*
 * Severity levels for log messages, ordered from Normal to FatalError.
 */
namespace Launcher.Service.Log
{
    public enum LogMessageLevel
    {
        Normal,
        Important,
        Notice,
        Warning,
        Exception,
        FatalError
    }
}
