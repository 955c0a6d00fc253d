using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Threading;
using nsoftware.async;


namespace nsoftware.async.GardeLia {
	/// <summary>
	///   The SSLClient class establishes an SSL/TLS client connection through any TCP/IP connection.
	/// </summary>
	/// <remarks>
	///   <para>The SSLClient provides a client-specific implementation of the SSL/TLS protocol to let data be securely exchanged with an SSL/TLS server component or application.</para>
	///   <para>The SSLClient figures prominently in applications that require secure delivery of information and may be requiring extra parameters (such as X509 certificates) in order to establish the user's credentials or validate the server's.</para>
	///   <para><b>Connecting</b></para>
	///   <para>To connect, the RemoteHost and RemotePort properties must be set. Next, set the SSLCert if client certificate is required by the server. Then, call the Connect or ConnectTo method.</para>
	///   <para>Incoming data is delivered through the DataIn event. To send data, use the Send, SendBytes, SendText, SendLine or SendFile methods.</para>
	///   <para>If the component is behind a firewall, the Firewall property should be set appropriately.</para>
	///   <para>To disconnect, call the Disconnect method.</para>
	///   <para><b>Example</b></para>
	///   <para>SSLClient1.RemoteHost = "ssl.server.example";</para>
	///   <para>SSLClient1.RemotePort = 443;</para>
	///   <para>await SSLClient1.Connect();</para>
	///   <para> // Result is sitting in DataIn event.</para>
	/// </remarks>
	[LicenseProvider(typeof(SslclientExtraValues))]
	[DefaultEvent("OnSSLStatus")]
	public class Sslclient : System.ComponentModel.Component, FtpClient.IComponentCore2 , FtpClient.ISocketEvents, FtpClient.ISslEvents {

		/// <summary>
		/// Engine that does all connection, TLS and data work. Every property and method here
		/// forwards to it and rewraps its EngineException as GardeLiaSslclientException.
		/// </summary>
		private FtpClient.ConnectionEngine obj;

		/// <summary>
		/// Shared with the engine at construction. InvokeEvent also locks on it while it waits for
		/// a marshaled handler.
		/// </summary>
		private object syncObj;

		private static readonly object licenseManagerLock = new object();

		#region Runtime Licensing
		
		private static object httpCtx = null;

		/// <summary>
		/// The result is only tested for null in the constructor. httpCtx is never assigned in this
		/// class and GetHttpContextBase returns null, so this returns null and the constructor's
		/// HTTP-context licensing branch is not taken.
		/// </summary>
		private static object GetHttpContext() {
		  try {
			return httpCtx ?? GetHttpContextBase();
		  }
		  catch {}
		  return null;
		}

		private static object GetHttpContextBase() {
		  return null;
		}
			

		private bool disposed = false;
		private bool rtk_pass = false;
		private string rtk = null;

		private System.ComponentModel.License lob = null;

		/// <summary>
		/// Walks the whole InnerException chain so that a cancellation buried inside an engine
		/// error is rethrown as TaskCanceledException. Callers awaiting with a token then see a
		/// cancellation instead of an GardeLiaSslclientException. If no cancellation is found, it
		/// returns and the caller wraps the error.
		/// </summary>
		private void CheckCancelException(Exception e) {
			while (e != null) {
				if (e is System.Threading.Tasks.TaskCanceledException) {
					throw e;
				}
				e = e.InnerException;
			}
		}

		/// <summary>
		///   Creates an instance of the SSLClient class.
		/// </summary>
		/// <remarks>
		///   <para>This constructor creates an instance of the SSLClient class with all the default property values (refer to the property list for details).</para>
		///   <para>An optional runtime key may be passed in for runtime licensing. See the <see cref="RuntimeLicense"/> property for more details.</para> 
		/// </remarks>
		public Sslclient() : this(null, null) {}

		/// <summary>
		///   Creates an instance of the SSLClient class.
		/// </summary>
		/// <remarks>
		///   <para>This constructor creates an instance of the SSLClient class with all the default property values (refer to the property list for details).</para>
		///   <para>An optional runtime key may be passed in for runtime licensing. See the <see cref="RuntimeLicense"/> property for more details.</para> 
		/// </remarks>
		public Sslclient(string rtk) : this(null, rtk) {}

		/// <summary>
		///   Creates an instance of the SSLClient class.
		/// </summary>
		/// <remarks>
		///   <para>This constructor creates an instance of the SSLClient class with all the default property values (refer to the property list for details).</para>
		///   <para>An optional runtime key may be passed in for runtime licensing. See the <see cref="RuntimeLicense"/> property for more details.</para> 
		/// </remarks>
		public Sslclient(IContainer container) : this(container, null) {}

