/*
 * Retrieves one TodFactDatabaseDto by its id through the Web API client, logging the start, the
 * result and any error under the args' correlation id.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    public class GetTodFactDatabaseCommandArgs : CommandArgs
    {
        public int TodFactDatabaseId { get; set; }
    }

    public class GetTodFactDatabaseCommand : ZentaBexWebApiCommand<TodFactDatabaseDto>
    {
        private readonly GetTodFactDatabaseCommandArgs _args;

        public GetTodFactDatabaseCommand(GetTodFactDatabaseCommandArgs args,
            ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient) : base(logger,
            zentaBexWebApiClient)
        {
            _args = args;
        }

        public override async Task<TodFactDatabaseDto> Execute(CancellationToken cts = default)
        {
            var correlationId = _args.CorrelationId;

            Logger.Information("[CorrelationId = {Correlationid}] GetTodFactDatabaseCommand.Execute started", correlationId);

            try
            {
                // Only TodFactDatabaseId is read from the args and sent with the correlation id.
                var result = await ZentaBexWebApiClient.GetTodFactDatabase(correlationId, _args.TodFactDatabaseId, cts);

                // The @ in {@Result} makes Serilog destructure the DTO, so its properties are
                // logged instead of its ToString text.
                Logger.Information("[CorrelationId = {Correlationid}] GetTodFactDatabaseCommand.Execute returned {@Result}", correlationId, result);

                return result;
            }
            catch (Exception e)
            {
                // After logging, the exception is rethrown so the caller or a policy still sees
                // it.
                Logger.Error(e, "[CorrelationId = {Correlationid}] GetTodFactDatabaseCommand.Execute had this error", correlationId);

                throw;
            }
        }
    }
}
