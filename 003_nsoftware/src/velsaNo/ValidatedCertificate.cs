/*
 * Supports certificate validation and CMS processing with a set of helper types. A certificate
 * subclass keeps a list of validation results and keeps one entry per EqualParams match, updating
 * that entry in place. A cache item indexes one certificate by its SHA-256 hash, subject and
 * expiry, writes that index with SaveInfo and the bytes with SaveObject, and on reload checks the
 * bytes against the stored hash. An OCSP response holder and CMS error types sit beside two
 * pull-style streams. EncryptingStream encrypts a source stream as it is read and keeps any AEAD
 * tag aside for GetTag; DecompressingStream inflates the compressed content parts of a PKCS#7
 * compressed-data object as it is read.
 */
using System;
using System.IO;
using System.Collections;

using SBTypes;
using SBBaseClasses;
using SBDateUtils;
using SBRDN;
using SBCustomCertStorage;
using SBOCSPClient;
using SBPKICommon;
using SBX509;
using SBPKCS7;
using SBCertValidator;
using SBUtils;
using SBConstants;
using SBStrUtils;
using SBCryptoProv;
using SBLists;
using SBEncoding;
using SBStreams;
using SBBufferUtils;
using SBSymmetricCrypto;
using SBPoly1305;
using SBZlib;

namespace velsaNo {
	/// <summary>
	/// Certificate that also owns a list of TElX509CertificateValidationResult objects; Destroy
	/// frees them with the certificate, and the expiry checks look only at index 0.
	/// </summary>
	[PopulateAsyncMethodsAttribute(false)]
	internal sealed class ValidatedCertificate : TElX509Certificate {
		/// <summary>
		/// Every entry is a TElX509CertificateValidationResult; Destroy and RemoveResult free the
		/// entries they drop.
		/// </summary>
		protected internal ArrayList results;
	
	  protected internal int DoGetResultCount() => results.Count;
	
	
		/// <summary>
		/// An out-of-range index gives null instead of throwing, so callers of GetResult must be
		/// ready for null.
		/// </summary>
		protected internal TElX509CertificateValidationResult DoGetResult(int index) {
			if ((index >= 0) && (index < results.Count)) return results[index] as TElX509CertificateValidationResult;
			else return null;
		}
		
		
		/// <summary>
		/// owner is not used; only the empty result list is created.
		/// </summary>
		public ValidatedCertificate(TSBComponentBase owner) {
			results = new ArrayList();
		}
		
		
		public ValidatedCertificate() : this(null) {
		}
		
		
		/// <summary>
		/// Frees each stored result, then the list itself, and only then runs base cleanup.
		/// </summary>
		public override void Destroy() {
			TElX509CertificateValidationResult result;
			object obj;
			
			int last = results.Count - 1;
			int index = 0;
			if (index <= last) {
				last++;
				do {
					result = results[index] as TElX509CertificateValidationResult;
					obj = result;
					SBUtils.__Global.FreeAndNil(ref obj);
					result = (TElX509CertificateValidationResult)obj;
					index++;
				} while (index != last);
			}
			
			obj = results;
			SBUtils.__Global.FreeAndNil(ref obj);
			results = (ArrayList)obj;
			base.Destroy();
		}
		
		
		/// <summary>
		/// If an existing result has EqualParams with the new one, that entry's Validity, Reason
		/// and LastValidatedTime are overwritten and -1 is returned, and the passed object is not
		/// stored. Otherwise the object is appended and its new index is returned. Example: with
		/// two stored results and no match, the call returns 2.
		/// </summary>
		public int AddResult(TElX509CertificateValidationResult result) {
			ValidatedCertificate self = this;
			
			int notAdded = -1;
			int last = results.Count - 1;
			int index = 0;
			if (index <= last) {
				last++;
				do {
					if (result.EqualParams(results[index] as TElX509CertificateValidationResult)) {
						self.GetResult(index).Validity = result.Validity;
						self.GetResult(index).Reason = result.Reason;
						self.GetResult(index).LastValidatedTime = result.LastValidatedTime;
						return notAdded;
					}
					
					index++;
				} while (index != last);
			}
			
			return results.Add(result);
		}
		
		
		/// <summary>
		/// Indices outside 0..Count-1 are ignored. The entry is taken out of the list before it is
		/// freed, so the list never holds a freed object.
		/// </summary>
		public void RemoveResult(int index) {
			TElX509CertificateValidationResult result;
			object obj;
			
			if ((index >= 0) && (index < results.Count)) {
				result = results[index] as TElX509CertificateValidationResult;
				results.RemoveAt(index);
				obj = result;
				SBUtils.__Global.FreeAndNil(ref obj);
				result = (TElX509CertificateValidationResult)obj;
			}
		}
		
		
		/// <summary>
		/// Returns the first result still fresh at time. LastValidatedTime must be set, and time
		/// must fall in the half-open range from LastValidatedTime up to LastValidatedTime plus
		/// lifetimeMillis. Example: validated at 10:00:00 with lifetimeMillis 60000, a time of
		/// 10:00:30 matches but 10:01:00 does not. Returns null when nothing matches or the list is
		/// empty.
		/// </summary>
		public TElX509CertificateValidationResult FindResult(DateTime time, int lifetimeMillis) {
			ValidatedCertificate self = this;
			
			TElX509CertificateValidationResult found = null;
			int last = results.Count - 1;
			int index = 0;
			if (index <= last) {
				last++;
				do {
					// Results whose LastValidatedTime is empty are skipped.
					if (!SBDateUtils.__Global.IsEmptyDateTime(self.GetResult(index).LastValidatedTime) && (SBDateUtils.__Global.DateTimeCompare(time, self.GetResult(index).LastValidatedTime) >= 0) && (SBDateUtils.__Global.DateTimeCompare(time, SBDateUtils.__Global.DateTimeAddMillis(self.GetResult(index).LastValidatedTime, lifetimeMillis)) < 0)) {
						found = self.GetResult(index);
						return found;
					}
					
					index++;
				} while (index != last);
			}
			
			return found;
		}
		
		
		/// <summary>
		/// Needs at least one result, since GetResult(0) is null on an empty list. True when result
		/// 0 is cvInvalid, was validated earlier than time, and has bit value 2 set in Reason.
		/// </summary>
		public bool IsCAExpiredBefore(DateTime time) {
			ValidatedCertificate self = this;
			
			return ((int)self.GetResult(0).Validity == (int)TSBCertificateValidity.cvInvalid) && (SBDateUtils.__Global.DateTimeCompare(self.GetResult(0).LastValidatedTime, time) < 0) && ((self.GetResult(0).Reason & 2) != 0);
		}
		
		
		/// <summary>
		/// True only when there is exactly one result, it is cvInvalid, and its Reason has bit
		/// value 1 or 16 set; other Reason bits are not checked.
		/// </summary>
		public bool IsOnlyExpired() {
			ValidatedCertificate self = this;
			
			return (self.GetResultCount() == 1) && ((int)self.GetResult(0).Validity == (int)TSBCertificateValidity.cvInvalid) && (((self.GetResult(0).Reason & 1) != 0) || ((self.GetResult(0).Reason & 16) != 0));
		}
		/// <summary>
		/// Forwards to DoGetResult, so a bad index yields null here as well.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public TElX509CertificateValidationResult GetResult(int index) {
			ValidatedCertificate self = this;
			return self.DoGetResult(index);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int GetResultCount() {
			ValidatedCertificate self = this;
			return self.DoGetResultCount();
		}
		/// <summary>
		/// Returns the shared metaclass, whose ActualType reports ValidatedCertificate.
		/// </summary>
		public override TElX509Certificate.MetaClass GetMetaClass() => Meta.Instance;
		public sealed class Meta : TElX509Certificate.MetaClass {
			internal static readonly ValidatedCertificate.Meta Instance;
			public Meta() {
			}
			public override System.Type ActualType => typeof(velsaNo.ValidatedCertificate);
			/// <summary>
			/// The static constructor creates the single Instance the first time Meta is used.
			/// </summary>
			static Meta() => Instance = new ValidatedCertificate.Meta();
		}
	}
	/// <summary>
	/// Cache entry for one certificate. The index fields (hash, subject, validTo) let lookups by
	/// subject or hash work before the certificate bytes are loaded; certificate stays null until
	/// Assign or LoadObject sets it.
	/// </summary>
	internal sealed class CertificateCacheItem : TElPKICacheItem {
		internal TElX509Certificate certificate;
		
