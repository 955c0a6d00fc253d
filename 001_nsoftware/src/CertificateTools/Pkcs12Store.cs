/*
 * Loads a PKCS#12 (PFX) store from bytes or from a file path, decrypts its password-protected
 * parts, and exposes the certificates and private keys it holds. Load stores the password and raw
 * input, then ParsePfx walks the authenticated-safe bags into ParseSafeContents. That fills the
 * inherited Certificates list and the private keyBags list. Key accessors later find a key bag by
 * local key id and decrypt it on demand with the stored Password.
 * BuildPrivateKeyInfoFromDecrypted, GetKeyAlgorithmType and GetAsymmetricKey record the key's
 * algorithm OID in keyAlgorithmOid, and GetPrivateKeyPem reads that field after building the key.
 */
using System;
using System.Security.Cryptography;
using Asn1Support;
namespace CertificateTools{
	internal class Pkcs12Store : CertificateStoreBase {
		/// <summary>
		/// When true, FindKeyBag returns the first key bag if no bag matches the requested local
		/// key id, so a store whose ids do not line up still yields a key.
		/// </summary>
		public bool UseFirstKeyFallback;
		/// <summary>
		/// Set as a side effect of decoding a key; GetPrivateKeyPem depends on the build step
		/// having set it just before the check.
		/// </summary>
		private string keyAlgorithmOid = "";
		/// <summary>
		/// Holds KeyBagEntry objects for both encrypted (shrouded) and plain key bags, in the order
		/// they appear in the store.
		/// </summary>
		private ObjectList keyBags = new ObjectList();
		protected internal Pkcs12Store(){
		}
		protected internal Pkcs12Store(bool useFirstKeyFallback)
		{
			this.UseFirstKeyFallback = useFirstKeyFallback;
		}
		public override byte[] GetRawData(){
			// For a file-based store this is the path bytes given to Load, not the file contents.
			return StoreData;
		}
		/// <summary>
		/// storeType 2 means data holds a file path; otherwise data is the store itself. Password,
		/// a copy of the input and the type are stored before parsing, so SaveEncrypted can later
		/// write back to the same path or buffer.
		/// </summary>
		public override void Load(int storeType, byte[] data, string password){
			Password = password;
			StoreData = StringUtil.CopyBytes(data);
			StoreType = storeType;
			if (storeType == 2){
				byte[] fileData = KeyCodec.ReadFileBytes(StringUtil.BytesToString(data));
				// A missing or empty file leaves the store empty rather than failing.
				if (fileData == null || fileData.Length == 0){
					return;
				}
				data = fileData;
			}
			else if (data.Length == 0){
				return;
			}
			// Non-binary input is decoded first, so the parser always receives binary DER.
			if (!StringUtil.IsBinary(data)){
				data = StringUtil.Decode(1, data);
			}
			try{
				ParsePfx(data);
			}catch (NativeException ex) {
				// Unsupported-algorithm errors, such as PBES1 in FIPS mode, pass through
				// unchanged; every other failure is reported as a bad format or wrong password.
				if (ex.GetCode() == UnsupportedErrorCode){
					throw ex;
				}
				throw new NativeException(ex, "Cannot open certificate store: Invalid format or the specified password is not correct.");
			}
		}
		private void ParsePfx(byte[] data) {
			PfxDecoder decoder = new PfxDecoder();
			decoder.Decode(data);
			SafeBagCollection bags = new SafeBagCollection();
			// Only an authenticated safe whose content is an octet string is parsed; otherwise no
			// bags are read and the store stays empty.
			if ((decoder.AuthSafe.Content.Value is OctetStringContent)){
				AsnParser parser = new AsnParser(((OctetStringContent)decoder.AuthSafe.Content.Value).Data);
				bags.Parse(parser);
			}
			for (int i = 0; i < bags.Items.Count; i++){
				SafeBagEntry entry = bags.Items[i];
				if (entry.PlainData != null){
					ParseSafeContents(entry.PlainData);
				}
				else if (entry.EncryptedData != null){
					EncryptedDataBag encrypted = entry.EncryptedData;
					byte[] contents = DecryptWithPasswordFallback(encrypted.ContentInfo.EncryptedContent.GetBytes(), encrypted.ContentInfo.Algorithm);
					ParseSafeContents(contents);
				}
			}
		}
		/// <summary>
		/// Sorts each safe bag by the type of its value: X.509 certificate bags go to Certificates,
		/// and shrouded or plain key bags go to keyBags. Each keeps its localKeyId and friendlyName
		/// attributes so certificates and keys can be paired later. Bags of any other type are
		/// skipped.
		/// </summary>
		private void ParseSafeContents(byte[] data){
			SafeContentsDecoder decoder = new SafeContentsDecoder();
			decoder.Decode(data);
			for (int i = 0; i < decoder.Count(); i++){
				SafeBagInfo bag = (SafeBagInfo)decoder.GetItem(i);
				if (bag.Bag.Value is CertBagSpec){
					CertBagSpec certBag = (CertBagSpec)bag.Bag.Value;
					// Only the PKCS#9 x509Certificate certificate type is accepted; other
					// certificate types in a cert bag are ignored.
					if (certBag.CertType.Oid.Equals("1.2.840.113549.1.9.22.1")){
						RawCertificate certificate = new RawCertificate();
						certificate.Decode(((OctetStringHolder)certBag.CertValue.Value).Data);
						CertificateRecord record = new CertificateRecord();
						record.LocalKeyId = GetAttributeValue(bag.Attributes.Items, "1.2.840.113549.1.9.21");
						record.FriendlyName = GetAttributeValue(bag.Attributes.Items, "1.2.840.113549.1.9.20");
						record.Certificate = certificate;
						Certificates.Add(record);
					}
				}else if (bag.Bag.Value is EncryptedPrivateKeyInfo){
					KeyBagEntry encryptedKey = new KeyBagEntry();
					encryptedKey.LocalKeyId = GetAttributeValue(bag.Attributes.Items, "1.2.840.113549.1.9.21");
					encryptedKey.FriendlyName = GetAttributeValue(bag.Attributes.Items, "1.2.840.113549.1.9.20");
					encryptedKey.EncryptedKeyInfo = (EncryptedPrivateKeyInfo)bag.Bag.Value;
					keyBags.Add(encryptedKey);
				}
				else if (bag.Bag.Value is PrivateKeyBagInfo){
					KeyBagEntry plainKey = new KeyBagEntry();
					plainKey.LocalKeyId = GetAttributeValue(bag.Attributes.Items, "1.2.840.113549.1.9.21");
					plainKey.FriendlyName = GetAttributeValue(bag.Attributes.Items, "1.2.840.113549.1.9.20");
					plainKey.PrivateKeyBag = (PrivateKeyBagInfo)bag.Bag.Value;
					keyBags.Add(plainKey);
				}
			}
		}
		/// <summary>
		/// Returns the first value of the matching attribute as a string, or an empty string when
		/// the attribute is absent or has an unexpected tag. localKeyId must be an OCTET STRING
		/// (tag 4) and becomes a hex string. friendlyName must be a BMPString (tag 30), decoded as
		/// UTF-16BE.
		/// </summary>
		private string GetAttributeValue(ObjectList attributes, string oid){
			for (int i = 0; i < attributes.Count; i++){
				AttributeEntry attribute = (AttributeEntry)attributes[i];
				if (attribute.AttrType.Oid.Equals(oid)){
					Asn1StringElement element = attribute.Values.GetItem(0);
					byte[] value = element.Data;
					if (oid.Equals("1.2.840.113549.1.9.21") && element.Tag == 4){
						return StringUtil.HexEncode(value, 0, value.Length).ToString() ?? "";
					}
					if (oid.Equals("1.2.840.113549.1.9.20") && element.Tag == 30){
						string name = StringUtil.DecodeString(value, "UTF-16BE");
						// Trailing NUL characters are trimmed, e.g. bytes 00 41 00 42 00 00 decode
						// to "AB\0" and return "AB".
						for (; name.Length > 0 && name[name.Length - 1] == '\0'; name = StringUtil.Substring(name, 0, name.Length - 1)){
						}
						return name;
					}
				}
			}
			return "";
		}
		/// <summary>
		/// Scans every certificate and keeps the last match, so later records win. "*" matches
		/// every record. Otherwise the normalized requested subject must appear inside the
		/// normalized certificate subject. An exact match on the encoded bytes also selects a
		/// record, whatever the subject test gave.
		/// </summary>
		public override string FindAliasFor(string subject, byte[] encoded){
			CertificateRecord match = null;
			for (int i = 0; i < Certificates.Count; i++){
				CertificateRecord record = (CertificateRecord)Certificates[i];
				if (subject.Equals("*")){
					match = record;
				}
				else if (KeyCodec.NormalizeDistinguishedName(GetSubject(record.Certificate)).IndexOf(KeyCodec.NormalizeDistinguishedName(subject), StringComparison.Ordinal) > -1){
					match = record;
				}
				if (StringUtil.BytesEqual(encoded, GetEncoded(record.Certificate))){
					match = record;
				}
			}
			if (match == null){
				return "";
			}
			return GetAlias(match.Certificate);
		}
		/// <summary>
		/// Decrypts with the stored password. A non-empty password that fails rethrows at once. For
		/// "" or "\0", whichever form failed or gave output that is not valid DER, the other form
		/// is tried. The retry's output is kept only if it is valid DER, and Password is restored
		/// in finally. If the retry throws, the first error, or the retry's own error when the
		/// first call succeeded, is rethrown as a NativeException. If the first call threw and the
		/// retry gave invalid DER, null is returned.
		/// </summary>
		private byte[] DecryptWithPasswordFallback(byte[] data, AlgorithmIdentifier2 algorithm) {
			byte[] result = null;
			System.Exception ex = null;
			try{
				result = DecryptContent(data, algorithm);
			}catch (System.Exception first){
				ex = first;
				if (!Password.Equals("") && !Password.Equals("\0")){
					throw first;
				}
			}
			if (Password.Equals("") || Password.Equals("\0")){
				if (result == null || !DerWriter.IsValidDer(result)){
					string originalPassword = Password;
					try{
						Password = (Password.Equals("") ? "\0" : "");
						byte[] retry = DecryptContent(data, algorithm);
						if (DerWriter.IsValidDer(retry)){
							result = retry;
						}
					}catch (System.Exception second){
						if (ex == null){
							ex = second;
						}
						if (ex is NativeException){
							throw (NativeException)ex;
						}
						throw new NativeException(ex);
					}
					finally{
						Password = originalPassword;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Handles PBES2, where only the HMAC-SHA256 PRF and AES-256-CBC, AES-128-CBC or
		/// DES-EDE3-CBC ciphers are accepted. It also handles the PKCS#12 PBE schemes using RC4,
		/// triple DES and RC2.
		/// </summary>
		private byte[] DecryptContent(byte[] data, AlgorithmIdentifier2 algorithm) {
			string oid = algorithm.AlgorithmOid;
			if (oid.Equals("1.2.840.113549.1.5.13")){
				Pbes2Parameters pbes2 = (Pbes2Parameters)algorithm.Parameters;
				byte[] salt = pbes2.KeyDerivation.Salt;
				int iterations = pbes2.KeyDerivation.IterationCount;
				string hashAlgorithm = pbes2.KeyDerivation.Prf.AlgorithmOid;
				string cipher = pbes2.EncryptionScheme.AlgorithmOid;
				// The PBES2 encryption-scheme parameters carry the IV as a DER OCTET STRING.
				DerWriter ivReader = new DerWriter(pbes2.EncryptionScheme.ParameterBytes);
				byte[] iv = ivReader.ReadOctetString();
				if (hashAlgorithm.Equals("1.2.840.113549.2.9")){
					hashAlgorithm = "hmacsha256";
				}
				else{
					throw new NativeException(271, "Cannot open certificate store: The specified hash algorithm is not supported for PBES2, oid=" + hashAlgorithm);
				}
				if (cipher.Equals("2.16.840.1.101.3.4.1.42")){
					cipher = "AES-256-CBC";
				}
				else if (cipher.Equals("2.16.840.1.101.3.4.1.2")){
					cipher = "AES-128-CBC";
				}
				else if (cipher.Equals("1.2.840.113549.3.7")){
					cipher = "DES-EDE3-CBC";
				}
				else{
					throw new NativeException(271, "Cannot open certificate store: The specified encryption algorithm is not supported for PBES2, oid=" + cipher);
				}
				return KeyCodec.DecryptWithCipher(data, Password, cipher, salt, false, hashAlgorithm, iterations, iv);
			}
			if (ByteConstants.FipsMode){
				throw new NativeException(UnsupportedErrorCode, "PBES1 algorithm " + oid + " is not supported in FIPS mode.");
			}
			// Key length depends on the scheme, e.g. 128 bits becomes a 16-byte key and 40 bits a
			// 5-byte key. An unrecognized OID leaves 0 and falls to the empty result below.
			int keyBits = 0;
			if (oid.Equals("1.2.840.113549.1.12.1.1")){
				keyBits = 128;
			}
			else if (oid.Equals("1.2.840.113549.1.12.1.2")){
				keyBits = 40;
			}
			else if (oid.Equals("1.2.840.113549.1.12.1.3")){
				keyBits = 192;
			}
			else if (oid.Equals("1.2.840.113549.1.12.1.4")){
				keyBits = 128;
			}
			else if (oid.Equals("1.2.840.113549.1.12.1.5")){
				keyBits = 128;
			}
			else if (oid.Equals("1.2.840.113549.1.12.1.6")){
				keyBits = 40;
			}
			Pbes1Parameters pbes1 = (Pbes1Parameters)algorithm.Parameters;
			Pbkdf1Derivation derivation = new Pbkdf1Derivation();
			derivation.SetIterations(pbes1.IterationCount);
			derivation.SetHashAlgorithm("SHA1");
			derivation.SetPassword(Password);
			try{
				byte[] key = derivation.DeriveKey(pbes1.Salt, keyBits / 8);
				// The same salt and iteration count give the 8-byte IV used by all three cipher
				// families.
				byte[] iv = derivation.DeriveIV(pbes1.Salt, 8);
				CryptoFacade crypto = new CryptoFacade();
				string cipherName = "";
				if (oid.Equals("1.2.840.113549.1.12.1.1") || oid.Equals("1.2.840.113549.1.12.1.2")){
					cipherName = "rc4";
				}
				else if (oid.Equals("1.2.840.113549.1.12.1.3") || oid.Equals("1.2.840.113549.1.12.1.4")){
					cipherName = "tripledes";
				}
				else if (oid.Equals("1.2.840.113549.1.12.1.5") || oid.Equals("1.2.840.113549.1.12.1.6")){
					cipherName = "rc2";
				}
				else{
					// An unknown PBES1 OID yields an empty array rather than an error; later DER
					// checks or decoding then reject it.
					return ByteConstants.Empty;
				}
				crypto.CreateSymmetricAlgorithm(cipherName, key, iv, true, CipherMode.CBC, PaddingMode.PKCS7);
				return crypto.DecryptSymmetric(data, 0, data.Length, true);
			}
			catch (System.Exception ex){
				// Keeps unsupported-algorithm errors distinguishable; any other failure during
				// derivation or decryption is reported as a wrong password.
				if (ex is NativeException && ((NativeException)ex).GetCode() == UnsupportedErrorCode){
					throw (NativeException)ex;
				}
				throw new NativeException(ex, 271, "Cannot open certificate store: The specified password is not correct.");
			}
		}
		public override void RemoveKey(string alias){
			throw new NativeException(NotImplementedErrorCode, "Not implemented.");
		}
		/// <summary>
		/// Returns the first key bag with an exactly equal local key id. Failing that, it returns
		/// the first bag only when UseFirstKeyFallback is set and at least one bag exists,
		/// otherwise null.
		/// </summary>
		private KeyBagEntry FindKeyBag(string localKeyId){
			for (int i = 0; i < keyBags.Count; i++){
				KeyBagEntry entry = (KeyBagEntry)keyBags[i];
				if (entry.LocalKeyId.Equals(localKeyId)){
					return entry;
				}
			}
			if (UseFirstKeyFallback && keyBags.Count > 0){
				return (KeyBagEntry)keyBags[0];
			}
			return null;
		}
		/// <summary>
		/// Returns the key as an unencrypted PKCS#8 PEM block. It decrypts shrouded bags first and
		/// re-encodes plain bags. The PEM is produced only when the build step recorded an RSA,
		/// DSA, EC, Ed25519 or Ed448 OID; any other algorithm gives an empty string.
		/// </summary>
		public override string GetPrivateKeyPem(string localKeyId){
			KeyBagEntry entry = FindKeyBag(localKeyId);
			if (entry == null){
				throw new NativeException(289, "Unable to parse private key");
			}
			try{
				// BuildPrivateKeyInfoFromDecrypted sets keyAlgorithmOid, which the test below
				// reads, so this call must come first.
				byte[] keyInfo = entry.EncryptedKeyInfo != null ? BuildPrivateKeyInfo(entry.EncryptedKeyInfo.Encode()) : BuildPrivateKeyInfoFromDecrypted(((PrivateKeyInfoAsn)entry.PrivateKeyBag).Encode());
				if (keyAlgorithmOid.Equals("1.2.840.113549.1.1.1") || keyAlgorithmOid.Equals("1.2.840.10040.4.1") || keyAlgorithmOid.Equals("1.2.840.10045.2.1") || keyAlgorithmOid.Equals("1.3.101.112") || keyAlgorithmOid.Equals("1.3.101.113")){
					return StringUtil.PemToString(StringUtil.ToPem(keyInfo, "PRIVATE KEY"));
				}
				return "";
			}
			catch (System.Exception){
				throw new NativeException(289, "Unable to parse private key");
			}
		}
		private byte[] BuildPrivateKeyInfo(byte[] encryptedKey) {
			byte[] decrypted = null;
			if (encryptedKey != null){
				decrypted = DecryptEncryptedContent(encryptedKey);
			}
			return BuildPrivateKeyInfoFromDecrypted(decrypted);
		}
		/// <summary>
		/// Rebuilds a PrivateKeyInfo from decrypted DER, keeping only version, algorithm and
		/// private key, and returns null for algorithms not handled here. RSA keeps only the
		/// algorithm OID, with parameters left at a fresh object's defaults. DSA and EC keep the
		/// original algorithm identifier with its parameters.
		/// </summary>
		private byte[] BuildPrivateKeyInfoFromDecrypted(byte[] decrypted) {
			PrivateKeyInfoAsn source = new PrivateKeyInfoAsn();
			source.Decode(decrypted);
			keyAlgorithmOid = source.PrivateKeyAlgorithm.Algorithm.Oid;
			if (keyAlgorithmOid.Equals("1.2.840.113549.1.1.1")){
				byte[] rsaKey = StringUtil.CopyBytes(source.PrivateKey.Data);
				source = new PrivateKeyInfoAsn();
				source.Version.Value = 0;
				source.PrivateKeyAlgorithm.Algorithm.Oid = keyAlgorithmOid;
				source.PrivateKey.Data = rsaKey;
				return StringUtil.CopyBytes(source.Encode());
			}
			if (keyAlgorithmOid.Equals("1.2.840.10040.4.1")){
				byte[] dsaKey = StringUtil.CopyBytes(source.PrivateKey.Data);
				PrivateKeyInfoAsn dsaInfo = new PrivateKeyInfoAsn();
				dsaInfo.Version.Value = 0;
				dsaInfo.PrivateKeyAlgorithm = source.PrivateKeyAlgorithm;
				dsaInfo.PrivateKey.Data = dsaKey;
				return StringUtil.CopyBytes(dsaInfo.Encode());
			}
			if (keyAlgorithmOid.Equals("1.2.840.10045.2.1")){
				byte[] ecKey = StringUtil.CopyBytes(source.PrivateKey.Data);
				PrivateKeyInfoAsn ecInfo = new PrivateKeyInfoAsn();
				ecInfo.Version.Value = 0;
				ecInfo.PrivateKeyAlgorithm = source.PrivateKeyAlgorithm;
				ecInfo.PrivateKey.Data = ecKey;
				return StringUtil.CopyBytes(ecInfo.Encode());
			}
			// Ed25519 and Ed448 are written as version 1 so a public key can be included. When the
			// source has none, it is computed from the private scalar, read from its inner OCTET
			// STRING, and written under tag 129 (context-specific [1]).
			if (keyAlgorithmOid.Equals("1.3.101.112") || keyAlgorithmOid.Equals("1.3.101.113")){
				byte[] edKey = StringUtil.CopyBytes(source.PrivateKey.Data);
				PrivateKeyInfoAsn edInfo = new PrivateKeyInfoAsn();
				edInfo.Version.Value = 1;
				edInfo.PrivateKeyAlgorithm = source.PrivateKeyAlgorithm;
				edInfo.PrivateKey.Data = edKey;
				if (source.PublicKey == null || source.PublicKey.Length == 0){
					CurveParameters curve = new CurveParameters();
					curve.SetCurve(source.PrivateKeyAlgorithm.Algorithm.Oid);
					DerWriter keyReader = new DerWriter(edKey);
					curve.PrivateKey = keyReader.ReadOctetString();
					curve.ComputePublicKey();
					DerWriter publicKeyWriter = new DerWriter();
					publicKeyWriter.WriteTagged(curve.PublicKey, 129);
					source.PublicKey = publicKeyWriter.ToArray();
				}
				edInfo.PublicKey = source.PublicKey;
				return StringUtil.CopyBytes(edInfo.Encode());
			}
			return null;
		}
		/// <summary>
		/// Takes an encoded EncryptedPrivateKeyInfo, splits it into algorithm and ciphertext, and
		/// decrypts with the same password fallback used for safe contents.
		/// </summary>
		private byte[] DecryptEncryptedContent(byte[] data) {
			EncryptedContentInfo info = new EncryptedContentInfo();
			info.Parse(new AsnParser(data));
			return DecryptWithPasswordFallback(info.EncryptedData, info.Algorithm);
		}
		/// <summary>
		/// Because FindKeyBag may fall back to the first bag, this can be true for an id that
		/// matches no bag.
		/// </summary>
		public override bool ContainsAlias(string localKeyId){
			return FindKeyBag(localKeyId) != null;
		}
		public override string GetFriendlyName(string localKeyId){
			KeyBagEntry entry = FindKeyBag(localKeyId);
			if (entry != null){
				return entry.FriendlyName;
			}
			return "";
		}
		/// <summary>
		/// Looks only at the first key bag and decrypts it if needed. Returns 1 for RSA, 2 for DSA,
		/// 3 for EC and 4 for Ed25519/Ed448. Returns -1 when there are no key bags or the algorithm
		/// is anything else. It also updates keyAlgorithmOid.
		/// </summary>
		public override int GetKeyAlgorithmType() {
			if (keyBags.Count > 0){
				EncryptedPrivateKeyInfo encryptedKey = ((KeyBagEntry)keyBags[0]).EncryptedKeyInfo;
				byte[] decrypted = encryptedKey != null ? DecryptEncryptedContent(encryptedKey.Encode()) : ((PrivateKeyInfoAsn)((KeyBagEntry)keyBags[0]).PrivateKeyBag).Encode();
				PrivateKeyInfoAsn keyInfo = new PrivateKeyInfoAsn();
				keyInfo.Decode(decrypted);
				keyAlgorithmOid = keyInfo.PrivateKeyAlgorithm.Algorithm.Oid;
				if (keyAlgorithmOid.Equals("1.2.840.113549.1.1.1")){
					return 1;
				}
				if (keyAlgorithmOid.Equals("1.2.840.10040.4.1")){
					return 2;
				}
				if (keyAlgorithmOid.Equals("1.2.840.10045.2.1")){
					return 3;
				}
				if (keyAlgorithmOid.Equals("1.3.101.112") || keyAlgorithmOid.Equals("1.3.101.113")){
					return 4;
				}
			}
			return -1;
		}
		/// <summary>
		/// Turns the selected key bag into a usable key object. A plain bag's structure is used
		/// directly. A shrouded bag is decrypted and decoded. Unsupported algorithms return null,
		/// and any failure along the way becomes error 289.
		/// </summary>
		public override AsymmetricKeyHandle GetAsymmetricKey(string localKeyId) {
			KeyBagEntry entry = FindKeyBag(localKeyId);
			if (entry == null){
				throw new NativeException(289, "Unable to parse private key");
			}
			try{
				byte[] decrypted = null;
				PrivateKeyInfoAsn keyInfo = null;
				if (entry.EncryptedKeyInfo != null) {
					decrypted = DecryptEncryptedContent(entry.EncryptedKeyInfo.Encode());
				}
				else if (entry.PrivateKeyBag != null){
					keyInfo = entry.PrivateKeyBag;
					decrypted = ((PrivateKeyInfoAsn)entry.PrivateKeyBag).Encode();
				}
				if (keyInfo == null){
					keyInfo = new PrivateKeyInfoAsn();
					keyInfo.Decode(decrypted);
				}
				keyAlgorithmOid = keyInfo.PrivateKeyAlgorithm.Algorithm.Oid;
				if (keyAlgorithmOid.Equals("1.2.840.113549.1.1.1")){
					// The RSA private key is decoded into its eight integers, each read as a
					// positive big integer (sign 1), to build a CRT key spec.
					Pkcs8Builder rsaKey = new Pkcs8Builder();
					rsaKey.Decode(keyInfo.PrivateKey.Data);
					BigIntValue modulus = new BigIntValue(1, rsaKey.Modulus.Data);
					BigIntValue publicExponent = new BigIntValue(1, rsaKey.PublicExponent.Data);
					BigIntValue privateExponent = new BigIntValue(1, rsaKey.PrivateExponent.Data);
					BigIntValue prime1 = new BigIntValue(1, rsaKey.Prime1.Data);
					BigIntValue prime2 = new BigIntValue(1, rsaKey.Prime2.Data);
					BigIntValue exponent1 = new BigIntValue(1, rsaKey.Exponent1.Data);
					BigIntValue exponent2 = new BigIntValue(1, rsaKey.Exponent2.Data);
					BigIntValue coefficient = new BigIntValue(1, rsaKey.Coefficient.Data);
					IKeyParameters rsaSpec = new RsaPrivateCrtKeySpec(modulus, publicExponent, privateExponent, prime1, prime2, exponent1, exponent2, coefficient);
					return KeyCodec.CreateProvider("RSA").GeneratePrivate(rsaSpec);
				}
				if (keyAlgorithmOid.Equals("1.2.840.10040.4.1")){
					// DSA domain parameters p, q and g come from the algorithm identifier's
					// parameters; the private value x comes from the key field.
					DsaAlgorithmParams dsaParams = new DsaAlgorithmParams();
					dsaParams.Decode(keyInfo.PrivateKeyAlgorithm.Parameters.Encode());
					DsaPrivateInteger dsaKey = new DsaPrivateInteger();
					dsaKey.Decode(keyInfo.PrivateKey.Data);
					BigIntValue x = new BigIntValue(1, dsaKey.Data);
					BigIntValue p = new BigIntValue(1, dsaParams.P.Data);
					BigIntValue q = new BigIntValue(1, dsaParams.Q.Data);
					BigIntValue g = new BigIntValue(1, dsaParams.G.Data);
					IKeyParameters dsaSpec = new DsaPrivateKeySpec(x, p, q, g);
					return KeyCodec.CreateProvider("DSA").GeneratePrivate(dsaSpec);
				}
				if (keyAlgorithmOid.Equals("1.2.840.10045.2.1")){
					KeyStore ecStore = new KeyStore();
					KeyCodec.ImportPrivateKeyData(ecStore, 3, decrypted);
					return KeyCodec.CreateAsymmetricKey(ecStore, ProviderName).GetHandle();
				}
				if (keyAlgorithmOid.Equals("1.3.101.112") || keyAlgorithmOid.Equals("1.3.101.113")){
					KeyStore edStore = new KeyStore();
					KeyCodec.ImportPrivateKeyData(edStore, 4, decrypted);
					return KeyCodec.CreateAsymmetricKey(edStore, ProviderName).GetHandle();
				}
				// X25519 and X448 keys are imported with the same type value, 4, as the
				// Ed25519/Ed448 branch.
				if (keyAlgorithmOid.Equals("1.3.101.110") || keyAlgorithmOid.Equals("1.3.101.111")){
					KeyStore key = new KeyStore();
					KeyCodec.ImportPrivateKeyData(key, 4, decrypted);
					return KeyCodec.CreateAsymmetricKey(key, ProviderName).GetHandle();
				}
				return null;
			}
			catch (System.Exception){
				throw new NativeException(289, "Unable to parse private key");
			}
		}
		/// <summary>
		/// Writes each certificate as PEM with its subject, issuer and serial number. It also
		/// reports whether a key bag is found for the certificate's local key id, which includes
		/// the first-bag fallback.
		/// </summary>
		public override void ExportCertificates(CertificateManager manager){
			for (int i = 0; i < Certificates.Count; i++){
				RawCertificate certificate = ((CertificateRecord)Certificates[i]).Certificate;
				manager.OutputCertList(StringUtil.ToPem(GetEncoded(certificate), "CERTIFICATE"), GetSubject(certificate), GetIssuer(certificate), GetSerialNumber(certificate), ContainsAlias(((CertificateRecord)Certificates[i]).LocalKeyId));
			}
		}
		/// <summary>
		/// Has the same matching rules as FindAliasFor, where the last match wins and an
		/// encoded-bytes match also selects. The certificate list is passed to
		/// OrderByCertificateChain before the search, so the search runs in whatever order that
		/// leaves. Returns the matched certificate's public key, or null.
		/// </summary>
		public override AsymmetricKey FindCertificate(string subject, byte[] encoded){
			CertificateRecord match = null;
			KeyCodec.OrderByCertificateChain(Certificates);
			for (int i = 0; i < Certificates.Count; i++){
				CertificateRecord record = (CertificateRecord)Certificates[i];
				if (subject.Equals("*")){
					match = record;
				}
				else if (KeyCodec.NormalizeDistinguishedName(GetSubject(record.Certificate)).IndexOf(KeyCodec.NormalizeDistinguishedName(subject), StringComparison.Ordinal) > -1){
					match = record;
				}
				if (StringUtil.BytesEqual(encoded, GetEncoded(record.Certificate))){
					match = record;
				}
			}
			if (match == null){
				return null;
			}
			return GetPublicKey(match.Certificate);
		}
		/// <summary>
		/// Exports key and certificate material protected with the current Password. A file-based
		/// store writes it to the path held in StoreData; otherwise StoreData is replaced with the
		/// new bytes. Any failure is rethrown as error 291 with the original message.
		/// </summary>
		public override void SaveEncrypted(string keyAlias, int keyType, int keyAlgorithm, int certAlgorithm, Certificate2 certificate, CertificateHandle certificateHandle, ObjectList chain, string subject, int iterations, string friendlyName, string option1, string option2, string option3){
			try{
				byte[] encoded = KeyCodec.ExportKeyMaterial(keyAlias, keyType, Password, keyAlgorithm, certAlgorithm, certificate, certificateHandle, chain, iterations, friendlyName, option1, option2, option3);
				if (StoreType == 2){
					FileWriteStream stream = new FileWriteStream(StringUtil.BytesToString(StoreData));
					stream.WriteBytes(encoded);
					stream.Close();
				}
				else{
					StoreData = StringUtil.CopyBytes(encoded);
				}
			}
			catch (System.Exception ex){
				throw new NativeException(291, NativeException.GetMessage(ex));
			}
		}
	}
	/// <summary>
	/// Holds one private key bag and its attributes. ParseSafeContents sets exactly one of
	/// EncryptedKeyInfo or PrivateKeyBag. LocalKeyId and FriendlyName are strings from
	/// GetAttributeValue, empty when the attribute is absent, so FindKeyBag can call Equals on
	/// them.
	/// </summary>
	internal class KeyBagEntry {
		internal EncryptedPrivateKeyInfo EncryptedKeyInfo;
		internal PrivateKeyBagInfo PrivateKeyBag;
		internal string LocalKeyId = "";
		internal string FriendlyName = "";
		public KeyBagEntry(){
		}
	}
}
