/*
 * Turns batch-script parameter lists into typed option objects and plain values, and runs the
 * database operations that those scripts and the menu commands drive. Most parameter readers match
 * entries by display name, so a later duplicate overwrites an earlier one. When a value is absent
 * or does not parse, they fall back to -1, 0 or an empty string, or they throw if the value is
 * required. Saving a project chooses between inserting a new copy and checking in, based on the
 * project's id, read-only state and checkout state. Collection sets, exhibit options, data
 * defaults and exhibit defaults are fetched as exported lists, picked by the id in
 * BatchScriptParameter and applied to ProjectVM.
 */
using Prirebex.Model;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.Services;
using Solrotec.LossReserving.Services.Structure;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.ViewModels;
using Solrotec.LossReserving.UI.ViewModel.BatchProcessorParameters;
using Solrotec.LossReserving.UI.ViewModel.Helper;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.Navigation;
using Solrotec.LossReserving.UI.ViewModel.Serialization;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Belnevan.Client.Common;
using Prism.Interactivity.InteractionRequest;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ZentaBex.DesktopIntegration.Dtos;
using ExportListType = Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.ViewModels.ExportListType;

namespace Solrotec.LossReserving.UI.ViewModel
{
	public partial class ProjectController : INotifyPropertyChanged, IDrillDownDataProvider
	{
		/// <summary>
		/// Only the two named flags are read, and every other parameter is ignored. Each value must
		/// be a boxed bool, otherwise the cast throws InvalidCastException. Flags that are not
		/// supplied keep the defaults of a new AppendEvaluationParameters.
		/// </summary>
		protected AppendEvaluationParameters GetAppendEvaluationParameters(List<BatchScriptParameterDTO> parameters)
		{
			var evaluationParameters = new AppendEvaluationParameters();
			foreach (var parameter in parameters)
			{
				if (parameter.Name == "Clear All Assumptions")
				{
					evaluationParameters.ClearAllAssumptions = (bool)parameter.Value;
				}
				else if (parameter.Name == "Continue adding exposure periods")
				{
					evaluationParameters.ContinueAddingExposurePeriods = (bool)parameter.Value;
				}
			}
			return evaluationParameters;
		}

		/// <summary>
		/// The first parameter is taken whatever its name. Its value is converted to text and
		/// parsed, so "12" gives 12, while "abc" gives 0 and so does an empty list.
		/// </summary>
		protected int GetNumberOfPeriodsParameter(List<BatchScriptParameterDTO> parameters)
		{
			if (parameters.Count == 0)
			{
				return 0;
			}

			var value = parameters[0].Value;
			int numberOfPeriods;
			return int.TryParse(value.ToString(), out numberOfPeriods) ? numberOfPeriods : 0;
		}

