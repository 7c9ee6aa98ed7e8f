using Solrotec.LossReserving.UI.ViewModel.Export;
using System;
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
    /// <summary>
    /// Export selection to Excel settings.
    /// </summary>
    public class ExportToExcelOptionsSelection
    {
        /// <summary>
        /// Export formatting options to Excel.
        /// </summary>
        public ExportToExcelFormattingOption FormattingOption { get; set; }

		/// <summary>
		/// Identifiers of the segments to export.
		/// </summary>
		public IEnumerable<Guid> Segments { get; set; }

		public ExportToExcelOptionsSelection()
        {
			// Starts empty rather than null so callers can enumerate without a null check.
			Segments = new Guid[] { };
        }
    }
}
