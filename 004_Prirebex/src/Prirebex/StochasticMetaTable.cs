using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace Prirebex
{
    partial class StochasticMetaTable
    {
        /// <summary>
        /// Keeps the sequence as given; it is not copied or enumerated here.
        /// </summary>
        StochasticMetaTable(IEnumerable<System.Data.DataRow>  data)
        {
            m_data = data;
        }

        /// <summary>
        /// Builds the first table from the metadata file: a header line, then one tab-separated
        /// line per table part with SystemName, ModelName, TableName, PartName, ShapeName and
        /// ElementType. A line missing any field is skipped.
        /// </summary>
        public static StochasticMetaTable Load(string path)
        {
            var table = new DataTable("StochasticMetaData");
            foreach (var colname in new[] { "SystemName", "ModelName", "TableName", "PartName", "ShapeName", "ElementType" })
                AddNameColumn(table, colname);

            foreach (var line in File.ReadLines(path).Skip(1))
            {
                var f = line.Split('\t');
                if (f.Length == 6 && Module1.AllFieldsPresent(f[0], f[1], f[2], f[3], f[4], f[5]))
                    table.Rows.Add(f);
            }
            return new StochasticMetaTable(table.Rows.Cast<DataRow>());
        }
    }
}
