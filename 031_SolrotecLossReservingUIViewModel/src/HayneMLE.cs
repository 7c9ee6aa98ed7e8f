/*
 * Groups four HayneMLEModel instances, BQ, CC, CL and HC, each holding a Severity and a Frequency
 * HayneMLEAnalysis, so a segment's full set of analyses travels together. The segment constructor
 * builds the tree: HayneMLE creates the four models, and each model creates its two analyses
 * tagged with its own table type. The RunInclude flags on the analyses answer whether anything is
 * chosen to run and which display names to list. Serialization walks the tree through the same
 * lambda-based Serializer calls at every level.
 */
using System.ComponentModel.DataAnnotations;
using System.Windows;
using Solrotec.LossReserving.UI.ViewModel.DataProcessing;
using RVMService;
using Prism.Mvvm;

using Solrotec.LossReserving.UI.Common;
using CommonServiceLocator;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.ExcelBuilder;

using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// Container whose title label properties are plain stored values; unlike the VMBase versions,
    /// setting them raises no change notification.
    /// </summary>
    public class HayneMLE : ISpecialSerializer
    {
        /// <summary>
        /// Leaves BQ, CC, CL and HC null; they must be assigned before HasSelections or
        /// GetSelectedModels is called, because both read through them without null checks.
        /// </summary>
        public HayneMLE()
        {

        }

        /// <summary>
        /// Each model gets the shared segment and its own method table type, which it passes on to
        /// both of its analyses.
        /// </summary>
        public HayneMLE(Segment segment)
        {
            BQ = new HayneMLEModel(segment, TableExtension.eMethodTableTypes.HayneMLE_BQ);
            CC = new HayneMLEModel(segment, TableExtension.eMethodTableTypes.HayneMLE_CC);
            CL = new HayneMLEModel(segment, TableExtension.eMethodTableTypes.HayneMLE_CL);
            HC = new HayneMLEModel(segment, TableExtension.eMethodTableTypes.HayneMLE_HC);
        }

        
        public HayneMLEModel BQ { get; set; }
        public HayneMLEModel CC { get; set; }
        public HayneMLEModel CL { get; set; }
        public HayneMLEModel HC { get; set; }

        /// <summary>
        /// True as soon as any one of the eight Severity or Frequency analyses is flagged for
        /// inclusion; false only when all eight flags are off.
        /// </summary>
        public bool HasSelections()
        {
            return BQ.Severity.RunInclude || BQ.Frequency.RunInclude ||
                   CC.Severity.RunInclude || CC.Frequency.RunInclude ||
                   CL.Severity.RunInclude || CL.Frequency.RunInclude ||
                   HC.Severity.RunInclude || HC.Frequency.RunInclude;
        }

        #region ISpecialSerializer

        /// <summary>
        /// Asks the file for a serializer bound to this object and forwards its IsLoading flag to
        /// the overload below.
        /// </summary>
        public void Serialize(NovusFile file)
        {
            var serializer = file.GetSerializer(this);
            Serialize(serializer, file.IsLoading);
        }

        /// <summary>
        /// isLoading is not consulted; the same four calls run whether saving or loading, with
        /// nested models handled by their own Serialize.
        /// </summary>
        public void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => BQ);
            serializer.Serialize(() => CC);
            serializer.Serialize(() => CL);
            serializer.Serialize(() => HC);
        }

        #endregion


        #region -- ISupportTitles Interface - Support for double titles ----

        public string CompositeTitle { get; set; }

        /// <summary>
        /// Builds display names only for the BQ, CC and CL models, Frequency before Severity within
        /// each, so a run with only CL.Severity included yields a one-entry list.
        /// </summary>
        public StringList GetSelectedModels()
        {
            StringList ret = new StringList();

            // StringList's += appends one name per included analysis.
            if (BQ.Frequency.RunInclude) ret += "Berquist Sherman Frequency";
            if (BQ.Severity.RunInclude) ret += "Berquist Sherman Severity";

            if (CC.Frequency.RunInclude) ret += "Cape Cod Frequency";
            if (CC.Severity.RunInclude) ret += "Cape Cod Severity";

            if (CL.Frequency.RunInclude) ret += "Chain Ladder Frequency";
            if (CL.Severity.RunInclude) ret += "Chain Ladder Severity";

            return ret;
        }

        #endregion

        private string _leftTitleLabel = string.Empty;
        private string _centerTitleLabel = string.Empty;
        private string _rightTitleLabel = string.Empty;
        private double _titleFontSize = 11;

        public string LeftTitleLabel
        {
            get { return _leftTitleLabel; }
            set { _leftTitleLabel = value; }
        }

        public string CenterTitleLabel
        {
            get { return _centerTitleLabel; }
            set { _centerTitleLabel = value; }
        }

        public string RightTitleLabel
        {
            get { return _rightTitleLabel; }
            set { _rightTitleLabel = value; }
        }

        public double TitleFontSize
        {
            get { return _titleFontSize; }
            set { _titleFontSize = value; }
        }
    }


    /// <summary>
    /// Pairs a Severity and a Frequency analysis that share one method table type and differ only
    /// in the extended type tag.
    /// </summary>
    public class HayneMLEModel : ISpecialSerializer
    {
        public HayneMLEModel()
        {
        }

        /// <summary>
        /// tblType is the model's method table type; the second tag given to each analysis selects
        /// Severity or Frequency.
        /// </summary>
        public HayneMLEModel(Segment segment, TableExtension.eMethodTableTypes tblType)
        {
            Severity = new HayneMLEAnalysis(segment, tblType, TableExtension.eMethodTableTypesEx.Severity);
            Frequency = new HayneMLEAnalysis(segment, tblType, TableExtension.eMethodTableTypesEx.Frequency);
        }

        public HayneMLEAnalysis Severity { get; set; }
        public HayneMLEAnalysis Frequency { get; set; }


        #region ISpecialSerializer

        public void Serialize(NovusFile file)
        {
            var serializer = file.GetSerializer(this);
            Serialize(serializer, file.IsLoading);
        }

        /// <summary>
        /// isLoading is ignored; Severity is always handled before Frequency in both directions.
        /// </summary>
        public void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => Severity);
            serializer.Serialize(() => Frequency);
        }

        #endregion


    }
}
