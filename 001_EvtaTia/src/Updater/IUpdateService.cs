using System;
using System.Threading;
using System.Threading.Tasks;

namespace EvtaTia.Updater
{
    /// <summary>
    /// Update service: checks the updater urls and starts the update on application exit.
    /// </summary>
    public interface IUpdateService
    {
        event Action<UpdateInfo> UpdateInfoReceived;
        UpdateInfo LastReceivedUpdateInfo { get; }
        void CheckUpdate();
        Task StartUpdateAsync(CancellationToken cancellationToken);
    }
}
