using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [Export("PaidCL_Loss_Ratios", typeof(ExcelPartsBuilder))]
    [Export("IncdCL_Loss_Ratios", typeof(ExcelPartsBuilder))]
    [Export("PaidBF_Loss_Ratios", typeof(ExcelPartsBuilder))]
    [Export("IncdBF_Loss_Ratios", typeof(ExcelPartsBuilder))]
    [Export("PaidCC_Loss_Ratios", typeof(ExcelPartsBuilder))]
    [Export("IncdCC_Loss_Ratios", typeof(ExcelPartsBuilder))]
    [Export("Summary_Loss_Ratios", typeof(ExcelPartsBuilder))]
    [Export("Aggregation_Loss_Ratios", typeof(ExcelPartsBuilder))]
    [Export("Hayne_BQ_Severity_LossRatio", typeof(ExcelPartsBuilder))]
    [Export("Hayne_BQ_Frequency_LossRatio", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CC_Severity_LossRatio", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CC_Frequency_LossRatio", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CL_Severity_LossRatio", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CL_Frequency_LossRatio", typeof(ExcelPartsBuilder))]
    [Export("Hayne_HC_Severity_LossRatio", typeof(ExcelPartsBuilder))]
    [Export("Hayne_HC_Frequency_LossRatio", typeof(ExcelPartsBuilder))]
    [Export("Mack_PU_Loss_Ratios", typeof(ExcelPartsBuilder))]
    [Export("Mack_PTH_Loss_Ratios", typeof(ExcelPartsBuilder))]
    [Export("PaidGL_Loss_Ratios", typeof(ExcelPartsBuilder))]

    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EB_LossRatiosTable : ExcelPartsBuilder
    {
        #region Methods
        protected override void SetDataParts()
        {
            // The object must be a LossRatioTable, or every later access throws
            // NullReferenceException.
            LossRatioTable tbl = _novusObject as LossRatioTable;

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
            this.ColumnHeaders = tbl.ColumnHeaderPart;

            //row headers
            this.SetupRowHeaders(tbl.RowHdrPart);

            //the actual data section
            this.SetLossRatiosTable_DataPart(tbl);
            // Data cells and total cells are flagged in separate passes because they live in
            // separate arrays.
            this.GetNaNInfinity_OnDataPartCells(Data);

            //the actual data total section
            this.SetLossRatiosTable_DataTotals(tbl);
            this.GetNaNInfinity_OnDataTotalsPartCells();

            // This variant reserves the totals row. It must run after DataTotals is set.
            this.SetupRowsOffsetWithDataTotals();

            //the formats for each of the cells in the table are populated here
            this.SetDataCellFormats();
            // The totals get their own one-row format grid, separate from DataCellFormats.
            this.SetTotalDataCellFormats();
        }

        private void SetLossRatiosTable_DataPart(LossRatioTable tbl)
        {
            // The data is copied cell by cell into a new array of the same shape, so Data never
            // aliases tbl.DataPart.
            this.Data = (double[,])Array.CreateInstance(typeof(double), tbl.DataPart.GetLength(0), tbl.DataPart.GetLength(1));
            for (int i = 0; i < this.Data.GetLength(0); i++)
            {
                for (int j = 0; j < this.Data.GetLength(1); j++)
                {
                    this.Data[i, j] = tbl.DataPart[i, j];
                }
            }
        }

        private void SetLossRatiosTable_DataTotals(LossRatioTable tbl)
        {
            // There is one total per entry of DataPartTotal, copied into a new array.
            this.DataTotals = (double[])Array.CreateInstance(typeof(double), tbl.DataPartTotal.GetLength(0));
            for (int i = 0; i < this.DataTotals.GetLength(0); i++)
            {
                this.DataTotals[i] = tbl.DataPartTotal[i];
            }
        }

        //this method instantiates the underlying two-dimensional array of DataCellFormats
        //this array holds the formats for each of the cells of the datatable
        private void SetDataCellFormats()
        {
            LossRatioTable tbl = _novusObject as LossRatioTable;
            this.DataCellFormats = (string[,])Array.CreateInstance(typeof(string), this.Data.GetLength(0), this.Data.GetLength(1));

            for (int i = 0; i < this.Data.GetLength(0); i++)
            {
                for (int j = 0; j < tbl.DataPart.GetLength(1); j++)
                {
                    // "P" multiplies by 100 and adds the percent sign, so 0.725 shows as 72.50
                    // percent.
                    this.DataCellFormats[i, j] = "P";
                }
            }
        }

        //this method instantiates the underlying two-dimensional array of TotalDataCellFormats
        //this array holds the formats for each of the cells of the totals row
        private void SetTotalDataCellFormats()
        {
            LossRatioTable tbl = _novusObject as LossRatioTable;
            // The totals grid has exactly one row, with one column per total, matching DataTotals.
            this.TotalDataCellFormats = (string[,])Array.CreateInstance(typeof(string), 1, tbl.DataPartTotal.GetLength(0));
            for (int i = 0; i < tbl.DataPartTotal.GetLength(0); i++)
            {
                this.TotalDataCellFormats[0, i] = "P";
            }
        }

        #endregion Methods
	}


}
