/*
 * Checks the progress messages that AuthenticatedChannel and HttpProgressThrottle report for HTTP
 * uploads and downloads. Messages collects the reports in order. The culture is fixed to invariant
 * so that sizes such as 1.0Kb are written with a dot.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Handlers;
using System.Threading.Tasks;
using Xunit;

namespace Solrotec.Data.Net.Tests
{
	public class HttpProgressThrottleTests
	{
		private sealed class Messages : IProgress<string>
		{
			public readonly List<string> List = new List<string>();
			/// <summary>
			/// Reports are added under a lock so that reports arriving at the same time don't both
			/// write to the list at once.
			/// </summary>
			public void Report(string value) { lock (List) List.Add(value); }
		}

		// A channel whose sign-in hands back a quoted token, as a token service's JSON reply does.
		private sealed class Channel : AuthenticatedChannel
		{
			public Channel(Uri host) : base(host) { }
			protected override Task<string> Authenticate(Uri resourceUri) => Task.FromResult("\"tok\"");
		}

		[Fact]
		public async Task Channel_reports_upload_and_download_progress()
		{
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			using (var server = new Loopback())
			{
				var progress = new Messages();
				// A 5,000-byte reply gives the channel download progress to report after the
				// 10,240-byte upload.
				var seen = server.Answer(new byte[5000]);
				var response = await new Channel(new Uri(server.Url)).SendRequest(
					new HttpRequestMessage(HttpMethod.Post, "api/upload") { Content = new ByteArrayContent(new byte[10240]) },
					TimeSpan.FromSeconds(30), progress);

				Assert.True(response.IsSuccessStatusCode);
				// The quotes around the token are dropped before it goes into the Authorization
				// header.
				Assert.Equal("Bearer tok", (await seen).Headers["Authorization"]);
				Assert.Contains("Uploaded. Server processing...", progress.List);
				Assert.Equal("Received. Server processing...", progress.List[progress.List.Count - 1]);
			}
		}

		[Fact]
		public void Throttle_skips_reports_within_300_ms_but_not_completion_or_a_change_of_direction()
		{
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			var handler = new ProgressMessageHandler();
			var progress = new Messages();
			var throttle = new HttpProgressThrottle(handler, progress);

			throttle.HttpSendProgressHandler(null, new HttpProgressEventArgs(25, null, 1024, 4096));
			// The 50% report comes within 300 ms of the first and is dropped; 100% is completion
			// and is kept, and the first receive event is kept because the direction changed.
			throttle.HttpSendProgressHandler(null, new HttpProgressEventArgs(50, null, 2048, 4096));
			throttle.HttpSendProgressHandler(null, new HttpProgressEventArgs(100, null, 4096, 4096));
			throttle.HttpReceiveProgressHandler(null, new HttpProgressEventArgs(0, null, 100, null));

			// 1,024 of 4,096 bytes formats as 1.0Kb, 25% and 4.0Kb; a receive without a total
			// shows only the bytes so far, 100 bytes as 0.1Kb.
			Assert.Equal(new[] { "Uploading: 1.0Kb(25%) out of 4.0Kb", "Uploaded. Server processing...", "Receiving: 0.1Kb bytes" }, progress.List);
		}
	}
}
