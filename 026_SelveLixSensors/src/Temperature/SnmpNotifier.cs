/*
 * Sends SNMP traps for temperature notifications. The constructor stores the target host, port and
 * community, and it fills a table mapping notification type names to trap identifiers. The notify
 * handler passes the type and data to Notify. Notify looks up the trap, formats the reading and
 * sends everything through the shared SnmpController.Agent.
 */
using System;
using System.Collections;

using nsoftware.IPWorksSSNMP;

using SelveLix.Common;

namespace SelveLix.Sensors.Temperature
{
    public class SnmpNotifier : INotifier
    {
        /// <summary>
        /// Holds exactly four keys: Normal, HighAlarm, LowAlarm and ShuttingDown.
        /// </summary>
        private Hashtable _messages;
        private string _snmpRemote;
        private string _snmpCommunity;
        private int _snmpPort;

        public SnmpNotifier(string snmpRemote, int snmpPort, string snmpCommunity)
        {
            _snmpRemote = snmpRemote;
            _snmpPort = snmpPort;
            _snmpCommunity = snmpCommunity;

            BuildMessages();
        }

        #region INotifier Members

        /// <summary>
        /// data must be a TemperatureData; any other object becomes null, and its first dereference
        /// throws.
        /// </summary>
        public void Notify(string type, Object data)
        {
            TemperatureData temperature = data as TemperatureData;

            // A type missing from the table gives a null trap string, because the Hashtable
            // indexer returns null for an unknown key.
            string trap = _messages[type] as String;
            string port = temperature.Reading.Port;
            // "N2" gives two decimals with group separators from the current culture, for example
            // 1,234.50.
            string output = temperature.TemperatureInConfiguredUnits.ToString("N2");
            string units = temperature.Units;

            Send(SnmpController.Agent, trap, port, output, units);
        }

        protected void Send(Snmpagent agent, string trap, string port, string temperature, string units)
        {
            // The agent is shared, so it is reset first. This keeps settings and objects from an
            // earlier trap out of this one.
            agent.Reset();
            agent.Config("TrapEnterprise=1.3.6.1.4.1.27297");
            agent.Config(String.Format("TrapCommunity={0}", _snmpCommunity));
            agent.Config(String.Format("TrapPort={0}", _snmpPort));

            // The variables are added in a fixed order: a tick value, the trap identifier, port,
            // temperature text, local time of day, and units.
            agent.Objects.Add(new SNMPObject() { Oid="1.3.6.1.2.1.1.3.0", ObjectType=SNMPObjectTypes.stTimetick, Value=System.DateTime.Now.Ticks.ToString() });
            agent.Objects.Add(new SNMPObject() { Oid="1.3.6.1.6.3.1.1.4.1.0", ObjectType=SNMPObjectTypes.stObjectid, Value=trap });
            agent.Objects.Add(new SNMPObject() { Oid="1.3.6.1.4.1.27297.1.1", ObjectType=SNMPObjectTypes.stAsciistring, Value=port });
            agent.Objects.Add(new SNMPObject() { Oid="1.3.6.1.4.1.27297.1.2", ObjectType=SNMPObjectTypes.stAsciistring, Value=temperature });
            agent.Objects.Add(new SNMPObject() { Oid="1.3.6.1.4.1.27297.1.3", ObjectType=SNMPObjectTypes.stAsciistring, Value=System.DateTime.Now.ToLongTimeString() });
            agent.Objects.Add(new SNMPObject() { Oid="1.3.6.1.4.1.27297.1.4", ObjectType=SNMPObjectTypes.stAsciistring, Value=units });

            // The trap goes to the host given to the constructor, using the port and community set
            // above.
            agent.SendTrap(_snmpRemote, trap);
        }

        #endregion

        public void Monitor_TemperatureNotify(object sender, DeviceEventArgs ea)
        {
            // Expects TemperatureNotificationEventArgs; other args become null and throw on
            // e.Type.
            TemperatureNotificationEventArgs e = ea as TemperatureNotificationEventArgs;
            Notify(e.Type, e.Data);
        }

        private void BuildMessages()
        {
            _messages = new Hashtable();
            _messages.Add("Normal", ".1.3.6.1.4.1.27297.0.1");
            _messages.Add("HighAlarm", ".1.3.6.1.4.1.27297.0.2");
            _messages.Add("LowAlarm", ".1.3.6.1.4.1.27297.0.3");
            _messages.Add("ShuttingDown", ".1.3.6.1.4.1.27297.0.4");
        }
    }
}
