/*
 * One referral block for binding, whose image follows the current theme. Only ImageUrl raises
 * change notifications, through SetLightTheme and SetDarkTheme. Other properties are plain, so
 * bound views won't see later edits to them.
 */
using System.ComponentModel;

namespace Launcher
{
    public class ReferralProgramViewModel : INotifyPropertyChanged
    {
        public int Id { get; set; }
        public int Priority { get; set; }
        public string Text { get; set; }
        public string Url { get; set; }
        public string LightImageUrl { get; set; }
        public string DarkImageUrl { get; set; }
        /// <summary>
        /// In dark mode, an empty or null DarkImageUrl falls back to LightImageUrl. In light mode,
        /// LightImageUrl is returned as is.
        /// </summary>
        public string ImageUrl 
        { 
            get 
            {
                if (_darkTheme && !string.IsNullOrEmpty(DarkImageUrl))
                    return DarkImageUrl;
                return LightImageUrl;
            }
        }
        public bool DefaultContent { get; set; }
        public string Category { get; set; }
        /// <summary>
        /// Result of the purchase check for Category.
        /// </summary>
        public bool Access { get; set; }
        public System.Windows.Media.Brush HeaderFont { get; set; }
        public System.Windows.Thickness HeaderMargin { get; set; }
        public System.Windows.Media.Brush BackgroundUriSource { get; set; }
        public System.Windows.Thickness BackgroundMargin { get; set; }
        /// <summary>
        /// Opens a link, and copies a text to the clipboard, for the block's buttons.
        /// </summary>
        public System.Action<string> OpenSite { get; set; }
        public System.Action<string> CopyText { get; set; }

        /// <summary>
        /// Starts false, so ImageUrl serves the light image until SetDarkTheme is called.
        /// </summary>
        private bool _darkTheme;

        public void SetLightTheme()
        {
            _darkTheme = false;
            // Notifies even if the theme did not change, so the binding re-reads ImageUrl anyway.
            OnPropertyChanged(nameof(ImageUrl));
        }
        public void SetDarkTheme()
        {
            _darkTheme = true;
            OnPropertyChanged(nameof(ImageUrl));
        }

        #region InotifyPropertyChanged members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// An empty name, the default, is taken by WPF binding as all properties changed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
