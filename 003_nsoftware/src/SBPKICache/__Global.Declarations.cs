// Minimal declaration: only the members Core.ProviderSettings (the global settings every CamelCase
// component engine reads and writes) names. The first-commit unit stays out of the build; this holds the setting.
namespace SBPKICache
{
	public class TElPKICache
	{
		public string CachePath = "";
	}

	// A switchable cache; Clear empties it. (br) Written from the certificate validator's calls: while Enabled it keeps the
	// certificates, CRLs and OCSP responses the validator adds, with the time each was cached; switched off it keeps nothing.
	public class TElCacheSwitch
	{
		public bool Enabled;
		public int PurgeInterval;
		public void Clear() { BeginWrite(); try { FItems.Clear(); FTimes.Clear(); FCRLs.Clear(); } finally { EndWrite(); } }

		readonly SBLists.ArrayList FItems = new SBLists.ArrayList();
		readonly System.Collections.Generic.List<System.DateTime> FTimes = new System.Collections.Generic.List<System.DateTime>();
		readonly SBCRLStorage.TElMemoryCRLStorage FCRLs = new SBCRLStorage.TElMemoryCRLStorage();
		readonly System.Threading.ReaderWriterLockSlim FLock = new System.Threading.ReaderWriterLockSlim(System.Threading.LockRecursionPolicy.SupportsRecursion);

		public void BeginRead() { FLock.EnterReadLock(); }
		public void EndRead() { FLock.ExitReadLock(); }
		public void BeginWrite() { FLock.EnterWriteLock(); }
		public void EndWrite() { FLock.ExitWriteLock(); }

		// The validator hands the CRL cache where it reads a CRL storage.
		public static implicit operator SBCRLStorage.TElCustomCRLStorage(TElCacheSwitch Cache) { return Cache.FCRLs; }

		int AddItem(object Item)
		{
			if (!Enabled)
				return -1;
			int i = FItems.IndexOf(Item);
			if (i >= 0)
				return i;
			FTimes.Add(SBDateUtils.__Global.DateTimeUtcNow());
			return FItems.Add(Item);
		}

		public int Add(SBX509.TElX509Certificate Certificate)
		{
			if (!Enabled)
				return -1;
			SBX509.TElX509Certificate c = new SBX509.TElX509Certificate(null);
			Certificate.Clone(c, false);
			return AddItem(c);
		}

		public int Add(SBCRL.TElAbstractCRL CRL)
		{
			if (!Enabled || FCRLs.IndexOf(CRL) >= 0)
				return -1;
			FCRLs.Add(CRL);
			return AddItem(CRL);
		}

		public int Add(SBOCSPClient.TElOCSPResponse Response)
		{
			if (!Enabled)
				return -1;
			SBOCSPClient.TElOCSPResponse r = new SBOCSPClient.TElOCSPResponse();
			r.Assign(Response);
			return AddItem(r);
		}

		public System.DateTime GetCachedTime(object Item)
		{
			int i = FItems.IndexOf(Item);
			return i >= 0 ? FTimes[i] : SBDateUtils.__Global.EmptyDateTime();
		}

		public void RefreshCachedTime(object Item)
		{
			int i = FItems.IndexOf(Item);
			if (i >= 0)
				FTimes[i] = SBDateUtils.__Global.DateTimeUtcNow();
		}

		/// <summary>Drops the entries cached longer than PurgeInterval seconds ago (0: never).</summary>
		public void PurgeExpired()
		{
			if (PurgeInterval <= 0)
				return;
			System.DateTime limit = SBDateUtils.__Global.DateTimeUtcNow().AddSeconds(-PurgeInterval);
			BeginWrite();
			try
			{
				for (int i = FItems.Count - 1; i >= 0; i--)
					if (FTimes[i] < limit)
					{
						SBCRL.TElAbstractCRL crl = FItems[i] as SBCRL.TElAbstractCRL;
						if (crl != null)
							FCRLs.Remove(FCRLs.IndexOf(crl));
						FItems.RemoveAt(i);
						FTimes.RemoveAt(i);
					}
			}
			finally { EndWrite(); }
		}

		/// <summary>The cached certificates whose subject is Certificate's issuer and whose key verifies it.</summary>
		public void GetIssuerCertificates(SBX509.TElX509Certificate Certificate, bool CheckKeyIdentifier, SBLists.ArrayList List)
		{
			for (int i = 0; i < FItems.Count; i++)
			{
				SBX509.TElX509Certificate c = FItems[i] as SBX509.TElX509Certificate;
				if (c != null && SBRDN.__Global.CompareRDN(c.SubjectRDN, Certificate.IssuerRDN) && Certificate.ValidateWithCA(c))
					List.Add(c);
			}
		}

		public void GetMatchCertificates(SBCustomCertStorage.TElCertificateLookup Lookup, SBLists.ArrayList List)
		{
			SBCustomCertStorage.TElMemoryCertStorage s = new SBCustomCertStorage.TElMemoryCertStorage();
			SBLists.ArrayList src = new SBLists.ArrayList();
			for (int i = 0; i < FItems.Count; i++)
				if (FItems[i] is SBX509.TElX509Certificate)
				{
					s.Add((SBX509.TElX509Certificate)FItems[i], false);
					src.Add(FItems[i]);
				}
			for (int j = s.FindFirst(Lookup); j >= 0; j = s.FindNext(Lookup))
				List.Add(src[j]);
		}

		/// <summary>The cached OCSP responses that answer for Certificate issued by CACertificate.</summary>
		public void FindMatchingOCSPs(SBX509.TElX509Certificate Certificate, SBX509.TElX509Certificate CACertificate, SBLists.ArrayList List)
		{
			for (int i = 0; i < FItems.Count; i++)
			{
				SBOCSPClient.TElOCSPResponse r = FItems[i] as SBOCSPClient.TElOCSPResponse;
				if (r != null && r.FindResponse(Certificate, CACertificate) >= 0)
					List.Add(r);
			}
		}
	}

	public class __Global
	{
		static readonly TElPKICache G_Cache = new TElPKICache();

		public static TElPKICache PKICache() { return G_Cache; }
	}
}
