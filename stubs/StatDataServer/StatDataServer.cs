// Stand-in for the remote statistics data server that 020's RemoteStatDataSource and
// RemoteStatDataSourceManager call. It listens on 127.0.0.1, keeps its data sources in memory and
// serves only these routes:
//   GET    api/SourceData                         list of data sources (absolute URLs)
//   PUT    api/SourceData?name=&evalDate=         new data source from a multipart CSV + record definition
//   POST   api/SourceData/{id}/UploadCsv?evalDate= the rows of a multipart CSV appended to that source
//   GET    api/SourceData/{id}                    its record definition
//   GET    api/SourceData/{id}/DataSet            its data set: evaluation date, base and development date ranges
//   GET    api/SourceData/{id}/Segments           its one segment (the whole source), splits at .../Splits
//   GET    api/SourceData/{id}/Splits             the class-field values its rows hold
//   GET    api/SourceData/{id}/Limits             true: a query's limit caps each row's value
//   POST   api/SourceData/{id}/Data?...           start a triangle query; the reply body is a poll URL
//   GET    api/Jobs/{id}                          204 while running, then the SegmentListDataObject
//   DELETE api/Jobs/{id}                          drop a query
//   GET    [api/]factdatabases/{id}               the enterprise server's answer for the fact database
//                                                 that source {id} belongs to (the load's permission check)
// Errors come back as {"message":"..."}. A server built with a token refuses other bearer tokens.
// A server given an enterprise server (stubs/ZentaBexServer's URL) and the fact database its
// sources belong to passes every other request on to it, with the caller's Authorization and
// X-AE-USERKEY, so that one DataServer address serves both (the program asks both at that address).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Solrotec.Data.Interfaces;

namespace StatDataServer
{
	public sealed class StatDataServer : IDisposable
	{
		private readonly HttpListener _listener = new HttpListener();
		private readonly string _token;
		private readonly ConcurrentDictionary<string, DataSource> _sources = new ConcurrentDictionary<string, DataSource>();
		private readonly ConcurrentDictionary<string, Task<SegmentListDataObject>> _jobs = new ConcurrentDictionary<string, Task<SegmentListDataObject>>();
		private readonly Uri _enterprise;
		private readonly int _factDatabase;
		private int _lastId;

		public Uri BaseUri { get; }

		/// <summary>Requests seen, as "METHOD path", for callers that check what was asked.</summary>
		public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

		public StatDataServer(string token = null, int port = 0, string enterprise = null, int factDatabase = 0)
		{
			_token = token;
			_enterprise = enterprise == null ? null : new Uri(enterprise);
			_factDatabase = factDatabase;
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			BaseUri = new Uri("http://127.0.0.1:" + port + "/");
			_listener.Prefixes.Add(BaseUri.ToString());
			_listener.Start();
			Task.Run(Loop);
		}

		public static void Main(string[] args)
		{
			using (var server = new StatDataServer(args.Length > 1 && args[1] != "-" ? args[1] : null, args.Length > 0 ? int.Parse(args[0]) : 0,
				args.Length > 3 ? args[2] : null, args.Length > 3 ? int.Parse(args[3]) : 0))
			{
				Console.WriteLine("Statistics data server at " + server.BaseUri + " (Enter stops it)");
				Console.ReadLine();
			}
		}

		public void Dispose()
		{
			_listener.Close();
		}

