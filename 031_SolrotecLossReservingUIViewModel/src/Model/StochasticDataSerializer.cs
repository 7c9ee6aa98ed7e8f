/*
 * Abstract Serializer that adds named start and end steps around an ISpecialSerializer object, the
 * end step returning a Newtonsoft JObject.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Prirebex.Model.Interface;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
    public abstract class StochasticDataSerializer : Serializer
    {
        public abstract void StartSerializeObject(ISpecialSerializer obj, string name = "");
        public abstract JObject EndSerializeObject(string name = "");
    }
}
