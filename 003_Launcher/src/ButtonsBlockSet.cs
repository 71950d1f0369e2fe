/*
 * Named layouts for the launcher's block of action buttons.
 */
namespace Launcher
{
    public enum ButtonsBlockSet
    {
        Standart,
        StandartWithUpdate,
        TwoVersions,
        CSStandart
    }
}
