/*
 * Carries one table change notice: an update kind plus a row and column, either decoded from two
 * raw integer message parameters or given directly, with value equality and hashing over all three
 * fields.
 */
using System;

namespace Prirebex.Model.ReservePro
{
    public class TableUpdate
    {
        private readonly RpUpdateType updateType;
        private readonly int row;
        private readonly int column;

        public RpUpdateType UpdateType => updateType;

        public int Row => row;

        public int Column => column;

        public TableUpdate(int wParam, int lParam)
        {
            updateType = (RpUpdateType)wParam;
            // lParam packs row * 10000 + column, so 120034 decodes to row 12, column 34; a column
            // of 10000 or more would spill into the row.
            row = Math.DivRem(lParam, 10000, out column);
        }

        public TableUpdate(RpUpdateType updateType, int row, int col)
        {
            this.updateType = updateType;
            this.row = row;
            column = col;
        }

        /// <summary>
        /// Row defaults to 0, and the column is always 0.
        /// </summary>
        public TableUpdate(RpUpdateType updateType, int row = 0) : this(updateType, row, 0)
        {
        }

        /// <summary>
        /// The update kinds the engine sends around a refresh of a table.
        /// </summary>
        public static class UpdateBinaryReason
        {
            public const RpUpdateType RefreshStarted = (RpUpdateType)0x3001;
            public const RpUpdateType RefreshFinished = (RpUpdateType)0x3002;
        }

        public override string ToString()
        {
            return $"TableUpdate({updateType},{row},{column})";
        }
        protected bool Equals(TableUpdate other)
        {
            return updateType == other.updateType && row == other.row && column == other.column;
        }
        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Requires the exact same runtime type, so a subclass instance never equals a base
            // instance.
            if (obj.GetType() != GetType())
                return false;
            return Equals((TableUpdate)obj);
        }

        public override int GetHashCode()
        {
            const int multiplier = 397;
            int hashCode = (int)updateType;
            // Multiply-and-XOR mixing; overflow wraps in the default unchecked context.
            hashCode = (hashCode * multiplier) ^ row;
            hashCode = (hashCode * multiplier) ^ column;
            return hashCode;
        }

        public static bool operator ==(TableUpdate left, TableUpdate right)
        {
            // Resolves to the static object.Equals, which handles nulls before calling the
            // override.
            return Equals(left, right);
        }

        public static bool operator !=(TableUpdate left, TableUpdate right)
        {
            return !Equals(left, right);
        }
    }
}
