using System;
using System.Windows;
using System.Windows.Data;

namespace Solrotec.LossReserving.UI.Graphs
{
    /// <summary>
    ///     Helper class to make it easy to observe change events on a property (e.g. Transform.Rotation)
    ///     and hook a ValueChanged event.  Usage:
    ///     propertyChangeNotifier = new PropertyChangeNotifier(transform, Transform.RotationProperty);
    ///     propertyChangeNotifier.ValueChanged += new EventHandler(OnRotationChanged);
    /// </summary>
    public sealed class PropertyChangeNotifier : DependencyObject, IDisposable
    {
        #region Fields

        /// <summary>
        /// Use a WeakReference to the property source so that this notifier does not cause the source object
        /// (e.g. a UIElement) to be kept alive longer than necessary.
        /// </summary>
        private WeakReference _propertySource;

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Registered on the notifier itself so the binding below has a target. The change callback
        /// is the only path to ValueChanged. The default is null, so a source that starts at null
        /// raises nothing.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(PropertyChangeNotifier),
                new FrameworkPropertyMetadata((object) null,
                    OnPropertyChanged));

        #endregion

        #region .ctor

        /// <summary>
        ///     Initialize a new instance of PropertyChangeNotifier.
        /// </summary>
        /// <param name="propertySource">Property source object (e.g. a UIElement)</param>
        /// <param name="path">Path to property to observe (e.g. "Opacity" or "Transform.Duration")</param>
        /// <exception cref="ArgumentNullException">If one of the required input parameters is null.</exception>
        public PropertyChangeNotifier(DependencyObject propertySource, string path)
            : this(propertySource, new PropertyPath(path))
        {
        }

        /// <summary>
        ///     Initialize a new instance of PropertyChangeNotifier.
        /// </summary>
        /// <param name="propertySource">Property source object (e.g. a UIElement)</param>
        /// <param name="property">DependencyProperty on propertySource to observe (e.g. UIElement.OpacityProperty)</param>
        /// <exception cref="ArgumentNullException">If one of the required input parameters is null.</exception>
        public PropertyChangeNotifier(DependencyObject propertySource, DependencyProperty property)
            : this(propertySource, new PropertyPath(property))
        {
        }

        /// <summary>
        ///     Initialize a new instance of PropertyChangeNotifier.
        /// </summary>
        /// <param name="propertySource">Property source object (e.g. a UIElement)</param>
        /// <param name="property">Property object on propertySource to observe (e.g. new PropertyPath("Transform.Duration"))</param>
        /// <exception cref="ArgumentNullException">If one of the required input parameters is null.</exception>
        public PropertyChangeNotifier(DependencyObject propertySource, PropertyPath property)
        {
            if (propertySource == null)
            {
                throw new ArgumentNullException("propertySource");
            }

            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            _propertySource = new WeakReference(propertySource);

            Binding binding = new Binding();
            binding.Path = property;
            // OneWay means the notifier only reads the source and never writes back to it.
            binding.Mode = BindingMode.OneWay;
            binding.Source = propertySource;
            // Source is set explicitly, so the binding resolves without a visual tree or
            // DataContext. A value transferred here arrives before any caller can subscribe, so
            // ValueChanged does not report it.
            BindingOperations.SetBinding(this, ValueProperty, binding);
        }

        #endregion

        #region Properties

        /// <summary>
        ///     PropertySource - DependencyObject.  Property source object (e.g. a UIElement)
        /// </summary>
        public DependencyObject PropertySource
        {
            get
            {
                try
                {
                    // The target can be collected between IsAlive and Target. The 'as' cast then
                    // still yields null.
                    return _propertySource.IsAlive ? _propertySource.Target as DependencyObject : null;
                }
                catch
                {
                    // Any failure reading the reference is reported as a missing source rather
                    // than thrown.
                    return null;
                }
            }
        }

        /// <summary>
        ///     Value - object.  Represents the current value of the property being observed.  You can
        ///     retrieve the value by the Value property, but more typically you would use the
        ///     ValueChanged event.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        public object Value
        {
            get { return GetValue(ValueProperty); }
            // Assigning Value sets a local value that replaces the OneWay binding. After that,
            // source changes are no longer observed.
            set { SetValue(ValueProperty, value); }
        }

        #endregion

        #region Events

        /// <summary>
        ///     ValueChanged - EventHandler.  (Standard EventHandler)
        /// </summary>
        public event EventHandler ValueChanged;

        #endregion

        #region Event Handlers

        /// <summary>
        ///     Called when Value property change is observed on the source (propertySource/property that were passed to our
        ///     constructor).
        ///     Notifies anyone listening to our ValueChanged event.
        /// </summary>
        /// <param name="d">DependencyObject on which property change occurred.</param>
        /// <param name="e">State information and event data associated with property change event.</param>
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only for ValueProperty on this sealed type, so the cast
            // always succeeds.
            PropertyChangeNotifier p = (PropertyChangeNotifier) d;
            if (p.ValueChanged != null)
            {
                // The sender is the notifier, not the source, and the args carry no old or new
                // value. Read Value or PropertySource instead.
                p.ValueChanged(p, EventArgs.Empty);
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Clearing the binding returns Value to its default of null, which can raise
            // ValueChanged once more. Subscribers are not detached here.
            BindingOperations.ClearBinding(this, ValueProperty);
        }

        #endregion
    }
}
