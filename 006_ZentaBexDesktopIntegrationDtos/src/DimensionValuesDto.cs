/*
 * Maps string keys to string values in two separate groups, system and user-defined.
 */
using System.Collections.Generic;

namespace ZentaBex.DesktopIntegration.Dtos
{
    public class DimensionValuesDto
    {
        /// <summary>
        /// Both dictionaries start empty, so neither is null on a new instance unless a setter
        /// replaces it.
        /// </summary>
        public DimensionValuesDto()
        {
            System = new Dictionary<string, string>();
            UserDefined = new Dictionary<string, string>();
        }

        public Dictionary<string, string> System { get; set; }
        public Dictionary<string, string> UserDefined { get; set; }
    }
}