		/// <summary>
		/// Starts from the project's current settings, so only the field picked by "Modification
		/// date value" changes, and the other two pass through unchanged.
		/// </summary>
		protected ModifyDateParameters GetModifyDateParameters(List<BatchScriptParameterDTO> parameters)
		{
			var dateParameters = new ModifyDateParameters();
			dateParameters.FirstDevelopmentAge = ProjectVM.Settings.FirstDevelopmentMonth;
			dateParameters.LengthOfLastCalendarPeriod = ProjectVM.Settings.LenLastCalPeriod;
			dateParameters.EndingMonthOfFirstExposurePeriod = ProjectVM.Settings.FirstExposurePeriodEndMonth;

			string modificationDateValue = String.Empty;
			int modificationDateLength = 0;

			foreach (var parameter in parameters)
			{
				if (parameter.Name == "Modification date value")
				{
					modificationDateValue = (string)parameter.Value;
				}
				else if (parameter.Name == "Set period length")
				{
					int value;
					// The value is cast to string before parsing, so a non-string value throws.
					// Text that does not parse leaves the length at 0, which the check below then
					// rejects.
					if (Int32.TryParse((string)parameter.Value, out value))
					{
						modificationDateLength = value;
					}
				}
			}

			// The length is checked before the option is examined. An unrecognised or missing
			// option with a bad length therefore still throws.
			if (modificationDateLength <= 0)
			{
				throw new Exception("Period length invalid");
			}

			// Upper bound for the two development-based options below. For example, a requested
			// length of 6 against a derived length of 3 throws, while 3 against 3 is accepted.
			var developmentLengthMonths = DevelopmentPeriodHelper.GetDevelopmentPeriodLengthAsEnum(ProjectVM.Settings.LenDevPeriods);

			// An option text that matches no case, including the empty default, returns the
			// settings values unchanged.
			switch (modificationDateValue)
			{
				// This option has no upper bound and only had to pass the positive-length check.
				case "Ending Month of First Exposure Period":
					dateParameters.EndingMonthOfFirstExposurePeriod = modificationDateLength;
					break;
				case "First Development Age":
					if (developmentLengthMonths < modificationDateLength)
					{
						throw new Exception("Period length invalid");
					}

					dateParameters.FirstDevelopmentAge = modificationDateLength;
					break;
				case "Length of Last Calendar Period":
					if (developmentLengthMonths < modificationDateLength)
					{
						throw new Exception("Period length invalid");
					}

					dateParameters.LengthOfLastCalendarPeriod = modificationDateLength;
					break;
			}

			return dateParameters;
		}

		protected LoadDataFromTodParameters GetLoadDataFromTodParameters(List<BatchScriptParameterDTO> parameters)
		{
			// -1 marks that no measure mapper was given. It stays in place when the parameter is
			// absent or its text is not an integer.
			var loadParameters = new LoadDataFromTodParameters
			{
				MeasureMapperId = -1
			};

			foreach (var parameter in parameters)
			{
				if (parameter.Name == "TOD date")
				{
					DateTime todDate;
					// Parsed with the current culture's date rules. Text that does not parse
					// leaves ValuationDate unset, and the check below then rejects it.
					if (DateTime.TryParse((string)parameter.Value, out todDate))
					{
						loadParameters.ValuationDate = todDate;
					}
				}
				else if (parameter.Name == "Measure Mapper name")
				{
					int mmId;
					if (Int32.TryParse((string)parameter.Value, out mmId))
					{
						loadParameters.MeasureMapperId = mmId;
					}
				}
				else if (parameter.Name == "Load last diagonal only")
				{
					bool value = (bool)parameter.Value;
					loadParameters.LoadLastDiagonalOnly = value;
				}
			}

			// The valuation date is the only required input here. A missing mapper or missing
			// diagonal flag does not cause an exception.
			if (!loadParameters.ValuationDate.HasValue)
			{
				throw new Exception("TOD date invalid");
			}

			return loadParameters;
		}

		/// <summary>
		/// The new development period text is passed through without checks. The copy flag must be
		/// a boxed bool.
		/// </summary>
		protected CompressColumnsParameters GetCompressColumnsParameters(List<BatchScriptParameterDTO> parameters)
		{
			var compressParameters = new CompressColumnsParameters();
			foreach (var parameter in parameters)
			{
				if (parameter.Name == "New Development Period")
				{
					compressParameters.NewDevelopmentPeriod = (string)parameter.Value;
				}
				else if (parameter.Name == "Copy Compressed SDFs")
				{
					bool value = (bool)parameter.Value;
					compressParameters.CopySdfToManualSelected = value;
				}
			}

			return compressParameters;
		}

		/// <summary>
		/// Mirrors the column reader for rows. The exposure period text is copied as given, and the
		/// ultimates flag must be a boxed bool.
		/// </summary>
		protected CompressRowsParameters GetCompressRowsParameters(List<BatchScriptParameterDTO> parameters)
		{
			var compressParameters = new CompressRowsParameters();
			foreach (var parameter in parameters)
			{
				if (parameter.Name == "New Exposure Period")
				{
					compressParameters.NewExposurePeriod = (string)parameter.Value;
				}
				else if (parameter.Name == "Copy Compressed Ultimates")
				{
					bool value = (bool)parameter.Value;
					compressParameters.CopyUltimatesToManualSelected = value;
				}
			}

			return compressParameters;
		}

