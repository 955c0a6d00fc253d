/*
 * Holds one shared SNMP agent, created on first use of the class, accepting data, active and set
 * to SNMP v2c.
 */
using System.IO.Ports;

namespace SelveLix.Sensors.Temperature
{
    internal static class SnmpController
    {
        public static nsoftware.IPWorksSSNMP.Snmpagent Agent;

        static SnmpController()
        {
            Agent = new nsoftware.IPWorksSSNMP.Snmpagent();
            Agent.AcceptData = true;
            Agent.Active = true;
            Agent.SNMPVersion = nsoftware.IPWorksSSNMP.SnmpagentSNMPVersions.snmpverV2c;
        }
    }
}
