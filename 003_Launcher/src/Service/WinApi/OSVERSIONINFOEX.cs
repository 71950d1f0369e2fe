/*
 * Managed mirror of the Windows OSVERSIONINFOEXW structure. Sequential layout and Unicode
 * characters make CSDVersion a 128-wide-char buffer. Windows expects OSVersionInfoSize to be set
 * to the marshalled size before a call fills the structure.
 */
using System.Runtime.InteropServices;

namespace Launcher.Service.WinApi
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct OSVERSIONINFOEX
    {
        public int OSVersionInfoSize;
        public int MajorVersion;
        public int MinorVersion;
        public int BuildNumber;
        public int PlatformId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string CSDVersion;
        public ushort ServicePackMajor;
        public ushort ServicePackMinor;
        public SuiteMask SuiteMask;
        public ProductType ProductType;
        public byte Reserved;
    }
}
