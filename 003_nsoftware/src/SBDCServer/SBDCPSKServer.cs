/*
 * Two request-signing pieces for a DC server. The PSK handler checks an incoming signature: it
 * reads KeyID and Salt from the signature parameters and gets the secret from its configured pair
 * or from an event. It then runs 1024 chained HMAC rounds over the salt and the supplied hash and
 * compares the final digest with the signature. The X.509 operation handler signs data in one of
 * two ways: by raising a remote-sign event, or by picking a public-key crypto class that matches
 * the certificate's key and the requested algorithm. It can turn DSA/ECDSA signatures into raw
 * form and then appends the signing and chain certificates to the Keys RDN.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SBUtils;
using SBBaseClasses;
using SBRDN;
using SBX509;
using SBConstants;
using SBStrUtils;
using SBStringList;
using SBBufferUtils;
using SBCustomCertStorage;
using SBPublicKeyCrypto;
using SBDCDef;
using SBDC;
using SBDumper;
using SBHashFunction;
using SBDSA;
using SBEncoding;
namespace SBDCServer
{
#pragma warning disable 1573
#pragma warning disable 1591

    /// <summary>
    /// Request-signature handler that validates a shared-secret HMAC signature, looking the secret
    /// up either from its single configured KeyID/KeySecret pair or through OnKeySecretNeeded.
    /// </summary>
    public class TElDCServerPSKRequestSignatureHandler : TElDCServerRequestSignatureHandler 
    {
        /// <summary>
        /// Configured key identifier; an empty or null value makes every request fall through to
        /// OnKeySecretNeeded.
        /// </summary>
        protected internal String FKeyID;
        /// <summary>
        /// Secret paired with FKeyID, used only when the request's KeyID equals FKeyID.
        /// </summary>
        protected internal String FKeySecret;

        /// <summary>
        /// Raised for KeyIDs that do not match FKeyID; the handler may fill the secret through its
        /// ref parameter.
        /// </summary>
        protected internal TSBDCServerPSKRequestSignatureHandlerKeySecretNeededEvent FOnKeySecretNeeded;
        /// <summary>
        /// Raised only when the configured KeyID matched, after the configured secret has been
        /// chosen.
        /// </summary>
        protected internal TSBDCServerPSKRequestSignatureHandlerKeySecretFoundEvent FOnKeySecretFound;

        /// <summary>
        /// Returns normally when the signature matches and throws EElDCServerError otherwise. The
        /// checks run in a fixed order: unknown KeyID, then short salt, then empty secret, then
        /// mismatch.
        /// </summary>
        public override void ValidateSignature(byte[] Signature, byte[] Hash, int HashAlgorithm, TElStringList SigParams)
        {
            TElHMACKeyMaterial hmacKeyMaterial;
            TElHashFunction hashFunc;

            string keySecret = "";
            int i;
            int hmacAlgorithm;
            byte[] signHash;
            byte[] salt;
            string keyID = "";

            salt = SBUtils.__Global.EmptyArray();
            // Only the first non-empty KeyID and the first non-empty Salt are taken; later entries
            // with the same name are ignored.
            for (i = 0; i <= SigParams.Count - 1; i++)
            {
                if (SBStrUtils.__Global.StringEquals(SigParams.Name(i), "KeyID") && (keyID == null || keyID.Length == 0))
                {
                    // An empty KeyID value leaves keyID empty, so a later KeyID entry can still
                    // replace it.
                    keyID = SigParams.Value(i);
                }
                else if (SBStrUtils.__Global.StringEquals(SigParams.Name(i), "Salt") && (salt == null || salt.Length == 0))
                    salt = SBEncoding.__Global.Base16DecodeString(SigParams.Value(i));
            }
            
            // The configured secret wins only on an exact KeyID match. Any other KeyID, including
            // an empty one, goes to the event, or to an error if no handler is attached.
            if (FKeyID != null && (FKeyID).Length > 0 && SBStrUtils.__Global.StringEquals(FKeyID, keyID))
            {
                keySecret = FKeySecret;
                if (FOnKeySecretFound != null)
                {
                    FOnKeySecretFound(this, FKeyID);
                }
            }
            else if (FOnKeySecretNeeded != null)
            {
                // The handler receives the request's KeyID and may leave keySecret empty, which
                // the check below turns into an "Unknown key secret" error.
                FOnKeySecretNeeded(this, keyID, ref keySecret);
            }
            else
            {
                throw new EElDCServerError("Unknown KeyID");
            }
            // The salt is hex-decoded, so at least 16 hex characters are needed; for example,
            // "0011223344556677" decodes to exactly 8 bytes and passes.
            if (((salt == null) ? 0 : salt.Length) < 8)
            {
                throw new EElDCServerError("Salt is too short");
            } // if

            if (keySecret == null || (keySecret).Length == 0)
            {
                throw new EElDCServerError("Unknown key secret");
            }

            // One key-material object holds the secret for all rounds and is freed in the outer
            // finally, even when validation throws.
            hmacKeyMaterial = new TElHMACKeyMaterial(null);
            try
            {
                hmacKeyMaterial.Key = SBUtils.__Global.BytesOfString(keySecret);
                // The request's hash algorithm picks the matching HMAC algorithm, so the digest
                // length follows the hash the client used.
                hmacAlgorithm = SBConstants.__Global.GetHMACAlgorithmByHashAlgorithm((int)(HashAlgorithm));
                // Working on a copy leaves the caller's Hash array unchanged while signHash is
                // replaced each round.
                signHash = SBBufferUtils.__Global.CloneArray(Hash);
                // Key stretching in 1024 rounds: round 1 computes HMAC(secret, salt || Hash),
                // round 2 computes HMAC(secret, salt || round-1 digest), and so on; only the last
                // digest is compared.
                for (i = 0; i <= 1023; i++)
                {

                    // A new hash function is made every round because Finish ends its state; it is
                    // freed in the inner finally.
                    hashFunc = new TElHashFunction(hmacAlgorithm, hmacKeyMaterial);
                    try
                    {
                        hashFunc.Update(salt, 0, (salt == null) ? 0 : ((System.Array)salt).Length);
                        hashFunc.Update(signHash, 0, (signHash == null) ? 0 : ((System.Array)signHash).Length);
                        signHash = hashFunc.Finish();
                    }
                    finally
                    {
                        /* final */ {
                            Object tempObject = hashFunc;
                            SBUtils.__Global.FreeAndNil(ref tempObject);
                            hashFunc = (TElHashFunction)tempObject;
                        }
                    }

                }
                // A byte-for-byte content comparison, so a signature of a different length also
                // fails.
                if (!SBBufferUtils.__Global.CompareContent(signHash, Signature))
                {
                    throw new EElDCServerError("Invalid originator's signature");
                }

            }
            finally
            {
                /* final */ {
                    Object tempObject = hmacKeyMaterial;
                    SBUtils.__Global.FreeAndNil(ref tempObject);
                    hmacKeyMaterial = (TElHMACKeyMaterial)tempObject;
                }
            }

        } // ValidateSignature


        /// <summary>
        /// Identifier under which this handler is registered for requests.
        /// </summary>
        public override string GetName()
        {
            string result = "psk";
            return result;
        }

        public String KeyID
        {
            get
            {
                return FKeyID;
            }

            set
            {
                FKeyID = value;
            }
        }

        public String KeySecret
        {
            get
            {
                return FKeySecret;
            }

            set
            {
                FKeySecret = value;
            }
        }

        /// <summary>
        /// Multicast: handlers are chained with Delegate.Combine and removed with Delegate.Remove.
        /// </summary>
        public event TSBDCServerPSKRequestSignatureHandlerKeySecretNeededEvent OnKeySecretNeeded
        {
            add
            {
                FOnKeySecretNeeded = Delegate.Combine(FOnKeySecretNeeded, value) as TSBDCServerPSKRequestSignatureHandlerKeySecretNeededEvent;
            }

            remove
            {
                FOnKeySecretNeeded = Delegate.Remove(FOnKeySecretNeeded, value) as TSBDCServerPSKRequestSignatureHandlerKeySecretNeededEvent;
            }
        }

        public event TSBDCServerPSKRequestSignatureHandlerKeySecretFoundEvent OnKeySecretFound
        {
            add
            {
                FOnKeySecretFound = Delegate.Combine(FOnKeySecretFound, value) as TSBDCServerPSKRequestSignatureHandlerKeySecretFoundEvent;
            }

            remove
            {
                FOnKeySecretFound = Delegate.Remove(FOnKeySecretFound, value) as TSBDCServerPSKRequestSignatureHandlerKeySecretFoundEvent;
            }
        }
    }
}

