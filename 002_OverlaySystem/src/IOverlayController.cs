/*
 * Declares the calls for showing overlays. DrawOverlay places a single bubble at once.
 * CreateScreen returns an id, AddOverlay fills that screen with bubbles, and DrawScreen then shows
 * them.
 */
using System.Windows;
using OverlaySystem.Enums;

namespace OverlaySystem
{
	public interface IOverlayController
    {
        void DrawScreen(int id);
        void AddOverlay(Screen screen, FrameworkElement target, string text, IOverlaySettings settings = null);
        void AddOverlay(int screen, FrameworkElement target, string text, IOverlaySettings settings = null);
        void DrawOverlay(FrameworkElement target, string text, bool center = false, IOverlaySettings settings = null);
        void DrawOverlay(FrameworkElement target, object content, bool center = false, IOverlaySettings settings = null);
        int CreateScreen();
    }
}
