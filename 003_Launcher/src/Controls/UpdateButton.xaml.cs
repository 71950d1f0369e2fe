/*
 * Wraps the update-available element and re-raises its clicks through an internal Click event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Launcher.Controls
{
	/// <summary>
	/// Interaction logic for UpdateButton.xaml
	/// </summary>
	public partial class UpdateButton : UserControl
	{
		public UpdateButton()
		{
			InitializeComponent();
			// Subscribed after InitializeComponent, which creates Grd_UpdateAvailable. Handlers
			// get the inner element as sender.
			Grd_UpdateAvailable.Click += UpdateButton_Click;
		}

		internal delegate void UpdateClickHandler(object sender, RoutedEventArgs e);

		internal event UpdateClickHandler Click;

		private void UpdateButton_Click(object sender, RoutedEventArgs e)
		{
			Click?.Invoke(sender, e);
		}

		ColorAnimation ForegroundAnimation;
		public string color_first = "#77BF00";
		public string color_second = "#FFCC00";
	}
}
