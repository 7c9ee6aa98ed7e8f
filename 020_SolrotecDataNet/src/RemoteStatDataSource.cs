/*
 * Implements IStatDataSource by calling a remote HTTP API through an IAuthenticatedConnection.
 * Each operation becomes one request, whose URI is either built from connection.Host or extended
 * from an absolute dataset URI string the caller passes in. Most reads go through SendRequest and
 * deserialize the body with the System.Net.Http.Formatting extensions. Totals tables instead
 * arrive as binary-serialized DataSets that pass a type binder. Triangle data is fetched as a
 * server job: a POST returns a job URI, which is polled until it stops answering 204 No Content,
 * and a user cancellation sends DELETE to it. FetchDataSourcesAsync fills the proxy dictionary
 * that FetchSegmentsAsync reads, so segments are found only after a listing.
 */
using Solrotec.Data.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;

namespace Solrotec.Data.Net {
  /// <summary>
  /// Holds no cached data other than the data-source proxies; every other call goes to the server
  /// again.
  /// </summary>
  class RemoteStatDataSource : IStatDataSource {
    /// <summary>
    /// Supplies Host, Portal and the HTTP client used by every request; it is also handed to each
    /// DataSourceProxy, so the proxies share it.
    /// </summary>
    readonly IAuthenticatedConnection connection;
    /// <summary>
    /// Keyed by DataSourceRef.Ref. It is cleared and refilled by FetchDataSourcesAsync, and cleared
    /// by Reset; a duplicate Ref in one listing keeps the last proxy.
    /// </summary>
    readonly IDictionary<string, DataSourceProxy> dataSources;

    public RemoteStatDataSource(IAuthenticatedConnection channel) {
      connection = channel;
      dataSources = new Dictionary<string, DataSourceProxy>();
    }

    /// <summary>
    /// The identifier is the host URI's string form, so two instances on the same host report the
    /// same Id.
    /// </summary>
    public string Id {
      get { return connection.Host.ToString(); }
    }

    public Uri Portal {
      get { return connection.Portal; }
    }
    /// <summary>
    /// Escapes each segment with Uri.EscapeUriString, joins them with "/", and resolves the result
    /// against Host under RFC 3986 rules. For example, Build("api", "SourceData") gives Host plus
    /// "api/SourceData", and a Host path not ending in "/" loses its last segment. EscapeUriString
    /// leaves "/" as is, so a segment containing one adds path levels.
    /// </summary>
    private Uri DoBuild(IEnumerable<string> segments) {
      return new Uri(
          connection.Host,
          String.Join("/", segments.Select(Uri.EscapeUriString))
      );
    }

    Uri Build(IEnumerable<string> segments) {
      return DoBuild(segments);
    }

    Uri Build(params string[] segments) {
      return DoBuild(segments);
    }

    /// <summary>
    /// datasetUri must be an absolute URI string, since the Uri(string) constructor rejects
    /// relative ones. For example, Append("X", "profiles") gives "X/profiles", and a null or blank
    /// suffix returns "X" unchanged.
    /// </summary>
    Uri Append(string datasetUri, string suffix=null) {
      if (String.IsNullOrWhiteSpace(suffix))
        return new Uri(datasetUri);
      return new Uri(datasetUri + "/" + suffix);
    }

    /// <summary>
    /// Sends the CSV file and the XML-serialized record definition as one multipart POST to the
    /// dataset's UploadCsv path. Failure shows only as a false result, not an exception.
    /// </summary>
    public async Task<bool> ImportAsync(string csvFile, string datasetName, RecordDefinition recordDefinition, DateTime evalDate, IProgress<string> progMon) {
      var requestMessage = new HttpRequestMessage();
      var multiContent = new MultipartFormDataContent();
      var fileStreamContent = new StreamContent(new FileStream(csvFile, FileMode.Open));
      var fileName = Path.GetFileName(csvFile);
      // The part names "csvFile" and "recordDefinition" are the form field names the request
      // carries.
      multiContent.Add(fileStreamContent, "csvFile", fileName);

      var record = new ObjectContent<RecordDefinition>(recordDefinition, new XmlMediaTypeFormatter());
      multiContent.Add(record, "recordDefinition");
  
      requestMessage.Method = HttpMethod.Post;
      requestMessage.Content = multiContent;

      var builder = new UriBuilder(Append(datasetName, "UploadCsv"));
      var query = HttpUtility.ParseQueryString(string.Empty);
      // The "d" format with the invariant culture writes the date as month/day/four-digit year.
      query["evalDate"] = evalDate.ToString("d", CultureInfo.InvariantCulture);
      // ParseQueryString(string.Empty) returns a collection whose ToString URL-encodes the pairs,
      // so the values need no manual escaping.
      builder.Query = query.ToString();

      requestMessage.RequestUri = builder.Uri;

      var response = await connection.Client.SendAsync(requestMessage);

      return response.IsSuccessStatusCode;
    }

