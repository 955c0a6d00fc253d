/*
 * Wraps an RSS and OPML feed engine as a .NET designer Component by forwarding every property and
 * method to one inner Viu instance, obj, which the constructor creates. The constructor seeds obj
 * with values that match the properties' DefaultValue attributes, then runs one of three license
 * paths, chosen by whether a runtime key was passed. Each public method calls RTKCheck before it
 * forwards its call. Any VOw thrown by obj on a forwarded call is rethrown as IPWorksRssException.
 * The public Fire methods, hidden from editors, raise the events: they build the args, run the
 * handlers inline or through the InvokeThrough SynchronizationContext, and pass a failing
 * handler's error to the Error event and to obj.uM.
 */
using System;
using System.Security.Principal;
using System.Threading;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Threading.Tasks;
using norviNor;

namespace nsoftware.IPWorks {
/// <include file='RssDocs.xml' path='docs/type[@name="Rss" and not(@target)]/*'/>
[DefaultEvent("OnTransfer")]
[LicenseProvider(typeof(RssExtraValues))]
public class Rss : System.ComponentModel.Component, Val, VaV
{
	/// <summary>
	/// The single inner object behind every property, method and event Charset read. It is built in
	/// the constructor with this instance and syncObj, and MyDispose disposes it.
	/// </summary>
	private Viu obj;
	/// <summary>
	/// Lock object passed to Viu at construction and locked by InvokeEvent while a posted handler
	/// runs. The SyncRoot setter does not change this field.
	/// </summary>
	private object syncObj;
	/// <summary>
	/// Key passed to both LicenseManager.LockContext and UnlockContext. Because the field is
	/// static, every Rss instance uses the same key, and UnlockContext only releases a lock that
	/// was taken with this same object.
	/// </summary>
	private static readonly object licenseManagerLock = new object();

	/// <summary>
	/// Runtime license key. It comes from the constructor argument or the RuntimeLicense setter, or
	/// the RuntimeLicense getter fills it lazily. RTKCheck reads it, and so do the LicenseInfo and
	/// FIPS paths in Config.
	/// </summary>
	private string rtk;

	/// <summary>
	/// Static and only read in this class. When it is non-null, GetHttpContext returns it without
	/// calling GetHttpContextBase.
	/// </summary>
	private static object httpCtx = null;

	/// <summary>
	/// Returns httpCtx when it is set, otherwise the result of GetHttpContextBase. Any exception
	/// becomes null, so a failure here makes the constructor skip its middle license branch instead
	/// of failing.
	/// </summary>
	private static object GetHttpContext()
	{
		try {
			return httpCtx ?? GetHttpContextBase();
		} catch (Exception) {
			return null;
		}
	}

	/// <summary>
	/// Returns null in this class, so GetHttpContext yields non-null only through httpCtx.
	/// </summary>
	private static object GetHttpContextBase()
	{
		return null;
	}

	/// <summary>
	/// License returned by LicenseManager.Validate in the constructor's last branch. It stays null
	/// on the other two branches, and MyDispose disposes it and clears it.
	/// </summary>
	private System.ComponentModel.License lob = null;

	/// <summary>
	/// The three shorter constructors all chain to the two-argument one, with null meaning no
	/// container and no runtime key.
	/// </summary>
	public Rss() : this(null, null) {}
	public Rss(string rtk) : this(null, rtk) {}
	public Rss(System.ComponentModel.IContainer container) : this(container, null) {}

	/// <summary>
	/// Set by RTKCheck only after XTi.v returns, so the check runs at most once per instance once
	/// it has succeeded, and a call that throws is attempted again next time.
	/// </summary>
	private bool rtk_pass = false;
	/// <summary>
	/// Order matters: the component registers with the container first, then seeds obj, then takes
	/// exactly one license path.
	/// </summary>
	public Rss(System.ComponentModel.IContainer container, string rtk)
	{
		// Once added, the container disposes this component along with itself, and that disposal
		// reaches Dispose(bool) below.
		if(container != null) container.Add(this);
		// A VOw thrown anywhere in this block is caught and dropped. The seeds after the failing
		// call are then skipped, but construction still continues to the license step.
		try
		{
			// syncObj has to exist before Viu is built, because it is passed in, and InvokeEvent
			// later locks the same object.
			syncObj = new object();
			obj = new Viu(this, syncObj);
			obj.SD("IPWorks");
			
			obj.l("8668");
			
			// Each seed call below matches a property setter: fk for Accept, pr for Authorization,
			// fO for AuthScheme, Wk for FollowRedirects, ur for LocalFile, uz for Password, F for
			// RSSVersion, SI for SSLProvider, TH(int) for Timeout, WQ for TransferredDataLimit and
			// uC for User. Each value equals that property's DefaultValue attribute, so change
			// both together when a default changes.
			obj.fk("");
			obj.pr("");
			obj.fO((int)(RssAuthSchemes.authBasic));
			obj.Wk((int)(RssFollowRedirects.frNever));
			obj.ur("");
			obj.uz("");
			obj.F((int)(RssRSSVersions.rssVersion200));
			obj.SI((int)(RssSSLProviders.sslpAutomatic));
			obj.TH(60);
			obj.WQ((long)(0L));
			obj.uC("");
		}
		catch(VOw ce)
		{
		
		}

		// Key branch: a key passed in is stored and checked at once through RTKCheck, so the check
		// happens inside the constructor rather than on the first method call.
		if (rtk != default(string)) {
			this.rtk = rtk;
			RTKCheck();
		} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
			// Reached when no key was passed, GetHttpContext returned non-null and LicenseManager
			// reports runtime usage. The whole context swap runs under a lock on the
			// LicenseManager type, so other code taking that same lock cannot interleave its own
			// context changes with it.
			lock (typeof(LicenseManager)) {
				// The current context is saved so the finally block can restore it. Without that,
				// licenses validated later by other components would still see XTm.
				System.ComponentModel.LicenseContext currentContext = LicenseManager.CurrentContext;
				try 
				{ 
					// XTm becomes the context for the Validate call just below.
					LicenseManager.CurrentContext = new XTm(); 
					// Locking after the swap stops other code from replacing CurrentContext until
					// UnlockContext is called with the same key.
					LicenseManager.LockContext(licenseManagerLock); 
					// The license returned here is not kept, so lob stays null. Any exception from
					// the swap or from validation is caught and discarded.
					LicenseManager.Validate(typeof(Rss), this);
				} 
				catch (Exception)
				{ 
				} 
				finally 
				{ 
					// Unlocking has to come first: the CurrentContext setter throws
					// InvalidOperationException while the context is locked, so restoring before
					// unlocking would fail.
					LicenseManager.UnlockContext(licenseManagerLock); LicenseManager.CurrentContext = currentContext; 
				}
			}
		}
		else
		{
			// Design-time path, or no web context: LicenseManager.Validate throws LicenseException
			// when no valid license can be granted, which makes construction fail here. The
			// returned license is kept in lob so it can be disposed.
			lob = LicenseManager.Validate(typeof(Rss), this);
		}
	}

