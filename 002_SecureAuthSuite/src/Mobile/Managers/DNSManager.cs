/*
 * Finds server endpoints by querying DNS SRV records for the "irp" service over TCP under a given
 * domain. It tries the device's own DNS servers first and then two fixed public resolvers.
 * GetServerRecordsIrp walks that resolver list in order and stops at the first resolver that
 * yields any endpoint. GetDnsRecords runs one query against one resolver and turns each SRV target
 * into IP endpoints, and ParseDNSServerAddress screens each resolver string. Failures are logged
 * and become empty lists, so the caller gets an empty list rather than an exception when nothing
 * is found.
 */
using DnsClient;
using Secure.Auth.Suite.Common.Extensions;
using Secure.Auth.Suite.Mobile.Services;
using Secure.Auth.Suite.Mobile.Utils;
using System.Net;

namespace Secure.Auth.Suite.Mobile.Managers
{
    public class DNSManager
    {
        private static readonly NLog.ILogger Log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Gets the server records ip end point for IRP.For the list of given domain suffix
        /// </summary>
        /// <returns>The server records irp.</returns>
        /// <param name="domain">Domain suffix</param>
        public Task<List<IPEndPoint>> GetServerRecordsIrp(string domain)
        {
            // The whole lookup runs synchronously on the caller's thread; the Task returned is
            // already completed.
            Log.Info($"Get server records for {domain}");
            List<string> lstDNS = new List<string>();

            // Android - gets DNS server in use and adds as prefix in lstDNS
            var lstPrefDNS = ServiceHelper.GetService<IDNSService>().GetDnsList();
            // Servers reported by the platform DNS service go first; a null or empty result adds
            // nothing and the public resolvers are still tried.
            if (lstPrefDNS.IsNotNullNorEmpty())
            {
                lstDNS.AddRange(lstPrefDNS);
            }

            // The two public resolvers are always appended last, so they are asked only after
            // every device-supplied server has returned no endpoints.
            lstDNS.Add("8.8.8.8");
            lstDNS.Add("1.1.1.1");

            foreach (var DNSServer in lstDNS)
            {
                // The security argument is passed along but GetDnsRecords does not use it when
                // building the query.
                var dnsRecordList = GetDnsRecords(DNSServer, "irp", "tcp", domain, "sslExplicit");

                if (dnsRecordList.IsNotNullNorEmpty())
                {
                    Log.Info("Found dns record.");
                    return Task.FromResult(dnsRecordList);
                }
            }

            Log.Info("No record found.");
            return Task.FromResult(new List<IPEndPoint>());
        }

        /// <summary>
        /// Queries one resolver for the SRV name built from service, transport and domain, and
        /// turns every SRV answer into endpoints that carry the record's port. An unparsable
        /// resolver address yields an empty list. An exception yields whatever endpoints were added
        /// before it.
        /// </summary>
        private List<IPEndPoint> GetDnsRecords(string dnsServerAddrStr, string service, string transport, string domain, string security)
        {
            var IPEndPointList = new List<IPEndPoint>();
            var dnsServerAddress = ParseDNSServerAddress(dnsServerAddrStr);
            // A resolver string that is not an IP literal is skipped without any query.
            if (dnsServerAddress == null)
            {
                return IPEndPointList;
            }
            try
            {
                // Port 53 is the standard DNS port; the resolver is addressed by IP only.
                IPEndPoint dnsServerEndpoint = new IPEndPoint(dnsServerAddress, 53);
                // UDP only (TCP fallback off), a 15 second timeout, continue on DNS error
                // responses, and an audit trail are set on this one-server client.
                LookupClientOptions lookupOptions = new(dnsServerEndpoint);
                lookupOptions.UseTcpFallback = false;
                lookupOptions.Timeout = TimeSpan.FromSeconds(15);
                lookupOptions.ContinueOnDnsError = true;
                lookupOptions.EnableAuditTrail = true;
                LookupClient lookup = new(lookupOptions);

                // Example: service "irp", transport "tcp", domain "example.com" gives
                // "_irp._tcp.example.com".
                var source = $"_{service}._{transport}.{domain}";

                var srvResult = lookup.Query(source, QueryType.SRV);

                //Finding SRV result
                var srvResourceRec = srvResult.Answers.SrvRecords();

                // No SRV answers leaves the list empty, and the caller moves on to the next
                // resolver.
                if (srvResourceRec.IsNotNullNorEmpty())
                {
                    foreach (var recordItem in srvResourceRec)
                    {
                        var targetHostIpOrName = recordItem.Target.ToString();
                        var port = recordItem.Port;

                        // The trailing dot of a fully qualified target is trimmed only for the IP
                        // test, so a literal target such as "10.0.0.5." still parses.
                        if (IPAddress.TryParse(targetHostIpOrName.TrimEnd('.'), out IPAddress ipaddress))
                        {
                            IPEndPointList.Add(new IPEndPoint(ipaddress, port));
                        }
                        else
                        {
                            // Otherwise the untrimmed name is resolved by the system resolver, not
                            // the DNS server chosen above. Every address returned gets the same
                            // SRV port.
                            var ipAddressArray = Dns.GetHostAddresses(targetHostIpOrName);
                            foreach (var ip in ipAddressArray)
                            {
                                IPEndPointList.Add(new IPEndPoint(ip, port));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catching here keeps one bad server from stopping the loop in
                // GetServerRecordsIrp.
                Log.Warn(ex, $"Exception while querying with DNS server {dnsServerAddrStr}. {ex.Message}");
            }

            Log.Info($"Found {IPEndPointList.Count} end points.");

            return IPEndPointList;
        }

        /// <summary>
        /// Returns null instead of throwing when the string is not an IP literal (for example a
        /// host name). GetDnsRecords treats null as "skip this server".
        /// </summary>
        private IPAddress ParseDNSServerAddress(string dnsServerAddrStr)
        {
            try
            {
                return IPAddress.Parse(dnsServerAddrStr);
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"Unable to parse dns server address to ip address. {dnsServerAddrStr}. {ex.Message}. {ex.InnerException?.Message}");
            }
            return null;
        }

    }
}
