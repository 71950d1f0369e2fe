/*
 * Carries one progress report: either byte counts for a file being downloaded, or a percent with a
 * message for install and general progress. Type tells readers which fields hold meaning.
 */
using System;

namespace Launcher.AlphaBetaController
{
	public struct DownloadProgressInfo
	{
		public double TotalBytes { get; set; }
		public double DownloadedBytes { get; set; }
		public string FileName { get; set; }
		public int Percent { get; set; }
		public ProgressType Type { get; set; }

		// Конструктор для скачивания
		public DownloadProgressInfo(string name, double total, double downloaded)
		{
			FileName = name;
			TotalBytes = total;
			DownloadedBytes = downloaded;
			Percent = 0;
			Type = ProgressType.Download;
		}

		// Конструктор для установки/общего прогресса
		public DownloadProgressInfo(int percent, string message)
		{
			Percent = percent;
			// The message text travels in FileName, so install reports reuse the download name
			// slot.
			FileName = message;
			Type = ProgressType.Install;
			TotalBytes = 0; DownloadedBytes = 0;
		}
	}
}
