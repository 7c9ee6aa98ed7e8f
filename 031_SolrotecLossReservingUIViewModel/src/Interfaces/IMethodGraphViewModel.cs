/*
 * Gives a method graph its display settings and the method triangle it plots.
 */
using Prirebex.Model.Interface;
using Prirebex.ViewModel;

namespace Solrotec.LossReserving.UI.ViewModel.Interfaces
{
    public interface IMethodGraphViewModel
    {
        IDisplaySettingsProvider DisplaySettings { get; set; }
        IMethodModel PrimaryTriangle { get; set; }
    }
}
