/*
 * Holds a project's layout settings (period counts, lengths, starting month and year) and keeps
 * most of them inside a CalculationCore rather than in fields of its own. Each layout setter
 * writes to the core and then calls the base's parameterless UpdateLabelProcessor, and the
 * overload taking a LabelProcessor copies the current layout into that processor. The constructor
 * creates the core, applies the defaults and then calls StructureChanged on the core. GetPeriod
 * turns a development column index into a development age in months.
 */
using Belnevan.Client.Common;
using System;




namespace Solrotec.LossReserving.UI.ViewModel
{
    public class Structure : VMThatCanGenerateLabels
    {
        /// <summary>
        /// Backing store for nearly every layout property below, so it must be set before any of
        /// them is read or written.
        /// </summary>
        private Belnevan.Client.BIL.BusinessLogic.CalculationCore _LiveCalculations;
        /// <summary>
        /// Replacing the core does not call UpdateLabelProcessor, so labels keep the old layout
        /// until a layout setter runs.
        /// </summary>
        public Belnevan.Client.BIL.BusinessLogic.CalculationCore LiveCalculations
        {
            get => _LiveCalculations;
            set => _LiveCalculations = value;
        }

        #region PROJECT SETTINGS



        public int NumDevPeriods
        {
            get => _LiveCalculations.NDev;
            set { _LiveCalculations.NDev = value; UpdateLabelProcessor(); }
        }

        public int NumExpPeriods
        {
            get => _LiveCalculations.NExp;
            set { _LiveCalculations.NExp = value; UpdateLabelProcessor(); }
        }

        public int LenDevPeriod
        {
            get => _LiveCalculations.NLDev;
            set { _LiveCalculations.NLDev = value; UpdateLabelProcessor(); }
        }

        /// <summary>
        /// Like the other layout setters, this one calls UpdateLabelProcessor, so
        /// changing it alone refreshes the labels.
        /// </summary>
        public int LenExpPeriod
        {
            get => _LiveCalculations.NLExp;
            set { _LiveCalculations.NLExp = value; UpdateLabelProcessor(); }
        }

        public int InitialDev
        {
            get => _LiveCalculations.NLIntDev;
            set { _LiveCalculations.NLIntDev = value; UpdateLabelProcessor(); }
        }

        public int FirstExpMonth
        {
            get => _LiveCalculations.NFExpPerMo;
            set { _LiveCalculations.NFExpPerMo = value; UpdateLabelProcessor(); }
        }
        /// <summary>
        /// Unlike the properties around it, this value lives only in this object and is not written
        /// to the core.
        /// </summary>
        public int ExpPerInterval { get; set; }

        public int FirstExpYear
        {
            get => _LiveCalculations.NFExpPerYr;
            set { _LiveCalculations.NFExpPerYr = value;  UpdateLabelProcessor();  }
        }

        public int LastCalMonth
        {
            get => _LiveCalculations.NLIntCal;
            set { _LiveCalculations.NLIntCal = value; UpdateLabelProcessor(); }
        }
        /// <summary>
        /// The as-of date setters do not call UpdateLabelProcessor, so changing them does not
        /// refresh the labels.
        /// </summary>
        public int AsOf_Month
        {
            get => _LiveCalculations.NAccntDate_Mo;
            set => _LiveCalculations.NAccntDate_Mo=value;
        }
        public int AsOf_Year
        {
            get => _LiveCalculations.NAccntDate_Yr;
            set => _LiveCalculations.NAccntDate_Yr = value;
        }


        #endregion


        #region Initialize
        /// <summary>
        /// The cast picks the base constructor that takes a Segment. The core must exist before
        /// SetToDefaultValues, because every setter writes through it.
        /// </summary>
        public Structure()
            : base((Segment)null)
        {
            _LiveCalculations = new Belnevan.Client.BIL.BusinessLogic.CalculationCore();
            SetToDefaultValues();
            StructureChanged();
        }
        #endregion

        #region Data In and Out

        public override eDataObjectType GetObjectExportID()
        {
            return eDataObjectType.Project_Structure;
        }

        public override void SetToDefaultValues()
        {
            // Each of these setters refreshes the labels, so the labels are rebuilt once for every
            // layout assignment.
            NumDevPeriods = 10;
            NumExpPeriods = 10;
            LenExpPeriod = 12;
            LenDevPeriod = 12;
            InitialDev = 12;
            FirstExpMonth = 12;
            FirstExpYear = 2000;
            LastCalMonth = 12;
            AsOf_Month = 12;
            AsOf_Year = 2009;


        }
        public bool StructureChanged()
        {
            return _LiveCalculations.StructureChanged();
        }
        #endregion
        #region Interface Implementation

        protected override void UpdateLabelProcessor(Solrotec.LossReserving.UI.ViewModel.DataProcessing.LabelProcessor proc)
        {
            proc.ExposureType = "Accident Period";
            proc.FirstExposurePeriodEndMonth = FirstExpMonth;
            proc.FirstExposurePeriodYear = FirstExpYear;
            proc.LenDevlPeriods = LenDevPeriod;
            proc.FirstDevelopmentMonth = InitialDev;
            proc.LenLastCalPeriod = LastCalMonth;
            proc.LenExpoPeriods = LenExpPeriod;
            proc.NumExpoPeriods = NumExpPeriods;
            proc.NumDevlPeriods = NumDevPeriods; 

        }

        /// <summary>
        /// Indexes from 0 through NumDevPeriods pass the range check. For example, with the
        /// defaults (InitialDev 12, LenDevPeriod 12), index 3 gives 12 + 3*12 = 48.
        /// </summary>
        public double GetPeriod(int index)
        {
            if(index<0 || index> NumDevPeriods)
            {throw new IndexOutOfRangeException();}
            int prd = InitialDev + index * LenDevPeriod;
            // Only the last column is adjusted, and only when LastCalMonth differs from
            // LenDevPeriod. With 10 periods, index 9 gives prd 120. LastCalMonth 6 gives 120 - 12
            // + 6 = 114, and LastCalMonth -3 gives 120 - 3 = 117.
            if (index == (NumDevPeriods - 1) && LastCalMonth != LenDevPeriod)
            {

                return LastCalMonth < 0 ? (prd + LastCalMonth) : (prd - LenDevPeriod + LastCalMonth);
            }
            return prd;
        }
        #endregion
    }
}
