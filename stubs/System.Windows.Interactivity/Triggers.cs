// Stand-in for Blend's System.Windows.Interactivity triggers (not served): TriggerBase with its
// Actions, EventTrigger (runs its actions when the named event of SourceObject, or of the element
// it is attached to, is raised, with the event's arguments) and the attached Interaction.Triggers
// collection XAML writes as <i:Interaction.Triggers>. Triggers and actions are Freezables held in
// the element's collection, so their bindings see the element's DataContext.
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;

namespace System.Windows.Interactivity
{
    public sealed class TriggerActionCollection : FreezableCollection<TriggerAction>
    {
        protected override Freezable CreateInstanceCore()
        {
            return new TriggerActionCollection();
        }
    }

    [ContentProperty("Actions")]
    public abstract class TriggerBase : Freezable
    {
        private static readonly DependencyPropertyKey ActionsPropertyKey =
            DependencyProperty.RegisterReadOnly("Actions", typeof(TriggerActionCollection), typeof(TriggerBase), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty ActionsProperty = ActionsPropertyKey.DependencyProperty;

        protected TriggerBase()
        {
            var actions = new TriggerActionCollection();
            SetValue(ActionsPropertyKey, actions);
            // Actions added once the trigger is attached (XAML may add them later) attach too.
            ((System.Collections.Specialized.INotifyCollectionChanged)actions).CollectionChanged += (s, e) =>
            {
                if (AssociatedObject == null)
                    return;
                if (e.OldItems != null)
                    foreach (TriggerAction action in e.OldItems)
                        action.Detach();
                if (e.NewItems != null)
                    foreach (TriggerAction action in e.NewItems)
                        action.Attach(AssociatedObject);
            };
        }

        public TriggerActionCollection Actions
        {
            get { return (TriggerActionCollection)GetValue(ActionsProperty); }
        }

        protected DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == AssociatedObject)
                return;
            if (AssociatedObject != null)
                throw new InvalidOperationException("The trigger is already attached to another object.");
            AssociatedObject = dependencyObject;
            foreach (var action in Actions)
                action.Attach(dependencyObject);
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            foreach (var action in Actions)
                action.Detach();
            AssociatedObject = null;
        }

        /// <summary>Runs every action, in order, with the parameter.</summary>
        protected void InvokeActions(object parameter)
        {
            foreach (var action in Actions)
                action.CallInvoke(parameter);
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

    public class EventTrigger : TriggerBase
    {
        public static readonly DependencyProperty SourceObjectProperty =
            DependencyProperty.Register("SourceObject", typeof(object), typeof(EventTrigger),
                new PropertyMetadata(null, (d, e) => ((EventTrigger)d).OnSourceChanged()));

        private object _source;
        private EventInfo _event;
        private Delegate _handler;

        public EventTrigger()
        {
        }

        public EventTrigger(string eventName)
        {
            EventName = eventName;
        }

        public string EventName { get; set; }

        public object SourceObject
        {
            get { return GetValue(SourceObjectProperty); }
            set { SetValue(SourceObjectProperty, value); }
        }

        protected override void OnAttached()
        {
            OnSourceChanged();
        }

        protected override void OnDetaching()
        {
            Unhook();
        }

        private void OnSourceChanged()
        {
            Unhook();
            var source = SourceObject ?? AssociatedObject;
            if (source == null || AssociatedObject == null || string.IsNullOrEmpty(EventName))
                return;
            _event = source.GetType().GetEvent(EventName);
            if (_event == null)
                throw new ArgumentException(string.Format("{0} has no event {1}.", source.GetType().Name, EventName));
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, this,
                typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance));
            _event.AddEventHandler(source, _handler);
            _source = source;
        }

        private void Unhook()
        {
            if (_source != null)
                _event.RemoveEventHandler(_source, _handler);
            _source = null;
            _event = null;
            _handler = null;
        }

        private void OnEvent(object sender, EventArgs e)
        {
            InvokeActions(e);
        }
    }

    public sealed class TriggerCollection : FreezableCollection<TriggerBase>
    {
        internal DependencyObject Owner { get; set; }

        public TriggerCollection()
        {
            ((System.Collections.Specialized.INotifyCollectionChanged)this).CollectionChanged += (s, e) =>
            {
                if (Owner == null)
                    return;
                if (e.OldItems != null)
                    foreach (TriggerBase trigger in e.OldItems)
                        trigger.Detach();
                if (e.NewItems != null)
                    foreach (TriggerBase trigger in e.NewItems)
                        trigger.Attach(Owner);
            };
        }

        protected override Freezable CreateInstanceCore()
        {
            return new TriggerCollection();
        }
    }
}
