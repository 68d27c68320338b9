/*
 * Attached property that turns a true value into a deferred keyboard focus request on the element
 * it is set on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace WelvaTo.Behavior
{
    /// <summary>
    /// AutoFocusProvider provides "focuseble" property so that controls with
    /// "IsFocused" property set to "true" get the Focus after rendering.
    /// Example: XAML : (&lt;TextBox b:AutoFocusProvider.IsFocused="True"&gt;)
    /// </summary>
    public class AutoFocusProvider
    {
        public static readonly DependencyProperty IsFocusedProperty = DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(AutoFocusProvider), new UIPropertyMetadata(false, OnIsFocusedPropertyChanged));

        public static bool GetIsFocused(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusedProperty, value);
        }

        private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Throws InvalidCastException if the property is set on something that is not a
            // UIElement.
            UIElement uie = (UIElement)d;
            if ((bool)e.NewValue)
            {
                if (uie.Dispatcher != null)
                {
                    // Focus is queued on the dispatcher instead of being called here, so it runs
                    // after the current dispatcher operation returns rather than inside the
                    // property change.
                    uie.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
                        delegate()
                        {
                            uie.Focus();
                        }
                        ));
                    // Resetting to false at once makes a later true a real change that fires this
                    // callback again; the reset itself re-enters with false and does nothing.
                    uie.SetValue(IsFocusedProperty, false);
                }
            }
        }
    }
}
