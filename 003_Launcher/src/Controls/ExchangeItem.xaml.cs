/*
 * A control that shows Text as a link; when the link asks to navigate, it opens the control's
 * NavigateUri through HyperlinkHelper.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Launcher.Service;

namespace Launcher.Controls
{
    public partial class ExchangeItem : UserControl
    {
        public static DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(ExchangeItem), new PropertyMetadata());

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static DependencyProperty NavigateUriProperty =
            DependencyProperty.Register("NavigateUri", typeof(Uri), typeof(ExchangeItem), new PropertyMetadata());

        public Uri NavigateUri
        {
            get => (Uri)GetValue(NavigateUriProperty);
            set => SetValue(NavigateUriProperty, value);
        }

        public ExchangeItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Uses the control's NavigateUri, not e.Uri, and does nothing while it is null; e.Handled
        /// is not set.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            if (NavigateUri != null)
            {
                HyperlinkHelper.StartUriProccess(NavigateUri);
            }
        }
    }
}
