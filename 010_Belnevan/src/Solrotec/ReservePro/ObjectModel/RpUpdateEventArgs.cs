/*
 * Carries one update notification: an RpUpdateType cast from wParam, and a row and column packed
 * into lParam as row * 10000 + column.
 */
using System;
using Prirebex.Model.ReservePro;

namespace Solrotec.ReservePro.ObjectModel
{
    public class RpUpdateEventArgs : EventArgs
    {
        private readonly RpUpdateType updateType;
        private readonly int row;
        private readonly int column;

        public RpUpdateType UpdateType
        {
            get { return updateType; }
        }

        public int Row
        {
            get { return row; }
        }

        public int Column
        {
            get { return column; }
        }

        public RpUpdateEventArgs(int wParam, int lParam)
        {
            updateType = (RpUpdateType)wParam;

            int x;
            // DivRem splits the packed value, so lParam 120034 gives row 12 and column 34.
            row = Math.DivRem(lParam, 10000, out x);
            column = x;
        }

        /// <summary>
        /// Shared instance built from zeros: update type value 0, row 0, column 0.
        /// </summary>
        public static readonly RpUpdateEventArgs All = new RpUpdateEventArgs(0, 0);
    }
}