		/// <summary>
		///   Creates an instance of the SSLClient class within the supplied container.
		/// </summary>
		/// <remarks>
		///   <para>This constructor creates an instance of the SSLClient class with all the default property values (refer to the property list for details).</para>
		///   <para>An optional runtime key may be passed in for runtime licensing. See the <see cref="RuntimeLicense"/> property for more details.</para> 
		/// </remarks>
		public Sslclient(IContainer container, string rtk) {
			// Registering with the container comes first so the designer owns the instance even if
			// licensing below throws.
			if(container!=null) container.Add(this);
			// These defaults must match the DefaultValue attributes on the properties (empty EOL,
			// KeepAlive false, Linger true, LocalPort 0, RemoteHost "", RemotePort 0, SSLProvider
			// 0, Timeout 60). Otherwise designer serialization of "non-default" values goes wrong.
			// An EngineException here is swallowed so construction still reaches the licensing
			// checks.
			try {
				syncObj = new object();
				obj = new FtpClient.ConnectionEngine(this, syncObj);
				obj.n("GardeLia");
				((FtpClient.ILicenseGate)obj).T("8648");
				obj.jB(new byte[]{});
				obj.xG(false);
				obj.Go(true);
				obj.xI(0);
				obj.xE("");
				obj.jR(0);
				obj.js(0);
				obj.U(60);
			} catch (FtpClient.EngineException ) {
			}
			// Licensing is tried in a fixed order. First comes the engine's own gate. Next, an
			// explicit runtime key, checked at once. Next, a runtime license context used only
			// when an HTTP context exists. Last, the standard LicenseManager validation, whose
			// License is kept in lob and disposed in MyDispose.
			if (FtpClient.ILicenseGate.T()) { rtk_pass = true;
			} else if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if ((GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
			  // LicenseManager.CurrentContext is process-wide. The swap is done under a lock, and
			  // the context is locked with licenseManagerLock, so other threads cannot see or
			  // replace the temporary context. The finally always unlocks and restores the
			  // previous context, even when Validate throws, and that exception is discarded.
			  lock (typeof(LicenseManager)) {
				LicenseContext currCtx = LicenseManager.CurrentContext;
				try {
				  LicenseManager.CurrentContext = new FtpClient.RuntimeLicenseContext2();
				  LicenseManager.LockContext(licenseManagerLock);
				  LicenseManager.Validate(typeof(Sslclient), this);
				} catch {
				} finally {
				  LicenseManager.UnlockContext(licenseManagerLock);
				  LicenseManager.CurrentContext = currCtx;
				}
			  }
			} else {
				lob = LicenseManager.Validate(typeof(Sslclient), this);			
			}
		}
		/// <summary>
		///   Current version of the component.
		/// </summary>
		/// <remarks>
		///   This property returns the current build version of this control.
		/// </remarks>
		[Editor("nsoftware.async.GardeLia.AboutSslclientTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DefaultValue("GardeLia 2022 - www.product.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		public string About {
			get { return "GardeLia 2022 [Build 8648]"; }
			set { ; }
		}		
		
		
		
		/// <summary>
		///   Runtime license key (derived automatically from the development license).
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("SSLClient")]
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
		  get {
			// A non-empty key, whether set by the caller or derived earlier, is returned as is.
			// Otherwise a key is derived once and cached in rtk. A failed derivation yields "".
			if ((rtk != null) && (rtk.Length > 0)) return rtk;
			else try { 
			  int cs = 0;
			  rtk = FtpClient.LicenseHelper.t(11, typeof(Sslclient), ref cs); 
			} catch (Exception) {}
			return (rtk == null) ? "" : rtk;
		  }
		  set {
			// Null or empty assignments leave the current key unchanged. The literal "-" is the
			// only way to clear it back to null.
			if ((value != null) && (value.Length > 0)) rtk = value;
			if (value == "-") rtk = null;
		  }
		}

		/// <summary>
		/// Runs at most once per instance. After one successful check, rtk_pass skips further
		/// checks. Every async method calls this before taking its guard, so an invalid key fails
		/// before any engine work starts.
		/// </summary>
		private void RTKCheck() {
		  if (!rtk_pass) {
			FtpClient.LicenseHelper.j(11, typeof(Sslclient), rtk);
			rtk_pass = true;
		  }
		}

		#endregion

		/// <summary>
		/// Runs on every Dispose call, unlike the guard disposal below. lob is nulled so the
		/// license is released only once.
		/// </summary>
		void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		///   Destroys this SSLClient class instance and frees any resources it may consume.
		/// </summary>
		/// <remarks>Internal only. Use Dispose instead.</remarks>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
				// The disposed flag makes semaphore disposal happen once. The async methods test
				// the same flag and skip WaitAsync/Release once it is set, so calls made after
				// Dispose do not touch disposed semaphores.
				if (!disposed) {
					disposed = true;
					this.ChangeRecordLengthGuard.Dispose();
					this.ConfigGuard.Dispose();
					this.ConnectGuard.Dispose();
					this.ConnectToGuard.Dispose();
					this.DisconnectGuard.Dispose();
					this.DoEventsGuard.Dispose();
					this.GetLineGuard.Dispose();
					this.InterruptGuard.Dispose();
					this.PauseDataGuard.Dispose();
					this.ProcessDataGuard.Dispose();
					this.ResetGuard.Dispose();
					this.SendGuard.Dispose();
					this.SendBytesGuard.Dispose();
					this.SendFileGuard.Dispose();
					this.SendLineGuard.Dispose();
					this.SendTextGuard.Dispose();
					this.SetReceiveStreamGuard.Dispose();
					this.SetSendStreamGuard.Dispose();
					this.StartSSLGuard.Dispose();
				}
			} finally {
				// Runs even if releasing the engine or guards throws, so the Component base still
				// removes itself from its container.
				base.Dispose(disposing);
			}
		}

		#region Events
		
		/// <summary>
		///   This event is fired immediately after a connection completes (or fails).
		/// </summary>
		/// <remarks>
		/// If the connection was made without any errors, StatusCode will be 0 and Description will be "OK". Otherwise, StatusCode will contain an error code and Description will contain an explanation of the error.
		/// </remarks>
		[Description("This event is fired immediately after a connection completes (or fails).")]
		public event System.EventHandler<SslclientConnectedEventArgs> OnConnected;

