/*
 * Presents a one-dimensional series model as a single-column table, with x as the series index and
 * y fixed at 0. Reads, writes and cell state pass straight through to the series, and any other y,
 * or any dimension other than 0 or 1, throws IndexOutOfRangeException.
 */
using Prirebex.Model.Interface;

namespace Prirebex.Model
{
  internal class SeriesModelToColumnTableAdapter : IDataTable
  {
    private readonly ISeriesModel seriesModel;

    public SeriesModelToColumnTableAdapter(ISeriesModel seriesModel)
    {
      this.seriesModel = seriesModel;
    }

    public CellState GetCellState(int x, int y)
    {
      if (y != 0)
      {
        throw new System.IndexOutOfRangeException("y must be zero");
      }
      return seriesModel.GetCellState(x);
    }

    public bool IsReadOnly
    {
      // Read-only status is taken from the state of the first entry alone.
      get { return seriesModel.GetCellState(0) == CellState.ReadOnly; }
    }

    public int GetCount(int n)
    {
      // Dimension 0 is the series length and dimension 1 is the single column.
      if (n == 0)
      {
        return seriesModel.GetCount();
      }
      else if (n == 1)
      {
        return 1;
      }
      throw new System.IndexOutOfRangeException("n must be 0 or 1");
    }

    public double GetValue(int x, int y)
    {
      if (y != 0)
      {
        throw new System.IndexOutOfRangeException("y must be zero");
      }
      return (double)seriesModel.GetValue(x);
    }


    public void SetValue(int x, int y, double val)
    {
      if (y != 0)
      {
        throw new System.IndexOutOfRangeException("y must be zero");
      }
      seriesModel.SetValue(x, val);
    }


    public void CopyFrom(IDataTable src)
    {
      // Writes one value per entry of the wrapped series, so src must provide at least this
      // series' count of values.
      for (var i = 0; i < GetCount(0); i++)
      {
        seriesModel.SetValue(i, src.GetValue(i, -1));
      }
    }
  }
}
