using Microsoft.Win32;
using System;
namespace NamedPipes
{
    internal class RegistryHelper
    {
        public static string ReadCurrentUserValue(string subKeyName, string valueName)
        {
            return ReadValue(Registry.CurrentUser, subKeyName, valueName);
        }

        private static string ReadValue(RegistryKey root, string subKeyName, string valueName)
        {
            // An absent subkey returns null here rather than throwing; that case maps to the empty
            // string below.
            RegistryKey key = root.OpenSubKey(subKeyName);
            if (key == null)
            {
                return string.Empty;
            }
            string value;
            try
            {
                // A missing value yields the empty-string default, and any read failure also ends
                // as an empty string, so callers never see null.
                value = key.GetValue(valueName, string.Empty).ToString();
            }
            catch (Exception)
            {
                value = string.Empty;
            }
            return value;
        }

        public static bool IsDaylightTimeDisabled()
        {
            // A missing key leaves the result false.
            var key = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\TimeZoneInformation");
            bool disabled = false;
            if (key != null)
            {
                // Only a stored value of exactly 1 counts as disabled; an absent value defaults to
                // 0, meaning not disabled.
                disabled = ((int)key.GetValue("DynamicDaylightTimeDisabled", 0)) == 1;
                key.Close();
            }
            return disabled;
        }
    }
}
