/*
 * Exposes an internal engine object as a designer-friendly component for verifying XML-signed
 * documents. The constructor builds the engine around a shared lock object and writes default
 * settings into it. It then runs one of four license paths. Each public method runs a one-time
 * license step before forwarding to the engine and converting zi exceptions into the public
 * exception types. The engine reports progress through the Fire methods. Each one builds an args
 * object, runs the subscribed handler directly or through the InvokeThrough control, and copies
 * writable fields back into the one-element arrays it was given.
 */
namespace nsoftware.SecureBlackbox {
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using sbx220w;

    /// <summary>
    ///   <para>The class that provides XAdES validation.</para>
    ///   <para>The XAdESVerifier class can be used to validate XML-based electronic signatures.</para>
    /// </summary>
    [LicenseProvider(typeof(XadesverifierExtraValues))]
    [DefaultEvent("OnTLSShutdown")]
    public class Xadesverifier : System.ComponentModel.Component, System.IDisposable, Qfx, QcG, xy, xw, za {
    	/// <summary>
    	/// Static key passed to LicenseManager.LockContext and UnlockContext, so the constructor's
    	/// license context swap locks and unlocks with the same object across all instances.
    	/// </summary>
    	private static readonly object licenseManagerLock = new object();
    	/// <summary>
    	/// Engine that holds the settings and does the work; every property, method and Fire method
    	/// below reads from or writes to it. Created in the constructor and disposed in MyDispose.
    	/// </summary>
    	private QfD obj;
    	/// <summary>
    	/// Handed to the engine at construction and locked by each Fire method while a handler is
    	/// marshaled to the InvokeThrough control, so both sides share one monitor.
    	/// </summary>
    	private object syncObj;
    	/// <summary>
    	/// Runtime license key; null until it is passed to the constructor, assigned through
    	/// RuntimeLicense, or fetched by the RuntimeLicense getter.
    	/// </summary>
    	private string rtk;
     /// <summary>
     /// License object returned by LicenseManager.Validate on the constructor's last path; kept
     /// only so MyDispose can release it.
     /// </summary>
     private System.ComponentModel.License lob;
    	/// <summary>
    	/// Static context checked first by GetHttpContext; while it is null, GetHttpContextBase
    	/// decides the result.
    	/// </summary>
    	private static object httpCtx = null;
     /// <summary>
     /// One delegate type per event; each receives this component as sender and an args object
     /// filled by the matching Fire method.
     /// </summary>
     public delegate void OnChainElementDownloadHandler(object sender, XadesverifierChainElementDownloadEventArgs e);
     public delegate void OnChainElementNeededHandler(object sender, XadesverifierChainElementNeededEventArgs e);
     public delegate void OnChainElementStoreHandler(object sender, XadesverifierChainElementStoreEventArgs e);
     public delegate void OnChainValidatedHandler(object sender, XadesverifierChainValidatedEventArgs e);
     public delegate void OnChainValidationProgressHandler(object sender, XadesverifierChainValidationProgressEventArgs e);
     public delegate void OnDocumentLoadedHandler(object sender, XadesverifierDocumentLoadedEventArgs e);
     public delegate void OnErrorHandler(object sender, XadesverifierErrorEventArgs e);
     public delegate void OnNotificationHandler(object sender, XadesverifierNotificationEventArgs e);
     public delegate void OnReferenceValidatedHandler(object sender, XadesverifierReferenceValidatedEventArgs e);
     public delegate void OnResolveReferenceHandler(object sender, XadesverifierResolveReferenceEventArgs e);
     public delegate void OnSignatureFoundHandler(object sender, XadesverifierSignatureFoundEventArgs e);
     public delegate void OnSignatureValidatedHandler(object sender, XadesverifierSignatureValidatedEventArgs e);
     public delegate void OnSupercoreInterceptHandler(object sender, XadesverifierSupercoreInterceptEventArgs e);
     public delegate void OnTLSCertNeededHandler(object sender, XadesverifierTLSCertNeededEventArgs e);
     public delegate void OnTLSCertValidateHandler(object sender, XadesverifierTLSCertValidateEventArgs e);
     public delegate void OnTLSEstablishedHandler(object sender, XadesverifierTLSEstablishedEventArgs e);
     public delegate void OnTLSHandshakeHandler(object sender, XadesverifierTLSHandshakeEventArgs e);
     public delegate void OnTLSShutdownHandler(object sender, XadesverifierTLSShutdownEventArgs e);
     public delegate void OnTimestampFoundHandler(object sender, XadesverifierTimestampFoundEventArgs e);
     public delegate void OnTimestampValidatedHandler(object sender, XadesverifierTimestampValidatedEventArgs e);

    
    	/// <summary>
    	/// Backing multicast delegates for the public events. The add and remove accessors combine
    	/// into these fields, and each Fire method tests its field for null so no args object is
    	/// built when nobody listens.
    	/// </summary>
    	private OnSupercoreInterceptHandler supercoreInterceptHandler;
        private OnChainElementDownloadHandler chainElementDownloadHandler;
        private OnChainElementNeededHandler chainElementNeededHandler;
        private OnChainElementStoreHandler chainElementStoreHandler;
        private OnChainValidatedHandler chainValidatedHandler;
        private OnChainValidationProgressHandler chainValidationProgressHandler;
        private OnDocumentLoadedHandler documentLoadedHandler;
        private OnErrorHandler errorHandler;
        private OnNotificationHandler notificationHandler;
        private OnReferenceValidatedHandler referenceValidatedHandler;
        private OnResolveReferenceHandler resolveReferenceHandler;
        private OnSignatureFoundHandler signatureFoundHandler;
        private OnSignatureValidatedHandler signatureValidatedHandler;
        private OnTimestampFoundHandler timestampFoundHandler;
        private OnTimestampValidatedHandler timestampValidatedHandler;
        private OnTLSCertNeededHandler tlsCertNeededHandler;
        private OnTLSCertValidateHandler tlsCertValidateHandler;
        private OnTLSEstablishedHandler tlsEstablishedHandler;
        private OnTLSHandshakeHandler tlsHandshakeHandler;
        private OnTLSShutdownHandler tlsShutdownHandler;

        /// <summary>
        /// Control used to marshal handlers to its own thread when an event fires on another
        /// thread; null means handlers run on the firing thread.
        /// </summary>
        private Control invoker;


     /// <summary>
     /// Fallback for GetHttpContext; it returns null, so the hosted license branch in the
     /// constructor is taken only when httpCtx holds a value.
     /// </summary>
     private static object GetHttpContextBase() {
    	 return null;
     }
    	private static object GetHttpContext() {
    		// Any exception while resolving the context is swallowed and reported as null, which
    		// sends the constructor past the hosted branch to its final license path.
    		try {
    			return httpCtx != null ? httpCtx : GetHttpContextBase();
    		} catch {
    			return null;
    		}
    	}

    	/// <summary>
    	/// The key-only, container-only and parameterless constructors all chain to the
    	/// two-argument constructor with null for the part not given.
    	/// </summary>
    	public Xadesverifier(): this(null, null) {
    	}

    	public Xadesverifier(string rtk): this(null, rtk) {
    	}

    	public Xadesverifier(System.ComponentModel.IContainer container): this(container, null) {
    	}

/// <summary>
/// Records that a license step has run. The constructor sets it on its first two paths. Each public
/// method checks it and, while it is false, passes the stored key to f.L once and sets it.
/// </summary>
bool rtk_pass = false;

