/*
 * Holds the paid unpaid-distribution results for one segment, for either a Mack or a GLM model, as
 * a set of tables and graphs built together. The constructor works out one table type and shares
 * it with every component through a local initializer. For Mack only, it also wraps the unpaid
 * graph. LoadFromMatlabResults fills and invalidates each component from result key-value pairs,
 * and Serialize reads or writes the components plus the RunInclude flag.
 */
#region Using

using System;
using System.Collections.Generic;
using Solrotec.LossReserving.UI.Common;
using Prism.Mvvm;

#endregion

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class PaidUltimate : BindableBase, ISpecialSerializer, IUnpaidGraphProvider
    {
        /// <summary>
        /// Backing field for RunInclude, which is serialized through the property.
        /// </summary>
        private bool _runInclude;

        public PaidUltimate() { }

        public PaidUltimate(Segment segment, bool isGLM = false)
        {
            // GLM takes precedence: with isGLM true the type is GLM_Paid, even for a
            // PaidTimeHorizon. Otherwise the runtime type decides, and that check works inside a
            // base constructor. A PaidTimeHorizon gets Mack_Paid_Time_Horizon and a plain
            // PaidUltimate gets Mack_Paid_Ultimate.
            var tableType = isGLM
                                ? TableExtension.eMethodTableTypes.GLM_Paid
                                : this is PaidTimeHorizon
                                      ? TableExtension.eMethodTableTypes.Mack_Paid_Time_Horizon
                                      : TableExtension.eMethodTableTypes.Mack_Paid_Ultimate;

            // Captures isGLM and tableType, so each component gets the GLM or Mack extended type
            // that matches the chosen table type.
            void Init(Table t)
            {
                t.TableTypeEx = isGLM ? TableExtension.eMethodTableTypesEx.GLM : TableExtension.eMethodTableTypesEx.Mack;
                t.TableType = tableType;
            }

            DeterministicTable = new DeterministicCalculations(segment, Init);
            UnpaidGraph = new UnpaidGraph(segment, Init);
            UnpaidTable = new UnpaidTable(segment, Init);
            CashFlow = new CashFlow(segment, Init);
            RunOff = new RunOff(segment, Init);
            LossRatioTable = new LossRatioTable(segment, Init);
            IncrementalsTriangle = new IncrementalsTriangle(segment, Init);
            // Left null for GLM models, so code reading UnpaidGraphCL has to allow for a null
            // value.
            UnpaidGraphCL = isGLM ? null : this.GetUnpaidGraphWrapper(tableType);
        }

        public DeterministicCalculations DeterministicTable { get; private set; }

        public UnpaidGraph UnpaidGraph { get; private set; }

        public UnpaidTable UnpaidTable { get; private set; }

        public CashFlow CashFlow { get; private set; }

        public RunOff RunOff { get; private set; }

        public LossRatioTable LossRatioTable { get; private set; }

        public IncrementalsTriangle IncrementalsTriangle { get; private set; }

        public string ProviderTitle
        {
            get { return "Mack Total Unpaid Distribution"; }
        }

        /// <summary>
        /// Explicit interface member, reachable only through IUnpaidGraphProvider, that returns the
        /// same UnpaidGraph instance.
        /// </summary>
        UnpaidGraph IUnpaidGraphProvider.UnpaidGrph
        {
            get { return UnpaidGraph; }
        }

        public IUnpaidGraphDataSet UnpaidGraphCL { get; private set; }

        public bool RunInclude
        {
            get { return _runInclude; }
            set
            {
                _runInclude = value;
                // Change notification is suppressed while ObjectManager.isFromAutomation is set,
                // though the value itself is still stored.
                if (!ObjectManager.isFromAutomation)
                {
                    OnPropertyChanged(() => RunInclude);
                }
            }
        }

        /// <summary>
        /// Catches Exception and reports false, so components loaded before the failing one keep
        /// their new data. SegmentIndex and runLocal go unchanged to every component's
        /// LoadFromMatlabResults2.
        /// </summary>
        public bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex, bool runLocal = true)
        {
            var ok = true;

            try
            {
                CashFlow.LoadFromMatlabResults2(KVPInfo, SegmentIndex, runLocal);
                CashFlow.Invalidate();
                DeterministicTable.LoadFromMatlabResults2(KVPInfo, SegmentIndex, runLocal);
                DeterministicTable.Invalidate();
                IncrementalsTriangle.LoadFromMatlabResults2(KVPInfo, SegmentIndex, runLocal);
                IncrementalsTriangle.Invalidate();
                LossRatioTable.LoadFromMatlabResults2(KVPInfo, SegmentIndex, runLocal);
                LossRatioTable.Invalidate();
                UnpaidGraph.LoadFromMatlabResults2(KVPInfo, SegmentIndex, runLocal);
                UnpaidGraph.Invalidate();
                UnpaidTable.LoadFromMatlabResults2(KVPInfo, SegmentIndex, runLocal);
                UnpaidTable.Invalidate();
                RunOff.LoadFromMatlabResults2(KVPInfo, SegmentIndex, runLocal);
                RunOff.Invalidate();
            }
            catch (Exception)
            {
                ok = false;
            }

            return ok;
        }

        #region Serialization

        public void Serialize(NovusFile file)
        {
            var s = file.GetSerializer(this, null);
            Serialize(s, file.IsLoading);
        }

        /// <summary>
        /// The components and the RunInclude flag share one sequence for loading and saving, so any
        /// edit here affects both directions.
        /// </summary>
        public void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => CashFlow, "");
            serializer.Serialize(() => DeterministicTable, "");
            serializer.Serialize(() => IncrementalsTriangle, "");
            serializer.Serialize(() => LossRatioTable, "");
            serializer.Serialize(() => UnpaidGraph, "");
            serializer.Serialize(() => UnpaidTable, "");
            serializer.Serialize(() => RunOff, "");
            serializer.Serialize(() => RunInclude, "");
        }

        #endregion
    }
}
