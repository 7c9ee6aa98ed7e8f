/*
 * Describes a grid to be printed: a rows-by-columns matrix of cell descriptors, relative row and
 * column sizes, overall size in points, and layout flags. The constructor sizes the percentage
 * arrays and the matrix from the same counts and fills every cell. Rows and Columns are always
 * read back from the matrix dimensions. All instances return the one Font built in the static
 * constructor.
 */
using Prirebex.ViewModel;
using System.Drawing;
using System.Windows.Media;

namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public class AriusGridDescriptor
    {
        /// <summary>
        /// Built once for the type and returned by DefaultFont, so every descriptor hands out the
        /// same Font object.
        /// </summary>
        private static readonly Font AriusGridDefaultFont;

        #region Constructors

        static AriusGridDescriptor()
        {
            AriusGridDefaultFont = new Font("Segoe UI", 9, FontStyle.Regular, GraphicsUnit.Point);
        }

        /// <summary>
        /// The percentage arrays start zero-filled and every cell is a new, non-null descriptor;
        /// the cells' own Row and Column are left at 0.
        /// </summary>
        public AriusGridDescriptor(int numberOfRows, int numberOfColumns)
        {
            ColumnsWidthPerCent = new double[numberOfColumns];
            RowsHeightPerCent = new double[numberOfRows];

            Cells = new AriusGridCellDescriptor[numberOfRows, numberOfColumns];
            for (int r = 0; r < numberOfRows; r++)
            {
                for (int c = 0; c < numberOfColumns; c++)
                {
                    Cells[r, c] = new AriusGridCellDescriptor();
                }
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Derived from Cells, so assigning a new Cells array changes Rows and Columns but leaves
        /// the percentage arrays at their old lengths.
        /// </summary>
        public int Rows
        {
            get { return Cells.GetLength(0); }
        }

        public int Columns
        {
            get { return Cells.GetLength(1); }
        }

        public Font DefaultFont
        {
            get { return AriusGridDefaultFont; }
        }

        public double WidthInPoints { get; set; }
        public double HeightInPoints { get; set; }
        public double[] ColumnsWidthPerCent { get; set; }
        public double[] RowsHeightPerCent { get; set; }
        public AriusGridCellDescriptor[,] Cells { get; set; }
        public bool HasLineUnderRow0 { get; set; }
        public bool HasMarginOverTotalRow { get; set; }
        public int TotalRowIndex { get; set; }
        public bool HasHeatMap { get; set; }
        public bool ShowHighlightedCells { get; set; }
        public bool IsExhibit { get; set; }

        #endregion
    }

    public class AriusGridCellDescriptor
    {
        public string Value { get; set; }
        public SolidColorBrush Background { get; set; }
        public SolidColorBrush Foreground { get; set; }
        public int Row { get; set; }
        public int Column { get; set; }
        public bool HasRectangle { get; set; }
        public SolidColorBrush Rectangle { get; set; }
        public bool IsExcluded { get; set; }
        public double LeftMargin { get; set; }
        public double TopMargin { get; set; }
        public double RightMargin { get; set; }
        public double BottomMargin { get; set; }
        public CellHighlight ExhibitCellHighlight { get; set; }
    }
}
