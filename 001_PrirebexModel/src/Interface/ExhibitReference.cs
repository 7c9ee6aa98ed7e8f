/*
 * Identifies an exhibit by block and index, with an auto-refresh flag and an optional backup
 * reference. It gives the reference value equality, so two separately built references to the same
 * target compare and hash alike. Properties are set only in the constructor, so an instance's
 * equality and hash stay fixed after construction.
 */
namespace Prirebex.Model.Interface {
    public class ExhibitReference {
        public ExhibitBlockType Block { get; private set; }
        public int Index { get; private set; }
        public bool AutoRefresh { get; private set; }
        public ExhibitReference Backup { get; private set; }

        public ExhibitReference(ExhibitBlockType block, int index, bool autoRefresh = true, ExhibitReference backup = null) {
            this.Block = block;
            this.Index = index;
            this.AutoRefresh = autoRefresh;
            this.Backup = backup;
        }

        protected bool Equals(ExhibitReference other) {
            // Static object.Equals handles a null Backup on either side and otherwise calls the
            // override, so whole Backup chains are compared link by link.
            return this.Block == other.Block && this.Index == other.Index && this.AutoRefresh == other.AutoRefresh && Equals(this.Backup, other.Backup);
        }

        public override bool Equals(object obj) {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return this.Equals((ExhibitReference) obj);
        }

        public override int GetHashCode() {
            unchecked {
                // Example: a Block with integer value 2 and Index 5 gives 2*397=794, then
                // 794^5=799, before the flag and Backup hash are mixed in.
                var hashCode = (int) this.Block;
                hashCode = (hashCode*397) ^ this.Index;
                hashCode = hashCode ^ ((this.AutoRefresh) ? 433494437 : 0);
                hashCode = hashCode ^ (this.Backup != null ? this.Backup.GetHashCode() : 0);
                return hashCode;
            }
        }

        public override string ToString() {
            return
                $"ExhibitReference({this.Block},{this.Index},{this.AutoRefresh},{this.Backup})";
        }
    }
}    
