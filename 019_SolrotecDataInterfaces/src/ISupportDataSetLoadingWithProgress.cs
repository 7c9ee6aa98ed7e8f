/*
 * Single import entry point taking a createNew flag and reporting progress through an untyped
 * callback.
 */
using System;
using System.Threading.Tasks;

namespace Solrotec.Data.Interfaces
{
	public interface ISupportDataSetLoadingWithProgress
	{
		Task<bool> Import(bool createNew, string csvFile, string datasetName, RecordDefinition recordDefinition, DateTime evalDate, Action<object> setProgress);
	}
}
