/*
 * Groups the GLM diagnostic data for a segment; for now it holds one GlmWeights table, which it
 * creates and serializes.
 */
using SyvaLio;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class GlmDiagnostics : ISpecialSerializer
    {
        // glm diagnostics is a container for all data related to diagnostics stuff

        public GlmDiagnostics() { }

        public GlmDiagnostics(Segment segment)
        {
            // Every weights table built here is tagged as a paid table of type PaidGL.
            System.Action<Table> init = table => { table.TableTypeEx = TableExtension.eMethodTableTypesEx.Paid; table.TableType = TableExtension.eMethodTableTypes.PaidGL; };

            this.Weights = new GlmWeights(segment, init);
        }

        public GlmWeights Weights { get; private set; }

        public void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => Weights, "");
        }
    }
}
