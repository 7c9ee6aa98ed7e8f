/*
 * Translates cell indexes of a reshaped table back to the indexes they came from, returning null
 * for any cell with no source. The exposure row shift is fixed once in the constructor and reused
 * by Triangle and ExposureColumns. The axes are lazy, so each is built the first time a mapping
 * method reads it.
 */
using System;
using System.Linq;

namespace Prirebex.Model.ReservePro
{
    class ShapeChangeIndexMapper
    {
        private readonly Func<int, int> _exposureShift;
        private readonly Lazy<ExposureAxis> _exposureAxis;
        private readonly Lazy<DevelopmentAxis> _developmentAxis;
        private readonly Lazy<AdjustedDevelopmentAxis> _extendedAxis;
        public ShapeChangeIndexMapper(int shift, bool ignoreFirst,
            Lazy<ExposureAxis> exposureAxis, Lazy<DevelopmentAxis> developmentAxis,
            Lazy<AdjustedDevelopmentAxis> extendedAxis)
        {
            // A zero shift skips arithmetic; with ignoreFirst, rows at or below zero keep their
            // index instead of being shifted.
            _exposureShift = shift == 0 ? (Func<int, int>)NoAdjust
                : (ignoreFirst ? (x) => ShiftPrior(x, shift) : (x) => Shift(x, shift));
            _exposureAxis = exposureAxis;
            _developmentAxis = developmentAxis;
            _extendedAxis = extendedAxis;
        }

        public Func<Interface.CellIndexes, Interface.CellIndexes> GetDevelopmentRowsTransform(bool extended)
        {
            return extended ? (Func<Interface.CellIndexes, Interface.CellIndexes>)ExtendedDevelopmentRows : DevelopmentRows;
        }

        private int NoAdjust(int oldExposure)
        {
            return oldExposure;
        }

        private int Shift(int oldExposure, int exposureShift)
        {
            return oldExposure + exposureShift;
        }
        private int ShiftPrior(int oldExposure, int exposureShift)
        {
            if (oldExposure <= 0)
            {
                return oldExposure;
            }
            int r = oldExposure + exposureShift;
            // A shifted row that lands on zero becomes -1 so callers reject it as out of range;
            // e.g. shift -2 turns row 2 into -1 and Triangle returns null, while row 0 itself
            // stays 0.
            return r == 0 ? -1 : r;
        }

        public Interface.CellIndexes Triangle(Interface.CellIndexes idx)
        {
            int oldExposure = _exposureShift(idx.Row);

            var exposureAxis = _exposureAxis.Value;
            if (oldExposure < 0 || oldExposure >= exposureAxis.Count || idx.Col < 0)
            {
                return null;
            }
            var developmentAxis = _developmentAxis.Value;
            // Months this exposure has developed; e.g. TotalMonths 36 with a start offset of 24
            // leaves 12.
            int developmentTime = exposureAxis.TotalMonths - exposureAxis.GetStartOffset(oldExposure);
            // A column starts where the previous one ends, and column 0 starts at month 0; a
            // column starting at or past the developed months lies beyond the diagonal, so a start
            // of 12 against 12 yields null.
            if ((idx.Col < 1 ? 0 : developmentAxis.GetEndMonth(idx.Col - 1)) >= developmentTime)
            {
                return null;
            }
            return new Interface.CellIndexes() { Row = oldExposure, Col = idx.Col };
        }
        public Interface.CellIndexes DevelopmentRows(Interface.CellIndexes idx)
        {
            return idx.Col < _developmentAxis.Value.Count ? idx : null;
        }
        public Interface.CellIndexes ExposureColumns(Interface.CellIndexes idx)
        {
            int oldExposure = _exposureShift(idx.Row);
            if (oldExposure < 0 || oldExposure >= _exposureAxis.Value.Count)
            {
                return null;
            }
            return new Interface.CellIndexes() { Row = oldExposure, Col = idx.Col };
        }
        public Interface.CellIndexes ExtendedDevelopmentRows(Interface.CellIndexes idx)
        {
            return idx.Col < _extendedAxis.Value.Count ? idx : null;

        }
        public Interface.CellIndexes DevelopmentColumns(Interface.CellIndexes idx)
        {
            // Here the row, not the column, is bounded by the development axis count.
            return idx.Row >= _developmentAxis.Value.Count ? null : idx;
        }
        public Interface.CellIndexes Identity(Interface.CellIndexes idx)
        {
            return idx;
        }
    }
}
