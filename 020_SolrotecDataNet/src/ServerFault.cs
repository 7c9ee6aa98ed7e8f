namespace Solrotec.Data.Net
{
   /// <summary>
   /// The error body a server sends with a failed request.
   /// </summary>
   internal class ServerFault
   {
      public string ExceptionMessage { get; set; }
   }
}
