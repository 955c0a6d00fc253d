/*
 * Runs one distributed-signing exchange. ProcessRequest decodes InputData and hands it to a DC
 * server that holds PKCS#1 and PSK request-signature handlers plus X.509 and CMS sign-operation
 * handlers, then writes the server's reply to OutputData. Before the reply is produced,
 * OpenStorage picks a certificate source: a custom storage, the preset signing certificate, or a
 * system, file or PKCS#11 URL. AssignCertStorageToHandlers and ApplySearchCriteria then push that
 * source and the search criteria into both sign handlers. Library callbacks share per-request
 * fields such as HashAlgorithmName, SignatureOptions, PssParams and PskIdentity, which the
 * sign-request notifications and ComputeSignature read back. When no signing certificate is found
 * and an event sink exists, the request is retried with new criteria, handed to an external
 * signer, or finished in remote-signing mode.
 */
using System;
using SBDCDef;
using SBDCServer;
using SBDCPKI;
using SBX509;
using SBRDN;
using SBConstants;
using SBCustomCertStorage;
using SBWinCertStorage;
using SBPKCS11Base;
using SBPKCS11CertStorage;
using SBCryptoProvPKCS11;
using SBCMS;
using SBTSPClient;
using SBStringList;
using SBStrUtils;
using SBUtils;
using SBSimpleSSL;
using SBCertValidator;
namespace Core {
/// <summary>
/// Component state for one signer. It extends ProviderSettings and chains its GetConfig, SetConfig,
/// ClearState and DisposeManaged to the base. Instances are built by ServiceFactory.CreateComponent
/// or directly with an owner and context.
/// </summary>
public class SigningService : ProviderSettings {
    /// <summary>
    /// Set by SetEventSink only when the owner implements ISigningEvents. Every notification path
    /// tests it for null, so without it prompts return defaults and ComputeSignature returns an
    /// empty array.
    /// </summary>
    internal ISigningEvents EventSink;

    /// <summary>
    /// Recreated by ResetState with all four handlers attached. ProcessRequest calls BeginProcess
    /// once on it and EndProcess one to three times for the same FRequest.
    /// </summary>
    protected internal SBDCServer.TElDCStandardServer FServer;
    /// <summary>
    /// Its OnCertificateValidate event is answered by tsbdcServerCertificateValidateEventCallback,
    /// which decides whether a request's signing certificate is accepted.
    /// </summary>
    protected internal SBDCServer.TElDCServerPKCS1RequestSignatureHandler 
        FPKCS1ReqHandler;
    /// <summary>
    /// Holds the PSK key id and secret exposed through GetPskKeyId and the related accessors. A new
    /// instance replaces it on each ResetState, so values set earlier stay on the discarded object.
    /// </summary>
    protected internal SBDCServer.TElDCServerPSKRequestSignatureHandler FPSKReqHandler;
    /// <summary>
    /// The X.509 and CMS handlers share the same before-sign, sign-complete, remote-sign and
    /// certificates-found callbacks, and those callbacks tell them apart by the Sender's type.
    /// </summary>
    protected internal SBDCPKI.TElDCX509SignOperationHandler FX509SignHandler;
    protected internal SBDCCMS.TElDCCMSSignOperationHandler FPKCS7SignHandler;
    /// <summary>
    /// Its Version selects the branches in ProcessRequest, ComputeSignature and ReadResponse.
    /// Priority and Enabled are read only on the remote-signing paths.
    /// </summary>
    protected internal ExternalCryptoSettings Options;
    protected internal string StoredPayload;
    /// <summary>
    /// Returned by BeginProcess and reused by every EndProcess of the same call. ProcessRequest
    /// disposes it in its outer finally.
    /// </summary>
    protected internal SBDCServer.TElDCServerRequest FRequest;
    /// <summary>
    /// Opened per request by OpenStorage and released by ReleaseStorage in ProcessRequest's
    /// finally, so it lives for one request only.
    /// </summary>
    protected internal SBCustomCertStorage.TElCustomCertStorage FStorage;
    /// <summary>
    /// When non-null it wins over FStorage in OpenStorage, AssignCertStorageToHandlers and
    /// HasMatchingCertificate, and OpenStorage then opens nothing.
    /// </summary>
    protected internal SBCustomCertStorage.TElCustomCertStorage FCustomStorage;
    protected internal bool RequireDefinedSignCert;
    /// <summary>
    /// The format code returned by DetectCertFileFormat, stored only after a file storage loads
    /// without error.
    /// </summary>
    protected internal int StorageFormat;
    /// <summary>
    /// Created only by LoadPkcs11Storage. It is disposed together with FStorage, either by
    /// ReleaseStorage or on the load's error path.
    /// </summary>
    protected internal SBCryptoProvPKCS11.TElPKCS11CryptoProvider FCryptoProvider;
    /// <summary>
    /// Records the scheme OpenStorage used, or "memory" when signing from the preset signing
    /// certificate.
    /// </summary>
    protected internal string StorageLocationKind;
    protected internal string StorageUrl;
    /// <summary>
    /// DataUrl, GoUrl, SessionId, TokenName and TokensLibraries are filled from parameters the
    /// server reports, and GetConfig exposes them read-only.
    /// </summary>
    protected internal string DataUrl;
    protected internal string GoUrl;
    protected internal string SessionId;
    protected internal string TokenName;
    protected internal string TokensLibraries;
    /// <summary>
    /// A private clone made by SetSigningCertificate. When its native certificate is set,
    /// OpenStorage signs from a memory storage built around it instead of using StorageUrl.
    /// </summary>
    protected internal CertificateEntry SigningCertificate2;
    /// <summary>
    /// OwnedCertificates is the list this object owns and disposes. CertificateSet points at it, or
    /// is null after SetCertificates(null), and OpenMemoryStorage adds its members next to the
    /// signing certificate.
    /// </summary>
    protected internal CertificateList2 OwnedCertificates;
    protected internal CertificateList2 CertificateSet;
    /// <summary>
    /// When non-empty, PromptForSecret returns it for every PEM, PFX and PKCS#11 prompt without
    /// raising any event.
    /// </summary>
    protected internal string Password;
    /// <summary>
    /// Storage permissions default to true in ResetState and are overwritten by request parameters.
    /// OpenStorage consults AllowOsStorage, AllowFileStorage and AllowTokenStorage.
    /// </summary>
    protected internal bool AllowOsStorage;
    protected internal bool AllowWindowsStorage;
    protected internal bool AllowTokenStorage;
    protected internal bool AllowFileStorage;
    protected internal string InputData;
    protected internal string OutputData;
    /// <summary>
    /// An encoding value of 2 makes ProcessRequest Base64-decode InputData and ReadResponse
    /// Base64-encode OutputData. Any other value passes the text through unchanged.
    /// </summary>
    protected internal int InputEncoding;
    protected internal int OutputEncoding;
    protected internal string SigningTime;
    /// <summary>
    /// The active certificate search criteria, pushed into both handlers by ApplySearchCriteria.
    /// ProcessRequest clears them on each call, and the storage loaders may fill them from URL
    /// query keys.
    /// </summary>
    protected internal string CommonName;
    protected internal string KeyId;
    protected internal string PskIdentity;
    protected internal string KeyUsage;
    protected internal string Fingerprint;
    /// <summary>
    /// Caller-supplied overrides copied into the active criteria at the start of each request. If
    /// any is non-empty, HasNoStorageOverride turns a missing certificate into an immediate error.
    /// </summary>
    protected internal string RequestedCommonName;
    protected internal string RequestedKeyId;
    protected internal string RequestedKeyUsage;
    protected internal string RequestedFingerprint;
    protected internal string StorageType;
    protected internal string RequestedStorageType;
    protected internal string AdditionalOptions;
    /// <summary>
    /// Read by CryptoHelpers to choose the scheme in the CMS branch and to apply PSS parameters to
    /// the signing certificate.
    /// </summary>
    protected internal string SchemeParams;
    /// <summary>
    /// Signature-policy values applied to the first CMS signature in tsbdcCMSPreparedEventCallback.
    /// Nothing is written unless PolicyId is non-empty.
    /// </summary>
    protected internal string PolicyId;
    protected internal string PolicyHashAlgorithm;
    protected internal string PolicyHash;
    protected internal string PolicyUri;
    /// <summary>
    /// Per-request signing description. ProcessRequest resets it, the before-sign and
    /// certificates-found callbacks fill it, and it is sent as SignatureOptions + PssParams to the
    /// sign-request events and the external signer.
    /// </summary>
    protected internal string HashAlgorithmName;
    protected internal string SignatureOptions;
    protected internal string PssParams;
    protected internal bool UsePss;
    protected internal bool FixedPssParams;
    /// <summary>
    /// True when the handlers run in remote-signing mode, either because Options.Version is 2 or on
    /// the last fallback in ProcessRequest. It decides whether tsbdcCertificatesFoundEventCallback
    /// refreshes PssParams.
    /// </summary>
    protected internal bool RemoteSigning;
    protected internal string FingerprintAlgorithm;
    protected internal string TspHashAlgorithm;
    protected internal string TspReqPolicy;
    /// <summary>
    /// Copied into the timestamp client's MaxAttempts before an attempt and after each error.
    /// ResetState sets it to 1.
    /// </summary>
    protected internal int TspAttemptCount;
    /// <summary>
    /// Bit mask read at several points. Bit 1 turns off the server's request-signature requirement,
    /// 2 refuses X.509 signing, 4 refuses CMS signing and 8 forces TspUrl for timestamps. Bits 16
    /// and 32 make the CMS handler ignore the request's signing time and PKCS#7 settings, and 64
    /// turns on AlwaysTimestampSigs.
    /// </summary>
    protected internal int SigningFlags;
    protected internal string TspUrl;
    /// <summary>
    /// One shared timestamp client, recreated by ResetState, configured by PrepareTimestamping and
    /// handed to the CMS handler for every timestamp.
    /// </summary>
    protected internal FileTspClient Timestamper;
    protected internal ProxyOptions ClientConfig;
    protected internal SocketSettingsStore HttpSettings;
    protected internal TlsSettingsData ValidationSettings;
    /// <summary>
    /// Built over the proxy, HTTP and TLS settings objects. Each certificate validator is attached
    /// to it before use and detached afterwards.
    /// </summary>
    protected internal CertValidatorBinding ValidatorTracker;
    /// <summary>
    /// ChainCertificates backs TlsClientChain, and SetTlsClientChain copies into it. Its
    /// certificates are copied into FNativeTLSClientChain once a TLS server certificate is
    /// accepted.
    /// </summary>
    protected internal CertificateList2 ChainCertificates;
    protected internal CertificateList2 TlsClientChain;
    /// <summary>
    /// Receives every server certificate seen by the TLS validation callbacks, and ResetState
    /// clears it.
    /// </summary>
    protected internal CertificateList2 CollectedCertificates;
    protected internal SBCustomCertStorage.TElMemoryCertStorage
        FNativeTLSClientChain;
    /// <summary>
    /// TLS details from the last connection, which GetConfig reads under the TLS* names. It is
    /// reset before each network timestamp.
    /// </summary>
    protected internal ConnectionInfoCore TlsState;

