using System.ComponentModel.Composition;
using Solrotec.LossReserving.UI.Common;
using System.Windows.Controls;
using System.Windows;

namespace Solrotec.LossReserving.UI.Views
{
    [Export(typeof(CompilationLibraryWindow))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CompilationLibraryWindow : TableLibraryWindow
    {

        #region Constructor

        /// <summary>
        /// Reuses the table library window with only the third ribbon bar and the compilation list
        /// shown, and no project information or search.
        /// </summary>
        public CompilationLibraryWindow()
        {
            Title = "Compilation Library";
            IsCompilationWindow = true;
            StackPanelRibbonBar.Visibility = Visibility.Visible;
            RibbonBar1.Visibility = Visibility.Collapsed;
            RibbonBar2.Visibility = Visibility.Collapsed;
            RibbonBar3.Visibility = Visibility.Visible;
            ProjectInformationBarPanel.Visibility = Visibility.Collapsed;
            RibbonBarSearch.Visibility = Visibility.Collapsed;
            CompilationListBox.Visibility = Visibility.Visible;
            // The window is hidden, not closed, so it lists the open project's compilations
            // each time it is shown.
            IsVisibleChanged += (s, e) => OnPropertyChanged(nameof(Compilations));
            // Edit, Delete and Run are enabled for a selected compilation; a button asks its
            // command again only when the command says so, not when its parameter changes.
            CompilationListBox.SelectionChanged += (s, e) =>
            {
                foreach (var command in new[] { EditCompilationCommand, DeleteCompilationCommand, RunCompilationCommand })
                    ((global::Prism.Commands.DelegateCommandBase)command).RaiseCanExecuteChanged();
            };
        }

        #endregion Constrctor
    }
}
