using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [Export("Paid_Age_To_Age_FactorsEx", typeof(ExcelPartsBuilder))]
    [Export("Incd_Age_To_Age_FactorsEx", typeof(ExcelPartsBuilder))]
    [Export("Mack_Paid_Age_To_Age_FactorsEx", typeof(ExcelPartsBuilder))]

    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EB_LinkRatiosAndAveragesEx : ExcelPartsBuilder
    {
        #region Methods
        protected override void SetDataParts()
        {
            // The object must be a LinkRatiosAndAverages, the same type the non-Ex builder reads
            // for the triangle itself.
            LinkRatiosAndAverages tri = _novusObject as LinkRatiosAndAverages;

            //this.Title is primarily used to obtain the name of the worksheet when tranferred to xls
            //so although the title may not be exactly displayed with exactly that string in the worksheet
            //it contains a hint of what is in the tab
            //So if the element is there, the user knows what is there
            //else (in "wait time") he can still find a guide in the name of the tab (worksheet)
            this.Title = SetupTitle();

            //this.TableName is what is actually displayed on the worksheet
            //it can be regarded as the actual title of the element that is going to be in the worksheet
            this.TableName = new string[] { tri.AverageHdr };

            //this.TopLeft is the element corresponding to the Top Left Corner that contains the 
            //ColumnHeaders it can be regarded as the name of the rows or actually the label
            this.TopLeft = new string[] { tri.AverageHdr2 };

            //this references the Column Header elements
            //the column Headers do not actually exist we make a blank string array of size equaling to the columns
            //This is a way of moving things around without effecting the form
            this.PaidLinkRatiosTriangleEx_SetColumnHeaders(tri);

            //this references the Row Header elements
            this.SetupRowHeaders(tri.VolWtdAverageLabels);

            //the actual data section
            this.Data = (double[,])tri.VolWtdAverage.Clone();
            // Unlike the sibling builder, this scan uses the standard NaN and infinity check over
            // the averages.
            this.GetNaNInfinity_OnDataPartCells(this.Data);

            this.SetupRowsOffset();

            //the formats for each of the cells in the table are populated here
            this.SetDataCellFormats();
        }

        private void PaidLinkRatiosTriangleEx_SetColumnHeaders(LinkRatiosAndAverages tri)
        {
            // There is one header per VolWtdAverage column, so the header row is exactly as wide
            // as the data.
            this.ColumnHeaders = (string[])Array.CreateInstance(typeof(string), tri.VolWtdAverage.GetLength(1));
            for (int i = 0; i < this.ColumnHeaders.GetLength(0); i++)
            {
                // A single space is used instead of an empty string, so each header cell still
                // holds text while looking blank.
                this.ColumnHeaders.SetValue(" ", i);
            }
        }

        //this method instantiates the underlying two-dimensional array of DataCellFormats
        //this array holds the formats for each of the cells of the datatable
        private void SetDataCellFormats()
        {
            LinkRatiosAndAverages tri = _novusObject as LinkRatiosAndAverages;
            // This is sized from VolWtdAverage, the source of the cloned Data, so the formats and
            // data always share a shape.
            this.DataCellFormats = new string[tri.VolWtdAverage.GetLength(0), tri.VolWtdAverage.GetLength(1)];

            for (int i = 0; i < this.DataCellFormats.GetLength(0); i++)
            {
                for (int j = 0; j < this.DataCellFormats.GetLength(1); j++)
                {
                    this.DataCellFormats[i, j] = "N";
                }
            }
        }

        #endregion Methods
    }
}
