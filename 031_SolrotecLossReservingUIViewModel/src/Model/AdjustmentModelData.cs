using System;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
    /// <summary>
    /// Data returned from <see cref="AdjustmentModel"/>.
    /// </summary>
    public class AdjustmentModelData
    {
        /// <summary>
        /// External adjustment factors.
        /// </summary>
        public double[] Factors { get; set; }

        /// <summary>
        /// Gets or sets the index to the latest diagonal that will use the factors.
        /// </summary>
        /// <value>The cutoff index.</value>
        /// <remarks>
        /// Applies factors AFTER the cutoff.
        /// </remarks>
        public Int32 CutoffIndex { get; set; }

        /// <summary>
        /// Gets or sets the index to the factor that will be applied to the latest diagonal.
        /// </summary>
        public Int32 DiagonalIndex { get; set; }
    }
}
