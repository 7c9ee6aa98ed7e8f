/*
 * Supplies a label and a position for a chart, computed on each read from an adapter through two
 * supplied functions. It listens to the adapter's Values collection and raises change
 * notifications for both properties whenever that collection changes. The unsubscription is kept
 * in Anchors.
 */
using System;
using Solrotec.LossReserving.UI.Graphs.Classes;

namespace Solrotec.LossReserving.UI.Graphs.Data.Interfaces
{
    [System.Diagnostics.DebuggerDisplay("Label={Label}, Position={Position}")]
    public class LabelPosition : NotifiableBase, ILabelPosition
    {
        #region Fields

        private readonly IDataAdapter _adapter;
        private readonly Func<IDataAdapter, string> _label;
        private readonly Func<IDataAdapter, int> _position;

        private string _fake;

        #endregion

        #region Constructors

        public LabelPosition(IDataAdapter adapter, Func<IDataAdapter, string> labelGetter, Func<IDataAdapter, int> positionGetter)
        {
            _adapter = adapter;
            _label = labelGetter;
            _position = positionGetter;

            // Any change to the values may alter both results, because both are recomputed from
            // the adapter on every read.
            adapter.Values.CollectionChanged += ValuesChanged;

            Anchors.Add(Disposable.Create(() => adapter.Values.CollectionChanged -= ValuesChanged));
        }

        #endregion

        #region Methods

        private void ValuesChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            OnPropertyChanged(nameof(Label));
            OnPropertyChanged(nameof(Position));
        }

        #endregion

        public string Label
        {
            get
            {
                return _label(_adapter);
            }
            set
            {
                // The getter ignores this stored value; Label always reflects the label function.
                SetProperty(ref _fake, value);
            }
        }

        public int Position
        {
            get
            {
                return _position(_adapter);
            }
        }
    }
}
