// Stand-in for Blend's System.Windows.Interactivity.Behavior and Behavior<T> (not served): a
// behaviour attaches to one object (AttachableObject), which it sees as AssociatedObject.
using System;
using System.Windows;

namespace System.Windows.Interactivity
{
    public abstract class Behavior : AttachableObject
    {
        protected Behavior(Type associatedType) : base(associatedType, "behavior")
        {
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