    // Create a new datasource
    public async Task<bool> CreateAsync(string csvFile, string datasetName, RecordDefinition recordDefinition, DateTime evalDate, IProgress<string> progMon) {
      var requestMessage = new HttpRequestMessage();
      var multiContent = new MultipartFormDataContent();
      var fileStreamContent = new StreamContent(new FileStream(csvFile, FileMode.Open));
      var fileName = Path.GetFileName(csvFile);
      multiContent.Add(fileStreamContent, "csvFile", fileName);

      var record = new ObjectContent<RecordDefinition>(recordDefinition, new XmlMediaTypeFormatter());
      multiContent.Add(record, "recordDefinition");
  
      // Unlike ImportAsync, this call is a PUT to Host-relative api/SourceData, with the new
      // dataset's name carried in the query rather than in the path.
      requestMessage.Method = HttpMethod.Put;
      requestMessage.Content = multiContent;

      var builder = new UriBuilder(Build("api", "SourceData"));
      var query = HttpUtility.ParseQueryString(string.Empty);
      query["name"] = datasetName;
      query["evalDate"] = evalDate.ToString("d", CultureInfo.InvariantCulture);
      builder.Query = query.ToString();

      requestMessage.RequestUri = builder.Uri;

      var response = await connection.Client.SendAsync(requestMessage);

      return response.IsSuccessStatusCode;
    }


    public async Task<IEnumerable<DataSourceRef>> FetchDataSourcesAsync() {
      // This URI is relative, unlike the absolute ones built elsewhere from connection.Host.
      var datasourceUri = new Uri(String.Join("/", new [] { "api", "SourceData" }), UriKind.Relative);
      var response = await SendRequest(new HttpRequestMessage(HttpMethod.Get, datasourceUri));
      var summaries = await response.Content.ReadAsAsync<DataSourceRef[]>();
      // The dictionary is cleared only after a response has been read, so a failed read leaves the
      // earlier proxies in place.
      dataSources.Clear();
      foreach (var summary in summaries) {
        var proxy = new DataSourceProxy(connection, summary);
        dataSources[summary.Ref] = proxy;
      }
      return summaries;
    }

    public async Task<IList<SegmentListDataObject>> FetchDataAsync(string datasetName, DateTime? asOf, ProjectConfig projectStructure, PartitionSet partitions, IEnumerable<string> measures) {
      // With asOf the path becomes the date as eight digits (year, month, day) followed by
      // "/triangles"; without it, just "triangles".
      var builder = new UriBuilder(Append(datasetName, asOf.HasValue ? asOf.Value.ToString("yyyyMMdd") + "/triangles" : "triangles"));
      var query = HttpUtility.ParseQueryString(string.Empty);
      // baseAxis is "BaseDateStr,PeriodType,Number", with ",AllPrior" appended when HasAllPrior is
      // set. The devAxis below follows the same comma pattern using EvalDateStr and the
      // Development period.
      query["baseAxis"] = string.Format("{0},{1},{2}", projectStructure.BaseDateStr, projectStructure.Base.PeriodType, projectStructure.Base.Number);
      if (projectStructure.HasAllPrior)
        query["baseAxis"] += ",AllPrior";
      query["devAxis"] = string.Format("{0},{1},{2}", projectStructure.EvalDateStr, projectStructure.Development.PeriodType, projectStructure.Development.First);
      builder.Query = query.ToString();

      // POST can contain the FieldCondition collection of Partitions (e.g. limit terms)
      var content = new ObjectContent<PartitionSet>(partitions, new JsonMediaTypeFormatter());

      var request = new HttpRequestMessage(HttpMethod.Post, builder.Uri) {
        Content = content
      };

      var response = await SendRequest(request);
      return await response.Content.ReadAsAsync<IList<SegmentListDataObject>>();
    }


