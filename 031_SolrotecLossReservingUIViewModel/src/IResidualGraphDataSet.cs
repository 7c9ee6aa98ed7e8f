/*
 * Supplies a residual graph's 2-D arrays: ResPlots1 and mean residuals before and after hetero
 * adjustment by Devl, Expo and Calr. Alongside them come the HeteroAdjGroupsTable, the
 * OutlierTable, a composite title and an age-to-age flag, with changes announced through
 * INotifyPropertyChanged.
 */
using System.ComponentModel;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.ViewModel
{
	public interface IResidualGraphDataSet : ITableMetadata, INotifyPropertyChanged
	{
		double[,] ResPlots1 { get; }

		double[,] MeanResidPriorToHeteroDevl { get; }

		double[,] MeanResidPriorToHeteroExpo { get; }

		double[,] MeanResidPriorToHeteroCalr { get; }

		double[,] MeanResidAfterHeteroDevl { get; }

		double[,] MeanResidAfterHeteroExpo { get; }

		double[,] MeanResidAfterHeteroCalr { get; }

		HeteroAdjGroupsTable Hetero { get; }

		OutlierTable Outliers { get; }

		string CompositeTitle { get; }

		bool UsesAgeToAgeDevelopment { get; }
	}
}
