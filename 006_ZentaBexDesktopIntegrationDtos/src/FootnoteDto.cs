/*
 * Pairs a footnote text with the Rpid it belongs to.
 */
namespace ZentaBex.DesktopIntegration.Dtos
{
    public class FootnoteDto
    {
        public int Rpid { get; set; }
        public string Footnote { get; set; }
    }
}
