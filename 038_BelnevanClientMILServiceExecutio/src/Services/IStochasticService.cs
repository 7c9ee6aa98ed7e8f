using System.Threading.Tasks;
using System.Threading;
using Belnevan.Client.MIL.ServiceExecutionLayer.Services.DTOs;

namespace Belnevan.Client.MIL.ServiceExecutionLayer.Services
{
    /// <summary>
    /// Interface implements by a StochasticService
    /// </summary>
    public interface IStochasticService
    {

        /// <summary>
        /// Run all the stages of the Stochastic service with the provided XML and return the outcome
        /// Possible values are listed in JobStatusEnum
        /// </summary>
        Task<JobStatusEnum> Run(CancellationToken token, string xml, string userEmail);

        /// <summary>
        /// Output XML of the service that resulting from running the service
        /// </summary>
        string OutputXML { get; }

        /// <summary>
        /// Error message, may be blank or provide additional information if the service failed
        /// </summary>
        string ErrorMessage { get; }


        /// <summary>
        /// The status of the job after run, provides information about single stages of the service, iterations queued etc. 
        /// </summary>
        JobStatusDto JobStatus { get; }
    }
}
