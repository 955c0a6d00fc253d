/*
 * Builds and signs a PKCS#10 certificate signing request on top of SecureBlackbox's
 * TElCertificateRequest, writing the DER structures itself. Generate picks the signature and
 * public key algorithm identifiers and either creates new key material or checks the existing key.
 * It then calls WriteCertificateRequest, which encodes the request info, signs exactly those bytes
 * with Sign, and appends the signature algorithm and signature. The encoded request is loaded back
 * into the base class and a clone of the key material is attached to it. The F-prefixed fields
 * carry state between these methods, so the Write and Sign methods rely on Generate having set
 * them first.
 */
using System;
using SBPKCS10;
using SBRDN;
using SBConstants;
using SBUtils;
using SBBaseClasses;
using SBRandom;
using SBBufferUtils;
using Secure.Auth.Suite.Mobile.Extensions;
using SBX509;
using SBASN1Tree;
using SBASN1;
using Secure.Auth.Suite.Common.Constant;
using SBAlgorithmIdentifier;
using SBPublicKeyCrypto;
using SBCryptoProv;
using SBCustomCrypto;

namespace Secure.Auth.Suite.Mobile.Models
{
    internal class CertRequestInternal : TElCertificateRequest
    {
        /// <summary>
        /// Package number passed to the license check in Generate.
        /// </summary>
        private const int SecureBlackboxComponent = 1;
        /// <summary>
        /// SecureBlackbox algorithm numbers, compared against Generate's int arguments and passed
        /// to TElAlgorithmIdentifier.CreateByAlgorithm.
        /// </summary>
        private const int PublicKeyAlgorithmRSA = 0;
        private const int PublicKeyAlgorithmDSA = 4;
        private const int PublicKeyAlgorithmRSAPSS = 11;
        private const int PublicKeyAlgorithmECDSA = 21;
        private const int PublicKeyAlgorithmGOST94 = 23;
        private const int PublicKeyAlgorithmGOST2001 = 24;
        private const int PublicKeyAlgorithmEd25519 = 88;
        private const int PublicKeyAlgorithmEd25519Prehash = 89;
        private const int PublicKeyAlgorithmEd448 = 90;
        private const int PublicKeyAlgorithmEd448Prehash = 91;
        private const int SignatureAlgorithmEdDSA = 93;
        private const int SignatureAlgorithmSHA1WithDSA = 5;
        private const int SignatureAlgorithmSHA256WithDSA = 35;
        /// <summary>
        /// DER tag numbers: INTEGER for the version field, IA5String and UTF8String for name
        /// attribute values.
        /// </summary>
        private const byte AsnIntegerTag = 2;
        private const byte RdnIA5StringTag = 22;
        private const byte RdnUTF8StringTag = 12;
        /// <summary>
        /// Bit tested in Options by WriteName; when it is set, email attributes are written as
        /// IA5String.
        /// </summary>
        private const short IA5EmailsOption = 4;

        /// <summary>
        /// Signature made by Sign inside WriteCertificateRequest and read by WriteSignature, so
        /// Sign must run before WriteSignature.
        /// </summary>
        private byte[] FSignature;
        private byte[] FData;
        private short aOldOptions;
        /// <summary>
        /// Working copies of the base class's identifiers and key material, taken at the start of
        /// Generate and read by every Write method and by Sign.
        /// </summary>
        private TElAlgorithmIdentifier FSignatureAlgorithmIdentifier;
        private TElAlgorithmIdentifier FPublicKeyAlgorithmIdentifier;
        private TElPublicKeyMaterial FKeyMaterial;
        /// <summary>
        /// Private alias for the base class's Options, read by WriteName and saved at the start of
        /// Generate.
        /// </summary>
        private short Options
        {
            get
            {
                return base.Options;
            }
            set
            {
                base.Options = value;
            }
        }


