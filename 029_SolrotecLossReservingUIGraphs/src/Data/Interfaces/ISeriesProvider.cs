using System;
using System.ComponentModel;
using System.Reactive.Subjects;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Solrotec.LossReserving.UI.Graphs.Classes;

using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;


namespace Solrotec.LossReserving.UI.Graphs.Data.Interfaces
{
	/// <summary>
	/// Source of chart series for one table model, with change streams and axis labels.
	/// </summary>
	public interface ISeriesProvider : INotifyPropertyChanged, IDisposable
	{
		IDisplaySettings DisplaySettings { get; }

		ITableModel SourceModelBase { get; }

		NotifyCollection<ILabelPosition> LabelsSource { get; }

		/// <summary>
		/// Model-wide changes, as opposed to the per-table updates on DataChanged.
		/// </summary>
		ISubject<TableUpdateFeedback> GlobalDataChanged { get; }

		ISubject<TableUpdate> DataChanged { get; }

		/// <summary>
		/// Raised before disposal so that subscribers can detach while the provider is still
		/// usable.
		/// </summary>
		ISubject<Stub> BeforeDispose { get; }

		/// <summary>
		/// Comes from <see cref="ITableModel.Type"/>
		/// </summary>
		DataSourceType DataSourceType { get; }

		string CatalogRefShortName { get; }

		string CatalogRefName { get; }

		string SegmentName { get; }

		/// <summary>
		/// First column name
		/// </summary>
		string XAxisName { get; }

		string NumberFormat { get; }

		/// <summary>
		/// Reaction to server response filter by 'had brms messages'
		/// </summary>
		bool IsRed { get; }

		/// <summary>
		/// True if this model was not found by key (SourceKey), meaning that it has been deleted
		/// </summary>
		bool SourceIsDead { get; }

		/// <summary>
		/// Ask cell provider to update 'ColumnsLabelsSource' property and generate coresponding event
		/// </summary>
		void RequestLabelsUpdates(bool excludeNaNs = false);

		/// <summary>
		/// Notify any number formatters that number format has changed
		/// </summary>
		void AskNumberFormatChanged();

		void AskXAxisNameChanged();
	}

	/// <summary>
	/// Typed form of the provider; the covariance lets a provider of a derived model be used as a
	/// provider of its base.
	/// </summary>
	public interface ISeriesProvider<out T> : ISeriesProvider where T : ITableModel
	{
		T SourceModel { get; }
	}
}
