/*
 * Turns a CSV file into a list of external factors libraries. ImportExternalFactorsLibrary walks
 * the file line by line and groups the lines into libraries by their first field. Each line goes
 * to ReadSet, which checks the period fields and builds one set whose factors ReadFactor parses.
 * Any bad line stops the import with an exception, so no partial list is returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
    /// <summary>
    /// Reads external factors libraries from a CSV file in the layout ExportFactors writes: a
    /// header line starting "Library Name", then one line per factors set with Library Name, Set
    /// (segment) Name, Exhibit Name, Number Periods, Period Length, First Period and the factors.
    /// Lines with the same library name make one library; a blank factor is NaN.
    /// </summary>
    public class ExternalFactorsImporter : IExternalFactorsImporter
    {
        /// <summary>
        /// The number of leading fields before the factors, which makes the first factor field 7 in
        /// the error messages.
        /// </summary>
        private const int FixedFields = 6;

        /// <summary>
        /// The libraries read from the file, each with the file as source and the given comments
        /// and user. A malformed line throws with its line number.
        /// </summary>
        public List<ExternalFactorsLibrary> ImportExternalFactorsLibrary(string user, string sourceFileName, string comments,
                                                        List<ExternalFactorsLibrary> currentExternalFactorsLibrary)
        {
            // The check looks only at the extension and ignores case: "rates.CSV" passes, while
            // "rates.txt" throws before the file is opened.
            if (!string.Equals(Path.GetExtension(sourceFileName), ".csv", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException("External factors can be imported from CSV files only.");
            }

            var libraries = new List<ExternalFactorsLibrary>();
            // lineNum counts every line, including blank ones, so the number in an error message
            // is the line's own number in the file.
            var lineNum = 0;
            foreach (var line in File.ReadLines(sourceFileName))
            {
                lineNum++;
                // The header is skipped only when it is the first line; a "Library Name" line
                // anywhere else is read as data.
                if (string.IsNullOrWhiteSpace(line) || (lineNum == 1 && line.StartsWith("Library Name")))
                {
                    continue;
                }

                // Each comma starts a new field, so a valid line holds at least five commas.
                var fields = line.Split(',');
                if (fields.Length < FixedFields)
                {
                    throw new ArgumentException(string.Format("Record should contain at least {0} fields. Line: {1}", FixedFields, lineNum));
                }

                // Names match exactly and case-sensitively. Libraries keep the order in which
                // their names first appear, and sets keep the order of their lines.
                var library = libraries.FirstOrDefault(l => l.Name == fields[0]);
                if (library == null)
                {
                    library = new ExternalFactorsLibrary
                    {
                        Name = fields[0],
                        SourceFile = sourceFileName,
                        Comments = comments,
                        CreatedBy = user,
                        LastModifiedBy = user
                    };
                    libraries.Add(library);
                }

                library.ExternalFactorsSets.Add(ReadSet(library, fields, lineNum));
            }

            return libraries;
        }

        private static ExternalFactorsSet ReadSet(ExternalFactorsLibrary library, string[] fields, int lineNum)
        {
            if (!int.TryParse(fields[3], out int numPeriods) || numPeriods <= 0 || numPeriods > 255)
            {
                throw new ArgumentException(string.Format("Number of Periods must be 1 to 255 in Line: {0}, Field: 4, Value: {1}", lineNum, fields[3]));
            }

            // -1 is the helper's answer for a length text it does not know. The set stores the
            // helper's fixed string for that length, not the text as typed.
            var periodLength = DevelopmentPeriodHelper.GetDevelopmentPeriodLengthAsEnum(fields[4]);
            if (periodLength == -1)
            {
                throw new ArgumentException(string.Format("Period Length value must be one of Year, Half Year, Quarter, or Month in Line: {0}, Field: 5, Value: {1}", lineNum, fields[4]));
            }

            if (!int.TryParse(fields[5], out int firstPeriod) || firstPeriod < 1 || firstPeriod > 12)
            {
                throw new ArgumentException(string.Format("First Period must be 1 to 12 in Line: {0}, Field: 6, Value: {1}", lineNum, fields[5]));
            }

            var set = new ExternalFactorsSet(library)
            {
                Name = fields[1],
                ExhibitName = fields[2],
                PeriodLength = DevelopmentPeriodHelper.GetFixedDevelopmentPeriodLengthAsString(periodLength),
                FirstPeriod = firstPeriod
            };
            // Take stops after numPeriods fields, so extra fields are ignored; it also stops at
            // the end of the line, so a shorter line gives a shorter list. The 1-based field
            // number for the first factor (i = 0) is 6 + 0 + 1 = 7.
            set.ExternalFactors.ExternalFactorsValues = fields.Skip(FixedFields).Take(numPeriods)
                .Select((s, i) => ReadFactor(s, lineNum, FixedFields + i + 1)).ToList();
            return set;
        }

        private static double ReadFactor(string field, int lineNum, int fieldNum)
        {
            if (string.IsNullOrWhiteSpace(field))
            {
                return double.NaN;
            }

            // The invariant culture means "1.05" and "1e-3" parse in any locale.
            // NumberStyles.Float also allows a sign and surrounding spaces, but no thousands
            // separators.
            if (double.TryParse(field, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
            {
                return value;
            }

            throw new ArgumentException(string.Format("External factor value must be numeric in Line: {0} Field: {1}, Value: {2}", lineNum, fieldNum, field));
        }
    }
}
