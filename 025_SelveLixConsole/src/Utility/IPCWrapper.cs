/*
 * Client-side wrapper around a WCF channel to the ITemperatureIPC contract. The constructor builds
 * a channel, over HTTP when SELVELIX_IPC is set and over a named pipe otherwise, and hooks its
 * Faulted event. Each query first waits on a ManualResetEvent, which the fault handler resets
 * while it aborts and rebuilds the channel. A query returns null when no proxy exists. An
 * EndpointNotFoundException clears the proxy, after which queries return null and IsInitialized
 * reports false.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;

using SelveLix.Common;
using SelveLix.Sensors.Temperature;

namespace SelveLix.Console.Utility
{
    /// <summary>
    /// Wraps IPC calls between GUI and background service.
    /// </summary>
    internal class IPCWrapper : ITemperatureIPC
    {
        /// <summary>
        /// Instance of IPC Channel.
        /// </summary>
        private ITemperatureIPC _proxy;

        /// <summary>
        /// Flag for whether proxy is available.
        /// </summary>
        private ManualResetEvent _resetFlag;

        public IPCWrapper()
        {
            // Created signaled, so queries pass straight through until a fault resets it.
            _resetFlag = new ManualResetEvent(true);
            _proxy = GetProxy();
        }

        public bool IsInitialized
        {
            get
            {
                // False once an unreachable endpoint or a failed rebuild has cleared the proxy.
                bool proxyStatus = (null != _proxy);

                return proxyStatus;
            }
        }

        /// <summary>
        /// Returns most recent data point.
        /// </summary>
        /// <returns></returns>
        public TemperatureStatus GetMostRecent()
        {
            TemperatureStatus status = null;

            try
            {
                // Waits while ProxyServiceFactory_Faulted holds the event reset.
                _resetFlag.WaitOne();
                if (null != _proxy)
                {
                    status = _proxy.GetMostRecent();
                }
            }
            catch (EndpointNotFoundException)
            {
                // The service could not be reached. This call returns null, and clearing the proxy
                // makes later calls return null too. Other exceptions reach the caller.
                _proxy = null;
            }

            return status;
        }

        public Dictionary<DateTime, decimal> GetReadingsSince(int days)
        {
            Dictionary<DateTime, decimal> readings = null;

            try
            {
                _resetFlag.WaitOne();
                if (null != _proxy)
                {
                    readings = _proxy.GetReadingsSince(days);
                }
            }
            catch (EndpointNotFoundException)
            {
                // Same handling as GetMostRecent: a null result and a cleared proxy.
                _proxy = null;
            }

            return readings;
        }

        public Dictionary<DateTime, decimal> GetReadingsInRange(DateTime start, DateTime end)
        {
            Dictionary<DateTime, decimal> readings = null;

            try
            {
                _resetFlag.WaitOne();
                if (null != _proxy)
                {
                    readings = _proxy.GetReadingsInRange(start, end);
                }
            }
            catch (EndpointNotFoundException)
            {
                // Same handling as GetMostRecent: a null result and a cleared proxy.
                _proxy = null;
            }

            return readings;
        }

        /// <summary>
        /// Initializes and returns a new proxy (channel).
        /// </summary>
        /// <returns></returns>
        private ITemperatureIPC GetProxy()
        {
            // Every new channel gets the fault handler, so a rebuilt proxy is itself rebuilt on
            // its next fault.
            var proxy = BuildProxy();
            ((ICommunicationObject)proxy).Faulted += ProxyServiceFactory_Faulted;

            return proxy;
        }

        private ITemperatureIPC BuildProxy()
        {
            // Where the service serves the contract over HTTP at SELVELIX_IPC (Mono), dial it there.
            string standIn = Environment.GetEnvironmentVariable("SELVELIX_IPC");
            // When SELVELIX_IPC holds an address, a BasicHttpBinding channel to it is returned and
            // the named-pipe setup is skipped.
            if (!string.IsNullOrEmpty(standIn)) return ChannelFactory<ITemperatureIPC>.CreateChannel(new BasicHttpBinding(), new EndpointAddress(standIn));
            // Otherwise the address is the fixed pipe base and the instance name joined by a
            // slash.
            var address = new EndpointAddress(string.Format(
                "{0}/{1}", "net.pipe://TA.v4/TA", "TA.Instance"));
            System.ServiceModel.Channels.Binding binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);

            return ChannelFactory<ITemperatureIPC>.CreateChannel(binding, address);
        }

        /// <summary>
        /// Resets proxy if fault occurs.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ProxyServiceFactory_Faulted(object sender, EventArgs e)
        {
            try
            {
                // Resetting first makes queries that arrive during the rebuild wait for the
                // replacement.
                _resetFlag.Reset();

                // Abort the current proxy.
                ICommunicationObject obj = sender as ICommunicationObject;

                // A faulted WCF channel cannot be closed gracefully, so it is aborted.
                obj.Abort();

                // Create a new proxy.
                if (sender is ITemperatureIPC)
                {
                    _proxy = GetProxy();
                }
            }
            catch (Exception ex)
            {
                // If aborting or rebuilding throws, the proxy is cleared and the error is logged,
                // so queries return null.
                _proxy = null;
                ExceptionHandler.Write(ex.ToString());
            }
            finally
            {
                // In finally, so waiting queries are released even when the rebuild failed.
                _resetFlag.Set();
            }
        }
    }
}
