/*
 * Exports a single scalar value as a one-cell table, wrapping the IScalarModel in a
 * ScalarViewModel whose cell (1,1) holds the value and cell (0,0) the corner text. No header parts
 * are set, so ColumnHeaderPart and RowHeaderPart stay null unless assigned from outside.
 */
using System.Runtime.CompilerServices;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.ViewModel.ExcelBuilder;
using CommonServiceLocator;
using Prirebex.Model;
using Prirebex.ViewModel;

namespace Solrotec.LossReserving.UI.ViewModel.Export.ReservePro
{
    public class ExportScalarViewModel : ExportViewModel
    {
        private IScalarModel ScalarModel
        {
            get;
            set;
        }

        private ScalarViewModel ScalarViewModel
        {
            get;
            set;
        }

        public ExportScalarViewModel(Segment segmentOwner, IScalarModel scalarModel)
            : base(segmentOwner)
        {
            ScalarModel = scalarModel;
            ScalarViewModel = new ScalarViewModel(scalarModel);
        }

        /// <summary>
        /// Uses the same ReservePro_InputVM object type as the input exporter.
        /// </summary>
        public override bool RenderToExcel()
        {
            RenderToExcel(eDataObjectType.ReservePro_InputVM);
            return true;
        }

        protected override string GetExportTitle()
        {
            return ScalarViewModel.Title;
        }

        public override string GetRangeExportTitle()
        {
            return ScalarViewModel.ShortName;
        }

        public override string TopLeftCorner
        {
            get
            {
                CellData data = new CellData();
                ScalarViewModel.GetCellInfo(0, 0, ref data);
                return data.GetStringValue();
            }
        }

        /// <summary>
        /// Takes the value straight from ScalarViewModel.Value instead of from a grid cell.
        /// </summary>
        public override double[,] CloneDataPart()
        {
            return new double[1, 1] { { ScalarViewModel.Value.Value } };
        }

        public override string[,] GetCellFormatForExcel()
        {
            string[,] format = new string[1, 1];

            CellData cellData = new CellData();
            ScalarViewModel.GetCellInfo(1, 1, ref cellData);

            // The sign that picks the negative format section comes from cell (1,1), and no
            // currency symbol is shown.
            string style = MakeFormatForExportToExcel(cellData.GetDisplayType(), cellData.ShowDecimals(), cellData.GetNumericValue(), false); ;
            format[0, 0] = style;

            return format;
        }
    }
}
