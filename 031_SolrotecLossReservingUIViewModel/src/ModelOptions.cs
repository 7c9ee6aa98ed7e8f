/*
 * Groups a segment's BF, CC and CL model options with the BF and CC input tables under one Table,
 * and re-raises any option change as a change of this object. The parameterless constructor leaves
 * every member null, so only the segment constructor builds a usable instance.
 */
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using System;
using System.Windows;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class ModelOptions : Table
    {
        public BFModelOptions BFOptions { get; set; }

        public CCModelOptions CCOptions { get; set; }

        public CLModelOptions CLOptions { get; set; }

        public BFInputTable Paid_BFInputTable { get; set; }

        public BFInputTable Incd_BFInputTable { get; set; }

        public CCInputTable CCInputTable { get; set; }

        protected override eDataObjectType _ExportID { get { return eDataObjectType.All_Model_Options; } }

        public ModelOptions() : base() { }

        public ModelOptions(Solrotec.LossReserving.UI.ViewModel.Segment theMyLOB, Action<Table> initAction) : base(theMyLOB, initAction) { 
            BFOptions = new BFModelOptions(theMyLOB, initAction);
            CCOptions = new CCModelOptions(theMyLOB, initAction);
            CLOptions = new CLModelOptions(theMyLOB, initAction);
            // The two BF input tables differ only in their init action: one is classified as paid,
            // the other as incurred. The CC input table's init action does nothing.
            Paid_BFInputTable = new BFInputTable(theMyLOB, (Table t) => { TableExtension.ClassifyAsPaid(t); });
            Incd_BFInputTable = new BFInputTable(theMyLOB, (Table t) => { TableExtension.ClassifyAsIncd(t); });
            CCInputTable = new CCInputTable(theMyLOB, (Table t) => { return; });

            // An empty property name signals that all properties changed, so every binding on this
            // object refreshes whenever any of the three option sets changes.
            BFOptions.PropertyChanged += (s, e) => { OnPropertyChanged(""); };
            CCOptions.PropertyChanged += (s, e) => { OnPropertyChanged(""); };
            CLOptions.PropertyChanged += (s, e) => { OnPropertyChanged(""); };
        }

    }
}
