/*
 * Exports GLM fit diagnostics as a one-column table under the Glm_Model_Fit_Diagnostics MEF
 * contract. SetDataParts fills the base builder from a GlmModelFitDiagnostics object. It uses one
 * column header and the row headers from RowHdrPart. It reads fifteen values from fixed PaidGlm*
 * properties and pairs them with a fifteen-row format column whose rows correspond by position.
 */
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [Export("Glm_Model_Fit_Diagnostics", typeof(ExcelPartsBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EB_ModelFitDiagnostics : ExcelPartsBuilder
    {
        protected override void SetDataParts()
        {
            // The exported object must be a GlmModelFitDiagnostics; for any other type the cast
            // gives null and the first property read throws.
            GlmModelFitDiagnostics tbl = _novusObject as GlmModelFitDiagnostics;
            this.Title = this.SetupTitle();
            this.SetupTableName();
            this.TopLeft = new string[] { tbl.TopLeftCorner };
            this.ColumnHeaders = new string[] { tbl.TopRightCorner };
            this.SetupRowHeaders(tbl.RowHdrPart);
            this.Data = this.GetDataPart(tbl);
            this.GetNaNInfinity_OnDataPartCells(this.Data);
            this.DataCellFormats = this.GetDataCellFormats();
            this.SetupRowsOffset();
        }

        private double[,] GetDataPart(GlmModelFitDiagnostics tbl)
        {
            // Each statistic is its own one-element row, giving a 15-by-1 grid whose order must
            // match RowHdrPart and GetDataCellFormats.
            double[,] data = new double[,]{
                                    {tbl.PaidGlmNumParameters},
                                    {tbl.PaidGlmDof},
                                    {tbl.PaidGlmDispersion},
                                    {tbl.PaidGlmMSE},
                                    {tbl.PaidGlmDeviance},
                                    {tbl.PaidGlmAIC},
                                    {tbl.PaidGlmBIC},
                                    {tbl.PaidGlmGCV},
                                    {tbl.PaidGlmSSE},
                                    {tbl.PaidGlmSSR},
                                    {tbl.PaidGlmSST},
                                    {tbl.PaidGlmF},
                                    {tbl.PaidGlmP},
                                    {tbl.PaidGlmRsqOrd},
                                    {tbl.PaidGlmRsqAdj}
                                    };

            return data;
        }

        private string[,] GetDataCellFormats()
        {
            // Row by row: the parameter count and degrees of freedom get N0, dispersion through F
            // get N, and the P value and both R-squared rows get P.
            return new string[,]{
                                    {"N0"},
                                    {"N0"},
                                    {"N"},
                                    {"N"},
                                    {"N"},
                                    {"N"},
                                    {"N"},
                                    {"N"},
                                    {"N"},
                                    {"N"},
                                    {"N"},
                                    {"N"},
                                    {"P"},
                                    {"P"},
                                    {"P"}
                                    };
        }
    }
}
