/*
 * Supplies navigation trees as read-only element lists per object type name, rebuilds them from a
 * navigation source, and signals TreeChanged.
 */
using System;
using System.Collections.Generic;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.ReservePro.Service
{
    public interface INavigationService
    {
        IReadOnlyList<INavigationElement> GetNavigationTree(string navObjectType);
        event EventHandler TreeChanged;
        void RefreshNavigationTree(INavigationSource obj);
    }
}