		/// <summary>
		/// SHA-256 digest of the certificate; it names the cache file and is compared against the
		/// bytes on reload.
		/// </summary>
		internal byte[] hash;
		
		internal DateTime validTo;

		internal TElRelativeDistinguishedName subject;
		
		/// <summary>
		/// Set when loaded bytes fail to parse or do not match the hash; an invalid item never
		/// passes IsIssuerOf or Matches.
		/// </summary>
		internal bool invalid;
		
		
		/// <summary>
		/// The name is the text form of the first 16 hash bytes, lowercased, plus .cer. A hash
		/// shorter than 16 bytes, such as the empty one from the constructor, yields an empty name.
		/// </summary>
		protected override string GetFilename() {
			int length;
			if (hash != null) length = hash.Length;
			else length = 0;
			
			if (length >= 16) return SBStrUtils.__Global.StringToLower(SBBufferUtils.__Global.BinaryToString(hash, (int)(0), (int)(16))) + ".cer";
			else return "";
		}
		
		
		public CertificateCacheItem() {
			certificate = null;
			subject = new TElRelativeDistinguishedName();
			hash = SBUtils.__Global.EmptyArray();
			validTo = SBDateUtils.__Global.EmptyDateTime();
			invalid = false;
		}
		
		
		public override void Destroy() {
			certificate = null;
			object obj = subject;
			SBUtils.__Global.FreeAndNil(ref obj);
			subject = (TElRelativeDistinguishedName)obj;
			SBUtils.__Global.ReleaseArray(ref hash);
			base.Destroy();
		}
		
		
		/// <summary>
		/// The subject RDN is copied into the item's own object rather than shared, so Destroy can
		/// free it independently of cert.
		/// </summary>
		public void Assign(TElX509Certificate cert) {
			certificate = cert;
			hash = SBBufferUtils.__Global.DigestToByteArray256(certificate.GetHashSHA256());
			certificate.SubjectRDN.CopyTo(subject);
			validTo = certificate.ValidTo;
		}
		
		
		/// <summary>
		/// Turns false after LoadObject frees a certificate whose hash did not match.
		/// </summary>
		public override bool IsObjectLoaded() => SBUtils.__Global.IsAlive(certificate);
		
		
		public override bool IsInvalidObject() => invalid;
		
		
		/// <summary>
		/// Parses the record SaveInfo writes: cer; then a 64-character Base16 hash, then a Base64
		/// subject RDN, then the expiry as GeneralizedTime text. Returns false at the first missing
		/// separator, wrong hash length or unparsable RDN; hash may already be replaced when a
		/// later field fails. certificate is cleared first, so the bytes must be loaded again.
		/// </summary>
		public override bool LoadInfo(string info) {
			bool result = false;
			certificate = null;
			if (!SBStrUtils.__Global.StringStartsWith(info, "cer;")) return result;
			string rest = SBStrUtils.__Global.StringSubstring(info, 4);
			int pos = SBStrUtils.__Global.StringIndexOf(rest, ';');
			if (pos < 0) return result;
			string field = SBStrUtils.__Global.StringSubstring(rest, (int)(0), (int)(pos - 0));
			rest = SBStrUtils.__Global.StringSubstring(rest, pos + 1);
			string hashText = field;
			int hashLength;
			if (field != null) hashLength = hashText.Length;
			else hashLength = 0;
			
			// A 32-byte SHA-256 digest is 64 Base16 characters; any other length is rejected.
			if (hashLength != 64) return result;
			hash = SBEncoding.__Global.Base16DecodeString(field);
			pos = SBStrUtils.__Global.StringIndexOf(rest, ';');
			if (pos < 0) return result;
			field = SBStrUtils.__Global.StringSubstring(rest, (int)(0), (int)(pos - 0));
			rest = SBStrUtils.__Global.StringSubstring(rest, pos + 1);
			byte[] rdnData = SBEncoding.__Global.Base64DecodeArray(field);
			TElRelativeDistinguishedName rdn = subject;
			byte[] buffer = rdnData;
			int start = (int)(0);
			
			byte[] sizeSource = rdnData;
			int size;
			if (rdnData != null) size = sizeSource.Length;
			else size = 0;
			
			if (!rdn.LoadFromBuffer(buffer, start, size, true)) return result;
			// Everything after the second separator is taken as the time text.
			validTo = SBDateUtils.__Global.GeneralizedTimeToDateTime(rest);
			return true;
		}
		
		
		/// <summary>
		/// Parses data into a new certificate and recomputes its SHA-256. A mismatch with the
		/// stored hash marks the item invalid and frees the certificate. A parse exception also
		/// marks it invalid and frees it, then is rethrown.
		/// </summary>
		public override void LoadObject(byte[] data) {
			invalid = false;
			certificate = new TElX509Certificate((TSBComponentBase)null);
			object obj;
			
			try {
				TElX509Certificate cert = certificate;
				byte[] buffer = data;
				int start = (int)(0);
				byte[] sizeSource = data;
				int size;
				if (data != null) size = sizeSource.Length;
				else size = 0;
				
				cert.LoadFromBuffer(buffer, start, size);
				if (!SBBufferUtils.__Global.CompareContent(SBBufferUtils.__Global.DigestToByteArray256(certificate.GetHashSHA256()), hash)) {
					invalid = true;
					obj = certificate;
					SBUtils.__Global.FreeAndNil(ref obj);
					certificate = (TElX509Certificate)obj;
				}
			}
			catch (Exception) {
				invalid = true;
				obj = certificate;
				SBUtils.__Global.FreeAndNil(ref obj);
				certificate = (TElX509Certificate)obj;
				throw;
			}
		}
		
		
		/// <summary>
		/// Writes the index record LoadInfo reads back; the temporary RDN encoding is released once
		/// it is in the string.
		/// </summary>
		public override string SaveInfo() {
			byte[] rdnData = subject.SaveToBuffer();
			string info = "cer;" + SBBufferUtils.__Global.BinaryToString(hash) + ";" + SBEncoding.__Global.Base64EncodeArray(rdnData, false) + ";" + SBDateUtils.__Global.DateTimeToGeneralizedTime(validTo);
			SBUtils.__Global.ReleaseArray(ref rdnData);
			return info;
		}
		
		
		/// <summary>
		/// SaveToBuffer is first called into an empty array to obtain size, then again into the
		/// array resized to that size. Without a loaded certificate an empty array is returned.
		/// </summary>
		public override byte[] SaveObject() {
			byte[] data;
			
			if (IsObjectLoaded()) {
				data = SBUtils.__Global.EmptyArray();
				int size = (int)(0);
				certificate.SaveToBuffer(ref data, ref size);
				SBUtils.__Global.SetLength(ref data, size);
				certificate.SaveToBuffer(ref data, ref size);
				SBUtils.__Global.SetLength(ref data, size);
			}
			else data = SBUtils.__Global.EmptyArray();
			return data;
		}
		
		
		/// <summary>
		/// Both names must have the same number of entries, and each issuer value must appear among
		/// the subject values under the same OID; entry order is not compared. An invalid item
		/// returns false.
		/// </summary>
		public bool IsIssuerOf(TElX509Certificate cert) {
			bool result = false;
			if (invalid) return result;
			TElRelativeDistinguishedName issuer = cert.IssuerRDN;
			if (issuer.Count != subject.Count) return result;
			SBLists.TElByteArrayList values = new SBLists.TElByteArrayList();
			try {
				int last = issuer.Count - 1;
				int index = 0;
				if (index <= last) {
					last++;
					do {
						subject.GetValuesByOID(issuer.get_OIDs(index), values);
						// One issuer value missing from the subject ends the check; the finally
						// block still frees values.
						if (values.IndexOf(issuer[index]) == -1) {
							return result;
						}
						
						index++;
					} while (index != last);
				}
			}
			finally {
				object obj = values;
				SBUtils.__Global.FreeAndNil(ref obj);
				values = (SBLists.TElByteArrayList)obj;
			}
			
			return true;
		}
		
		
		/// <summary>
		/// Checks run only when option bit 2 is set; otherwise any valid item matches. Each
		/// selected criterion must pass: subject RDN for criteria bit 2, and certificate hash for
		/// criteria bit 4096.
		/// </summary>
		public bool Matches(TElCertificateLookup lookup) {
			bool result = false;
			if (invalid) return result;
			if ((2 & lookup.Options) == 2) {
				bool matched;
				if ((2 & lookup.Criteria) == 2) {
					// Option bit 4 selects string-based RDN comparison, option bit 1 selects the
					// strict form over the nonstrict one. Each else pairs with the nearest if,
					// giving four combinations.
					if ((4 & lookup.Options) == 4) if ((1 & lookup.Options) == 1) matched = SBRDN.__Global.CompareRDNAsStrings(lookup.SubjectRDN, subject);
					else  matched = SBRDN.__Global.NonstrictCompareRDNAsStrings(lookup.SubjectRDN, subject);
					else if ((1 & lookup.Options) == 1) matched = SBRDN.__Global.CompareRDN(lookup.SubjectRDN, subject);
					else  matched = SBRDN.__Global.NonstrictCompareRDN(lookup.SubjectRDN, subject);

					if (!matched) return result;
				}
				
				// The hash comparison runs only when the lookup's hash algorithm is 28932; under
				// any other algorithm id this criterion causes no mismatch.
				if (((4096 & lookup.Criteria) == 4096) && (lookup.CertificateHashAlgorithm == (28932))) {
					matched = SBBufferUtils.__Global.CompareContent(hash, lookup.CertificateHash);
					if (!matched) return result;
				}
			}
			
			return true;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public byte[] GetHash() => hash;
		[System.Runtime.CompilerServices.SpecialName]
		public System.DateTime GetValidTo() => validTo;
	}
	/// <summary>
	/// Holds one OCSP response with a state, a numeric code and a message, all starting empty or
	/// zero.
	/// </summary>
	internal sealed class OcspResponseEntry {
		internal TElOCSPResponse response;
		
