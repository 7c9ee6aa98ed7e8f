/*
 * Declares a change-notifying wrapper pairing a style entry with its source StyleConfigModel. It
 * offers save, clone, string export, and an import that reports success.
 */
using System.ComponentModel;
using Solrotec.LossReserving.UI.ViewModel.Options;

namespace Solrotec.LossReserving.UI.Graphs.Configs.Interfaces
{
    public interface IStyleConfigModelAdapter : INotifyPropertyChanged
    {
        IStyleConfigEntry Entry { get; set; }

        StyleConfigModel SourceModel { get; }
        void Save();
        string Export();
        bool Import(string serialized);
        IStyleConfigModelAdapter Clone();
    }
}
