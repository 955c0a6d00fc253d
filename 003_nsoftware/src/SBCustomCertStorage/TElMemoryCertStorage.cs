// Absent from the first commit, written from the callers (SBX509's PFX/SPC loaders, SBPKCS7's messages, SBMessages'
// decryptor/verifier, the message engines): the certificate storage base and the in-memory storage. A storage holds copies of
// the certificates added to it; FindFirst/FindNext compare the lookup's criteria (1 issuer, 2 subject, 64 authority key
// identifier, 128 subject key identifier, 1024 serial number, 4096 certificate hash with the lookup's hash algorithm). Chain building is not written: it raises "unsupported".
using SBX509;

namespace SBCustomCertStorage
{
	public abstract partial class TElCustomCertStorage : SBBaseClasses.TSBControlBase
	{
		int FLookupIndex = -1;

		protected internal abstract int GetCount();
		protected internal abstract TElX509Certificate GetCertificate(int Index);

		public abstract int Add(TElX509Certificate Certificate, bool CopyPrivateKey);
		public abstract void Remove(int Index);
		public abstract void Clear();

		public int Count { get { return GetCount(); } }

		[System.Runtime.CompilerServices.IndexerName("Certificates")]
		public TElX509Certificate this[int Index] { get { return GetCertificate(Index); } }

		public int Add(TElX509Certificate Certificate)
		{
			return Add(Certificate, true);
		}

		public int IndexOf(TElX509Certificate Certificate)
		{
			for (int i = 0; i < Count; i++)
				if (ReferenceEquals(this[i], Certificate) || SBBufferUtils.__Global.CompareContent(this[i].GetHashSHA1().Bytes, Certificate.GetHashSHA1().Bytes))
					return i;
			return -1;
		}

		/// <summary>Index of the certificate that issued Certificate (subject = its issuer, and its key verifies the signature), or -1.</summary>
		public int GetIssuerCertificate(TElX509Certificate Certificate)
		{
			for (int i = 0; i < Count; i++)
			{
				TElX509Certificate c = this[i];
				if (SBRDN.__Global.CompareRDN(c.SubjectRDN, Certificate.IssuerRDN) && Certificate.ValidateWithCA(c))
					return i;
			}
			return -1;
		}

		public void CopyFrom(TElCustomCertStorage Source)
		{
			for (int i = 0; i < Source.Count; i++)
				Add(Source[i], true);
		}

		public void ExportTo(TElCustomCertStorage Storage)
		{
			Storage.CopyFrom(this);
		}

		public virtual int FindFirst(TElCertificateLookup Lookup)
		{
			FLookupIndex = -1;
			return FindNext(Lookup);
		}

		public virtual int FindNext(TElCertificateLookup Lookup)
		{
			for (int i = FLookupIndex + 1; i < Count; i++)
			{
				if (Matches(this[i], Lookup))
				{
					FLookupIndex = i;
					return i;
				}
			}
			FLookupIndex = Count;
			return -1;
		}

		static bool Matches(TElX509Certificate Cert, TElCertificateLookup Lookup)
		{
			int c = Lookup.Criteria;
			if ((c & 1) != 0 && !SBRDN.__Global.CompareRDN(Cert.IssuerRDN, Lookup.IssuerRDN))
				return false;
			if ((c & 2) != 0 && !SBRDN.__Global.CompareRDN(Cert.SubjectRDN, Lookup.SubjectRDN))
				return false;
			if ((c & 1024) != 0 && !SBX509.__Global.SerialNumberCorresponds(Cert, Lookup.SerialNumber))
				return false;
			if ((c & 128) != 0 && ((Cert.Extensions.Included & 2) != 2
				|| !SBBufferUtils.__Global.CompareContent(Cert.Extensions.SubjectKeyIdentifier.KeyIdentifier, Lookup.SubjectKeyIdentifier)))
				return false;
			if ((c & 64) != 0 && ((Cert.Extensions.Included & 1) != 1
				|| !SBBufferUtils.__Global.CompareContent(Cert.Extensions.AuthorityKeyIdentifier.KeyIdentifier, Lookup.AuthorityKeyIdentifier)))
				return false;
			if ((c & 4096) != 0 && !SBBufferUtils.__Global.CompareContent(CertificateHash(Cert, Lookup.CertificateHashAlgorithm), Lookup.CertificateHash))
				return false;
			return true;
		}

		/// <summary>The certificate's DER hashed with Algorithm (SHA-1 when none is set).</summary>
		static byte[] CertificateHash(TElX509Certificate Cert, int Algorithm)
		{
			if (Algorithm == 0 || Algorithm == SBConstants.__Global.SB_ALGORITHM_DGST_SHA1)
				return Cert.GetHashSHA1().Bytes;
			byte[] der = Cert.CertificateBinary;
			return SBHashFunction.TElHashFunction.Hash(Algorithm, der, 0, der.Length);
		}

		// The chains the storage holds, each named by the index of its end certificate: one that issued no other
		// certificate of the storage.
		public int ChainCount
		{
			get { return ChainEnds().Count; }
		}

		public int get_Chains(int Index)
		{
			return ChainEnds()[Index];
		}

		System.Collections.Generic.List<int> ChainEnds()
		{
			var ends = new System.Collections.Generic.List<int>();
			for (int i = 0; i < Count; i++)
			{
				bool issuer = false;
				for (int j = 0; j < Count && !issuer; j++)
					issuer = j != i && SBRDN.__Global.CompareRDN(this[j].IssuerRDN, this[i].SubjectRDN) && !SBRDN.__Global.CompareRDN(this[j].SubjectRDN, this[j].IssuerRDN);
				if (!issuer)
					ends.Add(i);
			}
			return ends;
		}
	}

	public class TElMemoryCertStorage : TElCustomCertStorage
	{
		readonly System.Collections.Generic.List<TElX509Certificate> FList = new System.Collections.Generic.List<TElX509Certificate>();

		public TElMemoryCertStorage() : base()
		{
		}

		public TElMemoryCertStorage(SBBaseClasses.TSBComponentBase AOwner) : base()
		{
		}

		protected internal override int GetCount()
		{
			return FList.Count;
		}

		protected internal override TElX509Certificate GetCertificate(int Index)
		{
			return FList[Index];
		}

		public override int Add(TElX509Certificate Certificate, bool CopyPrivateKey)
		{
			TElX509Certificate Copy = new TElX509Certificate(null);
			Certificate.Clone(Copy, CopyPrivateKey);
			FList.Add(Copy);
			return FList.Count - 1;
		}

		public override void Remove(int Index)
		{
			TElX509Certificate c = FList[Index];
			FList.RemoveAt(Index);
			c.Free();
		}

		public override void Clear()
		{
			while (FList.Count > 0)
				Remove(FList.Count - 1);
		}

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}
	}
}
