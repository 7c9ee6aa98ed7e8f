/*
 * Fills the inherited Excel table parts for a user-selected rank correlation matrix. The class is
 * exported under one named contract, and each import gets a new instance. SetDataParts sets the
 * title, headers and data, and adds one extra row that holds the t-distribution degrees of freedom
 * as post data. Headers and Data must be set before the format methods run, because
 * SetDataCellFormats sizes its loop from Data.
 */
using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [Export("Aggregation_Assumptions_User_Selected_Correlation", typeof(ExcelPartsBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AEB_UserSelectedCorrelationTable : AggregationExcelPartsBuilder
    {
        protected override void SetDataParts()
        {
            UserSelectedCorrelation tbl = _novusObject as UserSelectedCorrelation;
            TableName = new string[] { "User-Selected Rank Correlation Matrix" };
            Title = SetupTitle() + TableName[0];
            TopLeft = new string[] { " " };
            UserSelectedCorrelationTable_ColumnHeaders(tbl);
            UserSelectedCorrelationTable_RowHeaders(tbl);
            Data = tbl.DataPart;
            GetNaNInfinity_OnDataPartCells(Data);
            // A 1x1 block that pairs with the extra "T-Dist DoF:" row header added below.
            PostData = new double[,] { { tbl.DOFreedom } };
            GetNaNInfinity_OnPostDataPartCells();
            SetupRowsOffsetWithPostData();
            SetDataCellFormats();
            SetTotalDataCellFormats();
        }

        private void UserSelectedCorrelationTable_ColumnHeaders(UserSelectedCorrelation tbl)
        {
            //-- Setting the column headers
            int lent = tbl.ColHdrPart.GetLength(0) < 8 ? 8 : tbl.ColHdrPart.GetLength(0);
            ColumnHeaders = (string[])Array.CreateInstance(typeof(string), lent);
            for (int i = 0; i < ColumnHeaders.GetLength(0); i++)
            {
                if (i < tbl.ColHdrPart.GetLength(0))
                {
                    ColumnHeaders.SetValue(tbl.ColHdrPart[i], i);
                }
                else
                {
                    ColumnHeaders.SetValue("     ", i);
                }
            }
        }

        private void UserSelectedCorrelationTable_RowHeaders(UserSelectedCorrelation tbl)
        {
            //-- Setting the row headers
            int i = 0;
            // One slot more than the matrix has rows; the last slot labels the degrees-of-freedom
            // row.
            RowHeaders = (string[,])Array.CreateInstance(typeof(string), tbl.RowHdrPart.GetLength(0) + 1, 1);
            foreach (string a in tbl.RowHdrPart)
            {
                RowHeaders.SetValue(a, i++, 0);
            }
            RowHeaders.SetValue("T-Dist DoF:", i, 0);
        }

        private void SetDataCellFormats()
        {
            UserSelectedCorrelation tbl = this._novusObject as UserSelectedCorrelation;
            string[,] frmt = (string[,])Array.CreateInstance(typeof(string), tbl.DataPart.GetLength(0), tbl.DataPart.GetLength(1));
            for (int i = 0; i < Data.GetLength(0); i++)
            {
                for (int j = 0; j < tbl.DataPart.GetLength(1); j++)
                {
                    frmt[i, j] = "N";
                }
            }
            DataCellFormats = frmt;
        }

        private void SetTotalDataCellFormats()
        {
            UserSelectedCorrelation tbl = this._novusObject as UserSelectedCorrelation;
            string[,] frmt = (string[,])Array.CreateInstance(typeof(string), 1, 1);
            // The single post-data cell gets its own format, separate from the "N" used across the
            // matrix.
            frmt[0, 0] = "##";
            TotalDataCellFormats = frmt;
        }
    }
}
