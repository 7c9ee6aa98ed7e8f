/*
 * Routes value requests from the user interface against two symbol dictionaries, a per-LOB one and
 * a project-wide one, either on the caller's thread or through a pool of background workers.
 * RequestProcessing either calls SyncCalculation directly or pushes the envelope onto one of
 * several buffers in round-robin order and signals that buffer's worker, which drains it through
 * the same SyncCalculation. SyncCalculation runs calculated items, writes set requests via
 * UpdateCacheData, or looks up get requests. Results and failures go back through the envelope's
 * value or error callback, posted to the WPF dispatcher when the request is asynchronous. After a
 * write, the names of dependent items are sent to the envelope's change notification.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;
using System.Threading;

using Belnevan.Client.Common;
using Belnevan.Client.BIL.BusinessLogic.DataObjects;

namespace Belnevan.Client.BIL.BusinessLogic
{
    /// <summary>
    /// The single instance is built during type initialization, and its constructor starts the
    /// worker threads, so the first use of Instance also starts the whole background pool.
    /// </summary>
    public sealed class BusinessLogic
    {
        #region Singleton pattern
        // ReSharper disable once InconsistentNaming
     private static readonly BusinessLogic _instance = new BusinessLogic();
        public static BusinessLogic Instance => _instance;
     #endregion
        /// <summary>
        /// Buffer that receives the next background request; read and advanced only under syncRoot,
        /// and wrapped back to 0 on reaching NumberBuffers.
        /// </summary>
        private int NextBufferIndex = 0;
        /// <summary>
        /// Four buffers and workers per logical processor, e.g. 8 processors give 32; field
        /// initializers run before the constructor body, so the loop there already sees this value.
        /// </summary>
        private int NumberBuffers = Environment.ProcessorCount * 4;
        private object syncRoot = new Object();
        /// <summary>
        /// Buffer i is drained only by the worker started with argument i and woken by
        /// SignalList[i].
        /// </summary>
        private SynchronizedList<SynchronizedList<ValueInfoEnvelope>> TaskRequestBuffers;
        private List<BackgroundWorker> ThreadList = new List<BackgroundWorker>();
        private List<AutoResetEvent> SignalList = new List<AutoResetEvent>();
        private SystemDefaults _Defaults;
        /// <summary>
        /// Loads system defaults separately from construction; StartupCallback is handed to the
        /// load, and an exception thrown by the load is logged rather than passed to the caller.
        /// </summary>
        public void Initialize(BLInitialized StartupCallback)
        {
            try
            {
                _Defaults = SystemDefaults.Instance;
                _Defaults.Load(StartupCallback);
            }
            catch (Exception exception)
            {
                ErrorHandler.Report("Business Logic initialize failed", exception, ErrorHandler.ReportType.Log);
            }
        }
        /// <summary>
        /// Creates a buffer, a signal and a worker for each index, all at the same position, so the
        /// three lists stay parallel.
        /// </summary>
        public BusinessLogic()
        {
            TaskRequestBuffers = new SynchronizedList<SynchronizedList<ValueInfoEnvelope>>();
            for (int i = 0; i < NumberBuffers; i++)
            {
                TaskRequestBuffers.Add(new SynchronizedList<ValueInfoEnvelope>());
                BackgroundWorker BW = new BackgroundWorker();
                BW.WorkerReportsProgress = false;
                BW.WorkerSupportsCancellation = true;
                BW.DoWork += new DoWorkEventHandler(BW_DoWork);
                // The signal is added before the worker starts, since BW_DoWork indexes SignalList
                // by buffer ID.
                SignalList.Add(new AutoResetEvent(false));
                // The index is passed as the worker argument, which BW_DoWork casts back to int to
                // pick its buffer and signal.
                BW.RunWorkerAsync(i);
                ThreadList.Add(BW);
            }
        }
        public delegate void BLInitialized(bool Status, string Message);
        /// <summary>
        /// Converts the raw result first to the requester's shape and then to its value type before
        /// delivering it, so the callback receives the same form for calculated, cached and newly
        /// set values. Without a callback it returns silently; conversion or callback exceptions
        /// are logged and not rethrown.
        /// </summary>
        private void IssueGUIFormatCallback(object Results, ValueInfoEnvelope VIE)
        {
            try
            {
                if (VIE == null || VIE.OriginatingInfo == null || VIE.OriginatingInfo.Callback == null)
                    return;
                dynamic ConvertedOutput = ShapeConverter.ConvertShapeTo(Results, VIE.OriginatingInfo.MyShape, "");
                
                dynamic MyValue = TypeConverter.ConvertTypes(ConvertedOutput, VIE.OriginatingInfo.ValueType);
                // Async requests are queued onto the application's dispatcher, so the callback
                // runs on the UI thread and this method returns without waiting; sync requests run
                // the callback on the calling thread.
                if (VIE.IsAsyncRequest)
                    Application.Current.Dispatcher.BeginInvoke(VIE.OriginatingInfo.Callback, VIE.LOBID, VIE.RequestItem.GUIName, VIE.OriginatingInfo, MyValue);
                else
                    VIE.OriginatingInfo.Callback(VIE.LOBID, VIE.RequestItem.GUIName, VIE.OriginatingInfo, MyValue);
            }
            catch (Exception exception)
            {
                ErrorHandler.Report("BusinessLogicTasking:IssueCallback", exception, ErrorHandler.ReportType.Log);
            }

        }

        /// <summary>
        /// Delivers ErrorMsg through the requester's error callback under the same dispatcher rule
        /// as IssueGUIFormatCallback; when no error callback is set it returns without reporting
        /// anything.
        /// </summary>
        private void IssueErrorCallback(string ErrorMsg, ValueInfoEnvelope VIE)
        {
            try
            {
                if (VIE.OriginatingInfo.ErrorCallback == null)
                    return;
                if (VIE.IsAsyncRequest)
                    Application.Current.Dispatcher.BeginInvoke(VIE.OriginatingInfo.ErrorCallback, VIE.LOBID, VIE.RequestItem.GUIName, VIE.OriginatingInfo, ErrorMsg);
                else
                    VIE.OriginatingInfo.ErrorCallback(VIE.LOBID, VIE.RequestItem.GUIName, VIE.OriginatingInfo, ErrorMsg);
            }
            catch (Exception exception)
            {
                ErrorHandler.Report("BusinessLogicTasking:IssueErrorCallback", exception, ErrorHandler.ReportType.Log);
            }

        }

        /// <summary>
        /// Carries one request: which item, the requester's ValueInfo with its callbacks, the two
        /// dictionaries to search, the operation and, for set requests, the new value.
        /// </summary>
        public class ValueInfoEnvelope
        {
            public enum RequestType
            {
                GET_DATA_GUI_FORMAT,
                GET_DATA_MATLAB_FORMAT,
                SET_DATA_FROM_GUI_FORMAT,
                SET_DATA_FROM_MATLAB_FORMAT
            }

            public delegate void DependentChangeNotification(List<string> GUIItemList);

            public string ProjectID { get; set; }
            public string LOBID { get; set; }
            public DataMap.DataMapItem RequestItem { get; set; }
            public ValueInfo OriginatingInfo { get; set; }

            public SynchronizedDictionary<string, SymbolEntry> GlobalNameValuePairs { get; set; }
            public SynchronizedDictionary<string, SymbolEntry> LOBNameValuePairs { get; set; }

            public RequestType Request { get; set; }
            public bool IsAsyncRequest { get; set; }
            public dynamic NewValue { get; set; }
            public bool CreateOnSet { get; set; }
            public DependentChangeNotification ValuesChanged { get; set; }

            public ValueInfoEnvelope(
                string theProjectID,
                string theLOBID,
                DataMap.DataMapItem theRequestItem,
                ValueInfo theValueInfo,
                SynchronizedDictionary<string, SymbolEntry> theGlobalNameValuePairs,
                SynchronizedDictionary<string, SymbolEntry> theLOBNameValuePairs,
                RequestType theRequestType = RequestType.GET_DATA_GUI_FORMAT,
                bool CreateIfMissing = false,
                DependentChangeNotification ChangeNotificationCallback = null)
            {
                ProjectID = theProjectID;
                LOBID = theLOBID;
                RequestItem = theRequestItem;
                OriginatingInfo = theValueInfo;
                LOBNameValuePairs = theLOBNameValuePairs;
                GlobalNameValuePairs = theGlobalNameValuePairs;
                Request = theRequestType;
                CreateOnSet = CreateIfMissing;
                ValuesChanged = ChangeNotificationCallback;
                // Callers that want the callback run on their own thread must clear this after
                // construction.
                IsAsyncRequest = true; //default action
            }
            /// <summary>
            /// The copy shares both dictionaries and the change delegate with the source but gets
            /// its own clones of RequestItem and OriginatingInfo. NewValue is not copied, and
            /// IsAsyncRequest is true again, as set by the constructor.
            /// </summary>
            public ValueInfoEnvelope Clone()
            {
                ValueInfoEnvelope VIE = new ValueInfoEnvelope(ProjectID, LOBID, RequestItem, OriginatingInfo, GlobalNameValuePairs, LOBNameValuePairs, Request, CreateOnSet, ValuesChanged);
                VIE.RequestItem = RequestItem.Clone();
                VIE.OriginatingInfo = OriginatingInfo.Clone();
                return VIE;
            }
        }

        public bool ApplyBusinessRules(
            DataMap.DataMapItem TagInfo,
            ValueInfo MyValueInfo,
            object[] Value,
            bool CreateIfMissing)
        {
            // turn this off for now
            return true;
        }
        /// <summary>
        /// Our de facto translator between the GUI format and the representaiton in our dictionary
        /// </summary>
        /// <param name="VIE"></param>
        /// <returns></returns>
        public bool SyncCalculation(ValueInfoEnvelope VIE)
        {
            try
            {
                // Calculated items are checked first, so their Calculator runs whatever the
                // Request type is, and the dictionaries are not consulted.
                if (VIE.RequestItem.IsCalculated == true)
                {
                    object MyValue;
                    try
                    {
                        MyValue = VIE.RequestItem.Calculator(VIE);
                        IssueGUIFormatCallback(MyValue, VIE);
                    }
                    catch (Exception err)
                    {
                        //At this time I don't know what the specific exceptions might be, so generic holder until 
                        //we learn (and then there will be a specific handler for them.
                        ErrorHandler.Report("Exception when calculating", err, ErrorHandler.ReportType.Log);
                        IssueErrorCallback("Exception when calculating", VIE);
                        return false;
                    }
                }
                else if (VIE.Request == ValueInfoEnvelope.RequestType.SET_DATA_FROM_GUI_FORMAT)
                {
                    // Only SET_DATA_FROM_GUI_FORMAT writes into the dictionaries here;
                    // SET_DATA_FROM_MATLAB_FORMAT and GET_DATA_MATLAB_FORMAT fall through to
                    // return true with no callback.
                    UpdateCacheData(VIE);
                }
                else if (VIE.Request == ValueInfoEnvelope.RequestType.GET_DATA_GUI_FORMAT)
                {
                    //Search for it in the cached instance
                    try
                    {
                        SymbolEntry MyVal = null;
                        // The LOB dictionary is searched before the project one, so a LOB entry
                        // hides a project entry with the same tag. A null LOB dictionary throws
                        // here and ends in the catch below with an error callback.
                        if (VIE.LOBNameValuePairs.ContainsKey(VIE.RequestItem.MatlabTagName))
                            MyVal = VIE.LOBNameValuePairs[VIE.RequestItem.MatlabTagName];
                        else if (VIE.GlobalNameValuePairs.ContainsKey(VIE.RequestItem.MatlabTagName))
                            MyVal = VIE.GlobalNameValuePairs[VIE.RequestItem.MatlabTagName];

                        if (MyVal != null)
                        {
                            if (MyVal.GUIFormattedValue != null)
                            {
                                IssueGUIFormatCallback(MyVal.GUIFormattedValue, VIE);
                            }
                            else
                            {
                                if (MyVal.MatlabFormattedValue == null)
                                {
                                    IssueErrorCallback("No value has been provided for '" + VIE.RequestItem.GUIName + "'", VIE);
                                    return false;
                                }
                                else
                                {
                                    // The converted value is stored back on the entry, so later
                                    // gets for this symbol take the GUIFormattedValue branch and
                                    // skip the string conversion.
                                    MyVal.GUIFormattedValue =
                                         ShapeConverter.MatlabStringToShape(MyVal.MatlabFormattedValue,
                                                                               VIE.OriginatingInfo.MyShape,
                                                                               VIE.RequestItem.GUIName);
                                    IssueGUIFormatCallback(MyVal.GUIFormattedValue, VIE);
                                }
                            }
                        }
                        else
                        {
                            IssueErrorCallback("Did not find value for item'" + VIE.RequestItem.GUIName + "'", VIE);
                            return false;
                        }
                    }
                    catch (Exception err)
                    {
                        ErrorHandler.Report("Exception when searching dictionary for NVP", err, ErrorHandler.ReportType.Log);
                        IssueErrorCallback("Exception when calculating", VIE);
                        return false;
                    }
                }
                // Reached on success, and also for request types that none of the branches handle.
                return true;
            }
            catch(Exception ex)
            {
                // Errors outside the inner handlers, such as a null RequestItem, are only logged;
                // no error callback is sent and the method returns false.
                ErrorHandler.Report("SyncCalculation unspecified error", ex, ErrorHandler.ReportType.Log);
            }
            return false;
        }
        /// <summary>
        /// Worker loop for one buffer: it empties the buffer, then waits on that buffer's signal.
        /// </summary>
        private void BW_DoWork(object sender, DoWorkEventArgs e)
        {
            int BufferID = (int)e.Argument;
            BackgroundWorker BW = sender as BackgroundWorker;
            while (!BW.CancellationPending)
            {
                // Each popped envelope is processed synchronously on this worker thread, so
                // requests in one buffer run one after another while different buffers run in
                // parallel.
                while (TaskRequestBuffers[BufferID].Count > 0)
                {
                    ValueInfoEnvelope VIE = TaskRequestBuffers[BufferID].Pop();
                    SyncCalculation(VIE);
                }
                // Waits at most one second, so cancellation is rechecked even if no request
                // arrives. A Set that happens while the buffer is being drained leaves the event
                // signalled, so the next wait returns at once and the new item is picked up.
                SignalList[BufferID].WaitOne(1000);
            }
        }

        /// <summary>
        /// Picks the target dictionary by whether LOBNameValuePairs is null: null means a
        /// project-level write against GlobalNameValuePairs only. With CreateOnSet, a missing tag
        /// gets a new entry; otherwise a missing tag produces an error callback and nothing is
        /// written.
        /// </summary>
        public void UpdateCacheData(ValueInfoEnvelope VIE)
        {
            //Determine the synchronized dictionary wherein we have to write our data:

            SymbolEntry SV;
            if (VIE.LOBNameValuePairs == null)
            {
                if (VIE.CreateOnSet == true &&
                    VIE.GlobalNameValuePairs.ContainsKey(VIE.RequestItem.MatlabTagName) == false)
                {
                    // The new entry already holds NewValue in the field matching the request type;
                    // the assignment after the branches writes the same value again.
                    SymbolEntry SVal = new SymbolEntry("", VIE.RequestItem.MatlabTagName, "");
                    if (VIE.Request == ValueInfoEnvelope.RequestType.SET_DATA_FROM_GUI_FORMAT)
                        SVal.GUIFormattedValue = VIE.NewValue;
                    else
                        SVal.MatlabFormattedValue = VIE.NewValue;
                    VIE.GlobalNameValuePairs.Add(VIE.RequestItem.MatlabTagName, SVal);
                }
                else if (VIE.GlobalNameValuePairs.ContainsKey(VIE.RequestItem.MatlabTagName) == false)
                {
                    IssueErrorCallback(
                         "Attempt to set value " + VIE.RequestItem.MatlabTagName + " known by the GUI as " +
                         VIE.RequestItem.GUIName + " does not exist in the project symbol lib",
                         VIE);
                    return;
                }
                SV = VIE.GlobalNameValuePairs[VIE.RequestItem.MatlabTagName];
            }
            else
            {
                // In the LOB case a tag is created only if it is in neither dictionary, and the
                // new entry goes into the LOB dictionary, never the project one.
                if (VIE.CreateOnSet == true &&
                    VIE.LOBNameValuePairs.ContainsKey(VIE.RequestItem.MatlabTagName) == false &&
                    VIE.GlobalNameValuePairs.ContainsKey(VIE.RequestItem.MatlabTagName) == false)
                {
                    SymbolEntry SVal = new SymbolEntry("", VIE.RequestItem.MatlabTagName, "");
                    if (VIE.Request == ValueInfoEnvelope.RequestType.SET_DATA_FROM_GUI_FORMAT)
                        SVal.GUIFormattedValue = VIE.NewValue;
                    else
                        SVal.MatlabFormattedValue = VIE.NewValue;
                    VIE.LOBNameValuePairs.Add(VIE.RequestItem.MatlabTagName, SVal);
                }
                //There's not a entry for that TAG in the in lob dictionary, so lets look at if the dictionary is project level.
                else if(VIE.GlobalNameValuePairs.ContainsKey(VIE.RequestItem.MatlabTagName) == false && 
                        VIE.LOBNameValuePairs.ContainsKey(VIE.RequestItem.MatlabTagName) == false)
                {
                    IssueErrorCallback(
                        "Attempt to set value " + VIE.RequestItem.MatlabTagName + " known by the GUI as " +
                        VIE.RequestItem.GUIName + " does not exist in the project or LOB symbol library[search]",
                        VIE);
                    return;
                }

                // Same priority as the get path: an existing LOB entry is updated in preference to
                // a project entry with the same tag.
                if (VIE.LOBNameValuePairs.ContainsKey(VIE.RequestItem.MatlabTagName))
                    SV = VIE.LOBNameValuePairs[VIE.RequestItem.MatlabTagName];
                else if (VIE.GlobalNameValuePairs.ContainsKey(VIE.RequestItem.MatlabTagName))
                    SV = VIE.GlobalNameValuePairs[VIE.RequestItem.MatlabTagName];
                else
                {
                    IssueErrorCallback("Attempt to set value " + VIE.RequestItem.MatlabTagName + " known by the GUI as " +
                        VIE.RequestItem.GUIName + " does not exist in the project or LOB symbol library[value assignment]",
                        VIE);
                    return;
                }
            }

            // For a request that is neither set type, no field is changed, but the callback and
            // the dependency notice below still run.
            if (VIE.Request == ValueInfoEnvelope.RequestType.SET_DATA_FROM_GUI_FORMAT)
                SV.GUIFormattedValue = VIE.NewValue;
            else if (VIE.Request == ValueInfoEnvelope.RequestType.SET_DATA_FROM_MATLAB_FORMAT)
                SV.MatlabFormattedValue = VIE.NewValue;

            // Echoes the stored value back to the requester through the shape and type conversion,
            // confirming the write.
            IssueGUIFormatCallback(VIE.NewValue, VIE);

            // The last argument is true exactly when the project-level path above was taken.
            DetermineDataDependancies(VIE, SV, (VIE.LOBNameValuePairs == null));
        }

        /// <summary>
        /// Always posts through the dispatcher regardless of IsAsyncRequest, and skips the post
        /// when there is no listener or the list is empty.
        /// </summary>
        private void IssueDependancyCallback(ValueInfoEnvelope VIE, List<string> Dependancies)
        {
            if (VIE.ValuesChanged != null && Dependancies.Count > 0)
            {
                try
                {
                    Application.Current.Dispatcher.BeginInvoke(VIE.ValuesChanged, Dependancies);
                }
                catch (Exception exception)
                {
                    ErrorHandler.Report("BusinessLogicTasking:IssueErrorCallback", exception, ErrorHandler.ReportType.Log);
                }
            }
        }

        /// <summary>
        /// With BackgroundProcess set, the return value only says the request was queued, and its
        /// result arrives later through callbacks. Otherwise it returns SyncCalculation's result.
        /// </summary>
        public bool RequestProcessing(ValueInfoEnvelope VIE, bool BackgroundProcess = false)
        {
            try
            {
                if (BackgroundProcess)
                {
                    // The lock keeps the push, the signal and the index advance together, so
                    // concurrent callers never share or skip a buffer. Example with 16 buffers: a
                    // request at index 15 goes to buffer 15, then the index becomes 16 and wraps
                    // to 0.
                    lock (syncRoot)
                    {
                        TaskRequestBuffers[NextBufferIndex].Push(VIE);
                        SignalList[NextBufferIndex].Set();
                        NextBufferIndex++;
                        if (NextBufferIndex >= NumberBuffers)
                            NextBufferIndex = 0;
                    }
                    return true;
                }
                else
                    return SyncCalculation(VIE);
            }
            catch (Exception exception)
            {
                ErrorHandler.Report("RequestProcessign", exception, ErrorHandler.ReportType.Log);
                return false;
            }
        }
        /// <summary>
        /// Maps a changed item to the GUI names that depend on it. Only 'Paid_CumTri' has
        /// dependents, six of them; for any other name the list stays empty and
        /// IssueDependancyCallback sends nothing.
        /// </summary>
        public void DetermineDataDependancies(ValueInfoEnvelope VIE, SymbolEntry CurrentSymbol, bool IsProjectLevel)
        {
            List<string> callbackUpdatesItem = new List<string>();
            if (VIE.RequestItem.GUIName == "Paid_CumTri")
            {
                callbackUpdatesItem.Add("Paid_IncrTri");
                callbackUpdatesItem.Add("PaidLinkRatios");
                callbackUpdatesItem.Add("PaidSimpleAverage");
                callbackUpdatesItem.Add("Paid");
                callbackUpdatesItem.Add("Paid_CumFittedTri");
                callbackUpdatesItem.Add("Paid_UnSPResiduals");
            }
            IssueDependancyCallback(VIE, callbackUpdatesItem);
        }
    }
}
