/*
 * Builds and checks X.509 and PKCS#12 material. BuildPfx packs an optional private key and a
 * certificate with its chain into a password-protected PFX. BuildCertificate and
 * CreateCertificationRequest fill in, encode and sign certificate and CSR structures, and
 * VerifySignedData checks signatures. Each encrypted PFX part goes through either
 * EncryptPkcs12Data or PBKDF2 plus CreatePbes2Info and EncryptWithCipher, and ComputeMac then adds
 * the integrity check. Signing turns hash names into signature OIDs and back,
 * SignCertificationRequest feeds a decoded CSR into BuildCertificate, and ReadDnToken drives
 * distinguished-name helpers that compare names in a canonical sorted form.
 */
namespace TlsHandshake 
{
	internal partial class CertificateHelper
	{
        // PFX-related
        public static byte[] BuildPfx(SignerInfoEntry certificate, string password, KeyMaterial2 privateKey, Certificate2 chainCertificate, string keyAlgorithm, string certAlgorithm)
        {
	        // Both stay null when no private key is given, so the outer safe then holds only the
	        // certificate part and the leaf certificate bag carries no localKeyId.
	        ContentInfo keyContentInfo = null;
	        AttributeEntry localKeyIdAttribute = null;
	        // One salt buffer serves both the key and the certificate encryption. It is refilled
	        // with random bytes before each use, so the two parts get different salts.
	        byte[] salt = new byte[CertificateHelper.AesBlockSize];
	        CertificateValue certValue;
	        SafeContents certBags;
	        bool certUsesPkcs12Pbe;
	        RevocationList encryptedData;
	        ContentInfo certContentInfo;
	        AuthenticatedSafeList authSafe;
	        MacDataBlock macData;
	        if (privateKey != null)
	        {
		        PrivateKeyInfoDocument keyInfo = null;
		        // Converts the key into a PKCS#8 PrivateKeyInfo. A key that is none of these types
		        // leaves keyInfo null.
		        if (privateKey.IsRsa())
		        {
			        keyInfo = CertificateHelper.BuildRsaPrivateKeyInfo(privateKey.GetRsaParameters());
		        }
		        else if (privateKey.IsDsa())
		        {
			        keyInfo = CertificateHelper.BuildDsaKeyInfo(privateKey.GetDsaParameters());
		        }
		        else if (privateKey.IsEcdsa() || privateKey.IsEdDsa())
		        {
			        keyInfo = CertificateHelper.BuildEcKeyInfo(privateKey.IsEcdsa() ? privateKey.GetEcdsaKey() : privateKey.GetEdDsaKey());
		        }
		        bool keyUsesPkcs12Pbe;
		        // The six 1.2.840.113549.1.12.1.x OIDs select PKCS#12 password-based encryption.
		        // The two AES-CBC OIDs and des-ede3-cbc select PBES2. Any other OID is rejected
		        // before any encryption work is done.
		        if (keyAlgorithm.Equals("1.2.840.113549.1.12.1.1") || keyAlgorithm.Equals("1.2.840.113549.1.12.1.2") || keyAlgorithm.Equals("1.2.840.113549.1.12.1.3") || keyAlgorithm.Equals("1.2.840.113549.1.12.1.4") || keyAlgorithm.Equals("1.2.840.113549.1.12.1.5") || keyAlgorithm.Equals("1.2.840.113549.1.12.1.6"))
		        {
			        keyUsesPkcs12Pbe = true;
		        }
		        else if (keyAlgorithm.Equals("2.16.840.1.101.3.4.1.42") || keyAlgorithm.Equals("2.16.840.1.101.3.4.1.2") || keyAlgorithm.Equals("1.2.840.113549.3.7"))
		        {
			        keyUsesPkcs12Pbe = false;
		        }
		        else
		        {
			        throw new MailException(271, "The PFX key encrypt algorithm " + keyAlgorithm + " is not supported.");
		        }
		        CryptoProvider.FillRandom(salt, 0, salt.Length);
		        Pkcs8KeyBag shroudedKey = new Pkcs8KeyBag();
		        // PKCS#12 PBE path: the salt and an iteration count of 2000 are stored in the
		        // algorithm parameters, so a reader can re-derive the same key from the password.
		        if (keyUsesPkcs12Pbe)
		        {
			        PbeParameters pbeParams = new PbeParameters();
			        pbeParams.Salt.Data = salt;
			        pbeParams.IterationCount.Number = 2000;
			        shroudedKey.EncryptionAlgorithm.Algorithm.Oid = keyAlgorithm;
			        shroudedKey.EncryptionAlgorithm.Parameters = pbeParams;
			        shroudedKey.EncryptedData.Data = CertificateHelper.EncryptPkcs12Data(keyInfo.Encode(), keyAlgorithm, pbeParams.Salt.Data, pbeParams.IterationCount.Number, password);
		        }
		        else
		        {
			        // PBES2 path. The OID fixes how many bytes PBKDF2 must produce: for
			        // AES-256-CBC that is 32 key bytes plus AesBlockSize IV bytes. A key length of
			        // 0 would only be possible for an unknown OID, which was already rejected
			        // above.
			        int keyLength = 0;
			        int ivLength = 0;
			        if (keyAlgorithm.Equals("2.16.840.1.101.3.4.1.42"))
			        {
				        keyLength = 32;
				        ivLength = CertificateHelper.AesBlockSize;
			        }
			        else if (keyAlgorithm.Equals("2.16.840.1.101.3.4.1.2"))
			        {
				        keyLength = CertificateHelper.AesBlockSize;
				        ivLength = CertificateHelper.AesBlockSize;
			        }
			        else if (keyAlgorithm.Equals("1.2.840.113549.3.7"))
			        {
				        keyLength = CertificateHelper.CurveBrainpoolP512T1;
				        ivLength = 8;
			        }
			        byte[] derivedKey = new byte[keyLength];
			        byte[] iv = new byte[ivLength];
			        byte[] keyMaterial;
			        try
			        {
				        // PBKDF2 with HMAC-SHA256 over the UTF-8 password, 2000 iterations, yields
				        // key and IV in one output. Any failure is rethrown as a MailException
				        // with the original message.
				        keyMaterial = CryptoProvider.DeriveKeyPbkdf2("hmacsha256", StringUtil.ToUtf8Bytes(password), salt, 2000, keyLength + ivLength);
			        }
			        catch (System.Exception ex)
			        {
				        throw new MailException(9999, ex.Message);
			        }
			        // Splits the derived bytes. The first keyLength bytes become the cipher key
			        // and the next ivLength bytes the IV, so with AES-256 bytes 0 to 31 are the
			        // key and the rest the IV.
			        System.Array.Copy((System.Array)keyMaterial, 0, (System.Array)derivedKey, 0, keyLength);
			        System.Array.Copy((System.Array)keyMaterial, keyLength, (System.Array)iv, 0, ivLength);
			        // Records PBKDF2 with hmacWithSHA256, the same salt, the 2000 iterations and
			        // the IV. A reader needs all four to rebuild the key and decrypt.
			        Pbes2Parameters pbes2 = CertificateHelper.CreatePbes2Info(keyAlgorithm, "1.2.840.113549.2.9", salt, 2000, iv);
			        AsnBuilder builder = new AsnBuilder();
			        pbes2.WriteTo(builder);
			        // The bag's algorithm is PBES2 itself. The concrete cipher OID lives inside
			        // the encoded PBES2 parameters.
			        shroudedKey.EncryptionAlgorithm.Algorithm.Oid = "1.2.840.113549.1.5.13";
			        shroudedKey.EncryptionAlgorithm.Parameters.SetEncoded(builder.GetEncoded());
			        shroudedKey.EncryptedData.Data = CertificateHelper.EncryptWithCipher(keyInfo.Encode(), keyAlgorithm, derivedKey, iv);
		        }
		        // The localKeyId attribute object is also attached to the leaf certificate bag
		        // below. A matching localKeyId value is how a PFX reader pairs the key with its
		        // certificate.
		        localKeyIdAttribute = new AttributeEntry();
		        localKeyIdAttribute.AttributeType.Oid = "1.2.840.113549.1.9.21";
		        SubjectKeyIdentifier localKeyId = new SubjectKeyIdentifier();
		        localKeyId.Data = StringUtil.IntToBytes(16777216);
		        localKeyIdAttribute.Values.Add(localKeyId);
		        // The friendlyName attribute is a string of CurveBrainpoolP160T1 random digits. It
		        // is stored as a BMPString (tag 30), which holds UTF-16 big-endian text.
		        AttributeEntry friendlyNameAttribute = new AttributeEntry();
		        friendlyNameAttribute.AttributeType.Oid = "1.2.840.113549.1.9.20";
		        string friendlyName = "";
		        for (int i = 0; i < CertificateHelper.CurveBrainpoolP160T1; i++)
		        {
			        friendlyName += CryptoProvider.GenerateRandomBelow(9).ToString();
		        }
		        AsnElement nameValue = new AsnElement();
		        nameValue.SetTag(30);
		        nameValue.Data = StringUtil.GetBytes(friendlyName, "UTF-16BE");
		        friendlyNameAttribute.Values.Add(nameValue);
		        // A pkcs8ShroudedKeyBag holds the encrypted key and carries both attributes.
		        SafeBagInfo keyBag = new SafeBagInfo();
		        keyBag.BagId.Oid = "1.2.840.113549.1.12.10.1.2";
		        keyBag.BagValue.Content = shroudedKey;
		        keyBag.Attributes.Add(localKeyIdAttribute);
		        keyBag.Attributes.Add(friendlyNameAttribute);
		        SafeContents keyBags = new SafeContents();
		        keyBags.Add(keyBag);
		        // The key SafeContents goes into a plain data ContentInfo, because the key inside
		        // is already encrypted.
		        BerOctetStream keyBagsData = new BerOctetStream();
		        keyBagsData.Data = keyBags.Encode();
		        keyContentInfo = new ContentInfo();
		        keyContentInfo.ContentTypeIdentifier.Oid = "1.2.840.113549.1.7.1";
		        keyContentInfo.ContentField.Content = keyBagsData;
	        }
	        // The leaf certificate is always written, with the key's localKeyId when a key exists.
	        certValue = new CertificateValue();
	        certValue.Data = certificate.Encode();
	        certBags = new SafeContents();
	        CertificateHelper.AddCertBag(certBags, localKeyIdAttribute, certValue);
	        // Each chain certificate is added as its own bag with no attributes, after the leaf,
	        // in the order GetChain returns.
	        if (chainCertificate != null)
	        {
		        Certificate2[] chain = chainCertificate.GetChain();
		        for (int i = 0; i < chain.Length; i++)
		        {
			        CertificateValue chainCertValue = new CertificateValue();
			        chainCertValue.Data = chain[i].GetRawCertificate();
			        CertificateHelper.AddCertBag(certBags, null, chainCertValue);
		        }
	        }
	        // Same OID classification as for the key, applied separately, so key and certificates
	        // may use different algorithms.
	        if (certAlgorithm.Equals("1.2.840.113549.1.12.1.1") || certAlgorithm.Equals("1.2.840.113549.1.12.1.2") || certAlgorithm.Equals("1.2.840.113549.1.12.1.3") || certAlgorithm.Equals("1.2.840.113549.1.12.1.4") || certAlgorithm.Equals("1.2.840.113549.1.12.1.5") || certAlgorithm.Equals("1.2.840.113549.1.12.1.6"))
	        {
		        certUsesPkcs12Pbe = true;
	        }
	        else if (certAlgorithm.Equals("2.16.840.1.101.3.4.1.42") || certAlgorithm.Equals("2.16.840.1.101.3.4.1.2") || certAlgorithm.Equals("1.2.840.113549.3.7"))
	        {
		        certUsesPkcs12Pbe = false;
	        }
	        else
	        {
		        throw new MailException(271, "The PFX cert encrypt algorithm " + certAlgorithm + " is not supported.");
	        }
	        // A fresh salt for the certificate part, so it does not reuse the key's salt.
	        CryptoProvider.FillRandom(salt, 0, salt.Length);
	        // EncryptedData structure: version 0 with data as the inner content type. The
	        // algorithm OID set here is replaced with the PBES2 OID on the PBES2 path.
	        encryptedData = new RevocationList();
	        encryptedData.Version.Number = 0;
	        encryptedData.Revoked.ContentType.Oid = "1.2.840.113549.1.7.1";
	        encryptedData.Revoked.ContentEncryptionAlgorithm.Algorithm.Oid = certAlgorithm;
	        if (certUsesPkcs12Pbe)
	        {
		        PbeParameters certPbeParams = new PbeParameters();
		        certPbeParams.Salt.Data = salt;
		        certPbeParams.IterationCount.Number = 2000;
		        encryptedData.Revoked.ContentEncryptionAlgorithm.Parameters = certPbeParams;
		        // The whole encoded SafeContents of certificate bags is encrypted as one block.
		        encryptedData.Revoked.EncryptedContent.Data = CertificateHelper.EncryptPkcs12Data(certBags.Encode(), certAlgorithm, certPbeParams.Salt.Data, certPbeParams.IterationCount.Number, password);
	        }
	        else
	        {
		        // Same key and IV sizing and PBKDF2 split as the key path, using the certificate
		        // salt.
		        int certKeyLength = 0;
		        int certIvLength = 0;
		        if (certAlgorithm.Equals("2.16.840.1.101.3.4.1.42"))
		        {
			        certKeyLength = 32;
			        certIvLength = CertificateHelper.AesBlockSize;
		        }
		        else if (certAlgorithm.Equals("2.16.840.1.101.3.4.1.2"))
		        {
			        certKeyLength = CertificateHelper.AesBlockSize;
			        certIvLength = CertificateHelper.AesBlockSize;
		        }
		        else if (certAlgorithm.Equals("1.2.840.113549.3.7"))
		        {
			        certKeyLength = CertificateHelper.CurveBrainpoolP512T1;
			        certIvLength = 8;
		        }
		        byte[] certKey = new byte[certKeyLength];
		        byte[] certIv = new byte[certIvLength];
		        byte[] certKeyMaterial;
		        try
		        {
			        certKeyMaterial = CryptoProvider.DeriveKeyPbkdf2("hmacsha256", StringUtil.ToUtf8Bytes(password), salt, 2000, certKeyLength + certIvLength);
		        }
		        catch (System.Exception ex)
		        {
			        throw new MailException(9999, ex.Message);
		        }
		        System.Array.Copy((System.Array)certKeyMaterial, 0, (System.Array)certKey, 0, certKeyLength);
		        System.Array.Copy((System.Array)certKeyMaterial, certKeyLength, (System.Array)certIv, 0, certIvLength);
		        Pbes2Parameters certPbes2 = CertificateHelper.CreatePbes2Info(certAlgorithm, "1.2.840.113549.2.9", salt, 2000, certIv);
		        AsnBuilder certBuilder = new AsnBuilder();
		        certPbes2.WriteTo(certBuilder);
		        encryptedData.Revoked.ContentEncryptionAlgorithm.Algorithm.Oid = "1.2.840.113549.1.5.13";
		        encryptedData.Revoked.ContentEncryptionAlgorithm.Parameters.SetEncoded(certBuilder.GetEncoded());
		        encryptedData.Revoked.EncryptedContent.Data = CertificateHelper.EncryptWithCipher(certBags.Encode(), certAlgorithm, certKey, certIv);
	        }
	        // The encrypted certificate bags are wrapped in an encryptedData ContentInfo.
	        certContentInfo = new ContentInfo();
	        certContentInfo.ContentTypeIdentifier.Oid = "1.2.840.113549.1.7.6";
	        certContentInfo.ContentField.Content = encryptedData;
	        // The authenticated safe lists the key ContentInfo first, when present, then the
	        // certificate ContentInfo.
	        authSafe = new AuthenticatedSafeList();
	        if (keyContentInfo != null)
	        {
		        authSafe.Add(keyContentInfo);
	        }
	        authSafe.Add(certContentInfo);
	        macData = new MacDataBlock();
	        // When LicenseChecker.OmitMac is set, the PFX carries no MacData at all. Otherwise a
	        // SHA-1 HMAC is computed over the encoded authenticated safe.
	        if (LicenseChecker.OmitMac)
	        {
		        macData.SetPresent(false);
	        }
	        else
	        {
		        macData.Mac.DigestAlgorithm.Algorithm.Oid = "1.3.14.3.2.26";
		        macData.Mac.DigestAlgorithm.Parameters.SetPresent(false);
		        // The MAC salt is a newly allocated random array of CurveBrainpoolP224T1 bytes,
		        // separate from the encryption salt buffer.
		        salt = CryptoProvider.GenerateRandomBytes(CertificateHelper.CurveBrainpoolP224T1);
		        macData.MacSalt.Data = salt;
		        // The MAC covers exactly the bytes of authSafe.Encode(), which are embedded again
		        // below. The authSafe must not change after this point. Iterations are left out of
		        // MacData, which under PKCS#12 means one, and ComputeMac derives its key with one
		        // iteration to match.
		        macData.Mac.Digest.Data = CertificateHelper.ComputeMac(authSafe.Encode(), salt, password);
		        macData.Iterations.SetPresent(false);
	        }
	        // The PFX version is 3, and the authenticated safe is carried as data content wrapped
	        // in a SubjectKeyIdentifier.
	        return new Pkcs12Document
	        {
		        Version = 
		        {
			        Number = 3
		        },
		        AuthSafe = 
		        {
			        ContentTypeIdentifier = 
			        {
				        Oid = "1.2.840.113549.1.7.1"
			        },
			        ContentField = 
			        {
				        Content = new SubjectKeyIdentifier(authSafe.Encode())
			        }
		        },
		        MacData = macData
	        }.Encode();
        }
        // Certificate signing request (CSR)-related
        public static SignerInfoEntry CreateSelfSigned(KeyMaterial2 key, string subject)
        {
	        // The certificate is self-signed with serial 1, valid from now for 365 days. It uses
	        // SHA1 when CryptoProvider.UseLegacyDigest is set and SHA256 otherwise.
	        try
	        {
		        if (key.HasPrivateKey())
		        {
			        return CertificateHelper.BuildCertificate(key, subject, 1, 0, 365, null, null, CryptoProvider.UseLegacyDigest() ? "SHA1" : "SHA256");
		        }
	        }
	        catch (System.Exception)
	        {
	        }
	        // Reached when the key has no private part or when building throws. Every failure
	        // becomes error 291, and the cause is dropped.
	        throw new MailException(291, "Cannot create certificate.");
        }
        /// <summary>
        /// Builds and signs a certificate. With a null issuer the certificate is self-signed by
        /// key. Otherwise the issuer supplies the signing key, the issuer name and the algorithm
        /// family, and key only supplies the subject public key.
        /// </summary>
        public static SignerInfoEntry BuildCertificate(KeyMaterial2 key, string subject, int serialNumber, int startDays, int validDays, Certificate2 issuer, Common.ObjectList extensions, string hashAlgorithm)
        {
	        string signatureOid = "";
	        // Algorithm codes pick the signature OID. Code 1 maps the hash name through
	        // SignatureOidFromHashName, 2 uses the DSA-with-SHA1 OID, 3 derives an ECDSA OID from
	        // the curve id, and 4 takes the Ed key's own OID. Any other code leaves the OID empty.
	        int keyAlgorithm = (issuer == null) ? key.KeyAlgorithm : issuer.GetKeyAlgorithm();
	        if (keyAlgorithm == 1)
	        {
		        signatureOid = CertificateHelper.SignatureOidFromHashName(hashAlgorithm);
	        }
	        else if (keyAlgorithm == 2)
	        {
		        signatureOid = "1.2.840.10040.4.3";
	        }
	        else if (keyAlgorithm == 3)
	        {
		        if (issuer == null)
		        {
			        signatureOid = CertificateHelper.GetEcdsaSignatureOid(key.EcKey.CurveId);
		        }
		        else
		        {
			        signatureOid = CertificateHelper.GetEcdsaSignatureOid(issuer.ExportCertificateBuilder().GetKey().EcKey.CurveId);
		        }
	        }
	        else if (keyAlgorithm == 4)
	        {
		        if (issuer == null)
		        {
			        signatureOid = key.EdKey.GetAlgorithmOid();
		        }
		        else
		        {
			        signatureOid = issuer.ExportCertificateBuilder().GetKey().EdKey.GetAlgorithmOid();
		        }
	        }
	        // A version field value of 2 marks an X.509 v3 certificate, which is needed for the
	        // extensions added below.
	        NullValue version = new NullValue();
	        version.Number = 2;
	        SignerInfoEntry certificate = new SignerInfoEntry();
	        certificate.Signer.VersionField.Content = version;
	        // The int serial is turned into bytes through BigNumber with a sign argument of 1,
	        // then encoded.
	        certificate.Signer.SerialNumber.Data = new BigNumber(1, StringUtil.IntToBytes(serialNumber)).ToByteArray();
	        if (issuer == null)
	        {
		        // For a self-signed certificate the issuer name is the same subject string,
		        // converted by DecodeSshKey.
		        certificate.Signer.Issuer.NameBytes = CertificateHelper.DecodeSshKey(subject);
	        }
	        else
	        {
		        // With an issuer, its certificate is decoded so that its subject name bytes become
		        // this certificate's issuer name, as chain building requires.
		        SignerInfoEntry issuerCertificate = new SignerInfoEntry();
		        issuerCertificate.Decode(issuer.GetRawCertificate());
		        certificate.Signer.Issuer.NameBytes = issuerCertificate.Signer.Subject.NameBytes;
	        }
	        // EncodeUtcTime reports the time encoding it chose through this one-element array, and
	        // that choice is copied into TimeType.
	        int[] timeType = new int[1];
	        ValidityPeriod notBefore = certificate.Signer.Validity.NotBefore;
	        System.DateTime now = System.DateTime.UtcNow;
	        // notBefore is now plus startDays, and notAfter is that start plus validDays. With
	        // startDays 0 and validDays 365, the certificate runs from today to 365 days ahead, in
	        // UTC.
	        notBefore.TimeText = CertificateHelper.EncodeUtcTime(now.AddDays((double)startDays), timeType);
	        certificate.Signer.Validity.NotBefore.TimeType = timeType[0];
	        ValidityPeriod notAfter = certificate.Signer.Validity.NotAfter;
	        now = System.DateTime.UtcNow;
	        now = now.AddDays((double)startDays);
	        notAfter.TimeText = CertificateHelper.EncodeUtcTime(now.AddDays((double)validDays), timeType);
	        certificate.Signer.Validity.NotAfter.TimeType = timeType[0];
	        certificate.Signer.Subject.NameBytes = CertificateHelper.DecodeSshKey(subject);
	        byte[] signature = null;
	        certificate.Signer.SubjectPublicKeyInfo = CertificateHelper.ExtractPublicKey(key);
	        certificate.Signer.SignatureAlgorithm.Algorithm.Oid = signatureOid;
	        // Extensions are written only when the list is non-empty. Each NamedBlob gives the
	        // extension OID through GetName12 and the encoded value through GetData.
	        if (extensions != null && extensions.Count > 0)
	        {
		        certificate.Signer.Extensions.IsPresent = true;
		        ExtensionList extensionList = new ExtensionList();
		        for (int i = 0; i < extensions.Count; i++)
		        {
			        NamedBlob blob = (NamedBlob)extensions[i];
			        string extensionOid = blob.GetName12();
			        Extension extension = new Extension();
			        extension.ExtensionId.Oid = extensionOid;
			        extension.ExtensionValue.Data = blob.GetData();
			        // A flagged blob becomes a critical extension with a one-byte boolean value of
			        // ByteMask. Otherwise the critical field is left out, which means not
			        // critical.
			        if (blob.IsFlagged())
			        {
				        extension.Critical.IsPresent = true;
				        extension.Critical.Data = new byte[]
				        {
					        CertificateHelper.ByteMask
				        };
			        }
			        else
			        {
				        extension.Critical.IsPresent = false;
			        }
			        extensionList.Add(extension);
		        }
		        certificate.Signer.Extensions.Data = extensionList.Encode();
	        }
	        // The outer signature algorithm must equal the one inside the signed part. Both are
	        // set before Signer.Encode() runs, so the signed bytes include it.
	        certificate.DigestAlgorithm.Algorithm.Oid = signatureOid;
	        // SHA1 stays the hash for the DSA and Ed paths. For RSA and ECDSA the hash is read
	        // back from the chosen signature OID, so the OID and the hash cannot disagree.
	        string hashName = "SHA1";
	        if (issuer != null)
	        {
		        if (issuer.GetKeyAlgorithm() == 1)
		        {
			        hashName = CertificateHelper.HashNameFromRsaOid(signatureOid);
		        }
		        else if (issuer.GetKeyAlgorithm() == 3)
		        {
			        hashName = CertificateHelper.HashNameFromEcdsaOid(signatureOid);
		        }
		        else if (issuer.GetKeyAlgorithm() == 4)
		        {
			        // For Ed keys both algorithm identifiers must have absent parameters. This is
			        // done before encoding, because the encoded bytes are what gets signed.
			        certificate.DigestAlgorithm.Parameters.SetPresent(false);
			        certificate.Signer.SignatureAlgorithm.Parameters.SetPresent(false);
		        }
		        // The encoded to-be-signed part is signed with the issuer's key.
		        signature = MessageSigner.SignDataWithOptions(issuer, certificate.Signer.Encode(), hashName, false, true, 1);
	        }
	        else
	        {
		        if (key.IsRsa())
		        {
			        hashName = CertificateHelper.HashNameFromRsaOid(signatureOid);
		        }
		        else if (key.IsEcdsa())
		        {
			        hashName = CertificateHelper.HashNameFromEcdsaOid(signatureOid);
		        }
		        else if (key.IsEdDsa())
		        {
			        certificate.DigestAlgorithm.Parameters.SetPresent(false);
			        certificate.Signer.SignatureAlgorithm.Parameters.SetPresent(false);
		        }
		        // Self-signed case: the encoded to-be-signed part is signed with key itself, which
		        // must hold a private key.
		        signature = MessageSigner.SignDataWithKey(key, certificate.Signer.Encode(), hashName, false, true, 1);
	        }
	        // The signature is stored as a BIT STRING. The new array's first byte stays zero as
	        // the unused-bits count, and the signature follows from offset 1. VerifyCertificate
	        // strips that byte again.
	        byte[] signatureBits = new byte[signature.Length + 1];
	        System.Array.Copy((System.Array)signature, 0, (System.Array)signatureBits, 1, signature.Length);
	        certificate.Signature.Data = signatureBits;
	        return certificate;
        }
        /// <summary>
        /// Builds and signs a PKCS#10 request with key, which needs a private part. A null or empty
        /// attributes list leaves the attributes field absent.
        /// </summary>
        public static CertificationRequest CreateCertificationRequest(KeyMaterial2 key, string subject, string hashAlgorithm, Common.ObjectList attributes)
        {
	        CertificationRequest request = new CertificationRequest();
	        request.Info.Version.Number = 0;
	        request.Info.Subject.NameBytes = CertificateHelper.DecodeSshKey(subject);
	        request.Info.PublicKeyInfo = CertificateHelper.ExtractPublicKey(key);
	        // An RSA-style OID is chosen from the hash name first. DSA, ECDSA and Ed keys then
	        // replace it with their own OID, with absent parameters.
	        request.SignatureAlgorithm.Algorithm.Oid = CertificateHelper.SignatureOidFromHashName(hashAlgorithm);
	        if (attributes != null && attributes.Count > 0)
	        {
		        request.Info.Attributes.IsPresent = true;
		        request.Info.Attributes.Items = attributes;
	        }
	        if (key.IsDsa())
	        {
		        request.SignatureAlgorithm.Algorithm.Oid = "1.2.840.10040.4.3";
		        request.SignatureAlgorithm.Parameters.SetPresent(false);
	        }
	        if (key.IsEcdsa())
	        {
		        request.SignatureAlgorithm.Algorithm.Oid = CertificateHelper.GetEcdsaSignatureOid(key.EcKey.CurveId);
		        request.SignatureAlgorithm.Parameters.SetPresent(false);
	        }
	        else if (key.IsEdDsa())
	        {
		        request.SignatureAlgorithm.Algorithm.Oid = key.EdKey.GetAlgorithmOid();
		        request.SignatureAlgorithm.Parameters.SetPresent(false);
	        }
	        byte[] signature = null;
	        // SHA1 remains the hash for DSA and Ed keys. RSA and ECDSA read the hash back from the
	        // final signature OID.
	        string hashName = "SHA1";
	        if (key.IsRsa())
	        {
		        hashName = CertificateHelper.HashNameFromRsaOid(request.SignatureAlgorithm.Algorithm.Oid);
	        }
	        else if (key.IsEcdsa())
	        {
		        hashName = CertificateHelper.HashNameFromEcdsaOid(request.SignatureAlgorithm.Algorithm.Oid);
	        }
	        // Only the encoded request info is signed. The signature gets the same zero
	        // unused-bits prefix as in BuildCertificate.
	        signature = MessageSigner.SignDataWithKey(key, request.Info.Encode(), hashName, false, true, 1);
	        byte[] signatureBits = new byte[signature.Length + 1];
	        System.Array.Copy((System.Array)signature, 0, (System.Array)signatureBits, 1, signature.Length);
	        request.SignatureValue.Data = signatureBits;
	        return request;
        }
        /// <summary>
        /// Accepts the CSR as PEM with either request header, or as raw DER when neither PEM block
        /// is found. Returns the signed certificate as PEM text.
        /// </summary>
        public static string SignCertificationRequest(byte[] csrData, int serialNumber, int startDays, int validDays, Certificate2 issuer, string hashAlgorithm)
        {
	        string text = StringUtil.BytesToString(csrData);
	        byte[] der = CertificateHelper.GetPemData(text, "NEW CERTIFICATE REQUEST");
	        if (der == null)
	        {
		        der = CertificateHelper.GetPemData(text, "CERTIFICATE REQUEST");
	        }
	        if (der == null)
	        {
		        der = csrData;
	        }
	        CertificationRequest request = new CertificationRequest();
	        try
	        {
		        // A decode failure becomes error 271 with the decoder's message appended.
		        request.Decode(der);
	        }
	        catch (MailException ex)
	        {
		        throw new MailException(271, "Invalid CSR. " + MailException.GetMessage(ex));
	        }
	        // The CSR's public key, subject and requested extensions are copied into the new
	        // certificate. The issuer does the signing.
	        KeyMaterial2 publicKey = new KeyMaterial2();
	        CertificateHelper.WritePublicKey(publicKey, request.Info.PublicKeyInfo);
	        string subject = CertificateHelper.EncodeSshKey(request.Info.Subject.NameBytes);
	        Common.ObjectList extensions = CertificateHelper.ToExtensionList(CertificateHelper.ParseExtensionRequest(request.Info.Attributes));
	        try
	        {
		        // Any failure while building or signing becomes error 288 with the cause's
		        // message.
		        return StringUtil.BytesToString(StringUtil.ToPem(CertificateHelper.BuildCertificate(publicKey, subject, serialNumber, startDays, validDays, issuer, extensions, hashAlgorithm).Encode(), "CERTIFICATE"));
	        }
	        catch (System.Exception ex)
	        {
		        throw new MailException(288, "Sign CSR failed. " + MailException.GetMessage(ex));
	        }
        }

