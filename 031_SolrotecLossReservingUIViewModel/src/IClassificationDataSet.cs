/*
 * Groups, as get-only properties, a classification data set's link ratios, residual and fitted
 * triangles, outlier, tail factor, extrapolation, standard deviation and hetero group tables, fit
 * statistics and a composite title. BF, CC and CL each return an IMethodDataSet with its own set
 * of tables.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
	public interface IClassificationDataSet
	{
		LinkRatiosAndAverages LinkRatiosAndAverages { get; }

		StandardPearsonResidualsTriangle StandardPearsonResidualsTriangle { get; }

		OutlierTable OutlierTable { get; }

		ActualVsExpectedTriangle ActualVsExpectedTriangle { get; }

		HeteroAdjustedResidualsTriangle HeteroAdjustedResidualsTriangle { get; }

		FittedIncrementalsTriangle FittedIncrementalsTriangle { get; }

		/// <summary>
		/// Unlike its neighbours, this property's name differs from its type, TailFactor.
		/// </summary>
		TailFactor TailFactorOptions { get; }

		TailFactorsTable TailFactorsTable { get; }

		ExtrapolationTable ExtrapolationTable { get; }

		StandardDeviationTable StandardDeviationTable { get; }

		HeteroAdjGroupsTable HeteroAdjGroupsTable { get; }

		FitStatistics FitStatistics { get; }

		IMethodDataSet BF { get; }

		IMethodDataSet CC { get; }

		IMethodDataSet CL { get; }

		string CompositeTitle { get; }
	}
}
