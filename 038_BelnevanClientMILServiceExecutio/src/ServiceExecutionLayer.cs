/*
 * Runs named services either on a local request server, where the desktop path queues the work, or
 * on a remote server, where the call awaits a service object chosen by the service name. Each
 * request travels as a ServiceEventData that carries the completion callback, the input and output
 * XML, and the status updates. The local server must be created by InitializeMatlabRuntime before
 * any local execution, status query or compilation. XmlDataBag holds a payload either as raw XML
 * text or as parsed section dictionaries, and setting one form clears the other. It also keeps a
 * case-insensitive table of extra objects.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel.Description;
using System.Threading;
using System.Threading.Tasks;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Belnevan.Client.MIL.ServiceExecutionLayer.Services;

namespace Belnevan.Client.MIL.ServiceExecutionLayer
{
    public class ServiceExecution : IServiceEngine
    {
        #region Private Variables

        /// <summary>
        /// Backing field for RVMSite; UpdateSiteFromLicense resets it to empty and then fills it
        /// from the license's SimServer value when one exists.
        /// </summary>
        private string _RVMSite;
        /// <summary>
        /// Stays null until InitializeMatlabRuntime runs, so local-only members dereference it and
        /// depend on that call having happened.
        /// </summary>
        private LocalRequestServer localServer;
        public CredentialCache Credentials;

        /// <summary>
        /// communications between client and (local or remote) server running Service
        /// </summary>
        private SynchronizedDictionary<string, CommunicationsBase> RemoteCommConnections;

        #endregion

        #region IServiceEngine implementation

        /// <summary>
        /// RVMSite is used to indicate which server is used for stochastic simulation
        /// </summary>
        public string RVMSite
        {
            get => _RVMSite;
            set => _RVMSite = value;
        }

        /// <summary>
        /// method for executing a service locally or through the remote server
        /// </summary>
        public async Task<bool> ExecuteService(ExecutionStatus ServiceCompletedCallback, System.Threading.CancellationToken token, IDataBag ServiceXML, string Model, string RenderEngineUID, object RenderEngineTag = null, string Descriptor = "", string Description = "", bool ExecuteLocally = true, string remoteServerUrl = null, string userEmail = null, IProgress<string> progress = null)
        {
            // Exceptions are reported below, and the method then falls through to return this
            // false value.
            var success = false;
            try
            {
                // Built before branching, so both the desktop and the remote paths report through
                // the same callback and status object.
                var sed = new ServiceEventData(ServiceCompletedCallback, Model, ServiceXML, RenderEngineUID, RenderEngineTag);
                if(ExecuteLocally)//Desktop Mode
                {
                    // Returns at once with whether the request was queued; completion arrives
                    // later through the callback. If the local server was never started, Enqueue
                    // fails, the general catch reports it, and the result is false.
                    return DesktopExecute(sed);
                }

                // Awaits the whole remote job, so the result reflects the final outcome, not just
                // acceptance.
                return await ServerExecute(remoteServerUrl, sed, token, userEmail, progress);
            }
            catch (NotImplementedException ex)
            {
                ErrorHandler.Report("This operation is not currently implemented.");
            }
            catch (Exception ex)
            {
                ErrorHandler.Report("Unspecified exception", ex);
            }

            return success;
        }
        #endregion
        #region Public Methods

      

        /// <summary>
        /// Throws if read before InitializeMatlabRuntime, because localServer is still null.
        /// </summary>
        public bool RVMReady { get { return localServer.IsReady; } }

        public string GetRuntimeVersion()
        {
            return localServer.GetRuntimeVersion();
        }

        /// <summary>
        /// Start local server for async sim execution and initialize Matlab if needed
        /// </summary>
        public void InitializeMatlabRuntime(Action<bool> matlabInitComplete)
        {
            // Only the first call creates and starts the server; later calls do nothing, and their
            // callback is never invoked.
            if (localServer == null)
            {
                localServer = new LocalRequestServer();
                localServer.Start(matlabInitComplete);
            }
        }

        /// <summary>
        /// method for cancelling a service running on a remote connection
        /// </summary>
        /// <param name="RenderID">key of the remote connection running the service</param>
        public bool ExecuteCancel(string RenderID)
        {
            try
            {
                // Unknown IDs fall through to return false. The stored connection is cast to
                // ServerComm, and a connection of any other type makes the cast throw, which is
                // reported and also yields false.
                if(RemoteCommConnections.ContainsKey(RenderID))
                {
                    return ((ServerComm)RemoteCommConnections[RenderID]).CancelService();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Report("Unspecified execption", ex);
            }
            return false;
        }

        public List<InternalStatus> GetExecutionStatus()
        {
            var retValue = new List<InternalStatus>();
            try
            {
                // Remote connections keep their own ExecuteLocally flag, while the local pending
                // requests below are always reported as local.
                foreach (var kv in RemoteCommConnections)
                {
                    var st = "";
                    // Only the newest status message is shown; with none, the text stays empty.
                    if (kv.Value.ServiceData.StatusMessages.Count > 0)
                        st = kv.Value.ServiceData.StatusMessages[kv.Value.ServiceData.StatusMessages.Count - 1];
                    var stat = new InternalStatus(kv.Value.ServiceData.RenderEngineUID, kv.Value.ServiceData.Status, st, kv.Value.ServiceData.ExecuteLocally);
                    retValue.Add(stat);
                }

                foreach (var kv in localServer.GetPendingRequests())
                {
                    var st = "";
                    if (kv.StatusMessages.Count > 0)
                        st = kv.StatusMessages[kv.StatusMessages.Count - 1];
                    var stat = new InternalStatus(kv.RenderEngineUID, kv.Status, st, true);
                    retValue.Add(stat);
                }
                // If either loop throws, the catch still returns the entries gathered up to that
                // point.
                return retValue;
            }
            catch (Exception ex)
            {
                ErrorHandler.Report("GetExecutionStatus failed", ex);
            }
            return retValue;
        }

        public bool AlwaysShowLogin { get; set; }

        #endregion

        public ServiceExecution()
        {
            RemoteCommConnections = new SynchronizedDictionary<string, CommunicationsBase>();
            AlwaysShowLogin = false;
        }

        private void UpdateSiteFromLicense()
        {
            _RVMSite = string.Empty;
            try
            {
                var license = CommonServiceLocator.ServiceLocator.Current.GetInstance<ILicenseService>();
                if(license != null)
                {
                    // The site is set only when the SimServer feature is licensed and has a
                    // non-empty value; otherwise, and on any exception, it stays empty.
                    if(license.IsLicensed("SimServer"))
                    {
                        var value = license.GetValue("SimServer");
                        if(!string.IsNullOrEmpty(value))
                        {
                            _RVMSite = value;
                        }
                    }
                }
            }
            catch(Exception e)
            {
            }
        }

        private async Task<bool> ServerExecute(string remoteServerUrl, ServiceEventData sed, System.Threading.CancellationToken token, string userEmail, IProgress<string> progress)
        {
            // Input that did not validate is never sent, and the method returns false.
            if(sed.InputStatus == ServiceEventData.InputStatusFlag.InputCorrect)
            {
                var factory = new ServiceFactory(remoteServerUrl, progress);
                // Several service names share one service kind. For example, "MackSimulation" and
                // "NextGenSimulation" both go to factory.Simulations(). Names not listed return
                // false.
                switch (sed.ServiceName)
                {
                    case "RvmDiagnostics":
                    case "MackDiagnostics":
                    case "NextGenDiagnostics":
                        return await ServiceExecute(factory.Diagnostics(), sed, token, userEmail);
                    
                    case "RvmBootstrap":
                    case "MackSimulation":
                    case "NextGenSimulation":
                        return await ServiceExecute(factory.Simulations(), sed, token, userEmail);

                    case "OptimHeteroGroup":
                    case "NextGenOptimHeteroGroup":
                        return await ServiceExecute(factory.HeteroAdjustments(), sed, token, userEmail);
                }
            }
            return false;
        }

        private async Task<bool> ServerExecuteHetero(string remoteServerUrl, ServiceEventData sed, System.Threading.CancellationToken token)
        {
            var server = new RemoteRequestServer(remoteServerUrl);
            // Sends the input XML and stores the returned XML as output, then marks the run
            // complete; no job polling or cancellation takes place here.
            sed.OutputXML = await server.RunHetero(sed.InputXML.Source);
            sed.UpdateStatus("Completed", ModelStatusType.Complete);
            return true;
        }

        private async Task<bool> ServiceExecute(IStochasticService service, ServiceEventData sed, CancellationToken token, string userEmail)
        {
            // Returns true whenever a final status has been written to sed, including cancellation
            // and failure; only Unknown or an unlisted status returns false.
            switch (await service.Run(token, sed.InputXML.Source, userEmail))
            {
                case JobStatusEnum.Canceled:
                    sed.UpdateStatus("Cancelled", ModelStatusType.Cancel);
                    return true;

                case JobStatusEnum.Failed:
                    // The service's own output is preferred. A fallback XML with StatusFlag 0 is
                    // built only when that output is empty.
                    sed.OutputXML = service.OutputXML;
                    if (string.IsNullOrEmpty(sed.OutputXML))
                    {
                        sed.OutputXML = !string.IsNullOrEmpty(service.ErrorMessage)
                            ? $"<xml><StatusFlag>0</StatusFlag><StatusMessage>{GetShortenedMessage(service.ErrorMessage)}</StatusMessage></xml>"
                            : "<xml><StatusFlag>0</StatusFlag><StatusMessage>A catastrophic failure occurred while attempting to communicate with the following service: ‘" + sed.ServiceName + "’</StatusMessage></xml>";
                    }

                    // Failure is recorded as Complete, not Error, so the failure XML built above
                    // reaches the callback as the result to display.
                    sed.UpdateStatus("Job Failed:", ModelStatusType.Complete);
                    return true;

                case JobStatusEnum.Completed:
                    sed.OutputXML = service.OutputXML;
                    sed.JobStatus = service.JobStatus;
                    sed.Output.AddObject("jobStatus", service.JobStatus);
                    sed.UpdateStatus("Completed", ModelStatusType.Complete);
                    return true;

                case JobStatusEnum.ValidationError:
                    // The error message is inserted as is, unlike the failed case, which shortens
                    // it and strips angle brackets.
                    sed.OutputXML = $"<xml><StatusFlag>0</StatusFlag><StatusMessage>{service.ErrorMessage}</StatusMessage></xml>";
                    sed.UpdateStatus("Validation Error", ModelStatusType.Complete);
                    return true;
                case JobStatusEnum.Unknown:
                default:
                    return false;
            }
        }

        /// <summary>
        /// Keeps the first line only and removes '&lt;' and '&gt;' so the text can sit inside the
        /// StatusMessage element. For example, "Timeout &lt;30s&gt;\nat ..." becomes "Timeout 30s".
        /// The caller passes only non-empty text, so ReadLine returns a line.
        /// </summary>
        private static string GetShortenedMessage(string message)
        {
            using(var rdr = new StringReader(message))
            {
                return rdr.ReadLine().Replace("<", "").Replace(">", "");
            }
        }

        private async Task<bool> ServerExecuteSimulations(string remoteServerUrl, ServiceEventData sed, System.Threading.CancellationToken token)
        {
            var server = new RemoteRequestServer(remoteServerUrl);

            var jobId = await server.CreateJob(sed.InputXML.Source);
            ErrorHandler.OptionalLogger("JobID: " + jobId);

            // Gives the new job time to register before the first status query.
            await Task.Delay(5000);

            JobInfo jobInfo = null;
            while(true)
            {
                // The first pass polls at once. Later passes wait ten one-second ticks and check
                // for cancellation on each tick, so a cancel is noticed within about a second but
                // never before the first poll.
                if(jobInfo != null)
                {
                    for(var i=0; i < 10; i++)
                    {
                        await Task.Delay(1000);
                        if(token.IsCancellationRequested)
                        {
                            // Asks the server to cancel the job, then reports Cancel, and the
                            // method still returns true.
                            await server.CancelJob(jobId);
                            sed.UpdateStatus("Cancelled", ModelStatusType.Cancel);
                            return true;
                        }
                    }
                }
                jobInfo = await server.GetJobInfo(jobId);
                // States other than Complete and Error keep the loop polling with no upper limit.
                switch (jobInfo.StateAsString)
                {
                    case "Complete":
                        sed.OutputXML = await server.GetXmlResult(jobId);
                        sed.UpdateStatus("Completed", ModelStatusType.Complete);
                        return true;
                    case "Error":
                        var msg = "Error: " + jobInfo.Message;
                        sed.UpdateStatus(msg, ModelStatusType.Error);
                        return false;
                }
            }
        }

        /// <summary>
        /// This method queues the request on the local server
        /// </summary>
        /// <returns>true if the request has been queued</returns>
        private bool DesktopExecute(ServiceEventData SED)
        {
            if (SED.InputStatus == ServiceEventData.InputStatusFlag.InputCorrect)
            {
                // Status is updated before queuing so the request shows a state while it waits in
                // the local queue.
                SED.UpdateStatus();
                localServer.Enqueue(SED);
                return true;
            }
            return false;
        }

        public async Task<string> RunCompilation(string input)
        {
            var done = false;
            string retval = null;
            // The callback fills retval and sets done. The loop below polls the flag every 200 ms,
            // so the task ends only after a Complete or Error status arrives, and other statuses
            // are ignored.
            localServer.Enqueue(new ServiceEventData(
                (string RenderEngineID, object RenderEngineTag, IDataBag results, List<string> SystemMessages, ModelStatusType Status) => {
                    if (Status == ModelStatusType.Complete)
                    {
                        retval = results.Source;
                        done = true;
                    }
                    else if (Status == ModelStatusType.Error)
                    {
                        // On error the caller gets a fixed failure XML, and the last system
                        // message, or "Unknown Error", goes to the log instead.
                        retval = "<xml><StatusFlag>0</StatusFlag><StatusMessage>Execution Error / Compilation(s) failed</StatusMessage></xml>";
                        done = true;
                        var msg = SystemMessages?.LastOrDefault() ?? "Unknown Error";
                        ErrorHandler.Log(msg, "RunCompilation");
                    }
                },
                "Compilation",
                new XmlDataBag { Source = input },
                Guid.NewGuid().ToString())
            );

            while (!done)
            {
                await Task.Delay(200);
            }
            return retval;
        }
    }

    public class XmlDataBag : IDataBag
    {
        private string _original;
        private Dictionary<string, Dictionary<string, string>> _data;
        private string _statusFlag;
        private string _statusMessage;

        public XmlDataBag()
        {
            _data = null;
            _original = null;
        }

        /// <summary>
        /// Checks only the forms already present and does not trigger parsing, so unparsed
        /// non-blank XML counts as not empty.
        /// </summary>
        public bool IsEmpty => (_data == null || _data.Count == 0) && string.IsNullOrWhiteSpace(_original);

        public Dictionary<string, Dictionary<string, string>> Data
        {
            // Parses the XML text on first access. If parsing yields null, _data stays null and
            // the next access parses again.
            get => _data ?? (_data = ParseString());
            set
            {
                if (_data == value)
                    return;
                _data = value;
                // Clearing the text makes the dictionaries the only form of the data from now on.
                _original = null;
            }
        }

        private Dictionary<string, Dictionary<string, string>> ParseString()
        {
            // Both status fields are reset before each parse so values from an earlier payload do
            // not remain.
            _statusMessage = string.Empty;
            _statusFlag = string.Empty;
            var xmlLoader = new XMLLoader();
            var data = xmlLoader.ParseInput(_original, ServiceName, includeStatus: true);
            // The Status section is removed from the returned data and kept only in the two status
            // fields. If it lacks a Flag or Message key, TryGetValue sets that field to null.
            if (data != null && data.TryGetValue("Status", out var status))
            {
                data.Remove("Status");
                status.TryGetValue("Flag", out _statusFlag);
                status.TryGetValue("Message", out _statusMessage);
            }
            return data;
        }

        public string ServiceName { get; set; }

        public string StatusFlag
        {
            get
            {
                // Forces a parse when needed. After Data has been assigned directly, no parse
                // happens, so the value comes from the last parse.
                if (_data == null)
                    _data = ParseString();
                return _statusFlag;
            }
        }

        public string StatusMessage
        {
            get
            {
                if (_data == null)
                    _data = ParseString();
                return _statusMessage;
            }
        }

        public string Source
        {
            get => _original ?? (_original = CreateXmlString());
            set
            {
                // Assigning the same string keeps the parsed cache; a different string clears it
                // so Data reparses on next access.
                if (_original == value)
                    return;
                _data = null;
                _original = value;
            }
        }

        /// <summary>
        /// Keys are case-insensitive, so "jobStatus" and "JobStatus" refer to the same entry.
        /// </summary>
        private readonly Dictionary<string, object> _objects = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public void AddObject<T>(string key, T val)
        {
            // Overwrites any existing entry with the same key.
            _objects[key] = val;
        }

        public T GetObject<T>(string key)
        {
            if (_objects.ContainsKey(key))
                return (T)_objects[key];

            return default;
        }

        public bool TryGetObject<T>(string key, out T data)
        {
#pragma warning disable CS8601 // Possible null reference assignment.
            // A missing key sets data to default(T) and returns false; a stored value of the wrong
            // type makes the cast throw instead of returning false.
            if (_objects.TryGetValue(key, out var obj))
            {
                data = (T)obj;
                return true;
            }
#pragma warning restore CS8601 // Possible null reference assignment.

            data = default;
            return false;
        }

        private string CreateXmlString()
        {
            throw new NotSupportedException();
        }
    }
}
