/*
 * Holds the Mack diagnostics and the two paid models for one segment, and reports which models are
 * included in a run. The segment constructor builds all three parts. DataTransform is neither
 * created nor serialized in this class.
 */
using Solrotec.LossReserving.UI.ViewModel.DataProcessing;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class Mack : ISpecialSerializer
    {
        public Mack() { }

        public Mack(Segment segment)
        {
            Diagnostics = new Diagnostics(segment);
            PaidUltimate = new PaidUltimate(segment);
            PaidTimeHorizon = new PaidTimeHorizon(segment);
        }

        public Diagnostics Diagnostics { get; private set; }

        public PaidUltimate PaidUltimate { get; set; }

        public PaidTimeHorizon PaidTimeHorizon { get; set; }

        public MackDataTransform DataTransform { get; set; }

        /// <summary>
        /// Needs both paid models to be set; after the parameterless constructor alone, it throws.
        /// </summary>
        public bool HasSelections()
        {
            return PaidTimeHorizon.RunInclude || PaidUltimate.RunInclude;
        }

        #region Serialization

        public void Serialize(NovusFile file)
        {
            var s = file.GetSerializer(this, null);
            Serialize(s, file.IsLoading);
        }

        /// <summary>
        /// Children go to the serializer in a fixed order: diagnostics, paid ultimate, time
        /// horizon.
        /// </summary>
        public void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => Diagnostics, "");
            serializer.Serialize(() => PaidUltimate, "");
            serializer.Serialize(() => PaidTimeHorizon, "");
        }

        /// <summary>
        /// Lists the included models by display name, ultimate before time horizon. The list is
        /// empty when neither is included.
        /// </summary>
        public StringList GetSelectedModels()
        {
            var models = new StringList();

            if (PaidUltimate.RunInclude)
            {
                models += "Paid Ultimate";
            }

            if (PaidTimeHorizon.RunInclude)
            {
                models += "Paid Time Horizon";
            }

            return models;
        }

        #endregion
    }
}
