namespace Solrotec.LossReserving.UI.ViewModel
{
	#region "Using Clauses"
	using Prirebex.Model.Interface;
	using CommonServiceLocator;
	using Solrotec.LossReserving.UI.Common;
	using Solrotec.LossReserving.UI.ViewModel.Export;
	using Microsoft.Win32;
	using Belnevan.Client.Common.Interfaces;
	using Prism.Events;
	using Prism.Interactivity.InteractionRequest;
	using Serilog;
	using Solrotec.LossReserving.UI.ViewModel.Interfaces;

	using System.Windows;
	#endregion

	public partial class ProjectViewModel : VMBase, INavigationSource, ISegmentManager, IProjectViewModel, IProjectModel
	{
		/// <summary>
		/// Builds a new segment named NewSegmentName with NewSegmentDescription and fills it from
		/// segmentFrom. It copies the paid, incurred, claims and exposure data, the ODP bootstrap
		/// options and tables, the tail-factor settings, the model selections and the RunInclude
		/// method flags. It returns null when segmentFrom is null or the call does not come from an
		/// automated run, so callers must handle a null result even when they pass a valid source.
		/// </summary>
		public Segment CloneSegment(Segment segmentFrom, string NewSegmentName, string NewSegmentDescription)
		{
			// Both conditions are required. Outside automation the method returns null even for a
			// non-null source, so interactive callers get no copy from here.
			if (segmentFrom != null && ObjectManager.isFromAutomation)
			{
				#region MembersCopy
				// The local variable has the same name as the method, which C# allows. Every
				// reference to CloneSegment below means this new segment, not a recursive call.
				// The third constructor argument is passed as null.
				Segment CloneSegment = new Segment(NewSegmentName, NewSegmentDescription, null);
				// The data block's back-reference is pointed at the new segment before anything is
				// copied into it. Any later access through Data.MyLOB then reaches the clone
				// rather than segmentFrom or nothing.
				CloneSegment.Data.MyLOB = CloneSegment;
				//API Copy - CumIncdLoss
				CloneSegment.Data.IncurredData.CumIncdLoss.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.Data.IncurredData.CumIncdLoss.DataPart);
				
				//API Copy - IncremIncdLoss
				CloneSegment.Data.IncurredData.IncremIncdLoss.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.Data.IncurredData.IncremIncdLoss.DataPart);
				//API Copy SubGroup UltimateClaimsAndLosses
				CloneSegment.Data.UltimateClaimsAndLosses.Col1Data = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.Data.UltimateClaimsAndLosses.Col1Data);
				// Column totals are assigned directly rather than passed through CopyVectorAPI.
				// Each total is carried over as the source holds it and is not recomputed from the
				// copied column.
				CloneSegment.Data.UltimateClaimsAndLosses.Col1Total = segmentFrom.Data.UltimateClaimsAndLosses.Col1Total;
				// Col2 follows the same pattern as Col1: the data goes through CopyVectorAPI and
				// the total is assigned directly.
				CloneSegment.Data.UltimateClaimsAndLosses.Col2Data = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.Data.UltimateClaimsAndLosses.Col2Data);
				// Keep each ColNData and ColNTotal pair together when editing, so the clone's
				// total matches the column it came with.
				CloneSegment.Data.UltimateClaimsAndLosses.Col2Total = segmentFrom.Data.UltimateClaimsAndLosses.Col2Total;
				//API Copy - IncReportedClaims
				CloneSegment.Data.IncReportedClaims.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.Data.IncReportedClaims.DataPart);
				//API Copy - CumPaidLoss
				CloneSegment.Data.PaidData.CumPaidLoss.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.Data.PaidData.CumPaidLoss.DataPart);
				//API Copy - IncremPaidLoss
				CloneSegment.Data.PaidData.IncremPaidLoss.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.Data.PaidData.IncremPaidLoss.DataPart);
				//API Copy - ReportedClaims
				CloneSegment.Data.ReportedClaims.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.Data.ReportedClaims.DataPart);
				//API Copy - ReportedLinkRatios
				CloneSegment.Data.ReportedLinkRatios.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.Data.ReportedLinkRatios.DataPart);
				//API Copy - ClosedClaims
				CloneSegment.Data.ClosedClaims.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.Data.ClosedClaims.DataPart);
				//API Copy SubGroup Exposures
				CloneSegment.Data.Exposures.Col1Data = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.Data.Exposures.Col1Data);
				// Exposure totals are carried over directly, the same way as the ultimate claims
				// totals above.
				CloneSegment.Data.Exposures.Col1Total = segmentFrom.Data.Exposures.Col1Total;
				// Exposure columns 2 and 3 follow the same data-then-total pattern as column 1.
				CloneSegment.Data.Exposures.Col2Data = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.Data.Exposures.Col2Data);
				// This is the Col2 total, assigned directly like the others.
				CloneSegment.Data.Exposures.Col2Total = segmentFrom.Data.Exposures.Col2Total;
				// This is the third exposure column. UltimateClaimsAndLosses above has only two
				// columns.
				CloneSegment.Data.Exposures.Col3Data = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.Data.Exposures.Col3Data);
				// This is the Col3 total, assigned directly.
				CloneSegment.Data.Exposures.Col3Total = segmentFrom.Data.Exposures.Col3Total;
				// Header vectors use the string form of CopyVectorAPI, while the data columns use
				// the double form.
				CloneSegment.Data.Exposures.ColumnHeaders = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.Data.Exposures.ColumnHeaders);
				// Row headers are copied with the same helper as the column headers.
				CloneSegment.Data.Exposures.RowHeaders = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.Data.Exposures.RowHeaders);
				//API Copy SubGroup BFOptions
				CloneSegment.ODPBootstrap.ModelOptions.BFOptions.PaidBF_BfModel = segmentFrom.ODPBootstrap.ModelOptions.BFOptions.PaidBF_BfModel;
				// Most options come as a value plus a matching _Enabled flag. Both halves are
				// copied so the clone keeps the same value and the same enabled state. A new
				// option added to the source needs both lines here.
				CloneSegment.ODPBootstrap.ModelOptions.BFOptions.PaidBF_BfModel_Enabled = segmentFrom.ODPBootstrap.ModelOptions.BFOptions.PaidBF_BfModel_Enabled;
				// This is the ratio-distribution switch and its enabled flag, copied as a pair.
				CloneSegment.ODPBootstrap.ModelOptions.BFOptions.PaidBF_EnableRatioDist = segmentFrom.ODPBootstrap.ModelOptions.BFOptions.PaidBF_EnableRatioDist;
				// This is the enabled flag paired with PaidBF_EnableRatioDist.
				CloneSegment.ODPBootstrap.ModelOptions.BFOptions.PaidBF_EnableRatioDist_Enabled = segmentFrom.ODPBootstrap.ModelOptions.BFOptions.PaidBF_EnableRatioDist_Enabled;
				// This is the exposure base and its enabled flag.
				CloneSegment.ODPBootstrap.ModelOptions.BFOptions.PaidBF_ExposureBase = segmentFrom.ODPBootstrap.ModelOptions.BFOptions.PaidBF_ExposureBase;
				// This is the enabled flag paired with PaidBF_ExposureBase.
				CloneSegment.ODPBootstrap.ModelOptions.BFOptions.PaidBF_ExposureBase_Enabled = segmentFrom.ODPBootstrap.ModelOptions.BFOptions.PaidBF_ExposureBase_Enabled;
				// This is the ratio distribution value and its enabled flag.
				CloneSegment.ODPBootstrap.ModelOptions.BFOptions.PaidBF_RatioDist = segmentFrom.ODPBootstrap.ModelOptions.BFOptions.PaidBF_RatioDist;
				// This is the enabled flag paired with PaidBF_RatioDist.
				CloneSegment.ODPBootstrap.ModelOptions.BFOptions.PaidBF_RatioDist_Enabled = segmentFrom.ODPBootstrap.ModelOptions.BFOptions.PaidBF_RatioDist_Enabled;
				// Row headers are the only vector in BFOptions, so they are the only member here
				// that goes through CopyVectorAPI.
				CloneSegment.ODPBootstrap.ModelOptions.BFOptions.RowHeaderPart = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.ModelOptions.BFOptions.RowHeaderPart);
				// TableType and TableTypeEx are both assigned directly.
				CloneSegment.ODPBootstrap.ModelOptions.BFOptions.TableType = segmentFrom.ODPBootstrap.ModelOptions.BFOptions.TableType;
				// This is the extended table type, copied alongside TableType.
				CloneSegment.ODPBootstrap.ModelOptions.BFOptions.TableTypeEx = segmentFrom.ODPBootstrap.ModelOptions.BFOptions.TableTypeEx;
				//API Copy SubGroup CCInputTable
				CloneSegment.ODPBootstrap.ModelOptions.CCInputTable.CC_PremiumIndx = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.CC_PremiumIndx);
				// All CC input vectors, whether combined, incurred-specific or paid-specific, go
				// through CopyVectorAPI<double>.
				CloneSegment.ODPBootstrap.ModelOptions.CCInputTable.CC_TRENDINDX = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.CC_TRENDINDX);
				CloneSegment.ODPBootstrap.ModelOptions.CCInputTable.CC_Trend = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.CC_Trend);
				CloneSegment.ODPBootstrap.ModelOptions.CCInputTable.CC_Weights = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.CC_Weights);
				// Column headers go through the string form of the helper.
				CloneSegment.ODPBootstrap.ModelOptions.CCInputTable.ColumnHeaders = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.ColumnHeaders);
				// This starts the incurred-specific CC vectors.
				CloneSegment.ODPBootstrap.ModelOptions.CCInputTable.Incd_CC_TRENDINDX = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.Incd_CC_TRENDINDX);
				CloneSegment.ODPBootstrap.ModelOptions.CCInputTable.Incd_CC_Trend = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.Incd_CC_Trend);
				CloneSegment.ODPBootstrap.ModelOptions.CCInputTable.Incd_CC_Weights = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.Incd_CC_Weights);
				// This starts the paid-specific CC vectors.
				CloneSegment.ODPBootstrap.ModelOptions.CCInputTable.Paid_CC_TRENDINDX = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.Paid_CC_TRENDINDX);
				CloneSegment.ODPBootstrap.ModelOptions.CCInputTable.Paid_CC_Trend = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.Paid_CC_Trend);
				CloneSegment.ODPBootstrap.ModelOptions.CCInputTable.Paid_CC_Weights = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.Paid_CC_Weights);
				// Row headers use the string helper.
				CloneSegment.ODPBootstrap.ModelOptions.CCInputTable.RowHeaderPart = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.RowHeaderPart);
				// Table type values are assigned directly.
				CloneSegment.ODPBootstrap.ModelOptions.CCInputTable.TableType = segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.TableType;
				// This is the extended table type.
				CloneSegment.ODPBootstrap.ModelOptions.CCInputTable.TableTypeEx = segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.TableTypeEx;
				//API Copy SubGroup CCOptions
				CloneSegment.ODPBootstrap.ModelOptions.CCOptions.IncdCC_BfModel = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.IncdCC_BfModel;
				// CC options are copied as value and _Enabled pairs for the incurred side first
				// and then the paid side.
				CloneSegment.ODPBootstrap.ModelOptions.CCOptions.IncdCC_BfModel_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.IncdCC_BfModel_Enabled;
				// The decay rate has no _Enabled partner in this list.
				CloneSegment.ODPBootstrap.ModelOptions.CCOptions.IncdCC_DecayRate = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.IncdCC_DecayRate;
				CloneSegment.ODPBootstrap.ModelOptions.CCOptions.IncdCC_ExposureBase = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.IncdCC_ExposureBase;
				CloneSegment.ODPBootstrap.ModelOptions.CCOptions.IncdCC_ExposureBase_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.IncdCC_ExposureBase_Enabled;
				// This is the trend factor option and its enabled flag.
				CloneSegment.ODPBootstrap.ModelOptions.CCOptions.IncdCC_TrendFactorsOpt = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.IncdCC_TrendFactorsOpt;
				CloneSegment.ODPBootstrap.ModelOptions.CCOptions.IncdCC_TrendFactorsOpt_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.IncdCC_TrendFactorsOpt_Enabled;
				// The paid side repeats the incurred layout.
				CloneSegment.ODPBootstrap.ModelOptions.CCOptions.PaidCC_BfModel = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.PaidCC_BfModel;
				CloneSegment.ODPBootstrap.ModelOptions.CCOptions.PaidCC_BfModel_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.PaidCC_BfModel_Enabled;
				// The paid decay rate also has no _Enabled partner.
				CloneSegment.ODPBootstrap.ModelOptions.CCOptions.PaidCC_DecayRate = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.PaidCC_DecayRate;
				CloneSegment.ODPBootstrap.ModelOptions.CCOptions.PaidCC_ExposureBase = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.PaidCC_ExposureBase;
				CloneSegment.ODPBootstrap.ModelOptions.CCOptions.PaidCC_ExposureBase_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.PaidCC_ExposureBase_Enabled;
				CloneSegment.ODPBootstrap.ModelOptions.CCOptions.PaidCC_TrendFactorsOpt = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.PaidCC_TrendFactorsOpt;
				CloneSegment.ODPBootstrap.ModelOptions.CCOptions.PaidCC_TrendFactorsOpt_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.PaidCC_TrendFactorsOpt_Enabled;
				// Row headers use the string helper.
				CloneSegment.ODPBootstrap.ModelOptions.CCOptions.RowHeaderPart = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.ModelOptions.CCOptions.RowHeaderPart);
				// In this group only TableTypeEx is assigned.
				CloneSegment.ODPBootstrap.ModelOptions.CCOptions.TableTypeEx = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.TableTypeEx;
				//API Copy SubGroup CLOptions
				CloneSegment.ODPBootstrap.ModelOptions.CLOptions.EnablePrcsVar = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.EnablePrcsVar;
				CloneSegment.ODPBootstrap.ModelOptions.CLOptions.EnableShiftDist = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.EnableShiftDist;
				CloneSegment.ODPBootstrap.ModelOptions.CLOptions.EnableExpoAdjI = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.EnableExpoAdjI;
				CloneSegment.ODPBootstrap.ModelOptions.CLOptions.EnableExpoAdjP = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.EnableExpoAdjP;
				// These are the chain-latest switches for incurred and paid.
				CloneSegment.ODPBootstrap.ModelOptions.CLOptions.ChainLatestNI = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.ChainLatestNI;
				CloneSegment.ODPBootstrap.ModelOptions.CLOptions.ChainLatestNP = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.ChainLatestNP;
				// These are the residual-zero switches for incurred and paid.
				CloneSegment.ODPBootstrap.ModelOptions.CLOptions.EnableResZeroI = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.EnableResZeroI;
				CloneSegment.ODPBootstrap.ModelOptions.CLOptions.EnableResZeroP = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.EnableResZeroP;
				// From here on, the CL options carry _Enabled partners again.
				CloneSegment.ODPBootstrap.ModelOptions.CLOptions.IncdCL_EnableLimitIncFuture = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.IncdCL_EnableLimitIncFuture;
				CloneSegment.ODPBootstrap.ModelOptions.CLOptions.IncdCL_EnableLimitIncFuture_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.IncdCL_EnableLimitIncFuture_Enabled;
				CloneSegment.ODPBootstrap.ModelOptions.CLOptions.IncdCL_EnableLimitIncHistorical = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.IncdCL_EnableLimitIncHistorical;
				CloneSegment.ODPBootstrap.ModelOptions.CLOptions.IncdCL_EnableLimitIncHistorical_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.IncdCL_EnableLimitIncHistorical_Enabled;
				// These are the residual options for incurred.
				CloneSegment.ODPBootstrap.ModelOptions.CLOptions.Incd_ResidualOption = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.Incd_ResidualOption;
				CloneSegment.ODPBootstrap.ModelOptions.CLOptions.Incd_ResidualOption_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.Incd_ResidualOption_Enabled;
				// The paid limit-increment options mirror the incurred ones above.
				CloneSegment.ODPBootstrap.ModelOptions.CLOptions.PaidCL_EnableLimitIncFuture = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.PaidCL_EnableLimitIncFuture;
				CloneSegment.ODPBootstrap.ModelOptions.CLOptions.PaidCL_EnableLimitIncFuture_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.PaidCL_EnableLimitIncFuture_Enabled;
				CloneSegment.ODPBootstrap.ModelOptions.CLOptions.PaidCL_EnableLimitIncHistorical = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.PaidCL_EnableLimitIncHistorical;
				CloneSegment.ODPBootstrap.ModelOptions.CLOptions.PaidCL_EnableLimitIncHistorical_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.PaidCL_EnableLimitIncHistorical_Enabled;
				// These are the residual options for paid.
				CloneSegment.ODPBootstrap.ModelOptions.CLOptions.Paid_ResidualOption = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.Paid_ResidualOption;
				CloneSegment.ODPBootstrap.ModelOptions.CLOptions.Paid_ResidualOption_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.Paid_ResidualOption_Enabled;
				// This is the process variance distribution and its enabled flag.
				CloneSegment.ODPBootstrap.ModelOptions.CLOptions.PrVrDist = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.PrVrDist;
				CloneSegment.ODPBootstrap.ModelOptions.CLOptions.PrVrDist_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.PrVrDist_Enabled;
				// Row headers use the string helper.
				CloneSegment.ODPBootstrap.ModelOptions.CLOptions.RowHeaderPart = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.ModelOptions.CLOptions.RowHeaderPart);
				// Table type values are assigned directly.
				CloneSegment.ODPBootstrap.ModelOptions.CLOptions.TableType = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.TableType;
				CloneSegment.ODPBootstrap.ModelOptions.CLOptions.TableTypeEx = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.TableTypeEx;
				//API Copy SubGroup Incd_BFInputTable
				CloneSegment.ODPBootstrap.ModelOptions.Incd_BFInputTable.CV = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.Incd_BFInputTable.CV);
				// Column headers use the string helper.
				CloneSegment.ODPBootstrap.ModelOptions.Incd_BFInputTable.ColumnHeaders = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.ModelOptions.Incd_BFInputTable.ColumnHeaders);
				// The ratio-distribution bounds are plain assignments, not vectors.
				CloneSegment.ODPBootstrap.ModelOptions.Incd_BFInputTable.EnableRatioDist_Lower = segmentFrom.ODPBootstrap.ModelOptions.Incd_BFInputTable.EnableRatioDist_Lower;
				CloneSegment.ODPBootstrap.ModelOptions.Incd_BFInputTable.EnableRatioDist_Upper = segmentFrom.ODPBootstrap.ModelOptions.Incd_BFInputTable.EnableRatioDist_Upper;
				CloneSegment.ODPBootstrap.ModelOptions.Incd_BFInputTable.MackCV = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.Incd_BFInputTable.MackCV);
				// These are the lower and upper percentile vectors.
				CloneSegment.ODPBootstrap.ModelOptions.Incd_BFInputTable.PERCENTILE_LOWER = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.Incd_BFInputTable.PERCENTILE_LOWER);
				CloneSegment.ODPBootstrap.ModelOptions.Incd_BFInputTable.PERCENTILE_UPPER = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.Incd_BFInputTable.PERCENTILE_UPPER);
				CloneSegment.ODPBootstrap.ModelOptions.Incd_BFInputTable.RowHeaderPart = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.ModelOptions.Incd_BFInputTable.RowHeaderPart);
				// These are the a priori loss ratios.
				CloneSegment.ODPBootstrap.ModelOptions.Incd_BFInputTable.aPrioriLossRatios = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.Incd_BFInputTable.aPrioriLossRatios);
				CloneSegment.ODPBootstrap.ModelOptions.Incd_BFInputTable.MackLR = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.Incd_BFInputTable.MackLR);
				// Table type values are assigned directly.
				CloneSegment.ODPBootstrap.ModelOptions.Incd_BFInputTable.TableType = segmentFrom.ODPBootstrap.ModelOptions.Incd_BFInputTable.TableType;
				CloneSegment.ODPBootstrap.ModelOptions.Incd_BFInputTable.TableTypeEx = segmentFrom.ODPBootstrap.ModelOptions.Incd_BFInputTable.TableTypeEx;
				//API Copy SubGroup Paid_BFInputTable
				CloneSegment.ODPBootstrap.ModelOptions.Paid_BFInputTable.CV = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.Paid_BFInputTable.CV);
				// The paid BF input table copies the same members as the incurred one, in a
				// different order.
				CloneSegment.ODPBootstrap.ModelOptions.Paid_BFInputTable.aPrioriLossRatios = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.Paid_BFInputTable.aPrioriLossRatios);
				CloneSegment.ODPBootstrap.ModelOptions.Paid_BFInputTable.ColumnHeaders = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.ModelOptions.Paid_BFInputTable.ColumnHeaders);
				// These are the ratio-distribution bounds, assigned directly.
				CloneSegment.ODPBootstrap.ModelOptions.Paid_BFInputTable.EnableRatioDist_Lower = segmentFrom.ODPBootstrap.ModelOptions.Paid_BFInputTable.EnableRatioDist_Lower;
				CloneSegment.ODPBootstrap.ModelOptions.Paid_BFInputTable.EnableRatioDist_Upper = segmentFrom.ODPBootstrap.ModelOptions.Paid_BFInputTable.EnableRatioDist_Upper;
				CloneSegment.ODPBootstrap.ModelOptions.Paid_BFInputTable.MackCV = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.Paid_BFInputTable.MackCV);
				CloneSegment.ODPBootstrap.ModelOptions.Paid_BFInputTable.MackLR = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.Paid_BFInputTable.MackLR);
				CloneSegment.ODPBootstrap.ModelOptions.Paid_BFInputTable.PERCENTILE_LOWER = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.Paid_BFInputTable.PERCENTILE_LOWER);
				CloneSegment.ODPBootstrap.ModelOptions.Paid_BFInputTable.PERCENTILE_UPPER = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.Paid_BFInputTable.PERCENTILE_UPPER);
				CloneSegment.ODPBootstrap.ModelOptions.Paid_BFInputTable.RowHeaderPart = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.ModelOptions.Paid_BFInputTable.RowHeaderPart);
				// Table type values are assigned directly.
				CloneSegment.ODPBootstrap.ModelOptions.Paid_BFInputTable.TableType = segmentFrom.ODPBootstrap.ModelOptions.Paid_BFInputTable.TableType;
				CloneSegment.ODPBootstrap.ModelOptions.Paid_BFInputTable.TableTypeEx = segmentFrom.ODPBootstrap.ModelOptions.Paid_BFInputTable.TableTypeEx;
				//API Copy SubGroup SummaryDTable
				CloneSegment.ODPBootstrap.SummaryDTable.ColHdrPart = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.SummaryDTable.ColHdrPart);
				CloneSegment.ODPBootstrap.SummaryDTable.RowHdrPart = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.SummaryDTable.RowHdrPart);
				// The main summary data is a matrix and goes through CopyMatrixAPI<double>.
				CloneSegment.ODPBootstrap.SummaryDTable.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.ODPBootstrap.SummaryDTable.DataPart);
				// The selected total is assigned directly, while the selected and total series
				// beside it go through CopyVectorAPI.
				CloneSegment.ODPBootstrap.SummaryDTable.DataPartSelectedTotal = segmentFrom.ODPBootstrap.SummaryDTable.DataPartSelectedTotal;
				CloneSegment.ODPBootstrap.SummaryDTable.DataPartSelected = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.SummaryDTable.DataPartSelected);
				CloneSegment.ODPBootstrap.SummaryDTable.DataPartTotal = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.SummaryDTable.DataPartTotal);
				// The shift-distribution switch on the summary table is copied separately from the
				// CLOptions switch of the same name.
				CloneSegment.ODPBootstrap.SummaryDTable.EnableShiftDist = segmentFrom.ODPBootstrap.SummaryDTable.EnableShiftDist;
				//API Copy SubGroup PaidHeteroAdjGroupsTable
				CloneSegment.ODPBootstrap.PaidHeteroAdjGroupsTable.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.ODPBootstrap.PaidHeteroAdjGroupsTable.DataPart);
				// RowData1 and RowData2 use the int form of CopyVectorAPI, while RowData7, 8 and 9
				// use the double form. The element types must match the target properties.
				CloneSegment.ODPBootstrap.PaidHeteroAdjGroupsTable.RowData1 = SyvaLio.NovusTypeConversions.CopyVectorAPI<int>(segmentFrom.ODPBootstrap.PaidHeteroAdjGroupsTable.RowData1);
				CloneSegment.ODPBootstrap.PaidHeteroAdjGroupsTable.RowData2 = SyvaLio.NovusTypeConversions.CopyVectorAPI<int>(segmentFrom.ODPBootstrap.PaidHeteroAdjGroupsTable.RowData2);
				// These are the double-valued row data.
				CloneSegment.ODPBootstrap.PaidHeteroAdjGroupsTable.RowData8 = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.PaidHeteroAdjGroupsTable.RowData8);
				CloneSegment.ODPBootstrap.PaidHeteroAdjGroupsTable.RowData9 = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.PaidHeteroAdjGroupsTable.RowData9);
				// Row headers in this table are a matrix of strings, so they go through
				// CopyMatrixAPI<string>, not the vector helper.
				CloneSegment.ODPBootstrap.PaidHeteroAdjGroupsTable.RowHeaders = SyvaLio.NovusTypeConversions.CopyMatrixAPI<string>(segmentFrom.ODPBootstrap.PaidHeteroAdjGroupsTable.RowHeaders);
				// This is the last double-valued row.
				CloneSegment.ODPBootstrap.PaidHeteroAdjGroupsTable.RowData7 = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.PaidHeteroAdjGroupsTable.RowData7);
				//API Copy SubGroup IncdHeteroAdjGroupsTable
				CloneSegment.ODPBootstrap.IncdHeteroAdjGroupsTable.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.ODPBootstrap.IncdHeteroAdjGroupsTable.DataPart);
				// The incurred hetero table uses the same layout and element types as the paid
				// one.
				CloneSegment.ODPBootstrap.IncdHeteroAdjGroupsTable.RowData1 = SyvaLio.NovusTypeConversions.CopyVectorAPI<int>(segmentFrom.ODPBootstrap.IncdHeteroAdjGroupsTable.RowData1);
				CloneSegment.ODPBootstrap.IncdHeteroAdjGroupsTable.RowData2 = SyvaLio.NovusTypeConversions.CopyVectorAPI<int>(segmentFrom.ODPBootstrap.IncdHeteroAdjGroupsTable.RowData2);
				CloneSegment.ODPBootstrap.IncdHeteroAdjGroupsTable.RowData8 = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.IncdHeteroAdjGroupsTable.RowData8);
				CloneSegment.ODPBootstrap.IncdHeteroAdjGroupsTable.RowData9 = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.IncdHeteroAdjGroupsTable.RowData9);
				// Row headers here are also a string matrix.
				CloneSegment.ODPBootstrap.IncdHeteroAdjGroupsTable.RowHeaders = SyvaLio.NovusTypeConversions.CopyMatrixAPI<string>(segmentFrom.ODPBootstrap.IncdHeteroAdjGroupsTable.RowHeaders);
				CloneSegment.ODPBootstrap.IncdHeteroAdjGroupsTable.RowData7 = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.IncdHeteroAdjGroupsTable.RowData7);
				//API Copy SubGroup ModelWts
				CloneSegment.ODPBootstrap.ModelWts.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.ODPBootstrap.ModelWts.DataPart);
				// These are the column headers for the weights matrix.
				CloneSegment.ODPBootstrap.ModelWts.ColumnHeaderPart = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.ModelWts.ColumnHeaderPart);
				CloneSegment.ODPBootstrap.ModelWts.RowHdrPart = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.ModelWts.RowHdrPart);
				//API Copy SubGroup Paid_OutlierTable
				CloneSegment.ODPBootstrap.Paid_OutlierTable.ColHdr = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.Paid_OutlierTable.ColHdr);
				// This is the outlier data matrix.
				CloneSegment.ODPBootstrap.Paid_OutlierTable.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.ODPBootstrap.Paid_OutlierTable.DataPart);
				//API Copy SubGroup Paid_TailFactorOptions
				CloneSegment.ODPBootstrap.Paid_TailFactorOptions.EnableExtrapTail = segmentFrom.ODPBootstrap.Paid_TailFactorOptions.EnableExtrapTail;
				// Tail factor options use the value and _Enabled pattern for the extrapolation
				// switch and the year count.
				CloneSegment.ODPBootstrap.Paid_TailFactorOptions.EnableExtrapTail_Enabled = segmentFrom.ODPBootstrap.Paid_TailFactorOptions.EnableExtrapTail_Enabled;
				// The caps and distribution switches have no _Enabled partner.
				CloneSegment.ODPBootstrap.Paid_TailFactorOptions.EnableTFCaps = segmentFrom.ODPBootstrap.Paid_TailFactorOptions.EnableTFCaps;
				CloneSegment.ODPBootstrap.Paid_TailFactorOptions.EnableTFDist = segmentFrom.ODPBootstrap.Paid_TailFactorOptions.EnableTFDist;
				// This is the number of extrapolation years and its enabled flag.
				CloneSegment.ODPBootstrap.Paid_TailFactorOptions.ExtrapNYears = segmentFrom.ODPBootstrap.Paid_TailFactorOptions.ExtrapNYears;
				CloneSegment.ODPBootstrap.Paid_TailFactorOptions.ExtrapNYears_Enabled = segmentFrom.ODPBootstrap.Paid_TailFactorOptions.ExtrapNYears_Enabled;
				// This flag sits in both the paid and the incurred option sets, and each copy is
				// carried over separately.
				CloneSegment.ODPBootstrap.Paid_TailFactorOptions.IncurredToFollowPaid = segmentFrom.ODPBootstrap.Paid_TailFactorOptions.IncurredToFollowPaid;
				// This is the tail factor distribution.
				CloneSegment.ODPBootstrap.Paid_TailFactorOptions.TFDist = segmentFrom.ODPBootstrap.Paid_TailFactorOptions.TFDist;
				//API Copy SubGroup Incd_TailFactorOptions
				CloneSegment.ODPBootstrap.Incd_TailFactorOptions.EnableExtrapTail = segmentFrom.ODPBootstrap.Incd_TailFactorOptions.EnableExtrapTail;
				// The incurred tail options use the same member list as the paid ones.
				CloneSegment.ODPBootstrap.Incd_TailFactorOptions.EnableExtrapTail_Enabled = segmentFrom.ODPBootstrap.Incd_TailFactorOptions.EnableExtrapTail_Enabled;
				CloneSegment.ODPBootstrap.Incd_TailFactorOptions.EnableTFCaps = segmentFrom.ODPBootstrap.Incd_TailFactorOptions.EnableTFCaps;
				CloneSegment.ODPBootstrap.Incd_TailFactorOptions.EnableTFDist = segmentFrom.ODPBootstrap.Incd_TailFactorOptions.EnableTFDist;
				// This is the extrapolation year count and its enabled flag.
				CloneSegment.ODPBootstrap.Incd_TailFactorOptions.ExtrapNYears = segmentFrom.ODPBootstrap.Incd_TailFactorOptions.ExtrapNYears;
				CloneSegment.ODPBootstrap.Incd_TailFactorOptions.ExtrapNYears_Enabled = segmentFrom.ODPBootstrap.Incd_TailFactorOptions.ExtrapNYears_Enabled;
				// This is the incurred set's own copy of IncurredToFollowPaid.
				CloneSegment.ODPBootstrap.Incd_TailFactorOptions.IncurredToFollowPaid = segmentFrom.ODPBootstrap.Incd_TailFactorOptions.IncurredToFollowPaid;
				CloneSegment.ODPBootstrap.Incd_TailFactorOptions.TFDist = segmentFrom.ODPBootstrap.Incd_TailFactorOptions.TFDist;
				//API Copy SubGroup Incd_TailFactorsTable
				CloneSegment.ODPBootstrap.Incd_TailFactorsTable.ColData1 = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData1;
				// ColData members are assigned directly, not through the copy helpers. Some carry
				// an enable flag named either Enabled or Enable, and both spellings appear here as
				// they stand.
				CloneSegment.ODPBootstrap.Incd_TailFactorsTable.ColData1Enabled = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData1Enabled;
				CloneSegment.ODPBootstrap.Incd_TailFactorsTable.ColData2 = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData2;
				CloneSegment.ODPBootstrap.Incd_TailFactorsTable.ColData2Enabled = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData2Enabled;
				// ColData3 and ColData4 have no enable flag.
				CloneSegment.ODPBootstrap.Incd_TailFactorsTable.ColData3 = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData3;
				CloneSegment.ODPBootstrap.Incd_TailFactorsTable.ColData4 = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData4;
				CloneSegment.ODPBootstrap.Incd_TailFactorsTable.ColData5 = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData5;
				// The flag here is spelled Enable, not Enabled.
				CloneSegment.ODPBootstrap.Incd_TailFactorsTable.ColData5Enable = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData5Enable;
				CloneSegment.ODPBootstrap.Incd_TailFactorsTable.ColData6 = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData6;
				CloneSegment.ODPBootstrap.Incd_TailFactorsTable.ColData6Enable = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData6Enable;
				// ColData7 and ColData8 have no enable flag.
				CloneSegment.ODPBootstrap.Incd_TailFactorsTable.ColData7 = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData7;
				CloneSegment.ODPBootstrap.Incd_TailFactorsTable.ColData8 = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData8;
				CloneSegment.ODPBootstrap.Incd_TailFactorsTable.ColData9 = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData9;
				// The ColData9 flag is spelled Enabled.
				CloneSegment.ODPBootstrap.Incd_TailFactorsTable.ColData9Enabled = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData9Enabled;
				// ColumnHeaders and SubObjectIDs go through CopyVectorAPI<string>.
				CloneSegment.ODPBootstrap.Incd_TailFactorsTable.ColumnHeaders = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColumnHeaders);
				// The ratio-distribution bounds are assigned directly.
				CloneSegment.ODPBootstrap.Incd_TailFactorsTable.RatioDist_Lower = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.RatioDist_Lower;
				CloneSegment.ODPBootstrap.Incd_TailFactorsTable.RatioDist_Upper = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.RatioDist_Upper;
				// RowHdrPart is assigned directly here, while the ODP option tables above pass
				// their RowHeaderPart through CopyVectorAPI.
				CloneSegment.ODPBootstrap.Incd_TailFactorsTable.RowHdrPart = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.RowHdrPart;
				// This is the sub-object ID vector, copied with the string helper.
				CloneSegment.ODPBootstrap.Incd_TailFactorsTable.SubObjectIDs = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.Incd_TailFactorsTable.SubObjectIDs);
				// TopLeftCorner is assigned directly.
				CloneSegment.ODPBootstrap.Incd_TailFactorsTable.TopLeftCorner = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.TopLeftCorner;
				//API Copy SubGroup Paid_TailFactorsTable
				CloneSegment.ODPBootstrap.Paid_TailFactorsTable.ColData1 = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData1;
				// The paid tail factors table copies the same members in the same order as the
				// incurred one.
				CloneSegment.ODPBootstrap.Paid_TailFactorsTable.ColData1Enabled = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData1Enabled;
				CloneSegment.ODPBootstrap.Paid_TailFactorsTable.ColData2 = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData2;
				CloneSegment.ODPBootstrap.Paid_TailFactorsTable.ColData2Enabled = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData2Enabled;
				CloneSegment.ODPBootstrap.Paid_TailFactorsTable.ColData3 = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData3;
				CloneSegment.ODPBootstrap.Paid_TailFactorsTable.ColData4 = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData4;
				CloneSegment.ODPBootstrap.Paid_TailFactorsTable.ColData5 = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData5;
				// The flag here is spelled Enable.
				CloneSegment.ODPBootstrap.Paid_TailFactorsTable.ColData5Enable = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData5Enable;
				CloneSegment.ODPBootstrap.Paid_TailFactorsTable.ColData6 = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData6;
				CloneSegment.ODPBootstrap.Paid_TailFactorsTable.ColData6Enable = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData6Enable;
				CloneSegment.ODPBootstrap.Paid_TailFactorsTable.ColData7 = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData7;
				CloneSegment.ODPBootstrap.Paid_TailFactorsTable.ColData8 = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData8;
				CloneSegment.ODPBootstrap.Paid_TailFactorsTable.ColData9 = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData9;
				CloneSegment.ODPBootstrap.Paid_TailFactorsTable.ColData9Enabled = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData9Enabled;
				// Column headers use the string helper.
				CloneSegment.ODPBootstrap.Paid_TailFactorsTable.ColumnHeaders = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColumnHeaders);
				CloneSegment.ODPBootstrap.Paid_TailFactorsTable.RatioDist_Lower = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.RatioDist_Lower;
				CloneSegment.ODPBootstrap.Paid_TailFactorsTable.RatioDist_Upper = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.RatioDist_Upper;
				// RowHdrPart is assigned directly, as in the incurred table.
				CloneSegment.ODPBootstrap.Paid_TailFactorsTable.RowHdrPart = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.RowHdrPart;
				// This is the sub-object ID vector, copied with the string helper.
				CloneSegment.ODPBootstrap.Paid_TailFactorsTable.SubObjectIDs = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.Paid_TailFactorsTable.SubObjectIDs);
				CloneSegment.ODPBootstrap.Paid_TailFactorsTable.TopLeftCorner = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.TopLeftCorner;
				//API Copy SubGroup TailFactorsTable
				CloneSegment.Mack.Diagnostics.TailFactorsTable.ColData1 = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData1;
				// The Mack diagnostics tail table belongs to the Mack branch, not ODPBootstrap,
				// but copies the same member list as the ODP tail tables.
				CloneSegment.Mack.Diagnostics.TailFactorsTable.ColData1Enabled = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData1Enabled;
				CloneSegment.Mack.Diagnostics.TailFactorsTable.ColData2 = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData2;
				CloneSegment.Mack.Diagnostics.TailFactorsTable.ColData2Enabled = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData2Enabled;
				CloneSegment.Mack.Diagnostics.TailFactorsTable.ColData3 = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData3;
				CloneSegment.Mack.Diagnostics.TailFactorsTable.ColData4 = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData4;
				CloneSegment.Mack.Diagnostics.TailFactorsTable.ColData5 = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData5;
				// The flag here is spelled Enable.
				CloneSegment.Mack.Diagnostics.TailFactorsTable.ColData5Enable = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData5Enable;
				CloneSegment.Mack.Diagnostics.TailFactorsTable.ColData6 = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData6;
				CloneSegment.Mack.Diagnostics.TailFactorsTable.ColData6Enable = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData6Enable;
				CloneSegment.Mack.Diagnostics.TailFactorsTable.ColData7 = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData7;
				CloneSegment.Mack.Diagnostics.TailFactorsTable.ColData8 = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData8;
				CloneSegment.Mack.Diagnostics.TailFactorsTable.ColData9 = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData9;
				CloneSegment.Mack.Diagnostics.TailFactorsTable.ColData9Enabled = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData9Enabled;
				// Column headers use the string helper.
				CloneSegment.Mack.Diagnostics.TailFactorsTable.ColumnHeaders = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.Mack.Diagnostics.TailFactorsTable.ColumnHeaders);
				CloneSegment.Mack.Diagnostics.TailFactorsTable.RatioDist_Lower = segmentFrom.Mack.Diagnostics.TailFactorsTable.RatioDist_Lower;
				CloneSegment.Mack.Diagnostics.TailFactorsTable.RatioDist_Upper = segmentFrom.Mack.Diagnostics.TailFactorsTable.RatioDist_Upper;
				// RowHdrPart is assigned directly.
				CloneSegment.Mack.Diagnostics.TailFactorsTable.RowHdrPart = segmentFrom.Mack.Diagnostics.TailFactorsTable.RowHdrPart;
				// This is the sub-object ID vector, copied with the string helper.
				CloneSegment.Mack.Diagnostics.TailFactorsTable.SubObjectIDs = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.Mack.Diagnostics.TailFactorsTable.SubObjectIDs);
				CloneSegment.Mack.Diagnostics.TailFactorsTable.TopLeftCorner = segmentFrom.Mack.Diagnostics.TailFactorsTable.TopLeftCorner;
				//API Copy SubGroup TailFactorOptions
				CloneSegment.Mack.Diagnostics.TailFactorOptions.EnableExtrapTail = segmentFrom.Mack.Diagnostics.TailFactorOptions.EnableExtrapTail;
				// The Mack tail options use the same member list as the ODP tail options.
				CloneSegment.Mack.Diagnostics.TailFactorOptions.EnableExtrapTail_Enabled = segmentFrom.Mack.Diagnostics.TailFactorOptions.EnableExtrapTail_Enabled;
				CloneSegment.Mack.Diagnostics.TailFactorOptions.EnableTFCaps = segmentFrom.Mack.Diagnostics.TailFactorOptions.EnableTFCaps;
				CloneSegment.Mack.Diagnostics.TailFactorOptions.EnableTFDist = segmentFrom.Mack.Diagnostics.TailFactorOptions.EnableTFDist;
				// This is the extrapolation year count and its enabled flag.
				CloneSegment.Mack.Diagnostics.TailFactorOptions.ExtrapNYears = segmentFrom.Mack.Diagnostics.TailFactorOptions.ExtrapNYears;
				CloneSegment.Mack.Diagnostics.TailFactorOptions.ExtrapNYears_Enabled = segmentFrom.Mack.Diagnostics.TailFactorOptions.ExtrapNYears_Enabled;
				// The Mack set carries its own IncurredToFollowPaid flag.
				CloneSegment.Mack.Diagnostics.TailFactorOptions.IncurredToFollowPaid = segmentFrom.Mack.Diagnostics.TailFactorOptions.IncurredToFollowPaid;
				CloneSegment.Mack.Diagnostics.TailFactorOptions.TFDist = segmentFrom.Mack.Diagnostics.TailFactorOptions.TFDist;
				//API Copy - UseDefaultModelSelections
				CloneSegment.UseDefaultModelSelections = segmentFrom.UseDefaultModelSelections;
				//API Copy SubGroup ModelSelections
				CloneSegment.ODPBootstrap.ModelSelections.IncdBFEnable = segmentFrom.ODPBootstrap.ModelSelections.IncdBFEnable;
				// Each bootstrap model has its own enable flag, incurred first and then paid. They
				// are copied alongside UseDefaultModelSelections so the clone matches both the
				// default switch and the individual choices.
				CloneSegment.ODPBootstrap.ModelSelections.IncdCCEnable = segmentFrom.ODPBootstrap.ModelSelections.IncdCCEnable;
				CloneSegment.ODPBootstrap.ModelSelections.IncdCLEnable = segmentFrom.ODPBootstrap.ModelSelections.IncdCLEnable;
				CloneSegment.ODPBootstrap.ModelSelections.PaidBFEnable = segmentFrom.ODPBootstrap.ModelSelections.PaidBFEnable;
				CloneSegment.ODPBootstrap.ModelSelections.PaidCCEnable = segmentFrom.ODPBootstrap.ModelSelections.PaidCCEnable;
				CloneSegment.ODPBootstrap.ModelSelections.PaidCLEnable = segmentFrom.ODPBootstrap.ModelSelections.PaidCLEnable;
				// Method (Mack retropolation & GLM)
				CloneSegment.Mack.PaidUltimate.RunInclude = segmentFrom.Mack.PaidUltimate.RunInclude;
				// The RunInclude flags decide which methods take part in a run on the clone. Each
				// one is copied one to one from the source.
				CloneSegment.Mack.PaidTimeHorizon.RunInclude = segmentFrom.Mack.PaidTimeHorizon.RunInclude;
				// BQ
				CloneSegment.HayneMLE.BQ.Severity.RunInclude = segmentFrom.HayneMLE.BQ.Severity.RunInclude;
				// CC
				CloneSegment.HayneMLE.CC.Severity.RunInclude = segmentFrom.HayneMLE.CC.Severity.RunInclude;
				// CL
				CloneSegment.HayneMLE.CL.Severity.RunInclude = segmentFrom.HayneMLE.CL.Severity.RunInclude;
				// HC
				CloneSegment.HayneMLE.HC.Severity.RunInclude = segmentFrom.HayneMLE.HC.Severity.RunInclude;
				// MR
				// BQ
				CloneSegment.HayneMLE.BQ.Frequency.RunInclude = segmentFrom.HayneMLE.BQ.Frequency.RunInclude;
				// CC
				CloneSegment.HayneMLE.CC.Frequency.RunInclude = segmentFrom.HayneMLE.CC.Frequency.RunInclude;
				// CL
				CloneSegment.HayneMLE.CL.Frequency.RunInclude = segmentFrom.HayneMLE.CL.Frequency.RunInclude;
				// HC
				CloneSegment.HayneMLE.HC.Frequency.RunInclude = segmentFrom.HayneMLE.HC.Frequency.RunInclude;
				// GLM
				CloneSegment.GLM.PaidUltimate.RunInclude = segmentFrom.GLM.PaidUltimate.RunInclude;
				#endregion MembersCopy
				// The new segment is only returned. This method does not add it to the project or
				// to any list, so registering it is up to the caller.
				return CloneSegment;
			}
			else
				return null;
		}

	}
}
