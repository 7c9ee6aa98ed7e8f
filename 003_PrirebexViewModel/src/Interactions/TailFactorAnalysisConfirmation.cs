using Prirebex.Model.Interface;
using Prism.Interactivity.InteractionRequest;
using System.Collections.Generic;
using System.Linq;

namespace Prirebex.ViewModel.Interactions
{
    /// <summary>
    /// Model for interaction with setting a tail factor from a paid/incurred link analysis.
    /// </summary>
    /// <seealso cref="Prism.Interactivity.InteractionRequest.Confirmation" />
    public class TailFactorAnalysisConfirmation : Confirmation
    {
        /// <summary>
        /// Internal setters mean only this assembly fills in the ages and Values; the dialog reads
        /// them.
        /// </summary>
        public int AgeIncrement { get; internal set; }

        /// <summary>
        /// Gets or sets the analysis.
        /// </summary>
        /// <value>The analysis.</value>
        public IList<TFACurveData> Analysis { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [automatic refresh].
        /// </summary>
        /// <value><c>true</c> if [automatic refresh]; otherwise, <c>false</c>.</value>
        public bool AutoRefresh { get; set; }

        /// <summary>
        /// Gets the initial age.
        /// </summary>
        /// <value>The initial age.</value>
        public int InitialAge { get; internal set; }

        /// <summary>
        /// Gets or sets the source label.
        /// </summary>
        /// <value>The source label.</value>
        public string SourceLabel { get; set; }

        /// <summary>
        /// Gets or sets the source reference.
        /// </summary>
        /// <value>The source reference.</value>
        public ExhibitReference SourceRef { get; set; }

        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <value>The values.</value>
        public double[] Values { get; internal set; }
    }
}
