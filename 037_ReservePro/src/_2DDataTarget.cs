/*
 * Collects results into a nullable double array. InitDimension replaces any existing array with
 * one whose cells are all null, and SetElement then fills it by row and column.
 */
using Prirebex.Model.ReservePro;
using System;

class _2DDataTarget : I2DDataTarget
{
    private Double?[,] m_data;

    public Double?[,] Data
    {
        get { return m_data; }
        set { m_data = value; }
    }

    public virtual void InitDimension(Int32 numRows, Int32 numCols)
    {
        m_data = new Double?[numRows, numCols];
    }

    public virtual void SetElement(Int32 row, Int32 col, Double? value)
    {
        m_data[row, col] = value;
    }
}
