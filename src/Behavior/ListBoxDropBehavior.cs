/*
 * Makes a list box accept moved items whose data format is the DataType of its IDropable
 * DataContext. DragOver sets the effect and moves the insertion line to the item under the mouse.
 * The adorner manager is created on first use. DragLeave and Drop clear the line. Drop turns the
 * item under the mouse, and the half of it the mouse is in, into an insertion index. It then asks
 * the data to remove itself if it is IDragable and hands the data to the target's Drop.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interactivity;

namespace WelvaTo.Behavior
{
    /// <summary>
    /// Lets a list box take drops of the DataType of its IDropable DataContext: the insertion line
    /// shows where; on the drop the item leaves its source and is dropped at that index.
    /// </summary>
    public class ListBoxDropBehavior : Behavior<ListBox>
    {
        private ListBoxAdornerManager _adornerManager;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.AllowDrop = true;
            AssociatedObject.DragOver += AssociatedObject_DragOver;
            AssociatedObject.DragLeave += AssociatedObject_DragLeave;
            AssociatedObject.Drop += AssociatedObject_Drop;
        }

        private void AssociatedObject_DragOver(object sender, DragEventArgs e)
        {
            IDropable target = AssociatedObject.DataContext as IDropable;
            // Without an IDropable DataContext or a matching format the effect is None, and the
            // condition below then draws no line.
            e.Effects = target != null && e.Data.GetDataPresent(target.DataType) ? DragDropEffects.Move : DragDropEffects.None;
            ListBoxItem item = ItemUnder(e);
            if (e.Effects == DragDropEffects.Move && item != null)
            {
                if (_adornerManager == null)
                {
                    _adornerManager = new ListBoxAdornerManager(AdornerLayer.GetAdornerLayer(AssociatedObject));
                }
                _adornerManager.Update(item, IsAbove(item, e), AssociatedObject.ActualWidth);
            }
            e.Handled = true;
        }

        private void AssociatedObject_DragLeave(object sender, DragEventArgs e)
        {
            if (_adornerManager != null)
            {
                _adornerManager.Clear();
            }
        }

        private void AssociatedObject_Drop(object sender, DragEventArgs e)
        {
            // The line is cleared first, so it also goes away when the drop is refused below.
            AssociatedObject_DragLeave(sender, e);
            IDropable target = AssociatedObject.DataContext as IDropable;
            if (target == null || !e.Data.GetDataPresent(target.DataType))
            {
                return;
            }
            object data = e.Data.GetData(target.DataType);
            ListBoxItem item = ItemUnder(e);
            // With no item under the mouse the index is the end of the list. Otherwise it is the
            // item's index, plus one in its lower half. Example: the lower half of item 2 gives 3.
            int index = item == null ? AssociatedObject.Items.Count
                : AssociatedObject.ItemContainerGenerator.IndexFromContainer(item) + (IsAbove(item, e) ? 0 : 1);
            // The item leaves its place first, so a place after it moves up by one.
            int from = AssociatedObject.Items.IndexOf(data);
            // Example: moving item 1 below item 3 gives index 4. Once item 1 is gone, the old item
            // 3 sits at 2, so the index becomes 3 and the item lands right after it. An item from
            // another list (from -1) keeps its index.
            if (from != -1 && from < index)
            {
                index--;
            }
            // The dragged object itself is asked to remove itself, and only when it implements
            // IDragable.
            IDragable source = data as IDragable;
            if (source != null)
            {
                source.Remove(data);
            }
            target.Drop(data, index);
            e.Handled = true;
        }

        private ListBoxItem ItemUnder(DragEventArgs e)
        {
            return ItemsControl.ContainerFromElement(AssociatedObject, e.OriginalSource as DependencyObject) as ListBoxItem;
        }

        /// <summary>
        /// True in the upper half of the item. Example: for an item 30 high, any Y below 15 counts
        /// as above.
        /// </summary>
        private static bool IsAbove(ListBoxItem item, DragEventArgs e)
        {
            return e.GetPosition(item).Y < item.ActualHeight / 2;
        }
    }
}
