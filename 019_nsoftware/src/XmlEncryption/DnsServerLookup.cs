/*
 * Reads DNS settings from the Windows registry under HKEY_LOCAL_MACHINE, asks SystemIPHlpAPI for
 * the system server, and passes record queries with their callback to CDNSAPIDLL.
 */
using System.ComponentModel.Design;
using nsoftware.Sys.Internal.Public;
using Win32 = Microsoft.Win32;
using Runtime = System.Runtime;

namespace XmlEncryption
{
    internal sealed class DnsServerLookup
    {
    	public static string GetRegistryDnsServer(string keyPath)
    	{
    		Win32.RegistryKey key = Win32.Registry.LocalMachine.OpenSubKey(keyPath);
    		if (key == null)
    		{
    			return "";
    		}
    		// NameServer wins; DhcpNameServer is read only when NameServer is absent or empty, and
    		// a missing key gives an empty string.
    		string servers = (string)key.GetValue("NameServer", "");
    		if (servers.Length == 0)
    		{
    			servers = (string)key.GetValue("DhcpNameServer", "");
    		}
    		key.Close();
    		return servers;
    	}
        public static string GetSystemDnsServer()
        {
            return SystemIPHlpAPI.GetDnsServer();
        }
    	public static void QueryDnsRecords(string name, int recordType, CDNSAPIDLL.DNSEntryCallback callback)
    	{
    		CDNSAPIDLL.GetDNSRecords(name, recordType, callback);
    	}
    }
}
