/*
 * Carries a single boolean flag, LockDataFromDTO, as settings data.
 */
using Newtonsoft.Json;
namespace Solrotec.Data.Net
{
   internal class SettingsDto
   {
      public bool LockDataFromDTO { get; set; }
   }
}
