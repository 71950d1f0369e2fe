/*
 * A WPF templated control that shows an overlay bubble. The bubble has a body supplied by its
 * template, a triangular tail drawn in OnRender, an alert strip that shows one of three icons, and
 * text converted from a small markdown subset into TextBlock inlines. The constructor binds
 * AlertType two-way to the settings object's Alert, so a change on either side reaches
 * OnAlertTypeChanged and then DisplayAlert. Setting Text runs ConvertMarkdown, which publishes a
 * freshly built TextBlock through TextMarkdown. OnApplyTemplate has to run before alerts appear or
 * the tail is drawn, because DisplayAlert does nothing while template parts are missing and
 * OnRender reads the body grid's height.
 */
#region

using OverlaySystem.Enums;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Xaml;

#endregion

namespace OverlaySystem
{
    /// <summary>
    /// Implements INotifyPropertyChanged so that the binding path OverlaySettings.Alert resolves
    /// again whenever the OverlaySettings property is given a new object.
    /// </summary>
    public class OverlayControl : Control, INotifyPropertyChanged
    {
        /// <summary>
        /// Template part PATH_Body. OnRender uses its ActualHeight to decide how tall the tail
        /// triangle is.
        /// </summary>
        private Grid body;
        /// <summary>
        /// Optional template part PATH_Btn. It is wired to Btn_Click only when the template
        /// supplies it.
        /// </summary>
        private Button button;
        private Border _AlertBorder;
        private TextBlock _AlertTextBlock;
        private Image _AlertImage_Info;
        private Image _AlertImage_Warning;
        private Image _AlertImage_Error;

        /// <summary>
        /// Width of the tail triangle. The apex offset 11 in OnRender, the Middle offset and the 22
        /// / 2 in MarginTailCenter are literals equal to half of this width, so they must change
        /// together with it.
        /// </summary>
        public const double TailWidth = 22;

        /// <summary>
        /// These two fields and the matching SolidColorBrush properties hide Control's Background
        /// and Foreground. They are separate registrations owned by OverlayControl, so setting
        /// Background through a Control-typed reference writes the base property and not this one.
        /// </summary>
        public static DependencyProperty BackgroundProperty;
        public static DependencyProperty ForegroundProperty;
        public static DependencyProperty BackgroundButtonProperty;
        public static DependencyProperty BackgroundHoverProperty;
        public static DependencyProperty BackgroundPressedProperty;

        public static DependencyProperty OverlayContentProperty;
        public static DependencyProperty FontFamilyProperty;
        public static DependencyProperty PositionProperty;
        public static DependencyProperty TextProperty;
        public static DependencyProperty TailMarginProperty;
        public static DependencyProperty TailPositionProperty;
        public static DependencyProperty BodyPositionProperty;
        public static DependencyProperty AlertTypeProperty;
        public static readonly DependencyProperty TextMarkdownProperty;

        /// <summary>
        /// Raised at the end of every OnRender pass, after the tail has been drawn.
        /// </summary>
        public event OnControlRenderHandler OnControlRender;

        /// <summary>
        /// Static, so a single handler serves every OverlayControl instance. It is called off the
        /// UI thread, so a handler that touches UI objects must go through their dispatcher.
        /// </summary>
        public static Action<string> StartingUriProccess;

