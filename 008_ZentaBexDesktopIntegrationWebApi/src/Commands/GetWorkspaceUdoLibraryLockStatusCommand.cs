/*
 * Asks the Web API client for the lock status of a workspace's UDO library and returns it as a
 * bool. The command does not interpret the value; it logs the value destructured and passes it
 * through.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    public class GetWorkspaceUdoLibraryLockStatusCommandArgs : CommandArgs
    {
        public int WorkspaceId { get; set; }
    }

    public class
        GetWorkspaceUdoLibraryLockStatusCommand : ZentaBexWebApiCommand<bool>
    {
        private readonly GetWorkspaceUdoLibraryLockStatusCommandArgs _args;

        public GetWorkspaceUdoLibraryLockStatusCommand(GetWorkspaceUdoLibraryLockStatusCommandArgs args,
            ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient) : base(logger,
            zentaBexWebApiClient)
        {
            _args = args;
        }

        /// <summary>
        /// Only the workspace id and the correlation id are read from the args. The cancellation
        /// token is forwarded, so a timeout policy can cancel the client call.
        /// </summary>
        public override async Task<bool> Execute(CancellationToken cts = default)
        {
            var correlationId = _args.CorrelationId;

            Logger.Information("[CorrelationId = {Correlationid}] GetWorkspaceUdoLibraryLockStatusCommand.Execute started", correlationId);

            try
            {
                var result =
                    await ZentaBexWebApiClient.GetWorkspaceUdoLibraryLockStatus(correlationId, _args.WorkspaceId,
                        cts);

                Logger.Information("[CorrelationId = {Correlationid}] GetWorkspaceUdoLibraryLockStatusCommand.Execute returned {@Result}", correlationId, result);

                return result;
            }
            catch (Exception e)
            {
                // The error is logged and rethrown, so a failure reaches the caller or an outer
                // policy instead of being turned into false.
                Logger.Error(e, "[CorrelationId = {Correlationid}] GetWorkspaceUdoLibraryLockStatusCommand.Execute had this error", correlationId);

                throw;
            }
        }
    }
}
