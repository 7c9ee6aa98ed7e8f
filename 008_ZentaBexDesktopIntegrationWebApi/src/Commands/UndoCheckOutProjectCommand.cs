/*
 * Calls the client's UndoCheckOutProject for a workspace and project id and returns its boolean.
 * Execute logs both ids at start, awaits the call, then logs and returns the result. On any
 * exception it logs an error with the correlation id and rethrows it unchanged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    public class UndoCheckOutProjectCommandArgs : CommandArgs
    {
        public int WorkspaceId { get; set; }
        public int ProjectId { get; set; }
    }
    public class UndoCheckOutProjectCommand : ZentaBexWebApiCommand<bool>
    {
        private readonly UndoCheckOutProjectCommandArgs _args;
        public UndoCheckOutProjectCommand(UndoCheckOutProjectCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
            : base(logger, zentaBexWebApiClient)
        {
            _args = args;
        }

        /// <summary>
        /// A false result is returned like any other value; only exceptions reach the catch block.
        /// </summary>
        public override async Task<bool> Execute(CancellationToken cts = default)
        {
            Logger.Information("[CorrelationId = {Correlationid}] UndoCheckOutProjectCommand.Execute started with workspaceId {WorkspaceId}, projectId {ProjectId}",
                _args.CorrelationId, _args.WorkspaceId, _args.ProjectId);

            try
            {
                var result = await this.ZentaBexWebApiClient.UndoCheckOutProject(_args.CorrelationId, _args.WorkspaceId, _args.ProjectId, cts);

                Logger.Information("[CorrelationId = {Correlationid}] UndoCheckOutProjectCommand.Execute returned {Result}",
                    _args.CorrelationId, result);

                return result;
            }
            catch (Exception ex)
            {
                // The ids are not repeated in the error entry; match it to the start entry by
                // correlation id.
                Logger.Error(ex, "[CorrelationId = {Correlationid}] UndoCheckOutProjectCommand.Execute had this error",
                    _args.CorrelationId);
                throw;
            }
        }
    }
}
