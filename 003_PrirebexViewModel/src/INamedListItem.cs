using System.Linq;

namespace Prirebex.ViewModel
{
    /// <summary>
    /// This interface contains members from the base view model needed by
    /// most types of lists across the application.  
    /// This should make it easier to decouple the UI from the DB structure 
    /// underneath it.  
    /// For example, a claim has a ListId but an originallossmatrix does not.
    /// In the case of managing lists available to a user, 
    /// it is easier if these both implement an interface with a Name.
    /// For generalizability some code my refer to these as "NamedListItems"
    /// </summary>
    public interface INamedListItem
    {
        /// <summary>
        /// Required for generalizability sake.
        /// Claims and Segments have this.
        /// </summary>
        string Name { get; }
    }
}