        // Validation-related
        public static bool VerifyCertificateBytes(byte[] certificateData, byte[] issuerData)
        {
	        string text = StringUtil.BytesToString(certificateData);
	        if (text.Contains("BEGIN CERTIFICATE"))
	        {
		        certificateData = CertificateHelper.GetPemData(text, "CERTIFICATE");
	        }
	        ExtendedCertificateOrCertificate parsed = new ExtendedCertificateOrCertificate();
	        parsed.Decode(certificateData);
	        return CertificateHelper.VerifyCertificate(parsed.CertificateOption, new Certificate2(issuerData));
        }
        /// <summary>
        /// Drops the BIT STRING unused-bits byte from the signature and checks it against a fresh
        /// encoding of the to-be-signed part, using the certificate's outer algorithm OID.
        /// </summary>
        public static bool VerifyCertificate(SignerInfoEntry certificate, Certificate2 issuer)
        {
	        EncryptionParameters algorithm = new EncryptionParameters();
	        algorithm.AlgorithmOid = certificate.DigestAlgorithm.Algorithm.Oid;
	        byte[] signature = StringUtil.SubArray(certificate.Signature.Data, 1, certificate.Signature.Data.Length - 1);
	        return CertificateHelper.VerifySignedData(issuer, signature, certificate.Signer.Encode(), algorithm);
        }
        // Verify signature
        public static bool VerifySignedData(Certificate2 certificate, byte[] signature, byte[] data, EncryptionParameters algorithm)
        {
	        try
	        {
		        string hashName = "SHA1";
		        if (certificate.GetKeyAlgorithm() == 1)
		        {
			        // The RSASSA-PSS OID takes its own path. Its mask generation algorithm and
			        // salt length come from the PSS parameters object.
			        if (algorithm.AlgorithmOid.Equals("1.2.840.113549.1.1.10"))
			        {
				        CryptoProvider rsa = new CryptoProvider();
				        rsa.SetRsaParameters((System.Security.Cryptography.RSAParameters)CertificateHelper.ExtractRsaKey(certificate));
				        byte[] hash = CryptoProvider.ComputeHash(hashName, data);
				        PssParameters pss = (PssParameters)algorithm.ParameterObject;
				        return rsa.RsaVerifyHashCore(signature, hash, hashName, true, pss.MaskGenAlgorithm.AlgorithmOid, pss.SaltLength, true);
			        }
			        // For other RSA OIDs and for ECDSA, the hash name comes from the signature
			        // OID, and the rest of the check is left to MessageSigner.VerifyData.
			        hashName = CertificateHelper.HashNameFromRsaOid(algorithm.AlgorithmOid);
		        }
		        else if (certificate.GetKeyAlgorithm() == 3)
		        {
			        hashName = CertificateHelper.HashNameFromEcdsaOid(algorithm.AlgorithmOid);
		        }
		        return MessageSigner.VerifyData(certificate, signature, data, hashName);
	        }
	        catch (System.Exception)
	        {
	        }
	        return false;
        }

