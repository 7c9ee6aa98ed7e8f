namespace Prirebex.ViewModel
{
    /// <summary>
    /// Values of a development axis's Adjustment (IRelativeAxis.Adjustment): the months by which
    /// its last period falls short of a full one.
    /// </summary>
    public static class DateAdjustmentModeConstants
    {
        /// <summary>Every period is a full one.</summary>
        public const int FullPeriods = 0;
    }
}
