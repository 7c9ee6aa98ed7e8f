/*
 * Builds a fixed 5-by-5 sample table under the Dummy MEF contract, with a literal title, table
 * name and column headers and no corner or row headers, without reading the exported object.
 */
using System.ComponentModel.Composition;
using System.Windows;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.CommonBuilders
{
    [Export("Dummy", typeof(ExcelPartsBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DummyBuilder : ExcelPartsBuilder
    {
        protected override void SetDataParts()
        {
            this.Title = "Dummy Title";
            this.TableName = new string[] { "Dummy TableName" };
            this.TopLeft = null;
            this.ColumnHeaders = new string[] { "Col_1", "Col_2", "Col_3", "Col_4", "Col_5" };
            this.RowHeaders = null;
            // Values encode their position; for example, 3.2 sits in row 3, column 2, counting
            // from one.
            this.Data = new double[,] { { 1.1, 1.2, 1.3, 1.4, 1.5 }, 
                                     { 2.1, 2.2, 2.3, 2.4, 2.5 },
                                     { 3.1, 3.2, 3.3, 3.4, 3.5 },
                                     { 4.1, 4.2, 4.3, 4.4, 4.5 },
                                     { 5.1, 5.2, 5.3, 5.4, 5.5 }
                                    };
            this.SetupRowsOffset();
        }
    }
}