        /// <summary>
        /// Maps RSA signature OIDs to hash names. It also accepts the legacy 1.3.14.3.2.29 SHA-1
        /// RSA OID and the bare SHA-256 digest OID.
        /// </summary>
        public static string HashNameFromRsaOid(string oid)
        {
            if (oid.Equals("1.2.840.113549.1.1.2"))
            {
                return "MD2";
            }
            if (oid.Equals("1.2.840.113549.1.1.4"))
            {
                return "MD5";
            }
            if (oid.Equals("1.2.840.113549.1.1.5") || oid.Equals("1.3.14.3.2.29"))
            {
                return "SHA1";
            }
            if (oid.Equals("1.2.840.113549.1.1.11") || oid.Equals("2.16.840.1.101.3.4.2.1"))
            {
                return "SHA256";
            }
            if (oid.Equals("1.2.840.113549.1.1.12"))
            {
                return "SHA384";
            }
            if (oid.Equals("1.2.840.113549.1.1.13"))
            {
                return "SHA512";
            }
            if (oid.Equals("1.2.840.113549.1.1.14"))
            {
                return "SHA224";
            }
            // An unknown OID throws. Callers such as VerifySignedData turn that into false, while
            // BuildCertificate lets it propagate.
            throw new System.Security.Cryptography.CryptographicException("Unsupported hash.");
        }

