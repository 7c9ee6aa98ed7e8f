/*
 * Declares the contract a project view model offers for creating, adding and looking up segments
 * by identifier, and for reaching its object definition manager.
 */
using System;
using System.Collections.Generic;
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel.Interfaces
{
    public interface IProjectViewModel
    {
        /// <summary>
        /// Resize defaults to true when the caller omits it.
        /// </summary>
        Segment AddSegment(string name, string description, Guid guid, bool Resize = true);

        Segment AddSegment(string name, string description, string uid, string layer);

        Segment ResolveSegmentById(string UID);
        Segment CreateSegmentForLoad(string name, string description, string uid, string layer);
        void AddSegments(IEnumerable<Segment> segments);

        IObjectDefinitionManager ObjectDefinitionManager { get; }
    }
}