		private async Task Loop()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = await _listener.GetContextAsync(); }
				catch (Exception) { return; }
				var _ = Task.Run(() => Handle(ctx));
			}
		}

		private async Task Handle(HttpListenerContext ctx)
		{
			var req = ctx.Request;
			var path = req.Url.AbsolutePath.Trim('/').Split('/');
			Requests.Enqueue(req.HttpMethod + " /" + string.Join("/", path));
			try
			{
				if (_token != null && req.Headers["Authorization"] != "Bearer " + _token)
					await Reply(ctx, 401, Error("Not signed in"));
				else if (path.Length == 2 && path[0] == "api" && path[1] == "SourceData" && req.HttpMethod == "GET")
					await Reply(ctx, 200, Json(_sources.Values.OrderBy(s => int.Parse(s.Id)).Select(Describe)));
				else if (path.Length == 2 && path[0] == "api" && path[1] == "SourceData" && req.HttpMethod == "PUT")
					await Reply(ctx, 200, Json(Describe(await Create(req))));
				else if (path.Length == 4 && path[0] == "api" && path[1] == "SourceData" && path[3] == "UploadCsv" && req.HttpMethod == "POST")
					await Reply(ctx, 200, Json(Describe(await Append(Source(path[2]), req))));
				else if (path.Length == 4 && path[0] == "api" && path[1] == "SourceData" && path[3] == "Data" && req.HttpMethod == "POST")
					await Reply(ctx, 200, StartQuery(Source(path[2]), req), "text/plain");
				else if (path.Length >= 3 && path.Length <= 4 && path[0] == "api" && path[1] == "SourceData" && req.HttpMethod == "GET")
					await Reply(ctx, 200, Json(Describe(Source(path[2]), path.Length == 3 ? "" : path[3])));
				else if (path.Length == 3 && path[0] == "api" && path[1] == "Jobs" && _jobs.TryGetValue(path[2], out var job))
				{
					if (req.HttpMethod == "DELETE")
						await Reply(ctx, 200, Json(_jobs.TryRemove(path[2], out job)));
					else if (!job.IsCompleted)
						await Reply(ctx, 204, null);
					else if (job.IsFaulted)
						await Reply(ctx, 400, Error(job.Exception.GetBaseException().Message));
					else
						await Reply(ctx, 200, Json(job.Result));
				}
				else if (path.Length >= 2 && path[path.Length - 2] == "factdatabases" && req.HttpMethod == "GET" && _enterprise != null)
				{
					Source(path[path.Length - 1]);
					await Forward(ctx, new Uri(_enterprise, string.Join("/", path.Take(path.Length - 1)) + "/" + _factDatabase));
				}
				else if (_enterprise != null)
					await Forward(ctx, new Uri(_enterprise, req.Url.AbsolutePath));
				else
					await Reply(ctx, 404, Error("No route for " + req.HttpMethod + " " + req.Url.AbsolutePath));
			}
			catch (Exception error)
			{
				await Reply(ctx, 400, Error(error.Message));
			}
		}

		private static async Task Reply(HttpListenerContext ctx, int status, string body, string type = "application/json")
		{
			ctx.Response.StatusCode = status;
			if (body != null)
			{
				var bytes = Encoding.UTF8.GetBytes(body);
				ctx.Response.ContentType = type;
				ctx.Response.ContentLength64 = bytes.Length;
				await ctx.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
			}
			ctx.Response.Close();
		}

		/// <summary>Passes the request on to the enterprise server and its answer back.</summary>
		private static async Task Forward(HttpListenerContext ctx, Uri target)
		{
			var req = ctx.Request;
			var message = new HttpRequestMessage(new HttpMethod(req.HttpMethod), new Uri(target.GetLeftPart(UriPartial.Path) + req.Url.Query));
			foreach (var header in new[] { "Authorization", "X-AE-USERKEY" })
				if (req.Headers[header] != null)
					message.Headers.TryAddWithoutValidation(header, req.Headers[header]);
			if (req.HasEntityBody)
			{
				message.Content = new StreamContent(req.InputStream);
				message.Content.Headers.TryAddWithoutValidation("Content-Type", req.ContentType);
			}
			using (var client = new HttpClient())
			using (var answer = await client.SendAsync(message))
			{
				var body = answer.Content == null ? null : await answer.Content.ReadAsStringAsync();
				await Reply(ctx, (int)answer.StatusCode, string.IsNullOrEmpty(body) ? null : body, answer.Content?.Headers.ContentType?.MediaType ?? "application/json");
			}
		}

		private static string Json(object value) => JsonConvert.SerializeObject(value);

		private static string Error(string message) => Json(new { message });

		private DataSource Source(string id)
		{
			if (!_sources.TryGetValue(id, out var source))
				throw new ArgumentException("Unknown data source " + id);
			return source;
		}

		private DataSourceRef Describe(DataSource s)
		{
			var self = new Uri(BaseUri, "api/SourceData/" + s.Id).ToString();
			return new DataSourceRef { Name = s.Name, Owner = "", Ref = self, Data = self + "/Segments", Queries = self + "/Data", DataSets = self };
		}

		/// <summary>What the GET routes below a data source give, computed from its rows.</summary>
		private object Describe(DataSource s, string part)
		{
			var self = new Uri(BaseUri, "api/SourceData/" + s.Id).ToString();
			var def = s.Definition;
			List<DateTime> Dates(string field) => s.Rows.Select(r => DateTime.Parse(r[Array.IndexOf(s.Header, field)], CultureInfo.InvariantCulture)).ToList();
			switch (part)
			{
				case "": return def;
				case "DataSet":
					var bases = Dates(def.DateFields[0].Name);
					var devs = Dates(def.DevelopmentDate.Name);
					return new[] { new DataSetInfo { AsOf = s.EvalDate, Base = new Range<DateTime> { Start = bases.Min(), End = bases.Max() }, Dev = new Range<DateTime> { Start = devs.Min(), End = devs.Max() } } };
				case "Segments": return new[] { new SegmentRef { Name = s.Name, Id = s.Id, DataRef = self + "/Data", SplitRef = self + "/Splits" } };
				case "Splits":
					var classes = def.ClassFields ?? new ClassField[0];
					// A class field that names no columns (as the program's import builds it) is its own column.
					var records = s.Rows.Select(r => classes.Select(c => string.Join(",", (c.FieldName ?? new[] { c.Name }).Select(f => r[Array.IndexOf(s.Header, f)]))).ToArray())
						.Distinct(StringArrayComparer.Instance).ToList();
					return new StringRecordSet { FieldNames = classes.Select(c => c.Name).ToArray(), Records = records, Filtered = new string[0] };
				case "Limits": return true;
				default: throw new ArgumentException("No route for GET " + self + "/" + part);
			}
		}

		/// <summary>The record definition and the CSV lines of a multipart upload.</summary>
		private static async Task<Tuple<RecordDefinition, string[]>> ReadUpload(HttpListenerRequest req)
		{
			var body = new StreamContent(req.InputStream);
			body.Headers.ContentType = MediaTypeHeaderValue.Parse(req.ContentType);
			var parts = (await body.ReadAsMultipartAsync()).Contents.ToDictionary(p => p.Headers.ContentDisposition.Name.Trim('"'));
			if (!parts.ContainsKey("csvFile") || !parts.ContainsKey("recordDefinition"))
				throw new ArgumentException("Expected the parts csvFile and recordDefinition");

			var def = await parts["recordDefinition"].ReadAsAsync<RecordDefinition>(new MediaTypeFormatter[] { new XmlMediaTypeFormatter(), new JsonMediaTypeFormatter() });
			var lines = (await parts["csvFile"].ReadAsStringAsync()).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			return Tuple.Create(def, lines);
		}

		/// <summary>Appends the uploaded rows, their columns taken by the source's header names.</summary>
		private static async Task<DataSource> Append(DataSource source, HttpListenerRequest req)
		{
			var lines = (await ReadUpload(req)).Item2;
			var header = lines[0].Split(',');
			var columns = source.Header.Select(h => Array.IndexOf(header, h) >= 0 ? Array.IndexOf(header, h) : throw new ArgumentException("The upload has no column " + h)).ToArray();
			source.Rows.AddRange(lines.Skip(1).Select(l => l.Split(',')).Select(r => columns.Select(c => r[c]).ToArray()));
			return source;
		}

		private async Task<DataSource> Create(HttpListenerRequest req)
		{
			var upload = await ReadUpload(req);
			var def = upload.Item1;
			var lines = upload.Item2;
			var source = new DataSource
			{
				Id = Interlocked.Increment(ref _lastId).ToString(CultureInfo.InvariantCulture),
				Name = req.QueryString["name"],
				EvalDate = DateTime.Parse(req.QueryString["evalDate"], CultureInfo.InvariantCulture),
				Definition = def,
				Header = lines[0].Split(','),
				Rows = lines.Skip(1).Select(l => l.Split(',')).ToList()
			};
			_sources[source.Id] = source;
			return source;
		}

		private string StartQuery(DataSource source, HttpListenerRequest req)
		{
			string body;
			using (var reader = new StreamReader(req.InputStream, Encoding.UTF8))
				body = reader.ReadToEnd();
			var query = new TriangleQuery(source, req.QueryString, JsonConvert.DeserializeObject<TriangleDataRequest>(body));
			var id = Guid.NewGuid().ToString("N");
			_jobs[id] = Task.Run(() => query.Run(id));
			return new Uri(BaseUri, "api/Jobs/" + id).ToString();
		}

		private sealed class DataSource
		{
			public string Id, Name;
			public DateTime EvalDate;
			public RecordDefinition Definition;
			public string[] Header;
			public List<string[]> Rows;
		}

		/// <summary>
		/// Sums an incremental measure into a triangle per split: row i is the i-th base period from
		/// the base date; column j holds development ages First + j * (development period) months,
		/// counted from the start of the base period. Cells past the evaluation date stay empty.
		/// With AllPrior (prior row Total) the first row also sums the rows before the first period,
		/// each at its age counted from the first period's start (ages up to First in column 0).
		/// </summary>
		private sealed class TriangleQuery
		{
			private readonly DataSource _source;
			private readonly DateTime _baseDate, _evalDate, _valuationDate;
			private readonly int _baseLength, _baseCount, _devLength, _first;
			private readonly double _limit;
			private readonly bool _allPrior;
			private readonly DataField _measure;
			private readonly TriangleDataRequest _splits;

			public TriangleQuery(DataSource source, System.Collections.Specialized.NameValueCollection q, TriangleDataRequest splits)
			{
				_source = source;
				_splits = splits ?? new TriangleDataRequest();
				var baseAxis = (q["baseAxis"] ?? "").Split(',');
				var devAxis = (q["devAxis"] ?? "").Split(',');
				_allPrior = baseAxis.Length == 4 && baseAxis[3] == "AllPrior";
				if (baseAxis.Length != (_allPrior ? 4 : 3) || devAxis.Length != 3)
					throw new ArgumentException("baseAxis must be date,period,number[,AllPrior] and devAxis date,period,first");
				if (_allPrior && !string.IsNullOrEmpty(_splits.PriorRow) && _splits.PriorRow != "Total")
					throw new ArgumentException("Only the Total prior row is served");
				_baseDate = DateTime.Parse(baseAxis[0], CultureInfo.InvariantCulture);
				_baseLength = ((DatePeriodUnit)Enum.Parse(typeof(DatePeriodUnit), baseAxis[1])).GetLength();
				_baseCount = int.Parse(baseAxis[2], CultureInfo.InvariantCulture);
				_evalDate = DateTime.Parse(devAxis[0], CultureInfo.InvariantCulture);
				_devLength = ((DatePeriodUnit)Enum.Parse(typeof(DatePeriodUnit), devAxis[1])).GetLength();
				_first = int.Parse(devAxis[2], CultureInfo.InvariantCulture);
				_valuationDate = q["valuationDate"] == null ? _evalDate : DateTime.ParseExact(q["valuationDate"], "yyyyMMdd", CultureInfo.InvariantCulture);
				// A limit of 0 (what the program sends when it skips the limit prompt) caps nothing.
				_limit = q["limit"] == null || q["limit"] == "0" ? double.MaxValue : double.Parse(q["limit"], CultureInfo.InvariantCulture);
				_measure = source.Definition.DataFields?.FirstOrDefault(f => f.Name == q["measure"] || f.Target == q["measure"])
					?? throw new ArgumentException("Unknown measure " + q["measure"]);
				if (!_measure.Incremental)
					throw new ArgumentException("Only incremental measures are served");
			}

			public SegmentListDataObject Run(string id)
			{
				var keys = _splits.Records ?? new List<string[]>();
				var fields = _splits.FieldNames ?? new string[0];
				var segments = keys.Select(k => NewSegment(string.Join(",", k), fields.Select((f, i) => new[] { f, k[i] }).ToList())).ToList();
				var remainder = NewSegment("Remainder", new List<string[]>());
				var baseCol = Column(_source.Definition.DateFields[0].Name);
				var devCol = Column(_source.Definition.DevelopmentDate.Name);
				var valueCol = Column(_measure.Name);
				var splitCols = fields.Select(ClassColumns).ToArray();

				foreach (var row in _source.Rows)
				{
					var baseDate = DateTime.Parse(row[baseCol], CultureInfo.InvariantCulture);
					var devDate = DateTime.Parse(row[devCol], CultureInfo.InvariantCulture);
					var i = baseDate < _baseDate ? (_allPrior ? 0 : -1) : Months(_baseDate, baseDate) / _baseLength;
					if (i < 0 || i >= _baseCount || devDate > _valuationDate)
						continue;
					var age = Months(_baseDate.AddMonths(i * _baseLength), devDate) + 1;
					var j = Math.Max(0, (age - _first + _devLength - 1) / _devLength);
					var key = splitCols.Select(cols => string.Join(",", cols.Select(c => row[c]))).ToArray();
					var k = keys.ToList().FindIndex(r => r.SequenceEqual(key));
					var cells = (k < 0 ? remainder : segments[k]).Measures[0].Developments;
					if (cells[i].Count > j && cells[i][j].HasValue)
						cells[i][j] += Math.Min(double.Parse(row[valueCol], CultureInfo.InvariantCulture), _limit);
				}

				return new SegmentListDataObject
				{
					Name = _source.Name,
					QueryId = id,
					ValuationDate = _valuationDate,
					Segments = keys.Count == 0 ? new List<SegmentDataObject> { Renamed(remainder, "All") } : segments,
					Remainder = keys.Count == 0 ? null : remainder
				};
			}

			private SegmentDataObject NewSegment(string id, List<string[]> splitKey)
			{
				// Row i has one cell for every development age reached by the evaluation date.
				var rows = Enumerable.Range(0, _baseCount).Select(i =>
				{
					var reached = Months(_baseDate.AddMonths(i * _baseLength), _evalDate) + 1;
					var count = reached < _first ? 0 : (reached - _first) / _devLength + 1;
					return new DevelopmentDataObject(Enumerable.Repeat((double?)0.0, count));
				}).ToList();
				return new SegmentDataObject
				{
					Id = id,
					SplitKey = splitKey,
					Measures = new List<MeasureDataObject> { new MeasureDataObject { Name = _measure.Name, IsIncremental = true, Developments = rows } }
				};
			}

			private static SegmentDataObject Renamed(SegmentDataObject s, string id)
			{
				s.Id = id;
				return s;
			}

			private int[] ClassColumns(string field)
			{
				var cls = _source.Definition.ClassFields?.FirstOrDefault(c => c.Name == field);
				return (cls?.FieldName ?? new[] { field }).Select(Column).ToArray();
			}

			private int Column(string name)
			{
				var i = Array.IndexOf(_source.Header, name);
				if (i < 0)
					throw new ArgumentException("The data source has no column " + name);
				return i;
			}

			private static int Months(DateTime from, DateTime to) => (to.Year - from.Year) * 12 + to.Month - from.Month;
		}
	}
}
