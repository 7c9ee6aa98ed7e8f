/*
 * Builds the three remote job services used by the execution layer. Each is a RequestServiceBase
 * subclass that differs only in the endpoint paths set in its Init. Every service receives the
 * same URL and progress sink that the factory was constructed with.
 */
using System;

namespace Belnevan.Client.MIL.ServiceExecutionLayer.Services
{
    internal class ServiceFactory
    {
        private readonly string _url;
        private readonly IProgress<string> _progress;

        /// <summary>
        /// A null or empty url is passed through unchanged, and the base class then uses its
        /// default address.
        /// </summary>
        public ServiceFactory(string url, IProgress<string> progress)
        {
            _url = url;
            _progress = progress;
        }

        public IStochasticService Diagnostics()
        {
            return new DiagnosticsRequestService(_url, _progress);
        }

        public IStochasticService HeteroAdjustments()
        {
            return new HeteroRequestService(_url, _progress);
        }

        public IStochasticService Simulations()
        {
            return new SimulationRequestService(_url, _progress);
        }

        /// <summary>
        /// Diagnostics jobs; the status and result templates take the job id in {0}.
        /// </summary>
        private class DiagnosticsRequestService : RequestServiceBase
        {
            public DiagnosticsRequestService(string url, IProgress<string> progress)
                : base(url, progress)
            { }

            protected override void Init()
            {
                createEndPoint = "diagnosticsjob";
                statusEndPoint = "diagnosticsjobstatus/{0}";
                resultEndPoint = "diagnosticsjobresults/{0}";
            }
        }

        private class HeteroRequestService : RequestServiceBase
        {
            public HeteroRequestService(string url, IProgress<string> progress)
                : base(url, progress)
            { }

            protected override void Init()
            {
                createEndPoint = "heteroadjustmentsjob";
                statusEndPoint = "heteroadjustmentsjobstatus/{0}";
                resultEndPoint = "heteroadjustmentsjobresults/{0}";
            }
        }

        /// <summary>
        /// Simulation jobs; when a run is cancelled, CancelJob builds its DELETE target from this
        /// create path.
        /// </summary>
        private class SimulationRequestService : RequestServiceBase
        {
            public SimulationRequestService(string url, IProgress<string> progress)
                : base(url, progress)
            { }

            protected override void Init()
            {
                createEndPoint = "simulationsjob";
                statusEndPoint = "simulationsjobstatus/{0}";
                resultEndPoint = "simulationsjobresults/{0}";
            }
        }
    }
}
