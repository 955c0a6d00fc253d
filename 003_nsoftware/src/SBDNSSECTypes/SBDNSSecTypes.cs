using static SBDNSSECConsts.__Global;

namespace SBDNSSECTypes
{
	/// <summary>
	/// Maps enum members to same-named constants so callers can use them unqualified through a
	/// static import, and holds the verification flags, bit masks and the result mapping.
	/// </summary>
	public class __Global {
		
		/*
		* Message type. Specifies whether this message is a query or a response.
		*/
		
		// specifies a query
		public const TSBDNSMessageType dnsQuery = TSBDNSMessageType.dnsQuery;
		// specifies a response
		public const TSBDNSMessageType dnsResponse = TSBDNSMessageType.dnsResponse;
		
		/*
		* Operation code. Specifies the kind of the query in this message.
		*/
		
		// an unknown operation code
		public const TSBDNSOperationCode dnsUnknownOperation = TSBDNSOperationCode.dnsUnknownOperation;
		// specifies a standard query
		public const TSBDNSOperationCode dnsStandardQuery = TSBDNSOperationCode.dnsStandardQuery;
		// specifies a reverse query
		public const TSBDNSOperationCode dnsInverseQuery = TSBDNSOperationCode.dnsInverseQuery;
		// specifies a server status request
		public const TSBDNSOperationCode dnsStatusRequest = TSBDNSOperationCode.dnsStatusRequest;
		// specifies a notification
		public const TSBDNSOperationCode dnsNotification = TSBDNSOperationCode.dnsNotification;
		// specifies a zone update requesting 
		public const TSBDNSOperationCode dnsUpdate = TSBDNSOperationCode.dnsUpdate;
		
		/*
		* Response code. Set as part of responses.
		*/
		
		// unknown code
		public const TSBDNSResponseCode dnsUnknownResponse = TSBDNSResponseCode.dnsUnknownResponse;
		// 000 - no error
		public const TSBDNSResponseCode dnsNoError = TSBDNSResponseCode.dnsNoError;
		// 001 - format error - server was unable to interpret the query
		public const TSBDNSResponseCode dnsInvalidRequest = TSBDNSResponseCode.dnsInvalidRequest;
		// 010 - server failure - prevented due to some server problem
		public const TSBDNSResponseCode dnsServerError = TSBDNSResponseCode.dnsServerError;
		// 011 - name error - specified domain name does not exist
		public const TSBDNSResponseCode dnsNameError = TSBDNSResponseCode.dnsNameError;
		// 100 - not implemented - requested by this server
		public const TSBDNSResponseCode dnsNotImplemented = TSBDNSResponseCode.dnsNotImplemented;
		// 101 - query refused due to policy reasons
		public const TSBDNSResponseCode dnsQueryRefused = TSBDNSResponseCode.dnsQueryRefused;
		// 110 - name exists..
		public const TSBDNSResponseCode dnsNameExists = TSBDNSResponseCode.dnsNameExists;
		// rrset exists
		public const TSBDNSResponseCode dnsRRSetExists = TSBDNSResponseCode.dnsRRSetExists;
		// rrset does not exist
		public const TSBDNSResponseCode dnsRRSetNotExists = TSBDNSResponseCode.dnsRRSetNotExists;
		// server not authoritative for zone
		public const TSBDNSResponseCode dnsNotAuthoritative = TSBDNSResponseCode.dnsNotAuthoritative;
		// name not in zone
		public const TSBDNSResponseCode dnsNotInZone = TSBDNSResponseCode.dnsNotInZone;
		// bad extension's mechanizm version
		public const TSBDNSResponseCode dnsInvalidVersion = TSBDNSResponseCode.dnsInvalidVersion;
		// signature check failed
		public const TSBDNSResponseCode dnsSignatureFailure = TSBDNSResponseCode.dnsSignatureFailure;
		// key ID not recognized
		public const TSBDNSResponseCode dnsKeyNotRecognized = TSBDNSResponseCode.dnsKeyNotRecognized;
		// signature out of time window
		public const TSBDNSResponseCode dnsSignatureTimeout = TSBDNSResponseCode.dnsSignatureTimeout;
		// bad GSS-TSIG mode
		public const TSBDNSResponseCode dnsInvalidKeyMode = TSBDNSResponseCode.dnsInvalidKeyMode;
		// duplicate key name
		public const TSBDNSResponseCode dnsDuplicateKeyName = TSBDNSResponseCode.dnsDuplicateKeyName;
		// algorithm not supported
		public const TSBDNSResponseCode dnsAlgorithmNotSupported = TSBDNSResponseCode.dnsAlgorithmNotSupported;
		// bad truncation
		public const TSBDNSResponseCode dnsBadTruncation = TSBDNSResponseCode.dnsBadTruncation;
		// Reserved for private use
		public const TSBDNSResponseCode dnsPrivate = TSBDNSResponseCode.dnsPrivate;
		
		/*
		* Resource types
		*/
		
