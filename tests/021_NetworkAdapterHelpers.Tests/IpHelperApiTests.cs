using System;
using System.Collections;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using NetworkAdapterHelpers;
using nsoftware.Sys.Internal.Public;
using Xunit;

public class IpHelperApiTests
{
    // The host's DNS servers as System.Net reports them for the loopback interface.
    private static string HostDnsServers()
    {
        NetworkInterface lo = NetworkInterface.GetAllNetworkInterfaces()
            .First(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback);
        return string.Join(" ", lo.GetIPProperties().DnsAddresses
            .Where(a => a.AddressFamily == AddressFamily.InterNetwork));
    }

    // false: adapter addresses records; true: the legacy records, whose per-adapter DNS lookup
    // fails here and falls back to the host-wide servers.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ListsAdaptersWithLoopback(bool xpMethod)
    {
        ArrayList adapters = new ArrayList();
        IpHelperApi.FillAdapterList(adapters, xpMethod);

        AdapterInfo lo = adapters.Cast<AdapterInfo>().Single(a => a.AdapterType == "LOOPBACK");
        Assert.Equal("127.0.0.1", lo.IpAddress);
        Assert.Equal("255.0.0.0", lo.SubnetMask);
        // IPv4 servers only: the legacy path takes the host-wide list, which holds no IPv6 servers.
        Assert.Equal(HostDnsServers(), string.Join(" ", lo.DnsServers.Split(' ').Where(s => s.Length > 0 && !s.Contains(":"))));
    }

    [Fact]
    public void ReadsDnsServers()
    {
        NetworkParameters np = IpHelperApi.GetNetworkParameters();

        Assert.Equal(HostDnsServers(), (np.dnsServer + " " + np.otherDNSServers).Trim());
        Assert.Equal(np.dnsServer, IpHelperApi.GetDnsServerAddress());
        Assert.False(string.IsNullOrEmpty(np.hostName));
    }

    [Fact]
    public void MacLookupWithoutAnswerReportsError()
    {
        // A loopback address with no neighbour entry; nothing leaves this machine.
        CSystemException e = Assert.Throws<CSystemException>(() => IpHelperApi.ResolveMacAddress("127.0.0.254", "127.0.0.1"));
        Assert.Equal(67, e.NativeErrorCode);
    }

    [Fact]
    public void ReleaseOfUnknownAdapterIsRefused()
    {
        Exception e = Assert.Throws<Exception>(() => IpHelperApi.ReleaseOrRenewAdapter("NO-SUCH-ADAPTER", true));
        Assert.Contains("Could not find", e.Message);
    }
}
