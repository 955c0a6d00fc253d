/*
 * Verifies CAdES signatures held in a CMS signed message, either with embedded content (Verify) or
 * with the signed data supplied separately (VerifyDetached). RunVerification opens the message
 * from a file, a stream or a byte array and collects the message's certificates, CRLs and OCSP
 * responses. It then runs one TElCAdESSignatureProcessor over each signature. The processor calls
 * the tsbCAdES handlers, which fill the shared SignatureInfo, SigningCert, TimestampCert and
 * CurrentTimestampRef objects and fire EventSink events, so the host can inspect each signature
 * and timestamp, choose what to validate, or cancel. PrepareProcessorStageOne must run before
 * Validate; stage two runs inside validation, from the before-signature handler. With embedded
 * content, the content is then copied to an output file, a caller stream or OutputBytes.
 */
using System;
using System.IO;
namespace CadesSigning {
[ComponentAttribute("CAdESVerifier", 282, "")]
public class CAdESVerifier : CadesSignerSettings {
    /// <summary>
    /// Set in the constructor only when the container implements ISignatureChainEvents2. While it
    /// is null, every Fire call is skipped, ReportSigner asks for both signature and chain
    /// validation, and the result callbacks do nothing.
    /// </summary>
    protected internal ISignatureChainEvents2 EventSink;

    /// <summary>
    /// Input candidates. RunVerification rejects a path together with a stream, but bytes may
    /// accompany either one. Selection takes the path first, then the stream, and only then the
    /// bytes, so bytes are ignored whenever a path or stream is set.
    /// </summary>
    protected internal byte[] InputBytesRef;
    /// <summary>
    /// Reset at the start of each run and filled only when Verify writes to its own MemoryStream,
    /// that is, when neither an output path nor an output stream is set.
    /// </summary>
    protected internal byte[] OutputData;
    /// <summary>
    /// Detached content bytes, used by VerifyDetached only when neither DataFilePath nor
    /// DataStreamRef is set.
    /// </summary>
    protected internal byte[] DataContent;

    protected internal string InputFilePath;
    protected internal string OutputFilePath;
    protected internal string DataFilePath;

    /// <summary>
    /// Caller streams. RunVerification compares its working streams against these references, and
    /// only streams it obtained itself are passed through ErrorUtils._0RA in the finally blocks.
    /// </summary>
    protected internal Stream InputStreamRef;
    protected internal Stream OutputStreamRef;
    protected internal Stream DataStreamRef;

    /// <summary>
    /// Held only for the TempPath entry in GetSetting and SetSetting.
    /// </summary>
    protected internal string TempPath;

    /// <summary>
    /// Working stores holding the elements extracted from the current message. They are cleared and
    /// refilled on every run, and LookupSigningCertificate searches FAllCerts before anything else.
    /// </summary>
    protected internal SBCustomCertStorage.TElMemoryCertStorage FAllCerts;
    protected internal SBCRLStorage.TElMemoryCRLStorage FAllCRLs;
    protected internal SBOCSPStorage.TElOCSPResponseStorage FAllOCSPs;

    /// <summary>
    /// Public stores filled from the message's collections by CertificateCopier before the
    /// signature loop, so the host can already read them from inside the callbacks.
    /// </summary>
    protected internal CertificateCollection CertStoreRef;
    protected internal ChainSettings CrlStoreRef;
    protected internal CipherNode OcspStoreRef;

    /// <summary>
    /// Rebuilt for each reported signature or timestamp by cloning the looked-up certificate into a
    /// new CertificateInfo. Left as passed through ErrorUtils._0RA when the lookup finds nothing.
    /// </summary>
    protected internal CertificateInfo SigningCert;
    protected internal CertificateInfo TimestampCert;

    /// <summary>
    /// True while the processor works on the message's final signature. For main signatures,
    /// ReportSigner and the result callback report this value in place of the processor's own
    /// last-in-list flag.
    /// </summary>
    protected internal bool IsLastSignature;
    protected internal TimestampInfo CurrentTimestampRef;
    /// <summary>
    /// Set true at the start of each run and cleared by the after-signature callback whenever a
    /// converted result is nonzero. It stays true when the message has no signatures.
    /// </summary>
    protected internal bool AllValid;
    protected internal SignatureAttributeList SignedAttrs;
    protected internal SignatureAttributeList UnsignedAttrs;
    /// <summary>
    /// Compared with an empty date-time before use. When set, it is pushed onto the processor
    /// before signature validation and again before chain validation; it is exposed as text through
    /// ValidationTimeString.
    /// </summary>
    protected internal DateTime ValidationMoment;
    protected internal string CustomTag;
    protected internal SBCertValidator.TElX509CertificateValidator FValidator;

    /// <summary>
    /// Per-signature record filled by CopySignatureDetails and the validity callbacks. Its
    /// Location, Scope, Codes, Notes and IsHidden entries also back the ContentType, Policy* and
    /// PSSUsed settings.
    /// </summary>
    protected internal SessionSettings SignatureInfo;
    /// <summary>
    /// Copied onto message.Content right after the message is opened, if the message has content.
    /// </summary>
    protected internal bool ContentIsHash;

