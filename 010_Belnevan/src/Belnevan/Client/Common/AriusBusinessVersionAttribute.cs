/*
 * Declares an assembly-level attribute holding a version string; the parameterless constructor
 * stores an empty string, and the value is fixed once constructed.
 */
using System;

namespace Belnevan.Client.Common
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class AriusBusinessVersionAttribute : Attribute
    {
        public AriusBusinessVersionAttribute() : this(string.Empty)
        {
        }

        public AriusBusinessVersionAttribute(string version)
        {
            this.Version = version;
        }

        public string Version { get; private set; }
    }
}
