/*
 * Reads the Windows version through RtlGetVersion and maps it to an OS value and display text.
 * OSHelper's static properties each run a fresh RtlGetVersion call through a shared IWinApi
 * instance, created once in the static constructor. GetOperatingSystem combines major, minor and
 * build numbers with the product type from those properties, and GetVersionInfo packs the result
 * into a VersionInfo. For major version 10, GetVersionInfo also reads DisplayVersion from an
 * OSBuild.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Launcher;
using Launcher.Service;
using Launcher.Service.WinApi;
using Launcher.Service.WinApi.OSInfo;

namespace Launcher
{
    public class VersionInfo
    {
        public Version Version { get; private set; }
        public OS OperatingSystem { get; private set; }
        /// <summary>
        /// For example, OS.Windows10 with DisplayBuild "22H2" gives "Windows10 22H2"; for an empty
        /// DisplayBuild the string ends with a space.
        /// </summary>
        public string DisplayName => $"{OperatingSystem} {DisplayBuild}";
        public string DisplayBuild { get; private set; }

        public VersionInfo(int major, int minor, int build, string display, OS os)
        {
            Version = new Version(major, minor, build);
            DisplayBuild = display;
            OperatingSystem = os;
        }
    }
}

namespace OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE
{
    /// <summary>
    /// Holds no instance state; every member is static and relies on _versionApi set in the static
    /// constructor.
    /// </summary>
    internal class OSHelper
    {
        // Statics
        private static IWinApi _versionApi;

        [SecurityCritical]
        static OSHelper()
        {
            _versionApi = new NativeOSVersion();
        }

        // Properties

        #region Main
        public static Int32 MajorVersion => GetOsVersionInfo(_versionApi).MajorVersion;
        /// <summary>
        /// Each of these properties makes its own RtlGetVersion call, so one expression that reads
        /// several of them queries the OS several times.
        /// </summary>
        public static Int32 MinorVersion => GetOsVersionInfo(_versionApi).MinorVersion;
        public static Int32 BuildNumber => GetOsVersionInfo(_versionApi).BuildNumber;
        #endregion

        #region OS Determination
        public static Boolean IsWorkstation => IsWorkstationProduct();
        public static Boolean IsServer => IsServerProduct();
        public static Boolean IsSupported => CanGetOsVersionInfo(_versionApi);
        #endregion

        // Methods

        /// <summary>
        /// Information about the current version of Windows.
        /// </summary>
        public static VersionInfo GetVersionInfo()
        {
            var build = String.Empty;
            // The display version is only requested on major version 10, since GetCurrentVersion
            // throws below 10; on other versions build stays empty.
            if (MajorVersion == 10)
                build = GetCurrentVersion().DisplayVersion;
            var os = GetOperatingSystem();
            return new VersionInfo(MajorVersion, MinorVersion, BuildNumber,
                build, os);
        }

        /// <summary>
        /// The version of the operating system running on this computer. If possible the specifc Windows NT version will be
        /// returned.
        /// </summary>
        public static OS GetOperatingSystem()
        {
            // When RtlGetVersion fails, all version numbers read as zero, so this check comes
            // first to tell failure apart from an unknown version.
            if (!IsSupported)
                return OS.NotSupported;
            // The order of the checks matters: Windows 11 and Windows 10 both report 10.0, so the
            // build threshold is tested before the general Windows 10 rule. For example, build
            // 22621 on a workstation gives Windows11, and build 19045 gives Windows10.
            if (MajorVersion == 10 && MinorVersion == 0 &&
                BuildNumber >= 22000 && IsWorkstation)
                return OS.Windows11;
            // Servers are split by build with the highest threshold first: 20348 or above gives
            // WindowsServer2022, 17763 up to 20347 gives WindowsServer2019, and any lower build
            // gives WindowsServer2016.
            if (MajorVersion == 10 && MinorVersion == 0 &&
                BuildNumber >= 20348 && IsServer)
                return OS.WindowsServer2022;
            if (MajorVersion == 10 && MinorVersion == 0 && IsWorkstation)
                return OS.Windows10;
            if (MajorVersion == 10 && MinorVersion == 0 &&
                BuildNumber >= 17763 && IsServer)
                return OS.WindowsServer2019;
            if (MajorVersion == 10 && MinorVersion == 0 && IsServer)
                return OS.WindowsServer2016;
            if (MajorVersion == 6 && MinorVersion == 3 && IsServer)
                return OS.WindowsServer2012R2;
            if (MajorVersion == 6 && MinorVersion == 3 && IsWorkstation)
                return OS.Windows81;
            if (MajorVersion == 6 && MinorVersion == 2 && IsWorkstation)
                return OS.Windows8;
            if (MajorVersion == 6 && MinorVersion == 2 && IsServer)
                return OS.WindowsServer2012;
            if (MajorVersion == 6 && MinorVersion == 1 && IsWorkstation)
                return OS.Windows7;
            if (MajorVersion == 6 && MinorVersion == 1 && IsServer)
                return OS.WindowsServer2008R2;
            // Workstations on 6.0, and anything below 6.0, fall through to OS.Unknown.
            if (MajorVersion == 6 && MinorVersion == 0 && IsServer)
                return OS.WindowsServer2008;
            return OS.Unknown;
        }

        /// <summary>
        /// On a nonzero status the structure is returned as default, so every field, including
        /// ProductType, is zero rather than partly filled.
        /// </summary>
        private static OSVERSIONINFOEX GetOsVersionInfo(IWinApi p)
        {
            var OSVersionInfo = new OSVERSIONINFOEX
            {
                OSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX))
            };
            // The size field must be set before the call so the native side knows which structure
            // layout it received.
            return p.RtlGetVersion(ref OSVersionInfo) == 0
                ? OSVersionInfo
                : default;
        }

        private static Boolean CanGetOsVersionInfo(IWinApi p)
        {
            var OSVersionInfo = new OSVERSIONINFOEX
            {
                OSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX))
            };
            return p.RtlGetVersion(ref OSVersionInfo) == 0;
        }

        /// <summary>
        /// Retrieves information about the operating system in use.
        /// </summary>
        public static OSBuild GetCurrentVersion()
        {
            // The version is read again here, and OSBuild is only built for major version 10 or
            // higher.
            if (MajorVersion < 10)
                throw new InvalidOperationException("Cannot be called on systems earlier than version 10.");
            return new OSBuild();
        }

        private static Boolean IsServerProduct()
        {
            var productType = GetOsVersionInfo(_versionApi).ProductType;
            // A domain controller counts as a server, so IsServer is true for both product types
            // and IsWorkstation false.
            return productType == ProductType.DomainController ||
                   productType == ProductType.Server;
        }

        private static Boolean IsWorkstationProduct() =>
            GetOsVersionInfo(_versionApi).ProductType ==
            ProductType.Workstation;
    }
}
