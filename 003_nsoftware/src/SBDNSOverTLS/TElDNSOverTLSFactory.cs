/*
 * Creates DNS clients that use TLS: each call builds a new TElDNSOverTLSClient and sets its
 * Address to the given server before returning it.
 */
namespace SBDNSOverTLS
{
    #region TElDNSOverTLSFactory
    internal class TElDNSOverTLSFactory : SBDNSSEC.TElDNSClientPoolFactory
    {
        public override SBDNSSEC.TElCustomDNSClient CreateClient(string ServerAddress)
        {
            SBDNSSEC.TElCustomDNSClient client = new TElDNSOverTLSClient();
            client.Address = ServerAddress;
            return client;
        }

        public TElDNSOverTLSFactory()
        {
        }
    }
    #endregion
}
