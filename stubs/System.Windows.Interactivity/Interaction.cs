// Stand-in for System.Windows.Interactivity (no registry serves it): a behaviour attaches to an
// element through the attached Interaction.Behaviors collection.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

namespace System.Windows.Interactivity
{
    public abstract class Behavior : DependencyObject
    {
        internal abstract void Attach(DependencyObject element);

        internal abstract void Detach();
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        public T AssociatedObject { get; private set; }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        /// <summary>
        /// The library throws InvalidOperationException for an element that is not of type T, or
        /// for a behaviour already attached elsewhere. This stub throws InvalidCastException from
        /// the cast in the first case and silently re-attaches in the second.
        /// </summary>
        internal override void Attach(DependencyObject element)
        {
            AssociatedObject = (T)element;
            OnAttached();
        }

        internal override void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }
    }

    public class BehaviorCollection : ObservableCollection<Behavior>
    {
    }

    public static class Interaction
    {
        public static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        /// <summary>
        /// The element's behaviours; each one added is attached to the element, each one removed
        /// detached.
        /// </summary>
        public static BehaviorCollection GetBehaviors(DependencyObject element)
        {
            BehaviorCollection behaviors = (BehaviorCollection)element.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                element.SetValue(BehaviorsProperty, behaviors);
                behaviors.CollectionChanged += (s, e) =>
                {
                    if (e.OldItems != null)
                    {
                        foreach (Behavior behavior in e.OldItems)
                        {
                            behavior.Detach();
                        }
                    }
                    if (e.NewItems != null)
                    {
                        foreach (Behavior behavior in e.NewItems)
                        {
                            behavior.Attach(element);
                        }
                    }
                };
            }
            return behaviors;
        }
    }
}
