// Stand-in for the remote stochastic-model web service (https://stochastic-models.example/api), which
// can't be had. It serves, on http://127.0.0.1:<port>/api, the routes 038's RequestServiceBase calls
// for the job families diagnostics, simulations and heteroadjustments:
//   POST   <family>job               {"xml": "<input>"} -> 201, Location: .../<family>job/<job id>
//   GET    <family>jobstatus/<id>    the job's status: Pending, Running, Completed, Failed or Canceled
//   GET    <family>jobresults/<id>   the result XML of a completed job, as a JSON string
//   DELETE <family>job/<id>          cancels a job that has not finished
// A job waits its queue time (Pending), then runs its input through the engine's RunService, here the
// RVM engine stand-in of 018/stubs, under the service of its family. A reply with StatusFlag 1 is the
// job's result; otherwise the job fails with the engine's message.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RVMService;

namespace StochasticModelServer
{
    public sealed class StochasticModelService : IDisposable
    {
        private static readonly Regex Route = new Regex(
            @"^/api/(diagnostics|simulations|heteroadjustments)job(status|results)?(?:/([^/]+))?/?$", RegexOptions.IgnoreCase);

        private readonly HttpListener _listener = new HttpListener();
        private readonly TimeSpan _queueTime;
        private readonly ConcurrentDictionary<Guid, Job> _jobs = new ConcurrentDictionary<Guid, Job>();
        private readonly object _engineLock = new object();
        private IRVM _engine;

        public StochasticModelService(int port, TimeSpan queueTime)
        {
            _queueTime = queueTime;
            BaseUrl = "http://127.0.0.1:" + port + "/api";
            _listener.Prefixes.Add(BaseUrl + "/");
        }

        public string BaseUrl { get; }

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    continue;
                }
                var _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var match = Route.Match(context.Request.Url.AbsolutePath);
                var method = context.Request.HttpMethod;
                if (!match.Success)
                {
                    Reply(response, HttpStatusCode.NotFound);
                    return;
                }

                var family = match.Groups[1].Value.ToLowerInvariant();
                var kind = match.Groups[2].Value.ToLowerInvariant();
                var idText = match.Groups[3].Value;
                if (kind == "" && idText == "" && method == "POST")
                {
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        body = reader.ReadToEnd();
                    Create(response, family, body);
                    return;
                }

                if (!Guid.TryParse(idText, out var id) || !_jobs.TryGetValue(id, out var job) || job.Family != family)
                {
                    Reply(response, HttpStatusCode.NotFound);
                    return;
                }

