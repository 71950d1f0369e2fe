using System;
using System.Threading;
using System.Threading.Tasks;

namespace EvtaTia.Updater
{
    /// <summary>
    /// Gives access to the application's main thread and exit; handed in by the library's caller.
    /// </summary>
    public interface IApplicationFlowController
    {
        /// <summary>
        /// Occurs when the application exits.
        /// </summary>
        event Action ApplicationExit;
        void ExecuteInMainThread(Action action);
        Task ExitApplicationAsync(CancellationToken cancellationToken);
    }
}
