using System.ComponentModel.Composition;
using System.Linq;
using CommonServiceLocator;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Controls.Navigation;
using Solrotec.LossReserving.UI.ViewModel;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// A stochastic group of the table library ("Models", "ODP Bootstrap Aggregation",
    /// "Aggregation Results"): the model views of the current segment under the models node named
    /// by the view name. A double-click on one opens it (StochasticNavigationManager).
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StochasticItemsView : TableNavigationControl, IDependOnViewName
    {
        public StochasticItemsView()
        {
            InitializeComponent();
        }

        public string NodeName { get; private set; }

        public string ViewName { get; private set; }

        public void SetName(string name, string viewName)
        {
            NodeName = name;
            ViewName = viewName;
            LoadItems();
        }

        /// <summary>
        /// The children of the models node named ViewName (else NodeName); none without a project.
        /// </summary>
        private void LoadItems()
        {
            var project = ServiceLocator.Current.GetInstance<ProjectController>()?.ProjectVM;
            Node models = ((ISupportNode)project?.CurrentLOB)?.ModelsNode;
            var node = models?.FindName(ViewName) ?? models?.FindName(NodeName);
            ItemsTree.ItemsSource = node?.ToList();
        }
    }
}
