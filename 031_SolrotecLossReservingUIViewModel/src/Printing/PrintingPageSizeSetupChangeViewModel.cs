/*
 * Holds the chosen page size name and the list of offered names for a print setup dialog.
 */
using Prism.Mvvm;
using System;
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel.Printing
{
    public class PrintingPageSizeSetupChangeViewModel : 
        BindableBase
    {
        private string _selectedPageSize = null;
        private List<string> _pageSizesList = null;


        public PrintingPageSizeSetupChangeViewModel()
        {
            _selectedPageSize = String.Empty;
            _pageSizesList = new List<string>();
        }
        /// <summary>
        /// Both values are kept by reference, and the selected name is not checked against the
        /// list.
        /// </summary>
        public PrintingPageSizeSetupChangeViewModel(string selectedPageSize, List<string> pageSizes)
        {
            _selectedPageSize = selectedPageSize;
            _pageSizesList = pageSizes;
        }
   

        #region Public Properties
        public String SelectedPageSize
        {
            get
            {
                return _selectedPageSize;
            }

            set
            {
                if (_selectedPageSize == value) return;

                _selectedPageSize = value;
                this.OnPropertyChanged(() => SelectedPageSize);
            }
        }
        public List<string> PageSizes
        {
            get
            {
                // Returns the held list itself; no change notification is raised when SetPageSize
                // replaces it.
                return _pageSizesList;
            }
        }
        #endregion

        /// <summary>
        /// Replaces both values without raising notifications, so bindings are not told of the
        /// change.
        /// </summary>
        public void SetPageSize(string selectedPageSize, List<string> pageSizes)
        {
            _selectedPageSize = selectedPageSize;
            _pageSizesList = pageSizes;
        }

        public string GetPageSize()
        {
            return _selectedPageSize;
        }
    }
}
