/*
 * A WPF user control that shows an overlay with a title, a body text and buttons, and turns the
 * body text from a small markup into formatted inlines. Setting Text runs OnBodyTextChanged, which
 * passes the new string to TextChanged. TextChanged builds a fresh TextBlock and stores it in
 * TextMarkdown, whose setter raises PropertyChanged so bindings to it are refreshed. Button clicks
 * are reported through the OverlayAction and CloseOverlayRequest delegates that the host assigns,
 * and links open through HyperlinkHelper.StartUriProccess.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using Launcher.Annotations;
using Launcher.Service;

namespace Launcher.Controls
{
    /// <summary>
    /// Interaction logic for Overlay.xaml
    /// </summary>
    public partial class Overlay : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Registered with empty metadata, so the default is null.
        /// </summary>
        public static DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(Overlay), new PropertyMetadata());

        /// <summary>
        /// Registered with empty metadata, so the default is false.
        /// </summary>
        public static DependencyProperty TitleHideProperty = DependencyProperty.Register(
            nameof(TitleHide), typeof(bool), typeof(Overlay), new PropertyMetadata());

        /// <summary>
        /// Every change to this property is routed to OnBodyTextChanged, which rebuilds
        /// TextMarkdown.
        /// </summary>
        public static DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string),
            typeof(Overlay),
            new PropertyMetadata(OnBodyTextChanged));

        public static DependencyProperty ButtonTextProperty =
            DependencyProperty.Register(nameof(ButtonText), typeof(string), typeof(Overlay), new PropertyMetadata());

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static DependencyProperty ButtonVisibilityProperty =
            DependencyProperty.Register(nameof(ButtonVisibility), typeof(bool), typeof(Overlay),
                new PropertyMetadata(false));

        /// <summary>
        /// Defaults to true, so the action button also asks the host to close the overlay unless
        /// this is turned off.
        /// </summary>
        public static DependencyProperty CloseOnActionProperty =
            DependencyProperty.Register(nameof(CloseOnAction), typeof(bool), typeof(Overlay),
                new PropertyMetadata(true));

        /// <summary>
        /// A plain field rather than a dependency property, so TextMarkdown raises its change
        /// notification by hand.
        /// </summary>
        private object _textMarkdown;

        public Overlay()
        {
            InitializeComponent();
        }
        
        public string Title
        {
            get => (string) GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public bool TitleHide
        {
            get => (bool) GetValue(TitleHideProperty);
            set => SetValue(TitleHideProperty, value);
        }

        public string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static void OnBodyTextChanged(DependencyObject dependency, DependencyPropertyChangedEventArgs args)
        {
            // A null new value becomes an empty string, so TextChanged never receives null, which
            // Regex.Matches would not accept.
            if (dependency is Overlay control) control.TextChanged(args.NewValue?.ToString() ?? string.Empty);
        }

        public object TextMarkdown
        {
            get => _textMarkdown;
            set
            {
                _textMarkdown = value;
                OnPropertyChanged();
            }
        }

        public string ButtonText
        {
            get => (string) GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        public bool ButtonVisibility
        {
            get => (bool) GetValue(ButtonVisibilityProperty);
            set => SetValue(ButtonVisibilityProperty, value);
        }

        public bool CloseOnAction
        {
            get => (bool) GetValue(CloseOnActionProperty);
            set => SetValue(CloseOnActionProperty, value);
        }

        /// <summary>
        /// These are public delegate fields, not events; if the host leaves them null, the clicks
        /// do nothing.
        /// </summary>
        public Action<object> OverlayAction;
        public Action<object> CloseOverlayRequest;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Passes the URI of a navigating hyperlink to the helper instead of letting WPF navigate.
        /// </summary>
        private void URLClick(object sender, RequestNavigateEventArgs e)
        {
            HyperlinkHelper.StartUriProccess(e.Uri);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            CloseOverlayRequest?.Invoke(this);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // The close request runs before the action, and the action still runs after it.
            if (CloseOnAction) CloseOverlayRequest?.Invoke(this);
            OverlayAction?.Invoke(this);
        }

        [NotifyPropertyChangedInvocator]
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            // CallerMemberName fills in the calling property's name, so TextMarkdown's setter
            // reports "TextMarkdown".
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void TextChanged(string value)
        {
            // Each lazy pattern finds one kind of span: a link "[text](target)", bold "**text**"
            // or a heading "##text##". Each span ends at the nearest closing marker.
            var matches0 = Regex.Matches(value, @"\[.*?\]\(.*?\)").Cast<Match>().Select(m => m.Value).ToArray();
            var matches1 = Regex.Matches(value, @"\*\*.*?\*\*").Cast<Match>().Select(m => m.Value).ToArray();
            var matches2 = Regex.Matches(value, @"\#\#.*?\#\#").Cast<Match>().Select(m => m.Value).ToArray();

            var txt = value;
            foreach (var match in matches0.Concat(matches1).Concat(matches2).ToArray())
                txt = txt.Replace(match, $";;{match};;");
            // RemoveEmptyEntries drops the empty pieces left between neighbouring spans or at the
            // ends of the text.
            var matchResults = txt.Split(new[] {";;"}, StringSplitOptions.RemoveEmptyEntries);

            var textBlock = new TextBlock();
            textBlock.Inlines.Clear();
            foreach (var result in matchResults)
            {
                // Each piece is tested as a link, then as bold, then as a heading, and the first
                // that matches wins. Group 1 is the link text, and group 2 is the target, greedy
                // and still in its parentheses.
                var urlMatch = Regex.Match(result, @"\[([^\[]+)\](\(.*\))");
                var boldMatch = Regex.Match(result, @"\*\*.*?\*\*");
                var fatMatch = Regex.Match(result, @"\#\#.*?\#\#");
                if (urlMatch.Success)
                {
                    // If the target does not match this pattern, the link text is kept as plain
                    // text.
                    if (Regex.Match(urlMatch.Groups[2].Value,
                        @"(((ftp|http|https):\/\/)|(\/)|(..\/))(\w+:{0,1}\w*@)?(\S+)(:[0-9]+)?(\/|\/([\w#!:.?+=&%@!\-\/]))?").Success)
                    {
                        // Group 2 keeps its parentheses, so they are stripped before building the
                        // Uri, which may be relative ("/x", "../x") as the pattern allows.
                        var link = new Hyperlink(new Run(urlMatch.Groups[1].Value))
                            {NavigateUri = new Uri(urlMatch.Groups[2].Value.Replace("(", "").Replace(")", ""), UriKind.RelativeOrAbsolute)};
                        // These inlines are built in code rather than XAML, so the navigation
                        // handler is attached here.
                        link.RequestNavigate += (sender, args) =>
                        {
                            HyperlinkHelper.StartUriProccess(args.Uri);
                        };
                        textBlock.Inlines.Add(link);
                    }
                    else
                    {
                        textBlock.Inlines.Add(new Run(urlMatch.Groups[1].Value));
                    }
                }
                else if (boldMatch.Success)
                {
                    // Every "**" in the piece is removed, so "**Hi**" is shown as a bold "Hi".
                    var boldRun = new Run(result.Replace("**", string.Empty)) {FontWeight = FontWeights.Bold};
                    textBlock.Inlines.Add(boldRun);
                }
                else if (fatMatch.Success)
                {
                    // "##Title##" is shown as "Title" in bold at size 20.
                    var boldRun = new Run(result.Replace("##", string.Empty))
                        {FontWeight = FontWeights.Bold, FontSize = 20};
                    textBlock.Inlines.Add(boldRun);
                }
                else
                {
                    // Text with no markup is added as a plain run.
                    var run = new Run(result);
                    textBlock.Inlines.Add(run);
                }
            }

            // Goes through the property setter so that PropertyChanged is raised for the new
            // TextBlock.
            TextMarkdown = textBlock;
        }
    }
}
