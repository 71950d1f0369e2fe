/*
 * Settings overlay with a bindable Header string, hyperlinks opened through HyperlinkHelper, and
 * two host callbacks. One button only closes the overlay. The other closes it and then asks the
 * host to open a location.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Launcher.Service;

namespace Launcher
{
    public partial class SettingsOverlay : UserControl
    {
        /// <summary>
        /// Header defaults to null. AffectsRender makes WPF re-render the control whenever the
        /// value changes.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(SettingsOverlay),
          new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public SettingsOverlay()
        {
            InitializeComponent();
        }
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            HyperlinkHelper.StartUriProccess(e.Uri);
        }
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
        /// <summary>
        /// Both callbacks receive this overlay as their argument. Either one may stay null, and a
        /// null callback is simply skipped.
        /// </summary>
        public Action<object> CloseOverlayRequest;
        public Action<object> OpenLocationRequest;
        private void btn_Close(object sender, RoutedEventArgs e) => CloseOverlayRequest?.Invoke(this);
        private void btn_DEXAZ_Click(object sender, RoutedEventArgs e)
        {
            // The close request fires before the location request, so the host removes this
            // overlay before it handles the new location.
            CloseOverlayRequest?.Invoke(this);
            OpenLocationRequest?.Invoke(this);
        }
    }
}
