/*
 * Tests create a data source on a local StatDataServer stub through the remote client, then read
 * back what the server stores. CreateSource writes a two-row CSV to a temporary file, creates the
 * "Claims" source from it with the ProgramBuilt definition, and returns the client with the one
 * source the server then lists. Splits reads that source's single segment, checks that State is
 * its only split field, and returns one value per split record. Dispose stops the server and
 * deletes both temporary files.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Solrotec.Data.Interfaces;
using Xunit;

namespace Solrotec.Data.Net.Tests
{
	/// <summary>
	/// A data source as 031's Import Data From File makes it (class fields named by their column
	/// only) on stubs/StatDataServer, and rows uploaded into it later.
	/// </summary>
	public class StatDataServerImportTests : IDisposable
	{
		/// <summary>
		/// The token passed here is the same "tok" the client is built with in CreateSource.
		/// </summary>
		private readonly StatDataServer.StatDataServer _server = new StatDataServer.StatDataServer("tok");
		private readonly string _csvFile = Path.GetTempFileName();
		// The client leaves an uploaded file open: the second upload takes another.
		private readonly string _upload = Path.GetTempFileName();

		public void Dispose()
		{
			_server.Dispose();
			File.Delete(_csvFile);
			File.Delete(_upload);
		}

		/// <summary>
		/// Shared by creation and upload: accident dates are bucketed by year, evaluation dates by
		/// month, State is the only class field and Paid the only data field.
		/// </summary>
		private static readonly RecordDefinition ProgramBuilt = new RecordDefinition
		{
			DateFields = new[] { new PeriodField { Name = "AccDate", PeriodType = DatePeriodUnit.Year, Format = "m/y", Delimiter = "/" } },
			DevelopmentDate = new PeriodField { Name = "EvalDate", PeriodType = DatePeriodUnit.Month, Format = "m/y", Delimiter = "/" },
			ClassFields = new[] { new ClassField { Name = "State" } },
			DataFields = new[] { new DataField { Name = "Paid", Incremental = true } }
		};

		private async Task<(IStatDataSource, DataSourceRef)> CreateSource()
		{
			File.WriteAllText(_csvFile, "AccDate,EvalDate,State,Paid\n2010-03-01,2010-06-01,NY,100\n2010-07-01,2010-12-01,CA,30\n");
			var source = new RemoteStatDataSourceManager(new ServerConnectionManager(), "tok", "KEY").Get(_server.BaseUri.ToString());
			Assert.True(await source.CreateAsync(_csvFile, "Claims", ProgramBuilt, new DateTime(2012, 12, 31), null));
			// Single() fails the test unless exactly one source is listed; xUnit builds a new
			// instance, and so a new server, for each test.
			return (source, (await source.FetchDataSourcesAsync()).Single());
		}

		private static async Task<string[]> Splits(IStatDataSource source, DataSourceRef listed)
		{
			ISegmentRef segment = (await source.FetchSegmentsAsync(listed.Ref)).Single();
			var splits = await segment.Splits;
			Assert.Equal(new[] { "State" }, splits.FieldNames);
			// With one split field each record holds one value, which Single() takes.
			return splits.Records.Select(r => r.Single()).ToArray();
		}

		[Fact]
		public async Task Splits_of_a_source_the_program_created_are_its_class_column_values()
		{
			var (source, listed) = await CreateSource();

			Assert.Equal(new[] { "NY", "CA" }, await Splits(source, listed));
		}

		[Fact]
		public async Task UploadCsv_appends_its_rows_to_the_source()
		{
			var (source, listed) = await CreateSource();
			// Columns in another order: they are taken by name.
			File.WriteAllText(_upload, "State,Paid,AccDate,EvalDate\nTX,7,2011-02-01,2011-05-01\nNY,5,2011-01-01,2011-03-01\n");

			Assert.True(await source.ImportAsync(_upload, listed.Ref, ProgramBuilt, new DateTime(2012, 12, 31), null));

			// NY is in both files but is listed once, and the new value TX follows the values
			// already there.
			Assert.Equal(new[] { "NY", "CA", "TX" }, await Splits(source, listed));
			var dataSet = (await source.FetchDataSets(listed.Ref)).Single();
			// The start, 2010-03-01, is the first file's earliest AccDate, and the end,
			// 2011-05-01, is the upload's latest EvalDate, so the data set spans both files.
			Assert.Equal((new DateTime(2010, 3, 1), new DateTime(2011, 5, 1)), (dataSet.Base.Start.Value, dataSet.Dev.End.Value));
		}
	}
}
