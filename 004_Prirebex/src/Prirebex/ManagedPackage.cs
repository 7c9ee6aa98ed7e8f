using System;
using System.IO.Packaging;

namespace Prirebex
{
    /// <summary>
    /// Holds an open project package; disposing it closes the package.
    /// </summary>
    internal class ManagedPackage : IDisposable
    {
        public ManagedPackage(Package package)
        {
            Package = package;
        }

        public Package Package { get; private set; }

        public void Dispose()
        {
            Package.Close();
        }
    }
}
