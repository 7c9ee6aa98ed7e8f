using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    // One class is exported under every contract name listed here. NonShared gives each import its
    // own builder, so the state set in SetDataParts is never shared between two tables.
    [Export("PaidCL_Mean_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("IncdCL_Mean_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("PaidBF_Mean_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("IncdBF_Mean_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("PaidCC_Mean_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("IncdCC_Mean_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Summary_Mean_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Aggregation_Mean_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Hayne_BQ_Severity_Incrementals_Mean_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Hayne_BQ_Frequency_Incrementals_Mean_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CC_Severity_Incrementals_Mean_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CC_Frequency_Incrementals_Mean_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CL_Severity_Incrementals_Mean_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CL_Frequency_Incrementals_Mean_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Hayne_HC_Severity_Incrementals_Mean_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Hayne_HC_Frequency_Incrementals_Mean_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Mack_PU_Incrementals_Mean_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Mack_PTH_Incrementals_Mean_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("PaidGL_Mean_Incrementals", typeof(ExcelPartsBuilder))]

    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EB_IncrementalsTriangleForMean : ExcelPartsBuilder
    {
		#region Methods
        protected override void SetDataParts()
        {
            // This must be an IncrementalsTriangle. With `as`, any other type gives null, and the
            // first member access below then throws.
            IncrementalsTriangle tri = _novusObject as IncrementalsTriangle;

            //this.Title is primarily used to obtain the name of the worksheet when tranferred to xls
            //so although the title may not be exactly displayed with exactly that string in the worksheet
            //it contains a hint of what is in the tab
            //So if the element is there, the user knows what is there
            //else (in "wait time") he can still find a guide in the name of the tab (worksheet)
            this.Title = SetupTitle();

            //this.TableName is what is actually displayed on the worksheet
            //it can be regarded as the actual title of the element that is going to be in the worksheet
            SetupTableName();

            //this.TopLeft is the element corresponding to the Top Left Corner that contains the 
            //ColumnHeaders it can be regarded as the name of the rows or actually the label
            this.TopLeft = new string[] { tri.TopLeftCorner };

            //this references the Column Header elements
            this.SetIncrementalsTriangle_ColumnHeaders(tri);

            //row headers
            this.SetupRowHeaders(tri.RowHeaderPart);

            //the actual data
            this.Data = (double[,])tri.DataPartMean.Clone();
            // This scans the cloned array. It must run after Data is assigned and before the row
            // offsets and formats that follow.
            this.GetNaNInfinity_OnDataPartCells(this.Data);

            this.SetupRowsOffset();

            //the formats for each of the cells in the table are populated here
            SetDataCellFormats();
        }

        // The header count always equals the length of ColumnHeaderPart. Each entry is turned into
        // a string through ToString.
        protected void SetIncrementalsTriangle_ColumnHeaders(IncrementalsTriangle tri)
        {
            this.ColumnHeaders = (string[])Array.CreateInstance(typeof(string), tri.ColumnHeaderPart.GetLength(0));
            for (int i = 0; i < tri.ColumnHeaderPart.GetLength(0); i++)
            {
                this.ColumnHeaders.SetValue(tri.ColumnHeaderPart[i].ToString(), i);
            }
        }

        protected override String SetupTitle()
        {
            // The explicit cast throws InvalidCastException for any other type. The title comes
            // from the mean header, so the tab name matches the mean values shown.
            return ((IncrementalsTriangle)this._novusObject).TableHeaderMean.Title;
        }
        #endregion Methods

		#region Additional Methods
		//this method instantiates the underlying two-dimensional array of DataCellFormats
        //this array holds the formats for each of the cells of the datatable
        private void SetDataCellFormats()
        {
            IncrementalsTriangle tri = _novusObject as IncrementalsTriangle;
            // The format grid has the same shape as Data, one format string per cell.
            this.DataCellFormats = (string[,])Array.CreateInstance(typeof(string), this.Data.GetLength(0), this.Data.GetLength(1));

            for (int i = 0; i < this.Data.GetLength(0); i++)
            {
                for (int j = 0; j < tri.DataPart.GetLength(1); j++)
                {
                    // "N0" shows a number with group separators and no decimals. In en-US, 12345.6
                    // shows as "12,346".
                    this.DataCellFormats[i, j] = "N0";
                }
            }
        }
		#endregion Additional Methods
	}


}