    /// <summary>
    /// Core of Verify and VerifyDetached. The argument checks come before the try block, and so
    /// before OutputData and AllValid are reset. In detached mode the signed data is read from
    /// DataFilePath, DataStreamRef or DataContent, and no content is written out.
    /// </summary>
    protected internal void RunVerification(bool detached) {
      CAdESVerifier self = this;

      SBCMS.TElSignedCMSMessage message = default;
      SBCMS.TElCMSSignature signature = default;
      Stream input = default, output = default, data = default;
      SBCAdES.TElCAdESSignatureProcessor processor = default;
      int index = 0;
      int count;
      byte[] buffer = null;
      object temp;

      // The input checks pass ErrorUtils._iGc the code 1048578 for a missing or conflicting
      // source.
      if (ErrorUtils._bM(InputFilePath) && InputStreamRef == null && (InputBytesRef == null || InputBytesRef.Length == 0))
        ErrorUtils._iGc(1048578, "Neither input filename nor an input stream have been provided");
      if (!ErrorUtils._bM(InputFilePath) && !(InputStreamRef == null))
        ErrorUtils._iGc(1048578, "Either input filename or input stream should be specified, but not both");
      // A missing input file gets its own code, 28311553. A missing data file gets 28311554.
      if (!ErrorUtils._bM(InputFilePath) && !File.Exists(InputFilePath))
        ErrorUtils._iGc(28311553, "The input file does not exist");

      // Detached data follows the same three-way rule as the input: path, stream or non-empty
      // bytes, with path and stream not both set.
      if (detached) {
        if (ErrorUtils._bM(DataFilePath) && DataStreamRef == null && (DataContent == null || DataContent.Length == 0))
          ErrorUtils._iGc(1048578, "Neither data filename nor a data stream have been provided");
        if (!ErrorUtils._bM(DataFilePath) && !(DataStreamRef == null))
          ErrorUtils._iGc(1048578, "Either data filename or data stream should be specified, but not both");
        if (!ErrorUtils._bM(DataFilePath) && !File.Exists(DataFilePath))
          ErrorUtils._iGc(28311554, "Data file does not exist");
      } else {
        // Only embedded-content verification writes output, so the output conflict is checked only
        // in this branch. Having neither an output path nor an output stream is allowed, and the
        // content then goes to OutputBytes.
        if (!ErrorUtils._bM(OutputFilePath) && !(OutputStreamRef == null))
        ErrorUtils._iGc(1048578, "Either output filename or output stream should be specified, but not both");
      }

      // A CancellationException raised inside, for example by CancelByUser after a handler clears
      // its proceed flag, ends the run without an error once the finally blocks have run. Any
      // other exception is rethrown unchanged.
      try {
        OutputData = ErrorUtils._G3b();
        AllValid = true;

        data = null;
        // Input selection: the path through ErrorLogger._Cmc, else the caller stream, else the
        // byte array through ErrorLogger._5nB.
        if (!ErrorUtils._bM(InputFilePath))
          input = ErrorLogger._Cmc(InputFilePath);
        else
        if (InputStreamRef == null)
          input = ErrorLogger._5nB(InputBytesRef);
        else
          input = InputStreamRef;

        try {
          message = new SBCMS.TElSignedCMSMessage();
          try {
            self._6H(0, "CAdESVerifier.BeforeOpenCMSMessage.SignedCMSMessage", message);

            if (detached) {
              if (!ErrorUtils._bM(DataFilePath))
                data = ErrorLogger._Cmc(DataFilePath);
              else
              if (DataStreamRef == null)
                data = ErrorLogger._5nB(DataContent);
              else
                data = DataStreamRef;
            }

            // ReadOnly is set before Open. Open receives the detached data stream, which stays
            // null in embedded-content mode.
            message.ReadOnly = true;
            message.Open(input, data, 0L, 0L);
            if (message.Content != null)
              message.Content.ContentIsHash = ContentIsHash;

            // Clearing first keeps certificates from a previous message out of
            // LookupSigningCertificate's first search.
            FAllCerts.Clear();
            FAllCRLs.Clear();
            FAllOCSPs.Clear();
            SBLists.ArrayList ocsps = new SBLists.ArrayList();
            try {
                // OCSP responses arrive in a plain list and each is cast with as, so any item of
                // another type is added as null.
                message.ExtractAllValidationElements(FAllCerts, FAllCRLs, ocsps);
                for (index = 0; index <= ocsps.Count - 1; index++) FAllOCSPs.Add(ocsps[index] as SBOCSPClient.TElOCSPResponse);
            } finally { temp = ocsps; ErrorUtils._0RA(ref temp); ocsps = (SBLists.ArrayList)temp; }

            // These copies happen before any signature is validated, so the public stores are
            // complete by the time the first event fires.
            CertificateCopier.CopyCertificates(message.Certificates, CertStoreRef, true);
            CertificateCopier.CopyCRLs(message.CRLs, CrlStoreRef, true, false);
            CertificateCopier.CopyOCSPs(message.OCSPResponses, OcspStoreRef, true, false);

            // Each signature gets its own processor. Callbacks fired during Validate read
            // IsLastSignature, so it is set before the processor is built.
            for (index = 0; index <= message.SignatureCount - 1; index++) {
              signature = message[index];
              // Example: with 3 signatures, indices 0 and 1 set it false and index 2 sets it true.
              IsLastSignature = index == message.SignatureCount - 1;

              processor = new SBCAdES.TElCAdESSignatureProcessor(signature); try {

              // Stage one attaches the before/after handlers. The before-signature handler then
              // runs stage two for the signature actually being checked.
              self.PrepareProcessorStageOne(processor);

              processor.Validate(); } finally { temp = processor; ErrorUtils._0RA(ref temp); processor = (SBCAdES.TElCAdESSignatureProcessor)temp; }
            }

            // Output selection: the path through ErrorLogger._35, else the caller stream, else a
            // new MemoryStream whose bytes become OutputData.
            if (!detached) {
              if (!ErrorUtils._bM(OutputFilePath))
                output = ErrorLogger._35(OutputFilePath);
              else
              if (OutputStreamRef == null)
                output = new MemoryStream();
              else
                output = OutputStreamRef;
              try {
                long position = 0;
                buffer = ErrorUtils._ydA(buffer, 65536);
                // Copies the content in chunks, reading from the running position until Size is
                // reached. Example: with Size 150000 and full 65536-byte reads, the loop writes
                // 65536, 65536 and 18928 bytes in three passes.
                while (position < message.Content.Size) {
                  count = message.Content.Read(ref buffer, 0, buffer == null ? 0 : buffer.Length, position);
                  output.Write(buffer, 0, count);
                  position += count;
                }
              } finally {
                // Only in the MemoryStream case, with no path and no caller stream, are the
                // written bytes turned into OutputData through ErrorLogger._0Wc.
                if (ErrorUtils._bM(OutputFilePath) && OutputStreamRef == null && !(output == null))
                  OutputData = ErrorLogger._0Wc(output);
                // A caller-supplied output stream is never passed to ErrorUtils._0RA; only a
                // stream made here is.
                if (!(output == null) && !(output == OutputStreamRef)) {
                  temp = output; ErrorUtils._0RA(ref temp); output = (Stream)temp;
                }
              }
            }
          } finally { temp = message; ErrorUtils._0RA(ref temp); message = (SBCMS.TElSignedCMSMessage)temp; }
        } finally {
          // The same ownership rule applies to the input and data streams: caller streams are
          // skipped.
          if (!(input == null) && !(input == InputStreamRef)) {
            temp = input; ErrorUtils._0RA(ref temp); input = (Stream)temp;
          }
          if (!(data == null) && !(data == DataStreamRef)) {
            temp = data; ErrorUtils._0RA(ref temp); data = (Stream)temp;
          }
        }
      } catch (CancellationException) {
      } catch (System.Exception)	{
        throw;
      }
    }

