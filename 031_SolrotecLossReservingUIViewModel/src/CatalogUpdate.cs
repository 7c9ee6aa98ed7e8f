/*
 * Immutable record pairing a catalog item reference with the kind of update applied to it and an
 * exhibit type, which is Undefined when the caller omits it.
 */
using Prirebex.Model.Interface;
using Prirebex.Model;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class CatalogUpdate
    {
        public CatalogItemReference Reference { get; }
        public CatalogUpdateType UpdateType { get; }
        public ExhibitType ExhibitType { get; }

        public CatalogUpdate(CatalogItemReference reference, CatalogUpdateType updateType, ExhibitType exhibitType = ExhibitType.Undefined)
        {
            Reference = reference;
            UpdateType = updateType;
            ExhibitType = exhibitType;
        }
    }
}
