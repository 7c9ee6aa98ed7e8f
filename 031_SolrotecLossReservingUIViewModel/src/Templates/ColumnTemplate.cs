/*
 * Defines the template for a defined column. It only answers to the DefinedColumn category, and it
 * realizes as a catalog reference of type None without calling the namespace's definition manager.
 * An existing column cannot be updated: Update always throws. Its token always comes from its own
 * name and id. Binding its formula fails outright rather than returning a partial token list.
 */
using Prirebex.Model;
using Prirebex.Model.Interface;
using Belnevan.Client.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public class ColumnTemplate : TableTemplateBase
    {
        public override DataObjectType TableType
        {
            get { return DataObjectType.None; }
        }

        public string Header { get; set; }

        public bool Hidden { get; set; }

        public bool IsReadOnly { get; set; }

        public TotalingType TotalingType { get; set; }

        public StatisticsType Statistics { get; set; }

        protected override bool IsMatchingCategory(DataObjectCategory category)
        {
            return category == DataObjectCategory.DefinedColumn;
        }

        /// <summary>
        /// Neither instanceModifier, idOffset nor nameSpace is used, so the result depends only on
        /// LocalId and Name.
        /// </summary>
        protected override Realization Create(string instanceModifier, int idOffset, INameSpace nameSpace)
        {
            return new Realization()
            {
                TableRef = new CatalogItem(LocalId, Name, DataObjectType.None)
            };
        }

        protected override Realization Update(CatalogItem existing, INameSpace nameSpace)
        {
            throw new NotImplementedException("Cannot update a column, they should always be recreated");
        }

        /// <summary>
        /// Both arguments are ignored, and a new token is built on every call.
        /// </summary>
        public override FormulaToken GetToken(DataObjectCategory category, CatalogItem mainTable)
        {
            return new FormulaToken(Name, LocalId, DataObjectCategory.DefinedColumn);
        }

        public override IList<FormulaToken> GetBoundFormula(INameSpace nameSpace)
        {
            IList<FormulaToken> list = base.GetBoundFormula(nameSpace);

            // This throws if the base returns no list, or if any single token could not be
            // resolved. A caller never receives a list with null entries.
            if (list == null || list.Any(ft => ft == null))
            {
                throw new Exception("Cannot bind formula: " + Expression);
            }
            return list;
        }
    }
}