        /// <summary>
        /// Maps the ECDSA-with-SHA1/224/256/384/512 signature OIDs to hash names. Any other OID
        /// throws.
        /// </summary>
        private static string HashNameFromEcdsaOid(string oid)
        {
            if (oid.Equals("1.2.840.10045.4.1"))
            {
                return "SHA1";
            }
            if (oid.Equals("1.2.840.10045.4.3.2"))
            {
                return "SHA256";
            }
            if (oid.Equals("1.2.840.10045.4.3.3"))
            {
                return "SHA384";
            }
            if (oid.Equals("1.2.840.10045.4.3.4"))
            {
                return "SHA512";
            }
            if (oid.Equals("1.2.840.10045.4.3.1"))
            {
                return "SHA224";
            }
            throw new System.Security.Cryptography.CryptographicException("Unsupported hash.");
        }

        /// <summary>
        /// Groups curve ids by the hash paired with them: the first group gets ecdsa-with-SHA256,
        /// the second SHA384, the third SHA512.
        /// </summary>
        private static string GetEcdsaSignatureOid(int curveId)
        {
            switch (curveId)
            {
                case 0:
                case 7:
                case 8:
                case 9:
                case 10:
                case CurveBrainpoolP160R1:
                case CurveBrainpoolP192R1:
                case CurveBrainpoolP224R1:
                case BrainpoolP256CurveId:
                case CurveBrainpoolP160T1:
                case CurveBrainpoolP192T1:
                case CurveBrainpoolP224T1:
                case BcfksFormat:
                    return "1.2.840.10045.4.3.2";
            }
            switch (curveId)
            {
                case 1:
                case 15:
                case 22:
                case CertificateHelper.AesBlockSize:
                case CertificateHelper.CurveBrainpoolP384T1:
                    return "1.2.840.10045.4.3.3";
            }
            switch (curveId)
            {
                case 2:
                case 17:
                case CertificateHelper.CurveBrainpoolP512T1:
                    return "1.2.840.10045.4.3.4";
            }
            // A curve id in none of the groups cannot be signed here and throws.
            throw new System.Security.Cryptography.CryptographicException("Unsupported algorithm.");
        }
        // Signature algorithm String
		public static string SignatureOidFromHashName(string hashName)
		{
			// A null or empty name defaults to the sha1WithRSAEncryption OID.
			if (hashName == null || hashName.Length <= 0)
			{
				return "1.2.840.113549.1.1.5";
			}
			// Matching is case-insensitive and by substring, checked in this order. So "sha-256"
			// becomes "SHA-256" and yields 1.2.840.113549.1.1.11, and a name such as
			// "SHA256withRSA" also matches.
			string upper = hashName.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			if (upper.IndexOf("MD2", System.StringComparison.Ordinal) >= 0)
			{
				return "1.2.840.113549.1.1.2";
			}
			if (upper.IndexOf("MD5", System.StringComparison.Ordinal) >= 0)
			{
				return "1.2.840.113549.1.1.4";
			}
			if (upper.IndexOf("SHA1", System.StringComparison.Ordinal) >= 0 || upper.IndexOf("SHA-1", System.StringComparison.Ordinal) >= 0)
			{
				return "1.2.840.113549.1.1.5";
			}
			if (upper.IndexOf("SHA256", System.StringComparison.Ordinal) >= 0 || upper.IndexOf("SHA-256", System.StringComparison.Ordinal) >= 0)
			{
				return "1.2.840.113549.1.1.11";
			}
			if (upper.IndexOf("SHA384", System.StringComparison.Ordinal) >= 0 || upper.IndexOf("SHA-384", System.StringComparison.Ordinal) >= 0)
			{
				return "1.2.840.113549.1.1.12";
			}
			if (upper.IndexOf("SHA512", System.StringComparison.Ordinal) >= 0 || upper.IndexOf("SHA-512", System.StringComparison.Ordinal) >= 0)
			{
				return "1.2.840.113549.1.1.13";
			}
			if (upper.IndexOf("SHA224", System.StringComparison.Ordinal) >= 0 || upper.IndexOf("SHA-224", System.StringComparison.Ordinal) >= 0)
			{
				return "1.2.840.113549.1.1.14";
			}
			// An unrecognised input is returned unchanged, so callers may pass a signature OID
			// directly.
			return hashName;
		}

