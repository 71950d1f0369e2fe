/*
 * Disposable update contract. It offers CheckUpdate, with UpdateInfoReceived and
 * LastReceivedUpdateInfo for the received info, StartUpdate to begin an update, and a GetGateWay
 * query that returns through an out parameter.
 */
using System;

namespace Launcher.Updater
{
    public interface IUpdateService : IDisposable
    {
        void CheckUpdate();

        bool GetGateWay(out string gw); 
        event Action<UpdateInfo> UpdateInfoReceived;
        UpdateInfo LastReceivedUpdateInfo { get; }
        void StartUpdate();
    }
}
