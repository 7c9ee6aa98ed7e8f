/*
 * Contract for a statistical data source: loading CSV files into named data sets and describing or
 * listing sources, data sets, dates and profiles. It also fetches segmented measure data, totals
 * tables, classes, splits, limits and cell claims. Import, Reset, Id and Portal are the only
 * members that do not return tasks. Data comes from three FetchDataAsync overloads: by dataset
 * name with a partition set, by a single DataRequest with cancellation, and by a raw query object
 * with splits and a limit string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using System.Threading;

namespace Solrotec.Data.Interfaces
{
	public interface IStatDataSource
	{
		/// <summary>
		/// CreateAsync and ImportAsync take the same parameters; progress is reported as text
		/// through progMon.
		/// </summary>
		Task<bool> CreateAsync(string csvFile, string datasetName, RecordDefinition recordDefinition, DateTime evalDate, IProgress<string> progMon);

		Task<bool> ImportAsync(string csvFile, string datasetName, RecordDefinition recordDefinition, DateTime evalDate, IProgress<string> progMon);

		bool Import(string csvFile, string datasetName, RecordDefinition recordDefinition, System.DateTime evalDate);

		Task<IList<SegmentListDataObject>> FetchDataAsync(string datasetName, System.DateTime? asOf, ProjectConfig projectStructure, PartitionSet partitions, IEnumerable<string> measures);

		/// <summary>
		/// Only this overload and FetchPermutationsAsync accept a CancellationToken.
		/// </summary>
		Task<SegmentListDataObject> FetchDataAsync(DataRequest req, CancellationToken cancellationToken);

		Task<RecordDefinition> FetchDataDescriptorAsync(string datasetName);

		Task<DataTable> GetBaseTableForTotals(string datasetName);

		Task<DataTable> GetTotalsTable(string datasetName, IEnumerable<FieldCondition> filters, IEnumerable<ClassField> groupings);

		string Id { get; }

		Uri Portal { get; }

		void Reset();

		Task<IEnumerable<DataSourceRef>> FetchDataSourcesAsync();

		Task<IEnumerable<DateTime>> FetchDatesAsync(string dataset);

		Task<IEnumerable<DataSetInfo>> FetchDataSets(string dataSourceId);

		Task<ProfileSet> FetchDataProfiles(string datasetName);

		Task<IEnumerable<ISegmentRef>> FetchSegmentsAsync(string datasetName, System.DateTime? asOf = null);

		Task<FilteredClasses> FetchClasses(string id, FieldCondition[] filter, string[] splitFields); 

		Task<IList<string[]>> FetchSplits(string dataSourceId, FieldCondition[] filterConfig, string[] splitFields);

		Task<IList<SegmentListDataObject>> FetchDataAsync(DateTime? asOf, ProjectConfig projectStructure, object query, StringRecordSet splits, IEnumerable<string> measures, string limit);

		Task<IEnumerable<LimitsDto>> FetchLimits(string dbid);

		Task<IList<string>> FetchInputCellClaimsDataAsync(CellClaimsDataRequest req);

		Task<bool> HasLimit(string databaseId);

		Task<bool> LockDataFromDTO();

		Task<StringRecordSet> FetchPermutationsAsync(DataRequest req, CancellationToken cancellationToken);
	}
}
