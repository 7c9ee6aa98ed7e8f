namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// One entry of the recently opened projects list: the folder and the file name.
    /// </summary>
    public class RecentProjectVM
    {
        public string ProjectPath { get; set; }

        public string ProjectName { get; set; }
    }
}
