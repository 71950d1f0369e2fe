/*
 * Declares RtlGetVersion as an interface member that fills the version structure by reference and
 * returns an NTSTATUS.
 */
namespace Launcher.Service
{
    interface IWinApi
    {
        WinApi.NTSTATUS RtlGetVersion(ref WinApi.OSVERSIONINFOEX versionInfo);
    }
}
