/*
 * Reads registry data: string values under the current user hive, and whether dynamic daylight
 * time is disabled in the local machine's time zone settings.
 */
using System;
using Microsoft.Win32;

namespace AeadCipher
{
    internal class RegistryReader
    {
        public static string ReadUserRegistryValue(string subKeyName, string valueName)
        {
			return ReadValue (Registry.CurrentUser, subKeyName, valueName);
        }

        private static string ReadValue(RegistryKey root, string subKeyName, string valueName)
        {
			RegistryKey key = root.OpenSubKey (subKeyName);
			if (key == null) {
				return string.Empty;
			}
			string valueStr;
			try {
				// A missing key, a missing value or a failed read all give an empty string, so
				// callers cannot tell these cases apart.
				valueStr = key.GetValue (valueName, string.Empty).ToString ();
			} catch (Exception) {
				valueStr = string.Empty;
			}

			return valueStr;
        }

		public static bool IsDaylightTimeDisabled()
		{
			RegistryKey key = Registry.LocalMachine.OpenSubKey ("SYSTEM\\CurrentControlSet\\Control\\TimeZoneInformation");
			bool result = false;
			if (key != null) {
				// A missing value defaults to 0, so only a stored 1 gives true.
				result = (((int)key.GetValue ("DynamicDaylightTimeDisabled", 0)) == 1);
				key.Close ();
			}
			return result;
		}
    }
}
