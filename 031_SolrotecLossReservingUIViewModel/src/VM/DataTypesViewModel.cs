/*
 * Wraps a record set of data types in a selectable observable collection for a dialog. Initialize
 * must run before DataTypes is read, or the property returns null.
 */
using Prirebex.ViewModel;
using Solrotec.Data.Interfaces;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Infrastructure;
using System.Collections.ObjectModel;
using System.Windows;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public class DataTypesViewModel : DialogViewModel
    {
        private StringRecordObservableCollection dataTypesCollection;

        public void Initialize(StringRecordSet dataTypes)
        {
            // Each call replaces the previous collection.
            dataTypesCollection = new StringRecordObservableCollection(dataTypes, null, null);
        }

        public ObservableCollection<SelectableItem<string[]>> DataTypes
        {
            get { return dataTypesCollection; }
        }
    }
}
