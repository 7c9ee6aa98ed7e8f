/*
 * Runs model requests against an HTTP service on the loopback address, each test starting its own
 * server on a free port and pointing the request at it through remoteServerUrl. The first two
 * tests use StochasticModelService, one through a queued request context and one through
 * ServiceRequests.Instance. The third serves the job, status and result routes itself with an
 * HttpListener so it controls each answer. StatusLog gathers the callbacks, and End waits for the
 * final status.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Belnevan.Client.Common.Interfaces;
using Belnevan.Client.MIL.ServiceExecutionLayer;
using Belnevan.Client.MIL.ServiceRequestLayer;
using Newtonsoft.Json;
using StochasticModelServer;
using Xunit;

namespace Belnevan.Client.MIL.Tests
{
    /// <summary>
    /// Model runs on the remote stochastic-model service, pointed at 127.0.0.1 by the request's
    /// remoteServerUrl.
    /// </summary>
    public class RemoteJobTests
    {
        /// <summary>
        /// A three by three cumulative triangle written row by row, with rows split by semicolons,
        /// values by commas and NaN for unknown cells, plus three exposure and three development
        /// periods and 500 simulations.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> ProjectData() =>
            new Dictionary<string, Dictionary<string, string>>
            {
                ["ProjectLevel"] = new Dictionary<string, string> { ["nExpoPeriods"] = "3", ["nDevlPeriods"] = "3", ["nSimulations"] = "500" },
                ["segment-1"] = new Dictionary<string, string> { ["SheetName"] = "Paid", ["Paid_CumTri"] = "100,150,165;110,176,NaN;120,NaN,NaN" },
            };

        /// <summary>
        /// A combined run as the queued request context builds it: the engine's error comes back
        /// from the server as the run's status.
        /// </summary>
        [Fact]
        public async Task AQueuedModelRunEndsWithTheServicesAnswer()
        {
            using (var server = new StochasticModelService(LocalWorker.FreePort(), TimeSpan.Zero))
            {
                server.Start();
                var log = new StatusLog();
                var context = ServiceRequestContext.CreateContext(false);
                // OnError throws, so if the request's error action is invoked the test fails with
                // that exception instead of waiting for an end status.
                await context.Add(new ServiceRequest(log.Callback, CancellationToken.None, ProjectData(), ModelType.Bootstrap, Guid.NewGuid().ToString("N"),
                    remoteServerUrl: server.BaseUrl) { OnError = () => throw new InvalidOperationException("the run was refused") });

                await context.Execute();

                // A run whose model fails on the server still ends as Completed; the failure is
                // carried in a StatusFlag of 0 and in the status message.
                Assert.Equal(ModelStatusType.Completed, log.End());
                Assert.Equal("0", log.Results.StatusFlag);
                Assert.Contains("'RunService' needs the compiled MATLAB engine", log.Results.StatusMessage);
            }
        }

        [Fact]
        public async Task ACancelledSimulationStopsItsJob()
        {
            // The server's second argument is five minutes here against zero above, and the token
            // cancels itself after two seconds.
            using (var server = new StochasticModelService(LocalWorker.FreePort(), TimeSpan.FromMinutes(5)))
            using (var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(2)))
            {
                server.Start();
                var log = new StatusLog();
                var watch = Stopwatch.StartNew();

                Assert.True(await ServiceRequests.Instance.ExecuteService(new ServiceRequest(log.Callback, cancel.Token, ProjectData(), ModelType.Mack,
                    Guid.NewGuid().ToString("N"), remoteServerUrl: server.BaseUrl)));

                Assert.Equal(ModelStatusType.Cancel, log.End());
                Assert.Contains("Cancelled", log.Messages);
                // Ending within 30 seconds shows that the cancellation, not the job, ended the
                // run.
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30));
            }
        }

        /// <summary>
        /// A status request that fails is polled again, and the result, a JSON string, is decoded.
        /// </summary>
        [Fact]
        public async Task AFailedStatusRequestIsPolledAgainAndTheResultIsDecoded()
        {
            // The result holds a line break and quoted text, so escaping in its JSON-encoded form
            // is exercised on the way back.
            const string result = "<xml>\n<StatusFlag>1</StatusFlag><LOB0001_SheetName>Paid \"A\"</LOB0001_SheetName></xml>";
            var port = LocalWorker.FreePort();
            var statusCalls = 0;
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/api/");
                listener.Start();
                // Serves requests on a pool thread: the job route answers 201 with a Location for
                // the new job, the status route fails with 503 on its first call and reports
                // Completed on later ones, and any other path returns the result as a JSON string.
                Task.Run(() =>
                {
                    while (listener.IsListening)
                    {
                        var context = listener.GetContext();
                        var path = context.Request.Url.AbsolutePath;
                        var body = "";
                        if (path.EndsWith("/diagnosticsjob"))
                        {
                            context.Response.StatusCode = 201;
                            context.Response.Headers["Location"] = "http://127.0.0.1:" + port + "/api/diagnosticsjob/" + Guid.NewGuid();
                        }
                        else if (path.Contains("/diagnosticsjobstatus/"))
                        {
                            // Interlocked is used because the count is raised on the serving
                            // thread and read on the test thread.
                            if (Interlocked.Increment(ref statusCalls) == 1)
                                context.Response.StatusCode = 503;
                            else
                                body = "{\"Status\":{\"Value\":5,\"DisplayName\":\"Completed\"}}";
                        }
                        else
                            body = JsonConvert.SerializeObject(result);
                        // The created and 503 answers go out with an empty body.
                        var bytes = Encoding.UTF8.GetBytes(body);
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                });
                var log = new StatusLog();

                Assert.True(await new ServiceExecution().ExecuteService(log.Callback, CancellationToken.None, new XmlDataBag { Source = "<xml><LOB0001_SheetName>Paid</LOB0001_SheetName></xml>" },
                    "RvmDiagnostics", Guid.NewGuid().ToString("N"), ExecuteLocally: false, remoteServerUrl: "http://127.0.0.1:" + port + "/api"));

                Assert.Equal(ModelStatusType.Completed, log.End());
                // Exactly one failed status poll followed by one that reported completion.
                Assert.Equal(2, statusCalls);
                Assert.Equal("1", log.Results.StatusFlag);
                // The segment group is keyed lob0001 in lower case, and the quotes survive
                // decoding.
                Assert.Equal("Paid \"A\"", log.Results.Data["lob0001"]["LOB0001_SheetName"]);
            }
        }
    }
}
