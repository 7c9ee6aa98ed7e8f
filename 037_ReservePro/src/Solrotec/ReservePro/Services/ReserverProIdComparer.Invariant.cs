using Solrotec.ReservePro.ObjectModel;

namespace Solrotec.ReservePro.Services
{
    public partial class ReserverProIdComparer
    {
        /// <summary>
        /// The table id of a graph id: the graph part (1000000000) is removed.
        /// </summary>
        protected virtual int ReduceToBase(int id)
        {
            return id % 1000000000;
        }

        /// <summary>
        /// The id without its layer digit (the ten-thousands), so one table's ids in the various
        /// layers are the same.
        /// </summary>
        protected virtual int GetInvariantId(int id)
        {
            return ReserveproHelper.GetLayerNeutralId(id);
        }
    }
}
