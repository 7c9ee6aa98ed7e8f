/*
 * Plain holder of on/off switches for model runs, with no logic of its own. It has six enable
 * flags for ODP paid and incurred CL, BF and CC models, two run-include flags for Mack, and eight
 * run-include flags for Hayne MLE. The Hayne MLE flags come as severity and frequency pairs for
 * BQ, CC, CL and HC. Every flag starts false until it is set.
 */
namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models
{
	public class DefaultModelSelections
	{
		#region ODP size of loss models

		public bool ODP_PaidCLEnable { get; set; }
		public bool ODP_IncdCLEnable { get; set; }
		public bool ODP_PaidBFEnable { get; set; }
		public bool ODP_IncdBFEnable { get; set; }
		public bool ODP_PaidCCEnable { get; set; }
		public bool ODP_IncdCCEnable { get; set; }

		#endregion

		#region Mack

		public bool Mack_PaidUltimate_RunInclude { get; set; }
		public bool Mack_PaidTimeHorizon_RunInclude { get; set; }

		#endregion

		#region Hayne MLE models

		public bool HayneMLE_BQ_Severity_RunInclude { get; set; }
		public bool HayneMLE_BQ_Frequency_RunInclude { get; set; }

		public bool HayneMLE_CC_Severity_RunInclude { get; set; }
		public bool HayneMLE_CC_Frequency_RunInclude { get; set; }

		public bool HayneMLE_CL_Severity_RunInclude { get; set; }
		public bool HayneMLE_CL_Frequency_RunInclude { get; set; }

		public bool HayneMLE_HC_Severity_RunInclude { get; set; }
		public bool HayneMLE_HC_Frequency_RunInclude { get; set; }

		#endregion
	}
}
