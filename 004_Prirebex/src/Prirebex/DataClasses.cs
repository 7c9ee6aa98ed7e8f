/*
 * Holds stochastic metadata rows and turns stored text values into typed data objects that can be
 * read and written cell by cell. StochasticMetaTable narrows its rows by name columns, with each
 * filter returning a new table, and GetMetaData maps rows to StochasticMetaData. DataObject.Create
 * uses a metadata item's shape and element type to pick a scalar, vector or matrix wrapper. Each
 * wrapper's ToString turns the value back into text: comma-separated for vectors, and rows joined
 * by semicolons for matrices. SerialDate and TrendRate wrap date serials and trend text.
 */
using System;
using AriusAPI;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Prirebex
{ 
    internal partial class StochasticMetaTable
    {
        private IEnumerable<DataRow> m_data;

        public StochasticMetaTable FilterRowsByModelName(string modelname)
        {
            return FilterRowsByColumnName(this, "ModelName", modelname);
        }
        public StochasticMetaTable FilterRowsByTableName(string tablename)
        {
            return FilterRowsByColumnName(this, "TableName", tablename);
        }
        public StochasticMetaTable FilterRowsByPartName(string partname)
        {
            return FilterRowsByColumnName(this, "PartName", partname);
        }
        public StochasticMetaTable FilterRowsBySystemName(string systemname)
        {
            return FilterRowsByColumnName(this, "SystemName", systemname);
        }
        /// <summary>
        /// The mapping is lazy, so each enumeration of the result runs the selector over m_data
        /// again.
        /// </summary>
        public IEnumerable<StochasticMetaData> GetMetaData()
        {
            Func<DataRow, StochasticMetaData> selector = new MetaDataRowMapper().Select;

            return m_data.Select(selector);
        }
        public IEnumerable<DataRow> GetMetaDataAsRows()
        {
            return m_data;
        }
        private static void AddNameColumn(DataTable table, string colname)
        {
            DataColumn dtCol = new DataColumn();
            dtCol.DataType = typeof(string);
            dtCol.ColumnName = colname;
            dtCol.ReadOnly = false;
            dtCol.Unique = false;
            dtCol.AutoIncrement = false;

            table.Columns.Add(dtCol);
        }
        private static StochasticMetaTable FilterRowsByColumnName(StochasticMetaTable table, string colname, string tablename)
        {
            // Filters stack lazily: each Where wraps the previous sequence, so chained
            // FilterRowsBy calls test no row until the result is enumerated.
            return new StochasticMetaTable(table.m_data.Where(new FilterByNameInDataColumn(colname, tablename).Predicate));
        }
    }

    internal struct SerialDate
    {
        private DateTime m_date;

        /// <summary>
        /// d is an OLE Automation date: whole days since 30 December 1899 plus a fraction of a day,
        /// so 1.5 is noon on 31 December 1899. DateTime.FromOADate throws ArgumentException outside
        /// its valid range.
        /// </summary>
        public SerialDate(double d)
        {
            m_date = DateTime.FromOADate(d);
        }

        public override string ToString()
        {
            // Writes the OA serial as a number in the current culture's format, not as a calendar
            // string, so Parse can read it back.
            return m_date.ToOADate().ToString();
        }
        public static SerialDate Parse(string str)
        {
            SerialDate retVal;

            // double.Parse uses the current culture and throws FormatException on text that is not
            // a number.
            double d = double.Parse(str);

            retVal.m_date = DateTime.FromOADate(d);

            return retVal;
        }
    }
    internal struct TrendRate
    {
        private string m_value;

        public TrendRate(string value)
        {
            m_value = value;
        }

        public override string ToString()
        {
            return m_value;
        }
        /// <summary>
        /// The text is stored unchanged, so parsing never fails, even on null.
        /// </summary>
        public static TrendRate Parse(string str)
        {
            TrendRate retVal;
            retVal.m_value = str;

            return retVal;
        }
    }
    internal class DataObject
    {
        /// <summary>
        /// Shared fallback for unknown shapes or names: it reads as an empty string, has rank 0 and
        /// size 1 by 1, and SetAt throws NotSupportedException.
        /// </summary>
        public static readonly DataObject Null = new DataObject();
        /// <summary>
        /// Shape and element type are compared without regard to case. Scalars accept five element
        /// types, while Vector, Column, Row, Matrix and Triangle accept only Double. Any other
        /// combination returns Null, but a value that fails to parse throws instead. For example,
        /// shape "scalar", type "integer" and text "42" give an IntegerDataObject holding 42.
        /// </summary>
        public static DataObject Create(string strValue, StochasticMetaData metadata)
        {
            var shpname = metadata.GetShapeName();
            var elemType = metadata.GetElementType();

            if (string.Compare(shpname, "Scalar", true) == 0)
            {
                if (string.Compare(elemType, "Boolean", true) == 0)
                {
                    // bool.Parse accepts only "True" or "False", ignoring case and surrounding
                    // whitespace, and throws FormatException on anything else.
                    bool value = bool.Parse(strValue);
                    return new BooleanDataObject(value);
                }
                else if (string.Compare(elemType, "String", true) == 0)
                {

                    return new StringDataObject(strValue);
                }
                else if (string.Compare(elemType, "Double", true) == 0)
                {
                    double value = double.Parse(strValue);
                    return new DoubleDataObject(value);

                }
                else if (string.Compare(elemType, "Integer", true) == 0)
                {
                    int value = int.Parse(strValue);
                    return new IntegerDataObject(value);
                }
                else if (string.Compare(elemType, "TrendString", true) == 0)
                {

                    var value = TrendRate.Parse(strValue);
                    return new TrendRateDataObject(value);
                }
            }
            else if (string.Compare(shpname, "Vector", true) == 0 ||
                string.Compare(shpname, "Column", true) == 0 ||
                string.Compare(shpname, "Row", true) == 0)
            {
                if (string.Compare(elemType, "Double", true) == 0)
                {
                    return new VectorDataObject(Module1.ParseVector(strValue));
                }
            }
            else if (string.Compare(shpname, "Matrix", true) == 0 ||
                string.Compare(shpname, "Triangle", true) == 0)
            {
                if (string.Compare(elemType, "Double", true) == 0)
                {
                    // ParseMatrix returns the finished DataObject itself, so it is not wrapped
                    // here.
                    return Module1.ParseMatrix(strValue);
                }
            }
            return Null;
        }

        public virtual object GetAt(int x, int y)
        {
            return string.Empty;
        }
        public virtual void SetAt(int x, int y, object obj)
        {
            throw new NotSupportedException();
        }
        public virtual int GetRank()
        {
            return 0;
        }
        public virtual int GetNumRows()
        {
            return 1;
        }
        public virtual int GetNumCols()
        {
            return 1;
        }
        /// <summary>
        /// Returns 1 or 0 instead of a bool. The base class treats every location as valid.
        /// </summary>
        public virtual int LocationIsValid(int x, int y)
        {
            return 1;
        }

    };

    internal class BooleanDataObject : DataObject
    {
        private bool m_value;

        public BooleanDataObject([MarshalAs(UnmanagedType.U1)] bool value)
        {
            m_value = value;
        }
        public override object GetAt(int x, int y)
        {
            return m_value;
        }
        public override void SetAt(int x, int y, object obj)
        {
            m_value = (bool)obj;
        }
        public override string ToString()
        {
            return m_value.ToString();
        }
    }
    internal class StringDataObject : DataObject
    {
        private string m_value;

        public StringDataObject(string value)
        {
            m_value = value;
        }
        public override object GetAt(int x, int y)
        {
            return m_value;
        }
        public override void SetAt(int x, int y, object obj)
        {
            m_value = (string)obj;
        }
        public override string ToString()
        {
            return m_value.ToString();
        }
    }
    internal class DoubleDataObject : DataObject
    {
        private double m_value;

        public DoubleDataObject(double value)
        {
            m_value = value;
        }
        public override object GetAt(int x, int y)
        {
            // Reads go through Module1's display conversion and writes convert back through
            // Module1, so the value read and the value written need not share a type.
            return Module1.DoubleToDisplayValue(m_value);
        }
        public override void SetAt(int x, int y, object obj)
        {
            m_value = Module1.ObjectToDouble(obj);
        }
        public override string ToString()
        {
            return m_value.ToString();
        }
    }
    internal class IntegerDataObject : DataObject
    {
        private int m_value;

        public IntegerDataObject(int value)
        {
            m_value = value;
        }
        public override object GetAt(int x, int y)
        {
            return m_value;
        }
        public override void SetAt(int x, int y, object obj)
        {
            m_value = Module1.ObjectToInt(obj);
        }
        public override string ToString()
        {
            return m_value.ToString();
        }
    }
    internal class TrendRateDataObject : DataObject
    {
        private TrendRate m_value;

        public TrendRateDataObject(TrendRate value)
        {
            m_value = value;
        }
        public override object GetAt(int x, int y)
        {
            // The trend text is exposed through Module1's yes/no conversion in both directions,
            // while ToString keeps the raw text.
            return Module1.TrendRateToYesNo(m_value);
        }
        public override void SetAt(int x, int y, object obj)
        {
            m_value = Module1.YesNoToTrendRate(obj);
        }
        public override string ToString()
        {
            return m_value.ToString();
        }
    }
    internal class VectorDataObject : DataObject
    {
        private double[] m_value;

        public VectorDataObject(double[] value)
        {
            m_value = value;
        }
        /// <summary>
        /// Rank 1 with the base row count of 1, so the vector reports itself as one row with
        /// m_value.Length columns.
        /// </summary>
        public override int GetRank()
        {
            return 1;
        }
        public override int GetNumCols()
        {
            return m_value.Length;
        }
        /// <summary>
        /// Checks the index that GetAt and SetAt use: y always, and x too when y is 0.
        /// </summary>
        public override int LocationIsValid(int x, int y)
        {
            var ret = y >= 0 && y < m_value.Length && (y != 0 || (x >= 0 && x < m_value.Length));

            return ret ? 1 : 0;
        }
        public override object GetAt(int x, int y)
        {
            return Module1.DoubleToDisplayValue(m_value[y]);
        }
        /// <summary>
        /// y selects the element unless it is 0, in which case x does. For example, SetAt(2, 0, v)
        /// writes m_value[2].
        /// </summary>
        public override void SetAt(int x, int y, object obj)
        {
            if (y == 0)
                m_value[x] = Module1.ObjectToDouble(obj);
            else
                m_value[y] = Module1.ObjectToDouble(obj);
        }
        public override string ToString()
        {
            // For example, {1, 2.5} gives "1,2.5" with the current culture's number format.
            return string.Join(",", m_value.Select(input => input.ToString()));
        }
    }
    internal class MatrixDataObject : DataObject
    {
        /// <summary>
        /// The first index, x, is the row (dimension 0), and the second, y, is the column.
        /// </summary>
        private double[,] m_value;

        public MatrixDataObject(double[,] value)
        {
            m_value = value;
        }
        public override object GetAt(int x, int y)
        {
            return Module1.DoubleToDisplayValue(m_value[x, y]);
        }
        public override int GetRank()
        {
            return 2;
        }
        public override int GetNumRows()
        {
            return m_value.GetLength(0);
        }
        public override int GetNumCols()
        {
            return m_value.GetLength(1);
        }
        public override int LocationIsValid(int x, int y)
        {
            var ret = x >= 0 && x < m_value.GetLength(0) && y >= 0 && y < m_value.GetLength(1);

            return ret ? 1 : 0;
        }
        /// <summary>
        /// Each row's values are joined by commas and the rows by semicolons. For example,
        /// {{1,2},{3,4}} gives "1,2;3,4". slice is reused and cleared after each row.
        /// </summary>
        public override string ToString()
        {
            List<string> temp = new List<string>();
            List<double> slice = new List<double>();

            for (int i = 0; i < m_value.GetLength(0); ++i)
            {
                for (int j = 0; j < m_value.GetLength(1); ++j)
                    slice.Add(m_value[i, j]);

                temp.Add(string.Join(",", slice.Select(input2 => input2.ToString())));
                slice.Clear();
            }

            return string.Join(";", temp.Select(input2 => input2.ToString()));
        }
        public override void SetAt(int x, int y, object obj)
        {
            m_value[x, y] = Module1.ObjectToDouble(obj);
        }
    }

    internal class DoubleToStringConverter
    {
        public string Select(double input)
        {
            return input.ToString();
        }
    }
    internal class StringSelector
    {
        public string Select(string input)
        {
            return input.ToString();
        }
    }
    internal class StringToDoubleConverter
    {
        /// <summary>
        /// The exact, case-sensitive texts "Infinity" and "-Infinity" are matched before parsing.
        /// Anything else goes to double.Parse, which uses the current culture and throws
        /// FormatException on bad text.
        /// </summary>
        public double Select(string str)
        {
            if (str == "Infinity")
                return double.PositiveInfinity;
            if (str == "-Infinity")
                return double.NegativeInfinity;

            return double.Parse(str);
        }
    }
}
