using System.Net;
using Microsoft.Extensions.DependencyInjection;
using Secure.Auth.Suite.Mobile.Managers;
using Secure.Auth.Suite.Mobile.Services;
using Secure.Auth.Suite.Mobile.Utils;
using Xunit;

namespace SecureAuthSuite.Tests
{
    /// <summary>The device's DNS servers as the platform service would give them.</summary>
    internal sealed class DeviceDns : IDNSService
    {
        public static List<string> Servers = new() { "127.0.0.1" };
        public List<string> GetDnsList() => new(Servers);
    }

    [Collection("app")]
    public class DnsLookupTests
    {
        [Fact]
        public async Task Finds_the_irp_server_by_its_srv_record()
        {
            using var dns = new DnsStandIn();
            dns.AddSrv("_irp._tcp.corp.test", "127.0.0.1", 4404);
            AppHost.Start();

            List<IPEndPoint> found = await new DNSManager().GetServerRecordsIrp("corp.test");

            Assert.Equal(new IPEndPoint(IPAddress.Loopback, 4404), Assert.Single(found));
        }

        [Fact]
        public async Task Skips_a_dns_server_entry_that_is_no_address()
        {
            using var dns = new DnsStandIn();
            dns.AddSrv("_irp._tcp.corp.test", "127.0.0.1", 4405);
            AppHost.Start();
            DeviceDns.Servers = new() { "resolver.invalid", "127.0.0.1" };
            try
            {
                List<IPEndPoint> found = await new DNSManager().GetServerRecordsIrp("corp.test");
                Assert.Equal(4405, Assert.Single(found).Port);
                Assert.Equal(1, dns.Queries);
            }
            finally { DeviceDns.Servers = new() { "127.0.0.1" }; }
        }
    }
}
