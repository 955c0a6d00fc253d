// Written from its callers (TElX509Certificate's PFX/SPC loaders, TElCertificateCacheItem.IsMatches): the certificate lookup of
// SBCustomCertStorage is absent from the first commit. Only the members they use: the search criteria and options bit masks
// and the values compared (the matching itself is done by the storages and cache items that read them).
namespace SBCustomCertStorage
{
	public class TElCertificateLookup : SBBaseClasses.TSBControlBase
	{
		protected internal int FCriteria;
		protected internal int FOptions;
		protected internal SBRDN.TElRelativeDistinguishedName FIssuerRDN;
		protected internal SBRDN.TElRelativeDistinguishedName FSubjectRDN;
		protected internal byte[] FCertificateHash;
		protected internal int FCertificateHashAlgorithm;

		public TElCertificateLookup(SBBaseClasses.TSBComponentBase AOwner) : base()
		{
			FIssuerRDN = new SBRDN.TElRelativeDistinguishedName();
			FSubjectRDN = new SBRDN.TElRelativeDistinguishedName();
		}

		public override void Destroy()
		{
			object tempObj = FIssuerRDN;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FIssuerRDN = (SBRDN.TElRelativeDistinguishedName)tempObj;
			tempObj = FSubjectRDN;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FSubjectRDN = (SBRDN.TElRelativeDistinguishedName)tempObj;
			base.Destroy();
		}

		/// <summary>Which fields are compared, a bit each (1 issuer, 2 subject, ... 4096 certificate hash).</summary>
		public int Criteria
		{
			get { return FCriteria; }
			set { FCriteria = value; }
		}

		/// <summary>How they are compared (1 strict, 2 checks enabled, 4 as strings).</summary>
		public int Options
		{
			get { return FOptions; }
			set { FOptions = value; }
		}

		public SBRDN.TElRelativeDistinguishedName IssuerRDN
		{
			get { return FIssuerRDN; }
		}

		public SBRDN.TElRelativeDistinguishedName SubjectRDN
		{
			get { return FSubjectRDN; }
		}

		public byte[] CertificateHash
		{
			get { return FCertificateHash; }
			set { FCertificateHash = SBBufferUtils.__Global.CloneArray(value); }
		}

		public int CertificateHashAlgorithm
		{
			get { return FCertificateHashAlgorithm; }
			set { FCertificateHashAlgorithm = value; }
		}

		/// <summary>Compared when Criteria has 1024 (the message units look a signer/recipient up by issuer and serial).</summary>
		public byte[] SerialNumber { get; set; }

		/// <summary>The responder key hash SBCMS' OCSP check sets with criteria 2048 (held).</summary>
		public byte[] PublicKeyHash { get; set; }
		public int PublicKeyHashAlgorithm { get; set; }

		/// <summary>Compared when Criteria has 128.</summary>
		public byte[] SubjectKeyIdentifier { get; set; }

		/// <summary>Set by CertificateStorage's Select filter; TElCustomCertStorage's search compares it for criteria 64 (KeyUsage and EmailAddresses are held only).</summary>
		public byte[] AuthorityKeyIdentifier { get; set; }

		public int KeyUsage { get; set; }

		public SBStringList.TElStringList EmailAddresses { get; } = new SBStringList.TElStringList();
	}
}