    /// <summary>
    /// Starts a server job and polls it. The POST returns the job URI as plain text. The first poll
    /// follows about 5 seconds later and then roughly every 10 seconds plus the request time, until
    /// a response other than 204 arrives. Cancellation is checked before each poll and ends the job
    /// with a DELETE.
    /// </summary>
    public async Task<SegmentListDataObject> FetchDataAsync(DataRequest req, System.Threading.CancellationToken cancellationToken) {
      var projectStructure = req.Shape;
      var builder = new UriBuilder(req.QueryRef);
      var query = HttpUtility.ParseQueryString(string.Empty);
      if(req.ValuationDate.HasValue)
        query["valuationDate"] = req.ValuationDate.Value.ToString("yyyyMMdd");
      query["baseAxis"] = string.Format("{0},{1},{2}", projectStructure.BaseDateStr, projectStructure.Base.PeriodType, projectStructure.Base.Number);
      if (projectStructure.HasAllPrior)
        query["baseAxis"] += ",AllPrior";
      query["devAxis"] = string.Format("{0},{1},{2}", projectStructure.EvalDateStr, projectStructure.Development.PeriodType, projectStructure.Development.First);
      // The loop breaks after the first element, so only the first measure is sent, and an empty
      // Measures sends none.
      foreach(var measure in req.Measures) {
        query.Add("measure", measure);
        break;
      }
      // The limit is added only when HasLimit is true, so Limit is not read otherwise.
      if (req.HasLimit)
        query.Add("limit", req.Limit.ToString());

      builder.Query = query.ToString();
      // The splits and the prior row travel in the JSON body, while the axes, measure and limit
      // travel in the query string.
      var content = new ObjectContent<TriangleDataRequest>(new TriangleDataRequest() { FieldNames = req.Splits.FieldNames, Records = req.Splits.Records, PriorRow = req.PriorRow }, new JsonMediaTypeFormatter());
      
      // initiate the fetchdata job on the server
      var request = new HttpRequestMessage(HttpMethod.Post, builder.Uri) {
        Content = content
      };
      var response = await SendRequest(request);
      // HandleErrorResponse throws for a JSON body with a message or for an unparsable body; a
      // JSON body without "message" returns normally, and the method goes on with this response.
      if(!response.IsSuccessStatusCode)
        await HandleErrorResponse(response);

      string uriForAbort = await response.Content.ReadAsStringAsync();
      UriBuilder uri = new UriBuilder(uriForAbort);

      // wait 5 secs before the first poll (via Task.Delay)
      await Task.Delay(5000);
      // Setting request to null marks the first pass of the loop below, so the 10-second wait is
      // skipped once.
      request = null;

      // checkpoint request cancellation 
      await HandleCancellationByUser(cancellationToken, uri.Uri);

      do {
        // wait 10 secs if we are here for a second or subsequent time
        if(request != null)
          await Task.Delay(10000);

        // checkpoint request cancellation 
        await HandleCancellationByUser(cancellationToken, uri.Uri);

        // attempt the data fetch request on the server
        request = new HttpRequestMessage(HttpMethod.Get, uri.Uri);
        // Each poll gets its own message, because an HttpRequestMessage cannot be sent twice.
        response = await SendRequest(request);
        if (!response.IsSuccessStatusCode) {
          await HandleErrorResponse(response);
        }
      } while (response.StatusCode == HttpStatusCode.NoContent);                                    // while data not available...


      // Reached once the status is not 204; a non-success status that passed HandleErrorResponse
      // also reaches this read.
      return await response.Content.ReadAsAsync<SegmentListDataObject>();
    }

