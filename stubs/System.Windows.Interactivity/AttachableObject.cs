// Part of the stand-in for Blend's System.Windows.Interactivity (not served): what a behaviour
// and a trigger action share. Each attaches to one object of its associated type, which it sees
// from OnAttached until OnDetaching. Like Blend's, it is a Freezable, so its bindings read the
// DataContext of the element whose collection holds it.
using System;
using System.Windows;

namespace System.Windows.Interactivity
{
    public abstract class AttachableObject : Freezable
    {
        private readonly Type _associatedType;
        private readonly string _kind;

        internal AttachableObject(Type associatedType, string kind)
        {
            _associatedType = associatedType;
            _kind = kind;
        }

        protected DependencyObject AssociatedObjectCore { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == AssociatedObjectCore)
                return;
            if (AssociatedObjectCore != null)
                throw new InvalidOperationException(string.Format("The {0} is already attached to another object.", _kind));
            if (dependencyObject != null && !_associatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException(string.Format("The {0} attaches only to a {1}.", _kind, _associatedType.Name));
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
}
