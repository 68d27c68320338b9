/*
 * Turns a framework element into a drop target whose DataContext, if it implements IDropable, says
 * what data type it accepts and receives dropped items. DragEnter must run first: it caches the
 * accepted type and creates the adorner, which DragOver then shows for matching data and DragLeave
 * or Drop hides again. Every handler marks the event handled.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using ASWpfAppNavigator;

namespace WelvaTo.Behavior
{
    public class TreeViewDropBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Read once from the DataContext on the first DragEnter that finds an IDropable and never
        /// refreshed, so a later DataContext change keeps the old type.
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
                // Sender is the associated element, so drops reach the model only when that
                // element is a StackPanel.
                StackPanel panel = sender as StackPanel;
                if (panel != null)
                {
                    // update the model.
                    IDropable target = AssociatedObject.DataContext as IDropable;
                    if (target != null)
                    {
                        // This behavior always passes index -1.
                        target.Drop(e.Data.GetData(_dataType), -1);
                    }
                }
            }
            if (_adorner != null)
                _adorner.Remove();
            e.Handled = true;
        }

        private void AssociatedObject_DragLeave(object sender, DragEventArgs e)
        {
            if (_adorner != null)
                _adorner.Remove();

            e.Handled = true;
        }

        private void AssociatedObject_DragOver(object sender, DragEventArgs e)
        {
            if (_dataType != null && e.Data.GetDataPresent(_dataType))
            {
                // Only reached for data of the accepted type, so the effect set here is always
                // Move.
                SetDragDropEffects(e);
                if (_adorner != null)
                    _adorner.Update();
            }
            e.Handled = true;
        }

        private void AssociatedObject_DragEnter(object sender, DragEventArgs e)
        {
            // Until a type is known, DragOver shows nothing and Drop passes nothing to the model.
            if (_dataType == null && (AssociatedObject.DataContext != null))
            {
                IDropable target = AssociatedObject.DataContext as IDropable;
                if (target != null)
                    _dataType = target.DataType;
            }
            // One adorner per behavior, created on the first DragEnter and reused afterwards. It
            // starts hidden; DragOver shows it only for data of the accepted type.
            if (_adorner == null)
            {
                _adorner = new TreeViewAdorner(sender as UIElement);
                _adorner.Remove();
            }
            e.Handled = true;
        }

        private void SetDragDropEffects(DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            if (e.Data.GetDataPresent(_dataType))
            {
                e.Effects = DragDropEffects.Move;
            }
        }
    }
}
