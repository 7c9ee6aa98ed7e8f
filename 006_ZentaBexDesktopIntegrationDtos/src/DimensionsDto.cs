/*
 * Lists names in a system group and a user-defined group; both lists start empty, though the
 * setters can replace them.
 */
using System.Collections.Generic;

namespace ZentaBex.DesktopIntegration.Dtos
{
    public class DimensionsDto
    {
        public DimensionsDto()
        {
            System = new List<string>();
            UserDefined = new List<string>();
        }

        public List<string> System { get; set; }
        public List<string> UserDefined { get; set; }
    }
}
