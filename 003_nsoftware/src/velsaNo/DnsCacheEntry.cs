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

	#endif
	#if SECUREBLACKBOX

	using SBCMSAttributesReg;
	using SBPKCS10Types;
	using SBWinCertStorageUtils;
	using SBTimestampingCommon;
	using SBTimestampServerTypes;

	#endif
	internal sealed class DnsCacheEntry : SBBaseClasses.TSBDisposableBase {
		protected internal System.DateTime timestamp;
		protected internal DnsCacheEntry previous;
		protected internal DnsCacheEntry next;
		protected internal string name;
		protected internal ushort resourceCode;
		protected internal SBDNSSEC.TElDNSMessage message;
		protected internal int Compare(string otherName, ushort otherCode) {
			int result = SBStrUtils.__Global.StringCompareIgnoreCase(name, otherName);
			if (result != 0) return result;
			if (resourceCode == otherCode) return result;
			if (resourceCode < otherCode) result = -1;
			else result = 1;
			return result;
		}
		protected internal bool IsExpired(int seconds) {
			if (seconds > 0) return SBDateUtils.__Global.DateTimeCompare(SBDateUtils.__Global.DateTimeUtcNow(), SBDateUtils.__Global.DateTimeAddSeconds(timestamp, seconds)) > 0;
			else return false;
		}
		public DnsCacheEntry(SBDNSSEC.TElDNSMessage dnsMessage) {
			resourceCode = (ushort)dnsMessage.Questions[0].ResourceCode;
			name = dnsMessage.Questions[0].Name;
			timestamp = SBDateUtils.__Global.DateTimeUtcNow();
			message = dnsMessage;
		}
		public override void Destroy() {
			DnsCacheEntry self = this;
			SBUtils.__Global.ReleaseString(ref name);
			object obj = message;
			SBUtils.__Global.FreeAndNil(ref obj);
			message = (SBDNSSEC.TElDNSMessage)obj;
			previous = null;
			self.SetNext(null);
			base.Destroy();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public System.DateTime GetTimestamp() => timestamp;
		[System.Runtime.CompilerServices.SpecialName]
		public void SetTimestamp(System.DateTime value) => timestamp = value;
		[System.Runtime.CompilerServices.SpecialName]
		public DnsCacheEntry GetPrevious() => previous;
		[System.Runtime.CompilerServices.SpecialName]
		public void SetPrevious(DnsCacheEntry value) => previous = value;
		[System.Runtime.CompilerServices.SpecialName]
		public DnsCacheEntry GetNext() => next;
		[System.Runtime.CompilerServices.SpecialName]
		public void SetNext(DnsCacheEntry value) => next = value;
		[System.Runtime.CompilerServices.SpecialName]
		public string GetName() => name;
		[System.Runtime.CompilerServices.SpecialName]
		public ushort GetResourceCode() => resourceCode;
		[System.Runtime.CompilerServices.SpecialName]
		public SBDNSSEC.TElDNSMessage GetMessage() => message;
		[System.Runtime.CompilerServices.SpecialName]
		public void SetMessage(SBDNSSEC.TElDNSMessage value) => message = value;
	}
}
