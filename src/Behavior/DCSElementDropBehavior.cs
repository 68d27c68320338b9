/*
 * Makes the attached element a drop target for the data type given by its IDropable DataContext.
 * Drag enter caches that type once and creates an adorner. Drag over sets the Move effect and
 * moves the adorner to the pointer, and leave or drop removes the adorner. A drop of the matching
 * type on a Grid passes the data and the pointer position within the grid to DropTo.
 */
using DCSUIComponent;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace WelvaTo.Behavior
{
    /// <summary>
    /// 拖拽事件
    /// </summary>
    public class DCSElementDropBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Read from the DataContext on the first drag enter that finds an IDropable, then kept
        /// even if the DataContext later changes.
        /// </summary>
        private Type _dataType;
        private FrameworkElementAdorner _adorner;

        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.AllowDrop = true;
            this.AssociatedObject.DragEnter += this.AssociatedObject_DragEnter;
            this.AssociatedObject.DragOver += this.AssociatedObject_DragOver;
            this.AssociatedObject.DragLeave += this.AssociatedObject_DragLeave;
            this.AssociatedObject.Drop += this.AssociatedObject_Drop;
        }

        private void AssociatedObject_Drop(object sender, DragEventArgs e)
        {
            if (this._dataType != null && e.Data.GetDataPresent(this._dataType))
            {
                // Only a Grid host takes drops; on any other element the data is ignored and only
                // the adorner is removed.
                Grid grid = sender as Grid;
                if (grid != null)
                {
                    Point point = e.GetPosition(grid);
                    IDropable dropVM = this.AssociatedObject.DataContext as IDropable;
                    if (dropVM != null)
                    {
                        dropVM.DropTo(e.Data.GetData(this._dataType), point);
                    }
                }
            }

            if (this._adorner != null)
            {
                this._adorner.Remove();
            }

            // Marking each drag event as handled stops it from bubbling on to ancestor elements.
            e.Handled = true;
        }
        
        private void AssociatedObject_DragLeave(object sender, DragEventArgs e)
        {
            if (this._adorner != null)
            {
                this._adorner.Remove();
            }

            e.Handled = true;
        }

        private void AssociatedObject_DragOver(object sender, DragEventArgs e)
        {
            UIElement uielement = sender as UIElement;
            if (this._dataType != null && uielement != null && e.Data.GetDataPresent(this._dataType))
            {
                this.SetDragDropEffects(e);
                if (this._adorner != null)
                {
                    Point position = e.GetPosition(uielement);
                    this._adorner.Update(position);
                }
            }

            e.Handled = true;
        }

        private void AssociatedObject_DragEnter(object sender, DragEventArgs e)
        {
            if (this._dataType == null && this.AssociatedObject.DataContext != null)
            {
                IDropable vm = this.AssociatedObject.DataContext as IDropable;
                if (vm != null)
                {
                    this._dataType = vm.DataType;
                }
            }

            if (this._adorner == null)
            {
                // Created on the first drag enter and reused for later drags.
                this._adorner = new FrameworkElementAdorner(sender as UIElement);
            }

            e.Handled = true;
        }

        private void SetDragDropEffects(DragEventArgs e)
        {
            // Move when the cached type is present, otherwise None, so the cursor shows that the
            // target refuses the data.
            e.Effects = DragDropEffects.None;
            if (e.Data.GetDataPresent(this._dataType))
            {
                e.Effects = DragDropEffects.Move;
            }
        }
    }
}