    /// <summary>
    /// Rebuilds every library object and returns all settings to defaults. Each old object is
    /// disposed before its replacement is made, and every handler is created and wired before it is
    /// added to the new server, so no stale callback or storage survives a reset.
    /// </summary>
    internal void ResetState() {
        object obj;
        if (FServer != null) {
            obj = FServer;
            ValueUtilities.DisposeAndNull(ref obj);
            FServer = (SBDCServer.TElDCStandardServer)obj;
        }
        FServer = new SBDCServer.TElDCStandardServer();
        // This is only a default; ProcessRequest overwrites it on each call from bit 1 of
        // SigningFlags.
        FServer.SecurityParameters.RequireSignature = true;
        FServer.OnParametersReceived += 
        new SBDCServer.TSBDCServerParametersReceivedEvent(
        tsbdcServerParametersReceivedEventCallback);
        if (FPKCS1ReqHandler != null) {
            obj = FPKCS1ReqHandler;
            ValueUtilities.DisposeAndNull(ref obj);
            FPKCS1ReqHandler = (SBDCServer.TElDCServerPKCS1RequestSignatureHandler)
            obj;
        }
        FPKCS1ReqHandler = 
        new SBDCServer.TElDCServerPKCS1RequestSignatureHandler();
        FPKCS1ReqHandler.OnCertificateValidate += 
        new SBDCServer.TSBDCServerCertificateValidateEvent(
        tsbdcServerCertificateValidateEventCallback);
        // Added to the new FServer built above, which is why the server has to be recreated before
        // the handlers.
        FServer.AddRequestSignatureHandler(FPKCS1ReqHandler);
        if (FPSKReqHandler != null) {
            obj = FPSKReqHandler;
            ValueUtilities.DisposeAndNull(ref obj);
            FPSKReqHandler = (SBDCServer.TElDCServerPSKRequestSignatureHandler)obj;
        }
        FPSKReqHandler = 
        new SBDCServer.TElDCServerPSKRequestSignatureHandler();
        FPSKReqHandler.OnKeySecretNeeded += 
        new SBDCServer.TSBDCServerPSKRequestSignatureHandlerKeySecretNeededEvent(
        OnKeySecretNeeded);
        FPSKReqHandler.OnKeySecretFound += 
        new SBDCServer.TSBDCServerPSKRequestSignatureHandlerKeySecretFoundEvent(
        OnKeySecretFound);
        FServer.AddRequestSignatureHandler(FPSKReqHandler);
        if (FX509SignHandler != null) {
            obj = FX509SignHandler;
            ValueUtilities.DisposeAndNull(ref obj);
            FX509SignHandler = (SBDCPKI.TElDCX509SignOperationHandler)obj;
        }
        FX509SignHandler = new SBDCPKI.TElDCX509SignOperationHandler();
        // Both sign-operation handlers are routed to the same callbacks, so those callbacks must
        // keep branching on the Sender's type.
        FX509SignHandler.OnBeforeSignRequest += 
        new SBDCServer.TSBDCBeforeSignRequestEvent(
        tsbdcBeforeSignRequestEventCallback);
        FX509SignHandler.OnSignRequestComplete += 
        new SBDCServer.TSBDCSignRequestCompleteEvent(
        tsbdcSignRequestCompleteEventCallback);
        FX509SignHandler.OnRemoteSign += new SBDCServer.TSBDCRemoteSignEvent(RemoteSign);
        FX509SignHandler.OnCertificatesFound += 
        new SBDCServer.TSBDCCertificatesFoundEvent(
        tsbdcCertificatesFoundEventCallback);
        FServer.AddOperationHandler(FX509SignHandler);
        if (FPKCS7SignHandler != null) {
            obj = FPKCS7SignHandler;
            ValueUtilities.DisposeAndNull(ref obj);
            FPKCS7SignHandler = (SBDCCMS.TElDCCMSSignOperationHandler)obj;
        }
        FPKCS7SignHandler = new SBDCCMS.TElDCCMSSignOperationHandler();
        FPKCS7SignHandler.OnBeforeSignRequest += 
        new SBDCServer.TSBDCBeforeSignRequestEvent(
        tsbdcBeforeSignRequestEventCallback);
        FPKCS7SignHandler.OnSignRequestComplete += 
        new SBDCServer.TSBDCSignRequestCompleteEvent(
        tsbdcSignRequestCompleteEventCallback);
        FPKCS7SignHandler.OnRemoteSign += new SBDCServer.TSBDCRemoteSignEvent(RemoteSign);
        FPKCS7SignHandler.OnCertificatesFound += 
        new SBDCServer.TSBDCCertificatesFoundEvent(
        tsbdcCertificatesFoundEventCallback);
        // Only the CMS handler exposes the prepared message and the timestamp-client request. They
        // are used to add a signature policy and to supply Timestamper.
        FPKCS7SignHandler.OnCMSPrepared += 
        new SBDCCMS.TSBDCCMSPreparedEvent(
        tsbdcCMSPreparedEventCallback);
        FPKCS7SignHandler.OnTSPClientNeeded += 
        new SBDCCMS.TSBDCCMSTSPClientNeededEvent(
        tsbdcCMSTSPClientNeededEventCallback);
        FServer.AddOperationHandler(FPKCS7SignHandler);
        if (Timestamper != null) {
            obj = Timestamper;
            ValueUtilities.DisposeAndNull(ref obj);
            Timestamper = (FileTspClient)obj;
        }
        // BeforeAttempt, OnTimestampNeeded and OnTSPError let this class set attempt counts, serve
        // timestamp requests through the sink, and report errors.
        Timestamper = new FileTspClient();
        Timestamper.BeforeAttempt += new NotifyEvent(OnBeforeTimestamp);
        Timestamper.OnTimestampNeeded += 
        new SBTSPClient.TSBTimestampNeededEvent(OnTimestampNeeded);
        Timestamper.OnTSPError += new SBTSPClient.TSBTSPErrorEvent(OnTspError);
        // The three settings objects are reset before the validator binding is rebuilt, so the new
        // binding receives them in their default state.
        ClientConfig.ResetDefaults();
        HttpSettings.ResetDefaults();
        ValidationSettings.ResetToDefaults();
        if (ValidatorTracker != null) {
            obj = ValidatorTracker;
            ValueUtilities.DisposeAndNull(ref obj);
            ValidatorTracker = (CertValidatorBinding)obj;
        }
        ValidatorTracker = new CertValidatorBinding(HttpSettings, ClientConfig, ValidationSettings, null);
        // Only OwnedCertificates is cleared. CertificateSet keeps whatever SetCertificates last
        // pointed it at, including null.
        OwnedCertificates.Clear();
        Options.ResetDefaults();
        ChainCertificates.Clear();
        CollectedCertificates.Clear();
        FNativeTLSClientChain.Clear();
        TlsState.Initialize();
        // Disposes the held clone of the signing certificate, so OpenStorage no longer builds a
        // memory storage from it.
        SetSigningCertificate(null);
        FRequest = null;
        // Both storages are released here, and FRequest is dropped above, because they belonged to
        // the discarded server and handlers.
        ReleaseStorage();
        ReleaseCustomStorage();
        InputData = SBStrUtils.__Global.EmptyString;
        OutputData = SBStrUtils.__Global.EmptyString;
        InputEncoding = 0;
        OutputEncoding = 0;
        AllowOsStorage = true;
        AllowWindowsStorage = true;
        AllowTokenStorage = true;
        AllowFileStorage = true;
        StorageLocationKind = SBStrUtils.__Global.EmptyString;
        StorageUrl = SBStrUtils.__Global.EmptyString;
        DataUrl = SBStrUtils.__Global.EmptyString;
        GoUrl = SBStrUtils.__Global.EmptyString;
        SessionId = SBStrUtils.__Global.EmptyString;
        TokenName = SBStrUtils.__Global.EmptyString;
        TokensLibraries = SBStrUtils.__Global.EmptyString;
        Password = SBStrUtils.__Global.EmptyString;
        PolicyId = "";
        PolicyHashAlgorithm = "";
        PolicyHash = "";
        PolicyUri = "";
        CommonName = SBStrUtils.__Global.EmptyString;
        KeyId = SBStrUtils.__Global.EmptyString;
        KeyUsage = SBStrUtils.__Global.EmptyString;
        Fingerprint = SBStrUtils.__Global.EmptyString;
        StorageType = SBStrUtils.__Global.EmptyString;
        RequestedCommonName = SBStrUtils.__Global.EmptyString;
        RequestedKeyId = SBStrUtils.__Global.EmptyString;
        RequestedKeyUsage = SBStrUtils.__Global.EmptyString;
        RequestedFingerprint = SBStrUtils.__Global.EmptyString;
        RequestedStorageType = SBStrUtils.__Global.EmptyString;
        SchemeParams = SBStrUtils.__Global.EmptyString;
        RequireDefinedSignCert = false;
        RemoteSigning = false;
        HashAlgorithmName = "";
        SignatureOptions = "";
        PssParams = "";
        UsePss = false;
        FixedPssParams = false;
        TspHashAlgorithm = "";
        TspReqPolicy = "";
        // One attempt by default; SetConfig of TspAttemptCount changes it.
        TspAttemptCount = 1;
        AdditionalOptions = "";
        // Zero flags means request signatures are required and both X.509 and CMS signing are
        // allowed.
        SigningFlags = 0;
    }

