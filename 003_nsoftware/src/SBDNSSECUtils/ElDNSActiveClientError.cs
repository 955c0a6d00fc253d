/*
 * Error raised when a property is changed on an active DNS client, carrying error code 42835.
 */
using SBUtils;
using SBDNSSEC;
using SBDNSCommon;


#pragma warning disable CS0219


namespace SBDNSSECUtils
{
	public class ElDNSActiveClientError : EElDNSClientError
	{
		public ElDNSActiveClientError() : base(42835, "Cannot change a property value on an active DNS client") {}
	}


}
