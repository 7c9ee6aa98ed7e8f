/*
 * The role a data column plays: exposure or development date, class field, data field, or None.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Utility
{
    #region enumerations

    public enum ColumnTypeEnum
    {
        None = 0,
        ExposureDate = 1,
        DevelopmentDate = 2,
        ClassField = 3,
        DataField = 4
    }

    #endregion
}
