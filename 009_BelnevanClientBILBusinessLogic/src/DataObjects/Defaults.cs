using System;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

using Belnevan.Client.Common;

using System.Xml.Linq;

namespace Belnevan.Client.BIL.BusinessLogic.DataObjects
{
    /// <summary>
    /// This is a process-wide cache of default symbols read from ProjectDefaults.xml. Project
    /// entries are kept once, and line-of-business entries are rebuilt on each load.
    /// </summary>
    public sealed class Defaults
    {
        public Defaults ()
        {
        }

        private static readonly Defaults _instance = new Defaults ();
        private SynchronizedDictionary<string, SymbolEntry> LocalDefaultGlobalsDictionary;

        private SynchronizedDictionary<string, SymbolEntry> LocalDefaultLOBDictionary;

        private BackgroundWorker WorkerBee;

        private bool DeveloperMode { get; set; } = false;

        private static int Index = -1;

        public static Defaults Instance
        {
            get { return _instance; }
        }

        public bool LoadDefaults (  object StartupCallback )
        {
            try
            {
                // The worker is reused across calls. Calling this again while it is still running
                // makes RunWorkerAsync throw, which is reported and returns false.
                if ( WorkerBee == null )
                {
                    WorkerBee = new BackgroundWorker ();
                }

                WorkerBee.WorkerSupportsCancellation = false;
                WorkerBee.WorkerReportsProgress = false;

                // Each handler is removed before it is added, so repeated calls keep exactly one
                // subscription. Without this the cache would load several times and the callback
                // would fire once per extra handler.
                WorkerBee.DoWork -= new DoWorkEventHandler ( WorkerBee_DoWork );
                WorkerBee.DoWork += new DoWorkEventHandler ( WorkerBee_DoWork );

                WorkerBee.RunWorkerCompleted -= new RunWorkerCompletedEventHandler ( WorkerBee_RunWorkerCompleted );
                WorkerBee.RunWorkerCompleted += new RunWorkerCompletedEventHandler ( WorkerBee_RunWorkerCompleted );

                WorkerBee.RunWorkerAsync (StartupCallback);

                return true;
            }
            catch ( Exception ex )
            {
                ErrorHandler.Report ( "Failed loading defaults", ex );
            }

            return false;
        }

        void WorkerBee_DoWork ( object sender, DoWorkEventArgs e )
        {
            e.Result = new Tuple<Object, bool>( e.Argument, LoadAllDefaultsIntoCache () );
        }

        void WorkerBee_RunWorkerCompleted ( object sender, RunWorkerCompletedEventArgs e )
        {

            // If LoadAllDefaultsIntoCache throws past its own catch, e.Result access rethrows. The
            // callback is called dynamically with (bool success, string), so any delegate or
            // object accepting that pair works.
            var resultTuple = e.Result as Tuple<Object, bool>;
            dynamic callBack = resultTuple.Item1;
            if ( callBack != null )
            {
                callBack ( resultTuple.Item2, "finished" );
            }
        }

        private void CheckMode ()
        {
            DeveloperMode = false;

            var args = Environment.GetCommandLineArgs ();

            var val = "";
            for ( int i = 0; i < args.Length; i++ )
            {
                val = args [ i ].ToLower ();

                // This matches any argument containing both "developermode" and "true",
                // case-insensitively, in any form such as "-developermode=true".
                if ( val.IndexOf ( "developermode" ) != -1 )
                {
                    if ( val.IndexOf ( "true" ) != -1 )
                    {
                        DeveloperMode = true;
                        break;
                    }
                }
            }
        }

        private string EnsureASCIIOnly ( string Value )
        {
            if ( !string.IsNullOrEmpty ( Value ) )
            {
                // This strips every character above U+007F, so accented letters are dropped rather
                // than transliterated. Null or empty input is returned unchanged.
                return Regex.Replace ( Value, @"[^\u0000-\u007F]", string.Empty );
            }

            return Value;
        }

        public static string DataScrubber ( string Value )
        {
            // This method makes an attempt to find valid data inside a 
            // string containing invalid data. The formatted data for instance
            // should contain valid replacement data at this point. This method
            // should be used with extreme care because it's function is to put
            // default values back in only when GetUnformattedValues fails and we
            // are forced to save what (we can) of the tag back
            double tVal = 0;
            DateTime tTimeVal = DateTime.Now;
            var val = new StringBuilder ();
            // Rows are split on ';' and cells on ','. Each cell is replaced by a type-shaped
            // default: a number with '.' or a leading "NaN" becomes NaN, other numbers become 0,
            // dates become the current time, and anything else becomes empty. For example,
            // "1.5,2;x" gives "NaN,0;".
            var rows = Value.Split ( ';' );

            for ( int i = 0; i < rows.Length; i++ )
            {
                var columns = rows [ i ].Split ( ',' );

                var StringValues = new StringBuilder ();

                //String cell array
                for ( int y = 0; y < columns.Length; y++ )
                {
                    var cellValue = columns [ y ];
                    // double.TryParse runs first, so a cell that parses as both a number and a
                    // date is treated as a number.
                    if ( double.TryParse ( cellValue, out tVal ) )
                    {
                        // A '.' character or a leading NaN indicates a double - it is saved as NaN
                        if ( cellValue.IndexOf ( '.' ) != -1 || cellValue.IndexOf ( "NaN" ) == 0 )
                        {
                            val.Append ( "NaN" );
                        }
                        else
                        {
                            // create default value in this case (whole numbers should be saved as 0
                            // since they are probably integers)
                            val.Append ( "0" );
                        }
                    }
                    else if ( DateTime.TryParse ( cellValue, out tTimeVal ) )
                    {
                        // Take care of a date
                        val.Append ( DateTime.Now.ToString () );
                    }
                    else
                    {
                        // Fall back to the empty string
                        val.Append ( "" );
                    }

                    if ( y != columns.Length - 1 )
                    {
                        val.Append ( ',' );
                    }
                }


                val.Append ( StringValues.ToString () );

                // A semicolon separates the rows
                if ( i != rows.Length - 1 )
                {
                    val.Append ( ';' );
                }
            }

            return val.ToString ();
        }

