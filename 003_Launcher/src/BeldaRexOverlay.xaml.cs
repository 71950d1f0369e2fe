/*
 * Overlay panel that points its hyperlink at a resource-defined address when built, hands link
 * clicks to HyperlinkHelper, and asks its host to close it through the CloseOverlayRequest
 * callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Launcher.Service;
using Launcher.Properties;

namespace Launcher
{
    public partial class BeldaRexOverlay : UserControl
    {
        public BeldaRexOverlay()
        {
            InitializeComponent();

            // This must follow InitializeComponent, because that call assigns the
            // hyperlink_GetClientKey field from the XAML markup.
            hyperlink_GetClientKey.NavigateUri = new Uri(Properties.Resources.txt_HypLink_PropPartners);
        }
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            HyperlinkHelper.StartUriProccess(e.Uri);
        }
        private void btn_Close(object sender, RoutedEventArgs e)
        {
            CloseOverlayRequest?.Invoke(this);
        }

        /// <summary>
        /// The field stays null until the host assigns it, so without a subscriber the close button
        /// does nothing. The callback receives this overlay as its argument.
        /// </summary>
        public Action<object> CloseOverlayRequest;
    }
}
