/*
 * Supplies Android device facts for IDeviceInformation: identifiers, total storage, CPU
 * architecture, model, a MAC address and whether secure storage works. Each method reads a
 * platform API on its own, with no shared state besides the logger. The three identifier methods
 * all return the same Settings.Secure AndroidId value.
 */
using NLog;
using Secure.Auth.Suite.Mobile.Extensions;
using Secure.Auth.Suite.Mobile.Services;
using System;
using System.Net;
using System.Net.NetworkInformation;
using Android.Provider;
using Microsoft.Maui.Storage;
using Environment = Android.OS.Environment;
using Java.Lang;
using Microsoft.Maui.Devices;



namespace Secure.Auth.Suite.Mobile.Platforms.Services
{
    public class DeviceInformation : IDeviceInformation
    {
        private readonly NLog.ILogger Log = LogManager.GetCurrentClassLogger();

        public string GetVendorDeviceId()
        {
            // Same AndroidId value as GetSerialNumber and GetAndroidDeviceId, so all three return
            // identical strings.
            return Settings.Secure.GetString(global::Android.App.Application.Context.ContentResolver, Settings.Secure.AndroidId);
        }

        public string GetStorageSize()
        {
            // Adds the total space of external storage and of the root directory, not memory
            // despite the ram name, and formats the sum with FormatBytes.
            ulong storage = System.Convert.ToUInt64(Environment.ExternalStorageDirectory.TotalSpace);
            ulong ram = System.Convert.ToUInt64(Environment.RootDirectory.TotalSpace);
            return (storage + ram).FormatBytes();
        }

        public string GetProcessorDetails()
        {
            return JavaSystem.GetProperty(@"os.arch");
        }

        public bool GetSecureStorageSupport()
        {
            // Blocks on the async read. Any failure is logged and reported as false, while a null
            // value read back still counts as support.
            try
            {
                //let exception handler log the expected exception, 
                var val = Task.Run(async () => await SecureStorage.Default.GetAsync("detect_secure_storage")).Result;
                //expect null
                return true;
            }
            catch (System.Exception e)
            {
                //not all devices support secured storage
                Log.Warn(e, "Unable to get secure storage support. " + e.Message);
            }

            return false;
        }

        public string GetSerialNumber()
        {
            return Settings.Secure.GetString(global::Android.App.Application.Context.ContentResolver, Settings.Secure.AndroidId);
        }


        /// <summary>
        /// Retrieves the MAC Address.
        /// </summary>
        /// <returns>The Mac Address.</returns>
        public string GetMACAddress()
        {
            //prepare to leave blank instead of Wifi not enabled. Unlesss connected dot not assume, ipaddress then null
            string macAddrs = string.Empty;
            try
            {
                foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                        || networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                    {
                        // Records the address as dash-separated hex; for example, bytes 0A 1B 2C
                        // 3D 4E 5F become 0A-1B-2C-3D-4E-5F. It stays recorded even without a
                        // break, so the last matching interface wins.
                        macAddrs = BitConverter.ToString(networkInterface.GetPhysicalAddress().GetAddressBytes());
                        var array = Dns.GetHostAddresses(Dns.GetHostName());
                        // An empty host address array throws at index 0, and the catch then
                        // returns the address already recorded.
                        if(array != null && array[0] != null)
                        {
                            break; 
                            //any connection none wireless, or wifi, without being connected could give macaddr, 
                            //e.g. simulator is possibility. on real device looking for ethernet. 
                            //but for wifi if ip not found need to look for others for match
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Log.Warn(e, "Unable to get MAC address. " + e.Message);
            }

            // Dashes become colons, giving 0A:1B:2C:3D:4E:5F. An empty string is returned when no
            // wireless or Ethernet interface was found.
            return macAddrs.Replace("-", ":");
        }

        public string GetModelName()
        {
            return DeviceInfo.Model;
        }


        public string GetAndroidDeviceId()
        {
            return Settings.Secure.GetString(global::Android.App.Application.Context.ContentResolver, Settings.Secure.AndroidId);
        }
    }
}
