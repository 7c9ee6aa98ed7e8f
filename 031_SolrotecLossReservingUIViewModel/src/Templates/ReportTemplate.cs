/*
 * Method-style template stored as a report. It adds a data row basis to the method definition and
 * never matches a name or category, so local name resolution never picks a report and lookups for
 * it fall through to the parent scope.
 */
using Prirebex.Model;
using Prirebex.Model.Interface;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public class ReportTemplate : MethodBaseTemplate
    {
        public override DataObjectType TableType
        {
            get { return DataObjectType.Report; }
        }

        protected override bool IsMatchingCategory(DataObjectCategory category)
        {
            return false;
        }

        public override bool IsMatching(string name, DataObjectCategory category)
        {
            return false;
        }

        public ReportBasis Basis { get; set; }

        protected override MethodDefinition BuildMethodDefinition(INameSpace nameSpace)
        {
            var ret = base.BuildMethodDefinition(nameSpace);
            ret.Basis = (int)Basis;
            return ret;
        }
    }
}