    /// <summary>
    /// Fills SignatureInfo from one CMS signature: algorithms, countersignature and timestamp
    /// presence, signing time, digest, content type, policy, custom attributes, the first CAdES
    /// form that matches, signer identity and the last validation results. InitDefaults runs first,
    /// so a field set nowhere below does not keep a value from an earlier signature.
    /// </summary>
    protected internal void CopySignatureDetails(SBCMS.TElCMSSignature Sig, SBCAdES.TSBCAdESSignatureType SigType, SBCAdES.TElCAdESSignatureProcessor Processor, SBX509.TElX509Certificate Cert) {
        CAdESVerifier self = this;

        SignatureInfo.InitDefaults();

        SignatureInfo.Strength = Sig.PublicKeyAlgorithm;
        SignatureInfo.Subject = AlgorithmMapper._iCb(Sig.DigestAlgorithm);
        SignatureInfo.IsEnabled2 = Sig.CountersignatureCount > 0;
        SignatureInfo.IsLocked2 = Sig.TimestampCount > 0;

        // Owner holds the signing time as text from ErrorUtils._KrA, the same conversion that
        // GetValidationTimeString uses.
        SignatureInfo.Owner = ErrorUtils._KrA(Sig.SigningTime);
        // Comment gets the digest passed through ErrorUtils._dXb over its full length. A null
        // digest is given length 0.
        SignatureInfo.Comment = ErrorUtils._dXb(Sig.MessageDigest, 0, Sig.MessageDigest == null ? 0 : Sig.MessageDigest.Length);

        // A failing content-type conversion is absorbed, and Location is left empty.
        try {
          SignatureInfo.Location = SBStrUtils.__Global.OIDToStr(Sig.ContentType);
        } catch (System.Exception) {
          SignatureInfo.Location = "";
        }

        // The policy fields get defaults here, with Prefix set to Unknown and the rest empty. A
        // signature without an included policy therefore reports these values and not another
        // signature's.
        SignatureInfo.Suffix = "";
        SignatureInfo.Payload = ErrorUtils._G3b();
        SignatureInfo.Prefix = "Unknown";
        SignatureInfo.Token = "";
        SignatureInfo.Codes = ErrorUtils._X0A(SignatureInfo.Codes, 0);
        SignatureInfo.Scope = "";
        SignatureInfo.Notes = "";

        if (Sig.SignaturePolicy.Included) {
            SignatureInfo.Suffix = SBStrUtils.__Global.OIDToStr(Sig.SignaturePolicy.PolicyIdentifier);
            SignatureInfo.Payload = Sig.SignaturePolicy.PolicyHash.HashValue;
            SignatureInfo.Prefix = AlgorithmMapper._iCb(Sig.SignaturePolicy.PolicyHash.HashAlgorithm);
            // Qualifiers are scanned in order, and a later qualifier overwrites an earlier one of
            // the same kind. With two URI qualifiers, the second URI ends up in Token.
            for (int qualifier = 0; qualifier <= Sig.SignaturePolicy.QualifierCount - 1; qualifier++) {
                if (Sig.SignaturePolicy[qualifier].QualifierType == SBCMS.TSBSigPolicyQualifierType.spqtURI)
                    SignatureInfo.Token = Sig.SignaturePolicy[qualifier].URI;
                else if (Sig.SignaturePolicy[qualifier].QualifierType == SBCMS.TSBSigPolicyQualifierType.spqtUserNotice) {
                    // Codes is rebuilt through ErrorUtils._X0A with the notice number count and
                    // then filled element by element from the qualifier's indexer.
                    SignatureInfo.Codes = ErrorUtils._X0A(SignatureInfo.Codes, Sig.SignaturePolicy[qualifier].NoticeNumberCount);
                    for (int number = 0; number <= Sig.SignaturePolicy[qualifier].NoticeNumberCount - 1; number++) SignatureInfo.Codes[number] = Sig.SignaturePolicy[qualifier][number];
                    SignatureInfo.Scope = Sig.SignaturePolicy[qualifier].Organization;
                    SignatureInfo.Notes = Sig.SignaturePolicy[qualifier].ExplicitText;
                }
            }
        }

        // Revision is given a value here, but its final value is set from LastValidationResult
        // near the end of this method.
        SignatureInfo.Revision = 1;
        SignatureInfo.Offset = 0;

        State._yaB();

        // Realm and Tag are cleared here. Only the result callback fills them, and only for a main
        // signature.
        SignatureInfo.Realm = "";
        SignatureInfo.Tag = "";

        // The custom signed and unsigned attributes are copied into SignedAttrs and UnsignedAttrs,
        // which the host reads through SignedAttributes and UnsignedAttributes.
        self.CopyAttributes(Sig.CustomSignedAttributes, SignedAttrs, true);
        self.CopyAttributes(Sig.CustomUnsignedAttributes, UnsignedAttrs, true);

        SignatureInfo.IsHidden = Sig.UsePSS;

        // The tests run from the most extended forms down to BES, and the first true test decides.
        // If both IsT and IsBES hold, Retries becomes 3, not 1. Reordering the tests changes the
        // code a signature gets, and 0 means no test matched.
        if (Processor.IsBaselineLTA(false))
          SignatureInfo.Retries = 12;
        else if (Processor.IsExtendedA(false))
          SignatureInfo.Retries = 21;
        else if (Processor.IsA(false))
          SignatureInfo.Retries = 22;
        else if (Processor.IsBaselineLT(false))
          SignatureInfo.Retries = 11;
        else if (Processor.IsExtendedXLType2(false))
          SignatureInfo.Retries = 20;
        else if (Processor.IsExtendedXLType1(false))
          SignatureInfo.Retries = 19;
        else if (Processor.IsXLType2(false))
          SignatureInfo.Retries = 8;
        else if (Processor.IsXLType1(false))
          SignatureInfo.Retries = 7;
        else if (Processor.IsExtendedXType2(false))
          SignatureInfo.Retries = 18;
        else if (Processor.IsExtendedXType1(false))
          SignatureInfo.Retries = 17;
        else if (Processor.IsXType2(false))
          SignatureInfo.Retries = 6;
        else if (Processor.IsXType1(false))
          SignatureInfo.Retries = 5;
        else if (Processor.IsExtendedC(false))
          SignatureInfo.Retries = 16;
        else if (Processor.IsC(false))
          SignatureInfo.Retries = 4;
        else if (Processor.IsBaselineT())
          SignatureInfo.Retries = 10;
        else if (Processor.IsExtendedT())
          SignatureInfo.Retries = 15;
        else if (Processor.IsT())
          SignatureInfo.Retries = 3;
        else if (Processor.IsExtendedEPES())
          SignatureInfo.Retries = 14;
        else if (Processor.IsEPES())
          SignatureInfo.Retries = 2;
        else if (Processor.IsBaselineB())
          SignatureInfo.Retries = 9;
        else if (Processor.IsExtendedBES())
          SignatureInfo.Retries = 13;
        else if (Processor.IsBES())
          SignatureInfo.Retries = 1;
        else
          SignatureInfo.Retries = 0;

        // Index receives the signature type code from ConvertSignatureScope.
        SignatureInfo.Index = self.ConvertSignatureScope(SigType);
        SignatureInfo.Label = Sig.Signer.Issuer.SaveToDNString();
        SignatureInfo.SecondaryBytes = Sig.Signer.SerialNumber;
        SignatureInfo.TertiaryBytes = Sig.Signer.SubjectKeyIdentifier;
        // Alias keeps its InitDefaults value when no certificate was found.
        if (Cert != null) SignatureInfo.Alias = Cert.SubjectRDN.SaveToDNString();

        // The signature's stored validation outcome, validity and reason are converted into the
        // host's codes. Host is set to the validator log.
        SignatureInfo.Revision = self.ConvertAdvancedSignatureValidity(Sig.LastValidationResult);
        SignatureInfo.Level = AlgorithmMapper.ConvertCertificateValidity(Sig.LastValidatorValidity);
        SignatureInfo.Mode = AlgorithmMapper._Tib(Sig.LastValidatorReason);
        SignatureInfo.Host = Sig.LastValidatorLog;
    }

    /// <summary>
    /// Refreshes CurrentTimestampRef and TimestampCert from a timestamp. It reads Timestamp[0], so
    /// it expects the timestamp to hold at least one signature; the timestamp-result callback
    /// checks this before calling.
    /// </summary>
    protected internal void CopyTimestampDetails(SBCMS.TElCMSTimestamp Timestamp) {
        CAdESVerifier self = this;

        SBX509.TElX509Certificate cert = default;

        // The previous TimestampCert passes through ErrorUtils._0RA, and a new one is built only
        // when the lookup below succeeds.
        object temp = TimestampCert; ErrorUtils._0RA(ref temp); TimestampCert = (CertificateInfo)temp;

        CurrentTimestampRef.Reset();

        CurrentTimestampRef.AssignTSPInfo(Timestamp.Info);

        CurrentTimestampRef.TimestampType = AlgorithmMapper.ConvertTimestampType(Timestamp.TimestampType);
        // The validity fields come from the timestamp's first signature, while Policy takes the
        // log of the timestamp itself.
        CurrentTimestampRef.SignatureValidity = self.ConvertAdvancedSignatureValidity(Timestamp[0].LastValidationResult);
        CurrentTimestampRef.ChainValidity = AlgorithmMapper.ConvertCertificateValidity(Timestamp[0].LastValidatorValidity);
        CurrentTimestampRef.Flags = AlgorithmMapper._Tib(Timestamp[0].LastValidatorReason);
        CurrentTimestampRef.Policy = Timestamp.LastValidatorLog;

        // The certificate is looked up the same way as a signer's certificate and cloned into the
        // new CertificateInfo's NativeCertificate.
        cert = self.LookupSigningCertificate(Timestamp[0].Signer);
        if (cert != null) {
          TimestampCert = new CertificateInfo();
          cert.Clone(TimestampCert.NativeCertificate, false);
        }
    }

    /// <summary>
    /// Runs before each signature is validated. It refreshes SigningCert and SignatureInfo, then
    /// asks the host through FireSignatureFound whether to check the signature, its chain, both or
    /// neither, and returns that choice as a SignatureValidationMode. Without an event sink it
    /// always returns cvoValidateSignatureAndChain.
    /// </summary>
    protected internal SignatureValidationMode ReportSigner(SBCMS.TElCMSSignature Sig, SBCAdES.TSBCAdESSignatureType SigType, SBCAdES.TElCAdESSignatureProcessor Processor, bool Last) {
        CAdESVerifier self = this;

        bool[] signatureFlag, chainFlag;

        bool certFound = default, validateSignature = default, validateChain = default;

        SBX509.TElX509Certificate cert = default;

        // Both certificate slots are reset, so a timestamp certificate from an earlier signature
        // is never reported against this one.
        object temp = SigningCert; ErrorUtils._0RA(ref temp); SigningCert = (CertificateInfo)temp;
        temp = TimestampCert; ErrorUtils._0RA(ref temp); TimestampCert = (CertificateInfo)temp;

        CurrentTimestampRef.Reset();

        cert = self.LookupSigningCertificate(Sig.Signer);
        if (cert != null) {
          SigningCert = new CertificateInfo();
          cert.Clone(SigningCert.NativeCertificate, false);
        }

        // certFound reflects only the lookup just done, because SigningCert was reset above.
        certFound = !(SigningCert == null);
        self.CopySignatureDetails(Sig, SigType, Processor, cert);

        // For main signatures, the processor's last-in-list value is replaced by IsLastSignature,
        // which counts across every signature of the message.
        if (SigType == SBCAdES.TSBCAdESSignatureType.cstMain) Last = IsLastSignature;

        SignatureValidationMode mode;
        if (!(EventSink == null)) {
          // Both flags start true, so a handler that leaves them untouched gets full validation.
          // The answers are read back from the arrays with ErrorUtils._g1A.
          signatureFlag = ErrorUtils._TxB(true);
          chainFlag = ErrorUtils._TxB(true);
          EventSink.FireSignatureFound(SignatureInfo.Index, Sig.Signer.Issuer.SaveToDNString(), Sig.Signer.SerialNumber, Sig.Signer.SubjectKeyIdentifier, certFound, Last, signatureFlag, chainFlag);

          validateSignature = ErrorUtils._g1A(signatureFlag);
          validateChain = ErrorUtils._g1A(chainFlag);

          // The two answers map as follows: true and true give cvoValidateSignatureAndChain, true
          // and false give cvoValidateSignature, false and true give cvoValidateChain, and false
          // and false give cvoDontValidate.
          if (validateSignature)
            if (validateChain)
              mode = SignatureValidationMode.cvoValidateSignatureAndChain;
            else
              mode = SignatureValidationMode.cvoValidateSignature;
          else if (validateChain)
            mode = SignatureValidationMode.cvoValidateChain;
          else
            mode = SignatureValidationMode.cvoDontValidate;
        } else {
          mode = SignatureValidationMode.cvoValidateSignatureAndChain;
        }

        return mode;
    }

