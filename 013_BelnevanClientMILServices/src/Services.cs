/*
 * Wraps one shared numerical runtime object behind the IComputationService calls for model
 * fitting, plot data, simulation and date labels. It can also dump each call's inputs and outputs
 * to XML and read such files back for replay. InitializeMatlabRuntime builds the runtime once on a
 * background task and records success in RVMReady. Each Execute method then runs under one static
 * lock, forwards its structs to the runtime, and the fit, graph and simulation methods copy inputs
 * and results into instance fields that the dump writers read when a datadump.txt file beside the
 * assembly names an output folder. A fit must run before ExecuteStandardGraphs on the same
 * instance when dumping, because the graph dump names its files from the settings the fit stored.
 * TestConsoleExecute loads a dumped input file, runs a fit and graphs or a simulation, and writes
 * the outputs to a test file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using System.Text;
using System.Linq;
using System.Threading;
using Belnevan.Client.Common.Interfaces;
using RVMService;
using SyvaLio;
using Belnevan.Client.Common;
using System.Threading.Tasks;
using System.Globalization;

namespace Belnevan.Client.MIL.Services
{
    /// <summary>
    /// Per-call state lives in instance fields, while the runtime object, its ready flag and the
    /// lock are static. All instances therefore share one runtime, and calls from any instance into
    /// it run one at a time.
    /// </summary>
    public class Services : IComputationService
    {
        /// <summary>
        /// Shared runtime object. It stays null until CreateRVMService succeeds, and it is set back
        /// to null when construction throws, so a later InitializeMatlabRuntime call sees null and
        /// starts another attempt.
        /// </summary>
        static IRVM RVMInterface = null;
        /// <summary>
        /// Mirrors whether RVMInterface was created and is assigned only in CreateRVMService. While
        /// it is false, the fit, graph and simulation methods return false with RTNotReady and
        /// never reach the runtime.
        /// </summary>
        public static bool RVMReady = false;
        /// <summary>
        /// Guards creation of the runtime and every Execute call into it. Monitor locks are
        /// re-entrant, so TestConsoleExecute can hold this lock while it calls the Execute methods,
        /// which take it again on the same thread without blocking.
        /// </summary>
        private static object _lock = new object();
        /// <summary>
        /// Each status out parameter starts as RTNotReady. It becomes RTReady when the runtime is
        /// called and RTError when the runtime object is null at call time.
        /// </summary>
        public enum RunTimeStatus { RTReady, RTNotReady, RTError }
        /// <summary>
        /// Selects the branch in TestConsoleExecute: which input reader is used, and whether a fit
        /// with graphs or a simulation is run.
        /// </summary>
        public enum TestType { HayneDiag, HayneSim, MackDiag }

        /// <summary>
        /// Set to true by TestConsoleExecute. While it is true, ExecuteStandardGraphs and
        /// ExecuteHayneMleSimulate write only the output dump and skip the input dump.
        /// </summary>
        private bool RunningInTestMode = false;

        /// <summary>
        /// Results of the last fit, assigned by ExecuteHayneMLEFit and ExecuteMackFit.
        /// ServiceOutputsToXML serializes them under the Results_ tags.
        /// </summary>
        ParameterResults Results;
        /// <summary>
        /// Exhibits of the last simulation, serialized by SimulationServiceOutputsToXML and rebuilt
        /// by FromXMLOutToPOCOSimulation.
        /// </summary>
        StandardExhibits Exhibits;
        /// <summary>
        /// The three plot structs below are assigned by ExecuteStandardGraphs and read by
        /// ServiceOutputsToXML when it writes the output dump.
        /// </summary>
        BasePlotData PlotData;
        NormPlotData NormPlotData;
        BoxPlotData BoxPlotData;
        HeaderDates Header;
        /// <summary>
        /// Segment data of the last graph or simulation call, or the data read from an input file.
        /// Both input dump writers read it, and dump file names start with its SegmentName.
        /// </summary>
        SegmentData Data;
        /// <summary>
        /// Fitted parameter set given to the last graph call or simulation, or read from an input
        /// file. It is serialized under the Parameters_ tags.
        /// </summary>
        ParameterResults Parameters;
        /// <summary>
        /// Model settings of the last simulation call. SimulationServiceInputsToXML writes them
        /// under the ParametersSimulation_ tags.
        /// </summary>
        Parameterization ParametersSimulation;
        /// <summary>
        /// Options of the last simulation call. They are written under the SimOptions_ tags and
        /// restored by SimulationInputsFromXML.
        /// </summary>
        SimulationOptions SimOptions;

        /// <summary>
        /// Model settings stored by the fit methods or read by ServiceInputsFromXML.
        /// ExecuteStandardGraphs builds its dump file names from Model and Analysis here. If no fit
        /// has run on this instance, that step throws when dumping, and the graph call reports the
        /// error and returns false.
        /// </summary>
        Parameterization parameterization;

        /// <summary>
        /// 0 when idle and 1 while an initialization is in flight. It is changed only through
        /// Interlocked.CompareExchange, so two threads cannot both start building a runtime.
        /// </summary>
        private static int _initializing = 0;

        /// <summary>
        /// Starts building the runtime without blocking the caller. The outcome is reported through
        /// the optional callback, which receives the value of RVMReady.
        /// </summary>
        public static void InitializeMatlabRuntime(Action<bool> initCompletedCallback)
        {
            // CompareExchange returns the previous value. A result of 1 means another call is
            // already initializing, so this call returns at once and its callback is never
            // invoked.
            if (Interlocked.CompareExchange(ref _initializing, 1, 0) == 1) return;
            lock (_lock)
            {

                // The runtime already exists. This branch clears the flag this call just set and
                // invokes the callback right away on the caller's thread with the stored
                // readiness.
                if (RVMInterface != null)
                {
                    Interlocked.CompareExchange(ref _initializing, 0, 1);
                    if (initCompletedCallback != null) initCompletedCallback(RVMReady);
                    return;
                }

                // Creation runs on a separate task. Its own lock call waits until this method
                // leaves the lock, and it is that task, not this method, that clears _initializing
                // afterwards.
                var created = Task.Factory.StartNew(CreateRVMService);

                // The continuation runs once the task has finished, whether creation succeeded or
                // failed, and passes the RVMReady value CreateRVMService has just set.
                if (initCompletedCallback != null)
                    created.ContinueWith((t) => initCompletedCallback(RVMReady));


            }
        }

        /// <summary>
        /// Builds the runtime object under the lock, reports construction failures, then publishes
        /// RVMReady and clears the initializing flag, in that order.
        /// </summary>
        private static void CreateRVMService()
        {
            lock (_lock)
            {

                try
                {
                    RVMInterface = new LossReservingIRVM.LossReservingIRVM();

                }
                catch (Exception ex)
                {
                    // A construction failure is reported to the console channel and leaves the
                    // runtime null. Readiness then becomes false, and a later
                    // InitializeMatlabRuntime call will try again.
                    ErrorHandler.Report("Failed to start Matlab runtime - ", ex, ErrorHandler.ReportType.ConsoleALL);
                    RVMInterface = null;
                }

                // Readiness is derived from the object itself. It is set before the flag is
                // cleared, so a new initializer and the continuation both see the final value.
                RVMReady = RVMInterface != null;
                Interlocked.CompareExchange(ref _initializing, 0, 1);
            }
        }

        /// <summary>
        /// Forwards a raw XML request and a configuration string to the runtime and returns its
        /// reply text. It needs a completed initialization and does not take _lock.
        /// </summary>
        public static string RunService(string xmlData, string config)
        {
            return RVMInterface.RunService(xmlData, config);
        }

        /// <summary>
        /// Asks the runtime's EchoFields service for its version. It returns the placeholder text
        /// when the runtime is missing, when the call or parsing throws, or when the reply lacks
        /// exactly one version element.
        /// </summary>
        public static string GetRuntimeVersion()
        {
            lock (_lock)
            {


                // Placeholder returned on every path that does not find a single version element.
                string ver = "?.?.?.?";

                try
                {
                    if (RVMInterface != null)
                    {
                        // The shared configuration template carries a _SERVICENAME_ placeholder.
                        // Substituting EchoFields directs this request to that service.
                        string config = Belnevan.Client.Common.MatlabConfiguration.MatlabConfigXML.Replace(
                            "_SERVICENAME_", "EchoFields");
                        // The request is a fixed slash-separated list of names. Only the version
                        // element of the reply is used.
                        string verString = RVMInterface.RunService("Anna/Ben/Carl/" +
                                                                              "Dora/Emil/Fay/Gus/Hal", config);


                        // The reply is parsed as XML. Malformed text throws, and the empty catch
                        // below turns that into the placeholder result.
                        System.Xml.XmlDocument d = new System.Xml.XmlDocument();
                        d.LoadXml(verString);

                        var verEl = d.GetElementsByTagName("RVMServiceVersion");
                        // Exactly one RVMServiceVersion element is required. If there are none or
                        // several, the placeholder is kept.
                        if (verEl != null && verEl.Count == 1)
                            ver = verEl[0].InnerText;
                    }

                }
                catch (Exception)
                {
                    //just return the ?.?.?.? dummy version.
                }

                return ver;
            }
        }

        /// <summary>
        /// Runs the runtime's MleFit on the segment data and settings and returns the runtime's
        /// status flag. Results and settings are kept in fields for ExecuteStandardGraphs and the
        /// dump writers.
        /// </summary>
        public bool ExecuteHayneMLEFit(out ParameterResults Results, out string StatusMessage,
                                       SegmentData Data,
                                       Parameterization Parameters, out RunTimeStatus RTStatus)
        {
            lock (_lock)
            {
                // Out values get defaults first, so the early not-ready return and the catch both
                // leave them assigned: an empty ParameterResults, an empty message and RTNotReady.
                RTStatus = RunTimeStatus.RTNotReady;
                Results = new ParameterResults();
                StatusMessage = string.Empty;

                try
                {
                    // Runtime not ready: the method returns false with RTNotReady and leaves the
                    // stored fields unchanged.
                    if (!RVMReady)
                        return false;

                    // Preset failure status. If the runtime object is null, the method returns
                    // this false flag with RTError, and StatusMessage stays empty.
                    RVMStatus rvmStatus = new RVMStatus() { StatusMessage = "Runtime interface is null", StatusFlag = false };

                    if (RVMInterface != null)
                    {
                        // MleFit overwrites both the status and Results. Its StatusFlag becomes
                        // the return value, and its message is passed through as StatusMessage.
                        RVMInterface.MleFit(out rvmStatus, out Results, Data, Parameters);
                        StatusMessage = rvmStatus.StatusMessage;
                        // RTReady is set only after MleFit returns. If the runtime throws,
                        // RTStatus therefore stays at RTNotReady.
                        RTStatus = RunTimeStatus.RTReady;
                    }
                    else
                        RTStatus = RunTimeStatus.RTError;

                    // These are stored even when the fit reports failure, so a following graph
                    // call and the dumps see this attempt's output and settings.
                    this.Results = Results;
                    this.parameterization = Parameters;
                    return rvmStatus.StatusFlag;
                }
                catch (Exception ex)
                {
                    // Exceptions are reported to the console channel and turned into a false
                    // return below.
                    ErrorHandler.Report("Local service HayneMLEFit failed", ex, ErrorHandler.ReportType.ConsoleALL);
                }

                return false;
            }
        }

        /// <summary>
        /// Computes the three plot structs from fitted parameters and segment data, then writes
        /// diagnostic dumps if datadump.txt exists. fromProcess only labels the dump file names,
        /// and its default is HayneMLEFit.
        /// </summary>
        public bool ExecuteStandardGraphs
            (out BasePlotData PlotData, out NormPlotData NormPlotData, out BoxPlotData BoxPlotData,
                                SegmentData Data, ParameterResults Parameters,
                                out RunTimeStatus RTStatus, string fromProcess="HayneMLEFit")
        {
            lock (_lock)
            {
                // Out values get defaults first, so every return path leaves them assigned: fresh
                // plot structs and RTNotReady.
                RTStatus = RunTimeStatus.RTNotReady;
                PlotData = new BasePlotData();
                NormPlotData = new NormPlotData();
                BoxPlotData = new BoxPlotData();

                // These are stored before the readiness check, so the fields change even when the
                // call returns false straight away.
                this.Data = Data;
                this.Parameters = Parameters;
                try
                {
                    if (!RVMReady)
                        return false;


                    // RTReady is set before calcBaseGraph is called. Unlike the fit methods, a
                    // runtime exception therefore still leaves RTReady in the out value.
                    if (RVMInterface != null && RVMReady)
                    {
                        RTStatus = RunTimeStatus.RTReady;
                        RVMInterface.calcBaseGraph(out PlotData, out NormPlotData, out BoxPlotData,
                                                           Parameters, Data);

                    }
                    else
                        RTStatus = RunTimeStatus.RTError;

                    // Stored for ServiceOutputsToXML, which reads these fields rather than the out
                    // parameters.
                    this.PlotData = PlotData;
                    this.NormPlotData = NormPlotData;
                    this.BoxPlotData = BoxPlotData;

                    string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase) + "\\datadump.txt";
                    if (path.IndexOf("file:\\") != -1)
                    {
                        path = path.Replace("file:\\", "");
                    }
                    // Dumping only happens when datadump.txt sits beside the assembly. Without it,
                    // the method returns right after computing the plots.
                    if (File.Exists(path))
                    {
                        // The first line of datadump.txt is taken as the dump folder. An empty
                        // file gives an empty root and skips dumping.
                        string rootPath = getRootPath(path);
                        if (!string.IsNullOrEmpty(rootPath))
                        {
                            // Slashes become backslashes and a trailing backslash is added so file
                            // names can be appended directly. For example, C:/dumps becomes
                            // C:\dumps\.
                            rootPath = rootPath.Replace('/', '\\');
                            if (!rootPath.EndsWith("\\")) rootPath += "\\";
                            DirectoryInfo dinfo = new DirectoryInfo(rootPath);
                            // The folder is created on demand, including any missing parent
                            // folders.
                            if (!dinfo.Exists) dinfo.Create();
                            // Names join the segment name, fromProcess, the stored Model and the
                            // Analysis value cast to AnalysisType. For segment Motor and
                            // fromProcess MackFit, the input name starts Motor_MackFit_ and ends
                            // with the enum name and _diag_xmlin.xml.
                            string inDumpXML = Data.SegmentName + "_" + fromProcess + "_" + parameterization.Model + "_" + ((RVMService.AnalysisType)parameterization.Analysis).ToString() + "_diag_xmlin.xml";
                            string outDumpXML = Data.SegmentName + "_" + fromProcess + "_" + parameterization.Model + "_" + ((RVMService.AnalysisType)parameterization.Analysis).ToString() + "_diag_xmlout.xml";
                            // In test mode, only the output dump is written here.
                            if (!RunningInTestMode) ServiceInputsToXML(rootPath + inDumpXML);
                            ServiceOutputsToXML(rootPath + outDumpXML);
                        }
                    }

                    // A true result means only that no exception occurred. RTStatus tells whether
                    // calcBaseGraph actually ran.
                    return true;
                }
                catch (Exception ex)
                {
                    ErrorHandler.Report("Local service HayneMLESimulation failed", ex, ErrorHandler.ReportType.ConsoleALL);
                }

                return false;
            }
        }

        /// <summary>
        /// Runs the runtime's MleSimulate from fitted results, model settings and simulation
        /// options. It returns the runtime's status flag and writes simulation dumps if
        /// datadump.txt exists.
        /// </summary>
        public bool ExecuteHayneMleSimulate(out StandardExhibits Exhibits, out string StatusMessage,
                                            out RunTimeStatus RTStatus,
                                            SegmentData Data, Parameterization Parameters, SimulationOptions SimOptions, ParameterResults ParameterResults)
        {
            lock (_lock)
            {
                // Out values get defaults first: an empty StandardExhibits, an empty message and
                // RTNotReady.
                RTStatus = RunTimeStatus.RTNotReady;
                Exhibits = new StandardExhibits();
                StatusMessage = string.Empty;
                try
                {
                    if (!RVMReady)
                        return false;

                    // Preset failure status. If the runtime object is null, the method returns
                    // this false flag with RTError.
                    RVMStatus rvmStatus = new RVMStatus();
                    rvmStatus.StatusMessage = "Runtime interface is null";
                    rvmStatus.StatusFlag = false;

                    // RVMReady was checked just above, so only a null runtime object reaches the
                    // RTError branch.
                    if (RVMInterface != null && RVMReady)
                    {
                        RTStatus = RunTimeStatus.RTReady;
                        // The fitted ParameterResults argument comes first, then the data, the
                        // settings and the options. Exhibits and the status are both overwritten
                        // by the runtime.
                        RVMInterface.MleSimulate(out rvmStatus, out Exhibits, ParameterResults, Data, Parameters, SimOptions);
                        StatusMessage = rvmStatus.StatusMessage;
                    }
                    else
                        RTStatus = RunTimeStatus.RTError;

                    // The same datadump.txt lookup as in ExecuteStandardGraphs: the file:\ prefix
                    // left by the CodeBase URI is stripped.
                    string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase) + "\\datadump.txt";
                    if (path.IndexOf("file:\\") != -1)
                    {
                        path = path.Replace("file:\\", "");
                    }

                    // Fields are filled before the dump check, because the simulation dump writers
                    // read only fields and never the method's arguments.
                    this.Exhibits = Exhibits;
                    this.Data = Data;
                    // The fitted results become the Parameters field, and the settings argument
                    // becomes ParametersSimulation. The dumps keep the two apart under different
                    // tag prefixes.
                    this.Parameters = ParameterResults;
                    this.ParametersSimulation = Parameters;
                    this.SimOptions = SimOptions;

                    if (File.Exists(path))
                    {
                        string rootPath = getRootPath(path);
                        if (!string.IsNullOrEmpty(rootPath))
                        {
                            rootPath = rootPath.Replace('/', '\\');
                            if (!rootPath.EndsWith("\\")) rootPath += "\\";
                            DirectoryInfo dinfo = new DirectoryInfo(rootPath);
                            if (!dinfo.Exists) dinfo.Create();
                            // File names here use the settings argument of this call rather than
                            // the field a fit stored, and they end in _simulation_xmlin.xml or
                            // _simulation_xmlout.xml. For segment Motor, the name starts
                            // Motor_HayneMleSimulate_.
                            string inDumpXML = Data.SegmentName + "_HayneMleSimulate_" + Parameters.Model + "_" + ((RVMService.AnalysisType)Parameters.Analysis).ToString() + "_simulation_xmlin.xml";
                            string outDumpXML = Data.SegmentName + "_HayneMleSimulate_" + Parameters.Model + "_" + ((RVMService.AnalysisType)Parameters.Analysis).ToString() + "_simulation_xmlout.xml";
                            if (!RunningInTestMode) SimulationServiceInputsToXML(rootPath + inDumpXML);
                            SimulationServiceOutputsToXML(rootPath + outDumpXML);
                        }
                    }

                    // Unlike ExecuteStandardGraphs, the result is the runtime's status flag. It is
                    // false when the runtime object was null.
                    return rvmStatus.StatusFlag;
                }
                catch (Exception ex)
                {
                    ErrorHandler.Report("Local service HayneMLESimulation failed", ex, ErrorHandler.ReportType.ConsoleALL);
                }

                return false;
            }
        }

        /// <summary>
        /// Asks the runtime for the segment's header dates. It checks only that the runtime object
        /// exists, not RVMReady, and on any failure returns false with placeholder headers.
        /// </summary>
        public bool ExecuteLabels(out HeaderDates headers, SegmentData Data, out RunTimeStatus RTStatus)
        {
            lock (_lock)
            {
                RTStatus = RunTimeStatus.RTNotReady;
                try
                {
                    if (RVMInterface != null)
                    {
                        RTStatus = RunTimeStatus.RTReady;
                        // On success, the runtime's object is returned as is, and the method exits
                        // before the placeholders below are built.
                        headers = RVMInterface.setDates(Data);
                        return true;
                    }
                    else
                        RTStatus = RunTimeStatus.RTError;
                }
                catch
                {

                }

                // Placeholder headers are used after a null runtime or any exception: AsOfDate is
                // Unknown, the format string is G, and the arrays are empty rather than null.
                headers = new HeaderDates() { AsOfDate = "Unknown", DateTimeFormat = "G", AccCal = new double[0][] };
                // The chained assignment gives all five date fields the same zero-length array
                // instance.
                headers.AccDate = headers.CalDate = headers.CshDate = headers.DevDate = headers.RunDate = new double[0];

                return false;
            }
        }

        /// <summary>
        /// Same flow as ExecuteHayneMLEFit, but it calls the runtime's MackFit. It also stores
        /// Results and parameterization for the graph call and the dumps.
        /// </summary>
        public bool ExecuteMackFit(out ParameterResults Results, out string StatusMessage,
                                      SegmentData Data,
                                      Parameterization Parameters, out RunTimeStatus RTStatus)
        {
            lock (_lock)
            {
                RTStatus = RunTimeStatus.RTNotReady;
                Results = new ParameterResults();
                StatusMessage = string.Empty;
                try
                {
                    // Runtime not ready: the method returns false with RTNotReady and leaves the
                    // stored fields unchanged.
                    if (!RVMReady)
                        return false;

                    RVMStatus rvmStatus = new RVMStatus() { StatusMessage = "Runtime interface is null", StatusFlag = false };

                    if (RVMInterface != null)
                    {
                        RVMInterface.MackFit(out rvmStatus, out Results, Data, Parameters);
                        StatusMessage = rvmStatus.StatusMessage;
                        // RTReady is set only after MackFit returns. A runtime exception therefore
                        // leaves RTStatus at RTNotReady and is reported below.
                        RTStatus = RunTimeStatus.RTReady;
                    }
                    else
                        RTStatus = RunTimeStatus.RTError;

                    // Stored even when the status flag is false, so ExecuteStandardGraphs can name
                    // its dump files after this fit's settings.
                    this.Results = Results;
                    this.parameterization = Parameters;
                    return rvmStatus.StatusFlag;
                }
                catch (Exception ex)
                {
                    ErrorHandler.Report("Local service MackFit failed", ex, ErrorHandler.ReportType.ConsoleALL);
                }

                return false;
            }
        }

        #region Dump data to XML

        /// <summary>
        /// Serializes the Exhibits field into one flat element per member, named Exhibits_ plus the
        /// member name, under an &lt;xml&gt; root. FromXMLOutToPOCOSimulation reads the same tag
        /// names back, so any rename must happen in both places.
        /// </summary>
        private void SimulationServiceOutputsToXML(string filename)
        {
            try
            {
                // The writer replaces any existing file. Any exception, such as a null member, is
                // swallowed, so a failed dump never fails the calling service method.
                StreamWriter wr = new StreamWriter(filename);
                StringBuilder sb = new StringBuilder();
                // All text is built in memory and written in a single Write call at the end.
                sb.Append("<xml>");
                sb.Append("<Exhibits_CashFlowsStats>");
                // Two-dimensional members use rows separated by ';' and columns by ','.
                // One-dimensional members are comma lists, as the two helper overloads below
                // produce.
                getMultiDimArrayData(Exhibits.CashFlowsStats, ref sb);
                sb.Append("</Exhibits_CashFlowsStats>");
                sb.Append("<Exhibits_CashFlowsStatsTotal>");
                getArrayData(Exhibits.CashFlowsStatsTotal, ref sb);
                sb.Append("</Exhibits_CashFlowsStatsTotal>");
                sb.Append("<Exhibits_HistFreq>");
                getArrayData(Exhibits.HistFreq, ref sb);
                sb.Append("</Exhibits_HistFreq>");
                sb.Append("<Exhibits_HistX>");
                getArrayData(Exhibits.HistX, ref sb);
                sb.Append("</Exhibits_HistX>");
                sb.Append("<Exhibits_KernDensity>");
                getArrayData(Exhibits.KernDensity, ref sb);
                sb.Append("</Exhibits_KernDensity>");
                sb.Append("<Exhibits_LossRatioStats>");
                getMultiDimArrayData(Exhibits.LossRatioStats, ref sb);
                sb.Append("</Exhibits_LossRatioStats>");
                sb.Append("<Exhibits_LossRatioStatsTotal>");
                getArrayData(Exhibits.LossRatioStatsTotal, ref sb);
                sb.Append("</Exhibits_LossRatioStatsTotal>");
                sb.Append("<Exhibits_MeanIncRec>");
                getMultiDimArrayData(Exhibits.MeanIncRec, ref sb);
                sb.Append("</Exhibits_MeanIncRec>");
                sb.Append("<Exhibits_MeanIncRecSqr>");
                getMultiDimArrayData(Exhibits.MeanIncRecSqr, ref sb);
                sb.Append("</Exhibits_MeanIncRecSqr>");
                sb.Append("<Exhibits_ReservesStats>");
                getMultiDimArrayData(Exhibits.ReservesStats, ref sb);
                sb.Append("</Exhibits_ReservesStats>");
                sb.Append("<Exhibits_ReservesStatsTotal>");
                getArrayData(Exhibits.ReservesStatsTotal, ref sb);
                sb.Append("</Exhibits_ReservesStatsTotal>");
                sb.Append("<Exhibits_RunoffStats>");
                getMultiDimArrayData(Exhibits.RunoffStats, ref sb);
                sb.Append("</Exhibits_RunoffStats>");
                sb.Append("<Exhibits_RunoffStatsTotal>");
                getArrayData(Exhibits.RunoffStatsTotal, ref sb);
                sb.Append("</Exhibits_RunoffStatsTotal>");
                sb.Append("<Exhibits_TVaR>");
                getMultiDimArrayData(Exhibits.TVaR, ref sb);
                sb.Append("</Exhibits_TVaR>");
                sb.Append("<Exhibits_Ultimate>");
                getArrayData(Exhibits.Ultimate, ref sb);
                sb.Append("</Exhibits_Ultimate>");
                sb.Append("<Exhibits_UltimateStats>");
                getMultiDimArrayData(Exhibits.UltimateStats, ref sb);
                sb.Append("</Exhibits_UltimateStats>");
                sb.Append("<Exhibits_UltimateStatsTotal>");
                getArrayData(Exhibits.UltimateStatsTotal, ref sb);
                sb.Append("</Exhibits_UltimateStatsTotal>");
                sb.Append("<Exhibits_UnpaidPercentiles>");
                getMultiDimArrayData(Exhibits.UnpaidPercentiles, ref sb);
                sb.Append("</Exhibits_UnpaidPercentiles>");
                sb.Append("</xml>");
                wr.Write(sb.ToString());
                wr.Close();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Rebuilds the Exhibits field from a file written by SimulationServiceOutputsToXML. Each
        /// missing tag yields a one-element zero array, and a load or parse error is swallowed,
        /// leaving Exhibits only partly filled.
        /// </summary>
        private void FromXMLOutToPOCOSimulation(string filename)
        {
            try
            {
                XDocument xdoc = XDocument.Load(filename);
                // A fresh instance is created first, so members absent from the file do not keep
                // values from an earlier run.
                Exhibits = new StandardExhibits();
                getMultiDimArrayFromXML(xdoc, "Exhibits_CashFlowsStats", ref Exhibits.CashFlowsStats);
                getArrayfromXML(xdoc, "Exhibits_CashFlowsStatsTotal", ref Exhibits.CashFlowsStatsTotal);
                getArrayfromXML(xdoc, "Exhibits_HistFreq", ref Exhibits.HistFreq);
                getArrayfromXML(xdoc, "Exhibits_HistX", ref Exhibits.HistX);
                getArrayfromXML(xdoc, "Exhibits_KernDensity", ref Exhibits.KernDensity);
                getMultiDimArrayFromXML(xdoc, "Exhibits_LossRatioStats", ref Exhibits.LossRatioStats);
                getArrayfromXML(xdoc, "Exhibits_LossRatioStatsTotal", ref Exhibits.LossRatioStatsTotal);
                getMultiDimArrayFromXML(xdoc, "Exhibits_MeanIncRec", ref Exhibits.MeanIncRec);
                getMultiDimArrayFromXML(xdoc, "Exhibits_MeanIncRecSqr", ref Exhibits.MeanIncRecSqr);
                getMultiDimArrayFromXML(xdoc, "Exhibits_ReservesStats", ref Exhibits.ReservesStats);
                getArrayfromXML(xdoc, "Exhibits_ReservesStatsTotal", ref Exhibits.ReservesStatsTotal);
                getMultiDimArrayFromXML(xdoc, "Exhibits_RunoffStats", ref Exhibits.RunoffStats);
                getArrayfromXML(xdoc, "Exhibits_RunoffStatsTotal", ref Exhibits.RunoffStatsTotal);
                getMultiDimArrayFromXML(xdoc, "Exhibits_TVaR", ref Exhibits.TVaR);
                getArrayfromXML(xdoc, "Exhibits_Ultimate", ref Exhibits.Ultimate);
                getMultiDimArrayFromXML(xdoc, "Exhibits_UltimateStats", ref Exhibits.UltimateStats);
                getArrayfromXML(xdoc, "Exhibits_UltimateStatsTotal", ref Exhibits.UltimateStatsTotal);
                getMultiDimArrayFromXML(xdoc, "Exhibits_UnpaidPercentiles", ref Exhibits.UnpaidPercentiles);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Writes the plot data and fit results. Scalars are written with their invariant ToString
        /// text, and arrays use ',' and ';' separators.
        /// </summary>
        private void ServiceOutputsToXML(string filename)
        {
            // Reads the PlotData, NormPlotData, BoxPlotData and Results fields, so
            // ExecuteStandardGraphs and a fit must both have filled them. A null field throws, and
            // the empty catch drops the dump.
            try
            {
                StreamWriter wr = new StreamWriter(filename);
                StringBuilder sb = new StringBuilder();
                sb.Append("<xml>");
                sb.Append("<PlotData_CalrPer>");
                getArrayData(PlotData.CalrPer, ref sb);
                sb.Append("</PlotData_CalrPer>");
                sb.Append("<PlotData_DevlPer>");
                getArrayData(PlotData.DevlPer, ref sb);
                sb.Append("</PlotData_DevlPer>");
                sb.Append("<PlotData_ExpoPer>");
                getArrayData(PlotData.ExpoPer, ref sb);
                sb.Append("</PlotData_ExpoPer>");
                sb.Append("<PlotData_MeanResidCalr>");
                getArrayData(PlotData.MeanResidCalr, ref sb);
                sb.Append("</PlotData_MeanResidCalr>");
                sb.Append("<PlotData_MeanResidDevl>");
                getArrayData(PlotData.MeanResidDevl, ref sb);
                sb.Append("</PlotData_MeanResidDevl>");
                sb.Append("<PlotData_MeanResidExpo>");
                getArrayData(PlotData.MeanResidExpo, ref sb);
                sb.Append("</PlotData_MeanResidExpo>");
                sb.Append("<PlotData_PredIncTri>");
                getArrayData(PlotData.PredIncTri, ref sb);
                sb.Append("</PlotData_PredIncTri>");
                sb.Append("<PlotData_Residuals>");
                getArrayData(PlotData.Residuals, ref sb);
                sb.Append("</PlotData_Residuals>");
                sb.Append("<NormPlotData_Line1>");
                getArrayData(NormPlotData.Line1, ref sb);
                sb.Append("</NormPlotData_Line1>");
                sb.Append("<NormPlotData_Line2>");
                getArrayData(NormPlotData.Line2, ref sb);
                sb.Append("</NormPlotData_Line2>");
                sb.Append("<NormPlotData_LineX>");
                getArrayData(NormPlotData.LineX, ref sb);
                sb.Append("</NormPlotData_LineX>");
                sb.Append("<NormPlotData_LineY>");
                getArrayData(NormPlotData.LineY, ref sb);
                sb.Append("</NormPlotData_LineY>");
                sb.Append("<NormPlotData_PValue>");
                sb.Append(NormPlotData.PValue.ToString(CultureInfo.InvariantCulture));
                sb.Append("</NormPlotData_PValue>");
                sb.Append("<NormPlotData_RSqr>");
                sb.Append(NormPlotData.RSqr.ToString(CultureInfo.InvariantCulture));
                sb.Append("</NormPlotData_RSqr>");
                sb.Append("<NormPlotData_N>");
                sb.Append(NormPlotData.N.ToString(CultureInfo.InvariantCulture));
                sb.Append("</NormPlotData_N>");
                sb.Append("<BoxPlotData_OutlierList>");
                // BoxPlotData members go through the two-dimensional writer and come back through
                // getMultiDimArrayFromXML under the same tag names.
                getMultiDimArrayData(BoxPlotData.OutlierList, ref sb);
                sb.Append("</BoxPlotData_OutlierList>");
                sb.Append("<BoxPlotData_PlotInfo>");
                getMultiDimArrayData(BoxPlotData.PlotInfo, ref sb);
                sb.Append("</BoxPlotData_PlotInfo>");
                sb.Append("<Results_A2A>");
                getArrayData(Results.A2A, ref sb);
                sb.Append("</Results_A2A>");
                sb.Append("<Results_Covariance>");
                getMultiDimArrayData(Results.Covariance, ref sb);
                sb.Append("</Results_Covariance>");
                sb.Append("<Results_CumTriAdj>");
                getMultiDimArrayData(Results.CumTriAdj, ref sb);
                sb.Append("</Results_CumTriAdj>");
                sb.Append("<Results_IncTriAdj>");
                getMultiDimArrayData(Results.IncTriAdj, ref sb);
                sb.Append("</Results_IncTriAdj>");
                sb.Append("<Results_LinkRatios>");
                getMultiDimArrayData(Results.LinkRatios, ref sb);
                sb.Append("</Results_LinkRatios>");
                sb.Append("<Results_PredIncTri>");
                getMultiDimArrayData(Results.PredIncTri, ref sb);
                sb.Append("</Results_PredIncTri>");
                sb.Append("<Results_PredIncVar>");
                getMultiDimArrayData(Results.PredIncVar, ref sb);
                sb.Append("</Results_PredIncVar>");
                sb.Append("<Results_RelativeRange>");
                getArrayData(Results.RelativeRange, ref sb);
                sb.Append("</Results_RelativeRange>");
                sb.Append("<Results_RelativeStDev>");
                getArrayData(Results.RelativeStDev, ref sb);
                sb.Append("</Results_RelativeStDev>");
                sb.Append("<Results_Residuals>");
                getMultiDimArrayData(Results.Residuals, ref sb);
                sb.Append("</Results_Residuals>");
                sb.Append("<Results_StDevA2ADataO>");
                getArrayData(Results.StDevA2ADataO, ref sb);
                sb.Append("</Results_StDevA2ADataO>");
                sb.Append("<Results_Aic>");
                sb.Append(Results.Aic.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Results_Aic>");
                sb.Append("<Results_Bic>");
                sb.Append(Results.Bic.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Results_Bic>");
                sb.Append("<Results_Mu>");
                sb.Append(Results.Mu.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Results_Mu>");
                sb.Append("<Results_Sigma>");
                sb.Append(Results.Sigma.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Results_Sigma>");
                sb.Append("<Results_DOF>");
                // DoF is written under the tag Results_DOF, and FromXMLOutToPOCO reads that same
                // spelling. The input files use Parameters_DoF instead.
                sb.Append(Results.DoF.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Results_DOF>");
                sb.Append("<Results_ExtrapCumMean>");
                getArrayData(Results.ExtrapCumMean, ref sb);
                sb.Append("</Results_ExtrapCumMean>");
                sb.Append("<Results_ExtrapExtMean>");
                getArrayData(Results.ExtrapExtMean, ref sb);
                sb.Append("</Results_ExtrapExtMean>");
                sb.Append("<Results_ModelAic>");
                sb.Append(Results.ModelAic.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Results_ModelAic>");
                sb.Append("<Results_ModelBic>");
                sb.Append(Results.ModelBic.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Results_ModelBic>");
                sb.Append("<Results_N>");
                sb.Append(Results.N.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Results_N>");
                sb.Append("<Results_ScaleParameter>");
                sb.Append(Results.ScaleParameter.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Results_ScaleParameter>");
                sb.Append("</xml>");
                wr.Write(sb.ToString());
                wr.Close();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Reads a file written by ServiceOutputsToXML back into the PlotData, NormPlotData,
        /// BoxPlotData and Results fields, creating fresh instances for each.
        /// </summary>
        private void FromXMLOutToPOCO(string filename)
        {
            try
            {
                XDocument xdoc = XDocument.Load(filename);
                // CalrPer is read inline with First(), so unlike the helper readers a missing
                // element throws here. The catch then leaves every later field unread.
                string[] values = xdoc.Root.Elements("PlotData_CalrPer").Select(el => el).First().Value.Split(',');
                PlotData = new BasePlotData();
                // The split gives one entry per comma. For example, text 1,2,3 gives a
                // three-element array 1, 2, 3.
                PlotData.CalrPer = new double[values.Length];
                for (int i = 0; i < values.Length; i++) PlotData.CalrPer[i] = NovusTypeConversions.N_ToDouble(values[i]);
                getArrayfromXML(xdoc, "PlotData_DevlPer", ref PlotData.DevlPer);
                getArrayfromXML(xdoc, "PlotData_ExpoPer", ref PlotData.ExpoPer);
                getArrayfromXML(xdoc, "PlotData_MeanResidCalr", ref PlotData.MeanResidCalr);
                getArrayfromXML(xdoc, "PlotData_MeanResidDevl", ref PlotData.MeanResidDevl);
                getArrayfromXML(xdoc, "PlotData_MeanResidExpo", ref PlotData.MeanResidExpo);
                getArrayfromXML(xdoc, "PlotData_PredIncTri", ref PlotData.PredIncTri);
                getArrayfromXML(xdoc, "PlotData_Residuals", ref PlotData.Residuals);
                NormPlotData = new NormPlotData();
                getArrayfromXML(xdoc, "NormPlotData_Line1", ref NormPlotData.Line1);
                getArrayfromXML(xdoc, "NormPlotData_Line2", ref NormPlotData.Line2);
                getArrayfromXML(xdoc, "NormPlotData_LineX", ref NormPlotData.LineX);
                getArrayfromXML(xdoc, "NormPlotData_LineY", ref NormPlotData.LineY);
                // Scalar values come back through the getValueFromXML overload that matches the
                // member's type. A missing element gives 0 or an empty string.
                getValueFromXML(xdoc, "NormPlotData_PValue", ref NormPlotData.PValue);
                getValueFromXML(xdoc, "NormPlotData_RSqr", ref NormPlotData.RSqr);
                getValueFromXML(xdoc, "NormPlotData_N", ref NormPlotData.N);
                BoxPlotData = new BoxPlotData();
                getMultiDimArrayFromXML(xdoc, "BoxPlotData_OutlierList", ref BoxPlotData.OutlierList);
                getMultiDimArrayFromXML(xdoc, "BoxPlotData_PlotInfo", ref BoxPlotData.PlotInfo);
                Results = new ParameterResults();
                getArrayfromXML(xdoc, "Results_A2A", ref Results.A2A);
                getArrayfromXML(xdoc, "Results_RelativeRange", ref Results.RelativeRange);
                getArrayfromXML(xdoc, "Results_RelativeStDev", ref Results.RelativeStDev);
                getArrayfromXML(xdoc, "Results_StDevA2ADataO", ref Results.StDevA2ADataO);
                getMultiDimArrayFromXML(xdoc, "Results_Covariance", ref Results.Covariance);
                getMultiDimArrayFromXML(xdoc, "Results_CumTriAdj", ref Results.CumTriAdj);
                getMultiDimArrayFromXML(xdoc, "Results_IncTriAdj", ref Results.IncTriAdj);
                getMultiDimArrayFromXML(xdoc, "Results_LinkRatios", ref Results.LinkRatios);
                getMultiDimArrayFromXML(xdoc, "Results_PredIncTri", ref Results.PredIncTri);
                getMultiDimArrayFromXML(xdoc, "Results_PredIncVar", ref Results.PredIncVar);
                getMultiDimArrayFromXML(xdoc, "Results_Residuals", ref Results.Residuals);
                getValueFromXML(xdoc, "Results_Aic", ref Results.Aic);
                getValueFromXML(xdoc, "Results_Bic", ref Results.Bic);
                getValueFromXML(xdoc, "Results_Mu", ref Results.Mu);
                getValueFromXML(xdoc, "Results_Sigma", ref Results.Sigma);
                getValueFromXML(xdoc, "Results_DOF", ref Results.DoF);
                getArrayfromXML(xdoc, "Results_ExtrapCumMean", ref Results.ExtrapCumMean);
                getArrayfromXML(xdoc, "Results_ExtrapExtMean", ref Results.ExtrapExtMean);
                getValueFromXML(xdoc, "Results_ModelAic", ref Results.ModelAic);
                getValueFromXML(xdoc, "Results_ModelBic", ref Results.ModelBic);
                getValueFromXML(xdoc, "Results_N", ref Results.N);
                getValueFromXML(xdoc, "Results_ScaleParameter", ref Results.ScaleParameter);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Writes the graph-call inputs, that is the Data and Parameters fields, together with the
        /// parameterization stored by the fit. ServiceInputsFromXML can then load them for a
        /// HayneDiag or MackDiag replay.
        /// </summary>
        private void ServiceInputsToXML(string filename)
        {
            try
            {
                StreamWriter wr = new StreamWriter(filename);
                StringBuilder sb = new StringBuilder();
                sb.Append("<xml>");
                sb.Append("<Data_Cclm_CumTri>");
                getMultiDimArrayData(Data.Cclm_CumTri, ref sb);
                sb.Append("</Data_Cclm_CumTri>");
                sb.Append("<Data_EarnedExposures>");
                getMultiDimArrayData(Data.EarnedExposures, ref sb);
                sb.Append("</Data_EarnedExposures>");
                sb.Append("<Data_EarnedPremiums>");
                getMultiDimArrayData(Data.EarnedPremiums, ref sb);
                sb.Append("</Data_EarnedPremiums>");
                sb.Append("<Data_Incd_CumTri>");
                getMultiDimArrayData(Data.Incd_CumTri, ref sb);
                sb.Append("</Data_Incd_CumTri>");
                sb.Append("<Data_Oclm_CumTri>");
                getMultiDimArrayData(Data.Oclm_CumTri, ref sb);
                sb.Append("</Data_Oclm_CumTri>");
                sb.Append("<Data_Paid_CumTri>");
                getMultiDimArrayData(Data.Paid_CumTri, ref sb);
                sb.Append("</Data_Paid_CumTri>");
                sb.Append("<Data_Rclm_CumTri>");
                getMultiDimArrayData(Data.Rclm_CumTri, ref sb);
                sb.Append("</Data_Rclm_CumTri>");
                sb.Append("<Data_UltClm>");
                getMultiDimArrayData(Data.UltClm, ref sb);
                sb.Append("</Data_UltClm>");
                sb.Append("<Data_UltExposures>");
                getMultiDimArrayData(Data.UltExposures, ref sb);
                sb.Append("</Data_UltExposures>");
                sb.Append("<Data_UltLoss>");
                getMultiDimArrayData(Data.UltLoss, ref sb);
                sb.Append("</Data_UltLoss>");
                sb.Append("<Data_UltPremiums>");
                getMultiDimArrayData(Data.UltPremiums, ref sb);
                sb.Append("</Data_UltPremiums>");
                sb.Append("<Data_WrittenExposures>");
                getMultiDimArrayData(Data.WrittenExposures, ref sb);
                sb.Append("</Data_WrittenExposures>");
                sb.Append("<Data_WrittenPremiums>");
                getMultiDimArrayData(Data.WrittenPremiums, ref sb);
                sb.Append("</Data_WrittenPremiums>");
                sb.Append("<Data_AsOfDate>");
                // AsOfDate, ExposureType and the two names are written with plain ToString. Period
                // lengths and the first exposure period use invariant text.
                sb.Append(Data.AsOfDate.ToString());
                sb.Append("</Data_AsOfDate>");
                sb.Append("<Data_ExposureType>");
                sb.Append(Data.ExposureType.ToString());
                sb.Append("</Data_ExposureType>");
                sb.Append("<Data_FirstExposurePeriodEndMonth>");
                sb.Append(Data.FirstExposurePeriodEndMonth.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Data_FirstExposurePeriodEndMonth>");
                sb.Append("<Data_FirstExposurePeriodYear>");
                sb.Append(Data.FirstExposurePeriodYear.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Data_FirstExposurePeriodYear>");
                sb.Append("<Data_LenDevlPeriods>");
                sb.Append(Data.LenDevlPeriods.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Data_LenDevlPeriods>");
                sb.Append("<Data_LenExpoPeriods>");
                sb.Append(Data.LenExpoPeriods.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Data_LenExpoPeriods>");
                sb.Append("<Data_LenInitDevlPeriod>");
                sb.Append(Data.LenInitDevlPeriod.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Data_LenInitDevlPeriod>");
                sb.Append("<Data_LenLastCalPeriod>");
                sb.Append(Data.LenLastCalPeriod.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Data_LenLastCalPeriod>");
                sb.Append("<Data_SegmentName>");
                // SegmentName and LobName are dereferenced here, so a null one throws, and the
                // catch drops the whole dump.
                sb.Append(Data.SegmentName.ToString());
                sb.Append("</Data_SegmentName>");
                sb.Append("<Data_LobName>");
                sb.Append(Data.LobName.ToString());
                sb.Append("</Data_LobName>");
                sb.Append("<Parameters_A2A>");
                getArrayData(Parameters.A2A, ref sb);
                sb.Append("</Parameters_A2A>");
                sb.Append("<Parameters_RelativeRange>");
                getArrayData(Parameters.RelativeRange, ref sb);
                sb.Append("</Parameters_RelativeRange>");
                sb.Append("<Parameters_RelativeStDev>");
                getArrayData(Parameters.RelativeStDev, ref sb);
                sb.Append("</Parameters_RelativeStDev>");
                sb.Append("<Parameters_StDevA2ADataO>");
                getArrayData(Parameters.StDevA2ADataO, ref sb);
                sb.Append("</Parameters_StDevA2ADataO>");
                sb.Append("<Parameters_Covariance>");
                getMultiDimArrayData(Parameters.Covariance, ref sb);
                sb.Append("</Parameters_Covariance>");
                sb.Append("<Parameters_CumTriAdj>");
                getMultiDimArrayData(Parameters.CumTriAdj, ref sb);
                sb.Append("</Parameters_CumTriAdj>");
                sb.Append("<Parameters_IncTriAdj>");
                getMultiDimArrayData(Parameters.IncTriAdj, ref sb);
                sb.Append("</Parameters_IncTriAdj>");
                sb.Append("<Parameters_LinkRatios>");
                getMultiDimArrayData(Parameters.LinkRatios, ref sb);
                sb.Append("</Parameters_LinkRatios>");
                sb.Append("<Parameters_PredIncTri>");
                getMultiDimArrayData(Parameters.PredIncTri, ref sb);
                sb.Append("</Parameters_PredIncTri>");
                sb.Append("<Parameters_PredIncVar>");
                getMultiDimArrayData(Parameters.PredIncVar, ref sb);
                sb.Append("</Parameters_PredIncVar>");
                sb.Append("<Parameters_Residuals>");
                getMultiDimArrayData(Parameters.Residuals, ref sb);
                sb.Append("</Parameters_Residuals>");
                sb.Append("<Parameters_Aic>");
                sb.Append(Parameters.Aic.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Parameters_Aic>");
                sb.Append("<Parameters_Bic>");
                sb.Append(Parameters.Bic.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Parameters_Bic>");
                sb.Append("<Parameters_DoF>");
                sb.Append(Parameters.DoF.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Parameters_DoF>");
                sb.Append("<Parameters_Mu>");
                sb.Append(Parameters.Mu.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Parameters_Mu>");
                sb.Append("<Parameters_N>");
                sb.Append(Parameters.N.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Parameters_N>");
                sb.Append("<Parameters_ScaleParameter>");
                sb.Append(Parameters.ScaleParameter.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Parameters_ScaleParameter>");
                sb.Append("<Parameters_Sigma>");
                sb.Append(Parameters.Sigma.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Parameters_Sigma>");
                sb.Append("<Parameters_ExtrapCumMean>");
                getArrayData(Parameters.ExtrapCumMean, ref sb);
                sb.Append("</Parameters_ExtrapCumMean>");
                sb.Append("<Parameters_ExtrapExtMean>");
                getArrayData(Parameters.ExtrapExtMean, ref sb);
                sb.Append("</Parameters_ExtrapExtMean>");
                sb.Append("<Parameters_ModelAic>");
                sb.Append(Parameters.ModelAic.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Parameters_ModelAic>");
                sb.Append("<Parameters_ModelBic>");
                sb.Append(Parameters.ModelBic.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Parameters_ModelBic>");
                // These settings come from the fit method's stored parameterization, not from this
                // graph call's arguments.
                sb.Append("<parameterization_Analysis>");
                sb.Append(parameterization.Analysis.ToString());
                sb.Append("</parameterization_Analysis>");
                sb.Append("<parameterization_ChainLatestN>");
                sb.Append(parameterization.ChainLatestN.ToString());
                sb.Append("</parameterization_ChainLatestN>");
                sb.Append("<parameterization_DecayFactor>");
                sb.Append(parameterization.DecayFactor.ToString(CultureInfo.InvariantCulture));
                sb.Append("</parameterization_DecayFactor>");
                sb.Append("<parameterization_ExtrapNYears>");
                sb.Append(parameterization.ExtrapNYears.ToString(CultureInfo.InvariantCulture));
                sb.Append("</parameterization_ExtrapNYears>");
                sb.Append("<parameterization_InformationMatrix>");
                sb.Append(parameterization.InformationMatrix.ToString());
                sb.Append("</parameterization_InformationMatrix>");
                sb.Append("<parameterization_Model>");
                sb.Append(parameterization.Model.ToString());
                sb.Append("</parameterization_Model>");
                sb.Append("<parameterization_ResZero>");
                sb.Append(parameterization.ResZero.ToString());
                sb.Append("</parameterization_ResZero>");
                sb.Append("<parameterization_TFMax>");
                sb.Append(parameterization.TFMax.ToString(CultureInfo.InvariantCulture));
                sb.Append("</parameterization_TFMax>");
                sb.Append("<parameterization_TFMean>");
                sb.Append(parameterization.TFMean.ToString(CultureInfo.InvariantCulture));
                sb.Append("</parameterization_TFMean>");
                sb.Append("<parameterization_TFMin>");
                sb.Append(parameterization.TFMin.ToString(CultureInfo.InvariantCulture));
                sb.Append("</parameterization_TFMin>");
                sb.Append("<parameterization_HeteroGrps>");
                getMultiDimArrayData(parameterization.HeteroGrps, ref sb);
                sb.Append("</parameterization_HeteroGrps>");
                sb.Append("<parameterization_Outliers>");
                getMultiDimArrayData(parameterization.Outliers, ref sb);
                sb.Append("</parameterization_Outliers>");
                sb.Append("<parameterization_EnableExtrapTail>");
                // The tags parameterization_EnableTFCapsl and parameterization_EnableTFDistl are
                // spelled this way in both the writer and ServiceInputsFromXML, so the two must
                // stay in step.
                sb.Append(parameterization.EnableExtrapTail.ToString());
                sb.Append("</parameterization_EnableExtrapTail>");
                sb.Append("<parameterization_EnableTFCapsl>");
                sb.Append(parameterization.EnableTFCaps.ToString());
                sb.Append("</parameterization_EnableTFCapsl>");
                sb.Append("<parameterization_EnableTFDistl>");
                sb.Append(parameterization.EnableTFDist.ToString());
                sb.Append("</parameterization_EnableTFDistl>");
                sb.Append("<parameterization_TFDist>");
                sb.Append(parameterization.TFDist.ToString());
                sb.Append("</parameterization_TFDist>");
                sb.Append("<parameterization_TFStDev>");
                sb.Append(parameterization.TFStDev.ToString(CultureInfo.InvariantCulture));
                sb.Append("</parameterization_TFStDev>");
                sb.Append("</xml>");
                wr.Write(sb.ToString());
                wr.Close();
            }
            catch (Exception) { };
        }

        /// <summary>
        /// Loads a file written by ServiceInputsToXML into the Data, Parameters and
        /// parameterization fields for TestConsoleExecute. Missing tags get defaults: empty string,
        /// zero, false, or one-element zero arrays. A parse error is swallowed, leaving later
        /// members at the defaults of their fresh instances.
        /// </summary>
        private void ServiceInputsFromXML(string filename)
        {
            try
            {
                XDocument xdoc = XDocument.Load(filename);
                // Each section starts from a new instance, so no values from an earlier run or
                // call carry over.
                Data = new SegmentData();
                getMultiDimArrayFromXML(xdoc, "Data_Cclm_CumTri", ref Data.Cclm_CumTri);
                getMultiDimArrayFromXML(xdoc, "Data_EarnedExposures", ref Data.EarnedExposures);
                getMultiDimArrayFromXML(xdoc, "Data_EarnedPremiums", ref Data.EarnedPremiums);
                getMultiDimArrayFromXML(xdoc, "Data_Incd_CumTri", ref Data.Incd_CumTri);
                getMultiDimArrayFromXML(xdoc, "Data_Oclm_CumTri", ref Data.Oclm_CumTri);
                getMultiDimArrayFromXML(xdoc, "Data_Paid_CumTri", ref Data.Paid_CumTri);
                getMultiDimArrayFromXML(xdoc, "Data_Rclm_CumTri", ref Data.Rclm_CumTri);
                getMultiDimArrayFromXML(xdoc, "Data_UltClm", ref Data.UltClm);
                getMultiDimArrayFromXML(xdoc, "Data_UltExposures", ref Data.UltExposures);
                getMultiDimArrayFromXML(xdoc, "Data_UltLoss", ref Data.UltLoss);
                getMultiDimArrayFromXML(xdoc, "Data_UltPremiums", ref Data.UltPremiums);
                getMultiDimArrayFromXML(xdoc, "Data_WrittenExposures", ref Data.WrittenExposures);
                getMultiDimArrayFromXML(xdoc, "Data_WrittenPremiums", ref Data.WrittenPremiums);
                getValueFromXML(xdoc, "Data_AsOfDate", ref Data.AsOfDate);
                getValueFromXML(xdoc, "Data_ExposureType", ref Data.ExposureType);
                getValueFromXML(xdoc, "Data_FirstExposurePeriodEndMonth", ref Data.FirstExposurePeriodEndMonth);
                getValueFromXML(xdoc, "Data_FirstExposurePeriodYear", ref Data.FirstExposurePeriodYear);
                getValueFromXML(xdoc, "Data_LenDevlPeriods", ref Data.LenDevlPeriods);
                getValueFromXML(xdoc, "Data_LenExpoPeriods", ref Data.LenExpoPeriods);
                getValueFromXML(xdoc, "Data_LenInitDevlPeriod", ref Data.LenInitDevlPeriod);
                getValueFromXML(xdoc, "Data_LenLastCalPeriod", ref Data.LenLastCalPeriod);
                getValueFromXML(xdoc, "Data_SegmentName", ref Data.SegmentName);
                getValueFromXML(xdoc, "Data_LobName", ref Data.LobName);
                // The string reader already returns an empty string for a missing element, so
                // LobName ends up non-null either way.
                if (string.IsNullOrEmpty(Data.LobName)) Data.LobName = "";
                Parameters = new ParameterResults();

                getMultiDimArrayFromXML(xdoc, "Parameters_Covariance", ref Parameters.Covariance);
                getMultiDimArrayFromXML(xdoc, "Parameters_Residuals", ref Parameters.Residuals);
                getMultiDimArrayFromXML(xdoc, "Parameters_CumTriAdj", ref Parameters.CumTriAdj);
                getMultiDimArrayFromXML(xdoc, "Parameters_IncTriAdj", ref Parameters.IncTriAdj);
                getMultiDimArrayFromXML(xdoc, "Parameters_LinkRatios", ref Parameters.LinkRatios);
                getMultiDimArrayFromXML(xdoc, "Parameters_PredIncTri", ref Parameters.PredIncTri);
                getMultiDimArrayFromXML(xdoc, "Parameters_PredIncVar", ref Parameters.PredIncVar);
                getArrayfromXML(xdoc, "Parameters_A2A", ref Parameters.A2A);
                getArrayfromXML(xdoc, "Parameters_RelativeRange", ref Parameters.RelativeRange);
                getArrayfromXML(xdoc, "Parameters_RelativeStDev", ref Parameters.RelativeStDev);
                getArrayfromXML(xdoc, "Parameters_StDevA2ADataO", ref Parameters.StDevA2ADataO);
                getValueFromXML(xdoc, "Parameters_Aic", ref Parameters.Aic);
                getValueFromXML(xdoc, "Parameters_Bic", ref Parameters.Bic);
                // Reads Parameters_DoF, the spelling both input writers use. The output files use
                // Results_DOF.
                getValueFromXML(xdoc, "Parameters_DoF", ref Parameters.DoF);
                getValueFromXML(xdoc, "Parameters_Mu", ref Parameters.Mu);
                getValueFromXML(xdoc, "Parameters_N", ref Parameters.N);
                getValueFromXML(xdoc, "Parameters_ScaleParameter", ref Parameters.ScaleParameter);
                getValueFromXML(xdoc, "Parameters_Sigma", ref Parameters.Sigma);
                getArrayfromXML(xdoc, "Parameters_ExtrapCumMean", ref Parameters.ExtrapCumMean);
                getArrayfromXML(xdoc, "Parameters_ExtrapExtMean", ref Parameters.ExtrapExtMean);
                getValueFromXML(xdoc, "Parameters_ModelAic", ref Parameters.ModelAic);
                getValueFromXML(xdoc, "Parameters_ModelBic", ref Parameters.ModelBic);
                parameterization = new Parameterization();

                // Each read picks its overload from the member's type, so the text must parse as
                // that type. Convert.ToInt32 and Convert.ToBoolean throw on text that does not,
                // and the rest of the file is then skipped.
                getValueFromXML(xdoc, "parameterization_Analysis", ref parameterization.Analysis);
                getValueFromXML(xdoc, "parameterization_ChainLatestN", ref parameterization.ChainLatestN);
                getValueFromXML(xdoc, "parameterization_DecayFactor", ref parameterization.DecayFactor);
                getValueFromXML(xdoc, "parameterization_ExtrapNYears", ref parameterization.ExtrapNYears);
                getMultiDimArrayFromXML(xdoc, "parameterization_HeteroGrps", ref parameterization.HeteroGrps);
                getValueFromXML(xdoc, "parameterization_InformationMatrix", ref parameterization.InformationMatrix);
                getValueFromXML(xdoc, "parameterization_Model", ref parameterization.Model);
                getMultiDimArrayFromXML(xdoc, "parameterization_Outliers", ref parameterization.Outliers);
                getValueFromXML(xdoc, "parameterization_ResZero", ref parameterization.ResZero);
                getValueFromXML(xdoc, "parameterization_TFMax", ref parameterization.TFMax);
                getValueFromXML(xdoc, "parameterization_TFMean", ref parameterization.TFMean);
                getValueFromXML(xdoc, "parameterization_TFMin", ref parameterization.TFMin);
                getValueFromXML(xdoc, "parameterization_EnableExtrapTail", ref parameterization.EnableExtrapTail);
                getValueFromXML(xdoc, "parameterization_EnableTFCapsl", ref parameterization.EnableTFCaps);
                getValueFromXML(xdoc, "parameterization_EnableTFDistl", ref parameterization.EnableTFDist);
                getValueFromXML(xdoc, "parameterization_TFDist", ref parameterization.TFDist);
                getValueFromXML(xdoc, "parameterization_TFStDev", ref parameterization.TFStDev);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Writes the simulation inputs in the layout SimulationInputsFromXML reads: Data, the
        /// fitted Parameters, the ParametersSimulation settings and SimOptions.
        /// </summary>
        private void SimulationServiceInputsToXML(string filename)
        {
            try
            {
                StreamWriter wr = new StreamWriter(filename);
                StringBuilder sb = new StringBuilder();
                sb.Append("<xml>");
                sb.Append("<Data_Cclm_CumTri>");
                getMultiDimArrayData(Data.Cclm_CumTri, ref sb);
                sb.Append("</Data_Cclm_CumTri>");
                sb.Append("<Data_EarnedExposures>");
                getMultiDimArrayData(Data.EarnedExposures, ref sb);
                sb.Append("</Data_EarnedExposures>");
                sb.Append("<Data_EarnedPremiums>");
                getMultiDimArrayData(Data.EarnedPremiums, ref sb);
                sb.Append("</Data_EarnedPremiums>");
                sb.Append("<Data_Incd_CumTri>");
                getMultiDimArrayData(Data.Incd_CumTri, ref sb);
                sb.Append("</Data_Incd_CumTri>");
                sb.Append("<Data_Oclm_CumTri>");
                getMultiDimArrayData(Data.Oclm_CumTri, ref sb);
                sb.Append("</Data_Oclm_CumTri>");
                sb.Append("<Data_Paid_CumTri>");
                getMultiDimArrayData(Data.Paid_CumTri, ref sb);
                sb.Append("</Data_Paid_CumTri>");
                sb.Append("<Data_Rclm_CumTri>");
                getMultiDimArrayData(Data.Rclm_CumTri, ref sb);
                sb.Append("</Data_Rclm_CumTri>");
                sb.Append("<Data_UltClm>");
                getMultiDimArrayData(Data.UltClm, ref sb);
                sb.Append("</Data_UltClm>");
                sb.Append("<Data_UltExposures>");
                getMultiDimArrayData(Data.UltExposures, ref sb);
                sb.Append("</Data_UltExposures>");
                sb.Append("<Data_UltLoss>");
                getMultiDimArrayData(Data.UltLoss, ref sb);
                sb.Append("</Data_UltLoss>");
                sb.Append("<Data_UltPremiums>");
                getMultiDimArrayData(Data.UltPremiums, ref sb);
                sb.Append("</Data_UltPremiums>");
                sb.Append("<Data_WrittenExposures>");
                getMultiDimArrayData(Data.WrittenExposures, ref sb);
                sb.Append("</Data_WrittenExposures>");
                sb.Append("<Data_WrittenPremiums>");
                getMultiDimArrayData(Data.WrittenPremiums, ref sb);
                sb.Append("</Data_WrittenPremiums>");
                sb.Append("<Data_AsOfDate>");
                sb.Append(Data.AsOfDate.ToString());
                sb.Append("</Data_AsOfDate>");
                sb.Append("<Data_ExposureType>");
                sb.Append(Data.ExposureType.ToString());
                sb.Append("</Data_ExposureType>");
                sb.Append("<Data_FirstExposurePeriodEndMonth>");
                sb.Append(Data.FirstExposurePeriodEndMonth.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Data_FirstExposurePeriodEndMonth>");
                sb.Append("<Data_FirstExposurePeriodYear>");
                sb.Append(Data.FirstExposurePeriodYear.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Data_FirstExposurePeriodYear>");
                sb.Append("<Data_LenDevlPeriods>");
                sb.Append(Data.LenDevlPeriods.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Data_LenDevlPeriods>");
                sb.Append("<Data_LenExpoPeriods>");
                sb.Append(Data.LenExpoPeriods.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Data_LenExpoPeriods>");
                sb.Append("<Data_LenInitDevlPeriod>");
                sb.Append(Data.LenInitDevlPeriod.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Data_LenInitDevlPeriod>");
                sb.Append("<Data_LenLastCalPeriod>");
                sb.Append(Data.LenLastCalPeriod.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Data_LenLastCalPeriod>");
                sb.Append("<Data_SegmentName>");
                sb.Append(Data.SegmentName.ToString());
                sb.Append("</Data_SegmentName>");
                sb.Append("<Data_LobName>");
                sb.Append(Data.LobName.ToString());
                sb.Append("</Data_LobName>");
                sb.Append("<Parameters_A2A>");
                getArrayData(Parameters.A2A, ref sb);
                sb.Append("</Parameters_A2A>");
                sb.Append("<Parameters_RelativeRange>");
                getArrayData(Parameters.RelativeRange, ref sb);
                sb.Append("</Parameters_RelativeRange>");
                sb.Append("<Parameters_RelativeStDev>");
                getArrayData(Parameters.RelativeStDev, ref sb);
                sb.Append("</Parameters_RelativeStDev>");
                sb.Append("<Parameters_StDevA2ADataO>");
                getArrayData(Parameters.StDevA2ADataO, ref sb);
                sb.Append("</Parameters_StDevA2ADataO>");
                sb.Append("<Parameters_Covariance>");
                getMultiDimArrayData(Parameters.Covariance, ref sb);
                sb.Append("</Parameters_Covariance>");
                sb.Append("<Parameters_CumTriAdj>");
                getMultiDimArrayData(Parameters.CumTriAdj, ref sb);
                sb.Append("</Parameters_CumTriAdj>");
                sb.Append("<Parameters_IncTriAdj>");
                getMultiDimArrayData(Parameters.IncTriAdj, ref sb);
                sb.Append("</Parameters_IncTriAdj>");
                sb.Append("<Parameters_LinkRatios>");
                getMultiDimArrayData(Parameters.LinkRatios, ref sb);
                sb.Append("</Parameters_LinkRatios>");
                sb.Append("<Parameters_PredIncTri>");
                getMultiDimArrayData(Parameters.PredIncTri, ref sb);
                sb.Append("</Parameters_PredIncTri>");
                sb.Append("<Parameters_PredIncVar>");
                getMultiDimArrayData(Parameters.PredIncVar, ref sb);
                sb.Append("</Parameters_PredIncVar>");
                sb.Append("<Parameters_Residuals>");
                getMultiDimArrayData(Parameters.Residuals, ref sb);
                sb.Append("</Parameters_Residuals>");
                sb.Append("<Parameters_Aic>");
                sb.Append(Parameters.Aic.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Parameters_Aic>");
                sb.Append("<Parameters_Bic>");
                sb.Append(Parameters.Bic.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Parameters_Bic>");
                sb.Append("<Parameters_DoF>");
                sb.Append(Parameters.DoF.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Parameters_DoF>");
                sb.Append("<Parameters_Mu>");
                sb.Append(Parameters.Mu.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Parameters_Mu>");
                sb.Append("<Parameters_N>");
                sb.Append(Parameters.N.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Parameters_N>");
                sb.Append("<Parameters_ScaleParameter>");
                sb.Append(Parameters.ScaleParameter.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Parameters_ScaleParameter>");
                sb.Append("<Parameters_Sigma>");
                sb.Append(Parameters.Sigma.ToString(CultureInfo.InvariantCulture));
                sb.Append("</Parameters_Sigma>");
                // After ExtrapExtMean this writer moves on to the settings without the
                // Parameters_ModelAic and Parameters_ModelBic tags that ServiceInputsToXML writes.
                // SimulationInputsFromXML therefore reads them back as 0.
                sb.Append("<Parameters_ExtrapCumMean>");
                getArrayData(Parameters.ExtrapCumMean, ref sb);
                sb.Append("</Parameters_ExtrapCumMean>");
                sb.Append("<Parameters_ExtrapExtMean>");
                getArrayData(Parameters.ExtrapExtMean, ref sb);
                sb.Append("</Parameters_ExtrapExtMean>");
                sb.Append("<ParametersSimulation_Analysis>");
                sb.Append(ParametersSimulation.Analysis.ToString());
                sb.Append("</ParametersSimulation_Analysis>");
                sb.Append("<ParametersSimulation_ChainLatestN>");
                sb.Append(ParametersSimulation.ChainLatestN.ToString());
                sb.Append("</ParametersSimulation_ChainLatestN>");
                sb.Append("<ParametersSimulation_DecayFactor>");
                sb.Append(ParametersSimulation.DecayFactor.ToString(CultureInfo.InvariantCulture));
                sb.Append("</ParametersSimulation_DecayFactor>");
                sb.Append("<ParametersSimulation_ExtrapNYears>");
                sb.Append(ParametersSimulation.ExtrapNYears.ToString(CultureInfo.InvariantCulture));
                sb.Append("</ParametersSimulation_ExtrapNYears>");
                sb.Append("<ParametersSimulation_InformationMatrix>");
                sb.Append(ParametersSimulation.InformationMatrix.ToString());
                sb.Append("</ParametersSimulation_InformationMatrix>");
                sb.Append("<ParametersSimulation_Model>");
                sb.Append(ParametersSimulation.Model.ToString());
                sb.Append("</ParametersSimulation_Model>");
                sb.Append("<ParametersSimulation_ResZero>");
                sb.Append(ParametersSimulation.ResZero.ToString());
                sb.Append("</ParametersSimulation_ResZero>");
                sb.Append("<ParametersSimulation_TFMax>");
                sb.Append(ParametersSimulation.TFMax.ToString(CultureInfo.InvariantCulture));
                sb.Append("</ParametersSimulation_TFMax>");
                sb.Append("<ParametersSimulation_TFMean>");
                sb.Append(ParametersSimulation.TFMean.ToString(CultureInfo.InvariantCulture));
                sb.Append("</ParametersSimulation_TFMean>");
                sb.Append("<ParametersSimulation_TFMin>");
                sb.Append(ParametersSimulation.TFMin.ToString(CultureInfo.InvariantCulture));
                sb.Append("</ParametersSimulation_TFMin>");
                sb.Append("<ParametersSimulation_HeteroGrps>");
                getMultiDimArrayData(ParametersSimulation.HeteroGrps, ref sb);
                sb.Append("</ParametersSimulation_HeteroGrps>");
                sb.Append("<ParametersSimulation_Outliers>");
                getMultiDimArrayData(ParametersSimulation.Outliers, ref sb);
                sb.Append("</ParametersSimulation_Outliers>");
                sb.Append("<ParametersSimulation_EnableExtrapTail>");
                sb.Append(ParametersSimulation.EnableExtrapTail.ToString());
                sb.Append("</ParametersSimulation_EnableExtrapTail>");
                // The tags ParametersSimulation_EnableTFCapsl and
                // ParametersSimulation_EnableTFDistl use the same spelling in
                // SimulationInputsFromXML.
                sb.Append("<ParametersSimulation_EnableTFCapsl>");
                sb.Append(ParametersSimulation.EnableTFCaps.ToString());
                sb.Append("</ParametersSimulation_EnableTFCapsl>");
                sb.Append("<ParametersSimulation_EnableTFDistl>");
                sb.Append(ParametersSimulation.EnableTFDist.ToString());
                sb.Append("</ParametersSimulation_EnableTFDistl>");
                sb.Append("<ParametersSimulation_TFDist>");
                sb.Append(ParametersSimulation.TFDist.ToString());
                sb.Append("</ParametersSimulation_TFDist>");
                sb.Append("<ParametersSimulation_TFStDev>");
                sb.Append(ParametersSimulation.TFStDev.ToString(CultureInfo.InvariantCulture));
                sb.Append("</ParametersSimulation_TFStDev>");
                sb.Append("<SimOptions_Foutput>");
                getArrayData(SimOptions.Foutput, ref sb);
                sb.Append("</SimOptions_Foutput>");
                sb.Append("<SimOptions_Percentiles>");
                getArrayData(SimOptions.Percentiles, ref sb);
                sb.Append("</SimOptions_Percentiles>");
                sb.Append("<SimOptions_Process>");
                sb.Append(SimOptions.Process.ToString());
                sb.Append("</SimOptions_Process>");
                sb.Append("<SimOptions_Seed>");
                sb.Append(SimOptions.Seed.ToString());
                sb.Append("</SimOptions_Seed>");
                sb.Append("<SimOptions_TermStructure>");
                // TermStructure is two-dimensional, so its rows are separated by ';' like the
                // other jagged members.
                getMultiDimArrayData(SimOptions.TermStructure, ref sb);
                sb.Append("</SimOptions_TermStructure>");
                sb.Append("<SimOptions_nSimulations>");
                sb.Append(SimOptions.nSimulations.ToString());
                sb.Append("</SimOptions_nSimulations>");
                sb.Append("<SimOptions_DiscountRate>");
                sb.Append(SimOptions.DiscountRate.ToString(CultureInfo.InvariantCulture));
                sb.Append("</SimOptions_DiscountRate>");
                sb.Append("<SimOptions_EnableDiscountRate>");
                sb.Append(SimOptions.EnableDiscountRate.ToString());
                sb.Append("</SimOptions_EnableDiscountRate>");
                sb.Append("<SimOptions_JobShortName>");
                // JobShortName is appended directly, without ToString, so a null name appends
                // nothing instead of throwing.
                sb.Append(SimOptions.JobShortName);
                sb.Append("</SimOptions_JobShortName>");
                sb.Append("</xml>");
                wr.Write(sb.ToString());
                wr.Close();
            }
            catch (Exception) { };
        }

        /// <summary>
        /// Loads a file written by SimulationServiceInputsToXML into Data, Parameters,
        /// ParametersSimulation and SimOptions. It follows the same default and error rules as
        /// ServiceInputsFromXML.
        /// </summary>
        private void SimulationInputsFromXML(string filename)
        {
            try
            {
                XDocument xdoc = XDocument.Load(filename);
                Data = new SegmentData();
                getMultiDimArrayFromXML(xdoc, "Data_Cclm_CumTri", ref Data.Cclm_CumTri);
                getMultiDimArrayFromXML(xdoc, "Data_EarnedExposures", ref Data.EarnedExposures);
                getMultiDimArrayFromXML(xdoc, "Data_EarnedPremiums", ref Data.EarnedPremiums);
                getMultiDimArrayFromXML(xdoc, "Data_Incd_CumTri", ref Data.Incd_CumTri);
                getMultiDimArrayFromXML(xdoc, "Data_Oclm_CumTri", ref Data.Oclm_CumTri);
                getMultiDimArrayFromXML(xdoc, "Data_Paid_CumTri", ref Data.Paid_CumTri);
                getMultiDimArrayFromXML(xdoc, "Data_Rclm_CumTri", ref Data.Rclm_CumTri);
                getMultiDimArrayFromXML(xdoc, "Data_UltClm", ref Data.UltClm);
                getMultiDimArrayFromXML(xdoc, "Data_UltExposures", ref Data.UltExposures);
                getMultiDimArrayFromXML(xdoc, "Data_UltLoss", ref Data.UltLoss);
                getMultiDimArrayFromXML(xdoc, "Data_UltPremiums", ref Data.UltPremiums);
                getMultiDimArrayFromXML(xdoc, "Data_WrittenExposures", ref Data.WrittenExposures);
                getMultiDimArrayFromXML(xdoc, "Data_WrittenPremiums", ref Data.WrittenPremiums);
                getValueFromXML(xdoc, "Data_AsOfDate", ref Data.AsOfDate);
                getValueFromXML(xdoc, "Data_ExposureType", ref Data.ExposureType);
                getValueFromXML(xdoc, "Data_FirstExposurePeriodEndMonth", ref Data.FirstExposurePeriodEndMonth);
                getValueFromXML(xdoc, "Data_FirstExposurePeriodYear", ref Data.FirstExposurePeriodYear);
                getValueFromXML(xdoc, "Data_LenDevlPeriods", ref Data.LenDevlPeriods);
                getValueFromXML(xdoc, "Data_LenExpoPeriods", ref Data.LenExpoPeriods);
                getValueFromXML(xdoc, "Data_LenInitDevlPeriod", ref Data.LenInitDevlPeriod);
                getValueFromXML(xdoc, "Data_LenLastCalPeriod", ref Data.LenLastCalPeriod);
                getValueFromXML(xdoc, "Data_SegmentName", ref Data.SegmentName);
                getValueFromXML(xdoc, "Data_LobName", ref Data.LobName);
                // A missing LobName already reads as an empty string, so this leaves it non-null
                // either way.
                if (string.IsNullOrEmpty(Data.LobName)) Data.LobName = "";
                Parameters = new ParameterResults();
                getMultiDimArrayFromXML(xdoc, "Parameters_Covariance", ref Parameters.Covariance);
                getMultiDimArrayFromXML(xdoc, "Parameters_Residuals", ref Parameters.Residuals);
                getMultiDimArrayFromXML(xdoc, "Parameters_CumTriAdj", ref Parameters.CumTriAdj);
                getMultiDimArrayFromXML(xdoc, "Parameters_IncTriAdj", ref Parameters.IncTriAdj);
                getMultiDimArrayFromXML(xdoc, "Parameters_LinkRatios", ref Parameters.LinkRatios);
                getMultiDimArrayFromXML(xdoc, "Parameters_PredIncTri", ref Parameters.PredIncTri);
                getMultiDimArrayFromXML(xdoc, "Parameters_PredIncVar", ref Parameters.PredIncVar);
                getArrayfromXML(xdoc, "Parameters_A2A", ref Parameters.A2A);
                getArrayfromXML(xdoc, "Parameters_RelativeRange", ref Parameters.RelativeRange);
                getArrayfromXML(xdoc, "Parameters_RelativeStDev", ref Parameters.RelativeStDev);
                getArrayfromXML(xdoc, "Parameters_StDevA2ADataO", ref Parameters.StDevA2ADataO);
                getValueFromXML(xdoc, "Parameters_Aic", ref Parameters.Aic);
                getValueFromXML(xdoc, "Parameters_Bic", ref Parameters.Bic);
                getValueFromXML(xdoc, "Parameters_DoF", ref Parameters.DoF);
                getValueFromXML(xdoc, "Parameters_Mu", ref Parameters.Mu);
                getValueFromXML(xdoc, "Parameters_N", ref Parameters.N);
                getValueFromXML(xdoc, "Parameters_ScaleParameter", ref Parameters.ScaleParameter);
                getValueFromXML(xdoc, "Parameters_Sigma", ref Parameters.Sigma);
                getArrayfromXML(xdoc, "Parameters_ExtrapCumMean", ref Parameters.ExtrapCumMean);
                getArrayfromXML(xdoc, "Parameters_ExtrapExtMean", ref Parameters.ExtrapExtMean);
                getValueFromXML(xdoc, "Parameters_ModelAic", ref Parameters.ModelAic);
                getValueFromXML(xdoc, "Parameters_ModelBic", ref Parameters.ModelBic);
                // The settings come back into ParametersSimulation, which TestConsoleExecute
                // passes as the settings argument of ExecuteHayneMleSimulate.
                ParametersSimulation = new Parameterization();
                getValueFromXML(xdoc, "ParametersSimulation_Analysis", ref ParametersSimulation.Analysis);
                getValueFromXML(xdoc, "ParametersSimulation_ChainLatestN", ref ParametersSimulation.ChainLatestN);
                getValueFromXML(xdoc, "ParametersSimulation_DecayFactor", ref ParametersSimulation.DecayFactor);
                getValueFromXML(xdoc, "ParametersSimulation_ExtrapNYears", ref ParametersSimulation.ExtrapNYears);
                getMultiDimArrayFromXML(xdoc, "ParametersSimulation_HeteroGrps", ref ParametersSimulation.HeteroGrps);
                getValueFromXML(xdoc, "ParametersSimulation_InformationMatrix", ref ParametersSimulation.InformationMatrix);
                getValueFromXML(xdoc, "ParametersSimulation_Model", ref ParametersSimulation.Model);
                getMultiDimArrayFromXML(xdoc, "ParametersSimulation_Outliers", ref ParametersSimulation.Outliers);
                getValueFromXML(xdoc, "ParametersSimulation_ResZero", ref ParametersSimulation.ResZero);
                getValueFromXML(xdoc, "ParametersSimulation_TFMax", ref ParametersSimulation.TFMax);
                getValueFromXML(xdoc, "ParametersSimulation_TFMean", ref ParametersSimulation.TFMean);
                getValueFromXML(xdoc, "ParametersSimulation_TFMin", ref ParametersSimulation.TFMin);
                getValueFromXML(xdoc, "ParametersSimulation_EnableExtrapTail", ref ParametersSimulation.EnableExtrapTail);
                getValueFromXML(xdoc, "ParametersSimulation_EnableTFCapsl", ref ParametersSimulation.EnableTFCaps);
                getValueFromXML(xdoc, "ParametersSimulation_EnableTFDistl", ref ParametersSimulation.EnableTFDist);
                getValueFromXML(xdoc, "ParametersSimulation_TFDist", ref ParametersSimulation.TFDist);
                getValueFromXML(xdoc, "ParametersSimulation_TFStDev", ref ParametersSimulation.TFStDev);
                SimOptions = new SimulationOptions();
                getArrayfromXML(xdoc, "SimOptions_Foutput", ref SimOptions.Foutput);
                getArrayfromXML(xdoc, "SimOptions_Percentiles", ref SimOptions.Percentiles);
                getValueFromXML(xdoc, "SimOptions_Process", ref SimOptions.Process);
                getValueFromXML(xdoc, "SimOptions_Seed", ref SimOptions.Seed);
                getMultiDimArrayFromXML(xdoc, "SimOptions_TermStructure", ref SimOptions.TermStructure);
                getValueFromXML(xdoc, "SimOptions_nSimulations", ref SimOptions.nSimulations);
                getValueFromXML(xdoc, "SimOptions_DiscountRate", ref SimOptions.DiscountRate);
                getValueFromXML(xdoc, "SimOptions_EnableDiscountRate", ref SimOptions.EnableDiscountRate);
                getValueFromXML(xdoc, "SimOptions_JobShortName", ref SimOptions.JobShortName);
                // The job name read from the file is then replaced with na, so a dumped name never
                // reaches a replayed simulation.
                SimOptions.JobShortName = "na";
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Writes a jagged array as rows separated by ';' and values by ',', using
        /// invariant-culture numbers. For example, {{1.5,2},{3,4}} becomes 1.5,2;3,4. Every row is
        /// written with the column count of row 0, so rows are expected to be equally long. An
        /// empty outer array writes nothing.
        /// </summary>
        private void getMultiDimArrayData(double[][] data, ref StringBuilder sb)
        {
            for (int i = 0; i < data.Length; i++)
            {
                for (int j = 0; j < data[0].Length; j++)
                {
                    // The last column is written without a trailing comma, so the reader's
                    // Split(',') yields exactly one entry per value.
                    if (j == data[0].Length - 1) sb.Append(data[i][j].ToString(CultureInfo.InvariantCulture));
                    else sb.Append(data[i][j].ToString(CultureInfo.InvariantCulture) + ",");
                }
                // There is no semicolon after the last row, so the reader's Split(';') yields
                // exactly one entry per row.
                if (i != (data.Length - 1)) sb.Append(";");
            }
        }

        /// <summary>
        /// Same row and column layout for integer arrays, using plain ToString for each value.
        /// </summary>
        private void getMultiDimArrayData(int[][] data, ref StringBuilder sb)
        {
            for (int i = 0; i < data.Length; i++)
            {
                for (int j = 0; j < data[0].Length; j++)
                {
                    if (j == data[0].Length - 1) sb.Append(data[i][j].ToString());
                    else sb.Append(data[i][j].ToString() + ",");
                }
                if (i != (data.Length - 1)) sb.Append(";");
            }
        }

        /// <summary>
        /// Writes a comma-separated list with invariant-culture numbers. For example, {0.5,1}
        /// becomes 0.5,1. An empty array writes nothing, leaving the element empty.
        /// </summary>
        private void getArrayData(double[] data, ref StringBuilder sb)
        {
            for (int i = 0; i < data.Length; i++)
            {
                if (i == data.Length - 1) sb.Append(data[i].ToString(CultureInfo.InvariantCulture));
                else sb.Append(data[i].ToString(CultureInfo.InvariantCulture) + ",");
            }
        }

        /// <summary>
        /// Values are written as bool.ToString text, True or False, which Convert.ToBoolean in the
        /// matching reader accepts.
        /// </summary>
        private void getArrayData(bool[] data, ref StringBuilder sb)
        {
            for (int i = 0; i < data.Length; i++)
            {
                if (i == data.Length - 1) sb.Append(data[i].ToString());
                else sb.Append(data[i].ToString() + ",");
            }
        }

        /// <summary>
        /// Inverse of getMultiDimArrayData: it splits rows on ';' and columns on ',' and converts
        /// each value through N_ToDouble. For example, 1.5,2;3 gives {{1.5,2},{3}}, with each row
        /// as long as its own text. Only the first matching child of the root is read.
        /// </summary>
        private void getMultiDimArrayFromXML(XDocument xdoc, string elementname, ref double[][] data)
        {
            var values = from el in xdoc.Root.Elements(elementname)
                         select el;
            // A missing element gives a 1x1 array holding 0, not null, so code that reads the
            // result always finds one value.
            if (values.Count() == 0)
            {
                data = new double[1][];
                data[0] = new double[1];
                data[0][0] = 0;
            }
            else
            {
                string[] rows = values.First().Value.Split(';');
                data = new double[rows.Length][];
                for (int i = 0; i < rows.Length; i++)
                {
                    string[] cols = rows[i].Split(',');
                    data[i] = new double[cols.Length];
                    for (int j = 0; j < cols.Length; j++) data[i][j] = NovusTypeConversions.N_ToDouble(cols[j]);
                }
            }
        }

        /// <summary>
        /// Integer version of the reader. Convert.ToInt32 throws on text that is not an integer,
        /// and the exception goes to the caller's catch.
        /// </summary>
        private void getMultiDimArrayFromXML(XDocument xdoc, string elementname, ref int[][] data)
        {
            var values = from el in xdoc.Root.Elements(elementname)
                         select el;
            if (values.Count() == 0)
            {
                data = new int[1][];
                data[0] = new int[1];
                data[0][0] = 0;
            }
            else
            {
                string[] rows = values.First().Value.Split(';');
                data = new int[rows.Length][];
                for (int i = 0; i < rows.Length; i++)
                {
                    string[] cols = rows[i].Split(',');
                    data[i] = new int[cols.Length];
                    for (int j = 0; j < cols.Length; j++) data[i][j] = Convert.ToInt32(cols[j]);
                }
            }
        }

        /// <summary>
        /// Splits the first matching element on ','. For example, 2,4.5 gives {2,4.5}. A missing
        /// element gives a one-element array holding 0.
        /// </summary>
        private void getArrayfromXML(XDocument xdoc, string elementname, ref double[] data)
        {
            var values = from el in xdoc.Root.Elements(elementname)
                         select el;
            if (values.Count() == 0)
            {
                data = new double[1];
                data[0] = 0;
            }
            else
            {
                string[] rows = values.First().Value.Split(',');
                data = new double[rows.Length];
                for (int i = 0; i < rows.Length; i++) data[i] = NovusTypeConversions.N_ToDouble(rows[i]);
            }
        }

        /// <summary>
        /// Boolean list reader. A missing element gives a one-element false array, and text other
        /// than True or False makes Convert.ToBoolean throw.
        /// </summary>
        private void getArrayfromXML(XDocument xdoc, string elementname, ref bool[] data)
        {
            var values = from el in xdoc.Root.Elements(elementname)
                         select el;
            if (values.Count() == 0)
            {
                data = new bool[1];
                data[0] = false;
            }
            else
            {
                string[] rows = values.First().Value.Split(',');
                data = new bool[rows.Length];
                for (int i = 0; i < rows.Length; i++) data[i] = Convert.ToBoolean(rows[i]);
            }
        }

        /// <summary>
        /// A missing element reads as an empty string. A present but empty element also gives an
        /// empty string, because XElement.Value is never null.
        /// </summary>
        private void getValueFromXML(XDocument xdoc, string elementname, ref string data)
        {
            var values = from el in xdoc.Root.Elements(elementname)
                         select el;
            if (values.Count() == 0)
            {
                data = string.Empty;
            }
            else data = values.First().Value;
        }

        /// <summary>
        /// A missing element gives 0. Otherwise the text goes through N_ToDouble.
        /// </summary>
        private void getValueFromXML(XDocument xdoc, string elementname, ref double data)
        {
            var values = from el in xdoc.Root.Elements(elementname)
                         select el;
            if (values.Count() == 0)
            {
                data = 0;
            }
            else data = NovusTypeConversions.N_ToDouble(values.First().Value);
        }

        /// <summary>
        /// A missing element gives 0. Otherwise Convert.ToInt32 parses the text and throws if it is
        /// not an integer.
        /// </summary>
        private void getValueFromXML(XDocument xdoc, string elementname, ref int data)
        {
            var values = from el in xdoc.Root.Elements(elementname)
                         select el;
            if (values.Count() == 0)
            {
                data = 0;
            }
            else data = Convert.ToInt32(values.First().Value);
        }

        /// <summary>
        /// A missing element gives false. Otherwise Convert.ToBoolean parses True or False,
        /// ignoring case.
        /// </summary>
        private void getValueFromXML(XDocument xdoc, string elementname, ref bool data)
        {
            var values = from el in xdoc.Root.Elements(elementname)
                         select el;
            if (values.Count() == 0)
            {
                data = false;
            }
            else data = Convert.ToBoolean(values.First().Value);
        }

        /// <summary>
        /// Returns the first line of the file, or an empty string when the file is empty. The loop
        /// breaks after one ReadLine, so later lines are never read.
        /// </summary>
        private string getRootPath(string filename)
        {
            string line;
            string firstline = string.Empty;
            StreamReader sw = new StreamReader(filename);
            while ((line = sw.ReadLine()) != null)
            {
                firstline = line;
                break;
            }
            sw.Close();
            return firstline;
        }

        /// <summary>
        /// Wraps the message in an &lt;xml&gt; root and overwrites the file. The message text is
        /// inserted as is.
        /// </summary>
        private void WriteErrorXML(string ErrorFile, string Message)
        {
            Message = "<xml>" + Message + "</xml>";
            File.WriteAllText(ErrorFile, Message);
        }

        #endregion

        /// <summary>
        /// Replays a dumped input file through one fit-and-graphs path or the simulation path. It
        /// writes either the outputs or an &lt;xml&gt; error message to TestOutputFile and returns
        /// true only when the whole path succeeded.
        /// </summary>
        public bool TestConsoleExecute(string InputFile, string TestOutputFile, TestType RunTest)
        {
            // Holds the lock for the whole replay. The nested Execute calls re-enter it on this
            // thread.
            lock (_lock)
            {
                // Marks this instance as in test mode, so the service methods do not rewrite input
                // dumps while it replays one.
                RunningInTestMode = true;
                bool success = false;
                string statusMessage = string.Empty;
                RunTimeStatus rtStatus = RunTimeStatus.RTNotReady;
                try
                {
                    switch (RunTest)
                    {
                        case TestType.HayneDiag:
                            // Loading fills Data, Parameters and parameterization. A bad file is
                            // swallowed inside the reader, so the problem shows up later as a
                            // false result or an exception.
                            ServiceInputsFromXML(InputFile);
                            statusMessage = string.Empty;
                            rtStatus = RunTimeStatus.RTNotReady;
                            // Passing the Results field as the out argument writes the fit
                            // straight into it, where ServiceOutputsToXML later reads it.
                            if (ExecuteHayneMLEFit(out Results, out statusMessage, Data, parameterization, out rtStatus))
                            {
                                // The graphs use the Parameters loaded from the input file. The
                                // fit just run reaches the output file only through its Results_
                                // tags.
                                if (ExecuteStandardGraphs(out PlotData, out NormPlotData, out BoxPlotData, Data, Parameters, out rtStatus, "HayneMLEFit"))
                                {
                                    // The test output is written whether or not datadump.txt
                                    // exists, after any dump ExecuteStandardGraphs has already
                                    // made.
                                    ServiceOutputsToXML(TestOutputFile);
                                    success = true;
                                }
                                else
                                    WriteErrorXML(TestOutputFile, "Failed to load standard graph structs(HayneMLE)");
                            }
                            else
                                WriteErrorXML(TestOutputFile, "Failed to load HayneMLE input structs");
                            break;
                        case TestType.HayneSim:
                            // Fills Data, Parameters, ParametersSimulation and SimOptions, with
                            // the job name forced to na.
                            SimulationInputsFromXML(InputFile);
                            statusMessage = string.Empty;
                            rtStatus = RunTimeStatus.RTNotReady;
                            // The loaded ParametersSimulation is passed as the settings and
                            // Parameters as the fitted results. The Exhibits field receives the
                            // output written next.
                            if (ExecuteHayneMleSimulate(out Exhibits, out statusMessage, out rtStatus, Data, ParametersSimulation, SimOptions, Parameters))
                            {
                                SimulationServiceOutputsToXML(TestOutputFile);
                                success = true;
                            }
                            else
                                WriteErrorXML(TestOutputFile, "Failed to execute HayneMLE simulate");
                            break;
                        case TestType.MackDiag:
                            // Mack runs read the same input layout as Hayne runs, so one dump
                            // format serves both fits.
                            ServiceInputsFromXML(InputFile);
                            statusMessage = string.Empty;
                            rtStatus = RunTimeStatus.RTNotReady;
                            if (ExecuteMackFit(out Results, out statusMessage, Data, parameterization, out rtStatus))
                            {
                                // The fromProcess label MackFit only changes the dump file names
                                // written by the graph call.
                                if (ExecuteStandardGraphs(out PlotData, out NormPlotData, out BoxPlotData, Data, Parameters, out rtStatus, "MackFit"))
                                {
                                    ServiceOutputsToXML(TestOutputFile);
                                    success = true;
                                }
                                else
                                    WriteErrorXML(TestOutputFile, "Failed to load standard graph structs(MackMLE)");
                            }
                            else
                                WriteErrorXML(TestOutputFile, "Failed to load MackMLE input structs");
                            break;
                    }
                    // A TestType value that matches no case leaves success false and writes no
                    // file.
                    return success;
                }
                catch (Exception ex)
                {
                    // Exceptions that escape the service methods and readers end up here, and
                    // their full text is written as the error file's content.
                    WriteErrorXML(TestOutputFile, ex.ToString());
                }

                return success;
            }
        }

    }
}