	/// <summary>Information about the component. Click to visit the product web page.</summary>
	[ParenthesizePropertyName(true)]
	[Description("Information about the component. Click to visit the product web page.")]
	[Editor("nsoftware.IPWorks.AboutRssTypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", typeof(UITypeEditor))]
	[DefaultValue("IPWorks 2022 - www.vendor.example")]
	public string About
	{
		// The getter returns fixed text that depends on no setting. The empty setter discards any
		// assigned value, so a read always gives this string.
		get { return "IPWorks 2022 [Build 8668]"; }
		set {}
	}

	/// <summary> Runtime license key (derived automatically from the development license). </summary>
	[Browsable(false)]
	[Category("RSS")]
	[Description("Runtime license key (derived automatically from the development license).")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[DefaultValue("")]
	public string RuntimeLicense
	{
		get {
		// Returns the stored key when it is non-empty. Otherwise each read asks XTi.P for a key
		// and stores whatever comes back, null included.
		if (rtk != null && rtk.Length > 0) return rtk; else {
			// Failures are swallowed here, so when no key can be obtained the getter returns ""
			// instead of throwing.
			try {
				// Passed by reference because XTi.P takes a ref argument; it is not read
				// afterwards.
				int _target = 0;
				rtk = XTi.P(59, typeof(Rss), ref _target);
			} catch (Exception) {
			}
			return rtk ?? "";
		} }
		set {
			// Null or empty values leave rtk unchanged. For "-", the first test stores "-" and the
			// second clears it to null, so the next read goes back to XTi.P.
			if (value != null && value.Length > 0) { rtk = value; }
			if (value == "-") rtk = null;
		}
	}

	/// <summary>
	/// Called at the start of every public method except the fixed Config keys, and by the
	/// constructor when a key is passed. It validates rtk through XTi.v only on the first
	/// successful call.
	/// </summary>
	private void RTKCheck()
	{
		if (!rtk_pass) {
		XTi.v(59, typeof(Rss), rtk);
			rtk_pass = true;
		}
	}

	/// <summary>
	/// Disposes the license and clears it, so a second call skips it. obj is disposed on every
	/// call, because its reference is kept after disposal.
	/// </summary>
	private void MyDispose()
	{
		if (lob != null) {
			lob.Dispose(); lob = null;
		}
		if (obj != null) obj.Dispose();
	}

	/// <summary>
	/// MyDispose runs for both values of disposing. base.Dispose sits in finally, so Component's
	/// own cleanup still runs if MyDispose throws.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		try {
		
			MyDispose();
		
		} finally {
			base.Dispose(disposing);
		}
	}

	#region Events

	/// <summary>This event is fired immediately after a connection completes (or fails).</summary>
	[Description("This event is fired immediately after a connection completes (or fails).")]
	public event OnConnectedHandler OnConnected;
	public delegate void OnConnectedHandler(object sender, RssConnectedEventArgs e);

	/// <include file='RssDocs.xml' path='docs/events[@name="Rss_FireConnected"]/*' />
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireConnected(int statusCode, string description) {
		// Args are built only when a handler is attached. Charset is read from obj.ue(), the same
		// value TransferredData passes along with the raw bytes.
		if (OnConnected != null) {
			RssConnectedEventArgs e = new RssConnectedEventArgs();
			e.Charset = obj.ue();
			e._StatusCode = (int)(statusCode);
			e._Description = (string)(description);
			try {
				// If InvokeThrough is set to a different context, the handler runs there through
				// InvokeEvent and this thread waits. If it is the current context or unset, the
				// handler runs inline, because posting to the current context and then waiting
				// could block the very thread that must run the callback.
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnConnected, e);
				} else OnConnected(this, e);
			} catch (Exception exc) {
				// A handler exception, including one rethrown by InvokeEvent, becomes a VOw with
				// code -1 and a message naming the event. It is raised through the Error event by
				// ReportEventError and then passed to obj.uM.
				VOw vOw = new VOw(exc, -1, "An unhandled error occurred in the Connected event handler: " + exc.Message);
				ReportEventError(vOw);
				obj.uM(vOw);
			}
		}
	}

	/// <summary>This event is fired to indicate changes in the connection state.</summary>
	[Description("This event is fired to indicate changes in the connection state.")]
	public event OnConnectionStatusHandler OnConnectionStatus;
	public delegate void OnConnectionStatusHandler(object sender, RssConnectionStatusEventArgs e);

	/// <include file='RssDocs.xml' path='docs/events[@name="Rss_FireConnectionStatus"]/*' />
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
		// Same dispatch and error path as FireConnected; the connection event name is the extra
		// field in the args.
		if (OnConnectionStatus != null) {
			RssConnectionStatusEventArgs e = new RssConnectionStatusEventArgs();
			e.Charset = obj.ue();
			e._ConnectionEvent = (string)(connectionEvent);
			e._StatusCode = (int)(statusCode);
			e._Description = (string)(description);
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnConnectionStatus, e);
				} else OnConnectionStatus(this, e);
			} catch (Exception exc) {
				VOw vOw = new VOw(exc, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + exc.Message);
				ReportEventError(vOw);
				obj.uM(vOw);
			}
		}
	}

	/// <summary>This event is fired when a connection is closed.</summary>
	[Description("This event is fired when a connection is closed.")]
	public event OnDisconnectedHandler OnDisconnected;
	public delegate void OnDisconnectedHandler(object sender, RssDisconnectedEventArgs e);

	/// <include file='RssDocs.xml' path='docs/events[@name="Rss_FireDisconnected"]/*' />
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireDisconnected(int statusCode, string description) {
		// The status code and description are copied into the args exactly as received, with no
		// mapping at this layer.
		if (OnDisconnected != null) {
			RssDisconnectedEventArgs e = new RssDisconnectedEventArgs();
			e.Charset = obj.ue();
			e._StatusCode = (int)(statusCode);
			e._Description = (string)(description);
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnDisconnected, e);
				} else OnDisconnected(this, e);
			} catch (Exception exc) {
				VOw vOw = new VOw(exc, -1, "An unhandled error occurred in the Disconnected event handler: " + exc.Message);
				ReportEventError(vOw);
				obj.uM(vOw);
			}
		}
	}

	/// <summary>This event is fired when a document finishes transferring.</summary>
	[Description("This event is fired when a document finishes transferring.")]
	public event OnEndTransferHandler OnEndTransfer;
	public delegate void OnEndTransferHandler(object sender, RssEndTransferEventArgs e);

	/// <include file='RssDocs.xml' path='docs/events[@name="Rss_FireEndTransfer"]/*' />
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireEndTransfer(int direction) {
		// direction is copied as a raw int; the event args carry no check that it holds a known
		// value.
		if (OnEndTransfer != null) {
			RssEndTransferEventArgs e = new RssEndTransferEventArgs();
			e.Charset = obj.ue();
			e._Direction = (int)(direction);
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnEndTransfer, e);
				} else OnEndTransfer(this, e);
			} catch (Exception exc) {
				VOw vOw = new VOw(exc, -1, "An unhandled error occurred in the EndTransfer event handler: " + exc.Message);
				ReportEventError(vOw);
				obj.uM(vOw);
			}
		}
	}

	/// <summary>Information about errors during data delivery.</summary>
	[Description("Information about errors during data delivery.")]
	public event OnErrorHandler OnError;
	public delegate void OnErrorHandler(object sender, RssErrorEventArgs e);

	/// <include file='RssDocs.xml' path='docs/events[@name="Rss_FireError"]/*' />
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description) {
		// Unlike the other Fire methods, a failure here skips ReportEventError. That call would
		// raise this same Error event whose handler has just thrown, so the VOw goes straight to
		// obj.uM.
		if (OnError != null) {
			RssErrorEventArgs e = new RssErrorEventArgs();
			e.Charset = obj.ue();
			e._ErrorCode = (int)(errorCode);
			e._Description = (string)(description);
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnError, e);
				} else OnError(this, e);
			} catch (Exception exc) {
				VOw vOw = new VOw(exc, -1, "An unhandled error occurred in the Error event handler: " + exc.Message);
				obj.uM(vOw);
			}
		}
	}

	/// <summary>This event is fired every time a header line comes in.</summary>
	[Description("This event is fired every time a header line comes in.")]
	public event OnHeaderHandler OnHeader;
	public delegate void OnHeaderHandler(object sender, RssHeaderEventArgs e);

	/// <include file='RssDocs.xml' path='docs/events[@name="Rss_FireHeader"]/*' />
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireHeader(string field, string value) {
		// Runs once per call, so a response carrying several headers raises this event once for
		// each one the caller reports.
		if (OnHeader != null) {
			RssHeaderEventArgs e = new RssHeaderEventArgs();
			e.Charset = obj.ue();
			e._Field = (string)(field);
			e._Value = (string)(value);
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnHeader, e);
				} else OnHeader(this, e);
			} catch (Exception exc) {
				VOw vOw = new VOw(exc, -1, "An unhandled error occurred in the Header event handler: " + exc.Message);
				ReportEventError(vOw);
				obj.uM(vOw);
			}
		}
	}

	/// <summary>This event fires once for each log message.</summary>
	[Description("This event fires once for each log message.")]
	public event OnLogHandler OnLog;
	public delegate void OnLogHandler(object sender, RssLogEventArgs e);

	/// <include file='RssDocs.xml' path='docs/events[@name="Rss_FireLog"]/*' />
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireLog(int logLevel, string message, string logType) {
		// logLevel, message and logType are passed through untouched, so any filtering by level is
		// left to the handler.
		if (OnLog != null) {
			RssLogEventArgs e = new RssLogEventArgs();
			e.Charset = obj.ue();
			e._LogLevel = (int)(logLevel);
			e._Message = (string)(message);
			e._LogType = (string)(logType);
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnLog, e);
				} else OnLog(this, e);
			} catch (Exception exc) {
				VOw vOw = new VOw(exc, -1, "An unhandled error occurred in the Log event handler: " + exc.Message);
				ReportEventError(vOw);
				obj.uM(vOw);
			}
		}
	}

	/// <summary>This event is fired for each value in the header section of the current OPML document.</summary>
	[Description("This event is fired for each value in the header section of the current OPML document.")]
	public event OnOPMLHeaderHandler OnOPMLHeader;
	public delegate void OnOPMLHeaderHandler(object sender, RssOPMLHeaderEventArgs e);

	/// <include file='RssDocs.xml' path='docs/events[@name="Rss_FireOPMLHeader"]/*' />
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireOPMLHeader(string field, string value) {
		// Field and value arrive as separate strings and are copied into the args unchanged.
		if (OnOPMLHeader != null) {
			RssOPMLHeaderEventArgs e = new RssOPMLHeaderEventArgs();
			e.Charset = obj.ue();
			e._Field = (string)(field);
			e._Value = (string)(value);
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnOPMLHeader, e);
				} else OnOPMLHeader(this, e);
			} catch (Exception exc) {
				VOw vOw = new VOw(exc, -1, "An unhandled error occurred in the OPMLHeader event handler: " + exc.Message);
				ReportEventError(vOw);
				obj.uM(vOw);
			}
		}
	}

	/// <summary>This event is fired for each outline in the current OPML document.</summary>
	[Description("This event is fired for each outline in the current OPML document.")]
	public event OnOPMLOutlineHandler OnOPMLOutline;
	public delegate void OnOPMLOutlineHandler(object sender, RssOPMLOutlineEventArgs e);

	/// <include file='RssDocs.xml' path='docs/events[@name="Rss_FireOPMLOutline"]/*' />
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireOPMLOutline(int level, string text, string typeName, string title, string URL, string XMLURL, string HTMLURL, string created, string description, string otherAttrs) {
		// All ten arguments are copied into the args one to one, with no defaults filled in, so a
		// null argument reaches the handler as null.
		if (OnOPMLOutline != null) {
			RssOPMLOutlineEventArgs e = new RssOPMLOutlineEventArgs();
			e.Charset = obj.ue();
			e._Level = (int)(level);
			e._Text = (string)(text);
			e._TypeName = (string)(typeName);
			e._Title = (string)(title);
			e._URL = (string)(URL);
			e._XMLURL = (string)(XMLURL);
			e._HTMLURL = (string)(HTMLURL);
			e._Created = (string)(created);
			e._Description = (string)(description);
			e._OtherAttrs = (string)(otherAttrs);
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnOPMLOutline, e);
				} else OnOPMLOutline(this, e);
			} catch (Exception exc) {
				VOw vOw = new VOw(exc, -1, "An unhandled error occurred in the OPMLOutline event handler: " + exc.Message);
				ReportEventError(vOw);
				obj.uM(vOw);
			}
		}
	}

	/// <summary>This event is fired when a redirection is received from the server.</summary>
	[Description("This event is fired when a redirection is received from the server.")]
	public event OnRedirectHandler OnRedirect;
	public delegate void OnRedirectHandler(object sender, RssRedirectEventArgs e);

	/// <include file='RssDocs.xml' path='docs/events[@name="Rss_FireRedirect"]/*' />
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireRedirect(string location, bool[] accept) {
		// accept is a one-element in/out array: element 0 seeds e.Accept and receives the
		// handler's choice afterwards. With no handler attached, accept is left as the caller
		// passed it.
		if (OnRedirect != null) {
			RssRedirectEventArgs e = new RssRedirectEventArgs();
			e.Charset = obj.ue();
			e._Location = (string)(location);
			// An empty accept array throws IndexOutOfRangeException here, before any handler runs.
			e._Accept = (bool)(accept[0]);
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnRedirect, e);
				} else OnRedirect(this, e);
			} catch (Exception exc) {
				VOw vOw = new VOw(exc, -1, "An unhandled error occurred in the Redirect event handler: " + exc.Message);
				ReportEventError(vOw);
				obj.uM(vOw);
			}
			// The write-back runs even when the handler threw, so it returns whatever Accept held
			// at that moment. Example: the caller passes {false}, the handler sets Accept to true,
			// and accept[0] becomes true.
			accept[0] = e._Accept;
		}
	}

	/// <summary>This event is fired for every cookie set by the server.</summary>
	[Description("This event is fired for every cookie set by the server.")]
	public event OnSetCookieHandler OnSetCookie;
	public delegate void OnSetCookieHandler(object sender, RssSetCookieEventArgs e);

	/// <include file='RssDocs.xml' path='docs/events[@name="Rss_FireSetCookie"]/*' />
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
		// The cookie's secure flag and its strings are copied as given; expires stays in string
		// form.
		if (OnSetCookie != null) {
			RssSetCookieEventArgs e = new RssSetCookieEventArgs();
			e.Charset = obj.ue();
			e._Name = (string)(name);
			e._Value = (string)(value);
			e._Expires = (string)(expires);
			e._Domain = (string)(domain);
			e._Path = (string)(path);
			e._Secure = (bool)(secure);
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnSetCookie, e);
				} else OnSetCookie(this, e);
			} catch (Exception exc) {
				VOw vOw = new VOw(exc, -1, "An unhandled error occurred in the SetCookie event handler: " + exc.Message);
				ReportEventError(vOw);
				obj.uM(vOw);
			}
		}
	}

	/// <summary>Fired after the server presents its certificate to the client.</summary>
	[Description("Fired after the server presents its certificate to the client.")]
	public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
	public delegate void OnSSLServerAuthenticationHandler(object sender, RssSSLServerAuthenticationEventArgs e);

	/// <include file='RssDocs.xml' path='docs/events[@name="Rss_FireSSLServerAuthentication"]/*' />
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
		if (OnSSLServerAuthentication != null) {
			RssSSLServerAuthenticationEventArgs e = new RssSSLServerAuthenticationEventArgs();
			e.Charset = obj.ue();
			// The certificate bytes are stored by reference, not copied, so the handler sees the
			// caller's array.
			e._CertEncodedB = (byte[])(certEncoded);
			e._CertSubject = (string)(certSubject);
			e._CertIssuer = (string)(certIssuer);
			e._Status = (string)(status);
			e._Accept = (bool)(accept[0]);
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnSSLServerAuthentication, e);
				} else OnSSLServerAuthentication(this, e);
			} catch (Exception exc) {
				VOw vOw = new VOw(exc, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + exc.Message);
				ReportEventError(vOw);
				obj.uM(vOw);
			}
			// Same write-back as in FireRedirect: the handler's Accept decides accept[0], and
			// without a handler the caller's value stays.
			accept[0] = e._Accept;
		}
	}

	/// <summary>Shows the progress of the secure connection.</summary>
	[Description("Shows the progress of the secure connection.")]
	public event OnSSLStatusHandler OnSSLStatus;
	public delegate void OnSSLStatusHandler(object sender, RssSSLStatusEventArgs e);

	/// <include file='RssDocs.xml' path='docs/events[@name="Rss_FireSSLStatus"]/*' />
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSSLStatus(string message) {
		// A single message string is the only payload for this event.
		if (OnSSLStatus != null) {
			RssSSLStatusEventArgs e = new RssSSLStatusEventArgs();
			e.Charset = obj.ue();
			e._Message = (string)(message);
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnSSLStatus, e);
				} else OnSSLStatus(this, e);
			} catch (Exception exc) {
				VOw vOw = new VOw(exc, -1, "An unhandled error occurred in the SSLStatus event handler: " + exc.Message);
				ReportEventError(vOw);
				obj.uM(vOw);
			}
		}
	}

	/// <summary>This event is fired when a document starts transferring (after the headers).</summary>
	[Description("This event is fired when a document starts transferring (after the headers).")]
	public event OnStartTransferHandler OnStartTransfer;
	public delegate void OnStartTransferHandler(object sender, RssStartTransferEventArgs e);

	/// <include file='RssDocs.xml' path='docs/events[@name="Rss_FireStartTransfer"]/*' />
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireStartTransfer(int direction) {
		// Paired with FireEndTransfer; both carry only the direction.
		if (OnStartTransfer != null) {
			RssStartTransferEventArgs e = new RssStartTransferEventArgs();
			e.Charset = obj.ue();
			e._Direction = (int)(direction);
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnStartTransfer, e);
				} else OnStartTransfer(this, e);
			} catch (Exception exc) {
				VOw vOw = new VOw(exc, -1, "An unhandled error occurred in the StartTransfer event handler: " + exc.Message);
				ReportEventError(vOw);
				obj.uM(vOw);
			}
		}
	}

	/// <summary>This event is fired when the HTTP status line is received from the server.</summary>
	[Description("This event is fired when the HTTP status line is received from the server.")]
	public event OnStatusHandler OnStatus;
	public delegate void OnStatusHandler(object sender, RssStatusEventArgs e);

	/// <include file='RssDocs.xml' path='docs/events[@name="Rss_FireStatus"]/*' />
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireStatus(string HTTPVersion, int statusCode, string description) {
		// The HTTP version string, status code and description are passed through separately and
		// not combined.
		if (OnStatus != null) {
			RssStatusEventArgs e = new RssStatusEventArgs();
			e.Charset = obj.ue();
			e._HTTPVersion = (string)(HTTPVersion);
			e._StatusCode = (int)(statusCode);
			e._Description = (string)(description);
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnStatus, e);
				} else OnStatus(this, e);
			} catch (Exception exc) {
				VOw vOw = new VOw(exc, -1, "An unhandled error occurred in the Status event handler: " + exc.Message);
				ReportEventError(vOw);
				obj.uM(vOw);
			}
		}
	}

	/// <summary>This event is fired while a document transfers (delivers document).</summary>
	[Description("This event is fired while a document transfers (delivers document).")]
	public event OnTransferHandler OnTransfer;
	public delegate void OnTransferHandler(object sender, RssTransferEventArgs e);

	/// <include file='RssDocs.xml' path='docs/events[@name="Rss_FireTransfer"]/*' />
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
		if (OnTransfer != null) {
			RssTransferEventArgs e = new RssTransferEventArgs();
			e.Charset = obj.ue();
			e._Direction = (int)(direction);
			e._BytesTransferred = (long)(bytesTransferred);
			e._PercentDone = (int)(percentDone);
			// The byte array is stored by reference, so a handler that modifies it changes the
			// caller's buffer.
			e._TextB = (byte[])(text);
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnTransfer, e);
				} else OnTransfer(this, e);
			} catch (Exception exc) {
				VOw vOw = new VOw(exc, -1, "An unhandled error occurred in the Transfer event handler: " + exc.Message);
				ReportEventError(vOw);
				obj.uM(vOw);
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Raises OnError with ErrorCode set from ce.P() and Description from ce.h(). It calls the
	/// handler directly on the current thread even when InvokeThrough is set, leaves Charset unset
	/// and has no try. An exception from the Error handler here therefore leaves the calling Fire
	/// method's catch block before obj.uM runs.
	/// </summary>
	private void ReportEventError(VOw ce)
	{
		if (OnError != null) {
			RssErrorEventArgs e = new RssErrorEventArgs();
			e._ErrorCode = ce.P();
			e._Description = ce.h();
			OnError(this, e);
		}
	}

	#region Properties
	/// <summary>
	/// Null by default, which makes every Fire method call its handlers inline. Any
	/// SynchronizationContext is accepted, not only one tied to a control.
	/// </summary>
	private SynchronizationContext invoker;
	/// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
	[Browsable(true)]
	[Description("If set to a valid Control, all event calls are synchronized through it.")]
	[DefaultValue(null)]
	public SynchronizationContext InvokeThrough
	{
		get { return invoker; }
		set { invoker = value; }
	}
	
	/// <summary>
	/// Takes syncObj's lock, posts the handler to invoker and blocks until the callback reports
	/// that it has finished. finished and handlerError are captured locals that the callback
	/// writes. The loop calls VOl.g(syncObj, 10) between checks of finished.
	/// </summary>
	private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
		lock (syncObj)
		{
			bool finished = false;
			System.Exception handlerError = null;
			invoker.Post(new SendOrPostCallback(obj =>
				{
					try
					{
						// DynamicInvoke wraps a handler's exception in TargetInvocationException,
						// so InnerException recovers the original; the exception itself is kept
						// when there is no inner one.
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
					}
					catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
					finally
					{
					// Set in finally so the waiting loop ends whether the handler returned or
					// threw.
					finished = true;
					}
				}
				), null);
			while (!finished) VOl.g(syncObj, 10);
			// The handler's exception is rethrown on the firing thread, where the Fire method's
			// catch wraps it in a VOw.
			if (handlerError != null) throw handlerError;
		}
	}
	
	/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
	[Browsable(false)]
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public object SyncRoot
	{
		get {
		// The getter reads through the VOn view of obj, while the setter calls obj directly.
		// Neither touches the private syncObj field used by InvokeEvent.
		return ((VOn)obj).E();
		} 
		set {
			obj.pT(value);
		}
	}

	/// <summary> This property includes a list of acceptable MIME types for the request.</summary>
	[Browsable(true)]
	[Category("RSS")]
	[Description("This property includes a list of acceptable MIME types for the request.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue("")]
	public string Accept
	{
		// Pattern shared by the scalar properties below: each read or write goes straight to obj,
		// and a VOw from obj is rethrown as an IPWorksRssException wrapping it, so callers only
		// see the public exception type.
		get {
			try {
				return obj.ge();
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
		set
		{
			try {
				obj.fk(value);
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
	}

	/// <summary> This property includes the Authorization string to be sent to the server.</summary>
	[Browsable(true)]
	[Category("RSS")]
	[Description("This property includes the Authorization string to be sent to the server.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue("")]
	public string Authorization
	{
		get {
			try {
				return obj.TW();
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
		set
		{
			try {
				obj.pr(value);
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
	}

	/// <summary> The authentication scheme to use when server authentication is required.</summary>
	[Browsable(true)]
	[Category("RSS")]
	[Description("The authentication scheme to use when server authentication is required.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue(RssAuthSchemes.authBasic)]
	public RssAuthSchemes AuthScheme
	{
		get {
			try {
				// The int from obj is cast to the enum without a range check, so an unlisted
				// number comes back as an undefined RssAuthSchemes value.
				return (RssAuthSchemes)obj.gB();
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
		set
		{
			try {
				obj.fO((int)(value));
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
	}

	/// <summary> This property includes the channel data for the feed.</summary>
	[Browsable(true)]
	[Category("RSS")]
	[Description("This property includes the channel data for the feed.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public RSSChannel Channel
	{
		get {
		try {
				ViX viX = obj.h();
				// A null ViX maps to a null Channel. Otherwise a new RSSChannel wrapper is created
				// on every read, so two reads never return the same wrapper object.
				return viX == null ? null : new RSSChannel(viX);
		} catch (VOw e) { throw new IPWorksRssException(e); } }
		set {
			try
			{
				// Null is passed through as null; otherwise the wrapper's Unwrap() result is
				// handed to obj.
				obj.h(value == null ? null : value.Unwrap());
			}
			catch(VOw ce)
			{
				throw new IPWorksRssException(ce);
			}
		}
	}

		/// <summary>
		/// The designer serializer finds this by name through reflection. Channel is serialized
		/// only when the getter returns non-null, and each check builds a wrapper through that
		/// getter.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeChannel() { return Channel == null ? false : true; }

	/// <summary> This shows whether the component is connected.</summary>
	[Browsable(false)]
	[Category("RSS")]
	[Description("This shows whether the component is connected.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue(false)]
	public bool Connected
	{
		get {
			try {
				// Hidden from the property grid and from designer serialization, so it is only
				// read or assigned from code at run time.
				return obj.TB();
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
		set {
			try {
				obj.ua(value);
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
	}

	/// <summary> This property includes a collection of cookies.</summary>
	[Browsable(false)]
	[Category("RSS")]
	[Description("This property includes a collection of cookies.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public HTTPCookieList Cookies
	{
		get {
			try {
				// A new HTTPCookieList over obj.TL() is built on every read. The property has no
				// setter.
				return new HTTPCookieList(obj.TL(),false);
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
	}

	/// <summary>A set of properties related to firewall access.</summary>
	[Browsable(true)]
	[Category("RSS")]
	[Description("A set of properties related to firewall access.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public Firewall Firewall
	{
		get {
		try {
				Xyh xyh = obj.Xp();
				// Same null mapping as Channel: null stays null, and otherwise a new Firewall
				// wrapper is created on every read.
				return xyh == null ? null : new Firewall(xyh);
		} catch (VOw e) { throw new IPWorksRssException(e); } }
		set {
			try
			{
				obj.yr(value == null ? null : value.Unwrap());
			}
			catch(VOw ce)
			{
				throw new IPWorksRssException(ce);
			}
		}
	}


		/// <summary>
		/// Serialized only when the getter returns non-null.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() { return this.Firewall != null; }

	/// <summary> This property determines what happens when the server issues a redirect.</summary>
	[Browsable(true)]
	[Category("RSS")]
	[Description("This property determines what happens when the server issues a redirect.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue(RssFollowRedirects.frNever)]
	public RssFollowRedirects FollowRedirects
	{
		get {
			try {
				// Cast without a range check, as with AuthScheme. The constructor seeds frNever
				// through Wk, matching the DefaultValue.
				return (RssFollowRedirects)obj.Ti();
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
		set
		{
			try {
				obj.Wk((int)(value));
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
	}

	/// <summary>The current status of the component.</summary>
	[Browsable(true)]
	[Category("RSS")]
	[Description("The current status of the component.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[ReadOnly(true)]
	[DefaultValue(true)]
	public bool Idle
	{
		get {
			try {
				// No setter and marked ReadOnly, so the value only changes inside obj.
				return obj.gq();
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
	}

	/// <summary> This property includes a date determining the maximum age of the desired document.</summary>
	[Browsable(false)]
	[Category("RSS")]
	[Description("This property includes a date determining the maximum age of the desired document.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue("")]
	public string IfModifiedSince
	{
		get {
			try {
				// Hidden from the grid and from designer serialization, so it is set only in code
				// before a request.
				return obj.gN();
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
		set
		{
			try {
				obj.fj(value);
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
	}

	/// <summary> This property includes a collection of items in the current RSS feed.</summary>
	[Browsable(true)]
	[Category("RSS")]
	[Description("This property includes a collection of items in the current RSS feed.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public RSSItemList Items { 
		get { 
			try {
				// A new RSSItemList over obj.R() is built on every read. The no-argument R() used
				// here is a different overload from the three-argument R that AddItem calls.
				return new RSSItemList(obj.R(),false);
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		} 
	}

	/// <summary> This property includes the path to a local file for downloading. If the file exists, it is overwritten.</summary>
	[Browsable(true)]
	[Category("RSS")]
	[Description("This property includes the path to a local file for downloading. If the file exists, it is overwritten.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue("")]
	public string LocalFile
	{
		get {
			try {
				// Seeded to "" by the constructor through ur, matching the DefaultValue.
				return obj.TK();
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
		set
		{
			try {
				obj.ur(value);
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
	}

	/// <summary> The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
	[Browsable(true)]
	[Category("RSS")]
	[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue("")]
	public string LocalHost
	{
		get {
			try {
				return obj.To();
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
		set
		{
			try {
				obj.pX(value);
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
	}

	/// <summary> This property includes a collection of namespaces in the current namespace stack.</summary>
	[Browsable(false)]
	[Category("RSS")]
	[Description("This property includes a collection of namespaces in the current namespace stack.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public XMLNamespaceList Namespaces { 
		get { 
			try {
				// Built fresh on each read over obj.x(), with false as the second argument, as
				// Cookies and Items also pass.
				return new XMLNamespaceList(obj.x(),false);
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		} 
	}

	/// <summary> This property includes other headers as determined by the user (optional).</summary>
	[Browsable(false)]
	[Category("RSS")]
	[Description("This property includes other headers as determined by the user (optional).")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue("")]
	public string OtherHeaders
	{
		get {
			try {
				return obj.Ip();
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
		set
		{
			try {
				obj.Te(value);
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
	}

	/// <summary> This property includes a collection of headers returned from the last request.</summary>
	[Browsable(false)]
	[Category("RSS")]
	[Description("This property includes a collection of headers returned from the last request.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public HeaderList ParsedHeaders
	{
		get {
			try {
				// Passes true as the second HeaderList argument, where Cookies, Items and
				// Namespaces pass false.
				return new HeaderList(obj.Tx(),true);
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
	}

	/// <summary> This property includes a password if authentication is to be used.</summary>
	[Browsable(true)]
	[Category("RSS")]
	[Description("This property includes a password if authentication is to be used.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue("")]
	public string Password
	{
		get {
			try {
				// The no-argument TH() read here is a different overload from the TH(int) that the
				// Timeout setter and the constructor call.
				return obj.TH();
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
		set
		{
			try {
				obj.uz(value);
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
	}

	/// <summary> This property includes a set of properties related to proxy access.</summary>
	[Browsable(true)]
	[Category("RSS")]
	[Description("This property includes a set of properties related to proxy access.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public Proxy Proxy
	{
		get {
		try {
				Vma vma = obj.gw();
				// Same null mapping as Firewall, with a new Proxy wrapper created on every
				// non-null read.
				return vma == null ? null : new Proxy(vma);
		} catch (VOw e) { throw new IPWorksRssException(e); } }
		set {
			try
			{
				obj.hj(value == null ? null : value.Unwrap());
			}
			catch(VOw ce)
			{
				throw new IPWorksRssException(ce);
			}
		}
	}

		/// <summary>
		/// Serialized only when the getter returns non-null.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() { return this.Proxy != null; }

	/// <summary> This property includes the referer URL/document (optional).</summary>
	[Browsable(false)]
	[Category("RSS")]
	[Description("This property includes the referer URL/document (optional).")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue("")]
	public string Referer
	{
		get {
			try {
				return obj.gV();
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
		set
		{
			try {
				obj.fx(value);
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
	}

	/// <summary> This property includes the complete text of the RSS XML file.</summary>
	[Browsable(false)]
	[Category("RSS")]
	[Description("This property includes the complete text of the RSS XML file.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue("")]
	public string RSSData
	{
		get {
			try {
				// The getter and setter use the overloads of i() with no argument and with one
				// argument.
				return obj.i();
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
		set
		{
			try {
				obj.i(value);
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
	}

	/// <summary> This property includes the RSS protocol version of the current RSS feed.</summary>
	[Browsable(true)]
	[Category("RSS")]
	[Description("This property includes the RSS protocol version of the current RSS feed.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue(RssRSSVersions.rssVersion200)]
	public RssRSSVersions RSSVersion
	{
		get {
			try {
				// Cast without a range check. The constructor seeds rssVersion200 through F,
				// matching the DefaultValue.
				return (RssRSSVersions)obj.c();
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
		set
		{
			try {
				obj.F((int)(value));
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
	}

	/// <summary> Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
	[Browsable(true)]
	[Category("RSS")]
	[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", typeof(UITypeEditor))]
	public Certificate SSLAcceptServerCert
	{
		get {
		try {
				Xcn xcn = obj.Xr();
				// Null stays null; otherwise a new Certificate wraps the Xcn from obj.Xr() on
				// every read.
				return xcn == null ? null : new Certificate(xcn);
		} catch (VOw e) { throw new IPWorksRssException(e); } }
		set {
			try
			{
				obj.SH(value == null ? null : value.Unwrap());
			}
			catch(VOw ce)
			{
				throw new IPWorksRssException(ce);
			}
		}
	}
		/// <summary>
		/// Serialized only when an accepted server certificate is set.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert == null ? false : true; }

	/// <summary> The certificate to be used during SSL negotiation.</summary>
	[Browsable(true)]
	[Category("RSS")]
	[Description("The certificate to be used during SSL negotiation.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", typeof(UITypeEditor))]
	public Certificate SSLCert
	{
		get {
		try {
				Xcn xcn = obj.XV();
				// The same Certificate wrapping as SSLAcceptServerCert, but over obj.XV().
				return xcn == null ? null : new Certificate(xcn);
		} catch (VOw e) { throw new IPWorksRssException(e); } }
		set {
			try
			{
				obj.SJ(value == null ? null : value.Unwrap());
			}
			catch(VOw ce)
			{
				throw new IPWorksRssException(ce);
			}
		}
	}
		/// <summary>
		/// Serialized only when a client certificate is set.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() { return SSLCert == null ? false : true; }

	/// <summary> This specifies the SSL/TLS implementation to use.</summary>
	[Browsable(true)]
	[Category("RSS")]
	[Description("This specifies the SSL/TLS implementation to use.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue(RssSSLProviders.sslpAutomatic)]
	public RssSSLProviders SSLProvider
	{
		get {
			try {
				// Cast without a range check. The constructor seeds sslpAutomatic through SI.
				return (RssSSLProviders)obj.Xa();
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
		set
		{
			try {
				obj.SI((int)(value));
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
	}

	/// <summary>The server certificate for the last established connection.</summary>
	[Browsable(true)]
	[Category("RSS")]
	[Description("The server certificate for the last established connection.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[ReadOnly(true)]
	public Certificate SSLServerCert
	{
		get {
		try {
				// No setter; the wrapper is built from obj.XG() on every read and is null when obj
				// has none.
				Xcn xcn = obj.XG();
				return xcn == null ? null : new Certificate(xcn);
		} catch (VOw e) { throw new IPWorksRssException(e); } }
	}
		/// <summary>
		/// Always false, so the read-only server certificate is never written into designer code.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() { return false; }

	/// <summary> A timeout for the component.</summary>
	[Browsable(true)]
	[Category("RSS")]
	[Description("A timeout for the component.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue(60)]
	public int Timeout
	{
		get {
			try {
				// Read through obj.t() but written through obj.TH(int), the same call the
				// constructor makes with 60.
				return obj.t();
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
		set
		{
			try {
				obj.TH(value);
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
	}

	/// <summary> This property includes the contents of the last response from the server.</summary>
	[Browsable(false)]
	[Category("RSS")]
	[Description("This property includes the contents of the last response from the server.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[ReadOnly(true)]
	public byte[] TransferredDataB
	{
		get {
			try {
				// Returns obj.TF() as is; this layer makes no copy of the array.
				return obj.TF();
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
	}

	/// <summary> This property includes the contents of the last response from the server.</summary>
	[Browsable(false)]
	[Category("RSS")]
	[Description("This property includes the contents of the last response from the server.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue("")]
	public string TransferredData
	{
		get {
			try {
				// Converts the same bytes TransferredDataB returns, using Vhs.P with obj.ue(), the
				// value that is also stored as Charset in every event's args.
				return Vhs.P(obj.TF(), obj.ue());
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
	}

	/// <summary> This property includes the maximum number of bytes of data to be transferred.</summary>
	[Browsable(true)]
	[Category("RSS")]
	[Description("This property includes the maximum number of bytes of data to be transferred.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue((long)0L)]
	public long TransferredDataLimit
	{
		get {
			try {
				// Seeded to 0 by the constructor through WQ, matching the DefaultValue.
				return obj.Tq();
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
		set
		{
			try {
				obj.WQ((long)(value));
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
	}

	/// <summary> This property includes the full set of headers as received from the server.</summary>
	[Browsable(false)]
	[Category("RSS")]
	[Description("This property includes the full set of headers as received from the server.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[ReadOnly(true)]
	[DefaultValue("")]
	public string TransferredHeaders
	{
		get {
			try {
				// No setter and marked ReadOnly, so it only reflects what obj holds.
				return obj.Tw();
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
	}

	/// <summary> This property includes a user name if authentication is to be used.</summary>
	[Browsable(true)]
	[Category("RSS")]
	[Description("This property includes a user name if authentication is to be used.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue("")]
	public string User
	{
		get {
			try {
				// Seeded to "" by the constructor through uC.
				return obj.Tn();
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
		set
		{
			try {
				obj.uC(value);
			} catch(VOw ce) {
				throw new IPWorksRssException(ce);
			}
		}
	}
	#endregion

	#region Methods

	/// <summary>
	/// Pattern shared by every method below: RTKCheck runs before the try, so anything it throws is
	/// not converted. The call is then forwarded to obj, and a VOw becomes IPWorksRssException.
	/// </summary>
	public void AddCookie(string cookieName, string cookieValue)
	{
		RTKCheck();
		try
		{
			obj.m(cookieName, cookieValue);
		}
		catch(VOw ce)
		{
			throw new IPWorksRssException(ce);
		}
	}

	public void AddItem(string title, string description, string link)
	{
		RTKCheck();
		try
		{
			// The three-argument R overload; the Items property reads through the no-argument R.
			obj.R(title, description, link);
		}
		catch(VOw ce)
		{
			throw new IPWorksRssException(ce);
		}
	}

	public void AddNamespace(string prefix, string namespaceURI)
	{
		RTKCheck();
		try
		{
			// prefix and namespaceURI are passed in that order and unchecked.
			obj.v(prefix, namespaceURI);
		}
		catch(VOw ce)
		{
			throw new IPWorksRssException(ce);
		}
	}

	/// <include file='RssDocs.xml' path='docs/methods[@name="Rss_Config"]/*' />
	public string Config(string configurationString)
	{
		// Four exact, case-sensitive keys are answered locally, without RTKCheck or obj. Example:
		// "BuildInfo" returns "22.0.8668", while "buildinfo" falls through to obj.TV. A null
		// string matches none of them and is forwarded.
		if(configurationString == "NodeID")
			return Xec.g();
		else if(configurationString == "BuildInfo")
			return "22.0.8668";
		else if(configurationString == "MajorVersion")
			return "22";
		else if(configurationString == "LicenseInfo")
			return XTi.i(59, typeof(Rss), rtk, "");
		else
{
		// Leading whitespace is ignored and the prefix match ignores case, but '=' must sit after
		// position 0 of the untrimmed string. Example: " usefipscompliantapi=true" calls XTi.Y,
		// while "UseFIPSCompliantAPI" without '=' is only forwarded.
		if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
		{
			XTi.Y(rtk);
		}
			// The general path runs RTKCheck after any XTi.Y call, then forwards the whole string
			// to obj.TV.
			RTKCheck();
			try
			{
				return obj.TV(configurationString);
			}
			catch(VOw ce)
			{
				throw new IPWorksRssException(ce);
			}
		}
	}

	/// <include file='RssDocs.xml' path='docs/methods[@name="Rss_DoEvents"]/*' />
	public void DoEvents()
	{
		RTKCheck();
		try
		{
			// Forwarded with no arguments; RTKCheck still runs first.
			obj.Ug();
		}
		catch(VOw ce)
		{
			throw new IPWorksRssException(ce);
		}
	}

	/// <include file='RssDocs.xml' path='docs/methods[@name="Rss_GetFeed"]/*' />
	public void GetFeed(string URL)
	{
		RTKCheck();
		try
		{
			// URL is passed unchanged, null included; nothing is validated at this layer.
			obj.iS(URL);
		}
		catch(VOw ce)
		{
			throw new IPWorksRssException(ce);
		}
	}

	/// <include file='RssDocs.xml' path='docs/methods[@name="Rss_GetProperty"]/*' />
	public string GetProperty(string propertyName)
	{
		RTKCheck();
		try
		{
			// The property name is passed as given; the result is whatever obj.iF returns.
			return obj.iF(propertyName);
		}
		catch(VOw ce)
		{
			throw new IPWorksRssException(ce);
		}
	}

	/// <include file='RssDocs.xml' path='docs/methods[@name="Rss_GetURL"]/*' />
	public void GetURL(string URL)
	{
		RTKCheck();
		try
		{
			// Uses obj.iB, a different call from the iS that GetFeed uses.
			obj.iB(URL);
		}
		catch(VOw ce)
		{
			throw new IPWorksRssException(ce);
		}
	}

	/// <include file='RssDocs.xml' path='docs/methods[@name="Rss_Interrupt"]/*' />
	public void Interrupt()
	{
		RTKCheck();
		try
		{
			// RTKCheck runs first here too, so an interrupt can fail on licensing before it
			// reaches obj.
			obj.IL();
		}
		catch(VOw ce)
		{
			throw new IPWorksRssException(ce);
		}
	}

	/// <include file='RssDocs.xml' path='docs/methods[@name="Rss_OPMLAttr"]/*' />
	public string OPMLAttr(string attrName)
	{
		RTKCheck();
		try
		{
			// The attribute name is forwarded unchanged.
			return obj.iV(attrName);
		}
		catch(VOw ce)
		{
			throw new IPWorksRssException(ce);
		}
	}

	/// <include file='RssDocs.xml' path='docs/methods[@name="Rss_Put"]/*' />
	public void Put(string URL)
	{
		RTKCheck();
		try
		{
			// URL is forwarded unchanged to obj.uy.
			obj.uy(URL);
		}
		catch(VOw ce)
		{
			throw new IPWorksRssException(ce);
		}
	}

	/// <include file='RssDocs.xml' path='docs/methods[@name="Rss_ReadFile"]/*' />
	public void ReadFile(string fileName)
	{
		RTKCheck();
		try
		{
			// fileName is passed as is to obj.ic.
			obj.ic(fileName);
		}
		catch(VOw ce)
		{
			throw new IPWorksRssException(ce);
		}
	}

	/// <include file='RssDocs.xml' path='docs/methods[@name="Rss_ReadOPML"]/*' />
	public void ReadOPML(string OPMLFile)
	{
		RTKCheck();
		try
		{
			// The OPMLFile argument goes to obj.iy, a different call from ReadFile's ic.
			obj.iy(OPMLFile);
		}
		catch(VOw ce)
		{
			throw new IPWorksRssException(ce);
		}
	}

	/// <include file='RssDocs.xml' path='docs/methods[@name="Rss_Reset"]/*' />
	public void Reset()
	{
		RTKCheck();
		try
		{
			// Runs after RTKCheck like the other methods. The constructor's seed values are not
			// reapplied here.
			obj.IT();
		}
		catch(VOw ce)
		{
			throw new IPWorksRssException(ce);
		}
	}

	/// <include file='RssDocs.xml' path='docs/methods[@name="Rss_SetProperty"]/*' />
	public void SetProperty(string propertyName, string propertyValue)
	{
		RTKCheck();
		try
		{
			// Name and value are forwarded unchanged to the two-argument c overload; RSSVersion
			// reads through the no-argument c().
			obj.c(propertyName, propertyValue);
		}
		catch(VOw ce)
		{
			throw new IPWorksRssException(ce);
		}
	}

	/// <include file='RssDocs.xml' path='docs/methods[@name="Rss_WriteFile"]/*' />
	public void WriteFile(string filename)
	{
		RTKCheck();
		try
		{
			// filename is passed as is to obj.io.
			obj.io(filename);
		}
		catch(VOw ce)
		{
			throw new IPWorksRssException(ce);
		}
	}
	#endregion

}

}
