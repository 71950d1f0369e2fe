/*
 * A bindable view model for one action button: each setter stores the value and then raises
 * PropertyChanged with that property's name, so a bound view refreshes the label, action or
 * selection.
 */
namespace Launcher
{
    using System.ComponentModel;

    public class ActionButtonViewModel : INotifyPropertyChanged
	{
		private string _content;
		private ActionOnStartUp _action;
		private bool _isSelected;

		public string Content
		{
			get
			{
				return _content;
			}
			set
			{
				_content = value;
				OnPropertyChange("Content");
			}
		}

		public ActionOnStartUp Action
		{
			get
			{
				return _action;
			}
			set
			{
				_action = value;
				OnPropertyChange("Action");
			}
		}

		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				_isSelected = value;
				OnPropertyChange("IsSelected");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// The null-conditional invoke makes this a no-op when no handler is attached.
		/// </summary>
		public void OnPropertyChange(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
    }
}
