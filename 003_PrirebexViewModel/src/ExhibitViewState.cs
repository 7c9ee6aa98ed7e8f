/*
 * Holds one bindable flag that tells views whether to show the heat map.
 */
using Prism.Mvvm;

namespace Prirebex.ViewModel
{
	public class ExhibitViewState : BindableBase
	{
		private bool _showHeatMap;

		public bool ShowHeatMap
		{
			get => _showHeatMap;
			set => SetProperty(ref _showHeatMap, value);
		}
	}
}
