/*
 * Wraps an internal server object (obj, a Qwr) as a Windows Forms designer component. Settings are
 * exposed as properties, request and TLS callbacks as .NET events, and per-connection request and
 * response operations as methods. The constructor applies default settings to obj, then settles
 * licensing through one of several paths and records the outcome in rtk_pass; each public method
 * from Config down re-checks that flag before forwarding to obj. obj calls back through the public
 * Fire methods, which build an event-args object, run the handler directly or marshal it onto the
 * InvokeThrough control's thread under syncObj, and copy handler decisions back through
 * one-element arrays. Errors thrown by obj surface as SecureBlackboxRestserverException or
 * SecureBlackboxException, while exceptions from handlers are routed to OnError and then to obj.f.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.IO;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32;
using sbx220w;

namespace nsoftware.SecureBlackbox {
	// **************** Restserver class definition ****************
	/// <summary>
	///   The class provides a compact, easy to use component for creating RESTful Web services.
	/// </summary>
	/// <remarks>
	///  The class provides a compact, easy to use component for creating RESTful Web services.
	/// 
	///  This class allows applications to deliver Web service APIs without the need to leverage heavyweight technologies such as
	///  Apache HTTP server or Microsoft Windows IIS. The class supports TLS security and authentication methods such as
	///  HTTP Basic, Digest, and NTLM.
	/// </remarks>
	[LicenseProvider(typeof(nsoftware.SecureBlackbox.RestserverExtraValues))]
	[DefaultEvent("OnTraceRequest")]
	public class Restserver : Component, IDisposable, Qww, xJ, QOH, za
	{
		/// <summary>
		/// The internal server object behind the whole component. Properties and methods forward to
		/// it, sometimes through a cast to QOp or zp, and MyDispose disposes it.
		/// </summary>
		private sbx220w.Qwr obj;
		/// <summary>
		/// Lock object shared with obj, which receives it in its constructor. Each Fire method
		/// holds it for the whole time a marshalled handler is running, and also passes it to zz.H
		/// in the wait loop.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime key string. It is set from the constructor argument or from RuntimeLicense,
		/// filled lazily by RuntimeLicense's getter, and passed to f.L by the method-entry checks.
		/// It can remain null.
		/// </summary>
		private string rtk;
		/// <summary>
		/// License returned by LicenseManager.Validate on the constructor's last branch. It is held
		/// only so that MyDispose can dispose it.
		/// </summary>
		private System.ComponentModel.License lob;

		/// <summary>
		/// Returns null. GetHttpContext falls back to this when the static httpCtx is not set.
		/// </summary>
		private static object GetHttpContextBase()
		{
			return null;
		}
		/// <summary>
		/// Returns httpCtx when it is non-null and otherwise GetHttpContextBase's result. Any
		/// exception is turned into null, so the constructor treats a failed lookup the same as
		/// having no context.
		/// </summary>
		private static object GetHttpContext()
		{
			try {
				return (httpCtx != null) ? httpCtx : GetHttpContextBase();
			} catch { return null; }
		}

		/// <summary>
		/// Chains to the main constructor with no container and no runtime key. Licensing is
		/// therefore decided by Qyy.H() or by one of the LicenseManager branches.
		/// </summary>
		public Restserver() : this(null, null) { }
		/// <summary>
		/// Supplies a runtime key, so the constructor takes the key branch unless Qyy.H() already
		/// returns true.
		/// </summary>
		public Restserver(string rtk): this(null, rtk) { }
		/// <summary>
		/// Designer form: the component joins the container, and the container then disposes it
		/// together with its other components.
		/// </summary>
		public Restserver(IContainer container) : this(container, null) { }

		/// <summary>
		/// Becomes true once licensing is settled for this instance. While it is false, each public
		/// method from Config down calls f.L with rtk and then sets the flag, so after one
		/// successful call the check is skipped. If f.L throws, the flag stays false and the next
		/// method call repeats the check.
		/// </summary>
		private bool rtk_pass = false;
		public Restserver(System.ComponentModel.IContainer container, string rtk)
		{
			// Registering with a container means IContainer.Dispose will later call Dispose on
			// this component.
			if (container != null)
				container.Add(this);

			sbx220w.c.L();

			#region obj init
			// Each call here applies a default that matches the DefaultValue attribute of the
			// property whose setter makes the same call. For example, obj.f(true) matches
			// AllowKeepAlive, obj.Y(20) matches AuthDigestExpire and obj.g(6) matches
			// CompressionLevel. A designer that omits default-valued properties therefore leaves
			// obj in exactly this state. If any call throws a zi, it is caught below and ignored:
			// the calls after the failing one are skipped, but construction continues.
			try {
				// Created before obj, because obj's constructor receives it, so the Fire methods
				// and obj lock on the same object.
				this.syncObj = new object();
				// The internal object receives this component, which implements Qww, xJ, QOH and
				// za, together with the shared lock.
				obj = new sbx220w.Qwr(this, this.syncObj);

				obj.f(true);
				// obj.l and obj.W are the AuthBasic and AuthDigest setters, both starting as
				// false.
				obj.l(false);
				obj.W(false);
				// obj.t sets AuthRealm, obj.x sets ClientAuth (0 as an int) and obj.g sets
				// CompressionLevel, all matching their properties' defaults.
				obj.Y(20);
				obj.t("SecureBlackbox");
				obj.x(0);
				obj.g(6);
				// H is overloaded. This string form is DocumentRoot's setter, and the int form two
				// lines below sets HandshakeTimeout to 20000 ms, which is 20 seconds.
				obj.H("");
				// obj.d(bool) is the setter the FIPSMode property uses, starting as false.
				obj.d(false);
				obj.H(20000);
				// Sets Host to empty. The two casted calls that follow set Port to 80 and
				// PortRangeFrom to 0 through QOp, the same interface the Port and PortRangeFrom
				// setters use.
				obj.n("");
				(obj as sbx220w.QOp).f(80);
				(obj as sbx220w.QOp).K(0);
				// obj.J, obj.a and obj.K set PortRangeTo to 0, SessionTimeout to 360000 ms and
				// UseChunkedTransfer to false, matching those properties' setters.
				obj.J(0);
				obj.a(360000);
				obj.K(false);
				// obj.U(bool) and obj.O(string) are the UseCompression and WebsiteName setters.
				obj.U(false);
				obj.O("SecureBlackbox");

			}
			catch (sbx220w.zi) { }
			#endregion


			// First licensing branch: when Qyy.H() returns true, the instance is marked as settled
			// and no key is stored or checked.
			if (sbx220w.Qyy.H())
			{
				this.rtk_pass = true;
			}
			else if (rtk != null) //Using runtime license key
			{
				// Second branch: an explicit runtime key is stored and checked immediately with
				// f.L, so the method-entry checks later skip their own call. This f.L call is not
				// inside a try block, so an exception from it propagates out of the constructor.
				this.rtk = rtk;
				sbx220w.f.L(679, typeof(Restserver), rtk);
				this.rtk_pass = true;
				// c.A receives the same key that RuntimeLicense's setter would pass it.
				sbx220w.c.A(rtk);
			}
			else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
			{
				// Third branch, taken only at runtime when GetHttpContext yields a context.
				// Validate runs against a temporary O context instead of the ambient one.
				// LicenseManager.CurrentContext is process-wide, so the lock on
				// typeof(LicenseManager) keeps threads that take the same lock from swapping it at
				// the same time.
				lock (typeof(LicenseManager)) {

				// Saved so that the finally block can put the ambient context back whatever
				// Validate does.
				LicenseContext oldContext = LicenseManager.CurrentContext;
				try {
					// Assigned before LockContext, because setting LicenseManager.CurrentContext
					// while it is locked throws InvalidOperationException.
					LicenseManager.CurrentContext = new sbx220w.O();
					LicenseManager.LockContext(licenseManagerLock);
					// The returned License is discarded and any exception is swallowed. On this
					// branch rtk_pass therefore stays false, and the first public method call
					// still runs f.L.
					LicenseManager.Validate(typeof(Restserver), this);
				} catch (Exception) {
								//ignore
				} finally {
					// Unlocking must come before the old context is restored, and it must use the
					// same licenseManagerLock object that locked the context, otherwise
					// UnlockContext throws.
					LicenseManager.UnlockContext(licenseManagerLock);
					LicenseManager.CurrentContext = oldContext;
				}
			}
		}
		else
		{
			// Last branch, used at design time or at runtime without a context. Validate throws
			// LicenseException when no valid license is found, which aborts construction. The
			// License it returns is kept in lob for disposal, and rtk_pass stays false, so f.L
			// still runs on the first method call.
			this.lob = LicenseManager.Validate(typeof(Restserver), this);
		}

	}

	/// <summary>
	/// Disposes the License first and nulls lob, so a repeated call does not dispose it a second
	/// time; then disposes obj.
	/// </summary>
	private void MyDispose()
	{
		if(this.lob != null) { this.lob.Dispose(); this.lob = null; }
		if(this.obj != null)
		this.obj.Dispose();
	}

		#region License

		/// <summary>
		/// Hidden from the property grid but written by the designer as content. Reading it may
		/// derive a key through f.S, and writing it passes the key to c.A; rtk then becomes the key
		/// that later f.L checks receive.
		/// </summary>
		[ DefaultValue("") ]
		[Category("RESTServer")]
		[Browsable(false)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Content) ]
				public string RuntimeLicense
				{
					get
					{
						// A cached non-empty key returns immediately, with nothing re-derived and
						// no new call to c.A.
						if(rtk != null && rtk.Length > 0) return rtk;
						try {
					int unusedIndex = 0;
							// f.S takes the same 679 argument and type as the f.L checks. The ref
							// index is required by its signature but is not read afterwards. Any
							// exception is swallowed and leaves rtk as it was.
							rtk = sbx220w.f.S(679, typeof(Restserver), ref unusedIndex);
						} catch (System.Exception) { }
						// Only a non-empty derived key is passed to c.A.
						if (!String.IsNullOrEmpty(rtk))
						{
							sbx220w.c.A(rtk);
						}
						// Callers never receive null: a missing key reads as an empty string.
						return (rtk != null) ? rtk : "";
					}
					set
					{
						// "-" is the only value that clears the key: it nulls rtk and passes an
						// empty string to c.A. Null and empty values are ignored, so assigning ""
						// keeps the previous key. Any other value replaces rtk and is passed to
						// c.A.
						if (value == "-") { rtk = null; sbx220w.c.A(""); }
						else if (value != null && value.Length > 0)
						{
							rtk = value;
							sbx220w.c.A(rtk);
						}
					}
				}

		#endregion

		#region Dispose

		/// <summary>
		/// MyDispose runs inside try so that Component.Dispose still runs if disposing the license
		/// or obj throws. Component.Dispose removes the instance from its site's container and
		/// raises Disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				MyDispose();
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#endregion

		#region Runtime Properties

		/// <summary>
		/// Fixed informational string shown by the designer through AboutRestserverTypeEditor.
		/// </summary>
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		[ Editor(typeof(AboutRestserverTypeEditor), typeof(System.Drawing.Design.UITypeEditor)) ]
		[DefaultValue("SecureBlackbox 2022 - www.vendor.example")]
		public string About
		{
			// The getter always returns this constant; no stored state is involved.
			get { return "SecureBlackbox 2022 [Build 8874]"; }

			// Assignments are discarded, so a serialized About value has no effect when the form
			// loads.
			set { }
		}

		#endregion
		#region Events

		/// <summary>
		/// Each event below is paired with a delegate type of the same name plus Handler, which
		/// takes the component as sender and the matching Restserver event-args type. The Fire
		/// method of the same name raises the event.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		public delegate void OnSupercoreInterceptHandler(object sender, RestserverSupercoreInterceptEventArgs e);

		[Description("Reports an incoming connection.")]
		public event OnAcceptHandler OnAccept;
		public delegate void OnAcceptHandler(object sender, RestserverAcceptEventArgs e);

		/// <summary>
		/// Handlers decide through the Allow value, which FireAuthAttempt copies back into
		/// allow[0].
		/// </summary>
		[Description("Fires when a connected client makes an authentication attempt.")]
		public event OnAuthAttemptHandler OnAuthAttempt;
		public delegate void OnAuthAttemptHandler(object sender, RestserverAuthAttemptEventArgs e);

		[Description("Reports an accepted connection.")]
		public event OnConnectHandler OnConnect;
		public delegate void OnConnectHandler(object sender, RestserverConnectEventArgs e);

		/// <summary>
		/// Covers request methods that have no dedicated event of their own below.
		/// </summary>
		[Description("Reports a request of a non-standard type (method).")]
		public event OnCustomRequestHandler OnCustomRequest;
		public delegate void OnCustomRequestHandler(object sender, RestserverCustomRequestEventArgs e);

		[Description("Supplies a data chunk received within a POST or PUT upload.")]
		public event OnDataHandler OnData;
		public delegate void OnDataHandler(object sender, RestserverDataEventArgs e);

		[Description("Reports a DELETE request.")]
		public event OnDeleteRequestHandler OnDeleteRequest;
		public delegate void OnDeleteRequestHandler(object sender, RestserverDeleteRequestEventArgs e);

		[Description("Fires to report a disconnected client.")]
		public event OnDisconnectHandler OnDisconnect;
		public delegate void OnDisconnectHandler(object sender, RestserverDisconnectEventArgs e);

		/// <summary>
		/// Apart from FireError itself, each Fire method also raises this event from its catch
		/// block when its own handler throws.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, RestserverErrorEventArgs e);

		/// <summary>
		/// The handler fills SignedData, and FireExternalSign returns it through signedData[0].
		/// </summary>
		[Description("Handles remote or external signing initiated by the server protocol.")]
		public event OnExternalSignHandler OnExternalSign;
		public delegate void OnExternalSignHandler(object sender, RestserverExternalSignEventArgs e);

		[Description("Reports a file access error to the application.")]
		public event OnFileErrorHandler OnFileError;
		public delegate void OnFileErrorHandler(object sender, RestserverFileErrorEventArgs e);

		[Description("Reports a GET request.")]
		public event OnGetRequestHandler OnGetRequest;
		public delegate void OnGetRequestHandler(object sender, RestserverGetRequestEventArgs e);

		[Description("Fires when the response headers have been formed and are ready to be sent to the server.")]
		public event OnHeadersPreparedHandler OnHeadersPrepared;
		public delegate void OnHeadersPreparedHandler(object sender, RestserverHeadersPreparedEventArgs e);

		[Description("Reports a HEAD request.")]
		public event OnHeadRequestHandler OnHeadRequest;
		public delegate void OnHeadRequestHandler(object sender, RestserverHeadRequestEventArgs e);

		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		public delegate void OnNotificationHandler(object sender, RestserverNotificationEventArgs e);

		[Description("Reports an OPTIONS request.")]
		public event OnOptionsRequestHandler OnOptionsRequest;
		public delegate void OnOptionsRequestHandler(object sender, RestserverOptionsRequestEventArgs e);

		[Description("Reports a PATCH request.")]
		public event OnPatchRequestHandler OnPatchRequest;
		public delegate void OnPatchRequestHandler(object sender, RestserverPatchRequestEventArgs e);

		[Description("Reports a POST request.")]
		public event OnPostRequestHandler OnPostRequest;
		public delegate void OnPostRequestHandler(object sender, RestserverPostRequestEventArgs e);

		[Description("Reports a PUT request.")]
		public event OnPutRequestHandler OnPutRequest;
		public delegate void OnPutRequestHandler(object sender, RestserverPutRequestEventArgs e);

		[Description("Reports an attempt to access a resource.")]
		public event OnResourceAccessHandler OnResourceAccess;
		public delegate void OnResourceAccessHandler(object sender, RestserverResourceAccessEventArgs e);

		[Description("Fires when a client certificate needs to be validated.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;
		public delegate void OnTLSCertValidateHandler(object sender, RestserverTLSCertValidateEventArgs e);

		[Description("Reports the setup of a TLS session.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;
		public delegate void OnTLSEstablishedHandler(object sender, RestserverTLSEstablishedEventArgs e);

		[Description("Fires when a newly established client connection initiates a TLS handshake.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;
		public delegate void OnTLSHandshakeHandler(object sender, RestserverTLSHandshakeEventArgs e);

		/// <summary>
		/// The handler supplies PSK and Ciphersuite, which FireTLSPSK copies back to the caller's
		/// arrays.
		/// </summary>
		[Description("Requests a pre-shared key for TLS-PSK.")]
		public event OnTLSPSKHandler OnTLSPSK;
		public delegate void OnTLSPSKHandler(object sender, RestserverTLSPSKEventArgs e);

		[Description("Reports closure of a TLS session.")]
		public event OnTLSShutdownHandler OnTLSShutdown;
		public delegate void OnTLSShutdownHandler(object sender, RestserverTLSShutdownEventArgs e);

		[Description("Reports a TRACE request.")]
		public event OnTraceRequestHandler OnTraceRequest;
		public delegate void OnTraceRequestHandler(object sender, RestserverTraceRequestEventArgs e);

		/// <summary>
		/// When this is a Control and the firing thread is not that control's UI thread
		/// (InvokeRequired), the Fire methods marshal handlers with BeginInvoke and block until
		/// they finish. When it is null, handlers run on whichever thread calls the Fire method.
		/// </summary>
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		public Control InvokeThrough
		{
			get { return invoker; }
			set { invoker = value; }
		}
		/// <summary>
		/// Backing field for InvokeThrough, read by every Fire method on each dispatch.
		/// </summary>
		private Control invoker = null;

		/// <summary>
		/// Reads go through obj's zp interface (O()), and writes go to obj.a(object). Unlike the
		/// other properties, neither path translates zi into a component exception.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		public object SyncRoot
		{
			get { return (this.obj as sbx220w.zp).O(); }

			set { this.obj.a(value); }
		}

		/// <summary>
		/// Passes the raw internal object together with opId and id, and returns nothing to the
		/// caller. Like every Fire method, it returns at once when nobody is subscribed, sets the
		/// args' Charset from obj.IP(), and then runs the handler directly or through
		/// InvokeThrough.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj)
		{
			if (OnSupercoreIntercept == null) return;
			RestserverSupercoreInterceptEventArgs e = new RestserverSupercoreInterceptEventArgs();
			e.Charset = obj.IP();

			e._opId = opId;
			e._id = id;
			e._obj = sbbObj;

			try {
				// Marshalled case: BeginInvoke queues the handler on the control's UI thread while
				// this thread holds syncObj and loops on IsCompleted, calling zz.H(syncObj, 10) on
				// each pass. EndInvoke then rethrows any exception the handler raised, so the
				// failure reaches the catch below just as a direct call would.
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj) {
						IAsyncResult ar = invoker.BeginInvoke(OnSupercoreIntercept, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnSupercoreIntercept(this, e);
			} catch (System.Exception exc) {
				// A handler exception becomes a zi with code -1 and a message naming the event. If
				// OnError is subscribed, it is raised directly on this thread, not through
				// InvokeThrough, with the code and text read back from the zi through p() and W().
				// The zi is then passed to obj.f, and the original exception is not rethrown here.
				sbx220w.zi _ex = new sbx220w.zi(exc, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + exc.Message);
				if (OnError != null)
				{
					RestserverErrorEventArgs errArgs = new RestserverErrorEventArgs();
					errArgs._ErrorCode = _ex.p();
					errArgs._Description = _ex.W();
					OnError(this, errArgs);
				}
				obj.f(_ex);
			}
		}


		/// <summary>
		/// accept is a one-element in/out slot: its value seeds e.Accept, and afterwards e's value
		/// is written back, so the caller reads the decision from accept[0]. With no subscriber,
		/// the early return leaves the slot untouched. With a subscriber, an empty array throws
		/// IndexOutOfRangeException when the slot is read.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAccept(string remoteAddress, int remotePort, bool[] accept)
		{
			if (OnAccept == null) return;
			RestserverAcceptEventArgs e = new RestserverAcceptEventArgs();
			e.Charset = obj.IP();

			e._RemoteAddress = remoteAddress;
			e._RemotePort = remotePort;
			e._Accept = accept[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult ar = invoker.BeginInvoke(OnAccept, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnAccept(this, e); 
			} catch (System.Exception ex) {
				sbx220w.zi _ex = new sbx220w.zi(ex , -1, "An unhandled error occurred in the Accept event handler: " + ex.Message);
				if (OnError != null)
				{
					RestserverErrorEventArgs errArgs = new RestserverErrorEventArgs();
					errArgs._ErrorCode = _ex.p();
					errArgs._Description = _ex.W();
					OnError(this, errArgs);
				}
				obj.f(_ex);
			}
			// Written back even after a handler exception, so a decision the handler set before
			// failing still takes effect. Example: accept[0] is true on entry, the handler sets
			// Accept to false and then throws, and accept[0] ends as false.
			accept[0] = e._Accept;
		}


		/// <summary>
		/// Passes the credentials the client offered, including the password exactly as received,
		/// along with the HTTP method, URI and auth method. allow[0] carries the decision in and
		/// out like FireAccept's slot, so a caller that presets false keeps false unless a handler
		/// sets Allow.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAuthAttempt(long connectionID, string HTTPMethod, string URI, string authMethod, string username, string password, bool[] allow)
		{
			if (OnAuthAttempt == null) return;
			RestserverAuthAttemptEventArgs e = new RestserverAuthAttemptEventArgs();
			e.Charset = obj.IP();

			e._ConnectionID = connectionID;
			e._HTTPMethod = HTTPMethod;
			e._URI = URI;
			e._AuthMethod = authMethod;
			e._Username = username;
			e._Password = password;
			e._Allow = allow[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult ar = invoker.BeginInvoke(OnAuthAttempt, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnAuthAttempt(this, e); 
			} catch (System.Exception ex) {
				sbx220w.zi _ex = new sbx220w.zi(ex , -1, "An unhandled error occurred in the AuthAttempt event handler: " + ex.Message);
				if (OnError != null)
				{
					RestserverErrorEventArgs errArgs = new RestserverErrorEventArgs();
					errArgs._ErrorCode = _ex.p();
					errArgs._Description = _ex.W();
					OnError(this, errArgs);
				}
				obj.f(_ex);
			}
			// Copied back whether the handler returned normally or threw.
			allow[0] = e._Allow;
		}


		/// <summary>
		/// One-way notification keyed by connectionID, the same kind of long value the request and
		/// response methods below take as connectionId.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnect(long connectionID, string remoteAddress, int remotePort)
		{
			if (OnConnect == null) return;
			RestserverConnectEventArgs e = new RestserverConnectEventArgs();
			e.Charset = obj.IP();

			e._ConnectionID = connectionID;
			e._RemoteAddress = remoteAddress;
			e._RemotePort = remotePort;

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj) {
						IAsyncResult ar = invoker.BeginInvoke(OnConnect, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnConnect(this, e);
			} catch (System.Exception ex) {
				sbx220w.zi _ex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Connect event handler: " + ex.Message);
				if (OnError != null)
				{
					RestserverErrorEventArgs errArgs = new RestserverErrorEventArgs();
					errArgs._ErrorCode = _ex.p();
					errArgs._Description = _ex.W();
					OnError(this, errArgs);
				}
				obj.f(_ex);
			}
		}


		/// <summary>
		/// Raised for request methods without their own event. handled[0] seeds e.Handled and
		/// receives the handler's value afterwards; with no subscriber it keeps the caller's preset
		/// value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCustomRequest(long connectionID, string URI, string HTTPMethod, bool[] handled)
		{
			if (OnCustomRequest == null) return;
			RestserverCustomRequestEventArgs e = new RestserverCustomRequestEventArgs();
			e.Charset = obj.IP();

			e._ConnectionID = connectionID;
			e._URI = URI;
			e._HTTPMethod = HTTPMethod;
			e._Handled = handled[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult ar = invoker.BeginInvoke(OnCustomRequest, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnCustomRequest(this, e); 
			} catch (System.Exception ex) {
				sbx220w.zi _ex = new sbx220w.zi(ex , -1, "An unhandled error occurred in the CustomRequest event handler: " + ex.Message);
				if (OnError != null)
				{
					RestserverErrorEventArgs errArgs = new RestserverErrorEventArgs();
					errArgs._ErrorCode = _ex.p();
					errArgs._Description = _ex.W();
					OnError(this, errArgs);
				}
				obj.f(_ex);
			}
			handled[0] = e._Handled;
		}


		/// <summary>
		/// The received chunk is assigned to e as is, with no copy made here, and no value flows
		/// back to the caller.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireData(long connectionID, byte[] buffer)
		{
			if (OnData == null) return;
			RestserverDataEventArgs e = new RestserverDataEventArgs();
			e.Charset = obj.IP();

			e._ConnectionID = connectionID;
			e._Buffer = buffer;

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj) {
						IAsyncResult ar = invoker.BeginInvoke(OnData, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnData(this, e);
			} catch (System.Exception ex) {
				sbx220w.zi _ex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Data event handler: " + ex.Message);
				if (OnError != null)
				{
					RestserverErrorEventArgs errArgs = new RestserverErrorEventArgs();
					errArgs._ErrorCode = _ex.p();
					errArgs._Description = _ex.W();
					OnError(this, errArgs);
				}
				obj.f(_ex);
			}
		}


		/// <summary>
		/// Same handled-slot contract as the other request events: the caller presets handled[0],
		/// and after dispatch the slot holds e.Handled.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDeleteRequest(long connectionID, string URI, bool[] handled)
		{
			if (OnDeleteRequest == null) return;
			RestserverDeleteRequestEventArgs e = new RestserverDeleteRequestEventArgs();
			e.Charset = obj.IP();

			e._ConnectionID = connectionID;
			e._URI = URI;
			e._Handled = handled[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult ar = invoker.BeginInvoke(OnDeleteRequest, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnDeleteRequest(this, e); 
			} catch (System.Exception ex) {
				sbx220w.zi _ex = new sbx220w.zi(ex , -1, "An unhandled error occurred in the DeleteRequest event handler: " + ex.Message);
				if (OnError != null)
				{
					RestserverErrorEventArgs errArgs = new RestserverErrorEventArgs();
					errArgs._ErrorCode = _ex.p();
					errArgs._Description = _ex.W();
					OnError(this, errArgs);
				}
				obj.f(_ex);
			}
			handled[0] = e._Handled;
		}


		/// <summary>
		/// One-way notification that carries only the connection ID.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnect(long connectionID)
		{
			if (OnDisconnect == null) return;
			RestserverDisconnectEventArgs e = new RestserverDisconnectEventArgs();
			e.Charset = obj.IP();

			e._ConnectionID = connectionID;

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj) {
						IAsyncResult ar = invoker.BeginInvoke(OnDisconnect, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnDisconnect(this, e);
			} catch (System.Exception ex) {
				sbx220w.zi _ex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Disconnect event handler: " + ex.Message);
				if (OnError != null)
				{
					RestserverErrorEventArgs errArgs = new RestserverErrorEventArgs();
					errArgs._ErrorCode = _ex.p();
					errArgs._Description = _ex.W();
					OnError(this, errArgs);
				}
				obj.f(_ex);
			}
		}


		/// <summary>
		/// Raises OnError for an error that concerns a connection. Its catch block does not raise
		/// OnError again: a failing error handler's exception is only wrapped and passed to obj.f,
		/// so it cannot re-enter the same handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(long connectionId, int errorCode, string description)
		{
			if (OnError == null) return;
			RestserverErrorEventArgs e = new RestserverErrorEventArgs();
			e.Charset = obj.IP();

			// ConnectionId is filled only on this path; the error args built in the other methods'
			// catch blocks leave it, and Charset, at their initial values.
			e._ConnectionId = connectionId;
			e._ErrorCode = errorCode;
			e._Description = description;

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj) {
						IAsyncResult ar = invoker.BeginInvoke(OnError, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnError(this, e);
			} catch (System.Exception ex) {
				sbx220w.zi _ex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				obj.f(_ex);
			}
		}


		/// <summary>
		/// Hands the handler an operation ID, a hash algorithm, parameters and the data to sign.
		/// Whatever the handler leaves in SignedData is returned through signedData[0], which is
		/// the caller's initial value if the handler sets nothing.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
		{
			if (OnExternalSign == null) return;
			RestserverExternalSignEventArgs e = new RestserverExternalSignEventArgs();
			e.Charset = obj.IP();

			e._ConnectionID = connectionID;
			e._OperationId = operationId;
			e._HashAlgorithm = hashAlgorithm;
			e._Pars = pars;
			e._Data = data;
			e._SignedData = signedData[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj) {
						IAsyncResult ar = invoker.BeginInvoke(OnExternalSign, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnExternalSign(this, e);
			} catch (System.Exception ex) {
				sbx220w.zi _ex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
				if (OnError != null)
				{
					RestserverErrorEventArgs errArgs = new RestserverErrorEventArgs();
					errArgs._ErrorCode = _ex.p();
					errArgs._Description = _ex.W();
					OnError(this, errArgs);
				}
				obj.f(_ex);
			}
			// Written back even if the handler threw, so the caller must not assume that a
			// returned value means signing succeeded.
			signedData[0] = e._SignedData;
		}


		/// <summary>
		/// One-way report of a file name and error code for a connection.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFileError(long connectionID, string fileName, int errorCode)
		{
			if (OnFileError == null) return;
			RestserverFileErrorEventArgs e = new RestserverFileErrorEventArgs();
			e.Charset = obj.IP();

			e._ConnectionID = connectionID;
			e._FileName = fileName;
			e._ErrorCode = errorCode;

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj) {
						IAsyncResult ar = invoker.BeginInvoke(OnFileError, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnFileError(this, e);
			} catch (System.Exception ex) {
				sbx220w.zi _ex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the FileError event handler: " + ex.Message);
				if (OnError != null)
				{
					RestserverErrorEventArgs errArgs = new RestserverErrorEventArgs();
					errArgs._ErrorCode = _ex.p();
					errArgs._Description = _ex.W();
					OnError(this, errArgs);
				}
				obj.f(_ex);
			}
		}


		/// <summary>
		/// If a handler sets Handled, handled[0] is true on return. With no subscriber, the early
		/// return leaves the caller's preset value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireGetRequest(long connectionID, string URI, bool[] handled)
		{
			if (OnGetRequest == null) return;
			RestserverGetRequestEventArgs e = new RestserverGetRequestEventArgs();
			e.Charset = obj.IP();

			e._ConnectionID = connectionID;
			e._URI = URI;
			e._Handled = handled[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult ar = invoker.BeginInvoke(OnGetRequest, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnGetRequest(this, e); 
			} catch (System.Exception ex) {
				sbx220w.zi _ex = new sbx220w.zi(ex , -1, "An unhandled error occurred in the GetRequest event handler: " + ex.Message);
				if (OnError != null)
				{
					RestserverErrorEventArgs errArgs = new RestserverErrorEventArgs();
					errArgs._ErrorCode = _ex.p();
					errArgs._Description = _ex.W();
					OnError(this, errArgs);
				}
				obj.f(_ex);
			}
			handled[0] = e._Handled;
		}


		/// <summary>
		/// One-way notification that carries only the connection ID; any header work has to go
		/// through the header methods using that ID.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeadersPrepared(long connectionID)
		{
			if (OnHeadersPrepared == null) return;
			RestserverHeadersPreparedEventArgs e = new RestserverHeadersPreparedEventArgs();
			e.Charset = obj.IP();

			e._ConnectionID = connectionID;

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj) {
						IAsyncResult ar = invoker.BeginInvoke(OnHeadersPrepared, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnHeadersPrepared(this, e);
			} catch (System.Exception ex) {
				sbx220w.zi _ex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the HeadersPrepared event handler: " + ex.Message);
				if (OnError != null)
				{
					RestserverErrorEventArgs errArgs = new RestserverErrorEventArgs();
					errArgs._ErrorCode = _ex.p();
					errArgs._Description = _ex.W();
					OnError(this, errArgs);
				}
				obj.f(_ex);
			}
		}


		/// <summary>
		/// HEAD request with the same handled-slot contract as FireGetRequest.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeadRequest(long connectionID, string URI, bool[] handled)
		{
			if (OnHeadRequest == null) return;
			RestserverHeadRequestEventArgs e = new RestserverHeadRequestEventArgs();
			e.Charset = obj.IP();

			e._ConnectionID = connectionID;
			e._URI = URI;
			e._Handled = handled[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult ar = invoker.BeginInvoke(OnHeadRequest, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnHeadRequest(this, e); 
			} catch (System.Exception ex) {
				sbx220w.zi _ex = new sbx220w.zi(ex , -1, "An unhandled error occurred in the HeadRequest event handler: " + ex.Message);
				if (OnError != null)
				{
					RestserverErrorEventArgs errArgs = new RestserverErrorEventArgs();
					errArgs._ErrorCode = _ex.p();
					errArgs._Description = _ex.W();
					OnError(this, errArgs);
				}
				obj.f(_ex);
			}
			handled[0] = e._Handled;
		}


		/// <summary>
		/// Carries an event ID and a parameter string but no connection ID; nothing is returned to
		/// the caller.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam)
		{
			if (OnNotification == null) return;
			RestserverNotificationEventArgs e = new RestserverNotificationEventArgs();
			e.Charset = obj.IP();

			e._EventID = eventID;
			e._EventParam = eventParam;

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj) {
						IAsyncResult ar = invoker.BeginInvoke(OnNotification, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnNotification(this, e);
			} catch (System.Exception ex) {
				sbx220w.zi _ex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
				if (OnError != null)
				{
					RestserverErrorEventArgs errArgs = new RestserverErrorEventArgs();
					errArgs._ErrorCode = _ex.p();
					errArgs._Description = _ex.W();
					OnError(this, errArgs);
				}
				obj.f(_ex);
			}
		}


		/// <summary>
		/// OPTIONS request; handled[0] is seeded into e and overwritten from it after dispatch.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireOptionsRequest(long connectionID, string URI, bool[] handled)
		{
			if (OnOptionsRequest == null) return;
			RestserverOptionsRequestEventArgs e = new RestserverOptionsRequestEventArgs();
			e.Charset = obj.IP();

			e._ConnectionID = connectionID;
			e._URI = URI;
			e._Handled = handled[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult ar = invoker.BeginInvoke(OnOptionsRequest, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnOptionsRequest(this, e); 
			} catch (System.Exception ex) {
				sbx220w.zi _ex = new sbx220w.zi(ex , -1, "An unhandled error occurred in the OptionsRequest event handler: " + ex.Message);
				if (OnError != null)
				{
					RestserverErrorEventArgs errArgs = new RestserverErrorEventArgs();
					errArgs._ErrorCode = _ex.p();
					errArgs._Description = _ex.W();
					OnError(this, errArgs);
				}
				obj.f(_ex);
			}
			handled[0] = e._Handled;
		}


		/// <summary>
		/// PATCH request with the same in/out handled slot.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePatchRequest(long connectionID, string URI, bool[] handled)
		{
			if (OnPatchRequest == null) return;
			RestserverPatchRequestEventArgs e = new RestserverPatchRequestEventArgs();
			e.Charset = obj.IP();

			e._ConnectionID = connectionID;
			e._URI = URI;
			e._Handled = handled[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult ar = invoker.BeginInvoke(OnPatchRequest, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnPatchRequest(this, e); 
			} catch (System.Exception ex) {
				sbx220w.zi _ex = new sbx220w.zi(ex , -1, "An unhandled error occurred in the PatchRequest event handler: " + ex.Message);
				if (OnError != null)
				{
					RestserverErrorEventArgs errArgs = new RestserverErrorEventArgs();
					errArgs._ErrorCode = _ex.p();
					errArgs._Description = _ex.W();
					OnError(this, errArgs);
				}
				obj.f(_ex);
			}
			handled[0] = e._Handled;
		}


		/// <summary>
		/// POST request with the same in/out handled slot; any body arrives separately through
		/// FireData.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePostRequest(long connectionID, string URI, bool[] handled)
		{
			if (OnPostRequest == null) return;
			RestserverPostRequestEventArgs e = new RestserverPostRequestEventArgs();
			e.Charset = obj.IP();

			e._ConnectionID = connectionID;
			e._URI = URI;
			e._Handled = handled[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult ar = invoker.BeginInvoke(OnPostRequest, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnPostRequest(this, e); 
			} catch (System.Exception ex) {
				sbx220w.zi _ex = new sbx220w.zi(ex , -1, "An unhandled error occurred in the PostRequest event handler: " + ex.Message);
				if (OnError != null)
				{
					RestserverErrorEventArgs errArgs = new RestserverErrorEventArgs();
					errArgs._ErrorCode = _ex.p();
					errArgs._Description = _ex.W();
					OnError(this, errArgs);
				}
				obj.f(_ex);
			}
			handled[0] = e._Handled;
		}


		/// <summary>
		/// PUT request with the same in/out handled slot; any body arrives separately through
		/// FireData.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePutRequest(long connectionID, string URI, bool[] handled)
		{
			if (OnPutRequest == null) return;
			RestserverPutRequestEventArgs e = new RestserverPutRequestEventArgs();
			e.Charset = obj.IP();

			e._ConnectionID = connectionID;
			e._URI = URI;
			e._Handled = handled[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult ar = invoker.BeginInvoke(OnPutRequest, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnPutRequest(this, e); 
			} catch (System.Exception ex) {
				sbx220w.zi _ex = new sbx220w.zi(ex , -1, "An unhandled error occurred in the PutRequest event handler: " + ex.Message);
				if (OnError != null)
				{
					RestserverErrorEventArgs errArgs = new RestserverErrorEventArgs();
					errArgs._ErrorCode = _ex.p();
					errArgs._Description = _ex.W();
					OnError(this, errArgs);
				}
				obj.f(_ex);
			}
			handled[0] = e._Handled;
		}


		/// <summary>
		/// Two in/out slots: allow[0] and redirectURI[0] both seed e, and both are overwritten from
		/// e afterwards, so a handler can permit or deny access and supply a redirect target. When
		/// a handler is attached, both arrays need an element 0.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResourceAccess(long connectionID, string HTTPMethod, string URI, bool[] allow, string[] redirectURI)
		{
			if (OnResourceAccess == null) return;
			RestserverResourceAccessEventArgs e = new RestserverResourceAccessEventArgs();
			e.Charset = obj.IP();

			e._ConnectionID = connectionID;
			e._HTTPMethod = HTTPMethod;
			e._URI = URI;
			e._Allow = allow[0];
			e._RedirectURI = redirectURI[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult ar = invoker.BeginInvoke(OnResourceAccess, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnResourceAccess(this, e); 
			} catch (System.Exception ex) {
				sbx220w.zi _ex = new sbx220w.zi(ex , -1, "An unhandled error occurred in the ResourceAccess event handler: " + ex.Message);
				if (OnError != null)
				{
					RestserverErrorEventArgs errArgs = new RestserverErrorEventArgs();
					errArgs._ErrorCode = _ex.p();
					errArgs._Description = _ex.W();
					OnError(this, errArgs);
				}
				obj.f(_ex);
			}
			// Both slots are written back in this order even after a handler exception.
			allow[0] = e._Allow;
			redirectURI[0] = e._RedirectURI;
		}


		/// <summary>
		/// accept[0] works in and out as in FireAccept. Only the connection ID is placed in e.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(long connectionID, bool[] accept)
		{
			if (OnTLSCertValidate == null) return;
			RestserverTLSCertValidateEventArgs e = new RestserverTLSCertValidateEventArgs();
			e.Charset = obj.IP();

			e._ConnectionID = connectionID;
			e._Accept = accept[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult ar = invoker.BeginInvoke(OnTLSCertValidate, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnTLSCertValidate(this, e); 
			} catch (System.Exception ex) {
				sbx220w.zi _ex = new sbx220w.zi(ex , -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
				if (OnError != null)
				{
					RestserverErrorEventArgs errArgs = new RestserverErrorEventArgs();
					errArgs._ErrorCode = _ex.p();
					errArgs._Description = _ex.W();
					OnError(this, errArgs);
				}
				obj.f(_ex);
			}
			accept[0] = e._Accept;
		}


		/// <summary>
		/// One-way notification that carries only the connection ID.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(long connectionID)
		{
			if (OnTLSEstablished == null) return;
			RestserverTLSEstablishedEventArgs e = new RestserverTLSEstablishedEventArgs();
			e.Charset = obj.IP();

			e._ConnectionID = connectionID;

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj) {
						IAsyncResult ar = invoker.BeginInvoke(OnTLSEstablished, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnTLSEstablished(this, e);
			} catch (System.Exception ex) {
				sbx220w.zi _ex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
				if (OnError != null)
				{
					RestserverErrorEventArgs errArgs = new RestserverErrorEventArgs();
					errArgs._ErrorCode = _ex.p();
					errArgs._Description = _ex.W();
					OnError(this, errArgs);
				}
				obj.f(_ex);
			}
		}


		/// <summary>
		/// Passes serverName to the handler; abort[0] is seeded into e.Abort and returns the
		/// handler's value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(long connectionID, string serverName, bool[] abort)
		{
			if (OnTLSHandshake == null) return;
			RestserverTLSHandshakeEventArgs e = new RestserverTLSHandshakeEventArgs();
			e.Charset = obj.IP();

			e._ConnectionID = connectionID;
			e._ServerName = serverName;
			e._Abort = abort[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult ar = invoker.BeginInvoke(OnTLSHandshake, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnTLSHandshake(this, e); 
			} catch (System.Exception ex) {
				sbx220w.zi _ex = new sbx220w.zi(ex , -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
				if (OnError != null)
				{
					RestserverErrorEventArgs errArgs = new RestserverErrorEventArgs();
					errArgs._ErrorCode = _ex.p();
					errArgs._Description = _ex.W();
					OnError(this, errArgs);
				}
				obj.f(_ex);
			}
			abort[0] = e._Abort;
		}


		/// <summary>
		/// The handler receives identity and fills PSK and Ciphersuite. Both string slots are
		/// copied back, so a field the handler leaves unset keeps the caller's preset value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite)
		{
			if (OnTLSPSK == null) return;
			RestserverTLSPSKEventArgs e = new RestserverTLSPSKEventArgs();
			e.Charset = obj.IP();

			e._ConnectionID = connectionID;
			e._Identity = identity;
			e._PSK = PSK[0];
			e._Ciphersuite = ciphersuite[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj) {
						IAsyncResult ar = invoker.BeginInvoke(OnTLSPSK, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnTLSPSK(this, e);
			} catch (System.Exception ex) {
				sbx220w.zi _ex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
				if (OnError != null)
				{
					RestserverErrorEventArgs errArgs = new RestserverErrorEventArgs();
					errArgs._ErrorCode = _ex.p();
					errArgs._Description = _ex.W();
					OnError(this, errArgs);
				}
				obj.f(_ex);
			}
			PSK[0] = e._PSK;
			ciphersuite[0] = e._Ciphersuite;
		}


		/// <summary>
		/// One-way notification that carries only the connection ID.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(long connectionID)
		{
			if (OnTLSShutdown == null) return;
			RestserverTLSShutdownEventArgs e = new RestserverTLSShutdownEventArgs();
			e.Charset = obj.IP();

			e._ConnectionID = connectionID;

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj) {
						IAsyncResult ar = invoker.BeginInvoke(OnTLSShutdown, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnTLSShutdown(this, e);
			} catch (System.Exception ex) {
				sbx220w.zi _ex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
				if (OnError != null)
				{
					RestserverErrorEventArgs errArgs = new RestserverErrorEventArgs();
					errArgs._ErrorCode = _ex.p();
					errArgs._Description = _ex.W();
					OnError(this, errArgs);
				}
				obj.f(_ex);
			}
		}


		/// <summary>
		/// TRACE request with the same in/out handled slot as the other request events.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTraceRequest(long connectionID, string URI, bool[] handled)
		{
			if (OnTraceRequest == null) return;
			RestserverTraceRequestEventArgs e = new RestserverTraceRequestEventArgs();
			e.Charset = obj.IP();

			e._ConnectionID = connectionID;
			e._URI = URI;
			e._Handled = handled[0];

			try {
				if (invoker != null && invoker.InvokeRequired)
				{
					lock (syncObj)
					{
						IAsyncResult ar = invoker.BeginInvoke(OnTraceRequest, this, e);
						while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
						invoker.EndInvoke(ar);
					}
				}
				else
					OnTraceRequest(this, e); 
			} catch (System.Exception ex) {
				sbx220w.zi _ex = new sbx220w.zi(ex , -1, "An unhandled error occurred in the TraceRequest event handler: " + ex.Message);
				if (OnError != null)
				{
					RestserverErrorEventArgs errArgs = new RestserverErrorEventArgs();
					errArgs._ErrorCode = _ex.p();
					errArgs._Description = _ex.W();
					OnError(this, errArgs);
				}
				obj.f(_ex);
			}
			handled[0] = e._Handled;
		}

		#endregion
		#region Public Properties

		/// <summary>
		/// Key for LicenseManager.LockContext and UnlockContext in the constructor. A single static
		/// instance guarantees that each unlock presents the same object that locked the context.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Static context that GetHttpContext returns whenever it is non-null.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// Each read wraps obj.QO()'s result in a new ExternalCrypto, or yields null when obj
		/// returns null. A zi becomes SecureBlackboxRestserverException. There is no setter.
		/// </summary>
		[Browsable(true)]
		[Category("RESTServer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Description("Provides access to external signing and DC parameters.")]
		public ExternalCrypto ExternalCrypto
		{
			get {
				try {
					sbx220w.QOQ ret = obj.QO();
					return ret != null ? new ExternalCrypto(ret) : null;
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}
		/// <summary>
		/// Designer convention: returning false from ShouldSerializeExternalCrypto keeps the
		/// designer from writing this property into generated code, even though its visibility is
		/// Content.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() { return false; }

		/// <summary>
		/// Reads obj.QQ() with no argument and wraps the result in a new TLSClientEntry, or yields
		/// null. PinClient calls the one-argument QQ with a connection ID.
		/// </summary>
		[Category("RESTServer")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("Populates the pinned client details.")]
		public TLSClientEntry PinnedClient
		{
			get {
				try {
					sbx220w.QOv ret = obj.QQ();
					return ret != null ? new TLSClientEntry(ret) : null;
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}
		/// <summary>
		/// Keeps PinnedClient out of designer-generated code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePinnedClient() { return false; }

		/// <summary>
		/// Wraps obj.Qn() in a new CertificateList with true as its second argument, where
		/// ServerCertificates passes false. A zi becomes SecureBlackboxException here rather than
		/// SecureBlackboxRestserverException.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("RESTServer")]
		[Description("Contains the certificate chain of the pinned client.")]
		public CertificateList PinnedClientChain
		{
			get {
				try {
					sbx220w.QnT ret = obj.Qn();
					return ret != null ? new CertificateList(ret, true, 0) : null;
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("RESTServer")]
		[Description("The server's TLS certificates.")]
		public CertificateList ServerCertificates
		{
			// Each read wraps obj.J() in a new CertificateList, or yields null.
			get {
				try {
					sbx220w.QnT ret = obj.J();
					return ret != null ? new CertificateList(ret, false, 0) : null;
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }
			}
			// The setter unwraps the list to its QnT through GetUnderlyingObject and passes it to
			// obj.U; assigning null passes null.
			set {
				try {
					obj.U(value != null ? (sbx220w.QnT)value.GetUnderlyingObject() : null);
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		/// Each read wraps obj.i() in a new SocketSettings, or yields null. There is no setter, so
		/// the property is read-only in the grid.
		/// </summary>
		[Browsable(true)]
		[Category("RESTServer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Description("Manages network connection settings.")]
		public SocketSettings SocketSettings
		{
			get {
				try {
					sbx220w.Db ret = obj.i();
					return ret != null ? new SocketSettings(ret) : null;
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}
		/// <summary>
		/// Keeps SocketSettings out of designer-generated code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() { return false; }

		/// <summary>
		/// Reaches the settings through obj's QOp interface and wraps them in a new TLSSettings on
		/// every read.
		/// </summary>
		[Browsable(true)]
		[Category("RESTServer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Description("Manages TLS layer settings.")]
		public TLSSettings TLSSettings
		{
			get {
				try {
					sbx220w.zQ ret = (obj as sbx220w.QOp).b();
					return ret != null ? new TLSSettings(ret) : null;
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}
		/// <summary>
		/// Keeps TLSSettings out of designer-generated code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() { return false; }

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("RESTServer")]
		[Description("Provides a list of registered users.")]
		public UserAccountList Users
		{
			// Each read wraps obj.S() in a new UserAccountList; the setter unwraps the given list
			// through GetUnderlyingObject and passes it to obj.b, or passes null.
			get {
				try {
					sbx220w.QJs ret = obj.S();
					return ret != null ? new UserAccountList(ret, false, 0) : null;
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }
			}
			set {
				try {
					obj.b(value != null ? (sbx220w.QJs)value.GetUnderlyingObject() : null);
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		/// Read-only, hidden and never serialized; the value is read from obj through QOp on every
		/// access.
		/// </summary>
		[DefaultValue(false)]
		[Category("RESTServer")]
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("Indicates whether the server is active and is listening to new connections.")]
		public bool Active
		{
			get {
				try {
					return (obj as sbx220w.QOp).n();
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}

		/// <summary>
		/// From here on each property is a thin pass-through: the getter and setter call a pair of
		/// obj members, and a zi from either becomes SecureBlackboxRestserverException. Each
		/// DefaultValue attribute has to agree with the constructor's initial call, otherwise the
		/// designer will skip values that differ from the real state or emit values that do not.
		/// </summary>
		[DefaultValue(true)]
		[Category("RESTServer")]
		[Browsable(true)]
		[Description("Enables or disables keep-alive mode.")]
		public bool AllowKeepAlive
		{
			get {
				try {
					return obj.n();
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
			set {
				try {
					obj.f(value);
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}

		[DefaultValue(false)]
		[Category("RESTServer")]
		[Browsable(true)]
		[Description("Enables or disables basic authentication.")]
		public bool AuthBasic
		{
			get {
				try {
					return obj.R();
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
			set {
				try {
					obj.l(value);
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}

		[DefaultValue(false)]
		[Category("RESTServer")]
		[Browsable(true)]
		[Description("Enables or disables digest authentication.")]
		public bool AuthDigest
		{
			get {
				try {
					return obj.b();
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
			set {
				try {
					obj.W(value);
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}

		/// <summary>
		/// The default of 20 matches the constructor's obj.Y(20).
		/// </summary>
		[DefaultValue(20)]
		[Category("RESTServer")]
		[Browsable(true)]
		[Description("Specifies digest expiration time for digest authentication.")]
		public int AuthDigestExpire
		{
			get {
				try {
					return obj.d();
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
			set {
				try {
					obj.Y(value);
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}

		/// <summary>
		/// Default realm matches the constructor's obj.t call.
		/// </summary>
		[DefaultValue("SecureBlackbox")]
		[Category("RESTServer")]
		[Browsable(true)]
		[Description("Specifies authentication realm for digest and NTLM authentication.")]
		public string AuthRealm
		{
			get {
				try {
					return obj.K();
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
			set {
				try {
					obj.t(value);
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}

		/// <summary>
		/// Read-only through QOp.K(); the PortRangeFrom setter calls the one-argument QOp.K(int)
		/// instead.
		/// </summary>
		[DefaultValue(0)]
		[Category("RESTServer")]
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("Indicates the bound listening port.")]
		public int BoundPort
		{
			get {
				try {
					return (obj as sbx220w.QOp).K();
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}

		/// <summary>
		/// Stored in obj as an int. C# enum casts are unchecked in both directions, so an int with
		/// no matching RestserverClientAuths member passes through unchanged.
		/// </summary>
		[DefaultValue(RestserverClientAuths.ccatNoAuth)]
		[Category("RESTServer")]
		[Browsable(true)]
		[Description("Enables or disables certificate-based client authentication.")]
		public RestserverClientAuths ClientAuth
		{
			get {
				try {
					return (RestserverClientAuths)obj.Qr();
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
			set {
				try {
					obj.x((int)value);
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}

		[DefaultValue(6)]
		[Category("RESTServer")]
		[Browsable(true)]
		[Description("The default compression level to use.")]
		public int CompressionLevel
		{
			get {
				try {
					return obj.Y();
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
			set {
				try {
					obj.g(value);
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}

		[DefaultValue("")]
		[Category("RESTServer")]
		[Browsable(true)]
		[Description("The document root of the server.")]
		public string DocumentRoot
		{
			get {
				try {
					return obj.H();
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
			set {
				try {
					obj.H(value);
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}

		/// <summary>
		/// The same unchecked int-to-enum casts as ClientAuth, through obj.x() and obj.p(int).
		/// </summary>
		[DefaultValue(RestserverErrorOrigins.eoLocal)]
		[Category("RESTServer")]
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Description("Indicates the endpoint where the error originates from.")]
		public RestserverErrorOrigins ErrorOrigin
		{
			get {
				try {
					return (RestserverErrorOrigins)obj.x();
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
			set {
				try {
					obj.p((int)value);
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}

		/// <summary>
		/// The same unchecked casts, through obj.Qy() and obj.E(int).
		/// </summary>
		[DefaultValue(RestserverErrorSeverities.esWarning)]
		[Category("RESTServer")]
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Description("The severity of the error that happened.")]
		public RestserverErrorSeverities ErrorSeverity
		{
			get {
				try {
					return (RestserverErrorSeverities)obj.Qy();
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
			set {
				try {
					obj.E((int)value);
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}

		/// <summary>
		/// Reads through zp.d() and writes through obj.d(bool), the call the constructor makes with
		/// false.
		/// </summary>
		[DefaultValue(false)]
		[Category("RESTServer")]
		[Browsable(true)]
		[Description("Reserved.")]
		public bool FIPSMode
		{
			get {
				try {
					return (obj as sbx220w.zp).d();
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
			set {
				try {
					obj.d(value);
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}

		/// <summary>
		/// Milliseconds; the default of 20000 is 20 seconds. The int overload of H is chosen by
		/// argument type, while DocumentRoot uses the string overload.
		/// </summary>
		[DefaultValue(20000)]
		[Category("RESTServer")]
		[Browsable(true)]
		[Description("Specifies the handshake timeout in milliseconds.")]
		public int HandshakeTimeout
		{
			get {
				try {
					return obj.E();
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
			set {
				try {
					obj.H(value);
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}

		/// <summary>
		/// Empty by default, as set by the constructor's obj.n("").
		/// </summary>
		[DefaultValue("")]
		[Category("RESTServer")]
		[Browsable(true)]
		[Description("The host to bind the listening port to.")]
		public string Host
		{
			get {
				try {
					return obj.O();
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
			set {
				try {
					obj.n(value);
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}

		/// <summary>
		/// The getter reads obj.U() directly, while the setter writes through QOp.f, the same call
		/// the constructor uses for the default of 80.
		/// </summary>
		[DefaultValue(80)]
		[Category("RESTServer")]
		[Browsable(true)]
		[Description("Specifies the port number to listen for connections on.")]
		public int Port
		{
			get {
				try {
					return obj.U();
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
			set {
				try {
					(obj as sbx220w.QOp).f(value);
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}

		/// <summary>
		/// Read through obj.a() and written through QOp.K(int); the constructor sets it to 0.
		/// </summary>
		[DefaultValue(0)]
		[Category("RESTServer")]
		[Browsable(true)]
		[Description("Specifies the lower limit of the listening port range for incoming connections.")]
		public int PortRangeFrom
		{
			get {
				try {
					return obj.a();
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
			set {
				try {
					(obj as sbx220w.QOp).K(value);
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}

		/// <summary>
		/// Read through QOp.H() and written through obj.J(int), the reverse split from
		/// PortRangeFrom; the constructor sets it to 0.
		/// </summary>
		[DefaultValue(0)]
		[Category("RESTServer")]
		[Browsable(true)]
		[Description("Specifies the upper limit of the listening port range for incoming connections.")]
		public int PortRangeTo
		{
			get {
				try {
					return (obj as sbx220w.QOp).H();
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
			set {
				try {
					obj.J(value);
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}

		/// <summary>
		/// Milliseconds: the default of 360000 is 360 seconds, or six minutes, as set by the
		/// constructor's obj.a(360000).
		/// </summary>
		[DefaultValue(360000)]
		[Category("RESTServer")]
		[Browsable(true)]
		[Description("Specifies the default session timeout value in milliseconds.")]
		public int SessionTimeout
		{
			get {
				try {
					return obj.p();
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
			set {
				try {
					obj.a(value);
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}

		/// <summary>
		/// Off by default through the constructor's obj.K(false).
		/// </summary>
		[DefaultValue(false)]
		[Category("RESTServer")]
		[Browsable(true)]
		[Description("Enables chunked transfer.")]
		public bool UseChunkedTransfer
		{
			get {
				try {
					return obj.t();
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
			set {
				try {
					obj.K(value);
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}

		/// <summary>
		/// Off by default through the constructor's obj.U(false); CompressionLevel holds the level,
		/// 6 by default.
		/// </summary>
		[DefaultValue(false)]
		[Category("RESTServer")]
		[Browsable(true)]
		[Description("Enables or disables server-side compression.")]
		public bool UseCompression
		{
			get {
				try {
					return obj.W();
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
			set {
				try {
					obj.U(value);
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}

		/// <summary>
		/// Matches the constructor's obj.O call.
		/// </summary>
		[DefaultValue("SecureBlackbox")]
		[Category("RESTServer")]
		[Browsable(true)]
		[Description("Specifies the web site name to use in the certificate.")]
		public string WebsiteName
		{
			get {
				try {
					return obj.f();
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
			set {
				try {
					obj.O(value);
				}
				catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
			}
		}

		#endregion

		/// <summary>
		/// Each method from here on starts with the same licensing gate: if rtk_pass is still
		/// false, f.L runs with the current rtk, which may be null, and on success the flag is set
		/// so that later calls skip it.
		/// </summary>
		public string Config(string configurationString)
		{
			if (!this.rtk_pass)
			{
				sbx220w.f.L(679, typeof(Restserver), rtk);
				this.rtk_pass = true;
			}

			// Exact, case-sensitive match: "NodeID" is answered by r.A() without reaching obj. Any
			// other string, including other casings, goes to zp.S, and a zi from it becomes
			// SecureBlackboxRestserverException.
			if (configurationString == "NodeID")
				return sbx220w.r.A();

			try {
				return (obj as sbx220w.zp).S(configurationString);
			}
			catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
		}

		/// <summary>
		/// Passes both strings straight to obj.kA and returns its string result.
		/// </summary>
		public string DoAction(string actionID, string actionParams)
		{
			if (!this.rtk_pass)
			{
				sbx220w.f.L(679, typeof(Restserver), rtk);
				this.rtk_pass = true;
			}
			try {
				return obj.kA(actionID, actionParams);
			}
			catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
		}

		/// <summary>
		/// forced is passed through unchanged to obj.H(long, bool).
		/// </summary>
		public void DropClient(long connectionId, bool forced)
		{
			if (!this.rtk_pass)
			{
				sbx220w.f.L(679, typeof(Restserver), rtk);
				this.rtk_pass = true;
			}
			try {
				obj.H(connectionId, forced);
			}
			catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
		}

		/// <summary>
		/// Returns the byte array obj.n produces for the connection and filter; GetRequestString
		/// and GetRequestStream take the same filter argument.
		/// </summary>
		public Byte[] GetRequestBytes(long connectionId, string requestFilter)
		{
			if (!this.rtk_pass)
			{
				sbx220w.f.L(679, typeof(Restserver), rtk);
				this.rtk_pass = true;
			}
			try {
				return obj.n(connectionId, requestFilter);
			}
			catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
		}

		/// <summary>
		/// Returns obj.C's value for the named header on that connection.
		/// </summary>
		public string GetRequestHeader(long connectionId, string headerName)
		{
			if (!this.rtk_pass)
			{
				sbx220w.f.L(679, typeof(Restserver), rtk);
				this.rtk_pass = true;
			}
			try {
				return obj.C(connectionId, headerName);
			}
			catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
		}

		/// <summary>
		/// Writes into the caller's outputStream instead of returning data. The caller supplies the
		/// stream and keeps ownership of it.
		/// </summary>
		public void GetRequestStream(long connectionId, string requestFilter, Stream outputStream)
		{
			if (!this.rtk_pass)
			{
				sbx220w.f.L(679, typeof(Restserver), rtk);
				this.rtk_pass = true;
			}
			try {
				obj.O(connectionId, requestFilter, outputStream);
			}
			catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
		}

		/// <summary>
		/// String counterpart of GetRequestBytes, backed by obj.J(long, string).
		/// </summary>
		public string GetRequestString(long connectionId, string requestFilter)
		{
			if (!this.rtk_pass)
			{
				sbx220w.f.L(679, typeof(Restserver), rtk);
				this.rtk_pass = true;
			}
			try {
				return obj.J(connectionId, requestFilter);
			}
			catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
		}

		/// <summary>
		/// Returns obj.S's string for the connection.
		/// </summary>
		public string GetRequestUsername(long connectionId)
		{
			if (!this.rtk_pass)
			{
				sbx220w.f.L(679, typeof(Restserver), rtk);
				this.rtk_pass = true;
			}
			try {
				return obj.S(connectionId);
			}
			catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
		}

		/// <summary>
		/// Returns obj.K(long, string); SetResponseBytes calls a four-argument K, and the argument
		/// lists choose the overload.
		/// </summary>
		public string GetResponseHeader(long connectionId, string headerName)
		{
			if (!this.rtk_pass)
			{
				sbx220w.f.L(679, typeof(Restserver), rtk);
				this.rtk_pass = true;
			}
			try {
				return obj.K(connectionId, headerName);
			}
			catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
		}

		/// <summary>
		/// Returns the single string produced by obj.QU(); its format is defined by obj.
		/// </summary>
		public string ListClients()
		{
			if (!this.rtk_pass)
			{
				sbx220w.f.L(679, typeof(Restserver), rtk);
				this.rtk_pass = true;
			}
			try {
				return obj.QU();
			}
			catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
		}

		/// <summary>
		/// Passes the connection ID to obj.QQ; the PinnedClient and PinnedClientChain getters call
		/// the argument-less QQ() and Qn().
		/// </summary>
		public void PinClient(long connectionId)
		{
			if (!this.rtk_pass)
			{
				sbx220w.f.L(679, typeof(Restserver), rtk);
				this.rtk_pass = true;
			}
			try {
				obj.QQ(connectionId);
			}
			catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
		}

		/// <summary>
		/// Sends raw request bytes for a connection to obj.U and returns the bytes obj produces.
		/// </summary>
		public Byte[] ProcessGenericRequest(long connectionId, byte[] requestBytes)
		{
			if (!this.rtk_pass)
			{
				sbx220w.f.L(679, typeof(Restserver), rtk);
				this.rtk_pass = true;
			}
			try {
				return obj.U(connectionId, requestBytes);
			}
			catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
		}

		/// <summary>
		/// Stream form of ProcessGenericRequest: headers as a string, the body read from
		/// requestData, and the output written to responseData, both streams supplied by the
		/// caller.
		/// </summary>
		public void ProcessGenericRequestStream(long connectionId, string requestHeaders, Stream requestData, Stream responseData)
		{
			if (!this.rtk_pass)
			{
				sbx220w.f.L(679, typeof(Restserver), rtk);
				this.rtk_pass = true;
			}
			try {
				obj.V(connectionId, requestHeaders, requestData, responseData);
			}
			catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
		}

		/// <summary>
		/// Passes bytes, content type and filter to obj.K for the connection.
		/// </summary>
		public void SetResponseBytes(long connectionId, byte[] bytes, string contentType, string responseFilter)
		{
			if (!this.rtk_pass)
			{
				sbx220w.f.L(679, typeof(Restserver), rtk);
				this.rtk_pass = true;
			}
			try {
				obj.K(connectionId, bytes, contentType, responseFilter);
			}
			catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
		}

		/// <summary>
		/// Passes a file name rather than data to obj.c.
		/// </summary>
		public void SetResponseFile(long connectionId, string fileName, string contentType, string responseFilter)
		{
			if (!this.rtk_pass)
			{
				sbx220w.f.L(679, typeof(Restserver), rtk);
				this.rtk_pass = true;
			}
			try {
				obj.c(connectionId, fileName, contentType, responseFilter);
			}
			catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
		}

		/// <summary>
		/// Returns obj.r's boolean result instead of throwing for a false outcome; only a zi
		/// becomes an exception.
		/// </summary>
		public bool SetResponseHeader(long connectionId, string headerName, string value)
		{
			if (!this.rtk_pass)
			{
				sbx220w.f.L(679, typeof(Restserver), rtk);
				this.rtk_pass = true;
			}
			try {
				return obj.r(connectionId, headerName, value);
			}
			catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
		}

		/// <summary>
		/// JSON body with no content-type argument, forwarded to obj.O(long, string, string).
		/// </summary>
		public void SetResponseJSON(long connectionId, string data, string responseFilter)
		{
			if (!this.rtk_pass)
			{
				sbx220w.f.L(679, typeof(Restserver), rtk);
				this.rtk_pass = true;
			}
			try {
				obj.O(connectionId, data, responseFilter);
			}
			catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
		}

		/// <summary>
		/// Passes the status code to obj.V(long, int) unchanged; no range is checked here.
		/// </summary>
		public void SetResponseStatus(long connectionId, int statusCode)
		{
			if (!this.rtk_pass)
			{
				sbx220w.f.L(679, typeof(Restserver), rtk);
				this.rtk_pass = true;
			}
			try {
				obj.V(connectionId, statusCode);
			}
			catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
		}

		/// <summary>
		/// closeStream is forwarded together with dataStream to obj.S.
		/// </summary>
		public void SetResponseStream(long connectionId, Stream dataStream, bool closeStream, string contentType, string responseFilter)
		{
			if (!this.rtk_pass)
			{
				sbx220w.f.L(679, typeof(Restserver), rtk);
				this.rtk_pass = true;
			}
			try {
				obj.S(connectionId, dataStream, closeStream, contentType, responseFilter);
			}
			catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
		}

		/// <summary>
		/// String body with an explicit content type, forwarded to obj.p.
		/// </summary>
		public void SetResponseString(long connectionId, string dataStr, string contentType, string responseFilter)
		{
			if (!this.rtk_pass)
			{
				sbx220w.f.L(679, typeof(Restserver), rtk);
				this.rtk_pass = true;
			}
			try {
				obj.p(connectionId, dataStr, contentType, responseFilter);
			}
			catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
		}

		/// <summary>
		/// XML body with no content-type argument, forwarded to obj.Y(long, string, string).
		/// </summary>
		public void SetResponseXML(long connectionId, string data, string responseFilter)
		{
			if (!this.rtk_pass)
			{
				sbx220w.f.L(679, typeof(Restserver), rtk);
				this.rtk_pass = true;
			}
			try {
				obj.Y(connectionId, data, responseFilter);
			}
			catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
		}

		/// <summary>
		/// Runs the licensing gate, then calls obj.Iw(); a zi becomes
		/// SecureBlackboxRestserverException.
		/// </summary>
		public void Start()
		{
			if (!this.rtk_pass)
			{
				sbx220w.f.L(679, typeof(Restserver), rtk);
				this.rtk_pass = true;
			}
			try {
				obj.Iw();
			}
			catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
		}

		/// <summary>
		/// Runs the licensing gate, then calls obj.Ie(), translating a zi the same way as Start.
		/// </summary>
		public void Stop()
		{
			if (!this.rtk_pass)
			{
				sbx220w.f.L(679, typeof(Restserver), rtk);
				this.rtk_pass = true;
			}
			try {
				obj.Ie();
			}
			catch (sbx220w.zi e) { throw new SecureBlackboxRestserverException(e); }
		}
	}
}
