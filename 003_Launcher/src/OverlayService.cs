/*
 * Routes overlay requests through one static provider and bundles overlay text with its settings.
 * SetController must run before any Show call, because each one calls straight into Controller,
 * which is null until then.
 */
using OverlaySystem;
using System.Windows;

namespace Launcher
{
    public struct SubAppOverlaySettings
    {
        public SubAppOverlaySettings(string text, IOverlaySettings settings = null)
        {
            Text = text;
            // A null settings argument gets a fresh OverlaySettings, but the struct's default
            // value still leaves OverlaySettings null.
            if (settings != null)
                OverlaySettings = settings; 
            else
                OverlaySettings = new OverlaySettings();
        }

        public string Text { get; set; }
        public IOverlaySettings OverlaySettings { get; set; }
    }

    public static class OverlayService
    {
        private static IOverlayProvider Controller { get; set; }

        internal static void SetController(IOverlayProvider controller)
        {
            Controller = controller;
        }

        public static void ShowOverlay(FrameworkElement target, string text, IOverlaySettings settings)
        {
            Controller.DrawOverlay(target, text, settings);
        }

        public static void ShowOnCenterOverlay(string text, IOverlaySettings settings)
        {
            Controller.DrawCenterOverlay(text, settings);
        }

        public static void ShowOverlay(FrameworkElement target, string text)
        {
            Controller.DrawOverlay(target, text);
        }
    }
}
