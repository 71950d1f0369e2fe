/*
 * Exposes download lifecycle events (queued, started, progress, completed, error, request
 * received) and On methods that raise each event only when it has handlers. The explicit interface
 * members work on the same state: they read or set Name and IsActive, add a handler to
 * RequestReceived, and forward to the On methods. A caller holding only the interface therefore
 * drives the same events that direct subscribers see.
 */
namespace OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE
{
    internal class ProviderManager : JBDDNCIALKMEGOMKEJLJAONOAAONFAKHAIHD
    {
		private object _owner;
		private string _name;
		private bool _isActive;
		private ALHIPNJPHEJDOFLEOEBHOGLCLKIPLGBMHCOF _downloader;

		public object Owner
		{
			get
			{
				return _owner;
			}
			set
			{
				_owner = value;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		public bool IsActive
		{
			get
			{
				return _isActive;
			}
			set
			{
				_isActive = value;
			}
		}

		public ALHIPNJPHEJDOFLEOEBHOGLCLKIPLGBMHCOF Downloader
		{
			get
			{
				return _downloader;
			}
			set
			{
				_downloader = value;
			}
		}

        public event Launcher.DownloadProgressChanged ProgressChanged;

        public event Launcher.DownloadInQueueHandler InQueue;
        public event Launcher.DownloadStartedHandler Started;
        public event Launcher.DownloadCompletedHandler Completed;
        public event Launcher.DownloadErrorHandler Error;
        public event Launcher.ProviderRecivedRequest RequestReceived;
        /// <summary>
        /// Only Owner is set here, so Name and Downloader stay null and IsActive false until
        /// assigned.
        /// </summary>
        public ProviderManager(object owner)
        {
            Owner = owner;
        }
        public void OnProgressChanged(long received, float progress)
        {
            ProgressChanged?.Invoke(received, progress);
        }
        public void OnInQueue()
        {
            InQueue?.Invoke();
        }
        public void OnStarted()
        {
            Started?.Invoke();
        }
        public void OnCompleted(string path)
        {
            Completed?.Invoke(path);
        }
        public void OnError()
        {
            Error?.Invoke();
        }
        /// <summary>
        /// Passes Name with the request so handlers can tell which provider received it; Name is
        /// null if it was never set.
        /// </summary>
        public void OnRequestReceived(Launcher.IDownloadRequest request)
        {
            RequestReceived?.Invoke(Name, request);
        }

        #region JBDDNCIALKMEGOMKEJLJAONOAAONFAKHAIHD
        string JBDDNCIALKMEGOMKEJLJAONOAAONFAKHAIHD.BPEPJPDBOFOEICAKEDOMOLNHJIAJLCKACAOA() => Name;
        /// <summary>
        /// Setting the id through the interface overwrites Name, which changes the first argument
        /// later passed by OnRequestReceived.
        /// </summary>
        void JBDDNCIALKMEGOMKEJLJAONOAAONFAKHAIHD.CNJBDHAOMMJDMLJCNNLNKJOJBLFEDAAFKENK(string id) => Name = id;
        void JBDDNCIALKMEGOMKEJLJAONOAAONFAKHAIHD.PDAMECBEHKJHCNDPDIKFGNFJFGEJAOPMDLHH(bool isActive) => IsActive = isActive;
        /// <summary>
        /// Handlers are only added here, and adding the same handler twice makes it run twice per
        /// request.
        /// </summary>
        void JBDDNCIALKMEGOMKEJLJAONOAAONFAKHAIHD.GHGLMEFGIBFADMFCEKMAIFCMIKCHILFOLMJD(Launcher.ProviderRecivedRequest handler) => RequestReceived += handler;
        void JBDDNCIALKMEGOMKEJLJAONOAAONFAKHAIHD.LGLHHHBPALGBMGDCCIEBAOCKNGIFHHKMMENJ() => OnInQueue();
        void JBDDNCIALKMEGOMKEJLJAONOAAONFAKHAIHD.AKPJLNOLACKEPILOMLHLJJPIJJDPIFGADBDD(long received, float progress) => OnProgressChanged(received, progress);
        void JBDDNCIALKMEGOMKEJLJAONOAAONFAKHAIHD.PEBCDKNGJEDPBHKLDGEEAAAJMMHFDJDEHHLL() => OnStarted();
        void JBDDNCIALKMEGOMKEJLJAONOAAONFAKHAIHD.HLLNBOEKLHFNIECIINBNOMKJCDLNBNMEFKOA(string path) => OnCompleted(path);
        void JBDDNCIALKMEGOMKEJLJAONOAAONFAKHAIHD.HOMNEIAOMIGACGBJEGMJNPOHMJEACKBPMJOO() => OnError();
        #endregion
	}
}
