/*
 * Holds one export category's options, plus a command that copies the group's own selection flag
 * onto every option so one checkbox selects or clears them all.
 */
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows;
using Prism.Commands;
using Belnevan.Client.Common.Interaction;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public class AvailableExhibits
    {
        public ICommand SelectAllCategoryOptionCommand { get; private set; }

        public bool IsSelected { get; set; }
        public string Category { get; set; }
        public IList<CategoryOption> OptionsToExport { get; set; }

        public AvailableExhibits()
        {
            this.SelectAllCategoryOptionCommand = new DelegateCommand(this.SelectAllCategoryOptionAction);
        }

        /// <summary>
        /// IsSelected must already hold the new value and OptionsToExport must be set before this
        /// command runs.
        /// </summary>
        private void SelectAllCategoryOptionAction()
        {
            foreach (var item in this.OptionsToExport)
            {
                item.IsSelected = IsSelected;
            }
        }
    }
}
