/*
 * Shows banner slides one at a time from a side-by-side strip, advancing on a timer, on arrow
 * buttons, or on one ToggleButton dot per slide. ReRender rebuilds every slide and dot from
 * ItemsCarousel, giving slide i an X offset of i × WidthItem and its dot a Tag of i. Every slide
 * change follows the same order. First it sets currentIndex, then it calls SelectCurrentItem to
 * sync the dots, raise the slide and restart the timer, then it runs the Move_Left or Move_Right
 * storyboard aimed at the slide's negated offset. When ItemsCarousel is observable, its changes
 * rebuild or clear the strip through a CollectionChanged subscription.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Launcher.Controls
{
    public partial class BannerButton : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// A System.Timers timer, so Elapsed fires on a pool thread, which is why OnTimerElapsed
        /// hops to the dispatcher.
        /// </summary>
        private Timer slideTimer;
        /// <summary>
        /// X offset for the next slide to be built; it goes back to 0 whenever the strip is
        /// cleared.
        /// </summary>
        private double nextItemOffset;
        private int currentIndex;
        private BannerCarouselItem currentItem;
        /// <summary>
        /// Busy flag, set when an arrow or timer move starts and cleared by the storyboards'
        /// Completed handlers; only arrow clicks read it.
        /// </summary>
        private bool isAnimating;
        /// <summary>
        /// Horizontal spacing between slides, 612 by default; with three slides the offsets are 0,
        /// 612 and 1224.
        /// </summary>
        public static readonly DependencyProperty WidthItemProperty = DependencyProperty.Register("WidthItem", typeof(double), typeof(BannerButton), new PropertyMetadata(612.0));
        /// <summary>
        /// Setting this property only moves the CollectionChanged subscription; slides are built by
        /// ReRender, Init or a later collection change.
        /// </summary>
        public static readonly DependencyProperty ItemsCarouselProperty = DependencyProperty.Register("ItemsCarousel", typeof(IEnumerable<BannerViewModel>), typeof(BannerButton), new FrameworkPropertyMetadata(OnItemsCollectionChanged) { AffectsRender = true });

        private bool isReset = true;
        private ObservableCollection<ToggleButton> selectors = new ObservableCollection<ToggleButton>();

        public BannerButton()
        {
            InitializeComponent();
            slideTimer = new Timer();
            // At 15000 ms a slide stays 15 seconds before the timer advances, counted from the
            // last slide change because SelectCurrentItem restarts the timer.
            slideTimer.Interval = 15000.0;
            slideTimer.AutoReset = true;
            slideTimer.Elapsed += OnTimerElapsed;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Started on load and stopped on unload, so the timer only advances slides while the
            // control is in the tree.
            slideTimer.Start();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            slideTimer.Stop();
        }

        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Invoke blocks the pool thread until ShowNextBanner has run on the UI thread at
            // Background priority.
            base.Dispatcher?.Invoke(ShowNextBanner, DispatcherPriority.Background);
        }

        public int CountItems
        {
            get
            {
                // Counts dots, which equals the number of non-null banners built by the last
                // ReRender.
                return Selectors.Count();
            }
        }

        public double WidthItem
        {
            get
            {
                return (double)GetValue(WidthItemProperty);
            }
            set
            {
                SetValue(WidthItemProperty, value);
            }
        }

        public IEnumerable<BannerViewModel> ItemsCarousel
        {
            get
            {
                return (IEnumerable<BannerViewModel>)GetValue(ItemsCarouselProperty);
            }
            set
            {
                SetValue(ItemsCarouselProperty, value);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public static void OnItemsCollectionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is BannerButton bannerButton)
            {
                // The static callback hands the old and new values to the instance so it can move
                // its subscription.
                bannerButton.UpdateCollectionSubscription(bannerButton, (IEnumerable<BannerViewModel>)e.OldValue, (IEnumerable<BannerViewModel>)e.NewValue);
            }
        }

        public ObservableCollection<ToggleButton> Selectors => selectors;

        private void UpdateCollectionSubscription(object owner, IEnumerable<BannerViewModel> oldItems, IEnumerable<BannerViewModel> newItems)
        {
            if (!(owner is BannerButton bannerButton))
            {
                return;
            }
            // The old collection is unsubscribed first so a replaced collection no longer rebuilds
            // this control; a sequence that is not observable gets no subscription and is never
            // watched.
            if (oldItems is INotifyCollectionChanged notifyCollectionChanged)
            {
                notifyCollectionChanged.CollectionChanged -= bannerButton.OnItemsCarouselCollectionChanged;
            }
            if (newItems is INotifyCollectionChanged notifyCollectionChanged2)
            {
                notifyCollectionChanged2.CollectionChanged += bannerButton.OnItemsCarouselCollectionChanged;
            }
        }

        private void OnItemsCarouselCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Add and Replace rebuild all slides and keep currentIndex; Move and any other action
            // only raise the CountItems notice below.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    ReRender();
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Remove and Reset first put the strip back to X = 0, and the current index
                    // back to slide 0, so the rebuilt slides start from the left edge.
                    Container.RenderTransform = new TranslateTransform(0.0, 0.0);
                    currentIndex = 0;
                    ReRender();
                    break;
                case NotifyCollectionChangedAction.Reset:
                    Container.RenderTransform = new TranslateTransform(0.0, 0.0);
                    currentIndex = 0;
                    // Reset only clears the slides and dots; nothing is rebuilt until Init,
                    // ReRender or another change.
                    ResetItems();
                    break;
                case NotifyCollectionChangedAction.Replace:
                    ReRender();
                    break;
            }
            OnPropertyChanged("CountItems");
        }

        internal void ResetItems()
        {
            // Clearing also drops the busy flag, so the arrows work again after a rebuild even if
            // a move was cut short.
            nextItemOffset = 0.0;
            isAnimating = false;
            // Runs before the dots are cleared, so it only syncs the old dots to currentIndex.
            UpdateSelectors();
            Container.Children.Clear();
            Selectors.Clear();
            Container.InvalidateVisual();
            isReset = true;
        }

        public void Init(IEnumerable<BannerViewModel> collection)
        {
            // Clears the strip and, through ReRender, builds it again from the ItemsCarousel
            // property.
            if (isReset)
            {
                ResetItems();
                ReRender();
            }
            else
            {
                ResetItems();
            }
        }

        public void ReRender()
        {
            // Without a collection, nothing is cleared and the current slides stay.
            if (ItemsCarousel == null)
            {
                return;
            }
            ResetItems();
            foreach (BannerViewModel item in ItemsCarousel)
            {
                // Null entries get neither a slide nor a dot, so Tags count built slides, not
                // positions in ItemsCarousel.
                if (item != null)
                {
                    BannerCarouselItem bannerCarouselItem = new BannerCarouselItem();
                    bannerCarouselItem.UriSource = item.UriSource;
                    bannerCarouselItem.NavigateUri = item.Url;
                    double offset = nextItemOffset;
                    bannerCarouselItem.RenderTransform = new TranslateTransform(offset, 0.0);
                    Container.Children.Add(bannerCarouselItem);
                    nextItemOffset += WidthItem;
                    Container.InvalidateVisual();
                    // The count is read after the Add, so the tag is the new slide's index among
                    // Container's children, which SelectCurrentItem matches against currentIndex.
                    ToggleButton selector = new ToggleButton
                    {
                        Tag = ((Container.Children.Count == 0) ? 0 : (Container.Children.Count - 1))
                    };
                    selector.Click += OnSelectorClick;
                    Selectors.Add(selector);
                    OnPropertyChanged("CountItems");
                }
            }
            // Checks the dot whose Tag equals currentIndex, which Add and Replace rebuilds keep.
            UpdateSelectors();
        }

        private void OnSelectorClick(object sender, RoutedEventArgs e)
        {
            if (sender is ToggleButton toggleButton && toggleButton.Tag is int index)
            {
                int oldValue = currentIndex;
                currentIndex = index;
                // This is negative when the clicked dot lies after the current slide. Going from 0
                // to 2 gives -2 and MoveLeft, and going from 2 to 0 gives 2 and MoveRight.
                // Clicking the current dot moves nothing but still restarts the timer.
                int num = oldValue - currentIndex;
                SelectCurrentItem();
                if (num < 0)
                {
                    MoveLeft();
                }
                else if (num > 0)
                {
                    MoveRight();
                }
            }
        }

        private void SelectCurrentItem()
        {
            UIElementCollection children = Container.Children;
            UpdateSelectors();
            foreach (object item in children)
            {
                BannerCarouselItem bannerCarouselItem = (BannerCarouselItem)item;
                // Matching is by child index, so currentItem stays unchanged if currentIndex has
                // no child.
                if (children.IndexOf((BannerCarouselItem)item) == currentIndex)
                {
                    Panel.SetZIndex(bannerCarouselItem, 2);
                    currentItem = bannerCarouselItem;
                }
            }
            // Restarting gives the new slide a full 15 seconds before the next automatic advance.
            slideTimer.Stop();
            slideTimer.Start();
        }

        private void UpdateSelectors()
        {
            foreach (ToggleButton selector in Selectors)
            {
                if (!(selector.Tag is int))
                {
                    continue;
                }
                if (currentIndex == (int)selector.Tag)
                {
                    selector.IsChecked = true;
                    continue;
                }
                selector.IsChecked = false;
            }
        }

        private void MoveLeft()
        {
            // Both storyboards get the same target, the negated X offset of the selected slide;
            // for the slide at 1224 the first animation's To becomes -1224.
            Storyboard storyboard = FindResource("Move_Left") as Storyboard;
            ((DoubleAnimation)storyboard.Children[0]).To = 0.0 - ((TranslateTransform)currentItem.RenderTransform).X;
            storyboard.Completed += OnMoveLeftCompleted;
            storyboard.Begin();
        }

        private void MoveRight()
        {
            Storyboard storyboard = FindResource("Move_Right") as Storyboard;
            ((DoubleAnimation)storyboard.Children[0]).To = 0.0 - ((TranslateTransform)currentItem.RenderTransform).X;
            storyboard.Completed += OnMoveRightCompleted;
            storyboard.Begin();
        }

        private void OnNavigationButtonClick(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            // Arrow clicks are ignored while a slide is moving or when there is no slide; dot
            // clicks and the timer do not check the busy flag.
            if (isAnimating || ItemsCarousel == null || ItemsCarousel.Count() == 0)
            {
                return;
            }
            // Left steps back, and from slide 0 it wraps to the last slide using MoveLeft instead
            // of MoveRight.
            if (button.Tag.ToString() == "Left")
            {
                isAnimating = true;
                if (currentIndex != 0)
                {
                    currentIndex--;
                    SelectCurrentItem();
                    MoveRight();
                }
                else if (currentIndex == 0)
                {
                    currentIndex = ItemsCarousel.Count() - 1;
                    SelectCurrentItem();
                    MoveLeft();
                }
            }
            // After a Left step this returns, so only buttons tagged Right go on.
            if (button.Tag.ToString() != "Right")
            {
                return;
            }
            isAnimating = true;
            // Right steps forward with MoveLeft, and from the last slide it wraps to 0 with
            // MoveRight, the same path the timer takes.
            if (currentIndex < ItemsCarousel.Count() - 1)
            {
                currentIndex++;
                SelectCurrentItem();
                MoveLeft();
            }
            else if (currentIndex == ItemsCarousel.Count() - 1)
            {
                currentIndex = 0;
                SelectCurrentItem();
                MoveRight();
            }
        }

        private void ShowNextBanner()
        {
            // Same step as the Right arrow, but it runs without checking isAnimating.
            if (ItemsCarousel != null && ItemsCarousel.Count() > 0)
            {
                isAnimating = true;
                if (currentIndex < ItemsCarousel.Count() - 1)
                {
                    currentIndex++;
                    SelectCurrentItem();
                    MoveLeft();
                }
                else if (currentIndex == ItemsCarousel.Count() - 1)
                {
                    currentIndex = 0;
                    SelectCurrentItem();
                    MoveRight();
                }
            }
        }

        private void OnMoveLeftCompleted(object sender, System.EventArgs e)
        {
            // Clearing the flag once the storyboard finishes lets arrow clicks through again.
            isAnimating = false;
        }

        private void OnMoveRightCompleted(object sender, System.EventArgs e)
        {
            isAnimating = false;
        }
    }
}
