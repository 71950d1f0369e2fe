/*
 * Adds an attached Margin property that, when set on a Panel, gives one Thickness to each child as
 * spacing. Setting the value subscribes to the panel's Loaded event. On load, every
 * FrameworkElement child gets the margin with its outer sides cleared on each axis that is in use.
 * The margin is applied when Loaded fires, so children added after that keep their previous
 * margin.
 */
using System.Windows;
using System.Windows.Controls;

namespace Launcher
{
    public class MarginSetter
    {
        public static readonly DependencyProperty MarginProperty = DependencyProperty.RegisterAttached("Margin", typeof(Thickness), typeof(MarginSetter), new UIPropertyMetadata(new Thickness(), MarginChangedCallback));

        public static Thickness GetMargin(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(MarginProperty);
        }

        public static void SetMargin(DependencyObject obj, Thickness value)
        {
            obj.SetValue(MarginProperty, value);
        }

        /// <summary>
        /// Only Panels get the Loaded handler; on other elements the value is stored but does
        /// nothing.
        /// </summary>
        public static void MarginChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
            Panel panel;
            if ((panel = sender as Panel) != null)
            {
                panel.Loaded += OnMarginPannelLoaded;
            }
        }

        private static void OnMarginPannelLoaded(object sender, RoutedEventArgs e)
        {
            Panel panel;
            panel = (sender as Panel);
            // Example: Margin 0,5,0,5 (Left, Top, Right, Bottom) on three children gives 0,0,0,5
            // for the first, 0,5,0,5 for the middle and 0,5,0,0 for the last; a single child gets
            // 0,0,0,0.
            for (int i = 0; i < panel.Children.Count; i++)
            {
                // Read again on each pass because Thickness is a struct, so the sides cleared for
                // one child do not carry over to the next.
                Thickness margin = GetMargin(panel);

                bool IsThicknessHorizont = false;
                bool IsThicknessVertical = false;

                // A positive Top or Bottom means the first child's Top and the last child's Bottom
                // are cleared below.
                if (margin.Top > 0 || margin.Bottom > 0)
                {
                    IsThicknessHorizont = true;
                }

                // A positive Left or Right means the first child's Left and the last child's Right
                // are cleared below.
                if (margin.Right > 0 || margin.Left > 0)
                {
                    IsThicknessVertical = true;
                }

                if (IsThicknessVertical)
                {
                    if (i == 0)
                    {
                        margin.Left = 0;
                    }
                    if (i == panel.Children.Count - 1)
                    {
                        margin.Right = 0;
                    }
                }

                if (IsThicknessHorizont)
                {
                    if (i == 0)
                    {
                        margin.Top = 0;
                    }
                    if (i == panel.Children.Count - 1)
                    {
                        margin.Bottom = 0;
                    }
                }

                if (panel.Children[i] is FrameworkElement)
                {
                    (panel.Children[i] as FrameworkElement).Margin = margin;
                }
            }
        }
    }
}
