/*
 * Lets tree nodes accept drops of their own data type and reorder siblings. The first DragEnter
 * reads the accepted type from the node's IDropable DataContext and creates a TreeViewAdorner
 * once. DragOver allows a move only when dragged and target view models share a Parent. Drop hands
 * the data to the node's IDropable and hides the marker. Each handler marks the event handled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using WelvaTo.StateMachine;

namespace WelvaTo.Behavior
{
    public class SmTreeViewDropBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Null until the first DragEnter finds an IDropable DataContext; once set, it is never
        /// changed.
        /// </summary>
        private Type _dataType;
        private TreeViewAdorner _adorner;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.AllowDrop = true;
            AssociatedObject.DragEnter += AssociatedObject_DragEnter;
            AssociatedObject.DragOver += AssociatedObject_DragOver;
            AssociatedObject.DragLeave += AssociatedObject_DragLeave;
            AssociatedObject.Drop += AssociatedObject_Drop;
        }

        private void AssociatedObject_Drop(object sender, DragEventArgs e)
        {
            if (_dataType != null && e.Data.GetDataPresent(_dataType))
            {
                // The drop is passed on only when the element raising it is a StackPanel;
                // otherwise only the marker is hidden.
                var source = sender as StackPanel;
                if (source != null)
                {
                    var dropNode = AssociatedObject.DataContext as IDropable;
                    if (dropNode != null)
                    {
                        // The index passed is always -1 here.
                        dropNode.Drop(e.Data.GetData(_dataType),-1);
                    }
                }
            }
            if (_adorner != null)
            {
                // The marker is hidden even when the drop was rejected.
                _adorner.Remove();
            }
            e.Handled = true;
        }

        private void AssociatedObject_DragLeave(object sender, DragEventArgs e)
        {
            if (_adorner != null)
            {
                _adorner.Remove();
            }
            e.Handled = true;
        }

        private void AssociatedObject_DragOver(object sender, DragEventArgs e)
        {
            // Hidden, and the drop refused, on every move; both are given back only for an allowed
            // target, so the marker vanishes and the cursor shows no drop over disallowed nodes.
            if (_adorner != null)
            {
                _adorner.Remove();
            }
            e.Effects = DragDropEffects.None;
            if (_dataType != null && e.Data.GetDataPresent(_dataType))
            {
                var source = e.Data.GetData(_dataType) as SmTreeViewModelBase;
                var target = AssociatedObject.DataContext as SmTreeViewModelBase;
                // Only siblings qualify: items under different parents, or a node without a view
                // model, leave Effects at None.
                if (source != null && target != null && source.Parent == target.Parent)
                {
                    SetDragDropEffects(e);
                    if (_adorner != null)
                    {
                        _adorner.Update();
                    }
                }
            }
            e.Handled = true;
        }

        private void AssociatedObject_DragEnter(object sender, DragEventArgs e)
        {
            // Does nothing while the DataContext is unset, so the type is looked up again on a
            // later DragEnter.
            if (_dataType == null && AssociatedObject.DataContext != null)
            {
                var dropNode = AssociatedObject.DataContext as IDropable;
                if (dropNode != null)
                {
                    _dataType = dropNode.DataType;
                }
            }
            if (_adorner == null)
            {
                // Created around the element raising the event, and reused for every later drag
                // over it.
                _adorner = new TreeViewAdorner(sender as UIElement);
            }
            e.Handled = true;
        }

        private void SetDragDropEffects(DragEventArgs e)
        {
            // Checks the data type once more: Move if the data has that type, None otherwise.
            e.Effects = DragDropEffects.None;
            if (e.Data.GetDataPresent(_dataType))
            {
                e.Effects = DragDropEffects.Move;
            }
        }
    }
}
