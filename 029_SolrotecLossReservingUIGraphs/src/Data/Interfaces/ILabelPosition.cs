/*
 * Axis label text with a fixed integer position and change notification.
 */
using System.ComponentModel;

namespace Solrotec.LossReserving.UI.Graphs.Data.Interfaces
{
	public interface ILabelPosition : INotifyPropertyChanged
	{
		string Label { get; set; }

		int Position { get; }
	}
}