		public const TSBDNSResourceType dnsUnknownResource = TSBDNSResourceType.dnsUnknownResource;
		// IPv4 address
		public const TSBDNSResourceType dnsIPv4Address = TSBDNSResourceType.dnsIPv4Address;
		// authoritative name server
		public const TSBDNSResourceType dnsNameServer = TSBDNSResourceType.dnsNameServer;
		// canonical name for an alias
		public const TSBDNSResourceType dnsCanonicalName = TSBDNSResourceType.dnsCanonicalName;
		// marks the start of a zone of authority
		public const TSBDNSResourceType dnsStartOfAuthority = TSBDNSResourceType.dnsStartOfAuthority;
		// a well known service description
		public const TSBDNSResourceType dnsWellKnownService = TSBDNSResourceType.dnsWellKnownService;
		// domain name pointer (reverse DNS)
		public const TSBDNSResourceType dnsDomainNamePointer = TSBDNSResourceType.dnsDomainNamePointer;
		// host information
		public const TSBDNSResourceType dnsHostInfo = TSBDNSResourceType.dnsHostInfo;
		// mailbox or mail list information
		public const TSBDNSResourceType dnsMailInfo = TSBDNSResourceType.dnsMailInfo;
		// mail exchange 
		public const TSBDNSResourceType dnsMailExchange = TSBDNSResourceType.dnsMailExchange;
		// text strings
		public const TSBDNSResourceType dnsTextStrings = TSBDNSResourceType.dnsTextStrings;
		// IPv6 address
		public const TSBDNSResourceType dnsIPv6Address = TSBDNSResourceType.dnsIPv6Address;
		// Server Location (e.g. domain controllers)
		public const TSBDNSResourceType dnsServiceLocation = TSBDNSResourceType.dnsServiceLocation;
		// Extensions
		public const TSBDNSResourceType dnsExtensions = TSBDNSResourceType.dnsExtensions;
		// Delegation Signer which authenticate a child zone under a parent zone 
		public const TSBDNSResourceType dnsDelegationSigner = TSBDNSResourceType.dnsDelegationSigner;
		// Resource record signature which is  digital signatures used to authenticate Resource Records
		public const TSBDNSResourceType dnsSignature = TSBDNSResourceType.dnsSignature;
		// Next secure
		public const TSBDNSResourceType dnsNextSecure = TSBDNSResourceType.dnsNextSecure;
		// Public key which is  public keys associated with Domain Name System Security Extensions (DNSSEC)
		public const TSBDNSResourceType dnsPublicKey = TSBDNSResourceType.dnsPublicKey;
		// Next secure 3
		public const TSBDNSResourceType dnsNextSecure3 = TSBDNSResourceType.dnsNextSecure3;
		// Next secure 3 param
		public const TSBDNSResourceType dnsNextSecure3Param = TSBDNSResourceType.dnsNextSecure3Param;
		// match any query
		public const TSBDNSResourceType dnsAll = TSBDNSResourceType.dnsAll;

		
		/*
		* DNS-over-TLS policy
		*/
		
		// Do not use DNS-over-TLS
		public const TSBDNSOverTLSPolicy dotDontUse = TSBDNSOverTLSPolicy.dotDontUse;
		// There is a Do53 failover, but first try to find a server with DoT support if given
		public const TSBDNSOverTLSPolicy dotPrefer = TSBDNSOverTLSPolicy.dotPrefer;
		// Do not go if a server with DoT support not returned
		public const TSBDNSOverTLSPolicy dotEnforce = TSBDNSOverTLSPolicy.dotEnforce;
		
		/*
		* Verification results
		*/
		
		// Verification is inconclusive because of the insecure part of the delegation tree
		public const byte dnsInsecure = 1;
		// Verification endedwith an indeterminate result
		public const byte dnsIndeterminate = 2;
		// Verification result is Bogus, meaning, message is tampered with
		public const byte dnsBogus = 4;
		// Message is "known good", DNSSEC chain of trust is valid
		public const byte dnsSecure = 8;

		/// <summary>
		/// Bits[i] is the mask for bit i counted from the most significant bit of a byte, e.g.
		/// Bits[0] = 0x80 and Bits[7] = 0x01; the index must be 0..7.
		/// </summary>
		internal static readonly byte[] Bits = { 0x80, 0x40, 0x20, 0x10, 0x08, 0x04, 0x02, 0x01 };
		
		/// <summary>
		/// Each entry is the complement of the matching Bits entry, e.g. NotBits[0] = 0x7F = ~0x80,
		/// so ANDing with it clears that one bit; the two tables must stay in the same order.
		/// </summary>
		internal static readonly byte[] NotBits = { 0x7F, 0xBF, 0xDF, 0xEF, 0xF7, 0xFB, 0xFD, 0xFE };
		
		/// <summary>
		/// Turns a signature check outcome into an SB_DNS_VERIFY code so the outcome can be
		/// reported with the other verification statuses.
		/// </summary>
		internal static int VerificationResultToDnsVerifyResult(SBPublicKeyCrypto.TSBPublicKeyVerificationResult Res) {
			// Starting at 0 means any outcome not listed in the switch returns
			// SB_DNS_VERIFY_SUCCESS, the same as vrGood.
			int result = 0;
			
			switch(Res)
			{
				case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.vrGood:
					result = SB_DNS_VERIFY_SUCCESS;
					break;
				case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.vrBad:
					result = SB_DNS_VERIFY_INVALID_SIGNATURE;
					break;
				// A key that does not fit the signature is reported as an invalid key, kept apart
				// from a signature that simply fails to verify.
				case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.vrIncorrectKey:
					result = SB_DNS_VERIFY_INVALID_KEY;
					break;
				// An error during the check is reported as FAILED, the internal-error status,
				// rather than as an invalid signature.
				case SBPublicKeyCrypto.TSBPublicKeyVerificationResult.vrError:
					result = SB_DNS_VERIFY_FAILED;
					break;
			}
			return result;
		}
	}
	
	public class Unit : __Global {}
}
