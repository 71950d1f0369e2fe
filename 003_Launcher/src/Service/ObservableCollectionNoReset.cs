/*
 * An ObservableCollection that never raises Reset notifications. Clear is reported either as one
 * multi-item Remove or as one Remove per item taken from the end. Any Reset raised elsewhere is
 * dropped by the OnCollectionChanged override.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Launcher.Service
{
    public class ObservableCollectionNoReset<T> : ObservableCollection<T>
    {
        public bool RangeActionsSupported { get; set; }

        protected override void ClearItems()
        {
            // WPF collection views throw on multi-item change events, so the single bulk Remove is
            // used only when this flag is set; otherwise items are removed one by one from the
            // last index.
            if (RangeActionsSupported)
            {
                // The items are copied first because base.ClearItems empties the collection; its
                // Reset is dropped by the override below.
                List<T> list = new List<T>(this);
                base.ClearItems();
                // This calls base directly, bypassing the filter, with the copied items as the old
                // items.
                base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, list));
            }
            else
                while (Count > 0)
                    RemoveAt(Count - 1);
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Reset)
                base.OnCollectionChanged(e);
        }

        /// <summary>
        /// The default of false selects item-by-item removal.
        /// </summary>
        public ObservableCollectionNoReset(bool rangeActionsSupported = false)
        {
            this.RangeActionsSupported = rangeActionsSupported;
        }
    }
}
