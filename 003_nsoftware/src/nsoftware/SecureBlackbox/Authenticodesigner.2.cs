/*
 * Puts one internal signing engine, held in obj, behind a designer-friendly component: every
 * property and operation forwards to that engine and turns its zi exceptions into public exception
 * types, while the public Fire methods raise the matching events. The constructor builds the
 * engine around a fresh lock object, applies defaults through the same calls the property setters
 * use, then takes one of several license paths. Each operation method repeats a license step once
 * if construction did not record it. Fire methods run handlers directly or through InvokeThrough,
 * send handler exceptions to OnError and the engine, then copy edited fields back through
 * one-element arrays.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using nsoftware.SecureBlackbox;
using sbx220w;

namespace nsoftware.SecureBlackbox {
	/// <summary>The Authenticode Signer component is used to sign executables (such as .DLL, .OCX, .SYS, .EXE), CAB and MSI files with an Authenticode signature.</summary>
	[DefaultEvent("OnTLSShutdown")]
	[LicenseProvider(typeof(AuthenticodesignerExtraValues))]
	public class Authenticodesigner : System.ComponentModel.Component, IDisposable, sbx220w.QQJ, sbx220w.za {
		
		/// <summary>
		/// Read only by GetHttpContext, which returns it in preference to GetHttpContextBase
		/// whenever it is non-null.
		/// </summary>
		private static object httpCtx = null;
		/// <summary>
		/// Returns null unconditionally, so GetHttpContext yields null whenever httpCtx is null.
		/// </summary>
		private static object GetHttpContextBase() { return null; }
		/// <summary>
		/// Any exception while reading the context is swallowed and reported as null. The
		/// constructor treats a non-null result, together with runtime usage mode, as the condition
		/// for its locked license-context branch.
		/// </summary>
		private static object GetHttpContext() { try { return httpCtx ?? GetHttpContextBase(); } catch { return null; } }
		
		/// <summary>
		/// The engine that every property, operation and Fire method dereferences. It is created in
		/// the constructor and disposed in MyDispose; if its construction throws zi, the
		/// constructor swallows that and this field stays null.
		/// </summary>
		private sbx220w.QQv obj = null;
		/// <summary>
		/// Created once per instance just before the engine and handed to it. Fire methods lock on
		/// it while they wait for a handler marshaled to another thread. Setting SyncRoot does not
		/// replace this field.
		/// </summary>
		private object syncObj = null;
		/// <summary>
		/// Runtime key, taken from the constructor argument or the RuntimeLicense setter, or
		/// fetched lazily by the RuntimeLicense getter. The operation methods pass its current
		/// value to f.L while rtk_pass is false.
		/// </summary>
		private string rtk = null;
		/// <summary>
		/// License object returned by LicenseManager.Validate, set only in the constructor's last
		/// branch; the other branches leave it null. MyDispose disposes and clears it.
		/// </summary>
		private License lob = null;

        /// <summary>This event notifies the application about an underlying control flow event.</summary>
		public delegate void OnNotificationHandler(object sender, AuthenticodesignerNotificationEventArgs e);
		/// <summary>
		/// Backing delegate for OnNotification. Only the event's compare-exchange accessors change
		/// it, and while it is null FireNotification returns without building arguments.
		/// </summary>
		private Authenticodesigner.OnNotificationHandler qe;

        /// <summary>Reports the graceful closure of a TLS connection.</summary>
		public delegate void OnTLSShutdownHandler(object sender, AuthenticodesignerTLSShutdownEventArgs e);
		/// <summary>
		/// Backing delegate for OnTLSShutdown; FireTLSShutdown does no work while it is null.
		/// </summary>
		private Authenticodesigner.OnTLSShutdownHandler ql;

        /// <summary>Fires when a new TLS handshake is initiated, before the handshake commences.</summary>
		public delegate void OnTLSHandshakeHandler(object sender, AuthenticodesignerTLSHandshakeEventArgs e);
		/// <summary>
		/// Backing delegate for OnTLSHandshake; while it is null, FireTLSHandshake leaves the
		/// caller's abort flag untouched.
		/// </summary>
		private Authenticodesigner.OnTLSHandshakeHandler qk;

        /// <summary>This event is fired when the component is about to start the signing process.</summary>
		public delegate void OnStartHandler(object sender, AuthenticodesignerStartEventArgs e);
		/// <summary>
		/// Backing delegate for OnStart; while it is null, FireStart leaves cancel[0] as the engine
		/// passed it.
		/// </summary>
		private Authenticodesigner.OnStartHandler qf;

        /// <summary>This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.</summary>
		public delegate void OnTLSCertValidateHandler(object sender, AuthenticodesignerTLSCertValidateEventArgs e);
		/// <summary>
		/// Backing delegate for OnTLSCertValidate; while it is null, accept[0] keeps the engine's
		/// value.
		/// </summary>
		private Authenticodesigner.OnTLSCertValidateHandler qi;

        /// <summary>Fires when a TLS handshake with Host successfully completes.</summary>
		public delegate void OnTLSEstablishedHandler(object sender, AuthenticodesignerTLSEstablishedEventArgs e);
		/// <summary>
		/// Backing delegate for OnTLSEstablished; while it is null, abort[0] keeps the engine's
		/// value.
		/// </summary>
		private Authenticodesigner.OnTLSEstablishedHandler qj;

        /// <summary>Fires when a remote TLS party requests a client certificate.</summary>
		public delegate void OnTLSCertNeededHandler(object sender, AuthenticodesignerTLSCertNeededEventArgs e);
		/// <summary>
		/// Backing delegate for OnTLSCertNeeded, invoked only from FireTLSCertNeeded.
		/// </summary>
		private Authenticodesigner.OnTLSCertNeededHandler qh;

        /// <summary>Fires when the component is ready to request a timestamp from an external TSA.</summary>
		public delegate void OnTimestampRequestHandler(object sender, AuthenticodesignerTimestampRequestEventArgs e);
		/// <summary>
		/// Backing delegate for OnTimestampRequest; while it is null, both the response slot and
		/// the suppressDefault slot come back unchanged.
		/// </summary>
		private Authenticodesigner.OnTimestampRequestHandler qg;

        /// <summary>This event is fired multiple times during chain validation to report various stages of the validation procedure.</summary>
		public delegate void OnChainValidationProgressHandler(object sender, AuthenticodesignerChainValidationProgressEventArgs e);
		/// <summary>
		/// Backing delegate for OnChainValidationProgress; while it is null, action[0] keeps the
		/// engine's value.
		/// </summary>
		private Authenticodesigner.OnChainValidationProgressHandler qb;

        /// <summary>Fires when an element required to validate the chain was not located.</summary>
		public delegate void OnChainElementNeededHandler(object sender, AuthenticodesignerChainElementNeededEventArgs e);
		/// <summary>
		/// Backing delegate for OnChainElementNeeded, invoked only from FireChainElementNeeded.
		/// </summary>
		private Authenticodesigner.OnChainElementNeededHandler qa;

        /// <summary>Fires when there is a need to download a chain element from an online source.</summary>
		public delegate void OnChainElementDownloadHandler(object sender, AuthenticodesignerChainElementDownloadEventArgs e);
		/// <summary>
		/// Backing delegate for OnChainElementDownload; while it is null, action[0] keeps the
		/// engine's value.
		/// </summary>
		private Authenticodesigner.OnChainElementDownloadHandler pt;

        /// <summary>Handles remote or external signing initiated by the SignExternal method or other source.</summary>
		public delegate void OnExternalSignHandler(object sender, AuthenticodesignerExternalSignEventArgs e);
		/// <summary>
		/// Backing delegate for OnExternalSign; while it is null, signedData[0] comes back exactly
		/// as the engine passed it.
		/// </summary>
		private Authenticodesigner.OnExternalSignHandler qd;

        /// <summary>Information about errors during Authenticode signing.</summary>
		public delegate void OnErrorHandler(object sender, AuthenticodesignerErrorEventArgs e);
		/// <summary>
		/// Backing delegate for OnError. FireError invokes it, and every other Fire method also
		/// calls it directly on the current thread when its own handler throws, without marshaling
		/// through InvokeThrough.
		/// </summary>
		private Authenticodesigner.OnErrorHandler qc;

        /// <summary>Allows to work with underlying SBB component.</summary>
		public delegate void OnSupercoreInterceptHandler(object sender, AuthenticodesignerSupercoreInterceptEventArgs e);
		/// <summary>
		/// Backing delegate for OnSupercoreIntercept, invoked only from FireSupercoreIntercept.
		/// </summary>
		private Authenticodesigner.OnSupercoreInterceptHandler pq;

		/// <summary>
		/// Target control for marshaling handlers, set through InvokeThrough. Null means handlers
		/// run on whichever thread calls a Fire method.
		/// </summary>
		private Control invoker;

	///<summary>Creates a new Authenticodesigner class with default values.</summary>
	public Authenticodesigner() : this((IContainer)null, (string)null) { }
	/// <summary>
	/// Chains with no container, so nothing disposes this instance automatically. The given key
	/// takes the explicit-key license branch unless Qyy.H() returns true first.
	/// </summary>
	public Authenticodesigner(string rtk) : this((IContainer)null, rtk) { }
	/// <summary>
	/// Chains with a null key, so licensing falls to the context-swap or plain LicenseManager
	/// branch unless Qyy.H() returns true.
	/// </summary>
	public Authenticodesigner(IContainer container) : this(container, (string)null) { }
	/// <summary>
	/// True once a license step has been done for this instance. The first two constructor branches
	/// set it; the other two leave it false. While it is false, the first call to Config, DoAction,
	/// ExtractAsyncData or any signing operation runs f.L and then sets it.
	/// </summary>
	private bool rtk_pass = false;
	///<summary>Creates a new Authenticodesigner class with default values.</summary>
	public Authenticodesigner(IContainer container, string rtk)
		: base() {
		// Runs before anything else, so the container holds the instance even if a later step,
		// such as the final LicenseManager.Validate, throws out of the constructor.
		if (container != null) {
			container.Add(this);
		}
		sbx220w.c.L();
		
		// Only zi is caught. A zi from creating the engine or from any default is dropped, and the
		// defaults after the failing call are not applied. Any other exception type propagates out
		// of the constructor.
		try {
			// The lock object must exist before the engine, because the engine receives it as a
			// constructor argument alongside this component.
			syncObj = new object();
			obj = new sbx220w.QQv(this, syncObj);
			// Defaults are applied through the same engine calls the property setters use. In
			// order, these set ClaimedSigningTime, FIPSMode, HashAlgorithm (SHA256),
			// IgnoreChainValidationErrors, InputFile, OfflineMode, OutputFile, Profile and
			// RemoveExistingSignatures, and each value matches that property's DefaultValue
			// attribute.
			obj.f("");
			obj.d(false);
			obj.Cj("SHA256");
			obj.Cv(false);
			obj.CE("");
			obj.Cy(false);
			obj.CR("");
			obj.Ct("");
			obj.Cw(false);
			// Cu, Cl and CH are the setters of RevocationCheck, StatementType and TimestampType.
			// Those setters pass (int)value and the getters cast back, so these integers are the
			// stored enum values. Keep them in step with the enums named in the DefaultValue
			// attributes if either side changes.
			obj.Cu(1);
			// CO, CI and Cm clear SignatureDescription, SignatureURL and TimestampServer, and Cp
			// below sets SignatureIndex to -1, all matching their DefaultValue attributes.
			obj.CO("");
			obj.Cp(-1);
			obj.CI("");
			obj.Cl(1);
			obj.Cm("");
			obj.CH(2);
		}
		catch (sbx220w.zi) {
		}
		
		// There are four license paths, tried in order. If Qyy.H() returns true, no key handling
		// or LicenseManager check runs here and the license step is recorded at once.
		if(sbx220w.Qyy.H()) {
			rtk_pass = true;
		}
		else if(rtk != null) {
			// Any non-null key takes this branch, even an empty string. It is cached, passed to
			// f.L with the fixed 218 argument this class uses at every such call, then passed to
			// c.A, and rtk_pass is set so the operation methods skip f.L later.
			this.rtk = rtk;
			sbx220w.f.L(218, typeof(Authenticodesigner), rtk);
			rtk_pass = true;
			sbx220w.c.A(rtk);
		} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
			// Taken only when GetHttpContext returns non-null and LicenseManager reports runtime
			// use. The current LicenseContext is swapped for a new O instance around a single
			// Validate call. A monitor on typeof(LicenseManager) keeps concurrent constructors on
			// this path from interleaving their swaps.
			bool lockTaken = false;
			try {
				// The ref overload sets lockTaken only once the monitor is held, so the outer
				// finally exits only a monitor that was actually entered.
				System.Threading.Monitor.Enter(typeof(LicenseManager), ref lockTaken);
				// Saved so the inner finally can put back whatever context the process was using
				// before the swap.
				LicenseContext licenseContext = LicenseManager.CurrentContext;
				try {
					LicenseManager.CurrentContext = new sbx220w.O();
					// Locking with the private static key stops other code from replacing
					// CurrentContext until UnlockContext is called with that same key.
					LicenseManager.LockContext(licenseManagerLock);
					// The returned license is discarded, and any failure is swallowed by the empty
					// catch, so a failed validation does not stop construction. On this path lob
					// stays null and rtk_pass stays false.
					LicenseManager.Validate(typeof(Authenticodesigner), this);
				} catch (Exception) {
				} finally {
					// The unlock has to come before CurrentContext is restored, because
					// LicenseManager refuses to change CurrentContext while the context is locked.
					LicenseManager.UnlockContext(licenseManagerLock);
					LicenseManager.CurrentContext = licenseContext;
				}
			} finally {
				if (lockTaken)
					System.Threading.Monitor.Exit(typeof(LicenseManager));
			}
		} else {
			// Default path. LicenseManager.Validate asks the provider named in the class's
			// LicenseProvider attribute and throws LicenseException, out of the constructor, when
			// no valid license is granted. On success the license is kept in lob so MyDispose can
			// release it; rtk_pass stays false.
			lob = LicenseManager.Validate(typeof(Authenticodesigner), this);
		}
	}
	
	/// <summary>
	/// Key object for LockContext and UnlockContext. It is static, so every instance locks and
	/// unlocks with the same key.
	/// </summary>
	private static readonly object licenseManagerLock = new object();
	/// <summary>
	/// Called from Dispose(bool) on every call, whether or not disposing is true. lob is nulled
	/// after disposal, so a second call does not dispose the license again.
	/// </summary>
	private void MyDispose() {
		if (lob != null) {
			lob.Dispose();
			lob = null;
		}
		// obj is disposed but not cleared. It is null only when engine creation failed in the
		// constructor.
		if (obj != null)
			obj.Dispose();
	}

		///<summary>Used by design environment to set the RuntimeLicense.</summary>
		[Category("AuthenticodeSigner"),
		Browsable(false),
		DefaultValue(""),
		Description("Runtime license key (derived automatically from the development license)."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public string RuntimeLicense {
			
			// Returns the cached key when it is non-empty. Otherwise it asks f.S for one with the
			// same 218 argument, caches the result, forwards a non-empty result to c.A and maps
			// null to an empty string. Exceptions from f.S are swallowed, so a failed or empty
			// lookup returns "" and is tried again on the next read.
			get {
				if (rtk != null && rtk.Length > 0)
					return rtk;
				try {
					// f.S takes this integer by reference, but its value is never read afterwards.
					int __dummyScalar4 = 0;
					rtk = sbx220w.f.S(218, typeof(Authenticodesigner), ref __dummyScalar4);
				} catch (Exception) { }
				if (!String.IsNullOrEmpty(rtk)) {
					sbx220w.c.A(rtk);
				}
				return rtk ?? "";
			}
			// A single "-" clears the cached key and passes an empty string to c.A. Null or empty
			// values are ignored and keep the current key; anything else is cached and passed to
			// c.A. rtk_pass is not touched, so a key set before the first operation is what f.L
			// receives, and a key set later is not passed to f.L.
			set {
				if(value == "-") { rtk = null; sbx220w.c.A(""); }
				else if (value != null && value.Length > 0) {
					rtk = (String) value;
					sbx220w.c.A(rtk);
				}
			}
		}

		/// <summary>Disposes of the component and all its subordinates.</summary>
		protected override void Dispose(bool disposing) {
			// MyDispose runs inside try, so base.Dispose still runs even when disposing the
			// license or the engine throws.
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		/// <summary>Information about the component. Click to visit the product web page.</summary>
		[Description("Information about the component. Click to visit the product web page."),
		DefaultValue("SecureBlackbox 2022 - www.nsoftware.com"),
		Editor(typeof(AboutAuthenticodesignerTypeEditor), typeof(UITypeEditor)),
		ParenthesizePropertyName(true)]
		public string About {
			
			// Returns a fixed string. The empty setter makes the property writable for the
			// designer's editor while discarding every assignment.
			get { return "SecureBlackbox 2022 [Build 8874]"; }
			set {  }
		}

		/// <summary>
		/// Allows to work with underlying SBB component.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")
		] public event OnSupercoreInterceptHandler OnSupercoreIntercept {
			// Lock-free subscribe: read the field, build the combined delegate, and publish it
			// with CompareExchange only if the field still holds the value read. If another thread
			// changed the field in between, the exchange returns that newer value and the loop
			// retries with it. Example: threads A and B both read null; A installs hA; B's
			// exchange returns hA rather than null, so B loops and installs hA+hB.
			add {
				Authenticodesigner.OnSupercoreInterceptHandler __oldHandler;
				Authenticodesigner.OnSupercoreInterceptHandler __handler = pq;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnSupercoreInterceptHandler __newHandler = (Authenticodesigner.OnSupercoreInterceptHandler) Delegate.Combine(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref pq, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}

			// Unsubscribe with the same retry loop. Delegate.Remove drops the last occurrence of
			// value, and a handler that is not subscribed leaves the list unchanged, so the
			// exchange simply republishes the same delegate.
			remove {
				Authenticodesigner.OnSupercoreInterceptHandler __oldHandler;
				Authenticodesigner.OnSupercoreInterceptHandler __handler = pq;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnSupercoreInterceptHandler __newHandler = (Authenticodesigner.OnSupercoreInterceptHandler) Delegate.Remove(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref pq, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}
		}

		/// <summary>
		/// Fires when there is a need to download a chain element from an online source.
		/// </summary>
		[Description("Fires when there is a need to download a chain element from an online source.")
		] public event OnChainElementDownloadHandler OnChainElementDownload {
			// Same compare-exchange subscribe loop, against pt; concurrent subscribers retry until
			// their combine lands on the latest list.
			add {
				Authenticodesigner.OnChainElementDownloadHandler __oldHandler;
				Authenticodesigner.OnChainElementDownloadHandler __handler = pt;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnChainElementDownloadHandler __newHandler = (Authenticodesigner.OnChainElementDownloadHandler) Delegate.Combine(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref pt, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}

			// Same retry loop for removal from pt; unsubscribing an unknown handler leaves pt as
			// it was.
			remove {
				Authenticodesigner.OnChainElementDownloadHandler __oldHandler;
				Authenticodesigner.OnChainElementDownloadHandler __handler = pt;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnChainElementDownloadHandler __newHandler = (Authenticodesigner.OnChainElementDownloadHandler) Delegate.Remove(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref pt, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}
		}

		/// <summary>
		/// Fires when an element required to validate the chain was not located.
		/// </summary>
		[Description("Fires when an element required to validate the chain was not located.")
		] public event OnChainElementNeededHandler OnChainElementNeeded {
			// Compare-exchange subscribe against qa, the list FireChainElementNeeded invokes.
			add {
				Authenticodesigner.OnChainElementNeededHandler __oldHandler;
				Authenticodesigner.OnChainElementNeededHandler __handler = qa;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnChainElementNeededHandler __newHandler = (Authenticodesigner.OnChainElementNeededHandler) Delegate.Combine(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref qa, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}

			// Compare-exchange removal from qa; the loop ends once no other thread changed qa
			// between the read and the exchange.
			remove {
				Authenticodesigner.OnChainElementNeededHandler __oldHandler;
				Authenticodesigner.OnChainElementNeededHandler __handler = qa;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnChainElementNeededHandler __newHandler = (Authenticodesigner.OnChainElementNeededHandler) Delegate.Remove(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref qa, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}
		}

		/// <summary>
		/// This event is fired multiple times during chain validation to report various stages of the validation procedure.
		/// </summary>
		[Description("This event is fired multiple times during chain validation to report various stages of the validation procedure.")
		] public event OnChainValidationProgressHandler OnChainValidationProgress {
			// Compare-exchange subscribe against qb, the list FireChainValidationProgress invokes.
			add {
				Authenticodesigner.OnChainValidationProgressHandler __oldHandler;
				Authenticodesigner.OnChainValidationProgressHandler __handler = qb;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnChainValidationProgressHandler __newHandler = (Authenticodesigner.OnChainValidationProgressHandler) Delegate.Combine(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref qb, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}

			// Compare-exchange removal from qb.
			remove {
				Authenticodesigner.OnChainValidationProgressHandler __oldHandler;
				Authenticodesigner.OnChainValidationProgressHandler __handler = qb;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnChainValidationProgressHandler __newHandler = (Authenticodesigner.OnChainValidationProgressHandler) Delegate.Remove(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref qb, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}
		}

		/// <summary>
		/// Information about errors during Authenticode signing.
		/// </summary>
		[Description("Information about errors during Authenticode signing.")
		] public event OnErrorHandler OnError {
			// Compare-exchange subscribe against qc. This list also receives wrapped exceptions
			// from every other event's handlers.
			add {
				Authenticodesigner.OnErrorHandler __oldHandler;
				Authenticodesigner.OnErrorHandler __handler = qc;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnErrorHandler __newHandler = (Authenticodesigner.OnErrorHandler) Delegate.Combine(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref qc, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}

			// Compare-exchange removal from qc. Once it is empty, handler exceptions in the other
			// events reach only the engine.
			remove {
				Authenticodesigner.OnErrorHandler __oldHandler;
				Authenticodesigner.OnErrorHandler __handler = qc;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnErrorHandler __newHandler = (Authenticodesigner.OnErrorHandler) Delegate.Remove(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref qc, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}
		}

		/// <summary>
		/// Handles remote or external signing initiated by the SignExternal method or other source.
		/// </summary>
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")
		] public event OnExternalSignHandler OnExternalSign {
			// Compare-exchange subscribe against qd, the list FireExternalSign invokes.
			add {
				Authenticodesigner.OnExternalSignHandler __oldHandler;
				Authenticodesigner.OnExternalSignHandler __handler = qd;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnExternalSignHandler __newHandler = (Authenticodesigner.OnExternalSignHandler) Delegate.Combine(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref qd, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}

			// Compare-exchange removal from qd; with no handlers left, FireExternalSign returns
			// signedData[0] unchanged.
			remove {
				Authenticodesigner.OnExternalSignHandler __oldHandler;
				Authenticodesigner.OnExternalSignHandler __handler = qd;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnExternalSignHandler __newHandler = (Authenticodesigner.OnExternalSignHandler) Delegate.Remove(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref qd, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}
		}

		/// <summary>
		/// This event notifies the application about an underlying control flow event.
		/// </summary>
		[Description("This event notifies the application about an underlying control flow event.")
		] public event OnNotificationHandler OnNotification {
			// Compare-exchange subscribe against qe, the list FireNotification invokes.
			add {
				Authenticodesigner.OnNotificationHandler __oldHandler;
				Authenticodesigner.OnNotificationHandler __handler = qe;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnNotificationHandler __newHandler = (Authenticodesigner.OnNotificationHandler) Delegate.Combine(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref qe, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}

			// Compare-exchange removal from qe.
			remove {
				Authenticodesigner.OnNotificationHandler __oldHandler;
				Authenticodesigner.OnNotificationHandler __handler = qe;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnNotificationHandler __newHandler = (Authenticodesigner.OnNotificationHandler) Delegate.Remove(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref qe, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}
		}

		/// <summary>
		/// This event is fired when the component is about to start the signing process.
		/// </summary>
		[Description("This event is fired when the component is about to start the signing process.")
		] public event OnStartHandler OnStart {
			// Compare-exchange subscribe against qf. With several handlers, each sees the Cancel
			// value left by the one before, and the last value wins.
			add {
				Authenticodesigner.OnStartHandler __oldHandler;
				Authenticodesigner.OnStartHandler __handler = qf;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnStartHandler __newHandler = (Authenticodesigner.OnStartHandler) Delegate.Combine(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref qf, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}

			// Compare-exchange removal from qf.
			remove {
				Authenticodesigner.OnStartHandler __oldHandler;
				Authenticodesigner.OnStartHandler __handler = qf;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnStartHandler __newHandler = (Authenticodesigner.OnStartHandler) Delegate.Remove(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref qf, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}
		}

		/// <summary>
		/// Fires when the component is ready to request a timestamp from an external TSA.
		/// </summary>
		[Description("Fires when the component is ready to request a timestamp from an external TSA.")
		] public event OnTimestampRequestHandler OnTimestampRequest {
			// Compare-exchange subscribe against qg, the list FireTimestampRequest invokes.
			add {
				Authenticodesigner.OnTimestampRequestHandler __oldHandler;
				Authenticodesigner.OnTimestampRequestHandler __handler = qg;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnTimestampRequestHandler __newHandler = (Authenticodesigner.OnTimestampRequestHandler) Delegate.Combine(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref qg, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}

			// Compare-exchange removal from qg.
			remove {
				Authenticodesigner.OnTimestampRequestHandler __oldHandler;
				Authenticodesigner.OnTimestampRequestHandler __handler = qg;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnTimestampRequestHandler __newHandler = (Authenticodesigner.OnTimestampRequestHandler) Delegate.Remove(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref qg, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}
		}

		/// <summary>
		/// Fires when a remote TLS party requests a client certificate.
		/// </summary>
		[Description("Fires when a remote TLS party requests a client certificate.")
		] public event OnTLSCertNeededHandler OnTLSCertNeeded {
			// Compare-exchange subscribe against qh, the list FireTLSCertNeeded invokes.
			add {
				Authenticodesigner.OnTLSCertNeededHandler __oldHandler;
				Authenticodesigner.OnTLSCertNeededHandler __handler = qh;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnTLSCertNeededHandler __newHandler = (Authenticodesigner.OnTLSCertNeededHandler) Delegate.Combine(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref qh, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}

			// Compare-exchange removal from qh.
			remove {
				Authenticodesigner.OnTLSCertNeededHandler __oldHandler;
				Authenticodesigner.OnTLSCertNeededHandler __handler = qh;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnTLSCertNeededHandler __newHandler = (Authenticodesigner.OnTLSCertNeededHandler) Delegate.Remove(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref qh, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}
		}

		/// <summary>
		/// This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.
		/// </summary>
		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")
		] public event OnTLSCertValidateHandler OnTLSCertValidate {
			// Compare-exchange subscribe against qi. With several handlers, the Accept value left
			// by the last one is what the engine receives.
			add {
				Authenticodesigner.OnTLSCertValidateHandler __oldHandler;
				Authenticodesigner.OnTLSCertValidateHandler __handler = qi;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnTLSCertValidateHandler __newHandler = (Authenticodesigner.OnTLSCertValidateHandler) Delegate.Combine(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref qi, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}

			// Compare-exchange removal from qi.
			remove {
				Authenticodesigner.OnTLSCertValidateHandler __oldHandler;
				Authenticodesigner.OnTLSCertValidateHandler __handler = qi;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnTLSCertValidateHandler __newHandler = (Authenticodesigner.OnTLSCertValidateHandler) Delegate.Remove(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref qi, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}
		}

		/// <summary>
		/// Fires when a TLS handshake with Host successfully completes.
		/// </summary>
		[Description("Fires when a TLS handshake with Host successfully completes.")
		] public event OnTLSEstablishedHandler OnTLSEstablished {
			// Compare-exchange subscribe against qj, the list FireTLSEstablished invokes.
			add {
				Authenticodesigner.OnTLSEstablishedHandler __oldHandler;
				Authenticodesigner.OnTLSEstablishedHandler __handler = qj;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnTLSEstablishedHandler __newHandler = (Authenticodesigner.OnTLSEstablishedHandler) Delegate.Combine(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref qj, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}

			// Compare-exchange removal from qj.
			remove {
				Authenticodesigner.OnTLSEstablishedHandler __oldHandler;
				Authenticodesigner.OnTLSEstablishedHandler __handler = qj;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnTLSEstablishedHandler __newHandler = (Authenticodesigner.OnTLSEstablishedHandler) Delegate.Remove(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref qj, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}
		}

		/// <summary>
		/// Fires when a new TLS handshake is initiated, before the handshake commences.
		/// </summary>
		[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")
		] public event OnTLSHandshakeHandler OnTLSHandshake {
			// Compare-exchange subscribe against qk, the list FireTLSHandshake invokes.
			add {
				Authenticodesigner.OnTLSHandshakeHandler __oldHandler;
				Authenticodesigner.OnTLSHandshakeHandler __handler = qk;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnTLSHandshakeHandler __newHandler = (Authenticodesigner.OnTLSHandshakeHandler) Delegate.Combine(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref qk, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}

			// Compare-exchange removal from qk.
			remove {
				Authenticodesigner.OnTLSHandshakeHandler __oldHandler;
				Authenticodesigner.OnTLSHandshakeHandler __handler = qk;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnTLSHandshakeHandler __newHandler = (Authenticodesigner.OnTLSHandshakeHandler) Delegate.Remove(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref qk, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}
		}

		/// <summary>
		/// Reports the graceful closure of a TLS connection.
		/// </summary>
		[Description("Reports the graceful closure of a TLS connection.")
		] public event OnTLSShutdownHandler OnTLSShutdown {
			// Compare-exchange subscribe against ql, the list FireTLSShutdown invokes.
			add {
				Authenticodesigner.OnTLSShutdownHandler __oldHandler;
				Authenticodesigner.OnTLSShutdownHandler __handler = ql;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnTLSShutdownHandler __newHandler = (Authenticodesigner.OnTLSShutdownHandler) Delegate.Combine(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref ql, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}

			// Compare-exchange removal from ql.
			remove {
				Authenticodesigner.OnTLSShutdownHandler __oldHandler;
				Authenticodesigner.OnTLSShutdownHandler __handler = ql;
				do {
					__oldHandler = __handler;
					Authenticodesigner.OnTLSShutdownHandler __newHandler = (Authenticodesigner.OnTLSShutdownHandler) Delegate.Remove(__oldHandler, value);
					__handler = System.Threading.Interlocked.CompareExchange(ref ql, __newHandler, __oldHandler);
				} while (!(__handler == __oldHandler));
			}
		}

		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[Description("If set to a valid Control, all event calls are synchronized through it."),
		DefaultValue(null),
		Browsable(true)  ]
		public Control InvokeThrough {
			// Plain field access with no thread check. The Fire methods read invoker on each call,
			// so a new value applies from the next event raised.
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component."),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			// Both accessors forward to the engine. The setter does not replace syncObj, which the
			// Fire methods keep locking.
			get { return obj.O(); }
			set { obj.a(value); }
		}

	/// <summary>
	/// Pattern shared by every Fire method: nothing is built unless a handler is attached. Then the
	/// engine's arguments are copied into a fresh args object, whose Charset comes from obj.IP(),
	/// and the handlers run. Output values travel back to the engine through one-element arrays
	/// afterwards.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
		    if (pq != null) {
			    AuthenticodesignerSupercoreInterceptEventArgs e = new AuthenticodesignerSupercoreInterceptEventArgs();
			    e.Charset = obj.IP();
			    e._opId = opId;
			    e._id = id;
			    e._obj = sbbObj;
			    try {
				    // When InvokeThrough is set and the calling thread is not the control's
				    // thread, the handler is posted with BeginInvoke while syncObj is held. The
				    // loop then calls zz.H with syncObj and 10 until the posted call completes,
				    // and EndInvoke rethrows any handler exception into the catch below. Otherwise
				    // the handler runs synchronously on this thread.
				    if (invoker != null && invoker.InvokeRequired) {
					    lock (syncObj) {
						    IAsyncResult r = invoker.BeginInvoke(pq, new object[] { this, e });
						    while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
						    invoker.EndInvoke(r);
					    }
				    }
				    else {
					    pq(this, e);
				    }
			    } catch (Exception ex1) {
				    // A handler exception of any type is wrapped as zi with code -1 and the event
				    // name in its message. It is reported to the Error handlers directly on this
				    // thread, then handed to the engine through obj.f; this method does not
				    // rethrow it itself.
				    sbx220w.zi ziex1 = new sbx220w.zi(ex1, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex1.Message);
				    if(qc != null) {
					    AuthenticodesignerErrorEventArgs exQQ1 = new AuthenticodesignerErrorEventArgs();
					    exQQ1._ErrorCode = ziex1.p();
					    exQQ1._Description = ziex1.W();
					    qc(this, exQQ1);
				    }
				    this.obj.f(ziex1);
			    }

		    }
		}
	/// <summary>
	/// Follows the shared Fire pattern. action is a one-element array used as a by-reference slot:
	/// its first element seeds e.Action, and afterwards it receives the handler's value.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
  public void FireChainElementDownload(int kind, string certRDN, string CACertRDN, string location, int[] action) {
		    if (pt != null) {
			    AuthenticodesignerChainElementDownloadEventArgs e = new AuthenticodesignerChainElementDownloadEventArgs();
			    e.Charset = obj.IP();
			    e._Kind = kind;
			    e._CertRDN = certRDN;
			    e._CACertRDN = CACertRDN;
			    e._Location = location;
			    // action must hold at least one element; an empty array throws
			    // IndexOutOfRangeException before any handler runs.
			    e._Action = action[0];
			    try {
				    if (invoker != null && invoker.InvokeRequired) {
					    lock (syncObj) {
						    IAsyncResult r = invoker.BeginInvoke(pt, new object[] { this, e });
						    while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
						    invoker.EndInvoke(r);
					    }
				    }
				    else {
					    pt(this, e);
				    }
			    } catch (Exception ex2) {
				    sbx220w.zi ziex2 = new sbx220w.zi(ex2, -1, "An unhandled error occurred in the ChainElementDownload event handler: " + ex2.Message);
				    if(qc != null) {
					    AuthenticodesignerErrorEventArgs exQQ2 = new AuthenticodesignerErrorEventArgs();
					    exQQ2._ErrorCode = ziex2.p();
					    exQQ2._Description = ziex2.W();
					    qc(this, exQQ2);
				    }
				    this.obj.f(ziex2);
			    }

			    // Copied back even when the handler threw, so the engine gets whatever Action held
			    // at that point. Example: the engine passes {0} and the handler sets Action to 2,
			    // so after return action[0] is 2; if the handler threw before assigning, action[0]
			    // is still 0.
			    action[0] = e._Action;
		    }
		}
	/// <summary>
	/// Follows the shared Fire pattern with nothing returned: kind and both RDN strings only flow
	/// into the event.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
  public void FireChainElementNeeded(int kind, string certRDN, string CACertRDN) {
		    if (qa != null) {
			    AuthenticodesignerChainElementNeededEventArgs e = new AuthenticodesignerChainElementNeededEventArgs();
			    e.Charset = obj.IP();
			    e._Kind = kind;
			    e._CertRDN = certRDN;
			    e._CACertRDN = CACertRDN;
			    try {
				    if (invoker != null && invoker.InvokeRequired) {
					    lock (syncObj) {
						    IAsyncResult r = invoker.BeginInvoke(qa, new object[] { this, e });
						    while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
						    invoker.EndInvoke(r);
					    }
				    }
				    else {
					    qa(this, e);
				    }
			    } catch (Exception ex3) {
				    sbx220w.zi ziex3 = new sbx220w.zi(ex3, -1, "An unhandled error occurred in the ChainElementNeeded event handler: " + ex3.Message);
				    if(qc != null) {
					    AuthenticodesignerErrorEventArgs exQQ3 = new AuthenticodesignerErrorEventArgs();
					    exQQ3._ErrorCode = ziex3.p();
					    exQQ3._Description = ziex3.W();
					    qc(this, exQQ3);
				    }
				    this.obj.f(ziex3);
			    }

		    }
		}
	/// <summary>
	/// Follows the shared Fire pattern; action[0] is read in and written back just as in
	/// FireChainElementDownload.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
  public void FireChainValidationProgress(string eventKind, string certRDN, string CACertRDN, int[] action) {
		    if (qb != null) {
			    AuthenticodesignerChainValidationProgressEventArgs e = new AuthenticodesignerChainValidationProgressEventArgs();
			    e.Charset = obj.IP();
			    e._EventKind = eventKind;
			    e._CertRDN = certRDN;
			    e._CACertRDN = CACertRDN;
			    e._Action = action[0];
			    try {
				    if (invoker != null && invoker.InvokeRequired) {
					    lock (syncObj) {
						    IAsyncResult r = invoker.BeginInvoke(qb, new object[] { this, e });
						    while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
						    invoker.EndInvoke(r);
					    }
				    }
				    else {
					    qb(this, e);
				    }
			    } catch (Exception ex4) {
				    sbx220w.zi ziex4 = new sbx220w.zi(ex4, -1, "An unhandled error occurred in the ChainValidationProgress event handler: " + ex4.Message);
				    if(qc != null) {
					    AuthenticodesignerErrorEventArgs exQQ4 = new AuthenticodesignerErrorEventArgs();
					    exQQ4._ErrorCode = ziex4.p();
					    exQQ4._Description = ziex4.W();
					    qc(this, exQQ4);
				    }
				    this.obj.f(ziex4);
			    }

			    // Written back after the try, so a handler that set Action and then threw still
			    // passes its value to the engine.
			    action[0] = e._Action;
		    }
		}
	/// <summary>
	/// Raises OnError with the engine's code and description. Unlike the other Fire methods, its
	/// catch does not call the Error handlers again, so an exception thrown by an Error handler
	/// goes only to the engine and the failing handler is not re-entered.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
		    if (qc != null) {
			    AuthenticodesignerErrorEventArgs e = new AuthenticodesignerErrorEventArgs();
			    e.Charset = obj.IP();
			    e._ErrorCode = errorCode;
			    e._Description = description;
			    try {
				    if (invoker != null && invoker.InvokeRequired) {
					    lock (syncObj) {
						    IAsyncResult r = invoker.BeginInvoke(qc, new object[] { this, e });
						    while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
						    invoker.EndInvoke(r);
					    }
				    }
				    else {
					    qc(this, e);
				    }
			    } catch (Exception ex5) {
				    // Wrapped with code -1 like the other events and handed only to the engine.
				    sbx220w.zi ziex5 = new sbx220w.zi(ex5, -1, "An unhandled error occurred in the Error event handler: " + ex5.Message);

				    this.obj.f(ziex5);
			    }

		    }
		}
	/// <summary>
	/// Follows the shared Fire pattern. signedData is a one-element in/out slot: its first element
	/// seeds e.SignedData and afterwards receives whatever the handler stored there.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
  public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
		    if (qd != null) {
			    AuthenticodesignerExternalSignEventArgs e = new AuthenticodesignerExternalSignEventArgs();
			    e.Charset = obj.IP();
			    e._OperationId = operationId;
			    e._HashAlgorithm = hashAlgorithm;
			    e._Pars = pars;
			    e._Data = data;
			    e._SignedData = signedData[0];
			    try {
				    if (invoker != null && invoker.InvokeRequired) {
					    lock (syncObj) {
						    IAsyncResult r = invoker.BeginInvoke(qd, new object[] { this, e });
						    while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
						    invoker.EndInvoke(r);
					    }
				    }
				    else {
					    qd(this, e);
				    }
			    } catch (Exception ex6) {
				    sbx220w.zi ziex6 = new sbx220w.zi(ex6, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex6.Message);
				    if(qc != null) {
					    AuthenticodesignerErrorEventArgs exQQ6 = new AuthenticodesignerErrorEventArgs();
					    exQQ6._ErrorCode = ziex6.p();
					    exQQ6._Description = ziex6.W();
					    qc(this, exQQ6);
				    }
				    this.obj.f(ziex6);
			    }

			    // Reached only when a handler is attached; with none, signedData[0] keeps the
			    // engine's value.
			    signedData[0] = e._SignedData;
		    }
		}
	/// <summary>
	/// Follows the shared Fire pattern; the event ID and its parameter go in, and nothing is copied
	/// back.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
  public void FireNotification(string eventID, string eventParam) {
		    if (qe != null) {
			    AuthenticodesignerNotificationEventArgs e = new AuthenticodesignerNotificationEventArgs();
			    e.Charset = obj.IP();
			    e._EventID = eventID;
			    e._EventParam = eventParam;
			    try {
				    if (invoker != null && invoker.InvokeRequired) {
					    lock (syncObj) {
						    IAsyncResult r = invoker.BeginInvoke(qe, new object[] { this, e });
						    while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
						    invoker.EndInvoke(r);
					    }
				    }
				    else {
					    qe(this, e);
				    }
			    } catch (Exception ex7) {
				    sbx220w.zi ziex7 = new sbx220w.zi(ex7, -1, "An unhandled error occurred in the Notification event handler: " + ex7.Message);
				    if(qc != null) {
					    AuthenticodesignerErrorEventArgs exQQ7 = new AuthenticodesignerErrorEventArgs();
					    exQQ7._ErrorCode = ziex7.p();
					    exQQ7._Description = ziex7.W();
					    qc(this, exQQ7);
				    }
				    this.obj.f(ziex7);
			    }

		    }
		}
	/// <summary>
	/// Follows the shared Fire pattern. cancel carries one flag in and out. Example: the engine
	/// passes {false} and a handler sets Cancel = true, so on return cancel[0] is true. The two
	/// checksums and isSigned are copied in only.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
  public void FireStart(int specifiedChecksum, int actualChecksum, bool isSigned, bool[] cancel) {
		    if (qf != null) {
			    AuthenticodesignerStartEventArgs e = new AuthenticodesignerStartEventArgs();
			    e.Charset = obj.IP();
			    e._SpecifiedChecksum = specifiedChecksum;
			    e._ActualChecksum = actualChecksum;
			    e._IsSigned = isSigned;
			    // Reading cancel[0] requires a non-empty array, as with every in/out slot here.
			    e._Cancel = cancel[0];
			    try {
				    if (invoker != null && invoker.InvokeRequired) {
					    lock (syncObj) {
						    IAsyncResult r = invoker.BeginInvoke(qf, new object[] { this, e });
						    while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
						    invoker.EndInvoke(r);
					    }
				    }
				    else {
					    qf(this, e);
				    }
			    } catch (Exception ex8) {
				    sbx220w.zi ziex8 = new sbx220w.zi(ex8, -1, "An unhandled error occurred in the Start event handler: " + ex8.Message);
				    if(qc != null) {
					    AuthenticodesignerErrorEventArgs exQQ8 = new AuthenticodesignerErrorEventArgs();
					    exQQ8._ErrorCode = ziex8.p();
					    exQQ8._Description = ziex8.W();
					    qc(this, exQQ8);
				    }
				    this.obj.f(ziex8);
			    }

			    // Written back even after a handler exception, so a Cancel set before the throw
			    // still reaches the engine.
			    cancel[0] = e._Cancel;
		    }
		}
	/// <summary>
	/// Follows the shared Fire pattern with two in/out slots. timestampResponse[0] and
	/// suppressDefault[0] seed the args, and both are overwritten afterwards from the handler's
	/// values.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTimestampRequest(string TSA, string timestampRequest, string[] timestampResponse, bool[] suppressDefault) {
		    if (qg != null) {
			    AuthenticodesignerTimestampRequestEventArgs e = new AuthenticodesignerTimestampRequestEventArgs();
			    e.Charset = obj.IP();
			    e._TSA = TSA;
			    e._TimestampRequest = timestampRequest;
			    e._TimestampResponse = timestampResponse[0];
			    e._SuppressDefault = suppressDefault[0];
			    try {
				    if (invoker != null && invoker.InvokeRequired) {
					    lock (syncObj) {
						    IAsyncResult r = invoker.BeginInvoke(qg, new object[] { this, e });
						    while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
						    invoker.EndInvoke(r);
					    }
				    }
				    else {
					    qg(this, e);
				    }
			    } catch (Exception ex9) {
				    sbx220w.zi ziex9 = new sbx220w.zi(ex9, -1, "An unhandled error occurred in the TimestampRequest event handler: " + ex9.Message);
				    if(qc != null) {
					    AuthenticodesignerErrorEventArgs exQQ9 = new AuthenticodesignerErrorEventArgs();
					    exQQ9._ErrorCode = ziex9.p();
					    exQQ9._Description = ziex9.W();
					    qc(this, exQQ9);
				    }
				    this.obj.f(ziex9);
			    }

			    // Both slots are written after the try, including when the handler threw; without
			    // a handler neither line runs.
			    timestampResponse[0] = e._TimestampResponse;
			    suppressDefault[0] = e._SuppressDefault;
		    }
		}
	/// <summary>
	/// Follows the shared Fire pattern; the host and CA names go in, and nothing is copied back
	/// into the engine's arguments.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSCertNeeded(string host, string CANames) {
		    if (qh != null) {
			    AuthenticodesignerTLSCertNeededEventArgs e = new AuthenticodesignerTLSCertNeededEventArgs();
			    e.Charset = obj.IP();
			    e._Host = host;
			    e._CANames = CANames;
			    try {
				    if (invoker != null && invoker.InvokeRequired) {
					    lock (syncObj) {
						    IAsyncResult r = invoker.BeginInvoke(qh, new object[] { this, e });
						    while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
						    invoker.EndInvoke(r);
					    }
				    }
				    else {
					    qh(this, e);
				    }
			    } catch (Exception ex10) {
				    sbx220w.zi ziex10 = new sbx220w.zi(ex10, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex10.Message);
				    if(qc != null) {
					    AuthenticodesignerErrorEventArgs exQQ10 = new AuthenticodesignerErrorEventArgs();
					    exQQ10._ErrorCode = ziex10.p();
					    exQQ10._Description = ziex10.W();
					    qc(this, exQQ10);
				    }
				    this.obj.f(ziex10);
			    }

		    }
		}
	/// <summary>
	/// Follows the shared Fire pattern. accept[0] seeds e.Accept and afterwards receives the
	/// handler's value; with no handler it keeps the engine's value.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
		    if (qi != null) {
			    AuthenticodesignerTLSCertValidateEventArgs e = new AuthenticodesignerTLSCertValidateEventArgs();
			    e.Charset = obj.IP();
			    e._ServerHost = serverHost;
			    e._ServerIP = serverIP;
			    e._Accept = accept[0];
			    try {
				    if (invoker != null && invoker.InvokeRequired) {
					    lock (syncObj) {
						    IAsyncResult r = invoker.BeginInvoke(qi, new object[] { this, e });
						    while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
						    invoker.EndInvoke(r);
					    }
				    }
				    else {
					    qi(this, e);
				    }
			    } catch (Exception ex11) {
				    sbx220w.zi ziex11 = new sbx220w.zi(ex11, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex11.Message);
				    if(qc != null) {
					    AuthenticodesignerErrorEventArgs exQQ11 = new AuthenticodesignerErrorEventArgs();
					    exQQ11._ErrorCode = ziex11.p();
					    exQQ11._Description = ziex11.W();
					    qc(this, exQQ11);
				    }
				    this.obj.f(ziex11);
			    }

			    accept[0] = e._Accept;
		    }
		}
	/// <summary>
	/// Follows the shared Fire pattern with abort as the in/out slot. connectionId is assigned to
	/// the args here as the same array, without a copy.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
		    if (qj != null) {
			    AuthenticodesignerTLSEstablishedEventArgs e = new AuthenticodesignerTLSEstablishedEventArgs();
			    e.Charset = obj.IP();
			    e._Host = host;
			    e._Version = version;
			    e._Ciphersuite = ciphersuite;
			    e._ConnectionId = connectionId;
			    e._Abort = abort[0];
			    try {
				    if (invoker != null && invoker.InvokeRequired) {
					    lock (syncObj) {
						    IAsyncResult r = invoker.BeginInvoke(qj, new object[] { this, e });
						    while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
						    invoker.EndInvoke(r);
					    }
				    }
				    else {
					    qj(this, e);
				    }
			    } catch (Exception ex12) {
				    sbx220w.zi ziex12 = new sbx220w.zi(ex12, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex12.Message);
				    if(qc != null) {
					    AuthenticodesignerErrorEventArgs exQQ12 = new AuthenticodesignerErrorEventArgs();
					    exQQ12._ErrorCode = ziex12.p();
					    exQQ12._Description = ziex12.W();
					    qc(this, exQQ12);
				    }
				    this.obj.f(ziex12);
			    }

			    abort[0] = e._Abort;
		    }
		}
	/// <summary>
	/// Follows the shared Fire pattern; abort[0] goes in and comes back exactly as in
	/// FireTLSEstablished.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSHandshake(string host, bool[] abort) {
		    if (qk != null) {
			    AuthenticodesignerTLSHandshakeEventArgs e = new AuthenticodesignerTLSHandshakeEventArgs();
			    e.Charset = obj.IP();
			    e._Host = host;
			    e._Abort = abort[0];
			    try {
				    if (invoker != null && invoker.InvokeRequired) {
					    lock (syncObj) {
						    IAsyncResult r = invoker.BeginInvoke(qk, new object[] { this, e });
						    while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
						    invoker.EndInvoke(r);
					    }
				    }
				    else {
					    qk(this, e);
				    }
			    } catch (Exception ex13) {
				    sbx220w.zi ziex13 = new sbx220w.zi(ex13, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex13.Message);
				    if(qc != null) {
					    AuthenticodesignerErrorEventArgs exQQ13 = new AuthenticodesignerErrorEventArgs();
					    exQQ13._ErrorCode = ziex13.p();
					    exQQ13._Description = ziex13.W();
					    qc(this, exQQ13);
				    }
				    this.obj.f(ziex13);
			    }

			    abort[0] = e._Abort;
		    }
		}
	/// <summary>
	/// Follows the shared Fire pattern; only the host goes in, and nothing is copied back.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSShutdown(string host) {
		    if (ql != null) {
			    AuthenticodesignerTLSShutdownEventArgs e = new AuthenticodesignerTLSShutdownEventArgs();
			    e.Charset = obj.IP();
			    e._Host = host;
			    try {
				    if (invoker != null && invoker.InvokeRequired) {
					    lock (syncObj) {
						    IAsyncResult r = invoker.BeginInvoke(ql, new object[] { this, e });
						    while (!r.IsCompleted) sbx220w.zz.H(syncObj, 10);
						    invoker.EndInvoke(r);
					    }
				    }
				    else {
					    ql(this, e);
				    }
			    } catch (Exception ex14) {
				    sbx220w.zi ziex14 = new sbx220w.zi(ex14, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex14.Message);
				    if(qc != null) {
					    AuthenticodesignerErrorEventArgs exQQ14 = new AuthenticodesignerErrorEventArgs();
					    exQQ14._ErrorCode = ziex14.p();
					    exQQ14._Description = ziex14.W();
					    qc(this, exQQ14);
				    }
				    this.obj.f(ziex14);
			    }

		    }
		}
	/// <summary>
	/// Settable lists wrap the engine's list in a new CertificateList on every read, so two reads
	/// return different wrapper objects over the same data. The setter passes the wrapper's
	/// underlying object, or null, to the engine. zi becomes SecureBlackboxException here, not the
	/// component-specific type the scalar properties throw.
	/// </summary>
	[Category("AuthenticodeSigner"),
Browsable(false),
DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
Description("The certificates that must be rejected as trust anchors.")]
public CertificateList BlockedCertificates {
get { try { sbx220w.QnT ret = obj.J(); return ret == null ? null : new CertificateList(ret, false, 0); } catch(sbx220w.zi e) { throw new SecureBlackboxException(e); }}
// The cast requires the wrapper's underlying object to be a QnT; any other type throws
// InvalidCastException, which is not translated.
set { try { obj.t(value == null ? null : (sbx220w.QnT)value.GetUnderlyingObject()); } catch(sbx220w.zi e) { throw new SecureBlackboxException(e); }}
}
/// <summary>
/// Get-only list, wrapped with true as the second argument, whereas the settable lists pass false.
/// There is no setter, so the engine's list object cannot be replaced from here.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(false),
DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
Description("Provides custom signed attributes to be added to a signature.")]
public StringNameValuePairList CustomSignedAttributes {
get { try { sbx220w.Qyi ret = obj.t(); return ret == null ? null : new StringNameValuePairList(ret, true, 0); } catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }}
}
/// <summary>
/// Get-only like CustomSignedAttributes, with the same true argument and a new wrapper on every
/// read.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(false),
DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
Description("Provides custom unsigned attributes to be added to a signature. These attributes can be added to an existing signature.")]
public StringNameValuePairList CustomUnsignedAttributes {
get { try { sbx220w.Qyi ret = obj.Z(); return ret == null ? null : new StringNameValuePairList(ret, true, 0); } catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }}
}
/// <summary>
/// Get-only settings wrapper created on every read; zi becomes
/// SecureBlackboxAuthenticodesignerException.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(true),
ReadOnly(true),
DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
Description("Provides access to external signing and DC parameters.")]
public ExternalCrypto ExternalCrypto {
get { try { sbx220w.QOQ ret = obj.oF(); return ret == null ? null : new ExternalCrypto(ret); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
}
/// <summary>
/// Returning false keeps the designer from writing ExternalCrypto into generated code.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializeExternalCrypto() { return false; }
/// <summary>
/// Settable list backed by the engine's CQ and CS calls, with the same new-wrapper-per-read and
/// null handling as BlockedCertificates.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(false),
DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
Description("Additional certificates for chain validation.")]
public CertificateList KnownCertificates {
get { try { sbx220w.QnT ret = obj.CQ(); return ret == null ? null : new CertificateList(ret, false, 0); } catch(sbx220w.zi e) { throw new SecureBlackboxException(e); }}
set { try { obj.CS(value == null ? null : (sbx220w.QnT)value.GetUnderlyingObject()); } catch(sbx220w.zi e) { throw new SecureBlackboxException(e); }}
}
/// <summary>
/// Settable CRL list; the setter's cast expects a Qnv as the underlying object.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(false),
DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
Description("Additional CRLs for chain validation.")]
public CRLList KnownCRLs {
get { try { sbx220w.Qnv ret = obj.CU(); return ret == null ? null : new CRLList(ret, false, 0); } catch(sbx220w.zi e) { throw new SecureBlackboxException(e); }}
set { try { obj.Cd(value == null ? null : (sbx220w.Qnv)value.GetUnderlyingObject()); } catch(sbx220w.zi e) { throw new SecureBlackboxException(e); }}
}
/// <summary>
/// Settable OCSP list; the setter's cast expects a QnH as the underlying object.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(false),
DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
Description("Additional OCSP responses for chain validation.")]
public OCSPResponseList KnownOCSPs {
get { try { sbx220w.QnH ret = obj.CL(); return ret == null ? null : new OCSPResponseList(ret, false, 0); } catch(sbx220w.zi e) { throw new SecureBlackboxException(e); }}
set { try { obj.Cq(value == null ? null : (sbx220w.QnH)value.GetUnderlyingObject()); } catch(sbx220w.zi e) { throw new SecureBlackboxException(e); }}
}
/// <summary>
/// Get-only settings wrapper, a new one on every read.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(true),
ReadOnly(true),
DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
Description("The proxy server settings.")]
public ProxySettings Proxy {
get { try { sbx220w.Dv ret = obj.Cw(); return ret == null ? null : new ProxySettings(ret); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}

}
/// <summary>
/// Returning false keeps Proxy out of generated designer code.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializeProxy() { return false; }
/// <summary>
/// The getter wraps the engine's certificate in a new Certificate each time. The setter hands over
/// value.Unwrap() rather than GetUnderlyingObject, and null clears it.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(false),
DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
Description("The certificate to be used for signing.")]
public Certificate SigningCertificate {
get { try { sbx220w.Qnc ret = obj.CE(); return ret == null ? null : new Certificate(ret); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
set { try { obj.CN(value == null ? null : value.Unwrap()); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
}
/// <summary>
/// The designer serializes this only when a certificate is set; the check goes through the getter,
/// and so through the engine.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializeSigningCertificate() { return (SigningCertificate == null) ? false : true; }
/// <summary>
/// Settable list backed by the engine's CI and CA calls.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(false),
DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
Description("The signing certificate chain.")]
public CertificateList SigningChain {
get { try { sbx220w.QnT ret = obj.CI(); return ret == null ? null : new CertificateList(ret, false, 0); } catch(sbx220w.zi e) { throw new SecureBlackboxException(e); }}
set { try { obj.CA(value == null ? null : (sbx220w.QnT)value.GetUnderlyingObject()); } catch(sbx220w.zi e) { throw new SecureBlackboxException(e); }}
}
/// <summary>
/// Get-only settings wrapper, a new one on every read.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(true),
ReadOnly(true),
DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
Description("Manages network connection settings.")]
public SocketSettings SocketSettings {
get { try { sbx220w.Db ret = obj.CV(); return ret == null ? null : new SocketSettings(ret); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}

}
/// <summary>
/// Returning false keeps SocketSettings out of generated designer code.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializeSocketSettings() { return false; }
/// <summary>
/// Settable list backed by the engine's Cg and CB calls.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(false),
DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
Description("The TLS client certificate chain.")]
public CertificateList TLSClientChain {
get { try { sbx220w.QnT ret = obj.Cg(); return ret == null ? null : new CertificateList(ret, false, 0); } catch(sbx220w.zi e) { throw new SecureBlackboxException(e); }}
set { try { obj.CB(value == null ? null : (sbx220w.QnT)value.GetUnderlyingObject()); } catch(sbx220w.zi e) { throw new SecureBlackboxException(e); }}
}
/// <summary>
/// Get-only list, wrapped with true like the custom attribute lists.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(false),
DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
Description("The TLS server's certificate chain.")]
public CertificateList TLSServerChain {
get { try { sbx220w.QnT ret = obj.Ct(); return ret == null ? null : new CertificateList(ret, true, 0); } catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }}
}
/// <summary>
/// Get-only settings wrapper, a new one on every read.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(true),
ReadOnly(true),
DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
Description("Manages TLS layer settings.")]
public TLSSettings TLSSettings {
get { try { sbx220w.zQ ret = obj.CJ(); return ret == null ? null : new TLSSettings(ret); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}

}
/// <summary>
/// Returning false keeps TLSSettings out of generated designer code.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
private bool ShouldSerializeTLSSettings() { return false; }
/// <summary>
/// Settable list backed by the engine's Cp and Cg calls.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(false),
DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
Description("A list of trusted certificates for chain validation.")]
public CertificateList TrustedCertificates {
get { try { sbx220w.QnT ret = obj.Cp(); return ret == null ? null : new CertificateList(ret, false, 0); } catch(sbx220w.zi e) { throw new SecureBlackboxException(e); }}
set { try { obj.Cg(value == null ? null : (sbx220w.QnT)value.GetUnderlyingObject()); } catch(sbx220w.zi e) { throw new SecureBlackboxException(e); }}
}
/// <summary>
/// Each scalar property below forwards to one engine getter and one engine setter, and the
/// constructor applied its default through that same setter. zi becomes
/// SecureBlackboxAuthenticodesignerException. Here the setter is the string overload of f, not the
/// zi overload the Fire methods use.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(true),
DefaultValue(""),
Description("The signing time from the signer's computer.")]
public string ClaimedSigningTime {
get { try { return obj.g(); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
set { try { obj.f(value); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
}

/// <summary>Reserved.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(true),
DefaultValue(false),
Description("Reserved.")]
public bool FIPSMode {
// Getter and setter are the two overloads of the engine's d.
get { try { return obj.d(); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
set { try { obj.d(value); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
}

/// <summary>The hash algorithm to be used for signing.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(true),
DefaultValue("SHA256"),
Description("The hash algorithm to be used for signing.")]
public string HashAlgorithm {
// The value is passed on as given, with no check in this class; the constructor set it to SHA256.
get { try { return obj.CH(); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
set { try { obj.Cj(value); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
}

/// <summary>Makes the component tolerant to chain validation errors.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(true),
DefaultValue(false),
Description("Makes the component tolerant to chain validation errors.")]
public bool IgnoreChainValidationErrors {
// Reads through CZ and writes through Cv, which the constructor called with false.
get { try { return obj.CZ(); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
set { try { obj.Cv(value); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
}

/// <summary>Use this property to pass the input to component in the byte array form.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(false),
DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
Description("Use this property to pass the input to component in the byte array form.")]
public byte[] InputBytes {
// The getter returns what the engine returns. The setter stores a clone, so changing the caller's
// array after assignment does not change the stored input.
get { try { return obj.CC(); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
set { try { obj.CC(value == null ? null : (byte[])value.Clone()); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
}

/// <summary>A path to the executable to be signed.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(true),
DefaultValue(""),
Description("A path to the executable to be signed.")]
public string InputFile {
// The setter is the string overload of CE; the parameterless CE is SigningCertificate's getter.
get { try { return obj.Co(); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
set { try { obj.CE(value); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
}

/// <summary>Stream containing the executable to be signed.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(false),
DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
DefaultValue(null),
Description("Stream containing the executable to be signed.")]
public System.IO.Stream InputStream {
// The stream reference is handed to the engine as is; null is the default.
get { try { return obj.CF(); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
set { try { obj.Ck(value); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
}

/// <summary>Switches the component to the offline mode.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(true),
DefaultValue(false),
Description("Switches the component to the offline mode.")]
public bool OfflineMode {
// Reads through oH and writes through Cy, which the constructor called with false.
get { try { return obj.oH(); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
set { try { obj.Cy(value); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
}

/// <summary>Use this property to read the output the component object has produced.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(false),
DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
ReadOnly(true),
Description("Use this property to read the output the component object has produced.")]
public byte[] OutputBytes {
// Read-only: returns the engine's result, with no copy made here.
get { try { return obj.CX(); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
}

/// <summary>The file to save the signed executable to.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(true),
DefaultValue(""),
Description("The file to save the signed executable to.")]
public string OutputFile {
// Reads through CK and writes through CR, which the constructor called with an empty string.
get { try { return obj.CK(); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
set { try { obj.CR(value); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
}

/// <summary>The stream where the signed executable should be written to.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(false),
DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
DefaultValue(null),
Description("The stream where the signed executable should be written to.")]
public System.IO.Stream OutputStream {
// The stream reference is handed to the engine as is; null is the default.
get { try { return obj.CD(); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
set { try { obj.CX(value); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
}

/// <summary>Specifies a pre-defined profile to apply when creating the signature.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(true),
DefaultValue(""),
Description("Specifies a pre-defined profile to apply when creating the signature.")]
public string Profile {
// Reads through oQ and writes through Ct, which the constructor called with an empty string.
get { try { return obj.oQ(); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
set { try { obj.Ct(value); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
}

/// <summary>Specifies whether to remove any existing signatures before signing.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(true),
DefaultValue(false),
Description("Specifies whether to remove any existing signatures before signing.")]
public bool RemoveExistingSignatures {
// Reads through Cb and writes through Cw, which the constructor called with false.
get { try { return obj.Cb(); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
set { try { obj.Cw(value); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
}

/// <summary>Specifies the kind(s) of revocation check to perform.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(true),
DefaultValue(AuthenticodesignerRevocationChecks.crcAuto),
Description("Specifies the kind(s) of revocation check to perform.")]
public AuthenticodesignerRevocationChecks RevocationCheck {
// Stored as an int. The getter's cast does not validate, so an integer outside the enum's named
// members comes back as an unnamed enum value without error.
get { try { return (AuthenticodesignerRevocationChecks) (obj.oC()); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
set { try { obj.Cu((int)value); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
}

/// <summary>Sets human-readable signature description.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(true),
DefaultValue(""),
Description("Sets human-readable signature description.")]
public string SignatureDescription {
// Reads through CA and writes through CO, which the constructor called with an empty string.
get { try { return obj.CA(); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
set { try { obj.CO(value); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
}

/// <summary>The index of the signature to timstamp or update.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(true),
DefaultValue(-1),
Description("The index of the signature to timstamp or update.")]
public int SignatureIndex {
// Reads through Cm and writes through Cp; the constructor stored -1, matching DefaultValue.
get { try { return obj.Cm(); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
set { try { obj.Cp(value); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
}

/// <summary>Sets the URL to include in the signature.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(true),
DefaultValue(""),
Description("Sets the URL to include in the signature.")]
public string SignatureURL {
// Reads through Cy and writes through CI, which the constructor called with an empty string.
get { try { return obj.Cy(); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
set { try { obj.CI(value); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
}

/// <summary>Sets the signature statement type.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(true),
DefaultValue(AuthenticodesignerStatementTypes.acsIndividual),
Description("Sets the signature statement type.")]
public AuthenticodesignerStatementTypes StatementType {
// Stored as an int like RevocationCheck; the getter's cast does not validate the value.
get { try { return (AuthenticodesignerStatementTypes) (obj.Cn()); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
set { try { obj.Cl((int)value); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
}

/// <summary>The address of the timestamping server.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(true),
DefaultValue(""),
Description("The address of the timestamping server.")]
public string TimestampServer {
// Reads through CS and writes through Cm, which the constructor called with an empty string.
get { try { return obj.CS(); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
set { try { obj.Cm(value); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
}

/// <summary>Sets the signature timestamp type.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(true),
DefaultValue(AuthenticodesignerTimestampTypes.actTrusted),
Description("Sets the signature timestamp type.")]
public AuthenticodesignerTimestampTypes TimestampType {
// Stored as an int; the constructor stored 2 through CH.
get { try { return (AuthenticodesignerTimestampTypes) (obj.CR()); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
set { try { obj.CH((int)value); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
}

/// <summary>Contains the complete log of the certificate validation routine.
/// </summary>
[Category("AuthenticodeSigner"),
Browsable(false),
DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
ReadOnly(true),
DefaultValue(""),
Description("Contains the complete log of the certificate validation routine.")]
public string ValidationLog {
// Read-only text from the engine's oo.
get { try { return obj.oo(); } catch(sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }}
}

	/// <summary>
	/// Every operation method below starts with this license step. If construction did not record
	/// one, f.L runs with the current rtk, which may still be null, and only then is rtk_pass set.
	/// An exception from f.L therefore leaves the flag false, and the next call repeats the step.
	/// </summary>
	public string Config(string configurationString) {
		if(!rtk_pass) { 
			sbx220w.f.L(218, typeof(Authenticodesigner), rtk);
			rtk_pass = true;
		}
		// "NodeID" is answered by r.A() without reaching the engine. The comparison is ordinal and
		// case-sensitive, so any other spelling goes to the engine.
		if(configurationString == "NodeID") return sbx220w.r.A();
		// All other strings go to the engine, cast to zp, and its reply is returned unchanged.
		try { return ((sbx220w.zp)obj).S(configurationString); }
		catch (sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }
	}

	/// <summary>
	/// Passes both strings to the engine's kA unchanged and returns its reply.
	/// </summary>
	public string DoAction(string actionID , string actionParams ) {
		if(!rtk_pass) { 
			sbx220w.f.L(218, typeof(Authenticodesigner), rtk);
			rtk_pass = true;
		}
		try { return obj.kA(actionID , actionParams ); }
		catch (sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }
	}

	/// <summary>
	/// Passes the reply string to the engine's g and returns its result unchanged.
	/// </summary>
	public string ExtractAsyncData(string asyncReply ) {
		if(!rtk_pass) { 
			sbx220w.f.L(218, typeof(Authenticodesigner), rtk);
			rtk_pass = true;
		}
		try { return obj.g(asyncReply ); }
		catch (sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }
	}

	/// <summary>
	/// Takes no arguments. What the engine's n works on is whatever state the properties above have
	/// stored in it.
	/// </summary>
	public void Sign() {
		if(!rtk_pass) { 
			sbx220w.f.L(218, typeof(Authenticodesigner), rtk);
			rtk_pass = true;
		}
		try { obj.n(); }
		catch (sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }
	}

	/// <summary>
	/// Returns the engine's R result unchanged.
	/// </summary>
	public string SignAsyncBegin() {
		if(!rtk_pass) { 
			sbx220w.f.L(218, typeof(Authenticodesigner), rtk);
			rtk_pass = true;
		}
		try { return obj.R(); }
		catch (sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }
	}

	/// <summary>
	/// Passes asyncReply to the engine's H unchanged; nothing is returned.
	/// </summary>
	public void SignAsyncEnd(string asyncReply ) {
		if(!rtk_pass) { 
			sbx220w.f.L(218, typeof(Authenticodesigner), rtk);
			rtk_pass = true;
		}
		try { obj.H(asyncReply ); }
		catch (sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }
	}

	/// <summary>
	/// Runs the engine's S after the license step.
	/// </summary>
	public void SignExternal() {
		if(!rtk_pass) { 
			sbx220w.f.L(218, typeof(Authenticodesigner), rtk);
			rtk_pass = true;
		}
		try { obj.S(); }
		catch (sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }
	}

	/// <summary>
	/// Runs the engine's p after the license step.
	/// </summary>
	public void Timestamp() {
		if(!rtk_pass) { 
			sbx220w.f.L(218, typeof(Authenticodesigner), rtk);
			rtk_pass = true;
		}
		try { obj.p(); }
		catch (sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }
	}

	/// <summary>
	/// Runs the engine's V after the license step; like the others, it reports engine errors as
	/// SecureBlackboxAuthenticodesignerException.
	/// </summary>
	public void Update() {
		if(!rtk_pass) { 
			sbx220w.f.L(218, typeof(Authenticodesigner), rtk);
			rtk_pass = true;
		}
		try { obj.V(); }
		catch (sbx220w.zi e) { throw new SecureBlackboxAuthenticodesignerException(e); }
	}
  }
}
