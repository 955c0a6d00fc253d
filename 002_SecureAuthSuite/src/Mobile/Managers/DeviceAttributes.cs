/*
 * Collects a fixed snapshot of device identity and platform details once per process and exposes
 * it through read-only properties. The lazily created singleton takes most values from the
 * platform IDeviceInformation service and the rest from MAUI DeviceInfo, all inside its
 * constructor. Later changes on the device are not reflected.
 */
using System;
using NLog.Targets;
using Secure.Auth.Suite.Common.Interfaces;
using Secure.Auth.Suite.Mobile.Services;
using Secure.Auth.Suite.Mobile.Utils;
using static Microsoft.Maui.ApplicationModel.Permissions;
using static Secure.Auth.Suite.Mobile.Services.IDeviceInformation;

namespace Secure.Auth.Suite.Mobile.Managers
{
    /// <summary>
    /// Device Attributes are for 
    /// 1. renewal, enrollment and authentication request to server
    /// 2. HBC request to server. 
    /// </summary>
    public class DeviceAttributes: IDeviceAttributes
    {
        /// <summary>
        /// Every property has a private setter and is filled once in the constructor, so each value
        /// is as it was when Instance was first read.
        /// </summary>
        public string ModelName { get; private set; }

        public string DeviceName { get; private set; }

        public string MacAddress { get; private set; }

        public string IMEI { get; private set; }

        public string AndroidDeviceId { get; private set; }

        public string OSName { get; private set; }

        public string OSVersion { get; private set; }

        public string StorageSize { get; private set; }

        public string ManufacturerName { get; private set; }

        public string ProcessorDetails { get; private set; }

        public bool SecureStorageSupport { get; private set; }

        public bool DomainJoined { get; private set; }

        public string VendorDeviceId { get; private set; }

        public string SerialNumber { get; private set; }

        /// <summary>
        /// Lazy&lt;T&gt; defaults to thread-safe creation, so the constructor runs at most once
        /// even when Instance is first read from several threads at the same time.
        /// </summary>
        private static readonly Lazy<DeviceAttributes> lazy = new(() => new DeviceAttributes());

        public static DeviceAttributes Instance => lazy.Value;

        /// <summary>
        /// Field initializers run before the constructor body, so the service is resolved before
        /// any property is filled.
        /// </summary>
        private IDeviceInformation _devService = ServiceHelper.GetService<IDeviceInformation>();
        private DeviceAttributes()
        {
            ModelName = _devService.GetModelName();
            DeviceName = Microsoft.Maui.Devices.DeviceInfo.Name;
            MacAddress = _devService.GetMACAddress();
            // IMEI is always empty and DomainJoined always false in this class, whatever the
            // device reports.
            IMEI = "";
            AndroidDeviceId = _devService.GetAndroidDeviceId();
            OSName = Microsoft.Maui.Devices.DeviceInfo.Platform.ToString();
            OSVersion = Microsoft.Maui.Devices.DeviceInfo.VersionString;
            // StorageSize is kept as the text form of whatever value the service returns.
            StorageSize = _devService.GetStorageSize().ToString();
            ManufacturerName = Microsoft.Maui.Devices.DeviceInfo.Manufacturer;
            ProcessorDetails = _devService.GetProcessorDetails();
            SecureStorageSupport = _devService.GetSecureStorageSupport();
            DomainJoined = false;
            VendorDeviceId = _devService.GetVendorDeviceId();
            // A null serial number becomes an empty string, so consumers never see null here.
            SerialNumber = _devService.GetSerialNumber() ?? "";
        }

    }
}
