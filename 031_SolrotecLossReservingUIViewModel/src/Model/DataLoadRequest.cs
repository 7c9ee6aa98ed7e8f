using System;
using System.Collections.Generic;
using Solrotec.Data.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
    /// <summary>
    /// Represents all the properties needed to request a load from stat
    /// </summary>
    internal class DataLoadRequest
    {
        /// <summary>
        /// Gets or sets the mapping.
        /// </summary>
        /// <value>The mapping.</value>
        public IDictionary<string, Belnevan.Client.Common.CatalogItem> Mapping { get; set; }

        /// <summary>
        /// Gets or sets the project configuration.
        /// </summary>
        /// <value>The project configuration.</value>
        public ProjectConfig ProjectConfiguration { get; set; }

        /// <summary>
        /// Gets or sets as of.
        /// </summary>
        /// <value>As of.</value>
        public DateTime? AsOf { get; set; }

        /// <summary>
        /// Gets or sets the segment requests.
        /// </summary>
        /// <value>The segments.</value>
        public SegmentRequest[] Segments { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="DataLoadRequest" /> has limit.
        /// </summary>
        /// <value><c>true</c> if has limit; otherwise, <c>false</c>.</value>
        public bool HasLimit { get; set; }
        /// <summary>
        /// Gets or sets the limit.
        /// </summary>
        /// <value>The limit.</value>
        public int Limit { get; set; }

        /// <summary>
        /// Gets or sets the dimensions.
        /// </summary>
        /// <value>The dimensions.</value>
        public IList<string> Dimensions { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [treat missing data as zero].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [treat missing data as zero]; otherwise, <c>false</c>.
        /// </value>
        public bool TreatMissingDataAsZero { get; set; }
    }

    /// <summary>
    /// One segment to load, named by its query reference together with the splits chosen for it.
    /// </summary>
    internal class SegmentRequest
    {
        /// <summary>
        /// Gets or sets the query ref.
        /// </summary>
        /// <value>The query ref.</value>
        public string QueryRef { get; set; }

        /// <summary>
        /// Gets or sets the splits.
        /// </summary>
        /// <value>The splits.</value>
        public StringRecordSet SelectedSplits { get; set; }
    }
}
