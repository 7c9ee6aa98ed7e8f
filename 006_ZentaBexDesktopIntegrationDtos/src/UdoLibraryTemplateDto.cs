/*
 * Groups user-defined object definitions into one template, with a separate list each for inputs,
 * exhibits, methods and reports.
 */
using System.Collections.Generic;

namespace ZentaBex.DesktopIntegration.Dtos
{
    public class UdoLibraryTemplateDto
    {
        public List<UdoInputDto> Inputs { get; set; }
        public List<UdoExhibitDto> Exhibits { get; set; }
        public List<UdoMethodDto> Methods { get; set; }
        public List<UdoReportDto> Reports { get; set; }
    }
}
