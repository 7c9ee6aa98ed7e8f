/*
 * Code-behind for a WPF view whose data context is a MethodViewModel. Most handlers are
 * routed-command pairs that pass the grid's current cell selection to a view-model command, both
 * to decide whether the command is enabled and to run it. Other handlers show the current column's
 * formula, refresh the title when a user-defined object changes, open a dependents dialog and
 * start editing the object. The project controller is resolved once at construction and later
 * supplies the definition manager for the dependents window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Events;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.Views.GridSupport;
using CommonServiceLocator;
using Belnevan.Client.Common;
using Syncfusion.Windows.Controls.Grid;
using MessageBox = System.Windows.MessageBox;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for MethodView.xaml
    /// </summary>
    public partial class MethodView : DeterministicViewBase, ISupportTitle
    {
        /// <summary>
        /// Resolved from the service locator in the constructor and kept for the life of the view.
        /// </summary>
        private ProjectController _projectController;
        /// <summary>
        /// Read again on every access through null-conditional steps, so it is null whenever the
        /// controller or its project view model is missing.
        /// </summary>
        private Belnevan.Client.Common.Interfaces.IObjectDefinitionManager _definitionManager => _projectController?.ProjectVM?.ObjectDefinitionManager;

        public MethodView(MethodViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;

            // The context menu is enabled in the Loaded handler, so this runs each time the view
            // is loaded, not only once.
            Loaded += (s, e) =>
            {                
                DataGrid.Model.EnableContextMenu = true;
            };


            _projectController = ServiceLocator.Current.GetInstance<ProjectController>();
        }
        /// <summary>
        /// Passes the constrained state on to the footnote control.
        /// </summary>
        protected override void SetConstrained(bool val) => Footnote.Constrained = val;

        /// <summary>
        /// Returns null when the data context is missing or is not a MethodViewModel, which is why
        /// the handlers check for null.
        /// </summary>
        MethodViewModel ViewModel => DataContext as MethodViewModel;

        /// <summary>
        /// The command is enabled only when the current column has a non-empty formula. With no
        /// view model, CanExecute keeps its default of false. ContinueRouting is false in every
        /// case, so outer elements never get this query.
        /// </summary>
        private void CanShowFormula(object sender, CanExecuteRoutedEventArgs e)
        {
            
            if (ViewModel != null)
            {
                ISeriesModel model = ViewModel.CurrentColumn;
                e.CanExecute = model != null && model.Formula != null && model.Formula.Count > 0;
            }
            e.ContinueRouting = false;
        }

        /// <summary>
        /// Repeats the enablement check because Executed can still be raised directly, and returns
        /// without showing anything when there is no formula.
        /// </summary>
        private void ShowFormula(object sender, ExecutedRoutedEventArgs e)
        {
            var model = ViewModel?.CurrentColumn;
            if (model == null || model.Formula == null || model.Formula.Count == 0)
            {
                return;
            }
            MessageBox.Show(model.Formula.ToFormulaString(), "Formula", MessageBoxButton.OK);
        }
        public string SegmentName => ViewModel?.SegmentName;
        
        public string ObjectType => ViewModel.LogicalFolder;

        /// <summary>
        /// This handler and the five after it pass the selected cells from EnumerateSelectedCells
        /// to the view model, so a command's enabled state follows the current selection.
        /// </summary>
        private void SetAsDefaultCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ViewModel.SetAutoSelectCommand.CanExecute(this.DataGrid.EnumerateSelectedCells());
        }

        private void SetAsDefaultCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.SetAutoSelectCommand.Execute(this.DataGrid.EnumerateSelectedCells());
        }
        

        private void RemoveAsDefaultCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ViewModel.RemoveAutoSelectCommand.CanExecute(this.DataGrid.EnumerateSelectedCells());
        }

        private void RemoveAsDefaultCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.RemoveAutoSelectCommand.Execute(this.DataGrid.EnumerateSelectedCells());
        }

        private void CopyValueToManualSelectedCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ViewModel.SetOverrideCommand.CanExecute(this.DataGrid.EnumerateSelectedCells());
        }

        private void CopyValueToManualSelectedCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.SetOverrideCommand.Execute(this.DataGrid.EnumerateSelectedCells());
        }
        
        private void MethodView_OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var vm = this.ViewModel;
        }
        /// <summary>
        /// The title is updated only when the ids agree modulo 1000, so RPID 2042 matches event id
        /// 42 because both give 42. The model itself is reloaded only for Method objects.
        /// </summary>
        protected override void UpdateUserDefinedObjectName(UserDefinedObjectUpdatedEventArgs args)
        {
            if (ViewModel == null) return;
            var c = ViewModel.GetCatalogRef();
            if (c == null)
                return;
            if(c.RPID % 1000 != args.Id % 1000) return;
            
            CompositeTitle = ViewModel.CompositeTitleWithId;
            if (args.ObjectType == DataObjectType.Method)
                ViewModel.UpdateModel();
        }

        /// <summary>
        /// When the view model reports dependents, each dependency pair becomes a Tuple of key and
        /// list and goes to a modal Dependencies window. Otherwise a message box is shown.
        /// </summary>
        private void DependentsButton_Click(object sender, RoutedEventArgs e)
        {
            var catalogRef =  ViewModel.GetCatalogRef();
            int id = catalogRef.RPID;
            var objectType = catalogRef.ObjectType.Description();
            string name = catalogRef.ShortName;
            
            if (ViewModel.HasDependents)
            {
                var dependents = ViewModel.GetDependents();
                var deps = dependents.Dependencies.Select(d => new Tuple<int, IList<string>>(d.Key, d.Value)).ToList();
                var window = new Dependencies(id, name, objectType, dependents.UniformSegments, deps, _definitionManager);
                window.ShowDialog();
            }
            else
            {
                // The caption shows the id modulo 1000, so id 3042 appears as 42.
                var caption = $"List of Dependencies ({objectType}: {id % 1000} - \"{name}\")";
                MessageBox.Show("No dependent tables were found", caption, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// The helper gets this view's parent window, so any editing dialog it opens has that
        /// window as its owner.
        /// </summary>
        private void EditUdoButton_Click(object sender, RoutedEventArgs e)
        {
            var helper = new UdoEditHelper(Window.GetWindow(this));
            helper.Edit(ViewModel.GetCatalogRef());
        }
    }
}
