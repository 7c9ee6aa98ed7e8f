using System;

namespace Solrotec.LossReserving.UI.Dialogs
{
    /// <summary>
    /// Exporting user controls with metadata to PrismManager.
    /// By using this interface as export interface of the ControlFactory(int_part_) 
    /// ,the ControlFactory(part) can be decorated by the meta data in the IControlFactory,along with the ControlFactory(part).
    /// The purpose of the metadata is provide the possibility for UIFramework to identify ControlFactory(part) 
    /// by ViewModel Interface instead of User Control Name.
    /// </summary>
    public interface IControlMetaData
    {
        /// <summary>
        /// MEF fills this from the export's "VMInterfaceType" metadata key; exports without that
        /// key are not matched by imports using this metadata view.
        /// </summary>
        Type VMInterfaceType { get; }

    }
}
