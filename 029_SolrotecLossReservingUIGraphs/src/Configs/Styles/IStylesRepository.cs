/*
 * Declares a disposable, change-notifying style store with a date format, a selected style and
 * Save. Styles is a NotifyCollection, so item property changes also raise collection events.
 */
using System;
using System.ComponentModel;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Configs.Styles
{
    public interface IStylesRepository : INotifyPropertyChanged, IDisposable
    {
        string DateFormat { get; set; }
        IStyleConfigModelAdapter SelectedStyle { get; set; }
        NotifyCollection<IStyleConfigModelAdapter> Styles { get; }

        void Save();
    }
}