        /// <summary>
        /// Bits is the size used when a new key is generated; it also picks the EC curve and can
        /// override the DSA signature algorithm. When PreserveKeyMaterial is set, no key is
        /// generated and the existing secret key must match PublicKeyAlgorithm.
        /// </summary>
        public void Generate(int PublicKeyAlgorithm, int Bits, int SignatureAlgorithm)
        {
            FSignatureAlgorithmIdentifier = base.SignatureAlgorithmIdentifier;
            FPublicKeyAlgorithmIdentifier = base.PublicKeyAlgorithmIdentifier;
            FKeyMaterial = base.KeyMaterial;
            bool preserveKeyMaterial = PreserveKeyMaterial;
            byte[] requestBytes = null;
            FData = new byte[0];
            aOldOptions = Options;
            SBUtils.__Global.CheckLicenseKey();
            // The license check runs before any identifier or key is touched; a key that is set
            // but lacks the package makes Generate throw.
            if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(SecureBlackboxComponent))
            {
                throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }
            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
            try
            {
                // The previous identifiers are released through FreeAndNil before new ones are
                // created from the algorithm numbers.
                if (FSignatureAlgorithmIdentifier != null)
                {
                    var signaureAlgObject = (object)FSignatureAlgorithmIdentifier;
                    signaureAlgObject.FreeAndNil();
                    FSignatureAlgorithmIdentifier = (TElAlgorithmIdentifier)signaureAlgObject;
                }

                if (FPublicKeyAlgorithmIdentifier != null)
                {
                    var publicKeyObject = (object)FPublicKeyAlgorithmIdentifier;
                    publicKeyObject.FreeAndNil();
                    FPublicKeyAlgorithmIdentifier = (TElAlgorithmIdentifier)publicKeyObject;
                }

                // For DSA, the caller's signature algorithm may be replaced based on key size; see
                // AdjustDSASignatureAlgorithm.
                if (PublicKeyAlgorithm == PublicKeyAlgorithmDSA)
                {
                    SignatureAlgorithm = AdjustDSASignatureAlgorithm(Bits, SignatureAlgorithm);
                }
                FSignatureAlgorithmIdentifier = TElAlgorithmIdentifier.CreateByAlgorithm(SignatureAlgorithm);
                FPublicKeyAlgorithmIdentifier = TElAlgorithmIdentifier.CreateByAlgorithm(PublicKeyAlgorithm);
                if (!preserveKeyMaterial)
                {
                    if (FKeyMaterial != null)
                    {
                        var keyObject = (object)FKeyMaterial;
                        keyObject.FreeAndNil();
                        FKeyMaterial = (TElPublicKeyMaterial)keyObject;
                    }

                    // Each public key algorithm gets its own key material class. An unknown number
                    // throws before FKeyMaterial.Generate is reached.
                    if ((PublicKeyAlgorithm == PublicKeyAlgorithmRSA) || (PublicKeyAlgorithm == PublicKeyAlgorithmRSAPSS))
                        FKeyMaterial = new TElRSAKeyMaterial();
                    else if (PublicKeyAlgorithm == PublicKeyAlgorithmDSA)
                        FKeyMaterial = new TElDSAKeyMaterial();
                    else if (PublicKeyAlgorithm == PublicKeyAlgorithmECDSA)
                    {
                        FKeyMaterial = new TElECKeyMaterial();
                        // Curve by Bits: up to 192 gives SECP192R1, up to 224 gives SECP224R1, up
                        // to 256 gives SECP256R1, up to 384 gives SECP384R1, and anything larger
                        // gives SECP521R1. Example: Bits 300 gives SECP384R1.
                        if (Bits <= 192)
                            (FKeyMaterial as TElECKeyMaterial).CurveOID = SBConstants.__Global.SB_OID_EC_SECP192R1;
                        else if (Bits <= 224)
                            (FKeyMaterial as TElECKeyMaterial).CurveOID = SBConstants.__Global.SB_OID_EC_SECP224R1;
                        else if (Bits <= 256)
                            (FKeyMaterial as TElECKeyMaterial).CurveOID = SBConstants.__Global.SB_OID_EC_SECP256R1;
                        else if (Bits <= 384)
                            (FKeyMaterial as TElECKeyMaterial).CurveOID = SBConstants.__Global.SB_OID_EC_SECP384R1;
                        else
                            (FKeyMaterial as TElECKeyMaterial).CurveOID = SBConstants.__Global.SB_OID_EC_SECP521R1;
                    }
                    else if (SBX509.__Global.IsEDDSAPublicKeyAlgorithm(PublicKeyAlgorithm))
                    {
                        // EdDSA keys accept only the EdDSA signature algorithm; any other value
                        // throws before key material is created. An EdDSA algorithm number not
                        // matched below falls back to the 25519 variant.
                        if (SignatureAlgorithm != SignatureAlgorithmEdDSA)
                            throw new SBPKCS10.EElCertificateRequestError("Invalid signature algorithm");

                        FKeyMaterial = new TElEdDSAKeyMaterial();

                        if (PublicKeyAlgorithm == PublicKeyAlgorithmEd25519)
                            (FKeyMaterial as TElEdDSAKeyMaterial).Variant = TSBEdDSAAlgorithmVariant.edDSA25519;
                        else if (PublicKeyAlgorithm == PublicKeyAlgorithmEd448)
                            (FKeyMaterial as TElEdDSAKeyMaterial).Variant = TSBEdDSAAlgorithmVariant.edDSA448;
                        else if (PublicKeyAlgorithm == PublicKeyAlgorithmEd25519Prehash)
                            (FKeyMaterial as TElEdDSAKeyMaterial).Variant = TSBEdDSAAlgorithmVariant.edDSA25519ctx;
                        else if (PublicKeyAlgorithm == PublicKeyAlgorithmEd448Prehash)
                            (FKeyMaterial as TElEdDSAKeyMaterial).Variant = TSBEdDSAAlgorithmVariant.edDSA448ctx;
                        else
                            (FKeyMaterial as TElEdDSAKeyMaterial).Variant = TSBEdDSAAlgorithmVariant.edDSA25519;
                    }
                    else if (PublicKeyAlgorithm == PublicKeyAlgorithmGOST94)
                        FKeyMaterial = new TElGOST94KeyMaterial();
                    else if (PublicKeyAlgorithm == PublicKeyAlgorithmGOST2001)
                        FKeyMaterial = new TElGOST2001KeyMaterial();
                    else
                        throw new SBPKCS10.EElCertificateRequestError("Invalid public key algorithm");

                    FKeyMaterial.Generate(Bits);
                }
                else
                {
                    // A preserved key must exist, must hold the secret part that Sign needs, and
                    // must be of the class matching PublicKeyAlgorithm. Example: RSA material with
                    // PublicKeyAlgorithmECDSA throws "Invalid public key algorithm".
                    if (FKeyMaterial == null)
                    {
                        throw new SBPKCS10.EElCertificateRequestError("Private key is not available");
                    }

                    if ((FKeyMaterial != null) && !FKeyMaterial.SecretKey)
                    {
                        throw new SBPKCS10.EElCertificateRequestError("Private key is not available");
                    }

                    if ((PublicKeyAlgorithm == PublicKeyAlgorithmRSA) || (PublicKeyAlgorithm == PublicKeyAlgorithmRSAPSS))
                    {
                        if (!(FKeyMaterial is TElRSAKeyMaterial))
                            throw new SBPKCS10.EElCertificateRequestError("Invalid public key algorithm");
                    }

                    if ((PublicKeyAlgorithm == PublicKeyAlgorithmDSA) && !(FKeyMaterial is TElDSAKeyMaterial))
                        throw new SBPKCS10.EElCertificateRequestError("Invalid public key algorithm");

                    if ((PublicKeyAlgorithm == PublicKeyAlgorithmECDSA) && !(FKeyMaterial is TElECKeyMaterial))
                        throw new SBPKCS10.EElCertificateRequestError("Invalid public key algorithm");

                    if (SBX509.__Global.IsEDDSAPublicKeyAlgorithm(PublicKeyAlgorithm) && !(FKeyMaterial is TElEdDSAKeyMaterial))
                        throw new SBPKCS10.EElCertificateRequestError("Invalid public key algorithm");

                    if ((PublicKeyAlgorithm == PublicKeyAlgorithmGOST94) && !(FKeyMaterial is TElGOST94KeyMaterial))
                        throw new SBPKCS10.EElCertificateRequestError("Invalid public key algorithm");

                    if ((PublicKeyAlgorithm == PublicKeyAlgorithmGOST2001) && !(FKeyMaterial is TElGOST2001KeyMaterial))
                        throw new SBPKCS10.EElCertificateRequestError("Invalid public key algorithm");
                }

                // The key's parameters are written into the public key identifier before encoding,
                // so WriteSubjectPublicKeyInfo emits them. Extensions are set up in the base class
                // before WriteAttributes runs.
                FKeyMaterial.SaveParameters(FPublicKeyAlgorithmIdentifier);
                base.SetupExtensions();

                // Order matters here. The request is encoded and signed with the current key, and
                // the key is cloned before LoadFromBuffer reads the encoded bytes back into this
                // object.
                requestBytes = WriteCertificateRequest();
                TElPublicKeyMaterial keyMaterialCopy = FKeyMaterial.Clone() as TElPublicKeyMaterial;
                LoadFromBuffer(requestBytes);
                if (FKeyMaterial != null)
                {
                    var tempKeyMaterial = (object)FKeyMaterial;
                    tempKeyMaterial.FreeAndNil();
                    FKeyMaterial = (TElPublicKeyMaterial)tempKeyMaterial;
                }
                // The clone replaces the released field value and is handed to the base class, so
                // after Generate both hold the same clone.
                FKeyMaterial = keyMaterialCopy;
                base.SetKeyMaterial(FKeyMaterial);
            }
            finally
            {
                // The encoded request bytes are released even when encoding or signing throws.
                SBUtils.__Global.ReleaseArray(ref requestBytes);
            }
        }

