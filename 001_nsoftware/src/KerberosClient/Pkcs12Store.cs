/*
 * Loads a PKCS#12 (PFX) store, from inline bytes or from a file path, and collects its
 * certificates into the inherited Certificates list and its key bags into keyEntries. Import hands
 * the bytes to ParsePfx, which passes each plain or decrypted SafeContents to ParseSafeContents.
 * DecryptWithPasswordFallback and Decrypt handle the PBES2 and PKCS#12 PBES1 schemes using the
 * inherited Password. Keys are looked up by FindKey and are decrypted only when GetPrivateKeyPem,
 * GetPrivateKey or GetKeyAlgorithm2 asks for them. Each of those calls also writes
 * keyAlgorithmOid, and SignHash writes a newly built PFX back to the source file or to Data.
 */
using IPWorks.KeyChecks;
using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace KerberosClient
{
	class Pkcs12Store : CertificateStoreBase
	{
		/// <summary>
		/// When true, FindKey returns the first parsed key if no LocalKeyId matches, so
		/// HasPrivateKey then reports true for every name once any key exists.
		/// </summary>
		public bool FallbackToFirstKey;

		/// <summary>
		/// Algorithm OID of the most recently decoded private key. BuildPrivateKeyInfoFromPlain,
		/// GetKeyAlgorithm2 and GetPrivateKey write it, and GetPrivateKeyPem reads it right after
		/// building.
		/// </summary>
		private String keyAlgorithmOid = "";
		/// <summary>
		/// KeyEntry items in the order their bags appear in the store; index 0 is the fallback key
		/// and the only entry GetKeyAlgorithm2 inspects.
		/// </summary>
		private ObjectList keyEntries = new ObjectList();
		
		protected internal Pkcs12Store()
		{
		}

		/// <summary>
		/// Sets FallbackToFirstKey from the flag; the parameterless constructor leaves it false.
		/// </summary>
		protected internal Pkcs12Store(bool isP)
		{
			FallbackToFirstKey = isP;
		}

		public override byte[] GetData()
		{
			return Data;
		}

		public override void Import(int sourceType, byte[] newValue, String password)
		{
			// Password is stored before parsing because Decrypt and DecryptWithPasswordFallback
			// read it from the inherited property rather than taking it as an argument.
			Password = password;
			Data = TextUtil.CloneBytes(newValue); // Save the original value.

			// For source type 2, Data keeps the path bytes rather than the file contents, which is
			// what lets SignHash later write back to the same file.
			SourceType = sourceType;
			// Source type 2 treats newValue as a file path. A null or empty read result, like
			// empty inline data, returns without error and leaves the store with no certificates
			// or keys.
			if (sourceType == 2)
			{
				byte[] out_local = CertificateHelper.ReadAllBytesFromFile(TextUtil.GetString(newValue));
				if ((object)out_local == null || out_local.Length == 0)
				{
					return;
				}
				newValue = out_local;
			}
			else
			{
				if (newValue.Length == 0)
				{
					return;
				}
			}

			// Input that is not DER is first converted with mode 1 of TextUtil.DecodeData and then
			// parsed.
			if (!TextUtil.IsDerEncoded(newValue))
			{
				newValue = TextUtil.DecodeData(1, newValue);
			}

			try
			{
				ParsePfx(newValue);
			}
			catch (MailException ex)
			{
				// A MailException carrying ErrorStoreFormat, such as the FIPS rejection of PBES1,
				// propagates unchanged. Any other MailException is wrapped with the
				// format-or-password message, and exceptions of other types are not caught here.
				if (ex.ErrorCode() == ErrorStoreFormat)
				{
					throw ex;
				}
				throw new MailException(ex, "Cannot open certificate store: Invalid format or the specified password is not correct.");
			}
		}

		private void ParsePfx(byte[] data)
		{
			// The outer structure is decoded first, and the bag collection is read only when the
			// authenticated-safe content is an octet value; otherwise nothing is collected.
			Pkcs7Content pKCS12n = new Pkcs7Content();
			pKCS12n.Decode(data);

			BagCollection msgDigesti = new BagCollection();
			if (pKCS12n.AuthSafe.Content.Value is OctetValue)
			{
				OctetReader asn1ByteStreami = new OctetReader(((OctetValue)pKCS12n.AuthSafe.Content.Value).Bytes);
				msgDigesti.Read(asn1ByteStreami);
			}

            // Each content item is either plain Data, which is parsed directly, or EncryptedData,
            // which is decrypted with the empty-password fallback and then parsed. Items with
            // neither are skipped.
            for (int i = 0; i < msgDigesti.Items.Count; i++)
            {
                KeyBag2 contenti = msgDigesti.Items[i];
                if (contenti.Data != null)
                {
                    ParseSafeContents(contenti.Data);
                }
                else
                {
                    if (contenti.EncryptedData != null)
                    {
                        EncryptedBag encContenti = contenti.EncryptedData;
                        byte[] decryptedBagsi = DecryptWithPasswordFallback(encContenti.ContentInfo.EncryptedContent.GetBytes(), encContenti.ContentInfo.ContentEncryptionAlgorithm);
                        ParseSafeContents(decryptedBagsi);
                    }
                }
            }
		}

		private void ParseSafeContents(byte[] data)
		{
			// The decoded sequence holds BagEntry items, each dispatched on the runtime type of
			// its bag value; bags of any other type are ignored.
			AsnSequence sequenceOfAttrBagsi = new AsnSequence();
			sequenceOfAttrBagsi.Decode(data);

			for (int i = 0; i < sequenceOfAttrBagsi.Count(); i++)
			{
				BagEntry attrBagsi = (BagEntry)sequenceOfAttrBagsi.Get(i);
				if (attrBagsi.BagValue.Value is ShroudedKeyBag)
				{
					ShroudedKeyBag secretBagsi = (ShroudedKeyBag)attrBagsi.BagValue.Value;
					// Only bags whose id is the PKCS#9 x509Certificate type are decoded as
					// certificates; other ids are skipped.
					if (secretBagsi.BagId.Oid.Equals("1.2.840.113549.1.9.22.1") == true)
					{
						ChainCertificate certi = new ChainCertificate();
						certi.Decode(((AsnPayload)secretBagsi.CertValue.Value).Bytes);

						CertificateEntry certifiedCertInfoi = new CertificateEntry();
						// SubjectName receives the hex localKeyId (attribute .21), not a
						// distinguished name. ExportCertificates passes it to HasPrivateKey, which
						// compares it with each KeyEntry.LocalKeyId.
						certifiedCertInfoi.SubjectName = GetAttributeValue(attrBagsi.Attributes.List, "1.2.840.113549.1.9.21");
						certifiedCertInfoi.FriendlyName = GetAttributeValue(attrBagsi.Attributes.List, "1.2.840.113549.1.9.20");
						certifiedCertInfoi.Certificate = certi;

						Certificates.Add(certifiedCertInfoi);
					}
				}
				else if (attrBagsi.BagValue.Value is PlainKeyBag)
				{
					// PlainKeyBag values are stored as Pkcs8Key without being decrypted;
					// DecryptPrivateKeyInfo decrypts them only when a key is requested.
					KeyEntry keyInfoi = new KeyEntry();
					keyInfoi.LocalKeyId = GetAttributeValue(attrBagsi.Attributes.List, "1.2.840.113549.1.9.21");
					keyInfoi.FriendlyName = GetAttributeValue(attrBagsi.Attributes.List, "1.2.840.113549.1.9.20");
					keyInfoi.Pkcs8Key = (PlainKeyBag)attrBagsi.BagValue.Value;
					keyEntries.Add(keyInfoi);
				}
				else if (attrBagsi.BagValue.Value is KeyInfoBag)
				{
					// KeyInfoBag values are stored as KeyInfo and are later encoded directly, with
					// no decryption step.
					KeyEntry keyInfoi = new KeyEntry();
					keyInfoi.LocalKeyId = GetAttributeValue(attrBagsi.Attributes.List, "1.2.840.113549.1.9.21");
					keyInfoi.FriendlyName = GetAttributeValue(attrBagsi.Attributes.List, "1.2.840.113549.1.9.20");
					keyInfoi.KeyInfo = (KeyInfoBag)attrBagsi.BagValue.Value;
					keyEntries.Add(keyInfoi);
				}
			}
		}

		/// <summary>
		/// Returns the first attribute of type objId whose first value has the expected tag. For
		/// .21 that is an OCTET STRING (tag 4), rendered as hex; for .20 it is a BMPString (tag
		/// 30), decoded as UTF-16BE. A type match with another tag keeps scanning, and when nothing
		/// matches the result is an empty string.
		/// </summary>
		private String GetAttributeValue(ObjectList list, String objId)
		{
			for (int i = 0; i < list.Count; i++)
			{
				AttributeEntry attr = (AttributeEntry)list[i];
				if (attr.Type.Oid.Equals(objId) == true)
				{
					// Only the first value of a multi-valued attribute is read.
					DsaAlgorithmParamsAsn value = attr.Values.Get(0);
					byte[] data = value.Bytes;
					if (objId.Equals("1.2.840.113549.1.9.21") == true && value.Tag == 4)
					{
						String result = TextUtil.BytesToHex(data, 0, data.Length).ToString() ?? "";
						return result;
					}
					else if (objId.Equals("1.2.840.113549.1.9.20") == true && value.Tag == 30)
					{
						String friendlyname = TextUtil.DecodeString(data, "UTF-16BE");
						// Trailing NUL characters are trimmed. For example, bytes 00 41 00 42 00
						// 00 decode to A, B and a NUL, and the result ends as "AB".
						while(friendlyname.Length > 0 && friendlyname[friendlyname.Length-1] == 0)
						{
							friendlyname = TextUtil.Substring(friendlyname, 0, friendlyname.Length - 1);
						}
						return friendlyname;
					}
				}
			}
			return "";
		}

		public override String GetPublicKeyPem(String name, byte[] encoded)
		{
			// Every certificate is checked and each match overwrites the previous one, so the last
			// certificate passing either test wins. With "*" that is the last certificate. A name
			// match means the normalized subject contains the normalized name, ignoring case.
			CertificateEntry desiredCertInfo = null;
			for (int i = 0; i < Certificates.Count; i++)
			{
				CertificateEntry certInfo = (CertificateEntry)Certificates[i];

				if (name.Equals("*"))
				{
					desiredCertInfo = certInfo;
				}
				else if (CertificateHelper.NormalizeDn(CertificateStoreBase.GetSubjectName(certInfo.Certificate)).IndexOf(CertificateHelper.NormalizeDn(name), StringComparison.OrdinalIgnoreCase) > -1)
				{
					desiredCertInfo = certInfo;
				}

				if (TextUtil.BytesEqual(encoded, GetEncoded(certInfo.Certificate)) == true)
				{
					desiredCertInfo = certInfo;
				}
			}

			if (desiredCertInfo == null)
			{
				return "";
			}
			return CertificateStoreBase.GetIssuerSerialRaw(desiredCertInfo.Certificate);
		}

		private byte[] DecryptWithPasswordFallback(byte[] encrypted, PacketSegment algorithm)
		{
			// Decrypts with the current Password. When that password is empty or a single NUL, a
			// failed or non-ASN.1 result triggers exactly one retry with the other of those two
			// values, covering both encodings of an empty password.
			byte[] result = null;

			Exception firstError = null;
			try
			{
				result = Decrypt(encrypted, algorithm);
			}
			catch (Exception ex1)
			{
				firstError = ex1;
				// With a non-empty password the first failure is final and is rethrown as is.
				if (Password.Equals("") == false && Password.Equals("\0") == false)
				{
					throw ex1;
				}
			}

			if ((Password.Equals("") == true || Password.Equals("\0") == true) && (result == null || Asn1Detector.IsValid(result) == false))
			{
				String oldPassword = Password;
				try
				{
					// Swaps "" and "\0". Decrypt reads Password, so the original value is restored
					// in finally whether the retry succeeds or throws.
					Password = Password.Equals("") == true? "\0" : "";
					byte[] resultBytes2 = Decrypt(encrypted, algorithm);
					// If the retry also yields invalid ASN.1, the first result is kept, which is
					// null when the first attempt threw.
					if (Asn1Detector.IsValid(resultBytes2) == true)
					{
						result = resultBytes2;
					}
				}
				catch (Exception ex2)
				{
					// A retry exception reports the first attempt's error when there was one,
					// wrapped into a MailException if it is not one already.
					if (firstError == null)
					{
						firstError = ex2;
					}
					if (firstError is MailException)
					{
						throw (MailException)firstError;
					}
					else
					{
						throw new MailException(firstError);
					}
				}
				finally
				{
					Password = oldPassword;
				}
			}
			return result;
		}					

		private byte[] Decrypt(byte[] encrypted, PacketSegment algorithm)
		{
			// PBES2 is handled with PBKDF2 and one of three CBC ciphers; every other OID is
			// treated as PKCS#12 PBES1 with a SHA-1 key deriver.
			String algorithmOid = algorithm.AlgorithmOid;
			if (algorithmOid.Equals("1.2.840.113549.1.5.13") == true) // pkcs5PBES2
			{
				Pbes2Parameters pBES2paramsi = (Pbes2Parameters)algorithm.Parameters;
				byte[] pBKDF2SaltBytesi = pBES2paramsi.KeyDerivation.Salt;
				int pBKDF2IterationCounti = pBES2paramsi.KeyDerivation.IterationCount;
				String pBKDF2HashAlgorithmOidi = pBES2paramsi.KeyDerivation.Prf.AlgorithmOid;

				String encSchemeOidi = pBES2paramsi.EncryptionScheme.AlgorithmOid;
				Asn1Detector encSchemeParamsi = new Asn1Detector(pBES2paramsi.EncryptionScheme.ParameterBytes);
				// The encryption scheme parameters are read as a single OCTET STRING, which is
				// passed on as the cipher IV.
				byte[] encIVBytesi = encSchemeParamsi.ReadOctetString();

				// Only the HMAC-SHA256 PRF is accepted; any other PRF OID throws error 271 before
				// decryption starts.
				if (pBKDF2HashAlgorithmOidi.Equals("1.2.840.113549.2.9") == true)
				{
					pBKDF2HashAlgorithmOidi = "hmacsha256";
				}
				else
				{
					throw new MailException(271, "Cannot open certificate store: The specified hash algorithm is not supported for PBES2, oid=" + pBKDF2HashAlgorithmOidi);
				}

				if (encSchemeOidi.Equals("2.16.840.1.101.3.4.1.42") == true)
				{
					encSchemeOidi = "AES-256-CBC";
				}
				else if (encSchemeOidi.Equals("2.16.840.1.101.3.4.1.2") == true)
				{
					encSchemeOidi = "AES-128-CBC";
				}
				else if (encSchemeOidi.Equals("1.2.840.113549.3.7") == true)
				{
					encSchemeOidi = "DES-EDE3-CBC";
				}
				else
				{
					throw new MailException(271, "Cannot open certificate store: The specified encryption algorithm is not supported for PBES2, oid=" + encSchemeOidi);
				}

				return CertificateHelper.DecryptPbes2(encrypted, Password, encSchemeOidi, pBKDF2SaltBytesi, false, 
					pBKDF2HashAlgorithmOidi, pBKDF2IterationCounti, encIVBytesi);
			}

			// PBES1 is refused in FIPS mode with ErrorStoreFormat, which the catch below and
			// Import both pass through without rewording.
			if (PlatformInfo.FipsMode == true)
			{
				throw new MailException(ErrorStoreFormat, "PBES1 algorithm " + algorithmOid + " is not supported in FIPS mode.");
			}

			// keyBits sets the derived key length. OIDs outside the six listed keep 0 and then
			// fall through to the EmptyBytes return below.
			int keyBits = 0;
			if (algorithmOid.Equals("1.2.840.113549.1.12.1.1") == true)
			{
				keyBits = 128;
			}
			else if (algorithmOid.Equals("1.2.840.113549.1.12.1.2") == true)
			{
				keyBits = 40;
			}
			else if (algorithmOid.Equals("1.2.840.113549.1.12.1.3") == true)
			{
				keyBits = 192;
			}
			else if (algorithmOid.Equals("1.2.840.113549.1.12.1.4") == true)
			{
				keyBits = 128;
			}
			else if (algorithmOid.Equals("1.2.840.113549.1.12.1.5") == true)
			{
				keyBits = 128;
			}
			else if (algorithmOid.Equals("1.2.840.113549.1.12.1.6") == true)
			{
				keyBits = 40;
			}

			Pbe1Parameters pKCS12PBEParamsi = (Pbe1Parameters)algorithm.Parameters;

			PasswordDeriver pkcs12PbeHasheri = new PasswordDeriver();
			pkcs12PbeHasheri.SetIterations(pKCS12PBEParamsi.Iterations);
			pkcs12PbeHasheri.SetHashAlgorithm("SHA1"); // Hash type
			pkcs12PbeHasheri.SetPassword(Password); // Password

			try
			{
				// The key is keyBits/8 bytes long; for example, 40 bits give 5 bytes and 192 bits
				// give 24. The IV is always 8 bytes, derived from the same salt.
				byte[] key = pkcs12PbeHasheri.DeriveKey(pKCS12PBEParamsi.Salt, keyBits /8);
				byte[] IV = pkcs12PbeHasheri.DeriveIV(pKCS12PBEParamsi.Salt, 8);

				String encAlgo = "";
				// Each cipher name covers two of the OIDs in the keyBits table above, so the two
				// lists must stay in step.
				if (algorithmOid.Equals("1.2.840.113549.1.12.1.1") == true || algorithmOid.Equals("1.2.840.113549.1.12.1.2") == true)
				{
					encAlgo = "rc4";
				}
				else if (algorithmOid.Equals("1.2.840.113549.1.12.1.3") == true || algorithmOid.Equals("1.2.840.113549.1.12.1.4") == true)
				{
					encAlgo = "tripledes";
				}
				else if (algorithmOid.Equals("1.2.840.113549.1.12.1.5") == true || algorithmOid.Equals("1.2.840.113549.1.12.1.6") == true)
				{
					encAlgo = "rc2";
				}
				else
				{
					return PlatformInfo.EmptyBytes;
				}

				CertificateSigner cipher = new CertificateSigner();
				cipher.Initialize(encAlgo, key, IV, true, CipherMode.CBC, PaddingMode.PKCS7);

				return cipher.Transform(encrypted, 0, encrypted.Length, true);
			}
			catch (Exception ex)
			{
				// Any failure during derivation or decryption is reported as a wrong password
				// (271), except errors already carrying ErrorStoreFormat.
				if (ex is MailException && ((MailException)ex).ErrorCode() == ErrorStoreFormat)
				{
					throw (MailException)ex;
				}

				throw new MailException(ex, 271, "Cannot open certificate store: The specified password is not correct.");
			}
		}

		public override void RemoveCertificate(String name)
		{
			throw new MailException(ErrorNotSupported, "Not implemented.");
		}

		/// <summary>
		/// Returns the first entry whose LocalKeyId equals name exactly, comparing
		/// case-sensitively. Failing that, it returns the first entry when FallbackToFirstKey is
		/// set, and otherwise null.
		/// </summary>
		private KeyEntry FindKey(String name)
		{
			for (int i = 0; i < keyEntries.Count; i++)
			{
				KeyEntry keyInfo = (KeyEntry)keyEntries[i];
				if (keyInfo.LocalKeyId.Equals(name) == true)
				{
					return keyInfo;
				}
			}
			if (FallbackToFirstKey == true && keyEntries.Count > 0)	// Return the first item.
			{
				return (KeyEntry)keyEntries[0];
			}
			return null;
		}

		public override String GetPrivateKeyPem(String name)
		{
			// A missing key and any parsing failure both surface as error 289 with the same
			// message.
			KeyEntry keyInfoi = FindKey(name);
			if (keyInfoi == null)
			{
				throw new MailException(289, "Unable to parse private key");
			}

			try
			{
				// Pkcs8Key entries are decrypted first, while KeyInfo entries are encoded and
				// rebuilt directly. Building also sets keyAlgorithmOid, which the check below
				// depends on.
				byte[] outerPrivateKeyInfoBytesi = keyInfoi.Pkcs8Key != null ? BuildPrivateKeyInfo(keyInfoi.Pkcs8Key.Encode()) : BuildPrivateKeyInfoFromPlain(keyInfoi.KeyInfo.Encode());
				// Only the algorithms BuildPrivateKeyInfoFromPlain rebuilds produce PEM. For any
				// other algorithm it returns null and this method returns an empty string.
				if (keyAlgorithmOid.Equals("1.2.840.113549.1.1.1") == true || keyAlgorithmOid.Equals("1.2.840.10040.4.1") == true ||
					keyAlgorithmOid.Equals("1.2.840.10045.2.1") == true || keyAlgorithmOid.Equals("1.3.101.112") == true ||
					keyAlgorithmOid.Equals("1.3.101.113") == true)
				{
					return TextUtil.ToText(TextUtil.PemEncode(outerPrivateKeyInfoBytesi, "PRIVATE KEY"));
				}
				return "";
			}
			catch (System.Exception)
			{
				throw new MailException(289, "Unable to parse private key");
			}
		}

		private byte[] BuildPrivateKeyInfo(byte[] privateKeyInfoStreami) 
		{
			// A null input skips decryption, and null is passed on to
			// BuildPrivateKeyInfoFromPlain.
			byte[] privateKeyInfoPlainBytesi = null;
			if (privateKeyInfoStreami != null)
			{
				privateKeyInfoPlainBytesi = DecryptPrivateKeyInfo(privateKeyInfoStreami);
			}
			return BuildPrivateKeyInfoFromPlain(privateKeyInfoPlainBytesi);
		}

		private byte[] BuildPrivateKeyInfoFromPlain(byte[] privateKeyInfoPlainBytesi)
		{
			PrivateKeyInfoAsn privateKeyInfoi = new PrivateKeyInfoAsn();
			privateKeyInfoi.Decode(privateKeyInfoPlainBytesi);
				
			keyAlgorithmOid = privateKeyInfoi.AlgorithmId.Algorithm.Oid;
			if (keyAlgorithmOid.Equals("1.2.840.113549.1.1.1") == true)
			{
				// The RSA branch rebuilds the algorithm id from the OID alone, whereas the DSA and
				// EC branches copy the whole source AlgorithmId.
				byte[] innerPrivateKeyBytesi = TextUtil.CloneBytes(privateKeyInfoi.PrivateKey.Bytes);

				privateKeyInfoi = new PrivateKeyInfoAsn();
				privateKeyInfoi.Version.IntValue = 0;
				privateKeyInfoi.AlgorithmId.Algorithm.Oid = keyAlgorithmOid; // rsaEncryption
				privateKeyInfoi.PrivateKey.Bytes = innerPrivateKeyBytesi;

				return TextUtil.CloneBytes(privateKeyInfoi.Encode());
			}
			else if (keyAlgorithmOid.Equals("1.2.840.10040.4.1") == true)
			{
				byte[] innerPrivateKeyBytesi = TextUtil.CloneBytes(privateKeyInfoi.PrivateKey.Bytes);

				PrivateKeyInfoAsn privateKeyInfo2i = new PrivateKeyInfoAsn();
				privateKeyInfo2i.Version.IntValue = 0;
				privateKeyInfo2i.AlgorithmId = privateKeyInfoi.AlgorithmId;
				privateKeyInfo2i.PrivateKey.Bytes = innerPrivateKeyBytesi;

				return TextUtil.CloneBytes(privateKeyInfo2i.Encode());
			}
			else if (keyAlgorithmOid.Equals("1.2.840.10045.2.1") == true)
			{
				byte[] innerPrivateKeyBytesi = TextUtil.CloneBytes(privateKeyInfoi.PrivateKey.Bytes);

				PrivateKeyInfoAsn privateKeyInfo2i = new PrivateKeyInfoAsn();
				privateKeyInfo2i.Version.IntValue = 0;
				privateKeyInfo2i.AlgorithmId = privateKeyInfoi.AlgorithmId;
				privateKeyInfo2i.PrivateKey.Bytes = innerPrivateKeyBytesi;

				return TextUtil.CloneBytes(privateKeyInfo2i.Encode());
			}
			else if (keyAlgorithmOid.Equals("1.3.101.112") == true || keyAlgorithmOid.Equals("1.3.101.113") == true)
			{
				byte[] innerPrivateKeyBytesi = TextUtil.CloneBytes(privateKeyInfoi.PrivateKey.Bytes);

				PrivateKeyInfoAsn privateKeyInfo2i = new PrivateKeyInfoAsn();
				// Version 1 is set because this structure carries the public key field.
				privateKeyInfo2i.Version.IntValue = 1;
				privateKeyInfo2i.AlgorithmId = privateKeyInfoi.AlgorithmId;
				privateKeyInfo2i.PrivateKey.Bytes = innerPrivateKeyBytesi;
				// A missing public key is computed from the inner private key's octet string and
				// wrapped with tag 129. It is stored back on the decoded source and then copied
				// into the new structure.
				if (privateKeyInfoi.PublicKey == null || privateKeyInfoi.PublicKey.Length == 0)
				{
					// If the attributes are missing, we add the public key.
					EcParams privateKeyInfo1i = new EcParams();
					privateKeyInfo1i.SetCurve(privateKeyInfoi.AlgorithmId.Algorithm.Oid);

					Asn1Detector privateKeyi = new Asn1Detector(innerPrivateKeyBytesi);
					privateKeyInfo1i.PrivateKeyBytes = privateKeyi.ReadOctetString();
					privateKeyInfo1i.ComputePublicKey();

					Asn1Detector privateKeyPubKeyi = new Asn1Detector();
					privateKeyPubKeyi.WriteTagged(privateKeyInfo1i.PublicKeyBytes, 129);
					
					privateKeyInfoi.PublicKey = privateKeyPubKeyi.ToArray();
				}
				privateKeyInfo2i.PublicKey = privateKeyInfoi.PublicKey;

				return TextUtil.CloneBytes(privateKeyInfo2i.Encode());
			}

			return null;
		}

		private byte[] DecryptPrivateKeyInfo(byte[] privateKeyInfoStreami)
        {
			// Parses the EncryptedPrivateKeyInfo and decrypts its bytes with the same password
			// fallback used for the safe contents, returning the plain PrivateKeyInfo encoding.
			EncryptedKeyInfo encryptedPrivateKeyInfoi = new EncryptedKeyInfo();
			encryptedPrivateKeyInfoi.Load(new OctetReader(privateKeyInfoStreami));

			byte[] resultBytesi = DecryptWithPasswordFallback(encryptedPrivateKeyInfoi.EncryptedBytes, encryptedPrivateKeyInfoi.EncryptionAlgorithm);
			
			return resultBytesi;
		}

		public override Boolean HasPrivateKey(String name)
		{
			return FindKey(name) != null;
		}

		public override String GetContainerName(String name)
		{
			KeyEntry keyInfoi = FindKey(name);
			if (keyInfoi != null)
			{
				return keyInfoi.FriendlyName;
			}
			return "";
		}

		public override int GetKeyAlgorithm2()
		{
			// Only handle one private key.
			if (keyEntries.Count > 0)
			{
				KeyEntry firstKeyInfo = (KeyEntry)keyEntries[0];
				PlainKeyBag outerPrivateKeyInfo = firstKeyInfo.Pkcs8Key;

				// Decryption runs again on every call, and keyAlgorithmOid is overwritten as a
				// side effect.
				byte[] innerPrivateKeyInfoBytes = outerPrivateKeyInfo != null ? DecryptPrivateKeyInfo(outerPrivateKeyInfo.Encode()) : firstKeyInfo.KeyInfo.Encode();

				PrivateKeyInfoAsn privateKeyInfo = new PrivateKeyInfoAsn();
				privateKeyInfo.Decode(innerPrivateKeyInfoBytes);

				keyAlgorithmOid = privateKeyInfo.AlgorithmId.Algorithm.Oid;
				if (keyAlgorithmOid.Equals("1.2.840.113549.1.1.1") == true)
				{
					return 1;
				}
				else if (keyAlgorithmOid.Equals("1.2.840.10040.4.1") == true)
				{
					return 2;
				}
				else if (keyAlgorithmOid.Equals("1.2.840.10045.2.1") == true)
				{
					return 3;
				}
				else if (keyAlgorithmOid.Equals("1.3.101.112") == true || keyAlgorithmOid.Equals("1.3.101.113") == true)
				{
					return 4;
				}
			}

			return -1;
		}

		public override IPrivateKey GetPrivateKey(String name)
		{
			KeyEntry desiredKeyInfo = FindKey(name);
			if (desiredKeyInfo == null)
			{
				throw new MailException(289, "Unable to parse private key");
			}

			try
			{
				byte[] innerPrivateKeyInfoBytes = null;
				PrivateKeyInfoAsn privateKeyInfo = null;
				// A KeyInfo entry serves as the decoded structure directly; only the decrypted
				// Pkcs8Key bytes need decoding below.
				if (desiredKeyInfo.Pkcs8Key != null)
				{
					innerPrivateKeyInfoBytes = DecryptPrivateKeyInfo(desiredKeyInfo.Pkcs8Key.Encode());
				}
				else if (desiredKeyInfo.KeyInfo != null)
				{
					privateKeyInfo = desiredKeyInfo.KeyInfo;
					innerPrivateKeyInfoBytes = desiredKeyInfo.KeyInfo.Encode();
				}

                if (privateKeyInfo == null)
                {
                    privateKeyInfo = new PrivateKeyInfoAsn();
                    privateKeyInfo.Decode(innerPrivateKeyInfoBytes);
                }

				keyAlgorithmOid = privateKeyInfo.AlgorithmId.Algorithm.Oid;
				if (keyAlgorithmOid.Equals("1.2.840.113549.1.1.1") == true)
				{
					// The RSA key is rebuilt from the eight integers of the inner RSAPrivateKey
					// structure held in the private key field.
					RsaPrivateKeyAsn privateKeyi = new RsaPrivateKeyAsn();
					privateKeyi.Decode(privateKeyInfo.PrivateKey.Bytes);

					AsnInteger modulus = new AsnInteger(1, privateKeyi.Modulus.Bytes);
					AsnInteger publicExponent = new AsnInteger(1, privateKeyi.PublicExponent.Bytes);
					AsnInteger privateExponent = new AsnInteger(1, privateKeyi.PrivateExponent.Bytes);
					AsnInteger prime1 = new AsnInteger(1, privateKeyi.Prime1.Bytes);
					AsnInteger prime2 = new AsnInteger(1, privateKeyi.Prime2.Bytes);
					AsnInteger exponent1 = new AsnInteger(1, privateKeyi.Exponent1.Bytes);
					AsnInteger exponent2 = new AsnInteger(1, privateKeyi.Exponent2.Bytes);
					AsnInteger coefficient = new AsnInteger(1, privateKeyi.Coefficient.Bytes);
					IKeyParameters rsaParameters = new RsaPrivateKeyParameters(modulus, publicExponent, privateExponent, prime1, prime2, exponent1, exponent2, coefficient);

					return CertificateHelper.CreateAsymmetricAlgorithm("RSA").CreatePrivateKey(rsaParameters);
				}
				else if (keyAlgorithmOid.Equals("1.2.840.10040.4.1") == true)
				{
					// DSA domain parameters p, q and g come from the algorithm id parameters,
					// while x comes from the private key field.
					DsaParametersAsn privateKeyInfoi = new DsaParametersAsn();
					privateKeyInfoi.Decode(privateKeyInfo.AlgorithmId.Parameters.Encode());

					DsaPrivateKeyAsn privateKeyi = new DsaPrivateKeyAsn();
					privateKeyi.Decode(privateKeyInfo.PrivateKey.Bytes);

					AsnInteger x = new AsnInteger(1, privateKeyi.Bytes);
					AsnInteger p = new AsnInteger(1, privateKeyInfoi.P.Bytes);
					AsnInteger q = new AsnInteger(1, privateKeyInfoi.Q.Bytes);
					AsnInteger g = new AsnInteger(1, privateKeyInfoi.G.Bytes);
					IKeyParameters dsaParameters = new DsaPrivateKeyParameters(x, p, q, g);

					return CertificateHelper.CreateAsymmetricAlgorithm("DSA").CreatePrivateKey(dsaParameters);
				}
				else if (keyAlgorithmOid.Equals("1.2.840.10045.2.1") == true)
				{
					CryptoKey olpkci = new CryptoKey();
					CertificateHelper.LoadPrivateKeyBytes(olpkci, 3, innerPrivateKeyInfoBytes);

					return CertificateHelper.BuildKeyFromBlob(olpkci, NameFilter).ToPrivateKey();
				}
				else if (keyAlgorithmOid.Equals("1.3.101.112") == true || keyAlgorithmOid.Equals("1.3.101.113") == true)
				{
					CryptoKey olpkci = new CryptoKey();
					CertificateHelper.LoadPrivateKeyBytes(olpkci, 4, innerPrivateKeyInfoBytes);

					return CertificateHelper.BuildKeyFromBlob(olpkci, NameFilter).ToPrivateKey();
				}
				else if (keyAlgorithmOid.Equals("1.3.101.110") == true || keyAlgorithmOid.Equals("1.3.101.111") == true)
				{
					CryptoKey olpkci = new CryptoKey();
					CertificateHelper.LoadPrivateKeyBytes(olpkci, 4, innerPrivateKeyInfoBytes);

					return CertificateHelper.BuildKeyFromBlob(olpkci, NameFilter).ToPrivateKey();
				}
				// Unrecognised algorithms return null rather than throwing.
				return null;
			}
			catch (System.Exception)
			{
				throw new MailException(289, "Unable to parse private key");
			}
		}

		public override void ExportCertificates(CertificateComponent component)
		{
			// Reports each certificate as PEM with its subject, issuer and serial. The private-key
			// flag checks the entry's SubjectName, which holds the hex local key id, so it is true
			// only for a matching key unless FallbackToFirstKey is set and a key exists.
			for (int i = 0; i < Certificates.Count; i++)
			{
				ChainCertificate cert = ((CertificateEntry)Certificates[i]).Certificate;
				component.ReportCertListItem(TextUtil.PemEncode(GetEncoded(cert), "CERTIFICATE"), CertificateStoreBase.GetSubjectName(cert), GetIssuerName(cert), GetSerialNumber(cert), HasPrivateKey(((CertificateEntry)Certificates[i]).SubjectName));
			}
		}

		public override AsymmetricKeyBase GetPublicKeyByName(String name, byte[] encoded)
		{
			CertificateEntry desiredCertInfo = null;

			// The helper receives the shared Certificates list itself, so any reordering persists
			// for later callers and decides which certificate is last, and therefore which one "*"
			// picks.
			CertificateHelper.OrderChainInPlace(Certificates);
			
			for (int i = 0; i < Certificates.Count; i++)
			{
				CertificateEntry certInfo = (CertificateEntry)Certificates[i];

				if (name.Equals("*"))
				{
					desiredCertInfo = certInfo;
				}
				else if (CertificateHelper.NormalizeDn(CertificateStoreBase.GetSubjectName(certInfo.Certificate)).IndexOf(
					CertificateHelper.NormalizeDn(name), StringComparison.OrdinalIgnoreCase) > -1)
				{
					desiredCertInfo = certInfo;
				}

				if (TextUtil.BytesEqual(encoded, GetEncoded(certInfo.Certificate)) == true)
				{
					desiredCertInfo = certInfo;
				}
			}

			if (desiredCertInfo == null)
			{
				return null;
			}

			return GetPublicKeyOf(desiredCertInfo.Certificate);
		}

		public override void SignHash(String alg, int keyLen, int iterationCount, int macIterationCount, Certificate modei, CertificateData certificateData,
			ObjectList recipients, String dataToEnc, int options, String salt, 
			String keyAlgorithm, String macAlgorithm, String friendlyName)
		{
			// Builds a new PFX from the arguments using the current Password. A file-backed store
			// (source type 2) writes it to the path held in Data; otherwise Data is replaced with
			// the new bytes. Any failure becomes error 291 carrying the original message.
			try
			{
				byte[] resultval = CertificateHelper.CreatePfx(alg, keyLen, Password, iterationCount, macIterationCount, modei, certificateData,
					recipients, options, salt, keyAlgorithm, macAlgorithm, friendlyName);
				if (SourceType == 2)
				{
					CertFile pem = new CertFile(TextUtil.GetString(Data));
					pem.Write(resultval);
					pem.Close();
				}
				else
				{
					Data = TextUtil.CloneBytes(resultval);
				}
			}
			catch (Exception ex)
			{
				throw new MailException(291, MailException.GetMessage(ex));
			}
		}
	}
}
