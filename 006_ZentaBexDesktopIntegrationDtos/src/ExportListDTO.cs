/*
 * Carries a saved export list with its data and last-change stamp.
 */
using System;

namespace ZentaBex.DesktopIntegration.Dtos
{
    public class ExportListDTO
    {
        public int ExportListId { get; set; }
        public string ListType { get; set; }
        public string ListName { get; set; }
        public string ListData { get; set; }
        public string LastModifiedBy { get; set; }
        public DateTime LastModifiedDate { get; set; }
        /// <summary>
        /// Computed on each read: the stored time is shifted to the local zone (Utc or Unspecified
        /// kinds treated as UTC) and formatted with the culture's short date and time pattern.
        /// </summary>
        public string LastModifiedDateLocalTime => LastModifiedDate.ToLocalTime().ToString("g");
    }
}
