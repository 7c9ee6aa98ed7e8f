/*
 * Shows a preview panel for the tree node the user navigates to, placing the control that the
 * composite manager builds from the node's id and name into a content placeholder. Handlers
 * subscribed in the constructor reload, clear or keep that panel in step with project changes,
 * collection updates, segment changes and column array changes. `_currentNode` and `_currentID`
 * hold the current selection, and every handler reads them. All panel swaps go through
 * `ViewContent`, which disposes the content it held before.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Controls;
using Prirebex.Model;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Events;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Prism.Events;
using Prism.Regions;
using CommonServiceLocator;

namespace Solrotec.LossReserving.UI.Views
{
    [Export(typeof(CollectionPreviewBC))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CollectionPreviewBC : UserControl, INavigationAware
    {
        #region Private Members

        private NavNodeElement _currentNode;
        ProjectController _projectController;

        #region Previously declared members

        /// <summary>
        /// Mirrors the current node's id, or 0 when there is no node, so the collection update
        /// filter can compare ids without touching the node.
        /// </summary>
        private int _currentID;

        #endregion

        #endregion Private Members

        [ImportingConstructor]
        public CollectionPreviewBC(IEventAggregator eventAggregator)
        {
            InitializeComponent();

            eventAggregator.GetEvent<PrepareForProjectChangeEvent>().Subscribe(_ => ClearPreview(true), ThreadOption.UIThread);
            // The filter lets through only updates whose `CompositeID` matches the node shown now,
            // so `OnUpdate` never reacts to other collections.
            eventAggregator.GetEvent<CollectionUpdatedEvent>().Subscribe(OnUpdate, ThreadOption.UIThread, false, info => _currentID == info.CompositeID);
            eventAggregator.GetEvent<SegmentChangedEvent>().Subscribe(OnSegmentChanged, ThreadOption.UIThread);
            eventAggregator.GetEvent<ColumnArrayChangedIntoFdaEvent>().Subscribe(OnColumnArrayChangedIntoFda, ThreadOption.UIThread);

            _projectController = ServiceLocator.Current.GetInstance<ProjectController>();
        }

        private void OnSegmentChanged(object obj)
        {
            // A null argument blanks the panel but keeps the node, so a later non-null segment
            // change can reload it.
            if(obj == null) ClearPreview(true);  //This is where we have removed composites. 
            else LoadPreview(_currentNode);
        }
        private void OnColumnArrayChangedIntoFda(object obj)
        {
            if(_currentNode == null) return;
            if (obj == null) return;
            // True is passed only as a non-null marker, which makes `OnSegmentChanged` reload the
            // current node.
            OnSegmentChanged(true);
        }
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
 
        // When the reserve point is selected in the tree view then this code executes.
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            NavNodeElement node = navigationContext.NavigationService.Region.Context as NavNodeElement;
            // Navigating again to the node already shown does nothing, which avoids rebuilding an
            // identical panel.
            if (_currentNode != node)
            {
                _currentNode = node;
                _currentID = node ==null ? 0 :node.Id; 
                LoadPreview(node);
            }
        }

        /// <summary>
        /// Not awaited by callers, so a slower earlier load can finish after a later one; its
        /// panel is then disposed, not shown, when its node is no longer the current one.
        /// </summary>
        private async Task LoadPreview(NavNodeElement node)
        {
            UserControl panel = null;
            // If there is no project, the pane is hidden in settings, or there is no node, `panel`
            // stays null, so the placeholder is cleared below.
            if (_projectController?.ProjectVM != null && !_projectController.ProjectVM.Settings.HideCollectionPreviewPane && node != null)
            {
                panel = await CompositeManager.CompositeManager.Instance.GetCompositeControl(node.Id, node.Name);
                if (!ReferenceEquals(node, _currentNode))
                {
                    DisposeHelper.DisposeAndClear(ref panel);
                    return;
                }
            }

            ViewContent = panel;  //This is where we are setting the summary table. 

        }

        protected void OnUpdate(CollectionUpdateInfo info)
        {
            switch (info.TypeOfChange)
            {
                case TypeOfChange.UpdateRequested:
                    // A requested update rebuilds the panel for the node that is current now.
                    LoadPreview(_currentNode);
                    break;

                case TypeOfChange.UpdateCompleted:
                    // A completed update also forgets the node and resets the id to 0, so
                    // navigating back to the same node reloads it instead of being skipped.
                    ClearPreview();
                    break;
            }
        }

        private void ClearPreview(bool keepNode = false)
        {
            // With `keepNode` true, the selection survives, so a project change or segment change
            // can later reload the same node.
            ViewContent = null;
            if (!keepNode)
            {
                _currentNode = null;
                _currentID = 0;
            }
        }

        // This is the property that stores the content of the view
        private object ViewContent
        {
            get
            {
                return ContentPlaceholder.Content;
            }
            set
            {
                // The old content is captured before the swap so it can be disposed after the
                // placeholder stops showing it.
                var priorContent = ContentPlaceholder.Content;
                if (!ReferenceEquals(priorContent,value))
                {
                    ContentPlaceholder.Content = value;
                }

                // the Arius LRC does special things...
                DisposeHelper.DisposeAndClear(ref priorContent);
            }
        }
    }
}