		internal int state;
		
		internal int code;
		
		internal string message;
		
		public OcspResponseEntry() {
			response = null;
			state = 0;
			code = 0;
			message = "";
		}
		[System.Runtime.CompilerServices.SpecialName]
		public TElOCSPResponse GetResponse() => response;
		[System.Runtime.CompilerServices.SpecialName]
		public int GetCode() => code;
		[System.Runtime.CompilerServices.SpecialName]
		public string GetMessage() => message;
	}
	/// <summary>
	/// The second constructor passes a format string and one integer argument to the base class to
	/// build the message.
	/// </summary>
	internal class CmsError : ESecureBlackboxError {
		public CmsError(int code, string message) : base(code, message) {
		}
		
		
		public CmsError(int code, int value, string format, int argument) : base(code, value, format, argument) {
		}
	}
	internal sealed class CmsSubError : CmsError {
		public CmsSubError(int code, string message) : base(code, message) {
		}
	}
	/// <summary>
	/// Read-only pull stream that encrypts its source on demand. Each pass reads up to 32768 source
	/// bytes, encrypts them, returns what fits and keeps the rest in buffered for the next Read.
	/// When the source is exhausted, encryption is finalized once; for AEAD algorithms the tag is
	/// held in tag and given out through GetTag, not in the stream data. Write, SetLength and the
	/// Position setter do nothing.
	/// </summary>
	internal sealed class EncryptingStream : System.IO.Stream, IDisposable {
		internal System.IO.Stream source;
		
