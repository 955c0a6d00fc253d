namespace Secure.Auth.Suite.Common.Interfaces
{
    /// <summary>
    /// IDeviceAttributes - Device attribute getter interface
    /// </summary>
    public interface IDeviceAttributes
    {
        /// <summary>
        /// ModelName
        /// </summary>
        string ModelName { get; }

        /// <summary>
        /// DeviceName
        /// </summary>
        string DeviceName { get; }

        /// <summary>
        /// MacAddress
        /// </summary>
        string MacAddress { get; }

        /// <summary>
        /// IMEI
        /// </summary>
        string IMEI { get; }

        /// <summary>
        /// AndroidDeviceId
        /// </summary>
        string AndroidDeviceId { get; }

        /// <summary>
        /// OSName
        /// </summary>
        string OSName { get; }

        ///<summary>
        /// OSVersion
        /// </summary>
        string OSVersion { get; }

        /// <summary>
        /// StorageSize
        /// </summary>
        string StorageSize { get; }

        /// <summary>
        /// ManufacturerName
        /// </summary>
        string ManufacturerName { get; }

        /// <summary>
        /// ProcessorDetails
        /// </summary>
        string ProcessorDetails { get; }

        /// <summary>
        /// Secure Storage Support
        /// </summary>
        bool SecureStorageSupport { get; }

        /// <summary>
        /// Domain Joined
        /// </summary>
        bool DomainJoined { get; }

        /// <summary>
        /// VendorDeviceId
        /// </summary>
        string VendorDeviceId { get; }

        /// <summary>
        /// SerialNumber
        /// </summary>
        string SerialNumber { get; }
    }
}
