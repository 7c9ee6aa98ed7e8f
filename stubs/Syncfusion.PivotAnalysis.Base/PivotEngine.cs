// Stand-in for Syncfusion.PivotAnalysis.Base.PivotEngine, PivotItem and PivotSchemaChangedArgs
// (Syncfusion is not served): the pivot layout, the row and column fields, and the notice that
// the layout changed.
using System;
using System.Collections.Generic;

namespace Syncfusion.PivotAnalysis.Base
{
    public class PivotEngine
    {
        /// <summary>The fields laid out as pivot columns.</summary>
        public List<PivotItem> PivotColumns { get; } = new List<PivotItem>();

        /// <summary>The fields laid out as pivot rows.</summary>
        public List<PivotItem> PivotRows { get; } = new List<PivotItem>();

        /// <summary>Raised after the layout changed.</summary>
        public event EventHandler<PivotSchemaChangedArgs> PivotSchemaChanged;

        /// <summary>Called by the pivot grid when its layout changed; tells the listeners.</summary>
        public void NotifySchemaChanged(PivotSchemaChangedArgs e)
        {
            OnPivotSchemaChanged(e);
        }

        protected virtual void OnPivotSchemaChanged(PivotSchemaChangedArgs e)
        {
            PivotSchemaChanged?.Invoke(this, e);
        }
    }

    public class PivotItem
    {
        public string FieldMappingName { get; set; }
    }

    public class PivotSchemaChangedArgs : EventArgs
    {
        /// <summary>Set when the change must be shown at once, even while layout updates are
        /// deferred.</summary>
        public bool OverrideDeferLayoutUpdate { get; set; }
    }
}
