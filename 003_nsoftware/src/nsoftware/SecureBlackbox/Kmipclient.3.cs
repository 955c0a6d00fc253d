/*
 * Exposes a KMIP client as a designer-friendly Component that holds little state of its own.
 * Almost every public property and operation forwards to the Qvw instance built in the
 * constructor, and each rewraps exceptions of type zi as SecureBlackboxKmipclientException or
 * SecureBlackboxException. Events travel the other way. The Fire* methods, hidden from editor
 * browsing, build an event-args object and run the subscribed handler, either directly or
 * marshalled through the InvokeThrough control. They then copy any writable result back into the
 * one-element array the caller passed. Licensing is settled in the constructor, and the rtk_pass
 * flag records whether the f.L(211, ...) call has already been made.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using sbx220w;

namespace nsoftware.SecureBlackbox {
/// <summary>
/// DefaultEvent makes the designer create an OnTLSShutdown handler when the component is
/// double-clicked. LicenseProvider names the provider type that LicenseManager.Validate consults
/// for this class in the constructor.
/// </summary>
[DefaultEvent("OnTLSShutdown")]
[LicenseProvider(typeof(KmipclientExtraValues))]
public class Kmipclient : Component, IDisposable
, QvG, za {
		
	  /// <summary>
	  /// This static object serves only as the key passed to LicenseManager.LockContext and
	  /// UnlockContext in the constructor, so the same instance must be used for both calls.
	  /// </summary>
	  private static readonly object licenseManagerLock = new object();public delegate void OnErrorHandler(object sender, KmipclientErrorEventArgs e);
public delegate void OnExternalSignHandler(object sender, KmipclientExternalSignEventArgs e);
public delegate void OnNotificationHandler(object sender, KmipclientNotificationEventArgs e);
public delegate void OnSupercoreInterceptHandler(object sender, KmipclientSupercoreInterceptEventArgs e);
public delegate void OnTLSCertNeededHandler(object sender, KmipclientTLSCertNeededEventArgs e);
public delegate void OnTLSCertValidateHandler(object sender, KmipclientTLSCertValidateEventArgs e);
public delegate void OnTLSEstablishedHandler(object sender, KmipclientTLSEstablishedEventArgs e);
public delegate void OnTLSHandshakeHandler(object sender, KmipclientTLSHandshakeEventArgs e);
public delegate void OnTLSShutdownHandler(object sender, KmipclientTLSShutdownEventArgs e);
	  	  /// <summary>
	  	  /// Every property and operation forwards to this Qvw. It is created once in the
	  	  /// constructor, receives this component and syncObj, and is disposed in MyDispose.
	  	  /// </summary>
	  	  Qvw obj;
  /// <summary>
  /// Passed to Qvw at construction and held as the lock around every marshalled event call. The
  /// public SyncRoot property does not read this field; it goes through obj cast to zp.
  /// </summary>
  object syncObj;
    	
  /// <summary>
  /// The runtime license key. It is null until the two-argument constructor receives one, the
  /// RuntimeLicense setter stores one, or the RuntimeLicense getter fetches one through f.S.
  /// </summary>
  string rtk;
  /// <summary>
  /// Holds the License granted by LicenseManager.Validate, but only on the constructor's final
  /// branch. MyDispose releases it.
  /// </summary>
  License lob;
  /// <summary>
  /// Backing fields for the nine events. The event accessors update them with compare-exchange
  /// loops, and each Fire* method reads the matching field to decide whether to do anything.
  /// </summary>
  private OnSupercoreInterceptHandler onSupercoreInterceptHandler;
private OnErrorHandler onErrorHandler;
private OnExternalSignHandler onExternalSignHandler;
private OnNotificationHandler onNotificationHandler;
private OnTLSCertNeededHandler onTLSCertNeededHandler;
private OnTLSCertValidateHandler onTLSCertValidateHandler;
private OnTLSEstablishedHandler onTLSEstablishedHandler;
private OnTLSHandshakeHandler onTLSHandshakeHandler;
private OnTLSShutdownHandler onTLSShutdownHandler;
/// <summary>
/// When set, handlers run on this control's thread whenever InvokeRequired is true. When null, they
/// run on whichever thread called the Fire* method.
/// </summary>
Control invoker;
	  /// <summary>
	  /// GetHttpContext returns this value when it is non-null. Otherwise it falls back to
	  /// GetHttpContextBase.
	  /// </summary>
	  private static object httpCtx = null;
	
  	/// <summary>
  	/// Always returns null, so GetHttpContext is non-null only when httpCtx holds a value.
  	/// </summary>
  	private static object GetHttpContextBase() {
	  	return null;
	}
	
  	/// <summary>
  	/// Any exception here becomes null. The constructor uses the result only as a presence test
  	/// that selects its third licensing branch.
  	/// </summary>
  	private static object GetHttpContext() {
	  	try {
		  	return httpCtx ?? GetHttpContextBase();
		} catch {
		  	return null;
		}
	}
  	
  	/// <summary>
  	/// The three shorter constructors all chain to the (container, rtk) constructor and pass null
  	/// for whatever they lack. All setup and licensing therefore happens in one place.
  	/// </summary>
  	public Kmipclient() : this(null, null) {
  	}
  	
  	public Kmipclient(String rtk) : this(null, rtk) {
  	}

  	public Kmipclient(IContainer container) : this(container, null) {
  	}
  	
	///<include file='Kmipclient.xml' path='contents/constructor'/>
  	bool rtk_pass = false;
  	/// <summary>
  	/// Work happens in a fixed order. First the component joins the container, then c.L() runs.
  	/// Next syncObj and obj are created and obj gets initial values. Last, one of four licensing
  	/// branches runs.
  	/// </summary>
  	public Kmipclient(IContainer container, String rtk) {
	  	if (container != null)
		  	container.Add(this);
	  	
	  	c.L();
	  	try {
			// syncObj must exist before Qvw is constructed, because the same instance is handed to
			// it and later locked by the Fire* methods.
			syncObj = new Object();
		  	obj = new Qvw(this, syncObj);
		  	
		  	// The calls below use the same Qvw setters as the public properties, in this order:
		  	// DataFile (l), EncoderType (g), FIPSMode (d), Host (J), InputFile (H), OutputFile
		  	// (p), Password (S), Port (Y) and Username (K). Each starts at empty, zero or false.
		  	obj.l("");

			obj.g(0);

			obj.d(false);

			obj.J("");

			obj.H("");

			obj.p("");

			obj.S("");

			obj.Y(0);

			obj.K("");

	  	} catch (zi e) {
		}
	  	
		// The branches are tested in order and only the first match runs. A true Qyy.H() only sets
		// the flag. An explicit key is stored and registered. A web context at runtime validates
		// under a temporary license context. Anything else validates normally and keeps the
		// License.
		if (Qyy.H()) {
			rtk_pass = true;
		}
		else if (rtk != null) {
			this.rtk = rtk;
		  	// Making the f.L call here and setting rtk_pass means the operation methods skip their
		  	// own first-call f.L. The key is also passed to c.A, as the RuntimeLicense setter
		  	// does.
		  	f.L(211, typeof(Kmipclient), rtk);
			rtk_pass = true;
			c.A(rtk);
		} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
		  	// LicenseManager.CurrentContext is process-wide. Locking on typeof(LicenseManager)
		  	// keeps two components built on different threads from interleaving their swap and
		  	// restore.
		  	lock (typeof(LicenseManager)) {
			  	LicenseContext savedLicenseContext = LicenseManager.CurrentContext;
			  	try {
					// Validate consults CurrentContext, so this replacement O instance (a
					// LicenseContext) is what the validation below sees. The License returned on
					// this branch is not stored in lob, and rtk_pass stays false.
					LicenseManager.CurrentContext = new O();
					LicenseManager.LockContext(licenseManagerLock);
				  	// An exception from Validate is swallowed by the catch below, so construction
				  	// continues on this branch either way.
				  	System.ComponentModel.LicenseManager.Validate(typeof(Kmipclient), this);
			  	} catch (Exception) {
			  	} finally {
					// Unlocking must come before restoring. While the context is locked, assigning
					// LicenseManager.CurrentContext throws, so the assignment in the next line
					// would fail.
					LicenseManager.UnlockContext(licenseManagerLock);
					LicenseManager.CurrentContext = savedLicenseContext;
			  	}
		  	}
		} else {
		  	// LicenseManager.Validate throws LicenseException when no license is granted. On this
		  	// branch that exception escapes the constructor. On success the License is kept so
		  	// MyDispose can release it.
		  	this.lob = System.ComponentModel.LicenseManager.Validate(typeof(Kmipclient), this);
		}
  	}

	
	/// <summary>
	/// Releases the License first, then the Qvw. Setting lob to null means a repeated call does not
	/// dispose the License twice.
	/// </summary>
	private void MyDispose()
	{
	  if(lob != null)
		{
		  lob.Dispose();
		  lob = null;
		}
		
	  if(obj != null)
		  obj.Dispose();
	}

	/// <summary>
	/// The getter returns a cached non-empty key as it is. Otherwise it asks f.S(211,
	/// typeof(Kmipclient), ref ctx), with ctx starting at 0, and ignores any exception. A non-empty
	/// result is passed to c.A, and null is reported as "".
	/// </summary>
	[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Runtime license key (derived automatically from the development license)."), DefaultValue(""), Category("KMIPClient")]
public string RuntimeLicense {
	  get { 
			if (rtk != null && rtk.Length > 0) return rtk;
			try { int ctx = 0; 
		  	rtk = f.S(211, typeof(Kmipclient), ref ctx); 
		  	} catch (Exception e) {
			}
		  	if (!string.IsNullOrEmpty(rtk)) {
			  	c.A(rtk);
		  	}
			// For example, when f.S throws and rtk was null, the getter returns "" and rtk stays
			// null. The next read tries f.S again.
			return rtk ?? ""; }
	  // The value "-" clears the key and passes "" to c.A, so the next get fetches afresh through
	  // f.S. Null and empty values are ignored entirely and leave the current key in place.
	  set { 		if (value == "-") {
			  	rtk = null;
				  c.A("");
			  	
		  	return;
		  	}
		  	if (value != null && value.Length > 0) {
			    rtk = value;
			    c.A(rtk);
		  	} }
	}


	/// <summary>
	/// MyDispose runs inside try so base.Dispose always runs, even if releasing the License or the
	/// Qvw throws. The disposing flag is not consulted before MyDispose.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
    	try {
			MyDispose();
    	} finally {
			base.Dispose(disposing);
		}
	}



  	/// <summary>
  	/// The getter returns a fixed build string and the setter discards its value. The property
  	/// exists so the designer can show it with the About editor.
  	/// </summary>
  	[Description("Information about the component. Click to visit the product web page."), DefaultValue("SecureBlackbox 2022 - www.nsoftware.com"), ParenthesizePropertyName(true), Editor(typeof(AboutKmipclientTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
  	public string About { get { return "SecureBlackbox 2022 [Build 8874]"; } set { } }

		/// <summary>
		/// Each event accessor of the nine events follows one pattern. It reads the current
		/// delegate, builds the combined or removed delegate, and lets Interlocked.CompareExchange
		/// store it only if the field still holds what was read. Otherwise it retries, so
		/// concurrent subscriptions are not lost. Removing a handler that was never added leaves
		/// the field unchanged.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
	public event OnSupercoreInterceptHandler OnSupercoreIntercept { add { OnSupercoreInterceptHandler ev; do { ev = this.onSupercoreInterceptHandler; OnSupercoreInterceptHandler ev0 = (OnSupercoreInterceptHandler)Delegate.Combine(ev, value); } while(System.Threading.Interlocked.CompareExchange<OnSupercoreInterceptHandler>(ref this.onSupercoreInterceptHandler, (OnSupercoreInterceptHandler)Delegate.Combine(ev, value), ev) != ev); } remove { OnSupercoreInterceptHandler ev; do { ev = this.onSupercoreInterceptHandler; } while(System.Threading.Interlocked.CompareExchange<OnSupercoreInterceptHandler>(ref this.onSupercoreInterceptHandler, (OnSupercoreInterceptHandler)Delegate.Remove(ev, value), ev) != ev); } } 	[Description("Provides information about errors during KMIP operations.")]
	public event OnErrorHandler OnError { add { OnErrorHandler ev; do { ev = this.onErrorHandler; } while(System.Threading.Interlocked.CompareExchange<OnErrorHandler>(ref this.onErrorHandler, (OnErrorHandler)Delegate.Combine(ev, value), ev) != ev); } remove { OnErrorHandler ev; do { ev = this.onErrorHandler; } while(System.Threading.Interlocked.CompareExchange<OnErrorHandler>(ref this.onErrorHandler, (OnErrorHandler)Delegate.Remove(ev, value), ev) != ev); } } 	[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
	public event OnExternalSignHandler OnExternalSign { add { OnExternalSignHandler ev; do { ev = this.onExternalSignHandler; } while(System.Threading.Interlocked.CompareExchange<OnExternalSignHandler>(ref this.onExternalSignHandler, (OnExternalSignHandler)Delegate.Combine(ev, value), ev) != ev); } remove { OnExternalSignHandler ev; do { ev = this.onExternalSignHandler; } while(System.Threading.Interlocked.CompareExchange<OnExternalSignHandler>(ref this.onExternalSignHandler, (OnExternalSignHandler)Delegate.Remove(ev, value), ev) != ev); } } 	[Description("This event notifies the application about an underlying control flow event.")]
	public event OnNotificationHandler OnNotification { add { OnNotificationHandler ev; do { ev = this.onNotificationHandler; } while(System.Threading.Interlocked.CompareExchange<OnNotificationHandler>(ref this.onNotificationHandler, (OnNotificationHandler)Delegate.Combine(ev, value), ev) != ev); } remove { OnNotificationHandler ev; do { ev = this.onNotificationHandler; } while(System.Threading.Interlocked.CompareExchange<OnNotificationHandler>(ref this.onNotificationHandler, (OnNotificationHandler)Delegate.Remove(ev, value), ev) != ev); } } 	[Description("Fires when a remote TLS party requests a client certificate.")]
	public event OnTLSCertNeededHandler OnTLSCertNeeded { add { OnTLSCertNeededHandler ev; do { ev = this.onTLSCertNeededHandler; } while(System.Threading.Interlocked.CompareExchange<OnTLSCertNeededHandler>(ref this.onTLSCertNeededHandler, (OnTLSCertNeededHandler)Delegate.Combine(ev, value), ev) != ev); } remove { OnTLSCertNeededHandler ev; do { ev = this.onTLSCertNeededHandler; } while(System.Threading.Interlocked.CompareExchange<OnTLSCertNeededHandler>(ref this.onTLSCertNeededHandler, (OnTLSCertNeededHandler)Delegate.Remove(ev, value), ev) != ev); } } 	[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
	public event OnTLSCertValidateHandler OnTLSCertValidate { add { OnTLSCertValidateHandler ev; do { ev = this.onTLSCertValidateHandler; } while(System.Threading.Interlocked.CompareExchange<OnTLSCertValidateHandler>(ref this.onTLSCertValidateHandler, (OnTLSCertValidateHandler)Delegate.Combine(ev, value), ev) != ev); } remove { OnTLSCertValidateHandler ev; do { ev = this.onTLSCertValidateHandler; } while(System.Threading.Interlocked.CompareExchange<OnTLSCertValidateHandler>(ref this.onTLSCertValidateHandler, (OnTLSCertValidateHandler)Delegate.Remove(ev, value), ev) != ev); } } 	[Description("Fires when a TLS handshake with Host successfully completes.")]
	public event OnTLSEstablishedHandler OnTLSEstablished { add { OnTLSEstablishedHandler ev; do { ev = this.onTLSEstablishedHandler; } while(System.Threading.Interlocked.CompareExchange<OnTLSEstablishedHandler>(ref this.onTLSEstablishedHandler, (OnTLSEstablishedHandler)Delegate.Combine(ev, value), ev) != ev); } remove { OnTLSEstablishedHandler ev; do { ev = this.onTLSEstablishedHandler; } while(System.Threading.Interlocked.CompareExchange<OnTLSEstablishedHandler>(ref this.onTLSEstablishedHandler, (OnTLSEstablishedHandler)Delegate.Remove(ev, value), ev) != ev); } } 	[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
	public event OnTLSHandshakeHandler OnTLSHandshake { add { OnTLSHandshakeHandler ev; do { ev = this.onTLSHandshakeHandler; } while(System.Threading.Interlocked.CompareExchange<OnTLSHandshakeHandler>(ref this.onTLSHandshakeHandler, (OnTLSHandshakeHandler)Delegate.Combine(ev, value), ev) != ev); } remove { OnTLSHandshakeHandler ev; do { ev = this.onTLSHandshakeHandler; } while(System.Threading.Interlocked.CompareExchange<OnTLSHandshakeHandler>(ref this.onTLSHandshakeHandler, (OnTLSHandshakeHandler)Delegate.Remove(ev, value), ev) != ev); } } 	[Description("Reports the graceful closure of a TLS connection.")]
	public event OnTLSShutdownHandler OnTLSShutdown { add { OnTLSShutdownHandler ev; do { ev = this.onTLSShutdownHandler; } while(System.Threading.Interlocked.CompareExchange<OnTLSShutdownHandler>(ref this.onTLSShutdownHandler, (OnTLSShutdownHandler)Delegate.Combine(ev, value), ev) != ev); } remove { OnTLSShutdownHandler ev; do { ev = this.onTLSShutdownHandler; } while(System.Threading.Interlocked.CompareExchange<OnTLSShutdownHandler>(ref this.onTLSShutdownHandler, (OnTLSShutdownHandler)Delegate.Remove(ev, value), ev) != ev); } }
	/// <summary>
	/// A plain field with no validation. The value is read on every Fire* call, so changing it
	/// takes effect on the next event.
	/// </summary>
	[Browsable(true), DefaultValue(null), Description("If set to a valid Control, all event calls are synchronized through it.")]
	public Control InvokeThrough { get { return invoker; } set { invoker = value; } }
	/// <summary>
	/// Both get and set go through obj cast to zp, not through the syncObj field. Setting it
	/// therefore does not change the lock the Fire* methods take.
	/// </summary>
	[Description("Gets or sets an object that can be used to synchronize access to this component."), Browsable(false), DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
	public object SyncRoot { get { return ((zp)obj).O(); } set { ((zp)obj).a(value); } }
#pragma warning disable
/// <summary>
/// This is the shared Fire* pattern. With no subscriber nothing happens. Otherwise the event args
/// get obj.IP() as Charset plus the raw parameters, and the handler runs either marshalled or
/// directly. Any exception from it becomes a zi with code -1, which is reported to OnError and then
/// to obj.f.
/// </summary>
[EditorBrowsable (EditorBrowsableState.Never)] public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
	if (onSupercoreInterceptHandler != null) {
		KmipclientSupercoreInterceptEventArgs args = new KmipclientSupercoreInterceptEventArgs();
		args.Charset = obj.IP();

		args._opId = opId;
		args._id = id;
		args._obj = sbbObj;
		try {
			// Marshalling happens only when a control is set and the call comes from a thread
			// other than the control's. On the control's own thread the handler runs directly,
			// which avoids a BeginInvoke the loop below would wait on.
			if (invoker != null && invoker.InvokeRequired) {
			lock (syncObj) {
				// The handler is posted with the argument array { this, args }, matching the
				// (sender, e) delegate signature.
				IAsyncResult result = invoker.BeginInvoke(onSupercoreInterceptHandler, new object[] { this, args });
				while (!result.IsCompleted) {
					// syncObj stays locked across the whole loop. Each pass calls zz.H with
					// syncObj and 10 until the posted call reports IsCompleted.
					zz.H(syncObj, 10);
				}
				// Control.EndInvoke rethrows any exception the handler raised on the UI thread, so
				// marshalled and direct calls both reach the same catch.
				invoker.EndInvoke(result);
			}
			} else {
				onSupercoreInterceptHandler(this, args);
			}		} catch (Exception e) {

	// The message names the event, followed by the handler's own message. For example, a handler
	// that throws "disk full" yields code -1 with "An unhandled error occurred in the
	// SupercoreIntercept event handler: disk full".
	zi cex = new zi(e, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + e.Message);

	// OnError is called here directly on the current thread, not through InvokeThrough. The call
	// sits outside the try, so an exception thrown by the OnError handler leaves this method.
	if (onErrorHandler != null) {
		KmipclientErrorEventArgs err = new KmipclientErrorEventArgs();
	
		err._ErrorCode = cex.p();
		err._Description = cex.W();
		
		onErrorHandler(this, err);
	}
	
	// obj.f receives the wrapped error whether or not anyone subscribed to OnError.
	obj.f(cex);
}
	}
}
#pragma warning restore
#pragma warning disable
/// <summary>
/// Follows the shared Fire* pattern with error code and description as parameters. On a handler
/// failure it does not raise OnError again, which would re-enter this same handler; the wrapped
/// error goes only to obj.f.
/// </summary>
[EditorBrowsable (EditorBrowsableState.Never)] public void FireError(int errorCode, string description) {
	if (onErrorHandler != null) {
		KmipclientErrorEventArgs args = new KmipclientErrorEventArgs();
		args.Charset = obj.IP();

		args._ErrorCode = errorCode;
		args._Description = description;
		try {
			if (invoker != null && invoker.InvokeRequired) {
			lock (syncObj) {
				IAsyncResult result = invoker.BeginInvoke(onErrorHandler, new object[] { this, args });
				while (!result.IsCompleted) {
					zz.H(syncObj, 10);
				}
				invoker.EndInvoke(result);
			}
			} else {
				onErrorHandler(this, args);
			}		} catch (Exception e) {

	zi cex = new zi(e, -1, "An unhandled error occurred in the Error event handler: " + e.Message);

	obj.f(cex);
}
	}
}
#pragma warning restore
#pragma warning disable
/// <summary>
/// signedData is an in/out cell. Element 0 seeds the args before the handler runs, and whatever the
/// handler leaves in args._SignedData is written back afterwards. For example, passing { "" } and a
/// handler that supplies "AB12" leaves signedData[0] as "AB12".
/// </summary>
[EditorBrowsable (EditorBrowsableState.Never)] public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
	if (onExternalSignHandler != null) {
		KmipclientExternalSignEventArgs args = new KmipclientExternalSignEventArgs();
		args.Charset = obj.IP();

		args._OperationId = operationId;
		args._HashAlgorithm = hashAlgorithm;
		args._Pars = pars;
		args._Data = data;
		// Reading element 0 requires signedData to be non-null with at least one element. The
		// write-back below has the same requirement.
		args._SignedData = signedData[0];
		try {
			if (invoker != null && invoker.InvokeRequired) {
			lock (syncObj) {
				IAsyncResult result = invoker.BeginInvoke(onExternalSignHandler, new object[] { this, args });
				while (!result.IsCompleted) {
					zz.H(syncObj, 10);
				}
				invoker.EndInvoke(result);
			}
			} else {
				onExternalSignHandler(this, args);
			}		} catch (Exception e) {

	zi cex = new zi(e, -1, "An unhandled error occurred in the ExternalSign event handler: " + e.Message);

	if (onErrorHandler != null) {
		KmipclientErrorEventArgs err = new KmipclientErrorEventArgs();
	
		err._ErrorCode = cex.p();
		err._Description = cex.W();
		
		onErrorHandler(this, err);
	}
	
	obj.f(cex);
}
		// This copy sits after the try/catch, so it also runs when the handler threw, returning
		// whatever value args held at that point. With no subscriber the array is left untouched.
		signedData[0] = args._SignedData;
	}
}
#pragma warning restore
#pragma warning disable
/// <summary>
/// Passes the event identifier and parameter string through unchanged. Nothing is copied back, so
/// handler changes to the args are not returned to the caller.
/// </summary>
[EditorBrowsable (EditorBrowsableState.Never)] public void FireNotification(string eventID, string eventParam) {
	if (onNotificationHandler != null) {
		KmipclientNotificationEventArgs args = new KmipclientNotificationEventArgs();
		args.Charset = obj.IP();

		args._EventID = eventID;
		args._EventParam = eventParam;
		try {
			if (invoker != null && invoker.InvokeRequired) {
			lock (syncObj) {
				IAsyncResult result = invoker.BeginInvoke(onNotificationHandler, new object[] { this, args });
				while (!result.IsCompleted) {
					zz.H(syncObj, 10);
				}
				invoker.EndInvoke(result);
			}
			} else {
				onNotificationHandler(this, args);
			}		} catch (Exception e) {

	zi cex = new zi(e, -1, "An unhandled error occurred in the Notification event handler: " + e.Message);

	if (onErrorHandler != null) {
		KmipclientErrorEventArgs err = new KmipclientErrorEventArgs();
	
		err._ErrorCode = cex.p();
		err._Description = cex.W();
		
		onErrorHandler(this, err);
	}
	
	obj.f(cex);
}
	}
}
#pragma warning restore
#pragma warning disable
/// <summary>
/// Reports the host and the CANames string to the handler. No value flows back through this
/// method's parameters.
/// </summary>
[EditorBrowsable (EditorBrowsableState.Never)] public void FireTLSCertNeeded(string host, string CANames) {
	if (onTLSCertNeededHandler != null) {
		KmipclientTLSCertNeededEventArgs args = new KmipclientTLSCertNeededEventArgs();
		args.Charset = obj.IP();

		args._Host = host;
		args._CANames = CANames;
		try {
			if (invoker != null && invoker.InvokeRequired) {
			lock (syncObj) {
				IAsyncResult result = invoker.BeginInvoke(onTLSCertNeededHandler, new object[] { this, args });
				while (!result.IsCompleted) {
					zz.H(syncObj, 10);
				}
				invoker.EndInvoke(result);
			}
			} else {
				onTLSCertNeededHandler(this, args);
			}		} catch (Exception e) {

	zi cex = new zi(e, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + e.Message);

	if (onErrorHandler != null) {
		KmipclientErrorEventArgs err = new KmipclientErrorEventArgs();
	
		err._ErrorCode = cex.p();
		err._Description = cex.W();
		
		onErrorHandler(this, err);
	}
	
	obj.f(cex);
}
	}
}
#pragma warning restore
#pragma warning disable
/// <summary>
/// accept[0] seeds args._Accept, and the handler's final value is copied back after the try/catch.
/// A handler that leaves it untouched, or no subscriber at all, keeps the caller's original
/// decision.
/// </summary>
[EditorBrowsable (EditorBrowsableState.Never)] public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
	if (onTLSCertValidateHandler != null) {
		KmipclientTLSCertValidateEventArgs args = new KmipclientTLSCertValidateEventArgs();
		args.Charset = obj.IP();

		args._ServerHost = serverHost;
		args._ServerIP = serverIP;
		args._Accept = accept[0];
		try {
			if (invoker != null && invoker.InvokeRequired) {
			lock (syncObj) {
				IAsyncResult result = invoker.BeginInvoke(onTLSCertValidateHandler, new object[] { this, args });
				while (!result.IsCompleted) {
					zz.H(syncObj, 10);
				}
				invoker.EndInvoke(result);
			}
			} else {
				onTLSCertValidateHandler(this, args);
			}		} catch (Exception e) {

	zi cex = new zi(e, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + e.Message);

	if (onErrorHandler != null) {
		KmipclientErrorEventArgs err = new KmipclientErrorEventArgs();
	
		err._ErrorCode = cex.p();
		err._Description = cex.W();
		
		onErrorHandler(this, err);
	}
	
	obj.f(cex);
}
		// This runs even after a handler exception, so the caller receives whatever the handler
		// had set before it threw.
		accept[0] = args._Accept;
	}
}
#pragma warning restore
#pragma warning disable
/// <summary>
/// connectionId is assigned by reference, so the handler sees the caller's own array and any change
/// to its contents is visible to the caller. Only abort[0] is explicitly copied back.
/// </summary>
[EditorBrowsable (EditorBrowsableState.Never)] public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
	if (onTLSEstablishedHandler != null) {
		KmipclientTLSEstablishedEventArgs args = new KmipclientTLSEstablishedEventArgs();
		args.Charset = obj.IP();

		args._Host = host;
		args._Version = version;
		args._Ciphersuite = ciphersuite;
		args._ConnectionId = connectionId;
		args._Abort = abort[0];
		try {
			if (invoker != null && invoker.InvokeRequired) {
			lock (syncObj) {
				IAsyncResult result = invoker.BeginInvoke(onTLSEstablishedHandler, new object[] { this, args });
				while (!result.IsCompleted) {
					zz.H(syncObj, 10);
				}
				invoker.EndInvoke(result);
			}
			} else {
				onTLSEstablishedHandler(this, args);
			}		} catch (Exception e) {

	zi cex = new zi(e, -1, "An unhandled error occurred in the TLSEstablished event handler: " + e.Message);

	if (onErrorHandler != null) {
		KmipclientErrorEventArgs err = new KmipclientErrorEventArgs();
	
		err._ErrorCode = cex.p();
		err._Description = cex.W();
		
		onErrorHandler(this, err);
	}
	
	obj.f(cex);
}
		// Same write-back rule as the other in/out events. With no subscriber, abort[0] keeps the
		// caller's value because this line is inside the outer if.
		abort[0] = args._Abort;
	}
}
#pragma warning restore
#pragma warning disable
/// <summary>
/// abort is an in/out cell read into args before the handler and written back after it, as in
/// FireTLSEstablished.
/// </summary>
[EditorBrowsable (EditorBrowsableState.Never)] public void FireTLSHandshake(string host, bool[] abort) {
	if (onTLSHandshakeHandler != null) {
		KmipclientTLSHandshakeEventArgs args = new KmipclientTLSHandshakeEventArgs();
		args.Charset = obj.IP();

		args._Host = host;
		args._Abort = abort[0];
		try {
			if (invoker != null && invoker.InvokeRequired) {
			lock (syncObj) {
				IAsyncResult result = invoker.BeginInvoke(onTLSHandshakeHandler, new object[] { this, args });
				while (!result.IsCompleted) {
					zz.H(syncObj, 10);
				}
				invoker.EndInvoke(result);
			}
			} else {
				onTLSHandshakeHandler(this, args);
			}		} catch (Exception e) {

	zi cex = new zi(e, -1, "An unhandled error occurred in the TLSHandshake event handler: " + e.Message);

	if (onErrorHandler != null) {
		KmipclientErrorEventArgs err = new KmipclientErrorEventArgs();
	
		err._ErrorCode = cex.p();
		err._Description = cex.W();
		
		onErrorHandler(this, err);
	}
	
	obj.f(cex);
}
		abort[0] = args._Abort;
	}
}
#pragma warning restore
#pragma warning disable
/// <summary>
/// Only the host name is passed. This event returns nothing to the caller.
/// </summary>
[EditorBrowsable (EditorBrowsableState.Never)] public void FireTLSShutdown(string host) {
	if (onTLSShutdownHandler != null) {
		KmipclientTLSShutdownEventArgs args = new KmipclientTLSShutdownEventArgs();
		args.Charset = obj.IP();

		args._Host = host;
		try {
			if (invoker != null && invoker.InvokeRequired) {
			lock (syncObj) {
				IAsyncResult result = invoker.BeginInvoke(onTLSShutdownHandler, new object[] { this, args });
				while (!result.IsCompleted) {
					zz.H(syncObj, 10);
				}
				invoker.EndInvoke(result);
			}
			} else {
				onTLSShutdownHandler(this, args);
			}		} catch (Exception e) {

	zi cex = new zi(e, -1, "An unhandled error occurred in the TLSShutdown event handler: " + e.Message);

	if (onErrorHandler != null) {
		KmipclientErrorEventArgs err = new KmipclientErrorEventArgs();
	
		err._ErrorCode = cex.p();
		err._Description = cex.W();
		
		onErrorHandler(this, err);
	}
	
	obj.f(cex);
}
	}
}
#pragma warning restore
	/// <summary>
	/// Each read builds a new ExternalCrypto wrapper around obj.QQ(), so two reads give different
	/// wrapper objects; a null result stays null. There is no setter, and ReadOnly stops the
	/// property grid from replacing the object.
	/// </summary>
	[Category("KMIPClient"), Description("Provides access to external signing and DC parameters."), ReadOnly (true), Browsable (true), DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
public ExternalCrypto ExternalCrypto {
	  get {
		  try {
			  QOQ val = obj.QQ();
			  return val == null ? null : new ExternalCrypto(val);
		  } catch (zi ex) {
			  throw new SecureBlackboxKmipclientException(ex);
		  }
	  }
	}
	
	/// <summary>
	/// Returning false tells the designer never to emit code for this property, even though
	/// DesignerSerializationVisibility.Content is declared on it.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeExternalCrypto() { return false; }

	/// <summary>
	/// Unlike most properties here, a zi failure is rewrapped as SecureBlackboxException rather
	/// than SecureBlackboxKmipclientException. Each read builds a new KMIPObjectList over obj.Go().
	/// </summary>
	[Category("KMIPClient"), DesignerSerializationVisibility (DesignerSerializationVisibility.Visible), Description("A list of objects returned by GetList ."), Browsable(false)]
	public KMIPObjectList Objects {
	  get {
		  try {
			  QvO val = obj.Go();
			  return val == null ? null : new KMIPObjectList(val, true, 0);
		  } catch (zi ex) {
			  throw new SecureBlackboxException(ex);
		  }
	  }
	}

	/// <summary>
	/// The getter wraps obj.GS() in a new Certificate on each read. The setter passes the unwrapped
	/// object, or null to clear it.
	/// </summary>
	[Browsable(false), Category("KMIPClient"), Description("The certificate to perform operations on."), DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
public Certificate PinnedCert {
	  get {
		  try {
			  Qnc val = obj.GS();
			  return val == null ? null : new Certificate(val);
		  } catch (zi ex) {
			  throw new SecureBlackboxKmipclientException(ex);
		  }
	  }
	  set { try { obj.Z(value != null ? value.Unwrap() : null); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	}
	
	/// <summary>
	/// The designer emits code for PinnedCert only while one is set. This reads the property, so a
	/// getter failure surfaces here too.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializePinnedCert() { return PinnedCert != null; }

	/// <summary>
	/// Same wrap-on-read and unwrap-on-write scheme as PinnedCert, using obj.GH() and obj.VB.
	/// </summary>
	[Browsable(false), Description("The certificate request to perform operations on."), DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden), Category("KMIPClient")]
public CertificateRequest PinnedCertRequest {
	  get {
		  try {
			  ba val = obj.GH();
			  return val == null ? null : new CertificateRequest(val);
		  } catch (zi ex) {
			  throw new SecureBlackboxKmipclientException(ex);
		  }
	  }
	  set { try { obj.VB(value != null ? value.Unwrap() : null); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	}
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializePinnedCertRequest() { return PinnedCertRequest != null; }

	/// <summary>
	/// The underlying settings come from obj cast to QOT. The cast is not inside a zi catch of its
	/// own, so an InvalidCastException would pass through unwrapped.
	/// </summary>
	[Browsable(true), Description("The proxy server settings."), DesignerSerializationVisibility (DesignerSerializationVisibility.Content), Category("KMIPClient"), ReadOnly (true)]
public ProxySettings Proxy {
	  get {
		  try {
			  Dv val = ((QOT)obj).b();
			  return val == null ? null : new ProxySettings(val);
		  } catch (zi ex) {
			  throw new SecureBlackboxKmipclientException(ex);
		  }
	  }
	}
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeProxy() { return false; }

	/// <summary>
	/// A new SocketSettings wrapper is built over obj.i() on every read. It is read-only in the
	/// grid and never serialized, per ShouldSerializeSocketSettings.
	/// </summary>
	[Category("KMIPClient"), Description("Manages network connection settings."), ReadOnly (true), DesignerSerializationVisibility (DesignerSerializationVisibility.Content), Browsable(true)]
public SocketSettings SocketSettings {
	  get {
		  try {
			  Db val = obj.i();
			  return val == null ? null : new SocketSettings(val);
		  } catch (zi ex) {
			  throw new SecureBlackboxKmipclientException(ex);
		  }
	  }
	}
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSocketSettings() { return false; }

	/// <summary>
	/// The setter casts value.GetUnderlyingObject() to QnT. A list backed by another type raises
	/// InvalidCastException, which is not rewrapped because only zi is caught.
	/// </summary>
	[Browsable(false), Description("The TLS client certificate chain."), DesignerSerializationVisibility (DesignerSerializationVisibility.Content), Category("KMIPClient")]
public CertificateList TLSClientChain {
	  get {
		  try {
			  QnT val = obj.GI();
			  return val == null ? null : new CertificateList(val, false, 0);
		  } catch (zi ex) {
			  throw new SecureBlackboxException(ex);
		  }
	  }
	  set { try { obj.VR(value != null ? (QnT)value.GetUnderlyingObject() : null); } catch (zi ex) { throw new SecureBlackboxException(ex); } }
	}

	/// <summary>
	/// Read-only. Each read wraps obj.Gq() in a new CertificateList, passing true where
	/// TLSClientChain passes false.
	/// </summary>
	[Category("KMIPClient"), Description("The TLS server's certificate chain."), DesignerSerializationVisibility (DesignerSerializationVisibility.Visible), Browsable(false)]
public CertificateList TLSServerChain {
	  get {
		  try {
			  QnT val = obj.Gq();
			  return val == null ? null : new CertificateList(val, true, 0);
		  } catch (zi ex) {
			  throw new SecureBlackboxException(ex);
		  }
	  }
	}

	/// <summary>
	/// The returned wrapper exposes settings held by obj. It is shown in the grid but marked
	/// ReadOnly and never serialized, so changes go through its members rather than a setter.
	/// </summary>
	[DesignerSerializationVisibility (DesignerSerializationVisibility.Content), Browsable(true), ReadOnly (true), Description("Manages TLS layer settings."), Category("KMIPClient")]
public TLSSettings TLSSettings {
	  get {
		  try {
			  zQ val = obj.x();
			  return val == null ? null : new TLSSettings(val);
		  } catch (zi ex) {
			  throw new SecureBlackboxKmipclientException(ex);
		  }
	  }
	}
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeTLSSettings() { return false; }

	/// <summary>
	/// Uses the same obj.l setter the constructor called with "", which matches the declared
	/// DefaultValue of "".
	/// </summary>
	[DefaultValue(""), Browsable(true), Category("KMIPClient"), Description("A path to the file containing the unsigned data.")]
public String DataFile {
	  get { try { return obj.Y(); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	  set { try { obj.l(value); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	}

	[Category("KMIPClient"), Description("A stream containing the unsigned data."), DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden), Browsable(false), DefaultValue(null)]
public System.IO.Stream DataStream {
	  get { try { return obj.GL(); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	  set { try { obj.O(value); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	}

	/// <summary>
	/// Values cross to obj as plain ints in both directions. An int with no named member of
	/// KmipclientEncoderTypes still casts without error and comes back as an unnamed enum value.
	/// </summary>
	[Description("Specifies the KMIP encoder type."), DefaultValue(KmipclientEncoderTypes.etTTLV), Browsable(true), Category("KMIPClient")]
public KmipclientEncoderTypes EncoderType {
	  get { try { return (KmipclientEncoderTypes) obj.W(); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	  set { try { obj.g((int) value); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	}

	/// <summary>
	/// The getter goes through obj cast to zp while the setter calls obj.d directly. Both are
	/// wrapped the same way on zi failures.
	/// </summary>
	[Description("Reserved."), DefaultValue(false), Browsable(true), Category("KMIPClient")]
public bool FIPSMode {
	  get { try { return ((zp)obj).d(); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	  set { try { obj.d(value); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	}

	[Browsable(true), Category("KMIPClient"), DefaultValue(""), Description("Specifies the host name of the KMIP server.")]
public String Host {
	  get { try { return obj.n(); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	  set { try { obj.J(value); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	}

	[Browsable(true), DefaultValue(""), Category("KMIPClient"), Description("Path to the file containing data to be signed, verified, encrypted or decrypted.")]
public String InputFile {
	  // The getter calls obj.d() with no arguments, while FIPSMode's setter uses obj.d with a
	  // bool. These are separate overloads, so the two properties do not share storage by name.
	  get { try { return obj.d(); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	  set { try { obj.H(value); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	}

	[Description("A stream containing data to be signed, verified, encrypted or decrypted."), DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden), Category("KMIPClient"), Browsable(false), DefaultValue(null)]
public System.IO.Stream InputStream {
	  get { try { return obj.V(); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	  set { try { obj.E(value); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	}

	[Description("Specifies the file where the signed, encrypted, or decrypted data should be saved."), Category("KMIPClient"), DefaultValue(""), Browsable(true)]
public String OutputFile {
	  get { try { return obj.C(); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	  set { try { obj.p(value); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	}

	[Browsable(false), DefaultValue(null), DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden), Category("KMIPClient"), Description("The stream where the signed, encrypted, or decrypted document should be saved.")]
public System.IO.Stream OutputStream {
	  get { try { return obj.GG(); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	  set { try { obj.f(value); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	}

	[Browsable(true), DefaultValue(""), Category("KMIPClient"), Description("Specifies a password to authenticate to the KMIP server.")]
public String Password {
	  get { try { return obj.t(); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	  set { try { obj.S(value); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	}

	/// <summary>
	/// Starts at 0 because the constructor calls obj.Y(0), matching DefaultValue(0). The value is
	/// passed to obj as it is, with no range check here.
	/// </summary>
	[DefaultValue(0), Category("KMIPClient"), Description("Specifies the port on the KMIP server to connect to."), Browsable(true)]
public int Port {
	  get { try { return obj.R(); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	  set { try { obj.Y(value); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	}

	/// <summary>
	/// There is no setter. The value is cast from the int returned by obj.GK() on every read, so it
	/// reflects whatever obj currently holds.
	/// </summary>
	[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden), DefaultValue(KmipclientSignatureValidationResults.svtValid), Browsable(false), ReadOnly (true), Category("KMIPClient"), Description("The signature validation result.")]
public KmipclientSignatureValidationResults SignatureValidationResult {
	  get { try { return (KmipclientSignatureValidationResults) obj.GK(); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	}

	[Browsable(true), Description("The username to authenticate to the KMIP server."), Category("KMIPClient"), DefaultValue("")]
public String Username {
	  get { try { return obj.b(); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	  // Forwarded as given through obj.K. The constructor's obj.K("") is what makes the initial
	  // value match DefaultValue("").
	  set { try { obj.K(value); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }
	}

	///<include file='Kmipclient.xml' path='contents/method[@name="AddCertificate"]/func'/>
	public string AddCertificate(string certPassword, bool addPrivateKey, string id) { if (!rtk_pass) { f.L(211, typeof(Kmipclient), rtk); rtk_pass = true; } try { return obj.J(certPassword, addPrivateKey, id); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }

	///<include file='Kmipclient.xml' path='contents/method[@name="AddKey"]/func'/>
	public string AddKey(string id) { if (!rtk_pass) { f.L(211, typeof(Kmipclient), rtk); rtk_pass = true; } try { return obj.VJ(id); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }

	///<include file='Kmipclient.xml' path='contents/method[@name="AddPinned"]/func'/>
	public string AddPinned(bool addPrivateKey, string id) { if (!rtk_pass) { f.L(211, typeof(Kmipclient), rtk); rtk_pass = true; } try { return obj.Bv(addPrivateKey, id); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }

	///<include file='Kmipclient.xml' path='contents/method[@name="Config"]/func'/>
	public string Config(string configurationString) { if (!rtk_pass) { f.L(211, typeof(Kmipclient), rtk); rtk_pass = true; } if (configurationString == "NodeID") { return r.A(); } try { return ((zp)obj).S(configurationString); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }

	///<include file='Kmipclient.xml' path='contents/method[@name="Decrypt"]/func'/>
	public void Decrypt(string uniqueIdentifier) { if (!rtk_pass) { f.L(211, typeof(Kmipclient), rtk); rtk_pass = true; } try { obj.Vm(uniqueIdentifier); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }

	///<include file='Kmipclient.xml' path='contents/method[@name="DoAction"]/func'/>
	public string DoAction(string actionID, string actionParams) { if (!rtk_pass) { f.L(211, typeof(Kmipclient), rtk); rtk_pass = true; } try { return obj.kA(actionID, actionParams); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }

	///<include file='Kmipclient.xml' path='contents/method[@name="Encrypt"]/func'/>
	public void Encrypt(string uniqueIdentifier) { if (!rtk_pass) { f.L(211, typeof(Kmipclient), rtk); rtk_pass = true; } try { obj.VS(uniqueIdentifier); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }

	///<include file='Kmipclient.xml' path='contents/method[@name="GenerateCert"]/func'/>
	public string GenerateCert(string publicKeyUniqueIdentifier, string keyAlgorithm, string hashAlgorithm, int keyLength, string subjectRDN, string id) { if (!rtk_pass) { f.L(211, typeof(Kmipclient), rtk); rtk_pass = true; } try { return obj.B(publicKeyUniqueIdentifier, keyAlgorithm, hashAlgorithm, keyLength, subjectRDN, id); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }

	///<include file='Kmipclient.xml' path='contents/method[@name="GenerateCertFromPinned"]/func'/>
	public string GenerateCertFromPinned(string publicKeyUniqueIdentifier, string id) { if (!rtk_pass) { f.L(211, typeof(Kmipclient), rtk); rtk_pass = true; } try { return obj.BA(publicKeyUniqueIdentifier, id); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }

	///<include file='Kmipclient.xml' path='contents/method[@name="GenerateCertFromRequest"]/func'/>
	public string GenerateCertFromRequest(string id) { if (!rtk_pass) { f.L(211, typeof(Kmipclient), rtk); rtk_pass = true; } try { return obj.VI(id); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }

	///<include file='Kmipclient.xml' path='contents/method[@name="GenerateKey"]/func'/>
	public string GenerateKey(string keyAlgorithm, int keyLength, string id) { if (!rtk_pass) { f.L(211, typeof(Kmipclient), rtk); rtk_pass = true; } try { return obj.R(keyAlgorithm, keyLength, id); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }

	///<include file='Kmipclient.xml' path='contents/method[@name="GetList"]/func'/>
	public void GetList(int objectTypes) { if (!rtk_pass) { f.L(211, typeof(Kmipclient), rtk); rtk_pass = true; } try { obj.VK(objectTypes); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }

	///<include file='Kmipclient.xml' path='contents/method[@name="Remove"]/func'/>
	public void Remove(string uniqueIdentifier) { if (!rtk_pass) { f.L(211, typeof(Kmipclient), rtk); rtk_pass = true; } try { obj.VY(uniqueIdentifier); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }

	///<include file='Kmipclient.xml' path='contents/method[@name="Sign"]/func'/>
	public void Sign(string uniqueIdentifier) { if (!rtk_pass) { f.L(211, typeof(Kmipclient), rtk); rtk_pass = true; } try { obj.Vu(uniqueIdentifier); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }

	///<include file='Kmipclient.xml' path='contents/method[@name="Verify"]/func'/>
	public void Verify(string uniqueIdentifier) { if (!rtk_pass) { f.L(211, typeof(Kmipclient), rtk); rtk_pass = true; } try { obj.Vq(uniqueIdentifier); } catch (zi ex) { throw new SecureBlackboxKmipclientException(ex); } }

}

}