    /// <summary>
    /// If the request token has been Cancelled (by the user), inform the web controller 
    /// that we want to abort (via a DELETE request), then throw a TaskCanceledException
    /// for the parent to trap and handle.
    /// </summary>
    /// <param name="token"></param>
    /// <param name="uri"></param>
    /// <returns></returns>
    private async Task HandleCancellationByUser(System.Threading.CancellationToken token, Uri uri) {
      // Only the token's state is checked, so cancellation is noticed at these checkpoints and not
      // during a delay or request. The DELETE response is not inspected before the throw.
      if (token.IsCancellationRequested) {
        var deleteRequest = new HttpRequestMessage(HttpMethod.Delete, uri);
        await SendRequest(deleteRequest);
        throw new TaskCanceledException("Canceled as requested");
      }
    }

    /// <summary>
    /// If the response does not indicate success, investigate why.
    /// </summary>
    /// <param name="response"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    private async Task HandleErrorResponse(HttpResponseMessage response) {
      string message = null;
      string responseString = await response.Content.ReadAsStringAsync();
      try {
        // The body must be a JSON object. A "message" that is missing or null leaves message null.
        message = (string)JObject.Parse(responseString)["message"];
      } catch {
        throw new Exception("Server returned an unexpected response.");
      }
      if (message != null)
        throw new Exception(message);
    }

    /// <summary>
    /// Returns an HttpResponseMessage received via a SendAsync request to the new API endpoint
    /// using the candidate request and the previously configured HTTP connection. 
    /// 
    /// The method is decorated to wait 15 minutes for the server to respond.
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    private async Task<HttpResponseMessage> SendRequest(HttpRequestMessage request) {
      // Passes the request and a 15-minute span to the client's SendAsync; the totals-table
      // methods bypass this and pass 10 minutes.
      return await connection.Client.SendAsync(request, new TimeSpan(0, 15, 0));
    }


    public async Task<RecordDefinition> FetchDataDescriptorAsync(string datasetName) {
      // datasetName is used as the whole absolute URI of the descriptor, with no suffix.
      var datadescriptorUri = new Uri(datasetName);
      var response = await SendRequest(new HttpRequestMessage(HttpMethod.Get, datadescriptorUri));
      response.EnsureSuccessStatusCode();
      return await response.Content.ReadAsAsync<RecordDefinition>();
    }


    public async Task<ProfileSet> FetchDataProfiles(string datasetName) {
      // EnsureSuccessStatusCode below makes any non-success status throw HttpRequestException
      // here, unlike the job methods' own error parsing.
      var profileDataUri = Append(datasetName, "profiles");
      var response = await SendRequest(new HttpRequestMessage(HttpMethod.Get, profileDataUri));
      response.EnsureSuccessStatusCode();
      return await response.Content.ReadAsAsync<ProfileSet>();
    }


    /// <summary>
    /// Asks the server for the table named "basetable" through the same TotalsTable path that
    /// GetTotalsTable posts to.
    /// </summary>
    public Task<DataTable> GetBaseTableForTotals(string datasetName) {
      return InternalGetTotalsTable(datasetName, "basetable");
    }


    public async Task<DataTable> GetTotalsTable(string datasetName, IEnumerable<FieldCondition> filters, IEnumerable<ClassField> groupings) {
      var builder = new UriBuilder(Append(datasetName, "TotalsTable"));
      var request = new HttpRequestMessage(HttpMethod.Post, builder.Uri);

      // CreateObjectContent is called without a formatter, so the filters and groupings are sent
      // as XML.
      request.Content = CreateObjectContent<FiltersAndGroupingsDto>(
          new FiltersAndGroupingsDto() {
            Filters = filters,
            Groupings = groupings
          }
      );

      var response = await connection.Client.SendAsync(request, TimeSpan.FromMinutes(10));
      response.EnsureSuccessStatusCode();
      var ms = new MemoryStream();
      // The body is copied into memory synchronously with Wait, then rewound so deserialization
      // starts at byte 0.
      response.Content.CopyToAsync(ms).Wait();
      ms.Seek(0, SeekOrigin.Begin);
      var f = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
      f.Binder = new DataSetBinder();
      // The payload must be a binary-serialized DataSet; only its first table is returned, and a
      // DataSet with no tables makes the index throw.
      var dataSet = (DataSet)f.Deserialize(ms);
      return dataSet.Tables[0];
    }

