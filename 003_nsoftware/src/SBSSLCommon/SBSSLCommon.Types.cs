// Absent from the first commit: the SBSSLCommon types the unit's extension classes name, written from
// those callers (only the members they use).
using SBBaseClasses;

namespace SBSSLCommon
{
	// The TLS 1.3 message an extension is carried in (the extensions' GetTLS13Disposition).
	public enum TSBSSLExtensionDisposition { tedUnknown, tedClientHello, tedServerHello, tedEncryptedExtensions, tedCertificate, tedCertificateRequest }

	// RFC 6066 server_name name type: host_name is 0 on the wire.
	public enum TSBSSLServerNameType { ntHostName }

	// RFC 6066 max_fragment_length: codes 1..4 (the extension maps them by name).
	public enum TSBSSLFragmentLength { flUnknown, fl512, fl1024, fl2048, fl4096 }

	// RFC 6066 status_request / RFC 6961 status_request_v2 types, and the TLS 1.3 form of the response.
	public enum TSBCertificateStatusType { cstUnknown, cstOCSP, cstMultiOCSP, cstTLS13Response }

	// RFC 6066 client_certificate_url chain type: individual_certs (0).
	public enum TSBCertChainType { cctIndividualCerts }

	// RFC 5246 HashAlgorithm codes (the certificate hash types extension casts them to bytes).
	public enum THashAlgorithm { haNone, haMD5, haSHA1, haSHA224, haSHA256, haSHA384, haSHA512 }

	// RFC 6520 HeartbeatMode.
	public enum THeartbeatMode { hmPeerAllowedToSend = 1, hmPeerNotAllowedToSend = 2 }

	// The trusted CA identifier kinds the trusted_ca_keys extension writes (it maps each to its wire id itself).
	public enum ITrustAnchorChoice { anchorMinimal, anchorSha1Hash, anchorSubject, anchorSha256Hash }

	public class EElSSLError : ESecureBlackboxError
	{
		public EElSSLError(string AMessage) : base(AMessage) { }
		public EElSSLError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}

	/// <summary>A key_share entry (RFC 8446 4.2.8): the named group and the key exchange value.</summary>
	public class TElSSLKeyShare : TSBDisposableBase
	{
		public int NamedGroup;
		public byte[] Share;

		/// <summary>KeyShareEntry: group (2 bytes), a 2-byte length, the value.</summary>
		public byte[] EncodeForExtension()
		{
			int L = Share == null ? 0 : Share.Length;
			return SBBufferUtils.__Global.SBConcatArrays(new byte[] { (byte)(NamedGroup >> 8), (byte)NamedGroup, (byte)(L >> 8), (byte)L }, Share);
		}
	}

	/// <summary>An OCSP status request (RFC 6066 8): responder ids and the request extensions.</summary>
	public class TElSSLOCSPStatusRequest : TSBDisposableBase
	{
		internal SBLists.TElByteArrayList FResponderIDs = new SBLists.TElByteArrayList();
		internal byte[] FExtensions;

		public int ResponderIDCount
		{
			get { return FResponderIDs.Count; }
			set
			{
				while (FResponderIDs.Count > value)
					FResponderIDs.Delete(FResponderIDs.Count - 1);
				while (FResponderIDs.Count < value)
					FResponderIDs.Add(new byte[0]);
			}
		}

		public byte[] this[int Index]
		{
			get { return FResponderIDs[Index]; }
			set { FResponderIDs[Index] = SBBufferUtils.__Global.CloneArray(value); }
		}

		public byte[] Extensions
		{
			get { return FExtensions; }
			set { FExtensions = SBBufferUtils.__Global.CloneArray(value); }
		}
	}

	/// <summary>A trusted CA entry of trusted_ca_keys (RFC 6066 6).</summary>
	public class TElSSLTrustedCA : TSBDisposableBase
	{
		internal ITrustAnchorChoice FIdentifierType;
		internal SBRDN.TElRelativeDistinguishedName FRDN = new SBRDN.TElRelativeDistinguishedName();
		public byte[] Value;

		public ITrustAnchorChoice IdentifierType
		{
			get { return FIdentifierType; }
			set { FIdentifierType = value; }
		}

		public SBRDN.TElRelativeDistinguishedName RDN
		{
			get { return FRDN; }
		}
	}

	/// <summary>A pre_shared_key identity (RFC 8446 4.2.11) with the key and binder the handshake computes.</summary>
	public class TElSSLPSKIdentity : TSBDisposableBase
	{
		public byte[] Identity;
		public byte[] PreSharedKey;
		internal byte[] FBinder;
		public uint ObfuscatedTicketAge;
		public int HashAlgorithm;
		public short CipherSuite;
		public bool ResumptionPSK;

		public byte[] Binder
		{
			get { return FBinder; }
			set { FBinder = SBBufferUtils.__Global.CloneArray(value); }
		}
	}
}
