/*
 * Extension helpers that turn a System.Drawing icon into a WPF image at full size and add a
 * leading access-key underscore to a label.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Launcher.Extensions
{
    
    internal static class Extensions
    {
        internal static System.Windows.Media.ImageSource ToImageSource(this System.Drawing.Icon icon)
        {
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
        
        /// <summary>
        /// "Play" becomes "_Play", while text with an underscore anywhere, such as "Sa_ve", is
        /// returned unchanged.
        /// </summary>
        internal static string WithUnderscorePrefix(this string text)
        {
            if (text.Contains("_"))
            {
                return text;
            }
            return "_" + text;
        }
    }
}
