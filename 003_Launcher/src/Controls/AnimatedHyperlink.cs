/*
 * Makes a hyperlink whose text colour animates between two solid colours once loaded, and shows a
 * hover colour while the pointer is over it. On load the start colour is copied into a private
 * brush, which becomes the foreground, and the first run starts. Each run's Completed handler
 * counts down AnimationCycles and starts the next run. Between runs the goal colour flips, unless
 * AutoReverse makes each run return on its own. The hover handlers swap the foreground out and
 * back without stopping the private brush's animation, and the colours and duration must be set
 * before Loaded for any animation to start.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Launcher.Controls
{
    public class AnimatedHyperlink : Hyperlink
    {
        private SolidColorBrush initialColor;
        private SolidColorBrush targetColor;
        private SolidColorBrush hoverColor;
        /// <summary>
        /// Colour the next run heads toward; without AutoReverse it flips between TargetColor and
        /// InitialColor, compared by reference.
        /// </summary>
        private SolidColorBrush currentTargetColor;
        /// <summary>
        /// Private brush that carries the animation; it stays null when loading skipped the
        /// animation, and mouse-leave relies on that.
        /// </summary>
        private SolidColorBrush animatedBrush;
        private Brush foregroundBeforeHover;
        private int animationDurationMilliseconds;
        /// <summary>
        /// Counted down once per finished run; runs stop only when it reaches exactly zero.
        /// </summary>
        private int animationCycles;
        private bool autoReverse;

        public SolidColorBrush InitialColor
        {
            get
            {
                return initialColor;
            }
            set
            {
                initialColor = value;
            }
        }

        public SolidColorBrush TargetColor
        {
            get
            {
                return targetColor;
            }
            set
            {
                targetColor = value;
            }
        }

        public SolidColorBrush HoverColor
        {
            get
            {
                return hoverColor;
            }
            set
            {
                hoverColor = value;
            }
        }

        protected SolidColorBrush CurrentTargetColor
        {
            get
            {
                return currentTargetColor;
            }
            set
            {
                currentTargetColor = value;
            }
        }

        protected SolidColorBrush AnimatedBrush
        {
            get
            {
                return animatedBrush;
            }
            set
            {
                animatedBrush = value;
            }
        }

        public int AnimationDurationMilliseconds
        {
            get
            {
                return animationDurationMilliseconds;
            }
            set
            {
                animationDurationMilliseconds = value;
            }
        }

        public int AnimationCycles
        {
            get
            {
                return animationCycles;
            }
            set
            {
                animationCycles = value;
            }
        }

        public bool AutoReverse
        {
            get
            {
                return autoReverse;
            }
            set
            {
                autoReverse = value;
            }
        }

        public AnimatedHyperlink()
        {
            Loaded += OnLoaded;
            MouseEnter += HandleMouseEnter;
            MouseLeave += HandleMouseLeave;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // A zero or negative duration turns the animation off entirely and leaves
            // AnimatedBrush null.
            if (AnimationDurationMilliseconds <= 0)
            {
                return;
            }
            // Without an explicit start colour the current foreground is used, so it must then be
            // a SolidColorBrush for this cast.
            InitialColor = InitialColor ?? ((SolidColorBrush)base.Foreground);
            if (TargetColor == null || InitialColor == null)
            {
                return;
            }
            CurrentTargetColor = TargetColor;
            // Animating a new brush leaves the InitialColor brush unchanged, so the flip in
            // StartAnimation can still read the original colour.
            SolidColorBrush brush = new SolidColorBrush(InitialColor.Color);
            AnimatedBrush = brush;
            base.Foreground = brush;
            StartAnimation();
        }

        private void StartAnimation()
        {
            SolidColorBrush brush = AnimatedBrush;
            // From reads the brush's current animated colour, so each run starts where the
            // previous run held its end value.
            ColorAnimation colorAnimation = new ColorAnimation
            {
                From = brush.Color,
                To = CurrentTargetColor.Color,
                Duration = TimeSpan.FromMilliseconds(AnimationDurationMilliseconds),
                AutoReverse = AutoReverse
            };
            colorAnimation.Completed += OnAnimationCompleted;
            brush.BeginAnimation(SolidColorBrush.ColorProperty, colorAnimation);
            if (!AutoReverse)
            {
                // Flipped right after starting, so it already names the next run's goal: with
                // Initial red and Target blue, runs go red to blue, blue to red, red to blue.
                CurrentTargetColor = ((CurrentTargetColor == TargetColor) ? InitialColor : TargetColor);
            }
        }

        private void OnAnimationCompleted(object sender, EventArgs e)
        {
            // With AnimationCycles 3 the runs end at 2, 1 and 0, so three runs play; a start value
            // of zero or less moves away from zero, and the runs keep repeating.
            AnimationCycles--;
            if (AnimationCycles != 0)
            {
                StartAnimation();
            }
        }

        private void HandleMouseEnter(object sender, MouseEventArgs e)
        {
            if (HoverColor != null)
            {
                // Kept for the case where no animated brush exists to restore on leave.
                foregroundBeforeHover = base.Foreground;
                base.Foreground = HoverColor;
            }
        }

        private void HandleMouseLeave(object sender, MouseEventArgs e)
        {
            if (HoverColor != null)
            {
                // Leaving restores the animated brush, which kept animating while the hover brush
                // was shown, or the foreground from before the hover when nothing animates.
                base.Foreground = AnimatedBrush ?? foregroundBeforeHover;
            }
        }
    }
}
