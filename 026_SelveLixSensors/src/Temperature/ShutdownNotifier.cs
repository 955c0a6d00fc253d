/*
 * Sends one email with a fixed shutdown subject built from the configured prefix when its handler
 * runs; the inherited Notify is a no-op.
 */
using System.IO.Ports;
using SelveLix.Common;

namespace SelveLix.Sensors.Temperature
{
    public class ShutdownNotifier : BaseEmailNotifier
    {
        private string _shutdownSubject;

        public ShutdownNotifier(string subjectPrefix)
        {
            _shutdownSubject = string.Format("{0} -- Shutting down monitoring server --", subjectPrefix);
        }

        public override void Notify(string type, object data)
        {
            // noop because these aren't temperature messages.
        }

        public void Monitor_TemperatureNotify(object sender, DeviceEventArgs ea)
        {
            try
            {
                // The body is empty, and any send failure is swallowed without logging.
                Send(string.Empty, _shutdownSubject);
            }
            catch { }
        }
    }
}
