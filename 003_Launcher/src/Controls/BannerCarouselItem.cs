using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Launcher.Service;

namespace Launcher.Controls
{
    /// <summary>
    /// One slide of the BannerButton carousel: shows the picture at UriSource and opens
    /// NavigateUri when clicked.
    /// </summary>
    public class BannerCarouselItem : Image
    {
        #region Fields
        private Uri m_uriSource;
        #endregion

        public BannerCarouselItem()
        {
            Cursor = Cursors.Hand;
            // The click acts on button release.
            MouseLeftButtonUp += OnMouseLeftButtonUp;
        }

        #region Properties
        public Uri UriSource
        {
            get { return m_uriSource; }
            set
            {
                m_uriSource = value;
                // Null clears the picture. Any other value builds a new BitmapImage from the
                // address every time it is set.
                Source = value == null ? null : new BitmapImage(value);
            }
        }

        public Uri NavigateUri { get; set; }
        #endregion

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Without NavigateUri the slide still shows the hand cursor, but a click does nothing.
            if (NavigateUri != null)
            {
                HyperlinkHelper.StartUriProccess(NavigateUri);
            }
        }
    }
}
