/*
 * Moves sequence steps by drag and drop: the source and target actions of the DragDropHelper
 * behaviour for the sequence table, passed to the FrontPanelViewModel that is the table's
 * DataContext. The view model deletes the dragged step from the device and reloads the table, then
 * inserts the step at the drop index and reloads again. The behaviour gives the drop index as it
 * stands after the removal, so a step moved down the same table lands where it was dropped.
 */
using System.Windows.Controls;
using Thorlabs.WPF.LCTF.Model;
using Thorlabs.WPF.LCTF.ViewModel;
using Thorlabs.WPF.SharedLibrary.AttachedBehavior.ItemControlDragDrop;

namespace Thorlabs.WPF.LCTF.View
{
    public class DragHandler : ISourceAction, ITargetAction
    {
        #region ISourceAction members

        /// <summary>
        /// Removes the dragged step from the table and the device.
        /// </summary>
        /// <returns>The index the step had, or -1 when the table does not hold it.</returns>
        public int RemoveFromItemControl(ItemsControl itemsControl, object itemToRemove)
        {
            int index = itemsControl.Items.IndexOf(itemToRemove);
            if (index >= 0)
            {
                ((FrontPanelViewModel)itemsControl.DataContext).DragSourceAction(index);
            }
            return index;
        }

        #endregion

        #region ITargetAction members

        /// <summary>
        /// Inserts the dropped step into the table and the device at the index.
        /// </summary>
        public void AddToItemControl(ItemsControl itemsControl, object itemToInsert, int insertionIndex)
        {
            ((FrontPanelViewModel)itemsControl.DataContext).DragTargetAction(insertionIndex, (SequenceModel)itemToInsert);
        }

        #endregion
    }
}