    /// <summary>
    /// Loads a certificate file into a new memory storage, choosing the loader from the detected
    /// format: 1 is a single certificate, 2 PEM, 3 PFX and 4 PKCS#7, and any other format throws.
    /// The storage is created before the try so both catch blocks can dispose it. StorageFormat and
    /// StorageType change only after success.
    /// </summary>
    protected internal void LoadFileStorage(string path) {
        FStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.
        TSBComponentBase)null);
        int format;
        SBX509.TElX509Certificate cert;
        int result;
        System.IO.Stream stream;
        string filePassword;
        object obj;
        try {
            format = 
            SBX509.TElX509Certificate.MetaClass.Instance
            .DetectCertFileFormat(
            path);
            // Stays 0 for any branch that does not set it, so the check after the switch throws
            // only on a loader's own nonzero code.
            result = 0;
            switch (format) {
            case 1:
                cert = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)
                null);
                try {
                    // An empty password is passed. A nonzero result throws inside the try, and the
                    // finally still disposes the local certificate object.
                    result = cert.LoadFromFileAuto(path, "");
                    if (result == 0) {
                        FStorage.Add(cert, false);
                    } else {
                        ValueUtilities.ThrowWithCode(17825796, 
                        "Unsupported certificate storage format");
                    }
                } finally {
                    obj = cert;
                    ValueUtilities.DisposeAndNull(ref obj);
                    cert = (SBX509.TElX509Certificate)obj;
                }
                break;
            case 2:
                // PEM and PFX files may be protected, so a secret is obtained first.
                // PromptForSecret returns Password when set, otherwise asks the sink, and gives an
                // empty string on cancel.
                filePassword = PromptForSecret("Read password for PEM file", path);
                stream = ValueUtilities.OpenFileRead(path);
                try {
                    result = FStorage.LoadFromStreamPEM(stream, filePassword, 0);
                } finally {
                    obj = stream;
                    ValueUtilities.DisposeAndNull(ref obj);
                    stream = (System.IO.Stream)obj;
                }
                break;
            case 3:
                filePassword = PromptForSecret("Read password for PFX file", path);
                stream = ValueUtilities.OpenFileRead(path);
                try {
                    result = FStorage.LoadFromStreamPFX(stream, filePassword, 0);
                } finally {
                    obj = stream;
                    ValueUtilities.DisposeAndNull(ref obj);
                    stream = (System.IO.Stream)obj;
                }
                break;
            case 4:
                // PKCS#7 files are loaded without any password prompt.
                stream = ValueUtilities.OpenFileRead(path);
                try {
                    result = FStorage.LoadFromStreamPKCS7(stream, 0);
                } finally {
                    obj = stream;
                    ValueUtilities.DisposeAndNull(ref obj);
                    stream = (System.IO.Stream)obj;
                }
                break;
            default:
                ValueUtilities.ThrowWithCode(17825796, "Unsupported certificate storage format");
                break;
            }
            // The loader's own nonzero code becomes the error code. For example, a PFX load
            // returning code n throws with n and "Failed to load the certificate storage".
            if (result != 0) {
                ValueUtilities.ThrowWithCode(result, "Failed to load the certificate storage");
            }
            StorageFormat = format;
            StorageType = "file";
        } catch (SecureBlackboxErrorBase) {
            obj = FStorage;
            ValueUtilities.DisposeAndNull(ref obj);
            FStorage = (SBCustomCertStorage.TElCustomCertStorage)obj;
            throw;
        } catch (System.Exception ex) {
            obj = FStorage;
            ValueUtilities.DisposeAndNull(ref obj);
            FStorage = (SBCustomCertStorage.TElCustomCertStorage)obj;
            StreamUtils.ThrowWithMessage(ex, "Failed to load the certificate storage");
        }
    }

    protected internal void LoadSystemStorage(string location) {
        SBWinCertStorage.TSBStorageAccessType accessType;
        string url;
        string protocol = null;
        string user = null;
        string urlPassword = null;
        string host = null;
        string path = null;
        string anchor = null;
        string query = null;
        ushort port = (ushort)0;
        url = "system://" + location;
        SBStrUtils.__Global.ParseURL(url, true, ref protocol, ref user, ref urlPassword, 
        ref host, ref port, 
        ref path, ref anchor, ref query);
        // An empty user or currentuser selects the current user, and localmachine and
        // currentservice select the others. Any other user throws before a storage is created.
        accessType = SBWinCertStorage.TSBStorageAccessType.atCurrentUser;
        if (user == "" || user == "currentuser") {
            accessType = SBWinCertStorage.TSBStorageAccessType.atCurrentUser;
        } else if (user == "localmachine") {
            accessType = SBWinCertStorage.TSBStorageAccessType.atLocalMachine;
        } else if (user == "currentservice") {
            accessType = SBWinCertStorage.TSBStorageAccessType.atCurrentService;
        } else {
            ValueUtilities.ThrowWithCode(17825798, "Unsupported user: " + user);
        }
        string[] pairs;
        int index;
        string key;
        string value;
        string storeName = "";
        // Pairs are split on '&', and a pair without '=' becomes a key with an empty value.
        // Unknown keys are ignored. Only the criteria values are URL-decoded; the store name is
        // not.
        pairs = SBStrUtils.__Global.StringSplit(query, '&', true);
        if (pairs != null) {
            index = 0;
            for (; index < pairs.Length; index++) {
                if (!SBStrUtils.__Global.StringSplitPV(pairs[index], out key, out value, 
                '=')) {
                    key = pairs[index];
                    value = "";
                }
                if (key == "store") {
                    storeName = value;
                } else if (key == "cn") {
                    CommonName = SBEncoding.__Global.URLDecode(value, false);
                } else if (key == "keyid") {
                    KeyId = SBEncoding.__Global.URLDecode(value, false);
                } else if (key == "keyusage") {
                    KeyUsage = SBEncoding.__Global.URLDecode(value, false);
                } else if (key == "fingerprint") {
                    Fingerprint = SBEncoding.__Global.URLDecode(value, false);
                }
            }
        }
        int storeNameLength;
        if (storeName != null) {
            storeNameLength = storeName.Length;
        } else {
            storeNameLength = 0;
        }
        // A missing or empty store key falls back to "MY".
        if (storeNameLength == 0) {
            storeName = "MY";
        }
        // FStorage is assigned before the try so the catch blocks can dispose it if setting the
        // access type or adding the store fails.
        FStorage = new SBWinCertStorage.TElWinCertStorage((
        SBBaseClasses.TSBComponentBase)null);
        object obj;
        try {
            ((object)FStorage as SBWinCertStorage.TElWinCertStorage).AccessType = 
            accessType;
            ((object)FStorage as SBWinCertStorage.TElWinCertStorage)
            .SystemStores.Add(storeName);
            StorageType = "system";
        } catch (SecureBlackboxErrorBase) {
            obj = FStorage;
            ValueUtilities.DisposeAndNull(ref obj);
            FStorage = (SBCustomCertStorage.TElCustomCertStorage)obj;
            throw;
        } catch (System.Exception ex) {
            obj = FStorage;
            ValueUtilities.DisposeAndNull(ref obj);
            FStorage = (SBCustomCertStorage.TElCustomCertStorage)obj;
            StreamUtils.ThrowWithMessage(ex, "Failed to load the certificate storage");
        }
    }

    /// <summary>
    /// Opens a PKCS#11 token as the certificate storage. The location is parsed as a URL: the user
    /// part picks the login type, the password part is the PIN, the path is the module library, and
    /// the query holds slot, readonly, deepkeylookup and search criteria. It opens the library,
    /// chooses a slot with a token, then opens a session and logs in. Any failure disposes both the
    /// storage and FCryptoProvider.
    /// </summary>
    protected internal void LoadPkcs11Storage(string location) {
        string url;
        string protocol = null;
        string user = null;
        string pin = null;
        string host = null;
        string path = null;
        string anchor = null;
        string query = null;
        ushort port = (ushort)0;
        url = "pkcs11://" + location;
        SBStrUtils.__Global.ParseURL(url, true, ref protocol, ref user, ref pin, ref host, 
        ref port, 
        ref path, ref anchor, ref query);
        string[] pairs;
        int index;
        string key;
        string value;
        int slotIndex;
        int foundSlot;
        bool readOnly;
        SBPKCS11Base.TElPKCS11SessionInfo session;
        // A user of user, or an empty user, gives login type 1, while so or admin gives 0. The
        // value is passed unchanged to session.Login.
        int userType = 1;
        if (user == "" || user == "user") {
            userType = 1;
        } else if (user == "so" || user == "admin") {
            userType = 0;
        } else {
            ValueUtilities.ThrowWithCode(17825798, "Unsupported user: " + user);
        }
        // A slot index of -1 means no slot was requested, so the first slot holding a token is
        // used. readonly defaults to true.
        slotIndex = -1;
        readOnly = true;
        string libraryPath;
        string parameters;
        bool isWindows;
        bool deepKeyLookup = false;
        parameters = query;
        // A leading '?' is stripped before splitting so the first key compares correctly.
        if (SBStrUtils.__Global.StringStartsWith(parameters, new string('?', 1))) {
            parameters = SBStrUtils.__Global.StringSubstring(parameters, 1);
        }
        pairs = SBStrUtils.__Global.StringSplit(parameters, '&', true);
        if (pairs != null) {
            index = 0;
            for (; index < pairs.Length; index++) {
                if (!SBStrUtils.__Global.StringSplitPV(pairs[index], out key, out value, 
                '=')) {
                    key = pairs[index];
                    value = "";
                }
                if (key == "slot") {
                    // An unparsable slot value falls back to -1, the same as having no slot key.
                    slotIndex = SBStrUtils.__Global.StrToIntDef(value, -1);
                } else if (key == "readonly") {
                    // Any value other than 0, including an unparsable or empty one, keeps the
                    // session read-only; only readonly=0 opens a read-write session.
                    readOnly = !(SBStrUtils.__Global.StrToIntDef(value, 1) == 0);
                } else if (key == "cn") {
                    CommonName = SBEncoding.__Global.URLDecode(value, false);
                } else if (key == "keyid") {
                    KeyId = SBEncoding.__Global.URLDecode(value, false);
                } else if (key == "keyusage") {
                    KeyUsage = SBEncoding.__Global.URLDecode(value, false);
                } else if (key == "fingerprint") {
                    Fingerprint = SBEncoding.__Global.URLDecode(value, false);
                } else if (key == "deepkeylookup") {
                    // Follows the same rule as readonly: a bare deepkeylookup with no value parses
                    // the default 1 and turns the option on, while deepkeylookup=0 leaves it off.
                    deepKeyLookup = 
                    !(SBStrUtils.__Global.StrToIntDef(
                    value, 1) == 0);
                }
            }
        }
        isWindows = false;
        // If the platform query throws, isWindows stays false and the path is used as given.
        try {
            isWindows = 
            System.Environment.OSVersion.Platform == System.PlatformID.Win32NT ||
            System.Environment.OSVersion.Platform == System.PlatformID.Win32S ||
            System.Environment.OSVersion.Platform == System.PlatformID.Win32Windows ||
            System.Environment.OSVersion.Platform == System.PlatformID.WinCE;
        } catch (System.Exception) {
        }
        if (isWindows) {
            libraryPath = path;
            int normalizedLength;
            if (libraryPath != null) {
                normalizedLength = libraryPath.Length;
            } else {
                normalizedLength = 0;
            }
            // On Windows, slashes are normalized and one leading separator is removed, so a URL
            // path such as /C:/tokens/lib.dll becomes a path that starts with the drive letter.
            if (normalizedLength > 0) {
                libraryPath = SBStrUtils.__Global.PathNormalizeSlashes(libraryPath);
                if (libraryPath[ValueUtilities.Zero()] == '/' || libraryPath[ValueUtilities.Zero()] == '\\') {
                    libraryPath = SBStrUtils.__Global.StringSubstring(libraryPath, 1);
                }
            }
        } else {
            libraryPath = path;
        }
        int libraryPathLength;
        if (libraryPath != null) {
            libraryPathLength = libraryPath.Length;
        } else {
            libraryPathLength = 0;
        }
        bool endsWithSlash;
        // A single trailing '/' or '\' is cut off, so "lib.so/" becomes "lib.so". An empty path
        // stays empty.
        if (libraryPathLength > 0) {
            if (libraryPath[libraryPathLength - ValueUtilities.One()] == '/') {
                endsWithSlash = true;
            } else {
                endsWithSlash = libraryPath[libraryPathLength - ValueUtilities.One()] == '\\';
            }
        } else {
            endsWithSlash = false;
        }
        if (endsWithSlash) {
            libraryPath = SBStrUtils.__Global.StringSubstring(libraryPath, 0, libraryPathLength - 1);
        }
        // The path is URL-decoded only when no file exists under the literal name. A real file
        // name containing '%' is kept as is, while "my%20lib.so" becomes "my lib.so".
        if (!ValueUtilities.FileExists(libraryPath)) {
            libraryPath = SBEncoding.__Global.URLDecode(libraryPath, false);
        }
        FCryptoProvider = 
        new SBCryptoProvPKCS11.TElPKCS11CryptoProvider();
        FStorage = new SBPKCS11CertStorage.TElPKCS11CertStorage((
        SBBaseClasses.TSBComponentBase)null);
        int slotLimit;
        object obj;
        try {
            ((object)FStorage as SBPKCS11CertStorage.TElPKCS11CertStorage)
            .CryptoProvider = 
            FCryptoProvider;
            ((object)FStorage as SBPKCS11CertStorage.TElPKCS11CertStorage).DLLName = libraryPath;
            // The crypto provider and DLL name are set before Open. Deep key lookup ORs option
            // value 2048 into PKCS11Options without clearing any other option.
            if (deepKeyLookup) {
                ((object)FStorage as SBPKCS11CertStorage.TElPKCS11CertStorage)
                .PKCS11Options = 
                ((object)FStorage as SBPKCS11CertStorage.TElPKCS11CertStorage)
                .PKCS11Options | 2048;
            }
            ((object)FStorage as SBPKCS11CertStorage.TElPKCS11CertStorage).Open();
            // With no slot requested, the first slot whose token is present wins; with slot=n, the
            // slot with index n wins whether or not it has a token. The do-while runs index from 0
            // to SlotCount-1 and is skipped when SlotCount is 0. For example, three slots with a
            // token only in slot 1 and no slot key give foundSlot 1.
            foundSlot = -1;
            slotLimit = ((object)FStorage as SBPKCS11CertStorage.TElPKCS11CertStorage)
            .Module.
            SlotCount - 1;
            index = 0;
            if (index <= slotLimit) {
                slotLimit++;
                do {
                    if (slotIndex == -1 && ((object)FStorage as SBPKCS11CertStorage.
                    TElPKCS11CertStorage)
                    .Module.get_Slot(index).TokenPresent || slotIndex == index) {
                        foundSlot = index;
                        break;
                    }
                    index++;
                } while (index != slotLimit);
            }
            // A requested slot still needs a token, so slot=5 on a three-slot module, or slot=0 on
            // an empty slot, both throw here.
            if (foundSlot == -1 || !((object)FStorage as SBPKCS11CertStorage.TElPKCS11CertStorage)
            .Module.get_Slot(
            foundSlot).TokenPresent) {
                ValueUtilities.ThrowWithCode(17825797, "The slot has not been found or is empty");
            }
            session = ((object)FStorage as SBPKCS11CertStorage.TElPKCS11CertStorage)
            .OpenSession(
            foundSlot, 
            readOnly);
            if (pin == null || pin.Length == 0) {
                pin = PromptForSecret("PKCS#11 session", url);
            }
            session.Login(userType, pin);
            StorageType = "pkcs11";
        } catch (SecureBlackboxErrorBase) {
            obj = FStorage;
            ValueUtilities.DisposeAndNull(ref obj);
            FStorage = (SBCustomCertStorage.TElCustomCertStorage)obj;
            obj = FCryptoProvider;
            ValueUtilities.DisposeAndNull(ref obj);
            FCryptoProvider = (SBCryptoProvPKCS11.TElPKCS11CryptoProvider)obj;
            throw;
        } catch (System.Exception ex) {
            obj = FStorage;
            ValueUtilities.DisposeAndNull(ref obj);
            FStorage = (SBCustomCertStorage.TElCustomCertStorage)obj;
            obj = FCryptoProvider;
            ValueUtilities.DisposeAndNull(ref obj);
            FCryptoProvider = 
            (SBCryptoProvPKCS11.TElPKCS11CryptoProvider)obj;
            StreamUtils.ThrowWithMessage(ex, "Failed to load the certificate storage");
        }
    }

    /// <summary>
    /// Builds a memory storage holding Cert followed by every member of CertificateSet that has a
    /// native certificate. Only the first Add is inside the guarded block: if adding a set member
    /// throws, FStorage stays assigned and is released later by ReleaseStorage.
    /// </summary>
    protected internal void OpenMemoryStorage(SBX509.TElX509Certificate Cert) {
        FStorage = new SBCustomCertStorage.TElMemoryCertStorage((
        SBBaseClasses.TSBComponentBase)null);
        int index;
        object obj;
        try {
            FStorage.Add(Cert, true);
            StorageType = "memory";
        } catch (SecureBlackboxErrorBase) {
            obj = FStorage;
            ValueUtilities.DisposeAndNull(ref obj);
            FStorage = (SBCustomCertStorage.TElCustomCertStorage)obj;
            throw;
        } catch (System.Exception ex) {
            obj = FStorage;
            ValueUtilities.DisposeAndNull(ref obj);
            FStorage = (SBCustomCertStorage.TElCustomCertStorage)obj;
            StreamUtils.ThrowWithMessage(ex, "Failed to load the certificate storage");
        }
        // A null CertificateSet, left by SetCertificates(null), adds nothing, and members whose
        // NativeCertificate is null are skipped.
        if (CertificateSet != null) {
            int limit = CertificateSet.Count - 1;
            index = 0;
            if (index <= limit) {
                limit++;
                do {
                    if (CertificateSet.GetItem2(index).NativeCertificate != null) {
                        FStorage.Add(CertificateSet.GetItem2(index).NativeCertificate, true);
                    }
                    index++;
                } while (index != limit);
            }
        }
    }

    protected internal void OpenStorage() {
        if (FCustomStorage != null) {
            return;
        }
        if (SigningCertificate2 != null && SigningCertificate2.NativeCertificate != null) {
            StorageLocationKind = "memory";
            OpenMemoryStorage(SigningCertificate2.NativeCertificate);
            return;
        }
        string scheme;
        string location;
        int separatorPos = SBStrUtils.__Global.StringIndexOf(StorageUrl, "://");
        if (separatorPos >= 0) {
            scheme = SBStrUtils.__Global.StringSubstring(StorageUrl, 0, separatorPos - 0);
            location = SBStrUtils.__Global.StringSubstring(StorageUrl, separatorPos + 3);
        } else {
            scheme = "file";
            location = StorageUrl;
            int locationLength;
            if (location != null) {
                locationLength = location.Length;
            } else {
                locationLength = 0;
            }
            if (locationLength == 0) {
                scheme = "unspecified";
            }
        }
        // Scheme names are compared case-insensitively. A scheme whose Allow flag is false falls
        // through to the same error as an unknown scheme.
        if (SBStrUtils.__Global.StringCompareIgnoreCase(scheme, "unspecified") == 
        0) {
            return;
        } else {
            if (SBStrUtils.__Global.StringCompareIgnoreCase(scheme, "system")  ==
               0 && AllowOsStorage) {
                LoadSystemStorage(location);
            } else {
                if (SBStrUtils.__Global.StringCompareIgnoreCase(scheme, "file") == 
                0 && 
                AllowFileStorage) {
                    LoadFileStorage(location);
                } else {
                    if (SBStrUtils.__Global.StringCompareIgnoreCase(scheme, "pkcs11") == 0 && AllowTokenStorage) {
                        LoadPkcs11Storage(location);
                    } else {
                        ValueUtilities.ThrowWithCode(17825795, "Unsupported storage location");
                    }
                }
            }
        }
        // Reached only after a successful load. It stores the scheme as written in the URL, so
        // "PKCS11" keeps its case.
        StorageLocationKind = scheme;
    }

    /// <summary>
    /// The finally clears both fields even when a dispose throws, so a later OpenStorage starts
    /// from nothing.
    /// </summary>
    protected internal void ReleaseStorage() {
        try {
            object obj;
            if (FStorage != null) {
                obj = FStorage;
                ValueUtilities.DisposeAndNull(ref obj);
                FStorage = (SBCustomCertStorage.TElCustomCertStorage)obj;
            }
            if (FCryptoProvider != null) {
                obj = FCryptoProvider;
                ValueUtilities.DisposeAndNull(ref obj);
                FCryptoProvider = (SBCryptoProvPKCS11.TElPKCS11CryptoProvider)obj;
            }
        } finally {
            FStorage = null;
            FCryptoProvider = null;
        }
    }

    /// <summary>
    /// This method is the only place that disposes FCustomStorage, and it is called by ResetState
    /// and DisposeManaged, not by ProcessRequest. A custom storage therefore survives across
    /// requests.
    /// </summary>
    protected internal void ReleaseCustomStorage() {
        try {
            if (FCustomStorage != null) {
                object obj = FCustomStorage;
                ValueUtilities.DisposeAndNull(ref obj);
                FCustomStorage = (SBCustomCertStorage.TElCustomCertStorage)obj;
            }
        } finally {
            FCustomStorage = null;
        }
    }

    /// <summary>
    /// Virtual. The base version gives both sign handlers the custom storage when one is set,
    /// otherwise FStorage, which may be null when no storage was specified. ProcessRequest calls it
    /// before each EndProcess so both handlers search the same source.
    /// </summary>
    protected internal virtual void AssignCertStorageToHandlers() {
        if (FCustomStorage != null) {
            FX509SignHandler.CertStorage = FCustomStorage;
            FPKCS7SignHandler.CertStorage = FCustomStorage;
        } else {
            FX509SignHandler.CertStorage = FStorage;
            FPKCS7SignHandler.CertStorage = FStorage;
        }
    }

    /// <summary>
    /// Copies the active criteria and RequireDefinedSignCert into both sign handlers.
    /// ProcessRequest calls it again before the retry, after CollectCertificateInfo has changed the
    /// criteria.
    /// </summary>
    protected internal virtual void ApplySearchCriteria() {
        FX509SignHandler.CertSearchCriteria.CommonName = CommonName;
        FX509SignHandler.CertSearchCriteria.KeyID = KeyId;
        FX509SignHandler.CertSearchCriteria.KeyUsage = KeyUsage;
        FX509SignHandler.CertSearchCriteria.Fingerprint = Fingerprint;
        FX509SignHandler.RequireDefinedSignCert = RequireDefinedSignCert;
        FPKCS7SignHandler.CertSearchCriteria.CommonName = CommonName;
        FPKCS7SignHandler.CertSearchCriteria.KeyID = KeyId;
        FPKCS7SignHandler.CertSearchCriteria.KeyUsage = KeyUsage;
        FPKCS7SignHandler.CertSearchCriteria.Fingerprint = Fingerprint;
        FPKCS7SignHandler.RequireDefinedSignCert = RequireDefinedSignCert;
    }

    /// <summary>
    /// Scans the storage the handlers use for a certificate with a private key that matches any
    /// criterion. It tests common name, fingerprint, key id and key usage in turn and stops at the
    /// first hit. A null or empty storage yields false. The fingerprint may match the MD5, SHA-1 or
    /// SHA-256 digest string, so a SHA-1 string matches even when the other two do not.
    /// </summary>
    protected internal bool HasMatchingCertificate() {
        SBCustomCertStorage.TElCustomCertStorage storage;
        SBX509.TElX509Certificate cert;
        string md5Hex;
        string sha1Hex;
        string sha256Hex;
        int index;
        bool found = false;
        if (FCustomStorage != null) {
            storage = FCustomStorage;
        } else {
            storage = FStorage;
        }
        if (storage == null) {
            return found;
        }
        int limit = storage.Count - 1;
        index = 0;
        if (index <= limit) {
            limit++;
            do {
                cert = storage[index];
                if (cert.PrivateKeyExists) {
                    // A certificate without a common name skips this test. One with a name matches
                    // only when it equals CommonName, so an empty CommonName never matches here.
                    if (!found && !SBStrUtils.__Global.StringIsEmpty(cert.SubjectName.CommonName)) {
                        found = SBStrUtils.__Global.StringEquals(cert.SubjectName
                        .CommonName, 
                        CommonName);
                    }
                    if (!found && !SBStrUtils.__Global.StringIsEmpty(Fingerprint)) {
                        md5Hex = 
                        SBBufferUtils.__Global.DigestToStr128(cert.GetHashMD5(), true);
                        sha1Hex = 
                        SBBufferUtils
                        .__Global
                        .DigestToStr160(cert.GetHashSHA1(), 
                        true);
                        sha256Hex = 
                        SBBufferUtils
                        .__Global
                        .DigestToStr256(cert.GetHashSHA256(), true);
                        found = SBStrUtils.__Global.StringEquals(md5Hex, Fingerprint, true) || 
                            SBStrUtils.__Global.StringEquals(sha1Hex, Fingerprint, true) || SBStrUtils.__Global.StringEquals(sha256Hex, Fingerprint, true);
                    }
                    // The key id is compared with the string form of the certificate's
                    // SubjectKeyIdentifier extension value.
                    if (!found && !SBStrUtils.__Global.StringIsEmpty(KeyId)) {
                        found = 
                        SBStrUtils
                        .__Global
                        .StringEquals(SBBufferUtils
                        .__Global
                        .BinaryToString(cert.Extensions.SubjectKeyIdentifier.Value), KeyId, true);
                    }
                    // Key usage is checked against the KeyUsage string by the DC server library's
                    // CheckKeyUsage.
                    if (!found && !SBStrUtils.__Global.StringIsEmpty(KeyUsage)) {
                        found = SBDCServer.__Global.CheckKeyUsage(cert, KeyUsage);
                    }
                    if (found) {
                        break;
                    }
                }
                index++;
            } while (index != limit);
        }
        return found;
    }

    /// <summary>
    /// Returns a secret for a prompt. A non-empty Password wins; otherwise, when a sink exists, the
    /// virtual RequestSecret fills one-element boxes that act as by-reference outputs. A cancel
    /// yields an empty string, and so does having no Password and no sink. The base RequestSecret
    /// does nothing, so prompting only returns a value if a subclass overrides it.
    /// </summary>
    protected internal string PromptForSecret(string prompt, string target) {
        bool cancel;
        string[] secretBox;
        bool[] cancelBox;
        string secret = "";
        cancel = false;
        int passwordLength;
        if (Password != null) {
            passwordLength = Password.Length;
        } else {
            passwordLength = 0;
        }
        if (passwordLength > 0) {
            secret = Password;
        } else {
            if (EventSink != null) {
                secretBox = ValueUtilities.PackString(secret);
                cancelBox = ValueUtilities.PackBool(cancel);
                RequestSecret(prompt, target, secretBox, cancelBox);
                secret = ValueUtilities.UnpackString(secretBox);
                cancel = ValueUtilities.UnpackBool(cancelBox);
            }
        }
        if (cancel) {
            secret = "";
        }
        return secret;
    }

    protected internal SBTSPClient.TElCustomTSPClient PrepareTimestamping(string URL) {
        SBTSPClient.TElCustomTSPClient client;
        if ((SBStrUtils.__Global.StringStartsWith(URL, "http://", true) ||
            SBStrUtils.__Global.StringStartsWith(URL, "https://", true)) ||
            SBStrUtils
            .__Global
            .StringStartsWith(
            URL, 
            "virtual://", true)) {
            Timestamper.Configure(URL, TspHashAlgorithm, "", 28932);
            client = Timestamper;
        } else {
            client = null;
        }
        return client;
    }

    /// <summary>
    /// Validates the certificate that signed an incoming request. A fresh validator is attached to
    /// ValidatorTracker so it uses the shared HTTP, proxy and TLS settings. It validates against
    /// OtherCertificates at the current UTC time and is detached and disposed in the finally. Only
    /// cvOk sets Valid to true; if Validate throws, Valid keeps its value and the exception
    /// propagates.
    /// </summary>
    protected internal void tsbdcServerCertificateValidateEventCallback(
    object Sender, 
    SBX509.TElX509Certificate Certificate, SBCustomCertStorage.TElMemoryCertStorage 
    OtherCertificates, 
    ref bool Valid) {
        SBCertValidator.TElX509CertificateValidator validator = new SBCertValidator.TElX509CertificateValidator();
        SBX509.TSBCertificateValidity validity = SBX509.TSBCertificateValidity.cvInvalid;
        int reason = 0;
        try {
            ValidatorTracker.Attach(validator);
            validator.Validate(Certificate, OtherCertificates, true, System.DateTime.UtcNow, ref validity, ref reason);
        } finally {
            ValidatorTracker.Detach(validator);
            object obj = validator;
            ValueUtilities.DisposeAndNull(ref obj);
        }
        Valid = validity == SBX509.TSBCertificateValidity.cvOk;
    }

    /// <summary>
    /// The secret is boxed so the sink can replace it, and RaiseKeySecretNeeded also stores keyId
    /// as PskIdentity. Without a sink, keySecret is returned unchanged.
    /// </summary>
    protected internal void OnKeySecretNeeded(object sender, string keyId, ref string keySecret) {
        if (EventSink != null) {
            string[] secretBox = ValueUtilities.PackString(keySecret);
            RaiseKeySecretNeeded(keyId, secretBox);
            keySecret = ValueUtilities.UnpackString(secretBox);
        }
    }

    /// <summary>
    /// Records the PSK identity the handler matched, so the sign-request events report it instead
    /// of KeyId.
    /// </summary>
    protected internal void OnKeySecretFound(object sender, string keyId) {
        PskIdentity = keyId;
    }

    /// <summary>
    /// Walks each entry of the received parameter set, comparing the OID bytes with UTF-8 names. A
    /// neocps entry goes only to RaiseCustomParametersReceived. Every other entry, known or not, is
    /// reported through RaiseParameterReceived after known names are stored. For example,
    /// AllowFileStorage=yes sets AllowFileStorage to true, while AllowFileStorage=1 or an empty
    /// value sets it to false.
    /// </summary>
    protected internal void tsbdcServerParametersReceivedEventCallback(
    object Sender, 
    SBRDN.TElRelativeDistinguishedName Params) {
        int index;
        string value;
        int limit = Params.Count - 1;
        index = 0;
        if (index <= limit) {
            limit++;
            do {
                value = SBStrUtils.__Global.UTF8ToStr(Params[index]);
                if (SBBufferUtils.__Global.CompareContent(Params.get_OIDs(index), 
                SBStrUtils.__Global.StrToUTF8("neocps"))) {
                    if (EventSink != null) {
                        RaiseCustomParametersReceived(value);
                    }
                } else {
                    if (SBBufferUtils.__Global.CompareContent(Params.get_OIDs(index), 
                    SBStrUtils.__Global.StrToUTF8("SessionID"))) {
                        SessionId = value;
                    } else if (SBBufferUtils.__Global.CompareContent(Params.get_OIDs(index), 
                    SBStrUtils.__Global.StrToUTF8("DataURL"))) {
                        DataUrl = value;
                    } else if (SBBufferUtils.__Global.CompareContent(Params.get_OIDs(index), 
                    SBStrUtils.__Global.StrToUTF8("GoURL"))) {
                        GoUrl = value;
                    } else if (SBBufferUtils.__Global.CompareContent(Params.get_OIDs(index), 
                    SBStrUtils.__Global.StrToUTF8("Token"))) {
                        TokenName = value;
                    } else if (SBBufferUtils.__Global.CompareContent(Params.get_OIDs(index), 
                    SBStrUtils.__Global.StrToUTF8("PKCS11Libraries"))) {
                        TokensLibraries = value;
                    } else if (SBBufferUtils.__Global.CompareContent(Params.get_OIDs(index), 
                    SBStrUtils.__Global.StrToUTF8("AllowFileStorage"))) {
                        // Only true or yes grant a storage permission; any other value revokes it
                        // in the current state.
                        AllowFileStorage = 
                        SBStrUtils.__Global.StringEquals(value, "true") || 
                        SBStrUtils.__Global.StringEquals(value, "yes");
                    } else if (SBBufferUtils.__Global.CompareContent(Params.get_OIDs(index), 
                    SBStrUtils.__Global.StrToUTF8("AllowTokenStorage"))) {
                        AllowTokenStorage = 
                        SBStrUtils.__Global.StringEquals(value, "true") || 
                        SBStrUtils.__Global.StringEquals(value, "yes");
                    } else if (SBBufferUtils.__Global.CompareContent(Params.get_OIDs(index), 
                    SBStrUtils.__Global.StrToUTF8("AllowWindowsStorage"))) {
                        AllowWindowsStorage = 
                        SBStrUtils.__Global.StringEquals(value, "true") || 
                        SBStrUtils.__Global.StringEquals(value, "yes");
                    } else if (SBBufferUtils.__Global.CompareContent(Params.get_OIDs(index), 
                    SBStrUtils.__Global.StrToUTF8("AllowOSStorage"))) {
                        AllowOsStorage = 
                        SBStrUtils.__Global.StringEquals(value, "true") || 
                        SBStrUtils.__Global.StringEquals(value, "yes");
                    }
                    // The OID bytes are turned back into text for the event name, so the sink sees
                    // names such as DataURL next to the value.
                    if (EventSink != null) {
                        RaiseParameterReceived(SBStrUtils.__Global.UTF8ToStr(Params
                        .get_OIDs(index)), 
                        value);
                    }
                }
                index++;
            } while (index != limit);
        }
    }

    /// <summary>
    /// Runs before either sign handler signs. It records the hash name, builds SignatureOptions
    /// (and PssParams for X.509), may refuse the operation based on SigningFlags, and then lets the
    /// sink veto through RaiseSignRequest. The operation type is 1 for CMS, 0 for X.509 and -1 for
    /// any other sender; in that last case SignatureOptions keeps its previous value.
    /// </summary>
    protected internal void tsbdcBeforeSignRequestEventCallback(
    object Sender, 
    byte[] Data, byte[] HashAlg, 
    Messaging.TSBDCRequestedCertificatesOption RequestedCertificates, 
    SBRDN.TElRelativeDistinguishedName SigningCertInfo, 
    SBRDN.
    TElRelativeDistinguishedName InputPars, 
    SBRDN.TElRelativeDistinguishedName Keys, SBRDN.TElRelativeDistinguishedName 
    OutputPars, 
    ref 
    bool Allow) {
        bool[] allowBox;
        int operationType;
        SBDCDef.TElDCPKCS7SignParameters 
        pkcs7Params;
        SBDCDef.TElDCX509SignParameters x509Params;
        string scheme;
        string signKeyId;
        try {
            // The hash OID is mapped to a name. If that throws and the default handler does not
            // ask for a rethrow, HashAlgorithmName keeps its previous value.
            HashAlgorithmName = 
            CryptoHelpers.GetHashAlgorithmName(
            SBConstants
            .__Global.GetAlgorithmByOID(
            HashAlg, 
            false));
        } catch (System.Exception ex) {
            if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, "")) {
                throw;
            }
        }
        operationType = -1;
        object obj;
        if (Sender is SBDCCMS.TElDCCMSSignOperationHandler) {
            // SigningFlags bit 4 refuses CMS signing: Allow is cleared and the sink is not
            // consulted.
            if ((SigningFlags & 4) == 4) {
                Allow = false;
                return;
            } else {
                operationType = 1;
            }
            pkcs7Params = new SBDCDef.TElDCPKCS7SignParameters();
            try {
                pkcs7Params.LoadFromRDN(InputPars);
                // SignatureOptions is restarted here, so options from an earlier sign request in
                // the same call are replaced. It gets InputIsHash=0 when the remote params ask for
                // external hash calculation, and InputIsHash=1 otherwise.
                if ((Sender as SBDCCMS.TElDCCMSSignOperationHandler)
                .RemoteSigningParams
                .
                ExternalHashCalculation) {
                    SignatureOptions = "InputIsHash=0";
                } else {
                    SignatureOptions = "InputIsHash=1";
                }
                // Bits 32 and 16 only turn the ignore switches on; nothing here turns them off, so
                // the handler keeps them until ResetState replaces it.
                if ((SigningFlags & 32) == 32) {
                    (Sender as SBDCCMS.TElDCCMSSignOperationHandler)
                    .IgnoreRequestPKCS7Settings = 
                    true;
                }
                if ((SigningFlags & 16) == 16) {
                    (Sender as SBDCCMS.TElDCCMSSignOperationHandler)
                    .IgnoreRequestSigningTime = 
                    true;
                }
                // Unlike the two switches above, AlwaysTimestampSigs is assigned on every CMS
                // request, so clearing bit 64 turns it off again.
                FPKCS7SignHandler.AlwaysTimestampSigs = (SigningFlags & 64) == 64;
                int tspHashLength;
                if (TspHashAlgorithm != null) {
                    tspHashLength = TspHashAlgorithm.Length;
                } else {
                    tspHashLength = 0;
                }
                // An empty TspHashAlgorithm leaves the handler's existing timestamp hash setting
                // in place.
                if (tspHashLength > 0) {
                    FPKCS7SignHandler.TspHashAlgorithm = 
                    CryptoHelpers.GetHashAlgorithmId(
                    TspHashAlgorithm);
                }
                int signingTimeLength;
                if (SigningTime != null) {
                    signingTimeLength = SigningTime.Length;
                } else {
                    signingTimeLength = 0;
                }
                // A non-empty SigningTime is parsed and forced onto the CMS handler. An empty one
                // leaves the handler's own time.
                if (signingTimeLength > 0) {
                    (Sender as SBDCCMS.TElDCCMSSignOperationHandler)
                    .SigningTime = 
                    ValueUtilities.ParseDateTime(SigningTime);
                }
                // SchemeParams takes precedence over the request: PSS or PKCS1 there wins, and
                // only an unrecognized or empty scheme defers to the request's UsePSS. For
                // example, with scheme PSS and no external hashing, SignatureOptions becomes
                // "InputIsHash=1;Scheme=PSS" and UsePss turns true.
                scheme = CryptoHelpers.GetSchemeFromParams(SchemeParams);
                if (SBStrUtils.__Global.StringEquals(scheme, "PSS", true)) {
                    UsePss = true;
                    SignatureOptions += ";Scheme=PSS";
                } else {
                    if (SBStrUtils.__Global.StringEquals(scheme, "PKCS1", true)) {
                        SignatureOptions += ";Scheme=PKCS1";
                    } else {
                        if (pkcs7Params.UsePSS) {
                            SignatureOptions += ";Scheme=PSS";
                            UsePss = true;
                        } else {
                            SignatureOptions += ";Scheme=PKCS1";
                        }
                    }
                }
            } finally {
                obj = pkcs7Params;
                ValueUtilities.DisposeAndNull(ref obj);
                pkcs7Params = (SBDCDef.TElDCPKCS7SignParameters)obj;
            }
        } else {
            if (Sender is SBDCPKI.TElDCX509SignOperationHandler) {
                // SigningFlags bit 2 refuses X.509 signing before any parameters are read.
                if ((SigningFlags & 2) == 2) {
                    Allow = false;
                    return;
                } else {
                    operationType = 0;
                }
                x509Params = new SBDCDef.TElDCX509SignParameters();
                try {
                    x509Params.LoadFromRDN(InputPars);
                    if (x509Params.ExternalHashCalculation) {
                        SignatureOptions = "InputIsHash=0";
                    } else {
                        SignatureOptions = "InputIsHash=1";
                    }
                    // For X.509 PSS, the request's salt size, trailer field and MGF algorithm are
                    // appended when positive, except that an MGF value of 32767 is skipped.
                    // SaltSize 32, TrailerField 1 and MGFAlgorithm 0 give PssParams
                    // ";SaltSize=32;TrailerField=1". FixedPssParams is kept for the
                    // certificates-found callback.
                    if (x509Params.UsePSS) {
                        SignatureOptions += ";Scheme=PSS";
                        UsePss = true;
                        FixedPssParams = x509Params.FixedPSSParams;
                        PssParams = "";
                        if (x509Params.SaltSize > 0) {
                            PssParams = PssParams + ";SaltSize=" + ValueUtilities.IntToString(x509Params.SaltSize);
                        }
                        if (x509Params.TrailerField > 0) {
                            PssParams += ";TrailerField=" + ValueUtilities.IntToString(x509Params.TrailerField);
                        }
                        if (x509Params.MGFAlgorithm > 0 && x509Params.MGFAlgorithm != 
                        32767) {
                            PssParams += ";MGFAlgorithm=" + ValueUtilities.IntToString(x509Params.MGFAlgorithm);
                        }
                    } else {
                        SignatureOptions += ";Scheme=PKCS1";
                    }
                } finally {
                    obj = x509Params;
                    ValueUtilities.DisposeAndNull(ref obj);
                    x509Params = (SBDCDef.TElDCX509SignParameters)obj;
                }
            }
        }
        // The sink sees PskIdentity as the key id when it is set, otherwise KeyId, plus the
        // options with PssParams appended. It may flip the boxed Allow either way.
        if (EventSink != null) {
            allowBox = ValueUtilities.PackBool(Allow);
            int identityLength;
            if (PskIdentity != null) {
                identityLength = PskIdentity.Length;
            } else {
                identityLength = 0;
            }
            if (identityLength > 0) {
                signKeyId = PskIdentity;
            } else {
                signKeyId = KeyId;
            }
            RaiseSignRequest(operationType, HashAlgorithmName, Data, signKeyId, SignatureOptions + PssParams, 
            "", allowBox);
            Allow = ValueUtilities.UnpackBool(allowBox);
        }
        if (!Allow) {
            return;
        }
    }

    /// <summary>
    /// Reports a finished signature with the same key id and options as the before-sign
    /// notification. The operation type differs for one case: any sender that is not the CMS
    /// handler counts as 0 here.
    /// </summary>
    protected internal void tsbdcSignRequestCompleteEventCallback(
    object Sender, 
    byte[] Data, byte[] HashAlg, 
    Messaging.TSBDCRequestedCertificatesOption RequestedCertificates, 
    SBRDN.TElRelativeDistinguishedName SigningCertInfo, 
    SBRDN.
    TElRelativeDistinguishedName InputPars, 
    SBRDN.TElRelativeDistinguishedName Keys, SBRDN.TElRelativeDistinguishedName 
    OutputPars, 
    byte[] 
    SignResult) {
        int operationType;
        if (Sender is SBDCCMS.TElDCCMSSignOperationHandler) {
            operationType = 1;
        } else {
            operationType = 0;
        }
        string signKeyId;
        int identityLength;
        if (PskIdentity != null) {
            identityLength = PskIdentity.Length;
        } else {
            identityLength = 0;
        }
        if (identityLength > 0) {
            signKeyId = PskIdentity;
        } else {
            signKeyId = KeyId;
        }
        RaiseSignRequestCompleted(operationType, HashAlgorithmName, Data, signKeyId, SignatureOptions + PssParams, 
        "", 
        SignResult);
    }

    /// <summary>
    /// The handlers' remote-sign hook. The signature comes from ComputeSignature with operation id
    /// -1, which returns an empty array when there is no sink, when Options.Version is 1, or when
    /// the external call fails.
    /// </summary>
    protected internal virtual void RemoteSign(object sender, byte[] data, ref byte[] signature) {
        signature = ComputeSignature(-1L, data);
    }

    /// <summary>
    /// Adjusts PSS settings once the handler has found the signing certificate. Nothing happens for
    /// a null certificate or when PSS is not in use.
    /// </summary>
    protected internal void tsbdcCertificatesFoundEventCallback(object Sender, 
    SBX509.
    TElX509Certificate SigningCert, SBCustomCertStorage.TElCustomCertStorage 
    OtherCerts) {
        if (SigningCert == null) {
            return;
        }
        if (UsePss) {
            // Unless the request fixed the PSS parameters, SchemeParams and the hash name are
            // applied to the certificate itself.
            if (!FixedPssParams) {
                CryptoHelpers.ApplyPSSSchemeParamsToCert(SigningCert, SchemeParams, HashAlgorithmName);
            }
            bool refreshParams;
            // In remote mode PssParams is re-read from the certificate, unless the request fixed
            // the parameters and PssParams already holds text. Fixed with ";SaltSize=32" keeps
            // that text; fixed but empty reads the certificate; not fixed always reads it.
            if (RemoteSigning) {
                if (!FixedPssParams) {
                    refreshParams = true;
                } else {
                    int pssParamsLength;
                    if (PssParams != null) {
                        pssParamsLength = PssParams.Length;
                    } else {
                        pssParamsLength = 0;
                    }
                    refreshParams = pssParamsLength == 0;
                }
            } else {
                refreshParams = false;
            }
            if (refreshParams) {
                PssParams = CryptoHelpers.GetPSSSchemeParamsFromCert(SigningCert);
            }
        }
    }

    /// <summary>
    /// Only the first signature of the prepared CMS message is changed, and a message with no
    /// signatures is left alone.
    /// </summary>
    protected internal void tsbdcCMSPreparedEventCallback(object Sender, 
    SBCMS.TElSignedCMSMessage 
    Msg) {
        if (Msg.SignatureCount > 0) {
            SBCMS.TElCMSSignature signature = Msg[0];
            signature.UsePSS = UsePss;
            int fingerprintAlgLength;
            if (FingerprintAlgorithm != null) {
                fingerprintAlgLength = FingerprintAlgorithm.Length;
            } else {
                fingerprintAlgLength = 0;
            }
            if (fingerprintAlgLength > 0) {
                signature.FingerprintAlgorithm = CryptoHelpers.GetHashAlgorithmId(FingerprintAlgorithm);
            }
            int policyIdLength;
            if (PolicyId != null) {
                policyIdLength = PolicyId.Length;
            } else {
                policyIdLength = 0;
            }
            // A signature policy is written only when PolicyId is set. The hash and the URI are
            // each added only when present, and the hash algorithm only together with a hash.
            // PolicyHash is converted through StringToBytes as given.
            if (policyIdLength > 0) {
                signature.SignaturePolicy.PolicyIdentifier = 
                SBStrUtils.__Global.StrToOID(
                PolicyId);
                int policyHashLength;
                if (PolicyHash != null) {
                    policyHashLength = PolicyHash.Length;
                } else {
                    policyHashLength = 0;
                }
                if (policyHashLength > 0) {
                    signature.SignaturePolicy.PolicyHash.HashValue = 
                    ValueUtilities.StringToBytes(PolicyHash);
                    int policyHashAlgLength;
                    if (PolicyHashAlgorithm != null) {
                        policyHashAlgLength = PolicyHashAlgorithm.Length;
                    } else {
                        policyHashAlgLength = 0;
                    }
                    if (policyHashAlgLength > 0) {
                        signature.SignaturePolicy.PolicyHash.HashAlgorithm = 
                        CryptoHelpers.
                        GetHashAlgorithmId(
                        PolicyHashAlgorithm);
                    }
                }
                int policyUriLength;
                if (PolicyUri != null) {
                    policyUriLength = PolicyUri.Length;
                } else {
                    policyUriLength = 0;
                }
                if (policyUriLength > 0) {
                    signature.SignaturePolicy.AddQualifier();
                    signature.SignaturePolicy[0].QualifierType = 
                    SBCMS.TSBSigPolicyQualifierType.spqtURI;
                    signature.SignaturePolicy[0].URI = PolicyUri;
                }
                // Marks the policy as included whether or not a hash or URI was given.
                signature.SignaturePolicy.Included = true;
            }
        }
    }

    /// <summary>
    /// Supplies a timestamp client to the CMS handler. TspUrl is used when SigningFlags bit 8 is
    /// set or the request names no service; otherwise the service id bytes are read as a UTF-8 URL.
    /// Success is always reported as true, even when PrepareTimestamping returns null for a URL it
    /// does not accept.
    /// </summary>
    protected internal void tsbdcCMSTSPClientNeededEventCallback(
    object Sender, 
    byte[] TSPServiceID, 
    ref SBTSPClient.TElCustomTSPClient TSPClient, 
    ref 
    bool Success) {
        bool useDefaultUrl;
        if ((SigningFlags & 8) == 8) {
            useDefaultUrl = true;
        } else {
            int serviceIdLength;
            if (TSPServiceID != null) {
                serviceIdLength = ((System.Array)TSPServiceID).Length;
            } else {
                serviceIdLength = 0;
            }
            useDefaultUrl = serviceIdLength == 0;
        }
        string url;
        if (useDefaultUrl) {
            url = TspUrl;
        } else {
            url = SBStrUtils.__Global.UTF8ToStr(TSPServiceID);
        }
        TSPClient = PrepareTimestamping(url);
        Success = true;
    }

    /// <summary>
    /// Serves a timestamp request through the sink instead of the network. The whole request stream
    /// is read from the start, converted with BytesToString, and passed with TspUrl to
    /// FireTimestampRequest. A non-empty response string is converted back with StringToBytes and
    /// written to response.
    /// </summary>
    protected internal void OnTimestampNeeded(object sender, System.IO.Stream request, System.IO.Stream response, 
    ref 
    bool success) {
        byte[] requestBytes = null;
        byte[] responseBytes;
        string requestText;
        string[] responseBox;
        bool[] successBox;
        string responseText = null;
        success = false;
        // The buffer is sized to the full stream length and filled by a single Read from position
        // 0.
        SBUtils.__Global.SetLength(ref requestBytes, (int)request.Length);
        request.Position = 0L;
        int requestLength;
        if (requestBytes != null) {
            requestLength = ((System.Array)requestBytes).Length;
        } else {
            requestLength = 0;
        }
        request.Read(requestBytes, 0, requestLength);
        requestText = ValueUtilities.BytesToString(requestBytes, 0, requestLength);
        if (EventSink != null) {
            responseBox = ValueUtilities.PackString("");
            successBox = ValueUtilities.PackBool(true);
            // The sink receives TspUrl even when the client was configured from a service id in
            // the request.
            EventSink.FireTimestampRequest(TspUrl, requestText, responseBox, successBox);
            responseText = ValueUtilities.UnpackString(responseBox);
        }
        int responseTextLength;
        if (responseText != null) {
            responseTextLength = responseText.Length;
        } else {
            responseTextLength = 0;
        }
        // success becomes true only after the write. An empty response, no sink, or an exception
        // during conversion or writing leaves it false, and the sink's success box is not read
        // back.
        if (responseTextLength > 0) {
            try {
                responseBytes = ValueUtilities.StringToBytes(responseText);
                int responseLength;
                if (responseBytes != null) {
                    responseLength = ((System.Array)responseBytes).Length;
                } else {
                    responseLength = 0;
                }
                response.Write(responseBytes, 0, responseLength);
                success = true;
            } catch (System.Exception) {
            }
        }
    }

    /// <summary>
    /// Reports the error as a TimestampError notification with text from FormatResultMessage, then
    /// resets MaxAttempts on the client from TspAttemptCount.
    /// </summary>
    protected internal void OnTspError(object sender, int errorCode, int statusCode, int failureInfo, string message) {
        if (EventSink != null) {
            EventSink.FireNotification("TimestampError", FileTspClient.FormatResultMessage(errorCode, statusCode, failureInfo, message));
        }
        if (sender is FileTspClient) {
            (sender as FileTspClient).MaxAttempts = TspAttemptCount;
        }
    }

    /// <summary>
    /// Checks TLS server certificates for SSL clients. Only a certificate with no chain, or the
    /// first certificate of its chain, is decided here: it is collected, and the sink may overturn
    /// the library's verdict. Any other certificate in a chain is marked cvOk, so the decision
    /// rests on the first one. On acceptance the client certificate storage is filled from
    /// TlsClientChain, or emptied when that is null.
    /// </summary>
    protected internal void tsbCertificateValidateEventCallback(object Sender, 
    SBX509.
    TElX509Certificate X509Certificate, 
    ref SBX509.TSBCertificateValidity Validity, 
    ref 
    int Reason) {
        if (!(Sender is SBSimpleSSL.TElCustomSimpleSSLClient)) {
            return;
        }
        bool accepted;
        bool[] acceptBox;
        SBSimpleSSL.TElCustomSimpleSSLClient client = Sender as 
        SBSimpleSSL.
        TElCustomSimpleSSLClient;
        TlsState.ClientAuthRequested2 = client.ConnectionInfo.ClientAuthRequested;
        if (X509Certificate.Chain != null && X509Certificate.Chain[0]
        .Equals(X509Certificate) || X509Certificate.Chain == null) {
            StorageCopier.
            CopyCertificates(
            X509Certificate, CollectedCertificates, true);
            // The library's verdict seeds the sink's answer; without a sink the verdict stands as
            // is.
            accepted = Validity == SBX509.TSBCertificateValidity.cvOk;
            acceptBox = ValueUtilities.PackBool(accepted);
            if (EventSink != null) {
                EventSink.FireTLSCertValidate(client.RemoteHost, client.RemoteIP, acceptBox);
            }
            if (ValueUtilities.UnpackBool(acceptBox)) {
                Validity = SBX509.TSBCertificateValidity.cvOk;
                if (TlsClientChain != null) {
                    StorageCopier.
                    CopyCertificates(
                    TlsClientChain, 
                    (SBCustomCertStorage.
                    TElCustomCertStorage)
                    FNativeTLSClientChain, 
                    true);
                } else {
                    FNativeTLSClientChain.Clear();
                }
                client.ClientCertStorage = FNativeTLSClientChain;
            } else {
                Validity = SBX509.TSBCertificateValidity.cvInvalid;
            }
        } else {
            Validity = SBX509.TSBCertificateValidity.cvOk;
        }
    }

    /// <summary>
    /// Attaches each TLS validator to ValidatorTracker so it uses the shared settings.
    /// tsbsslCertValidatorFinishedEventCallback detaches it for SSL clients.
    /// </summary>
    protected internal void tsbsslCertValidatorPreparedEventCallback(
    object Sender, 
    ref 
    SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert) {
        ValidatorTracker.Attach(CertValidator);
    }

    /// <summary>
    /// After TLS chain validation, appends the validator's log to TlsState, records the result and
    /// details, and collects the certificate. The sink is asked only when AutoValidateCertificates
    /// is on and a sink exists, seeded with whether validation succeeded. Its answer sets Validity
    /// and, on acceptance, loads the client certificate storage as the single-certificate callback
    /// does.
    /// </summary>
    protected internal void tsbsslCertValidatorFinishedEventCallback(
    object Sender, 
    SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert, 
    ref 
    SBX509.TSBCertificateValidity Validity, 
    ref int Reason) {
        if (!(Sender is SBSimpleSSL.TElCustomSimpleSSLClient)) {
            return;
        }
        bool[] acceptBox;
        SBSimpleSSL.TElCustomSimpleSSLClient client = Sender as 
        SBSimpleSSL.
        TElCustomSimpleSSLClient;
        // The log accumulates across validations until TlsState.Initialize clears it, which
        // happens in ResetState and before each network timestamp.
        TlsState.ValidationLog2 = TlsState.ValidationLog2 + CertValidator.InternalLogger.Log.Text;
        TlsState.ChainValidationResultValue = CryptoHelpers.ConvertCertificateValidity(Validity);
        TlsState.ChainValidationDetailsValue = CryptoHelpers.PassThroughInt(Reason);
        TlsState.ClientAuthRequested2 = client.ConnectionInfo.ClientAuthRequested;
        StorageCopier.CopyCertificates(Cert, CollectedCertificates, true);
        if (ValidationSettings.AutoValidateCertificates && EventSink != null) {
            if (Validity == SBX509.TSBCertificateValidity.cvOk) {
                acceptBox = ValueUtilities.PackBool(true);
            } else {
                acceptBox = ValueUtilities.PackBool(false);
            }
            EventSink.FireTLSCertValidate(client.RemoteHost, client.RemoteIP, acceptBox);
            if (ValueUtilities.UnpackBool(acceptBox)) {
                Validity = SBX509.TSBCertificateValidity.cvOk;
                if (TlsClientChain != null) {
                    StorageCopier.
                    CopyCertificates(
                    TlsClientChain, 
                    (SBCustomCertStorage.
                    TElCustomCertStorage)
                    FNativeTLSClientChain, 
                    true);
                } else {
                    FNativeTLSClientChain.Clear();
                }
                client.ClientCertStorage = FNativeTLSClientChain;
            } else {
                Validity = SBX509.TSBCertificateValidity.cvInvalid;
            }
        }
        ValidatorTracker.Detach(CertValidator);
    }

    /// <summary>
    /// Reads the whole response stream from position 0, decodes it as UTF-8, and passes it to
    /// UnwrapAsyncStateCollection with the JSON flag set only for Options.Version 4. OutputData
    /// then receives the text, Base64-encoded when OutputEncoding is 2. It relies on the stream
    /// still being open, so it runs before ProcessRequest's finally disposes it.
    /// </summary>
    protected internal void ReadResponse(System.IO.Stream stream) {
        string text;
        byte[] bytes = null;
        stream.Position = 0L;
        bytes = ValueUtilities.ResizeBytes(bytes, (int)stream.Length);
        int length;
        if (bytes != null) {
            length = ((System.Array)bytes).Length;
        } else {
            length = 0;
        }
        stream.Read(bytes, 0, length);
        text = SBStrUtils.__Global.UTF8ToStr(bytes);
        AsyncStateReplyHelper.UnwrapAsyncStateCollection(text, Options.Version == 4);
        if (OutputEncoding == 2) {
            OutputData = SBEncoding.__Global.Base64EncodeString(text, false);
        } else {
            OutputData = text;
        }
    }

    /// <summary>
    /// Obtains a signature from the sink. With no sink or with Options.Version 1, it returns an
    /// empty array at once. Versions 3 and 4 wrap the data in an async sign request built from
    /// Options, the hash name and the options, then unwrap the sink's reply with
    /// ProcessAsyncSignResponse. Other versions pass the data string and take the reply string
    /// directly. Any exception, including one from reply processing, yields an empty array instead
    /// of propagating.
    /// </summary>
    protected internal byte[] ComputeSignature(long operationId, byte[] data) {
        string[] resultBox;
        string request;
        byte[] result;
        if (EventSink == null || Options.Version == 1) {
            result = ValueUtilities.EmptyBytes();
            return result;
        }
        try {
            int dataLength;
            if (data != null) {
                dataLength = ((System.Array)data).Length;
            } else {
                dataLength = 0;
            }
            if (Options.Version == 3 || Options.Version == 4) {
                request = CryptoHelpers.BuildAsyncSignRequest(Options, "", HashAlgorithmName, SignatureOptions + PssParams, 
                ValueUtilities.BytesToString(data, 0, dataLength));
            } else {
                request = ValueUtilities.BytesToString(data, 0, dataLength);
            }
            resultBox = ValueUtilities.PackString("");
            NotifyExternalSign(operationId, "", HashAlgorithmName, SignatureOptions + PssParams, 
            request, resultBox);
            if (Options.Version == 3 || Options.Version == 4) {
                result = 
                ValueUtilities.StringToBytes(
                CryptoHelpers.ProcessAsyncSignResponse(
                Options, ValueUtilities.UnpackString(resultBox)));
            } else {
                result = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(resultBox));
            }
        } catch (System.Exception) {
            result = ValueUtilities.EmptyBytes();
        }
        return result;
    }

    /// <summary>
    /// Base hook for handing the whole request to an external signer. It writes nothing into
    /// response, so ProcessRequest's fallback sees empty output unless a subclass fills it.
    /// </summary>
    protected internal virtual void PromptExternalSign(string operation, string reserved, string searchCriteria, string requestData, 
    string[] 
    response) {
    }

    /// <summary>
    /// Forwards to the sink's FireExternalSign with an empty fourth argument; operationId is not
    /// passed on.
    /// </summary>
    protected internal virtual void NotifyExternalSign(long operationId, string operation, string hashAlgorithm, string signOptions, 
    string data, 
    string[] 
    signature) {
        if (EventSink != null) {
            EventSink.FireExternalSign(operation, hashAlgorithm, signOptions, "", data, signature);
        }
    }

    /// <summary>
    /// Base hook for supplying new search criteria. It leaves every box as the empty string
    /// ProcessRequest packed, so the retry runs with all criteria blank unless a subclass supplies
    /// values.
    /// </summary>
    protected internal virtual void CollectCertificateInfo(string[] commonName, string[] keyId, string[] keyUsage, 
    string[] 
    fingerprint, string[] 
    storeType) {
    }

    /// <summary>
    /// PskIdentity is stored before the sink check, so the identity is recorded even when no sink
    /// handles the event.
    /// </summary>
    protected internal virtual void RaiseKeySecretNeeded(string keyId, string[] keySecret) {
        PskIdentity = keyId;
        if (EventSink != null) {
            EventSink.FireKeySecretNeeded(keyId, keySecret);
        }
    }

    /// <summary>
    /// This and the Raise methods below are virtual pass-throughs to the sink, and they do nothing
    /// when no sink is set.
    /// </summary>
    protected internal virtual void RaiseCustomParametersReceived(string parameters) {
        if (EventSink != null) {
            EventSink.FireCustomParametersReceived(parameters);
        }
    }

    protected internal virtual void RaiseParameterReceived(string name, string value) {
        if (EventSink != null) {
            EventSink.FireParameterReceived(name, value);
        }
    }

    protected internal virtual void RaiseSignRequest(int operationType, string hashAlgorithm, byte[] data, 
    string keyId, string signOptions, 
    string reserved, 
    bool[] allow) {
        if (EventSink != null) {
            EventSink.FireSignRequest(operationType, hashAlgorithm, data, keyId, signOptions, reserved, allow);
        }
    }

    protected internal virtual void RaiseSignRequestCompleted(int operationType, string hashAlgorithm, byte[] data, 
    string keyId, string signOptions, 
    string reserved, 
    byte[] signature) {
        if (EventSink != null) {
            EventSink.FireSignRequestCompleted(operationType, hashAlgorithm, data, keyId, signOptions, reserved, signature);
        }
    }

    /// <summary>
    /// Base hook for prompting. It leaves the boxes untouched, so PromptForSecret returns an empty
    /// secret unless a subclass fills them.
    /// </summary>
    protected internal virtual void RequestSecret(string prompt, string target, string[] secret, bool[] cancel) {
    }

    protected internal virtual void RaiseError(int errorCode, string description) {
        if (EventSink != null) {
            EventSink.FireError(errorCode, description);
        }
    }

    protected internal virtual void RaiseNotification(string eventId, string eventParam) {
        if (EventSink != null) {
            EventSink.FireNotification(eventId, eventParam);
        }
    }

    /// <summary>
    /// Prepares the timestamp client before an attempt. It raises a BeforeTimestamp notification,
    /// sets MaxAttempts, overrides the URL only when TspUrl is set, and sets the request policy OID
    /// or an empty policy. For network URLs it also clears TlsState and applies the HTTP, proxy and
    /// TLS settings plus cookie caching to the client's HTTPS client, with certificate
    /// auto-validation on.
    /// </summary>
    protected internal void OnBeforeTimestamp(object sender) {
        if (!(sender is FileTspClient)) {
            return;
        }
        FileTspClient client = sender as FileTspClient;
        if (EventSink != null) {
            EventSink.FireNotification("BeforeTimestamp", "");
        }
        client.MaxAttempts = TspAttemptCount;
        if (!ValueUtilities.IsNullOrEmptyString(TspUrl)) {
            client.Url = TspUrl;
        }
        if (!ValueUtilities.IsNullOrEmptyString(TspReqPolicy)) {
            client.ReqPolicy = SBStrUtils.__Global.StrToOID(TspReqPolicy);
        } else {
            // An empty TspReqPolicy sends no policy, instead of keeping one from an earlier
            // attempt.
            client.ReqPolicy = SBUtils.__Global.EmptyArray();
        }
        if (client.IsNetworkUrl()) {
            TlsState.Initialize();
            SBHTTPSClient.TElHTTPSClient httpClient = client.HTTPClient;
            httpClient.AutoValidateCertificates = true;
            HttpProxyConfigurator.ApplySettings(httpClient, HttpSettings, ClientConfig, ValidationSettings);
            SetupCookieCaching(httpClient);
        }
    }

    /// <summary>
    /// The context argument is not used, and an owner that does not implement ISigningEvents leaves
    /// EventSink unchanged.
    /// </summary>
    protected internal virtual void SetEventSink(object owner, object context) {
        if (owner is ISigningEvents) {
            EventSink = (ISigningEvents)owner;
        }
    }

    /// <summary>
    /// Names are matched case-insensitively. DataURL, GoURL, SessionID, TokenName, TokensLibraries
    /// and the TLS* names can be read here but not set in SetConfig. Anything unmatched goes to the
    /// base class.
    /// </summary>
    protected internal override string GetConfig(string name) {
        string result;
        if (ValueUtilities.EqualsIgnoreCase(name, "DataURL")) {
            result = GetConverter().FormatString(DataUrl);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "GoURL")) {
            result = GetConverter().FormatString(GoUrl);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "SessionID")) {
            result = GetConverter().FormatString(SessionId);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "TokenName")) {
            result = GetConverter().FormatString(TokenName);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "TokensLibraries")) {
            result = GetConverter().FormatString(TokensLibraries);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "RequireDefinedSignCert")) {
            result = GetConverter().FormatBool(RequireDefinedSignCert);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "SchemeParams")) {
            result = GetConverter().FormatString(SchemeParams);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "FingerprintAlgorithm")) {
            result = GetConverter().FormatString(FingerprintAlgorithm);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "TspHashAlgorithm")) {
            result = GetConverter().FormatString(TspHashAlgorithm);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "TspReqPolicy")) {
            result = GetConverter().FormatString(TspReqPolicy);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "TspAttemptCount")) {
            result = GetConverter().FormatLong(TspAttemptCount);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "PolicyID")) {
            result = GetConverter().FormatString(PolicyId);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "PolicyHash")) {
            result = GetConverter().FormatString(PolicyHash);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "PolicyHashAlgorithm")) {
            result = GetConverter().FormatString(PolicyHashAlgorithm);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "PolicyURI")) {
            result = GetConverter().FormatString(PolicyUri);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "TLSClientAuthRequested")) {
            result = GetConverter().FormatBool(TlsState.ClientAuthRequested);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "TLSValidationLog")) {
            result = GetConverter().FormatString(TlsState.ValidationLog2);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "TLSChainValidationResult")) {
            result = GetConverter().FormatLong(TlsState.ChainValidationResultValue);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "TLSChainValidationDetails")) {
            result = GetConverter().FormatLong(TlsState.ChainValidationDetailsValue);
        } else {
            result = base.GetConfig(name);
        }
        return result;
    }

    /// <summary>
    /// RequireDefinedSignCert falls back to false for an unparsable value, and the string settings
    /// are stored through FormatRaw. Unmatched names go to the base class.
    /// </summary>
    protected internal override void SetConfig(string name, string value) {
        if (ValueUtilities.EqualsIgnoreCase(name, "RequireDefinedSignCert")) {
            RequireDefinedSignCert = GetConverter().ParseBoolValueOr(value, false);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "SchemeParams")) {
            SchemeParams = GetConverter().FormatRaw(value);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "FingerprintAlgorithm")) {
            FingerprintAlgorithm = GetConverter().FormatRaw(value);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "TspHashAlgorithm")) {
            TspHashAlgorithm = GetConverter().FormatRaw(value);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "TspReqPolicy")) {
            TspReqPolicy = GetConverter().FormatRaw(value);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "TspAttemptCount")) {
            TspAttemptCount = GetConverter().ParseIntValue(value);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "PolicyID")) {
            PolicyId = GetConverter().FormatRaw(value);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "PolicyHash")) {
            PolicyHash = GetConverter().FormatRaw(value);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "PolicyHashAlgorithm")) {
            PolicyHashAlgorithm = GetConverter().FormatRaw(value);
        } else if (ValueUtilities.EqualsIgnoreCase(name, "PolicyURI")) {
            PolicyUri = GetConverter().FormatRaw(value);
        } else {
            base.SetConfig(name, value);
        }
    }

    /// <summary>
    /// Base state is cleared first, then ResetState rebuilds the server, handlers and timestamp
    /// client.
    /// </summary>
    protected internal override void ClearState() {
        base.ClearState();
        ResetState();
    }

    /// <summary>
    /// The PSK accessors read and write the current PSK handler, so values must be set after any
    /// ResetState or ClearState.
    /// </summary>
    public string GetPskKeyId() {
        string result = FPSKReqHandler.KeyID;
        return result;
    }

    public void SetPskKeyId(string value) {
        FPSKReqHandler.KeyID = value;
    }

    public string GetPskKeySecret() {
        string result = FPSKReqHandler.KeySecret;
        return result;
    }

    public void SetPskKeySecret(string value) {
        FPSKReqHandler.KeySecret = value;
    }

    /// <summary>
    /// OpenStorage reads StorageUrl during each ProcessRequest, so a change takes effect on the
    /// next request.
    /// </summary>
    public string GetStorageUrl() {
        string result = StorageUrl;
        return result;
    }

    public void SetStorageUrl(string value) {
        StorageUrl = value;
    }

    public string GetInputData() {
        string result = InputData;
        return result;
    }

    /// <summary>
    /// InputData must be non-empty when ProcessRequest runs, and its form depends on InputEncoding.
    /// </summary>
    public void SetInputData(string value) {
        InputData = value;
    }

    public string GetOutputData() {
        string result = OutputData;
        return result;
    }

    public int GetInputEncoding() {
        int result = InputEncoding;
        return result;
    }

    public void SetInputEncoding(int value) {
        InputEncoding = value;
    }

    public int GetOutputEncoding() {
        int result = OutputEncoding;
        return result;
    }

    public void SetOutputEncoding(int value) {
        OutputEncoding = value;
    }

    public CertificateEntry GetSigningCertificate() {
        CertificateEntry result = SigningCertificate2;
        return result;
    }

    /// <summary>
    /// Disposes the previous clone. For a non-null value it then clones the value's native
    /// certificate into a fresh entry, so the caller's object is not kept. A null value only
    /// disposes the previous clone.
    /// </summary>
    public void SetSigningCertificate(CertificateEntry value) {
        object obj = SigningCertificate2;
        ValueUtilities.DisposeAndNull(ref obj);
        SigningCertificate2 = (CertificateEntry)obj;
        if (StreamUtils.IsNotNull(value)) {
            SigningCertificate2 = new CertificateEntry();
            value.NativeCertificate.Clone((SBX509.TElX509Certificate)SigningCertificate2
            .NativeCertificate
            , 
            true);
        }
    }

    public CertificateList2 GetCertificates() {
        CertificateList2 result = CertificateSet;
        return result;
    }

    /// <summary>
    /// Assigning the current list or the owned list is ignored, so a list is never copied into
    /// itself. Any other list is copied into OwnedCertificates, which becomes the current set. Null
    /// clears the owned list and sets the current set to null, which OpenMemoryStorage then skips.
    /// </summary>
    public void SetCertificates(CertificateList2 value) {
        if ((object)value != (object)CertificateSet && (object)value != (object)OwnedCertificates) {
            if (StreamUtils.IsNotNull(value)) {
                OwnedCertificates.CopyFrom((ObjectCollection)value);
                CertificateSet = OwnedCertificates;
            } else {
                OwnedCertificates.Clear();
                CertificateSet = null;
            }
        }
    }

    public string GetPassword() {
        string result = Password;
        return result;
    }

    /// <summary>
    /// Setting a password before processing avoids prompts; the same value is used for PEM, PFX and
    /// PKCS#11 alike.
    /// </summary>
    public void SetPassword(string value) {
        Password = value;
    }

    public ExternalCryptoSettings GetSettings() {
        ExternalCryptoSettings result = Options;
        return result;
    }

    public string GetAdditionalOptions() {
        string result = AdditionalOptions;
        return result;
    }

    public void SetAdditionalOptions(string value) {
        AdditionalOptions = value;
    }

    public int GetSigningFlags() {
        int result = SigningFlags;
        return result;
    }

    /// <summary>
    /// The flags are read during each request, so a change applies to the next ProcessRequest.
    /// </summary>
    public void SetSigningFlags(int value) {
        SigningFlags = value;
    }

    public string GetTspUrl() {
        string result = TspUrl;
        return result;
    }

    /// <summary>
    /// Used for timestamps when bit 8 is set or no service is named, and by OnBeforeTimestamp to
    /// override the client URL.
    /// </summary>
    public void SetTspUrl(string value) {
        TspUrl = value;
    }

    public string GetSigningTime() {
        string result = SigningTime;
        return result;
    }

    /// <summary>
    /// The text is parsed by ParseDateTime only in the CMS branch; X.509 signing does not read it.
    /// </summary>
    public void SetSigningTime(string value) {
        SigningTime = value;
    }

    public ProxyOptions GetClientConfig() {
        ProxyOptions result = ClientConfig;
        return result;
    }

    public SocketSettingsStore GetHttpSettings() {
        SocketSettingsStore result = HttpSettings;
        return result;
    }

    public TlsSettingsData GetValidationSettings() {
        TlsSettingsData result = ValidationSettings;
        return result;
    }

    public CertificateList2 GetTlsClientChain() {
        CertificateList2 result = TlsClientChain;
        return result;
    }

    /// <summary>
    /// Works like SetCertificates, but over ChainCertificates. A null value makes the TLS callbacks
    /// clear the native client chain instead of copying into it.
    /// </summary>
    public void SetTlsClientChain(CertificateList2 value) {
        if ((object)value != (object)TlsClientChain) {
            if (StreamUtils.IsNotNull(value)) {
                ChainCertificates.CopyFrom((ObjectCollection)value);
                TlsClientChain = ChainCertificates;
            } else {
                ChainCertificates.Clear();
                TlsClientChain = null;
            }
        }
    }

    public CertificateList2 GetCollectedCertificates() {
        CertificateList2 result = CollectedCertificates;
        return result;
    }

    /// <summary>
    /// Wires the event sink first, creates the long-lived settings objects and lists, and nulls
    /// every library field. ResetState's dispose checks then skip those fields before it builds the
    /// real objects.
    /// </summary>
    public SigningService(object owner, object context) : base(owner, context) {
        SetEventSink(owner, context);
        FServer = null;
        FPKCS1ReqHandler = null;
        FPSKReqHandler = null;
        FX509SignHandler = null;
        FPKCS7SignHandler = null;
        Timestamper = null;
        OwnedCertificates = new CertificateList2();
        CertificateSet = OwnedCertificates;
        Options = new ExternalCryptoSettings();
        ClientConfig = new ProxyOptions();
        HttpSettings = new SocketSettingsStore();
        ValidationSettings = new TlsSettingsData();
        ValidatorTracker = null;
        ChainCertificates = new CertificateList2();
        TlsClientChain = ChainCertificates;
        CollectedCertificates = new CertificateList2();
        FNativeTLSClientChain = 
        new SBCustomCertStorage.TElMemoryCertStorage((
        SBBaseClasses
        .TSBComponentBase)null);
        TlsState = new ConnectionInfoCore();
        FStorage = null;
        FCustomStorage = null;
        ResetState();
    }

    /// <summary>
    /// Disposes the handlers before the server that holds them, then the owned certificate and
    /// settings objects, and finally both storages before calling the base class.
    /// </summary>
    public override void DisposeManaged() {
        object obj = FPKCS1ReqHandler;
        ValueUtilities.DisposeAndNull(ref obj);
        FPKCS1ReqHandler = (SBDCServer.TElDCServerPKCS1RequestSignatureHandler)
        obj;
        obj = FPSKReqHandler;
        ValueUtilities.DisposeAndNull(ref obj);
        FPSKReqHandler = (SBDCServer.TElDCServerPSKRequestSignatureHandler)obj;
        obj = FX509SignHandler;
        ValueUtilities.DisposeAndNull(ref obj);
        FX509SignHandler = (SBDCPKI.TElDCX509SignOperationHandler)obj;
        obj = FPKCS7SignHandler;
        ValueUtilities.DisposeAndNull(ref obj);
        FPKCS7SignHandler = (SBDCCMS.TElDCCMSSignOperationHandler)obj;
        obj = FServer;
        ValueUtilities.DisposeAndNull(ref obj);
        FServer = (SBDCServer.TElDCStandardServer)obj;
        obj = SigningCertificate2;
        ValueUtilities.DisposeAndNull(ref obj);
        SigningCertificate2 = (CertificateEntry)obj;
        obj = OwnedCertificates;
        ValueUtilities.DisposeAndNull(ref obj);
        OwnedCertificates = (CertificateList2)obj;
        obj = Options;
        ValueUtilities.DisposeAndNull(ref obj);
        Options = (ExternalCryptoSettings)obj;
        obj = Timestamper;
        ValueUtilities.DisposeAndNull(ref obj);
        Timestamper = (FileTspClient)obj;
        obj = ValidatorTracker;
        ValueUtilities.DisposeAndNull(ref obj);
        ValidatorTracker = (CertValidatorBinding)obj;
        obj = ChainCertificates;
        ValueUtilities.DisposeAndNull(ref obj);
        ChainCertificates = (CertificateList2)obj;
        obj = CollectedCertificates;
        ValueUtilities.DisposeAndNull(ref obj);
        CollectedCertificates = (CertificateList2)obj;
        obj = FNativeTLSClientChain;
        ValueUtilities.DisposeAndNull(ref obj);
        FNativeTLSClientChain = (SBCustomCertStorage.TElMemoryCertStorage)obj;
        obj = TlsState;
        ValueUtilities.DisposeAndNull(ref obj);
        TlsState = (ConnectionInfoCore)obj;
        obj = ClientConfig;
        ValueUtilities.DisposeAndNull(ref obj);
        ClientConfig = (ProxyOptions)obj;
        obj = HttpSettings;
        ValueUtilities.DisposeAndNull(ref obj);
        HttpSettings = (SocketSettingsStore)obj;
        obj = ValidationSettings;
        ValueUtilities.DisposeAndNull(ref obj);
        ValidationSettings = (TlsSettingsData)obj;
        ReleaseStorage();
        ReleaseCustomStorage();
        base.DisposeManaged();
    }

    /// <summary>
    /// Start and stop go through the shared factory instance. StartWith and StopWith ignore their
    /// converter argument and open or close ProviderFactory.Instance.
    /// </summary>
    public static void StartServer() {
        StartWith(SigningService.ServiceFactory.Instance20);
    }

    public static void StopServer() {
        StopWith(SigningService.ServiceFactory.Instance20);
    }

    /// <summary>
    /// Processes InputData as one distributed-signing request and leaves the reply in OutputData.
    /// Empty input throws before the wrapping try, so that error is not rewrapped; every later
    /// exception is rethrown with "Failed to process the request". Storage is opened after
    /// BeginProcess and released, together with the streams and FRequest, in finally blocks even on
    /// failure.
    /// </summary>
    public void ProcessRequest() {
        if (SBStrUtils.__Global.StringIsEmpty(InputData)) {
            ValueUtilities.ThrowWithCode(17825793, 
                "No input data");
        }
        PskIdentity = "";
        try {
            byte[] requestBytes;
            System.IO.Stream requestStream;
            System.IO.Stream responseStream;
            string[] commonNameBox;
            string[] keyIdBox;
            string[] keyUsageBox;
            string[] fingerprintBox;
            string[] storeTypeBox;
            string[] externalResultBox;
            string request;
            // With InputEncoding 2 the input is Base64-decoded, and either way it is trimmed. A
            // leading '{' marks it as JSON for BeginProcess.
            if (InputEncoding == 2) {
                request = 
                SBStrUtils.__Global.StringTrim(
                SBEncoding.__Global.Base64DecodeString(
                InputData));
            } else {
                request = SBStrUtils.__Global.StringTrim(InputData);
            }
            string searchCriteria;
            bool isJson = false;
            if (SBStrUtils.__Global.StringStartsWith(request, new string('{', 1))) {
                isJson = true;
            }
            // The request is wrapped as async state before being turned into UTF-8 bytes for the
            // server.
            request = AsyncStateReplyHelper.WrapAsyncStateCollection(request, isJson);
            requestBytes = SBStrUtils.__Global.StrToUTF8(request);
            // Per-request signing state is cleared so values from a previous call cannot leak into
            // the callbacks.
            HashAlgorithmName = "";
            SignatureOptions = "";
            PssParams = "";
            UsePss = false;
            FixedPssParams = false;
            RemoteSigning = false;
            FX509SignHandler.RemoteSigningMode = false;
            FPKCS7SignHandler.RemoteSigningMode = false;
            // Options.Version 2 signs remotely from the start. Priority 1 additionally asks the
            // CMS handler for a CMS remote signature type.
            if (Options.Version == 2) {
                RemoteSigning = true;
                FX509SignHandler.RemoteSigningMode = true;
                FPKCS7SignHandler.RemoteSigningMode = true;
                if (Options.Priority == 1) {
                    FPKCS7SignHandler.RemoteSigningParams.SignatureType = 
                    SBPublicKeyCrypto
                    .TSBRemoteSignatureType.rstCMS;
                }
            }
            // SigningFlags bit 1 lifts the requirement that incoming requests be signed.
            FServer.SecurityParameters.RequireSignature = (SigningFlags & 1) != 1;
            requestStream = new System.IO.MemoryStream();
            responseStream = new System.IO.MemoryStream();
            bool noSigningCertificate;
            object obj;
            try {
                int requestLength;
                if (requestBytes != null) {
                    requestLength = ((System.Array)requestBytes).Length;
                } else {
                    requestLength = 0;
                }
                requestStream.Write(requestBytes, 0, requestLength);
                requestStream.Position = 0L;
                // Here the input decides the parsing encoding, while EndProcess chooses its
                // encoding from Options.Version alone: JSON for 4, XML otherwise.
                if (isJson) {
                    FRequest = FServer.BeginProcess(requestStream, SBDCJSONEnc.__Global
                            .
                            DCJSONEncoding());
                } else {
                    FRequest = FServer.BeginProcess(requestStream, SBDCXMLEnc.__Global
                            .
                            DCXMLEncoding());
                }
                // Criteria are cleared after BeginProcess and replaced by any non-empty Requested*
                // value. OpenStorage runs afterwards, and a system or PKCS#11 URL query can still
                // overwrite them.
                CommonName = SBStrUtils.__Global.EmptyString;
                KeyUsage = SBStrUtils.__Global.EmptyString;
                KeyId = SBStrUtils.__Global.EmptyString;
                Fingerprint = SBStrUtils.__Global.EmptyString;
                StorageType = SBStrUtils.__Global.EmptyString;
                if (!SBStrUtils.__Global.StringIsEmpty(RequestedCommonName)) {
                    CommonName = RequestedCommonName;
                }
                if (!SBStrUtils.__Global.StringIsEmpty(RequestedKeyUsage)) {
                    KeyUsage = RequestedKeyUsage;
                }
                if (!SBStrUtils.__Global.StringIsEmpty(RequestedKeyId)) {
                    KeyId = RequestedKeyId;
                }
                if (!SBStrUtils.__Global.StringIsEmpty(RequestedFingerprint)) {
                    Fingerprint = RequestedFingerprint;
                }
                if (!SBStrUtils.__Global.StringIsEmpty(RequestedStorageType)) {
                    StorageType = RequestedStorageType;
                }
                // The inner finally releases the storage however processing ends. ReleaseStorage
                // does not touch FCustomStorage.
                OpenStorage();
                try {
                    AssignCertStorageToHandlers();
                    ApplySearchCriteria();
                    if (Options.Version == 4) {
                        FServer.EndProcess(FRequest, responseStream, SBDCJSONEnc.__Global
                                .
                                DCJSONEncoding());
                    } else {
                        FServer.EndProcess(FRequest, responseStream, SBDCXMLEnc.__Global
                                .
                                DCXMLEncoding());
                    }
                    // Either handler reporting no signing certificate triggers the fallbacks
                    // below.
                    noSigningCertificate = FX509SignHandler.NoSigningCertificate || 
                    FPKCS7SignHandler.NoSigningCertificate;
                    // HasNoStorageOverride is true when any Requested* value is set. With such
                    // explicit criteria, a missing certificate is final and no fallback is tried.
                    if (HasNoStorageOverride() && noSigningCertificate) {
                        ValueUtilities.ThrowWithCode(17825802, 
                            "Signing certificate not found");
                    }
                    // The fallback needs a sink. The first response is discarded and a fresh
                    // stream is used. CollectCertificateInfo then supplies new criteria, which are
                    // pushed into the handlers again before the storage is searched.
                    if (noSigningCertificate && EventSink != null) {
                        obj = responseStream;
                        ValueUtilities.DisposeAndNull(ref obj);
                        responseStream = (System.IO.Stream)obj;
                        responseStream = new System.IO.MemoryStream();
                        commonNameBox = ValueUtilities.PackString("");
                        keyIdBox = ValueUtilities.PackString("");
                        keyUsageBox = ValueUtilities.PackString("");
                        fingerprintBox = ValueUtilities.PackString("");
                        storeTypeBox = ValueUtilities.PackString("");
                        CollectCertificateInfo(commonNameBox, keyIdBox, keyUsageBox, fingerprintBox, storeTypeBox);
                        CommonName = ValueUtilities.UnpackString(commonNameBox);
                        KeyUsage = ValueUtilities.UnpackString(keyUsageBox);
                        KeyId = ValueUtilities.UnpackString
                        (
                        keyIdBox);
                        Fingerprint = ValueUtilities.UnpackString
                        (
                        fingerprintBox);
                        StorageType = ValueUtilities.UnpackString
                        (
                        storeTypeBox);
                        AssignCertStorageToHandlers();
                        ApplySearchCriteria();
                        // With a matching private-key certificate, the request is finished again
                        // using the new criteria.
                        if (HasMatchingCertificate()) {
                            if (Options.Version == 4) {
                                FServer.EndProcess(FRequest, responseStream, 
                                SBDCJSONEnc
                                .__Global.DCJSONEncoding());
                            } else {
                                FServer.EndProcess(FRequest, responseStream, 
                                SBDCXMLEnc
                                .__Global.DCXMLEncoding());
                            }
                            ReadResponse(responseStream);
                        } else {
                            // Options.Version 0 and 1 have no external-signing fallback, so a
                            // missing certificate ends here.
                            if (Options.Version == 0 || Options.Version == 1) {
                                ValueUtilities.ThrowWithCode(17825802, 
                                    "Signing certificate not found");
                            }
                            // The external signer receives the original InputData, not the decoded
                            // request, with the criteria as name=value lines. Its reply becomes
                            // OutputData without the Base64 step ReadResponse would apply.
                            searchCriteria = BuildSearchCriteria();
                            externalResultBox = ValueUtilities.PackString("");
                            PromptExternalSign("DC sign", "", searchCriteria, InputData, externalResultBox);
                            OutputData = ValueUtilities.UnpackString(externalResultBox);
                            int outputLength;
                            if (OutputData != null) {
                                outputLength = OutputData.Length;
                            } else {
                                outputLength = 0;
                            }
                            // When the external signer produced nothing, the request is finished
                            // once more in remote-signing mode, with ExternalHashCalculation taken
                            // from Options.Enabled, so signing goes through RemoteSign and
                            // ComputeSignature.
                            if (outputLength == 0) {
                                HashAlgorithmName = "";
                                SignatureOptions = "";
                                PssParams = "";
                                UsePss = false;
                                FixedPssParams = false;
                                RemoteSigning = true;
                                FX509SignHandler.RemoteSigningMode = true;
                                FPKCS7SignHandler.RemoteSigningMode = true;
                                FPKCS7SignHandler.RemoteSigningParams
                                .ExternalHashCalculation = Options.Enabled;
                                if (Options.Version == 4) {
                                    FServer.EndProcess(FRequest, responseStream, 
                                    SBDCJSONEnc.
                                    __Global.
                                    DCJSONEncoding());
                                } else {
                                    FServer.EndProcess(FRequest, responseStream, 
                                    SBDCXMLEnc.
                                    __Global.
                                    DCXMLEncoding());
                                }
                                ReadResponse(responseStream);
                            }
                            if (OutputData != null) {
                                outputLength = OutputData.Length;
                            } else {
                                outputLength = 0;
                            }
                            // Both fallbacks yielding empty output is an error.
                            if (outputLength == 0) {
                                ValueUtilities.ThrowWithCode(17825802, 
                                    "External signing failed");
                            }
                        }
                    } else {
                        // Reached when a certificate was found or no sink exists, so the first
                        // response is used.
                        ReadResponse(responseStream);
                    }
                } finally {
                    ReleaseStorage();
                }
            } finally {
                // The streams and the server request are disposed here even when an EndProcess or
                // a fallback throws.
                obj = requestStream;
                ValueUtilities.DisposeAndNull(ref obj);
                requestStream = (System.IO.Stream)obj;
                obj = responseStream;
                ValueUtilities.DisposeAndNull(ref obj);
                responseStream = (System.IO.Stream)obj;
                obj = FRequest;
                ValueUtilities.DisposeAndNull(ref obj);
                FRequest = (SBDCServer.TElDCServerRequest)obj;
            }
        } catch (System.Exception ex) {
            // Wraps every exception, including the coded errors thrown above, with this message.
            StreamUtils.ThrowWithMessage(ex, "Failed to process the request");
        }
    }

    /// <summary>
    /// SigningCertificate, Certificates and Settings are property wrappers over the Get and Set
    /// methods, so assignment clones or copies just as those methods do.
    /// </summary>
    public CertificateEntry SigningCertificate {
        get {
            return GetSigningCertificate();
        }
        set {
            SetSigningCertificate(value);
        }
    }

    public CertificateList2 Certificates {
        get {
            return GetCertificates();
        }
        set {
            SetCertificates(value);
        }
    }

    public ExternalCryptoSettings Settings {
        get {
            return GetSettings();
        }
    }

    /// <summary>
    /// Every conversion in GetConfig and SetConfig goes through the shared factory instance.
    /// </summary>
    public override ComponentBase.ValueConverter GetConverter() {
        return SigningService.ServiceFactory.Instance20;
    }

    public static void StartWith(ComponentBase.ValueConverter converter) {
        ProviderSettings.ProviderFactory.Instance.Open2();
    }

    public static void StopWith(ComponentBase.ValueConverter converter) {
        ProviderSettings.ProviderFactory.Instance.Close2();
    }

    /// <summary>
    /// Formats the active criteria as five name=value lines for PromptExternalSign, keeping empty
    /// values. For example, CommonName Signer with only a pkcs11 store type gives CN=Signer,
    /// KeyUsage=, KeyID=, Fingerprint= and StoreType=pkcs11. The list is disposed after its text is
    /// taken.
    /// </summary>
    internal string BuildSearchCriteria() {
        SBStringList.TElStringList list = new SBStringList.TElStringList();
        try {
            list.Add("CN=" + CommonName);
            list.Add("KeyUsage=" + KeyUsage);
            list.Add("KeyID=" + KeyId);
            list.Add("Fingerprint=" + Fingerprint);
            list.Add("StoreType=" + StorageType);
            return list.Text;
        } finally {
            object obj = list;
            ValueUtilities.DisposeAndNull(ref obj);
            list = (SBStringList.TElStringList)obj;
        }
    }

    /// <summary>
    /// Returns true when any of the five Requested* criteria is non-empty, and false only when all
    /// are empty.
    /// </summary>
    internal bool HasNoStorageOverride() {
        bool result = !SBStrUtils.__Global.StringIsEmpty(RequestedCommonName) || !
           SBStrUtils.__Global.StringIsEmpty(RequestedKeyUsage) ||
            !SBStrUtils.__Global.StringIsEmpty(RequestedKeyId) ||
            !SBStrUtils.__Global.StringIsEmpty(RequestedFingerprint) ||
            !SBStrUtils.__Global.StringIsEmpty(RequestedStorageType);
        return result;
    }

    /// <summary>
    /// Factory and value converter for the component. Instance20 is its single instance, created
    /// once in the static constructor; GetConverter returns it, and StartServer and StopServer pass
    /// it on.
    /// </summary>
    public class ServiceFactory : ProviderSettings.ProviderFactory {
        public static readonly SigningService.ServiceFactory Instance20;

        protected internal ServiceFactory() {
        }

        static ServiceFactory() {
            Instance20 = new SigningService.ServiceFactory();
        }

        public override System.Type GetComponentType() {
            return typeof(SigningService);
        }

        /// <summary>
        /// Each call builds a new component that the constructor has already passed through
        /// ResetState.
        /// </summary>
        public override object CreateComponent(object owner, object context) {
            return new SigningService(owner, context);
        }

        /// <summary>
        /// Open2 and Close2 delegate to StartWith and StopWith with this factory.
        /// </summary>
        public override void Open2() {
            SigningService.StartWith(this);
        }

        public override void Close2() {
            SigningService.StopWith(this);
        }
    }
}
}
