/*
 * Extends ToggleButton with an icon and a string header, both dependency properties with null
 * defaults.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Launcher.Controls
{
	/// <summary>
	/// Interaction logic for MetroToggleButton.xaml
	/// </summary>
	public partial class MetroToggleButton : ToggleButton
	{
		public MetroToggleButton()
		{
			InitializeComponent();
		}

		public static DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(MetroToggleButton), new PropertyMetadata());
		public ImageSource Icon
		{
			get { return (ImageSource)GetValue(IconProperty); }
			set { SetValue(IconProperty, value); }
		}

		/// <summary>
		/// MetroTabPanel fills Icon from a tab's Tag and Header from a string tab header, then
		/// reads Header back into its CurrentHeader.
		/// </summary>
		public static DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(MetroToggleButton), new PropertyMetadata());
		public string Header
		{
			get { return (string)GetValue(HeaderProperty); }
			set { SetValue(HeaderProperty, value); }
		}
	}
}
