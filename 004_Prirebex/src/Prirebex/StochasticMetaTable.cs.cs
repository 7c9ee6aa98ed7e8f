using System.Collections.Generic;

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
        IEnumerable<System.Data.DataRow> m_data;
    }
}
