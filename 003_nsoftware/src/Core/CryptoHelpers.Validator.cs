// The helpers Core.CertValidatorBinding calls (GetCertSubjectDNString, NormalizeFlags) and ApplySettings, which applies the
// engines' settings to a certificate validator (it replaces the declaration in CryptoHelpers.Mail.Declarations.cs),
// moved unchanged out of Core/CryptoHelpers.cs (which stays out of the build: it names units that are not built).
namespace Core
{
	public partial class CryptoHelpers
	{
		public static string GetCertSubjectDNString(SBX509.TElX509Certificate Cert)
		{
			string result;
			if (StreamUtils.IsNotNull(Cert) && StreamUtils.IsNotNull(Cert.SubjectRDN))
				result = Cert.SubjectRDN.SaveToDNString();
			else
				result = "";
			return result;
		}

		/// <summary>
		/// Copies bits 1..16384 unchanged. Bit 32768 is moved to 524288 and every higher bit is
		/// dropped. For example, 0x8001 becomes 0x80001.
		/// </summary>
		public static int NormalizeFlags(int Flags)
		{
			int res = (int)0;
			if ((Flags & 1) != (int)0)
				res = (int)(res | 1);
			if ((Flags & 2) != (int)0)
				res = (int)(res | 2);
			if ((Flags & 4) != (int)0)
				res = (int)(res | 4);
			if ((Flags & 8) != (int)0)
				res = (int)(res | 8);
			if ((Flags & 16) != (int)0)
				res = (int)(res | 16);
			if ((Flags & 32) != (int)0)
				res = (int)(res | 32);
			if ((Flags & 64) != (int)0)
				res = (int)(res | 64);
			if ((Flags & 128) != (int)0)
				res = (int)(res | 128);
			if ((Flags & 256) != (int)0)
				res = (int)(res | 256);
			if ((Flags & 512) != (int)0)
				res = (int)(res | 512);
			if ((Flags & 1024) != (int)0)
				res = (int)(res | 1024);
			if ((Flags & 2048) != (int)0)
				res = (int)(res | 2048);
			if ((Flags & 4096) != (int)0)
				res = (int)(res | 4096);
			if ((Flags & 8192) != (int)0)
				res = (int)(res | 8192);
			if ((Flags & 16384) != (int)0)
				res = (int)(res | 16384);
			if ((Flags & 32768) != (int)0)
				res = (int)(res | 524288);
			return res;
		}

