/*
 * Gets the export lists of one database, filtered by a list type string, and returns them as an
 * IEnumerable of ExportListDTO. Execute logs start and completion without logging the lists
 * themselves. On any exception it logs an error with the correlation id and rethrows.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ZentaBex.DesktopIntegration.Dtos;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    public class GetExportedListsCommandArgs : CommandArgs
    {
        public int DatabaseId { get; set; }
        /// <summary>
        /// Passed to the client unchanged as a string; no check of its value happens here.
        /// </summary>
        public string ListType { get; set; }
    }
    public class GetExportedListsCommand : ZentaBexWebApiCommand<IEnumerable<ExportListDTO>>
    {
        private readonly GetExportedListsCommandArgs _args;

        public GetExportedListsCommand(GetExportedListsCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
            : base(logger, zentaBexWebApiClient)
        {
            _args = args;
        }

        public override async Task<IEnumerable<ExportListDTO>> Execute(CancellationToken cts = default)
        {
            Logger.Information("[CorrelationId = {CorrelationId}] GetExportedListsCommand.Execute started",
                _args.CorrelationId);

            try
            {
                var exportedLists = await this.ZentaBexWebApiClient.GetExportedLists(_args.CorrelationId, _args.DatabaseId, _args.ListType, cts);

                Logger.Information("[CorrelationId = {CorrelationId}] GetExportedListsCommand.Execute returned", _args.CorrelationId);
                // The sequence is returned as the client produced it; nothing here enumerates or
                // copies it.
                return exportedLists;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[CorrelationId = {CorrelationId}] GetExportedListsCommand.Execute had this error", _args.CorrelationId);
                throw;
            }
        }
    }
}
