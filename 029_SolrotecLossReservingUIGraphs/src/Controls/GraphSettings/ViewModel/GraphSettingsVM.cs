/*
 * Holds the state of the visible-series settings dialog: a flag that chooses the system-defined
 * series over an override, the series adapters to list, and a reset command. NamedDelegateCommand
 * adds a Text caption to a Prism DelegateCommand, so the view can label a command that replaces
 * the default one.
 */
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Solrotec.LossReserving.UI.Graphs.Controls.GraphSettings.ViewModel
{
    public class GraphSettingsVM : BindableBase
    {
        private DelegateCommand _resetSeriesSelectionCommand;
        private bool _useSystem;

        public ICommand ResetSeriesSelectionCommand { get; set; }

        public ObservableCollection<IDataAdapter> Series { get; } = new ObservableCollection<IDataAdapter>();

        public GraphSettingsVM()
        {
            // The default reset command can never execute, so a bound button stays disabled until
            // a caller assigns a working command to this property.
            ResetSeriesSelectionCommand = new DelegateCommand<object>(
                 (turnOn) => { },
                 (turnOn) => { return false; } // Disable
               );
        }

        /// <summary>
        /// SetProperty raises PropertyChanged only when the value actually changes.
        /// </summary>
        public bool UseSystemSeries { get { return _useSystem; } set { SetProperty(ref _useSystem, value); } }
    }

    internal class NamedDelegateCommand<T> : DelegateCommand<T>
    {
        public NamedDelegateCommand(Action<T> executeMethod) : base(executeMethod)
        {
        }

        public NamedDelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod) : base(executeMethod, canExecuteMethod)
        {
        }

        public string Text { get; set; }
    }
}
