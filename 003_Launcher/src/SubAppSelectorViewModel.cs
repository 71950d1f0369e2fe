/*
 * Holds one entry of a sub-application selector: its project type, name and selected flag. Each
 * setter raises PropertyChanged with the property's name so that bound views refresh. The event
 * fires on every assignment, even when the value does not change.
 */
using System;
using System.ComponentModel;

namespace Launcher
{
    public class SubAppSelectorViewModel : INotifyPropertyChanged
    {
        private Project m_type;
        private string m_name;
        private bool m_isSelected = false;
        /// <summary>
        /// Выбранный тип проекта
        /// </summary>
        public Project Type { get => m_type; set { m_type = value; OnPropertyChange(nameof(Type)); } }
        /// <summary>
        /// Имя подприложения
        /// </summary>
        public string Name { get => m_name; set { m_name = value; OnPropertyChange(nameof(Name)); } }
        /// <summary>
        /// Флаг обозначающий что ресурс выбран 
        /// </summary>
        public bool IsSelected { get => m_isSelected; set { m_isSelected = value; OnPropertyChange(nameof(IsSelected)); } }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChange(string property)
        {
            // The null-conditional call raises nothing when no handler is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
    }
}
