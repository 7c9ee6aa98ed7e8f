/*
 * Pairs a source table id with a curve type; since it is a mutable struct, edits to a copy don't
 * reach the original.
 */
using Prirebex.Model.ReservePro;

namespace Prirebex.Model.Interface
{
    public struct FormulaDrivenSourceSetting
    {
        public FormulaDrivenSourceSetting(int sourceTableId, InterpolationCurveTypeEnum curveType)
        {
            SourceTableId = sourceTableId;
            CurveType = curveType;
        }

        public int SourceTableId { get; set; }

        public InterpolationCurveTypeEnum CurveType { get; set; }
    }
}
