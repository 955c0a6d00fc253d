/*
 * Wraps one inner sbx220w.vz object in a Component so that designers and applications can set its
 * options as properties, run its operations as methods and receive its callbacks as events. The
 * constructor creates obj with this instance and syncObj, applies starting values through the same
 * calls the property setters use, then settles licensing, which either sets rtk_pass or leaves it
 * for the first method call to check. Most properties and every method forward straight to obj and
 * turn an sbx220w.zi exception into a SecureBlackbox exception type. The public Fire methods copy
 * their arguments into a fresh event-args object, raise the matching event directly or through
 * InvokeThrough while holding syncObj, report handler failures through OnError and obj.f, and copy
 * changed values back into one-element arrays. Dispose releases the license, then obj, then the
 * base Component.
 */
namespace nsoftware.SecureBlackbox {
	using System;
	using System.ComponentModel;

	using nsoftware;

	/// <summary>
	/// LicenseProviderAttribute names the provider type that LicenseManager.Validate uses for this
	/// class when the constructor calls it; DefaultEvent picks the event a designer wires up by
	/// default.
	/// </summary>
	[DefaultEvent("OnTLSShutdown")]
	[LicenseProviderAttribute(typeof(JadessignerExtraValues))]
	public class Jadessigner : Component, IDisposable, sbx220w.vx, sbx220w.vb, sbx220w.xw, sbx220w.za {
		/// <summary>
		/// The inner object that every property, method and Fire method goes through; created once
		/// in the constructor, never replaced in this class, and disposed in MyDispose.
		/// </summary>
		private sbx220w.vz obj;
		/// <summary>
		/// Lock object created before obj and handed to its constructor; every Fire method holds it
		/// while a handler marshalled through InvokeThrough runs. SyncRoot does not read this field
		/// but goes through obj.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Cached runtime key. It stays null until one is passed to the constructor, assigned
		/// through RuntimeLicense, or fetched by the RuntimeLicense getter; assigning "-" resets it
		/// to null.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Set only by the last constructor branch, from LicenseManager.Validate; MyDispose
		/// disposes it and clears it, so a repeated dispose does not reach the same License twice.
		/// </summary>
		private License lic;
		/// <summary>
		/// Backing field for InvokeThrough; when null, every Fire method calls its handler on the
		/// thread that fired it.
		/// </summary>
		private System.Windows.Forms.Control invoker;

		/// <summary>
		/// Always yields null; GetHttpContext falls back to it when httpCtx is not set.
		/// </summary>
		static Object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Returns httpCtx when it is set, otherwise the base value. Any exception becomes null, so
		/// the constructor's context check cannot throw from here.
		/// </summary>
		static Object GetHttpContext() {
			try {
				// httpCtx is static, so a value here applies to every instance, not just this one.
				if (httpCtx != null) return httpCtx;
				return GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Each shorter constructor passes null for what it lacks to the two-argument constructor;
		/// a null key sends licensing to the LicenseManager branches unless sbx220w.Qyy.H() already
		/// passes.
		/// </summary>
		public Jadessigner()
			:
				this(null, null) {
		}

		/// <summary>
		/// A non-null key here takes the explicit-key branch of the licensing step.
		/// </summary>
		public Jadessigner(string rtk)
			:
				this(null, rtk) {
		}

		/// <summary>
		/// Without a key, licensing is settled by sbx220w.Qyy.H() or LicenseManager; the container,
		/// if given, gets this component added first.
		/// </summary>
		public Jadessigner(IContainer container)
			:
				this(container, null) {
		}

		/// <summary>
		/// True once licensing is settled for this instance. While false, the next public method
		/// calls sbx220w.f.L(831, ...) with the current rtk before doing its work and then sets it,
		/// so that check runs at most once per successful pass.
		/// </summary>
		bool rtk_pass = false;
		/// <summary>
		/// Order matters: registration with the container, the call to sbx220w.c.L(), creation of
		/// obj with syncObj, starting values, and only then licensing.
		/// </summary>
		public Jadessigner(IContainer container, string rtk) {
			// Adding to the container first means disposing the container also disposes this
			// component.
			if (container != null)
				container.Add(this);
			sbx220w.c.L();

			// A zi thrown while applying starting values is caught and dropped; construction goes
			// on to licensing, and any starting values after the failing call are not applied.
			try {
				// Must be created before obj, because the vz constructor receives it.
				syncObj = new object(); 
				obj = new sbx220w.vz(this, syncObj);
				// Each call below is the one the matching property setter makes, so these values
				// line up with the DefaultValue attributes: Qp is AutoValidateSignatures, kq is
				// CompactForm, E is ContentType, R is DataFile, n is Detached, g is
				// ExtractPayload, d is FIPSMode.
				obj.Qp(false);
				obj.kq(false);
				obj.E("");
				obj.R("");
				obj.n(false);
				obj.g(false);
				obj.d(false);
				// FlattenedSignature starts true, the only boolean option here that does; QT after
				// it is IgnoreChainValidationErrors.
				obj.S(true);
				obj.QT(false);
				((sbx220w.xr)obj).b("");
				// Qc is OfflineMode, Qy is OutputFile and QH is Profile, matching their setters.
				obj.Qc(false);
				obj.Qy("");
				obj.QH("");
				// RevocationCheck starts from the integer 1, passed the same way its setter passes
				// the enum cast to int; Qa and Qv that follow set TimestampServer and
				// ValidationMoment to empty strings.
				obj.QJ(1);
				obj.Qa("");
				obj.Qv("");
			}
			catch (sbx220w.zi) {
			}

			// Licensing takes one of four paths: sbx220w.Qyy.H() returning true passes at once; an
			// explicit key is stored and checked; otherwise LicenseManager validates, inside a
			// swapped context when GetHttpContext() yields an object at runtime, or directly.
			if (sbx220w.Qyy.H()) {
				// No key is stored on this path, so rtk stays null until RuntimeLicense supplies
				// one.
				rtk_pass = true;
			} else {
				// The key is kept in rtk before the check, so RuntimeLicense returns it later
				// without calling sbx220w.f.S.
				if (rtk != null) {
					this.rtk = rtk;
					// If this check throws, the constructor throws and rtk_pass is never set.
					sbx220w.f.L(831, typeof(Jadessigner), rtk);
					rtk_pass = true;
					sbx220w.c.A(rtk);
				} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
					// CurrentContext is process-wide, so locking typeof(LicenseManager) keeps this
					// swap from interleaving with other code that locks the same type.
					lock (typeof(LicenseManager)) {
						// Saved first so the finally block can put the caller's context back
						// whatever Validate does.
						LicenseContext current = LicenseManager.CurrentContext;
						try {
							// sbx220w.O becomes the context Validate consults for this single
							// call.
							LicenseManager.CurrentContext = new sbx220w.O();
							// Locking with the static licenseManagerLock stops other code from
							// replacing CurrentContext while Validate runs; UnlockContext must be
							// given the same object.
							LicenseManager.LockContext(licenseManagerLock);
							// The returned License is discarded and any exception is swallowed, so
							// this path leaves lic null and rtk_pass false; the first method call
							// then runs the sbx220w.f.L check.
							LicenseManager.Validate(typeof(Jadessigner), this);
						} catch (System.Exception) {
						} finally {
							// Unlocking comes before restoring, because assigning CurrentContext
							// while the context is locked throws InvalidOperationException.
							LicenseManager.UnlockContext(licenseManagerLock);
							LicenseManager.CurrentContext = current;
						}
					}
				} else {
					// LicenseManager.Validate throws LicenseException when no valid license is
					// found, which makes construction fail; a License it returns is kept so
					// MyDispose can release it. rtk_pass stays false here as well.
					lic = LicenseManager.Validate(typeof(Jadessigner), this);
				}
			}
		}

		/// <summary>
		/// Releases the license before obj; obj is not set to null, unlike lic.
		/// </summary>
		private void MyDispose() {
			if (lic != null) { lic.Dispose(); lic = null; }
			if (obj != null) { obj.Dispose(); }
		}

		/// <summary>
		/// Shared by all instances as the key for LockContext and UnlockContext, so every lock
		/// taken here can be released with the same object.
		/// </summary>
		static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Read first by GetHttpContext; starts null.
		/// </summary>
		static Object httpCtx = null;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[DefaultValue("")]
		[Category("JAdESSigner")]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			// Returns the cached key when there is one; otherwise asks sbx220w.f.S for a key
			// derived for this type and, when that yields a non-empty one, hands it to sbx220w.c.A
			// before returning it.
			get {
				// A cached non-empty key short-circuits, so sbx220w.c.A is not called again on
				// later reads.
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					// keyType only satisfies the ref parameter; its value is not read afterwards.
					int keyType = 0;
					// Any exception is swallowed and leaves rtk as it was, null or empty, so the
					// getter falls through to return "".
					rtk = sbx220w.f.S(831, typeof(Jadessigner), ref keyType);
				} catch (System.Exception) {
				}
				// Only a non-empty key is handed on; a null or empty result leaves sbx220w.c.A
				// uncalled.
				if (!string.IsNullOrEmpty(rtk))
				{
					sbx220w.c.A(rtk);
				}
				// Callers always get a string, never null: for example, with no key available this
				// returns "".
				return rtk == null ? "" : rtk;
			}
			// "-" is the only way to clear a key: it nulls rtk and passes "" to sbx220w.c.A. A
			// null or empty value is ignored, so assigning "" leaves any existing key in place;
			// any other value replaces rtk and is passed on.
			set {
				if (value == "-") { rtk = null; sbx220w.c.A(""); }
				else if (value != null && value.Length > 0) { rtk = value; sbx220w.c.A(rtk); }
			}
		}

