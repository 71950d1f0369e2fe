/*
 * The @ prefix lets the C# keywords short and long serve as member names.
 */
namespace Launcher
{
    public enum SignalSide
    {
        @short,
        @long
    }
}
