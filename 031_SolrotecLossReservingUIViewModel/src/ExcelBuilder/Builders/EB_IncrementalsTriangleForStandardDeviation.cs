/*
 * Builds the Excel parts for the standard-deviation section of an incrementals triangle, exported
 * under many method-specific contract names that all share this layout. SetDataParts casts
 * _novusObject to IncrementalsTriangle and takes the title from TableHeaderStd through the
 * SetupTitle override. It converts the column headers to strings and clones DataPartStd into Data.
 * It then sets row offsets and an N0 format for every data cell. No totals row is built.
 */
using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    /// <summary>
    /// Incremental Triangle Std.Dev part
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("PaidCL_Standard_Deviation_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("IncdCL_Standard_Deviation_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("PaidBF_Standard_Deviation_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("IncdBF_Standard_Deviation_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("PaidCC_Standard_Deviation_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("IncdCC_Standard_Deviation_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Summary_Standard_Deviation_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Aggregation_Standard_Deviation_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Hayne_BQ_Severity_Incrementals_Standard_Deviation_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Hayne_BQ_Frequency_Incrementals_Standard_Deviation_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CC_Severity_Incrementals_Standard_Deviation_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CC_Frequency_Incrementals_Standard_Deviation_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CL_Severity_Incrementals_Standard_Deviation_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CL_Frequency_Incrementals_Standard_Deviation_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Hayne_HC_Severity_Incrementals_Standard_Deviation_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Hayne_HC_Frequency_Incrementals_Standard_Deviation_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Mack_PU_Incrementals_Standard_Deviation_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("Mack_PTH_Incrementals_Standard_Deviation_Incrementals", typeof(ExcelPartsBuilder))]
    [Export("PaidGL_Standard_Deviation_Incrementals", typeof(ExcelPartsBuilder))]
    public class EB_IncrementalsTriangleForStandardDeviation : ExcelPartsBuilder
    {
        protected override void SetDataParts()
        {
            var novus = _novusObject as IncrementalsTriangle;

            Title = SetupTitle();
            SetupTableName();

            // The corner text is wrapped in a one-element array because TopLeft is an array.
            TopLeft = new string[] { novus.TopLeftCorner };
            SetIncrementalsTriangle_ColumnHeaders(novus);
            SetupRowHeaders(novus.RowHeaderPart);

            // Clone keeps Data separate from DataPartStd on the source triangle.
            Data = (double[,])novus.DataPartStd.Clone();
            GetNaNInfinity_OnDataPartCells(Data);

            SetupRowsOffset();
            SetDataCellFormats();
        }


        // Each header element is converted with ToString into a new string array of the same
        // length, which becomes ColumnHeaders.
        protected void SetIncrementalsTriangle_ColumnHeaders(IncrementalsTriangle tri)
        {
            ColumnHeaders = (string[])Array.CreateInstance(typeof(string), tri.ColumnHeaderPart.GetLength(0));
            for (int i = 0; i < tri.ColumnHeaderPart.GetLength(0); i++)
            {
                ColumnHeaders.SetValue(tri.ColumnHeaderPart[i].ToString(), i);
            }
        }

        // SetDataParts calls this override first, so the sheet title is TableHeaderStd.Title
        // rather than the base title.
        protected override string SetupTitle()
        {
            return ((IncrementalsTriangle)_novusObject).TableHeaderStd.Title;
        }

        private void SetDataCellFormats()
        {
            var novus = _novusObject as IncrementalsTriangle;

            string[,] dataCellFormats = (string[,])Array.CreateInstance(typeof(string), Data.GetLength(0), Data.GetLength(1));

            //column format      
            for (int i = 0; i < Data.GetLength(0); i++)
            {
                // The inner bound is DataPartStd's width, which equals Data's width because Data
                // is its clone, so every cell gets N0.
                for (int j = 0; j < novus.DataPartStd.GetLength(1); j++)
                {
                    dataCellFormats[i, j] = "N0";
                }
            }

            DataCellFormats = dataCellFormats;

        }
    }
}
