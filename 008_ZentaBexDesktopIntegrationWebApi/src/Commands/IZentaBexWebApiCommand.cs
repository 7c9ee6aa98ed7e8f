namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    using ConnectionPolicies;
    using DesktopIntegration.Dtos;
    using Serilog;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Defines the <see cref="IZentaBexWebApiCommand{TResult}" />
    /// </summary>
    /// <typeparam name="TResult">The result type</typeparam>
    public interface IZentaBexWebApiCommand<TResult>
    {
        /// <summary>
        /// The Execute.
        /// </summary>
        /// <param name="cts">The cts<see cref="CancellationToken"/></param>
        /// <returns>The <see cref="Task{TResult}"/></returns>
        Task<TResult> Execute(CancellationToken cts = default(CancellationToken));

        /// <summary>
        /// The ExecuteWithPolicy.
        /// </summary>
        /// <returns>The <see cref="Task{TResult}"/></returns>
        Task<TResult> ExecuteWithPolicy(IConnectionPolicy policy, CancellationToken cts = default(CancellationToken));
    }

    /// <summary>
    /// Defines the <see cref="IZentaBexWebApiCommandFactory" />
    /// </summary>
    public interface IZentaBexWebApiCommandFactory
    {
        /// <summary>
        /// The GetTodFactDatabaseCommand.
        /// </summary>
        /// <param name="args">The args<see cref="GetTodFactDatabaseCommandArgs"/></param>
        /// <param name="logger">The logger<see cref="ILogger"/></param>
        /// <param name="zentaBexWebApiClient">The zentaBexWebApiClient<see cref="IZentaBexWebApiClient"/></param>
        /// <returns>The <see cref="IZentaBexWebApiCommand{TodFactDatabaseDto}"/></returns>
        IZentaBexWebApiCommand<TodFactDatabaseDto> GetTodFactDatabaseCommand(GetTodFactDatabaseCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient);

        /// <summary>
        /// The GetCreateSegmentDimensionsCommand.
        /// </summary>
        /// <param name="args">The args<see cref="CreateSegmentDimensionsCommandArgs"/></param>
        /// <param name="logger">The logger<see cref="ILogger"/></param>
        /// <param name="zentaBexWebApiClient">The zentaBexWebApiClient<see cref="IZentaBexWebApiClient"/></param>
        /// <returns>The <see cref="IZentaBexWebApiCommand{bool}"/></returns>
        IZentaBexWebApiCommand<bool> GetCreateSegmentDimensionsCommand(CreateSegmentDimensionsCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient);

        /// <summary>
        /// The GetGetWorkspaceUdoDefinitionsCommand.
        /// </summary>
        /// <param name="args">The args<see cref="GetWorkspaceUdoDefinitionsCommandArgs"/></param>
        /// <param name="logger">The logger<see cref="ILogger"/></param>
        /// <param name="zentaBexWebApiClient">The zentaBexWebApiClient<see cref="IZentaBexWebApiClient"/></param>
        /// <returns>The <see cref="IZentaBexWebApiCommand{WorkspaceUdoDefinitionsDto}"/></returns>
        IZentaBexWebApiCommand<WorkspaceUdoDefinitionsDto> GetGetWorkspaceUdoDefinitionsCommand(GetWorkspaceUdoDefinitionsCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient);

        /// <summary>
        /// The GetSetWorkspaceUdoDefinitionsCommand.
        /// </summary>
        /// <param name="args">The args<see cref="SetWorkspaceUdoDefinitionsCommandArgs"/></param>
        /// <param name="logger">The logger<see cref="ILogger"/></param>
        /// <param name="zentaBexWebApiClient">The zentaBexWebApiClient<see cref="IZentaBexWebApiClient"/></param>
        /// <returns>The <see cref="IZentaBexWebApiCommand{TableLibraryVersionDto}"/></returns>
        IZentaBexWebApiCommand<TableLibraryVersionDto> GetSetWorkspaceUdoDefinitionsCommand(SetWorkspaceUdoDefinitionsCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient);

        /// <summary>
        /// The GetCreateProjectCommand.
        /// </summary>
        /// <param name="args">The args<see cref="CreateProjectCommandArgs"/></param>
        /// <param name="logger">The logger<see cref="ILogger"/></param>
        /// <param name="zentaBexWebApiClient">The zentaBexWebApiClient<see cref="IZentaBexWebApiClient"/></param>
        /// <returns>The <see cref="IZentaBexWebApiCommand{int}"/></returns>
        IZentaBexWebApiCommand<int> GetCreateProjectCommand(CreateProjectCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient);

        /// <summary>
        /// The GetGetProjectCommand.
        /// </summary>
        /// <param name="args">The args<see cref="GetProjectCommandArgs"/></param>
        /// <param name="logger">The logger<see cref="ILogger"/></param>
        /// <param name="zentaBexWebApiClient">The zentaBexWebApiClient<see cref="IZentaBexWebApiClient"/></param>
        /// <returns>The <see cref="IZentaBexWebApiCommand{ProjectDto}"/></returns>
        IZentaBexWebApiCommand<ProjectDto> GetGetProjectCommand(GetProjectCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient);

        /// <summary>
        /// The GetUpdateProjectCommand.
        /// </summary>
        /// <param name="args">The args<see cref="UpdateProjectCommandArgs"/></param>
        /// <param name="logger">The logger<see cref="ILogger"/></param>
        /// <param name="zentaBexWebApiClient">The zentaBexWebApiClient<see cref="IZentaBexWebApiClient"/></param>
        /// <returns>The <see cref="IZentaBexWebApiCommand{int}"/></returns>
        IZentaBexWebApiCommand<int> GetUpdateProjectCommand(UpdateProjectCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient);

        /// <summary>
        /// The GetGetSettingsCommand.
        /// </summary>
        /// <param name="args">The args<see cref="GetSettingsCommandArgs"/></param>
        /// <param name="logger">The logger<see cref="ILogger"/></param>
        /// <param name="zentaBexWebApiClient">The zentaBexWebApiClient<see cref="IZentaBexWebApiClient"/></param>
        /// <returns>The <see cref="IZentaBexWebApiCommand{SettingsDto}"/></returns>
        IZentaBexWebApiCommand<SettingsDto> GetGetSettingsCommand(GetSettingsCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient);

        /// <summary>
        /// The GetGetProjectInfoCommand.
        /// </summary>
        /// <param name="args">The args<see cref="GetProjectInfoCommandArgs"/></param>
        /// <param name="logger">The logger<see cref="ILogger"/></param>
        /// <param name="zentaBexWebApiClient">The zentaBexWebApiClient<see cref="IZentaBexWebApiClient"/></param>
        /// <returns>The <see cref="IZentaBexWebApiCommand{ProjectInfoDto}"/></returns>
        IZentaBexWebApiCommand<ProjectInfoDto> GetGetProjectInfoCommand(GetProjectInfoCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient);

        /// <summary>
        /// The GetCheckInProjectCommand.
        /// </summary>
        /// <param name="args">The args<see cref="CheckInProjectCommandArgs"/></param>
        /// <param name="logger">The logger<see cref="ILogger"/></param>
        /// <param name="zentaBexWebApiClient">The zentaBexWebApiClient<see cref="IZentaBexWebApiClient"/></param>
        /// <returns>The <see cref="IZentaBexWebApiCommand{bool}"/></returns>
        IZentaBexWebApiCommand<bool> GetCheckInProjectCommand(CheckInProjectCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient);

        /// <summary>
        /// The GetCheckOutProjectCommand.
        /// </summary>
        /// <param name="args">The args<see cref="CheckOutProjectCommandArgs"/></param>
        /// <param name="logger">The logger<see cref="ILogger"/></param>
        /// <param name="zentaBexWebApiClient">The zentaBexWebApiClient<see cref="IZentaBexWebApiClient"/></param>
        /// <returns>The <see cref="IZentaBexWebApiCommand{bool}"/></returns>
        IZentaBexWebApiCommand<bool> GetCheckOutProjectCommand(CheckOutProjectCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient);

        /// <summary>
        /// The GetUndoCheckOutProjectCommand.
        /// </summary>
        /// <param name="args">The args<see cref="UndoCheckOutProjectCommandArgs"/></param>
        /// <param name="logger">The logger<see cref="ILogger"/></param>
        /// <param name="zentaBexWebApiClient">The zentaBexWebApiClient<see cref="IZentaBexWebApiClient"/></param>
        /// <returns>The <see cref="IZentaBexWebApiCommand{bool}"/></returns>
        IZentaBexWebApiCommand<bool> GetUndoCheckOutProjectCommand(UndoCheckOutProjectCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient);

        /// <summary>
        /// The GetCheckProjectUniquenessCommand.
        /// </summary>
        /// <param name="args">The args<see cref="CheckProjectUniquenessCommandArgs"/></param>
        /// <param name="logger">The logger<see cref="ILogger"/></param>
        /// <param name="zentaBexWebApiClient">The zentaBexWebApiClient<see cref="IZentaBexWebApiClient"/></param>
        /// <returns>The <see cref="IZentaBexWebApiCommand{bool}"/></returns>
        IZentaBexWebApiCommand<bool> GetCheckProjectUniquenessCommand(CheckProjectUniquenessCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient);

        /// <summary>
        /// The GetUpdateProjectStatusCommand.
        /// </summary>
        /// <param name="args">The args<see cref="UpdateProjectStatusCommandArgs"/></param>
        /// <param name="logger">The logger<see cref="ILogger"/></param>
        /// <param name="zentaBexWebApiClient">The zentaBexWebApiClient<see cref="IZentaBexWebApiClient"/></param>
        /// <returns>The <see cref="IZentaBexWebApiCommand{bool}"/></returns>
        IZentaBexWebApiCommand<bool> GetUpdateProjectStatusCommand(UpdateProjectStatusCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient);

        /// <summary>
        /// The GetWorkspacesCommand.
        /// </summary>
        /// <param name="args">The args<see cref="GetWorkspacesCommandArgs"/></param>
        /// <param name="logger">The logger<see cref="ILogger"/></param>
        /// <param name="zentaBexWebApiClient">The zentaBexWebApiClient<see cref="IZentaBexWebApiClient"/></param>
        /// <returns>The <see cref="IZentaBexWebApiCommand{IList{WorkspaceDto}}"/></returns>
        IZentaBexWebApiCommand<IList<WorkspaceDto>> GetWorkspacesCommand(GetWorkspacesCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient);

        /// <summary>
        /// The GetWorkspaceCommand.
        /// </summary>
        /// <param name="args">The args<see cref="GetWorkspaceCommandArgs"/></param>
        /// <param name="logger">The logger<see cref="ILogger"/></param>
        /// <param name="zentaBexWebApiClient">The zentaBexWebApiClient<see cref="IZentaBexWebApiClient"/></param>
        /// <returns>The <see cref="IZentaBexWebApiCommand{WorkspaceDto}"/></returns>
        IZentaBexWebApiCommand<WorkspaceDto> GetWorkspaceCommand(GetWorkspaceCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient);

        /// <summary>
        /// The GetWorkspaceUdoLibraryLockStatusCommand.
        /// </summary>
        /// <param name="args">The args<see cref="GetWorkspaceUdoLibraryLockStatusCommandArgs"/></param>
        /// <param name="logger">The logger<see cref="ILogger"/></param>
        /// <param name="zentaBexWebApiClient">The zentaBexWebApiClient<see cref="IZentaBexWebApiClient"/></param>
        /// <returns>The <see cref="IZentaBexWebApiCommand{bool}"/></returns>
        IZentaBexWebApiCommand<bool> GetWorkspaceUdoLibraryLockStatusCommand(GetWorkspaceUdoLibraryLockStatusCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient);

        /// <summary>
        /// The GetCurrentUserCommand.
        /// </summary>
        /// <param name="args">The args<see cref="GetCurrentUserCommandArgs"/></param>
        /// <param name="logger">The logger<see cref="ILogger"/></param>
        /// <param name="zentaBexWebApiClient">The zentaBexWebApiClient<see cref="IZentaBexWebApiClient"/></param>
        /// <returns>The <see cref="IZentaBexWebApiCommand{CurrentUserDto}"/></returns>
        IZentaBexWebApiCommand<CurrentUserDto> GetCurrentUserCommand(GetCurrentUserCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient);

        /// <summary>
        /// The GetGetBatchScriptCommand.
        /// </summary>
        /// <param name="args">The args<see cref="GetBatchScriptCommandArgs"/></param>
        /// <param name="logger">The logger<see cref="ILogger"/></param>
        /// <param name="zentaBexWebApiClient">The zentaBexWebApiClient<see cref="IZentaBexWebApiClient"/></param>
        /// <returns>The <see cref="IZentaBexWebApiCommand{BatchScriptDto}"/></returns>
        IZentaBexWebApiCommand<BatchScriptDto> GetGetBatchScriptCommand(GetBatchScriptCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient);

        /// <summary>
        /// The GetIsBatchJobCancelledCommand.
        /// </summary>
        /// <param name="args">The args<see cref="IsBatchJobCancelledCommandArgs"/></param>
        /// <param name="logger">The logger<see cref="ILogger"/></param>
        /// <param name="zentaBexWebApiClient">The zentaBexWebApiClient<see cref="IZentaBexWebApiClient"/></param>
        /// <returns>The <see cref="IZentaBexWebApiCommand{bool}"/></returns>
        IZentaBexWebApiCommand<bool> GetIsBatchJobCancelledCommand(IsBatchJobCancelledCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient);

        /// <summary>
        /// The GetGetExportedListsCommand.
        /// </summary>
        /// <param name="args">The args<see cref="GetExportedListsCommandArgs"/></param>
        /// <param name="logger">The logger<see cref="ILogger"/></param>
        /// <param name="zentaBexWebApiClient">The zentaBexWebApiClient<see cref="IZentaBexWebApiClient"/></param>
        /// <returns>The <see cref="IZentaBexWebApiCommand{IEnumerable{ExportListDTO}}"/></returns>
        IZentaBexWebApiCommand<IEnumerable<ExportListDTO>> GetGetExportedListsCommand(GetExportedListsCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient);

        /// <summary>
        /// The GetCreateExportedListCommand.
        /// </summary>
        /// <param name="args">The args<see cref="CreateExportedListCommandArgs"/></param>
        /// <param name="logger">The logger<see cref="ILogger"/></param>
        /// <param name="zentaBexWebApiClient">The zentaBexWebApiClient<see cref="IZentaBexWebApiClient"/></param>
        /// <returns>The <see cref="IZentaBexWebApiCommand{int}"/></returns>
        IZentaBexWebApiCommand<int> GetCreateExportedListCommand(CreateExportedListCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient);

        /// <summary>
        /// The GetUpdateExportedListDataCommand.
        /// </summary>
        /// <param name="args">The args<see cref="UpdateExportedListDataCommandArgs"/></param>
        /// <param name="logger">The logger<see cref="ILogger"/></param>
        /// <param name="zentaBexWebApiClient">The zentaBexWebApiClient<see cref="IZentaBexWebApiClient"/></param>
        /// <returns>The <see cref="IZentaBexWebApiCommand{bool}"/></returns>
        IZentaBexWebApiCommand<bool> GetUpdateExportedListDataCommand(UpdateExportedListDataCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient);

        /// <summary>
        /// The GetCheckExportListUniquenessCommand.
        /// </summary>
        /// <param name="args">The args<see cref="CheckExportListUniquenessCommandArgs"/></param>
        /// <param name="logger">The logger<see cref="ILogger"/></param>
        /// <param name="zentaBexWebApiClient">The zentaBexWebApiClient<see cref="IZentaBexWebApiClient"/></param>
        /// <returns>The <see cref="IZentaBexWebApiCommand{bool}"/></returns>
        IZentaBexWebApiCommand<bool> GetCheckExportListUniquenessCommand(CheckExportListUniquenessCommandArgs args, ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient);
    }
}
