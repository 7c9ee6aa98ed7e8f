/*
 * Name scope over a method's column definitions, used to turn formula tokens back into readable
 * names. GetUniqueName returns a token's raw text when it has no reference id. When the id matches
 * a column under ReserverProIdComparer, it returns the quoted column name; otherwise it asks the
 * parent scope. Resolving names is not supported, conflict mode is fixed at Error, and the
 * definition manager comes from the parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Prirebex.Model.Interface;
using Solrotec.ReservePro.Services;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public class MethodNameSpace : INameSpace
    {
        private static IEqualityComparer<int> comparer = new ReserverProIdComparer();
        private readonly INameSpace parentSpace;
        private readonly IEnumerable<ColumnDefinition> columns;
        public MethodNameSpace(INameSpace parentSpace, IEnumerable<ColumnDefinition> columns)
        {
            if (parentSpace == null) { throw new ArgumentNullException("parentSpace"); }
            this.parentSpace = parentSpace;
            this.columns = columns;
        }

        public ConflictMode ConflictMode { get { return ConflictMode.Error ; } }

        public FormulaToken Resolve(DeferredReference deferredReference)
        {
            throw new NotSupportedException();
        }

        public IObjectDefinitionManager DefinitionManager
        {
            get {return parentSpace.DefinitionManager; }
        }

        public string GetUniqueName(FormulaToken token)
        {
            if (!token.RefId.HasValue) { return token.User; }
            var col = columns.FirstOrDefault(c => comparer.Equals(c.Id, token.RefId.Value));
            if (col != null) { return Quote(col.Name); }
            return parentSpace.GetUniqueName(token);
        }

        /// <summary>
        /// Blank or whitespace input gives an empty quoted pair. Otherwise the text is trimmed and
        /// wrapped, so Paid with spaces around it becomes "Paid". Text that already starts and ends
        /// with a quote is returned as it is.
        /// </summary>
        public string Quote(string s)
        {
            if(string.IsNullOrWhiteSpace(s))
            {
                return "\"\"";
            }
            s = s.Trim();
            if (s[0] == '\"' && s[s.Length - 1] == '\"') { return s; }
            var sb = new System.Text.StringBuilder(s.Length + 2);
            return sb.Append('\"').Append(s).Append('\"').ToString();
        }
    }
}
