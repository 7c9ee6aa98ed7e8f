/*
 * Declares an empty public Module class with no members or behaviour.
 */
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Handlers;
using System.Net.Http.Headers;
using Solrotec.Data.Interfaces;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.Data.Net
{
   public class Module
   {
   }
}
