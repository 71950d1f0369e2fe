/*
 * Code-behind for a card-style control that holds a header, icon, body, button text, link target
 * and a few layout settings as dependency properties, and opens the link when its action button is
 * clicked. The five content properties invalidate measure and render whenever they change. The
 * styling properties use plain metadata with fixed defaults. Besides storing properties, the only
 * behaviour is the click handler, which does nothing until NavigateUri is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Launcher.Service;

namespace Launcher.Controls
{
    public partial class PropButton : UserControl
    {
        /// <summary>
        /// The content properties share metadata with a null default and AffectsRender |
        /// AffectsMeasure, so assigning any new value makes WPF re-measure and redraw the control.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            nameof(Header),
            typeof(string),
            typeof(PropButton),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            nameof(Icon),
            typeof(ImageSource),
            typeof(PropButton),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));
        
        public static readonly DependencyProperty BodyTextProperty = DependencyProperty.Register(
            nameof(BodyText),
            typeof(object),
            typeof(PropButton),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty ButtonTextProperty = DependencyProperty.Register(
            nameof(ButtonText),
            typeof(string),
            typeof(PropButton),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty NavigateUriProperty = DependencyProperty.Register(
            nameof(NavigateUri),
            typeof(Uri),
            typeof(PropButton),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// The styling properties use plain PropertyMetadata, so changing them sets no layout
        /// flags. Their defaults are a null tooltip, CanToolTip false, TopMarginIco 16, MarginInfo
        /// with only a top margin of 8, and TitleFontSize 18.
        /// </summary>
        public static DependencyProperty ToolTipProperty = DependencyProperty.Register(nameof(ToolTip), typeof(string), typeof(PropButton), new PropertyMetadata());
        public static DependencyProperty CanToolTipProperty = DependencyProperty.Register(nameof(CanToolTip), typeof(bool), typeof(PropButton), new PropertyMetadata(false));
        public static DependencyProperty TopMarginIcoProperty = DependencyProperty.Register(nameof(TopMarginIco), typeof(double), typeof(PropButton), new PropertyMetadata(16d));
        public static DependencyProperty MarginInfoProperty = DependencyProperty.Register(nameof(MarginInfo), typeof(Thickness), typeof(PropButton), new PropertyMetadata(new Thickness(0, 8, 0, 0)));
        public static DependencyProperty TitleFontSizeProperty = DependencyProperty.Register(nameof(TitleFontSize), typeof(double), typeof(PropButton), new PropertyMetadata(18d));

        public PropButton()
        {
            // Builds the visual tree from the paired XAML. This must run before any named element
            // inside it, such as the action button, exists.
            InitializeComponent();
        }

        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public string BodyText
        {
            get => (string)GetValue(BodyTextProperty);
            set => SetValue(BodyTextProperty, value);
        }

        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        public Uri NavigateUri
        {
            get => (Uri)GetValue(NavigateUriProperty);
            set => SetValue(NavigateUriProperty, value);
        }
        
        /// <summary>
        /// Declared with new, so it hides the inherited FrameworkElement.ToolTip. Code typed as
        /// PropButton reads and writes this string property, while code typed as a base class still
        /// reaches the original object-valued ToolTip.
        /// </summary>
        public new string ToolTip
        {
            get => (string)GetValue(ToolTipProperty);
            set => SetValue(ToolTipProperty, value);
        }
        
        public bool CanToolTip
        {
            get => (bool)GetValue(CanToolTipProperty);
            set => SetValue(CanToolTipProperty, value);
        }
        
        public double TopMarginIco
        {
            get => (double)GetValue(TopMarginIcoProperty);
            set => SetValue(TopMarginIcoProperty, value);
        }
        
        public Thickness MarginInfo
        {
            get => (Thickness)GetValue(MarginInfoProperty);
            set => SetValue(MarginInfoProperty, value);
        }
        
        public double TitleFontSize
        {
            get => (double)GetValue(TitleFontSizeProperty);
            set => SetValue(TitleFontSizeProperty, value);
        }

        /// <summary>
        /// Passes NavigateUri to HyperlinkHelper.StartUriProccess. When no URI is set the click is
        /// ignored, so the button can be shown without a link.
        /// </summary>
        private void Btn_ActionButton_Click(object sender, RoutedEventArgs e)
        {
            if (NavigateUri != null)
                Launcher.Service.HyperlinkHelper.StartUriProccess(NavigateUri);
        }
    }
}
