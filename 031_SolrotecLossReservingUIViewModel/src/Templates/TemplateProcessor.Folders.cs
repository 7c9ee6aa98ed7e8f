/*
 * Builds FolderTemplate trees from dynamic folder data by mutual recursion. A folder with nodes
 * takes them as its children, otherwise its children are its subfolders followed by its views.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Security;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public partial class TemplateProcessor : ITemplateProcessor
    {
        private IList<FolderTemplate> LoadCompositeFolders(dynamic composites)
{
    // A null collection yields an empty array, so the AddRange calls in LoadFolderTemplate need no
    // null check.
    if (composites == null) return new FolderTemplate[0];
    var result = new List<FolderTemplate>();
    foreach (dynamic folder in composites)
    {
        dynamic folderTemplate = LoadFolderTemplate(folder);
        result.Add(folderTemplate);
    }

    return result;
}
private FolderTemplate LoadFolderTemplate(dynamic folder)
{
    var result = new FolderTemplate
    {
        Id = folder.id,
        Name = folder.name
    };

    // When nodes is present, any folders and views on the same folder are ignored.
    if (folder.nodes != null)
    {
        result.ChildNodes = LoadCollectionNodes(folder.nodes);
    }
    else
    {
        var childs = new List<NodeTemplate>();
        childs.AddRange(LoadCompositeFolders(folder.folders));
        childs.AddRange(LoadCompositeViews(folder.views));

        result.ChildNodes = childs;
    }

    return result;
}
    }
}