        /// <summary>
        /// Encodes the outer SEQUENCE of request info, signature algorithm and BIT STRING
        /// signature. Sign is called right after the request info is encoded, because it signs
        /// exactly those bytes and stores the result in FSignature for WriteSignature.
        /// </summary>
        protected byte[] WriteCertificateRequest()
        {
            byte[][] parts = null;
            SBUtils.__Global.SetLength(ref parts, 3);
            parts[0] = WriteCertificationRequestInfo();
            FSignature = Sign(parts[0]);
            parts[1] = WriteSignatureAlgorithm();
            parts[2] = WriteSignature();
            byte[] result = SBASN1.__Global.WriteArraySequence(parts);
            parts = null;
            return result;
        }

        /// <summary>
        /// Encodes the request info SEQUENCE in this fixed order: version INTEGER, subject name,
        /// SubjectPublicKeyInfo, then the base class's attributes.
        /// </summary>
        protected byte[] WriteCertificationRequestInfo()
        {
            byte[][] parts = null;
            SBUtils.__Global.SetLength(ref parts, 4);
            parts[0] = SBASN1.__Global.WriteInteger(Version, AsnIntegerTag);
            parts[1] = WriteName(Subject);
            parts[2] = WriteSubjectPublicKeyInfo();
            parts[3] = base.WriteAttributes();
            byte[] result = SBASN1.__Global.WriteArraySequence(parts);
            parts = null;
            return result;
        }

