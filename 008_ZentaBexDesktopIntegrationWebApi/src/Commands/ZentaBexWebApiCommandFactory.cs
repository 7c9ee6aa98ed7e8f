/*
 * Creates Web API command objects, with one factory method per command type. Each method builds a
 * new instance from the args, logger and client it is given. Nothing is cached or shared between
 * calls, so every returned command is independent and can be executed directly or wrapped in a
 * policy by the caller. Every method is virtual, so a subclass can supply a different command for
 * one operation and inherit the rest.
 */
using ZentaBex.DesktopIntegration.Dtos;
using Serilog;

namespace ZentaBex.DesktopIntegration.WebApi.Sdk.Commands
{
    public class ZentaBexWebApiCommandFactory : IZentaBexWebApiCommandFactory
    {
        /// <summary>
        /// The returned command sends only the database id from its args and logs the fetched DTO
        /// destructured.
        /// </summary>
        public virtual IZentaBexWebApiCommand<TodFactDatabaseDto> GetTodFactDatabaseCommand(
            GetTodFactDatabaseCommandArgs args,
            ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            return new GetTodFactDatabaseCommand(args, logger, zentaBexWebApiClient);
        }

        /// <summary>
        /// The arguments go straight to the constructor with no null checks here, and the command's
        /// result type is bool.
        /// </summary>
        public virtual IZentaBexWebApiCommand<bool> GetCreateSegmentDimensionsCommand(
            CreateSegmentDimensionsCommandArgs args,
            Serilog.ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            return new CreateSegmentDimensionsCommand(args, logger, zentaBexWebApiClient);
        }

        /// <summary>
        /// The returned command is typed to yield a WorkspaceUdoDefinitionsDto.
        /// </summary>
        public virtual IZentaBexWebApiCommand<WorkspaceUdoDefinitionsDto> GetGetWorkspaceUdoDefinitionsCommand(
            GetWorkspaceUdoDefinitionsCommandArgs args,
            Serilog.ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            return new GetWorkspaceUdoDefinitionsCommand(args, logger, zentaBexWebApiClient);
        }

        /// <summary>
        /// The result type here is TableLibraryVersionDto, not a definitions DTO, so callers read a
        /// version back after setting definitions.
        /// </summary>
        public virtual IZentaBexWebApiCommand<TableLibraryVersionDto> GetSetWorkspaceUdoDefinitionsCommand(
            SetWorkspaceUdoDefinitionsCommandArgs args,
            Serilog.ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            return new SetWorkspaceUdoDefinitionsCommand(args, logger, zentaBexWebApiClient);
        }

        /// <summary>
        /// The command yields an int. This method only fixes the type, not the meaning of the
        /// number.
        /// </summary>
        public virtual IZentaBexWebApiCommand<int> GetCreateProjectCommand(CreateProjectCommandArgs args,
            Serilog.ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            return new CreateProjectCommand(args, logger, zentaBexWebApiClient);
        }

        /// <summary>
        /// The returned command is typed to yield a ProjectDto.
        /// </summary>
        public virtual IZentaBexWebApiCommand<ProjectDto> GetGetProjectCommand(
            GetProjectCommandArgs args, Serilog.ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            return new GetProjectCommand(args, logger, zentaBexWebApiClient);
        }

        /// <summary>
        /// Like the create command above, this one yields an int.
        /// </summary>
        public virtual IZentaBexWebApiCommand<int> GetUpdateProjectCommand(UpdateProjectCommandArgs args,
            Serilog.ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            return new UpdateProjectCommand(args, logger, zentaBexWebApiClient);
        }

        /// <summary>
        /// The returned command sends the workspace, database and project ids from the args to the
        /// client in one call and returns the SettingsDto unchecked.
        /// </summary>
        public virtual IZentaBexWebApiCommand<SettingsDto> GetGetSettingsCommand(
            GetSettingsCommandArgs args, Serilog.ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            return new GetSettingsCommand(args, logger, zentaBexWebApiClient);
        }

        /// <summary>
        /// The returned command sends the database and project ids and logs only the correlation id
        /// when it starts.
        /// </summary>
        public virtual IZentaBexWebApiCommand<ProjectInfoDto> GetGetProjectInfoCommand(
            GetProjectInfoCommandArgs args, Serilog.ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            return new GetProjectInfoCommand(args, logger, zentaBexWebApiClient);
        }

        /// <summary>
        /// Typed as bool, like the check-out command below.
        /// </summary>
        public virtual IZentaBexWebApiCommand<bool> GetCheckInProjectCommand(CheckInProjectCommandArgs args,
            Serilog.ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            return new CheckInProjectCommand(args, logger, zentaBexWebApiClient);
        }

