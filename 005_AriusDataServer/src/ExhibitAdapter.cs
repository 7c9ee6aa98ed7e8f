/*
 * Exposes an exhibit model to spreadsheet-style callers as named table parts, and returns values
 * as two-dimensional object arrays. The arrays are shaped exposure-by-development for the main
 * grid and rows-by-development for blocks. Initialize runs from the constructor and fills two
 * dictionaries keyed by name arrays: one maps names to a block type, the other to a row index. A
 * name with no row index means the whole block. Reads resolve a part name through GetDataFromBlock
 * and then GetRowDataFromBlock. Writes are accepted only for the selected and interpolated factor
 * series, and only into cells the model reports as not locked.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Prirebex.Model.Interface;

namespace AriusDataServer
{
    internal class ExhibitAdapter : DataAdapter
    {
        readonly IExhibitModel _model;

        public ExhibitAdapter(IExhibitModel model)
        {
            _model = model;
            // Initialize needs _model assigned first, since it reads SuppressStatistics and the
            // block titles from it.
            Initialize();
        }

        protected virtual void Initialize()
        {
            // Keys are array instances compared by reference, so a lookup only succeeds with the
            // very array stored here. For this reason GetDataFromBlock finds a key by scanning
            // Keys and passes that same instance back to GetExhibitBlockType and GetRowIndex.
            _blockType = new Dictionary<string[], ExhibitBlockType>();
            _blockType.Add(NAMES_SDF, ExhibitBlockType.NominalSDF);
            _blockType.Add(NAMES_SDF_CUMULATIVE, ExhibitBlockType.NominalSDF);
            _blockType.Add(NAMES_SDF_RATIO, ExhibitBlockType.NominalSDF);

            _blockType.Add(NAMES_SDF_INTERPOLATED, ExhibitBlockType.InterpolatedSDF);
            _blockType.Add(NAMES_SDF_INTERPOLATED_CUMULATIVE, ExhibitBlockType.InterpolatedSDF);
            _blockType.Add(NAMES_SDF_INTERPOLATED_RATIO, ExhibitBlockType.InterpolatedSDF);

            _blockType.Add(NAMES_TFA, ExhibitBlockType.TFAs);

            _blockType.Add(NAMES_STATISTICS, ExhibitBlockType.Statistic);
            _blockType.Add(NAMES_STATISTICS_INTERPOLATED, ExhibitBlockType.InterpolatedStatistic);
            _blockType.Add(NAMES_HISTORICAL_FACTORS, ExhibitBlockType.HistoricalFactor);
            _blockType.Add(NAMES_EXTERNAL_FACTORS, ExhibitBlockType.ExternalFactor);
            _blockType.Add(NAMES_CUMULATIVE, ExhibitBlockType.Cumulative);

            // Only the six SDF entries get fixed rows (3, 4, 5 within their block). Static names
            // absent from this map, such as tfa or Historicals, get -1 from GetRowIndex and are
            // read as whole blocks.
            _rowIndex = new Dictionary<string[], int>();
            _rowIndex.Add(NAMES_SDF, 3);
            _rowIndex.Add(NAMES_SDF_CUMULATIVE, 4);
            _rowIndex.Add(NAMES_SDF_RATIO, 5);
            _rowIndex.Add(NAMES_SDF_INTERPOLATED, 3);
            _rowIndex.Add(NAMES_SDF_INTERPOLATED_CUMULATIVE, 4);
            _rowIndex.Add(NAMES_SDF_INTERPOLATED_RATIO, 5);

            // When statistics are suppressed their individual rows get no entries, so a statistic
            // row title finds no key and GetData ends in its exception.
            if (!this._model.SuppressStatistics)
                this.InitializeIndividualRows(ExhibitBlockType.Statistic);

            this.InitializeIndividualRows(ExhibitBlockType.TFAs);
        }

        /// <summary>
        /// Registers every row of a block under its trimmed title and alternate title, using the
        /// row's position as its index. For example, row 2 titled " Title " becomes the key
        /// {"Title", alternate} mapped to (blockType, 2). Each row gets a fresh array, so identical
        /// titles do not collide in the dictionaries.
        /// </summary>
        void InitializeIndividualRows(ExhibitBlockType blockType)
        {
            int length = this._model.GetBlockLength(blockType);
            for (int i = 0; i < length; i++)
            {
                var names = new[] { this._model.GetTitle(blockType, i).Trim(), this._model.GetAlternateTitle(blockType, i).Trim() };
                this._blockType.Add(names, blockType);
                this._rowIndex.Add(names, i);
            }
        }

        protected virtual ExhibitBlockType GetExhibitBlockType(string[] names)
        {
            // Throws KeyNotFoundException for any array instance not stored in _blockType.
            return this._blockType[names];
        }

        /// <summary>
        /// The value -1 signals no single row, which GetRowDataFromBlock turns into a read of every
        /// row of the block.
        /// </summary>
        protected virtual int GetRowIndex(string[] names)
        {
            int index;
            if (this._rowIndex.TryGetValue(names, out index))
                return index;

            return -1;
        }

        static string[] NAMES_STATISTICS = new string[] { "Statistics" };
        static string[] NAMES_CUMULATIVE = new string[] { "Cumulative" };
        static string[] NAMES_TFA = new string[] { "tfa" };

        static string[] NAMES_SDF = new string[] { "Selected", "SDF" };
        static string[] NAMES_SDF_CUMULATIVE = new string[] { "Cumulative Selected" };
        static string[] NAMES_SDF_RATIO = new string[] { "Ratio to Ultimate", "Ratio to Ultimate Selected" };

        static string[] NAMES_SDF_INTERPOLATED = new string[] { "Selected Interpolated" };
        static string[] NAMES_SDF_INTERPOLATED_CUMULATIVE = new string[] { "Cumulative Selected Interpolated", "Cumulative Interpolated" };
        static string[] NAMES_SDF_INTERPOLATED_RATIO = new string[] { "Ratio to Ultimate Interpolated" };

        static string[] NAMES_HISTORICAL_FACTORS = new string[] { "Historicals" };
        static string[] NAMES_EXTERNAL_FACTORS = new string[] { "Externals" };
        static string[] NAMES_STATISTICS_INTERPOLATED = new string[] { "Statistics Interpolated" };

        /// <summary>
        /// partref may carry a 1-based column number: "2" returns only the second development
        /// label. Zero, out-of-range or non-numeric values return every label.
        /// </summary>
        public override object GetColumnLabels(object partref)
        {
            var labels = AxisHelper.GetLabels(this._model.DevelopmentAxis).ToArray();

            int index;
            if (partref != null && int.TryParse(partref.ToString(), out index))
            {
                if (index > 0 && index <= labels.Length)
                    return new[] { labels[index - 1] };
            }

            return labels;
        }

        /// <summary>
        /// Lists one name per registered key: its first entry that is not blank, trimmed. Keys
        /// whose names are all blank are left out. The list is sorted and may contain repeats when
        /// rows share a title.
        /// </summary>
        public override object GetTableParts()
        {
            List<string> result = new List<string>();
            foreach (var names in _blockType.Keys)
            {
                var name = names.Where(n => !string.IsNullOrWhiteSpace(n)).FirstOrDefault();
                if (name != null)
                    result.Add(name.Trim());
            }
            result.Sort();
            return result.ToArray();
        }

        /// <summary>
        /// Builds the full exposure-by-development grid from the model's main values, each
        /// converted through GetValueForExcel.
        /// </summary>
        protected virtual object GetData()
        {
            object[,] data = new object[this._model.ExposureAxis.Count, this._model.DevelopmentAxis.Count];
            for (int e = 0; e < this._model.ExposureAxis.Count; e++)
                for (int d = 0; d < this._model.DevelopmentAxis.Count; d++)
                    data[e, d] = new double?(this._model.GetValue(e, d)).GetValueForExcel();

            return data;
        }

        /// <summary>
        /// Returns one output row per block row, each spanning the development axis. A block of
        /// length 0 gives an empty 0-by-n array.
        /// </summary>
        protected virtual object GetAllRowsDataFromBlock(ExhibitBlockType blockType)
        {
            int length = _model.GetBlockLength(blockType);
            object[,] result = new object[length, this._model.DevelopmentAxis.Count];
            for (int row = 0; row < length; row++)
            {
                for (int col = 0; col < this._model.DevelopmentAxis.Count; col++)
                    result[row, col] = new double?((double)this._model.GetValue(blockType, row, col)).GetValueForExcel();
            }
            return result;
        }

        /// <summary>
        /// Returns a 2-D array even for one row, so callers get the same shape for whole blocks and
        /// single rows.
        /// </summary>
        protected virtual object GetRowDataFromBlock(ExhibitBlockType block, int row)
        {
            if (row == -1)
                return GetAllRowsDataFromBlock(block);

            object[,] data = new object[1, this._model.DevelopmentAxis.Count];
            for (int d = 0; d < this._model.DevelopmentAxis.Count; d++)
                data[0, d] = new double?((double)this._model.GetValue(block, row, d)).GetValueForExcel();

            return data;
        }

        /// <summary>
        /// Takes the first key whose names include partName, as tested by NameMatchesOneOf. Returns
        /// null when nothing matches, which GetData turns into an exception.
        /// </summary>
        protected virtual object GetDataFromBlock(string partName)
        {
            var names = this._blockType.Keys.FirstOrDefault(s => NameMatchesOneOf(s, partName));
            if (names == null)
                return null;

            return GetRowDataFromBlock(this.GetExhibitBlockType(names), this.GetRowIndex(names));
        }
        
        public override object GetData(object partref)
        {
            // A null, empty or non-string partref means the whole grid, and "Cumulative" below
            // gives that same grid.
            if (string.IsNullOrEmpty(partref as string))
                return GetData();

            var name = partref as string;
            if (name != null)
            {
                if (NameMatchesOneOf(NAMES_CUMULATIVE, name))
                    return GetData();

                // With statistics suppressed, this branch skips the block lookup and falls through
                // to the exception.
                if (NameMatchesOneOf(NAMES_STATISTICS, name))
                {
                    if (!this._model.SuppressStatistics)
                        return GetAllRowsDataFromBlock(ExhibitBlockType.Statistic);
                }
                else
                {
                    var found = GetDataFromBlock(name);
                    if (found != null)
                        return found;
                }
            }
            // Reached for unknown names and for Statistics while statistics are suppressed.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Copies one value per development column from data into factors, leaving locked cells
        /// untouched. A blank cell is skipped when IgnoreBlanks is set and is otherwise written as
        /// NaN. The model must implement ILockable or the cast throws. EndUpdate sits in finally,
        /// so an exception mid-loop still closes the update. Returns false only when data or
        /// factors is null.
        /// </summary>
        bool UpdateFactors(Array data, IFactorSeries factors)
        {
            if (data == null || factors == null)
                return false;

            var helper = new ArrayHelper(data, true);
            var lockable = (ILockable)this._model;

            lockable.BeginUpdate();
            try
            {
                for (int d = 0; d < this._model.DevelopmentAxis.Count; d++)
                {
                    if (factors.GetCellState(d) == CellState.NotLocked)
                    {
                        var value = helper.GetValueFromExcel(d);
                        if (!this.IgnoreBlanks || value.HasValue)
                            factors.SetValue(d, value.GetValueOrDefault(double.NaN));
                    }
                }
            }
            finally
            {
                lockable.EndUpdate();
            }
            return true;
        }

        /// <summary>
        /// Only the selected and interpolated SDF names are writable; every other name, and a null
        /// or non-string partref, returns false. A non-null value that is not an Array makes the
        /// cast throw.
        /// </summary>
        public override bool SetData(object partref, object value)
        {
            if (string.IsNullOrEmpty(partref as string))
                return false;

            var name = partref as string;
            if (name != null)
            {
                if (NameMatchesOneOf(NAMES_SDF, name))
                    return this.UpdateFactors((Array)value, this._model.Selected);

                if (NameMatchesOneOf(NAMES_SDF_INTERPOLATED, name))
                    return this.UpdateFactors((Array)value, this._model.Interpolated);
            }
            return false;
        }

        /// <summary>
        /// True when any entry of names equals nameToMatch under EqualIgnoreCase.
        /// </summary>
        private static bool NameMatchesOneOf(string[] names, string nameToMatch)
        {
            return names.Any(n => n.EqualIgnoreCase(nameToMatch));
        }

        Dictionary<string[], ExhibitBlockType> _blockType;
        Dictionary<string[], int> _rowIndex;
    }
}
