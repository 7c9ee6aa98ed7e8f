/*
 * Checks the data-server client: which names open a project, the proxy's command exchange over a
 * real named pipe, and the value encoding shared by both sides. The exchange test starts a server
 * on a background task that reads each command frame and its arguments, then writes the replies in
 * the protocol's order. The proxy under test is assembled without its constructor, so no server
 * process is launched. The encoding test writes a series of values to a memory stream and reads
 * them back in order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using AriusDataServer;
using Calvovia;
using Xunit;

namespace Prirebex.Tests
{
    public class PipeClientTests
    {
        // Only trimmed names longer than four characters ending in .APJ (any case) open a project;
        // an accepted name starts the data server, which is not beside the assembly here.
        [Theory]
        [InlineData("project.apx", false)]
        [InlineData("  .APJ  ", false)]
        [InlineData("project.apj.bak", false)]
        [InlineData(" C:\\data\\project.ApJ ", true)]
        public unsafe void GetAPJProject_OpensOnlyApjNames(string name, bool accepted)
        {
            using (var manager = new AriusProjectManager())
            {
                fixed (char* p = name)
                {
                    // A fixed local cannot be used inside a lambda, so the pointer is copied to an
                    // ordinary local first.
                    var pname = p;
                    if (accepted)
                        Assert.Throws<Win32Exception>(() => manager.GetAPJProject(pname));
                    else
                        Assert.Null(manager.GetAPJProject(pname));
                }
            }
        }

        // The proxy's commands over a real pipe, against 005's StreamString frames in the order
        // 005's PipeServer replies: status, then "object" and the object, or "null".
        [Fact]
        public unsafe void ProxyCommands_FollowTheDataServerProtocol()
        {
            // A fresh GUID gives the pipe a name no other run shares.
            var pipeName = "AriusDataServerPipeLine_test_" + Guid.NewGuid().ToString("N");
            var received = new List<object>();
            using (var server = new NamedPipeServerStream(pipeName, PipeDirection.InOut))
            using (var client = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut))
            {
                var serverTask = Task.Run(() =>
                {
                    // Closing the pipe on any failure lets the client's reads end instead of hang.
                    using (server)
                    {
                        server.WaitForConnection();
                        var frames = new StreamString(server);
                        var objects = new StreamHelper(server);

                        // Copy-segment sends its text frame and only one object: the null second
                        // argument puts nothing on the wire.
                        received.Add(frames.ReadString());
                        received.Add(objects.ReadObject());
                        frames.WriteString("success");
                        frames.WriteString("object");
                        objects.WriteObject("Région € 2");

                        received.Add(frames.ReadString());
                        received.Add(objects.ReadObject());
                        received.Add(objects.ReadObject());
                        // A status other than success followed by "null" is what makes RunService
                        // report false.
                        frames.WriteString("Segment not found");
                        frames.WriteString("null");

                        received.Add(frames.ReadString());
                        frames.WriteString("success");
                        frames.WriteString("object");
                        objects.WriteObject(12);

                        // Dispose of the proxy sends the final "end" frame, which this last read
                        // collects.
                        received.Add(frames.ReadString());
                    }
                });
                // Waits up to ten seconds for the server task to accept the connection.
                client.Connect(10000);
                var proxy = ProxyOver(client);

                // The non-ASCII segment name checks that both the frames and the objects keep the
                // characters intact.
                fixed (char* seg = "Région €")
                fixed (char* service = "Mack")
                {
                    Assert.Equal("Région € 2", proxy.CopySegment(seg, null));
                    Assert.False(proxy.RunService(seg, service));
                }
                Assert.Equal(12, proxy.GetLenLastCalPeriod());
                proxy.Dispose();

                // The server must have read every frame, including "end", within ten seconds;
                // otherwise the recorded list would be incomplete.
                Assert.True(serverTask.Wait(10000));
            }
            Assert.Equal(new object[] { "copy_segment o n", "Région €", "run_service o o", "Région €", "Mack", "get_len_last_cal_period", "end" }, received);
        }

        // Command arguments and replies: the value kinds the data server exchanges.
        [Fact]
        public void Objects_KeepTheirValueThroughTheProtocol()
        {
            // Covers null, text, bool, int, double, a string array and a two-dimensional array
            // mixing numbers, null and an empty string.
            var values = new object[] { null, "text", true, 12, 1.5, new[] { "Paid", "Incurred" }, new object[,] { { 1.0, null }, { "", 2.0 } } };
            var stream = new MemoryStream();
            var helper = new StreamHelper(stream);
            foreach (var value in values)
                helper.WriteObject(value);

            // Reading starts from the beginning of the same stream, in the order the values were
            // written.
            stream.Position = 0;
            Assert.Null(helper.ReadObject());
            Assert.Equal("text", helper.ReadObject());
            Assert.Equal(true, helper.ReadObject());
            Assert.Equal(12, helper.ReadObject());
            Assert.Equal(1.5, helper.ReadObject());
            Assert.Equal(new object[] { "Paid", "Incurred" }, helper.ReadObject());
            Assert.Equal(new object[,] { { 1.0, null }, { "", 2.0 } }, helper.ReadObject());
            // Writing a type outside these kinds throws NotSupportedException.
            Assert.Throws<NotSupportedException>(() => helper.WriteObject(DateTime.Now));
        }

        /// <summary>
        /// A proxy whose pipe is already connected: the constructor would start AriusDataServer.exe.
        /// </summary>
        private static AriusProjectProxy ProxyOver(NamedPipeClientStream pipe)
        {
            // GetUninitializedObject skips constructors, so the fields the proxy uses must be set
            // by reflection, pipe and helper on the implementation.
            var impl = (PrirebexProjectProxyImpl)FormatterServices.GetUninitializedObject(typeof(PrirebexProjectProxyImpl));
            Set(impl, "m_pipe", pipe);
            Set(impl, "m_helper", new StreamHelper(pipe));
            // The public proxy gets the implementation through its m_pImpl field, again without
            // running a constructor.
            var proxy = (AriusProjectProxy)FormatterServices.GetUninitializedObject(typeof(AriusProjectProxy));
            Set(proxy, "m_pImpl", impl);
            return proxy;
        }

        private static void Set(object target, string field, object value)
        {
            // Only private instance fields are searched; a field name that does not match makes
            // GetField return null, so SetValue throws.
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }
    }
}
