/*
 * Fetches one batch script by workspace id and script id and returns the client's BatchScriptDto.
 * Execute logs the start and awaits the client with the caller's cancellation token. It then logs
 * the result with Serilog's @ operator, which destructures the whole object into the log event
 * instead of rendering it as text. Any exception is logged with the correlation id and rethrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    public class GetBatchScriptCommandArgs : CommandArgs
    {
        public int WorkspaceId { get; set; }
        public int ScriptId { get; set; }
    }
    public class GetBatchScriptCommand : ZentaBexWebApiCommand<BatchScriptDto>
    {
        private readonly GetBatchScriptCommandArgs _args;

        public GetBatchScriptCommand(GetBatchScriptCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
            : base(logger, zentaBexWebApiClient)
        {
            _args = args;
        }

        public override async Task<BatchScriptDto> Execute(CancellationToken cts = default)
        {
            Logger.Information("[CorrelationId = {Correlationid}] GetBatchScriptCommand.Execute started",
                _args.CorrelationId);

            try
            {
                var result = await this.ZentaBexWebApiClient.GetBatchScript(_args.CorrelationId, _args.WorkspaceId, _args.ScriptId, cts);

                Logger.Information("[CorrelationId = {Correlationid}] GetBatchScriptCommand.Execute returned {@Result}",
                    _args.CorrelationId, result);

                return result;
            }
            catch (Exception ex)
            {
                // Logging here does not swallow the exception; `throw;` rethrows it with its
                // original stack trace.
                Logger.Error(ex, "[CorrelationId = {Correlationid}] GetBatchScriptCommand.Execute had this error",
                    _args.CorrelationId);
                throw;
            }
        }
    }
}
