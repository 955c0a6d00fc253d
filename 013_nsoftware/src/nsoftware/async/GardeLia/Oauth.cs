/*
 * Wraps an OAuthAuthorizer engine in a designer-friendly component that forwards properties,
 * events and asynchronous methods to it. The constructor creates the engine around a shared sync
 * object, pushes starting values into it, and then runs one of four license paths. Property
 * accessors call the matching engine getter or setter and rethrow any EngineException as
 * GardeLiaOauthException. The engine reports activity through the public Fire* methods, which fill
 * event args and run subscribers either on the calling thread or through the InvokeThrough
 * context, sending handler failures to the Error event and back to the engine. Each async method
 * holds its own one-slot semaphore, lends its cancellation token to the engine for the duration of
 * the call, and Dispose tears down the license, the engine and every semaphore.
 */
namespace nsoftware.@async.GardeLia {
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Threading;
using System.Threading.Tasks;

using FtpClient;

	/// <summary>	
	/// The Oauth component implements the client side of the OAuth authorization spec as described in RFC 6749.
	/// 
	/// <para>The <b>GrantType</b> property is used to specify the grant or flow to be used.
	/// A couple of different <b>ClientProfiles</b> are available so that the component can appropriately handle both non-secure (for 
	/// browser-base and mobile applications) and secure (traditional web server applications that can keep their secrets) scenarios.
	/// </para>
	/// 
	/// <para>Typically, in the first step, the application requests the component to obtain an OAuth Authorization Code by calling
	/// the GetAuthorization method. Upon authentication and authorization, the browser is redirected to the configured <b>ReturnURL</b>
	/// and the Authorization Code is stored in the <b>AuthorizationCode</b> property.
	/// </para>
	/// </summary>
	[LicenseProvider(typeof(OauthExtraValues))]
	[DefaultEvent("OnTransfer")]
	public class Oauth : System.ComponentModel.Component, IOauthEvents, ISslEvents {
	/// <summary>
	/// Static, so one instance is shared by every Oauth object; the constructor passes this same
	/// object to both LicenseManager.LockContext and LicenseManager.UnlockContext, and the two
	/// calls must receive the same reference for the unlock to match the lock.
	/// </summary>
	private static readonly object licenseManagerLock = new object();
		
		/// <summary>
		/// The engine every property, event dispatch and async method goes through. It is assigned
		/// inside the constructor's try block, and all the Fire* methods read obj.p() from it, so
		/// it must exist before the engine raises any event.
		/// </summary>
		private OAuthAuthorizer obj;
		/// <summary>
		/// Created in the constructor and handed to the engine at construction; InvokeEvent also
		/// locks on it and passes it to ThreadWaiter.a while it waits for a posted handler to
		/// finish.
		/// </summary>
		private object syncObj;
        /// <summary>
        /// Runtime key, set from the constructor argument or the RuntimeLicense setter, or filled
        /// in lazily by the RuntimeLicense getter. RTKCheck and the LicenseInfo and
        /// UseFIPSCompliantAPI branches of Config pass its current value, which may be null, to
        /// LicenseHelper.
        /// </summary>
        private string rtk;
		/// <summary>
		/// Holds the License returned by the final constructor branch; every other branch leaves it
		/// null. MyDispose disposes it and sets it back to null, so a second Dispose call does not
		/// dispose it again.
		/// </summary>
		private System.ComponentModel.License lob;

		/// <summary>
		/// Returns httpCtx when it is set, otherwise whatever GetHttpContextBase returns. The
		/// constructor uses a non-null result, together with a runtime usage mode, to pick the
		/// branch that swaps LicenseManager's context before validating.
		/// </summary>
		private static object GetHttpContext() 
		{
			try
			{
				// The null-coalescing operator means GetHttpContextBase is called only when
				// httpCtx is null.
				object ctx = httpCtx ?? GetHttpContextBase();
				return ctx;        
			}
			catch 
			{
				// Any exception while looking up a context counts as no context, so the
				// constructor falls through to the plain LicenseManager.Validate branch instead of
				// failing.
				return null;
			}
		}

		/// <summary>
		/// Fallback for GetHttpContext when the static field is null; as written it returns null.
		/// </summary>
		private static object GetHttpContextBase() 
		{
			return null;
		}
		/// <summary>
		/// Static and shared by all instances; only GetHttpContext reads it, and it starts out
		/// null.
		/// </summary>
		private static object httpCtx = null;

		// Internal Helpers
		
		private void CheckCancelException(Exception e) {
			// Walks the whole InnerException chain. A TaskCanceledException found at any depth is
			// rethrown as is, so callers see cancellation instead of an GardeLiaOauthException.
			while (e != null)
			{
				if (e is System.Threading.Tasks.TaskCanceledException) throw e;
				e = e.InnerException;
			}
		}
		
		/// <summary>
		///  This constructor accepts no arguments.
		/// </summary>
		public Oauth() : this(null, null) {
		}
		
		/// <summary>
		///  This constructor accepts an explicit run-time key.				
		/// </summary>
		public Oauth(string rtk) : this(null, rtk) {
		}
		
		/// <summary>
		///  This constructor accepts a container.
		/// </summary>
		public Oauth(System.ComponentModel.IContainer container) : this(container, null) {
		}
				
		/// <summary>
		/// Set once, by the first Dispose call. Each async method checks it before waiting on and
		/// before releasing its guard, so after disposal no method touches a semaphore that Dispose
		/// has already disposed.
		/// </summary>
		private bool disposed = false;
		/// <summary>
		/// True once a license check has passed for this instance; RTKCheck skips LicenseHelper.j
		/// while it is true. The constructor sets it directly when ILicenseGate.T() returns true,
		/// and RTKCheck sets it only after LicenseHelper.j returns without throwing.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// One SemaphoreSlim(1, 1) per public async method, eleven in all. Each lets only one call
		/// of its own method run at a time on this instance, while calls to different methods each
		/// take a different guard and can overlap. Dispose disposes the same eleven, so a new async
		/// method needs a guard here and a matching line in Dispose.
		/// </summary>
		private System.Threading.SemaphoreSlim AddCookieGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim AddParamGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim ConfigGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim DoEventsGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim GetAuthorizationGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim GetAuthorizationURLGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim GetParamGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim InterruptGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim ResetGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim StartWebServerGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim StopWebServerGuard = new System.Threading.SemaphoreSlim(1, 1);
		
		/// <summary>
		/// This constructor accepts a container and an explicit run-time key.
		/// </summary>
		public Oauth(System.ComponentModel.IContainer container, string rtk) {
			// Required for Windows.Forms Class Composition Designer support
			if (container != null) container.Add(this);

			// Engine creation and the starting values run in a try that swallows EngineException.
			// A failure partway leaves the later values unset and construction still goes on to
			// the license checks below.
			try {
				// The sync object must exist first because the engine constructor takes it as an
				// argument, and InvokeEvent later locks on the same object.
				syncObj = new object();
				obj = new OAuthAuthorizer(this, syncObj);
				obj.n("GardeLia");
				((ILicenseGate)(obj)).T("8648");
				// Starting values: empty strings for tokens, scope, client id, client secret and
				// the three URLs, zero for the enum-backed values, false for PKCE and HTTPS, and
				// port 0. tO, js and U are the same calls the FollowRedirects, SSLProvider and
				// Timeout setters make, so those lines give those properties their starting
				// values.
				obj.SetAccessToken("");
				obj.SetScope("");
				obj.SetClientId("");
				obj.SetFlowType(0);
				obj.SetClientSecret("");
				obj.tO(0);
				obj.SetOauthGrantKind(0);
				obj.SetRefreshToken("");
				obj.SetRedirectUri("");
				obj.SetServerAuthUrl("");
				obj.SetServerTokenUrl("");
				obj.js(0);
				// Timeout starts at 60, the same number the Timeout property declares in its
				// DefaultValue attribute.
				obj.U(60);
				obj.SetPkceEnabled(false);
				obj.SetWebServerPort(0);
				obj.SetHttps(false);
			}
			catch (EngineException ) {}

			// Four exclusive license paths, tried in order: ILicenseGate.T() returning true marks
			// the check passed with no further work; an explicit key is stored and checked at
			// once; a non-null HTTP context in runtime mode validates under a swapped
			// LicenseManager context; anything else calls LicenseManager.Validate directly. Only
			// the last path keeps a License in lob.
			if (ILicenseGate.T())
			{
				rtk_pass = true;
			}
			else if (rtk != null)
			{
				// The key is stored before RTKCheck because RTKCheck reads this.rtk rather than
				// taking it as an argument. An exception from LicenseHelper.j here leaves the
				// constructor, and rtk_pass stays false.
				this.rtk = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
			{
				// LicenseManager.CurrentContext is process-wide, so the swap is done under a lock
				// on the LicenseManager type; only threads that lock the same object are kept out
				// while the context is replaced.
				lock (typeof(System.ComponentModel.LicenseManager))
				{
					// set the context.. 
					LicenseContext preLicCurrContext = LicenseManager.CurrentContext;
					try
					{
						// The replacement context is installed and then locked with
						// licenseManagerLock before Validate runs. Any exception, including a
						// failed validation, is swallowed by the empty catch, so on this path
						// construction never fails on licensing and lob stays null.
						LicenseManager.CurrentContext = new RuntimeLicenseContext2();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Oauth), this); ;
					}
					catch (Exception) {}
					finally
					{
						// The order matters: the context is unlocked first, because LicenseManager
						// refuses to change CurrentContext while it is locked, and then the
						// previous context is put back so other code sees the context it had
						// before.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = preLicCurrContext;
					}
				}
			}
			else
			{
				// LicenseManager.Validate throws LicenseException when validation fails, and that
				// exception leaves the constructor. On success the returned License is kept so
				// that MyDispose can dispose it.
				lob = LicenseManager.Validate(typeof(Oauth), this);
			}
		}
		
