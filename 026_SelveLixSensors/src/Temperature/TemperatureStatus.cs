/*
 * Data-contract status reply with every field as text, so temperature and date arrive already
 * formatted, as LocalBridge fills them.
 */
using System.Runtime.Serialization;

namespace SelveLix.Sensors.Temperature
{
    [DataContract]
    public class TemperatureStatus
    {
        [DataMember]
        public string Port { get; set; }

        [DataMember]
        public string Temperature { get; set; }

        [DataMember]
        public string DateChecked { get; set; }

        [DataMember]
        public string State { get; set; }

        [DataMember]
        public string Units { get; set; }
    }
}
