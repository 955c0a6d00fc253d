using SBX509;

// Absent from the first commit, written from its callers (the validator's global and interim result caches): a
// memory storage of TElX509CachedCertificate copies, each holding the validation results reached for it.
namespace SBCertValidator
{
	public class TElCacheCertStorage : SBCustomCertStorage.TElMemoryCertStorage
	{
		readonly System.Collections.Generic.List<TElX509CachedCertificate> FItems = new System.Collections.Generic.List<TElX509CachedCertificate>();

		public TElCacheCertStorage() : base()
		{
		}

		public TElCacheCertStorage(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner)
		{
		}

		protected internal override int GetCount()
		{
			return FItems.Count;
		}

		protected internal override TElX509Certificate GetCertificate(int Index)
		{
			return FItems[Index];
		}

		public override int Add(TElX509Certificate Certificate, bool CopyPrivateKey)
		{
			TElX509CachedCertificate c = new TElX509CachedCertificate();
			Certificate.Clone(c, CopyPrivateKey);
			FItems.Add(c);
			return FItems.Count - 1;
		}

		/// <summary>Caches Certificate with one validation result reached by Validator under its current settings.</summary>
		public int Add(TElX509Certificate Certificate, System.DateTime ValidityMoment, TSBCertificateValidity Validity, int Reason, TElX509CertificateValidator Validator)
		{
			int i = Add(Certificate, false);
			TElX509CertificateValidationResult r = new TElX509CertificateValidationResult(Validator);
			r.LastValidatedTime = ValidityMoment;
			r.Validity = Validity;
			r.Reason = Reason;
			FItems[i].AddValidationResult(r);
			return i;
		}

		public override void Remove(int Index)
		{
			TElX509CachedCertificate c = FItems[Index];
			FItems.RemoveAt(Index);
			c.Free();
		}

		public override void Clear()
		{
			while (FItems.Count > 0)
				Remove(FItems.Count - 1);
		}
	}
}
