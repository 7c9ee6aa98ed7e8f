namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// One entry of the recently used folders list: the folder and its display name.
    /// </summary>
    public class RecentFolderVM
    {
        public string FolderPath { get; set; }

        public string FolderName { get; set; }
    }
}
