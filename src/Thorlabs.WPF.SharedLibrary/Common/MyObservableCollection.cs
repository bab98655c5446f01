/*
 * An observable collection that can add, insert and remove several items in one call. Every change
 * runs on the UI thread: a change made from another thread, such as a connecting task, is handed to
 * the UI dispatcher and waited for, because WPF refuses collection changes from a thread other than
 * the one of the control that shows them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Threading;

namespace Thorlabs.WPF.SharedLibrary.Common
{
    public class MyObservableCollection<T> : ObservableCollection<T>
    {
        #region Public Methods

        /// <summary>
        /// Adds the items at the end, in their order.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            InsertRange(Count, items);
        }

        /// <summary>
        /// Inserts the items from the given index on, in their order.
        /// </summary>
        public void InsertRange(int index, IEnumerable<T> items)
        {
            foreach (T item in items.ToList())
            {
                Insert(index++, item);
            }
        }

        /// <summary>
        /// Removes each of the items that the collection holds.
        /// </summary>
        public void RemoveRange(IEnumerable<T> items)
        {
            foreach (T item in items.ToList())
            {
                Remove(item);
            }
        }

        #endregion

        #region Overrides

        protected override void InsertItem(int index, T item)
        {
            OnUIThread(() => base.InsertItem(index, item));
        }

        protected override void RemoveItem(int index)
        {
            OnUIThread(() => base.RemoveItem(index));
        }

        protected override void SetItem(int index, T item)
        {
            OnUIThread(() => base.SetItem(index, item));
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            OnUIThread(() => base.MoveItem(oldIndex, newIndex));
        }

        protected override void ClearItems()
        {
            OnUIThread(() => base.ClearItems());
        }

        #endregion

        #region Private Methods

        private static void OnUIThread(Action action)
        {
            var dispatcher = DispatcherHelper.UIDispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }

        #endregion
    }
}
