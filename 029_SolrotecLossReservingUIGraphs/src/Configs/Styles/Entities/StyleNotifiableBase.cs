/*
 * Lets a style re-announce changes made inside a nested notifying object: after SubscribeCascaded,
 * any PropertyChanged from that child is raised on this object under the name
 * CascadedPropertyChanged, so listeners on the parent can react to edits deep inside it.
 */
using System.ComponentModel;
using Solrotec.LossReserving.UI.Graphs.Classes;

namespace Solrotec.LossReserving.UI.Graphs.Configs.Styles.Entities
{
    public class StyleNotifiableBase : NotifiableBase
    {
        /// <summary>
        /// Serves only to supply a property name for the forwarded notification; it is never
        /// assigned here.
        /// </summary>
        public Stub CascadedPropertyChanged { get; }

        /// <summary>
        /// Must be called with the old child before it is replaced, or the old child would keep
        /// forwarding into this object; null is ignored.
        /// </summary>
        protected void UnsubscribeCascaded(INotifyPropertyChanged self)
        {
            if (self != null)
                self.PropertyChanged -= SelfOnPropertyChanged;
        }

        protected void SubscribeCascaded(INotifyPropertyChanged self)
        {
            if (self != null)
                self.PropertyChanged += SelfOnPropertyChanged;
        }

        private void SelfOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            OnPropertyChanged(nameof(CascadedPropertyChanged));
        }
    }
}
