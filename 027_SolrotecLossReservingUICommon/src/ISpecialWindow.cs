/*
 * Read-only flags telling whether a window should close or minimize.
 */
namespace Solrotec.LossReserving.UI.Common
{
    public interface ISpecialWindow
    {
        bool ShouldClose { get; }

        bool ShouldMinimize { get; }
    }
}
