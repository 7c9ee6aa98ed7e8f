/*
 * Contract shared by dialog view models: each supplies a caption string.
 */
namespace Solrotec.LossReserving
{
    public interface IDialogVM
    {
        string Caption { get; }
    }
}
