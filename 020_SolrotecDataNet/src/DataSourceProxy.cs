/*
 * Lists a data source's segments over HTTP GET through an authenticated connection.
 * GetAvailableSegments fetches the segment list from the reference's Data URL. For each segment
 * with a split reference, it attaches a lazy loader that fetches the splits on first use. Each
 * request allows 100 seconds.
 */
using Solrotec.Data.Interfaces;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Solrotec.Data.Net
{
   internal class DataSourceProxy
   {
      private readonly IAuthenticatedConnection channel;
      private DataSourceRef data;

      public DataSourceProxy( IAuthenticatedConnection channel, DataSourceRef data )
      {
         this.channel = channel;
         this.data = data;
      }

      public void Invalidate()
      {

      }

      public async Task<IEnumerable<ISegmentRef>> GetAvailableSegments( DateTime? asOf )
      {
         var resp = await this.channel.Client.SendAsync( new HttpRequestMessage( HttpMethod.Get, this.data.Data ), TimeSpan.FromSeconds( 100 ) );
         var result = await resp.Content.ReadAsAsync<IEnumerable<SegmentRef2>>();

         foreach ( var item in result )
            if ( !string.IsNullOrWhiteSpace( item.SplitRef ) )
               item.LazySplits = new Lazy<Task<StringRecordSet>>( () => LoadSplits( item.SplitRef ) );

         return result;
      }

      private async Task<StringRecordSet> LoadSplits( string url )
      {
         var resp = await this.channel.Client.SendAsync( new HttpRequestMessage( HttpMethod.Get, url ), TimeSpan.FromSeconds( 100 ) );
         return await resp.Content.ReadAsAsync<StringRecordSet>();
      }
   }
}
