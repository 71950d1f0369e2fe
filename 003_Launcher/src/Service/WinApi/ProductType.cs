/*
 * Windows product type byte: Workstation is 1, DomainController 2 and Server 3.
 */
namespace Launcher.Service.WinApi
{
    public enum ProductType : byte
    {
        Workstation = 1,
        DomainController,
        Server
    }
}
