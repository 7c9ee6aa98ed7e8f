namespace Solrotec.LossReserving.UI.Common.Printing
{
    /// <summary>
    /// A printable graph that shows one of its heteroscedasticity series ("Before" or "After"
    /// the adjustment); the print job picks it before rendering.
    /// </summary>
    public interface ISetHetero
    {
        void SetHetero(string series);
    }
}
