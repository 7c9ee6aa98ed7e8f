/*
 * Holds a named measure mapper whose whole mapping is one string, with a nullable id and
 * last-modified stamp.
 */
using System;

namespace ZentaBex.DesktopIntegration.Dtos
{
    public class MeasureMapperDTO
    {
        public int? MapperId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Mapping { get; set; }
        public string LastModifyBy { get; set; }
        public DateTime LastModifyDate { get; set; }
    }
}