        /// <summary>
        /// Fills the PBES2 structure: PBKDF2 as the key derivation with the given salt, iterations
        /// and PRF, and the cipher OID as the encryption scheme.
        /// </summary>
        private static Pbes2Parameters CreatePbes2Info(string encryptionOid, string prfOid, byte[] salt, int iterations, byte[] iv)
        {
	        PbkdfParameters kdfParams = new PbkdfParameters();
	        kdfParams.Salt = salt;
	        kdfParams.IterationCount = iterations;
	        kdfParams.Prf.AlgorithmOid = prfOid;
	        // The PRF parameters are set to LicenseChecker.Empty.
	        kdfParams.Prf.Parameters = LicenseChecker.Empty;
	        Pbes2Parameters pbes2 = new Pbes2Parameters
	        {
		        KeyDerivationFunc = 
		        {
			        AlgorithmOid = "1.2.840.113549.1.5.12"
		        },
		        KdfParameters = kdfParams,
		        EncryptionScheme = 
		        {
			        AlgorithmOid = encryptionOid
		        }
	        };
	        // The cipher parameters are the IV wrapped in an OCTET STRING (tag 4), the form CBC
	        // cipher OIDs carry.
	        AsnBuilder builder = new AsnBuilder();
	        builder.BeginElement(4);
	        builder.WriteRaw(iv);
	        builder.EndElement();
	        pbes2.EncryptionScheme.Parameters = builder.GetEncoded();
	        return pbes2;
        }

