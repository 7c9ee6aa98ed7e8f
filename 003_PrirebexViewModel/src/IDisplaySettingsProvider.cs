using System.ComponentModel;

namespace Prirebex.ViewModel
{
    /// <summary>
    /// FormatDate uses DateFormatString; raising PropertyChanged here reaches
    /// TableViewModel.OnDisplaySettingsChanged.
    /// </summary>
    public interface IDisplaySettingsProvider : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the string format for displaying date values.
        /// </summary>
        /// <seealso cref="System.DateTime.ToString(string)"/>
        string DateFormatString { get; }

        bool IsRed { get; }

        string RowFormatDate { get; set; }

        string RowFormatDateFormatted { get; }
    }
}
