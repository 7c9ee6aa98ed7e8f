/*
 * Closed-claims triangle whose data matrix is reset to NaN defaults, sized by the project's
 * experience and development period counts. It exports as Closed_Claims and serializes only
 * DataPart.
 */
using Solrotec.LossReserving.UI.ViewModel.Interfaces;

using SyvaLio;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class ClosedClaimsTriangle : Triangle
    {
        public ClosedClaimsTriangle()
        {
        }

        public ClosedClaimsTriangle(Segment segment)
            : base(segment, (t) => {}) 
        {
            SetToDefaultValues();
        }

        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();

            // Without a project structure, DataPart keeps whatever the base reset left.
            if (ObjectManager.ProjectStructure != null)
                DataPart = SyvaLio.NovusTypeConversions.MatrixSetToDefaultValues(double.NaN, ObjectManager.ProjectStructure.NumExpPeriods, ObjectManager.ProjectStructure.NumDevPeriods);
        }

        public override eDataObjectType GetObjectExportID()
        {
            return eDataObjectType.Closed_Claims;
        }

        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // DataPart is serialized under an empty key name.
            serializer.Serialize(() => DataPart, "");
        }
    }
}
