/*
 * Code-behind for a WPF exhibit view that gets its view model from the DataContext and the
 * ProjectController from the service locator. A formula command shows the formula of the grid's
 * current cell. An override updates the view's composite title when a matching user-defined object
 * changes. Two buttons either list the exhibit's dependents or hand its catalog reference to
 * UdoEditHelper for editing.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Events;
using Solrotec.LossReserving.UI.ViewModel;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using CommonServiceLocator;
using Syncfusion.Windows.Controls.Grid;
using MessageBox = System.Windows.MessageBox;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for ExhibitView.xaml
    /// </summary>
    public partial class ExhibitView : DeterministicViewBase, ISupportTitle, ISupportsZoom
    {
        /// <summary>
        /// Resolved through the controller on every read, so it is null until a project view model
        /// with a definition manager is loaded.
        /// </summary>
        private IObjectDefinitionManager _definitionManager => _projectController?.ProjectVM?.ObjectDefinitionManager;
        private ProjectController _projectController;

        public ExhibitView()
        {
            InitializeComponent();
            // Fetched once at construction and kept for the view's lifetime.
            _projectController = ServiceLocator.Current.GetInstance<ProjectController>();
        }

        protected override void SetConstrained(bool val)
        {
            Footnote.Constrained = val;
        }

        public ExhibitViewModel ViewModel => DataContext as ExhibitViewModel;

        private void CanShowFormula(object sender, CanExecuteRoutedEventArgs e)
        {
            // Routing stops here. The command is enabled whenever a view model is attached, even
            // if the current cell has no formula; ShowFormula checks that case itself.
            e.ContinueRouting = false;
            e.CanExecute = HasFormula();
        }

        private bool HasFormula()
        {
            return ViewModel != null;
        }

        private void ShowFormula(object sender, ExecutedRoutedEventArgs e)
        {
            GridCurrentCell currentCell = GridControl.CurrentCell;
            if (ViewModel != null)
            {
                // If the view model reports no formula for the current row and column, the command
                // does nothing.
                if (ViewModel.HasFormula(currentCell.RowIndex, currentCell.ColumnIndex))
                {
                    MessageBox.Show(ViewModel.GetFormula(currentCell.RowIndex, currentCell.ColumnIndex), "Formula",
                        MessageBoxButton.OK);
                }
            }
        }

        public string SegmentName
        {
            get
            {
                return ViewModel?.SegmentName;
            }
        }

        public string ObjectType => "Exhibits";

        protected override void UpdateUserDefinedObjectName(UserDefinedObjectUpdatedEventArgs args)
        {
            if (ViewModel == null)
                return;
            CatalogItemReference catRef = ViewModel.GetCatalogRef();
            if (catRef == null)
                return;
            // Ids are compared by their remainder modulo 1000. For example, RPID 3042 and event Id
            // 42 both give 42, so the title refreshes; RPID 3042 and Id 43 return early.
            if (catRef.RPID % 1000 != args.Id % 1000)
                return;
            CompositeTitle = ViewModel.CompositeTitleWithId;
        }

        private void DependentsButton_Click(object sender, RoutedEventArgs e)
        {
            CatalogItemReference catRef = ViewModel.GetCatalogRef();
            var id = catRef.RPID;
            var shortName = catRef.ShortName;
            var objDescription = catRef.ObjectType.Description();
            if (ViewModel.HasDependents)
            {
                DependencyCollection collection = ViewModel.GetDependents();
                // Each dependency key/value pair becomes an (int, list of strings) tuple, the form
                // the dialog constructor takes.
                var depSegments = collection.Dependencies.Select(d => new System.Tuple<int, System.Collections.Generic.IList<string>>(d.Key, d.Value)).ToList();
                var dlg = new Dependencies(id, shortName, objDescription, collection.UniformSegments, depSegments, _definitionManager);
                dlg.ShowDialog();
                return;
            }
            // The title shows the id modulo 1000, so RPID 3042 appears as 42.
            MessageBox.Show($"No dependent tables were found", $"List of Dependencies ({objDescription}: {id % 1000} - \"{shortName}\")", MessageBoxButton.OK);
        }

        private void EditUdoButton_Click(object sender, RoutedEventArgs e)
        {
            UdoEditHelper helper = new UdoEditHelper(Window.GetWindow(this));
            // The editor dialog is owned by the window that hosts this view.
            helper.Edit(ViewModel.GetCatalogRef());
        }
    }
}
