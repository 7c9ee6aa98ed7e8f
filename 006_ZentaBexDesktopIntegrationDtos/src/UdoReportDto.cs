/*
 * Report definition: the base fields plus a basis and a column layout.
 */
using System.Collections.Generic;

namespace ZentaBex.DesktopIntegration.Dtos
{
    public class UdoReportDto : UdoBaseDto
    {
        public string Basis { get; set; }
        public List<UdoColumnDto> Columns { get; set; }
    }
}
