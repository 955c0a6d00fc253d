/*
 * Builds and checks X.509 material: PFX files holding a private key and certificates, self-signed
 * or issuer-signed certificates, PKCS#10 requests and signature checks, plus helpers that parse
 * and compare distinguished-name strings. BuildPkcs12 encrypts a shrouded key bag and a
 * certificate SafeContents separately, each with either a legacy PKCS#12 PBE cipher or PBES2 with
 * PBKDF2-HMAC-SHA256, and then MACs the authenticated safe. CreateCertificate is the shared core
 * behind CreateSelfSignedCertificate and SignCertificateRequest. It picks the signature OID from
 * the signer's key type and maps that OID back to a hash name for signing. Subject names travel as
 * base64 DER text read by ReadBase64Asn1. The DN helpers tokenize with ReadDnToken and compare
 * through NormalizeDistinguishedName, which sorts attributes.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using Asn1Support;

namespace CertificateTools {
    internal partial class KeyCodec {

        /// <summary>
        /// Returns the DER bytes of a PFX. With a key, the authenticated safe holds two
        /// ContentInfos in this order: a plain data one wrapping a single shrouded key bag, then an
        /// encryptedData one with the certificate bags. With key null it holds only the second.
        /// keyEncryptionOid is read only when key is non-null, while certEncryptionOid is always
        /// checked. Each must be one of the six PKCS#12 PBE OIDs or one of the three PBES2 cipher
        /// OIDs, otherwise NativeException 271 is thrown. password feeds the key encryption, the
        /// certificate encryption and the MAC.
        /// </summary>
        public static byte[] BuildPkcs12(CertificateStructure certificate, string password, KeyStore key, Certificate2 chain, string keyEncryptionOid, string certEncryptionOid) {
            DerWriter2 keyContentInfo = null;
            AttributeEntry localKeyId = null;
            // One salt buffer is refilled with fresh random bytes before each encryption layer.
            // The MAC gets its own array later.
            byte[] salt = new byte[BlockSize];
            bool usePkcs12Pbe;
            if (key != null) {
                PrivateKeyInfoAsn privateKeyInfo = null;
                if (key.IsRsa()) {
                    // The key is turned into a PKCS#8 PrivateKeyInfo for its family. EdDSA keys
                    // share the EC builder with ECDSA keys.
                    privateKeyInfo = BuildRsaPrivateKeyInfo(key.ExportRsaPrivateParameters());
                } else if (key.IsDsa()) {
                    privateKeyInfo = BuildDsaPrivateKeyInfo(key.ExportDsaPrivateParameters());
                } else if (key.IsEcdsa() || key.IsEdDsa()) {
                    privateKeyInfo = BuildEcPrivateKeyInfo(key.IsEcdsa()? key.ExportEcdsaPrivateParameters(): key.ExportEdDsaPrivateParameters());
                }
                // The six PKCS#12 PBE OIDs (1.2.840.113549.1.12.1.1 to .6) go through
                // EncryptPkcs12Data, which derives both key and IV from the password. The three
                // cipher OIDs checked below go through PBES2 instead.
                if (keyEncryptionOid.Equals("1.2.840.113549.1.12.1.1") || keyEncryptionOid.Equals("1.2.840.113549.1.12.1.2") || keyEncryptionOid.Equals("1.2.840.113549.1.12.1.3") || keyEncryptionOid.Equals("1.2.840.113549.1.12.1.4") || keyEncryptionOid.Equals("1.2.840.113549.1.12.1.5") || keyEncryptionOid.Equals("1.2.840.113549.1.12.1.6")) {
                    usePkcs12Pbe = true;
                }
                else {
                    // The accepted PBES2 ciphers are AES-256-CBC, AES-128-CBC and DES-EDE3-CBC.
                    // Any other OID fails here, before any salt is drawn or anything is encrypted.
                    if (!keyEncryptionOid.Equals("2.16.840.1.101.3.4.1.42") && !keyEncryptionOid.Equals("2.16.840.1.101.3.4.1.2") && !keyEncryptionOid.Equals("1.2.840.113549.3.7")) {
                        throw new NativeException(271, "The PFX key encrypt algorithm " + keyEncryptionOid + " is not supported.");
                    }
                    usePkcs12Pbe = false;
                }
                CryptoFacade.FillRandomRange(salt, 0, salt.Length);
                var pbes = new EncryptedPrivateKeyInfo();
                if (usePkcs12Pbe) {
                    var pbeParams = new Pkcs12PbeParameters();
                    pbeParams.Salt.Data = salt;
                    // The count of 2000 is written into the parameters and is also what the
                    // derivation uses, so a reader that re-derives from these parameters gets the
                    // same key.
                    pbeParams.IterationCount.IntValue = 2000;
                    pbes.EncryptionAlgorithm.Algorithm.Oid = keyEncryptionOid;
                    pbes.EncryptionAlgorithm.Parameters = pbeParams;
                    pbes.EncryptedKey.Data = EncryptPkcs12Data(privateKeyInfo.Encode(), keyEncryptionOid, pbeParams.Salt.Data, pbeParams.IterationCount.IntValue, password);
                }
                else {
                    // Key and IV sizes are in bytes for each cipher. AES-256 takes a 32-byte key,
                    // AES-128 takes BlockSize for both, and 3DES takes ByteShift3 with an 8-byte
                    // IV. These sizes must match what the cipher in EncryptPrivateKey expects,
                    // because the derived bytes are used as they are.
                    var keyLength = 0;
                    var ivLength = 0;
                    if (keyEncryptionOid.Equals("2.16.840.1.101.3.4.1.42")) {
                        keyLength = 32;
                        ivLength = BlockSize;
                    }
                    else if (keyEncryptionOid.Equals("2.16.840.1.101.3.4.1.2")) {
                        keyLength = BlockSize;
                        ivLength = BlockSize;
                    }
                    else if (keyEncryptionOid.Equals("1.2.840.113549.3.7")) {
                        keyLength = ByteShift3;
                        ivLength = 8;
                    }
                    var keyBytes = new byte[keyLength];
                    var iv = new byte[ivLength];
                    byte[] value;
                    try {
                        // One PBKDF2-HMAC-SHA256 run yields keyLength + ivLength bytes. The first
                        // keyLength bytes become the key and the rest become the IV, so for
                        // AES-256 that is 32 key bytes followed by BlockSize IV bytes. Any failure
                        // in the derivation becomes NativeException 9999, which keeps the original
                        // message.
                        value = CryptoFacade.DerivePbkdf2Key("hmacsha256", StringUtil.GetBytes(password), salt, 2000, keyLength + ivLength);
                    }
                    catch (Exception ex) {
                        throw new NativeException(9999, ex.Message);
                    }
                    ArrayUtil.Copy(value, 0, keyBytes, 0, keyLength);
                    ArrayUtil.Copy(value, keyLength, iv, 0, ivLength);
                    // The IV is also carried in the PBES2 parameters, so a reader takes it from
                    // there. 1.2.840.113549.2.9 names HMAC-SHA256 as the PBKDF2 PRF, which matches
                    // the derivation above.
                    var pbes2Params = CreatePbeParameters(keyEncryptionOid, "1.2.840.113549.2.9", salt, 2000, iv);
                    var writer = new AsnBuilder();
                    pbes2Params.WriteTo(writer);
                    // 1.2.840.113549.1.5.13 marks the algorithm as PBES2. The actual cipher OID
                    // sits inside the encoded parameters.
                    pbes.EncryptionAlgorithm.Algorithm.Oid = "1.2.840.113549.1.5.13";
                    pbes.EncryptionAlgorithm.Parameters.LoadEncoded(writer.GetEncoded());
                    pbes.EncryptedKey.Data = EncryptPrivateKey(privateKeyInfo.Encode(), keyEncryptionOid, keyBytes, iv);
                }
                // This localKeyId attribute has a fixed value, so every PFX built here carries the
                // same id. The same attribute object is attached to the leaf certificate bag
                // below, and that shared id pairs the key with its certificate.
                localKeyId = new AttributeEntry();
                localKeyId.AttributeType.Oid = "1.2.840.113549.1.9.21";
                var keyIdValue = new KeyIdentifierExtension();
                keyIdValue.Data = StringUtil.IntToBytes(16777216);
                localKeyId.Values.Append(keyIdValue);
                var friendlyName = new AttributeEntry();
                friendlyName.AttributeType.Oid = "1.2.840.113549.1.9.20";
                // The friendlyName value is a string of CurveBrainpoolP160T1 random digits, each
                // taken from NextRandomBelow(9).
                var text = "";
                for (var i = 0; i < CurveBrainpoolP160T1; i++) {
                    text += CryptoFacade.NextRandomBelow(9);
                }
                var nameValue = new Asn1StringElement();
                // Tag 30 is the universal BMPString tag, which is why the text is encoded as
                // UTF-16BE.
                nameValue.SetTag(30);
                nameValue.Data = StringUtil.EncodeString(text, "UTF-16BE");
                friendlyName.Values.Append(nameValue);
                var keyBag = new SafeBagInfo();
                // This is a pkcs8ShroudedKeyBag holding the EncryptedPrivateKeyInfo together with
                // both attributes.
                keyBag.BagId.Oid = "1.2.840.113549.1.12.10.1.2";
                keyBag.BagValue.Content = pbes;
                keyBag.BagAttributes.Append(localKeyId);
                keyBag.BagAttributes.Append(friendlyName);
                var keyContents = new SafeContentsDecoder();
                keyContents.Append(keyBag);
                var keyData = new OctetStringContent();
                // The key SafeContents is encoded here, before the salt buffer is refilled for the
                // certificates. Reusing that buffer therefore cannot change the key bag that is
                // already serialized.
                keyData.Data = keyContents.Encode();
                keyContentInfo = new DerWriter2();
                // The key ContentInfo has content type data. The key is protected by its own
                // encryption, not by an outer encryptedData layer.
                keyContentInfo.ContentType.Oid = "1.2.840.113549.1.7.1";
                keyContentInfo.Contents.Content = keyData;
            }
            else {
                // This value is overwritten by the certificate cipher check below, so it has no
                // effect on the output.
                usePkcs12Pbe = true;
            }
            var certData = new OctetStringHolder();
            certData.Data = certificate.Encode();
            var certContents = new SafeContentsDecoder();
            // The leaf certificate bag gets localKeyId. When there is no key, localKeyId is null
            // and no attribute is attached. Chain certificates from chain.GetStoreChain() follow
            // without attributes.
            AddCertificateBag(certContents, localKeyId, certData);
            if (chain != null) {
                var chainCerts = chain.GetStoreChain();
                foreach (var chainCert in chainCerts) {
                    var chainData = new OctetStringHolder();
                    chainData.Data = chainCert.GetCertificateBytes();
                    AddCertificateBag(certContents, null, chainData);
                }
            }
            // The certificate layer uses the same OID split as the key layer: PKCS#12 PBE, then
            // the three PBES2 ciphers, otherwise NativeException 271.
            if (!certEncryptionOid.Equals("1.2.840.113549.1.12.1.1") && !certEncryptionOid.Equals("1.2.840.113549.1.12.1.2") && !certEncryptionOid.Equals("1.2.840.113549.1.12.1.3") && !certEncryptionOid.Equals("1.2.840.113549.1.12.1.4") && !certEncryptionOid.Equals("1.2.840.113549.1.12.1.5") && !certEncryptionOid.Equals("1.2.840.113549.1.12.1.6")) {
                if (!certEncryptionOid.Equals("2.16.840.1.101.3.4.1.42") && !certEncryptionOid.Equals("2.16.840.1.101.3.4.1.2") && !certEncryptionOid.Equals("1.2.840.113549.3.7")) {
                    throw new NativeException(271, "The PFX cert encrypt algorithm " + certEncryptionOid + " is not supported.");
                }
                usePkcs12Pbe = false;
            }
            else {
                usePkcs12Pbe = true;
            }
            // A fresh salt for the certificate layer, so it differs from the key layer's salt.
            CryptoFacade.FillRandomRange(salt, 0, salt.Length);
            var encryptedData = new EncryptedDataInfo();
            // EncryptedData uses version 0 and inner content type data. On the PBES2 path, the
            // algorithm OID set here is replaced by the PBES2 OID further down.
            encryptedData.Version.IntValue = 0;
            encryptedData.EncryptedContentInfo.ContentType.Oid = "1.2.840.113549.1.7.1";
            encryptedData.EncryptedContentInfo.ContentEncryptionAlgorithm.Algorithm.Oid = certEncryptionOid;
            if (usePkcs12Pbe) {
                var pbeParams = new Pkcs12PbeParameters();
                pbeParams.Salt.Data = salt;
                pbeParams.IterationCount.IntValue = 2000;
                encryptedData.EncryptedContentInfo.ContentEncryptionAlgorithm.Parameters = pbeParams;
                encryptedData.EncryptedContentInfo.EncryptedContent.Data = EncryptPkcs12Data(certContents.Encode(), certEncryptionOid, pbeParams.Salt.Data, pbeParams.IterationCount.IntValue, password);
            }
            else {
                var keyLength = 0;
                var ivLength = 0;
                if (certEncryptionOid.Equals("2.16.840.1.101.3.4.1.42")) {
                    keyLength = 32;
                    ivLength = BlockSize;
                }
                else if (certEncryptionOid.Equals("2.16.840.1.101.3.4.1.2")) {
                    keyLength = BlockSize;
                    ivLength = BlockSize;
                }
                else if (certEncryptionOid.Equals("1.2.840.113549.3.7")) {
                    keyLength = ByteShift3;
                    ivLength = 8;
                }
                var keyBytes = new byte[keyLength];
                var iv = new byte[ivLength];
                byte[] value;
                try {
                    value = CryptoFacade.DerivePbkdf2Key("hmacsha256", StringUtil.GetBytes(password), salt, 2000, keyLength + ivLength);
                }
                catch (Exception ex2) {
                    throw new NativeException(9999, ex2.Message);
                }
                ArrayUtil.Copy(value, 0, keyBytes, 0, keyLength);
                ArrayUtil.Copy(value, keyLength, iv, 0, ivLength);
                var pbes2Params = CreatePbeParameters(certEncryptionOid, "1.2.840.113549.2.9", salt, 2000, iv);
                var writer = new AsnBuilder();
                pbes2Params.WriteTo(writer);
                encryptedData.EncryptedContentInfo.ContentEncryptionAlgorithm.Algorithm.Oid = "1.2.840.113549.1.5.13";
                encryptedData.EncryptedContentInfo.ContentEncryptionAlgorithm.Parameters.LoadEncoded(writer.GetEncoded());
                // EncryptPrivateKey is the general CBC encryptor. Here it encrypts the encoded
                // certificate SafeContents with the freshly derived key and IV.
                encryptedData.EncryptedContentInfo.EncryptedContent.Data = EncryptPrivateKey(certContents.Encode(), certEncryptionOid, keyBytes, iv);
            }
            var certContentInfo = new DerWriter2();
            certContentInfo.ContentType.Oid = "1.2.840.113549.1.7.6";
            certContentInfo.Contents.Content = encryptedData;
            var authSafe = new AuthenticatedSafe();
            // The key ContentInfo goes first, when present, and the certificate ContentInfo
            // second.
            if (keyContentInfo != null) {
                authSafe.Append(keyContentInfo);
            }
            authSafe.Append(certContentInfo);
            var macData = new MacDataInfo();
            // When ByteConstants.SkipMac is set, MacData is left out entirely. Otherwise the MAC
            // is an HMAC-SHA1 over the encoded authenticated safe, stored with a new random salt
            // of CurveBrainpoolP224T1 bytes.
            if (ByteConstants.SkipMac) {
                macData.SetPresent(false);
            }
            else {
                macData.DigestInfo.DigestAlgorithm.Algorithm.Oid = "1.3.14.3.2.26";
                macData.DigestInfo.DigestAlgorithm.Parameters.SetPresent(false);
                salt = CryptoFacade.GetRandomBytes(CurveBrainpoolP224T1);
                macData.MacSalt.Data = salt;
                macData.DigestInfo.Digest.Data = ComputeMacKey(authSafe.Encode(), salt, password);
                // The iteration count is left out, which PKCS#12 reads as the default of 1.
                // ComputeMacKey derives its key with exactly 1 iteration, so these two must stay
                // in step.
                macData.Iterations.SetPresent(false);
            }
            // The PFX has version 3. The outer authSafe is a data ContentInfo wrapping the same
            // authSafe encoding the MAC was computed over, so authSafe must not change after the
            // MAC step.
            return new PfxDecoder {
                Version =
                {
                    IntValue = 3
                },
                AuthSafe =
                {
                    ContentType =
                    {
                        Oid = "1.2.840.113549.1.7.1"
                    },
                    Contents =
                    {
                        Content = new KeyIdentifierExtension(authSafe.Encode())
                    }
                },
                MacData = macData
            }.Encode();
        }
        /// <summary>
        /// Self-signs with serial 1 and a validity that starts now and lasts 365 days. It uses SHA1
        /// when CryptoFacade.IsSha1SignatureAllowed() is true and SHA256 otherwise. subject is the
        /// base64 DER name that ReadBase64Asn1 reads. A key without a private part, or any
        /// exception from CreateCertificate, ends in NativeException 291, and the original
        /// exception is dropped.
        /// </summary>
        public static CertificateStructure CreateSelfSignedCertificate(KeyStore key, string subject) {
            try {
                if (key.HasPrivateKey()) {
                    return CreateCertificate(key, subject, 1, 0, 365, null, null, CryptoFacade.IsSha1SignatureAllowed()? "SHA1": "SHA256");
                }
            }
            catch (Exception) {
            }
            throw new NativeException(291, "Cannot create certificate.");
        }
        /// <summary>
        /// Builds and signs a v3 certificate whose subject public key comes from key. With issuer
        /// null, key also signs and the subject name doubles as the issuer name. Otherwise issuer's
        /// key signs and its subject becomes the issuer name. The signature OID follows the
        /// signer's key type: type 1 maps digestAlgorithm through GetSignatureOid, type 2 uses
        /// DSA-with-SHA1, type 3 picks an ECDSA OID by curve, and type 4 uses the EdDSA key's own
        /// OID. Any other type leaves the OID empty. extensions holds Envelope items.
        /// </summary>
        public static CertificateStructure CreateCertificate(KeyStore key, string subject, int serialNumber, int validFromDays, int validDays, Certificate2 issuer, ObjectList extensions, string digestAlgorithm) {
            var text = "";
            var keyType = issuer == null? key.KeyType: issuer.GetKeyAlgorithm();
            if (keyType == 1) {
                text = GetSignatureOid(digestAlgorithm);
            }
            else if (keyType == 2) {
                text = "1.2.840.10040.4.3";
            }
            else if (keyType == 3) {
                // For ECDSA the curve comes from the signer, which is the issuer's exported key
                // when an issuer is given.
                text = issuer == null? GetEcdsaSignatureOid(key.EcdsaKey.CurveId): GetEcdsaSignatureOid(issuer.GetExportArchive().GetKey().EcdsaKey.CurveId);
            }
            else if (keyType == 4) {
                text = issuer == null? key.EdDsaKey.GetAlgorithmOid(): issuer.GetExportArchive().GetKey().EdDsaKey.GetAlgorithmOid();
            }
            var version = new Asn1Integer();
            // Integer 2 means X.509 v3, the version that allows the extensions field.
            version.IntValue = 2;
            var certificate = new CertificateStructure();
            certificate.TbsCertificate.Version.Content = version;
            // The sign argument 1 makes the serial a positive integer built from the int's bytes.
            certificate.TbsCertificate.SerialNumber.Data = new BigIntValue(1, StringUtil.IntToBytes(serialNumber)).ToByteArray();
            if (issuer == null) {
                certificate.TbsCertificate.Issuer.NameValue = ReadBase64Asn1(subject);
            }
            else {
                var issuerCertificate = new CertificateStructure();
                issuerCertificate.Decode(issuer.GetCertificateBytes());
                certificate.TbsCertificate.Issuer.NameValue = issuerCertificate.TbsCertificate.Subject.NameValue;
            }
            // This one-element array works as an out parameter. FormatAsn1Time reports the time
            // type it produced, and that type is copied into each Validity field.
            var timeType = new int[1];
            HexEncoder notBefore = certificate.TbsCertificate.Validity.NotBefore;
            var arg = DateTime.UtcNow;
            notBefore.Text = FormatAsn1Time(arg.AddDays(validFromDays), timeType);
            certificate.TbsCertificate.Validity.NotBefore.TimeType = timeType[0];
            var notAfter = certificate.TbsCertificate.Validity.NotAfter;
            // NotAfter counts from the same start offset, so it is now + validFromDays +
            // validDays. With 0 and 365 the certificate is valid from now for 365 days.
            arg = DateTime.UtcNow.AddDays(validFromDays);
            notAfter.Text = FormatAsn1Time(arg.AddDays(validDays), timeType);
            certificate.TbsCertificate.Validity.NotAfter.TimeType = timeType[0];
            // The subject is always decoded from the subject argument, even when an issuer signs.
            certificate.TbsCertificate.Subject.NameValue = ReadBase64Asn1(subject);
            byte[] signature = null;
            certificate.TbsCertificate.SubjectPublicKeyInfo = LoadPublicKey(key);
            certificate.TbsCertificate.Signature.Algorithm.Oid = text;
            // Each Envelope gives the extension OID through GetName and its value through GetData.
            // When GetEncoded is true, the extension is marked critical with a single ByteMask
            // byte. When it is false, Critical is left out, so the DER default of not critical
            // applies.
            if (extensions != null && extensions.Count > 0) {
                certificate.TbsCertificate.Extensions.IsPresent = true;
                var builder = new ExtensionBuilder();
                for (var i = 0; i < extensions.Count; i++) {
                    var envelope = (Envelope)extensions[i];
                    var oid = envelope.GetName();
                    var entry = new ExtensionEntry();
                    entry.ExtensionId.Oid = oid;
                    entry.ExtensionValue.Data = envelope.GetData();
                    if (envelope.GetEncoded()) {
                        entry.Critical.IsPresent = true;
                        entry.Critical.Data = new byte[]{ByteMask};
                    }
                    else {
                        entry.Critical.IsPresent = false;
                    }
                    builder.Append(entry);
                }
                certificate.TbsCertificate.Extensions.Data = builder.Encode();
            }
            // The outer algorithm must equal the TBS signature algorithm set above, because
            // verifiers compare the two.
            certificate.SignatureAlgorithm.Algorithm.Oid = text;
            // The chosen OID is turned back into a hash name for the signer. RSA-type and
            // ECDSA-type signers map the OID, while EdDSA keeps SHA1 and drops the parameters from
            // both AlgorithmIdentifiers. The issuer's key type is checked when an issuer is given,
            // which matches how the OID was chosen.
            var hashName = "SHA1";
            if (issuer != null) {
                if (issuer.GetKeyAlgorithm() == 1) {
                    hashName = GetHashNameFromOid(text);
                }
                else if (issuer.GetKeyAlgorithm() == 3) {
                    hashName = GetEcdsaHashNameFromOid(text);
                }
                else if (issuer.GetKeyAlgorithm() == 4) {
                    certificate.SignatureAlgorithm.Parameters.SetPresent(false);
                    certificate.TbsCertificate.Signature.Parameters.SetPresent(false);
                }
                // Signing covers the TBS encoding as it stands at this moment, so every TBS field
                // must be set before this call.
                signature = SignatureService.SignDataWithOptions(issuer, certificate.TbsCertificate.Encode(), hashName, false, true, 1);
            }
            else {
                if (key.IsRsa()) {
                    hashName = GetHashNameFromOid(text);
                }
                else if (key.IsEcdsa()) {
                    hashName = GetEcdsaHashNameFromOid(text);
                }
                else if (key.IsEdDsa()) {
                    certificate.SignatureAlgorithm.Parameters.SetPresent(false);
                    certificate.TbsCertificate.Signature.Parameters.SetPresent(false);
                }
                signature = SignatureService.SignDataWithKey(key, certificate.TbsCertificate.Encode(), hashName, false, true, 1);
            }
            // The new array is zero-filled, and its leading 0 is the BIT STRING unused-bits byte.
            // VerifyCertificateSignature strips that byte again.
            var dst = new byte[signature.Length + 1];
            ArrayUtil.Copy(signature, 0, dst, 1, signature.Length);
            certificate.SignatureValue.Data = dst;
            return certificate;
        }
        /// <summary>
        /// Builds a PKCS#10 request signed by key itself. The signature OID starts as
        /// GetSignatureOid(digestAlgorithm) and is replaced for DSA, ECDSA and EdDSA keys, which
        /// ignore digestAlgorithm. The hash name for signing is then recovered from the final OID
        /// for RSA and ECDSA keys and stays SHA1 otherwise. extensions become the request's
        /// attributes only when the list is non-empty.
        /// </summary>
        public static CertificateRequest2 CreateCertificateRequest(KeyStore key, string subject, string digestAlgorithm, ObjectList extensions) {
            var request = new CertificateRequest2();
            request.RequestInfo.Version.IntValue = 0;
            request.RequestInfo.Subject.NameValue = ReadBase64Asn1(subject);
            request.RequestInfo.SubjectPublicKeyInfo = LoadPublicKey(key);
            request.SignatureAlgorithm.Algorithm.Oid = GetSignatureOid(digestAlgorithm);
            if (extensions != null && extensions.Count > 0) {
                request.RequestInfo.Attributes.IsPresent = true;
                request.RequestInfo.Attributes.ExtensionList = extensions;
            }
            if (key.IsDsa()) {
                // A DSA key always uses DSA-with-SHA1, whatever digestAlgorithm says, and its
                // parameters are left out.
                request.SignatureAlgorithm.Algorithm.Oid = "1.2.840.10040.4.3";
                request.SignatureAlgorithm.Parameters.SetPresent(false);
            }
            if (key.IsEcdsa()) {
                request.SignatureAlgorithm.Algorithm.Oid = GetEcdsaSignatureOid(key.EcdsaKey.CurveId);
                request.SignatureAlgorithm.Parameters.SetPresent(false);
            }
            else if (key.IsEdDsa()) {
                request.SignatureAlgorithm.Algorithm.Oid = key.EdDsaKey.GetAlgorithmOid();
                request.SignatureAlgorithm.Parameters.SetPresent(false);
            }
            var text = "SHA1";
            if (key.IsRsa()) {
                text = GetHashNameFromOid(request.SignatureAlgorithm.Algorithm.Oid);
            }
            else if (key.IsEcdsa()) {
                text = GetEcdsaHashNameFromOid(request.SignatureAlgorithm.Algorithm.Oid);
            }
            // The encoded request info is signed with the request's own key, and the signature is
            // stored behind a zero unused-bits byte.
            var signature = SignatureService.SignDataWithKey(key, request.RequestInfo.Encode(), text, false, true, 1);
            var dst = new byte[signature.Length + 1];
            ArrayUtil.Copy(signature, 0, dst, 1, signature.Length);
            request.Signature.Data = dst;
            return request;
        }
        /// <summary>
        /// Accepts a CSR as PEM under either the NEW CERTIFICATE REQUEST or the CERTIFICATE REQUEST
        /// label, and falls back to reading the raw bytes as DER. The request's public key, its
        /// subject (re-encoded as base64 for CreateCertificate) and its requested extensions go
        /// into a certificate signed by issuerCert. year, daysExpiredFromToday and daysFromToday
        /// are passed on as the serial number, the start offset in days and the validity length in
        /// days. Returns PEM text. Decode errors raise 271 and signing errors raise 288.
        /// </summary>
        public static string SignCertificateRequest(byte[] requestBytes, int year, int daysExpiredFromToday, int daysFromToday, Certificate2 issuerCert, string digestAlg) {
            var text = StringUtil.BytesToString(requestBytes);
            var requestData = GetPemBlock(text, "NEW CERTIFICATE REQUEST");
            if (requestData == null) {
                requestData = GetPemBlock(text, "CERTIFICATE REQUEST");
            }
            if (requestData == null) {
                requestData = requestBytes;
            }
            var request = new CertificateRequest2();
            try {
                request.Decode(requestData);
            }
            catch (NativeException ex) {
                throw new NativeException(271, "Invalid CSR. " + NativeException.Describe(ex));
            }
            var key = new KeyStore();
            WritePublicKey(key, request.RequestInfo.SubjectPublicKeyInfo);
            var cert_str = EncodeBase64Compact(request.RequestInfo.Subject.NameValue);
            var chained = ToExtensionList(ParseRequestedExtensions(request.RequestInfo.Attributes));
            try {
                return StringUtil.BytesToString(StringUtil.ToPem(CreateCertificate(key, cert_str, year, daysExpiredFromToday, daysFromToday, issuerCert, chained, digestAlg).Encode(), "CERTIFICATE"));
            }
            catch (Exception ex2) {
                throw new NativeException(288, "Sign CSR failed. " + NativeException.Describe(ex2));
            }
        }
        /// <summary>
        /// certificateBytes may be PEM, detected by the BEGIN CERTIFICATE text, or DER. issuerBytes
        /// go straight to Certificate2. Decode errors propagate, while errors inside the
        /// verification become false.
        /// </summary>
        public static bool VerifyCertificate(byte[] certificateBytes, byte[] issuerBytes) {
            var text = StringUtil.BytesToString(certificateBytes);
            if (text.Contains("BEGIN CERTIFICATE")) {
                certificateBytes = GetPemBlock(text, "CERTIFICATE");
            }
            var rawCertificate = new RawCertificate();
            rawCertificate.Decode(certificateBytes);
            return VerifyCertificateSignature(rawCertificate.Certificate, new Certificate2(issuerBytes));
        }
        public static bool VerifyCertificateSignature(CertificateStructure certificate, Certificate2 issuer) {
            var algorithm = new AlgorithmIdentifier2();
            algorithm.AlgorithmId = certificate.SignatureAlgorithm.Algorithm.Oid;
            // Drops the leading unused-bits byte of the signature BIT STRING before verifying.
            var signature = StringUtil.CopyRange(certificate.SignatureValue.Data, 1, certificate.SignatureValue.Data.Length - 1);
            return VerifySignature(issuer, signature, certificate.TbsCertificate.Encode(), algorithm);
        }
        /// <summary>
        /// Any exception, including an unsupported OID from the hash lookups, yields false instead
        /// of propagating. Key type 1 maps the OID through GetHashNameFromOid, type 3 through
        /// GetEcdsaHashNameFromOid, and other types keep SHA1 for SignatureService.VerifyData.
        /// </summary>
        public static bool VerifySignature(Certificate2 gf, byte[] signature, byte[] signedData, AlgorithmIdentifier2 asb) {
            bool result;
            try {
                var digestAlg = "SHA1";
                if (gf.GetKeyAlgorithm() == 1) {
                    // RSASSA-PSS (1.2.840.113549.1.1.10) keeps its hash algorithm and salt length
                    // in its parameters. It is therefore verified directly with the imported RSA
                    // key and those PSS values, not through VerifyData. If the parameters are not
                    // RsaPssParameters, the cast throws and the result is false.
                    if (asb.AlgorithmId.Equals("1.2.840.113549.1.1.10")) {
                        var crypto = new CryptoFacade();
                        crypto.ImportRsaParameters((RSAParameters)ExportRsaKeyObject(gf));
                        var hash = CryptoFacade.ComputeHash(digestAlg, signedData);

                        var pssParameters = (RsaPssParameters)asb.ParametersObject;
                        return crypto.VerifyRsaCore(signature, hash, digestAlg, true, pssParameters.HashAlgorithm.AlgorithmId, pssParameters.SaltLength, true);
                    }
                    digestAlg = GetHashNameFromOid(asb.AlgorithmId);
                }
                else if (gf.GetKeyAlgorithm() == 3) {
                    digestAlg = GetEcdsaHashNameFromOid(asb.AlgorithmId);
                }
                result = SignatureService.VerifyData(gf, signature, signedData, digestAlg);
            }
            catch (Exception) {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Maps RSA signature OIDs, plus 1.3.14.3.2.29 and the bare SHA-256 OID, to hash names. Any
        /// other OID throws CryptographicException. VerifySignature turns that into false, while
        /// the signing paths let it propagate.
        /// </summary>
        public static string GetHashNameFromOid(string oid) {
            if (oid.Equals("1.2.840.113549.1.1.2")) {
                return "MD2";
            }
            if (oid.Equals("1.2.840.113549.1.1.4")) {
                return "MD5";
            }
            if (oid.Equals("1.2.840.113549.1.1.5") || oid.Equals("1.3.14.3.2.29")) {
                return "SHA1";
            }
            if (oid.Equals("1.2.840.113549.1.1.11") || oid.Equals("2.16.840.1.101.3.4.2.1")) {
                return "SHA256";
            }
            if (oid.Equals("1.2.840.113549.1.1.12")) {
                return "SHA384";
            }
            if (oid.Equals("1.2.840.113549.1.1.13")) {
                return "SHA512";
            }
            if (oid.Equals("1.2.840.113549.1.1.14")) {
                return "SHA224";
            }
            throw new CryptographicException("Unsupported hash.");
        }
        /// <summary>
        /// Maps the ECDSA-with-hash OIDs to hash names and throws CryptographicException for any
        /// other OID.
        /// </summary>
        private static string GetEcdsaHashNameFromOid(string oid) {
            if (oid.Equals("1.2.840.10045.4.1")) {
                return "SHA1";
            }
            if (oid.Equals("1.2.840.10045.4.3.2")) {
                return "SHA256";
            }
            if (oid.Equals("1.2.840.10045.4.3.3")) {
                return "SHA384";
            }
            if (oid.Equals("1.2.840.10045.4.3.4")) {
                return "SHA512";
            }
            if (oid.Equals("1.2.840.10045.4.3.1")) {
                return "SHA224";
            }
            throw new CryptographicException("Unsupported hash.");
        }
        /// <summary>
        /// Chooses the ECDSA signature OID by curve id. The first group of ids uses
        /// ecdsa-with-SHA256, the second ecdsa-with-SHA384 and the third ecdsa-with-SHA512. Any id
        /// not listed throws CryptographicException.
        /// </summary>
        private static string GetEcdsaSignatureOid(int curveId) {
            switch (curveId) {
                case 0:
                case 10:
                case 7:
                case 8:
                case 9:
                case CurveBrainpoolP160R1:
                case CurveBrainpoolP192R1:
                case CurveBrainpoolP224R1:
                case BP256CurveId:
                case CurveBrainpoolP160T1:
                case CurveBrainpoolP192T1:
                case CurveBrainpoolP224T1:
                case BcfksFileFormat: {
                    return "1.2.840.10045.4.3.2";
                }
                case 1:
                case 15:
                case 22:
                case BlockSize:
                case CurveBrainpoolP384T1: {
                    return "1.2.840.10045.4.3.3";
                }
                case 2:
                case 17:
                case ByteShift3: {
                    return "1.2.840.10045.4.3.4";
                }
                default: {
                    throw new CryptographicException("Unsupported algorithm.");
                }
            }
        }
        /// <summary>
        /// Turns a digest name into an RSA signature OID by a case-insensitive substring match,
        /// tried in the order shown. For example, 'sha256WithRSA' and 'SHA-256' both give
        /// 1.2.840.113549.1.1.11. Null or empty input means SHA1 (1.2.840.113549.1.1.5). A string
        /// that matches nothing is returned unchanged, which lets a caller pass an OID directly.
        /// </summary>
        public static string GetSignatureOid(string e) {
            if (e == null || e.Length <= 0) {
                return "1.2.840.113549.1.1.5";
            }
            // Uppercasing with the invariant culture keeps the matching independent of the current
            // culture.
            string text = e.ToUpper(CultureInfo.InvariantCulture);
            if (text.IndexOf("MD2", StringComparison.Ordinal) >= 0) {
                return "1.2.840.113549.1.1.2";
            }
            if (text.IndexOf("MD5", StringComparison.Ordinal) >= 0) {
                return "1.2.840.113549.1.1.4";
            }
            if (text.IndexOf("SHA1", StringComparison.Ordinal) >= 0 || text.IndexOf("SHA-1", StringComparison.Ordinal) >= 0) {
                return "1.2.840.113549.1.1.5";
            }
            if (text.IndexOf("SHA256", StringComparison.Ordinal) >= 0 || text.IndexOf("SHA-256", StringComparison.Ordinal) >= 0) {
                return "1.2.840.113549.1.1.11";
            }
            if (text.IndexOf("SHA384", StringComparison.Ordinal) >= 0 || text.IndexOf("SHA-384", StringComparison.Ordinal) >= 0) {
                return "1.2.840.113549.1.1.12";
            }
            if (text.IndexOf("SHA512", StringComparison.Ordinal) >= 0 || text.IndexOf("SHA-512", StringComparison.Ordinal) >= 0) {
                return "1.2.840.113549.1.1.13";
            }
            if (text.IndexOf("SHA224", StringComparison.Ordinal) >= 0 || text.IndexOf("SHA-224", StringComparison.Ordinal) >= 0) {
                return "1.2.840.113549.1.1.14";
            }
            return e;
        }
        /// <summary>
        /// Builds PBES2 parameters. The key derivation is PBKDF2 (1.2.840.113549.1.5.12) with the
        /// given salt, iteration count and PRF OID, and empty PRF parameter bytes. The encryption
        /// scheme is the cipher OID, with the IV as its parameter.
        /// </summary>
        private static Pbes2Parameters CreatePbeParameters(string oid, string prfOid, byte[] salt, int iterations, byte[] iv) {
            var kdfParameters = new Pbkdf2Parameters();
            kdfParameters.Salt = salt;
            kdfParameters.IterationCount = iterations;
            kdfParameters.Prf.AlgorithmId = prfOid;
            kdfParameters.Prf.ParameterBytes = ByteConstants.Empty;
            var parameters = new Pbes2Parameters {
                KeyDerivationFunc =
                {
                    AlgorithmId = "1.2.840.113549.1.5.12"
                },
                KdfParameters = kdfParameters,
                EncryptionScheme =
                {
                    AlgorithmId = oid
                }
            };
            // The IV is wrapped in an OCTET STRING (tag 4), which is the parameter form CBC cipher
            // OIDs take.
            var writer = new AsnBuilder();
            writer.BeginElement(4);
            writer.WriteRaw(iv);
            writer.EndElement();
            parameters.EncryptionScheme.ParameterBytes = writer.GetEncoded();
            return parameters;
        }
        /// <summary>
        /// Encrypts in CBC mode with PKCS7 padding, using a key and IV that are already derived.
        /// Both AES OIDs map to aes and 1.2.840.113549.3.7 maps to 3des. Any other OID, and any
        /// cipher error, raises NativeException 271.
        /// </summary>
        private static byte[] EncryptPrivateKey(byte[] e, string o, byte[] key, byte[] iv) {
            var text = "";
            var crypto = new CryptoFacade();
            if (o.Equals("2.16.840.1.101.3.4.1.42") || o.Equals("2.16.840.1.101.3.4.1.2")) {
                text = "aes";
            }
            else {
                if (!o.Equals("1.2.840.113549.3.7")) {
                    throw new NativeException(271, "The encrypt algorithm " + o + " is not supported.");
                }
                text = "3des";
            }
            try {
                crypto.CreateSymmetricAlgorithm(text, key, iv, false, CipherMode.CBC, PaddingMode.PKCS7);
                return crypto.EncryptSymmetric(e, 0, e.Length, true);
            }
            catch (Exception ex) {
                throw new NativeException(271, ex.Message);
            }
        }
        /// <summary>
        /// Legacy PKCS#12 PBE. The key length in bits comes from the OID table below. Both the key
        /// (keyBits / 8 bytes) and an 8-byte IV are derived from password, salt and iterations with
        /// SHA1 through Pbkdf1Derivation. OIDs .1 and .2 use rc4, .3 and .4 tripledes, .5 and .6
        /// rc2. For example, .3 gives 192 bits, which is a 24-byte key.
        /// </summary>
        private static byte[] EncryptPkcs12Data(byte[] e, string o, byte[] salt, int iterations, string password) {
            // The 40-bit default applies only to OIDs outside the table, and those end up
            // returning an empty array below.
            var keyBits = 40;
            if (o.Equals("1.2.840.113549.1.12.1.1")) {
                keyBits = 128;
            }
            else if (o.Equals("1.2.840.113549.1.12.1.2")) {
                keyBits = 40;
            }
            else if (o.Equals("1.2.840.113549.1.12.1.3")) {
                keyBits = 192;
            }
            else if (o.Equals("1.2.840.113549.1.12.1.4")) {
                keyBits = 128;
            }
            else if (o.Equals("1.2.840.113549.1.12.1.5")) {
                keyBits = 128;
            }
            else if (o.Equals("1.2.840.113549.1.12.1.6")) {
                keyBits = 40;
            }
            var derivation = new Pbkdf1Derivation();
            derivation.SetSalt(salt);
            derivation.SetHashAlgorithm("SHA1");
            derivation.SetPassword(password);
            try {
                var key = derivation.DeriveKey(iterations, keyBits / 8);
                var rgbIV = derivation.DeriveIv(iterations, 8);
                var crypto = new CryptoFacade();
                var e2 = "";
                if (o.Equals("1.2.840.113549.1.12.1.1") || o.Equals("1.2.840.113549.1.12.1.2")) {
                    e2 = "rc4";
                }
                else {
                    if (!o.Equals("1.2.840.113549.1.12.1.3") && !o.Equals("1.2.840.113549.1.12.1.4")) {
                        if (o.Equals("1.2.840.113549.1.12.1.5") || o.Equals("1.2.840.113549.1.12.1.6")) {
                            e2 = "rc2";
                        }
                        else {
                            // An unrecognized OID yields an empty array instead of an error.
                            return ByteConstants.Empty;
                        }
                    }
                    else {
                        e2 = "tripledes";
                    }
                }
                crypto.CreateSymmetricAlgorithm(e2, key, rgbIV, false, CipherMode.CBC, PaddingMode.PKCS7);
                return crypto.EncryptSymmetric(e, 0, e.Length, true);
            }
            catch (NativeException ex) {
                throw new NativeException(271, ex.GetErrorMessage());
            }
            catch (Exception) {
                throw new NativeException(271, "Cannot open certificate store: The specified password is not correct.");
            }
        }

        /// <summary>
        /// Adds a zero byte in front when the top bit is set, so the bytes read as a positive DER
        /// INTEGER. For example, {0x80, 0x01} becomes {0x00, 0x80, 0x01}, while {0x7F} is returned
        /// as it is. The input needs at least one byte.
        /// </summary>
        private static byte[] PadPositiveInteger(byte[] value) {
            if (value[0] >= 128) {
                var dst = new byte[value.Length + 1];
                ArrayUtil.Copy(value, 0, dst, 1, value.Length);
                return dst;
            }
            return value;
        }

        /// <summary>
        /// Wraps DER certificate bytes in a certBag of type x509Certificate
        /// (1.2.840.113549.1.9.22.1), places that in a SafeBag of type certBag and appends it to
        /// contents. attribute is added only when it is not null.
        /// </summary>
        private static void AddCertificateBag(SafeContentsDecoder contents, AttributeEntry attribute, OctetStringHolder certificate) {
            var certBag = new CertBagSpec();
            certBag.CertId.Oid = "1.2.840.113549.1.9.22.1";
            certBag.CertValue.Content = certificate;
            var bag = new SafeBagInfo();
            bag.BagId.Oid = "1.2.840.113549.1.12.10.1.3";
            bag.BagValue.Content = certBag;
            if (attribute != null) {
                bag.BagAttributes.Append(attribute);
            }
            contents.Append(bag);
        }

        /// <summary>
        /// Computes the PKCS#12 MAC. A key of CurveBrainpoolP224T1 bytes is derived from pwd and
        /// salt with SHA1 and 1 iteration, then HMAC-SHA1 is run over value. Any failure is
        /// reported as a wrong password with code 222.
        /// </summary>
        private static byte[] ComputeMacKey(byte[] value, byte[] salt, string pwd) {
            var derivation = new Pbkdf1Derivation();
            derivation.SetSalt(salt);
            derivation.SetHashAlgorithm("SHA1");
            derivation.SetPassword(pwd);
            try {
                var key = derivation.DeriveMacKey(1, CurveBrainpoolP224T1);
                return CryptoFacade.ComputeHmac("HMACSHA1", key, value);
            }
            catch (Exception) {
                throw new NativeException(222, "The specified password is not correct.");
            }
        }

        /// <summary>
        /// Reads one token from the front of buffer, after buffer.TrimStart(), and consumes it. A
        /// token is a lone '=' or ',', a double-quoted string returned with its quotes, or an
        /// unquoted run up to the next unescaped ',' or '='. A backslash escapes the next character
        /// and stays in the token, and trailing spaces stay in an unquoted token. Returns null on
        /// an empty buffer, or on an unterminated quote, which leaves the buffer as it was.
        /// Example: 'CN=Bob, O=Org' gives 'CN', '=', 'Bob', ',', 'O', '=', 'Org'.
        /// </summary>
        private static string ReadDnToken(TextBuffer buffer) {
            buffer.TrimStart();
            if (buffer.Length() == 0) {
                return null;
            }
            if (buffer.CharAt(0) == '=' || buffer.CharAt(0) == ',') {
                var result = buffer.CharAt(0).ToString();
                buffer.Skip(1);
                return result;
            }
            string result2;
            if (buffer.CharAt(0) == '"') {
                for (var i = 1; i < buffer.Length(); i++) {
                    if (buffer.CharAt(i) == '\\') {
                        i++;
                    }
                    else if (buffer.CharAt(i) == '"') {
                        result2 = StringUtil.Substring(buffer.GetText(), 0, i + 1);
                        buffer.Skip(i + 1);
                        return result2;
                    }
                }
                return null;
            }
            for (var j = 0; j < buffer.Length(); j++) {
                if (buffer.CharAt(j) == '\\') {
                    j++;
                }
                else if (buffer.CharAt(j) == ',' || buffer.CharAt(j) == '=') {
                    result2 = StringUtil.Substring(buffer.GetText(), 0, j);
                    buffer.Skip(j);
                    return result2;
                }
            }
            // With no delimiter left, the rest of the text is the token and the buffer is emptied,
            // which ends the callers' loops.
            result2 = buffer.GetText();
            buffer.Clear();
            return result2;
        }

        /// <summary>
        /// Returns the raw value of the first attribute whose name equals field exactly, with
        /// case-sensitive matching and no OID aliasing. Quotes and escapes are left in place. Any
        /// malformed step, or no match at all, returns an empty string. Example: ('CN=Bob, O=Org',
        /// 'O') skips CN=Bob, reads the ',' and returns 'Org'.
        /// </summary>
        public static string GetDistinguishedNameValue(string dn, string field) {
            var buffer = new TextBuffer();
            buffer.SetText(dn);
            while (buffer.Length() > 0) {
                var name = ReadDnToken(buffer);
                var text = ReadDnToken(buffer);
                if (text == null || !text.Equals("=")) {
                    return "";
                }
                text = ReadDnToken(buffer);
                if (name.Equals(field)) {
                    return text;
                }
                var text2 = ReadDnToken(buffer);
                // A separator that is missing only at the very end means the last attribute has
                // been read.
                if (text2 == null && buffer.Length() == 0) {
                    break;
                }
                if (!text2.Equals(",")) {
                    return "";
                }
            }
            return "";
        }

        /// <summary>
        /// Produces a form that can be compared. Names are uppercased, a leading 'OID.' is dropped
        /// from numeric names, and numeric OIDs known to Asn1StringElement.OidNames become names.
        /// S, EMAIL, EMAILADDRESS and TITLE become ST, E, E and T, and '#' hex values are decoded.
        /// Pairs are sorted by name, then by value, and joined as NAME=value with commas and no
        /// spaces. Values keep their case and quotes. Example: 'O=Org, cn=Bob' becomes
        /// 'CN=Bob,O=Org'. Any parse failure returns dn unchanged.
        /// </summary>
        public static string NormalizeDistinguishedName(string dn) {
            var text = "";
            string result;
            try {
                var keys = new ObjectList();
                var values = new ObjectList();
                var buffer = new TextBuffer();
                buffer.SetText(dn);
                while (buffer.Length() > 0) {
                    var text2 = ReadDnToken(buffer);
                    var text3 = ReadDnToken(buffer);
                    if (text3 == null || !text3.Equals("=")) {
                        result = dn;
                        return result;
                    }
                    text3 = ReadDnToken(buffer);
                    // A name such as 'OID.2.5.4.3' loses its prefix only when the rest is purely
                    // dotted numeric.
                    if (text2.ToUpper(CultureInfo.InvariantCulture).StartsWith("OID.", StringComparison.Ordinal) && IsDottedNumeric(StringUtil.SubstringFrom(text2, 4))) {
                        text2 = StringUtil.SubstringFrom(text2, 4);
                    }
                    if (IsDottedNumeric(text2) && Asn1StringElement.OidNames.ContainsKey(text2)) {
                        text2 = Asn1StringElement.GetOidName(text2);
                    }
                    // The value is empty when the token is null at the end of the text, or when a
                    // ',' is read where the value belongs. In the second case the ',' has also
                    // been consumed as the separator.
                    if (text3 == null || text3.Equals(",")) {
                        keys.Add(text2.ToUpper(CultureInfo.InvariantCulture));
                        values.Add("");
                    }
                    else {
                        keys.Add(text2.ToUpper(CultureInfo.InvariantCulture));
                        values.Add(text3);
                        var text4 = ReadDnToken(buffer);
                        if (text4 == null && buffer.Length() == 0) {
                            break;
                        }
                        if (!text4.Equals(",")) {
                            result = dn;
                            return result;
                        }
                    }
                }
                for (var j = 0; j < keys.Count; j++) {
                    if (((string) keys[j]).Equals("S")) {
                        keys.SetAt("ST", j);
                    }
                    if (((string) keys[j]).Equals("EMAIL")) {
                        keys.SetAt("E", j);
                    }
                    if (((string) keys[j]).Equals("EMAILADDRESS")) {
                        keys.SetAt("E", j);
                    }
                    if (((string) keys[j]).Equals("TITLE")) {
                        keys.SetAt("T", j);
                    }
                    // A '#' introduces hex DER of the value, which is decoded without an explicit
                    // tag and converted to text. That way '#'-encoded and plain forms of a value
                    // compare equal.
                    if (((string) values[j]).StartsWith("#", StringComparison.Ordinal)) {
                        var i2 = StringUtil.SubstringFrom((string) values[j], 1);
                        var element = new Asn1StringElement();
                        element.SetExplicit(false);
                        element.Decode(StringUtil.HexToBytes(i2));
                        i2 = DecodeAsn1String(element);
                        values.SetAt(i2, j);
                    }
                }
                // A bubble sort by name and then by value, both ordinal. Names and values are
                // swapped together, so each value stays with its name. The sort makes attribute
                // order irrelevant for comparison.
                for (var k = 0; k < keys.Count; k++) {
                    for (var l = keys.Count - 1; l > k; l--) {
                        var text5 = (string) keys[l - 1];
                        var text6 = (string) keys[l];
                        var text7 = (string) values[l - 1];
                        var text8 = (string) values[l];
                        if (string.Compare(text5, text6, StringComparison.Ordinal) > 0 || (string.Compare(text5, text6, StringComparison.Ordinal) == 0 && string.Compare(text7, text8, StringComparison.Ordinal) > 0)) {
                            keys.SetAt(text6, l - 1);
                            values.SetAt(text8, l - 1);
                            keys.SetAt(text5, l);
                            values.SetAt(text7, l);
                        }
                    }
                }
                for (var m = 0; m < keys.Count; m++) {
                    if (text.Length > 0) {
                        text += ",";
                    }
                    text = string.Concat(new string[]
                    {
                        text,
                        keys[m]?.ToString(),
                        "=",
                        values[m]?.ToString(),
                    });
                }
            }
            catch (Exception) {
                text = dn;
            }
            result = text;
            return result;
        }

        /// <summary>
        /// Tries a plain substring check first and, if that fails, normalizes both strings and
        /// checks again. Since normalization sorts attributes, part must match consecutive
        /// attributes in sorted order. Example: 'cn=Bob' is found in 'O=Org, CN=Bob' as 'CN=Bob'
        /// inside 'CN=Bob,O=Org'.
        /// </summary>
        public static bool DistinguishedNameContains(string part, string whole) {
            if (whole.IndexOf(part, StringComparison.Ordinal) >= 0) {
                return true;
            }
            part = NormalizeDistinguishedName(part);
            whole = NormalizeDistinguishedName(whole);
            return whole.IndexOf(part, StringComparison.Ordinal) >= 0;
        }

        /// <summary>
        /// Tries an exact match first. Otherwise the names are equal when both normalize to the
        /// same text, so attribute order, name case, spacing and aliases such as EMAIL and E do not
        /// matter. Value case still matters.
        /// </summary>
        public static bool DistinguishedNameEquals(string first, string second) {
            if (first.Equals(second)) {
                return true;
            }
            first = NormalizeDistinguishedName(first);
            second = NormalizeDistinguishedName(second);
            return first.Equals(second);
        }
    }
}
