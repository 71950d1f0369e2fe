/*
 * Defines a user control that shows a header, body content, an icon and an action button, all set
 * through dependency properties so markup can bind them. Clicking the action button passes
 * NavigateUri to HyperlinkHelper.StartUriProccess when one is set, and does nothing otherwise.
 */
using Launcher.Service;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Launcher.Controls
{
	/// <summary>
	/// Interaction logic for LargeButton.xaml
	/// </summary>
	public partial class LargeButton : UserControl
	{
		public LargeButton()
		{
			InitializeComponent();
		}


		/// <summary>
		/// Registered with empty PropertyMetadata, so Header and the other properties below default
		/// to null until set.
		/// </summary>
		public static DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(LargeButton), new PropertyMetadata());
		public string Header
		{
			get { return (string)GetValue(HeaderProperty); }
			set { SetValue(HeaderProperty, value); }
		}

		public static DependencyProperty ContentBodyProperty = DependencyProperty.Register("ContentBody", typeof(object), typeof(LargeButton), new PropertyMetadata());
		public object ContentBody
		{
			get { return (object)GetValue(ContentBodyProperty); }
			set { SetValue(ContentBodyProperty, value); }
		}

		public static DependencyProperty ButtonTextProperty = DependencyProperty.Register("ButtonText", typeof(string), typeof(LargeButton), new PropertyMetadata());
		public string ButtonText
		{
			get { return (string)GetValue(ButtonTextProperty); }
			set { SetValue(ButtonTextProperty, value); }
		}

		public static DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(LargeButton), new PropertyMetadata());
		public ImageSource Icon
		{
			get { return (ImageSource)GetValue(IconProperty); }
			set { SetValue(IconProperty, value); }
		}

		/// <summary>
		/// Left null, NavigateUri turns the action button into a no-op; a non-null Uri is handed on
		/// unchanged on each click.
		/// </summary>
		public static DependencyProperty NavigateUriProperty = DependencyProperty.Register("NavigateUri", typeof(Uri), typeof(LargeButton), new PropertyMetadata());
		public Uri NavigateUri
		{
			get { return (Uri)GetValue(NavigateUriProperty); }
			set { SetValue(NavigateUriProperty, value); }
		}

		/// <summary>
		/// NavigateUri is read at click time, so a Uri changed after load is the one used.
		/// </summary>
		private void Btn_ActionButton_Click(object sender, RoutedEventArgs e)
		{
			if (NavigateUri != null)
			{
				HyperlinkHelper.StartUriProccess(NavigateUri);
			}
		}
	}
}
