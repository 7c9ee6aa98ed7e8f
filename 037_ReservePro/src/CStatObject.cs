/*
 * Exposes a caller-supplied list of data series as a read-only indexed collection. The list is
 * held by reference, not copied, so later changes to it show through Count, the indexer and
 * enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Solrotec.ReservePro.ObjectModel;

class CStatObject : IIndexedCollection<IDataSeries>
{
    private List<IDataSeries> m_list;

    public IEnumerator<IDataSeries> GetEnumerator()
    {
        return m_list.GetEnumerator();
    }

    public Int32 Count
    {
        get { return m_list.Count; }
    }

    public IDataSeries this[Int32 index]
    {
        get { return m_list[index]; }
        // Writes are rejected, so elements can only be read.
        set { throw new NotSupportedException(); }
    }

    internal CStatObject(List<IDataSeries> list)
    {
        m_list = list;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return m_list.GetEnumerator();
    }
}