    /// <summary>
    /// Stores the converted result in SignatureInfo.Revision, which the after-signature callback
    /// then tests. FireSignatureValidated gets a proceed flag, and clearing it throws through
    /// CancelByUser.
    /// </summary>
    protected internal void ReportSignatureValidity(SBCMS.TElCMSSignature Sig, SBPKICommon.TSBCMSSignatureValidity SigValidity) {
        CAdESVerifier self = this;
        SignatureInfo.Revision = self.ConvertSignatureValidity(SigValidity);
        if (!(EventSink == null)) {
          bool[] proceed = ErrorUtils._TxB(true);

          EventSink.FireSignatureValidated(SignatureInfo.Revision, proceed);
          if (!ErrorUtils._g1A(proceed))
            self.CancelByUser();
        }
    }

    /// <summary>
    /// Records the chain outcome in State and copies it to SignatureInfo before firing
    /// FireChainValidated. The subject stays null when the processor passes no certificate.
    /// </summary>
    protected internal void ReportChainValidity(SBCMS.TElCMSSignature Sig, SBX509.TElX509Certificate Cert, SBX509.TSBCertificateValidity ChainValidity, int ChainReason) {
        string subject = null;

        State._7Eb = AlgorithmMapper.ConvertCertificateValidity(ChainValidity);
        State._OTB = AlgorithmMapper._Tib(ChainReason);

        SignatureInfo.Level = State._7Eb;
        SignatureInfo.Mode = State._OTB;
        SignatureInfo.Host = ValidatorLog;

        if (!(EventSink == null)) {
          if (!(Cert == null)) subject = Cert.SubjectRDN.SaveToDNString();

          EventSink.FireChainValidated(subject, State._7Eb, State._OTB);
        }
    }

    /// <summary>
    /// Tells whether Collection holds the signer's certificate. An issuer-and-serial signer matches
    /// on serial number plus issuer RDN. A key-identifier signer matches only a certificate whose
    /// Extensions.Included has bit value 2 set and whose key identifier is equal. Because
    /// &amp;&amp; binds tighter than ||, the two cases are separate alternatives. The loop stops at
    /// the first match, and an empty collection yields false.
    /// </summary>
    protected internal bool CertPresentInCollection(SBPKCS7Utils.TElPKCS7Issuer Signer, CertificateCollection Collection) {
        bool found = false;
        for (int index = 0; index <= Collection.Count - 1; index++) {
            SBX509.TElX509Certificate cert = Collection._3ic(index).NativeCertificate;

            if (Signer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber &&
             SBBufferUtils.__Global.CompareContent(Signer.SerialNumber, cert.SerialNumber) &&
             SBRDN.__Global.CompareRDN(Signer.Issuer, cert.IssuerRDN) ||
             Signer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itSubjectKeyIdentifier &&
             (2 & cert.Extensions.Included) == 2 &&
             SBBufferUtils.__Global.CompareContent(Signer.SubjectKeyIdentifier, cert.Extensions.SubjectKeyIdentifier.KeyIdentifier)) {
              found = true;
              break;
            }
        }
        return found;
    }

    /// <summary>
    /// Maps signature validity ordinals: 0 to 0, 1 to 2, 2 to 3, and 3 or any other ordinal to 4.
    /// Only ordinal 0 yields 0, the one result that leaves AllValid true.
    /// </summary>
    protected internal int ConvertSignatureValidity(SBPKICommon.TSBCMSSignatureValidity Validity) {
        int result;
        SBPKICommon.TSBCMSSignatureValidity value = Validity;

        switch ((Int32)value) {
          case 0:
            result = 0;
            break;

          case 1:
            result = 2;
            break;

          case 2:
            result = 3;
            break;

          case 3:
            result = 4;
            break;

          default:
            result = 4;
            break;
        }

        return result;
    }

    /// <summary>
    /// Maps advanced validity ordinals. 0 gives 0; 1, 6, 7, 8, 13 and 15 give 2; 2 gives 3; 3, 9,
    /// 10, 11 and 14 give 1; every other ordinal, including 4, 5 and 12, gives 4. Example: ordinal
    /// 10 falls in the 9 to 11 group and yields 1.
    /// </summary>
    protected internal int ConvertAdvancedSignatureValidity(SBPKICommon.TSBCMSAdvancedSignatureValidity Validity) {
        int result;
        SBPKICommon.TSBCMSAdvancedSignatureValidity value = Validity;

        switch ((Int32)value) {
          case 0:
            result = 0;
            break;

          case 1:
            result = 2;
            break;

          case 2:
            result = 3;
            break;

          case 3:
            result = 1;
            break;

          case 6:
          case 7:
          case 8:
            result = 2;
            break;

          case 9:
          case 10:
          case 11:
            result = 1;
            break;

          case 13:
          case 15:
            result = 2;
            break;

          case 14:
            result = 1;
            break;

          default:
            result = 4;
            break;
        }

        return result;
    }

    /// <summary>
    /// Maps 0 to 0 and 1 to 2; ordinal 2 and any unknown ordinal give 3.
    /// </summary>
    protected internal int ConvertChainValidity(SBCAdES.TSBCAdESSignatureValidity Validity) {
        int result;
        SBCAdES.TSBCAdESSignatureValidity value = Validity;

        switch ((Int32)value) {
          case 0:
            result = 0;
            break;

          case 1:
            result = 2;
            break;

          case 2:
            result = 3;
            break;

          default:
            result = 3;
            break;
        }

        return result;
    }

    /// <summary>
    /// Ordinals 1, 2 and 3 pass through unchanged, while 0 and any unknown ordinal give 0.
    /// </summary>
    protected internal int ConvertSignatureScope(SBCAdES.TSBCAdESSignatureType SigType) {
        int result;
        SBCAdES.TSBCAdESSignatureType value = SigType;

        switch ((Int32)value) {
          case 1:
            result = 1;
            break;

          case 2:
            result = 2;
            break;

          case 3:
            result = 3;
            break;

          default:
            result = 0;
            break;
        }

        return result;
    }

    /// <summary>
    /// Gives the processor the trusted certificates and attaches the six before/after handlers.
    /// Each handler is removed before it is added, so a repeated call on the same processor leaves
    /// one subscription each rather than two.
    /// </summary>
    protected internal void PrepareProcessorStageOne(SBCAdES.TElCAdESSignatureProcessor Processor) {
        State._w7();

        Processor.TrustedCertificates = State.NativeTrustedCertificates;

        Processor.OnBeforeSignatureValidate -= new SBCAdES.TSBCAdESBeforeSignatureValidateEvent(tsbCAdESBeforeSignatureValidateEventCallback);
        Processor.OnAfterSignatureValidate -= new SBCAdES.TSBCAdESAfterSignatureValidateEvent(tsbCAdESAfterSignatureValidateEventCallback);
        Processor.OnBeforeChainValidate -= new SBCAdES.TSBCAdESBeforeChainValidateEvent(tsbCAdESBeforeChainValidateEventCallback);
        Processor.OnAfterChainValidate -= new SBCAdES.TSBCAdESAfterChainValidateEvent(tsbCAdESAfterChainValidateEventCallback);
        Processor.OnBeforeTimestampValidate -= new SBCAdES.TSBCAdESBeforeTimestampValidateEvent(tsbCAdESBeforeTimestampValidateEventCallback);
        Processor.OnAfterTimestampValidate -= new SBCAdES.TSBCAdESAfterTimestampValidateEvent(tsbCAdESAfterTimestampValidateEventCallback);

        Processor.OnBeforeSignatureValidate += new SBCAdES.TSBCAdESBeforeSignatureValidateEvent(tsbCAdESBeforeSignatureValidateEventCallback);
        Processor.OnAfterSignatureValidate += new SBCAdES.TSBCAdESAfterSignatureValidateEvent(tsbCAdESAfterSignatureValidateEventCallback);
        Processor.OnBeforeChainValidate += new SBCAdES.TSBCAdESBeforeChainValidateEvent(tsbCAdESBeforeChainValidateEventCallback);
        Processor.OnAfterChainValidate += new SBCAdES.TSBCAdESAfterChainValidateEvent(tsbCAdESAfterChainValidateEventCallback);
        Processor.OnBeforeTimestampValidate += new SBCAdES.TSBCAdESBeforeTimestampValidateEvent(tsbCAdESBeforeTimestampValidateEventCallback);
        Processor.OnAfterTimestampValidate += new SBCAdES.TSBCAdESAfterTimestampValidateEvent(tsbCAdESAfterTimestampValidateEventCallback);

        State._yaB();
    }

