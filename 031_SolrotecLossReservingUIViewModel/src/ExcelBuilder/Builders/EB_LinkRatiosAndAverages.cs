using Solrotec.LossReserving.UI.Common;
using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [Export("Paid_Age_To_Age_Factors", typeof(ExcelPartsBuilder))]
    [Export("Incd_Age_To_Age_Factors", typeof(ExcelPartsBuilder))]
    [Export("Mack_Paid_Age_To_Age_Factors", typeof(ExcelPartsBuilder))]
    
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EB_LinkRatiosAndAverages : ExcelPartsBuilder, IOutliersAffectMe
    {
        #region Methods
        protected override void SetDataParts()
        {
            LinkRatiosAndAverages tri = _novusObject as LinkRatiosAndAverages;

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
            this.TopLeft = new string[] { tri.TopLeftCorner };

            //this references the Column Header elements
            this.ColumnHeaders = tri.ColHdr;

            //this references the Row Header elements
            this.SetupRowHeaders(tri.RowHeaderPart);

            //the actual data
            this.PaidLinkRatiosTriangle_SetDataPart(tri);
            // This custom pass is used in place of GetNaNInfinity_OnDataPartCells, so the NaN
            // padding added below gets flagged.
            this.PaidLinkRatiosTriangle_GetNaN_OnDataPartCells();
            this.SetupRowsOffset();

            //the formats for each of the cells in the table are populated here
            this.SetDataCellFormats();
        }

        private void PaidLinkRatiosTriangle_SetDataPart(LinkRatiosAndAverages tri)
        {
            double[,] preprocessedDataPart = (double[,])tri.DataPart.Clone();
            // Data is sized from the header counts, not from DataPart. The two can differ, and the
            // headers decide the table shape.
            this.Data = (double[,])Array.CreateInstance(typeof(double), tri.RowHeaderPart.GetLength(0), tri.ColHdr.GetLength(0));

            for (int i = 0; i < this.Data.GetLength(0); i++)
            {
                for (int j = 0; j < this.Data.GetLength(1); j++)
                {
                    // Cells outside DataPart become NaN. For example, with a 10x9 DataPart and 12
                    // column headers, columns 9 to 11 are NaN in every row.
                    if ((i < preprocessedDataPart.GetLength(0)) && (j < preprocessedDataPart.GetLength(1)))
                          this.Data.SetValue(preprocessedDataPart[i, j], i, j);
                    else
                          this.Data.SetValue(double.NaN, i, j);
                }
            }
        }

        private void PaidLinkRatiosTriangle_GetNaN_OnDataPartCells()
        {
            this.CanDataPartHaveNaNInfinity = true;
            this.IsDataCellNaNInfinity = (bool[,])Array.CreateInstance(typeof(bool), this.Data.GetLength(0), this.Data.GetLength(1));

            for (int i = 0; i < this.Data.GetLength(0); i++)
            {
                for (int j = 0; j < this.Data.GetLength(1); j++)
                {
                    // Double.CompareTo treats NaN as equal to NaN, so this test is true only for
                    // NaN cells. Infinities are not flagged here.
                    if (this.Data[i, j].CompareTo(double.NaN) == 0)
                        this.IsDataCellNaNInfinity[i, j] = true;
                }
            }
        }

        //this method instantiates the underlying two-dimensional array of DataCellFormats
        //this array holds the formats for each of the cells of the datatable
        private void SetDataCellFormats()
        {
            LinkRatiosAndAverages tri = _novusObject as LinkRatiosAndAverages;
            // The format grid is sized from the headers, the same as Data, so the two shapes
            // always agree.
            this.DataCellFormats = (string[,])Array.CreateInstance(typeof(string), tri.RowHeaderPart.GetLength(0), tri.ColHdr.GetLength(0));

            for (int i = 0; i < this.DataCellFormats.GetLength(0); i++)
            {
                for (int j = 0; j < this.DataCellFormats.GetLength(1); j++)
                {
                    this.DataCellFormats[i, j] = "N";
                }
            }
        }

        /// <summary>
        /// This returns null when the table has no outliers. Callers must check for null before
        /// indexing.
        /// </summary>
        public double[,] GetOutliers()
        {
            LinkRatiosAndAverages lnAndAvg = this._novusObject as LinkRatiosAndAverages;

            if (lnAndAvg.Outliers == null)
                return null;
            else
                return lnAndAvg.Outliers.DataPart;
        }


    }
    #endregion Methods
}
