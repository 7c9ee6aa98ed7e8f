using System;
using System.Windows;
using System.Windows.Data;
using CommonServiceLocator;
using Prism.Events;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Events;

namespace Solrotec.LossReserving.UI.Views.ContentItems
{
    /// <summary>
    /// The Model Selections of a segment node in a window of its own: the ModelSelections view
    /// shows the node's data (a Segment), and the window takes the view's title. Closing it
    /// publishes ModelSelectionsWindowClosedEvent with the node, so the module opens a new one
    /// next time.
    /// </summary>
    public class ModelSelectionsWindow : Window
    {
        private readonly Node _node;

        public ModelSelectionsWindow(Node node)
        {
            _node = node;
            var view = new ModelSelections { DataContext = node?.DataSource };
            SetBinding(TitleProperty, new Binding("Title") { Source = view });
            Content = view;
            SizeToContent = SizeToContent.WidthAndHeight;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<ModelSelectionsWindowClosedEvent>().Publish(_node);
        }
    }
}
