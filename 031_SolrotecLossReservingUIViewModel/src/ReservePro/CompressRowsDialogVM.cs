/*
 * Builds the dialog state for compressing exposure-period rows, in the same way as the column
 * dialog. The current exposure length from the project settings is converted to a number with the
 * development-period helper. Only strictly longer standard lengths are listed, and the first is
 * preselected. Copying selected ultimates to manual starts on. GetNewExposurePeriodAsInt converts
 * the chosen label back to a number.
 */
using Solrotec.LossReserving.UI.Infrastructure;
using Solrotec.LossReserving.UI.ViewModel.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
  public class CompressRowsDialogVM : DialogViewModel
  {
    #region [ Ctors ]

    private ProjectSettings _projectSettings;
    public CompressRowsDialogVM(ProjectSettings projectSettings)
    {
      this._projectSettings = projectSettings;

      this.CurrentExposurePeriod = projectSettings.LenExpoPeriods;

      // Exposure lengths use the same helper and scale as development lengths, so both dialogs
      // offer the same set of lengths.
      var currentExposurePeriod = DevelopmentPeriodHelper.GetDevelopmentPeriodLengthAsEnum(CurrentExposurePeriod);
      var comboBoxItems = this.GetNewExposurePeriodsForCompression(currentExposurePeriod);
      this.CompressingExposurePeriods = new ObservableCollection<string>();
      this.CompressingExposurePeriods.AddRange(comboBoxItems);

      // This throws when no longer length exists, for example when the project already uses the
      // longest length.
      this.NewExposurePeriod = this.CompressingExposurePeriods[0];
      // This overrides the registered default of false, so the option starts checked.
      this.CopySelectedUltimatesToManualSelected = true; // default value
    }

    #endregion

    #region [ Properties ]

    public string CurrentExposurePeriod { get; private set; }

    public string NewExposurePeriod { get; set; }

    public int GetNewExposurePeriodAsInt()
    {
      return DevelopmentPeriodHelper.GetDevelopmentPeriodLengthAsEnum(this.NewExposurePeriod);
    }

    public ObservableCollection<string> CompressingExposurePeriods { get; set; }

    #endregion

    #region [ Protected Methods ]

    /// <summary>
    /// This is a strict comparison, so the current length is never offered. For example, with
    /// lengths 1, 3, 6 and 12 and a current length of 6, only 12 remains.
    /// </summary>
    protected List<string> GetNewExposurePeriodsForCompression(int currentExposurePeriod)
    {
      var ret = new List<string>();

      var availableExposurePeriods = DevelopmentPeriodHelper.GetDevelopmentPeriodLengths();
      for (int i = 0; i < availableExposurePeriods.Length; i++)
      {
        if (currentExposurePeriod < availableExposurePeriods[i])
        {
          var stringValue = DevelopmentPeriodHelper.GetFixedDevelopmentPeriodLengthAsString(availableExposurePeriods[i]);
          ret.Add(stringValue);
        }
      }

      return ret;
    }

    #endregion

    #region [ Table Data ]

    public static readonly DependencyProperty CopySelectedUltimatesToManualSelectedProperty = DependencyProperty.Register("CopySelectedUltimatesToManualSelectedProperty", typeof(bool), typeof(CompressRowsDialogVM), new PropertyMetadata(false));
    public bool CopySelectedUltimatesToManualSelected
    {
      get { return (bool)GetValue(CopySelectedUltimatesToManualSelectedProperty); }
      set { SetValue(CopySelectedUltimatesToManualSelectedProperty, value); }
    }

    #endregion
  }
}
