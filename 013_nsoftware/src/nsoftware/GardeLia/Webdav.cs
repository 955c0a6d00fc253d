using System;
using System.IO;
using FtpClient;
using nsoftware.GardeLia;

namespace nsoftware.GardeLia {
	using System.ComponentModel;

	/// <summary>
	///   The Webdav component is used to perform DAV operations over HTTP.
	/// </summary>
	/// <remarks>
	///   <para> The WebDAV component is used to perform DAV operations over HTTP. </para>
	/// </remarks>
	[LicenseProvider(typeof(WebdavExtraValues))]
	[DefaultEvent("OnTransfer")]
	public class Webdav : System.ComponentModel.Component, FtpClient.IProtocolComponent, FtpClient.IComponentControl {
		static private readonly object licenseManagerLock = new Object();

		static object httpCtx;

		/// <summary>
		/// Any failure while looking up the context is treated as "no context", which sends the
		/// constructor to the plain Validate branch.
		/// </summary>
		private static object GetHttpContext() {
			try {
				// A context cached in httpCtx takes precedence over the base lookup.
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		private static object GetHttpContextBase() {
			return null;
		}

		FtpClient.DavClient obj;
		private object syncObj;

		/// <summary>
		///   Creates a new instance of Webdav.
		/// </summary>
		public Webdav() : this(null, null) {}

		/// <summary>
		///   Creates a new instance of Webdav.
		/// </summary>
		public Webdav(string rtKey) : this(null, rtKey) {}

		/// <summary>
		///   Creates a new instance of Webdav.
		/// </summary>
		public Webdav(IContainer container) : this(container, null)
		{}

		/// <summary>
		///   Creates a new instance of Webdav.
		/// </summary>
		public Webdav(IContainer container, string rtKey)
		{
			// Adding to the container makes the container dispose this component along with
			// itself.
			if(container != null)
				container.Add(this);

			// Sets the engine's initial property values. They match the DefaultValue attributes on
			// the public properties, for example "write" for LockType and 60 for Timeout, so
			// designer serialization treats untouched properties as defaults.
			try
			{
				syncObj = new object();
				obj = new FtpClient.DavClient(this, syncObj);
				obj.EU("GardeLia");
				obj.vv("8648");
				obj.Sp("");
			obj.So("");
			obj.SJ(0);
			obj.SetDepth(0);
			obj.SW(0);
			obj.SetBody("");
			obj.V("");
			obj.SetLockScope("");
			obj.SetTimeout(0);
			obj.SetLockToken("");
			obj.SetLockType("write");
			obj.SetPassword("");
			obj.XV(0);
			obj.nU(60);
			obj.SetTransferredDataLimit(0);
			obj.SetUserName("");
			}
			catch (FtpClient.EngineException2) {
			}

			// An explicit key passed to the constructor takes precedence. It is stored and checked
			// right away instead of going through LicenseManager.
			if (rtKey != null) {
				rtk = rtKey;
				RTKCheck();
	
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
			{
				// Changing LicenseManager.CurrentContext is process-wide. Locking on the
				// LicenseManager type keeps two components from swapping contexts at the same
				// time.
				lock (typeof(LicenseManager)) { 
					// Saved so the finally block can restore the caller's context whatever
					// Validate does.
					LicenseContext prevCtx = LicenseManager.CurrentContext;
	
					try
					{
						LicenseManager.CurrentContext = new FtpClient.RuntimeLicenseContext();
						// LockContext prevents other code from replacing the context while
						// Validate runs. It must be paired with UnlockContext using the same lock
						// object, which the finally block does.
						LicenseManager.LockContext(licenseManagerLock);
						
						// Any exception from this validation is swallowed, and no License object
						// is kept on this path, so lob stays null.
						LicenseManager.Validate(typeof(Webdav), this);
					}
					catch (Exception) {

					}
					finally
					{
						// Unlock must come before restoring the context. Setting CurrentContext
						// while it is still locked would throw.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = prevCtx;
					}
				}
			}	
			else
			{
				// The ordinary design-time and runtime path. The returned License is kept in lob
				// and released in MyDispose. A validation failure here propagates out of the
				// constructor.
				lob = LicenseManager.Validate(typeof(Webdav), this);
			}
		
		}



		#region Properties

		/// <summary>
		///   Information about the component.
		/// </summary>
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.GardeLia.AboutWebdavTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DefaultValue("GardeLia 2022 - www.nsoftware.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About
		{
			get { return "GardeLia 2022 [Build 8648]"; }
			// The setter is empty on purpose so the designer can write the property without error.
			// The value is fixed.
			set { }
		}


		private bool rtk_pass = false;
		private string rtk;
		/// <summary>
		///   Runtime license key (derived automatically from the development license).
		/// </summary>
        [DefaultValue("")]
        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("WebDAV")]
		[Description("Runtime license key (derived automatically from the development license).")]
        public string RuntimeLicense
        {
          get { 
		  		// A non-empty key, whether set explicitly or derived earlier, is returned as is,
		  		// so the derivation runs at most once after it first succeeds.
		  		if (rtk != null && rtk.Length > 0)
					return rtk;
				try
				{
					int xa = 0;
					// Derivation failures are ignored, and the getter then returns an empty string
					// rather than null.
					rtk = FtpClient.LicenseHelper2.d(61, typeof(Webdav), ref xa);
				} catch (Exception) {

				}
				return (rtk != null ? rtk : ""); 
		  }
          set {
				// Null or empty values are ignored, so assigning "" does not clear a key that is
				// already set.
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				// "-" is the only way to clear the key. After this the next get derives it again.
				if (value == "-")
					rtk = null;
			}
  		}

		/// <summary>
		/// Runs the check once per instance. Every public method calls this first, so only the
		/// first call pays its cost.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				// The pass flag is set only after F returns. If F throws, the flag stays false and
				// the next call checks again.
				FtpClient.LicenseHelper2.F(61, typeof(Webdav), rtk);
				rtk_pass = true;
			}

		}

		/// <summary>
		/// Frees the license object before the engine. The null assignment makes a second call skip
		/// it, so dispose can run more than once.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null)
				obj.Dispose();
		}

		protected override void Dispose(bool disposing) {
			// The finally block guarantees that base.Dispose runs, and removes the component from
			// its container, even if releasing the license or engine throws.
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}


