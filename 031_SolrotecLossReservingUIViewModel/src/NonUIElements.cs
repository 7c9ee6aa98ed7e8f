/*
 * Builds a view-model element that has no screen part of its own. It reports itself under the
 * NonUIElement export type. When the MATLAB input map is filled, it sets the paid and incurred
 * EnableDoF keys for the given segment to "No".
 */
using System.Collections.Generic;
using SyvaLio;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class NonUIElements : VMBase
    {
        public NonUIElements()
        {

        }
        public NonUIElements(Segment SOwner)
            : base(SOwner)
        {
        }
        protected override eDataObjectType _ExportID
        {
            get { return eDataObjectType.NonUIElement; }
        }
        public override eDataObjectType GetObjectExportID()
        {
            return _ExportID;
        }

        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Both keys share this segment prefix, so each segment gets its own pair of entries.
            string PrefixName = Utilities.CreateLOBPrefix(SegmentIndex);

            KVPInfo.AddOrUpdate(PrefixName + "Paid_EnableDoF", "No");
            KVPInfo.AddOrUpdate(PrefixName + "Incd_EnableDoF", "No");

            return true;
        }

    }
}
