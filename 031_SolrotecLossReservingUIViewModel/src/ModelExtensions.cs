namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// Constants shared by the model tables.
    /// </summary>
    public static class ModelExtensions
    {
        /// <summary>
        /// The segment index that means "no segment": the Matlab key names get no segment prefix.
        /// </summary>
        public const int NoneIndex = -1;
    }
}