                if (kind == "status" && method == "GET")
                    Reply(response, HttpStatusCode.OK, JsonConvert.SerializeObject(job.StatusDto()));
                else if (kind == "results" && method == "GET")
                {
                    var result = job.Result;
                    if (result == null)
                        Reply(response, HttpStatusCode.NoContent);
                    else
                        Reply(response, HttpStatusCode.OK, JsonConvert.SerializeObject(result));
                }
                else if (kind == "" && method == "DELETE")
                {
                    job.Cancel();
                    Reply(response, HttpStatusCode.NoContent);
                }
                else
                    Reply(response, HttpStatusCode.MethodNotAllowed);
            }
            catch (Exception ex)
            {
                Reply(response, HttpStatusCode.InternalServerError, JsonConvert.SerializeObject(new { detail = ex.Message }));
            }
        }

        /// <summary>
        /// Accepts a job whose body carries its input XML; a body without one, or with input that is
        /// not XML, is answered with validation messages and no job.
        /// </summary>
        private void Create(HttpListenerResponse response, string family, string body)
        {
            string xml = null;
            string problem = null;
            try
            {
                xml = (string)JObject.Parse(body)["xml"];
                if (string.IsNullOrWhiteSpace(xml))
                    problem = "The job has no input XML.";
                else
                    XElement.Parse(xml);
            }
            catch (Exception ex)
            {
                problem = "The job's input is not readable: " + ex.Message;
            }

            if (problem != null)
            {
                Reply(response, HttpStatusCode.OK, JsonConvert.SerializeObject(new { validation_messages = new[] { problem } }));
                return;
            }

            var job = new Job(Guid.NewGuid(), family, xml);
            _jobs[job.Id] = job;
            Task.Run(() => Run(job));
            response.Headers["Location"] = BaseUrl + "/" + family + "job/" + job.Id;
            Reply(response, HttpStatusCode.Created);
        }

        private async Task Run(Job job)
        {
            try
            {
                await Task.Delay(_queueTime, job.Canceled);
            }
            catch (TaskCanceledException)
            {
                return;
            }

            if (!job.Begin())
                return;

            try
            {
                string reply;
                lock (_engineLock)
                {
                    _engine = _engine ?? new LossReservingIRVM.LossReservingIRVM();
                    reply = _engine.RunService(job.Xml, "<xml><ServiceName>" + job.Service + "</ServiceName></xml>");
                }

                if (!string.IsNullOrEmpty(reply) && reply.Contains("<StatusFlag>1</StatusFlag>"))
                    job.Complete(reply);
                else
                    job.Fail(StatusMessage(reply) ?? "The engine gave no result for " + job.Service + ".");
            }
            catch (Exception ex)
            {
                job.Fail(ex.GetBaseException().Message);
            }
        }

        private static string StatusMessage(string reply)
        {
            try
            {
                var message = XElement.Parse(reply).Element("StatusMessage");
                return string.IsNullOrEmpty(message?.Value) ? null : message.Value;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static void Reply(HttpListenerResponse response, HttpStatusCode status, string json = null)
        {
            try
            {
                response.StatusCode = (int)status;
                if (json != null)
                {
                    var bytes = Encoding.UTF8.GetBytes(json);
                    response.ContentType = "application/json; charset=utf-8";
                    response.ContentLength64 = bytes.Length;
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                response.Close();
            }
            catch (Exception)
            {
                // The client went away; nothing to answer.
            }
        }

        /// <summary>
        /// One job and its state. The state names and values are the service's job states.
        /// </summary>
        private sealed class Job
        {
            private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
            private readonly object _lock = new object();
            private string _state = "Pending";
            private string _message;

            public Job(Guid id, string family, string xml)
            {
                Id = id;
                Family = family;
                Xml = xml;
            }

            public Guid Id { get; }
            public string Family { get; }
            public string Xml { get; }
            public string Result { get; private set; }
            public CancellationToken Canceled => _cancel.Token;

            /// <summary>The engine service a job of this family runs.</summary>
            public string Service =>
                Family == "diagnostics" ? "RvmDiagnostics" : Family == "simulations" ? "RvmBootstrap" : "OptimHeteroGroup";

            public bool Begin() => Move("Pending", "Running", null);
            public void Complete(string result) { lock (_lock) { if (Move("Running", "Completed", null)) Result = result; } }
            public void Fail(string message) => Move("Running", "Failed", message);

            public void Cancel()
            {
                if (Move("Pending", "Canceled", "Canceled") || Move("Running", "Canceled", "Canceled"))
                    _cancel.Cancel();
            }

            private bool Move(string from, string to, string message)
            {
                lock (_lock)
                {
                    if (_state != from)
                        return false;
                    _state = to;
                    _message = message;
                    return true;
                }
            }

            public object StatusDto()
            {
                lock (_lock)
                {
                    return new
                    {
                        Id = Id,
                        JobId = Id,
                        Status = new { Value = Array.IndexOf(States, _state), DisplayName = _state },
                        Message = _message,
                        IncrementalsUrl = (string)null,
                        JobShortName = Family + "-" + Id.ToString("N").Substring(0, 8),
                    };
                }
            }

            private static readonly string[] States = { "NotSet", "Pending", "Running", "Failed", "Canceled", "Completed" };
        }
    }
}
