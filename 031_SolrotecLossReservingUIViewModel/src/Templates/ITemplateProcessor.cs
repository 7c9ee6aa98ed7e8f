namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    /// <summary>
    /// Marks the table-library template processor.
    /// </summary>
    public interface ITemplateProcessor
    {
    }
}
