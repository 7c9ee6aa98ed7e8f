/*
 * Holds a Guid with a list of double factor values.
 */
using System;
using System.Collections.Generic;
namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models
{
    public class ExternalFactors
    {
        /// <summary>
        /// The list starts empty, so a new instance never has a null list until someone sets one.
        /// </summary>
        public ExternalFactors()
        {
            this.ExternalFactorsValues = new List<double>();
        }

        public Guid Id { get; set; }
        public List<double> ExternalFactorsValues { get; set; }
    }
}
