/*
 * Bindable settings for one segment, used through ISegmentDefinition. Each property backed by a
 * field raises a change notification under its own name only when the value actually changes, so
 * assigning the current value again notifies nothing. The two dictionaries are auto-properties
 * without notification and stay null until assigned.
 */
using Prirebex.Model.ReservePro;
using Prirebex.ViewModel;
using System.Collections.Generic;
using Prism.Mvvm;
using Prirebex.Model.Interface;
using System.ComponentModel.DataAnnotations;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
    public class SegmentDefinition :BindableBase, ISegmentDefinition
    {
        bool _isSelected;
        string _name;
        string _description;
        string _uid;
        int _numberOfPeriodsForPaymentPatternExtrapolation;
        bool _useDefaultModelSelections;
        string _layer;
        AgeIncrementEnum _ageIncrement;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // The early return keeps bound views from receiving a notification when nothing
                // changed.
                if (_isSelected == value)
                    return;

                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                // Strings are compared by value, so assigning an equal string raises nothing.
                if (_name == value)
                    return;

                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (_description == value)
                    return;

                _description = value;
                RaisePropertyChanged("Description");
            }
        }

        public string Uid
        {
            get { return _uid; }
            set
            {
                if (_uid == value)
                    return;

                _uid = value;
                RaisePropertyChanged("Uid");
            }
        }

        /// <summary>
        /// No range check is made; any int, including zero or a negative number, is stored.
        /// </summary>
        public int NumberOfPeriodsForPaymentPatternExtrapolation
        {
            get { return _numberOfPeriodsForPaymentPatternExtrapolation; }
            set
            {
                if (_numberOfPeriodsForPaymentPatternExtrapolation == value)
                    return;

                _numberOfPeriodsForPaymentPatternExtrapolation = value;
                RaisePropertyChanged("NumberOfPeriodsForPaymentPatternExtrapolation");
            }
        }

        public AgeIncrementEnum AgeIncrement
        {
            get { return _ageIncrement; }
            set
            {
                if (_ageIncrement == value)
                    return;

                _ageIncrement = value;
                RaisePropertyChanged("AgeIncrement");
            }
        }

        public bool UseDefaultModelSelections
        {
            get { return _useDefaultModelSelections; }
            set
            {
                if (_useDefaultModelSelections == value)
                    return;

                _useDefaultModelSelections = value;
                RaisePropertyChanged("UseDefaultModelSelections");
            }
        }


        public string Layer
        {
            get { return _layer; }
            set
            {
                if (_layer == value)
                    return;

                _layer = value;
                RaisePropertyChanged("Layer");
            }
        }

        public Dictionary<int,ExhibitViewState> ExhibitViewState
        {
            // Only code in this assembly can replace the dictionary, though any caller can change
            // its entries.
            get; internal set;
        }

        /// <summary>
        /// The public setter raises no change notification, so replacing the dictionary is not
        /// announced to bound views.
        /// </summary>
        public Dictionary<int, FormulaDrivenSourceSetting> FD_InputSourceDictionary
        {
            get; set;
        }
    }
}
