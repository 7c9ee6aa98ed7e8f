/*
 * Contract for applying formatting to a MappedGridDataSource table.
 */
namespace Solrotec.LossReserving.UI.Common
{
    using Solrotec.LossReserving.UI.ViewModel.Navigation;

    public interface ISupportDynamicFormatting
    {
        void FormatData(MappedGridDataSource dataTable);

    }
}
