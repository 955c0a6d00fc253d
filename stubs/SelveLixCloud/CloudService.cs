// Stand-in for the cloud service of SelveLix's online mode (the hosted service behind the query, report and admin
// endpoints of SelveLix.exe.config), which cannot be had. It hosts, over basicHttpBinding, the operations of
// IFenvovan_Query, IFenvovan_Report and IFenvovan_Admin that 026's OnlineBridge, OnlineHandler and Registration
// call, on the wire types of 026's generated client. Accounts are given when it starts; an account's log-in
// (RetrieveAPIKey) registers the device to it under a new API key; each reading submitted with that key is kept
// in the device's history, its alarm state decided from the low and high limits (Celsius). Nothing is written to disk.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using SelveLix.Sensors.Fenvovan;

namespace SelveLixCloud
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

    [ServiceContract(Name = "IFenvovan_Admin")]
    public interface ICloudAdmin
    {
        [OperationContract(Action = "http://tempuri.org/IFenvovan_Admin/IsRegistered", ReplyAction = "http://tempuri.org/IFenvovan_Admin/IsRegisteredResponse")]
        IsRegisteredResponse IsRegistered(IsRegisteredRequest request);

        [OperationContract(Action = "http://tempuri.org/IFenvovan_Admin/RetrieveAPIKey", ReplyAction = "http://tempuri.org/IFenvovan_Admin/RetrieveAPIKeyResponse")]
        RetrieveAPIKeyResponse RetrieveAPIKey(RetrieveAPIKeyRequest request);
    }

    // Exception details on: Mono's dispatcher sends a thrown FaultException's reason only then.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class CloudService : ICloudQuery, ICloudReport, ICloudAdmin
    {
        private class Device
        {
            public string Username;
            public string APIKey;
            public readonly SortedDictionary<DateTime, DeviceStatus> History = new SortedDictionary<DateTime, DeviceStatus>();
        }

        private readonly Dictionary<string, string> _accounts;
        private readonly Dictionary<decimal, Device> _devices = new Dictionary<decimal, Device>();
        private readonly double _lowAlarm;
        private readonly double _highAlarm;

        public CloudService(Dictionary<string, string> accounts, double lowAlarm, double highAlarm)
        {
            _accounts = accounts;
            _lowAlarm = lowAlarm;
            _highAlarm = highAlarm;
        }

        /// <summary>Opens the three endpoints under the base address (query, report, admin).</summary>
        public ServiceHost Open(string baseAddress)
        {
            ServiceHost host = new ServiceHost(this);
            host.AddServiceEndpoint(typeof(ICloudQuery), new BasicHttpBinding(), baseAddress + "query");
            host.AddServiceEndpoint(typeof(ICloudReport), new BasicHttpBinding(), baseAddress + "report");
            host.AddServiceEndpoint(typeof(ICloudAdmin), new BasicHttpBinding(), baseAddress + "admin");
            host.Open();
            return host;
        }

        public IsRegisteredResponse IsRegistered(IsRegisteredRequest request)
        {
            Device device;
            bool registered = SignedIn(request.username, request.password)
                && _devices.TryGetValue(request.deviceID, out device) && device.Username == request.username;
            return new IsRegisteredResponse(registered);
        }

        public RetrieveAPIKeyResponse RetrieveAPIKey(RetrieveAPIKeyRequest request)
        {
            if (!SignedIn(request.username, request.password))
            {
                throw new FaultException("The e-mail address or password is not valid.");
            }
            Device device;
            if (!_devices.TryGetValue(request.deviceID, out device))
            {
                device = new Device { Username = request.username, APIKey = Guid.NewGuid().ToString("N") };
                _devices[request.deviceID] = device;
                Console.WriteLine("device {0} registered to {1}, API key {2}", request.deviceID, request.username, device.APIKey);
            }
            else if (device.Username != request.username)
            {
                throw new FaultException("The device is registered to another account.");
            }
            return new RetrieveAPIKeyResponse(new Identifier { APIKey = device.APIKey });
        }

        public SubmitResponse Submit(SubmitRequest request)
        {
            Device device = Registered(request.message);
            double celcius = double.Parse(request.message.Parameters["celcius"], CultureInfo.InvariantCulture);
            DeviceStatus status = new DeviceStatus
            {
                DateChecked = DateTime.Parse(request.message.Parameters["date"], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                State = celcius < _lowAlarm ? "LowAlarm" : celcius > _highAlarm ? "HighAlarm" : "Normal",
                Value = request.message.Parameters["celcius"]
            };
            device.History[status.DateChecked] = status;
            Console.WriteLine("device {0}: {1} C at {2:o}, {3} ({4} readings)", request.message.DeviceID, status.Value, status.DateChecked, status.State, device.History.Count);
            return new SubmitResponse { SubmitResult = status };
        }

        public GetStatusResponse GetStatus(GetStatusRequest request)
        {
            Device device = Registered(request.message);
            if (device.History.Count == 0)
            {
                throw new FaultException("No reading has been submitted for this device.");
            }
            return new GetStatusResponse { GetStatusResult = device.History.Values.Last() };
        }

        public GetReadingsSinceResponse GetReadingsSince(GetReadingsSinceRequest request)
        {
            Device device = Registered(request.message);
            DateTime since = DateTime.Now.AddDays(-int.Parse(request.message.Parameters["days"], CultureInfo.InvariantCulture));
            return new GetReadingsSinceResponse { GetReadingsSinceResult = device.History.Where(r => r.Key >= since).ToDictionary(r => r.Key, r => r.Value) };
        }

        private bool SignedIn(string username, string password)
        {
            string known;
            return username != null && _accounts.TryGetValue(username, out known) && known == password;
        }

        private Device Registered(QueryMessage message)
        {
            Device device;
            if (!_devices.TryGetValue(message.DeviceID, out device) || device.APIKey != message.APIKey)
            {
                throw new FaultException("The device is not registered under this API key.");
            }
            return device;
        }
    }
}