        private string RemoveDefaultValues ( String RemovableValue, String Value )
        {
            // Do NOT clean for developers - or cleaning means something different
            // for the developers
            if ( DeveloperMode == true )
            {
                return Value;
            }

            // Remove default values under the condition that the 'remove_default_values'
            // attribute is set 'T' or true or on.
            if ( string.Compare ( RemovableValue, "T", true ) == 0 )
            {
                return DataScrubber ( Value );
            }

            // if all else fails pass through to continue
            return Value;
        }

        /// <summary>
        /// This is a synchronous call
        /// </summary>
        private bool LoadAllDefaultsIntoCache ()
        {
            SymbolEntry MySymbolEntry = null;

            bool IsProjectGlobal = false;

            try
            {
                // The lock keeps a getter from reading or reloading the dictionaries while the
                // background load fills them; the catch below reports after it is released.
                lock ( this )
                {
                    CheckMode ();

                    // Create LOB object
                    LocalDefaultLOBDictionary = new SynchronizedDictionary<string, SymbolEntry> ();

                    // Create Project object only if this is the first time loading
                    bool Create = false;
                    // Project globals are filled only on the first successful allocation, so later
                    // reloads keep the first project set while line-of-business entries are replaced
                    // each time.
                    if ( LocalDefaultGlobalsDictionary == null )
                    {
                        LocalDefaultGlobalsDictionary = new SynchronizedDictionary<string, SymbolEntry> ();
                        Create = true;
                    }

                    var configFile = new Utilities ( ).ReadInitializationFile ( Utilities.GetRunDirectory ( true ) + "ConfigurationData\\ProjectDefaults.xml" );
                    if ( !string.IsNullOrEmpty ( configFile ) )
                    {
                        var DataItems = from x in XDocument.Parse ( configFile ).Descendants ().AsEnumerable ()
                                        where x.Name == "default"
                                        select x;
                        foreach ( var Item in DataItems.Cast<XElement> () )
                        {
                            // Optionally remove defaults without requiring the code to do this 
                            // This costs more but also makes sense because the file specifies that this is
                            // possible.  MatlabFormatedValue is overwritten because it is entirely possible that
                            // the existing MatlabFormattedValue doesn't reflect what the GUIFormattedValue value
                            // should be (based on default values).
                            var MatlabFormattedValue = RemoveDefaultValues ( (string) Item.Attribute ( "remove_default_values" ), EnsureASCIIOnly ( Item.Value ) );


                            // The parent element name, lowercased, becomes the first SymbolEntry
                            // argument. An element under <project> is sorted into the globals.
                            MySymbolEntry = new SymbolEntry ( EnsureASCIIOnly ( Item.Parent.Name.ToString ().ToLower () ),
                                            EnsureASCIIOnly ( Item.Attribute ( XName.Get ( "name" ) ).Value ),
                                            MatlabFormattedValue );

                            if ( string.Compare ( Item.Parent.Name.ToString (), "project", StringComparison.InvariantCultureIgnoreCase ) == 0 )
                            {
                                IsProjectGlobal = true;

                                if ( Create == true )
                                {
                                    LocalDefaultGlobalsDictionary.Add ( MySymbolEntry.TagID, MySymbolEntry );
                                }
                            }
                            else
                            {
                                IsProjectGlobal = false;
                                // Duplicate tag IDs throw from Add, which aborts the whole load.
                                // Entries already added stay in the dictionaries.
                                LocalDefaultLOBDictionary.Add ( MySymbolEntry.TagID, MySymbolEntry );
                            }
                        }

                        return true;
                    }

                    // A missing or empty file still counts as success, leaving the line-of-business
                    // dictionary empty.
                    return true;
                }
            }
            catch ( Exception ex )
            {
                string Location = "LOB";
                if ( IsProjectGlobal )
                {
                    Location = "Project";
                }

                ErrorHandler.Report ( "Failed to load defaults: duplicate key found in " + Location +
                                        " called '" + MySymbolEntry?.TagID + "'", ex );
            }

            return false;
        }
        public SynchronizedDictionary<string, SymbolEntry> GetGlobalDefaults ()
        {
            // Each call reloads the file synchronously on the calling thread, and waits for any
            // background load that is already running.
            LoadAllDefaultsIntoCache ();

            if ( LocalDefaultGlobalsDictionary == null )
            {
                ErrorHandler.Report ( "Defaults(Global) are not available at this time" );
                return null;
            }

            return LocalDefaultGlobalsDictionary;
        }

        public SynchronizedDictionary<string, SymbolEntry> GetLOBDefaults ()
        {
            LoadAllDefaultsIntoCache ();

            if ( LocalDefaultLOBDictionary == null )
            {
                ErrorHandler.Report ( "Defaults(LOB) are not available at this time" );
                return null;
            }

            return LocalDefaultLOBDictionary;
        }
    }
}
