/*
 * Describes a reserving segment that can be serialized through ISpecialSerializer and disposed. It
 * exposes the segment's identity, its link to external data, and its input tables by integer id,
 * along with per-table lock and measure settings.
 */
using System;
using Prirebex.Model.Interface;
using Solrotec.Data.Interfaces;
using Solrotec.LossReserving.UI.ViewModel;

namespace Belnevan.Client.Common.Interfaces
{
    public interface ISegment : ISpecialSerializer, IDisposable
    {
        IInputModel GetInputModel(int id);
        StringRecordSet IncludedDataTypes { get; set; }
        bool IsLoadedFromServer { get; }
        ExternalDataReference DataLink { get; }
        string Name { get; set; }
        string Description { get; set; }
        string UID { get; set; }
        int NumberOfPeriodsForPaymentPatternExtrapolation { get; set; }
        IInputModel GetInputOrUltimate(int id);
        VMBase FindObjectFromExportID(eDataObjectType type);
        /// <summary>
        /// LockTable and UnlockTable take the same integer table id that GetInputModel uses.
        /// </summary>
        void LockTable(int id);
        void UnlockTable(int id);
        bool IsTableCalculated(Prirebex.Model.CatalogItemReference itemRef);
        void SetTodMeasureForTable(int id, string measureName);
        string GetTodMeasureForTable(int id);
    }
}
