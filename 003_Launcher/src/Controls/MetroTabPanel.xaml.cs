/*
 * Builds a column of toggle buttons from the tabs of a bound TabControl and makes them act as a
 * single-choice selector for it. Assigning TabControl triggers OnTabControlChange, which rebuilds
 * RadioButtons, and each button keeps its TabItem in Tag. Clicks land in Radio_Click, which keeps
 * one button checked and, through SelectRadiobutton, selects that button's tab and copies its
 * header into CurrentHeader.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Launcher.Controls
{
	/// <summary>
	/// Interaction logic for MetroTabPanel.xaml
	/// </summary>
	public partial class MetroTabPanel : UserControl, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Registered once as "TabControl"; MainWindow.xaml binds it to PATH_MainTabControl.
		/// </summary>
		public static DependencyProperty TabControlObject = DependencyProperty.Register("TabControl", typeof(TabControl), typeof(MetroTabPanel), new FrameworkPropertyMetadata()
		{
			AffectsRender = true,
			PropertyChangedCallback = new PropertyChangedCallback(OnTabControlChange)
		});

		/// <summary>
		/// Written by SelectRadiobutton with the chosen button's Header; it is null when that tab's
		/// header is not a string.
		/// </summary>
		public static DependencyProperty CurrentHeaderProperty = DependencyProperty.Register("CurrentHeader", typeof(string), typeof(MetroTabPanel), new PropertyMetadata());

		#region CallerMemberName Attribute to Notify Property Changes

		public void OnPropertyChange([CallerMemberName] string property = "")
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(property));
			}
		}

		#endregion

		/// <summary>
		/// Cleared and refilled by each BuildPanel call, and exposed read-only as RadioButtons.
		/// </summary>
		ObservableCollection<MetroToggleButton> _radionButtons = new ObservableCollection<MetroToggleButton>();



		public MetroTabPanel()
		{
			InitializeComponent();
		}

		public TabControl TabControl
		{
			get { return (TabControl)GetValue(TabControlObject); }
			set { SetValue(TabControlObject, value); }
		}

		public string CurrentHeader
		{
			get { return (string)GetValue(CurrentHeaderProperty); }
			set { SetValue(CurrentHeaderProperty, value); }
		}

		public ObservableCollection<MetroToggleButton> RadioButtons { get { return _radionButtons; } }

		/// <summary>
		/// Replaces RadioButtons with a toggle button for each visible TabItem and then selects the
		/// first one. Every item must be a TabItem, otherwise the cast gives null and the Visibility
		/// check throws.
		/// </summary>
		public void BuildPanel()
		{
			_radionButtons.Clear();
			var items = TabControl.Items;
			int i = 0;
			foreach (var item in items)
			{
				TabItem tabItem = item as TabItem;
				if (tabItem.Visibility == Visibility.Collapsed || tabItem.Visibility == Visibility.Hidden)
				{
					continue;
				}
				// Header takes the tab header only when it is a string, while Content keeps the
				// header object itself. Tag holds the tab for SelectRadiobutton.
				MetroToggleButton rbutton = new MetroToggleButton()
				{
					Icon = tabItem.Tag as ImageSource,
					Tag = tabItem,
					Header = tabItem.Header as string,
					Content = tabItem.Header,
				};

				rbutton.Click += Radio_Click;

				// The tab's VerticalAlignment picks the docking edge. Bottom docks to the bottom,
				// while Top and any other value, such as Center or Stretch, dock to the top.
				switch (tabItem.VerticalAlignment)
				{
					case VerticalAlignment.Top:
						DockPanel.SetDock(rbutton, Dock.Top);
						rbutton.VerticalAlignment = VerticalAlignment.Top;
						break;
					case VerticalAlignment.Bottom:
						DockPanel.SetDock(rbutton, Dock.Bottom);
						rbutton.VerticalAlignment = VerticalAlignment.Bottom;
						break;
					default:
						DockPanel.SetDock(rbutton, Dock.Top);
						rbutton.VerticalAlignment = VerticalAlignment.Top;
						break;
				}

				_radionButtons.Add(rbutton);
				i++;
			}
			var firstButton = _radionButtons.FirstOrDefault();
			if (firstButton == null)
			{
				return;
			}
			// Setting IsChecked in code raises no Click, so the first tab is selected by calling
			// SelectRadiobutton directly. With no visible tabs, the earlier selection stays.
			firstButton.IsChecked = true;
			SelectRadiobutton(firstButton);
		}

		private void SelectRadiobutton(MetroToggleButton tabItem)
		{
			TabControl.SelectedItem = tabItem.Tag as TabItem;
			CurrentHeader = tabItem.Header;
		}

		/// <summary>
		/// ToggleButton flips IsChecked before raising Click, so a true value means the user just
		/// checked this button: the others are unchecked and its tab is selected. If the click
		/// unchecked the only checked button, it is checked again, so a button always stays
		/// checked.
		/// </summary>
		private void Radio_Click(object sender, RoutedEventArgs e)
		{
			var buttonSender = sender as MetroToggleButton;
			if (buttonSender != null)
			{
				if (buttonSender.IsChecked.Value)
				{
					foreach (var item in _radionButtons.Where(x => x != sender && x.IsChecked.GetValueOrDefault()))
					{
						item.IsChecked = false;
					}
					SelectRadiobutton(buttonSender);
				}
				else if (!_radionButtons.Any(x => x.IsChecked.GetValueOrDefault()))
				{
					buttonSender.IsChecked = true;
				}

			}
		}

		/// <summary>
		/// Runs on every change of the TabControl property, so replacing the bound control rebuilds
		/// the buttons at once.
		/// </summary>
		public static void OnTabControlChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MetroTabPanel panel = d as MetroTabPanel;
			if (panel != null)
			{
				panel.BuildPanel();
			}
		}
	}
}