		/// <summary>Information about the component. Click to visit the product web page.</summary>
		[DefaultValue("GardeLia 2022 - www.nsoftware.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.async.GardeLia.AboutOauthTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf",
		"System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About {
			// Returns a fixed string on every read; the setter discards its value, so designer
			// assignments to About have no effect.
			get { return "GardeLia 2022 [Build 8648]"; }
			set { }
		}

        /// <summary>Runtime license key (derived automatically from the development license).</summary>
		[Category("OAuth")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		public string RuntimeLicense {
			get { 
				// A stored non-empty key is returned as is. Otherwise LicenseHelper.t derives one
				// and the getter stores it in rtk, so merely reading this property changes the key
				// that RTKCheck and Config pass on later.
				if (rtk != null && rtk.Length > 0) return rtk; 
				else {
					try {
						int c = 0;
						// The ref counter starts at 0 and its updated value is not used after the
						// call. A failure inside LicenseHelper.t is swallowed, leaving rtk as it
						// was, and a null rtk is returned as an empty string.
						rtk = LicenseHelper.t(75, typeof(Oauth), ref c);
					}
					catch (Exception) {
					}
					return (rtk != null ? rtk : "");
				}
			}
			// Null or empty values are ignored and keep the current key. The value "-" is first
			// stored, since it is non-empty, and then replaced with null, which clears the key so
			// the next getter call derives a new one.
			set { if (value != null && value.Length > 0) rtk = value; if (value == "-") rtk = null; }
		}

        /// <summary>
        /// Runs LicenseHelper.j at most once per successful check. Every public async method calls
        /// this first, outside its try block, so a license exception reaches the caller as it is,
        /// not wrapped in GardeLiaOauthException, and no guard has been taken yet.
        /// </summary>
        private void RTKCheck()
		{
			if (!rtk_pass)
			{
				LicenseHelper.j(75, typeof(Oauth), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// Disposes the license and then the engine. lob is set to null after disposal, but obj
		/// keeps its reference, so each later Dispose call reaches obj.Dispose again.
		/// </summary>
		private void MyDispose() {
			if (lob != null) { lob.Dispose(); lob = null; }
			if (obj!= null) obj.Dispose();
		}

		/// <summary>
		/// MyDispose runs on every call, while the semaphores are disposed only on the first call,
		/// as guarded by the disposed flag. base.Dispose sits in finally, so it still runs when
		/// MyDispose or a semaphore disposal throws, after which that exception propagates to the
		/// caller.
		/// </summary>
		protected override void Dispose(bool disposing) {
			
			try {
				MyDispose();
				if (!this.disposed)
				{
					// The flag is set before the semaphores are disposed; an async call that had
					// already taken its guard then sees disposed as true in its finally and skips
					// Release on the disposed semaphore.
					this.disposed = true;
					this.AddCookieGuard.Dispose();
					this.AddParamGuard.Dispose();
					this.ConfigGuard.Dispose();
					this.DoEventsGuard.Dispose();
					this.GetAuthorizationGuard.Dispose();
					this.GetAuthorizationURLGuard.Dispose();
					this.GetParamGuard.Dispose();
					this.InterruptGuard.Dispose();
					this.ResetGuard.Dispose();
					this.StartWebServerGuard.Dispose();
					this.StopWebServerGuard.Dispose();
				}
			}
			
			finally
			{
				base.Dispose(disposing);
			}	
		}

        #region OnConnected

		/// <summary>
		/// Backing delegate for OnConnected; FireConnected reads it to decide whether to build
		/// event args at all.
		/// </summary>
		private System.EventHandler<OauthConnectedEventArgs> hze;
		
		/// <summary>Fired immediately after a connection completes (or fails).</summary>
		[Description("This event is fired immediately after a connection completes (or fails).")]
		public event System.EventHandler<OauthConnectedEventArgs> OnConnected {
			// Adds without a lock: read the field, combine, and swap it in with CompareExchange.
			// The loop ends when the value CompareExchange returns equals the combined delegate
			// under Delegate's value equality. With no handler and one added handler h, the first
			// pass stores h and returns null, which differs from h; the second pass finds h
			// already stored and returns h, which equals h, so the loop stops. Every add and
			// remove accessor in this class follows the same pattern.
			add {	System.EventHandler<OauthConnectedEventArgs> _prev = hze;
					System.EventHandler<OauthConnectedEventArgs> _cur = null;
					do {
						_cur = (System.EventHandler<OauthConnectedEventArgs>)System.Delegate.Combine(_prev, value);
						_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthConnectedEventArgs>>(ref hze, _cur, _prev);
					} while (_prev != _cur);
			}
			// Removal mirrors the add loop. Removing h when only h is attached: the first pass
			// stores null and returns h, the second pass finds null stored, returns null, which
			// equals the computed null, and the loop stops.
			remove {	System.EventHandler<OauthConnectedEventArgs> _prev = hze;
						System.EventHandler<OauthConnectedEventArgs> _cur = null;
						do {
							_cur = (System.EventHandler<OauthConnectedEventArgs>)System.Delegate.Remove(_prev, value);
							_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthConnectedEventArgs>>(ref hze, _cur, _prev);
						} while (_prev != _cur);
			}	
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description) {
			// Event args are built only when at least one handler is attached, so an unsubscribed
			// event costs nothing beyond this test.
			if (hze != null)
			{
				OauthConnectedEventArgs e = new OauthConnectedEventArgs();
				// Charset comes from obj.p(), the same engine value TransferredData passes to
				// TextCodec.i; every Fire* method sets it before filling its own fields.
				e.Charset = obj.p();
				e._StatusCode = statusCode;
				e._Description = description;
				try
				{
					// When InvokeThrough holds a context other than the calling thread's current
					// one, InvokeEvent posts the handlers to it and waits. Otherwise, including
					// when InvokeThrough is null, the handlers run synchronously on the calling
					// thread.
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						InvokeEvent(hze, e);
					} else {
						hze(this, e);
					}
				}
				catch (Exception ex)
				{
					// A handler exception never leaves this method as such: it is wrapped in an
					// EngineException with code -1 and a message prefix, reported to Error
					// subscribers through ReportEventError, and then handed to obj.s. An exception
					// thrown by an Error handler inside ReportEventError is not caught here, so in
					// that case obj.s is not reached.
					EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					ReportEventError(ce);
                    obj.s(ce);
				}
			}
		}

		#endregion

        #region OnConnectionStatus

		/// <summary>
		/// Backing delegate for OnConnectionStatus, maintained by the same compare-and-swap loops
		/// as the other events.
		/// </summary>
		private System.EventHandler<OauthConnectionStatusEventArgs> hzf;
		
		/// <summary>Fired to indicate changes in the connection state.</summary>
		[Description("This event is fired to indicate changes in the connection state.")]
		public event System.EventHandler<OauthConnectionStatusEventArgs> OnConnectionStatus {
			add {	System.EventHandler<OauthConnectionStatusEventArgs> _prev = hzf;
					System.EventHandler<OauthConnectionStatusEventArgs> _cur = null;
					do {
						_cur = (System.EventHandler<OauthConnectionStatusEventArgs>)System.Delegate.Combine(_prev, value);
						_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthConnectionStatusEventArgs>>(ref hzf, _cur, _prev);
					} while (_prev != _cur);
			}
			remove {	System.EventHandler<OauthConnectionStatusEventArgs> _prev = hzf;
						System.EventHandler<OauthConnectionStatusEventArgs> _cur = null;
						do {
							_cur = (System.EventHandler<OauthConnectionStatusEventArgs>)System.Delegate.Remove(_prev, value);
							_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthConnectionStatusEventArgs>>(ref hzf, _cur, _prev);
						} while (_prev != _cur);
			}	
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			// Same dispatch as FireConnected, with the connection event name added to the args
			// along with the status code and description.
			if (hzf != null)
			{
				OauthConnectionStatusEventArgs e = new OauthConnectionStatusEventArgs();
				e.Charset = obj.p();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try
				{
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						InvokeEvent(hzf, e);
					} else {
						hzf(this, e);
					}
				}
				catch (Exception ex)
				{
					EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					ReportEventError(ce);
                    obj.s(ce);
				}
			}
		}

		#endregion

        #region OnDisconnected

		/// <summary>
		/// Backing delegate for OnDisconnected.
		/// </summary>
		private System.EventHandler<OauthDisconnectedEventArgs> hzg;
		
		/// <summary>Fired when a connection is closed.</summary>
		[Description("This event is fired when a connection is closed.")]
		public event System.EventHandler<OauthDisconnectedEventArgs> OnDisconnected {
			add {	System.EventHandler<OauthDisconnectedEventArgs> _prev = hzg;
					System.EventHandler<OauthDisconnectedEventArgs> _cur = null;
					do {
						_cur = (System.EventHandler<OauthDisconnectedEventArgs>)System.Delegate.Combine(_prev, value);
						_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthDisconnectedEventArgs>>(ref hzg, _cur, _prev);
					} while (_prev != _cur);
			}
			remove {	System.EventHandler<OauthDisconnectedEventArgs> _prev = hzg;
						System.EventHandler<OauthDisconnectedEventArgs> _cur = null;
						do {
							_cur = (System.EventHandler<OauthDisconnectedEventArgs>)System.Delegate.Remove(_prev, value);
							_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthDisconnectedEventArgs>>(ref hzg, _cur, _prev);
						} while (_prev != _cur);
			}	
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description) {
			// Same shape as FireConnected: status code and description are copied into the args,
			// and handler failures go to the Error event and then to obj.s.
			if (hzg != null)
			{
				OauthDisconnectedEventArgs e = new OauthDisconnectedEventArgs();
				e.Charset = obj.p();
				e._StatusCode = statusCode;
				e._Description = description;
				try
				{
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						InvokeEvent(hzg, e);
					} else {
						hzg(this, e);
					}
				}
				catch (Exception ex)
				{
					EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					ReportEventError(ce);
                    obj.s(ce);
				}
			}
		}

		#endregion

        #region OnEndTransfer

		/// <summary>
		/// Backing delegate for OnEndTransfer.
		/// </summary>
		private System.EventHandler<OauthEndTransferEventArgs> hzh;
		
		/// <summary>Fired when a document finishes transferring (delivering).</summary>
		[Description("This event is fired when a document finishes transferring.")]
		public event System.EventHandler<OauthEndTransferEventArgs> OnEndTransfer {
			add {	System.EventHandler<OauthEndTransferEventArgs> _prev = hzh;
					System.EventHandler<OauthEndTransferEventArgs> _cur = null;
					do {
						_cur = (System.EventHandler<OauthEndTransferEventArgs>)System.Delegate.Combine(_prev, value);
						_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthEndTransferEventArgs>>(ref hzh, _cur, _prev);
					} while (_prev != _cur);
			}
			remove {	System.EventHandler<OauthEndTransferEventArgs> _prev = hzh;
						System.EventHandler<OauthEndTransferEventArgs> _cur = null;
						do {
							_cur = (System.EventHandler<OauthEndTransferEventArgs>)System.Delegate.Remove(_prev, value);
							_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthEndTransferEventArgs>>(ref hzh, _cur, _prev);
						} while (_prev != _cur);
			}	
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction) {
			// Only the direction value is passed on; it is copied into the args unchanged.
			if (hzh != null)
			{
				OauthEndTransferEventArgs e = new OauthEndTransferEventArgs();
				e.Charset = obj.p();
				e._Direction = direction;
				try
				{
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						InvokeEvent(hzh, e);
					} else {
						hzh(this, e);
					}
				}
				catch (Exception ex)
				{
					EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
					ReportEventError(ce);
                    obj.s(ce);
				}
			}
		}

		#endregion

        #region OnError

		/// <summary>
		/// Backing delegate for OnError. Besides FireError, ReportEventError reads and invokes it
		/// directly whenever another event's handler throws.
		/// </summary>
		private System.EventHandler<OauthErrorEventArgs> hzi;
		
		/// <summary>Information about errors during data delivery.</summary>
		[Description("Information about errors during data delivery.")]
		public event System.EventHandler<OauthErrorEventArgs> OnError {
			add {	System.EventHandler<OauthErrorEventArgs> _prev = hzi;
					System.EventHandler<OauthErrorEventArgs> _cur = null;
					do {
						_cur = (System.EventHandler<OauthErrorEventArgs>)System.Delegate.Combine(_prev, value);
						_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthErrorEventArgs>>(ref hzi, _cur, _prev);
					} while (_prev != _cur);
			}
			remove {	System.EventHandler<OauthErrorEventArgs> _prev = hzi;
						System.EventHandler<OauthErrorEventArgs> _cur = null;
						do {
							_cur = (System.EventHandler<OauthErrorEventArgs>)System.Delegate.Remove(_prev, value);
							_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthErrorEventArgs>>(ref hzi, _cur, _prev);
						} while (_prev != _cur);
			}	
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// An exception from an Error handler is wrapped and handed to obj.s but not passed to
			// ReportEventError, so a failing Error handler is not invoked again for its own
			// failure.
			if (hzi != null)
			{
				OauthErrorEventArgs e = new OauthErrorEventArgs();
				e.Charset = obj.p();
				e._ErrorCode = errorCode;
				e._Description = description;
				try
				{
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						InvokeEvent(hzi, e);
					} else {
						hzi(this, e);
					}
				}
				catch (Exception ex)
				{
					EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
		            obj.s(ce);
				}
			}
		}

