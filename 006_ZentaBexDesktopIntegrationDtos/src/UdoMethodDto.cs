/*
 * Method definition: the base fields plus a type, an ultimate setting and a column layout.
 */
using System.Collections.Generic;

namespace ZentaBex.DesktopIntegration.Dtos
{
    public class UdoMethodDto : UdoBaseDto
    {
        public string Type { get; set; }
        public string Ultimate { get; set; }
        public List<UdoColumnDto> Columns { get; set; }
    }
}
