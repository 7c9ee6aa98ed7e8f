/*
 * Writes and reads the last Export to Excel choices as one JSON object holding a formatting option
 * name and a segment UID list. Serialize writes a null segment list as an empty array, and
 * Deserialize reads a missing Segments key as an empty list.
 */
using System;
using System.Collections.Generic;
using Solrotec.LossReserving.UI.ViewModel.Export;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Newtonsoft.Json.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Serialization
{
    /// <summary>
    /// The last Export to Excel choices as JSON in the project file:
    /// { "FormattingOption": name, "Segments": [ segment UIDs ] }.
    /// </summary>
    public static class ExportToExcelOptionsSelectionSerializer
    {
        public static JToken Serialize(ExportToExcelFormattingOption formattingOption, IEnumerable<Guid> segments)
        {
            return new JObject
            {
                ["FormattingOption"] = formattingOption.ToString(),
                ["Segments"] = JArray.FromObject(segments ?? new Guid[] { })
            };
        }

        public static ExportToExcelOptionsSelection Deserialize(JToken data)
        {
            // The option is read back by the member name ToString wrote, and the match is
            // case-sensitive. A missing FormattingOption key, or a name that matches no member,
            // makes Enum.Parse throw.
            return new ExportToExcelOptionsSelection
            {
                FormattingOption = (ExportToExcelFormattingOption)Enum.Parse(typeof(ExportToExcelFormattingOption), (string)data["FormattingOption"]),
                Segments = data["Segments"]?.ToObject<List<Guid>>() ?? new List<Guid>()
            };
        }
    }
}
