using Prirebex.Model;
using Prirebex.Model.Interface;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    /// <summary>
    /// Method template whose ultimate column makes it resolvable by the ultimate category.
    /// </summary>
    public class MethodTemplate: MethodBaseTemplate
    {
        public override DataObjectType TableType
        {
            get { return DataObjectType.Method; }
        }

        protected override bool IsMatchingCategory(DataObjectCategory category)
        {
            // "(ULT)", the suffix RootNameSpace writes for a user method, reads back as ULAE.
            return category == DataObjectCategory.ULAE;
        }

        /// <summary>
        /// Specifies the column that holds ultimate estimate
        /// </summary>
        public int UltimateIndex { get; set; }
        
        /// <summary>
        /// Indicate whether this is ALAE, ULAE, Salvage &amp; Subrogation, or None of the above
        /// </summary>
        public MethodType MethodType { get; set; }

        /// <summary>
        /// Adds the ultimate column index and method type to the shared definition.
        /// </summary>
        protected override MethodDefinition BuildMethodDefinition(INameSpace nameSpace)
        {
            var ret = base.BuildMethodDefinition(nameSpace);
            ret.UltimateIndex = UltimateIndex;
            ret.MethodType = (int)MethodType;
            return ret;
        }
    }
}
