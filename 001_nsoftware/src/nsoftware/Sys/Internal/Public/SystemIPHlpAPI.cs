using System.Collections;
using NetworkAdapterHelpers;

namespace nsoftware.Sys.Internal.Public {
  /// <summary>The IP helper calls of the core, joined to 021's IpHelperApi (same work under other names).</summary>
  internal static class SystemIPHlpAPI {
    public static NetworkParameters GetNetworkParams() { return IpHelperApi.GetNetworkParameters(); }
    /// <summary>renew true renews the adapter's DHCP lease, false releases it.</summary>
    public static void DHCPReleaseRenew(string adapterName, bool renew) { IpHelperApi.ReleaseOrRenewAdapter(adapterName, !renew); }
    public static void GetAdapterInfo(IList adapters, bool xpMethod) { IpHelperApi.FillAdapterList(adapters, xpMethod); }
    public static string GetMacAddress(string destination, string source) { return IpHelperApi.ResolveMacAddress(destination, source); }
    public static string GetDnsServer() { return IpHelperApi.GetDnsServerAddress(); }
  }
}