        /// <summary>
        /// Registers every dependency property once per type. AffectsRender on the brush, tail and
        /// alert metadata makes a change invalidate rendering, so OnRender redraws the tail with
        /// the new values. The style-key override makes WPF look up a default style keyed by this
        /// type, and that style supplies the named parts OnApplyTemplate expects.
        /// </summary>
        static OverlayControl()
        {
            BackgroundProperty = DependencyProperty.Register("Background",
                typeof(SolidColorBrush), typeof(OverlayControl), new FrameworkPropertyMetadata(Brushes.White)
                {
                    AffectsRender = true
                });
            ForegroundProperty = DependencyProperty.Register("Foreground",
                typeof(SolidColorBrush), typeof(OverlayControl), new FrameworkPropertyMetadata(Brushes.Black)
                {
                    AffectsRender = true
                });
            BackgroundButtonProperty = DependencyProperty.Register("BackgroundButton",
                typeof(SolidColorBrush), typeof(OverlayControl), new FrameworkPropertyMetadata(Brushes.White)
                {
                    AffectsRender = true
                });
            BackgroundHoverProperty = DependencyProperty.Register("BackgroundHover",
                typeof(SolidColorBrush), typeof(OverlayControl), new FrameworkPropertyMetadata(Brushes.Black)
                {
                    AffectsRender = true
                });
            BackgroundPressedProperty = DependencyProperty.Register("BackgroundPressed",
                typeof(SolidColorBrush), typeof(OverlayControl), new FrameworkPropertyMetadata(Brushes.Black)
                {
                    AffectsRender = true
                });

            OverlayContentProperty = DependencyProperty.Register("OverlayContent",
                typeof(object), typeof(OverlayControl), new PropertyMetadata());
            FontFamilyProperty = DependencyProperty.Register("FontFamily",
                typeof(FontFamily), typeof(OverlayControl), new PropertyMetadata());
            PositionProperty = DependencyProperty.Register("Position",
                typeof(ArrowPositionOverlay),
                typeof(OverlayControl),
                new PropertyMetadata());
            // OnBodyTextChanged runs only when the value actually changes, so the default null
            // value builds no TextBlock until Text is first set.
            TextProperty = DependencyProperty.Register("Text",
                typeof(string), typeof(OverlayControl), new PropertyMetadata(OnBodyTextChanged));
            // Default 16 is the tail's horizontal distance from the side edge it is anchored to.
            // With this default, MarginTailCenter is 16 + 11 = 27.
            TailMarginProperty = DependencyProperty.Register("TailMargin",
                typeof(double), typeof(OverlayControl), new FrameworkPropertyMetadata(16.0)
                {
                    AffectsRender = true
                });
            TailPositionProperty = DependencyProperty.Register("TailPosition",
                typeof(ArrowPositionOverlay), typeof(OverlayControl), new FrameworkPropertyMetadata()
                {
                    AffectsRender = true
                });
            BodyPositionProperty = DependencyProperty.Register("BodyPosition",
                typeof(BodyPosition), typeof(OverlayControl), new FrameworkPropertyMetadata()
                {
                    AffectsRender = true
                });
            // The callback also fires when the two-way binding pushes a new Alert value from the
            // settings object.
            AlertTypeProperty = DependencyProperty.Register("AlertType",
                typeof(AlertType), typeof(OverlayControl), new FrameworkPropertyMetadata(OnAlertTypeChanged)
                {
                    AffectsRender = true
                });
            // Holds the TextBlock built by ConvertMarkdown. It is registered with Register, yet it
            // also gets Get/Set static accessors in the style of an attached property.
            TextMarkdownProperty = DependencyProperty.Register("TextMarkdown",
                typeof(object), typeof(OverlayControl), new PropertyMetadata());


            DefaultStyleKeyProperty.OverrideMetadata(typeof(OverlayControl),
                new FrameworkPropertyMetadata(typeof(OverlayControl)));
        }

        /// <summary>
        /// A null settings argument is replaced by a new OverlaySettings, so Btn_Click and the
        /// Alert binding always have an object to work with. Id is the 32-bit hash code of a fresh
        /// Guid.
        /// </summary>
        public OverlayControl(IOverlaySettings settings)
        {
            Id = Guid.NewGuid().GetHashCode();

            if (settings == null)
            {
                OverlaySettings = new OverlaySettings();
            }
            else
            {
                OverlaySettings = settings;
            }

            // The binding is set in the constructor, before any template exists. A value that
            // arrives early reaches DisplayAlert, which returns without effect, and
            // OnApplyTemplate applies that value later. UpdateSourceTrigger.PropertyChanged writes
            // every AlertType assignment back to the settings object at once.
            var alert_type_binding = new System.Windows.Data.Binding
            {
                Source = this,
                Path = new PropertyPath("OverlaySettings.Alert"),
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            };
            System.Windows.Data.BindingOperations.SetBinding(this, AlertTypeProperty, alert_type_binding);
        }