    /// <summary>
    /// Runs from the before-signature handler. It copies the component settings onto the processor
    /// and loads the validation elements of the signature's own message into State's known stores.
    /// It then attaches the four result handlers, removing each before adding it.
    /// </summary>
    protected internal void PrepareProcessorStageTwo(SBCAdES.TElCAdESSignatureProcessor Processor, SBCMS.TElCMSSignature Signature, bool ValidateChain) {
        int index = default;

        // Complete chain validation is forced only when the host also chose to validate the chain.
        Processor.ForceCompleteChainValidation = State._Cm && ValidateChain;
        Processor.IgnoreChainValidationErrors = State._fdc;
        Processor.DeepTimestampValidation = DeepTimestampCheck;
        Processor.DeepCountersignatureValidation = DeepCountersignatureCheck;
        Processor.AllowPartialValidationInfo = AllowPartialValidationInfo;
        Processor.SkipValidationTimestampedSignatures = SkipTimestampedSignatures;
        Processor.ReportInvalidTimestamps = ReportInvalidTimestamps;
        Processor.AddReferenceToSigningCert = AddSigningCertReference;
        Processor.AddReferencesToIrrevocableCerts = AddIrrevocableCertReferences;
        Processor.AddReferencesToAllUsedCertsAndRevInfo = AddAllUsedCertReferences;
        Processor.UseArchivalTimestampV3 = UseArchivalTimestampV3;

        // A State._ZB value of 0 turns off revocation checks, and any other value turns them on.
        Processor.PerformRevocationCheck = !(State._ZB == 0);
        Processor.OfflineMode = State._boA;
        Processor.GracePeriod = State._tOA;

        // An empty ValidationMoment leaves the processor's own validation moment unchanged.
        if (ValidationMoment != SBDateUtils.__Global.EmptyDateTime())
          Processor.ValidationMoment = ValidationMoment;

        State._w7();

        SBLists.ArrayList ocsps = new SBLists.ArrayList();
        try {
            // Elements come from the message that owns this signature and are added into State's
            // known stores. As in RunVerification, a list item that is not an OCSP response is
            // added as null.
            Signature.GetSignedCMSMessage().ExtractAllValidationElements(State.NativeKnownCertificates, State.NativeKnownCRLs, ocsps);
            for (index = 0; index <= ocsps.Count - 1; index++) State.NativeKnownOCSPs.Add(ocsps[index] as SBOCSPClient.TElOCSPResponse);
        } finally { object temp = ocsps; ErrorUtils._0RA(ref temp); ocsps = (SBLists.ArrayList)temp; }

        // The trusted certificates are assigned again after the known stores have been refreshed.
        Processor.TrustedCertificates = State.NativeTrustedCertificates;

        Processor.OnCertValidatorPrepared -= new SBCAdES.TSBCAdESCertValidatorPreparedEvent(tsbCAdESCertValidatorPreparedEventCallback);
        Processor.OnCertValidatorFinished -= new SBCAdES.TSBCAdESCertValidatorFinishedEvent(tsbCAdESCertValidatorFinishedEventCallback);
        Processor.OnTimestampValidationResult -= new SBCAdES.TSBCAdESTimestampValidationResultEvent(tsbCAdESTimestampValidationResultEventCallback);
        Processor.OnSignatureValidationResult -= new SBCAdES.TSBCAdESSignatureValidationResultEvent(tsbCAdESSignatureValidationResultEventCallback);

        Processor.OnCertValidatorPrepared += new SBCAdES.TSBCAdESCertValidatorPreparedEvent(tsbCAdESCertValidatorPreparedEventCallback);
        Processor.OnCertValidatorFinished += new SBCAdES.TSBCAdESCertValidatorFinishedEvent(tsbCAdESCertValidatorFinishedEventCallback);
        Processor.OnTimestampValidationResult += new SBCAdES.TSBCAdESTimestampValidationResultEvent(tsbCAdESTimestampValidationResultEventCallback);
        Processor.OnSignatureValidationResult += new SBCAdES.TSBCAdESSignatureValidationResultEvent(tsbCAdESSignatureValidationResultEventCallback);

        State._yaB();
    }

    /// <summary>
    /// Finds the signer's certificate, first among the certificates taken from the current message
    /// and then through State._HHb when that is set. Returns null when neither finds a match. Any
    /// issuer type other than issuer-and-serial is looked up by subject key identifier.
    /// </summary>
    protected internal SBX509.TElX509Certificate LookupSigningCertificate(SBPKCS7Utils.TElPKCS7Issuer Signer) {
        SBCustomCertStorage.TElCertificateLookup lookup;
        int index;

        SBX509.TElX509Certificate cert = null;

        lookup = new SBCustomCertStorage.TElCertificateLookup(null); try {

        if (Signer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber) {
          lookup.SerialNumber = Signer.SerialNumber;
          lookup.IssuerRDN.Assign(Signer.Issuer);
          lookup.Options = 3;
          lookup.Criteria = 1025;
        }
        else {
          lookup.SubjectKeyIdentifier = Signer.SubjectKeyIdentifier;
          lookup.Criteria = 128;
        }

        index = FAllCerts.FindFirst(lookup);
        if (index >= 0)
          cert = FAllCerts[index];

        // The fallback runs only when the message's own certificates held no match.
        if ((cert == null) && !(State._HHb == null)) {
          index = State._HHb.GetCertificateIndex(Signer);
          if (index >= 0)
            cert = State._HHb._3ic(index).NativeCertificate;
        } }  finally { object temp = lookup; ErrorUtils._0RA(ref temp); lookup = (SBCustomCertStorage.TElCertificateLookup)temp; }

        return cert;
    }

    /// <summary>
    /// Every proceed flag that a host clears ends up here. RunVerification catches this exception
    /// type and returns normally.
    /// </summary>
    protected internal void CancelByUser() {
      throw new CancellationException(1048582, "Cancelled by user");
    }

    /// <summary>
    /// These Raise methods forward TLS and chain-building notifications, wired in the constructor,
    /// to the host. Each does nothing when there is no event sink.
    /// </summary>
    protected internal void RaiseTlsCertValidate(string serverHost, string serverIP, bool[] accept) {
      if (!(EventSink == null))
        EventSink.FireTLSCertValidate(serverHost, serverIP, accept);
    }

    protected internal void RaiseChainElementNeeded(int kind, string certRdn, string caCertRdn) {
      if (!(EventSink == null))
        EventSink.FireChainElementNeeded(kind, certRdn, caCertRdn);
    }

    /// <summary>
    /// The action array is handed through, so whatever the host writes into it reaches the code
    /// that raised the notification.
    /// </summary>
    protected internal void RaiseChainElementDownload(int kind, string certRdn, string caCertRdn, string location, int[] action) {
      if (!(EventSink == null))
        EventSink.FireChainElementDownload(kind, certRdn, caCertRdn, location, action);
    }

    protected internal void RaiseChainValidationProgress(string eventKind, string certRdn, string caCertRdn, int[] action) {
      if (!(EventSink == null))
        EventSink.FireChainValidationProgress(eventKind, certRdn, caCertRdn, action);
    }

    protected internal void RaiseError(int errorCode, string description) {
      if (!(EventSink == null))
        EventSink.FireError(errorCode, description);
    }

