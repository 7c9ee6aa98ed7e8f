/*
 * Read-only series view: count, title, read-only flag, initial values and format strings.
 */
using System.Collections.Generic;

namespace Prirebex.Model.Interface
{
    public interface ISeriesBase : IFormatStringProvider
    {
        int GetCount();
        bool IsReadOnly { get; }
        string Title { get; }

        IEnumerable<double> InitialValues { get; }
    }
}