		#endregion

        #region OnHeader

		/// <summary>
		/// Backing delegate for OnHeader.
		/// </summary>
		private System.EventHandler<OauthHeaderEventArgs> hzj;
		
		/// <summary>Fired every time a header line comes in.</summary>
		[Description("This event is fired every time a header line comes in.")]
		public event System.EventHandler<OauthHeaderEventArgs> OnHeader {
			add {	System.EventHandler<OauthHeaderEventArgs> _prev = hzj;
					System.EventHandler<OauthHeaderEventArgs> _cur = null;
					do {
						_cur = (System.EventHandler<OauthHeaderEventArgs>)System.Delegate.Combine(_prev, value);
						_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthHeaderEventArgs>>(ref hzj, _cur, _prev);
					} while (_prev != _cur);
			}
			remove {	System.EventHandler<OauthHeaderEventArgs> _prev = hzj;
						System.EventHandler<OauthHeaderEventArgs> _cur = null;
						do {
							_cur = (System.EventHandler<OauthHeaderEventArgs>)System.Delegate.Remove(_prev, value);
							_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthHeaderEventArgs>>(ref hzj, _cur, _prev);
						} while (_prev != _cur);
			}	
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(string field, string value) {
			// Raised with one header field and its value per call; both strings go into the args
			// as they are.
			if (hzj != null)
			{
				OauthHeaderEventArgs e = new OauthHeaderEventArgs();
				e.Charset = obj.p();
				e._Field = field;
				e._Value = value;
				try
				{
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						InvokeEvent(hzj, e);
					} else {
						hzj(this, e);
					}
				}
				catch (Exception ex)
				{
					EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
					ReportEventError(ce);
                    obj.s(ce);
				}
			}
		}

		#endregion

        #region OnLaunchBrowser

		/// <summary>
		/// Backing delegate for OnLaunchBrowser.
		/// </summary>
		private System.EventHandler<OauthLaunchBrowserEventArgs> hzk;
		
		/// <summary>Fired before launching a browser with the authorization URL.</summary>
		[Description("This event fires before launching a browser with the authorization URL.")]
		public event System.EventHandler<OauthLaunchBrowserEventArgs> OnLaunchBrowser {
			add {	System.EventHandler<OauthLaunchBrowserEventArgs> _prev = hzk;
					System.EventHandler<OauthLaunchBrowserEventArgs> _cur = null;
					do {
						_cur = (System.EventHandler<OauthLaunchBrowserEventArgs>)System.Delegate.Combine(_prev, value);
						_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthLaunchBrowserEventArgs>>(ref hzk, _cur, _prev);
					} while (_prev != _cur);
			}
			remove {	System.EventHandler<OauthLaunchBrowserEventArgs> _prev = hzk;
						System.EventHandler<OauthLaunchBrowserEventArgs> _cur = null;
						do {
							_cur = (System.EventHandler<OauthLaunchBrowserEventArgs>)System.Delegate.Remove(_prev, value);
							_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthLaunchBrowserEventArgs>>(ref hzk, _cur, _prev);
						} while (_prev != _cur);
			}	
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLaunchBrowser(string[] URL, string[] command) {
			// URL and command are one-element arrays used as in/out parameters; index 0 is read
			// before the handlers run, so an empty array throws IndexOutOfRangeException here.
			// With no subscriber the arrays are left untouched.
			if (hzk != null)
			{
				OauthLaunchBrowserEventArgs e = new OauthLaunchBrowserEventArgs();
				e.Charset = obj.p();
				e._URL = URL[0];
				e._Command = command[0];
				try
				{
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						InvokeEvent(hzk, e);
					} else {
						hzk(this, e);
					}
				}
				catch (Exception ex)
				{
					EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the LaunchBrowser event handler: " + ex.Message);
					ReportEventError(ce);
                    obj.s(ce);
				}
				// Whatever the args hold after the handlers run is written back to index 0, also
				// when a handler threw, since this follows the catch. The engine then sees a
				// handler's changes to the URL or the command.
				URL[0] = e._URL;
				command[0] = e._Command;
			}
		}

