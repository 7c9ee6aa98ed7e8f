/*
 * Declares an IDisposable that exposes its Owner, a one-member Stub enum, and a disposable palette
 * source contract.
 */
using System;

namespace Solrotec.LossReserving.UI.Graphs.Classes
{
    public interface IOwnedDisposable : IDisposable
    {
        object Owner { get; }
    }

    public enum Stub
    {
        Default,
    }

    public interface IPaletteSource : IDisposable
    {
        void FillPalleteBySeries();
    }
}
