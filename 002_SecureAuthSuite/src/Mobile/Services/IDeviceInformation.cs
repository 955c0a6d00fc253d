using Secure.Auth.Suite.Common.Interfaces;

namespace Secure.Auth.Suite.Mobile.Services
{
    /// <summary>
    /// Device Information interface
    /// </summary>
    public interface IDeviceInformation
    {
        /// <summary>
        /// GetVendorDeviceId
        /// </summary>
        string GetVendorDeviceId();

        /// <summary>
        /// GetStorageSize
        /// </summary>
        string GetStorageSize();

        /// <summary>
        /// GetProcessorDetails
        /// </summary>
        string GetProcessorDetails();

        /// <summary>
        /// Secure Storage Support
        /// </summary>
        bool GetSecureStorageSupport();

        /// <summary>
        /// GetSerialNumber
        /// </summary>
        string GetSerialNumber();

        /// <summary>
        /// MAC Address
        /// </summary>
        string GetMACAddress();

        /// <summary>
        /// Get Device model name
        /// </summary>
        string GetModelName();

        /// <summary>
        /// This is the Android-specific device ID. Other platforms still have to implement it.
        /// </summary>
        string GetAndroidDeviceId();
    }
}
