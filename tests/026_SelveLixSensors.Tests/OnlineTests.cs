using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using SelveLix.Common;
using SelveLix.Sensors.Fenvovan;
using SelveLix.Sensors.Temperature;
using Xunit;

namespace SelveLix.Sensors.Tests
{
    [ServiceContract(Name = "IFenvovan_Query")]
    public interface ICloudQuery
    {
        [OperationContract(Action = "http://tempuri.org/IFenvovan_Query/GetStatus", ReplyAction = "http://tempuri.org/IFenvovan_Query/GetStatusResponse")]
        GetStatusResponse GetStatus(GetStatusRequest request);

        [OperationContract(Action = "http://tempuri.org/IFenvovan_Query/GetReadingsSince", ReplyAction = "http://tempuri.org/IFenvovan_Query/GetReadingsSinceResponse")]
        GetReadingsSinceResponse GetReadingsSince(GetReadingsSinceRequest request);
    }

    [ServiceContract(Name = "IFenvovan_Report")]
    public interface ICloudReport
    {
        [OperationContract(Action = "http://tempuri.org/IFenvovan_Report/Submit", ReplyAction = "http://tempuri.org/IFenvovan_Report/SubmitResponse")]
        SubmitResponse Submit(SubmitRequest request);
    }

    /// <summary>Stand-in for the cloud service: keeps what is submitted, alarms above 30 C.</summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class CloudStandIn : ICloudQuery, ICloudReport
    {
        public readonly Dictionary<DateTime, DeviceStatus> Readings = new Dictionary<DateTime, DeviceStatus>();

        public SubmitResponse Submit(SubmitRequest request)
        {
            decimal celcius = decimal.Parse(request.message.Parameters["celcius"], CultureInfo.InvariantCulture);
            DeviceStatus status = new DeviceStatus { DateChecked = DateTime.Parse(request.message.Parameters["date"], null, DateTimeStyles.RoundtripKind), State = celcius > 30 ? "HighAlarm" : "Normal", Value = celcius.ToString(CultureInfo.InvariantCulture) };
            Readings[status.DateChecked] = status;
            return new SubmitResponse { SubmitResult = status };
        }

        public GetStatusResponse GetStatus(GetStatusRequest request)
        {
            return new GetStatusResponse { GetStatusResult = Readings.OrderBy(r => r.Key).Last().Value };
        }

        public GetReadingsSinceResponse GetReadingsSince(GetReadingsSinceRequest request)
        {
            return new GetReadingsSinceResponse { GetReadingsSinceResult = Readings };
        }
    }

    public class OnlineTests
    {
        public OnlineTests() { Env.Init(); }

        [Fact]
        public void OnlineHandlerSubmitsAndBridgeReadsTheCloudHistory()
        {
            CloudStandIn cloud = new CloudStandIn();
            ServiceHost host = new ServiceHost(cloud);
            host.AddServiceEndpoint(typeof(ICloudQuery), new BasicHttpBinding(), "http://127.0.0.1:18734/query");
            host.AddServiceEndpoint(typeof(ICloudReport), new BasicHttpBinding(), "http://127.0.0.1:18734/report");
            host.Open();
            try
            {
                ulong uid = Devices.GetUniqueID("TA1234").Value;
                OnlineHandler handler = new OnlineHandler(uid, "KEY", new TemperatureSensor("COM3", "TA1234"));
                TemperatureMonitor monitor = new TemperatureMonitor(handler);
                List<string> notified = new List<string>();
                monitor.Notify += (s, e) => notified.Add(((TemperatureNotificationEventArgs)e).Type);

                monitor.Start();
                handler.GetType().GetMethod("InternalRead", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(handler, null);
                monitor.Stop();

                Assert.Equal(new[] { "HighAlarm" }, notified);
                OnlineBridge bridge = new OnlineBridge { DeviceID = uid, APIKey = "KEY" };
                Assert.Equal("HighAlarm", bridge.GetMostRecent().State);
                Assert.Equal(new[] { 21.5m, 35m }, bridge.GetReadingsSince(1).OrderBy(r => r.Key).Select(r => r.Value));
            }
            finally
            {
                host.Close();
            }
        }
    }
}
