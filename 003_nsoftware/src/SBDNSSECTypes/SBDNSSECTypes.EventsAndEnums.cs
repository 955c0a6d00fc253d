/*
 * DNS error, key-needed and key-validate callbacks, where the handler returns Key and ReleaseKey,
 * or Valid, through ref, and enums for message type, operation code and DNS-over-TLS policy.
 */
using SBX509;
using SBCustomCertStorage;

namespace SBDNSSECTypes
{
	public delegate void TSBDNSErrorEvent(object Sender, string Server, int ErrorCode, string ErrorMessage);

	public delegate void TSBDNSKeyNeededEvent(object Sender, string Owner, ushort KeyTag, byte Algorithm, ref SBDNSSECTypes.TElDNSPublicKeyRecord Key, ref bool ReleaseKey);

	public delegate void TSBDNSKeyValidateEvent(object Sender, TElDNSPublicKeyRecord Key, ref bool Valid);

	public enum TSBDNSMessageType
	{
		dnsQuery = 0,
		dnsResponse = 1
	}

	public enum TSBDNSOperationCode
	{
		dnsUnknownOperation = 0,
		dnsStandardQuery = 1,
		dnsInverseQuery = 2,
		dnsStatusRequest = 3,
		dnsNotification = 4,
		dnsUpdate = 5
	}

	/// <summary>
	/// From zero to two: never use DNS over TLS, prefer it, or enforce it.
	/// </summary>
	public enum TSBDNSOverTLSPolicy
	{
		dotDontUse = 0,
		dotPrefer = 1,
		dotEnforce = 2
	}
}
