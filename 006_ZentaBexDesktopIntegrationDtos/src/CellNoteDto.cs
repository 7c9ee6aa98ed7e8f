/*
 * Attaches a text note to one cell, located by row, column and sub-column.
 */
namespace ZentaBex.DesktopIntegration.Dtos
{
    public class CellNoteDto
    {
        public int Row { get; set; }
        public int Column { get; set; }
        public int SubColumn { get; set; }
        public string Note { get; set; }
    }
}
