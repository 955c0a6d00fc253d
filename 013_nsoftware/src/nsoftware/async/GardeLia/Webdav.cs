/*
 * Exposes a WebDAV client as an async, designer-friendly component that forwards every request,
 * setting and result to one FtpClient.DavSession held in obj. The constructor first pushes default
 * settings into that session and then runs one of several license checks; RTKCheck repeats the
 * runtime-key check at the start of most public calls until it has passed once. Each async
 * operation waits on its own SemaphoreSlim, hands the caller's token to the session, runs the
 * session call, and turns engine failures into the public Webdav exception, except for
 * cancellation, which passes through unwrapped. The session calls back into the Fire methods,
 * which build event args and run user handlers either directly or through the InvokeThrough
 * context. Dispose releases the license, the session and every guard.
 */
using nsoftware.@async.GardeLia;
using nsoftware;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Threading;
namespace nsoftware.@async.GardeLia{
	/// <summary>
	/// LicenseManager.Validate(typeof(Webdav), this) in the constructor finds its license provider
	/// through this attribute, so removing it changes which provider validates the component.
	/// </summary>
	[LicenseProvider(typeof(WebdavExtraValues))]
	[DefaultEvent("OnTransfer")]
	public class Webdav : System.ComponentModel.Component, FtpClient.IDirectoryEvents, FtpClient.ISslEvents { 
		/// <summary>
		/// Static, so every instance passes the same key to LicenseManager.LockContext and
		/// UnlockContext; unlocking needs the same object that was used to lock.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// The session behind every property, method and event-args Charset in this class; it is
		/// created in the constructor and disposed in MyDispose.
		/// </summary>
		private FtpClient.DavSession obj;
		/// <summary>
		/// Handed to the session at construction and also taken as the monitor by InvokeEvent, so
		/// the same object is locked on both sides of an event dispatch.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime license key; null or empty means none has been supplied, and RuntimeLicense may
		/// fill it lazily from the license helper.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Set once by Dispose; after that the async methods stop waiting on or releasing their
		/// guards, because the semaphores have been disposed.
		/// </summary>
		private bool disposed = false;
		/// <summary>
		/// Becomes true after a runtime-key check has run to completion, or at construction when
		/// ILicenseGate.T() succeeds, so RTKCheck does its work at most once per instance.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Static and never assigned in this class, so GetHttpContext falls back to
		/// GetHttpContextBase unless it is set elsewhere.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// One guard per public async method, each allowing a single holder: two concurrent calls
		/// to the same method run one after the other, but calls to different methods, such as
		/// Interrupt during GetResource, are not serialized by these guards.
		/// </summary>
		private SemaphoreSlim AddCookieGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim AddNamespaceGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ConfigGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim CopyResourceGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim DeleteResourceGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim DoEventsGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim FindPropertiesGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim FindPropertyNamesGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim GetPropertyGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim GetResourceGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim InterruptGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ListDirectoryGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim LockResourceGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim MakeDirectoryGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim MoveResourceGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim PatchPropertiesGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim PostToResourceGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim PutResourceGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ResetGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim SetDownloadStreamGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim SetPropertyGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim SetUploadStreamGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim UnLockResourceGuard = new SemaphoreSlim(1, 1);

		/// <summary>
		/// Returns the cached httpCtx when set, otherwise GetHttpContextBase's result; any
		/// exception while doing so gives null, which makes the constructor skip its
		/// runtime-context license branch.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch { return null; }
		}

		/// <summary>
		/// Returns null, so with httpCtx unset the constructor's runtime-context branch is not
		/// taken.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Walks the InnerException chain and rethrows the first TaskCanceledException found.
		/// Without this a cancelled call would surface as an GardeLiaWebdavException and callers
		/// testing for cancellation would miss it. If none is found the method returns and the
		/// caller wraps the original.
		/// </summary>
		private void CheckCancelException(Exception e) {
			// Example: an EngineException whose InnerException is an AggregateException wrapping a
			// TaskCanceledException makes the loop stop on the third link and throw that
			// TaskCanceledException object itself.
			for (Exception ee = e; ee != null; ee = ee.InnerException) {
				if (ee is TaskCanceledException) {
					throw ee;
				}
			}
		}

		/// <summary>
		/// The parameterless, key-only and container-only constructors all chain to
		/// Webdav(IContainer, string) with null for whatever they omit.
		/// </summary>
		public Webdav() : this(null, null) { }
		public Webdav(string rtk) : this(null, rtk) { }
		public Webdav(IContainer container): this(container, null)
		{
		}

