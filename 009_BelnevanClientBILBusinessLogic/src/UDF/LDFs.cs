/*
 * Holds selected development factors in both incremental and cumulative form, with the tail factor
 * (1.0 when TF is null) appended last. currentIncrForm says which form SF is in. The constructor
 * stores SF plus the tail as that form and derives the other, so both have SF.Length + 1 entries.
 * Each Vector property matches its Test array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Math;

namespace Belnevan.Client.BIL.BusinessLogic.UDF
{
    public class LDFs
    {
        public Vector<double> CumSelLdfs { get; private set; }
        public double[] CumSelLdfsTest { get; private set; }
        public Vector<double> IncrSelLdfs { get; private set; }
        public double[] IncrSelLdfsTest { get; private set; }

        public LDFs(double[] SF, bool currentIncrForm, double? TF = null)
        {
            // series runs from the tail back to the first factor, so both loops below walk from
            // ultimate toward the first age.
            var series = new List<double> { (TF == null) ? 1.0 : TF.Value }; // Tail factor (TF) is optional. 
            series.AddRange(SF.Reverse()); 
            int maxAge = series.Count; 
            var ssSeries = series.AsEnumerable().Reverse();

            if (currentIncrForm)
            {
                IncrSelLdfsTest = ssSeries.ToArray();
                IncrSelLdfs = VectorModule.ofArray(IncrSelLdfsTest);
                
                CumSelLdfsTest = new double[maxAge];
                var fctr = 1.0;
                var mutator1 = 0;
                var mutator2 = maxAge - 1;
                // Cumulative factors are running products from the tail, written from the end; for
                // example SF 1.5, 1.2 with TF 1.05 give 1.89, 1.26, 1.05.
                while (mutator1 < maxAge)
                {
                    CumSelLdfsTest[mutator2] = series[mutator1]*fctr;
                    fctr = CumSelLdfsTest[mutator2];
                    mutator1++;
                    mutator2--;
                }
                CumSelLdfs = VectorModule.ofArray(CumSelLdfsTest);
                return;
            }
            
            CumSelLdfsTest = ssSeries.ToArray();
            CumSelLdfs = VectorModule.ofArray(CumSelLdfsTest);
            IncrSelLdfsTest = new double[maxAge];
            var fctr1 = 1.0;
            var mutator3 = 0;
            var mutator4 = maxAge - 1;
            // Each incremental factor is a cumulative factor divided by the next one; for example
            // 1.89, 1.26 with TF 1.05 give 1.5, 1.2, 1.05.
            while (mutator3 < maxAge)
            {
                IncrSelLdfsTest[mutator4] = series[mutator3] / fctr1;
                fctr1 = series[mutator3];
                mutator3++;
                mutator4--;
            }
            IncrSelLdfs = VectorModule.ofArray(IncrSelLdfsTest);
        }
    }
}
