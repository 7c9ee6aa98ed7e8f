/*
 * Code-behind for a dialog that edits data partitions shown as tabs. The constructor sets a new
 * DataProfilesViewModel as DataContext before the XAML loads. Unloading clears the tab control's
 * drag state. OK copies each tab header back into its partition's Name and closes with a true
 * dialog result.
 */
using System;
using System.Windows;
using Solrotec.LossReserving.UI.ViewModel.Utility;
using Syncfusion.Windows.Tools.Controls;
using Microsoft.Win32;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for FilterAndGroupingDataView.xaml
    /// </summary>
    public partial class FilterAndGroupingDataView
    {
        public FilterAndGroupingDataView()
        {
            VM = new DataProfilesViewModel();
            InitializeComponent();
            Unloaded += OnUnload; 
        }

        private void OnUnload(object sender, RoutedEventArgs e)
        {
            // DragSourceObject and DraggedItem are reached through the TabControlExt type, not
            // this view's tab control, so they are cleared here to keep this view's objects from
            // lingering after it unloads.
            TabControlExt.DragSourceObject = null;
            TabControlExt.DraggedItem = null;
        }

        #region Public Properties
        public DataProfilesViewModel VM
        {
            get { return (DataProfilesViewModel)DataContext; }
            private set { DataContext = value; }
        }
        #endregion

        #region Commands
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            //Before Closing assign dragged tab names to VM.Partitions[X].Name
            foreach (DataPartitionModel _currentPartion in VM.Partitions)
            {
                // A partition's Index is used as its tab position, so partitions and tabs must
                // stay in the same order; whatever header sits at that index is saved as the name.
                TabItemExt _tabitem = (TabItemExt)tabctrl.ItemContainerGenerator.ContainerFromIndex(_currentPartion.Index);
                _currentPartion.Name = _tabitem.Header.ToString();
            }
            DialogResult = true;
        }
        #endregion

    }
}