		/// <summary>
		/// Builds the session and applies defaults before licensing, so a license failure thrown
		/// from LicenseManager.Validate or RTKCheck still leaves obj set and Dispose able to
		/// release it.
		/// </summary>
		public Webdav(IContainer container, string rtk)
		{
			// Adding to the container makes the container's own disposal dispose this component as
			// well.
			if (container != null) container.Add(this);
			try {
				// syncObj has to exist before the session because the session receives it in its
				// constructor.
				syncObj = new object();
				obj = new FtpClient.DavSession(this, syncObj);
				obj.n("GardeLia");
				((FtpClient.ILicenseGate)obj).T("8648");
				// These values match the DefaultValue attributes on the properties further down,
				// for example "" for Accept, 0 for Depth, "write" for LockType, 60 for Timeout and
				// 0L for TransferredDataLimit, so a freshly built component equals what the
				// designer treats as unchanged.
				obj.tD("");
				obj.tH("");
				obj.ts(0);
				obj.SetDepth(0);
				obj.tO(0);
				obj.SetCurrentTarget("");
				obj.SetOwner("");
				obj.SetLockScope("");
				obj.SetTimeout(0);
				obj.SetLockToken("");
				obj.SetLockType("write");
				obj.SetAuthPassword("");
				obj.js(0);
				obj.U(60);
				obj.tB(0L);
				obj.SetAuthUser("");
			} catch (FtpClient.EngineException) { }
			// Exactly one license path runs: the gate check first, then an explicit runtime key,
			// then a runtime-context validation, and otherwise the standard
			// LicenseManager.Validate.
			if (FtpClient.ILicenseGate.T()) {
				rtk_pass = true;
			} else if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Locking on typeof(LicenseManager) keeps two instances in this branch from
				// interleaving their swaps of the global CurrentContext.
				lock (typeof(System.ComponentModel.LicenseManager)) {
					System.ComponentModel.LicenseContext context = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						// The context is replaced only for the single Validate call; the finally
						// block puts the saved context back, and any validation exception in this
						// branch is swallowed, leaving lob unset.
						LicenseManager.CurrentContext = new FtpClient.RuntimeLicenseContext2();
						// LockContext keeps other code from changing LicenseManager.CurrentContext
						// until UnlockContext is called with the same licenseManagerLock.
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Webdav), this);
					} catch (Exception) {
					} finally {
						// Unlock has to come before restoring the saved context, since setting
						// CurrentContext while it is locked throws.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = context;
					}
				}
			} else {
				// LicenseManager.Validate throws LicenseException when no valid license is found,
				// so this constructor fails; on success the returned License is kept in lob and
				// disposed in MyDispose.
				lob = LicenseManager.Validate(typeof(Webdav), this);
			}
		}

		#region Properties

		[ DefaultValue("GardeLia 2022 - www.nsoftware.example")]
		[ ParenthesizePropertyName(true)]
		[ Description("Information about the component. Click to visit the product web page.")]
		[ Editor("nsoftware.async.GardeLia.AboutWebdavTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About {
			// A fixed display string; the empty setter lets the designer assign the property
			// without changing anything.
			get { return "GardeLia 2022 [Build 8648]"; }
			set {  }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("WebDAV")]
		[DefaultValue("")]

		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			get {
				// A key already stored wins, whether it came from the constructor, the setter or
				// an earlier get.
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int cp = 0;
					// Asks the license helper for a key; a failure is swallowed, so the getter
					// never throws and rtk may stay null.
					rtk = FtpClient.LicenseHelper.t(61, typeof(Webdav), ref cp);
				} catch (Exception) {
				}
				// A null key reads back as "", never as null.
				return rtk ?? "";
			}
			set {
				// Null and "" are ignored and leave the current key in place.
				if (value != null && value.Length > 0) rtk = value;
				// "-" clears the key: the line above first stores "-", then this line resets rtk
				// to null, so the next get asks the helper again.
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// Runs the helper check with the current rtk, which may be null; if the helper throws,
		/// rtk_pass stays false and the next public call checks again.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				FtpClient.LicenseHelper.j(61, typeof(Webdav), rtk);
				rtk_pass = true;
			}
		}

		#endregion

		/// <summary>
		/// Safe to repeat: lob is nulled after disposal so the license is released only once, while
		/// obj.Dispose is called on every Dispose.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// MyDispose runs before the disposed test, so every Dispose call reaches the session,
		/// while the guards below are disposed only on the first call.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
				// Marked disposed before the guards are disposed, so async methods that start
				// afterwards skip WaitAsync rather than touch a disposed semaphore.
				if (!disposed) {
					disposed = true;
					AddCookieGuard.Dispose();
					AddNamespaceGuard.Dispose();
					ConfigGuard.Dispose();
					CopyResourceGuard.Dispose();
					DeleteResourceGuard.Dispose();
					DoEventsGuard.Dispose();
					FindPropertiesGuard.Dispose();
					FindPropertyNamesGuard.Dispose();
					GetPropertyGuard.Dispose();
					GetResourceGuard.Dispose();
					InterruptGuard.Dispose();
					ListDirectoryGuard.Dispose();
					LockResourceGuard.Dispose();
					MakeDirectoryGuard.Dispose();
					MoveResourceGuard.Dispose();
					PatchPropertiesGuard.Dispose();
					PostToResourceGuard.Dispose();
					PutResourceGuard.Dispose();
					ResetGuard.Dispose();
					SetDownloadStreamGuard.Dispose();
					SetPropertyGuard.Dispose();
					SetUploadStreamGuard.Dispose();
					UnLockResourceGuard.Dispose();
				}
			} finally {
				// In finally so Component's own cleanup, such as leaving its container and raising
				// Disposed, still runs when disposing the session throws.
				base.Dispose(disposing);
			}
		}


		/// <summary>
		/// Each public operation has a token-less overload like this one that passes
		/// CancellationToken.None, which cannot cancel the guard wait or the operation.
		/// </summary>
		public Task AddCookie(string cookieName, string cookieValue)
		{
			return AddCookie(cookieName, cookieValue, CancellationToken.None);
		}

		/// <summary>
		/// Every async operation below follows this sequence: license check, guard wait, token
		/// handed to the session, session call, engine error translation, then token reset and
		/// guard release in finally.
		/// </summary>
		public async Task AddCookie(string cookieName, string cookieValue, CancellationToken cancellationToken)
		{
			bool acquired = false;
			try {
				// Throws from the license helper until one check succeeds; that happens before the
				// guard is taken, so a license failure never holds a guard.
				RTKCheck();
				// A token cancelled while waiting throws here before acquired is set and before
				// the inner try, so no Release happens for a slot that was never taken.
				if (!disposed) { await AddCookieGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
				try { 
					// The caller's token is passed to the session before the call so the running
					// operation can be cancelled with it.
					obj.c(cancellationToken);
					// Cookies go through the session's HttpClientConnection view, so obj has to
					// support that cast.
					await ((FtpClient.HttpClientConnection)obj).V(cookieName,cookieValue).ConfigureAwait(false);
				} catch (FtpClient.EngineException ex) {
						// Cancellation found anywhere in the exception chain is rethrown as is;
						// every other engine failure becomes the public GardeLiaWebdavException
						// with the engine exception inside.
						CheckCancelException(ex);
						throw new GardeLiaWebdavException(ex);
				} finally { 
					// Passes CancellationToken.None back to the session on every exit path,
					// whether the call succeeded, failed or was cancelled.
					obj.c(CancellationToken.None);
					// Release needs both tests: acquired is false when the guard was skipped
					// because the component was already disposed, and disposed is rechecked
					// because Dispose may have run while the operation was awaited, leaving the
					// semaphore disposed.
					if (!disposed && acquired) AddCookieGuard.Release();
				}
			}
			catch (Exception ex) {
				// Rethrows unchanged, so the caller sees the same exception object and stack as
				// the inner block produced.
				throw;
			}
		}
		public Task AddNamespace(string prefix, string namespaceURI)
		{
			return AddNamespace(prefix, namespaceURI, CancellationToken.None);
		}

		/// <summary>
		/// Registers a prefix and namespace URI with the session; the result is visible afterwards
		/// through the Namespaces collection.
		/// </summary>
		public async Task AddNamespace(string prefix, string namespaceURI, CancellationToken cancellationToken)
		{
			bool acquired = false;
			try {
				RTKCheck();
				if (!disposed) { await AddNamespaceGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
				try { 
					obj.c(cancellationToken);
					// The session stores the pair through its AddHeaderAsync call, and Namespaces
					// reads the same store back through GetHeaders.
					await obj.AddHeaderAsync(prefix,namespaceURI).ConfigureAwait(false);
				} catch (FtpClient.EngineException ex) {
						CheckCancelException(ex);
						throw new GardeLiaWebdavException(ex);
				} finally { 
					obj.c(CancellationToken.None);
					if (!disposed && acquired) AddNamespaceGuard.Release();
				}
			}
			catch (Exception ex) {
				throw;
			}
		}
		public Task<string> Config(string configurationString)
		{
			return Config(configurationString, CancellationToken.None);
		}

		/// <summary>
		/// Some keys are answered locally and the rest go to the session; the string returned is
		/// whatever the chosen path produces.
		/// </summary>
		public async Task<string> Config(string configurationString, CancellationToken cancellationToken)
		{
			bool acquired = false;
			try {
				// These comparisons are exact and case-sensitive: "NodeID" is answered here, but
				// "nodeid" falls through to the session call below.
				if (configurationString == "NodeID")
				{
					return FtpClient.NodeIdentity2.g();
				}
				if (configurationString == "BuildInfo")
				{
					// BuildInfo and MajorVersion are fixed literals that do not consult the
					// session.
					return "22.0.8648";
				}
				if (configurationString == "MajorVersion")
				{
					return "22";
				}
				if (configurationString == "LicenseInfo")
				{
					// Answered before RTKCheck, so license details can be read even when the
					// runtime-key check would fail; rtk may be null here.
					return FtpClient.LicenseHelper.j(61, typeof(Webdav), rtk, "");
				}
				// Matches after trimming leading whitespace and ignoring case, and needs an '='
				// past the first character: "  usefipscompliantapi=true" qualifies, while
				// "UseFIPSCompliantAPI" alone does not; the string is still forwarded to the
				// session below.
				if ((configurationString != null) && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && (configurationString.IndexOf('=') > 0))
					FtpClient.LicenseHelper.t(rtk);
				// Placed after the locally answered keys, so only settings that reach the session
				// require the runtime-key check.
				RTKCheck();
				string s;
				if (!disposed) { await ConfigGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
				try { 
					obj.c(cancellationToken);
					// Any configuration string not answered above, including null, is passed to
					// the session unchanged.
					s = await obj.k(configurationString).ConfigureAwait(false);
				} catch (FtpClient.EngineException ex) {
						CheckCancelException(ex);
						throw new GardeLiaWebdavException(ex);
				} finally { 
					obj.c(CancellationToken.None);
					if (!disposed && acquired) ConfigGuard.Release();
				}
				// Only reached when the session call returned, so s is always assigned here.
				return s;
			}
			catch (Exception ex) {
				throw;
			}
		}
		public Task CopyResource(string sourceResourceURI, string destinationResourceURI)
		{
			return CopyResource(sourceResourceURI, destinationResourceURI, CancellationToken.None);
		}

		/// <summary>
		/// Source and destination URIs are passed to the session in that order; the session
		/// performs the copy.
		/// </summary>
		public async Task CopyResource(string sourceResourceURI, string destinationResourceURI, CancellationToken cancellationToken)
		{
			bool acquired = false;
			try {
				RTKCheck();
				if (!disposed) { await CopyResourceGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
				try { 
					obj.c(cancellationToken);
					await obj.CopyAsync(sourceResourceURI,destinationResourceURI).ConfigureAwait(false);
				} catch (FtpClient.EngineException ex) {
						CheckCancelException(ex);
						throw new GardeLiaWebdavException(ex);
				} finally { 
					obj.c(CancellationToken.None);
					if (!disposed && acquired) CopyResourceGuard.Release();
				}
			}
			catch (Exception ex) {
				throw;
			}
		}
		public Task DeleteResource(string resourceURI)
		{
			return DeleteResource(resourceURI, CancellationToken.None);
		}

		/// <summary>
		/// Deletes through the session; failures other than cancellation arrive as the public
		/// Webdav exception.
		/// </summary>
		public async Task DeleteResource(string resourceURI, CancellationToken cancellationToken)
		{
			bool acquired = false;
			try {
				RTKCheck();
				if (!disposed) { await DeleteResourceGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
				try { 
					obj.c(cancellationToken);
					await obj.DeleteAsync(resourceURI).ConfigureAwait(false);
				} catch (FtpClient.EngineException ex) {
						CheckCancelException(ex);
						throw new GardeLiaWebdavException(ex);
				} finally { 
					obj.c(CancellationToken.None);
					if (!disposed && acquired) DeleteResourceGuard.Release();
				}
			}
			catch (Exception ex) {
				throw;
			}
		}
		public Task DoEvents()
		{
			return DoEvents(CancellationToken.None);
		}

		/// <summary>
		/// Takes no arguments besides the token; the whole operation is the session's t() call
		/// under the DoEvents guard.
		/// </summary>
		public async Task DoEvents(CancellationToken cancellationToken)
		{
			bool acquired = false;
			try {
				RTKCheck();
				if (!disposed) { await DoEventsGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
				try { 
					obj.c(cancellationToken);
					await obj.t().ConfigureAwait(false);
				} catch (FtpClient.EngineException ex) {
						CheckCancelException(ex);
						throw new GardeLiaWebdavException(ex);
				} finally { 
					obj.c(CancellationToken.None);
					if (!disposed && acquired) DoEventsGuard.Release();
				}
			}
			catch (Exception ex) {
				throw;
			}
		}
		public Task FindProperties(string resourceURI)
		{
			return FindProperties(resourceURI, CancellationToken.None);
		}

		/// <summary>
		/// Results are not returned by this method; they come through OnResourceProperties and the
		/// Properties collection, as far as the session reports them.
		/// </summary>
		public async Task FindProperties(string resourceURI, CancellationToken cancellationToken)
		{
			bool acquired = false;
			try {
				RTKCheck();
				if (!disposed) { await FindPropertiesGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
				try { 
					obj.c(cancellationToken);
					await obj.PropFindAsync(resourceURI).ConfigureAwait(false);
				} catch (FtpClient.EngineException ex) {
						CheckCancelException(ex);
						throw new GardeLiaWebdavException(ex);
				} finally { 
					obj.c(CancellationToken.None);
					if (!disposed && acquired) FindPropertiesGuard.Release();
				}
			}
			catch (Exception ex) {
				throw;
			}
		}
		public Task FindPropertyNames(string resourceURI)
		{
			return FindPropertyNames(resourceURI, CancellationToken.None);
		}

		/// <summary>
		/// Like FindProperties, returns nothing directly; names arrive through the session's
		/// callbacks and collections.
		/// </summary>
		public async Task FindPropertyNames(string resourceURI, CancellationToken cancellationToken)
		{
			bool acquired = false;
			try {
				RTKCheck();
				if (!disposed) { await FindPropertyNamesGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
				try { 
					obj.c(cancellationToken);
					await obj.PropNameAsync(resourceURI).ConfigureAwait(false);
				} catch (FtpClient.EngineException ex) {
						CheckCancelException(ex);
						throw new GardeLiaWebdavException(ex);
				} finally { 
					obj.c(CancellationToken.None);
					if (!disposed && acquired) FindPropertyNamesGuard.Release();
				}
			}
			catch (Exception ex) {
				throw;
			}
		}
		public Task<string> GetProperty(string propertyName)
		{
			return GetProperty(propertyName, CancellationToken.None);
		}

		/// <summary>
		/// The string comes straight from the session for the given property name; this wrapper
		/// adds no lookup of its own.
		/// </summary>
		public async Task<string> GetProperty(string propertyName, CancellationToken cancellationToken)
		{
			bool acquired = false;
			try {
				RTKCheck();
				string s;
				if (!disposed) { await GetPropertyGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
				try { 
					obj.c(cancellationToken);
					// Assigned only when the call completes; a failure leaves through the catch or
					// finally, so the return below never sees an unassigned s.
					s = await obj.GetPropertyValueAsync(propertyName).ConfigureAwait(false);
				} catch (FtpClient.EngineException ex) {
						CheckCancelException(ex);
						throw new GardeLiaWebdavException(ex);
				} finally { 
					obj.c(CancellationToken.None);
					if (!disposed && acquired) GetPropertyGuard.Release();
				}
				return s;
			}
			catch (Exception ex) {
				throw;
			}
		}
		public Task GetResource(string resourceURI)
		{
			return GetResource(resourceURI, CancellationToken.None);
		}

		/// <summary>
		/// The downloaded content reaches the caller through events and properties such as
		/// OnTransfer and TransferredData, not through the returned Task.
		/// </summary>
		public async Task GetResource(string resourceURI, CancellationToken cancellationToken)
		{
			bool acquired = false;
			try {
				RTKCheck();
				if (!disposed) { await GetResourceGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
				try { 
					obj.c(cancellationToken);
					await obj.GetAsync(resourceURI).ConfigureAwait(false);
				} catch (FtpClient.EngineException ex) {
						CheckCancelException(ex);
						throw new GardeLiaWebdavException(ex);
				} finally { 
					obj.c(CancellationToken.None);
					if (!disposed && acquired) GetResourceGuard.Release();
				}
			}
			catch (Exception ex) {
				throw;
			}
		}
		public Task Interrupt()
		{
			return Interrupt(CancellationToken.None);
		}

		/// <summary>
		/// Interrupt has its own guard, so it can run while another operation is holding a
		/// different guard.
		/// </summary>
		public async Task Interrupt(CancellationToken cancellationToken)
		{
			bool acquired = false;
			try {
				RTKCheck();
				if (!disposed) { await InterruptGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
				try { 
					obj.c(cancellationToken);
					await obj.xk().ConfigureAwait(false);
				} catch (FtpClient.EngineException ex) {
						CheckCancelException(ex);
						throw new GardeLiaWebdavException(ex);
				} finally { 
					obj.c(CancellationToken.None);
					if (!disposed && acquired) InterruptGuard.Release();
				}
			}
			catch (Exception ex) {
				throw;
			}
		}
		public Task ListDirectory(string resourceURI)
		{
			return ListDirectory(resourceURI, CancellationToken.None);
		}

		/// <summary>
		/// Entries are reported through OnDirList and collected in Resources; the session's
		/// AllPropAsync call performs the listing.
		/// </summary>
		public async Task ListDirectory(string resourceURI, CancellationToken cancellationToken)
		{
			bool acquired = false;
			try {
				RTKCheck();
				if (!disposed) { await ListDirectoryGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
				try { 
					obj.c(cancellationToken);
					await obj.AllPropAsync(resourceURI).ConfigureAwait(false);
				} catch (FtpClient.EngineException ex) {
						CheckCancelException(ex);
						throw new GardeLiaWebdavException(ex);
				} finally { 
					obj.c(CancellationToken.None);
					if (!disposed && acquired) ListDirectoryGuard.Release();
				}
			}
			catch (Exception ex) {
				throw;
			}
		}
		public Task LockResource(string resourceURI)
		{
			return LockResource(resourceURI, CancellationToken.None);
		}

		/// <summary>
		/// Lock settings such as LockOwner, LockScope, LockTimeout and LockType are read from the
		/// session, which holds them, so they need to be set before this call.
		/// </summary>
		public async Task LockResource(string resourceURI, CancellationToken cancellationToken)
		{
			bool acquired = false;
			try {
				RTKCheck();
				if (!disposed) { await LockResourceGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
				try { 
					obj.c(cancellationToken);
					await obj.LockAsync(resourceURI).ConfigureAwait(false);
				} catch (FtpClient.EngineException ex) {
						CheckCancelException(ex);
						throw new GardeLiaWebdavException(ex);
				} finally { 
					obj.c(CancellationToken.None);
					if (!disposed && acquired) LockResourceGuard.Release();
				}
			}
			catch (Exception ex) {
				throw;
			}
		}
		public Task MakeDirectory(string resourceURI)
		{
			return MakeDirectory(resourceURI, CancellationToken.None);
		}

		/// <summary>
		/// Creates the collection named by resourceURI through the session's MakeCollectionAsync.
		/// </summary>
		public async Task MakeDirectory(string resourceURI, CancellationToken cancellationToken)
		{
			bool acquired = false;
			try {
				RTKCheck();
				if (!disposed) { await MakeDirectoryGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
				try { 
					obj.c(cancellationToken);
					await obj.MakeCollectionAsync(resourceURI).ConfigureAwait(false);
				} catch (FtpClient.EngineException ex) {
						CheckCancelException(ex);
						throw new GardeLiaWebdavException(ex);
				} finally { 
					obj.c(CancellationToken.None);
					if (!disposed && acquired) MakeDirectoryGuard.Release();
				}
			}
			catch (Exception ex) {
				throw;
			}
		}
		public Task MoveResource(string sourceResourceURI, string destinationResourceURI)
		{
			return MoveResource(sourceResourceURI, destinationResourceURI, CancellationToken.None);
		}

		/// <summary>
		/// Source and destination are passed in that order to the session's MoveAsync.
		/// </summary>
		public async Task MoveResource(string sourceResourceURI, string destinationResourceURI, CancellationToken cancellationToken)
		{
			bool acquired = false;
			try {
				RTKCheck();
				if (!disposed) { await MoveResourceGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
				try { 
					obj.c(cancellationToken);
					await obj.MoveAsync(sourceResourceURI,destinationResourceURI).ConfigureAwait(false);
				} catch (FtpClient.EngineException ex) {
						CheckCancelException(ex);
						throw new GardeLiaWebdavException(ex);
				} finally { 
					obj.c(CancellationToken.None);
					if (!disposed && acquired) MoveResourceGuard.Release();
				}
			}
			catch (Exception ex) {
				throw;
			}
		}
		public Task PatchProperties(string resourceURI)
		{
			return PatchProperties(resourceURI, CancellationToken.None);
		}

		/// <summary>
		/// Sends through the session's PropPatchAsync; which property changes go out is decided by
		/// the session's own state, not by arguments here.
		/// </summary>
		public async Task PatchProperties(string resourceURI, CancellationToken cancellationToken)
		{
			bool acquired = false;
			try {
				RTKCheck();
				if (!disposed) { await PatchPropertiesGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
				try { 
					obj.c(cancellationToken);
					await obj.PropPatchAsync(resourceURI).ConfigureAwait(false);
				} catch (FtpClient.EngineException ex) {
						CheckCancelException(ex);
						throw new GardeLiaWebdavException(ex);
				} finally { 
					obj.c(CancellationToken.None);
					if (!disposed && acquired) PatchPropertiesGuard.Release();
				}
			}
			catch (Exception ex) {
				throw;
			}
		}
		public Task PostToResource(string resourceURI, byte[] postData)
		{
			return PostToResource(resourceURI, postData, CancellationToken.None);
		}

		/// <summary>
		/// The byte array is passed to the session together with the URI through PutAsync.
		/// </summary>
		public async Task PostToResource(string resourceURI, byte[] postData, CancellationToken cancellationToken)
		{
			bool acquired = false;
			try {
				RTKCheck();
				if (!disposed) { await PostToResourceGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
				try { 
					obj.c(cancellationToken);
					await obj.PutAsync(resourceURI,postData).ConfigureAwait(false);
				} catch (FtpClient.EngineException ex) {
						CheckCancelException(ex);
						throw new GardeLiaWebdavException(ex);
				} finally { 
					obj.c(CancellationToken.None);
					if (!disposed && acquired) PostToResourceGuard.Release();
				}
			}
			catch (Exception ex) {
				throw;
			}
		}
		public Task PutResource(string resourceURI)
		{
			return PutResource(resourceURI, CancellationToken.None);
		}

		/// <summary>
		/// Passes only the URI to the session's GetResourceAsync call.
		/// </summary>
		public async Task PutResource(string resourceURI, CancellationToken cancellationToken)
		{
			bool acquired = false;
			try {
				RTKCheck();
				if (!disposed) { await PutResourceGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
				try { 
					obj.c(cancellationToken);
					await obj.GetResourceAsync(resourceURI).ConfigureAwait(false);
				} catch (FtpClient.EngineException ex) {
						CheckCancelException(ex);
						throw new GardeLiaWebdavException(ex);
				} finally { 
					obj.c(CancellationToken.None);
					if (!disposed && acquired) PutResourceGuard.Release();
				}
			}
			catch (Exception ex) {
				throw;
			}
		}
		public Task Reset()
		{
			return Reset(CancellationToken.None);
		}

		/// <summary>
		/// Resets session state through ResetAsync under its own guard; a Reset does not wait for
		/// guards held by other methods.
		/// </summary>
		public async Task Reset(CancellationToken cancellationToken)
		{
			bool acquired = false;
			try {
				RTKCheck();
				if (!disposed) { await ResetGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
				try { 
					obj.c(cancellationToken);
					await obj.ResetAsync().ConfigureAwait(false);
				} catch (FtpClient.EngineException ex) {
						CheckCancelException(ex);
						throw new GardeLiaWebdavException(ex);
				} finally { 
					obj.c(CancellationToken.None);
					if (!disposed && acquired) ResetGuard.Release();
				}
			}
			catch (Exception ex) {
				throw;
			}
		}
		public Task SetDownloadStream(System.IO.Stream downloadStream)
		{
			return SetDownloadStream(downloadStream, CancellationToken.None);
		}

		/// <summary>
		/// The Stream argument is cast to FtpClient.StreamAdapter before the session sees it; a
		/// stream of another type throws InvalidCastException, which is not an EngineException and
		/// so is not wrapped.
		/// </summary>
		public async Task SetDownloadStream(System.IO.Stream downloadStream, CancellationToken cancellationToken)
		{
			bool acquired = false;
			try {
				RTKCheck();
				if (!disposed) { await SetDownloadStreamGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
				try { 
					obj.c(cancellationToken);
					await obj.SendRequestAsync((FtpClient.StreamAdapter)downloadStream).ConfigureAwait(false);
				} catch (FtpClient.EngineException ex) {
						CheckCancelException(ex);
						throw new GardeLiaWebdavException(ex);
				} finally { 
					obj.c(CancellationToken.None);
					if (!disposed && acquired) SetDownloadStreamGuard.Release();
				}
			}
			catch (Exception ex) {
				throw;
			}
		}
		public Task SetProperty(string propertyName, string propertyValue)
		{
			return SetProperty(propertyName, propertyValue, CancellationToken.None);
		}

		/// <summary>
		/// Name and value go to the session's SetPropertyAsync in that order.
		/// </summary>
		public async Task SetProperty(string propertyName, string propertyValue, CancellationToken cancellationToken)
		{
			bool acquired = false;
			try {
				RTKCheck();
				if (!disposed) { await SetPropertyGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
				try { 
					obj.c(cancellationToken);
					await obj.SetPropertyAsync(propertyName,propertyValue).ConfigureAwait(false);
				} catch (FtpClient.EngineException ex) {
						CheckCancelException(ex);
						throw new GardeLiaWebdavException(ex);
				} finally { 
					obj.c(CancellationToken.None);
					if (!disposed && acquired) SetPropertyGuard.Release();
				}
			}
			catch (Exception ex) {
				throw;
			}
		}
		public Task SetUploadStream(System.IO.Stream uploadStream)
		{
			return SetUploadStream(uploadStream, CancellationToken.None);
		}

		/// <summary>
		/// Uses the same StreamAdapter cast as SetDownloadStream before handing the stream to the
		/// session's SendAndResetAsync.
		/// </summary>
		public async Task SetUploadStream(System.IO.Stream uploadStream, CancellationToken cancellationToken)
		{
			bool acquired = false;
			try {
				RTKCheck();
				if (!disposed) { await SetUploadStreamGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
				try { 
					obj.c(cancellationToken);
					await obj.SendAndResetAsync((FtpClient.StreamAdapter)uploadStream).ConfigureAwait(false);
				} catch (FtpClient.EngineException ex) {
						CheckCancelException(ex);
						throw new GardeLiaWebdavException(ex);
				} finally { 
					obj.c(CancellationToken.None);
					if (!disposed && acquired) SetUploadStreamGuard.Release();
				}
			}
			catch (Exception ex) {
				throw;
			}
		}
		public Task UnLockResource(string resourceURI)
		{
			return UnLockResource(resourceURI, CancellationToken.None);
		}

		/// <summary>
		/// Unlocks through the session's UnlockAsync.
		/// </summary>
		public async Task UnLockResource(string resourceURI, CancellationToken cancellationToken)
		{
			bool acquired = false;
			try {
				RTKCheck();
				if (!disposed) { await UnLockResourceGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
				try { 
					obj.c(cancellationToken);
					await obj.UnlockAsync(resourceURI).ConfigureAwait(false);
				} catch (FtpClient.EngineException ex) {
						CheckCancelException(ex);
						throw new GardeLiaWebdavException(ex);
				} finally { 
					obj.c(CancellationToken.None);
					if (!disposed && acquired) UnLockResourceGuard.Release();
				}
			}
			catch (Exception ex) {
				throw;
			}
		}

		#region GardeLia fields

		/// <summary>
		/// Holds the License returned by LicenseManager.Validate in the constructor's last branch;
		/// it stays null on the other license paths.
		/// </summary>
		private System.ComponentModel.License lob;

		[Description("This event is fired immediately after a connection completes (or fails).")]
		public event EventHandler<WebdavConnectedEventArgs> OnConnected;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description) { 
			if (OnConnected != null) {
				WebdavConnectedEventArgs e = new WebdavConnectedEventArgs();
				e.Charset = obj.p();
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					// Posts through InvokeThrough only when a context is set and is not the
					// current one; when the current context already is the invoker, posting and
					// then blocking would wait on the thread that has to run the handler, so the
					// handler is called directly.
					if (invoker != null & !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnConnected, e);
					} else {
						OnConnected(this, e);
					}
				}catch(Exception ex) {
					// A handler exception is not allowed to escape into the session: it is wrapped
					// with code -1 and a message naming the event, reported to OnError, then
					// handed to the session through obj.s.
					FtpClient.EngineException ipe = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					ReportEventError(ipe);
					obj.s(ipe);
				}
			}
		}

		[Description("This event is fired to indicate changes in the connection state.")]
		public event EventHandler<WebdavConnectionStatusEventArgs> OnConnectionStatus;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { 
			if (OnConnectionStatus != null) {
				WebdavConnectionStatusEventArgs e = new WebdavConnectionStatusEventArgs();
				e.Charset = obj.p();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if (invoker != null & !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnConnectionStatus, e);
					} else {
						OnConnectionStatus(this, e);
					}
				}catch(Exception ex) {
					FtpClient.EngineException ipe = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					ReportEventError(ipe);
					obj.s(ipe);
				}
			}
		}

		[Description("Fires for each entry returned in a directory listing.")]
		public event EventHandler<WebdavDirListEventArgs> OnDirList;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDirList(string resourceURI, string displayName, string contentLanguage, string contentLength, string contentType, string lastModified) { 
			if (OnDirList != null) {
				WebdavDirListEventArgs e = new WebdavDirListEventArgs();
				e.Charset = obj.p();
				e._ResourceURI = resourceURI;
				e._DisplayName = displayName;
				e._ContentLanguage = contentLanguage;
				e._ContentLength = contentLength;
				e._ContentType = contentType;
				e._LastModified = lastModified;
				try {
					if (invoker != null & !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnDirList, e);
					} else {
						OnDirList(this, e);
					}
				}catch(Exception ex) {
					FtpClient.EngineException ipe = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the DirList event handler: " + ex.Message);
					ReportEventError(ipe);
					obj.s(ipe);
				}
			}
		}

		[Description("This event is fired when a connection is closed.")]
		public event EventHandler<WebdavDisconnectedEventArgs> OnDisconnected;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description) { 
			if (OnDisconnected != null) {
				WebdavDisconnectedEventArgs e = new WebdavDisconnectedEventArgs();
				e.Charset = obj.p();
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if (invoker != null & !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnDisconnected, e);
					} else {
						OnDisconnected(this, e);
					}
				}catch(Exception ex) {
					FtpClient.EngineException ipe = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					ReportEventError(ipe);
					obj.s(ipe);
				}
			}
		}

		[Description("Fired when a document finishes transferring.")]
		public event EventHandler<WebdavEndTransferEventArgs> OnEndTransfer;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction) { 
			if (OnEndTransfer != null) {
				WebdavEndTransferEventArgs e = new WebdavEndTransferEventArgs();
				e.Charset = obj.p();
				e._Direction = direction;
				try {
					if (invoker != null & !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnEndTransfer, e);
					} else {
						OnEndTransfer(this, e);
					}
				}catch(Exception ex) {
					FtpClient.EngineException ipe = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
					ReportEventError(ipe);
					obj.s(ipe);
				}
			}
		}

		[Description("Information about errors during data delivery.")]
		public event EventHandler<WebdavErrorEventArgs> OnError;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) { 
			if (OnError != null) {
				WebdavErrorEventArgs e = new WebdavErrorEventArgs();
				e.Charset = obj.p();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null & !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnError, e);
					} else {
						OnError(this, e);
					}
				}catch(Exception ex) {
					FtpClient.EngineException ipe = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.s(ipe);
				}
			}
		}

		[Description("This event is fired every time a header line comes in.")]
		public event EventHandler<WebdavHeaderEventArgs> OnHeader;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(string field, string value) { 
			if (OnHeader != null) {
				WebdavHeaderEventArgs e = new WebdavHeaderEventArgs();
				e.Charset = obj.p();
				e._Field = field;
				e._Value = value;
				try {
					if (invoker != null & !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnHeader, e);
					} else {
						OnHeader(this, e);
					}
				}catch(Exception ex) {
					FtpClient.EngineException ipe = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
					ReportEventError(ipe);
					obj.s(ipe);
				}
			}
		}

		[Description("This event fires once for each log message.")]
		public event EventHandler<WebdavLogEventArgs> OnLog;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(int logLevel, string message, string logType) { 
			if (OnLog != null) {
				WebdavLogEventArgs e = new WebdavLogEventArgs();
				e.Charset = obj.p();
				e._LogLevel = logLevel;
				e._Message = message;
				e._LogType = logType;
				try {
					if (invoker != null & !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnLog, e);
					} else {
						OnLog(this, e);
					}
				}catch(Exception ex) {
					FtpClient.EngineException ipe = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					ReportEventError(ipe);
					obj.s(ipe);
				}
			}
		}

		[Description("This event is fired when a redirection is received from the server.")]
		public event EventHandler<WebdavRedirectEventArgs> OnRedirect;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRedirect(string location, bool[] accept) { 
			if (OnRedirect != null) {
				WebdavRedirectEventArgs e = new WebdavRedirectEventArgs();
				e.Charset = obj.p();
				e._Location = location;
				e._Accept = accept[0];
				try {
					if (invoker != null & !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnRedirect, e);
					} else {
						OnRedirect(this, e);
					}
				}catch(Exception ex) {
					FtpClient.EngineException ipe = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Redirect event handler: " + ex.Message);
					ReportEventError(ipe);
					obj.s(ipe);
				}
				// Written back after the try block, so a handler that set Accept and then threw
				// still has its choice returned; with no handler attached accept[0] is untouched.
				accept[0] = e._Accept;
			}
		}

		[Description("Fires for each entry returned through a property search.")]
		public event EventHandler<WebdavResourcePropertiesEventArgs> OnResourceProperties;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResourceProperties(string resourceURI, string resourceProperties) { 
			if (OnResourceProperties != null) {
				WebdavResourcePropertiesEventArgs e = new WebdavResourcePropertiesEventArgs();
				e.Charset = obj.p();
				e._ResourceURI = resourceURI;
				e._ResourceProperties = resourceProperties;
				try {
					if (invoker != null & !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnResourceProperties, e);
					} else {
						OnResourceProperties(this, e);
					}
				}catch(Exception ex) {
					FtpClient.EngineException ipe = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the ResourceProperties event handler: " + ex.Message);
					ReportEventError(ipe);
					obj.s(ipe);
				}
			}
		}

		[Description("This event is fired for every cookie set by the server.")]
		public event EventHandler<WebdavSetCookieEventArgs> OnSetCookie;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) { 
			if (OnSetCookie != null) {
				WebdavSetCookieEventArgs e = new WebdavSetCookieEventArgs();
				e.Charset = obj.p();
				e._Name = name;
				e._Value = value;
				e._Expires = expires;
				e._Domain = domain;
				e._Path = path;
				e._Secure = secure;
				try {
					if (invoker != null & !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnSetCookie, e);
					} else {
						OnSetCookie(this, e);
					}
				}catch(Exception ex) {
					FtpClient.EngineException ipe = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
					ReportEventError(ipe);
					obj.s(ipe);
				}
			}
		}

		[Description("Fired after the server presents its certificate to the client.")]
		public event EventHandler<WebdavSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { 
			if (OnSSLServerAuthentication != null) {
				WebdavSSLServerAuthenticationEventArgs e = new WebdavSSLServerAuthenticationEventArgs();
				e.Charset = obj.p();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if (invoker != null & !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnSSLServerAuthentication, e);
					} else {
						OnSSLServerAuthentication(this, e);
					}
				}catch(Exception ex) {
					FtpClient.EngineException ipe = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					ReportEventError(ipe);
					obj.s(ipe);
				}
				accept[0] = e._Accept;
			}
		}

		[Description("Shows the progress of the secure connection.")]
		public event EventHandler<WebdavSSLStatusEventArgs> OnSSLStatus;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) { 
			if (OnSSLStatus != null) {
				WebdavSSLStatusEventArgs e = new WebdavSSLStatusEventArgs();
				e.Charset = obj.p();
				e._Message = message;
				try {
					if (invoker != null & !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnSSLStatus, e);
					} else {
						OnSSLStatus(this, e);
					}
				}catch(Exception ex) {
					FtpClient.EngineException ipe = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					ReportEventError(ipe);
					obj.s(ipe);
				}
			}
		}

		[Description("Fired when a document starts transferring (after the headers).")]
		public event EventHandler<WebdavStartTransferEventArgs> OnStartTransfer;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction) { 
			if (OnStartTransfer != null) {
				WebdavStartTransferEventArgs e = new WebdavStartTransferEventArgs();
				e.Charset = obj.p();
				e._Direction = direction;
				try {
					if (invoker != null & !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnStartTransfer, e);
					} else {
						OnStartTransfer(this, e);
					}
				}catch(Exception ex) {
					FtpClient.EngineException ipe = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
					ReportEventError(ipe);
					obj.s(ipe);
				}
			}
		}

		[Description("This event is fired when the HTTP status line is received from the server.")]
		public event EventHandler<WebdavStatusEventArgs> OnStatus;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStatus(string HTTPVersion, int statusCode, string description) { 
			if (OnStatus != null) {
				WebdavStatusEventArgs e = new WebdavStatusEventArgs();
				e.Charset = obj.p();
				e._HTTPVersion = HTTPVersion;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if (invoker != null & !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnStatus, e);
					} else {
						OnStatus(this, e);
					}
				}catch(Exception ex) {
					FtpClient.EngineException ipe = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Status event handler: " + ex.Message);
					ReportEventError(ipe);
					obj.s(ipe);
				}
			}
		}

		[Description("This event is fired while a document transfers (delivers document).")]
		public event EventHandler<WebdavTransferEventArgs> OnTransfer;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) { 
			if (OnTransfer != null) {
				WebdavTransferEventArgs e = new WebdavTransferEventArgs();
				e.Charset = obj.p();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._TextB = text;
				try {
					if (invoker != null & !(invoker == SynchronizationContext.Current)) {
						InvokeEvent(OnTransfer, e);
					} else {
						OnTransfer(this, e);
					}
				}catch(Exception ex) {
					FtpClient.EngineException ipe = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
					ReportEventError(ipe);
					obj.s(ipe);
				}
			}
		}

		/// <summary>
		/// Calls the OnError handlers directly on the current thread, not through InvokeThrough,
		/// and outside any try, so an exception from them leaves the calling Fire method's catch
		/// block before obj.s runs.
		/// </summary>
		private void ReportEventError(FtpClient.EngineException ce) {
			if (OnError != null) {
				WebdavErrorEventArgs e = new WebdavErrorEventArgs();
				// Error code and text come from the wrapped EngineException, which for handler
				// failures is -1 and the prefixed message built in the Fire method.
				e._ErrorCode = ce.P();
				e._Description = ce.X();
				OnError(this, e);
			}
		}

		/// <summary>
		/// Null by default, which makes every Fire method call handlers on whatever thread the
		/// session raises them.
		/// </summary>
		private SynchronizationContext invoker = null;
		[DefaultValue(null)]
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		/// Blocks the raising thread until the posted handler has run on the invoker, so handler
		/// side effects, such as Accept changes, are visible before the Fire method continues.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock (syncObj) {
				bool finished = false;
				System.Exception handlerError = null;
				// The anonymous method's parameter is named obj and hides the session field inside
				// it; the body only uses the captured delegate and args.
				invoker.Post(delegate(object obj) {
					try {
						// DynamicInvoke wraps a handler's exception in TargetInvocationException,
						// which is why InnerException is preferred when one is present.
						onEventDelegate.DynamicInvoke(new object[]{this, onEventArgs});
					} catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
						// Set in finally so the wait below ends even when the handler throws; that
						// exception is kept and rethrown here.
						finished = true;
					}
				}, null);
				// Loops calling FtpClient.ThreadWaiter.a with syncObj and 10 until the posted
				// delegate has set finished.
				while (!finished) {
					FtpClient.ThreadWaiter.a(syncObj, 10);
				}
				// Rethrows on the raising thread, where the calling Fire method turns it into an
				// EngineException.
				if (handlerError != null) throw handlerError;
			}
		}

		/// <summary>
		/// Reads and writes go straight to the session's m and X members; this class keeps no copy.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot { set { obj.m(value); } get { return obj.X(); } }

		#endregion

		///<summary>
		/// This property includes a list of acceptable MIME types for the request.
		///</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[ Category("WebDAV")]
		[Description("This property includes a list of acceptable MIME types for the request.")]
		public string Accept {
			get {
			try {
				// Every property accessor follows this shape: a direct session call, with
				// EngineException turned into the public Webdav exception and other exception
				// types passed through unchanged.
				return obj.Hd();
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
			set {
			try {
				obj.tD(value);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// This property includes the Authorization string to be sent to the server.
		///</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[ Category("WebDAV")]
		[Description("This property includes the Authorization string to be sent to the server.")]
		public string Authorization {
			get {
			try {
				return obj.HK();
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
			set {
			try {
				obj.tH(value);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// The authentication scheme to use when server authentication is required.
		///</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(WebdavAuthSchemes.authBasic)]
		[ Category("WebDAV")]
		[Description("The authentication scheme to use when server authentication is required.")]
		public WebdavAuthSchemes AuthScheme {
			get {
			try {
				// The session's int is cast without validation, so a value outside the enum still
				// comes back as that number.
				return (WebdavAuthSchemes) obj.HW();
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
			set {
			try {
				// The enum is stored as its int value; the constructor's default of 0 corresponds
				// to the authBasic DefaultValue shown above.
				obj.ts((int) value);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// This shows whether the component is connected.
		///</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		[ Category("WebDAV")]
		[Description("This shows whether the component is connected.")]
		public bool Connected {
			get {
			try {
				// Read-only and computed by the session on each access; nothing is cached here.
				return obj.ax();
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// This property includes a collection of cookies.
		///</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ Category("WebDAV")]
		[Description("This property includes a collection of cookies.")]
		public HTTPCookieList Cookies {
			get {
			try {
				// Each read wraps the session's current list in a new HTTPCookieList, so two reads
				// give two wrapper objects over the same session data.
				return new HTTPCookieList(obj.iy(), false);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// The depth associated with the current operation.
		///</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(WebdavDepths.dpUnspecified)]
		[ Category("WebDAV")]
		[Description("The depth associated with the current operation.")]
		public WebdavDepths Depth {
			get {
			try {
				// Same unchecked int-to-enum cast as AuthScheme; 0 from the constructor reads as
				// the dpUnspecified default.
				return (WebdavDepths) obj.GetDepth();
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
			set {
			try {
				obj.SetDepth((int) value);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// A set of properties related to firewall access.
		///</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ Category("WebDAV")]
		[Description("A set of properties related to firewall access.")]
		public Firewall Firewall {
			get {
			try {
				FtpClient.FirewallSettings2 ctl = obj.mA();
				// A null from the session gives a null property rather than a wrapper around
				// nothing.
				return (ctl == null) ? null : new Firewall(ctl);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
			set {
			try {
				// Unwrap hands the session the object the Firewall wrapper holds; assigning null
				// passes null down.
				obj.jK(value == null ? null : value.Unwrap());
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		/// <summary>
		/// Designer serialization convention: the Firewall is written only while the getter returns
		/// non-null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeFirewall() { return this.Firewall != null; }

		///<summary>
		/// This property determines what happens when the server issues a redirect.
		///</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(WebdavFollowRedirects.frNever)]
		[ Category("WebDAV")]
		[Description("This property determines what happens when the server issues a redirect.")]
		public WebdavFollowRedirects FollowRedirects {
			get {
			try {
				// Same unchecked cast; the constructor's 0 reads back as frNever.
				return (WebdavFollowRedirects) obj.ix();
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
			set {
			try {
				obj.tO((int) value);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// The current status of the component.
		///</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		[ReadOnly(true)]
		[ Category("WebDAV")]
		[Description("The current status of the component.")]
		public bool Idle {
			get {
			try {
				return obj.Hx();
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// The path to a local file used for DAV operations.
		///</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[ Category("WebDAV")]
		[Description("The path to a local file used for DAV operations.")]
		public string LocalFile {
			get {
			try {
				// LocalFile is backed by the session's current target; "" from the constructor
				// means none set.
				return obj.GetCurrentTarget();
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
			set {
			try {
				obj.SetCurrentTarget(value);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		///</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[ Category("WebDAV")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		public string LocalHost {
			get {
			try {
				return obj.xZ();
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
			set {
			try {
				obj.xm(value);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// The principle that owns the current resource lock.
		///</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[ Category("WebDAV")]
		[Description("The principle that owns the current resource lock.")]
		public string LockOwner {
			get {
			try {
				return obj.GetOwner();
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
			set {
			try {
				obj.SetOwner(value);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// The scope of the current resource lock.
		///</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[ Category("WebDAV")]
		[Description("The scope of the current resource lock.")]
		public string LockScope {
			get {
			try {
				return obj.GetLockScope();
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
			set {
			try {
				obj.SetLockScope(value);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// The time to live for the current resource lock.
		///</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(0)]
		[ Category("WebDAV")]
		[Description("The time to live for the current resource lock.")]
		public int LockTimeout {
			get {
			try {
				// The getter reads through GetTimeoutSeconds while the setter writes through
				// SetTimeout; both talk to the session directly.
				return obj.GetTimeoutSeconds();
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
			set {
			try {
				obj.SetTimeout(value);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// The lock string to be used when submitting operations on a locked resource.
		///</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[ Category("WebDAV")]
		[Description("The lock string to be used when submitting operations on a locked resource.")]
		public string LockTokens {
			get {
			try {
				return obj.GetLockToken();
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
			set {
			try {
				obj.SetLockToken(value);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// The type of the current resource lock.
		///</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("write")]
		[ Category("WebDAV")]
		[Description("The type of the current resource lock.")]
		public string LockType {
			get {
			try {
				return obj.GetLockType();
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
			set {
			try {
				obj.SetLockType(value);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// Collection of namespaces in the current stack.
		///</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ Category("WebDAV")]
		[Description("Collection of namespaces in the current stack.")]
		public XMLNamespaceList Namespaces {
			get {
			try {
				// Backed by the same session store that AddNamespace writes through
				// AddHeaderAsync; each read wraps it in a new XMLNamespaceList.
				return new XMLNamespaceList(obj.GetHeaders(), false);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// This property includes other headers as determined by the user (optional).
		///</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[ Category("WebDAV")]
		[Description("This property includes other headers as determined by the user (optional).")]
		public string OtherHeaders {
			get {
			try {
				return obj.GetBaseHeaders();
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
			set {
			try {
				obj.SetBaseHeaders(value);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// This property includes a collection of headers returned from the last request.
		///</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[ Category("WebDAV")]
		[Description("This property includes a collection of headers returned from the last request.")]
		public HeaderList ParsedHeaders {
			get {
			try {
				// Wrapped with true rather than the false used for Cookies, Namespaces and
				// Properties; the flag is passed to HeaderList unchanged.
				return new HeaderList(obj.iF(), true);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// This property includes a password if authentication is to be used.
		///</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[ Category("WebDAV")]
		[Description("This property includes a password if authentication is to be used.")]
		public string Password {
			get {
			try {
				return obj.GetAuthPassword();
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
			set {
			try {
				obj.SetAuthPassword(value);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// A collection of WebDAV properties.
		///</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ Category("WebDAV")]
		[Description("A collection of WebDAV properties.")]
		public DAVPropertyList Properties {
			get {
			try {
				// A fresh DAVPropertyList over the session's properties on every read, which
				// SetProperty and the property searches work with.
				return new DAVPropertyList(obj.GetProperties(), false);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// This property includes a set of properties related to proxy access.
		///</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ Category("WebDAV")]
		[Description("This property includes a set of properties related to proxy access.")]
		public Proxy Proxy {
			get {
			try {
				FtpClient.ProxySettings ctl = obj.HA();
				// Same null mapping as Firewall: no session settings means a null Proxy.
				return (ctl == null) ? null : new Proxy(ctl);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
			set {
			try {
				obj.Kq(value == null ? null : value.Unwrap());
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		/// <summary>
		/// Proxy is serialized by the designer only while it is non-null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeProxy() { return this.Proxy != null; }

		///<summary>
		/// This property includes the referer URL/document (optional).
		///</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[ Category("WebDAV")]
		[Description("This property includes the referer URL/document (optional).")]
		public string Referer {
			get {
			try {
				return obj.HZ();
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
			set {
			try {
				obj.tR(value);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// Collection of resources resulting from the last directory listing.
		///</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[ Category("WebDAV")]
		[Description("Collection of resources resulting from the last directory listing.")]
		public DAVResourceList Resources {
			get {
			try {
				// Filled by ListDirectory; wrapped with true like ParsedHeaders.
				return new DAVResourceList(obj.GetResources(), true);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		///</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ Category("WebDAV")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLAcceptServerCert {
			get {
			try {
				FtpClient.CertificateHandle2 ctl = obj.xj();
				// A null certificate handle maps to a null Certificate, and setting null below
				// passes null to the session.
				return (ctl == null) ? null : new Certificate(ctl);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
			set {
			try {
				obj.jx(value == null ? null : value.Unwrap());
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		/// <summary>
		/// As with Firewall and Proxy, the accepted server certificate is serialized only when one
		/// is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }

		///<summary>
		/// The certificate to be used during SSL negotiation.
		///</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ Category("WebDAV")]
		[Description("The certificate to be used during SSL negotiation.")]
		[Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert {
			get {
			try {
				FtpClient.CertificateHandle2 ctl = obj.xg();
				return (ctl == null) ? null : new Certificate(ctl);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
			set {
			try {
				obj.jj(value == null ? null : value.Unwrap());
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		/// <summary>
		/// SSLCert is serialized only when present.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSSLCert() { return SSLCert != null; }

		///<summary>
		/// This specifies the SSL/TLS implementation to use.
		///</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(WebdavSSLProviders.sslpAutomatic)]
		[ Category("WebDAV")]
		[Description("This specifies the SSL/TLS implementation to use.")]
		public WebdavSSLProviders SSLProvider {
			get {
			try {
				return (WebdavSSLProviders) obj.xo();
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
			set {
			try {
				// Stored as the enum's int; the constructor's 0 matches the sslpAutomatic
				// DefaultValue.
				obj.js((int) value);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// The server certificate for the last established connection.
		///</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[ Category("WebDAV")]
		[Description("The server certificate for the last established connection.")]
		public Certificate SSLServerCert {
			get {
			try {
				FtpClient.CertificateHandle2 ctl = obj.mD();
				return (ctl == null) ? null : new Certificate(ctl);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		/// <summary>
		/// Always false: the server certificate is read-only output of a connection, so the
		/// designer never writes it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSSLServerCert() { return false; }

		///<summary>
		/// This property is the first line of the last server response.
		///</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[ Category("WebDAV")]
		[Description("This property is the first line of the last server response.")]
		public string StatusLine {
			get {
			try {
				return obj.iH();
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// A timeout for the component.
		///</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(60)]
		[ Category("WebDAV")]
		[Description("A timeout for the component.")]
		public int Timeout {
			get {
			try {
				// Read through the session's ITimeoutProvider view but written through obj.U; the
				// constructor's U(60) matches DefaultValue(60).
				return ((FtpClient.ITimeoutProvider)obj).o();
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
			set {
			try {
				obj.U(value);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// This property includes the contents of the last response from the server.
		///</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[ Category("WebDAV")]
		[Description("This property includes the contents of the last response from the server.")]
		public byte[] TransferredDataB {
			get {
			try {
				// Raw bytes of the last response as the session holds them.
				return obj.io();
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// This property includes the contents of the last response from the server.
		///</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[ Category("WebDAV")]
		[Description("This property includes the contents of the last response from the server.")]
		public string TransferredData {
			get {
			try {
				// The same bytes as TransferredDataB, decoded by TextCodec.i with obj.p(), the
				// value also copied into every event args' Charset.
				return FtpClient.TextCodec.i(obj.io(), obj.p());
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// This property specifies the the maximum amount of data to be transferred.
		///</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(0L)]
		[ Category("WebDAV")]
		[Description("This property specifies the the maximum amount of data to be transferred.")]
		public long TransferredDataLimit {
			get {
			try {
				return obj.iE();
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
			set {
			try {
				// Passed to the session as is; 0 is both the constructor's value and the
				// DefaultValue.
				obj.tB(value);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// This property includes the full set of headers as received from the server.
		///</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[ Category("WebDAV")]
		[Description("This property includes the full set of headers as received from the server.")]
		public string TransferredHeaders {
			get {
			try {
				return obj.iA();
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}

		///<summary>
		/// This property includes a user name if authentication is to be used.
		///</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[ Category("WebDAV")]
		[Description("This property includes a user name if authentication is to be used.")]
		public string User {
			get {
			try {
				// Like Password, read and written straight through the session, which keeps the
				// only copy.
				return obj.GetAuthUser();
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
			set {
			try {
				obj.SetAuthUser(value);
			}
			catch(FtpClient.EngineException e) {
				throw new GardeLiaWebdavException(e);
			} 
			}
		}


	}
}
