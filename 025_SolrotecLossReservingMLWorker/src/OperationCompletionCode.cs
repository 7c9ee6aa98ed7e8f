namespace Solrotec.LossReserving.ML.Worker
{
    /// <summary>
    /// Return codes from an operation
    /// </summary>
    public enum OperationCompletionCode
    {
        /// <summary>
        /// Completed successfully
        /// </summary>
        Success = 0,

        /// <summary>
        /// Completed with an error
        /// </summary>
        Error = 1,
    }
}
