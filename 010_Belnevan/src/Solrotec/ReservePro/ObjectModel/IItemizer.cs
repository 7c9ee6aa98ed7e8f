/*
 * Receives one named entry with a category and an integer index per call.
 */
using System;

namespace Solrotec.ReservePro.ObjectModel
{
    public interface IItemizer
    {
        void Itemize(string name, String category, Int32 index);
    }
}
