/*
 * Wraps an HTTP job service over one HttpClient held by the instance, with every URL built by
 * GetFullUrl from the base address and an endpoint template. Diagnostics, Hetero and Create post
 * the input XML. Status, Result and Cancel take the id returned by CreateJob, so a caller creates
 * a job first and then polls GetJobInfo, fetches GetXmlResult or calls CancelJob. Failed responses
 * become exceptions carrying the response body, except that CreateJob returns the body whatever
 * the status and GetJobInfo returns an Unknown placeholder.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Belnevan.Client.Common;

namespace Belnevan.Client.MIL.ServiceExecutionLayer
{
    /// <summary>
    /// Shape of the JSON body that GetJobInfo deserializes from the Status endpoint; Json.NET fills
    /// the properties by name.
    /// </summary>
    public class JobInfo
    {
        public string JobId { get; set; }
        public string User { get; set; }
        public string StateAsString { get; set; }
        public string Message { get; set; }
        public DateTime CreatedTimeStamp { get; set; }
        public DateTime UpdatedTimeStamp { get; set; }
    }

    class RemoteRequestServer
    {
        private readonly string baseServiceUrl;
        private readonly HttpClient client;

        /// <summary>
        /// Used as the base address when the constructor receives a null or empty url.
        /// </summary>
        private readonly string defaultServiceUrl = @"https://jobs-service.example/api/StochasticWebApi";
        private readonly string createEndPoint = "Create";
        /// <summary>
        /// GetFullUrl fills the {0} in these job templates with the job id.
        /// </summary>
        private readonly string statusEndPoint = "Status?jobId={0}";
        private readonly string resultEndPoint = "Result?jobId={0}";
        private readonly string cancelEndPoint = "Cancel?jobId={0}";
        private readonly string diagEndPoint = "Diagnostics";
        private readonly string heteroEndPoint = "Hetero";
        public RemoteRequestServer(string url)
        {
            baseServiceUrl = string.IsNullOrEmpty(url) ? defaultServiceUrl : url;
            // One client per instance, shared by every request below.
            client = new HttpClient();
        }

        public async Task<string> RunDiagnostics(string inputXml)
        {
            var strContent = new StringContent(inputXml, Encoding.UTF8, "application/xml");

            var uri = GetFullUrl(diagEndPoint);
            var response = await client.PostAsync(uri, strContent);
            var responseString = response.Content.ReadAsStringAsync().Result;

            if (!response.IsSuccessStatusCode)
            {
                // The response body, read before the status check, becomes the exception message.
                throw new Exception(responseString);
            }
            return responseString;
        }

        public async Task<string> RunHetero(string inputXml)
        {
            var strContent = new StringContent(inputXml, Encoding.UTF8, "application/xml");

            var uri = GetFullUrl(heteroEndPoint);
            var response = await client.PostAsync(uri, strContent);
            var responseString = response.Content.ReadAsStringAsync().Result;

            if (!response.IsSuccessStatusCode)
            {
                throw new Exception(responseString);
            }
            return responseString;
        }

        public async Task<string> CreateJob(string inputXml)
        {
            var strContent = new StringContent(inputXml, Encoding.UTF8, "application/xml");

            var uri = GetFullUrl(createEndPoint);
            var response = await client.PostAsync(uri, strContent);
            // The body is returned as the job id without checking the status code.
            var jobId = response.Content.ReadAsStringAsync().Result;
            return jobId;
        }

        public async Task<JobInfo> GetJobInfo(string jobId)
        {
            var uri = GetFullUrl(statusEndPoint, jobId);
            var response = await client.GetAsync(uri);
            if (response.IsSuccessStatusCode)
            {
                var info = JsonConvert.DeserializeObject<JobInfo>(response.Content.ReadAsStringAsync().Result);
                return info;
            }
            // A non-success status yields a placeholder carrying the requested id and state
            // "Unknown" rather than an exception.
            return new JobInfo { JobId = jobId, StateAsString = "Unknown" };
        }

        public async Task<string> GetXmlResult(string jobId)
        {
            var uri = GetFullUrl(resultEndPoint, jobId);

            var response = await client.GetAsync(uri);
            var xml = response.Content.ReadAsStringAsync().Result;

            if (!response.IsSuccessStatusCode)
            {
                throw new Exception(xml);
            }
            return xml;
        }

        public async Task CancelJob(string jobId)
        {
            var uri = GetFullUrl(cancelEndPoint, jobId);
            var response = await client.GetAsync(uri);
            if (false == response.IsSuccessStatusCode)
            {
                // The response body is not read; any non-success status gives this fixed message.
                throw new InvalidOperationException("Cannot cancel job");
            }
        }

        private string GetFullUrl(string endPoint, string jobId = null)
        {
            // Example: endpoint "Status?jobId={0}" and id "42" give "{base}/Status?jobId=42"; with
            // a null or empty id the endpoint is appended as is, which suits the templates that
            // have no placeholder.
            return string.IsNullOrEmpty(jobId) ? $"{baseServiceUrl}/{endPoint}" : $"{baseServiceUrl}/{string.Format(endPoint, jobId)}";
        }
    }
}
