/*
 * Holds a numeric value and its text label for a graph, raising change notifications through
 * Prism's SetProperty whenever either one changes.
 */
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.Graphs
{
    public class LabelInfo : BindableBase
    {
        private double _value;
        private string _label;

        public double Value 
        {
            get => _value;
            set => SetProperty(ref _value, value); 
        }

        public string Label 
        { 
            get => _label;
            set => SetProperty(ref _label, value); 
        }
    }
}