        /// <summary>
        /// The returned command yields true whenever the client call completes and throws
        /// otherwise, so its bool never comes back false.
        /// </summary>
        public virtual IZentaBexWebApiCommand<bool> GetCheckOutProjectCommand(CheckOutProjectCommandArgs args,
            Serilog.ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            return new CheckOutProjectCommand(args, logger, zentaBexWebApiClient);
        }

        /// <summary>
        /// The returned command is typed to yield a bool.
        /// </summary>
        public virtual IZentaBexWebApiCommand<bool> GetUndoCheckOutProjectCommand(
            UndoCheckOutProjectCommandArgs args,
            Serilog.ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            return new UndoCheckOutProjectCommand(args, logger, zentaBexWebApiClient);
        }

        /// <summary>
        /// The returned command passes the client's uniqueness bool through unchanged and sends the
        /// DTO without validation.
        /// </summary>
        public virtual IZentaBexWebApiCommand<bool> GetCheckProjectUniquenessCommand(
            CheckProjectUniquenessCommandArgs args,
            Serilog.ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            return new CheckProjectUniquenessCommand(args, logger, zentaBexWebApiClient);
        }

        /// <summary>
        /// The returned command sends the args' Status string to the client without checking it.
        /// </summary>
        public virtual IZentaBexWebApiCommand<bool> GetUpdateProjectStatusCommand(
            UpdateProjectStatusCommandArgs args,
            Serilog.ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            return new UpdateProjectStatusCommand(args, logger, zentaBexWebApiClient);
        }

        /// <summary>
        /// The returned command yields a list of WorkspaceDto, unlike the single-workspace command
        /// below.
        /// </summary>
        public virtual IZentaBexWebApiCommand<System.Collections.Generic.IList<WorkspaceDto>> GetWorkspacesCommand(
            GetWorkspacesCommandArgs args,
            Serilog.ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            return new GetWorkspacesCommand(args, logger, zentaBexWebApiClient);
        }

        public virtual IZentaBexWebApiCommand<WorkspaceDto> GetWorkspaceCommand(GetWorkspaceCommandArgs args,
            Serilog.ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            return new GetWorkspaceCommand(args, logger, zentaBexWebApiClient);
        }

        /// <summary>
        /// The returned command yields whatever lock-status bool the client reports for the
        /// workspace id.
        /// </summary>
        public virtual IZentaBexWebApiCommand<bool> GetWorkspaceUdoLibraryLockStatusCommand(
            GetWorkspaceUdoLibraryLockStatusCommandArgs args, Serilog.ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            return new GetWorkspaceUdoLibraryLockStatusCommand(args, logger, zentaBexWebApiClient);
        }

        /// <summary>
        /// The returned command is typed to yield a CurrentUserDto.
        /// </summary>
        public virtual IZentaBexWebApiCommand<CurrentUserDto> GetCurrentUserCommand(
            GetCurrentUserCommandArgs args,
            Serilog.ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            return new GetCurrentUserCommand(args, logger, zentaBexWebApiClient);
        }

        public virtual IZentaBexWebApiCommand<BatchScriptDto> GetGetBatchScriptCommand(
            GetBatchScriptCommandArgs args, Serilog.ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            return new GetBatchScriptCommand(args, logger, zentaBexWebApiClient);
        }

        public virtual IZentaBexWebApiCommand<bool> GetIsBatchJobCancelledCommand(
            IsBatchJobCancelledCommandArgs args, Serilog.ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            return new IsBatchJobCancelledCommand(args, logger, zentaBexWebApiClient);
        }

        /// <summary>
        /// The result is typed as an IEnumerable of ExportListDTO, not as a list.
        /// </summary>
        public virtual IZentaBexWebApiCommand<System.Collections.Generic.IEnumerable<ExportListDTO>>
            GetGetExportedListsCommand(
                GetExportedListsCommandArgs args,
                Serilog.ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            return new GetExportedListsCommand(args, logger, zentaBexWebApiClient);
        }

        public virtual IZentaBexWebApiCommand<int> GetCreateExportedListCommand(
            CreateExportedListCommandArgs args, Serilog.ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            return new CreateExportedListCommand(args, logger, zentaBexWebApiClient);
        }

        public virtual IZentaBexWebApiCommand<bool> GetUpdateExportedListDataCommand(
            UpdateExportedListDataCommandArgs args,
            Serilog.ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            return new UpdateExportedListDataCommand(args, logger, zentaBexWebApiClient);
        }

        /// <summary>
        /// The returned command yields the client's bool for the export list uniqueness check,
        /// logged with the correlation id.
        /// </summary>
        public virtual IZentaBexWebApiCommand<bool> GetCheckExportListUniquenessCommand(
            CheckExportListUniquenessCommandArgs args, Serilog.ILogger logger, IZentaBexWebApiClient zentaBexWebApiClient)
        {
            return new CheckExportListUniquenessCommand(args, logger, zentaBexWebApiClient);
        }
    }
}
