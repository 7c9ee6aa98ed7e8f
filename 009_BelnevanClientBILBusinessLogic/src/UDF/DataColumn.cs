/*
 * Wraps a sequence of doubles as both an F# vector and a plain array; the sequence is enumerated
 * once for each form.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Math;

namespace Belnevan.Client.BIL.BusinessLogic.UDF
{
    public class DataColumn
    {
        public Vector<double> col { get; private set; }
        public double[] dcol { get; private set; }

        public DataColumn(IEnumerable<double> colData)
        {
            col = VectorModule.ofSeq(colData);
            dcol = colData.ToArray();
        }
    }
}
