/*
 * Asks the client whether a batch job, identified by a database id and a Guid job id, has been
 * cancelled, and returns that boolean. Execute logs the start, awaits the client, then logs the
 * answer and returns it. A thrown exception is logged with the correlation id and rethrown, so a
 * failed check surfaces as an exception rather than as false.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    public class IsBatchJobCancelledCommandArgs : CommandArgs
    {
        public int DatabaseId { get; set; }
        /// <summary>
        /// The job is keyed by Guid while the database is keyed by int; both go to the client
        /// unchanged.
        /// </summary>
        public Guid BatchJobId { get; set; }
    }
    public class IsBatchJobCancelledCommand : ZentaBexWebApiCommand<bool>
    {
        private readonly IsBatchJobCancelledCommandArgs _args;

        public IsBatchJobCancelledCommand(IsBatchJobCancelledCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
            : base(logger, zentaBexWebApiClient)
        {
            _args = args;
        }

        public override async Task<bool> Execute(CancellationToken cts = default)
        {
            Logger.Information("[CorrelationId = {Correlationid}] IsBatchJobCancelledCommand.Execute started",
                _args.CorrelationId);

            try
            {
                var result = await this.ZentaBexWebApiClient.IsBatchJobCancelled(_args.CorrelationId, _args.DatabaseId, _args.BatchJobId , cts);

                Logger.Information("[CorrelationId = {Correlationid}] IsBatchJobCancelledCommand.Execute returned {@Result}",
                    _args.CorrelationId, result);

                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[CorrelationId = {Correlationid}] IsBatchJobCancelledCommand.Execute had this error",
                    _args.CorrelationId);
                throw;
            }
        }
    }
}