		/// <summary>
		/// For internal use.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description) {
			// Common pattern for all Fire* methods. Args are built only when a handler is
			// attached. The engine's charset is copied so string accessors on the args decode
			// bytes the same way the component does.
			if (OnConnected != null) {
				SslclientConnectedEventArgs e = new SslclientConnectedEventArgs();
				e.Charset = obj.p();
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					// Marshals to InvokeThrough only when it is set and differs from the current
					// context. Raising directly when already on that context avoids InvokeEvent
					// blocking a thread while waiting for work posted to itself.
					if (this.invoker != null && this.invoker != SynchronizationContext.Current)
					{
						InvokeEvent(OnConnected, e);
					}
					else
					{
						OnConnected(this, e);
					}
				} catch (Exception e1) {
					FtpClient.EngineException err = new FtpClient.EngineException(e1, -1, "An unhandled error occurred in the Connected event handler: " + e1.Message);
					ReportEventError(err);
					obj.s(err);
				}
			}
		}

		/// <summary>
		///   This event is fired to indicate changes in the connection state.
		/// </summary>
		/// <remarks>
		/// The SSLClient class uses this event to notify the application of the major steps in establishing a connection. Possible values are:
		///		<list type="table">
		///			<listheader>
		///				<term>State</term>
		///				<description>Meaning</description>
		///			</listheader>
		///			<item>
		///				<term>cseDNSQuery</term>
		///				<description>A Domain Name Service (DNS) query has be sent.</description>
		///			</item>
		///			<item>
		///				<term>cseDNSResponse</term>
		///				<description>A response to a DNS query has been received.</description>
		///			</item>
		///			<item>
		///				<term>cseHostResolved</term>
		///				<description>A host has been resolved via the Domain Name Service (DNS).</description>
		///			</item>
		///			<item>
		///				<term>cseClose</term>
		///				<description>The connection with the remote host has been closed.</description>
		///			</item>
		///			<item>
		///				<term>cseConnected</term>
		///				<description>A connection has been established.</description>
		///			</item>
		///			<item>
		///				<term>cseSocketCreated</term>
		///				<description>A socket handle has been allocated.</description>
		///			</item>
		///			<item>
		///				<term>cseFirewallConnected</term>
		///				<description>The component has connected to the firewall system.</description>
		///			</item>
		///			<item>
		///				<term>cseFirewallConnecting</term>
		///				<description>The component is connecting to the firewall system.</description>
		///			</item>
		///			<item>
		///				<term>cseConnectionRequest</term>
		///				<description>The client is requesting a connection.</description>
		///			</item>
		///			<item>
		///				<term>cseConnectionRequestMSTunnel</term>
		///				<description>The client is requesting a Microsoft tunnel.</description>
		///			</item>
		///			<item>
		///				<term>cseResolvingHost</term>
		///				<description>The component is resolving a host name through the DNS.</description>
		///			</item>
		///			<item>
		///				<term>cseHostResolved</term>
		///				<description>The component has successfully resolved a host.</description>
		///			</item>
		///		</list>
		/// 
		/// </remarks>
		[Description("This event is fired to indicate changes in the connection state.")]
		public event System.EventHandler<SslclientConnectionStatusEventArgs> OnConnectionStatus;

		/// <summary>
		/// For internal use.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (OnConnectionStatus != null) {
				SslclientConnectionStatusEventArgs e = new SslclientConnectionStatusEventArgs();
				e.Charset = obj.p();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current)
					{
						InvokeEvent(OnConnectionStatus, e);
					}
					else
					{
						OnConnectionStatus(this, e);
					}
				} catch (Exception e1) {
					FtpClient.EngineException err = new FtpClient.EngineException(e1, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + e1.Message);
					ReportEventError(err);
					obj.s(err);
				}
			}
		}

		/// <summary>
		///   This event is fired when data (complete lines) come in.
		/// </summary>
		/// <remarks>
		///   Text holds the incoming data; EOL indicates whether an end of line was found.
		/// </remarks>
		[Description("This event is fired when data (complete lines) come in.")]
		public event System.EventHandler<SslclientDataInEventArgs> OnDataIn;

		/// <summary>
		/// For internal use.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDataIn(byte[] text, bool EOL) {
			if (OnDataIn != null) {
				SslclientDataInEventArgs e = new SslclientDataInEventArgs();
				e.Charset = obj.p();
				e._TextB = text;
				e._EOL = EOL;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current)
					{
						InvokeEvent(OnDataIn, e);
					}
					else
					{
						OnDataIn(this, e);
					}
				} catch (Exception e1) {
					FtpClient.EngineException err = new FtpClient.EngineException(e1, -1, "An unhandled error occurred in the DataIn event handler: " + e1.Message);
					ReportEventError(err);
					obj.s(err);
				}
			}
		}

		/// <summary>
		///   This event is fired when a connection is closed.
		/// </summary>
		/// <remarks>
		///   The Disconnected event is fired when a connection is closed, either through an error or by the remote host closing the connection.
		///   Check the StatusCode and Description parameters to determine whether or not the disconnection was caused by an error.
		/// </remarks>
		[Description("This event is fired when a connection is closed.")]
		public event System.EventHandler<SslclientDisconnectedEventArgs> OnDisconnected;

		/// <summary>
		/// For internal use.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description) {
			if (OnDisconnected != null) {
				SslclientDisconnectedEventArgs e = new SslclientDisconnectedEventArgs();
				e.Charset = obj.p();
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current)
					{
						InvokeEvent(OnDisconnected, e);
					}
					else
					{
						OnDisconnected(this, e);
					}
				} catch (Exception e1) {
					FtpClient.EngineException err = new FtpClient.EngineException(e1, -1, "An unhandled error occurred in the Disconnected event handler: " + e1.Message);
					ReportEventError(err);
					obj.s(err);
				}
			}
		}

		/// <summary>
		///   Information about errors during data delivery.
		/// </summary>
		/// <remarks>
		///   The Error event is fired in case of exceptional conditions during data delivery. ErrorCode contains an error code and Description contains an explanation of the error.
		/// </remarks>
		[Description("Information about errors during data delivery.")]
		public event System.EventHandler<SslclientErrorEventArgs> OnError;

		/// <summary>
		/// For internal use.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				SslclientErrorEventArgs e = new SslclientErrorEventArgs();
				e.Charset = obj.p();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current)
					{
						InvokeEvent(OnError, e);
					}
					else
					{
						OnError(this, e);
					}
				} catch (Exception e1) {
					// Unlike the other Fire* methods, this one does not call ReportEventError, so
					// a throwing Error handler is not fed back into OnError again.
					FtpClient.EngineException err = new FtpClient.EngineException(e1, -1, "An unhandled error occurred in the Error event handler: " + e1.Message);
					obj.s(err);
				}
			}
		}
		/// <summary>
		///   This event is fired when the component is ready to send data.
		/// </summary>
		/// <remarks>
		///   The ReadyToSend event will fire every time the component is ready to send more data, unless Send, SendText, or SendFile was just called and the ReadyToSend event has not yet fired.
		/// </remarks>
		[Description("This event is fired when the component is ready to send data.")]
		public event System.EventHandler<SslclientReadyToSendEventArgs> OnReadyToSend;

		/// <summary>
		/// For internal use.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireReadyToSend() {
			if (OnReadyToSend != null) {
				SslclientReadyToSendEventArgs e = new SslclientReadyToSendEventArgs();
				e.Charset = obj.p();
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current)
					{
						InvokeEvent(OnReadyToSend, e);
					}
					else
					{
						OnReadyToSend(this, e);
					}
				} catch (Exception e1) {
					FtpClient.EngineException err = new FtpClient.EngineException(e1, -1, "An unhandled error occurred in the ReadyToSend event handler: " + e1.Message);
					ReportEventError(err);
					obj.s(err);
				}
			}
		}

		/// <summary>
		///   Fired after the server presents its certificate to the client.
		/// </summary>
		/// <remarks>When the server presents a certificate to the client in the SSL/TLS handshake, the component will check the certificate's validity by examining the certificate itself and its chain of authority. If this check fails, the Status variable is filled with a brief explanation of the problem.
		/// The Accept parameter is used to indicate whether the certificate will be accepted or not.
		/// If the certificate issuer is unknown to the component, the CertEncoded parameter can be examined and validated using a third-party cryptographic component.
		/// </remarks>
		[Description("Fired after the server presents its certificate to the client.")]
		public event System.EventHandler<SslclientSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;

		/// <summary>
		/// For internal use.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[]certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			// accept is a one-element array used as an in/out parameter. The engine's initial
			// verdict goes in, and the handler's Accept value is copied back after the handler
			// runs, even if the handler threw. Because InvokeEvent waits for the posted handler,
			// the value read here is the one the handler set.
			if (OnSSLServerAuthentication != null) {
				SslclientSSLServerAuthenticationEventArgs e = new SslclientSSLServerAuthenticationEventArgs();
				e.Charset = obj.p();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current)
					{
						InvokeEvent(OnSSLServerAuthentication, e);
					}
					else
					{
						OnSSLServerAuthentication(this, e);
					}
				} catch (Exception e1) {
					FtpClient.EngineException err = new FtpClient.EngineException(e1, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + e1.Message);
					ReportEventError(err);
					obj.s(err);
				}
				accept[0] = e._Accept;
			}
		}

		/// <summary>
		///   Shows the progress of the secure connection.
		/// </summary>
		/// <remarks>
		///   This event is fired to keep the application informed of the progress of the secure connection. It returns an informational message.
		/// </remarks>
		[Description("Shows the progress of the secure connection.")]
		public event System.EventHandler<SslclientSSLStatusEventArgs> OnSSLStatus;

		/// <summary>
		/// For internal use.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
				SslclientSSLStatusEventArgs e = new SslclientSSLStatusEventArgs();
				e.Charset = obj.p();
				e._Message = message;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current)
					{
						InvokeEvent(OnSSLStatus, e);
					}
					else
					{
						OnSSLStatus(this, e);
					}
				} catch (Exception e1) {
					FtpClient.EngineException err = new FtpClient.EngineException(e1, -1, "An unhandled error occurred in the SSLStatus event handler: " + e1.Message);
					ReportEventError(err);
					obj.s(err);
				}
			}
		}

		/// <summary>
		/// Invokes OnError directly on the current thread, even when InvokeThrough is set. Charset
		/// is not set on these args.
		/// </summary>
		private void ReportEventError(FtpClient.EngineException ce) {
			if (this.OnError != null) {
				SslclientErrorEventArgs errArgs = new SslclientErrorEventArgs();
				errArgs._ErrorCode = ce.P();
				errArgs._Description = ce.X();
				this.OnError(this, errArgs);
			}
		}
		#endregion

		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[DefaultValue(null)]
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Threading.SynchronizationContext InvokeThrough {
			get { return this.invoker; }
			set { this.invoker = value; }
		}
		private System.Threading.SynchronizationContext invoker;

		/// <summary>
		/// Makes a marshaled event synchronous. The handler is posted to the target context, and
		/// this thread polls every 10 ms until it has run. Changes the handler makes to the args
		/// are therefore visible when the Fire* method continues. An exception thrown by the
		/// handler is kept by the posted delegate and rethrown here, so it reaches
		/// the Fire* method's catch; finally still ends the wait.
		/// </summary>
		private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
			lock (syncObj)
			{
				bool finished = false;

				System.Exception handlerError = null;
				this.invoker.Post(delegate(object obj) {
					try
					{
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
					}
					catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
					finally
					{
						finished = true;
					}
				}, null);

				while (!finished)
				{
					FtpClient.ThreadWaiter.a(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}

		/// <summary>
		///   Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		/// <remarks>
		///   Get or set an object that can be used to synchronize access to this component.
		/// </remarks>
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]		
		public object SyncRoot {
			// Stored in and read from the engine. This class does not lock on it.
			set { obj.m(value); }
			get { return obj.X(); }
		}

		/// <summary>
		///   This property enables or disables data reception (the DataIn event).
		/// </summary>
		/// <remarks>
		///   This property indicates whether data reception is enabled. By default, data reception is enabled.
		/// </remarks>
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SSLClient")]
		[DefaultValue(true)]
		[Description("This property enables or disables data reception (the DataIn event).")]		
		public bool AcceptData {
			get { 
				try { 
					return obj.mo();
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
		}
		
		/// <summary>
		///   This property includes the number of bytes actually sent after an assignment to DataToSend .
		/// </summary>
		/// <remarks>
		///   This property includes the number of bytes actually sent. It is read-only and may not always be up to date.
		/// </remarks>
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SSLClient")]
		[DefaultValue(0)]
		[ReadOnly(true)]
		[Description("This property includes the number of bytes actually sent after an assignment to DataToSend .")]		
		public int BytesSent {
			get { 
				try { 
					return obj.aa();
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
		}
		
		/// <summary>
		///   This property triggers a connection or disconnection.
		/// </summary>
		/// <remarks>
		///   This property indicates whether the component is connected. Use Connect or ConnectTo to establish a connection and Disconnect to close it.
		///   Before connecting, the RemoteHost property must be set to a valid host name or IP address, and RemotePort must be set to the valid port number of the host.
		/// </remarks>
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SSLClient")]
		[DefaultValue(false)]
		[Description("This property triggers a connection or disconnection.")]		
		public bool Connected {
			get { 
				try { 
					return obj.ax();
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
		}
		
		/// <summary>
		///   This property is used to break the incoming data stream into chunks separated by EOL .
		/// </summary>
		/// <remarks>
		/// The SSLClient and the remote server send data by a series of lines. Each line is terminated by a character or sequence of characters, as determined by EOL.
		/// For a line-oriented protocol (such as HTTP and SMTP), the EOL property should normally be set to the sequence CRLF (Carriage Return/Linefeed , or chr(13) &amp; chr(10) in Visual Basic).
		/// </remarks>
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SSLClient")]
		[Description("This property is used to break the incoming data stream into chunks separated by EOL .")]		
		public byte[] EOLBytes {
			// The engine's array is returned directly. The setter clones, so later changes to the
			// caller's array do not alter the delimiter.
			get { 
				try { 
					return obj.mf();
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
			set { 
				try { 
					obj.jB( value == null ? null : (byte[])value.Clone());
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
		}

		/// <summary>
		///   This property is used to break the incoming data stream into chunks separated by EOL .
		/// </summary>
		/// <remarks>
		/// The SSLClient and the remote server send data by a series of lines. Each line is terminated by a character or sequence of characters, as determined by EOL.
		/// For a line-oriented protocol (such as HTTP and SMTP), the EOL property should normally be set to the sequence CRLF (Carriage Return/Linefeed , or chr(13) &amp; chr(10) in Visual Basic).
		/// </remarks>
		[Browsable(true)]
		[Category("SSLClient")]
		[DefaultValue("")]
		[Description("This property is used to break the incoming data stream into chunks separated by EOL .")]
		public string EOL {
			// Converted with the engine's current charset, so changing the charset changes how the
			// same EOL bytes read as a string.
			get { 
				try { 
					return FtpClient.TextCodec.i(obj.mf(), obj.p());
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
			set { 
				try { 
					obj.jB(FtpClient.TextCodec.F(value, obj.p()));
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
		}

		/// <summary>
		/// Only bytes value[offset .. offset+length) become the delimiter. For example, offset 2
		/// and length 2 on {0,0,13,10} give CRLF.
		/// </summary>
		public void SetEOL(byte[] value, int offset, int length) {
			try { 
				obj.jB(FtpClient.ByteSlicer.q(value, offset, length));
			} catch (FtpClient.EngineException e) { 
				throw new GardeLiaSslclientException(e);
			}
		}
		
		/// <summary>
		///   A set of properties related to firewall access.
		/// </summary>
		/// <remarks>
		///   These properties apply when the control is used inside an application being run on a computer that depends on a firewall computer to log on to the Internet.  An application situated inside a protected network runs this way.
		/// </remarks>
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("SSLClient")]
		[Description("A set of properties related to firewall access.")]		
		public Firewall Firewall {
			get { 
				try { 
					FtpClient.FirewallSettings2 val = obj.mA();
					return val == null ? null : new Firewall(val);
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
			set { 
				try { 
						obj.jK(value == null ? null : value.Unwrap());
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
		}
		/// <summary>
		/// Tells the designer to serialize Firewall only when the engine returns a non-null value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall()
		{
			return (this.Firewall != null);
		}
		
		/// <summary>
		///   When True, KEEPALIVE packets are enabled (for long connections).
		/// </summary>
		/// <remarks>
		///   This property, if true, keeps a connection alive even when idle. If false, the connection will be closed when idle.
		/// </remarks>
		[Browsable(true)]
		[Category("SSLClient")]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("When True, KEEPALIVE packets are enabled (for long connections).")]		
		public bool KeepAlive {
			get { 
				try { 
					return obj.aQ();
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
			set { 
				try { 
					obj.xG(value);
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
		}
		
		/// <summary>
		///   When set to True, this property ensures that connections are terminated gracefully.
		/// </summary>
		/// <remarks>
		///   When set to True, this property ensures that connections are terminated gracefully instead of abortively. Normally, connections are closed gracefully, with all data transmission completed before the connection is closed.
		/// </remarks>
		[Browsable(true)]
		[Category("SSLClient")]
		[DefaultValue(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("When set to True, this property ensures that connections are terminated gracefully.")]		
		public bool Linger {
			get { 
				try { 
					return obj.uD();
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
			set { 
				try { 
					obj.Go(value);
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
		}
		
		/// <summary>
		///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		/// <remarks>
		///   LocalHost is used to specify the name of the local host or user-assigned IP interface through which connections are initiated or accepted. If LocalHost is not specified, the default interface is used.
		///   If LocalHost is specified, whether prior to, or at connect/listen time, the instance will bind the socket to the specified interface. This is useful for multi-homed hosts that have multiple IP interfaces and can accept connections through any of them.
		/// </remarks>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SSLClient")]
		[DefaultValue("")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]		
		public string LocalHost {
			get { 
				try { 
					return obj.xZ();
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
			set { 
				try { 
					obj.xm(value);
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
		}
		
		/// <summary>
		///   The TCP port in the local host where the component binds.
		/// </summary>
		/// <remarks>
		///   This property can be used to specify a local port number to be used when making a connection.
		///   When LocalPort is 0 (default) on connect, the component allows the underlying service provider to assign a port number at the time the connection is established.
		/// </remarks>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SSLClient")]
		[DefaultValue(0)]
		[Description("The TCP port in the local host where the component binds.")]		
		public int LocalPort {
			get { 
				try { 
					return obj.aD();
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
			set { 
				try { 
					obj.xI(value);
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
		}
		
		/// <summary>
		///   This property indicates whether the component is ready to send data.
		/// </summary>
		/// <remarks>
		///Use this property to find out whether the component is ready to send data.
		///When using connection-oriented protocols, it is important to make sure that no data is sent until all the data previously sent has been received by the remote host. When ReadyToSend is true, a call to Send, SendText, or SendFile will initiate data transfer. When the component is not ready to accept data, any attempt to send data will cause the component to throw an exception.
		///The ReadyToSend event is fired every time the component becomes ready to send data. The component becomes ready to accept data after a Connected event has fired or an asynchronous data send has completed.
		///</remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SSLClient")]
		[DefaultValue(false)]
		[ReadOnly(true)]
		[Description("This property indicates whether the component is ready to send data.")]		
		public bool ReadyToSend {
			get { 
				try { 
					return obj.mQ();
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
		}
		
		/// <summary>
		///   This property includes the length of received data records.
		/// </summary>
		/// <remarks>
		///   The RecordLength property contains the length of the records read in from the transport stream.
		///   If zero, the component is in line mode and will fire DataIn every time a complete line is read.
		///   If non-zero, the component will try to read exactly RecordLength number of bytes and fire DataIn with bytes that were actually read, whether or not it encounters a complete line.
		///   Use ChangeRecordLength to change it. The default value for RecordLength is 0.
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SSLClient")]
		[DefaultValue(0)]
		[Description("This property includes the length of received data records.")]		
		public int RecordLength {
			get { 
				try { 
					return obj.mZ();
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
		}
		
		/// <summary>
		///   This property includes the address of the remote host. Domain names are resolved to IP addresses.
		/// </summary>
		/// <remarks>
		///   This property is marked as browsable at design-time on the property window.
		///   If it is specified in the properties window the value can be a host name resolvable via DNS or a standard IP address in dotted value.
		/// </remarks>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SSLClient")]
		[DefaultValue("")]
		[Description("This property includes the address of the remote host. Domain names are resolved to IP addresses.")]		
		public string RemoteHost {
			get { 
				try { 
					return obj.mj();
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
			set { 
				try { 
					obj.xE(value);
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
		}
		
		/// <summary>
		///   This property includes the Transmission Control Protocol (TCP) port in the remote host.
		/// </summary>
		/// <remarks>
		///   This property is set to the port number of the remote host for communications. You must set it before connecting to a remote host.
		/// </remarks>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SSLClient")]
		[DefaultValue(0)]
		[Description("This property includes the Transmission Control Protocol (TCP) port in the remote host.")]		
		public int RemotePort {
			get { 
				try { 
					return obj.ms();
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
			set { 
				try { 
					obj.jR(value);
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
		}
		
		/// <summary>
		///   This property includes a special mode for line-oriented protocols.
		/// </summary>
		/// <remarks>
		/// If SingleLineMode is set to true, incoming EOL s within a DataIn event will not cause the event to fire and will be added to TextB instead.
		/// This mode is useful for some protocols (such as Internet Relay Chat).
		///</remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SSLClient")]
		[DefaultValue(false)]
		[Description("This property includes a special mode for line-oriented protocols.")]		
		public bool SingleLineMode {
			get { 
				try { 
					return obj.Dl();
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
			set { 
				try { 
					obj.sa(value);
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
		}
		
		/// <summary>
		///   Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		/// </summary>
		/// <remarks>
		/// Specify the certificate the server must use as a <ssleditor>Certificate</ssleditor> type.
		/// 
		/// There are two ways to accept a server certificate that does not validate.
		/// 
		/// In the SSLServerAuthentication event, set Accept to true. This will let the component know that the client accepts the server certificate and the SSL/TLS handshake will complete as expected.
		/// 
		/// As an alternative, you may specify which server certificate to accept before the handshake takes place by specifying the server certificate via this property. The component will automatically accept this server certificate even if an error is discovered with it. No SSLServerAuthentication event will be fired.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("SSLClient")]
		[Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]		
		public Certificate SSLAcceptServerCert {
			get { 
				try { 
					FtpClient.CertificateHandle2 val = obj.xj();
					return val == null ? null : new Certificate(val);
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
			set { 
				try { 
						obj.jx(value == null ? null : value.Unwrap());
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
		}
		/// <summary>
		/// Serialized only when a certificate is set. The same rule applies to SSLCert below.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return (this.SSLAcceptServerCert != null);
		}
		
		/// <summary>
		///   The certificate to be used during SSL negotiation.
		/// </summary>
		/// <remarks>
		/// This property contains the certificate that will be presented to the server during the SSL or TLS handshake if requested. 
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("SSLClient")]
		[Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("The certificate to be used during SSL negotiation.")]		
		public Certificate SSLCert {
			get { 
				try { 
					FtpClient.CertificateHandle2 val = obj.xg();
					return val == null ? null : new Certificate(val);
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
			set { 
				try { 
						obj.jj(value == null ? null : value.Unwrap());
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return (this.SSLCert != null);
		}
		
		/// <summary>
		///   This specifies the SSL/TLS implementation to use.
		/// </summary>
		/// <remarks>
		/// This property specifies the SSL/TLS implementation to use. The default is sslpAutomatic.
		/// </remarks>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SSLClient")]
		[DefaultValue(SslclientSSLProviders.sslpAutomatic)]
		[Description("This specifies the SSL/TLS implementation to use.")]		
		public SslclientSSLProviders SSLProvider {
			get { 
				try { 
					return (SslclientSSLProviders) obj.xo();
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
			set { 
				try { 
					obj.js((int)value);
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
		}
		
		/// <summary>
		///   The server certificate for the last established connection.
		/// </summary>
		/// <remarks>
		/// When the connection is secure, this property contains the server certificate.  Otherwise, this property will contain a null Certificate object. This property is read-only.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("SSLClient")]
		[ReadOnly(true)]
		[Description("The server certificate for the last established connection.")]		
		public Certificate SSLServerCert {
			get { 
				try { 
					FtpClient.CertificateHandle2 val = obj.mD();
					return val == null ? null : new Certificate(val);
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
		}
		/// <summary>
		/// SSLServerCert is runtime-only, so it is never written by the designer.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			return (false);
		}
		
		/// <summary>
		///   A timeout for the component.
		/// </summary>
		/// <remarks>
		/// This property specifies a timeout for the component. The default value for the Timeout property is 60 seconds. If the Timeout property is set to 0, control returns immediately to your program after a connect or send operation. Any resulting up-calls are still made, however, as data becomes available.
		///</remarks>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SSLClient")]
		[DefaultValue(60)]
		[Description("A timeout for the component.")]		
		public int Timeout {
			get { 
				try { 
					return ((FtpClient.ITimeoutProvider) obj).o();
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
			set { 
				try { 
					obj.U(value);
				} catch (FtpClient.EngineException e) { 
					throw new GardeLiaSslclientException(e);
				}
			}
		}
		

  public Task ChangeRecordLength(int recordLength) {
    return ChangeRecordLength(recordLength, CancellationToken.None);
  }

  /// <summary>
  /// Same shape as every async method below. RTKCheck runs first, then this method's own semaphore
  /// (count 1) is taken. If WaitAsync is cancelled, it throws before the try, so nothing is
  /// released that was not taken. The token is handed to the engine for this call only and reset to
  /// None in finally so it cannot cancel a later call. Each method has its own guard, so two calls
  /// to the same method are serialized, but different methods may run concurrently.
  /// </summary>
  public async Task ChangeRecordLength(int recordLength, CancellationToken cancellationToken) {

    RTKCheck();
    if (!disposed) await ChangeRecordLengthGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.Gs(recordLength);
    }
    catch (FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaSslclientException(e);
    }
    finally {
      obj.c(CancellationToken.None);
	  if (!disposed) ChangeRecordLengthGuard.Release();
    }
  }

  public Task<string> Config(string configurationString) {
    return Config(configurationString, CancellationToken.None);
  }

  public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {

	// These keys are answered locally without the license check, the guard or the engine, so they
	// work even before a runtime key is valid.
	if (configurationString=="NodeID") {
		return FtpClient.NodeIdentity2.g();
	}
	if (configurationString=="BuildInfo") {
		return "22.0.8648";
	}
	if (configurationString=="MajorVersion") {
		return "22";
	}
	if (configurationString=="LicenseInfo") {
		return FtpClient.LicenseHelper.j(11, typeof(Sslclient), rtk, "");
	}
	// TrimStart with an empty array trims leading whitespace. A UseFIPSCompliantAPI setting,
	// recognized case-insensitively and only with an '=' after the first character, triggers an
	// extra license call before the normal check.
	if (configurationString != null) {
		if (configurationString.TrimStart(new char[]{}).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
			FtpClient.LicenseHelper.t(rtk);
		}
	}
	this.RTKCheck();

    if (!disposed) await ConfigGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      string r__ = await obj.k(configurationString);
      return r__;
    }
    catch (FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaSslclientException(e);
    }
    finally {
      obj.c(CancellationToken.None);
	  if (!disposed) ConfigGuard.Release();
    }
  }

  public Task Connect() {
    return Connect(CancellationToken.None);
  }

  public async Task Connect(CancellationToken cancellationToken) {

    RTKCheck();
    if (!disposed) await ConnectGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.xl();
    }
    catch (FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaSslclientException(e);
    }
    finally {
      obj.c(CancellationToken.None);
	  if (!disposed) ConnectGuard.Release();
    }
  }

  public Task ConnectTo(String host, int port) {
    return ConnectTo(host, port, CancellationToken.None);
  }

  public async Task ConnectTo(String host, int port, CancellationToken cancellationToken) {

    RTKCheck();
    if (!disposed) await ConnectToGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.m(host, port);
    }
    catch (FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaSslclientException(e);
    }
    finally {
      obj.c(CancellationToken.None);
	  if (!disposed) ConnectToGuard.Release();
    }
  }

  public Task Disconnect() {
    return Disconnect(CancellationToken.None);
  }

  public async Task Disconnect(CancellationToken cancellationToken) {

    RTKCheck();
    if (!disposed) await DisconnectGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.xf();
    }
    catch (FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaSslclientException(e);
    }
    finally {
      obj.c(CancellationToken.None);
	  if (!disposed) DisconnectGuard.Release();
    }
  }

  public Task DoEvents() {
    return DoEvents(CancellationToken.None);
  }

  public async Task DoEvents(CancellationToken cancellationToken) {

    RTKCheck();
    if (!disposed) await DoEventsGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.t();
    }
    catch (FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaSslclientException(e);
    }
    finally {
      obj.c(CancellationToken.None);
	  if (!disposed) DoEventsGuard.Release();
    }
  }

  public Task<string> GetLine() {
    return GetLine(CancellationToken.None);
  }

  public async Task<string> GetLine(CancellationToken cancellationToken) {

    RTKCheck();
    if (!disposed) await GetLineGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      string r__ = await obj.my();
      return r__;
    }
    catch (FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaSslclientException(e);
    }
    finally {
      obj.c(CancellationToken.None);
	  if (!disposed) GetLineGuard.Release();
    }
  }

  public Task Interrupt() {
    return Interrupt(CancellationToken.None);
  }

  public async Task Interrupt(CancellationToken cancellationToken) {

    RTKCheck();
    if (!disposed) await InterruptGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.xk();
    }
    catch (FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaSslclientException(e);
    }
    finally {
      obj.c(CancellationToken.None);
	  if (!disposed) InterruptGuard.Release();
    }
  }

  public Task PauseData() {
    return PauseData(CancellationToken.None);
  }

  public async Task PauseData(CancellationToken cancellationToken) {

    RTKCheck();
    if (!disposed) await PauseDataGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.mE();
    }
    catch (FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaSslclientException(e);
    }
    finally {
      obj.c(CancellationToken.None);
	  if (!disposed) PauseDataGuard.Release();
    }
  }

  public Task ProcessData() {
    return ProcessData(CancellationToken.None);
  }

  public async Task ProcessData(CancellationToken cancellationToken) {

    RTKCheck();
    if (!disposed) await ProcessDataGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.mH();
    }
    catch (FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaSslclientException(e);
    }
    finally {
      obj.c(CancellationToken.None);
	  if (!disposed) ProcessDataGuard.Release();
    }
  }

  public Task Reset() {
    return Reset(CancellationToken.None);
  }

  public async Task Reset(CancellationToken cancellationToken) {

    RTKCheck();
    if (!disposed) await ResetGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.xR();
    }
    catch (FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaSslclientException(e);
    }
    finally {
      obj.c(CancellationToken.None);
	  if (!disposed) ResetGuard.Release();
    }
  }

  public Task Send(byte[] text) {
    return Send(text, CancellationToken.None);
  }

  public async Task Send(byte[] text, CancellationToken cancellationToken) {

    RTKCheck();
    if (!disposed) await SendGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.ja(text);
    }
    catch (FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaSslclientException(e);
    }
    finally {
      obj.c(CancellationToken.None);
	  if (!disposed) SendGuard.Release();
    }
  }

  public Task SendBytes(byte[] data) {
    return SendBytes(data, CancellationToken.None);
  }

  public async Task SendBytes(byte[] data, CancellationToken cancellationToken) {

    RTKCheck();
    if (!disposed) await SendBytesGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.xn(data);
    }
    catch (FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaSslclientException(e);
    }
    finally {
      obj.c(CancellationToken.None);
	  if (!disposed) SendBytesGuard.Release();
    }
  }

  /// <summary>
  /// This overload takes no token and does not set one on the engine. Only the bytes data[offset ..
  /// offset+lenData) are sent. It shares SendBytesGuard with the other SendBytes overload, so the
  /// two never run at once.
  /// </summary>
  public async Task SendBytes(byte[] data, int offset, int lenData) {

    RTKCheck();
    if (!disposed) await SendBytesGuard.WaitAsync();
    try {
      await obj.s(data, offset, lenData);
    }
    catch (FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaSslclientException(e);
    }
    finally {
	  if (!disposed) SendBytesGuard.Release();
    }
  }

  public Task SendFile(string fileName) {
    return SendFile(fileName, CancellationToken.None);
  }

  public async Task SendFile(string fileName, CancellationToken cancellationToken) {

    RTKCheck();
    if (!disposed) await SendFileGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.jm(fileName);
    }
    catch (FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaSslclientException(e);
    }
    finally {
      obj.c(CancellationToken.None);
	  if (!disposed) SendFileGuard.Release();
    }
  }

  public Task SendLine(string text) {
    return SendLine(text, CancellationToken.None);
  }

  public async Task SendLine(string text, CancellationToken cancellationToken) {

    RTKCheck();
    if (!disposed) await SendLineGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.jc(text);
    }
    catch (FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaSslclientException(e);
    }
    finally {
      obj.c(CancellationToken.None);
	  if (!disposed) SendLineGuard.Release();
    }
  }

  public Task SendText(string text) {
    return SendText(text, CancellationToken.None);
  }

  public async Task SendText(string text, CancellationToken cancellationToken) {

    RTKCheck();
    if (!disposed) await SendTextGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.xp(text);
    }
    catch (FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaSslclientException(e);
    }
    finally {
      obj.c(CancellationToken.None);
	  if (!disposed) SendTextGuard.Release();
    }
  }

  public Task SetReceiveStream(System.IO.Stream receiveStream) {
    return SetReceiveStream(receiveStream, CancellationToken.None);
  }

  public async Task SetReceiveStream(System.IO.Stream receiveStream, CancellationToken cancellationToken) {

    RTKCheck();
    if (!disposed) await SetReceiveStreamGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      // The stream is cast to the engine's adapter type. Any other Stream raises
      // InvalidCastException. That exception is not an EngineException, so it propagates
      // unwrapped, while finally still releases the guard. The same applies to SetSendStream.
      await obj.xW((FtpClient.StreamAdapter)receiveStream);
    }
    catch (FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaSslclientException(e);
    }
    finally {
      obj.c(CancellationToken.None);
	  if (!disposed) SetReceiveStreamGuard.Release();
    }
  }

  public Task SetSendStream(System.IO.Stream sendStream) {
    return SetSendStream(sendStream, CancellationToken.None);
  }

  public async Task SetSendStream(System.IO.Stream sendStream, CancellationToken cancellationToken) {

    RTKCheck();
    if (!disposed) await SetSendStreamGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.ju((FtpClient.StreamAdapter)sendStream);
    }
    catch (FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaSslclientException(e);
    }
    finally {
      obj.c(CancellationToken.None);
	  if (!disposed) SetSendStreamGuard.Release();
    }
  }

  public Task StartSSL() {
    return StartSSL(CancellationToken.None);
  }

  public async Task StartSSL(CancellationToken cancellationToken) {

    RTKCheck();
    if (!disposed) await StartSSLGuard.WaitAsync(cancellationToken);
    try {
      obj.c(cancellationToken);
      await obj.xi();
    }
    catch (FtpClient.EngineException e) {
      CheckCancelException(e);
      throw new GardeLiaSslclientException(e);
    }
    finally {
      obj.c(CancellationToken.None);
	  if (!disposed) StartSSLGuard.Release();
    }
  }

/// <summary>
/// One SemaphoreSlim(1,1) per public async method, each used as an async mutex for that method
/// only. All of them are disposed together in Dispose.
/// </summary>
private System.Threading.SemaphoreSlim ChangeRecordLengthGuard = new System.Threading.SemaphoreSlim(1,1);

private System.Threading.SemaphoreSlim ConfigGuard = new System.Threading.SemaphoreSlim(1,1);

private System.Threading.SemaphoreSlim ConnectGuard = new System.Threading.SemaphoreSlim(1,1);

private System.Threading.SemaphoreSlim ConnectToGuard = new System.Threading.SemaphoreSlim(1,1);

private System.Threading.SemaphoreSlim DisconnectGuard = new System.Threading.SemaphoreSlim(1,1);

private System.Threading.SemaphoreSlim DoEventsGuard = new System.Threading.SemaphoreSlim(1,1);

private System.Threading.SemaphoreSlim GetLineGuard = new System.Threading.SemaphoreSlim(1,1);

private System.Threading.SemaphoreSlim InterruptGuard = new System.Threading.SemaphoreSlim(1,1);

private System.Threading.SemaphoreSlim PauseDataGuard = new System.Threading.SemaphoreSlim(1,1);

private System.Threading.SemaphoreSlim ProcessDataGuard = new System.Threading.SemaphoreSlim(1,1);

private System.Threading.SemaphoreSlim ResetGuard = new System.Threading.SemaphoreSlim(1,1);

private System.Threading.SemaphoreSlim SendGuard = new System.Threading.SemaphoreSlim(1,1);

private System.Threading.SemaphoreSlim SendBytesGuard = new System.Threading.SemaphoreSlim(1,1);

private System.Threading.SemaphoreSlim SendFileGuard = new System.Threading.SemaphoreSlim(1,1);

private System.Threading.SemaphoreSlim SendLineGuard = new System.Threading.SemaphoreSlim(1,1);

private System.Threading.SemaphoreSlim SendTextGuard = new System.Threading.SemaphoreSlim(1,1);

private System.Threading.SemaphoreSlim SetReceiveStreamGuard = new System.Threading.SemaphoreSlim(1,1);

private System.Threading.SemaphoreSlim SetSendStreamGuard = new System.Threading.SemaphoreSlim(1,1);

private System.Threading.SemaphoreSlim StartSSLGuard = new System.Threading.SemaphoreSlim(1,1);

	}

}
