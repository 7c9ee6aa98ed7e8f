/*
 * Base for printable page items. It keeps a title that doubles as Display and is the only value it
 * persists, and it reports itself as printable. The icon paths and data-type descriptors are left
 * to subclasses.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public abstract class PrintingPageItem : PrintingItem
    {
        private string _title;

        protected PrintingPageItem(string title)
        {
            _title = title;
        }
        
        public abstract string ItemDataType1 { get; }
        public abstract string ItemDataType2 { get; }
        
        public abstract string IconPath { get; }
        public abstract string StatusIconPath { get; }

        public virtual string Title
        {
            get
            {
                return _title;
            }

            set
            {
                _title = value;
            }
        }

        public override string Display => Title;

        public virtual int ShortId => int.MinValue;

        /// <summary>
        /// An override that does not call this base leaves the title unpersisted under the
        /// PrintingPageItem_Title key.
        /// </summary>
        public override void Serialize(Serializer s, bool isLoading)
        {
            s.Serialize(() => Title, "PrintingPageItem_Title");
        }

        public override bool IsPrintable()
        {
            return true;
        }

        /// <summary>
        /// All four kind queries answer false here; a subclass overrides the ones that apply to it.
        /// </summary>
        public virtual bool IsDeterministic()
        {
            return false;
        }

        public virtual bool IsStochastic()
        {
            return false;
        }

        public virtual bool IsTable()
        {
            return false;
        }

        public virtual bool IsGraph()
        {
            return false;
        }        
    }
}
