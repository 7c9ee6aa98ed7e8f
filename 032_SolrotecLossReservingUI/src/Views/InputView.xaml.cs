/*
 * Code-behind for the view that shows a data table from an InputViewModel. It routes the grid's
 * show-formula command to the view model, keeps the composite title in step when user-defined
 * objects are renamed, and opens the dependency, drill-down and edit dialogs. The
 * ProjectController is fetched once from the service locator in the constructor. It later supplies
 * the definition manager and the flag that enables drill-down. An optional Extension element can
 * be placed in row 1 of LayoutRoot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;
using CommonServiceLocator;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Events;
using Solrotec.LossReserving.UI.Controls.Grid;
using Solrotec.LossReserving.UI.ViewModel;
using Belnevan.Client.Common.Interfaces;
namespace Solrotec.LossReserving.UI.Views
{
    public partial class InputView : DeterministicViewBase, ISupportTitle
    {
        private ProjectController projectController;
        private string _baseTitle;

        public InputView(InputViewModel vm, string baseTitle)
        {
            InitializeComponent();
            DataContext = vm;

            _baseTitle = baseTitle;
            projectController = ServiceLocator.Current.GetInstance<ProjectController>();
        }

        protected override void SetConstrained(bool val)
        {
            Footnote.Constrained = val;
        }

        /// <summary>
        /// Holds the element currently in LayoutRoot, so the setter can remove it before adding a
        /// replacement. Setting null only removes it.
        /// </summary>
        FrameworkElement _extension = null;
        public FrameworkElement Extension
        {
            get { return _extension; }
            set
            {
                /// remove the existing extension
                if (_extension != null)
                    LayoutRoot.Children.Remove(_extension);

                /// set the extension and add to the UI
                _extension = value;
                if (_extension != null)
                {
                    Grid.SetRow(_extension, 1);
                    LayoutRoot.Children.Add(_extension);
                }
            }
        }

        /// <summary>
        /// Null when the controller or its ProjectVM is missing; it is passed as is to the
        /// Dependencies window.
        /// </summary>
        private IObjectDefinitionManager DefinitionManager => projectController?.ProjectVM?.ObjectDefinitionManager;

        private InputViewModel ViewModel => DataContext as InputViewModel;

        public string SegmentName => ViewModel?.SegmentName ?? string.Empty;

        public string ObjectType => "Data";

        public bool ContainsGraph() => false;

        private void CanShowFormula(object sender, CanExecuteRoutedEventArgs e)
        {
            // Stopping routing here means outer handlers do not also answer this query.
            e.ContinueRouting = false;
            e.CanExecute = HasFormula();
        }

        private bool HasFormula()
        {
            var currentCell = GridControl.CurrentCell;

            // False when there is no view model or no current cell; otherwise the view model
            // decides from the cell's row and column index.
            return (ViewModel != null && currentCell != null) && ViewModel.HasFormula(currentCell.RowIndex, currentCell.ColumnIndex);
        }

        private void ShowFormula(object sender, ExecutedRoutedEventArgs e)
        {
            var currentCell = GridControl.CurrentCell;

            // Same test as HasFormula, done before the formula text is fetched and shown in a
            // plain message box.
            if (ViewModel != null && currentCell != null && ViewModel.HasFormula(currentCell.RowIndex, currentCell.ColumnIndex))
            {
                MessageBox.Show(ViewModel.GetFormula(currentCell.RowIndex, currentCell.ColumnIndex), "Formula");
            }
        }

        protected override void UpdateUserDefinedObjectName(UserDefinedObjectUpdatedEventArgs args)
        {
            var vm = ViewModel;

            if (vm == null) return;

            var catalogRef = vm.GetCatalogRef();

            if (catalogRef == null) return;

            // We want to avoid updating the title when the number section 
            // doesn't match, because if we do, several tabs would get the
            // same title, causing major confusion.

            if (catalogRef.RPID % 1000 != args.Id % 1000)
                return;

            // Reached only when the last three digits match. For example, RPID 2005 and Id 7005
            // both give 5, so the title is reread from CompositeTitleWithId.
            CompositeTitle = vm.CompositeTitleWithId;
        }

        private void DrillDownMenuItem_Click(object sender, RoutedEventArgs e)
        {
            TodDrillDownBehavior.ActivateCommand.Execute(null);
        }
        private void DrillDownMenuItem_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem)
            {
                // Enabled state follows the controller's IsDataImportEnabled and is read each time
                // the menu item loads.
                menuItem.IsEnabled = projectController.IsDataImportEnabled;
            }
        }

        private void DependentsButton_Click(object sender, RoutedEventArgs e)
        {
            int rpid = ViewModel.RPID;
            string name = ViewModel.ShortName;
            string type = ViewModel.ObjectType;

            if (ViewModel.HasDependents)
            {
                DependencyCollection dependents = ViewModel.GetDependents();
                // Each dependency entry's key and value list becomes a Tuple for the Dependencies
                // window.
                var dependeants = dependents.Dependencies.Select(d => new Tuple<int, IList<string>>(d.Key, d.Value)).ToList();
                var dwindow = new Dependencies(rpid, name, type, dependents.UniformSegments, dependeants, DefinitionManager);
                dwindow.ShowDialog();
                return;
            }

            // The caption shows rpid % 1000, so RPID 3012 appears as 12.
            MessageBox.Show("No dependent tables were found", String.Format("List of Dependencies ({0}: {1} - \"{2}\")", type, rpid % 1000, name), MessageBoxButton.OK);
        }

        private void EditUdoButton_Click(object sender, RoutedEventArgs e)
        {
            // The helper gets the window that hosts this view, and the view model's catalog
            // reference is passed on as is.
            var helper = new UdoEditHelper(Window.GetWindow(this));
            helper.Edit(ViewModel.GetCatalogRef());
        }
    }
}
