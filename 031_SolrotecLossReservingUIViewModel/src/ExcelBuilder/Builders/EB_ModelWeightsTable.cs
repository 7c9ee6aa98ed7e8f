using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [Export("Summary_Assumptions_Model_Weights", typeof(ExcelPartsBuilder))]

    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EB_ModelWeightsTable : ExcelPartsBuilder
    {

        #region Methods
        protected override void SetDataParts()
        {
            // The object must be a ModelWeights, or the first member access throws.
            ModelWeights tbl = _novusObject as ModelWeights;

            //this.Title is primarily used to obtain the name of the worksheet when tranferred to xls
            //so although the title may not be exactly displayed with exactly that string in the worksheet
            //it contains a hint of what is in the tab
            //So if the element is there, the user knows what is there
            //else (in "wait time") he can still find a guide in the name of the tab (worksheet)
            this.Title = SetupTitle();

            //this.TableName is what is actually displayed on the worksheet
            //it can be regarded as the actual title of the element that is going to be in the worksheet
            this.SetupTableName();

            //this.TopLeft is the element corresponding to the Top Left Corner that contains the
            //ColumnHeaders it can be regarded as the name of the rows or actually the label
            this.TopLeft = new string[] { tbl.TopLeftCorner };

            //this references the Column Header elements
            this.SetModelWeightsTable_ColumnHeaders();

            //row headers
            this.SetModelWeightsTable_RowHeaders(tbl.RowHdrPart);

            //the actual data section
            this.Data = (double[,])tbl.DataPart.Clone();
            // The NaN and infinity flags must exist before the editable cells are marked and the
            // offsets are set.
            this.GetNaNInfinity_OnDataPartCells(Data);

            //marks the editable cells for user input
            this.SetModelWeightsTable_UserInputCells();

            this.SetupRowsOffset();

            //the formats for each of the cells in the table are populated here
            this.SetDataCellFormats();
        }

        //We expect three methods with two views each (6 total)
        private void SetModelWeightsTable_ColumnHeaders()
        {
            // The header count is fixed at 6 whatever the width of DataPart. The order must match
            // the column order of DataPart.
            this.ColumnHeaders = (string[])Array.CreateInstance(typeof(string), 6);
            this.ColumnHeaders[0] = "Chain Ladder - Paid";
            this.ColumnHeaders[1] = "Chain Ladder - Incurred";
            this.ColumnHeaders[2] = "Bornhuetter-Ferguson - Paid";
            this.ColumnHeaders[3] = "Bornhuetter-Ferguson - Incurred";
            this.ColumnHeaders[4] = "Cape Cod - Paid";
            this.ColumnHeaders[5] = "Cape Cod - Incurred";
        }

        private void SetModelWeightsTable_RowHeaders(String[] rowHeaders)
        {
            int rowNum = 0;
            this.RowHeaders = (string[,])Array.CreateInstance(typeof(string), rowHeaders.GetLength(0), 1);
            foreach (String rowHeader in rowHeaders)
            {
                // Each row header must parse as a date under the current culture, or
                // Convert.ToDateTime throws FormatException.
                DateTime date = Convert.ToDateTime(rowHeader);
                // Only the year is kept, so two headers in the same year show the same label.
                this.RowHeaders.SetValue(date.Year.ToString(), rowNum++, 0);
            }
        }

        private void SetModelWeightsTable_UserInputCells()
        {
            //this view contains cells that are editable - pertains to Model weights
            this.IsDataPartForUserInput = true;
            // Every weight cell is editable, unlike the BF options table, which opens only two
            // columns.
            this.IsDataCellForUserInput = (bool[,])Array.CreateInstance(typeof(bool), this.Data.GetLength(0), this.Data.GetLength(1));
            for (int i = 0; i < this.Data.GetLength(0); i++)
            {
                for (int j = 0; j < this.Data.GetLength(1); j++)
                {
                    this.IsDataCellForUserInput[i, j] = true;
                }
            }
        }

        //this method instantiates the underlying two-dimensional array of DataCellFormats
        //this array holds the formats for each of the cells of the datatable
        //we serve the formats for each data cell in the underlying two-dimensional array
        private void SetDataCellFormats()
        {
            ModelWeights tbl = this._novusObject as ModelWeights;
            this.DataCellFormats = (string[,])Array.CreateInstance(typeof(string), tbl.DataPart.GetLength(0), tbl.DataPart.GetLength(1));

            for (int i = 0; i < this.DataCellFormats.GetLength(0); i++)
            {
                for (int j = 0; j < this.DataCellFormats.GetLength(1); j++)
                {
                    // "P" shows a weight of 0.25 as 25.00 percent.
                    this.DataCellFormats[i, j] = "P";
                }
            }
        }
        #endregion Methods
    }


}
