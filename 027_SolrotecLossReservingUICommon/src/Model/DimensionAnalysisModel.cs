/*
 * Selection model for pivot dimensions. Each dimension has a header, a list of values and a
 * selected flag, and each value has a three-state selection that raises change notification.
 */
using System.Collections.Generic;

using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.Common.Model
{
    public class PivotDimension
    {
        /// <summary>Display name of the dimension</summary>
        public string FieldHeader { get; set; }

        public IList<DimensionValue> FieldValues { get; set; }

        public bool IsSelected { get; set; }
    }

    public class DimensionValue : BindableBase
    {
        public DimensionValue(string value)
        {
            Value = value;
            // New values start selected; the field is set directly, so construction raises no
            // notification.
            _isSelected = true;
        }
        public string Value { get; private set; }
        /// <summary>
        /// Nullable, so a value can be neither selected nor cleared; it is protected so subclasses
        /// can set it without notifying.
        /// </summary>
        protected bool? _isSelected;
        public bool? IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Notifies only on a real change, so assigning the current value again raises
                // nothing.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnIsSelectedChanged();
                }
            }
        }

        public bool IsSpecial { get; protected set; }

        /// <summary>
        /// Virtual so subclasses can react to a selection change; overrides should still raise
        /// IsSelected.
        /// </summary>
        protected virtual void OnIsSelectedChanged()
        {
            RaisePropertyChanged("IsSelected");
        }
    }
}
