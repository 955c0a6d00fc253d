/*
 * Answers ITemperatureBridge by calling the remote query service. Each call builds a QueryMessage
 * from DeviceID and APIKey, sends it through a new query client and maps the reply. DeviceID and
 * APIKey must be set before any call, because every request carries them.
 */
using System;
using System.Collections.Generic;

using SelveLix.Sensors.Fenvovan;

namespace SelveLix.Sensors.Temperature
{
    public class OnlineBridge : ITemperatureBridge
    {
        #region ITemperatureBridge Members

        public TemperatureStatus GetMostRecent()
        {
            QueryMessage message = new QueryMessage();
            // The message carries the device id as a decimal, so the ulong is widened here.
            message.DeviceID = (decimal)DeviceID;
            message.APIKey = APIKey;

            Fenvovan_QueryClient query = new Fenvovan_QueryClient();
            GetStatusRequest request = new GetStatusRequest();
            request.message = message;

            GetStatusResponse response = query.GetStatus(request);
            // The service's check date is turned into text with the default DateTime format.
            TemperatureStatus status = new TemperatureStatus()
            {
                DateChecked = response.GetStatusResult.DateChecked.ToString(),
                State = response.GetStatusResult.State,
                Temperature = response.GetStatusResult.Value
            };

            return status;
        }

        public Dictionary<DateTime, decimal> GetReadingsSince(int days)
        {
            QueryMessage message = new QueryMessage();
            message.DeviceID = (decimal)DeviceID;
            message.APIKey = APIKey;
            // The day count goes in as a string under the "days" key.
            message.Parameters = new QueryParameters() { { "days", days.ToString() } };

            Fenvovan_QueryClient query = new Fenvovan_QueryClient();
            GetReadingsSinceRequest request = new GetReadingsSinceRequest();
            request.message = message;

            GetReadingsSinceResponse response = query.GetReadingsSince(request);

            // The service's readings are thinned by OnlineAdapter to at most 400 points.
            OnlineAdapter adapter = new OnlineAdapter() { MaxCount = 400 };
            return adapter.Adapt(response.GetReadingsSinceResult);
        }

        public Dictionary<DateTime, decimal> GetReadingsInRange(DateTime start, DateTime end)
        {
            return null;
        }

        #endregion

        public ulong DeviceID { get; set; }
        public string APIKey { get; set; }
    }
}
