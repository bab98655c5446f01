/*
 * Attached behaviour that lets an ItemsControl drag one of its items and drop it at an index of an
 * ItemsControl, the same one or another. A drag starts when the left button is pressed on an item
 * of a control that has a SourceAction and the mouse then moves past the system's drag distance
 * while IsDragEnabled holds. A drop on a control that has a TargetAction inserts the item before the
 * item under the mouse, after it when the mouse is over its lower half, or at the end when the mouse
 * is over no item: the source's action removes the item first, then the target's action inserts it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Thorlabs.WPF.SharedLibrary.AttachedBehavior.ItemControlDragDrop
{
    public static class DragDropHelper
    {
        #region Fields

        private static Point _startPoint;
        private static object _pressedItem;

        #endregion

        #region Attached Properties

        public static readonly DependencyProperty SourceActionProperty = DependencyProperty.RegisterAttached("SourceAction", typeof(ISourceAction),
            typeof(DragDropHelper), new PropertyMetadata(null, OnSourceActionChanged));

        public static readonly DependencyProperty TargetActionProperty = DependencyProperty.RegisterAttached("TargetAction", typeof(ITargetAction),
            typeof(DragDropHelper), new PropertyMetadata(null, OnTargetActionChanged));

        public static readonly DependencyProperty IsDragEnabledProperty = DependencyProperty.RegisterAttached("IsDragEnabled", typeof(bool),
            typeof(DragDropHelper), new PropertyMetadata(true));

        /// <summary>
        /// Gets the action that removes a dragged item from the ItemsControl.
        /// </summary>
        public static ISourceAction GetSourceAction(DependencyObject obj)
        {
            return (ISourceAction)obj.GetValue(SourceActionProperty);
        }

        /// <summary>
        /// Sets the action that removes a dragged item from the ItemsControl; setting one lets its items be dragged.
        /// </summary>
        public static void SetSourceAction(DependencyObject obj, ISourceAction value)
        {
            obj.SetValue(SourceActionProperty, value);
        }

        /// <summary>
        /// Gets the action that inserts a dropped item into the ItemsControl.
        /// </summary>
        public static ITargetAction GetTargetAction(DependencyObject obj)
        {
            return (ITargetAction)obj.GetValue(TargetActionProperty);
        }

        /// <summary>
        /// Sets the action that inserts a dropped item into the ItemsControl; setting one lets items be dropped on it.
        /// </summary>
        public static void SetTargetAction(DependencyObject obj, ITargetAction value)
        {
            obj.SetValue(TargetActionProperty, value);
        }

        /// <summary>
        /// Gets whether a drag may start from the ItemsControl; true by default.
        /// </summary>
        public static bool GetIsDragEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsDragEnabledProperty);
        }

        /// <summary>
        /// Sets whether a drag may start from the ItemsControl.
        /// </summary>
        public static void SetIsDragEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDragEnabledProperty, value);
        }

        #endregion

        #region Private Methods

        private static void OnSourceActionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var itemsControl = (ItemsControl)d;
            itemsControl.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
            itemsControl.PreviewMouseMove -= OnPreviewMouseMove;
            if (e.NewValue != null)
            {
                itemsControl.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
                itemsControl.PreviewMouseMove += OnPreviewMouseMove;
            }
        }

        private static void OnTargetActionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var itemsControl = (ItemsControl)d;
            itemsControl.Drop -= OnDrop;
            itemsControl.AllowDrop = e.NewValue != null;
            if (e.NewValue != null)
            {
                itemsControl.Drop += OnDrop;
            }
        }

        private static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var itemsControl = (ItemsControl)sender;
            _startPoint = e.GetPosition(itemsControl);
            // The item whose container holds the pressed element; a press on a header or a scroll
            // bar is over no container and starts no drag.
            DependencyObject container = ItemsControl.ContainerFromElement(itemsControl, (DependencyObject)e.OriginalSource);
            _pressedItem = container == null ? null : itemsControl.ItemContainerGenerator.ItemFromContainer(container);
        }

        private static void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            var itemsControl = (ItemsControl)sender;
            if (_pressedItem == null || e.LeftButton != MouseButtonState.Pressed || !GetIsDragEnabled(itemsControl))
            {
                return;
            }
            Vector moved = e.GetPosition(itemsControl) - _startPoint;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            var data = new DragData { Source = itemsControl, Item = _pressedItem };
            _pressedItem = null;
            DragDrop.DoDragDrop(itemsControl, data, DragDropEffects.Move);
        }

        private static void OnDrop(object sender, DragEventArgs e)
        {
            var target = (ItemsControl)sender;
            var data = e.Data.GetData(typeof(DragData)) as DragData;
            if (data == null)
            {
                return;
            }

            int insertionIndex = target.Items.Count;
            var container = ItemsControl.ContainerFromElement(target, (DependencyObject)e.OriginalSource) as FrameworkElement;
            if (container != null)
            {
                insertionIndex = target.ItemContainerGenerator.IndexFromContainer(container);
                if (e.GetPosition(container).Y > container.ActualHeight / 2)
                {
                    insertionIndex++;
                }
            }

            int removedIndex = GetSourceAction(data.Source).RemoveFromItemControl(data.Source, data.Item);
            if (removedIndex < 0)
            {
                return;
            }
            // Removing an item above the drop place from the same control moves the later items,
            // and so the drop place, up by one.
            if (data.Source == target && removedIndex < insertionIndex)
            {
                insertionIndex--;
            }
            GetTargetAction(target).AddToItemControl(target, data.Item, insertionIndex);
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// What a drag carries: the control it started from and the dragged item.
        /// </summary>
        private class DragData
        {
            public ItemsControl Source { get; set; }

            public object Item { get; set; }
        }

        #endregion
    }
}
