namespace velsaNo {
	#if SECUREBLACKBOX

	using SBWmi;
	using SBWinCertStorage;

	#endif
	#if SECUREBLACKBOX

	using SBCryptoProv;
	using SBCryptoProvWin32;
	using SBCryptoProvUtils;

	#endif
	#if SECUREBLACKBOX

	using SBBufferUtils;
	using SBConstants;
	using SBUtils;
	using SBPasswords;
	using SBX509;
	using SBHTTP;
	using SBHTTPConnector;
	using SBStrUtils;
	using SBLDAPTypes;

	#endif
	#if SECUREBLACKBOX

	using SBPDFEncryption;
	using SBASN1;
	using SBPKCS7;
	using SBPKCS7Utils;
	using SBCertificateValidation;
	using SBDateUtils;
	using SBReconnectingSocket;

	#endif
	#if SECUREBLACKBOX

	using SBDNSSEC;
	using SBRandom;
	using SBAdditionalExtensions;
	using SBTSPCommon;
	using SBLDAPClient;

	#endif
	#if SECUREBLACKBOX

	using SBRDN;
	using SBTelnetUtils;
	using SBBaseClasses;
	using SBSocket;
	using SBTypes;

	#endif
	#if SECUREBLACKBOX

	using SBCustomCertStorage;
	using SBCRL;
	using SBLDAPUtils;
	using SBCRLCommon;

	#endif
	#if SECUREBLACKBOX

	using SBWinCrypt;
	using SBErrorCodes;
	using SBEncoding;

	#endif
	#if SECUREBLACKBOX

	using SBWinCertStorageReg;
	using SBPKCS10;
	using SBAttributeCertificate;
	using SBPKIUtils;
	using SBX509Utils;
	using SBTimestampingClient;

	#endif
	#if SECUREBLACKBOX

	using SBPGPKeys;
	using SBAddressBook;
	using SBCertificateGeneration;
	using SBCryptoFactory;
	using SBCryptoProvTypes;
	using SBCryptoProvUtilsCore;

	#endif
	#if SECUREBLACKBOX

	using SBPKIConstants;
	using SBPKCS10Types;
	using SBWinCertStorageUtils;
	using SBTimestampingCommon;
	using SBTimestampServerTypes;

