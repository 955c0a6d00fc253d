/*
 * Verifies a CMS signer's signature and, in an extended pass, its signing certificate, certificate
 * chain, countersignatures and timestamps. The basic InternalValidate digests whatever the
 * signature covers and checks it against the messageDigest signed attribute. It then chooses a
 * public-key verifier from the signer's algorithm OID or from the certificate, and checks
 * EncryptedDigest with it. The advanced overload swaps the instance's internal certificate
 * storages for the caller's, runs the basic check, finds the signer certificate, and recurses into
 * countersignatures and timestamp signatures, restoring the storages in finally. The
 * HandleChildren* methods pass child events on to this object's handlers and cache the
 * certificates they return.
 */
using System;
using SBCMSUtils;
using SBConstants;
using SBCustomCertStorage;
using SBPublicKeyCrypto;
using SBPKICommon;
using SBPKCS7;
using SBPKCS7Utils;
using SBX509;
using SBCertValidator;
using SBCRL;
using SBAlgorithmIdentifier;
using SBOCSPCommon;
using SBOCSPClient;
using SBUtils;
using SBStrUtils;
using SBSymmetricCrypto;
using SBASN1;
using SBTypes;
using SBBaseClasses;

namespace SBCMS {
  public partial class TElCMSSignature : TSBDisposableBase  {

