/*
 * Outcomes that IStochasticService.Run reports for a whole run.
 */
namespace Belnevan.Client.MIL.ServiceExecutionLayer.Services
{
    public enum JobStatusEnum
    {
        /// <summary>
        /// First member, so a default JobStatusEnum value is Unknown.
        /// </summary>
        Unknown,

        Completed,

        Canceled,

        Failed,

        ValidationError
    }
}
