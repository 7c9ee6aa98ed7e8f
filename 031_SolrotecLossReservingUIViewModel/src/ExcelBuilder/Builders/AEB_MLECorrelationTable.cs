using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [Export("Aggregation_Assumptions_MLE_PaidPrior", typeof(ExcelPartsBuilder))]
    [Export("Aggregation_Assumptions_MLE_PaidAfter", typeof(ExcelPartsBuilder))]
    [Export("Aggregation_Assumptions_MLE_IncdPrior", typeof(ExcelPartsBuilder))]
    [Export("Aggregation_Assumptions_MLE_IncdAfter", typeof(ExcelPartsBuilder))]

    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AEB_MLECorrelationTable : AggregationExcelPartsBuilder
    {
        #region Methods
        protected override void SetDataParts()
        {
            // The object must be an MLECorrelation. The four exported names all produce this type.
            MLECorrelation tbl = _novusObject as MLECorrelation;

            //this.Title is primarily used to obtain the name of the worksheet when tranferred to xls
            //so although the title may not be exactly displayed with exactly that string in the worksheet
            //it contains a hint of what is in the tab
            //So if the element is there, the user knows what is there
            //else (in "wait time") she can still find a guide in the name of the tab (worksheet)
            this.SetMLECorrelationTable_TitleAndTableName();

            //this.TopLeft is the element corresponding to the Top Left Corner that contains the
            //ColumnHeaders it can be regarded as the name of the rows or actually the label
            //Because of the way the excel is constructed, the gesture goes through, even with an empty string
            this.TopLeft = new string[] { " " };

            //this references the Column Header elements
            this.SetMLECorrelationTable_ColumnHeaders(tbl);

            //row headers
            this.SetMLECorrelationTable_RowHeaders(tbl);

            //the actual data section
            this.Data = tbl.DataPart;
            // Data is tbl.DataPart itself, not a copy. This scan and any later change to Data act
            // on the table's own array.
            this.GetNaNInfinity_OnDataPartCells(this.Data);

            //the actual data section of the Post Data element
            this.PostData = new double[,] { { tbl.DOFreedom } };
            // PostData is a single 1x1 cell holding the degrees of freedom. It lines up with the
            // extra "T-Dist DoF:" row header.
            this.GetNaNInfinity_OnPostDataPartCells();

            // This variant allows for the PostData row below the matrix, which the plain offset
            // would leave out.
            this.SetupRowsOffsetWithPostData();

            //the formats for each of the cells in the table are populated here
            this.SetDataCellFormats();
            // This grid is 1x1, matching the single PostData cell.
            this.SetTotalDataCellFormats();
        }

        private void SetMLECorrelationTable_TitleAndTableName()
        {
            // The switch has no default case. Any other object type leaves TableName and Title
            // unset.
            switch (this._objectType)
            {
                case eDataObjectType.Aggregation_Assumptions_MLE_PaidPrior:
                    this.TableName = new string[] { "MLE Copula Rank Correlation of Residuals prior to Hetero Adjustment - Paid" };
                    // Appending the table name gives each of the four variants a distinct tab
                    // name.
                    this.Title = SetupTitle() + this.TableName[0];
                    break;
                case eDataObjectType.Aggregation_Assumptions_MLE_PaidAfter:
                    this.TableName = new string[] { "MLE Copula Rank Correlation of Residuals after Hetero Adjustment - Paid" };
                    this.Title = SetupTitle() + this.TableName[0];
                    break;
                case eDataObjectType.Aggregation_Assumptions_MLE_IncdPrior:
                    this.TableName = new string[] { "MLE Copula Rank Correlation of Residuals prior to Hetero Adjustment - Incurred" };
                    this.Title = SetupTitle() + this.TableName[0];
                    break;
                case eDataObjectType.Aggregation_Assumptions_MLE_IncdAfter:
                    this.TableName = new string[] { "MLE Copula Rank Correlation of Residuals after Hetero Adjustment - Incurred" };
                    this.Title = SetupTitle() + this.TableName[0];
                    break;
            }
        }

		//this references the Column header elements
		//We go to at least eight columns just to add space in case there are more columns later
        private void SetMLECorrelationTable_ColumnHeaders(MLECorrelation tbl)
        {
            // There are never fewer than 8 headers. For example, 3 real headers give 8 entries,
            // and indices 3 to 7 get blank padding. 12 real headers stay 12.
            int numColHdrs = tbl.ColHdrPart.GetLength(0) < 8 ? 8 : tbl.ColHdrPart.GetLength(0);
            this.ColumnHeaders = (string[])Array.CreateInstance(typeof(string), numColHdrs);
            for (int i = 0; i < this.ColumnHeaders.GetLength(0); i++)
            {
                if (i < tbl.ColHdrPart.GetLength(0))
                {
                    this.ColumnHeaders.SetValue(tbl.ColHdrPart[i], i);
                }
                else
                {
                    // Padding uses spaces rather than an empty string, so the extra header cells
                    // still hold text.
                    this.ColumnHeaders.SetValue("     ", i);
                }
            }
        }

        //we generate the Row header from the actual underlying MLECopula analysis result
		//We add one extra row at the end for the degrees of freedom label
        private void SetMLECorrelationTable_RowHeaders(MLECorrelation tbl)
        {
            int rowNum = 0;
            // The array is one longer than RowHdrPart. For example, 4 labels give 5 rows, and the
            // last row takes the degrees of freedom label.
            this.RowHeaders = (string[,])Array.CreateInstance(typeof(string), tbl.RowHdrPart.GetLength(0) + 1, 1);
            foreach (string rowHeader in tbl.RowHdrPart)
            {
                this.RowHeaders.SetValue(rowHeader, rowNum++, 0);
            }
            // rowNum now equals RowHdrPart's length, which is the extra last row.
            this.RowHeaders.SetValue("T-Dist DoF:", rowNum, 0);
        }

        //this method instantiates the underlying two-dimensional array of DataCellFormats
        //this array holds the formats for each of the cells of the datatable
        //we serve the formats for each data cell in the underlying two-dimensional array
        private void SetDataCellFormats()
        {
            MLECorrelation tbl = this._novusObject as MLECorrelation;
            // The format grid covers only the matrix. The PostData cell is formatted separately.
            this.DataCellFormats = (string[,])Array.CreateInstance(typeof(string), tbl.DataPart.GetLength(0), tbl.DataPart.GetLength(1));

            for (int i = 0; i < tbl.DataPart.GetLength(0); i++)
            {
                for (int j = 0; j < tbl.DataPart.GetLength(1); j++)
                {
                    this.DataCellFormats[i, j] = "N";
                }
            }
        }
        private void SetTotalDataCellFormats()
        {
            MLECorrelation tbl = this._novusObject as MLECorrelation;
            this.TotalDataCellFormats = (string[,])Array.CreateInstance(typeof(string), 1, 1);
            // "##" rounds to a whole number, so 7.4 shows as "7" and 7.6 as "8".
            this.TotalDataCellFormats[0, 0] = "##";
        }
        #endregion Methods
    }
}
