/*
 * Hands out Excel export builders keyed by the kind of data object, and separately maps each kind
 * to fixed descriptive text. CreateInstance asks the global service locator for an
 * ExcelPartsBuilder registered under the enum member's name, then writes the requested kind and
 * the caller's title into that builder before returning it. GetTablePath is a static lookup into a
 * private dictionary that is built once when the type initializes and is only read afterwards;
 * kinds missing from it yield "Unknown". The two paths do not call each other: CreateInstance
 * takes its title from the caller and never reads the dictionary. ServiceLocator.Current must be
 * configured before CreateInstance runs, while GetTablePath needs no setup and no factory
 * instance.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using CommonServiceLocator;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder
{
    /// <summary>
    /// Exported to MEF under its own type, and the Shared policy makes a container give the same
    /// factory object to every importer. This is workable because the class has no instance fields.
    /// Each call works only on its arguments, the service locator and the static table, so
    /// concurrent callers of the one shared instance do not share any per-call state through it.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ExcelPartsBuilderFactory
    {
        /// <summary>
        /// MEF creates the exported part through this public parameterless constructor, since no
        /// constructor is marked [ImportingConstructor]. There is nothing to set up here. The only
        /// state the class has is the static TablePaths dictionary, which the type initializer
        /// fills before the first static member access, not this constructor.
        /// </summary>
        public ExcelPartsBuilderFactory()
        {
        }

        /// <summary>
        /// Resolves a builder for one data-object kind and stamps it with the kind and a
        /// caller-supplied title. For example, CreateInstance(eDataObjectType.Summary_Unpaid,
        /// "Summary Unpaid Table") looks up the locator key "Summary_Unpaid" and returns that
        /// builder with _objectType = Summary_Unpaid and _tablePath = "Summary Unpaid Table". The
        /// title is not checked, so null or empty text is stored exactly as given.
        /// </summary>
        public ExcelPartsBuilder CreateInstance(eDataObjectType objectType, string title)
        {
            // The lookup key is the enum member's name from ToString(), so an ExcelPartsBuilder
            // must be registered under that exact name for each kind exported. Renaming an
            // eDataObjectType member changes the key, and the registration name has to change with
            // it. A value cast from an integer that is not a defined member turns into its digits,
            // such as "999", and those digits become the key. CommonServiceLocator's GetInstance
            // throws ActivationException when it cannot resolve the key. Reading Current before a
            // locator provider has been set also fails.
            ExcelPartsBuilder excerBuilder = ServiceLocator.Current.GetInstance<ExcelPartsBuilder>(objectType.ToString());

            // The kind is written after resolution, so the builder the locator produced is tied to
            // the requested kind whatever state it came with. These writes change the returned
            // object itself. If the locator hands back the same object for more than one call, it
            // holds the values from the most recent call.
            excerBuilder._objectType = objectType;
            // The caller's title is stored exactly as passed. TablePaths is not consulted here, so
            // the mapped text from GetTablePath reaches a builder only if a caller passes it in as
            // the title.
            excerBuilder._tablePath = title;

            // Returns the same object the locator resolved, now carrying both the kind and the
            // title written just above.
            return excerBuilder;
        }

        /// <summary>
        /// Fixed map from data-object kind to descriptive path text, grouped by region into ODP,
        /// Hayne and Mack entries. Keys must be unique: a repeated key makes the initializer's Add
        /// throw ArgumentException during type initialization, which then surfaces as
        /// TypeInitializationException on first use of the class's statics. Values may repeat. For
        /// example, the ten Aggregation_Assumptions_* kinds all map to "Aggregation &gt;
        /// Assumptions &gt; Correlation Matrixes &gt; ", so the text cannot tell those kinds apart
        /// or be mapped back to one kind. Strings are stored verbatim, including the leading " &gt;
        /// " on the Hayne fit-detail entries and the leading space on Hayne_CL_Frequency_CashFlow.
        /// readonly only stops reassigning the reference, and no shown code changes the contents
        /// after initialization.
        /// </summary>
        private static readonly Dictionary<eDataObjectType, string> TablePaths =
    new Dictionary<eDataObjectType, string>
    {
        {eDataObjectType.Paid_Loss_Cumulative, "Cumulative Paid Loss"},
        {eDataObjectType.Paid_Loss_Incremental, "Incremental Paid Loss"},
        {eDataObjectType.Paid_Age_To_Age_Factors, "Age-To-Age Paid Loss Factors"},
        {eDataObjectType.Paid_Age_To_Age_FactorsEx, "Paid Loss Averages"},
        {eDataObjectType.Incd_Loss_Cumulative, "Cumulative Incurred Losses"},
        {eDataObjectType.Incd_Loss_Incremental, "Incremental Incurred Loss"},
        {eDataObjectType.Incd_Age_To_Age_Factors, "Age-To-Age Incurred Loss Factors"},
        {eDataObjectType.Incd_Age_To_Age_FactorsEx, "Incurred Loss Averages"},
        {eDataObjectType.Mack_Paid_Age_To_Age_Factors, "Mack Age-To-Age Paid Loss Factors"},
        {eDataObjectType.Mack_Paid_Age_To_Age_FactorsEx, "Mack Paid Loss Averages"},
        {eDataObjectType.Premiums_And_Exposures, "Premiums & Exposures"},

        #region ODP data
        {eDataObjectType.ODP_Bootstrap_Model_Options_Bornhuetter_Ferguson_Paid,"ODP Bootstrap Bornhuetter-Ferguson Model Assumptions"},
        {eDataObjectType.ODP_Bootstrap_Model_Options_Bornhuetter_Ferguson_Incd,"ODP Bootstrap Incurred Bornhuetter-Ferguson"},
        {eDataObjectType.ODP_Bootstrap_Model_Options_Cape_Cod_Paid,"ODP Bootstrap Paid Cape Cod"},
        {eDataObjectType.ODP_Bootstrap_Model_Options_Cape_Cod_Incd,"ODP Bootstrap Incurred Cape Cod"},
        {eDataObjectType.Paid_Loss_Residual,                  "ODP Bootstrap Paid Loss Residuals"},
        {eDataObjectType.Paid_Loss_Outlier,                        "ODP Bootstrap Paid Loss Outliers"},
        {eDataObjectType.ODP_Bootstrap_Paid_Loss_Tail_Factors,"ODP Bootstrap Paid Loss Tail Factor"},
        {eDataObjectType.ODP_Bootstrap_Paid_Loss_Extrapolation,"ODP Bootstrap Paid Loss Tail Factor Extrapolation"},
        {eDataObjectType.ODP_Bootstrap_Paid_Loss_Standard_Deviation,"ODP Bootstrap Paid Loss Tail Factor Standard Deviation Age-to-Age Factors"},
        {eDataObjectType.Paid_Loss_Heteroscedasticity,             "ODP Bootstrap Paid Loss Heteroscedasicty"},
        //  Stochastic Model - Paid CL
        {eDataObjectType.PaidCL_Deterministic_Calculations,     "ODP Bootstrap Paid Loss Chain Ladder Deterministic Calculations"},
        {eDataObjectType.PaidCL_Unpaid,                        "ODP Bootstrap Paid Loss Chain Ladder Unpaid Estimates"},
        {eDataObjectType.PaidCL_Cash_Flow,                "ODP Bootstrap Paid Loss Chain Ladder Cash Flow"},
        {eDataObjectType.PaidCL_CDR,               "ODP Bootstrap Paid Loss Chain Ladder CDR"},
        {eDataObjectType.PaidCL_RunOff,                     "ODP Bootstrap Paid Loss Chain Ladder Run-off"},

        {eDataObjectType.PaidCL_Loss_Ratios,              "ODP Bootstrap Paid Loss Chain Ladder Loss Ratios"},
        {eDataObjectType.PaidCL_Mean_Incrementals,      "ODP Bootstrap Paid Loss Chain Ladder Mean Incrementals"},
        {eDataObjectType.PaidCL_Standard_Deviation_Incrementals,  "ODP Bootstrap Paid Loss Chain Ladder Standard Deviation Incrementals"},
        //  Stochastic Model - Paid BF
        {eDataObjectType.PaidBF_Deterministic_Calculations, "ODP Bootstrap Paid Loss Bornhuetter-Ferguson Deterministic Calculations"},
        {eDataObjectType.PaidBF_Unpaid,                    "ODP Bootstrap Paid Loss Bornhuetter-Ferguson Unpaid Estimates"},
        {eDataObjectType.PaidBF_Cash_Flow,                "ODP Bootstrap Paid Loss Bornhuetter-Ferguson Cash Flow"},
        {eDataObjectType.PaidBF_CDR,               "ODP Bootstrap Paid Loss Bornhuetter-Ferguson CDR"},
        {eDataObjectType.PaidBF_RunOff,                    "ODP Bootstrap Paid Loss Bornhuetter-Ferguson Run-off"},

        {eDataObjectType.PaidBF_Loss_Ratios,              "ODP Bootstrap Paid Loss Bornhuetter-Ferguson Loss Ratios"},
        {eDataObjectType.PaidBF_Mean_Incrementals,      "ODP Bootstrap Paid Loss Bornhuetter-Ferguson Mean Incrementals"},
        {eDataObjectType.PaidBF_Standard_Deviation_Incrementals,  "ODP Bootstrap Paid Loss Bornhuetter-Ferguson Standard Deviation Incrementals"},
        //  Stochastic Model - Paid CC
        {eDataObjectType.PaidCC_Deterministic_Calculations,     "ODP Bootstrap Paid Loss Cape Cod Deterministic Calculations"},
        {eDataObjectType.PaidCC_Unpaid,                        "ODP Bootstrap Paid Loss Cape Cod Unpaid Estimates"},
        {eDataObjectType.PaidCC_Cash_Flow,                "ODP Bootstrap Paid Loss Cape Cod Cash Flow"},
        {eDataObjectType.PaidCC_CDR,               "ODP Bootstrap Paid Loss Cape Cod CDR"},
        {eDataObjectType.PaidCC_RunOff,                    "ODP Bootstrap Paid Loss Cape Cod Run-off"},

        {eDataObjectType.PaidCC_Loss_Ratios,              "ODP Bootstrap Paid Loss Cape Cod Loss Ratios"},
        {eDataObjectType.PaidCC_Mean_Incrementals,      "ODP Bootstrap Paid Loss Cape Cod Mean Incrementals"},
        {eDataObjectType.PaidCC_Standard_Deviation_Incrementals,  "ODP Bootstrap Paid Loss Cape Cod Standard Deviation Incrementals"},
        //  Incd
        {eDataObjectType.Incd_Loss_Residual,                  "ODP Bootstrap Incurred Loss Residual Table"},
        {eDataObjectType.Incd_Loss_Outlier,                        "ODP Bootstrap Incurred Loss Outliers"},
        {eDataObjectType.ODP_Bootstrap_Incd_Loss_Tail_Factors,"ODP Boostrap Incurred Loss Tail Factor"},
        {eDataObjectType.ODP_Bootstrap_Incd_Loss_Extrapolation, "ODP Boostrap Incurred Loss Tail Factor Extrapolation"},
        {eDataObjectType.ODP_Bootstrap_Incd_Loss_Standard_Deviation, "ODP Boostrap Incurred Loss Tail Factor Standard Deviation Age-to-Age"},
        {eDataObjectType.Incd_Loss_Heteroscedasticity,             "ODP Boostrap Incurred Loss Heteroscedasticity"},

        //  Stochastic Model - Incd CL
        {eDataObjectType.IncdCL_Deterministic_Calculations,     "ODP Boostrap Incurred Loss Chain Ladder Deterministic Calculations"},
        {eDataObjectType.IncdCL_Unpaid,                        "ODP Boostrap Incurred Loss Chain Ladder Unpaid Estimates"},
        {eDataObjectType.IncdCL_Cash_Flow,                "ODP Boostrap Incurred Loss Chain Ladder Cash Flow"},
        {eDataObjectType.IncdCL_CDR,               "ODP Boostrap Incurred Loss Chain Ladder CDR"},
        {eDataObjectType.IncdCL_RunOff,                    "ODP Boostrap Incurred Loss Chain Ladder Run-Off"},

        {eDataObjectType.IncdCL_Loss_Ratios,              "ODP Boostrap Incurred Loss Chain Ladder Loss Ratios"},
        {eDataObjectType.IncdCL_Mean_Incrementals,        "ODP Boostrap Incurred Loss Chain Ladder Mean Incrementals"},
        {eDataObjectType.IncdCL_Standard_Deviation_Incrementals,      "ODP Boostrap Incurred Loss Chain Ladder Standard Deviation Incrementals"},
        //  Stochastic Model - Incd BF
        {eDataObjectType.IncdBF_Deterministic_Calculations,      "ODP Boostrap Incurred Loss Bornhuetter-Ferguson Deterministic Calculations"},
        {eDataObjectType.IncdBF_Unpaid,                       "ODP Boostrap Incurred Loss Bornhuetter-Ferguson Unpaid Estimates"},
        {eDataObjectType.IncdBF_Cash_Flow,                    "ODP Boostrap Incurred Loss Bornhuetter-Ferguson Cash Flow"},
        {eDataObjectType.IncdBF_CDR,                   "ODP Boostrap Incurred Loss Bornhuetter-Ferguson CDR"},
        {eDataObjectType.IncdBF_RunOff,                       "ODP Boostrap Incurred Loss Bornhuetter-Ferguson Run-Off"},

        {eDataObjectType.IncdBF_Loss_Ratios,              "ODP Boostrap Incurred Loss Bornhuetter-Ferguson Loss Ratios"},
        {eDataObjectType.IncdBF_Mean_Incrementals,        "ODP Boostrap Incurred Loss Bornhuetter-Ferguson Mean Incrementals"},
        {eDataObjectType.IncdBF_Standard_Deviation_Incrementals,      "ODP Boostrap Incurred Loss Bornhuetter-Ferguson Standard Deviation Incrementals"},
        //  Stochastic Model - Incd CC
        {eDataObjectType.IncdCC_Deterministic_Calculations,     "ODP Boostrap Incurred Loss Cape Cod Deterministic Calculations"},
        {eDataObjectType.IncdCC_Unpaid,                        "ODP Boostrap Incurred Loss Cape Cod Unpaid Estimates"},
        {eDataObjectType.IncdCC_Cash_Flow,                    "ODP Boostrap Incurred Loss Cape Cod Cash Flow"},
        {eDataObjectType.IncdCC_CDR,               "ODP Boostrap Incurred Loss Cape Cod CDR"},
        {eDataObjectType.IncdCC_RunOff,                       "ODP Boostrap Incurred Loss Cape Cod Run-Off"},

        {eDataObjectType.IncdCC_Loss_Ratios,              "ODP Boostrap Incurred Loss Cape Cod Loss Ratios"},
        {eDataObjectType.IncdCC_Mean_Incrementals,        "ODP Boostrap Incurred Loss Cape Cod Mean Incrementals"},
        {eDataObjectType.IncdCC_Standard_Deviation_Incrementals,      "ODP Boostrap Incurred Loss Cape Cod Standard Deviation Incrementals"},
        //  Summary - Assumptions
        {eDataObjectType.Summary_Assumptions_Model_Weights,         "Model Weights"},
        //  Summary - Results
        {eDataObjectType.Summary_Of_Results_By_Model,                 "Summary of Results By Model"},
        {eDataObjectType.Summary_Deterministic_Calculations,       "Deterministic Calculations"},
        {eDataObjectType.Summary_Unpaid,                        "Summary Unpaid Table"},
        {eDataObjectType.Summary_Cash_Flow,                      "Summary Cash Flow"},
        {eDataObjectType.Summary_CDR,                     "Summary CDR"},
        {eDataObjectType.Summary_RunOff,                          "Summary Run-Off"},
        {eDataObjectType.Summary_Loss_Ratios,                     "Summary Loss Ratios"},
        {eDataObjectType.Summary_Mean_Incrementals,                   "Summary Mean Incrementals"},
        {eDataObjectType.Summary_Standard_Deviation_Incrementals,      "Summary Standard Deviation Incrementals"},
        //  Aggregation Assumptions
        {eDataObjectType.Aggregation_Assumptions_MLE_PaidPrior,     "Aggregation > Assumptions > Correlation Matrixes > "},
        {eDataObjectType.Aggregation_Assumptions_MLE_PaidAfter,     "Aggregation > Assumptions > Correlation Matrixes > "},
        {eDataObjectType.Aggregation_Assumptions_MLE_IncdPrior,     "Aggregation > Assumptions > Correlation Matrixes > "},
        {eDataObjectType.Aggregation_Assumptions_MLE_IncdAfter,     "Aggregation > Assumptions > Correlation Matrixes > "},
        {eDataObjectType.Aggregation_Assumptions_PairWise_PaidPrior,"Aggregation > Assumptions > Correlation Matrixes > "},
        {eDataObjectType.Aggregation_Assumptions_PairWise_PaidAfter,"Aggregation > Assumptions > Correlation Matrixes > "},
        {eDataObjectType.Aggregation_Assumptions_PairWise_IncdPrior,"Aggregation > Assumptions > Correlation Matrixes > "},
        {eDataObjectType.Aggregation_Assumptions_PairWise_IncdAfter,"Aggregation > Assumptions > Correlation Matrixes > "},
        {eDataObjectType.Aggregation_Assumptions_Rank_Correlation,  "Aggregation > Assumptions > Correlation Matrixes > "},
        {eDataObjectType.Aggregation_Assumptions_User_Selected_Correlation, "Aggregation > Assumptions > Correlation Matrixes > "},
        //  Aggregation Results
        {eDataObjectType.Aggregation_Unpaid,                        "Aggregation Unpaid"},
        {eDataObjectType.Aggregation_Cash_Flow,                      "Aggregation Cash Flow"},
        {eDataObjectType.Aggregation_CDR,                     "Aggregation CDR"},
        {eDataObjectType.Aggregation_RunOff,                          "Aggregation Run-Off"},
        {eDataObjectType.Aggregation_Loss_Ratios,                     "Aggregation Loss Ratios"},
        {eDataObjectType.Aggregation_Mean_Incrementals,               "Aggregation Mean Incrementals"},
        {eDataObjectType.Aggregation_Standard_Deviation_Incrementals, "Aggregation Standard Deviation Incrementals"},
        {eDataObjectType.Reported_Claims_Cumulative, "Cumulative Reported Claims"},
        {eDataObjectType.Reported_Claims_Incremental, "Incremental Reported Claims"},
        {eDataObjectType.Reported_Claims_AgeToAge, "Age-to-Age Reported Claims Factors"},
        {eDataObjectType.UltimateClaimsAndLosses,"Ultimate Claims & Losses"},
        #endregion

        #region Hayne SM data
        //Hayne - Incremental Severity - Severity CashFlow
        {eDataObjectType.Hayne_BQ_Severity_CashFlow, "Hayne MLE Berquist Sherman Incremental Severity Cashflow"},
        //Hayne - Incremental Frequency - Frequency CashFlow
        {eDataObjectType.Hayne_BQ_Frequency_CashFlow, "Hayne MLE Berquist Sherman Incremental Frequency Cashflow"},

        //Hayne - Incremental Severity - Severity CashFlow
        {eDataObjectType.Hayne_CC_Severity_CashFlow, "Hayne MLE Cape Cod Incremental Severity Cashflow"},
        //Hayne - Incremental Frequency - Frequency CashFlow
        {eDataObjectType.Hayne_CC_Frequency_CashFlow, "Hayne MLE Cape Cod Incremental Frequency Cashflow"},

        //Hayne - Incremental Severity - Severity CashFlow
        {eDataObjectType.Hayne_CL_Severity_CashFlow, "Hayne MLE Chain Ladder Incremental Severity Cashflow"},
        //Hayne - Incremental Frequency - Frequency CashFlow
        {eDataObjectType.Hayne_CL_Frequency_CashFlow, " Hayne MLE Chain Ladder Incremental Frequency Cashflow"},

        //Hayne - Incremental Severity - Severity CashFlow
        {eDataObjectType.Hayne_HC_Severity_CashFlow, "Hayne MLE Hoerl Curve Incremental Severity Cashflow"},
        //Hayne - Incremental Frequency - Frequency CashFlow
        {eDataObjectType.Hayne_HC_Frequency_CashFlow, "Hayne MLE Hoerl Curve Incremental Frequency Cashflow"},

        // Hayne - Incremental Severity - Incremental Severity Fit Details
        {eDataObjectType.Hayne_BQ_Severity_Fit_Cumulative, " > Stochastic Models > Hayne MLE > Berquist Sherman > Incremental Severity > Fit Details > Cumulative"},
        {eDataObjectType.Hayne_BQ_Severity_Fit_Incremental, " > Stochastic Models > Hayne MLE > Berquist Sherman > Incremental Severity > Fit Details > Incremental"},
        {eDataObjectType.Hayne_BQ_Severity_Fit_Theta, " > Stochastic Models > Hayne MLE > Berquist Sherman > Incremental Severity > Fit Details > Theta"},
        {eDataObjectType.Hayne_BQ_Severity_Fit_Std, " > Stochastic Models > Hayne MLE > Berquist Sherman > Incremental Severity > Fit Details > Std"},
        {eDataObjectType.Hayne_BQ_Severity_Fit_Predicted_Incrementals, " > Stochastic Models > Hayne MLE > Berquist Sherman > Incremental Severity > Fit Details > Predicted Incrementals"},
        // Hayne - Incremental Frequency - Incremental Frequency Fit Details
        {eDataObjectType.Hayne_BQ_Frequency_Fit_Cumulative, " > Stochastic Models > Hayne MLE > Berquist Sherman > Incremental Frequency > Fit Details > Cumulative"},
        {eDataObjectType.Hayne_BQ_Frequency_Fit_Incremental, " > Stochastic Models > Hayne MLE > Berquist Sherman > Incremental Frequency > Fit Details > Incremental"},
        {eDataObjectType.Hayne_BQ_Frequency_Fit_Theta, " > Stochastic Models > Hayne MLE > Berquist Sherman > Incremental Frequency > Fit Details > Theta"},
        {eDataObjectType.Hayne_BQ_Frequency_Fit_Std, " > Stochastic Models > Hayne MLE > Berquist Sherman > Incremental Frequency > Fit Details > Std"},
        {eDataObjectType.Hayne_BQ_Frequency_Fit_Predicted_Incrementals, " > Stochastic Models > Hayne MLE > Berquist Sherman > Incremental Frequency > Fit Details > Predicted Incrementals"},

        // Hayne - Incremental Severity - Incremental Severity Fit Details
        {eDataObjectType.Hayne_CC_Severity_Fit_Cumulative, " > Stochastic Models > Hayne MLE > Cape Cod > Incremental Severity > Fit Details > Cumulative"},
        {eDataObjectType.Hayne_CC_Severity_Fit_Incremental, " > Stochastic Models > Hayne MLE > Cape Cod > Incremental Severity > Fit Details > Incremental"},
        {eDataObjectType.Hayne_CC_Severity_Fit_Theta, " > Stochastic Models > Hayne MLE > Cape Cod > Incremental Severity > Fit Details > Theta"},
        {eDataObjectType.Hayne_CC_Severity_Fit_Std, " > Stochastic Models > Hayne MLE > Cape Cod > Incremental Severity > Fit Details > Std"},
        {eDataObjectType.Hayne_CC_Severity_Fit_Predicted_Incrementals, " > Stochastic Models > Hayne MLE > Cape Cod > Incremental Severity > Fit Details > Predicted Incrementals"},
        // Hayne - Incremental Frequency - Incremental Frequency Fit Details
        {eDataObjectType.Hayne_CC_Frequency_Fit_Cumulative, " > Stochastic Models > Hayne MLE > Cape Cod > Incremental Frequency > Fit Details > Cumulative"},
        {eDataObjectType.Hayne_CC_Frequency_Fit_Incremental, " > Stochastic Models > Hayne MLE > Cape Cod > Incremental Frequency > Fit Details > Incremental"},
        {eDataObjectType.Hayne_CC_Frequency_Fit_Theta, " > Stochastic Models > Hayne MLE > Cape Cod > Incremental Frequency > Fit Details > Theta"},
        {eDataObjectType.Hayne_CC_Frequency_Fit_Std, " > Stochastic Models > Hayne MLE > Cape Cod > Incremental Frequency > Fit Details > Std"},
        {eDataObjectType.Hayne_CC_Frequency_Fit_Predicted_Incrementals, " > Stochastic Models > Hayne MLE > Cape Cod > Incremental Frequency > Fit Details > Predicted Incrementals"},

        // Hayne - Incremental Severity - Incremental Severity Fit Details
        {eDataObjectType.Hayne_CL_Severity_Fit_Cumulative, " > Stochastic Models > Hayne MLE > Chain Ladder > Incremental Severity > Fit Details > Cumulative"},
        {eDataObjectType.Hayne_CL_Severity_Fit_Incremental, " > Stochastic Models > Hayne MLE > Chain Ladder > Incremental Severity > Fit Details > Incremental"},
        {eDataObjectType.Hayne_CL_Severity_Fit_Theta, " > Stochastic Models > Hayne MLE > Chain Ladder > Incremental Severity > Fit Details > Theta"},
        {eDataObjectType.Hayne_CL_Severity_Fit_Std, " > Stochastic Models > Hayne MLE > Chain Ladder > Incremental Severity > Fit Details > Std"},
        {eDataObjectType.Hayne_CL_Severity_Fit_Predicted_Incrementals, " > Stochastic Models > Hayne MLE > Chain Ladder > Incremental Severity > Fit Details > Predicted Incrementals"},
        // Hayne - Incremental Frequency - Incremental Frequency Fit Details
        {eDataObjectType.Hayne_CL_Frequency_Fit_Cumulative, " > Stochastic Models > Hayne MLE > Chain Ladder > Incremental Frequency > Fit Details > Cumulative"},
        {eDataObjectType.Hayne_CL_Frequency_Fit_Incremental, " > Stochastic Models > Hayne MLE > Chain Ladder > Incremental Frequency > Fit Details > Incremental"},
        {eDataObjectType.Hayne_CL_Frequency_Fit_Theta, " > Stochastic Models > Hayne MLE > Chain Ladder > Incremental Frequency > Fit Details > Theta"},
        {eDataObjectType.Hayne_CL_Frequency_Fit_Std, " > Stochastic Models > Hayne MLE > Chain Ladder > Incremental Frequency > Fit Details > Std"},
        {eDataObjectType.Hayne_CL_Frequency_Fit_Predicted_Incrementals, " > Stochastic Models > Hayne MLE > Chain Ladder > Incremental Frequency > Fit Details > Predicted Incrementals"},

        // Hayne - Incremental Severity - Incremental Severity Fit Details
        {eDataObjectType.Hayne_HC_Severity_Fit_Cumulative, " > Stochastic Models > Hayne MLE > Hoerl Curve > Incremental Severity > Fit Details > Cumulative"},
        {eDataObjectType.Hayne_HC_Severity_Fit_Incremental, " > Stochastic Models > Hayne MLE > Hoerl Curve > Incremental Severity > Fit Details > Incremental"},
        {eDataObjectType.Hayne_HC_Severity_Fit_Theta, " > Stochastic Models > Hayne MLE > Hoerl Curve > Incremental Severity > Fit Details > Theta"},
        {eDataObjectType.Hayne_HC_Severity_Fit_Std, " > Stochastic Models > Hayne MLE > Hoerl Curve > Incremental Severity > Fit Details > Std"},
        {eDataObjectType.Hayne_HC_Severity_Fit_Predicted_Incrementals, " > Stochastic Models > Hayne MLE > Hoerl Curve > Incremental Severity > Fit Details > Predicted Incrementals"},
        // Hayne - Incremental Frequency - Incremental Frequency Fit Details
        {eDataObjectType.Hayne_HC_Frequency_Fit_Cumulative, " > Stochastic Models > Hayne MLE > Hoerl Curve > Incremental Frequency > Fit Details > Cumulative"},
        {eDataObjectType.Hayne_HC_Frequency_Fit_Incremental, " > Stochastic Models > Hayne MLE > Hoerl Curve > Incremental Frequency > Fit Details > Incremental"},
        {eDataObjectType.Hayne_HC_Frequency_Fit_Theta, " > Stochastic Models > Hayne MLE > Hoerl Curve > Incremental Frequency > Fit Details > Theta"},
        {eDataObjectType.Hayne_HC_Frequency_Fit_Std, " > Stochastic Models > Hayne MLE > Hoerl Curve > Incremental Frequency > Fit Details > Std"},
        {eDataObjectType.Hayne_HC_Frequency_Fit_Predicted_Incrementals, " > Stochastic Models > Hayne MLE > Hoerl Curve > Incremental Frequency > Fit Details > Predicted Incrementals"},

        //Hayne - Incremental Severity - Berquist Sherman - Incremental Severity Loss Ratios
        {eDataObjectType.Hayne_BQ_Severity_LossRatio, "Hayne MLE Berquist Sherman Incremental Severity Loss Ratios"},
        //Hayne - Incremental Frequency - Berquist Sherman - Incremental Claim Ratios
        {eDataObjectType.Hayne_BQ_Frequency_LossRatio, "Hayne MLE Berquist Sherman Incremental Frequency Claim Ratios"},
        //Hayne - Incremental Severity - Cape Cod - Incremental Severity Loss Ratios
        {eDataObjectType.Hayne_CC_Severity_LossRatio, "Hayne MLE Cape Cod Incremental Severity Loss Ratios"},
        //Hayne - Incremental Frequency - Cape Cod - Incremental Claim Ratios
        {eDataObjectType.Hayne_CC_Frequency_LossRatio, "Hayne MLE Cape Cod Incremental Frequency Claim Ratios"},
        // Hayne - Incremental Severity - Chain Ladder - Incremental Severity Loss Ratios
        {eDataObjectType.Hayne_CL_Severity_LossRatio, "Hayne MLE Chain Ladder Incremental Severity Loss Ratios"},
        // Hayne - Incremental Frequency - Chain Ladder - Incremental Claim Ratios
        {eDataObjectType.Hayne_CL_Frequency_LossRatio, "Hayne MLE Chain Ladder Incremental Frequency Claim Ratios"},
        // Hayne - Incremental Severity - Hoerl Curve - Incremental Severity Loss Ratios
        {eDataObjectType.Hayne_HC_Severity_LossRatio, "Hayne MLE Hoerl Curve Incremental Severity Loss Ratios"},
        // Hayne - Incremental Frequency - Hoerl Curve - Incremental Claim Ratios
        {eDataObjectType.Hayne_HC_Frequency_LossRatio, "Hayne MLE Hoerl Curve Incremental Frequency Claim Ratios"},

        {eDataObjectType.Hayne_BQ_Severity_Outlier, "Hayne MLE Berquist Sherman Incremental Severity Outliers"},
        {eDataObjectType.Hayne_BQ_Frequency_Outlier, "Hayne MLE Berquist Sherman Incremental Frequency Outliers"},
        {eDataObjectType.Hayne_CC_Severity_Outlier, "Hayne MLE Cape Cod Incremental Severity Outliers"},
        {eDataObjectType.Hayne_CC_Frequency_Outlier, "Hayne MLE Cape Cod Incremental Frequency Outliers"},
        {eDataObjectType.Hayne_CL_Severity_Outlier, "Hayne MLE Chain Ladder Incremental Severity Outliers"},
        {eDataObjectType.Hayne_CL_Frequency_Outlier, "Hayne MLE Chain Ladder Incremental Frequency Outliers"},
        {eDataObjectType.Hayne_HC_Severity_Outlier, "Hayne MLE Hoerl Curve Incremental Severity Outliers"},
        {eDataObjectType.Hayne_HC_Frequency_Outlier, "Hayne MLE Hoerl Curve Incremental Frequency Outliers"},

        {eDataObjectType.Hayne_BQ_Severity_Residuals, "Hayne MLE Berquist Sherman Incremental Severity Residual Table"},
        {eDataObjectType.Hayne_BQ_Frequency_Residuals, "Hayne MLE Berquist Sherman Incremental Frequency Residual Table"},
        {eDataObjectType.Hayne_CC_Severity_Residuals, "Hayne MLE Cape Cod Incremental Severity Residual Table"},
        {eDataObjectType.Hayne_CC_Frequency_Residuals, "Hayne MLE Cape Cod Incremental Frequency Residual Table"},
        {eDataObjectType.Hayne_CL_Severity_Residuals, "Hayne MLE Chain Ladder Incremental Severity Residual Table"},
        {eDataObjectType.Hayne_CL_Frequency_Residuals, "Hayne MLE Chain Ladder Incremental Frequency Residual Table"},
        {eDataObjectType.Hayne_HC_Severity_Residuals, "Hayne MLE Hoerl Curve Incremental Severity Residual Table"},
        {eDataObjectType.Hayne_HC_Frequency_Residuals, "Hayne MLE Hoerl Curve Incremental Frequency Residual Table"},

        {eDataObjectType.Hayne_BQ_Severity_RunOff, "Hayne MLE Berquist Sherman Incremental Severity Run-off"},
        {eDataObjectType.Hayne_BQ_Frequency_RunOff, "Hayne MLE Berquist Sherman Incremental Frequency Run-off"},
        {eDataObjectType.Hayne_CC_Severity_RunOff, "Hayne MLE Cape Cod Incremental Severity Run-off"},
        {eDataObjectType.Hayne_CC_Frequency_RunOff, "Hayne MLE Cape Cod Incremental Frequency Run-off"},
        {eDataObjectType.Hayne_CL_Severity_RunOff, "Hayne MLE Chain Ladder Incremental Severity Run-off"},
        {eDataObjectType.Hayne_CL_Frequency_RunOff, "Hayne MLE Chain Ladder Incremental Frequency Run-off"},
        {eDataObjectType.Hayne_HC_Severity_RunOff, "Hayne MLE Hoerl Curve Incremental Severity Run-off"},
        {eDataObjectType.Hayne_HC_Frequency_RunOff, "Hayne MLE Hoerl Curve Incremental Frequency Run-off"},

        {eDataObjectType.Hayne_BQ_Severity_Unpaid, "Hayne MLE Berquist Sherman Incremental Severity Unpaid Table"},
        {eDataObjectType.Hayne_BQ_Frequency_Unpaid, "Hayne MLE Berquist Sherman Incremental Frequency Unreported Claim Count"},
        {eDataObjectType.Hayne_CC_Severity_Unpaid, "Hayne MLE Cape Cod Incremental Severity Unpaid Table"},
        {eDataObjectType.Hayne_CC_Frequency_Unpaid, "Hayne MLE Cape Cod Incremental Frequency Unreported Claim Count"},
        {eDataObjectType.Hayne_CL_Severity_Unpaid, "Hayne MLE Chain Ladder Incremental Severity Unpaid Table"},
        {eDataObjectType.Hayne_CL_Frequency_Unpaid, "Hayne MLE Chain Ladder Incremental Frequency Unreported Claim Count"},
        {eDataObjectType.Hayne_HC_Severity_Unpaid, "Hayne MLE Hoerl Curve Incremental Severity Unpaid Table"},
        {eDataObjectType.Hayne_HC_Frequency_Unpaid, "Hayne MLE Hoerl Curve Incremental Frequency Unreported Claim Count"},

        //Hayne - Incremental Severity - Berquist Sherman - Incremental Mean and SD Incrementals
        {eDataObjectType.Hayne_BQ_Severity_Incrementals_Mean_Incrementals, "Hayne MLE Berquist Sherman Incremental Severity Incrementals Mean Incrementals"},
        {eDataObjectType.Hayne_BQ_Severity_Incrementals_Standard_Deviation_Incrementals, "Hayne MLE Berquist Sherman Incremental Severity Incrementals Standard Deviation Incrementals"},
        //Hayne - Incremental Frequency - Berquist Sherman - Incremental Mean and SD Incrementals
        {eDataObjectType.Hayne_BQ_Frequency_Incrementals_Mean_Incrementals, "Hayne MLE Berquist Sherman Incremental Frequency Incrementals Mean Incrementals"},
        {eDataObjectType.Hayne_BQ_Frequency_Incrementals_Standard_Deviation_Incrementals, "Hayne MLE Berquist Sherman Incremental Frequency Incrementals Standard Deviation Incrementals"},

        //Hayne - Incremental Severity - Cape Cod - Incremental Mean and SD Incrementals
        {eDataObjectType.Hayne_CC_Severity_Incrementals_Mean_Incrementals, "Hayne MLE Cape Cod Incremental Severity Incrementals Mean Incrementals"},
        {eDataObjectType.Hayne_CC_Severity_Incrementals_Standard_Deviation_Incrementals, "Hayne MLE Cape Cod Incremental Severity Incrementals Standard Deviation Incrementals"},
        //Hayne - Incremental Frequency - Cape Cod - Incremental Mean and SD Incrementals
        {eDataObjectType.Hayne_CC_Frequency_Incrementals_Mean_Incrementals, "Hayne MLE Cape Cod Incremental Frequency Incrementals Mean Incrementals"},
        {eDataObjectType.Hayne_CC_Frequency_Incrementals_Standard_Deviation_Incrementals, "Stochastic Models Hayne MLE Cape Cod Incremental Frequency Incrementals Standard Deviation Incrementals"},

        //Hayne - Incremental Severity - Chain Ladder - Incremental Mean and SD Incrementals
        {eDataObjectType.Hayne_CL_Severity_Incrementals_Mean_Incrementals, "Hayne MLE Chain Ladder Incremental Severity Incrementals Mean Incrementals"},
        {eDataObjectType.Hayne_CL_Severity_Incrementals_Standard_Deviation_Incrementals, "Hayne MLE Chain Ladder Incremental Severity Incrementals Standard Deviation Incrementals"},
        //Hayne - Incremental Frequency - Chain Ladder - Incremental Mean and SD Incrementals
        {eDataObjectType.Hayne_CL_Frequency_Incrementals_Mean_Incrementals, "Hayne MLE Chain Ladder Incremental Frequency Incrementals Mean Incrementals"},
        {eDataObjectType.Hayne_CL_Frequency_Incrementals_Standard_Deviation_Incrementals, "Hayne MLE Chain Ladder Incremental Frequency Incrementals Standard Deviation Incrementals"},

        //Hayne - Incremental Severity - Hoerl Curve - Incremental Mean and SD Incrementals
        {eDataObjectType.Hayne_HC_Severity_Incrementals_Mean_Incrementals, "Hayne MLE Hoerl Curve Incremental Severity Incrementals Mean Incrementals"},
        {eDataObjectType.Hayne_HC_Severity_Incrementals_Standard_Deviation_Incrementals, "Hayne MLE Hoerl Curve Incremental Severity Incrementals Standard Deviation Incrementals"},
        //Hayne - Incremental Frequency - Hoerl Curve - Incremental Mean and SD Incrementals
        {eDataObjectType.Hayne_HC_Frequency_Incrementals_Mean_Incrementals, "Hayne MLE Hoerl Curve Incremental Frequency Incrementals Mean Incrementals"},
        {eDataObjectType.Hayne_HC_Frequency_Incrementals_Standard_Deviation_Incrementals, "Hayne MLE Hoerl Curve Incremental Frequency Incrementals Standard Deviation Incrementals"},

        //Hayne - Incremental Severity - Berquist Sherman - Incremental Ultimate
        {eDataObjectType.Hayne_BQ_Severity_Ultimate, "Hayne MLE Incremental Severity Berquist Sherman Ultimate Table"},
        //Hayne - Incremental Frequency - Berquist Sherman - Incremental Ultimate
        {eDataObjectType.Hayne_BQ_Frequency_Ultimate, "Hayne MLE Incremental Frequency Berquist Sherman Ultimate Table"},

        //Hayne - Incremental Severity - Cape Cod - Incremental Ultimate
        {eDataObjectType.Hayne_CC_Severity_Ultimate, "Hayne MLE Incremental Severity Cape Cod Ultimate Table"},
        //Hayne - Incremental Frequency - Cape Cod - Incremental Ultimate
        {eDataObjectType.Hayne_CC_Frequency_Ultimate, "Hayne MLE Incremental Frequency Cape Cod Ultimate Table"},

        //Hayne - Incremental Severity - Chain Ladder - Incremental Ultimate
        {eDataObjectType.Hayne_CL_Severity_Ultimate, "Stochastic Models Hayne MLE Incremental Severity Chain Ladder Ultimate Table"},
        //Hayne - Incremental Frequency - Chain Ladder - Incremental Ultimate
        {eDataObjectType.Hayne_CL_Frequency_Ultimate, "Hayne MLE Incremental Frequency Chain Ladder Ultimate Table"},

        //Hayne - Incremental Severity - Hoerl Curve - Incremental Ultimate
        {eDataObjectType.Hayne_HC_Severity_Ultimate, "Hayne MLE Incremental Severity Hoerl Curve Ultimate Table"},
        //Hayne - Incremental Frequency - Hoerl Curve - Incremental Ultimate
        {eDataObjectType.Hayne_HC_Frequency_Ultimate, "Hayne MLE Incremental Frequency Hoerl Curve Ultimate Table"},
        #endregion

        #region Mack SM data

        //Mack - Mack - Residual Table
        {eDataObjectType.Mack_Diagnostics_Residual_Table, "Mack Residual Table"},
        
        //Mack - Mack Paid Ultimate - Unpaid Table
        {eDataObjectType.Mack_PU_Unpaid_Table, "Mack Paid Ultimate Unpaid Table"},
        //Mack - Mack Paid Ultimate - Cashflow
        {eDataObjectType.Mack_PU_Cashflow, "Mack Paid Ultimate Cashflow"},
        {eDataObjectType.Mack_PU_RunOff, "Mack Paid Ultimate Run-off"},
        //Mack - Mack Paid Ultimate - Loss Ratios
        {eDataObjectType.Mack_PU_Loss_Ratios, "Mack Paid Ultimate Loss Ratios"},
        //Mack - Mack Paid Ultimate - Mean Incrementals
        {eDataObjectType.Mack_PU_Incrementals_Mean_Incrementals, "Mack Paid Ultimate Mean Incrementals"},
        //Mack - Mack Paid Ultimate - Standard Deviation Incrementals
        {eDataObjectType.Mack_PU_Incrementals_Standard_Deviation_Incrementals, "Mack Paid Ultimate Standard Deviation Incrementals"},

        //Mack - Mack Paid Time Horizon - Unpaid Table
        {eDataObjectType.Mack_PTH_Unpaid_Table, "Mack Paid Time Horizon Unpaid Table"},
        //Mack - Mack Paid Time Horizon - Cashflow
        {eDataObjectType.Mack_PTH_Cashflow, "Mack Paid Time Horizon Cashflow"},
        {eDataObjectType.Mack_PTH_CDR, "Mack Paid Time Horizon CDR"},
        {eDataObjectType.Mack_PTH_RunOff, "Mack Paid Time Horizon Run-off"},
        //Mack - Mack Paid Time Horizon - Loss Ratios
        {eDataObjectType.Mack_PTH_Loss_Ratios, "Mack Paid Time Horizon Loss Ratios"},
        //Mack - Mack Paid Time Horizon - Mean Incrementals
        {eDataObjectType.Mack_PTH_Incrementals_Mean_Incrementals, "Mack Paid Time Horizon Mean Incrementals"},
        //Mack - Mack Paid Time Horizon - Standard Deviation Incrementals
        {eDataObjectType.Mack_PTH_Incrementals_Standard_Deviation_Incrementals, "Mack Paid Time Horizon Standard Deviation Incrementals"},

        #endregion
    };
     
        /// <summary>
        /// Static, so it can be called without the MEF-created factory. It turns a kind into its
        /// stored text. For example, GetTablePath(eDataObjectType.PaidCL_CDR) returns "ODP
        /// Bootstrap Paid Loss Chain Ladder CDR", and any kind with no entry returns "Unknown".
        /// Every stored value is a non-null string literal, so the result is never null. The text
        /// comes back untrimmed, so leading spaces or separators in an entry reach the caller as
        /// written.
        /// </summary>
        public static string GetTablePath(eDataObjectType objectType)
        {
            // Checks for the key first because the Dictionary indexer throws KeyNotFoundException
            // for a missing key. This guard turns unlisted kinds, including integers cast to the
            // enum, into a normal return value instead of an exception.
            if (!TablePaths.ContainsKey(objectType))
            {
                // No entry in the table has the text "Unknown". When this literal comes back, it
                // can only mean the kind was not listed, and callers can compare against it to
                // detect that case.
                return "Unknown";
            }
            // This indexer read cannot throw. The guard above confirmed the key is present, and
            // nothing writes to the dictionary after type initialization, so the key cannot
            // disappear between the check and the read.
            return TablePaths[objectType];
        }
    }
}
