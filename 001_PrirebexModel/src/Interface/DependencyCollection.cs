using System.Collections.Generic;

namespace Prirebex.Model.Interface
{
    /// <summary>
    /// The tables that depend on one table, each with the names of the segments the dependency
    /// holds in.
    /// </summary>
    public class DependencyCollection
    {
        public DependencyCollection(IDictionary<int, IList<string>> dependencies, bool uniformSegments)
        {
            Dependencies = dependencies;
            UniformSegments = uniformSegments;
        }

        public IDictionary<int, IList<string>> Dependencies { get; }

        public bool UniformSegments { get; }

        public bool HasDependencies => Dependencies.Count > 0;
    }
}