		internal SBSymmetricCrypto.TElSymmetricCrypto crypto;
		
		internal SBSymmetricCrypto.TElSymmetricKeyMaterial keyMaterial;
		
		/// <summary>
		/// Source bytes consumed so far; reads stop at sourceSize.
		/// </summary>
		internal long bytesRead;
		
		internal long position;
		
		internal byte[] tag;
		
		internal byte[] buffered;
		
		/// <summary>
		/// Number of valid bytes at the front of buffered; the array itself may be larger.
		/// </summary>
		internal int bufferedCount;
		
		internal int algorithm;
		
		internal long sourceSize;
		
		internal long outputSize;
		
		/// <summary>
		/// Set after FinalizeEncryption runs, so it is called only once.
		/// </summary>
		internal bool finalized;
		
		protected internal TSBProgressEvent progress;
		
		
		/// <summary>
		/// Copies up to count buffered bytes out and shifts the rest to the front. Example: with
		/// 100 buffered and count 40, 40 bytes are returned and 60 are left starting at index 0.
		/// </summary>
		internal int TakeBuffered(byte[] buffer, int offset, int count) {
			int taken = (int)SBUtils.__Global.Min((long)count, (long)bufferedCount);
			if (taken == 0) return taken;
			SBBufferUtils.__Global.SBMove(buffered, (int)(0), buffer, offset, taken);
			bufferedCount -= taken;
			if (bufferedCount > 0) SBBufferUtils.__Global.SBMove(buffered, taken, buffered, (int)(0), bufferedCount);
			return taken;
		}
		
		
		internal void AddBuffered(byte[] buffer, int offset, int count) {
			int capacity = SBUtils.__Global.GetLength(buffered);
			// Because + binds tighter than &, capacity grows to the total rounded up to a multiple
			// of 32768. Example: 0 buffered plus 40000 new gives 72767 & ~32767 = 65536.
			if (bufferedCount + count > capacity) SBUtils.__Global.SetLength(ref buffered, bufferedCount + count + 32767 & ~32767);
			SBBufferUtils.__Global.SBMove(buffer, offset, buffered, bufferedCount, count);
			bufferedCount += count;
		}
		
		
		/// <summary>
		/// Block-cipher constructor. Id 28673 uses the default mode and every other id uses CBC,
		/// always with PKCS5 padding. Key and IV are copied into new key material.
		/// </summary>
		public EncryptingStream(System.IO.Stream stream, int algorithmId, byte[] key, byte[] iv, int limit = 0, SBCryptoProv.TElCustomCryptoProviderManager manager = null) {
			SBSymmetricCrypto.TElSymmetricCryptoFactory factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
			try {
				factory.CryptoProviderManager = manager;

				TSBSymmetricCryptoMode mode;
				if (algorithmId != (28673)) mode = TSBSymmetricCryptoMode.cmCBC;
				else mode = TSBSymmetricCryptoMode.cmDefault;
				
				crypto = factory.CreateInstance(algorithmId, mode);
			}
			finally {
				object obj = factory;
				SBUtils.__Global.FreeAndNil(ref obj);
				factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)obj;
			}
			
