// Stand-in for Blend's System.Windows.Interactivity.Interaction and BehaviorCollection (not
// served): the attached Behaviors collection XAML writes as <i:Interaction.Behaviors>; a
// behaviour added to it attaches to the element that owns the collection. The attached Triggers
// collection (<i:Interaction.Triggers>, Triggers.cs) does the same for triggers.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    public static partial class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new FrameworkPropertyMetadata(null));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }

    /// <summary>
    /// The behaviours of one element, a freezable value of it (so bindings on the behaviours read
    /// the element's DataContext); a behaviour added is attached to the element.
    /// </summary>
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private readonly DependencyObject _owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            _owner = owner;
            ((INotifyCollectionChanged)this).CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null)
                    foreach (Behavior behavior in e.OldItems)
                        behavior.Detach();
                if (e.NewItems != null)
                    foreach (Behavior behavior in e.NewItems)
                        behavior.Attach(_owner);
            };
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection(_owner);
        }
    }
}
