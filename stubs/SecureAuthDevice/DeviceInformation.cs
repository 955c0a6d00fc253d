// Stands in for Platforms/Services/DeviceInformation.cs (the Android ID, storage, os.arch, secure storage and MAC address
// of the phone): the same facts of this machine. Its id is /etc/machine-id (the machine name where there is none); it
// has no secure storage.
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using Secure.Auth.Suite.Mobile.Services;

namespace Secure.Auth.Suite.Mobile.Platforms.Services
{
    public class DeviceInformation : IDeviceInformation
    {
        private static string MachineId() =>
            File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;

        public string GetVendorDeviceId() => MachineId();

        public string GetStorageSize()
        {
            long total = new DriveInfo(Path.GetPathRoot(Environment.CurrentDirectory)!).TotalSize;
            return (total / (1024L * 1024 * 1024)) + " GB";
        }

        public string GetProcessorDetails() => RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant();

        public bool GetSecureStorageSupport() => false;

        public string GetSerialNumber() => MachineId();

        public string GetMACAddress()
        {
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n =>
                n.NetworkInterfaceType is NetworkInterfaceType.Wireless80211 or NetworkInterfaceType.Ethernet);
            return nic == null ? string.Empty : BitConverter.ToString(nic.GetPhysicalAddress().GetAddressBytes()).Replace("-", ":");
        }

        public string GetModelName() => DeviceInfo.Model;

        public string GetAndroidDeviceId() => MachineId();
    }
}
