/*
 * Sends a new export list for a given database id to the client's post call and returns the
 * integer the client hands back. Execute logs a start line, awaits the client, then logs and
 * returns the result. On any exception it writes an error entry with the correlation id and
 * rethrows with `throw;`, so callers still see the original exception and stack trace.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    public class CreateExportedListCommandArgs : CommandArgs
    {
        public int DatabaseId { get; set; }
        /// <summary>
        /// Passed to the client as is; this command does not check it for null.
        /// </summary>
        public NewExportListDTO NewExportListDto { get; set; }
    }
    public class CreateExportedListCommand : ZentaBexWebApiCommand<int>
    {
        private readonly CreateExportedListCommandArgs _args;

        public CreateExportedListCommand(CreateExportedListCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
            : base(logger, zentaBexWebApiClient)
        {
            _args = args;
        }

        public override async Task<int> Execute(CancellationToken cts = default)
        {
            Logger.Information("[CorrelationId = {Correlationid}] CreateExportedListCommand.Execute started",
                _args.CorrelationId);

            try
            {
                var result = await this.ZentaBexWebApiClient.PostExportedLists(_args.CorrelationId, _args.DatabaseId, _args.NewExportListDto, cts);

                Logger.Information("[CorrelationId = {Correlationid}] CreateExportedListCommand.Execute returned {Result}",
                    _args.CorrelationId, result);

                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[CorrelationId = {Correlationid}] CreateExportedListCommand.Execute had this error",
                    _args.CorrelationId);
                throw;
            }
        }
    }
}
