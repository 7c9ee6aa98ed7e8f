/*
 * Keeps every grid cell read-only except the ExcludeColumn cell and its left neighbour, which are
 * editable only in rows where ExcludeColumn is not DBNull; clicks on ExcludeColumn are committed
 * straight to the bound DataRow.
 */
using System;
using System.Windows.Forms;

namespace Solrotec.LossReserving.UI.Views.TFA
{
    public class TFAGridManager
    {
        public DataGridView Grid { get; private set; }

        public TFAGridManager(DataGridView gridView)
        {
            Grid = gridView;
            Grid.CellContentClick += Grid_CellContentClick;
            Grid.DataSourceChanged += Grid_DataSourceChanged;

        }

        void Grid_DataSourceChanged(object sender, EventArgs e)
        {
            var colExcept = Grid.Columns["ExcludeColumn"];
            foreach (DataGridViewRow row in Grid.Rows)
            {
                // A DBNull exclude value locks both cells for the row, while any other value
                // unlocks them and paints them white.
                var readOnly = row.Cells[colExcept.Name].Value == DBNull.Value;

                foreach (DataGridViewCell cell in row.Cells)
                {
                    // Index - 1 is the column just left of ExcludeColumn; if ExcludeColumn is
                    // first, -1 matches no cell.
                    if (cell.ColumnIndex == colExcept.Index
                        || cell.ColumnIndex == colExcept.Index - 1)
                    {
                        cell.ReadOnly = readOnly;
                        if (!readOnly)
                        {
                            cell.Style.BackColor = System.Drawing.Color.White;
                        }

                    }
                    else
                    {
                        cell.ReadOnly = true;
                    }
                }
            }
        }

        private void Grid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex -1 is the header row, so header clicks are ignored.
            if (e.RowIndex >= 0 && Grid.Columns[e.ColumnIndex].Name == "ExcludeColumn")
            {
                // EndEdit pushes the edited value into the DataRowView before AcceptChanges marks
                // that DataRow unchanged; the cast throws unless rows are bound to DataRowView
                // items.
                Grid.EndEdit();
                ((System.Data.DataRowView)Grid.Rows[e.RowIndex].DataBoundItem).Row.AcceptChanges();
            }
        }

        public void Init()
        {
        }
    }
}
