// Stand-in for Blend's System.Windows.Interactivity.TriggerAction, TriggerAction<T> and
// TargetedTriggerAction<T> (not served): an action attached to an element, invoked with the
// trigger's parameter; a targeted action acts on Target (TargetObject, else the element).
using System;
using System.Windows;

namespace System.Windows.Interactivity
{
    public abstract class TriggerAction : Freezable
    {
        private readonly Type _associatedType;

        protected TriggerAction(Type associatedType)
        {
            _associatedType = associatedType;
        }

        protected DependencyObject AssociatedObjectCore { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == AssociatedObjectCore)
                return;
            if (AssociatedObjectCore != null)
                throw new InvalidOperationException("The action is already attached to another object.");
            if (dependencyObject != null && !_associatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException(string.Format("The action attaches only to a {0}.", _associatedType.Name));
            AssociatedObjectCore = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObjectCore = null;
        }

        /// <summary>Runs the action with the trigger's parameter.</summary>
        public void CallInvoke(object parameter)
        {
            Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);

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
