/*
 * Fetches a ProjectInfoDto for a project in a database through the Web API client. The start log
 * records only the correlation id; the database and project ids go to the client but not into the
 * log.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    public class GetProjectInfoCommandArgs : CommandArgs
    {
        public int DatabaseId { get; set; }
        public int ProjectId { get; set; }
    }

    public class GetProjectInfoCommand : ZentaBexWebApiCommand<ProjectInfoDto>
    {
        private readonly GetProjectInfoCommandArgs _args;

        public GetProjectInfoCommand(GetProjectInfoCommandArgs args,
            ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient) : base(logger,
            zentaBexWebApiClient)
        {
            _args = args;
        }

        public override async Task<ProjectInfoDto> Execute(CancellationToken cts = default)
        {
            var correlationId = _args.CorrelationId;

            Logger.Information("[CorrelationId = {Correlationid}] GetProjectInfoCommand.Execute started", correlationId);

            try
            {
                // The DTO is returned as the client produced it. No null check is made, so a null
                // result reaches the caller.
                var result = await ZentaBexWebApiClient.GetProjectInfo(correlationId, _args.DatabaseId, _args.ProjectId, cts);

                Logger.Information("[CorrelationId = {Correlationid}] GetProjectInfoCommand.Execute returned {UserId}", correlationId, result);

                return result;
            }
            catch (Exception e)
            {
                // Errors are logged under the correlation id and then rethrown unchanged.
                Logger.Error(e, "[CorrelationId = {Correlationid}] GetProjectInfoCommand.Execute had this error", correlationId);

                throw;
            }
        }
    }
}
