// Minimal declaration: the two record types the SBDNSSECTypes DNS event delegates and SBSocket's resolve event
// name. The first-commit DNSSEC units stay out (no own resolver is built); no members are called.
namespace SBDNSSECTypes
{
	public class TElDNSResourceRecordSet
	{
	}

	public class TElDNSPublicKeyRecord
	{
	}
}