        /// <summary>
        /// Encrypts with CBC and PKCS7 padding. Both AES OIDs map to "aes", and the key length the
        /// caller passes decides AES-128 or AES-256. des-ede3-cbc maps to "3des", and anything else
        /// throws error 271.
        /// </summary>
        private static byte[] EncryptWithCipher(byte[] data, string algorithmOid, byte[] key, byte[] iv)
        {
	        string cipherName = "";
	        CryptoProvider provider = new CryptoProvider();
	        if (algorithmOid.Equals("2.16.840.1.101.3.4.1.42") || algorithmOid.Equals("2.16.840.1.101.3.4.1.2"))
	        {
		        cipherName = "aes";
	        }
	        else
	        {
		        if (!algorithmOid.Equals("1.2.840.113549.3.7"))
		        {
			        throw new MailException(271, "The encrypt algorithm " + algorithmOid + " is not supported.");
		        }
		        cipherName = "3des";
	        }
	        try
	        {
		        provider.InitializeSymmetric(cipherName, key, iv, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
		        return provider.EncryptSymmetric(data, 0, data.Length, true);
	        }
	        catch (System.Exception ex)
	        {
		        throw new MailException(271, ex.Message);
	        }
        }

        /// <summary>
        /// PKCS#12 PBE encryption. The OID fixes the key size: 128 and 40 bits for the first two,
        /// 192 and 128 for the next two, 128 and 40 for the last two. 40 bits is the default for
        /// other OIDs.
        /// </summary>
        private static byte[] EncryptPkcs12Data(byte[] data, string algorithmOid, byte[] salt, int iterations, string password)
        {
	        int keyBits = 40;
	        if (algorithmOid.Equals("1.2.840.113549.1.12.1.1"))
	        {
		        keyBits = 128;
	        }
	        else if (algorithmOid.Equals("1.2.840.113549.1.12.1.2"))
	        {
		        keyBits = 40;
	        }
	        else if (algorithmOid.Equals("1.2.840.113549.1.12.1.3"))
	        {
		        keyBits = 192;
	        }
	        else if (algorithmOid.Equals("1.2.840.113549.1.12.1.4"))
	        {
		        keyBits = 128;
	        }
	        else if (algorithmOid.Equals("1.2.840.113549.1.12.1.5"))
	        {
		        keyBits = 128;
	        }
	        else if (algorithmOid.Equals("1.2.840.113549.1.12.1.6"))
	        {
		        keyBits = 40;
	        }
	        PasswordDeriver deriver = new PasswordDeriver();
	        deriver.SetSalt(salt);
	        deriver.SetHashAlgorithm("SHA1");
	        deriver.SetPassword(password);
	        try
	        {
		        // Key and IV come from the SHA-1 PKCS#12-style deriver with the given iterations.
		        // Example: OID .3 needs 192 / 8 = 24 key bytes, and every OID gets an 8-byte IV.
		        byte[] key = deriver.DeriveKey(iterations, keyBits / 8);
		        byte[] iv = deriver.DeriveIv(iterations, 8);
		        CryptoProvider provider = new CryptoProvider();
		        string cipherName = "";
		        // OIDs .1 and .2 use rc4, .3 and .4 use tripledes, and .5 and .6 use rc2.
		        if (algorithmOid.Equals("1.2.840.113549.1.12.1.1") || algorithmOid.Equals("1.2.840.113549.1.12.1.2"))
		        {
			        cipherName = "rc4";
		        }
		        else if (algorithmOid.Equals("1.2.840.113549.1.12.1.3") || algorithmOid.Equals("1.2.840.113549.1.12.1.4"))
		        {
			        cipherName = "tripledes";
		        }
		        else
		        {
			        if (!algorithmOid.Equals("1.2.840.113549.1.12.1.5") && !algorithmOid.Equals("1.2.840.113549.1.12.1.6"))
			        {
				        // Any other OID returns LicenseChecker.Empty without encrypting anything.
				        return LicenseChecker.Empty;
			        }
			        cipherName = "rc2";
		        }
		        provider.InitializeSymmetric(cipherName, key, iv, false, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
		        return provider.EncryptSymmetric(data, 0, data.Length, true);
	        }
	        catch (MailException ex)
	        {
		        // MailExceptions keep their message under code 271. Any other failure is reported
		        // as a wrong-password error.
		        throw new MailException(271, ex.GetErrorMessage());
	        }
	        catch (System.Exception)
	        {
		        throw new MailException(271, "Cannot open certificate store: The specified password is not correct.");
	        }
        }

        /// <summary>
        /// A DER INTEGER is signed, so a value whose first byte has the top bit set gets a leading
        /// zero byte to stay positive. Example: 0x80 0x01 becomes 0x00 0x80 0x01. value must not be
        /// empty.
        /// </summary>
        private static byte[] PadPositiveInteger(byte[] value)
        {
	        if (value[0] >= 128)
	        {
		        byte[] padded = new byte[value.Length + 1];
		        System.Array.Copy((System.Array)value, 0, (System.Array)padded, 1, value.Length);
		        return padded;
	        }
	        return value;
        }

        /// <summary>
        /// Wraps one DER certificate as an x509Certificate certBag inside a SafeBag. The given
        /// attribute is attached when it is not null.
        /// </summary>
        private static void AddCertBag(SafeContents bags, AttributeEntry attribute, CertificateValue certValue)
        {
	        CertBagAttribute certBag = new CertBagAttribute();
	        certBag.CertId.Oid = "1.2.840.113549.1.9.22.1";
	        certBag.CertValue.Content = certValue;
	        SafeBagInfo safeBag = new SafeBagInfo();
	        safeBag.BagId.Oid = "1.2.840.113549.1.12.10.1.3";
	        safeBag.BagValue.Content = certBag;
	        if (attribute != null)
	        {
		        safeBag.Attributes.Add(attribute);
	        }
	        bags.Add(safeBag);
        }

        /// <summary>
        /// The MAC key comes from the same deriver with one iteration and CurveBrainpoolP224T1
        /// bytes, and then an HMAC-SHA1 over data is computed.
        /// </summary>
        private static byte[] ComputeMac(byte[] data, byte[] salt, string password)
        {
	        PasswordDeriver deriver = new PasswordDeriver();
	        deriver.SetSalt(salt);
	        deriver.SetHashAlgorithm("SHA1");
	        deriver.SetPassword(password);
	        try
	        {
		        byte[] macKey = deriver.DeriveMacKey(1, CertificateHelper.CurveBrainpoolP224T1);
		        return CryptoProvider.ComputeHmac("HMACSHA1", macKey, data);
	        }
	        catch (System.Exception)
	        {
	        }
	        // Any derivation or HMAC failure is reported as a wrong password with code 222.
	        throw new MailException(222, "The specified password is not correct.");
        }

        /// <summary>
        /// Tokenizer for distinguished names. It returns "=" or "," as one-character tokens, a
        /// quoted value with its quotes, or a run of text up to the next unescaped "," or "=". It
        /// returns null at the end of input. Example: "CN=Bob, O=X" yields CN, =, Bob, ",", O, =,
        /// X, then null.
        /// </summary>
        private static string ReadDnToken(TextBuffer buffer)
        {
	        // Only leading whitespace is skipped, so trailing spaces before a separator stay in
	        // the token.
	        buffer.TrimStart();
	        if (buffer.GetLength() == 0)
	        {
		        return null;
	        }
	        if (buffer.CharAt(0) == '=' || buffer.CharAt(0) == ',')
	        {
		        string separator = buffer.CharAt(0).ToString();
		        if (separator == null)
		        {
			        separator = "";
		        }
		        buffer.Remove(1);
		        return separator;
	        }
	        if (buffer.CharAt(0) == '"')
	        {
		        // A backslash skips the next character, so an escaped quote does not end the
		        // value. The escapes are kept in the returned text.
		        for (int i = 1; i < buffer.GetLength(); i++)
		        {
			        if (buffer.CharAt(i) == '\\')
			        {
				        i++;
			        }
			        else if (buffer.CharAt(i) == '"')
			        {
				        string quoted = StringUtil.Substring(buffer.GetText(), 0, i + 1);
				        buffer.Remove(i + 1);
				        return quoted;
			        }
		        }
		        // An unterminated quote returns null and leaves the buffer untouched.
		        return null;
	        }
	        for (int i = 0; i < buffer.GetLength(); i++)
	        {
		        if (buffer.CharAt(i) == '\\')
		        {
			        i++;
		        }
		        else if (buffer.CharAt(i) == ',' || buffer.CharAt(i) == '=')
		        {
			        string token = StringUtil.Substring(buffer.GetText(), 0, i);
			        buffer.Remove(i);
			        return token;
		        }
	        }
	        // With no separator left, the rest of the buffer is the final token, and the buffer is
	        // emptied.
	        string rest = buffer.GetText();
	        buffer.Clear();
	        return rest;
        }

        /// <summary>
        /// Returns the value of the first attribute whose name matches name exactly and
        /// case-sensitively, with quotes and escapes kept as in the input. Returns "" when the name
        /// is missing or the text is malformed. Example: ("CN=Bob, O=X", "O") gives "X".
        /// </summary>
        public static string GetDnValue(string distinguishedName, string name)
        {
	        TextBuffer buffer = new TextBuffer();
	        buffer.SetText(distinguishedName);
	        while (buffer.GetLength() > 0)
	        {
		        string attributeName = CertificateHelper.ReadDnToken(buffer);
		        string value = CertificateHelper.ReadDnToken(buffer);
		        // Each pair must read name, "=", value. A missing "=" ends the search with "".
		        if (value == null || !value.Equals("="))
		        {
			        return "";
		        }
		        value = CertificateHelper.ReadDnToken(buffer);
		        if (attributeName.Equals(name))
		        {
			        return value;
		        }
		        string separator = CertificateHelper.ReadDnToken(buffer);
		        // After each value only a "," separator or the end of input may follow. Anything
		        // else gives "".
		        if (separator == null && buffer.GetLength() == 0)
		        {
			        break;
		        }
		        if (!separator.Equals(","))
		        {
			        return "";
		        }
	        }
	        return "";
        }

        /// <summary>
        /// Builds a canonical form so that differently written names compare equal. Attribute names
        /// are upper-cased and aliased, hex values decoded, pairs sorted, and everything joined
        /// with "," and no spaces. Malformed input or any exception returns the input unchanged.
        /// </summary>
        public static string NormalizeDistinguishedName(string distinguishedName)
        {
	        string result = "";
	        try
	        {
		        Common.ObjectList names = new Common.ObjectList();
		        Common.ObjectList values = new Common.ObjectList();
		        TextBuffer buffer = new TextBuffer();
		        buffer.SetText(distinguishedName);
		        while (buffer.GetLength() > 0)
		        {
			        string name = CertificateHelper.ReadDnToken(buffer);
			        string value = CertificateHelper.ReadDnToken(buffer);
			        if (value == null || !value.Equals("="))
			        {
				        return distinguishedName;
			        }
			        value = CertificateHelper.ReadDnToken(buffer);
			        // An "OID." prefix is dropped when the rest is a valid OID. An OID found in
			        // AsnElement.OidNames is replaced by its name, so numeric and named forms can
			        // match.
			        if (name.ToUpper(System.Globalization.CultureInfo.InvariantCulture).StartsWith("OID.", System.StringComparison.Ordinal) && CertificateHelper.IsValidOid(StringUtil.SubstringFrom(name, 4)))
			        {
				        name = StringUtil.SubstringFrom(name, 4);
			        }
			        if (CertificateHelper.IsValidOid(name) && AsnElement.OidNames.ContainsKey(name))
			        {
				        name = AsnElement.GetOidName(name);
			        }
			        // A value token of "," means the value was empty. That comma already consumed
			        // the separator, so no separator is read in this case.
			        if (value == null || value.Equals(","))
			        {
				        names.Add(name.ToUpper(System.Globalization.CultureInfo.InvariantCulture));
				        values.Add("");
			        }
			        else
			        {
				        names.Add(name.ToUpper(System.Globalization.CultureInfo.InvariantCulture));
				        values.Add(value);
				        string separator = CertificateHelper.ReadDnToken(buffer);
				        if (separator == null && buffer.GetLength() == 0)
				        {
					        break;
				        }
				        if (!separator.Equals(","))
				        {
					        return distinguishedName;
				        }
			        }
		        }
		        // The aliases fold S to ST, EMAIL and EMAILADDRESS to E, and TITLE to T, so both
		        // spellings normalize alike.
		        for (int i = 0; i < names.Count; i++)
		        {
			        if (names[i].Equals("S"))
			        {
				        names.SetAt("ST", i);
			        }
			        if (names[i].Equals("EMAIL"))
			        {
				        names.SetAt("E", i);
			        }
			        if (names[i].Equals("EMAILADDRESS"))
			        {
				        names.SetAt("E", i);
			        }
			        if (names[i].Equals("TITLE"))
			        {
				        names.SetAt("T", i);
			        }
			        // A value starting with "#" holds hex-encoded DER. It is decoded leniently and
			        // replaced by its string content.
			        if (((string)values[i]).StartsWith("#", System.StringComparison.Ordinal))
			        {
				        string hex = StringUtil.SubstringFrom((string)values[i], 1);
				        AsnElement element = new AsnElement();
				        element.SetStrict(false);
				        element.Decode(StringUtil.HexToBytes(hex));
				        hex = CertificateHelper.DecodeAsn1String(element);
				        values.SetAt(hex, i);
			        }
		        }
		        // Bubble sort by name, then by value, both ordinal. Each pass moves the smallest
		        // remaining pair to index i, so the written order of the RDNs no longer matters.
		        // Example: "o=X, cn=Bob" becomes "CN=Bob,O=X".
		        for (int i = 0; i < names.Count; i++)
		        {
			        for (int j = names.Count - 1; j > i; j--)
			        {
				        string leftName = (string)names[j - 1];
				        string rightName = (string)names[j];
				        string leftValue = (string)values[j - 1];
				        string rightValue = (string)values[j];
				        if (string.Compare(leftName, rightName, System.StringComparison.Ordinal) > 0 || (string.Compare(leftName, rightName, System.StringComparison.Ordinal) == 0 && string.Compare(leftValue, rightValue, System.StringComparison.Ordinal) > 0))
				        {
					        names.SetAt(rightName, j - 1);
					        values.SetAt(rightValue, j - 1);
					        names.SetAt(leftName, j);
					        values.SetAt(leftValue, j);
				        }
			        }
		        }
		        // Joins the pairs as NAME=value with a bare "," and no spaces. Values keep their
		        // case.
		        for (int i = 0; i < names.Count; i++)
		        {
			        if (result.Length > 0)
			        {
				        result += ",";
			        }
			        result = result + names[i]?.ToString() + "=" + values[i]?.ToString();
		        }
	        }
	        catch (System.Exception)
	        {
		        result = distinguishedName;
	        }
	        return result;
        }

        /// <summary>
        /// A raw substring hit returns true at once. Otherwise both are normalized and compared
        /// again, so a multi-part needle matches only if its parts sit next to each other in the
        /// sorted haystack.
        /// </summary>
        public static bool DnContains(string part, string distinguishedName)
        {
	        if (distinguishedName.IndexOf(part, System.StringComparison.Ordinal) >= 0)
	        {
		        return true;
	        }
	        part = CertificateHelper.NormalizeDistinguishedName(part);
	        distinguishedName = CertificateHelper.NormalizeDistinguishedName(distinguishedName);
	        return distinguishedName.IndexOf(part, System.StringComparison.Ordinal) >= 0;
        }

        /// <summary>
        /// An exact string match returns true at once. Otherwise names match when their normalized
        /// forms are equal, ignoring RDN order, spacing and attribute-name case but not value case.
        /// </summary>
        public static bool IsSameDistinguishedName(string first, string second)
        {
	        if (first.Equals(second))
	        {
		        return true;
	        }
	        first = CertificateHelper.NormalizeDistinguishedName(first);
	        second = CertificateHelper.NormalizeDistinguishedName(second);
	        return first.Equals(second);
        }

    }
}
