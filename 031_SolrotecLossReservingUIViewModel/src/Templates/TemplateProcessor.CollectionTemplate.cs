/*
 * Turns a dynamic, JSON-backed template description into a CollectionTemplate object graph.
 * LoadCollectionTemplate copies id and name, then either stores a system reference or reads the
 * grid size and views. LoadViewElements builds one CompositeElement per view, and ReadToken picks
 * that view's token type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Belnevan.Client.Common;
using Prirebex.ViewModel;
using System.Windows;
using Prirebex.Model;


namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public partial class TemplateProcessor : ITemplateProcessor
    {
        /// <summary>
        /// Tranlates a collection template from the dynamic ROPI object to a 
        /// passive C# class hierarchy structure. 
        /// </summary>
        private CollectionTemplate LoadCollectionTemplate(dynamic composite)
        {
            var template = new CollectionTemplate()
            {
                Id = composite.id,
                Name = composite.name
            };

            // When systemId is present, the grid size and views are not read and keep their
            // defaults.
            if (composite.systemId != null)
                template.SystemRef = composite.systemId;
            else
            {
                // dim is read as [columns, rows]; for example, dim [3, 2] gives ColumnCount 3 and
                // RowCount 2.
                template.ColumnCount = composite.dim[0];
                template.RowCount = composite.dim[1];
                template.Views = LoadViewElements(composite.views);
            }

            return template;
        }

        private IList<CompositeElement> LoadViewElements(dynamic views)
        {
            // A missing views entry yields an empty array instead of a null list.
            if (views == null) return new CompositeElement[0];

            var viewElements = new List<CompositeElement>();

            foreach (var compositeView in views)
            {
                // Every element gets a span of 1, so each view fills a single cell at its row and
                // column.
                var compositeElement = new CompositeElement()
                {
                    Column = compositeView.column,
                    Row = compositeView.row,
                    ColSpan = 1,
                    RowSpan = 1,
                    Token = ReadToken(compositeView.token)
                };

                viewElements.Add(compositeElement);
            }

            return viewElements;
        }

        private Token ReadToken(JObject token)
        {           
            // rpid is checked first, so a token that has both rpid and viewType becomes an
            // RPToken.
            var jRpId = token.GetValue("rpid");
            if (jRpId != null)
                return new RPToken(jRpId.Value<int>(), token.GetValue("name").Value<string>());

            var jViewType = token.GetValue("viewType");
            if (jViewType != null)
            {
                // Because GetType is called with true, a view type name that cannot be resolved
                // throws instead of returning null.
                var viewToken = new ViewReference(token.GetValue("dataPath").Value<string>(), Type.GetType(jViewType.Value<string>(), true))
                {
                    Name = token.GetValue("name").Value<string>(),
                    Tag = token.GetValue("tag").Value<string>()
                };

                return viewToken;
            }

            // A token with neither rpid nor viewType cannot be loaded.
            throw new ArgumentException("Unrecognizable token");
        }
    }
}