    /// <summary>
    /// Sends a GET to the dataset's TotalsTable path with tableName in the query, and decodes the
    /// reply the same way GetTotalsTable does.
    /// </summary>
    private async Task<DataTable> InternalGetTotalsTable(string datasetName, string tableName) {
      var builder = new UriBuilder(Append(datasetName, "TotalsTable"));
      var query = HttpUtility.ParseQueryString(string.Empty);
      query.Add("tableName", tableName);
      builder.Query = query.ToString();
      var response = await connection.Client.SendAsync(new HttpRequestMessage(HttpMethod.Get, builder.Uri), TimeSpan.FromMinutes(10));
      response.EnsureSuccessStatusCode();
      var ms = new MemoryStream();
      response.Content.CopyToAsync(ms).Wait();
      ms.Seek(0, SeekOrigin.Begin);
      var f = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
      f.Binder = new DataSetBinder();
      var dataSet = (DataSet)f.Deserialize(ms);
      return dataSet.Tables[0];
    }

    /// <summary>
    /// Defaults to XML when no formatter is given, which matches the record-definition parts used
    /// elsewhere.
    /// </summary>
    static ObjectContent CreateObjectContent<T>(T cobj, MediaTypeFormatter formatter = null) {
      if (formatter == null)
        formatter = new XmlMediaTypeFormatter();
      return new ObjectContent<T>(cobj, formatter);
    }

    private sealed class DataSetBinder : System.Runtime.Serialization.SerializationBinder {
      /// <summary>
      /// Resolves the named type with throwOnError set, so a name that cannot be loaded throws
      /// before any check. Arrays are stripped to their element type first. For example,
      /// "System.Int32[][]" reduces to Int32, a value type in the core library, and is allowed. A
      /// List&lt;int&gt; is a reference type not in the list and throws SerializationException.
      /// </summary>
      public override Type BindToType(string assemblyName, string typeName) {
        var type = Type.GetType(typeName + ", " + assemblyName, true);
        var element = type;
        while (element.IsArray)
          element = element.GetElementType();
        if (element.Assembly == typeof(DataSet).Assembly
            || element == typeof(string)
            || element == typeof(Version)
            || (element.IsValueType && element.Assembly == typeof(object).Assembly)
            || element == typeof(System.Collections.ArrayList)
            || element == typeof(System.Collections.BitArray)
            || element == typeof(System.Collections.Hashtable))
          return type;
        throw new System.Runtime.Serialization.SerializationException("Unexpected type in data: " + typeName);
      }
    }


    /// <summary>
    /// Returns the dataset's available as-of dates, read from its AsOfDates path.
    /// </summary>
    public async Task<IEnumerable<DateTime>> FetchDatesAsync(string datasetUri) {
      var builder = new UriBuilder(Append(datasetUri, "AsOfDates"));
      var response = await SendRequest(new HttpRequestMessage(HttpMethod.Get, builder.Uri));
      response.EnsureSuccessStatusCode();
      return await response.Content.ReadAsAsync<IEnumerable<DateTime>>();
    }

    /// <summary>
    /// Here the data source's absolute URI is extended with "DataSet" to list its data sets.
    /// </summary>
    public async Task<IEnumerable<DataSetInfo>> FetchDataSets(string dataSourceId) {
      var builder = new UriBuilder(Append(dataSourceId, "DataSet"));
      var response = await SendRequest(new HttpRequestMessage(HttpMethod.Get, builder.Uri));
      response.EnsureSuccessStatusCode();
      return await response.Content.ReadAsAsync<IEnumerable<DataSetInfo>>();
    }

    /// <summary>
    /// A name not cached by FetchDataSourcesAsync yields a faulted task carrying
    /// DatasetNotFoundException rather than a synchronous throw, so the caller sees it on await.
    /// </summary>
    public Task<IEnumerable<ISegmentRef>> FetchSegmentsAsync(string datasetName, DateTime? asOf) {
      DataSourceProxy proxy;
      if (!dataSources.TryGetValue(datasetName, out proxy)) {
        var tcs = new TaskCompletionSource<IEnumerable<ISegmentRef>>();
        tcs.SetException(new DatasetNotFoundException());
        return tcs.Task;
      } else {
        return proxy.GetAvailableSegments(asOf);
      }
    }

