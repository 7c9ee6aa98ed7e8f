using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Prirebex
{
    /// <summary>
    /// The tables of one stochastic model in a segment, each part addressed by table and part name
    /// (BSTRs from the native caller). The base class is the Null collection: it holds no table,
    /// reads DataObject.Null and ignores writes.
    /// </summary>
    internal class TableCollection
    {
        public static readonly TableCollection Null = new TableCollection();

        public virtual unsafe DataObject GetObject(char* tablename, char* partname)
        {
            return DataObject.Null;
        }
        public virtual unsafe void SetObject(char* tablename, char* partname, DataObject dobj)
        {
        }
    }

    internal class StochasticTables : TableCollection
    {
        private string m_modelName;
        private RuntimeDataDictionary m_hDataDict;
        private StochasticMetaTable m_hMetaTable;

        public StochasticTables(string modelname, RuntimeDataDictionary hDict, StochasticMetaTable hMetaTable)
        {
            m_modelName = modelname;
            m_hDataDict = hDict;
            m_hMetaTable = hMetaTable;
        }

        /// <summary>
        /// A table part missing from the meta table reads as DataObject.Null.
        /// </summary>
        public override unsafe DataObject GetObject(char* tablename, char* partname)
        {
            var metadata = FindMetaData(tablename, partname);
            return metadata == null ? DataObject.Null : m_hDataDict.GetObject(metadata);
        }
        /// <summary>
        /// Writes the object's text back into the project XML; a table part missing from the meta
        /// table is ignored, like an unknown system name in RuntimeDataDictionary.SetObject.
        /// </summary>
        public override unsafe void SetObject(char* tablename, char* partname, DataObject dobj)
        {
            var metadata = FindMetaData(tablename, partname);
            if (metadata != null)
                m_hDataDict.SetObject(metadata, dobj);
        }

        private unsafe StochasticMetaData FindMetaData(char* tablename, char* partname)
        {
            return m_hMetaTable
                .FilterRowsByTableName(Marshal.PtrToStringBSTR((IntPtr)tablename))
                .FilterRowsByPartName(Marshal.PtrToStringBSTR((IntPtr)partname))
                .GetMetaData()
                .FirstOrDefault();
        }
    }
}
