/*
 * Contract for drawing overlays from text or arbitrary content, optionally on a target element,
 * centered, or with IOverlaySettings. CloseAll removes them, and OnOverlaysClosed lets callers
 * subscribe to their closing.
 */
using System.Windows;
using OverlaySystem;

namespace Launcher
{
    public interface IOverlayProvider
    {
        void DrawOverlay(FrameworkElement target, string text, IOverlaySettings settings);
        void DrawOverlay(FrameworkElement target, object content);
        void DrawOverlay(object content);
        void DrawOverlayWithSettings(object content, IOverlaySettings settings);
        void DrawCenterOverlay(string text, IOverlaySettings settings);
        void DrawOverlay(FrameworkElement target, string text);
        void CloseAll();
        event OnOverlaysClosedHandler OnOverlaysClosed;
    }
}
