using Solrotec.LossReserving.ML.Interface;
namespace Solrotec.LossReserving.ML.Worker
{
    /// <summary>
    /// Channel responsible for handling incoming messages
    /// </summary>
    internal interface IOperationRequestSource
    {
        /// <summary>
        /// Returns null when nothing is available; check Completed to tell that apart from the end.
        /// </summary>
        IRequest GetNextRequest();

        bool Completed { get; }
    }
}
