using System;

namespace Belnevan.Client.MIL.ServiceExecutionLayer.Services
{
    /// <summary>
    /// Relative end points of the Stochastic service
    /// </summary>
    internal class StochasticServiceEndPoints
    {
        /// <summary>
        /// True if the end point belongs to the Simulations stage
        /// </summary>
        public static bool IsSimulationsEndpoint(string endpoint)
        {
            // Matches by prefix, so the status and result routes of this stage also count; a null
            // endpoint throws.
            return endpoint.StartsWith("simulationsjob", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Diagnostics stage end points
        /// </summary>
        public static class Diagnostics
        {
            /// <summary>
            /// Relative to the service base address; the status and result entries take a job id
            /// through string.Format at {0}.
            /// </summary>
            public const string CreateEndPoint = "diagnosticsjob";
            public const string StatusEndPoint = "diagnosticsjobstatus/{0}";
            public const string ResultEndPoint = "diagnosticsjobresults/{0}";
        }

        /// <summary>
        /// Hetero Adjustments stage end points
        /// </summary>
        public static class HeteroAdjustments
        {
            public const string CreateEndPoint = "heteroadjustmentsjob";
            public const string StatusEndPoint = "heteroadjustmentsjobstatus/{0}";
            public const string ResultEndPoint = "heteroadjustmentsjobresults/{0}";
        }

        /// <summary>
        /// Simulations stage end points
        /// </summary>
        public static class Simulations
        {
            /// <summary>
            /// Every route here must keep the "simulationsjob" prefix, since IsSimulationsEndpoint
            /// recognises this stage only by that prefix and none of the other stage routes may
            /// start with it.
            /// </summary>
            public const string CreateEndPoint = "simulationsjob";
            public const string StatusEndPoint = "simulationsjobstatus/{0}";
            public const string ResultEndPoint = "simulationsjobresults/{0}";
        }
    }
}
