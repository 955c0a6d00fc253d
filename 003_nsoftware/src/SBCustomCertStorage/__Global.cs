/*
 * Holds shared constants, option bit flags and error strings for certificate storage, a lazily
 * built process-wide certificate cache, and a check that one certificate could have issued
 * another. CertificateCache creates its instance once under the global lock and returns it on
 * every call. IsIssuerCertificate compares distinguished names first and compares key identifiers
 * only when strict chain building is requested.
 */
using System;
using SBUtils;
using SBUtils.Unit;
using SBConstants;
using SBConstants.Unit;
using SBArrayBuilder;
using SBBufferUtils;
using SBSystem;
using SBSystem.Unit;
using SBTypes;
using SBRDN;
using SBEncoding;
using SBASN1;
using SBASN1Tree;
using SBPEM;
using SBCustomCertStorage;
using SBArrayList;
using SBLists;
namespace SBCustomCertStorage
{
	using SBX509;
	using SBListsUtils;
	
	/* SecureBlackbox global routine declarations */
	
	/* Global constants */
	public class __Global {
		public const TSBKeySizeLookupOption ksloSmaller = TSBKeySizeLookupOption.ksloSmaller;
		public const TSBKeySizeLookupOption ksloGreater = TSBKeySizeLookupOption.ksloGreater;
		public const TSBKeySizeLookupOption ksloBetween = TSBKeySizeLookupOption.ksloBetween;
		public const TSBFileCertStorageAccessType csatImmediate = TSBFileCertStorageAccessType.csatImmediate;
		public const TSBFileCertStorageAccessType csatOnDemand = TSBFileCertStorageAccessType.csatOnDemand;
		/// <summary>
		/// Uses double-checked locking: the unlocked check skips the lock once the cache is alive,
		/// and the check repeated under the lock stops two threads from each creating and
		/// registering a cache.
		/// </summary>
		public static TElCertificateCacheStorage CertificateCache() {
			if (!SBUtils.__Global.IsAlive(G_CertificateCache)) {
				SBUtils.__Global.AcquireGlobalLock();
				try {
					if (!SBUtils.__Global.IsAlive(G_CertificateCache)) {
						G_CertificateCache = new TElCertificateCacheStorage();
						SBUtils.__Global.RegisterGlobalObject(G_CertificateCache, 113, null);
					}
				} finally { SBUtils.__Global.ReleaseGlobalLock(); }
			}
			return G_CertificateCache;
		}

		/// <summary>
		/// Returns true when Subject's issuer name matches Issuer's subject name; with
		/// StrictChainBuilding it also needs matching key identifiers, when both are present.
		/// </summary>
		public static bool IsIssuerCertificate(TElX509Certificate Subject, TElX509Certificate Issuer, bool StrictChainBuilding) {
			bool Result = false;
			TElRelativeDistinguishedName subjectIssuerRDN = null;
			TElRelativeDistinguishedName issuerSubjectRDN = null;
			int i = 0;
			TElByteArrayList arr = null;
			subjectIssuerRDN = Subject.IssuerRDN;
			issuerSubjectRDN = Issuer.SubjectRDN;
			// Names with different attribute counts can never match, so this exits before building
			// the list.
			if ((subjectIssuerRDN.Count != issuerSubjectRDN.Count)) {
				return Result;
			}
			arr = new TElByteArrayList();
			try {
				Result = true;
				// Every issuer-name value of Subject must appear among Issuer's subject values for
				// the same OID, so attribute order does not matter. For example, issuer "CN=A,
				// O=B" matches subject "O=B, CN=A".
				for (i = 0; (i <= (subjectIssuerRDN.Count - 1)); i++) {
					issuerSubjectRDN.GetValuesByOID(subjectIssuerRDN.get_OIDs(i), arr);
					if ((arr.IndexOf(subjectIssuerRDN[i]) == -1)) {
						Result = false;
						break;
					}
				}
			} finally {
				// The list is freed in finally, so it is released even if a lookup throws.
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
			// Key identifiers are compared only when both flag bits are set. If either is missing,
			// the name match alone decides the result.
			if (((2 & Issuer.Extensions.Included) == 2) && ((1 & Subject.Extensions.Included) == 1)) {
				Result = SBBufferUtils.__Global.CompareContent(Issuer.Extensions.SubjectKeyIdentifier.KeyIdentifier, Subject.Extensions.AuthorityKeyIdentifier.KeyIdentifier);
			}
			return Result;
		}
		
		internal static readonly SBConstants.TByteArrayConst PKCS7OID = "\\x06\\x09\\x2A\\x86\\x48\\x86\\xF7\\x0D\\x01\\x07\\x02";
		internal static readonly SBConstants.TByteArrayConst PKCS7Data = "\\x06\\x09\\x2A\\x86\\x48\\x86\\xF7\\x0D\\x01\\x07\\x01";
		/// <summary>
		/// Each lc flag is a distinct bit, so lookup criteria can be OR-ed together. For example,
		/// lcIssuer | lcSerialNumber = 0x0401.
		/// </summary>
		public const short lcIssuer = 0x0001;
		public const short lcSubject = 0x0002;
		public const short lcValidity = 0x0004;
		public const short lcPublicKeyAlgorithm = 0x0008;
		public const short lcSignatureAlgorithm = 0x0010;
		public const short lcPublicKeySize = 0x0020;
		public const short lcAuthorityKeyIdentifier = 0x0040;
		public const short lcSubjectKeyIdentifier = 0x0080;
		public const short lcKeyUsage = 0x0100;
		public const short lcEmail = 0x0200;
		public const short lcSerialNumber = 0x0400;
		public const short lcPublicKeyHash = 0x0800;
		public const short lcCertificateHash = 0x1000;
		public const short loExactMatch = 0x1;
		public const short loMatchAll = 0x2;
		public const short loCompareRDNAsStrings = 0x4;
		public const short dloBefore = 0x1;
		public const short dloAfter = 0x2;
		public const short dloBetween = 0x4;
		public const short kuloMatchAll = 0x1;
		/// <summary>
		/// The cso options are separate bits and can be combined into one storage options value.
		/// </summary>
		public const short csoStrictChainBuilding = 0x1;
		public const short csoIgnoreInvalidCertificates = 0x2;
		public const short csoConsolidateChains = 0x4;
		public const short csoPreserveOriginalChains = 0x8;
		public const int fcsoSaveOnDestroy = 0x1;
		public const int fcsoSaveOnFilenameChange = 0x2;
		public const int fcsoSaveOnChange = 0x4;
		/// <summary>
		/// Holds the cache created by CertificateCache and stays null until its first call.
		/// </summary>
		internal static TElCertificateCacheStorage G_CertificateCache = null;
		public const string SNoSignedData = "No signed data found";
		public const string SUnableToMountStorage = "Unable to mount file storage";
	} /* class __Global */
	
} /* namespace */
