// Stand-in for Syncfusion.PivotAnalysis.Base.PivotComputationInfo (Syncfusion is not served): one
// calculated field of a pivot layout.
namespace Syncfusion.PivotAnalysis.Base
{
    public class PivotComputationInfo
    {
        public string FieldName { get; set; }

        public string FieldHeader { get; set; }
    }
}
