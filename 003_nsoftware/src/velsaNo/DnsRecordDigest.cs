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
	using SBCMSAttributesReg;
	using SBPKCS10Types;
	using SBWinCertStorageUtils;
	using SBTimestampingCommon;
	using SBTimestampServerTypes;

	#endif
	internal sealed class DnsRecordDigest : SBBaseClasses.TSBDisposableBase {
		private string digestText;
		private ushort recordCode;
		private string ownerName;
		private byte[] data;
		private string encodedText;
		private byte[] wireData;
		private string algorithmName;
		private void Recalculate() {
			wireData = SBDNSSEC.__Global.W(ownerName, data, recordCode);
			encodedText = SBDNSSEC.__Global.f(wireData, true);
			digestText = SBDNSSEC.__Global.p(wireData, algorithmName, true);
		}
		private void ApplyOwnerName(string value) {
			DnsRecordDigest self = this;
			if (!SBStrUtils.__Global.SameText(ownerName, value)) {
				ownerName = value;
				self.Recalculate();
			}
		}
		public DnsRecordDigest(string owner, string algorithm, byte[] recordData, ushort code) {
			DnsRecordDigest self = this;
			recordCode = code;
			ownerName = owner;
			data = SBBufferUtils.__Global.CloneArray(recordData);
			algorithmName = algorithm;
			self.Recalculate();
		}
		public override void Destroy() {
			SBUtils.__Global.ReleaseString(ref digestText);
			SBUtils.__Global.ReleaseString(ref ownerName);
			SBUtils.__Global.ReleaseArray(ref data);
			SBUtils.__Global.ReleaseString(ref encodedText);
			SBUtils.__Global.ReleaseArray(ref wireData);
			SBUtils.__Global.ReleaseString(ref algorithmName);
		}
		public void Update(byte[] recordData, ushort code) {
			DnsRecordDigest self = this;
			if (recordCode != code || !SBBufferUtils.__Global.CompareMem(data, recordData)) {
				recordCode = code;
				data = SBBufferUtils.__Global.CloneArray(recordData);
				self.Recalculate();
			}
		}
		[System.Runtime.CompilerServices.SpecialName]
		public string GetDigestText() => digestText;
		[System.Runtime.CompilerServices.SpecialName]
		public ushort GetRecordCode() => recordCode;
		[System.Runtime.CompilerServices.SpecialName]
		public string GetOwnerName() => ownerName;
		[System.Runtime.CompilerServices.SpecialName]
		public void SetOwnerName(string value) {
			DnsRecordDigest self = this;
			self.ApplyOwnerName(value);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public byte[] GetData() => data;
	}
}