		/// <summary>
		///   Cookies sent with the request including ones returned by server.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("WebDAV")]
		[Description("This property includes a collection of cookies.")]
		public HTTPCookieList Cookies {
			get {
			  	try
				{
					// Each get builds a new wrapper, so callers should cache the list rather than
					// read the property in a loop.
					return new HTTPCookieList(obj.iv(), false);;
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   This property specifies processing of nonstandard header fields.
		/// </summary>
        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
		[Category("WebDAV")]
		[Description("This property includes other headers as determined by the user (optional).")]
		public string OtherHeaders {
			get {
			  	try
				{
					return obj.GetRequestHead();
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
			set {
				try
				{
					obj.SetRequestHead(value);
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   This property includes the referer URL/document.
		/// </summary>
        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
		[Category("WebDAV")]
		[Description("This property includes the referer URL/document (optional).")]
		public string Referer {
			get {
			  	try
				{
					return obj.GetReferer();
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
			set {
				try
				{
					obj.SetReferer(value);
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   This property includes a collection of headers returned from the last request.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("WebDAV")]
		[Description("This property includes a collection of headers returned from the last request.")]
		public HeaderList ParsedHeaders {
			get {
			  	try
				{
					// A new list is built on every read, so each read reflects the last request at
					// that moment.
					return new HeaderList(obj.iG(), true);;
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   This property includes the acceptable content types for the request.
		/// </summary>
        [Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue("")]
		[Category("WebDAV")]
		[Description("This property includes a list of acceptable MIME types for the request.")]
		public string Accept {
			get {
			  	try
				{
					return obj.GetAccept();
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
			set {
				try
				{
					obj.Sp(value);
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   This property includes the authentication string for authentication.
		/// </summary>
        [Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue("")]
		[Category("WebDAV")]
		[Description("This property includes the Authorization string to be sent to the server.")]
		public string Authorization {
			get {
			  	try
				{
					return obj.iF();
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
			set {
				try
				{
					obj.So(value);
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   The authentication scheme to use when server authentication is required.
		/// </summary>
        [Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(WebdavAuthSchemes.authBasic)]
		[Category("WebDAV")]
		[Description("The authentication scheme to use when server authentication is required.")]
		public WebdavAuthSchemes AuthScheme {
			get {
			  	try
				{
					return (WebdavAuthSchemes) obj.iy();
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
			set {
				try
				{
					obj.SJ((int) value);
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   This shows whether the component is connected.
		/// </summary>
        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(false)]
		[Category("WebDAV")]
		[Description("This shows whether the component is connected.")]
		public bool Connected {
			get {
			  	try
				{
					return obj.nm();
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
			set {
				try
				{
					obj.pn(value);
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   Collection of namespaces in the current stack.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("WebDAV")]
		[Description("Collection of namespaces in the current stack.")]
		public XMLNamespaceList Namespaces {
			get {
			  	try
				{
					// The namespace list shares the engine's request-header store, which is also
					// what AddNamespace writes to.
					return new XMLNamespaceList(obj.GetRequestHeaders(), false);;
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   The timeout to be used when submitting a lock request.
		/// </summary>
        [Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(0)]
		[Category("WebDAV")]
		[Description("The time to live for the current resource lock.")]
		public int LockTimeout {
			get {
			  	try
				{
					return obj.GetTimeout();
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
			set {
				try
				{
					obj.SetTimeout(value);
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   This property includes the user name for basic authentication.
		/// </summary>
        [Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue("")]
		[Category("WebDAV")]
		[Description("This property includes a user name if authentication is to be used.")]
		public string User {
			get {
			  	try
				{
					return obj.GetUserName();
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
			set {
				try
				{
					obj.SetUserName(value);
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   This property includes the password for basic authentication.
		/// </summary>
        [Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue("")]
		[Category("WebDAV")]
		[Description("This property includes a password if authentication is to be used.")]
		public string Password {
			get {
			  	try
				{
					return obj.GetPassword();
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
			set {
				try
				{
					obj.SetPassword(value);
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}

		/// <summary>
		///   A set of properties related to firewall access.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("WebDAV")]
		[Description("A set of properties related to firewall access.")]
		public Firewall Firewall {
			get {
			  	try
				{
					FtpClient.FirewallSettings xck = obj.qr();
					// A null engine value is returned as null instead of an empty wrapper, so
					// designer serialization skips the property.
					return xck != null ? new Firewall(xck) : null;
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
			set {
				try
				{
					// Passing null clears the engine's settings; no wrapper is required for that.
					obj.bV(value != null ? value.Unwrap() : null);
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		/// Designer hook. Firewall is serialized only when the engine returns settings.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() { return this.Firewall != null; }
		/// <summary>
		///   This property determines what happens when the server issues a redirect.
		/// </summary>
        [Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(WebdavFollowRedirects.frNever)]
		[Category("WebDAV")]
		[Description("This property determines what happens when the server issues a redirect.")]
		public WebdavFollowRedirects FollowRedirects {
			get {
			  	try
				{
					return (WebdavFollowRedirects) obj.iD();
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
			set {
				try
				{
					obj.SW((int) value);
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   The current status of the component.
		/// </summary>
        [Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(true)]
        [ReadOnly(true)]
		[Category("WebDAV")]
		[Description("The current status of the component.")]
		public bool Idle {
			get {
			  	try
				{
					return obj.IsIdle();
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   The source file for an Upload.
		/// </summary>
        [Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue("")]
		[Category("WebDAV")]
		[Description("The path to a local file used for DAV operations.")]
		public string LocalFile {
			get {
			  	try
				{
					return obj.GetBody();
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
			set {
				try
				{
					obj.SetBody(value);
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   The name of the local host or user-assigned IP interface through which connections are made.
		/// </summary>
        [Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
		[Category("WebDAV")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		public string LocalHost {
			get {
			  	try
				{
					return obj.pa();
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
			set {
				try
				{
					obj.mf(value);
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   The owner of the lock.
		/// </summary>
        [Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue("")]
		[Category("WebDAV")]
		[Description("The principle that owns the current resource lock.")]
		public string LockOwner {
			get {
			  	try
				{
					return obj.GetLockOwner();
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
			set {
				try
				{
					obj.V(value);
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   The scope of the lock to be set for locking requests.
		/// </summary>
        [Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue("")]
		[Category("WebDAV")]
		[Description("The scope of the current resource lock.")]
		public string LockScope {
			get {
			  	try
				{
					return obj.GetLockScope();
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
			set {
				try
				{
					obj.SetLockScope(value);
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   The lock token to be set for locking requests.
		/// </summary>
        [Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue("")]
		[Category("WebDAV")]
		[Description("The lock string to be used when submitting operations on a locked resource.")]
		public string LockTokens {
			get {
			  	try
				{
					return obj.GetLockToken();
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
			set {
				try
				{
					obj.SetLockToken(value);
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   The lock type to be set for locking requests.
		/// </summary>
        [Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue("write")]
		[Category("WebDAV")]
		[Description("The type of the current resource lock.")]
		public string LockType {
			get {
			  	try
				{
					return obj.GetLockType();
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
			set {
				try
				{
					obj.SetLockType(value);
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   A set of properties related to proxy access.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("WebDAV")]
		[Description("This property includes a set of properties related to proxy access.")]
		public Proxy Proxy {
			get {
			  	try
				{
					FtpClient.AuthenticationInfo bih = obj.tB();
					// Null is passed through the same way as Firewall.
					return bih != null ? new Proxy(bih) : null;
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
			set {
				try
				{
					obj.lR(value != null ? value.Unwrap() : null);
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		/// Designer hook. Proxy is serialized only when present.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() { return this.Proxy != null; }
		/// <summary>
		///   This identifies the last server response.
		/// </summary>
        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
        [ReadOnly(true)]
		[Category("WebDAV")]
		[Description("This property is the first line of the last server response.")]
		public string StatusLine {
			get {
			  	try
				{
					return obj.im();
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   A timeout for the component.
		/// </summary>
        [Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(60)]
		[Category("WebDAV")]
		[Description("A timeout for the component.")]
		public int Timeout {
			get {
			  	try
				{
					// The read goes through the interface, while the write uses the engine's own
					// setter. Both must refer to the same stored value for get and set to
					// round-trip.
					return ((FtpClient.ITimeoutControl) obj).V();
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
			set {
				try
				{
					obj.nU(value);
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   This property includes the contents of the last response from the server.
		/// </summary>
        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
		[Category("WebDAV")]
		[Description("This property includes the contents of the last response from the server.")]
		public byte[] TransferredDataB {
			get {
			  	try
				{
					return obj.iW();
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}

		/// <summary>
		///   This property includes the contents of the last response from the server.
		/// </summary>
        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
		[Category("WebDAV")]
		[Description("This property includes the contents of the last response from the server.")]
		public string TransferredData {
			get {
			  	try
				{
					// Decodes the same buffer as TransferredDataB, using the engine's charset at
					// the time of the read. Reading both properties does not transfer anything
					// again.
					return FtpClient.StringConverter.F(obj.iW(), obj.pH());
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   This property instructs the component to limit the amount of data retrieved from the server.
		/// </summary>
        [Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(0L)]
		[Category("WebDAV")]
		[Description("This property specifies the the maximum amount of data to be transferred.")]
		public long TransferredDataLimit {
			get {
			  	try
				{
					return obj.GetTransferredDataLimit();
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
			set {
				try
				{
					obj.SetTransferredDataLimit(value);
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   A copy of all headers received from the server.
		/// </summary>
        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
        [ReadOnly(true)]
		[Category("WebDAV")]
		[Description("This property includes the full set of headers as received from the server.")]
		public string TransferredHeaders {
			get {
			  	try
				{
					return obj.iX();
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   This property includes a collection of WebDAV properties.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("WebDAV")]
		[Description("A collection of WebDAV properties.")]
		public DAVPropertyList Properties {
			get {
			  	try
				{
					return new DAVPropertyList(obj.GetDavProperties(), false);;
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}

		/// <summary>
		///   This property includes a collection of resources returned from the server for a resource listing.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("WebDAV")]
		[Description("Collection of resources resulting from the last directory listing.")]
		public DAVResourceList Resources {
			get {
			  	try
				{
					return new DAVResourceList(obj.GetDavResources(), true);;
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   This property configures the DAV request.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(WebdavDepths.dpUnspecified)]
		[Category("WebDAV")]
		[Description("The depth associated with the current operation.")]
		public WebdavDepths Depth {
			get {
			  	try
				{
					return (WebdavDepths) obj.GetDepth();
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
			set {
				try
				{
					obj.SetDepth((int) value);
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		/// </summary>
        [Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("WebDAV")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		public Certificate SSLAcceptServerCert {
			get {
			  	try
				{
					FtpClient.CertificateHandle bin = obj.qc();
					// Each read wraps the engine's certificate handle in a new Certificate, or
					// returns null when no handle exists.
					return bin != null ? new Certificate(bin) : null;
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
			set {
				try
				{
					obj.Xr(value != null ? value.Unwrap() : null);
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		/// Serialized only when a certificate has been assigned.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }
		/// <summary>
		///   The certificate to be used if the server requests client authentication.
		/// </summary>
        [Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("WebDAV")]
		[Description("The certificate to be used during SSL negotiation.")]
		public Certificate SSLCert {
			get {
			  	try
				{
					FtpClient.CertificateHandle bin = obj.qN();
					return bin != null ? new Certificate(bin) : null;
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
			set {
				try
				{
					obj.XS(value != null ? value.Unwrap() : null);
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		/// Serialized only when a client certificate is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() { return SSLCert != null; }
		/// <summary>
		///   This specifies the SSL/TLS implementation to use.
		/// </summary>
        [Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(WebdavSSLProviders.sslpAutomatic)]
		[Category("WebDAV")]
		[Description("This specifies the SSL/TLS implementation to use.")]
		public WebdavSSLProviders SSLProvider {
			get {
			  	try
				{
					return (WebdavSSLProviders) obj.qV();
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
			set {
				try
				{
					obj.XV((int) value);
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		///   The server certificate for the last established connection.
		/// </summary>
        [Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
		[Category("WebDAV")]
		[Description("The server certificate for the last established connection.")]
		public Certificate SSLServerCert {
			get {
			  	try
				{
					FtpClient.CertificateHandle bin = obj.qP();
					return bin != null ? new Certificate(bin) : null;
				}
				catch(FtpClient.EngineException2 hr)
				{
					throw new GardeLiaWebdavException(hr);
				}
			}
		}
		/// <summary>
		/// The server certificate comes from the last connection, so it is never written into
		/// designer code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() { return false; }

		#endregion

		#region Methods

		/// <summary>
		///   Sends a single cookie to the server.
		/// </summary>
		/// <param name="cookieName"> The name of the cookie. </param>
		/// <param name="cookieValue"> The value of the cookie. </param>
		/// <remarks> 
		///   Use this method to add cookie to the request. This is typically done in response to an event parameter set by the OnSetCookie event.
		/// </remarks>
		public void AddCookie(string cookieName, string cookieValue)
		{
			// The license check runs before the engine call, so a license failure surfaces as that
			// check's exception and not as an GardeLiaWebdavException.
			RTKCheck();
			try
			{
				obj.Jf(cookieName, cookieValue);
			}
			catch(FtpClient.EngineException2 hr)
			{
				throw new GardeLiaWebdavException(hr);
			}
		}
		/// <summary>
		///   Adds a namespace to the namespace stack.
		/// </summary>
		/// <param name="prefix"> The namespace prefix. </param>
		/// <param name="namespaceURI"> The namespace URI. </param>
		public void AddNamespace(string prefix, string namespaceURI)
		{
			RTKCheck();
			try
			{
				obj.AddRequestHeader(prefix, namespaceURI);
			}
			catch(FtpClient.EngineException2 hr)
			{
				throw new GardeLiaWebdavException(hr);
			}
		}
		/// <summary>
		///   Set or retrieve a configuration setting.
		/// </summary>
		/// <param name="configurationString"> The configuration command to process. </param>
		/// <remarks> 
		///   Config is a generic method available in every nsoftware component. It is used to set and retrieve configuration settings for the component.
		/// </remarks>
		public string Config(string configurationString)
		{
			// These keys are answered locally, before the license check, so they work even when
			// RTKCheck would fail.
			if(configurationString == "NodeID")
				return FtpClient.NodeIdentity.q();
			else if(configurationString == "BuildInfo")
				return "22.0.8648";
			else if(configurationString == "MajorVersion")
				return "22";
			else if(configurationString == "LicenseInfo")
				return FtpClient.LicenseHelper2.xE(61, typeof(Webdav), rtk, "");
			// A null string skips the prefix test and is passed to the engine as is.
			if (configurationString != null) {
				// Matches a setting line such as "UseFIPSCompliantAPI=true": leading whitespace is
				// ignored, case is ignored, and an '=' must appear after the first character. A
				// plain read of the setting does not trigger this call.
				if (configurationString.TrimStart(new char[0]).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
					// Wrapping converts engine errors into the component's public exception type.
					// Other exception types propagate unwrapped.
					FtpClient.LicenseHelper2.V(rtk);
				}
			}
			// Ordinary settings require the license check, like every other method.
			RTKCheck();
			try
			{
				return obj.DoConfig(configurationString);
			}
			catch(FtpClient.EngineException2 hr)
			{
				throw new GardeLiaWebdavException(hr);
			}
		}
		/// <summary>
		///   This method copies a resource from one resource URI to another.
		/// </summary>
		/// <param name="sourceResourceURI"> The resource URI to copy from. </param>
		/// <param name="destinationResourceURI"> The resource URI to copy to. </param>
		public void CopyResource(string sourceResourceURI, string destinationResourceURI)
		{
			RTKCheck();
			try
			{
				obj.CopyResource(sourceResourceURI, destinationResourceURI);
			}
			catch(FtpClient.EngineException2 hr)
			{
				throw new GardeLiaWebdavException(hr);
			}
		}
		/// <summary>
		///   This method deletes the resource at the specified resource URI.
		/// </summary>
		/// <param name="resourceURI"> The resource URI to delete. </param>
		/// <remarks>   This method deletes the resource at the specified resource URI.  If the selected resource is a collection then all members of the collection will be recursively deleted. If the operation fails for any of the members of the collection then the errors will be indicated in a multi-response (in this case an error with status 207).  
		/// </remarks>
		public void DeleteResource(string resourceURI)
		{
			RTKCheck();
			try
			{
				obj.DeleteResource(resourceURI);
			}
			catch(FtpClient.EngineException2 hr)
			{
				throw new GardeLiaWebdavException(hr);
			}
		}
		/// <summary>
		///   This method processes OS events, refreshes the UI, and updates the state of the component.
		/// </summary>
		/// <remarks>   This method may be called to process OS events, refresh the user interface, and update the state of the component. This method will cause all queued events to fire (including EndTransfer, Connected, Disconnected, etc.). </remarks>
		public void DoEvents()
		{
			RTKCheck();
			try
			{
				((FtpClient.ITimeoutControl) obj).qT();
			}
			catch(FtpClient.EngineException2 hr)
			{
				throw new GardeLiaWebdavException(hr);
			}
		}
		/// <summary>
		///   Retrieves all the properties from a resource.
		/// </summary>
		/// <param name="resourceURI"> The resource URI of the resource. </param>
		/// <remarks>   This method performs a propfind DAV request, retrieving all the properties from a resource and adding these properties to the Resources and Properties collections. </remarks>
		public void FindProperties(string resourceURI)
		{
			RTKCheck();
			try
			{
				obj.PropFind(resourceURI);
			}
			catch(FtpClient.EngineException2 hr)
			{
				throw new GardeLiaWebdavException(hr);
			}
		}
		/// <summary>
		///   Retrieves all the property names from a resource.
		/// </summary>
		/// <param name="resourceURI"> The resource URI of the resource. </param>
		/// <remarks>   This method performs a propfind DAV request, retrieving all the property names from a resource and adding these properties to the Resources and Properties collections. </remarks>
		public void FindPropertyNames(string resourceURI)
		{
			RTKCheck();
			try
			{
				obj.PropFindNames(resourceURI);
			}
			catch(FtpClient.EngineException2 hr)
			{
				throw new GardeLiaWebdavException(hr);
			}
		}
		/// <summary>
		///   Get the value of a specified property.
		/// </summary>
		/// <param name="propertyName"> The name of the property. </param>
		public string GetProperty(string propertyName)
		{
			RTKCheck();
			try
			{
				return obj.GetDavPropertyValue(propertyName);
			}
			catch(FtpClient.EngineException2 hr)
			{
				throw new GardeLiaWebdavException(hr);
			}
		}
		/// <summary>
		///   This method downloads a resource from the server
		/// </summary>
		/// <param name="resourceURI"> The URI of the resource to get. </param>
		/// <remarks>   The actual file content is returned in the TransferredData and TransferredDataB properties.
		/// </remarks>
		public void GetResource(string resourceURI)
		{
			RTKCheck();
			try
			{
				obj.GetResource(resourceURI);
			}
			catch(FtpClient.EngineException2 hr)
			{
				throw new GardeLiaWebdavException(hr);
			}
		}
		/// <summary>
		///   This method interrupts an in-process transfer
		/// </summary>
		public void Interrupt()
		{
			RTKCheck();
			try
			{
				obj.DoInterrupt();
			}
			catch(FtpClient.EngineException2 hr)
			{
				throw new GardeLiaWebdavException(hr);
			}
		}
		/// <summary>
		///   This method lists the members of a collection resource.
		/// </summary>
        /// <param name="resourceURI"> The URI of the collection. </param>
		public void ListDirectory(string resourceURI)
		{
			RTKCheck();
			try
			{
				obj.PropFindAll(resourceURI);
			}
			catch(FtpClient.EngineException2 hr)
			{
				throw new GardeLiaWebdavException(hr);
			}
		}
		/// <summary>
		///   This method locks the resource at the specified resource URI.
		/// </summary>
		/// <param name="resourceURI"> The URI of the resource to lock. </param>
		public void LockResource(string resourceURI)
		{
			RTKCheck();
			try
			{
				obj.LockResource(resourceURI);
			}
			catch(FtpClient.EngineException2 hr)
			{
				throw new GardeLiaWebdavException(hr);
			}
		}
		/// <summary>
		///   This method creates a directory/collection at the specified resource URI.
		/// </summary>
		/// <param name="resourceURI"> The URI of the directory to create. </param>
		/// <remarks>   This method creates a directory at the specified resource URI. </remarks>
		public void MakeDirectory(string resourceURI)
		{
			RTKCheck();
			try
			{
				obj.MakeCollection(resourceURI);
			}
			catch(FtpClient.EngineException2 hr)
			{
				throw new GardeLiaWebdavException(hr);
			}
		}
		/// <summary>
		///   This method moves a resource from one resource URI to another.
		/// </summary>
		/// <param name="sourceResourceURI"> The URI of the resource to move from. </param>
		/// <param name="destinationResourceURI"> The URI of the resource to move to. </param>
		public void MoveResource(string sourceResourceURI, string destinationResourceURI)
		{
			RTKCheck();
			try
			{
				obj.MoveResource(sourceResourceURI, destinationResourceURI);
			}
			catch(FtpClient.EngineException2 hr)
			{
				throw new GardeLiaWebdavException(hr);
			}
		}
		/// <summary>
		///   Update or remove some or all of the properties of a resource.
		/// </summary>
		/// <param name="resourceURI"> The URI for the resource to be updated. </param>
		public void PatchProperties(string resourceURI)
		{
			RTKCheck();
			try
			{
				obj.PropPatch(resourceURI);
			}
			catch(FtpClient.EngineException2 hr)
			{
				throw new GardeLiaWebdavException(hr);
			}
		}
		/// <summary>
		///   This method POSTs data to the server at a given resource URI.
		/// </summary>
		/// <param name="resourceURI"> The URI of the resource on which to perform the Post operation. </param>
		/// <param name="postData"> The data to post to the server. </param>
		public void PostToResource(string resourceURI, byte[] postData)
		{
			RTKCheck();
			try
			{
				obj.PutResource(resourceURI, postData);
			}
			catch(FtpClient.EngineException2 hr)
			{
				throw new GardeLiaWebdavException(hr);
			}
		}
		/// <summary>
		///   This method uploads a resource to the server.
		/// </summary>
		/// <param name="resourceURI"> The URI of the resource to be put. </param>
		public void PutResource(string resourceURI) {
			RTKCheck();
			try
			{
				obj.PostResource(resourceURI);
			}
			catch(FtpClient.EngineException2 hr)
			{
				throw new GardeLiaWebdavException(hr);
			}
		}
		/// <summary>
		///   Reset the component to its initial, default state.
		/// </summary>
		/// <remarks>   Reset is a generic method available in every nsoftware component. It may be used to reset the component to its initial state. </remarks>
		public void Reset()
		{
			RTKCheck();
			try
			{
				obj.Reset();
			}
			catch(FtpClient.EngineException2 hr)
			{
				throw new GardeLiaWebdavException(hr);
			}
		}
		/// <summary>
		///   This method sets the download stream.
		/// </summary>
		/// <param name="downloadStream"> The stream to write downloaded data to. </param>
		public void SetDownloadStream(System.IO.Stream downloadStream)
		{
			RTKCheck();
			try
			{
				// The stream must derive from the engine's MessageStream type. Any other Stream
				// makes this cast throw InvalidCastException, which the catch below does not
				// handle.
				obj.SetRequestInfo((FtpClient.MessageStream)downloadStream);
			}
			catch(FtpClient.EngineException2 hr)
			{
				throw new GardeLiaWebdavException(hr);
			}
		}
		/// <summary>
		///   This method sets the specified property to the supplied value.
		/// </summary>
        /// <param name="propertyName"> The name of the property. </param>
		/// <param name="propertyValue"> The value of the property. </param>
		public void SetProperty(string propertyName, string propertyValue)
		{
			RTKCheck();
			try
			{
				obj.SetDavProperty(propertyName, propertyValue);
			}
			catch(FtpClient.EngineException2 hr)
			{
				throw new GardeLiaWebdavException(hr);
			}
		}
		/// <summary>
		///   This method sets the upload stream.
		/// </summary>
		/// <param name="uploadStream"> The stream to upload from. </param>
		public void SetUploadStream(System.IO.Stream uploadStream)
		{
			RTKCheck();
			try
			{
				// The same cast rule applies to the upload stream.
				obj.ClearRequestInfo((FtpClient.MessageStream)uploadStream);
			}
			catch(FtpClient.EngineException2 hr)
			{
				throw new GardeLiaWebdavException(hr);
			}
		}
		/// <summary>
		///   This method unlocks the resource at the specified resource URI.
		/// </summary>
		/// <param name="resourceURI"> The URI of the resource to unlock. </param>
		/// <remarks>   This method unlocks the resource at the specified resource URI.  If the unlock request is successful then the resource at the supplied URI will be unlocked. </remarks>
		public void UnLockResource(string resourceURI)
		{
			RTKCheck();
			try
			{
				obj.UnlockResource(resourceURI);
			}
			catch(FtpClient.EngineException2 hr)
			{
				throw new GardeLiaWebdavException(hr);
			}
		}
		#endregion

		#region Events

		/// <summary>
		///   Fires when a connection completes.
		/// </summary>
		/// <remarks>   This event is fired immediately after a connection completes (or fails). The parameter StatusCode is set to zero if the connection succeeds, or an error code if it fails. </remarks>
		public delegate void OnConnectedHandler(object sender, WebdavConnectedEventArgs e);
		[Description("This event is fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected
		{
			add { onConnected += value; }
			remove { onConnected -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description)
		{
			// With no subscribers the args object is never built, so firing an event costs
			// nothing.
			if (onConnected != null)
			{
				WebdavConnectedEventArgs e = new WebdavConnectedEventArgs();
				e.Charset = obj.pH();
e._StatusCode = statusCode;
e._Description = description;
				try
				{
					// Marshal only when an invoker is set and the current thread is not already
					// running under it. Otherwise call the handler directly, which also prevents
					// the wait loop in InvokeEvent from blocking its own thread.
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(onConnected, e);
					}
					else onConnected(this, e);
				}
				catch (Exception ex) {
					// A handler exception is not allowed to unwind into the engine. It is wrapped
					// with code -1, reported to OnError, and then passed to the engine object.
					FtpClient.EngineException2 xx = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					ReportEventError(xx);
					obj.StoreEventError(xx);
				}
			}
		}
		/// <summary>
		///   Fires to indicate changes in the connection state.
		/// </summary>
		public delegate void OnConnectionStatusHandler(object sender, WebdavConnectionStatusEventArgs e);
		[Description("This event is fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus
		{
			add { onConnectionStatus += value; }
			remove { onConnectionStatus -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
		{
			if (onConnectionStatus != null)
			{
				WebdavConnectionStatusEventArgs e = new WebdavConnectionStatusEventArgs();
				e.Charset = obj.pH();
e._ConnectionEvent = connectionEvent;
e._StatusCode = statusCode;
e._Description = description;
				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(onConnectionStatus, e);
					}
					else onConnectionStatus(this, e);
				}
				catch (Exception ex) {
					FtpClient.EngineException2 xx = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					ReportEventError(xx);
					obj.StoreEventError(xx);
				}
			}
		}
		/// <summary>
		///   Returns the list of resources resulting from a directory operation.
		/// </summary>
		public delegate void OnDirListHandler(object sender, WebdavDirListEventArgs e);
		[Description("Fires for each entry returned in a directory listing.")]
		public event OnDirListHandler OnDirList
		{
			add { onDirList += value; }
			remove { onDirList -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDirList(string resourceURI, string displayName, string contentLanguage, string contentLength, string contentType, string lastModified)
		{
			if (onDirList != null)
			{
				WebdavDirListEventArgs e = new WebdavDirListEventArgs();
				e.Charset = obj.pH();
e._ResourceURI = resourceURI;
e._DisplayName = displayName;
e._ContentLanguage = contentLanguage;
e._ContentLength = contentLength;
e._ContentType = contentType;
e._LastModified = lastModified;
				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(onDirList, e);
					}
					else onDirList(this, e);
				}
				catch (Exception ex) {
					FtpClient.EngineException2 xx = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the DirList event handler: " + ex.Message);
					ReportEventError(xx);
					obj.StoreEventError(xx);
				}
			}
		}
		/// <summary>
		///   Fires when a connection closes.
		/// </summary>
		/// <remarks>   This event is fired when a connection is closed.  StatusCode and Description indicate why the connection was closed. </remarks>
		public delegate void OnDisconnectedHandler(object sender, WebdavDisconnectedEventArgs e);
		[Description("This event is fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected
		{
			add { onDisconnected += value; }
			remove { onDisconnected -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description)
		{
			if (onDisconnected != null)
			{
				WebdavDisconnectedEventArgs e = new WebdavDisconnectedEventArgs();
				e.Charset = obj.pH();
e._StatusCode = statusCode;
e._Description = description;
				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(onDisconnected, e);
					}
					else onDisconnected(this, e);
				}
				catch (Exception ex) {
					FtpClient.EngineException2 xx = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					ReportEventError(xx);
					obj.StoreEventError(xx);
				}
			}
		}
		/// <summary>
		///   Reports the last bytes transferred during a successful data connection.
		/// </summary>
		public delegate void OnEndTransferHandler(object sender, WebdavEndTransferEventArgs e);
		[Description("Fired when a document finishes transferring.")]
		public event OnEndTransferHandler OnEndTransfer
		{
			add { onEndTransfer += value; }
			remove { onEndTransfer -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction)
		{
			if (onEndTransfer != null)
			{
				WebdavEndTransferEventArgs e = new WebdavEndTransferEventArgs();
				e.Charset = obj.pH();
e._Direction = direction;
				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(onEndTransfer, e);
					}
					else onEndTransfer(this, e);
				}
				catch (Exception ex) {
					FtpClient.EngineException2 xx = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
					ReportEventError(xx);
					obj.StoreEventError(xx);
				}
			}
		}
		/// <summary>
		///   Reports errors during data delivery.
		/// </summary>
		public delegate void OnErrorHandler(object sender, WebdavErrorEventArgs e);
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError
		{
			add { onError += value; }
			remove { onError -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			if (onError != null)
			{
				WebdavErrorEventArgs e = new WebdavErrorEventArgs();
				e.Charset = obj.pH();
e._ErrorCode = errorCode;
e._Description = description;
				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(onError, e);
					}
					else onError(this, e);
				}
				catch (Exception ex) {
					// Unlike the other events, this path does not call ReportEventError. Doing so
					// would raise OnError again from inside a failing OnError handler and could
					// recurse.
					FtpClient.EngineException2 xx = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.StoreEventError(xx);
				}
			}
		}
		/// <summary>
		///   Fires every time a header line comes in.
		/// </summary>
		/// <remarks>   This event is fired once for every header line that is received. Field includes the name of the header. Value includes the value of the header. </remarks>
		public delegate void OnHeaderHandler(object sender, WebdavHeaderEventArgs e);
		[Description("This event is fired every time a header line comes in.")]
		public event OnHeaderHandler OnHeader
		{
			add { onHeader += value; }
			remove { onHeader -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(string field, string value)
		{
			if (onHeader != null)
			{
				WebdavHeaderEventArgs e = new WebdavHeaderEventArgs();
				e.Charset = obj.pH();
e._Field = field;
e._Value = value;
				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(onHeader, e);
					}
					else onHeader(this, e);
				}
				catch (Exception ex) {
					FtpClient.EngineException2 xx = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
					ReportEventError(xx);
					obj.StoreEventError(xx);
				}
			}
		}
		/// <summary>
		///   Fires once for each log message.
		/// </summary>
		public delegate void OnLogHandler(object sender, WebdavLogEventArgs e);
		[Description("This event fires once for each log message.")]
		public event OnLogHandler OnLog
		{
			add { onLog += value; }
			remove { onLog -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(int logLevel, string message, string logType)
		{
			if (onLog != null)
			{
				WebdavLogEventArgs e = new WebdavLogEventArgs();
				e.Charset = obj.pH();
e._LogLevel = logLevel;
e._Message = message;
e._LogType = logType;
				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(onLog, e);
					}
					else onLog(this, e);
				}
				catch (Exception ex) {
					FtpClient.EngineException2 xx = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					ReportEventError(xx);
					obj.StoreEventError(xx);
				}
			}
		}
		/// <summary>
		///   Fires when a redirection is received from the server.
		/// </summary>
		/// <remarks>   This event is fired when a redirection is received from the server.  It gives the developer the opportunity to decide whether or not to follow the redirection. </remarks>
		public delegate void OnRedirectHandler(object sender, WebdavRedirectEventArgs e);
		[Description("This event is fired when a redirection is received from the server.")]
		public event OnRedirectHandler OnRedirect
		{
			add { onRedirect += value; }
			remove { onRedirect -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRedirect(string location, bool[] accept)
		{
			if (onRedirect != null)
			{
				WebdavRedirectEventArgs e = new WebdavRedirectEventArgs();
				e.Charset = obj.pH();
e._Location = location;
// The engine passes accept as a one-element array so the handler's choice can be returned by
// reference. Only element 0 is read or written, and a null or empty array throws here.
e._Accept = accept[0];
				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(onRedirect, e);
					}
					else onRedirect(this, e);
				}
				catch (Exception ex) {
					FtpClient.EngineException2 xx = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the Redirect event handler: " + ex.Message);
					ReportEventError(xx);
					obj.StoreEventError(xx);
				}
				// Copied back even when the handler threw, so the engine always receives whatever
				// value the args held at that point. That is the original value if the handler
				// never changed it.
				accept[0] = e._Accept;
			}
		}
		/// <summary>
		///   Returns the list of resources resulting from a DAV search.
		/// </summary>
		public delegate void OnResourcePropertiesHandler(object sender, WebdavResourcePropertiesEventArgs e);
		[Description("Fires for each entry returned through a property search.")]
		public event OnResourcePropertiesHandler OnResourceProperties
		{
			add { onResourceProperties += value; }
			remove { onResourceProperties -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResourceProperties(string resourceURI, string resourceProperties)
		{
			if (onResourceProperties != null)
			{
				WebdavResourcePropertiesEventArgs e = new WebdavResourcePropertiesEventArgs();
				e.Charset = obj.pH();
e._ResourceURI = resourceURI;
e._ResourceProperties = resourceProperties;
				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(onResourceProperties, e);
					}
					else onResourceProperties(this, e);
				}
				catch (Exception ex) {
					FtpClient.EngineException2 xx = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the ResourceProperties event handler: " + ex.Message);
					ReportEventError(xx);
					obj.StoreEventError(xx);
				}
			}
		}
		/// <summary>
		///   Fires for every cookie set by the server.
		/// </summary>
		/// <remarks>   This event is fired for every cookie set by the server. </remarks>
		public delegate void OnSetCookieHandler(object sender, WebdavSetCookieEventArgs e);
		[Description("This event is fired for every cookie set by the server.")]
		public event OnSetCookieHandler OnSetCookie
		{
			add { onSetCookie += value; }
			remove { onSetCookie -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure)
		{
			if (onSetCookie != null)
			{
				WebdavSetCookieEventArgs e = new WebdavSetCookieEventArgs();
				e.Charset = obj.pH();
e._Name = name;
e._Value = value;
e._Expires = expires;
e._Domain = domain;
e._Path = path;
e._Secure = secure;
				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(onSetCookie, e);
					}
					else onSetCookie(this, e);
				}
				catch (Exception ex) {
					FtpClient.EngineException2 xx = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
					ReportEventError(xx);
					obj.StoreEventError(xx);
				}
			}
		}
		/// <summary>
		///   Fires after the server presents its certificate to the client.
		/// </summary>
		/// <remarks>   This event is fired after the SSL/TLS handshake completes.  It presents information about the server certificate and some aspects of the negotiated SSL session.  The accept parameter can be set to indicate whether the connection should be allowed or terminated.
		/// </remarks>
		public delegate void OnSSLServerAuthenticationHandler(object sender, WebdavSSLServerAuthenticationEventArgs e);
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication
		{
			add { onSSLServerAuthentication += value; }
			remove { onSSLServerAuthentication -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (onSSLServerAuthentication != null)
			{
				WebdavSSLServerAuthenticationEventArgs e = new WebdavSSLServerAuthenticationEventArgs();
				e.Charset = obj.pH();
// The certificate bytes are passed by reference, not copied, so a handler that modifies them
// changes the engine's array.
e._CertEncodedB = certEncoded;
e._CertSubject = certSubject;
e._CertIssuer = certIssuer;
e._Status = status;
// Same by-reference pattern as FireRedirect. The handler sees the incoming decision and may
// overwrite it in the args.
e._Accept = accept[0];
				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(onSSLServerAuthentication, e);
					}
					else onSSLServerAuthentication(this, e);
				}
				catch (Exception ex) {
					FtpClient.EngineException2 xx = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					ReportEventError(xx);
					obj.StoreEventError(xx);
				}
				// The decision goes back to the engine through the array after the handler has
				// run, or after its exception was reported.
				accept[0] = e._Accept;
			}
		}
		/// <summary>
		///   Shows the progress of the secure connection.
		/// </summary>
		/// <remarks>   This event is fired when secure connection progress messages are available.  This information is typically used for debugging purposes. </remarks>
		public delegate void OnSSLStatusHandler(object sender, WebdavSSLStatusEventArgs e);
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus
		{
			add { onSSLStatus += value; }
			remove { onSSLStatus -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message)
		{
			if (onSSLStatus != null)
			{
				WebdavSSLStatusEventArgs e = new WebdavSSLStatusEventArgs();
				e.Charset = obj.pH();
e._Message = message;
				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(onSSLStatus, e);
					}
					else onSSLStatus(this, e);
				}
				catch (Exception ex) {
					FtpClient.EngineException2 xx = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					ReportEventError(xx);
					obj.StoreEventError(xx);
				}
			}
		}
		/// <summary>
		///   Reports the start of a successful data connection.
		/// </summary>
		public delegate void OnStartTransferHandler(object sender, WebdavStartTransferEventArgs e);
		[Description("Fired when a document starts transferring (after the headers).")]
		public event OnStartTransferHandler OnStartTransfer
		{
			add { onStartTransfer += value; }
			remove { onStartTransfer -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction)
		{
			if (onStartTransfer != null)
			{
				WebdavStartTransferEventArgs e = new WebdavStartTransferEventArgs();
				e.Charset = obj.pH();
e._Direction = direction;
				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(onStartTransfer, e);
					}
					else onStartTransfer(this, e);
				}
				catch (Exception ex) {
					FtpClient.EngineException2 xx = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
					ReportEventError(xx);
					obj.StoreEventError(xx);
				}
			}
		}
		/// <summary>
		///   Fires when the HTTP status line comes in.
		/// </summary>
		/// <remarks>   This event is fired when the HTTP status line is received from the server, right before Header. </remarks>
		public delegate void OnStatusHandler(object sender, WebdavStatusEventArgs e);
		[Description("This event is fired when the HTTP status line is received from the server.")]
		public event OnStatusHandler OnStatus
		{
			add { onStatus += value; }
			remove { onStatus -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStatus(string HTTPVersion, int statusCode, string description)
		{
			if (onStatus != null)
			{
				WebdavStatusEventArgs e = new WebdavStatusEventArgs();
				e.Charset = obj.pH();
e._HTTPVersion = HTTPVersion;
e._StatusCode = statusCode;
e._Description = description;
				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(onStatus, e);
					}
					else onStatus(this, e);
				}
				catch (Exception ex) {
					FtpClient.EngineException2 xx = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the Status event handler: " + ex.Message);
					ReportEventError(xx);
					obj.StoreEventError(xx);
				}
			}
		}
		/// <summary>
		///   Fires while a document transfers (delivers document).
		/// </summary>
		public delegate void OnTransferHandler(object sender, WebdavTransferEventArgs e);
		[Description("This event is fired while a document transfers (delivers document).")]
		public event OnTransferHandler OnTransfer
		{
			add { onTransfer += value; }
			remove { onTransfer -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			if (onTransfer != null)
			{
				WebdavTransferEventArgs e = new WebdavTransferEventArgs();
				e.Charset = obj.pH();
e._Direction = direction;
e._BytesTransferred = bytesTransferred;
e._PercentDone = percentDone;
// The text buffer is handed over by reference. Copy it if it is needed after the handler returns.
e._TextB = text;
				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(onTransfer, e);
					}
					else onTransfer(this, e);
				}
				catch (Exception ex) {
					FtpClient.EngineException2 xx = new FtpClient.EngineException2(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
					ReportEventError(xx);
					obj.StoreEventError(xx);
				}
			}
		}
		#endregion

		/// <summary>
		/// Forwards a handler failure to OnError subscribers. It calls them directly, not through
		/// the invoker, and has no guard of its own, so an exception thrown here propagates out of
		/// the Fire method's catch block.
		/// </summary>
		private void ReportEventError(FtpClient.EngineException2 ex)
		{
		            if (onError != null) {
                WebdavErrorEventArgs e = new WebdavErrorEventArgs();
                e._ErrorCode = ex.S();
                e._Description = ex.e();
                onError(this, e);
            }
		}

		#region Properties: internal
        [Browsable(true)]
        [DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Threading.SynchronizationContext InvokeThrough
		{
			// When this is null, events run synchronously on whichever thread the engine raises
			// them from.
			get {
				return invoker;
			}
			set {
				invoker = value;
			}
		}
		#endregion

		#region Implementation: internal 
		/// <summary>
		/// Runs an event handler on the thread owned by InvokeThrough and blocks the calling thread
		/// until the handler returns. Callers therefore see the same ordering as a direct call, and
		/// values a handler writes into the event args, such as Accept, are set before the caller
		/// reads them back.
		/// </summary>
		private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs)
		{
			// Holding syncObj serializes marshalled events from this component. A second event
			// cannot be posted until the first one's handler has finished.
			lock (syncObj)
			{
				// Set only inside the posted callback. It is set in a finally block, so a handler
				// that throws still releases the waiting thread and does not leave it spinning
				// forever.
				bool finished = false;
				// Post is asynchronous, so this call returns at once. The loop below is what turns
				// it into a synchronous call.
				System.Exception handlerError = null;
				invoker.Post((obj) => {
					try	{
						// DynamicInvoke wraps any exception thrown by the handler in a
						// TargetInvocationException. That exception is kept and rethrown
						// below, into the Fire method's catch block.
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
					} catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
						finished = true;
					}
				},null);
				
				// Polls in 10 millisecond steps until the callback has run. If the invoker's
				// thread is the one blocked here, the posted callback cannot run and this loop
				// never ends. The Fire methods avoid that case by calling the handler directly
				// when the current context is the invoker.
				while (!finished)
				{
					FtpClient.ThreadWaiter2.by(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot
		{
			// The getter and setter go through different members of the engine. Both must refer to
			// the same object for a set value to be read back.
			get { return ((FtpClient.ISyncRootProvider)obj).u(); }

			set { obj.mU(value); }
		}

		System.Threading.SynchronizationContext invoker;
		System.ComponentModel.License lob;

		OnConnectedHandler onConnected;
		OnConnectionStatusHandler onConnectionStatus;
		OnDirListHandler onDirList;
		OnDisconnectedHandler onDisconnected;
		OnEndTransferHandler onEndTransfer;
		OnErrorHandler onError;
		OnHeaderHandler onHeader;
		OnLogHandler onLog;
		OnRedirectHandler onRedirect;
		OnResourcePropertiesHandler onResourceProperties;
		OnSSLServerAuthenticationHandler onSSLServerAuthentication;
		OnSSLStatusHandler onSSLStatus;
		OnSetCookieHandler onSetCookie;
		OnStartTransferHandler onStartTransfer;
		OnStatusHandler onStatus;
		OnTransferHandler onTransfer;
		#endregion
	}
}