			if (crypto != null) {
				keyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(manager, (SBCryptoProv.TElCustomCryptoProvider)null);
				keyMaterial.Key = SBBufferUtils.__Global.CloneArray(key);
				keyMaterial.IV = SBBufferUtils.__Global.CloneArray(iv);
				crypto.KeyMaterial = keyMaterial;
				crypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
			}
			else throw new CmsError(8200, algorithmId, "Unsupported algorithm: {0}", algorithmId);
			
			crypto.InitializeEncryption();
			source = stream;
			bytesRead = 0;
			position = 0;
			buffered = SBUtils.__Global.EmptyArray();
			bufferedCount = 0;
			tag = SBUtils.__Global.EmptyArray();
			algorithm = algorithmId;
			// A limit of 0 means all remaining bytes of the stream; otherwise the smaller of limit
			// and what remains.
			if (limit == 0) sourceSize = SBStreams.__Global.StreamBytesRemaining(stream);
			else sourceSize = SBUtils.__Global.Min((long)limit, SBStreams.__Global.StreamBytesRemaining(stream));
			
			// PKCS5 always adds padding, so the length rounds up to the next whole block even when
			// already aligned. Example: 100 bytes with 16-byte blocks gives (6+1)*16 = 112, and 96
			// bytes also gives 112.
			if ((crypto.BlockSize != 1) && (crypto.BlockSize != 0)) outputSize = (sourceSize / crypto.BlockSize + (1)) * crypto.BlockSize;
			else outputSize = sourceSize;
			finalized = false;
		}
		
		
		/// <summary>
		/// Accepts only id 28707 and builds a GOST 28147 cipher in CFB8 mode with the given
		/// parameter set and key meshing; Length equals sourceSize.
		/// </summary>
		public EncryptingStream(System.IO.Stream stream, int algorithmId, byte[] key, byte[] iv, byte[] paramSet, int limit = 0, SBCryptoProv.TElCustomCryptoProviderManager manager = null) {
			if (algorithmId != (28707)) throw new CmsError(8200, algorithmId, "Unsupported algorithm: {0}", algorithmId);
			
			crypto = new SBSymmetricCrypto.TElGOST28147SymmetricCrypto(SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCFB8, (SBCryptoProv.TElCustomCryptoProvider)null);
			if (crypto != null) {
				((object)crypto as SBSymmetricCrypto.TElGOST28147SymmetricCrypto).ParamSet = paramSet;
				((object)crypto as SBSymmetricCrypto.TElGOST28147SymmetricCrypto).UseKeyMeshing = true;
				keyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(manager, (SBCryptoProv.TElCustomCryptoProvider)null);
				keyMaterial.Key = SBBufferUtils.__Global.CloneArray(key);
				keyMaterial.IV = SBBufferUtils.__Global.CloneArray(iv);
				crypto.KeyMaterial = keyMaterial;
			}
			else throw new CmsError(8200, algorithmId, "Unsupported algorithm: {0}", algorithmId);
			
			crypto.InitializeEncryption();
			source = stream;
			bytesRead = 0;
			position = 0;
			buffered = SBUtils.__Global.EmptyArray();
			bufferedCount = 0;
			tag = SBUtils.__Global.EmptyArray();
			algorithm = algorithmId;
			if (limit == 0) sourceSize = SBStreams.__Global.StreamBytesRemaining(stream);
			else sourceSize = SBUtils.__Global.Min((long)limit, SBStreams.__Global.StreamBytesRemaining(stream));
			outputSize = sourceSize;
			finalized = false;
		}
		
		
		/// <summary>
		/// AEAD constructor. It sets no padding, a 16-byte tag and the given nonce. Length is
		/// sourceSize because the tag is kept out of the data.
		/// </summary>
		public EncryptingStream(byte[] associatedData, System.IO.Stream stream, int algorithmId, byte[] key, byte[] nonce, int limit = 0, SBCryptoProv.TElCustomCryptoProviderManager manager = null) {
			byte[] unused = null;
			if (!SBConstants.__Global.IsAEADAlgorithm(algorithmId)) throw new CmsError(8200, algorithmId, "Unsupported algorithm: {0}", algorithmId);
			
			SBSymmetricCrypto.TElSymmetricCryptoFactory factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
			try {
				factory.CryptoProviderManager = manager;
				crypto = SBMessages.__Global.L(factory, algorithmId);
			}
			finally {
				object obj = factory;
				SBUtils.__Global.FreeAndNil(ref obj);
				factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)obj;
			}
			
