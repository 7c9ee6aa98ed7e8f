/*
 * Declares read-only, change-notifying, disposable chart display settings: date and number format
 * strings, IsRed, an optional recent-row count, a styles repository, a NotifyCollection palette,
 * and the source configuration and provider.
 */
using System;
using System.ComponentModel;
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs.Styles;
using Solrotec.LossReserving.UI.ViewModel.Options;

namespace Solrotec.LossReserving.UI.Graphs.Configs.Interfaces
{
    public interface IDisplaySettings : INotifyPropertyChanged, IDisposable
    {
        string DateFormat { get; }
        string NumberFormat { get;  }
        bool IsRed { get;  }
        int? NumChartRecentRows { get; }
        IStylesRepository Styles { get; }
        NotifyCollection<ColorEntry> Pallete { get; }
        IChartConfiguration SourceChartConfiguration { get; }
        IDisplaySettingsProvider SourceDisplaySettingsProvider { get; }
    }
}
