/*
 * Turns multi-line names into one-line labels and reformats names that parse as dates using the
 * display settings' date format.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Classes
{
  internal static class LabelsNames
  {
    public static string Simplify(string name)
    {
      if (string.IsNullOrWhiteSpace(name))
        return string.Empty;

      var lines = name.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim());
      var builder = new StringBuilder();
      foreach (var line in lines)
      {
        // Lines with no letter other than a lowercase 'x' are dropped, so a line such as "12 x 12"
        // is skipped.
        if (!line.Any(c => char.IsLetter(c) && c != 'x'))
          continue;

        // A separating space is added unless the text so far ends with " -": "Paid -" then
        // "Losses" builds " Paid -Losses", trimmed to "Paid -Losses".
        if (builder.Length < 2 || builder[builder.Length - 1] != '-' || builder[builder.Length - 2] != ' ')
          builder.Append(' ');
        builder.Append(line);
      }
      return builder.ToString().Trim();
    }

    public static string GetYearByDateString(IDisplaySettings displaySettings, string name)
    {
      DateTime date;
      if (DateTime.TryParse(name, out date))
      {
        // Without display settings the "d" short-date pattern of the current culture is used.
        var format = displaySettings == null ? "d" : displaySettings.DateFormat;
        return date.ToString(format, CultureInfo.CurrentCulture);
      }
      return name;
    }
  }
}
