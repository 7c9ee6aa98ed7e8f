/*
 * Top-level graph view model contract. It holds the ISeriesProvider data source, the current
 * chart, the toolbar and the style manager. It inherits title and printing support, change
 * notification and disposal, and NotifyCompositeTitleChanging lets callers signal a change to the
 * composite title.
 */
using System;
using System.ComponentModel;
using System.Windows;

using Solrotec.LossReserving.UI.Common.Printing;

using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;


namespace Solrotec.LossReserving.UI.Graphs.Interfaces
{
	public interface IGraphControlVM : IPrintTitle, ISupportTitle, INotifyPropertyChanged, IDisposable
    {
		int Rpid { get; }
		string Type { get; set; }

		ISeriesProvider Model { get; set; }

		IGraphToolbar RootToolbar { get; }

		IChartBaseVM Chart { get; }

		IGraphStyleManager StyleManager { get; }

		bool IsEnableSettingsButton { get; }

		bool SettingsLikeSlider { get; }

		void NotifyCompositeTitleChanging();
	}
}