        /// <summary>
        /// Caches the template parts by name. The alert border, its text block and all three icons
        /// are required, and a missing one throws XamlParseException. The body and the button are
        /// not checked here.
        /// </summary>
        public override void OnApplyTemplate()
        {
            body = GetTemplateChild("PATH_Body") as Grid;
            button = GetTemplateChild("PATH_Btn") as Button;
            _AlertBorder = GetTemplateChild("PATH_Alerts") as Border;
            _AlertTextBlock = GetTemplateChild("PATH_TxtBlckAlert") as TextBlock;
            _AlertImage_Info = this.GetTemplateChild("PATH_ImageAlert_Info") as Image;
            _AlertImage_Warning = this.GetTemplateChild("PATH_ImageAlert_Warning") as Image;
            _AlertImage_Error = this.GetTemplateChild("PATH_ImageAlert_Error") as Image;


            if (_AlertBorder == null)
            {
                throw new XamlParseException("Не удалост найти объект с именем PATH_Alerts");
            }

            if (_AlertTextBlock == null)
            {
                throw new XamlParseException("Не удалост найти объект с именем PATH_TxtBlckAlert");
            }

            if (_AlertImage_Info == null || _AlertImage_Warning == null || _AlertImage_Error == null)
            {
                throw new XamlParseException(
                    "Не удалост найти один из объектов _AlertImage_Info; _AlertImage_Warning; _AlertImage_Error");
            }

            // Applies any AlertType that was set before the template parts existed, because the
            // earlier callback could not show it.
            DisplayAlert(AlertType);

            if (button != null)
            {
                button.Click += Btn_Click;
            }
        }

        public SolidColorBrush Background
        {
            get => (SolidColorBrush)GetValue(BackgroundProperty);
            set => SetValue(BackgroundProperty, value);
        }

        public SolidColorBrush Foreground
        {
            get => (SolidColorBrush)GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }

        public SolidColorBrush BackgroundButton
        {
            get => (SolidColorBrush)GetValue(BackgroundButtonProperty);
            set => SetValue(BackgroundButtonProperty, value);
        }

        public SolidColorBrush BackgroundHover
        {
            get => (SolidColorBrush)GetValue(BackgroundHoverProperty);
            set => SetValue(BackgroundHoverProperty, value);
        }

        public SolidColorBrush BackgroundPressed
        {
            get => (SolidColorBrush)GetValue(BackgroundPressedProperty);
            set => SetValue(BackgroundPressedProperty, value);
        }

        /// <summary>
        /// Raising PropertyChanged here makes the constructor's binding detach from the old
        /// settings object and read Alert from the new one.
        /// </summary>
        public IOverlaySettings OverlaySettings
        {
            get => _OverlaySettings;
            set
            {
                _OverlaySettings = value;
                OnPropertyChanged("OverlaySettings");
            }
        }

        private IOverlaySettings _OverlaySettings = new OverlaySettings();

        public object OverlayContent
        {
            get => GetValue(OverlayContentProperty);
            set => SetValue(OverlayContentProperty, value);
        }

