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
        NA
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
        NextGenOptimHeteroGroup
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
