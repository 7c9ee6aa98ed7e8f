/*
 * Converts an ISpecialSerializer object to a JObject, and fills one back from a JObject.
 */
using Newtonsoft.Json.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
    public interface IStochasticDataJsonSerializer
    {
        bool IsLoading { get; }
        JObject Serialize(ISpecialSerializer stochasticObject);
        void Deserialize(ISpecialSerializer stochasticObject, JObject stochasticObjectSource);
    }
}
