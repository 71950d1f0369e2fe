/*
 * Shows a single row of the newest real-time signals that fits the control's width. Each signal
 * shows its time, a clickable symbol and an up or down icon, and separators share the leftover
 * space between them. Rendering starts in OnRender, which runs when an AffectsRender property
 * changes or when an observable items source, hooked up in ItemsSourceChanged, raises
 * CollectionChanged. OnRender tries item counts from all of them downward:
 * TryCalculateElementWidth measures each candidate set through CalculateElementWidth and
 * GetTextBlockSize. The first count that fits goes to ShowItems, which fills ContentCollection
 * with CreateElement grids and CreateSeparator separators. ContentCollection is replaced on every
 * render and announced through PropertyChanged, so anything bound to it picks up the new set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Resources;
using System.Windows.Threading;
using Launcher.Service;

namespace Launcher.Controls;

public partial class SignalsViewer : UserControl, INotifyPropertyChanged
{
    public static DependencyProperty CountSignalsProperty = DependencyProperty.Register(
        nameof(CountSignals), typeof(int), typeof(SignalsViewer),
        new FrameworkPropertyMetadata(7) { AffectsRender = true });

    public int CountSignals
    {
        get { return (int)GetValue(CountSignalsProperty); }
        set { SetValue(CountSignalsProperty, value); }
    }

    public static DependencyProperty ReverseProperty = DependencyProperty.Register(
        nameof(Reverse), typeof(bool), typeof(SignalsViewer),
        new FrameworkPropertyMetadata(true) { AffectsRender = true });

    public bool Reverse
    {
        get { return (bool)GetValue(ReverseProperty); }
        set { SetValue(ReverseProperty, value); }
    }

    public static DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
        nameof(ItemsSource), typeof(IList), typeof(SignalsViewer),
        new FrameworkPropertyMetadata(new ObservableCollection<RealTimeSignalViewModel>(), ItemsSourceChanged)
            { AffectsRender = true });

    /// <summary>
    /// Moves the CollectionChanged subscription from the old collection to the new one, so adding
    /// or removing signals redraws the control. Unsubscribing the old collection stops it from
    /// redrawing a control it no longer feeds. Only
    /// ObservableCollection&lt;RealTimeSignalViewModel&gt; values are hooked; other IList values
    /// change the property but raise no redraws on their own edits.
    /// </summary>
    private static void ItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is SignalsViewer control)
        {
            if (e.NewValue is ObservableCollection<RealTimeSignalViewModel> || e.OldValue is ObservableCollection<RealTimeSignalViewModel>)
            {
                var newValue = e.NewValue as ObservableCollection<RealTimeSignalViewModel>;
                var oldValue = e.OldValue as ObservableCollection<RealTimeSignalViewModel>;
                if (newValue != null)
                    newValue.CollectionChanged += control.List_CollectionChanged;
                if (oldValue != null)
                    oldValue.CollectionChanged -= control.List_CollectionChanged;
            }
        }
    }

    /// <summary>
    /// Invalidating the visual forces OnRender to run again, which rebuilds ContentCollection from
    /// the current items.
    /// </summary>
    public void List_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        InvalidateVisual();
    }

    public IList ItemsSource
    {
        get { return (IList)GetValue(ItemsSourceProperty); }
        set { SetValue(ItemsSourceProperty, value); }
    }

    public static DependencyProperty TimeFontFamalyProperty = DependencyProperty.Register(
        nameof(TimeFontFamaly), typeof(FontFamily), typeof(SignalsViewer),
        new FrameworkPropertyMetadata() { AffectsRender = true });

    public FontFamily TimeFontFamaly
    {
        get { return (FontFamily)GetValue(TimeFontFamalyProperty); }
        set { SetValue(TimeFontFamalyProperty, value); }
    }

    public static DependencyProperty SymbolFontFamalyProperty = DependencyProperty.Register(
        nameof(SymbolFontFamaly), typeof(FontFamily), typeof(SignalsViewer),
        new FrameworkPropertyMetadata() { AffectsRender = true });

    public FontFamily SymbolFontFamaly
    {
        get { return (FontFamily)GetValue(SymbolFontFamalyProperty); }
        set { SetValue(SymbolFontFamalyProperty, value); }
    }

    /// <summary>
    /// Rebuilt on each OnRender. It holds element grids and separators in alternating order, newest
    /// signal first.
    /// </summary>
    private ObservableCollection<FrameworkElement> _ContentCollection = new ObservableCollection<FrameworkElement>();

    public ObservableCollection<FrameworkElement> ContentCollection
    {
        get { return _ContentCollection; }
        set { _ContentCollection = value; OnPropertyChanged(nameof(ContentCollection)); }
    }

    private Thickness _marginElements;

    public Thickness MarginElements
    {
        get { return _marginElements; }
        set { _marginElements = value; OnPropertyChanged(nameof(MarginElements)); }
    }

    private double _actualSize;

    public double ActualSize
    {
        get { return _actualSize; }
        set { _actualSize = value; }
    }

    /// <summary>
    /// The 4 is the left and right margin of each text block, and the 16 is the icon's width and
    /// height, which is also added to each element's width. The 8 is the smallest gap allowed
    /// between elements, and the 2 is the width set aside per separator.
    /// </summary>
    private double _elementMargin1 = 4;
    private double _elementMargin2 = 16;
    private double _elementMargin3 = 8;
    private double _elementSeparatorMargin = 2;

    public SignalsViewer()
    {
        InitializeComponent();
        // Looked up after InitializeComponent so resources declared in the control's markup are
        // available; FindResource throws if either key is missing.
        _imageUp = (DrawingImage)FindResource("icon_up");
        _imageDown = (DrawingImage)FindResource("icon_down");
    }

    /// <summary>
    /// Builds the same time and symbol text blocks as CreateElement, only to measure them. The
    /// width is both texts plus their margins plus 16 for the icon. For example, texts of 40 and 30
    /// with 8 of margin each give 40+8+30+8+16 = 102.
    /// </summary>
    private double CalculateElementWidth(RealTimeSignalViewModel element)
    {
        var timeTextBlock = new TextBlock
        {
            Text = element.Created.ToString("HH:mm"),
            FontSize = 14,
            FontFamily = TimeFontFamaly,
            Margin = new Thickness(_elementMargin1, 0, _elementMargin1, 0),
            Foreground = (Brush)ThemeSystem.Base.Foreground_2
        };
        var timeSize = GetTextBlockSize(timeTextBlock);
        var hyperlink = new Hyperlink
        {
            NavigateUri = element.Uri
        };
        hyperlink.Inlines.Add(element.Symbol);
        hyperlink.RequestNavigate += Hyperlink_RequestNavigate;
        var symbolTextBlock = new TextBlock
        {
            FontSize = 14,
            FontFamily = SymbolFontFamaly,
            Margin = new Thickness(_elementMargin1, 0, _elementMargin1, 0)
        };
        symbolTextBlock.Inlines.Add(hyperlink);
        // The symbol block holds only a hyperlink inline and has no Text, so the symbol string is
        // passed in for measuring.
        var symbolSize = GetTextBlockSize(symbolTextBlock, element.Symbol);
        return timeSize.Width + symbolSize.Width + _elementMargin2;
    }

    /// <summary>
    /// Decides whether the newest count items fit and, if so, how wide each separator's side margin
    /// is. For example, ActualWidth 500 and three elements of 100 give 200 free. Over 2 gaps that
    /// is (200 - 2*2)/2 = 98 per gap, at least 8, so elementMargin is 49. The final check 300 +
    /// 98*2 = 496 &lt; 500 passes.
    /// </summary>
    private bool TryCalculateElementWidth(List<RealTimeSignalViewModel> lastElements, int count, out double elementMargin)
    {
        elementMargin = 0;
        var elements = lastElements.OrderByDescending(x => x.Created).Take(count).ToList();
        var elementsWidth = 0.0;
        foreach (var element in elements)
        {
            var elementWidth = CalculateElementWidth(element);
            elementsWidth += elementWidth;
        }
        // Before layout ActualWidth is 0, so freeWidth is not positive and every count is
        // rejected.
        var freeWidth = ActualWidth - elementsWidth;
        if (freeWidth <= 0)
            return false;
        var separatorCount = count - 1;
        var newElementMargin = (freeWidth - _elementSeparatorMargin * separatorCount) / separatorCount;
        // With count 1 there are no gaps, and positive free width divided by 0 gives infinity. The
        // gap falls back to 8, and the final check reduces to elementsWidth < ActualWidth.
        if (Double.IsInfinity(newElementMargin))
        {
            newElementMargin = _elementMargin3;
        }
        if (newElementMargin < _elementMargin3)
            return false;
        elementMargin = newElementMargin / 2;
        return (elementsWidth + newElementMargin * separatorCount) < ActualWidth;
    }

    private DateTime ConvertUtcToLocal(DateTime utcTime)
    {
        // Subtracts the local UTC offset at that moment from the given time. With an offset of +3
        // hours, 12:00 becomes 09:00.
        var offset = TimeZoneInfo.Local.GetUtcOffset(utcTime);
        return utcTime - offset;
    }

    /// <summary>
    /// Builds one signal as a three-column grid: time (auto width), symbol link (star width) and
    /// direction icon (auto width). Signals less than 30 minutes old get an AnimatedHyperlink in
    /// place of the plain one.
    /// </summary>
    private Grid CreateElement(RealTimeSignalViewModel element)
    {
        var timeTextBlock = new TextBlock
        {
            Text = element.Created.ToString("HH:mm"),
            FontSize = 14,
            FontFamily = TimeFontFamaly,
            Margin = new Thickness(_elementMargin1, 0, _elementMargin1, 0),
            Foreground = (Brush)ThemeSystem.Base.Foreground_2
        };
        var hyperlink = new Hyperlink
        {
            NavigateUri = element.Uri
        };
        var utcNow = DateTime.UtcNow;
        var thirtyMinutesInMs = TimeSpan.FromMinutes(30.0);
        var utcCreated = ConvertUtcToLocal(element.Created);
        var diff = utcNow - utcCreated;
        if (diff <= thirtyMinutesInMs)
        {
            int animationDurationMilliseconds = 2500;
            var remained = thirtyMinutesInMs - diff;
            // Integer count of 2.5-second runs left in the 30-minute window, halved. If 10 minutes
            // have passed, 20 minutes remain: 1,200,000 / 2500 = 480, so 240 cycles.
            int animationCycles = (int)(remained.TotalMilliseconds / animationDurationMilliseconds) / 2;
            hyperlink = new AnimatedHyperlink
            {
                NavigateUri = element.Uri,
                TargetColor = ThemeSystem.Base.BlueBase_12,
                HoverColor = Brushes.Red,
                AnimationDurationMilliseconds = animationDurationMilliseconds,
                AnimationCycles = animationCycles,
                AutoReverse = true
            };
        }
        hyperlink.Inlines.Add(element.Symbol);
        hyperlink.RequestNavigate += Hyperlink_RequestNavigate;
        var symbolTextBlock = new TextBlock
        {
            FontSize = 14,
            FontFamily = SymbolFontFamaly,
            Margin = new Thickness(_elementMargin1, 0, _elementMargin1, 0)
        };
        symbolTextBlock.Inlines.Add(hyperlink);
        var image = new Image { Width = _elementMargin2, Height = _elementMargin2, Source = element.IsUpSide ? _imageUp : _imageDown };
        var grid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) },
                new ColumnDefinition { Width = new GridLength(0, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) }
            },
            Children =
            {
                timeTextBlock
            }
        };
        Grid.SetColumn(timeTextBlock, 0);
        grid.Children.Add(symbolTextBlock);
        Grid.SetColumn(symbolTextBlock, 1);
        grid.Children.Add(image);
        Grid.SetColumn(image, 2);
        return grid;
    }

    private Separator CreateSeparator(double elementMargin)
    {
        return new Separator
        {
            Margin = new Thickness(elementMargin, 0, elementMargin, 0)
        };
    }

    /// <summary>
    /// Measures text with FormattedText using the block's typeface and size at 1.0 pixels per dip.
    /// The result adds the block's left and right margins to the width; the height comes from the
    /// text alone.
    /// </summary>
    private Size GetTextBlockSize(TextBlock textBlock, string element = "")
    {
        string text = string.IsNullOrEmpty(element) ? textBlock.Text : element;
        FontFamily fontFamily = textBlock.FontFamily;
        FontStyle fontStyle = textBlock.FontStyle;
        FontWeight fontWeight = textBlock.FontWeight;
        FontStretch fontStretch = textBlock.FontStretch;
        double fontSize = textBlock.FontSize;
        var margin = textBlock.Margin.Left + textBlock.Margin.Right;

        FormattedText formattedText = new FormattedText(
            text,
            CultureInfo.CurrentCulture,
            FlowDirection.LeftToRight,
            new Typeface(fontFamily, fontStyle, fontWeight, fontStretch),
            fontSize,
            Brushes.Black,
            new NumberSubstitution(),
            1.0);
        return new Size(formattedText.Width + margin, formattedText.Height);
    }

    DrawingImage _imageUp;
    DrawingImage _imageDown;
    /// <summary>
    /// Steps count down from the full item count until TryCalculateElementWidth accepts one, then
    /// shows that many newest items. If none fits, or the source is empty, ContentCollection stays
    /// empty. Each render begins with a new collection, so stale elements from an earlier width
    /// never remain.
    /// </summary>
    protected override void OnRender(DrawingContext dx)
    {
        ContentCollection = new ObservableCollection<FrameworkElement>();
        int count = ItemsSource.Count;
        var items = ItemsSource.Cast<RealTimeSignalViewModel>().ToList();
        bool isFind = false;
        while (!isFind && count > 0)
        {
            if (TryCalculateElementWidth(items, count, out double size))
            {
                ShowItems(items, count, size);
                isFind = true;
                return;
            }
            count--;
        }
    }

    public void Hyperlink_RequestNavigate(Object? sender, RequestNavigateEventArgs e)
    {
        HyperlinkHelper.StartUriProccess(e.Uri);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>
    /// Orders by Created descending as TryCalculateElementWidth does, so the measured set and the
    /// shown set are the same. A separator goes between neighbours only, giving 2*count-1 entries.
    /// </summary>
    private void ShowItems(List<RealTimeSignalViewModel> items, int count, double size)
    {
        var lastElements = items.OrderByDescending(x => x.Created).Take(count).ToList();
        for (int i = 0; i < lastElements.Count; i++)
        {
            var element = lastElements[i];
            var grid = CreateElement(element);
            ContentCollection.Add(grid);
            if (i < lastElements.Count - 1)
                ContentCollection.Add(CreateSeparator(size));
        }
    }
}
