/*
 * Exports an input model's grid, read through an InputViewModel. Row 0 and column 0 of that grid
 * hold the headers and the remaining cells hold the data. Header arrays are filled once in the
 * constructor, while data values and cell formats are read from the grid on each call. Data and
 * format arrays both map grid cell (i, j) to index [i-1, j-1].
 */
using System;
using System.Runtime.CompilerServices;
using Prirebex.Model.Interface;
using CommonServiceLocator;
using Solrotec.LossReserving.UI.ViewModel.Export;
using Solrotec.LossReserving.UI.ViewModel.ExcelBuilder;
using Prirebex.Model;
using Prirebex.ViewModel;

namespace Solrotec.LossReserving.UI.ViewModel.Export.ReservePro
{
    /// <summary>
    /// Maps an input grid onto the base export parts, rendered as the input object type.
    /// </summary>
    public class ExportInputViewModel : ExportViewModel
    {
        private IInputModel InputModel
        {
            get;
            set;
        }

        private InputViewModel InputViewModel
        {
            get;
            set;
        }

        public ExportInputViewModel(Segment segmentOwner, IInputModel inputModel)
            : base(segmentOwner)
        {
            InputModel = inputModel;
            // The view model must exist before the header setters run, because both read from it.
            InputViewModel = new InputViewModel(inputModel);
            SetColumnHeadersPart();
            SetRowHeadersPart();
        }
          
        public override bool RenderToExcel()
        {
            RenderToExcel(eDataObjectType.ReservePro_InputVM);
            return true;
        }

        protected override string GetExportTitle()
        {
            return InputViewModel.Title;
        }

        public override string GetRangeExportTitle()
        {
            return InputViewModel.ShortName;
        }

        /// <summary>
        /// The corner text is read from grid cell (0, 0) on each access.
        /// </summary>
        public override string TopLeftCorner
        {
            get
            {
                CellData data = new CellData();
                InputViewModel.GetCellInfo(0, 0, ref data);
                return data.GetStringValue();
            }
        }

        public override double[,] CloneDataPart()
        {
            // Example: a 5-row, 4-column grid yields a 4 by 3 array. A grid with no rows gives a
            // negative size and throws OverflowException.
            double[,] clone = new double[InputViewModel.RowCount - 1, InputViewModel.ColumnCount - 1];
            for (int i = 1; i < InputViewModel.RowCount; i++)
            {
                for (int j = 1; j < InputViewModel.ColumnCount; j++)
                {
                    // Cells that are not numeric stay NaN, so formatting treats them as
                    // non-negative.
                    clone[i - 1, j - 1] = double.NaN;
                    CellData data = new CellData();
                    InputViewModel.GetCellInfo(i, j, ref data);
                    if (data.ValueType == CellValueType.Numeric)
                    {
                        double value = data.GetNumericValue();
                        clone[i - 1, j - 1] = value; 
                    }
                }
            }
            return clone;
        }

        /// <summary>
        /// Text headers are copied as they are and dates go through FormatDate; any other cell type
        /// leaves an empty string.
        /// </summary>
        private void SetColumnHeadersPart()
        {
            object[] part = new object[InputViewModel.ColumnCount - 1];
            for (int i = 1; i < InputViewModel.ColumnCount; i++)
            {
                part[i - 1] = string.Empty;
                CellData cellData = new CellData();
                InputViewModel.GetCellInfo(0, i, ref cellData);
                if (cellData.ValueType == CellValueType.Text)
                {
                    string stringValue = cellData.GetStringValue();
                    part[i - 1] = stringValue;
                }
                else if (cellData.ValueType == CellValueType.Date)
                {
                    DateTime dateTime = cellData.GetDateValue();
                    part[i - 1] = FormatDate(dateTime);
                }
            }
            ColumnHeaderPart = part;
        }

        private void SetRowHeadersPart()
        {
            string[] part = new string[InputViewModel.RowCount - 1];
            for (int i = 1; i < InputViewModel.RowCount; i++)
            {
                part[i - 1] = string.Empty;
                CellData cellData = new CellData();
                InputViewModel.GetCellInfo(i, 0, ref cellData);
                if (cellData.ValueType == CellValueType.Date)
                {
                    DateTime dateTime = cellData.GetDateValue();
                    part[i - 1] = FormatDate(dateTime);
                }
                else if (cellData.ValueType == CellValueType.Text)
                {
                    string stringValue = cellData.GetStringValue();
                    part[i - 1] = stringValue;
                }
            }
            RowHeaderPart = part;
        }

        /// <summary>
        /// Reuses CloneDataPart both for the array shape and for the values that decide the
        /// negative sections. Input formats never ask for a currency symbol.
        /// </summary>
        public override string[,] GetCellFormatForExcel()
        {
            double[,] data = CloneDataPart();
            string[,] format = new string[data.GetLength(0), data.GetLength(1)];


            for (int i = 0; i < data.GetLength(0); i++)
            {
                for (int j = 0; j < data.GetLength(1); j++)
                {
                    CellData cellData = new CellData();
                    InputViewModel.GetCellInfo(i + 1, j + 1, ref cellData);
                    string style = MakeFormatForExportToExcel(cellData.GetDisplayType(), cellData.ShowDecimals(), data[i, j], false); ;
                    format[i, j] = style;
                }
            }

            return format;
        }
    }
}