namespace SBDCPKI
{
    using SBDCPKIConstants;
	/// <summary>
	/// Operation handler that produces the signature for a DC request, either through the
	/// remote-sign event or with the private key of a certificate taken from FCertStorage.
	/// </summary>
	public class TElDCX509SignOperationHandler : SBDCServer.TElDCSignOperationHandler 
    {
        /// <summary>
        /// Source of signing certificates; it may be null only in remote signing mode.
        /// </summary>
        protected internal SBCustomCertStorage.TElCustomCertStorage FCertStorage;

        /// <summary>
        /// Returns the signature bytes. As a side effect, it adds certificate entries to Keys
        /// according to RequestedCertificates.
        /// </summary>
        protected internal override byte[] Sign(byte[] Data, byte[] HashAlg, Messaging.TSBDCRequestedCertificatesOption RequestedCertificates,
            TElRelativeDistinguishedName SigningCertInfo, TElRelativeDistinguishedName InputPars, TElRelativeDistinguishedName Keys, TElRelativeDistinguishedName OutputPars)
        {
            byte[] result = null;

            int i;
            int signatureAlgorithm;
            int saltSize;
            int mgfAlgorithm;
            int trailerField;
            int fieldBits;

            TElX509Certificate cert = null;
            TElPublicKeyCrypto pkcsCrypto = null;
            TElDCX509SignParameters params_;

            TElMemoryCertStorage certs;

            // Sign refuses to run when a license key is set but does not include the package
            // checked here.
            SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(26)) throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

