using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using AriusDataServer;
using Calvovia;
using Xunit;

namespace AriusDataServer.Tests
{
    /// <summary>
    /// The data server's side of the pipe protocol against 004's client (Calvovia.StreamHelper).
    /// The server program itself stops at start under Mono (see the README), so its command loop
    /// is not run here.
    /// </summary>
    public class ProtocolTests
    {
        private static readonly object[] Values = { null, "Région €", true, 12, 1.5, new[] { "Paid", "Incurred" }, new object[,] { { 1.0, null }, { "", 2.0 } } };

        private static readonly object[] AsRead = { null, "Région €", true, 12, 1.5, new object[] { "Paid", "Incurred" }, new object[,] { { 1.0, null }, { "", 2.0 } } };

        // Replies the server writes are read back by the client, and arguments the client writes are
        // read back by the server, one after another on the same stream.
        [Fact]
        public void Objects_KeepTheirValueBetweenServerAndClient()
        {
            var replies = new MemoryStream();
            foreach (var value in Values)
                new DataWriter(replies).Write(value);
            replies.Position = 0;
            var client = new StreamHelper(replies);
            foreach (var expected in AsRead)
                Assert.Equal(expected, client.ReadObject());

            var arguments = new MemoryStream();
            var writer = new StreamHelper(arguments);
            foreach (var value in Values)
                writer.WriteObject(value);
            arguments.Position = 0;
            var reader = new DataReader(arguments);
            foreach (var expected in AsRead)
                Assert.Equal(expected, reader.Read());

            Assert.Throws<NotSupportedException>(() => new DataWriter(new MemoryStream()).Write(DateTime.Now));
        }

        // A pipe may hand over a frame in pieces; it is read whole, and the next frame follows it.
        [Fact]
        public void Frames_ArrivingInPiecesAreReadWhole()
        {
            var sent = new MemoryStream();
            new StreamString(sent).WriteString("load_project \"Région €.apj\"");
            new StreamString(sent).WriteString("end");
            var frames = new StreamString(new TrickleStream(sent.ToArray()));
            Assert.Equal("load_project \"Région €.apj\"", frames.ReadString());
            Assert.Equal("end", frames.ReadString());
        }

        private class TrickleStream : MemoryStream
        {
            public TrickleStream(byte[] bytes) : base(bytes) { }

            public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, 3));
        }

        // Requests in the form 004's client sends them (" o" for an object that follows, " n" for a
        // null, a quoted path in load_project), read and run by CommandResult without a project:
        // each command takes exactly its own arguments off the pipe, so the next one reads cleanly.
        [Fact]
        public void Commands_TakeTheirArgumentsAndReportTheirOutcome()
        {
            var pipeName = "AriusDataServerPipeLine_test_" + Guid.NewGuid().ToString("N");
            var missing = Path.Combine(Path.GetTempPath(), "no such folder", "project.apj");
            using (var server = new NamedPipeServerStream(pipeName, PipeDirection.InOut))
            using (var client = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut))
            {
                var connected = Task.Run(() => server.WaitForConnection());
                client.Connect(10000);
                Assert.True(connected.Wait(10000));

                var sender = new StreamHelper(client);
                sender.WriteString("copy_segment o n");
                sender.WriteObject("Région €");
                sender.WriteString("load_project \"" + missing + "\"");
                sender.WriteString("frobnicate o");
                sender.WriteObject(new object[,] { { 1.0 } });
                sender.WriteString("is_flush_needed ");
                sender.WriteString("end");

                var frames = new StreamString(server);
                var proxy = new AriusSystemProxy();
                string message;

                var copy = CommandResult.Retrieve(frames.ReadString(), frames, server, proxy);
                Assert.Equal("copy_segment(\"Région €\", null)", copy.ToString());
                Assert.Null(copy.GetObject(out message));
                Assert.NotEqual("success", message);

                Assert.Null(CommandResult.Retrieve(frames.ReadString(), frames, server, proxy).GetObject(out message));
                Assert.Contains(missing, message);

                Assert.Null(CommandResult.Retrieve(frames.ReadString(), frames, server, proxy).GetObject(out message));
                Assert.Equal("Unknown command 'frobnicate'.", message);

                Assert.Equal(false, CommandResult.Retrieve(frames.ReadString(), frames, server, proxy).GetObject(out message));
                Assert.Equal("success", message);

                Assert.Null(CommandResult.Retrieve(frames.ReadString(), frames, server, proxy));
            }
        }
    }
}
