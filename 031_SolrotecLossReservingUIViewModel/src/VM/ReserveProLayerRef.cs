namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// What the import-ReservePro dialog hands back: the ReservePro file and the layer to read.
    /// </summary>
    public class ReserveProLayerRef
    {
        public string FileName { get; set; }

        public string Layer { get; set; }
    }
}