    /// <summary>
    /// Makes no request and always returns an empty FilteredClasses, whatever the arguments.
    /// </summary>
    public Task<FilteredClasses> FetchClasses(string id, FieldCondition[] filter, string[] splitFields) {
      return Task.FromResult(new FilteredClasses());
    }

    // Forgets the data sources listed by FetchDataSourcesAsync; the next listing fetches them again.
    public void Reset() {
      dataSources.Clear();
    }

    // Runs ImportAsync off the caller's thread, so a UI thread waiting here does not block the awaits.
    public bool Import(string csvFile, string datasetName, RecordDefinition recordDefinition, DateTime evalDate) {
      return Task.Run(() => ImportAsync(csvFile, datasetName, recordDefinition, evalDate, null)).GetAwaiter().GetResult();
    }

    public Task<IList<string[]>> FetchSplits(string dataSourceId, FieldCondition[] filterConfig, string[] splitFields) {
      throw new NotSupportedException("The remote data source serves no split lists; use FetchSegmentsAsync.");
    }

    public Task<IList<SegmentListDataObject>> FetchDataAsync(DateTime? asOf, ProjectConfig projectStructure, object query, StringRecordSet splits, IEnumerable<string> measures, string limit) {
      throw new NotSupportedException("The remote data source fetches data by DataRequest; use FetchDataAsync(DataRequest, CancellationToken).");
    }

    #region FetchLimits
    /// <summary>
    /// Fetches the <see cref="LimitsDto"/>s for the given <paramref name="dbid"/> 
    /// used to determine exiles, etc...  
    /// </summary>
    /// <param name="dbid"></param>
    /// <returns></returns>
    public async Task<IEnumerable<LimitsDto>> FetchLimits(string dbid) {
      var builder = new UriBuilder(Append(dbid, "Limits"));
      var response = await SendRequest(new HttpRequestMessage(HttpMethod.Get, builder.Uri));
      response.EnsureSuccessStatusCode();
      return (await response.Content.ReadAsAsync<IEnumerable<LimitsDto>>());
    }

    /// <summary>
    /// Uses the same Limits path as FetchLimits, but reads the body as a single boolean.
    /// </summary>
    public async Task<bool> HasLimit(string databaseId) {
      var builder = new UriBuilder(Append(databaseId, "Limits"));
      var response = await SendRequest(new HttpRequestMessage(HttpMethod.Get, builder.Uri));
      response.EnsureSuccessStatusCode();
      return (await response.Content.ReadAsAsync<bool>());
    }
    #endregion

    /// <summary>
    /// Issues a request to the API server to obtain the availability status
    /// for  <see cref="LockDataFromDTO"/>
    /// </summary>
    /// <returns></returns>
    public async Task<bool> LockDataFromDTO() {
      // Builds Host-relative "integration/settings/0/0/0" and returns only the LockDataFromDTO
      // flag of the settings it receives.
      var builder = new UriBuilder(Build("integration", "settings", "0", "0","0"));
      var response = await SendRequest(new HttpRequestMessage(HttpMethod.Get, builder.Uri));
      response.EnsureSuccessStatusCode();
      var settingsdto = await response.Content.ReadAsAsync<SettingsDto>();
      return settingsdto.LockDataFromDTO;
    }

