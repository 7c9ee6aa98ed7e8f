/*
 * Keeps one table that links each name the GUI uses to a DataMapItem holding the matching MATLAB
 * tag, its default value shape, a resize rule and, for derived values, a calculator plus the tags
 * it reads. The constructor first fills the GUI-keyed dictionary, calling GetAdditionalParms for
 * dependency lists. It then walks that dictionary to build a MATLAB-keyed index over the same item
 * objects, stamping each with its GUI name and IsFromDataMap. Callers look items up by GUI name
 * through the indexer, which falls back to a fresh unregistered item, or by tag through
 * FindFromMatlabTag, which returns null on a miss.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belnevan.Client.BIL.BusinessLogic;
using MT = Belnevan.Client.BIL.BusinessLogic;
using System.Windows;

namespace Belnevan.Client.BIL.BusinessLogic
{
    /// <summary>
    /// Used to map MATLAB Project data into a pure .NET object oriented model.
    /// </summary>
    public sealed class DataMap
    {
        /// <summary>
        /// Hey, you're a singleton design pattern, so what are you doing with a
        /// constructor, huh?
        /// </summary>
        public DataMap() 
        {
            // Each key is the name the GUI asks for, and each value names the MATLAB tag it maps
            // to. Most keys equal their tag, but some differ: "Project.Information.ProjectName"
            // maps to "ProjectName", "PERIOD_CALC" to "PERIODS_CALC" and
            // "Method_LOBAggr_RunoffStats" to "LOBAggr_RunoffStats". Entries built with true get a
            // calculator and, where shown, parameters from GetAdditionalParms, and that flag makes
            // the item constructor drop any resize mode passed in. The collection initializer
            // calls Add, so a repeated key throws ArgumentException here. Because the shared
            // instance is created during type initialization, that failure would surface as a
            // TypeInitializationException on first use of DataMap.
            GUIKeyedMap = new Dictionary<string, DataMapItem>()
            {
            // Core Unified Data Set ------------------------------------

            { "DEV_AGE",                 new DataMapItem("DEV_AGE", MT.ValueShape.ENTIRE_VECTOR, true, Calculations.DEVAGE) },
            { "EXP_DATE",                new DataMapItem("EXP_DATE", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE,
                                                         true, Calculations.EXPDATE) },

            { "PAID_INCREM_TRI",         new DataMapItem("PAID_INCREM_TRI", MT.ValueShape.ENTIRE_ARRAY, true, 
                                                         Calculations.INCREM_TRI, GetAdditionalParms(eAdditionalParms.PAID_INCREM_TRI), ResizeBy.HEIGHT_AND_WIDTH_EQUALS_EXPOS_AND_DEVS) },
            { "INCD_INCREM_TRI",         new DataMapItem("INCD_INCREM_TRI", MT.ValueShape.ENTIRE_ARRAY, true, 
                                                         Calculations.INCREM_TRI, GetAdditionalParms(eAdditionalParms.INCD_INCREM_TRI), ResizeBy.HEIGHT_AND_WIDTH_EQUALS_EXPOS_AND_DEVS) },
            { "VOL_WTD_AVE_PAID",      new DataMapItem("VOL_WTD_AVE_PAID", MT.ValueShape.ENTIRE_ARRAY, true, 
                                                        Calculations.VOLWTDAVE_MATRIX, GetAdditionalParms(eAdditionalParms.VOL_WTD_AVE_PAID)) },
            { "VOL_WTD_AVE_INCD",      new DataMapItem("VOL_WTD_AVE_INCD", MT.ValueShape.ENTIRE_ARRAY, true, 
                                                        Calculations.VOLWTDAVE_MATRIX, GetAdditionalParms(eAdditionalParms.VOL_WTD_AVE_INCD)) },
            { "VOL_WTD_AVE_PAID_LABELS", new DataMapItem("VOL_WTD_AVE_PAID_LABELS", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE,
                                                         true, Calculations.VOLWTDAVE_LABELS) },
            { "VOL_WTD_AVE_INCD_LABELS", new DataMapItem("VOL_WTD_AVE_INCD_LABELS", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE, 
                                                         true, Calculations.VOLWTDAVE_LABELS) },
            { "VOL_WTD_AVE_PAID_ULT",  new DataMapItem("VOL_WTD_AVE_PAID_ULT", MT.ValueShape.ENTIRE_VECTOR, true, 
                                                        Calculations.AVE_LINK_RATIO, GetAdditionalParms(eAdditionalParms.VOL_WTD_AVE_PAID_ULT)) },
            { "VOL_WTD_AVE_INCD_ULT",  new DataMapItem("VOL_WTD_AVE_INCD_ULT", MT.ValueShape.ENTIRE_VECTOR, true, 
                                                        Calculations.AVE_LINK_RATIO, GetAdditionalParms(eAdditionalParms.VOL_WTD_AVE_INCD_ULT)) },
            { "DEV_AGE_INCR",          new DataMapItem("DEV_AGE_INCR", MT.ValueShape.ENTIRE_VECTOR, true, Calculations.DEVAGEINCR) },
            { "PERC_COL_HDR",          new DataMapItem("PERC_COL_HDR", MT.ValueShape.ENTIRE_VECTOR, true, 
                                                        Calculations.PERCCOLHEADER, GetAdditionalParms(eAdditionalParms.PERC_COL_HDR)) },
            { "EXPDATE_PERC",          new DataMapItem("EXPDATE_PERC", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE,
                                                       true, Calculations.EXPDATE_TOTALS ) },
            { "EXPDATE_TOTAL",         new DataMapItem("EXPDATE_TOTAL", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE, 
                                                       true, Calculations.EXPDATE_TOTAL) },
            { "EXPDATE_TOTALS",        new DataMapItem("EXPDATE_TOTALS", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE,
                                                       true, Calculations.EXPDATE_TOTALS)},
            { "PERIOD_CALC",           new DataMapItem("PERIODS_CALC", MT.ValueShape.ENTIRE_VECTOR, true, Calculations.PERIOD) },

            { "PAID_CF_EXTRAP_DATE_TOTAL",   new DataMapItem("PAID_CF_EXTRAP_DATE_TOTAL", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE, 
                                                             true, Calculations.EXPDATE_EXTRAP_TOTAL, GetAdditionalParms(eAdditionalParms.PAID_CF_EXTRAP_DATE_TOTAL)) },
            { "INCD_CF_EXTRAP_DATE_TOTAL",   new DataMapItem("INCD_CF_EXTRAP_DATE_TOTAL", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE, 
                                                             true, Calculations.EXPDATE_EXTRAP_TOTAL, GetAdditionalParms(eAdditionalParms.INCD_CF_EXTRAP_DATE_TOTAL)) },
            { "PAID_RO_EXTRAP_DATE",         new DataMapItem("PAID_RO_EXTRAP_DATE", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE, 
                                                             true, Calculations.EXPDATE_EXTRAP_TOTAL, GetAdditionalParms(eAdditionalParms.PAID_RO_EXTRAP_DATE)) },
            { "INCD_RO_EXTRAP_DATE",         new DataMapItem("INCD_RO_EXTRAP_DATE", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE, 
                                                             true, Calculations.EXPDATE_EXTRAP_TOTAL, GetAdditionalParms(eAdditionalParms.INCD_RO_EXTRAP_DATE)) },

            { "AGETOAGE_COLHEADERS",   new DataMapItem("AGETOAGE_COLHEADERS",MT.ValueShape.ENTIRE_VECTOR,true,
                                                        Calculations.DEV_AGETOAGE) },

            { "METHOD_PAIDCC_TRENDINDX", new DataMapItem("METHOD_PAIDCC_TRENDINDX", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE, 
                                                          true, Calculations.TREND_INDEX, GetAdditionalParms(eAdditionalParms.METHOD_PAIDCC_TRENDINDX ) ) },
            { "METHOD_INCDCC_TRENDINDX", new DataMapItem("METHOD_INCDCC_TRENDINDX", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE,
                                                          true, Calculations.TREND_INDEX, GetAdditionalParms(eAdditionalParms.METHOD_INCDCC_TRENDINDX) ) },

            { "PAID_PERCENTILE_LOWER", new DataMapItem("PAID_PERCENTILE_LOWER", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE,
                                                        true, Calculations.DIST_PERCENTILE_L,GetAdditionalParms( eAdditionalParms.PAID_PERCENTILE )) },
            { "PAID_PERCENTILE_UPPER", new DataMapItem("PAID_PERCENTILE_UPPER", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE,
                                                        true, Calculations.DIST_PERCENTILE_U, GetAdditionalParms( eAdditionalParms.PAID_PERCENTILE) ) },
            { "INCD_PERCENTILE_LOWER", new DataMapItem("INCD_PERCENTILE_LOWER", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE,
                                                        true, Calculations.DIST_PERCENTILE_L, GetAdditionalParms( eAdditionalParms.INCD_PERCENTILE )) },
            { "INCD_PERCENTILE_UPPER", new DataMapItem("INCD_PERCENTILE_UPPER", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE,
                                                        true, Calculations.DIST_PERCENTILE_U, GetAdditionalParms( eAdditionalParms.INCD_PERCENTILE) ) },

            { "PAID_TF_PERCENTILE_LOWER", new DataMapItem("PAID_TF_PERCENTILE_LOWER", MT.ValueShape.SCALAR, 
                                                           true, Calculations.TF_DIST_PERCENTILE_L, GetAdditionalParms(eAdditionalParms.TF_PAID_PERCENTILE)) },
            { "PAID_TF_PERCENTILE_UPPER", new DataMapItem("PAID_TF_PERCENTILE_UPPER", MT.ValueShape.SCALAR,
                                                           true, Calculations.TF_DIST_PERCENTILE_U, GetAdditionalParms(eAdditionalParms.TF_PAID_PERCENTILE)) },
            { "INCD_TF_PERCENTILE_LOWER", new DataMapItem("INCD_TF_PERCENTILE_LOWER", MT.ValueShape.SCALAR, 
                                                           true, Calculations.TF_DIST_PERCENTILE_L, GetAdditionalParms(eAdditionalParms.TF_INCD_PERCENTILE)) },
            { "INCD_TF_PERCENTILE_UPPER", new DataMapItem("INCD_TF_PERCENTILE_UPPER", MT.ValueShape.SCALAR,
                                                           true, Calculations.TF_DIST_PERCENTILE_U, GetAdditionalParms(eAdditionalParms.TF_INCD_PERCENTILE)) },

            { "IncdLinkRatios",        new DataMapItem("IncdLinkRatios", MT.ValueShape.ENTIRE_ARRAY, true, 
                                                        Calculations.LINKRATIOS, GetAdditionalParms(eAdditionalParms.IncdLinkRatios), ResizeBy.HEIGHT_AND_WIDTH_EQUALS_EXPOS_AND_DEVS) },
            { "PaidLinkRatios",        new DataMapItem("PaidLinkRatios", MT.ValueShape.ENTIRE_ARRAY, true, 
                                                        Calculations.LINKRATIOS, GetAdditionalParms(eAdditionalParms.PaidLinkRatios), ResizeBy.HEIGHT_AND_WIDTH_EQUALS_EXPOS_AND_DEVS) },

            #region LOB Run Input Data
            { "Project.Information.ProjectName",        new DataMapItem("ProjectName") },
            { "Project.Information.ProjectDescription",new DataMapItem("ProjectDescription") },
            { "Project.Information.ProjectStatus",      new DataMapItem("ProjectStatus") },
            { "Project.Information.ProjectHistory",     new DataMapItem("ProjectHistory") },
            { "Project.Information.PrimaryAnalyst",     new DataMapItem("PrimaryAnalyst") },
            { "Project.Information.ReviewingAnalyst",   new DataMapItem("ReviewingAnalyst") },
            { "Project.Information.LastActivity",       new DataMapItem("LastActivity") },
            { "Project.Information.JobShortName",       new DataMapItem("JobShortName") },
            { "Project.Information.RunLocation",        new DataMapItem("RunLocation") },
            { "LobRunInclude",                           new DataMapItem("LobRunInclude", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE, ResizeBy.SPECIAL)},
            { "Project.Options.SaveResultsOpt",          new DataMapItem("SaveResultsOpt") },
            { "Project.Options.nSimulations",            new DataMapItem("nSimulations") },
            { "Project.Options.Seed",                    new DataMapItem("Seed") },
            { "Project.Options.Percentiles",             new DataMapItem("Percentiles", MT.ValueShape.ENTIRE_VECTOR) },
            { "Model.Options.General.ResidCorrMethod",   new DataMapItem("ResidCorrMethod") },
            { "Model.Options.BF.ExposureType",           new DataMapItem("ExposureType") },
            { "Model.Options.ModelName",                 new DataMapItem("ModelName") },
            { "Project.Options.Horizon",                 new DataMapItem("Horizon") },
            { "TermStructure",                           new DataMapItem("TermStructure", MT.ValueShape.ENTIRE_ARRAY) },
            { "Project.Options.EnableDiscountRate",      new DataMapItem("EnableDiscountRate") },
            { "Project.Options.DisountRate",             new DataMapItem("DiscountRate") },
            { "Project.Information.nModelLobs",          new DataMapItem("nModelLobs") },
            { "Project.Information.InterfaceVersion",   new DataMapItem("InterfaceVersion") },
            { "Project.Properties.AsOfDate",             new DataMapItem("AsOfDate") },
            { "Project.Properties.FirstExposurePeriodYear",new DataMapItem("FirstExposurePeriodYear") },
            { "Project.Properties.FirstExposurePeriodEndMonth",new DataMapItem("FirstExposurePeriodEndMonth") },
            { "Project.Information.Site",                new DataMapItem("Site") },
            { "CorrCoefMatrix",                          new DataMapItem("CorrCoefMatrix", MT.ValueShape.ENTIRE_ARRAY,
                                                                          ResizeBy.WIDTH_AND_HEIGHT_EQUALS_NUM_LOBS) },
            { "tDistDoF",                                new DataMapItem("tDistDoF") },
            { "LOBAggr_CorrMatrixRHO",                   new DataMapItem("LOBAggr_CorrMatrixRHO", MT.ValueShape.ENTIRE_ARRAY, 
                                                                          ResizeBy.WIDTH_AND_HEIGHT_EQUALS_NUM_LOBS) },
            { "LOBAggr_DiscFactors",                     new DataMapItem("LOBAggr_DiscFactors", MT.ValueShape.ENTIRE_ARRAY, ResizeBy.NONE) },
            { "Project.Properties.LenLastCalPeriod",     new DataMapItem("LenLastCalPeriod") },
            { "Project.Properties.LenInitDevlPeriod",    new DataMapItem("LenInitDevlPeriod") },
            { "Project.Properties.nExpoPeriods",         new DataMapItem("nExpoPeriods") },
            { "Project.Properties.nDevlPeriods",         new DataMapItem("nDevlPeriods") },
            { "Project.Properties.LenExpoPeriods",       new DataMapItem("LenExpoPeriods") },
            { "Project.Properties.LenDevlPeriods",       new DataMapItem("LenDevlPeriods") },
            { "SheetName",                               new DataMapItem("SheetName") },
            { "Paid_CumTri",                             new DataMapItem("Paid_CumTri", MT.ValueShape.ENTIRE_ARRAY, 
                                                                         ResizeBy.HEIGHT_AND_WIDTH_EQUALS_EXPOS_AND_DEVS) },
            { "Incd_CumTri",                             new DataMapItem("Incd_CumTri", MT.ValueShape.ENTIRE_ARRAY, 
                                                                         ResizeBy.HEIGHT_AND_WIDTH_EQUALS_EXPOS_AND_DEVS) },
            { "EarnedPremiums",                          new DataMapItem("EarnedPremiums", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE, ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "UltPremiums",                             new DataMapItem("UltPremiums", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE,
                                                                         ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "EarnedExposures",                         new DataMapItem("EarnedExposures", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE, ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_PaidBF_aPrioriLossRatios",         new DataMapItem("Method_PaidBF_aPrioriLossRatios", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE,
                                                                         ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "MurphyaPrioriLossRatios",                 new DataMapItem("MurphyaPrioriLossRatios", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE, 
                                                                         ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_PaidBF_CV",                        new DataMapItem("Method_PaidBF_CV", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE, 
                                                                         ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_PaidCC_PremiumIndx",               new DataMapItem("Method_PaidCC_PremiumIndx", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE, 
                                                                         ResizeBy.HEIGHT_EQUALS_EXPOSURES ) },
            { "Method_IncdCC_PremiumIndx",               new DataMapItem("Method_IncdCC_PremiumIndx", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE, 
                                                                         ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_PaidCC_Trend",                     new DataMapItem("Method_PaidCC_Trend", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE, 
                                                                         ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_PaidCC_Weights",                   new DataMapItem("Method_PaidCC_Weights", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE, 
                                                                         ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_IncdCC_Trend",                     new DataMapItem("Method_IncdCC_Trend", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE, 
                                                                         ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_IncdCC_Weights",                   new DataMapItem("Method_IncdCC_Weights", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE, 
                                                                         ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "MethodWeights",                           new DataMapItem("MethodWeights",
                                                                         MT.ValueShape.ENTIRE_ARRAY, ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "MethodShow",                              new DataMapItem("MethodShow", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdBF_ExposureBase",              new DataMapItem("Method_IncdBF_ExposureBase") },
            { "Method_IncdBF_EnableLimitIncFuture",      new DataMapItem("Method_IncdBF_EnableLimitIncFuture") },
            { "Method_IncdBF_EnableLimitIncHistorical",  new DataMapItem("Method_IncdBF_EnableLimitIncHistorical") },
            { "Method_IncdBF_EnableRatioDist",           new DataMapItem("Method_IncdBF_EnableRatioDist") },
            { "Method_IncdBF_RatioDist",                 new DataMapItem("Method_IncdBF_RatioDist") },
            { "Method_IncdCC_DecayRate",                 new DataMapItem("Method_IncdCC_DecayRate") },
            { "Method_IncdCC_ExposureBase",              new DataMapItem("Method_IncdCC_ExposureBase") },
            { "Method_IncdCC_EnableLimitIncFuture",      new DataMapItem("Method_IncdCC_EnableLimitIncFuture") },
            { "Method_IncdCC_EnableLimitIncHistorical",  new DataMapItem("Method_IncdCC_EnableLimitIncHistorical") },
            { "Method_IncdCC_TrendFactorsOpt",           new DataMapItem("Method_IncdCC_TrendFactorsOpt") },
            { "Method_IncdCL_EnableLimitIncFuture",      new DataMapItem("Method_IncdCL_EnableLimitIncFuture") },
            { "Method_IncdCL_EnableLimitIncHistorical",  new DataMapItem("Method_IncdCL_EnableLimitIncHistorical") },
            { "Method_PaidBF_ExposureBase",              new DataMapItem("Method_PaidBF_ExposureBase") },
            { "MackExposureBase",                        new DataMapItem("MackExposureBase") },
            { "Method_PaidBF_EnableLimitIncFuture",      new DataMapItem("Method_PaidBF_EnableLimitIncFuture") },
            { "Method_PaidBF_EnableLimitIncHistorical",  new DataMapItem("Method_PaidBF_EnableLimitIncHistorical") },
            { "Method_PaidBF_EnableRatioDist",           new DataMapItem("Method_PaidBF_EnableRatioDist") },
            { "Method_PaidBF_RatioDist",                 new DataMapItem("Method_PaidBF_RatioDist") },
            { "Method_PaidCC_DecayRate",                 new DataMapItem("Method_PaidCC_DecayRate") },
            { "Method_PaidCC_EnableLimitIncFuture",      new DataMapItem("Method_PaidCC_EnableLimitIncFuture") },
            { "Method_PaidCC_EnableLimitIncHistorical",  new DataMapItem("Method_PaidCC_EnableLimitIncHistorical") },
            { "Method_PaidCC_ExposureBase",              new DataMapItem("Method_PaidCC_ExposureBase") },
            { "Method_PaidCC_TrendFactorsOpt",           new DataMapItem("Method_PaidCC_TrendFactorsOpt") },
            { "Method_PaidCL_EnableLimitIncFuture",      new DataMapItem("Method_PaidCL_EnableLimitIncFuture") },
            { "Method_PaidCL_EnableLimitIncHistorical",  new DataMapItem("Method_PaidCL_EnableLimitIncHistorical") },
            { "EnableShiftDist",                         new DataMapItem("EnableShiftDist") },
            { "Paid_Analysis",                           new DataMapItem("Paid_Analysis") },
            { "Incd_Analysis",                           new DataMapItem("Incd_Analysis") },
            { "EnablePrcsVar",                           new DataMapItem("EnablePrcsVar") },
            { "PrVrDist",                                new DataMapItem("PrVrDist") },
            { "Paid_ResZero",                            new DataMapItem("Paid_ResZero") },
            { "Incd_ResZero",                            new DataMapItem("Incd_ResZero") },
            { "Paid_ResidualOption",                     new DataMapItem("Paid_ResidualOption") },
            { "Incd_ResidualOption",                     new DataMapItem("Incd_ResidualOption") },
            { "Paid_ChainLatestN",                       new DataMapItem("Paid_ChainLatestN") },
            { "Incd_ChainLatestN",                       new DataMapItem("Incd_ChainLatestN") },
            { "Paid_EnableDoF",                          new DataMapItem("Paid_EnableDoF") },
            { "Incd_EnableDoF",                          new DataMapItem("Incd_EnableDoF") },
            { "Paid_EnableExtrapTail",                   new DataMapItem("Paid_EnableExtrapTail") },
            { "Incd_EnableExtrapTail",                   new DataMapItem("Incd_EnableExtrapTail") },
            { "Paid_DecayFactor",                        new DataMapItem("Paid_DecayFactor", MT.ValueShape.SCALAR, ResizeBy.NONE) },
            { "Incd_DecayFactor",                        new DataMapItem("Incd_DecayFactor", MT.ValueShape.SCALAR, ResizeBy.NONE) },
            { "Paid_ExtrapNYears",                       new DataMapItem("Paid_ExtrapNYears") },
            { "Incd_ExtrapNYears",                       new DataMapItem("Incd_ExtrapNYears") },
            { "Paid_EnableTFDist",                       new DataMapItem("Paid_EnableTFDist") },
            { "Incd_EnableTFDist",                       new DataMapItem("Incd_EnableTFDist") },
            { "Paid_TFDist",                             new DataMapItem("Paid_TFDist") },
            { "Incd_TFDist",                             new DataMapItem("Incd_TFDist") },
            { "Paid_EnableTFCaps",                       new DataMapItem("Paid_EnableTFCaps") },
            { "Incd_EnableTFCaps",                       new DataMapItem("Incd_EnableTFCaps") },
            { "Paid_TFMean",                             new DataMapItem("Paid_TFMean", MT.ValueShape.SCALAR, ResizeBy.NONE) },
            { "Paid_TFStDev",                            new DataMapItem("Paid_TFStDev", MT.ValueShape.SCALAR, ResizeBy.NONE) },
            { "Paid_TFMin",                              new DataMapItem("Paid_TFMin", MT.ValueShape.SCALAR, ResizeBy.NONE) },
            { "Paid_TFMax",                              new DataMapItem("Paid_TFMax", MT.ValueShape.SCALAR, ResizeBy.NONE) },
            { "Incd_TFMean",                             new DataMapItem("Incd_TFMean", MT.ValueShape.SCALAR, ResizeBy.NONE) },
            { "Incd_TFStDev",                            new DataMapItem("Incd_TFStDev", MT.ValueShape.SCALAR, ResizeBy.NONE) },
            { "Incd_TFMin",                              new DataMapItem("Incd_TFMin", MT.ValueShape.SCALAR, ResizeBy.NONE) },
            { "Incd_TFMax",                              new DataMapItem("Incd_TFMax", MT.ValueShape.SCALAR, ResizeBy.NONE) },
            { "Paid_HeteroGrps",                         new DataMapItem("Paid_HeteroGrps", MT.ValueShape.ENTIRE_VECTOR, ResizeBy.WIDTH_EQUALS_DEVELOPMENTS) },
            { "Incd_HeteroGrps",                         new DataMapItem("Incd_HeteroGrps", MT.ValueShape.ENTIRE_VECTOR, ResizeBy.WIDTH_EQUALS_DEVELOPMENTS) },
            { "Paid_Outliers",                           new DataMapItem("Paid_Outliers", MT.ValueShape.ENTIRE_ARRAY, 
                                                                         ResizeBy.HEIGHT_AND_WIDTH_EQUALS_EXPOS_AND_DEVS) },
            { "Incd_Outliers",                           new DataMapItem("Incd_Outliers", MT.ValueShape.ENTIRE_ARRAY, 
                                                                         ResizeBy.HEIGHT_AND_WIDTH_EQUALS_EXPOS_AND_DEVS) },
            { "Method_IncdBF_aPrioriLossRatios",         new DataMapItem("Method_IncdBF_aPrioriLossRatios", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE, 
                                                                         ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_IncdBF_CV",                        new DataMapItem("Method_IncdBF_CV", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE, 
                                                                         ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_PaidBF_BfModel",                   new DataMapItem("Method_PaidBF_BfModel") },
            { "Method_IncdBF_BfModel",                   new DataMapItem("Method_IncdBF_BfModel") },
            { "Method_PaidCC_BfModel",                   new DataMapItem("Method_PaidCC_BfModel") },
            { "Method_IncdCC_BfModel",                   new DataMapItem("Method_IncdCC_BfModel") },
            { "UnPaidSelEst",                            new DataMapItem("UnPaidSelEst", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE, 
                                                                         ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_PaidBF_EnableRatioDist_Lower",     new DataMapItem("Method_PaidBF_EnableRatioDist_Lower") },
            { "Method_PaidBF_EnableRatioDist_Upper",     new DataMapItem("Method_PaidBF_EnableRatioDist_Upper") },
            { "Method_IncdBF_EnableRatioDist_Lower",     new DataMapItem("Method_IncdBF_EnableRatioDist_Lower") },
            { "Method_IncdBF_EnableRatioDist_Upper",     new DataMapItem("Method_IncdBF_EnableRatioDist_Upper") },
            { "PaidHeteroSuggGroups",                    new DataMapItem("PaidHeteroSuggGroups", MT.ValueShape.ENTIRE_VECTOR, 
                                                                        ResizeBy.WIDTH_EQUALS_DEVELOPMENTS) },
            { "IncdHeteroSuggGroups",                    new DataMapItem("IncdHeteroSuggGroups", MT.ValueShape.ENTIRE_VECTOR, 
                                                                        ResizeBy.WIDTH_EQUALS_DEVELOPMENTS) },

            // LOB Aggr Runs ---------------------------------------------------------------------------
            { "Method_LOBAggr_RunoffStats",              new DataMapItem("LOBAggr_RunoffStats", MT.ValueShape.ENTIRE_ARRAY, ResizeBy.NONE) },
            { "Method_LOBAggr_CashFlowsStats",           new DataMapItem("LOBAggr_CashFlowsStats", MT.ValueShape.ENTIRE_ARRAY, ResizeBy.NONE) },
            { "Method_LOBAggr_CashFlowsStatsTotal",      new DataMapItem("LOBAggr_CashFlowsStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_LOBAggr_LossRatioStats",           new DataMapItem("LOBAggr_LossRatioStats", MT.ValueShape.ENTIRE_ARRAY,
                                                                         ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_LOBAggr_LossRatioStatsTotal",      new DataMapItem("LOBAggr_LossRatioStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_LOBAggr_HistFreq",                 new DataMapItem("LOBAggr_HistFreq", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_LOBAggr_HistX",                    new DataMapItem("LOBAggr_HistX", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_LOBAggr_KernDensity",              new DataMapItem("LOBAggr_KernDensity", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_LOBAggr_ReservesStats",            new DataMapItem("LOBAggr_ReservesStats", MT.ValueShape.ENTIRE_ARRAY,
                                                                         ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_LOBAggr_ReservesStatsTotal",       new DataMapItem("LOBAggr_ReservesStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_LOBAggr_UnpaidPercentiles",        new DataMapItem("LOBAggr_UnpaidPercentiles", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_LOBAggr_TVaR",                     new DataMapItem("LOBAggr_TVaR", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_LOBAggr_MeanIncRec",               new DataMapItem("LOBAggr_MeanIncRec", MT.ValueShape.ENTIRE_ARRAY, 
                                                                         ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_LOBAggr_MeanIncRecSqr",            new DataMapItem("LOBAggr_MeanIncRecSqr", MT.ValueShape.ENTIRE_ARRAY, 
                                                                         ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_LOBAggr_HorizonUnpaidsStats",      new DataMapItem("LOBAggr_HorizonUnpaidsStats", MT.ValueShape.ENTIRE_ARRAY, 
                                                                         ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_LOBAggr_HorizonUnpaidsStatsTotal", new DataMapItem("LOBAggr_HorizonUnpaidsStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },

            // LOB Level Aggregate Statistics (Spec. 37.04.10.10.06) ------------------------
            { "RunoffStats",               new DataMapItem("RunoffStats", MT.ValueShape.ENTIRE_ARRAY,
                                                           ResizeBy.NONE) },
            { "CashFlowsStats",            new DataMapItem("CashFlowsStats", MT.ValueShape.ENTIRE_ARRAY,
                                                           ResizeBy.NONE) }, 
            { "CashFlowsStatsTotal",       new DataMapItem("CashFlowsStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "LossRatioStats",            new DataMapItem("LossRatioStats", MT.ValueShape.ENTIRE_ARRAY, 
                                                           ResizeBy.HEIGHT_EQUALS_EXPOSURES)},
            { "LossRatioStatsTotal",       new DataMapItem("LossRatioStatsTotal", MT.ValueShape.ENTIRE_VECTOR)},
            { "HistFreq",                  new DataMapItem("HistFreq", MT.ValueShape.ENTIRE_VECTOR)},
            { "HistX",                     new DataMapItem("HistX", MT.ValueShape.ENTIRE_VECTOR)},
            { "KernDensity",               new DataMapItem("KernDensity", MT.ValueShape.ENTIRE_VECTOR)},
            { "ReconExhibit",              new DataMapItem("ReconExhibit", MT.ValueShape.ENTIRE_ARRAY, 
                                                           ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "ReconExhibitTotal",         new DataMapItem("ReconExhibitTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "ReservesStats",             new DataMapItem("ReservesStats", MT.ValueShape.ENTIRE_ARRAY, 
                                                           ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "ReservesStatsTotal",        new DataMapItem("ReservesStatsTotal", MT.ValueShape.ENTIRE_VECTOR)},
            { "TVaR",                      new DataMapItem("TVaR", MT.ValueShape.ENTIRE_ARRAY)},
            { "MeanIncS1",                 new DataMapItem("MeanIncS1", MT.ValueShape.ENTIRE_ARRAY)},
            { "MeanIncRec",                new DataMapItem("MeanIncRec",  MT.ValueShape.ENTIRE_ARRAY, 
                                                          ResizeBy.HEIGHT_EQUALS_EXPOSURES) }, 
            { "MeanIncRecSqr",             new DataMapItem("MeanIncRecSqr", MT.ValueShape.ENTIRE_ARRAY, 
                                                           ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "UnpaidPercentiles",         new DataMapItem("UnpaidPercentiles", MT.ValueShape.ENTIRE_ARRAY) },
            { "HorizonUnpaidsStats",       new DataMapItem("HorizonUnpaidsStats", MT.ValueShape.ENTIRE_ARRAY,
                                                          ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "HorizonUnpaidsStatsTotal",  new DataMapItem("HorizonUnpaidsStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },

            { "HistXHorz",                 new DataMapItem("HistXHorz", MT.ValueShape.ENTIRE_VECTOR) },
            { "HistFreqHorz",              new DataMapItem("HistFreqHorz", MT.ValueShape.ENTIRE_VECTOR) },
            { "KernDensityHorz",           new DataMapItem("KernDensityHorz", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "TVaRHorz",                  new DataMapItem("TVaRHorz", MT.ValueShape.ENTIRE_ARRAY) },

            { "MDL",                       new DataMapItem("MDL") },

            // 28JAN15 -- These tags popped up in Version 3, in the 'Overview' plots.
            { "SummaryResultsByMethod",    new DataMapItem("SummaryResultsByMethod", MT.ValueShape.ENTIRE_ARRAY,
                                                           ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "SummaryResultsByMethodTotal", new DataMapItem("SummaryResultsByMethodTotal", MT.ValueShape.ENTIRE_VECTOR) },


           //Methods 
            { "Method_PaidCL_RunoffStats",           new DataMapItem("Method_PaidCL_RunoffStats", MT.ValueShape.ENTIRE_ARRAY, 
                                                                     ResizeBy.NONE) },
            { "Method_PaidCL_CashFlowsStats",        new DataMapItem("Method_PaidCL_CashFlowsStats", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_PaidCL_CashFlowsStatsTotal",   new DataMapItem("Method_PaidCL_CashFlowsStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidCL_HistFreq",              new DataMapItem("Method_PaidCL_HistFreq", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidCL_HistX",                 new DataMapItem("Method_PaidCL_HistX", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidCL_KernDensity",           new DataMapItem("Method_PaidCL_KernDensity", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidCL_LossRatioStats",        new DataMapItem("Method_PaidCL_LossRatioStats", MT.ValueShape.ENTIRE_ARRAY,
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_PaidCL_LossRatioStatsTotal",   new DataMapItem("Method_PaidCL_LossRatioStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidCL_ReconExhibit",          new DataMapItem("Method_PaidCL_ReconExhibit", MT.ValueShape.ENTIRE_ARRAY, 
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_PaidCL_ReconExhibitTotal",     new DataMapItem("Method_PaidCL_ReconExhibitTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidCL_ReservesStats",         new DataMapItem("Method_PaidCL_ReservesStats", MT.ValueShape.ENTIRE_ARRAY, 
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_PaidCL_ReservesStatsTotal",    new DataMapItem("Method_PaidCL_ReservesStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidCL_TVaR",                  new DataMapItem("Method_PaidCL_TVaR", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_PaidCL_MeanIncS1",             new DataMapItem("Method_PaidCL_MeanIncS1", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_PaidCL_MeanIncRec",            new DataMapItem("Method_PaidCL_MeanIncRec", MT.ValueShape.ENTIRE_ARRAY, 
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_PaidCL_MeanIncRecSqr",         new DataMapItem("Method_PaidCL_MeanIncRecSqr", MT.ValueShape.ENTIRE_ARRAY, 
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_PaidCL_UnpaidPercentiles",     new DataMapItem("Method_PaidCL_UnpaidPercentiles", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_PaidCL_HorizonUnpaidsStats",   new DataMapItem("Method_PaidCL_HorizonUnpaidsStats", MT.ValueShape.ENTIRE_ARRAY, 
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_PaidCL_HorizonUnpaidsStatsTotal",new DataMapItem("Method_PaidCL_HorizonUnpaidsStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },

            { "Method_PaidCL_HistXHorz",             new DataMapItem("Method_PaidCL_HistXHorz", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidCL_HistFreqHorz",          new DataMapItem("Method_PaidCL_HistFreqHorz", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidCL_KernDensityHorz",       new DataMapItem("Method_PaidCL_KernDensityHorz", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "Method_PaidCL_TVaRHorz",              new DataMapItem("Method_PaidCL_TVaRHorz", MT.ValueShape.ENTIRE_ARRAY) },

            { "Method_PaidBF_RunoffStats",           new DataMapItem("Method_PaidBF_RunoffStats", MT.ValueShape.ENTIRE_ARRAY, ResizeBy.NONE) },
            { "Method_PaidBF_CashFlowsStats",        new DataMapItem("Method_PaidBF_CashFlowsStats", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_PaidBF_CashFlowsStatsTotal",   new DataMapItem("Method_PaidBF_CashFlowsStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidBF_HistFreq",              new DataMapItem("Method_PaidBF_HistFreq", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidBF_HistX",                 new DataMapItem("Method_PaidBF_HistX", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidBF_LossRatioStats",        new DataMapItem("Method_PaidBF_LossRatioStats", MT.ValueShape.ENTIRE_ARRAY,
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_PaidBF_LossRatioStatsTotal",   new DataMapItem("Method_PaidBF_LossRatioStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidBF_KernDensity",           new DataMapItem("Method_PaidBF_KernDensity", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidBF_ReconExhibit",          new DataMapItem("Method_PaidBF_ReconExhibit", MT.ValueShape.ENTIRE_ARRAY, 
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_PaidBF_ReconExhibitTotal",     new DataMapItem("Method_PaidBF_ReconExhibitTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidBF_ReservesStats",         new DataMapItem("Method_PaidBF_ReservesStats", MT.ValueShape.ENTIRE_ARRAY, 
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_PaidBF_ReservesStatsTotal",    new DataMapItem("Method_PaidBF_ReservesStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidBF_TVaR",                  new DataMapItem("Method_PaidBF_TVaR", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_PaidBF_MeanIncS1",             new DataMapItem("Method_PaidBF_MeanIncS1", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_PaidBF_MeanIncRec",            new DataMapItem("Method_PaidBF_MeanIncRec", MT.ValueShape.ENTIRE_ARRAY,
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_PaidBF_MeanIncRecSqr",         new DataMapItem("Method_PaidBF_MeanIncRecSqr", MT.ValueShape.ENTIRE_ARRAY,
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_PaidBF_UnpaidPercentiles",     new DataMapItem("Method_PaidBF_UnpaidPercentiles", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_PaidBF_HorizonUnpaidsStats",   new DataMapItem("Method_PaidBF_HorizonUnpaidsStats",  MT.ValueShape.ENTIRE_ARRAY, 
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_PaidBF_HorizonUnpaidsStatsTotal",new DataMapItem("Method_PaidBF_HorizonUnpaidsStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },

            { "Method_PaidBF_HistXHorz",             new DataMapItem("Method_PaidBF_HistXHorz", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidBF_HistFreqHorz",          new DataMapItem("Method_PaidBF_HistFreqHorz", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidBF_KernDensityHorz",       new DataMapItem("Method_PaidBF_KernDensityHorz", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "Method_PaidBF_TVaRHorz",              new DataMapItem("Method_PaidBF_TVaRHorz", MT.ValueShape.ENTIRE_ARRAY) },

            { "Method_PaidCC_RunoffStats",           new DataMapItem("Method_PaidCC_RunoffStats", MT.ValueShape.ENTIRE_ARRAY, ResizeBy.NONE) },
            { "Method_PaidCC_CashFlowsStats",        new DataMapItem("Method_PaidCC_CashFlowsStats", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_PaidCC_CashFlowsStatsTotal",   new DataMapItem("Method_PaidCC_CashFlowsStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidCC_HistFreq",              new DataMapItem("Method_PaidCC_HistFreq", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidCC_HistX",                 new DataMapItem("Method_PaidCC_HistX", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidCC_LossRatioStats",        new DataMapItem("Method_PaidCC_LossRatioStats", MT.ValueShape.ENTIRE_ARRAY,
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_PaidCC_LossRatioStatsTotal",   new DataMapItem("Method_PaidCC_LossRatioStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidCC_KernDensity",           new DataMapItem("Method_PaidCC_KernDensity", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidCC_ReconExhibit",          new DataMapItem("Method_PaidCC_ReconExhibit", MT.ValueShape.ENTIRE_ARRAY, 
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_PaidCC_ReconExhibitTotal",     new DataMapItem("Method_PaidCC_ReconExhibitTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidCC_ReservesStats",         new DataMapItem("Method_PaidCC_ReservesStats", MT.ValueShape.ENTIRE_ARRAY, 
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_PaidCC_ReservesStatsTotal",    new DataMapItem("Method_PaidCC_ReservesStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidCC_TVaR",                  new DataMapItem("Method_PaidCC_TVaR", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_PaidCC_MeanIncS1",             new DataMapItem("Method_PaidCC_MeanIncS1", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_PaidCC_MeanIncRec",            new DataMapItem("Method_PaidCC_MeanIncRec", MT.ValueShape.ENTIRE_ARRAY, 
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_PaidCC_MeanIncRecSqr",         new DataMapItem("Method_PaidCC_MeanIncRecSqr", MT.ValueShape.ENTIRE_ARRAY, 
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_PaidCC_UnpaidPercentiles",     new DataMapItem("Method_PaidCC_UnpaidPercentiles", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_PaidCC_HorizonUnpaidsStats",   new DataMapItem("Method_PaidCC_HorizonUnpaidsStats", MT.ValueShape.ENTIRE_ARRAY,
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_PaidCC_HorizonUnpaidsStatsTotal",new DataMapItem("Method_PaidCC_HorizonUnpaidsStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },

            { "Method_PaidCC_HistXHorz",             new DataMapItem("Method_PaidCC_HistXHorz", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidCC_HistFreqHorz",          new DataMapItem("Method_PaidCC_HistFreqHorz", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_PaidCC_KernDensityHorz",       new DataMapItem("Method_PaidCC_KernDensityHorz", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "Method_PaidCC_TVaRHorz",              new DataMapItem("Method_PaidCC_TVaRHorz", MT.ValueShape.ENTIRE_ARRAY) },


            { "Method_IncdCL_RunoffStats",           new DataMapItem("Method_IncdCL_RunoffStats", MT.ValueShape.ENTIRE_ARRAY, ResizeBy.NONE) },
            { "Method_IncdCL_CashFlowsStats",        new DataMapItem("Method_IncdCL_CashFlowsStats", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_IncdCL_CashFlowsStatsTotal",   new DataMapItem("Method_IncdCL_CashFlowsStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdCL_HistFreq",              new DataMapItem("Method_IncdCL_HistFreq", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdCL_HistX",                 new DataMapItem("Method_IncdCL_HistX", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdCL_LossRatioStats",        new DataMapItem("Method_IncdCL_LossRatioStats", MT.ValueShape.ENTIRE_ARRAY,
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_IncdCL_LossRatioStatsTotal",   new DataMapItem("Method_IncdCL_LossRatioStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdCL_KernDensity",           new DataMapItem("Method_IncdCL_KernDensity", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdCL_ReconExhibit",          new DataMapItem("Method_IncdCL_ReconExhibit", MT.ValueShape.ENTIRE_ARRAY, 
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_IncdCL_ReconExhibitTotal",     new DataMapItem("Method_IncdCL_ReconExhibitTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdCL_ReservesStats",         new DataMapItem("Method_IncdCL_ReservesStats", MT.ValueShape.ENTIRE_ARRAY, 
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_IncdCL_ReservesStatsTotal",    new DataMapItem("Method_IncdCL_ReservesStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdCL_TVaR",                  new DataMapItem("Method_IncdCL_TVaR", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_IncdCL_MeanIncS1",             new DataMapItem("Method_IncdCL_MeanIncS1", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_IncdCL_MeanIncRec",            new DataMapItem("Method_IncdCL_MeanIncRec", MT.ValueShape.ENTIRE_ARRAY, 
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_IncdCL_MeanIncRecSqr",         new DataMapItem("Method_IncdCL_MeanIncRecSqr", MT.ValueShape.ENTIRE_ARRAY, 
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_IncdCL_UnpaidPercentiles",     new DataMapItem("Method_IncdCL_UnpaidPercentiles", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_IncdCL_HorizonUnpaidsStats",   new DataMapItem("Method_IncdCL_HorizonUnpaidsStats", MT.ValueShape.ENTIRE_ARRAY,
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_IncdCL_HorizonUnpaidsStatsTotal",new DataMapItem("Method_IncdCL_HorizonUnpaidsStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },

            { "Method_IncdCL_HistXHorz",             new DataMapItem("Method_IncdCL_HistXHorz", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdCL_HistFreqHorz",          new DataMapItem("Method_IncdCL_HistFreqHorz", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdCL_KernDensityHorz",       new DataMapItem("Method_IncdCL_KernDensityHorz", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "Method_IncdCL_TVaRHorz",              new DataMapItem("Method_IncdCL_TVaRHorz", MT.ValueShape.ENTIRE_ARRAY) },



            { "Method_IncdBF_RunoffStats",           new DataMapItem("Method_IncdBF_RunoffStats", MT.ValueShape.ENTIRE_ARRAY, ResizeBy.NONE) },
            { "Method_IncdBF_CashFlowsStats",        new DataMapItem("Method_IncdBF_CashFlowsStats", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_IncdBF_CashFlowsStatsTotal",   new DataMapItem("Method_IncdBF_CashFlowsStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdBF_HistFreq",              new DataMapItem("Method_IncdBF_HistFreq", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdBF_HistX",                 new DataMapItem("Method_IncdBF_HistX", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdBF_LossRatioStats",        new DataMapItem("Method_IncdBF_LossRatioStats", MT.ValueShape.ENTIRE_ARRAY,
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_IncdBF_LossRatioStatsTotal",   new DataMapItem("Method_IncdBF_LossRatioStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdBF_KernDensity",           new DataMapItem("Method_IncdBF_KernDensity", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdBF_ReconExhibit",          new DataMapItem("Method_IncdBF_ReconExhibit", MT.ValueShape.ENTIRE_ARRAY, 
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_IncdBF_ReconExhibitTotal",     new DataMapItem("Method_IncdBF_ReconExhibitTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdBF_ReservesStats",         new DataMapItem("Method_IncdBF_ReservesStats", MT.ValueShape.ENTIRE_ARRAY, 
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_IncdBF_ReservesStatsTotal",    new DataMapItem("Method_IncdBF_ReservesStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdBF_TVaR",                  new DataMapItem("Method_IncdBF_TVaR", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_IncdBF_MeanIncS1",             new DataMapItem("Method_IncdBF_MeanIncS1", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_IncdBF_MeanIncRec",            new DataMapItem("Method_IncdBF_MeanIncRec", MT.ValueShape.ENTIRE_ARRAY, 
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_IncdBF_MeanIncRecSqr",         new DataMapItem("Method_IncdBF_MeanIncRecSqr", MT.ValueShape.ENTIRE_ARRAY, 
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_IncdBF_UnpaidPercentiles",     new DataMapItem("Method_IncdBF_UnpaidPercentiles", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_IncdBF_HorizonUnpaidsStats",   new DataMapItem("Method_IncdBF_HorizonUnpaidsStats", MT.ValueShape.ENTIRE_ARRAY,
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_IncdBF_HorizonUnpaidsStatsTotal",new DataMapItem("Method_IncdBF_HorizonUnpaidsStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },

            { "Method_IncdBF_HistXHorz",             new DataMapItem("Method_IncdBF_HistXHorz", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdBF_HistFreqHorz",          new DataMapItem("Method_IncdBF_HistFreqHorz", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdBF_KernDensityHorz",       new DataMapItem("Method_IncdBF_KernDensityHorz", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "Method_IncdBF_TVaRHorz",              new DataMapItem("Method_IncdBF_TVaRHorz", MT.ValueShape.ENTIRE_ARRAY) },


            { "Method_IncdCC_RunoffStats",           new DataMapItem("Method_IncdCC_RunoffStats", MT.ValueShape.ENTIRE_ARRAY, ResizeBy.NONE) },
            { "Method_IncdCC_CashFlowsStats",        new DataMapItem("Method_IncdCC_CashFlowsStats", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_IncdCC_CashFlowsStatsTotal",   new DataMapItem("Method_IncdCC_CashFlowsStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdCC_HistFreq",              new DataMapItem("Method_IncdCC_HistFreq", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdCC_HistX",                 new DataMapItem("Method_IncdCC_HistX", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdCC_LossRatioStats",        new DataMapItem("Method_IncdCC_LossRatioStats", MT.ValueShape.ENTIRE_ARRAY,
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_IncdCC_LossRatioStatsTotal",   new DataMapItem("Method_IncdCC_LossRatioStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdCC_KernDensity",           new DataMapItem("Method_IncdCC_KernDensity", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdCC_ReconExhibit",          new DataMapItem("Method_IncdCC_ReconExhibit", MT.ValueShape.ENTIRE_ARRAY, 
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_IncdCC_ReconExhibitTotal",     new DataMapItem("Method_IncdCC_ReconExhibitTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdCC_ReservesStats",         new DataMapItem("Method_IncdCC_ReservesStats", MT.ValueShape.ENTIRE_ARRAY, 
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_IncdCC_ReservesStatsTotal",    new DataMapItem("Method_IncdCC_ReservesStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdCC_TVaR",                  new DataMapItem("Method_IncdCC_TVaR", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_IncdCC_MeanIncS1",             new DataMapItem("Method_IncdCC_MeanIncS1", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_IncdCC_MeanIncRec",            new DataMapItem("Method_IncdCC_MeanIncRec", MT.ValueShape.ENTIRE_ARRAY, 
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_IncdCC_MeanIncRecSqr",         new DataMapItem("Method_IncdCC_MeanIncRecSqr", MT.ValueShape.ENTIRE_ARRAY, 
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_IncdCC_UnpaidPercentiles",     new DataMapItem("Method_IncdCC_UnpaidPercentiles", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_IncdCC_HorizonUnpaidsStats",   new DataMapItem("Method_IncdCC_HorizonUnpaidsStats", MT.ValueShape.ENTIRE_ARRAY,
                                                                     ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "Method_IncdCC_HorizonUnpaidsStatsTotal",new DataMapItem("Method_IncdCC_HorizonUnpaidsStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdCC_HistXHorz",             new DataMapItem("Method_IncdCC_HistXHorz", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdCC_HistFreqHorz",          new DataMapItem("Method_IncdCC_HistFreqHorz", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_IncdCC_KernDensityHorz",       new DataMapItem("Method_IncdCC_KernDensityHorz", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "Method_IncdCC_TVaRHorz",              new DataMapItem("Method_IncdCC_TVaRHorz", MT.ValueShape.ENTIRE_ARRAY) },



            { "PaidResListPrior", new DataMapItem("PaidResListPrior", MT.ValueShape.ENTIRE_ARRAY,
                                                   ResizeBy.WIDTH_AND_HEIGHT_EQUALS_NUM_LOBS) },
            { "PaidResListAfter", new DataMapItem("PaidResListAfter", MT.ValueShape.ENTIRE_ARRAY,
                                                   ResizeBy.WIDTH_AND_HEIGHT_EQUALS_NUM_LOBS) },
            { "IncdResListPrior", new DataMapItem("IncdResListPrior", MT.ValueShape.ENTIRE_ARRAY,
                                                   ResizeBy.WIDTH_AND_HEIGHT_EQUALS_NUM_LOBS) },
            { "IncdResListAfter", new DataMapItem("IncdResListAfter", MT.ValueShape.ENTIRE_ARRAY,
                                                   ResizeBy.WIDTH_AND_HEIGHT_EQUALS_NUM_LOBS) },

            { "PaidPriorCorrMat", new DataMapItem("PaidPriorCorrMat", MT.ValueShape.ENTIRE_ARRAY,
                                                   ResizeBy.WIDTH_AND_HEIGHT_EQUALS_NUM_LOBS) },
            { "PaidAfterCorrMat", new DataMapItem("PaidAfterCorrMat", MT.ValueShape.ENTIRE_ARRAY,
                                                   ResizeBy.WIDTH_AND_HEIGHT_EQUALS_NUM_LOBS) },
            { "IncdPriorCorrMat", new DataMapItem("IncdPriorCorrMat", MT.ValueShape.ENTIRE_ARRAY,
                                                   ResizeBy.WIDTH_AND_HEIGHT_EQUALS_NUM_LOBS) },
            { "IncdAfterCorrMat", new DataMapItem("IncdAfterCorrMat", MT.ValueShape.ENTIRE_ARRAY,
                                                   ResizeBy.WIDTH_AND_HEIGHT_EQUALS_NUM_LOBS) },

                                                   
            { "PaidPriorPValue",     new DataMapItem("PaidPriorPValue", MT.ValueShape.ENTIRE_ARRAY,
                                                   ResizeBy.WIDTH_AND_HEIGHT_EQUALS_NUM_LOBS) },
            { "PaidPriorDoF",        new DataMapItem("PaidPriorDoF") },
            { "PaidAfterPValue",     new DataMapItem("PaidAfterPValue", MT.ValueShape.ENTIRE_ARRAY,
                                                   ResizeBy.WIDTH_AND_HEIGHT_EQUALS_NUM_LOBS) },
            { "PaidAfterDoF",        new DataMapItem("PaidAfterDoF") },
            { "IncdPriorPValue",     new DataMapItem("IncdPriorPValue", MT.ValueShape.ENTIRE_ARRAY,
                                                   ResizeBy.WIDTH_AND_HEIGHT_EQUALS_NUM_LOBS) },
            { "IncdPriorDoF",        new DataMapItem("IncdPriorDoF") },
            { "IncdAfterPValue",     new DataMapItem("IncdAfterPValue", MT.ValueShape.ENTIRE_ARRAY,
                                                   ResizeBy.WIDTH_AND_HEIGHT_EQUALS_NUM_LOBS) },
            { "IncdAfterDoF",        new DataMapItem("IncdAfterDoF") },
            { "PaidAicPrior",        new DataMapItem("PaidAicPrior") },
            { "PaidBicPrior",        new DataMapItem("PaidBicPrior") },
            { "PaidAicAfter",        new DataMapItem("PaidAicAfter") },
            { "PaidBicAfter",        new DataMapItem("PaidBicAfter") },
            { "PaidPriorMu",         new DataMapItem("PaidPriorMu") },
            { "PaidPriorSigma",      new DataMapItem("PaidPriorSigma") },
            { "PaidAfterMu",         new DataMapItem("PaidAfterMu") },
            { "PaidAfterSigma",      new DataMapItem("PaidAfterSigma") },
            { "PaidPriorRSS",        new DataMapItem("PaidPriorRSS") },
            { "PaidAfterRSS",        new DataMapItem("PaidAfterRSS") },
            { "PaidScaleParameter",  new DataMapItem("PaidScaleParameter") },
            { "PaidAverages",        new DataMapItem("PaidAverages", MT.ValueShape.ENTIRE_ARRAY) },
            { "PaidCumTriAdj",       new DataMapItem("PaidCumTriAdj", MT.ValueShape.ENTIRE_ARRAY) },
            { "PaidDoF",             new DataMapItem("PaidDoF") },
            { "PaidDoFAdj",          new DataMapItem("PaidDoFAdj") },
            { "PaidExtrapCumMean",   new DataMapItem("PaidExtrapCumMean", MT.ValueShape.ENTIRE_VECTOR, ResizeBy.NONE) },
            { "PaidExtrapExtMean",   new DataMapItem("PaidExtrapExtMean", MT.ValueShape.ENTIRE_VECTOR, ResizeBy.NONE) },
            { "PaidHeteroAdjResiduals",    new DataMapItem("PaidHeteroAdjResiduals", MT.ValueShape.ENTIRE_ARRAY) },
            { "PaidHeteroAdjFactors",      new DataMapItem("PaidHeteroAdjFactors", MT.ValueShape.ENTIRE_VECTOR, ResizeBy.WIDTH_EQUALS_DEVELOPMENTS) },
            { "PaidIncTriAdj",       new DataMapItem("PaidIncTriAdj", MT.ValueShape.ENTIRE_ARRAY) },
            { "PaidISPResiduals", new DataMapItem("PaidISPResiduals", MT.ValueShape.ENTIRE_ARRAY, 
                                                   ResizeBy.HEIGHT_AND_WIDTH_EQUALS_EXPOS_AND_DEVS) },
            { "PaidMackCV", new DataMapItem("PaidMackCV", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE, ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "PaidMackLR", new DataMapItem("PaidMackLR", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE, ResizeBy.HEIGHT_EQUALS_EXPOSURES) },
            { "PaidN",             new DataMapItem("PaidN") },
            { "PaidNumResiduals",  new DataMapItem("PaidNumResiduals") },
            { "PaidNormDataAfterLineEnd1",  new DataMapItem("PaidNormDataAfterLineEnd1", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "PaidNormDataAfterLineEnd2",  new DataMapItem("PaidNormDataAfterLineEnd2", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "PaidNormDataAfterLineX",     new DataMapItem("PaidNormDataAfterLineX", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "PaidNormDataAfterLineY",     new DataMapItem("PaidNormDataAfterLineY", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "PaidNormDataAfterN",     new DataMapItem("PaidNormDataAfterN") },
            { "PaidNormDataAfterPValue",     new DataMapItem("PaidNormDataAfterPValue") },
            { "PaidNormDataAfterRSqr",     new DataMapItem("PaidNormDataAfterRSqr") },
            { "PaidNormDataPriorLineEnd1",  new DataMapItem("PaidNormDataPriorLineEnd1", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "PaidNormDataPriorLineEnd2",  new DataMapItem("PaidNormDataPriorLineEnd2", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "PaidNormDataPriorLineX",     new DataMapItem("PaidNormDataPriorLineX", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "PaidNormDataPriorLineY",     new DataMapItem("PaidNormDataPriorLineY", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "PaidNormDataPriorN",     new DataMapItem("PaidNormDataPriorN") },
            { "PaidNormDataPriorPValue",     new DataMapItem("PaidNormDataPriorPValue") },
            { "PaidNormDataPriorRSqr",     new DataMapItem("PaidNormDataPriorRSqr") },
            { "IncdNormDataAfterLineEnd1",  new DataMapItem("IncdNormDataAfterLineEnd1", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "IncdNormDataAfterLineEnd2",  new DataMapItem("IncdNormDataAfterLineEnd2", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "IncdNormDataAfterLineX",     new DataMapItem("IncdNormDataAfterLineX", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "IncdNormDataAfterLineY",     new DataMapItem("IncdNormDataAfterLineY", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "IncdNormDataAfterN",     new DataMapItem("IncdNormDataAfterN") },
            { "IncdNormDataAfterPValue",     new DataMapItem("IncdNormDataAfterPValue") },
            { "IncdNormDataAfterRSqr",     new DataMapItem("IncdNormDataAfterRSqr") },
            { "IncdNormDataPriorLineEnd1",  new DataMapItem("IncdNormDataPriorLineEnd1", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "IncdNormDataPriorLineEnd2",  new DataMapItem("IncdNormDataPriorLineEnd2", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "IncdNormDataPriorLineX",     new DataMapItem("IncdNormDataPriorLineX", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "IncdNormDataPriorLineY",     new DataMapItem("IncdNormDataPriorLineY", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "IncdNormDataPriorN",     new DataMapItem("IncdNormDataPriorN") },
            { "IncdNormDataPriorPValue",     new DataMapItem("IncdNormDataPriorPValue") },
            { "IncdNormDataPriorRSqr",     new DataMapItem("IncdNormDataPriorRSqr") },
            { "PaidBoxAfterOutlierList",   new DataMapItem("PaidBoxAfterOutlierList", MT.ValueShape.ENTIRE_ARRAY) },
            { "PaidBoxAfterPlotInfo",      new DataMapItem("PaidBoxAfterPlotInfo", MT.ValueShape.ENTIRE_ARRAY) },
            { "PaidBoxPriorOutlierList",   new DataMapItem("PaidBoxPriorOutlierList", MT.ValueShape.ENTIRE_ARRAY) },
            { "PaidBoxPriorPlotInfo",      new DataMapItem("PaidBoxPriorPlotInfo", MT.ValueShape.ENTIRE_ARRAY) },
            { "IncdBoxAfterOutlierList",   new DataMapItem("IncdBoxAfterOutlierList", MT.ValueShape.ENTIRE_ARRAY) },
            { "IncdBoxAfterPlotInfo",      new DataMapItem("IncdBoxAfterPlotInfo", MT.ValueShape.ENTIRE_ARRAY) },
            { "IncdBoxPriorOutlierList",   new DataMapItem("IncdBoxPriorOutlierList", MT.ValueShape.ENTIRE_ARRAY) },
            { "IncdBoxPriorPlotInfo",      new DataMapItem("IncdBoxPriorPlotInfo", MT.ValueShape.ENTIRE_ARRAY) },
            { "PaidHeteroRelativities",    new DataMapItem("PaidHeteroRelativities", MT.ValueShape.ENTIRE_ARRAY, 
                                                            ResizeBy.WIDTH_EQUALS_DEVELOPMENTS) },
            { "IncdHeteroRelativities",    new DataMapItem("IncdHeteroRelativities", MT.ValueShape.ENTIRE_ARRAY, 
                                                            ResizeBy.WIDTH_EQUALS_DEVELOPMENTS) },
            { "PaidResPlots1",                     new DataMapItem("PaidResPlots1", MT.ValueShape.ENTIRE_ARRAY) },
            { "PaidMeanResidPriorToHeteroDevl",    new DataMapItem("PaidMeanResidPriorToHeteroDevl", MT.ValueShape.ENTIRE_ARRAY) },
            { "PaidMeanResidPriorToHeteroExpo",    new DataMapItem("PaidMeanResidPriorToHeteroExpo", MT.ValueShape.ENTIRE_ARRAY) },
            { "PaidMeanResidPriorToHeteroCalr",    new DataMapItem("PaidMeanResidPriorToHeteroCalr", MT.ValueShape.ENTIRE_ARRAY) },
            { "PaidMeanResidAfterHeteroDevl",      new DataMapItem("PaidMeanResidAfterHeteroDevl", MT.ValueShape.ENTIRE_ARRAY) },
            { "PaidMeanResidAfterHeteroExpo",      new DataMapItem("PaidMeanResidAfterHeteroExpo", MT.ValueShape.ENTIRE_ARRAY) },
            { "PaidMeanResidAfterHeteroCalr",      new DataMapItem("PaidMeanResidAfterHeteroCalr", MT.ValueShape.ENTIRE_ARRAY) },
            { "IncdResPlots1",                     new DataMapItem("IncdResPlots1", MT.ValueShape.ENTIRE_ARRAY) },
            { "IncdMeanResidPriorToHeteroDevl",    new DataMapItem("IncdMeanResidPriorToHeteroDevl", MT.ValueShape.ENTIRE_ARRAY) },
            { "IncdMeanResidPriorToHeteroExpo",    new DataMapItem("IncdMeanResidPriorToHeteroExpo", MT.ValueShape.ENTIRE_ARRAY) },
            { "IncdMeanResidPriorToHeteroCalr",    new DataMapItem("IncdMeanResidPriorToHeteroCalr", MT.ValueShape.ENTIRE_ARRAY) },
            { "IncdMeanResidAfterHeteroDevl",      new DataMapItem("IncdMeanResidAfterHeteroDevl", MT.ValueShape.ENTIRE_ARRAY) },
            { "IncdMeanResidAfterHeteroExpo",      new DataMapItem("IncdMeanResidAfterHeteroExpo", MT.ValueShape.ENTIRE_ARRAY) },
            { "IncdMeanResidAfterHeteroCalr",      new DataMapItem("IncdMeanResidAfterHeteroCalr", MT.ValueShape.ENTIRE_ARRAY) },
            { "PaidStDevA2AData",      new DataMapItem("PaidStDevA2AData", MT.ValueShape.ENTIRE_VECTOR, ResizeBy.WIDTH_EQUALS_DEVELOPMENTS) },
            { "PaidStDevA2ASampling",  new DataMapItem("PaidStDevA2ASampling", MT.ValueShape.ENTIRE_VECTOR, ResizeBy.WIDTH_EQUALS_DEVELOPMENTS) },
            { "PaidStDevA2ADataO",     new DataMapItem("PaidStDevA2ADataO", MT.ValueShape.ENTIRE_VECTOR, ResizeBy.NONE) },
            { "Paidhatadjmat",         new DataMapItem("Paidhatadjmat", MT.ValueShape.ENTIRE_ARRAY) },
            { "PaidSuggStDevResampling",   new DataMapItem("PaidSuggStDevResampling", MT.ValueShape.SCALAR, ResizeBy.NONE) },
            { "PaidSuggStDevMurphy",   new DataMapItem("PaidSuggStDevMurphy", MT.ValueShape.SCALAR, ResizeBy.NONE ) },
            { "PaidDiagFactors",       new DataMapItem("PaidDiagFactors", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "Paidretest",            new DataMapItem("Paidretest", MT.ValueShape.ENTIRE_ARRAY) },
            { "IncdAicPrior",        new DataMapItem("IncdAicPrior") },
            { "IncdBicPrior",        new DataMapItem("IncdBicPrior") },
            { "IncdAicAfter",        new DataMapItem("IncdAicAfter") },
            { "IncdBicAfter",        new DataMapItem("IncdBicAfter") },
            { "IncdPriorMu",         new DataMapItem("IncdPriorMu") },
            { "IncdPriorSigma",      new DataMapItem("IncdPriorSigma") },
            { "IncdAfterMu",         new DataMapItem("IncdAfterMu") },
            { "IncdAfterSigma",      new DataMapItem("IncdAfterSigma") },
            { "IncdPriorRSS",        new DataMapItem("IncdPriorRSS") },
            { "IncdAfterRSS",        new DataMapItem("IncdAfterRSS") },
            { "IncdScaleParameter",  new DataMapItem("IncdScaleParameter") },
            { "IncdAverages",        new DataMapItem("IncdAverages", MT.ValueShape.ENTIRE_ARRAY) },
            { "IncdCumTriAdj",       new DataMapItem("IncdCumTriAdj", MT.ValueShape.ENTIRE_ARRAY) },
            { "IncdDoF",             new DataMapItem("IncdDoF") },
            { "IncdDoFAdj",          new DataMapItem("IncdDoFAdj") },
            { "IncdExtrapCumMean",   new DataMapItem("IncdExtrapCumMean", MT.ValueShape.ENTIRE_VECTOR, ResizeBy.NONE) },
            { "IncdExtrapExtMean",   new DataMapItem("IncdExtrapExtMean", MT.ValueShape.ENTIRE_VECTOR, ResizeBy.NONE) },
            { "IncdHeteroAdjResiduals",    new DataMapItem("IncdHeteroAdjResiduals", MT.ValueShape.ENTIRE_ARRAY) },
            { "IncdHeteroAdjFactors",      new DataMapItem("IncdHeteroAdjFactors", MT.ValueShape.ENTIRE_VECTOR, ResizeBy.WIDTH_EQUALS_DEVELOPMENTS) },
            { "IncdIncTriAdj",       new DataMapItem("IncdIncTriAdj", MT.ValueShape.ENTIRE_ARRAY) },
            { "IncdISPResiduals", new DataMapItem("IncdISPResiduals", MT.ValueShape.ENTIRE_ARRAY, 
                                                   ResizeBy.HEIGHT_AND_WIDTH_EQUALS_EXPOS_AND_DEVS) },
            { "IncdMackCV", new DataMapItem("IncdMackCV", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "IncdMackLR", new DataMapItem("IncdMackLR", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "IncdN",             new DataMapItem("IncdN") },
            { "IncdNumResiduals",  new DataMapItem("IncdNumResiduals") },
            { "IncdStDevA2AData",      new DataMapItem("IncdStDevA2AData", MT.ValueShape.ENTIRE_VECTOR, ResizeBy.WIDTH_EQUALS_DEVELOPMENTS) },
            { "IncdStDevA2ASampling",  new DataMapItem("IncdStDevA2ASampling", MT.ValueShape.ENTIRE_VECTOR, ResizeBy.WIDTH_EQUALS_DEVELOPMENTS) },
            { "IncdStDevA2ADataO",     new DataMapItem("IncdStDevA2ADataO", MT.ValueShape.ENTIRE_VECTOR, ResizeBy.NONE) },
            { "Incdhatadjmat",         new DataMapItem("Incdhatadjmat", MT.ValueShape.ENTIRE_ARRAY) },
            { "IncdSuggStDevResampling",   new DataMapItem("IncdSuggStDevResampling", MT.ValueShape.SCALAR, ResizeBy.NONE) },
            { "IncdSuggStDevMurphy",   new DataMapItem("IncdSuggStDevMurphy", MT.ValueShape.SCALAR, ResizeBy.NONE ) },
            { "IncdDiagFactors",       new DataMapItem("IncdDiagFactors", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "Incdretest",            new DataMapItem("Incdretest", MT.ValueShape.ENTIRE_ARRAY) },
            { "EnableRatioDist_Lower",    new DataMapItem("EnableRatioDist_Lower") },
            { "EnableRatioDist_Upper",    new DataMapItem("EnableRatioDist_Upper") },

            { "Data.ReportedClaims",                                     new DataMapItem("Data.ReportedClaims", MT.ValueShape.ENTIRE_ARRAY) },
            { "Data.ClosedClaims",                                       new DataMapItem("Data.ClosedClaims", MT.ValueShape.ENTIRE_ARRAY) },
            { "Data.UltimateClaims",                                     new DataMapItem("Data.UltimateClaims", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },
            { "Data.UltimateLosses",                                     new DataMapItem("Data.UltimateLosses", MT.ValueShape.MATRIX_ROW_MATHEMATICA_SIZE) },

    // Haynemle
            { "Method_HayneMLE_BQ_CashFlowsStats",             new DataMapItem("Method_HayneMLE_BQ_CashFlowsStats", MT.ValueShape.ENTIRE_ARRAY, ResizeBy.NONE) },
            { "Method_HayneMLE_BQ_CashFlowsStatsTotal",        new DataMapItem("Method_HayneMLE_BQ_CashFlowsStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_HayneMLE_BQ_HorizonUnpaidsStats",        new DataMapItem("Method_HayneMLE_BQ_HorizonUnpaidsStats", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_HayneMLE_BQ_HorizonUnpaidsStatsTotal",   new DataMapItem("Method_HayneMLE_BQ_HorizonUnpaidsStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_HayneMLE_BQ_MeanIncRec",                 new DataMapItem("Method_HayneMLE_BQ_MeanIncRec", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_HayneMLE_BQ_MeanIncRecSqr",              new DataMapItem("Method_HayneMLE_BQ_MeanIncRecSqr", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_HayneMLE_BQ_LossRatioStats",             new DataMapItem("Method_HayneMLE_BQ_LossRatioStats", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_HayneMLE_BQ_LossRatioStatsTotal",        new DataMapItem("Method_HayneMLE_BQ_LossRatioStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "HayneMLE_BQISPResiduals",                       new DataMapItem("HayneMLE_BQISPResiduals", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_HayneMLE_BQ_RunoffStats",                new DataMapItem("Method_HayneMLE_BQ_RunoffStats", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_HayneMLE_BQ_RunoffStatsTotal",           new DataMapItem("Method_HayneMLE_BQ_RunoffStatsTotal", MT.ValueShape.ENTIRE_VECTOR) },
            { "Method_HayneMLE_BQ_UnpaidPercentiles",          new DataMapItem("Method_HayneMLE_BQ_UnpaidPercentiles", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_HayneMLE_BQ_TVaR",                       new DataMapItem("Method_HayneMLE_BQ_TVaR", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_HayneMLE_BQ_ReservesStats",              new DataMapItem("Method_HayneMLE_BQ_ReservesStats", MT.ValueShape.ENTIRE_ARRAY) },
            { "Method_HayneMLE_BQ_ReservesStatsTotal",         new DataMapItem("Method_HayneMLE_BQ_ReservesStatsTotal", MT.ValueShape.ENTIRE_VECTOR) } 

            #endregion LOB Run Input Data

            };

            // The reverse index is filled from GUIKeyedMap rather than written out by hand, so a
            // new entry only has to be added once, above. Its values are the very same DataMapItem
            // objects that GUIKeyedMap holds. A property changed on an item found by tag is
            // therefore also seen through the GUI key, and the other way round. Nothing later in
            // this class adds to or removes from either dictionary, so the two stay aligned only
            // as long as callers leave GUIMap unchanged.
            MatlabKeyedMap = new Dictionary<string, DataMapItem>();
            // Receives the MATLAB tag of each entry whose tag was already taken by an entry met
            // earlier in the walk. Such entries stay reachable by GUI key but can't be found by
            // tag.
            List<string> duplicateMatlabTags = new List<string>();
            // When two entries share a tag, the winner is whichever the dictionary's enumeration
            // reaches first. Giving two GUI keys the same MATLAB tag therefore makes the tag
            // lookup depend on that enumeration order rather than on anything stated in the table,
            // and the loser also never gets its GUIName filled in.
            foreach (var kvp in GUIKeyedMap)
            {
                // Every item in the table is flagged before the tag check, so entries that lose a
                // tag clash still count as coming from the map. Placeholders made by the indexer's
                // fallback and objects made by Clone keep the default false, which is how callers
                // can tell a registered item from an ad hoc one.
                kvp.Value.IsFromDataMap = true;
                // First one seen wins. If, say, two keys both carried the tag "ProjectName", the
                // first one enumerated would be added to the index and given its GUI name, and the
                // second would only be recorded in duplicateMatlabTags.
                if (!MatlabKeyedMap.ContainsKey(kvp.Value.MatlabTagName))
                {
                    // Adding to the index and copying the GUI name happen in the same branch, so
                    // only items reachable by tag end up with a GUI name.
                    MatlabKeyedMap.Add(kvp.Value.MatlabTagName, kvp.Value);
                    // GUIName is set from the dictionary key only here; the item constructor
                    // leaves it blank until this loop runs. After the loop,
                    // FindFromMatlabTag("ProjectName") returns an item whose GUIName is
                    // "Project.Information.ProjectName", the same object the indexer returns for
                    // that key. This is the only link from a tag back to its GUI name, so code
                    // that receives an item by tag and needs the GUI name depends on this step
                    // having run for that item. Entries that lose a tag clash keep the blank the
                    // constructor gave them.
                    kvp.Value.GUIName = kvp.Key;
                }
                else
                {
                    // The losing entry is neither removed from GUIKeyedMap nor reported as an
                    // error; only its tag is recorded.
                    duplicateMatlabTags.Add(kvp.Value.MatlabTagName);
                }
            }
        }
        #region New Stuff

        /// <summary>
        /// Built once during type initialization, before Instance first returns it; the runtime
        /// runs that initialization only once, even when several threads touch the type together.
        /// The constructor above is public, so code calling new DataMap() gets its own separate
        /// dictionaries and item objects, and changes made to those are not seen through Instance.
        /// </summary>
        private static readonly DataMap _instance = new DataMap();
        /// <summary>
        /// Lookups that are meant to see each other's changes should all go through this property,
        /// since items are mutable objects held by reference.
        /// </summary>
        public static DataMap Instance
        {
            // Returns the same object on every call.
            get { return _instance; }
        }

        /// <summary>
        /// Hands out the live GUI-keyed dictionary itself, not a copy. Adding or removing entries
        /// through it changes what the indexer sees, but it does not update the MATLAB-keyed index,
        /// so an entry added this way can't be found with FindFromMatlabTag, and its IsFromDataMap
        /// stays false and its GUIName stays whatever the caller set.
        /// </summary>
        public Dictionary<string, DataMapItem> GUIMap
        {
            // The indexer reads this same dictionary, so a change made through GUIMap is what the
            // indexer returns next.
            get { return GUIKeyedMap; }
        }

        /// <summary>
        /// Key is the GUI name; filled once by the constructor's collection initializer.
        /// </summary>
        Dictionary<string, DataMapItem> GUIKeyedMap;
        /// <summary>
        /// Key is MatlabTagName. Built from GUIKeyedMap by the constructor loop, and no code in
        /// this class changes it afterwards.
        /// </summary>
        Dictionary<string, DataMapItem> MatlabKeyedMap;

        /// <summary>
        /// Returns the registered item for a GUI name, or a new placeholder when the name is
        /// unknown, so it never returns null. A null name throws ArgumentNullException from the
        /// dictionary lookup. Registered items are shared, so callers that only want to read can
        /// use the result directly, while callers that change it should Clone first.
        /// </summary>
        public DataMapItem this[string RenderSymbolID]
        {
            get
            {
                // The fallback item comes from the parameterless constructor, so only GUIName is
                // set: MatlabTagName is null, the shape is SCALAR, ResizeMode is NONE, there is no
                // calculator and IsFromDataMap is false. It is created anew on each call and never
                // stored, so changes made to it are lost, and two calls for the same unknown name
                // give two different objects. For example, the indexer given "Percentiles" lands
                // here, because that string is a MATLAB tag, not a GUI key.
                if (GUIKeyedMap.ContainsKey(RenderSymbolID))
                    return GUIKeyedMap[RenderSymbolID];
                else
                    return new DataMapItem { GUIName = RenderSymbolID };
            }
        }

        /// <summary>
        /// Looks an item up by its MATLAB tag and, unlike the indexer, returns null when no entry
        /// carries that tag. A null tag throws ArgumentNullException. Entries whose tag lost a
        /// clash during construction can never be found here.
        /// </summary>
        public DataMapItem FindFromMatlabTag(string MatlabID)
        {
            // Returns the shared item itself, the same object GUIKeyedMap holds, so changes made
            // to it are seen through both lookups.
            if (MatlabKeyedMap.ContainsKey(MatlabID))
                return MatlabKeyedMap[MatlabID];
            else
                return null;
        }

        /// <summary>
        /// Builds the dependency list and flags for a calculated entry. Several entries share one
        /// calculator and differ only in what this returns: PAID_INCREM_TRI and INCD_INCREM_TRI
        /// both use Calculations.INCREM_TRI, and only the dependent tag and IsPaid tell them apart.
        /// Each call builds a new object with a new list, so the two entries given PAID_PERCENTILE
        /// hold equal but separate parameter objects. It is static and reads no state, which lets
        /// the constructor call it while the shared instance is still being built.
        /// </summary>
        static DataMapItemParameters GetAdditionalParms(eAdditionalParms addParmType)
        {
            // Each of the 19 cases below sets DependentTags, IsPaid and IsIncremental, so a
            // non-null result never has a null flag; the other enum members fall through to
            // default.
            switch (addParmType)
            {
                // Trend index entries read only the matching trend tag, and both the paid and
                // incurred entries use Calculations.TREND_INDEX with shape
                // MATRIX_ROW_MATHEMATICA_SIZE. The tag read here, "Method_PaidCC_Trend", is itself
                // an uncalculated entry with ResizeBy.HEIGHT_EQUALS_EXPOSURES.
                case eAdditionalParms.METHOD_PAIDCC_TRENDINDX:
                    return new DataMapItemParameters
                    {
                        DependentTags = new List<string> { "Method_PaidCC_Trend" },
                        IsIncremental = false,
                        IsPaid = true
                    };
                // Incurred twin of the case above: it reads "Method_IncdCC_Trend" and sets IsPaid
                // false.
                case eAdditionalParms.METHOD_INCDCC_TRENDINDX:
                    return new DataMapItemParameters
                    {
                        DependentTags = new List<string> { "Method_IncdCC_Trend" },
                        IsIncremental = false,
                        IsPaid = false
                    };
              
                // Link ratios read the cumulative triangle with IsIncremental false. The
                // incremental-triangle cases further down read the same triangle with
                // IsIncremental true, so for one input tag the flag and the calculator (LINKRATIOS
                // versus INCREM_TRI) are what separate the two entries. The entry also passes
                // HEIGHT_AND_WIDTH_EQUALS_EXPOS_AND_DEVS, but being calculated it ends with
                // ResizeBy.NONE.
                case eAdditionalParms.IncdLinkRatios:
                    return new DataMapItemParameters
                    {
                        DependentTags = new List<string> { "Incd_CumTri" },
                        IsIncremental = false,
                        IsPaid = false
                    };
                // Paid twin of IncdLinkRatios, reading "Paid_CumTri" with IsPaid true.
                case eAdditionalParms.PaidLinkRatios:
                    return new DataMapItemParameters
                    {
                        DependentTags = new List<string> { "Paid_CumTri" },
                        IsIncremental = false,
                        IsPaid = true
                    };
                // Used by the PAID_INCREM_TRI entry with Calculations.INCREM_TRI. That entry also
                // passes a resize mode, but because it is calculated the DataMapItem constructor
                // replaces the mode with NONE, while the "Paid_CumTri" entry it reads keeps
                // HEIGHT_AND_WIDTH_EQUALS_EXPOS_AND_DEVS.
                case eAdditionalParms.PAID_INCREM_TRI:
                    return new DataMapItemParameters
                    {
                        DependentTags = new List<string> { "Paid_CumTri" },
                        IsIncremental = true,
                        IsPaid = true
                    };
                // Incurred counterpart of PAID_INCREM_TRI, reading "Incd_CumTri" with IsPaid
                // false.
                case eAdditionalParms.INCD_INCREM_TRI:
                    return new DataMapItemParameters
                    {
                        DependentTags = new List<string> { "Incd_CumTri" },
                        IsIncremental = true,
                        IsPaid = false
                    };

                // Lists two tags, the cumulative triangle and "Paid_TFMean", in that order.
                // VOL_WTD_AVE_PAID_ULT lists the same pair, so the two entries differ in
                // IsIncremental (true here, false there), in calculator (VOLWTDAVE_MATRIX versus
                // AVE_LINK_RATIO) and in shape (ENTIRE_ARRAY versus ENTIRE_VECTOR).
                case eAdditionalParms.VOL_WTD_AVE_PAID:
                      return new DataMapItemParameters
                    {
                        DependentTags = new List<string> { "Paid_CumTri", "Paid_TFMean" },
                        IsIncremental = true,
                        IsPaid = true
                    };
                // Incurred twin, pairing "Incd_CumTri" with "Incd_TFMean" and IsIncremental true.
                case eAdditionalParms.VOL_WTD_AVE_INCD:
                      return new DataMapItemParameters
                    {
                        DependentTags = new List<string> { "Incd_CumTri", "Incd_TFMean" },
                        IsIncremental = true,
                        IsPaid = false
                    };
                // Same two dependent tags as VOL_WTD_AVE_PAID but IsIncremental false. Its entry
                // uses Calculations.AVE_LINK_RATIO and has shape ENTIRE_VECTOR, with no resize
                // mode passed.
                case eAdditionalParms.VOL_WTD_AVE_PAID_ULT:
                      return new DataMapItemParameters
                    {
                        DependentTags = new List<string> { "Paid_CumTri", "Paid_TFMean" },
                        IsIncremental = false,
                        IsPaid = true
                    };
                // Incurred counterpart of VOL_WTD_AVE_PAID_ULT, reading "Incd_CumTri" and
                // "Incd_TFMean".
                case eAdditionalParms.VOL_WTD_AVE_INCD_ULT:
                      return new DataMapItemParameters
                    {
                        DependentTags = new List<string> { "Incd_CumTri", "Incd_TFMean" },
                        IsIncremental = false,
                        IsPaid = false
                    };

                // Shared by PAID_PERCENTILE_LOWER and PAID_PERCENTILE_UPPER, which differ only in
                // calculator (DIST_PERCENTILE_L versus DIST_PERCENTILE_U). Five tags are listed:
                // "Method_PaidBF_aPrioriLossRatios", "Method_PaidBF_CV", the lower and upper
                // enable flags and "Method_PaidBF_RatioDist", and each is a key defined in the
                // table above. Both entries call this separately, so each holds its own list.
                case eAdditionalParms.PAID_PERCENTILE:
                    return new DataMapItemParameters
                    {
                        DependentTags = new List<string> {  
                            "Method_PaidBF_aPrioriLossRatios",
                            "Method_PaidBF_CV",  
                            "Method_PaidBF_EnableRatioDist_Lower",
                            "Method_PaidBF_EnableRatioDist_Upper", 
                            "Method_PaidBF_RatioDist" },
                        IsIncremental = false,
                        IsPaid = true,
                    };
                // Incurred mirror of PAID_PERCENTILE, listing the Method_IncdBF_ tags in the same
                // order and setting IsPaid false; shared by INCD_PERCENTILE_LOWER and
                // INCD_PERCENTILE_UPPER.
                case eAdditionalParms.INCD_PERCENTILE:
                    return new DataMapItemParameters
                    {
                        DependentTags = new List<string> { 
                            "Method_IncdBF_aPrioriLossRatios", 
                            "Method_IncdBF_CV", 
                            "Method_IncdBF_EnableRatioDist_Lower",
                            "Method_IncdBF_EnableRatioDist_Upper", 
                            "Method_IncdBF_RatioDist" },
                        IsIncremental = false,
                        IsPaid = false,
                          
                    };
                // Used by the scalar PAID_TF_PERCENTILE_LOWER and PAID_TF_PERCENTILE_UPPER
                // entries, which use TF_DIST_PERCENTILE_L and TF_DIST_PERCENTILE_U. In place of
                // the loss-ratio and CV tags it lists "Paid_TFMean" and "Paid_TFStDev", and in
                // place of the ratio distribution "Paid_TFDist". It keeps the same
                // "Method_PaidBF_EnableRatioDist_Lower" and "_Upper" flags that PAID_PERCENTILE
                // lists, so both percentile groups name the same two flag tags.
                case eAdditionalParms.TF_PAID_PERCENTILE:
                    return new DataMapItemParameters
                    {
                        DependentTags = new List<string> { 
                            "Paid_TFMean", 
                            "Paid_TFStDev", 
                            "Method_PaidBF_EnableRatioDist_Lower",
                            "Method_PaidBF_EnableRatioDist_Upper", 
                            "Paid_TFDist" },
                        IsIncremental = false,
                        IsPaid = true

                    };
                // Incurred mirror, using the Incd_TF tags and the Method_IncdBF_ enable flags,
                // with IsPaid false.
                case eAdditionalParms.TF_INCD_PERCENTILE:
                    return new DataMapItemParameters
                    {
                        DependentTags = new List<string> { 
                            "Incd_TFMean", 
                            "Incd_TFStDev", 
                            "Method_IncdBF_EnableRatioDist_Lower",
                            "Method_IncdBF_EnableRatioDist_Upper", 
                            "Incd_TFDist" },
                        IsIncremental = false,
                        IsPaid = false

                    };
                // The list here is positional rather than all tags: the first two items are tag
                // names, the third is the literal "true" and the fourth the literal "Total".
                // PAID_RO_EXTRAP_DATE uses the same calculator, Calculations.EXPDATE_EXTRAP_TOTAL,
                // with "false" and a blank fourth item, so these literals are what tell the
                // cash-flow entry from the run-off one. Code that treats every DependentTags item
                // as a tag would look up "true" and "Total" as names.
                case eAdditionalParms.PAID_CF_EXTRAP_DATE_TOTAL:
                    return new DataMapItemParameters
                    {
                        // Paid_EnableExtrapTail, Paid_ExtrapNYears, EXTENSIONS(1,1), Paid_EXTENSIONS(2,1)
                        DependentTags = new List<string> { 
                            "Paid_EnableExtrapTail", 
                            "Paid_ExtrapNYears", "true",
                            "Total"
                            },
                        IsIncremental = false,
                        IsPaid = true
                    };
                    // Incd_EnableExtrapTail, Incd_ExtrapNYears, 
                    // EXTENSIONS(2,1), Paid_EXTENSIONS(2,1)
                case eAdditionalParms.INCD_CF_EXTRAP_DATE_TOTAL:
                    // Incurred cash-flow case, with the same positional layout: the Incd_ tags
                    // followed by "true" and "Total", and IsPaid false.
                    return new DataMapItemParameters
                    {
                        DependentTags = new List<string> {
                            "Incd_EnableExtrapTail", 
                            "Incd_ExtrapNYears", 
                            "true",
                            "Total"
                            },
                        IsIncremental = false,
                        IsPaid = false
                    };
                // Run-off case, with the same layout as the cash-flow one. The third item is
                // "false" and the fourth is blank, which together with the entry's own key and tag
                // is the only difference from PAID_CF_EXTRAP_DATE_TOTAL; the flags and the first
                // two tags are identical.
                case eAdditionalParms.PAID_RO_EXTRAP_DATE:
                    return new DataMapItemParameters
                    {
                        // Paid_EnableExtrapTail, Paid_ExtrapNYears, EXTENSIONS(1,2), Paid_EXTENSIONS(2,2)
                        // This is using Run-Off instead of CashFlows.  55.10.01.03.03~MAY~2015~1330
                        DependentTags = new List<string> { 
                            "Paid_EnableExtrapTail", 
                            "Paid_ExtrapNYears", "false",
                            ""
                            },
                        IsIncremental = false,
                        IsPaid = true
                    };
                    // Incd_EnableExtrapTail, Incd_ExtrapNYears, 
                    // EXTENSIONS(2,2), Paid_EXTENSIONS(2,2)
                case eAdditionalParms.INCD_RO_EXTRAP_DATE:
                    // Incurred run-off case, mirroring PAID_RO_EXTRAP_DATE with the Incd_ tags and
                    // IsPaid false.
                    return new DataMapItemParameters
                    {
                        DependentTags = new List<string> {
                            "Incd_EnableExtrapTail", 
                            "Incd_ExtrapNYears", 
                            "false",
                            ""
                            },
                        IsIncremental = false,
                        IsPaid = false
                    };
                // "Percentiles" is the MATLAB tag of the entry keyed
                // "Project.Options.Percentiles", not a GUI key. It resolves through
                // FindFromMatlabTag, while the indexer given "Percentiles" returns an unregistered
                // placeholder. This is the only case here with a single dependent tag that is not
                // also a GUI key.
                case eAdditionalParms.PERC_COL_HDR:
                    return new DataMapItemParameters
                    {
                        DependentTags = new List<string> { "Percentiles" },
                        IsIncremental = false,
                        IsPaid = false
                    }; 
                // Seven enum members have no case and get null: Case_CumTri, CaseToPaidRatios,
                // CaseToIncdRatios, SELECTED_TOTAL_UNPAID, EXPOSURE_TOTAL, EARNED_PREM_TOTAL and
                // ULTIMATE_PREM_TOTAL. A null here becomes the entry's AdditionalParms, so code
                // reading DependentTags through an item must allow for it, as it must for every
                // entry built without parameters.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Chooses which project count an entry's size follows. In the table, Paid_CumTri uses
        /// HEIGHT_AND_WIDTH_EQUALS_EXPOS_AND_DEVS, EarnedPremiums uses HEIGHT_EQUALS_EXPOSURES,
        /// Paid_HeteroGrps uses WIDTH_EQUALS_DEVELOPMENTS and CorrCoefMatrix uses
        /// WIDTH_AND_HEIGHT_EQUALS_NUM_LOBS. Calculated entries always end with NONE, whatever they
        /// pass.
        /// </summary>
        public enum ResizeBy
        {
            /// <summary>
            /// HEIGHT_EQUALS_EXPOSURES is the first member and so the zero value. Both DataMapItem
            /// constructors set ResizeMode explicitly; without that, an unset item would carry
            /// HEIGHT_EQUALS_EXPOSURES rather than NONE. Inserting members or reordering them also
            /// changes the numbers behind existing values.
            /// </summary>
            HEIGHT_EQUALS_EXPOSURES, WIDTH_EQUALS_EXPOSURES,
            /// <summary>
            /// In the table the width form appears on entries such as Paid_HeteroGrps,
            /// PaidHeteroSuggGroups, PaidStDevA2AData and PaidHeteroRelativities.
            /// </summary>
            HEIGHT_EQUALS_DEVELOPMENTS, WIDTH_EQUALS_DEVELOPMENTS,
            /// <summary>
            /// Used by entries such as Paid_CumTri, Incd_CumTri, Paid_Outliers and
            /// PaidISPResiduals.
            /// </summary>
            HEIGHT_AND_WIDTH_EQUALS_EXPOS_AND_DEVS,
            /// <summary>
            /// Differs from the member above only in word order, yet it is a separate value, so
            /// code testing for one does not match the other.
            /// </summary>
            WIDTH_AND_HEIGHT_EQUALS_EXPOS_AND_DEVS,
            /// <summary>
            /// The table's LOB matrices use the combined WIDTH_AND_HEIGHT_EQUALS_NUM_LOBS rather
            /// than either single-dimension form.
            /// </summary>
            WIDTH_EQUALS_NUM_LOBS,
            HEIGHT_EQUALS_NUM_LOBS,
            /// <summary>
            /// Used by entries such as CorrCoefMatrix, LOBAggr_CorrMatrixRHO, PaidPriorCorrMat and
            /// PaidPriorPValue.
            /// </summary>
            WIDTH_AND_HEIGHT_EQUALS_NUM_LOBS, 
            /// <summary>
            /// What every constructor path sets when no rule is given, and what calculated items
            /// are forced to.
            /// </summary>
            NONE,
            /// <summary>
            /// The LobRunInclude entry is given this mode.
            /// </summary>
            SPECIAL
        }

        /// <summary>
        /// Selects which parameter set GetAdditionalParms builds for a calculated entry that needs
        /// dependencies. Several members match a table key by name, but PAID_PERCENTILE and
        /// TF_PAID_PERCENTILE (and their incurred forms) each serve both a lower and an upper
        /// entry. Members must stay in step with the case labels there, since a member without a
        /// case yields null parameters and no error.
        /// </summary>
        public enum eAdditionalParms
        {
            METHOD_PAIDCC_TRENDINDX,
            METHOD_INCDCC_TRENDINDX,
            Case_CumTri,
            PaidLinkRatios,
            IncdLinkRatios,
            CaseToPaidRatios,
            CaseToIncdRatios,
            PAID_INCREM_TRI,
            INCD_INCREM_TRI,
            VOL_WTD_AVE_PAID,
            VOL_WTD_AVE_INCD,
            VOL_WTD_AVE_PAID_ULT,
            VOL_WTD_AVE_INCD_ULT,
            PAID_PERCENTILE,
            INCD_PERCENTILE,
            TF_PAID_PERCENTILE,
            TF_INCD_PERCENTILE,
            PAID_CF_EXTRAP_DATE_TOTAL,
            INCD_CF_EXTRAP_DATE_TOTAL,
            PAID_RO_EXTRAP_DATE,
            INCD_RO_EXTRAP_DATE,
            PERC_COL_HDR,
            SELECTED_TOTAL_UNPAID,
            EXPOSURE_TOTAL,
            EARNED_PREM_TOTAL,
            ULTIMATE_PREM_TOTAL,
        }
        /// <summary>
        /// Extra inputs for a calculated entry: the tags it depends on and two flags. It is a
        /// mutable class held by reference, so an item and its clones share one instance and one
        /// DependentTags list.
        /// </summary>
        public class DataMapItemParameters
        {
            /// <summary>
            /// Ordered list. Most items name a GUI key or MATLAB tag from the table, but the four
            /// extrapolation cases also carry literal values in fixed third and fourth positions,
            /// so its order matters and consumers must read it by index where those cases apply.
            /// </summary>
            public List<string> DependentTags { get; set; }
            /// <summary>
            /// Nullable, but every case in GetAdditionalParms sets it: true for the paid cases,
            /// false for the incurred ones and for PERC_COL_HDR.
            /// </summary>
            public bool? IsPaid { get; set; }
            /// <summary>
            /// True only for PAID_INCREM_TRI, INCD_INCREM_TRI, VOL_WTD_AVE_PAID and
            /// VOL_WTD_AVE_INCD; every other case sets false.
            /// </summary>
            public bool? IsIncremental { get; set; }
        }
        /// <summary>
        /// Describes one mapped value. Items stored in the map are shared by both dictionaries and
        /// by every caller of the indexer or FindFromMatlabTag, and every property except
        /// IsFromDataMap has a public setter, so a change made in place is seen by every holder;
        /// Clone gives a separate copy.
        /// </summary>
        public class DataMapItem
        {
            /// <summary>
            /// Name the GUI uses for the value. It stays blank from the main constructor until the
            /// DataMap constructor copies the dictionary key in, and the indexer's fallback sets it
            /// to the requested name.
            /// </summary>
            public string GUIName { get; set; }
            /// <summary>
            /// Key of the MATLAB-keyed index; two items with the same tag can't both be found by
            /// tag. It is null for items from the parameterless constructor unless a caller sets
            /// it.
            /// </summary>
            public string MatlabTagName { get; set; }
            /// <summary>
            /// Shape the value has on the MATLAB side, passed by each table entry and SCALAR when
            /// an entry gives only a tag name.
            /// </summary>
            public MT.ValueShape DefaultMatlabShape { get; set; }
            /// <summary>
            /// No constructor here assigns it, so it keeps the enum's zero value until a caller
            /// sets it; Clone copies it.
            /// </summary>
            public MT.ValueShape DefaultGUIShape { get; set; }
            /// <summary>
            /// Also never set by the constructors, so it is null until assigned; Clone copies it.
            /// </summary>
            public Type DefaultGUIType { get; set; }
            /// <summary>
            /// True only for entries built with the long constructor and a true flag. Setting it at
            /// construction forces ResizeMode to NONE; setting it later through the property does
            /// not.
            /// </summary>
            public bool IsCalculated { get; set; }
            /// <summary>
            /// Calculation attached to a calculated entry; null for entries built without one.
            /// Clone copies the reference.
            /// </summary>
            public Calculations.Calculate Calculator { get; set; }
            /// <summary>
            /// Null unless the entry passed GetAdditionalParms output, and also null for enum
            /// members with no case there. Stored by reference, not copied.
            /// </summary>
            public DataMapItemParameters AdditionalParms { get; set; }
            /// <summary>
            /// Resize rule for the value: NONE for every calculated entry whatever was passed, and
            /// for any entry that gave no rule.
            /// </summary>
            public ResizeBy ResizeMode { get; set; }
            /// <summary>
            /// Internal setter, so code outside this assembly can only read it. The DataMap
            /// constructor sets it true on every table item; placeholders from the indexer and
            /// objects from Clone keep false.
            /// </summary>
            public bool IsFromDataMap { get; internal set; }


            /// <summary>
            /// Used by the indexer's fallback and by Clone. It leaves GUIName, MatlabTagName,
            /// Calculator and AdditionalParms null and IsCalculated false, so an item made this way
            /// is plain and reachable by neither dictionary.
            /// </summary>
            public DataMapItem()
            {
                // Default is to be calculated.  This was a problem when mapping data back &
                // forth from objects in memory.
                IsCalculated = false;
                // A tag-less item therefore reads as a scalar.
                DefaultMatlabShape = MT.ValueShape.SCALAR;
                // Set explicitly because the enum's zero value is HEIGHT_EQUALS_EXPOSURES, not
                // NONE; without this line, placeholders and clones would carry that resize rule.
                ResizeMode = ResizeBy.NONE;
            }

            /// <summary>
            /// Main constructor that every table entry goes through, directly or through the
            /// three-argument overload. With one argument, as in new DataMapItem("ProjectName"),
            /// the item is a scalar, not calculated, with no calculator, no parameters and
            /// ResizeBy.NONE. Passing a shape plus a ResizeBy picks the three-argument overload
            /// instead, because a ResizeBy can't convert to the bool third parameter here.
            /// </summary>
            public DataMapItem(string theTagName, 
                               MT.ValueShape theMatlabShape = MT.ValueShape.SCALAR, 
                               bool theIsCalculated = false, Calculations.Calculate theCalculator = null,
                               DataMapItemParameters theAdditionalParms = null, ResizeBy theResizeMethod = ResizeBy.NONE)
            {
                // Starts blank; the DataMap constructor fills it in from the dictionary key, and
                // only for items that win their tag.
                GUIName = "";
                MatlabTagName = theTagName;
                IsCalculated = theIsCalculated;
                Calculator = theCalculator;
                DefaultMatlabShape = theMatlabShape;
                // Kept by reference; entries get their own instance only because
                // GetAdditionalParms builds a new one per call.
                AdditionalParms = theAdditionalParms;
                ResizeMode = theResizeMethod;
                // Calculated items always end with ResizeBy.NONE. The PAID_INCREM_TRI entry passes
                // HEIGHT_AND_WIDTH_EQUALS_EXPOS_AND_DEVS and true, so its ResizeMode is NONE,
                // while Paid_CumTri, built with the same mode but not calculated, keeps it. The
                // check reads IsCalculated after it has been assigned, so it must stay below that
                // assignment.
                if (IsCalculated)
                    ResizeMode = ResizeBy.NONE;
            }
            /// <summary>
            /// Shorthand for uncalculated entries that need a resize rule. It passes false and
            /// nulls for calculator and parameters, so the rule given here is kept; CorrCoefMatrix,
            /// for example, keeps WIDTH_AND_HEIGHT_EQUALS_NUM_LOBS.
            /// </summary>
            public DataMapItem(string theTagName, MT.ValueShape theMatlabShape, ResizeBy theResizeMethod)
                : this(theTagName, theMatlabShape, false, null, null, theResizeMethod)
            {
            }
            /// <summary>
            /// Makes a shallow copy for callers that want to change an item without touching the
            /// shared one. Calculator and AdditionalParms are copied as references, so the
            /// DependentTags list is still shared. The copy starts from the parameterless
            /// constructor, and ResizeMode and IsFromDataMap are not among the copied properties,
            /// so it has ResizeBy.NONE and IsFromDataMap false whatever the source held.
            /// </summary>
            public DataMapItem Clone()
            {
                // The initializer runs after the parameterless constructor, so the copied values
                // replace its defaults. Setting IsCalculated this way does not trigger the main
                // constructor's NONE rule.
                return new DataMapItem
                {
                    GUIName = this.GUIName,
                    MatlabTagName = this.MatlabTagName,
                    DefaultMatlabShape = this.DefaultMatlabShape,
                    DefaultGUIShape = this.DefaultGUIShape,
                    DefaultGUIType = this.DefaultGUIType,
                    IsCalculated = this.IsCalculated,
                    Calculator = this.Calculator,
                    AdditionalParms = this.AdditionalParms
                };
            }
        }
        #endregion
    }
}
