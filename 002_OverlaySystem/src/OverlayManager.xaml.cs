/*
 * Hosts speech-bubble overlays on a canvas and places each one next to a target element.
 * DrawOverlay shows a bubble once WPF has measured it, then keeps moving it as sizes change.
 * Alternatively, CreateScreen, AddOverlay and DrawScreen group bubbles into Screen objects and
 * show them together. Each overlay gets its colours bound to this control's brush properties and
 * its font copied from FontFamilyOverlay. Show makes the main grid visible and hit-testable, while
 * Close empties the canvas, hides the grid and raises OnOverlaysClosed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using OverlaySystem.Enums;

namespace OverlaySystem
{
    /// <summary>
    /// Interaction logic for OverlayManager.xaml
    /// </summary>
    public partial class OverlayManager : UserControl, IOverlayController
    {
        /// <summary>
        /// Brush properties each carry a default and AffectsRender, so assigning a new brush
        /// triggers a redraw. SetBindingToFont binds five of them (overlay background and
        /// foreground, button, hover, pressed) into every overlay it creates.
        /// </summary>
        public static DependencyProperty BackgroundOverlayProperty = DependencyProperty.Register("BackgroundOverlay", typeof(SolidColorBrush), typeof(OverlayManager), new FrameworkPropertyMetadata(Brushes.White) { AffectsRender = true });
        public static DependencyProperty ForegroundOverlayProperty = DependencyProperty.Register("ForegroundOverlay", typeof(SolidColorBrush), typeof(OverlayManager), new FrameworkPropertyMetadata(Brushes.Black) { AffectsRender = true });
        public static DependencyProperty ForegroundProgressProperty = DependencyProperty.Register("ForegroundProgress", typeof(SolidColorBrush), typeof(OverlayManager), new FrameworkPropertyMetadata(Brushes.Green) { AffectsRender = true });
        public static DependencyProperty BackgroundButtonProperty = DependencyProperty.Register("BackgroundButton", typeof(SolidColorBrush), typeof(OverlayManager), new FrameworkPropertyMetadata(Brushes.White) { AffectsRender = true });
        public static DependencyProperty BackgroundHoverProperty = DependencyProperty.Register("BackgroundHover", typeof(SolidColorBrush), typeof(OverlayManager), new FrameworkPropertyMetadata(Brushes.Black) { AffectsRender = true });
        public static DependencyProperty BackgroundPressedProperty = DependencyProperty.Register("BackgroundPressed", typeof(SolidColorBrush), typeof(OverlayManager), new FrameworkPropertyMetadata(Brushes.Black) { AffectsRender = true });
        /// <summary>
        /// Defaults to transparent, unlike the other brushes, and is not among the brushes
        /// SetBindingToFont forwards to overlays.
        /// </summary>
        public static DependencyProperty BackgroundProgressProperty = DependencyProperty.Register("BackgroundProgress", typeof(SolidColorBrush), typeof(OverlayManager), new FrameworkPropertyMetadata(Brushes.Transparent) { AffectsRender = true });

        /// <summary>
        /// Has no default, so it is null until set. SetBindingToFont copies it into each overlay at
        /// creation time, so changing it later does not restyle overlays already on the canvas.
        /// </summary>
        public static DependencyProperty FontFamilyOverlayProperty = DependencyProperty.Register("FontFamilyOverlay", typeof(FontFamily), typeof(OverlayManager), new PropertyMetadata());

        /// <summary>
        /// Starts collapsed.
        /// </summary>
        public static DependencyProperty ProgressVisibilityProperty = DependencyProperty.Register("ProgressVisibility", typeof(Visibility), typeof(OverlayManager), new FrameworkPropertyMetadata(Visibility.Collapsed) { AffectsRender = true});

        /// <summary>
        /// Holds the screens known to this manager. Lookups by id scan it with FirstOrDefault.
        /// Close does not clear it, so screens and their ids remain usable after closing.
        /// </summary>
        internal HashSet<Screen> Screens = new HashSet<Screen>();

        /// <summary>
        /// True while the main grid is hidden. Show only acts when this is true, and Close sets it
        /// back, so repeated Show calls cost nothing.
        /// </summary>
        internal bool IsHiden = true;
        public delegate void OverlaysClosedHandler(object sender);
        /// <summary>
        /// Raised by Close after the canvas has been emptied and the grid hidden, with this manager
        /// as sender. It is invoked null-conditionally, so having no subscriber is fine.
        /// </summary>
        public event OverlaysClosedHandler OnOverlaysClosed;

        public OverlayManager() { InitializeComponent(); }

        public SolidColorBrush BackgroundOverlay
        {
            get { return (SolidColorBrush)GetValue(BackgroundOverlayProperty); }
            set { SetValue(BackgroundOverlayProperty, value); }
        }

        public SolidColorBrush ForegroundOverlay
        {
            get { return (SolidColorBrush)GetValue(ForegroundOverlayProperty); }
            set { SetValue(ForegroundOverlayProperty, value); }
        }

        public SolidColorBrush ForegroundProgress
        {
            get { return (SolidColorBrush)GetValue(ForegroundProgressProperty); }
            set { SetValue(ForegroundProgressProperty, value); }
        }

        public SolidColorBrush BackgroundButton
        {
            get { return (SolidColorBrush)GetValue(BackgroundButtonProperty); }
            set { SetValue(BackgroundButtonProperty, value); }
        }

        public SolidColorBrush BackgroundHover
        {
            get { return (SolidColorBrush)GetValue(BackgroundHoverProperty); }
            set { SetValue(BackgroundHoverProperty, value); }
        }

        public SolidColorBrush BackgroundPressed
        {
            get { return (SolidColorBrush)GetValue(BackgroundPressedProperty); }
            set { SetValue(BackgroundPressedProperty, value); }
        }

        public SolidColorBrush BackgroundProgress
        {
            get { return (SolidColorBrush)GetValue(BackgroundProgressProperty); }
            set { SetValue(BackgroundProgressProperty, value); }
        }


        public FontFamily FontFamilyOverlay
        {
            get { return (FontFamily)GetValue(FontFamilyOverlayProperty); }
            set { SetValue(FontFamilyOverlayProperty, value); }
        }

        public Visibility ProgressVisibility
        {
            get { return (Visibility)GetValue(ProgressVisibilityProperty); }
            set { SetValue(ProgressVisibilityProperty, value); }
        }

        /// <summary>
        /// Makes the grid both visible and hit-testable so it can receive clicks such as the close
        /// click. It only does so on the first call after construction or after Close.
        /// </summary>
        private void Show()
        {
            if (IsHiden)
            {
                Grd_Main.Visibility = Visibility.Visible;
                Grd_Main.IsHitTestVisible = true;
                IsHiden = false;
            }
        }

        /// <summary>
        /// Registers the screen if it is not yet known, then builds a hidden overlay with bound
        /// colours and the given text and hands it to the screen. Show is not called here, so
        /// nothing becomes visible until DrawScreen runs.
        /// </summary>
        public void AddOverlay(Screen screen, FrameworkElement target, string text, IOverlaySettings settings = null)
        {
            if (!Screens.Contains(screen))
            {
                Screens.Add(screen);
            }

            OverlayControl overlay = new OverlayControl(settings);
            SetBindingToFont(overlay);
            overlay.Visibility = Visibility.Hidden;
            overlay.Text = text;

            screen.AddOverlay(target, overlay);
        }

        /// <summary>
        /// Looks the screen up by id. If no registered screen has that id, the call does nothing
        /// and reports nothing, and no overlay is created.
        /// </summary>
        public void AddOverlay(int id, FrameworkElement target, string text, IOverlaySettings settings = null)
        {
            var screen = Screens.FirstOrDefault(x => x.Id == id);
            if (screen != null)
            {
                OverlayControl overlay = new OverlayControl(settings); 
                SetBindingToFont(overlay);
                overlay.Visibility = Visibility.Hidden;
                overlay.Text = text;

                screen.AddOverlay(target, overlay);
            }
        }

        /// <summary>
        /// The new screen is handed the overlay canvas and added to Screens. Its id, assigned by
        /// Screen, is what AddOverlay(int, ...) and DrawScreen take.
        /// </summary>
        public int CreateScreen()
        {
            Screen screen = new Screen(Cnvs_Overlays);
            Screens.Add(screen);
            return screen.Id;
        }

        /// <summary>
        /// Calls Show before Draw so the grid is visible when the screen draws. It then subscribes
        /// to this control's SizeChanged so the screen recomputes positions whenever the manager
        /// resizes. Each call adds another such subscription.
        /// </summary>
        public void DrawScreen(int id)
        {
            Screen screen = Screens.FirstOrDefault(Screen => Screen.Id == id);

            Show();
            screen.Draw();

            SizeChanged += (sender, args) =>
            {
                screen.RecalculatePosition();
            };
        }

        /// <summary>
        /// Shows a text bubble straight away without a screen. Positioning is deferred until the
        /// overlay has been laid out.
        /// </summary>
        public void DrawOverlay(FrameworkElement target,string text, bool center = false, IOverlaySettings settings = null)
        {
            Show();

            OverlayControl overlay = new OverlayControl(settings);
            SetBindingToFont(overlay);
            // Hidden rather than Collapsed: a hidden element still takes part in layout and gets a
            // measured size, but it is not seen at its unplaced position before CalculatePosition
            // runs.
            overlay.Visibility = Visibility.Hidden;
            overlay.Text = text;

            // Loaded fires after the overlay's first layout pass, when RenderSize and ActualWidth
            // hold real values, so this is the earliest point the placement maths can use them.
            overlay.Loaded += (sender, args) =>
            {
                CalculatePosition(target, overlay, center);
                overlay.Visibility = Visibility.Visible;

                // Re-places the bubble when its own size changes, for example when its text or
                // content changes. This is attached inside Loaded, so it only starts after the
                // first placement.
                overlay.SizeChanged += (senderSize, argsSize) =>
                {
                    CalculatePosition(target, overlay, center);
                };
            };


            // When the manager itself resizes, the free space around the target changes, so the
            // placement is re-checked and the bubble may switch to another side.
            this.SizeChanged += (sender, args) =>
            {
                CalculatePosition(target, overlay, center);
            };


            // The overlay is added only after every handler is attached, so its Loaded event
            // cannot fire before the positioning code is in place.
            Cnvs_Overlays.Children.Add(overlay);
        }

        /// <summary>
        /// Works like the text variant but puts arbitrary content into OverlayContent instead of
        /// Text. It uses the same deferred placement and resize handling.
        /// </summary>
        public void DrawOverlay(FrameworkElement target, object content, bool center = false, IOverlaySettings settings = null)
        {
            Show();

            OverlayControl overlay = new OverlayControl(settings);
            SetBindingToFont(overlay);
            overlay.Visibility = Visibility.Hidden;
            overlay.OverlayContent = content;

            overlay.Loaded += (sender, args) =>
            {
                CalculatePosition(target, overlay, center);
                overlay.Visibility = Visibility.Visible;

                overlay.SizeChanged += (senderSize, argsSize) =>
                {
                    CalculatePosition(target, overlay, center);
                };
            };


            this.SizeChanged += (sender, args) =>
            {
                CalculatePosition(target, overlay, center);
            };
            

            Cnvs_Overlays.Children.Add(overlay);
        }

        /// <summary>
        /// Public way for outside code to run the same Close the close click uses.
        /// </summary>
        public void CloseAll()
        {
            Close();
        }

        /// <summary>
        /// Moves the overlay on the canvas beside the target, or onto its centre when center is
        /// true. It sets BodyPosition and TailPosition to match the chosen spot so the bubble can
        /// draw itself accordingly.
        /// </summary>
        private void CalculatePosition(FrameworkElement target, OverlayControl overlay, bool center = false)
        {
            // Gives the target's centre in this control's coordinates. Adding or subtracting half
            // the target's ActualWidth or ActualHeight then recovers its edges, for example the
            // left edge X - width/2.
            Point positionTarget = target.TranslatePoint(new Point(target.ActualWidth / 2, target.ActualHeight / 2), this);
            System.Console.WriteLine($"x:{positionTarget.X} y:{positionTarget.Y}");

            // RenderSize is zero before the overlay has been laid out, which is why the callers
            // wait for Loaded before calling this method.
            Size bodySize = overlay.RenderSize;
            System.Console.WriteLine($"w:{bodySize.Width} h:{bodySize.Height}");
            double x = 0;
            double y = 0;

            // Centred mode puts the bubble's centre on the target's centre. For example, a target
            // centred at (300, 200) with an 80×40 bubble gives (260, 180).
            if (center)
            {
                x = positionTarget.X - overlay.ActualWidth / 2;
                y = positionTarget.Y - overlay.ActualHeight / 2;

                Rect rectCenter = new Rect(x, y, bodySize.Width, bodySize.Height);
                overlay.BodyPosition = BodyPosition.None;
                overlay.TailPosition = ArrowPositionOverlay.None;
                SetPos(rectCenter, overlay);
                return;
            }

            // Tries six placements in a fixed order: below centred, below left, below right, above
            // centred, above left, above right. The first that fits is applied and the method
            // returns. If none fits, SetPos is never called and the overlay keeps its earlier
            // Canvas.Left and Top, or the canvas origin if they were never set.
            for (int i = 0; i < 6; i++)
            {
                switch (i)
                {
                    case 0:
                        {
                            // W - (W - left) reduces to the target's left-edge X. For example,
                            // with an 800-wide canvas and a 100-wide target centred at X 300, left
                            // space is 250 and right space is 800 - 250 = 550.
                            var spaceLeftHorizontal =  Cnvs_Overlays.RenderSize.Width -  ( Cnvs_Overlays.RenderSize.Width - (positionTarget.X - target.ActualWidth / 2));
                            var spaceRightHorizontal = Cnvs_Overlays.RenderSize.Width - (positionTarget.X - target.ActualWidth / 2);

                            // Both limits are measured from the target's left edge, not its
                            // centre. With the 120-wide bubble of the example, half width 60 is
                            // under 250 and 550, so the width test passes.
                            var widthBubleFits = (bodySize.Width / 2 < spaceLeftHorizontal) && (bodySize.Width / 2 < spaceRightHorizontal);

                            // The bubble's height must fit in the space below the target.
                            if (bodySize.Height < (Cnvs_Overlays.RenderSize.Height - (positionTarget.Y + target.ActualHeight / 2)) && widthBubleFits)
                            {
                                // Worked example: a 100×40 target centred at (300, 200) with a
                                // 120×60 bubble on an 800×600 canvas. The bubble has 380 pixels
                                // below the target's bottom edge at 220, so it lands at (240,
                                // 220).
                                x = positionTarget.X - bodySize.Width / 2;
                                y = positionTarget.Y + target.ActualHeight / 2;

                                Rect rectPosSuc1 = new Rect(x, y, bodySize.Width, bodySize.Height);
                                overlay.BodyPosition = BodyPosition.Bottom;
                                overlay.TailPosition = ArrowPositionOverlay.Middle;
                                SetPos(rectPosSuc1, overlay);
                                return;
                            }

                        }
                        break;
                    case 1:
                        {
                            // Compares the space between the target's bottom edge and the canvas
                            // bottom against the full bubble height.
                            var bottomFits = (Cnvs_Overlays.RenderSize.Height - (positionTarget.Y + (target.ActualHeight / 2))) > (bodySize.Height);
                            // Reduces to "target's left edge is greater than the bubble's full
                            // width", meaning the whole bubble fits left of that edge.
                            var leftFits = (Cnvs_Overlays.RenderSize.Width - (Cnvs_Overlays.RenderSize.Width - (positionTarget.X - target.ActualWidth / 2))) > bodySize.Width;

                            if (bottomFits && leftFits)
                            {
                                // Puts the bubble's right edge on the target's centre, then shifts
                                // it right by MarginTailCenter. For example, with centre 300,
                                // width 120 and a margin of 20, x becomes 180 + 20 = 200.
                                x = positionTarget.X - bodySize.Width;
                                y = positionTarget.Y + target.ActualHeight / 2;

                                Rect rectPosSuc2 = new Rect(x + overlay.MarginTailCenter, y, bodySize.Width, bodySize.Height);
                                overlay.BodyPosition = BodyPosition.Bottom;
                                overlay.TailPosition = ArrowPositionOverlay.Left;
                                SetPos(rectPosSuc2, overlay);
                                return;
                            }
                        }
                        break;
                    case 2:
                        {
                            var bottomFits = (Cnvs_Overlays.RenderSize.Height - (positionTarget.Y + (target.ActualHeight / 2))) > (bodySize.Height);
                            // Measures the room from the target's left edge to the canvas's right
                            // edge, which must exceed the full bubble width.
                            var rightFits = (Cnvs_Overlays.RenderSize.Width - (positionTarget.X - target.ActualWidth / 2)) > (bodySize.Width);

                            if (bottomFits && rightFits)
                            {
                                // Puts the bubble's left edge on the target's centre, then shifts
                                // it left by MarginTailCenter, mirroring the left-tail case.
                                x = positionTarget.X;
                                y = positionTarget.Y + target.ActualHeight / 2;

                                Rect rectPosSuc3 = new Rect(x - overlay.MarginTailCenter, y, bodySize.Width, bodySize.Height);
                                overlay.BodyPosition = BodyPosition.Bottom;
                                overlay.TailPosition = ArrowPositionOverlay.Right;
                                SetPos(rectPosSuc3, overlay);
                                return;
                            }
                        }
                        break;
                    case 3:
                        {
                            // Reduces to the target's top-edge Y, the space between the canvas top
                            // and the target.
                            var spaceLeftVertical = Cnvs_Overlays.RenderSize.Height - (Cnvs_Overlays.RenderSize.Height - (positionTarget.Y - target.ActualHeight / 2));

                            var fitTop = spaceLeftVertical > bodySize.Height;

                            var spaceLeftHorizontal = Cnvs_Overlays.RenderSize.Width - (Cnvs_Overlays.RenderSize.Width - (positionTarget.X - target.ActualWidth / 2));
                            var spaceRightHorizontal = Cnvs_Overlays.RenderSize.Width - (positionTarget.X - target.ActualWidth / 2);

                            var widthBubleFits = (bodySize.Width / 2 < spaceLeftHorizontal) && (bodySize.Width / 2 < spaceRightHorizontal);

                            if ( fitTop && widthBubleFits)
                            {
                                x = positionTarget.X - bodySize.Width / 2;
                                // Puts the bubble's bottom on the target's top edge. For example,
                                // a 40-high target centred at Y 580 on a 600-high canvas has no
                                // room below, so a 60-high bubble lands at y 560 - 60 = 500.
                                y = positionTarget.Y - target.ActualHeight / 2 - bodySize.Height;

                                Rect rectPosSuc4 = new Rect(x, y, bodySize.Width, bodySize.Height);
                                overlay.BodyPosition = BodyPosition.Upper;
                                overlay.TailPosition = ArrowPositionOverlay.Middle;
                                SetPos(rectPosSuc4, overlay);
                                return;
                            }
                        }
                        break;
                    case 4:
                        {
                            // Same fit test as the upper-centred case, but it also needs the full
                            // bubble width left of the target's left edge.
                            var topFits = (Cnvs_Overlays.RenderSize.Height - (Cnvs_Overlays.RenderSize.Height - (positionTarget.Y - target.ActualHeight / 2))) > bodySize.Height;
                            var leftFits = (Cnvs_Overlays.RenderSize.Width - (Cnvs_Overlays.RenderSize.Width - (positionTarget.X - target.ActualWidth / 2))) > bodySize.Width;

                            if (topFits && leftFits)
                            {
                                // Mirrors the lower-left placement above the target: the right
                                // edge goes on the target's centre and the bottom on its top edge,
                                // then the bubble is shifted right by MarginTailCenter.
                                x = positionTarget.X - bodySize.Width;
                                y = positionTarget.Y - target.ActualHeight / 2 - bodySize.Height;


                                Rect rectPosSuc5 = new Rect(x + overlay.MarginTailCenter, y, bodySize.Width, bodySize.Height);
                                overlay.BodyPosition = BodyPosition.Upper;
                                overlay.TailPosition = ArrowPositionOverlay.Left;
                                SetPos(rectPosSuc5, overlay);
                                return;
                            }
                        }
                        break;
                    case 5:
                        {
                            // This is the last candidate. If it also fails, the loop ends and the
                            // method returns without moving the overlay.
                            var topFits = (Cnvs_Overlays.RenderSize.Height - (Cnvs_Overlays.RenderSize.Height - (positionTarget.Y - target.ActualHeight / 2))) > bodySize.Height;
                            var rightFits =(Cnvs_Overlays.RenderSize.Width - (positionTarget.X - target.ActualWidth / 2)) > bodySize.Width;

                            if (topFits && rightFits)
                            {
                                // Mirrors the lower-right placement above the target: the left
                                // edge goes on the target's centre, then the bubble is shifted
                                // left by MarginTailCenter.
                                x = positionTarget.X;
                                y = positionTarget.Y - target.ActualHeight / 2 - bodySize.Height;

                                Rect rectPosSuc6 = new Rect(x - overlay.MarginTailCenter, y, bodySize.Width, bodySize.Height);
                                overlay.BodyPosition = BodyPosition.Upper;
                                overlay.TailPosition = ArrowPositionOverlay.Right;
                                SetPos(rectPosSuc6, overlay);
                                return;
                            }
                        }
                        break;
                }
                
            }
        }

        /// <summary>
        /// Only Canvas.Left and Canvas.Top are written. The rectangle's width and height are not
        /// applied, so the overlay keeps its measured size.
        /// </summary>
        private void SetPos(Rect rect, OverlayControl element)
        {
            Canvas.SetLeft(element, rect.X);
            Canvas.SetTop(element, rect.Y);
        }

        /// <summary>
        /// Mouse-button handler that runs the same Close as CloseAll.
        /// </summary>
        private void Grd_Close_Click(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Empties the canvas, hides the grid, makes it ignore hit testing and notifies
        /// subscribers. It resets IsHiden first so the next Show call takes effect.
        /// </summary>
        private void Close()
        {
            IsHiden = true;
            // Removes every child of the overlay canvas, both bubbles from DrawOverlay and
            // whatever the screens added to it.
            Cnvs_Overlays.Children.Clear();
            Grd_Main.Visibility = Visibility.Hidden;
            Grd_Main.IsHitTestVisible = false;
            OnOverlaysClosed?.Invoke(this);
        }

        /// <summary>
        /// Binds five overlay brushes to the matching properties of this manager, so changing a
        /// brush here restyles every live overlay. The font is copied once rather than bound.
        /// </summary>
        private void SetBindingToFont(OverlayControl overlay)
        {
            Binding OverlayBackground = new Binding();
            OverlayBackground.Source = this;
            OverlayBackground.Path = new PropertyPath("BackgroundOverlay");
            // TwoWay with PropertyChanged means that if an overlay writes its own Background, the
            // value flows back to this manager and from there to every other overlay bound the
            // same way.
            OverlayBackground.Mode = BindingMode.TwoWay;
            OverlayBackground.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            BindingOperations.SetBinding(overlay, OverlayControl.BackgroundProperty, OverlayBackground);

            Binding OverlayForeground = new Binding();
            OverlayForeground.Source = this;
            OverlayForeground.Path = new PropertyPath("ForegroundOverlay");
            OverlayForeground.Mode = BindingMode.TwoWay;
            OverlayForeground.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            BindingOperations.SetBinding(overlay, OverlayControl.ForegroundProperty, OverlayForeground);

            Binding OverlayBackgroundButton = new Binding();
            OverlayBackgroundButton.Source = this;
            OverlayBackgroundButton.Path = new PropertyPath("BackgroundButton");
            OverlayBackgroundButton.Mode = BindingMode.TwoWay;
            OverlayBackgroundButton.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            BindingOperations.SetBinding(overlay, OverlayControl.BackgroundButtonProperty, OverlayBackgroundButton);

            Binding OverlayBackgroundHover = new Binding();
            OverlayBackgroundHover.Source = this;
            OverlayBackgroundHover.Path = new PropertyPath("BackgroundHover");
            OverlayBackgroundHover.Mode = BindingMode.TwoWay;
            OverlayBackgroundHover.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            BindingOperations.SetBinding(overlay, OverlayControl.BackgroundHoverProperty, OverlayBackgroundHover);

            Binding OverlayBackgroundPressed = new Binding();
            OverlayBackgroundPressed.Source = this;
            OverlayBackgroundPressed.Path = new PropertyPath("BackgroundPressed");
            OverlayBackgroundPressed.Mode = BindingMode.TwoWay;
            OverlayBackgroundPressed.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            BindingOperations.SetBinding(overlay, OverlayControl.BackgroundPressedProperty, OverlayBackgroundPressed);

            // A one-time copy of the current value, not a binding, so later FontFamilyOverlay
            // changes do not reach this overlay.
            overlay.SetValue(OverlayControl.FontFamilyProperty, FontFamilyOverlay);
        }

    }
}
