using Solrotec.LossReserving.UI.ViewModel;

namespace Solrotec.LossReserving.UI
{
    /// <summary>
    /// The export ids under which the Shell looks up the collection libraries of a project: the
    /// system library and the user's own (the eDataObjectType values their CompositeVMData carry).
    /// </summary>
    internal static class NovusConstants
    {
        public enum eSystemCompositesID
        {
            SystemCompositesView = (int)eDataObjectType.System_Composite_Views
        }
    }

    internal enum epmExtendedObjectTypes
    {
        UserComposites = (int)eDataObjectType.Composite_Views
    }
}
