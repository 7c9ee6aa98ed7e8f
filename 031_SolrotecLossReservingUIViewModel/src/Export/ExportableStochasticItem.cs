/*
 * Defines the Exportable base, which carries the segment an export works on, and a stochastic
 * export that renders a list of items named by export id. If any id in the list is one of the
 * listed project-wide stochastic objects, the constructor clears the segment. Export then resolves
 * every id through the global object manager instead of the segment. Each object found renders
 * itself to Excel, and ids that resolve to nothing are skipped.
 */
using System.Reactive.Disposables;
using CommonServiceLocator;
using Solrotec.LossReserving.Services;
using Prirebex.ViewModel;

namespace Solrotec.LossReserving.UI.ViewModel.Export
{
    public class StochasticExportable : Exportable
    {
        public StochasticExportable(Segment segment, eDataObjectType[] exportIDs)
            : base(segment)
        {
            ExportIDs = exportIDs;
            // One matching id clears Segment for the whole list. For example, an array holding a
            // segment-level id and ReservePro_Retentions is resolved entirely through the object
            // manager.
            foreach (eDataObjectType exportIDObject in ExportIDs)
            {
                switch (exportIDObject)
                {
                    case eDataObjectType.ReservePro_CapitalAtRiskAllRetentions:
                    case eDataObjectType.ReservePro_CapitalAtRiskCompareRetentions:
                    case eDataObjectType.ReservePro_CapitalAtRiskGlobalSetup:
                    case eDataObjectType.ReservePro_CapitalAtRiskIndividualRetention:
                    case eDataObjectType.ReservePro_CapitalAtRiskLastDGlobalSetup:
                    case eDataObjectType.ReservePro_DFATerms:
                    case eDataObjectType.ReservePro_DevelopmentFactorAssumption:
                    case eDataObjectType.ReservePro_Diagnostics:
                    case eDataObjectType.ReservePro_GlobalVariables:
                    case eDataObjectType.ReservePro_LocalVariables:
                    case eDataObjectType.ReservePro_ParameterRiskGlobalSetup:
                    case eDataObjectType.ReservePro_RatioToUltimateAssumption:
                    case eDataObjectType.ReservePro_Retentions:
                    case eDataObjectType.ReservePro_StochasticResults:
                    case eDataObjectType.ReservePro_TailTerms:
                    case eDataObjectType.ReservePro_WorkState:
                        Segment = null;
                        break;
                    default:
                        break;
                }
            }
        }

        public eDataObjectType[] ExportIDs { get; private set; }

        public override void Export()
        {
            foreach (eDataObjectType exportIDObject in ExportIDs)
            {
                VMBase exportableItem;
                // Segment is null either because the constructor cleared it or because null was
                // passed in, and both cases use the global lookup.
                if (Segment == null)
                {
                    exportableItem = ObjectManager.Instance.FindObjectFromExportID(exportIDObject);
                }
                else
                {
                    exportableItem = Segment.FindObjectFromExportID(exportIDObject);
                }
                if (exportableItem != null)
                {
                    exportableItem.RenderToExcel();
                }
            }
        }
    }

    /// <summary>
    /// Subclasses implement Export. Segment is settable so that a subclass can clear it, as the
    /// stochastic export does.
    /// </summary>
    public abstract class Exportable
    {
        public Segment Segment { get; set; }

        public abstract void Export();

        public Exportable(Segment segment)
        {
            Segment = segment;
        }
    }
}
