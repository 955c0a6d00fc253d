/*
 * Exposes an HTTP client as a designer-friendly component. Nearly all properties and each request
 * method forward to one wrapped engine object held in obj, and the engine's sbx220w.zi exceptions
 * are turned into the public exception types. The public Fire methods each build an event-args
 * object and run the subscribed handler, either directly or marshaled through the InvokeThrough
 * control. Most of them report handler failures through OnError and the engine, and some copy
 * handler-edited values back through single-element arrays. Licensing is settled in the
 * constructor or, failing that, lazily on the first method call through the rtk_pass flag.
 */
using System;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// DefaultEvent picks the event the designer wires on double-click. LicenseProvider tells
	/// LicenseManager.Validate which provider type to ask when this class is validated. The listed
	/// sbx220w interfaces are implemented by this component, and the component passes itself to the
	/// engine it creates.
	/// </summary>
	[DefaultEvent("OnTLSShutdown")]
	[LicenseProvider(typeof(HttpclientExtraValues))]
	public class Httpclient : System.ComponentModel.Component, System.IDisposable, sbx220w.Es, sbx220w.EH, sbx220w.za {
		#region Private values

		/// <summary>
		/// Key passed to both LicenseManager.LockContext and UnlockContext. It is static so every
		/// instance uses the same key, and unlocking only succeeds with the exact object used to
		/// lock.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// Becomes true once licensing has been settled. Every request method and Config checks it,
		/// so the lazy licensing call runs at most once per instance unless another thread passes
		/// the check at the same time.
		/// </summary>
		private bool rtk_pass = false;

		/// <summary>
		/// The engine that does the actual work. It is created once in the constructor with this
		/// component and syncObj, and it is disposed in MyDispose.
		/// </summary>
		private sbx220w.Em obj;
		/// <summary>
		/// Shared with the engine at construction. The Fire methods also lock on it while waiting
		/// for a handler that was marshaled to the UI thread.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Cached runtime key. It stays null until it is passed to the constructor, assigned
		/// through RuntimeLicense, or fetched by the RuntimeLicense getter.
		/// </summary>
		private string rtk;
		/// <summary>
		/// License object returned by the plain LicenseManager.Validate branch. It is kept only so
		/// MyDispose can release it.
		/// </summary>
		private System.ComponentModel.License lob;
		/// <summary>
		/// Each handler field holds the combined multicast delegate for one event, or null when
		/// nothing is subscribed. The add and remove accessors replace it atomically, and the
		/// matching Fire method reads it.
		/// </summary>
		private OnSupercoreInterceptHandler supercoreInterceptHandler;
		private OnCookieHandler cookieHandler;
		private OnDocumentBeginHandler documentBeginHandler;
		private OnDocumentEndHandler documentEndHandler;
		private OnDynamicDataNeededHandler dynamicDataNeededHandler;
		private OnErrorHandler errorHandler;
		private OnExternalSignHandler externalSignHandler;
		private OnHeadersPreparedHandler headersPreparedHandler;
		private OnHeadersReceivedHandler headersReceivedHandler;
		private OnNotificationHandler notificationHandler;
		private OnProgressHandler progressHandler;
		private OnRedirectionHandler redirectionHandler;
		private OnTLSCertNeededHandler tlsCertNeededHandler;
		private OnTLSCertValidateHandler tlsCertValidateHandler;
		private OnTLSEstablishedHandler tlsEstablishedHandler;
		private OnTLSHandshakeHandler tlsHandshakeHandler;
		private OnTLSPSKHandler tlsPSKHandler;
		private OnTLSShutdownHandler tlsShutdownHandler;
		/// <summary>
		/// Backing field for InvokeThrough. When it is null, every handler runs on whatever thread
		/// called the Fire method.
		/// </summary>
		private System.Windows.Forms.Control invoker;

		/// <summary>
		/// Static, so one value serves all instances. GetHttpContext returns it whenever it is
		/// non-null.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// Always yields null, so when httpCtx is null GetHttpContext also ends up null.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// The result selects the middle licensing branch in the constructor. Any exception here is
		/// turned into null, so the lookup itself can never stop construction.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		#endregion


		#region Constructors

		/// <summary>
		/// Each shorter constructor forwards to the two-argument one, filling the missing container
		/// or key with null.
		/// </summary>
		public Httpclient() : this(null, null) { }

		public Httpclient(string rtk) : this(null, rtk) { }

		public Httpclient(System.ComponentModel.IContainer container) : this(container, null) { }

		/// <summary>
		/// Creates and configures the engine first, then settles licensing. Only the explicit-key
		/// and pre-validated paths set rtk_pass here; the other two paths leave it false, so the
		/// first request method performs the lazy licensing call.
		/// </summary>
		public Httpclient(System.ComponentModel.IContainer container, string rtk) {
			if (container != null)
				container.Add(this); // if we are in the Forms designer, this line allows the component to appear is the components tray.
			// Runs before the engine exists and on every construction, whichever licensing path
			// follows.
			sbx220w.c.L();
			try {
				// Must be created before the engine, because the engine receives this same object
				// and later locks use it.
				syncObj = new object();
				// If this constructor throws a zi, the catch below swallows it and obj stays null.
				obj = new sbx220w.Em(this, syncObj);
				((sbx220w.zp) obj).d(false);
				// These are the same setters used by KeepAlivePolicy, UseDigestAuth,
				// UseKerberosAuth and UseNTLMAuth. A new component therefore starts with all three
				// auth flags false and keep-alive value 0, and the cast above sets FIPSMode to
				// false.
				obj.d(0);
				obj.J(false);
				obj.PA(false);
				obj.U(false);
			} catch (sbx220w.zi) {
			}
			// First licensing check. When it reports true, no key or LicenseManager validation is
			// attempted at all.
			bool pass = sbx220w.Qyy.H();
			if (pass) {
				rtk_pass = true;
			}
			else {
				// An explicitly supplied key is cached in rtk, passed to sbx220w.f.L with 601 and
				// this type, and marks licensing as done.
				if (rtk != null) {
					this.rtk = rtk;
					sbx220w.f.L(601, typeof(Httpclient), rtk);
					rtk_pass = true;
					sbx220w.c.A(rtk);
				}
				else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
					// Serializes this block across instances, so two constructors cannot
					// interleave their swaps of the process-wide LicenseContext.
					lock (typeof (System.ComponentModel.LicenseManager)) {
						System.ComponentModel.LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;
						try {
							// Installs a temporary LicenseContext of type sbx220w.O, then locks it
							// so no other code can replace CurrentContext while Validate runs.
							System.ComponentModel.LicenseManager.CurrentContext = new sbx220w.O();
							System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
							System.ComponentModel.LicenseManager.Validate(typeof (Httpclient), this);
						} catch (Exception) {
						} finally {
							// Unlocks before restoring. LicenseManager refuses to change
							// CurrentContext while it is locked, so the reverse order would throw
							// and leave the temporary context installed.
							System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
							System.ComponentModel.LicenseManager.CurrentContext = oldContext;
						}
					}
				}
				else {
					// LicenseManager.Validate throws LicenseException when no valid license is
					// granted, which aborts construction. The returned License is kept in lob for
					// later disposal, and rtk_pass stays false.
					this.lob = System.ComponentModel.LicenseManager.Validate(typeof(Httpclient), (object)this);
				}
			}
		}

		#endregion

		#region Destructor

		/// <summary>
		/// Releases the license before the engine. Clearing lob ensures a second Dispose does not
		/// dispose the same License twice.
		/// </summary>
		private void MyDispose()
		{
			if (this.lob != null) {
				this.lob.Dispose();
				this.lob = null;
			}
			// obj can be null if engine creation failed in the constructor, so the check avoids a
			// NullReferenceException during disposal.
			if (this.obj != null)
				this.obj.Dispose();
		}

		#endregion


		#region RuntimeLicense (design-time only)

		/// <summary>
		/// Hidden from the property grid but serialized as content, so a key set at design time
		/// ends up in the generated initialization code.
		/// </summary>
		[DefaultValueAttribute("")]
		[CategoryAttribute("HTTPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[BrowsableAttribute(false)]
		[DescriptionAttribute("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			get {
				// A cached non-empty key is returned without consulting sbx220w.f again.
				if (this.rtk != null && this.rtk.Length > 0)
					return this.rtk;
				else {
					try {
						int rtk_len = 0;
						// Lookup failures are ignored, so the getter falls through and returns an
						// empty string instead of throwing.
						this.rtk = sbx220w.f.S(601, typeof(Httpclient), ref rtk_len);
					} catch (Exception _) {}
					// A fetched key is handed to sbx220w.c.A the same way an assigned one is.
					if (!string.IsNullOrEmpty(this.rtk)) {
						sbx220w.c.A(this.rtk);
					}
					// Callers never see null. An unset key reads as "", matching the DefaultValue
					// attribute.
					return (this.rtk != null) ? this.rtk : "";
				}
			}
			set {
				// The sentinel "-" clears the cached key and passes an empty string to
				// sbx220w.c.A. Null or empty assignments fall through both branches and change
				// nothing.
				if (value == "-") {
					this.rtk = null;
					sbx220w.c.A("");
				} else if (value != null && value.Length > 0) {
					this.rtk = value;
					sbx220w.c.A(this.rtk);
				}
			}
		}
		#endregion

		#region Dispose

		/// <summary>
		/// The finally block guarantees Component.Dispose runs even if releasing the license or
		/// engine throws. That base call is what removes the component from its container.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}
		#endregion

		#region About

		/// <summary>
		/// Designer-facing information property. The Editor attribute supplies the custom UI shown
		/// when the property is opened in the grid.
		/// </summary>
		[DescriptionAttribute("Information about the component. Click to visit the product web page.")]
		[DefaultValueAttribute("SecureBlackbox 2022 - www.nsoftware.com")]
		[Editor(typeof(AboutHttpclientTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[ParenthesizePropertyName(true)]
		public string About
		{
			get
			{
				// Constant text. No engine call or license check is involved.
				return "SecureBlackbox 2022 [Build 8874]";
			}
			// Deliberately ignores assignments, so designer-generated code that sets About has no
			// effect.
			set
			{
			}
		}
		#endregion

		#region Events

		#region OnSupercoreIntercept Event

		#region OnSupercoreInterceptHandler Delegate
		/// <summary>
		/// Every OnXxxHandler delegate follows this shape: the sender is this component, and the
		/// second argument is an event-specific args object built by the matching Fire method.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(object sender,HttpclientSupercoreInterceptEventArgs e);

		[DescriptionAttribute("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept
		{
			// Lock-free subscribe. It snapshots the field, builds a combined delegate, and
			// CompareExchange stores it only if the field still equals the snapshot; otherwise the
			// loop retries with the newer value. For example, if another thread adds B while this
			// thread adds A, one exchange fails and is retried, so both A and B end up subscribed.
			add
			{
				OnSupercoreInterceptHandler h = supercoreInterceptHandler;
				OnSupercoreInterceptHandler n;
				do
				{
					n = h;
					OnSupercoreInterceptHandler h2 = (OnSupercoreInterceptHandler)Delegate.Combine(n, value);
					h = Interlocked.CompareExchange(ref supercoreInterceptHandler, h2, n);
				}
				while (h != n);
			}
			// Same retry loop with Delegate.Remove. Removing a handler that is not subscribed
			// returns the list unchanged, and removing the last one stores null, which the Fire
			// method treats as having no subscribers.
			remove
			{
				OnSupercoreInterceptHandler h = supercoreInterceptHandler;
				OnSupercoreInterceptHandler n;
				do
				{
					n = h;
					OnSupercoreInterceptHandler h2 = (OnSupercoreInterceptHandler)Delegate.Remove(n, value);
					h = Interlocked.CompareExchange(ref supercoreInterceptHandler, h2, n);
				}
				while (h != n);
			}
		}
		#endregion

		#region FireSupercoreIntercept
		/// <summary>
		/// Hidden from IntelliSense but public. It copies opId, id and sbbObj straight into the
		/// args' internal fields before dispatch.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj)
		{
			// With no subscribers, nothing is built and the engine is not queried for Charset.
			if (supercoreInterceptHandler != null) {
				HttpclientSupercoreInterceptEventArgs e = new HttpclientSupercoreInterceptEventArgs();
				// Every Fire method stamps its args with the value from obj.IP() before any
				// handler sees them.
				e.Charset = obj.IP();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					// InvokeRequired is true when the calling thread is not the thread that
					// created the control. Only then is the call marshaled; otherwise the handler
					// runs inline.
					if (invoker != null && invoker.InvokeRequired) {
						// syncObj stays locked for the whole marshaled call, so other code locking
						// syncObj waits until the UI thread finishes the handler.
						lock (syncObj) {
							IAsyncResult r;
							// BeginInvoke queues the multicast delegate onto the control's thread
							// with this component and e as its two arguments.
							r=invoker.BeginInvoke(supercoreInterceptHandler, new object[] {
								this,
								e
							});
							// Polls for completion, calling sbx220w.zz.H with syncObj and 10 on
							// each pass, instead of blocking on the wait handle.
							while (!r.IsCompleted){
								sbx220w.zz.H(syncObj, 10);
							}
							// EndInvoke rethrows an exception raised by the handler on the UI
							// thread. That lets the catch below treat marshaled and direct calls
							// alike.
							invoker.EndInvoke(r);
						}
					}
					else {
						supercoreInterceptHandler(this, e);
					}
				}
				catch (Exception ex_inner) {
					// Wraps the handler's exception with error code -1 and a prefixed message. For
					// example, a handler throwing "boom" yields "An unhandled error occurred in
					// the SupercoreIntercept event handler: boom".
					sbx220w.zi ex = new sbx220w.zi(ex_inner, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex_inner.Message);
					// OnError is called directly on the current thread, even when InvokeThrough is
					// set. Its fields come from the wrapped exception's p() and W().
					if (errorHandler != null) {
						HttpclientErrorEventArgs err = new HttpclientErrorEventArgs();
						err._ErrorCode = ex.p();
						err._Description = ex.W();
						errorHandler(this, err);
					}
					// The engine receives the wrapped exception last, after any OnError
					// subscribers have run.
					obj.f(ex);
				}
			}
		}
		#endregion

		#endregion

		#region OnCookie Event

		#region OnCookieHandler Delegate
		/// <summary>
		/// Args carry only the cookie text, and nothing is copied back afterwards.
		/// </summary>
		public delegate void OnCookieHandler(object sender,HttpclientCookieEventArgs e);

		[DescriptionAttribute("Fired to report a received cookie.")]
		public event OnCookieHandler OnCookie
		{
			// Same compare-and-swap subscription as OnSupercoreIntercept, applied to
			// cookieHandler.
			add
			{
				OnCookieHandler h = cookieHandler;
				OnCookieHandler n;
				do
				{
					n = h;
					OnCookieHandler h2 = (OnCookieHandler)Delegate.Combine(n, value);
					h = Interlocked.CompareExchange(ref cookieHandler, h2, n);
				}
				while (h != n);
			}
			remove
			{
				OnCookieHandler h = cookieHandler;
				OnCookieHandler n;
				do
				{
					n = h;
					OnCookieHandler h2 = (OnCookieHandler)Delegate.Remove(n, value);
					h = Interlocked.CompareExchange(ref cookieHandler, h2, n);
				}
				while (h != n);
			}
		}
		#endregion

		#region FireCookie
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCookie(string cookieText)
		{
			// Same dispatch and error path as FireSupercoreIntercept, with cookieText placed in
			// the args.
			if (cookieHandler != null) {
				HttpclientCookieEventArgs e = new HttpclientCookieEventArgs();
				e.Charset = obj.IP();
				e._CookieText = cookieText;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r;
							r=invoker.BeginInvoke(cookieHandler, new object[] {
								this,
								e
							});
							while (!r.IsCompleted){
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					}
					else {
						cookieHandler(this, e);
					}
				}
				catch (Exception ex_inner) {
					sbx220w.zi ex = new sbx220w.zi(ex_inner, -1, "An unhandled error occurred in the Cookie event handler: " + ex_inner.Message);
					if (errorHandler != null) {
						HttpclientErrorEventArgs err = new HttpclientErrorEventArgs();
						err._ErrorCode = ex.p();
						err._Description = ex.W();
						errorHandler(this, err);
					}
					obj.f(ex);
				}
			}
		}
		#endregion

		#endregion

		#region OnDocumentBegin Event

		#region OnDocumentBeginHandler Delegate
		/// <summary>
		/// No payload beyond Charset. Handlers are only told that a document is starting.
		/// </summary>
		public delegate void OnDocumentBeginHandler(object sender,HttpclientDocumentBeginEventArgs e);

		[DescriptionAttribute("Marks the start of the incoming HTML document or file.")]
		public event OnDocumentBeginHandler OnDocumentBegin
		{
			// Compare-and-swap subscription on documentBeginHandler. A concurrent add and remove
			// cannot lose either change.
			add
			{
				OnDocumentBeginHandler h = documentBeginHandler;
				OnDocumentBeginHandler n;
				do
				{
					n = h;
					OnDocumentBeginHandler h2 = (OnDocumentBeginHandler)Delegate.Combine(n, value);
					h = Interlocked.CompareExchange(ref documentBeginHandler, h2, n);
				}
				while (h != n);
			}
			remove
			{
				OnDocumentBeginHandler h = documentBeginHandler;
				OnDocumentBeginHandler n;
				do
				{
					n = h;
					OnDocumentBeginHandler h2 = (OnDocumentBeginHandler)Delegate.Remove(n, value);
					h = Interlocked.CompareExchange(ref documentBeginHandler, h2, n);
				}
				while (h != n);
			}
		}
		#endregion

		#region FireDocumentBegin
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDocumentBegin()
		{
			// Standard dispatch: skip when unsubscribed, marshal through invoker if needed, and on
			// failure report to OnError and then to obj.f.
			if (documentBeginHandler != null) {
				HttpclientDocumentBeginEventArgs e = new HttpclientDocumentBeginEventArgs();
				e.Charset = obj.IP();
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r;
							r=invoker.BeginInvoke(documentBeginHandler, new object[] {
								this,
								e
							});
							while (!r.IsCompleted){
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					}
					else {
						documentBeginHandler(this, e);
					}
				}
				catch (Exception ex_inner) {
					sbx220w.zi ex = new sbx220w.zi(ex_inner, -1, "An unhandled error occurred in the DocumentBegin event handler: " + ex_inner.Message);
					if (errorHandler != null) {
						HttpclientErrorEventArgs err = new HttpclientErrorEventArgs();
						err._ErrorCode = ex.p();
						err._Description = ex.W();
						errorHandler(this, err);
					}
					obj.f(ex);
				}
			}
		}
		#endregion

		#endregion

		#region OnDocumentEnd Event

		#region OnDocumentEndHandler Delegate
		/// <summary>
		/// Counterpart of OnDocumentBegin. Its args also carry only Charset.
		/// </summary>
		public delegate void OnDocumentEndHandler(object sender,HttpclientDocumentEndEventArgs e);

		[DescriptionAttribute("Marks the successful receipt of the incoming HTML document or file.")]
		public event OnDocumentEndHandler OnDocumentEnd
		{
			// Compare-and-swap subscription on documentEndHandler, retried until no other thread
			// changed the field in between.
			add
			{
				OnDocumentEndHandler h = documentEndHandler;
				OnDocumentEndHandler n;
				do
				{
					n = h;
					OnDocumentEndHandler h2 = (OnDocumentEndHandler)Delegate.Combine(n, value);
					h = Interlocked.CompareExchange(ref documentEndHandler, h2, n);
				}
				while (h != n);
			}
			remove
			{
				OnDocumentEndHandler h = documentEndHandler;
				OnDocumentEndHandler n;
				do
				{
					n = h;
					OnDocumentEndHandler h2 = (OnDocumentEndHandler)Delegate.Remove(n, value);
					h = Interlocked.CompareExchange(ref documentEndHandler, h2, n);
				}
				while (h != n);
			}
		}
		#endregion

		#region FireDocumentEnd
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDocumentEnd()
		{
			// Same dispatch as FireDocumentBegin. A throwing handler is reported but does not
			// propagate to the caller.
			if (documentEndHandler != null) {
				HttpclientDocumentEndEventArgs e = new HttpclientDocumentEndEventArgs();
				e.Charset = obj.IP();
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r;
							r=invoker.BeginInvoke(documentEndHandler, new object[] {
								this,
								e
							});
							while (!r.IsCompleted){
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					}
					else {
						documentEndHandler(this, e);
					}
				}
				catch (Exception ex_inner) {
					sbx220w.zi ex = new sbx220w.zi(ex_inner, -1, "An unhandled error occurred in the DocumentEnd event handler: " + ex_inner.Message);
					if (errorHandler != null) {
						HttpclientErrorEventArgs err = new HttpclientErrorEventArgs();
						err._ErrorCode = ex.p();
						err._Description = ex.W();
						errorHandler(this, err);
					}
					obj.f(ex);
				}
			}
		}
		#endregion

		#endregion

		#region OnDynamicDataNeeded Event

		#region OnDynamicDataNeededHandler Delegate
		/// <summary>
		/// Handlers receive the requested size in BytesNeeded. The DynamicData property exists for
		/// supplying the requested bytes.
		/// </summary>
		public delegate void OnDynamicDataNeededHandler(object sender,HttpclientDynamicDataNeededEventArgs e);

		[DescriptionAttribute("Requests a portion of data to be uploaded from the application.")]
		public event OnDynamicDataNeededHandler OnDynamicDataNeeded
		{
			// Compare-and-swap subscription on dynamicDataNeededHandler.
			add
			{
				OnDynamicDataNeededHandler h = dynamicDataNeededHandler;
				OnDynamicDataNeededHandler n;
				do
				{
					n = h;
					OnDynamicDataNeededHandler h2 = (OnDynamicDataNeededHandler)Delegate.Combine(n, value);
					h = Interlocked.CompareExchange(ref dynamicDataNeededHandler, h2, n);
				}
				while (h != n);
			}
			remove
			{
				OnDynamicDataNeededHandler h = dynamicDataNeededHandler;
				OnDynamicDataNeededHandler n;
				do
				{
					n = h;
					OnDynamicDataNeededHandler h2 = (OnDynamicDataNeededHandler)Delegate.Remove(n, value);
					h = Interlocked.CompareExchange(ref dynamicDataNeededHandler, h2, n);
				}
				while (h != n);
			}
		}
		#endregion

		#region FireDynamicDataNeeded
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDynamicDataNeeded(int bytesNeeded)
		{
			// bytesNeeded is copied into the args as given. No range check happens here, so zero
			// or negative values reach the handler unchanged.
			if (dynamicDataNeededHandler != null) {
				HttpclientDynamicDataNeededEventArgs e = new HttpclientDynamicDataNeededEventArgs();
				e.Charset = obj.IP();
				e._BytesNeeded = bytesNeeded;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r;
							r=invoker.BeginInvoke(dynamicDataNeededHandler, new object[] {
								this,
								e
							});
							while (!r.IsCompleted){
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					}
					else {
						dynamicDataNeededHandler(this, e);
					}
				}
				catch (Exception ex_inner) {
					sbx220w.zi ex = new sbx220w.zi(ex_inner, -1, "An unhandled error occurred in the DynamicDataNeeded event handler: " + ex_inner.Message);
					if (errorHandler != null) {
						HttpclientErrorEventArgs err = new HttpclientErrorEventArgs();
						err._ErrorCode = ex.p();
						err._Description = ex.W();
						errorHandler(this, err);
					}
					obj.f(ex);
				}
			}
		}
		#endregion

		#endregion

		#region OnError Event

		#region OnErrorHandler Delegate
		/// <summary>
		/// Handlers receive an error code and description. The same args type is also built by
		/// every other Fire method when its own handler fails.
		/// </summary>
		public delegate void OnErrorHandler(object sender,HttpclientErrorEventArgs e);

		[DescriptionAttribute("Information about errors during data delivery.")]
		public event OnErrorHandler OnError
		{
			// Compare-and-swap subscription on errorHandler. The other Fire methods read this
			// field directly in their catch blocks.
			add
			{
				OnErrorHandler h = errorHandler;
				OnErrorHandler n;
				do
				{
					n = h;
					OnErrorHandler h2 = (OnErrorHandler)Delegate.Combine(n, value);
					h = Interlocked.CompareExchange(ref errorHandler, h2, n);
				}
				while (h != n);
			}
			remove
			{
				OnErrorHandler h = errorHandler;
				OnErrorHandler n;
				do
				{
					n = h;
					OnErrorHandler h2 = (OnErrorHandler)Delegate.Remove(n, value);
					h = Interlocked.CompareExchange(ref errorHandler, h2, n);
				}
				while (h != n);
			}
		}
		#endregion

		#region FireError
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			// Without subscribers, the error is not surfaced through this method at all.
			if (errorHandler != null) {
				HttpclientErrorEventArgs e = new HttpclientErrorEventArgs();
				e.Charset = obj.IP();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r;
							r=invoker.BeginInvoke(errorHandler, new object[] {
								this,
								e
							});
							while (!r.IsCompleted){
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					}
					else {
						errorHandler(this, e);
					}
				}
				catch (Exception ex_inner) {
					// Unlike the other Fire methods, this catch does not call OnError again. A
					// failing error handler therefore cannot recurse into itself, and its
					// exception goes only to obj.f.
					sbx220w.zi ex = new sbx220w.zi(ex_inner, -1, "An unhandled error occurred in the Error event handler: " + ex_inner.Message);
					obj.f(ex);
				}
			}
		}
		#endregion

		#endregion

		#region OnExternalSign Event

		#region OnExternalSignHandler Delegate
		/// <summary>
		/// Args carry the operation id, hash algorithm, parameters and data, plus a SignedData
		/// value that the handler fills in.
		/// </summary>
		public delegate void OnExternalSignHandler(object sender,HttpclientExternalSignEventArgs e);

		[DescriptionAttribute("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign
		{
			// Compare-and-swap subscription on externalSignHandler.
			add
			{
				OnExternalSignHandler h = externalSignHandler;
				OnExternalSignHandler n;
				do
				{
					n = h;
					OnExternalSignHandler h2 = (OnExternalSignHandler)Delegate.Combine(n, value);
					h = Interlocked.CompareExchange(ref externalSignHandler, h2, n);
				}
				while (h != n);
			}
			remove
			{
				OnExternalSignHandler h = externalSignHandler;
				OnExternalSignHandler n;
				do
				{
					n = h;
					OnExternalSignHandler h2 = (OnExternalSignHandler)Delegate.Remove(n, value);
					h = Interlocked.CompareExchange(ref externalSignHandler, h2, n);
				}
				while (h != n);
			}
		}
		#endregion

		#region FireExternalSign
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
		{
			// signedData works as an in/out slot and must be non-null with at least one element.
			// Its first element seeds the args and receives the handler's result.
			if (externalSignHandler != null) {
				HttpclientExternalSignEventArgs e = new HttpclientExternalSignEventArgs();
				e.Charset = obj.IP();
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				// Pre-seeding with the caller's value means a handler that sets nothing hands the
				// original value back unchanged.
				e._SignedData = signedData[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r;
							r=invoker.BeginInvoke(externalSignHandler, new object[] {
								this,
								e
							});
							while (!r.IsCompleted){
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					}
					else {
						externalSignHandler(this, e);
					}
				}
				catch (Exception ex_inner) {
					sbx220w.zi ex = new sbx220w.zi(ex_inner, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex_inner.Message);
					if (errorHandler != null) {
						HttpclientErrorEventArgs err = new HttpclientErrorEventArgs();
						err._ErrorCode = ex.p();
						err._Description = ex.W();
						errorHandler(this, err);
					}
					obj.f(ex);
				}
				// Copied back after the catch, so it runs even when the handler threw. Whatever
				// SignedData held at that moment is returned.
				signedData[0] = e._SignedData;
			}
		}
		#endregion

		#endregion

		#region OnHeadersPrepared Event

		#region OnHeadersPreparedHandler Delegate
		/// <summary>
		/// No payload beyond Charset. Handlers are only told that the request headers are ready to
		/// send.
		/// </summary>
		public delegate void OnHeadersPreparedHandler(object sender,HttpclientHeadersPreparedEventArgs e);

		[DescriptionAttribute("Fires when the request headers have been formed and are about to be sent to the server.")]
		public event OnHeadersPreparedHandler OnHeadersPrepared
		{
			// Compare-and-swap subscription on headersPreparedHandler.
			add
			{
				OnHeadersPreparedHandler h = headersPreparedHandler;
				OnHeadersPreparedHandler n;
				do
				{
					n = h;
					OnHeadersPreparedHandler h2 = (OnHeadersPreparedHandler)Delegate.Combine(n, value);
					h = Interlocked.CompareExchange(ref headersPreparedHandler, h2, n);
				}
				while (h != n);
			}
			remove
			{
				OnHeadersPreparedHandler h = headersPreparedHandler;
				OnHeadersPreparedHandler n;
				do
				{
					n = h;
					OnHeadersPreparedHandler h2 = (OnHeadersPreparedHandler)Delegate.Remove(n, value);
					h = Interlocked.CompareExchange(ref headersPreparedHandler, h2, n);
				}
				while (h != n);
			}
		}
		#endregion

		#region FireHeadersPrepared
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeadersPrepared()
		{
			// Standard dispatch. Failures are routed to OnError and obj.f, not to the caller.
			if (headersPreparedHandler != null) {
				HttpclientHeadersPreparedEventArgs e = new HttpclientHeadersPreparedEventArgs();
				e.Charset = obj.IP();
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r;
							r=invoker.BeginInvoke(headersPreparedHandler, new object[] {
								this,
								e
							});
							while (!r.IsCompleted){
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					}
					else {
						headersPreparedHandler(this, e);
					}
				}
				catch (Exception ex_inner) {
					sbx220w.zi ex = new sbx220w.zi(ex_inner, -1, "An unhandled error occurred in the HeadersPrepared event handler: " + ex_inner.Message);
					if (errorHandler != null) {
						HttpclientErrorEventArgs err = new HttpclientErrorEventArgs();
						err._ErrorCode = ex.p();
						err._Description = ex.W();
						errorHandler(this, err);
					}
					obj.f(ex);
				}
			}
		}
		#endregion

		#endregion

		#region OnHeadersReceived Event

		#region OnHeadersReceivedHandler Delegate
		/// <summary>
		/// No payload beyond Charset. Handlers are told that the response headers have arrived.
		/// </summary>
		public delegate void OnHeadersReceivedHandler(object sender,HttpclientHeadersReceivedEventArgs e);

		[DescriptionAttribute("Fires when the HTTP response headers have just been received from the server.")]
		public event OnHeadersReceivedHandler OnHeadersReceived
		{
			// Compare-and-swap subscription on headersReceivedHandler.
			add
			{
				OnHeadersReceivedHandler h = headersReceivedHandler;
				OnHeadersReceivedHandler n;
				do
				{
					n = h;
					OnHeadersReceivedHandler h2 = (OnHeadersReceivedHandler)Delegate.Combine(n, value);
					h = Interlocked.CompareExchange(ref headersReceivedHandler, h2, n);
				}
				while (h != n);
			}
			remove
			{
				OnHeadersReceivedHandler h = headersReceivedHandler;
				OnHeadersReceivedHandler n;
				do
				{
					n = h;
					OnHeadersReceivedHandler h2 = (OnHeadersReceivedHandler)Delegate.Remove(n, value);
					h = Interlocked.CompareExchange(ref headersReceivedHandler, h2, n);
				}
				while (h != n);
			}
		}
		#endregion

		#region FireHeadersReceived
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeadersReceived()
		{
			// Same dispatch and error routing as FireHeadersPrepared.
			if (headersReceivedHandler != null) {
				HttpclientHeadersReceivedEventArgs e = new HttpclientHeadersReceivedEventArgs();
				e.Charset = obj.IP();
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r;
							r=invoker.BeginInvoke(headersReceivedHandler, new object[] {
								this,
								e
							});
							while (!r.IsCompleted){
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					}
					else {
						headersReceivedHandler(this, e);
					}
				}
				catch (Exception ex_inner) {
					sbx220w.zi ex = new sbx220w.zi(ex_inner, -1, "An unhandled error occurred in the HeadersReceived event handler: " + ex_inner.Message);
					if (errorHandler != null) {
						HttpclientErrorEventArgs err = new HttpclientErrorEventArgs();
						err._ErrorCode = ex.p();
						err._Description = ex.W();
						errorHandler(this, err);
					}
					obj.f(ex);
				}
			}
		}
		#endregion

		#endregion

		#region OnNotification Event

		#region OnNotificationHandler Delegate
		/// <summary>
		/// Args carry an event id and its parameter string as passed in, with no parsing here.
		/// </summary>
		public delegate void OnNotificationHandler(object sender,HttpclientNotificationEventArgs e);

		[DescriptionAttribute("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification
		{
			// Compare-and-swap subscription on notificationHandler.
			add
			{
				OnNotificationHandler h = notificationHandler;
				OnNotificationHandler n;
				do
				{
					n = h;
					OnNotificationHandler h2 = (OnNotificationHandler)Delegate.Combine(n, value);
					h = Interlocked.CompareExchange(ref notificationHandler, h2, n);
				}
				while (h != n);
			}
			remove
			{
				OnNotificationHandler h = notificationHandler;
				OnNotificationHandler n;
				do
				{
					n = h;
					OnNotificationHandler h2 = (OnNotificationHandler)Delegate.Remove(n, value);
					h = Interlocked.CompareExchange(ref notificationHandler, h2, n);
				}
				while (h != n);
			}
		}
		#endregion

		#region FireNotification
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam)
		{
			// Both strings are stored unchanged; null values pass straight through to the handler.
			if (notificationHandler != null) {
				HttpclientNotificationEventArgs e = new HttpclientNotificationEventArgs();
				e.Charset = obj.IP();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r;
							r=invoker.BeginInvoke(notificationHandler, new object[] {
								this,
								e
							});
							while (!r.IsCompleted){
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					}
					else {
						notificationHandler(this, e);
					}
				}
				catch (Exception ex_inner) {
					sbx220w.zi ex = new sbx220w.zi(ex_inner, -1, "An unhandled error occurred in the Notification event handler: " + ex_inner.Message);
					if (errorHandler != null) {
						HttpclientErrorEventArgs err = new HttpclientErrorEventArgs();
						err._ErrorCode = ex.p();
						err._Description = ex.W();
						errorHandler(this, err);
					}
					obj.f(ex);
				}
			}
		}
		#endregion

		#endregion

		#region OnProgress Event

		#region OnProgressHandler Delegate
		/// <summary>
		/// Args carry the total and current counts as given, and a Cancel flag the handler may set.
		/// </summary>
		public delegate void OnProgressHandler(object sender,HttpclientProgressEventArgs e);

		[DescriptionAttribute("Fires periodically during the data transfer.")]
		public event OnProgressHandler OnProgress
		{
			// Compare-and-swap subscription on progressHandler.
			add
			{
				OnProgressHandler h = progressHandler;
				OnProgressHandler n;
				do
				{
					n = h;
					OnProgressHandler h2 = (OnProgressHandler)Delegate.Combine(n, value);
					h = Interlocked.CompareExchange(ref progressHandler, h2, n);
				}
				while (h != n);
			}
			remove
			{
				OnProgressHandler h = progressHandler;
				OnProgressHandler n;
				do
				{
					n = h;
					OnProgressHandler h2 = (OnProgressHandler)Delegate.Remove(n, value);
					h = Interlocked.CompareExchange(ref progressHandler, h2, n);
				}
				while (h != n);
			}
		}
		#endregion

		#region FireProgress
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(long total, long current, bool[] cancel)
		{
			// cancel must be non-null with at least one element. Its first element goes in as the
			// initial Cancel value and comes back out.
			if (progressHandler != null) {
				HttpclientProgressEventArgs e = new HttpclientProgressEventArgs();
				e.Charset = obj.IP();
				e._Total = total;
				e._Current = current;
				// Seeding with cancel[0] means a handler that does not touch Cancel leaves the
				// caller's flag unchanged.
				e._Cancel = cancel[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r;
							r = invoker.BeginInvoke(progressHandler, new object[] {
								this,
								e
							});
							while (!r.IsCompleted) {
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					} else {
						progressHandler(this, e);
					}
				} catch (Exception ex_inner) {
					sbx220w.zi ex = new sbx220w.zi(ex_inner, -1, "An unhandled error occurred in the Progress event handler: " + ex_inner.Message);
					if (errorHandler != null) {
						HttpclientErrorEventArgs err = new HttpclientErrorEventArgs();
						err._ErrorCode = ex.p();
						err._Description = ex.W();
						errorHandler(this, err);
					}
					obj.f(ex);
				}
				// Written back even if the handler threw. For example, a handler that set Cancel
				// to true and then failed still returns true to the caller.
				cancel[0] = e._Cancel;
			}
		}
		#endregion

		#endregion

		#region OnRedirection Event

		#region OnRedirectionHandler Delegate
		/// <summary>
		/// Args carry the old URL plus two editable values: the new URL and whether to follow it.
		/// </summary>
		public delegate void OnRedirectionHandler(object sender,HttpclientRedirectionEventArgs e);

		[DescriptionAttribute("Fires when the server suggests a redirect.")]
		public event OnRedirectionHandler OnRedirection
		{
			// Compare-and-swap subscription on redirectionHandler.
			add
			{
				OnRedirectionHandler h = redirectionHandler;
				OnRedirectionHandler n;
				do
				{
					n = h;
					OnRedirectionHandler h2 = (OnRedirectionHandler)Delegate.Combine(n, value);
					h = Interlocked.CompareExchange(ref redirectionHandler, h2, n);
				}
				while (h != n);
			}
			remove
			{
				OnRedirectionHandler h = redirectionHandler;
				OnRedirectionHandler n;
				do
				{
					n = h;
					OnRedirectionHandler h2 = (OnRedirectionHandler)Delegate.Remove(n, value);
					h = Interlocked.CompareExchange(ref redirectionHandler, h2, n);
				}
				while (h != n);
			}
		}
		#endregion

		#region FireRedirection
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRedirection(string oldURL, string[] newURL, bool[] allowRedirection)
		{
			// newURL and allowRedirection are one-element in/out slots. Both must be non-null with
			// at least one element.
			if (redirectionHandler != null) {
				HttpclientRedirectionEventArgs e = new HttpclientRedirectionEventArgs();
				e.Charset = obj.IP();
				e._OldURL = oldURL;
				// Both editable values are seeded from the caller, so an unsubscribed or passive
				// handler leaves the redirect decision as the caller proposed.
				e._NewURL = newURL[0];
				e._AllowRedirection = allowRedirection[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r;
							r = invoker.BeginInvoke(redirectionHandler, new object[] {
								this,
								e
							});
							while (!r.IsCompleted) {
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					} else {
						redirectionHandler(this, e);
					}
				} catch (Exception ex_inner) {
					sbx220w.zi ex = new sbx220w.zi(ex_inner, -1, "An unhandled error occurred in the Redirection event handler: " + ex_inner.Message);
					if (errorHandler != null) {
						HttpclientErrorEventArgs err = new HttpclientErrorEventArgs();
						err._ErrorCode = ex.p();
						err._Description = ex.W();
						errorHandler(this, err);
					}
					obj.f(ex);
				}
				// Both values are copied back after the catch, so they reflect the args state even
				// when the handler failed partway.
				newURL[0] = e._NewURL;
				allowRedirection[0] = e._AllowRedirection;
			}
		}
		#endregion

		#endregion

		#region OnTLSCertNeeded Event

		#region OnTLSCertNeededHandler Delegate
		/// <summary>
		/// Args carry the host and the CA names string from the request. Nothing is copied back in
		/// this method.
		/// </summary>
		public delegate void OnTLSCertNeededHandler(object sender,HttpclientTLSCertNeededEventArgs e);

		[DescriptionAttribute("Fires when a remote TLS party requests a client certificate.")]
		public event OnTLSCertNeededHandler OnTLSCertNeeded
		{
			// Compare-and-swap subscription on tlsCertNeededHandler.
			add
			{
				OnTLSCertNeededHandler h = tlsCertNeededHandler;
				OnTLSCertNeededHandler n;
				do
				{
					n = h;
					OnTLSCertNeededHandler h2 = (OnTLSCertNeededHandler)Delegate.Combine(n, value);
					h = Interlocked.CompareExchange(ref tlsCertNeededHandler, h2, n);
				}
				while (h != n);
			}
			remove
			{
				OnTLSCertNeededHandler h = tlsCertNeededHandler;
				OnTLSCertNeededHandler n;
				do
				{
					n = h;
					OnTLSCertNeededHandler h2 = (OnTLSCertNeededHandler)Delegate.Remove(n, value);
					h = Interlocked.CompareExchange(ref tlsCertNeededHandler, h2, n);
				}
				while (h != n);
			}
		}
		#endregion

		#region FireTLSCertNeeded
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(string host, string CANames)
		{
			// Standard dispatch. A client chain would have to be supplied by the handler through
			// properties such as ClientChain, not through these args.
			if (tlsCertNeededHandler != null) {
				HttpclientTLSCertNeededEventArgs e = new HttpclientTLSCertNeededEventArgs();
				e.Charset = obj.IP();
				e._Host = host;
				e._CANames = CANames;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r;
							r=invoker.BeginInvoke(tlsCertNeededHandler, new object[] {
								this,
								e
							});
							while (!r.IsCompleted){
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					}
					else {
						tlsCertNeededHandler(this, e);
					}
				}
				catch (Exception ex_inner) {
					sbx220w.zi ex = new sbx220w.zi(ex_inner, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex_inner.Message);
					if (errorHandler != null) {
						HttpclientErrorEventArgs err = new HttpclientErrorEventArgs();
						err._ErrorCode = ex.p();
						err._Description = ex.W();
						errorHandler(this, err);
					}
					obj.f(ex);
				}
			}
		}
		#endregion

		#endregion

		#region OnTLSCertValidate Event

		#region OnTLSCertValidateHandler Delegate
		/// <summary>
		/// Args carry the server host and IP plus an Accept flag the handler may change.
		/// </summary>
		public delegate void OnTLSCertValidateHandler(object sender,HttpclientTLSCertValidateEventArgs e);

		[DescriptionAttribute("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate
		{
			// Compare-and-swap subscription on tlsCertValidateHandler.
			add
			{
				OnTLSCertValidateHandler h = tlsCertValidateHandler;
				OnTLSCertValidateHandler n;
				do
				{
					n = h;
					OnTLSCertValidateHandler h2 = (OnTLSCertValidateHandler)Delegate.Combine(n, value);
					h = Interlocked.CompareExchange(ref tlsCertValidateHandler, h2, n);
				}
				while (h != n);
			}
			remove
			{
				OnTLSCertValidateHandler h = tlsCertValidateHandler;
				OnTLSCertValidateHandler n;
				do
				{
					n = h;
					OnTLSCertValidateHandler h2 = (OnTLSCertValidateHandler)Delegate.Remove(n, value);
					h = Interlocked.CompareExchange(ref tlsCertValidateHandler, h2, n);
				}
				while (h != n);
			}
		}
		#endregion

		#region FireTLSCertValidate
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept)
		{
			// accept must be non-null with at least one element. With no subscribers, accept[0] is
			// left exactly as the caller set it.
			if (tlsCertValidateHandler != null) {
				HttpclientTLSCertValidateEventArgs e = new HttpclientTLSCertValidateEventArgs();
				e.Charset = obj.IP();
				e._ServerHost = serverHost;
				e._ServerIP = serverIP;
				// The handler sees the caller's current verdict as the starting value of Accept.
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r;
							r = invoker.BeginInvoke(tlsCertValidateHandler, new object[] {
								this,
								e
							});
							while (!r.IsCompleted) {
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					} else {
						tlsCertValidateHandler(this, e);
					}
				} catch (Exception ex_inner) {
					sbx220w.zi ex = new sbx220w.zi(ex_inner, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex_inner.Message);
					if (errorHandler != null) {
						HttpclientErrorEventArgs err = new HttpclientErrorEventArgs();
						err._ErrorCode = ex.p();
						err._Description = ex.W();
						errorHandler(this, err);
					}
					obj.f(ex);
				}
				// The final Accept value goes back to the caller, including after a handler
				// failure.
				accept[0] = e._Accept;
			}
		}
		#endregion

		#endregion

		#region OnTLSEstablished Event

		#region OnTLSEstablishedHandler Delegate
		/// <summary>
		/// Args carry the negotiated host, version, ciphersuite and connection id, plus an Abort
		/// flag.
		/// </summary>
		public delegate void OnTLSEstablishedHandler(object sender,HttpclientTLSEstablishedEventArgs e);

		[DescriptionAttribute("Fires when a TLS handshake with Host successfully completes.")]
		public event OnTLSEstablishedHandler OnTLSEstablished
		{
			// Compare-and-swap subscription on tlsEstablishedHandler.
			add
			{
				OnTLSEstablishedHandler h = tlsEstablishedHandler;
				OnTLSEstablishedHandler n;
				do
				{
					n = h;
					OnTLSEstablishedHandler h2 = (OnTLSEstablishedHandler)Delegate.Combine(n, value);
					h = Interlocked.CompareExchange(ref tlsEstablishedHandler, h2, n);
				}
				while (h != n);
			}
			remove
			{
				OnTLSEstablishedHandler h = tlsEstablishedHandler;
				OnTLSEstablishedHandler n;
				do
				{
					n = h;
					OnTLSEstablishedHandler h2 = (OnTLSEstablishedHandler)Delegate.Remove(n, value);
					h = Interlocked.CompareExchange(ref tlsEstablishedHandler, h2, n);
				}
				while (h != n);
			}
		}
		#endregion

		#region FireTLSEstablished
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
		{
			// abort must be non-null with at least one element and is used as an in/out flag.
			if (tlsEstablishedHandler != null) {
				HttpclientTLSEstablishedEventArgs e = new HttpclientTLSEstablishedEventArgs();
				e.Charset = obj.IP();
				e._Host = host;
				e._Version = version;
				e._Ciphersuite = ciphersuite;
				// The connectionId array is assigned as is, without the Clone that the DynamicData
				// setter uses.
				e._ConnectionId = connectionId;
				e._Abort = abort[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r;
							r = invoker.BeginInvoke(tlsEstablishedHandler, new object[] {
								this,
								e
							});
							while (!r.IsCompleted) {
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					} else {
						tlsEstablishedHandler(this, e);
					}
				} catch (Exception ex_inner) {
					sbx220w.zi ex = new sbx220w.zi(ex_inner, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex_inner.Message);
					if (errorHandler != null) {
						HttpclientErrorEventArgs err = new HttpclientErrorEventArgs();
						err._ErrorCode = ex.p();
						err._Description = ex.W();
						errorHandler(this, err);
					}
					obj.f(ex);
				}
				// The handler's Abort value is returned through abort[0], even when the handler
				// threw.
				abort[0] = e._Abort;
			}
		}
		#endregion

		#endregion

		#region OnTLSHandshake Event

		#region OnTLSHandshakeHandler Delegate
		/// <summary>
		/// Args carry the host and an Abort flag, seeded from and returned through abort[0].
		/// </summary>
		public delegate void OnTLSHandshakeHandler(object sender,HttpclientTLSHandshakeEventArgs e);

		[DescriptionAttribute("Fires when a new TLS handshake is initiated, before the handshake commences.")]
		public event OnTLSHandshakeHandler OnTLSHandshake
		{
			// Compare-and-swap subscription on tlsHandshakeHandler.
			add
			{
				OnTLSHandshakeHandler h = tlsHandshakeHandler;
				OnTLSHandshakeHandler n;
				do
				{
					n = h;
					OnTLSHandshakeHandler h2 = (OnTLSHandshakeHandler)Delegate.Combine(n, value);
					h = Interlocked.CompareExchange(ref tlsHandshakeHandler, h2, n);
				}
				while (h != n);
			}
			remove
			{
				OnTLSHandshakeHandler h = tlsHandshakeHandler;
				OnTLSHandshakeHandler n;
				do
				{
					n = h;
					OnTLSHandshakeHandler h2 = (OnTLSHandshakeHandler)Delegate.Remove(n, value);
					h = Interlocked.CompareExchange(ref tlsHandshakeHandler, h2, n);
				}
				while (h != n);
			}
		}
		#endregion

		#region FireTLSHandshake
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(string host, bool[] abort)
		{
			// Same in/out handling as FireTLSEstablished, with only the host as input.
			if (tlsHandshakeHandler != null) {
				HttpclientTLSHandshakeEventArgs e = new HttpclientTLSHandshakeEventArgs();
				e.Charset = obj.IP();
				e._Host = host;
				e._Abort = abort[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r;
							r = invoker.BeginInvoke(tlsHandshakeHandler, new object[] {
								this,
								e
							});
							while (!r.IsCompleted) {
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					} else {
						tlsHandshakeHandler(this, e);
					}
				} catch (Exception ex_inner) {
					sbx220w.zi ex = new sbx220w.zi(ex_inner, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex_inner.Message);
					if (errorHandler != null) {
						HttpclientErrorEventArgs err = new HttpclientErrorEventArgs();
						err._ErrorCode = ex.p();
						err._Description = ex.W();
						errorHandler(this, err);
					}
					obj.f(ex);
				}
				// Copied back after the catch, so the caller always receives the args' final Abort
				// value.
				abort[0] = e._Abort;
			}
		}
		#endregion

		#endregion

		#region OnTLSPSK Event

		#region OnTLSPSKHandler Delegate
		/// <summary>
		/// Args carry the host and the hint string, and nothing is copied back.
		/// </summary>
		public delegate void OnTLSPSKHandler(object sender,HttpclientTLSPSKEventArgs e);

		[DescriptionAttribute("Notifies the application about the PSK key exchange.")]
		public event OnTLSPSKHandler OnTLSPSK
		{
			// Compare-and-swap subscription on tlsPSKHandler.
			add
			{
				OnTLSPSKHandler h = tlsPSKHandler;
				OnTLSPSKHandler n;
				do
				{
					n = h;
					OnTLSPSKHandler h2 = (OnTLSPSKHandler)Delegate.Combine(n, value);
					h = Interlocked.CompareExchange(ref tlsPSKHandler, h2, n);
				}
				while (h != n);
			}
			remove
			{
				OnTLSPSKHandler h = tlsPSKHandler;
				OnTLSPSKHandler n;
				do
				{
					n = h;
					OnTLSPSKHandler h2 = (OnTLSPSKHandler)Delegate.Remove(n, value);
					h = Interlocked.CompareExchange(ref tlsPSKHandler, h2, n);
				}
				while (h != n);
			}
		}
		#endregion

		#region FireTLSPSK
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSPSK(string host, string hint)
		{
			// Standard dispatch with host and hint placed in the args.
			if (tlsPSKHandler != null) {
				HttpclientTLSPSKEventArgs e = new HttpclientTLSPSKEventArgs();
				e.Charset = obj.IP();
				e._Host = host;
				e._Hint = hint;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r;
							r=invoker.BeginInvoke(tlsPSKHandler, new object[] {
								this,
								e
							});
							while (!r.IsCompleted){
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					}
					else {
						tlsPSKHandler(this, e);
					}
				}
				catch (Exception ex_inner) {
					sbx220w.zi ex = new sbx220w.zi(ex_inner, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex_inner.Message);
					if (errorHandler != null) {
						HttpclientErrorEventArgs err = new HttpclientErrorEventArgs();
						err._ErrorCode = ex.p();
						err._Description = ex.W();
						errorHandler(this, err);
					}
					obj.f(ex);
				}
			}
		}
		#endregion

		#endregion

		#region OnTLSShutdown Event

		#region OnTLSShutdownHandler Delegate
		/// <summary>
		/// Args carry only the host whose connection is closing.
		/// </summary>
		public delegate void OnTLSShutdownHandler(object sender,HttpclientTLSShutdownEventArgs e);

		[DescriptionAttribute("Reports the graceful closure of a TLS connection.")]
		public event OnTLSShutdownHandler OnTLSShutdown
		{
			// Compare-and-swap subscription on tlsShutdownHandler, the class's DefaultEvent.
			add
			{
				OnTLSShutdownHandler h = tlsShutdownHandler;
				OnTLSShutdownHandler n;
				do
				{
					n = h;
					OnTLSShutdownHandler h2 = (OnTLSShutdownHandler)Delegate.Combine(n, value);
					h = Interlocked.CompareExchange(ref tlsShutdownHandler, h2, n);
				}
				while (h != n);
			}
			remove
			{
				OnTLSShutdownHandler h = tlsShutdownHandler;
				OnTLSShutdownHandler n;
				do
				{
					n = h;
					OnTLSShutdownHandler h2 = (OnTLSShutdownHandler)Delegate.Remove(n, value);
					h = Interlocked.CompareExchange(ref tlsShutdownHandler, h2, n);
				}
				while (h != n);
			}
		}
		#endregion

		#region FireTLSShutdown
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(string host)
		{
			// Standard dispatch. Like the others, a throwing handler is reported to OnError and
			// obj.f instead of propagating.
			if (tlsShutdownHandler != null) {
				HttpclientTLSShutdownEventArgs e = new HttpclientTLSShutdownEventArgs();
				e.Charset = obj.IP();
				e._Host = host;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult r;
							r=invoker.BeginInvoke(tlsShutdownHandler, new object[] {
								this,
								e
							});
							while (!r.IsCompleted){
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					}
					else {
						tlsShutdownHandler(this, e);
					}
				}
				catch (Exception ex_inner) {
					sbx220w.zi ex = new sbx220w.zi(ex_inner, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex_inner.Message);
					if (errorHandler != null) {
						HttpclientErrorEventArgs err = new HttpclientErrorEventArgs();
						err._ErrorCode = ex.p();
						err._Description = ex.W();
						errorHandler(this, err);
					}
					obj.f(ex);
				}
			}
		}
		#endregion

		#endregion

		#region InvokeThrough Property

		/// <summary>
		/// Setting a control makes the Fire methods marshal handlers onto that control's thread
		/// whenever they are called from another thread. Setting null returns to inline calls.
		/// </summary>
		[DefaultValueAttribute((string)null)]
		[BrowsableAttribute(true)]
		[DescriptionAttribute("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Windows.Forms.Control InvokeThrough
		{
			get {
				return invoker;
			}
			set {
				invoker = value;
			}
		}
		#endregion

		#region SyncRoot

		/// <summary>
		/// Reads and writes go through the engine's zp view with O() and a(value). This component
		/// keeps no copy of the value itself.
		/// </summary>
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DescriptionAttribute("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			get {
				return ((sbx220w.zp)obj).O();
			}
			set {
				((sbx220w.zp)obj).a(value);
			}
		}
		#endregion

		#endregion

		#region BlockedCertificates Property

		/// <summary>
		/// Each read wraps the engine's list in a new CertificateList, so two reads return
		/// different wrapper objects. Assigning null passes null to the engine.
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DescriptionAttribute("The certificates that must be rejected as trust anchors.")]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList BlockedCertificates
		{
			get {
				try {
					// Read through the QOT view of obj, while the setter calls QG on obj directly.
					sbx220w.QnT c = ((sbx220w.QOT) obj).J();
					return (c != null) ? new CertificateList(c, false, 0) : null;
				} catch (sbx220w.zi _ex) {
					// Engine failures surface as the general SecureBlackboxException here. The
					// scalar properties and methods use SecureBlackboxHttpclientException.
					throw new SecureBlackboxException(_ex);
				}
			}
			set {
				try {
					obj.QG((value != null) ? (sbx220w.QnT) value.GetUnderlyingObject() : null);
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
		}
		#endregion

		#region ClientChain Property

		/// <summary>
		/// Same wrapper pattern as BlockedCertificates, using p() to read and Qf to write.
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DescriptionAttribute("The TLS client certificate chain.")]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList ClientChain
		{
			get {
				try {
					sbx220w.QnT c = obj.p();
					return (c != null) ? new CertificateList(c, false, 0) : null;
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
			set {
				try {
					// The setter forwards value.GetUnderlyingObject(), not the wrapper itself.
					obj.Qf((value != null) ? (sbx220w.QnT) value.GetUnderlyingObject() : null);
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
		}
		#endregion

		#region ConnectionInfo Property

		/// <summary>
		/// Read-only snapshot. A new ConnectionInfo wrapper is created on every read, or null is
		/// returned if the engine has none.
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DescriptionAttribute("Returns the details of the underlying network connection.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnlyAttribute(true)]
		[BrowsableAttribute(false)]
		public ConnectionInfo ConnectionInfo
		{
			get {
				try {
					sbx220w.QQr c = obj.Qy();
					return (c != null) ? new ConnectionInfo(c) : null;
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
		}

		/// <summary>
		/// The designer looks for ShouldSerialize followed by the property name. Returning false
		/// keeps the property out of generated initialization code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeConnectionInfo() { return false; }
		#endregion

		#region ExternalCrypto Property

		/// <summary>
		/// Marked for content serialization, but ShouldSerializeExternalCrypto returning false
		/// keeps it out of generated code anyway.
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DescriptionAttribute("Provides access to external signing and DC parameters.")]
		[ReadOnlyAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[BrowsableAttribute(true)]
		public ExternalCrypto ExternalCrypto
		{
			get {
				try {
					sbx220w.QOQ c = obj.QQ();
					return (c != null) ? new ExternalCrypto(c) : null;
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() { return false; }
		#endregion

		#region KnownCertificates Property

		/// <summary>
		/// Same wrapper pattern, using K() to read and QO to write.
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DescriptionAttribute("Additional certificates for chain validation.")]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList KnownCertificates
		{
			get {
				try {
					sbx220w.QnT c = obj.K();
					return (c != null) ? new CertificateList(c, false, 0) : null;
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
			set {
				try {
					obj.QO((value != null) ? (sbx220w.QnT) value.GetUnderlyingObject() : null);
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
		}
		#endregion

		#region KnownCRLs Property

		/// <summary>
		/// Same pattern with CRLList, using a() to read and Qw to write.
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DescriptionAttribute("Additional CRLs for chain validation.")]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CRLList KnownCRLs
		{
			get {
				try {
					sbx220w.Qnv c = obj.a();
					return (c != null) ? new CRLList(c, false, 0) : null;
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
			set {
				try {
					obj.Qw((value != null) ? (sbx220w.Qnv) value.GetUnderlyingObject() : null);
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
		}
		#endregion

		#region KnownOCSPs Property

		/// <summary>
		/// Read through the QOT view like BlockedCertificates, written with Qr on obj directly.
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DescriptionAttribute("Additional OCSP responses for chain validation.")]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public OCSPResponseList KnownOCSPs
		{
			get {
				try {
					sbx220w.QnH c = ((sbx220w.QOT) obj).H();
					return (c != null) ? new OCSPResponseList(c, false, 0) : null;
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
			set {
				try {
					obj.Qr((value != null) ? (sbx220w.QnH) value.GetUnderlyingObject() : null);
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
		}
		#endregion

		#region Proxy Property

		/// <summary>
		/// Getter only. Settings are changed through the returned ProxySettings wrapper, which is
		/// recreated on each read.
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DescriptionAttribute("The proxy server settings.")]
		[ReadOnlyAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[BrowsableAttribute(true)]
		public ProxySettings Proxy
		{
			get {
				try {
					sbx220w.Dv c = obj.b();
					return (c != null) ? new ProxySettings(c) : null;
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() { return false; }
		#endregion

		#region RequestHeaders Property

		/// <summary>
		/// No setter, so headers can only be worked with through the returned list, which is
		/// freshly wrapped on every read.
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DescriptionAttribute("Contains HTTP request headers.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[BrowsableAttribute(false)]
		public StringNameValuePairList RequestHeaders
		{
			get {
				try {
					sbx220w.Qyi c = obj.d();
					return (c != null) ? new StringNameValuePairList(c, false, 0) : null;
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
		}
		#endregion

		#region RequestParameters Property

		/// <summary>
		/// The setter passes value.Unwrap() rather than GetUnderlyingObject(), and null is
		/// forwarded as null.
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DescriptionAttribute("Provides access to common HTTP request properties.")]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public HTTPRequestParameters RequestParameters
		{
			get {
				try {
					sbx220w.ET c = obj.yT();
					return (c != null) ? new HTTPRequestParameters(c) : null;
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
			set {
				try {
					obj.K((value != null) ? value.Unwrap() : null);
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
		}

		/// <summary>
		/// Serialized only when the getter yields a wrapper. Because this calls the getter, an
		/// engine error there surfaces during designer serialization.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRequestParameters() { return (RequestParameters != null); }
		#endregion

		#region ResponseHeaders Property

		/// <summary>
		/// Wraps with true as the second argument, where the request-side lists pass false.
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DescriptionAttribute("Contains the HTTP server's response headers.")]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public StringNameValuePairList ResponseHeaders
		{
			get {
				try {
					sbx220w.Qyi c = obj.g();
					return (c != null) ? new StringNameValuePairList(c, true, 0) : null;
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
		}
		#endregion

		#region ResponseParameters Property

		/// <summary>
		/// Read-only. A new HTTPResponseParameters wrapper is created on each read, and it is never
		/// serialized.
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DescriptionAttribute("Contains the HTTP server's response parameters.")]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnlyAttribute(true)]
		public HTTPResponseParameters ResponseParameters
		{
			get {
				try {
					sbx220w.Ev c = obj.yy();
					return (c != null) ? new HTTPResponseParameters(c) : null;
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeResponseParameters() { return false; }
		#endregion

		#region ServerChain Property

		/// <summary>
		/// Like ResponseHeaders, this list is wrapped with true as the second argument and has no
		/// setter.
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DescriptionAttribute("The TLS server's certificate chain.")]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public CertificateList ServerChain
		{
			get {
				try {
					sbx220w.QnT c = obj.E();
					return (c != null) ? new CertificateList(c, true, 0) : null;
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
		}
		#endregion

		#region SocketSettings Property

		/// <summary>
		/// Getter only. Changes go through the returned SocketSettings wrapper.
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DescriptionAttribute("Manages network connection settings.")]
		[ReadOnlyAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[BrowsableAttribute(true)]
		public SocketSettings SocketSettings
		{
			get {
				try {
					sbx220w.Db c = obj.i();
					return (c != null) ? new SocketSettings(c) : null;
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() { return false; }
		#endregion

		#region TLSSettings Property

		/// <summary>
		/// Getter only. Changes go through the returned TLSSettings wrapper, which is excluded from
		/// designer serialization.
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DescriptionAttribute("Manages TLS layer settings.")]
		[BrowsableAttribute(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnlyAttribute(true)]
		public TLSSettings TLSSettings
		{
			get {
				try {
					sbx220w.zQ c = obj.x();
					return (c != null) ? new TLSSettings(c) : null;
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() { return false; }
		#endregion

		#region TrustedCertificates Property

		/// <summary>
		/// Same wrapper pattern, using U() to read and Qn to write.
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DescriptionAttribute("A list of trusted certificates for chain validation.")]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList TrustedCertificates
		{
			get {
				try {
					sbx220w.QnT c = obj.U();
					return (c != null) ? new CertificateList(c, false, 0) : null;
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
			set {
				try {
					obj.Qn((value != null) ? (sbx220w.QnT) value.GetUnderlyingObject() : null);
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
		}
		#endregion

		#region CustomRequest Property

		/// <summary>
		/// Forwarded to the engine as is. An empty string matches the DefaultValue.
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DefaultValueAttribute("")]
		[DescriptionAttribute("Specifies a custom request verb.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[BrowsableAttribute(false)]
		public string CustomRequest
		{
			get {
				try {
					return obj.M();
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
			set {
				try {
					obj.Y(value);
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
		}
		#endregion

		#region DynamicData Property

		/// <summary>
		/// The setter stores a clone, so later changes to the caller's array do not reach the
		/// engine. Null is forwarded as null.
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DescriptionAttribute("Takes a piece of data to be sent to the server within a dynamic POST or PUT request.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[BrowsableAttribute(false)]
		public byte[] DynamicData
		{
			get {
				try {
					return obj.f();
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
			set {
				try {
					obj.O((value != null) ? (byte[]) value.Clone() : null);
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
		}
		#endregion

		#region FIPSMode Property

		/// <summary>
		/// Uses the same zp.d setter the constructor calls with false, so a new instance starts
		/// with FIPSMode off.
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DefaultValueAttribute(false)]
		[DescriptionAttribute("Reserved.")]
		[BrowsableAttribute(true)]
		public bool FIPSMode
		{
			get {
				try {
					return ((sbx220w.zp) obj).d();
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
			set {
				try {
					((sbx220w.zp) obj).d(value);
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
		}
		#endregion

		#region KeepAlivePolicy Property

		/// <summary>
		/// Both directions are plain casts between the enum and an int, so an undefined number
		/// converts without any range check.
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DescriptionAttribute("Defines the keep-alive handling policy.")]
		[DefaultValueAttribute(HttpclientKeepAlivePolicies.ckapStandardDefined)]
		[BrowsableAttribute(true)]
		public HttpclientKeepAlivePolicies KeepAlivePolicy
		{
			get {
				try {
					return (HttpclientKeepAlivePolicies)obj.yM();
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
			set {
				try {
					obj.d((int) value);
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
		}
		#endregion

		#region OutputBytes Property

		/// <summary>
		/// Read-only. The array comes straight from obj.Q() without the cloning the DynamicData
		/// setter uses.
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DescriptionAttribute("Contains the response content.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[BrowsableAttribute(false)]
		[ReadOnlyAttribute(true)]
		public byte[] OutputBytes
		{
			get {
				try {
					return obj.Q();
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
		}
		#endregion

		#region OutputString Property

		/// <summary>
		/// Read-only text form of the response content, returned from obj.l().
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DefaultValueAttribute("")]
		[DescriptionAttribute("Contains the response content.")]
		[ReadOnlyAttribute(true)]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OutputString
		{
			get {
				try {
					return obj.l();
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
		}
		#endregion

		#region ReasonPhrase Property

		[CategoryAttribute("HTTPClient")]
		[DefaultValueAttribute("")]
		[DescriptionAttribute("Contains the Reason Phrase element of the server's response.")]
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnlyAttribute(true)]
		public string ReasonPhrase
		{
			get {
				try {
					return obj.J();
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
		}
		#endregion

		#region StatusCode Property

		/// <summary>
		/// Read-only, returned from obj.H(). DefaultValue 0 matches a component that has received
		/// no response.
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DefaultValueAttribute(0)]
		[DescriptionAttribute("Contains the Status Code element of the server's response.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[BrowsableAttribute(false)]
		[ReadOnlyAttribute(true)]
		public int StatusCode
		{
			get {
				try {
					return obj.H();
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
		}
		#endregion

		#region UseDigestAuth Property

		/// <summary>
		/// Forwarded to obj.J(bool); the constructor has already called this with false.
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DefaultValueAttribute(false)]
		[DescriptionAttribute("Enables or disables the HTTP Digest authentication.")]
		[BrowsableAttribute(true)]
		public bool UseDigestAuth
		{
			get {
				try {
					return obj.W();
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
			set {
				try {
					obj.J(value);
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
		}
		#endregion

		#region UseKerberosAuth Property

		/// <summary>
		/// Forwarded to obj.PA, which the constructor calls with false.
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DefaultValueAttribute(false)]
		[DescriptionAttribute("Enables Kerberos authentication mechanism.")]
		[BrowsableAttribute(true)]
		public bool UseKerberosAuth
		{
			get {
				try {
					return obj.yV();
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
			set {
				try {
					obj.PA(value);
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
		}
		#endregion

		#region UseNTLMAuth Property

		/// <summary>
		/// Forwarded to obj.U(bool). The overload taking a string is what Delete uses.
		/// </summary>
		[CategoryAttribute("HTTPClient")]
		[DefaultValueAttribute(false)]
		[DescriptionAttribute("Enables or disables NTLM authentication.")]
		[BrowsableAttribute(true)]
		public bool UseNTLMAuth
		{
			get {
				try {
					return obj.R();
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
			set {
				try {
					obj.U(value);
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxHttpclientException(_ex);
				}
			}
		}
		#endregion


		#region Methods

		/// <summary>
		/// The license step comes first, even for the NodeID query. It passes the cached key, which
		/// may be null, and then marks licensing done.
		/// </summary>
		public string Config(string configurationString) {
            if (!rtk_pass) {
                sbx220w.f.L(601, typeof(Httpclient), this.rtk);
                rtk_pass = true;
            }
            // An ordinal, case-sensitive match. Only the exact string NodeID is answered by
            // sbx220w.r.A() without consulting the engine.
            if (configurationString == "NodeID")
                return sbx220w.r.A();
			try {
				// Any other configuration string goes to the engine through its zp view. Only zi
				// exceptions are translated; others propagate unchanged.
				return ((sbx220w.zp) obj).S(configurationString);
			} catch (sbx220w.zi _ex) {
				throw new SecureBlackboxHttpclientException(_ex);
			}
		}

		/// <summary>
		/// Like every request method below, it runs the one-time licensing call if the constructor
		/// left rtk_pass false, then forwards to one engine method.
		/// </summary>
		public void Delete(string url)
		{
			if (!rtk_pass) {
				sbx220w.f.L(601, typeof(Httpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				obj.U(url);
			} catch (sbx220w.zi _ex) {
				throw new SecureBlackboxHttpclientException(_ex);
			}
		}

		/// <summary>
		/// Returns whatever string obj.kA produces for the action id and its parameter string.
		/// </summary>
		public string DoAction(string actionID, string actionParams)
		{
			if (!rtk_pass) {
				sbx220w.f.L(601, typeof(Httpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				return obj.kA(actionID, actionParams);
			} catch (sbx220w.zi _ex) {
				throw new SecureBlackboxHttpclientException(_ex);
			}
		}

		/// <summary>
		/// Forwards to obj.d(string), a different overload from the d(int) used by KeepAlivePolicy.
		/// </summary>
		public void Get(string url)
		{
			if (!rtk_pass) {
				sbx220w.f.L(601, typeof(Httpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				obj.d(url);
			} catch (sbx220w.zi _ex) {
				throw new SecureBlackboxHttpclientException(_ex);
			}
		}

		/// <summary>
		/// Returns the response body directly from obj.x(url).
		/// </summary>
		public byte[] GetBytes(string url)
		{
			if (!rtk_pass) {
				sbx220w.f.L(601, typeof(Httpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				return obj.x(url);
			} catch (sbx220w.zi _ex) {
				throw new SecureBlackboxHttpclientException(_ex);
			}
		}

		/// <summary>
		/// Hands both the URL and the target file name to obj.M.
		/// </summary>
		public void GetFile(string url, string filename)
		{
			if (!rtk_pass) {
				sbx220w.f.L(601, typeof(Httpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				obj.M(url, filename);
			} catch (sbx220w.zi _ex) {
				throw new SecureBlackboxHttpclientException(_ex);
			}
		}

		/// <summary>
		/// The caller owns outputStream; this method only passes it through to obj.V.
		/// </summary>
		public void GetStream(string url, System.IO.Stream outputStream)
		{
			if (!rtk_pass) {
				sbx220w.f.L(601, typeof(Httpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				obj.V(url, outputStream);
			} catch (sbx220w.zi _ex) {
				throw new SecureBlackboxHttpclientException(_ex);
			}
		}

		/// <summary>
		/// Forwarded to obj.C(url).
		/// </summary>
		public void Head(string url)
		{
			if (!rtk_pass) {
				sbx220w.f.L(601, typeof(Httpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				obj.C(url);
			} catch (sbx220w.zi _ex) {
				throw new SecureBlackboxHttpclientException(_ex);
			}
		}

		/// <summary>
		/// Forwarded to obj.J(string), distinct from the J(bool) and J(string, byte[]) overloads.
		/// </summary>
		public void Options(string url)
		{
			if (!rtk_pass) {
				sbx220w.f.L(601, typeof(Httpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				obj.J(url);
			} catch (sbx220w.zi _ex) {
				throw new SecureBlackboxHttpclientException(_ex);
			}
		}

		/// <summary>
		/// Sends string content through obj.d(url, content). PostBytes is the byte-array variant.
		/// </summary>
		public void Post(string url, string content)
		{
			if (!rtk_pass) {
				sbx220w.f.L(601, typeof(Httpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				obj.d(url, content);
			} catch (sbx220w.zi _ex) {
				throw new SecureBlackboxHttpclientException(_ex);
			}
		}

		/// <summary>
		/// The byte array is passed through without the cloning DynamicData applies.
		/// </summary>
		public void PostBytes(string url, byte[] contentBytes)
		{
			if (!rtk_pass) {
				sbx220w.f.L(601, typeof(Httpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				obj.g(url, contentBytes);
			} catch (sbx220w.zi _ex) {
				throw new SecureBlackboxHttpclientException(_ex);
			}
		}

		/// <summary>
		/// Hands the URL and file name to obj.yT, a different overload from the one
		/// RequestParameters reads.
		/// </summary>
		public void PostFile(string url, string filename)
		{
			if (!rtk_pass) {
				sbx220w.f.L(601, typeof(Httpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				obj.yT(url, filename);
			} catch (sbx220w.zi _ex) {
				throw new SecureBlackboxHttpclientException(_ex);
			}
		}

		/// <summary>
		/// The caller owns inputStream; it is passed through to obj.yy.
		/// </summary>
		public void PostStream(string url, System.IO.Stream inputStream)
		{
			if (!rtk_pass) {
				sbx220w.f.L(601, typeof(Httpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				obj.yy(url, inputStream);
			} catch (sbx220w.zi _ex) {
				throw new SecureBlackboxHttpclientException(_ex);
			}
		}

		/// <summary>
		/// All five form arguments reach obj.y unchanged, with no validation or defaults applied
		/// here.
		/// </summary>
		public void PostWebForm(string url, string fields, string fileField, string fileName, string contentType)
		{
			if (!rtk_pass) {
				sbx220w.f.L(601, typeof(Httpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				obj.y(url, fields, fileField, fileName, contentType);
			} catch (sbx220w.zi _ex) {
				throw new SecureBlackboxHttpclientException(_ex);
			}
		}

		/// <summary>
		/// String-content PUT through obj.H(url, content), a different overload from the one
		/// StatusCode reads.
		/// </summary>
		public void Put(string url, string content)
		{
			if (!rtk_pass) {
				sbx220w.f.L(601, typeof(Httpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				obj.H(url, content);
			} catch (sbx220w.zi _ex) {
				throw new SecureBlackboxHttpclientException(_ex);
			}
		}

		/// <summary>
		/// Byte-array PUT through obj.J(url, contentBytes); the array is not copied here.
		/// </summary>
		public void PutBytes(string url, byte[] contentBytes)
		{
			if (!rtk_pass) {
				sbx220w.f.L(601, typeof(Httpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				obj.J(url, contentBytes);
			} catch (sbx220w.zi _ex) {
				throw new SecureBlackboxHttpclientException(_ex);
			}
		}

		/// <summary>
		/// Hands the URL and file name to obj.R, a two-argument overload distinct from
		/// UseNTLMAuth's getter.
		/// </summary>
		public void PutFile(string url, string filename)
		{
			if (!rtk_pass) {
				sbx220w.f.L(601, typeof(Httpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				obj.R(url, filename);
			} catch (sbx220w.zi _ex) {
				throw new SecureBlackboxHttpclientException(_ex);
			}
		}

		/// <summary>
		/// Stream-based PUT. The caller keeps ownership of inputStream.
		/// </summary>
		public void PutStream(string url, System.IO.Stream inputStream)
		{
			if (!rtk_pass) {
				sbx220w.f.L(601, typeof(Httpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				obj.W(url, inputStream);
			} catch (sbx220w.zi _ex) {
				throw new SecureBlackboxHttpclientException(_ex);
			}
		}

		/// <summary>
		/// The last request method. It follows the same license-then-forward pattern, calling
		/// obj.b(url), a different overload from the one Proxy reads.
		/// </summary>
		public void Trace(string url)
		{
			if (!rtk_pass) {
				sbx220w.f.L(601, typeof(Httpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				obj.b(url);
			} catch (sbx220w.zi _ex) {
				throw new SecureBlackboxHttpclientException(_ex);
			}
		}
		#endregion
	}
}
