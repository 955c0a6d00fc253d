/*
 * Controls the background Windows service by name through ServiceController. IsRunning refreshes
 * and reports the status, or gives null when the status cannot be read. Flip starts a stopped
 * service or stops a running one, then waits up to 30 seconds for the new state. Restart combines
 * the two.
 */
using System.ServiceProcess;

namespace SelveLix.Console.Utility
{
    /// <summary>
    /// Wrapper for ServiceController which interacts with Windows services.
    /// </summary>
    internal class ServiceWrapper
    {
        /// <summary>
        /// Background service.
        /// </summary>
        private ServiceController _sc;

        /// <summary>
        /// Creates instance of SelveLix background service.
        /// </summary>
        public ServiceWrapper()
        {
            _sc = new ServiceController("Temperature@lert Monitoring Service");
        }

        public bool? IsRunning
        {
            get 
            {
                bool? isRunning = null;
                try
                {
                    _sc.Refresh();
                    // Any state other than Running, including start or stop pending and paused,
                    // counts as false.
                    isRunning = (_sc.Status == ServiceControllerStatus.Running) ? true : false;
                }
                catch { }
                // Null means the status query threw, for example when no service of that name is
                // installed.
                return isRunning; 
            }
        }

        /// <summary>
        /// Flips the state of the service.
        /// </summary>
        public void Flip()
        {
            ServiceControllerStatus? start = null;

            this._sc.Refresh();
            // Pending or paused states match no case, so nothing is started or stopped and no wait
            // happens.
            switch (this._sc.Status)
            {
                case ServiceControllerStatus.Stopped:
                    start = ServiceControllerStatus.Running;
                    _sc.Start();
                    break;
                case ServiceControllerStatus.Running:
                    start = ServiceControllerStatus.Stopped;
                    _sc.Stop();
                    break;
            }

            if (start.HasValue)
            {
                var fTimeout = new System.TimeSpan(0, 0, 30); // 30s
                // WaitForStatus throws a System.ServiceProcess.TimeoutException if the state is
                // not reached within the timeout.
                _sc.WaitForStatus((ServiceControllerStatus)start,
                    fTimeout);
            }
        }

        public void Restart()
        {
            bool? start = this.IsRunning;
            if (start.HasValue)
            {
                // A running service is flipped twice, stopping and then starting it. A stopped one
                // is flipped once, so Restart also starts it. A paused service reads as not
                // running and Flip ignores it, so it is left alone.
                if (this.IsRunning.Value)
                {
                    this.Flip();
                }
                this.Flip();
            }
        }
    }
}
