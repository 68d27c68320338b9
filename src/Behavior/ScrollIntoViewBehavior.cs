/*
 * Scrolls an attached DataGrid so that its selected row is visible after each selection change.
 * The scroll is queued on the dispatcher, so it runs after the grid has finished handling the
 * selection.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace WelvaTo.Behavior
{
    /// <summary>
    /// This behavior is supposed to help the datagrid scroll as needed
    /// </summary>
    public class ScrollIntoViewBehavior : Behavior<DataGrid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
        }

        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is DataGrid)
            {
                var grid = sender as DataGrid;
                // A cleared selection gives null and causes no scroll.
                if (grid.SelectedItem != null)
                {
                    grid.Dispatcher.BeginInvoke((System.Action)(() =>
                    {
                        // Forces a layout pass first, so rows for newly added or moved items exist
                        // before the scroll.
                        grid.UpdateLayout();
                        // A null column scrolls only vertically, to the row.
                        grid.ScrollIntoView(grid.SelectedItem, null);
                    }));

                }
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
        }
    }
}
