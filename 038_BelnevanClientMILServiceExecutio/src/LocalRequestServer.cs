/*
 * Runs a worker executable as a child process and feeds it jobs over a named-pipe WCF service.
 * Start checks for a runtime registry key, opens the service host on a per-instance pipe name and
 * launches the worker with that name as its argument. Jobs posted through Enqueue wait in a buffer
 * until the worker pulls one through StartProcessingNextRequest, which moves it into an in-process
 * map keyed by RenderEngineUID. Complete and Fail remove the job from that map and set its final
 * status. If the worker exits, pending jobs are failed and a new worker is started on the same
 * pipe.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using Microsoft.Win32;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading.Tasks.Dataflow;
using Solrotec.LossReserving.ML.Interface;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;

namespace Belnevan.Client.MIL.ServiceExecutionLayer
{
    internal class LocalRequestServer
    {
        private Process worker;
        private LocalWcfServer server;
        private ServiceHost host;
        /// <summary>
        /// This is 32 hex digits without hyphens, fixed for the object's lifetime, so a restarted
        /// worker connects to the same endpoint.
        /// </summary>
        private readonly string pipeName = Guid.NewGuid().ToString("N");
        private Action<bool> initCompleteCallback;

        private BufferBlock<ServiceEventData> readyQueue = new BufferBlock<ServiceEventData>();
        private ConcurrentDictionary<string, ServiceEventData> inProcess = new ConcurrentDictionary<string, ServiceEventData>();

        private string matlabVersion = "Initializing engine...";

        public bool IsReady { get; private set; }

        public LocalRequestServer()
        {
            server = new LocalWcfServer(this);
            IsReady = false;
        }

        private static bool RegistryKeyExists(string subKeyPath)
        {
            using (var localKey = Registry.LocalMachine.OpenSubKey(subKeyPath))
            {
                return localKey != null;
            }
        }

        public void Start(Action<bool> matlabInitComplete)
        {
            initCompleteCallback = matlabInitComplete;

            try
            {
                // Without this registry key no server or worker starts, the init callback is not
                // invoked and IsReady stays false.
                if (false == RegistryKeyExists(@"SOFTWARE\MathWorks\MATLAB Runtime\9.9"))
                {
                    return;
                }

                StartServer();
                StartWorker();
            }
            catch (Exception e)
            {
                ErrorHandler.Log("Error starting Matlab worker: ", e);
            }
        }

        private void StartServer()
        {
            if (host != null)
            {
                host.Close();
            }

            var endpoint = new ServiceEndpoint(ContractDescription.GetContract(typeof(IWcfOperationRequestSource)))
            {
                // A receive timeout of int.MaxValue milliseconds is about 24.8 days, so idle
                // connections stay open; messages up to int.MaxValue bytes are accepted.
                Binding = new NetNamedPipeBinding
                {
                    ReceiveTimeout = TimeSpan.FromMilliseconds(int.MaxValue),
                    MaxReceivedMessageSize =  int.MaxValue,
                },
                Address = new EndpointAddress("net.pipe://localhost/" + pipeName)
            };

            host = new ServiceHost(server);
            host.AddServiceEndpoint(endpoint);
            host.Open();
        }

        private void StartWorker()
        {
            var currentDir = Path.GetDirectoryName(Path.GetFullPath(Process.GetCurrentProcess().MainModule.FileName));
            worker = new Process()
            {
                StartInfo = new ProcessStartInfo(Path.Combine(currentDir, $"Solrotec.LossReserving.ML.Worker.exe"), pipeName)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true
                },

                EnableRaisingEvents = true
            };

            // Exited is raised only because EnableRaisingEvents is set above.
            worker.Exited += OnWorkerExited;
            worker.Start();
        }

        private void OnWorkerExited(object sender, EventArgs e)
        {
            ErrorHandler.Log($"Worker exited with code {worker.ExitCode}", "OnWorkerExited");

            //fail pending requests if any
            foreach (var id in inProcess.Keys.ToArray())
            {
                ServiceEventData data;
                // The keys are copied first and each removal is checked, so an entry that Complete
                // or Fail removes at the same time is not failed twice.
                if (inProcess.TryRemove(id, out data))
                {
                    data.UpdateStatus("Worker crashed", ModelStatusType.FAILED);
                }
            }

            // The worker restarts with the same pipe name; requests still waiting in readyQueue
            // stay queued for the new worker.
            StartWorker();
        }

        public void Enqueue(ServiceEventData request)
        {
            readyQueue.Post(request);
        }

        public ServiceEventData StartProcessingNextRequest()
        {
            try
            {
                // Blocks for up to one minute waiting for a job; on timeout null is returned, and
                // LocalWcfServer passes that to the worker as no request.
                var request = readyQueue.Receive(TimeSpan.FromMinutes(1));

                //move to processing
                inProcess.AddOrUpdate(request.RenderEngineUID, request, (s, data) => data);
                request.UpdateStatus("Processing", ModelStatusType.RUNNING);
                return request;
            }
            catch (TimeoutException)
            {
                return null;
            }
        }

        public void Complete(string id, IDataBag dataBag)
        {
            ServiceEventData s_request;
            // Unknown ids are ignored, such as jobs already failed after a worker exit.
            if (inProcess.TryRemove(id, out s_request))
            {
                string outputXml;
                if (dataBag.TryGetObject<string>("xml", out outputXml))
                {
                    s_request.OutputXML = outputXml;
                }
                else
                {
                    s_request.Output = dataBag;
                }
                s_request.UpdateStatus("Completed", ModelStatusType.COMPLETE);
            }
        }

        public void Fail(string id, string error)
        {
            ServiceEventData s_request;
            if (inProcess.TryRemove(id, out s_request))
            {
                s_request.UpdateStatus(error, ModelStatusType.FAILED);
            }
        }

        public void UpdateStatus(string id, int percent, string status)
        {
        }

        public void NotifyWorkerReady(string version)
        {
            matlabVersion = version;
            IsReady = true;

            // The callback fires once, on the first readiness report; it is then cleared, so later
            // worker restarts only refresh the version and IsReady.
            if (initCompleteCallback != null)
            {
                initCompleteCallback(true);
                initCompleteCallback = null;
            }
        }

        public string GetRuntimeVersion()
        {
            return matlabVersion;
        }

        public IEnumerable<ServiceEventData> GetPendingRequests()
        {
            return inProcess.Values.ToList();
        }
    }
}
