/*
 * Holds the display and state values for one launcher entry (title, versions, icon, button texts,
 * launch flags, progress and layout values) so a WPF view can bind to them. Each setter stores its
 * value and then raises PropertyChanged with the property's name, which prompts bound controls to
 * re-read that property. A few fields start with layout defaults; the rest keep their type
 * defaults until set. Subscriptions to the event are managed without locks through
 * compare-and-swap loops.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Launcher
{
    /// <summary>
    /// Every property uses the same pattern: assign the backing field, then notify with the name
    /// written as a string literal. That literal must match the property name exactly, or bindings
    /// to it will silently stop refreshing.
    /// </summary>
    public class SubAppViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public SubAppViewModel()
        {
        }

        private string title;
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                // Notification is raised even when the new value equals the old one, so every
                // assignment makes bound controls re-read the value.
                this.OnPropertyChanged("Title");
            }
        }
        private string version;
        public string Version
        {
            get
            {
                return version;
            }
            set
            {
                version = value;
                this.OnPropertyChanged("Version");
            }
        }
        private string oldVersion;
        public string OldVersion
        {
            get
            {
                return oldVersion;
            }
            set
            {
                oldVersion = value;
                this.OnPropertyChanged("OldVersion");
            }
        }
        /// <summary>
        /// Typed as object, so the setter accepts a value of any type without checking it.
        /// </summary>
        private object icon;
        public object Icon
        {
            get
            {
                return icon;
            }
            set
            {
                icon = value;
                this.OnPropertyChanged("Icon");
            }
        }
        private bool canInfo;
        public bool CanInfo
        {
            get
            {
                return canInfo;
            }
            set
            {
                canInfo = value;
                this.OnPropertyChanged("CanInfo");
            }
        }
        private bool canSettings;
        public bool CanSettings
        {
            get
            {
                return canSettings;
            }
            set
            {
                canSettings = value;
                this.OnPropertyChanged("CanSettings");
            }
        }
        private string launchText;
        public string LaunchText
        {
            get
            {
                return launchText;
            }
            set
            {
                launchText = value;
                this.OnPropertyChanged("LaunchText");
            }
        }
        private string shortLaunchText;
        public string ShortLaunchText
        {
            get
            {
                return shortLaunchText;
            }
            set
            {
                shortLaunchText = value;
                this.OnPropertyChanged("ShortLaunchText");
            }
        }
        private string migrationUpdateText;
        public string MigrationUpdateText
        {
            get
            {
                return migrationUpdateText;
            }
            set
            {
                migrationUpdateText = value;
                this.OnPropertyChanged("MigrationUpdateText");
            }
        }
        private string additionalLaunchText;
        public string AdditionalLaunchText
        {
            get
            {
                return additionalLaunchText;
            }
            set
            {
                additionalLaunchText = value;
                this.OnPropertyChanged("AdditionalLaunchText");
            }
        }
        private bool canLaunch;
        public bool CanLaunch
        {
            get
            {
                return canLaunch;
            }
            set
            {
                canLaunch = value;
                this.OnPropertyChanged("CanLaunch");
            }
        }
        private bool canLaunchOld;
        public bool CanLaunchOld
        {
            get
            {
                return canLaunchOld;
            }
            set
            {
                canLaunchOld = value;
                this.OnPropertyChanged("CanLaunchOld");
            }
        }
        private bool useGhostButton;
        public bool UseGhostButton
        {
            get
            {
                return useGhostButton;
            }
            set
            {
                useGhostButton = value;
                this.OnPropertyChanged("UseGhostButton");
            }
        }
        private bool isLaunching;
        public bool IsLaunching
        {
            get
            {
                return isLaunching;
            }
            set
            {
                isLaunching = value;
                this.OnPropertyChanged("IsLaunching");
            }
        }
        private bool isStarted;
        public bool IsStarted
        {
            get
            {
                return isStarted;
            }
            set
            {
                isStarted = value;
                this.OnPropertyChanged("IsStarted");
            }
        }
        /// <summary>
        /// WPF Thickness takes left, top, right and bottom in that order, so each instance starts
        /// with a top margin of 8 and no margin on the other sides until this is set.
        /// </summary>
        private System.Windows.Thickness marginInfo = new System.Windows.Thickness(0, 8, 0, 0);
        public System.Windows.Thickness MarginInfo
        {
            get
            {
                return marginInfo;
            }
            set
            {
                marginInfo = value;
                this.OnPropertyChanged("MarginInfo");
            }
        }
        /// <summary>
        /// Starts at 18 until assigned.
        /// </summary>
        private double titleFontSize = 18;
        public double TitleFontSize
        {
            get
            {
                return titleFontSize;
            }
            set
            {
                titleFontSize = value;
                this.OnPropertyChanged("TitleFontSize");
            }
        }
        /// <summary>
        /// No range is enforced, so values below 0 or above 100 are stored and reported as given.
        /// </summary>
        private double launchProgressPercent;
        public double LaunchProgressPercent
        {
            get
            {
                return launchProgressPercent;
            }
            set
            {
                launchProgressPercent = value;
                this.OnPropertyChanged("LaunchProgressPercent");
                // Runs after bound controls have been notified, so each update also writes a line
                // such as "upd = 42.5" to standard output.
                System.Console.WriteLine(string.Format("upd = {0}", value));
            }
        }
        private string launchInfo;
        public string LaunchInfo
        {
            get
            {
                return launchInfo;
            }
            set
            {
                launchInfo = value;
                this.OnPropertyChanged("LaunchInfo");
            }
        }
        private bool showSecondButton;
        public bool ShowSecondButton
        {
            get
            {
                return showSecondButton;
            }
            set
            {
                showSecondButton = value;
                this.OnPropertyChanged("ShowSecondButton");
            }
        }
        /// <summary>
        /// Starts as null until assigned, so bindings to its members see nothing until a set is
        /// provided.
        /// </summary>
        private ButtonsBlockSet buttonsBlockSet;
        public ButtonsBlockSet ButtonsBlockSet
        {
            get
            {
                return buttonsBlockSet;
            }
            set
            {
                buttonsBlockSet = value;
                this.OnPropertyChanged("ButtonsBlockSet");
            }
        }
        private bool useAlternativeStandartButtonBox;
        public bool UseAlternativeStandartButtonBox
        {
            get
            {
                return useAlternativeStandartButtonBox;
            }
            set
            {
                useAlternativeStandartButtonBox = value;
                this.OnPropertyChanged("UseAlternativeStandartButtonBox");
            }
        }
        /// <summary>
        /// Starts as the enum's zero value until assigned.
        /// </summary>
        private UpdateAndStartButtonOrientation orientationUpdateAndStartButtons;
        public UpdateAndStartButtonOrientation OrientationUpdateAndStartButtons
        {
            get
            {
                return orientationUpdateAndStartButtons;
            }
            set
            {
                orientationUpdateAndStartButtons = value;
                this.OnPropertyChanged("OrientationUpdateAndStartButtons");
            }
        }

        public delegate void OnRunningOrStopped(bool isLaunch);

        /// <summary>
        /// Holds the combined invocation list of subscribers and stays null while there are none.
        /// </summary>
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // This is a lock-free add. It reads the current list, builds a new combined
                // delegate, and installs it only if the field still holds the list that was read.
                // If another thread changed the field in between, CompareExchange returns that
                // newer list and the loop retries against it. For example, with A subscribed, two
                // threads adding B and C can both read A. One installs A+B, and the other's
                // exchange fails, so it retries and installs A+B+C.
                System.ComponentModel.PropertyChangedEventHandler current = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler previous;
                do
                {
                    previous = current;
                    System.ComponentModel.PropertyChangedEventHandler combined = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange<System.ComponentModel.PropertyChangedEventHandler>(ref this.propertyChanged, combined, previous);
                }
                while ((object)current != (object)previous);
            }
            remove
            {
                // Mirrors the add loop. Delegate.Remove drops the last occurrence of the given
                // handler's invocation list. If that handler is not subscribed, the list comes
                // back unchanged, the exchange succeeds, and nothing changes.
                System.ComponentModel.PropertyChangedEventHandler current = this.propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler previous;
                do
                {
                    previous = current;
                    System.ComponentModel.PropertyChangedEventHandler remaining = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange<System.ComponentModel.PropertyChangedEventHandler>(ref this.propertyChanged, remaining, previous);
                }
                while ((object)current != (object)previous);
            }
        }
        protected void OnPropertyChanged(string name)
        {
            // The null-conditional reads the field once, so an unsubscribe on another thread
            // between the check and the call cannot cause a NullReferenceException. Handlers run
            // synchronously on the setter's thread. An exception from a handler escapes the setter
            // after the backing field has already been updated.
            this.propertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
    }
}
