/*
 * Turns a flat XML document of tag and value pairs into a dictionary of dictionaries: a
 * ProjectLevel entry for tags without a segment prefix, and one entry per lower-cased prefix such
 * as lob0003 holding that segment's tags under their full names. ParseInputFromFile first rewrites
 * the file text with ForceToLiteralValues so every value sits in CDATA, then hands it to
 * ParseInput with import rules on. ParseInput walks every element, gives sheetdesc tags a prefix,
 * skips listed and GI-pattern tags, renames two period tags and files the rest by prefix. When
 * asked, ApplyImportBusinessRules then normalizes four limit flags per segment and copies the paid
 * BF model to the incurred key.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Xml.Linq;
using System.Text.RegularExpressions;

namespace Belnevan.Client.Common
{
    using SyvaLio;

    /// <summary>
    /// Holds no state beyond the ProjectLevel key, so one instance can parse several inputs in
    /// turn.
    /// </summary>
    public class XMLLoader
    {
        /// <summary>
        /// ProjectLevelLabel is the key value for the Dictionary that will store the parameters not tied to a LOB
        /// </summary>
        string ProjectLevelLabel = "ProjectLevel";

        /// <summary>
        /// Decides from the text before the first underscore whether a tag carries a segment
        /// prefix. Trace: LOB0003_SheetName gives label lob0003, which becomes 0000003, parses to 3
        /// and yields LOBIndex 2 and RootName SheetName. A tag without an underscore, or whose
        /// first part lacks lob or fails to parse after the swap, returns false, and the out values
        /// are then only partly set.
        /// </summary>
        private bool IsLOBSpecificTag(string TagName, out int LOBIndex, out string RootName, out string LOBIndexLabel)
        {
            LOBIndex = 0;
            RootName = TagName;
            LOBIndexLabel = string.Empty;

            try
            {
                string[] Elements = TagName.Split('_');
                if (Elements.Length == 1)
                    return false;

                // The lowered label is the key ParseInput groups the segment under, so LOB0003 and
                // lob0003 land together.
                LOBIndexLabel = Elements[0].ToLower();
                if (LOBIndexLabel.IndexOf("lob") == -1)
                    return false;

                // Swapping lob for 000 keeps the text numeric; a bare lob label parses to 0 and
                // gives LOBIndex -1.
                if (Int32.TryParse(LOBIndexLabel.Replace("lob", "000"), out LOBIndex))
                {
                    // Make this value 0 based for easier use of Lists
                    LOBIndex = LOBIndex - 1;
                    RootName = TagName.Substring(TagName.IndexOf('_') + 1);
                    return true;
                }
            }
            catch (Exception e)
            {
                ErrorHandler.Log("Unknown tag returned from matlab: " + TagName + " - " + e.ToString(), "IsLOBSpecificTag");

            }
            return false;
        }

        /// <summary>
        /// Renames two tags, matched case-insensitively: exposureperiods to nExpoPeriods and
        /// developmentperiods to nDevlPeriods; any other name comes back unchanged.
        /// </summary>
        private string MapToNovusTag(string Name)
        {
            var EntriesThatMap = new[]{
                new { MatlabTagName = "exposureperiods", NovusTagName = "nExpoPeriods" },
                new { MatlabTagName = "developmentperiods", NovusTagName = "nDevlPeriods" }
            };

            if (EntriesThatMap.Where(s => s.MatlabTagName == Name.ToLower()).Count() == 0)
                return Name;

            return EntriesThatMap.Where(s => s.MatlabTagName == Name.ToLower()).ElementAt(0).NovusTagName;
        }

        /// <summary>
        /// Reads one leaf element from the tokens ForceToLiteralValues builds: the tag at
        /// StartIndex, then either its closing token straight away (an empty element) or a value
        /// and then the closing token. Returns the index just past the closing token, two or three
        /// further on.
        /// </summary>
        private int GetValueFor(string[] Elements, int StartIndex, out string StartTag, out string Value, out string ClosingElement)
        {
            Value = string.Empty;
            ClosingElement = string.Empty;

            StartTag = Elements[StartIndex];
            StartIndex++;
            Value = Elements[StartIndex];
            // An empty element such as <b></b> splits into b and /b with no value between, so the
            // second token is already the closing one.
            if (Value == "/" + StartTag)
            {
                ClosingElement = Value;
                Value = string.Empty;
                return StartIndex + 1;

            }
            StartIndex++;
            ClosingElement = Elements[StartIndex];
            return StartIndex + 1;
        }

        /// <summary>
        /// Rebuilds a flat document so every non-empty value is wrapped in CDATA and parses as
        /// literal text whatever characters it holds. Splitting on angle brackets and line breaks
        /// drops empty pieces, so &lt;Root&gt;&lt;a&gt;5&lt;/a&gt;&lt;b&gt;&lt;/b&gt;&lt;/Root&gt;
        /// gives Root, a, 5, /a, b, /b, /Root.
        /// </summary>
        private string ForceToLiteralValues(string XML)
        {
            string OpeningTag = "<XML>";
            string ClosingTag = "</XML>";

            var ReturnValue = new StringBuilder(OpeningTag);
            string[] Elements = XML.Split(new char[] { '<', '>', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            string StartTag = string.Empty;
            string Value = string.Empty;
            string ClosingTag_ = string.Empty;

            // Starting at 1 and stopping before the last token skips the source root's opening and
            // closing tags, which the XML wrapper replaces. In the trace, index 1 reads a, 5, /a
            // and moves to 4; index 4 reads b, /b and moves to 6, ending the loop.
            int Index = 1;
            while (Index < Elements.Count() - 1)
            {
                Index = GetValueFor(Elements, Index, out StartTag, out Value, out ClosingTag_);
                // Write the Inner XML
                ReturnValue.Append("<" + StartTag + ">");

                if (!string.IsNullOrEmpty(Value))
                {
                    ReturnValue.Append("<![CDATA[");
                    ReturnValue.Append(Value);
                    ReturnValue.Append("]]>");
                }

                // ClosingTag_ already holds the slash, so this writes </a>.
                ReturnValue.Append("<" + ClosingTag_ + ">");
            }

            ReturnValue.Append(ClosingTag);

            return ReturnValue.ToString();
        }

        /// <summary>
        /// Parses with import rules on and no Status entry; the file name without extension becomes
        /// the default ProjectName.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> ParseInputFromFile(string QualifiedFilename, string ServiceName = "")
        {

            var xmlData = System.IO.File.ReadAllText(QualifiedFilename);
            return ParseInput(ForceToLiteralValues(xmlData), string.Empty, System.IO.Path.GetFileNameWithoutExtension(QualifiedFilename), true, false);

        }

        /// <summary>
        /// Gives sheetdesc tags a segment prefix from their first run of digits plus one, so
        /// SheetDesc0 becomes LOB0001_sheetdesc and SheetDesc2 becomes LOB0003_sheetdesc. Tags
        /// without sheetdesc or without digits come back unchanged, as does a tag whose digits fail
        /// to convert, after a warning is reported.
        /// </summary>
        private string SheetDescSpecialCaseProcessor(string TagName)
        {
            try
            {
                string SheetDescTagName = "sheetdesc";
                if (TagName.ToLower().IndexOf(SheetDescTagName) != -1)
                {
                    // Extract the number
                    string value = Regex.Match(TagName, @"\d+").Value;
                    if (!string.IsNullOrEmpty(value))
                    {
                        return Utilities.CreateLOBPrefix(System.Convert.ToInt32(value) + 1) + SheetDescTagName;
                    }
                }
            }
            catch (Exception e)
            {
                ErrorHandler.Report("RVM import tag " + TagName + " failed to process",
                    e,
                    ErrorHandler.ReportType.WARNING,
                    null);
            }

            return TagName;
        }

        /// <summary>
        /// Returns null for empty input or when any step throws; otherwise the ProjectLevel entry,
        /// one entry per segment label and, if requested, a Status entry.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> ParseInput(string InputXML, string ServiceName = "", string ProjectName = "", bool ApplyImportRules = true, bool includeStatus = false)
        {
            if (string.IsNullOrEmpty(InputXML))
                return null;

            var ReturnValue = new Dictionary<string, Dictionary<string, string>>();

            if (string.IsNullOrEmpty(ServiceName))
                ServiceName = "[NA]";

            string ErrorTitle = "Service OUTPUT XML [";
            if (ApplyImportRules)
                ErrorTitle = "Importing XML from RVM1.5 [";
            // The complete input is logged before parsing, headed by the import or service title
            // and the service name.
            ErrorHandler.OptionalLogger(ErrorTitle + ServiceName + "]\r\n" + InputXML);

            try
            {
                var ProjectLevel = new Dictionary<string, string>();
                ReturnValue.Add(ProjectLevelLabel, ProjectLevel);
                // Tags whose lowered name is listed here are skipped, and xml removes the wrapper
                // root from ForceToLiteralValues. The check runs before MapToNovusTag, so
                // developmentperiods passes and is stored as nDevlPeriods even though ndevlperiods
                // is listed.
                string[] ExceptionList = new string[] { "xml", "status", "grows", "gcolumns", "gattr", "attr", "asofdate", "interfaceversion", "paidstdeva2adata", "ndevlperiods" };
                // The pattern is unanchored and case-insensitive, so a tag containing GI, optional
                // digits and an underscore anywhere in its name is skipped.
                string regExIgnore = @"GI\d*_[A-Za-z0-9_]*";
                int lobIndex = 0;
                string RootName = string.Empty;

                XDocument LocalXml = XDocument.Parse(InputXML);

                var statusItems = new Dictionary<string, string>();

                // Descendants covers the root and every nested element; a parent's Value is the
                // joined text of all its descendants.
                foreach (var node in LocalXml.Descendants())
                {
                    string TagName = node.Name.ToString();
                    // Status tags are captured before any filtering, the last of each kind
                    // winning, and still go through the same filtering as other tags.
                    if (string.Equals("StatusFlag", TagName, StringComparison.OrdinalIgnoreCase) == true)
                        statusItems["Flag"] = node.Value;
                    else if (string.Equals("StatusMessage", TagName, StringComparison.OrdinalIgnoreCase) == true)
                        statusItems["Message"] = node.Value;

                    TagName = SheetDescSpecialCaseProcessor(TagName);
                    if (Array.IndexOf(ExceptionList, TagName.ToLower()) == -1 && !string.IsNullOrEmpty(TagName) && !Regex.IsMatch(TagName, regExIgnore, RegexOptions.IgnoreCase))
                    {
                        TagName = MapToNovusTag(TagName);
                        var value = node.Value.ToString();
                        var LOBIndexLabel = string.Empty;

                        // Segment tags are stored under their full name, prefix included, so
                        // GetSegmentPrefix can later read the prefix back from the keys.
                        if (IsLOBSpecificTag(TagName, out lobIndex, out RootName, out LOBIndexLabel))
                        {
                            // Root names on the exception list are dropped entirely, not moved to
                            // the project level.
                            if (Array.IndexOf(ExceptionList, RootName.ToLower()) == -1)
                            {
                                Dictionary<string, string> SegmentEntries = null;
                                if (ReturnValue.ContainsKey(LOBIndexLabel))
                                {
                                    SegmentEntries = ReturnValue[LOBIndexLabel];
                                }
                                else
                                {
                                    SegmentEntries = new Dictionary<string, string>();
                                    ReturnValue.Add(LOBIndexLabel, SegmentEntries);
                                }

                                // A repeated tag overwrites the earlier value.
                                if (SegmentEntries.ContainsKey(TagName))
                                    SegmentEntries[TagName] = value;
                                else
                                    SegmentEntries.Add(TagName, value);

                                // The sheet name is also stored as segmentname; a second sheetname
                                // for the same segment makes Add throw, and the whole parse
                                // returns null.
                                if (string.Compare(RootName, "sheetname", true) == 0)
                                {
                                    SegmentEntries.Add("segmentname", value);
                                }

                                if (string.Compare(RootName, "sheetdesc", true) == 0)
                                {
                                    SegmentEntries.Add("sheetdesc", value);
                                }
                            }
                        }
                        else
                        {
                            // Tags without a segment prefix go to the project level, the last
                            // value winning.
                            if (ProjectLevel.ContainsKey(TagName))
                                ProjectLevel[TagName] = value;
                            else
                                ProjectLevel.Add(TagName, value);
                        }

                    }
                }
                // A ProjectName already read from the XML is kept; the argument only fills it in
                // when absent.
                if (!string.IsNullOrEmpty(ProjectName))
                {
                    if (!ProjectLevel.ContainsKey("ProjectName"))
                        ProjectLevel.Add("ProjectName", ProjectName);
                }

                // Rules run before Status is added, so the status dictionary is never treated as a
                // segment.
                if (ApplyImportRules)
                {
                    ApplyImportBusinessRules(ReturnValue);
                }

                if (includeStatus)
                {
                    ReturnValue.Add("Status", statusItems);
                }

            }
            catch (Exception e)
            {
                ErrorHandler.Report("Failed to parse XML inputs",
                    e,
                    ErrorHandler.ReportType.ERROR,
                    null);

                // Callers get null rather than a partly filled result.
                ReturnValue.Clear();
                ReturnValue = null;
            }

            return ReturnValue;
        }

        /// <summary>
        /// LOBIndex counts segments in enumeration order from 1; each rule uses the prefix found on
        /// the segment's own keys, falling back to the prefix for n only when none is found.
        /// </summary>
        private void ApplyImportBusinessRules(Dictionary<string, Dictionary<string, string>> ParentContainer)
        {
            if (ParentContainer == null || ParentContainer.Count == 0)
                return;

            int LOBIndex = 1;
            var ProjectLevelDictionary = ParentContainer[ProjectLevelLabel];
            // The rules change only the inner dictionaries, so enumerating the outer one is not
            // disturbed.
            foreach (var Child in ParentContainer)
            {
                if (Child.Key == ProjectLevelLabel)
                    continue;
                // The prefix keeps the stored keys' own letter case, e.g. Lob0002_, so the rule
                // keys match tags already present.
                string LOBPrefix = GetSegmentPrefix(Child.Value, LOBIndex);
                ApplyPaidLimitHistorical(ProjectLevelDictionary, Child.Value, LOBPrefix);
                ApplyIncurredLimitHistorical(ProjectLevelDictionary, Child.Value, LOBPrefix);
                ApplyPaidLimitFuture(ProjectLevelDictionary, Child.Value, LOBPrefix);
                ApplyIncurredLimitFuture(ProjectLevelDictionary, Child.Value, LOBPrefix);
                ApplyBFFutureIncrementals(ProjectLevelDictionary, Child.Value, LOBPrefix);
                LOBIndex = LOBIndex + 1;

            }

        }

        /// <summary>
        /// Returns the text up to and including the first underscore of the first key that has one
        /// after position 0; segmentname and sheetdesc have none and are passed over. If no key
        /// qualifies, CreateLOBPrefix(Index) is used, e.g. Index 2 gives LOB0002_.
        /// </summary>
        private string GetSegmentPrefix(Dictionary<string, string> Segment, int Index)
        {
            foreach (var Key in Segment.Keys)
                if (Key.IndexOf('_') > 0)
                    return Key.Substring(0, Key.IndexOf('_') + 1);
            return Utilities.CreateLOBPrefix(Index);
        }

        /// <summary>
        /// Reads the flag with No as the default, runs it through N_FromBool and writes Yes or No
        /// back under the same key.
        /// </summary>
        private void ApplyPaidLimitHistorical(Dictionary<string, string> ProjectLevel, Dictionary<string, string> Segment, string LOBPrefix)
        {
            var Value = Segment.TryGetValueDefault(LOBPrefix + "Method_PaidCL_EnableLimitIncHistorical", "No").N_FromBool() ? "Yes" : "No";
            Segment.AddOrUpdate(LOBPrefix + "Method_PaidCL_EnableLimitIncHistorical", Value);
        }

        /// <summary>
        /// Same normalization as ApplyPaidLimitHistorical, for the incurred historical flag.
        /// </summary>
        private void ApplyIncurredLimitHistorical(Dictionary<string, string> ProjectLevel, Dictionary<string, string> Segment, string LOBPrefix)
        {
            var Value = Segment.TryGetValueDefault(LOBPrefix + "Method_IncdCL_EnableLimitIncHistorical", "No").N_FromBool() ? "Yes" : "No";
            Segment.AddOrUpdate(LOBPrefix + "Method_IncdCL_EnableLimitIncHistorical", Value);
        }

        /// <summary>
        /// Same normalization, for the paid future flag.
        /// </summary>
        private void ApplyPaidLimitFuture(Dictionary<string, string> ProjectLevel, Dictionary<string, string> Segment, string LOBPrefix)
        {
            var Value = Segment.TryGetValueDefault(LOBPrefix + "Method_PaidCL_EnableLimitIncFuture", "No").N_FromBool() ? "Yes" : "No";
            Segment.AddOrUpdate(LOBPrefix + "Method_PaidCL_EnableLimitIncFuture", Value);
        }

        /// <summary>
        /// Same normalization, for the incurred future flag.
        /// </summary>
        private void ApplyIncurredLimitFuture(Dictionary<string, string> ProjectLevel, Dictionary<string, string> Segment, string LOBPrefix)
        {
            var Value = Segment.TryGetValueDefault(LOBPrefix + "Method_IncdCL_EnableLimitIncFuture", "No").N_FromBool() ? "Yes" : "No";
            Segment.AddOrUpdate(LOBPrefix + "Method_IncdCL_EnableLimitIncFuture", Value);
        }

        /// <summary>
        /// Copies the paid BF model to the incurred BF key, using Deterministic when the paid key
        /// is absent; the incurred value is never read.
        /// </summary>
        private void ApplyBFFutureIncrementals(Dictionary<string, string> ProjectLevel, Dictionary<string, string> Segment, string LOBPrefix)
        {
            var Value = Segment.TryGetValueDefault(LOBPrefix + "Method_PaidBF_BfModel", "Deterministic");
            Segment.AddOrUpdate(LOBPrefix + "Method_IncdBF_BfModel", Value);
        }
    }
}
