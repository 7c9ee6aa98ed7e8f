/*
 * Folder in a collections tree that looks up or creates subfolders and collection references by id
 * and finds collections by name. It also creates system links to an integer reference id, lists
 * its folders and child nodes, and clears its content.
 */
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel.Navigation
{
    public interface ICollectionsFolder:ICollectionsNode
	{
		ICollectionsFolder GetFolder(string id);
        ICollectionsFolder CreateFolder(string id, string name);
        IEnumerable<ICollectionsFolder> Folders { get; }
        IEnumerable<ICollectionsNode> ChildNodes { get; }

        ICompositeViewReference GetCollection(string id);
        ICompositeViewReference FindCollectionByName(string id);
	    ICompositeViewReference CreateCollection(string id, string name);
		ICompositeViewReference CreateSystemLink(int refId, string name);
	    void ClearContent();

	}
}
