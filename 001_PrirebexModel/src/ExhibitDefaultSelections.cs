using Prirebex.Model.Interface;

namespace Prirebex.Model
{
    /// <summary>
    /// The automatic selection rule of one exhibit: where the selected and interpolated factors
    /// come from, the default factor with its floor and ceiling, and which manual overrides to
    /// clear.
    /// </summary>
    public class ExhibitDefaultSelections
    {
        public ExhibitReference Selected { get; set; }

        public ExhibitReference Interpolated { get; set; }

        public double Value { get; set; }

        public double Floor { get; set; }

        public double Ceiling { get; set; }

        public FactorType ClearManual { get; set; }
    }
}