    public async Task<IList<string>> FetchInputCellClaimsDataAsync(CellClaimsDataRequest req) {
      var projectStructure = req.Shape;
      // Every "/Data" in QueryRef is replaced, including one that starts a longer segment. For
      // example, "/DataX" becomes "/CellDetailX".
      var builder = new UriBuilder(Regex.Replace(req.QueryRef, "/Data", "/CellDetail", RegexOptions.Compiled));
      var query = HttpUtility.ParseQueryString(string.Empty);
      if (req.ValuationDate.HasValue)
        query["valuationDate"] = req.ValuationDate.Value.ToString("yyyyMMdd");
      query["baseAxis"] = string.Format("{0},{1},{2}", projectStructure.BaseDateStr, projectStructure.Base.PeriodType, projectStructure.Base.Number);
      if (projectStructure.HasAllPrior)
        query["baseAxis"] += ",AllPrior";
      query["devAxis"] = string.Format("{0},{1},{2}", projectStructure.EvalDateStr, projectStructure.Development.PeriodType, projectStructure.Development.First);
      foreach (var measure in req.Measures) {
        query.Add("measure", measure);
        break;
      }
      if (req.HasLimit)
        query.Add("limit", req.Limit.ToString());

      // The row and column indexes select the single triangle cell whose detail lines are returned
      // as strings.
      query["rowIndex"] = req.RowIndex.ToString();
      query["colIndex"] = req.ColumnIndex.ToString();

      builder.Query = query.ToString();
      var content = new ObjectContent<TriangleDataRequest>(new TriangleDataRequest() { FieldNames = req.Splits.FieldNames, Records = req.Splits.Records, PriorRow = req.PriorRow }, new JsonMediaTypeFormatter());

      // initiate the fetchdata job on the server
      var request = new HttpRequestMessage(HttpMethod.Post, builder.Uri) {
        Content = content
      };

      // A single request with no job polling; the reply body is the result itself.
      var response = await SendRequest(request);
      if (!response.IsSuccessStatusCode) {
        string message = null;
        string responseString = await response.Content.ReadAsStringAsync();
        // The timeout text is matched case-insensitively in the raw body before any JSON parsing,
        // since such a body is not expected to parse. If the body parses without a message, no
        // exception is thrown and the read below still runs.
        if (responseString.IndexOf("500 - The request timed out", StringComparison.OrdinalIgnoreCase) >= 0)
          throw new Exception("Request takes too long to execute.");
        try {
          message = (string)JObject.Parse(responseString)["message"];
        } catch {
          throw new Exception("Server returned an unexpected response.");
        }
        if (message != null)
          throw new Exception(message);
      }

      return await response.Content.ReadAsAsync<IList<string>>();
    }

    /// <summary>
    /// Reuses the job query shape with the "/Permutations" path, a fixed measure "NA" and cell 0,0.
    /// The cancellation token is not consulted.
    /// </summary>
    public async Task<StringRecordSet> FetchPermutationsAsync(DataRequest req, System.Threading.CancellationToken cancellationToken) {
      var projectStructure = req.Shape;
      var builder = new UriBuilder(Regex.Replace(req.QueryRef, "/Data", "/Permutations", RegexOptions.Compiled));
      var query = HttpUtility.ParseQueryString(string.Empty);
      if (req.ValuationDate.HasValue)
        query["valuationDate"] = req.ValuationDate.Value.ToString("yyyyMMdd");
      query["baseAxis"] = string.Format("{0},{1},{2}", projectStructure.BaseDateStr, projectStructure.Base.PeriodType, projectStructure.Base.Number);
      if (projectStructure.HasAllPrior)
        query["baseAxis"] += ",AllPrior";
      query["devAxis"] = string.Format("{0},{1},{2}", projectStructure.EvalDateStr, projectStructure.Development.PeriodType, projectStructure.Development.First);
      query.Add("measure", "NA");
      if (req.HasLimit)
        query.Add("limit", req.Limit.ToString());

      query["rowIndex"] = "0";
      query["colIndex"] = "0";

      builder.Query = query.ToString();
      var content = new ObjectContent<TriangleDataRequest>(new TriangleDataRequest() { FieldNames = req.Splits.FieldNames, Records = req.Splits.Records, PriorRow = req.PriorRow }, new JsonMediaTypeFormatter());

      // initiate the fetchdata job on the server
      var request = new HttpRequestMessage(HttpMethod.Post, builder.Uri) {
        Content = content
      };

      var response = await SendRequest(request);
      if (!response.IsSuccessStatusCode) {
        string message = null;
        string responseString = await response.Content.ReadAsStringAsync();
        if (responseString.IndexOf("500 - The request timed out", StringComparison.OrdinalIgnoreCase) >= 0)
          throw new Exception("Request takes too long to execute.");
        try {
          message = (string)JObject.Parse(responseString)["message"];
        } catch {
          throw new Exception("Server returned an unexpected response.");
        }
        if (message != null)
          throw new Exception(message);
      }

      // Returns the split combinations as a StringRecordSet, deserialized by the formatter that
      // matches the response content type.
      return await response.Content.ReadAsAsync<StringRecordSet>();
    }
}
}
