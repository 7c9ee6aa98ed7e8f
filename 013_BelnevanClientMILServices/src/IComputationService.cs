namespace Belnevan.Client.MIL.Services
{
    /// <summary>
    /// Marks a class that runs the reserving models' computations (Services); nothing calls through
    /// it, so it declares no members.
    /// </summary>
    public interface IComputationService
    {
    }
}
