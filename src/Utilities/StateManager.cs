/*
 * Provides an attached string property that drives visual states from bindings: whenever its value
 * changes, the change callback moves the element into the state of that name with transitions.
 * Controls go through GoToState, and other FrameworkElements through GoToElementState. The two
 * static helpers can also be called directly and return VisualStateManager's success flag.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WelvaTo.Utilities
{
    public class StateManager : DependencyObject
    {
        public static string GetVisualStateProperty(DependencyObject i_Obj)
        {
            return (string)i_Obj.GetValue(VisualStatePropertyProperty);
        }

        public static void SetVisualStateProperty(DependencyObject i_Obj, string i_Value)
        {
            i_Obj.SetValue(VisualStatePropertyProperty, i_Value);
        }

        /// <summary>
        /// The callback runs only when the effective value changes, so setting the same state name
        /// twice does not replay the transition.
        /// </summary>
        public static readonly DependencyProperty VisualStatePropertyProperty =
            DependencyProperty.RegisterAttached("VisualStateProperty",
                                                typeof(string),
                                                typeof(StateManager),
                                                new PropertyMetadata((i_S, i_E) =>
                                                {
                                                    string val = i_E.NewValue as string;

                                                    Control c = i_S as Control;
                                                    FrameworkElement fe = i_S as FrameworkElement;
                                                    // Any other DependencyObject makes the callback
                                                    // throw; since Control derives from
                                                    // FrameworkElement, a Control is checked first and
                                                    // always takes the GoToState path.
                                                    if ((c == null) && (fe == null))
                                                    {
                                                        throw new InvalidOperationException("This attached property only supports types derived from Controls or FrameworkElements.");
                                                    }

                                                    // A null new value, as when the property is cleared,
                                                    // leaves the current visual state unchanged.
                                                    if (val != null)
                                                    {
                                                        if (c != null)
                                                        {
                                                            GoToState(c, val);
                                                        }
                                                        else
                                                        {
                                                            GoToElementState(fe, val);
                                                        }
                                                    }
                                                }));

        public static bool GoToState(Control i_Ctrl, string i_StateName)
        {
            return VisualStateManager.GoToState(i_Ctrl, i_StateName, true);
        }

        public static bool GoToElementState(FrameworkElement i_FrameworkElement, string i_StateName)
        {
            return VisualStateManager.GoToElementState(i_FrameworkElement, i_StateName, true);
        }
    }
}