			if (crypto != null) {
				keyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(manager, (SBCryptoProv.TElCustomCryptoProvider)null);
				keyMaterial.Key = SBBufferUtils.__Global.CloneArray(key);
				crypto.KeyMaterial = keyMaterial;
				crypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
				crypto.TagSize = 16;
				crypto.Nonce = nonce;
			}
			else throw new CmsError(8200, algorithmId, "Unsupported algorithm: {0}", algorithmId);
			
			source = stream;
			bytesRead = 0;
			position = 0;
			buffered = SBUtils.__Global.EmptyArray();
			bufferedCount = 0;
			tag = SBUtils.__Global.EmptyArray();
			algorithm = algorithmId;
			if (limit == 0) sourceSize = SBStreams.__Global.StreamBytesRemaining(stream);
			else sourceSize = SBUtils.__Global.Min((long)limit, SBStreams.__Global.StreamBytesRemaining(stream));
			outputSize = sourceSize;
			// CCM needs the associated-data and payload sizes before InitializeEncryption; the
			// payload size is sourceSize cast to int.
			if (crypto.Mode == TSBSymmetricCryptoMode.cmCCM) {
				crypto.AssociatedDataSize = SBUtils.__Global.GetLength(associatedData);
				crypto.PayloadSize = (int)(sourceSize);
			}
			
			crypto.InitializeEncryption();
			// Id 29953 is handled through the ChaCha20-Poly1305 class, which takes the AAD as a
			// property after initialization. Other AEAD ciphers receive the associated data
			// through EncryptUpdate, and AssociatedData is switched off before any payload is
			// encrypted.
			if (algorithmId == (29953)) {
				((object)crypto as SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto).Poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
				((object)crypto as SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto).AAD = associatedData;
			}
			else {
				if (SBUtils.__Global.GetLength(associatedData) > 0) {
					SBUtils.__Global.SetLength(ref unused, 1);
					int outSize = (int)(1);
					crypto.EncryptUpdate(associatedData, (int)(0), SBUtils.__Global.GetLength(associatedData), ref unused, (int)(0), ref outSize);
				}
				
				crypto.AssociatedData = false;
			}
			
			finalized = false;
		}
		
		
		/// <summary>
		/// Frees the cipher and key material and releases both arrays. The source stream is left
		/// untouched.
		/// </summary>
		public void Release() {
			object obj;
			
			if (crypto != null) {
				obj = crypto;
				SBUtils.__Global.FreeAndNil(ref obj);
				crypto = (SBSymmetricCrypto.TElSymmetricCrypto)obj;
			}
			
			if (keyMaterial != null) {
				obj = keyMaterial;
				SBUtils.__Global.FreeAndNil(ref obj);
				keyMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial)obj;
			}
			
