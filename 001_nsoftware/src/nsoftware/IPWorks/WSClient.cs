/*
 * Wraps a WebSocketClient in a designer-friendly Component that owns one inner client and one
 * license state per instance. The constructor builds the inner client around a shared lock object,
 * loads default settings, then validates a license from a passed key or through LicenseManager.
 * Public properties and methods forward to the inner client and rethrow its NativeException as
 * IPWorksException; most methods run RTKCheck first, and it checks the key once it has passed. The
 * inner client reports activity back through the Fire methods, which build event-args objects, run
 * handlers directly or through InvokeEvent, and pass handler failures to OnError and to
 * SetEventError. Dispose releases the license object and then the inner client.
 */
using nsoftware.BribeNex;
using System;
using System.ComponentModel;

using System.IO;
using System.Net.Sockets;
using System.Threading;

using CertificateTools;
using Asn1Support;

#pragma warning disable CS1591
#pragma warning disable CS1573
#pragma warning disable CS3021
#pragma warning disable CS0184
#pragma warning disable CS0162

namespace nsoftware.IPWorks
{
	/// <summary>
	/// DefaultEvent makes OnSSLStatus the event a designer opens by default, and LicenseProvider
	/// names the provider type that LicenseManager.Validate uses for this class.
	/// </summary>
	[DefaultEvent("OnSSLStatus")]
	[LicenseProvider(typeof(WSClientExtraValues))]
	public class WSClient : System.ComponentModel.Component, IWebSocketEventListener, ISslEventListener
	{
		/// <summary>
		/// The same object must be passed to LockContext and UnlockContext, because LicenseManager
		/// only unlocks for the object that locked it; being static, it is shared by every
		/// instance.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// When this is null, GetHttpContext falls back to GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// Holds all connection state and settings; every property, method and Fire method reads or
		/// writes through it, so it must exist before any of them run.
		/// </summary>
		private WebSocketClient obj = null;
		/// <summary>
		/// Passed to the inner client at construction and also locked and waited on by InvokeEvent,
		/// so both sides use the same monitor.
		/// </summary>
		private object syncObj = null;

		/// <summary>
		/// Runtime key from the constructor or the RuntimeLicense setter; passed to
		/// CheckRuntimeLicense, GetLicenseInfo and EnableFips.
		/// </summary>
		private string rtk = null;
		/// <summary>
		/// Set only after CheckRuntimeLicense returns, so a successful check is not repeated, and a
		/// key changed later is not re-checked by RTKCheck.
		/// </summary>
		private bool rtk_pass = false;

		/// <summary>
		/// Any exception from the lookup turns into null, which the constructor reads as not
		/// running in a web context.
		/// </summary>
		private static object GetHttpContext()
		{
			try
			{
				return httpCtx ?? GetHttpContextBase();
			}
			catch
			{
				// httpContext class not found, we must not be running in web mode
				return null;
			}
		}

		/// <summary>
		/// Returns null as written, so GetHttpContext yields null unless httpCtx holds a value.
		/// </summary>
		private static object GetHttpContextBase()
		{
			return null;
		}

		/// <summary>
		/// License returned by LicenseManager.Validate on the constructor's default path; it stays
		/// null on the other two paths and is disposed in MyDispose.
		/// </summary>
		private System.ComponentModel.License lob;

		/// <summary>
		/// When non-null and different from the caller's SynchronizationContext, every Fire method
		/// marshals its handler through InvokeEvent instead of calling it inline.
		/// </summary>
		private System.Threading.SynchronizationContext invoker;

		/// <summary>
		/// Every constructor chains to the (container, rtk) overload, which does the real setup.
		/// </summary>
		public WSClient()			
			: this(null, null)
		{
		}

		public WSClient(string rtk) : this(null, rtk)
		{
		}

		public WSClient(System.ComponentModel.IContainer container)
			: this(container, null)
		{
		}

