/*
 * Drives a window that loads a CSV file chosen by the user into a grid through the view model, and
 * keeps the grid's column selection and the items selected in ColumnsListBox in step in both
 * directions. The constructor sets the view model as DataContext, shows the ribbon backstage and
 * wires the two selection handlers. The open button passes the chosen path to the view model, then
 * hides the backstage. The two handlers share one flag, so a change one of them makes is not
 * echoed back by the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Utility;
using Syncfusion.Windows.Controls.Grid;
using Syncfusion.Windows.Tools.Controls;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.Views
{
   	
    /// <summary>
    /// Interaction logic for ImportDataFromFileView.xaml
    /// </summary>
    public partial class ImportDataFromFileView 
    {

        /// <summary>
        /// Set while one handler writes into the other control, so the SelectionChanged event that
        /// write raises returns at once instead of bouncing back and forth.
        /// </summary>
        bool _isSelectionSyncInProgress = false;

      

        public ImportDataFromFileView()
        {
           
            
            // DataContext is assigned before the XAML elements are built, so they inherit it as
            // soon as they are created.
            VM = new ImportDataFromFileViewModel();
            InitializeComponent();
            // Opening on the backstage puts the open button in front of the user before any data
            // is loaded.
            MyRibbon.ShowBackStage();

            

            // These flags allow whole columns to be selected, several at a time and extended with
            // Shift; Model_SelectionChanged mirrors those column ranges into the list.
            datagrid1.AllowSelection = GridSelectionFlags.Multiple | GridSelectionFlags.Shift | GridSelectionFlags.Column;
            InitSelectionManagement();
            
            
        }

        public ImportDataFromFileViewModel VM
        {
            // If DataContext is replaced with any other type, this cast throws.
            get { return (ImportDataFromFileViewModel)DataContext; }
            private set { DataContext = value; }
        }

       
        private void BackStageCommandOpenButton_Click(object sender, RoutedEventArgs e)
        {
                       
            Microsoft.Win32.OpenFileDialog openFileDialog1 = new Microsoft.Win32.OpenFileDialog();

            // Set filter for file extension and default file extension 
            openFileDialog1.DefaultExt = ".csv";
            openFileDialog1.Filter = "CSV documents (.csv)|*.csv";
                       

            // Display OpenFileDialog by calling ShowDialog method 
            bool? result = openFileDialog1.ShowDialog();

            // A cancelled dialog returns false or null and does nothing; a failure while loading
            // is logged in full, only its message is shown, and the backstage stays open.
            try
            {
                if (result == true)
                {
                    
                    VM.PopulateGrid(openFileDialog1.FileName.ToString());
                    MyRibbon.HideBackStage();
                    
                }
            }
            catch (Exception ex)
            {
                
                ErrorHandler.Log(ex.ToString(),"BackStageCommandOpenButton_Click");
                Belnevan.Client.Common.MessageBox.Show("Cannot open this file: " + ex.Message,"");
            }
           
      
        }

        
        #region Synchronizing grid selections with list selections
        private void InitSelectionManagement()
        {
            ColumnsListBox.SelectionChanged += (s, e) => ColumnsListBox_SelectionChanged(s, e);
            datagrid1.Model.SelectionChanged += (s, e) => Model_SelectionChanged(s, e);
        }

        private void Model_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            if (_isSelectionSyncInProgress)
                return;

            try
            {
                _isSelectionSyncInProgress = true;

                // Table-level changes leave the list untouched; finally still clears the flag.
                if (e.Reason == GridSelectionReason.TableChanged)
                    return;
                // An empty range means the grid selection was cleared.
                if (e.Range.RangeType == GridRangeInfoType.None)
                {
                    ColumnsListBox.UnselectAll();
                }
                else if (e.Range.RangeType == GridRangeInfoType.Cols)
                {
                    // Without Ctrl, a new column range replaces the list selection; with Ctrl it
                    // adds to it.
                    if (!Keyboard.IsKeyDown(Key.LeftCtrl)  && !Keyboard.IsKeyDown(Key.RightCtrl))
                        ColumnsListBox.UnselectAll();
                    // Grid column index i is taken as list item index i, so the list must hold one
                    // item per column in the same order; the item is selected whether or not its
                    // container is generated.
                    for (int i = e.Range.Left; i <= e.Range.Right; i++)
                    {
                        ColumnsListBox.SelectedItems.Add(ColumnsListBox.Items[i]);
                    }
                }
            }
            finally
            {
                _isSelectionSyncInProgress = false;
            }
        }

        
        private void ColumnsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
                  
            if (_isSelectionSyncInProgress)
                return;

            try
            {
                _isSelectionSyncInProgress = true;

                // The grid selection is rebuilt from the whole list selection, not from the change
                // alone; for example, selected items 0 and 2 become columns 0 and 2.
                datagrid1.Model.Selections.Clear();

                // IndexOf returns the first match, so equal items map to the same column.
                IEnumerable<int> indexes = ColumnsListBox.SelectedItems.Cast<Object>()
                                                    .Select(o => ColumnsListBox.Items.IndexOf(o));

                foreach (int index in indexes)
                    datagrid1.Model.Selections.SelectRange(GridRangeInfo.Col(index), true);
            }
            finally
            {
                _isSelectionSyncInProgress = false;
            }
        }
       #endregion

        private void ImportDataButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
