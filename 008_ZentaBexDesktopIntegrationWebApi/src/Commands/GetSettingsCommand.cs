/*
 * Loads the SettingsDto for a workspace, database and project through the Web API client. All
 * three ids come from the args and are passed to the client in that order. The correlation id tags
 * each log entry and is sent with the call.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    public class GetSettingsCommandArgs : CommandArgs
    {
        public int WorkspaceId { get; set; }
        public int DatabaseId { get; set; }
        public int ProjectId { get; set; }
    }

    public class GetSettingsCommand : ZentaBexWebApiCommand<SettingsDto>
    {
        private readonly GetSettingsCommandArgs _args;

        public GetSettingsCommand(GetSettingsCommandArgs args,
            ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient) : base(logger,
            zentaBexWebApiClient)
        {
            _args = args;
        }

        public override async Task<SettingsDto> Execute(CancellationToken cts = default)
        {
            var correlationId = _args.CorrelationId;

            Logger.Information("[CorrelationId = {Correlationid}] GetSettingsCommand.Execute started", correlationId);

            try
            {
                // The DTO is returned exactly as the client produced it, and a null is passed on
                // unchecked.
                var result = await ZentaBexWebApiClient.GetSettings(correlationId, _args.WorkspaceId, _args.DatabaseId, _args.ProjectId, cts);

                Logger.Information("[CorrelationId = {Correlationid}] GetSettingsCommand.Execute returned {UserId}", correlationId, result);

                return result;
            }
            catch (Exception e)
            {
                // Because this logs and then rethrows, a retry policy around the command produces
                // one error entry for each failed attempt.
                Logger.Error(e, "[CorrelationId = {Correlationid}] GetSettingsCommand.Execute had this error", correlationId);

                throw;
            }
        }
    }
}
