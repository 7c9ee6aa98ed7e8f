using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Belnevan.Client.MIL.ServiceExecutionLayer;

namespace Belnevan.Client.MIL.ServiceRequestLayer
{
    /// <summary>
    /// The one entry point for model runs: builds the engine input and hands it to the service
    /// engine, which runs it on the local worker or on the remote stochastic-model service.
    /// </summary>
    public sealed class ServiceRequests
    {
        /// <summary>
        /// Status callback of a request, called with each status the engine reports.
        /// </summary>
        public delegate void ServiceStatus(string RenderEngineID, object RenderEngineTag, IDataBag results, List<string> SystemMessages, ModelStatusType Status = ModelStatusType.NA);

        /// <summary>
        /// The key under which the project-level values sit beside the segments.
        /// </summary>
        private const string ProjectLevelLabel = "ProjectLevel";

        private readonly IServiceEngine _engine;

        /// <summary>
        /// Starts the local engine on first use, so local jobs can be queued from then on.
        /// </summary>
        ServiceRequests()
        {
            _engine = new ServiceExecution();
            _engine.InitializeMatlabRuntime(ready => { });
        }

        public static ServiceRequests Instance { get { return _instance.Value; } }

        static readonly Lazy<ServiceRequests> _instance = new Lazy<ServiceRequests>(() => new ServiceRequests());

        /// <summary>
        /// Generates the input XML of the request's model (the project-level tags, then each
        /// segment's tags under its LOB prefix) and runs it where the request says.
        /// </summary>
        public Task<bool> ExecuteService(ServiceRequest request)
        {
            try
            {
                request.SelectedProjectData.TryGetValue(ProjectLevelLabel, out var projectData);
                projectData = projectData ?? new Dictionary<string, string>();
                var generator = new XMLGenerator();
                var xml = new StringBuilder("<xml>");
                xml.Append(generator.GenerateXML(projectData, null, request.Service, request.ExecuteLocally));
                var segmentIndex = 1;
                foreach (var segment in request.SelectedProjectData.Where(s => s.Key != ProjectLevelLabel))
                {
                    xml.Append(generator.GenerateXML(projectData, segment.Value, request.Service, request.ExecuteLocally, false, Utilities.CreateLOBPrefix(segmentIndex++)));
                }
                xml.Append("</xml>");

                return _engine.ExecuteService(new ExecutionStatus(request.ServiceCallback), request.Token, new XmlDataBag { Source = xml.ToString() },
                    GetServiceName(request.Service), request.RenderEngineUID, request.RenderEngineTag, request.Descriptor, request.Description,
                    request.ExecuteLocally, request.RemoteServerUrl);
            }
            catch (Exception ex)
            {
                ErrorHandler.Report("Failed to request the " + request.Service + " service", ex);
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Queues one operation of the local worker (MackFit, HayneFit, HayneSim, ...) with its
        /// arguments; the callback reports its progress and result.
        /// </summary>
        public Task<bool> ExecuteJob(CancellationToken token, string operation, IDataBag args, string renderId, ExecutionStatus callback)
        {
            return _engine.ExecuteService(callback, token, args, operation, renderId);
        }

        public string GetRuntimeVersion()
        {
            return _engine.GetRuntimeVersion();
        }

        /// <summary>
        /// The engine's service name of a model: the models this layer builds requests for map onto
        /// the services they run as (a combined Bootstrap and Mack run is the NextGen simulation, a
        /// combined diagnostics run the NextGen diagnostics).
        /// </summary>
        private static string GetServiceName(ModelType model)
        {
            switch (model)
            {
                case ModelType.Diagnostics:     return ModelType.RvmDiagnostics.ToString();
                case ModelType.Bootstrap:       return ModelType.RvmBootstrap.ToString();
                case ModelType.Heteroscedastic: return ModelType.OptimHeteroGroup.ToString();
                case ModelType.Mack:            return ModelType.MackSimulation.ToString();
                case ModelType.NextGenSim:      return ModelType.NextGenSimulation.ToString();
                case ModelType.FutureModel1:    return ModelType.MackDiagnostics.ToString();
                case ModelType.FutureModel2:    return ModelType.NextGenDiagnostics.ToString();
                default:                        return model.ToString();
            }
        }
    }
}
