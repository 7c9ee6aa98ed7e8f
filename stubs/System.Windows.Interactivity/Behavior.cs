// Stand-in for Blend's System.Windows.Interactivity.Behavior and Behavior<T> (not served): a
// behaviour attaches to one object, which it sees as AssociatedObject from OnAttached until
// OnDetaching. Like Blend's, it is a Freezable, so its bindings read the DataContext of the element
// whose Behaviors collection holds it.
using System;
using System.Windows;

namespace System.Windows.Interactivity
{
    public abstract class Behavior : Freezable
    {
        private readonly Type _associatedType;

        protected Behavior(Type associatedType)
        {
            _associatedType = associatedType;
        }

        protected DependencyObject AssociatedObjectCore { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == AssociatedObjectCore)
                return;
            if (AssociatedObjectCore != null)
                throw new InvalidOperationException("The behavior is already attached to another object.");
            if (dependencyObject != null && !_associatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException(string.Format("The behavior attaches only to a {0}.", _associatedType.Name));
            AssociatedObjectCore = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObjectCore = null;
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
        protected Behavior() : base(typeof(T))
        {
        }

        protected T AssociatedObject
        {
            get { return (T)AssociatedObjectCore; }
        }
    }
}
