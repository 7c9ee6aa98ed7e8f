/*
 * Record loading contracts: an IRecordSource opens a data reader, describes its records and
 * reports percent complete. An IRecordAccumulator exposes StartProcessing, AddRecord and
 * EndProcessing, and raises events for failed records and processed counts.
 */
using System;
using System.Collections.Generic;
using System.Data;


namespace Solrotec.Data.Interfaces
{
	public interface IRecordSource : IDisposable
	{
		IDataReader Open();

		RecordDefinition GetRecordDefinition();

		int PercentComplete { get; }
	}

	public delegate void NotifyErrorRecord(IDataRecord dr, Exception ex);
	
	public interface IRecordAccumulator
	{
		IEnumerable<object> LoadExceptions { get; set; }

		event NotifyErrorRecord NotifyErrorRecord;
		event EventHandler<long> NotifyRecordsProcessed;

		void AddRecord(IDataRecord dataRecord);

		void EndProcessing();

		void StartProcessing(RecordDefinition recordDefinition);
	}
}
