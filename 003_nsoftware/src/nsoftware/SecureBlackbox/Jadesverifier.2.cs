/*
 * Wraps a JWS/JAdES signature verification engine as a Windows Forms designer component. The
 * constructor creates one sbx220w.aQ instance in _obj, bound to this component and a private lock
 * object, and nearly every property and method forwards to it, rethrowing sbx220w.zi exceptions as
 * SecureBlackboxException or SecureBlackboxJadesverifierException depending on the member. The
 * public Fire methods pack raw arguments into event-args objects and raise the matching event,
 * either directly or marshalled through the InvokeThrough control. They route handler failures to
 * OnError and to _obj, and return handler-changed values through one-element arrays. License
 * handling runs in the constructor and again, once per instance, on the first call of any public
 * method, and Dispose releases the license object and _obj.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace nsoftware.SecureBlackbox {
/// <summary>
/// The LicenseProvider attribute tells LicenseManager.Validate, which the constructor calls, which
/// provider class to consult for this type. DefaultEvent makes OnTLSShutdown the event a designer
/// wires up when the component is double-clicked.
/// </summary>
[LicenseProvider(typeof(JadesverifierExtraValues))]
[DefaultEvent("OnTLSShutdown")]
public class Jadesverifier : Component, IDisposable, sbx220w.ay, sbx220w.vb, sbx220w.xw, sbx220w.za {
	#region Runtime Key Management
	/// <summary>
	/// Static, so all instances share it. The constructor passes it to both
	/// LicenseManager.LockContext and UnlockContext, and unlocking requires the same object that
	/// was used to lock.
	/// </summary>
	private static readonly object licenseManagerLock = new object();
	/// <summary>
	/// Becomes true once the one-time license call has been made for this instance. Each public
	/// method checks it first, and the constructor can set it early so that the call is skipped.
	/// </summary>
	private bool rtk_pass = false;
	/// <summary>
	/// Cached runtime key. When it is null or empty, the RuntimeLicense getter tries to obtain a
	/// key before returning.
	/// </summary>
	private string rtk;
	/// <summary>
	/// Static context object that GetHttpContext prefers when it is non-null. It starts as null.
	/// </summary>
	private static object httpCtx = null;
	/// <summary>
	/// The engine every member forwards to. It is created once in the constructor and disposed in
	/// MyDispose, and it stays null if its own construction throws.
	/// </summary>
	private sbx220w.aQ _obj;
	/// <summary>
	/// Lock object handed to the engine at construction. Each Fire method holds it while waiting
	/// for a handler marshalled to another thread.
	/// </summary>
	private object _syncObj;
	/// <summary>
	/// License returned by LicenseManager.Validate in the constructor's last branch. It stays null
	/// on the other branches, and MyDispose disposes it when it is set.
	/// </summary>
	private License lob;
	/// <summary>
	/// Always returns null, so GetHttpContext yields null whenever httpCtx is unset.
	/// </summary>
	private static object GetHttpContextBase() {
		return null;
	}
	/// <summary>
	/// Returns httpCtx if it is set, otherwise the base lookup. Any exception yields null, so
	/// callers only test for null. A non-null result sends the constructor into the branch that
	/// swaps the LicenseManager context.
	/// </summary>
	private static object GetHttpContext() {
		try {
			return httpCtx != null ? httpCtx : Jadesverifier.GetHttpContextBase();
 		} catch { return null; }
	}

	/// <summary>
	/// Hidden from the property grid but serialized by content. Reading it may obtain and register
	/// a key, and writing it either registers a key or clears the cached one.
	/// </summary>
	[Browsable(false)]
	[DefaultValue("")]
	[Category("JAdESVerifier")]
	[Description("Runtime license key (derived automatically from the development license).")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public string RuntimeLicense
	{
		get
		{
			// A cached non-empty key is returned at once, so the lookup below runs only while rtk
			// is null or empty.
			if (!((object)rtk == null || rtk.Length <= 0)) return rtk;
			// Asks sbx220w.f.S for a key, passing this type and a scratch ref int whose result is
			// ignored. Any exception is swallowed and leaves rtk as it was before the call.
			try { int pp = 0; rtk = sbx220w.f.S(832, typeof(Jadesverifier), ref pp); } catch ( Exception ) { }
			// Only a non-empty result reaches sbx220w.c.A, the same call the setter and the
			// constructor make when they receive a key.
			if (!(string.IsNullOrEmpty(rtk))) {
				sbx220w.c.A(rtk);
			}
			// Callers never receive null: a missing key reads as an empty string.
			return (rtk == null) ? "" : rtk;
		}
		set { 
			// A single hyphen resets the key: rtk becomes null and sbx220w.c.A receives an empty
			// string. For example, assigning "-" and then reading the property makes the getter
			// run its lookup again.
			if (value == "-") {rtk = null; sbx220w.c.A("");return;}
			// Null and empty values are ignored, so assigning one leaves any cached key in place.
			// Any other string replaces rtk and is passed to sbx220w.c.A.
			if (!((object)value == null || value.Length <= 0)) 
			{rtk = value; sbx220w.c.A(rtk);}
		}
	}
	#endregion
	#region Component Designer Support

	/// <summary>
	/// Shown in parentheses at the top of the property grid and edited through
	/// AboutJadesverifierTypeEditor.
	/// </summary>
	[DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
	[Description("Information about the component. Click to visit the product web page.")]
	[ParenthesizePropertyName(true)]
	[Editor(typeof(AboutJadesverifierTypeEditor), typeof(UITypeEditor))]
	public string About {
		// Returns the same constant string on every read.
		get { return "SecureBlackbox 2022 [Build 8874]"; }
		// Discards every assignment, so the getter's result never changes.
		set { }
	}

	#endregion
	#region Default Event
	/// <summary>
	/// Each delegate takes the component as sender plus an args class specific to its event. The
	/// matching Fire method below builds that args object.
	/// </summary>
	public delegate void OnChainElementDownloadHandler(object sender, JadesverifierChainElementDownloadEventArgs e);
	public delegate void OnChainElementNeededHandler(object sender, JadesverifierChainElementNeededEventArgs e);
	public delegate void OnChainElementStoreHandler(object sender, JadesverifierChainElementStoreEventArgs e);
	public delegate void OnChainValidatedHandler(object sender, JadesverifierChainValidatedEventArgs e);
	public delegate void OnChainValidationProgressHandler(object sender, JadesverifierChainValidationProgressEventArgs e);
	public delegate void OnErrorHandler(object sender, JadesverifierErrorEventArgs e);
	public delegate void OnHTTPHeaderFieldNeededHandler(object sender, JadesverifierHTTPHeaderFieldNeededEventArgs e);
	public delegate void OnLoadedHandler(object sender, JadesverifierLoadedEventArgs e);
	public delegate void OnNotificationHandler(object sender, JadesverifierNotificationEventArgs e);
	public delegate void OnObjectNeededHandler(object sender, JadesverifierObjectNeededEventArgs e);
	public delegate void OnObjectValidateHandler(object sender, JadesverifierObjectValidateEventArgs e);
	public delegate void OnSignatureFoundHandler(object sender, JadesverifierSignatureFoundEventArgs e);
	public delegate void OnSignatureValidatedHandler(object sender, JadesverifierSignatureValidatedEventArgs e);
	public delegate void OnSupercoreInterceptHandler(object sender, JadesverifierSupercoreInterceptEventArgs e);
	public delegate void OnTimestampFoundHandler(object sender, JadesverifierTimestampFoundEventArgs e);
	public delegate void OnTimestampValidatedHandler(object sender, JadesverifierTimestampValidatedEventArgs e);
	public delegate void OnTLSCertNeededHandler(object sender, JadesverifierTLSCertNeededEventArgs e);
	public delegate void OnTLSCertValidateHandler(object sender, JadesverifierTLSCertValidateEventArgs e);
	public delegate void OnTLSEstablishedHandler(object sender, JadesverifierTLSEstablishedEventArgs e);
	public delegate void OnTLSHandshakeHandler(object sender, JadesverifierTLSHandshakeEventArgs e);
	public delegate void OnTLSShutdownHandler(object sender, JadesverifierTLSShutdownEventArgs e);
	#region eventsource
	/// <summary>
	/// Raised by FireSupercoreIntercept with an operation id, a string id and an untyped object. No
	/// value flows back from it.
	/// </summary>
	[Description("Allows to work with underlying SBB component.")]
	public event OnSupercoreInterceptHandler OnSupercoreIntercept;

	/// <summary>
	/// A handler may change the action on its args; FireChainElementDownload copies that value back
	/// to its caller.
	/// </summary>
	[Description("Fires when there is a need to download a chain element from an online source.")]
	public event OnChainElementDownloadHandler OnChainElementDownload;

	/// <summary>
	/// Raised by FireChainElementNeeded with a kind and two RDN strings. Nothing set on the args is
	/// returned.
	/// </summary>
	[Description("Fires when an element required to validate the chain was not located.")]
	public event OnChainElementNeededHandler OnChainElementNeeded;

	/// <summary>
	/// A handler may change the URI on its args; FireChainElementStore writes that value back into
	/// its caller's array.
	/// </summary>
	[Description("This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.")]
	public event OnChainElementStoreHandler OnChainElementStore;

	/// <summary>
	/// Carries an index, a subject RDN and two integer results from FireChainValidated.
	/// </summary>
	[Description("Reports the completion of a certificate chain validation.")]
	public event OnChainValidatedHandler OnChainValidated;

	/// <summary>
	/// The action on these args is read back by FireChainValidationProgress after the handler
	/// returns.
	/// </summary>
	[Description("This event is fired multiple times during chain validation to report various stages of the validation procedure.")]
	public event OnChainValidationProgressHandler OnChainValidationProgress;

	/// <summary>
	/// Raised by FireError and also by each of the other Fire methods when their own event handler
	/// throws.
	/// </summary>
	[Description("Information about errors during signing.")]
	public event OnErrorHandler OnError;

	/// <summary>
	/// The field values set by a handler are copied back by FireHTTPHeaderFieldNeeded.
	/// </summary>
	[Description("This event is fired when HTTP header field value is required.")]
	public event OnHTTPHeaderFieldNeededHandler OnHTTPHeaderFieldNeeded;

	/// <summary>
	/// A handler can set the cancel flag, which FireLoaded returns to its caller.
	/// </summary>
	[Description("This event is fired when the JSON has been loaded into memory.")]
	public event OnLoadedHandler OnLoaded;

	/// <summary>
	/// Carries an event id and a parameter string from FireNotification. Nothing flows back.
	/// </summary>
	[Description("This event notifies the application about an underlying control flow event.")]
	public event OnNotificationHandler OnNotification;

	/// <summary>
	/// The base64 flag on these args is written back by FireObjectNeeded.
	/// </summary>
	[Description("This event is fired when object is required.")]
	public event OnObjectNeededHandler OnObjectNeeded;

	/// <summary>
	/// A handler's valid flag is returned by FireObjectValidate.
	/// </summary>
	[Description("This event is fired when object should be verified by user.")]
	public event OnObjectValidateHandler OnObjectValidate;

	/// <summary>
	/// Both validation flags on these args are returned by FireSignatureFound.
	/// </summary>
	[Description("Signifies the start of signature validation.")]
	public event OnSignatureFoundHandler OnSignatureFound;

	/// <summary>
	/// Carries the signature's index, issuer, serial number, key id and result. Nothing flows back.
	/// </summary>
	[Description("Marks the completion of the signature validation routine.")]
	public event OnSignatureValidatedHandler OnSignatureValidated;

	/// <summary>
	/// Both validation flags on these args are returned by FireTimestampFound.
	/// </summary>
	[Description("Signifies the start of a timestamp validation routine.")]
	public event OnTimestampFoundHandler OnTimestampFound;

	/// <summary>
	/// Carries the timestamp's identity, its time as a string and three integer results. Nothing
	/// flows back.
	/// </summary>
	[Description("Reports the completion of the timestamp validation routine.")]
	public event OnTimestampValidatedHandler OnTimestampValidated;

	/// <summary>
	/// Receives the host and CA names. Nothing on the args is copied back by FireTLSCertNeeded.
	/// </summary>
	[Description("Fires when a remote TLS party requests a client certificate.")]
	public event OnTLSCertNeededHandler OnTLSCertNeeded;

	/// <summary>
	/// The accept flag set by a handler is returned by FireTLSCertValidate.
	/// </summary>
	[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
	public event OnTLSCertValidateHandler OnTLSCertValidate;

	/// <summary>
	/// The abort flag set by a handler is returned by FireTLSEstablished.
	/// </summary>
	[Description("Fires when a TLS handshake with Host successfully completes.")]
	public event OnTLSEstablishedHandler OnTLSEstablished;

	/// <summary>
	/// The abort flag set by a handler is returned by FireTLSHandshake.
	/// </summary>
	[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
	public event OnTLSHandshakeHandler OnTLSHandshake;

	/// <summary>
	/// Receives only the host name. Nothing flows back.
	/// </summary>
	[Description("Reports the graceful closure of a TLS connection.")]
	public event OnTLSShutdownHandler OnTLSShutdown;


	#endregion

	#endregion

	/// <summary>
	/// Control used to marshal event handlers. When it is null, handlers run on whatever thread
	/// calls the Fire method.
	/// </summary>
	private Control invoker;
	
	[DefaultValue(null)]
	[Browsable(true)]
	[Description("If set to a valid Control, all event calls are synchronized through it.")]
	public Control InvokeThrough{
		get {return invoker;}
		// Takes effect at the next Fire call, because each one reads the field again.
		set {invoker = value;}
	}

	/// <summary>
	/// Read and written through the engine cast to sbx220w.zp, not through the _syncObj field.
	/// </summary>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	public object SyncRoot {
		get {return ((sbx220w.zp)_obj).O();}
		set {((sbx220w.zp)_obj).a(value);}
	}

	#region API-specific members

#region Event handler
	/// <summary>
	/// Hidden from IntelliSense. It does nothing when there are no subscribers. Otherwise it puts
	/// the operation id, id and object into the args and raises the event. Nothing is copied back,
	/// so changes a handler makes to the args are not returned.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSupercoreIntercept(int opId,  String id,  object sbbObj) {
		if (OnSupercoreIntercept != null) {
			JadesverifierSupercoreInterceptEventArgs _e = new JadesverifierSupercoreInterceptEventArgs();
			// Each Fire method sets Charset on its args from _obj.IP() before filling any other
			// field.
			_e.Charset = _obj.IP();
			_e._opId = opId;
			_e._id = id;
			_e._obj = sbbObj;
			try {
				// Marshals only when a control is set and the calling thread is not that control's
				// thread; otherwise the handler runs inline.
				if (invoker != null && invoker.InvokeRequired) { 
					// The lock on _syncObj is held for the whole marshalled call, including the
					// wait that follows.
					lock (_syncObj) {
						// BeginInvoke queues the event's delegate on the control's thread with the
						// sender and args as its two arguments. The next loop polls IsCompleted
						// and calls sbx220w.zz.H with the lock object and 10 between polls.
						IAsyncResult asyncResult = invoker.BeginInvoke(OnSupercoreIntercept, new object[2] { this, _e });
						while (!asyncResult.IsCompleted) sbx220w.zz.H(_syncObj, 10);
						// EndInvoke completes the queued call. An exception surfacing here lands
						// in the same catch block as one thrown by a direct call.
						invoker.EndInvoke(asyncResult);
					}
				} else
					OnSupercoreIntercept(this, _e);
			}
			catch (Exception _ex) {
				// Handler failures are not rethrown. They become an sbx220w.zi with code -1 and a
				// message that names the event and appends the original message, using an empty
				// string when Message is null.
				sbx220w.zi _le = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ((_ex.Message == null) ? "" : _ex.Message));
				// OnError is raised directly on the current thread, not through InvokeThrough. If
				// that handler throws, the exception leaves this method and the step after this
				// block does not run.
				if (OnError != null) {
					JadesverifierErrorEventArgs _e2 = new JadesverifierErrorEventArgs();
					// ErrorCode and Description on the error args are taken from _le.p() and
					// _le.W().
					_e2._ErrorCode = _le.p();
					_e2._Description = _le.W();
					OnError(this, _e2);
				}
				// The error object is then passed to _obj.f, whether or not OnError had
				// subscribers.
				_obj.f(_le);
			}
			
		}
	}

	/// <summary>
	/// Kind, the two RDNs and the location go in by value. Action travels as a one-element array so
	/// the handler's choice can be returned. The array is touched only when a handler is attached,
	/// so with no subscribers action[0] keeps the value the caller passed.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireChainElementDownload(int kind,  String certRDN,  String CACertRDN,  String location,  int[] action) {
		if (OnChainElementDownload != null) {
			JadesverifierChainElementDownloadEventArgs _e = new JadesverifierChainElementDownloadEventArgs();
			_e.Charset = _obj.IP();
			_e._Kind = kind;
			_e._CertRDN = certRDN;
			_e._CACertRDN = CACertRDN;
			_e._Location = location;
			// The action array needs at least one element. Its first element seeds the args, so a
			// handler that leaves the action alone returns the caller's own value.
			_e._Action = action[0];
			try {
				if (invoker != null && invoker.InvokeRequired) { 
					lock (_syncObj) {
						// Marshalling matches the other Fire methods: the delegate is queued with
						// BeginInvoke, polled until complete and then ended, all under _syncObj.
						IAsyncResult asyncResult = invoker.BeginInvoke(OnChainElementDownload, new object[2] { this, _e });
						while (!asyncResult.IsCompleted) sbx220w.zz.H(_syncObj, 10);
						invoker.EndInvoke(asyncResult);
					}
				} else
					OnChainElementDownload(this, _e);
			}
			catch (Exception _ex) {
				// The error path matches the other Fire methods; only the event name in the
				// message differs.
				sbx220w.zi _le = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the ChainElementDownload event handler: " + ((_ex.Message == null) ? "" : _ex.Message));
				if (OnError != null) {
					JadesverifierErrorEventArgs _e2 = new JadesverifierErrorEventArgs();
					_e2._ErrorCode = _le.p();
					_e2._Description = _le.W();
					OnError(this, _e2);
				}
				_obj.f(_le);
			}
			// The copy-back comes after the catch, so it runs even when the handler threw,
			// returning whatever action the args held at that point. Example: action[0] starts at
			// 0, and the handler sets the action to 2 and then throws. OnError fires, and if it
			// does not throw, action[0] ends as 2.
			action[0] = _e._Action;
		}
	}

	/// <summary>
	/// Passes the kind and the certificate and CA RDNs. With no array parameter, nothing a handler
	/// sets on the args reaches the caller.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireChainElementNeeded(int kind,  String certRDN,  String CACertRDN) {
		if (OnChainElementNeeded != null) {
			JadesverifierChainElementNeededEventArgs _e = new JadesverifierChainElementNeededEventArgs();
			_e.Charset = _obj.IP();
			_e._Kind = kind;
			_e._CertRDN = certRDN;
			_e._CACertRDN = CACertRDN;
			try {
				if (invoker != null && invoker.InvokeRequired) { 
					lock (_syncObj) {
						IAsyncResult asyncResult = invoker.BeginInvoke(OnChainElementNeeded, new object[2] { this, _e });
						while (!asyncResult.IsCompleted) sbx220w.zz.H(_syncObj, 10);
						invoker.EndInvoke(asyncResult);
					}
				} else
					OnChainElementNeeded(this, _e);
			}
			catch (Exception _ex) {
				// Handler failures go to OnError and _obj.f in the same way as in the other Fire
				// methods.
				sbx220w.zi _le = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the ChainElementNeeded event handler: " + ((_ex.Message == null) ? "" : _ex.Message));
				if (OnError != null) {
					JadesverifierErrorEventArgs _e2 = new JadesverifierErrorEventArgs();
					_e2._ErrorCode = _le.p();
					_e2._Description = _le.W();
					OnError(this, _e2);
				}
				_obj.f(_le);
			}
		}
	}

	/// <summary>
	/// URI is a one-element array used in both directions: URI[0] seeds the args and receives the
	/// handler's value afterwards. The kind and body only flow into the args.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireChainElementStore(int kind,  byte[] body,  String[] URI) {
		if (OnChainElementStore != null) {
			JadesverifierChainElementStoreEventArgs _e = new JadesverifierChainElementStoreEventArgs();
			_e.Charset = _obj.IP();
			_e._Kind = kind;
			_e._Body = body;
			_e._URI = URI[0];
			try {
				if (invoker != null && invoker.InvokeRequired) { 
					lock (_syncObj) {
						IAsyncResult asyncResult = invoker.BeginInvoke(OnChainElementStore, new object[2] { this, _e });
						while (!asyncResult.IsCompleted) sbx220w.zz.H(_syncObj, 10);
						invoker.EndInvoke(asyncResult);
					}
				} else
					OnChainElementStore(this, _e);
			}
			catch (Exception _ex) {
				sbx220w.zi _le = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the ChainElementStore event handler: " + ((_ex.Message == null) ? "" : _ex.Message));
				if (OnError != null) {
					JadesverifierErrorEventArgs _e2 = new JadesverifierErrorEventArgs();
					_e2._ErrorCode = _le.p();
					_e2._Description = _le.W();
					OnError(this, _e2);
				}
				_obj.f(_le);
			}
			// URI[0] is rewritten on every call that reaches this point, with its starting value
			// if no handler changed it. If OnError throws earlier, URI[0] is left untouched.
			URI[0] = _e._URI;
		}
	}

	/// <summary>
	/// Reports an index, a subject RDN and two integer results. It only notifies and returns
	/// nothing.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireChainValidated(int index,  String subjectRDN,  int validationResult,  int validationDetails) {
		if (OnChainValidated != null) {
			JadesverifierChainValidatedEventArgs _e = new JadesverifierChainValidatedEventArgs();
			_e.Charset = _obj.IP();
			_e._Index = index;
			_e._SubjectRDN = subjectRDN;
			_e._ValidationResult = validationResult;
			_e._ValidationDetails = validationDetails;
			try {
				if (invoker != null && invoker.InvokeRequired) { 
					lock (_syncObj) {
						IAsyncResult asyncResult = invoker.BeginInvoke(OnChainValidated, new object[2] { this, _e });
						while (!asyncResult.IsCompleted) sbx220w.zz.H(_syncObj, 10);
						invoker.EndInvoke(asyncResult);
					}
				} else
					OnChainValidated(this, _e);
			}
			catch (Exception _ex) {
				// A throwing handler is reported through OnError and _obj.f, and the caller sees
				// no exception unless OnError itself throws.
				sbx220w.zi _le = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the ChainValidated event handler: " + ((_ex.Message == null) ? "" : _ex.Message));
				if (OnError != null) {
					JadesverifierErrorEventArgs _e2 = new JadesverifierErrorEventArgs();
					_e2._ErrorCode = _le.p();
					_e2._Description = _le.W();
					OnError(this, _e2);
				}
				_obj.f(_le);
			}
		}
	}

	/// <summary>
	/// Uses the same in/out pattern for action as FireChainElementDownload, with an event-kind
	/// string in place of an integer kind.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireChainValidationProgress(String eventKind, String certRDN, String CACertRDN, int[] action) {
		if (OnChainValidationProgress != null) {
			JadesverifierChainValidationProgressEventArgs _e = new JadesverifierChainValidationProgressEventArgs();
			_e.Charset = _obj.IP();
			_e._EventKind = eventKind;
			_e._CertRDN = certRDN;
			_e._CACertRDN = CACertRDN;
			_e._Action = action[0];
			try {
				if (invoker != null && invoker.InvokeRequired) { 
					lock (_syncObj) {
						IAsyncResult asyncResult = invoker.BeginInvoke(OnChainValidationProgress, new object[2] { this, _e });
						while (!asyncResult.IsCompleted) sbx220w.zz.H(_syncObj, 10);
						invoker.EndInvoke(asyncResult);
					}
				} else
					OnChainValidationProgress(this, _e);
			}
			catch (Exception _ex) {
				sbx220w.zi _le = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the ChainValidationProgress event handler: " + ((_ex.Message == null) ? "" : _ex.Message));
				if (OnError != null) {
					JadesverifierErrorEventArgs _e2 = new JadesverifierErrorEventArgs();
					_e2._ErrorCode = _le.p();
					_e2._Description = _le.W();
					OnError(this, _e2);
				}
				_obj.f(_le);
			}
			// Written back after the try/catch, so a handler that throws still returns the last
			// action it set.
			action[0] = _e._Action;
		}
	}

	/// <summary>
	/// Raises OnError itself. Unlike the other Fire methods, its catch does not raise OnError
	/// again, which would re-enter the handler that just failed. The failure goes only to _obj.f.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode,  String description) {
		if (OnError != null) {
			JadesverifierErrorEventArgs _e = new JadesverifierErrorEventArgs();
			_e.Charset = _obj.IP();
			_e._ErrorCode = errorCode;
			_e._Description = description;
			try {
				if (invoker != null && invoker.InvokeRequired) { 
					lock (_syncObj) {
						IAsyncResult asyncResult = invoker.BeginInvoke(OnError, new object[2] { this, _e });
						while (!asyncResult.IsCompleted) sbx220w.zz.H(_syncObj, 10);
						invoker.EndInvoke(asyncResult);
					}
				} else
					OnError(this, _e);
			}
			catch (Exception _ex) {
				// The message names the Error event, so a failing error handler can be told apart
				// from the events it reports on.
				sbx220w.zi _le = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the Error event handler: " + ((_ex.Message == null) ? "" : _ex.Message));
				_obj.f(_le);
			}
			
		}
	}

	/// <summary>
	/// FieldValues is a one-element string array: fieldValues[0] seeds the args and receives the
	/// handler's value afterwards. The field name is an input only.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireHTTPHeaderFieldNeeded(String fieldName,  String[] fieldValues) {
		if (OnHTTPHeaderFieldNeeded != null) {
			JadesverifierHTTPHeaderFieldNeededEventArgs _e = new JadesverifierHTTPHeaderFieldNeededEventArgs();
			_e.Charset = _obj.IP();
			_e._FieldName = fieldName;
			_e._FieldValues = fieldValues[0];
			try {
				if (invoker != null && invoker.InvokeRequired) { 
					lock (_syncObj) {
						IAsyncResult asyncResult = invoker.BeginInvoke(OnHTTPHeaderFieldNeeded, new object[2] { this, _e });
						while (!asyncResult.IsCompleted) sbx220w.zz.H(_syncObj, 10);
						invoker.EndInvoke(asyncResult);
					}
				} else
					OnHTTPHeaderFieldNeeded(this, _e);
			}
			catch (Exception _ex) {
				sbx220w.zi _le = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the HTTPHeaderFieldNeeded event handler: " + ((_ex.Message == null) ? "" : _ex.Message));
				if (OnError != null) {
					JadesverifierErrorEventArgs _e2 = new JadesverifierErrorEventArgs();
					_e2._ErrorCode = _le.p();
					_e2._Description = _le.W();
					OnError(this, _e2);
				}
				_obj.f(_le);
			}
			// Example: with fieldValues[0] null and a handler that supplies "a: b", fieldValues[0]
			// is "a: b" when the method returns.
			fieldValues[0] = _e._FieldValues;
		}
	}

	/// <summary>
	/// Cancel travels as a one-element bool array so a handler can pass a cancellation request back
	/// to the caller.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireLoaded(bool[] cancel) {
		if (OnLoaded != null) {
			JadesverifierLoadedEventArgs _e = new JadesverifierLoadedEventArgs();
			_e.Charset = _obj.IP();
			_e._Cancel = cancel[0];
			try {
				if (invoker != null && invoker.InvokeRequired) { 
					lock (_syncObj) {
						IAsyncResult asyncResult = invoker.BeginInvoke(OnLoaded, new object[2] { this, _e });
						while (!asyncResult.IsCompleted) sbx220w.zz.H(_syncObj, 10);
						invoker.EndInvoke(asyncResult);
					}
				} else
					OnLoaded(this, _e);
			}
			catch (Exception _ex) {
				sbx220w.zi _le = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the Loaded event handler: " + ((_ex.Message == null) ? "" : _ex.Message));
				if (OnError != null) {
					JadesverifierErrorEventArgs _e2 = new JadesverifierErrorEventArgs();
					_e2._ErrorCode = _le.p();
					_e2._Description = _le.W();
					OnError(this, _e2);
				}
				_obj.f(_le);
			}
			// Example: with cancel = { false } and a handler that sets the cancel flag to true,
			// cancel[0] is true on return. With no handler attached, the array is not read or
			// written.
			cancel[0] = _e._Cancel;
		}
	}

	/// <summary>
	/// Forwards an event id and a parameter string. Nothing is copied back.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireNotification(String eventID,  String eventParam) {
		if (OnNotification != null) {
			JadesverifierNotificationEventArgs _e = new JadesverifierNotificationEventArgs();
			_e.Charset = _obj.IP();
			_e._EventID = eventID;
			_e._EventParam = eventParam;
			try {
				if (invoker != null && invoker.InvokeRequired) { 
					lock (_syncObj) {
						IAsyncResult asyncResult = invoker.BeginInvoke(OnNotification, new object[2] { this, _e });
						while (!asyncResult.IsCompleted) sbx220w.zz.H(_syncObj, 10);
						invoker.EndInvoke(asyncResult);
					}
				} else
					OnNotification(this, _e);
			}
			catch (Exception _ex) {
				// Same error routing as the other Fire methods.
				sbx220w.zi _le = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the Notification event handler: " + ((_ex.Message == null) ? "" : _ex.Message));
				if (OnError != null) {
					JadesverifierErrorEventArgs _e2 = new JadesverifierErrorEventArgs();
					_e2._ErrorCode = _le.p();
					_e2._Description = _le.W();
					OnError(this, _e2);
				}
				_obj.f(_le);
			}
			
		}
	}

	/// <summary>
	/// URI and content type are inputs only. Base64 is a one-element flag array that is read before
	/// the handler runs and written after it.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireObjectNeeded(String URI,  String contentType,  bool[] base64) {
		if (OnObjectNeeded != null) {
			JadesverifierObjectNeededEventArgs _e = new JadesverifierObjectNeededEventArgs();
			_e.Charset = _obj.IP();
			_e._URI = URI;
			_e._ContentType = contentType;
			_e._Base64 = base64[0];
			try {
				if (invoker != null && invoker.InvokeRequired) { 
					lock (_syncObj) {
						IAsyncResult asyncResult = invoker.BeginInvoke(OnObjectNeeded, new object[2] { this, _e });
						while (!asyncResult.IsCompleted) sbx220w.zz.H(_syncObj, 10);
						invoker.EndInvoke(asyncResult);
					}
				} else
					OnObjectNeeded(this, _e);
			}
			catch (Exception _ex) {
				sbx220w.zi _le = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the ObjectNeeded event handler: " + ((_ex.Message == null) ? "" : _ex.Message));
				if (OnError != null) {
					JadesverifierErrorEventArgs _e2 = new JadesverifierErrorEventArgs();
					_e2._ErrorCode = _le.p();
					_e2._Description = _le.W();
					OnError(this, _e2);
				}
				_obj.f(_le);
			}
			// Written back after the catch, so a handler that throws still returns the flag value
			// it last set.
			base64[0] = _e._Base64;
		}
	}

	/// <summary>
	/// The hash algorithm, hash bytes and plain base64 flag are inputs only. Valid is the only
	/// in/out value, carried through valid[0].
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireObjectValidate(String URI,  String contentType,  String hashAlgorithm,  byte[] hash,  bool base64,  bool[] valid) {
		if (OnObjectValidate != null) {
			JadesverifierObjectValidateEventArgs _e = new JadesverifierObjectValidateEventArgs();
			_e.Charset = _obj.IP();
			_e._URI = URI;
			_e._ContentType = contentType;
			_e._HashAlgorithm = hashAlgorithm;
			_e._Hash = hash;
			_e._Base64 = base64;
			_e._Valid = valid[0];
			try {
				if (invoker != null && invoker.InvokeRequired) { 
					lock (_syncObj) {
						IAsyncResult asyncResult = invoker.BeginInvoke(OnObjectValidate, new object[2] { this, _e });
						while (!asyncResult.IsCompleted) sbx220w.zz.H(_syncObj, 10);
						invoker.EndInvoke(asyncResult);
					}
				} else
					OnObjectValidate(this, _e);
			}
			catch (Exception _ex) {
				sbx220w.zi _le = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the ObjectValidate event handler: " + ((_ex.Message == null) ? "" : _ex.Message));
				if (OnError != null) {
					JadesverifierErrorEventArgs _e2 = new JadesverifierErrorEventArgs();
					_e2._ErrorCode = _le.p();
					_e2._Description = _le.W();
					OnError(this, _e2);
				}
				_obj.f(_le);
			}
			// Example: with valid = { false }, a handler that sets the valid flag to true leaves
			// valid[0] true afterwards. A handler that throws before changing the flag leaves
			// valid[0] at false.
			valid[0] = _e._Valid;
		}
	}

	/// <summary>
	/// Has two in/out flags, validateSignature[0] and validateChain[0], each seeded before the
	/// handler and written back after it, so both arrays need at least one element. The certFound
	/// flag is an input only.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSignatureFound(int index,  String issuerRDN,  byte[] serialNumber,  byte[] subjectKeyID,  bool certFound,  bool[] validateSignature,  bool[] validateChain) {
		if (OnSignatureFound != null) {
			JadesverifierSignatureFoundEventArgs _e = new JadesverifierSignatureFoundEventArgs();
			_e.Charset = _obj.IP();
			_e._Index = index;
			_e._IssuerRDN = issuerRDN;
			_e._SerialNumber = serialNumber;
			_e._SubjectKeyID = subjectKeyID;
			_e._CertFound = certFound;
			_e._ValidateSignature = validateSignature[0];
			_e._ValidateChain = validateChain[0];
			try {
				if (invoker != null && invoker.InvokeRequired) { 
					lock (_syncObj) {
						IAsyncResult asyncResult = invoker.BeginInvoke(OnSignatureFound, new object[2] { this, _e });
						while (!asyncResult.IsCompleted) sbx220w.zz.H(_syncObj, 10);
						invoker.EndInvoke(asyncResult);
					}
				} else
					OnSignatureFound(this, _e);
			}
			catch (Exception _ex) {
				sbx220w.zi _le = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the SignatureFound event handler: " + ((_ex.Message == null) ? "" : _ex.Message));
				if (OnError != null) {
					JadesverifierErrorEventArgs _e2 = new JadesverifierErrorEventArgs();
					_e2._ErrorCode = _le.p();
					_e2._Description = _le.W();
					OnError(this, _e2);
				}
				_obj.f(_le);
			}
			// Both flags are written back together after the catch. If OnError throws inside the
			// catch, neither is written.
			validateSignature[0] = _e._ValidateSignature;
			validateChain[0] = _e._ValidateChain;
		}
	}

	/// <summary>
	/// Reports the signature's index, issuer, serial number, key id and an integer result. Nothing
	/// is copied back.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSignatureValidated(int index,  String issuerRDN,  byte[] serialNumber,  byte[] subjectKeyID,  int validationResult) {
		if (OnSignatureValidated != null) {
			JadesverifierSignatureValidatedEventArgs _e = new JadesverifierSignatureValidatedEventArgs();
			_e.Charset = _obj.IP();
			_e._Index = index;
			_e._IssuerRDN = issuerRDN;
			_e._SerialNumber = serialNumber;
			_e._SubjectKeyID = subjectKeyID;
			_e._ValidationResult = validationResult;
			try {
				if (invoker != null && invoker.InvokeRequired) { 
					lock (_syncObj) {
						IAsyncResult asyncResult = invoker.BeginInvoke(OnSignatureValidated, new object[2] { this, _e });
						while (!asyncResult.IsCompleted) sbx220w.zz.H(_syncObj, 10);
						invoker.EndInvoke(asyncResult);
					}
				} else
					OnSignatureValidated(this, _e);
			}
			catch (Exception _ex) {
				// Same error routing as the other Fire methods.
				sbx220w.zi _le = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the SignatureValidated event handler: " + ((_ex.Message == null) ? "" : _ex.Message));
				if (OnError != null) {
					JadesverifierErrorEventArgs _e2 = new JadesverifierErrorEventArgs();
					_e2._ErrorCode = _le.p();
					_e2._Description = _le.W();
					OnError(this, _e2);
				}
				_obj.f(_le);
			}
			
		}
	}

	/// <summary>
	/// Follows FireSignatureFound, with validateTimestamp[0] in place of validateSignature[0]. Both
	/// arrays are seeded before and written back after the handler.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTimestampFound(int index,  String issuerRDN,  byte[] serialNumber,  byte[] subjectKeyID,  bool certFound,  bool[] validateTimestamp,  bool[] validateChain) {
		if (OnTimestampFound != null) {
			JadesverifierTimestampFoundEventArgs _e = new JadesverifierTimestampFoundEventArgs();
			_e.Charset = _obj.IP();
			_e._Index = index;
			_e._IssuerRDN = issuerRDN;
			_e._SerialNumber = serialNumber;
			_e._SubjectKeyID = subjectKeyID;
			_e._CertFound = certFound;
			_e._ValidateTimestamp = validateTimestamp[0];
			_e._ValidateChain = validateChain[0];
			try {
				if (invoker != null && invoker.InvokeRequired) { 
					lock (_syncObj) {
						IAsyncResult asyncResult = invoker.BeginInvoke(OnTimestampFound, new object[2] { this, _e });
						while (!asyncResult.IsCompleted) sbx220w.zz.H(_syncObj, 10);
						invoker.EndInvoke(asyncResult);
					}
				} else
					OnTimestampFound(this, _e);
			}
			catch (Exception _ex) {
				sbx220w.zi _le = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the TimestampFound event handler: " + ((_ex.Message == null) ? "" : _ex.Message));
				if (OnError != null) {
					JadesverifierErrorEventArgs _e2 = new JadesverifierErrorEventArgs();
					_e2._ErrorCode = _le.p();
					_e2._Description = _le.W();
					OnError(this, _e2);
				}
				_obj.f(_le);
			}
			// Both flags are returned even when the handler threw, provided OnError does not
			// throw.
			validateTimestamp[0] = _e._ValidateTimestamp;
			validateChain[0] = _e._ValidateChain;
		}
	}

	/// <summary>
	/// The time is passed as a string and, together with three integer results, only flows into the
	/// args.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTimestampValidated(int index,  String issuerRDN,  byte[] serialNumber,  byte[] subjectKeyID,  String time,  int validationResult,  int chainValidationResult,  int chainValidationDetails) {
		if (OnTimestampValidated != null) {
			JadesverifierTimestampValidatedEventArgs _e = new JadesverifierTimestampValidatedEventArgs();
			_e.Charset = _obj.IP();
			_e._Index = index;
			_e._IssuerRDN = issuerRDN;
			_e._SerialNumber = serialNumber;
			_e._SubjectKeyID = subjectKeyID;
			_e._Time = time;
			_e._ValidationResult = validationResult;
			_e._ChainValidationResult = chainValidationResult;
			_e._ChainValidationDetails = chainValidationDetails;
			try {
				if (invoker != null && invoker.InvokeRequired) { 
					lock (_syncObj) {
						IAsyncResult asyncResult = invoker.BeginInvoke(OnTimestampValidated, new object[2] { this, _e });
						while (!asyncResult.IsCompleted) sbx220w.zz.H(_syncObj, 10);
						invoker.EndInvoke(asyncResult);
					}
				} else
					OnTimestampValidated(this, _e);
			}
			catch (Exception _ex) {
				// Same error routing as the other Fire methods.
				sbx220w.zi _le = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the TimestampValidated event handler: " + ((_ex.Message == null) ? "" : _ex.Message));
				if (OnError != null) {
					JadesverifierErrorEventArgs _e2 = new JadesverifierErrorEventArgs();
					_e2._ErrorCode = _le.p();
					_e2._Description = _le.W();
					OnError(this, _e2);
				}
				_obj.f(_le);
			}
			
		}
	}

	/// <summary>
	/// Host and CA names are inputs only. No array parameter exists here, so nothing is copied back
	/// from the args.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSCertNeeded(String host,  String CANames) {
		if (OnTLSCertNeeded != null) {
			JadesverifierTLSCertNeededEventArgs _e = new JadesverifierTLSCertNeededEventArgs();
			_e.Charset = _obj.IP();
			_e._Host = host;
			_e._CANames = CANames;
			try {
				if (invoker != null && invoker.InvokeRequired) { 
					lock (_syncObj) {
						IAsyncResult asyncResult = invoker.BeginInvoke(OnTLSCertNeeded, new object[2] { this, _e });
						while (!asyncResult.IsCompleted) sbx220w.zz.H(_syncObj, 10);
						invoker.EndInvoke(asyncResult);
					}
				} else
					OnTLSCertNeeded(this, _e);
			}
			catch (Exception _ex) {
				// Same error routing as the other Fire methods.
				sbx220w.zi _le = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ((_ex.Message == null) ? "" : _ex.Message));
				if (OnError != null) {
					JadesverifierErrorEventArgs _e2 = new JadesverifierErrorEventArgs();
					_e2._ErrorCode = _le.p();
					_e2._Description = _le.W();
					OnError(this, _e2);
				}
				_obj.f(_le);
			}
			
		}
	}

	/// <summary>
	/// Server host and IP are inputs, and accept[0] carries the in/out decision.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSCertValidate(String serverHost,  String serverIP,  bool[] accept) {
		if (OnTLSCertValidate != null) {
			JadesverifierTLSCertValidateEventArgs _e = new JadesverifierTLSCertValidateEventArgs();
			_e.Charset = _obj.IP();
			_e._ServerHost = serverHost;
			_e._ServerIP = serverIP;
			_e._Accept = accept[0];
			try {
				if (invoker != null && invoker.InvokeRequired) { 
					lock (_syncObj) {
						IAsyncResult asyncResult = invoker.BeginInvoke(OnTLSCertValidate, new object[2] { this, _e });
						while (!asyncResult.IsCompleted) sbx220w.zz.H(_syncObj, 10);
						invoker.EndInvoke(asyncResult);
					}
				} else
					OnTLSCertValidate(this, _e);
			}
			catch (Exception _ex) {
				sbx220w.zi _le = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ((_ex.Message == null) ? "" : _ex.Message));
				if (OnError != null) {
					JadesverifierErrorEventArgs _e2 = new JadesverifierErrorEventArgs();
					_e2._ErrorCode = _le.p();
					_e2._Description = _le.W();
					OnError(this, _e2);
				}
				_obj.f(_le);
			}
			// Example: with accept = { false }, a handler that sets the accept flag to true leaves
			// accept[0] true. With no handler attached, accept[0] stays false.
			accept[0] = _e._Accept;
		}
	}

	/// <summary>
	/// Host, version, cipher suite and connection id are inputs, and abort[0] is the in/out flag.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSEstablished(String host,  String version,  String ciphersuite,  byte[] connectionId,  bool[] abort) {
		if (OnTLSEstablished != null) {
			JadesverifierTLSEstablishedEventArgs _e = new JadesverifierTLSEstablishedEventArgs();
			_e.Charset = _obj.IP();
			_e._Host = host;
			_e._Version = version;
			_e._Ciphersuite = ciphersuite;
			_e._ConnectionId = connectionId;
			_e._Abort = abort[0];
			try {
				if (invoker != null && invoker.InvokeRequired) { 
					lock (_syncObj) {
						IAsyncResult asyncResult = invoker.BeginInvoke(OnTLSEstablished, new object[2] { this, _e });
						while (!asyncResult.IsCompleted) sbx220w.zz.H(_syncObj, 10);
						invoker.EndInvoke(asyncResult);
					}
				} else
					OnTLSEstablished(this, _e);
			}
			catch (Exception _ex) {
				sbx220w.zi _le = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ((_ex.Message == null) ? "" : _ex.Message));
				if (OnError != null) {
					JadesverifierErrorEventArgs _e2 = new JadesverifierErrorEventArgs();
					_e2._ErrorCode = _le.p();
					_e2._Description = _le.W();
					OnError(this, _e2);
				}
				_obj.f(_le);
			}
			// Returned after the catch, so a handler that sets abort and then throws still passes
			// the abort back.
			abort[0] = _e._Abort;
		}
	}

	/// <summary>
	/// Host is an input only, and abort[0] is in/out, following the same pattern as
	/// FireTLSEstablished.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSHandshake(String host,  bool[] abort) {
		if (OnTLSHandshake != null) {
			JadesverifierTLSHandshakeEventArgs _e = new JadesverifierTLSHandshakeEventArgs();
			_e.Charset = _obj.IP();
			_e._Host = host;
			_e._Abort = abort[0];
			try {
				if (invoker != null && invoker.InvokeRequired) { 
					lock (_syncObj) {
						IAsyncResult asyncResult = invoker.BeginInvoke(OnTLSHandshake, new object[2] { this, _e });
						while (!asyncResult.IsCompleted) sbx220w.zz.H(_syncObj, 10);
						invoker.EndInvoke(asyncResult);
					}
				} else
					OnTLSHandshake(this, _e);
			}
			catch (Exception _ex) {
				sbx220w.zi _le = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ((_ex.Message == null) ? "" : _ex.Message));
				if (OnError != null) {
					JadesverifierErrorEventArgs _e2 = new JadesverifierErrorEventArgs();
					_e2._ErrorCode = _le.p();
					_e2._Description = _le.W();
					OnError(this, _e2);
				}
				_obj.f(_le);
			}
			// Written back unchanged when no handler modified it.
			abort[0] = _e._Abort;
		}
	}

	/// <summary>
	/// Receives only the host. Nothing is copied back.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTLSShutdown(String host) {
		if (OnTLSShutdown != null) {
			JadesverifierTLSShutdownEventArgs _e = new JadesverifierTLSShutdownEventArgs();
			_e.Charset = _obj.IP();
			_e._Host = host;
			try {
				if (invoker != null && invoker.InvokeRequired) { 
					lock (_syncObj) {
						IAsyncResult asyncResult = invoker.BeginInvoke(OnTLSShutdown, new object[2] { this, _e });
						while (!asyncResult.IsCompleted) sbx220w.zz.H(_syncObj, 10);
						invoker.EndInvoke(asyncResult);
					}
				} else
					OnTLSShutdown(this, _e);
			}
			catch (Exception _ex) {
				// Same error routing as the other Fire methods.
				sbx220w.zi _le = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ((_ex.Message == null) ? "" : _ex.Message));
				if (OnError != null) {
					JadesverifierErrorEventArgs _e2 = new JadesverifierErrorEventArgs();
					_e2._ErrorCode = _le.p();
					_e2._Description = _le.W();
					OnError(this, _e2);
				}
				_obj.f(_le);
			}
			
		}
	}

	#endregion

	/// <summary>
	/// Each read wraps the engine's list in a new CertificateList, so two reads give two wrapper
	/// objects. The settable lists pass false to the wrapper, and the get-only lists pass true.
	/// </summary>
	[Browsable(false)]
	[Category("JAdESVerifier")]
	[Description("The certificates that must be rejected as trust anchors.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public CertificateList BlockedCertificates {
		get {
			try {
				// A null result from the engine reads as null rather than an empty wrapper.
				sbx220w.QnT _ret = _obj.iP();
				return (_ret == null) ? null : new CertificateList(_ret, false,0);
			}
			catch (sbx220w.zi _ex) {
				// Only sbx220w.zi exceptions are translated here; any other exception propagates
				// unchanged.
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				// Assigning null passes null to the engine. Otherwise the wrapper's underlying
				// object is handed over as sbx220w.QnT.
				_obj.QG((value == null) ? null : (sbx220w.QnT) value.GetUnderlyingObject());
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}

	/// <summary>
	/// Get-only, and passes true to the wrapper like the other get-only lists.
	/// </summary>
	[Browsable(false)]
	[Category("JAdESVerifier")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("A collection of certificates included in the electronic signature.")]
	public CertificateList Certificates {
		get {
			try {
				sbx220w.QnT _ret = _obj.ih();
				return (_ret == null) ? null : new CertificateList(_ret, true,0);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}

	/// <summary>
	/// Wraps the engine's CRL list anew on each read and passes true, as the other get-only lists
	/// do.
	/// </summary>
	[Browsable(false)]
	[Category("JAdESVerifier")]
	[Description("A collection of certificate revocation lists embedded into the signature by the signer.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public CRLList CRLs {
		get {
			try {
				sbx220w.Qnv _ret = _obj.ik();
				return (_ret == null) ? null : new CRLList(_ret, true,0);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}

	/// <summary>
	/// Settable list built the same way as BlockedCertificates and stored through _obj.QO.
	/// </summary>
	[Browsable(false)]
	[Category("JAdESVerifier")]
	[Description("Additional certificates for chain validation.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public CertificateList KnownCertificates {
		get {
			try {
				sbx220w.QnT _ret = _obj.ii();
				return (_ret == null) ? null : new CertificateList(_ret, false,0);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				// The wrapper's underlying object is cast to sbx220w.QnT, the type the getter
				// receives.
				_obj.QO((value == null) ? null : (sbx220w.QnT) value.GetUnderlyingObject());
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxException(_ex);
			}
			
		}
	}

	/// <summary>
	/// Settable CRL list; the setter casts the underlying object to sbx220w.Qnv.
	/// </summary>
	[Browsable(false)]
	[Category("JAdESVerifier")]
	[Description("Additional CRLs for chain validation.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public CRLList KnownCRLs {
		get {
			try {
				sbx220w.Qnv _ret = _obj.iV();
				return (_ret == null) ? null : new CRLList(_ret, false,0);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				_obj.Qw((value == null) ? null : (sbx220w.Qnv) value.GetUnderlyingObject());
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxException(_ex);
			}
			
		}
	}

	/// <summary>
	/// Settable OCSP response list; the setter casts the underlying object to sbx220w.QnH.
	/// </summary>
	[Browsable(false)]
	[Category("JAdESVerifier")]
	[Description("Additional OCSP responses for chain validation.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public OCSPResponseList KnownOCSPs {
		get {
			try {
				sbx220w.QnH _ret = _obj.iR();
				return (_ret == null) ? null : new OCSPResponseList(_ret, false,0);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				_obj.Qr((value == null) ? null : (sbx220w.QnH) value.GetUnderlyingObject());
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}

	[Browsable(false)]
	[Category("JAdESVerifier")]
	[Description("A collection of OCSP responses embedded into the signature.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public OCSPResponseList OCSPs {
		get {
			try {
				sbx220w.QnH _ret = _obj.@in();
				return (_ret == null) ? null : new OCSPResponseList(_ret, true,0);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}

	/// <summary>
	/// Read-only in the property grid and kept out of generated code by ShouldSerializeProxy. Each
	/// read wraps the engine's settings in a new object. Errors here become
	/// SecureBlackboxJadesverifierException rather than SecureBlackboxException.
	/// </summary>
	[Browsable(true)]
	[Category("JAdESVerifier")]
	[Description("The proxy server settings.")]
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public ProxySettings Proxy {
		get {
			try {
				sbx220w.Dv _ret = _obj.im();
				return (_ret == null) ? null : new ProxySettings(_ret);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
	}
	/// <summary>
	/// Follows the designer's ShouldSerialize naming convention: returning false stops the designer
	/// from writing Proxy into generated code.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeProxy() {
		return false;
	}

	/// <summary>
	/// Get-only list of signatures, wrapped from sbx220w.vE and passed true like the other get-only
	/// lists.
	/// </summary>
	[Browsable(false)]
	[Category("JAdESVerifier")]
	[Description("Provides details of all signatures found in the JWS/JAdES signature.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public JAdESSignatureList Signatures {
		get {
			try {
				sbx220w.vE _ret = _obj.NO();
				return (_ret == null) ? null : new JAdESSignatureList(_ret, true,0);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}

	/// <summary>
	/// Read-only in the grid, with the same serialization opt-out and exception type as Proxy.
	/// </summary>
	[Browsable(true)]
	[Category("JAdESVerifier")]
	[Description("Manages network connection settings.")]
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public SocketSettings SocketSettings {
		get {
			try {
				sbx220w.Db _ret = _obj.iB();
				return (_ret == null) ? null : new SocketSettings(_ret);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
	}
	/// <summary>
	/// Returning false keeps SocketSettings out of designer-generated code.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSocketSettings() {
		return false;
	}

	[Browsable(false)]
	[Category("JAdESVerifier")]
	[Description("Contains a collection of timestamps for the processed document.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public TimestampInfoList Timestamps {
		get {
			try {
				sbx220w.@in _ret = _obj.iE();
				return (_ret == null) ? null : new TimestampInfoList(_ret, true,0);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}

	/// <summary>
	/// Settable certificate list. Its getter passes false like the other settable lists.
	/// </summary>
	[Browsable(false)]
	[Category("JAdESVerifier")]
	[Description("The TLS client certificate chain.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public CertificateList TLSClientChain {
		get {
			try {
				sbx220w.QnT _ret = _obj.@is();
				return (_ret == null) ? null : new CertificateList(_ret, false,0);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				_obj.QK((value == null) ? null : (sbx220w.QnT) value.GetUnderlyingObject());
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxException(_ex);
			}
			
		}
	}

	/// <summary>
	/// Get-only and wrapped with true, unlike TLSClientChain.
	/// </summary>
	[Browsable(false)]
	[Category("JAdESVerifier")]
	[Description("The TLS server's certificate chain.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public CertificateList TLSServerChain {
		get {
			try {
				sbx220w.QnT _ret = _obj.iQ();
				return (_ret == null) ? null : new CertificateList(_ret, true,0);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
	}

	/// <summary>
	/// Read-only in the grid, with the same serialization opt-out and exception type as Proxy.
	/// </summary>
	[Browsable(true)]
	[Category("JAdESVerifier")]
	[Description("Manages TLS layer settings.")]
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public TLSSettings TLSSettings {
		get {
			try {
				sbx220w.zQ _ret = _obj.iC();
				return (_ret == null) ? null : new TLSSettings(_ret);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
	}
	/// <summary>
	/// Returning false keeps TLSSettings out of designer-generated code.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeTLSSettings() {
		return false;
	}

	/// <summary>
	/// Settable list stored through _obj.Qn.
	/// </summary>
	[Browsable(false)]
	[Category("JAdESVerifier")]
	[Description("A list of trusted certificates for chain validation.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public CertificateList TrustedCertificates {
		get {
			try {
				sbx220w.QnT _ret = _obj.@if();
				return (_ret == null) ? null : new CertificateList(_ret, false,0);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxException(_ex);
			}
		}
		set {
			try {
				_obj.Qn((value == null) ? null : (sbx220w.QnT) value.GetUnderlyingObject());
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxException(_ex);
			}
			
		}
	}


	/// <summary>
	/// Read-only. Like the other scalar properties below, errors become
	/// SecureBlackboxJadesverifierException.
	/// </summary>
	[Browsable(false)]
	[Category("JAdESVerifier")]
	[Description("The cumulative validity of all signatures.")]
	[DefaultValue(false)]
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool AllSignaturesValid {
		get {
			try {
				return _obj.iu();
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
	}
	
	/// <summary>
	/// The constructor writes true through the same setter, matching the declared default.
	/// </summary>
	[Browsable(true)]
	[Category("JAdESVerifier")]
	[Description("Specifies whether component should validate any present signatures when the JWS/JAdES signature is opened.")]
	[DefaultValue(true)]
	public bool AutoValidateSignatures {
		get {
			try {
				return _obj.iL();
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
		set {
			try {
				_obj.Qp(value);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
			
		}
	}

	/// <summary>
	/// The constructor writes false through _obj.kq, the setter used here.
	/// </summary>
	[Browsable(true)]
	[Category("JAdESVerifier")]
	[Description("Specifies if the JWS compact serialization to be used.")]
	[DefaultValue(false)]
	public bool CompactForm {
		get {
			try {
				return _obj.M();
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
		set {
			try {
				_obj.kq(value);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
			
		}
	}

	/// <summary>
	/// Read-only and hidden from both the grid and serialization.
	/// </summary>
	[Browsable(false)]
	[Category("JAdESVerifier")]
	[Description("Specifies payload content type.")]
	[DefaultValue("")]
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string ContentType {
		get {
			try {
				return _obj.U();
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
	}

	/// <summary>
	/// The getter returns whatever _obj.l() yields.
	/// </summary>
	[Browsable(false)]
	[Category("JAdESVerifier")]
	[Description("Use this property to pass a payload or an object data to component in the byte array form.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public byte[] DataBytes {
		get {
			try {
				return _obj.l();
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
		set {
			try {
				// The setter clones the array, so later edits to the caller's array do not reach
				// the engine. Null passes through as null.
				_obj.V((value == null) ? null : (byte[]) value.Clone());
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
			
		}
	}

	/// <summary>
	/// Cleared to an empty string by the constructor through _obj.R.
	/// </summary>
	[Browsable(true)]
	[Category("JAdESVerifier")]
	[Description("A path to a file containing a payload or an object data.")]
	[DefaultValue("")]
	public string DataFile {
		get {
			try {
				return _obj.Y();
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
		set {
			try {
				_obj.R(value);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
			
		}
	}

	/// <summary>
	/// Read through the engine cast to sbx220w.vL and written through _obj directly.
	/// </summary>
	[Browsable(false)]
	[Category("JAdESVerifier")]
	[Description("A stream containing a payload or an object data.")]
	[DefaultValue(null)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public System.IO.Stream DataStream {
		get {
			try {
				return ((sbx220w.vL)_obj).V();
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
		set {
			try {
				_obj.p(value);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
			
		}
	}

	/// <summary>
	/// String form of the data, read with _obj.Q and written with _obj.J.
	/// </summary>
	[Browsable(false)]
	[Category("JAdESVerifier")]
	[Description("Use this property to pass a payload or an object data to component in the string form.")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string DataString {
		get {
			try {
				return _obj.Q();
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
		set {
			try {
				_obj.J(value);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
			
		}
	}

	/// <summary>
	/// The constructor sets this to false through _obj.n.
	/// </summary>
	[Browsable(true)]
	[Category("JAdESVerifier")]
	[Description("Specifies whether a detached signature should be produced or verified.")]
	[DefaultValue(false)]
	public bool Detached {
		get {
			try {
				return _obj.W();
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
		set {
			try {
				_obj.n(value);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
			
		}
	}

	/// <summary>
	/// The constructor sets this to false through _obj.g.
	/// </summary>
	[Browsable(true)]
	[Category("JAdESVerifier")]
	[Description("Specifies whether a payload should be extracted.")]
	[DefaultValue(false)]
	public bool ExtractPayload {
		get {
			try {
				return _obj.Z();
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
		set {
			try {
				_obj.g(value);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
			
		}
	}

	/// <summary>
	/// The getter and setter are the two overloads of _obj.d, with no argument and with a bool.
	/// </summary>
	[Browsable(true)]
	[Category("JAdESVerifier")]
	[Description("Reserved.")]
	[DefaultValue(false)]
	public bool FIPSMode {
		get {
			try {
				return _obj.d();
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
		set {
			try {
				_obj.d(value);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
			
		}
	}

	/// <summary>
	/// Defaults to true; the constructor writes true through _obj.S.
	/// </summary>
	[Browsable(true)]
	[Category("JAdESVerifier")]
	[Description("Specifies if the flattened signature to be used.")]
	[DefaultValue(true)]
	public bool FlattenedSignature {
		get {
			try {
				return _obj.x();
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
		set {
			try {
				_obj.S(value);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
			
		}
	}

	/// <summary>
	/// The constructor writes false through _obj.QT.
	/// </summary>
	[Browsable(true)]
	[Category("JAdESVerifier")]
	[Description("Makes the component tolerant to chain validation errors.")]
	[DefaultValue(false)]
	public bool IgnoreChainValidationErrors {
		get {
			try {
				return _obj.iO();
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
		set {
			try {
				_obj.QT(value);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
			
		}
	}

	/// <summary>
	/// Read through the sbx220w.xr cast. The setter clones the array, as DataBytes does.
	/// </summary>
	[Browsable(false)]
	[Category("JAdESVerifier")]
	[Description("Use this property to pass the input to component in the byte array form.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public byte[] InputBytes {
		get {
			try {
				return ((sbx220w.xr)_obj).O();
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
		set {
			try {
				_obj.x((value == null) ? null : (byte[]) value.Clone());
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
			
		}
	}

	/// <summary>
	/// Written through the sbx220w.xr cast, the same call the constructor uses to clear it.
	/// </summary>
	[Browsable(true)]
	[Category("JAdESVerifier")]
	[Description("The file to be signed.")]
	[DefaultValue("")]
	public string InputFile {
		get {
			try {
				return _obj.C();
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
		set {
			try {
				((sbx220w.xr)_obj).b(value);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
			
		}
	}

	/// <summary>
	/// Read through the sbx220w.xr cast and written through _obj.i.
	/// </summary>
	[Browsable(false)]
	[Category("JAdESVerifier")]
	[Description("Stream containing the JWS/JAdES signature.")]
	[DefaultValue(null)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public System.IO.Stream InputStream {
		get {
			try {
				return ((sbx220w.xr)_obj).Q();
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
		set {
			try {
				_obj.i(value);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
			
		}
	}

	/// <summary>
	/// String form of the input, read with _obj.H and written with _obj.b.
	/// </summary>
	[Browsable(false)]
	[Category("JAdESVerifier")]
	[Description("Use this property to pass the input to component in the string form.")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string InputString {
		get {
			try {
				return _obj.H();
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
		set {
			try {
				_obj.b(value);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
			
		}
	}

	/// <summary>
	/// The constructor writes false through _obj.Qc.
	/// </summary>
	[Browsable(true)]
	[Category("JAdESVerifier")]
	[Description("Switches the component to the offline mode.")]
	[DefaultValue(false)]
	public bool OfflineMode {
		get {
			try {
				return _obj.iw();
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
		set {
			try {
				_obj.Qc(value);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
			
		}
	}

	/// <summary>
	/// Read-only. Its getter returns whatever _obj.E() yields.
	/// </summary>
	[Browsable(false)]
	[Category("JAdESVerifier")]
	[Description("Use this property to read the output the component object has produced.")]
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public byte[] OutputBytes {
		get {
			try {
				return _obj.E();
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
	}

	/// <summary>
	/// Cleared to an empty string by the constructor through _obj.Qy.
	/// </summary>
	[Browsable(true)]
	[Category("JAdESVerifier")]
	[Description("Defines where to save the signature.")]
	[DefaultValue("")]
	public string OutputFile {
		get {
			try {
				return _obj.a();
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
		set {
			try {
				_obj.Qy(value);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
			
		}
	}

	/// <summary>
	/// Read through the sbx220w.xr cast and written through _obj.QQ.
	/// </summary>
	[Browsable(false)]
	[Category("JAdESVerifier")]
	[Description("The stream where the signature would be saved.")]
	[DefaultValue(null)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public System.IO.Stream OutputStream {
		get {
			try {
				return ((sbx220w.xr)_obj).x();
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
		set {
			try {
				_obj.QQ(value);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
			
		}
	}

	/// <summary>
	/// Read-only string form of the output.
	/// </summary>
	[Browsable(false)]
	[Category("JAdESVerifier")]
	[Description("Use this property to read the output the component object has produced.")]
	[DefaultValue("")]
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string OutputString {
		get {
			try {
				return _obj.S();
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
	}

	/// <summary>
	/// Cleared to an empty string by the constructor through _obj.QH.
	/// </summary>
	[Browsable(true)]
	[Category("JAdESVerifier")]
	[Description("Specifies a pre-defined profile to apply when creating the signature.")]
	[DefaultValue("")]
	public string Profile {
		get {
			try {
				return _obj.ij();
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
		set {
			try {
				_obj.QH(value);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
			
		}
	}

	/// <summary>
	/// Stored as an int in the engine: the getter casts the returned integer to the enum and the
	/// setter casts the enum to int. The constructor passes 1 to this setter.
	/// </summary>
	[Browsable(true)]
	[Category("JAdESVerifier")]
	[Description("Specifies the kind(s) of revocation check to perform.")]
	[DefaultValue(JadesverifierRevocationChecks.crcAuto)]
	public JadesverifierRevocationChecks RevocationCheck {
		get {
			try {
				return (JadesverifierRevocationChecks)_obj.iD();
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
		set {
			try {
				_obj.QJ((int) value);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
			
		}
	}

	/// <summary>
	/// Cleared to an empty string by the constructor through _obj.Qv.
	/// </summary>
	[Browsable(true)]
	[Category("JAdESVerifier")]
	[Description("The time point at which signature validity is to be established.")]
	[DefaultValue("")]
	public string ValidationMoment {
		get {
			try {
				return _obj.ia();
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
		}
		set {
			try {
				_obj.Qv(value);
			}
			catch (sbx220w.zi _ex) {
				throw new SecureBlackboxJadesverifierException(_ex);
			}
			
		}
	}

	#endregion
	#region Methods

	/// <summary>
	/// Like each public method below, it first makes the one-time license call to sbx220w.f.L with
	/// this type and the cached key, which may be null, and then sets rtk_pass so later calls skip
	/// it. If that call throws, rtk_pass stays false and the next call tries again. The method then
	/// forwards saveChanges to _obj.t.
	/// </summary>
	public void Close(bool saveChanges) {
		if (!rtk_pass) {
			sbx220w.f.L(832, typeof(Jadesverifier), rtk);
			rtk_pass = true; 
		}
		try {
			_obj.t(saveChanges);
		}
		catch (sbx220w.zi _ex) {
			throw new SecureBlackboxJadesverifierException(_ex);
		}
	}
	
	/// <summary>
	/// The license call runs first, even for NodeID.
	/// </summary>
	public string Config(string configurationString) {
		if (!rtk_pass) {
			sbx220w.f.L(832, typeof(Jadesverifier), rtk);
			rtk_pass = true; 
		}
		// NodeID is answered locally from sbx220w.r.A() and never reaches the engine. Every other
		// string goes through the sbx220w.zp cast.
		if (configurationString == "NodeID") return sbx220w.r.A();
		try {
			return ((sbx220w.zp)_obj).S(configurationString);
		}
		catch (sbx220w.zi _ex) {
			throw new SecureBlackboxJadesverifierException(_ex);
		}
	}

	/// <summary>
	/// Forwards the action id and parameters to _obj.kA and returns its string result.
	/// </summary>
	public string DoAction(string actionID, string actionParams) {
		if (!rtk_pass) {
			sbx220w.f.L(832, typeof(Jadesverifier), rtk);
			rtk_pass = true; 
		}
		try {
			return _obj.kA(actionID, actionParams);
		}
		catch (sbx220w.zi _ex) {
			throw new SecureBlackboxJadesverifierException(_ex);
		}
	}

	/// <summary>
	/// After the license check, forwards to _obj.NN with no arguments.
	/// </summary>
	public void Open() {
		if (!rtk_pass) {
			sbx220w.f.L(832, typeof(Jadesverifier), rtk);
			rtk_pass = true; 
		}
		try {
			_obj.NN();
		}
		catch (sbx220w.zi _ex) {
			throw new SecureBlackboxJadesverifierException(_ex);
		}
	}

	/// <summary>
	/// Forwards the signature index to _obj.Z. Any range check on the index happens in the engine.
	/// </summary>
	public void Revalidate(int sigIndex) {
		if (!rtk_pass) {
			sbx220w.f.L(832, typeof(Jadesverifier), rtk);
			rtk_pass = true; 
		}
		try {
			_obj.Z(sigIndex);
		}
		catch (sbx220w.zi _ex) {
			throw new SecureBlackboxJadesverifierException(_ex);
		}
	}

	/// <summary>
	/// Forwards the signature index to _obj.p.
	/// </summary>
	public void Unsign(int sigIndex) {
		if (!rtk_pass) {
			sbx220w.f.L(832, typeof(Jadesverifier), rtk);
			rtk_pass = true; 
		}
		try {
			_obj.p(sigIndex);
		}
		catch (sbx220w.zi _ex) {
			throw new SecureBlackboxJadesverifierException(_ex);
		}
	}

	/// <summary>
	/// After the license check, forwards to _obj.V with no arguments.
	/// </summary>
	public void Verify() {
		if (!rtk_pass) {
			sbx220w.f.L(832, typeof(Jadesverifier), rtk);
			rtk_pass = true; 
		}
		try {
			_obj.V();
		}
		catch (sbx220w.zi _ex) {
			throw new SecureBlackboxJadesverifierException(_ex);
		}
	}

	#endregion
	#region Constructors and Destructors
	/// <summary>
	/// Parameterless form used by designers. With no container and no key, licensing falls to the
	/// later branches of the full constructor.
	/// </summary>
	public Jadesverifier() : 
		this(null, null) {}
		
	/// <summary>
	/// Key-only form. Any non-null string takes the explicit-key branch unless the first licensing
	/// check passes.
	/// </summary>
	public Jadesverifier(string rtk) : 
		this(null, rtk) {}

	/// <summary>
	/// Container form. It passes no key, so licensing depends on LicenseManager.
	/// </summary>
	public Jadesverifier(IContainer container) : 
		this(container, null) {}
		
	/// <summary>
	/// Adding the component to the container first means that disposing the container disposes this
	/// component too.
	/// </summary>
	public Jadesverifier(IContainer container, string rtk) {
		if (container != null) {
			container.Add(this);
		}
		
		// Sbx220w.c.L is called before the engine exists.
		sbx220w.c.L();
		// An sbx220w.zi from any step in this block is swallowed and construction continues. The
		// default calls after the failing one are skipped, and _obj stays null if its own
		// constructor threw.
		try {
			// The lock object must exist first because the engine's constructor receives it.
			_syncObj = new Object();
			_obj = new sbx220w.aQ(this, _syncObj);
			// Each call here writes a starting value through the setter its property uses, in line
			// with the DefaultValue attributes. For example, Qp(true) is AutoValidateSignatures
			// and S(true) is FlattenedSignature.
			_obj.Qp(true);
			_obj.kq(false);
			_obj.R("");
			_obj.n(false);
			_obj.g(false);
			_obj.d(false);
			_obj.S(true);
			_obj.QT(false);
			((sbx220w.xr)_obj).b("");
			_obj.Qc(false);
			_obj.Qy("");
			_obj.QH("");
			// RevocationCheck's setter receives 1 here.
			_obj.QJ(1);
			_obj.Qv("");
		}
		catch (sbx220w.zi) {}
		// First licensing branch: when sbx220w.Qyy.H() returns true, the one-time call is marked
		// done and no key is stored.
		if (sbx220w.Qyy.H()) {
			rtk_pass = true;
		}
		else if ((object)rtk != null) {
			// An explicit key is stored, the license call is made immediately and the key is
			// passed to sbx220w.c.A, so later method calls skip the check.
			this.rtk = rtk;
			sbx220w.f.L(832, typeof(Jadesverifier), rtk);
			rtk_pass = true;
			sbx220w.c.A(rtk);
		} 
		else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
			// Locking on typeof(LicenseManager) serializes threads here, because CurrentContext is
			// process-wide state.
			lock(typeof(LicenseManager)) {
				LicenseContext old = LicenseManager.CurrentContext;
				try {
					// A context of type sbx220w.O is installed and locked for the duration of
					// Validate.
					LicenseManager.CurrentContext = new sbx220w.O();
					LicenseManager.LockContext(licenseManagerLock);
					// The returned License is discarded and any exception is swallowed, so this
					// branch never fails construction and leaves lob null.
					LicenseManager.Validate(typeof(Jadesverifier), this);
				} catch {}
				finally {
					// Unlocking must come before the old context is restored, because
					// CurrentContext cannot be reassigned while it is locked.
					LicenseManager.UnlockContext(licenseManagerLock);
					LicenseManager.CurrentContext = old;
				}
			}
		} 
		else {
			// Default branch. LicenseManager.Validate throws LicenseException if no license is
			// granted, which makes construction fail here. The License it returns is kept so it
			// can be disposed.
			this.lob = LicenseManager.Validate(typeof(Jadesverifier), this);
		}
	}

	/// <summary>
	/// Disposes the license first and clears lob so a second call skips it, then disposes _obj if
	/// it was created.
	/// </summary>
	private void MyDispose()	{
		if (lob != null) {
			lob.Dispose();
			lob = null;
		}
		if (_obj != null) _obj.Dispose();
	}
	#endregion
	#region IDisposable
	
	/// <summary>
	/// MyDispose runs regardless of the disposing flag, and the finally block ensures Component's
	/// own Dispose runs even if MyDispose throws.
	/// </summary>
	protected override void Dispose(bool disposing) {
		try {
		MyDispose();
		}
		finally {
		base.Dispose(disposing);
		}
	}
	
	#endregion
}
}
