using Prirebex.Model;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.Utility;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// Catalogue object types of tree nodes that are not offered as table inputs.
    /// </summary>
    public static class TreeNodeObjectType
    {
        /// <summary>
        /// The selected development factor vectors, which the stochastic table mapper leaves out of
        /// its inputs by the same rule.
        /// </summary>
        public static DataObjectType Ranked => DataObjects.Selected_LDF_Vector;
    }
}
