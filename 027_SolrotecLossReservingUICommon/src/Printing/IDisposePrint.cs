namespace Solrotec.LossReserving.UI.Common.Printing
{
    /// <summary>
    /// A printable view that releases what it built for printing once the page is done.
    /// </summary>
    public interface IDisposePrint
    {
        void Dispose();
    }
}
