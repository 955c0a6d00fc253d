/*
 * Holds the state of a signature-processing component and wires it to the native certificate, CRL,
 * OCSP, TLS and timestamp classes from the SB* namespaces. User-facing stores (the Main/Ref pairs)
 * are copied into native TEl storages, through CopyStoresToNative and ApplyCertValidatorSettings,
 * before a native validator uses them. HTTPS and TSP client callbacks report TLS and timestamp
 * events through virtual Notify methods to an optional EventListener, and the listener's answers
 * come back in one-element arrays. Certificates, CRLs and OCSP responses embedded in a document
 * are kept once each in shared lists, and signature and timestamp entries refer to them by index.
 * SelectInfo then narrows the public Active and Chain views to one entity. The constructor and
 * Initialize both end in ResetState, which clears the lists and restores the defaults.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

using SBUtils;
using SBX509;
using SBCustomCertStorage;
using SBCRL;
using SBCRLStorage;
using SBOCSPClient;
using SBOCSPStorage;
using SBSimpleSSL;
using SBSSLClient;
using SBHTTPSClient;
using SBCertValidator;
using SBTSPClient;
using SBPKCS7Utils;
using SBStringList;

namespace App.Items
{
  /// <summary>
  /// Most collections come in pairs. The Main member is the instance this object creates and owns.
  /// The Ref or view member is what the public getter returns, and it points at Main, at another
  /// owned list, or at null, but never at an object the caller passed in.
  /// </summary>
  public class SignatureProcessor : global::ComponentBase
  {
    /// <summary>
    /// Optional sink for all Notify methods. While it is null, every notification is skipped and
    /// the flag arrays keep the values they were created with.
    /// </summary>
    protected internal ComponentSite EventListener;
    protected internal string Label;
    protected internal string ProfileNameValue;
    /// <summary>
    /// Held by reference only. ResetState sets it to null and nothing here closes it.
    /// </summary>
    protected internal Stream InputStreamValue;
    protected internal byte[] CustomDataValue;
    protected internal string DescriptionValue;
    protected internal Stream OutputStreamValue;
    protected internal byte[] ResultDataValue;
    protected internal string TempPath;
    /// <summary>
    /// Owned store. SetTrustedStoreRef copies into it, and CopyStoresToNative mirrors it into
    /// FNativeTrustedCertificates.
    /// </summary>
    protected internal CertStore TrustedStoreMain;
    /// <summary>
    /// Either TrustedStoreMain or null. Because it aliases the owned store, assigning the getter's
    /// result back through the setter compares equal and does nothing.
    /// </summary>
    protected internal CertStore TrustedStoreRef;
    protected internal CertStore BlockedStoreMain;
    protected internal CertStore BlockedStoreRef;
    protected internal CertStore KnownStoreMain;
    protected internal CertStore KnownStoreRef;
    protected internal CrlList KnownCrlMain;
    protected internal CrlList KnownCrlRef;
    protected internal OcspResponseList KnownOcspMain;
    protected internal OcspResponseList KnownOcspRef;
    /// <summary>
    /// The native storages are separate copies and do not follow edits to the user-facing stores. A
    /// change becomes visible to a validator only after CopyStoresToNative, or the narrower Copy*
    /// methods, run again.
    /// </summary>
    protected internal TElMemoryCertStorage FNativeTrustedCertificates;
    protected internal TElMemoryCertStorage FNativeBlockedCertificates;
    protected internal TElMemoryCertStorage FNativeKnownCertificates;
    protected internal TElMemoryCRLStorage FNativeKnownCRLs;
    protected internal TElOCSPResponseStorage FNativeKnownOCSPs;
    /// <summary>
    /// Document-wide list of certificates collected from signatures and timestamps, with each
    /// certificate stored once. Entries elsewhere keep integer indices into it, so it must not be
    /// reordered while those entries exist.
    /// </summary>
    protected internal CertStore CertificateList;
    /// <summary>
    /// Scratch list that the selection methods refill. The constructor sets its _LIA flag, unlike
    /// the document-wide CertificateList.
    /// </summary>
    protected internal CertStore ChainCertificatesMain;
    /// <summary>
    /// The public ChainCertificates view. It points at CertificateList, at ChainCertificatesMain,
    /// or at a list owned by a signature or timestamp entry, depending on the last selection.
    /// </summary>
    protected internal CertStore ChainCertificatesRef;
    protected internal CrlList CrlList;
    protected internal CrlList ChainCrlsMain;
    protected internal CrlList ChainCrlsRef;
    protected internal OcspResponseList OcspList;
    protected internal OcspResponseList ChainOcspsMain;
    protected internal OcspResponseList ChainOcspsRef;
    /// <summary>
    /// Passed to CrlReasonConverter.ApplySettings as the grace period. It defaults to 0.
    /// </summary>
    protected internal int GracePeriodValue;
    /// <summary>
    /// Defaults to 1 and is handed unchanged to CrlReasonConverter.ApplySettings.
    /// </summary>
    protected internal int RevocationOptionValue;
    protected internal bool ForceRevocationValue;
    protected internal bool ForceCompleteChainValue;
    protected internal bool IgnoreChainErrorsValue;
    /// <summary>
    /// When true, the ignore-errors argument to ApplySettings is forced to true, whatever
    /// IgnoreChainErrorsValue holds.
    /// </summary>
    protected internal bool TolerateMinorIssues;
    protected internal bool UseSystemCertsValue;
    protected internal bool IgnoreSystemTrustValue;
    protected internal bool UseMicrosoftCtlValue;
    protected internal bool CheckTrustedListsValue;
    protected internal bool UseDefaultListsValue;
    protected internal TElStringList FCustomTrustedLists;
    protected internal bool ImplicitlyTrustSelfSignedValue;
    protected internal bool IgnoreOcspNoCheckValue;
    protected internal bool PromoteLongOcspValue;
    protected internal bool CheckValidityPeriodValue;
    protected internal bool ForceCompleteTrustedValue;
    protected internal bool UseValidationCacheValue;
    protected internal bool IgnoreChainLoopsValue;
    protected internal bool DislikeOpenEndedValue;
    /// <summary>
    /// Both overlap values default to 600 and go straight to the native validator's
    /// CachedCRLOverlapTime and CachedOCSPResponseOverlapTime.
    /// </summary>
    protected internal int CachedCrlOverlapValue;
    protected internal int CachedOcspOverlapValue;
    protected internal DateTime ValidationTimeValue;
    protected internal ValidationSettings ValidationSettingsMain;
    protected internal NetworkSettings ValidationContextMain;
    protected internal ChainOptions ChainOptionsMain;
    /// <summary>
    /// Recreated in every ResetState. It is attached to each native validator that an HTTPS client
    /// prepares and detached when that validator finishes.
    /// </summary>
    protected internal ChainValidator ChainValidator;
    protected internal CertStore ClientChainMain;
    protected internal CertStore ClientChainRef;
    protected internal CertStore TlsCertificatesMain;
    protected internal TElMemoryCertStorage FNativeTLSClientChain;
    /// <summary>
    /// Collects TLS results: whether client auth was requested, the accumulated validator log, and
    /// the converted chain result and details. GetConfigValue reports these under the TLS* names.
    /// </summary>
    protected internal PinnedClientInfo TlsStateMain;
    /// <summary>
    /// Set to true only for the duration of ValidateEmbeddedCertificate's trusted-list download,
    /// and reset in its finally block.
    /// </summary>
    protected internal bool SuppressValidationValue;
    protected internal bool UseValidatorSettingsValue;
    /// <summary>
    /// -1 means the next client-certificate request starts a new round and reports to the listener.
    /// Otherwise it is the position in ClientChain of the next certificate to hand out.
    /// </summary>
    protected internal int CertificateNeededIndex;
    protected internal string HashAlgorithmValue;
    protected internal string TspHashAlgorithmName;
    protected internal string TspRequestPolicy;
    protected internal string TimestampResponseValue;
    /// <summary>
    /// Defaults to 1. It is copied onto each TimestampRequest2 before the request and again after a
    /// TSP error.
    /// </summary>
    protected internal int TspAttemptCountValue;
    protected internal string ExtraInfoValue;
    protected internal bool IsFinalizedValue;
    protected internal bool RelaxedValidationValue;
    protected internal CachedItem SigningCertificateMain;
    protected internal CertStore SigningChainMain;
    protected internal CertStore SigningChainRef;
    protected internal TElMemoryCertStorage FNativeSigningChain;
    protected internal CrlProcessor AsyncStateMain;
    protected internal string SchemeParams;
    /// <summary>
    /// SignatureListMain holds every signature and SignatureSelection a filtered subset.
    /// ActiveSignatures points at one of the two.
    /// </summary>
    protected internal SignatureListBase SignatureListMain;
    protected internal SignatureListBase SignatureSelection;
    protected internal SignatureListBase ActiveSignatures;
    /// <summary>
    /// Entry for the signature being created. It is labelled "SN" and owned by this processor, and
    /// NewSignatureRef aliases it so that config properties can be forwarded to it.
    /// </summary>
    protected internal SignatureEntry NewSignatureMain;
    protected internal SignatureEntry NewSignatureRef;
    /// <summary>
    /// The same arrangement as the signature lists: the full list, a selection, and the active view
    /// that points at one of them.
    /// </summary>
    protected internal TimestampList TimestampListMain;
    protected internal TimestampList TimestampSelection;
    protected internal TimestampList ActiveTimestampsRef;

    /// <summary>
    /// Puts the processor back to its initial state. It recreates the chain validator and
    /// subscribes its events, clears every user-facing and native store and the document lists,
    /// resets the settings holders in place, restores the scalar defaults, and builds a fresh
    /// new-signature entry. It must run only after the constructor has created all of these
    /// objects, because it dereferences each of them without a null check.
    /// </summary>
    internal void ResetState()
    {
SignatureProcessor self = this;
object temp;
      // The previous validator, if any, goes through ApiHelper._UAC before the replacement is
      // built. The replacement then subscribes to this object's handlers afresh.
      if (ChainValidator != null)
      {
temp = ChainValidator;
        ApiHelper._UAC(ref temp);
ChainValidator = (ChainValidator)temp;
      }

      // The validator receives the same settings objects that GetValidationSettings,
      // GetValidationContext and GetChainOptions return. The client-chain argument is null, and
      // tsbCertificateNeededExEventCallback fills ClientChain later.
      ChainValidator = new ChainValidator(ValidationContextMain, ValidationSettingsMain, ChainOptionsMain, null);
      // Validator events reach the virtual Notify methods, so a subclass override or the
      // EventListener sees chain download requests, progress and errors.
      ChainValidator._MFB += NotifyChainElementNeeded;
      ChainValidator._cc += NotifyChainElementDownload;

      ChainValidator._pt += NotifyChainValidationProgress;

      ChainValidator._oYA += NotifyError;

      // Each user-facing store and its native copy are cleared together. Clearing only one side
      // would let a native validator see certificates that the public stores no longer show.
      TrustedStoreMain.Clear();
      BlockedStoreMain.Clear();
      KnownStoreMain.Clear();
      KnownCrlMain.Clear();
      KnownOcspMain.Clear();

      FNativeTrustedCertificates.Clear();
      FNativeBlockedCertificates.Clear();
      FNativeKnownCertificates.Clear();
      FNativeKnownCRLs.Clear();
      FNativeKnownOCSPs.Clear();

      // Document-derived lists are emptied so that indices stored by entries of a previous
      // document cannot point into the new data.
      CertificateList.Clear();
      ChainCertificatesMain.Clear();
      CrlList.Clear();
      ChainCrlsMain.Clear();
      OcspList.Clear();
      ChainOcspsMain.Clear();

      // TLS state is dropped: the client chain, the certificates seen from servers, and the native
      // chain offered to servers.
      ClientChainMain.Clear();
      TlsCertificatesMain.Clear();
      FNativeTLSClientChain.Clear();

      SigningChainMain.Clear();
      FNativeSigningChain.Clear();

      // The settings holders are reset rather than replaced, so the validator built above keeps
      // referring to the live objects.
      ValidationSettingsMain._BHB();
      ValidationContextMain._JBA();
      ChainOptionsMain._JR();
      AsyncStateMain._Nrc();

      TlsStateMain._yxb();

      // Goes through the public setter with null, which hands the current signing certificate to
      // ApiHelper._UAC and creates no new item.
      self.SetSigningCertificate(null);

      InputStreamValue = null;
      OutputStreamValue = null;
      ProfileNameValue = "";
      DescriptionValue = "";
      TempPath = "";
      // Empty byte data uses ApiHelper._4Ic, the same value this class uses wherever a byte array
      // is absent.
      CustomDataValue = ApiHelper._4Ic();
      ResultDataValue = ApiHelper._4Ic();
      GracePeriodValue = 0;
      // These values are what a fresh instance reports through GetConfigValue. For example,
      // CachedCRLOverlapTime reads 600 and TspAttemptCount reads 1 until someone sets them.
      RevocationOptionValue = 1;
      ForceRevocationValue = false;
      ForceCompleteChainValue = true;
      IgnoreChainErrorsValue = false;
      TolerateMinorIssues = false;
      UseSystemCertsValue = true;
      IgnoreSystemTrustValue = false;
      UseMicrosoftCtlValue = false;
      CheckTrustedListsValue = false;
      UseDefaultListsValue = true;
      // A new list object is created on each reset, so a reference obtained earlier from
      // CustomTrustedLists no longer affects later validations.
      FCustomTrustedLists = new SBStringList.TElStringList();
      ImplicitlyTrustSelfSignedValue = false;
      IgnoreOcspNoCheckValue = false;
      PromoteLongOcspValue = false;
      CheckValidityPeriodValue = true;
      ForceCompleteTrustedValue = true;
      UseValidationCacheValue = false;
      IgnoreChainLoopsValue = false;
      DislikeOpenEndedValue = false;
      CachedCrlOverlapValue = 600;
      CachedOcspOverlapValue = 600;
      // ValidationTimeValue starts from ApiHelper._FgB, the same helper that
      // ValidateEmbeddedCertificate uses for its time argument.
      ValidationTimeValue = ApiHelper._FgB();
      // Makes the next client-certificate request report to the listener and rebuild the
      // validator's client chain.
      CertificateNeededIndex = -1;
      SuppressValidationValue = false;
      UseValidatorSettingsValue = false;
      HashAlgorithmValue = "";
      TspHashAlgorithmName = "";
      TspRequestPolicy = "";
      TimestampResponseValue = "";
      TspAttemptCountValue = 1;
      ExtraInfoValue = "";
      IsFinalizedValue = false;
      RelaxedValidationValue = false;
      SchemeParams = "";

      // Signatures are cleared before the new entry is requested from SignatureListMain._jIb. The
      // old pending entry goes through ApiHelper._UAC first.
      SignatureListMain.Clear();
      SignatureSelection.Clear();

temp = NewSignatureMain;
      ApiHelper._UAC(ref temp);
NewSignatureMain = (SignatureEntry)temp;

      // The label "SN" lets ApplyInfoType select the pending signature when no stored signature
      // carries that name.
      NewSignatureMain = (SignatureEntry)SignatureListMain._jIb();
      NewSignatureMain._3X = this;
      NewSignatureMain._Ybb = "SN";
      NewSignatureRef = NewSignatureMain;

      TimestampListMain.Clear();
      TimestampSelection.Clear();

    }

    /// <summary>
    /// TLS server-certificate check for HTTPS clients. Only the server's own certificate is decided
    /// here: its computed validity is offered to the listener, and the listener's answer becomes
    /// the final validity. On acceptance the configured client chain is loaded as the client's
    /// certificate storage, and on rejection the validity becomes cvInvalid. Every other chain
    /// member is passed as cvOk.
    /// </summary>
    protected internal void tsbCertificateValidateEventCallback(object Sender, TElX509Certificate X509Certificate, ref TSBCertificateValidity Validity, ref int Reason)
    {
      // Senders other than TElCustomSimpleSSLClient are ignored, and Validity keeps the value it
      // came in with.
      if (!(Sender is TElCustomSimpleSSLClient))
      {
        return;

      }
      TElCustomSimpleSSLClient NeoClient = Sender as TElCustomSimpleSSLClient;
      // Records whether the server asked for a client certificate. GetConfigValue reads
      // TlsStateMain._sK, a different member.
      TlsStateMain._P2c = NeoClient.ConnectionInfo.ClientAuthRequested;
      // A certificate with no chain, or one that is element 0 of its own chain, counts as the
      // server's own certificate. Intermediates and roots fall through to the unconditional cvOk
      // at the end.
      if (X509Certificate.Chain != null ? X509Certificate.Chain[0].Equals(X509Certificate) : true)
      {
        // Keeps the server certificate in TlsCertificatesMain so that callers can inspect it
        // through the TlsCertificates property after the connection.
        CertificateCopier.CopyCertificates(X509Certificate, TlsCertificatesMain, true);
bool[] _Validated;
bool validatedFlag = false;
        // While SuppressValidationValue is set, as it is during trusted-list downloads, the
        // listener is offered the validity as computed for the server certificate.
        if ((SuppressValidationValue))
        {
          validatedFlag = Validity == TSBCertificateValidity.cvOk;

        }

        else
        {
          validatedFlag = Validity == TSBCertificateValidity.cvOk;

        }

        // The flag is wrapped in an array so the listener can overwrite it. The value read back by
        // ApiHelper._QpB after the event is the decision.
        _Validated = ApiHelper._OaC(validatedFlag);

        NotifyTlsCertValidate(NeoClient.RemoteHost, NeoClient.RemoteIP, _Validated);

        // Accepted: the validity is forced to cvOk even if it was computed as invalid, because the
        // listener's answer wins.
        if (ApiHelper._QpB(_Validated))
        {
          Validity = TSBCertificateValidity.cvOk;
          // A configured client chain is copied into the native storage attached to the client.
          // With ClientChainRef null, that storage is emptied so no certificate left from an
          // earlier connection is offered.
          if (ClientChainRef != null)
          {
            CertificateCopier.CopyCertificates(ClientChainRef, FNativeTLSClientChain, true);

          }

          else
          {
            FNativeTLSClientChain.Clear();

          }

          NeoClient.ClientCertStorage = FNativeTLSClientChain;

        }

        else
        {
          // Rejected by the listener. The computed validity is replaced with cvInvalid, so a cvOk
          // result can also be turned down.
          Validity = TSBCertificateValidity.cvInvalid;

        }


      }

      else
      {
        // Non-leaf certificates are accepted here, which leaves the whole decision to the leaf
        // branch above.
        Validity = TSBCertificateValidity.cvOk;

      }

    }

    /// <summary>
    /// Runs when an HTTPS client has built a native validator for the server chain. If
    /// UseValidatorSettingsForTLSValidation is on, this processor's validation options are copied
    /// onto that validator. In every case the chain validator is attached so its events fire during
    /// TLS validation. tsbsslCertValidatorFinishedEventCallback detaches it, so the two handlers
    /// must stay subscribed together.
    /// </summary>
    protected internal void tsbsslCertValidatorPreparedEventCallback(object Sender, ref TElX509CertificateValidator CertValidator, TElX509Certificate Cert)
    {
SignatureProcessor self = this;
      if (UseValidatorSettingsValue)
      {
        self.ApplyCertValidatorSettings(CertValidator);

      }

      ChainValidator.Attach(CertValidator);

    }

    /// <summary>
    /// Supplies client certificates one per call, and clears the out parameter first so the default
    /// answer is none. On the first call of a round (index below 0) it reports the server's request
    /// and acceptable authorities, copies ClientChainMain into the validator's client chain, and
    /// sets the index to 0. Every call then returns ClientChain[index] and advances. With a
    /// two-certificate chain, successive calls return element 0, element 1, then null.
    /// </summary>
    protected internal void tsbCertificateNeededExEventCallback(object Sender, ref TElX509Certificate Certificate)
    {
SignatureProcessor self = this;
      Certificate = null;
      if (CertificateNeededIndex < 0)
      {
        int I;
        string Request;
        Request = ComponentBase.DescriptorBase._YhA._QQ(Sender);
        string Authorities;
        Authorities = "";


        // last is AcceptableCACount - 1. With no acceptable authorities it is -1, the guarded
        // do-while is skipped, and Authorities stays empty.
        int last = (Sender as TElCustomSimpleSSLClient).Extensions.AcceptableCACount - 1;

        I = 0;

        if (I <= last)
        {

          do
          {
            // Each authority's DN is followed by CRLF. Three authorities give three lines, each
            // ending in a line break.
            Authorities = Authorities + (Sender as TElCustomSimpleSSLClient).Extensions[I].SaveToDNString() + "\r\n";
            I++;

          }

          while (!(I == last + 1));


        }

        // The listener runs before ClientChainMain is read below. A chain assigned through
        // ClientChain during this event is copied into ClientChainMain and is therefore the one
        // offered.
        NotifyTlsCertNeeded(Request, Authorities);


        // The same guarded do-while pattern: with an empty ClientChainMain, last is -1 and nothing
        // is added to the validator's chain.
        last = ClientChainMain.Count - 1;

        I = 0;

        if (I <= last)
        {

          do
          {
            ChainValidator.ClientChain.Add((TElX509Certificate)ClientChainMain[I].NativeCertificate, true);
            I++;

          }

          while (!(I == last + 1));


        }

        // Marks the round as started, so later calls in the same handshake skip the notification
        // and only hand out certificates.
        CertificateNeededIndex = 0;

      }

      // ClientChain is null after ClientChain is set to null, and no certificate is returned then.
      // Once the index reaches Count, further calls also return null.
      if ((self.ClientChain != null && CertificateNeededIndex < self.ClientChain.Count))
      {
        Certificate = self.ClientChain[CertificateNeededIndex].NativeCertificate;
        CertificateNeededIndex++;

      }

    }

    /// <summary>
    /// Reports the text that ComponentBase.DescriptorBase._YhA._QQ derives from the sender to the
    /// listener before the handshake, with an abort flag that starts as false.
    /// </summary>
    protected internal void HandleTlsPrepare(object sender)
    {
      string info = ComponentBase.DescriptorBase._YhA._QQ(sender);
bool[] _Result;
      _Result = ApiHelper._OaC(false);

      NotifyTlsHandshake(info, _Result);

    }

    /// <summary>
    /// Fills a temporary StorageEntry from the sender and hands its name, location, key and data to
    /// the listener. The entry goes through ApiHelper._UAC in finally, so that happens even if the
    /// listener throws.
    /// </summary>
    protected internal void HandleTlsEstablished(object sender)
    {
StorageEntry _NewParams = new StorageEntry();
      try
      {
bool[] _Result;
        ComponentBase.DescriptorBase._YhA._Rg(sender, _NewParams);
        _Result = ApiHelper._OaC(false);

        NotifyTlsEstablished(_NewParams.Name, _NewParams.Location, _NewParams.Key, _NewParams.Data, _Result);

      }

      finally
      {
object _Ref_NewParams;
        _Ref_NewParams = _NewParams;
        ApiHelper._UAC(ref _Ref_NewParams);
_NewParams = (StorageEntry)_Ref_NewParams;
      }

    }

    /// <summary>
    /// Reports the text derived from the sender when the TLS session is being closed.
    /// </summary>
    protected internal void HandleTlsShutdown(object sender)
    {
      string info = ComponentBase.DescriptorBase._YhA._QQ(sender);

      NotifyTlsShutdown(info);

    }

    /// <summary>
    /// Runs after a native validator finishes a server chain. It records the validator's log, the
    /// converted validity and reason, and the client-auth flag in TlsStateMain, and keeps Cert in
    /// TlsCertificatesMain. Only when ChainOptionsProp._7dA is true is the listener asked to accept
    /// or reject, with the same outcome rules as the validate callback. The chain validator is then
    /// detached, which pairs with the attach in the prepared callback.
    /// </summary>
    protected internal void tsbsslCertValidatorFinishedEventCallback(object Sender, TElX509CertificateValidator CertValidator, TElX509Certificate Cert, ref TSBCertificateValidity Validity, ref int Reason)
    {
SignatureProcessor self = this;
      if (!(Sender is TElCustomSimpleSSLClient))
      {
        return;

      }
      TElCustomSimpleSSLClient NeoClient = Sender as TElCustomSimpleSSLClient;
      // The log is appended, not replaced, so several validations on the same TlsStateMain build
      // one combined log text.
      TlsStateMain._aVc = TlsStateMain._aVc + CertValidator.InternalLogger.Log.Text;
      // Validity and reason are converted through CrlReasonConverter. These converted values are
      // what GetConfigValue returns for TLSChainValidationResult and TLSChainValidationDetails.
      TlsStateMain._Ys = CrlReasonConverter.ConvertCertificateValidity(Validity);
      TlsStateMain._XtB = CrlReasonConverter._jib(Reason);
      TlsStateMain._P2c = NeoClient.ConnectionInfo.ClientAuthRequested;
      CertificateCopier.CopyCertificates(Cert, TlsCertificatesMain, true);
      if (self.ChainOptionsProp._7dA)
      {
bool[] _Validated;
bool validatedFlag = false;
        if ((SuppressValidationValue))
        {
          validatedFlag = Validity == TSBCertificateValidity.cvOk;

        }

        else
        {
          validatedFlag = Validity == TSBCertificateValidity.cvOk;

        }

        _Validated = ApiHelper._OaC(validatedFlag);

        NotifyTlsCertValidate(NeoClient.RemoteHost, NeoClient.RemoteIP, _Validated);

        if (ApiHelper._QpB(_Validated))
        {
          Validity = TSBCertificateValidity.cvOk;
          if (ClientChainRef != null)
          {
            CertificateCopier.CopyCertificates(ClientChainRef, FNativeTLSClientChain, true);

          }

          else
          {
            FNativeTLSClientChain.Clear();

          }

          NeoClient.ClientCertStorage = FNativeTLSClientChain;

        }

        else
        {
          Validity = TSBCertificateValidity.cvInvalid;

        }


      }

      // Reached whether or not the listener was consulted. Only a sender that is not an SSL client
      // returns earlier without detaching.
      ChainValidator.Detach(CertValidator);

    }

    /// <summary>
    /// Lets the listener or a subclass supply a timestamp response instead of the network client.
    /// The whole request is read into a byte array, turned into text with ApiHelper._7cA, and
    /// announced as a TimestampRequest notification; the TimestampResponse config property writes
    /// TimestampResponseValue. If that value is still empty afterwards, RequestTimestamp is asked.
    /// Any text that ends up in TimestampResponseValue is decoded by CertificateHelper._LFA and
    /// written to the response stream, and success becomes true only after that write completes.
    /// </summary>
    protected internal void HandleTimestampNeeded(object sender, System.IO.Stream request, System.IO.Stream response, ref bool success)
    {
SignatureProcessor self = this;
byte[] _Request;
      _Request = null;
      // success starts false, so any early exit or failure below reports that no response was
      // produced.
      success = false;
      // The buffer is sized from request.Length and reading starts at position 0. The request
      // stream must therefore support Length and seeking.
      SBUtils.__Global.SetLength(ref _Request, (int)request.Length);
      request.Position = 0;
      request.Read(_Request, 0, _Request != null ? _Request.Length : 0);
byte[] _Response;
      string _RequestStr;
      _RequestStr = ApiHelper._7cA(_Request, 0, _Request != null ? _Request.Length : 0);

      // Cleared before the notification, so a response left from an earlier request is never
      // reused for this one.
      TimestampResponseValue = "";

      NotifyInfo("TimestampRequest", _RequestStr);
      if (ApiHelper._IbB(TimestampResponseValue))
      {
string[] _Headers;
bool[] useDefaultFlag;
        // The response argument is a one-element array that is read back after the call. An
        // override of RequestTimestamp returns its text there.
        _Headers = ApiHelper._6ib("");
bool[] _Response_Error;
        useDefaultFlag = ApiHelper._OaC(true);
        _Response_Error = useDefaultFlag;

        // The hash algorithm passed is HashAlgorithmValue, not TspHashAlgorithmName, which
        // CreateTSPClient gives to the client itself.
        RequestTimestamp(self.GetHashAlgorithm(), _RequestStr, _Headers, _Response_Error);

        TimestampResponseValue = ApiHelper._FKc(_Headers);

      }


      // Reached both when the listener set a response and when RequestTimestamp produced one. An
      // empty value leaves success false.
      if (!ApiHelper._IbB(TimestampResponseValue))
      {
        try
        {
          // A failure in decoding or writing is caught and discarded, and success stays false.
          _Response = CertificateHelper._LFA(TimestampResponseValue);

          response.Write(_Response, 0, _Response != null ? _Response.Length : 0);
          success = true;

        }

        catch (Exception )
        {

        }


      }


    }

    /// <summary>
    /// Turns the error, status and failure codes into one message with TimestampRequest2._Evb and
    /// reports it as a TimestampError notification. For TimestampRequest2 senders it also writes
    /// TspAttemptCountValue back into the request's _TGc.
    /// </summary>
    protected internal void HandleTspError(object sender, int errorCode, int statusCode, int failureInfo, string message)
    {
      string _NotificationMsg;
      _NotificationMsg = TimestampRequest2._Evb(errorCode, statusCode, failureInfo, message);


      NotifyInfo("TimestampError", _NotificationMsg);


      if (sender is TimestampRequest2)
      {
        (sender as TimestampRequest2)._TGc = TspAttemptCountValue;

      }


    }

    /// <summary>
    /// This and the Notify methods below are virtual and forward to EventListener only when one is
    /// set. The array arguments carry the listener's answers back to the caller.
    /// </summary>
    protected internal virtual void NotifyTlsCertNeeded(string request, string authorities)
    {
      if (EventListener != null)
      {
        EventListener.FireTLSCertNeeded(request, authorities);

      }

    }

    /// <summary>
    /// accept starts out as the computed validity; the callers read it back to decide the final
    /// validity.
    /// </summary>
    protected internal virtual void NotifyTlsCertValidate(string host, string address, bool[] accept)
    {
      if (EventListener != null)
      {
        EventListener.FireTLSCertValidate(host, address, accept);

      }

    }

    /// <summary>
    /// abort is created false by HandleTlsEstablished and passed through to the listener.
    /// </summary>
    protected internal virtual void NotifyTlsEstablished(string name, string location, string key, byte[] data, bool[] abort)
    {
      if (EventListener != null)
      {
        EventListener.FireTLSEstablished(name, location, key, data, abort);

      }

    }

    /// <summary>
    /// Used by HandleTlsPrepare before each handshake.
    /// </summary>
    protected internal virtual void NotifyTlsHandshake(string host, bool[] abort)
    {
      if (EventListener != null)
      {
        EventListener.FireTLSHandshake(host, abort);

      }

    }

    /// <summary>
    /// Used by HandleTlsShutdown when a session ends.
    /// </summary>
    protected internal virtual void NotifyTlsShutdown(string host)
    {
      if (EventListener != null)
      {
        EventListener.FireTLSShutdown(host);

      }

    }

    /// <summary>
    /// Hook for producing a timestamp response in code. The base body only calls ApiHelper._lBB,
    /// and HandleTimestampNeeded reads the response array back after the call.
    /// </summary>
    protected internal virtual void RequestTimestamp(string hashAlgorithm, string request, string[] response, bool[] useDefault)
    {
      ApiHelper._lBB();
    }

    /// <summary>
    /// Raised by the chain validator through the event subscribed in ResetState.
    /// </summary>
    protected internal virtual void NotifyChainElementNeeded(int kind, string uri, string name)
    {
      if (EventListener != null)
      {
        EventListener.FireChainElementNeeded(kind, uri, name);

      }

    }

    /// <summary>
    /// The action array lets the listener answer the validator's download request.
    /// </summary>
    protected internal virtual void NotifyChainElementDownload(int kind, string uri, string subject, string issuer, int[] action)
    {
      if (EventListener != null)
      {
        EventListener.FireChainElementDownload(kind, uri, subject, issuer, action);

      }

    }

    /// <summary>
    /// Forwards a per-entity chain validation result. It is not subscribed in ResetState.
    /// </summary>
    protected internal virtual void NotifyChainValidated(int index, string entityLabel, string subject, int result, int details, bool[] abort)
    {
      if (EventListener != null)
      {
        EventListener.FireChainValidated(index, entityLabel, subject, result, details, abort);

      }

    }

    /// <summary>
    /// Progress from the chain validator. The action array carries the listener's answer back.
    /// </summary>
    protected internal virtual void NotifyChainValidationProgress(string eventKind, string certSubject, string caSubject, int[] action)
    {
      if (EventListener != null)
      {
        EventListener.FireChainValidationProgress(eventKind, certSubject, caSubject, action);

      }

    }

    /// <summary>
    /// The two flag arrays let the listener turn off signature or chain validation for this entry.
    /// </summary>
    protected internal virtual void NotifySignatureFound(int index, string entityLabel, string issuer, byte[] serialNumber, byte[] subjectKeyId, bool certFound, bool[] validateSignature, bool[] validateChain)
    {
      if (EventListener != null)
      {
        EventListener.FireSignatureFound(index, entityLabel, issuer, serialNumber, subjectKeyId, certFound, validateSignature, validateChain);

      }

    }

    /// <summary>
    /// abort lets the listener stop after a signature's result is reported.
    /// </summary>
    protected internal virtual void NotifySignatureValidated(int index, string entityLabel, string issuer, byte[] serialNumber, byte[] subjectKeyId, int result, bool[] abort)
    {
      if (EventListener != null)
      {
        EventListener.FireSignatureValidated(index, entityLabel, issuer, serialNumber, subjectKeyId, result, abort);

      }

    }

    /// <summary>
    /// Called by DoTimestampValidationStart, which copies the two flags back into its ref
    /// parameters.
    /// </summary>
    protected internal virtual void NotifyTimestampFound(int index, string entityLabel, string issuer, byte[] serialNumber, byte[] subjectKeyId, bool certFound, bool[] validateTimestamp, bool[] validateChain)
    {
      if (EventListener != null)
      {
        EventListener.FireTimestampFound(index, entityLabel, issuer, serialNumber, subjectKeyId, certFound, validateTimestamp, validateChain);

      }

    }

    /// <summary>
    /// Called by DoTimestampValidationResult. A true abort flag makes that method call
    /// CertificateHelper._5Xb.
    /// </summary>
    protected internal virtual void NotifyTimestampValidated(int index, string entityLabel, string issuer, byte[] serialNumber, byte[] subjectKeyId, string time, int result, int chainResult, int chainDetails, bool[] abort)
    {
      if (EventListener != null)
      {
        EventListener.FireTimestampValidated(index, entityLabel, issuer, serialNumber, subjectKeyId, time, result, chainResult, chainDetails, abort);

      }

    }

    /// <summary>
    /// Hook whose base body only calls ApiHelper._lBB.
    /// </summary>
    protected internal virtual void RequestSignatureSelection(string first, string second, string third, string fourth, string[] selection)
    {
      ApiHelper._lBB();
    }

    /// <summary>
    /// Carries named events such as TimestampRequest, TimestampError and BeforeTimestamp together
    /// with a text parameter.
    /// </summary>
    protected internal virtual void NotifyInfo(string eventId, string eventParam)
    {
      if (EventListener != null)
      {
        EventListener.FireNotification(eventId, eventParam);

      }

    }

    /// <summary>
    /// Also subscribed to the chain validator's error event in ResetState.
    /// </summary>
    protected internal virtual void NotifyError(int errorCode, string description)
    {
      if (EventListener != null)
      {
        EventListener.FireError(errorCode, description);

      }

    }

    /// <summary>
    /// Called before a timestamp is validated. It looks the timestamp up in TimestampListMain and
    /// stamps its type. If no signer index is stored yet, it resolves the signer from the
    /// timestamp, then from the native known certificates, and registers a new signer in
    /// CertificateList. The listener then decides through NotifyTimestampFound whether the
    /// timestamp and its chain are validated. If the signer is still missing and the native known
    /// store is out of date, the store is recopied and the lookup retried.
    /// </summary>
    protected internal void DoTimestampValidationStart(TElClientTSPInfo TSPInfo, int TimestampType, ref bool ValidateTsp, ref bool ValidateTspChain)
    {
SignatureProcessor self = this;
      // Resets every view to the full lists, so a selection made earlier through SelectInfo does
      // not survive into validation.
      SyncCollections();

      TElX509Certificate _SignerCert;
bool[] _TspValidated;
bool[] _TspChainValidated;
      TimestampEntry _TSPData;

      CachedItem _CertData;
      int _Index;
      _Index = -1;
      _TSPData = null;

      _SignerCert = null;
      if ((TSPInfo != null))
      {
        _Index = TimestampListMain.FindIndex(TSPInfo);
        if (_Index >= 0)
        {
          _TSPData = TimestampListMain._9jc(_Index);
          _TSPData._G3b = TimestampType;
          _TSPData._MaA();
          // A negative _7vc sends the code to find the signer. Otherwise the index stored on the
          // entry is kept as it is.
          if (_TSPData._7vc < 0)
          {
            _SignerCert = TSPInfo.GetSignerCertificate();
            if (_SignerCert == null)
            {
              // Falls back to the native known certificates, which contain only what the last copy
              // from KnownStoreMain put there.
              _SignerCert = TSPInfo.GetSignerCertificate(FNativeKnownCertificates);

            }

            if (_SignerCert != null)
            {
              // A signer already in CertificateList is reused by index rather than added a second
              // time.
              _TSPData._7vc = CertificateList.FindIndex(_SignerCert);
              if (_TSPData._7vc < 0)
              {
                _CertData = new CachedItem();
                // If AssignCert throws, the new item goes through ApiHelper._UAC and the exception
                // propagates, so nothing is added to CertificateList.
                try
                {
                  _CertData.AssignCert(_SignerCert, false);

                }

                catch (Exception )
                {
object _RefVar_CertData;
                  _RefVar_CertData = _CertData;
                  ApiHelper._UAC(ref _RefVar_CertData);
_CertData = (CachedItem)_RefVar_CertData;
                  throw;
                }

                // Runs before the item is added. It contacts trusted lists only when
                // CheckTrustedListsValue is true.
                self.ValidateEmbeddedCertificate(_CertData);

                _TSPData._7vc = CertificateList._eX(_CertData);


              }


            }


          }


        }


      }

      _TspValidated = ApiHelper._OaC(ValidateTsp);
      _TspChainValidated = ApiHelper._OaC(ValidateTspChain);
      // Three reporting cases. An entry found in the list supplies the label and identifiers. A
      // TSPInfo missing from the list reports an empty label and the identifiers read from
      // TSPInfo. No TSPInfo reports empty issuer and identifiers, with index -1.
      if ((TSPInfo != null))
      {
        if (_TSPData != null)
        {
          NotifyTimestampFound(_Index, _TSPData._VSB, _TSPData._Px, _TSPData._P1b, _TSPData._Ipb, _SignerCert != null, _TspValidated, _TspChainValidated);

        }

        else
        {
          NotifyTimestampFound(_Index, "", TSPInfo.GetSignerIssuerRDN(), TSPInfo.GetSignerSerialNumber(), TSPInfo.GetSignerSubjectKeyIdentifier(), _SignerCert != null, _TspValidated, _TspChainValidated);

        }


      }

      else
      {
        NotifyTimestampFound(_Index, _TSPData != null ? _TSPData._VSB : "", "", ApiHelper._4Ic(), ApiHelper._4Ic(), _SignerCert != null, _TspValidated, _TspChainValidated);

      }

      // The listener's answers replace the caller's flags, so the listener has the final say on
      // both validations.
      ValidateTsp = ApiHelper._QpB(_TspValidated);
      ValidateTspChain = ApiHelper._QpB(_TspChainValidated);
      // Differing counts are taken to mean the native copy is out of date. For example, with 7
      // certificates in KnownStoreMain and 5 in FNativeKnownCertificates, the copy is refreshed
      // and the signer lookup retried against it.
      if (_SignerCert == null && TSPInfo != null && _TSPData != null && !(FNativeKnownCertificates.Count == KnownStoreMain.Count))
      {
        self.CopyKnownCertificates();
        if (_TSPData._7vc < 0)
        {
          _SignerCert = TSPInfo.GetSignerCertificate(FNativeKnownCertificates);
          if (_SignerCert != null)
          {
            _TSPData._7vc = CertificateList.FindIndex(_SignerCert);
            if (_TSPData._7vc < 0)
            {
              _CertData = new CachedItem();
              try
              {
                _CertData.AssignCert(_SignerCert, false);

              }

              catch (Exception )
              {
object _RefVar_CertData1;
                _RefVar_CertData1 = _CertData;
                ApiHelper._UAC(ref _RefVar_CertData1);
_CertData = (CachedItem)_RefVar_CertData1;
                throw;
              }

              self.ValidateEmbeddedCertificate(_CertData);

              _TSPData._7vc = CertificateList._eX(_CertData);


            }


          }


        }


      }

    }

    /// <summary>
    /// Records a timestamp's validation outcome and reports it. A listed timestamp gets its result
    /// and chain result stored on the entry and is reported from the entry's fields. Otherwise the
    /// values are reported directly, with CrlReasonConverter converting the chain validity and
    /// reason. If the listener sets the break flag, CertificateHelper._5Xb is called.
    /// </summary>
    protected internal void DoTimestampValidationResult(TElClientTSPInfo TSPInfo, TElX509CertificateValidator ACertValidator, int TspValidationResult, TSBCertificateValidity TspChainValidity, int TspChainValidityReason)
    {
SignatureProcessor self = this;
      // After this call GetActiveTimestamps returns TimestampListMain, so the index found below
      // selects the same entry from both.
      SyncCollections();

      TimestampEntry _TSPData;

      _TSPData = null;
      int _FIndex;
      _FIndex = TimestampListMain.FindIndex(TSPInfo);
      if (_FIndex >= 0)
      {
        // Read through the active view at the index found in the main list. This is valid only
        // because SyncCollections has just made the two the same list.
        _TSPData = self.GetActiveTimestamps()[_FIndex];
        _TSPData._9sc = TspValidationResult;
        // The entry converts and stores the chain result itself. Its _t8c and _GWc fields are what
        // the listener receives below.
        _TSPData.UpdateChainValidationResult(ACertValidator, TspChainValidity, TspChainValidityReason);

      }

bool[] _Break;
      _Break = ApiHelper._OaC(false);

      if (TSPInfo != null)
      {
        if (_TSPData != null)
        {
          NotifyTimestampValidated(_FIndex, _TSPData._VSB, _TSPData._Px, _TSPData._P1b, _TSPData._Ipb, _TSPData._MPA, _TSPData._9sc, _TSPData._t8c, _TSPData._GWc, _Break);

        }

        else
        {
          NotifyTimestampValidated(_FIndex, "", TSPInfo.GetSignerIssuerRDN(), TSPInfo.GetSignerSerialNumber(), TSPInfo.GetSignerSubjectKeyIdentifier(), ApiHelper._YYb(TSPInfo.Time), TspValidationResult, CrlReasonConverter.ConvertCertificateValidity(TspChainValidity), CrlReasonConverter._jib(TspChainValidityReason), _Break);

        }


      }

      else
      {
        // With no TSPInfo, an entry found by a null lookup still provides only its label, and
        // every other text field is reported empty.
        if (_TSPData != null)
        {
          NotifyTimestampValidated(_FIndex, _TSPData._VSB, "", ApiHelper._4Ic(), ApiHelper._4Ic(), "", TspValidationResult, CrlReasonConverter.ConvertCertificateValidity(TspChainValidity), CrlReasonConverter._jib(TspChainValidityReason), _Break);

        }

        else
        {
          NotifyTimestampValidated(_FIndex, "", "", ApiHelper._4Ic(), ApiHelper._4Ic(), "", TspValidationResult, CrlReasonConverter.ConvertCertificateValidity(TspChainValidity), CrlReasonConverter._jib(TspChainValidityReason), _Break);

        }


      }

      // A true break flag returned by the listener is the only path to CertificateHelper._5Xb in
      // this method.
      if (ApiHelper._QpB(_Break))
      {
        CertificateHelper._5Xb();

      }

    }

    /// <summary>
    /// Prepares a TimestampRequest2 right before it is sent. It announces BeforeTimestamp and
    /// copies the attempt count. It overrides the request's hash algorithm only when
    /// HashAlgorithmValue is non-empty, and sets the request policy from TspRequestPolicy. When
    /// _7YA() is true, it also resets the TLS state and gives the request's HTTP client this
    /// processor's TLS callbacks, network settings and cookie caching.
    /// </summary>
    protected internal void HandleBeforeTimestamp(object sender)
    {
      if (!(sender is TimestampRequest2))
      {
        return;

      }
      TimestampRequest2 _RequestObject = sender as TimestampRequest2;
      NotifyInfo("BeforeTimestamp", "");
      _RequestObject._TGc = TspAttemptCountValue;
      if (!ApiHelper._IbB(HashAlgorithmValue))
      {
        _RequestObject._T8 = HashAlgorithmValue;

      }

      // A non-empty policy is converted with StrToOID. An empty one sets an empty array, so a
      // policy from an earlier run is not carried over.
      if (!ApiHelper._IbB(TspRequestPolicy))
      {
        _RequestObject.ReqPolicy = SBStrUtils.__Global.StrToOID(TspRequestPolicy);

      }

      else
      {
        _RequestObject.ReqPolicy = SBUtils.__Global.EmptyArray();

      }

      if (_RequestObject._7YA())
      {
        // TLS state is reset per timestamp request, so TLS* config values after the request
        // describe this connection.
        TlsStateMain._yxb();
        // Events are attached before settings are applied. Attaching them also resets
        // CertificateNeededIndex to -1 for this connection.
        SetupHTTPClientEvents(_RequestObject.HTTPClient);
        ApplyHTTPClientSettings(_RequestObject.HTTPClient);
        SetupCookieCaching(_RequestObject.HTTPClient);

      }


    }

    protected internal TElCustomTSPClient CreateTSPClient(string ATimestampServer)
    {
      // Checked before the prefix test, so an empty address reports its own error code.
      if (ApiHelper._IbB(ATimestampServer))
      {
        ApiHelper._fMA(1048578, "No timestamp server specified");

      }

      TimestampRequest2 NewClient;
      TElCustomTSPClient Result = null;

      if (SBStrUtils.__Global.StringStartsWith(ATimestampServer, "http://", true) || SBStrUtils.__Global.StringStartsWith(ATimestampServer, "https://", true) || SBStrUtils.__Global.StringStartsWith(ATimestampServer, "virtual://", true))
      {
        NewClient = new TimestampRequest2((SBBaseClasses.TSBComponentBase)null);
        try
        {
          NewClient._QoB(ATimestampServer, TspHashAlgorithmName, "", 28932);
          NewClient._EWA += new SimpleHandler(HandleBeforeTimestamp);
          NewClient.OnTimestampNeeded += new TSBTimestampNeededEvent(HandleTimestampNeeded);
          NewClient.OnTSPError += new TSBTSPErrorEvent(HandleTspError);

        }

        catch (Exception )
        {
object _Ref_NewClient;
          _Ref_NewClient = NewClient;
          ApiHelper._UAC(ref _Ref_NewClient);
NewClient = (TimestampRequest2)_Ref_NewClient;
          throw;
        }

        Result = NewClient;

      }

      else
      {
        ApiHelper._fMA(1048584, "Unsupported timestamp type");

      }


      return Result;
    }

    /// <summary>
    /// Copies this processor's validation options onto a native validator. The shared part goes
    /// through CrlReasonConverter.ApplySettings, which is given the native stores, so those must
    /// already be filled by CopyStoresToNative to have any effect. The ignore-errors argument is
    /// true whenever TolerateMinorIssues is on and otherwise equals IgnoreChainErrorsValue. For
    /// example, TolerateMinorIssues true with IgnoreChainErrors false passes true.
    /// </summary>
    protected internal void ApplyCertValidatorSettings(TElX509CertificateValidator CertValidator)
    {
      CrlReasonConverter.ApplySettings(CertValidator, RevocationOptionValue, ForceRevocationValue, false == TolerateMinorIssues ? IgnoreChainErrorsValue : true, GracePeriodValue, UseSystemCertsValue, IgnoreSystemTrustValue, UseMicrosoftCtlValue, FNativeTrustedCertificates, FNativeKnownCertificates, FNativeKnownCRLs, FNativeKnownOCSPs, FNativeBlockedCertificates, ChainOptionsMain._Jsc, ChainOptionsMain._cjA, ChainOptionsMain._Fgb);

      // These properties map one to one onto the config names that GetConfigValue and
      // SetConfigValue handle.
      CertValidator.ImplicitlyTrustSelfSignedCertificates = ImplicitlyTrustSelfSignedValue;
      CertValidator.IgnoreOCSPNoCheckExtension = IgnoreOcspNoCheckValue;
      CertValidator.PromoteLongOCSPResponses = PromoteLongOcspValue;
      CertValidator.CheckValidityPeriodForTrusted = CheckValidityPeriodValue;
      CertValidator.ForceCompleteChainValidationForTrusted = ForceCompleteTrustedValue;
      CertValidator.CacheValidationResults = UseValidationCacheValue;
      CertValidator.CachedCRLOverlapTime = CachedCrlOverlapValue;
      CertValidator.CachedOCSPResponseOverlapTime = CachedOcspOverlapValue;
      CertValidator.IgnoreChainLoops = IgnoreChainLoopsValue;
      CertValidator.DislikeOpenEndedOCSPs = DislikeOpenEndedValue;

      CertValidator.CheckTrustedLists = CheckTrustedListsValue;
      CertValidator.UseDefaultTrustedLists = UseDefaultListsValue;
      // The lists are copied as text, so later edits to CustomTrustedLists do not change a
      // validator that is already configured.
      CertValidator.CustomTrustedLists.Text = FCustomTrustedLists.Text;


    }

    /// <summary>
    /// Applies the network, validation and chain settings shared with the chain validator to an
    /// HTTPS client.
    /// </summary>
    protected internal void ApplyHTTPClientSettings(TElHTTPSClient Client)
    {
      HttpSettingsApplier.ApplySettings(Client, ValidationContextMain, ValidationSettingsMain, ChainOptionsMain);

    }

    /// <summary>
    /// Subscribes this processor's TLS handlers to an HTTPS client. Each handler is removed before
    /// it is added, so calling this more than once for the same client still leaves a single
    /// subscription per event. It also resets CertificateNeededIndex, so the next
    /// client-certificate request reports to the listener again.
    /// </summary>
    protected internal void SetupHTTPClientEvents(TElHTTPSClient HTTPClient)
    {
      CertificateNeededIndex = -1;

      HTTPClient.OnCertificateValidate -= tsbCertificateValidateEventCallback;
      HTTPClient.OnCertValidatorPrepared -= tsbsslCertValidatorPreparedEventCallback;
      HTTPClient.OnCertValidatorFinished -= tsbsslCertValidatorFinishedEventCallback;
      HTTPClient.OnTLSPrepare -= HandleTlsPrepare;
      HTTPClient.OnTLSEstablished -= HandleTlsEstablished;
      HTTPClient.OnTLSShutdown -= HandleTlsShutdown;

      HTTPClient.OnCertificateNeededEx -= tsbCertificateNeededExEventCallback;

      HTTPClient.OnCertificateValidate += tsbCertificateValidateEventCallback;
      HTTPClient.OnCertValidatorPrepared += tsbsslCertValidatorPreparedEventCallback;
      HTTPClient.OnCertValidatorFinished += tsbsslCertValidatorFinishedEventCallback;
      HTTPClient.OnTLSPrepare += HandleTlsPrepare;
      HTTPClient.OnTLSEstablished += HandleTlsEstablished;
      HTTPClient.OnTLSShutdown += HandleTlsShutdown;

      HTTPClient.OnCertificateNeededEx += tsbCertificateNeededExEventCallback;

    }

    /// <summary>
    /// Rebuilds the native signing chain from scratch. When asked, and when a signing certificate
    /// with a native certificate is set, that certificate is added first. The certificates of
    /// SigningChainMain follow.
    /// </summary>
    protected internal void UpdateSigningChain(bool includeSigningCertificate)
    {
      FNativeSigningChain.Clear();


      if (includeSigningCertificate && SigningCertificateMain != null && SigningCertificateMain.NativeCertificate != null)
      {
        FNativeSigningChain.Add((TElX509Certificate)SigningCertificateMain.NativeCertificate, true);

      }

      CertificateCopier.CopyCertificates(SigningChainMain, FNativeSigningChain, false, false, true);


    }

    /// <summary>
    /// Empties all seven native storages but leaves the user-facing stores. CopyStoresToNative
    /// refills five of them; the TLS client chain and signing chain are rebuilt by their own code.
    /// </summary>
    protected internal void ClearNativeStorages()
    {
      FNativeTrustedCertificates.Clear();
      FNativeBlockedCertificates.Clear();
      FNativeKnownCertificates.Clear();
      FNativeKnownCRLs.Clear();
      FNativeKnownOCSPs.Clear();
      FNativeTLSClientChain.Clear();
      FNativeSigningChain.Clear();

    }

    /// <summary>
    /// Mirrors the trusted, blocked and known stores, known CRLs and known OCSP responses into the
    /// native storages that ApplyCertValidatorSettings passes on.
    /// </summary>
    protected internal void CopyStoresToNative()
    {
      CertificateCopier.CopyCertificates(TrustedStoreMain, FNativeTrustedCertificates, true);
      CertificateCopier.CopyCertificates(BlockedStoreMain, FNativeBlockedCertificates, true);
      CertificateCopier.CopyCertificates(KnownStoreMain, FNativeKnownCertificates, true);
      CertificateCopier.CopyCRLs(KnownCrlMain, FNativeKnownCRLs, true);
      CertificateCopier.CopyOCSPs(KnownOcspMain, FNativeKnownOCSPs, true);

    }

    /// <summary>
    /// Narrower refresh used when only the known certificates may have changed, as in
    /// DoTimestampValidationStart.
    /// </summary>
    protected internal void CopyKnownCertificates()
    {
      CertificateCopier.CopyCertificates(KnownStoreMain, FNativeKnownCertificates, true);

    }

    protected internal void CopyKnownCrls()
    {
      CertificateCopier.CopyCRLs(KnownCrlMain, FNativeKnownCRLs, true);

    }

    protected internal void CopyKnownOcsps()
    {
      CertificateCopier.CopyOCSPs(KnownOcspMain, FNativeKnownOCSPs, true);

    }

    /// <summary>
    /// Finds the certificate for a signer ID. Certificates from the document (CertificateList) take
    /// precedence over KnownStoreMain, and null is returned when neither has it.
    /// </summary>
    protected internal TElX509Certificate LookupSigningCertificate(TElPKCS7Issuer Signer)
    {
      int _Index;
      TElX509Certificate Result = null;
      _Index = CertificateList.GetCertificateIndex(Signer);
      if (_Index >= 0)
      {
        Result = CertificateList._aLb(_Index).NativeCertificate;

      }

      if (Result == null && KnownStoreMain != null)
      {
        _Index = KnownStoreMain.GetCertificateIndex(Signer);
        if (_Index >= 0)
        {
          Result = KnownStoreMain._aLb(_Index).NativeCertificate;

        }


      }


      return Result;
    }

    /// <summary>
    /// Returns the CertificateList index for a certificate and adds it if it is not there. Null
    /// gives -1. An already known certificate gives its existing index without another trusted-list
    /// check. A new one is copied into a CachedItem, passed to ValidateEmbeddedCertificate, and
    /// added through _eX, whose result is returned.
    /// </summary>
    protected internal int RegisterEmbeddedCertificate(TElX509Certificate ACertificate)
    {
SignatureProcessor self = this;
      CachedItem CertData;
      int Result;
      if (ACertificate == null)
      {
        Result = -1;
        return Result;

      }

      Result = CertificateList.FindIndex(ACertificate);
      if (Result < 0)
      {
        CertData = new CachedItem();
        try
        {
          CertData.AssignCert(ACertificate, false);

        }

        catch (Exception )
        {
object _Ref_CertData;
          _Ref_CertData = CertData;
          ApiHelper._UAC(ref _Ref_CertData);
CertData = (CachedItem)_Ref_CertData;
          throw;
        }

        self.ValidateEmbeddedCertificate(CertData);

        Result = CertificateList._eX(CertData);


      }


      return Result;
    }

    /// <summary>
    /// Returns CertificateList indices for the usable certificates in a storage, in storage order,
    /// registering new ones as RegisterEmbeddedCertificate does. A null storage gives an array
    /// resized to 0. Null entries and entries with CertificateSize 0 are skipped, so the array is
    /// sized to the storage count and then trimmed to J. For a storage of 3 whose second entry is
    /// empty, the result has 2 indices.
    /// </summary>
    protected internal int[] RegisterEmbeddedCertificates(TElCustomCertStorage CertStorage)
    {
SignatureProcessor self = this;
      CachedItem CertData;
      TElX509Certificate ACertificate;
      int I, J, Index;
      int[] Result = default(int[]);
      if (CertStorage == null)
      {
        Result = ApiHelper._ytc(Result, 0);

        return Result;
      }


      Result = ApiHelper._ytc(Result, CertStorage.Count);

      J = 0;

      int last = CertStorage.Count - 1;

      I = 0;

      // The do-while runs only when last >= 0, that is, when the storage is not empty.
      if (I <= last)
      {

        do
        {
          ACertificate = CertStorage[I];
          if (ACertificate != null && ACertificate.CertificateSize != 0)
          {
            Index = CertificateList.FindIndex(ACertificate);
            if (Index < 0)
            {
              CertData = new CachedItem();
              try
              {
                CertData.AssignCert(ACertificate, false);

              }

              catch (Exception )
              {
object _Ref_CertData;
                _Ref_CertData = CertData;
                ApiHelper._UAC(ref _Ref_CertData);
CertData = (CachedItem)_Ref_CertData;
                throw;
              }

              self.ValidateEmbeddedCertificate(CertData);

              Index = CertificateList._eX(CertData);


            }


            // A certificate already in the list, or repeated within the storage, contributes its
            // existing index again.
            Result[J] = Index;
            J++;

          }

          I++;

        }

        while (!(I == last + 1));


      }

      Result = ApiHelper._ytc(Result, J);

      return Result;
    }

    /// <summary>
    /// CRL counterpart of RegisterEmbeddedCertificate. It returns -1 for null, reuses the index of
    /// a known CRL, and otherwise copies the CRL into a new CrlContainer and adds it. No
    /// trusted-list check applies here.
    /// </summary>
    protected internal int RegisterEmbeddedCRL(TElAbstractCRL ACRL)
    {
      CrlContainer CRLData;
      int Result;
      if (ACRL == null)
      {
        Result = -1;
        return Result;

      }

      Result = CrlList.FindIndex(ACRL);
      if (Result < 0)
      {
        CRLData = new CrlContainer();
        try
        {
          ((TElCertificateRevocationList)CRLData.NativeCRL).Assign(ACRL);

        }

        catch (Exception )
        {
object _Ref_CRLData;
          _Ref_CRLData = CRLData;
          ApiHelper._UAC(ref _Ref_CRLData);
CRLData = (CrlContainer)_Ref_CRLData;
          throw;
        }

        Result = CrlList._eX(CRLData);


      }


      return Result;
    }

    /// <summary>
    /// Same trimming scheme as RegisterEmbeddedCertificates. Null CRLs are skipped, and a null
    /// storage gives an empty array.
    /// </summary>
    protected internal int[] RegisterEmbeddedCRLs(TElCustomCRLStorage CRLStorage)
    {
      CrlContainer CRLData;
      TElAbstractCRL ACRL;
      int I, J, Index;
      int[] Result = default(int[]);
      if (CRLStorage == null)
      {
        Result = ApiHelper._ytc(Result, 0);

        return Result;
      }


      Result = ApiHelper._ytc(Result, CRLStorage.Count);

      J = 0;

      int last = CRLStorage.Count - 1;

      I = 0;

      if (I <= last)
      {

        do
        {
          ACRL = CRLStorage[I];
          if (ACRL != null)
          {
            Index = CrlList.FindIndex(ACRL);
            if (Index < 0)
            {
              CRLData = new CrlContainer();
              try
              {
                ((TElCertificateRevocationList)CRLData.NativeCRL).Assign(ACRL);

              }

              catch (Exception )
              {
object _Ref_CRLData;
                _Ref_CRLData = CRLData;
                ApiHelper._UAC(ref _Ref_CRLData);
CRLData = (CrlContainer)_Ref_CRLData;
                throw;
              }

              Index = CrlList._eX(CRLData);


            }


            Result[J] = Index;
            J++;

          }

          I++;

        }

        while (!(I == last + 1));


      }

      Result = ApiHelper._ytc(Result, J);

      return Result;
    }

    /// <summary>
    /// OCSP counterpart. A new response is copied into OcspEntry.NativeResponse before it is added
    /// to OcspList.
    /// </summary>
    protected internal int RegisterEmbeddedOCSP(TElOCSPResponse AResponse)
    {
      OcspEntry OCSPData;
      int Result;
      if (AResponse == null)
      {
        Result = -1;
        return Result;

      }

      Result = OcspList.FindIndex(AResponse);
      if (Result < 0)
      {
        OCSPData = new OcspEntry();
        try
        {
          OCSPData.NativeResponse.Assign(AResponse);

        }

        catch (Exception )
        {
object _Ref_OCSPData;
          _Ref_OCSPData = OCSPData;
          ApiHelper._UAC(ref _Ref_OCSPData);
OCSPData = (OcspEntry)_Ref_OCSPData;
          throw;
        }

        Result = OcspList._eX(OCSPData);


      }


      return Result;
    }

    /// <summary>
    /// Returns OcspList indices for the non-null responses in a storage, trimmed to the number
    /// filled.
    /// </summary>
    protected internal int[] RegisterEmbeddedOCSPs(TElOCSPResponseStorage OCSPStorage)
    {
      OcspEntry OCSPData;
      TElOCSPResponse ASResponse;
      int I, J, Index;
      int[] Result = default(int[]);
      if (OCSPStorage == null)
      {
        Result = ApiHelper._ytc(Result, 0);

        return Result;
      }


      Result = ApiHelper._ytc(Result, OCSPStorage.Count);

      J = 0;

      int last = OCSPStorage.Count - 1;

      I = 0;

      if (I <= last)
      {

        do
        {
          ASResponse = OCSPStorage[I];
          if (ASResponse != null)
          {
            Index = OcspList.FindIndex(ASResponse);
            if (Index < 0)
            {
              OCSPData = new OcspEntry();
              try
              {
                OCSPData.NativeResponse.Assign(ASResponse);

              }

              catch (Exception )
              {
object _Ref_OCSPData;
                _Ref_OCSPData = OCSPData;
                ApiHelper._UAC(ref _Ref_OCSPData);
OCSPData = (OcspEntry)_Ref_OCSPData;
                throw;
              }

              Index = OcspList._eX(OCSPData);


            }


            Result[J] = Index;
            J++;

          }

          I++;

        }

        while (!(I == last + 1));


      }

      Result = ApiHelper._ytc(Result, J);

      return Result;
    }

    /// <summary>
    /// Creates a TimestampEntry owned by this processor from TSPInfo, sets its type, and adds it
    /// through TimestampListMain._eX, returning that index. No lookup is made first, so each call
    /// adds an entry. The signer comes from the timestamp or, failing that, from
    /// LookupSigningCertificate; when found it is registered and its subject DN stored. All
    /// certificates carried by the timestamp are registered too.
    /// </summary>
    protected internal int RegisterEmbeddedTimestamp(int SigIndex, TElClientTSPInfo TSPInfo, int TimestampType)
    {
SignatureProcessor self = this;
      TimestampEntry TSPData = new TimestampEntry();
      TSPData.AssignTSPInfo(TSPInfo);
      TSPData._dMb = this;
      TSPData._G3b = TimestampType;

      // TSPInfo is dereferenced without a check, so callers must pass a non-null timestamp.
      TElX509Certificate SigCert = TSPInfo.GetSignerCertificate();
      if (SigCert == null)
      {
        SigCert = self.LookupSigningCertificate(TSPInfo.GetSignerID());

      }

      if (SigCert != null)
      {
        TSPData._REB(self.RegisterEmbeddedCertificate(SigCert));
        TSPData._SOA = SigCert.SubjectRDN.SaveToDNString();

      }

      TSPData._U2 = self.RegisterEmbeddedCertificates(TSPInfo.Certificates);
      // A negative SigIndex leaves the entry unlinked from any signature. Otherwise it receives
      // that signature's _68c value.
      if (SigIndex >= 0)
      {
        TSPData._Znb(SignatureListMain._u4B(SigIndex)._68c);

      }

      int Result;
      Result = TimestampListMain._eX(TSPData);

      return Result;
    }

    /// <summary>
    /// Links a signature entry to its signer by CertificateList index and copies four descriptive
    /// fields from the cached certificate. A null certificate sets the index to -1 and empties
    /// those fields, so details of a previous signer do not remain.
    /// </summary>
    protected internal void SetSignatureSignerCertificate(SignatureEntry NeoSig, TElX509Certificate SignerCertificate)
    {
SignatureProcessor self = this;
      if (SignerCertificate != null)
      {
        NeoSig._HsA = self.RegisterEmbeddedCertificate(SignerCertificate);

        CachedItem CertData;
        CertData = CertificateList[NeoSig._HsA];
        NeoSig._pUB = CertData._HPb;
        NeoSig._reA = CertData._j4b;
        NeoSig._i5B = CertData._2bA;
        NeoSig._rAc = CertData._VMB;

      }

      else
      {
        NeoSig._HsA = -1;
        NeoSig._pUB = "";
        NeoSig._reA = "";
        NeoSig._i5B = ApiHelper._4Ic();
        NeoSig._rAc = ApiHelper._4Ic();

      }

    }

    /// <summary>
    /// Called twice by the constructor, for SignatureListMain and SignatureSelection. The base body
    /// calls ApiHelper._lBB and returns null. Because the call happens inside the constructor, an
    /// override runs before the derived class's constructor body.
    /// </summary>
    protected internal virtual SignatureListBase CreateSignatureList()
    {
      SignatureListBase Result = null;

ApiHelper._lBB();


      return Result;
    }

    /// <summary>
    /// The accessors below read or write the backing fields. The store setters copy, and the
    /// signing-certificate setter clones.
    /// </summary>
    public string GetProfileName()
    {
      string Result;
      Result = ProfileNameValue;
      return Result;

    }

    public void SetProfileName(string value)
    {
      ProfileNameValue = value;

    }

    public Stream GetInputStream()
    {
      Stream Result;
      Result = InputStreamValue;
      return Result;

    }

    public void SetInputStream(Stream value)
    {
      InputStreamValue = value;

    }

    public byte[] GetCustomData()
    {
      byte[] Result;
      Result = CustomDataValue;
      return Result;

    }

    /// <summary>
    /// The stored array is the result of ApiHelper._cCA(value), not the caller's variable itself.
    /// </summary>
    public void SetCustomData(byte[] value)
    {
      CustomDataValue = ApiHelper._cCA(value);

    }

    public string GetDescription()
    {
      string Result;
      Result = DescriptionValue;
      return Result;

    }

    public void SetDescription(string value)
    {
      DescriptionValue = value;

    }

    public Stream GetOutputStream()
    {
      Stream Result;
      Result = OutputStreamValue;
      return Result;

    }

    public void SetOutputStream(Stream value)
    {
      OutputStreamValue = value;

    }

    /// <summary>
    /// There is no setter here. ResetState sets the field to ApiHelper._4Ic.
    /// </summary>
    public byte[] GetResultData()
    {
      byte[] Result;
      Result = ResultDataValue;
      return Result;

    }

    public CertStore GetTrustedStoreRef()
    {
      CertStore Result;
      Result = TrustedStoreRef;
      return Result;
    }

    /// <summary>
    /// Assigning the same reference the getter returned is a no-op. A different store is copied
    /// into TrustedStoreMain through _bCA and Main is exposed again. Null empties Main, and the
    /// getter returns null until a store is set.
    /// </summary>
    public void SetTrustedStoreRef(CertStore value)
    {
      if ((object)value != (object)TrustedStoreRef)
      {
        if (value != null)
        {
          TrustedStoreMain._bCA(value);
          TrustedStoreRef = TrustedStoreMain;

        }

        else
        {
          TrustedStoreMain.Clear();
          TrustedStoreRef = null;

        }


      }

    }

    public CertStore GetKnownStoreRef()
    {
      CertStore Result;
      Result = KnownStoreRef;
      return Result;
    }

    /// <summary>
    /// Same copy-in rules as SetTrustedStoreRef, applied to the known-certificates store that
    /// CopyKnownCertificates and LookupSigningCertificate read.
    /// </summary>
    public void SetKnownStoreRef(CertStore value)
    {
      if ((object)value != (object)KnownStoreRef)
      {
        if (value != null)
        {
          KnownStoreMain._bCA(value);
          KnownStoreRef = KnownStoreMain;

        }

        else
        {
          KnownStoreMain.Clear();
          KnownStoreRef = null;

        }


      }

    }

    public CertStore GetBlockedStoreRef()
    {
      CertStore Result;
      Result = BlockedStoreRef;
      return Result;
    }

    /// <summary>
    /// Same copy-in rules, applied to the blocked store that is mirrored into
    /// FNativeBlockedCertificates.
    /// </summary>
    public void SetBlockedStoreRef(CertStore value)
    {
      if ((object)value != (object)BlockedStoreRef)
      {
        if (value != null)
        {
          BlockedStoreMain._bCA(value);
          BlockedStoreRef = BlockedStoreMain;

        }

        else
        {
          BlockedStoreMain.Clear();
          BlockedStoreRef = null;

        }


      }

    }

    public CrlList GetKnownCrlRef()
    {
      CrlList Result;
      Result = KnownCrlRef;
      return Result;
    }

    /// <summary>
    /// Same copy-in rules for the known CRLs that CopyKnownCrls mirrors.
    /// </summary>
    public void SetKnownCrlRef(CrlList value)
    {
      if ((object)value != (object)KnownCrlRef)
      {
        if (value != null)
        {
          KnownCrlMain._bCA(value);
          KnownCrlRef = KnownCrlMain;

        }

        else
        {
          KnownCrlMain.Clear();
          KnownCrlRef = null;

        }


      }

    }

    public OcspResponseList GetKnownOcspRef()
    {
      OcspResponseList Result;
      Result = KnownOcspRef;
      return Result;
    }

    /// <summary>
    /// Same copy-in rules for the known OCSP responses that CopyKnownOcsps mirrors.
    /// </summary>
    public void SetKnownOcspRef(OcspResponseList value)
    {
      if ((object)value != (object)KnownOcspRef)
      {
        if (value != null)
        {
          KnownOcspMain._bCA(value);
          KnownOcspRef = KnownOcspMain;

        }

        else
        {
          KnownOcspMain.Clear();
          KnownOcspRef = null;

        }


      }

    }

    /// <summary>
    /// Returns whatever the last SyncCollections or selection set the view to. This may be a list
    /// owned by an entry.
    /// </summary>
    public CertStore GetChainCertificatesRef()
    {
      CertStore Result;
      Result = ChainCertificatesRef;
      return Result;
    }

    public CrlList GetChainCrlsRef()
    {
      CrlList Result;
      Result = ChainCrlsRef;
      return Result;
    }

    public OcspResponseList GetChainOcspsRef()
    {
      OcspResponseList Result;
      Result = ChainOcspsRef;
      return Result;
    }

    public CachedItem GetSigningCertificate()
    {
      CachedItem Result;
      Result = SigningCertificateMain;
      return Result;

    }

    /// <summary>
    /// The current item goes through ApiHelper._UAC first. A non-null value is cloned into a fresh
    /// CachedItem, so the processor keeps its own copy of the certificate. Null only clears.
    /// </summary>
    public void SetSigningCertificate(CachedItem value)
    {
object _Ref_kR;
      _Ref_kR = SigningCertificateMain;
      ApiHelper._UAC(ref _Ref_kR);
SigningCertificateMain = (CachedItem)_Ref_kR;
      if (value != null)
      {
        SigningCertificateMain = new CachedItem();
        value.NativeCertificate.Clone((TElX509Certificate)SigningCertificateMain.NativeCertificate, true);

      }


    }

    public CertStore GetSigningChainRef()
    {
      CertStore Result;
      Result = SigningChainRef;
      return Result;
    }

    /// <summary>
    /// Same copy-in rules, applied to the signing chain that UpdateSigningChain reads.
    /// </summary>
    public void SetSigningChainRef(CertStore value)
    {
      if ((object)value != (object)SigningChainRef)
      {
        if (value != null)
        {
          SigningChainMain._bCA(value);
          SigningChainRef = SigningChainMain;

        }

        else
        {
          SigningChainMain.Clear();
          SigningChainRef = null;

        }


      }

    }

    /// <summary>
    /// The remaining getters expose owned objects directly, so changes made through them affect
    /// this processor.
    /// </summary>
    public CrlProcessor GetAsyncState()
    {
      CrlProcessor Result;
      Result = AsyncStateMain;
      return Result;
    }

    public ValidationSettings GetValidationSettings()
    {
      ValidationSettings Result;
      Result = ValidationSettingsMain;
      return Result;
    }

    public NetworkSettings GetValidationContext()
    {
      NetworkSettings Result;
      Result = ValidationContextMain;
      return Result;
    }

    public ChainOptions GetChainOptions()
    {
      ChainOptions Result;
      Result = ChainOptionsMain;
      return Result;
    }

    public CertStore GetClientChainRef()
    {
      CertStore Result;
      Result = ClientChainRef;
      return Result;
    }

    /// <summary>
    /// Same copy-in rules. Setting null also makes the certificate-needed callback offer nothing
    /// and the validate callback empty the native client chain.
    /// </summary>
    public void SetClientChainRef(CertStore value)
    {
      if ((object)value != (object)ClientChainRef)
      {
        if (value != null)
        {
          ClientChainMain._bCA(value);
          ClientChainRef = ClientChainMain;

        }

        else
        {
          ClientChainMain.Clear();
          ClientChainRef = null;

        }


      }

    }

    /// <summary>
    /// Server certificates seen during TLS are collected here, and ResetState clears them.
    /// </summary>
    public CertStore GetTlsCertificates()
    {
      CertStore Result;
      Result = TlsCertificatesMain;
      return Result;
    }

    public bool GetCheckTrustedLists()
    {
      bool Result;
      Result = CheckTrustedListsValue;
      return Result;

    }

    public void SetCheckTrustedLists(bool value)
    {
      CheckTrustedListsValue = value;

    }

    public bool GetForceRevocationCheck()
    {
      bool Result;
      Result = ForceRevocationValue;
      return Result;

    }

    public void SetForceRevocationCheck(bool value)
    {
      ForceRevocationValue = value;

    }

    public bool GetIgnoreChainErrors()
    {
      bool Result;
      Result = IgnoreChainErrorsValue;
      return Result;

    }

    public void SetIgnoreChainErrors(bool value)
    {
      IgnoreChainErrorsValue = value;

    }

    public int GetRevocationCheckOption()
    {
      int Result;
      Result = RevocationOptionValue;
      return Result;

    }

    public void SetRevocationCheckOption([OptionNameAttribute("RevocationCheckOption")] int value)
    {
      RevocationOptionValue = value;

    }

    /// <summary>
    /// Stored as a DateTime and converted to text with ApiHelper._YYb on read and back with
    /// ApiHelper._yEc on write.
    /// </summary>
    public string GetValidationTime()
    {
      string Result;
      Result = ApiHelper._YYb(ValidationTimeValue);
      return Result;

    }

    public void SetValidationTime(string value)
    {
      ValidationTimeValue = ApiHelper._yEc(value);

    }

    /// <summary>
    /// Used by HandleBeforeTimestamp, where an empty value leaves the request's own algorithm
    /// unchanged.
    /// </summary>
    public string GetHashAlgorithm()
    {
      string Result;
      Result = HashAlgorithmValue;
      return Result;

    }

    public void SetHashAlgorithm(string value)
    {
      HashAlgorithmValue = value;

    }

    public string GetExtraInfo()
    {
      string Result;
      Result = ExtraInfoValue;
      return Result;

    }

    public void SetExtraInfo(string value)
    {
      ExtraInfoValue = value;

    }

    public bool IsFinalizedState()
    {
      bool Result;
      Result = IsFinalizedValue;
      return Result;

    }

    public bool GetRelaxedValidation()
    {
      bool Result;
      Result = RelaxedValidationValue;
      return Result;

    }

    public void SetRelaxedValidation(bool value)
    {
      RelaxedValidationValue = value;

    }

    /// <summary>
    /// Points at TimestampListMain or TimestampSelection, depending on the last selection.
    /// </summary>
    public TimestampList GetActiveTimestamps()
    {
      TimestampList Result;
      Result = ActiveTimestampsRef;
      return Result;

    }

    /// <summary>
    /// Updates a certificate's qualified-status information from the default and custom trusted
    /// lists. It downloads them with a temporary HTTPS client configured like the other clients
    /// here. When CheckTrustedListsValue is false it returns at once, and registering a certificate
    /// then needs no network access.
    /// </summary>
    public void ValidateEmbeddedCertificate(CachedItem certificate)
    {
SignatureProcessor self = this;
      if (!CheckTrustedListsValue)
      {
        return;

      }


      TElHTTPSClient Client = new TElHTTPSClient();
      try
      {
        // While the lists download, the TLS validate callback checks the server certificate's
        // validity. The flag is reset in finally so it cannot leak into document validation.
        SuppressValidationValue = true;
        Client.OnCertificateValidate += tsbCertificateValidateEventCallback;
        // Settings and cookie caching are applied to the temporary client before it is used, the
        // same as for timestamp clients.
        self.ApplyHTTPClientSettings(Client);
        SetupCookieCaching(Client);

        // Automatic validation is on, so the callback attached above receives the computed
        // validity and makes the acceptance decision.
        Client.AutoValidateCertificates = true;
        try
        {
          // The time passed is ApiHelper._FgB() at this moment, not ValidationTimeValue.
          certificate.UpdateQualifiedInfo(UseDefaultListsValue, FCustomTrustedLists, Client, null, ApiHelper._FgB());

        }

        catch (Exception ex)
        {
          if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
          {
            throw;
          }

        }

      }

      finally
      {
        SuppressValidationValue = false;
// The temporary client goes through ApiHelper._UAC after the flag is reset.
object _Ref_Client;
        _Ref_Client = Client;
        ApiHelper._UAC(ref _Ref_Client);
Client = (TElHTTPSClient)_Ref_Client;
      }


    }

    /// <summary>
    /// Reads a named setting as text. Names starting with "NewSignature." go to the pending
    /// signature and names of the form "Signatures[n].Name" to stored signature n. A bare name that
    /// the pending entry recognises is also answered by it, and only then are this processor's own
    /// names matched, with the rest going to the base class. A property known to NewSignatureRef
    /// therefore shadows a processor setting of the same name.
    /// </summary>
    protected internal override string GetConfigValue(string propName)
    {
      string indexStr, subName;
      int pos;
      string result = default(string);
      if (SBStrUtils.__Global.StringStartsWith(propName, "NewSignature.", true))
      {
        // 13 is the length of "NewSignature.", so that prefix is removed and the rest is passed
        // through ApiHelper._Um as the sub-name.
        subName = ApiHelper._Um(SBStrUtils.__Global.StringRemove(propName, 0, 13));
        if (NewSignatureMain._npb(subName))
        {
          return NewSignatureMain._ZUB(subName);
        }
        ApiHelper._Iqc("Unknown config property name: " + propName);
      }
      else if (SBStrUtils.__Global.StringStartsWith(propName, "Signatures[", true))
      {
        // The index text is cut between ApiHelper._Fwb() and pos, and the sub-name is taken from
        // pos + 1. A pos before ApiHelper._Fwb() is reported as an unknown name.
        pos = ApiHelper._nQb(propName, '.'.ToString());
        if (pos < ApiHelper._Fwb())
        {
          ApiHelper._Iqc("Unknown config property name: " + propName);
        }
        indexStr = ApiHelper._Um(ApiHelper._OL(propName, ApiHelper._Fwb(), pos + ApiHelper._uwb() - 1));
        subName = ApiHelper._Um(ApiHelper._i4B(propName, pos + 1));
        pos = ApiHelper._41B(indexStr);
        // Only 0 to Count-1 are accepted. With two signatures, "Signatures[2]." gives "Index out
        // of bounds".
        if ((0 <= pos) && (pos < SignatureListMain.Count))
        {
          if (SignatureListMain._u4B(pos)._npb(subName))
          {
            return SignatureListMain._u4B(pos)._ZUB(subName);
          }
          ApiHelper._Iqc("Unknown config property name: " + propName);
        }
        else
        {
          ApiHelper._Iqc("Index out of bounds");
        }
      }
      else if ((NewSignatureRef != null) && NewSignatureRef._npb(propName))
      {
        return NewSignatureRef._ZUB(propName);
      }
      else if (ApiHelper._8ac(propName, "GracePeriod"))
      {
        // Own values are formatted by GetFactory(), the shared ProcessorFactory.Instance.
        return GetFactory()._tIB(GracePeriodValue);
      }
      else if (ApiHelper._8ac(propName, "ForceCompleteChainValidation"))
      {
        return GetFactory()._F7B(ForceCompleteChainValue);
      }
      else if (ApiHelper._8ac(propName, "TolerateMinorChainIssues"))
      {
        return GetFactory()._F7B(TolerateMinorIssues);
      }
      else if (ApiHelper._8ac(propName, "UseSystemCertificates"))
      {
        return GetFactory()._F7B(UseSystemCertsValue);
      }
      else if (ApiHelper._8ac(propName, "IgnoreSystemTrust"))
      {
        return GetFactory()._F7B(IgnoreSystemTrustValue);
      }
      else if (ApiHelper._8ac(propName, "UseMicrosoftCTL"))
      {
        return GetFactory()._F7B(UseMicrosoftCtlValue);
      }
      else if (ApiHelper._8ac(propName, "ImplicitlyTrustSelfSignedCertificates"))
      {
        return GetFactory()._F7B(ImplicitlyTrustSelfSignedValue);
      }
      else if (ApiHelper._8ac(propName, "IgnoreOCSPNoCheckExtension"))
      {
        return GetFactory()._F7B(IgnoreOcspNoCheckValue);
      }
      else if (ApiHelper._8ac(propName, "PromoteLongOCSPResponses"))
      {
        return GetFactory()._F7B(PromoteLongOcspValue);
      }
      else if (ApiHelper._8ac(propName, "CheckValidityPeriodForTrusted"))
      {
        return GetFactory()._F7B(CheckValidityPeriodValue);
      }
      else if (ApiHelper._8ac(propName, "ForceCompleteChainValidationForTrusted"))
      {
        return GetFactory()._F7B(ForceCompleteTrustedValue);
      }
      else if (ApiHelper._8ac(propName, "UseValidationCache"))
      {
        return GetFactory()._F7B(UseValidationCacheValue);
      }
      else if (ApiHelper._8ac(propName, "CachedCRLOverlapTime"))
      {
        return GetFactory()._tIB(CachedCrlOverlapValue);
      }
      else if (ApiHelper._8ac(propName, "CachedOCSPResponseOverlapTime"))
      {
        return GetFactory()._tIB(CachedOcspOverlapValue);
      }
      else if (SBStrUtils.__Global.StringEquals(propName, "IgnoreChainLoops", true))
      {
        return GetFactory()._F7B(IgnoreChainLoopsValue);
      }
      else if (SBStrUtils.__Global.StringEquals(propName, "DislikeOpenEndedOCSPs", true))
      {
        return GetFactory()._F7B(DislikeOpenEndedValue);
      }
      else if (ApiHelper._8ac(propName, "IgnoreChainValidationErrors"))
      {
        return GetFactory()._F7B(IgnoreChainErrorsValue);
      }
      else if ((ChainValidator != null) && ApiHelper._8ac(propName, "ChainInterimResult"))
      {
        return GetFactory()._tIB(ChainValidator._qh);
      }
      else if ((ChainValidator != null) && ApiHelper._8ac(propName, "ChainInterimDetails"))
      {
        return GetFactory()._tIB(ChainValidator._1tB);
      }
      else if ((ChainValidator != null) && ApiHelper._8ac(propName, "ChainCurrentCert"))
      {
        return GetFactory()._rxB(CrlReasonConverter.EncodeConfigCert(ChainValidator.ChainCurrentCert));
      }
      else if ((ChainValidator != null) && ApiHelper._8ac(propName, "ChainCurrentCACert"))
      {
        return GetFactory()._rxB(CrlReasonConverter.EncodeConfigCert(ChainValidator.ChainCurrentCACert));
      }
      else if ((ChainValidator != null) && ApiHelper._8ac(propName, "ChainCurrentCRLSize"))
      {
        return GetFactory()._tIB(ChainValidator.ChainCurrentCRL.CRLSize);
      }
      else if ((ChainValidator != null) && ApiHelper._8ac(propName, "ChainCurrentCRL"))
      {
        return GetFactory()._rxB(CrlReasonConverter.EncodeConfigCRL(ChainValidator.ChainCurrentCRL));
      }
      else if ((ChainValidator != null) && ApiHelper._8ac(propName, "ChainCurrentOCSP"))
      {
        return GetFactory()._rxB(CrlReasonConverter.EncodeConfigOCSP(ChainValidator.ChainCurrentOCSP));
      }
      else if ((ChainValidator != null) && ApiHelper._8ac(propName, "ChainCurrentOCSPSigner"))
      {
        return GetFactory()._rxB(CrlReasonConverter.EncodeConfigCert(ChainValidator.ChainCurrentOCSPSigner));
      }
      else if (ApiHelper._8ac(propName, "TLSClientAuthRequested"))
      {
        return GetFactory()._F7B(TlsStateMain._sK);
      }
      else if (ApiHelper._8ac(propName, "TLSValidationLog"))
      {
        return GetFactory()._rxB(TlsStateMain._aVc);
      }
      else if (ApiHelper._8ac(propName, "TLSChainValidationResult"))
      {
        return GetFactory()._tIB(TlsStateMain._Ys);
      }
      else if (ApiHelper._8ac(propName, "TLSChainValidationDetails"))
      {
        return GetFactory()._tIB(TlsStateMain._XtB);
      }
      else if (ApiHelper._8ac(propName, "UseValidatorSettingsForTLSValidation"))
      {
        return GetFactory()._F7B(UseValidatorSettingsValue);
      }
      else if (ApiHelper._8ac(propName, "TimestampResponse"))
      {
        return GetFactory()._rxB(TimestampResponseValue);
      }
      else if (ApiHelper._8ac(propName, "TspHashAlgorithm"))
      {
        return GetFactory()._rxB(TspHashAlgorithmName);
      }
      else if (ApiHelper._8ac(propName, "TspReqPolicy"))
      {
        return GetFactory()._rxB(TspRequestPolicy);
      }
      else if (ApiHelper._8ac(propName, "TspAttemptCount"))
      {
        return GetFactory()._tIB(TspAttemptCountValue);
      }
      else if (ApiHelper._8ac(propName, "SchemeParams"))
      {
        return GetFactory()._rxB(SchemeParams);
      }
      else if (ApiHelper._8ac(propName, "AsyncDocumentID"))
      {
        return GetFactory()._rxB(AsyncStateMain._rYb);
      }
      else if (ApiHelper._8ac(propName, "UseDefaultTSLs") || ApiHelper._8ac(propName, "UseDefaultTrustedLists"))
      {
        return GetFactory()._F7B(UseDefaultListsValue);
      }
      else if (ApiHelper._8ac(propName, "CustomTSLs") || ApiHelper._8ac(propName, "CustomTrustedLists"))
      {
        // The list is encoded into one text value by CustomTslCodec, and SetConfigValue decodes it
        // back into the same list.
        return GetFactory()._rxB(CustomTslCodec.EncodeCustomTSLsConfigProp(FCustomTrustedLists));
      }
      else if (ApiHelper._8ac(propName, "TempPath"))
      {
        return GetFactory()._rxB(TempPath);
      }
      else
      {
        return base.GetConfigValue(propName);
      }
      return result;
    }

    /// <summary>
    /// Writes a named setting, with the same routing order as GetConfigValue. Names that have a
    /// read branch there but none here, such as ChainCurrentCert, the CRL and OCSP chain values and
    /// the TLS* results, fall through to base.SetConfigValue.
    /// </summary>
    protected internal override void SetConfigValue(string propName, string value)
    {
      string indexStr, subName;
      if (SBStrUtils.__Global.StringStartsWith(propName, "NewSignature.", true))
      {
        // The same 13-character prefix removal as in GetConfigValue.
        subName = ApiHelper._Um(SBStrUtils.__Global.StringRemove(propName, 0, 13));
        if (NewSignatureMain._npb(subName))
        {
          NewSignatureMain._Ejc(subName, value);
        }
        else
        {
          ApiHelper._Iqc("Unknown config property name: " + propName);
        }
      }
      else if (SBStrUtils.__Global.StringStartsWith(propName, "Signatures[", true))
      {
        int _PosColon;
        _PosColon = ApiHelper._nQb(propName, '.'.ToString());
        if (_PosColon < ApiHelper._Fwb())
        {
          ApiHelper._Iqc("Unknown config property name: " + propName);
        }
        indexStr = ApiHelper._Um(ApiHelper._OL(propName, ApiHelper._Fwb(), _PosColon + ApiHelper._uwb() - 1));
        subName = ApiHelper._Um(ApiHelper._i4B(propName, _PosColon + 1));
        _PosColon = ApiHelper._41B(indexStr);
        // The index is range-checked against SignatureListMain.Count before the entry is written.
        if ((0 <= _PosColon) && (_PosColon < SignatureListMain.Count))
        {
          if (SignatureListMain._u4B(_PosColon)._npb(subName))
          {
            SignatureListMain._u4B(_PosColon)._Ejc(subName, value);
          }
          else
          {
            ApiHelper._Iqc("Unknown config property name: " + propName);
          }
        }
        else
        {
          ApiHelper._Iqc("Index out of bounds");
        }
      }
      else if ((NewSignatureRef != null) && NewSignatureRef._npb(propName))
      {
        NewSignatureRef._Ejc(propName, value);
      }
      else if (ApiHelper._8ac(propName, "GracePeriod"))
      {
        GracePeriodValue = GetFactory()._5HB(value);
      }
      else if (ApiHelper._8ac(propName, "ForceCompleteChainValidation"))
      {
        ForceCompleteChainValue = GetFactory()._Wx(value);
      }
      else if (ApiHelper._8ac(propName, "TolerateMinorChainIssues"))
      {
        TolerateMinorIssues = GetFactory()._Wx(value);
      }
      else if (ApiHelper._8ac(propName, "UseSystemCertificates"))
      {
        UseSystemCertsValue = GetFactory()._Wx(value);
      }
      else if (ApiHelper._8ac(propName, "IgnoreSystemTrust"))
      {
        IgnoreSystemTrustValue = GetFactory()._Wx(value);
      }
      else if (ApiHelper._8ac(propName, "UseMicrosoftCTL"))
      {
        UseMicrosoftCtlValue = GetFactory()._Wx(value);
      }
      else if (ApiHelper._8ac(propName, "ImplicitlyTrustSelfSignedCertificates"))
      {
        ImplicitlyTrustSelfSignedValue = GetFactory()._Wx(value);
      }
      else if (ApiHelper._8ac(propName, "IgnoreOCSPNoCheckExtension"))
      {
        IgnoreOcspNoCheckValue = GetFactory()._Wx(value);
      }
      else if (ApiHelper._8ac(propName, "PromoteLongOCSPResponses"))
      {
        PromoteLongOcspValue = GetFactory()._Wx(value);
      }
      else if (ApiHelper._8ac(propName, "CheckValidityPeriodForTrusted"))
      {
        CheckValidityPeriodValue = GetFactory()._Wx(value);
      }
      else if (ApiHelper._8ac(propName, "ForceCompleteChainValidationForTrusted"))
      {
        ForceCompleteTrustedValue = GetFactory()._Wx(value);
      }
      else if (ApiHelper._8ac(propName, "UseValidationCache"))
      {
        UseValidationCacheValue = GetFactory()._Wx(value);
      }
      else if (ApiHelper._8ac(propName, "CachedCRLOverlapTime"))
      {
        CachedCrlOverlapValue = GetFactory()._5HB(value);
      }
      else if (ApiHelper._8ac(propName, "CachedOCSPResponseOverlapTime"))
      {
        CachedOcspOverlapValue = GetFactory()._5HB(value);
      }
      else if (ApiHelper._8ac(propName, "IgnoreChainLoops"))
      {
        IgnoreChainLoopsValue = Components.ComponentDescriptor.ValueFormatter._Wx(value);
      }
      else if (ApiHelper._8ac(propName, "DislikeOpenEndedOCSPs"))
      {
        DislikeOpenEndedValue = Components.ComponentDescriptor.ValueFormatter._Wx(value);
      }
      else if (ApiHelper._8ac(propName, "IgnoreChainValidationErrors"))
      {
        IgnoreChainErrorsValue = GetFactory()._Wx(value);
      }
      else if ((ChainValidator != null) && ApiHelper._8ac(propName, "ChainInterimResult"))
      {
        // Only these two Chain* values have write branches here, and only while a validator
        // exists.
        ChainValidator._qh = GetFactory()._5HB(value);
      }
      else if ((ChainValidator != null) && ApiHelper._8ac(propName, "ChainInterimDetails"))
      {
        ChainValidator._1tB = GetFactory()._5HB(value);
      }
      else if (ApiHelper._8ac(propName, "UseValidatorSettingsForTLSValidation"))
      {
        UseValidatorSettingsValue = GetFactory()._Wx(value);
      }
      else if (ApiHelper._8ac(propName, "TimestampResponse"))
      {
        TimestampResponseValue = GetFactory()._B8(value);
      }
      else if (ApiHelper._8ac(propName, "TspHashAlgorithm"))
      {
        // The stored value is the result of CertificateHelper._SaC, and that result is what
        // GetConfigValue returns later.
        TspHashAlgorithmName = CertificateHelper._SaC(GetFactory()._B8(value));
      }
      else if (ApiHelper._8ac(propName, "TspReqPolicy"))
      {
        TspRequestPolicy = GetFactory()._B8(value);
      }
      else if (ApiHelper._8ac(propName, "TspAttemptCount"))
      {
        TspAttemptCountValue = GetFactory()._5HB(value);
      }
      else if (ApiHelper._8ac(propName, "SchemeParams"))
      {
        SchemeParams = GetFactory()._B8(value);
      }
      else if (ApiHelper._8ac(propName, "AsyncDocumentID"))
      {
        AsyncStateMain._rYb = GetFactory()._B8(value);
      }
      else if (ApiHelper._8ac(propName, "UseDefaultTSLs") || ApiHelper._8ac(propName, "UseDefaultTrustedLists"))
      {
        UseDefaultListsValue = GetFactory()._Wx(value);
      }
      else if (ApiHelper._8ac(propName, "CustomTSLs") || ApiHelper._8ac(propName, "CustomTrustedLists"))
      {
        // Decoded into the existing list object, so the CustomTrustedLists property sees the
        // change.
        CustomTslCodec.DecodeCustomTSLsConfigProp(GetFactory()._B8(value), FCustomTrustedLists);
      }
      else if (ApiHelper._8ac(propName, "TempPath"))
      {
        TempPath = GetFactory()._B8(value);
      }
      else
      {
        base.SetConfigValue(propName, value);
      }

    }

    /// <summary>
    /// Runs the base initialization first and then restores this processor's defaults, so settings
    /// changed before Initialize are reset.
    /// </summary>
    protected internal override void Initialize()
    {
SignatureProcessor self = this;
      base.Initialize();
      self.ResetState();

    }

    /// <summary>
    /// Points every public view back at the full lists: the active signatures and timestamps at the
    /// main lists, and the chain views at the document-wide certificate, CRL and OCSP lists.
    /// SelectInfo calls it when resetLists is true, and the timestamp validation callbacks call it
    /// every time.
    /// </summary>
    protected internal virtual void SyncCollections()
    {
      ActiveSignatures = SignatureListMain;
      ActiveTimestampsRef = TimestampListMain;
      ChainCertificatesRef = CertificateList;
      ChainCrlsRef = CrlList;
      ChainOcspsRef = OcspList;
    }

    /// <summary>
    /// Narrows the public views for one entity, or clears them when the label is empty, according
    /// to the bits of infoType. 30495 is the sum of every bit handled here: 1+2+4+8+16 = 31,
    /// 256+512+1024 = 1792, and 4096+8192+16384 = 28672. A value with none of these bits does
    /// nothing.
    /// </summary>
    protected internal virtual void ApplyInfoType(string entityLabel, int infoType)
    {
      if ((infoType & 30495) == 0)
      {
        return;
      }
      // Bits that would fill the same view twice are rejected with code 1048577. Bits 1, 2, 8 and
      // 4 conflict pairwise, except 8 with 4. Bits 16, 256 and 4096 all write the certificate
      // view, 512 and 8192 the CRL view, and 1024 and 16384 the OCSP view. For example, 16|256 =
      // 272 is rejected.
      if (((infoType & 1) > 0 && (infoType & 2) > 0) || ((infoType & 1) > 0 && (infoType & 8) > 0) || ((infoType & 1) > 0 && (infoType & 4) > 0) ||
          ((infoType & 2) > 0 && (infoType & 8) > 0) || ((infoType & 2) > 0 && (infoType & 4) > 0) ||
          ((infoType & 16) > 0 && (infoType & 256) > 0) || ((infoType & 16) > 0 && (infoType & 4096) > 0) || ((infoType & 256) > 0 && (infoType & 4096) > 0) ||
          ((infoType & 512) > 0 && (infoType & 8192) > 0) ||
          ((infoType & 1024) > 0 && (infoType & 16384) > 0))
      {
        ApiHelper._T0c(1048577, "Invalid value of parameter \"{0}\"", new object[] {
          "InfoType"});
      }
      // With an empty label, bit 1 is invalid. Bit 2 leaves both selections empty and active, and
      // bits 8 and 4 select entries whose compared name equals the empty string. Any chain bit
      // leaves the matching view empty.
      if (ApiHelper._IbB(entityLabel))
      {
        if ((infoType & 1) > 0)
        {
          ApiHelper._T0c(1048577, "Invalid value of parameter \"{0}\"", new object[] {
            "InfoType"});
        }
        if ((infoType & 2) > 0)
        {
          SignatureSelection.Clear();
          TimestampSelection.Clear();
          ActiveSignatures = SignatureSelection;
          ActiveTimestampsRef = TimestampSelection;
        }
        if ((infoType & 8) > 0)
        {
          SelectSignaturesByAlias("");
        }
        if ((infoType & 4) > 0)
        {
          SelectTimestampsByName("");
        }
        if ((infoType & 16) > 0)
        {
          ChainCertificatesMain.Clear();
          ChainCertificatesRef = ChainCertificatesMain;
        }
        if ((infoType & 256) > 0)
        {
          ChainCertificatesMain.Clear();
          ChainCertificatesRef = ChainCertificatesMain;
        }
        if ((infoType & 512) > 0)
        {
          ChainCrlsMain.Clear();
          ChainCrlsRef = ChainCrlsMain;
        }
        if ((infoType & 1024) > 0)
        {
          ChainOcspsMain.Clear();
          ChainOcspsRef = ChainOcspsMain;
        }
        if ((infoType & 4096) > 0)
        {
          ChainCertificatesMain.Clear();
          ChainCertificatesRef = ChainCertificatesMain;
        }
        if ((infoType & 8192) > 0)
        {
          ChainCrlsMain.Clear();
          ChainCrlsRef = ChainCrlsMain;
        }
        if ((infoType & 16384) > 0)
        {
          ChainOcspsMain.Clear();
          ChainOcspsRef = ChainOcspsMain;
        }
        return;
      }
      SignatureEntry _NeoSigInfo;
      TimestampEntry _NeoTSPInfo;
      string infoName;
      // The label is passed through CertificateHelper._yxB and looked up among the stored
      // signatures first.
      infoName = CertificateHelper._yxB(entityLabel);
      string _BaseInfoName;
      _BaseInfoName = infoName;
      _NeoSigInfo = null;
      int _Index;
      _Index = SignatureListMain._boc(_BaseInfoName);
      if (_Index >= 0)
      {
        _NeoSigInfo = SignatureListMain._u4B(_Index);
      }

      // The pending signature, labelled "SN", is matched only if no stored signature has the name.
      if (_NeoSigInfo == null && (SBStrUtils.__Global.StringEquals(_BaseInfoName, NewSignatureMain._Ybb)))
      {
        _NeoSigInfo = NewSignatureMain;
      }

      if (_NeoSigInfo != null)
      {
        // For a signature: bit 1 selects exactly this entry. Bits 2, 8 and 4 select by the entry's
        // names, and bit 16 walks the issuer chain from its signer. Bits 256, 512 and 1024 select
        // the certificates, CRLs and OCSP responses it lists by index.
        if ((infoType & 1) > 0)
        {
          SignatureSelection.Clear();
          TimestampSelection.Clear();
          ActiveSignatures = SignatureSelection;
          ActiveTimestampsRef = TimestampSelection;
          SignatureSelection._nXB(_NeoSigInfo);
        }
        if ((infoType & 2) > 0)
        {
          SelectSignatureByName(_NeoSigInfo._tQ);
        }
        if ((infoType & 8) > 0)
        {
          SelectSignaturesByAlias(_NeoSigInfo._68c);
        }
        if ((infoType & 4) > 0)
        {
          SelectTimestampsByName(_NeoSigInfo._68c);
        }
        if ((infoType & 16) > 0)
        {
          SelectCertificateChain(_NeoSigInfo._HsA, _NeoSigInfo._8Ab);
        }
        if ((infoType & 256) > 0)
        {
          SelectCertificatesByIndex(_NeoSigInfo._Nc);
        }
        if ((infoType & 512) > 0)
        {
          SelectCrlsByIndex(_NeoSigInfo._1Cc);
        }
        if ((infoType & 1024) > 0)
        {
          SelectOcspsByIndex(_NeoSigInfo._1E);
        }
        // The high bits point the views at lists the entry owns, without copying them or clearing
        // anything.
        if ((infoType & 4096) > 0)
        {
          ChainCertificatesRef = _NeoSigInfo._8Ab;
        }
        if ((infoType & 8192) > 0)
        {
          ChainCrlsRef = _NeoSigInfo._NVB;
        }
        if ((infoType & 16384) > 0)
        {
          ChainOcspsRef = _NeoSigInfo._9qA;
        }
        return;
      }
      // A label that matches no signature must name a timestamp.
      _Index = TimestampListMain._q2b(_BaseInfoName);
      // An unknown label is handed to CertificateHelper._Dhb before the timestamp is read.
      if (_Index < 0)
      {
        CertificateHelper._Dhb();
      }
      _NeoTSPInfo = TimestampListMain._9jc(_Index);
      // The timestamp branch uses the same bit meanings as the signature branch, applied to the
      // timestamp's own names, signer index and lists.
      if ((infoType & 1) > 0)
      {
        SignatureSelection.Clear();
        TimestampSelection.Clear();
        ActiveSignatures = SignatureSelection;
        ActiveTimestampsRef = TimestampSelection;
        TimestampSelection._nXB(_NeoTSPInfo);
      }
      if ((infoType & 2) > 0)
      {
        SelectSignatureByName(_NeoTSPInfo._WKB);
      }
      if ((infoType & 8) > 0)
      {
        SelectSignaturesByAlias(_NeoTSPInfo._VSB);
      }
      if ((infoType & 4) > 0)
      {
        SelectTimestampsByName(_NeoTSPInfo._VSB);
      }
      if ((infoType & 16) > 0)
      {
        SelectCertificateChain(_NeoTSPInfo._7vc, _NeoTSPInfo._kf);
      }
      if ((infoType & 256) > 0)
      {
        SelectCertificatesByIndex(_NeoTSPInfo._U2);
      }
      if ((infoType & 512) > 0)
      {
        SelectCrlsByIndex(_NeoTSPInfo._KUc);
      }
      if ((infoType & 1024) > 0)
      {
        SelectOcspsByIndex(_NeoTSPInfo._HwA);
      }
      if ((infoType & 4096) > 0)
      {
        ChainCertificatesRef = _NeoTSPInfo._kf;
      }
      if ((infoType & 8192) > 0)
      {
        ChainCrlsRef = _NeoTSPInfo._Jcb;
      }
      if ((infoType & 16384) > 0)
      {
        ChainOcspsRef = _NeoTSPInfo._bob;
      }

    }

    /// <summary>
    /// Creates every owned store, list and settings object and points each Ref and view at its
    /// owned or full list. It then calls ResetState, which clears and configures these objects and
    /// would fail if any were missing. The scratch lists (SignatureSelection, TimestampSelection
    /// and the Chain*Main lists) get _LIA set, unlike the document-wide lists.
    /// </summary>
    public SignatureProcessor(object owner, object context) : base(owner, context)
    {
SignatureProcessor self = this;
      EventListener = null;
      Label = "";
      ChainValidator = null;
      TrustedStoreMain = new CertStore();
      BlockedStoreMain = new CertStore();
      KnownStoreMain = new CertStore();
      KnownCrlMain = new CrlList();
      KnownOcspMain = new OcspResponseList();
      // The Refs start out aliasing the owned stores, so the public getters never return null on a
      // new instance.
      TrustedStoreRef = TrustedStoreMain;
      BlockedStoreRef = BlockedStoreMain;
      KnownStoreRef = KnownStoreMain;
      KnownCrlRef = KnownCrlMain;
      KnownOcspRef = KnownOcspMain;
      FNativeTrustedCertificates = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
      FNativeBlockedCertificates = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
      FNativeKnownCertificates = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
      FNativeKnownCRLs = new TElMemoryCRLStorage();
      FNativeKnownOCSPs = new TElOCSPResponseStorage();
      CertificateList = new CertStore();
      ChainCertificatesMain = new CertStore();
      ChainCertificatesMain._LIA = true;
      // The chain views start on the document-wide lists, which SyncCollections also restores.
      ChainCertificatesRef = CertificateList;
      CrlList = new CrlList();
      ChainCrlsMain = new CrlList();
      ChainCrlsMain._LIA = true;
      ChainCrlsRef = CrlList;
      OcspList = new OcspResponseList();
      ChainOcspsMain = new OcspResponseList();
      ChainOcspsMain._LIA = true;
      ChainOcspsRef = OcspList;
      ClientChainMain = new CertStore();
      ClientChainRef = ClientChainMain;
      TlsCertificatesMain = new CertStore();
      FNativeTLSClientChain = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
      TlsStateMain = new PinnedClientInfo();
      SigningCertificateMain = null;
      SigningChainMain = new CertStore();
      SigningChainRef = SigningChainMain;
      FNativeSigningChain = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
      ValidationSettingsMain = new ValidationSettings();
      ValidationContextMain = new NetworkSettings();
      ChainOptionsMain = new ChainOptions();
      AsyncStateMain = new CrlProcessor();
      // This virtual call runs before any subclass constructor body. SignatureSelection gets its
      // own instance from the same factory.
      SignatureListMain = CreateSignatureList();
      SignatureSelection = CreateSignatureList();
      SignatureSelection._LIA = true;
      ActiveSignatures = SignatureListMain;
      TimestampListMain = new TimestampList();
      TimestampSelection = new TimestampList();
      TimestampSelection._LIA = true;
      ActiveTimestampsRef = TimestampListMain;
      // Must come after every object above exists, because ResetState clears them and builds the
      // chain validator from the settings objects.
      self.ResetState();
      ServiceRegistry._p0()._JQ();
    }

    /// <summary>
    /// Releases the owned objects through ApiHelper._UAC before calling base.ReleaseResources last.
    /// Aliases such as ActiveTimestampsRef, NewSignatureRef, ActiveSignatures, ClientChainRef, the
    /// Chain* views and the store Refs are set to null before the objects they may point at are
    /// released.
    /// </summary>
    public override void ReleaseResources()
    {
object temp;
      ActiveTimestampsRef = null;
      temp = TimestampListMain;
      ApiHelper._UAC(ref temp);
      TimestampListMain = (TimestampList)temp;
      temp = TimestampSelection;
      ApiHelper._UAC(ref temp);
      TimestampSelection = (TimestampList)temp;
      NewSignatureRef = null;
      temp = NewSignatureMain;
      ApiHelper._UAC(ref temp);
      NewSignatureMain = (SignatureEntry)temp;
      ActiveSignatures = null;
      temp = SignatureListMain;
      ApiHelper._UAC(ref temp);
      SignatureListMain = (SignatureListBase)temp;
      temp = SignatureSelection;
      ApiHelper._UAC(ref temp);
      SignatureSelection = (SignatureListBase)temp;
      temp = SigningCertificateMain;
      ApiHelper._UAC(ref temp);
      SigningCertificateMain = (CachedItem)temp;
      temp = SigningChainMain;
      ApiHelper._UAC(ref temp);
      SigningChainMain = (CertStore)temp;
      temp = FNativeSigningChain;
      ApiHelper._UAC(ref temp);
      FNativeSigningChain = (TElMemoryCertStorage)temp;
      temp = AsyncStateMain;
      ApiHelper._UAC(ref temp);
      AsyncStateMain = (CrlProcessor)temp;
      ClientChainRef = null;
      temp = ClientChainMain;
      ApiHelper._UAC(ref temp);
      ClientChainMain = (CertStore)temp;
      temp = TlsCertificatesMain;
      ApiHelper._UAC(ref temp);
      TlsCertificatesMain = (CertStore)temp;
      temp = FNativeTLSClientChain;
      ApiHelper._UAC(ref temp);
      FNativeTLSClientChain = (TElMemoryCertStorage)temp;
      temp = TlsStateMain;
      ApiHelper._UAC(ref temp);
      TlsStateMain = (PinnedClientInfo)temp;
      temp = ChainValidator;
      ApiHelper._UAC(ref temp);
      ChainValidator = (ChainValidator)temp;
      ChainCertificatesRef = null;
      ChainCrlsRef = null;
      ChainOcspsRef = null;
      temp = CertificateList;
      ApiHelper._UAC(ref temp);
      CertificateList = (CertStore)temp;
      temp = ChainCertificatesMain;
      ApiHelper._UAC(ref temp);
      ChainCertificatesMain = (CertStore)temp;
      temp = CrlList;
      ApiHelper._UAC(ref temp);
      CrlList = (CrlList)temp;
      temp = ChainCrlsMain;
      ApiHelper._UAC(ref temp);
      ChainCrlsMain = (CrlList)temp;
      temp = OcspList;
      ApiHelper._UAC(ref temp);
      OcspList = (OcspResponseList)temp;
      temp = ChainOcspsMain;
      ApiHelper._UAC(ref temp);
      ChainOcspsMain = (OcspResponseList)temp;
      temp = FNativeTrustedCertificates;
      ApiHelper._UAC(ref temp);
      FNativeTrustedCertificates = (TElMemoryCertStorage)temp;
      temp = FNativeBlockedCertificates;
      ApiHelper._UAC(ref temp);
      FNativeBlockedCertificates = (TElMemoryCertStorage)temp;
      temp = FNativeKnownCertificates;
      ApiHelper._UAC(ref temp);
      FNativeKnownCertificates = (TElMemoryCertStorage)temp;
      temp = FNativeKnownCRLs;
      ApiHelper._UAC(ref temp);
      FNativeKnownCRLs = (TElMemoryCRLStorage)temp;
      temp = FNativeKnownOCSPs;
      ApiHelper._UAC(ref temp);
      FNativeKnownOCSPs = (TElOCSPResponseStorage)temp;
      TrustedStoreRef = null;
      BlockedStoreRef = null;
      KnownStoreRef = null;
      KnownCrlRef = null;
      KnownOcspRef = null;
      temp = TrustedStoreMain;
      ApiHelper._UAC(ref temp);
      TrustedStoreMain = (CertStore)temp;
      temp = BlockedStoreMain;
      ApiHelper._UAC(ref temp);
      BlockedStoreMain = (CertStore)temp;
      temp = KnownStoreMain;
      ApiHelper._UAC(ref temp);
      KnownStoreMain = (CertStore)temp;
      temp = KnownCrlMain;
      ApiHelper._UAC(ref temp);
      KnownCrlMain = (CrlList)temp;
      temp = KnownOcspMain;
      ApiHelper._UAC(ref temp);
      KnownOcspMain = (OcspResponseList)temp;
      temp = ValidationSettingsMain;
      ApiHelper._UAC(ref temp);
      ValidationSettingsMain = (ValidationSettings)temp;
      temp = ValidationContextMain;
      ApiHelper._UAC(ref temp);
      ValidationContextMain = (NetworkSettings)temp;
      temp = ChainOptionsMain;
      ApiHelper._UAC(ref temp);
      ChainOptionsMain = (ChainOptions)temp;
      temp = FCustomTrustedLists;
      ApiHelper._UAC(ref temp);
      FCustomTrustedLists = (TElStringList)temp;
      base.ReleaseResources();
    }

    /// <summary>
    /// Registers the shared ProcessorFactory.Instance. Registration goes through
    /// ComponentFactoryBase._cAA.
    /// </summary>
    public static void RegisterFactory()
    {
      RegisterProcessor(SignatureProcessor.ProcessorFactory.Instance);
    }

    public static void UnregisterFactory()
    {
      UnregisterProcessor(SignatureProcessor.ProcessorFactory.Instance);
    }

    /// <summary>
    /// Public entry point for ApplyInfoType that can reset the views first through SyncCollections.
    /// Without resetLists, selections build on the current views: for example, bit 256 for a second
    /// entity changes only the certificate view and keeps an earlier signature selection.
    /// AbortException propagates unchanged, and any other exception is handed to ErrorHandler2._ylb
    /// with "Operation failed".
    /// </summary>
    [OperationAttribute("SelectInfo")]
    public void SelectInfo(string entityLabel, int infoType, bool resetLists)
    {
      try
      {
        if (resetLists)
        {
          SyncCollections();
        }
        ApplyInfoType(entityLabel, infoType);
      }
      catch (AbortException)
      {
        throw;
      }
      catch (Exception e)
      {
        ErrorHandler2._ylb(e, "Operation failed");
      }
    }

    /// <summary>
    /// The properties below wrap the Get/Set methods above, so store assignments copy and
    /// certificate assignments clone.
    /// </summary>
    public byte[] CustomData
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetCustomData(

        );
      }
      set
      {
        SignatureProcessor self = this;
        self.SetCustomData(value);
      }
    }
    public string ProfileName
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetProfileName(

        );
      }
      set
      {
        SignatureProcessor self = this;
        self.SetProfileName(value);
      }
    }
    public Stream InputStream
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetInputStream(

        );
      }
      set
      {
        SignatureProcessor self = this;
        self.SetInputStream(value);
      }
    }
    /// <summary>
    /// Read-only: nothing here writes ResultDataValue except ResetState.
    /// </summary>
    public byte[] ResultData
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetResultData(

        );
      }
    }
    public string Description
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetDescription(

        );
      }
      set
      {
        SignatureProcessor self = this;
        self.SetDescription(value);
      }
    }
    public Stream OutputStream
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetOutputStream(

        );
      }
      set
      {
        SignatureProcessor self = this;
        self.SetOutputStream(value);
      }
    }
    /// <summary>
    /// The setter clones the certificate, so reading the property back returns a different
    /// CachedItem from the one assigned.
    /// </summary>
    public CachedItem SigningCertificate
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetSigningCertificate(

        );
      }
      set
      {
        SignatureProcessor self = this;
        self.SetSigningCertificate(value);
      }
    }
    public CertStore SigningChain
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetSigningChainRef(

        );
      }
      set
      {
        SignatureProcessor self = this;
        self.SetSigningChainRef(value);
      }
    }
    /// <summary>
    /// Reading gives the owned store or null, and assigning copies the contents in. Edits made to
    /// the returned store change the processor's data directly.
    /// </summary>
    public CertStore TrustedStore
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetTrustedStoreRef(

        );
      }
      set
      {
        SignatureProcessor self = this;
        self.SetTrustedStoreRef(value);
      }
    }
    public CertStore KnownStore
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetKnownStoreRef(

        );
      }
      set
      {
        SignatureProcessor self = this;
        self.SetKnownStoreRef(value);
      }
    }
    public CertStore BlockedStore
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetBlockedStoreRef(

        );
      }
      set
      {
        SignatureProcessor self = this;
        self.SetBlockedStoreRef(value);
      }
    }
    public CrlList KnownCrlStore
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetKnownCrlRef(

        );
      }
      set
      {
        SignatureProcessor self = this;
        self.SetKnownCrlRef(value);
      }
    }
    public OcspResponseList KnownOcspStore
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetKnownOcspRef(

        );
      }
      set
      {
        SignatureProcessor self = this;
        self.SetKnownOcspRef(value);
      }
    }
    /// <summary>
    /// Reflects the last SelectInfo or SyncCollections, so its contents change between selections.
    /// </summary>
    public CertStore ChainCertificates
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetChainCertificatesRef(

        );
      }
    }
    public CrlList ChainCrls
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetChainCrlsRef(

        );
      }
    }
    public OcspResponseList ChainOcsps
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetChainOcspsRef(

        );
      }
    }
    public CrlProcessor AsyncState
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetAsyncState(

        );
      }
    }
    public ValidationSettings ValidationSettingsProp
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetValidationSettings(

        );
      }
    }
    public NetworkSettings ValidationContextProp
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetValidationContext(

        );
      }
    }
    public ChainOptions ChainOptionsProp
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetChainOptions(

        );
      }
    }
    /// <summary>
    /// Assigning null makes TLS connections offer no client certificate.
    /// </summary>
    public CertStore ClientChain
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetClientChainRef(

        );
      }
      set
      {
        SignatureProcessor self = this;
        self.SetClientChainRef(value);
      }
    }
    public CertStore TlsCertificates
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetTlsCertificates(

        );
      }
    }
    public string HashAlgorithm
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetHashAlgorithm(

        );
      }
      set
      {
        SignatureProcessor self = this;
        self.SetHashAlgorithm(value);
      }
    }
    public bool CheckTrustedLists
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetCheckTrustedLists(

        );
      }
      set
      {
        SignatureProcessor self = this;
        self.SetCheckTrustedLists(value);
      }
    }
    /// <summary>
    /// Read-only here. The UseDefaultTrustedLists config property writes it.
    /// </summary>
    public bool UseDefaultTrustedLists
    {
      get
      {
        return UseDefaultListsValue;
      }
    }
    /// <summary>
    /// Returns the live list. ResetState replaces it with a new object, so a reference held across
    /// a reset no longer has any effect.
    /// </summary>
    public TElStringList CustomTrustedLists
    {
      get
      {
        return FCustomTrustedLists;
      }
    }
    public bool ForceRevocationCheck
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetForceRevocationCheck(

        );
      }
      set
      {
        SignatureProcessor self = this;
        self.SetForceRevocationCheck(value);
      }
    }
    public bool IgnoreChainErrors
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetIgnoreChainErrors(

        );
      }
      set
      {
        SignatureProcessor self = this;
        self.SetIgnoreChainErrors(value);
      }
    }
    [OptionNameAttribute("RevocationCheckOption")]
    public int RevocationCheckOption
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetRevocationCheckOption(

        );
      }
      set
      {
        SignatureProcessor self = this;
        self.SetRevocationCheckOption(value);
      }
    }
    public string ValidationTime
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetValidationTime(

        );
      }
      set
      {
        SignatureProcessor self = this;
        self.SetValidationTime(value);
      }
    }
    public string ExtraInfo
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetExtraInfo(

        );
      }
      set
      {
        SignatureProcessor self = this;
        self.SetExtraInfo(value);
      }
    }
    /// <summary>
    /// Only ResetState writes this field, setting it to false.
    /// </summary>
    public bool IsFinalized
    {
      get
      {
        SignatureProcessor self = this;
        return self.IsFinalizedState(

        );
      }
    }
    public bool RelaxedValidation
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetRelaxedValidation(

        );
      }
      set
      {
        SignatureProcessor self = this;
        self.SetRelaxedValidation(value);
      }
    }
    public TimestampList ActiveTimestamps
    {
      get
      {
        SignatureProcessor self = this;
        return self.GetActiveTimestamps(

        );
      }
    }
    /// <summary>
    /// Every instance returns the same shared descriptor, and config values are formatted through
    /// it.
    /// </summary>
    public override Components.ComponentDescriptor GetFactory()
    {
      return SignatureProcessor.ProcessorFactory.Instance;

    }

    /// <summary>
    /// Registration goes through the shared ComponentFactoryBase._cAA.
    /// </summary>
    public static void RegisterProcessor(Components.ComponentDescriptor descriptor)
    {
      global::ComponentBase.ComponentFactoryBase._cAA.Register();

    }

    public static void UnregisterProcessor(Components.ComponentDescriptor descriptor)
    {
      global::ComponentBase.ComponentFactoryBase._cAA.Unregister();

    }

    /// <summary>
    /// Clears both selections and makes them active, then adds the stored signature found by label
    /// or, failing that, the timestamp found by label. Both views are switched even when only one
    /// receives an entry. An empty label leaves both empty.
    /// </summary>
    internal void SelectSignatureByName(string label)
    {
      SignatureSelection.Clear();
      TimestampSelection.Clear();
      ActiveSignatures = SignatureSelection;
      ActiveTimestampsRef = TimestampSelection;
      if (!ApiHelper._IbB(label))
      {
        int _NeoIndex;
        _NeoIndex = SignatureListMain._boc(label);
        if (_NeoIndex >= 0)
        {
          SignatureSelection._nXB(SignatureListMain._u4B(_NeoIndex));
        }
        else
        {
          _NeoIndex = TimestampListMain._q2b(label);
          if (_NeoIndex >= 0)
          {
            TimestampSelection._nXB(TimestampListMain._9jc(_NeoIndex));
          }
        }
      }
    }

    /// <summary>
    /// Selects every stored signature whose _tQ equals label. The timestamp view is left untouched.
    /// </summary>
    internal void SelectSignaturesByAlias(string label)
    {
      SignatureSelection.Clear();
      ActiveSignatures = SignatureSelection;
      int I;
      int last = SignatureListMain.Count - 1;
      for (I = 0; I <= last; I++)
      {
        if (SBStrUtils.__Global.StringEquals(SignatureListMain._u4B(I)._tQ, label))
        {
          SignatureSelection._nXB(SignatureListMain._u4B(I));
        }
      }
    }

    /// <summary>
    /// Selects every timestamp whose _WKB equals label. The signature view is left untouched.
    /// </summary>
    internal void SelectTimestampsByName(string label)
    {
      TimestampSelection.Clear();
      ActiveTimestampsRef = TimestampSelection;
      int I;
      int last = TimestampListMain.Count - 1;
      for (I = 0; I <= last; I++)
      {
        if (SBStrUtils.__Global.StringEquals(TimestampListMain._9jc(I)._WKB, label))
        {
          TimestampSelection._nXB(TimestampListMain._9jc(I));
        }
      }
    }

    /// <summary>
    /// Builds the certificate view by walking issuers upward from certIndex. Each step looks for
    /// the issuer in CertificateList first and then in extraCertificates, and the walk stops when
    /// neither returns one. A negative certIndex leaves the view empty.
    /// </summary>
    internal void SelectCertificateChain(int certIndex, CertStore extraCertificates)
    {
      ChainCertificatesMain.Clear();
      ChainCertificatesRef = ChainCertificatesMain;
      if (certIndex >= 0)
      {
        CachedItem _CertInfo;
        _CertInfo = CertificateList._aLb(certIndex);
        while (_CertInfo != null)
        {
          ChainCertificatesMain._nXB(_CertInfo);
          int _Index;
          _Index = CertificateList.GetIssuerCertificate(_CertInfo.NativeCertificate, true, false);
          if (_Index >= 0)
          {
            _CertInfo = CertificateList._aLb(_Index);
          }
          else
          {
            // With extraCertificates null, _Index keeps the negative result of the first lookup,
            // so the walk ends there.
            if (extraCertificates != null)
            {
              _Index = extraCertificates.GetIssuerCertificate(_CertInfo.NativeCertificate, true, false);
            }
            if (_Index >= 0)
            {
              _CertInfo = extraCertificates._aLb(_Index);
            }
            else
            {
              _CertInfo = null;
            }
          }
        }
      }
    }

    /// <summary>
    /// Copies the listed CertificateList entries into the view in the given order, skipping
    /// negative indices. A null array gives an empty view.
    /// </summary>
    internal void SelectCertificatesByIndex(int[] indices)
    {
      ChainCertificatesMain.Clear();
      ChainCertificatesRef = ChainCertificatesMain;
      int I;
      int last = (indices != null ? indices.Length : 0) - 1;
      for (I = 0; I <= last; I++)
      {
        if (indices[I] >= 0)
        {
          ChainCertificatesMain._nXB(CertificateList._aLb(indices[I]));
        }
      }
    }

    /// <summary>
    /// The CRL counterpart, reading from CrlList.
    /// </summary>
    internal void SelectCrlsByIndex(int[] indices)
    {
      ChainCrlsMain.Clear();
      ChainCrlsRef = ChainCrlsMain;
      int I;
      int last = (indices != null ? indices.Length : 0) - 1;
      for (I = 0; I <= last; I++)
      {
        if (indices[I] >= 0)
        {
          ChainCrlsMain._nXB(CrlList._1iB(indices[I]));
        }
      }
    }

    /// <summary>
    /// The OCSP counterpart, reading from OcspList.
    /// </summary>
    internal void SelectOcspsByIndex(int[] indices)
    {
      ChainOcspsMain.Clear();
      ChainOcspsRef = ChainOcspsMain;
      int I;
      int last = (indices != null ? indices.Length : 0) - 1;
      for (I = 0; I <= last; I++)
      {
        if (indices[I] >= 0)
        {
          ChainOcspsMain._nXB(OcspList._dUA(indices[I]));
        }
      }
    }

    /// <summary>
    /// Descriptor and factory for this processor type. The single Instance is created in the static
    /// constructor, and CreateProcessor builds a new SignatureProcessor with the given owner and
    /// context.
    /// </summary>
    public class ProcessorFactory : global::ComponentBase.ComponentFactoryBase
    {
      public static readonly SignatureProcessor.ProcessorFactory Instance;

      /// <summary>
      /// Protected, so other code uses Instance instead of creating more descriptors.
      /// </summary>
      protected internal ProcessorFactory()
      { }

      static ProcessorFactory()
      {
        Instance = new SignatureProcessor.ProcessorFactory();
      }

      public override Type GetProcessorType()
      {
        return typeof(SignatureProcessor);
      }

      public override object CreateProcessor(object owner, object context)
      {
        return new SignatureProcessor(owner, context);
      }

      public override void Register()
      {
        SignatureProcessor.RegisterProcessor(this);
      }

      public override void Unregister()
      {
        SignatureProcessor.UnregisterProcessor(this);
      }
    }
  }
}
