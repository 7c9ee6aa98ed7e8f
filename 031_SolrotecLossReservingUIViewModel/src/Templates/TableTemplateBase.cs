/*
 * Describes a table definition that is checked against a catalog and then created, merged or
 * reported as a conflict, and whose formula is parsed into references that are resolved later.
 * Setting Expression parses it right away into Formula, or records FormulaError when parsing
 * fails. Realize looks up the catalog entry for LocalId and TableType, then picks Create, Update
 * or a conflict result by the namespace's ConflictMode. GetBoundFormula resolves the parsed
 * references against a namespace. Subclasses use AssertUniqueNames and VerifyNames to build error
 * details while creating or updating.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Antlr.Runtime;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Solrotec.ReservePro.ObjectModel;
using Solrotec.ReservePro.Services;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Formula;
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public abstract class TableTemplateBase : ITableTemplate
    {
        private string expression;
        public abstract DataObjectType TableType { get; }
        public string Name { get; set; }
        public string ShortName { get;set; }
        public int LocalId { get; set; }

        public string Expression
        {
            get { return expression; }
            set
            {
                // string.Equals treats two nulls as equal, so setting null on a fresh template
                // returns here and leaves Formula null.
                if (string.Equals(expression, value)) return;
                expression = value;
                try
                {
                    // A null expression gives a null Formula and clears the error, because
                    // ParseExpression returns null for null.
                    Formula = ParseExpression(expression);
                    StoreError(null);
                }
                catch (Exception e)
                {
                    // On a parse failure, Formula keeps its previous value and FormulaError is
                    // set. A later successful parse clears FormulaError.
                    StoreError(e.Message);
                }
            }
        }

        public IList<DeferredReference> Formula { get; private set; }
        public string FormulaError { get; private set; }
        public DisplayType DisplayType { get; set; }
        public short Decimals { get; set; }

        public virtual bool IsMatching(string name, DataObjectCategory category)
        {
            // DataObjectCategory.All skips the category check, so only the names decide.
            if (category != DataObjectCategory.All && !IsMatchingCategory(category))
            {
                return false;
            }

            // Both comparisons ignore case. A null name matches a template whose Name or ShortName
            // is null, since string.Equals(null, null) is true.
            return string.Equals(Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(ShortName, name, StringComparison.OrdinalIgnoreCase);
        }

        public Realization Realize(string instanceModifier, int idOffset, INameSpace nameSpace)
        {
            var ci = nameSpace.DefinitionManager.GetCatalogEntry(LocalId, TableType);
            // && binds tighter than ||. With no catalog entry, or with a system entry and LocalId
            // above 500, a new table is created. For example, LocalId 600 with a system entry goes
            // to Create, while LocalId 100 with the same entry goes to conflict handling.
            if (ci == null || !ci.IsUserDefined && LocalId > 500) return Create(instanceModifier, idOffset, nameSpace);

            switch (nameSpace.ConflictMode)
            {
                case ConflictMode.Error:
                    throw new ApplicationException("Table already exists");

                case ConflictMode.Merge:
                    // Merging into a system table returns a Realization that carries a fatal
                    // problem rather than throwing.
                    return UpdateTable(ci, nameSpace);

                default:
                    // No processing happened
                    // Return information about existing table
                    return new Realization { TableRef = ci };
            }
        }

        private Realization UpdateTable(CatalogItem existing, INameSpace nameSpace)
        {
            if(!existing.IsUserDefined) return SystemTableError(existing);

            return Update(existing, nameSpace);
        }

        private Realization SystemTableError(CatalogItem existing)
        {
            // The detail is fatal, and Original points at the existing entry so the caller can
            // show which table blocked the update.
            var details = new[] {new TableErrorDetail {Severity = TableErrorSeverity.Fatal, Message = "System tables cannot be updated"}};
            return new Realization
            {
                TableRef = existing,
                Problems = new TableError
                {
                    Details = details,
                    Original = existing
                }
            };
        }

        protected abstract bool IsMatchingCategory(DataObjectCategory category);
        protected abstract Realization Create(string instanceModifier, int idOffset, INameSpace nameSpace);
        protected abstract Realization Update(CatalogItem existing, INameSpace nameSpace);

        /// <summary>
        /// Works in two passes. The parser first checks the syntax, with its trace sent to a
        /// StringWriter, and then BuildFormula lexes the text again to produce the tokens.
        /// </summary>
        public static IList<DeferredReference> ParseExpression(string expression)
        {
            if (expression == null) return null;
            var lexer = new ReserveProLexer(new ANTLRStringStream(expression));
            var tokens = new CommonTokenStream(lexer);
            var parser = new ReserveProParser(tokens);
            var sw = new StringWriter();
            parser.TraceDestination = sw;
            parser.formula();
            // On syntax errors, the exception message is whatever the parser wrote to the trace
            // writer.
            if (parser.NumberOfSyntaxErrors <= 0) return BuildFormula(expression);

            sw.Flush();
            throw new ArgumentException(sw.GetStringBuilder().ToString());
        }

        private void StoreError(string error)
        {
            FormulaError = error;
        }

        private static IList<DeferredReference> BuildFormula(string expression)
        {
            var result = new List<DeferredReference>();
            var lexer = new ReserveProLexer(new ANTLRStringStream(expression));
            // Stops at the first token with a negative type, which is ANTLR's end-of-file token.
            for (var token = lexer.NextToken(); token.Type >= 0; token = lexer.NextToken())
            {
                switch (token.Type)
                {
                    case ReserveProLexer.ID:
                        // Identifiers must be reserved words or the historical-user token, so any
                        // other identifier fails the whole expression.
                        if (!IsReserved(token.Text))
                        {
                            throw new ArgumentException(string.Format("Unrecognized function '{0}'", token.Text));
                        }

                        result.Add(new DeferredReference(token.Text));
                        break;

                    case ReserveProLexer.STRING:
                        // Quoted strings are table names. They become references that are resolved
                        // later, not fixed tokens.
                        result.Add(ParseTableReference(StripQuotes(token.Text)));
                        break;

                    default:
                        result.Add(new DeferredReference(token.Text));
                        break;
                }
            }
            return result;
        }

        private static bool IsReserved(string token)
        {
            return FormulaBuilderVM.IsReserved(token) || token == FormulaToken.Historical.User;
        }

        private static string StripQuotes(string text)
        {
            // Only text longer than two characters is stripped, so an empty quoted string "" stays
            // as two quote characters, while "Paid" becomes Paid.
            if (text.Length > 2 && text[0] == '"' && text[text.Length - 1] == '"')
                text = text.Substring(1, text.Length - 2);
            return text;
        }

        private static DeferredReference ParseTableReference(string currentTokenText)
        {
            var nameParts = FormulaNamespace.ParseName(currentTokenText);
            // A category of 0 from the name parse means none was given, and it maps to All.
            return new DeferredReference(nameParts.Item1, nameParts.Item2 == 0 ? DataObjectCategory.All : nameParts.Item2);
        }

        public virtual IList<FormulaToken> GetBoundFormula(INameSpace nameSpace)
        {
            // A missing or null expression gives null here, not an empty list.
            if(Formula == null) return null;
            return Formula.Select(t => BindToken(t,nameSpace)).ToList();
        }

        private FormulaToken BindToken(DeferredReference arg, INameSpace nameSpace)
        {
            // Fixed tokens such as operators come back unchanged. Only deferred references go to
            // the namespace for resolution.
            var go = arg.FixedToken;
            if (go != null) return go;
            go = nameSpace.Resolve(arg);
            return go;
        }

        /// <summary>
        /// This is a lazy iterator, so the lookups run only when a caller enumerates it. Passing ci
        /// during an update stops the table's own entry from counting as a conflict.
        /// </summary>
        protected IEnumerable<TableErrorDetail> AssertUniqueNames(IObjectDefinitionManager definitionManager, CatalogItem ci = null)
        {
            ObjectDescription od = null;

            if (!string.IsNullOrWhiteSpace(Name))
            {
                od = AssertUniqueName(Name, definitionManager, ci);
                if(od != null) yield return new TableErrorDetail { Message = $"Name conflicts with table {od.Id}", Severity = TableErrorSeverity.Fatal };
            }

            if (!string.IsNullOrWhiteSpace(ShortName))
            {
                od = AssertUniqueName(ShortName, definitionManager, ci);
                if (od != null) yield return new TableErrorDetail { Message = $"Abbreviated name conflicts with table {od.Id}", Severity = TableErrorSeverity.Fatal };

            }
        }

        private ObjectDescription AssertUniqueName(string name, IObjectDefinitionManager definitionManager, CatalogItem ci)
        {
            // System tables are checked before other existing definitions, so a clash with a
            // system table is reported first.
            ObjectDescription od = definitionManager.FindExistingDuplicateUdoNameInSystemTables(name, TableType);

            // Ids are compared modulo 1000, so ids such as 2017 and 17 count as the same table and
            // raise no conflict.
            if (od != null && (ci == null || od.Id % 1000 != ci.Id % 1000))
            {
                return od;
            }

            od = definitionManager.FindExisting(name, TableType);

            if (od != null && (ci == null || od.Id % 1000 != ci.Id % 1000))
            {
                return od;
            }

            return null;
        }

        protected IEnumerable<TableErrorDetail> VerifyNames(string name, string shortName)
        {
            // A null name and an empty name count as equal, so only real differences raise a
            // warning, and the message quotes the template's own name.
            if ((Name ?? string.Empty) != (name ?? string.Empty)) yield return new TableErrorDetail { Message = $"Name changed to '{Name}'", Severity = TableErrorSeverity.Warning };
            if ((ShortName ?? string.Empty) != (shortName ?? string.Empty)) yield return new TableErrorDetail { Message = $"Abbreviated name changed to '{ShortName}'", Severity = TableErrorSeverity.Warning };
        }

        public int? FolderId { get; set; }

        /// <summary>
        /// Each subclass supplies the token that stands for this table in a given category relative
        /// to mainTable.
        /// </summary>
        public abstract FormulaToken GetToken(DataObjectCategory category, CatalogItem mainTable);
    }
}
