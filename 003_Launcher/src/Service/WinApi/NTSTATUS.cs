/*
 * NT status codes; only STATUS_SUCCESS, which is zero, is defined here.
 */
namespace Launcher.Service.WinApi
{
    public enum NTSTATUS : uint
    {
        STATUS_SUCCESS = 0
    }
}
