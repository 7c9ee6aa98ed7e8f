/*
 * Sends new data for an export list in a given database to the client and returns its boolean
 * result. Execute logs the start, awaits the client, then logs and returns the result. Any
 * exception is logged with the correlation id and rethrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    public class UpdateExportedListDataCommandArgs : CommandArgs
    {
        public int DatabaseId { get; set; }
        /// <summary>
        /// Passed to the client unchanged; the database id selects where it applies.
        /// </summary>
        public UpdateExportListDataDTO UpdateExportListDataDTO { get; set; }
    }
    public class UpdateExportedListDataCommand : ZentaBexWebApiCommand<bool>
    {
        private readonly UpdateExportedListDataCommandArgs _args;

        public UpdateExportedListDataCommand(UpdateExportedListDataCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
            : base(logger, zentaBexWebApiClient)
        {
            _args = args;
        }

        public override async Task<bool> Execute(CancellationToken cts = default)
        {
            Logger.Information("[CorrelationId = {Correlationid}] UpdateExportedListDataCommand.Execute started",
                _args.CorrelationId);

            try
            {
                // Both args values go through as given and the caller's token is forwarded;
                // nothing is retried if the call fails.
                var result = await this.ZentaBexWebApiClient.UpdateExportedListData(_args.CorrelationId, _args.DatabaseId, _args.UpdateExportListDataDTO, cts);

                Logger.Information("[CorrelationId = {Correlationid}] UpdateExportedListDataCommand.Execute returned {Result}",
                    _args.CorrelationId, result);

                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[CorrelationId = {Correlationid}] UpdateExportedListDataCommand.Execute had this error",
                    _args.CorrelationId);
                throw;
            }
        }
    }

}