    /// <summary>
    /// Reports a timestamp's final result. It returns early for a timestamp without signatures,
    /// because CopyTimestampDetails reads Timestamp[0]. The boolean SignatureValid is expressed
    /// through the csvValid or csvInvalid conversion.
    /// </summary>
    protected internal void tsbCAdESTimestampValidationResultEventCallback(object Sender, SBCMS.TElCMSTimestamp Timestamp, bool LastTspInList, bool SignatureValid, SBX509.TSBCertificateValidity ChainValidity, int ChainReason) {
        CAdESVerifier self = this;
        if (!(EventSink == null)) {
          if (Timestamp.SignatureCount <= 0)
            return;

          self.CopyTimestampDetails(Timestamp);

          int validity;
          if (SignatureValid)
            validity = self.ConvertSignatureValidity(SBPKICommon.TSBCMSSignatureValidity.csvValid);
          else
            validity = self.ConvertSignatureValidity(SBPKICommon.TSBCMSSignatureValidity.csvInvalid);

          bool[] proceed = ErrorUtils._TxB(true);

          EventSink.FireTimestampProcessed(validity, AlgorithmMapper.ConvertCertificateValidity(ChainValidity), AlgorithmMapper._Tib(ChainReason), LastTspInList, proceed);
          if (!ErrorUtils._g1A(proceed))
            self.CancelByUser();
        }
    }

    /// <summary>
    /// Reports a signature's final result. ReportSigner and the timestamp callbacks overwrite the
    /// shared fields, so this rebuilds SigningCert and SignatureInfo for this signature and loads
    /// its newest timestamp into CurrentTimestampRef. It then fires FireSignatureProcessed; a
    /// cleared proceed flag cancels.
    /// </summary>
    protected internal void tsbCAdESSignatureValidationResultEventCallback(object Sender, SBCMS.TElCMSSignature Signature, SBCAdES.TSBCAdESSignatureType SignatureType, bool LastSigInList, bool SignatureValid, SBX509.TSBCertificateValidity ChainValidity, int ChainReason) {
        CAdESVerifier self = this;
        if (!(EventSink == null)) {
          SBX509.TElX509Certificate cert = default;

          bool[] proceed = default;
          int validity;

          if (SignatureValid)
            validity = self.ConvertSignatureValidity(SBPKICommon.TSBCMSSignatureValidity.csvValid);
          else
            validity = self.ConvertSignatureValidity(SBPKICommon.TSBCMSSignatureValidity.csvInvalid);
          object temp;

          temp = SigningCert; ErrorUtils._0RA(ref temp); SigningCert = (CertificateInfo)temp;
          temp = TimestampCert; ErrorUtils._0RA(ref temp); TimestampCert = (CertificateInfo)temp;

          cert = self.LookupSigningCertificate(Signature.Signer);
          if (cert != null) {
            SigningCert = new CertificateInfo();
            cert.Clone(SigningCert.NativeCertificate, false);
          }

          self.CopySignatureDetails(Signature, SignatureType, Sender as SBCAdES.TElCAdESSignatureProcessor, cert);

          // Only the newest timestamp, at index TimestampCount - 1, is reported. With 3 timestamps
          // that is index 2.
          if (!(Signature.TimestampCount <= 0))
            self.CopyTimestampDetails(Signature.get_Timestamps(Signature.TimestampCount - 1));

          // For a main signature, Tag and Realm take the processor's last archival time and
          // earliest validated signing time as text. Sender is cast with as for these reads.
          if (SignatureType == SBCAdES.TSBCAdESSignatureType.cstMain) {
            SignatureInfo.Tag = ErrorUtils._KrA((Sender as SBCAdES.TElCAdESSignatureProcessor).LastArchivalTime);
            SignatureInfo.Realm = ErrorUtils._KrA((Sender as SBCAdES.TElCAdESSignatureProcessor).EarliestValidatedSigningTime);
          }

          if (SignatureType == SBCAdES.TSBCAdESSignatureType.cstMain)
            LastSigInList = IsLastSignature;

          proceed = ErrorUtils._TxB(true);

          EventSink.FireSignatureProcessed(validity, AlgorithmMapper.ConvertCertificateValidity(ChainValidity), AlgorithmMapper._Tib(ChainReason), LastSigInList, proceed);
          if (!ErrorUtils._g1A(proceed))
            self.CancelByUser();
        }
    }

    /// <summary>
    /// Turns the mode returned by ReportSigner into the processor's ref flags. It then runs stage
    /// two with the chain decision, so ForceCompleteChainValidation follows the host's choice.
    /// Example: cvoValidateChain sets ValidateSignature false and ValidateChain true.
    /// </summary>
    protected internal void tsbCAdESBeforeSignatureValidateEventCallback(object Sender, SBCMS.TElCMSSignature Signature, SBCAdES.TSBCAdESSignatureType SignatureType, bool LastSigInList, bool CertFound, ref bool ValidateSignature, ref bool ValidateChain) {
        CAdESVerifier self = this;
        SignatureValidationMode mode;

        mode = self.ReportSigner(Signature, SignatureType, Sender as SBCAdES.TElCAdESSignatureProcessor, LastSigInList);

        switch (mode) {
          case SignatureValidationMode.cvoValidateSignature:
          case SignatureValidationMode.cvoValidateSignatureAndChain:
            ValidateSignature = true;
            break;

          default:
            ValidateSignature = false;
            break;
        }

        switch (mode) {
          case SignatureValidationMode.cvoValidateChain:
          case SignatureValidationMode.cvoValidateSignatureAndChain:
            ValidateChain = true;
            break;

          default:
            ValidateChain = false;
            break;
        }

        self.PrepareProcessorStageTwo(Sender as SBCAdES.TElCAdESSignatureProcessor, Signature, ValidateChain);
    }

    /// <summary>
    /// Any nonzero converted result clears AllValid, and nothing in a run sets it back to true.
    /// </summary>
    protected internal void tsbCAdESAfterSignatureValidateEventCallback(object Sender, SBCMS.TElCMSSignature Signature, SBCAdES.TSBCAdESSignatureType SignatureType, bool LastSigInList, SBPKICommon.TSBCMSSignatureValidity ValidationResult) {
        CAdESVerifier self = this;
        self.ReportSignatureValidity(Signature, ValidationResult);

        if (SignatureInfo.Revision != 0)
          AllValid = false;
    }

    /// <summary>
    /// Applies ValidationMoment again just before the chain is validated, whenever it differs from
    /// ErrorUtils._CV().
    /// </summary>
    protected internal void tsbCAdESBeforeChainValidateEventCallback(object Sender, SBCMS.TElCMSSignature Signature, SBCAdES.TSBCAdESSignatureType SignatureType, bool LastSigInList, SBX509.TElX509Certificate Cert) {
        if (ValidationMoment != ErrorUtils._CV())
          (Sender as SBCAdES.TElCAdESSignatureProcessor).ValidationMoment = ValidationMoment;
    }

    protected internal void tsbCAdESAfterChainValidateEventCallback(object Sender, SBCMS.TElCMSSignature Signature, SBCAdES.TSBCAdESSignatureType SignatureType, bool LastSigInList, SBX509.TElX509Certificate Cert, SBX509.TSBCertificateValidity ChainValidity, int ChainReason) {
        CAdESVerifier self = this;
        self.ReportChainValidity(Signature, Cert, ChainValidity, ChainReason);
    }

    /// <summary>
    /// Resets CurrentTimestampRef and TimestampCert for the timestamp about to be checked, then
    /// lets the host adjust the processor's choices through FireTimestampFound. Unlike
    /// ReportSigner, the flags start from the processor's incoming values, and without a sink they
    /// are left as they came.
    /// </summary>
    protected internal void tsbCAdESBeforeTimestampValidateEventCallback(object Sender, SBCMS.TElCMSSignature Signature, SBCMS.TElCMSTimestamp Timestamp, bool LastTspInList, ref bool ValidateSignature, ref bool ValidateChain) {
        CAdESVerifier self = this;

        string issuer;

        byte[] serialNumber, keyIdentifier;

        SBX509.TElX509Certificate cert = default;

        bool[] signatureFlag, chainFlag;

        object temp = TimestampCert; ErrorUtils._0RA(ref temp); TimestampCert = (CertificateInfo)temp;

        CurrentTimestampRef.Reset();

        CurrentTimestampRef.AssignTSPInfo(Timestamp.Info);
        CurrentTimestampRef.TimestampType = AlgorithmMapper.ConvertTimestampType(Timestamp.TimestampType);

        // These defaults stand when the timestamp holds no signature: an empty issuer, identifiers
        // from ErrorUtils._G3b, and a reported certFound of false.
        cert = null;
        issuer = "";
        serialNumber = ErrorUtils._G3b();
        keyIdentifier = ErrorUtils._G3b();
        if (!(Timestamp.SignatureCount <= 0)) {
            cert = self.LookupSigningCertificate(Timestamp[0].Signer);
            if (cert != null) {
                TimestampCert = new CertificateInfo();
                cert.Clone(TimestampCert.NativeCertificate, false);
            }

            issuer = Timestamp[0].Signer.Issuer.SaveToDNString();
            serialNumber = Timestamp[0].Signer.SerialNumber;
            keyIdentifier = Timestamp[0].Signer.SubjectKeyIdentifier;
        }

        if (!(EventSink == null)) {
          signatureFlag = ErrorUtils._TxB(ValidateSignature);
          chainFlag = ErrorUtils._TxB(ValidateChain);
          EventSink.FireTimestampFound(CurrentTimestampRef.TimestampType, CurrentTimestampRef.Time, issuer, serialNumber, keyIdentifier, !(cert == null), LastTspInList, signatureFlag, chainFlag);
          ValidateSignature = ErrorUtils._g1A(signatureFlag);
          ValidateChain = ErrorUtils._g1A(chainFlag);
        }
    }

