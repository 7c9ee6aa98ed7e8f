using Solrotec.LossReserving.ML.Interface;
using Newtonsoft.Json;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Belnevan.Client.MIL.ServiceExecutionLayer.Services.DTOs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace Belnevan.Client.MIL.ServiceExecutionLayer
{
    /// <summary>
    /// Creates a strongly typed event data object to use when calling the heavy compute service notification methods in the tool
    /// </summary>
    /// <remarks>
    /// Strongly using this object will ensure that all the necessary inputs are provided when attempting to execute a service 
    /// as well as mitigate errors of the service thinking it received all inputs
    /// </remarks>
    public class ServiceEventData : EventArgs
    {
        /// <summary>
        /// The various significant input possibilities to be checked during construction
        /// </summary>
        public enum InputStatusFlag
        {
            /// <summary>The inputs where correct</summary>
            InputCorrect,
            /// <summary>The user did not include the server name in the service data</summary>
            NoServerName,
            /// <summary>The user did not include the site name in the service data</summary>
            NoSiteName,
            /// <summary>The user did not include the account name in the service data</summary>
            NoAccount,
            /// <summary>The user did not include the password in the service data</summary>
            NoPassword,
            /// <summary>The user did not include the input XML in the service data</summary>
            NoInputXML,
            /// <summary>The user did not include the service name in the service data</summary>
            NoServiceName,
            /// <summary>The user did not include the UID of the object calling the service</summary>
            NoRenderEngineUID,
            /// <summary>The user not include the LOBs the service should operate on</summary>
            NoLOBs
        }

        #region Properties
        /// <summary>
        /// The account name for which the call is happening
        /// </summary>
        /// <remarks>
        /// Used for authorization/login purposes
        /// </remarks>
        public string AccountName { get; set; }
        /// <summary>
        /// The password for the provided account
        /// </summary>
        /// <remarks>
        /// Used for authorization/login purposes
        /// </remarks>
        public string Password { get; set; }
        /// <summary>
        /// The server where the database on which the service should operate is located
        /// </summary>
        /// <remarks>
        /// Used for authorization/login purposes
        /// </remarks>
        public string Server { get; set; }
        /// <summary>
        /// The site where the database on which the service should operate is located
        /// </summary>
        /// <remarks>
        /// Used for authorization/login purposes
        /// </remarks>
        public string Site { get; set; }
        /// <summary>
        /// The name of the service to call
        /// </summary>
        public string ServiceName { get; set; }
        public string Descriptor { get; set; }
        public string Description { get; set; }
        private IDataBag _InputXML;
        /// <summary>
        /// The input XML to provide to the service
        /// </summary>
        public IDataBag InputXML { 
            get => _InputXML; 
            set {
                _InputXML = value;
                // Passes an empty string when the bag is null; SegmentName then fails to parse it,
                // and the error is reported inside TestConsoleLog. ServiceName is read at
                // assignment time, so it should be set before InputXML for the dump file to be
                // named correctly.
                TestConsoleLog(ServiceName, true, value == null ? "" : value.Source);
            } 
        }

        /// <summary>
        /// UID of the calling object
        /// </summary>
        /// <remarks>
        /// Used by the callback method to send UpdateStatus messages back to the render engine. 
        /// </remarks>
        public string RenderEngineUID { get; set; }
        /// <summary>
        /// An object optionally used to send back to the render engine on callback
        /// </summary>        
        public object RenderEngineTag { get; set; }

        /// <summary>
        /// Optional flag to run this service locally instead of via ACE server
        /// </summary>
        public bool ExecuteLocally { get; set; } = false;

        /// <summary>
        /// The callback method to use when the service completes
        /// </summary>
        ExecutionStatus ServiceCallback { get; set; }

        /// <summary>
        /// Current token for web services
        /// </summary>
        public string Token { get; set; } = null;

        private string _OutputXML = string.Empty;
        /// <summary>
        /// The output XML from the service
        /// </summary>
        public string OutputXML { get => _OutputXML; set {
                _OutputXML = value;
                // Every assignment may write a dump file, including assignments of empty or
                // non-XML text, which are reported as failures.
                TestConsoleLog(ServiceName, false, value);
            }
        }

        /// <summary>
        /// Optional job status object that contains percent completion and other status information for a service
        /// </summary>
        public JobStatusDto JobStatus { get; set; }

        private IDataBag _output;
        /// <summary>
        /// The output XML result from the service
        /// </summary>
        public IDataBag Output {
            // Built from _OutputXML only on first read while no output is cached. If OutputXML is
            // set again later, the cached bag is not rebuilt from the new text.
            get {
                // Lazy load it from the output XML
                if (_output == null && !string.IsNullOrWhiteSpace(_OutputXML))
                {
                    _output = new XmlDataBag
                    {
                        Source = _OutputXML, ServiceName = ServiceName
                    };
                }
                return _output;
            }
            set
            {
                // Assigning null here clears the cache, so the next read rebuilds the bag from the
                // current OutputXML.
                _output = value;
            }
        }
        /// <summary>
        /// The status of the model execution if it is a modeling service
        /// </summary>
        /// <remarks>
        /// This status will be set by the modeling service - for non-modeling services, will return ModelComplete and nulls 
        /// for the Status and StatusCode properties from the ModelOutput in the ModelResult
        /// </remarks>
        public ModelStatusType Status { get; set; }
        /// <summary>
        /// Status of the input data when trying to call a signficant service
        /// </summary>
        /// <remarks>
        /// This status will let the calling object know that their service should not be called, which mitigates any service errors
        /// that may try to occur when the service has no data or the wrong data to operate on
        /// </remarks>
        public InputStatusFlag InputStatus { get; set; }

        /// <summary>
        /// List of status messages that the caller of the service may have sent back during the process of running the sevice
        /// </summary>
        public List<string> StatusMessages { get; set; }
        #endregion Properties

        #region Constructor

        /// <summary>
        /// Creates standard service data
        /// </summary>
        /// <param name="theServiceCallback">The callback method to use after the service completes</param>
        /// <param name="theServiceName">Name of the service to call</param>
        /// <param name="theInputXML">The input data to provide to the service</param>
        /// <param name="theRenderEngineUID">UID of the calling object - used to if the object has more than one instantiation</param>
        /// <param name="theRenderEngineTag">Optional - object to pass back to your callback method</param>
        /// <remarks>
        /// Sets the overall input status flag if the service name, the calling UID or the input data is missing
        /// </remarks>
        public ServiceEventData(ExecutionStatus theServiceCallback, 
            string theServiceName, IDataBag theInputXML, 
            string theRenderEngineUID, object theRenderEngineTag = null)
        {
            // Each check below returns at its first failure, so InputStatus names only the first
            // missing item in this order: service name, render engine UID, input XML. On an early
            // return the later properties stay unset, including StatusMessages, which is left
            // null.
            InputStatus = InputStatusFlag.InputCorrect;
            if (string.IsNullOrEmpty(theServiceName))
            {
                InputStatus = InputStatusFlag.NoServiceName;
                return;
            }

            ServiceName = theServiceName;

            if (string.IsNullOrEmpty(theRenderEngineUID))
            {
                InputStatus = InputStatusFlag.NoRenderEngineUID;
                return;
            }

            RenderEngineUID = theRenderEngineUID;

            // IsEmpty counts as missing too, so a data bag that exists but holds nothing still
            // yields NoInputXML.
            if (theInputXML == null || theInputXML.IsEmpty)
            {
                InputStatus = InputStatusFlag.NoInputXML;
                return;
            }

            // Setting the property rather than the field runs the setter, which can dump the input
            // XML to a file when datadump.txt is present.
            InputXML = theInputXML;
            RenderEngineTag = theRenderEngineTag;
            // The callback is stored only when every earlier check passes, so for incomplete input
            // Callback() does nothing.
            ServiceCallback = theServiceCallback;
            StatusMessages = new List<string>();
            Status = ModelStatusType.ModelComplete;
        }

        /// <summary>
        /// Creates "heavy" compute service event data object - for services using the ACE database
        /// </summary>
        /// <remarks>
        /// Sets the overall input status flag if the service name, the calling UID, the input data, the account,
        /// the password, the server or the site is missing
        /// </remarks>
        public ServiceEventData(ExecutionStatus theServiceCallback, string theAccount, string thePassword, string theServer,
            string theSite, string theServiceName, string theDescriptor, string theDescription,
            IDataBag theInputXML, string theRenderEngineUID, object theRenderEngineTag = null) :
            this(theServiceCallback, theServiceName, theInputXML, theRenderEngineUID, theRenderEngineTag)
        {
            // The base constructor runs first and may already have set a failure flag; these
            // checks then run anyway and a later failure here replaces that flag. They stop at the
            // first missing item in the order account, password, server, site.
            if (string.IsNullOrEmpty(theAccount))
            {
                InputStatus = InputStatusFlag.NoAccount;
                return;
            }

            AccountName = theAccount;

            if (string.IsNullOrEmpty(thePassword))
            {
                InputStatus = InputStatusFlag.NoPassword;
                return;
            }

            Password = thePassword;

            if (string.IsNullOrEmpty(theServer))
            {
                InputStatus = InputStatusFlag.NoServerName;
                return;
            }

            Server = theServer;

            if (string.IsNullOrEmpty(theSite))
            {
                InputStatus = InputStatusFlag.NoSiteName;
                return;
            }

            Site = theSite;

            // Null descriptor and description become empty strings, so later code reading these
            // two never sees null once construction completes.
            Description = theDescription == null ? "" : theDescription;
            Descriptor = theDescriptor == null ? "" : theDescriptor;

            // The list and the status are set again here because this constructor may have been
            // reached after the base constructor returned early without setting them.
            StatusMessages = new List<string>();
            Status = ModelStatusType.ModelComplete;
        }

        #endregion Constructor

        /// <summary>
        /// Writes the XML to a file only when a datadump.txt file sits beside the assembly. That
        /// file holds the target folder path, and the folder is created if needed. Any exception,
        /// including a parse failure in SegmentName, is reported and swallowed, so setting InputXML
        /// or OutputXML never throws from here.
        /// </summary>
        private void TestConsoleLog(string ServiceName, bool IsInputXML, string XML)
        {
            try
            {
                // CodeBase is a URI, so GetDirectoryName returns text beginning with "file:\";
                // that prefix is stripped to leave a plain file-system path.
                var baseFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase) + "\\datadump.txt";
                if (baseFilePath.IndexOf("file:\\") != -1)
                {
                    baseFilePath = baseFilePath.Replace("file:\\", "");
                }

                if (File.Exists(baseFilePath))
                {
                    var valueFromFile = File.ReadAllText(baseFilePath);
                    // A trailing backslash is ensured because the file name is appended by plain
                    // concatenation below.
                    if (!valueFromFile.EndsWith("\\")) { valueFromFile = valueFromFile + "\\"; }
                    if (!Directory.Exists(valueFromFile))
                    {
                        Directory.CreateDirectory(valueFromFile);
                    }

                    var local = "local";
                    // The file name takes the form segment_service_locality_xmlin.xml, or
                    // _xmlout.xml for output. For example, sheet "Paid", service "Chainladder" and
                    // run location "server" give Paid_Chainladder_server_xmlin.xml. Files with the
                    // same three parts overwrite each other.
                    var fileName = this.SegmentName(XML, out local) + "_" + ServiceName + "_" + local + "_xmlin.xml";
                    if (IsInputXML == false)
                    {
                        fileName = this.SegmentName(XML, out local) + "_" + ServiceName + "_" + local + "_xmlout.xml";
                    }

                    File.WriteAllText(valueFromFile + fileName, XML);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Report("Failed to log test console info when executing service - " + ex.ToString());
            }
        }

        /// <summary>
        /// The segment is the value of the first element whose name contains "SheetName", or "ALL"
        /// if more than one such element exists, or empty if none does. Locality defaults to
        /// "local" and takes the value of the last RunLocation element, compared without regard to
        /// case. Throws if XML does not parse.
        /// </summary>
        private string SegmentName(string XML, out string Locality)
        {
            Locality = "local";
            var xdoc = XDocument.Parse(XML);

            var fileFirstPartName = string.Empty;
            foreach (var node in xdoc.Descendants())
            {
                if (node.Name.LocalName.Contains("SheetName"))
                {
                    if (fileFirstPartName == string.Empty)
                    {
                        fileFirstPartName = node.Value;
                    }
                    else
                    {
                        fileFirstPartName = "ALL";
                    }

                }
                else if (string.Compare(node.Name.LocalName, "RunLocation", true) == 0)
                {
                    Locality = node.Value.ToString();
                }
            }

            return fileFirstPartName;
        }
        /// <summary>
        /// Sets messages and status for rendering purposes that is updated from a background thread
        /// </summary>
        /// <param name="message">Message to send back to calling object</param>
        /// <param name="status">Status of the model execution</param>
        /// <remarks>
        /// This will guarantee that the UpdateStatus method is properly invoked on the object calling the service without
        /// the object implementing their own UpdateStatus mechanism outside of the service call
        /// </remarks>
        public void UpdateStatus(string message = null, ModelStatusType? status = null)
        {
            // Blank or whitespace-only messages are not recorded, but the callback still fires.
            // Throws if StatusMessages is null, which happens when construction failed an input
            // check.
            if (!string.IsNullOrWhiteSpace(message))
            {
                StatusMessages.Add(message);
            }

            // A null status keeps the current Status, so callers can report a message without
            // changing the state.
            if (status != null)
            {
                Status = status.Value;
            }

            Callback();
        }

        /// <summary>
        /// Performs the callback upon completion or during the process of the service
        /// </summary>        
        public void Callback()
        {
            if (ServiceCallback != null)
            {
                // Reading Output here may build the lazy output bag. Output is null while no
                // output XML has been set.
                ServiceCallback.Invoke(RenderEngineUID, RenderEngineTag, Output, StatusMessages, Status);
            }
        }
    }
}
