using System;
using System.Windows.Controls;


namespace Thorlabs.WPF.SharedLibrary.AttachedBehavior.ItemControlDragDrop
{
	public interface ISourceAction
	{
		//Return the index of the item to remove.  Return < 0 to abort.
		int RemoveFromItemControl(ItemsControl itemsControl, Object itemToRemove);

	}

	public interface ITargetAction
	{
		//Place item at given index.
		void AddToItemControl(ItemsControl itemsControl, Object itemToInsert, Int32 insertionIndex);

	}

}
