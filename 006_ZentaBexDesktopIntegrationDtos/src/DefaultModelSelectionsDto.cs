/*
 * Holds flat boolean switches for which models are enabled or included in a run, each false by
 * default, so a new instance selects none. The Odp flags come in paid and incurred pairs per
 * method, and the HayneMle flags in severity and frequency pairs for four variants.
 */
namespace ZentaBex.DesktopIntegration.Dtos
{
    public class DefaultModelSelectionsDto
    {
        public bool OdpPaidClEnable { get; set; }
        public bool OdpIncdClEnable { get; set; }
        public bool OdpPaidBfEnable { get; set; }
        public bool OdpIncdBfEnable { get; set; }
        public bool OdpPaidCcEnable { get; set; }
        public bool OdpIncdCcEnable { get; set; }
        public bool MackPaidUltimateRunInclude { get; set; }
        public bool MackPaidTimeHorizonRunInclude { get; set; }
        public bool HayneMleBqSeverityRunInclude { get; set; }
        public bool HayneMleBqFrequencyRunInclude { get; set; }
        public bool HayneMleCcSeverityRunInclude { get; set; }
        public bool HayneMleCcFrequencyRunInclude { get; set; }
        public bool HayneMleClSeverityRunInclude { get; set; }
        public bool HayneMleClFrequencyRunInclude { get; set; }
        public bool HayneMleHcSeverityRunInclude { get; set; }
        public bool HayneMleHcFrequencyRunInclude { get; set; }
        /// <summary>
        /// Unlike the others, this flag has no Enable or RunInclude suffix.
        /// </summary>
        public bool GeneralizedLinearModel { get; set; }
    }
}
