/*
 * Carries one download request under the Launcher.IDownloadRequest contract: the source URL, the
 * save path, whether to open the folder afterwards, whether progress is wanted, and the tray
 * notification type. The constructor fills every property, and each stays writable afterwards.
 */
namespace OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE
{
    internal class DownloadRequestModel : Launcher.IDownloadRequest
    {
		private string _url;
		private bool _autoOpenFolder;
		private bool _needProgress;
		private Launcher.NotifyTrayType _notifiToTray;
		private string _savePath;
		public string Url
		{
			get
			{
				return _url;
			}
			set
			{
				_url = value;
			}
		}

		public bool AutoOpenFolder
		{
			get
			{
				return _autoOpenFolder;
			}
			set
			{
				_autoOpenFolder = value;
			}
		}

		public bool NeedProgress
		{
			get
			{
				return _needProgress;
			}
			set
			{
				_needProgress = value;
			}
		}

		public Launcher.NotifyTrayType NotifiToTray
		{
			get
			{
				return _notifiToTray;
			}
			set
			{
				_notifiToTray = value;
			}
		}

		public string SavePath
		{
			get
			{
				return _savePath;
			}
			set
			{
				_savePath = value;
			}
		}

		/// <summary>
		/// Arguments are stored exactly as given; nothing checks for null or empty strings.
		/// </summary>
		public DownloadRequestModel(string url, string savePath, bool autoOpenFolder, bool needProgress, Launcher.NotifyTrayType notifiToTray)
        {
            Url = url;
            SavePath = savePath;
            NeedProgress = needProgress;
            AutoOpenFolder = autoOpenFolder;
            NotifiToTray = notifiToTray;
        }   
	}

}
