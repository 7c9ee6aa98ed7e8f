/*
 * Copies stochastic model data from a segment's settings dictionary into the project's data
 * objects. It also holds the project's print, footnote, save-path, structure and settings state,
 * and a DisplayOrder-sorted copy of the segment list. Each stochastic entry is turned into a
 * JObject and handed to a StochasticDataJsonSerializer, which fills either a segment member or an
 * object that ObjectManager finds by segment UID and export id. Changing CurrentLOB runs a
 * recalculation, refreshes the segment math commands and then publishes the new segment. Every
 * property-change notification also goes to a Subject<string>, which RecyclePropertyObservable can
 * swap for a fresh one.
 */
using System;
using System.ComponentModel.Composition;
using System.Xml.Serialization;
using Solrotec.LossReserving.UI.Common.Events;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using Belnevan.Client.Common.Interfaces;
using ZentaBex.DesktopIntegration.Dtos;
using ObjectManager = Solrotec.LossReserving.UI.ViewModel.ObjectManager;
using Solrotec.ReservePro.ObjectModel;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Xaml;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Reactive.Subjects;
using Prirebex.Model.Interface;

namespace Solrotec.LossReserving.UI.ViewModel
{
	/// <summary>
	/// Defines the <see cref="ProjectViewModel" />
	/// </summary>
	public partial class ProjectViewModel : VMBase, INavigationSource, ISegmentManager, IProjectViewModel, IProjectModel
	{
		/// <summary>
		/// Loads every stochastic table of one segment from a settings dictionary keyed by fixed
		/// names. Three targets are segment members (Mack, HayneMLE, GLM); the rest are found
		/// through ObjectManager by the segment UID plus an eDataObjectType.
		/// </summary>
		void UpdateSegmentStocasticData(Segment segment, Dictionary<string, object> segmentSettingsDictionary)
		{

			// Only the "Mack" key is checked, and its presence is taken to mean the dictionary
			// holds stochastic data. If "Mack" is present, every other key read below must also be
			// present, because the Dictionary indexer throws KeyNotFoundException for a missing
			// key. Any table updated before that throw stays updated.
			if (!segmentSettingsDictionary.ContainsKey("Mack")) { return; }

			UpdateStochasticTable(segmentSettingsDictionary["Mack"], segment.Mack);
			UpdateStochasticTable(segmentSettingsDictionary["Hayne"], segment.HayneMLE);
			// From here on the target is looked up by export id, not taken from a segment member.
			// The dictionary key and the enum value do not always share a name (for example
			// "MackCdr" maps to Mack_PTH_CDR), so each pairing has to be kept as written.
			UpdateStochasticTable(segmentSettingsDictionary["MackCdr"], segment.UID, eDataObjectType.Mack_PTH_CDR);

			UpdateStochasticTable(segmentSettingsDictionary["OdpBfModelOption"], segment.UID, eDataObjectType.BF_ModelOptions);
			UpdateStochasticTable(segmentSettingsDictionary["OdpCcModelOption"], segment.UID, eDataObjectType.CC_ModelOptions);
			UpdateStochasticTable(segmentSettingsDictionary["OdpClModelOption"], segment.UID, eDataObjectType.CL_ModelOptions);
			UpdateStochasticTable(segmentSettingsDictionary["OdpBootstrapModelOptionsBfPaid"], segment.UID, eDataObjectType.ODP_Bootstrap_Model_Options_Bornhuetter_Ferguson_Paid);
			UpdateStochasticTable(segmentSettingsDictionary["OdpBootstrapModelOptionsBfIncd"], segment.UID, eDataObjectType.ODP_Bootstrap_Model_Options_Bornhuetter_Ferguson_Incd);
			UpdateStochasticTable(segmentSettingsDictionary["OdpModelWeights"], segment.UID, eDataObjectType.Summary_Assumptions_Model_Weights);

			UpdateStochasticTable(segmentSettingsDictionary["OdpSummaryDeterministicCalculation"], segment.UID, eDataObjectType.Summary_Deterministic_Calculations);
			UpdateStochasticTable(segmentSettingsDictionary["OdpSummaryResultsByModel"], segment.UID, eDataObjectType.Summary_Of_Results_By_Model);
			UpdateStochasticTable(segmentSettingsDictionary["OdpSummaryUnpaid"], segment.UID, eDataObjectType.Summary_Unpaid);
			UpdateStochasticTable(segmentSettingsDictionary["OdpSummaryCashFlow"], segment.UID, eDataObjectType.Summary_Cash_Flow);
			UpdateStochasticTable(segmentSettingsDictionary["OdpSummaryCdr"], segment.UID, eDataObjectType.Summary_CDR);
			UpdateStochasticTable(segmentSettingsDictionary["OdpSummaryRunOff"], segment.UID, eDataObjectType.Summary_RunOff);
			UpdateStochasticTable(segmentSettingsDictionary["OdpSummaryLossRatios"], segment.UID, eDataObjectType.Summary_Loss_Ratios);
			UpdateStochasticTable(segmentSettingsDictionary["OdpSummaryMeanIncrementals"], segment.UID, eDataObjectType.Summary_Mean_Incrementals);
			UpdateStochasticTable(segmentSettingsDictionary["OdpSummaryDistributionGraph"], segment.UID, eDataObjectType.SummaryDistribution_Graphs);
			UpdateStochasticTable(segmentSettingsDictionary["OdpSummaryUnpaidGraph"], segment.UID, eDataObjectType.UnpaidGraph_Graph);
			UpdateStochasticTable(segmentSettingsDictionary["ModelSelections"], segment.UID, eDataObjectType.ModelSelections);
			// The key carries an "AsString" suffix that the enum name lacks. ConvertToJObject
			// parses whatever the value's ToString yields, so a JSON string value works as well as
			// a JObject.
			UpdateStochasticTable(segmentSettingsDictionary["BootstrapModelOptionsCapeCodAsString"], segment.UID, eDataObjectType.ODP_Bootstrap_Model_Options_Cape_Cod);

			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidAgeToAgeLoss"], segment.UID, eDataObjectType.Paid_Age_To_Age_Factors);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidLossResiduals"], segment.UID, eDataObjectType.Paid_Loss_Residual);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidLossActualVsExpected"], segment.UID, eDataObjectType.Paid_Loss_ActualVsExpectedTriangle);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidLossOutlier"], segment.UID, eDataObjectType.Paid_Loss_Outlier);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidLossHSPResiduals"], segment.UID, eDataObjectType.Paid_Loss_HeteroAdjustedResidualsTriangle);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidLossFittedIncrementals"], segment.UID, eDataObjectType.Paid_Loss_FittedIncrementalsTriangle);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidTailFactor"], segment.UID, eDataObjectType.Paid_TailFactorOptions);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidHeteroscedasticity"], segment.UID, eDataObjectType.Paid_Loss_Heteroscedasticity);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidLossIncremental"], segment.UID, eDataObjectType.Paid_Loss_Incremental);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidLossFitStatistics"], segment.UID, eDataObjectType.Paid_Loss_FitStatistics);
			UpdateStochasticTable(segmentSettingsDictionary["OdpBootstrapPaidLossTailFactors"], segment.UID, eDataObjectType.ODP_Bootstrap_Paid_Loss_Tail_Factors);
			UpdateStochasticTable(segmentSettingsDictionary["OdpBootstrapPaidLossExtrapolation"], segment.UID, eDataObjectType.ODP_Bootstrap_Paid_Loss_Extrapolation);
			UpdateStochasticTable(segmentSettingsDictionary["OdpBootstrapPaidLossStandardDeviation"], segment.UID, eDataObjectType.ODP_Bootstrap_Paid_Loss_Standard_Deviation);

			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdAgeToAgeLoss"], segment.UID, eDataObjectType.Incd_Age_To_Age_Factors);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdLossResiduals"], segment.UID, eDataObjectType.Incd_Loss_Residual);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdLossActualVsExpected"], segment.UID, eDataObjectType.Incd_Loss_ActualVsExpectedTriangle);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdLossOutlier"], segment.UID, eDataObjectType.Incd_Loss_Outlier);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdLossHSPResiduals"], segment.UID, eDataObjectType.Incd_Loss_HeteroAdjustedResidualsTriangle);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdLossFittedIncrementals"], segment.UID, eDataObjectType.Incd_Loss_FittedIncrementalsTriangle);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdTailFactor"], segment.UID, eDataObjectType.Incd_TailFactorOptions);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdHeteroscedasticity"], segment.UID, eDataObjectType.Incd_Loss_Heteroscedasticity);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdLossIncremental"], segment.UID, eDataObjectType.Incd_Loss_Incremental);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdLossFitStatistics"], segment.UID, eDataObjectType.Incd_Loss_FitStatistics);
			UpdateStochasticTable(segmentSettingsDictionary["OdpBootstrapIncdLossTailFactors"], segment.UID, eDataObjectType.ODP_Bootstrap_Incd_Loss_Tail_Factors);
			UpdateStochasticTable(segmentSettingsDictionary["OdpBootstrapIncdLossExtrapolation"], segment.UID, eDataObjectType.ODP_Bootstrap_Incd_Loss_Extrapolation);
			UpdateStochasticTable(segmentSettingsDictionary["OdpBootstrapIncdLossStandardDeviation"], segment.UID, eDataObjectType.ODP_Bootstrap_Incd_Loss_Standard_Deviation);

			UpdateStochasticTable(segmentSettingsDictionary["OdpClosedClaims"], segment.UID, eDataObjectType.Closed_Claims);
			UpdateStochasticTable(segmentSettingsDictionary["OdpNormalityGraphs"], segment.UID, eDataObjectType.Normality_Graphs);
			UpdateStochasticTable(segmentSettingsDictionary["OdpResidualGraphs"], segment.UID, eDataObjectType.Residual_Graphs);
			UpdateStochasticTable(segmentSettingsDictionary["OdpResidualRelativeGraphs"], segment.UID, eDataObjectType.ResidualRelative_Graphs);


			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidBfDeterministicCalculations"], segment.UID, eDataObjectType.PaidBF_Deterministic_Calculations);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidBfUnpaid"], segment.UID, eDataObjectType.PaidBF_Unpaid);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidBfCashFlow"], segment.UID, eDataObjectType.PaidBF_Cash_Flow);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidBfCdr"], segment.UID, eDataObjectType.PaidBF_CDR);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidBfRunOff"], segment.UID, eDataObjectType.PaidBF_RunOff);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidBfLossRatios"], segment.UID, eDataObjectType.PaidBF_Loss_Ratios);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidBfMeanIncrementals"], segment.UID, eDataObjectType.PaidBF_Mean_Incrementals);

			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidCcDeterministicCalculations"], segment.UID, eDataObjectType.PaidCC_Deterministic_Calculations);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidCcUnpaid"], segment.UID, eDataObjectType.PaidCC_Unpaid);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidCcCashFlow"], segment.UID, eDataObjectType.PaidCC_Cash_Flow);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidCcCdr"], segment.UID, eDataObjectType.PaidCC_CDR);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidCcRunOff"], segment.UID, eDataObjectType.PaidCC_RunOff);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidCcLossRatios"], segment.UID, eDataObjectType.PaidCC_Loss_Ratios);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidCcMeanIncrementals"], segment.UID, eDataObjectType.PaidCC_Mean_Incrementals);

			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidClDeterministicCalculations"], segment.UID, eDataObjectType.PaidCL_Deterministic_Calculations);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidClUnpaid"], segment.UID, eDataObjectType.PaidCL_Unpaid);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidClCashFlow"], segment.UID, eDataObjectType.PaidCL_Cash_Flow);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidClCdr"], segment.UID, eDataObjectType.PaidCL_CDR);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidClRunOff"], segment.UID, eDataObjectType.PaidCL_RunOff);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidClLossRatios"], segment.UID, eDataObjectType.PaidCL_Loss_Ratios);
			UpdateStochasticTable(segmentSettingsDictionary["OdpPaidClMeanIncrementals"], segment.UID, eDataObjectType.PaidCL_Mean_Incrementals);

			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdBfDeterministicCalculations"], segment.UID, eDataObjectType.IncdBF_Deterministic_Calculations);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdBfUnpaid"], segment.UID, eDataObjectType.IncdBF_Unpaid);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdBfCashFlow"], segment.UID, eDataObjectType.IncdBF_Cash_Flow);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdBfCdr"], segment.UID, eDataObjectType.IncdBF_CDR);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdBfRunOff"], segment.UID, eDataObjectType.IncdBF_RunOff);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdBfLossRatios"], segment.UID, eDataObjectType.IncdBF_Loss_Ratios);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdBfMeanIncrementals"], segment.UID, eDataObjectType.IncdBF_Mean_Incrementals);

			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdCcDeterministicCalculations"], segment.UID, eDataObjectType.IncdCC_Deterministic_Calculations);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdCcUnpaid"], segment.UID, eDataObjectType.IncdCC_Unpaid);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdCcCashFlow"], segment.UID, eDataObjectType.IncdCC_Cash_Flow);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdCcCdr"], segment.UID, eDataObjectType.IncdCC_CDR);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdCcRunOff"], segment.UID, eDataObjectType.IncdCC_RunOff);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdCcLossRatios"], segment.UID, eDataObjectType.IncdCC_Loss_Ratios);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdCcMeanIncrementals"], segment.UID, eDataObjectType.IncdCC_Mean_Incrementals);

			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdClDeterministicCalculations"], segment.UID, eDataObjectType.IncdCL_Deterministic_Calculations);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdClUnpaid"], segment.UID, eDataObjectType.IncdCL_Unpaid);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdClCashFlow"], segment.UID, eDataObjectType.IncdCL_Cash_Flow);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdClCdr"], segment.UID, eDataObjectType.IncdCL_CDR);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdClRunOff"], segment.UID, eDataObjectType.IncdCL_RunOff);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdClLossRatios"], segment.UID, eDataObjectType.IncdCL_Loss_Ratios);
			UpdateStochasticTable(segmentSettingsDictionary["OdpIncdClMeanIncrementals"], segment.UID, eDataObjectType.IncdCL_Mean_Incrementals);

			UpdateStochasticTable(segmentSettingsDictionary["HayneBQSeverityUnpaid"], segment.UID, eDataObjectType.Hayne_BQ_Severity_Unpaid);
			UpdateStochasticTable(segmentSettingsDictionary["HayneBQFrequencyUnpaid"], segment.UID, eDataObjectType.Hayne_BQ_Frequency_Unpaid);

			UpdateStochasticTable(segmentSettingsDictionary["HayneCCSeverityUnpaid"], segment.UID, eDataObjectType.Hayne_CC_Severity_Unpaid);
			UpdateStochasticTable(segmentSettingsDictionary["HayneCCFrequencyUnpaid"], segment.UID, eDataObjectType.Hayne_CC_Frequency_Unpaid);

			UpdateStochasticTable(segmentSettingsDictionary["HayneCLSeverityUnpaid"], segment.UID, eDataObjectType.Hayne_CL_Severity_Unpaid);
			UpdateStochasticTable(segmentSettingsDictionary["HayneCLFrequencyUnpaid"], segment.UID, eDataObjectType.Hayne_CL_Frequency_Unpaid);

			UpdateStochasticTable(segmentSettingsDictionary["HayneHCSeverityUnpaid"], segment.UID, eDataObjectType.Hayne_HC_Severity_Unpaid);
			UpdateStochasticTable(segmentSettingsDictionary["HayneHCFrequencyUnpaid"], segment.UID, eDataObjectType.Hayne_HC_Frequency_Unpaid);

			UpdateStochasticTable(segmentSettingsDictionary["MackDiagnosticsExtrapolation"], segment.UID, eDataObjectType.Mack_Diagnostics_Extrapolation);

			UpdateStochasticTable(segmentSettingsDictionary["GLMWeights"], segment.UID, eDataObjectType.Glm_Weights);
			UpdateStochasticTable(segmentSettingsDictionary["GLMParamReview"], segment.UID, eDataObjectType.Glm_Param_Review);
			UpdateStochasticTable(segmentSettingsDictionary["GLMModelFitDiagnostics"], segment.UID, eDataObjectType.Glm_Model_Fit_Diagnostics);
			UpdateStochasticTable(segmentSettingsDictionary["GLM_Unpaid_Graph"], segment.UID, eDataObjectType.Glm_Unpaid_Graph);
			UpdateStochasticTable(segmentSettingsDictionary["GLM_Normality_Graph"], segment.UID, eDataObjectType.Glm_Normality_Graph);
			UpdateStochasticTable(segmentSettingsDictionary["GLM_Residual_Graphs"], segment.UID, eDataObjectType.Glm_Residual_Graphs);
			// GLM is filled last and, like Mack and HayneMLE, goes straight into a segment member
			// rather than through an ObjectManager lookup.
			UpdateStochasticTable(segmentSettingsDictionary["GLM"], segment.GLM);
		}
		/// <summary>
		/// The enum is passed by its name: exportId.ToString() gives the member name, such as
		/// "Summary_Unpaid". The third lookup argument is always an empty string here. Whatever
		/// FindObjectFromExportID returns is passed unchanged to Deserialize.
		/// </summary>
		public void UpdateStochasticTable(object data, string segmentUid, eDataObjectType exportId)
		{
			var obj = ObjectManager.Instance.FindObjectFromExportID(segmentUid, exportId.ToString(), "");
			var serializer = new StochasticDataJsonSerializer(true);
			serializer.Deserialize(obj, ConvertToJObject(data));
		}

		/// <summary>
		/// Normalises the three shapes stored in the settings dictionary. Null becomes an empty
		/// JObject, so deserialization still runs with no properties. A JObject is returned as the
		/// same instance. Anything else is formatted with ToString and parsed; text that is not a
		/// JSON object makes JObject.Parse throw.
		/// </summary>
		private JObject ConvertToJObject(object data)
		{
			if (data == null)
			{
				return new JObject();
			}

			var jObjecData = data as JObject;
			if (jObjecData != null)
			{
				return jObjecData;
			}

			return JObject.Parse(data.ToString());
		}

		/// <summary>
		/// Overload for targets that are already in hand, such as segment.Mack. It uses the same
		/// serializer setting and the same JObject conversion as the lookup overload.
		/// </summary>
		public void UpdateStochasticTable(object data, ISpecialSerializer obj)
		{
			var serializer = new StochasticDataJsonSerializer(true);
			serializer.Deserialize(obj, ConvertToJObject(data));
		}
		/// <summary>
		/// Tri-state: null means no lock state has been set. Only code in this assembly can assign
		/// it.
		/// </summary>
		public bool? Locked { get; internal set; }
		/// <summary>
		/// Gets or sets the Id
		/// the Id of the "Project"
		/// </summary>
		public int Id
		{
			get { return _id; }
			set { _id = value; }
		}
		/// <summary>
		/// Zero is the "not yet stored" marker. Any non-zero id, including a negative one, counts
		/// as saved.
		/// </summary>
		public bool IsSavedInTheDatabase
		{
			get { return this._id != 0; }
		}
		/// <summary>
		/// Builds a new composite on every get from the three current item properties. Assigning
		/// one of those properties later is not reflected in a composite that was taken earlier.
		/// </summary>
		public Model.Printing.PrintingPageSetupCompositeItem PrintingPageSetupCompositeItem
		{
			get
			{
				return new Model.Printing.PrintingPageSetupCompositeItem()
				{
					PageSetupItem = PrintingPageSetupItem,
					PageTitlesItem = PrintingPageTitlesItem,
					PrintOptionsItem = PrintingPrintOptionsItem,
				};
			}
		}
		public PrintingPageSetupItem PrintingPageSetupItem
		{
			get { return _defaultPrintingPageSetupItem; }
			set { _defaultPrintingPageSetupItem = value; }
		}
		public PrintingPageTitlesItem PrintingPageTitlesItem
		{
			get { return _defaultPrintingPageTitlesItem; }
			set { _defaultPrintingPageTitlesItem = value; }
		}
		public PrintingPrintOptionsItem PrintingPrintOptionsItem
		{
			get { return _defaultPrintingPrintOptionsItem; }
			set { _defaultPrintingPrintOptionsItem = value; }
		}
		public PrintJobOptions PrintJobOptions
		{
			get { return _printOptionsItem; }
			set { _printOptionsItem = value; }
		}
		/// <summary>
		/// this property holds the footnote ids and footnote definition defined in the Project source Arius file
		/// </summary>
		public IDictionary<int, string> ImportedAriusSourceFileGlobalFootnotesDictionary { get; set; }
		/// <summary>
		/// this property holds any new footnote ids and footnote definition to be added to the footnotes list in this project
		/// </summary>
		public Dictionary<int, string> GlobalFootnotesDictionary
		{
			get { return _globalFootnotesDictionary; }
		}
		/// <summary>
		/// A missing id gives string.Empty rather than throwing, so callers cannot tell "no
		/// footnote" from an empty definition.
		/// </summary>
		public string GetDefaultFootnote(int id)
		{
			if (!_globalFootnotesDictionary.TryGetValue(id, out string result))
				return string.Empty;
			return result;
		}
		/// <summary>
		/// Removes the id from both the definition dictionary and the application-flag dictionary
		/// so the two stay keyed alike. Dictionary.Remove returns false on a missing id, so
		/// removing an unknown id does nothing.
		/// </summary>
		public void RemoveGlobalFootnote(int id)
		{
			GlobalFootnotesDictionary.Remove(id);
			FootnotesApplicationDictionary.Remove(id);
		}
		/// <summary>
		/// Private per-footnote flags kept beside GlobalFootnotesDictionary under the same ids;
		/// RemoveGlobalFootnote removes both entries together.
		/// </summary>
		Dictionary<int, bool> FootnotesApplicationDictionary
		{
			get { return _footnotesApplicationDictionary; }
		}
		/// <summary>
		/// Gets or sets the ProjectSaveFilePath
		/// </summary>
		[XmlIgnore]
		public string ProjectSaveFilePath
		{
			get { return _ProjectSaveFilePath; }
			// Setting the path, even to the same value, always recomputes the derived file parts
			// and tells the project bar (a save under a new name changes it).
			set
			{
				_ProjectSaveFilePath = value;
				SetProjectFileParts();
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Gets the structure
		/// </summary>
		public Structure Structure
		{
			// Created on first read and kept, so callers always get a non-null instance and share
			// that single one.
			get
			{
				if (_structure == null)
				{
					_structure = new Structure();
				}
				return _structure;
			}
		}

		/// <summary>
		/// Gets the Run Assumption and Output Structures
		/// </summary>
		public ProjectSettings Settings
		{
			// Created on first read with this view model and Structure, so the first access to
			// Settings also forces Structure into existence.
			get
			{
				if (_settings == null)
				{

					_settings = new ProjectSettings(this, this.Structure);
				}
				return _settings;
			}
		}

		/// <summary>
		/// Applies a new structure rule, updates the settings from the project object, and always
		/// clears the rule in finally. The finally block ensures a throw from either update step
		/// cannot leave the temporary rule in place for later settings changes.
		/// </summary>
		public void UpdateStructureAfterRPStructureChange(Solrotec.ReservePro.ObjectModel.Project rpProj, int rowOffset, bool clearAssumptions)
		{
			var structureSettings = Settings;
			try
			{
				if (structureSettings != null)
				{
					// The rule is set from the project's development period length before
					// UpdateFromRpProject runs, so the update sees it in effect.
					structureSettings.ApplyRuleAfterStuctureChange(rpProj.DevPeriodLength);
					structureSettings.UpdateFromRpProject(rpProj, rowOffset, clearAssumptions);
				}
			}
			finally
			{
				if (structureSettings != null)
				{
					structureSettings.ClearStructureChangeRule();
				}
			}
		}

		/// <summary>
		/// Adds nothing to the base call; arguments and result pass through unchanged.
		/// </summary>
		public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
		{
			return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
		}

		/// <summary>
		/// Gets or sets the SelectedPrintedSegments.
		/// </summary>
		public List<Segment> SelectedPrintedSegments { get; set; }
		/// <summary>
		/// Gets or sets the Segments.
		/// </summary>
		public ObservableCollection<Segment> Segments { get; private set; }
		/// <summary>
		/// Built on first read from Segments sorted by DisplayOrder. After that it only changes
		/// through PopulateOrderedSegments or RefreshOrderedSegments, not through edits to
		/// Segments.
		/// </summary>
		public ObservableCollection<Segment> OrderedSegments
		{
			get
			{
				if (_orderedSegments == null)
				{
					PopulateOrderedSegments();
				}
				return _orderedSegments;
			}
		}

		/// <summary>
		/// With no argument, rebuilds the list from Segments; OrderBy is stable, so segments with
		/// equal DisplayOrder keep their Segments order. With an argument, merges the new segments
		/// into the existing list without re-sorting it, and does not check whether a segment is
		/// already present.
		/// </summary>
		void PopulateOrderedSegments(IEnumerable<Segment> newSegments = null)
		{
			if (_orderedSegments == null)
			{
				_orderedSegments = new ObservableCollection<Segment>();
			}

			if (newSegments == null)
			{
				_orderedSegments.Clear();
				foreach (var s in Segments.OrderBy(a => a.DisplayOrder))
				{
					_orderedSegments.Add(s);
				}
			}
			else
			{
				// Each new segment goes before the first existing one with a strictly greater
				// DisplayOrder, so a tie lands after the existing equal entries. Example: existing
				// orders [1,3,5] and new [4,2] sort to [2,4]; 2 goes in at index 1, giving
				// [1,2,3,5]; then 4 goes before 5, giving [1,2,3,4,5].
				foreach (var s in newSegments.OrderBy(a => a.DisplayOrder))
				{
					bool added = false;

					for (int i = 0; i < _orderedSegments.Count; i++)
					{
						if (s.DisplayOrder < _orderedSegments[i].DisplayOrder)
						{
							_orderedSegments.Insert(i, s);
							added = true;
							break;
						}
					}

					// No existing entry has a greater DisplayOrder, so the segment belongs at the
					// end; this also covers an empty list.
					if (!added)
						_orderedSegments.Add(s);
				}
			}
		}

		/// <summary>
		/// Setting the field to null makes the next populate create a new collection instance
		/// instead of clearing the old one. Anyone holding the previous OrderedSegments reference
		/// keeps the stale list. The property-changed notice lets bindings fetch the new instance.
		/// </summary>
		public void RefreshOrderedSegments()
		{
			_orderedSegments = null;
			PopulateOrderedSegments();

			RaisePropertyChanged(nameof(OrderedSegments));
		}

		/// <summary>
		/// Exported through MEF under the contract name "ProjectSegmentsList". Each read returns a
		/// new List snapshot, or an empty list when Segments is null, so changes to the returned
		/// list do not reach Segments.
		/// </summary>
		[Export("ProjectSegmentsList")]
		public List<Segment> SegmentsList { get { return (Segments == null) ? new List<Segment>() : Segments.ToList(); } }
		/// <summary>
		/// Gets or sets the CurrentLOB.
		/// </summary>
		public Segment CurrentLOB
		{
			get { return _selectedSegment; }
			set
			{
				// Uses the == operator, so assigning the current segment again raises no
				// notification, no recalculation and no event.
				if (!(value == _selectedSegment))
				{

					_selectedSegment = value;
					// The OnPropertyChanged override reacts to this name by recalculating all
					// segments and updating the math commands. All of that finishes before the
					// event below is published.
					OnPropertyChanged("CurrentLOB");

					// Publishes the value just assigned, which may be null. The publish is skipped
					// when no event aggregator event is set.
					segmentChangedEvent?.Publish(CurrentLOB);
				}
			}
		}

		/// <summary>
		/// Static, so subscribers hear about every ProjectViewModel and stay attached regardless of
		/// instance lifetime.
		/// </summary>
		public static event ProjectLoadedHandler ProjectLoaded;
		public delegate void ProjectLoadedHandler();

		/// <summary>
		/// Raises ProjectLoaded through TaskManager.Invoke, but not when ObjectManager reports an
		/// automation run or when nobody has subscribed.
		/// </summary>
		public static void RefreshNavigation()
		{
			if (!ObjectManager.isFromAutomation && ProjectLoaded != null)
			{
				Solrotec.LossReserving.UI.Common.Global.TaskManager.Invoke(() =>
				{
					ProjectLoaded();
				});
			}
		}

		/// <summary>
		/// Notification order is: base handlers first, then the current-segment hook for
		/// "CurrentLOB", then the property name pushed to propertyObservable. Observers of the
		/// subject therefore see CurrentLOB only after recalculation is done.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			if ("CurrentLOB".Equals(propertyName))
			{
				OnCurrentSegmentChanged();
			}
			propertyObservable.OnNext(propertyName);
		}

		/// <summary>
		/// Recalculation comes before the command update, so the command state is computed from
		/// fresh results.
		/// </summary>
		void OnCurrentSegmentChanged()
		{
			RecalculateAllSegments();
			UpdateSegmentMathCommands();
		}

		/// <summary>
		/// The new subject is installed before the old one is completed, so any notification raised
		/// while old observers handle OnCompleted goes to the new subject. Observers of the old
		/// subject get no further names and must subscribe again through the field.
		/// </summary>
		void RecyclePropertyObservable()
		{
			var previousObservable = propertyObservable;
			propertyObservable = new Subject<string>();
			previousObservable?.OnCompleted();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectViewModel" /> class without default settings.
		/// </summary>
		public ProjectViewModel() : this(null, null)
		{
		}
	}
}
