using System;

namespace Launcher
{
    /// <summary>
    /// Frees what the process holds before the launcher restarts itself.
    /// </summary>
    internal static class MemoryCleanup
    {
        internal static void CostilCleanup()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
    }
}