			SBUtils.__Global.ReleaseArray(ref buffered);
			SBUtils.__Global.ReleaseArray(ref tag);
		}
		
		
		public void Dispose() {
			Release();
			base.Dispose();
		}
		
		
		public override bool CanRead => true;
		public override bool CanSeek => true;
		public override bool CanWrite => true;
		public override long Length => outputSize;
		public override long Position {
			get => position;
			set { }
		}
		public override void Flush() {
		}
		/// <summary>
		/// Only a zero offset from End or Current is answered, with Length or the position; every
		/// other request returns 0 without moving.
		/// </summary>
		public override long Seek(long offset, System.IO.SeekOrigin origin) {
			if (origin == System.IO.SeekOrigin.End && offset == (0)) return outputSize;
			else if (origin == System.IO.SeekOrigin.Current && offset == (0)) return position;
			else return 0;
		}
		public override void SetLength(long value) {
		}
		/// <summary>
		/// Serves buffered ciphertext first, then loops: read a source chunk, encrypt it, copy what
		/// fits into buffer and buffer the rest. When the source returns nothing,
		/// FinalizeEncryption produces the last output and, for AEAD, the tag is separated.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count) {
			EncryptingStream self = this;

			byte[] chunk = null;
			byte[] output = null;
			byte[] tagValue = null;
			SBUtils.__Global.SetLength(ref chunk, 32768);
			int total = (int)(0);
			int remaining = count;
			int pos = offset;
			int taken = self.TakeBuffered(buffer, pos, remaining);
			pos += taken;
			remaining -= taken;
			position += taken;
			total += taken;

			while (true) {
				// The loop continues while the caller still wants bytes, or while nothing is
				// buffered and encryption is unfinished. So a request filled exactly still
				// encrypts one more chunk into the buffer, or finalizes if the source is
				// exhausted.
				if (!((remaining > 0) || ((bufferedCount == 0) && !finalized))) {
					break;
				}

				taken = source.Read(chunk, (int)(0), (int)SBUtils.__Global.Min((long)SBUtils.__Global.GetLength(chunk), sourceSize - bytesRead));
				bytesRead += taken;
				bool cancel = false;
				// Progress reports source bytes read against sourceSize; a handler that sets
				// cancel aborts with error 8213.
				if (progress != null) progress(this, sourceSize, bytesRead, ref cancel);
				if (cancel) throw new CmsError(8213, "Cancelled by user");

				int produced;
				if (taken > 0) {
					produced = (int)(0);
					crypto.EncryptUpdate(chunk, (int)(0), taken, ref output, (int)(0), ref produced);
					// The first EncryptUpdate fills in produced; if it reports 0, one block is
					// reserved before the second call writes into output.
					if (produced == 0) produced = crypto.BlockSize;
					SBUtils.__Global.SetLength(ref output, produced);
					crypto.EncryptUpdate(chunk, (int)(0), taken, ref output, (int)(0), ref produced);
				}
				else
					if (!finalized) {
					// Room for the final block plus, for AEAD, the tag.
					produced = crypto.BlockSize;
					if (SBConstants.__Global.IsAEADAlgorithm(algorithm)) produced += crypto.TagSize;
					SBUtils.__Global.SetLength(ref output, produced);
					crypto.FinalizeEncryption(ref output, (int)(0), ref produced);
					if (SBConstants.__Global.IsAEADAlgorithm(algorithm)) {
						// For 29953 the tag is read from the cipher's Tag property and its first
						// TagSize bytes are copied. For other AEAD ciphers the tag is the last
						// TagSize bytes of the final output, cut off so it is not returned as
						// data.
						if (algorithm == (29953)) {
							SBUtils.__Global.SetLength(ref tagValue, 16);
							tagValue = ((object)crypto as SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto).Tag;
							SBUtils.__Global.SetLength(ref tag, crypto.TagSize);
							int last = crypto.TagSize - 1;
							int index = (int)(0);
							if (index <= last) {
								last++;
								do {
									tag[index] = tagValue[index];
									index++;
								} while (index != last);
							}
						}
						else if (produced >= crypto.TagSize) {
							SBUtils.__Global.SetLength(ref tag, crypto.TagSize);
							produced -= crypto.TagSize;
							SBBufferUtils.__Global.SBMove(output, produced, tag, (int)(0), crypto.TagSize);
						}
					}

					finalized = true;
				}
				else produced = (int)(0);
				
				taken = (int)SBUtils.__Global.Min((long)produced, (long)remaining);
				SBBufferUtils.__Global.SBMove(output, (int)(0), buffer, pos, taken);
				pos += taken;
				position += taken;
				total += taken;
				remaining -= taken;
				// Output that does not fit in the caller's buffer waits in buffered for the next
				// Read.
				if (produced > taken) self.AddBuffered(output, taken, produced - taken);
				if (finalized && (bufferedCount == 0)) {
					break;
				}
			}
			
			SBUtils.__Global.ReleaseArray(ref chunk);
			SBUtils.__Global.ReleaseArray(ref output);
			return total;
		}

		
		public override void Write(byte[] buffer, int offset, int count) {
		}
		
		
		/// <summary>
		/// Copies up to count tag bytes into buffer at index and reports the number in written;
		/// sender and offset are ignored. Fails with error 8207 while no tag is held, which is the
		/// case before finalization and for non-AEAD algorithms.
		/// </summary>
		public void GetTag(object sender, long offset, byte[] buffer, int index, int count, ref int written) {
			if (SBUtils.__Global.GetLength(tag) == 0) throw new CmsError(8207, "Internal error");
			written = (int)SBUtils.__Global.Min((long)count, (long)SBUtils.__Global.GetLength(tag));
			SBBufferUtils.__Global.SBMove(tag, (int)(0), buffer, index, written);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void AddProgress(TSBProgressEvent handler) => progress = (TSBProgressEvent)System.Delegate.Combine((System.Delegate)progress, (System.Delegate)handler);
	}
	/// <summary>
	/// Read-only pull stream over the compressed content parts of a PKCS#7 compressed-data object.
	/// Parts are read in order and fed to zlib, and the OnOutput callback collects the inflated
	/// bytes in pending until Read hands them out.
	/// </summary>
	internal sealed class DecompressingStream : System.IO.Stream, IDisposable {
		
		
		private System.IO.Stream sourceStream;
		
		private SBPKCS7.TElPKCS7CompressedData compressedData;
		
		private int partIndex;
		
		/// <summary>
		/// Read offset inside the current part; reset to 0 when moving to the next part.
		/// </summary>
		private long partOffset;
		
		private SBZlib.TZlibContext zlibContext;
		
		private long compressedRead;
		
		private long position;
		
		private byte[] pending;
		
		private long compressedSize;
		
		/// <summary>
		/// Estimate: one byte beyond what is known while decompression runs, and exact once
		/// finished.
		/// </summary>
		private long length;
		
		private bool finished;
		
		protected internal TSBProgressEvent progress;
		
		/// <summary>
		/// Removes up to count bytes from the front of pending, shifting and shrinking the array,
		/// and returns how many were taken.
		/// </summary>
		private int TakePending(byte[] buffer, int offset, int count) {
			int taken = (int)SBUtils.__Global.Min((long)count, (long)SBUtils.__Global.GetLength(pending));
			SBBufferUtils.__Global.SBMove(pending, (int)(0), buffer, offset, taken);
			SBBufferUtils.__Global.SBMove(pending, taken, pending, (int)(0), SBUtils.__Global.GetLength(pending) - taken);
			SBUtils.__Global.SetLength(ref pending, SBUtils.__Global.GetLength(pending) - taken);
			return taken;
		}
		
		
		private void AppendPending(byte[] buffer, int offset, int count) {
			int oldLength = SBUtils.__Global.GetLength(pending);
			SBUtils.__Global.SetLength(ref pending, oldLength + count);
			SBBufferUtils.__Global.SBMove(buffer, offset, pending, oldLength, count);
		}
		
		
		/// <summary>
		/// Every block zlib produces is appended to pending; returning true lets decompression
		/// continue.
		/// </summary>
		private bool OnOutput(byte[] buffer, int size, object param) {
			DecompressingStream self = this;
			self.AppendPending(buffer, (int)(0), size);
			return true;
		}
		
		
		/// <summary>
		/// Totals the part sizes to bound reading and starts a zlib context; Release finalizes that
		/// context if reading did not finish.
		/// </summary>
		public DecompressingStream(SBPKCS7.TElPKCS7CompressedData data) {
			compressedData = data;
			partIndex = (int)(0);
			sourceStream = null;
			compressedRead = 0;
			partOffset = 0;
			position = 0;
			SBUtils.__Global.SetLength(ref pending, 0);
			compressedSize = 0;
			int last = data.CompressedContentPartCount - 1;
			int index = (int)(0);
			if (index <= last) {
				last++;
				do {
					compressedSize += data[index].Size;
					index++;
				} while (index != last);
			}
			
			// Starts at 1, so Length is non-zero before any data is read.
			length = (1);
			finished = false;
			progress = null;
			SBZlib.__Global.InitializeDecompressionEx(ref zlibContext, true);
		}
		
		
		/// <summary>
		/// Finalizes zlib only when Read has not already done so.
		/// </summary>
		public void Release() {
			if (!finished) SBZlib.__Global.FinalizeDecompressionEx(ref zlibContext);
			SBUtils.__Global.ReleaseArray(ref pending);
		}
		
		
		public void Dispose() {
			this.Release();
			base.Dispose();
		}
		
		
		public override bool CanRead => true;
		public override bool CanSeek => true;
		public override bool CanWrite => false;
		public override long Length => length;
		public override long Position {
			get => position;
			set { }
		}
		public override void Flush() {
		}
		public override long Seek(long offset, System.IO.SeekOrigin origin) {
			if (origin == System.IO.SeekOrigin.End && offset == (0)) return length;
			else if (origin == System.IO.SeekOrigin.Current && offset == (0)) return position;
			else return 0;
		}
		public override void SetLength(long value) {
		}
		/// <summary>
		/// Serves pending bytes first, then loops until the request is filled or all output is
		/// delivered. Each pass reads up to 32768 compressed bytes, decompresses them into pending
		/// and copies what fits.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count) {
			DecompressingStream self = this;
			byte[] chunk = null;
			SBUtils.__Global.SetLength(ref chunk, 32768);
			int total = (int)(0);
			int remaining = count;
			int pos = offset;
			int taken = self.TakePending(buffer, pos, remaining);
			pos += taken;
			remaining -= taken;
			position += taken;
			total += taken;

			try {
				while (true) {
					if (remaining <= 0) {
						break;
					}
					if (!finished) {
						// When sourceStream is set it is read directly, capped at the compressed
						// bytes still expected.
						if (sourceStream != null) taken = sourceStream.Read(chunk, (int)(0), (int)SBUtils.__Global.Min((long)SBUtils.__Global.GetLength(chunk), compressedSize - compressedRead));
						else {
							// A part read up to its Size is left behind for the next part,
							// starting at offset 0.
							if (partOffset >= compressedData[partIndex].Size) {
								partIndex++;
								partOffset = 0;
							}
							
							if (partIndex < compressedData.CompressedContentPartCount) {
								taken = compressedData[partIndex].Read(chunk, (int)(0), (int)SBUtils.__Global.Min((long)SBUtils.__Global.GetLength(chunk), compressedSize - compressedRead), partOffset);
								partOffset += taken;
							}
							else taken = (int)(0);
						}
						
						compressedRead += taken;
						bool cancel = false;
						if (taken > 0) SBZlib.__Global.DecompressEx(ref zlibContext, chunk, (uint)taken, new SBZlib.TSBZLibOutputFunc(this.OnOutput), null);
						else {
							SBZlib.__Global.FinalizeDecompressionEx(ref zlibContext);
							finished = true;
						}
						
						if (progress != null) progress(this, compressedSize, compressedRead, ref cancel);
						if (cancel) throw new CmsError(8213, "Cancelled by user");
					}
					
					int available = SBUtils.__Global.GetLength(pending);
					taken = (int)SBUtils.__Global.Min((long)available, (long)remaining);
					self.TakePending(buffer, pos, remaining);
					pos += taken;
					position += taken;
					total += taken;
					remaining -= taken;
					// Example: at position 500 with 200 bytes pending, Length is 701 while running
					// and 700 once finished.
					if (!finished) length = position + SBUtils.__Global.GetLength(pending) + (1);
					else length = position + SBUtils.__Global.GetLength(pending);
					if (finished && (SBUtils.__Global.GetLength(pending) == 0)) {
						break;
					}
				}
			}
			finally {
				SBUtils.__Global.ReleaseArray(ref chunk);
			}
			
			return total;
		}

		
		public override void Write(byte[] buffer, int offset, int count) {
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void AddProgress(TSBProgressEvent handler) => progress = (TSBProgressEvent)System.Delegate.Combine((System.Delegate)progress, (System.Delegate)handler);
	}
}