		/// <summary>
		/// Validates a signature.
		/// 
		/// Checks if the signature checks out accross the attached/associated data.
		/// The method only verifies the signature itself; the certificate chain
		/// however isn't validated.
		/// </summary>
		/// <param name="CertNeededHandler">The certificate needed event handler</param>
		/// <returns>The validation result</returns>
    protected internal TSBCMSSignatureValidity InternalValidate(TSBCMSCertificateNeededEvent CertNeededHandler)
    {
      TSBCMSSignatureValidity result = default(TSBCMSSignatureValidity);
      byte[] dgst2 = null;
      byte[] adgst = null;
      byte[] sattr = null;
      byte[] signblob = null;
      // The result starts as a general failure, so any early return that does not set it, such as
      // the wrong state here or unreadable PSS parameters later, reports csvGeneralFailure.
      result = TSBCMSSignatureValidity.csvGeneralFailure;
      if (FState != TSBCMSSignatureState.cssSigned)
      {
          return result;
      }
      try
      {
      // The digested data depends on what the signature covers. A countersignature covers its
      // parent's EncryptedDigest, a timestamp signature covers TSTInfo, and a message signature
      // covers the content. If FSubject is none of these, dgst2 stays null.
      if (FSubject is TElCMSSignature)
      {
          dgst2 = CalculateDigest(FPKCS7Signer.DigestAlgorithm, (FSubject as TElCMSSignature).FPKCS7Signer.EncryptedDigest);
      }
      else if (FSubject is TElCMSTimestamp)
      {
          dgst2 = CalculateDigest(FPKCS7Signer.DigestAlgorithm, (FSubject as TElCMSTimestamp).FTSTInfo);
      }
      else if (FSubject is TElSignedCMSMessage)
      {
          // The content hash cache is keyed by hash algorithm. Forcing an empty digest when
          // caching is off sends control into the recompute branch below.
          if (FUseCachedDigests)
          {
              dgst2 = (FSubject as TElSignedCMSMessage).FContentHash.GetHash(SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false));
          }
          else
          {
              SBUtils.__Global.SetLength(ref dgst2, 0);
          }
          // On a cache miss the digest is computed from the content and stored, so other signers
          // using the same hash algorithm can reuse it when FUseCachedDigests is set.
          if (SBUtils.__Global.Length(dgst2) == 0)
          {
              dgst2 = CalculateDigest((FSubject as TElSignedCMSMessage).FContent);
              if (SBUtils.__Global.Length(dgst2) > 0)
              {
                  (FSubject as TElSignedCMSMessage).FContentHash.SetHash(SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false), dgst2);
              }
          }
      }
      int i = default(int);
      // With signed attributes, the signature covers the attributes rather than the content. The
      // messageDigest attribute must therefore equal the content digest, and the value actually
      // verified is a digest of the encoded attributes.
      if (FPKCS7Signer.AuthenticatedAttributes.Count > 0)
      {
          int stop2 = FPKCS7Signer.AuthenticatedAttributes.Count - 1;
          for (i = 0; i <= stop2; i++)
          {
              // Only the first messageDigest attribute is used, and only its first value. An
              // attribute with no values yields an empty array, which cannot match a non-empty
              // digest.
              if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SBMessages.__Global.SB_OID_MESSAGE_DIGEST))
              {
                  if (FPKCS7Signer.AuthenticatedAttributes.get_Values(i).Count > 0)
                  {
                      sattr = SBBufferUtils.__Global.CloneArray(FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[0]);
                  }
                  else
                  {
                      sattr = SBUtils.__Global.EmptyArray();
                  }
                  break;
              }
          }
          // A mismatch between the signed messageDigest and the computed digest is reported as
          // csvInvalid before any certificate lookup or cryptography.
          if (!SBBufferUtils.__Global.CompareContent(UnwrapOctetString(sattr), dgst2))
          {
              result = TSBCMSSignatureValidity.csvInvalid;
              return result;
          }
          // Two candidates are kept: a digest of the attributes as stored (sattr) and one of their
          // sorted encoding (adgst). adgst is verified first, and sattr is a fallback in liberal
          // mode.
          sattr = CalculateDigest(FPKCS7Signer.DigestAlgorithm, FPKCS7Signer.AuthenticatedAttributesPlain);
          adgst = CalculateDigest(FPKCS7Signer.DigestAlgorithm, FPKCS7Signer.SortedAuthenticatedAttributesPlain);
      }
      else
      {
          // With no signed attributes, both candidates are the content digest. Because sattr then
          // equals adgst, the liberal-mode retry further down is skipped.
          sattr = SBBufferUtils.__Global.CloneArray(dgst2);
          adgst = SBBufferUtils.__Global.CloneArray(dgst2);
      }
      // Certificate lookup happens only after the digest checks pass. No certificate gives
      // csvSignerNotFound.
      TElX509Certificate cert = FindSigningCertificate(CertNeededHandler);
      if (cert == null)
      {
          result = TSBCMSSignatureValidity.csvSignerNotFound;
          return result;
      }
      TElPublicKeyCryptoFactory fc = new TElPublicKeyCryptoFactory(null);
      try
      {
      bool isEcRsa = false;
      // In liberal mode, an EC certificate paired with an RSA encryption OID is accepted. The
      // verifier is then built from FPublicKeyAlgorithm set to 21 instead of from the OID.
      if (FLiberalMode && (cert.KeyMaterial as TElECKeyMaterial != null) && SBBufferUtils.__Global.CompareContent(FPKCS7Signer.DigestEncryptionAlgorithm, SBConstants.__Global.SB_OID_RSAENCRYPTION))
      {
          isEcRsa = true;
          FPublicKeyAlgorithm = 21;
      }
      TElPublicKeyCrypto crypt;
      // An explicit signature algorithm OID selects the verifier directly. An OID the factory
      // cannot handle raises error 9248.
      if (SBUtils.__Global.Length(FPKCS7Signer.DigestEncryptionAlgorithm) > 0 && (!isEcRsa))
      {
          crypt = fc.CreateInstance(FPKCS7Signer.DigestEncryptionAlgorithm);
          if (crypt == null)
          {
              throw new EElCMSError(9248, "Unsupported algorithm: {0}", SBStrUtils.__Global.OIDToStr(FPKCS7Signer.DigestEncryptionAlgorithm));
          }
      }
      else
      {
          int alg;
          // When FPublicKeyAlgorithm holds 32767, the certificate's own public key algorithm is
          // used instead.
          if (FPublicKeyAlgorithm == 32767)
          {
              alg = cert.PublicKeyAlgorithm;
          }
          else
          {
              alg = FPublicKeyAlgorithm;
          }
          // For the algorithm that normalizes to 29698, the signer's digest algorithm must equal
          // the HashAlgorithm of the certificate's DSA key material, otherwise error 9223 is
          // raised.
          if ((SBConstants.__Global.NormalizeAlgorithmConstant(alg) == 29698) && (SBConstants.__Global.GetHashAlgorithmByOID(FPKCS7Signer.DigestAlgorithm) != (cert.KeyMaterial as TElDSAKeyMaterial).HashAlgorithm))
          {
              throw new EElCMSError(9223, "Invalid hash algorithm");
          }
          // The constant 21 is not a complete signature algorithm here. It is combined with the
          // signer's digest algorithm to get the constant passed to the factory.
          if (alg == 21)
          {
              alg = SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(alg, SBConstants.__Global.GetHashAlgorithmByOID(FPKCS7Signer.DigestAlgorithm));
          }
          crypt = fc.CreateInstance(alg);
          if (crypt == null)
          {
              throw new EElCMSError(9248, "Unsupported algorithm: {0}", alg);
          }
      }
      try
      {
          // The verifier uses the public key of the certificate found by FindSigningCertificate.
          crypt.KeyMaterial = cert.KeyMaterial;
          // Ed25519, Ed448 and non-prehash ML-DSA verify the message itself rather than a hash.
          // The candidates are replaced by the plain encoded attributes, and a signer without
          // signed attributes raises error 9291.
          if ((crypt as TElEdDSAPublicKeyCrypto != null) && (((crypt as TElEdDSAPublicKeyCrypto).Variant == TSBEdDSAAlgorithmVariant.edvEd25519) || ((crypt as TElEdDSAPublicKeyCrypto).Variant == TSBEdDSAAlgorithmVariant.edvEd448)))
          {
              if (FPKCS7Signer.AuthenticatedAttributes.Count == 0)
              {
                  throw new EElCMSError(9291, "Unsupported signing mode");
              }
              sattr = FPKCS7Signer.AuthenticatedAttributesPlain;
              adgst = FPKCS7Signer.SortedAuthenticatedAttributesPlain;
              crypt.InputIsHash = false;
          }
          else if ((crypt as TElMLDSAPublicKeyCrypto != null) && !(crypt as TElMLDSAPublicKeyCrypto).HashMLDSA)
          {
              if (FPKCS7Signer.AuthenticatedAttributes.Count == 0)
              {
                  throw new EElCMSError(9291, "Unsupported signing mode");
              }
              sattr = FPKCS7Signer.AuthenticatedAttributesPlain;
              adgst = FPKCS7Signer.SortedAuthenticatedAttributesPlain;
              crypt.InputIsHash = false;
          }
          else
          {
              // All other verifiers receive the precomputed digest from above.
              crypt.InputIsHash = true;
          }
          crypt.HashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false);
          // In Authenticode mode, RSA verification expects the algorithm prefix, except when this
          // signature is a countersignature over another signature.
          if ((crypt as TElRSAPublicKeyCrypto != null) && AuthenticodeMode)
          {
              (crypt as TElRSAPublicKeyCrypto).UseAlgorithmPrefix = !(FSubject as TElCMSSignature != null);
          }
          // The ISO 9796 RIPEMD-160 RSA scheme is verified without the algorithm prefix.
          if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.DigestEncryptionAlgorithm, SBConstants.__Global.SB_OID_RSASIGNATURE_RIPEMD160_ISO9796))
          {
              (crypt as TElRSAPublicKeyCrypto).UseAlgorithmPrefix = false;
          }
          // For RSA-PSS, salt size, hash, trailer field and MGF algorithm come from the signer's
          // algorithm parameters. Parameters that cannot be read return csvGeneralFailure.
          if ((crypt as TElRSAPublicKeyCrypto != null) && SBBufferUtils.__Global.CompareContent(FPKCS7Signer.DigestEncryptionAlgorithm, SBConstants.__Global.SB_OID_RSAPSS))
          {
              int hashAlg = default(int), saltSize = default(int), mgfAlg = default(int), mgfHashAlg = default(int), trailerField = default(int);
              if (!TElRSAKeyMaterial.MetaClass.Instance.ReadPSSParams(
                  FPKCS7Signer.DigestEncryptionAlgorithmParams, 
                  0, 
                  SBUtils.__Global.Length(FPKCS7Signer.DigestEncryptionAlgorithmParams),
                  ref hashAlg, 
                  ref saltSize, 
                  ref mgfAlg, 
                  ref mgfHashAlg, 
                  ref trailerField))
              {
                  return result;
              }
              (crypt.KeyMaterial as TElRSAKeyMaterial).SaltSize = saltSize;
              (crypt.KeyMaterial as TElRSAKeyMaterial).HashAlgorithm = hashAlg;
              (crypt.KeyMaterial as TElRSAKeyMaterial).TrailerField = trailerField;
              (crypt.KeyMaterial as TElRSAKeyMaterial).MGFAlgorithm = mgfAlg;
              FUsePSS = true;
          }
          // FOnBeforeVerify receives the configured verifier last, so it can change any setting
          // before verification.
          if (FOnBeforeVerify != null)
          {
              FOnBeforeVerify(this, crypt);
          }
          // The verifier receives a copy of EncryptedDigest; this copy is released in the outer
          // finally.
          signblob = SBBufferUtils.__Global.CloneArray(FPKCS7Signer.EncryptedDigest);
          // Each verifier result maps one-to-one onto a signature validity value.
          switch (crypt.VerifyDetached(adgst, 0, SBUtils.__Global.Length(adgst), signblob, 0, SBUtils.__Global.Length(signblob)))
          {
              case TSBPublicKeyVerificationResult.pkvrSuccess:
                  result = TSBCMSSignatureValidity.csvValid;
                  break;
              case TSBPublicKeyVerificationResult.pkvrInvalidSignature:
                  result = TSBCMSSignatureValidity.csvInvalid;
                  break;
              case TSBPublicKeyVerificationResult.pkvrKeyNotFound:
                  result = TSBCMSSignatureValidity.csvSignerNotFound;
                  break;
              case TSBPublicKeyVerificationResult.pkvrFailure:
                  result = TSBCMSSignatureValidity.csvGeneralFailure;
                  break;
          }
          // Liberal mode retries an invalid result with the unsorted attribute encoding, which
          // covers signers that signed attributes in stored order. The retry runs only when the
          // two candidates differ.
          if (((result == TSBCMSSignatureValidity.csvInvalid) && FLiberalMode) && (!SBBufferUtils.__Global.CompareContent(sattr, adgst)))
          {
              switch (crypt.VerifyDetached(sattr, 0, SBUtils.__Global.Length(sattr), signblob, 0, SBUtils.__Global.Length(signblob)))
              {
                  case TSBPublicKeyVerificationResult.pkvrSuccess:
                      result = TSBCMSSignatureValidity.csvValid;
                      break;
                  case TSBPublicKeyVerificationResult.pkvrInvalidSignature:
                      result = TSBCMSSignatureValidity.csvInvalid;
                      break;
                  case TSBPublicKeyVerificationResult.pkvrKeyNotFound:
                      result = TSBCMSSignatureValidity.csvSignerNotFound;
                      break;
                  case TSBPublicKeyVerificationResult.pkvrFailure:
                      result = TSBCMSSignatureValidity.csvGeneralFailure;
                      break;
              }
          }
      }
      finally
      {
          // FreeAndNil takes an object by ref, hence the round trip through TempObj.
          object TempObj = crypt;
          SBUtils.__Global.FreeAndNil(ref TempObj);
          crypt = (TElPublicKeyCrypto)TempObj;
      }
      }
      finally
      {
          object TempObj = fc;
          SBUtils.__Global.FreeAndNil(ref TempObj);
          fc = (TElPublicKeyCryptoFactory)TempObj;
      }
      }
      finally
      {
          // Working buffers are released on every exit path, including the early returns inside
          // the try.
          SBUtils.__Global.ReleaseArrays(ref dgst2, ref signblob, ref sattr);
      }
      return result;
    }
		
		/// <summary>
		/// Performs the advanced validation of a signature.
		/// 
		/// Checks if the signature checks out accross the attached/associated data,
		///  checks the signing certificate and, depending on the options,
		///  its certificate chain, the countersignatures and the timestamps.
		/// </summary>
		/// <param name="AvailCerts">Storage containing the available external certificates</param>
		/// <param name="TrustedCerts">Storage containing the trusted certificates</param>
		/// <param name="CertNeededHandler">The certificate needed event handler</param>
		/// <param name="CertTrustHandler">The certificate trusted event handler</param>
		/// <param name="CRLNeededHandler">The CRL needed event handler</param>
		/// <param name="OCSPResponseNeededHandler">The OCSP response needed handler</param>
		/// <param name="ItemValidatedHandler">The item validated event handler</param>
		/// <param name="Options">A combination of validation option flags</param>
		/// <param name="Validator">The certificate validator</param>
		/// <returns>The validation result</returns>
    protected internal TSBCMSAdvancedSignatureValidity InternalValidate
    (
      TElCustomCertStorage AvailCerts, 
      TElCustomCertStorage TrustedCerts, 
      TSBCMSCertificateNeededEvent CertNeededHandler, 
      TSBCMSCertificateTrustedEvent CertTrustHandler, 
      TSBCMSCRLNeededEvent CRLNeededHandler,
      TSBCMSOCSPResponseNeededEvent OCSPResponseNeededHandler,
      TSBCMSItemValidatedEvent ItemValidatedHandler,
      short Options,
      TElX509CertificateValidator Validator
    )
    {
      TSBCMSAdvancedSignatureValidity result = default(TSBCMSAdvancedSignatureValidity);
      // The context carries the handlers and options through chain validation and item-validated
      // events; it is passed by ref so those calls share one state.
      ValidationContext Storage = default(ValidationContext);
      Storage.ItemValidatedHandler = ItemValidatedHandler;
      Storage.Owner = this;
      Storage.CRLNeededHandler = CRLNeededHandler;
      Storage.OCSPResponseNeededHandler = OCSPResponseNeededHandler;
      Storage.Validator = Validator;
      Storage.Options = Options;
      Storage.CertTrustHandler = CertTrustHandler;
      Storage.CertNeededHandler = CertNeededHandler;

    TSBCMSSignatureValidity Validity = default(TSBCMSSignatureValidity);
    TElCustomCertStorage PrevInternalCertStorage = default(TElCustomCertStorage);
    TElCustomCertStorage PrevInternalTrustedCertStorage = default(TElCustomCertStorage);
    TElCertificateLookup lookup = default(TElCertificateLookup);
    // The result starts as valid, and later checks lower it.
    result = TSBCMSAdvancedSignatureValidity.casvValid;
    // The caller's storages temporarily replace the internal ones, so the signer lookup and the
    // child-event handlers search them. Each nested InternalValidate call does its own save and
    // restore.
    PrevInternalCertStorage = FInternalCertStorage;
    PrevInternalTrustedCertStorage = FInternalTrustedCertStorage;
    FInternalCertStorage = AvailCerts;
    FInternalTrustedCertStorage = TrustedCerts;
    try
    {
    Validity = InternalValidate(Storage.CertNeededHandler);
    // The basic validity is mapped to its advanced value. Anything other than valid becomes the
    // result, but the checks below still run.
    switch (Validity)
    {
        case TSBCMSSignatureValidity.csvValid:
            FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvValid;
            break;
        case TSBCMSSignatureValidity.csvInvalid:
            FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvSignatureCorrupted;
            break;
        case TSBCMSSignatureValidity.csvSignerNotFound:
            FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvSignerNotFound;
            break;
        case TSBCMSSignatureValidity.csvGeneralFailure:
            FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvFailure;
            break;
    }
    if (FLastValidationResult != TSBCMSAdvancedSignatureValidity.casvValid)
    {
        result = FLastValidationResult;
    }
    int ResIndex;
    lookup = new TElCertificateLookup(null);
    try
    {
        // Lookup option 2 is always set. Option 4 is added when signing option bit 1024 is set.
        lookup.Options = 2;
        if ((FSigningOptions & 1024) != 0)
        {
            lookup.Options = (short) ( lookup.Options | 4 );
        }
        // The signer certificate is matched either by issuer name and serial number (criteria
        // 1025) or by subject key identifier (criteria 128), depending on how the signer names it.
        if (FPKCS7Signer.Issuer.IssuerType == TSBPKCS7IssuerType.itIssuerAndSerialNumber)
        {
            lookup.Criteria = 1025;
            lookup.IssuerRDN.Assign(FPKCS7Signer.Issuer.Issuer);
            lookup.SerialNumber = FPKCS7Signer.Issuer.SerialNumber;
        }
        else
        {
            lookup.Criteria = 128;
            lookup.SubjectKeyIdentifier = FPKCS7Signer.Issuer.SubjectKeyIdentifier;
        }
        // Only FInternalCertStorage, which here is AvailCerts, is searched. A miss sets
        // casvSignerNotFound whatever the earlier result was.
        ResIndex = FInternalCertStorage.FindFirst(lookup);
    }
    finally
    {
        object TempObj = lookup;
        SBUtils.__Global.FreeAndNil(ref TempObj);
        lookup = (TElCertificateLookup)TempObj;
    }
    if (ResIndex >= 0)
    {
        Storage.Cert = FInternalCertStorage[ResIndex];
        // With option bit 4 and a non-zero SigningTime, the signing time must lie inside the
        // certificate's validity, ends included. For example, a ValidTo one day before SigningTime
        // gives casvCertificateExpired.
        if (((SBDateUtils.__Global.DateTimeToOADate(SigningTime) != 0.0) && ((Storage.Options & 4) == 4)) && (result == TSBCMSAdvancedSignatureValidity.casvValid))
        {
            if (!(SigningTime >= Storage.Cert.ValidFrom && SigningTime <= Storage.Cert.ValidTo))
            {
                FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvCertificateExpired;
                result = FLastValidationResult;
            }
        }
        // Option bit 2 validates the chain only while the result is still valid, and its outcome
        // becomes the result.
        if (((Storage.Options & 2) == 2) && (result == TSBCMSAdvancedSignatureValidity.casvValid))
        {
            FLastValidationResult = ValidateCertificateChain(ref Storage, Storage.Cert, true, -1, SBDateUtils.__Global.DateTimeFromOADate(0d));
            result = FLastValidationResult;
        }
    }
    else
    {
        FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvSignerNotFound;
        result = FLastValidationResult;
    }
    // Option bit 16 requires at least one timestamp. Its absence overrides any earlier result with
    // casvTimestampInfoNotFound.
    if ((Storage.Options & 16) == 16)
    {
        if (TimestampCount == 0)
        {
            FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvTimestampInfoNotFound;
            result = FLastValidationResult;
        }
    }
    // Option bit 1 validates every countersignature recursively with the same storages, handlers
    // and options. All of them run even after a failure, but a failure changes the result only
    // while it is still valid.
    if ((Storage.Options & 1) == 1)
    {
        TSBCMSAdvancedSignatureValidity tmpResult = default(TSBCMSAdvancedSignatureValidity);
        int stop = CountersignatureCount;
        for (int j = 0; j < stop; j++)
        {
            tmpResult = this[j].InternalValidate(AvailCerts, TrustedCerts, Storage.CertNeededHandler, Storage.CertTrustHandler, Storage.CRLNeededHandler, Storage.OCSPResponseNeededHandler, Storage.ItemValidatedHandler, Storage.Options, Storage.Validator);
            if ((result == TSBCMSAdvancedSignatureValidity.casvValid) && (!(tmpResult == TSBCMSAdvancedSignatureValidity.casvValid)))
            {
                FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvBadCountersignature;
                result = FLastValidationResult;
            }
        }
        bool tmResult = default(bool);
        stop = TimestampCount;
        for (int j = 0; j < stop; j++)
        {
            // A timestamp's own validity can be overridden by the item-validated handler through
            // the ref flag before it is used.
            tmResult = get_Timestamps(j).Validate();
            RaiseItemValidated(ref Storage, TSBCMSItemType.citTimestamp, get_Timestamps(j), ref tmResult);
            if ((result == TSBCMSAdvancedSignatureValidity.casvValid) && (!tmResult))
            {
                FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvBadTimestamp;
                result = FLastValidationResult;
            }
            int stop2 = get_Timestamps(j).SignatureCount;
            for (int i = 0; i < stop2; i++)
            {
                // Each signature inside a timestamp is validated with the full advanced check, and
                // a failure there is reported as casvBadTimestamp.
                tmpResult = get_Timestamps(j)[i].InternalValidate(AvailCerts, TrustedCerts, Storage.CertNeededHandler, Storage.CertTrustHandler, Storage.CRLNeededHandler, Storage.OCSPResponseNeededHandler, Storage.ItemValidatedHandler, Storage.Options, Storage.Validator);
                if ((result == TSBCMSAdvancedSignatureValidity.casvValid) && (!(tmpResult == TSBCMSAdvancedSignatureValidity.casvValid)))
                {
                    FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvBadTimestamp;
                    result = FLastValidationResult;
                }
            }
        }
        // Validation timestamps go through the same steps as signature timestamps.
        stop = ValidationTimestampCount;
        for (int j = 0; j < stop; j++)
        {
            tmResult = get_ValidationTimestamps(j).Validate();
            RaiseItemValidated(ref Storage, TSBCMSItemType.citTimestamp, get_ValidationTimestamps(j), ref tmResult);
            if ((result == TSBCMSAdvancedSignatureValidity.casvValid) && (!tmResult))
            {
                FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvBadTimestamp;
                result = FLastValidationResult;
            }
            int stop3 = get_ValidationTimestamps(j).SignatureCount;
            for (int i = 0; i < stop3; i++)
            {
                tmpResult = get_ValidationTimestamps(j)[i].InternalValidate(AvailCerts, TrustedCerts, Storage.CertNeededHandler, Storage.CertTrustHandler, Storage.CRLNeededHandler, Storage.OCSPResponseNeededHandler, Storage.ItemValidatedHandler, Storage.Options, Storage.Validator);
                if ((result == TSBCMSAdvancedSignatureValidity.casvValid) && (!(tmpResult == TSBCMSAdvancedSignatureValidity.casvValid)))
                {
                    FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvBadTimestamp;
                    result = FLastValidationResult;
                }
            }
        }
    }
    }
    finally
    {
        // Restoring here puts the caller's previous storages back even if validation throws.
        FInternalCertStorage = PrevInternalCertStorage;
        FInternalTrustedCertStorage = PrevInternalTrustedCertStorage;
    }
    return result;

    }

    /// <summary>
    /// Forwards a child's trust query to this object's handler with this object as sender. A
    /// certificate reported as trusted is added to FInternalTrustedCertStorage if it is not already
    /// there, so later lookups find it.
    /// </summary>
    protected internal void HandleChildrenIsCertificateTrusted
    (
      object Sender, 
      TElX509Certificate Cert, 
      ref bool Trusted
    )
    {
        if (FOnIsCertificateTrusted != null)
        {
            FOnIsCertificateTrusted(this, Cert, ref Trusted);
        }
        if (Trusted && FInternalTrustedCertStorage.IndexOf(Cert) < 0)
        {
            FInternalTrustedCertStorage.Add(Cert, true);
        }
    }

    /// <summary>
    /// Forwards a child's item-validated event to this object's handler with this object as sender.
    /// The handler may change Valid through the ref.
    /// </summary>
    protected internal void HandleChildrenItemValidated
    (
      object Sender, 
      TSBCMSItemType ItemType, 
      Object Item, 
      ref bool Valid
    )
    {
        if (FOnItemValidated != null)
        {
            FOnItemValidated(this, ItemType, Item, ref Valid);
        }
    }

    /// <summary>
    /// Resolves a child's certificate request from FInternalCertStorage first and asks this
    /// object's handler only on a miss. A certificate that handler returns is added to the storage
    /// if absent, so repeated requests are answered locally. A null storage skips both the search
    /// and the caching.
    /// </summary>
    protected internal void HandleChildrenCertificateNeeded
    (
      object Sender, 
      TElCertificateLookup Lookup, 
      ref TElX509Certificate Cert
    )
    {
        Cert = null;
        int idx = FInternalCertStorage != null ? FInternalCertStorage.FindFirst(Lookup) : -1;
        if (idx >= 0)
        {
            Cert = FInternalCertStorage[idx];
        }
        if (Cert == null)
        {
            if (FOnCertificateNeeded != null)
            {
                FOnCertificateNeeded(this, Lookup, ref Cert);
            }
            if (Cert != null && FInternalCertStorage != null && FInternalCertStorage.IndexOf(Cert) < 0)
            {
                FInternalCertStorage.Add(Cert, true);
            }
        }
    }

    /// <summary>
    /// Forwards a child's CRL request to this object's handler. Crl is left as given when no
    /// handler is set.
    /// </summary>
    protected internal void HandleChildrenCRLNeeded
    (
      object Sender, 
      TElCMSCRLValidatedID ID, 
      TElX509Certificate Cert, 
      ref TElAbstractCRL Crl
    )
    {
        if (FOnCRLNeeded != null)
        {
            FOnCRLNeeded(this, ID, Cert, ref Crl);
        }
    }

    /// <summary>
    /// Forwards a child's OCSP response request to this object's handler. Ocsp is left as given
    /// when no handler is set.
    /// </summary>
    protected internal void HandleChildrenOCSPResponseNeeded
    (
      object Sender, 
      TElCMSOCSPResponsesID ID, 
      TElX509Certificate Cert, 
      ref TElOCSPResponse Ocsp
    )
    {
        if (FOnOCSPResponseNeeded != null)
        {
            FOnOCSPResponseNeeded(this, ID, Cert, ref Ocsp);
        }
    }

    /// <summary>
    /// A certificate-needed handler that always answers with no certificate.
    /// </summary>
    protected internal void HandleCertNeededEmpty
    (
      object Sender, 
      TElCertificateLookup Lookup, 
      ref TElX509Certificate Cert
    )
    {
        Cert = null;
    }

  }
}
