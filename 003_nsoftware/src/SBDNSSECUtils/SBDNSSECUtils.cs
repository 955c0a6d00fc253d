/*
 * Declares a DNSSEC unit class that adds nothing to its base, and a DNSSEC error exposing a
 * read-only byte status.
 */
using SBUtils;
using SBDNSSECTypes;
using SBDNS;
using SBDNSSECUtils;
using SBDateUtils;
using SBDNSCommon;
using SBDNSMessages;
using SBDNSQueries;
using SBDNSTypes;
using SBDNSUtils;

namespace SBDNSSECUtils
{
public class Unit : __Global
{
}

public class EElDNSSECSecurityFailureError : EElDNSSECError
{
	protected internal byte FStatus;

	public byte Status
	{
		get { return FStatus; }
	}
}

}
