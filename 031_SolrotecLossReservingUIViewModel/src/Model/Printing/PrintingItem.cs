/*
 * Base of the printing item hierarchy: items accept a visitor through Apply. Serialize(NovusFile)
 * gets a Serializer from the file and passes it, with the file's loading flag, to the virtual
 * overload that subclasses extend. By default an item shows an empty Display and is neither
 * printable nor a directive.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public abstract class PrintingItem : ISpecialSerializer
    {
        public abstract void Apply(IPrintingItemVisitor visitor);

        public virtual string Display => string.Empty;

        public void Serialize(NovusFile file)
        {
            var s = file.GetSerializer(this, null);
            Serialize(s, file.IsLoading);
        }

        public virtual void Serialize(Serializer s, bool isLoading)
        {
        }

        public virtual bool IsPrintable()
        {
            return false;
        }

        public virtual bool IsDirective()
        {
            return false;
        }
    }
}
