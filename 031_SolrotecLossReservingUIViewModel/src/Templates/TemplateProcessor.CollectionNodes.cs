/*
 * Turns dynamic template data into template lists: entries without a child node list load as
 * collection templates, those with one load as folder templates, and composite views all load as
 * collection templates.
 */
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public partial class TemplateProcessor : ITemplateProcessor
    {
        private IList<NodeTemplate> LoadCollectionNodes(dynamic nodes)
        {
            var templates = new List<NodeTemplate>();
            foreach (var node in nodes)
            {
                // A null child list marks a leaf; any other value makes the entry a folder.
                if (node.nodes == null)
                {
                    var leaf = LoadCollectionTemplate(node);
                    // Loader results that are null are dropped rather than added.
                    if (leaf != null)
                        templates.Add(leaf);
                }
                else
                {
                    var branch = LoadFolderTemplate(node);
                    if (branch != null)
                        templates.Add(branch);
                }
            }
            return templates;
        }

        private IList<CollectionTemplate> LoadCompositeViews(dynamic composites)
        {
            // Null input gives an empty array, so callers get no null list.
            if (composites == null)
                return new CollectionTemplate[0];
            var templates = new List<CollectionTemplate>();
            foreach (var composite in composites)
            {
                var template = LoadCollectionTemplate(composite);
                // Each result is added as returned, with no null check here.
                templates.Add(template);
            }
            return templates;
        }
    }
}
