/*
 * Attached DoubleClickToOpen property. When it is true on a control, a double-click opens a
 * docking window for the Node in that control's DataContext. The handler builds a control of the
 * node's ViewType through FactoryBuilder and binds its DataContext to the node's resolved data
 * path on the current LOB of the project view model. It then builds a title and shows the control
 * through the docking window factory. Setting the property back to false unhooks the handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Prirebex.Model;
using CommonServiceLocator;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel;
using Belnevan.Client.Common;
namespace Solrotec.LossReserving.UI.Views
{
    public static class StochasticNavigationManager
    {
        #region DoubleClickToOpen

        public static readonly DependencyProperty DoubleClickToOpenProperty = DependencyProperty.RegisterAttached("DoubleClickToOpen", typeof(bool), typeof(StochasticNavigationManager), new PropertyMetadata(OnDoubleClickToOpenChanged));

        public static void SetDoubleClickToOpen(DependencyObject o, bool value) => o.SetValue(DoubleClickToOpenProperty, value);
        public static bool GetDoubleClickToOpen(DependencyObject o) => (bool)o.GetValue(DoubleClickToOpenProperty);

        private static void OnDoubleClickToOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Targets that are not a Control pass null, which both helpers ignore.
            if ((bool)e.NewValue)
                AttachToControl(d as Control);
            else
                DetachFromControl(d as Control);
        }

        private static void AttachToControl(Control ctrl)
        {
            if (ctrl != null)
                ctrl.MouseDoubleClick += MouseDoubleClick;
        }

        private static void DetachFromControl(Control ctrl)
        {
            if (ctrl != null)
                ctrl.MouseDoubleClick -= MouseDoubleClick;
        }

        private static void MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Nothing happens when the DataContext is not a Node or the Node has no ViewType.
            if (((Control)sender).DataContext is Node data && data.ViewType != null)
            {
                Control ctrl = FactoryBuilder.Generate<Func<Control>>(data.ViewType)();
                if (data.Tag != null)
                    ctrl.Tag = data.Tag;

                ISupportNode objectContext = GetProjectViewModel().CurrentLOB;
                
                // The binding path is resolved against the current LOB, so the new view's
                // DataContext comes from that object.
                ctrl.SetBinding(FrameworkElement.DataContextProperty,
                                new Binding(data.GetFullResolvedDataPath()) { Source = objectContext });

                // Nodes that vary by segment get the LOB title as a prefix: title T and breadcrumb
                // B give "T > B". Other nodes use the breadcrumb title alone.
                var title = data.VariesBySegment ?
                    String.Join(" > ", objectContext.Title, data.BreadCrumbTitle) :
                    data.BreadCrumbTitle;

                // The resolved path and view type form the token that is handed to the window.
                ViewReference newView = new ViewReference(data.GetFullResolvedDataPath(), data.ViewType) { Name = title };

                WrapInWindow(ctrl, newView);
            }
        }

        private static Window WrapInWindow(Control content, Token token)
        {
            // The window takes its DataTitle from the token name and its composite manager from
            // the service locator. Its Owner is set to null before it is shown.
            var window = ServiceLocator.Current.GetInstance<IDockingWindowFactory>().Create(content);
            window.DataTitle = token.Name;
            window.Token = token;

            var mainWindow = ServiceLocator.Current.GetInstance<Window>("MainWindow");
            window.Owner = null;
            window.CompositeManager = ServiceLocator.Current.GetInstance<ICompositeManager>();
            window.Show();
            return (Window)window;
        }

        /// <summary>
        /// Looks up the ObjectDataProvider registered as ViewModelProvider; the result is null when
        /// its Data is not a ProjectViewModel.
        /// </summary>
        private static ProjectViewModel GetProjectViewModel() => ServiceLocator.Current.GetInstance<ObjectDataProvider>("ViewModelProvider").Data as ProjectViewModel;

        #endregion
    }
}
