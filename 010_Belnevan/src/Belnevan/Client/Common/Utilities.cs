/*
 * Collects static helpers for the client: lazily built and created folders for configuration
 * (under the roaming application data folder) and data (under the Personal folder), file dialogs
 * that return an empty string on cancel, name cleaners for segments and ranges, a first-line check
 * that classifies project files, and a small CSV writer. CompanyName and ApplicationName feed the
 * folder paths and dialog titles, so changing them moves where settings and data live. The two
 * instance methods, ReadInitializationFile and RetrieveMasterOrderList, report or log failures
 * instead of throwing, while the other helpers mostly let exceptions reach the caller.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Windows.Forms;
using System.Reflection;

using Solrotec.ReservePro.ObjectModel;

namespace Belnevan.Client.Common
{
    public class Utilities
    {
        /// <summary>
        /// Cache for ConfigurationDir and, below, DataDir; each stays empty until the first read,
        /// which builds the path and creates the folder once.
        /// </summary>
        static string _ConfigDir;
        static string _dataDir;

        public static string ConfigurationDir
        {
            get
            {
                // Only the first read computes and creates the folder; later reads return the
                // cached path without checking that the folder still exists.
                if (string.IsNullOrEmpty(_ConfigDir))
                {
                    _ConfigDir = GetConfigDir();
                    if (!Directory.Exists(_ConfigDir))
                        Directory.CreateDirectory(_ConfigDir);
                }

                return _ConfigDir;
            }
        }

        public static string DataDir
        {
            get
            {
                if (string.IsNullOrEmpty(_dataDir))
                {
                    // When the Personal folder path comes back empty, the fixed fallback below is
                    // used instead.
                    string dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    if (string.IsNullOrEmpty(dir))
                        dir = "D:\\home\\data";

                    _dataDir = Path.Combine(dir, CompanyName, ApplicationName);
                    if (!Directory.Exists(_dataDir))
                        Directory.CreateDirectory(_dataDir);
                }

                return _dataDir;
            }
        }

        /// <summary>
        /// Classification returned by getFileType; the numeric values are explicit, so reordering
        /// the members keeps them stable.
        /// </summary>
        public enum FileTypes
        {
            NovusProject = 0,
            NovusZipProject = 1,
            ReservePro = 2
        }

        /// <summary>
        /// These names are public and writable; dialog filters and titles read them on every call,
        /// but the two folder properties keep whatever they built on first use.
        /// </summary>
        public static string ApplicationCodeName = "Novus";
        public static string ApplicationName = "Arius";
        public static string CompanyName = "Solrotec";
        /// <summary>
        /// Allowed characters for MakeValidSegmentName: ASCII letters, digits, underscore, hyphen
        /// and space.
        /// </summary>
        static string ValidSegmentNameChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789_- ";

        /// <summary>
        /// Returns the whole file as one string, or null after reporting through
        /// ErrorHandler.Report when the file cannot be opened or read.
        /// </summary>
        public string ReadInitializationFile(string QualifiedPathFilename)
        {
            try
            {
                var Data = "";
                using (var Reader = new StreamReader(QualifiedPathFilename))
                {
                    Data = Reader.ReadToEnd();
                }
                return Data;

            }
            catch (Exception e)
            {
                ErrorHandler.Report("Failed to read file '" + QualifiedPathFilename + "'",
                    e,
                    ErrorHandler.ReportType.ERROR,
                    null);
            }

            return null;
        }

        public List<string> RetrieveMasterOrderList()
        {
            var listing = new List<string>();
            try
            {
                // GetRunDirectory(true) ends in a backslash, so the relative path can be appended
                // directly.
                var ConfigFile = GetRunDirectory(true) + "ConfigurationData\\ExportConfiguration.xml";
                XDocument doc = XDocument.Load(ConfigFile);

                var objectElements = doc.Element("exportconfiguration").Element("export_render_ordering").Elements("object");

                // The sort runs when the foreach starts and parses every masterindex with
                // int.Parse first, so a missing or non-numeric masterindex throws before anything
                // is added and the method returns an empty list.
                IOrderedEnumerable<XElement> qry = from s in objectElements
                                                   orderby int.Parse((string)s.Attribute("masterindex"))
                                                   select s;

                foreach (var obj in qry)
                {
                    // Entries whose exportid is Not_Set, in any letter case, are left out; an
                    // object with no exportid attribute throws here, and the catch keeps whatever
                    // ids were already added.
                    if (string.Compare(obj.Attribute("exportid").Value, "Not_Set", true) != 0)
                    {
                        listing.Add(obj.Attribute("exportid").Value);
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are only logged, so callers always get a list, possibly empty or
                // partial.
                ErrorHandler.Log(e.ToString(), "RetrieveMasterOrderList");
            }

            return listing;
        }

        public static string GetRunDirectory(bool EnsureClosingSlash = true)
        {
            // Folder holding the executing assembly's file, which need not be the current working
            // directory.
            string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (EnsureClosingSlash && !dir.EndsWith(@"\"))
                dir = dir + @"\";

            return dir;
        }

        public static string CreateLOBPrefix(int Index)
        {
            if (Index < 0)
                return string.Empty;
            // Pads to at least four digits: Index 7 gives LOB0007_, Index 12345 gives LOB12345_,
            // zero gives LOB0000_.
            return "LOB" + Index.ToString("0000") + "_";

        }

        public static bool ToBoolean(string Value)
        {
            var BoolStrings = new string[] { "yes", "true", "1", "ok" };
            // Matching is against the lower-cased input, so YES and True count as true; any other
            // text, including an empty string, is false, and a null Value throws.
            return BoolStrings.Contains(Value.ToLower());
        }

        public static string MakeValidSegmentName(string SegmentName)
        {
            string result = string.Empty;
            foreach (char c in SegmentName)
            {
                // Each character is kept or swapped one for one, so the result has the input's
                // length, plus one if an underscore is prefixed.
                if (ValidSegmentNameChars.Contains(c))
                    result += c.ToString();
                else
                    result += "_";
            }
            // A leading digit gets an underscore in front: 3rd.Qtr becomes 3rd_Qtr, then _3rd_Qtr.
            // An empty SegmentName leaves result empty, and indexing it throws.
            if (char.IsDigit(result[0]))
                result = result.Insert(0, "_");
            return result;
        }

        /// <summary>
        /// Excel Range names have to be valid object names.
        /// Letters|digit|"_"
        /// so we will just remove any invalid characters
        /// </summary>
        public static string MakeValidExcelRangeName(string SegmentName)
        {
            var sb = new StringBuilder();
            foreach (char character in SegmentName)
            {
                // Unlike MakeValidSegmentName, other characters are dropped rather than replaced,
                // and IsLetterOrDigit also accepts non-ASCII letters and digits. Example: Q1
                // Net/Gross gives Q1 NetGross, then Q1_NetGross.
                if (Char.IsLetterOrDigit(character) || character == ' ' || character == '_')
                {
                    sb.Append(character);
                }
            }
            // Spaces are swapped only after filtering, so every kept space ends up as an
            // underscore.
            sb.Replace(" ", "_");
            return sb.ToString();
        }

        public static string GetQualifiedSaveFilename(string DefaultName = "")
        {

            // Fixed project folder under Personal, built from literal text rather than CompanyName
            // and ApplicationName; CreateDirectory does nothing when the folder already exists.
            var AriusInitialDirectory = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                @"Solrotec\Arius\Arius Projects");
            Directory.CreateDirectory(AriusInitialDirectory);
            SaveFileDialog dialog = new SaveFileDialog();
            // With a default name the dialog opens in the project folder; without one no
            // InitialDirectory is set, and RestoreDirectory puts the process's current directory
            // back after the dialog closes.
            if (!string.IsNullOrEmpty(DefaultName))
            {
                dialog.InitialDirectory = AriusInitialDirectory;
                dialog.RestoreDirectory = false;
            }
            else
            {
                dialog.RestoreDirectory = true;
            }
            dialog.Filter = ApplicationName + " Project (*.apj)|*.apj|All Files (*.*)|*.*";
            dialog.FilterIndex = 1;
            dialog.OverwritePrompt = true;
            // With DefaultExt apj, a typed name without an extension gets .apj appended.
            dialog.AddExtension = true;
            dialog.CheckPathExists = true;
            dialog.DefaultExt = "apj";
            dialog.Title = ApplicationName + " Save File";
            dialog.FileName = DefaultName;

            // Only Cancel counts as no choice; any other result returns the chosen path, which
            // OverwritePrompt has already confirmed if the file exists.
            if (dialog.ShowDialog() == DialogResult.Cancel)
                return string.Empty;

            return dialog.FileName;
        }

        public static string GetQualifiedLoadFilename(bool ImportingXML = false)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            dialog.Filter = ApplicationName + " Project (*.apj)|*.apj|All Files (*.*)|*.*";
            // When importing, the project filter is replaced entirely, so FilterIndex 1 selects
            // the XML filter instead.
            if (ImportingXML)
            {
                dialog.Filter = "RVM 1.5 Exported Data (*.xml)|*.xml|All Files (*.*)|*.*";
            }
            dialog.FilterIndex = 1;
            dialog.Title = ApplicationName + " Load File";
            dialog.CheckFileExists = true;

            if (dialog.ShowDialog() == DialogResult.Cancel)
                return string.Empty;

            return dialog.FileName;
        }

        /// <summary>
        /// Same as the overload above, except that the caller chooses the starting folder.
        /// </summary>
        public static string GetQualifiedLoadFilename(string initialDirectory, bool ImportingXML = false)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.InitialDirectory = initialDirectory;
            dialog.Filter = ApplicationName + " Project (*.apj)|*.apj|All Files (*.*)|*.*";
            if (ImportingXML)
            {
                dialog.Filter = "RVM 1.5 Exported Data (*.xml)|*.xml|All Files (*.*)|*.*";
            }
            dialog.FilterIndex = 1;
            dialog.Title = ApplicationName + " Load File";
            dialog.CheckFileExists = true;

            if (dialog.ShowDialog() == DialogResult.Cancel)
                return string.Empty;

            return dialog.FileName;
        }

        /// <summary>
        /// Example: &lt;AppData&gt;\Solrotec\Arius, with a trailing backslash only when
        /// AppendEndSlash is set.
        /// </summary>
        private static string GetConfigDir(bool AppendEndSlash = false)
        {
            string dir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // The separator is added first so the company and application names join as
            // subfolders.
            if (!dir.EndsWith("\\"))
                dir += "\\";
            dir = dir + Utilities.CompanyName + "\\" + Utilities.ApplicationName;

            if (AppendEndSlash)
                return dir + "\\";
            else
                return dir;
        }

        /// <summary>
        /// Returns false for a path that does not exist; otherwise true if the read-only flag is
        /// set or the file cannot be opened for reading and writing.
        /// </summary>
        public static bool IsReadOnly(string QualifiedPathFile)
        {
            bool readonlyFile = false;
            if (File.Exists(QualifiedPathFile))
            {
                System.IO.FileInfo fInfo = new System.IO.FileInfo(QualifiedPathFile);

                if (fInfo.IsReadOnly)
                {
                    readonlyFile = true;
                }

                if (fInfo.Attributes.HasFlag(FileAttributes.ReadOnly))
                {
                    readonlyFile = true;
                }

                try
                {
                    // The open test also catches files locked by another process or lacking write
                    // permission, which the flag checks miss; OpenOrCreate creates nothing here
                    // because the file was just found to exist.
                    using (FileStream test = new FileStream(QualifiedPathFile, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                    {
                        test.Close();
                    }

                }
                catch (Exception)
                {
                    readonlyFile = true;
                }
            }

            return readonlyFile;
        }

        /// <summary>
        /// Only the first line is read: a zip package ("PK") is a NovusZipProject, an XML first line
        /// a NovusProject, anything else ReservePro. An empty file makes ReadLine return null, and
        /// StartsWith then throws.
        /// </summary>
        public static FileTypes getFileType(string filename)
        {
            FileTypes rval = FileTypes.ReservePro;
            string firstLine = string.Empty;

            using (var Reader = new StreamReader(filename))
            {
                // read the first line of the file
                firstLine = Reader.ReadLine();
            }

            if (firstLine.StartsWith("PK"))
                rval = FileTypes.NovusZipProject;
            else if (firstLine.Contains("xml"))
                rval = FileTypes.NovusProject;

            return rval;
        }

        /// <summary>
        /// Used to write data without having to write helper messages over and over
        /// Optional configuration is to append the data or overwrite as well as how many lines to append after writing the data
        /// </summary>
        public static void WriteToCsv(string csvFilePath, string title, object value, bool appendToFile = false, int newLinesToAppend = 1)
        {
            // With appendToFile false the file is truncated and rewritten; with true the output
            // goes to its end.
            using (var sw = new StreamWriter(csvFilePath, appendToFile))
            {
                sw.WriteLine(title);
                // Column Append
                if (value is object[])
                {
                    var a = (object[])value;
                    var sb = new StringBuilder();
                    var first = true;
                    foreach (var obj in a)
                    {
                        if (first)
                        {
                            first = false;
                        }
                        else
                        {
                            sb.Append(",");
                        }
                        // Each item is written in its string form, and a null item adds nothing
                        // between its commas: {1, null, x} gives 1,,x.
                        sb.Append(obj);
                    }
                    sw.WriteLine(sb);
                }
                // Table Append
                else if (value is object[,])
                {
                    var a = (object[,])value;
                    // The first dimension gives the rows and the second the columns: a 2 by 3
                    // array yields two lines of three cells.
                    for (var i = 0; i < a.GetLength(0); i++)
                    {
                        var sb = new StringBuilder();
                        var first = true;
                        for (var j = 0; j < a.GetLength(1); j++)
                        {
                            if (first)
                            {
                                first = false;
                            }
                            else
                            {
                                sb.Append(",");
                            }
                            sb.Append(a[i, j]);
                        }
                        sw.WriteLine(sb);
                    }
                } // Single Value Append
                else
                {
                    sw.WriteLine(value);
                }
                // Append New Lines
                while (newLinesToAppend-- > 0)
                {
                    sw.WriteLine();
                }
            }
        }
    }
}
