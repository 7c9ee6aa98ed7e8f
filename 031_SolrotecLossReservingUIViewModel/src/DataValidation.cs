/*
 * Collects validation errors for the UI as a bindable list of ValidationItem records. AddItem
 * appends one item per error and raises a change notification for the list property; when running
 * from automation it also sends the error through ErrorHandler. Clear empties the same collection
 * instance. FullNameMap turns a ModelExecutionTypes value into a display name, and ValidationItem
 * prefixes each message with its table name when one is set.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class DataValidation : BindableBase
    {
        ObservableCollection<ValidationItem> _ValidationItemList;
        /// <summary>
        /// The setter is private, so code outside this class only ever sees the collection created
        /// in the constructor or in AddItem.
        /// </summary>
        public ObservableCollection<ValidationItem> ValidationItemList
        {
            get
            {
                return _ValidationItemList;
            }
            private set
            {
                _ValidationItemList = value;
                this.OnPropertyChanged(() => this.ValidationItemList);
            }
        }

        /// <summary>
        /// Has an entry for every ModelExecutionTypes member except None, so indexing with None
        /// throws KeyNotFoundException. It is a public mutable field, so callers can add or replace
        /// names.
        /// </summary>
        public Dictionary<ModelExecutionTypes, string> FullNameMap = new Dictionary<ModelExecutionTypes, string>()
        {
            {ModelExecutionTypes.Paid_ODP_Chain_Ladder , "Paid ODP Chain Ladder"},
            {ModelExecutionTypes.Paid_ODP_BF , "Paid ODP BF"},
            {ModelExecutionTypes.Paid_ODP_CAPE_COD , "Paid ODP Cape Cod"},

            {ModelExecutionTypes.Incurred_ODP_ChainLadder , "Incurred ODP Chain Ladder"},
            {ModelExecutionTypes.Incurred_ODP_BF , "Incurred ODP BF"},
            {ModelExecutionTypes.Incurred_ODP_Cape_Cod , "Incurred ODP Cape Cod"},

            {ModelExecutionTypes.MackBootstrap_TimeHorizon , "Mack Bootstrap Time Horizon"},
            {ModelExecutionTypes.MackBootstrap_Ultimate , "Mack Bootstrap Ultimate"},

            {ModelExecutionTypes.HayneMLE_IncServerityBS, "Hayne MLE Incremental Severity Berquist Sherman"},
            {ModelExecutionTypes.HayneMLE_IncServerityCC, "Hayne MLE Incremental Severity Cape Cod"},
            {ModelExecutionTypes.HayneMLE_IncServerityCL, "Hayne MLE Incremental Severity Chain Ladder"},
            {ModelExecutionTypes.HayneMLE_IncServerityHC, "Hayne MLE Incremental Severity Hoerl Curve"},

            {ModelExecutionTypes.HayneMLE_IncFrequencyBS, "Hayne MLE Incremental Frequency Berquist Sherman"},
            {ModelExecutionTypes.HayneMLE_IncFrequencyCC, "Hayne MLE Incremental Frequency Cape Cod"},
            {ModelExecutionTypes.HayneMLE_IncFrequencyCL, "Hayne MLE Incremental Frequency Chain Ladder"},
            {ModelExecutionTypes.HayneMLE_IncFrequencyHC, "Hayne MLE Incremental Frequency Hoerl Curve"},

            {ModelExecutionTypes.GLM_Model_Assumptions, "Paid GLM"}
        };

        public enum ModelClass
        {
            Diagnostics,
            Simulation,
            Hetero,
            All,
            None
        }

        /// <summary>
        /// Numbering starts at 0 and follows declaration order, so GLM_Model_Assumptions is 16 and
        /// None is 17.
        /// </summary>
        public enum ModelExecutionTypes
        {
            Paid_ODP_Chain_Ladder = 0,
            Paid_ODP_BF,
            Paid_ODP_CAPE_COD,

            Incurred_ODP_ChainLadder,
            Incurred_ODP_BF,
            Incurred_ODP_Cape_Cod,

            MackBootstrap_TimeHorizon,
            MackBootstrap_Ultimate,

            HayneMLE_IncServerityBS,
            HayneMLE_IncServerityCC,
            HayneMLE_IncServerityCL,
            HayneMLE_IncServerityHC,

            HayneMLE_IncFrequencyBS,
            HayneMLE_IncFrequencyCC,
            HayneMLE_IncFrequencyCL,
            HayneMLE_IncFrequencyHC,

            GLM_Model_Assumptions,

            None
        }

        public DataValidation()
        {
            ValidationItemList = new ObservableCollection<ValidationItem>();
        }

        /// <summary>
        /// ValidationErrorID defaults to -1. The remaining arguments are stored unchanged in the
        /// new ValidationItem.
        /// </summary>
        public void AddItem(string theServiceName, string theSegmentName, string theTableName, string theErrorMsg, VMBase theVMIntance, int ValidationErrorID = -1)
        {
            // The collection is recreated only if it is missing. Otherwise items keep accumulating
            // until Clear is called.
            if (ValidationItemList == null)
            {
                ValidationItemList = new ObservableCollection<ValidationItem>();
            }
            // Under automation the error is reported as one string, for example "Service:S
            // Segment:A Table:T Error:E", in addition to being added to the list.
            if (ObjectManager.isFromAutomation)
            {
                Belnevan.Client.Common.ErrorHandler.Report("Service:" + theServiceName + " Segment:" + theSegmentName + " Table:" + theTableName + " Error:" + theErrorMsg, null, Belnevan.Client.Common.ErrorHandler.ReportType.REPORT,null);
            }
            // ValidationItem takes the error ID first, which differs from the parameter order
            // here.
            ValidationItemList.Add(new ValidationItem(ValidationErrorID, theServiceName, theSegmentName, theTableName, theErrorMsg, theVMIntance));
            // ObservableCollection already raises CollectionChanged. This extra property
            // notification also makes bindings on ValidationItemList itself re-read the property.
            this.OnPropertyChanged(() => this.ValidationItemList);
        }

        /// <summary>
        /// Does nothing if the list is null. Otherwise it keeps the same collection instance, so
        /// existing bindings stay attached.
        /// </summary>
        public void Clear()
        {
            if (ValidationItemList != null)
            {
                ValidationItemList.Clear();
                this.OnPropertyChanged(() => this.ValidationItemList);
            }
        }

        /// <summary>
        /// A plain data holder with no change notification, so edits to its properties after it is
        /// added are not pushed to bindings.
        /// </summary>
        public class ValidationItem
        {
            int _ErrorID;
            string _ServiceName;
            string _SegmentName;
            string _TableName;
            string _ErrorMsg;
            VMBase _VMInstance;

            public int ErrorID
            {
                get { return _ErrorID; }
                set { _ErrorID = value; }
            }
            public string ServiceName
            {
                get { return _ServiceName; }
                set { _ServiceName = value; }
            }
            public string SegmentName
            {
                get { return _SegmentName; }
                set { _SegmentName = value; }
            }
            public string TableName
            {
                get { return _TableName; }
                set { _TableName = value; }
            }
            /// <summary>
            /// The getter returns a composed text, not the value that was set. With TableName
            /// "Paid" and message "negative value" it returns "Paid: negative value". With a null
            /// or empty table name it returns the raw message.
            /// </summary>
            public string ErrorMsg
            {
                get
                {
                    string msg = "";
                    if (!string.IsNullOrEmpty(_TableName))
                    {
                        msg = _TableName + ": " + _ErrorMsg;
                    }
                    else
                    {
                        msg = _ErrorMsg;
                    }
                    return msg;
                }
                set { _ErrorMsg = value; }
            }
            public VMBase VMInstance
            {
                get { return _VMInstance; }
                set { _VMInstance = value; }
            }

            /// <summary>
            /// The parameter named TableName hides the property of that name, so the assignment
            /// below stores the argument directly in the field.
            /// </summary>
            public ValidationItem(int theErrorID, string theServiceName, string theSegmentName, string TableName, string theErrorMsg, VMBase theVMIntance)
            {
                _ErrorID = theErrorID;
                _SegmentName = theSegmentName;
                _ServiceName = theServiceName;
                _TableName = TableName;
                _ErrorMsg = theErrorMsg;
                _VMInstance = theVMIntance;
            }
        }
    }
}
