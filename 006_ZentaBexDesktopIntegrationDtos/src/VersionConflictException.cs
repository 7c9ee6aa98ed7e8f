/*
 * Exception whose fixed message says the local version of the table library is not current.
 */
using System;

namespace ZentaBex.DesktopIntegration.Dtos
{
    public class VersionConflictException : Exception
    {
        public VersionConflictException()
            : base("Local version of the table library is not current")
        {
        }
    }
}
