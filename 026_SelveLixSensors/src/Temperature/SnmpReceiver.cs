using System;
using nsoftware.IPWorksSSNMP;

namespace SelveLix.Sensors.Temperature
{
    /// <summary>
    /// The SNMP server: the shared agent of SnmpController answers GETs for the current reading
    /// (port, temperature, time and units under 1.3.6.1.4.1.27297.1.1-4, as the traps bind them).
    /// </summary>
    public class SnmpReceiver
    {
        public SnmpReceiver()
        {
            SnmpController.Agent.OnGetRequest += Agent_OnGetRequest;
        }

        private void Agent_OnGetRequest(object sender, SnmpagentGetRequestEventArgs e)
        {
            TemperatureData data = Global.Data;
            foreach (SNMPObject o in SnmpController.Agent.Objects)
            {
                o.ObjectType = SNMPObjectTypes.otOctetString;
                switch (o.Oid.TrimStart('.'))
                {
                    case "1.3.6.1.4.1.27297.1.1": o.Value = data.Reading.Port; break;
                    case "1.3.6.1.4.1.27297.1.2": o.Value = data.TemperatureInConfiguredUnits.ToString("N2"); break;
                    case "1.3.6.1.4.1.27297.1.3": o.Value = data.Reading.ReadingDate.ToLongTimeString(); break;
                    case "1.3.6.1.4.1.27297.1.4": o.Value = data.Units; break;
                    default: o.ObjectType = SNMPObjectTypes.otNoSuchObject; break;
                }
            }
            e.Respond = true;
        }
    }
}
