/*
 * Supplies a GLM residual graph's 2-D arrays: ResPlots1 plus mean residuals before and after
 * hetero adjustment for Expo, Devl and Calr. A composite title and an age-to-age flag come with
 * them.
 */
using System.ComponentModel;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.ViewModel
{
	public interface IGlmResidualGraphDataSet : ITableMetadata, INotifyPropertyChanged
	{
		double[,] ResPlots1 { get; }

		double[,] MeanResidPriorToHeteroExpo { get; }

		double[,] MeanResidAfterHeteroExpo { get; }

		double[,] MeanResidPriorToHeteroDevl { get; }

		double[,] MeanResidAfterHeteroDevl { get; }

		double[,] MeanResidPriorToHeteroCalr { get; }

		double[,] MeanResidAfterHeteroCalr { get; }

		string CompositeTitle { get; }

		/// <summary>
		/// These are IResidualGraphDataSet's members without Hetero and Outliers.
		/// </summary>
		bool UsesAgeToAgeDevelopment { get; }
	}
}
