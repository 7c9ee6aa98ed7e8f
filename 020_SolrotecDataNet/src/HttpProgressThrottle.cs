/*
 * Turns HTTP upload and download progress events into text messages and limits how often they are
 * reported. Both handlers pass through Skip, which shares one stopwatch and one direction flag
 * between them. Skip lets through the first event after a direction change and every completion
 * event. Other events are held to roughly one report per 300 milliseconds.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Handlers;

namespace Solrotec.Data.Net
{
   internal class HttpProgressThrottle
   {
      public HttpProgressThrottle( ProgressMessageHandler handler, IProgress<string> target )
      {
         this.target = target;
         handler.HttpSendProgress += this.HttpSendProgressHandler;
         handler.HttpReceiveProgress += this.HttpReceiveProgressHandler;
      }

      public void HttpSendProgressHandler( object sender, HttpProgressEventArgs e )
      {
         if ( this.Skip( true, e ) )
            return;

         var msg = this.BuildString( "Uploading", e );
         this.target.Report( msg );
      }

      public void HttpReceiveProgressHandler( object sender, HttpProgressEventArgs e )
      {
         if ( this.Skip( false, e ) )
            return;

         var msg = this.BuildString( "Receiving", e );
         this.target.Report( msg );
      }

      private bool Skip( bool sending, HttpProgressEventArgs e )
      {
         if ( this.isSending != sending )
         {
            this.isSending = sending;
            return false;
         }

         // A completion event always reports, so the final message is never dropped.
         if ( e.TotalBytes.HasValue && e.TotalBytes.Value == e.BytesTransferred )
            return false;

         if ( this.sw.IsRunning )
         {
            // Inside 300 ms the event is dropped. After that it reports and the stopwatch is reset
            // to stopped, so the next event also reports and restarts timing.
            if ( this.sw.ElapsedMilliseconds < 300 )
               return true;
            else
            {
               this.sw.Reset();
               return false;
            }
         }
         else
         {
            this.sw.Start();
            return false;
         }
      }

      private string BuildString( string direction, HttpProgressEventArgs e )
      {
         if ( e.TotalBytes.HasValue )
         {
            // For 512 of 2048 bytes this gives '0.5Kb(25%) out of 2.0Kb'. On completion the last
            // three letters are cut and 'ed' added, so 'Uploading' becomes 'Uploaded. Server
            // processing...'.
            if ( e.TotalBytes.Value != e.BytesTransferred )
               return string.Format( "{0}: {1:F1}Kb({3}%) out of {2:F1}Kb",
                  direction, e.BytesTransferred / 1024.0, e.TotalBytes.Value / 1024.0, e.ProgressPercentage );
            else
               return direction.Substring( 0, direction.Length - 3 ) + "ed. Server processing...";
         }
         else
         {
            return string.Format( "{0}: {1:F1}Kb bytes",
               direction, e.BytesTransferred / 1024.0 );
         }
      }

      private readonly IProgress<string> target;
      private readonly Stopwatch sw = new Stopwatch();
      /// <summary>
      /// Starting as true makes a first receive event count as a direction change, so it always
      /// reports.
      /// </summary>
      private bool isSending = true;
   }
}
