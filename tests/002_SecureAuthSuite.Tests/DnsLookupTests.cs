using System.Net;
using Secure.Auth.Suite.Mobile.Managers;
using DnsServer;
using Xunit;

namespace SecureAuthSuite.Tests
{
    [Collection("app")]
    public class DnsLookupTests
    {
        [Fact]
        public async Task Finds_the_irp_server_by_its_srv_record()
        {
            using var dns = new DnsStandIn(AppHost.DnsPort);
            dns.AddSrv("_irp._tcp.corp.test", "127.0.0.1", 4404);
            AppHost.Start();

            List<IPEndPoint> found = await new DNSManager().GetServerRecordsIrp("corp.test");

            Assert.Equal(new IPEndPoint(IPAddress.Loopback, 4404), Assert.Single(found));
        }

        [Fact]
        public async Task Skips_a_dns_server_entry_that_is_no_address()
        {
            using var dns = new DnsStandIn(AppHost.DnsPort);
            dns.AddSrv("_irp._tcp.corp.test", "127.0.0.1", 4405);
            AppHost.Start();
            Environment.SetEnvironmentVariable("SECUREAUTH_DNS_SERVERS", "resolver.invalid 127.0.0.1");
            try
            {
                List<IPEndPoint> found = await new DNSManager().GetServerRecordsIrp("corp.test");
                Assert.Equal(4405, Assert.Single(found).Port);
                Assert.Equal(1, dns.Queries);
            }
            finally { Environment.SetEnvironmentVariable("SECUREAUTH_DNS_SERVERS", "127.0.0.1"); }
        }
    }
}
