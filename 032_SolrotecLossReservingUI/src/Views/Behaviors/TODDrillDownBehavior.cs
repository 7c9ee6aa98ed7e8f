using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Syncfusion.Windows.Controls.Grid;
using GridRangeInfo = Syncfusion.Windows.Controls.Grid.GridRangeInfo;

namespace Solrotec.LossReserving.UI.Views.Behaviors
{
    /// <summary>
    /// Drills into one selected triangle cell, exports its claims to a CSV file and opens that file
    /// in Excel.
    /// </summary>
    public class TodDrillDownBehavior : Behavior<GridControl>
    {
        public static readonly DependencyProperty SegmentNameProperty = DependencyProperty.Register(
            "SegmentName", typeof (string), typeof (TodDrillDownBehavior),
            new PropertyMetadata(string.Empty));

        /// <summary>
        /// Holder of the Table Name for the filename disposition
        /// </summary>
        public static readonly DependencyProperty TableNameProperty = DependencyProperty.Register(
            "TableName", typeof (string), typeof (TodDrillDownBehavior), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty DataProviderProperty = DependencyProperty.Register(
            "DataProvider", typeof (IDrillDownDataProvider), typeof (TodDrillDownBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty CellClaimsExporterProperty = DependencyProperty.Register(
            "CellClaimsExporter", typeof (IInputCellClaimsExporter), typeof (TodDrillDownBehavior), new PropertyMetadata(null));
        
        public static readonly DependencyProperty TableIdProperty = DependencyProperty.Register(
            "TableId", typeof(int), typeof(TodDrillDownBehavior), new PropertyMetadata(0));

        public static readonly DependencyProperty IsColumnProperty = DependencyProperty.Register(
            "IsColumn", typeof(bool), typeof(TodDrillDownBehavior), new PropertyMetadata(false));
        
        /// <summary>
        /// Gets or sets the name of the segment
        /// </summary>
        public string SegmentName
        {
            get { return (string) GetValue(SegmentNameProperty); }
            set { SetValue(SegmentNameProperty, value); }
        }

        /// <summary>
        /// Gets or sets the name of the table
        /// </summary>
        public string TableName
        {
            get { return (string) GetValue(TableNameProperty); }
            set { SetValue(TableNameProperty, value); }
        }

        /// <summary>
        /// Gets or sets the data provider
        /// </summary>
        /// <remarks>
        /// This is the model that will be used to request actual Claim Data from the backend
        /// </remarks>
        public IDrillDownDataProvider DataProvider
        {
            get { return (IDrillDownDataProvider) GetValue(DataProviderProperty); }
            set { SetValue(DataProviderProperty, value); }
        }

        public IInputCellClaimsExporter CellClaimsExporter
        {
            get { return (IInputCellClaimsExporter) GetValue(CellClaimsExporterProperty); }
            set { SetValue(CellClaimsExporterProperty, value); }
        }

        public int TableId
        {
            get { return (int)GetValue(TableIdProperty); }
            set { SetValue(TableIdProperty, value); }
        }

        public bool IsColumn
        {
            get { return (bool)GetValue(IsColumnProperty); }
            set { SetValue(IsColumnProperty, value); }
        }

        /// <summary>
        /// Holder of inter-model execution data
        /// </summary>
        private readonly DelegateCommand activateCommand;
        /// <summary>
        /// Success and error notifications are exposed as Prism interaction requests for the view
        /// to handle.
        /// </summary>
        protected readonly InteractionWeakHolder<Notification> successNotification;
        protected readonly InteractionWeakHolder<Notification> errorNotification;

        public TodDrillDownBehavior()
        {
            // Async lambda on a DelegateCommand. Exceptions before the try block, such as a null
            // DataProvider, surface on the UI context.
            this.activateCommand = new DelegateCommand(async () => { await this.DoDrillDownAsync(); });

            this.successNotification = new InteractionWeakHolder<Notification>();
            this.errorNotification = new InteractionWeakHolder<Notification>();
        }

        /// <summary>
        /// Snapshot of the bound properties and the current cell, handed to the data provider.
        /// </summary>
        private class InternalTarget : IDrillDownTarget
        {
            public int ColIndex { get; set; }
            public int RowIndex { get; set; }
            public string SegmentName { get; set; }
            public string TableName { get; set; }
            public int TableId { get; set; }
            public bool IsColumn { get; set; }
        }

        /// <summary>
        /// Holds the last error message
        /// </summary>
        string lastErrorMessage;

        public ICommand ActivateCommand
        {
            get { return this.activateCommand; }
        }

        public InteractionRequest<Notification> SuccessNotification
        {
            get { return this.successNotification.Request; }
        }

        public InteractionRequest<Notification> ErrorNotification
        {
            get { return this.errorNotification.Request; }
        }

        /// <summary>
        /// Grid row 0 is the header row, so grid row 3 maps to data row 2.
        /// </summary>
        public int RowIndex
        {
            get
            {
                // Return the grid's current cell Row adjusted by 1
                return this.AssociatedObject.CurrentCell.RowIndex - 1;
            }
        }

        /// <summary>
        /// Column 0 is the header column, so grid column 3 maps to data column 2.
        /// </summary>
        public int ColumnIndex
        {
            get
            {
                // Return the grid's current cell Column adjusted by 1
                return this.AssociatedObject.CurrentCell.ColumnIndex - 1;
            }
        }

        /// <summary>
        /// Stops at the first failure, whether that is validation, no data, export or opening the
        /// file, and reports it through DataProvider.
        /// </summary>
        private async Task DoDrillDownAsync()
        {
            // Drill-down needs exactly one selected cell.
            if (IsSelectionValid() == false)
            {
                await this.DataProvider.RaiseErrorMessageAsync("Your selection is not valid for drill-down.");
                return;
            }

            var target = new InternalTarget { 
                ColIndex = this.ColumnIndex, 
                RowIndex = this.RowIndex, 
                SegmentName = this.SegmentName, 
                TableName = this.TableName, 
                TableId = this.TableId, 
                IsColumn  = this.IsColumn
            };
            
            try
            {
                // Hand this magical stuff off to the Data Provider to retrieve the actual Cell Claims Data for export
                var data = await this.DataProvider.GetCellClaimsData(target);

                // There is no data to export and prepare
                // we need at least 2 lines: 1. header, 2. datarow
                if (data == null || data.Count <= 1)
                {
                    await this.DataProvider.RaiseErrorMessageAsync("Unable to locate the source data for this table.");
                    return;
                }

                // The exporter chooses the file path, and the same name is used for both writing
                // and opening.
                var csvFilename = this.CellClaimsExporter.GetTargetCSVFileName();

                if (this.ExportCellClaimsToCsvFile(csvFilename, data) == false)
                {
                    await this.DataProvider.RaiseErrorMessageAsync(this.lastErrorMessage);
                    return;
                }
                
                // Launch Excel and open the CSV file for Cell Claims
                if (this.OpenExcelWithCellClaimsCsvFile(csvFilename) == false)
                {
                    await this.DataProvider.RaiseErrorMessageAsync(this.lastErrorMessage);
                    return;
                }
            }
            catch (Exception e)
            {
                // Known back-end messages are mapped to a friendlier text. Matching is exact apart
                // from trimming in the second check.
                if (e.Message.Equals("The service encountered an unexpected error", StringComparison.InvariantCulture))
                {
                    await this.DataProvider.RaiseErrorMessageAsync("Unable to locate the source data for this table.");
                }
                else if (e.Message.Trim().Equals("Database", StringComparison.InvariantCulture))
                {
                    await this.DataProvider.RaiseErrorMessageAsync("Unable to locate the source data for this table.");
                }
                else
                {
                    await this.DataProvider.RaiseErrorMessageAsync(e.Message);
                }
            }
        }

        /// <summary>
        /// Exports Cell Claims to a CSV file
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="cellClaims"></param>
        /// <returns></returns>
        private bool ExportCellClaimsToCsvFile(string fileName, IEnumerable<string> cellClaims)
        {
            return CellClaimsExporter.ExportInputCellClaimsToFile(fileName, cellClaims.ToArray(), out lastErrorMessage);
        }

        /// <summary>
        /// Opens Excel with the appropriate CSV filename
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private bool OpenExcelWithCellClaimsCsvFile(string fileName)
        {
            return CellClaimsExporter.OpenInputCellClaimsInExcel(fileName, out lastErrorMessage);
        }

         /// <summary>
        /// Graphs grid has one and only one selection range; 
        /// </summary>
        /// <returns>
        /// true if the range is a single range
        /// </returns>
        private bool IsSelectionValid()
        {
            int columnIndex;
            int rowIndex;

            // Only the selection is checked, not CurrentCell, which supplies the indexes.
            GridRangeInfo multiRange = this.AssociatedObject.Model.SelectedCells;
            if (multiRange == null) return false;

            // An empty selection has no first cell, so it fails.
            if (multiRange.GetFirstCell(out rowIndex, out columnIndex) == false)
            {
                return false;
            }

            // If there is a second cell then the range is not valid
            if (multiRange.GetNextCell(ref rowIndex, ref columnIndex))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Raises an error message 
        /// </summary>
        /// <param name="message">
        /// The actual error message
        /// </param>
        private async Task RaiseErrorMessageAsync(string message)
        {
            var notification = new Notification { Content = message };

            this.ErrorNotification.Raise(notification);
        }

        /// <summary>
        /// Raises a success message 
        /// </summary>
        /// <param name="message">
        /// The actual success message
        /// </param>
        private async Task RaiseSuccessMessageAsync(string message)
        {
            var notification = new Notification { Content = message };

            this.SuccessNotification.Raise(notification);
        }
    }
}