		/// <summary>
		/// base.Dispose runs in finally, so the Component still removes itself from its container
		/// and raises Disposed even when MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		[DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutJadessignerTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string About {
			// Returns a fixed string regardless of state.
			get {
				return "SecureBlackbox 2022 [Build 8874]";
			}
			// Assignments are accepted and discarded, so a designer can write the property back
			// without error.
			set { }
		}

		/// <summary>
		/// Each event is raised only through its matching Fire method below, and only when at least
		/// one handler is attached.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		[Description("Fires when there is a need to download a chain element from an online source.")]
		public event OnChainElementDownloadHandler OnChainElementDownload;
		[Description("Fires when an element required to validate the chain was not located.")]
		public event OnChainElementNeededHandler OnChainElementNeeded;
		[Description("This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.")]
		public event OnChainElementStoreHandler OnChainElementStore;
		[Description("Reports the completion of a certificate chain validation.")]
		public event OnChainValidatedHandler OnChainValidated;
		[Description("This event is fired multiple times during chain validation to report various stages of the validation procedure.")]
		public event OnChainValidationProgressHandler OnChainValidationProgress;
		[Description("Information about errors during signing.")]
		public event OnErrorHandler OnError;
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;
		[Description("This event is fired when HTTP header field value is required.")]
		public event OnHTTPHeaderFieldNeededHandler OnHTTPHeaderFieldNeeded;
		[Description("This event is fired when the JSON has been loaded into memory.")]
		public event OnLoadedHandler OnLoaded;
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		[Description("This event is fired when object is required.")]
		public event OnObjectNeededHandler OnObjectNeeded;
		[Description("This event is fired when object should be verified by user.")]
		public event OnObjectValidateHandler OnObjectValidate;
		[Description("Signifies the start of signature validation.")]
		public event OnSignatureFoundHandler OnSignatureFound;
		[Description("Marks the completion of the signature validation routine.")]
		public event OnSignatureValidatedHandler OnSignatureValidated;
		[Description("Signifies the start of a timestamp validation routine.")]
		public event OnTimestampFoundHandler OnTimestampFound;
		[Description("Fires when the component is ready to request a timestamp from an external TSA.")]
		public event OnTimestampRequestHandler OnTimestampRequest;
		[Description("Reports the completion of the timestamp validation routine.")]
		public event OnTimestampValidatedHandler OnTimestampValidated;
		[Description("Fires when a remote TLS party requests a client certificate.")]
		public event OnTLSCertNeededHandler OnTLSCertNeeded;
		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;
		[Description("Fires when a TLS handshake with Host successfully completes.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;
		[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;
		[Description("Reports the graceful closure of a TLS connection.")]
		public event OnTLSShutdownHandler OnTLSShutdown;


		/// <summary>
		/// When the control reports InvokeRequired, Fire methods run handlers on that control's
		/// thread while the firing thread waits; null, or a control already on the firing thread,
		/// means a direct call.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Windows.Forms.Control InvokeThrough { get { return invoker; } set { invoker = value; } }
		/// <summary>
		/// Both accessors go through obj viewed as sbx220w.zp, not through the syncObj field.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		public Object SyncRoot { get { return ((sbx220w.zp)obj).O(); } set { ((sbx220w.zp)obj).a(value); } }
		
		
		/// <summary>
		/// Sets up the pattern every Fire method follows: skip everything when no handler is
		/// attached, fill a new args object, call the handler directly or through invoker, and turn
		/// a handler exception into an sbx220w.zi.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept != null) {
				// A new args object per call, so values a handler sets never carry over into the
				// next event.
				JadessignerSupercoreInterceptEventArgs e = new JadessignerSupercoreInterceptEventArgs();
				// Each args object receives obj.IP() as its Charset before the event-specific
				// fields are set.
				e.Charset = obj.IP();	
				{
					e._opId = opId;
					e._id = id;
					e._obj = sbbObj;
				}
				try {
					// Marshalled path: BeginInvoke queues the handler on the control's thread, the
					// loop checks IsCompleted and calls sbx220w.zz.H(syncObj, 10) between checks,
					// and EndInvoke runs only after completion. syncObj stays locked for the whole
					// wait.
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							System.IAsyncResult asyncData = invoker.BeginInvoke(OnSupercoreIntercept, new Object[] { this, e });
							while (!asyncData.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(asyncData);
						}
					}
					else OnSupercoreIntercept(this, e);
				} catch (Exception ex) {
					// A handler exception becomes an sbx220w.zi with code -1 and the handler's
					// message appended to a fixed prefix naming the event.
					sbx220w.zi err = new sbx220w.zi(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					// OnError is raised directly on the current thread here, not through invoker,
					// with err.p() as the code and err.W() as the description; err then goes to
					// obj.f.
					if (OnError != null) {
						JadessignerErrorEventArgs errArgs = new JadessignerErrorEventArgs();
						errArgs._ErrorCode = err.p();
						errArgs._Description = err.W();
						OnError(this, errArgs);
					}
					obj.f(err);
				}
			}
		}

		/// <summary>
		/// action is a one-element array used as an in/out value: element 0 seeds e.Action, and
		/// whatever the handler leaves in e.Action is written back to it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementDownload(int kind, string certRDN, string CACertRDN, string location, int[] action) {
			if (OnChainElementDownload != null) {
				JadessignerChainElementDownloadEventArgs e = new JadessignerChainElementDownloadEventArgs();
				e.Charset = obj.IP();	
				{
					e._Kind = kind;
					e._CertRDN = certRDN;
					e._CACertRDN = CACertRDN;
					e._Location = location;
					// action[0] is read outside the try, so a null or empty array throws out of
					// this method before any handler runs.
					e._Action = action[0];
				}
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							System.IAsyncResult asyncData = invoker.BeginInvoke(OnChainElementDownload, new Object[] { this, e });
							while (!asyncData.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(asyncData);
						}
					}
					else OnChainElementDownload(this, e);
				} catch (Exception ex) {
					sbx220w.zi err = new sbx220w.zi(ex, -1, "An unhandled error occurred in the ChainElementDownload event handler: " + ex.Message);
					if (OnError != null) {
						JadessignerErrorEventArgs errArgs = new JadessignerErrorEventArgs();
						errArgs._ErrorCode = err.p();
						errArgs._Description = err.W();
						OnError(this, errArgs);
					}
					obj.f(err);
				}
				// Write-back follows the try/catch, so it happens even when the handler threw,
				// carrying whatever Action held at that point. With no handler attached, the array
				// is left untouched.
				action[0] = e._Action;
			}
		}

		/// <summary>
		/// Input only: the three values are copied into the args and nothing is written back to the
		/// caller.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementNeeded(int kind, string certRDN, string CACertRDN) {
			if (OnChainElementNeeded != null) {
				JadessignerChainElementNeededEventArgs e = new JadessignerChainElementNeededEventArgs();
				e.Charset = obj.IP();	
				{
					e._Kind = kind;
					e._CertRDN = certRDN;
					e._CACertRDN = CACertRDN;
				}
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							System.IAsyncResult asyncData = invoker.BeginInvoke(OnChainElementNeeded, new Object[] { this, e });
							while (!asyncData.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(asyncData);
						}
					}
					else OnChainElementNeeded(this, e);
				} catch (Exception ex) {
					sbx220w.zi err = new sbx220w.zi(ex, -1, "An unhandled error occurred in the ChainElementNeeded event handler: " + ex.Message);
					if (OnError != null) {
						JadessignerErrorEventArgs errArgs = new JadessignerErrorEventArgs();
						errArgs._ErrorCode = err.p();
						errArgs._Description = err.W();
						OnError(this, errArgs);
					}
					obj.f(err);
				}
			}
		}

		/// <summary>
		/// body is handed to the args as the same array reference, not a copy; URI is a one-element
		/// in/out array.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementStore(int kind, byte[] body, string[] URI) {
			if (OnChainElementStore != null) {
				JadessignerChainElementStoreEventArgs e = new JadessignerChainElementStoreEventArgs();
				e.Charset = obj.IP();	
				{
					e._Kind = kind;
					e._Body = body;
					// URI[0] is read before the try, so a null or empty array throws out of this
					// method before the handler runs.
					e._URI = URI[0];
				}
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							System.IAsyncResult asyncData = invoker.BeginInvoke(OnChainElementStore, new Object[] { this, e });
							while (!asyncData.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(asyncData);
						}
					}
					else OnChainElementStore(this, e);
				} catch (Exception ex) {
					sbx220w.zi err = new sbx220w.zi(ex, -1, "An unhandled error occurred in the ChainElementStore event handler: " + ex.Message);
					if (OnError != null) {
						JadessignerErrorEventArgs errArgs = new JadessignerErrorEventArgs();
						errArgs._ErrorCode = err.p();
						errArgs._Description = err.W();
						OnError(this, errArgs);
					}
					obj.f(err);
				}
				// The URI the handler leaves in the args replaces URI[0], also after a handler
				// exception.
				URI[0] = e._URI;
			}
		}

		/// <summary>
		/// Report-only: index, subject, result and details go to the handler and nothing comes
		/// back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainValidated(int index, string subjectRDN, int validationResult, int validationDetails) {
			if (OnChainValidated != null) {
				JadessignerChainValidatedEventArgs e = new JadessignerChainValidatedEventArgs();
				e.Charset = obj.IP();	
				{
					e._Index = index;
					e._SubjectRDN = subjectRDN;
					e._ValidationResult = validationResult;
					e._ValidationDetails = validationDetails;
				}
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							System.IAsyncResult asyncData = invoker.BeginInvoke(OnChainValidated, new Object[] { this, e });
							while (!asyncData.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(asyncData);
						}
					}
					else OnChainValidated(this, e);
				} catch (Exception ex) {
					sbx220w.zi err = new sbx220w.zi(ex, -1, "An unhandled error occurred in the ChainValidated event handler: " + ex.Message);
					if (OnError != null) {
						JadessignerErrorEventArgs errArgs = new JadessignerErrorEventArgs();
						errArgs._ErrorCode = err.p();
						errArgs._Description = err.W();
						OnError(this, errArgs);
					}
					obj.f(err);
				}
			}
		}

		/// <summary>
		/// Same in/out handling of action[0] as FireChainElementDownload; eventKind is a string
		/// here rather than an int.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainValidationProgress(string eventKind, string certRDN, string CACertRDN, int[] action) {
			if (OnChainValidationProgress != null) {
				JadessignerChainValidationProgressEventArgs e = new JadessignerChainValidationProgressEventArgs();
				e.Charset = obj.IP();	
				{
					e._EventKind = eventKind;
					e._CertRDN = certRDN;
					e._CACertRDN = CACertRDN;
					e._Action = action[0];
				}
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							System.IAsyncResult asyncData = invoker.BeginInvoke(OnChainValidationProgress, new Object[] { this, e });
							while (!asyncData.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(asyncData);
						}
					}
					else OnChainValidationProgress(this, e);
				} catch (Exception ex) {
					sbx220w.zi err = new sbx220w.zi(ex, -1, "An unhandled error occurred in the ChainValidationProgress event handler: " + ex.Message);
					if (OnError != null) {
						JadessignerErrorEventArgs errArgs = new JadessignerErrorEventArgs();
						errArgs._ErrorCode = err.p();
						errArgs._Description = err.W();
						OnError(this, errArgs);
					}
					obj.f(err);
				}
				// Written back after the catch, so a handler that changed Action and then threw
				// still has its change kept.
				action[0] = e._Action;
			}
		}

		/// <summary>
		/// Unlike the other Fire methods, a throwing Error handler is not reported back to OnError,
		/// so a failing handler cannot set off another Error event; the wrapped exception goes only
		/// to obj.f.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				JadessignerErrorEventArgs e = new JadessignerErrorEventArgs();
				e.Charset = obj.IP();	
				{
					e._ErrorCode = errorCode;
					e._Description = description;
				}
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							System.IAsyncResult asyncData = invoker.BeginInvoke(OnError, new Object[] { this, e });
							while (!asyncData.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(asyncData);
						}
					}
					else OnError(this, e);
				} catch (Exception ex) {
					// The wrapped message still names the Error event handler so it can be told
					// apart from other handler failures.
					sbx220w.zi err = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.f(err);
				}
			}
		}

		/// <summary>
		/// signedData is a one-element in/out array: element 0 seeds e.SignedData and the value the
		/// handler leaves there is copied back, e.g. a handler that sets SignedData to a result
		/// string makes signedData[0] that string after return.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign != null) {
				JadessignerExternalSignEventArgs e = new JadessignerExternalSignEventArgs();
				e.Charset = obj.IP();	
				{
					e._OperationId = operationId;
					e._HashAlgorithm = hashAlgorithm;
					e._Pars = pars;
					e._Data = data;
					e._SignedData = signedData[0];
				}
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							System.IAsyncResult asyncData = invoker.BeginInvoke(OnExternalSign, new Object[] { this, e });
							while (!asyncData.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(asyncData);
						}
					}
					else OnExternalSign(this, e);
				} catch (Exception ex) {
					sbx220w.zi err = new sbx220w.zi(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
					if (OnError != null) {
						JadessignerErrorEventArgs errArgs = new JadessignerErrorEventArgs();
						errArgs._ErrorCode = err.p();
						errArgs._Description = err.W();
						OnError(this, errArgs);
					}
					obj.f(err);
				}
				// Copied back even when the handler threw, and left unchanged when no handler is
				// attached.
				signedData[0] = e._SignedData;
			}
		}

		/// <summary>
		/// fieldValues is a one-element in/out array; fieldName is input only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHTTPHeaderFieldNeeded(string fieldName, string[] fieldValues) {
			if (OnHTTPHeaderFieldNeeded != null) {
				JadessignerHTTPHeaderFieldNeededEventArgs e = new JadessignerHTTPHeaderFieldNeededEventArgs();
				e.Charset = obj.IP();	
				{
					e._FieldName = fieldName;
					e._FieldValues = fieldValues[0];
				}
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							System.IAsyncResult asyncData = invoker.BeginInvoke(OnHTTPHeaderFieldNeeded, new Object[] { this, e });
							while (!asyncData.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(asyncData);
						}
					}
					else OnHTTPHeaderFieldNeeded(this, e);
				} catch (Exception ex) {
					sbx220w.zi err = new sbx220w.zi(ex, -1, "An unhandled error occurred in the HTTPHeaderFieldNeeded event handler: " + ex.Message);
					if (OnError != null) {
						JadessignerErrorEventArgs errArgs = new JadessignerErrorEventArgs();
						errArgs._ErrorCode = err.p();
						errArgs._Description = err.W();
						OnError(this, errArgs);
					}
					obj.f(err);
				}
				// The handler's value replaces fieldValues[0]; with no handler, the element keeps
				// what the caller put there.
				fieldValues[0] = e._FieldValues;
			}
		}

		/// <summary>
		/// cancel is a one-element in/out array: the caller's cancel[0] seeds e.Cancel and the
		/// handler's final value is written back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLoaded(bool[] cancel) {
			if (OnLoaded != null) {
				JadessignerLoadedEventArgs e = new JadessignerLoadedEventArgs();
				e.Charset = obj.IP();	
				{
					e._Cancel = cancel[0];
				}
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
						System.IAsyncResult asyncData = invoker.BeginInvoke(OnLoaded, new Object[] { this, e });
						while (!asyncData.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(asyncData);
					}
				}
				else OnLoaded(this, e);
				} catch (Exception ex) {
					sbx220w.zi err = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Loaded event handler: " + ex.Message);
					if (OnError != null) {
						JadessignerErrorEventArgs errArgs = new JadessignerErrorEventArgs();
						errArgs._ErrorCode = err.p();
						errArgs._Description = err.W();
						OnError(this, errArgs);
					}
					obj.f(err);
				}
				// Written back after the catch, also when the handler threw.
				cancel[0] = e._Cancel;
			}
		}

		/// <summary>
		/// Report-only: the ID and parameter strings are copied in and nothing is returned.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				JadessignerNotificationEventArgs e = new JadessignerNotificationEventArgs();
				e.Charset = obj.IP();	
				{
					e._EventID = eventID;
					e._EventParam = eventParam;
				}
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							System.IAsyncResult asyncData = invoker.BeginInvoke(OnNotification, new Object[] { this, e });
							while (!asyncData.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(asyncData);
						}
					}
					else OnNotification(this, e);
				} catch (Exception ex) {
					sbx220w.zi err = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null) {
						JadessignerErrorEventArgs errArgs = new JadessignerErrorEventArgs();
						errArgs._ErrorCode = err.p();
						errArgs._Description = err.W();
						OnError(this, errArgs);
					}
					obj.f(err);
				}
		    }
		}

		/// <summary>
		/// URI and contentType are input only; base64 is a one-element in/out array seeded from and
		/// written back to element 0.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireObjectNeeded(string URI, string contentType, bool[] base64) {
			if (OnObjectNeeded != null) {
				JadessignerObjectNeededEventArgs e = new JadessignerObjectNeededEventArgs();
				e.Charset = obj.IP();	
				{
					e._URI = URI;
					e._ContentType = contentType;
					e._Base64 = base64[0];
				}
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
						System.IAsyncResult asyncData = invoker.BeginInvoke(OnObjectNeeded, new Object[] { this, e });
						while (!asyncData.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(asyncData);
					}
				}
				else OnObjectNeeded(this, e);
				} catch (Exception ex) {
					sbx220w.zi err = new sbx220w.zi(ex, -1, "An unhandled error occurred in the ObjectNeeded event handler: " + ex.Message);
					if (OnError != null) {
						JadessignerErrorEventArgs errArgs = new JadessignerErrorEventArgs();
						errArgs._ErrorCode = err.p();
						errArgs._Description = err.W();
						OnError(this, errArgs);
					}
					obj.f(err);
				}
				// Written back even when the handler threw; untouched if no handler is attached.
				base64[0] = e._Base64;
			}
		}

		/// <summary>
		/// Here base64 is a plain input bool, while valid is the one-element in/out array; hash is
		/// passed as the same array reference.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireObjectValidate(string URI, string contentType, string hashAlgorithm, byte[] hash, bool base64, bool[] valid) {
			if (OnObjectValidate != null) {
				JadessignerObjectValidateEventArgs e = new JadessignerObjectValidateEventArgs();
				e.Charset = obj.IP();	
				{
					e._URI = URI;
					e._ContentType = contentType;
					e._HashAlgorithm = hashAlgorithm;
					e._Hash = hash;
					e._Base64 = base64;
					e._Valid = valid[0];
				}
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
						System.IAsyncResult asyncData = invoker.BeginInvoke(OnObjectValidate, new Object[] { this, e });
						while (!asyncData.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(asyncData);
					}
				}
				else OnObjectValidate(this, e);
				} catch (Exception ex) {
					sbx220w.zi err = new sbx220w.zi(ex, -1, "An unhandled error occurred in the ObjectValidate event handler: " + ex.Message);
					if (OnError != null) {
						JadessignerErrorEventArgs errArgs = new JadessignerErrorEventArgs();
						errArgs._ErrorCode = err.p();
						errArgs._Description = err.W();
						OnError(this, errArgs);
					}
					obj.f(err);
				}
				// The handler's verdict lands in valid[0]; with no handler attached, the caller's
				// seed value is kept.
				valid[0] = e._Valid;
			}
		}

		/// <summary>
		/// Two one-element in/out arrays, validateSignature and validateChain, each seeded from
		/// element 0 and written back; serialNumber and subjectKeyID are passed by reference.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureFound(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain) {
			if (OnSignatureFound != null) {
				JadessignerSignatureFoundEventArgs e = new JadessignerSignatureFoundEventArgs();
				e.Charset = obj.IP();	
				{
					e._Index = index;
					e._IssuerRDN = issuerRDN;
					e._SerialNumber = serialNumber;
					e._SubjectKeyID = subjectKeyID;
					e._CertFound = certFound;
					e._ValidateSignature = validateSignature[0];
					e._ValidateChain = validateChain[0];
				}
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
						System.IAsyncResult asyncData = invoker.BeginInvoke(OnSignatureFound, new Object[] { this, e });
						while (!asyncData.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(asyncData);
					}
				}
				else OnSignatureFound(this, e);
				} catch (Exception ex) {
					sbx220w.zi err = new sbx220w.zi(ex, -1, "An unhandled error occurred in the SignatureFound event handler: " + ex.Message);
					if (OnError != null) {
						JadessignerErrorEventArgs errArgs = new JadessignerErrorEventArgs();
						errArgs._ErrorCode = err.p();
						errArgs._Description = err.W();
						OnError(this, errArgs);
					}
					obj.f(err);
				}
				// Both flags are written back one after the other after the catch, so both reflect
				// the args even when the handler threw.
				validateSignature[0] = e._ValidateSignature;
				validateChain[0] = e._ValidateChain;
			}
		}

		/// <summary>
		/// Report-only: the handler learns the index, identifiers and validationResult, and nothing
		/// is written back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureValidated(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult) {
			if (OnSignatureValidated != null) {
				JadessignerSignatureValidatedEventArgs e = new JadessignerSignatureValidatedEventArgs();
				e.Charset = obj.IP();	
				{
					e._Index = index;
					e._IssuerRDN = issuerRDN;
					e._SerialNumber = serialNumber;
					e._SubjectKeyID = subjectKeyID;
					e._ValidationResult = validationResult;
				}
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							System.IAsyncResult asyncData = invoker.BeginInvoke(OnSignatureValidated, new Object[] { this, e });
							while (!asyncData.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(asyncData);
						}
					}
					else OnSignatureValidated(this, e);
				} catch (Exception ex) {
					sbx220w.zi err = new sbx220w.zi(ex, -1, "An unhandled error occurred in the SignatureValidated event handler: " + ex.Message);
					if (OnError != null) {
						JadessignerErrorEventArgs errArgs = new JadessignerErrorEventArgs();
						errArgs._ErrorCode = err.p();
						errArgs._Description = err.W();
						OnError(this, errArgs);
					}
					obj.f(err);
				}
			}
		}

		/// <summary>
		/// Mirrors FireSignatureFound with validateTimestamp in place of validateSignature; both
		/// arrays are read before the try, so a null or empty one throws before the handler runs.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampFound(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain) {
			if (OnTimestampFound != null) {
				JadessignerTimestampFoundEventArgs e = new JadessignerTimestampFoundEventArgs();
				e.Charset = obj.IP();	
				{
					e._Index = index;
					e._IssuerRDN = issuerRDN;
					e._SerialNumber = serialNumber;
					e._SubjectKeyID = subjectKeyID;
					e._CertFound = certFound;
					e._ValidateTimestamp = validateTimestamp[0];
					e._ValidateChain = validateChain[0];
				}
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
						System.IAsyncResult asyncData = invoker.BeginInvoke(OnTimestampFound, new Object[] { this, e });
						while (!asyncData.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(asyncData);
					}
				}
				else OnTimestampFound(this, e);
				} catch (Exception ex) {
					sbx220w.zi err = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TimestampFound event handler: " + ex.Message);
					if (OnError != null) {
						JadessignerErrorEventArgs errArgs = new JadessignerErrorEventArgs();
						errArgs._ErrorCode = err.p();
						errArgs._Description = err.W();
						OnError(this, errArgs);
					}
					obj.f(err);
				}
				// Both flags are written back after the catch, in the same order they were read.
				validateTimestamp[0] = e._ValidateTimestamp;
				validateChain[0] = e._ValidateChain;
			}
		}

		/// <summary>
		/// timestampResponse and suppressDefault are both one-element in/out arrays; TSA and
		/// timestampRequest are input only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampRequest(string TSA, string timestampRequest, string[] timestampResponse, bool[] suppressDefault) {
			if (OnTimestampRequest != null) {
				JadessignerTimestampRequestEventArgs e = new JadessignerTimestampRequestEventArgs();
				e.Charset = obj.IP();	
				{
					e._TSA = TSA;
					e._TimestampRequest = timestampRequest;
					e._TimestampResponse = timestampResponse[0];
					e._SuppressDefault = suppressDefault[0];
				}
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
						System.IAsyncResult asyncData = invoker.BeginInvoke(OnTimestampRequest, new Object[] { this, e });
						while (!asyncData.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(asyncData);
					}
				}
				else OnTimestampRequest(this, e);
				} catch (Exception ex) {
					sbx220w.zi err = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TimestampRequest event handler: " + ex.Message);
					if (OnError != null) {
						JadessignerErrorEventArgs errArgs = new JadessignerErrorEventArgs();
						errArgs._ErrorCode = err.p();
						errArgs._Description = err.W();
						OnError(this, errArgs);
					}
					obj.f(err);
				}
				// The response and the flag are copied back together, also when the handler threw;
				// with no handler both arrays keep their seed values.
				timestampResponse[0] = e._TimestampResponse;
				suppressDefault[0] = e._SuppressDefault;
			}
		}

		/// <summary>
		/// Report-only: the time string and three integer results are copied in and nothing is
		/// returned.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampValidated(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails) {
			if (OnTimestampValidated != null) {
				JadessignerTimestampValidatedEventArgs e = new JadessignerTimestampValidatedEventArgs();
				e.Charset = obj.IP();	
				{
					e._Index = index;
					e._IssuerRDN = issuerRDN;
					e._SerialNumber = serialNumber;
					e._SubjectKeyID = subjectKeyID;
					e._Time = time;
					e._ValidationResult = validationResult;
					e._ChainValidationResult = chainValidationResult;
					e._ChainValidationDetails = chainValidationDetails;
				}
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							System.IAsyncResult asyncData = invoker.BeginInvoke(OnTimestampValidated, new Object[] { this, e });
							while (!asyncData.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(asyncData);
						}
					}
					else OnTimestampValidated(this, e);
				} catch (Exception ex) {
					sbx220w.zi err = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TimestampValidated event handler: " + ex.Message);
					if (OnError != null) {
						JadessignerErrorEventArgs errArgs = new JadessignerErrorEventArgs();
						errArgs._ErrorCode = err.p();
						errArgs._Description = err.W();
						OnError(this, errArgs);
					}
					obj.f(err);
				}
			}
		}

		/// <summary>
		/// Input only: host and CANames go to the handler and nothing is copied back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(string host, string CANames) {
			if (OnTLSCertNeeded != null) {
				JadessignerTLSCertNeededEventArgs e = new JadessignerTLSCertNeededEventArgs();
				e.Charset = obj.IP();	
				{
					e._Host = host;
					e._CANames = CANames;
				}
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							System.IAsyncResult asyncData = invoker.BeginInvoke(OnTLSCertNeeded, new Object[] { this, e });
							while (!asyncData.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(asyncData);
						}
					}
					else OnTLSCertNeeded(this, e);
				} catch (Exception ex) {
					sbx220w.zi err = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
					if (OnError != null) {
						JadessignerErrorEventArgs errArgs = new JadessignerErrorEventArgs();
						errArgs._ErrorCode = err.p();
						errArgs._Description = err.W();
						OnError(this, errArgs);
					}
					obj.f(err);
				}
			}
		}

		/// <summary>
		/// accept is a one-element in/out array: accept[0] seeds e.Accept and the handler's final
		/// value is written back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
			if (OnTLSCertValidate != null) {
				JadessignerTLSCertValidateEventArgs e = new JadessignerTLSCertValidateEventArgs();
				e.Charset = obj.IP();	
				{
					e._ServerHost = serverHost;
					e._ServerIP = serverIP;
					e._Accept = accept[0];
				}
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							System.IAsyncResult asyncData = invoker.BeginInvoke(OnTLSCertValidate, new Object[] { this, e });
							while (!asyncData.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(asyncData);
						}
					}
					else OnTLSCertValidate(this, e);
				} catch (Exception ex) {
					sbx220w.zi err = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
					if (OnError != null) {
						JadessignerErrorEventArgs errArgs = new JadessignerErrorEventArgs();
						errArgs._ErrorCode = err.p();
						errArgs._Description = err.W();
						OnError(this, errArgs);
					}
					obj.f(err);
				}
				// Written back after the catch, so a handler exception still leaves accept[0]
				// holding whatever Accept was at that moment.
				accept[0] = e._Accept;
			}
		}

		/// <summary>
		/// abort is a one-element in/out array; connectionId is passed as the same array reference,
		/// not a copy.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
			if (OnTLSEstablished != null) {
				JadessignerTLSEstablishedEventArgs e = new JadessignerTLSEstablishedEventArgs();
				e.Charset = obj.IP();	
				{
					e._Host = host;
					e._Version = version;
					e._Ciphersuite = ciphersuite;
					e._ConnectionId = connectionId;
					e._Abort = abort[0];
				}
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
						System.IAsyncResult asyncData = invoker.BeginInvoke(OnTLSEstablished, new Object[] { this, e });
						while (!asyncData.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(asyncData);
					}
				}
				else OnTLSEstablished(this, e);
				} catch (Exception ex) {
					sbx220w.zi err = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
					if (OnError != null) {
						JadessignerErrorEventArgs errArgs = new JadessignerErrorEventArgs();
						errArgs._ErrorCode = err.p();
						errArgs._Description = err.W();
						OnError(this, errArgs);
					}
					obj.f(err);
				}
				// Written back after the catch, also when the handler threw.
				abort[0] = e._Abort;
			}
		}

		/// <summary>
		/// abort is a one-element in/out array, read before the try and written back after the
		/// catch.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(string host, bool[] abort) {
			if (OnTLSHandshake != null) {
				JadessignerTLSHandshakeEventArgs e = new JadessignerTLSHandshakeEventArgs();
				e.Charset = obj.IP();	
				{
					e._Host = host;
					e._Abort = abort[0];
				}
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
						System.IAsyncResult asyncData = invoker.BeginInvoke(OnTLSHandshake, new Object[] { this, e });
						while (!asyncData.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(asyncData);
					}
				}
				else OnTLSHandshake(this, e);
				} catch (Exception ex) {
					sbx220w.zi err = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
					if (OnError != null) {
						JadessignerErrorEventArgs errArgs = new JadessignerErrorEventArgs();
						errArgs._ErrorCode = err.p();
						errArgs._Description = err.W();
						OnError(this, errArgs);
					}
					obj.f(err);
				}
				abort[0] = e._Abort;
			}
		}

		/// <summary>
		/// Input only: host goes to the handler and nothing is returned.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(string host) {
			if (OnTLSShutdown != null) {
				JadessignerTLSShutdownEventArgs e = new JadessignerTLSShutdownEventArgs();
				e.Charset = obj.IP();	
				{
					e._Host = host;
				}
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							System.IAsyncResult asyncData = invoker.BeginInvoke(OnTLSShutdown, new Object[] { this, e });
							while (!asyncData.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(asyncData);
						}
					}
					else OnTLSShutdown(this, e);
				} catch (Exception ex) {
					sbx220w.zi err = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
					if (OnError != null) {
						JadessignerErrorEventArgs errArgs = new JadessignerErrorEventArgs();
						errArgs._ErrorCode = err.p();
						errArgs._Description = err.W();
						OnError(this, errArgs);
					}
					obj.f(err);
				}
			}
		}

		/// <summary>
		/// Each read wraps obj's current list in a new CertificateList, so two reads give different
		/// wrapper objects; a zi becomes SecureBlackboxException rather than the
		/// Jadessigner-specific type the scalar properties use.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		[Description("The certificates that must be rejected as trust anchors.")]
		public CertificateList BlockedCertificates { 
			get { try { sbx220w.QnT retVal = obj.iP(); return retVal != null ? new CertificateList(retVal, false, 0) : null; } catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); } }
			// The setter passes the wrapper's underlying object, or null when given null, straight
			// to obj.
			set { try { obj.QG(value != null ? (sbx220w.QnT)value.GetUnderlyingObject() : null); } catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); } }
		}

		/// <summary>
		/// Getter-only lists such as this one are wrapped with true as the second argument; lists
		/// that also have a setter use false.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		[Description("A collection of certificates included in the electronic signature.")]
		public CertificateList Certificates { 
			get { try { sbx220w.QnT retVal = obj.ih(); return retVal != null ? new CertificateList(retVal, true, 0) : null; } catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); } }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		[Description("A collection of certificate revocation lists embedded into the signature by the signer.")]
		public CRLList CRLs { 
			// Getter-only, wrapped with true like Certificates; each read builds a new CRLList.
			get { try { sbx220w.Qnv retVal = obj.ik(); return retVal != null ? new CRLList(retVal, true, 0) : null; } catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); } }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[ReadOnly(true)]
		[Category("JAdESSigner")]
		[Description("Provides access to external signing and DC parameters.")]
		public ExternalCrypto ExternalCrypto { 
			// A new ExternalCrypto wrapper on each read; the object's own settings are changed
			// through that wrapper, since the property has no setter.
			get { try { sbx220w.QOQ retVal = obj.iT(); return retVal != null ? new ExternalCrypto(retVal) : null; } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		/// <summary>
		/// Returning false keeps the designer from writing this property out, even with Content
		/// visibility.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			return false;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		[Description("Additional certificates for chain validation.")]
		public CertificateList KnownCertificates { 
			// Settable list, wrapped with false; the setter hands over the underlying object or
			// null.
			get { try { sbx220w.QnT retVal = obj.ii(); return retVal != null ? new CertificateList(retVal, false, 0) : null; } catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); } }
			set { try { obj.QO(value != null ? (sbx220w.QnT)value.GetUnderlyingObject() : null); } catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); } }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		[Description("Additional CRLs for chain validation.")]
		public CRLList KnownCRLs { 
			// Same getter and setter shape as KnownCertificates, over a CRL list.
			get { try { sbx220w.Qnv retVal = obj.iV(); return retVal != null ? new CRLList(retVal, false, 0) : null; } catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); } }
			set { try { obj.Qw(value != null ? (sbx220w.Qnv)value.GetUnderlyingObject() : null); } catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); } }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		[Description("Additional OCSP responses for chain validation.")]
		public OCSPResponseList KnownOCSPs { 
			// Same shape again, over an OCSP response list.
			get { try { sbx220w.QnH retVal = obj.iR(); return retVal != null ? new OCSPResponseList(retVal, false, 0) : null; } catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); } }
			set { try { obj.Qr(value != null ? (sbx220w.QnH)value.GetUnderlyingObject() : null); } catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); } }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		[Description("Provides access to new signature properties.")]
		public JAdESSignature NewSignature { 
			// A new JAdESSignature wrapper on each read; Hidden visibility and
			// ShouldSerializeNewSignature both keep it out of designer code.
			get { try { sbx220w.vm retVal = obj.V(); return retVal != null ? new JAdESSignature(retVal) : null; } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeNewSignature() {
			return false;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		[Description("A collection of OCSP responses embedded into the signature.")]
		public OCSPResponseList OCSPs { 
			// obj.@in: the @ prefix lets the C# keyword in serve as an identifier; @is and @if
			// below work the same way.
			get { try { sbx220w.QnH retVal = obj.@in(); return retVal != null ? new OCSPResponseList(retVal, true, 0) : null; } catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); } }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[ReadOnly(true)]
		[Category("JAdESSigner")]
		[Description("The proxy server settings.")]
		public ProxySettings Proxy { 
			// A new ProxySettings wrapper on each read, with no setter; ShouldSerializeProxy keeps
			// it out of designer code.
			get { try { sbx220w.Dv retVal = obj.im(); return retVal != null ? new ProxySettings(retVal) : null; } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return false;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		[Description("Provides details of all signatures found in the JWS/JAdES signature.")]
		public JAdESSignatureList Signatures { 
			// Getter-only, wrapped with true; each read builds a new list wrapper.
			get { try { sbx220w.vE retVal = obj.NO(); return retVal != null ? new JAdESSignatureList(retVal, true, 0) : null; } catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); } }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		[Description("The certificate to be used for signing.")]
		public Certificate SigningCertificate { 
			// Unlike the list properties, the setter unwraps with Unwrap() and exceptions become
			// SecureBlackboxJadessignerException.
			get { try { sbx220w.Qnc retVal = obj.ig(); return retVal != null ? new Certificate(retVal) : null; } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
			set { try { obj.Qf(value != null ? (sbx220w.Qnc)value.Unwrap() : null); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCertificate() {
			// Serialized only when a certificate is set; this reads the getter, so a zi from obj
			// surfaces here as an exception too.
			return SigningCertificate != null;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		[Description("The signing certificate chain.")]
		public CertificateList SigningChain { 
			// Settable list, wrapped with false; null passes through to obj as null.
			get { try { sbx220w.QnT retVal = obj.iy(); return retVal != null ? new CertificateList(retVal, false, 0) : null; } catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); } }
			set { try { obj.QU(value != null ? (sbx220w.QnT)value.GetUnderlyingObject() : null); } catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); } }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[ReadOnly(true)]
		[Category("JAdESSigner")]
		[Description("Manages network connection settings.")]
		public SocketSettings SocketSettings { 
			// A new SocketSettings wrapper on each read; ShouldSerializeSocketSettings keeps it
			// out of designer code.
			get { try { sbx220w.Db retVal = obj.iB(); return retVal != null ? new SocketSettings(retVal) : null; } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() {
			return false;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		[Description("Contains a collection of timestamps for the processed document.")]
		public TimestampInfoList Timestamps { 
			// Getter-only timestamp list, wrapped with true; sbx220w.@in is a type name escaped
			// with @.
			get { try { sbx220w.@in retVal = obj.iE(); return retVal != null ? new TimestampInfoList(retVal, true, 0) : null; } catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); } }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		[Description("The TLS client certificate chain.")]
		public CertificateList TLSClientChain { 
			get { try { sbx220w.QnT retVal = obj.@is(); return retVal != null ? new CertificateList(retVal, false, 0) : null; } catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); } }
			// Settable list, wrapped with false like the other chain lists.
			set { try { obj.QK(value != null ? (sbx220w.QnT)value.GetUnderlyingObject() : null); } catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); } }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		[Description("The TLS server's certificate chain.")]
		public CertificateList TLSServerChain { 
			// Getter-only, wrapped with true.
			get { try { sbx220w.QnT retVal = obj.iQ(); return retVal != null ? new CertificateList(retVal, true, 0) : null; } catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); } }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[ReadOnly(true)]
		[Category("JAdESSigner")]
		[Description("Manages TLS layer settings.")]
		public TLSSettings TLSSettings { 
			// A new TLSSettings wrapper on each read; ShouldSerializeTLSSettings keeps it out of
			// designer code.
			get { try { sbx220w.zQ retVal = obj.iC(); return retVal != null ? new TLSSettings(retVal) : null; } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() {
			return false;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		[Description("A list of trusted certificates for chain validation.")]
		public CertificateList TrustedCertificates { 
			// Settable list, wrapped with false; the setter hands over the underlying object or
			// null.
			get { try { sbx220w.QnT retVal = obj.@if(); return retVal != null ? new CertificateList(retVal, false, 0) : null; } catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); } }
			set { try { obj.Qn(value != null ? (sbx220w.QnT)value.GetUnderlyingObject() : null); } catch (sbx220w.zi ex) { throw new SecureBlackboxException(ex); } }
		}

		[DefaultValue(false)]
		[Browsable(true)]
		[Category("JAdESSigner")]
		[Description("Specifies whether component should validate any present signatures when the JSON opened.")]
		public bool AutoValidateSignatures { 
			// Scalar properties from here on read and write obj directly and raise
			// SecureBlackboxJadessignerException on a zi; the constructor already set this one to
			// false through the same Qp call.
			get { try { return obj.iL(); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
			set { try { obj.Qp(value); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[DefaultValue(false)]
		[Browsable(true)]
		[Category("JAdESSigner")]
		[Description("Specifies if the JWS compact serialization to be used.")]
		public bool CompactForm { 
			get { try { return obj.M(); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
			set { try { obj.kq(value); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[DefaultValue("")]
		[Browsable(true)]
		[Category("JAdESSigner")]
		[Description("Specifies payload content type.")]
		public string ContentType { 
			// Reading goes through obj viewed as sbx220w.vL while writing calls obj.E, so the two
			// accessors reach obj through different members.
			get { try { return ((sbx220w.vL)obj).U(); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
			set { try { obj.E((string) value); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		[Description("Use this property to pass a payload or an object data to component in the byte array form.")]
		public byte[] DataBytes { 
			// The getter returns whatever obj hands back, with no cloning on this side.
			get { try { return ((sbx220w.vL)obj).l(); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
			// The array is cloned before it reaches obj, so later edits to the caller's array do
			// not change the stored data; null is passed through as null.
			set { try { obj.V(value != null ? (byte[])value.Clone() : null); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[DefaultValue("")]
		[Browsable(true)]
		[Category("JAdESSigner")]
		[Description("A path to a file containing a payload or an object data.")]
		public string DataFile { 
			get { try { return obj.Y(); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
			set { try { obj.R((string) value); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(null)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		[Description("A stream containing a payload or an object data.")]
		public System.IO.Stream DataStream { 
			get { try { return ((sbx220w.vL)obj).V(); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
			// The stream object itself is passed to obj, not a copy.
			set { try { obj.p((System.IO.Stream) value); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Browsable(false)]
		[Category("JAdESSigner")]
		[Description("Use this property to pass a payload or an object data to component in the string form.")]
		public string DataString { 
			get { try { return obj.Q(); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
			set { try { obj.J((string) value); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[DefaultValue(false)]
		[Browsable(true)]
		[Category("JAdESSigner")]
		[Description("Specifies whether a detached signature should be produced or verified.")]
		public bool Detached { 
			get { try { return obj.W(); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
			set { try { obj.n(value); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[DefaultValue(false)]
		[Browsable(true)]
		[Category("JAdESSigner")]
		[Description("Specifies whether a payload should be extracted.")]
		public bool ExtractPayload { 
			get { try { return obj.Z(); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
			set { try { obj.g(value); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[DefaultValue(false)]
		[Browsable(true)]
		[Category("JAdESSigner")]
		[Description("Reserved.")]
		public bool FIPSMode { 
			// Getter and setter both call obj.d, told apart only by their parameter lists.
			get { try { return obj.d(); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
			set { try { obj.d(value); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[DefaultValue(true)]
		[Browsable(true)]
		[Category("JAdESSigner")]
		[Description("Specifies if the flattened signature to be used.")]
		public bool FlattenedSignature { 
			get { try { return obj.x(); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
			// The constructor sets this to true, matching DefaultValue(true).
			set { try { obj.S(value); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[DefaultValue(false)]
		[Browsable(true)]
		[Category("JAdESSigner")]
		[Description("Makes the component tolerant to chain validation errors.")]
		public bool IgnoreChainValidationErrors { 
			get { try { return obj.iO(); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
			set { try { obj.QT(value); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		[Description("Use this property to pass the input to component in the byte array form.")]
		public byte[] InputBytes {
			get { try { return ((sbx220w.xr)obj).O(); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
			// Cloned on the way in, like DataBytes, so the caller can reuse its array safely after
			// assignment; null passes through.
			set { try { obj.x(value != null ? (byte[])value.Clone() : null); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[DefaultValue("")]
		[Browsable(true)]
		[Category("JAdESSigner")]
		[Description("The file to be signed.")]
		public string InputFile { 
			get { try { return obj.C(); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
			// The setter uses the same sbx220w.xr view of obj that the constructor uses for the
			// starting empty value.
			set { try { ((sbx220w.xr)obj).b((string) value); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(null)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		[Description("Stream containing the JWS/JAdES signature.")]
		public System.IO.Stream InputStream {
			get { try { return ((sbx220w.xr)obj).Q(); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
			// The stream itself is handed to obj without copying.
			set { try { obj.i((System.IO.Stream) value); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Browsable(false)]
		[Category("JAdESSigner")]
		[Description("Use this property to pass the input to component in the string form.")]
		public string InputString { 
			get { try { return obj.H(); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
			// Written through the sbx220w.vL view of obj, while the getter calls obj.H directly.
			set { try { ((sbx220w.vL)obj).b((string) value); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[DefaultValue(false)]
		[Browsable(true)]
		[Category("JAdESSigner")]
		[Description("Switches the component to the offline mode.")]
		public bool OfflineMode { 
			get { try { return obj.iw(); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
			set { try { obj.Qc(value); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		/// <summary>
		/// Use this property to read the output the component object has produced.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		[Description("Use this property to read the output the component object has produced.")]
		[ReadOnly(true)]
		public byte[] OutputBytes { 
			// No setter: the value comes from obj.E(), an overload distinct from the E(string)
			// that ContentType's setter calls.
			get { try { return obj.E(); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[DefaultValue("")]
		[Browsable(true)]
		[Category("JAdESSigner")]
		[Description("Defines where to save the signature.")]
		public string OutputFile { 
			get { try { return obj.a(); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
			set { try { obj.Qy((string) value); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(null)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		[Description("The stream where the signature would be saved.")]
		public System.IO.Stream OutputStream {
			get { try { return ((sbx220w.xr)obj).x(); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
			// The stream itself is handed to obj.
			set { try { obj.QQ((System.IO.Stream) value); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		[Description("Use this property to read the output the component object has produced.")]
		public string OutputString { 
			// Read-only, like OutputBytes.
			get { try { return obj.S(); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[DefaultValue("")]
		[Browsable(true)]
		[Category("JAdESSigner")]
		[Description("Specifies a pre-defined profile to apply when creating the signature.")]
		public string Profile { 
			get { try { return obj.ij(); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
			set { try { obj.QH((string) value); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[DefaultValue(JadessignerRevocationChecks.crcAuto)]
		[Browsable(true)]
		[Category("JAdESSigner")]
		[Description("Specifies the kind(s) of revocation check to perform.")]
		public JadessignerRevocationChecks RevocationCheck { 
			// Casting between int and the enum never fails, so an integer from obj with no named
			// enum member still comes back as that value.
			get { try { return (JadessignerRevocationChecks) obj.iD(); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
			set { try { obj.QJ((int) value); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[DefaultValue("")]
		[Browsable(true)]
		[Category("JAdESSigner")]
		[Description("The address of the timestamping server.")]
		public string TimestampServer { 
			get { try { return obj.ix(); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
			set { try { obj.Qa((string) value); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		[DefaultValue("")]
		[Browsable(true)]
		[Category("JAdESSigner")]
		[Description("The time point at which signature validity is to be established.")]
		public string ValidationMoment { 
			get { try { return obj.ia(); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
			set { try { obj.Qv((string) value); } catch (sbx220w.zi ex) { throw new SecureBlackboxJadessignerException(ex); } }
		}

		/// <summary>
		/// Sets up the pattern every public method follows: run the one-time license check while
		/// rtk_pass is false, then forward to obj and turn a zi into
		/// SecureBlackboxJadessignerException.
		/// </summary>
		public void AddSignedHTTPHeaderField(string fieldName) {
			if (!rtk_pass) {
				// rtk may still be null here when licensing went through LicenseManager; if this
				// call throws, rtk_pass stays false and the next method call repeats the check.
				sbx220w.f.L(831, typeof(Jadessigner), rtk);
				rtk_pass = true;
			}
			try {
				// The field name is forwarded unchanged; any validation happens inside obj.
				obj.V(fieldName);
			} catch (sbx220w.zi ex) {
				throw new SecureBlackboxJadessignerException(ex);
			}
		}

		/// <summary>
		/// Same license gate, then URI and contentType are forwarded together to obj.kw.
		/// </summary>
		public void AddSignedObject(string URI, string contentType) {
			if (!rtk_pass) {
				sbx220w.f.L(831, typeof(Jadessigner), rtk);
				rtk_pass = true;
			}
			try {
				obj.kw(URI, contentType);
			} catch (sbx220w.zi ex) {
				throw new SecureBlackboxJadessignerException(ex);
			}
		}

		/// <summary>
		/// Same license gate; the hash array is forwarded as the same reference, not cloned as the
		/// Bytes properties are.
		/// </summary>
		public void AddSignedObjectHash(string URI, string contentType, byte[] hash) {
			if (!rtk_pass) {
				sbx220w.f.L(831, typeof(Jadessigner), rtk);
				rtk_pass = true;
			}
			try {
				obj.o(URI, contentType, hash);
			} catch (sbx220w.zi ex) {
				throw new SecureBlackboxJadessignerException(ex);
			}
		}

		/// <summary>
		/// Same license gate; sigIndex is forwarded unchanged, with any range check left to obj.
		/// </summary>
		public void AddTimestampValidationData(int sigIndex) {
			if (!rtk_pass) {
				sbx220w.f.L(831, typeof(Jadessigner), rtk);
				rtk_pass = true;
			}
			try {
				obj.i(sigIndex);
			} catch (sbx220w.zi ex) {
				throw new SecureBlackboxJadessignerException(ex);
			}
		}

		/// <summary>
		/// Same license gate; sigIndex is forwarded unchanged to obj.U.
		/// </summary>
		public void AddValidationDataRefs(int sigIndex) {
			if (!rtk_pass) {
				sbx220w.f.L(831, typeof(Jadessigner), rtk);
				rtk_pass = true;
			}
			try {
				obj.U(sigIndex);
			} catch (sbx220w.zi ex) {
				throw new SecureBlackboxJadessignerException(ex);
			}
		}

		/// <summary>
		/// Same license gate; sigIndex is forwarded unchanged to obj.J.
		/// </summary>
		public void AddValidationDataValues(int sigIndex) {
			if (!rtk_pass) {
				sbx220w.f.L(831, typeof(Jadessigner), rtk);
				rtk_pass = true;
			}
			try {
				obj.J(sigIndex);
			} catch (sbx220w.zi ex) {
				throw new SecureBlackboxJadessignerException(ex);
			}
		}

		/// <summary>
		/// Same license gate; saveChanges is forwarded to obj.t.
		/// </summary>
		public void Close(bool saveChanges) {
			if (!rtk_pass) {
				sbx220w.f.L(831, typeof(Jadessigner), rtk);
				rtk_pass = true;
			}
			try {
				obj.t(saveChanges);
			} catch (sbx220w.zi ex) {
				throw new SecureBlackboxJadessignerException(ex);
			}
		}

		/// <summary>
		/// The license gate runs even for the NodeID query, before the special case is checked.
		/// </summary>
		public string Config(string configurationString) {
			if (!rtk_pass) {
				sbx220w.f.L(831, typeof(Jadessigner), rtk);
				rtk_pass = true;
			}
			// An exact, case-sensitive match on "NodeID" answers from sbx220w.r.A() without
			// involving obj; any other string, including a differently cased one, goes to obj.
			if (configurationString == "NodeID") {
				return sbx220w.r.A();
			} else {
			try {
				// Forwarded through the sbx220w.zp view of obj, the same view SyncRoot uses.
				return ((sbx220w.zp) obj).S(configurationString);
			} catch (sbx220w.zi ex) {
				throw new SecureBlackboxJadessignerException(ex);
			  }
			}
		}

		/// <summary>
		/// Same license gate, then obj.b() with no arguments, an overload distinct from the
		/// b(string) SignAsyncEnd calls.
		/// </summary>
		public void CreateNew() {
			if (!rtk_pass) {
				sbx220w.f.L(831, typeof(Jadessigner), rtk);
				rtk_pass = true;
			}
			try {
				obj.b();
			} catch (sbx220w.zi ex) {
				throw new SecureBlackboxJadessignerException(ex);
			}
		}

		/// <summary>
		/// Same license gate; both strings go to obj.kA and its string result is returned
		/// unchanged.
		/// </summary>
		public string DoAction(string actionID, string actionParams) {
			if (!rtk_pass) {
				sbx220w.f.L(831, typeof(Jadessigner), rtk);
				rtk_pass = true;
			}
			try {
				return obj.kA(actionID, actionParams);
			} catch (sbx220w.zi ex) {
				throw new SecureBlackboxJadessignerException(ex);
			}
		}

		/// <summary>
		/// Same license gate; the reply string goes to obj.l and its result is returned unchanged.
		/// </summary>
		public string ExtractAsyncData(string asyncReply) {
			if (!rtk_pass) {
				sbx220w.f.L(831, typeof(Jadessigner), rtk);
				rtk_pass = true;
			}
			try {
				return obj.l(asyncReply);
			} catch (sbx220w.zi ex) {
				throw new SecureBlackboxJadessignerException(ex);
			}
		}

		/// <summary>
		/// Same license gate, then obj.NN(); with AutoValidateSignatures set, obj receives that
		/// setting through Qp beforehand.
		/// </summary>
		public void Open() {
			if (!rtk_pass) {
				sbx220w.f.L(831, typeof(Jadessigner), rtk);
				rtk_pass = true;
			}
			try {
				obj.NN();
			} catch (sbx220w.zi ex) {
				throw new SecureBlackboxJadessignerException(ex);
			}
		}

		/// <summary>
		/// Same license gate; sigIndex goes to obj.Z.
		/// </summary>
		public void Revalidate(int sigIndex) {
			if (!rtk_pass) {
				sbx220w.f.L(831, typeof(Jadessigner), rtk);
				rtk_pass = true;
			}
			try {
				obj.Z(sigIndex);
			} catch (sbx220w.zi ex) {
				throw new SecureBlackboxJadessignerException(ex);
			}
		}

		/// <summary>
		/// Same license gate, then obj.l() with no arguments, an overload distinct from the
		/// l(string) that ExtractAsyncData calls.
		/// </summary>
		public void Sign() {
			if (!rtk_pass) {
				sbx220w.f.L(831, typeof(Jadessigner), rtk);
				rtk_pass = true;
			}
			try {
				obj.l();
			} catch (sbx220w.zi ex) {
				throw new SecureBlackboxJadessignerException(ex);
			}
		}

		/// <summary>
		/// Same license gate; the string from obj.U() is returned to the caller as is.
		/// </summary>
		public string SignAsyncBegin() {
			if (!rtk_pass) {
				sbx220w.f.L(831, typeof(Jadessigner), rtk);
				rtk_pass = true;
			}
			try {
				return obj.U();
			} catch (sbx220w.zi ex) {
				throw new SecureBlackboxJadessignerException(ex);
			}
		}

		/// <summary>
		/// Same license gate; asyncReply goes to obj.b(string).
		/// </summary>
		public void SignAsyncEnd(string asyncReply) {
			if (!rtk_pass) {
				sbx220w.f.L(831, typeof(Jadessigner), rtk);
				rtk_pass = true;
			}
			try {
				obj.b(asyncReply);
			} catch (sbx220w.zi ex) {
				throw new SecureBlackboxJadessignerException(ex);
			}
		}

		/// <summary>
		/// Same license gate, then obj.i() with no arguments.
		/// </summary>
		public void SignExternal() {
			if (!rtk_pass) {
				sbx220w.f.L(831, typeof(Jadessigner), rtk);
				rtk_pass = true;
			}
			try {
				obj.i();
			} catch (sbx220w.zi ex) {
				throw new SecureBlackboxJadessignerException(ex);
			}
		}

		/// <summary>
		/// Same license gate; both integers go to obj.ke unchanged.
		/// </summary>
		public void Timestamp(int sigIndex, int timestampType) {
			if (!rtk_pass) {
				sbx220w.f.L(831, typeof(Jadessigner), rtk);
				rtk_pass = true;
			}
			try {
				obj.ke(sigIndex, timestampType);
			} catch (sbx220w.zi ex) {
				throw new SecureBlackboxJadessignerException(ex);
			}
		}

		/// <summary>
		/// Same license gate; both integers go to obj.kP unchanged.
		/// </summary>
		public void Upgrade(int sigIndex, int toLevel) {
			if (!rtk_pass) {
				sbx220w.f.L(831, typeof(Jadessigner), rtk);
				rtk_pass = true;
			}
			try {
				obj.kP(sigIndex, toLevel);
			} catch (sbx220w.zi ex) {
				throw new SecureBlackboxJadessignerException(ex);
			}
		}

		/// <summary>
		/// Every event uses a delegate of this shape, and each Fire method passes this component as
		/// sender.
		/// </summary>
		public delegate void OnChainElementDownloadHandler(object sender, JadessignerChainElementDownloadEventArgs e);
		public delegate void OnChainElementNeededHandler(object sender, JadessignerChainElementNeededEventArgs e);
		public delegate void OnChainElementStoreHandler(object sender, JadessignerChainElementStoreEventArgs e);
		public delegate void OnChainValidatedHandler(object sender, JadessignerChainValidatedEventArgs e);
		public delegate void OnChainValidationProgressHandler(object sender, JadessignerChainValidationProgressEventArgs e);
		public delegate void OnErrorHandler(object sender, JadessignerErrorEventArgs e);
		public delegate void OnExternalSignHandler(object sender, JadessignerExternalSignEventArgs e);
		public delegate void OnHTTPHeaderFieldNeededHandler(object sender, JadessignerHTTPHeaderFieldNeededEventArgs e);
		public delegate void OnLoadedHandler(object sender, JadessignerLoadedEventArgs e);
		public delegate void OnNotificationHandler(object sender, JadessignerNotificationEventArgs e);
		public delegate void OnObjectNeededHandler(object sender, JadessignerObjectNeededEventArgs e);
		public delegate void OnObjectValidateHandler(object sender, JadessignerObjectValidateEventArgs e);
		public delegate void OnSignatureFoundHandler(object sender, JadessignerSignatureFoundEventArgs e);
		public delegate void OnSignatureValidatedHandler(object sender, JadessignerSignatureValidatedEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, JadessignerSupercoreInterceptEventArgs e);
		public delegate void OnTLSCertNeededHandler(object sender, JadessignerTLSCertNeededEventArgs e);
		public delegate void OnTLSCertValidateHandler(object sender, JadessignerTLSCertValidateEventArgs e);
		public delegate void OnTLSEstablishedHandler(object sender, JadessignerTLSEstablishedEventArgs e);
		public delegate void OnTLSHandshakeHandler(object sender, JadessignerTLSHandshakeEventArgs e);
		public delegate void OnTLSShutdownHandler(object sender, JadessignerTLSShutdownEventArgs e);
		public delegate void OnTimestampFoundHandler(object sender, JadessignerTimestampFoundEventArgs e);
		public delegate void OnTimestampRequestHandler(object sender, JadessignerTimestampRequestEventArgs e);
		public delegate void OnTimestampValidatedHandler(object sender, JadessignerTimestampValidatedEventArgs e);
	}
}
