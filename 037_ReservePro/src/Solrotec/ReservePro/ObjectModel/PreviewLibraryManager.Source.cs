using System;
using System.Collections.Generic;
using Prirebex.Model.Interface;

namespace Solrotec.ReservePro.ObjectModel
{
    partial class PreviewLibraryManager
    {
        /// <summary>
        /// A preview that starts from a copy of source's table library (the engine's, or another
        /// preview's) rather than from a new project.
        /// </summary>
        internal PreviewLibraryManager(Project source, IDictionary<int, ValueShape> extendedShapes, IDictionary<int, Boolean> fdaDisplayTotals)
        {
            this.extendedShapes = extendedShapes == null ? new Dictionary<int, ValueShape>() : new Dictionary<Int32, ValueShape>(extendedShapes);
            this.fdaDisplayTotals = fdaDisplayTotals == null ? new Dictionary<Int32, Boolean>() : new Dictionary<Int32, Boolean>(fdaDisplayTotals);
            this.previewProject = Project.LoadFileFromBinary(source.Tag, source.GetBinary());
        }
    }
}
