/*
 * Holds the options for one overlay: alert kind and text, a width limit, and an optional button
 * with header, visibility, enabled state and click action. Implementers report changes through
 * PropertyChanged.
 */
using System;
using System.ComponentModel;
using OverlaySystem.Enums;

namespace OverlaySystem
{
	public interface IOverlaySettings : INotifyPropertyChanged
    {
        AlertType Alert { get; set; }

        double MaxWidth { get; set; }

        string AlertText { get; set; }

        string ButtonHeader { get; set; }

        bool ButtonShow { get; set; }

        bool ButtonEnabled { get; set; }

        Action<object> ButtonAction { get; set; }
    }
}