		#endregion

        #region OnLog

		/// <summary>
		/// Backing delegate for OnLog.
		/// </summary>
		private System.EventHandler<OauthLogEventArgs> hzl;
		
		/// <summary>Fired once for each log message.</summary>
		[Description("This event fires once for each log message.")]
		public event System.EventHandler<OauthLogEventArgs> OnLog {
			add {	System.EventHandler<OauthLogEventArgs> _prev = hzl;
					System.EventHandler<OauthLogEventArgs> _cur = null;
					do {
						_cur = (System.EventHandler<OauthLogEventArgs>)System.Delegate.Combine(_prev, value);
						_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthLogEventArgs>>(ref hzl, _cur, _prev);
					} while (_prev != _cur);
			}
			remove {	System.EventHandler<OauthLogEventArgs> _prev = hzl;
						System.EventHandler<OauthLogEventArgs> _cur = null;
						do {
							_cur = (System.EventHandler<OauthLogEventArgs>)System.Delegate.Remove(_prev, value);
							_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthLogEventArgs>>(ref hzl, _cur, _prev);
						} while (_prev != _cur);
			}	
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(int logLevel, string message, string logType) {
			// Log level, message and log type are copied into the args as passed; no filtering by
			// level happens here.
			if (hzl != null)
			{
				OauthLogEventArgs e = new OauthLogEventArgs();
				e.Charset = obj.p();
				e._LogLevel = logLevel;
				e._Message = message;
				e._LogType = logType;
				try
				{
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						InvokeEvent(hzl, e);
					} else {
						hzl(this, e);
					}
				}
				catch (Exception ex)
				{
					EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					ReportEventError(ce);
                    obj.s(ce);
				}
			}
		}

		#endregion

        #region OnRedirect

		/// <summary>
		/// Backing delegate for OnRedirect.
		/// </summary>
		private System.EventHandler<OauthRedirectEventArgs> hzm;
		
		/// <summary>Fired when a redirection is received from the server.</summary>
		[Description("This event is fired when a redirection is received from the server.")]
		public event System.EventHandler<OauthRedirectEventArgs> OnRedirect {
			add {	System.EventHandler<OauthRedirectEventArgs> _prev = hzm;
					System.EventHandler<OauthRedirectEventArgs> _cur = null;
					do {
						_cur = (System.EventHandler<OauthRedirectEventArgs>)System.Delegate.Combine(_prev, value);
						_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthRedirectEventArgs>>(ref hzm, _cur, _prev);
					} while (_prev != _cur);
			}
			remove {	System.EventHandler<OauthRedirectEventArgs> _prev = hzm;
						System.EventHandler<OauthRedirectEventArgs> _cur = null;
						do {
							_cur = (System.EventHandler<OauthRedirectEventArgs>)System.Delegate.Remove(_prev, value);
							_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthRedirectEventArgs>>(ref hzm, _cur, _prev);
						} while (_prev != _cur);
			}	
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRedirect(string location, bool[] accept) {
			// accept is a one-element in/out array: its starting value is copied into the args,
			// and the value after the handlers is written back so the engine can read the
			// handlers' decision.
			if (hzm != null)
			{
				OauthRedirectEventArgs e = new OauthRedirectEventArgs();
				e.Charset = obj.p();
				e._Location = location;
				e._Accept = accept[0];
				try
				{
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						InvokeEvent(hzm, e);
					} else {
						hzm(this, e);
					}
				}
				catch (Exception ex)
				{
					EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the Redirect event handler: " + ex.Message);
					ReportEventError(ce);
                    obj.s(ce);
				}
				// Written back even when a handler threw, because this runs after the catch; an
				// unsubscribed event leaves accept[0] as the engine set it.
				accept[0] = e._Accept;
			}
		}

		#endregion

        #region OnReturnURL

		/// <summary>
		/// Backing delegate for OnReturnURL.
		/// </summary>
		private System.EventHandler<OauthReturnURLEventArgs> hzn;
		
		/// <summary>Fired when the user is redirected to the embedded web server.</summary>
		[Description("This event fires when the user is redirected to the embedded web server.")]
		public event System.EventHandler<OauthReturnURLEventArgs> OnReturnURL {
			add {	System.EventHandler<OauthReturnURLEventArgs> _prev = hzn;
					System.EventHandler<OauthReturnURLEventArgs> _cur = null;
					do {
						_cur = (System.EventHandler<OauthReturnURLEventArgs>)System.Delegate.Combine(_prev, value);
						_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthReturnURLEventArgs>>(ref hzn, _cur, _prev);
					} while (_prev != _cur);
			}
			remove {	System.EventHandler<OauthReturnURLEventArgs> _prev = hzn;
						System.EventHandler<OauthReturnURLEventArgs> _cur = null;
						do {
							_cur = (System.EventHandler<OauthReturnURLEventArgs>)System.Delegate.Remove(_prev, value);
							_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthReturnURLEventArgs>>(ref hzn, _cur, _prev);
						} while (_prev != _cur);
			}	
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireReturnURL(string URLPath, string queryString, string[] responseHeaders, string[] responseBody) {
			// The path and query string are input only, while responseHeaders and responseBody are
			// one-element in/out arrays whose index 0 goes into the args and comes back
			// afterwards.
			if (hzn != null)
			{
				OauthReturnURLEventArgs e = new OauthReturnURLEventArgs();
				e.Charset = obj.p();
				e._URLPath = URLPath;
				e._QueryString = queryString;
				e._ResponseHeaders = responseHeaders[0];
				e._ResponseBody = responseBody[0];
				try
				{
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						InvokeEvent(hzn, e);
					} else {
						hzn(this, e);
					}
				}
				catch (Exception ex)
				{
					EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the ReturnURL event handler: " + ex.Message);
					ReportEventError(ce);
                    obj.s(ce);
				}
				// The handlers' response headers and body replace index 0 of the caller's arrays,
				// which is how the engine receives what to send back; with no subscriber the
				// arrays keep their original contents.
				responseHeaders[0] = e._ResponseHeaders;
				responseBody[0] = e._ResponseBody;
			}
		}

		#endregion

        #region OnSetCookie

		/// <summary>
		/// Backing delegate for OnSetCookie.
		/// </summary>
		private System.EventHandler<OauthSetCookieEventArgs> hzo;
		
