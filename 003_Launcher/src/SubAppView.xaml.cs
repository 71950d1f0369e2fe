/*
 * Code-behind for a control that represents one sub-application. It exposes bindable properties
 * for overlay settings, extra content and URLs, and turns button clicks into callbacks that the
 * owner assigns. Launch clicks are sorted by the button that raised them into one of five launch
 * delegates, each called with the view itself so the owner knows which card was clicked. Info and
 * settings clicks pass the matching overlay settings through OverlayRequest. Hovering over the
 * control shows a row of special buttons, which collapse again when the pointer leaves.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Launcher
{
    /// <summary>
    /// Логика взаимодействия для SubAppView.xaml
    /// </summary>
    public partial class SubAppView : UserControl
    {
        /// <summary>
        /// Registered with AffectsMeasure and AffectsRender, so assigning new settings invalidates
        /// layout and redraws the control; the default is null. Btn_Click_UI passes this value when
        /// the info button is clicked.
        /// </summary>
        public static readonly DependencyProperty AboutOverlayContentProperty =
           DependencyProperty.Register("AboutOverlayContent", typeof(SubAppOverlaySettings), typeof(SubAppView),
               new FrameworkPropertyMetadata(default(SubAppOverlaySettings), FrameworkPropertyMetadataOptions.AffectsMeasure |
               FrameworkPropertyMetadataOptions.AffectsRender));

        public SubAppOverlaySettings AboutOverlayContent
        {
            get
            {
                return (SubAppOverlaySettings)GetValue(AboutOverlayContentProperty);
            }

            set
            {
                SetValue(AboutOverlayContentProperty, value);
            }
        }

        /// <summary>
        /// Same metadata as the about overlay; Btn_Click_UI passes this value when the settings
        /// button is clicked.
        /// </summary>
        public static readonly DependencyProperty SettingsOverlayContentProperty =
         DependencyProperty.Register("SettingsOverlayContent", typeof(SubAppOverlaySettings), typeof(SubAppView),
             new FrameworkPropertyMetadata(default(SubAppOverlaySettings), FrameworkPropertyMetadataOptions.AffectsMeasure |
             FrameworkPropertyMetadataOptions.AffectsRender));

        public SubAppOverlaySettings SettingsOverlayContent
        {
            get
            {
                return (SubAppOverlaySettings)GetValue(SettingsOverlayContentProperty);
            }

            set
            {
                SetValue(SettingsOverlayContentProperty, value);
            }
        }

        /// <summary>
        /// Typed as object so any content can be supplied; it is null by default, and a change
        /// remeasures and redraws the control.
        /// </summary>
        public static readonly DependencyProperty AdditionalContentProperty =
          DependencyProperty.Register("AdditionalContent", typeof(object), typeof(SubAppView),
              new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure |
              FrameworkPropertyMetadataOptions.AffectsRender));

        public object AdditionalContent
        {
            get
            {
                return GetValue(AdditionalContentProperty);
            }

            set
            {
                SetValue(AdditionalContentProperty, value);
            }
        }
        /// <summary>
        /// Null by default; like the other properties here, a change triggers both a remeasure and
        /// a redraw.
        /// </summary>
        public static readonly DependencyProperty UrlContentProperty =
        DependencyProperty.Register("UrlContent", typeof(string), typeof(SubAppView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure |
            FrameworkPropertyMetadataOptions.AffectsRender));

        public string UrlContent
        {
            get
            {
                return (string)GetValue(UrlContentProperty);
            }

            set
            {
                SetValue(UrlContentProperty, value);
            }
        }


        public static readonly DependencyProperty AdditionalUrlContentProperty =
        DependencyProperty.Register("AdditionalUrlContent", typeof(string), typeof(SubAppView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure |
            FrameworkPropertyMetadataOptions.AffectsRender));

        public string AdditionalUrlContent
        {
            get
            {
                return (string)GetValue(AdditionalUrlContentProperty);
            }

            set
            {
                SetValue(AdditionalUrlContentProperty, value);
            }
        }

        /// <summary>
        /// Declared on this control with a transparent default and AffectsRender only, so a new
        /// brush causes a redraw without a layout pass.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty =
       DependencyProperty.Register(nameof(Background), typeof(Brush), typeof(SubAppView),
           new FrameworkPropertyMetadata(Brushes.Transparent, FrameworkPropertyMetadataOptions.AffectsRender));


        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }
        /// <summary>
        /// These are public delegate fields rather than events: the owner assigns them, and plain
        /// assignment replaces any earlier handler. Each is invoked with the null-conditional
        /// operator, so a click on a button whose delegate is unassigned does nothing.
        /// </summary>
        public Action<object> LaunchRequest;
        public Action<object> LaunchBetaRequest;
        public Action<object> LaunchAlphaRequest;
        public Action<object> LaunchOldRequest;
        public Action<object> UpdateRequest;
        public Action<object> AdditionalLaunchRequest;
        /// <summary>
        /// Receives the clicked button as sender, plus the overlay settings to show.
        /// </summary>
        public Action<object, SubAppOverlaySettings> OverlayRequest;

        /// <summary>
        /// The hover handlers are attached to the whole control, so entering any part of it reveals
        /// the special buttons.
        /// </summary>
        public SubAppView()
        {
            InitializeComponent();
            MouseEnter += Btn_MouseEnter;
            MouseLeave += Btn_MouseLeave;

        }

        /// <summary>
        /// Compares e.OriginalSource, the element that raised the routed Click, against named
        /// buttons, so one handler can serve all of them. Eight buttons, including the vertical and
        /// update-block variants, map to the main launch, two map to the old version, and one each
        /// maps to the additional, alpha and beta launches. A source that matches none of them
        /// raises nothing.
        /// </summary>
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == cntrl_LaunchButton
                || e.OriginalSource == cntrl_FirstLaunchButton
                || e.OriginalSource == cntrl_GhostLaunchButton
                || e.OriginalSource == cntrl_LaunchButton_UpdateBlock
                || e.OriginalSource == cntrl_LaunchButton_UpdateBlock_Vertical
                || e.OriginalSource == cntrl_LaunchButton_FirstVersion_Vertical
                || e.OriginalSource == cntrl_ButtonLaunch_Release
                || e.OriginalSource == cntrl_LaunchButton_FirstVersion)
            {
                LaunchRequest?.Invoke(this);
            }
            if (e.OriginalSource == cntrl_LaunchButton_SecondVersion
                || e.OriginalSource == cntrl_LaunchButton_SecondVersion_Vertical)
            {
                LaunchOldRequest?.Invoke(this);
            }
            if (e.OriginalSource == cntrl_SecondLaunchButton)
            {
                AdditionalLaunchRequest?.Invoke(this);
            }
            if (e.OriginalSource == cntrl_ButtonLaunch_Alpha)
            {
                LaunchAlphaRequest?.Invoke(this);
            }
            if (e.OriginalSource == cntrl_ButtonLaunch_Beta)
            {
                LaunchBetaRequest?.Invoke(this);
            }

        }

        /// <summary>
        /// Unlike Btn_Click, this passes the handler's sender rather than the view. Only the info
        /// and settings buttons are handled; any other source is ignored.
        /// </summary>
        private void Btn_Click_UI(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == cntrl_InfoButton)
            { 
                OverlayRequest?.Invoke(sender, AboutOverlayContent);
            }
            else if (e.OriginalSource == cntrl_SettingsButton)
            {
                OverlayRequest?.Invoke(sender, SettingsOverlayContent);
            }
        }

        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            UpdateRequest?.Invoke(this);
        }
        /// <summary>
        /// Collapsed rather than Hidden, so the special buttons also give up their layout space
        /// while the pointer is away.
        /// </summary>
        private void Btn_MouseLeave(object sender, MouseEventArgs e)
        {
            UGrd_SpecialButtons.Visibility = Visibility.Collapsed;
        }

        private void Btn_MouseEnter(object sender, MouseEventArgs e)
        {
            UGrd_SpecialButtons.Visibility = Visibility.Visible;
        }
    }
}
