/*
 * Exposes a multi-client TCP server as a designer-friendly Component with task-based methods and
 * awaitable events, and hands the networking itself to one StreamChannel held in obj. Properties
 * pass their values straight through to obj and rethrow any MailException as IPWorksException.
 * Each operation method first checks for disposal and calls RTKCheck. It then takes objLock, gives
 * the channel the caller's cancellation token and awaits one channel method. Finally it resets the
 * token and releases the lock. The channel calls back into the Fire methods, which build event
 * args and await each subscribed handler in turn through InvokeHandler. They copy handler
 * decisions back into single-element arrays, and report handler failures instead of letting them
 * propagate.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace nsoftware.async.IPWorks {
	/// <summary>
	/// A simple component for creating multi-client applications.
	/// </summary>
	/// <remarks>
	/// 	<para><b>Note:</b> This component is superseded by the newer and more feature-rich TCPServerHandle component.</para>
	/// 
	/// <para>
	/// TCPServer is a simple component for creating multiple-client applications.
	/// </para>
	/// </remarks>
	[DefaultEvent("OnSSLStatus")]
	[LicenseProvider(typeof(TCPServerExtraValues))]
	public class TCPServer : Component, TlsHandshake.IServerComponent, TlsHandshake.ITcpServerEvents, TlsHandshake.IConnectionEventSink {

		/// <summary>
		/// The single channel behind every property and operation. It is created in the constructor
		/// with this instance as its event sink. If creation throws a MailException, the
		/// constructor's catch leaves it null, which is why each method tests its local copy for
		/// null as well as checking disposed. MyDispose disposes it but never clears it.
		/// </summary>
		TlsHandshake.StreamChannel obj = null;
		/// <summary>
		/// Runs event calls under objLock. Its Context is pointed back at obj after obj exists, so
		/// the runner and the channel refer to each other.
		/// </summary>
		TlsHandshake.EventCallRunner syncObj = null;

		/// <summary>
		/// Static key for LicenseManager.LockContext and UnlockContext. Only the same object can
		/// unlock the context that the constructor swaps in.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Set by Dispose(bool). Every async method checks it before doing anything. Their finally
		/// blocks check it again so they do not touch the channel's token after disposal.
		/// </summary>
		private bool disposed = false;
		/// <summary>
		/// Key string used by RTKCheck, the LicenseInfo config query and the FIPS check. It is set
		/// from the constructor argument or the RuntimeLicense setter, or cached by the
		/// RuntimeLicense getter.
		/// </summary>
		private string rtk = null;
		/// <summary>
		/// Once true, RTKCheck does nothing. It becomes true when LicenseChecker.IsLicensed()
		/// succeeds in the constructor, or after CheckRuntimeKey returns without throwing.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Holds the License returned by LicenseManager.Validate in the constructor's last branch,
		/// so that MyDispose can dispose it. It stays null in the other branches.
		/// </summary>
		private License lob = null;
		/// <summary>
		/// Backing field for InvokeThrough. While it is null, handlers run on whatever context the
		/// Fire method is running on.
		/// </summary>
		private SynchronizationContext invoker;
		/// <summary>
		/// Static value that GetHttpContext returns whenever it is non-null, without consulting
		/// GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// Decides whether the constructor takes its runtime-context license branch. Any exception
		/// is turned into null, so this lookup can never make construction throw.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase(); //If value is not null return it; otherwise call GetHttpContextBase.
			} catch { return null; }
		}

		/// <summary>
		/// As written this always returns null. GetHttpContext is therefore non-null only when
		/// httpCtx holds a value.
		/// </summary>
		private static object GetHttpContextBase() {	return null; }

		#region Constructors and Destructors
		/// <summary>
		/// Walks the InnerException chain and rethrows the first TaskCanceledException it finds.
		/// Callers then see a cancelled operation as a cancellation instead of an IPWorksException.
		/// For example, a MailException whose inner exception is a TaskCanceledException throws
		/// that inner exception. With no such link, this method returns and the caller throws the
		/// wrapper.
		/// </summary>
		private void CheckCancelException(Exception e) {
			while (e != null) {
				if (e is System.Threading.Tasks.TaskCanceledException) throw e;
				e = e.InnerException;
			}
		}

		/// <summary>
		/// Creates an instance of TCPServer.
		/// </summary>
		public TCPServer() : this(null, null) { }
		/// <summary>
		/// Passing a key selects the rtk branch of the main constructor, so the key is checked
		/// during construction unless LicenseChecker already reports a license.
		/// </summary>
		public TCPServer(string rtk) : this(null, rtk) { }
		/// <summary>
		/// The container overload registers the instance so the container can dispose it along with
		/// its other components.
		/// </summary>
		public TCPServer(IContainer container) : this(container, null) { }

		/// <summary>
		/// One lock shared by syncObj, by the Fire methods' active counters and by every async
		/// operation. As a field initializer it exists before the constructor body builds syncObj
		/// from it.
		/// </summary>
		private readonly TlsHandshake.AsyncReentrantLock objLock = new TlsHandshake.AsyncReentrantLock();
		public TCPServer(IContainer container, string rtk) {
			if (container != null) container.Add(this);
			// The setup order matters: syncObj must exist before StreamChannel is created from it,
			// and its Context can only be set once obj exists. If any step throws a MailException,
			// the remaining defaults are skipped, the empty catch absorbs the exception and
			// construction continues to the license check.
			try {
				this.syncObj = new TlsHandshake.EventCallRunner(objLock);
				this.obj = new TlsHandshake.StreamChannel(this, syncObj);
				this.syncObj.Context = this.obj;
				// The defaults pushed into the channel here line up with the DefaultValue
				// attributes on the properties that read them back. For example, 0 for
				// DefaultIdleTimeout and LocalPort, 2048 for DefaultMaxLineLength and true behind
				// Linger. The designer therefore sees a fresh instance as unchanged.
				this.obj.SetProductName("IPWorks");
				this.obj.SetBuildNumber("9785");
				this.obj.SetCertificate(new byte[0]);
				this.obj.SetDefaultIdleTimeout(0);
				this.obj.SetDefaultMaxLineLength(2048);
				this.obj.SetLocalOnly(false);
				this.obj.SetLogLevel(0);
				this.obj.SetKeepAlive(false);
				this.obj.SetBlocking(true);
				this.obj.SetLocalPort(0);
				this.obj.SetSecure(false);
				this.obj.SetSslProvider(0);
				this.obj.SetIpVersion(3);

			}
			catch (TlsHandshake.MailException e) {
			}
			// When the checker already reports a license, the constructor marks rtk_pass and
			// returns at once. No key is stored and RTKCheck never does work for this instance.
			if ((TlsHandshake.LicenseChecker.IsLicensed())) { this.rtk_pass = true; return; }
			if (rtk != null) {
				// An explicit key is stored before the check, so RuntimeLicense returns it later
				// without asking LicenseHelper again.
				this.rtk = rtk; 
				RTKCheck();
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// LicenseManager.CurrentContext is process-wide state. The lock keeps two
				// constructors from interleaving the swap and restore of that context.
				lock (typeof(LicenseManager)) {
					LicenseContext cctx = LicenseManager.CurrentContext;
					try {
						// The context is swapped to a RuntimeLicenseContext and locked with
						// licenseManagerLock before Validate runs. The returned License is
						// discarded, so lob stays null on this path.
						LicenseManager.CurrentContext = new TlsHandshake.RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(TCPServer), this);
					} 
					catch (Exception ex) {
						// A validation failure here is only written to Debug output. The instance
						// is still constructed.
						Debug.WriteLine("Error while validating the IPWorks license.\r\n" + ex.ToString());
					} 
					finally {
						// Unlocking comes before restoring, because LicenseManager rejects a
						// CurrentContext assignment while the context is locked.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = cctx;
					}
				}
			} else {
				// LicenseManager.Validate throws a LicenseException when no valid license is
				// granted, so construction fails on this path. A granted License is kept in lob
				// until disposal.
				this.lob = LicenseManager.Validate(typeof(TCPServer), this);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Version information for the component.
		/// </summary>
		/// <remarks>
		/// Provides version and license information for the component.
		/// </remarks>
		[EditorAttribute(@"nsoftware.async.IPWorks.AboutTCPServerTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", @"System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks 2026 - www.nsoftware.com")]
		public string About {
			// Returns a fixed text. The setter below discards whatever is assigned, so designer
			// writes have no effect.
			get { return "IPWorks 2026 [Build 9785]"; }
			set {  }
		}

		/// <summary>
		/// Runtime license key (derived automatically from the development license).
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Category("TCPServer")]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			// Returns the cached rtk when it is non-empty. Otherwise it asks LicenseHelper for a
			// key and caches the result in rtk, so later reads skip the lookup. A lookup failure
			// is logged to Debug, and a null key reads as an empty string.
			get { 
				if ((rtk != null) && (rtk.Length > 0)) return rtk;
				try {
					Int32 rtype = 0;
					// rtype is filled by reference but not used afterwards in this getter.
					rtk = TlsHandshake.LicenseHelper.GetRuntimeKey(12, typeof(TCPServer), ref rtype);
				} catch (Exception e) {
					System.Diagnostics.Debug.WriteLine(e.Message + "\r\n" + e.StackTrace);
				}
				return ((rtk == null) ? "" : rtk); 
			}
			// Null or empty input leaves rtk unchanged. The value "-" first lands in rtk and then
			// clears it to null. For example, setting "-" leaves rtk null, so the next get
			// performs a fresh lookup.
			set {
				if ((value != null) && (value.Length > 0)) this.rtk = value;
				if (value == "-") this.rtk = null;
			}
		}

		/// <summary>
		/// Runs the runtime key check at most once per successful pass. If CheckRuntimeKey throws,
		/// rtk_pass stays false and the next operation tries again.
		/// </summary>
		private void RTKCheck() {
			if (!this.rtk_pass) { TlsHandshake.LicenseHelper.CheckRuntimeKey(12, typeof(TCPServer), this.rtk); rtk_pass = true; }
		}

		#endregion

		#region Disposal

		/// <summary>
		/// Disposes lob and clears it, then disposes obj without clearing it. Later calls see a
		/// non-null obj, so they depend on the disposed flag to refuse work.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null) { lob.Dispose(); lob = null; }
			if (obj != null) {
				obj.Dispose();
			}
		}

		/// <summary>
		/// MyDispose runs on every call, while disposed only records that disposal has happened.
		/// base.Dispose sits in finally so the Component teardown runs even if disposing the
		/// channel or license throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try {
				MyDispose();
				if (!disposed)
				{
					disposed = true;
				}
			} finally { base.Dispose(disposing); }
		}
		#endregion

		#region Events

		#region OnConnected

		/// <summary>
		/// Raised through FireConnected when a connection attempt completes or fails. statusCode
		/// and description carry the outcome.
		/// </summary>
		[Description("This event is fired immediately after a connection completes (or fails).")]
		public event AsyncEventHandler<TCPServerConnectedEventArgs> OnConnected;
		/// <summary>
		/// The channel calls this; it is hidden from editors. It does nothing when no handler is
		/// subscribed. Otherwise it fills one args object and awaits each handler in invocation
		/// order, all sharing that same object.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireConnected(string connectionId, int statusCode, string description, CancellationToken cancellationToken) {
			TCPServerConnectedEventArgs e = null;

			if (OnConnected != null) {
				e = new TCPServerConnectedEventArgs(cancellationToken);
				// Each args object takes the channel's charset at fire time, so a charset change
				// affects only events fired afterwards.
				e.Charset = obj.GetCharset();;
				e._ConnectionId = connectionId;
				e._StatusCode = statusCode;
				e._Description = description;

				// Marks an event dispatch as active on objLock for the duration of the handler
				// loop. The matching decrement sits in finally, so a throwing handler cannot leave
				// the count raised.
				objLock.IncrementActive();
				try {
					// GetInvocationList takes a snapshot, so handlers added during dispatch wait
					// for the next event. Each handler finishes before the next starts.
					// Cancellation is checked only between handlers, so one already running is not
					// interrupted.
					foreach (AsyncEventHandler<TCPServerConnectedEventArgs> handler in OnConnected.GetInvocationList()) {
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception ex) {
					// Any exception, a cancellation included, ends the loop and skips the
					// remaining handlers. It is wrapped with code -1, sent to OnError subscribers,
					// then passed to obj.ReportError.
					TlsHandshake.MailException exception = new TlsHandshake.MailException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					await ReportEventError(exception, cancellationToken);
					obj.ReportError(exception);
				}finally {
					objLock.DecrementActive();
				}
			}
		}

		#endregion

		#region OnConnectionRequest

		/// <summary>
		/// Raised before a remote host is admitted. Handlers decide through the Accept value of the
		/// args.
		/// </summary>
		[Description("This event is fired when a request for connection comes from a remote host.")]
		public event AsyncEventHandler<TCPServerConnectionRequestEventArgs> OnConnectionRequest;
		/// <summary>
		/// accept is a one-element array because async methods cannot take ref parameters. The
		/// channel reads accept[0] after this task completes.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireConnectionRequest(string address, int port, bool[] accept, CancellationToken cancellationToken) {
			TCPServerConnectionRequestEventArgs e = null;

			if (OnConnectionRequest != null) {
				e = new TCPServerConnectionRequestEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();;
				e._Address = address;
				e._Port = port;
				// The handlers start from the channel's proposed decision, so leaving Accept
				// untouched keeps it.
				e._Accept = accept[0];

				objLock.IncrementActive();
				try {
					foreach (AsyncEventHandler<TCPServerConnectionRequestEventArgs> handler in OnConnectionRequest.GetInvocationList()) {
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception ex) {
					TlsHandshake.MailException exception = new TlsHandshake.MailException(ex, -1, "An unhandled error occurred in the ConnectionRequest event handler: " + ex.Message);
					await ReportEventError(exception, cancellationToken);
					obj.ReportError(exception);
				}finally {
					objLock.DecrementActive();
				}
				// The copy-back runs after finally even if a handler threw, so the channel gets
				// whatever value Accept held when the loop stopped. With no subscribers the method
				// skips this block and accept[0] is left as the channel set it.
				accept[0] = e._Accept;
			}
		}

		#endregion

		#region OnDataIn

		/// <summary>
		/// Raised for each block of received data.
		/// </summary>
		[Description("This event is fired when data come in.")]
		public event AsyncEventHandler<TCPServerDataInEventArgs> OnDataIn;
		/// <summary>
		/// The received bytes are stored in the args as the same array, not a copy. EOL is passed
		/// through so handlers can tell from the flag whether the block ended at a line end.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireDataIn(string connectionId, byte[] text, bool EOL, CancellationToken cancellationToken) {
			TCPServerDataInEventArgs e = null;

			if (OnDataIn != null) {
				e = new TCPServerDataInEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();;
				e._ConnectionId = connectionId;
				e._TextB = text;
				e._EOL = EOL;

				objLock.IncrementActive();
				try {
					foreach (AsyncEventHandler<TCPServerDataInEventArgs> handler in OnDataIn.GetInvocationList()) {
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception ex) {
					TlsHandshake.MailException exception = new TlsHandshake.MailException(ex, -1, "An unhandled error occurred in the DataIn event handler: " + ex.Message);
					await ReportEventError(exception, cancellationToken);
					obj.ReportError(exception);
				}finally {
					objLock.DecrementActive();
				}
			}
		}

		#endregion

		#region OnDisconnected

		/// <summary>
		/// Raised when a connection closes, with the status code and description the channel
		/// supplied.
		/// </summary>
		[Description("This event is fired when a connection is closed.")]
		public event AsyncEventHandler<TCPServerDisconnectedEventArgs> OnDisconnected;
		/// <summary>
		/// Uses the same dispatch, cancellation check and error routing as FireConnected, for a
		/// closing connection.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireDisconnected(string connectionId, int statusCode, string description, CancellationToken cancellationToken) {
			TCPServerDisconnectedEventArgs e = null;

			if (OnDisconnected != null) {
				e = new TCPServerDisconnectedEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();;
				e._ConnectionId = connectionId;
				e._StatusCode = statusCode;
				e._Description = description;

				objLock.IncrementActive();
				try {
					foreach (AsyncEventHandler<TCPServerDisconnectedEventArgs> handler in OnDisconnected.GetInvocationList()) {
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception ex) {
					TlsHandshake.MailException exception = new TlsHandshake.MailException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					await ReportEventError(exception, cancellationToken);
					obj.ReportError(exception);
				}finally {
					objLock.DecrementActive();
				}
			}
		}

		#endregion

		#region OnError

		/// <summary>
		/// Raised for errors on a connection. It is also raised by ReportEventError when a handler
		/// of another event fails.
		/// </summary>
		[Description("This event fires information about errors during data delivery.")]
		public event AsyncEventHandler<TCPServerErrorEventArgs> OnError;
		/// <summary>
		/// Unlike the other Fire methods, a failing Error handler is not passed to
		/// ReportEventError. It goes only to obj.ReportError, so an Error handler exception cannot
		/// fire OnError again.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireError(string connectionId, int errorCode, string description, CancellationToken cancellationToken) {
			TCPServerErrorEventArgs e = null;

			if (OnError != null) {
				e = new TCPServerErrorEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();;
				e._ConnectionId = connectionId;
				e._ErrorCode = errorCode;
				e._Description = description;

				objLock.IncrementActive();
				try {
					foreach (AsyncEventHandler<TCPServerErrorEventArgs> handler in OnError.GetInvocationList()) {
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception ex) {
					TlsHandshake.MailException exception = new TlsHandshake.MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.ReportError(exception);
				}finally {
					objLock.DecrementActive();
				}
			}
		}

		#endregion

		#region OnReadyToSend

		/// <summary>
		/// Raised when a connection can accept more outgoing data.
		/// </summary>
		[Description("This event is fired when the component is ready to send data.")]
		public event AsyncEventHandler<TCPServerReadyToSendEventArgs> OnReadyToSend;
		/// <summary>
		/// Same dispatch as FireConnected, carrying only the connection id.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireReadyToSend(string connectionId, CancellationToken cancellationToken) {
			TCPServerReadyToSendEventArgs e = null;

			if (OnReadyToSend != null) {
				e = new TCPServerReadyToSendEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();;
				e._ConnectionId = connectionId;

				objLock.IncrementActive();
				try {
					foreach (AsyncEventHandler<TCPServerReadyToSendEventArgs> handler in OnReadyToSend.GetInvocationList()) {
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception ex) {
					TlsHandshake.MailException exception = new TlsHandshake.MailException(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
					await ReportEventError(exception, cancellationToken);
					obj.ReportError(exception);
				}finally {
					objLock.DecrementActive();
				}
			}
		}

		#endregion

		#region OnSSLClientAuthentication

		/// <summary>
		/// Raised when a client presents a certificate. Handlers accept or reject it through
		/// Accept.
		/// </summary>
		[Description("This event is fired when the client presents its credentials to the server.")]
		public event AsyncEventHandler<TCPServerSSLClientAuthenticationEventArgs> OnSSLClientAuthentication;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, CancellationToken cancellationToken) {
			TCPServerSSLClientAuthenticationEventArgs e = null;

			if (OnSSLClientAuthentication != null) {
				e = new TCPServerSSLClientAuthenticationEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();;
				e._ConnectionId = connectionId;
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];

				objLock.IncrementActive();
				try {
					foreach (AsyncEventHandler<TCPServerSSLClientAuthenticationEventArgs> handler in OnSSLClientAuthentication.GetInvocationList()) {
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception ex) {
					TlsHandshake.MailException exception = new TlsHandshake.MailException(ex, -1, "An unhandled error occurred in the SSLClientAuthentication event handler: " + ex.Message);
					await ReportEventError(exception, cancellationToken);
					obj.ReportError(exception);
				}finally {
					objLock.DecrementActive();
				}
				// As in FireConnectionRequest, the decision is written back even when a handler
				// failed partway through the loop.
				accept[0] = e._Accept;
			}
		}

		#endregion

		#region OnSSLConnectionRequest

		/// <summary>
		/// Raised when a client requests a secure connection, so handlers can choose the server
		/// certificate for it.
		/// </summary>
		[Description("This event fires when a Secure Sockets Layer (SSL) connection is requested.")]
		public event AsyncEventHandler<TCPServerSSLConnectionRequestEventArgs> OnSSLConnectionRequest;
		/// <summary>
		/// Each of the four certificate arrays holds one element that acts as an in-out parameter.
		/// For example, a handler that changes only CertSubject leaves certStoreType[0],
		/// certStore[0] and certPassword[0] as the channel supplied them.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject, CancellationToken cancellationToken) {
			TCPServerSSLConnectionRequestEventArgs e = null;

			if (OnSSLConnectionRequest != null) {
				e = new TCPServerSSLConnectionRequestEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();;
				e._ConnectionId = connectionId;
				e._SupportedCipherSuites = supportedCipherSuites;
				e._SupportedSignatureAlgs = supportedSignatureAlgs;
				e._CertStoreType = certStoreType[0];
				e._CertStore = certStore[0];
				e._CertPassword = certPassword[0];
				e._CertSubject = certSubject[0];

				objLock.IncrementActive();
				try {
					foreach (AsyncEventHandler<TCPServerSSLConnectionRequestEventArgs> handler in OnSSLConnectionRequest.GetInvocationList()) {
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception ex) {
					TlsHandshake.MailException exception = new TlsHandshake.MailException(ex, -1, "An unhandled error occurred in the SSLConnectionRequest event handler: " + ex.Message);
					await ReportEventError(exception, cancellationToken);
					obj.ReportError(exception);
				}finally {
					objLock.DecrementActive();
				}
				// All four values are copied back after dispatch, including after a handler
				// failure, so the channel always reads the args' final state.
				certStoreType[0] = e._CertStoreType;
				certStore[0] = e._CertStore;
				certPassword[0] = e._CertPassword;
				certSubject[0] = e._CertSubject;
			}
		}

		#endregion

		#region OnSSLStatus

		/// <summary>
		/// Raised with progress messages while a secure connection is negotiated.
		/// </summary>
		[Description("This event is fired to show the progress of the secure connection.")]
		public event AsyncEventHandler<TCPServerSSLStatusEventArgs> OnSSLStatus;
		/// <summary>
		/// Same dispatch as FireConnected, carrying a connection id and a message.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireSSLStatus(string connectionId, string message, CancellationToken cancellationToken) {
			TCPServerSSLStatusEventArgs e = null;

			if (OnSSLStatus != null) {
				e = new TCPServerSSLStatusEventArgs(cancellationToken);
				e.Charset = obj.GetCharset();;
				e._ConnectionId = connectionId;
				e._Message = message;

				objLock.IncrementActive();
				try {
					foreach (AsyncEventHandler<TCPServerSSLStatusEventArgs> handler in OnSSLStatus.GetInvocationList()) {
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				}
				catch (Exception ex) {
					TlsHandshake.MailException exception = new TlsHandshake.MailException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					await ReportEventError(exception, cancellationToken);
					obj.ReportError(exception);
				}finally {
					objLock.DecrementActive();
				}
			}
		}

		#endregion


		/// <summary>
		/// Turns a wrapped handler failure into an OnError notification. Its args carry only the
		/// error code and message: no connection id, and no charset. Handlers are awaited without a
		/// cancellation check and outside IncrementActive/DecrementActive. Any exception they throw
		/// is swallowed, so reporting never throws back into the calling Fire method's catch.
		/// </summary>
		private async Task ReportEventError(TlsHandshake.MailException ce, CancellationToken cancellationToken) {
			if (OnError != null)
			{
				TCPServerErrorEventArgs args = new TCPServerErrorEventArgs(cancellationToken);
				args._ErrorCode = ce.GetErrorCode();
				args._Description = ce.GetErrorMessage();
				try {
					foreach (AsyncEventHandler<TCPServerErrorEventArgs> handler in OnError.GetInvocationList()) {
						await InvokeHandler(() => handler(this, args));
					}
				}
				catch (Exception) {
				} 
			}
		}

		/// <summary>
		/// Context on which handlers run. While it is null, handlers run inline on the firing
		/// thread.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough {
			get { return this.invoker; }
			set { this.invoker = value; }
		}

		/// <summary>
		/// Runs invoke inline when no context is set or the caller is already on it. Otherwise it
		/// posts invoke to that context and completes only after the handler's own task completes.
		/// </summary>
		private async Task InvokeHandler(Func<Task> invoke) {
			var sync = InvokeThrough;

			// The comparison with SynchronizationContext.Current avoids posting to the context the
			// caller is already on and waiting there for the result.
			if (sync != null && sync != SynchronizationContext.Current) {
				// Post will callback into a void returning lambda, so we wrap a TaskCompletionSource and
				// invoke it in the lambda and make the foreach loop wait for it.
				var posted = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously);
				sync.Post((state) => {
					try {
						// The posted callback stores the handler's Task, not its result. The
						// handler may still be running when TrySetResult completes.
						posted.TrySetResult(invoke());
					}
					catch (Exception e) {
						// A handler that throws before returning a Task faults the outer task, so
						// the exception reaches the Fire method's catch like an asynchronous
						// failure.
						posted.TrySetException(e);
					}
				}, null);
				// The first await yields the handler's Task once the context has run the callback.
				// The second await waits for that handler to finish and rethrows its failure.
				await await posted.Task;
			}
			else
				await invoke();
		}

		/// <summary>
		/// The SyncRoot object for cross-thread synchronizing.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Passes through to the channel's sync root in both directions.
			get {return obj.GetSyncRoot();}
			set {obj.SetSyncRoot(value);}
		}

		#region Connections

		/// <summary>
		/// This property includes the maximum number of pending connections maintained by the Transmission Control Protocol (TCP)/IP subsystem.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(5)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("TCPServer")]
		[Description("This property includes the maximum number of pending connections maintained by the Transmission Control Protocol (TCP)/IP subsystem.")]
		public int ConnectionBacklog {
			// Backlog value held by the channel. Like every property below, a MailException from
			// the channel is rethrown as IPWorksException tagged "TCPServer".
			get {
				try { return this.obj.GetBacklog();}
				catch (TlsHandshake.MailException e)
				{throw new IPWorksException(e, "TCPServer");}
			}
			set {
				try { this.obj.SetBacklog(value);}
				catch (TlsHandshake.MailException e)
				{throw new IPWorksException(e, "TCPServer");}
			}
		}

			/// <summary>
		/// This property includes a collection of currently connected clients.
		/// </summary>
		/// <remarks>
		/// 	<para>Each client is represented by an element in the ConnectionMap collection. The element is indexed with a ServerConnection object.</para>
		/// 
		/// </remarks>
		[Category("TCPServer")]
		[Description("This property includes a collection of currently connected clients.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public ConnectionMap Connections {
			// Each read wraps the channel's current connections in a new ConnectionMap, so two
			// reads return distinct wrapper objects.
			get {
				try { return new ConnectionMap(this.obj.GetConnections());}
				catch (TlsHandshake.MailException e)
				{throw new IPWorksException(e, "TCPServer");}
			}
		}

		#endregion

		#region DefaultEOLB

		/// <summary>
		/// This property includes a default end-of-line (EOL) value to be used by incoming connections.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("TCPServer")]
		[Description("This property includes a default end-of-line (EOL) value to be used by incoming connections.")]
		public byte[] DefaultEOLB {
			// Returns the channel's byte array directly. The setter below clones input, so a
			// caller's array never becomes the stored value.
			get { try { return this.obj.GetCertificate();}
				catch (TlsHandshake.MailException e)
				{ throw new IPWorksException(e, "TCPServer"); }
			}
			// The clone means later changes to the caller's array do not alter the stored value,
			// and a null input is passed on as null.
			set { try { this.obj.SetCertificate((value == null) ? null : (byte[])value.Clone());}
				catch (TlsHandshake.MailException e) { throw new IPWorksException(e, "TCPServer"); }
			}
		}

		#endregion

		#region DefaultEOL

		/// <summary>
		/// This property includes a default end-of-line (EOL) value to be used by incoming connections.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("TCPServer")]
		[Description("This property includes a default end-of-line (EOL) value to be used by incoming connections.")]
		public string DefaultEOL {
			// Reads and writes the same channel value as DefaultEOLB, decoded and encoded with the
			// channel's charset. For example, with an ASCII-compatible charset, setting "\r\n"
			// stores bytes 13 and 10, which DefaultEOLB then returns.
			get { try { return Common.TextCodec.DecodeText(obj.GetCertificate(), this.obj.GetCharset());}
			  	catch (TlsHandshake.MailException e) { throw new IPWorksException(e, "TCPServer"); }
			}
			set { try { this.obj.SetCertificate(Common.TextCodec.EncodeText(value, this.obj.GetCharset()));}
			  	catch (TlsHandshake.MailException e) { throw new IPWorksException(e, "TCPServer"); }
			}
		}

		/// <summary>
		/// Stores a copy of value from offset for length bytes. For example, a 4-byte array with
		/// offset 2 and length 2 stores its last two bytes.
		/// </summary>
		public void SetDefaultEOL(byte[] value, int offset, int length) { 	
			try { this.obj.SetCertificate(TlsHandshake.StringUtil.CopyRange(value, offset, length)); }	
			catch (TlsHandshake.MailException e) { throw new IPWorksException(e, "TCPServer"); }
		}
		#endregion

		#region DefaultIdleTimeout

		/// <summary>
		/// This property includes the default idle timeout for inactive clients.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("TCPServer")]
		[Description("This property includes the default idle timeout for inactive clients.")]
		public int DefaultIdleTimeout {
			// Pass-through to the channel. The constructor starts it at 0, matching
			// DefaultValue(0).
			get {
				try { return this.obj.GetDefaultIdleTimeout();}
				catch (TlsHandshake.MailException e) { throw new IPWorksException(e, "TCPServer"); }
			}
			set {
				try { this.obj.SetDefaultIdleTimeout(value);}
				catch (TlsHandshake.MailException e) { throw new IPWorksException(e, "TCPServer"); }
			}
		}

		#endregion

		#region DefaultMaxLineLength

		/// <summary>
		/// The property includes the default maximum line length value for inbound connections.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(2048)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("TCPServer")]
		[Description("The property includes the default maximum line length value for inbound connections.")]
		public int DefaultMaxLineLength {
			// Pass-through to the channel. The constructor starts it at 2048, matching
			// DefaultValue(2048).
			get { try { return this.obj.GetDefaultMaxLineLength();}
				catch (TlsHandshake.MailException e) { throw new IPWorksException(e, "TCPServer"); }
			}
			set { try { this.obj.SetDefaultMaxLineLength(value);}
				catch (TlsHandshake.MailException e) { throw new IPWorksException(e, "TCPServer"); }
			}
		}

		#endregion

		#region DefaultSingleLineMode

		/// <summary>
		/// This property tells the component whether or not to treat new connections as line oriented.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("TCPServer")]
		[Description("This property tells the component whether or not to treat new connections as line oriented.")]
		public bool DefaultSingleLineMode {
			// Stored through the channel's LocalOnly accessors, which the constructor sets to
			// false, matching DefaultValue(false).
			get { try { return this.obj.IsLocalOnly();}
				catch (TlsHandshake.MailException e) { throw new IPWorksException(e, "TCPServer");}
			}
			set {
				try { this.obj.SetLocalOnly(value);}
				catch (TlsHandshake.MailException e) { throw new IPWorksException(e, "TCPServer"); }
			}
		}

		#endregion

		#region DefaultTimeout

		/// <summary>
		/// This property includes an initial timeout value to be used by incoming connections.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("TCPServer")]
		[Description("This property includes an initial timeout value to be used by incoming connections.")]
		public int DefaultTimeout {
			// Stored through the channel's LogLevel accessors, which the constructor sets to 0,
			// matching DefaultValue(0).
			get { try { return this.obj.GetLogLevel();}
				catch (TlsHandshake.MailException e) { throw new IPWorksException(e, "TCPServer"); }
			}
			set { try { this.obj.SetLogLevel(value);}
				catch (TlsHandshake.MailException e) { throw new IPWorksException(e, "TCPServer"); }
			}
		}

		#endregion

		#region KeepAlive

		/// <summary>
		/// When True, KEEPALIVE packets are enabled (for long connections).
		/// </summary>
		[Browsable(true)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("TCPServer")]
		[Description("When True, KEEPALIVE packets are enabled (for long connections).")]
		public bool KeepAlive {
			// Pass-through to the channel. The constructor starts it at false.
			get { try { return this.obj.GetKeepAlive();}
				catch (TlsHandshake.MailException e) { throw new IPWorksException(e, "TCPServer"); }
			}
			set { try { this.obj.SetKeepAlive(value);}
				catch (TlsHandshake.MailException e) { throw new IPWorksException(e, "TCPServer"); }
			}
		}

		#endregion

		#region Linger

		/// <summary>
		/// When set to True, connections are terminated gracefully.
		/// </summary>
		/// <remarks>
		/// When this property is False, resources are freed as soon as the connection is closed. This may result in data loss.  Otherwise, the connection will linger until all data bufferred by the operating system are delivered.  This parameter corresponds to the SO_LINGER socket option.
		/// </remarks>
		[Browsable(true)]
		[DefaultValue(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("TCPServer")]
		[Description("When set to True, connections are terminated gracefully.")]
		public bool Linger {
			// Stored through the channel's Blocking accessors, which the constructor sets to true,
			// matching DefaultValue(true).
			get { try { return this.obj.IsBlocking();}
				catch (TlsHandshake.MailException e) { throw new IPWorksException(e, "TCPServer"); }
			}
			set { try { this.obj.SetBlocking(value);}
				catch (TlsHandshake.MailException e) { throw new IPWorksException(e, "TCPServer"); }
			}
		}

		#endregion

		#region Listening

		/// <summary>
		/// This property indicates whether the component is listening for incoming connections on LocalPort.
		/// </summary>
		/// <remarks>
		/// <para>Use the <see cref="nsoftware.async.IPWorks.TCPServer.StartListening">StartListening</see> method to open the port, and the <see cref="nsoftware.async.IPWorks.TCPServer.StopListening">StopListening</see> method to close it.</para>
		/// </remarks>
		[Browsable(false)]
		[DefaultValue(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("TCPServer")]
		[Description("This property indicates whether the component is listening for incoming connections on LocalPort.")]
		public bool Listening {
			// Read-only. It reflects the channel's listening state, which changes through
			// StartListening and StopListening.
			get {
				try { return this.obj.IsListening();}
				catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPServer");
				}
			}
		}

		#endregion

		#region LocalHost

		/// <summary>
		/// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("TCPServer")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		public string LocalHost {
			// The constructor sets no default for this value. Hidden serialization keeps
			// designer-generated code from writing it.
			get { try { return this.obj.GetLocalHost();}
				catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPServer");
				}
			}
			set {
				try { this.obj.SetLocalHost(value);}
				catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPServer");
				}
			}
		}

		#endregion

		#region LocalPort

		/// <summary>
		/// This property includes the Transmission Control Protocol (TCP) port in the local host where the component listens.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("TCPServer")]
		[Description("This property includes the Transmission Control Protocol (TCP) port in the local host where the component listens.")]
		public int LocalPort {
			// Pass-through to the channel. The constructor starts it at 0, matching
			// DefaultValue(0).
			get { try { return this.obj.GetLocalPort();}
				catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPServer");
				}
			}
			set {
				try { this.obj.SetLocalPort(value);}
				catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPServer");
				}
			}
		}

		#endregion

		#region SSLAuthenticateClients

		/// <summary>
		/// If set to True, the server asks the client(s) for a certificate.
		/// </summary>
		/// <remarks>
		/// If <i>SSLAuthenticateClients</i> is set to True, the server asks the client for a certificate.  Any client not
		/// providing a certificate is disconnected.  If this property is not set, no certificate is asked for. The
		/// client's certificate may be rejected for various reasons (see the help for <see cref="OnSSLStatus">OnSSLStatus</see>), and accepted
		/// otherwise (similar to the <see cref="SSLCert">SSLCert</see> property).
		/// 
		/// See the <see cref="OnSSLStatus">OnSSLStatus</see> event (parameters connectionId, message) for status on the handshake.
		/// </remarks>
		[Browsable(true)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("TCPServer")]
		[Description("If set to True, the server asks the client(s) for a certificate.")]
		public bool SSLAuthenticateClients {
			// Stored through the channel's Secure accessors, which the constructor sets to false.
			get { try { return this.obj.IsSecure();}
				catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPServer");
				}
			}
			set {
				try { this.obj.SetSecure(value);}
				catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPServer");
				}
			}
		}

		#endregion

		#region SSLCert

		/// <summary>
		/// The certificate to be used during Secure Sockets Layer (SSL) negotiation.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("TCPServer")]
		[Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
		[EditorAttribute(@"nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", @"System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert {
			// Each read wraps the channel's certificate in a new Certificate, or returns null when
			// none is set. The setter hands the channel the unwrapped object, or null.
			get { try { CertificateTools.Certificate2 result = this.obj.GetClientCertificateBase(); return (result == null) ? null : new Certificate(result); }
				catch (TlsHandshake.MailException e) { throw new IPWorksException(e, "TCPServer"); }
			}
			set { try { this.obj.SetClientCertificate((value == null) ? null : value.Unwrap()); }
				catch (TlsHandshake.MailException e) { throw new IPWorksException(e, "TCPServer"); }	    
			}
		}

		/// <summary>
		/// The designer finds this method by its ShouldSerialize name, so the certificate is
		/// serialized only while one is set. Each call reads SSLCert and so builds a wrapper.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
        		return (SSLCert != null);
		}

		#endregion

		#region SSLEnabled

		/// <summary>
		/// This property indicates whether Transport Layer Security/Secure Sockets Layer (TLS/SSL) is enabled.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("TCPServer")]
		[Description("This property indicates whether Transport Layer Security/Secure Sockets Layer (TLS/SSL) is enabled.")]
		public bool SSLEnabled {
			// Stored through the channel's Ipv6Enabled accessors. The constructor sets no value
			// for them.
			get { try { return this.obj.IsIpv6Enabled();}
				catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPServer");
				}
			}
			set {
				try { this.obj.SetIpv6Enabled(value);}
				catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPServer");
				}
			}
		}

		#endregion

		#region SSLProvider

		/// <summary>
		/// The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(TCPServerSSLProviders.sslpAutomatic)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("TCPServer")]
		[Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
		public TCPServerSSLProviders SSLProvider {
			// The enum is a plain cast of the channel's integer in both directions. An integer
			// with no matching member reads back as an unnamed enum value. The constructor starts
			// it at 0.
			get {
				try { return (TCPServerSSLProviders)(this.obj.GetSslProvider());}
				catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPServer");
				}
			}
			set {
				try { this.obj.SetSslProvider((int)value);}
				catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPServer");
				}
			}
		}

		#endregion

		#region SSLStartMode

		/// <summary>
		/// This property determines how the component starts the Secure Sockets Layer (SSL) negotiation.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(TCPServerSSLStartModes.sslNone)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("TCPServer")]
		[Description("This property determines how the component starts the Secure Sockets Layer (SSL) negotiation.")]
		public TCPServerSSLStartModes SSLStartMode {
			// A plain cast of the integer behind the channel's IpVersion accessors. Before any
			// assignment this returns the constructor's SetIpVersion(3) cast to
			// TCPServerSSLStartModes.
			get {
				try { return (TCPServerSSLStartModes)(this.obj.GetIpVersion());}
				catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPServer");
				}
			}
			set {
				try { this.obj.SetIpVersion((int)value);}
				catch (TlsHandshake.MailException e) {
					throw new IPWorksException(e, "TCPServer");
				}
			}
		}

		#endregion

		#endregion
		#region Methods
		/// <remarks>
		/// This method changes the length of records in ConnectionId. It is only effective when the connection is
		/// in record based mode (UseRecord=True).
		/// </remarks>
		public Task ChangeRecordLength(string connectionId, int recordLength) {
			// Token-less overloads like this one pass CancellationToken.None, so the channel sees
			// no cancellation for the call.
			return ChangeRecordLength(connectionId, recordLength, CancellationToken.None);
		}

		/// <summary>
		/// Template for every operation method below. It checks disposal, copies obj, runs
		/// RTKCheck, waits for objLock, sets the token on the channel, awaits one channel call,
		/// then resets the token and releases the lock. Here the channel call is SetTimeoutAsync
		/// with the connection id and record length.
		/// </summary>
		public async Task ChangeRecordLength(string connectionId, int recordLength, CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("TCPServer");
			// Later steps use this local copy, so the call keeps one channel reference even if obj
			// changes meanwhile.
			TlsHandshake.StreamChannel locObj = obj;
			if (locObj == null) throw new ObjectDisposedException("TCPServer");

			// The key check runs before the lock wait, so a failing check throws without waiting
			// for other operations.
			RTKCheck();
			// WaitForLockAsync reports whether the lock was entered. When it returns false the
			// channel call still runs, but the key is not acquired and the token is not set.
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				// The token is attached to the shared channel only while this call owns the lock,
				// so two operations never overwrite each other's token.
				if (entered) locObj.SetCancellationToken(cancellationToken);
				await locObj.SetTimeoutAsync(connectionId, recordLength);
			}
			catch (TlsHandshake.MailException e) { CheckCancelException(e); throw new IPWorksException(e, "TCPServer");}
			finally {
				// The token is reset only if this call set it, and only if the instance was not
				// disposed during the await.
				if (entered && !disposed) { locObj.SetCancellationToken(CancellationToken.None); }
				// Receives the same entered flag, so the release is called whether or not the lock
				// was acquired.
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <remarks>
		/// The configuration string is formatted as the Configuration Data section specified in <i>RFC 822 - Standard For The Format Of ARPA Internet Text Messages</i>.
		/// Settings are delimited by CRLF pairs.  
		/// Most settings take the form: &lt;Name&gt;: &lt;Value&gt;  
		/// However, some settings correspond to specific component methods, and can be set directly.
		/// </remarks>
		public Task<string> Config(string configurationString) {
			return Config(configurationString, CancellationToken.None);
		}

		/// <summary>
		/// Some keys are answered here before RTKCheck and before the lock: NodeID, BuildInfo,
		/// MajorVersion and LicenseInfo each return at once. Every other string goes through the
		/// locked call to ConfigAsync, whose result string is returned. A null string fails every
		/// comparison and is passed on as is.
		/// </summary>
		public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("TCPServer");
			TlsHandshake.StreamChannel locObj = obj;
			if (locObj == null) throw new ObjectDisposedException("TCPServer");

			if (configurationString == "NodeID") return TlsHandshake.NodeIdProvider.GetNodeId();
			if (configurationString == "BuildInfo") return "26.0.9785";
			if (configurationString == "MajorVersion") return "26";
			// LicenseInfo reports on the currently held rtk, which may be null.
			if (configurationString == "LicenseInfo") return TlsHandshake.LicenseHelper.GetLicenseInfo(12, typeof(TCPServer), rtk, "");
			// A setting such as "UseFIPSCompliantAPI=true" is matched after trimming, ignoring
			// case, and only when an '=' appears after the first character. It triggers the FIPS
			// license check before the ordinary key check. A bare "UseFIPSCompliantAPI" query
			// skips it.
			if ((configurationString != null) && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) TlsHandshake.LicenseHelper.CheckFipsLicense(rtk);

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) locObj.SetCancellationToken(cancellationToken);
				return await locObj.ConfigAsync(configurationString);
			}
			catch (TlsHandshake.MailException e) { CheckCancelException(e); throw new IPWorksException(e, "TCPServer");}
			finally {
				if (entered && !disposed) { locObj.SetCancellationToken(CancellationToken.None); }
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <remarks>
		/// This method closes the connection to the Client with the specified ConnectionId.
		/// </remarks>
		public Task Disconnect(string connectionId) {
			return Disconnect(connectionId, CancellationToken.None);
		}

		/// <summary>
		/// Follows the ChangeRecordLength sequence and awaits the channel's DisconnectAsync for the
		/// given connection.
		/// </summary>
		public async Task Disconnect(string connectionId, CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("TCPServer");
			TlsHandshake.StreamChannel locObj = obj;
			if (locObj == null) throw new ObjectDisposedException("TCPServer");

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) locObj.SetCancellationToken(cancellationToken);
				await locObj.DisconnectAsync(connectionId);
			}
			catch (TlsHandshake.MailException e) { CheckCancelException(e); throw new IPWorksException(e, "TCPServer");}
			finally {
				if (entered && !disposed) { locObj.SetCancellationToken(CancellationToken.None); }
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <remarks>
		/// DoEvents checks the underlying sockets for events (connection requests by clients, data waiting, etc.) and then fires the corresponding component events.
		/// </remarks>
		public Task DoEvents() {
			return DoEvents(CancellationToken.None);
		}

		/// <summary>
		/// Follows the same sequence with no connection id, awaiting DoEventsAsync. Events the
		/// channel raises during that call reach the Fire methods while this call still holds
		/// objLock.
		/// </summary>
		public async Task DoEvents(CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("TCPServer");
			TlsHandshake.StreamChannel locObj = obj;
			if (locObj == null) throw new ObjectDisposedException("TCPServer");

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) locObj.SetCancellationToken(cancellationToken);
				await locObj.DoEventsAsync();
			}
			catch (TlsHandshake.MailException e) { CheckCancelException(e); throw new IPWorksException(e, "TCPServer");}
			finally {
				if (entered && !disposed) { locObj.SetCancellationToken(CancellationToken.None); }
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <remarks>
		/// This method interrupts the current operation of the connection indicated by the ConnectionId parameter.
		/// </remarks>
		public Task Interrupt(string connectionId) {
			return Interrupt(connectionId, CancellationToken.None);
		}

		/// <summary>
		/// Follows the same sequence and awaits CloseSessionAsync for the given connection.
		/// </summary>
		public async Task Interrupt(string connectionId, CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("TCPServer");
			TlsHandshake.StreamChannel locObj = obj;
			if (locObj == null) throw new ObjectDisposedException("TCPServer");

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) locObj.SetCancellationToken(cancellationToken);
				await locObj.CloseSessionAsync(connectionId);
			}
			catch (TlsHandshake.MailException e) { CheckCancelException(e); throw new IPWorksException(e, "TCPServer");}
			finally {
				if (entered && !disposed) { locObj.SetCancellationToken(CancellationToken.None); }
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <remarks>
		/// This method pauses incoming events for the connection with the specified connectionId.
		/// </remarks>
		public Task PauseData(string connectionId) {
			return PauseData(connectionId, CancellationToken.None);
		}

		/// <summary>
		/// Follows the same sequence and awaits ResetConnectionAsync for the given connection.
		/// </summary>
		public async Task PauseData(string connectionId, CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("TCPServer");
			TlsHandshake.StreamChannel locObj = obj;
			if (locObj == null) throw new ObjectDisposedException("TCPServer");

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) locObj.SetCancellationToken(cancellationToken);
				await locObj.ResetConnectionAsync(connectionId);
			}
			catch (TlsHandshake.MailException e) { CheckCancelException(e); throw new IPWorksException(e, "TCPServer");}
			finally {
				if (entered && !disposed) { locObj.SetCancellationToken(CancellationToken.None); }
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <remarks>
		/// This method processes any data sent over the connection indicated in the <i>connectionId</i> parameter.
		/// </remarks>
		public Task ProcessData(string connectionId) {
			return ProcessData(connectionId, CancellationToken.None);
		}

		/// <summary>
		/// Follows the same sequence and awaits ActivateAsync for the given connection.
		/// </summary>
		public async Task ProcessData(string connectionId, CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("TCPServer");
			TlsHandshake.StreamChannel locObj = obj;
			if (locObj == null) throw new ObjectDisposedException("TCPServer");

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) locObj.SetCancellationToken(cancellationToken);
				await locObj.ActivateAsync(connectionId);
			}
			catch (TlsHandshake.MailException e) { CheckCancelException(e); throw new IPWorksException(e, "TCPServer");}
			finally {
				if (entered && !disposed) { locObj.SetCancellationToken(CancellationToken.None); }
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <remarks>
		/// Reset blocks all the incoming and resets all internal variables.
		/// </remarks>
		public Task Reset() {
			return Reset(CancellationToken.None);
		}

		/// <summary>
		/// Follows the same sequence with no connection id and awaits ConnectAsync.
		/// </summary>
		public async Task Reset(CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("TCPServer");
			TlsHandshake.StreamChannel locObj = obj;
			if (locObj == null) throw new ObjectDisposedException("TCPServer");

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) locObj.SetCancellationToken(cancellationToken);
				await locObj.ConnectAsync();
			}
			catch (TlsHandshake.MailException e) { CheckCancelException(e); throw new IPWorksException(e, "TCPServer");}
			finally {
				if (entered && !disposed) { locObj.SetCancellationToken(CancellationToken.None); }
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <remarks>
		/// This method sends data over an incoming connection.  The connection is chosen by its ConnectionId.
		/// </remarks>
		public Task Send(string connectionId, byte[] text) {
			return Send(connectionId, text, CancellationToken.None);
		}

		/// <summary>
		/// Follows the same sequence and awaits SendDataAsync with the whole array as given.
		/// </summary>
		public async Task Send(string connectionId, byte[] text, CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("TCPServer");
			TlsHandshake.StreamChannel locObj = obj;
			if (locObj == null) throw new ObjectDisposedException("TCPServer");

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) locObj.SetCancellationToken(cancellationToken);
				await locObj.SendDataAsync(connectionId, text);
			}
			catch (TlsHandshake.MailException e) { CheckCancelException(e); throw new IPWorksException(e, "TCPServer");}
			finally {
				if (entered && !disposed) { locObj.SetCancellationToken(CancellationToken.None); }
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <remarks>
		/// This method sends byte array data over an incoming connection.  The connection is chosen by its ConnectionId.
		/// </remarks>
		public Task SendBytes(string connectionId, byte[] data) {
			return SendBytes(connectionId, data, CancellationToken.None);
		}

		/// <summary>
		/// Same as Send but awaits SendRawAsync. The array is passed on without a copy.
		/// </summary>
		public async Task SendBytes(string connectionId, byte[] data, CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("TCPServer");
			TlsHandshake.StreamChannel locObj = obj;
			if (locObj == null) throw new ObjectDisposedException("TCPServer");

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) locObj.SetCancellationToken(cancellationToken);
				await locObj.SendRawAsync(connectionId, data);
			}
			catch (TlsHandshake.MailException e) { CheckCancelException(e); throw new IPWorksException(e, "TCPServer");}
			finally {
				if (entered && !disposed) { locObj.SetCancellationToken(CancellationToken.None); }
				objLock.ReleaseCurrentKey(entered);
			}
		}
		public Task SendBytes(string connectionId, byte[] data, int offset, int lenData) {
			return SendBytes(connectionId, data, offset, lenData, CancellationToken.None);
		}

		/// <summary>
		/// Sends part of data through SendSegmentAsync. For example, offset 4 and lenData 10 select
		/// bytes 4 to 13 of the array.
		/// </summary>
		public async Task SendBytes(string connectionId, byte[] data, int offset, int lenData, CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("TCPServer");
			TlsHandshake.StreamChannel locObj = obj;
			if (locObj == null) throw new ObjectDisposedException("TCPServer");

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) locObj.SetCancellationToken(cancellationToken);
				await locObj.SendSegmentAsync(connectionId, data, offset, lenData);
			}
			catch (TlsHandshake.MailException e) { CheckCancelException(e); throw new IPWorksException(e, "TCPServer");}
			finally {
				if (entered && !disposed) { locObj.SetCancellationToken(CancellationToken.None); }
				objLock.ReleaseCurrentKey(entered);
			}
		}


		/// <remarks>
		/// This method sends a file over an incoming connection.  The connection is chosen by its ConnectionId.
		/// </remarks>
		public Task SendFile(string connectionId, string fileName) {
			return SendFile(connectionId, fileName, CancellationToken.None);
		}

		/// <summary>
		/// Follows the same sequence and hands the file name to SetTagAsync for the given
		/// connection.
		/// </summary>
		public async Task SendFile(string connectionId, string fileName, CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("TCPServer");
			TlsHandshake.StreamChannel locObj = obj;
			if (locObj == null) throw new ObjectDisposedException("TCPServer");

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) locObj.SetCancellationToken(cancellationToken);
				await locObj.SetTagAsync(connectionId, fileName);
			}
			catch (TlsHandshake.MailException e) { CheckCancelException(e); throw new IPWorksException(e, "TCPServer");}
			finally {
				if (entered && !disposed) { locObj.SetCancellationToken(CancellationToken.None); }
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <remarks>
		/// This sends data, and adds the default End-Of-Line sequence indicated by <i>DefaultEOL</i> at the end of the buffer.
		/// </remarks>
		public Task SendLine(string connectionId, string text) {
			return SendLine(connectionId, text, CancellationToken.None);
		}

		/// <summary>
		/// Follows the same sequence and awaits SendLineAsync with the text.
		/// </summary>
		public async Task SendLine(string connectionId, string text, CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("TCPServer");
			TlsHandshake.StreamChannel locObj = obj;
			if (locObj == null) throw new ObjectDisposedException("TCPServer");

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) locObj.SetCancellationToken(cancellationToken);
				await locObj.SendLineAsync(connectionId, text);
			}
			catch (TlsHandshake.MailException e) { CheckCancelException(e); throw new IPWorksException(e, "TCPServer");}
			finally {
				if (entered && !disposed) { locObj.SetCancellationToken(CancellationToken.None); }
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <remarks>
		/// This sends data (string).
		/// </remarks>
		public Task SendText(string connectionId, string text) {
			return SendText(connectionId, text, CancellationToken.None);
		}

		/// <summary>
		/// Follows the same sequence and awaits SendStringAsync with the text.
		/// </summary>
		public async Task SendText(string connectionId, string text, CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("TCPServer");
			TlsHandshake.StreamChannel locObj = obj;
			if (locObj == null) throw new ObjectDisposedException("TCPServer");

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) locObj.SetCancellationToken(cancellationToken);
				await locObj.SendStringAsync(connectionId, text);
			}
			catch (TlsHandshake.MailException e) { CheckCancelException(e); throw new IPWorksException(e, "TCPServer");}
			finally {
				if (entered && !disposed) { locObj.SetCancellationToken(CancellationToken.None); }
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <remarks>
		/// This method sets the upload stream to the <i>stream</i> object's data.  <i>stream</i> should be a seekable object. It should also be locked during the transfer.  The connection is chosen by its ConnectionId.
		/// </remarks>
		public Task SetUploadStream(string connectionId, Stream stream) {
			return SetUploadStream(connectionId, stream, CancellationToken.None);
		}

		/// <summary>
		/// The stream is wrapped by StreamAdapter.Wrap before ConfigureConnectionAsync receives it,
		/// so the channel works through the adapter rather than the stream directly.
		/// </summary>
		public async Task SetUploadStream(string connectionId, Stream stream, CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("TCPServer");
			TlsHandshake.StreamChannel locObj = obj;
			if (locObj == null) throw new ObjectDisposedException("TCPServer");

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) locObj.SetCancellationToken(cancellationToken);
				await locObj.ConfigureConnectionAsync(connectionId, Common.StreamAdapter.Wrap(stream));
			}
			catch (TlsHandshake.MailException e) { CheckCancelException(e); throw new IPWorksException(e, "TCPServer");}
			finally {
				if (entered && !disposed) { locObj.SetCancellationToken(CancellationToken.None); }
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <remarks>
		/// This method closes all connections.
		/// </remarks>
		public Task Shutdown() {
			return Shutdown(CancellationToken.None);
		}

		/// <summary>
		/// Follows the same sequence with no connection id and awaits StopAsync.
		/// </summary>
		public async Task Shutdown(CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("TCPServer");
			TlsHandshake.StreamChannel locObj = obj;
			if (locObj == null) throw new ObjectDisposedException("TCPServer");

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) locObj.SetCancellationToken(cancellationToken);
				await locObj.StopAsync();
			}
			catch (TlsHandshake.MailException e) { CheckCancelException(e); throw new IPWorksException(e, "TCPServer");}
			finally {
				if (entered && !disposed) { locObj.SetCancellationToken(CancellationToken.None); }
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <remarks>
		/// Once a port is set with <see cref="nsoftware.async.IPWorks.TCPServer.LocalPort">LocalPort</see>, this method causes the component to start listening on the selected <see cref="nsoftware.async.IPWorks.TCPServer.LocalPort">LocalPort</see>.
		/// 
		/// Set <see cref="nsoftware.async.IPWorks.TCPServer.LocalHost">LocalHost</see> to designate a specific local IP address on which to listen; otherwise, the server will listen on all interfaces.
		/// </remarks>
		public Task StartListening() {
			return StartListening(CancellationToken.None);
		}

		/// <summary>
		/// Follows the same sequence and awaits StartAsync, which uses the LocalHost and LocalPort
		/// values already set on the channel.
		/// </summary>
		public async Task StartListening(CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("TCPServer");
			TlsHandshake.StreamChannel locObj = obj;
			if (locObj == null) throw new ObjectDisposedException("TCPServer");

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) locObj.SetCancellationToken(cancellationToken);
				await locObj.StartAsync();
			}
			catch (TlsHandshake.MailException e) { CheckCancelException(e); throw new IPWorksException(e, "TCPServer");}
			finally {
				if (entered && !disposed) { locObj.SetCancellationToken(CancellationToken.None); }
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <remarks>
		/// Starts the secure negotiation on the connection with the specified ConnectionId.
		/// 
		/// See the <see cref="OnSSLStatus">OnSSLStatus</see> event (parameters connectionId, message) for status on the handshake.
		/// </remarks>
		public Task StartSSL(string connectionId) {
			return StartSSL(connectionId, CancellationToken.None);
		}

		/// <summary>
		/// Follows the same sequence and awaits ResumeConnectionAsync for the given connection.
		/// </summary>
		public async Task StartSSL(string connectionId, CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("TCPServer");
			TlsHandshake.StreamChannel locObj = obj;
			if (locObj == null) throw new ObjectDisposedException("TCPServer");

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) locObj.SetCancellationToken(cancellationToken);
				await locObj.ResumeConnectionAsync(connectionId);
			}
			catch (TlsHandshake.MailException e) { CheckCancelException(e); throw new IPWorksException(e, "TCPServer");}
			finally {
				if (entered && !disposed) { locObj.SetCancellationToken(CancellationToken.None); }
				objLock.ReleaseCurrentKey(entered);
			}
		}
		/// <remarks>
		/// StopListening closes the socket that is accepting client connections.  This method is called to close the socket reserved with <see cref="nsoftware.async.IPWorks.TCPServer.StartListening">StartListening</see>.
		/// </remarks>
		public Task StopListening() {
			return StopListening(CancellationToken.None);
		}

		/// <summary>
		/// Follows the same sequence and awaits StopListeningAsync.
		/// </summary>
		public async Task StopListening(CancellationToken cancellationToken) {
			if (disposed) throw new ObjectDisposedException("TCPServer");
			TlsHandshake.StreamChannel locObj = obj;
			if (locObj == null) throw new ObjectDisposedException("TCPServer");

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
			if (entered) objLock.AcquireKey();
			try {
				if (entered) locObj.SetCancellationToken(cancellationToken);
				await locObj.StopListeningAsync();
			}
			catch (TlsHandshake.MailException e) { CheckCancelException(e); throw new IPWorksException(e, "TCPServer");}
			finally {
				if (entered && !disposed) { locObj.SetCancellationToken(CancellationToken.None); }
				objLock.ReleaseCurrentKey(entered);
			}
		}
		#endregion



		/// <summary>
		/// Handlers return a Task, so the Fire methods can await each one before starting the next.
		/// </summary>
		public delegate Task AsyncEventHandler<TEventArgs>(Object sender, TEventArgs e);
	}
}
