/*
 * Groups what one version download needs: app kind, name, source URL, download file and extraction
 * folder.
 */
namespace Launcher.AlphaBetaController
{
	public struct DownloadVersionRequest
	{
		public DownloadAppType AppType { get; set; }
		public string NameApp { get; set; }
		public string DownloadPath { get; set; }
		public string ExtractPath { get; set; }
		public string UrlDownload { get; set; }
	}
}
