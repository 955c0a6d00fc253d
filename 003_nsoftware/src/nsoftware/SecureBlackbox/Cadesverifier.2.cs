/*
 * Exposes CAdES signature verification as a Windows Forms component by wrapping one sbx220w.Lb
 * instance, obj: properties forward their get and set calls to obj and rethrow its sbx220w.zi
 * errors as library exceptions, while Verify and VerifyDetached start the work. The constructor
 * sites the component, creates obj around a fresh syncObj, resets obj's settings through the same
 * calls the property setters use, and then runs the license checks. Config, DoAction, Verify and
 * VerifyDetached each call sbx220w.f.L once if the constructor left rtk_pass false. Progress comes
 * back through the public Fire methods, each of which raises its event either directly or through
 * InvokeThrough, copies any writable event fields back into one-element arrays, and never lets a
 * handler exception escape.
 */
using System;
using System.ComponentModel;
using sbx220w;
using System.IO;

namespace nsoftware.SecureBlackbox {
/// <summary>
///   The Cadesverifier class is used to verify CAdES signatures.
/// </summary>
[DefaultEvent("OnTLSShutdown")]
[LicenseProvider(typeof(CadesverifierExtraValues))]
public class Cadesverifier : System.ComponentModel.Component, IDisposable, sbx220w.Lm, sbx220w.za {
	
	/// <summary>
	/// Static key handed to both LicenseManager.LockContext and UnlockContext in the constructor;
	/// UnlockContext only lifts a lock taken with this same object.
	/// </summary>
	private static readonly object licenseManagerLock = new object();
	/// <summary>
	/// Read only by GetHttpContext; while it is null, GetHttpContextBase supplies the value
	/// instead.
	/// </summary>
	private static System.Object httpCtx = null;
	
	/// <summary>
	/// Always returns null, so GetHttpContext can return a non-null object only when httpCtx holds
	/// one.
	/// </summary>
	private static System.Object GetHttpContextBase() {
		return null;
	}
	
	/// <summary>
	/// Yields httpCtx when set, otherwise GetHttpContextBase's null; the catch-all turns any
	/// exception into null, so the constructor's branch test never throws from here.
	/// </summary>
	private static System.Object GetHttpContext() {
		try
		{
			return httpCtx ?? GetHttpContextBase();
		}
		catch
		{
		  	return  null;
		}
	}

	/// <summary>
	/// The wrapped engine that every property, method and Fire helper goes through; built in the
	/// constructor with this instance and syncObj, and disposed in MyDispose. Several members cast
	/// it to sbx220w.Lv or sbx220w.zp to reach further members.
	/// </summary>
	private sbx220w.Lb obj;
 	/// <summary>
 	/// Created per instance and handed to obj at construction; each Fire method holds a lock on it
 	/// while waiting for a handler marshalled through InvokeThrough. SyncRoot does not return this
 	/// field.
 	/// </summary>
 	private object syncObj;
	
	/// <summary>
	/// Runtime key, null until supplied to the constructor, set through RuntimeLicense, or fetched
	/// by the RuntimeLicense getter; the lazy registration in Config, DoAction, Verify and
	/// VerifyDetached passes it to sbx220w.f.L even when it is still null.
	/// </summary>
	private string rtk;
	
	/// <summary>
	/// Kept only from the last constructor branch, where LicenseManager.Validate's result is
	/// stored; MyDispose disposes it and clears the field.
	/// </summary>
	private System.ComponentModel.License lob;
	
	/// <summary>
	///   Creates a new instance of Cadesverifier.
	/// </summary>
	public Cadesverifier()
			: this(null, null) {
	}

	/// <summary>
	/// Same as the main constructor with no container, so the component is not added to any
	/// IContainer.
	/// </summary>
	public Cadesverifier(string rtk)
			: this(null, rtk) {
	}

	/// <summary>
	///   Creates a new instance of Cadesverifier.
	/// </summary>
	public Cadesverifier(System.ComponentModel.IContainer container)
			: this(container, null) {
	}

	/// <summary>
	/// Becomes true in the constructor when sbx220w.Qyy.H() holds or a key is passed; the
	/// LicenseManager branches leave it false, and then the first of Config, DoAction, Verify or
	/// VerifyDetached calls sbx220w.f.L with rtk and sets it.
	/// </summary>
	private bool rtk_pass = false;

	/// <summary>
	/// Adds the component to the container first, then builds and configures obj, then runs the
	/// license checks, so a failing check still leaves the component sited and obj created. Exactly
	/// one of four license branches runs, chosen in order: Qyy.H(), an explicit key, a non-null
	/// HTTP context in runtime mode, or plain LicenseManager validation.
	/// </summary>
	public Cadesverifier(System.ComponentModel.IContainer container, string rtk) {
		if (container != null) {
			// IContainer.Add also sites the component, which is what lets the Windows Forms
			// designer track it.
			container.Add(this);
		}

		// Runs before obj exists and receives nothing from this instance.
		sbx220w.c.L();
		try {
		    // syncObj must be created before obj because the Lb constructor takes it as an
		    // argument.
		    syncObj = new object();
			// A sbx220w.zi thrown anywhere in this block is swallowed, so construction goes on to
			// the license checks regardless.
			obj = new sbx220w.Lb(this, syncObj);
			// Each call in this block is the same call a property setter below makes: p for
			// DataFile, d for FIPSMode, Lv.V for IgnoreChainValidationErrors, H(string) for
			// InputFile, H(bool) for OfflineMode, l for OutputFile, VR for Profile, Lv.K for
			// RevocationCheck and VV for ValidationMoment, so a new instance starts with empty
			// strings, false flags and the integer 1 for the revocation setting.
			obj.p("");
			obj.d(false);
			((sbx220w.Lv)obj).V(false);
			obj.H("");
			obj.H(false);
			obj.l("");
			obj.VR("");
			((sbx220w.Lv)obj).K(1);
			obj.VV("");
		} catch (sbx220w.zi e) {
			//do not handle
		}
		// When this check succeeds, no key is stored and no LicenseManager validation runs.
		if (sbx220w.Qyy.H()) {
          rtk_pass = true;			
		} else if (rtk != null) {
			// Any non-null key takes this branch, an empty string included; the key is stored,
			// registered through sbx220w.f.L, handed to sbx220w.c.A, and rtk_pass is set so the
			// later entry points skip registration.
			this.rtk = rtk;
			sbx220w.f.L(282, typeof(Cadesverifier), rtk);
			rtk_pass = true;
			sbx220w.c.A(rtk);
		} else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
			// Locking the LicenseManager type serializes this swap of the process-wide
			// CurrentContext against other code that locks the same type object.
			lock (typeof(System.ComponentModel.LicenseManager))
			{
				// The current context is saved so the finally block can put it back whatever
				// Validate does.
				System.ComponentModel.LicenseContext tmpContext = System.ComponentModel.LicenseManager.CurrentContext;
				try {
					// CurrentContext is replaced before LockContext because assigning
					// CurrentContext while the context is locked throws InvalidOperationException.
					System.ComponentModel.LicenseManager.CurrentContext = new sbx220w.O();
					System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
					// The returned license is discarded and the empty catch swallows any failure,
					// including a LicenseException, so this branch never makes the constructor
					// throw.
					System.ComponentModel.LicenseManager.Validate(typeof(Cadesverifier), this);
				} catch (System.Exception e) {
				} finally {
					// Unlocking has to come before the restore below; restoring while still locked
					// would throw and leave the temporary context in place.
					System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
					// Restore the saved CurrentContext.
					System.ComponentModel.LicenseManager.CurrentContext = tmpContext;
				}
			}
		} else {
			// LicenseManager.Validate throws LicenseException when no valid license is granted,
			// which propagates out of the constructor after the component has been added to its
			// container and obj created.
			lob = System.ComponentModel.LicenseManager.Validate(typeof(Cadesverifier), this);
		}
	}
	
	/// <summary>
	/// Releases the stored license and then obj; obj is disposed but not set to null.
	/// </summary>
	private void MyDispose() {
		// lob is null unless the last constructor branch ran, so this step is skipped for the
		// other branches.
		if (lob != null) {
			lob.Dispose();
			lob = null;
		}
		if (obj != null)
			obj.Dispose();
	}

