/*
 * An attached property that turns an element into a drag source. Setting it to true hooks preview
 * mouse-down and mouse-move, and setting it to false unhooks them. Mouse-down records the start
 * point. A move with the left button held past the system drag distance starts a move drag of the
 * DataContext of the element under the mouse, if that DataContext is IDragable. The start point is
 * one static field that every element using the property shares.
 */
using System.Windows;
using System.Windows.Input;
using WelvaTo.Behavior;

namespace WelvaTo.DragDrop
{
    /// <summary>
    /// Attached to a tree or list, starts a drag of the IDragable item under the mouse; the data
    /// goes under the item's DataType, which the drop behaviours look for.
    /// </summary>
    public static class DragSource
    {
        /// <summary>
        /// GetPosition(null) takes the point relative to the window's root, so points from
        /// different elements can be compared.
        /// </summary>
        private static Point _startPoint;

        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragSource), new PropertyMetadata(false, OnIsDragSourceChanged));

        public static bool GetIsDragSource(DependencyObject i_Obj)
        {
            return (bool)i_Obj.GetValue(IsDragSourceProperty);
        }

        public static void SetIsDragSource(DependencyObject i_Obj, bool i_Value)
        {
            i_Obj.SetValue(IsDragSourceProperty, i_Value);
        }

        private static void OnIsDragSourceChanged(DependencyObject i_Obj, DependencyPropertyChangedEventArgs i_E)
        {
            UIElement element = i_Obj as UIElement;
            // Objects that are not UIElements have no mouse events to hook, so the value is
            // ignored for them.
            if (element == null)
            {
                return;
            }
            if ((bool)i_E.NewValue)
            {
                element.PreviewMouseLeftButtonDown += Element_PreviewMouseLeftButtonDown;
                element.PreviewMouseMove += Element_PreviewMouseMove;
            }
            else
            {
                element.PreviewMouseLeftButtonDown -= Element_PreviewMouseLeftButtonDown;
                element.PreviewMouseMove -= Element_PreviewMouseMove;
            }
        }

        private static void Element_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _startPoint = e.GetPosition(null);
        }

        private static void Element_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Vector moved = _startPoint - e.GetPosition(null);
            // The move is ignored only while it stays under the minimum on both axes; going far
            // enough on either axis starts the drag.
            if (System.Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
                && System.Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            FrameworkElement source = e.OriginalSource as FrameworkElement;
            IDragable dragable = source == null ? null : source.DataContext as IDragable;
            if (dragable == null)
            {
                return;
            }
            // The format is the full name of DataType, which is the name that GetDataPresent(Type)
            // on the drop side looks up.
            DataObject data = new DataObject(dragable.DataType.FullName, source.DataContext);
            // DoDragDrop blocks until the drop ends. Only a completed move asks the item to remove
            // itself.
            if (System.Windows.DragDrop.DoDragDrop((DependencyObject)sender, data, DragDropEffects.Move) == DragDropEffects.Move)
            {
                dragable.Remove(source.DataContext);
            }
        }
    }
}
