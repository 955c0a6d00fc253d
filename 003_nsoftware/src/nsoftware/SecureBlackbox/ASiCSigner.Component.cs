using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
public class ASiCSigner : IDisposable, Core.IXmlSigningEvents, Core.IContainerEvents, Core.IChainElementEvents, Core.ISignatureValidationEvents2, Core.ISupercoreEvents
{
/// <summary>
/// This always returns null, so with no static context set GetHttpContext returns null.
/// </summary>
private static object GetHttpContextBase() {  
return null;
}

private static object GetHttpContext() {
// Any failure while resolving a context is turned into a null result. The static field is
// preferred whenever it is set.
try { return (httpCtx != null ? httpCtx : GetHttpContextBase()); }
catch { return null; }
}

#region Managed Implementation
public ASiCSigner() : this((IContainer)null, null) {}
public ASiCSigner(string rtk) : this((IContainer)null, rtk) {}

public ASiCSigner(IContainer container): this(container, null) {}

private object syncObj;
private string rtk;
private bool rtk_pass;
private License lob;
private static readonly object licenseManagerLock = new object();
private Core.AsicSigner obj;private string asyncMethodName = "";

public ASiCSigner(IContainer container, string rtk)
{
// A handle is registered with the container before anything else, so the container will
// dispose this object together with its other components.
if (container != null)
container.Add(new ContainerHandle(this));
// The endpoint is connected before the core object exists. Any exception it throws propagates out
// of the constructor. The later initialisation errors are swallowed instead.
Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
// Every setting is written explicitly, so the core object starts from the same values as the
// DefaultValue attributes on the public properties. The designer relies on those attributes to
// decide what to serialise. Keep the two sets in step when adding or changing a property.
try
{
syncObj = new object();
// The core object receives this instance as its event sink, through the implemented event
// interfaces, together with the shared lock object. Fire* methods may therefore be called before
// the constructor finishes.
obj = new Core.AsicSigner(this, syncObj);
	obj.SetIsClosing((bool) false);
	obj.SetTrustedListCheck((bool) false);
	obj.SetUseExtendedSignature((bool) false);
	obj.SetDirty((bool) false);
	obj.SetIgnoreValidationErrors((bool) false);
	obj.SetServerAddress((string) "");
	obj.SetAllowIncompleteChain((bool) false);
	obj.SetProxyHost((string) "");
	obj.SetOutputFolder((string) "");
	obj.SetCertificateFilter((string) "");
	obj.SetRevocationCheckOption((int) (int) ASiCSignerRevocationChecks.crcAuto);
	obj.SetSourceFilesText((string) "");
	obj.SetTimestampHashOid((string) "");
	obj.SetValidationTime((string) "");
}
catch (Core.SecureBlackboxException2 e) {}
// When the license checker reports support, no runtime key is needed and rtk_pass is set at once.
// The explicit key path below is then skipped entirely. If neither branch applies, rtk_pass stays
// false and the check is deferred to the first operation.
if (Core.LicenseChecker.IsSupported()) {
	rtk_pass = true;
	return;
}
// A key passed to the constructor is validated immediately, so a bad key fails at construction
// rather than at first use. It is also handed to the outer layer endpoint.
if (rtk != null) {
	this.rtk = rtk;
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
	Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
	return;
}
}

/// <summary>
/// The license object is disposed at most once and then cleared. The core object is disposed but
/// the reference is kept, so later property access reaches a disposed object.
/// </summary>
private void MyDispose()
{
if (lob != null)
{
	lob.Dispose();
	lob = null;
}
if (obj != null)
	obj.Dispose();
}
#endregion

/// <summary>Runtime license key (derived automatically from the development license).</summary>
[Description("Runtime license key (derived automatically from the development license).")]
[BrowsableAttribute(false)]
[CategoryAttribute("ASiCSigner")]
[DefaultValue("")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
public string RuntimeLicense {
	get {
		// A key set explicitly or cached earlier wins. The license store is queried only when
		// nothing is cached. The key it returns is then cached in rtk for later reads.
		if (rtk != null && rtk.Length > 0)
			return rtk;
		try {
			int lic_attr = 0;
			rtk = Core.RuntimeLicenseStore.GetRuntimeKey(911, typeof(ASiCSigner), ref lic_attr);
		} catch (Exception e) {}
		if (!String.IsNullOrEmpty(rtk))
			Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
		// The getter never returns null, which keeps it consistent with DefaultValue("").
		return (rtk != null ? rtk : "");
	}
	set {
		// A value of "-" is a reset marker. It clears the stored key and tells the endpoint to use
		// an empty key. Null and empty values are ignored, so they never clear an existing key.
		if (value == "-") {
			rtk = null;
			Neo.NeoOuterLayerEndpoint.SetRtk("");
		} else if (value != null && value.Length > 0) {
			rtk = value;
			Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
		}
	}
}

/// <summary>
/// Only managed cleanup exists. With disposing false nothing is done, and the class declares no
/// finalizer.
/// </summary>
protected virtual void Dispose(bool disposing) {
	if (disposing) {
		MyDispose();
	}
}

/// <summary>Cleans up the ASiCSigner class, closing external resources and freeing unmanaged memory.</summary>
public void Dispose() {
	Dispose(true);
	// This suppresses finalization for any subclass that adds a finalizer.
	GC.SuppressFinalize(this);
}

/// <summary>Fires when SupercoreIntercept event occurs.</summary>
public delegate void OnSupercoreInterceptHandler(object sender, ASiCSignerSupercoreInterceptEventArgs e);

/// <summary>Allows to work with underlying SBB component.</summary>
[Description("Allows to work with underlying SBB component.")]
public event OnSupercoreInterceptHandler OnSupercoreIntercept;

/// <summary>Fires when ChainElementDownload event occurs.</summary>
public delegate void OnChainElementDownloadHandler(object sender, ASiCSignerChainElementDownloadEventArgs e);

/// <summary>Fires when there is a need to download a chain element from an online source.</summary>
[Description("Fires when there is a need to download a chain element from an online source.")]
public event OnChainElementDownloadHandler OnChainElementDownload;

/// <summary>Fires when ChainElementNeeded event occurs.</summary>
public delegate void OnChainElementNeededHandler(object sender, ASiCSignerChainElementNeededEventArgs e);

/// <summary>Fires when an element required to validate the chain was not located.</summary>
[Description("Fires when an element required to validate the chain was not located.")]
public event OnChainElementNeededHandler OnChainElementNeeded;

/// <summary>Fires when ChainElementStore event occurs.</summary>
public delegate void OnChainElementStoreHandler(object sender, ASiCSignerChainElementStoreEventArgs e);

/// <summary>This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.</summary>
[Description("This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.")]
public event OnChainElementStoreHandler OnChainElementStore;

/// <summary>Fires when ChainValidated event occurs.</summary>
public delegate void OnChainValidatedHandler(object sender, ASiCSignerChainValidatedEventArgs e);

/// <summary>Reports the completion of a certificate chain validation.</summary>
[Description("Reports the completion of a certificate chain validation.")]
public event OnChainValidatedHandler OnChainValidated;

/// <summary>Fires when ChainValidationProgress event occurs.</summary>
public delegate void OnChainValidationProgressHandler(object sender, ASiCSignerChainValidationProgressEventArgs e);

/// <summary>This event is fired multiple times during chain validation to report various stages of the validation procedure.</summary>
[Description("This event is fired multiple times during chain validation to report various stages of the validation procedure.")]
public event OnChainValidationProgressHandler OnChainValidationProgress;

/// <summary>Fires when ContainerLoaded event occurs.</summary>
public delegate void OnContainerLoadedHandler(object sender, ASiCSignerContainerLoadedEventArgs e);

/// <summary>This event is fired when the container has been loaded into memory.</summary>
[Description("This event is fired when the container has been loaded into memory.")]
public event OnContainerLoadedHandler OnContainerLoaded;

/// <summary>Information about any errors that occur during signing or archiving.</summary>
[Description("Information about any errors that occur during signing or archiving.")]
public event OnErrorHandler OnError;

/// <summary>Fires when Error event occurs.</summary>
public delegate void OnErrorHandler(object sender, ASiCSignerErrorEventArgs e);

/// <summary>Fires when ExternalSign event occurs.</summary>
public delegate void OnExternalSignHandler(object sender, ASiCSignerExternalSignEventArgs e);

/// <summary>Handles remote or external signing initiated by the SignExternal method or other source.</summary>
[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
public event OnExternalSignHandler OnExternalSign;

/// <summary>Fires when FileExtractionStart event occurs.</summary>
public delegate void OnFileExtractionStartHandler(object sender, ASiCSignerFileExtractionStartEventArgs e);

/// <summary>Signifies the start of a file extraction process.</summary>
[Description("Signifies the start of a file extraction process.")]
public event OnFileExtractionStartHandler OnFileExtractionStart;

/// <summary>Fires when Notification event occurs.</summary>
public delegate void OnNotificationHandler(object sender, ASiCSignerNotificationEventArgs e);

/// <summary>This event notifies the application about an underlying control flow event.</summary>
[Description("This event notifies the application about an underlying control flow event.")]
public event OnNotificationHandler OnNotification;

/// <summary>Fires when SignatureFound event occurs.</summary>
public delegate void OnSignatureFoundHandler(object sender, ASiCSignerSignatureFoundEventArgs e);

/// <summary>Signifies the start of signature validation.</summary>
[Description("Signifies the start of signature validation.")]
public event OnSignatureFoundHandler OnSignatureFound;

/// <summary>Fires when SignatureValidated event occurs.</summary>
public delegate void OnSignatureValidatedHandler(object sender, ASiCSignerSignatureValidatedEventArgs e);

/// <summary>Marks the completion of the signature validation routine.</summary>
[Description("Marks the completion of the signature validation routine.")]
public event OnSignatureValidatedHandler OnSignatureValidated;

/// <summary>Fires when TimestampFound event occurs.</summary>
public delegate void OnTimestampFoundHandler(object sender, ASiCSignerTimestampFoundEventArgs e);

/// <summary>Signifies the start of a timestamp validation routine.</summary>
[Description("Signifies the start of a timestamp validation routine.")]
public event OnTimestampFoundHandler OnTimestampFound;

/// <summary>Fires when TimestampRequest event occurs.</summary>
public delegate void OnTimestampRequestHandler(object sender, ASiCSignerTimestampRequestEventArgs e);

/// <summary>Fires when the component is ready to request a timestamp from an external TSA.</summary>
[Description("Fires when the component is ready to request a timestamp from an external TSA.")]
public event OnTimestampRequestHandler OnTimestampRequest;

/// <summary>Fires when TimestampValidated event occurs.</summary>
public delegate void OnTimestampValidatedHandler(object sender, ASiCSignerTimestampValidatedEventArgs e);

/// <summary>Reports the completion of the timestamp validation routine.</summary>
[Description("Reports the completion of the timestamp validation routine.")]
public event OnTimestampValidatedHandler OnTimestampValidated;

/// <summary>Fires when TLSCertNeeded event occurs.</summary>
public delegate void OnTLSCertNeededHandler(object sender, ASiCSignerTLSCertNeededEventArgs e);

/// <summary>Fires when a remote TLS party requests a client certificate.</summary>
[Description("Fires when a remote TLS party requests a client certificate.")]
public event OnTLSCertNeededHandler OnTLSCertNeeded;

/// <summary>Fires when TLSCertValidate event occurs.</summary>
public delegate void OnTLSCertValidateHandler(object sender, ASiCSignerTLSCertValidateEventArgs e);

/// <summary>This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.</summary>
[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
public event OnTLSCertValidateHandler OnTLSCertValidate;

/// <summary>Fires when TLSEstablished event occurs.</summary>
public delegate void OnTLSEstablishedHandler(object sender, ASiCSignerTLSEstablishedEventArgs e);

/// <summary>Fires when a TLS handshake with Host successfully completes.</summary>
[Description("Fires when a TLS handshake with Host successfully completes.")]
public event OnTLSEstablishedHandler OnTLSEstablished;

/// <summary>Fires when TLSHandshake event occurs.</summary>
public delegate void OnTLSHandshakeHandler(object sender, ASiCSignerTLSHandshakeEventArgs e);

/// <summary>Fires when a new TLS handshake is initiated, before the handshake commences.</summary>
[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
public event OnTLSHandshakeHandler OnTLSHandshake;

/// <summary>Fires when TLSShutdown event occurs.</summary>
public delegate void OnTLSShutdownHandler(object sender, ASiCSignerTLSShutdownEventArgs e);

/// <summary>Reports the graceful closure of a TLS connection.</summary>
[Description("Reports the graceful closure of a TLS connection.")]
public event OnTLSShutdownHandler OnTLSShutdown;
/// <summary>Fires when AddFile completes.</summary>
public delegate void OnAddFileCompletedHandler(object sender, ASiCSignerAsyncCompletedEventArgs e);
/// <summary>Fires when AddFileAsync completes successfully or with errors.</summary>
public event OnAddFileCompletedHandler AddFileCompleted;
/// <summary>Fires when Close completes.</summary>
public delegate void OnCloseCompletedHandler(object sender, ASiCSignerAsyncCompletedEventArgs e);
/// <summary>Fires when CloseAsync completes successfully or with errors.</summary>
public event OnCloseCompletedHandler CloseCompleted;
/// <summary>Fires when ExtractFile completes.</summary>
public delegate void OnExtractFileCompletedHandler(object sender, ASiCSignerAsyncCompletedEventArgs e);
/// <summary>Fires when ExtractFileAsync completes successfully or with errors.</summary>
public event OnExtractFileCompletedHandler ExtractFileCompleted;
/// <summary>Fires when ExtractFiles completes.</summary>
public delegate void OnExtractFilesCompletedHandler(object sender, ASiCSignerAsyncCompletedEventArgs e);
/// <summary>Fires when ExtractFilesAsync completes successfully or with errors.</summary>
public event OnExtractFilesCompletedHandler ExtractFilesCompleted;
/// <summary>Fires when Open completes.</summary>
public delegate void OnOpenCompletedHandler(object sender, ASiCSignerAsyncCompletedEventArgs e);
/// <summary>Fires when OpenAsync completes successfully or with errors.</summary>
public event OnOpenCompletedHandler OpenCompleted;
/// <summary>Fires when Revalidate completes.</summary>
public delegate void OnRevalidateCompletedHandler(object sender, ASiCSignerAsyncCompletedEventArgs e);
/// <summary>Fires when RevalidateAsync completes successfully or with errors.</summary>
public event OnRevalidateCompletedHandler RevalidateCompleted;
/// <summary>Fires when SelectInfo completes.</summary>
public delegate void OnSelectInfoCompletedHandler(object sender, ASiCSignerAsyncCompletedEventArgs e);
/// <summary>Fires when SelectInfoAsync completes successfully or with errors.</summary>
public event OnSelectInfoCompletedHandler SelectInfoCompleted;
/// <summary>Fires when Sign completes.</summary>
public delegate void OnSignCompletedHandler(object sender, ASiCSignerAsyncCompletedEventArgs e);
/// <summary>Fires when SignAsync completes successfully or with errors.</summary>
public event OnSignCompletedHandler SignCompleted;
/// <summary>Fires when SignExternal completes.</summary>
public delegate void OnSignExternalCompletedHandler(object sender, ASiCSignerAsyncCompletedEventArgs e);
/// <summary>Fires when SignExternalAsync completes successfully or with errors.</summary>
public event OnSignExternalCompletedHandler SignExternalCompleted;
/// <summary>Fires when Timestamp completes.</summary>
public delegate void OnTimestampCompletedHandler(object sender, ASiCSignerAsyncCompletedEventArgs e);
/// <summary>Fires when TimestampAsync completes successfully or with errors.</summary>
public event OnTimestampCompletedHandler TimestampCompleted;
/// <summary>Fires when Upgrade completes.</summary>
public delegate void OnUpgradeCompletedHandler(object sender, ASiCSignerAsyncCompletedEventArgs e);
/// <summary>Fires when UpgradeAsync completes successfully or with errors.</summary>
public event OnUpgradeCompletedHandler UpgradeCompleted;
private static object httpCtx = null;

[Browsable(false), Description("Gets or sets an object that can be used to synchronize access to this component.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public object SyncRoot {
	// SyncRoot is stored on the core object, not in this wrapper. The default is whatever the core
	// returns.
	get { return obj.GetContext(); }
	set { obj.SetContext(value); }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
	// Nothing is built when no handler is attached, so the core sees its inputs unchanged. For the
	// array-based events, the arrays keep the values the core put in them.
	if (OnSupercoreIntercept != null) {
		ASiCSignerSupercoreInterceptEventArgs e = new ASiCSignerSupercoreInterceptEventArgs();
		// Every set of event arguments receives the core object's name as its Charset before any
		// other field is set.
		e.Charset = obj.GetName();
		e._opId = opId;
		e._id = id;
		e._obj = sbbObj;
		try {
			// Exceptions from a user handler are never allowed to propagate into the core. They
			// are wrapped with error code -1 and reported through the Error event. They are also
			// stored on the core object through SetError, so the running operation can surface
			// them.
			OnSupercoreIntercept(this, e);
		}
		catch (Exception ex) {
			// The wrapped message keeps the handler's original message after a fixed prefix, for
			// example "An unhandled error occurred in the SupercoreIntercept event handler: boom".
			Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
			// Firing the error event to report exception in the the event handler.
			if (OnError != null) {
				ASiCSignerErrorEventArgs e2 = new ASiCSignerErrorEventArgs();
				e2._ErrorCode = ex2.GetErrorCode();
				e2._Description = ex2.GetDescription();
				// If this Error handler itself throws, the exception escapes from inside the catch
				// block and SetError below is skipped.
				OnError(this, e2);
			}
			obj.SetError(ex2);
		}
	}
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireChainElementDownload(int kind, string certRDN, string CACertRDN, string location, int[] action) {
	if (OnChainElementDownload != null) {
		ASiCSignerChainElementDownloadEventArgs e = new ASiCSignerChainElementDownloadEventArgs();
		e.Charset = obj.GetName();
		e._Kind = kind;
		e._CertRDN = certRDN;
		e._CACertRDN = CACertRDN;
		e._Location = location;
		// Values the handler may change are passed in and out through single-element arrays.
		// Element 0 is copied into the event arguments before the handler runs. The possibly
		// changed value is written back afterwards. The core reads the result from the same array,
		// so it must have at least one element.
		e._Action = action[0];
		try {
			OnChainElementDownload(this, e);
		}
		catch (Exception ex) {
			Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ChainElementDownload event handler: " + ex.Message);
			// Firing the error event to report exception in the the event handler.
			if (OnError != null) {
				ASiCSignerErrorEventArgs e2 = new ASiCSignerErrorEventArgs();
				e2._ErrorCode = ex2.GetErrorCode();
				e2._Description = ex2.GetDescription();
				OnError(this, e2);
			}
			obj.SetError(ex2);
		}
		// The write-back also runs when the handler threw. The value therefore holds whatever the
		// handler set before the exception, or the original value if it set nothing.
		action[0] = e._Action;
	}
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireChainElementNeeded(int kind, string certRDN, string CACertRDN) {
	if (OnChainElementNeeded != null) {
		ASiCSignerChainElementNeededEventArgs e = new ASiCSignerChainElementNeededEventArgs();
		e.Charset = obj.GetName();
		e._Kind = kind;
		e._CertRDN = certRDN;
		e._CACertRDN = CACertRDN;
		try {
			OnChainElementNeeded(this, e);
		}
		catch (Exception ex) {
			Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ChainElementNeeded event handler: " + ex.Message);
			// Firing the error event to report exception in the the event handler.
			if (OnError != null) {
				ASiCSignerErrorEventArgs e2 = new ASiCSignerErrorEventArgs();
				e2._ErrorCode = ex2.GetErrorCode();
				e2._Description = ex2.GetDescription();
				OnError(this, e2);
			}
			obj.SetError(ex2);
		}
	}
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireChainElementStore(int kind, byte[] body, string[] URI) {
	if (OnChainElementStore != null) {
		ASiCSignerChainElementStoreEventArgs e = new ASiCSignerChainElementStoreEventArgs();
		e.Charset = obj.GetName();
		e._Kind = kind;
		e._Body = body;
		// The URI is an in-out value. The handler may replace the location recorded for the stored
		// element, and the replacement is written back to URI[0].
		e._URI = URI[0];
		try {
			OnChainElementStore(this, e);
		}
		catch (Exception ex) {
			Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ChainElementStore event handler: " + ex.Message);
			// Firing the error event to report exception in the the event handler.
			if (OnError != null) {
				ASiCSignerErrorEventArgs e2 = new ASiCSignerErrorEventArgs();
				e2._ErrorCode = ex2.GetErrorCode();
				e2._Description = ex2.GetDescription();
				OnError(this, e2);
			}
			obj.SetError(ex2);
		}
		URI[0] = e._URI;
	}
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireChainValidated(int index, string entityLabel, string subjectRDN, int validationResult, int validationDetails, bool[] cancel) {
	if (OnChainValidated != null) {
		ASiCSignerChainValidatedEventArgs e = new ASiCSignerChainValidatedEventArgs();
		e.Charset = obj.GetName();
		e._Index = index;
		e._EntityLabel = entityLabel;
		e._SubjectRDN = subjectRDN;
		e._ValidationResult = validationResult;
		e._ValidationDetails = validationDetails;
		e._Cancel = cancel[0];
		try {
			OnChainValidated(this, e);
		}
		catch (Exception ex) {
			Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ChainValidated event handler: " + ex.Message);
			// Firing the error event to report exception in the the event handler.
			if (OnError != null) {
				ASiCSignerErrorEventArgs e2 = new ASiCSignerErrorEventArgs();
				e2._ErrorCode = ex2.GetErrorCode();
				e2._Description = ex2.GetDescription();
				OnError(this, e2);
			}
			obj.SetError(ex2);
		}
		cancel[0] = e._Cancel;
	}
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireChainValidationProgress(string eventKind, string certRDN, string CACertRDN, int[] action) {
	if (OnChainValidationProgress != null) {
		ASiCSignerChainValidationProgressEventArgs e = new ASiCSignerChainValidationProgressEventArgs();
		e.Charset = obj.GetName();
		e._EventKind = eventKind;
		e._CertRDN = certRDN;
		e._CACertRDN = CACertRDN;
		e._Action = action[0];
		try {
			OnChainValidationProgress(this, e);
		}
		catch (Exception ex) {
			Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ChainValidationProgress event handler: " + ex.Message);
			// Firing the error event to report exception in the the event handler.
			if (OnError != null) {
				ASiCSignerErrorEventArgs e2 = new ASiCSignerErrorEventArgs();
				e2._ErrorCode = ex2.GetErrorCode();
				e2._Description = ex2.GetDescription();
				OnError(this, e2);
			}
			obj.SetError(ex2);
		}
		action[0] = e._Action;
	}
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireContainerLoaded(bool[] cancel) {
	if (OnContainerLoaded != null) {
		ASiCSignerContainerLoadedEventArgs e = new ASiCSignerContainerLoadedEventArgs();
		e.Charset = obj.GetName();
		e._Cancel = cancel[0];
		try {
			OnContainerLoaded(this, e);
		}
		catch (Exception ex) {
			Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ContainerLoaded event handler: " + ex.Message);
			// Firing the error event to report exception in the the event handler.
			if (OnError != null) {
				ASiCSignerErrorEventArgs e2 = new ASiCSignerErrorEventArgs();
				e2._ErrorCode = ex2.GetErrorCode();
				e2._Description = ex2.GetDescription();
				OnError(this, e2);
			}
			obj.SetError(ex2);
		}
		cancel[0] = e._Cancel;
	}
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireError(int errorCode, string description) {
	if (OnError != null) {
		ASiCSignerErrorEventArgs e = new ASiCSignerErrorEventArgs();
		e.Charset = obj.GetName();
		e._ErrorCode = errorCode;
		e._Description = description;
		try {
			OnError(this, e);
		}
		catch (Exception ex) {
			// The Error handler's own failure is not re-reported through OnError, which avoids
			// recursion. It is only recorded through SetError.
			Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
			obj.SetError(ex2);
		}
	}
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
	if (OnExternalSign != null) {
		ASiCSignerExternalSignEventArgs e = new ASiCSignerExternalSignEventArgs();
		e.Charset = obj.GetName();
		e._OperationId = operationId;
		e._HashAlgorithm = hashAlgorithm;
		e._Pars = pars;
		e._Data = data;
		e._SignedData = signedData[0];
		try {
			OnExternalSign(this, e);
		}
		catch (Exception ex) {
			Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
			// Firing the error event to report exception in the the event handler.
			if (OnError != null) {
				ASiCSignerErrorEventArgs e2 = new ASiCSignerErrorEventArgs();
				e2._ErrorCode = ex2.GetErrorCode();
				e2._Description = ex2.GetDescription();
				OnError(this, e2);
			}
			obj.SetError(ex2);
		}
		signedData[0] = e._SignedData;
	}
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireFileExtractionStart(string fileName, long fileSize, string modDate, bool[] extract, string[] destFile) {
	if (OnFileExtractionStart != null) {
		ASiCSignerFileExtractionStartEventArgs e = new ASiCSignerFileExtractionStartEventArgs();
		e.Charset = obj.GetName();
		e._FileName = fileName;
		e._FileSize = fileSize;
		e._ModDate = modDate;
		e._Extract = extract[0];
		e._DestFile = destFile[0];
		try {
			OnFileExtractionStart(this, e);
		}
		catch (Exception ex) {
			Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the FileExtractionStart event handler: " + ex.Message);
			// Firing the error event to report exception in the the event handler.
			if (OnError != null) {
				ASiCSignerErrorEventArgs e2 = new ASiCSignerErrorEventArgs();
				e2._ErrorCode = ex2.GetErrorCode();
				e2._Description = ex2.GetDescription();
				OnError(this, e2);
			}
			obj.SetError(ex2);
		}
		// Both outputs are written back together. A handler can skip a file or redirect it to a
		// different destination path.
		extract[0] = e._Extract;
		destFile[0] = e._DestFile;
	}
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireNotification(string eventID, string eventParam) {
	if (OnNotification != null) {
		ASiCSignerNotificationEventArgs e = new ASiCSignerNotificationEventArgs();
		e.Charset = obj.GetName();
		e._EventID = eventID;
		e._EventParam = eventParam;
		try {
			OnNotification(this, e);
		}
		catch (Exception ex) {
			Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
			// Firing the error event to report exception in the the event handler.
			if (OnError != null) {
				ASiCSignerErrorEventArgs e2 = new ASiCSignerErrorEventArgs();
				e2._ErrorCode = ex2.GetErrorCode();
				e2._Description = ex2.GetDescription();
				OnError(this, e2);
			}
			obj.SetError(ex2);
		}
	}
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireSignatureFound(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain) {
	if (OnSignatureFound != null) {
		ASiCSignerSignatureFoundEventArgs e = new ASiCSignerSignatureFoundEventArgs();
		e.Charset = obj.GetName();
		e._Index = index;
		e._EntityLabel = entityLabel;
		e._IssuerRDN = issuerRDN;
		e._SerialNumber = serialNumber;
		e._SubjectKeyID = subjectKeyID;
		e._CertFound = certFound;
		e._ValidateSignature = validateSignature[0];
		e._ValidateChain = validateChain[0];
		try {
			OnSignatureFound(this, e);
		}
		catch (Exception ex) {
			Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SignatureFound event handler: " + ex.Message);
			// Firing the error event to report exception in the the event handler.
			if (OnError != null) {
				ASiCSignerErrorEventArgs e2 = new ASiCSignerErrorEventArgs();
				e2._ErrorCode = ex2.GetErrorCode();
				e2._Description = ex2.GetDescription();
				OnError(this, e2);
			}
			obj.SetError(ex2);
		}
		validateSignature[0] = e._ValidateSignature;
		validateChain[0] = e._ValidateChain;
	}
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireSignatureValidated(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult, bool[] cancel) {
	if (OnSignatureValidated != null) {
		ASiCSignerSignatureValidatedEventArgs e = new ASiCSignerSignatureValidatedEventArgs();
		e.Charset = obj.GetName();
		e._Index = index;
		e._EntityLabel = entityLabel;
		e._IssuerRDN = issuerRDN;
		e._SerialNumber = serialNumber;
		e._SubjectKeyID = subjectKeyID;
		e._ValidationResult = validationResult;
		e._Cancel = cancel[0];
		try {
			OnSignatureValidated(this, e);
		}
		catch (Exception ex) {
			Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SignatureValidated event handler: " + ex.Message);
			// Firing the error event to report exception in the the event handler.
			if (OnError != null) {
				ASiCSignerErrorEventArgs e2 = new ASiCSignerErrorEventArgs();
				e2._ErrorCode = ex2.GetErrorCode();
				e2._Description = ex2.GetDescription();
				OnError(this, e2);
			}
			obj.SetError(ex2);
		}
		cancel[0] = e._Cancel;
	}
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireTimestampFound(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain) {
	if (OnTimestampFound != null) {
		ASiCSignerTimestampFoundEventArgs e = new ASiCSignerTimestampFoundEventArgs();
		e.Charset = obj.GetName();
		e._Index = index;
		e._EntityLabel = entityLabel;
		e._IssuerRDN = issuerRDN;
		e._SerialNumber = serialNumber;
		e._SubjectKeyID = subjectKeyID;
		e._CertFound = certFound;
		e._ValidateTimestamp = validateTimestamp[0];
		e._ValidateChain = validateChain[0];
		try {
			OnTimestampFound(this, e);
		}
		catch (Exception ex) {
			Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TimestampFound event handler: " + ex.Message);
			// Firing the error event to report exception in the the event handler.
			if (OnError != null) {
				ASiCSignerErrorEventArgs e2 = new ASiCSignerErrorEventArgs();
				e2._ErrorCode = ex2.GetErrorCode();
				e2._Description = ex2.GetDescription();
				OnError(this, e2);
			}
			obj.SetError(ex2);
		}
		validateTimestamp[0] = e._ValidateTimestamp;
		validateChain[0] = e._ValidateChain;
	}
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireTimestampRequest(string TSA, string timestampRequest, string[] timestampResponse, bool[] suppressDefault) {
	if (OnTimestampRequest != null) {
		ASiCSignerTimestampRequestEventArgs e = new ASiCSignerTimestampRequestEventArgs();
		e.Charset = obj.GetName();
		e._TSA = TSA;
		e._TimestampRequest = timestampRequest;
		e._TimestampResponse = timestampResponse[0];
		e._SuppressDefault = suppressDefault[0];
		try {
			OnTimestampRequest(this, e);
		}
		catch (Exception ex) {
			Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TimestampRequest event handler: " + ex.Message);
			// Firing the error event to report exception in the the event handler.
			if (OnError != null) {
				ASiCSignerErrorEventArgs e2 = new ASiCSignerErrorEventArgs();
				e2._ErrorCode = ex2.GetErrorCode();
				e2._Description = ex2.GetDescription();
				OnError(this, e2);
			}
			obj.SetError(ex2);
		}
		// A handler may supply the timestamp response itself and set SuppressDefault. Both values
		// go back to the core, which decides from them whether to run its own request.
		timestampResponse[0] = e._TimestampResponse;
		suppressDefault[0] = e._SuppressDefault;
	}
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireTimestampValidated(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails, bool[] cancel) {
	if (OnTimestampValidated != null) {
		ASiCSignerTimestampValidatedEventArgs e = new ASiCSignerTimestampValidatedEventArgs();
		e.Charset = obj.GetName();
		e._Index = index;
		e._EntityLabel = entityLabel;
		e._IssuerRDN = issuerRDN;
		e._SerialNumber = serialNumber;
		e._SubjectKeyID = subjectKeyID;
		e._Time = time;
		e._ValidationResult = validationResult;
		e._ChainValidationResult = chainValidationResult;
		e._ChainValidationDetails = chainValidationDetails;
		e._Cancel = cancel[0];
		try {
			OnTimestampValidated(this, e);
		}
		catch (Exception ex) {
			Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TimestampValidated event handler: " + ex.Message);
			// Firing the error event to report exception in the the event handler.
			if (OnError != null) {
				ASiCSignerErrorEventArgs e2 = new ASiCSignerErrorEventArgs();
				e2._ErrorCode = ex2.GetErrorCode();
				e2._Description = ex2.GetDescription();
				OnError(this, e2);
			}
			obj.SetError(ex2);
		}
		cancel[0] = e._Cancel;
	}
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireTLSCertNeeded(string host, string CANames) {
	if (OnTLSCertNeeded != null) {
		ASiCSignerTLSCertNeededEventArgs e = new ASiCSignerTLSCertNeededEventArgs();
		e.Charset = obj.GetName();
		e._Host = host;
		e._CANames = CANames;
		try {
			OnTLSCertNeeded(this, e);
		}
		catch (Exception ex) {
			Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
			// Firing the error event to report exception in the the event handler.
			if (OnError != null) {
				ASiCSignerErrorEventArgs e2 = new ASiCSignerErrorEventArgs();
				e2._ErrorCode = ex2.GetErrorCode();
				e2._Description = ex2.GetDescription();
				OnError(this, e2);
			}
			obj.SetError(ex2);
		}
	}
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
	if (OnTLSCertValidate != null) {
		ASiCSignerTLSCertValidateEventArgs e = new ASiCSignerTLSCertValidateEventArgs();
		e.Charset = obj.GetName();
		e._ServerHost = serverHost;
		e._ServerIP = serverIP;
		e._Accept = accept[0];
		try {
			OnTLSCertValidate(this, e);
		}
		catch (Exception ex) {
			Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
			// Firing the error event to report exception in the the event handler.
			if (OnError != null) {
				ASiCSignerErrorEventArgs e2 = new ASiCSignerErrorEventArgs();
				e2._ErrorCode = ex2.GetErrorCode();
				e2._Description = ex2.GetDescription();
				OnError(this, e2);
			}
			obj.SetError(ex2);
		}
		// Accept starts from the core's own decision, and a handler that does not touch it leaves
		// that decision in place.
		accept[0] = e._Accept;
	}
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
	if (OnTLSEstablished != null) {
		ASiCSignerTLSEstablishedEventArgs e = new ASiCSignerTLSEstablishedEventArgs();
		e.Charset = obj.GetName();
		e._Host = host;
		e._Version = version;
		e._Ciphersuite = ciphersuite;
		e._ConnectionId = connectionId;
		e._Abort = abort[0];
		try {
			OnTLSEstablished(this, e);
		}
		catch (Exception ex) {
			Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
			// Firing the error event to report exception in the the event handler.
			if (OnError != null) {
				ASiCSignerErrorEventArgs e2 = new ASiCSignerErrorEventArgs();
				e2._ErrorCode = ex2.GetErrorCode();
				e2._Description = ex2.GetDescription();
				OnError(this, e2);
			}
			obj.SetError(ex2);
		}
		abort[0] = e._Abort;
	}
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireTLSHandshake(string host, bool[] abort) {
	if (OnTLSHandshake != null) {
		ASiCSignerTLSHandshakeEventArgs e = new ASiCSignerTLSHandshakeEventArgs();
		e.Charset = obj.GetName();
		e._Host = host;
		e._Abort = abort[0];
		try {
			OnTLSHandshake(this, e);
		}
		catch (Exception ex) {
			Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
			// Firing the error event to report exception in the the event handler.
			if (OnError != null) {
				ASiCSignerErrorEventArgs e2 = new ASiCSignerErrorEventArgs();
				e2._ErrorCode = ex2.GetErrorCode();
				e2._Description = ex2.GetDescription();
				OnError(this, e2);
			}
			obj.SetError(ex2);
		}
		abort[0] = e._Abort;
	}
}

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireTLSShutdown(string host) {
	if (OnTLSShutdown != null) {
		ASiCSignerTLSShutdownEventArgs e = new ASiCSignerTLSShutdownEventArgs();
		e.Charset = obj.GetName();
		e._Host = host;
		try {
			OnTLSShutdown(this, e);
		}
		catch (Exception ex) {
			Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
			// Firing the error event to report exception in the the event handler.
			if (OnError != null) {
				ASiCSignerErrorEventArgs e2 = new ASiCSignerErrorEventArgs();
				e2._ErrorCode = ex2.GetErrorCode();
				e2._Description = ex2.GetDescription();
				OnError(this, e2);
			}
			obj.SetError(ex2);
		}
	}
}

/// <summary>The certificates that must be rejected as trust anchors.</summary>
[Browsable(false), CategoryAttribute("ASiCSigner")]
[Description("The certificates that must be rejected as trust anchors.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
public CertificateList BlockedCertificates {
	get {
		try { Core.CertificateList2 objRet = obj.GetBlockedCertificates();
		// The wrapper is rebuilt on every read, and a null list from the core comes back as null.
		// The two trailing constructor arguments differ between list properties, so keep them as
		// they stand when copying this pattern.
		return (objRet != null ? new CertificateList((Core.CertificateList2)objRet, false, 0) : null); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxException(_ex); }
	}
	set {
		// Assigning null passes null through to the core. Otherwise the underlying core list of
		// the wrapper is handed over rather than the wrapper itself.
		try { obj.SetBlockedCertificates(value != null ? (Core.CertificateList2)value.GetUnderlyingObject() : (Core.CertificateList2)null)	; }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxException(_ex); }
	}
}

/// <summary>A collection of certificates included in the electronic signature.</summary>
[BrowsableAttribute(false)]
[CategoryAttribute("ASiCSigner")]
[Description("A collection of certificates included in the electronic signature.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public CertificateList Certificates {
	get {
		try { Core.CertificateList2 objRet = obj.GetCertificateSet();
		return (objRet != null ? new CertificateList((Core.CertificateList2)objRet, true, 0) : null); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxException(_ex); }
	}
}

/// <summary>A collection of certificate revocation lists embedded into the signature by the signer.</summary>
[Browsable(false)]
[CategoryAttribute("ASiCSigner")]
[Description("A collection of certificate revocation lists embedded into the signature by the signer.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public CRLList CRLs {
	get {
		try { Core.CrlList objRet = obj.GetCrlSet();
		return (objRet != null ? new CRLList((Core.CrlList)objRet, true, 0) : null); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxException(_ex); }
	}
}

/// <summary>Provides access to external signing and DC parameters.</summary>
[Browsable(true), CategoryAttribute("ASiCSigner")]
[Description("Provides access to external signing and DC parameters.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
[ReadOnly(true)]
public ExternalCrypto ExternalCrypto {
	get {
		try { Core.ExternalCryptoSettings objRet = obj.GetAsyncDocument();
		return (objRet != null ? new ExternalCrypto(objRet) : null); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>Provides access to external signing and DC parameters.</summary>
[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializeExternalCrypto()
{
	// The settings objects are sub-objects that live on the core. They are never written by the
	// designer; their members are reached through the getter instead.
	return false;
}

/// <summary>Lists all files contained in the container.</summary>
[BrowsableAttribute(false)]
[CategoryAttribute("ASiCSigner")]
[Description("Lists all files contained in the container.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public ArchivedFileList Files {
	get {
		try { Core.ArchivedFileList2 objRet = obj.GetContainerFiles();
		return (objRet != null ? new ArchivedFileList((Core.ArchivedFileList2)objRet, true, 0) : null); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxException(_ex); }
	}
}

/// <summary>Additional certificates for chain validation.</summary>
[BrowsableAttribute(false)]
[CategoryAttribute("ASiCSigner")]
[Description("Additional certificates for chain validation.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
public CertificateList KnownCertificates {
	get {
		try { Core.CertificateList2 objRet = obj.GetKnownCertificates();
		return (objRet != null ? new CertificateList((Core.CertificateList2)objRet, false, 0) : null); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxException(_ex); }
	}
	set {
		try { obj.SetKnownCertificates(value != null ? (Core.CertificateList2)value.GetUnderlyingObject() : (Core.CertificateList2)null)	; }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxException(_ex); }
	}
}

/// <summary>Additional CRLs for chain validation.</summary>
[BrowsableAttribute(false)]
[CategoryAttribute("ASiCSigner")]
[Description("Additional CRLs for chain validation.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
public CRLList KnownCRLs {
	get {
		try { Core.CrlList objRet = obj.GetKnownCrls();
		return (objRet != null ? new CRLList((Core.CrlList)objRet, false, 0) : null); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxException(_ex); }
	}
	set {
		try { obj.SetKnownCrls(value != null ? (Core.CrlList)value.GetUnderlyingObject() : (Core.CrlList)null)	; }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxException(_ex); }
	}
}

/// <summary>Additional OCSP responses for chain validation.</summary>
[BrowsableAttribute(false)]
[CategoryAttribute("ASiCSigner")]
[Description("Additional OCSP responses for chain validation.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
public OCSPResponseList KnownOCSPs {
	get {
		try { Core.OcspResponseList objRet = obj.GetKnownOcsps();
		return (objRet != null ? new OCSPResponseList((Core.OcspResponseList)objRet, false, 0) : null); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxException(_ex); }
	}
	set {
		try { obj.SetKnownOcsps(value != null ? (Core.OcspResponseList)value.GetUnderlyingObject() : (Core.OcspResponseList)null)	; }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxException(_ex); }
	}
}

/// <summary>Provides access to new signature properties.</summary>
[BrowsableAttribute(false)]
[CategoryAttribute("ASiCSigner")]
[Description("Provides access to new signature properties.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[ReadOnly(true)]
public ASiCSignature NewSignature {
	get {
		try { Core.AsicSignature objRet = obj.GetSettings();
		return (objRet != null ? new ASiCSignature(objRet) : null); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>Provides access to new signature properties.</summary>
[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializeNewSignature()
{
	return false;
}

/// <summary>A collection of OCSP responses embedded into the signature.</summary>
[BrowsableAttribute(false)]
[CategoryAttribute("ASiCSigner")]
[Description("A collection of OCSP responses embedded into the signature.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public OCSPResponseList OCSPs {
	get {
		try { Core.OcspResponseList objRet = obj.GetOcspSet();
		return (objRet != null ? new OCSPResponseList((Core.OcspResponseList)objRet, true, 0) : null); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxException(_ex); }
	}
}

/// <summary>The proxy server settings.</summary>
[BrowsableAttribute(true)]
[CategoryAttribute("ASiCSigner")]
[Description("The proxy server settings.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
[ReadOnly(true)]
public ProxySettings Proxy {
	get {
		try { Core.ProxyOptions objRet = obj.GetSessionSettings();
		return (objRet != null ? new ProxySettings(objRet) : null); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>The proxy server settings.</summary>
[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializeProxy()
{
	return false;
}

/// <summary>Contains the list of signatures included in the ASiC container.</summary>
[BrowsableAttribute(false)]
[CategoryAttribute("ASiCSigner")]
[Description("Contains the list of signatures included in the ASiC container.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public ASiCSignatureList Signatures {
	get {
		try { Core.SignatureCollection3 objRet = obj.GetSignatureRecords();
		return (objRet != null ? new ASiCSignatureList((Core.SignatureCollection3)objRet, true, 0) : null); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxException(_ex); }
	}
}

/// <summary>The certificate to be used for signing.</summary>
[BrowsableAttribute(false)]
[CategoryAttribute("ASiCSigner")]
[Description("The certificate to be used for signing.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public Certificate SigningCertificate {
	get {
		try { Core.CertificateEntry objRet = obj.GetSigningCertificate();
		return (objRet != null ? new Certificate(objRet) : null); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
	set {
		try { obj.SetSigningCertificate(value != null ? (Core.CertificateEntry)value.Unwrap() : (Core.CertificateEntry)null)	; }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>The certificate to be used for signing.</summary>
[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializeSigningCertificate()
{
	// The signing certificate is serialised by the designer only when one is set, which also
	// avoids writing a null value.
	return (SigningCertificate != null);
}

/// <summary>The signing certificate chain.</summary>
[BrowsableAttribute(false)]
[CategoryAttribute("ASiCSigner")]
[Description("The signing certificate chain.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
public CertificateList SigningChain {
	get {
		try { Core.CertificateList2 objRet = obj.GetSigningChain();
		return (objRet != null ? new CertificateList((Core.CertificateList2)objRet, false, 0) : null); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxException(_ex); }
	}
	set {
		try { obj.SetSigningChain(value != null ? (Core.CertificateList2)value.GetUnderlyingObject() : (Core.CertificateList2)null)	; }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxException(_ex); }
	}
}

/// <summary>Manages network connection settings.</summary>
[BrowsableAttribute(true)]
[CategoryAttribute("ASiCSigner")]
[Description("Manages network connection settings.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
[ReadOnly(true)]
public SocketSettings SocketSettings {
	get {
		try { Core.SocketSettingsStore objRet = obj.GetTlsSettings();
		return (objRet != null ? new SocketSettings(objRet) : null); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>Manages network connection settings.</summary>
[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializeSocketSettings()
{
	return false;
}

/// <summary>Contains a collection of timestamps for the processed document.</summary>
[BrowsableAttribute(false)]
[CategoryAttribute("ASiCSigner")]
[Description("Contains a collection of timestamps for the processed document.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public TimestampInfoList Timestamps {
	get {
		try { Core.TimestampInfoCollection objRet = obj.GetActiveTimestamps();
		return (objRet != null ? new TimestampInfoList((Core.TimestampInfoCollection)objRet, true, 0) : null); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxException(_ex); }
	}
}

/// <summary>The TLS client certificate chain.</summary>
[BrowsableAttribute(false)]
[CategoryAttribute("ASiCSigner")]
[Description("The TLS client certificate chain.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
public CertificateList TLSClientChain {
	get {
		try { Core.CertificateList2 objRet = obj.GetTlsClientChain();
		return (objRet != null ? new CertificateList((Core.CertificateList2)objRet, false, 0) : null); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxException(_ex); }
	}
	set {
		try { obj.SetTlsClientChain(value != null ? (Core.CertificateList2)value.GetUnderlyingObject() : (Core.CertificateList2)null)	; }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxException(_ex); }
	}
}

/// <summary>The TLS server's certificate chain.</summary>
[BrowsableAttribute(false)]
[CategoryAttribute("ASiCSigner")]
[Description("The TLS server's certificate chain.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
public CertificateList TLSServerChain {
	get {
		try { Core.CertificateList2 objRet = obj.GetValidationCertificates();
		return (objRet != null ? new CertificateList((Core.CertificateList2)objRet, true, 0) : null); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxException(_ex); }
	}
}

/// <summary>Manages TLS layer settings.</summary>
[BrowsableAttribute(true)]
[CategoryAttribute("ASiCSigner")]
[Description("Manages TLS layer settings.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
[ReadOnly(true)]
public TLSSettings TLSSettings {
	get {
		try { Core.TlsSettingsData objRet = obj.GetValidatorSettings();
		return (objRet != null ? new TLSSettings(objRet) : null); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>Manages TLS layer settings.</summary>
[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializeTLSSettings()
{
	return false;
}

/// <summary>A list of trusted certificates for chain validation.</summary>
[BrowsableAttribute(false)]
[CategoryAttribute("ASiCSigner")]
[Description("A list of trusted certificates for chain validation.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
public CertificateList TrustedCertificates {
	get {
		try { Core.CertificateList2 objRet = obj.GetTrustedCertificates();
		return (objRet != null ? new CertificateList((Core.CertificateList2)objRet, false, 0) : null); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxException(_ex); }
	}
	set {
		try { obj.SetTrustedCertificates(value != null ? (Core.CertificateList2)value.GetUnderlyingObject() : (Core.CertificateList2)null)	; }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxException(_ex); }
	}
}

/// <summary>Specifies whether ASiCSigner should validate any present signatures when the document is opened.</summary>
[BrowsableAttribute(true), CategoryAttribute("ASiCSigner")]
[Description("Specifies whether ASiCSigner should validate any present signatures when the document is opened.")]
[DefaultValue(false)]
public bool AutoValidateSignatures {
	get {
		try { return (bool) obj.GetIsClosing(); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
	set {
		try { obj.SetIsClosing((bool) value); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>Specifies whether the component should attempt to validate chain trust via a known Trusted List.</summary>
[BrowsableAttribute(true),CategoryAttribute("ASiCSigner"),DefaultValueAttribute(false),Description("Specifies whether the component should attempt to validate chain trust via a known Trusted List.")]
public bool CheckTrustedLists {
	get {
		try { return (bool) obj.GetTrustedListCheck(); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
	set {
		try { obj.SetTrustedListCheck((bool) value); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>Specifies the type of ASiC signature.</summary>
[BrowsableAttribute(true), CategoryAttribute("ASiCSigner")]
[Description("Specifies the type of ASiC signature.")]
[DefaultValue(false)]
public bool Extended {
	get {
		try { return (bool) obj.GetUseExtendedSignature(); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
	set {
		try { obj.SetUseExtendedSignature((bool) value); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>Reserved.</summary>
[BrowsableAttribute(true),CategoryAttribute("ASiCSigner"),DefaultValueAttribute(false),Description("Reserved.")]
public bool FIPSMode {
	get {
		try { return (bool) obj.GetDirty(); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
	set {
		try { obj.SetDirty((bool) value); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>Makes the component tolerant to chain validation errors.</summary>
[BrowsableAttribute(true),CategoryAttribute("ASiCSigner"),DefaultValueAttribute(false),Description("Makes the component tolerant to chain validation errors.")]
public bool IgnoreChainValidationErrors {
	get {
		try { return (bool) obj.GetIgnoreValidationErrors(); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
	set {
		try { obj.SetIgnoreValidationErrors((bool) value); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>Use this property to pass the input to component in byte array form.</summary>
[BrowsableAttribute(false)]
[CategoryAttribute("ASiCSigner")]
[Description("Use this property to pass the input to component in byte array form.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public byte[] InputBytes {
	get {
		try { return (byte[]) obj.GetRawCertificate(); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
	set {
		// The array is cloned, so later changes to the caller's buffer do not affect the
		// component. A null value is passed through as null. The getter returns whatever the core
		// returns.
		try { obj.SetRawCertificate(value != null ? (byte[])value.Clone() : null)	; }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>A path to the ASiC container to process.</summary>
[BrowsableAttribute(true), CategoryAttribute("ASiCSigner")]
[Description("A path to the ASiC container to process.")]
[DefaultValue("")]
public string InputFile {
	get {
		try { return (string) obj.GetServerAddress(); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
	set {
		try { obj.SetServerAddress((string) value); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>A stream containing ASiC data.</summary>
[BrowsableAttribute(false)]
[DefaultValue(null)]
[Description("A stream containing ASiC data.")]
[CategoryAttribute("ASiCSigner")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public System.IO.Stream InputStream {
	get {
		try { return (System.IO.Stream) obj.GetCertificateStream(); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
	set {
		// Streams are stored by reference and are not copied. The caller keeps ownership and must
		// keep the stream open until the operation that uses it has finished.
		try { obj.SetCertificateStream((System.IO.Stream) value)	; }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>Switches the component to offline mode.</summary>
[BrowsableAttribute(true), CategoryAttribute("ASiCSigner")]
[Description("Switches the component to offline mode.")]
[DefaultValue(false)]
public bool OfflineMode {
	get {
		try { return (bool) obj.GetAllowIncompleteChain(); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
	set {
		try { obj.SetAllowIncompleteChain((bool) value); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>Use this property to read the output the component object has produced.</summary>
[BrowsableAttribute(false)]
[CategoryAttribute("ASiCSigner")]
[Description("Use this property to read the output the component object has produced.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[ReadOnly(true)]
public byte[] OutputBytes {
	get {
		try { return (byte[]) obj.GetSigningData(); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>The file where the signed data will be saved.</summary>
[BrowsableAttribute(true), CategoryAttribute("ASiCSigner")]
[Description("The file where the signed data will be saved.")]
[DefaultValue("")]
public string OutputFile {
	get {
		try { return (string) obj.GetProxyHost(); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
	set {
		try { obj.SetProxyHost((string) value); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>A local path to extract the files to.</summary>
[BrowsableAttribute(true), CategoryAttribute("ASiCSigner")]
[Description("A local path to extract the files to.")]
[DefaultValue("")]
public string OutputPath {
	get {
		try { return (string) obj.GetOutputFolder(); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
	set {
		try { obj.SetOutputFolder((string) value); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>The stream where the container will be saved.</summary>
[BrowsableAttribute(false)]
[CategoryAttribute("ASiCSigner")]
[Description("The stream where the container will be saved.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[DefaultValue(null)]
public System.IO.Stream OutputStream {
	get {
		try { return (System.IO.Stream) obj.GetInputStream(); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
	set {
		try { obj.SetInputStream((System.IO.Stream) value)	; }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>Specifies a pre-defined profile to apply when creating the signature.</summary>
[BrowsableAttribute(true), CategoryAttribute("ASiCSigner")]
[Description("Specifies a pre-defined profile to apply when creating the signature.")]
[DefaultValue("")]
public string Profile {
	get {
		try { return (string) obj.GetCertificateFilter(); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
	set {
		try { obj.SetCertificateFilter((string) value); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>Specifies the kind(s) of revocation check to perform for all chain certificates.</summary>
[BrowsableAttribute(true), CategoryAttribute("ASiCSigner")]
[Description("Specifies the kind(s) of revocation check to perform for all chain certificates.")]
[DefaultValue(ASiCSignerRevocationChecks.crcAuto)]
public ASiCSignerRevocationChecks RevocationCheck {
	get {
		// The integer from the core is cast straight to the enum. An out-of-range value is
		// returned as an undefined enum member, not rejected.
		try { return (ASiCSignerRevocationChecks) ((ASiCSignerRevocationChecks) obj.GetRevocationCheckOption()); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
	set {
		// The enum is stored as its integer value.
		try { obj.SetRevocationCheckOption((int) value); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>Use this property to pass the content to sign in the byte array form.</summary>
[BrowsableAttribute(false)]
[CategoryAttribute("ASiCSigner")]
[Description("Use this property to pass the content to sign in the byte array form.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public byte[] SourceBytes {
	get {
		try { return (byte[]) obj.GetInputData(); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
	set {
		// The array is cloned on set for the same reason, so the caller can reuse its buffer.
		try { obj.SetInputData(value != null ? (byte[])value.Clone() : null)	; }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>The files to be packed into the container.</summary>
[BrowsableAttribute(true), CategoryAttribute("ASiCSigner")]
[Description("The files to be packed into the container.")]
[DefaultValue("")]
public string SourceFiles {
	get {
		try { return (string) obj.GetSourceFilesText(); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
	set {
		try { obj.SetSourceFilesText((string) value); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>Use this property to specify the name of the file being signed if passing it via the SourceBytes property.</summary>
[BrowsableAttribute(false)]
[CategoryAttribute("ASiCSigner")]
[Description("Use this property to specify the name of the file being signed if passing it via the SourceBytes property.")]
[DefaultValue("")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public string SourceName {
	get {
		try { return (string) obj.GetInputStreamName(); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
	set {
		try { obj.SetInputStreamName((string) value)	; }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>Use this property to pass the content to sign in the stream form.</summary>
[BrowsableAttribute(false)]
[DefaultValue(null)]
[Description("Use this property to pass the content to sign in the stream form.")]
[CategoryAttribute("ASiCSigner")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public System.IO.Stream SourceStream {
	get {
		try { return (System.IO.Stream) obj.GetInputStream3(); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
	set {
		try { obj.SetInputStream3((System.IO.Stream) value)	; }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>The address of the timestamping server.</summary>
[BrowsableAttribute(true), CategoryAttribute("ASiCSigner")]
[Description("The address of the timestamping server.")]
[DefaultValue("")]
public string TimestampServer {
	get {
		try { return (string) obj.GetTimestampHashOid(); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
	set {
		try { obj.SetTimestampHashOid((string) value); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

/// <summary>The time point at which signature validity is to be established.</summary>
[BrowsableAttribute(true), CategoryAttribute("ASiCSigner")]
[Description("The time point at which signature validity is to be established.")]
[DefaultValue("")]
public string ValidationMoment {
	get {
		try { return (string) obj.GetValidationTime(); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
	set {
		try { obj.SetValidationTime((string) value); }
		catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
	}
}

///<summary>Adds a file to an existing ASiC signature or container.</summary>
public void AddFile()
{
// The runtime key is checked once, on the first operation, when the constructor did not already
// pass. After a successful check, later calls skip it. If CheckRuntimeKey throws, rtk_pass stays
// false and the next call checks again. The check runs with whatever rtk holds at that moment,
// including null.
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
try { obj.CommitSourceFiles(); }
catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
}

///<summary>Adds a file to an existing ASiC signature or container.</summary>
public System.Threading.Tasks.Task AddFileAsync()
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
// Only one task-based operation may run at a time per instance. The name of the running method is
// the busy flag, and an empty string means idle. The check and the assignment below are not
// locked, so two threads calling at once can both pass it. The message names the operation still
// running, so the caller can tell which one it was.
if (!String.IsNullOrEmpty(asyncMethodName))
    throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
asyncMethodName = "AddFileAsync";
// The core call runs on a thread-pool task. Completed events are raised on that worker thread, not
// on the caller's thread. A UI handler must marshal back itself.
return System.Threading.Tasks.Task.Factory.StartNew(() => {
// SecureBlackboxException2 is captured and reported through the completed event, as an error code
// and description; with no completed handler attached it faults the returned Task instead. Any
// other exception escapes the finally block and faults the returned Task. When there is no error,
// the event arguments keep their default code and description.
Core.SecureBlackboxException2 _ex = null;
try { obj.CommitSourceFiles();}
catch (Core.SecureBlackboxException2 _exception) { _ex = _exception; if (AddFileCompleted == null) throw new SecureBlackboxASiCSignerException(_exception); } finally {
// The flag is cleared in finally, before the completed event is raised. A handler can therefore
// start the next task-based call from inside the event without getting the
// InvalidOperationException. It is cleared even when the core call failed.
asyncMethodName = "";
if (AddFileCompleted != null) {
	ASiCSignerAsyncCompletedEventArgs e = new ASiCSignerAsyncCompletedEventArgs();
if (_ex != null) {
	e._ErrorCode = _ex.GetErrorCode();
	e._Description = _ex.GetDescription();
}
AddFileCompleted(this, e);
}
}
});
}

///<summary>Finalize container changes and close this or another container.</summary>
///<param name="saveChanges">Specifies whether any changes should be saved before closing the file.</param>
public void Close(bool saveChanges)
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
try { obj.EndEdit((bool) saveChanges)	; }
catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
}

///<summary>Finalize container changes and close this or another container.</summary>
///<param name="saveChanges">Specifies whether any changes should be saved before closing the file.</param>
public System.Threading.Tasks.Task CloseAsync(bool saveChanges)
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName))
    throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
asyncMethodName = "CloseAsync";
return System.Threading.Tasks.Task.Factory.StartNew(() => {
Core.SecureBlackboxException2 _ex = null;
try { obj.EndEdit((bool) saveChanges);}
catch (Core.SecureBlackboxException2 _exception) { _ex = _exception; if (CloseCompleted == null) throw new SecureBlackboxASiCSignerException(_exception); } finally {
asyncMethodName = "";
if (CloseCompleted != null) {
	ASiCSignerAsyncCompletedEventArgs e = new ASiCSignerAsyncCompletedEventArgs();
if (_ex != null) {
	e._ErrorCode = _ex.GetErrorCode();
	e._Description = _ex.GetDescription();
}
CloseCompleted(this, e);
}
}
});
}

/// <summary>Performs control-specific actions that are not appropriate as properties.</summary>
public string Config(string configurationString)
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
// "NodeID" is answered locally and never reaches the core's config handler. Every other string is
// forwarded unchanged.
if (configurationString == "NodeID") return NodeInfo.NodeIdentityProvider.GetNodeId();
try { return (string) obj.HandleConfig((string) configurationString); }
catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
}

///<summary>Clears all the data accumulated so far, negating all changes.</summary>
public void CreateNew()
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
// This discards all accumulated data, as the summary states. Reset below restores property and
// event settings instead.
try { obj.OpenDocument(); }
catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
}

///<summary>Performs a configurable action on the signature container or signer.</summary>
///<param name="actionID">The ID of the action to perform.</param>
///<param name="actionParams">Action-dependent parameters.</param>
public string DoAction(string actionID, string actionParams)
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
try { return (string) obj.DoAction((string) actionID, (string) actionParams); }
catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
}

///<summary>Extracts asynchronous reply data from a string received via some out-of-band channel.</summary>
///<param name="asyncReply">The origin string containing the full reply.</param>
public string ExtractAsyncData(string asyncReply)
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
try { return (string) obj.GetAsyncAdditionalData((string) asyncReply); }
catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
}

///<summary>Extracts a file from the ASiC container.</summary>
///<param name="fileName">File name of the file to extract.</param>
public void ExtractFile(string fileName)
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
try { obj.ExtractFile((string) fileName)	; }
catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
}

///<summary>Extracts a file from the ASiC container.</summary>
///<param name="fileName">File name of the file to extract.</param>
public System.Threading.Tasks.Task ExtractFileAsync(string fileName)
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName))
    throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
asyncMethodName = "ExtractFileAsync";
return System.Threading.Tasks.Task.Factory.StartNew(() => {
Core.SecureBlackboxException2 _ex = null;
try { obj.ExtractFile((string) fileName);}
catch (Core.SecureBlackboxException2 _exception) { _ex = _exception; if (ExtractFileCompleted == null) throw new SecureBlackboxASiCSignerException(_exception); } finally {
asyncMethodName = "";
if (ExtractFileCompleted != null) {
	ASiCSignerAsyncCompletedEventArgs e = new ASiCSignerAsyncCompletedEventArgs();
if (_ex != null) {
	e._ErrorCode = _ex.GetErrorCode();
	e._Description = _ex.GetDescription();
}
ExtractFileCompleted(this, e);
}
}
});
}

///<summary>Extracts all files from the ASiC container.</summary>
///<param name="sigLabel">An empty string or a signature entity label. If set to an empty string will extract all contained files. Otherwise will extract any files belonging to a specific signature only.</param>
public void ExtractFiles(string sigLabel)
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
// An empty label extracts every file. Any other label limits extraction to the files of that
// signature.
try { obj.ExtractSignedFiles((string) sigLabel)	; }
catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
}

///<summary>Extracts all files from the ASiC container.</summary>
///<param name="sigLabel">An empty string or a signature entity label. If set to an empty string will extract all contained files. Otherwise will extract any files belonging to a specific signature only.</param>
public System.Threading.Tasks.Task ExtractFilesAsync(string sigLabel)
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName))
    throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
asyncMethodName = "ExtractFilesAsync";
return System.Threading.Tasks.Task.Factory.StartNew(() => {
Core.SecureBlackboxException2 _ex = null;
try { obj.ExtractSignedFiles((string) sigLabel);}
catch (Core.SecureBlackboxException2 _exception) { _ex = _exception; if (ExtractFilesCompleted == null) throw new SecureBlackboxASiCSignerException(_exception); } finally {
asyncMethodName = "";
if (ExtractFilesCompleted != null) {
	ASiCSignerAsyncCompletedEventArgs e = new ASiCSignerAsyncCompletedEventArgs();
if (_ex != null) {
	e._ErrorCode = _ex.GetErrorCode();
	e._Description = _ex.GetDescription();
}
ExtractFilesCompleted(this, e);
}
}
});
}

///<summary>Starts processing of the container.</summary>
public void Open()
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
try { obj.BeginEdit(); }
catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
}

///<summary>Starts processing of the container.</summary>
public System.Threading.Tasks.Task OpenAsync()
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName))
    throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
asyncMethodName = "OpenAsync";
return System.Threading.Tasks.Task.Factory.StartNew(() => {
Core.SecureBlackboxException2 _ex = null;
try { obj.BeginEdit();}
catch (Core.SecureBlackboxException2 _exception) { _ex = _exception; if (OpenCompleted == null) throw new SecureBlackboxASiCSignerException(_exception); } finally {
asyncMethodName = "";
if (OpenCompleted != null) {
	ASiCSignerAsyncCompletedEventArgs e = new ASiCSignerAsyncCompletedEventArgs();
if (_ex != null) {
	e._ErrorCode = _ex.GetErrorCode();
	e._Description = _ex.GetDescription();
}
OpenCompleted(this, e);
}
}
});
}

///<summary>Resets any property or event settings to default values.</summary>
public void Reset()
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
try { obj.Reset(); }
catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
}

///<summary>Revalidates an existing ASiC signature.</summary>
///<param name="sigLabel">An empty string or an existing signature entity label.</param>
public void Revalidate(string sigLabel)
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
try { obj.VerifySignatureByName((string) sigLabel)	; }
catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
}

///<summary>Revalidates an existing ASiC signature.</summary>
///<param name="sigLabel">An empty string or an existing signature entity label.</param>
public System.Threading.Tasks.Task RevalidateAsync(string sigLabel)
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName))
    throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
asyncMethodName = "RevalidateAsync";
return System.Threading.Tasks.Task.Factory.StartNew(() => {
Core.SecureBlackboxException2 _ex = null;
try { obj.VerifySignatureByName((string) sigLabel);}
catch (Core.SecureBlackboxException2 _exception) { _ex = _exception; if (RevalidateCompleted == null) throw new SecureBlackboxASiCSignerException(_exception); } finally {
asyncMethodName = "";
if (RevalidateCompleted != null) {
	ASiCSignerAsyncCompletedEventArgs e = new ASiCSignerAsyncCompletedEventArgs();
if (_ex != null) {
	e._ErrorCode = _ex.GetErrorCode();
	e._Description = _ex.GetDescription();
}
RevalidateCompleted(this, e);
}
}
});
}

///<summary>Selects the entity to show information about.</summary>
///<param name="entityLabel">Entity label, which can be in the form &lt;sig&gt; or &lt;sig:cert&gt; or &lt;sig:revocation&gt; or &lt;sig:tst&gt; or &lt;sig:tst:cert&gt; or &lt;sig:tst:revocation&gt;.</param>
///<param name="infoType">The info that should be returned by either the Signatures or the Timestamps list.</param>
///<param name="clearSelection">Specifies whether the new selection should be added to the current list or the list should be cleared and start over.</param>
public void SelectInfo(string entityLabel, int infoType, bool clearSelection)
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
// When clearSelection is false, the new entity is added to the current selection. When it is true,
// the selection starts over with this entity.
try { obj.RunSelectInfo((string) entityLabel, (int) infoType, (bool) clearSelection)	; }
catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
}

///<summary>Selects the entity to show information about.</summary>
///<param name="entityLabel">Entity label, which can be in the form &lt;sig&gt; or &lt;sig:cert&gt; or &lt;sig:revocation&gt; or &lt;sig:tst&gt; or &lt;sig:tst:cert&gt; or &lt;sig:tst:revocation&gt;.</param>
///<param name="infoType">The info that should be returned by either the Signatures or the Timestamps list.</param>
///<param name="clearSelection">Specifies whether the new selection should be added to the current list or the list should be cleared and start over.</param>
public System.Threading.Tasks.Task SelectInfoAsync(string entityLabel, int infoType, bool clearSelection)
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName))
    throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
asyncMethodName = "SelectInfoAsync";
return System.Threading.Tasks.Task.Factory.StartNew(() => {
Core.SecureBlackboxException2 _ex = null;
try { obj.RunSelectInfo((string) entityLabel, (int) infoType, (bool) clearSelection);}
catch (Core.SecureBlackboxException2 _exception) { _ex = _exception; if (SelectInfoCompleted == null) throw new SecureBlackboxASiCSignerException(_exception); } finally {
asyncMethodName = "";
if (SelectInfoCompleted != null) {
	ASiCSignerAsyncCompletedEventArgs e = new ASiCSignerAsyncCompletedEventArgs();
if (_ex != null) {
	e._ErrorCode = _ex.GetErrorCode();
	e._Description = _ex.GetDescription();
}
SelectInfoCompleted(this, e);
}
}
});
}

///<summary>Signs the data passed via a byte array, a stream, or a local file.</summary>
public void Sign()
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
try { obj.Sign(); }
catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
}

///<summary>Signs the data passed via a byte array, a stream, or a local file.</summary>
public System.Threading.Tasks.Task SignAsync()
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName))
    throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
asyncMethodName = "SignAsync";
return System.Threading.Tasks.Task.Factory.StartNew(() => {
Core.SecureBlackboxException2 _ex = null;
try { obj.Sign();}
catch (Core.SecureBlackboxException2 _exception) { _ex = _exception; if (SignCompleted == null) throw new SecureBlackboxASiCSignerException(_exception); } finally {
asyncMethodName = "";
if (SignCompleted != null) {
	ASiCSignerAsyncCompletedEventArgs e = new ASiCSignerAsyncCompletedEventArgs();
if (_ex != null) {
	e._ErrorCode = _ex.GetErrorCode();
	e._Description = _ex.GetDescription();
}
SignCompleted(this, e);
}
}
});
}

///<summary>Starts the asynchronous signing process.</summary>
public string SignAsyncBegin()
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
// This returns the state string for the first step of a two-step signing operation. That string is
// later completed by passing the other party's reply to SignAsyncEnd.
try { return (string) obj.ExportAsyncState(); }
catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
}

///<summary>Performs the second step of an asynchronous signing process.</summary>
///<param name="asyncReply">The reply received from another party.</param>
public void SignAsyncEnd(string asyncReply)
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
// The reply given here is the one received for the state produced by SignAsyncBegin on this
// instance.
try { obj.CompleteAsyncSign((string) asyncReply)	; }
catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
}

///<summary>Performs an external signing operation that uses a 3rd party signing service.</summary>
public void SignExternal()
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
try { obj.SignRemotely(); }
catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
}

///<summary>Performs an external signing operation that uses a 3rd party signing service.</summary>
public System.Threading.Tasks.Task SignExternalAsync()
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName))
    throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
asyncMethodName = "SignExternalAsync";
return System.Threading.Tasks.Task.Factory.StartNew(() => {
Core.SecureBlackboxException2 _ex = null;
try { obj.SignRemotely();}
catch (Core.SecureBlackboxException2 _exception) { _ex = _exception; if (SignExternalCompleted == null) throw new SecureBlackboxASiCSignerException(_exception); } finally {
asyncMethodName = "";
if (SignExternalCompleted != null) {
	ASiCSignerAsyncCompletedEventArgs e = new ASiCSignerAsyncCompletedEventArgs();
if (_ex != null) {
	e._ErrorCode = _ex.GetErrorCode();
	e._Description = _ex.GetDescription();
}
SignExternalCompleted(this, e);
}
}
});
}

///<summary>Timestamps the signature or an extended signature value.</summary>
///<param name="sigLabel">The signature to timestamp. Can be left empty or &quot;*&quot; to timestamp all signatures.</param>
///<param name="timestampType">The kind of a timestamp to use.</param>
public void Timestamp(string sigLabel, int timestampType)
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
// An empty sigLabel or "*" timestamps every signature, as the parameter documentation above
// states.
try { obj.AddDocumentTimestamp((string) sigLabel, (int) timestampType)	; }
catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
}

///<summary>Timestamps the signature or an extended signature value.</summary>
///<param name="sigLabel">The signature to timestamp. Can be left empty or &quot;*&quot; to timestamp all signatures.</param>
///<param name="timestampType">The kind of a timestamp to use.</param>
public System.Threading.Tasks.Task TimestampAsync(string sigLabel, int timestampType)
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName))
    throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
asyncMethodName = "TimestampAsync";
return System.Threading.Tasks.Task.Factory.StartNew(() => {
Core.SecureBlackboxException2 _ex = null;
try { obj.AddDocumentTimestamp((string) sigLabel, (int) timestampType);}
catch (Core.SecureBlackboxException2 _exception) { _ex = _exception; if (TimestampCompleted == null) throw new SecureBlackboxASiCSignerException(_exception); } finally {
asyncMethodName = "";
if (TimestampCompleted != null) {
	ASiCSignerAsyncCompletedEventArgs e = new ASiCSignerAsyncCompletedEventArgs();
if (_ex != null) {
	e._ErrorCode = _ex.GetErrorCode();
	e._Description = _ex.GetDescription();
}
TimestampCompleted(this, e);
}
}
});
}

///<summary>Upgrades a signature to a higher signature level.</summary>
///<param name="sigLabel">An empty string for the first or only signature or the signature label.</param>
///<param name="upgradeKind">Determines how the upgrade is performed.</param>
public void Upgrade(string sigLabel, int upgradeKind)
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
// An empty label selects the first or only signature.
try { obj.UpgradeSignature((string) sigLabel, (int) upgradeKind)	; }
catch (Core.SecureBlackboxException2 _ex) { throw new SecureBlackboxASiCSignerException(_ex); }
}

///<summary>Upgrades a signature to a higher signature level.</summary>
///<param name="sigLabel">An empty string for the first or only signature or the signature label.</param>
///<param name="upgradeKind">Determines how the upgrade is performed.</param>
public System.Threading.Tasks.Task UpgradeAsync(string sigLabel, int upgradeKind)
{
if (!rtk_pass) {
	Core.RuntimeLicenseStore.CheckRuntimeKey(911, typeof(ASiCSigner), rtk);
	rtk_pass = true;
}
if (!String.IsNullOrEmpty(asyncMethodName))
    throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
asyncMethodName = "UpgradeAsync";
return System.Threading.Tasks.Task.Factory.StartNew(() => {
Core.SecureBlackboxException2 _ex = null;
try { obj.UpgradeSignature((string) sigLabel, (int) upgradeKind);}
catch (Core.SecureBlackboxException2 _exception) { _ex = _exception; if (UpgradeCompleted == null) throw new SecureBlackboxASiCSignerException(_exception); } finally {
asyncMethodName = "";
if (UpgradeCompleted != null) {
	ASiCSignerAsyncCompletedEventArgs e = new ASiCSignerAsyncCompletedEventArgs();
if (_ex != null) {
	e._ErrorCode = _ex.GetErrorCode();
	e._Description = _ex.GetDescription();
}
UpgradeCompleted(this, e);
}
}
});
}

}
}