		/// <summary>
		/// Order matters here: register with the container, build and configure the inner client,
		/// then run licensing, which may throw and abandon the half-built object.
		/// </summary>
		public WSClient(System.ComponentModel.IContainer container, string rtk)
		{
			// Adding to a container ties this component's Dispose to the container's disposal; a
			// null container skips that.
			if (container != null)
			{
				container.Add(this);
			}

			// A NativeException from creating or configuring the inner client is caught and
			// ignored, so construction always goes on to the licensing step.
			try
			{
				// The lock object is created first because the inner client receives it in its
				// constructor.
				syncObj = new object();
				obj = new WebSocketClient(this, syncObj);
			
				// Put it into the "unassigned" state
				obj.SetProductName( "IPWorks" );
				obj.SetBuildNumber( "9785" );
				// These setters load starting values into the inner client; for example Timeout 60
				// and LocalPort 0 match the DefaultValue attributes on the Timeout and LocalPort
				// properties.
				obj.SetAuthorization( "" );
				obj.SetAuthScheme( 0 );
				obj.SetDeflateLevel( 0 );
				obj.SetFrameType( 0 );
				obj.SetFollowRedirects( 0 );
				obj.SetLocalPort( 0 );
				obj.SetPassword( "" );
				obj.SetSslProvider( 0 );
				obj.SetTimeout( 60 );
				obj.SetUrl( "" );
				obj.SetUsername( "" );
			} catch (NativeException ee) {
			}


			// Three licensing paths: an explicit key is checked at once by RTKCheck; a web runtime
			// validates under a temporary context and ignores failure; otherwise Validate throws a
			// LicenseException when no valid license is found, and the constructor fails.
			if (rtk != null)
			{
				// The key is stored before RTKCheck because the check reads it from the field.
				this.rtk = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
			{
				// can't use license within a web app since we are reusing HTTP threads
				lock (typeof(System.ComponentModel.LicenseManager))
				{
					// The previous context is kept so the finally block can restore it whatever
					// Validate does.
					System.ComponentModel.LicenseContext oldLC =
						System.ComponentModel.LicenseManager.CurrentContext;
					try
					{
						//needed because LicenseManager tries to cast as RuntimeLC
						System.ComponentModel.LicenseManager.CurrentContext = 
							new RuntimeLicenseContext();
																
						// Locking stops other code from replacing CurrentContext while Validate
						// runs; the context is swapped before locking because a locked context
						// cannot be set.
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);

						// creates and caches an internal non-Design time license object
						System.ComponentModel.LicenseManager.Validate(typeof(WSClient), this);
					}
					catch (System.Exception)
					{
					}
					finally
					{
						// Unlock has to come before the restore, because assigning CurrentContext
						// while it is locked throws InvalidOperationException; in this branch lob
						// is not assigned, so MyDispose has no license to release.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = oldLC;
					}
				}
			}
			else
				lob = System.ComponentModel.LicenseManager.Validate(typeof(WSClient), this);
		}

		/// <summary>
		/// The license is released before the inner client; lob is set to null so a second call
		/// skips it, while obj keeps its reference and is disposed again on a repeat call.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}

			if (obj != null)
			{
					obj.Dispose();
			}
		}

