using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [Export("Aggregation_Assumptions_PairWise_PaidPrior", typeof(ExcelPartsBuilder))]
    [Export("Aggregation_Assumptions_PairWise_PaidAfter", typeof(ExcelPartsBuilder))]
    [Export("Aggregation_Assumptions_PairWise_IncdPrior", typeof(ExcelPartsBuilder))]
    [Export("Aggregation_Assumptions_PairWise_IncdAfter", typeof(ExcelPartsBuilder))]
    
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AEB_PairWiseCorrelationTable : AggregationExcelPartsBuilder
    {
		#region Methods
        protected override void SetDataParts()
        {
            // The object must be a PairWiseCorrelation. The four exported names all produce this
            // type.
            PairWiseCorrelation tbl = _novusObject as PairWiseCorrelation;

            // This sets both TableName and Title. An object type outside the four cases leaves
            // both unset.
            this.SetPairWiseCorrelationTable_TitleAndTableName();

            //this.TopLeft is the element corresponding to the Top Left Corner that contains the
            //ColumnHeaders it can be regarded as the name of the rows or actually the label
            //Because of the way the excel is constructed, the gesture goes through, even with an empty string
            this.TopLeft = new string[] { " " };

            //this references the Column Header elements
            this.SetPairWiseCorrelationTable_ColumnHeaders(tbl);

            //row headers
            this.SetPairWiseCorrelationTable_RowHeaders(tbl);

            //the actual data
            this.Data = tbl.DataPart;
            // Data is tbl.DataPart itself, not a copy. The scan reads the table's own array.
            this.GetNaNInfinity_OnDataPartCells(this.Data);

            // There is no degrees of freedom row here, so the plain offset is used rather than the
            // PostData variant.
            this.SetupRowsOffset();

            //the formats for each of the cells in the table are populated here
            this.SetDataCellFormats();
        }

        private void SetPairWiseCorrelationTable_TitleAndTableName()
        {
            switch (this._objectType)
            {
                case eDataObjectType.Aggregation_Assumptions_PairWise_PaidPrior:
                    this.TableName = new string[] { "P-Values of MLE Copula Rank Correlation of Residuals prior to Hetero Adjustment - Paid" };
                    // Appending the table name gives each p-value variant a tab name distinct from
                    // the others and from the MLE tables.
                    this.Title = this.SetupTitle() + TableName[0];
                    break;
                case eDataObjectType.Aggregation_Assumptions_PairWise_PaidAfter:
                    this.TableName = new string[] { "P-Values of MLE Copula Rank Correlation of Residuals after Hetero Adjustment - Paid" };
                    this.Title = this.SetupTitle() + TableName[0];
                    break;
                case eDataObjectType.Aggregation_Assumptions_PairWise_IncdPrior:
                    this.TableName = new string[] { "P-Values of MLE Copula Rank Correlation of Residuals prior to Hetero Adjustment - Incurred" };
                    this.Title = this.SetupTitle() + TableName[0];
                    break;
                case eDataObjectType.Aggregation_Assumptions_PairWise_IncdAfter:
                    this.TableName = new string[] { "P-Values of MLE Copula Rank Correlation of Residuals after Hetero Adjustment - Incurred" };
                    this.Title = this.SetupTitle() + TableName[0];
                    break;
            }
        }

        //this references the Column header elements
        //We go to at least eight columns just to add space in case there are more columns later
        private void SetPairWiseCorrelationTable_ColumnHeaders(PairWiseCorrelation tbl)
        {
            // There are never fewer than 8 headers. For example, 5 real headers give 8 entries,
            // and indices 5 to 7 hold five spaces. 12 real headers stay 12.
            int numColHdrs = tbl.ColHdrPart.GetLength(0) < 8 ? 8 : tbl.ColHdrPart.GetLength(0);
            this.ColumnHeaders = new string[numColHdrs];
            for (int i = 0; i < this.ColumnHeaders.GetLength(0); i++)
            {
                if (i < tbl.ColHdrPart.GetLength(0))
                    this.ColumnHeaders.SetValue(tbl.ColHdrPart[i], i);
                else
                    this.ColumnHeaders.SetValue("     ", i);
            }
        }

        //we generate the row header from the actual underlying PairWiseCopula analysis result
        private void SetPairWiseCorrelationTable_RowHeaders(PairWiseCorrelation tbl)
        {
            int rowNum = 0;
            // There is exactly one row per label, with no extra label row as in the MLE table.
            this.RowHeaders = new string[tbl.RowHdrPart.GetLength(0), 1];
            foreach (string rowHeader in tbl.RowHdrPart)
            {
                this.RowHeaders.SetValue(rowHeader, rowNum++, 0);
            }
        }

        //this method instantiates the underlying two-dimensional array of DataCellFormats
        //this array holds the formats for each of the cells of the datatable
        //we serve the formats for each data cell in the underlying two-dimensional array
        private void SetDataCellFormats()
        {
            PairWiseCorrelation tbl = this._novusObject as PairWiseCorrelation;
            // The format grid covers only DataPart, so its shape always matches Data.
            this.DataCellFormats = new string[tbl.DataPart.GetLength(0), tbl.DataPart.GetLength(1)];

            for (int i = 0; i < tbl.DataPart.GetLength(0); i++)
            {
                for (int j = 0; j < tbl.DataPart.GetLength(1); j++)
                {
                    this.DataCellFormats[i, j] = "N";
                }
            }
        }
		#endregion Methods
    }


}
