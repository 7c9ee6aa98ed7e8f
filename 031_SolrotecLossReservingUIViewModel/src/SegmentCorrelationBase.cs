using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;


namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// The SegmentCorrelation class defines the correlations of a project's different Segments.
    /// </summary>
    public class SegmentCorrelationBase : Table
    {
        // Methods -------------------------------------------------------------

        public SegmentCorrelationBase(Segment theMyLOB, Action<Table> initAction)
            : base(theMyLOB, initAction)
        { SetToDefaultValues(); }

        /// <summary>
        /// This constructor skips SetToDefaultValues, so all three parts stay null until it is
        /// called.
        /// </summary>
        public SegmentCorrelationBase()
            : base()
        { }

        // ***** Data structures ************************************************
        #region Table structures

        /// <summary>
        /// RowHdrPart is the part of the row headers which is in addition to
        /// the parent's row headers.
        /// </summary>
        public string[] RowHdrPart { get; protected set; }

        /// <summary>
        /// ColHdrPart is the part of the column headers which is in addition to
        /// the parent's column headers.
        /// </summary>
        public string[] ColHdrPart { get; protected set; }

        /// <summary>
        /// DataPart is the part of the data array which is in addition to
        /// the parent's data array.
        /// </summary>
        public double[,] DataPart { get; protected set; }

        /// <summary>
        /// These are the default values when no argument is supplied.
        /// NOTE: The method can be overridden.
        /// </summary>
        public override void SetToDefaultValues()
        {
            // The base table is reset first so the segment parts are rebuilt on top of it.
            base.SetToDefaultValues();

            var proj = ObjectManager.ProjectModel;
            if (proj == null)
            {
                // With no project loaded there are no segments, so all parts are cleared to null
                // rather than left stale.
                RowHdrPart = ColHdrPart = null;
                DataPart = null;

                return;
            }
            int N = proj.Segments.Count;

            // Rows and columns share one array because the matrix is square with one entry per
            // segment.
            ColHdrPart = RowHdrPart = proj.SegmentNames;
            // NaN marks a correlation as unset. For example, 3 segments give a 3x3 matrix of NaN,
            // diagonal included.
            DataPart = SyvaLio.NovusShapeConversions.N_NewMatrix<double>(N, N, Double.NaN);
        }

        #endregion
    }
}