	/// <summary>
	/// Runtime license key (derived automatically from the development license)
	/// </summary>
	[System.ComponentModel.DesignerSerializationVisibility(
		System.ComponentModel.DesignerSerializationVisibility.Content)]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
	[System.ComponentModel.Browsable(false)]
	[System.ComponentModel.Category("CAdESVerifier")]
	public string RuntimeLicense {
		// A cached non-empty key is returned at once; otherwise the getter tries to fetch one and
		// stores whatever comes back in rtk, so later reads return it without fetching again.
		get {
			if (rtk != null && rtk.Length>0) return rtk;
			try {
				// The ref argument is required by sbx220w.f.S; its value is not read afterwards.
				int tmpintvar = 0;
				// Exceptions from the fetch are swallowed, leaving rtk as it was, which may be
				// null.
				rtk = sbx220w.f.S(282, typeof(Cadesverifier), ref tmpintvar);
			} catch (System.Exception e) {
				//do not handle
			}
			// Only a non-empty fetched key is passed on to sbx220w.c.A.
			if (!String.IsNullOrEmpty(rtk)) {
					sbx220w.c.A(rtk);
			}
			// Never returns null: a missing key reads as an empty string.
			return rtk == null ? "" : rtk;
		}
		// Three cases: "-" clears the key, null or empty is ignored, and anything else is stored
		// and passed to sbx220w.c.A. Example: setting "" after "K" leaves rtk as "K".
		set {
			// The literal "-" clears the cached key and passes an empty string to sbx220w.c.A, so
			// the next getter call fetches through sbx220w.f.S again.
			if (value == "-") {
				rtk = null;
				sbx220w.c.A("");
				return;
			}
			// rtk_pass is not changed here, so setting a key after construction does not by itself
			// re-run sbx220w.f.L.
			if (value != null && value.Length > 0) {
				rtk = value;
				sbx220w.c.A(rtk);
			}
		}
	}

	/// <summary>
	/// Calls MyDispose whether disposing is true or false; the finally makes sure the base
	/// Component still runs its cleanup and leaves its container even when MyDispose throws.
	/// </summary>
	protected override void Dispose( bool disposing ) {
		try {
			MyDispose();
		} finally {
			base.Dispose(disposing);
		}
	}
	
