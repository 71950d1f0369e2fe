/*
 * Selects which special build, Beta or Alpha, a download window handles.
 */
namespace Launcher.AlphaBetaController
{
    public enum DownloadAppType
    {
        BetaCS,
        AlphaCS
    }
}