		/// <summary>
		/// The finally block makes sure the base Component cleanup, including removal from its
		/// container, runs even if MyDispose throws.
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

		
		[Description("Information about the component. Click to visit the product web page.")]
		[Editor("nsoftware.IPWorks.AboutWSClientTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[ParenthesizePropertyName(true)]
		[DefaultValue("IPWorks 2026 - www.nsoftware.example")]
		public string About
		{
			// The getter returns a fixed string whatever is assigned; the empty setter only lets
			// designers treat About as a writable property.
			get
			{
				return "IPWorks 2026 [Build 9785]";
			}
			set
			{
			}
		}

		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Category("WSClient")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense
		{
			// Returns a stored non-empty key as is; otherwise it derives one through
			// LicenseHelper, stores it, and returns "" if derivation throws while rtk is still
			// null.
			get
			{
				if ((rtk != null) && (rtk.Length > 0)) return rtk;
				String target = "";
				try
				{
					int xI = 0;
					target = LicenseHelper.GetRuntimeLicense(20, typeof(WSClient), ref xI);
					// A derived empty string is stored too, but because the first check needs
					// Length > 0, the next get derives again.
					rtk = target;
				}
				catch (Exception e) { }
				return rtk != null ? rtk : ""; 
			}
			// A null or empty value leaves the key unchanged; "-" is first stored by the length
			// test and then cleared to null, so the next get derives a fresh key.
			set 
			{
				if ((value != null) && (value.Length > 0)) rtk = value;
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// Called by most public methods before they touch the inner client; if CheckRuntimeLicense
		/// throws, the exception reaches the caller, rtk_pass stays false and the next call checks
		/// again.
		/// </summary>
		private void RTKCheck()
		{
			if (!rtk_pass)
			{
				LicenseHelper.CheckRuntimeLicense(20, typeof(WSClient), rtk);
				rtk_pass = true;
			}
		}

		#region Events


		// -- Connected Event --

		

		public delegate void OnConnectedHandler(object sender, WSClientConnectedEventArgs e);
		[Description("This event is fired immediately after the WebSocket handshake completes (or fails).")]
		public event OnConnectedHandler OnConnected;

		/// <summary>
		/// Every Fire method follows this pattern: it does nothing when no handler is attached,
		/// fills an args object, runs the handler inline or through InvokeEvent, and turns a
		/// handler exception into a NativeException with code -1.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description)
		{
			if (OnConnected != null)
			{
				WSClientConnectedEventArgs e = new WSClientConnectedEventArgs();
				// Each args object takes the inner client's current Charset at the moment the
				// event fires.
				e.Charset = obj.GetCharset();
				e._StatusCode = statusCode;
				e._Description = description;

				try
				{
					// Marshaling happens only when a target context is set and the caller is not
					// already on it; otherwise the handler runs on the calling thread.
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(OnConnected, e);
					}
					else
					{
						OnConnected(this, e);
					}
				}
				catch (Exception ex)
				{
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					// The failure is shown to OnError first and then handed to the inner client
					// through SetEventError, and the exception is not rethrown to the caller.
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		}

			// -- ConnectionStatus Event --
			#region ConnectionStatus Event Delegate, Event Source, and Fire Method
		

		public delegate void OnConnectionStatusHandler(object sender, WSClientConnectionStatusEventArgs e);
		[Description("This event is fired to indicate changes in connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
		{
			if (OnConnectionStatus != null)
			{
				// Same flow as FireConnected, with the connection event name added to the status
				// code and description.
				WSClientConnectionStatusEventArgs e = new WSClientConnectionStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;

				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(OnConnectionStatus, e);
					}
					else
					{
						OnConnectionStatus(this, e);
					}
				}
				catch (Exception ex)
				{
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		}
		#endregion

			// -- DataIn Event --
			#region DataIn Event Delegate, Event Source, and Fire Method
		

		public delegate void OnDataInHandler(object sender, WSClientDataInEventArgs e);
		[Description("This event is fired when data are received.")]
		public event OnDataInHandler OnDataIn;

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireDataIn(int dataFormat, byte[] text, bool EOM, bool EOL)
		{
			if (OnDataIn != null)
			{
				// The received bytes go into the args as the same array reference, so a handler
				// that changes the array changes the caller's buffer.
				WSClientDataInEventArgs e = new WSClientDataInEventArgs();
				e.Charset = obj.GetCharset();
				e._DataFormat = dataFormat;
				e._TextB = text;
				e._EOM = EOM;
				e._EOL = EOL;

				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(OnDataIn, e);
					}
					else
					{
						OnDataIn(this, e);
					}
				}
				catch (Exception ex)
				{
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the DataIn event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		}
		#endregion

			// -- Disconnected Event --
			#region Disconnected Event Delegate, Event Source, and Fire Method
		

		public delegate void OnDisconnectedHandler(object sender, WSClientDisconnectedEventArgs e);
		[Description("Fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected;

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description)
		{
			if (OnDisconnected != null)
			{
				WSClientDisconnectedEventArgs e = new WSClientDisconnectedEventArgs();
				e.Charset = obj.GetCharset();
				e._StatusCode = statusCode;
				e._Description = description;

				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(OnDisconnected, e);
					}
					else
					{
						OnDisconnected(this, e);
					}
				}
				catch (Exception ex)
				{
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		}
		#endregion

			// -- Error Event --
			#region Error Event Delegate, Event Source, and Fire Method
		

		public delegate void OnErrorHandler(object sender, WSClientErrorEventArgs e);
		[Description("Fired when information is available about errors during data delivery.")]
		public event OnErrorHandler OnError;

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			if (OnError != null)
			{
				// Same flow as the other Fire methods except for the failure path below.
				WSClientErrorEventArgs e = new WSClientErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;

				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(OnError, e);
					}
					else
					{
						OnError(this, e);
					}
				}
				catch (Exception ex1)
				{
					// ReportEventError is not called here, because it would run the OnError
					// handler that just threw; the failure only goes to SetEventError.
					NativeException e1 = new NativeException(ex1, -1, "An unhandled error occurred in the Error event handler: " + ex1.Message);
					obj.SetEventError(e1);
				}
			}
		}
		#endregion

			// -- Header Event --
			#region Header Event Delegate, Event Source, and Fire Method
		

		public delegate void OnHeaderHandler(object sender, WSClientHeaderEventArgs e);
		[Description("Fired every time a header line comes in.")]
		public event OnHeaderHandler OnHeader;

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireHeader(string field, string value)
		{
			if (OnHeader != null)
			{
				// One call per header line, carrying the field name and value separately.
				WSClientHeaderEventArgs e = new WSClientHeaderEventArgs();
				e.Charset = obj.GetCharset();
				e._Field = field;
				e._Value = value;

				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(OnHeader, e);
					}
					else
					{
						OnHeader(this, e);
					}
				}
				catch (Exception ex)
				{
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		}
		#endregion

			// -- Log Event --
			#region Log Event Delegate, Event Source, and Fire Method
		

		public delegate void OnLogHandler(object sender, WSClientLogEventArgs e);
		[Description("This event fires once for each log message.")]
		public event OnLogHandler OnLog;

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireLog(int logLevel, string message, string logType)
		{
			if (OnLog != null)
			{
				// The log level, message and log type pass through unchanged from the inner
				// client.
				WSClientLogEventArgs e = new WSClientLogEventArgs();
				e.Charset = obj.GetCharset();
				e._LogLevel = logLevel;
				e._Message = message;
				e._LogType = logType;

				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(OnLog, e);
					}
					else
					{
						OnLog(this, e);
					}
				}
				catch (Exception ex)
				{
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		}
		#endregion

			// -- Ping Event --
			#region Ping Event Delegate, Event Source, and Fire Method
		

		public delegate void OnPingHandler(object sender, WSClientPingEventArgs e);
		[Description("This event is fired when a ping request or response is received.")]
		public event OnPingHandler OnPing;

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FirePing(byte[] payload, bool response)
		{
			if (OnPing != null)
			{
				// The payload array is passed by reference, with a flag for whether this is a
				// response.
				WSClientPingEventArgs e = new WSClientPingEventArgs();
				e.Charset = obj.GetCharset();
				e._PayloadB = payload;
				e._Response = response;

				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(OnPing, e);
					}
					else
					{
						OnPing(this, e);
					}
				}
				catch (Exception ex)
				{
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Ping event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		}
		#endregion

			// -- ReadyToSend Event --
			#region ReadyToSend Event Delegate, Event Source, and Fire Method
		

		public delegate void OnReadyToSendHandler(object sender, WSClientReadyToSendEventArgs e);
		[Description("This event is fired when the component is ready to send data.")]
		public event OnReadyToSendHandler OnReadyToSend;

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireReadyToSend()
		{
			if (OnReadyToSend != null)
			{
				// Carries no data of its own beyond the Charset.
				WSClientReadyToSendEventArgs e = new WSClientReadyToSendEventArgs();
				e.Charset = obj.GetCharset();

				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(OnReadyToSend, e);
					}
					else
					{
						OnReadyToSend(this, e);
					}
				}
				catch (Exception ex)
				{
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		}
		#endregion

			// -- Redirect Event --
			#region Redirect Event Delegate, Event Source, and Fire Method
		

		public delegate void OnRedirectHandler(object sender, WSClientRedirectEventArgs e);
		[Description("Fired when a redirection is received from the server.")]
		public event OnRedirectHandler OnRedirect;

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireRedirect(string location,  bool[] accept)
		{
			if (OnRedirect != null)
			{
				WSClientRedirectEventArgs e = new WSClientRedirectEventArgs();
				e.Charset = obj.GetCharset();
				e._Location = location;
				// Reading accept[0] requires the caller to pass an array with at least one
				// element.
				e._Accept = accept[0];

				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(OnRedirect, e);
					}
					else
					{
						OnRedirect(this, e);
					}
				}
				catch (Exception ex)
				{
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Redirect event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
				// The write-back comes after the catch, so a choice a handler made before throwing
				// is still returned; for example accept[0] false and a handler setting Accept to
				// true leaves accept[0] true.
				accept[0] = e._Accept;
			}
		}
		#endregion

			// -- SetCookie Event --
			#region SetCookie Event Delegate, Event Source, and Fire Method
		

		public delegate void OnSetCookieHandler(object sender, WSClientSetCookieEventArgs e);
		[Description("Fired for every cookie set by the server.")]
		public event OnSetCookieHandler OnSetCookie;

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure)
		{
			if (OnSetCookie != null)
			{
				WSClientSetCookieEventArgs e = new WSClientSetCookieEventArgs();
				e.Charset = obj.GetCharset();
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
						InvokeEvent(OnSetCookie, e);
					}
					else
					{
						OnSetCookie(this, e);
					}
				}
				catch (Exception ex)
				{
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		}
		#endregion

			// -- SSLServerAuthentication Event --
			#region SSLServerAuthentication Event Delegate, Event Source, and Fire Method
		

		public delegate void OnSSLServerAuthenticationHandler(object sender, WSClientSSLServerAuthenticationEventArgs e);
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

		/// <summary>
		/// Same in/out handling of accept as FireRedirect, with the encoded certificate, subject,
		/// issuer and status added to the args.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status,  bool[] accept)
		{
			if (OnSSLServerAuthentication != null)
			{
				WSClientSSLServerAuthenticationEventArgs e = new WSClientSSLServerAuthenticationEventArgs();
				e.Charset = obj.GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];

				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(OnSSLServerAuthentication, e);
					}
					else
					{
						OnSSLServerAuthentication(this, e);
					}
				}
				catch (Exception ex)
				{
					NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
				// Runs whether or not the handler threw, so the inner client always reads back the
				// last Accept value.
				accept[0] = e._Accept;
			}
		}
		#endregion

			// -- SSLStatus Event --
			#region SSLStatus Event Delegate, Event Source, and Fire Method
		

		public delegate void OnSSLStatusHandler(object sender, WSClientSSLStatusEventArgs e);
		[Description("Fired when secure connection progress messages are available.")]
		public event OnSSLStatusHandler OnSSLStatus;

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message)
		{
			if (OnSSLStatus != null)
			{
				// Carries only a progress message string.
				WSClientSSLStatusEventArgs e = new WSClientSSLStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._Message = message;

				try
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(OnSSLStatus, e);
					}
					else
					{
						OnSSLStatus(this, e);
					}
				}
				catch (Exception ex1)
				{
					NativeException e1 = new NativeException(ex1, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex1.Message);
					ReportEventError(e1);
					obj.SetEventError(e1);
				}
			}
		}
		#endregion

		/// <summary>
		/// Calls OnError directly on the current thread, without InvokeEvent and without a Charset;
		/// an exception thrown by OnError here escapes from the calling Fire method's catch block.
		/// </summary>
		void ReportEventError(NativeException ce)
		{
			if (OnError != null)
			{
				WSClientErrorEventArgs e = new WSClientErrorEventArgs();
				e._ErrorCode = ce.GetCode();
				e._Description = ce.GetDescription();
				OnError(this, e);
			}
		}

		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null), Browsable(true)]
		public SynchronizationContext InvokeThrough
		{
			// Both accessors throw, so invoker cannot be assigned through this property.
			get {
				throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "WSClient");
			}
			set {
				throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "WSClient");
			}
		}

		/// <summary>
		/// Posts the handler to invoker and blocks the calling thread until it has run, then
		/// rethrows any handler exception so the Fire method's catch reports it.
		/// </summary>
		void InvokeEvent(Delegate onEventDelegate, object onEventArgs)
		{			
			bool finished;
			System.Exception handlerError = null;
			
			// The lock is held from posting to completion, so only one marshaled event per
			// instance is in progress at a time.
			lock((syncObj))
			{	
				finished = false;
				// wait for the invoked method to finish, otherwise the event args
				// might get released while it's still executing	
			
				invoker.Post(new SendOrPostCallback(delegate(object receivedObj)
				{
					try
					{
						// DynamicInvoke takes the arguments in the delegate's parameter order,
						// sender first. A handler exception comes out of it wrapped in
						// TargetInvocationException; it is kept and rethrown to the Fire
						// method's catch block.
						onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
					}
					catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
					finally
					{
						// Setting the flag in finally ends the wait loop even when the handler
						// throws.
						finished = true;
					}
				}), null);

				//wait for the onEvent function to complete before continuing
				while (!finished)
				{
					// finished is re-checked after each ThreadWaiter.Wait(syncObj, 10) call until
					// the posted callback sets it.
					ThreadWaiter.Wait(syncObj, 10);
				}	
				// Rethrowing here sends the handler's exception on to the Fire method's catch
				// block.
				if (handlerError != null) throw handlerError;
			}
		}

		#endregion

		#region Public Properties

		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public object SyncRoot
		{
			// Reads and writes the inner client's sync root; it is separate from syncObj, which
			// this class keeps to itself.
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}

		#endregion // Public Properties

		#region Public Methods

		[Category("WSClient")]
		[Description("This property indicates whether data reception is currently enabled.")]
		[DefaultValue(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public bool AcceptData
		{
			// Every property below forwards to one inner-client accessor and rethrows a
			// NativeException as IPWorksException tagged "WSClient".
			get
			{
				try
				{
					return obj.GetAcceptData();
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		[Category("WSClient")]
		[Description("This property includes the Authorization string to be sent to the server.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Authorization
		{
			get
			{
				try
				{
					return obj.GetAuthorization();
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
			set
			{
				try
				{
					obj.SetAuthorization(value);
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		[Category("WSClient")]
		[Description("This property specifies the authentication scheme to use when server authentication is required.")]
		[DefaultValue(WSClientAuthSchemes.authBasic)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public WSClientAuthSchemes AuthScheme
		{
			get
			{
				try
				{
					// The int from the inner client is cast to the enum unchecked, so a value with
					// no named member passes through as is; the setter casts back the same way.
					return (WSClientAuthSchemes) (obj.GetAuthScheme());
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
			set
			{
				try
				{
					obj.SetAuthScheme( (int) value);
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		[Category("WSClient")]
		[Description("This property includes the number of bytes actually sent after a call to the SendBytes method.")]
		[DefaultValue(0)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public int BytesSent
		{
			get
			{
				try
				{
					// BytesSent is read from the inner client's GetPendingBytes.
					return obj.GetPendingBytes();
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		[Category("WSClient")]
		[Description("This property determines whether the component will request that data in the connection be compressed.")]
		[DefaultValue(WSClientCompressionMethods.cmtdNone)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public WSClientCompressionMethods CompressionMethod
		{
			get
			{
				try
				{
					// CompressionMethod is stored in the inner client's deflate-level setting.
					return (WSClientCompressionMethods) (obj.GetDeflateLevel());
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
			set
			{
				try
				{
					obj.SetDeflateLevel( (int) value);
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		[Category("WSClient")]
		[Description("Whether the component is connected.")]
		[DefaultValue(false)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public bool Connected
		{
			get
			{
				try
				{
					return obj.IsOpen();
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		[Category("WSClient")]
		[Description("A collection of cookies.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public HTTPCookieList Cookies
		{
			get
			{
				try
				{
					// A new HTTPCookieList wrapper is created on every read, over the inner
					// client's cookie collection.
					return new HTTPCookieList(obj.GetCookies(), false);
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		[Category("WSClient")]
		[Description("This property includes the format of the data being sent.")]
		[DefaultValue(WSClientDataFormats.dfAutomatic)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public WSClientDataFormats DataFormat
		{
			get
			{
				try
				{
					// DataFormat is stored in the inner client's frame-type setting.
					return (WSClientDataFormats) (obj.GetFrameType());
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
			set
			{
				try
				{
					obj.SetFrameType( (int) value);
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		[Category("WSClient")]
		[Description("A set of properties related to firewall access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Firewall Firewall
		{
			get
			{
				try
				{
					// A null settings object from the inner client becomes null here; otherwise a
					// new Firewall wrapper is built on each read.
					FirewallSettings ret241 = obj.GetFirewall();
					return ret241 == null ? null : new Firewall(ret241);
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
			set
			{
				try
				{
					// Setting null passes null through; otherwise the wrapper's Unwrap result goes
					// to the inner client.
					obj.SetFirewall( value == null ? null : value.Unwrap());
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		/// <summary>
		/// The designer writes Firewall into generated code only while the getter returns non-null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() { return this.Firewall != null;  }

		[Category("WSClient")]
		[Description("Determines what happens when the server issues a redirect.")]
		[DefaultValue(WSClientFollowRedirects.frNever)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public WSClientFollowRedirects FollowRedirects
		{
			get
			{
				try
				{
					return (WSClientFollowRedirects) (obj.GetFollowRedirects());
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
			set
			{
				try
				{
					obj.SetFollowRedirects( (int) value);
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		[Category("WSClient")]
		[Description("This property indicates whether the component will fire DataIn for each line received.")]
		[DefaultValue(false)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public bool LineMode
		{
			get
			{
				try
				{
					// LineMode reports the inner client's message-buffering flag and is changed
					// only through ChangeLineMode.
					return obj.IsBufferingMessages();
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		[Category("WSClient")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost
		{
			get
			{
				try
				{
					return obj.GetLocalHost();
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
			set
			{
				try
				{
					obj.SetLocalHost(value);
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		[Category("WSClient")]
		[Description("The TCP port in the local host where the component binds.")]
		[DefaultValue(0)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int LocalPort
		{
			get
			{
				try
				{
					return obj.GetLocalPort();
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
			set
			{
				try
				{
					obj.SetLocalPort(value);
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		[Category("WSClient")]
		[Description("This property includes the Origin header field value.")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Origin
		{
			get
			{
				try
				{
					return obj.GetOrigin();
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
			set
			{
				try
				{
					obj.SetOrigin(value);
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		[Category("WSClient")]
		[Description("Other headers as determined by the user (optional).")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OtherHeaders
		{
			get
			{
				try
				{
					return obj.GetOtherHeaders();
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
			set
			{
				try
				{
					obj.SetOtherHeaders(value);
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		[Category("WSClient")]
		[Description("This property includes a collection of headers returned from the last request.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		public HeaderList ParsedHeaders
		{
			get
			{
				try
				{
					// A new HeaderList wrapper is created on every read, built from the inner
					// client's GetRequestHeaders.
					return new HeaderList(obj.GetRequestHeaders(), true);
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		[Category("WSClient")]
		[Description("This property includes a password if authentication is to be used.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Password
		{
			get
			{
				try
				{
					return obj.GetPassword();
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
			set
			{
				try
				{
					obj.SetPassword(value);
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		[Category("WSClient")]
		[Description("A set of properties related to proxy access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Proxy Proxy
		{
			get
			{
				try
				{
					// Same null-to-null wrapping as Firewall, over the inner client's proxy
					// settings.
					ProxyConfiguration ret243 = obj.GetProxySettings();
					return ret243 == null ? null : new Proxy(ret243);
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
			set
			{
				try
				{
					obj.SetProxySettings( value == null ? null : value.Unwrap());
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() { return this.Proxy != null;  }

		[Category("WSClient")]
		[Description("This property indicates whether the component is ready to send data.")]
		[DefaultValue(false)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public bool ReadyToSend
		{
			get
			{
				try
				{
					return obj.IsReadyToSend();
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		[Category("WSClient")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLAcceptServerCert
		{
			get
			{
				try
				{
					// Null stays null; otherwise a new Certificate wrapper is created on each
					// read.
					Certificate2 ret261 = obj.GetSslAcceptServerCert();
					return ret261 == null ? null : new Certificate(ret261);
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
			set
			{
				try
				{
					obj.SetSslAcceptServerCert( value == null ? null : value.Unwrap());
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		/// <summary>
		/// Serialized by the designer only when a certificate is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null;  }

		[Category("WSClient")]
		[Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert
		{
			get
			{
				try
				{
					Certificate2 ret262 = obj.GetSslCert();
					return ret262 == null ? null : new Certificate(ret262);
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
			set
			{
				try
				{
					obj.SetSslCert( value == null ? null : value.Unwrap());
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() { return SSLCert != null;  }

		[Category("WSClient")]
		[Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
		[DefaultValue(WSClientSSLProviders.sslpAutomatic)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public WSClientSSLProviders SSLProvider
		{
			get
			{
				try
				{
					return (WSClientSSLProviders) (obj.GetSslProvider());
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
			set
			{
				try
				{
					obj.SetSslProvider( (int) value);
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		[Category("WSClient")]
		[Description("The server certificate for the last established connection.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[ReadOnly(true)]
		public Certificate SSLServerCert
		{
			get
			{
				try
				{
					// Read-only view of the inner client's server certificate, wrapped anew on
					// each read.
					Certificate2 ret264 = obj.GetSslServerCert();
					return ret264 == null ? null : new Certificate(ret264);
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		/// <summary>
		/// Returns false so the designer never writes this read-only certificate.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() { return false;  }

		[Category("WSClient")]
		[Description("This property includes optional subprotocols supported by the client.")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string SubProtocols
		{
			get
			{
				try
				{
					// SubProtocols maps to the inner client's single subprotocol string.
					return obj.GetSubprotocol();
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
			set
			{
				try
				{
					obj.SetSubprotocol(value);
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		[Category("WSClient")]
		[Description("This property includes the timeout for the component.")]
		[DefaultValue(60)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int Timeout
		{
			get
			{
				try
				{
					return obj.GetTimeout();
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
			set
			{
				try
				{
					obj.SetTimeout( value);
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		[Category("WSClient")]
		[Description("The full set of headers as received from the server.")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string TransferredHeaders
		{
			get
			{
				try
				{
					return obj.GetTransferredHeaders();
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		[Category("WSClient")]
		[Description("This property specifies the URL that the Connect method will connect to.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string URL
		{
			get
			{
				try
				{
					return obj.GetUrl();
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
			set
			{
				try
				{
					obj.SetUrl(value);
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		[Category("WSClient")]
		[Description("This property includes a user name if authentication is to be used.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string User
		{
			get
			{
				try
				{
					return obj.GetUsername();
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
			set
			{
				try
				{
					obj.SetUsername(value);
				}
				catch (NativeException ex)
				{
					throw new IPWorksException(ex, "WSClient");
				}
			}
		}

		/// <summary>
		/// All public methods below call RTKCheck first, then forward to the inner client and
		/// rethrow its NativeException as IPWorksException.
		/// </summary>
		public void AddCookie(string cookieName, string cookieValue)
		{
			RTKCheck();

			try
			{
				obj.AddCookie(cookieName, cookieValue);
			}
			catch (NativeException ex)
			{
				throw new IPWorksException(ex, "WSClient");
			}
		}

		public void ChangeLineMode(bool lineMode)
		{
			RTKCheck();

			try
			{
				// Turns the inner client's buffering on or off, which the LineMode property reads
				// back.
				obj.SetBuffering(lineMode);
			}
			catch (NativeException ex)
			{
				throw new IPWorksException(ex, "WSClient");
			}
		}

		/// <summary>
		/// Some keys are answered here before RTKCheck, so they work even when the runtime key
		/// check would fail; everything else goes to the inner client.
		/// </summary>
		public string Config(string configurationString)
		{
			// For example "NodeID" returns the NodeIdProvider value without touching the inner
			// client.
			if (configurationString == "NodeID") {
				return NodeIdProvider.GetNodeId();
			}

			if (configurationString == "BuildInfo") {
				return "26.0.9785";
			}

			if (configurationString == "MajorVersion") {
				return "26";
			}

			// Passes the current key, which may be null, to LicenseHelper.
			if (configurationString == "LicenseInfo") {
				return LicenseHelper.GetLicenseInfo( 20, typeof(WSClient), rtk, "");
			}

			// The text after the prefix goes to SetEditionAndPlatform, and "" is returned without
			// reaching the inner client.
			if(configurationString != null && configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
				LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
				return "";
			}

			// The prefix test runs on the trimmed string, case-insensitively, while the '=' test
			// runs on the original; "UseFIPSCompliantAPI=true" enables FIPS here and then also
			// reaches the inner client.
			if ((configurationString != null) &&
				(configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase)) &&
				configurationString.IndexOf('=') > 0) {
				LicenseHelper.EnableFips(rtk);
			}

			RTKCheck();

			try
			{
				return obj.Config(configurationString);
			}
			catch (NativeException ex)
			{
				throw new IPWorksException(ex, "WSClient");
			}
		}

		/// <summary>
		/// Takes no URL; the inner client's OpenDefault decides where to connect.
		/// </summary>
		public void Connect()
		{
			RTKCheck();

			try
			{
				obj.OpenDefault();
			}
			catch (NativeException ex)
			{
				throw new IPWorksException(ex, "WSClient");
			}
		}

		public void ConnectTo(string URL)
		{
			RTKCheck();

			try
			{
				// The URL argument goes straight to the inner client and is not assigned to the
				// URL property by this class.
				obj.ConnectTo(URL);
			}
			catch (NativeException ex)
			{
				throw new IPWorksException(ex, "WSClient");
			}
		}

		public void Disconnect()
		{
			RTKCheck();

			try
			{
				obj.Disconnect();
			}
			catch (NativeException ex)
			{
				throw new IPWorksException(ex, "WSClient");
			}
		}

		public void DoEvents()
		{
			RTKCheck();

			try
			{
				obj.DoEvents();
			}
			catch (NativeException ex)
			{
				throw new IPWorksException(ex, "WSClient");
			}
		}

		public void Interrupt()
		{
			RTKCheck();

			try
			{
				// Interrupt forwards to the inner client's CancelRequest.
				obj.CancelRequest();
			}
			catch (NativeException ex)
			{
				throw new IPWorksException(ex, "WSClient");
			}
		}

		public void PauseData()
		{
			RTKCheck();

			try
			{
				obj.PauseData();
			}
			catch (NativeException ex)
			{
				throw new IPWorksException(ex, "WSClient");
			}
		}

		public void Ping()
		{
			RTKCheck();

			try
			{
				// Ping forwards to the inner client's PingAndWait.
				obj.PingAndWait();
			}
			catch (NativeException ex)
			{
				throw new IPWorksException(ex, "WSClient");
			}
		}

		public void ProcessData()
		{
			RTKCheck();

			try
			{
				obj.ProcessData();
			}
			catch (NativeException ex)
			{
				throw new IPWorksException(ex, "WSClient");
			}
		}

		public void Reset()
		{
			RTKCheck();

			try
			{
				obj.Reset();
			}
			catch (NativeException ex)
			{
				throw new IPWorksException(ex, "WSClient");
			}
		}

		public void ResetHeaders()
		{
			RTKCheck();

			try
			{
				// ResetHeaders forwards to the inner client's Abort2.
				obj.Abort2();
			}
			catch (NativeException ex)
			{
				throw new IPWorksException(ex, "WSClient");
			}
		}

		public void Send(byte[] data)
		{
			RTKCheck();

			try
			{
				// Send goes through the inner client's Send, while SendBytes goes through
				// SendData.
				obj.Send( data);
			}
			catch (NativeException ex)
			{
				throw new IPWorksException(ex, "WSClient");
			}
		}

		public void SendBytes(byte[] data)
		{
			RTKCheck();

			try
			{
				obj.SendData( data);
			}
			catch (NativeException ex)
			{
				throw new IPWorksException(ex, "WSClient");
			}
		}

		public void SendBytes(byte[] data, int offset, int lenData)
		{
			RTKCheck();
		
			try
			{
				// Only lenData bytes starting at offset are copied into a new array before
				// sending; the caller's array is not passed on.
				obj.SendData( StringUtil.CopyRange(data, offset, lenData));
			}
			catch (NativeException ex)
			{
				throw new IPWorksException(ex, "WSClient");
			}
		}

		public void SendFile(string fileName)
		{
			RTKCheck();

			try
			{
				obj.SendFile( fileName);
			}
			catch (NativeException ex)
			{
				throw new IPWorksException(ex, "WSClient");
			}
		}

		public void SendText(string text)
		{
			RTKCheck();

			try
			{
				obj.SendText( text);
			}
			catch (NativeException ex)
			{
				throw new IPWorksException(ex, "WSClient");
			}
		}

		public void SetReceiveStream(Stream receiveStream)
		{
			RTKCheck();

			try
			{
				// The .NET stream is wrapped with ByteStream.FromStream before it becomes the
				// inner client's payload sink for received data.
				obj.SetPayloadSink( ByteStream.FromStream(receiveStream));
			}
			catch (NativeException ex)
			{
				throw new IPWorksException(ex, "WSClient");
			}
		}

		public void SetSendStream(Stream sendStream)
		{
			RTKCheck();

			try
			{
				// Wrapped the same way, then handed to the inner client as the source for outgoing
				// data.
				obj.SetSendStream( ByteStream.FromStream(sendStream));
			}
			catch (NativeException ex)
			{
				throw new IPWorksException(ex, "WSClient");
			}
		}
		#endregion // Public Methods
	}
}
