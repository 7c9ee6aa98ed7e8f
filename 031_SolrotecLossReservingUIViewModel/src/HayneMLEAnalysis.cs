/*
 * Groups the result tables and graphs of one Hayne MLE analysis for a segment and keeps them
 * bindable and persistable. The segment constructor creates each child table and graph with the
 * same registration callback, which stamps this analysis's table types onto every table passed to
 * it and records it in a shared list. Setting ParameterResults forwards the new results to the
 * residual table, and every setter skips change notification while ObjectManager reports an
 * automation run. Serialize hands the children and the run flag to a file serializer through one
 * shared call sequence. DateHelper converts spreadsheet serial dates to bare years.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

using Prism.Mvvm;
using System.Runtime.Serialization;

using RVMService;

using Solrotec.LossReserving.UI.Common;
using Belnevan.Client.Common;

using Solrotec.LossReserving.UI.ViewModel.DataProcessing;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class HayneMLEAnalysis : BindableBase, ISpecialSerializer
    {
        private BasePlotData _plotData;
        private StandardExhibits _exhibitData;
        private ParameterResults _paramResults;
        private HeaderDates _dateHeaders;
        private bool _runInclude;
        /// <summary>
        /// Filled only by the registration callback built in the segment constructor, so it holds
        /// each table the children register with it. It stays empty when the parameterless
        /// constructor is used.
        /// </summary>
        private readonly List<Table> _childTables = new List<Table>();

        /// <summary>
        /// Leaves every child table and graph null. The null check on Residuals in the
        /// ParameterResults setter covers an object built this way.
        /// </summary>
        public HayneMLEAnalysis()
        {
        }

        public HayneMLEAnalysis(Segment segment, TableExtension.eMethodTableTypes tableType, TableExtension.eMethodTableTypesEx tableTypeEx)
        {
            TableType = tableType;
            TableTypeEx = tableTypeEx;

            // Each child receives this callback, so every table it registers gets this analysis's
            // TableType and TableTypeEx and is collected in _childTables.
            Action<Table> tblReg = (table) =>
            {
                table.TableType = tableType;
                table.TableTypeEx = tableTypeEx;
                _childTables.Add(table);
            };

            Residuals = new HayneResidualTable(segment, tblReg) ;
            UnpaidTable = new HayneUnpaidTable(segment, tblReg);
            UltimatesTable = new UltimatesTable(segment, tblReg);
            CashFlow = new HayneCashFlow(segment, tblReg);
            RunOff = new HayneRunOff(segment, tblReg);
            LossRatioTable = new HayneLossRatioTable(segment, tblReg);
            IncrementalsTriangle = new HayneIncrementalsTriangle(segment, tblReg);
            OutlierTable = new HayneOutlierTable(segment, tblReg);
            FitViewModel = new FitViewModel(segment, tblReg);

            // OutlierTable is created a few lines above and passed to the residual graph, so it
            // must exist before this line runs.
            ResidualsGraph = new HayneResidualGraph(segment, tblReg,OutlierTable);
            NormalityAndBoxPlot = new HayneNormalityAndBoxPlotGraph(segment, tblReg);
            UnpaidGraph = new HayneUnpaidGraph(segment, tblReg);
        }
        /// <summary>
        /// Accepts no key: the value is ignored and false is returned for every call.
        /// </summary>
        public bool SetValue(string key, object value)
        {
            return false;
        }

        public TableExtension.eMethodTableTypes TableType { get; private set; }
        public TableExtension.eMethodTableTypesEx TableTypeEx { get; private set; }

        public BasePlotData PlotData
        {
            get { return _plotData; }
            set 
            { 
                _plotData = value;
                // During automation runs the value is stored but bound views are not notified.
                if(!ObjectManager.isFromAutomation)
                    OnPropertyChanged(()=>PlotData);
            } 
        }

        public NormPlotData NormPlotData { get; set; }
        public BoxPlotData BoxPlotData { get; set; }

        public ParameterResults ParameterResults
        {
            get { return _paramResults; }
            set 
            {
                _paramResults = value;
                // Pushes the new results into the residual table so it refreshes from them.
                // Residuals is null on objects built with the parameterless constructor.
                if (Residuals != null)
                    Residuals.FreshenUp(value);
                if(!ObjectManager.isFromAutomation)
                    OnPropertyChanged(()=>ParameterResults);
            }
        }

        public StandardExhibits ExhibitData
        {
            get { return _exhibitData; }
            set 
            {
                _exhibitData = value;
                if (!ObjectManager.isFromAutomation)
                {
                    OnPropertyChanged(() => ExhibitData);
                    // UnpaidGrph reads the same _exhibitData field, so a change to ExhibitData
                    // must also raise a notification for UnpaidGrph.
                    OnPropertyChanged(() => UnpaidGrph);
                }
            }
        }

        public StandardExhibits UnpaidGrph
        {
            get
            {
                return _exhibitData;
            }
        }

        public HeaderDates DateHeaders
        {
            get { return _dateHeaders; }
            set { _dateHeaders = value; }
        }

        public HayneDataTransform DataTransform { get; set; }

        public bool RunInclude
        {
            get { return _runInclude; }
            set 
            {
                // Setting the same value again raises no notification.
                if (_runInclude != value)
                {
                    _runInclude = value;
                    if(!ObjectManager.isFromAutomation)
                        OnPropertyChanged(()=>RunInclude);
                }
            }
        }

        public HayneResidualTable Residuals { get; set; }
        public UnpaidTable UnpaidTable { get; set; }
        public UltimatesTable UltimatesTable { get; set; }
        public CashFlow CashFlow { get; set; }
        public RunOff RunOff { get; set; }
        public LossRatioTable LossRatioTable { get; set; }
        public IncrementalsTriangle IncrementalsTriangle { get; set; }
        public OutlierTable OutlierTable { get; set; }
        public FitViewModel FitViewModel { get; set; }

        public HayneResidualGraph ResidualsGraph { get; private set; }
        public HayneNormalityAndBoxPlotGraph NormalityAndBoxPlot { get; private set; }
        public HayneUnpaidGraph UnpaidGraph { get; private set; }

        #region --  ISpecialSerializer -------------

        /// <summary>
        /// Gets a serializer bound to this object and passes the file's loading flag to the
        /// overload below, which handles both saving and loading.
        /// </summary>
        public void Serialize(NovusFile file)
        {
            var serializer = file.GetSerializer(this);
            Serialize(serializer, file.IsLoading);
        }

        /// <summary>
        /// One call sequence serves both directions. isLoading is not read here, and DateHeaders,
        /// PlotData, ExhibitData and ParameterResults are not part of it.
        /// </summary>
        public void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => Residuals);
            serializer.Serialize(() => UnpaidGraph);
            serializer.Serialize(() => CashFlow);
            serializer.Serialize(() => RunOff);
            serializer.Serialize(() => LossRatioTable);
            serializer.Serialize(() => IncrementalsTriangle);
            serializer.Serialize(() => OutlierTable);
            serializer.Serialize(() => FitViewModel);

            serializer.Serialize(() => ResidualsGraph);
            serializer.Serialize(() => NormalityAndBoxPlot);
            serializer.Serialize(() => UnpaidGraph);
            serializer.Serialize(() => UltimatesTable);
            serializer.Serialize(() => RunInclude);

        }

        #endregion

    }

    public static class DateHelper
    {
        /// <summary>
        /// A null array gives null; otherwise each element goes through GetYearFromExcelSerial, so
        /// zeros stay zero.
        /// </summary>
        public static double[] ConvertFromSerialDates(double[] input)
        {
            if (input != null)
            {
                return input.Select(GetYearFromExcelSerial).ToArray();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Zero is returned unchanged as a no-date marker rather than being converted. Any other
        /// value is read as an OLE Automation date, so a serial for any day of a year gives that
        /// year as a double.
        /// </summary>
        public static double GetYearFromExcelSerial(double value)
        {
            if (value == 0) return value;

            return DateTime.FromOADate(value).Year;
        }
    }

    


    
}
