namespace Solrotec.LossReserving.UI.Controls
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Solrotec.LossReserving.UI.ViewModel;
    using Syncfusion.Windows.Controls.Grid;

    [Export("InputFillBlanksOverview", typeof(UserControl))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class InputFillBlanksOverview : UserControl
    {
        private bool _insideMoveCell;

        public InputFillBlanksOverview()
        {
            this.InitializeComponent();

            ((GridModel) this.Grid.Model).TextDataExchange = new CustomTextExchange(Grid.Model);
            ((GridModel)this.Grid.Model).Options.EnterKeyBehaviour = EnterKeyBehaviour.None;
            ((GridModel)this.Grid.Model).Options.ActivateCurrentCellBehavior = GridCellActivateAction.ClickOnCell;
            ((GridModel)this.Grid.Model).Options.WrapCell = true;
            ((GridModel)this.Grid.Model).Options.WrapCellBehavior = GridWrapCellBehavior.NextControlInForm;
            this.Loaded += this.InputFillBlanksOverview_Loaded;

            this.ProjectViewModel = ObjectManager.Instance.ProjectModel; // this is to get the ObjectManager.Instance.AllSelectedClaims
        }

        private void InputFillBlanksOverview_Loaded(object sender, RoutedEventArgs e)
        {
            // this is to handle the bug of selecting cell by press up or down after text editor get the focus then select row/cell by typing keyboard (e.g. numbers)
            ((GridModel)this.Grid.Model).ActiveGridView.MoveCurrentCellDirection += ActiveGridView_MoveCurrentCellDirection;
            this.Loaded -= InputFillBlanksOverview_Loaded;
        }

        /// <summary>
        /// Only a single-cell LeftWrap while the editor is active is taken over; every other move
        /// falls through to the grid's default handling.
        /// </summary>
        private void ActiveGridView_MoveCurrentCellDirection(object sender, GridMoveCurrentCellDirectionEventArgs e)
        {
            if (this._insideMoveCell)
            {
                return;
            }

            // Cell.Move below raises this same event again; the flag makes those nested calls
            // return at once instead of recursing.
            this._insideMoveCell = true;
            try
            {
                var cell = (e.Source as GridControlBase)?.CurrentCell;
                if (cell?.IsEditing ?? false)
                {
                    // current text editor is the actvie edit control
                    if (e.Direction == GridDirectionType.LeftWrap && e.NumCells == 1)
                    {
                        // Move to left cell
                        if (!cell.Move(GridDirectionType.LeftWrap, 1))
                        {
                            // When LeftWrap fails at the start of a row, stepping up one row and
                            // retrying lands on the previous row's last cell.
                            cell.Move(GridDirectionType.Up, 1);
                            cell.Move(GridDirectionType.LeftWrap, 1);
                        }
                        // Result and Handled tell the grid the move is done so it does not perform
                        // its own move on top of this one.
                        e.Result = true;
                        e.Handled = true;
                    }
                }
            }
            finally
            {
                // Cleared in finally so a throwing Move cannot leave the handler disabled for the
                // rest of the control's life.
                this._insideMoveCell = false;
            }
        }

        private void GridMoveCurrentCellDirectionEventHandler(object sender, GridMoveCurrentCellDirectionEventArgs e)
        {
        }

        public ProjectViewModel ProjectViewModel { get; set; }

        private ProjectController ProjectController
        {
            get
            {
                return (((ObjectDataProvider)this.FindResource("ProjectController")).Data as ProjectController);
            }
        }
    }

    // whenever paste text, we need to make sure the pasted area has the same width as the clipboard's area, like PadRight(spaces).  By default, 
    // grid will select the cells not by exact width in clipboard. e.g. copy 215 and paste, the grid only select 21 xx, not selecting the last 5

    internal class CustomTextExchange : GridDataModelTextDataExchange
    {
        public CustomTextExchange(GridDataTableModel model) : base(model) { }

        public override bool PasteTextFromBuffer(string buffer, GridRangeInfoList rangeList)
        {
            // Only a single rectangular range one column wide is expanded; multi-column or
            // multi-range selections paste unchanged.
            if (rangeList.Count == 1 && rangeList[0].Width == 1)
            {
                // this is single cell 
                buffer = this.FillRange(buffer, rangeList[0].Height);
            }

            return base.PasteTextFromBuffer(buffer, rangeList);
        }

        private string FillRange(string buffer, int height)
        {
            // Multi-line clipboard text is passed through untouched; only a single line is
            // repeated, e.g. "215" over a 4-row selection becomes four "215" lines.
            if (height == 1)
            {
                // only one row is selected, so we don't need to fill it.
                return buffer;
            }

            string line = null;

            // read and confirm the lines
            using (var sr = new System.IO.StringReader(buffer))
            {
                line = sr.ReadLine();
                // A second line means the clipboard already holds its own rows, so it must not be
                // repeated.
                if (sr.ReadLine() != null)
                {
                    return buffer;
                }
            }

            // now the buffer has only one line.
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < height; i++)
            {
                // AppendLine adds the line ending after every copy, the last one included, giving
                // exactly height rows.
                sb.AppendLine(line);
            }
            return sb.ToString();

        }

        // not use for now.  but keep.
        public override bool PasteTextRowCol(int rowIndex, int colIndex, string text)
        {
            return base.PasteTextRowCol(rowIndex, colIndex, text);
        }

        // not use for now. but keep.
        public override void CutValueFromCell(int rowindex, int colindex, bool clear)
        {
            base.CutValueFromCell(rowindex, colindex, clear);
        }
    }
}
