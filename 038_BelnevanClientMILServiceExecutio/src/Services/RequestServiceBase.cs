/*
 * Base class for remote stochastic job services that exchange JSON over HTTP. A subclass sets the
 * create, status and result endpoint templates in Init, which the constructor calls after choosing
 * the base URL. Run posts the input XML to create a job and takes the job id from the Location
 * header. It then polls status and result until the job completes or fails, and cancels the job if
 * the token is signalled. The outcome is left in OutputXML, ErrorMessage and JobStatus, and each
 * run overwrites them.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Belnevan.Client.Common;
using Belnevan.Client.MIL.ServiceExecutionLayer.Services.DTOs;

namespace Belnevan.Client.MIL.ServiceExecutionLayer.Services
{
    public abstract class RequestServiceBase : IStochasticService
    {
        /// <summary>
        /// Paths relative to the base URL; the status and result templates are format strings whose
        /// {0} receives the job id.
        /// </summary>
        protected string createEndPoint;
        protected string statusEndPoint;
        protected string resultEndPoint;
        private readonly string baseServiceUrl;
        /// <summary>
        /// Used when the constructor receives a null or empty url.
        /// </summary>
        private readonly string defaultServiceUrl = "https://stochastic-models.example/api";

        protected abstract void Init();

        protected RequestServiceBase(string url, IProgress<string> progress)
        {
            Progress = progress;
            baseServiceUrl = string.IsNullOrEmpty(url) ? defaultServiceUrl : url;

            // Init runs from the base constructor, so it executes before any subclass constructor
            // body.
            Init();
        }

        public string OutputXML { get; private set; }

        public string ErrorMessage { get; private set; }

        public JobStatusDto JobStatus { get; private set; }

        public IProgress<string> Progress { get; private set; }

        /// <summary>
        /// Returns Failed or ValidationError from job creation, Completed or Failed from polling,
        /// or Canceled; any exception becomes Failed with its message in ErrorMessage.
        /// </summary>
        public async Task<JobStatusEnum> Run(CancellationToken token, string xml, string userEmail)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    // Every request sent by this client carries userEmail in the X-AE-USERKEY
                    // header.
                    client.DefaultRequestHeaders.Add("X-AE-USERKEY", userEmail);
                    // Cleared so output from an earlier run on this instance is not returned for
                    // this one.
                    OutputXML = string.Empty;
                    var (status, jobId, msg) = await CreateJob(client, xml);
                    if(status == JobStatusEnum.Failed || status == JobStatusEnum.ValidationError)
                    {
                        ErrorMessage = msg;
                        return status;
                    }
                    Progress?.Report("Submitted...");
                    ErrorHandler.OptionalLogger("JobID: " + jobId);
                    await Task.Delay(1000);  //Allow server to load job the first time.

                    while (true)
                    {
                        (OutputXML, status) = await GetXmlResult(client, jobId);
                        // Any other status means the job has not finished yet.
                        if (status == JobStatusEnum.Completed || status == JobStatusEnum.Failed)
                        {
                            return status;
                        }
                        else
                        {
                            ReportStatus();
                            // Waits five one-second steps between polls and checks the token each
                            // second, so a cancel is acted on within about a second.
                            for (var i = 0; i < 5; i++)
                            {
                                await Task.Delay(1000);
                                if (token.IsCancellationRequested)
                                {
                                    // Asks the server to cancel before returning Canceled; if that
                                    // call throws, the catch blocks return Failed instead.
                                    await CancelJob(client, jobId);
                                    return JobStatusEnum.Canceled;
                                }
                            }
                        }
                    }
                }
            }
            catch (HttpRequestException ex)
            {
                // Prefers the inner exception's message when there is one.
                ErrorMessage = ex.InnerException?.Message ?? ex.Message;
                return JobStatusEnum.Failed;
            }
            catch (Exception mex)
            {
                ErrorMessage = mex.Message;
                return JobStatusEnum.Failed;
            }
        }

        private void ReportStatus()
        {
            if(JobStatus != null)
            {
                switch(JobStatus.Status?.DisplayName)
                {
                    case "Pending":
                        Progress?.Report("Pending...");
                        break;
                    case "Running":
                        Progress?.Report("Running...");
                        break;
                }
            }
        }

        /// <summary>
        /// Posts {"xml": inputXml} to the create endpoint. A 500 returns Failed with the problem
        /// detail, and other error codes throw. A success body with validation messages returns
        /// ValidationError. Otherwise the job id from the Location header is returned with Unknown,
        /// which here means submitted.
        /// </summary>
        private async Task<(JobStatusEnum status, string jobId, string message)> CreateJob(HttpClient client, string inputXml)
        {
            var inputData = new { xml = inputXml };
            var contentString = JsonConvert.SerializeObject(inputData);
            var content = new StringContent(contentString, Encoding.UTF8, "application/json");

            var endPoint = GetFullUrl(createEndPoint);
            var response = await client.PostAsync(endPoint, content);

            if(response.StatusCode == HttpStatusCode.InternalServerError)
            {
                var detail = GetProblemMessage(await response.Content.ReadAsStringAsync());
                return (JobStatusEnum.Failed, "", detail);
            }

            response.EnsureSuccessStatusCode();

            var msg = GetValidationMessage(await response.Content.ReadAsStringAsync());
            if (!string.IsNullOrEmpty(msg))
            {
                return (JobStatusEnum.ValidationError, "", msg);
            }

            var locationHeader = response.Headers.Location.OriginalString;
            var jobStartIndex = locationHeader.LastIndexOf('/');
            // The id is the text after the last slash; for example, "jobs/abc" gives "abc".
            var jobId = locationHeader.Substring(jobStartIndex + 1);

            return (JobStatusEnum.Unknown, jobId, null);
        }

        /// <summary>
        /// Joins the entries of a validation_messages array, each preceded by a newline. Returns
        /// null when the body is empty or has no such key. A body that is not a JSON object makes
        /// the parse or cast throw, which Run turns into Failed.
        /// </summary>
        private static string GetValidationMessage(string content)
        {
            if(!string.IsNullOrEmpty(content))
            {
                var jObj = (JObject)JsonConvert.DeserializeObject(content);
                if(jObj.ContainsKey("validation_messages"))
                {
                    var validationMsgToken = jObj["validation_messages"];
                    var sb = new StringBuilder();
                    foreach(var token in validationMsgToken)
                    {
                        var str = (string)token;
                        sb.Append(Environment.NewLine);
                        sb.Append(str);
                    }

                    return sb.ToString();
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the detail field of a JSON problem body, null when the body is empty or has no
        /// detail, and the raw body when it cannot be read as a JSON object.
        /// </summary>
        private static string GetProblemMessage(string content)
        {
            try
            {
                if (!string.IsNullOrEmpty(content))
                {
                    var jObj = (JObject)JsonConvert.DeserializeObject(content);
                    if (jObj.ContainsKey("detail"))
                    {
                        return jObj["detail"].ToString();
                    }
                }
                return null;
            }
            catch
            {
                return content;
            }
        }

        private async Task CancelJob(HttpClient client, string jobId)
        {
            // Sends a cancel to the server only when StochasticServiceEndPoints accepts the create
            // endpoint; otherwise nothing is sent.
            if(StochasticServiceEndPoints.IsSimulationsEndpoint(createEndPoint))
            {
                // Builds createEndPoint followed by a slash and the job id, then sends a DELETE to
                // it.
                var endPoint = GetFullUrl(createEndPoint + "/{0}", jobId);
                var response = await client.DeleteAsync(endPoint);

                if (response.StatusCode == HttpStatusCode.InternalServerError)
                {
                    var detail = GetProblemMessage(await response.Content.ReadAsStringAsync());
                }

                response.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// A non-success reply yields a DTO holding only the job id, so the status is null and the
        /// caller keeps polling; Guid.Parse throws if the id is not a GUID.
        /// </summary>
        private async Task<JobStatusDto> GetJobStatus(HttpClient client, string jobId)
        {
            var endPoint = GetFullUrl(statusEndPoint, jobId);
            var response = await client.GetAsync(endPoint);
            
            if(response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<JobStatusDto>(response.Content.ReadAsStringAsync().Result);
            }
            return new JobStatusDto { JobId = Guid.Parse(jobId) };
        }

        /// <summary>
        /// Stores the latest status in JobStatus. A Failed job returns an XML error with Failed,
        /// and any state other than Completed returns Unknown. Only a Completed job reaches the
        /// result endpoint.
        /// </summary>
        private async Task<(string result, JobStatusEnum status)> GetXmlResult(HttpClient client, string jobId)
        {
            JobStatus = await GetJobStatus(client, jobId);
            if(JobStatus.Status?.DisplayName == "Failed")
            {
                var errMsg = "<xml><StatusFlag>0</StatusFlag><StatusMessage>" + JobStatus.Message + "</StatusMessage></xml>";
                return (errMsg, JobStatusEnum.Failed);
            }
            if(JobStatus.Status?.DisplayName != "Completed")
            {
                return ("", JobStatusEnum.Unknown);
            }

            var exponent = GetFullUrl(resultEndPoint, jobId);
            var response = await client.GetAsync(exponent);

            // Error codes throw here, so only success codes reach the switch, and a success code
            // other than 200 or 204 throws below.
            response.EnsureSuccessStatusCode();

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    var result = await response.Content.ReadAsStringAsync();
                    // The body arrives as a JSON string, which is decoded to the XML it carries.
                    return (JsonConvert.DeserializeObject<string>(result), JobStatusEnum.Completed);
                case HttpStatusCode.NoContent:
                    return (@"<xml><StatusFlag>0</StatusFlag><StatusMessage>No Content</StatusMessage></xml>", JobStatusEnum.Failed);
                default:
                    throw new Exception(string.Format("Invalid status code: {0}", response.StatusCode));
            }
        }

        /// <summary>
        /// Joins the base URL and endpoint with a slash and fills {0} with the job id when one is
        /// given; for example, base "b", "simulationsjobstatus/{0}" and id "7" give
        /// "b/simulationsjobstatus/7".
        /// </summary>
        private string GetFullUrl(string endPoint, string jobId = null)
        {
            var baseUrl = baseServiceUrl;
            if(!string.IsNullOrEmpty(jobId))
            {
                return baseUrl + "/" + string.Format(endPoint, jobId);
            }
            return baseUrl + "/" + endPoint;
        }
    }
}