            // Trace output happens only when a dumper is active. Note that this step reads the
            // Count of SigningCertInfo, InputPars and Keys.
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "DC", "SBDCPKI", "TElDCX509SignOperationHandler", "Sign", "Data:");
                SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug6, this.InternalObjectID, "DC", "SBDCPKI", "TElDCX509SignOperationHandler", "Sign", Data, 0, (Data == null) ? 0 : ((System.Array)Data).Length);
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "DC", "SBDCPKI", "TElDCX509SignOperationHandler", "Sign", "HashAlg:");
                SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug5, this.InternalObjectID, "DC", "SBDCPKI", "TElDCX509SignOperationHandler", "Sign", HashAlg, 0, (HashAlg == null) ? 0 : ((System.Array)HashAlg).Length);
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "DC", "SBDCPKI", "TElDCX509SignOperationHandler", "Sign", "RequestedCertificates: " + SBStrUtils.__Global.IntToStr((int)RequestedCertificates));
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "DC", "SBDCPKI", "TElDCX509SignOperationHandler", "Sign", "SigningCertInfo Count: " + SBStrUtils.__Global.IntToStr(SigningCertInfo.Count));
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "DC", "SBDCPKI", "TElDCX509SignOperationHandler", "Sign", "InputPars Count: " + SBStrUtils.__Global.IntToStr(InputPars.Count));
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "DC", "SBDCPKI", "TElDCX509SignOperationHandler", "Sign", "Keys Count: " + SBStrUtils.__Global.IntToStr(Keys.Count));
            }

            // Local signing cannot proceed without a storage; in remote mode the storage and
            // certificate may both be absent.
            if ((FCertStorage == null) && !FRemoteSigningMode)
                throw new EElDCX509SignOperationHandlerError(131078, "No signing certificate");

            // Temporary storage for the extra certificates PrepareCertificates selects; it is
            // freed in the finally after they have been copied into Keys.
            certs = new TElMemoryCertStorage(null);
            try
            {
                // Preparing the signing certificate;
                PrepareCertificates(RequestedCertificates, SigningCertInfo, FCertStorage, ref cert, certs);
                // Past this check, cert is non-null in every local-signing path, so the branches
                // below can dereference it.
                if ((cert == null) && !FRemoteSigningMode)
                    throw new EElDCX509SignOperationHandlerError(131078, "No signing certificate");

                SBUtils.__Global.SetLength(ref result, 0);
                params_ = new TElDCX509SignParameters();
                try
                {
                    // Signature options (algorithm, PSS parameters, raw DSA format, external
                    // hashing) come from the request's InputPars.
                    params_.LoadFromRDN(InputPars);

                    signatureAlgorithm = SBConstants.__Global.NormalizeAlgorithmConstant(params_.SignatureAlgorithm);
                    if (FRemoteSigningMode)
                    {
                        if (FOnRemoteSign != null)
                        {
                            // The event gets the raw Data and must fill result. An empty result,
                            // or no handler at all, counts as failure.
                            FOnRemoteSign(this, Data, ref result);
                        }
                        if ((result == null) || (((System.Array)result).Length == 0))
                            throw new EElDCX509SignOperationHandlerError(131080, "Remote signing failed");
                    }
                    else
                    {
                        // Each branch requires both a key of a matching kind (by algorithm value
                        // or key-material type) and either no requested algorithm or the one
                        // constant that branch accepts. The first match wins; anything else is
                        // rejected as an invalid certificate.
                        if ((cert.PublicKeyAlgorithm == 0 || cert.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial) && (params_.SignatureAlgorithm == 0 || signatureAlgorithm == 29697))
                        {
                            // The RSA path defaults to PKCS#1 with the hash-algorithm prefix,
                            // using the request's hash OID.
                            pkcsCrypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto();
                            (pkcsCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPKCS1;
                            (pkcsCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
                            (pkcsCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).HashFuncOID = HashAlg;
                            if (params_.UsePSS)
                            {
                                (pkcsCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPSS;

                                // Precedence for PSS values: explicit request values first, then
                                // defaults. The salt size comes from the key, the MGF defaults to
                                // SHA-1 when the value is zero or below or equals 32767, and the
                                // trailer field defaults to 1.
                                if (params_.SaltSize > 0)
                                    saltSize = params_.SaltSize;
                                else
                                    saltSize = ((cert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial)).SaltSize;
                                if ((params_.MGFAlgorithm > 0) && (params_.MGFAlgorithm != 32767))
                                    mgfAlgorithm = params_.MGFAlgorithm;
                                else
                                    mgfAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
                                if (params_.TrailerField > 0)
                                    trailerField = params_.TrailerField;
                                else
                                    trailerField = 1;

                                // An RSA key in PSS format overrides all three values with its own
                                // parameters unless the request marks them as fixed.
                                if (!params_.FixedPSSParams && ((cert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).KeyFormat == SBPublicKeyCrypto.TSBRSAKeyFormat.rsaPSS))
                                {
                                    saltSize = ((cert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial)).SaltSize;
                                    mgfAlgorithm = ((cert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial)).MGFAlgorithm;
                                    trailerField = ((cert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial)).TrailerField;
                                }

                                (pkcsCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).SaltSize = saltSize;
                                (pkcsCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).MGFAlgorithm = mgfAlgorithm;
                                (pkcsCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).TrailerField = trailerField;
                            }
                        }
                        else if ((cert.PublicKeyAlgorithm == 4 || cert.KeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial) && (params_.SignatureAlgorithm == 0 || signatureAlgorithm == 29698))
                        {
                            pkcsCrypto = new SBPublicKeyCrypto.TElDSAPublicKeyCrypto();
                        }
                        else if ((cert.PublicKeyAlgorithm == 21 || cert.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial) && (params_.SignatureAlgorithm == 0 || signatureAlgorithm == 29701 || signatureAlgorithm == 29702))
                        {
                            pkcsCrypto = new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto();
                        }
                        else if ((cert.PublicKeyAlgorithm == 92 || cert.KeyMaterial is SBPublicKeyCrypto.TElEdDSAKeyMaterial) && (params_.SignatureAlgorithm == 0 || signatureAlgorithm == 29707))
                        {
                            pkcsCrypto = new SBPublicKeyCrypto.TElEdDSAPublicKeyCrypto();
                        }
                        else if ((SBX509.__Global.IsMLDSAPublicKeyAlgorithm(cert.PublicKeyAlgorithm) || cert.KeyMaterial is SBPublicKeyCrypto.TElMLDSAKeyMaterial) && (params_.SignatureAlgorithm == 0 || signatureAlgorithm == 29708))
                        {
                            pkcsCrypto = new SBPublicKeyCrypto.TElMLDSAPublicKeyCrypto();
                        }
                        else
                        {
                            throw new EElDCX509SignOperationHandlerError(131079, "Invalid signing certificate");
                        }

                        try
                        {
                            // The crypto object uses the certificate's key material. It is freed
                            // in the finally below whether signing succeeds or throws.
                            pkcsCrypto.KeyMaterial = cert.KeyMaterial;
                            // Data is treated as an already computed hash unless the request sets
                            // ExternalHashCalculation.
                            pkcsCrypto.InputIsHash = !params_.ExternalHashCalculation;
                            pkcsCrypto.HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(HashAlg);

                            // Two-pass call: the first SignDetached, with size 0, reports the
                            // needed length in i. The buffer is then resized, the second call
                            // writes the signature, and result is trimmed to the length it
                            // actually wrote.
                            i = 0;
                            pkcsCrypto.SignDetached(Data, 0, (Data == null) ? 0 : ((System.Array)Data).Length, ref result, 0, ref i);
                            SBUtils.__Global.SetLength(ref result, i);
                            pkcsCrypto.SignDetached(Data, 0, (Data == null) ? 0 : ((System.Array)Data).Length, ref result, 0, ref i);
                            SBUtils.__Global.SetLength(ref result, i);
                        }
                        finally
                        {
                            /* final */ {
                                Object tempObject = pkcsCrypto;
                                SBUtils.__Global.FreeAndNil(ref tempObject);
                                pkcsCrypto = (TElPublicKeyCrypto)tempObject;
                            }
                        }
                    } // ~FRemoteSigningMode

                    // Conversion to raw form runs after both local and remote signing. Because
                    // cert may be null in remote mode, the field size can come instead from
                    // FRemoteSigningParams.
                    if (params_.DSASignatureRawFormat)
                    {
                        // The two constants the ECDSA branch also accepts. The curve's field size
                        // in bits decides the raw width of each signature component.
                        if ((signatureAlgorithm == 29701) || (signatureAlgorithm == 29702))
                        {
                            if (cert != null && (cert.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial) && (cert.KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).FieldBits > 0)
                                fieldBits = (cert.KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).FieldBits;
                            else if (FRemoteSigningParams != null && (FRemoteSigningParams.ECDSAFieldBits > 0))
                                fieldBits = FRemoteSigningParams.ECDSAFieldBits;
                            else
                                throw new EElDCX509SignOperationHandlerError(131080, "Unknown elliptic curve field size for ECDSA signature. Use RemoteSigningParams.ECDSAFieldBits property.");
                            // Replaces the encoded signature with its raw form; the encoded bytes
                            // are dropped.
                            result = SBDSA.__Global.ConvertDSASignatureToRaw(result, fieldBits);
                        }

                        else if (signatureAlgorithm == 29698)
                        {
                            // For DSA, the bit size of Q plays the role of the field size.
                            if (cert != null && (cert.KeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial) && (cert.KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).QBits > 0)
                                fieldBits = (cert.KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).QBits;
                            else if (FRemoteSigningParams != null && (FRemoteSigningParams.DSAQBits > 0))
                                fieldBits = FRemoteSigningParams.DSAQBits;
                            else
                                throw new EElDCX509SignOperationHandlerError(131080, "Unknown Q prime size for DSA signature method. Use RemoteSigningParams.DSAQBits property.");
                            result = SBDSA.__Global.ConvertDSASignatureToRaw(result, fieldBits);
                        }
                    }
                    // if ~DSASignatureRawFormat;
                }
                finally
                {
                    /* final */ {
                        Object tempObject = params_;
                        SBUtils.__Global.FreeAndNil(ref tempObject);
                        params_ = (TElDCX509SignParameters)tempObject;
                    }
                }
                
                // The signing certificate goes under its own OID only when certificates were
                // requested and a local certificate exists. The extra certificates are always
                // added under the general certificate OID.
                if ((RequestedCertificates != Messaging.TSBDCRequestedCertificatesOption.rcoNone) && (cert != null))
                {
                    AddCertToRDN(cert, Keys, SBDCPKIConstants.__Global.SB_OID_DC_SIGNING_CERTIFICATE);
                }
                for (i = 0; i <= certs.Count - 1; i++)
                {
                    AddCertToRDN(certs[i], Keys, SBDCPKIConstants.__Global.SB_OID_DC_CERTIFICATE);
                }
            } // try
            finally
            {
                /* final */ {
                    Object tempObject = certs;
                    SBUtils.__Global.FreeAndNil(ref tempObject);
                    certs = (TElMemoryCertStorage)tempObject;
                }
            }

            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
            {
               SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "DC", "SBDCPKI", "TElDCX509SignOperationHandler", "Sign", "Result:");
               SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug5, this.InternalObjectID, "DC", "SBDCPKI", "TElDCX509SignOperationHandler", "Sign", result, 0, (result == null) ? 0 : ((System.Array)result).Length);
            }

            return result;
        }

        /// <summary>
        /// Starts with no storage, so only remote signing works until CertStorage is set.
        /// </summary>
        public TElDCX509SignOperationHandler() : base()
        {
            FCertStorage = null;
        }

        /// <summary>
        /// Only clears the reference; the storage is not freed here, so it remains the caller's to
        /// release.
        /// </summary>
        public override void Destroy()
        {
            FCertStorage = null;
            base.Destroy();
        }

        /// <summary>
        /// Storage searched for the signing certificate and its companions on each Sign call.
        /// </summary>
        public SBCustomCertStorage.TElCustomCertStorage CertStorage
        {
            get
            {
                return FCertStorage;
            }

            set
            {
                FCertStorage = value;
            }
        }
    } // TElDCX509SignOperationHandler

#pragma warning restore 1591
#pragma warning restore 1573

}
