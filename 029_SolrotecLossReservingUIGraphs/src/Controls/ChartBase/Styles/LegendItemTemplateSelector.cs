/*
 * Chooses the data template for a chart legend entry. Series whose view model exposes a non-null
 * RemoveComparisonCommand get the comparison template, and all others get the default one. It
 * returns null when the container is not a FrameworkElement.
 */
using System.Windows;
using System.Windows.Controls;

using Solrotec.LossReserving.UI.Graphs.Controls.ChartBase.ViewModel;

using Syncfusion.UI.Xaml.Charts;

namespace Solrotec.LossReserving.UI.Graphs.Controls.ChartBase.Styles
{
	public class LegendItemTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (!(container is FrameworkElement element))
			{
				return null;
			}

			// Each step in this chain yields null on a type mismatch, so an unexpected item falls
			// through to the default template.
			var dataModel = (item as LegendItem)?.Series as IHasVM;
			var vm = dataModel?.ViewModel as IComparisonChartSeries;

			if (vm?.RemoveComparisonCommand != null)
			{
				return element.FindResource("ComparisonLegendItemDataTemplate") as DataTemplate;
			}

			return element.FindResource("LegendItemDefaultDataTemplate") as DataTemplate;
		}
	}
}
