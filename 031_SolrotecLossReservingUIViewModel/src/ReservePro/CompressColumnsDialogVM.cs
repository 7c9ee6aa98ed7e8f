/*
 * Builds the dialog state for compressing development-period columns. The constructor takes the
 * project's current period length, converts it to a number and offers only strictly longer
 * standard lengths as choices. The first choice is preselected, and the copy-to-manual option
 * starts on. GetNewDevelopmentPeriodAsInt converts the chosen label back to a number for the
 * caller.
 */
using Solrotec.LossReserving.UI.Infrastructure;
using Solrotec.LossReserving.UI.ViewModel.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
  public class CompressColumnsDialogVM : DialogViewModel
  {

    #region [ Ctors ]

    public CompressColumnsDialogVM(ProjectSettings projectSettings)
    {
      this.CurrentDevelopmentPeriod = projectSettings.LenDevPeriods;

      // The period is a string, so it is converted to a number before it is compared with the
      // available lengths.
      var currentDevelopmentPeriod = DevelopmentPeriodHelper.GetDevelopmentPeriodLengthAsEnum(CurrentDevelopmentPeriod);
      var comboBoxItems = this.GetNewDevelopmentPeriodsForCompression(currentDevelopmentPeriod);
      this.CompressingDevelopmentPeriods = new ObservableCollection<string>();
      this.CompressingDevelopmentPeriods.AddRange(comboBoxItems);

      // This needs at least one longer length. If the current period is already the longest, the
      // list is empty and indexing throws.
      this.NewDevelopmentPeriod = this.CompressingDevelopmentPeriods[0];
      // This overrides the registered default of false.
      this.CopySdfToManualSelected = true; // default value
    }

    #endregion

    #region [ Properties ]

    public string CurrentDevelopmentPeriod { get; private set; }

    public string NewDevelopmentPeriod { get; set; }

    public int GetNewDevelopmentPeriodAsInt()
    {
      return DevelopmentPeriodHelper.GetDevelopmentPeriodLengthAsEnum(this.NewDevelopmentPeriod);
    }

    public ObservableCollection<string> CompressingDevelopmentPeriods { get; set; }

    #endregion

    #region [ Protected Methods ]

    /// <summary>
    /// The result keeps the helper's order. For example, if the helper returned 1, 3, 6 and 12 and
    /// the current length is 3, only the labels for 6 and 12 are returned. An equal length is
    /// excluded.
    /// </summary>
    protected List<string> GetNewDevelopmentPeriodsForCompression(int currentDevelopmentPeriod)
    {
      var ret = new List<string>();

      var availableDevelopmentPeriods = DevelopmentPeriodHelper.GetDevelopmentPeriodLengths();
      for (int i = 0; i < availableDevelopmentPeriods.Length; i++)
      {
        if (currentDevelopmentPeriod < availableDevelopmentPeriods[i])
        {
          var stringValue = DevelopmentPeriodHelper.GetFixedDevelopmentPeriodLengthAsString(availableDevelopmentPeriods[i]);
          ret.Add(stringValue);
        }
      }

      return ret;
    }

    #endregion

    #region [ Table Data ]

    public static readonly DependencyProperty CopySdfToManualSelectedProperty = DependencyProperty.Register("CopySdfToManualSelectedProperty", typeof(bool), typeof(CompressColumnsDialogVM), new PropertyMetadata(false));
    public bool CopySdfToManualSelected
    {
      get { return (bool)GetValue(CopySdfToManualSelectedProperty); }
      set { SetValue(CopySdfToManualSelectedProperty, value); }
    }

    #endregion
  }
}
