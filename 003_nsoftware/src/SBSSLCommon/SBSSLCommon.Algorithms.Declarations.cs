// Minimal declaration: the SSL engine's algorithm codes, TElSSLClass, connection info, client extension set,
// remote-signing parameters and event delegates as named by Core.ConnectionInfoCore and Core.TlsClientSettingsBase (TLS settings base of the CRL/OCSP managers). The engine unit holding
// them is in no file of the repo; only the members those callers name are declared.
namespace SBSSLCommon
{
	public enum TSBEncryptAlgorithm
	{
		eaNULL, eaRC2, eaRC4, eaDES, ea3DES, eaAES128, eaAES256, eaCamellia128, eaCamellia256, eaSeed, eaIDEA,
		eaAES128GCM, eaAES256GCM, eaCamellia128GCM, eaCamellia256GCM, eaChaCha20Poly1305, eaAES128CCM, eaAES128CCM8
	}

	public enum TSBKeyExchangeAlgorithm
	{
		kaNULL, kaRSA, kaDH, kaDHE, kaDHA, kaECDHA, kaPSK, kaRSA_PSK, kaDHE_PSK, kaECDHE_PSK, kaSRP_SHA, kaECDH, kaECDHE,
		kaECDH_RSA, kaECDHE_RSA, kaPQChybrid, kaPQTnative
	}

	public enum TSBSignatureAlgorithm
	{
		saNull, saAnonymous, saRSA, saDSA, saECDSA
	}

	public enum TSBDigestAlgorithm
	{
		daNULL, daMD5, daSHA, daSHA256, daSHA384, daSHA512
	}

	// The SSL engine base class; its record layer and handshake are absent, so nothing of it is declared.
	public class TElSSLClass : SBBaseClasses.TSBDisposableBase
	{
	}

	public delegate void TSBSSLRemoteSignEvent(object Sender, SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial, SBPublicKeyCrypto.TElPublicKeyCrypto Crypto, byte[] Hash, ref byte[] SignedHash);
	public delegate void TSBSSLRemoteDecryptEvent(object Sender, SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial, SBPublicKeyCrypto.TElPublicKeyCrypto Crypto, byte[] Data, ref byte[] DecryptedData);
	public delegate void TSBCiphersNegotiatedEvent(object Sender);
	public delegate void TSBTLSPrepareEvent(object Sender);
	public delegate void TSBTLSEstablishedEvent(object Sender);
	public delegate void TSBTLSShutdownEvent(object Sender);
	public delegate void TSBExtensionsReceivedEvent(object Sender, TSBSSLExtensionDisposition Disposition);

	// Which client certificate the remote-sign event signs for (-1: none).
	public class TElSSLRemoteSigningParams
	{
		public int CertificateIndex = -1;

		public void Assign(TElSSLRemoteSigningParams Source)
		{
			CertificateIndex = Source.CertificateIndex;
		}
	}

	// The client's extension set, as far as the settings base reads it: the CA names the server sent in its
	// certificate request. Nothing fills it while no handshake runs.
	public class TElClientSSLExtensions
	{
		// The server name indication the FTPS client fills in (SBSimpleFTPS PrepareCtlClient).
		public readonly TElServerNameSSLExtension ServerName = new TElServerNameSSLExtension();
		// The DTLS-SRTP profiles the DTLS client offers (the DTLS client component reads it).
		public readonly TElUseSRTPSSLExtension UseSRTP = new TElUseSRTPSSLExtension();
		readonly System.Collections.Generic.List<SBRDN.TElRelativeDistinguishedName> FAcceptableCAs = new System.Collections.Generic.List<SBRDN.TElRelativeDistinguishedName>();

		public int AcceptableCACount { get { return FAcceptableCAs.Count; } }

		public SBRDN.TElRelativeDistinguishedName this[int Index] { get { return FAcceptableCAs[Index]; } }
	}

	// The negotiated connection parameters Core.ConnectionInfoCore.Load reads; the first-commit TElSSLConnectionInfo.cs
	// stays out (it rests on the absent engine). Nothing is negotiated, so the values stay as set.
	public class TElSSLConnectionInfo : SBBaseClasses.TSBDisposableBase
	{
		public string CiphersuiteName { get; set; } = "";
		public TSBEncryptAlgorithm EncryptionAlgorithm { get; set; }
		public TSBKeyExchangeAlgorithm KeyExchangeAlgorithm { get; set; }
		public TSBSignatureAlgorithm SignatureAlgorithm { get; set; }
		public TSBDigestAlgorithm DigestAlgorithm { get; set; }
		public short Version { get; set; }
		public bool Exportable { get; set; }
		public int SymmetricKeyBits { get; set; }
		public int PublicKeyBits { get; set; }
		public int KeyExchangeKeyBits { get; set; }
		public int SymmetricBlockSize { get; set; }
		public bool AEADCipher { get; set; }
		public byte[] SessionID { get; set; } = new byte[0];
		public bool ResumedSession { get; set; }
		public bool ConnectionEstablished { get; set; }
		public bool PFSCipher { get; set; }
		public bool ClientAuthenticated { get; set; }
		public bool ServerAuthenticated { get; set; }
		public bool SecureConnection { get; set; }
		public string NamedECCurveName { get; set; } = "";
		public bool ClientAuthRequested { get; set; }
		public string ValidationLog { get; set; } = "";
		public SBCustomCertStorage.TElCustomCertStorage ServerChain { get; set; } = new SBCustomCertStorage.TElMemoryCertStorage();

		public TElSSLConnectionInfo()
		{
		}

		public TElSSLConnectionInfo(TElSSLClass Owner) : this()
		{
		}

		/// <summary>Copies the negotiated values (the server chain's certificates as well).</summary>
		public void Assign(TElSSLConnectionInfo Source)
		{
			foreach (System.Reflection.PropertyInfo P in typeof(TElSSLConnectionInfo).GetProperties())
				if (P.CanWrite && P.Name != "ServerChain")
					P.SetValue(this, P.GetValue(Source, null), null);
			ServerChain.Clear();
			Source.ServerChain.ExportTo(ServerChain);
		}
	}
}
