/*
 * Serves a two-dimensional double array as a data source. Rows are the first dimension, columns
 * the second, and a NaN cell counts as blank. Data must be set before any other member is used.
 */
using Prirebex.Model.ReservePro;
using System;

class _2DDataSource : I2DDataSource
{
    private Double[,] m_data;

    public Double[,] Data
    {
        get { return m_data; }
        set { m_data = value; }
    }

    public virtual Int32 NumRows
    {
        get { return m_data.GetLength(0); }
    }

    public virtual Int32 NumCols
    {
        get { return m_data.GetLength(1); }
    }

    public virtual Double GetValue(Int32 row, Int32 col)
    {
        return m_data[row, col];
    }

    public virtual Boolean IsBlank(Int32 row, Int32 col)
    {
        // For example, Double.NaN stored at [1,2] makes IsBlank(1,2) return true.
        return Double.IsNaN(m_data[row, col]);
    }
}