        public FontFamily FontFamily
        {
            get => (FontFamily)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        public ArrowPositionOverlay Position
        {
            get => (ArrowPositionOverlay)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public double TailMargin
        {
            get => (double)GetValue(TailMarginProperty);
            set => SetValue(TailMarginProperty, value);
        }

        public ArrowPositionOverlay TailPosition
        {
            get => (ArrowPositionOverlay)GetValue(TailPositionProperty);
            set => SetValue(TailPositionProperty, value);
        }

        public BodyPosition BodyPosition
        {
            get => (BodyPosition)GetValue(BodyPositionProperty);
            set => SetValue(BodyPositionProperty, value);
        }

        public AlertType AlertType
        {
            get => (AlertType)GetValue(AlertTypeProperty);
            set => SetValue(AlertTypeProperty, value);
        }

        /// <summary>
        /// Static property-changed callback. It does nothing when the sender is not an
        /// OverlayControl.
        /// </summary>
        public static void OnAlertTypeChanged(DependencyObject dependency, DependencyPropertyChangedEventArgs args)
        {
            var obj = dependency as OverlayControl;
            obj?.DisplayAlert((AlertType)args.NewValue);
        }

        /// <summary>
        /// Static accessor pair for TextMarkdown that works on any DependencyObject.
        /// </summary>
        public static void SetTextMarkdown(DependencyObject element, string value)
        {
            element.SetValue(TextMarkdownProperty, value);
        }

        public static object GetTextMarkdown(DependencyObject element)
        {
            return element.GetValue(TextMarkdownProperty);
        }

        public object TextMarkdown
        {
            get => GetValue(TextMarkdownProperty);
            set => SetValue(TextMarkdownProperty, value);
        }

        /// <summary>
        /// Distance from the anchored side to the tail apex, TailMargin plus half the tail width.
        /// Integer 22 / 2 is exactly 11, so TailMargin 16 gives 27.
        /// </summary>
        public double MarginTailCenter => TailMargin + (22 / 2);

        /// <summary>
        /// A null new value becomes an empty string, which gives an empty TextBlock rather than an
        /// exception.
        /// </summary>
        public static void OnBodyTextChanged(DependencyObject dependency, DependencyPropertyChangedEventArgs args)
        {
            var obj = dependency as OverlayControl;
            obj?.ConvertMarkdown(args.NewValue?.ToString() ?? string.Empty);
        }

        /// <summary>
        /// Passes the control itself to the settings callback. It does nothing when either
        /// OverlaySettings or ButtonAction is null.
        /// </summary>
        public void Btn_Click(object sender, RoutedEventArgs e)
        {
            OverlaySettings?.ButtonAction?.Invoke(this);
        }

        /// <summary>
        /// Runs on a thread-pool task, so Process.Start does not stall the UI. StartingUriProccess
        /// is called first, on that same background thread.
        /// </summary>
        public static void StartUriProccess(string uri_string)
        {
            Action dlg = () =>
            {
                StartingUriProccess?.Invoke(uri_string);
                Process.Start(new ProcessStartInfo(uri_string) { UseShellExecute = true });
            };
            System.Threading.Tasks.Task.Run(() =>
            {
                // Exceptions from the callback or from Process.Start are observed here and
                // discarded.
                try
                {
                    dlg();
                }
                catch (Exception) { }
            });
        }

        /// <summary>
        /// A null Uri forwards null. The callback still receives it, and any exception from
        /// starting the process is discarded inside the task.
        /// </summary>
        public static void StartUriProccess(Uri uri) => StartUriProccess(uri?.ToString());

        public int Id;

        /// <summary>
        /// Draws only the tail; the body comes from the template. The tail fills the vertical gap
        /// between the body and the control's edge.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            var size = RenderSize;
            // Half of the height the body leaves unused. For example, a RenderSize height of 100
            // and a body height of 78 give clrate = 11.
            var clrate = (size.Height - body.ActualHeight) / 2;

            double x = 0;
            var active = true;

            // Left anchors the tail near the right edge and Right near the left edge. With width
            // 200 and TailMargin 16, Left gives x = 162, Right gives x = 16 and Middle gives x =
            // 89.
            switch (TailPosition)
            {
                case ArrowPositionOverlay.Left:
                    x = size.Width - (TailMargin + TailWidth);
                    break;
                case ArrowPositionOverlay.Right:
                    x = 0 + TailMargin;
                    break;
                case ArrowPositionOverlay.Middle:
                    x = (size.Width / 2) - 11;
                    break;
                default:
                    active = false;
                    break;
            }

            var pathFigure = new PathFigure();

            var point1 = new Point(x, clrate);
            // Triangle for a body below the tail. Its base lies at y = clrate along the body's top
            // and its apex is at y = 0, so the tail points up.
            PathSegment[] line1 =
            {
                new LineSegment(new Point(x + 11, 0), true),
                new LineSegment(new Point(x + TailWidth, clrate), true)
            };

            var point2 = new Point(x, size.Height - clrate);
            // Mirror image for a body above the tail. The base lies at height − clrate and the
            // apex touches the bottom edge, so the tail points down.
            PathSegment[] line2 =
            {
                new LineSegment(new Point(x + 11, size.Height), true),
                new LineSegment(new Point(x + TailWidth, size.Height - clrate), true)
            };

            switch (BodyPosition)
            {
                case BodyPosition.Bottom:
                    pathFigure = new PathFigure(point1, line1, true);
                    break;
                case BodyPosition.Upper:
                    pathFigure = new PathFigure(point2, line2, true);
                    break;
                default:
                    pathFigure = null;
                    break;
            }

            // The figure is closed and filled with this control's Background brush, with no
            // outline pen. An unrecognised TailPosition draws no tail.
            if (active)
            {
                var pathGeometry = new PathGeometry(new PathFigure[] { pathFigure });
                dc.DrawGeometry(Background, null, pathGeometry);
            }

            OnControlRender?.Invoke();
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        private void ConvertMarkdown(string messageText)
        {
            var links = Regex.Matches(messageText, @"\[.*?\]\(.*?\)").Cast<Match>().Select(m => m.Value).ToArray();
            var bold = Regex.Matches(messageText, @"\*\*.*?\*\*").Cast<Match>().Select(m => m.Value).ToArray();
            var tag_text16 = Regex.Matches(messageText, @"\#\#.*?\#\#").Cast<Match>().Select(m => m.Value).ToArray();
            var txt = messageText;
            // Replace rewrites every occurrence of a token, so a token that appears twice gets
            // wrapped twice. The extra markers only create empty pieces, which RemoveEmptyEntries
            // drops. A literal ";;" in the input also splits the text.
            foreach (var link in links.Concat(bold).Concat(tag_text16).ToArray())
            {
                txt = txt.Replace(link, ";;" + link + ";;");
            }

            var words_split = txt.Split(new[] { ";;" }, StringSplitOptions.RemoveEmptyEntries);
            var textBlock = new TextBlock();
            {
                textBlock.Inlines.Clear();
                foreach (var word in words_split)
                {
                    // The checks run in a fixed order, link first, then bold, then heading, then
                    // plain. The greedy \(.*\) captures everything from the first "(" to the last
                    // ")" of the piece.
                    var match = Regex.Match(word, @"\[([^\[]+)\](\(.*\))");
                    var match_bold = Regex.Match(word, @"\*\*.*?\*\*");
                    var match16 = Regex.Match(word, @"\#\#.*?\#\#");
                    if (match.Success)
                    {
                        // This pattern is unanchored, so it succeeds if a scheme of ftp, http or
                        // https appears anywhere in the captured "(...)" text, or a "/", or any
                        // two characters followed by "/" (the dots are not escaped).
                        var match2 =
                            Regex.Match(match.Groups[2].Value,
                                @"(((ftp|http|https):\/\/)|(\/)|(..\/))(\w+:{0,1}\w*@)?(\S+)(:[0-9]+)?(\/|\/([\w#!:.?+=&%@!\-\/]))?");
                        if (match2.Success)
                        {
                            // Every parenthesis is stripped from the target. RelativeOrAbsolute
                            // accepts both absolute addresses and forms like "/docs".
                            var hyper =
                                new Hyperlink(new Run(match.Groups[1].Value))
                                {
                                    NavigateUri =
                                        new Uri(match.Groups[2].Value.Replace("(", "").Replace(")", ""), UriKind.RelativeOrAbsolute)
                                };
                            // The TextBlock is not hosted in a navigation frame, so a click raises
                            // RequestNavigate. The handler hands the URI to the background
                            // launcher instead.
                            hyper.RequestNavigate += (sender, args) =>
                            {
                                StartUriProccess(args.Uri);
                            };
                            textBlock.Inlines.Add(hyper);
                        }
                        else
                        {
                            // A target the pattern rejects keeps its link text as plain text.
                            textBlock.Inlines.Add(new Run(match.Groups[1].Value) { FontSize = 16 });
                        }
                    }
                    else
                    {
                        if (match_bold.Success)
                        {
                            // Every "**" in the piece is removed and the rest is shown bold at the
                            // default size.
                            var run_bold = new Run(word.Replace("**", string.Empty))
                            { FontWeight = FontWeights.Bold };
                            textBlock.Inlines.Add(run_bold);
                        }
                        else
                        {
                            if (match16.Success)
                            {
                                // Headings drop every "##" and are shown bold at 20, larger than
                                // the 16 used for plain text.
                                var run = new Run(word.Replace("##", string.Empty))
                                { FontWeight = FontWeights.Bold, FontSize = 20 };
                                textBlock.Inlines.Add(run);
                            }
                            else
                            {
                                var run2 = new Run(word)
                                { FontSize = 16 };
                                textBlock.Inlines.Add(run2);
                            }
                        }
                    }
                }

                // A new TextBlock is built on every Text change and replaces the previous value.
                // Nothing from the old block is reused.
                TextMarkdown = textBlock;
            }
        }

        /// <summary>
        /// Returns early until all alert parts are cached, which is why OnApplyTemplate calls it
        /// again. Error, Warning and Info each show exactly their own icon plus the border, while
        /// None hides every icon and the border.
        /// </summary>
        public void DisplayAlert(AlertType alertType)
        {
            if (_AlertBorder == null
                || _AlertImage_Info == null
                || _AlertImage_Warning == null
                || _AlertImage_Error == null
                || _AlertTextBlock == null)
            {
                return;
            }

            switch (alertType)
            {
                case AlertType.None:
                    _AlertImage_Info.Visibility = Visibility.Collapsed;
                    _AlertImage_Warning.Visibility = Visibility.Collapsed;
                    _AlertImage_Error.Visibility = Visibility.Collapsed;
                    _AlertBorder.Visibility = Visibility.Collapsed;
                    break;
                case AlertType.Error:
                    _AlertImage_Info.Visibility = Visibility.Collapsed;
                    _AlertImage_Warning.Visibility = Visibility.Collapsed;
                    _AlertImage_Error.Visibility = Visibility.Visible;
                    _AlertBorder.Visibility = Visibility.Visible;
                    break;
                case AlertType.Warning:
                    _AlertImage_Info.Visibility = Visibility.Collapsed;
                    _AlertImage_Warning.Visibility = Visibility.Visible;
                    _AlertImage_Error.Visibility = Visibility.Collapsed;
                    _AlertBorder.Visibility = Visibility.Visible;
                    break;
                case AlertType.Info:
                    _AlertImage_Info.Visibility = Visibility.Visible;
                    _AlertImage_Warning.Visibility = Visibility.Collapsed;
                    _AlertImage_Error.Visibility = Visibility.Collapsed;
                    _AlertBorder.Visibility = Visibility.Visible;
                    break;
            }

            // This runs after every call that gets past the guard, including None and any value
            // the switch does not list. For such a value the icons and border keep their previous
            // visibility.
            _AlertTextBlock.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The handler takes no arguments, so subscribers cannot reach the DrawingContext used for
        /// the tail.
        /// </summary>
        public delegate void OnControlRenderHandler();
    }
}
