/*
 * Holds an unpaid graph's HistFreq, HistX and KernDensity arrays, alongside settable left, center
 * and right title labels and a title font size. Changes reach listeners through
 * INotifyPropertyChanged.
 */
using System.ComponentModel;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.ViewModel
{
	public interface IUnpaidGraphDataSet : ISupportTitle, INotifyPropertyChanged
	{
		double[] HistFreq { get; }

		double[] HistX { get; }

		double[] KernDensity { get; }

		string LeftTitleLabel { get; set; }

		string CenterTitleLabel { get; set; }

		string RightTitleLabel { get; set; }

		double TitleFontSize { get; set; }
	}
}
