/*
 * Exposes a header, body content, button text, icon and link as dependency properties so markup
 * can set or bind them. Its click handler opens the link through HyperlinkHelper when one is set,
 * and does nothing otherwise.
 */
using Launcher.Service;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Launcher.Controls;

/// <summary>
/// Interaction logic for MediumButton.xaml
/// </summary>
public partial class MediumButton : UserControl
{
    /// <summary>
    /// Registered with empty metadata, so the default is null until markup or a binding sets it.
    /// The same holds for the other properties here.
    /// </summary>
    public static DependencyProperty HeaderProperty = DependencyProperty.Register(
        "Header", typeof(string), typeof(MediumButton), new PropertyMetadata());

    public string Header
    {
        get { return (string)GetValue(HeaderProperty); }
        set { SetValue(HeaderProperty, value); }
    }

    public static DependencyProperty ContentBodyProperty = DependencyProperty.Register(
        "ContentBody", typeof(object), typeof(MediumButton), new PropertyMetadata());

    public object ContentBody
    {
        get { return GetValue(ContentBodyProperty); }
        set { SetValue(ContentBodyProperty, value); }
    }

    public static DependencyProperty ButtonTextProperty = DependencyProperty.Register(
        "ButtonText", typeof(string), typeof(MediumButton), new PropertyMetadata());

    public string ButtonText
    {
        get { return (string)GetValue(ButtonTextProperty); }
        set { SetValue(ButtonTextProperty, value); }
    }

    public static DependencyProperty IconProperty = DependencyProperty.Register(
        "Icon", typeof(ImageSource), typeof(MediumButton), new PropertyMetadata());

    public ImageSource Icon
    {
        get { return (ImageSource)GetValue(IconProperty); }
        set { SetValue(IconProperty, value); }
    }

    public static DependencyProperty NavigateUriProperty = DependencyProperty.Register(
        "NavigateUri", typeof(System.Uri), typeof(MediumButton), new PropertyMetadata());
    /// <summary>
    /// Optional target for the click; leaving it null turns the button into a plain visual with no
    /// action.
    /// </summary>
    public System.Uri NavigateUri
    {
        get { return (System.Uri)GetValue(NavigateUriProperty); }
        set { SetValue(NavigateUriProperty, value); }
    }

    public MediumButton()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Click handler; the null check means a button without a link ignores clicks instead of
    /// handing null to HyperlinkHelper.
    /// </summary>
    private void ButtonClickEvent(object sender, RoutedEventArgs e)
    {
        if (NavigateUri != null)
        {
            HyperlinkHelper.StartUriProccess(NavigateUri);
        }
    }
}