    /// <summary>
    /// Reports a timestamp's pass or fail through the same conversion as the other callbacks, then
    /// lets the host cancel.
    /// </summary>
    protected internal void tsbCAdESAfterTimestampValidateEventCallback(object Sender, SBCMS.TElCMSSignature Signature, SBCMS.TElCMSTimestamp Timestamp, bool LastTspInList, bool Valid) {
        CAdESVerifier self = this;
        if (!(EventSink == null)) {
          int validity;
          if (Valid)
            validity = self.ConvertSignatureValidity(SBPKICommon.TSBCMSSignatureValidity.csvValid);
          else
            validity = self.ConvertSignatureValidity(SBPKICommon.TSBCMSSignatureValidity.csvInvalid);
          bool[] proceed = ErrorUtils._TxB(true);

          EventSink.FireTimestampValidated(validity, proceed);
          if (!ErrorUtils._g1A(proceed))
            self.CancelByUser();
        }
    }

    /// <summary>
    /// Plain accessors over the fields. The setters store values without checking them, so a
    /// conflict between path, stream and bytes surfaces only when a Verify method runs.
    /// </summary>
    public string GetInputFilePath() {string r;r=InputFilePath;return r;
    }

    public void SetInputFilePath(string value) {InputFilePath=value;
    }

    public string GetOutputFilePath() {string r;r=OutputFilePath;return r;
    }

    public void SetOutputFilePath(string value) {OutputFilePath=value;
    }

    public string GetDataFilePath() {string r;r=DataFilePath;return r;
    }

    public void SetDataFilePath(string value) {DataFilePath=value;
    }

    public Stream GetInputStream() {Stream r;r=InputStreamRef;return r;
    }

    public void SetInputStream(Stream value) {InputStreamRef=value;
    }

    public Stream GetOutputStream() {Stream r;r=OutputStreamRef;return r;
    }

    public void SetOutputStream(Stream value) {OutputStreamRef=value;
    }

    public Stream GetDataStream() {Stream r;r=DataStreamRef;return r;
    }

    public void SetDataStream(Stream value) {DataStreamRef=value;
    }

    public byte[] GetInputBytes() {byte[] r;r=InputBytesRef;return r;
    }

    /// <summary>
    /// Incoming byte arrays pass through ErrorUtils._3oB before being stored.
    /// </summary>
    public void SetInputBytes(byte[] value) {InputBytesRef = ErrorUtils._3oB(value);
    }

    public byte[] GetOutputBytes() {byte[] r;r=OutputData;return r;
    }

    public byte[] GetDataBytes() {byte[] r;r=DataContent;return r;
    }

    public void SetDataBytes(byte[] value) {DataContent = ErrorUtils._3oB(value);
    }

    public TimestampInfo GetCurrentTimestamp() {return CurrentTimestampRef;
    }

    public bool GetAllValid() {bool r;r=AllValid;return r;
    }

    public CertificateCollection GetCertStore() {return CertStoreRef;
    }

    public ChainSettings GetCrlStore() {return CrlStoreRef;
    }

    public CipherNode GetOcspStore() {return OcspStoreRef;
    }

    public CertificateInfo GetSigningCertificate() {return SigningCert;
    }

    public CertificateInfo GetTimestampCertificate() {return TimestampCert;
    }

    public SignatureAttributeList GetSignedAttributes() {return SignedAttrs;
    }

    public SignatureAttributeList GetUnsignedAttributes() {return UnsignedAttrs;
    }

    /// <summary>
    /// The text form is ValidationMoment through ErrorUtils._KrA, and the setter parses text back
    /// with ErrorUtils._emA.
    /// </summary>
    public string GetValidationTimeString() {string r;r=ErrorUtils._KrA(ValidationMoment);return r;
    }

    public void SetValidationTimeString(string value) {ValidationMoment = ErrorUtils._emA(value);
    }

    public string GetCustomTag() {string r;r=CustomTag;return r;
    }

    public void SetCustomTag(string value) {CustomTag=value;
    }

    public bool GetContentIsHash() {bool r;r=ContentIsHash;return r;
    }

    public void SetContentIsHash(bool value) {ContentIsHash=value;
    }

    public SessionSettings GetSignatureInfo() {return SignatureInfo;
    }

    /// <summary>
    /// Names are compared with ErrorUtils._akc, and unmatched names go to the base class. The
    /// per-signature entries read SignatureInfo, so they reflect the most recently reported
    /// signature.
    /// </summary>
    protected internal override string GetSetting(string name) {
        string result;
        if (ErrorUtils._akc(name, "ContentType"))
          result = GetFactory()._wQA(SignatureInfo.Location);
        else if (ErrorUtils._akc(name, "PolicyUNOrganization"))
          result = GetFactory()._wQA(SignatureInfo.Scope);
        else if (ErrorUtils._akc(name, "PolicyUNNumbers"))
          result = GetFactory()._QwA(SignatureInfo.Codes);
        else if (ErrorUtils._akc(name, "PolicyExplicitText"))
          result = GetFactory()._wQA(SignatureInfo.Notes);
        else if (ErrorUtils._akc(name, "TempPath"))
          result = GetFactory()._wQA(TempPath);
        else if (ErrorUtils._akc(name, "PSSUsed"))
          result = GetFactory()._rsB(SignatureInfo.IsHidden);
        else
          result = base.GetSetting(name);
        return result;
    }

    /// <summary>
    /// PSSUsed has no branch here, so setting it falls through to the base class. The values
    /// written into SignatureInfo are overwritten by the next CopySignatureDetails.
    /// </summary>
    protected internal override void SetSetting(string name, string value) {
        if (ErrorUtils._akc(name, "ContentType"))
          SignatureInfo.Location = GetFactory()._2wb(value);
        else if (ErrorUtils._akc(name, "PolicyUNOrganization"))
          SignatureInfo.Scope = GetFactory()._2wb(value);
        else if (ErrorUtils._akc(name, "PolicyUNNumbers"))
          SignatureInfo.Codes = GetFactory()._t8(value, new int[0]);
        else if (ErrorUtils._akc(name, "PolicyExplicitText"))
          SignatureInfo.Notes = GetFactory()._2wb(value);
        else if (ErrorUtils._akc(name, "TempPath"))
          TempPath = GetFactory()._2wb(value);
        else
          base.SetSetting(name, value);
    }

    /// <summary>
    /// TLS handshake callbacks arriving from either State or State._WzB. The abort array is passed
    /// through so the host's answer reaches the caller.
    /// </summary>
    protected internal override void OnBoolArrayOption(string host, bool[] abort) {
        if (!(EventSink == null))
          EventSink.FireTLSHandshake(host, abort);
    }

    protected internal override void OnBinaryOption(string host, string version, string cipherSuite, byte[] connectionId, bool[] abort) {
        if (!(EventSink == null))
          EventSink.FireTLSEstablished(host, version, cipherSuite, connectionId, abort);
    }

    protected internal override void OnStringOption(string host) {
        if (!(EventSink == null))
          EventSink.FireTLSShutdown(host);
    }

    /// <summary>
    /// After the host has seen the certificate request, each certificate in State._BOA is added to
    /// State._WzB.ClientChain. This also happens when there is no event sink.
    /// </summary>
    protected internal override void OnStringPairOption(string host, string pbAuthorities) {
        if (!(EventSink == null))
          EventSink.FireTLSCertNeeded(host, pbAuthorities);

        for (int index = 0; index <= State._BOA.Count - 1; index++)
            State._WzB.ClientChain.Add(State._BOA[index].NativeCertificate, true);
    }