	/// <summary>
	/// Design-time information property; ParenthesizePropertyName puts it at the top of the
	/// property grid and the editor type controls how the grid edits it.
	/// </summary>
	[System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
	[System.ComponentModel.DefaultValue("SecureBlackbox 2022 - www.vendor.example")]
	[System.ComponentModel.ParenthesizePropertyName(true)]
	[System.ComponentModel.Editor(typeof(AboutCadesverifierTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public string About {
		// Returns a fixed build string regardless of state.
		get {
			return "SecureBlackbox 2022 [Build 8874]";
		}
		// The setter discards any value, so About never changes.
		set {
		}
	}
	
	/// <summary>
	/// Backing field for InvokeThrough; null means every event handler runs on the thread that
	/// calls the Fire method.
	/// </summary>
	private System.Windows.Forms.Control invoker;
	
	/// <summary>
	///   Allows to work with underlying SBB component.
	/// </summary>
	[System.ComponentModel.Description("Allows to work with underlying SBB component.")]
	public event OnSupercoreInterceptHandler OnSupercoreIntercept;
	/// <summary>
	/// Every event uses its own delegate type with a (sender, args) signature; the Fire methods
	/// always pass this component as sender.
	/// </summary>
	public delegate void OnSupercoreInterceptHandler(object sender, CadesverifierSupercoreInterceptEventArgs e);
	
	/// <summary>
	///   Fires when there is a need to download a chain element from an online source.
	/// </summary>
	[System.ComponentModel.Description("Fires when there is a need to download a chain element from an online source.")]
	public event OnChainElementDownloadHandler OnChainElementDownload;
	public delegate void OnChainElementDownloadHandler(object sender, CadesverifierChainElementDownloadEventArgs e);
	
	/// <summary>
	///   Fires when an element required to validate the chain was not located.
	/// </summary>
	[System.ComponentModel.Description("Fires when an element required to validate the chain was not located.")]
	public event OnChainElementNeededHandler OnChainElementNeeded;
	public delegate void OnChainElementNeededHandler(object sender, CadesverifierChainElementNeededEventArgs e);
	
	/// <summary>
	///   Reports the completion of a certificate chain validation.
	/// </summary>
	[System.ComponentModel.Description("Reports the completion of a certificate chain validation.")]
	public event OnChainValidatedHandler OnChainValidated;
	public delegate void OnChainValidatedHandler(object sender, CadesverifierChainValidatedEventArgs e);
	
	/// <summary>
	///   This event is fired multiple times during chain validation to report various stages of the validation procedure.
	/// </summary>
	[System.ComponentModel.Description("This event is fired multiple times during chain validation to report various stages of the validation procedure.")]
	public event OnChainValidationProgressHandler OnChainValidationProgress;
	public delegate void OnChainValidationProgressHandler(object sender, CadesverifierChainValidationProgressEventArgs e);
	
	/// <summary>
	///   Information about errors during CAdES verification.
	/// </summary>
	[System.ComponentModel.Description("Information about errors during CAdES verification.")]
	public event OnErrorHandler OnError;
	public delegate void OnErrorHandler(object sender, CadesverifierErrorEventArgs e);
	
	/// <summary>
	///   This event notifies the application about an underlying control flow event.
	/// </summary>
	[System.ComponentModel.Description("This event notifies the application about an underlying control flow event.")]
	public event OnNotificationHandler OnNotification;
	public delegate void OnNotificationHandler(object sender, CadesverifierNotificationEventArgs e);
	
	/// <summary>
	///   Signifies the start of individual signature validation.
	/// </summary>
	[System.ComponentModel.Description("Signifies the start of individual signature validation.")]
	public event OnSignatureFoundHandler OnSignatureFound;
	public delegate void OnSignatureFoundHandler(object sender, CadesverifierSignatureFoundEventArgs e);
	
	/// <summary>
	///   Reports the completion of signature processing.
	/// </summary>
	[System.ComponentModel.Description("Reports the completion of signature processing.")]
	public event OnSignatureProcessedHandler OnSignatureProcessed;
	public delegate void OnSignatureProcessedHandler(object sender, CadesverifierSignatureProcessedEventArgs e);
	
	/// <summary>
	///   Marks the completion of the signature validation routine.
	/// </summary>
	[System.ComponentModel.Description("Marks the completion of the signature validation routine.")]
	public event OnSignatureValidatedHandler OnSignatureValidated;
	public delegate void OnSignatureValidatedHandler(object sender, CadesverifierSignatureValidatedEventArgs e);
	
	/// <summary>
	///   Signifies the start of timestamp validation routine.
	/// </summary>
	[System.ComponentModel.Description("Signifies the start of timestamp validation routine.")]
	public event OnTimestampFoundHandler OnTimestampFound;
	public delegate void OnTimestampFoundHandler(object sender, CadesverifierTimestampFoundEventArgs e);
	
	/// <summary>
	///   Reports the completion of the timestamp validation routine.
	/// </summary>
	[System.ComponentModel.Description("Reports the completion of the timestamp validation routine.")]
	public event OnTimestampProcessedHandler OnTimestampProcessed;
	public delegate void OnTimestampProcessedHandler(object sender, CadesverifierTimestampProcessedEventArgs e);
	
	/// <summary>
	///   Marks the completion of the signature validation routine.
	/// </summary>
	[System.ComponentModel.Description("Marks the completion of the signature validation routine.")]
	public event OnTimestampValidatedHandler OnTimestampValidated;
	public delegate void OnTimestampValidatedHandler(object sender, CadesverifierTimestampValidatedEventArgs e);
	
	/// <summary>
	///   Fires when a remote TLS party requests a client certificate.
	/// </summary>
	[System.ComponentModel.Description("Fires when a remote TLS party requests a client certificate.")]
	public event OnTLSCertNeededHandler OnTLSCertNeeded;
	public delegate void OnTLSCertNeededHandler(object sender, CadesverifierTLSCertNeededEventArgs e);
	
	/// <summary>
	///   This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.
	/// </summary>
	[System.ComponentModel.Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
	public event OnTLSCertValidateHandler OnTLSCertValidate;
	public delegate void OnTLSCertValidateHandler(object sender, CadesverifierTLSCertValidateEventArgs e);
	
	/// <summary>
	///   Fires when a TLS handshake with Host successfully completes.
	/// </summary>
	[System.ComponentModel.Description("Fires when a TLS handshake with Host successfully completes.")]
	public event OnTLSEstablishedHandler OnTLSEstablished;
	public delegate void OnTLSEstablishedHandler(object sender, CadesverifierTLSEstablishedEventArgs e);
	
	/// <summary>
	///   Fires when a new TLS handshake is initiated, before the handshake commences.
	/// </summary>
	[System.ComponentModel.Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
	public event OnTLSHandshakeHandler OnTLSHandshake;
	public delegate void OnTLSHandshakeHandler(object sender, CadesverifierTLSHandshakeEventArgs e);
	
	/// <summary>
	///   Reports the graceful closure of a TLS connection.
	/// </summary>
	[System.ComponentModel.Description("Reports the graceful closure of a TLS connection.")]
	public event OnTLSShutdownHandler OnTLSShutdown;
	public delegate void OnTLSShutdownHandler(object sender, CadesverifierTLSShutdownEventArgs e);
	
	/// <summary>
	///   If set to a valid Control, all event calls are synchronized through it.
	/// </summary>
	[System.ComponentModel.Description("If set to a valid Control, all event calls are synchronized through it.")]
	[System.ComponentModel.Browsable(true)]
	[System.ComponentModel.DefaultValue(null)]
	public System.Windows.Forms.Control InvokeThrough {
		// Returns the control exactly as it was set, with no checks.
		get {
			return invoker;
		}
		// Any control, or null, is accepted; a control whose handle has not been created reports
		// InvokeRequired as false, so handlers then run directly on the raising thread.
		set {
			invoker = value;
		}
	}
	
	/// <summary>
	///   Gets or sets an object that can be used to synchronize access to this component.
	/// </summary>
	[System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
	[System.ComponentModel.Browsable(false)]
	[System.ComponentModel.DesignerSerializationVisibility(
		System.ComponentModel.DesignerSerializationVisibility.Hidden)]
	public object SyncRoot {
		// Reads through obj.O() and writes through the sbx220w.zp view of obj, not the syncObj
		// field; sbx220w.zi errors are not converted here, unlike in the other properties.
		get {
			return obj.O();
		}
		set {
			((sbx220w.zp)obj).a(value);
		}
	}
	
	/// <summary>
	/// Raises OnSupercoreIntercept with the operation id, identifier and raw object from the
	/// caller; EditorBrowsable(Never) hides it from code completion though it stays public. Nothing
	/// is copied back, so a handler cannot return a value through this event.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireSupercoreIntercept(int opId, string id, System.Object sbbObj) {
		// With no subscriber the method does nothing, not even building event args.
		if (OnSupercoreIntercept != null) {
			CadesverifierSupercoreInterceptEventArgs e = new CadesverifierSupercoreInterceptEventArgs();
			// Every Fire method stamps its event args with obj.IP() before the handler sees them.
			e.Charset = obj.IP();			
			e._opId = opId;
			e._id = id;
			e._obj = sbbObj;
			
			try {
				// Handlers run through InvokeThrough only when a control is set and reports that
				// marshalling is needed; otherwise they run synchronously on the current thread.
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						// BeginInvoke queues the handler on the control's thread, and the loop
						// below keeps polling IsCompleted while syncObj stays locked, so the Fire
						// method does not return before the handler finishes and EndInvoke is
						// called.
						IAsyncResult result = invoker.BeginInvoke(OnSupercoreIntercept, new object[] { this, e });
						while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(result);
					}
				} else {
					// Direct call on the raising thread; a handler exception falls into the catch
					// below.
					OnSupercoreIntercept(this, e);
				}
			} catch (Exception ie) {
				// The handler's exception is wrapped as a sbx220w.zi with code -1 and a message
				// naming the event, keeping the original as the inner cause.
				sbx220w.zi ex = new sbx220w.zi(ie, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ie.Message);
				// OnError is called directly here, not through FireError, so it is not marshalled
				// through InvokeThrough and an exception from it is not caught by this method.
				if (OnError != null) {
					CadesverifierErrorEventArgs ev = new CadesverifierErrorEventArgs();
					ev._ErrorCode  = ex.p();
					ev._Description = ex.W();
					OnError(this, ev);
				}
				// After OnError has seen the failure, the wrapped exception is handed to obj.f;
				// nothing is rethrown to the caller of this method.
				obj.f(ex);
			}
		}
		
	}
	
	/// <summary>
	/// The action array carries one int in both directions: action[0] goes into the event args
	/// before the handler runs and the handler's value is written back afterwards. Example: the
	/// caller passes [0], the handler sets Action to 2, and the caller reads action[0] as 2.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireChainElementDownload(int kind, string certRDN, string CACertRDN, string location, int[] action) {
		if (OnChainElementDownload != null) {
			CadesverifierChainElementDownloadEventArgs e = new CadesverifierChainElementDownloadEventArgs();
			e.Charset = obj.IP();			
			e._Kind = kind;
			e._CertRDN = certRDN;
			e._CACertRDN = CACertRDN;
			e._Location = location;
			// action is read before the try, so a null or empty array throws here, outside the
			// handler error path.
			e._Action = action[0];
			
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult result = invoker.BeginInvoke(OnChainElementDownload, new object[] { this, e });
						while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(result);
					}
				} else {
					OnChainElementDownload(this, e);
				}
			} catch (Exception ie) {
				sbx220w.zi ex = new sbx220w.zi(ie, -1, "An unhandled error occurred in the ChainElementDownload event handler: " + ie.Message);
				if (OnError != null) {
					CadesverifierErrorEventArgs ev = new CadesverifierErrorEventArgs();
					ev._ErrorCode  = ex.p();
					ev._Description = ex.W();
					OnError(this, ev);
				}
				obj.f(ex);
			}
			// The write-back happens even after a handler exception, so a value a handler set
			// before throwing still reaches the caller.
			action[0] = e._Action;
		}
		
	}
	
