/*
 * Holds the main settings: a fixed name, the start-up action, a theme and a project list that
 * starts with two entries; the setters only store values and raise no change events.
 */
namespace Launcher
{
    using System.Collections.Generic;

    public class AppSettings : ISettings
    {
		private readonly string _name = "MainSettings";
		/// <summary>
		/// Assigning Projects replaces this list outright, so the two defaults last only until a
		/// new list is set.
		/// </summary>
		private List<Project> _projects = new List<Project>() { Project.BeldaRex, Project.DiaryTraider };
		private ActionOnStartUp _actionOnStartUp;
		private Theme _theme;
		public string Name
		{
			get
			{
				return _name;
			}
		}

		public ActionOnStartUp ActionOnStartUp
		{
			get
			{
				return _actionOnStartUp;
			}
			set
			{
				_actionOnStartUp = value;
			}
		}

		public List<Project> Projects
		{
			get
			{
				return _projects;
			}
			set
			{
				_projects = value;
			}
		}

		public Theme Theme
		{
			get
			{
				return _theme;
			}
			set
			{
				_theme = value;
			}
		}
	}
}
