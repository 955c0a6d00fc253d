using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace SelveLix.Sensors.Temperature
{
    /// <summary>
    /// The IPC service object: answers through the bridge it is given.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class IPCContainer : ITemperatureIPC
    {
        public ITemperatureBridge Bridge { get; set; }

        public TemperatureStatus GetMostRecent() { return Bridge.GetMostRecent(); }

        public Dictionary<DateTime, decimal> GetReadingsSince(int days) { return Bridge.GetReadingsSince(days); }

        public Dictionary<DateTime, decimal> GetReadingsInRange(DateTime start, DateTime end) { return Bridge.GetReadingsInRange(start, end); }
    }

    /// <summary>
    /// Hosts the container at net.pipe://TA.v4/TA/TA.Instance. Mono's named-pipe channel cannot
    /// (it hosts only net.pipe://localhost and its client has no duplex-session channel), so there
    /// the address in SELVELIX_IPC (http://127.0.0.1:PORT/...) stands in, over BasicHttpBinding.
    /// </summary>
    public class IPCReceiver
    {
        private ServiceHost _host;

        public IPCContainer Container { get; set; }

        public void Start()
        {
            string standIn = Environment.GetEnvironmentVariable("SELVELIX_IPC");
            _host = new ServiceHost(Container);
            if (string.IsNullOrEmpty(standIn))
            {
                _host.AddServiceEndpoint(typeof(ITemperatureIPC), new NetNamedPipeBinding(NetNamedPipeSecurityMode.None), "net.pipe://TA.v4/TA/TA.Instance");
            }
            else
            {
                _host.AddServiceEndpoint(typeof(ITemperatureIPC), new BasicHttpBinding(), standIn);
            }
            _host.Open();
        }

        public void Stop()
        {
            _host.Close();
        }
    }
}