        /// <summary>
        /// Returns an empty array when no signature algorithm is set. The first SaveToBuffer call
        /// reports the needed length in Status; the buffer is sized to it and the second call fills
        /// it. A zero length skips the second call and yields an empty buffer.
        /// </summary>
        protected byte[] WriteSignatureAlgorithm()
        {
            if (FSignatureAlgorithmIdentifier == null)
            {
                return SBUtils.__Global.EmptyArray();
            }
            else
            {
                int Status = 0;
                byte[] buffer = null;
                FSignatureAlgorithmIdentifier.SaveToBuffer(ref buffer, ref Status);
                SBUtils.__Global.SetLength(ref buffer, Status);
                if (Status > 0)
                {
                    FSignatureAlgorithmIdentifier.SaveToBuffer(ref buffer, ref Status);
                    SBUtils.__Global.SetLength(ref buffer, Status);
                }
                return buffer;
            }
        }

        protected byte[] WriteSignature()
        {
            return SBASN1.__Global.WriteBitString(FSignature);
        }

        /// <summary>
        /// When the IA5 email option is set, every entry of Name is retagged in place first: the
        /// email OID gets IA5String and all others UTF8String. A name with no entries skips the
        /// loop. The name is then encoded through a temporary tag with the same size-then-fill
        /// SaveToBuffer calls. If SaveToTag fails, an empty array is returned.
        /// </summary>
        protected byte[] WriteName(TElRelativeDistinguishedName Name)
        {
            byte[] result;
            TElASN1ConstrainedTag tmpTag;
            if ((Options & IA5EmailsOption) != 0)
            {
                int lastIndex = Name.Count - 1;
                int CurRec = 0;
                if (CurRec <= lastIndex)
                {
                    // lastIndex is raised to Count so the do-while stops after the last entry.
                    // Example: Count 3 visits entries 0, 1 and 2.
                    lastIndex++;
                    do
                    {
                        if (SBBufferUtils.__Global.CompareContent(Name.get_OIDs(CurRec), SBConstants.__Global.SB_CERT_OID_EMAIL))
                        {
                            Name.set_Tags(CurRec, RdnIA5StringTag);
                        }
                        else
                        {
                            Name.set_Tags(CurRec, RdnUTF8StringTag);
                        }
                        CurRec++;
                    }
                    while (CurRec != lastIndex);
                }
            }
            result = SBUtils.__Global.EmptyArray();
            tmpTag = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                if (Name.SaveToTag(tmpTag))
                {
                    int Status = 0;
                    tmpTag.SaveToBuffer(ref result, ref Status);
                    SBUtils.__Global.SetLength(ref result, Status);
                    tmpTag.SaveToBuffer(ref result, ref Status);
                    SBUtils.__Global.SetLength(ref result, Status);
                    return result;
                }
                else
                {
                    return result;
                }
            }
            finally
            {
                // The temporary tag is released on both return paths.
                var tagObject = (object)tmpTag;
                tagObject.FreeAndNil();
                tmpTag = (TElASN1ConstrainedTag)tagObject;
            }
        }

        /// <summary>
        /// Encodes SubjectPublicKeyInfo as SEQUENCE of algorithm identifier and BIT STRING public
        /// key. Returns an empty array when no public key identifier is set. Both the key and the
        /// identifier are saved with two calls, the first for the size and the second to fill.
        /// </summary>
        protected byte[] WriteSubjectPublicKeyInfo()
        {
            byte[][] parts = null;
            byte[] publicKeyBits = null;
            byte[] algorithmBytes = null;
            if (FPublicKeyAlgorithmIdentifier == null)
            {
                return SBUtils.__Global.EmptyArray();
            }
            try
            {
                // RSA material is switched to raw public key output before it is saved.
                if (FKeyMaterial is TElRSAKeyMaterial)
                    (FKeyMaterial as TElRSAKeyMaterial).RawPublicKey = true;
                int Status = 0;
                FKeyMaterial.SavePublic(ref publicKeyBits, 0, ref Status);
                SBUtils.__Global.SetLength(ref publicKeyBits, Status);
                FKeyMaterial.SavePublic(ref publicKeyBits, 0, ref Status);
                SBUtils.__Global.SetLength(ref publicKeyBits, Status);
                publicKeyBits = SBASN1.__Global.WriteBitString(publicKeyBits);
                // Status is reset so the identifier's size query starts from zero rather than the
                // key's length.
                Status = 0;
                FPublicKeyAlgorithmIdentifier.SaveToBuffer(ref algorithmBytes, ref Status);
                SBUtils.__Global.SetLength(ref algorithmBytes, Status);
                FPublicKeyAlgorithmIdentifier.SaveToBuffer(ref algorithmBytes, ref Status);
                SBUtils.__Global.SetLength(ref algorithmBytes, Status);
                SBUtils.__Global.SetLength(ref parts, 2);
                parts[0] = algorithmBytes;
                parts[1] = publicKeyBits;
                return SBASN1.__Global.WriteArraySequence(parts);
            }
            finally
            {
                SBUtils.__Global.ReleaseArrays(ref publicKeyBits, ref algorithmBytes);
                parts = null;
            }
        }

        /// <summary>
        /// Signs S with FKeyMaterial, using the hash named by the signature identifier. Throws if
        /// no identifier or key is set, if the identifier is not a signature algorithm, or if the
        /// factory returns no implementation for it. The factory is freed right after creating the
        /// crypto object. The crypto object is freed in finally, whether signing succeeds or
        /// throws.
        /// </summary>
        protected byte[] Sign(byte[] S)
        {
            if ((FSignatureAlgorithmIdentifier == null) || (FKeyMaterial == null))
            {
                throw new SBPKCS10.EElCertificateRequestError("Private key is not available");
            }
            if (!FSignatureAlgorithmIdentifier.IsSignatureAlgorithm)
            {
                throw new SBPKCS10.EElCertificateRequestError("Invalid signature algorithm");
            }
            TElPublicKeyCryptoFactory tmpFactory = new TElPublicKeyCryptoFactory((TElCustomCryptoProvider)null);
            TElPublicKeyCrypto Crypto;
            try
            {
                Crypto = tmpFactory.CreateInstance(FSignatureAlgorithmIdentifier.Algorithm);
            }
            finally
            {
                var factoryObject = (object)tmpFactory;
                factoryObject.FreeAndNil();
                tmpFactory = (TElPublicKeyCryptoFactory)factoryObject;
            }
            if (Crypto == null)
            {
                throw new SBPKCS10.EElCertificateRequestError("Invalid public key algorithm");
            }
            try
            {
                Crypto.KeyMaterial = FKeyMaterial;
                // InputIsHash false means S is the full encoded data, and the crypto object hashes
                // it itself.
                Crypto.InputIsHash = false;
                Crypto.HashAlgorithm = FSignatureAlgorithmIdentifier.SignatureHashAlgorithm;
                if (FSignatureAlgorithmIdentifier is TElRSAAlgorithmIdentifier)
                    (Crypto as TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
                // For RSA-PSS the crypto object takes its parameters from the signature
                // identifier.
                if (FSignatureAlgorithmIdentifier is TElRSAPSSAlgorithmIdentifier)
                    Crypto.LoadParameters(FSignatureAlgorithmIdentifier);
                int Status = 0;
                byte[] Sign = null;
                // The first SignDetached reports the signature length in Status and the second
                // writes the signature. A null S is signed as zero bytes.
                Crypto.SignDetached(S, 0, S != null ? S.Length : 0, ref Sign, 0, ref Status);
                SBUtils.__Global.SetLength(ref Sign, Status);
                Crypto.SignDetached(S, 0, S != null ? S.Length : 0, ref Sign, 0, ref Status);
                SBUtils.__Global.SetLength(ref Sign, Status);
                return Sign;
            }
            finally
            {
                var cryptoObject = (object)Crypto;
                cryptoObject.FreeAndNil();
                Crypto = (TElPublicKeyCrypto)cryptoObject;
            }
        }

        /// <summary>
        /// Maps DSA key size to a signature algorithm. Bits 1 to 1024 (and negative values) give
        /// SignatureAlgorithmSHA1WithDSA, and 1025 to 3072 give SignatureAlgorithmSHA256WithDSA.
        /// Bits 0, or any value above 3072, keeps the caller's SignatureAlgorithm. Example: Bits
        /// 2048 returns SignatureAlgorithmSHA256WithDSA.
        /// </summary>
        protected int AdjustDSASignatureAlgorithm(int Bits, int SignatureAlgorithm)
        {
            if (Bits == 0)
            {
                return SignatureAlgorithm;
            }
            else if (Bits <= 1024)
            {
                return SignatureAlgorithmSHA1WithDSA;
            }
            else if (Bits <= 2048)
            {
                return SignatureAlgorithmSHA256WithDSA;
            }
            else if (Bits <= 3072)
            {
                return SignatureAlgorithmSHA256WithDSA;
            }
            else
            {
                return SignatureAlgorithm;
            }
        }
    }
}