		/// <summary>
		/// Null storages are skipped. Stores are added to the validator, not substituted, so
		/// repeated calls accumulate entries.
		/// </summary>
		public static void ApplySettings(SBCertValidator.TElX509CertificateValidator CertValidator, int RevocationCheck, bool OfflineMode, bool TolerateMinorChainIssues, int GracePeriod, bool UseSystemCertificates, bool IgnoreSystemTrust, bool UseMsCtl, SBCustomCertStorage.TElCustomCertStorage TrustedCerts, SBCustomCertStorage.TElCustomCertStorage KnownCerts, SBCRLStorage.TElCustomCRLStorage KnownCrls, SBOCSPStorage.TElOCSPResponseStorage KnownOcsps, SBCustomCertStorage.TElCustomCertStorage BlockedCerts, bool UseTLSSessionResumption, string TLSSessionGroup, int TLSSessionLifetime)
		{
			int i, Cnt;
			CertValidator.InternalLogger.ValidatorConfigurationType = SBCertValidator.TSBX509CertificateValidatorConfigurationType.cvctNeoCommonComponents;

			if (TrustedCerts != null)
				CertValidator.AddTrustedCertificates(TrustedCerts);
			if (KnownCerts != null)
				CertValidator.AddKnownCertificates(KnownCerts);
			if (BlockedCerts != null)
				CertValidator.AddBlockedCertificates(BlockedCerts);
			if (KnownCrls != null)
				CertValidator.AddKnownCRLs(KnownCrls);
			if (KnownOcsps != null)
			{
				Cnt = KnownOcsps.Count - 1;
				i = 0;
				// This guard skips the do-while when the storage is empty (Count 0 gives Cnt -1).
				if (i <= Cnt)
					do
					{
						CertValidator.AddKnownOCSPResponses(KnownOcsps[i]);
						i++;
					}
					while (i != Cnt + 1);
			}

			CertValidator.OfflineMode = OfflineMode;
			CertValidator.RevocationMomentGracePeriod = GracePeriod;

			// The codes mean: 0 no checks, 2 CRL mandatory, 3 OCSP mandatory, 4 both mandatory, 5
			// CRL preferred, 6 OCSP preferred, 7 both with CRL preferred, and any other value both
			// with OCSP preferred.
			switch (RevocationCheck)
			{
				// Case 0 leaves RevocationCheckPreference unchanged, since no check runs.
				case 0:
					CertValidator.CheckCRL = false;
					CertValidator.CheckOCSP = false;
					CertValidator.MandatoryCRLCheck = false;
					CertValidator.MandatoryOCSPCheck = false;
					CertValidator.MandatoryRevocationCheck = false;
					break;
				case 2:
					CertValidator.CheckCRL = true;
					CertValidator.CheckOCSP = false;
					CertValidator.MandatoryCRLCheck = true;
					CertValidator.MandatoryOCSPCheck = false;
					CertValidator.MandatoryRevocationCheck = true;
					CertValidator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferCRL;
					break;
				case 3:
					CertValidator.CheckCRL = false;
					CertValidator.CheckOCSP = true;
					CertValidator.MandatoryCRLCheck = false;
					CertValidator.MandatoryOCSPCheck = true;
					CertValidator.MandatoryRevocationCheck = true;
					CertValidator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferOCSP;
					break;
				case 4:
					CertValidator.CheckCRL = true;
					CertValidator.CheckOCSP = true;
					CertValidator.MandatoryCRLCheck = true;
					CertValidator.MandatoryOCSPCheck = true;
					CertValidator.MandatoryRevocationCheck = true;
					CertValidator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpCheckBoth;
					break;
				case 5:
					CertValidator.CheckCRL = true;
					CertValidator.CheckOCSP = false;
					CertValidator.MandatoryCRLCheck = false;
					CertValidator.MandatoryOCSPCheck = false;
					CertValidator.MandatoryRevocationCheck = true;
					CertValidator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferCRL;
					break;
				case 6:
					CertValidator.CheckCRL = false;
					CertValidator.CheckOCSP = true;
					CertValidator.MandatoryCRLCheck = false;
					CertValidator.MandatoryOCSPCheck = false;
					CertValidator.MandatoryRevocationCheck = true;
					CertValidator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferOCSP;
					break;
				case 7:
					CertValidator.CheckCRL = true;
					CertValidator.CheckOCSP = true;
					CertValidator.MandatoryCRLCheck = false;
					CertValidator.MandatoryOCSPCheck = false;
					CertValidator.MandatoryRevocationCheck = true;
					CertValidator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferCRL;
					break;
				default:
					CertValidator.CheckCRL = true;
					CertValidator.CheckOCSP = true;
					CertValidator.MandatoryCRLCheck = false;
					CertValidator.MandatoryOCSPCheck = false;
					CertValidator.MandatoryRevocationCheck = true;
					CertValidator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferOCSP;
					break;
			}

			// This only relaxes checks. Passing false does not reset flags that were set earlier
			// on the same validator.
			if (TolerateMinorChainIssues)
			{
				CertValidator.IgnoreCAKeyUsage = true;
				CertValidator.IgnoreRevocationKeyUsage = true;
				CertValidator.IgnoreSSLKeyUsage = true;
				CertValidator.IgnoreBadOCSPChains = true;
				CertValidator.IgnoreCRLIssuerKeyID = true;
				CertValidator.IgnoreCertIssuerKeyID = true;
				CertValidator.IgnoreCABasicConstraints = true;
				CertValidator.IgnoreCANameConstraints = true;
				CertValidator.ValidateInvalidCertificates = true;
				CertValidator.WeakAlgorithmHandlingMode = SBCertValidator.TSBWeakAlgorithmHandlingMode.wahIgnore;
			}

			CertValidator.UseSystemStorages = UseSystemCertificates;
			CertValidator.IgnoreSystemTrust = IgnoreSystemTrust;
			CertValidator.UseMicrosoftCTL = UseMsCtl;
			CertValidator.UseTLSSessionResumption = UseTLSSessionResumption;
			CertValidator.TLSSessionGroup = TLSSessionGroup;
			CertValidator.TLSSessionLifetime = TLSSessionLifetime;
		}
	}
}
