/*
 * Small variant of the link button. It exposes a header, body content, button text, icon and link
 * as dependency properties, plus a string tooltip and a flag controlling it. Its click handler
 * opens the link through HyperlinkHelper when one is set, and a click does nothing without one.
 */
using Launcher.Service;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Launcher.Controls;

/// <summary>
/// Interaction logic for SmallButton.xaml
/// </summary>
public partial class SmallButton : UserControl
{
    public static DependencyProperty HeaderProperty = DependencyProperty.Register(
        "Header", typeof(string), typeof(SmallButton), new PropertyMetadata());

    public string Header
    {
        get { return (string)GetValue(HeaderProperty); }
        set { SetValue(HeaderProperty, value); }
    }
    
    public static DependencyProperty ContentBodyProperty = DependencyProperty.Register(
        "ContentBody", typeof(object), typeof(SmallButton), new PropertyMetadata());

    public object ContentBody
    {
        get { return GetValue(ContentBodyProperty); }
        set { SetValue(ContentBodyProperty, value); }
    }

    public static DependencyProperty ButtonTextProperty = DependencyProperty.Register(
        "ButtonText", typeof(string), typeof(SmallButton), new PropertyMetadata());

    public string ButtonText
    {
        get { return (string)GetValue(ButtonTextProperty); }
        set { SetValue(ButtonTextProperty, value); }
    }

    /// <summary>
    /// Registered on SmallButton with its own string type, apart from the tooltip property
    /// inherited from FrameworkElement; this property hides the inherited one for code typed as
    /// SmallButton.
    /// </summary>
    public static DependencyProperty ToolTipProperty = DependencyProperty.Register(
        "ToolTip", typeof(string), typeof(SmallButton), new PropertyMetadata());

    public string ToolTip
    {
        get { return (string)GetValue(ToolTipProperty); }
        set { SetValue(ToolTipProperty, value); }
    }

    /// <summary>
    /// Defaults to false, unlike the other properties here, which default to null.
    /// </summary>
    public static DependencyProperty CanToolTipProperty = DependencyProperty.Register(
        "CanToolTip", typeof(bool), typeof(SmallButton), new PropertyMetadata(false));

    public bool CanToolTip
    {
        get { return (bool)GetValue(CanToolTipProperty); }
        set { SetValue(CanToolTipProperty, value); }
    }

    public static DependencyProperty IconProperty = DependencyProperty.Register(
        "Icon", typeof(ImageSource), typeof(SmallButton), new PropertyMetadata());

    public ImageSource Icon
    {
        get { return (ImageSource)GetValue(IconProperty); }
        set { SetValue(IconProperty, value); }
    }

    public static DependencyProperty NavigateUriProperty = DependencyProperty.Register(
        "NavigateUri", typeof(System.Uri), typeof(SmallButton), new PropertyMetadata());
    /// <summary>
    /// Optional click target; when it is null, clicks have no effect.
    /// </summary>
    public System.Uri NavigateUri
    {
        get { return (System.Uri)GetValue(NavigateUriProperty); }
        set { SetValue(NavigateUriProperty, value); }
    }

    public SmallButton()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Click handler. The null check keeps HyperlinkHelper from receiving a null link when the
    /// button is used without NavigateUri.
    /// </summary>
    private void ButtonClickEvent(object sender, RoutedEventArgs e)
    {
        if (NavigateUri != null)
        {
            HyperlinkHelper.StartUriProccess(NavigateUri);
        }
    }
}
