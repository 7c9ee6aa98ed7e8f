// Stand-in for Blend's triggers (System.Windows.Interactivity.TriggerBase, TriggerCollection,
// TriggerActionCollection, EventTrigger; not served): a trigger in an element's attached Triggers
// collection invokes its actions with a parameter. The collections are freezable values of the
// element, so bindings on triggers and actions read the element's DataContext. An EventTrigger
// listens to the event named by its EventName on its source (SourceObject when set, else the
// element, which need not have the event) and invokes its actions with the event's arguments.
using System.Collections.Specialized;
using System.Reflection;
using System.Windows.Markup;

namespace System.Windows.Interactivity
{
    public static partial class Interaction
    {
        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new FrameworkPropertyMetadata(null));

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection(obj);
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }
    }

    /// <summary>The triggers of one element; a trigger added is attached to the element.</summary>
    public sealed class TriggerCollection : FreezableCollection<TriggerBase>
    {
        private readonly DependencyObject _owner;

        internal TriggerCollection(DependencyObject owner)
        {
            _owner = owner;
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (TriggerBase trigger in e.OldItems)
                    trigger.Detach();
            if (e.NewItems != null)
                foreach (TriggerBase trigger in e.NewItems)
                    trigger.Attach(_owner);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new TriggerCollection(_owner);
        }
    }

    /// <summary>The actions of one trigger, attached to the element the trigger is attached to.</summary>
    public sealed class TriggerActionCollection : FreezableCollection<TriggerAction>
    {
        internal DependencyObject AssociatedObject { get; set; }

        internal TriggerActionCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null)
                    foreach (TriggerAction action in e.OldItems)
                        action.Detach();
                if (e.NewItems != null && AssociatedObject != null)
                    foreach (TriggerAction action in e.NewItems)
                        action.Attach(AssociatedObject);
            };
        }

        protected override Freezable CreateInstanceCore()
        {
            return new TriggerActionCollection();
        }
    }

    [ContentProperty("Actions")]
    public abstract class TriggerBase : Freezable
    {
        private static readonly DependencyPropertyKey ActionsPropertyKey =
            DependencyProperty.RegisterReadOnly("Actions", typeof(TriggerActionCollection), typeof(TriggerBase), new PropertyMetadata(null));

        protected TriggerBase()
        {
            SetValue(ActionsPropertyKey, new TriggerActionCollection());
        }

        public TriggerActionCollection Actions
        {
            get { return (TriggerActionCollection)GetValue(ActionsPropertyKey.DependencyProperty); }
        }

        protected DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == AssociatedObject)
                return;
            if (AssociatedObject != null)
                throw new InvalidOperationException("The trigger is already attached to another object.");
            AssociatedObject = dependencyObject;
            Actions.AssociatedObject = dependencyObject;
            foreach (var action in Actions)
                action.Attach(dependencyObject);
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            foreach (var action in Actions)
                action.Detach();
            Actions.AssociatedObject = null;
            AssociatedObject = null;
        }

        /// <summary>Invokes every action, in order, with the parameter.</summary>
        protected void InvokeActions(object parameter)
        {
            // Blend raises TriggerBase.PreviewInvoke before running the actions and skips them
            // when a handler cancels it; this stub has no such event and runs the actions every
            // time.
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
            DependencyProperty.Register("SourceObject", typeof(object), typeof(EventTrigger), new PropertyMetadata(null, OnSourceObjectChanged));

        private static readonly MethodInfo OnEventMethod = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic);

        private object _source;
        private Delegate _handler;

        public object SourceObject
        {
            get { return GetValue(SourceObjectProperty); }
            set { SetValue(SourceObjectProperty, value); }
        }

        /// <summary>
        /// A plain property with no default in this stub, so it cannot be bound, and changing it
        /// after attaching does not move the handler. Left unset, attaching throws, because
        /// Type.GetEvent rejects a null name. In Blend, EventName is a dependency property that
        /// defaults to "Loaded" and listens again when it changes.
        /// </summary>
        public string EventName { get; set; }

        protected virtual string GetEventName()
        {
            return EventName;
        }

        protected override void OnAttached()
        {
            Listen(SourceObject ?? AssociatedObject);
        }

        protected override void OnDetaching()
        {
            Listen(null);
        }

        private static void OnSourceObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var trigger = (EventTrigger)d;
            if (trigger.AssociatedObject != null)
                trigger.Listen(e.NewValue ?? trigger.AssociatedObject);
        }

        private void Listen(object source)
        {
            var eventName = GetEventName();
            if (_source != null)
                _source.GetType().GetEvent(eventName).RemoveEventHandler(_source, _handler);
            _source = null;
            if (source == null)
                return;
            var eventInfo = source.GetType().GetEvent(eventName);
            if (eventInfo == null)
            {
                // The element itself (no SourceObject yet, e.g. before its binding is resolved)
                // need not have the event.
                if (SourceObject == null)
                    return;
                throw new ArgumentException(string.Format("{0} has no event {1}.", source.GetType().Name, eventName));
            }
            _handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, OnEventMethod);
            eventInfo.AddEventHandler(source, _handler);
            _source = source;
        }

        private void OnEvent(object sender, EventArgs e)
        {
            InvokeActions(e);
        }
    }
}
