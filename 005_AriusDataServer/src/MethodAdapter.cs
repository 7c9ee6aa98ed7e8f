/*
 * Presents a method model's columns as read-only data parts. GetColumns builds the common list for
 * labels and data: the model's own columns followed, when an auto-selector exists, by its
 * auto-selected, override and target series. A part can be chosen by 1-based number or by name.
 * Names are compared as token sequences produced by a shared helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;

namespace AriusDataServer
{
    internal class MethodAdapter : DataAdapter
    {
        private readonly IMethodModel _model;

        public MethodAdapter(IMethodModel model)
        {
            this._model = model;
        }

        private IReadOnlyList<ISeriesModel> GetColumns()
        {
            if (this._model.AutoSelector == null)
                return this._model.Columns;

            var columns = this._model.Columns.ToList();
            columns.Add(this._model.AutoSelector.AutoSelected);
            columns.Add(this._model.AutoSelector.Override);
            columns.Add(this._model.AutoSelector.Target);
            return columns;
        }

        /// <summary>
        /// A number in range gives that one display name, and an out-of-range number returns all
        /// names. Any other string returns a one-element array holding the string itself when it
        /// exactly equals a display name (case-sensitive), or an empty string when it does not.
        /// </summary>
        public override object GetColumnLabels(object partref)
        {
            int index;

            var columns = this.GetColumns();
            if (partref != null && int.TryParse(partref.ToString(), out index))
            {
                if (index > 0 && index <= columns.Count)
                    return new[] { GetProperName(columns[index - 1].Title) };
            }
            else
            {
                var str = partref as string;
                if (str != null)
                {
                    string find = string.Empty;
                    if (columns.Select(c => GetProperName(c.Title)).Contains(str))
                        find = str;
    
                    return new[] { find };
                }
            }
            return columns.Select(c => GetProperName(c.Title)).ToArray();
        }

        public override object GetData(object partref)
        {
            var columns = this.GetColumns();

            int index;
            // With four model columns and an auto-selector, "5" picks the auto-selected series. A
            // number out of range falls through to the name matching below.
            if (partref != null && int.TryParse(partref.ToString(), out index) && index > 0 && index <= columns.Count)
                return this.GetMethodColumn(columns[index - 1], this._model.Axis);

            if (string.IsNullOrEmpty(partref as string))
                return this.GetData(columns, this._model.Axis);

            var name = partref as string;
            if (name != null)
            {
                IEnumerable<string> partname = GetTokensFromName(name);
                // Both sides are split into tokens and compared in order, ignoring case, and the
                // first column whose title gives the same sequence wins. No match returns null.
                ISeriesModel seriesModel = columns.Where(s => GetTokensFromMethodColumnName(s.Title).SequenceEqual(partname, StringComparer.OrdinalIgnoreCase)).FirstOrDefault();
                if (seriesModel != null)
                    return this.GetMethodColumn(seriesModel, this._model.Axis);
            }

            return null;
        }

        /// <summary>
        /// Method columns are never written through this adapter.
        /// </summary>
        public override bool SetData(object partref, object value)
        {
            return false;
        }

        static IEnumerable<string> GetTokensFromName(string name)
        {
            return Solrotec.ReservePro.ObjectModel.ReserveproHelper.GetTokensFromName(name);
        }

        static IEnumerable<string> GetTokensFromMethodColumnName(string name)
        {
            return Solrotec.ReservePro.ObjectModel.ReserveproHelper.GetTokensFromMethodColumnName(name);
        }

        static string GetProperName(string columnName)
        {
            return Solrotec.ReservePro.ObjectModel.ReserveproHelper.CreateDisplayNameFromMethodColumnName(columnName);
        }
    }
}
