/*
 * String names for device attributes, grouped as general device details followed by smart card and
 * reader details. Because they are const, each value is copied into every use at compile time, so
 * changing one text changes every name built from it.
 */
namespace Secure.Auth.Suite.Common.Utils
{
    internal static class AttributeConstants
    {
        /// <summary>
        /// These thirteen names line up with the IDeviceAttributes properties, from ModelName
        /// through SerialNumber, except AndroidDeviceId, which has no entry here.
        /// </summary>
        internal const string ATTR_MODELNAME            = "Model Name";
        internal const string ATTR_DEVICENAME           = "Device Name";
        internal const string ATTR_MAC                  = "MAC Address";
        internal const string ATTR_IMEI                 = "IMEI";
        internal const string ATTR_OSNAME               = "OS Name";
        internal const string ATTR_OSVERSION            = "OS Version";
        internal const string ATTR_STORAGESIZE          = "Storage Size";
        internal const string ATTR_MANUFACTURERNAME     = "Manufacturer Name";
        internal const string ATTR_PROCESSORDETAILS     = "Processor Details";
        internal const string ATTR_SECURESTORAGESUPPORT = "Secure Storage Support";
        internal const string ATTR_DOMAINJOINED         = "Domain Joined";
        internal const string ATTR_VENDORDEVICEID       = "Vendor Device Id";
        internal const string ATTR_SERIALNUMBER         = "Serial Number";
        /// <summary>
        /// The ATR, reader, friendly name, system name, vendor, device type and smart card entries
        /// describe a smart card and its reader rather than the device itself.
        /// </summary>
        internal const string ATTR_ATRSTRING            = "ATR String";
        internal const string ATTR_READER               = "Reader Name";
        internal const string ATTR_FRIENDLYNAME         = "Friendly Name";
        internal const string ATTR_SYSTEMNAME           = "System Name";
        internal const string ATTR_VENDORNAME           = "Vendor Name";
        internal const string ATTR_DEVICETYPE           = "Device Type";
        internal const string ATTR_SMARTCARD            = "Smart Card";
    }
}
