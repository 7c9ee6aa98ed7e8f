/*
 * A base user control that links a view to its data context and to the window hosting it. When the
 * data context's IsDeleted becomes true, it raises the TableDeletedEvent. CompositeTitle follows
 * Title. On unload, the data context is cleared and then disposed. When the control sits directly
 * in a Window, that window's SizeToContent is bound two-way to WindowSizeToContent, so subclasses
 * hear about sizing through SetConstrained.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Solrotec.Prism;
using Prism.Events;
using Prirebex.Model;
using Solrotec.LossReserving.UI.Controls;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Events;
using System.Windows.Data;
using CommonServiceLocator;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Base (code behind) for deterministic view classes.
    /// </summary>
    public class DeterministicViewBase : UserControl
    {
        /// <summary>
        /// Changes go to OnIsDataSourceDeletedChanged. Because the default is false, nothing is
        /// raised until the binding first yields true.
        /// </summary>
        public static readonly DependencyProperty IsDataSourceDeletedProperty =
            DependencyProperty.Register("IsDataSourceDeleted", typeof(bool), typeof(DeterministicViewBase), new PropertyMetadata(false,
                (d, e) => ((DeterministicViewBase)d).OnIsDataSourceDeletedChanged(e)));

        public static readonly DependencyProperty TitleProperty
           = DependencyProperty.Register("Title", typeof(string), typeof(DeterministicViewBase), new PropertyMetadata(null));

        /// <summary>
        /// The constructor binds this one-way to Title. Setting CompositeTitle directly replaces
        /// that binding with a local value.
        /// </summary>
        public static readonly DependencyProperty CompositeTitleProperty
           = DependencyProperty.Register("CompositeTitle", typeof(string), typeof(DeterministicViewBase), new PropertyMetadata(null));

        /// <summary>
        /// Seeded from the parent window in OnVisualParentChanged before the two-way binding is
        /// attached.
        /// </summary>
        private SizeToContent windowSizeToContent;
        private string _title;

        /// <summary>
        /// Constructor for the DeterministicViewBase
        /// </summary>
        public DeterministicViewBase()
        {
            // The IsDeleted binding has no source, so it resolves against whatever DataContext is
            // current. If the context has no IsDeleted, the binding fails and the property stays
            // false.
            Unloaded += OnUnloaded;

            // Bind the table deleted event to the data context.
            BindingOperations.SetBinding(this, DeterministicViewBase.IsDataSourceDeletedProperty, new Binding("IsDeleted"));

            //bind the compositeTitle to the title
            BindingOperations.SetBinding(this, DeterministicViewBase.CompositeTitleProperty, new Binding("Title") { Source = this });

            // If the locator returns null, the control simply never receives object-updated
            // notifications.
            var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            if (eventAggregator != null)
                eventAggregator.GetEvent<UserDefinedObjectUpdatedEvent>().Subscribe(UpdateUserDefinedObjectName);
        }

        /// <summary>
        /// Does nothing by default. Subclasses override it to rename whatever they display when a
        /// user-defined object changes.
        /// </summary>
        protected virtual void UpdateUserDefinedObjectName(UserDefinedObjectUpdatedEventArgs args) { }

        protected virtual void OnUnloaded(object sender, RoutedEventArgs args)
        {
            // The as-cast yields null for contexts that are not disposable.
            var disposable = (DataContext as IDisposable);

            // Clearing first detaches every binding from the old context before it is disposed.
            DataContext = null;

            DisposeHelper.DisposeAndClear(ref disposable);
        }

        /// <summary>
        /// Overrides OnVisualParentChanged.
        /// </summary>
        /// <param name="oldParent">The old parent.</param>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            // Only a Window that is the direct parent is handled. A control nested deeper never
            // gets the size binding.
            Window window = Parent as Window;
            if (window != null)
            {
                // A two-way binding first copies source to target. Seeding the field first makes
                // the window keep its current mode instead of taking the field's default.
                windowSizeToContent = window.SizeToContent;
                window.SetBinding(Window.SizeToContentProperty, new Binding("WindowSizeToContent") { Source = this, Mode = BindingMode.TwoWay });
            }
        }

        /// <summary>
        /// Raises the <see cref="AriusWindowBase.TableDeletedEvent" />.
        /// </summary>
        protected virtual void OnTableDeleted()
        {
            // Raised with this control as the source, so handlers can tell which view lost its
            // table.
            this.RaiseEvent(new RoutedEventArgs(AriusWindowBase.TableDeletedEvent, this));
        }

        /// <summary>
        /// Gets the current size to content mode of the parent window.
        /// </summary>
        public SizeToContent WindowSizeToContent
        {
            get { return windowSizeToContent; }
            set
            {
                windowSizeToContent = value;
                // Manual gives SetConstrained(false). Width, Height or WidthAndHeight give true.
                SetConstrained(value != SizeToContent.Manual);
            }
        }

        /// <summary>
        /// Does nothing by default. Subclasses override it to adjust layout when the window sizes
        /// to content.
        /// </summary>
        protected virtual void SetConstrained(bool val) { }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string CompositeTitle
        {
            get { return (string)GetValue(CompositeTitleProperty); }
            set { SetValue(CompositeTitleProperty, value); }
        }

        public string GetStateTitle(string stateName)
        {
            // Example: Title "Triangle" and stateName "Edit" give "Triangle - Edit". A null Title
            // gives " - Edit".
            return Title + " - " + stateName;
        }

        /// <summary>
        /// Gets or sets whether the associated table has been deleted.
        /// </summary>
        public bool IsDataSourceDeleted
        {
            get { return (bool)GetValue(IsDataSourceDeletedProperty); }
            set { SetValue(IsDataSourceDeletedProperty, value); }
        }

        /// <summary>
        /// Property changed notification
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises property change notification
        /// </summary>
        /// <param name="name">proeprty name</param>
        private void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Handle change of data source deleted.
        /// </summary>
        /// <param name="e">The event parameters.</param>
        private void OnIsDataSourceDeletedChanged(DependencyPropertyChangedEventArgs e)
        {
            // The callback fires only on real changes, so only a false-to-true switch raises the
            // event. Going back to false raises nothing.
            if ((bool)e.NewValue)
            {
                OnTableDeleted();
            }
        }
    }
}
