/*
 * One value in a triangle table, placed by RowX and ColY and labelled by exposure date and
 * development age.
 */
namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models
{
    public class TableDataCell
    {
        /// <summary>
        /// Leaves every member at its default value.
        /// </summary>
        public TableDataCell()
        {

        }
        /// <summary>
        /// rowLabel goes to ExposureDate and colLabel to DevelopmentAge; for example, labels "A"
        /// and "B" give ExposureDate "A" and DevelopmentAge "B".
        /// </summary>
        public TableDataCell(int rowX, int colY, string rowLabel, string colLabel, double value)
        {
            RowX = rowX;
            ColY = colY;
            ExposureDate = rowLabel;
            DevelopmentAge = colLabel;
            Value = value;
        }
        public int RowX { get; set; }

        public int ColY { get; set; }

        public string ExposureDate { get; set; }

        public string DevelopmentAge { get; set; }
        public double Value { get; set; }
    }
}
