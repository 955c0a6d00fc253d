/*
 * DNS client and resolver callbacks: sending, timeout with a ref Wait flag, preparation with
 * server details, request and response.
 */
using SBDNSSECTypes;

namespace SBDNSSEC
{
	public delegate void TSBDNSClientSendingEvent(object Sender, TElDNSMessage Request);
	
	public delegate void TSBDNSClientTimeoutEvent(object Sender, ref bool Wait);

	public delegate void TSBDNSResolverPrepareEvent(object Sender, string ServerName, string ServerAddress, ushort ServerPort, string Criteria, SBDNSSECTypes.TSBDNSResourceType InfoType);

	public delegate void TSBDNSResolverRequestEvent(object Sender, TElDNSMessage Request);

	public delegate void TSBDNSResolverResponseEvent(object Sender, TElDNSMessage Response);

}