		/// <summary>
		/// Returns true for "all" and false for "selected", compared without regard to case. Any
		/// other value throws, and a missing "segments" key throws with the received keys listed.
		/// </summary>
		protected bool GetSegmentSelecionParameters(IDictionary<string, object> parameters)
		{
			object segmentsValue;

			if (parameters.TryGetValue("segments", out segmentsValue))
			{
				// A null value becomes a null string, which matches neither word and so reaches
				// the ArgumentException.
				var stringvalue = segmentsValue?.ToString();

				if ("all".Equals(stringvalue, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
				else if ("selected".Equals(stringvalue, StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}
				else
				{
					throw new ArgumentException($"Supported values are 'all' and 'selected'. Received '{stringvalue}'", "segments");
				}
			}
			else
			{
				var parameterKeys = string.Join(", ", parameters.Keys);
				throw new ArgumentException($"Argument was not supplied. Received parameters: {parameterKeys}", "segments");
			}
		}

		/// <summary>
		/// Empty string when the suffix parameter is absent. If it appears more than once, the last
		/// one wins.
		/// </summary>
		protected string GetNewProjectNameSufixParameters(List<BatchScriptParameterDTO> parameters)
		{
			string result = String.Empty;
			foreach (var parameter in parameters)
			{
				if (parameter.Name == "Project Name Suffix")
				{
					result = (string)parameter.Value;
				}
			}

			return result;
		}

		protected ClearManualSelectionsParameters GetClearManualSelectionsParameters(List<BatchScriptParameterDTO> parameters)
		{
			var clearManualParameters = new ClearManualSelectionsParameters();
			// Only the first parameter is examined, so the list must not be empty, and a first
			// entry with another name yields all flags false.
			var parameter = parameters[0];
			if (parameter.Name == "Option")
			{
				// At most one clear flag is set. An unknown option text leaves every flag false.
				var option = (string)parameter.Value;
				if (option == "SDFs")
				{
					clearManualParameters.ClearSdfs = true;
				}
				else if (option == "Interpolated SDFs")
				{
					clearManualParameters.ClearInterpolatedSdfs = true;
				}
				else if (option == "Ultimates")
				{
					clearManualParameters.ClearUltimates = true;
				}
			}

			return clearManualParameters;
		}

		/// <summary>
		/// The status text is returned as given, or an empty string when no "Project Status"
		/// parameter exists.
		/// </summary>
		protected String GetModifyProjectStatusParameters(List<BatchScriptParameterDTO> parameters)
		{
			String projectStatus = String.Empty;
			foreach (var parameter in parameters)
			{
				if (parameter.Name == "Project Status")
				{
					projectStatus = (string)parameter.Value;
				}
			}

			return projectStatus;
		}

		/// <summary>
		/// Handler that the controller uses while running in batch mode.
		/// </summary>
		public ProjectControllerEventHandlerInBatchMode BatchModeEventHandler { get; set; }

		public async Task<bool> IsBatchJobCancelled(int dbId, Guid batchJobId)
		{
			return await ZentaBexFacade.IsBatchJobCancelled(dbId, batchJobId);
		}

		/// <summary>
		/// Returns false with no save when there is no workspace or project loaded. The project's
		/// state then picks the save path.
		/// </summary>
		public async Task<bool> SaveProjectToDatabase()
		{
			if (SelectedWorkspace == null)
			{
				return false;
			}

			if (ProjectVM == null)
			{
				return false;
			}

			// An id of 0 means the project has never been stored. Uniqueness data is cleared so a
			// fresh check is made for the insert, and user-facing wording is used only outside
			// automation.
			if (ProjectVM.Id == 0)
			{
				ProjectVM.ProjectUniqueness = null;
				if (!ObjectManager.isFromAutomation)
				{
					return await SaveNewProjectToDatabase(useVerbiage: true);
				}
				return await SaveNewProjectToDatabase(useVerbiage: false);
				
			}
			else
			{
				// A read-only project is saved as a new copy. SourceProjectId records the id it
				// was copied from.
				if (ProjectVM.IsReadOnlyMode())
				{
					ProjectVM.ProjectUniqueness = null;
					ProjectVM.SourceProjectId = ProjectVM.Id;
					return await SaveNewProjectToDatabase(useVerbiage: true);
				}
				else if (ProjectVM.IsProjectCheckedOut())
				{
					// If the identity fields changed while the project was checked out, it is
					// stored as a new project linked to its source. Otherwise the existing record
					// is saved and checked in.
					if (ProjectUniquenessHelper.ProjectIdentityChanged(ProjectVM))
					{
						ProjectVM.SourceProjectId = ProjectVM.Id;
						return await SaveNewProjectToDatabase(useVerbiage: true);
					}
					else
					{
						return await SaveAndCheckInProjectToDatabase();
					}
				}
			}

			// Reached by an existing project that is neither read-only nor checked out, so nothing
			// is saved.
			return false;
		}

		/// <summary>
		/// Builds the uniqueness data from the current project and swaps in only the candidate
		/// name, so the check asks whether the renamed project would collide. SelectedWorkspace
		/// must not be null.
		/// </summary>
		public async Task<bool> IsProjectNameUnique(String projectName)
		{
			int workspaceId = SelectedWorkspace.WorkspaceId;
			var projectUniqueness = ProjectUniquenessFactory.CreateProjectUniquenessDto(ProjectVM);
			projectUniqueness.ProjectName = projectName;

			return await ZentaBexFacade.CheckProjectUniqueness(workspaceId, projectUniqueness);
		}

		public async Task<IEnumerable<ExportListDTO>> GetExportedLists(int workspaceId, string exportListType)
		{
			return await ZentaBexFacade.GetExportedLists(workspaceId, exportListType);
		}

		public async Task<int> CreateExportedList(int workspaceId, NewExportListDTO exportedList)
		{
			return await ZentaBexFacade.CreateExportedList(workspaceId, exportedList);
		}

		public async Task<bool> UpdateExportedListData(int databaseId, UpdateExportListDataDTO exportedList)
		{
			return await ZentaBexFacade.UpdateExportedListData(databaseId, exportedList);
		}

		public async Task<bool> CheckExportedListUniqueness(int workspaceId, ExportListUniquenessDto exportedList)
		{
			return await ZentaBexFacade.CheckExportListUniqueness(workspaceId, exportedList);
		}

		/// <summary>
		/// Prism requests raised to open the save and load dialogs for exported lists. The dialog
		/// result comes back through the Confirmation's Confirmed flag.
		/// </summary>
		public InteractionRequest<Confirmation> OpenSaveListToDbWindowRequest { get; set; }
		public InteractionRequest<Confirmation> OpenLoadListFromDbWindowRequest { get; set; }

		public ICommand SaveCollectionViewToDbCommand { get; private set; }

		/// <summary>
		/// Interactive save of the navigation definition as a collection-library export list.
		/// Failures are logged and shown as an error notification instead of propagating.
		/// </summary>
		public async Task SaveCollectionViewToDb()
		{
			try
			{
				await InitializeZentaBexIntegration();
				// SelectedWorkspace is captured here and written back after the database call on
				// the normal path.
				var currentWorkspace = SelectedWorkspace;

				var notificationTitle = "Save Export Collection Set";
				var saveCollectionSetToDatabaseView = new SaveExportListToDbViewModel(
					ExportListType.CollectionLibrary,
					this);
				var notification = new Confirmation { Content = saveCollectionSetToDatabaseView, Title = notificationTitle };

				// Raise returns after the dialog closes, and the Confirmed flag and the dialog
				// view model's fields are read after that.
				OpenSaveListToDbWindowRequest.Raise(notification);

				if (!notification.Confirmed)
				{
					return;
				}
				Telemetry?.TrackEvent("AriusDesktop.Save Collection Set To Database");

				var data = GetNavigationDefinitionAsString();

				// The dialog's action decides between creating a list and overwriting one, and the
				// list's workspace comes from the dialog. With any other action nothing is
				// written, but the workspace is still restored.
				if (saveCollectionSetToDatabaseView.ExportListAction == ExportListAction.CreateNew)
				{
					var newExportedList = new NewExportListDTO
					{
						ListData = data,
						ListName = saveCollectionSetToDatabaseView.ExportListName,
						ListType = ExportListType.CollectionLibrary.ToString()
					};

					await CreateExportedList(
						saveCollectionSetToDatabaseView.SelectedWorkspace.WorkspaceId,
						newExportedList);
				}
				else if (saveCollectionSetToDatabaseView.ExportListAction == ExportListAction.Overwrite)
				{
					var updateExportedList = new UpdateExportListDataDTO
					{
						ListData = data,
						ListName = saveCollectionSetToDatabaseView.ExportListName,
						ListType = ExportListType.CollectionLibrary.ToString()
					};

					await UpdateExportedListData(saveCollectionSetToDatabaseView.SelectedWorkspace.WorkspaceId,
						updateExportedList);
				}

				SelectedWorkspace = currentWorkspace;
			}
			catch (Exception ex)
			{
				ErrorHandler.Log("Failed to save collection set to the database", ex, "SaveCollectionViewToDb");
				ReportErrorRequest.Raise(new Notification { Content = "Failed to save collection set to the database.", Title = "Error" });
			}
		}

		private bool CanSaveCollectionViewToDb()
		{
			return true;
		}

		public ICommand LoadCollectionViewFromDbCommand { get; private set; }

		/// <summary>
		/// Interactive load of a collection set, guarded by two confirmations: one to pick the list
		/// and one to accept replacing every existing collection.
		/// </summary>
		public async Task LoadCollectionViewFromDb()
		{
			try
			{
				await InitializeZentaBexIntegration();

				var currentWorkspace = SelectedWorkspace;
				var notificationTitle = "Load Collection Set";
				var loadExportListFromDbViewModel = new LoadExportListFromDbViewModel(
					ExportListType.CollectionLibrary,
					this);

				var notification = new Confirmation { Content = loadExportListFromDbViewModel, Title = notificationTitle };
				OpenLoadListFromDbWindowRequest.Raise(notification);

				if (!notification.Confirmed)
				{
					return;
				}

				var data = loadExportListFromDbViewModel.TheSelectedExportList.ListData;
				// A picked list with blank data ends the load silently, before the replacement
				// warning is shown.
				if (string.IsNullOrWhiteSpace(data))
				{
					return;
				}

				var notificationConfirm = new Confirmation
				{
					Title = "Load Collection Set",
					Content = "Warning: The incoming Collection Set will replace all existing collections in this file. " +
						"Consider saving a copy of the current Collection Set before loading a new one. " + Environment.NewLine + Environment.NewLine +
						"Do you wish to continue?"
				};
				ContinueLoadingCollectionSetConfirmationRequest.Raise(notificationConfirm);

				if (!notificationConfirm.Confirmed)
				{
					return;
				}
				Telemetry?.TrackEvent("AriusDesktop.Load Collection Set From Database");

				// Order matters: the definition string is stored first, and the navigation objects
				// are rebuilt from it before the folder view and composites are pointed at the new
				// data.
				ProjectVM.NavigationDefinition = data;
				UpdateNavigationDefinitions(ProjectVM);

				var navigation = (VM.Navigation)ObjectManager.Instance.FindObjectFromExportID(eDataObjectType.Navigation);
				((FolderCollectionViewModel)FolderCollectionViewModel).SourceData = navigation.NavigationRoot;

				((CompositeVMData)ObjectManager.Instance.FindObjectFromExportID(eDataObjectType.Composite_Views)).AllComposites = ProjectVM.Composites.AllComposites;
				// Composites changed, so the composite manager is invalidated after AllComposites
				// is replaced.
				InvalidateCompositeManager();

				SelectedWorkspace = currentWorkspace;
			}
			catch (Exception ex)
			{
				ErrorHandler.Log("Failed to load collection set", ex, "LoadCollectionViewFromDb");
				ReportErrorRequest.Raise(new Notification { Content = "Failed to load collection set.", Title = "Error" });
			}
		}

		private bool CanLoadCollectionViewFromDb()
		{
			return true;
		}

		public async Task<Boolean> UpdateProjectStatus(int workspaceId, int projectId)
		{
			// BatchScriptParameter must hold a string here, otherwise the cast throws.
			var projectStatus = (string)BatchScriptParameter;

			return await ZentaBexFacade.UpdateProjectStatus(workspaceId, projectId, projectStatus);
		}

		public async Task<bool> SaveSdfsToHistoricalFactorLibrary()
		{
			// Always returns true. Any failure comes from the save call itself.
			ProjectVM.SaveExhibitSelectedAndInterpolatedDevelopmentFactors();
			return true;
		}

		/// <summary>
		/// The "Collection Set Name" parameter carries a numeric id as text. -1 is returned when it
		/// is absent or does not parse.
		/// </summary>
		protected Int32 GetLoadCollectionSetParameters(List<BatchScriptParameterDTO> parameters)
		{
			Int32 collectionSetId = -1;
			foreach (var parameter in parameters)
			{
				if (parameter.Name == "Collection Set Name")
				{
					Int32 value;
					if (Int32.TryParse((string)parameter.Value, out value))
					{
						collectionSetId = value;
					}
				}
			}

			return collectionSetId;
		}

		/// <summary>
		/// Batch counterpart of LoadCollectionViewFromDb with no dialogs. The list is picked by the
		/// int id held in BatchScriptParameter from the lists of the given type.
		/// </summary>
		public async Task<Boolean> LoadCollectionSetFromDb(int dbId, string exportedListType)
		{
			var currentWorkspace = SelectedWorkspace;
			var exportedLists = await GetExportedLists(dbId, exportedListType);
			var exportedListId = (int)BatchScriptParameter;
			var exportedList = exportedLists.FirstOrDefault(el => el.ExportListId == exportedListId);

			// An id with no matching list, such as -1 from the parameter reader, throws instead of
			// returning false.
			if (exportedList == null)
			{
				throw new Exception("Collection Set not found.");
			}

			var data = exportedList.ListData;
			// Blank list data counts as success and leaves the project unchanged.
			if (string.IsNullOrWhiteSpace(data))
			{
				return await Task.FromResult(true);
			}

			ProjectVM.NavigationDefinition = data;
			UpdateNavigationDefinitions(ProjectVM);

			var navigation = (VM.Navigation)ObjectManager.Instance.FindObjectFromExportID(eDataObjectType.Navigation);
			// A new folder collection view model replaces the existing one here, whereas the
			// interactive load only updates the existing one's SourceData.
			FolderCollectionViewModel = new FolderCollectionViewModel { SourceData = navigation.NavigationRoot };
			((CompositeVMData)ObjectManager.Instance.FindObjectFromExportID(eDataObjectType.Composite_Views)).AllComposites = ProjectVM.Composites.AllComposites;

			SelectedWorkspace = currentWorkspace;
			return await Task.FromResult(true);
		}

		/// <summary>
		/// Same pattern as the collection-set reader: a numeric id in text, or -1 when absent or
		/// not an integer.
		/// </summary>
		protected Int32 GetExhibitOptionsSetParameters(List<BatchScriptParameterDTO> parameters)
		{
			Int32 exhibitOptionSetId = -1;
			foreach (var parameter in parameters)
			{
				if (parameter.Name == "Exhibit Options Name")
				{
					Int32 value;
					if (Int32.TryParse((string)parameter.Value, out value))
					{
						exhibitOptionSetId = value;
					}
				}
			}

			return exhibitOptionSetId;
		}

		/// <summary>
		/// Returns the data-defaults list id parsed from its parameter, or -1.
		/// </summary>
		protected Int32 GetDataDefaultsSetParameters(List<BatchScriptParameterDTO> parameters)
		{
			Int32 dataDefaultSetId = -1;
			foreach (var parameter in parameters)
			{
				if (parameter.Name == "Data Defaults Name")
				{
					Int32 value;
					if (Int32.TryParse((string)parameter.Value, out value))
					{
						dataDefaultSetId = value;
					}
				}
			}

			return dataDefaultSetId;
		}

		/// <summary>
		/// Returns the exhibit-defaults list id parsed from its parameter, or -1.
		/// </summary>
		protected Int32 GetExhibitDefaultsSetParameters(List<BatchScriptParameterDTO> parameters)
		{
			Int32 exhibitDefaultsSetId = -1;
			foreach (var parameter in parameters)
			{
				if (parameter.Name == "Exhibit Defaults Name")
				{
					Int32 value;
					if (Int32.TryParse((string)parameter.Value, out value))
					{
						exhibitDefaultsSetId = value;
					}
				}
			}

			return exhibitDefaultsSetId;
		}

		/// <summary>
		/// Looks up the list by the id in BatchScriptParameter, throws when it is not found, and
		/// treats blank data as success with no changes.
		/// </summary>
		public async Task<Boolean> LoadExhibitOptionsFromDb(int dbId, string exportedListType)
		{
			var currentWorkspace = SelectedWorkspace;
			var exportedLists = await GetExportedLists(dbId, exportedListType);
			var exportedListId = (int)BatchScriptParameter;
			var exportedList = exportedLists.FirstOrDefault(el => el.ExportListId == exportedListId);

			if (exportedList == null)
			{
				throw new Exception("Exhibit Options not found.");
			}

			var data = exportedList.ListData;
			if (string.IsNullOrWhiteSpace(data))
			{
				return await Task.FromResult(true);
			}

			// The list data is JSON for an exhibit settings DTO, which is then applied as the
			// default exhibit options.
			var exhibitOptionsList = Newtonsoft.Json.JsonConvert.DeserializeObject<ExhibitSettingsDto>(data);
			SetDefaultExhibitOptions(exhibitOptionsList);

			SelectedWorkspace = currentWorkspace;
			return await Task.FromResult(true);
		}

		public async Task<Boolean> LoadDataDefaultsFromDb(int dbId, string exportedListType)
		{
			var currentWorkspace = SelectedWorkspace;
			var exportedLists = await GetExportedLists(dbId, exportedListType);
			var exportedListId = (int)BatchScriptParameter;
			var exportedList = exportedLists.FirstOrDefault(el => el.ExportListId == exportedListId);

			if (exportedList == null)
			{
				throw new Exception("Data Defaults not found.");
			}

			var data = exportedList.ListData;
			if (string.IsNullOrWhiteSpace(data))
			{
				return await Task.FromResult(true);
			}

			// Data defaults are stored as JSON keyed by int, and each key maps to a fill-blank
			// item passed on to FillBlanksSettings.
			var settingsList = Newtonsoft.Json.JsonConvert.DeserializeObject<IDictionary<int, FillBlankItem>>(data);
			FillBlanksSettings(settingsList);

			SelectedWorkspace = currentWorkspace;
			return await Task.FromResult(true);
		}

		public async Task<Boolean> LoadExhibitDefaultsFromDb(int dbId, string exportedListType)
		{
			var currentWorkspace = SelectedWorkspace;
			var exportedLists = await GetExportedLists(dbId, exportedListType);
			var exportedListId = (int)BatchScriptParameter;
			var exportedList = exportedLists.FirstOrDefault(el => el.ExportListId == exportedListId);

			if (exportedList == null)
			{
				throw new Exception("Exhibit Defaults not found.");
			}

			var data = exportedList.ListData;
			if (string.IsNullOrWhiteSpace(data))
			{
				return await Task.FromResult(true);
			}

			// The JSON is parsed into a token before the selection serializer reads it, and only
			// its Rules reach the project's exhibit defaults.
			var exhibitDefaults = ExhibitDefaultSelectionSerializer.Deserialize(Newtonsoft.Json.Linq.JToken.Parse(data));
			ProjectVM.ExhibitDefaults.Update(exhibitDefaults.Rules);

			SelectedWorkspace = currentWorkspace;
			return await Task.FromResult(true);
		}

		/// <summary>
		/// Shared path for applying exhibit-default rules from an already parsed JSON token.
		/// </summary>
		protected void SetExhibitDefaults(Newtonsoft.Json.Linq.JToken token)
		{
			var rules = ExhibitDefaultSelectionSerializer.Deserialize(token);
			this.ProjectVM.ExhibitDefaults.Update(rules.Rules);
		}

		public async Task<SettingsDto> GetSettings(int workspaceId, int databaseId, int projectId)
		{
			return await ZentaBexFacade.GetSettings(workspaceId, databaseId, projectId);
		}

		public async Task<ProjectInfoDto> GetProjectInfo(int databaseId, int projectId)
		{
			return await ZentaBexFacade.GetProjectInfo(databaseId, projectId);
		}

		public async Task<TodFactDatabaseDto> GetTodFactDatabase(int databaseId, string siteUrl)
		{
			// A blank site URL keeps whatever connection the facade already holds, and only a
			// non-blank one reconnects first.
			if (!string.IsNullOrWhiteSpace(siteUrl))
			{
				ZentaBexFacade.Connect(siteUrl);
			}
			return await ZentaBexFacade.GetTodFactDatabase(databaseId);
		}

		/// <summary>
		/// A null list means no permission. The match is exact and case-sensitive with the default
		/// string comparer.
		/// </summary>
		public bool HasLoadDataFromTodPermission(IEnumerable<string> permissions)
		{
			if (permissions == null)
			{
				return false;
			}
			return permissions.Contains("Data.LoadDataFromTod");
		}

		public ICommand SaveExhibitOptionsToFileCommand { get; }
		public async Task SaveExhibitOptionsToFile()
		{
			try
			{
				Telemetry?.TrackEvent("AriusDesktop. Save Exhibit Options To File.");
				// Build Data Dto
				var exhibitOptions = DtoFactory.CreateExhibitSettingsDto(ProjectVM);
				// Exhibit defaults are removed before serialising, so the saved file holds only
				// the exhibit options.
				exhibitOptions.ExhibitDefaults = null;

				// serialize to a file
				var json = Newtonsoft.Json.JsonConvert.SerializeObject(exhibitOptions);
				var fileHelper = new ExhibitOptionsFileHelper();
				// The JSON text is passed to the file helper for writing. Any failure, including
				// in building the DTO, is caught below and reported.
				await fileHelper.Save(json);
			}
			catch(Exception ex)
			{
				ErrorHandler.Log($"Failed to save Exhibit Options to File.", ex, "SaveExhibitOptionsToFile");
				ReportErrorRequest.Raise(new Notification { Content = "Failed to save Exhibit Options to File.", Title = "Error" });
			}
		}

		/// <summary>
		/// Always true, so the save-to-file command is never disabled.
		/// </summary>
		bool CanSaveExhibitOptionsToFile()
		{
			return true;
		}

		public ICommand LoadExhibitOptionsFromFileCommand { get; }
	}
}
