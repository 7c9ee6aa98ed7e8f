// Stand-in for Blend's System.Windows.Interactivity.TriggerAction, TriggerAction<T> and
// TargetedTriggerAction<T> (not served): an action attached to an element, invoked with the
// trigger's parameter; a targeted action acts on Target (TargetObject, else the element).
using System;
using System.Windows;

namespace System.Windows.Interactivity
{
    public abstract class TriggerAction : AttachableObject
    {
        protected TriggerAction(Type associatedType) : base(associatedType, "action")
        {
        }

        /// <summary>Runs the action with the trigger's parameter.</summary>
        public void CallInvoke(object parameter)
        {
            Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected TriggerAction() : base(typeof(T))
        {
        }

        protected T AssociatedObject
        {
            get { return (T)AssociatedObjectCore; }
        }
    }

    public abstract class TargetedTriggerAction<T> : TriggerAction<DependencyObject> where T : class
    {
        public static readonly DependencyProperty TargetObjectProperty =
            DependencyProperty.Register("TargetObject", typeof(object), typeof(TargetedTriggerAction<T>), new PropertyMetadata(null));

        public object TargetObject
        {
            get { return GetValue(TargetObjectProperty); }
            set { SetValue(TargetObjectProperty, value); }
        }

        /// <summary>The target: TargetObject when set, else the element the action is attached to.</summary>
        protected T Target
        {
            get { return (TargetObject ?? AssociatedObject) as T; }
        }
    }
}
