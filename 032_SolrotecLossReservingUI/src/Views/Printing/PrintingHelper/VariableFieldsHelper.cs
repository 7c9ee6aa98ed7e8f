/*
 * Holds the field labels that can be placed in printed page headers, footers, table titles and
 * footnotes, and expands them in text. Each label serves both as a dictionary key and, wrapped as
 * "&[label]", as the token written in the text. The Get...Fields methods return fresh lists naming
 * which labels each print area offers. ConvertLabel replaces each fixed token with its value from
 * the caller's dictionary. It then hands each of the four ReferTo kinds to ReplaceReferTo, which
 * looks up user-defined names and uses RefersBack to leave alone tokens that would expand into
 * themselves.
 */
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.Views.Printing.PrintingHelper
{
    /// <summary>
    /// The label strings themselves are the dictionary keys ConvertLabel reads, so changing a label
    /// changes which key the caller must supply.
    /// </summary>
    public static class VariableFieldsHelper
    {
        //Page Header label:
        public static string ValuationDate = "Valuation Date";
        public static string ProjectTitle = "Project Title";
        public static string CompanyBusinessUnit = "Company/Business Unit";
        public static string Author = "Author";
        public static string Description = "Description";
        public static string Notes = "Notes";
        public static string SegmentAbbreviation = "Segment Abbreviation";
        public static string SegmentDescription = "Segment Description";
        public static string PrintDate = "Print Date";
        public static string PrintTime = "Print Time";
        public static string FileName = "File Name";
        public static string FilePath = "File Path";
        public static string FileDate = "File Date";
        public static string FileTime = "File Time";
        //Table Title labels:
        public static string TableName = "Table Name";
        public static string TableId = "Table ID";
        //Page Header/Footer labels:
        public static string Page = "Page";
        public static string PrintLevel1 = "Report Level 1";
        public static string PrintLevel2 = "Report Level 2";
        public static string PrintLevel3 = "Report Level 3";
        public static string PrintLevel4 = "Report Level 4";
        public static string PrintLevel5 = "Report Level 5";
        //Table Footnote Fields:
        public static string TableFootnote = "Table Footnote";
        //Table Footnote label for user defined data fields (Ex: &[ReferTo Data Data.d.1]
        public static string ReferToData = "ReferTo Data ";
        /// <summary>
        /// Each Ex label is its plain label with "&amp;[" in front. The Ex form finds a token in
        /// the text. The plain form plus the name inside the brackets makes the dictionary key,
        /// e.g. "ReferTo Data Data.d.1".
        /// </summary>
        public static string ReferToDataEx = "&[ReferTo Data ";
        //Table Footnote label for user defined exhibit fields (Ex: &[ReferTo Exhibit Exhibit.e.2]
        public static string ReferToExhibit = "ReferTo Exhibit ";
        public static string ReferToExhibitEx = "&[ReferTo Exhibit ";
        //Table Footnote label for user defined method fields (Ex: &[ReferTo Method Method.m.3]
        public static string ReferToMethod = "ReferTo Method ";
        public static string ReferToMethodEx = "&[ReferTo Method ";
        //Table Footnote label for user defined report fields (Ex: &[ReferTo Report Report.r.4]
        public static string ReferToReport = "ReferTo Report ";
        public static string ReferToReportEx = "&[ReferTo Report ";
        //Global Table Footnote Fields:
        public static string TableCellNotes = "Cell Notes";

        /// <summary>
        /// Each call builds a new list, so a caller may change it without affecting others. The
        /// page header and page footer lists hold the same labels in the same order.
        /// </summary>
        public static List<string> GetPageHeaderFields()
        {
            return new List<string> 
                {
                    ValuationDate,
                    ProjectTitle,
                    CompanyBusinessUnit,
                    Author,
                    Description,
                    Notes,
                    SegmentAbbreviation,
                    SegmentDescription,
                    PrintLevel1,
                    PrintLevel2,
                    PrintLevel3,
                    PrintLevel4,
                    PrintLevel5,
                    Page,
                    PrintDate,
                    PrintTime,
                    FileName,
                    FilePath,
                    FileDate,
                    FileTime
                };
        }

       /// <summary>
       /// Table titles add TableName and TableId and leave out the five report levels.
       /// </summary>
       public static List<string> GetTableTitleFields()
        {
            return new List<string> 
                {
                    ValuationDate,
                    TableName,
                    TableId,
                    ProjectTitle,
                    CompanyBusinessUnit,
                    Author,
                    Description,
                    Notes,
                    SegmentAbbreviation,
                    SegmentDescription,
                    Page,
                    PrintDate,
                    PrintTime,
                    FileName,
                    FilePath,
                    FileDate,
                    FileTime
                };
        }

        public static List<string> GetPageFooterFields()
        {
            return new List<string>
                {
                    ValuationDate,
                    ProjectTitle,
                    CompanyBusinessUnit,
                    Author,
                    Description,
                    Notes,
                    SegmentAbbreviation,
                    SegmentDescription,
                    PrintLevel1,
                    PrintLevel2,
                    PrintLevel3,
                    PrintLevel4,
                    PrintLevel5,
                    Page,
                    PrintDate,
                    PrintTime,
                    FileName,
                    FilePath,
                    FileDate,
                    FileTime
                };
        }

        /// <summary>
        /// Only project and segment details; no page, print, file or table fields.
        /// </summary>
        public static List<string> GetTableFootnoteFields()
        {
            return new List<string>
                {
                    ValuationDate,
                    ProjectTitle,
                    CompanyBusinessUnit,
                    Author,
                    Description,
                    Notes,
                    SegmentAbbreviation,
                    SegmentDescription,
                };
        }

        /// <summary>
        /// The table-footnote fields plus TableFootnote and TableCellNotes.
        /// </summary>
        public static List<string> GetGlobalTableFootnoteFields()
        {
            return new List<string>
                {
                    ValuationDate,
                    ProjectTitle,
                    CompanyBusinessUnit,
                    Author,
                    Description,
                    Notes,
                    SegmentAbbreviation,
                    SegmentDescription,
                    TableFootnote,
                    TableCellNotes
                };
        }

        /// <summary>
        /// The dictionary must hold every fixed label replaced below, including TableName,
        /// TableFootnote and TableCellNotes even when the area does not offer them. For any
        /// non-blank label, a missing key throws KeyNotFoundException. A null, empty or whitespace
        /// label is returned unchanged.
        /// </summary>
        public static string ConvertLabel(Dictionary<string, string> fieldMapperDictionary, string label)
        {
            var convertedText = label; ;
            
            if (string.IsNullOrWhiteSpace(label))
            {
                return convertedText;
            }

            // Tokens are replaced one label after another. A value inserted here that holds a
            // token for a later label, such as "&[Page]" inside the Author value, is replaced as
            // well; tokens of earlier labels inside it stay as text.
            convertedText = convertedText.Replace("&[" + ValuationDate + "]", fieldMapperDictionary[ValuationDate]);
            convertedText = convertedText.Replace("&[" + ProjectTitle + "]", fieldMapperDictionary[ProjectTitle]);
            convertedText = convertedText.Replace("&[" + CompanyBusinessUnit + "]", fieldMapperDictionary[CompanyBusinessUnit]);
            convertedText = convertedText.Replace("&[" + Author + "]", fieldMapperDictionary[Author]);
            convertedText = convertedText.Replace("&[" + Description + "]", fieldMapperDictionary[Description]);
            convertedText = convertedText.Replace("&[" + Notes + "]", fieldMapperDictionary[Notes]);
            convertedText = convertedText.Replace("&[" + SegmentAbbreviation + "]", fieldMapperDictionary[SegmentAbbreviation]);
            convertedText = convertedText.Replace("&[" + SegmentDescription + "]", fieldMapperDictionary[SegmentDescription]);
            convertedText = convertedText.Replace("&[" + PrintDate + "]", fieldMapperDictionary[PrintDate]);
            convertedText = convertedText.Replace("&[" + PrintTime + "]", fieldMapperDictionary[PrintTime]);
            convertedText = convertedText.Replace("&[" + FileName + "]", fieldMapperDictionary[FileName]);
            convertedText = convertedText.Replace("&[" + FilePath + "]", fieldMapperDictionary[FilePath]);
            convertedText = convertedText.Replace("&[" + FileDate + "]", fieldMapperDictionary[FileDate]);
            convertedText = convertedText.Replace("&[" + FileTime + "]", fieldMapperDictionary[FileTime]);
            convertedText = convertedText.Replace("&[" + TableName + "]", fieldMapperDictionary[TableName]);
            convertedText = convertedText.Replace("&[" + TableId + "]", fieldMapperDictionary[TableId]);
            convertedText = convertedText.Replace("&[" + Page + "]", fieldMapperDictionary[Page]);
            convertedText = convertedText.Replace("&[" + PrintLevel1 + "]", fieldMapperDictionary[PrintLevel1]);
            convertedText = convertedText.Replace("&[" + PrintLevel2 + "]", fieldMapperDictionary[PrintLevel2]);
            convertedText = convertedText.Replace("&[" + PrintLevel3 + "]", fieldMapperDictionary[PrintLevel3]);
            convertedText = convertedText.Replace("&[" + PrintLevel4 + "]", fieldMapperDictionary[PrintLevel4]);
            convertedText = convertedText.Replace("&[" + PrintLevel5 + "]", fieldMapperDictionary[PrintLevel5]);
            convertedText = convertedText.Replace("&[" + TableFootnote + "]", fieldMapperDictionary[TableFootnote]);
            convertedText = convertedText.Replace("&[" + TableCellNotes + "]", fieldMapperDictionary[TableCellNotes]);

            // ReferTo tokens are handled last, so fixed-field values that contain ReferTo tokens
            // are expanded too. Each call looks only at its own prefix.
            convertedText = ReplaceReferTo(convertedText, ReferToDataEx, fieldMapperDictionary);
            convertedText = ReplaceReferTo(convertedText, ReferToExhibitEx, fieldMapperDictionary);
            convertedText = ReplaceReferTo(convertedText, ReferToMethodEx, fieldMapperDictionary);
            convertedText = ReplaceReferTo(convertedText, ReferToReportEx, fieldMapperDictionary);
            return convertedText;
        }

        /// <summary>
        /// Resolves every "&amp;[ReferTo ... name]" token whose key exists in the dictionary.
        /// Tokens with unknown keys, and tokens whose value leads back to the same token, stay in
        /// the text unchanged. A label with no closing "]" ends the scan.
        /// </summary>
        private static string ReplaceReferTo(string footnote, string referToLabel, Dictionary<string, string> fieldMapperDictionary)
        {
            // The ordinal search matches the token text exactly, case included.
            var itterativeTextIndex = footnote.IndexOf(referToLabel, System.StringComparison.Ordinal);
            while (itterativeTextIndex != -1)
            {
                // For "See &[ReferTo Data Data.d.1]" the label is found at index 4 and is 15
                // characters long. The name therefore starts at 19 and runs to the "]", giving
                // subText "Data.d.1" and the key "ReferTo Data Data.d.1".
                var itterativeEndIndex = itterativeTextIndex + referToLabel.Length;
                var itterativeEndBracketIndex = footnote.IndexOf("]", itterativeEndIndex, System.StringComparison.Ordinal);
                if (itterativeEndBracketIndex == -1)
                {
                    break;
                }

                var subText = footnote.Substring(itterativeEndIndex, itterativeEndBracketIndex - itterativeEndIndex);
                var convertValue = referToLabel.Replace("&[", "") + subText;
                if (fieldMapperDictionary.ContainsKey(convertValue) &&
                    !RefersBack(convertValue, fieldMapperDictionary[convertValue], referToLabel, fieldMapperDictionary, new HashSet<string>()))
                {
                    var value = fieldMapperDictionary[convertValue];
                    var currentExhibitText = "&[" + convertValue + "]";
                    // Replace swaps every copy of the token at once. The scan then restarts at 0,
                    // because the inserted value may itself contain tokens of the same kind.
                    footnote = footnote.Replace(currentExhibitText, value);
                    itterativeTextIndex = footnote.IndexOf(referToLabel, System.StringComparison.Ordinal);
                }
                else
                {
                    // Searching again from the bracket skips an unknown or self-referring token, so
                    // it is not retried and the loop cannot run forever.
                    itterativeTextIndex = footnote.IndexOf(referToLabel, itterativeEndBracketIndex, System.StringComparison.Ordinal);
                }
            }

            return footnote;
        }

        /// <summary>
        /// True when the text, or the value of a token of this kind in it (and so on), holds the
        /// key's own token, so that expanding the key would never end.
        /// </summary>
        private static bool RefersBack(string key, string text, string referToLabel, Dictionary<string, string> fieldMapperDictionary, HashSet<string> visited)
        {
            // The visited set keeps a chain of names that loops without reaching the key from
            // recursing forever, since a name met a second time is not followed again. For
            // example, with "ReferTo Data A" mapped to "&[ReferTo Data B]" and "ReferTo Data B"
            // mapped to "&[ReferTo Data A]", checking A follows B, finds A, and returns true, so A
            // stays unexpanded.
            var index = text.IndexOf(referToLabel, System.StringComparison.Ordinal);
            while (index != -1)
            {
                var endBracketIndex = text.IndexOf("]", index + referToLabel.Length, System.StringComparison.Ordinal);
                // An unclosed token ends the check, which then reports no reference back.
                if (endBracketIndex == -1)
                    break;
                var name = referToLabel.Replace("&[", "") + text.Substring(index + referToLabel.Length, endBracketIndex - index - referToLabel.Length);
                // Only names of this same ReferTo kind are followed; tokens of other kinds in a
                // value are not checked here.
                if (name == key || (fieldMapperDictionary.TryGetValue(name, out var value) && visited.Add(name) &&
                                    RefersBack(key, value, referToLabel, fieldMapperDictionary, visited)))
                    return true;
                index = text.IndexOf(referToLabel, endBracketIndex, System.StringComparison.Ordinal);
            }

            return false;
        }
    }
}
