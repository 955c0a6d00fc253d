using SBX509;
using SBRDN;
using SBLists;
// Minimal declaration: only the members Core.ProviderSettings (the global settings every CamelCase
// component engine reads and writes) names, and IsIssuerCertificate (CertificateManager's certificate list), copied unchanged. The first-commit unit stays out of the build; this holds the setting.
namespace SBCustomCertStorage
{
	public class __Global
	{
		static readonly SBPKICache.TElCacheSwitch G_Cache = new SBPKICache.TElCacheSwitch();

		public static SBPKICache.TElCacheSwitch CertificateCache() { return G_Cache; }

		public static bool IsIssuerCertificate(TElX509Certificate Subject, TElX509Certificate Issuer, bool StrictChainBuilding) {
			bool Result = false;
			TElRelativeDistinguishedName subjectIssuerRDN = null;
			TElRelativeDistinguishedName issuerSubjectRDN = null;
			int i = 0;
			TElByteArrayList arr = null;
			subjectIssuerRDN = Subject.IssuerRDN;
			issuerSubjectRDN = Issuer.SubjectRDN;
			if ((subjectIssuerRDN.Count != issuerSubjectRDN.Count)) {
				return Result;
			}
			arr = new TElByteArrayList();
			try {
				Result = true;
				for (i = 0; (i <= (subjectIssuerRDN.Count - 1)); i++) {
					issuerSubjectRDN.GetValuesByOID(subjectIssuerRDN.get_OIDs(i), arr);
					if ((arr.IndexOf(subjectIssuerRDN[i]) == -1)) {
						Result = false;
						break;
					}
				}
			} finally {
				object arrObj = arr;
				SBUtils.__Global.FreeAndNil(ref arrObj);
				arr = null;
			}
			if (!Result) {
				return Result;
			}
			if (!StrictChainBuilding) {
				return Result;
			}
			if (((2 & Issuer.Extensions.Included) == 2) && ((1 & Subject.Extensions.Included) == 1)) {
				Result = SBBufferUtils.__Global.CompareContent(Issuer.Extensions.SubjectKeyIdentifier.KeyIdentifier, Subject.Extensions.AuthorityKeyIdentifier.KeyIdentifier);
			}
			return Result;
		}
	}
}