		/// <summary>Fired for every cookie set by the server.</summary>
		[Description("This event is fired for every cookie set by the server.")]
		public event System.EventHandler<OauthSetCookieEventArgs> OnSetCookie {
			add {	System.EventHandler<OauthSetCookieEventArgs> _prev = hzo;
					System.EventHandler<OauthSetCookieEventArgs> _cur = null;
					do {
						_cur = (System.EventHandler<OauthSetCookieEventArgs>)System.Delegate.Combine(_prev, value);
						_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthSetCookieEventArgs>>(ref hzo, _cur, _prev);
					} while (_prev != _cur);
			}
			remove {	System.EventHandler<OauthSetCookieEventArgs> _prev = hzo;
						System.EventHandler<OauthSetCookieEventArgs> _cur = null;
						do {
							_cur = (System.EventHandler<OauthSetCookieEventArgs>)System.Delegate.Remove(_prev, value);
							_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthSetCookieEventArgs>>(ref hzo, _cur, _prev);
						} while (_prev != _cur);
			}	
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
			// One call per cookie; all six cookie fields, including the secure flag, are copied
			// into the args unchanged.
			if (hzo != null)
			{
				OauthSetCookieEventArgs e = new OauthSetCookieEventArgs();
				e.Charset = obj.p();
				e._Name = name;
				e._Value = value;
				e._Expires = expires;
				e._Domain = domain;
				e._Path = path;
				e._Secure = secure;
				try
				{
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						InvokeEvent(hzo, e);
					} else {
						hzo(this, e);
					}
				}
				catch (Exception ex)
				{
					EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
					ReportEventError(ce);
                    obj.s(ce);
				}
			}
		}

		#endregion

        #region OnSSLServerAuthentication

		/// <summary>
		/// Backing delegate for OnSSLServerAuthentication.
		/// </summary>
		private System.EventHandler<OauthSSLServerAuthenticationEventArgs> hzp;
		
		/// <summary>Fired after the server presents its certificate to the client.</summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event System.EventHandler<OauthSSLServerAuthenticationEventArgs> OnSSLServerAuthentication {
			add {	System.EventHandler<OauthSSLServerAuthenticationEventArgs> _prev = hzp;
					System.EventHandler<OauthSSLServerAuthenticationEventArgs> _cur = null;
					do {
						_cur = (System.EventHandler<OauthSSLServerAuthenticationEventArgs>)System.Delegate.Combine(_prev, value);
						_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthSSLServerAuthenticationEventArgs>>(ref hzp, _cur, _prev);
					} while (_prev != _cur);
			}
			remove {	System.EventHandler<OauthSSLServerAuthenticationEventArgs> _prev = hzp;
						System.EventHandler<OauthSSLServerAuthenticationEventArgs> _cur = null;
						do {
							_cur = (System.EventHandler<OauthSSLServerAuthenticationEventArgs>)System.Delegate.Remove(_prev, value);
							_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthSSLServerAuthenticationEventArgs>>(ref hzp, _cur, _prev);
						} while (_prev != _cur);
			}	
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			// The encoded certificate array is stored by reference, not copied. accept[0] starts
			// as the engine's verdict and handlers may change it through the args.
			if (hzp != null)
			{
				OauthSSLServerAuthenticationEventArgs e = new OauthSSLServerAuthenticationEventArgs();
				e.Charset = obj.p();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try
				{
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						InvokeEvent(hzp, e);
					} else {
						hzp(this, e);
					}
				}
				catch (Exception ex)
				{
					EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					ReportEventError(ce);
                    obj.s(ce);
				}
				// The handlers' final accept value goes back to index 0 so the engine reads it
				// after this method returns; it is written back even when a handler threw.
				accept[0] = e._Accept;
			}
		}

		#endregion

        #region OnSSLStatus

		/// <summary>
		/// Backing delegate for OnSSLStatus.
		/// </summary>
		private System.EventHandler<OauthSSLStatusEventArgs> hzq;
		
		/// <summary>Shows the progress of the secure connection.</summary>
		[Description("Shows the progress of the secure connection.")]
		public event System.EventHandler<OauthSSLStatusEventArgs> OnSSLStatus {
			add {	System.EventHandler<OauthSSLStatusEventArgs> _prev = hzq;
					System.EventHandler<OauthSSLStatusEventArgs> _cur = null;
					do {
						_cur = (System.EventHandler<OauthSSLStatusEventArgs>)System.Delegate.Combine(_prev, value);
						_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthSSLStatusEventArgs>>(ref hzq, _cur, _prev);
					} while (_prev != _cur);
			}
			remove {	System.EventHandler<OauthSSLStatusEventArgs> _prev = hzq;
						System.EventHandler<OauthSSLStatusEventArgs> _cur = null;
						do {
							_cur = (System.EventHandler<OauthSSLStatusEventArgs>)System.Delegate.Remove(_prev, value);
							_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthSSLStatusEventArgs>>(ref hzq, _cur, _prev);
						} while (_prev != _cur);
			}	
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			// Carries a single message string to the handlers.
			if (hzq != null)
			{
				OauthSSLStatusEventArgs e = new OauthSSLStatusEventArgs();
				e.Charset = obj.p();
				e._Message = message;
				try
				{
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						InvokeEvent(hzq, e);
					} else {
						hzq(this, e);
					}
				}
				catch (Exception ex)
				{
					EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					ReportEventError(ce);
                    obj.s(ce);
				}
			}
		}

		#endregion

        #region OnStartTransfer

		/// <summary>
		/// Backing delegate for OnStartTransfer.
		/// </summary>
		private System.EventHandler<OauthStartTransferEventArgs> hzr;
		
		/// <summary>Fired when a document starts transferring (after the headers).</summary>
		[Description("This event is fired when a document starts transferring (after the headers).")]
		public event System.EventHandler<OauthStartTransferEventArgs> OnStartTransfer {
			add {	System.EventHandler<OauthStartTransferEventArgs> _prev = hzr;
					System.EventHandler<OauthStartTransferEventArgs> _cur = null;
					do {
						_cur = (System.EventHandler<OauthStartTransferEventArgs>)System.Delegate.Combine(_prev, value);
						_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthStartTransferEventArgs>>(ref hzr, _cur, _prev);
					} while (_prev != _cur);
			}
			remove {	System.EventHandler<OauthStartTransferEventArgs> _prev = hzr;
						System.EventHandler<OauthStartTransferEventArgs> _cur = null;
						do {
							_cur = (System.EventHandler<OauthStartTransferEventArgs>)System.Delegate.Remove(_prev, value);
							_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthStartTransferEventArgs>>(ref hzr, _cur, _prev);
						} while (_prev != _cur);
			}	
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction) {
			// Only the direction value is passed, as in FireEndTransfer.
			if (hzr != null)
			{
				OauthStartTransferEventArgs e = new OauthStartTransferEventArgs();
				e.Charset = obj.p();
				e._Direction = direction;
				try
				{
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						InvokeEvent(hzr, e);
					} else {
						hzr(this, e);
					}
				}
				catch (Exception ex)
				{
					EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
					ReportEventError(ce);
                    obj.s(ce);
				}
			}
		}

		#endregion

        #region OnStatus

		/// <summary>
		/// Backing delegate for OnStatus.
		/// </summary>
		private System.EventHandler<OauthStatusEventArgs> hzs;
		
		/// <summary>Fired when the HTTP status line is received from the server.</summary>
		[Description("This event is fired when the HTTP status line is received from the server.")]
		public event System.EventHandler<OauthStatusEventArgs> OnStatus {
			add {	System.EventHandler<OauthStatusEventArgs> _prev = hzs;
					System.EventHandler<OauthStatusEventArgs> _cur = null;
					do {
						_cur = (System.EventHandler<OauthStatusEventArgs>)System.Delegate.Combine(_prev, value);
						_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthStatusEventArgs>>(ref hzs, _cur, _prev);
					} while (_prev != _cur);
			}
			remove {	System.EventHandler<OauthStatusEventArgs> _prev = hzs;
						System.EventHandler<OauthStatusEventArgs> _cur = null;
						do {
							_cur = (System.EventHandler<OauthStatusEventArgs>)System.Delegate.Remove(_prev, value);
							_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthStatusEventArgs>>(ref hzs, _cur, _prev);
						} while (_prev != _cur);
			}	
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStatus(string HTTPVersion, int statusCode, string description) {
			// The HTTP version string, status code and description are copied into the args as
			// received.
			if (hzs != null)
			{
				OauthStatusEventArgs e = new OauthStatusEventArgs();
				e.Charset = obj.p();
				e._HTTPVersion = HTTPVersion;
				e._StatusCode = statusCode;
				e._Description = description;
				try
				{
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						InvokeEvent(hzs, e);
					} else {
						hzs(this, e);
					}
				}
				catch (Exception ex)
				{
					EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the Status event handler: " + ex.Message);
					ReportEventError(ce);
                    obj.s(ce);
				}
			}
		}

		#endregion

        #region OnTransfer

		/// <summary>
		/// Backing delegate for OnTransfer.
		/// </summary>
		private System.EventHandler<OauthTransferEventArgs> hzt;
		
		/// <summary>Fired while a document transfers (delivers document).</summary>
		[Description("This event is fired while a document transfers (delivers document).")]
		public event System.EventHandler<OauthTransferEventArgs> OnTransfer {
			add {	System.EventHandler<OauthTransferEventArgs> _prev = hzt;
					System.EventHandler<OauthTransferEventArgs> _cur = null;
					do {
						_cur = (System.EventHandler<OauthTransferEventArgs>)System.Delegate.Combine(_prev, value);
						_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthTransferEventArgs>>(ref hzt, _cur, _prev);
					} while (_prev != _cur);
			}
			remove {	System.EventHandler<OauthTransferEventArgs> _prev = hzt;
						System.EventHandler<OauthTransferEventArgs> _cur = null;
						do {
							_cur = (System.EventHandler<OauthTransferEventArgs>)System.Delegate.Remove(_prev, value);
							_prev = System.Threading.Interlocked.CompareExchange<System.EventHandler<OauthTransferEventArgs>>(ref hzt, _cur, _prev);
						} while (_prev != _cur);
			}	
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			// The byte count and percentage are copied as given, and text is stored by reference,
			// so handlers see the caller's array rather than a copy.
			if (hzt != null)
			{
				OauthTransferEventArgs e = new OauthTransferEventArgs();
				e.Charset = obj.p();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._TextB = text;
				try
				{
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						InvokeEvent(hzt, e);
					} else {
						hzt(this, e);
					}
				}
				catch (Exception ex)
				{
					EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
					ReportEventError(ce);
                    obj.s(ce);
				}
			}
		}

		#endregion

		/// <summary>
		/// Turns a wrapped handler failure into an Error event, taking the code and description
		/// from ce.P() and ce.X(). Unlike the Fire* methods it leaves Charset unset, calls the
		/// handlers directly on the current thread without going through InvokeThrough, and does
		/// not catch their exceptions.
		/// </summary>
		private void ReportEventError(EngineException ce) {
			if (hzi != null)
			{
				OauthErrorEventArgs ee = new OauthErrorEventArgs();
				ee._ErrorCode = ce.P();
				ee._Description = ce.X();
				hzi(this, ee);
			}
		}
		
		#region Invoke Support

		/// <summary>
		/// A null value, which is the starting value, makes every Fire* method call its handlers
		/// synchronously on the thread that raised the event.
		/// </summary>
		[DefaultValue(null)]
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Threading.SynchronizationContext InvokeThrough {
			get { return this.invoker; }
			set {
				this.invoker = value;
			}
		}
		private System.Threading.SynchronizationContext invoker = null;
		
		/// <summary>
		/// Posts the handler call to the invoker and blocks the raising thread until it has
		/// finished. The lock on syncObj lets only one marshalled event be in flight at a time for
		/// this component.
		/// </summary>
		private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
			lock (this.syncObj) {
				bool finished = false;
				System.Exception handlerError = null;
				invoker.Post((object arg) => {
					try {
						// DynamicInvoke wraps a handler's exception in TargetInvocationException,
						// so its InnerException is kept when present to give the Fire* catch the
						// handler's own exception.
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
					} catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
						// finished is set in finally, so the waiting loop ends whether the handler
						// returned or threw.
						finished = true;
					}
				}, null);
				// Polls the flag, passing syncObj and 10 to ThreadWaiter.a between checks; the
				// loop ends only after the posted callback has run.
				while (!finished) {
					ThreadWaiter.a(syncObj, 10);
				}
				// A handler failure is rethrown on the raising thread, where the calling Fire*
				// method catches it and reports it like a direct handler failure.
				if (handlerError != null) throw handlerError;
			}
		}
		
		#endregion
		
		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			// Reads and writes go to the engine's X and m, not to the syncObj field that
			// InvokeEvent locks on.
			get { return obj.X(); }
			set { obj.m(value); }
		}

		/// <summary>
		/// This property includes the access token returned by the authorization server. 
		/// </summary>
		[Category("OAuth")]
		[Description("This property includes the access token returned by the authorization server.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string AccessToken {
			// Every property accessor from here on follows this shape: call the matching engine
			// member and rethrow an EngineException as GardeLiaOauthException. Exceptions of any
			// other type pass through unwrapped.
			get {
				try {
					return obj.GetAccessToken();
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
			set {
				try {
					obj.SetAccessToken(value);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the lifetime of the access token. 
		/// </summary>
		[Category("OAuth")]
		[Description("This property includes the lifetime of the access token.")]
		[DefaultValue(0)]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int AccessTokenExp {
			get {
				try {
					// Read-only; the value comes straight from the engine, and the class has no
					// setter for it.
					return obj.GetAccessTokenLifetime();
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the authorization code that is exchanged for an access token. 
		/// </summary>
		[Category("OAuth")]
		[Description("This property includes the authorization code that is exchanged for an access token.")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AuthorizationCode {
			get {
				try {
					// Holds the code exchanged for an access token; the setter lets a caller
					// supply a code obtained outside this component.
					return obj.GetAuthorizationCode();
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
			set {
				try {
					obj.SetAuthorizationCode(value);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the scope request or response parameter used during authorization. 
		/// </summary>
		[Category("OAuth")]
		[Description("This property includes the scope request or response parameter used during authorization.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string AuthorizationScope {
			get {
				try {
					return obj.GetScope();
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
			set {
				try {
					obj.SetScope(value);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the Id of the client assigned when registering the application. 
		/// </summary>
		[Category("OAuth")]
		[Description("This property includes the Id of the client assigned when registering the application.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ClientId {
			get {
				try {
					return obj.GetClientId();
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
			set {
				try {
					obj.SetClientId(value);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the type of client that is requesting authorization. 
		/// </summary>
		[Category("OAuth")]
		[Description("This property includes the type of client that is requesting authorization.")]
		[DefaultValue(OauthClientProfiles.ocpApplication)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public OauthClientProfiles ClientProfile {
			get {
				try {
					// The engine's integer is cast straight to the enum with no range check, so an
					// integer that no OauthClientProfiles member uses comes back as an undefined
					// enum value rather than an error.
					return (OauthClientProfiles)obj.GetFlowType();
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
			set {
				try {
					// The enum goes to the engine as its integer value; the constructor set this
					// to 0 through SetFlowType(0).
					obj.SetFlowType((int)value);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the secret value for the client assigned when registering the application. 
		/// </summary>
		[Category("OAuth")]
		[Description("This property includes the secret value for the client assigned when registering the application.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ClientSecret {
			get {
				try {
					return obj.GetClientSecret();
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
			set {
				try {
					obj.SetClientSecret(value);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}

		/// <summary>
		/// This shows whether the component is connected. 
		/// </summary>
		[Category("OAuth")]
		[Description("This shows whether the component is connected.")]
		[DefaultValue(false)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Connected {
			get {
				try {
					// Read-only; reports the engine's ax() result.
					return obj.ax();
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}
		
		/// <summary>
		/// This property includes a collection of cookies.
		/// </summary>
		[Category("OAuth")]
		[Description("This property includes a collection of cookies.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public HTTPCookieList Cookies {
			get {
				try {
					// Each read builds a new HTTPCookieList around the value obj.iy() returns, so
					// two reads give two different wrapper objects.
					return new HTTPCookieList(obj.iy(), false);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}
		
		/// <summary>
		/// A set of properties related to firewall access.
		/// </summary>
		[Category("OAuth")]
		[Description("A set of properties related to firewall access.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Firewall Firewall {
			get {
				try {
					FirewallSettings2 val = obj.mA();
					// A null from the engine becomes a null property value; otherwise a new
					// Firewall wrapper is created on each read.
					return  val == null ? null : new Firewall(val);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
			set {
				try {
					// Unwrap is called only on a non-null value, so assigning null passes null to
					// the engine.
					obj.jK((value == null) ? null : value.Unwrap());
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}
		
		/// <summary>
		/// By the designer's ShouldSerialize naming convention, Firewall is written to designer
		/// code only when the getter returns a non-null value; the check builds a wrapper through
		/// the getter.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() { return this.Firewall != null; }
		
		/// <summary>
		/// This property determines what happens when the server issues a redirect. 
		/// </summary>
		[Category("OAuth")]
		[Description("This property determines what happens when the server issues a redirect.")]
		[DefaultValue(OauthFollowRedirects.frNever)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public OauthFollowRedirects FollowRedirects {
			get {
				try {
					// The getter reaches ix through a cast to HttpClientConnection while the
					// setter calls tO on obj directly; if obj were not an HttpClientConnection the
					// cast would throw InvalidCastException, which this catch does not wrap.
					return (OauthFollowRedirects)((HttpClientConnection)obj).ix();
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
			set {
				try {
					// Same call the constructor makes with 0 to set the starting value.
					obj.tO((int)value);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the OAuth grant type used to acquire an OAuth access token. 
		/// </summary>
		[Category("OAuth")]
		[Description("This property includes the OAuth grant type used to acquire an OAuth access token.")]
		[DefaultValue(OauthGrantTypes.ogtAuthorizationCode)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public OauthGrantTypes GrantType {
			get {
				try {
					// Cast from the engine's integer with no range check, as in ClientProfile; the
					// constructor set it to 0 through SetOauthGrantKind(0).
					return (OauthGrantTypes)obj.GetOauthGrantKind();
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
			set {
				try {
					obj.SetOauthGrantKind((int)value);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}

		/// <summary>
		/// The current status of the component.
		/// </summary>
		[Category("OAuth")]
		[Description("The current status of the component.")]
		[DefaultValue(true)]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Idle {
			get {
				try {
					// Read-only; reports the engine's Hx() result.
					return obj.Hx();
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}

		/// <summary>
		/// The name of the local host or user-assigned IP interface through which connections are initiated or accepted. 
		/// </summary>
		[Category("OAuth")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost {
			get {
				try {
					return obj.xZ();
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
			set {
				try {
					obj.xm(value);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}

		/// <summary>
		/// This property includes other headers as determined by the user (optional). 
		/// </summary>
		[Category("OAuth")]
		[Description("This property includes other headers as determined by the user (optional).")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OtherHeaders {
			get {
				try {
					return obj.bJ();
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
			set {
				try {
					obj.bG(value);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the parameters to be included in the request to the authorization server or received in the response. 
		/// </summary>
		[Category("OAuth")]
		[Description("This property includes the parameters to be included in the request to the authorization server or received in the response.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public OAuthParamList Params {
			get {
				try {
					// Each read builds a new OAuthParamList around obj.GetTokenCache(), so every
					// read returns a different wrapper object.
					return new OAuthParamList(obj.GetTokenCache(), false);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}
		
		/// <summary>
		/// This property includes a set of properties related to proxy access.
		/// </summary>
		[Category("OAuth")]
		[Description("This property includes a set of properties related to proxy access.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Proxy Proxy {
			get {
				try {
					ProxySettings val = obj.HA();
					// Same null handling as Firewall: a null engine value becomes null, otherwise
					// a fresh Proxy wrapper is returned.
					return  val == null ? null : new Proxy(val);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
			set {
				try {
					// A null assignment is passed to the engine as null without calling Unwrap.
					obj.Kq((value == null) ? null : value.Unwrap());
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}
		
		/// <summary>
		/// Designer serialization of Proxy happens only when the getter returns non-null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() { return this.Proxy != null; }
		
		/// <summary>
		/// This property specifies the refresh token received from or sent to the authorization server. 
		/// </summary>
		[Category("OAuth")]
		[Description("This property specifies the refresh token received from or sent to the authorization server.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string RefreshToken {
			get {
				try {
					return obj.GetRefreshToken();
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
			set {
				try {
					obj.SetRefreshToken(value);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the URL where the user (browser) returns after authenticating. 
		/// </summary>
		[Category("OAuth")]
		[Description("This property includes the URL where the user (browser) returns after authenticating.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ReturnURL {
			get {
				try {
					// ReturnURL reads and writes the engine's redirect URI; the constructor
					// cleared it to an empty string.
					return obj.GetRedirectUri();
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
			set {
				try {
					obj.SetRedirectUri(value);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the URL of the authorization server. 
		/// </summary>
		[Category("OAuth")]
		[Description("This property includes the URL of the authorization server.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ServerAuthURL {
			get {
				try {
					return obj.GetServerAuthUrl();
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
			set {
				try {
					obj.SetServerAuthUrl(value);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the URL used to obtain the access token. 
		/// </summary>
		[Category("OAuth")]
		[Description("This property includes the URL used to obtain the access token.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ServerTokenURL {
			get {
				try {
					return obj.GetServerTokenUrl();
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
			set {
				try {
					obj.SetServerTokenUrl(value);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}

		/// <summary>
		/// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate. 
		/// </summary>
		[Category("OAuth")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf",
		"System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					CertificateHandle2 val = obj.xj();
					// A null engine certificate is returned as null; otherwise each read wraps the
					// handle in a new Certificate.
					return  val == null ? null : new Certificate(val);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
			set {
				try {
					obj.jx((value == null) ? null : value.Unwrap());
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}
		
		/// <summary>
		/// The accepted server certificate is serialized by the designer only when one is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() { return this.SSLAcceptServerCert != null; }

		/// <summary>
		/// The certificate to be used during SSL negotiation. 
		/// </summary>
		[Category("OAuth")]
		[Description("The certificate to be used during SSL negotiation.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf",
		"System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert {
			get {
				try {
					CertificateHandle2 val = obj.xg();
					return  val == null ? null : new Certificate(val);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
			set {
				try {
					obj.jj((value == null) ? null : value.Unwrap());
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}
		
		/// <summary>
		/// The client certificate is serialized by the designer only when one is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() { return this.SSLCert != null; }

		/// <summary>
		/// This specifies the SSL/TLS implementation to use. 
		/// </summary>
		[Category("OAuth")]
		[Description("This specifies the SSL/TLS implementation to use.")]
		[DefaultValue(OauthSSLProviders.sslpAutomatic)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public OauthSSLProviders SSLProvider {
			get {
				try {
					// Cast from the engine's integer with no range check; the constructor gave it
					// 0 through js(0).
					return (OauthSSLProviders)obj.xo();
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
			set {
				try {
					obj.js((int)value);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}

		/// <summary>
		/// The server certificate for the last established connection. 
		/// </summary>
		[Category("OAuth")]
		[Description("The server certificate for the last established connection.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public Certificate SSLServerCert {
			get {
				try {
					CertificateHandle2 val = obj.mD();
					// Read-only; reports the certificate from the engine's mD(), wrapped in a new
					// Certificate when non-null.
					return  val == null ? null : new Certificate(val);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}
		
		/// <summary>
		/// Always false, so the designer never writes this read-only certificate into generated
		/// code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() { return false; }

		/// <summary>
		/// A timeout for the component.
		/// </summary>
		[Category("OAuth")]
		[Description("A timeout for the component.")]
		[DefaultValue(60)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int Timeout {
			get {
				try {
					// The getter goes through the ITimeoutProvider interface, while the setter
					// calls U on obj, the same call that gave the starting value 60 in the
					// constructor.
					return ((ITimeoutProvider)obj).o();
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
			set {
				try {
					obj.U(value);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the contents of the last response from the server. 
		/// </summary>
		[Category("OAuth")]
		[Description("This property includes the contents of the last response from the server.")]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] TransferredDataB {
			get {
				try {
					// Returns the engine's io() result directly, without copying it here.
					return obj.io();
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}
		
		/// <summary>
		/// This property includes the contents of the last response from the server.
		/// </summary>
		[Category("OAuth")]
		[Description("This property includes the contents of the last response from the server.")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string TransferredData {
			get {
				try {
					// Converts the same io() bytes on every read, using the same obj.p() value
					// that the Fire* methods put in their args' Charset.
					return TextCodec.i(obj.io(), obj.p());
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the full set of headers as received from the server. 
		/// </summary>
		[Category("OAuth")]
		[Description("This property includes the full set of headers as received from the server.")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string TransferredHeaders {
			get {
				try {
					// Read-only; returns the engine's iA() string.
					return obj.iA();
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}

		/// <summary>
		/// This property specifies if Proof Key for Code Exchange (PKCE) should be used. 
		/// </summary>
		[Category("OAuth")]
		[Description("This property specifies if Proof Key for Code Exchange (PKCE) should be used.")]
		[DefaultValue(false)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool UsePKCE {
			get {
				try {
					// Backed by the engine's PKCE flag, which the constructor set to false.
					return obj.UsesPkce();
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
			set {
				try {
					obj.SetPkceEnabled(value);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the local port on which the embedded web server listens. 
		/// </summary>
		[Category("OAuth")]
		[Description("This property includes the local port on which the embedded web server listens.")]
		[DefaultValue(0)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int WebServerPort {
			get {
				try {
					// The constructor set the port to 0 through SetWebServerPort(0).
					return obj.GetWebServerPort();
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
			set {
				try {
					obj.SetWebServerPort(value);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}

		/// <summary>
		/// This property includes the certificate with the private key to use when a Secure Sockets Layer (SSL) is enabled. 
		/// </summary>
		[Category("OAuth")]
		[Description("This property includes the certificate with the private key to use when a Secure Sockets Layer (SSL) is enabled.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf",
		"System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate WebServerSSLCert {
			get {
				try {
					// A null certificate handle is returned as null; otherwise each read wraps it
					// in a new Certificate.
					CertificateHandle2 val = obj.GetCertificate();
					return  val == null ? null : new Certificate(val);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
			set {
				try {
					obj.SetCertificate((value == null) ? null : value.Unwrap());
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}
		
		/// <summary>
		/// Serialized by the designer only when a web server certificate is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeWebServerSSLCert() { return this.WebServerSSLCert != null; }

		/// <summary>
		/// This property specifies whether the web server requires Secure Sockets Layer (SSL) connections. 
		/// </summary>
		[Category("OAuth")]
		[Description("This property specifies whether the web server requires Secure Sockets Layer (SSL) connections.")]
		[DefaultValue(false)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool WebServerSSLEnabled {
			get {
				try {
					// Backed by the engine's HTTPS flag, which the constructor set to false.
					return obj.IsHttps();
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
			set {
				try {
					obj.SetHttps(value);
				}
				catch(EngineException e) {
					throw new GardeLiaOauthException(e);
				}
			}
		}

		#region AddCookie

		/// <summary>
		/// Convenience overload; passes CancellationToken.None, so the guard wait and the engine
		/// call cannot be cancelled through a token.
		/// </summary>
		public Task AddCookie(string cookieName, string cookieValue) { return AddCookie(cookieName, cookieValue, System.Threading.CancellationToken.None); }

		
		/// <summary>
		/// Every async method follows this shape: license check, per-method guard, hand the token
		/// to the inner object, run, then clear the token and release the guard in finally. An
		/// EngineException is rethrown as GardeLiaOauthException unless it wraps a cancellation.
		/// </summary>
		public async Task AddCookie(string cookieName, string cookieValue, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				// Cancelling the token while waiting throws OperationCanceledException, which is
				// not an EngineException and so reaches the caller unwrapped; acquired is still
				// false, so finally does not release a slot that was never taken. After disposal
				// the guard is skipped entirely.
				if (!this.disposed) { await this.AddCookieGuard.WaitAsync(cancellationToken); acquired = true; }
				
				// The token is stored on the engine object rather than passed to the call itself,
				// and finally sets it back to CancellationToken.None.
				obj.c(cancellationToken);
				// V is reached through the HttpClientConnection view of the engine, like the
				// FollowRedirects getter.
				await ((HttpClientConnection)obj).V(cookieName, cookieValue);
			}

			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaOauthException(e);
			}
			finally {
				obj.c(System.Threading.CancellationToken.None);
				// Released only when this call took the guard and the component has not been
				// disposed since, which keeps Release away from a semaphore that Dispose has
				// already disposed.
				if (!this.disposed && acquired) this.AddCookieGuard.Release();
			}
		}
		#endregion

		#region AddParam

		/// <summary>
		/// Convenience overload with no cancellation.
		/// </summary>
		public Task AddParam(string paramName, string paramValue) { return AddParam(paramName, paramValue, System.Threading.CancellationToken.None); }

		
		public async Task AddParam(string paramName, string paramValue, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				if (!this.disposed) { await this.AddParamGuard.WaitAsync(cancellationToken); acquired = true; }
				
				obj.c(cancellationToken);
				// The name and value go to the engine's SetCacheEntry.
				await obj.SetCacheEntry(paramName, paramValue);
			}

			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaOauthException(e);
			}
			finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.AddParamGuard.Release();
			}
		}
		#endregion

		#region Config

		/// <summary>
		/// Convenience overload with no cancellation.
		/// </summary>
		public Task<string> Config(string configurationString) { return Config(configurationString, System.Threading.CancellationToken.None); }

		
		public async Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken) {
			string retval;
			// Five keys are handled before the license check and the guard. The four returned
			// directly are matched with ordinal, case-sensitive equality, so "nodeid" goes on to
			// the engine instead. A null string matches none of them and goes on to obj.k(null).
			if (configurationString == "NodeID") {
				// Returned without RTKCheck, without the guard and without the engine.
				return NodeIdentity2.g();
			}
			else if (configurationString == "BuildInfo") {
				// The build and major version strings are constants, returned without consulting
				// the engine.
				return "22.0.8648";
			}
			else if (configurationString == "MajorVersion" ) {
				return "22";
			}
			else if (configurationString == "LicenseInfo") {
				// Passes the current rtk, which may be null when no key has been given or derived
				// yet.
				return LicenseHelper.j(75, typeof(Oauth), this.rtk, "");
			}
			else if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				// This key is matched case-insensitively after leading whitespace and needs '='
				// after its first character. " usefipscompliantapi=true" matches, so
				// LicenseHelper.t runs and the string then still goes to the engine;
				// "UseFIPSCompliantAPI" alone has no '=' and goes to the engine without that call.
				LicenseHelper.t(this.rtk);
			}
			RTKCheck();
			bool acquired = false;
			try {
				if (!this.disposed) { await this.ConfigGuard.WaitAsync(cancellationToken); acquired = true; }
				
				obj.c(cancellationToken);
				// Every other string, and the UseFIPSCompliantAPI setting, is handled by the
				// engine's k, and its result is what Config returns.
				retval = await obj.k(configurationString);
			}

			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaOauthException(e);
			}
			finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.ConfigGuard.Release();
			}
			return retval;
		}
		#endregion

		#region DoEvents

		/// <summary>
		/// This method processes OAuth events and messages. 
		/// </summary>
		public Task DoEvents() { return DoEvents(System.Threading.CancellationToken.None); }
		
		/// <summary>
		/// This method processes OAuth events and messages. 
		/// </summary>
		public async Task DoEvents(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				if (!this.disposed) { await this.DoEventsGuard.WaitAsync(cancellationToken); acquired = true; }
				
				obj.c(cancellationToken);
				// Runs the engine's t() under the DoEvents guard with the caller's token.
				await obj.t();
			}

			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaOauthException(e);
			}
			finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.DoEventsGuard.Release();
			}
		}
		#endregion

		#region GetAuthorization

		/// <summary>
		/// This method triggers the process of requesting authorization. 
		/// </summary>
		public Task<string> GetAuthorization() { return GetAuthorization(System.Threading.CancellationToken.None); }
		
		/// <summary>
		/// This method triggers the process of requesting authorization. 
		/// </summary>
		public async Task<string> GetAuthorization(System.Threading.CancellationToken cancellationToken) {
			string retval;
			RTKCheck();
			bool acquired = false;
			try {
				if (!this.disposed) { await this.GetAuthorizationGuard.WaitAsync(cancellationToken); acquired = true; }
				
				obj.c(cancellationToken);
				// The value returned to the caller is whatever GetAuthorizationHeader produces;
				// this class does not store it in any property.
				retval = await obj.GetAuthorizationHeader();
			}

			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaOauthException(e);
			}
			finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.GetAuthorizationGuard.Release();
			}
			return retval;
		}

		/// <summary>
		/// This method returns the authorization URL. 
		/// </summary>
		public Task<string> GetAuthorizationURL() { return GetAuthorizationURL(System.Threading.CancellationToken.None); }
		
		/// <summary>
		/// This method returns the authorization URL. 
		/// </summary>
		public async Task<string> GetAuthorizationURL(System.Threading.CancellationToken cancellationToken) {
			string retval;
			RTKCheck();
			bool acquired = false;
			try {
				if (!this.disposed) { await this.GetAuthorizationURLGuard.WaitAsync(cancellationToken); acquired = true; }
				
				obj.c(cancellationToken);
				// Returns the result of BuildAuthorizationUrl as produced, under a guard separate
				// from GetAuthorization, so the two can run at the same time.
				retval = await obj.BuildAuthorizationUrl();
			}

			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaOauthException(e);
			}
			finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.GetAuthorizationURLGuard.Release();
			}
			return retval;
		}
		#endregion

		#region GetParam

		/// <summary>
		/// Convenience overload with no cancellation.
		/// </summary>
		public Task<string> GetParam(string paramName) { return GetParam(paramName, System.Threading.CancellationToken.None); }

		
		public async Task<string> GetParam(string paramName, System.Threading.CancellationToken cancellationToken) {
			string retval;
			RTKCheck();
			bool acquired = false;
			try {
				if (!this.disposed) { await this.GetParamGuard.WaitAsync(cancellationToken); acquired = true; }
				
				obj.c(cancellationToken);
				// Looks up the name through the engine's FindCacheValueAsync and returns its
				// result unchanged.
				retval = await obj.FindCacheValueAsync(paramName);
			}

			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaOauthException(e);
			}
			finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.GetParamGuard.Release();
			}
			return retval;
		}
		#endregion

		#region Interrupt

		/// <summary>
		/// Convenience overload with no cancellation.
		/// </summary>
		public Task Interrupt() { return Interrupt(System.Threading.CancellationToken.None); }

		
		public async Task Interrupt(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				// Interrupt has its own guard, so it can run while another method still holds its
				// guard; only a second Interrupt call waits here.
				if (!this.disposed) { await this.InterruptGuard.WaitAsync(cancellationToken); acquired = true; }
				
				obj.c(cancellationToken);
				// The engine's CancelAsync is awaited under the caller's token, which the engine
				// holds until finally clears it.
				await obj.CancelAsync();
			}

			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaOauthException(e);
			}
			finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.InterruptGuard.Release();
			}
		}
		#endregion

		#region Reset

		/// <summary>
		/// Convenience overload with no cancellation.
		/// </summary>
		public Task Reset() { return Reset(System.Threading.CancellationToken.None); }

		
		public async Task Reset(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				if (!this.disposed) { await this.ResetGuard.WaitAsync(cancellationToken); acquired = true; }
				
				obj.c(cancellationToken);
				// The engine's ResetAsync runs under the Reset guard only; other methods are not
				// blocked while it runs.
				await obj.ResetAsync();
			}

			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaOauthException(e);
			}
			finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.ResetGuard.Release();
			}
		}
		#endregion

		#region StartWebServer

		/// <summary>
		/// This method starts the embedded web server. 
		/// </summary>
		public Task StartWebServer() { return StartWebServer(System.Threading.CancellationToken.None); }
		
		/// <summary>
		/// This method starts the embedded web server. 
		/// </summary>
		public async Task StartWebServer(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				if (!this.disposed) { await this.StartWebServerGuard.WaitAsync(cancellationToken); acquired = true; }
				
				obj.c(cancellationToken);
				// Start and stop use different guards, so a StartWebServer call and a
				// StopWebServer call are not kept apart from each other here.
				await obj.StartWebServer();
			}

			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaOauthException(e);
			}
			finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.StartWebServerGuard.Release();
			}
		}
		#endregion

		#region StopWebServer

		/// <summary>
		/// This method stops the embedded web server.
		/// </summary>
		public Task StopWebServer() { return StopWebServer(System.Threading.CancellationToken.None); }
		
		/// <summary>
		/// This method stops the embedded web server.
		/// </summary>
		public async Task StopWebServer(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				if (!this.disposed) { await this.StopWebServerGuard.WaitAsync(cancellationToken); acquired = true; }
				
				obj.c(cancellationToken);
				// Stops through the engine's StopWebServer; the token is cleared in finally as in
				// every other async method.
				await obj.StopWebServer();
			}

			catch(EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaOauthException(e);
			}
			finally {
				obj.c(System.Threading.CancellationToken.None);
				if (!this.disposed && acquired) this.StopWebServerGuard.Release();
			}
		}
		#endregion
	}
}
