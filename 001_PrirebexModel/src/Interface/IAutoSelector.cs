using System;
using System.Collections.Generic;
using Prirebex.Model.ReservePro; 

namespace Prirebex.Model.Interface
{
    /// <summary>
    /// Represents o a statistic method calculation result options and sets of averaging category used to calculate these options.
    /// This model is shared between statics methodologies in the product.
    /// </summary> 
    public interface IAutoSelector : ICellNoteContainer, ILockable,  IProjectShapeObserver
    {
        /// <summary>
        /// Series chosen by the statistics selection.
        /// </summary>
        ISeriesModel AutoSelected { get; }

        /// <summary>
        /// Manual overrides on top of the automatic selection.
        /// </summary>
        ISeriesModel Override { get; }
           
        /// <summary>
        /// Series the result is written to.
        /// </summary>
        ISeriesModel Target { get; }
         
        IInputModel Floor { get; }

        bool UseFloor { get; } 

        /// <summary>
        /// Floor and its use flag are set together.
        /// </summary>
        void SetFloor(IInputModel floor, bool useFloor);

        CatalogItemReference TargetCatalogRef { get; }

        ISeriesModel GetSelectedSource(int index);

        /// <summary>
        /// Index overload assigns one slot; the other overload takes the model alone.
        /// </summary>
        void SetSelectedSource(int index, ISeriesModel model);

        void SetSelectedSource(ISeriesModel model);
         
        IEnumerable<int> GetSelectedIndexes();

        IObservable<TableUpdate> Updated { get; }

        IMethodModel Report { get; }

        void ResetDefaults();

        /// <summary>
        /// clearManual also drops manual overrides.
        /// </summary>
        void Reset(bool clearManual);

        void LoadLegacyCellNotes();

        SourceSegmentReference SourceSegment { get; set; }

        /// <summary>
        /// Emits a message when the source segment is changed.
        /// </summary>
        IObservable<string> SegmentFormulaChanged { get; }

        /// <summary>
        /// Releases the selector and its subscriptions.
        /// </summary>
        void Dispose();

        void ClearManualOverrideColumn();

        /// <summary>
        /// Turns reaction to source table updates on or off.
        /// </summary>
        void AcceptSourcesUpdates(bool enable);
    }
}
