/*
 * Walks a data series by index, reading Count and GetValue on every step, so it always reflects
 * the series' current size. The position starts at -1, before the first element, and Reset returns
 * it there.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;

using Prirebex.Model.ReservePro;

namespace Solrotec.ReservePro.ObjectModel
{
    internal class SeriesEnumerator : IEnumerator<double>
    {
        private IDataSeriesAdapter series;
        private int current;

        public SeriesEnumerator(IDataSeriesAdapter c)
        {
            series = c;
            current = -1;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool MoveNext()
        {
            var count = series.Count;
            var position = current;
            // Once the position is past Count, the enumerator stops advancing. With Count 2 the
            // positions go -1→0 (true), 0→1 (true), 1→2 (false), 2→3 (false), and after that it
            // stays false.
            if (position > count)
            {
                return false;
            }
            else
            {
                current = position + 1;
                return current < series.Count;
            }
        }

        public virtual void Reset()
        {
            current = -1;
        }

        public virtual double Current
        {
            get
            {
                if (current >= 0 && current < series.Count)
                {
                    return series.GetValue(current);
                }
                // Outside the valid range the typed Current returns NaN, while the object form
                // returns null.
                return double.NaN;
            }
        }

        object IEnumerator.Current
        {
            get
            {
                if (current >= 0 && current < series.Count)
                {
                    return series.GetValue(current);
                }
                return null;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            // dispose fully if .Close() or .Dispose() are called
            Dispose(true);

            // and supress finalization for this object instance
            GC.SuppressFinalize(this);
        }
    }
}
