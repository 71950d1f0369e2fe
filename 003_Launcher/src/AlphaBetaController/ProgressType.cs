/*
 * The phase a progress report belongs to: downloading files or installing them.
 */
namespace Launcher.AlphaBetaController
{
    public enum ProgressType
    {
        Download,
        Install
    }
}
