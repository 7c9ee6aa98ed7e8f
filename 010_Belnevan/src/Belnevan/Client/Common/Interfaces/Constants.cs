using System;

namespace Belnevan.Client.Common.Interfaces
{
    /// <summary>
    /// Enum for Model Status Type.
    /// </summary>
    public enum ModelStatusType
    {
        /// <summary>
        /// No values are given, so QUEUED is 0 and each later member is one higher; inserting or
        /// reordering members renumbers those after it.
        /// </summary>
        QUEUED,
        EXECUTING,
        EXECUTION_STATUS_MSG,
        EXECUTION_ERROR,
        EXECUTION_SUCCESSFUL,
        EXECUTION_CANCELED,
        PARSING_ERROR,
        NA,

        // The names the other parts (013, 031, 038) report and wait for. Where a name means a
        // state above, it takes that state's value, so a status reported under one name is
        // recognised under the other (038 reports COMPLETE and waits for Complete).
        READY = QUEUED,
        Idle = QUEUED,
        Initial = QUEUED,
        RUNNING = EXECUTING,
        PROCESSING = EXECUTING,
        Processing = EXECUTING,
        COMPLETE = EXECUTION_SUCCESSFUL,
        Complete = EXECUTION_SUCCESSFUL,
        Completed = EXECUTION_SUCCESSFUL,
        Success = EXECUTION_SUCCESSFUL,
        FAILED = EXECUTION_ERROR,
        Failed = EXECUTION_ERROR,
        Failure = EXECUTION_ERROR,
        Error = EXECUTION_ERROR,
        CANCELED = EXECUTION_CANCELED,
        Cancel = EXECUTION_CANCELED,
        Aborted = EXECUTION_CANCELED,

        // States of their own: starting up, reading inputs, being cancelled, and the status a
        // service request holds before its first report.
        Initializing = NA + 1,
        Extracting,
        Aborting,
        ModelComplete
    }

    /// <summary>
    /// Enum for Model Type.
    /// </summary>
    public enum ModelType
    {
        /// <summary>
        /// Implicit numbering applies here too, with RvmDiagnostics as 0.
        /// </summary>
        RvmDiagnostics,
        RvmBootstrap,
        OptimHeteroGroup,
        MackSimulation,
        NextGenSimulation,
        MackDiagnostics,
        NextGenDiagnostics,
        NextGenOptimHeteroGroup,

        // The models that 039 builds requests for.
        Bootstrap,
        Mack,
        Diagnostics,
        Heteroscedastic,
        NextGenSim,
        FutureModel1,
        FutureModel2
    }

    /// <summary>
    /// Enum for getting Upper or Lower percentils of a modeling parameter for simulation.
    /// </summary>
    public enum PercentilType
    {
        /// <summary>
        /// UPPER is 0, the default value of this enum.
        /// </summary>
        UPPER,
        LOWER
    }
}
