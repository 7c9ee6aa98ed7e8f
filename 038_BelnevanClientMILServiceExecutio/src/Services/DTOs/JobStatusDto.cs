using System;

namespace Belnevan.Client.MIL.ServiceExecutionLayer.Services.DTOs
{
    /// <summary>
    /// Job Status
    /// </summary>
    public class JobStatusDto
    {
        /// <summary>
        /// Id of job status
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        ///  Id of Simulation Job
        /// </summary>
        public Guid JobId { get; set; }

        /// <summary>
        /// Status of the Job
        /// </summary>
        public JobStatusStateDto Status { get; set; }

        /// <summary>
        /// Message, may need to ignore long term
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Incremental Url
        /// </summary>
        public string IncrementalsUrl { get; set; }

        /// <summary>
        /// Short Name of the Simulation Job
        /// </summary>
        public string JobShortName { get; set; }
    }

    /// <summary>
    /// Job Status enum
    /// </summary>
    public class JobStatusStateDto
    {
        /// <summary>
        /// Default NotSet Strings
        /// </summary>
        public const string NotSet = "NotSet";
        /// <summary>
        /// Status names shared by this class and the service payload; a status is matched by
        /// comparing DisplayName against these strings, not by Value.
        /// </summary>
        public const string Pending = "Pending";
        public const string Running = "Running";
        public const string Failed = "Failed";
        public const string Canceled = "Canceled";
        public const string Completed = "Completed";


        /// <summary>
        /// Constructor
        /// </summary>
        public JobStatusStateDto()
        {
            // A freshly created or deserialized state with no status fields reads as NotSet with
            // Value 0 rather than a null DisplayName.
            Value = 0;
            DisplayName = JobStatusStateDto.NotSet;
        }

        /// <summary>
        /// Value of the enum
        /// </summary>
        public int Value { get; set; }

        /// <summary>
        /// Display name of the state
        /// </summary>
        public string DisplayName { get; set; }
    }
}
