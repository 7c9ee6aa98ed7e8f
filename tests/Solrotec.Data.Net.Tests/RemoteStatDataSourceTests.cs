/*
 * These tests check the remote statistical data source against a server running in the test
 * process. CreateSource uploads the CSV under a record definition and returns the only listed
 * source. Request asks for one measure over three annual periods from 2010 with annual
 * development, split by State = NY. The NY rows come back as a segment and the rest as the
 * remainder. A separate test checks, through a loopback server, the date text sent when creating
 * and importing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Solrotec.Data.Interfaces;
using Xunit;

namespace Solrotec.Data.Net.Tests
{
	public class RemoteStatDataSourceTests : IDisposable
	{
		/// <summary>
		/// Only NY rows within 2010 to 2012 fill the segment, giving the three-row triangle
		/// asserted below.
		/// </summary>
		private const string Csv =
			"AccDate,EvalDate,State,Paid\n" +
			"2010-03-01,2010-06-01,NY,100\n" +     // base 2010, age 6 months: first column
			"2010-05-01,2011-02-01,NY,50\n" +      // age 14: second column
			"2010-07-01,2010-12-01,CA,30\n" +      // not in the NY split: remainder
			"2011-04-01,2011-09-01,NY,20\n" +
			"2012-02-01,2012-11-01,NY,5\n" +
			"2011-01-01,2013-01-01,NY,999\n";      // after the evaluation date

		/// <summary>
		/// Token "tok", the same token the manager passes.
		/// </summary>
		private readonly StatDataServer.StatDataServer _server = new StatDataServer.StatDataServer("tok");
		private readonly string _csvFile = Path.GetTempFileName();

		public void Dispose()
		{
			_server.Dispose();
			File.Delete(_csvFile);
		}

		private async Task<(IStatDataSource, DataSourceRef)> CreateSource()
		{
			File.WriteAllText(_csvFile, Csv);
			var source = new RemoteStatDataSourceManager(new ServerConnectionManager(), "tok", "KEY").Get(_server.BaseUri.ToString());
			var definition = new RecordDefinition
			{
				DateFields = new[] { new PeriodField { Name = "AccDate", PeriodType = DatePeriodUnit.Year } },
				DevelopmentDate = new PeriodField { Name = "EvalDate", PeriodType = DatePeriodUnit.Month },
				ClassFields = new[] { new ClassField { Name = "State", FieldName = new[] { "State" } } },
				DataFields = new[] { new DataField { Name = "Paid", Incremental = true } }
			};
			// Evaluation date 2012-12-31; the 999 row, evaluated in 2013, falls after it.
			Assert.True(await source.CreateAsync(_csvFile, "Claims", definition, new DateTime(2012, 12, 31), null));
			return (source, (await source.FetchDataSourcesAsync()).Single());
		}

		private static DataRequest Request(string queryRef, string measure) => new DataRequest
		{
			QueryRef = queryRef,
			Shape = new ProjectConfig
			{
				BaseDate = new DateTime(2010, 1, 1),
				EvalDate = new DateTime(2012, 12, 31),
				Base = new BaseAxisConfig { PeriodType = DatePeriodUnit.Year, Number = 3 },
				Development = new DevAxisConfig { PeriodType = DatePeriodUnit.Year, First = 12 }
			},
			Measures = new[] { measure },
			Splits = new StringRecordSet { FieldNames = new[] { "State" }, Records = new List<string[]> { new[] { "NY" } } }
		};

		private static double?[][] Cells(SegmentDataObject segment) =>
			segment.Measures.Single().Developments.Select(r => r.ToArray()).ToArray();

		[Fact]
		public async Task The_evaluation_date_is_sent_in_the_invariant_format_whatever_the_culture()
		{
			var culture = CultureInfo.CurrentCulture;
			// The date must still go out as 12/31/2012 although de-DE formats it day first.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			var upload = Path.GetTempFileName();
			try
			{
				using (var server = new Loopback())
				{
					File.WriteAllText(_csvFile, Csv);
					File.WriteAllText(upload, Csv);
					var source = new RemoteStatDataSourceManager(new ServerConnectionManager(), "tok", "KEY").Get(server.Url);

					// Answer returns the next request the loopback server receives, so it is
					// started before each call.
					var seen = server.Answer();
					Assert.True(await source.CreateAsync(_csvFile, "Claims", new RecordDefinition(), new DateTime(2012, 12, 31), null));
					Assert.Equal("12/31/2012", (await seen).QueryString["evalDate"]);
					seen = server.Answer();
					Assert.True(await source.ImportAsync(upload, server.Url + "api/SourceData/1", new RecordDefinition(), new DateTime(2012, 12, 31), null));
					Assert.Equal("12/31/2012", (await seen).QueryString["evalDate"]);
				}
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
				File.Delete(upload);
			}
		}

		[Fact]
		public async Task Statistics_are_fetched_through_a_query_job()
		{
			var (source, listed) = await CreateSource();
			Assert.Equal("Claims", listed.Name);

			var result = await source.FetchDataAsync(Request(listed.Queries, "Paid"), CancellationToken.None);

			Assert.Equal("Claims", result.Name);
			// NY rows per accident year: 2010 has 100 at the first age and 50 at the second, 2011
			// has 20 and 2012 has 5. Empty cells come back as 0.
			Assert.Equal(new[] { new double?[] { 100, 50, 0 }, new double?[] { 20, 0 }, new double?[] { 5 } }, Cells(result.Segments.Single()));
			// CA's 30 falls in 2010's first column of the remainder.
			Assert.Equal(new[] { new double?[] { 30, 0, 0 }, new double?[] { 0, 0 }, new double?[] { 0 } }, Cells(result.Remainder));
		}

		[Fact]
		public async Task Server_error_message_reaches_the_caller()
		{
			var (source, listed) = await CreateSource();

			// The CSV has no Incurred column, and the server's message is passed on unchanged.
			var error = await Assert.ThrowsAsync<Exception>(() => source.FetchDataAsync(Request(listed.Queries, "Incurred"), CancellationToken.None));
			Assert.Equal("Unknown measure Incurred", error.Message);
		}

		[Fact]
		public async Task Cancelled_query_is_deleted_on_the_server()
		{
			var (source, listed) = await CreateSource();

			// The token is already cancelled, yet the server log must show a DELETE for the query
			// job.
			await Assert.ThrowsAsync<TaskCanceledException>(() => source.FetchDataAsync(Request(listed.Queries, "Paid"), new CancellationToken(true)));
			Assert.Contains(_server.Requests, r => r.StartsWith("DELETE /api/Jobs/"));
		}
	}
}
