/*
 * Holds the settings for one alert callout as bindable properties: alert kind, text, maximum
 * width, and the button's header, visibility, enabled state and click action. Every setter stores
 * the value and then raises PropertyChanged with the property's own name, even when the value is
 * unchanged.
 */
using OverlaySystem.Enums;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace OverlaySystem
{
    public class OverlaySettings : IOverlaySettings, INotifyPropertyChanged
    {
        public OverlaySettings()
        {
        }

        /// <summary>
        /// Sets five values through their properties, so each one raises PropertyChanged. MaxWidth
        /// and ButtonEnabled keep their defaults of 500 and true.
        /// </summary>
        public OverlaySettings(AlertType alert, string alertText, string buttonHeader, bool buttonShow, Action<object> buttonAction)
        {
            Alert = alert;
            AlertText = alertText;
            ButtonHeader = buttonHeader;
            ButtonShow = buttonShow;
            ButtonAction = buttonAction;
        }

        private AlertType _Alert;
        public AlertType Alert
        {
            get { return _Alert; }
            set { _Alert = value; OnPropertyChanged(); }
        }

        private double _MaxWidth = 500;
        public double MaxWidth
        {
            get { return _MaxWidth; }
            set { _MaxWidth = value; OnPropertyChanged(); }
        }


        private string _AlertText = string.Empty;
        public string AlertText
        {
            get { return _AlertText; }
            set { _AlertText = value; OnPropertyChanged(); }
        }

        private string _ButtonHeader = string.Empty;
        public string ButtonHeader
        {
            get { return _ButtonHeader; }
            set { _ButtonHeader = value; OnPropertyChanged(); }
        }

        private bool _ButtonShow;
        public bool ButtonShow
        {
            get { return _ButtonShow; }
            set { _ButtonShow = value; OnPropertyChanged(); }
        }

        private bool _ButtonEnabled = true;
        public bool ButtonEnabled
        {
            get { return _ButtonEnabled; }
            set { _ButtonEnabled = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Takes one object argument; this class only stores it and never invokes it.
        /// </summary>
        private Action<object> _ButtonAction;
        public Action<object> ButtonAction
        {
            get { return _ButtonAction; }
            set { _ButtonAction = value; OnPropertyChanged(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so a setter needs no string. The
        /// null-conditional skips the raise when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
