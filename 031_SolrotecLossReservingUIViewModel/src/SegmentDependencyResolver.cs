/*
 * Recalculates a segment, or runs an action on it, after every segment it takes sources from,
 * dependencies first. GetOrderedDependencies builds a depth-first post-order list, and Calculate
 * and Execute handle each entry once. The processed set lasts as long as the resolver and both
 * methods share it, so a segment handled by an earlier call on this instance is skipped later.
 */
using Solrotec.LossReserving.UI.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel
{
    internal class SegmentDependencyResolver
    {
        private HashSet<string> processed;
        private readonly ProjectViewModel _pvm;

        public SegmentDependencyResolver(ProjectViewModel pvm)
        {
            _pvm = pvm;
            processed = new HashSet<string>();
        }

        private IEnumerable<Segment> GetDependencies(Segment seg)
        {
            // Source references that resolve to no segment are dropped, and a segment without a
            // calculated definition has no dependencies.
            return ((seg.CalculatedSegmentDefinition != null) ?
                seg.CalculatedSegmentDefinition.Sources
                    .Select(r => _pvm.ResolveSegmentById(r.SegmentGuid.ToString()))
                    .Where(s => s != null) 
                : Enumerable.Empty<Segment>());
        }

        public void Calculate(Segment seg, IProgress<string> progress)
        {
            foreach (var dep in GetOrderedDependencies(seg, new HashSet<string>(), new List<Segment>()))
            {
                // Removes repeats, since the ordered list can hold a segment more than once when
                // two sources share a dependency.
                if (processed.Add(dep.UID))
                {
                    try
                    {
                        if (dep.Calculate() && (progress != null))
                        {
                            progress.Report($"Segment {dep.Name} was recalculated");
                        }
                    }
                    catch (Exception ex)
                    {
                        if (progress != null)
                        {
                            progress.Report($"Error recalculating segment {dep.Name}: {ex.Message}");
                        }
                    }
                }
            }
        }

        public void Execute(Segment seg, Action<Segment> action)
        {
            foreach (var dep in GetOrderedDependencies(seg, new HashSet<string>(), new List<Segment>()))
            {
                if (processed.Add(dep.UID))
                {
                    action(dep);
                }
            }
        }

        private List<Segment> GetOrderedDependencies(Segment seg, HashSet<string> stack, 
            List<Segment> ordered)
        {
            // stack holds only the UIDs on the current path, so a segment met again on its own
            // path is skipped and a cycle ends there. UIDs leave the stack on return, so for A
            // with sources B and C that both use D the list is D, B, D, C, A.
            if (stack.Add(seg.UID))
            {
                foreach (var dep in GetDependencies(seg))
                    GetOrderedDependencies(dep, stack, ordered);

                ordered.Add(seg);
                stack.Remove(seg.UID);
            }
            return ordered;
        }
    }
}
