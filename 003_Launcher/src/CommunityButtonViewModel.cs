/*
 * Bindable link item for the Community tab. Setting Text or Target stores the value and then
 * raises PropertyChanged with that property's name, so any bound view re-reads it.
 */
using System.ComponentModel;

namespace Launcher
{
    /// <summary>
    /// Класс описывает кнопку-ссылку ссдля вкладки "Общение"
    /// </summary>
    public class CommunityButtonViewModel : INotifyPropertyChanged
    {
        private string text;
        /// <summary>
        /// Typed object, so the setter accepts any value, not only strings or URIs.
        /// </summary>
        private object target;

        /// <summary>
        /// Текст ссылки
        /// </summary>
        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                this.text = value;
                this.OnPropertyChanged("Text");
            }
        }

        /// <summary>
        /// Адрес ссылки
        /// </summary>
        public object Target
        {
            get
            {
                return this.target;
            }
            set
            {
                this.target = value;
                this.OnPropertyChanged("Target");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The null-conditional call skips raising when nobody is subscribed. The event fires
            // even when the new value equals the old one.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
