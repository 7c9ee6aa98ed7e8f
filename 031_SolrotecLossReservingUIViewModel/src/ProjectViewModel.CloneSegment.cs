/*
 * Builds a new Segment from an existing one for the automation path. It carries over the loss
 * triangles, the exposure and ultimate vectors, and the option, input-table, tail-factor and
 * selection settings of the ODP bootstrap, Mack, HayneMLE and GLM parts. CloneSegment is the
 * single method here and does its work in one straight run of assignments, grouped by the
 * sub-object they fill. Array-like members pass through the NovusTypeConversions CopyMatrixAPI or
 * CopyVectorAPI helpers, while scalars, flags and several table columns are assigned as they
 * stand. The method writes only to the new segment and assigns nothing to segmentFrom.
 */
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
		/// Returns a Segment named NewSegmentName with NewSegmentDescription, filled from
		/// segmentFrom. It returns null when segmentFrom is null or ObjectManager.isFromAutomation
		/// is false, so callers must test the result for null; neither case raises an exception.
		/// The Data triangles (incurred, paid, reported, link ratios, closed claims) carry over
		/// only their DataPart, each through CopyMatrixAPI&lt;double&gt;. The new segment is not
		/// placed in any collection here, so the return value is the only way to reach it.
		/// </summary>
		public Segment CloneSegment(Segment segmentFrom, string NewSegmentName, string NewSegmentDescription)
		{
			// Both conditions must hold. Because the checks are joined with &&, the flag is not
			// read when segmentFrom is null, and nothing is dereferenced. A call with a valid
			// segment while isFromAutomation is false also gives null, not a partly filled clone.
			if (segmentFrom != null && ObjectManager.isFromAutomation)
			{
				#region MembersCopy
				// The third constructor argument is passed as null.
				Segment clonedSegment = new Segment(NewSegmentName, NewSegmentDescription, null);
				// Points the new segment's Data back at the clone itself, not at segmentFrom, so
				// code that goes from the data to its owning segment reaches the clone. Every
				// assignment below writes into sub-objects reached from clonedSegment, such as
				// Data.IncurredData or ODPBootstrap.ModelOptions. Those sub-objects must already
				// exist once the constructor returns; if any is null, the first assignment into it
				// throws a NullReferenceException and no segment is returned.
				clonedSegment.Data.MyLOB = clonedSegment;
				//API Copy - CumIncdLoss
				clonedSegment.Data.IncurredData.CumIncdLoss.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.Data.IncurredData.CumIncdLoss.DataPart);
				
				//API Copy - IncremIncdLoss
				clonedSegment.Data.IncurredData.IncremIncdLoss.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.Data.IncurredData.IncremIncdLoss.DataPart);
				//API Copy SubGroup UltimateClaimsAndLosses
				clonedSegment.Data.UltimateClaimsAndLosses.Col1Data = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.Data.UltimateClaimsAndLosses.Col1Data);
				// The total is taken from the source as it stands and is not recomputed from
				// Col1Data. The clone therefore holds exactly the source's total. Any change to
				// how Col1Data is filled has to keep this total in step by hand.
				clonedSegment.Data.UltimateClaimsAndLosses.Col1Total = segmentFrom.Data.UltimateClaimsAndLosses.Col1Total;
				// Column 2 follows the same pattern as column 1: the data vector goes through
				// CopyVectorAPI<double>, and the matching total on the next line is assigned
				// directly. No header vectors are copied for UltimateClaimsAndLosses.
				clonedSegment.Data.UltimateClaimsAndLosses.Col2Data = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.Data.UltimateClaimsAndLosses.Col2Data);
				// Col2Total pairs with Col2Data above, so the two stay as they were in
				// segmentFrom.
				clonedSegment.Data.UltimateClaimsAndLosses.Col2Total = segmentFrom.Data.UltimateClaimsAndLosses.Col2Total;
				//API Copy - IncReportedClaims
				clonedSegment.Data.IncReportedClaims.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.Data.IncReportedClaims.DataPart);
				//API Copy - CumPaidLoss
				clonedSegment.Data.PaidData.CumPaidLoss.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.Data.PaidData.CumPaidLoss.DataPart);
				//API Copy - IncremPaidLoss
				clonedSegment.Data.PaidData.IncremPaidLoss.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.Data.PaidData.IncremPaidLoss.DataPart);
				//API Copy - ReportedClaims
				clonedSegment.Data.ReportedClaims.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.Data.ReportedClaims.DataPart);
				//API Copy - ReportedLinkRatios
				clonedSegment.Data.ReportedLinkRatios.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.Data.ReportedLinkRatios.DataPart);
				//API Copy - ClosedClaims
				clonedSegment.Data.ClosedClaims.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.Data.ClosedClaims.DataPart);
				//API Copy SubGroup Exposures
				clonedSegment.Data.Exposures.Col1Data = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.Data.Exposures.Col1Data);
				// Each Exposures column copies its data through CopyVectorAPI<double> and assigns
				// its total directly, just like UltimateClaimsAndLosses.
				clonedSegment.Data.Exposures.Col1Total = segmentFrom.Data.Exposures.Col1Total;
				clonedSegment.Data.Exposures.Col2Data = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.Data.Exposures.Col2Data);
				clonedSegment.Data.Exposures.Col2Total = segmentFrom.Data.Exposures.Col2Total;
				// This third column is what sets Exposures apart from UltimateClaimsAndLosses,
				// which has two. Its data and total are handled the same way as the first two
				// columns.
				clonedSegment.Data.Exposures.Col3Data = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.Data.Exposures.Col3Data);
				clonedSegment.Data.Exposures.Col3Total = segmentFrom.Data.Exposures.Col3Total;
				// The same generic helper used for the double columns copies the headers, with
				// string as its type argument.
				clonedSegment.Data.Exposures.ColumnHeaders = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.Data.Exposures.ColumnHeaders);
				// Of the Data subgroups handled here, Exposures is the only one whose row and
				// column headers are carried over.
				clonedSegment.Data.Exposures.RowHeaders = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.Data.Exposures.RowHeaders);
				//API Copy SubGroup BFOptions
				clonedSegment.ODPBootstrap.ModelOptions.BFOptions.PaidBF_BfModel = segmentFrom.ODPBootstrap.ModelOptions.BFOptions.PaidBF_BfModel;
				// Every BF option comes paired with an _Enabled companion, and both halves of each
				// pair are copied, so the clone keeps the source's value together with its enabled
				// state. If only one half were copied, the other would keep whatever the freshly
				// built segment held.
				clonedSegment.ODPBootstrap.ModelOptions.BFOptions.PaidBF_BfModel_Enabled = segmentFrom.ODPBootstrap.ModelOptions.BFOptions.PaidBF_BfModel_Enabled;
				clonedSegment.ODPBootstrap.ModelOptions.BFOptions.PaidBF_EnableRatioDist = segmentFrom.ODPBootstrap.ModelOptions.BFOptions.PaidBF_EnableRatioDist;
				clonedSegment.ODPBootstrap.ModelOptions.BFOptions.PaidBF_EnableRatioDist_Enabled = segmentFrom.ODPBootstrap.ModelOptions.BFOptions.PaidBF_EnableRatioDist_Enabled;
				clonedSegment.ODPBootstrap.ModelOptions.BFOptions.PaidBF_ExposureBase = segmentFrom.ODPBootstrap.ModelOptions.BFOptions.PaidBF_ExposureBase;
				clonedSegment.ODPBootstrap.ModelOptions.BFOptions.PaidBF_ExposureBase_Enabled = segmentFrom.ODPBootstrap.ModelOptions.BFOptions.PaidBF_ExposureBase_Enabled;
				clonedSegment.ODPBootstrap.ModelOptions.BFOptions.PaidBF_RatioDist = segmentFrom.ODPBootstrap.ModelOptions.BFOptions.PaidBF_RatioDist;
				clonedSegment.ODPBootstrap.ModelOptions.BFOptions.PaidBF_RatioDist_Enabled = segmentFrom.ODPBootstrap.ModelOptions.BFOptions.PaidBF_RatioDist_Enabled;
				// In BFOptions, RowHeaderPart is the only member that goes through CopyVectorAPI;
				// all the others are plain assignments.
				clonedSegment.ODPBootstrap.ModelOptions.BFOptions.RowHeaderPart = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.ModelOptions.BFOptions.RowHeaderPart);
				// BFOptions copies both TableType and TableTypeEx. CCOptions further down copies
				// only TableTypeEx.
				clonedSegment.ODPBootstrap.ModelOptions.BFOptions.TableType = segmentFrom.ODPBootstrap.ModelOptions.BFOptions.TableType;
				clonedSegment.ODPBootstrap.ModelOptions.BFOptions.TableTypeEx = segmentFrom.ODPBootstrap.ModelOptions.BFOptions.TableTypeEx;
				//API Copy SubGroup CCInputTable
				clonedSegment.ODPBootstrap.ModelOptions.CCInputTable.CC_PremiumIndx = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.CC_PremiumIndx);
				// Apart from its two table-type fields, CCInputTable holds only vectors. There are
				// ten double vectors: CC_PremiumIndx, the unprefixed CC_TRENDINDX, CC_Trend and
				// CC_Weights, and three each with the Incd_ and Paid_ prefixes. Each goes through
				// CopyVectorAPI<double>.
				clonedSegment.ODPBootstrap.ModelOptions.CCInputTable.CC_TRENDINDX = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.CC_TRENDINDX);
				clonedSegment.ODPBootstrap.ModelOptions.CCInputTable.CC_Trend = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.CC_Trend);
				clonedSegment.ODPBootstrap.ModelOptions.CCInputTable.CC_Weights = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.CC_Weights);
				// ColumnHeaders here, and RowHeaderPart further down, are the group's two string
				// vectors and use CopyVectorAPI<string>.
				clonedSegment.ODPBootstrap.ModelOptions.CCInputTable.ColumnHeaders = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.ColumnHeaders);
				// The incurred vectors follow the unprefixed ones in the same order: TRENDINDX,
				// Trend, Weights.
				clonedSegment.ODPBootstrap.ModelOptions.CCInputTable.Incd_CC_TRENDINDX = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.Incd_CC_TRENDINDX);
				clonedSegment.ODPBootstrap.ModelOptions.CCInputTable.Incd_CC_Trend = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.Incd_CC_Trend);
				clonedSegment.ODPBootstrap.ModelOptions.CCInputTable.Incd_CC_Weights = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.Incd_CC_Weights);
				// The paid vectors repeat that order. Each prefix has its own copy, so editing one
				// set in the clone leaves the other set as it was assigned.
				clonedSegment.ODPBootstrap.ModelOptions.CCInputTable.Paid_CC_TRENDINDX = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.Paid_CC_TRENDINDX);
				clonedSegment.ODPBootstrap.ModelOptions.CCInputTable.Paid_CC_Trend = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.Paid_CC_Trend);
				clonedSegment.ODPBootstrap.ModelOptions.CCInputTable.Paid_CC_Weights = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.Paid_CC_Weights);
				clonedSegment.ODPBootstrap.ModelOptions.CCInputTable.RowHeaderPart = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.RowHeaderPart);
				// The table types are assigned directly, after all of the group's vectors.
				clonedSegment.ODPBootstrap.ModelOptions.CCInputTable.TableType = segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.TableType;
				clonedSegment.ODPBootstrap.ModelOptions.CCInputTable.TableTypeEx = segmentFrom.ODPBootstrap.ModelOptions.CCInputTable.TableTypeEx;
				//API Copy SubGroup CCOptions
				clonedSegment.ODPBootstrap.ModelOptions.CCOptions.IncdCC_BfModel = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.IncdCC_BfModel;
				// CCOptions splits into an incurred half and a paid half. Each option is followed
				// by its _Enabled flag, except the decay rates, which have no enabled companion
				// among these assignments.
				clonedSegment.ODPBootstrap.ModelOptions.CCOptions.IncdCC_BfModel_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.IncdCC_BfModel_Enabled;
				// The decay rate is a plain assignment with no paired flag.
				clonedSegment.ODPBootstrap.ModelOptions.CCOptions.IncdCC_DecayRate = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.IncdCC_DecayRate;
				clonedSegment.ODPBootstrap.ModelOptions.CCOptions.IncdCC_ExposureBase = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.IncdCC_ExposureBase;
				clonedSegment.ODPBootstrap.ModelOptions.CCOptions.IncdCC_ExposureBase_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.IncdCC_ExposureBase_Enabled;
				clonedSegment.ODPBootstrap.ModelOptions.CCOptions.IncdCC_TrendFactorsOpt = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.IncdCC_TrendFactorsOpt;
				clonedSegment.ODPBootstrap.ModelOptions.CCOptions.IncdCC_TrendFactorsOpt_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.IncdCC_TrendFactorsOpt_Enabled;
				// The paid half repeats the incurred block in the same order: BfModel, DecayRate,
				// ExposureBase and TrendFactorsOpt, each with its flag where one exists.
				clonedSegment.ODPBootstrap.ModelOptions.CCOptions.PaidCC_BfModel = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.PaidCC_BfModel;
				clonedSegment.ODPBootstrap.ModelOptions.CCOptions.PaidCC_BfModel_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.PaidCC_BfModel_Enabled;
				clonedSegment.ODPBootstrap.ModelOptions.CCOptions.PaidCC_DecayRate = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.PaidCC_DecayRate;
				clonedSegment.ODPBootstrap.ModelOptions.CCOptions.PaidCC_ExposureBase = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.PaidCC_ExposureBase;
				clonedSegment.ODPBootstrap.ModelOptions.CCOptions.PaidCC_ExposureBase_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.PaidCC_ExposureBase_Enabled;
				clonedSegment.ODPBootstrap.ModelOptions.CCOptions.PaidCC_TrendFactorsOpt = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.PaidCC_TrendFactorsOpt;
				clonedSegment.ODPBootstrap.ModelOptions.CCOptions.PaidCC_TrendFactorsOpt_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.PaidCC_TrendFactorsOpt_Enabled;
				// RowHeaderPart is the only vector in CCOptions and the only member of the group
				// that goes through CopyVectorAPI.
				clonedSegment.ODPBootstrap.ModelOptions.CCOptions.RowHeaderPart = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.ModelOptions.CCOptions.RowHeaderPart);
				// For CCOptions only TableTypeEx is assigned; no TableType assignment is made for
				// this group.
				clonedSegment.ODPBootstrap.ModelOptions.CCOptions.TableTypeEx = segmentFrom.ODPBootstrap.ModelOptions.CCOptions.TableTypeEx;
				//API Copy SubGroup CLOptions
				clonedSegment.ODPBootstrap.ModelOptions.CLOptions.EnablePrcsVar = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.EnablePrcsVar;
				// CLOptions opens with eight plain switches, from EnablePrcsVar through
				// EnableResZeroP, that have no _Enabled pair. The incurred and paid limit and
				// residual settings that follow, and PrVrDist, each come with one.
				clonedSegment.ODPBootstrap.ModelOptions.CLOptions.EnableShiftDist = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.EnableShiftDist;
				clonedSegment.ODPBootstrap.ModelOptions.CLOptions.EnableExpoAdjI = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.EnableExpoAdjI;
				clonedSegment.ODPBootstrap.ModelOptions.CLOptions.EnableExpoAdjP = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.EnableExpoAdjP;
				clonedSegment.ODPBootstrap.ModelOptions.CLOptions.ChainLatestNI = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.ChainLatestNI;
				clonedSegment.ODPBootstrap.ModelOptions.CLOptions.ChainLatestNP = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.ChainLatestNP;
				clonedSegment.ODPBootstrap.ModelOptions.CLOptions.EnableResZeroI = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.EnableResZeroI;
				clonedSegment.ODPBootstrap.ModelOptions.CLOptions.EnableResZeroP = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.EnableResZeroP;
				// From here on, each option is copied together with its _Enabled flag. The IncdCL_
				// and Incd_ members come first, then the paid ones in the same order.
				clonedSegment.ODPBootstrap.ModelOptions.CLOptions.IncdCL_EnableLimitIncFuture = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.IncdCL_EnableLimitIncFuture;
				clonedSegment.ODPBootstrap.ModelOptions.CLOptions.IncdCL_EnableLimitIncFuture_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.IncdCL_EnableLimitIncFuture_Enabled;
				clonedSegment.ODPBootstrap.ModelOptions.CLOptions.IncdCL_EnableLimitIncHistorical = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.IncdCL_EnableLimitIncHistorical;
				clonedSegment.ODPBootstrap.ModelOptions.CLOptions.IncdCL_EnableLimitIncHistorical_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.IncdCL_EnableLimitIncHistorical_Enabled;
				// The incurred residual option and its flag are copied separately from
				// Paid_ResidualOption further down, so the two sides can keep different values.
				clonedSegment.ODPBootstrap.ModelOptions.CLOptions.Incd_ResidualOption = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.Incd_ResidualOption;
				clonedSegment.ODPBootstrap.ModelOptions.CLOptions.Incd_ResidualOption_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.Incd_ResidualOption_Enabled;
				// The paid limit settings mirror the incurred ones: future, then historical, each
				// with its flag.
				clonedSegment.ODPBootstrap.ModelOptions.CLOptions.PaidCL_EnableLimitIncFuture = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.PaidCL_EnableLimitIncFuture;
				clonedSegment.ODPBootstrap.ModelOptions.CLOptions.PaidCL_EnableLimitIncFuture_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.PaidCL_EnableLimitIncFuture_Enabled;
				clonedSegment.ODPBootstrap.ModelOptions.CLOptions.PaidCL_EnableLimitIncHistorical = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.PaidCL_EnableLimitIncHistorical;
				clonedSegment.ODPBootstrap.ModelOptions.CLOptions.PaidCL_EnableLimitIncHistorical_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.PaidCL_EnableLimitIncHistorical_Enabled;
				clonedSegment.ODPBootstrap.ModelOptions.CLOptions.Paid_ResidualOption = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.Paid_ResidualOption;
				clonedSegment.ODPBootstrap.ModelOptions.CLOptions.Paid_ResidualOption_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.Paid_ResidualOption_Enabled;
				// There is a single PrVrDist pair for the whole group rather than separate
				// incurred and paid ones.
				clonedSegment.ODPBootstrap.ModelOptions.CLOptions.PrVrDist = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.PrVrDist;
				clonedSegment.ODPBootstrap.ModelOptions.CLOptions.PrVrDist_Enabled = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.PrVrDist_Enabled;
				// As in the other option groups, the row headers go through CopyVectorAPI<string>,
				// while the table types below are assigned directly.
				clonedSegment.ODPBootstrap.ModelOptions.CLOptions.RowHeaderPart = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.ModelOptions.CLOptions.RowHeaderPart);
				clonedSegment.ODPBootstrap.ModelOptions.CLOptions.TableType = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.TableType;
				clonedSegment.ODPBootstrap.ModelOptions.CLOptions.TableTypeEx = segmentFrom.ODPBootstrap.ModelOptions.CLOptions.TableTypeEx;
				//API Copy SubGroup Incd_BFInputTable
				clonedSegment.ODPBootstrap.ModelOptions.Incd_BFInputTable.CV = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.Incd_BFInputTable.CV);
				// Incd_BFInputTable mixes double vectors with scalars. CV, MackCV,
				// PERCENTILE_LOWER, PERCENTILE_UPPER, aPrioriLossRatios and MackLR go through
				// CopyVectorAPI<double>. The two EnableRatioDist switches and the table types are
				// assigned directly.
				clonedSegment.ODPBootstrap.ModelOptions.Incd_BFInputTable.ColumnHeaders = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.ModelOptions.Incd_BFInputTable.ColumnHeaders);
				// The lower and upper switches are single values assigned as they stand, while the
				// percentile vectors they sit beside are passed through the vector helper.
				clonedSegment.ODPBootstrap.ModelOptions.Incd_BFInputTable.EnableRatioDist_Lower = segmentFrom.ODPBootstrap.ModelOptions.Incd_BFInputTable.EnableRatioDist_Lower;
				clonedSegment.ODPBootstrap.ModelOptions.Incd_BFInputTable.EnableRatioDist_Upper = segmentFrom.ODPBootstrap.ModelOptions.Incd_BFInputTable.EnableRatioDist_Upper;
				clonedSegment.ODPBootstrap.ModelOptions.Incd_BFInputTable.MackCV = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.Incd_BFInputTable.MackCV);
				clonedSegment.ODPBootstrap.ModelOptions.Incd_BFInputTable.PERCENTILE_LOWER = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.Incd_BFInputTable.PERCENTILE_LOWER);
				clonedSegment.ODPBootstrap.ModelOptions.Incd_BFInputTable.PERCENTILE_UPPER = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.Incd_BFInputTable.PERCENTILE_UPPER);
				clonedSegment.ODPBootstrap.ModelOptions.Incd_BFInputTable.RowHeaderPart = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.ModelOptions.Incd_BFInputTable.RowHeaderPart);
				// aPrioriLossRatios and MackLR come after the headers here; Paid_BFInputTable
				// lists them in a different position.
				clonedSegment.ODPBootstrap.ModelOptions.Incd_BFInputTable.aPrioriLossRatios = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.Incd_BFInputTable.aPrioriLossRatios);
				clonedSegment.ODPBootstrap.ModelOptions.Incd_BFInputTable.MackLR = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.Incd_BFInputTable.MackLR);
				clonedSegment.ODPBootstrap.ModelOptions.Incd_BFInputTable.TableType = segmentFrom.ODPBootstrap.ModelOptions.Incd_BFInputTable.TableType;
				clonedSegment.ODPBootstrap.ModelOptions.Incd_BFInputTable.TableTypeEx = segmentFrom.ODPBootstrap.ModelOptions.Incd_BFInputTable.TableTypeEx;
				//API Copy SubGroup Paid_BFInputTable
				clonedSegment.ODPBootstrap.ModelOptions.Paid_BFInputTable.CV = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.Paid_BFInputTable.CV);
				// Paid_BFInputTable receives the same twelve members as the incurred table above,
				// listed in a different order, and each is handled the same way: vectors through
				// CopyVectorAPI, switches and table types directly.
				clonedSegment.ODPBootstrap.ModelOptions.Paid_BFInputTable.aPrioriLossRatios = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.Paid_BFInputTable.aPrioriLossRatios);
				clonedSegment.ODPBootstrap.ModelOptions.Paid_BFInputTable.ColumnHeaders = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.ModelOptions.Paid_BFInputTable.ColumnHeaders);
				clonedSegment.ODPBootstrap.ModelOptions.Paid_BFInputTable.EnableRatioDist_Lower = segmentFrom.ODPBootstrap.ModelOptions.Paid_BFInputTable.EnableRatioDist_Lower;
				clonedSegment.ODPBootstrap.ModelOptions.Paid_BFInputTable.EnableRatioDist_Upper = segmentFrom.ODPBootstrap.ModelOptions.Paid_BFInputTable.EnableRatioDist_Upper;
				clonedSegment.ODPBootstrap.ModelOptions.Paid_BFInputTable.MackCV = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.Paid_BFInputTable.MackCV);
				clonedSegment.ODPBootstrap.ModelOptions.Paid_BFInputTable.MackLR = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.Paid_BFInputTable.MackLR);
				clonedSegment.ODPBootstrap.ModelOptions.Paid_BFInputTable.PERCENTILE_LOWER = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.Paid_BFInputTable.PERCENTILE_LOWER);
				clonedSegment.ODPBootstrap.ModelOptions.Paid_BFInputTable.PERCENTILE_UPPER = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.ModelOptions.Paid_BFInputTable.PERCENTILE_UPPER);
				clonedSegment.ODPBootstrap.ModelOptions.Paid_BFInputTable.RowHeaderPart = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.ModelOptions.Paid_BFInputTable.RowHeaderPart);
				clonedSegment.ODPBootstrap.ModelOptions.Paid_BFInputTable.TableType = segmentFrom.ODPBootstrap.ModelOptions.Paid_BFInputTable.TableType;
				clonedSegment.ODPBootstrap.ModelOptions.Paid_BFInputTable.TableTypeEx = segmentFrom.ODPBootstrap.ModelOptions.Paid_BFInputTable.TableTypeEx;
				//API Copy SubGroup SummaryDTable
				clonedSegment.ODPBootstrap.SummaryDTable.ColHdrPart = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.SummaryDTable.ColHdrPart);
				// SummaryDTable combines string header vectors, a double matrix copied through
				// CopyMatrixAPI<double>, and per-row selection data.
				clonedSegment.ODPBootstrap.SummaryDTable.RowHdrPart = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.SummaryDTable.RowHdrPart);
				clonedSegment.ODPBootstrap.SummaryDTable.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.ODPBootstrap.SummaryDTable.DataPart);
				// DataPartSelectedTotal is a single value assigned directly. Next to it,
				// DataPartSelected and DataPartTotal are vectors and go through
				// CopyVectorAPI<double>.
				clonedSegment.ODPBootstrap.SummaryDTable.DataPartSelectedTotal = segmentFrom.ODPBootstrap.SummaryDTable.DataPartSelectedTotal;
				clonedSegment.ODPBootstrap.SummaryDTable.DataPartSelected = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.SummaryDTable.DataPartSelected);
				clonedSegment.ODPBootstrap.SummaryDTable.DataPartTotal = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.SummaryDTable.DataPartTotal);
				// SummaryDTable and CLOptions each carry their own EnableShiftDist, and each is
				// copied from the matching group in the source.
				clonedSegment.ODPBootstrap.SummaryDTable.EnableShiftDist = segmentFrom.ODPBootstrap.SummaryDTable.EnableShiftDist;
				//API Copy SubGroup PaidHeteroAdjGroupsTable
				clonedSegment.ODPBootstrap.PaidHeteroAdjGroupsTable.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.ODPBootstrap.PaidHeteroAdjGroupsTable.DataPart);
				// RowData1 and RowData2 are int vectors and so go through CopyVectorAPI<int>.
				// RowData7, RowData8 and RowData9 are doubles. RowHeaders in this table is a
				// string matrix and goes through CopyMatrixAPI<string> rather than the vector
				// helper used for headers elsewhere.
				clonedSegment.ODPBootstrap.PaidHeteroAdjGroupsTable.RowData1 = SyvaLio.NovusTypeConversions.CopyVectorAPI<int>(segmentFrom.ODPBootstrap.PaidHeteroAdjGroupsTable.RowData1);
				clonedSegment.ODPBootstrap.PaidHeteroAdjGroupsTable.RowData2 = SyvaLio.NovusTypeConversions.CopyVectorAPI<int>(segmentFrom.ODPBootstrap.PaidHeteroAdjGroupsTable.RowData2);
				clonedSegment.ODPBootstrap.PaidHeteroAdjGroupsTable.RowData8 = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.PaidHeteroAdjGroupsTable.RowData8);
				clonedSegment.ODPBootstrap.PaidHeteroAdjGroupsTable.RowData9 = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.PaidHeteroAdjGroupsTable.RowData9);
				// Because RowHeaders is a matrix here, changing its type would also mean switching
				// it to the matching helper.
				clonedSegment.ODPBootstrap.PaidHeteroAdjGroupsTable.RowHeaders = SyvaLio.NovusTypeConversions.CopyMatrixAPI<string>(segmentFrom.ODPBootstrap.PaidHeteroAdjGroupsTable.RowHeaders);
				clonedSegment.ODPBootstrap.PaidHeteroAdjGroupsTable.RowData7 = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.PaidHeteroAdjGroupsTable.RowData7);
				//API Copy SubGroup IncdHeteroAdjGroupsTable
				clonedSegment.ODPBootstrap.IncdHeteroAdjGroupsTable.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.ODPBootstrap.IncdHeteroAdjGroupsTable.DataPart);
				// The incurred heterogeneity table is copied with the same members, helpers and
				// order as the paid one above.
				clonedSegment.ODPBootstrap.IncdHeteroAdjGroupsTable.RowData1 = SyvaLio.NovusTypeConversions.CopyVectorAPI<int>(segmentFrom.ODPBootstrap.IncdHeteroAdjGroupsTable.RowData1);
				clonedSegment.ODPBootstrap.IncdHeteroAdjGroupsTable.RowData2 = SyvaLio.NovusTypeConversions.CopyVectorAPI<int>(segmentFrom.ODPBootstrap.IncdHeteroAdjGroupsTable.RowData2);
				clonedSegment.ODPBootstrap.IncdHeteroAdjGroupsTable.RowData8 = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.IncdHeteroAdjGroupsTable.RowData8);
				clonedSegment.ODPBootstrap.IncdHeteroAdjGroupsTable.RowData9 = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.IncdHeteroAdjGroupsTable.RowData9);
				clonedSegment.ODPBootstrap.IncdHeteroAdjGroupsTable.RowHeaders = SyvaLio.NovusTypeConversions.CopyMatrixAPI<string>(segmentFrom.ODPBootstrap.IncdHeteroAdjGroupsTable.RowHeaders);
				clonedSegment.ODPBootstrap.IncdHeteroAdjGroupsTable.RowData7 = SyvaLio.NovusTypeConversions.CopyVectorAPI<double>(segmentFrom.ODPBootstrap.IncdHeteroAdjGroupsTable.RowData7);
				//API Copy SubGroup ModelWts
				clonedSegment.ODPBootstrap.ModelWts.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.ODPBootstrap.ModelWts.DataPart);
				// ModelWts copies its weight matrix through CopyMatrixAPI<double> and its column
				// and row headers through CopyVectorAPI<string>.
				clonedSegment.ODPBootstrap.ModelWts.ColumnHeaderPart = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.ModelWts.ColumnHeaderPart);
				clonedSegment.ODPBootstrap.ModelWts.RowHdrPart = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.ModelWts.RowHdrPart);
				//API Copy SubGroup Paid_OutlierTable
				clonedSegment.ODPBootstrap.Paid_OutlierTable.ColHdr = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.Paid_OutlierTable.ColHdr);
				// The outlier data is a double matrix and goes through CopyMatrixAPI<double>, next
				// to its header vector.
				clonedSegment.ODPBootstrap.Paid_OutlierTable.DataPart = SyvaLio.NovusTypeConversions.CopyMatrixAPI<double>(segmentFrom.ODPBootstrap.Paid_OutlierTable.DataPart);
				//API Copy SubGroup Paid_TailFactorOptions
				clonedSegment.ODPBootstrap.Paid_TailFactorOptions.EnableExtrapTail = segmentFrom.ODPBootstrap.Paid_TailFactorOptions.EnableExtrapTail;
				// Each tail factor option group has eight members. EnableExtrapTail and
				// ExtrapNYears each have an _Enabled flag; EnableTFCaps, EnableTFDist,
				// IncurredToFollowPaid and TFDist stand alone. All eight are plain assignments,
				// and the incurred and Mack option groups below copy the same eight in the same
				// order.
				clonedSegment.ODPBootstrap.Paid_TailFactorOptions.EnableExtrapTail_Enabled = segmentFrom.ODPBootstrap.Paid_TailFactorOptions.EnableExtrapTail_Enabled;
				clonedSegment.ODPBootstrap.Paid_TailFactorOptions.EnableTFCaps = segmentFrom.ODPBootstrap.Paid_TailFactorOptions.EnableTFCaps;
				clonedSegment.ODPBootstrap.Paid_TailFactorOptions.EnableTFDist = segmentFrom.ODPBootstrap.Paid_TailFactorOptions.EnableTFDist;
				clonedSegment.ODPBootstrap.Paid_TailFactorOptions.ExtrapNYears = segmentFrom.ODPBootstrap.Paid_TailFactorOptions.ExtrapNYears;
				clonedSegment.ODPBootstrap.Paid_TailFactorOptions.ExtrapNYears_Enabled = segmentFrom.ODPBootstrap.Paid_TailFactorOptions.ExtrapNYears_Enabled;
				// IncurredToFollowPaid is stored in each option group and copied from that group's
				// own counterpart in the source.
				clonedSegment.ODPBootstrap.Paid_TailFactorOptions.IncurredToFollowPaid = segmentFrom.ODPBootstrap.Paid_TailFactorOptions.IncurredToFollowPaid;
				clonedSegment.ODPBootstrap.Paid_TailFactorOptions.TFDist = segmentFrom.ODPBootstrap.Paid_TailFactorOptions.TFDist;
				//API Copy SubGroup Incd_TailFactorOptions
				clonedSegment.ODPBootstrap.Incd_TailFactorOptions.EnableExtrapTail = segmentFrom.ODPBootstrap.Incd_TailFactorOptions.EnableExtrapTail;
				// This is the incurred counterpart of the paid options above and is handled member
				// for member the same way.
				clonedSegment.ODPBootstrap.Incd_TailFactorOptions.EnableExtrapTail_Enabled = segmentFrom.ODPBootstrap.Incd_TailFactorOptions.EnableExtrapTail_Enabled;
				clonedSegment.ODPBootstrap.Incd_TailFactorOptions.EnableTFCaps = segmentFrom.ODPBootstrap.Incd_TailFactorOptions.EnableTFCaps;
				clonedSegment.ODPBootstrap.Incd_TailFactorOptions.EnableTFDist = segmentFrom.ODPBootstrap.Incd_TailFactorOptions.EnableTFDist;
				clonedSegment.ODPBootstrap.Incd_TailFactorOptions.ExtrapNYears = segmentFrom.ODPBootstrap.Incd_TailFactorOptions.ExtrapNYears;
				clonedSegment.ODPBootstrap.Incd_TailFactorOptions.ExtrapNYears_Enabled = segmentFrom.ODPBootstrap.Incd_TailFactorOptions.ExtrapNYears_Enabled;
				clonedSegment.ODPBootstrap.Incd_TailFactorOptions.IncurredToFollowPaid = segmentFrom.ODPBootstrap.Incd_TailFactorOptions.IncurredToFollowPaid;
				clonedSegment.ODPBootstrap.Incd_TailFactorOptions.TFDist = segmentFrom.ODPBootstrap.Incd_TailFactorOptions.TFDist;
				//API Copy SubGroup Incd_TailFactorsTable
				clonedSegment.ODPBootstrap.Incd_TailFactorsTable.ColData1 = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData1;
				// In the tail factor tables, every member except ColumnHeaders and SubObjectIDs is
				// assigned as it stands; those two go through CopyVectorAPI<string>. ColData1,
				// ColData2 and ColData9 pair with an ...Enabled flag, ColData5 and ColData6 with
				// an ...Enable flag, and ColData3, ColData4, ColData7 and ColData8 have no flag.
				clonedSegment.ODPBootstrap.Incd_TailFactorsTable.ColData1Enabled = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData1Enabled;
				clonedSegment.ODPBootstrap.Incd_TailFactorsTable.ColData2 = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData2;
				clonedSegment.ODPBootstrap.Incd_TailFactorsTable.ColData2Enabled = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData2Enabled;
				clonedSegment.ODPBootstrap.Incd_TailFactorsTable.ColData3 = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData3;
				clonedSegment.ODPBootstrap.Incd_TailFactorsTable.ColData4 = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData4;
				clonedSegment.ODPBootstrap.Incd_TailFactorsTable.ColData5 = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData5;
				clonedSegment.ODPBootstrap.Incd_TailFactorsTable.ColData5Enable = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData5Enable;
				clonedSegment.ODPBootstrap.Incd_TailFactorsTable.ColData6 = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData6;
				clonedSegment.ODPBootstrap.Incd_TailFactorsTable.ColData6Enable = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData6Enable;
				clonedSegment.ODPBootstrap.Incd_TailFactorsTable.ColData7 = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData7;
				clonedSegment.ODPBootstrap.Incd_TailFactorsTable.ColData8 = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData8;
				clonedSegment.ODPBootstrap.Incd_TailFactorsTable.ColData9 = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData9;
				clonedSegment.ODPBootstrap.Incd_TailFactorsTable.ColData9Enabled = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColData9Enabled;
				clonedSegment.ODPBootstrap.Incd_TailFactorsTable.ColumnHeaders = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.Incd_TailFactorsTable.ColumnHeaders);
				clonedSegment.ODPBootstrap.Incd_TailFactorsTable.RatioDist_Lower = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.RatioDist_Lower;
				clonedSegment.ODPBootstrap.Incd_TailFactorsTable.RatioDist_Upper = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.RatioDist_Upper;
				// RowHdrPart is assigned directly here, whereas the row headers of the option and
				// input tables go through CopyVectorAPI<string>. If RowHdrPart is a reference
				// type, the clone and segmentFrom hold the same object after this line.
				clonedSegment.ODPBootstrap.Incd_TailFactorsTable.RowHdrPart = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.RowHdrPart;
				clonedSegment.ODPBootstrap.Incd_TailFactorsTable.SubObjectIDs = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.Incd_TailFactorsTable.SubObjectIDs);
				// TopLeftCorner is the last member of each tail factor table and is assigned as it
				// stands.
				clonedSegment.ODPBootstrap.Incd_TailFactorsTable.TopLeftCorner = segmentFrom.ODPBootstrap.Incd_TailFactorsTable.TopLeftCorner;
				//API Copy SubGroup Paid_TailFactorsTable
				clonedSegment.ODPBootstrap.Paid_TailFactorsTable.ColData1 = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData1;
				// The paid tail factors table has the same members, flags and handling as the
				// incurred table above.
				clonedSegment.ODPBootstrap.Paid_TailFactorsTable.ColData1Enabled = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData1Enabled;
				clonedSegment.ODPBootstrap.Paid_TailFactorsTable.ColData2 = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData2;
				clonedSegment.ODPBootstrap.Paid_TailFactorsTable.ColData2Enabled = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData2Enabled;
				clonedSegment.ODPBootstrap.Paid_TailFactorsTable.ColData3 = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData3;
				clonedSegment.ODPBootstrap.Paid_TailFactorsTable.ColData4 = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData4;
				clonedSegment.ODPBootstrap.Paid_TailFactorsTable.ColData5 = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData5;
				clonedSegment.ODPBootstrap.Paid_TailFactorsTable.ColData5Enable = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData5Enable;
				clonedSegment.ODPBootstrap.Paid_TailFactorsTable.ColData6 = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData6;
				clonedSegment.ODPBootstrap.Paid_TailFactorsTable.ColData6Enable = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData6Enable;
				clonedSegment.ODPBootstrap.Paid_TailFactorsTable.ColData7 = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData7;
				clonedSegment.ODPBootstrap.Paid_TailFactorsTable.ColData8 = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData8;
				clonedSegment.ODPBootstrap.Paid_TailFactorsTable.ColData9 = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData9;
				clonedSegment.ODPBootstrap.Paid_TailFactorsTable.ColData9Enabled = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColData9Enabled;
				clonedSegment.ODPBootstrap.Paid_TailFactorsTable.ColumnHeaders = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.Paid_TailFactorsTable.ColumnHeaders);
				clonedSegment.ODPBootstrap.Paid_TailFactorsTable.RatioDist_Lower = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.RatioDist_Lower;
				clonedSegment.ODPBootstrap.Paid_TailFactorsTable.RatioDist_Upper = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.RatioDist_Upper;
				clonedSegment.ODPBootstrap.Paid_TailFactorsTable.RowHdrPart = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.RowHdrPart;
				clonedSegment.ODPBootstrap.Paid_TailFactorsTable.SubObjectIDs = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.ODPBootstrap.Paid_TailFactorsTable.SubObjectIDs);
				clonedSegment.ODPBootstrap.Paid_TailFactorsTable.TopLeftCorner = segmentFrom.ODPBootstrap.Paid_TailFactorsTable.TopLeftCorner;
				//API Copy SubGroup TailFactorsTable
				clonedSegment.Mack.Diagnostics.TailFactorsTable.ColData1 = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData1;
				// The Mack diagnostics tail factors table has the same shape as the bootstrap
				// tables and is copied the same way, but it is read from segmentFrom.Mack rather
				// than segmentFrom.ODPBootstrap.
				clonedSegment.Mack.Diagnostics.TailFactorsTable.ColData1Enabled = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData1Enabled;
				clonedSegment.Mack.Diagnostics.TailFactorsTable.ColData2 = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData2;
				clonedSegment.Mack.Diagnostics.TailFactorsTable.ColData2Enabled = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData2Enabled;
				clonedSegment.Mack.Diagnostics.TailFactorsTable.ColData3 = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData3;
				clonedSegment.Mack.Diagnostics.TailFactorsTable.ColData4 = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData4;
				clonedSegment.Mack.Diagnostics.TailFactorsTable.ColData5 = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData5;
				clonedSegment.Mack.Diagnostics.TailFactorsTable.ColData5Enable = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData5Enable;
				clonedSegment.Mack.Diagnostics.TailFactorsTable.ColData6 = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData6;
				clonedSegment.Mack.Diagnostics.TailFactorsTable.ColData6Enable = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData6Enable;
				clonedSegment.Mack.Diagnostics.TailFactorsTable.ColData7 = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData7;
				clonedSegment.Mack.Diagnostics.TailFactorsTable.ColData8 = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData8;
				clonedSegment.Mack.Diagnostics.TailFactorsTable.ColData9 = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData9;
				clonedSegment.Mack.Diagnostics.TailFactorsTable.ColData9Enabled = segmentFrom.Mack.Diagnostics.TailFactorsTable.ColData9Enabled;
				clonedSegment.Mack.Diagnostics.TailFactorsTable.ColumnHeaders = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.Mack.Diagnostics.TailFactorsTable.ColumnHeaders);
				clonedSegment.Mack.Diagnostics.TailFactorsTable.RatioDist_Lower = segmentFrom.Mack.Diagnostics.TailFactorsTable.RatioDist_Lower;
				clonedSegment.Mack.Diagnostics.TailFactorsTable.RatioDist_Upper = segmentFrom.Mack.Diagnostics.TailFactorsTable.RatioDist_Upper;
				clonedSegment.Mack.Diagnostics.TailFactorsTable.RowHdrPart = segmentFrom.Mack.Diagnostics.TailFactorsTable.RowHdrPart;
				clonedSegment.Mack.Diagnostics.TailFactorsTable.SubObjectIDs = SyvaLio.NovusTypeConversions.CopyVectorAPI<string>(segmentFrom.Mack.Diagnostics.TailFactorsTable.SubObjectIDs);
				clonedSegment.Mack.Diagnostics.TailFactorsTable.TopLeftCorner = segmentFrom.Mack.Diagnostics.TailFactorsTable.TopLeftCorner;
				//API Copy SubGroup TailFactorOptions
				clonedSegment.Mack.Diagnostics.TailFactorOptions.EnableExtrapTail = segmentFrom.Mack.Diagnostics.TailFactorOptions.EnableExtrapTail;
				// The Mack tail factor options hold the same eight members as the two bootstrap
				// option groups, in the same order.
				clonedSegment.Mack.Diagnostics.TailFactorOptions.EnableExtrapTail_Enabled = segmentFrom.Mack.Diagnostics.TailFactorOptions.EnableExtrapTail_Enabled;
				clonedSegment.Mack.Diagnostics.TailFactorOptions.EnableTFCaps = segmentFrom.Mack.Diagnostics.TailFactorOptions.EnableTFCaps;
				clonedSegment.Mack.Diagnostics.TailFactorOptions.EnableTFDist = segmentFrom.Mack.Diagnostics.TailFactorOptions.EnableTFDist;
				clonedSegment.Mack.Diagnostics.TailFactorOptions.ExtrapNYears = segmentFrom.Mack.Diagnostics.TailFactorOptions.ExtrapNYears;
				clonedSegment.Mack.Diagnostics.TailFactorOptions.ExtrapNYears_Enabled = segmentFrom.Mack.Diagnostics.TailFactorOptions.ExtrapNYears_Enabled;
				clonedSegment.Mack.Diagnostics.TailFactorOptions.IncurredToFollowPaid = segmentFrom.Mack.Diagnostics.TailFactorOptions.IncurredToFollowPaid;
				clonedSegment.Mack.Diagnostics.TailFactorOptions.TFDist = segmentFrom.Mack.Diagnostics.TailFactorOptions.TFDist;
				//API Copy - UseDefaultModelSelections
				clonedSegment.UseDefaultModelSelections = segmentFrom.UseDefaultModelSelections;
				//API Copy SubGroup ModelSelections
				clonedSegment.ODPBootstrap.ModelSelections.IncdBFEnable = segmentFrom.ODPBootstrap.ModelSelections.IncdBFEnable;
				// The six model selection switches are assigned after UseDefaultModelSelections,
				// and nothing later in this method writes them. The clone therefore ends with the
				// source's values for these switches, even if assigning UseDefaultModelSelections
				// changes them.
				clonedSegment.ODPBootstrap.ModelSelections.IncdCCEnable = segmentFrom.ODPBootstrap.ModelSelections.IncdCCEnable;
				clonedSegment.ODPBootstrap.ModelSelections.IncdCLEnable = segmentFrom.ODPBootstrap.ModelSelections.IncdCLEnable;
				clonedSegment.ODPBootstrap.ModelSelections.PaidBFEnable = segmentFrom.ODPBootstrap.ModelSelections.PaidBFEnable;
				// The paid switches follow the incurred ones, with BF, CC and CL for each side.
				clonedSegment.ODPBootstrap.ModelSelections.PaidCCEnable = segmentFrom.ODPBootstrap.ModelSelections.PaidCCEnable;
				clonedSegment.ODPBootstrap.ModelSelections.PaidCLEnable = segmentFrom.ODPBootstrap.ModelSelections.PaidCLEnable;
				// Method (Mack retropolation & GLM)
				clonedSegment.Mack.PaidUltimate.RunInclude = segmentFrom.Mack.PaidUltimate.RunInclude;
				// Apart from the Mack diagnostics tail tables above, only RunInclude is copied for
				// the Mack, HayneMLE and GLM methods; their other settings keep the values the new
				// segment was built with. There are eleven flags in all: Mack PaidUltimate and
				// PaidTimeHorizon, Severity and Frequency for each of BQ, CC, CL and HC, and GLM
				// PaidUltimate.
				clonedSegment.Mack.PaidTimeHorizon.RunInclude = segmentFrom.Mack.PaidTimeHorizon.RunInclude;
				// BQ
				clonedSegment.HayneMLE.BQ.Severity.RunInclude = segmentFrom.HayneMLE.BQ.Severity.RunInclude;
				// CC
				clonedSegment.HayneMLE.CC.Severity.RunInclude = segmentFrom.HayneMLE.CC.Severity.RunInclude;
				// CL
				clonedSegment.HayneMLE.CL.Severity.RunInclude = segmentFrom.HayneMLE.CL.Severity.RunInclude;
				// HC
				clonedSegment.HayneMLE.HC.Severity.RunInclude = segmentFrom.HayneMLE.HC.Severity.RunInclude;
				// MR
				// BQ
				clonedSegment.HayneMLE.BQ.Frequency.RunInclude = segmentFrom.HayneMLE.BQ.Frequency.RunInclude;
				// CC
				clonedSegment.HayneMLE.CC.Frequency.RunInclude = segmentFrom.HayneMLE.CC.Frequency.RunInclude;
				// CL
				clonedSegment.HayneMLE.CL.Frequency.RunInclude = segmentFrom.HayneMLE.CL.Frequency.RunInclude;
				// HC
				clonedSegment.HayneMLE.HC.Frequency.RunInclude = segmentFrom.HayneMLE.HC.Frequency.RunInclude;
				// GLM
				clonedSegment.GLM.PaidUltimate.RunInclude = segmentFrom.GLM.PaidUltimate.RunInclude;
				#endregion MembersCopy
				// Every assignment above has been applied by the time the clone is returned. If a
				// getter, setter or copy helper throws on the way, the method exits before this
				// point, so a caller never receives a partly filled segment from it.
				return clonedSegment;
			}
			else
				return null;
		}

	}
}
