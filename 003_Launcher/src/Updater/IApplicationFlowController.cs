/*
 * Contract giving access to the WPF Application, running an Action on the main thread, and exiting
 * the application.
 */
using System;
using System.Windows;

namespace Launcher.Updater
{
    public interface IApplicationFlowController
    {
        Application Application { get; }
        void ExecuteInMainThread(Action action);
        void ExitApplication();
    }
}