	/// <summary>
	/// Reports a missing chain element by kind and the two RDNs; nothing is copied back, so the
	/// handler can only observe.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireChainElementNeeded(int kind, string certRDN, string CACertRDN) {
		if (OnChainElementNeeded != null) {
			CadesverifierChainElementNeededEventArgs e = new CadesverifierChainElementNeededEventArgs();
			e.Charset = obj.IP();			
			e._Kind = kind;
			e._CertRDN = certRDN;
			e._CACertRDN = CACertRDN;
			
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult result = invoker.BeginInvoke(OnChainElementNeeded, new object[] { this, e });
						while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(result);
					}
				} else {
					OnChainElementNeeded(this, e);
				}
			} catch (Exception ie) {
				sbx220w.zi ex = new sbx220w.zi(ie, -1, "An unhandled error occurred in the ChainElementNeeded event handler: " + ie.Message);
				if (OnError != null) {
					CadesverifierErrorEventArgs ev = new CadesverifierErrorEventArgs();
					ev._ErrorCode  = ex.p();
					ev._Description = ex.W();
					OnError(this, ev);
				}
				obj.f(ex);
			}
		}
		
	}
	
	/// <summary>
	/// Reports a finished chain validation with the subject and the two result integers, passed
	/// through unchanged; the handler returns nothing.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireChainValidated(string subjectRDN, int validationResult, int validationDetails) {
		if (OnChainValidated != null) {
			CadesverifierChainValidatedEventArgs e = new CadesverifierChainValidatedEventArgs();
			e.Charset = obj.IP();			
			e._SubjectRDN = subjectRDN;
			e._ValidationResult = validationResult;
			e._ValidationDetails = validationDetails;
			
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult result = invoker.BeginInvoke(OnChainValidated, new object[] { this, e });
						while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(result);
					}
				} else {
					OnChainValidated(this, e);
				}
			} catch (Exception ie) {
				sbx220w.zi ex = new sbx220w.zi(ie, -1, "An unhandled error occurred in the ChainValidated event handler: " + ie.Message);
				if (OnError != null) {
					CadesverifierErrorEventArgs ev = new CadesverifierErrorEventArgs();
					ev._ErrorCode  = ex.p();
					ev._Description = ex.W();
					OnError(this, ev);
				}
				obj.f(ex);
			}
		}
		
	}
	
	/// <summary>
	/// Uses the same one-element in/out pattern for action as FireChainElementDownload, with
	/// eventKind naming the validation stage.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireChainValidationProgress(string eventKind, string certRDN, string CACertRDN, int[] action) {
		if (OnChainValidationProgress != null) {
			CadesverifierChainValidationProgressEventArgs e = new CadesverifierChainValidationProgressEventArgs();
			e.Charset = obj.IP();			
			e._EventKind = eventKind;
			e._CertRDN = certRDN;
			e._CACertRDN = CACertRDN;
			// The caller's current action is the starting value the handler sees; with no
			// subscriber the array is left untouched.
			e._Action = action[0];
			
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult result = invoker.BeginInvoke(OnChainValidationProgress, new object[] { this, e });
						while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(result);
					}
				} else {
					OnChainValidationProgress(this, e);
				}
			} catch (Exception ie) {
				sbx220w.zi ex = new sbx220w.zi(ie, -1, "An unhandled error occurred in the ChainValidationProgress event handler: " + ie.Message);
				if (OnError != null) {
					CadesverifierErrorEventArgs ev = new CadesverifierErrorEventArgs();
					ev._ErrorCode  = ex.p();
					ev._Description = ex.W();
					OnError(this, ev);
				}
				obj.f(ex);
			}
			// Copied back after the try/catch, so it happens whether the handler returned normally
			// or threw.
			action[0] = e._Action;
		}
		
	}
	
	/// <summary>
	/// Raises OnError itself; unlike the other Fire methods, a failing handler here does not
	/// trigger a second OnError, so a throwing OnError handler is never re-entered for its own
	/// failure.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description) {
		if (OnError != null) {
			CadesverifierErrorEventArgs e = new CadesverifierErrorEventArgs();
			e.Charset = obj.IP();			
			e._ErrorCode = errorCode;
			e._Description = description;
			
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult result = invoker.BeginInvoke(OnError, new object[] { this, e });
						while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(result);
					}
				} else {
					OnError(this, e);
				}
			} catch (Exception ie) {
				// The wrapped exception still goes to obj.f, the only place this failure is
				// reported.
				sbx220w.zi ex = new sbx220w.zi(ie, -1, "An unhandled error occurred in the Error event handler: " + ie.Message);
				obj.f(ex);
			}
		}
		
	}
	
	/// <summary>
	/// Forwards an identifier and parameter string unchanged; nothing flows back.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireNotification(string eventID, string eventParam) {
		if (OnNotification != null) {
			CadesverifierNotificationEventArgs e = new CadesverifierNotificationEventArgs();
			e.Charset = obj.IP();			
			e._EventID = eventID;
			e._EventParam = eventParam;
			
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult result = invoker.BeginInvoke(OnNotification, new object[] { this, e });
						while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(result);
					}
				} else {
					OnNotification(this, e);
				}
			} catch (Exception ie) {
				sbx220w.zi ex = new sbx220w.zi(ie, -1, "An unhandled error occurred in the Notification event handler: " + ie.Message);
				if (OnError != null) {
					CadesverifierErrorEventArgs ev = new CadesverifierErrorEventArgs();
					ev._ErrorCode  = ex.p();
					ev._Description = ex.W();
					OnError(this, ev);
				}
				obj.f(ex);
			}
		}
		
	}
	
	/// <summary>
	/// Reports a found signature and lets the handler decide, through the two one-element bool
	/// arrays, whether the signature and its chain should be validated; both values are copied into
	/// the event args and written back after the handler.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireSignatureFound(int scope, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool last, bool[] validateSignature, bool[] validateChain) {
		if (OnSignatureFound != null) {
			CadesverifierSignatureFoundEventArgs e = new CadesverifierSignatureFoundEventArgs();
			e.Charset = obj.IP();			
			e._Scope = scope;
			e._IssuerRDN = issuerRDN;
			e._SerialNumber = serialNumber;
			e._SubjectKeyID = subjectKeyID;
			e._CertFound = certFound;
			e._Last = last;
			// Both arrays are indexed before the try, so a null or empty one throws before any
			// handler runs.
			e._ValidateSignature = validateSignature[0];
			e._ValidateChain = validateChain[0];
			
			try {
				bool tmpBool;
				// tmpBool is true when there is no control or no marshalling is needed, which is
				// the same decision the other Fire methods make with invoker != null &&
				// invoker.InvokeRequired.
				if (invoker != null) tmpBool = !invoker.InvokeRequired;
				else tmpBool = true;
				if (!tmpBool) {
					lock (syncObj) {
						IAsyncResult result = invoker.BeginInvoke(OnSignatureFound, new object[] { this, e });
						while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(result);
					}
				} else {
					OnSignatureFound(this, e);
				}
			} catch (Exception ie) {
				sbx220w.zi ex = new sbx220w.zi(ie, -1, "An unhandled error occurred in the SignatureFound event handler: " + ie.Message);
				if (OnError != null) {
					CadesverifierErrorEventArgs ev = new CadesverifierErrorEventArgs();
					ev._ErrorCode  = ex.p();
					ev._Description = ex.W();
					OnError(this, ev);
				}
				obj.f(ex);
			}
			// Both flags are written back even when the handler threw, so the caller always sees
			// the args' final state.
			validateSignature[0] = e._ValidateSignature;
			validateChain[0] = e._ValidateChain;
		}
		
	}
	
	/// <summary>
	/// Reports the outcome of one signature, with last marking the final one, and returns the
	/// handler's proceed decision through proceed[0].
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireSignatureProcessed(int validationResult, int chainValidationResult, int chainValidationDetails, bool last, bool[] proceed) {
		if (OnSignatureProcessed != null) {
			CadesverifierSignatureProcessedEventArgs e = new CadesverifierSignatureProcessedEventArgs();
			e.Charset = obj.IP();			
			e._ValidationResult = validationResult;
			e._ChainValidationResult = chainValidationResult;
			e._ChainValidationDetails = chainValidationDetails;
			e._Last = last;
			// The caller's proceed value is the default the handler starts from.
			e._Proceed = proceed[0];
			
			try {
				bool tmpBool;
				if (invoker != null) tmpBool = !invoker.InvokeRequired;
				else tmpBool = true;
				if (!tmpBool) {
					lock (syncObj) {
						IAsyncResult result = invoker.BeginInvoke(OnSignatureProcessed, new object[] { this, e });
						while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(result);
					}
				} else {
					OnSignatureProcessed(this, e);
				}
			} catch (Exception ie) {
				sbx220w.zi ex = new sbx220w.zi(ie, -1, "An unhandled error occurred in the SignatureProcessed event handler: " + ie.Message);
				if (OnError != null) {
					CadesverifierErrorEventArgs ev = new CadesverifierErrorEventArgs();
					ev._ErrorCode  = ex.p();
					ev._Description = ex.W();
					OnError(this, ev);
				}
				obj.f(ex);
			}
			// With no subscriber this line is never reached and proceed[0] keeps the caller's
			// value.
			proceed[0] = e._Proceed;
		}
		
	}
	
	/// <summary>
	/// Passes one validation result and returns the handler's proceed choice through the
	/// one-element array.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireSignatureValidated(int validationResult, bool[] proceed) {
		if (OnSignatureValidated != null) {
			CadesverifierSignatureValidatedEventArgs e = new CadesverifierSignatureValidatedEventArgs();
			e.Charset = obj.IP();			
			e._ValidationResult = validationResult;
			e._Proceed = proceed[0];
			
			try {
				bool tmpBool;
				if (invoker != null) tmpBool = !invoker.InvokeRequired;
				else tmpBool = true;
				if (!tmpBool) {
					lock (syncObj) {
						IAsyncResult result = invoker.BeginInvoke(OnSignatureValidated, new object[] { this, e });
						while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(result);
					}
				} else {
					OnSignatureValidated(this, e);
				}
			} catch (Exception ie) {
				sbx220w.zi ex = new sbx220w.zi(ie, -1, "An unhandled error occurred in the SignatureValidated event handler: " + ie.Message);
				if (OnError != null) {
					CadesverifierErrorEventArgs ev = new CadesverifierErrorEventArgs();
					ev._ErrorCode  = ex.p();
					ev._Description = ex.W();
					OnError(this, ev);
				}
				obj.f(ex);
			}
			// Written back after the catch, so a throwing handler still returns whatever proceed
			// it left in the args.
			proceed[0] = e._Proceed;
		}
		
	}
	
	/// <summary>
	/// Timestamp counterpart of FireSignatureFound: the time string and signer identifiers go in,
	/// and validateTimestamp and validateChain come back through their one-element arrays.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireTimestampFound(int timestampType, string time, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool last, bool[] validateTimestamp, bool[] validateChain) {
		if (OnTimestampFound != null) {
			CadesverifierTimestampFoundEventArgs e = new CadesverifierTimestampFoundEventArgs();
			e.Charset = obj.IP();			
			e._TimestampType = timestampType;
			e._Time = time;
			e._IssuerRDN = issuerRDN;
			e._SerialNumber = serialNumber;
			e._SubjectKeyID = subjectKeyID;
			e._CertFound = certFound;
			e._Last = last;
			e._ValidateTimestamp = validateTimestamp[0];
			e._ValidateChain = validateChain[0];
			
			try {
				bool tmpBool;
				if (invoker != null) tmpBool = !invoker.InvokeRequired;
				else tmpBool = true;
				// Marshalling follows the same rule as every other Fire method: the handler runs
				// on the control's thread only when InvokeThrough needs it.
				if (!tmpBool) {
					lock (syncObj) {
						IAsyncResult result = invoker.BeginInvoke(OnTimestampFound, new object[] { this, e });
						while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(result);
					}
				} else {
					OnTimestampFound(this, e);
				}
			} catch (Exception ie) {
				sbx220w.zi ex = new sbx220w.zi(ie, -1, "An unhandled error occurred in the TimestampFound event handler: " + ie.Message);
				if (OnError != null) {
					CadesverifierErrorEventArgs ev = new CadesverifierErrorEventArgs();
					ev._ErrorCode  = ex.p();
					ev._Description = ex.W();
					OnError(this, ev);
				}
				obj.f(ex);
			}
			// Both decisions are copied back even when the handler threw.
			validateTimestamp[0] = e._ValidateTimestamp;
			validateChain[0] = e._ValidateChain;
		}
		
	}
	
	/// <summary>
	/// Timestamp counterpart of FireSignatureProcessed, returning the handler's proceed decision
	/// through proceed[0].
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireTimestampProcessed(int validationResult, int chainValidationResult, int chainValidationDetails, bool last, bool[] proceed) {
		if (OnTimestampProcessed != null) {
			CadesverifierTimestampProcessedEventArgs e = new CadesverifierTimestampProcessedEventArgs();
			e.Charset = obj.IP();			
			e._ValidationResult = validationResult;
			e._ChainValidationResult = chainValidationResult;
			e._ChainValidationDetails = chainValidationDetails;
			e._Last = last;
			e._Proceed = proceed[0];
			
			try {
				bool tmpBool;
				if (invoker != null) tmpBool = !invoker.InvokeRequired;
				else tmpBool = true;
				if (!tmpBool) {
					lock (syncObj) {
						IAsyncResult result = invoker.BeginInvoke(OnTimestampProcessed, new object[] { this, e });
						while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(result);
					}
				} else {
					OnTimestampProcessed(this, e);
				}
			} catch (Exception ie) {
				sbx220w.zi ex = new sbx220w.zi(ie, -1, "An unhandled error occurred in the TimestampProcessed event handler: " + ie.Message);
				if (OnError != null) {
					CadesverifierErrorEventArgs ev = new CadesverifierErrorEventArgs();
					ev._ErrorCode  = ex.p();
					ev._Description = ex.W();
					OnError(this, ev);
				}
				obj.f(ex);
			}
			proceed[0] = e._Proceed;
		}
		
	}
	
	/// <summary>
	/// Timestamp counterpart of FireSignatureValidated, with the same proceed round trip.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireTimestampValidated(int validationResult, bool[] proceed) {
		if (OnTimestampValidated != null) {
			CadesverifierTimestampValidatedEventArgs e = new CadesverifierTimestampValidatedEventArgs();
			e.Charset = obj.IP();			
			e._ValidationResult = validationResult;
			e._Proceed = proceed[0];
			
			try {
				bool tmpBool;
				if (invoker != null) tmpBool = !invoker.InvokeRequired;
				else tmpBool = true;
				if (!tmpBool) {
					lock (syncObj) {
						IAsyncResult result = invoker.BeginInvoke(OnTimestampValidated, new object[] { this, e });
						while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(result);
					}
				} else {
					OnTimestampValidated(this, e);
				}
			} catch (Exception ie) {
				sbx220w.zi ex = new sbx220w.zi(ie, -1, "An unhandled error occurred in the TimestampValidated event handler: " + ie.Message);
				if (OnError != null) {
					CadesverifierErrorEventArgs ev = new CadesverifierErrorEventArgs();
					ev._ErrorCode  = ex.p();
					ev._Description = ex.W();
					OnError(this, ev);
				}
				obj.f(ex);
			}
			proceed[0] = e._Proceed;
		}
		
	}
	
	/// <summary>
	/// Reports the host and acceptable CA names when a client certificate is requested; nothing is
	/// returned through the arguments.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireTLSCertNeeded(string host, string CANames) {
		if (OnTLSCertNeeded != null) {
			CadesverifierTLSCertNeededEventArgs e = new CadesverifierTLSCertNeededEventArgs();
			e.Charset = obj.IP();			
			e._Host = host;
			e._CANames = CANames;
			
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult result = invoker.BeginInvoke(OnTLSCertNeeded, new object[] { this, e });
						while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(result);
					}
				} else {
					OnTLSCertNeeded(this, e);
				}
			} catch (Exception ie) {
				sbx220w.zi ex = new sbx220w.zi(ie, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ie.Message);
				if (OnError != null) {
					CadesverifierErrorEventArgs ev = new CadesverifierErrorEventArgs();
					ev._ErrorCode  = ex.p();
					ev._Description = ex.W();
					OnError(this, ev);
				}
				obj.f(ex);
			}
		}
		
	}
	
	/// <summary>
	/// The accept array carries the acceptance decision both ways: accept[0] seeds the args and the
	/// handler's choice is copied back afterwards.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
		if (OnTLSCertValidate != null) {
			CadesverifierTLSCertValidateEventArgs e = new CadesverifierTLSCertValidateEventArgs();
			e.Charset = obj.IP();			
			e._ServerHost = serverHost;
			e._ServerIP = serverIP;
			e._Accept = accept[0];
			
			try {
				bool tmpBool;
				if (invoker != null) tmpBool = !invoker.InvokeRequired;
				else tmpBool = true;
				if (!tmpBool) {
					lock (syncObj) {
						IAsyncResult result = invoker.BeginInvoke(OnTLSCertValidate, new object[] { this, e });
						while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(result);
					}
				} else {
					OnTLSCertValidate(this, e);
				}
			} catch (Exception ie) {
				sbx220w.zi ex = new sbx220w.zi(ie, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ie.Message);
				if (OnError != null) {
					CadesverifierErrorEventArgs ev = new CadesverifierErrorEventArgs();
					ev._ErrorCode  = ex.p();
					ev._Description = ex.W();
					OnError(this, ev);
				}
				obj.f(ex);
			}
			// Copied back after the catch, so a handler that throws after changing Accept still
			// changes the caller's value.
			accept[0] = e._Accept;
		}
		
	}
	
	/// <summary>
	/// Passes the negotiated host, version, cipher suite and connection id, and returns the
	/// handler's abort choice through abort[0].
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
		if (OnTLSEstablished != null) {
			CadesverifierTLSEstablishedEventArgs e = new CadesverifierTLSEstablishedEventArgs();
			e.Charset = obj.IP();			
			e._Host = host;
			e._Version = version;
			e._Ciphersuite = ciphersuite;
			e._ConnectionId = connectionId;
			e._Abort = abort[0];
			
			try {
				bool tmpBool;
				if (invoker != null) tmpBool = !invoker.InvokeRequired;
				else tmpBool = true;
				if (!tmpBool) {
					lock (syncObj) {
						IAsyncResult result = invoker.BeginInvoke(OnTLSEstablished, new object[] { this, e });
						while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(result);
					}
				} else {
					OnTLSEstablished(this, e);
				}
			} catch (Exception ie) {
				sbx220w.zi ex = new sbx220w.zi(ie, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ie.Message);
				if (OnError != null) {
					CadesverifierErrorEventArgs ev = new CadesverifierErrorEventArgs();
					ev._ErrorCode  = ex.p();
					ev._Description = ex.W();
					OnError(this, ev);
				}
				obj.f(ex);
			}
			// The abort decision flows back here whether or not the handler threw.
			abort[0] = e._Abort;
		}
		
	}
	
	/// <summary>
	/// Raised before a handshake for the given host; the handler can set Abort, which is written
	/// back into abort[0].
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireTLSHandshake(string host, bool[] abort) {
		if (OnTLSHandshake != null) {
			CadesverifierTLSHandshakeEventArgs e = new CadesverifierTLSHandshakeEventArgs();
			e.Charset = obj.IP();			
			e._Host = host;
			e._Abort = abort[0];
			
			try {
				bool tmpBool;
				if (invoker != null) tmpBool = !invoker.InvokeRequired;
				else tmpBool = true;
				if (!tmpBool) {
					lock (syncObj) {
						IAsyncResult result = invoker.BeginInvoke(OnTLSHandshake, new object[] { this, e });
						while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(result);
					}
				} else {
					OnTLSHandshake(this, e);
				}
			} catch (Exception ie) {
				sbx220w.zi ex = new sbx220w.zi(ie, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ie.Message);
				if (OnError != null) {
					CadesverifierErrorEventArgs ev = new CadesverifierErrorEventArgs();
					ev._ErrorCode  = ex.p();
					ev._Description = ex.W();
					OnError(this, ev);
				}
				obj.f(ex);
			}
			abort[0] = e._Abort;
		}
		
	}
	
	/// <summary>
	/// Reports the closed host only; the handler returns nothing.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireTLSShutdown(string host) {
		if (OnTLSShutdown != null) {
			CadesverifierTLSShutdownEventArgs e = new CadesverifierTLSShutdownEventArgs();
			e.Charset = obj.IP();			
			e._Host = host;
			
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult result = invoker.BeginInvoke(OnTLSShutdown, new object[] { this, e });
						while (!result.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(result);
					}
				} else {
					OnTLSShutdown(this, e);
				}
			} catch (Exception ie) {
				sbx220w.zi ex = new sbx220w.zi(ie, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ie.Message);
				if (OnError != null) {
					CadesverifierErrorEventArgs ev = new CadesverifierErrorEventArgs();
					ev._ErrorCode  = ex.p();
					ev._Description = ex.W();
					OnError(this, ev);
				}
				obj.f(ex);
			}
		}
		
	}
    
    /// <summary>
    ///   The certificates that must be rejected as trust anchors.
    /// </summary>
    [System.ComponentModel.Description("The certificates that must be rejected as trust anchors.")]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Content)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public CertificateList BlockedCertificates {
      // Each read builds a new CertificateList over the list obj returns, or null when obj has
      // none; the false flag matches every list property here that has a setter.
      get {
        try {
          sbx220w.QnT retVal = obj.b();
          return retVal != null ? new CertificateList(retVal, false, 0) : null;
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          // A null value is passed as null; otherwise the list's underlying object is cast to
          // sbx220w.QnT, and a failing cast throws InvalidCastException, which the zi catch does
          // not convert.
          obj.Q(value != null ? ((sbx220w.QnT)(value.GetUnderlyingObject())) : null);
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    /// <summary>
    ///   A collection of certificates included in the electronic signature.
    /// </summary>
    [System.ComponentModel.Description("A collection of certificates included in the electronic signature.")]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Visible)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public CertificateList Certificates {
      // No setter; the true flag matches every list getter in this class that lacks a setter.
      get {
        try {
          sbx220w.QnT retVal = obj.C();
          return retVal != null ? new CertificateList(retVal, true, 0) : null;
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    /// <summary>
    ///   A collection of certificate revocation lists embedded into the signature by the signer.
    /// </summary>
    [System.ComponentModel.Description("A collection of certificate revocation lists embedded into the signature by the signer.")]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Visible)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public CRLList CRLs {
      // Read-only view over obj's embedded CRL list, built anew on each read with the true flag
      // used for setter-less lists.
      get {
        try {
          sbx220w.Qnv retVal = obj.Q();
          return retVal != null ? new CRLList(retVal, true, 0) : null;
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    /// <summary>
    ///   Additional certificates for chain validation.
    /// </summary>
    [System.ComponentModel.Description("Additional certificates for chain validation.")]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Content)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public CertificateList KnownCertificates {
      // A new wrapper per read, with the false flag shared by all settable lists.
      get {
        try {
          sbx220w.QnT retVal = obj.R();
          return retVal != null ? new CertificateList(retVal, false, 0) : null;
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      // Passes the underlying sbx220w.QnT of the given list, or null, straight to obj.g.
      set {
        try {
          obj.g(value != null ? ((sbx220w.QnT)(value.GetUnderlyingObject())) : null);
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    /// <summary>
    ///   Additional CRLs for chain validation.
    /// </summary>
    [System.ComponentModel.Description("Additional CRLs for chain validation.")]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Content)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public CRLList KnownCRLs {
      // Wraps obj's list in a new CRLList on each read, or returns null.
      get {
        try {
          sbx220w.Qnv retVal = obj.t();
          return retVal != null ? new CRLList(retVal, false, 0) : null;
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      // The given list must wrap a sbx220w.Qnv, otherwise the cast throws InvalidCastException
      // outside the zi catch.
      set {
        try {
          obj.W(value != null ? ((sbx220w.Qnv)(value.GetUnderlyingObject())) : null);
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    /// <summary>
    ///   Additional OCSP responses for chain validation.
    /// </summary>
    [System.ComponentModel.Description("Additional OCSP responses for chain validation.")]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Content)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public OCSPResponseList KnownOCSPs {
      // The getter reads through the sbx220w.Lv view of obj while the setter calls obj directly.
      get {
        try {
          sbx220w.QnH retVal = ((sbx220w.Lv)obj).W();
          return retVal != null ? new OCSPResponseList(retVal, false, 0) : null;
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.a(value != null ? ((sbx220w.QnH)(value.GetUnderlyingObject())) : null);
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    /// <summary>
    ///   A collection of OCSP responses embedded into the signature.
    /// </summary>
    [System.ComponentModel.Description("A collection of OCSP responses embedded into the signature.")]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Visible)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public OCSPResponseList OCSPs {
      // Read-only wrapper over obj's OCSP response list, rebuilt each time it is read.
      get {
        try {
          sbx220w.QnH retVal = obj.V();
          return retVal != null ? new OCSPResponseList(retVal, true, 0) : null;
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    /// <summary>
    ///   The proxy server settings.
    /// </summary>
    [System.ComponentModel.Description("The proxy server settings.")]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Content)]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public ProxySettings Proxy {
      // Unlike the list properties, failures here and in the other object-valued and scalar
      // properties are rethrown as SecureBlackboxCadesverifierException.
      get {
        try {
          sbx220w.Dv retVal = ((sbx220w.Lv)obj).V();
          return retVal != null ? new ProxySettings(retVal) : null;
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
    }
    
    /// <summary>
    /// Returning false makes the designer never write Proxy into generated code, despite its
    /// Content serialization attribute.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    private bool ShouldSerializeProxy() {
      return false;
    }
    
    /// <summary>
    ///   The signature that is currently being processed.
    /// </summary>
    [System.ComponentModel.Description("The signature that is currently being processed.")]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public CAdESSignature Signature {
      // A new CAdESSignature wrapper is created on every read, or null when obj reports none.
      get {
        try {
          sbx220w.LT retVal = obj.od();
          return retVal != null ? new CAdESSignature(retVal) : null;
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
    }
    
    /// <summary>
    /// Keeps the designer from serializing Signature.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    private bool ShouldSerializeSignature() {
      return false;
    }
    
    /// <summary>
    ///   Custom signature attributes that are covered by the electronic signature.
    /// </summary>
    [System.ComponentModel.Description("Custom signature attributes that are covered by the electronic signature.")]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Visible)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public SignatureAttributeList SignedAttributes {
      // Read-only list of signed attributes, rebuilt on every read.
      get {
        try {
          sbx220w.Ei retVal = obj.oS();
          return retVal != null ? new SignatureAttributeList(retVal, true, 0) : null;
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    /// <summary>
    ///   The certificate that was used to create the signature.
    /// </summary>
    [System.ComponentModel.Description("The certificate that was used to create the signature.")]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public Certificate SigningCertificate {
      // Wraps obj's certificate in a new Certificate on each read; null when obj has none.
      get {
        try {
          sbx220w.Qnc retVal = obj.i();
          return retVal != null ? new Certificate(retVal) : null;
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
    }
    
    /// <summary>
    /// Keeps the designer from serializing SigningCertificate.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    private bool ShouldSerializeSigningCertificate() {
      return false;
    }
    
    /// <summary>
    ///   Manages network connection settings.
    /// </summary>
    [System.ComponentModel.Description("Manages network connection settings.")]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Content)]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public SocketSettings SocketSettings {
      // Read-only reference that wraps obj's socket settings in a new SocketSettings each time.
      get {
        try {
          sbx220w.Db retVal = obj.GL();
          return retVal != null ? new SocketSettings(retVal) : null;
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
    }
    
    /// <summary>
    /// Keeps the designer from serializing SocketSettings.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    private bool ShouldSerializeSocketSettings() {
      return false;
    }
    
    /// <summary>
    ///   Contains the timestamp which is being validated.
    /// </summary>
    [System.ComponentModel.Description("Contains the timestamp which is being validated.")]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public TimestampInfo Timestamp {
      // A new TimestampInfo per read, or null when obj returns none.
      get {
        try {
          sbx220w.iQ retVal = obj.x();
          return retVal != null ? new TimestampInfo(retVal) : null;
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
    }
    
    /// <summary>
    /// Keeps the designer from serializing Timestamp.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    private bool ShouldSerializeTimestamp() {
      return false;
    }
    
    /// <summary>
    ///   The TLS client certificate chain.
    /// </summary>
    [System.ComponentModel.Description("The TLS client certificate chain.")]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Content)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public CertificateList TLSClientChain {
      // Settable list, so the getter uses the false flag like the other settable lists.
      get {
        try {
          sbx220w.QnT retVal = obj.GS();
          return retVal != null ? new CertificateList(retVal, false, 0) : null;
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      // Null clears the chain by passing null; otherwise the list's underlying sbx220w.QnT is
      // passed to obj.M.
      set {
        try {
          obj.M(value != null ? ((sbx220w.QnT)(value.GetUnderlyingObject())) : null);
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    /// <summary>
    ///   The TLS server's certificate chain.
    /// </summary>
    [System.ComponentModel.Description("The TLS server's certificate chain.")]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Visible)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public CertificateList TLSServerChain {
      // Read-only wrapper over the chain obj holds, rebuilt on each read.
      get {
        try {
          sbx220w.QnT retVal = obj.GH();
          return retVal != null ? new CertificateList(retVal, true, 0) : null;
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    /// <summary>
    ///   Manages TLS layer settings.
    /// </summary>
    [System.ComponentModel.Description("Manages TLS layer settings.")]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Content)]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public TLSSettings TLSSettings {
      // Read-only reference; settings are changed through the returned TLSSettings object.
      get {
        try {
          sbx220w.zQ retVal = obj.GG();
          return retVal != null ? new TLSSettings(retVal) : null;
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
    }
    
    /// <summary>
    /// Keeps the designer from serializing TLSSettings.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    private bool ShouldSerializeTLSSettings() {
      return false;
    }
    
    /// <summary>
    ///   A list of trusted certificates for chain validation.
    /// </summary>
    [System.ComponentModel.Description("A list of trusted certificates for chain validation.")]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Content)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public CertificateList TrustedCertificates {
      // Each read wraps obj's trusted list in a new CertificateList, or returns null.
      get {
        try {
          sbx220w.QnT retVal = obj.n();
          return retVal != null ? new CertificateList(retVal, false, 0) : null;
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      // The list's underlying sbx220w.QnT, or null, is passed to obj.U.
      set {
        try {
          obj.U(value != null ? ((sbx220w.QnT)(value.GetUnderlyingObject())) : null);
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    /// <summary>
    ///   The certificate of the Time Stamping Authority.
    /// </summary>
    [System.ComponentModel.Description("The certificate of the Time Stamping Authority.")]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public Certificate TSACertificate {
      // A new Certificate wrapper per read, or null when obj has none.
      get {
        try {
          sbx220w.Qnc retVal = obj.Z();
          return retVal != null ? new Certificate(retVal) : null;
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
    }
    
    /// <summary>
    /// Keeps the designer from serializing TSACertificate.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    private bool ShouldSerializeTSACertificate() {
      return false;
    }
    
    /// <summary>
    ///   Custom unsigned attributes included in the electronic signature.
    /// </summary>
    [System.ComponentModel.Description("Custom unsigned attributes included in the electronic signature.")]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Visible)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public SignatureAttributeList UnsignedAttributes {
      // Read-only list of unsigned attributes, rebuilt on every read.
      get {
        try {
          sbx220w.Ei retVal = obj.oo();
          return retVal != null ? new SignatureAttributeList(retVal, true, 0) : null;
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    
    /// <summary>
    ///   The cumulative validity of all signatures.
    /// </summary>
    [System.ComponentModel.Description("The cumulative validity of all signatures.")]
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public bool AllSignaturesValid {
      // Returns obj.p() unchanged, with only the error type converted.
      get {
        try {
          return obj.p();
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
    }
    
    /// <summary>
    ///   Use this property to pass the signed data to component in the byte array form.
    /// </summary>
    [System.ComponentModel.Description("Use this property to pass the signed data to component in the byte array form.")]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public byte[] DataBytes {
      // Returns what obj.W() returns, with no clone made in this getter.
      get {
        try {
          return obj.W();
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
      // The setter clones the array, so later changes to the caller's array do not reach obj; null
      // passes through as null.
      set {
        try {
          obj.VB(value != null ? ((byte[])(value.Clone())) : null);
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
    }
    
    /// <summary>
    ///   A path to the file containing the originally signed data.
    /// </summary>
    [System.ComponentModel.Description("A path to the file containing the originally signed data.")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public string DataFile {
      // Reads the value the constructor initialized to an empty string through obj.p.
      get {
        try {
          return obj.d();
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
      // Forwards the path unchanged, with no existence or null check here.
      set {
        try {
          obj.p(value);
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
    }
    
    /// <summary>
    ///   A stream containing the originally signed data.
    /// </summary>
    [System.ComponentModel.Description("A stream containing the originally signed data.")]
    [System.ComponentModel.DefaultValue(null)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public System.IO.Stream DataStream {
      // Returns the stream object obj holds.
      get {
        try {
          return obj.U();
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
      // The stream is forwarded as given; this class neither opens nor disposes it.
      set {
        try {
          obj.f(value);
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
    }
    
    /// <summary>
    ///   Reserved.
    /// </summary>
    [System.ComponentModel.Description("Reserved.")]
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public bool FIPSMode {
      // Read through the sbx220w.zp view, written directly on obj.
      get {
        try {
          return ((sbx220w.zp)obj).d();
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
      // The constructor makes this same call with false.
      set {
        try {
          obj.d(value);
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
    }
    
    /// <summary>
    ///   Makes the component tolerant to chain validation errors.
    /// </summary>
    [System.ComponentModel.Description("Makes the component tolerant to chain validation errors.")]
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public bool IgnoreChainValidationErrors {
      // Both accessors go through the sbx220w.Lv view of obj.
      get {
        try {
          return ((sbx220w.Lv)obj).H();
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
      // The constructor makes this same call with false.
      set {
        try {
          ((sbx220w.Lv)obj).V(value);
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
    }
    
    /// <summary>
    ///   Use this property to pass the input to component in the byte array form.
    /// </summary>
    [System.ComponentModel.Description("Use this property to pass the input to component in the byte array form.")]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public byte[] InputBytes {
      // Returns obj.g() without cloning it in this getter.
      get {
        try {
          return obj.g();
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
      // Clones on the way in, like DataBytes.
      set {
        try {
          obj.Z(value != null ? ((byte[])(value.Clone())) : null);
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
    }
    
    /// <summary>
    ///   A path to the file containing the signature blob.
    /// </summary>
    [System.ComponentModel.Description("A path to the file containing the signature blob.")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public string InputFile {
      // Reads the path last set through obj.H(string).
      get {
        try {
          return obj.a();
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
      // The constructor makes this same call with an empty string.
      set {
        try {
          obj.H(value);
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
    }
    
    /// <summary>
    ///   Specifies whether the input source contains the hash of the data or the actual data.
    /// </summary>
    [System.ComponentModel.Description("Specifies whether the input source contains the hash of the data or the actual data.")]
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public bool InputIsHash {
      // Reads the flag obj.VI sets.
      get {
        try {
          return obj.of();
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
      // Forwarded unchanged; the constructor does not make this call.
      set {
        try {
          obj.VI(value);
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
    }
    
    /// <summary>
    ///   A stream containing the signature blob.
    /// </summary>
    [System.ComponentModel.Description("A stream containing the signature blob.")]
    [System.ComponentModel.DefaultValue(null)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public System.IO.Stream InputStream {
      // Returns the stream object obj holds.
      get {
        try {
          return obj.M();
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
      // Forwarded as given; the caller keeps ownership.
      set {
        try {
          obj.E(value);
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
    }
    
    /// <summary>
    ///   Switches the component to the offline mode.
    /// </summary>
    [System.ComponentModel.Description("Switches the component to the offline mode.")]
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public bool OfflineMode {
      // Returns obj.K().
      get {
        try {
          return obj.K();
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
      // Same call the constructor makes with false.
      set {
        try {
          obj.H(value);
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
    }
    
    /// <summary>
    ///   Use this property to read the output the component object has produced.
    /// </summary>
    [System.ComponentModel.Description("Use this property to read the output the component object has produced.")]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public byte[] OutputBytes {
      // No setter; the value comes from obj.Y().
      get {
        try {
          return obj.Y();
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
    }
    
    /// <summary>
    ///   A path to the file to write the extracted data to.
    /// </summary>
    [System.ComponentModel.Description("A path to the file to write the extracted data to.")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public string OutputFile {
      // Reads the path set through obj.l.
      get {
        try {
          return obj.f();
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
      // Same call the constructor makes with an empty string.
      set {
        try {
          obj.l(value);
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
    }
    
    /// <summary>
    ///   A stream where the verified and extracted data should be saved.
    /// </summary>
    [System.ComponentModel.Description("A stream where the verified and extracted data should be saved.")]
    [System.ComponentModel.DefaultValue(null)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.DesignerSerializationVisibility(
        System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public System.IO.Stream OutputStream {
      // Returns the stream object obj holds.
      get {
        try {
          return obj.H();
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
      // Forwarded as given; this class never disposes it.
      set {
        try {
          obj.O(value);
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
    }
    
    /// <summary>
    ///   Specifies a pre-defined profile to apply when creating the signature.
    /// </summary>
    [System.ComponentModel.Description("Specifies a pre-defined profile to apply when creating the signature.")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public string Profile {
      // Reads the name set through obj.VR.
      get {
        try {
          return obj.oL();
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
      // Same call the constructor makes with an empty string.
      set {
        try {
          obj.VR(value);
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
    }
    
    /// <summary>
    ///   Specifies the kind(s) of revocation check to perform.
    /// </summary>
    [System.ComponentModel.Description("Specifies the kind(s) of revocation check to perform.")]
    [System.ComponentModel.DefaultValue(CadesverifierRevocationChecks.crcAuto)]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public CadesverifierRevocationChecks RevocationCheck {
      // Casts the integer from the sbx220w.Lv view to the enum; C# enum casts do not check range,
      // so an integer with no named member still converts.
      get {
        try {
          return (CadesverifierRevocationChecks)(((sbx220w.Lv)obj).S());
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
      // Any enum value, named or not, is passed on as its integer.
      set {
        try {
          ((sbx220w.Lv)obj).K((int)(value));
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
    }
    
    /// <summary>
    ///   The time point at which signature validity is to be established.
    /// </summary>
    [System.ComponentModel.Description("The time point at which signature validity is to be established.")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("CAdESVerifier")]
    public string ValidationMoment {
      // Returns the string set through obj.VV.
      get {
        try {
          return obj.oa();
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
      // Same call the constructor makes with an empty string; the string is passed unparsed.
      set {
        try {
          obj.VV(value);
        }
        catch (sbx220w.zi ex) {
          throw new SecureBlackboxCadesverifierException(ex);
        }
      }
    }
    
    /// <summary>
    /// Runs the one-time registration if needed, answers "NodeID" itself, and passes every other
    /// string to the sbx220w.zp view of obj.
    /// </summary>
    public string Config(string configurationString) {
			// The same lazy registration opens DoAction, Verify and VerifyDetached; it runs at
			// most once per instance, because rtk_pass stays true afterwards.
			if (!rtk_pass) {
		        sbx220w.f.L(282, typeof(Cadesverifier), rtk);
				rtk_pass = true;
			}
			// Exact, case-sensitive match; "nodeid" goes to obj like any other setting.
			if (configurationString == "NodeID") {
				return sbx220w.r.A();
			}
      try {
        // Errors from obj come back as SecureBlackboxCadesverifierException.
        return ((sbx220w.zp)obj).S(configurationString);
      }
      catch (sbx220w.zi ex) {
        throw new SecureBlackboxCadesverifierException(ex);
      }
    }
    
    /// <summary>
    /// Registers once if needed, then passes actionID and actionParams unchanged to obj.kA and
    /// returns its result.
    /// </summary>
    public string DoAction(string actionID, string actionParams) {
			if (!rtk_pass) {
		        sbx220w.f.L(282, typeof(Cadesverifier), rtk);
				rtk_pass = true;
			}
      try {
        // Errors from obj are rethrown as SecureBlackboxCadesverifierException.
        return obj.kA(actionID, actionParams);
      }
      catch (sbx220w.zi ex) {
        throw new SecureBlackboxCadesverifierException(ex);
      }
    }
    
    
    /// <summary>
    ///   Validates the signature present in the <i>InputStream</i> and writes the signed data to <i>OutputStream</i>, where available.
    /// </summary>
    public void Verify() {
			// Registration comes first, so the first verification on an instance licensed through
			// LicenseManager calls sbx220w.f.L with rtk before obj starts.
			if (!rtk_pass) {
		        sbx220w.f.L(282, typeof(Cadesverifier), rtk);
				rtk_pass = true;
			}
      try {
        // Handlers raised through the Fire methods during this call run before it returns; their
        // exceptions go to OnError and obj.f instead of propagating out of here.
        obj.oe();
      }
      catch (sbx220w.zi ex) {
        throw new SecureBlackboxCadesverifierException(ex);
      }
    }
    
    /// <summary>
    ///   Validates a detached CAdES signature against the signed data.
    /// </summary>
    public void VerifyDetached() {
			// Same registration step as Verify.
			if (!rtk_pass) {
		        sbx220w.f.L(282, typeof(Cadesverifier), rtk);
				rtk_pass = true;
			}
      try {
        // Differs from Verify only in the obj entry point it calls.
        obj.oT();
      }
      catch (sbx220w.zi ex) {
        throw new SecureBlackboxCadesverifierException(ex);
      }
    }
  }
}
