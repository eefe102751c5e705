/*
 * Replacement of the outside behaviours library (System.Windows.Interactivity): a Behavior<T>
 * attaches to the element whose Interaction.Behaviors collection holds it. The behaviours are
 * Freezables held in a FreezableCollection set on the element, so bindings on them see the
 * element's DataContext.
 */
using System;
using System.Collections.Specialized;

namespace System.Windows.Interactivity
{
    public abstract class Behavior : Freezable
    {
        /// <summary>
        /// The element the behaviour is attached to, or null while detached.
        /// </summary>
        protected DependencyObject AssociatedObject { get; private set; }

        internal void Attach(DependencyObject element)
        {
            if (AssociatedObject == element)
                return;
            AssociatedObject = element;
            OnAttached();
        }

        internal void Detach()
        {
            if (AssociatedObject == null)
                return;
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }

    /// <summary>
    /// The behaviours of one element: each is attached when it is added and detached when it is
    /// removed.
    /// </summary>
    public class BehaviorCollection : FreezableCollection<Behavior>
    {
        private DependencyObject owner;

        public BehaviorCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        internal void Attach(DependencyObject element)
        {
            owner = element;
            foreach (Behavior behavior in this)
                behavior.Attach(owner);
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (Behavior behavior in e.OldItems)
                    behavior.Detach();
            if (e.Action == NotifyCollectionChangedAction.Reset)
                return;
            if (owner != null && e.NewItems != null)
                foreach (Behavior behavior in e.NewItems)
                    behavior.Attach(owner);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }
    }

    public static class Interaction
    {
        /// <summary>
        /// Registered under another name than "Behaviors", so XAML fills the collection
        /// GetBehaviors returns instead of setting a new one.
        /// </summary>
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached("ShadowBehaviors",
            typeof(BehaviorCollection), typeof(Interaction), new FrameworkPropertyMetadata(null, OnBehaviorsChanged));

        public static BehaviorCollection GetBehaviors(DependencyObject element)
        {
            var behaviors = (BehaviorCollection)element.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                element.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        private static void OnBehaviorsChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            ((BehaviorCollection)e.NewValue)?.Attach(element);
        }
    }
}
