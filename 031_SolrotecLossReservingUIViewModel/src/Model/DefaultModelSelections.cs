/*
 * Holds on/off flags choosing which model variants are enabled or included in a run, grouped by
 * the ODP, Mack, HayneMLE and GLM prefixes. GetClone gives a shallow copy. Serialize hands every
 * flag to the shared Serializer as a property expression paired with a string key. It makes the
 * same calls whether loading or saving and never reads isLoading, so the direction is left to the
 * serializer.
 */
using System.Linq.Expressions;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
	public class DefaultModelSelections : ISpecialSerializer
	{
		/// <summary>
		/// ODP flags end in Enable, while the later groups end in RunInclude; every flag stays
		/// false until it is set or loaded.
		/// </summary>
		public bool ODP_PaidCLEnable { get; set; }
		public bool ODP_IncdCLEnable { get; set; }
		public bool ODP_PaidBFEnable { get; set; }
		public bool ODP_IncdBFEnable { get; set; }
		public bool ODP_PaidCCEnable { get; set; }
		public bool ODP_IncdCCEnable { get; set; }
        public bool Mack_PaidUltimate_RunInclude { get; set; }
        public bool Mack_PaidTimeHorizon_RunInclude { get; set; }
        public bool HayneMLE_BQ_Severity_RunInclude { get; set; }
        public bool HayneMLE_BQ_Frequency_RunInclude { get; set; }
        public bool HayneMLE_CC_Severity_RunInclude { get; set; }
        public bool HayneMLE_CC_Frequency_RunInclude { get; set; }
        public bool HayneMLE_CL_Severity_RunInclude { get; set; }
        public bool HayneMLE_CL_Frequency_RunInclude { get; set; }
        public bool HayneMLE_HC_Severity_RunInclude { get; set; }
        public bool HayneMLE_HC_Frequency_RunInclude { get; set; }

        public bool GLM_PaidUltimate_RunInclude { get; set; }


		/// <summary>
		/// MemberwiseClone copies each field, and since every field is a bool, the clone shares
		/// nothing with the original and can be edited independently.
		/// </summary>
		public DefaultModelSelections GetClone()
		{
			return this.MemberwiseClone() as DefaultModelSelections;
		}

		/// <summary>
		/// Each key equals its property's name. A new flag needs its own call here to be persisted,
		/// and the key is what links a stored value to its property.
		/// </summary>
		public void Serialize(Serializer serializer, bool isLoading)
		{
			serializer.Serialize(() => this.ODP_PaidCLEnable, "ODP_PaidCLEnable");
			serializer.Serialize(() => this.ODP_IncdCLEnable, "ODP_IncdCLEnable");
			serializer.Serialize(() => this.ODP_PaidBFEnable, "ODP_PaidBFEnable");
			serializer.Serialize(() => this.ODP_IncdBFEnable, "ODP_IncdBFEnable");
			serializer.Serialize(() => this.ODP_PaidCCEnable, "ODP_PaidCCEnable");
			serializer.Serialize(() => this.ODP_IncdCCEnable, "ODP_IncdCCEnable");
            serializer.Serialize(() => this.Mack_PaidUltimate_RunInclude, "Mack_PaidUltimate_RunInclude");
            serializer.Serialize(() => this.Mack_PaidTimeHorizon_RunInclude, "Mack_PaidTimeHorizon_RunInclude");
            serializer.Serialize(() => this.HayneMLE_BQ_Severity_RunInclude, "HayneMLE_BQ_Severity_RunInclude");
            serializer.Serialize(() => this.HayneMLE_BQ_Frequency_RunInclude, "HayneMLE_BQ_Frequency_RunInclude");
            serializer.Serialize(() => this.HayneMLE_CC_Severity_RunInclude, "HayneMLE_CC_Severity_RunInclude");
            serializer.Serialize(() => this.HayneMLE_CC_Frequency_RunInclude, "HayneMLE_CC_Frequency_RunInclude");
            serializer.Serialize(() => this.HayneMLE_CL_Severity_RunInclude, "HayneMLE_CL_Severity_RunInclude");
            serializer.Serialize(() => this.HayneMLE_CL_Frequency_RunInclude, "HayneMLE_CL_Frequency_RunInclude");
            serializer.Serialize(() => this.HayneMLE_HC_Severity_RunInclude, "HayneMLE_HC_Severity_RunInclude");
            serializer.Serialize(() => this.HayneMLE_HC_Frequency_RunInclude, "HayneMLE_HC_Frequency_RunInclude");

            serializer.Serialize(() => this.GLM_PaidUltimate_RunInclude, "GLM_PaidUltimate_RunInclude");
        }
	}
}
