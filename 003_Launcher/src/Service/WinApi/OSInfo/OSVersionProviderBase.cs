namespace Launcher.Service.WinApi.OSInfo
{
    /// <summary>
    /// Source of the OS version behind IWinApi; a subclass says how GetVersion fills the struct.
    /// </summary>
    abstract class OSVersionProviderBase : IWinApi
    {
        public abstract NTSTATUS GetVersion(ref OSVERSIONINFOEX versionInfo);

        NTSTATUS IWinApi.RtlGetVersion(ref OSVERSIONINFOEX versionInfo) => GetVersion(ref versionInfo);
    }
}
