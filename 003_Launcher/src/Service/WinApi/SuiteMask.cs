/*
 * Flags for the Windows suite mask field. Each value is a single bit, so several combine with
 * bitwise OR and are tested with HasFlag or &. The ushort base matches the 16-bit SuiteMask field
 * in OSVERSIONINFOEX.
 */
using System;

namespace Launcher.Service.WinApi
{
    [Flags]
    public enum SuiteMask : ushort
    {
        VER_SUITE_BACKOFFICE = 0x00000004,
        VER_SUITE_BLADE = 0x00000400,
        VER_SUITE_COMPUTE_SERVER = 0x00004000,
        VER_SUITE_DATACENTER = 0x00000080,
        VER_SUITE_ENTERPRISE = 0x00000002,
        VER_SUITE_EMBEDDEDNT = 0x00000040,
        VER_SUITE_PERSONAL = 0x00000200,
        VER_SUITE_SINGLEUSERTS = 0x00000100,
        VER_SUITE_SMALLBUSINESS = 0x00000001,
        VER_SUITE_SMALLBUSINESS_RESTRICTED = 0x00000020,
        VER_SUITE_STORAGE_SERVER = 0x00002000,
        VER_SUITE_TERMINAL = 0x00000010,
        VER_SUITE_WH_SERVER = 0x00008000,
    }
}
