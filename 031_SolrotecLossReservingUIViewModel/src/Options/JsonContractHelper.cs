/*
 * Marks one named property of a Json.NET object contract as ignored, then returns the same
 * contract so calls can be chained.
 */
using Newtonsoft.Json.Serialization;

namespace Solrotec.LossReserving.UI.ViewModel.Options
{
   internal static class JsonContractHelper
   {
      public static JsonObjectContract IgnoreProperty(this JsonObjectContract contract, string propertyName)
      {
         var prop = contract.Properties[propertyName];
         if (prop != null)
         {
            prop.Ignored = true;
         }

         return contract;
      }
   }
}
