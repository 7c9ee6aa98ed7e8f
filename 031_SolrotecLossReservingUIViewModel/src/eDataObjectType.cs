namespace Solrotec.LossReserving.UI.ViewModel
{
	/// <summary>
	/// Types of data/tables that need to be saved out for a project.
	/// This is used for dependency casting logic.
	/// </summary>
	public enum eDataObjectType
	{
		/// <summary>
		/// Not_Set is the first member, so it is the value 0 and the default of any unassigned
		/// field of this type; treat it as "no table" rather than a real kind.
		/// </summary>
		Not_Set,

		//input data
		Paid_Loss_Cumulative,
		/// <summary>
		/// Members carry implicit sequential values, so inserting or reordering anywhere shifts
		/// every later value; any persisted or compared numeric value would then point at a
		/// different table kind.
		/// </summary>
		Paid_Loss_Incremental,
		Paid_Age_To_Age_Factors,
		Paid_Age_To_Age_FactorsEx,
		Incd_Loss_Cumulative,
		Incd_Loss_Incremental,
		Incd_Age_To_Age_Factors,
		Incd_Age_To_Age_FactorsEx,
		Mack_Paid_Age_To_Age_Factors,
		Mack_Paid_Age_To_Age_FactorsEx,
		Premiums_And_Exposures,
		Reported_Claims_Cumulative,
		Reported_Claims_Incremental,
		Reported_Claims_AgeToAge,
		Closed_Claims,
		UltimateClaimsAndLosses,

		/// <summary>
		/// The Bornhuetter-Ferguson and Cape Cod option entries sit ahead of the residual block, so
		/// the enum order does not follow the grouping of the comments around it.
		/// </summary>
		ODP_Bootstrap_Model_Options_Bornhuetter_Ferguson_Paid,
		ODP_Bootstrap_Model_Options_Bornhuetter_Ferguson_Incd,
		ODP_Bootstrap_Model_Options_Cape_Cod_Paid,
		ODP_Bootstrap_Model_Options_Cape_Cod_Incd,
		ODP_Bootstrap_Model_Options_Cape_Cod,

		//ODP
		Paid_Loss_Residual,
		Paid_Loss_Outlier,
		Paid_Loss_ActualVsExpectedTriangle,
		Paid_Loss_HeteroAdjustedResidualsTriangle,
		Paid_Loss_FittedIncrementalsTriangle,
		ODP_Bootstrap_Paid_Loss_Tail_Factors,
		ODP_Bootstrap_Paid_Loss_Extrapolation,
		ODP_Bootstrap_Paid_Loss_Standard_Deviation,
		Paid_Loss_Heteroscedasticity,
		Paid_Loss_FitStatistics,

		//ODP_CL_OtoBclass_controller
		PaidCL_Deterministic_Calculations,
		PaidCL_Unpaid,
		PaidCL_Cash_Flow,
		PaidCL_CDR,
		PaidCL_RunOff,
		PaidCL_Loss_Ratios,
		PaidCL_Mean_Incrementals,
		PaidCL_Standard_Deviation_Incrementals,

		//ODP_BF_OtoBClassModel
		PaidBF_Deterministic_Calculations,
		PaidBF_Unpaid,
		PaidBF_Cash_Flow,
		PaidBF_CDR,
		PaidBF_RunOff,
		PaidBF_Loss_Ratios,
		PaidBF_Mean_Incrementals,
		PaidBF_Standard_Deviation_Incrementals,

		//ODP_CC_OtoBClassModel
		PaidCC_Deterministic_Calculations,
		PaidCC_Unpaid,
		PaidCC_Cash_Flow,
		PaidCC_CDR,
		PaidCC_RunOff,
		PaidCC_Loss_Ratios,
		PaidCC_Mean_Incrementals,
		PaidCC_Standard_Deviation_Incrementals,

		//ODP_GL_OtoBClassModel
		PaidGL_Deterministic_Calculations,
		PaidGL_Unpaid,
		PaidGL_Cash_Flow,
		PaidGL_CDR,
		PaidGL_RunOff,
		PaidGL_Loss_Ratios,
		PaidGL_Mean_Incrementals,
		PaidGL_Standard_Deviation_Incrementals,

		/// <summary>
		/// The incurred ODP blocks mirror the paid ones member for member, except that no incurred
		/// GL block follows.
		/// </summary>
		Incd_Loss_Residual,
		Incd_Loss_Outlier,
		Incd_Loss_ActualVsExpectedTriangle,
		Incd_Loss_HeteroAdjustedResidualsTriangle,
		Incd_Loss_FittedIncrementalsTriangle,
		ODP_Bootstrap_Incd_Loss_Tail_Factors,
		ODP_Bootstrap_Incd_Loss_Extrapolation,
		ODP_Bootstrap_Incd_Loss_Standard_Deviation,
		Incd_Loss_Heteroscedasticity,
		Incd_Loss_FitStatistics,

		//ODP_CL_OtoBclass_controller
		IncdCL_Deterministic_Calculations,
		IncdCL_Unpaid,
		IncdCL_Cash_Flow,
		IncdCL_CDR,
		IncdCL_RunOff,
		IncdCL_Loss_Ratios,
		IncdCL_Mean_Incrementals,
		IncdCL_Standard_Deviation_Incrementals,

		//ODP_BF_OtoBClassModel
		IncdBF_Deterministic_Calculations,
		IncdBF_Unpaid,
		IncdBF_Cash_Flow,
		IncdBF_CDR,
		IncdBF_RunOff,
		IncdBF_Loss_Ratios,
		IncdBF_Mean_Incrementals,
		IncdBF_Standard_Deviation_Incrementals,

		//ODP_CC_OtoBClassModel
		IncdCC_Deterministic_Calculations,
		IncdCC_Unpaid,
		IncdCC_Cash_Flow,
		IncdCC_CDR,
		IncdCC_RunOff,
		IncdCC_Loss_Ratios,
		IncdCC_Mean_Incrementals,
		IncdCC_Standard_Deviation_Incrementals,	

		//summary results
		Summary_Assumptions_Model_Weights,
		Summary_Of_Results_By_Model,
		Summary_Deterministic_Calculations,
		Summary_Unpaid,
		Summary_Cash_Flow,
		Summary_CDR,
		Summary_RunOff,
		Summary_Loss_Ratios,
		Summary_Mean_Incrementals,
		Summary_Standard_Deviation_Incrementals,

		//aggregation results
		Aggregation_Assumptions_MLE_PaidPrior,
		Aggregation_Assumptions_MLE_PaidAfter,
		Aggregation_Assumptions_MLE_IncdPrior,
		Aggregation_Assumptions_MLE_IncdAfter,
		Aggregation_Assumptions_PairWise_PaidPrior,
		Aggregation_Assumptions_PairWise_PaidAfter,
		Aggregation_Assumptions_PairWise_IncdPrior,
		Aggregation_Assumptions_PairWise_IncdAfter,
		Aggregation_Assumptions_Rank_Correlation,
		Aggregation_Assumptions_User_Selected_Correlation,
		Aggregation_Unpaid,
		Aggregation_Cash_Flow,
		Aggregation_CDR,
		Aggregation_RunOff,
		Aggregation_Loss_Ratios,
		Aggregation_Mean_Incrementals,
		Aggregation_Standard_Deviation_Incrementals,

		//Hayne
		Hayne_BQ_Severity_Residuals,
		Hayne_BQ_Frequency_Residuals,
		Hayne_CC_Severity_Residuals,
		Hayne_CC_Frequency_Residuals,
		Hayne_CL_Severity_Residuals,
		Hayne_CL_Frequency_Residuals,
		Hayne_HC_Severity_Residuals,
		Hayne_HC_Frequency_Residuals,
		Hayne_BQ_Severity_Unpaid,
		Hayne_BQ_Frequency_Unpaid,
		Hayne_CC_Severity_Unpaid,
		Hayne_CC_Frequency_Unpaid,
		Hayne_CL_Severity_Unpaid,
		Hayne_CL_Frequency_Unpaid,
		Hayne_HC_Severity_Unpaid,
		Hayne_HC_Frequency_Unpaid,
		Hayne_BQ_Severity_RunOff,
		Hayne_BQ_Frequency_RunOff,
		Hayne_CC_Severity_RunOff,
		Hayne_CC_Frequency_RunOff,
		Hayne_CL_Severity_RunOff,
		Hayne_CL_Frequency_RunOff,
		Hayne_HC_Severity_RunOff,
		Hayne_HC_Frequency_RunOff,
		Hayne_BQ_Severity_Outlier,
		Hayne_BQ_Frequency_Outlier,
		Hayne_CC_Severity_Outlier,
		Hayne_CC_Frequency_Outlier,
		Hayne_CL_Severity_Outlier,
		Hayne_CL_Frequency_Outlier,
		Hayne_HC_Severity_Outlier,
		Hayne_HC_Frequency_Outlier,
		Hayne_BQ_Severity_LossRatio,
		Hayne_BQ_Frequency_LossRatio,
		Hayne_CC_Severity_LossRatio,
		Hayne_CC_Frequency_LossRatio,
		Hayne_CL_Severity_LossRatio,
		Hayne_CL_Frequency_LossRatio,
		Hayne_HC_Severity_LossRatio,
		Hayne_HC_Frequency_LossRatio,
		Hayne_BQ_Severity_Incrementals,
		Hayne_BQ_Frequency_Incrementals,
		Hayne_CC_Severity_Incrementals,
		Hayne_CC_Frequency_Incrementals,
		Hayne_CL_Severity_Incrementals,
		Hayne_CL_Frequency_Incrementals,
		Hayne_HC_Severity_Incrementals,
		Hayne_HC_Frequency_Incrementals,
		Hayne_BQ_Severity_Incrementals_Mean_Incrementals,
		Hayne_BQ_Frequency_Incrementals_Mean_Incrementals,
		Hayne_CC_Severity_Incrementals_Mean_Incrementals,
		Hayne_CC_Frequency_Incrementals_Mean_Incrementals,
		Hayne_CL_Severity_Incrementals_Mean_Incrementals,
		Hayne_CL_Frequency_Incrementals_Mean_Incrementals,
		Hayne_HC_Severity_Incrementals_Mean_Incrementals,
		Hayne_HC_Frequency_Incrementals_Mean_Incrementals,
		Hayne_BQ_Severity_Incrementals_Standard_Deviation_Incrementals,
		Hayne_BQ_Frequency_Incrementals_Standard_Deviation_Incrementals,
		Hayne_CC_Severity_Incrementals_Standard_Deviation_Incrementals,
		Hayne_CC_Frequency_Incrementals_Standard_Deviation_Incrementals,
		Hayne_CL_Severity_Incrementals_Standard_Deviation_Incrementals,
		Hayne_CL_Frequency_Incrementals_Standard_Deviation_Incrementals,
		Hayne_HC_Severity_Incrementals_Standard_Deviation_Incrementals,
		Hayne_HC_Frequency_Incrementals_Standard_Deviation_Incrementals,
		Hayne_BQ_Severity_CashFlow,
		Hayne_BQ_Frequency_CashFlow,
		Hayne_CC_Severity_CashFlow,
		Hayne_CC_Frequency_CashFlow,
		Hayne_CL_Severity_CashFlow,
		Hayne_CL_Frequency_CashFlow,
		Hayne_HC_Severity_CashFlow,
		Hayne_HC_Frequency_CashFlow,
		Hayne_BQ_Severity_Fit,
		Hayne_BQ_Frequency_Fit,
		Hayne_CC_Severity_Fit,
		Hayne_CC_Frequency_Fit,
		Hayne_CL_Severity_Fit,
		Hayne_CL_Frequency_Fit,
		Hayne_HC_Severity_Fit,
		Hayne_HC_Frequency_Fit,
		Hayne_BQ_Severity_Fit_Cumulative,
		Hayne_BQ_Severity_Fit_Incremental,
		Hayne_BQ_Severity_Fit_Theta,
		Hayne_BQ_Severity_Fit_Std,
		Hayne_BQ_Severity_Fit_Predicted_Incrementals,
		Hayne_BQ_Frequency_Fit_Cumulative,
		Hayne_BQ_Frequency_Fit_Incremental,
		Hayne_BQ_Frequency_Fit_Theta,
		Hayne_BQ_Frequency_Fit_Std,
		Hayne_BQ_Frequency_Fit_Predicted_Incrementals,
		Hayne_CC_Severity_Fit_Cumulative,
		Hayne_CC_Severity_Fit_Incremental,
		Hayne_CC_Severity_Fit_Theta,
		Hayne_CC_Severity_Fit_Std,
		Hayne_CC_Severity_Fit_Predicted_Incrementals,
		Hayne_CC_Frequency_Fit_Cumulative,
		Hayne_CC_Frequency_Fit_Incremental,
		Hayne_CC_Frequency_Fit_Theta,
		Hayne_CC_Frequency_Fit_Std,
		Hayne_CC_Frequency_Fit_Predicted_Incrementals,
		Hayne_CL_Severity_Fit_Cumulative,
		Hayne_CL_Severity_Fit_Incremental,
		Hayne_CL_Severity_Fit_Theta,
		Hayne_CL_Severity_Fit_Std,
		Hayne_CL_Severity_Fit_Predicted_Incrementals,
		Hayne_CL_Frequency_Fit_Cumulative,
		Hayne_CL_Frequency_Fit_Incremental,
		Hayne_CL_Frequency_Fit_Theta,
		Hayne_CL_Frequency_Fit_Std,
		Hayne_CL_Frequency_Fit_Predicted_Incrementals,
		Hayne_HC_Severity_Fit_Cumulative,
		Hayne_HC_Severity_Fit_Incremental,
		Hayne_HC_Severity_Fit_Theta,
		Hayne_HC_Severity_Fit_Std,
		Hayne_HC_Severity_Fit_Predicted_Incrementals,
		Hayne_HC_Frequency_Fit_Cumulative,
		Hayne_HC_Frequency_Fit_Incremental,
		Hayne_HC_Frequency_Fit_Theta,
		Hayne_HC_Frequency_Fit_Std,
		Hayne_HC_Frequency_Fit_Predicted_Incrementals,

		/// <summary>
		/// The graph groups list methods in HC, CL, CC, BQ order, the reverse of the table groups
		/// above, so do not rely on matching offsets between them.
		/// </summary>
		Hayne_HC_Frequency_NormalityGraph,
		Hayne_CL_Frequency_NormalityGraph,
		Hayne_CC_Frequency_NormalityGraph,
		Hayne_BQ_Frequency_NormalityGraph,
		Hayne_HC_Severity_NormalityGraph,
		Hayne_CL_Severity_NormalityGraph,
		Hayne_CC_Severity_NormalityGraph,
		Hayne_BQ_Severity_NormalityGraph,

		Hayne_HC_Frequency_ResidualGraph,
		Hayne_CL_Frequency_ResidualGraph,
		Hayne_CC_Frequency_ResidualGraph,
		Hayne_BQ_Frequency_ResidualGraph,
		Hayne_HC_Severity_ResidualGraph,
		Hayne_CL_Severity_ResidualGraph,
		Hayne_CC_Severity_ResidualGraph,
		Hayne_BQ_Severity_ResidualGraph,

		Hayne_HC_Frequency_UnpaidGraph,
		Hayne_CL_Frequency_UnpaidGraph,
		Hayne_CC_Frequency_UnpaidGraph,
		Hayne_BQ_Frequency_UnpaidGraph,
		Hayne_HC_Severity_UnpaidGraph,
		Hayne_CL_Severity_UnpaidGraph,
		Hayne_CC_Severity_UnpaidGraph,
		Hayne_BQ_Severity_UnpaidGraph,

		Mack_Diagnostics_Residual_Table,
		Mack_Diagnostics_TailFactorTable,
		Mack_PU_Unpaid_Table,
		Mack_PU_Cashflow,
		Mack_PU_RunOff,
		Mack_PU_Loss_Ratios,
		Mack_PTH_Unpaid_Table,
		Mack_PTH_Cashflow,
		Mack_PTH_CDR,
		Mack_PTH_RunOff,
		Mack_PTH_Loss_Ratios,
		Mack_PU_Incrementals_Mean_Incrementals,
		Mack_PU_Incrementals_Standard_Deviation_Incrementals,
		Mack_PTH_Incrementals_Mean_Incrementals,
		Mack_PTH_Incrementals_Standard_Deviation_Incrementals,
		Mack_Diagnostics_Extrapolation,
		Mack_TailFactorOptions,
		Mack_ModelOptions,

		//graphs
		UnpaidGraph_Graph,
		Residual_Graphs,
		ResidualRelative_Graphs,
		Normality_Graphs,
		SummaryDistribution_Graphs,

		//useredittable
		All_Model_Options, //meta group item.  Must be just above first model instance in the list.

		//These are not in the composition root with all the other collection items.
		//They are listed separately across the app for project save message behavior
		//and in the SetProjectInterimFileName method in the Shell View Model
		Project_Structure,
		Project_Settings,
		Project_ViewModel,

		BF_ModelOptions,
		CC_ModelOptions,
		CL_ModelOptions,
		ModelSelections,
		SettingSummary,

		//tailfactor
		Paid_TailFactorOptions,
		Incd_TailFactorOptions,
		Paid_TailFactorTable,
		Incd_TailFactorTable,

		//aggreation
		Aggregation_Container,

		//diagnostics
		Paid_DiagnosticOptions,
		Incd_DiagnosticOptions,
		Mack_DiagnosticOptions,
		NonUIElement,
		Dummy,

		/// <summary>
		/// The Hayne ultimate entries are appended here, apart from the other Hayne blocks, so
		/// existing values stay unchanged.
		/// </summary>
		Hayne_BQ_Severity_Ultimate,
		Hayne_BQ_Frequency_Ultimate,
		Hayne_CC_Severity_Ultimate,
		Hayne_CC_Frequency_Ultimate,
		Hayne_CL_Severity_Ultimate,
		Hayne_CL_Frequency_Ultimate,
		Hayne_HC_Severity_Ultimate,
		Hayne_HC_Frequency_Ultimate,

		ReservePro_Project,
		ReservePro_Input,
		ReservePro_Exhibit,
		ReservePro_InputVM,
		ReservePro_Method,
		ReservePro_Exhibit_BoxWhisker,
		ReservePro_FDUltimate_Loss,
		ReservePro_FDUltimate_ALAE,
		ReservePro_FDUltimate_Claims,
		ReservePro_FDUltimate_S_and_S,
		ReservePro_FDUltimate_Premiums,
		Composite_Views,
		System_Composite_Views,
		Navigation,
		SystemNavigation,
		ExportTable,
		RpTrendIndex,
		RpComparisonColumn,

		//Export Extract Table, used in the user output views area
		ExportExtractTable,

		//GLM Models
		Glm_Options,
		Glm_Weights,
		Glm_Param_Review,
		Glm_Model_Fit_Diagnostics,
		Glm_Fitted_Incrementals,
		Glm_Actual_Vs_Expected_Triangle,
		Glm_Pearson_Residuals,
		Glm_Deviance_Residuals,
		Glm_Residual_Graphs,
		Glm_Normality_Graph,
		Glm_Unpaid_Graph
	}
}
