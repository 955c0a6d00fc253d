// Written from their callers (the certificate validator): adding with a crypto provider (the copy keeps the default
// provider), importing a certificate's chain, the issuers among the held certificates, and the certificates as a list.
namespace SBCustomCertStorage
{
	public partial class TElCustomCertStorage
	{
		public int Add(SBX509.TElX509Certificate Certificate, bool CopyPrivateKey, SBCryptoProv.TElCustomCryptoProvider Provider)
		{
			return Add(Certificate, CopyPrivateKey);
		}

		public void ImportFrom(SBX509.TElX509CertificateChain Chain, bool CopyPrivateKey)
		{
			for (int i = 0; i < Chain.Count; i++)
				Add(Chain[i], CopyPrivateKey);
		}

		/// <summary>Adds the held certificates whose subject is Certificate's issuer (and, with CheckSignature, whose key verifies it).</summary>
		public void GetIssuerCertificates(SBX509.TElX509Certificate Certificate, SBLists.ArrayList List, bool CheckSignature)
		{
			for (int i = 0; i < Count; i++)
				if (SBRDN.__Global.CompareRDN(this[i].SubjectRDN, Certificate.IssuerRDN) && (!CheckSignature || Certificate.ValidateWithCA(this[i])))
					List.Add(this[i]);
		}

		public SBLists.ArrayList CertificateList
		{
			get
			{
				SBLists.ArrayList l = new SBLists.ArrayList();
				for (int i = 0; i < Count; i++)
					l.Add(this[i]);
				return l;
			}
		}
	}
}
