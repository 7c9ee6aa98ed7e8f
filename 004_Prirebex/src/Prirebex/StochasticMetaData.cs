using System.Data;

namespace Prirebex
{
    /// <summary>
    /// One row of the stochastic meta table: where a model's table part is kept in the project
    /// XML (its "type | name" system name) and how its text is read (shape and element type).
    /// </summary>
    internal class StochasticMetaData
    {
        private string m_systemName;
        private string m_shapeName;
        private string m_elementType;

        public StochasticMetaData(string systemName, string shapeName, string elementType)
        {
            m_systemName = systemName;
            m_shapeName = shapeName;
            m_elementType = elementType;
        }

        public string GetSystemName()
        {
            return m_systemName;
        }
        public string GetShapeName()
        {
            return m_shapeName;
        }
        public string GetElementType()
        {
            return m_elementType;
        }
    }

    internal class MetaDataRowMapper
    {
        public StochasticMetaData Select(DataRow row)
        {
            return new StochasticMetaData((string)row["SystemName"], (string)row["ShapeName"], (string)row["ElementType"]);
        }
    }

    /// <summary>
    /// Matches rows whose text in the column equals the value exactly.
    /// </summary>
    internal class FilterByNameInDataColumn
    {
        private string m_column;
        private string m_value;

        public FilterByNameInDataColumn(string column, string value)
        {
            m_column = column;
            m_value = value;
        }

        public bool Predicate(DataRow row)
        {
            return row[m_column] as string == m_value;
        }
    }
}
