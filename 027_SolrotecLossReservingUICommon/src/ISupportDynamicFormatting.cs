namespace Solrotec.LossReserving.UI.Common
{
    using Prirebex.Model.Views;
    using Solrotec.LossReserving.UI.ViewModel.Navigation;
    using MappedGridDataSource = Solrotec.LossReserving.UI.ViewModel.MappedGridDataSource;

    public interface ISupportDynamicFormatting
    {
        /// <summary>
        /// Applies formatting to the given table.
        /// </summary>
        void FormatData(MappedGridDataSource dataTable);

    }
}
