/*
 * Extends the numerical axis so that a change to any property whose name starts with "Font" also
 * runs the base's parameterless OnPropertyChanged after normal handling.
 */
using System.Windows;

namespace Solrotec.LossReserving.UI.Graphs.SyncfusionExt
{
    public class NumericalAxis : Syncfusion.UI.Xaml.Charts.NumericalAxis
    {
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);
            if (args.Property.Name.StartsWith("Font"))
                OnPropertyChanged();
        }
    }
}
