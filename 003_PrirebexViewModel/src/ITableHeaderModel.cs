/*
 * Read-only header text for a table, with change notification inherited from
 * INotifyPropertyChanged.
 */
namespace Prirebex.ViewModel
{
    /// <summary>
    /// No setters, so any value change reaches listeners only through PropertyChanged.
    /// </summary>
    public interface ITableHeaderModel : System.ComponentModel.INotifyPropertyChanged
    {
        string Title { get; }
        string TitleWithId { get; }
        string Description { get; }
        string CompanyName { get; }
        string Evaluation { get;  }
    }
}
