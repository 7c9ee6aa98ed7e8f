namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
    public enum ExhibitGraphMode
    {
        /// <summary>
        /// The mode picks how exhibit data is drawn.
        /// </summary>
        InverseCumulative,
        Rows,
        BoxWhiskers,
        Columns
    }
}
