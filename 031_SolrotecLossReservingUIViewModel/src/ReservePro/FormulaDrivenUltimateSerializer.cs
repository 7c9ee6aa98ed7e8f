using System.Collections.Generic;
using System;
using System.Linq;
using Prirebex.Model.Interface;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Prirebex.Model;

namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
    /// <summary>
    /// FormulaDrivenUltimateSerializer
    /// </summary>
    public class FormulaDrivenUltimateSerializer : IDataObjectSerializer, ISpecialSerializer, IDelayedSerializer
    {
        private IMethodModel _method;
        private readonly eDataObjectType _dataObjectType;
        private readonly ISegment _segment;

        private double[] _manual;
        private int[] _refs;
        private int _floorTableId;
        private bool _useFloor;

        /// <summary>
        /// FormulaDrivenUltimateSerializer
        /// </summary>
        public FormulaDrivenUltimateSerializer(IMethodModel method, eDataObjectType dataObjectType, ISegment segment)
        {
           _method = method;
           _dataObjectType = dataObjectType;
           _segment = segment;
        }

        /// <summary>
        /// The linked method object
        /// </summary>
        protected IMethodModel Method => _method ?? (_method = LookupMethod());

        /// <summary>
        /// Looks for a method object for the associated dataObjectType
        /// </summary>
        /// <returns></returns>
        protected virtual IMethodModel LookupMethod()
        {
            return null;
        }

        /// <summary>
        /// Returns true if the associated _method object has been assigned
        /// </summary>
        /// <returns></returns>
        protected bool HasMethod()
        {
            return _method != null;
        }
        private int GetFloorTable()
        {
            // This method returns -1 when there is no floor, while Serialize uses 0 for the same
            // case.
            int? floorTableId = Method?.AutoSelector?.Floor?.CatalogRef.RPID;
            if (floorTableId == null) return -1;
            return floorTableId.Value;
        }
        /// <summary>
        /// Main method to make this maps to and from the database
        /// </summary>
        public virtual void Serialize(Serializer s, bool isLoading)
        {
            // The state is reset on every pass, so a load never reuses values left over from an
            // earlier save.
            _manual = null;
            _refs = null;
            _floorTableId = 0;
            _useFloor = false;

            if (!isLoading)
            {
                _floorTableId = Method?.AutoSelector?.Floor?.CatalogRef.RPID ?? 0;
                // When the selector does not say whether the floor is used, the floor counts as
                // used if a table id is set.
                _useFloor = Method?.AutoSelector?.UseFloor ?? _floorTableId != 0;
                _manual = GetManualOverride().ToArray();
                _refs = GetReferences();
            }

            s.Serialize(() => _refs, "References");
            s.Serialize(() => _manual, "ManualSelected");
            // The floor is written only when a table id is positive, so a saved record might not
            // contain it. On load, it is always read.
            if(isLoading || _floorTableId > 0)
            {
                s.Serialize(() => _floorTableId, "Floor");
                if(isLoading)
                {
                    // On load, UseFloor is first worked out from the floor id, and the value read
                    // next replaces it if the record stores one.
                    _useFloor = _floorTableId != 0;
                }
                s.Serialize(() => _useFloor, "UseFloor");
            }
        }

        /// <summary>
        /// Populate the selections
        /// </summary>
        public void Apply(ISegmentModel segment)
        {
            ISeriesModel target = Method?.AutoSelector?.Target;
            if (target == null) return;

            // The lock is held while every row's selection and override is set, so the table is
            // updated in one go.
            using (TableUpdateLock.Lock(Method))
            {
                ConfigureReferences(Method);
                Method.AutoSelector.SetFloor(_segment.GetInputModel(_floorTableId), _useFloor);

                var rows = target.GetCount();
                for (var r = 0; r < rows; r++)
                {
                    // A row with no stored reference gets -1, and that maps to a null column.
                    var colIdx = _refs != null && r < _refs.Length
                        ? _refs[r]
                        : -1;

                    Method.AutoSelector.SetSelectedSource(r, GetReferencedColumn(colIdx));
                    if (_manual != null)
                    {
                        // Rows past the end of the saved overrides get NaN, which leaves them with
                        // no manual value. Overrides are only written at all when they were saved.
                        double value = r < _manual.Length ? _manual[r] : double.NaN;
                        Method.AutoSelector.Override.SetValue(r, value);
                    }
                }
            }
        }

        /// <summary>
        /// Allows a derived class to add other columns such as IBNR for revenue adjusted loss
        /// </summary>
        /// <param name="method"></param>
        protected virtual void ConfigureReferences(IMethodModel method)
        {
        }

        /// <summary>
        /// Gets a column by its index
        /// </summary>
        /// <param name="colIdx"></param>
        /// <returns></returns>
        private ISeriesModel GetReferencedColumn(int colIdx)
        {
            // Comparing with a null Count gives false, so when Method is null this check passes
            // and the null result comes from the return that follows.
            if (colIdx < 0 || colIdx >= Method?.Columns.Count)
                return null;

            return Method?.Columns[colIdx];
        }

        /// <summary>
        /// The DataObject that is being mapped to the database
        /// </summary>
        public eDataObjectType GetObjectExportID()
        {
            return _dataObjectType;
        }

        /// <summary>
        /// Current Segment
        /// </summary>
        public ISegment SegmentOwner => _segment;

        private int[] GetReferences()
        {
            return Method.AutoSelector.GetSelectedIndexes().ToArray();
        }

        private IEnumerable<double> GetManualOverride()
        {
            var manualCol = Method.AutoSelector.Override;
            for (var r = 0; r < manualCol.GetCount(); r++)
            {
                // Each override cell is cast to double, so the cells have to hold double values.
                yield return (double)manualCol.GetValue(r);
            }
        }
    }
}
