using System;
using Microsoft.Win32;
using System.Security.Cryptography.X509Certificates;

namespace XmlEncryption
{
    internal sealed class RegistryHelper
    {

        /// <summary>
        /// Returns a registry value from the Current User's registry as a string
        /// </summary>
        public static string ReadCurrentUserValue(string keyPath, string valueName) => ReadValue(Registry.CurrentUser, keyPath, valueName);
        private static string ReadValue(RegistryKey root, string keyPath, string valueName)
        {
            string path;
            RegistryKey regKey = root.OpenSubKey(keyPath);

            // A missing key yields empty text, the same as a missing value.
            if (regKey == null) return string.Empty;

            try
            {
                // GetValue returns the empty-text default when the value name is absent, so only a
                // read failure reaches the catch. Any stored kind, such as a number or a string
                // array, is turned into text by ToString.
                path = regKey.GetValue(valueName, string.Empty).ToString();
            }
            catch (Exception)
            {
                path = string.Empty;
            }

            return path;
        }

        /// <summary>
        /// Returns a boolean indicating whether Windows is configured to ignore Daylight Savings Time. Uses the currently active control set in the registry.
        /// </summary>
        public static bool IsDaylightTimeDisabled()
        {
            RegistryKey k = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\TimeZoneInformation");
            bool returnVal = false;

            if (k != null)
            {
                // The cast assumes a DWORD; a value of any other kind makes the cast throw. Any
                // number other than 1, or a missing value, counts as not disabled.
                returnVal = (int)k.GetValue("DynamicDaylightTimeDisabled", 0) == 1;
                k.Close();
            }

            return returnVal;
        }
    }
}