    /// <summary>
    /// The container becomes the event sink only if it implements ISignatureChainEvents2. The State
    /// and State._WzB notifications are wired to the forwarding methods, so TLS and chain events
    /// from both routes reach the host through the same EventSink calls.
    /// </summary>
    public CAdESVerifier(object container, object component) : base(container, component) {
      if (container is ISignatureChainEvents2)
        EventSink = (ISignatureChainEvents2)container;

      InputFilePath = "";
      OutputFilePath = "";
      DataFilePath = "";
      InputStreamRef = null;
      OutputStreamRef = null;
      DataStreamRef = null;
      TempPath = "";
      ContentIsHash = false;

      // The working and public stores are created once and reused across runs. RunVerification
      // clears the three working stores at the start of each run.
      FAllCerts = new SBCustomCertStorage.TElMemoryCertStorage();
      FAllCRLs = new SBCRLStorage.TElMemoryCRLStorage();
      FAllOCSPs = new SBOCSPStorage.TElOCSPResponseStorage();
      CertStoreRef = new CertificateCollection();
      CrlStoreRef = new ChainSettings();
      OcspStoreRef = new CipherNode();
      SigningCert = null;
      TimestampCert = null;
      CurrentTimestampRef = new TimestampInfo();
      AllValid = false;
      SignedAttrs = new SignatureAttributeList();
      UnsignedAttrs = new SignatureAttributeList();
      CustomTag = "";
      IsLastSignature = false;

      State._0Gb += RaiseTlsCertValidate;
      State._Bbc += OnBoolArrayOption;
      State._WYB += OnBinaryOption;
      State._iXc += OnStringOption;
      State._H3B += OnStringPairOption;
      State._WzB._rs += RaiseChainElementNeeded;
      State._WzB._JGc += RaiseChainElementDownload;
      State._WzB._gqc += RaiseChainValidationProgress;
      State._WzB._9j += RaiseError;
      State._WzB._0oc += OnBoolArrayOption;
      State._WzB._nRc += OnBinaryOption;
      State._WzB._0Yb += OnStringOption;
      State._WzB._UXB += OnStringPairOption;

      SignatureInfo = new SessionSettings();

      ComponentRegistry._vlc()._TMB();
    }

    /// <summary>
    /// Passes every owned object through ErrorUtils._0RA and stores the returned reference, then
    /// lets the base class finish last.
    /// </summary>
    public override void ReleaseResources() {
      object temp = CurrentTimestampRef; ErrorUtils._0RA(ref temp); CurrentTimestampRef = (TimestampInfo)temp;
      temp = FAllCerts; ErrorUtils._0RA(ref temp); FAllCerts = (SBCustomCertStorage.TElMemoryCertStorage)temp;
      temp = FAllCRLs; ErrorUtils._0RA(ref temp); FAllCRLs = (SBCRLStorage.TElMemoryCRLStorage)temp;
      temp = FAllOCSPs; ErrorUtils._0RA(ref temp); FAllOCSPs = (SBOCSPStorage.TElOCSPResponseStorage)temp;
      temp = CertStoreRef; ErrorUtils._0RA(ref temp); CertStoreRef = (CertificateCollection)temp;
      temp = CrlStoreRef; ErrorUtils._0RA(ref temp); CrlStoreRef = (ChainSettings)temp;
      temp = OcspStoreRef; ErrorUtils._0RA(ref temp); OcspStoreRef = (CipherNode)temp;
      temp = SigningCert; ErrorUtils._0RA(ref temp); SigningCert = (CertificateInfo)temp;
      temp = TimestampCert; ErrorUtils._0RA(ref temp); TimestampCert = (CertificateInfo)temp;
      temp = SignedAttrs; ErrorUtils._0RA(ref temp); SignedAttrs = (SignatureAttributeList)temp;
      temp = UnsignedAttrs; ErrorUtils._0RA(ref temp); UnsignedAttrs = (SignatureAttributeList)temp;
      temp = SignatureInfo; ErrorUtils._0RA(ref temp); SignatureInfo = (SessionSettings)temp;
      base.ReleaseResources();
    }

    /// <summary>
    /// Embedded-content verification, which also writes the signed content out.
    /// </summary>
    [ActionAttribute("Verify")]
    public void Verify() {
      CAdESVerifier self = this;
      self.RunVerification(false);
    }

    /// <summary>
    /// Detached verification, which needs the signed data supplied separately and writes nothing
    /// out.
    /// </summary>
    [ActionAttribute("VerifyDetached")]
    public void VerifyDetached() {
      CAdESVerifier self = this;
      self.RunVerification(true);
    }

    /// <summary>
    /// Public properties delegate to the Get and Set methods above.
    /// </summary>
    public string InputFileName {
      get { CAdESVerifier self = this; return self.GetInputFilePath(); }
      set { CAdESVerifier self = this; self.SetInputFilePath(value); }
    }

    public string OutputFileName {
      get { CAdESVerifier self = this; return self.GetOutputFilePath(); }
      set { CAdESVerifier self = this; self.SetOutputFilePath(value); }
    }

    public string DataFileName {
      get { CAdESVerifier self = this; return self.GetDataFilePath(); }
      set { CAdESVerifier self = this; self.SetDataFilePath(value); }
    }

    public Stream InputStream {
      get { CAdESVerifier self = this; return self.GetInputStream(); }
      set { CAdESVerifier self = this; self.SetInputStream(value); }
    }

    public Stream OutputStream {
      get { CAdESVerifier self = this; return self.GetOutputStream(); }
      set { CAdESVerifier self = this; self.SetOutputStream(value); }
    }

    public Stream DataStream {
      get { CAdESVerifier self = this; return self.GetDataStream(); }
      set { CAdESVerifier self = this; self.SetDataStream(value); }
    }

    public byte[] InputBytes {
      get { CAdESVerifier self = this; return self.GetInputBytes(); }
      set { CAdESVerifier self = this; self.SetInputBytes(value); }
    }

    /// <summary>
    /// Read-only. Verify fills it only when neither an output file nor an output stream is set.
    /// </summary>
    public byte[] OutputBytes {
      get { CAdESVerifier self = this; return self.GetOutputBytes(); }
    }

    public byte[] DataBytes {
      get { CAdESVerifier self = this; return self.GetDataBytes(); }
      set { CAdESVerifier self = this; self.SetDataBytes(value); }
    }

    public string ValidationTimeString {
      get { CAdESVerifier self = this; return self.GetValidationTimeString(); }
      set { CAdESVerifier self = this; self.SetValidationTimeString(value); }
    }

    /// <summary>
    /// The stores are created in the constructor and refilled by each run, and no setters are
    /// offered.
    /// </summary>
    public CertificateCollection CertificateStore {
      get { CAdESVerifier self = this; return self.GetCertStore(); }
    }

    public ChainSettings CrlStore {
      get { CAdESVerifier self = this; return self.GetCrlStore(); }
    }

    public CipherNode OcspStore {
      get { CAdESVerifier self = this; return self.GetOcspStore(); }
    }

    public CertificateInfo SigningCertificate {
      get { CAdESVerifier self = this; return self.GetSigningCertificate(); }
    }

    public TimestampInfo CurrentTimestamp {
      get { CAdESVerifier self = this; return self.GetCurrentTimestamp(); }
    }

    public CertificateInfo TimestampCertificate {
      get { CAdESVerifier self = this; return self.GetTimestampCertificate(); }
    }

    public SignatureAttributeList SignedAttributes {
      get { CAdESVerifier self = this; return self.GetSignedAttributes(); }
    }

    public SignatureAttributeList UnsignedAttributes {
      get { CAdESVerifier self = this; return self.GetUnsignedAttributes(); }
    }

    /// <summary>
    /// Returns the shared VerifierFactory, whose conversion helpers GetSetting and SetSetting call.
    /// </summary>
    public override ComponentHost.ValueConverter GetFactory() {return VerifierFactory.Instance11;
    }

    /// <summary>
    /// Its single instance is built in the static constructor. CreateInstance passes AOwner as the
    /// container, so an owner that implements ISignatureChainEvents2 becomes the event sink.
    /// </summary>
    public class VerifierFactory : CadesSignerSettings.SettingsFactory {
        public static readonly CAdESVerifier.VerifierFactory Instance11;

        protected internal VerifierFactory() {}
        static VerifierFactory() {
            Instance11 = new CAdESVerifier.VerifierFactory();
        }

        public override Type GetManagedType() {
            return typeof(CAdESVerifier);
        }

        public override object CreateInstance(object AOwner, object AEvents) {
            return new CAdESVerifier(AOwner, AEvents);
        }
    }
}
}
