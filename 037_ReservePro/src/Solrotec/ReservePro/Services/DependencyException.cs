/*
 * An exception that carries, besides its message, a dictionary from integer keys to lists of
 * projects and a uniform-segments flag. Both are stored as given and exposed read-only through
 * Details and UniformSegments.
 */
using System; 
using System.Collections.Generic;
using Solrotec.ReservePro.ObjectModel;

namespace Solrotec.ReservePro.Services
{
    public class DependencyException : Exception
    {
        private IDictionary<int, IList<Project>> details;
        private Boolean uniformSegments;

        public DependencyException(String message, IDictionary<int, IList<Project>> details, Boolean uniform)
            : base(message)
        {
            // The dictionary is kept by reference, not copied.
            this.details = details;
            this.uniformSegments = uniform;
        }

        public IDictionary<int, IList<Project>> Details
        {
            get { return details; }
        }

        public Boolean UniformSegments
        {
            get { return uniformSegments; }
        }
    }
}
