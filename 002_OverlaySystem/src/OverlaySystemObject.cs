/*
 * Pairs each target element with its callout and the rect where the callout was placed, gathers
 * such pairs into groups, and turns a rect into its two corner points for overlap tests.
 */
using System.Collections.Generic;

namespace OverlaySystem
{
    public class OverlayObject
    {
        public System.Windows.FrameworkElement Target { get; set; }
        public OverlayControl Overlay { get; set; }
        public System.Windows.Rect Rect { get; set; }

        public OverlayObject(System.Windows.FrameworkElement target, OverlayControl overlay)
        {
            Target = target;
            Overlay = overlay;
            Rect = new System.Windows.Rect();
        }
    }

    public struct OverlayRect
    {
        public System.Windows.Point First { get; set; }
        public System.Windows.Point Second { get; set; }

        /// <summary>
        /// Stores the top-left and bottom-right corners, so Rect(10, 20, 30, 40) gives (10, 20) and
        /// (40, 60).
        /// </summary>
        public OverlayRect(System.Windows.Rect rect)
        {
            First = new System.Windows.Point(rect.X, rect.Y);
            Second = new System.Windows.Point(rect.X + rect.Width, rect.Y + rect.Height);
        }
    }

    public class OverlayChunk
    {
        public List<OverlayObject> OverlayObjects { get; set; }
    }
}