	#endif
	internal sealed class CrlCacheItem : SBPKICommon.TElPKICacheItem {
		internal SBCRL.TElAbstractCRL crl;
		internal byte[] hash;
		internal SBRDN.TElRelativeDistinguishedName issuer;
		internal SBCRL.TElIssuingDistributionPointCRLExtension distributionPoint;
		internal System.DateTime nextUpdate;
		internal bool invalid;
		protected override string GetFilename() {
			byte[] hashValue = hash;
			int hashLength;
			if (hashValue != null) hashLength = ((System.Array)hashValue).Length;
			else {
				hashLength = 0;
			}
			if (!(hashLength < 16)) return SBStrUtils.__Global.StringToLower(SBBufferUtils.__Global.BinaryToString(hash, 0, 16)) + ".crl";
			else return "";
		}
		public CrlCacheItem() {
			crl = null;
			issuer = new SBRDN.TElRelativeDistinguishedName();
			distributionPoint = null;
			hash = SBUtils.__Global.EmptyArray();
			nextUpdate = SBDateUtils.__Global.EmptyDateTime();
			invalid = false;
		}
		public override void Destroy() {
			crl = null;
			object obj = issuer;
			SBUtils.__Global.FreeAndNil(ref obj);
			issuer = (SBRDN.TElRelativeDistinguishedName)obj;
			obj = distributionPoint;
			SBUtils.__Global.FreeAndNil(ref obj);
			distributionPoint = (SBCRL.TElIssuingDistributionPointCRLExtension)obj;
			SBUtils.__Global.ReleaseArray(ref hash);
			base.Destroy();
		}
		public void Assign(SBCRL.TElAbstractCRL source) {
			crl = source;
			hash = crl.GetCRLHash(28932);
			crl.Issuer.CopyTo(issuer);
			if (16 == (16 & crl.Extensions.Included)) {
				object extension = distributionPoint;
				SBUtils.__Global.FreeAndNil(ref extension);
				distributionPoint = (SBCRL.TElIssuingDistributionPointCRLExtension)extension;
				distributionPoint = new SBCRL.TElIssuingDistributionPointCRLExtension();
				distributionPoint.Value = crl.Extensions.IssuingDistributionPoint.Value;
			}
			nextUpdate = crl.NextUpdate;
		}
		public override bool IsObjectLoaded() => SBUtils.__Global.IsAlive(crl);
		public override bool IsInvalidObject() => invalid;
		public override bool LoadInfo(string info) {
			bool result = false;
			crl = null;
			if (!SBStrUtils.__Global.StringStartsWith(info, "crl;")) return result;
			string rest = SBStrUtils.__Global.StringSubstring(info, 4);
			int pos = SBStrUtils.__Global.StringIndexOf(rest, ';');
			if (pos < 0) return result;
			string field = SBStrUtils.__Global.StringSubstring(rest, 0, pos - 0);
			rest = SBStrUtils.__Global.StringSubstring(rest, pos + 1);
			string hashText = field;
			int hashTextLength;
			if ((object)field != null) hashTextLength = hashText.Length;
			else {
				hashTextLength = 0;
			}
			if (hashTextLength != 64) return result;
			hash = SBEncoding.__Global.Base16DecodeString(field);
			pos = SBStrUtils.__Global.StringIndexOf(rest, ';');
			if (pos < 0) return result;
			field = SBStrUtils.__Global.StringSubstring(rest, 0, pos - 0);
			rest = SBStrUtils.__Global.StringSubstring(rest, pos + 1);
			byte[] decoded = SBEncoding.__Global.Base64DecodeArray(field);
			SBRDN.TElRelativeDistinguishedName rdn = issuer;
			byte[] rdnData = decoded;
			int rdnOffset = 0;
			byte[] rdnBytes = decoded;
			int rdnSize;
			if (decoded != null) rdnSize = ((System.Array)rdnBytes).Length;
			else {
				rdnSize = 0;
			}
			if (!rdn.LoadFromBuffer(rdnData, rdnOffset, rdnSize, true)) return result;
			pos = SBStrUtils.__Global.StringIndexOf(rest, ';');
			if (pos < 0) return result;
			field = SBStrUtils.__Global.StringSubstring(rest, 0, pos - 0);
			rest = SBStrUtils.__Global.StringSubstring(rest, pos + 1);
			object extension = distributionPoint;
			SBUtils.__Global.FreeAndNil(ref extension);
			distributionPoint = (SBCRL.TElIssuingDistributionPointCRLExtension)extension;
			string pointText = field;
			int pointTextLength;
			if ((object)field != null) pointTextLength = pointText.Length;
			else {
				pointTextLength = 0;
			}
			if (pointTextLength > 0) {
				decoded = SBEncoding.__Global.Base64DecodeArray(field);
				distributionPoint = new SBCRL.TElIssuingDistributionPointCRLExtension();
				distributionPoint.Value = decoded;
			}
			nextUpdate = SBDateUtils.__Global.GeneralizedTimeToDateTime(rest);
			return true;
		}
		public override void LoadObject(byte[] data) {
			invalid = false;
			crl = SBCRL.__Global.CRLObjectFactory().CreateDefaultCRLObject();
			object obj;
			try {
				SBCRL.TElAbstractCRL target = crl;
				byte[] buffer = data;
				int offset = 0;
				byte[] bytes = data;
				int size;
				if (data != null) size = ((System.Array)bytes).Length;
				else {
					size = 0;
				}
				if (target.LoadFromBuffer(buffer, offset, size) != 0 || !SBBufferUtils.__Global.CompareContent(crl.GetCRLHash(28932), hash)) {
					invalid = true;
					obj = crl;
					SBUtils.__Global.FreeAndNil(ref obj);
					crl = (SBCRL.TElAbstractCRL)obj;
				}
			} catch (System.Exception) {
				invalid = true;
				obj = crl;
				SBUtils.__Global.FreeAndNil(ref obj);
				crl = (SBCRL.TElAbstractCRL)obj;
				throw;
			}
		}
		public override string SaveInfo() {
			byte[] issuerData = issuer.SaveToBuffer();
			byte[] pointData;
			if (SBUtils.__Global.IsAlive(distributionPoint)) pointData = distributionPoint.Value;
			else pointData = SBUtils.__Global.EmptyArray();
			string info = "crl;" + SBBufferUtils.__Global.BinaryToString(hash) + ";" + SBEncoding.__Global.Base64EncodeArray(issuerData, false) + ";" + SBEncoding.__Global.Base64EncodeArray(pointData, false) + ";" + SBDateUtils.__Global.DateTimeToGeneralizedTime(nextUpdate);
			SBUtils.__Global.ReleaseArray(ref issuerData);
			SBUtils.__Global.ReleaseArray(ref pointData);
			return info;
		}
		public override byte[] SaveObject() {
			if (IsObjectLoaded()) return crl.SaveToBuffer();
			else return SBUtils.__Global.EmptyArray();
		}
		public bool MatchesItem(CrlCacheItem other) {
			bool result = false;
			if (SBRDN.__Global.CompareRDN(issuer, other.GetIssuer())) {
				bool same = !SBUtils.__Global.IsAlive(distributionPoint) && !SBUtils.__Global.IsAlive(other.GetDistributionPoint());
				if (same) {
					result = true;
					return result;
				}
				same = SBUtils.__Global.IsAlive(distributionPoint) && SBUtils.__Global.IsAlive(other.GetDistributionPoint());
				if (!same) return result;
				if (!(distributionPoint.OnlySomeReasons == other.GetDistributionPoint().OnlySomeReasons && distributionPoint.OnlyContainsUserCerts == other.GetDistributionPoint().OnlyContainsUserCerts && distributionPoint.OnlyContainsCACerts == other.GetDistributionPoint().OnlyContainsCACerts && distributionPoint.OnlyContainsAttributeCerts == other.GetDistributionPoint().OnlyContainsAttributeCerts && distributionPoint.IndirectCRL == other.GetDistributionPoint().IndirectCRL)) return result;
				result = distributionPoint.DistributionPoint.Equals(other.GetDistributionPoint().DistributionPoint);
			}
			return result;
		}
		public bool MatchesCrl(SBCRL.TElAbstractCRL other) {
			bool result = false;
			if (SBRDN.__Global.CompareRDN(issuer, other.Issuer)) {
				bool same = !SBUtils.__Global.IsAlive(distributionPoint) && 0 == (16 & other.Extensions.Included);
				if (same) {
					result = true;
					return result;
				}
				same = SBUtils.__Global.IsAlive(distributionPoint) && 16 == (16 & other.Extensions.Included);
				if (!same) return result;
				SBCRL.TElIssuingDistributionPointCRLExtension otherPoint = other.Extensions.IssuingDistributionPoint;
				if (!(distributionPoint.OnlySomeReasons == otherPoint.OnlySomeReasons && distributionPoint.OnlyContainsUserCerts == otherPoint.OnlyContainsUserCerts && distributionPoint.OnlyContainsCACerts == otherPoint.OnlyContainsCACerts && distributionPoint.OnlyContainsAttributeCerts == otherPoint.OnlyContainsAttributeCerts && distributionPoint.IndirectCRL == otherPoint.IndirectCRL)) return result;
				result = distributionPoint.DistributionPoint.Equals(otherPoint.DistributionPoint);
			}
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public byte[] GetHash() => hash;
		[System.Runtime.CompilerServices.SpecialName]
		public SBRDN.TElRelativeDistinguishedName GetIssuer() => issuer;
		[System.Runtime.CompilerServices.SpecialName]
		public SBCRL.TElIssuingDistributionPointCRLExtension GetDistributionPoint() => distributionPoint;
		[System.Runtime.CompilerServices.SpecialName]
		public System.DateTime GetNextUpdate() => nextUpdate;
	}
}
