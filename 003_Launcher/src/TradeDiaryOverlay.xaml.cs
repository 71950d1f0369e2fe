/*
 * Code-behind for a control with a registration hyperlink and a close button; whoever assigns
 * CloseOverlayRequest handles closing and receives this control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Launcher
{
    /// <summary>
    /// Логика взаимодействия для TradeDiaryOverlay.xaml
    /// </summary>
    public partial class TradeDiaryOverlay : UserControl
    {
        public System.Action<object> CloseOverlayRequest;

        public TradeDiaryOverlay()
        {
            InitializeComponent();

            // The target comes from a localized resource; new Uri throws UriFormatException if
            // that text is not an absolute URI, which fails construction.
            hyperlink_LogInTD.NavigateUri = new System.Uri(Properties.Resources.lcl_txt_TradeDiary_RegistrationDiaryLink);
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Service.HyperlinkHelper.StartUriProccess(e.Uri);
        }

        private void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no handler is assigned.
            CloseOverlayRequest?.Invoke(this);
        }
    }
}
