using System;

namespace Prirebex.Model
{
    public static class DisposeHelper
    {
        /// <summary>
        /// Disposes the referenced object, if it is disposable, and clears the reference.
        /// </summary>
        public static void DisposeAndClear<T>(ref T item) where T : class
        {
            var disposable = item as IDisposable;
            item = null;
            disposable?.Dispose();
        }
    }
}
