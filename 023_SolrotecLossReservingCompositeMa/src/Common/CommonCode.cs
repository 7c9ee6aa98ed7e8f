/*
 * Estimates a display width in pixels from the longest component token name, at a fixed 6.05
 * pixels per character, never using fewer than 20 characters.
 */
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

namespace Solrotec.LossReserving.CompositeManager.Common {

  public static class CommonCode {

    public const int MIMIMUM = 20;
    public const double MULTIPLIER = 6.05; //size of a char in Pixels

    public enum NameTypes {
      FormulaListItem,
      RPListItemVM,
      CvmComponent
    };

    public static double ReturnMaxNamePixils(ListView lvw, NameTypes enu) {

      if (enu == NameTypes.RPListItemVM) {
        return 0;
      }
      if (enu == NameTypes.CvmComponent)
        return 0;
      return 0;
    }

    /// <summary>
    /// Only the CvmComponent kind measures names. Any other kind keeps a length of 0, which is
    /// raised to the 20-character floor and gives 121 pixels.
    /// </summary>
    internal static double ReturnPixels(ObservableCollection<CompositeElement> observableCollection, NameTypes enu) {
      var maxNameLength = 0;
      if (enu == NameTypes.CvmComponent) {
        try {
          // A missing Token or Name counts as length 0. Max throws on an empty collection, and the
          // catch then leaves the length at 0.
          maxNameLength = observableCollection.Select(ce => ce.Token?.Name?.Length ?? 0).Max();
        } catch {                  }
      }
      // Worked example: a longest name of 12 characters is raised to 20 and gives 121 pixels,
      // while a name of 30 characters gives 181.5.
      if (maxNameLength < MIMIMUM) maxNameLength = MIMIMUM;
      return MULTIPLIER * Convert.ToDouble(maxNameLength);
    }
  }
}
