/*
 * Provides static DNS helpers. One reads name-server settings from a key under HKEY_LOCAL_MACHINE,
 * and the others pass straight through to system DNS helper classes.
 */
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using nsoftware.Sys.Internal.Public;

namespace CertificateTools {
internal class DnsHelper {
	public static string ReadDnsFromRegistry(string keyPath) {
		RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath);
		// Falls back to DhcpNameServer only when NameServer is empty or absent. Both lookups
		// default to the empty string.
		string servers = (string) key.GetValue("NameServer", "");
		if (servers.Length == 0) {
			servers = (string) key.GetValue("DhcpNameServer", "");
		}
		key.Close();
		return servers;
	}

	public static string GetDnsServer() {
		return nsoftware.Sys.Internal.Public.SystemIPHlpAPI.GetDnsServer();
	}

	public static void GetDnsRecords(string name, int recordType, nsoftware.Sys.Internal.Public.CDNSAPIDLL.DNSEntryCallback callback) {
		nsoftware.Sys.Internal.Public.CDNSAPIDLL.GetDNSRecords(name, recordType, callback);
	}

	public static string GetDnsCacheTable(nsoftware.Sys.Internal.Public.CDNSAPIDLL.DNSEntryCallback callback) {
		return nsoftware.Sys.Internal.Public.CDNSAPIDLL.DnsGetCacheDataTable(callback);
	}

	public static bool FlushDnsCache() {
		return nsoftware.Sys.Internal.Public.CDNSAPIDLL.DnsFlushResolverCache();
	}
} // DnsHelper
} // end of namespace CertificateTools
