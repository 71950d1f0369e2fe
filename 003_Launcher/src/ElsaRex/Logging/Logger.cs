using System;
using System.Diagnostics;

namespace ElsaRex.Logging
{
    /// <summary>
    /// Debug-level log lines tagged with the type that writes them.
    /// </summary>
    internal static class Logger
    {
        public static void Log_Debug(Type source, string message)
        {
            Debug.WriteLine($"{DateTime.Now:HH:mm:ss.fff} [{source.Name}] {message}");
        }
    }
}
