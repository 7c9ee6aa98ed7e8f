/*
 * Gives a triangle graph its display settings and the input triangle it plots.
 */
using Prirebex.Model.Interface;
using Prirebex.ViewModel;

namespace Solrotec.LossReserving.UI.ViewModel.Interfaces
{
    public interface ITriangleGraphViewModel
    {
        IDisplaySettingsProvider DisplaySettings { get; set; }
        IInputModel PrimaryTriangle { get; set; }
    }
}
