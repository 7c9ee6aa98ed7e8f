using Prirebex.Model.Interface;
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// Stores the configuration for a single item in a segment math operation list
    /// </summary>
    public class SegmentMathItemConfigurationViewModel : BindableBase
    {
        private SegmentMathOperation _operation;

        /// <summary>
        /// New items start with Nothing, so they add no term to the formula until an operation is
        /// chosen.
        /// </summary>
        public SegmentMathItemConfigurationViewModel(ISegmentDescriptor segmentReference)
        {
            this.SegmentReference = segmentReference;
            this._operation = SegmentMathOperation.Nothing; // default to nothing
        }
        /// <summary>
        /// Gets or sets the operation this reference will use when 
        /// calculating.
        /// </summary>
        public SegmentMathOperation Operation
        {
            get
            {
                return this._operation;
            }
            set
            {
                // SetProperty only raises a change notification when the value actually differs.
                this.SetProperty(ref this._operation, value);
            }
        }

        public ISegmentDescriptor SegmentReference { get; private set; }

        /// <summary>
        /// Gets the formula for this operations configuration. (Ex.  '+ "Segment 1"')
        /// </summary>
        /// <returns></returns>
        public string GetFormula()
        {
            // Nothing gives an empty string, so the item adds no term to the combined formula.
            if (this.Operation == SegmentMathOperation.Nothing)
            {
                return string.Empty;
            }

            string operation = string.Empty;
            if (this.Operation == SegmentMathOperation.Add)
            {
                operation = "+";
            }
            else
            {
                // Any value other than Add or Nothing is shown as subtraction.
                operation = "-";
            }

            // The segment name goes inside double quotes. For example, Add with a segment named
            // Segment 1 gives + "Segment 1".
            return string.Format("{0} \"{1}\"", operation, this.SegmentReference.Name);
        }
    }
}
