/*
 * Reads values from the Windows registry and returns a default instead of failing when a key is
 * missing.
 */
using System;
using Microsoft.Win32;

namespace CertificateTools {
internal class RegistryHelper {
	public static string ReadUserRegistryValue(string keyPath, string valueName) {
		return GetUserDataValue(Registry.CurrentUser, keyPath, valueName);
	}

	private static string GetUserDataValue(RegistryKey root, string keyPath, string valueName) {
		RegistryKey subKey = root.OpenSubKey(keyPath);
		if (subKey == null) {
			return string.Empty;
		}
		string oStringValue;
		try {
			// Any value type is turned into text with ToString. An exception while reading yields
			// an empty string.
			oStringValue = subKey.GetValue(valueName, string.Empty).ToString();
		} catch (Exception ) {
			oStringValue = string.Empty;
		}
		return oStringValue;
	}

	public static bool IsDaylightTimeDisabled() {
		RegistryKey timeZoneKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\TimeZoneInformation");
		bool isDisabled = false;

		if (timeZoneKey != null) {
			// True only when the value is exactly 1. A missing key or value gives false.
			isDisabled = (int) timeZoneKey.GetValue("DynamicDaylightTimeDisabled", 0) == 1;
			timeZoneKey.Close();
		}

		return isDisabled;
	}
} // RegistryHelper
} // end of namespace CertificateTools