    	/// <exclude/>
    	public Xadesverifier(System.ComponentModel.IContainer container, string rtk)
    	 {

    		// Adding to the container lets the container dispose this component together with its
    		// other members.
    		if (container != null) {
    			container.Add(this);
    		}

    		c.L();
    		// A zi thrown while creating or configuring the engine is caught below and ignored, so
    		// obj can stay null; MyDispose checks for that.
    		try {

    			// The same object is given to the engine and used by the Fire methods, so engine
    			// callbacks and marshaled handlers contend on one lock.
    			syncObj = new object();
    			obj = new QfD(this, syncObj);
    			// Each call uses the same setter as a public property below.
    			// AutoValidateSignatures becomes true; DataFile, DataURI, Encoding, InputFile,
    			// OutputFile, Profile and ValidationMoment become empty strings. DataType becomes
    			// 0; FIPSMode, IgnoreChainValidationErrors and OfflineMode become false;
    			// RevocationCheck becomes 1.
    			obj.Qp(true);
    			obj.Ih("");
    			obj.Ie(0);
    			obj.IP("");
    			obj.R("");
    			obj.d(false);
    			obj.QT(false);
    			obj.b("");
    			obj.Qc(false);
    			obj.Qy("");
    			obj.QH("");
    			obj.QJ(1);
    			obj.Qv("");

    		} catch (zi) { }

    		// License paths are tried in order. If Qyy.H() is true, only the flag is set. An
    		// explicit key is stored and handed to f.L and c.A. A non-null hosted context at
    		// runtime runs LicenseManager.Validate under a temporary context. Otherwise Validate
    		// runs directly and its result is kept in lob.
    		if (Qyy.H()) {
    			rtk_pass = true;
    		} else if (rtk != null) {
    			// Stored so the RuntimeLicense getter returns it without a lookup and later f.L
    			// calls in the public methods receive it.
    			this.rtk = rtk;
    			f.L(784,  typeof(Xadesverifier), rtk);
    			rtk_pass = true;

    			c.A(rtk);
    		} else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {

    			// Entering a monitor on the LicenseManager type serializes the process-wide
    			// context swap below; __lockTaken lets the outer finally exit only if Enter
    			// actually took the lock.
    			bool __lockTaken = false;
    			Type __typeLock = typeof(System.ComponentModel.LicenseManager);
    			try {
    				System.Threading.Monitor.Enter(__typeLock, ref __lockTaken);

    				// Saved so the inner finally can put back the context other components rely
    				// on, whatever Validate does.
    				System.ComponentModel.LicenseContext __savedLicenseContext = System.ComponentModel.LicenseManager.CurrentContext;

    				try {
    					// CurrentContext can only be assigned while the context is unlocked, so
    					// the temporary context is set first and then locked with
    					// licenseManagerLock until the matching unlock.
    					System.ComponentModel.LicenseManager.CurrentContext = new O();

    					System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);

    					// Any exception from Validate on this path is caught and dropped, and the
    					// returned License is not stored, so lob stays null when this branch runs.
    					System.ComponentModel.LicenseManager.Validate(typeof(Xadesverifier), this);

    			} catch (Exception) {

    				} finally {

    					// Unlocking comes before the restore because assigning CurrentContext
    					// while it is locked raises an InvalidOperationException.
    					System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);

    					System.ComponentModel.LicenseManager.CurrentContext = __savedLicenseContext;

    				}
    			} finally {
    				// Exit is conditional so that a failed Enter does not lead to releasing a
    				// monitor this thread does not own.
    				if (__lockTaken) System.Threading.Monitor.Exit(__typeLock);
    		}


    	} else {
    		// LicenseManager.Validate raises a LicenseException when no valid license is granted,
    		// and that exception leaves the constructor; a granted license is kept in lob for
    		// MyDispose.
    		lob = System.ComponentModel.LicenseManager.Validate(typeof(Xadesverifier), this);
    	}

    	}

    	/// <summary>
    	/// Releases the license first and clears lob so a second call does not dispose it again;
    	/// obj is tested for null because a failure inside the constructor's try block can leave it
    	/// unassigned.
    	/// </summary>
    	private void MyDispose() {
    		if (lob != null) {
    				lob.Dispose();
    				lob = null;
    			}
    		if (obj != null)
    			obj.Dispose();
    	}

    	///<summary>Runtime license key (derived automatically from the development license).</summary>
    	[
    	Description("Runtime license key (derived automatically from the development license)."),
    	DefaultValue(""),
    	DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
    	Browsable(false),
    	Category("XAdESVerifier")
    	]
    	public string RuntimeLicense {
    	// A non-empty stored key is returned at once. Otherwise f.S is asked for one, and any
    	// exception is swallowed. A non-empty result is passed to c.A and stored. Example: if rtk
    	// is "" and f.S returns null, the getter yields "" and the next read asks f.S again.
    	get {
    	   if (rtk != null && rtk.Length > 0)
    	      return rtk;

    		try {

    			// __pid is filled by reference but nothing here reads it afterwards.
    			int __pid = 0;
    			rtk = f.S(784,  typeof(Xadesverifier), ref __pid);
    		} catch (Exception) { }


    		if (!string.IsNullOrEmpty(rtk)) {

    			c.A(rtk);
    		}

    		return rtk == null ? "" : rtk;
    	}
    	set {
    		// The string "-" clears the stored key and passes an empty string to c.A. Null or
    		// empty values are ignored and keep the current key; for example, setting "" after
    		// "abc" leaves "abc".
    		if (value == "-") {
    			rtk = null;
    			c.A("");
    		} else if (value != null && value.Length > 0) {
    			rtk = value;
    			c.A(rtk);
    		}
    	}
    	}

    	/// <summary>
    	/// MyDispose runs inside try so that base.Dispose still runs if releasing the license or
    	/// the engine throws. Base.Dispose removes the component from its container and raises
    	/// Disposed.
    	/// </summary>
    	protected override void Dispose(bool disposing) {
    		try {
    			MyDispose();
    		} finally {
    			base.Dispose(disposing);
    		}
    	}




    	/// <summary>
    	/// Information about the component. Click to visit the product web page.
    	/// </summary>
    	[
    	ParenthesizePropertyName(true),
    	Description("Information about the component. Click to visit the product web page."),
    	Editor(typeof(AboutXadesverifierTypeEditor), typeof(UITypeEditor)),
    	DefaultValue("SecureBlackbox 2022 - www.componentvendor.example")
    	]
    	public string About
    	{
    		// The getter always returns the same fixed text.
    		get { return "SecureBlackbox 2022 [Build 8874]"; }
    		// The setter discards whatever value it is given.
    		set { /* do nothing */ }
    	}

    	/// <summary>Allows to work with underlying SBB component.</summary>
    	[Description("Allows to work with underlying SBB component.")]
    	public event OnSupercoreInterceptHandler OnSupercoreIntercept {
    	// Delegate.Combine with a null field returns the new handler, and Delegate.Remove of the
    	// last handler returns null, which is what the null checks in the Fire methods rely on.
    	add { supercoreInterceptHandler = (OnSupercoreInterceptHandler)System.Delegate.Combine(supercoreInterceptHandler, value); }
    	remove { supercoreInterceptHandler = (OnSupercoreInterceptHandler)System.Delegate.Remove(supercoreInterceptHandler, value); }
    	}

    	/// <summary>Fires when there is a need to download a chain element from an online source.</summary>
    	[Description("Fires when there is a need to download a chain element from an online source.")]
    	public event OnChainElementDownloadHandler OnChainElementDownload {
    	// Same Combine/Remove pattern; FireChainElementDownload reads this field and copies the
    	// handler's Action back to the engine.
    	add { chainElementDownloadHandler = (OnChainElementDownloadHandler)System.Delegate.Combine(chainElementDownloadHandler, value); }
    	remove { chainElementDownloadHandler = (OnChainElementDownloadHandler)System.Delegate.Remove(chainElementDownloadHandler, value); }
    	}

    	/// <summary>Fires when an element required to validate the chain was not located.</summary>
    	[Description("Fires when an element required to validate the chain was not located.")]
    	public event OnChainElementNeededHandler OnChainElementNeeded {
    	// Same pattern; read by FireChainElementNeeded, which reads nothing back from the args.
    	add { chainElementNeededHandler = (OnChainElementNeededHandler)System.Delegate.Combine(chainElementNeededHandler, value); }
    	remove { chainElementNeededHandler = (OnChainElementNeededHandler)System.Delegate.Remove(chainElementNeededHandler, value); }
    	}

    	/// <summary>This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.</summary>
    	[Description("This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.")]
    	public event OnChainElementStoreHandler OnChainElementStore {
    	// Same pattern; read by FireChainElementStore, which copies the handler's URI back to the
    	// engine.
    	add { chainElementStoreHandler = (OnChainElementStoreHandler)System.Delegate.Combine(chainElementStoreHandler, value); }
    	remove { chainElementStoreHandler = (OnChainElementStoreHandler)System.Delegate.Remove(chainElementStoreHandler, value); }
    	}

    	/// <summary>Reports the completion of a certificate chain validation.</summary>
    	[Description("Reports the completion of a certificate chain validation.")]
    	public event OnChainValidatedHandler OnChainValidated {
    	// Same pattern; read by FireChainValidated, which only passes results in.
    	add { chainValidatedHandler = (OnChainValidatedHandler)System.Delegate.Combine(chainValidatedHandler, value); }
    	remove { chainValidatedHandler = (OnChainValidatedHandler)System.Delegate.Remove(chainValidatedHandler, value); }
    	}

    	/// <summary>This event is fired multiple times during chain validation to report various stages of the validation procedure.</summary>
    	[Description("This event is fired multiple times during chain validation to report various stages of the validation procedure.")]
    	public event OnChainValidationProgressHandler OnChainValidationProgress {
    	// Same pattern; read by FireChainValidationProgress, which copies Action back after the
    	// handler.
    	add { chainValidationProgressHandler = (OnChainValidationProgressHandler)System.Delegate.Combine(chainValidationProgressHandler, value); }
    	remove { chainValidationProgressHandler = (OnChainValidationProgressHandler)System.Delegate.Remove(chainValidationProgressHandler, value); }
    	}

    	/// <summary>This event is fired when the document has been loaded into memory.</summary>
    	[Description("This event is fired when the document has been loaded into memory.")]
    	public event OnDocumentLoadedHandler OnDocumentLoaded {
    	// Same pattern; read by FireDocumentLoaded, which copies Cancel back after the handler.
    	add { documentLoadedHandler = (OnDocumentLoadedHandler)System.Delegate.Combine(documentLoadedHandler, value); }
    	remove { documentLoadedHandler = (OnDocumentLoadedHandler)System.Delegate.Remove(documentLoadedHandler, value); }
    	}

    	/// <summary>Information about errors during signature verification.</summary>
    	[Description("Information about errors during signature verification.")]
    	public event OnErrorHandler OnError {
    	// Same pattern; besides FireError, every other Fire method calls this field directly when
    	// its own handler throws.
    	add { errorHandler = (OnErrorHandler)System.Delegate.Combine(errorHandler, value); }
    	remove { errorHandler = (OnErrorHandler)System.Delegate.Remove(errorHandler, value); }
    	}

    	/// <summary>This event notifies the application about an underlying control flow event.</summary>
    	[Description("This event notifies the application about an underlying control flow event.")]
    	public event OnNotificationHandler OnNotification {
    	// Same pattern; read by FireNotification with an event ID and parameter string.
    	add { notificationHandler = (OnNotificationHandler)System.Delegate.Combine(notificationHandler, value); }
    	remove { notificationHandler = (OnNotificationHandler)System.Delegate.Remove(notificationHandler, value); }
    	}

    	/// <summary>Marks the end of a reference validation.</summary>
    	[Description("Marks the end of a reference validation.")]
    	public event OnReferenceValidatedHandler OnReferenceValidated {
    	// Same pattern; read by FireReferenceValidated, which passes the digest result in.
    	add { referenceValidatedHandler = (OnReferenceValidatedHandler)System.Delegate.Combine(referenceValidatedHandler, value); }
    	remove { referenceValidatedHandler = (OnReferenceValidatedHandler)System.Delegate.Remove(referenceValidatedHandler, value); }
    	}

    	/// <summary>Asks the application to resolve a reference.</summary>
    	[Description("Asks the application to resolve a reference.")]
    	public event OnResolveReferenceHandler OnResolveReference {
    	// Same pattern; read by FireResolveReference with the reference index and URI.
    	add { resolveReferenceHandler = (OnResolveReferenceHandler)System.Delegate.Combine(resolveReferenceHandler, value); }
    	remove { resolveReferenceHandler = (OnResolveReferenceHandler)System.Delegate.Remove(resolveReferenceHandler, value); }
    	}

    	/// <summary>Signifies the start of signature validation.</summary>
    	[Description("Signifies the start of signature validation.")]
    	public event OnSignatureFoundHandler OnSignatureFound {
    	// Same pattern; read by FireSignatureFound, which copies both validation flags back.
    	add { signatureFoundHandler = (OnSignatureFoundHandler)System.Delegate.Combine(signatureFoundHandler, value); }
    	remove { signatureFoundHandler = (OnSignatureFoundHandler)System.Delegate.Remove(signatureFoundHandler, value); }
    	}

    	/// <summary>Reports the signature validation result.</summary>
    	[Description("Reports the signature validation result.")]
    	public event OnSignatureValidatedHandler OnSignatureValidated {
    	// Same pattern; read by FireSignatureValidated, which only passes results in.
    	add { signatureValidatedHandler = (OnSignatureValidatedHandler)System.Delegate.Combine(signatureValidatedHandler, value); }
    	remove { signatureValidatedHandler = (OnSignatureValidatedHandler)System.Delegate.Remove(signatureValidatedHandler, value); }
    	}

    	/// <summary>Signifies the start of a timestamp validation routine.</summary>
    	[Description("Signifies the start of a timestamp validation routine.")]
    	public event OnTimestampFoundHandler OnTimestampFound {
    	// Same pattern; read by FireTimestampFound, which copies both validation flags back.
    	add { timestampFoundHandler = (OnTimestampFoundHandler)System.Delegate.Combine(timestampFoundHandler, value); }
    	remove { timestampFoundHandler = (OnTimestampFoundHandler)System.Delegate.Remove(timestampFoundHandler, value); }
    	}

    	/// <summary>Reports the completion of the timestamp validation routine.</summary>
    	[Description("Reports the completion of the timestamp validation routine.")]
    	public event OnTimestampValidatedHandler OnTimestampValidated {
    	// Same pattern; read by FireTimestampValidated, which passes the timestamp time and three
    	// result codes.
    	add { timestampValidatedHandler = (OnTimestampValidatedHandler)System.Delegate.Combine(timestampValidatedHandler, value); }
    	remove { timestampValidatedHandler = (OnTimestampValidatedHandler)System.Delegate.Remove(timestampValidatedHandler, value); }
    	}

    	/// <summary>Fires when a remote TLS party requests a client certificate.</summary>
    	[Description("Fires when a remote TLS party requests a client certificate.")]
    	public event OnTLSCertNeededHandler OnTLSCertNeeded {
    	// Same pattern; read by FireTLSCertNeeded with the host and CA names.
    	add { tlsCertNeededHandler = (OnTLSCertNeededHandler)System.Delegate.Combine(tlsCertNeededHandler, value); }
    	remove { tlsCertNeededHandler = (OnTLSCertNeededHandler)System.Delegate.Remove(tlsCertNeededHandler, value); }
    	}

    	/// <summary>This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.</summary>
    	[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
    	public event OnTLSCertValidateHandler OnTLSCertValidate {
    	// Same pattern; read by FireTLSCertValidate, which copies Accept back.
    	add { tlsCertValidateHandler = (OnTLSCertValidateHandler)System.Delegate.Combine(tlsCertValidateHandler, value); }
    	remove { tlsCertValidateHandler = (OnTLSCertValidateHandler)System.Delegate.Remove(tlsCertValidateHandler, value); }
    	}

    	/// <summary>Fires when a TLS handshake with Host successfully completes.</summary>
    	[Description("Fires when a TLS handshake with Host successfully completes.")]
    	public event OnTLSEstablishedHandler OnTLSEstablished {
    	// Same pattern; read by FireTLSEstablished, which copies Abort back.
    	add { tlsEstablishedHandler = (OnTLSEstablishedHandler)System.Delegate.Combine(tlsEstablishedHandler, value); }
    	remove { tlsEstablishedHandler = (OnTLSEstablishedHandler)System.Delegate.Remove(tlsEstablishedHandler, value); }
    	}

    	/// <summary>Fires when a new TLS handshake is initiated, before the handshake commences.</summary>
    	[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
    	public event OnTLSHandshakeHandler OnTLSHandshake {
    	// Same pattern; read by FireTLSHandshake, which copies Abort back.
    	add { tlsHandshakeHandler = (OnTLSHandshakeHandler)System.Delegate.Combine(tlsHandshakeHandler, value); }
    	remove { tlsHandshakeHandler = (OnTLSHandshakeHandler)System.Delegate.Remove(tlsHandshakeHandler, value); }
    	}

    	/// <summary>Reports the graceful closure of a TLS connection.</summary>
    	[Description("Reports the graceful closure of a TLS connection.")]
    	public event OnTLSShutdownHandler OnTLSShutdown {
    	// Same pattern; read by FireTLSShutdown with the host only.
    	add { tlsShutdownHandler = (OnTLSShutdownHandler)System.Delegate.Combine(tlsShutdownHandler, value); }
    	remove { tlsShutdownHandler = (OnTLSShutdownHandler)System.Delegate.Remove(tlsShutdownHandler, value); }
    	}

    	/// <summary>
    	/// If set to a valid Control, all event calls are synchronized through it.
    	/// </summary>
    	[
    	Browsable(true),
    	Description("If set to a valid Control, all event calls are synchronized through it."),
    	DefaultValue(null)
    	]
    	public Control InvokeThrough {
    		// Each Fire method reads this when it fires, so a new value takes effect from the next
    		// event on.
    		get { return invoker; }
    		set { invoker = value; }
    	}

    	/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
    	[
    	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
    	Browsable(false),
    	Description("Gets or sets an object that can be used to synchronize access to this component."),
    	]
    	public object SyncRoot {
    		// Reads and writes through the engine's zp view; it does not change the syncObj field
    		// the Fire methods lock.
    		get { return ((zp)obj).O(); }
    		set { ((zp)obj).a(value); }
    	}

    	
    	/// <exclude/>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
    		// No args object is built unless a handler is attached. Charset comes from the
    		// engine's IP() overload, and the three values are passed through unchanged.
    		if (supercoreInterceptHandler != null) {
    			XadesverifierSupercoreInterceptEventArgs e = new XadesverifierSupercoreInterceptEventArgs();
    			e.Charset = obj.IP();
    			e._opId = opId;
    			e._id = id;
    			e._obj = sbbObj;

    			try {

    				// When the control needs invoking, BeginInvoke queues the handler on the
    				// control's thread. This thread holds syncObj and loops on zz.H(syncObj, 10)
    				// until IsCompleted. EndInvoke then rethrows any exception the handler raised,
    				// so the catch sees it. Otherwise the handler runs on the current thread.
    				if ((invoker != null) && (invoker.InvokeRequired)) {
    					lock(syncObj) {
    						IAsyncResult r = invoker.BeginInvoke(supercoreInterceptHandler, new object[]{this, e});
    						while (!r.IsCompleted) { zz.H(syncObj, 10); }
    						invoker.EndInvoke(r);
    					}
    				}
    				else
    				supercoreInterceptHandler(this, e);
    			}
    			catch (Exception __ex) {
    				// Handler exceptions never reach the caller of a Fire method. Each is wrapped
    				// in a zi with code -1 and a prefixed message, reported to the Error handler
    				// if one is attached, and then passed to obj.f. That Error call is made
    				// directly even when InvokeThrough is set.
    				zi __pinvokeex = new zi(__ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + __ex.Message);
    				if (errorHandler != null) {
    					XadesverifierErrorEventArgs __ee = new XadesverifierErrorEventArgs();
    					__ee._ErrorCode = __pinvokeex.p();
    					__ee._Description = __pinvokeex.W();
    					errorHandler(this, __ee);
    				}
    				obj.f(__pinvokeex);
    			}

    		}
    	}

    	/// <exclude/>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireChainElementDownload(int kind, string certRDN, string CACertRDN, string location, int[] action) {
    		// action must have at least one element; only action[0] is read into the args.
    		if (chainElementDownloadHandler != null) {
    			XadesverifierChainElementDownloadEventArgs e = new XadesverifierChainElementDownloadEventArgs();
    			e.Charset = obj.IP();
    			e._Kind = kind;
    			e._CertRDN = certRDN;
    			e._CACertRDN = CACertRDN;
    			e._Location = location;
    			// Seeds the handler's Action with the engine's value, so a handler that does not
    			// touch it leaves the engine's choice unchanged.
    			e._Action = action[0];

    			try {

    				if ((invoker != null) && (invoker.InvokeRequired)) {
    					lock(syncObj) {
    						IAsyncResult r = invoker.BeginInvoke(chainElementDownloadHandler, new object[]{this, e});
    						while (!r.IsCompleted) { zz.H(syncObj, 10); }
    						invoker.EndInvoke(r);
    					}
    				}
    				else
    				chainElementDownloadHandler(this, e);
    			}
    			catch (Exception __ex) {
    				// Same wrapping as in FireSupercoreIntercept, with this event's name in the
    				// message.
    				zi __pinvokeex = new zi(__ex, -1, "An unhandled error occurred in the ChainElementDownload event handler: " + __ex.Message);
    				if (errorHandler != null) {
    					XadesverifierErrorEventArgs __ee = new XadesverifierErrorEventArgs();
    					__ee._ErrorCode = __pinvokeex.p();
    					__ee._Description = __pinvokeex.W();
    					errorHandler(this, __ee);
    				}
    				obj.f(__pinvokeex);
    			}
    			// Runs after the try/catch, so even when the handler throws, the engine receives
    			// whatever Action held at that point, at worst the value passed in.
    			action[0] = e._Action;
    		}
    	}

    	/// <exclude/>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireChainElementNeeded(int kind, string certRDN, string CACertRDN) {
    		// Only the element kind and the two RDN strings go in; nothing is read back from the
    		// args after the handler.
    		if (chainElementNeededHandler != null) {
    			XadesverifierChainElementNeededEventArgs e = new XadesverifierChainElementNeededEventArgs();
    			e.Charset = obj.IP();
    			e._Kind = kind;
    			e._CertRDN = certRDN;
    			e._CACertRDN = CACertRDN;

    			try {

    				if ((invoker != null) && (invoker.InvokeRequired)) {
    					lock(syncObj) {
    						IAsyncResult r = invoker.BeginInvoke(chainElementNeededHandler, new object[]{this, e});
    						while (!r.IsCompleted) { zz.H(syncObj, 10); }
    						invoker.EndInvoke(r);
    					}
    				}
    				else
    				chainElementNeededHandler(this, e);
    			}
    			catch (Exception __ex) {
    				// Same wrapping as the other Fire methods, with this event's name in the
    				// message.
    				zi __pinvokeex = new zi(__ex, -1, "An unhandled error occurred in the ChainElementNeeded event handler: " + __ex.Message);
    				if (errorHandler != null) {
    					XadesverifierErrorEventArgs __ee = new XadesverifierErrorEventArgs();
    					__ee._ErrorCode = __pinvokeex.p();
    					__ee._Description = __pinvokeex.W();
    					errorHandler(this, __ee);
    				}
    				obj.f(__pinvokeex);
    			}

    		}
    	}

    	/// <exclude/>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireChainElementStore(int kind, byte[] body, string[] URI) {
    		// body goes in as the same array reference, and only URI[0] is used as an in/out
    		// value.
    		if (chainElementStoreHandler != null) {
    			XadesverifierChainElementStoreEventArgs e = new XadesverifierChainElementStoreEventArgs();
    			e.Charset = obj.IP();
    			e._Kind = kind;
    			e._Body = body;
    			// URI needs at least one element; reading URI[0] happens before the try, so an
    			// empty array throws out of this method to the engine.
    			e._URI = URI[0];

    			try {

    				if ((invoker != null) && (invoker.InvokeRequired)) {
    					lock(syncObj) {
    						IAsyncResult r = invoker.BeginInvoke(chainElementStoreHandler, new object[]{this, e});
    						while (!r.IsCompleted) { zz.H(syncObj, 10); }
    						invoker.EndInvoke(r);
    					}
    				}
    				else
    				chainElementStoreHandler(this, e);
    			}
    			catch (Exception __ex) {
    				// Same wrapping as the other Fire methods, with this event's name in the
    				// message.
    				zi __pinvokeex = new zi(__ex, -1, "An unhandled error occurred in the ChainElementStore event handler: " + __ex.Message);
    				if (errorHandler != null) {
    					XadesverifierErrorEventArgs __ee = new XadesverifierErrorEventArgs();
    					__ee._ErrorCode = __pinvokeex.p();
    					__ee._Description = __pinvokeex.W();
    					errorHandler(this, __ee);
    				}
    				obj.f(__pinvokeex);
    			}
    			// Written back after the try/catch, so the engine gets the handler's URI even when
    			// the handler threw after setting it.
    			URI[0] = e._URI;
    		}
    	}

    	/// <exclude/>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireChainValidated(int index, string subjectRDN, int validationResult, int validationDetails) {
    		// Index, subject RDN and the two integer results go in; nothing is copied back after
    		// the handler.
    		if (chainValidatedHandler != null) {
    			XadesverifierChainValidatedEventArgs e = new XadesverifierChainValidatedEventArgs();
    			e.Charset = obj.IP();
    			e._Index = index;
    			e._SubjectRDN = subjectRDN;
    			e._ValidationResult = validationResult;
    			e._ValidationDetails = validationDetails;

    			try {

    				if ((invoker != null) && (invoker.InvokeRequired)) {
    					lock(syncObj) {
    						IAsyncResult r = invoker.BeginInvoke(chainValidatedHandler, new object[]{this, e});
    						while (!r.IsCompleted) { zz.H(syncObj, 10); }
    						invoker.EndInvoke(r);
    					}
    				}
    				else
    				chainValidatedHandler(this, e);
    			}
    			catch (Exception __ex) {
    				// Same wrapping as the other Fire methods, with this event's name in the
    				// message.
    				zi __pinvokeex = new zi(__ex, -1, "An unhandled error occurred in the ChainValidated event handler: " + __ex.Message);
    				if (errorHandler != null) {
    					XadesverifierErrorEventArgs __ee = new XadesverifierErrorEventArgs();
    					__ee._ErrorCode = __pinvokeex.p();
    					__ee._Description = __pinvokeex.W();
    					errorHandler(this, __ee);
    				}
    				obj.f(__pinvokeex);
    			}

    		}
    	}

    	/// <exclude/>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireChainValidationProgress(string eventKind, string certRDN, string CACertRDN, int[] action) {
    		// eventKind is a string here, unlike the integer kind in the other chain events;
    		// action is the only in/out value.
    		if (chainValidationProgressHandler != null) {
    			XadesverifierChainValidationProgressEventArgs e = new XadesverifierChainValidationProgressEventArgs();
    			e.Charset = obj.IP();
    			e._EventKind = eventKind;
    			e._CertRDN = certRDN;
    			e._CACertRDN = CACertRDN;
    			// Seeded from action[0] so the handler sees the engine's current choice.
    			e._Action = action[0];

    			try {

    				if ((invoker != null) && (invoker.InvokeRequired)) {
    					lock(syncObj) {
    						IAsyncResult r = invoker.BeginInvoke(chainValidationProgressHandler, new object[]{this, e});
    						while (!r.IsCompleted) { zz.H(syncObj, 10); }
    						invoker.EndInvoke(r);
    					}
    				}
    				else
    				chainValidationProgressHandler(this, e);
    			}
    			catch (Exception __ex) {
    				// Same wrapping as the other Fire methods, with this event's name in the
    				// message.
    				zi __pinvokeex = new zi(__ex, -1, "An unhandled error occurred in the ChainValidationProgress event handler: " + __ex.Message);
    				if (errorHandler != null) {
    					XadesverifierErrorEventArgs __ee = new XadesverifierErrorEventArgs();
    					__ee._ErrorCode = __pinvokeex.p();
    					__ee._Description = __pinvokeex.W();
    					errorHandler(this, __ee);
    				}
    				obj.f(__pinvokeex);
    			}
    			// Copied back after the try/catch, so the engine sees the latest Action even after
    			// a handler failure.
    			action[0] = e._Action;
    		}
    	}

    	/// <exclude/>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireDocumentLoaded(bool[] cancel) {
    		// cancel is a one-element in/out array; only cancel[0] is used.
    		if (documentLoadedHandler != null) {
    			XadesverifierDocumentLoadedEventArgs e = new XadesverifierDocumentLoadedEventArgs();
    			e.Charset = obj.IP();
    			// Starts from the engine's value, so a handler that ignores Cancel keeps the
    			// engine's decision.
    			e._Cancel = cancel[0];

    			try {

    				if ((invoker != null) && (invoker.InvokeRequired)) {
    					lock(syncObj) {
    						IAsyncResult r = invoker.BeginInvoke(documentLoadedHandler, new object[]{this, e});
    						while (!r.IsCompleted) { zz.H(syncObj, 10); }
    						invoker.EndInvoke(r);
    					}
    				} else
    					documentLoadedHandler(this, e);
    			} catch (Exception __ex) {
    				// Same wrapping as the other Fire methods, with this event's name in the
    				// message.
    				zi __pinvokeex = new zi(__ex, -1, "An unhandled error occurred in the DocumentLoaded event handler: " + __ex.Message);
    				if (errorHandler != null) {
    					XadesverifierErrorEventArgs __ee = new XadesverifierErrorEventArgs();
    					__ee._ErrorCode = __pinvokeex.p();
    					__ee._Description = __pinvokeex.W();
    					errorHandler(this, __ee);
    				}
    				obj.f(__pinvokeex);
    			}
    			// Returned to the engine after the try/catch, whether or not the handler threw.
    			cancel[0] = e._Cancel;
    		}
    	}

    	/// <exclude/>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireError(int errorCode, string description) {
    		// Fires the same errorHandler field that the other Fire methods call on failure, but
    		// through the marshaling logic here.
    		if (errorHandler != null) {
    			XadesverifierErrorEventArgs e = new XadesverifierErrorEventArgs();
    			e.Charset = obj.IP();
    			e._ErrorCode = errorCode;
    			e._Description = description;

    			try {

    				if ((invoker != null) && (invoker.InvokeRequired)) {
    					lock(syncObj) {
    						IAsyncResult r = invoker.BeginInvoke(errorHandler, new object[]{this, e});
    						while (!r.IsCompleted) { zz.H(syncObj, 10); }
    						invoker.EndInvoke(r);
    					}
    				}
    				else
    				errorHandler(this, e);
    			}
    			catch (Exception __ex) {
    				// Unlike the other Fire methods, a failure here is not sent back to
    				// errorHandler, since that would call the handler that just threw; it goes
    				// only to obj.f.
    				zi __pinvokeex = new zi(__ex, -1, "An unhandled error occurred in the Error event handler: " + __ex.Message);
    				obj.f(__pinvokeex);
    			}

    		}
    	}

    	/// <exclude/>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireNotification(string eventID, string eventParam) {
    		// The event ID and parameter strings go in unchanged; nothing is read back.
    		if (notificationHandler != null) {
    			XadesverifierNotificationEventArgs e = new XadesverifierNotificationEventArgs();
    			e.Charset = obj.IP();
    			e._EventID = eventID;
    			e._EventParam = eventParam;

    			try {

    				if ((invoker != null) && (invoker.InvokeRequired)) {
    					lock(syncObj) {
    						IAsyncResult r = invoker.BeginInvoke(notificationHandler, new object[]{this, e});
    						while (!r.IsCompleted) { zz.H(syncObj, 10); }
    						invoker.EndInvoke(r);
    					}
    				}
    				else
    				notificationHandler(this, e);
    			}
    			catch (Exception __ex) {
    				// Same wrapping as the other Fire methods, with this event's name in the
    				// message.
    				zi __pinvokeex = new zi(__ex, -1, "An unhandled error occurred in the Notification event handler: " + __ex.Message);
    				if (errorHandler != null) {
    					XadesverifierErrorEventArgs __ee = new XadesverifierErrorEventArgs();
    					__ee._ErrorCode = __pinvokeex.p();
    					__ee._Description = __pinvokeex.W();
    					errorHandler(this, __ee);
    				}
    				obj.f(__pinvokeex);
    			}

    		}
    	}

    	/// <exclude/>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireReferenceValidated(int referenceIndex, string ID, string URI, string refType, bool digestValid) {
    		// Reference index, ID, URI, type and digest result go in; nothing is read back.
    		if (referenceValidatedHandler != null) {
    			XadesverifierReferenceValidatedEventArgs e = new XadesverifierReferenceValidatedEventArgs();
    			e.Charset = obj.IP();
    			e._ReferenceIndex = referenceIndex;
    			e._ID = ID;
    			e._URI = URI;
    			e._RefType = refType;
    			e._DigestValid = digestValid;

    			try {

    				if ((invoker != null) && (invoker.InvokeRequired)) {
    					lock(syncObj) {
    						IAsyncResult r = invoker.BeginInvoke(referenceValidatedHandler, new object[]{this, e});
    						while (!r.IsCompleted) { zz.H(syncObj, 10); }
    						invoker.EndInvoke(r);
    					}
    				}
    				else
    				referenceValidatedHandler(this, e);
    			}
    			catch (Exception __ex) {
    				// Same wrapping as the other Fire methods, with this event's name in the
    				// message.
    				zi __pinvokeex = new zi(__ex, -1, "An unhandled error occurred in the ReferenceValidated event handler: " + __ex.Message);
    				if (errorHandler != null) {
    					XadesverifierErrorEventArgs __ee = new XadesverifierErrorEventArgs();
    					__ee._ErrorCode = __pinvokeex.p();
    					__ee._Description = __pinvokeex.W();
    					errorHandler(this, __ee);
    				}
    				obj.f(__pinvokeex);
    			}

    		}
    	}

    	/// <exclude/>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireResolveReference(int referenceIndex, string URI) {
    		// Only the reference index and URI go in, and nothing is read back from the args here
    		// after the handler returns.
    		if (resolveReferenceHandler != null) {
    			XadesverifierResolveReferenceEventArgs e = new XadesverifierResolveReferenceEventArgs();
    			e.Charset = obj.IP();
    			e._ReferenceIndex = referenceIndex;
    			e._URI = URI;

    			try {

    				if ((invoker != null) && (invoker.InvokeRequired)) {
    					lock(syncObj) {
    						IAsyncResult r = invoker.BeginInvoke(resolveReferenceHandler, new object[]{this, e});
    						while (!r.IsCompleted) { zz.H(syncObj, 10); }
    						invoker.EndInvoke(r);
    					}
    				}
    				else
    				resolveReferenceHandler(this, e);
    			}
    			catch (Exception __ex) {
    				// Same wrapping as the other Fire methods, with this event's name in the
    				// message.
    				zi __pinvokeex = new zi(__ex, -1, "An unhandled error occurred in the ResolveReference event handler: " + __ex.Message);
    				if (errorHandler != null) {
    					XadesverifierErrorEventArgs __ee = new XadesverifierErrorEventArgs();
    					__ee._ErrorCode = __pinvokeex.p();
    					__ee._Description = __pinvokeex.W();
    					errorHandler(this, __ee);
    				}
    				obj.f(__pinvokeex);
    			}

    		}
    	}

    	/// <exclude/>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireSignatureFound(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain) {
    		// validateSignature and validateChain are one-element in/out arrays; serialNumber and
    		// subjectKeyID are passed as the same array references.
    		if (signatureFoundHandler != null) {
    			XadesverifierSignatureFoundEventArgs e = new XadesverifierSignatureFoundEventArgs();
    			e.Charset = obj.IP();
    			e._Index = index;
    			e._IssuerRDN = issuerRDN;
    			e._SerialNumber = serialNumber;
    			e._SubjectKeyID = subjectKeyID;
    			e._CertFound = certFound;
    			// Both flags start from the engine's values, so a handler may change either, both
    			// or neither.
    			e._ValidateSignature = validateSignature[0];
    			e._ValidateChain = validateChain[0];

    			try {

    				if ((invoker != null) && (invoker.InvokeRequired)) {
    					lock(syncObj) {
    						IAsyncResult r = invoker.BeginInvoke(signatureFoundHandler, new object[]{this, e});
    						while (!r.IsCompleted) { zz.H(syncObj, 10); }
    						invoker.EndInvoke(r);
    					}
    				} else
    					signatureFoundHandler(this, e);
    			} catch (Exception __ex) {
    				// Same wrapping as the other Fire methods, with this event's name in the
    				// message.
    				zi __pinvokeex = new zi(__ex, -1, "An unhandled error occurred in the SignatureFound event handler: " + __ex.Message);
    				if (errorHandler != null) {
    					XadesverifierErrorEventArgs __ee = new XadesverifierErrorEventArgs();
    					__ee._ErrorCode = __pinvokeex.p();
    					__ee._Description = __pinvokeex.W();
    					errorHandler(this, __ee);
    				}
    				obj.f(__pinvokeex);
    			}
    			// Both flags are returned after the try/catch, so a handler that sets one and then
    			// throws still has that change applied.
    			validateSignature[0] = e._ValidateSignature;
    			validateChain[0] = e._ValidateChain;
    		}
    	}

    	/// <exclude/>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireSignatureValidated(int sigIndex, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult) {
    		// Signer identity and the integer result go in; nothing is copied back.
    		if (signatureValidatedHandler != null) {
    			XadesverifierSignatureValidatedEventArgs e = new XadesverifierSignatureValidatedEventArgs();
    			e.Charset = obj.IP();
    			e._SigIndex = sigIndex;
    			e._IssuerRDN = issuerRDN;
    			e._SerialNumber = serialNumber;
    			e._SubjectKeyID = subjectKeyID;
    			e._ValidationResult = validationResult;

    			try {

    				if ((invoker != null) && (invoker.InvokeRequired)) {
    					lock(syncObj) {
    						IAsyncResult r = invoker.BeginInvoke(signatureValidatedHandler, new object[]{this, e});
    						while (!r.IsCompleted) { zz.H(syncObj, 10); }
    						invoker.EndInvoke(r);
    					}
    				}
    				else
    				signatureValidatedHandler(this, e);
    			}
    			catch (Exception __ex) {
    				// Same wrapping as the other Fire methods, with this event's name in the
    				// message.
    				zi __pinvokeex = new zi(__ex, -1, "An unhandled error occurred in the SignatureValidated event handler: " + __ex.Message);
    				if (errorHandler != null) {
    					XadesverifierErrorEventArgs __ee = new XadesverifierErrorEventArgs();
    					__ee._ErrorCode = __pinvokeex.p();
    					__ee._Description = __pinvokeex.W();
    					errorHandler(this, __ee);
    				}
    				obj.f(__pinvokeex);
    			}

    		}
    	}

    	/// <exclude/>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireTimestampFound(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain) {
    		// Mirrors FireSignatureFound for timestamps: validateTimestamp and validateChain are
    		// one-element in/out arrays.
    		if (timestampFoundHandler != null) {
    			XadesverifierTimestampFoundEventArgs e = new XadesverifierTimestampFoundEventArgs();
    			e.Charset = obj.IP();
    			e._Index = index;
    			e._IssuerRDN = issuerRDN;
    			e._SerialNumber = serialNumber;
    			e._SubjectKeyID = subjectKeyID;
    			e._CertFound = certFound;
    			// Seeded from the engine's values, as in FireSignatureFound.
    			e._ValidateTimestamp = validateTimestamp[0];
    			e._ValidateChain = validateChain[0];

    			try {

    				if ((invoker != null) && (invoker.InvokeRequired)) {
    					lock(syncObj) {
    						IAsyncResult r = invoker.BeginInvoke(timestampFoundHandler, new object[]{this, e});
    						while (!r.IsCompleted) { zz.H(syncObj, 10); }
    						invoker.EndInvoke(r);
    					}
    				} else
    					timestampFoundHandler(this, e);
    			} catch (Exception __ex) {
    				// Same wrapping as the other Fire methods, with this event's name in the
    				// message.
    				zi __pinvokeex = new zi(__ex, -1, "An unhandled error occurred in the TimestampFound event handler: " + __ex.Message);
    				if (errorHandler != null) {
    					XadesverifierErrorEventArgs __ee = new XadesverifierErrorEventArgs();
    					__ee._ErrorCode = __pinvokeex.p();
    					__ee._Description = __pinvokeex.W();
    					errorHandler(this, __ee);
    				}
    				obj.f(__pinvokeex);
    			}
    			// Both flags are returned after the try/catch, regardless of handler failure.
    			validateTimestamp[0] = e._ValidateTimestamp;
    			validateChain[0] = e._ValidateChain;
    		}
    	}

    	/// <exclude/>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireTimestampValidated(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails) {
    		// time is passed as a string exactly as received, together with the timestamp and
    		// chain result codes.
    		if (timestampValidatedHandler != null) {
    			XadesverifierTimestampValidatedEventArgs e = new XadesverifierTimestampValidatedEventArgs();
    			e.Charset = obj.IP();
    			e._Index = index;
    			e._IssuerRDN = issuerRDN;
    			e._SerialNumber = serialNumber;
    			e._SubjectKeyID = subjectKeyID;
    			e._Time = time;
    			e._ValidationResult = validationResult;
    			e._ChainValidationResult = chainValidationResult;
    			e._ChainValidationDetails = chainValidationDetails;

    			try {

    				if ((invoker != null) && (invoker.InvokeRequired)) {
    					lock(syncObj) {
    						IAsyncResult r = invoker.BeginInvoke(timestampValidatedHandler, new object[]{this, e});
    						while (!r.IsCompleted) { zz.H(syncObj, 10); }
    						invoker.EndInvoke(r);
    					}
    				}
    				else
    				timestampValidatedHandler(this, e);
    			}
    			catch (Exception __ex) {
    				// Same wrapping as the other Fire methods, with this event's name in the
    				// message.
    				zi __pinvokeex = new zi(__ex, -1, "An unhandled error occurred in the TimestampValidated event handler: " + __ex.Message);
    				if (errorHandler != null) {
    					XadesverifierErrorEventArgs __ee = new XadesverifierErrorEventArgs();
    					__ee._ErrorCode = __pinvokeex.p();
    					__ee._Description = __pinvokeex.W();
    					errorHandler(this, __ee);
    				}
    				obj.f(__pinvokeex);
    			}

    		}
    	}

    	/// <exclude/>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireTLSCertNeeded(string host, string CANames) {
    		// Host and CA name string go in; nothing is read back from the args.
    		if (tlsCertNeededHandler != null) {
    			XadesverifierTLSCertNeededEventArgs e = new XadesverifierTLSCertNeededEventArgs();
    			e.Charset = obj.IP();
    			e._Host = host;
    			e._CANames = CANames;

    			try {

    				if ((invoker != null) && (invoker.InvokeRequired)) {
    					lock(syncObj) {
    						IAsyncResult r = invoker.BeginInvoke(tlsCertNeededHandler, new object[]{this, e});
    						while (!r.IsCompleted) { zz.H(syncObj, 10); }
    						invoker.EndInvoke(r);
    					}
    				}
    				else
    				tlsCertNeededHandler(this, e);
    			}
    			catch (Exception __ex) {
    				// Same wrapping as the other Fire methods, with this event's name in the
    				// message.
    				zi __pinvokeex = new zi(__ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + __ex.Message);
    				if (errorHandler != null) {
    					XadesverifierErrorEventArgs __ee = new XadesverifierErrorEventArgs();
    					__ee._ErrorCode = __pinvokeex.p();
    					__ee._Description = __pinvokeex.W();
    					errorHandler(this, __ee);
    				}
    				obj.f(__pinvokeex);
    			}

    		}
    	}

    	/// <exclude/>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
    		// accept is a one-element in/out array; only accept[0] is used.
    		if (tlsCertValidateHandler != null) {
    			XadesverifierTLSCertValidateEventArgs e = new XadesverifierTLSCertValidateEventArgs();
    			e.Charset = obj.IP();
    			e._ServerHost = serverHost;
    			e._ServerIP = serverIP;
    			// Starts from the engine's verdict, so a handler that does not set Accept leaves
    			// it as the engine decided.
    			e._Accept = accept[0];

    			try {

    				if ((invoker != null) && (invoker.InvokeRequired)) {
    					lock(syncObj) {
    						IAsyncResult r = invoker.BeginInvoke(tlsCertValidateHandler, new object[]{this, e});
    						while (!r.IsCompleted) { zz.H(syncObj, 10); }
    						invoker.EndInvoke(r);
    					}
    				} else
    					tlsCertValidateHandler(this, e);
    			} catch (Exception __ex) {
    				// Same wrapping as the other Fire methods, with this event's name in the
    				// message.
    				zi __pinvokeex = new zi(__ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + __ex.Message);
    				if (errorHandler != null) {
    					XadesverifierErrorEventArgs __ee = new XadesverifierErrorEventArgs();
    					__ee._ErrorCode = __pinvokeex.p();
    					__ee._Description = __pinvokeex.W();
    					errorHandler(this, __ee);
    				}
    				obj.f(__pinvokeex);
    			}
    			// Returned after the try/catch, so the engine receives the handler's last Accept
    			// value even if it threw.
    			accept[0] = e._Accept;
    		}
    	}

    	/// <exclude/>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
    		// abort is a one-element in/out array; connectionId is passed as the same array
    		// reference.
    		if (tlsEstablishedHandler != null) {
    			XadesverifierTLSEstablishedEventArgs e = new XadesverifierTLSEstablishedEventArgs();
    			e.Charset = obj.IP();
    			e._Host = host;
    			e._Version = version;
    			e._Ciphersuite = ciphersuite;
    			e._ConnectionId = connectionId;
    			// Seeded from abort[0], so an untouched handler keeps the engine's value.
    			e._Abort = abort[0];

    			try {

    				if ((invoker != null) && (invoker.InvokeRequired)) {
    					lock(syncObj) {
    						IAsyncResult r = invoker.BeginInvoke(tlsEstablishedHandler, new object[]{this, e});
    						while (!r.IsCompleted) { zz.H(syncObj, 10); }
    						invoker.EndInvoke(r);
    					}
    				} else
    					tlsEstablishedHandler(this, e);
    			} catch (Exception __ex) {
    				// Same wrapping as the other Fire methods, with this event's name in the
    				// message.
    				zi __pinvokeex = new zi(__ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + __ex.Message);
    				if (errorHandler != null) {
    					XadesverifierErrorEventArgs __ee = new XadesverifierErrorEventArgs();
    					__ee._ErrorCode = __pinvokeex.p();
    					__ee._Description = __pinvokeex.W();
    					errorHandler(this, __ee);
    				}
    				obj.f(__pinvokeex);
    			}
    			// Written back after the try/catch, including after a handler failure.
    			abort[0] = e._Abort;
    		}
    	}

    	/// <exclude/>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireTLSHandshake(string host, bool[] abort) {
    		// abort works as in FireTLSEstablished; only the host goes in besides it.
    		if (tlsHandshakeHandler != null) {
    			XadesverifierTLSHandshakeEventArgs e = new XadesverifierTLSHandshakeEventArgs();
    			e.Charset = obj.IP();
    			e._Host = host;
    			e._Abort = abort[0];

    			try {

    				if ((invoker != null) && (invoker.InvokeRequired)) {
    					lock(syncObj) {
    						IAsyncResult r = invoker.BeginInvoke(tlsHandshakeHandler, new object[]{this, e});
    						while (!r.IsCompleted) { zz.H(syncObj, 10); }
    						invoker.EndInvoke(r);
    					}
    				} else
    					tlsHandshakeHandler(this, e);
    			} catch (Exception __ex) {
    				// Same wrapping as the other Fire methods, with this event's name in the
    				// message.
    				zi __pinvokeex = new zi(__ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + __ex.Message);
    				if (errorHandler != null) {
    					XadesverifierErrorEventArgs __ee = new XadesverifierErrorEventArgs();
    					__ee._ErrorCode = __pinvokeex.p();
    					__ee._Description = __pinvokeex.W();
    					errorHandler(this, __ee);
    				}
    				obj.f(__pinvokeex);
    			}
    			// Written back after the try/catch, including after a handler failure.
    			abort[0] = e._Abort;
    		}
    	}

    	/// <exclude/>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	public void FireTLSShutdown(string host) {
    		// Host only; nothing is read back.
    		if (tlsShutdownHandler != null) {
    			XadesverifierTLSShutdownEventArgs e = new XadesverifierTLSShutdownEventArgs();
    			e.Charset = obj.IP();
    			e._Host = host;

    			try {

    				if ((invoker != null) && (invoker.InvokeRequired)) {
    					lock(syncObj) {
    						IAsyncResult r = invoker.BeginInvoke(tlsShutdownHandler, new object[]{this, e});
    						while (!r.IsCompleted) { zz.H(syncObj, 10); }
    						invoker.EndInvoke(r);
    					}
    				}
    				else
    				tlsShutdownHandler(this, e);
    			}
    			catch (Exception __ex) {
    				// Same wrapping as the other Fire methods, with this event's name in the
    				// message.
    				zi __pinvokeex = new zi(__ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + __ex.Message);
    				if (errorHandler != null) {
    					XadesverifierErrorEventArgs __ee = new XadesverifierErrorEventArgs();
    					__ee._ErrorCode = __pinvokeex.p();
    					__ee._Description = __pinvokeex.W();
    					errorHandler(this, __ee);
    				}
    				obj.f(__pinvokeex);
    			}
    		}
    	}

    	/// <summary>The certificates that must be rejected as trust anchors.</summary>
    	[Description("The certificates that must be rejected as trust anchors."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("XAdESVerifier"), Browsable(false)]
    	public CertificateList BlockedCertificates {
    	get {
    		// A new wrapper is made on each read, and a null engine list gives null. Across these
    		// list properties, the second wrapper argument is false for properties with a setter
    		// and true for get-only ones. A zi becomes a SecureBlackboxException.
    		try { QnT __val = obj.iP(); return __val != null ? new CertificateList(__val, false, 0) : null; } catch (zi e) { throw new SecureBlackboxException(e); }
    	}
    	// Passes the wrapper's underlying object to the engine; assigning null passes null.
    	set { try { obj.QG((QnT)(value != null ? value.GetUnderlyingObject() : null)); } catch (zi e) { throw new SecureBlackboxException(e); } }
    	}
    	
    	/// <summary>A collection of certificates included in the electronic signature.</summary>
    	[Description("A collection of certificates included in the electronic signature."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("XAdESVerifier"), Browsable(false)]
    	public CertificateList Certificates {
    	get {
    		// Get-only, so the wrapper is created with true as its second argument, matching the
    		// other read-only lists.
    		try { QnT __val = obj.ih(); return __val != null ? new CertificateList(__val, true, 0) : null; } catch (zi e) { throw new SecureBlackboxException(e); }
    	}
    	}
    	
    	/// <summary>A collection of certificate revocation lists embedded into the signature by the signer.</summary>
    	[Description("A collection of certificate revocation lists embedded into the signature by the signer."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("XAdESVerifier"), Browsable(false)]
    	public CRLList CRLs {
    	get {
    		// Same read-only wrapping as Certificates, using the CRL list type.
    		try { Qnv __val = obj.ik(); return __val != null ? new CRLList(__val, true, 0) : null; } catch (zi e) { throw new SecureBlackboxException(e); }
    	}
    	}
    	
    	/// <summary>Additional certificates for chain validation.</summary>
    	[Description("Additional certificates for chain validation."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("XAdESVerifier"), Browsable(false)]
    	public CertificateList KnownCertificates {
    	get {
    		// Settable list, so the wrapper gets false; read and write use the ii and QO engine
    		// calls.
    		try { QnT __val = obj.ii(); return __val != null ? new CertificateList(__val, false, 0) : null; } catch (zi e) { throw new SecureBlackboxException(e); }
    	}
    	// Null clears by passing null; otherwise the wrapper's underlying list is handed over.
    	set { try { obj.QO((QnT)(value != null ? value.GetUnderlyingObject() : null)); } catch (zi e) { throw new SecureBlackboxException(e); } }
    	}
    	
    	/// <summary>Additional CRLs for chain validation.</summary>
    	[Description("Additional CRLs for chain validation."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("XAdESVerifier"), Browsable(false)]
    	public CRLList KnownCRLs {
    	get {
    		// Settable CRL list, wrapped with false.
    		try { Qnv __val = obj.iV(); return __val != null ? new CRLList(__val, false, 0) : null; } catch (zi e) { throw new SecureBlackboxException(e); }
    	}
    	// Same null handling as the other list setters.
    	set { try { obj.Qw((Qnv)(value != null ? value.GetUnderlyingObject() : null)); } catch (zi e) { throw new SecureBlackboxException(e); } }
    	}
    	
    	/// <summary>Additional OCSP responses for chain validation.</summary>
    	[Description("Additional OCSP responses for chain validation."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("XAdESVerifier"), Browsable(false)]
    	public OCSPResponseList KnownOCSPs {
    	get {
    		// Settable OCSP list, wrapped with false.
    		try { QnH __val = obj.iR(); return __val != null ? new OCSPResponseList(__val, false, 0) : null; } catch (zi e) { throw new SecureBlackboxException(e); }
    	}
    	// Same null handling as the other list setters.
    	set { try { obj.Qr((QnH)(value != null ? value.GetUnderlyingObject() : null)); } catch (zi e) { throw new SecureBlackboxException(e); } }
    	}
    	
    	/// <summary>A collection of OCSP responses embedded into the signature.</summary>
    	[Description("A collection of OCSP responses embedded into the signature."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("XAdESVerifier"), Browsable(false)]
    	public OCSPResponseList OCSPs {
    	get {
    		// Get-only OCSP list, wrapped with true.
    		try { QnH __val = obj.@in(); return __val != null ? new OCSPResponseList(__val, true, 0) : null; } catch (zi e) { throw new SecureBlackboxException(e); }
    	}
    	}
    	
    	/// <summary>The proxy server settings.</summary>
    	[Description("The proxy server settings."), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("XAdESVerifier"), Browsable(true)]
    	public ProxySettings Proxy
    	{
    	get {
    		// Settings wrappers take only the engine object; errors here become
    		// SecureBlackboxXadesverifierException rather than the SecureBlackboxException used by
    		// the list properties.
    		try { Dv __val = obj.im(); return __val != null ? new ProxySettings(__val) : null; } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); }
    	}
    	}
    	/// <summary>
    	/// Returning false keeps the designer from writing Proxy into generated code, despite its
    	/// Content serialization visibility.
    	/// </summary>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	private bool ShouldSerializeProxy() { return false; }
    	
    	/// <summary>References covered by the signature.</summary>
    	[Description("References covered by the signature."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("XAdESVerifier"), Browsable(false)]
    	public XMLReferenceList References {
    	get {
    		// Read through the engine's xn view; get-only, so wrapped with true.
    		try { QGc __val = ((xn)obj).d(); return __val != null ? new XMLReferenceList(__val, true, 0) : null; } catch (zi e) { throw new SecureBlackboxException(e); }
    	}
    	}
    	
    	/// <summary>All signatures found in the XML document.</summary>
    	[Description("All signatures found in the XML document."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("XAdESVerifier"), Browsable(false)]
    	public XAdESSignatureList Signatures {
    	get {
    		// Get-only signature list wrapped with true; a null engine result gives null.
    		try { QcO __val = obj.YY(); return __val != null ? new XAdESSignatureList(__val, true, 0) : null; } catch (zi e) { throw new SecureBlackboxException(e); }
    	}
    	}
    	
    	/// <summary>Manages network connection settings.</summary>
    	[Description("Manages network connection settings."), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("XAdESVerifier"), Browsable(true)]
    	public SocketSettings SocketSettings
    	{
    	get {
    		// Same settings wrapping and exception type as Proxy.
    		try { Db __val = obj.iB(); return __val != null ? new SocketSettings(__val) : null; } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); }
    	}
    	}
    	/// <summary>
    	/// Keeps the designer from serializing SocketSettings.
    	/// </summary>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	private bool ShouldSerializeSocketSettings() { return false; }
    	
    	/// <summary>Contains a collection of timestamps for the processed document.</summary>
    	[Description("Contains a collection of timestamps for the processed document."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("XAdESVerifier"), Browsable(false)]
    	public TimestampInfoList Timestamps {
    	get {
    		// Get-only, wrapped with true; the engine's list type is named @in.
    		try { @in __val = obj.iE(); return __val != null ? new TimestampInfoList(__val, true, 0) : null; } catch (zi e) { throw new SecureBlackboxException(e); }
    	}
    	}
    	
    	/// <summary>The TLS client certificate chain.</summary>
    	[Description("The TLS client certificate chain."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("XAdESVerifier"), Browsable(false)]
    	public CertificateList TLSClientChain {
    	get {
    		// Settable, wrapped with false.
    		try { QnT __val = obj.@is(); return __val != null ? new CertificateList(__val, false, 0) : null; } catch (zi e) { throw new SecureBlackboxException(e); }
    	}
    	// Same null handling as the other list setters.
    	set { try { obj.QK((QnT)(value != null ? value.GetUnderlyingObject() : null)); } catch (zi e) { throw new SecureBlackboxException(e); } }
    	}
    	
    	/// <summary>The TLS server's certificate chain.</summary>
    	[Description("The TLS server's certificate chain."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("XAdESVerifier"), Browsable(false)]
    	public CertificateList TLSServerChain {
    	get {
    		// Get-only server chain, wrapped with true.
    		try { QnT __val = obj.iQ(); return __val != null ? new CertificateList(__val, true, 0) : null; } catch (zi e) { throw new SecureBlackboxException(e); }
    	}
    	}
    	
    	/// <summary>Manages TLS layer settings.</summary>
    	[Description("Manages TLS layer settings."), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("XAdESVerifier"), Browsable(true)]
    	public TLSSettings TLSSettings
    	{
    	get {
    		// Same settings wrapping and exception type as Proxy.
    		try { zQ __val = obj.iC(); return __val != null ? new TLSSettings(__val) : null; } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); }
    	}
    	}
    	/// <summary>
    	/// Keeps the designer from serializing TLSSettings.
    	/// </summary>
    	[EditorBrowsable(EditorBrowsableState.Never)]
    	private bool ShouldSerializeTLSSettings() { return false; }
    	
    	/// <summary>A list of trusted certificates for chain validation.</summary>
    	[Description("A list of trusted certificates for chain validation."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("XAdESVerifier"), Browsable(false)]
    	public CertificateList TrustedCertificates {
    	get {
    		// Settable, wrapped with false; read and written through @if and Qn.
    		try { QnT __val = obj.@if(); return __val != null ? new CertificateList(__val, false, 0) : null; } catch (zi e) { throw new SecureBlackboxException(e); }
    	}
    	// Same null handling as the other list setters.
    	set { try { obj.Qn((QnT)(value != null ? value.GetUnderlyingObject() : null)); } catch (zi e) { throw new SecureBlackboxException(e); } }
    	}

    	/// <summary>Specifies namespaces for the XPath expression.</summary>
    	[Description("Specifies namespaces for the XPath expression."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("XAdESVerifier"), Browsable(false)]
    	public XMLNamespaceList XPathNamespaces {
    	get {
    		// Getter and setter use two overloads of the engine's S, one with no argument and one
    		// taking the list.
    		try { QGU __val = obj.S(); return __val != null ? new XMLNamespaceList(__val, false, 0) : null; } catch (zi e) { throw new SecureBlackboxException(e); }
    	}
    	// Same null handling as the other list setters.
    	set { try { obj.S((QGU)(value != null ? value.GetUnderlyingObject() : null)); } catch (zi e) { throw new SecureBlackboxException(e); } }
    	}
    	
    	/// <summary>The cumulative validity of all signatures.</summary>
    	[Description("The cumulative validity of all signatures."), DefaultValue(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("XAdESVerifier"), ReadOnly(true), Browsable(false)]
    	public bool AllSignaturesValid {
    	// Read-only; any zi becomes SecureBlackboxXadesverifierException, as in all the scalar
    	// properties below.
    	get { try { return obj.iu(); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }

    	}

    	/// <summary>Specifies whether component should validate any present signatures when the document is opened.</summary>
    	[Description("Specifies whether component should validate any present signatures when the document is opened."), Browsable(true), DefaultValue(true), Category("XAdESVerifier")]
    	public bool AutoValidateSignatures {
    	// The constructor already wrote true through the same Qp setter, matching
    	// DefaultValue(true).
    	get { try { return obj.iL(); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }
    	set { try { obj.Qp(value); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }
    	}


    	/// <summary>Use this property to pass the external data to component in the byte array form.</summary>
    	[Description("Use this property to pass the external data to component in the byte array form."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("XAdESVerifier"), Browsable(false)]
    	public byte[] DataBytes {
    	// Returns the engine's array as it comes back from R().
    	get {
    		try { return obj.R(); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); }
    	}
    	// The setter clones the array before handing it over, so later edits to the caller's array
    	// do not reach the engine; null passes through as null.
    	set { try { obj.Iw((byte[]) ((value == null) ? null : value.Clone())); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }

    	}

    	/// <summary>A file containing the external data covered by a detached signature.</summary>
    	[Description("A file containing the external data covered by a detached signature."), DefaultValue(""), Category("XAdESVerifier"), Browsable(true)]
    	public string DataFile {
    	// The constructor set this to an empty string through Ih.
    	get { try { return obj.n(); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }
    	set { try { obj.Ih(value); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }

    	}

    	/// <summary>Standalone data covered by the signature.</summary>
    	[Description("Standalone data covered by the signature."), DefaultValue(null), Category("XAdESVerifier"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
    	public System.IO.Stream DataStream {
    	// Stream passed through both ways.
    	get { try { return obj.E(); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }
    	set { try { obj.Is(value); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }

    	}

    	/// <summary>Specifies the external data type.</summary>
    	[Description("Specifies the external data type."), DefaultValue(XadesverifierDataTypes.cxdtXML), Browsable(true), Category("XAdESVerifier")]
    	public XadesverifierDataTypes DataType {
    	// The engine stores an int; this casts it to and from the enum. The constructor wrote 0.
    	get { try { return (XadesverifierDataTypes) obj.H(); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }
    	set { try { obj.Ie((int) value); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }

    	}

    	/// <summary>Specifies a detached data resource URI.</summary>
    	[Description("Specifies a detached data resource URI."), DefaultValue(""), Category("XAdESVerifier"), Browsable(true)]
    	public string DataURI {
    	// The setter is the string overload of IP; the no-argument IP() read by the Fire methods
    	// as Charset is a different call.
    	get { try { return obj.YO(); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }
    	set { try { obj.IP(value); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }

    	}

    	/// <summary>Specifies XML encoding.</summary>
    	[Description("Specifies XML encoding."), DefaultValue(""), Browsable(true), Category("XAdESVerifier")]
    	public string Encoding {
    	// Read through the xn view and written through the string overload of R; the constructor
    	// wrote an empty string.
    	get { try { return ((xn)obj).E(); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }
    	set { try { obj.R(value); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }

    	}

    	/// <summary>Reserved.</summary>
    	[Description("Reserved."), DefaultValue(false), Browsable(true), Category("XAdESVerifier")]
    	public bool FIPSMode {
    	// Read through the zp view and written through the bool overload of d; the constructor
    	// wrote false.
    	get { try { return ((zp)obj).d(); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }
    	set { try { obj.d(value); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }

    	}

    	/// <summary>Makes the component tolerant to chain validation errors.</summary>
    	[Description("Makes the component tolerant to chain validation errors."), DefaultValue(false), Browsable(true), Category("XAdESVerifier")]
    	public bool IgnoreChainValidationErrors {
    	// The constructor wrote false through QT.
    	get { try { return obj.iO(); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }
    	set { try { obj.QT(value); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }

    	}

    	/// <summary>Use this property to pass the input to component in the byte array form.</summary>
    	[Description("Use this property to pass the input to component in the byte array form."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("XAdESVerifier"), Browsable(false)]
    	public byte[] InputBytes {
    	get {
    		// Read through the xr view.
    		try { return ((xr)obj).O(); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); }
    	}
    	// The setter clones the input array, as DataBytes does.
    	set { try { obj.x((byte[]) ((value == null) ? null : value.Clone())); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }

    	}

    	/// <summary>A path to the signed XML file.</summary>
    	[Description("A path to the signed XML file."), DefaultValue(""), Category("XAdESVerifier"), Browsable(true)]
    	public string InputFile {
    	// Read through the xr view; the constructor wrote an empty string through b.
    	get { try { return ((xr)obj).C(); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }
    	set { try { obj.b(value); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }

    	}

    	/// <summary>A stream containing the signed document.</summary>
    	[Description("A stream containing the signed document."), DefaultValue(null), Category("XAdESVerifier"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
    	public System.IO.Stream InputStream {
    	// Stream passed through both ways.
    	get { try { return obj.Q(); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }
    	set { try { obj.i(value); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }

    	}

    	/// <summary>Switches the component to the offline mode.</summary>
    	[Description("Switches the component to the offline mode."), DefaultValue(false), Browsable(true), Category("XAdESVerifier")]
    	public bool OfflineMode {
    	// The constructor wrote false through Qc.
    	get { try { return obj.iw(); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }
    	set { try { obj.Qc(value); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }

    	}

    	/// <summary>Use this property to read the output the component object has produced.</summary>
    	[Description("Use this property to read the output the component object has produced."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("XAdESVerifier"), Browsable(false), ReadOnly(true)]
    	public byte[] OutputBytes {
    	get {
    		// Read-only, returned as the xr view's E() gives it.
    		try { return ((xr)obj).E(); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); }
    	}

    	}

    	/// <summary>The file where the modified signed document will be saved.</summary>
    	[Description("The file where the modified signed document will be saved."), DefaultValue(""), Browsable(true), Category("XAdESVerifier")]
    	public string OutputFile {
    	// The constructor wrote an empty string through Qy.
    	get { try { return obj.a(); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }
    	set { try { obj.Qy(value); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }

    	}

    	/// <summary>A stream where to save the modified signed document.</summary>
    	[Description("A stream where to save the modified signed document."), DefaultValue(null), Category("XAdESVerifier"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
    	public System.IO.Stream OutputStream {
    	// Read through the xr view, written through QQ.
    	get { try { return ((xr)obj).x(); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }
    	set { try { obj.QQ(value); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }

    	}

    	/// <summary>Specifies a pre-defined profile to apply when creating the signature.</summary>
    	[Description("Specifies a pre-defined profile to apply when creating the signature."), DefaultValue(""), Browsable(true), Category("XAdESVerifier")]
    	public string Profile {
    	// The constructor wrote an empty string through QH.
    	get { try { return obj.ij(); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }
    	set { try { obj.QH(value); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }

    	}

    	/// <summary>Specifies the kind(s) of revocation check to perform.</summary>
    	[Description("Specifies the kind(s) of revocation check to perform."), DefaultValue(XadesverifierRevocationChecks.crcAuto), Browsable(true), Category("XAdESVerifier")]
    	public XadesverifierRevocationChecks RevocationCheck {
    	// Stored as an int in the engine and cast to the enum; the constructor wrote 1 through QJ.
    	get { try { return (XadesverifierRevocationChecks) obj.iD(); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }
    	set { try { obj.QJ((int) value); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }

    	}

    	/// <summary>The time point at which signature validity is to be established.</summary>
    	[Description("The time point at which signature validity is to be established."), DefaultValue(""), Category("XAdESVerifier"), Browsable(true)]
    	public string ValidationMoment {
    	// Plain string passed through; the constructor wrote an empty string.
    	get { try { return obj.ia(); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }
    	set { try { obj.Qv(value); } catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }

    	}



    	/// <summary>Closes the opened document, optionally saving the changes made to it.</summary>
    	public void Close(bool saveChanges) {
    		// This license guard repeats in every public method. Only instances built through the
    		// two LicenseManager paths arrive here with rtk_pass false. The first such call passes
    		// the stored key, possibly null, to f.L, and later calls skip it.
    		if (!rtk_pass) {
    			f.L(784,  typeof(Xadesverifier), rtk);
    			rtk_pass = true;
    		}
    		// The bool overload of R receives saveChanges.
    		try { obj.R(saveChanges);
    		} catch (zi e) { throw new SecureBlackboxXadesverifierException(e); }
    	}

    	/// <summary>Set or retrieve a configuration setting.</summary>
    	public string Config(string configurationString) {
    		// Same one-time license guard as Close.
    		if (!rtk_pass) {
    			f.L(784,  typeof(Xadesverifier), rtk);
    			rtk_pass = true;
    		}
    		// An exact, case-sensitive match on "NodeID" returns r.A() without asking the engine
    		// or translating zi; any other string goes to the engine's zp view.
    		if (configurationString == "NodeID")
    			return r.A();
    		else {
    		try { return ((zp)obj).S(configurationString);
    		} catch (zi e) { throw new SecureBlackboxXadesverifierException(e); } }
    	}

    	/// <summary>Performs an additional action.</summary>
    	public string DoAction(string actionID, string actionParams) {
    		// Same one-time license guard as Close.
    		if (!rtk_pass) {
    			f.L(784,  typeof(Xadesverifier), rtk);
    			rtk_pass = true;
    		}
    		// Both strings go to the engine, and its result is returned unchanged.
    		try { return obj.kA(actionID, actionParams);
    		} catch (zi e) { throw new SecureBlackboxXadesverifierException(e); }
    	}

    	/// <summary>A generalization of XmlElement.InnerXml.</summary>
    	public string GetInnerXML(string XPath) {
    		// Same one-time license guard as Close.
    		if (!rtk_pass) {
    			f.L(784,  typeof(Xadesverifier), rtk);
    			rtk_pass = true;
    		}
    		// The XPath goes to the engine's IA call, and its string is returned.
    		try { return obj.IA(XPath);
    		} catch (zi e) { throw new SecureBlackboxXadesverifierException(e); }
    	}

    	/// <summary>A generalization of XmlElement.OuterXml.</summary>
    	public string GetOuterXML(string XPath) {
    		// Same one-time license guard as Close.
    		if (!rtk_pass) {
    			f.L(784,  typeof(Xadesverifier), rtk);
    			rtk_pass = true;
    		}
    		// The XPath goes to the engine's IG call.
    		try { return obj.IG(XPath);
    		} catch (zi e) { throw new SecureBlackboxXadesverifierException(e); }
    	}

    	/// <summary>A generalization of XmlElement.InnerText.</summary>
    	public string GetTextContent(string XPath) {
    		// Same one-time license guard as Close.
    		if (!rtk_pass) {
    			f.L(784,  typeof(Xadesverifier), rtk);
    			rtk_pass = true;
    		}
    		// The XPath goes to the engine's Im call.
    		try { return obj.Im(XPath);
    		} catch (zi e) { throw new SecureBlackboxXadesverifierException(e); }
    	}

    	/// <summary>Opens the signed document for processing.</summary>
    	public void Open() {
    		// Same one-time license guard as Close.
    		if (!rtk_pass) {
    			f.L(784,  typeof(Xadesverifier), rtk);
    			rtk_pass = true;
    		}
    		// Calls the engine's no-argument O(), distinct from the O(int, bool) overload used by
    		// Revalidate and the zp view's O() behind SyncRoot.
    		try { obj.O();
    		} catch (zi e) { throw new SecureBlackboxXadesverifierException(e); }
    	}

    	/// <summary>Revalidates a signature in the document.</summary>
    	public void Revalidate(int index, bool detached) {
    		// Same one-time license guard as Close.
    		if (!rtk_pass) {
    			f.L(784,  typeof(Xadesverifier), rtk);
    			rtk_pass = true;
    		}
    		// Both the index and the detached flag go to the engine unchanged.
    		try { obj.O(index, detached);
    		} catch (zi e) { throw new SecureBlackboxXadesverifierException(e); }
    	}

    	/// <summary>A generalization of XmlElement.InnerXml.</summary>
    	public void SetInnerXML(string XPath, string value) {
    		// Same one-time license guard as Close.
    		if (!rtk_pass) {
    			f.L(784,  typeof(Xadesverifier), rtk);
    			rtk_pass = true;
    		}
    		// Uses the two-string overload of Q; the no-argument Q() is the InputStream getter.
    		try { obj.Q(XPath, value);
    		} catch (zi e) { throw new SecureBlackboxXadesverifierException(e); }
    	}

    	/// <summary>A generalization of XmlElement.InnerText.</summary>
    	public void SetTextContent(string XPath, string value) {
    		// Same one-time license guard as Close.
    		if (!rtk_pass) {
    			f.L(784,  typeof(Xadesverifier), rtk);
    			rtk_pass = true;
    		}
    		// The XPath and value go to the engine's p call.
    		try { obj.p(XPath, value);
    		} catch (zi e) { throw new SecureBlackboxXadesverifierException(e); }
    	}

    	/// <summary>Removes a signature.</summary>
    	public void Unsign(int sigIndex) {
    		// Same one-time license guard as Close.
    		if (!rtk_pass) {
    			f.L(784,  typeof(Xadesverifier), rtk);
    			rtk_pass = true;
    		}
    		// The index goes to the engine's J call unchanged.
    		try { obj.J(sigIndex);
    		} catch (zi e) { throw new SecureBlackboxXadesverifierException(e); }
    	}

    	/// <summary>Verifies the signed document.</summary>
    	public void Verify() {
    		// Same one-time license guard as Close.
    		if (!rtk_pass) {
    			f.L(784,  typeof(Xadesverifier), rtk);
    			rtk_pass = true;
    		}
    		// Runs the engine's Y(); progress and results arrive through the Fire methods while it
    		// runs.
    		try { obj.Y();
    		} catch (zi e) { throw new SecureBlackboxXadesverifierException(e); }
    	}

    	/// <summary>Verifies a detached signature against the external data.</summary>
    	public void VerifyDetached() {
    		// Same one-time license guard as Close.
    		if (!rtk_pass) {
    			f.L(784,  typeof(Xadesverifier), rtk);
    			rtk_pass = true;
    		}
    		// Calls the no-argument d(), distinct from the d(bool) setter behind FIPSMode.
    		try { obj.d();
    		} catch (zi e) { throw new SecureBlackboxXadesverifierException(e); }
    	}

    }

}
