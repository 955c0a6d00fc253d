/*
 * Reads registry values. ReadCurrentUserValue returns a named value under HKEY_CURRENT_USER as
 * text, and IsDaylightTimeDisabled reports whether the machine's time-zone key holds
 * DynamicDaylightTimeDisabled equal to 1.
 */
using System;
using Microsoft.Win32;
using System.ComponentModel.Design;
using nsoftware.Sys.Internal.Public;

namespace XmlEncryption
{
    internal sealed class RegistryReader
    {
    	public static string ReadCurrentUserValue(string keyPath, string valueName)
    	{
    		return ReadValue(Registry.CurrentUser, keyPath, valueName);
    	}
    	private static string ReadValue(RegistryKey root, string keyPath, string valueName)
    	{
    		RegistryKey key = root.OpenSubKey(keyPath);
    		if (key == null)
    		{
    			return string.Empty;
    		}
    		string value;
    		try
    		{
    			// A missing key, a missing value or a failing read each give an empty string; any
    			// other value is turned into text with ToString.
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
    		RegistryKey key = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\TimeZoneInformation");
    		bool disabled = false;
    		if (key != null)
    		{
    			// A missing value reads as 0, which gives false.
    			disabled = ((int)key.GetValue("DynamicDaylightTimeDisabled", 0) == 1);
    			key.Close();
    		}
    		return disabled;
    	}
    }
}
