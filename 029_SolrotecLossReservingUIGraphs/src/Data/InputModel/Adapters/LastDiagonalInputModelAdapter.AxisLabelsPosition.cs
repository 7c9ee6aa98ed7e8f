namespace Solrotec.LossReserving.UI.Graphs.Data.InputModel.Adapters
{
	/// <summary>
	/// Label orientation on the axis, picked by whether the data has a diagonal and how much room
	/// there is.
	/// </summary>
	public enum AxisLabelsPosition
	{
		/// <summary>
		/// No diagonal in data, show labels horizontally
		/// </summary>
		Horizontal,
		/// <summary>
		/// Not enough space, show labels rotated 90°
		/// </summary>
		Vertical,
		/// <summary>
		/// Show labels rotated 45°
		/// </summary>
		Diagonal
	}

	/// <summary>
	/// Exposes only the label orientation that charts need from the last-diagonal adapter.
	/// </summary>
	public interface ILastDiagonalInputModelAdapter
	{
		AxisLabelsPosition AxisLabelsPosition { get; }
	}
}
