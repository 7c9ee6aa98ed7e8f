/*
 * Builds the shared fixture that joins the program's own request server to a worker loop inside
 * the test process, over a NetTcp endpoint on the loopback address. The constructor takes the
 * engine and its request server out of ServiceRequests.Instance by reflection, hosts that server,
 * waits for the engine runtime to initialise and only then starts the worker's processor on a
 * background task. Dispose closes the channel factory before aborting the host. StatusLog gathers
 * one request's callbacks so a test can wait for its end state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Threading.Tasks;
using Belnevan.Client.Common.Interfaces;
using Belnevan.Client.MIL.ServiceExecutionLayer;
using Belnevan.Client.MIL.ServiceRequestLayer;
using Belnevan.Client.MIL.Services;
using Solrotec.LossReserving.ML.Interface;
using Solrotec.LossReserving.ML.Worker;
using Solrotec.LossReserving.ML.Worker.PipeChannel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Belnevan.Client.MIL.Tests
{
    /// <summary>
    /// The local model path as the program joins it: the request server inside the service engine
    /// of ServiceRequests.Instance, served by its LocalWcfServer, and the worker's loop as its
    /// Program builds it (runtime, version, LocalPipeChannel, Processor, OperationRouter). Mono has
    /// no duplex named-pipe client, so the two meet over NetTcp on 127.0.0.1.
    /// </summary>
    public sealed class LocalWorker : IDisposable
    {
        private readonly ServiceHost _host;
        private readonly TcpChannels _channels;

        public LocalWorker()
        {
            // The engine's settings fall back to TEMP, which Windows always sets.
            if (Environment.GetEnvironmentVariable("TEMP") == null)
                Environment.SetEnvironmentVariable("TEMP", Path.GetTempPath());

            // Both fields are private, so they are read by reflection; a renamed field makes Field
            // throw a NullReferenceException.
            Engine = (IServiceEngine)Field(ServiceRequests.Instance, "_engine");
            var requestServer = (LocalRequestServer)Field(Engine, "localServer");
            var address = "net.tcp://127.0.0.1:" + FreePort() + "/worker";
            _host = new ServiceHost(new LocalWcfServer(requestServer));
            _host.AddServiceEndpoint(typeof(IWcfOperationRequestSource), Binding(), address);
            _host.Open();

            // The runtime reports through a callback, so the constructor blocks on this task until
            // that callback has run.
            var ready = new TaskCompletionSource<bool>();
            Services.Services.InitializeMatlabRuntime(rc => ready.SetResult(rc));
            ready.Task.Wait();
            _channels = new TcpChannels(address);
            var channel = new LocalPipeChannel(_channels, Services.Services.GetRuntimeVersion());
            // The processor's loop is not awaited; it keeps running on a pool thread for as long
            // as the fixture lives.
            Task.Run(() => new Processor(channel, new OperationRouter()).Run());
        }

        public IServiceEngine Engine { get; }

        public void Dispose()
        {
            _channels.Close();
            _host.Abort();
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose a free port, which is read back and released so the
            // caller can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static object Field(object owner, string name) =>
            owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        /// <summary>
        /// Used by both the host and the channel factory: no security, five-minute send and receive
        /// timeouts, and the message size limit raised from its 65536-byte default so large results
        /// are not refused.
        /// </summary>
        private static NetTcpBinding Binding() => new NetTcpBinding(SecurityMode.None)
        {
            SendTimeout = TimeSpan.FromMinutes(5),
            ReceiveTimeout = TimeSpan.FromMinutes(5),
            MaxReceivedMessageSize = int.MaxValue,
        };

        private sealed class TcpChannels : IChannelFactory
        {
            private readonly ChannelFactory<IWcfOperationRequestSource> _factory;

            public TcpChannels(string address) =>
                _factory = new ChannelFactory<IWcfOperationRequestSource>(Binding(), new EndpointAddress(address));

            public IWcfOperationRequestSource CreateChannel() => _factory.CreateChannel();

            /// <summary>
            /// Abort drops the factory's channels at once instead of waiting for them to close.
            /// </summary>
            public void Close() => _factory.Abort();
        }
    }

    [CollectionDefinition("local worker")]
    public class LocalWorkerCollection : ICollectionFixture<LocalWorker> { }

    /// <summary>
    /// Records the status callbacks of one request and completes when it reaches an end state.
    /// </summary>
    public sealed class StatusLog
    {
        private readonly TaskCompletionSource<ModelStatusType> _end = new TaskCompletionSource<ModelStatusType>();

        public List<ModelStatusType> Statuses { get; } = new List<ModelStatusType>();
        public IDataBag Results { get; private set; }
        public List<string> Messages { get; private set; }

        /// <summary>
        /// The lock keeps Statuses consistent when callbacks arrive on different threads.
        /// </summary>
        public void Callback(string renderEngineId, object tag, IDataBag results, List<string> messages, ModelStatusType status)
        {
            lock (Statuses)
                Statuses.Add(status);
            // Only Completed, Failed and Cancel end a request.
            if (status == ModelStatusType.Completed || status == ModelStatusType.Failed || status == ModelStatusType.Cancel)
            {
                // Results and Messages are replaced on every end-state callback, while
                // TrySetResult keeps only the first end status; the messages are copied so later
                // changes to the caller's list do not reach the log.
                Results = results;
                Messages = new List<string>(messages);
                _end.TrySetResult(status);
            }
        }

        public ModelStatusType End()
        {
            // End blocks for at most 90 seconds and fails the test if no end state has arrived by
            // then.
            Assert.True(_end.Task.Wait(TimeSpan.FromSeconds(90)), "the request reached no end state");
            return _end.Task.Result;
        }
    }
}
