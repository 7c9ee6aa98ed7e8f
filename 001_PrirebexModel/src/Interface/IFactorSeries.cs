
namespace Prirebex.Model.Interface
{
    public interface IFactorSeriesHolder
    {
        IFactorSeries Selected { get; }

        IFactorSeries Interpolated { get; }
    }

    public interface IFactorSeries
    {
        /// <summary>
        /// The computed default factor; GetOverride and GetValue give the manual entry and the
        /// effective value.
        /// </summary>
        DoubleValue GetDefault(int column);

        double GetOverride(int column);

        double GetValue(int column);

        void SetValue(int column, double value);

        CellState GetCellState(int column);

        /// <summary>
        /// Links the column's value to another exhibit cell; ValidateReference checks such a link.
        /// </summary>
        void SetReference(int column, ExhibitReference reference);

        ExhibitReference GetReference(int column);

        ExhibitReference ValidateReference(ExhibitReference reference);

        void ClearReference(int column);

        void ClearReferences();

        /// <summary>
        /// clearFactors also clears the values, not just the overrides.
        /// </summary>
        void ResetOverrides(bool clearFactors);

        int GetCount();

        double DefaultFactor { get; set; }

        /// <summary>
        /// Gets or sets a scalar that derfines a floor value used when calculate defaults for this model
        /// </summary>
        double Floor { get; set; }

        /// <summary>
        /// Gets or sets a scalar that derfines a ceiling value used when calculate defaults for this model
        /// </summary>
        double Ceiling { get; set; }
    }
}
