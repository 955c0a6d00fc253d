using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Common;
using TlsHandshake;
using ContentReader = TlsHandshake.AsyncRestEngine;
using HTTPCookieList = nsoftware.IPWorks.HTTPCookieList;
using Proxy = nsoftware.IPWorks.Proxy;
using ProxySettings = CertificateTools.ProxyConfiguration;
using XMLNamespaceList = nsoftware.IPWorks.XMLNamespaceList;
using XMLAttributeList = nsoftware.IPWorks.XMLAttributeList;
using XMLElementList = nsoftware.IPWorks.XMLElementList;


namespace nsoftware.@async.IPWorks{
	/// <summary>
	///   The REST component is an HTTP client that implements methods like Get, Post, and Put, which are used in web services.
	/// </summary>
	[DefaultEvent("OnTransfer")]
  	[LicenseProvider(typeof(RESTExtraValues))]
	public class REST: Component, IXmlEvents, ISslEvents {

	    /// <summary>
	    /// The inner reader behind every property, method and event argument on this class. Public
	    /// methods copy this reference into a local before they use it. Dispose never sets it back
	    /// to null, so after disposal the methods rely on the disposed flag to refuse calls.
	    /// </summary>
	    private ContentReader obj;

        /// <summary>
        /// Built on the same objLock that the public methods hold. Work the inner reader runs
        /// through this runner is therefore serialized with calls made through this class.
        /// </summary>
        private EventCallRunner syncObj;

		#region Construction

		public REST() : this((System.ComponentModel.IContainer) null, null)
		{
		}

		public REST(string rtk) : this((System.ComponentModel.IContainer) null, rtk)
		{
		}

		public REST(System.ComponentModel.IContainer container) : this(container, null)
		{
		}

		/// <summary>
		/// An async, reentrant lock. Each public method holds it across its awaits. Each Fire
		/// method raises and lowers its active count around its handlers, so the lock can tell when
		/// user code is running inside an event.
		/// </summary>
		private readonly AsyncReentrantLock objLock = new AsyncReentrantLock();

		/// <summary>
		/// The order of the steps matters. The runner must exist before the reader, because the
		/// reader takes it in its constructor. The runner's Context can only point back at the
		/// reader once the reader exists.
		/// </summary>
		public REST(IContainer container, string rtk)
		{
			if (container != null) container.Add(this);
			// These calls put the inner reader into the state named in each property's
			// DefaultValue attribute. The trailing comment on each call names the property it
			// backs. A MailException here is swallowed, so the component is still created, with
			// whatever defaults were applied before the failure.
			try {
				this.syncObj = new EventCallRunner(objLock);
				obj = new ContentReader(this, syncObj);
				// This closes the cycle between runner and reader. Nothing may raise an event
				// through the runner before this assignment.
				syncObj.Context = obj;
				obj.SetProductName("IPWorks");
				obj.SetBuildNumber("9785");
				obj.SetContentEncoding(""); //Accept
				obj.SetAuthorization(""); //Authorization
				obj.SetAuthScheme(0); //AuthScheme
				obj.SetOptionFlag(true); //BuildDOM
				obj.SetRedirectMode(0); //FollowRedirects
				obj.SetLocalFile(""); //LocalFile
				obj.SetPassword(""); //Password
				obj.SetSSLProvider(0); //SSLProvider
				// Matches the DefaultValue of 60 on Timeout. If one changes, change the other, or
				// the designer will treat the real default as a modified value.
				obj.SetTimeout(60); //Timeout
				obj.SetRangeOffset(0L); //TransferredDataLimit
				obj.NavigateTo(""); //URL
				obj.SetUsername(""); //User
				obj.SetComplete(true); //Validate
				obj.SetPendingText(""); //XErrorPath
				obj.WriteContent(""); //XPath
			} catch(MailException) {
			}
            // There are four licensing paths, tried in order. A development license passes at
            // once. An explicit runtime key is checked now, through RTKCheck. A web context at run
            // time is validated under a temporary runtime context. Otherwise the standard
            // LicenseManager check runs.
            if (LicenseChecker.IsLicensed()) {
                rtk_pass = true;
            } else if (rtk != null) {
                this.rtk = rtk;
                // rtk must be stored before RTKCheck, because RTKCheck reads the field rather than
                // taking a parameter.
                RTKCheck();
            } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
                // LicenseManager.CurrentContext is static for the whole process. Locking on its
                // type keeps other instances built on other threads from swapping the context at
                // the same moment.
                lock (typeof(LicenseManager)) {
                    LicenseContext originalContext = LicenseManager.CurrentContext;
                    try {
                        // LockContext stops other code from replacing CurrentContext while
                        // Validate runs. It must be paired with UnlockContext using the same key
                        // object.
                        LicenseManager.CurrentContext = new RuntimeLicenseContext();
                        LicenseManager.LockContext(licenseManagerLock);
                        // Any validation failure is swallowed on this path, and lob is not
                        // assigned here, so there is no License to dispose later.
                        LicenseManager.Validate(typeof(REST), this);
                    } catch(Exception) {
                    } finally {
                        // Unlocking must come before the restore. LicenseManager rejects an
                        // assignment to CurrentContext while the context is locked, so swapping
                        // these two lines would throw in the finally block and leave the temporary
                        // context in place.
                        LicenseManager.UnlockContext(licenseManagerLock);
                        LicenseManager.CurrentContext = originalContext;
                    }
                }
            } else {
                // LicenseManager.Validate throws a LicenseException when no valid license is
                // found, so construction fails on this path. The License it returns is kept in lob
                // and released in MyDispose.
                lob = LicenseManager.Validate(typeof(REST), this);
            }
		}

		/// <summary>Information about the component.</summary>
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.async.IPWorks.AboutRESTTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks 2026 - www.nsoftware.example")]
		public string About {
			get {
				// The value is a constant. The empty setter exists so the designer can write the
				// property back without an error, and anything assigned is discarded.
				return "IPWorks 2026 [Build 9785]";
			}
			set {
			}
		}

		/// <summary>Runtime license key (derived automatically from the development license).</summary>
		[DefaultValue("")]
		[Category("REST")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// A key that was set explicitly wins. Otherwise one is derived and cached in rtk, so
			// later reads and RTKCheck use the derived key. A failed derivation is swallowed, and
			// the getter then returns "" rather than null.
			get {
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}
				try {
					int errorCode = 0;
					rtk = LicenseHelper.GetRuntimeKey(34, typeof(REST), ref errorCode);
				} catch(Exception) {
				}
				return rtk ?? "";
			}
			// A null or empty value leaves the current key in place, so assigning "" cannot clear
			// it. Assigning "-" clears it: its length is 1, so rtk first becomes "-", and the
			// second test then sets rtk back to null.
			set {
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				if (value == "-") {
					rtk = null;
				}
			}
		}

		/// <summary>
		/// Runs the key check at most once per instance. rtk_pass is set only after CheckRuntimeKey
		/// returns, so if the check throws, the next public call checks again.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				LicenseHelper.CheckRuntimeKey(34, typeof(REST), rtk);
				rtk_pass = true;
			}
		}

		#endregion

		#region Destruction

		private System.ComponentModel.License lob;

		private bool disposed = false;
        private string rtk;
        private bool rtk_pass;

		/// <summary>
		/// lob is set to null after disposal, so a repeated Dispose does not release the License
		/// twice. obj keeps its reference, so its Dispose runs on every call to this method.
		/// </summary>
		private void MyDispose() {
			if(lob != null)	{ lob.Dispose(); lob = null;}
			if(obj != null) obj.Dispose();
		}

		/// <summary>
		/// base.Dispose is in a finally block, so Component cleanup runs even when the inner reader
		/// throws while disposing. disposed becomes true only after MyDispose returns.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try
			{
				MyDispose();
				if (!disposed) {
					disposed = true;
				}
			} finally
				{
					base.Dispose (disposing);
				}
		}

		#endregion

		#region Events

		/// <summary>
		/// The one static key object passed to both LockContext and UnlockContext. LicenseManager
		/// accepts the unlock only with the key that locked it.
		/// </summary>
		static private readonly object licenseManagerLock = new object();
		/// <summary>
		/// Static, so one value is shared by every instance in the process.
		/// </summary>
		static object httpCtx = null;

		/// <summary>
		/// Any exception while looking up the context is turned into null, which sends the
		/// constructor down the plain LicenseManager.Validate path.
		/// </summary>
		private static object GetHttpContext()
		{
			try
			{
				return httpCtx != null ? httpCtx : GetHttpContextBase();
			}
			catch
			{
				return null;
			}
		}

		private static object GetHttpContextBase()
		{
			return null;
		}
		/// <summary>Checks whether or not the exception is due to task cancellation; if so, rethrows the exception. </summary>
		/// <param name="e"></param>
		private void CheckCancelException(System.Exception e)
		{
			// Walks the whole InnerException chain, because the TaskCanceledException can be
			// nested several levels inside a MailException. For example, with MailException, then
			// some wrapper, then TaskCanceledException, the innermost TaskCanceledException is
			// rethrown as-is. Callers then see a cancellation rather than an IPWorksException. If
			// the chain holds no cancellation, the method returns normally and the caller wraps
			// the original exception.
			while (e != null)
			{
				if (e is TaskCanceledException)
				{
					// "throw e" rethrows the inner exception object itself. Its stack trace
					// restarts here.
					throw e;
				}
				e = e.InnerException;
			}
		}

		/// <summary>
		/// Handlers return a Task, and each Fire method awaits them one after another. A handler
		/// therefore finishes, including its async part, before the next handler starts and before
		/// the firing operation goes on.
		/// </summary>
		public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);
		/// <summary>This event is fired for plaintext segments of the input stream.</summary>
		[Description("This event is fired for plaintext segments of the input stream.")]
		public event AsyncEventHandler<RESTCharactersEventArgs> OnCharacters;

		/// <summary>
		/// This is the pattern every Fire method below follows. If there are no subscribers,
		/// nothing is built or run. Arguments are filled before the active count goes up. Handlers
		/// run in subscription order. An exception from any handler, including a cancellation,
		/// stops the remaining handlers. That exception is reported through OnError and stored as
		/// the last error. Nothing ever propagates out of a Fire method.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireCharacters(string text, CancellationToken cancellationToken)
		{
			
			if (OnCharacters != null)
			{
				RESTCharactersEventArgs e = new RESTCharactersEventArgs(cancellationToken);
				e.Charset = obj.GetCharset(); //Charset
				e._Text = text; //Text
				// It must be balanced by DecrementActive. The finally block below guarantees that
				// on every path out of the try, including handler failures.
				objLock.IncrementActive();
				try
				{
					// Takes a snapshot of the subscribers. Handlers added or removed while this
					// event is firing only take effect on the next firing.
					Delegate[] invocationList = OnCharacters.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						AsyncEventHandler<RESTCharactersEventArgs> handler = (AsyncEventHandler<RESTCharactersEventArgs>)invocationList[i];
						// Checked before each handler, so a token cancelled by an earlier handler
						// skips the rest. The resulting OperationCanceledException is caught below
						// like any other handler error. It is not rethrown.
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					
					}
				}
				catch (System.Exception ex)
				{
					// Error code -1 marks a failure raised by user event code rather than by the
					// transfer itself. The original exception is kept as the inner exception.
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the Characters event handler: " + ex.Message);
					// OnError subscribers hear of the failure before it is recorded as the
					// component's last error.
					await ReportEventError(ipwex, cancellationToken);
					obj.SetLastErrorAndCode(ipwex);
					
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>This event is fired when a comment section is encountered.</summary>
		[Description("This event is fired when a comment section is encountered.")]
		public event AsyncEventHandler<RESTCommentEventArgs> OnComment;

		/// <summary>
		/// Same firing pattern as FireCharacters.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireComment(string text, CancellationToken cancellationToken)
		{
			
			if (OnComment != null)
			{
				RESTCommentEventArgs e = new RESTCommentEventArgs(cancellationToken);
				e.Charset = obj.GetCharset(); //Charset
				e._Text = text; //Text
				objLock.IncrementActive();
				try
				{
					Delegate[] invocationList = OnComment.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						AsyncEventHandler<RESTCommentEventArgs> handler = (AsyncEventHandler<RESTCommentEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					
					}
				}
				catch (System.Exception ex)
				{
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the Comment event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetLastErrorAndCode(ipwex);
					
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>Fired immediately after a connection completes (or fails).</summary>
		[Description("Fired immediately after a connection completes (or fails).")]
		public event AsyncEventHandler<RESTConnectedEventArgs> OnConnected;

		/// <summary>
		/// Same firing pattern as FireCharacters. statusCode and description are passed through
		/// unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireConnected(int statusCode, string description, CancellationToken cancellationToken)
		{
			
			if (OnConnected != null)
			{
				RESTConnectedEventArgs e = new RESTConnectedEventArgs(cancellationToken);
				e.Charset = obj.GetCharset(); //Charset
				e._StatusCode = statusCode; //StatusCode
				e._Description = description; //Description
				objLock.IncrementActive();
				try
				{
					Delegate[] invocationList = OnConnected.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						AsyncEventHandler<RESTConnectedEventArgs> handler = (AsyncEventHandler<RESTConnectedEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					
					}
				}
				catch (System.Exception ex)
				{
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetLastErrorAndCode(ipwex);
					
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>Fired to indicate changes in the connection state.</summary>
		[Description("Fired to indicate changes in the connection state.")]
		public event AsyncEventHandler<RESTConnectionStatusEventArgs> OnConnectionStatus;

		/// <summary>
		/// Same firing pattern as FireCharacters. connectionEvent, statusCode and description are
		/// copied into the arguments before any handler runs.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken)
		{
			
			if (OnConnectionStatus != null)
			{
				RESTConnectionStatusEventArgs e = new RESTConnectionStatusEventArgs(cancellationToken);
				e.Charset = obj.GetCharset(); //Charset
				e._ConnectionEvent = connectionEvent; //ConnectionEvent
				e._StatusCode = statusCode; //StatusCode
				e._Description = description; //Description
				objLock.IncrementActive();
				try
				{
					Delegate[] invocationList = OnConnectionStatus.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						AsyncEventHandler<RESTConnectionStatusEventArgs> handler = (AsyncEventHandler<RESTConnectionStatusEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					
					}
				}
				catch (System.Exception ex)
				{
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetLastErrorAndCode(ipwex);
					
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>Fired when a connection is closed.</summary>
		[Description("Fired when a connection is closed.")]
		public event AsyncEventHandler<RESTDisconnectedEventArgs> OnDisconnected;

		/// <summary>
		/// Same firing pattern as FireCharacters.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireDisconnected(int statusCode, string description, CancellationToken cancellationToken)
		{
			
			if (OnDisconnected != null)
			{
				RESTDisconnectedEventArgs e = new RESTDisconnectedEventArgs(cancellationToken);
				e.Charset = obj.GetCharset(); //Charset
				e._StatusCode = statusCode; //StatusCode
				e._Description = description; //Description
				objLock.IncrementActive();
				try
				{
					Delegate[] invocationList = OnDisconnected.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						AsyncEventHandler<RESTDisconnectedEventArgs> handler = (AsyncEventHandler<RESTDisconnectedEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					
					}
				}
				catch (System.Exception ex)
				{
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetLastErrorAndCode(ipwex);
					
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>This event is fired when an end-element tag is encountered.</summary>
		[Description("This event is fired when an end-element tag is encountered.")]
		public event AsyncEventHandler<RESTEndElementEventArgs> OnEndElement;

		/// <summary>
		/// Same firing pattern as FireCharacters. isEmpty is passed through as given.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireEndElement(string nameSpace, string element, string QName, bool isEmpty, CancellationToken cancellationToken)
		{
			
			if (OnEndElement != null)
			{
				RESTEndElementEventArgs e = new RESTEndElementEventArgs(cancellationToken);
				e.Charset = obj.GetCharset(); //Charset
				e._Namespace = nameSpace; //Namespace
				e._Element = element; //Element
				e._QName = QName; //QName
				e._IsEmpty = isEmpty; //IsEmpty
				objLock.IncrementActive();
				try
				{
					Delegate[] invocationList = OnEndElement.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						AsyncEventHandler<RESTEndElementEventArgs> handler = (AsyncEventHandler<RESTEndElementEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					
					}
				}
				catch (System.Exception ex)
				{
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the EndElement event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetLastErrorAndCode(ipwex);
					
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>This event is fired when leaving the scope of a namespace declaration.</summary>
		[Description("This event is fired when leaving the scope of a namespace declaration.")]
		public event AsyncEventHandler<RESTEndPrefixMappingEventArgs> OnEndPrefixMapping;

		/// <summary>
		/// Same firing pattern as FireCharacters.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireEndPrefixMapping(string prefix, CancellationToken cancellationToken)
		{
			
			if (OnEndPrefixMapping != null)
			{
				RESTEndPrefixMappingEventArgs e = new RESTEndPrefixMappingEventArgs(cancellationToken);
				e.Charset = obj.GetCharset(); //Charset
				e._Prefix = prefix; //Prefix
				objLock.IncrementActive();
				try
				{
					Delegate[] invocationList = OnEndPrefixMapping.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						AsyncEventHandler<RESTEndPrefixMappingEventArgs> handler = (AsyncEventHandler<RESTEndPrefixMappingEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					
					}
				}
				catch (System.Exception ex)
				{
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the EndPrefixMapping event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetLastErrorAndCode(ipwex);
					
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>Fired when a document finishes transferring.</summary>
		[Description("Fired when a document finishes transferring.")]
		public event AsyncEventHandler<RESTEndTransferEventArgs> OnEndTransfer;

		/// <summary>
		/// Same firing pattern as FireCharacters. direction is passed through as an int, with no
		/// range check.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireEndTransfer(int direction, CancellationToken cancellationToken)
		{
			
			if (OnEndTransfer != null)
			{
				RESTEndTransferEventArgs e = new RESTEndTransferEventArgs(cancellationToken);
				e.Charset = obj.GetCharset(); //Charset
				e._Direction = direction; //Direction
				objLock.IncrementActive();
				try
				{
					Delegate[] invocationList = OnEndTransfer.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						AsyncEventHandler<RESTEndTransferEventArgs> handler = (AsyncEventHandler<RESTEndTransferEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					
					}
				}
				catch (System.Exception ex)
				{
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetLastErrorAndCode(ipwex);
					
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>Fired when information is available about errors during data delivery.</summary>
		[Description("Fired when information is available about errors during data delivery.")]
		public event AsyncEventHandler<RESTErrorEventArgs> OnError;

		/// <summary>
		/// Same pattern as FireCharacters except for one step. A failure inside an Error handler is
		/// only stored as the last error. It is never reported through ReportEventError, because
		/// that would call the Error handlers again for their own failure.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireError(int errorCode, string description, CancellationToken cancellationToken)
		{
			
			if (OnError != null)
			{
				RESTErrorEventArgs e = new RESTErrorEventArgs(cancellationToken);
				e.Charset = obj.GetCharset(); //Charset
				e._ErrorCode = errorCode; //ErrorCode
				e._Description = description; //Description
				objLock.IncrementActive();
				try
				{
					Delegate[] invocationList = OnError.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						AsyncEventHandler<RESTErrorEventArgs> handler = (AsyncEventHandler<RESTErrorEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					
					}
				}
				catch (System.Exception ex)
				{
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.SetLastErrorAndCode(ipwex);
					
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>
		///   This event is fired every time an entity needs to be evaluated.
		/// </summary>
		[Description("This event is fired every time an entity needs to be evaluated.")]
		public event AsyncEventHandler<RESTEvalEntityEventArgs> OnEvalEntity;

		/// <summary>
		/// value is a one-element array used as an in/out parameter. value[0] is read before any
		/// handler runs, so a null or empty array throws from this method itself, outside the try
		/// block, and is not reported through OnError.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireEvalEntity(string entity, string[] value, CancellationToken cancellationToken)
		{
			
			if (OnEvalEntity != null)
			{
				RESTEvalEntityEventArgs e = new RESTEvalEntityEventArgs(cancellationToken);
				e.Charset = obj.GetCharset(); //Charset
				e._Entity = entity; //Entity
				e._Value = value[0]; //Value
				objLock.IncrementActive();
				try
				{
					Delegate[] invocationList = OnEvalEntity.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						AsyncEventHandler<RESTEvalEntityEventArgs> handler = (AsyncEventHandler<RESTEvalEntityEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					
					}
				}
				catch (System.Exception ex)
				{
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the EvalEntity event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetLastErrorAndCode(ipwex);
					
				}
				finally
				{
					objLock.DecrementActive();
				}
				// Written back after the try block, so even when a handler threw, the caller gets
				// whatever the handlers set before the failure. With no subscribers the array is
				// never touched, and the caller's own value stands.
				value[0] = e._Value;
			}
		}

		/// <summary>Fired every time a header line comes in.</summary>
		[Description("Fired every time a header line comes in.")]
		public event AsyncEventHandler<RESTHeaderEventArgs> OnHeader;

		/// <summary>
		/// Same firing pattern as FireCharacters. It runs once per header line.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireHeader(string field, string value, CancellationToken cancellationToken)
		{
			
			if (OnHeader != null)
			{
				RESTHeaderEventArgs e = new RESTHeaderEventArgs(cancellationToken);
				e.Charset = obj.GetCharset(); //Charset
				e._Field = field; //Field
				e._Value = value; //Value
				objLock.IncrementActive();
				try
				{
					Delegate[] invocationList = OnHeader.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						AsyncEventHandler<RESTHeaderEventArgs> handler = (AsyncEventHandler<RESTHeaderEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					
					}
				}
				catch (System.Exception ex)
				{
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetLastErrorAndCode(ipwex);
					
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>This event is fired when a section of ignorable whitespace is encountered.</summary>
		[Description("This event is fired when a section of ignorable whitespace is encountered.")]
		public event AsyncEventHandler<RESTIgnorableWhitespaceEventArgs> OnIgnorableWhitespace;

		/// <summary>
		/// Same firing pattern as FireCharacters.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireIgnorableWhitespace(string text, CancellationToken cancellationToken)
		{
			
			if (OnIgnorableWhitespace != null)
			{
				RESTIgnorableWhitespaceEventArgs e = new RESTIgnorableWhitespaceEventArgs(cancellationToken);
				e.Charset = obj.GetCharset(); //Charset
				e._Text = text; //Text
				objLock.IncrementActive();
				try
				{
					Delegate[] invocationList = OnIgnorableWhitespace.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						AsyncEventHandler<RESTIgnorableWhitespaceEventArgs> handler = (AsyncEventHandler<RESTIgnorableWhitespaceEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					
					}
				}
				catch (System.Exception ex)
				{
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the IgnorableWhitespace event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetLastErrorAndCode(ipwex);
					
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>Fired once for each log message.</summary>
		[Description("Fired once for each log message.")]
		public event AsyncEventHandler<RESTLogEventArgs> OnLog;

		/// <summary>
		/// Same firing pattern as FireCharacters. logLevel and logType are passed through without
		/// filtering, so any level filtering has to happen before this call or in the handlers.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken)
		{
			
			if (OnLog != null)
			{
				RESTLogEventArgs e = new RESTLogEventArgs(cancellationToken);
				e.Charset = obj.GetCharset(); //Charset
				e._LogLevel = logLevel; //LogLevel
				e._Message = message; //Message
				e._LogType = logType; //LogType
				objLock.IncrementActive();
				try
				{
					Delegate[] invocationList = OnLog.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						AsyncEventHandler<RESTLogEventArgs> handler = (AsyncEventHandler<RESTLogEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					
					}
				}
				catch (System.Exception ex)
				{
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetLastErrorAndCode(ipwex);
					
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>This event fires when a meta section is encountered.</summary>
		[Description("This event fires when a meta section is encountered.")]
		public event AsyncEventHandler<RESTMetaEventArgs> OnMeta;

		/// <summary>
		/// Same firing pattern as FireCharacters.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireMeta(string text, CancellationToken cancellationToken)
		{
			
			if (OnMeta != null)
			{
				RESTMetaEventArgs e = new RESTMetaEventArgs(cancellationToken);
				e.Charset = obj.GetCharset(); //Charset
				e._Text = text; //Text
				objLock.IncrementActive();
				try
				{
					Delegate[] invocationList = OnMeta.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						AsyncEventHandler<RESTMetaEventArgs> handler = (AsyncEventHandler<RESTMetaEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					
					}
				}
				catch (System.Exception ex)
				{
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the Meta event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetLastErrorAndCode(ipwex);
					
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>This event is fired when a processing instruction section is encountered.</summary>
		[Description("This event is fired when a processing instruction section is encountered.")]
		public event AsyncEventHandler<RESTPIEventArgs> OnPI;

		/// <summary>
		/// Same firing pattern as FireCharacters.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FirePI(string text, CancellationToken cancellationToken)
		{
			
			if (OnPI != null)
			{
				RESTPIEventArgs e = new RESTPIEventArgs(cancellationToken);
				e.Charset = obj.GetCharset(); //Charset
				e._Text = text; //Text
				objLock.IncrementActive();
				try
				{
					Delegate[] invocationList = OnPI.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						AsyncEventHandler<RESTPIEventArgs> handler = (AsyncEventHandler<RESTPIEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					
					}
				}
				catch (System.Exception ex)
				{
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the PI event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetLastErrorAndCode(ipwex);
					
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>Fired when a redirection is received from the server.</summary>
		[Description("Fired when a redirection is received from the server.")]
		public event AsyncEventHandler<RESTRedirectEventArgs> OnRedirect;

		/// <summary>
		/// accept follows the same in/out array rule as FireEvalEntity. It needs at least one
		/// element, or this method throws before any handler runs.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireRedirect(string location, bool[] accept, CancellationToken cancellationToken)
		{
			
			if (OnRedirect != null)
			{
				RESTRedirectEventArgs e = new RESTRedirectEventArgs(cancellationToken);
				e.Charset = obj.GetCharset(); //Charset
				e._Location = location; //Location
				e._Accept = accept[0]; //Accept
				objLock.IncrementActive();
				try
				{
					Delegate[] invocationList = OnRedirect.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						AsyncEventHandler<RESTRedirectEventArgs> handler = (AsyncEventHandler<RESTRedirectEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					
					}
				}
				catch (System.Exception ex)
				{
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the Redirect event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetLastErrorAndCode(ipwex);
					
				}
				finally
				{
					objLock.DecrementActive();
				}
				// Handlers may flip Accept, and the last value set is what the caller reads back.
				// With no subscribers, accept[0] keeps the caller's default.
				accept[0] = e._Accept;
			}
		}

		/// <summary>Fired for every cookie set by the server.</summary>
		[Description("Fired for every cookie set by the server.")]
		public event AsyncEventHandler<RESTSetCookieEventArgs> OnSetCookie;

		/// <summary>
		/// Same firing pattern as FireCharacters. All six cookie fields are copied into the
		/// arguments before any handler runs.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireSetCookie(string name, string value, string expires, string domain, string path, bool secure, CancellationToken cancellationToken)
		{
			
			if (OnSetCookie != null)
			{
				RESTSetCookieEventArgs e = new RESTSetCookieEventArgs(cancellationToken);
				e.Charset = obj.GetCharset(); //Charset
				e._Name = name; //Name
				e._Value = value; //Value
				e._Expires = expires; //Expires
				e._Domain = domain; //Domain
				e._Path = path; //Path
				e._Secure = secure; //Secure
				objLock.IncrementActive();
				try
				{
					Delegate[] invocationList = OnSetCookie.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						AsyncEventHandler<RESTSetCookieEventArgs> handler = (AsyncEventHandler<RESTSetCookieEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					
					}
				}
				catch (System.Exception ex)
				{
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetLastErrorAndCode(ipwex);
					
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>This event is fired when a special section is encountered.</summary>
		[Description("This event is fired when a special section is encountered.")]
		public event AsyncEventHandler<RESTSpecialSectionEventArgs> OnSpecialSection;

		/// <summary>
		/// Same firing pattern as FireCharacters.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireSpecialSection(string sectionId, string text, CancellationToken cancellationToken)
		{
			
			if (OnSpecialSection != null)
			{
				RESTSpecialSectionEventArgs e = new RESTSpecialSectionEventArgs(cancellationToken);
				e.Charset = obj.GetCharset(); //Charset
				e._SectionId = sectionId; //SectionId
				e._Text = text; //Text
				objLock.IncrementActive();
				try
				{
					Delegate[] invocationList = OnSpecialSection.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						AsyncEventHandler<RESTSpecialSectionEventArgs> handler = (AsyncEventHandler<RESTSpecialSectionEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					
					}
				}
				catch (System.Exception ex)
				{
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the SpecialSection event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetLastErrorAndCode(ipwex);
					
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>Fired after the server presents its certificate to the client.</summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event AsyncEventHandler<RESTSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;

		/// <summary>
		/// accept follows the in/out array rule. certEncoded is assigned as the same array
		/// reference the caller passed, with no copy made in this method.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, CancellationToken cancellationToken)
		{
			
			if (OnSSLServerAuthentication != null)
			{
				RESTSSLServerAuthenticationEventArgs e = new RESTSSLServerAuthenticationEventArgs(cancellationToken);
				e.Charset = obj.GetCharset(); //Charset
				e._CertEncodedB = certEncoded; //CertEncoded
				e._CertSubject = certSubject; //CertSubject
				e._CertIssuer = certIssuer; //CertIssuer
				e._Status = status; //Status
				e._Accept = accept[0]; //Accept
				objLock.IncrementActive();
				try
				{
					Delegate[] invocationList = OnSSLServerAuthentication.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						AsyncEventHandler<RESTSSLServerAuthenticationEventArgs> handler = (AsyncEventHandler<RESTSSLServerAuthenticationEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					
					}
				}
				catch (System.Exception ex)
				{
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetLastErrorAndCode(ipwex);
					
				}
				finally
				{
					objLock.DecrementActive();
				}
				// The handlers' decision on Accept flows back to the caller through accept[0],
				// even if a later handler threw.
				accept[0] = e._Accept;
			}
		}

		/// <summary>Fired when secure connection progress messages are available.</summary>
		[Description("Fired when secure connection progress messages are available.")]
		public event AsyncEventHandler<RESTSSLStatusEventArgs> OnSSLStatus;

		/// <summary>
		/// Same firing pattern as FireCharacters.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireSSLStatus(string message, CancellationToken cancellationToken)
		{
			
			if (OnSSLStatus != null)
			{
				RESTSSLStatusEventArgs e = new RESTSSLStatusEventArgs(cancellationToken);
				e.Charset = obj.GetCharset(); //Charset
				e._Message = message; //Message
				objLock.IncrementActive();
				try
				{
					Delegate[] invocationList = OnSSLStatus.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						AsyncEventHandler<RESTSSLStatusEventArgs> handler = (AsyncEventHandler<RESTSSLStatusEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					
					}
				}
				catch (System.Exception ex)
				{
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetLastErrorAndCode(ipwex);
					
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>This event is fired when a begin-element tag is encountered in the document.</summary>
		[Description("This event is fired when a begin-element tag is encountered in the document.")]
		public event AsyncEventHandler<RESTStartElementEventArgs> OnStartElement;

		/// <summary>
		/// Same firing pattern as FireCharacters. It mirrors FireEndElement field for field.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireStartElement(string nameSpace, string element, string QName, bool isEmpty, CancellationToken cancellationToken)
		{
			
			if (OnStartElement != null)
			{
				RESTStartElementEventArgs e = new RESTStartElementEventArgs(cancellationToken);
				e.Charset = obj.GetCharset(); //Charset
				e._Namespace = nameSpace; //Namespace
				e._Element = element; //Element
				e._QName = QName; //QName
				e._IsEmpty = isEmpty; //IsEmpty
				objLock.IncrementActive();
				try
				{
					Delegate[] invocationList = OnStartElement.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						AsyncEventHandler<RESTStartElementEventArgs> handler = (AsyncEventHandler<RESTStartElementEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					
					}
				}
				catch (System.Exception ex)
				{
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the StartElement event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetLastErrorAndCode(ipwex);
					
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>This event is fired when entering the scope of a namespace declaration.</summary>
		[Description("This event is fired when entering the scope of a namespace declaration.")]
		public event AsyncEventHandler<RESTStartPrefixMappingEventArgs> OnStartPrefixMapping;

		/// <summary>
		/// Same firing pattern as FireCharacters.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireStartPrefixMapping(string prefix, string URI, CancellationToken cancellationToken)
		{
			
			if (OnStartPrefixMapping != null)
			{
				RESTStartPrefixMappingEventArgs e = new RESTStartPrefixMappingEventArgs(cancellationToken);
				e.Charset = obj.GetCharset(); //Charset
				e._Prefix = prefix; //Prefix
				e._URI = URI; //URI
				objLock.IncrementActive();
				try
				{
					Delegate[] invocationList = OnStartPrefixMapping.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						AsyncEventHandler<RESTStartPrefixMappingEventArgs> handler = (AsyncEventHandler<RESTStartPrefixMappingEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					
					}
				}
				catch (System.Exception ex)
				{
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the StartPrefixMapping event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetLastErrorAndCode(ipwex);
					
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>Fired when a document starts transferring (after the headers).</summary>
		[Description("Fired when a document starts transferring (after the headers).")]
		public event AsyncEventHandler<RESTStartTransferEventArgs> OnStartTransfer;

		/// <summary>
		/// Same firing pattern as FireCharacters.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireStartTransfer(int direction, CancellationToken cancellationToken)
		{
			
			if (OnStartTransfer != null)
			{
				RESTStartTransferEventArgs e = new RESTStartTransferEventArgs(cancellationToken);
				e.Charset = obj.GetCharset(); //Charset
				e._Direction = direction; //Direction
				objLock.IncrementActive();
				try
				{
					Delegate[] invocationList = OnStartTransfer.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						AsyncEventHandler<RESTStartTransferEventArgs> handler = (AsyncEventHandler<RESTStartTransferEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					
					}
				}
				catch (System.Exception ex)
				{
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetLastErrorAndCode(ipwex);
					
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>Fired when the HTTP status line is received from the server.</summary>
		[Description("Fired when the HTTP status line is received from the server.")]
		public event AsyncEventHandler<RESTStatusEventArgs> OnStatus;

		/// <summary>
		/// Same firing pattern as FireCharacters.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireStatus(string HTTPVersion, int statusCode, string description, CancellationToken cancellationToken)
		{
			
			if (OnStatus != null)
			{
				RESTStatusEventArgs e = new RESTStatusEventArgs(cancellationToken);
				e.Charset = obj.GetCharset(); //Charset
				e._HTTPVersion = HTTPVersion; //HTTPVersion
				e._StatusCode = statusCode; //StatusCode
				e._Description = description; //Description
				objLock.IncrementActive();
				try
				{
					Delegate[] invocationList = OnStatus.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						AsyncEventHandler<RESTStatusEventArgs> handler = (AsyncEventHandler<RESTStatusEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					
					}
				}
				catch (System.Exception ex)
				{
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the Status event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetLastErrorAndCode(ipwex);
					
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

		/// <summary>Fired while a document transfers (delivers document).</summary>
		[Description("Fired while a document transfers (delivers document).")]
		public event AsyncEventHandler<RESTTransferEventArgs> OnTransfer;

		/// <summary>
		/// Same firing pattern as FireCharacters. text is assigned as the same array reference the
		/// caller passed, with no copy made in this method. percentDone is passed through as given.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public async Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, CancellationToken cancellationToken)
		{
			
			if (OnTransfer != null)
			{
				RESTTransferEventArgs e = new RESTTransferEventArgs(cancellationToken);
				e.Charset = obj.GetCharset(); //Charset
				e._Direction = direction; //Direction
				e._BytesTransferred = bytesTransferred; //BytesTransferred
				e._PercentDone = percentDone; //PercentDone
				e._TextB = text; //Text
				objLock.IncrementActive();
				try
				{
					Delegate[] invocationList = OnTransfer.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						AsyncEventHandler<RESTTransferEventArgs> handler = (AsyncEventHandler<RESTTransferEventArgs>)invocationList[i];
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					
					}
				}
				catch (System.Exception ex)
				{
					MailException ipwex = new MailException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
					await ReportEventError(ipwex, cancellationToken);
					obj.SetLastErrorAndCode(ipwex);
					
				}
				finally
				{
					objLock.DecrementActive();
				}
			}
		}

	/// <summary>
	/// Raises OnError for a failure in some other event's handler. Unlike the Fire methods, it does
	/// not touch the active count and does not check the token between handlers. Charset is not set
	/// on these arguments.
	/// </summary>
	private async Task ReportEventError(MailException ce, CancellationToken cancellationToken) {
			if (OnError != null) {
				RESTErrorEventArgs args = new RESTErrorEventArgs(cancellationToken);
				args._ErrorCode = ce.GetErrorCode();
				args._Description = ce.GetErrorMessage();
				try {
					var invocationList = OnError.GetInvocationList();
					for (int i = 0; i < invocationList.Length; i++)
					{
						var handler = (AsyncEventHandler<RESTErrorEventArgs>)invocationList[i];
						await InvokeHandler(() => handler(this, args));
					}
				} catch {
				}
			}
		}

		/// <summary>
		/// When set, handlers run on this context instead of on the thread that fired the event.
		/// </summary>
		private SynchronizationContext invoker;

		/// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public SynchronizationContext InvokeThrough
		{
			get {return invoker;} 
			set {invoker = value;} 
		}


		/// <summary>
		/// Runs one handler, moving to the InvokeThrough context when one is set. The target
		/// context must keep processing posted work while this method awaits. Otherwise the posted
		/// handler never starts, and the firing operation waits for it.
		/// </summary>
		private async Task InvokeHandler(Func<Task> invoke) {
			SynchronizationContext target = invoker;
			// Reference comparison. When the code is already on the target context, the handler is
			// called directly, which avoids posting to the current context and then waiting on it.
			if(target != null && target != SynchronizationContext.Current)
			{
				// The result is the handler's own Task, not its outcome.
				// RunContinuationsAsynchronously keeps the code after the await from running
				// inline on the target context's thread inside the posted callback.
				TaskCompletionSource<Task> posted = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously);
				target.Post(state =>
				{
					try
					{
						posted.TrySetResult(invoke());
					}
					catch(Exception e)
					{
						// A handler that throws before returning its Task is captured here, so the
						// exception resurfaces at the await below rather than on the target
						// context.
						posted.TrySetException(e);
					}
				}, null);
				// The first await waits until the handler has been started on the target context
				// and has returned its Task. The second await waits for that Task to finish and
				// rethrows its failure.
				await await posted.Task;
			}
			else
			{
				await invoke();
			}
		}

		#endregion

		#region Public Properties

	
		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot
		{ 
  			// Unlike the other properties, SyncRoot passes inner exceptions through unwrapped.
  			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}

		/// <summary>This property includes a list of acceptable MIME types for the request.</summary>
		[Category("REST")]
		[Description("This property includes a list of acceptable MIME types for the request.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Accept {
			// Every property below follows the same rule. A MailException from the inner reader is
			// rethrown as an IPWorksException tagged "REST". Any other exception type passes
			// through unchanged.
			get {
			  try {
				return obj.GetContentEncoding(); //Accept
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
			set {
			  try {
			    obj.SetContentEncoding(value); //Accept
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }

		/// <summary>This property includes the Authorization string to be sent to the server.</summary>
		[Category("REST")]
		[Description("This property includes the Authorization string to be sent to the server.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Authorization {
			get {
			  try {
				return obj.GetAuthorizationHeader(); //Authorization
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
			set {
			  try {
			    obj.SetAuthorization(value); //Authorization
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>This property specifies the authentication scheme to use when server authentication is required.</summary>
		[Category("REST")]
		[Description("This property specifies the authentication scheme to use when server authentication is required.")]
		[DefaultValue(RESTAuthSchemes.authBasic)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public RESTAuthSchemes AuthScheme {
			get {
			  try {
				return (RESTAuthSchemes) (obj.GetAuthScheme()); //AuthScheme
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
			set {
			  try {
			    obj.SetAuthScheme((int)(value)); //AuthScheme
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>When set to true, this property creates an internal object model of the XML document.</summary>
		[Category("REST")]
		[Description("When set to true, this property creates an internal object model of the XML document.")]
		[DefaultValue(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool BuildDOM {
			get {
			  try {
				return obj.IsEmpty(); //BuildDOM
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
			set {
			  try {
			    obj.SetOptionFlag(value); //BuildDOM
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>Whether the component is connected.</summary>
		[Category("REST")]
		[Description("Whether the component is connected.")]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[ReadOnly(true)]
		public bool Connected {
			get {
			  try {
				return obj.IsHttp2Available(); //Connected
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>This property includes the content type for posts and puts.</summary>
		[Category("REST")]
		[Description("This property includes the content type for posts and puts.")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ContentType {
			get {
			  try {
				return obj.GetUserAgent2(); //ContentType
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
			set {
			  try {
			    obj.SetUserAgent(value); //ContentType
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>A collection of cookies.</summary>
		[Category("REST")]
		[Description("A collection of cookies.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public HTTPCookieList Cookies {
			get {
				try {
					// Each read builds a new wrapper around the reader's current cookie list. Keep
					// the wrapper rather than reading Cookies again inside a loop.
					return new HTTPCookieList(obj.GetCookies(), false); //Cookies
				} catch(MailException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>A set of properties related to firewall access.</summary>
		[Category("REST")]
		[Description("A set of properties related to firewall access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Firewall Firewall {
			get {
				try {
					FirewallSettings s = obj.GetFirewall(); //Firewall
					// Returns null when the reader holds no firewall settings. Otherwise each read
					// returns a new wrapper.
					return s != null ? new Firewall(s) : null;
				} catch(MailException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					// null is passed through to the reader. A non-null value is unwrapped to the
					// settings object it holds.
					obj.SetFirewall(value != null ? value.Unwrap() : null); //Firewall
				} catch(MailException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>
		/// Used by the designer. Firewall is written out only when settings exist, and every check
		/// builds a wrapper through the getter.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		private bool ShouldSerializeFirewall() {
			return this.Firewall != null;
		}

		/// <summary>Determines what happens when the server issues a redirect.</summary>
		[Category("REST")]
		[Description("Determines what happens when the server issues a redirect.")]
		[DefaultValue(RESTFollowRedirects.frNever)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public RESTFollowRedirects FollowRedirects {
			get {
			  try {
				return (RESTFollowRedirects) (obj.GetRedirectMode()); //FollowRedirects
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
			set {
			  try {
			    obj.SetRedirectMode((int)(value)); //FollowRedirects
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>This property includes the email address of the HTTP agent (optional).</summary>
		[Category("REST")]
		[Description("This property includes the email address of the HTTP agent (optional).")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string From {
			get {
			  try {
				return obj.GetRequestMethod(); //From
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
			set {
			  try {
			    obj.SetRequestMethod(value); //From
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>This property includes the HTTP method used for the request.</summary>
		[Category("REST")]
		[Description("This property includes the HTTP method used for the request.")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string HTTPMethod {
			get {
			  try {
				return obj.GetVerb(); //HTTPMethod
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
			set {
			  try {
			    obj.SetVerb(value); //HTTPMethod
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>The current status of the component.</summary>
		[Category("REST")]
		[Description("The current status of the component.")]
		[DefaultValue(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[ReadOnly(true)]
		public bool Idle {
			get {
			  try {
				return obj.IsAuthNone(); //Idle
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>This property includes a date determining the maximum age of the desired document.</summary>
		[Category("REST")]
		[Description("This property includes a date determining the maximum age of the desired document.")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string IfModifiedSince {
			get {
			  try {
				return obj.GetAcceptLanguage(); //IfModifiedSince
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
			set {
			  try {
			    obj.SetAcceptLanguage(value); //IfModifiedSince
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>This property includes the path to a local file for downloading. If the file exists, it is overwritten.</summary>
		[Category("REST")]
		[Description("This property includes the path to a local file for downloading. If the file exists, it is overwritten.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string LocalFile {
			get {
			  try {
				return obj.GetLocalFile(); //LocalFile
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
			set {
			  try {
			    obj.SetLocalFile(value); //LocalFile
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
		[Category("REST")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost {
			get {
			  try {
				return obj.GetLocalHost(); //LocalHost
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
			set {
			  try {
			    obj.SetLocalHost(value); //LocalHost
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>This property includes a collection of namespaces in the current stack.</summary>
		[Category("REST")]
		[Description("This property includes a collection of namespaces in the current stack.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		public XMLNamespaceList Namespaces {
			get {
				try {
					return new XMLNamespaceList(obj.GetNodes(), true); //Namespaces
				} catch(MailException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>Other headers as determined by the user (optional).</summary>
		[Category("REST")]
		[Description("Other headers as determined by the user (optional).")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OtherHeaders {
			get {
			  try {
				return obj.GetCookieValue(); //OtherHeaders
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
			set {
			  try {
			    obj.SetCookieValue(value); //OtherHeaders
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>This property includes a collection of headers returned from the last request.</summary>
		[Category("REST")]
		[Description("This property includes a collection of headers returned from the last request.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		public HeaderList ParsedHeaders {
			get {
				try {
					return new HeaderList(obj.GetHeaders(), true); //ParsedHeaders
				} catch(MailException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>This property includes a password if authentication is to be used.</summary>
		[Category("REST")]
		[Description("This property includes a password if authentication is to be used.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Password {
			get {
			  try {
				return obj.GetPassword(); //Password
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
			set {
			  try {
			    obj.SetPassword(value); //Password
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>This property includes the data to post with the URL if the POST method is used.</summary>
		[Category("REST")]
		[Description("This property includes the data to post with the URL if the POST method is used.")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string PostData {
			get {
			  try {
				// Decoded with the current Charset on every read. If the charset changes after the
				// body was set, the same bytes read back as different text.
				return TextCodec.DecodeText(obj.GetBody(), obj.GetCharset()); //PostData
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
			set {
			  try {
			    // Encoded with the Charset that is current at the moment of assignment. Set the
			    // charset first if the body depends on it.
			    obj.SetBody(TextCodec.EncodeText(value, obj.GetCharset())); //PostData
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }

		/// <summary>This property includes the data to post with the URL if the POST method is used.</summary>
		[Category("REST")]
		[Description("This property includes the data to post with the URL if the POST method is used.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] PostDataB {
			get {
			  try {
				return obj.GetBody(); //PostData
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
			set {
			  try {
			    // The array is cloned, so later changes to the caller's array do not change the
			    // body that is sent. null is passed through as null.
			    obj.SetBody((byte[])(value != null ? ((byte[])value).Clone() : null)); //PostData
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }

		/// <summary>
		/// Sets the body from a slice of value, starting at offset, for length bytes.
		/// </summary>
		public void SetPostData(byte[] value, int offset, int length) {
			try {
				 obj.SetBody(StringUtil.CopyBytes(value, offset, length)); //PostData
			} catch(MailException e) {
				throw new IPWorksException(e, "REST");
			}
		}


		/// <summary>A set of properties related to proxy access.</summary>
		[Category("REST")]
		[Description("A set of properties related to proxy access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Proxy Proxy {
			get {
				try {
					ProxySettings s = obj.GetProxyState(); //Proxy
					// Returns null when the reader holds no proxy settings. Otherwise each read
					// returns a new wrapper.
					return s != null ? new Proxy(s) : null;
				} catch(MailException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					obj.SetProxyState(value != null ? value.Unwrap() : null); //Proxy
				} catch(MailException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		private bool ShouldSerializeProxy() {
			// Used by the designer. Proxy is serialized only when settings are present.
			return this.Proxy != null;
		}

		/// <summary>This property includes the referer URL/document (optional).</summary>
		[Category("REST")]
		[Description("This property includes the referer URL/document (optional).")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Referer {
			get {
			  try {
				return obj.GetReferrer(); //Referer
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
			set {
			  try {
			    obj.SetReferrer(value); //Referer
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
		[Category("REST")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					Certificate2 s = obj.GetSSLAcceptServerCert(); //SSLAcceptServerCert
					return s != null ? new Certificate(s) : null;
				} catch(MailException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					obj.SetSSLAcceptServerCert(value != null ? value.Unwrap() : null); //SSLAcceptServerCert
				} catch(MailException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		private bool ShouldSerializeSSLAcceptServerCert() {
			// Used by the designer. The accepted server certificate is serialized only when one is
			// set.
			return SSLAcceptServerCert != null;
		}

		/// <summary>The certificate to be used during Secure Sockets Layer (SSL) negotiation.</summary>
		[Category("REST")]
		[Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert {
			get {
				try {
					Certificate2 s = obj.GetSSLCert(); //SSLCert
					return s != null ? new Certificate(s) : null;
				} catch(MailException e) {
					throw new IPWorksException(e, "REST");
				}
			}
			set {
				try {
					obj.SetSSLCert(value != null ? value.Unwrap() : null); //SSLCert
				} catch(MailException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		private bool ShouldSerializeSSLCert() {
			// Used by the designer. The client certificate is serialized only when one is set.
			return SSLCert != null;
		}

		/// <summary>The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.</summary>
		[Category("REST")]
		[Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
		[DefaultValue(RESTSSLProviders.sslpAutomatic)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public RESTSSLProviders SSLProvider {
			get {
			  try {
				return (RESTSSLProviders) (obj.GetSSLProvider()); //SSLProvider
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
			set {
			  try {
			    obj.SetSSLProvider((int)(value)); //SSLProvider
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>The server certificate for the last established connection.</summary>
		[Category("REST")]
		[Description("The server certificate for the last established connection.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Certificate SSLServerCert {
			get {
				try {
					Certificate2 s = obj.GetSSLServerCert(); //SSLServerCert
					// Returns null until a secure connection has supplied a certificate.
					return s != null ? new Certificate(s) : null;
				} catch(MailException e) {
					throw new IPWorksException(e, "REST");
				}
			}
	  	}

		[EditorBrowsable( EditorBrowsableState.Never )]
		private bool ShouldSerializeSSLServerCert() {
			// Always false. The server certificate comes from the last connection at run time and
			// must never be written into designer code.
			return false;
		}


		/// <summary>This property is the first line of the last server response.</summary>
		[Category("REST")]
		[Description("This property is the first line of the last server response.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[ReadOnly(true)]
		public string StatusLine {
			get {
			  try {
				return obj.GetStatusLine(); //StatusLine
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>The timeout for the component.</summary>
		[Category("REST")]
		[Description("The timeout for the component.")]
		[DefaultValue(60)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int Timeout {
			get {
			  try {
				return obj.GetTimeout(); //Timeout
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
			set {
			  try {
			    obj.SetTimeout(value); //Timeout
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>This property includes the content of the last response from the server.</summary>
		[Category("REST")]
		[Description("This property includes the content of the last response from the server.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public byte[] TransferredDataB {
			get {
			  try {
				return obj.GetRequestBody(); //TransferredData
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }

		/// <summary>This property includes the content of the last response from the server.</summary>
		[Category("REST")]
		[Description("This property includes the content of the last response from the server.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string TransferredData {
			get {
			  try {
				// Decoded with the current Charset on every read. TransferredDataB returns the raw
				// bytes without any decoding.
				return TextCodec.DecodeText(obj.GetRequestBody(), obj.GetCharset()); //TransferredData
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>This property includes the maximum number of bytes of data to be transferred.</summary>
		[Category("REST")]
		[Description("This property includes the maximum number of bytes of data to be transferred.")]
		[DefaultValue(0L)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public long TransferredDataLimit {
			get {
			  try {
				return obj.GetRangeOffset(); //TransferredDataLimit
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
			set {
			  try {
			    obj.SetRangeOffset(value); //TransferredDataLimit
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>The full set of headers as received from the server.</summary>
		[Category("REST")]
		[Description("The full set of headers as received from the server.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[ReadOnly(true)]
		public string TransferredHeaders {
			get {
			  try {
				return obj.GetRawData(); //TransferredHeaders
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>This property includes the URL to which the information is posted.</summary>
		[Category("REST")]
		[Description("This property includes the URL to which the information is posted.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string URL {
			get {
			  try {
				return obj.GetCurrentUrl(); //URL
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
			set {
			  try {
			    obj.NavigateTo(value); //URL
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>This property includes a user name if authentication is to be used.</summary>
		[Category("REST")]
		[Description("This property includes a user name if authentication is to be used.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string User {
			get {
			  try {
				return obj.GetUsername(); //User
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
			set {
			  try {
			    obj.SetUsername(value); //User
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>This property controls whether documents are validated during parsing.</summary>
		[Category("REST")]
		[Description("This property controls whether documents are validated during parsing.")]
		[DefaultValue(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool Validate {
			get {
			  try {
				return obj.IsComplete(); //Validate
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
			set {
			  try {
			    obj.SetComplete(value); //Validate
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>This property includes a collection of attributes of the current element.</summary>
		[Category("REST")]
		[Description("This property includes a collection of attributes of the current element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		public XMLAttributeList XAttributes {
			get {
				try {
					return new XMLAttributeList(obj.GetAttributeNodes(), true); //XAttributes
				} catch(MailException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>This property includes the collection of child elements for the current element.</summary>
		[Category("REST")]
		[Description("This property includes the collection of child elements for the current element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		public XMLElementList XChildren {
			get {
				try {
					return new XMLElementList(obj.GetElements(), true); //XChildren
				} catch(MailException e) {
					throw new IPWorksException(e, "REST");
				}
			}
		}

		/// <summary>This property includes the name of the current element.</summary>
		[Category("XPath")]
		[Description("This property includes the name of the current element.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string XElement {
			get {
			  try {
				return obj.GetLocalName(); //XElement
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>This property includes the XPath to check the server response for errors.</summary>
		[Category("REST")]
		[Description("This property includes the XPath to check the server response for errors.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string XErrorPath {
			get {
			  try {
				return obj.GetPendingText(); //XErrorPath
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
			set {
			  try {
			    obj.SetPendingText(value); //XErrorPath
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>This property includes the namespace of the current element.</summary>
		[Category("XPath")]
		[Description("This property includes the namespace of the current element.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string XNamespace {
			get {
			  try {
				return obj.GetRawText(); //XNamespace
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>This property includes the parent of the current element.</summary>
		[Category("XPath")]
		[Description("This property includes the parent of the current element.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string XParent {
			get {
			  try {
				return obj.GetValue(); //XParent
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>This property provides a way to point to a specific element in the response.</summary>
		[Category("XPath")]
		[Description("This property provides a way to point to a specific element in the response.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string XPath {
			get {
			  try {
				return obj.GetFileName(); //XPath
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
			set {
			  try {
			    obj.WriteContent(value); //XPath
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>This property includes the prefix of the current element.</summary>
		[Category("XPath")]
		[Description("This property includes the prefix of the current element.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string XPrefix {
			get {
			  try {
				return obj.GetPrefix(); //XPrefix
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>This property includes a snapshot of the current element in the document.</summary>
		[Category("XPath")]
		[Description("This property includes a snapshot of the current element in the document.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string XSubTree {
			get {
			  try {
				return obj.GetTail(); //XSubTree
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		/// <summary>This property includes the text of the current element.</summary>
		[Category("XPath")]
		[Description("This property includes the text of the current element.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string XText {
			get {
			  try {
				return obj.GetError(); //XText
			  } catch(MailException e) {
				throw new IPWorksException(e, "REST");
			  }
			}
	  }


		#endregion

		#region Public Methods
		/// <summary>
		/// Overloads without a token pass CancellationToken.None, so those calls cannot be
		/// cancelled.
		/// </summary>
		public Task AddCookie(string cookieName, string cookieValue) {
			return AddCookie(cookieName, cookieValue, CancellationToken.None);
		}
		
		/// <summary>This method adds an HTTP cookie to the local cookie cache.</summary>
		/// <exception cref="ObjectDisposedException">An attempt was made to access the component or its data members after it has been disposed.</exception>
		/// <exception cref="TaskCanceledException">The operation was canceled.</exception>
		/// <exception cref="IPWorksException">This method throws the IPWorksException in the event of a failure of any kind. The exception object contains the error code and message corresponding to the error that was encountered.</exception>
		public async Task AddCookie(string cookieName, string cookieValue, CancellationToken cancellationToken) {
			// Every public method below follows the steps here. The disposed flag is checked
			// first. obj is copied into a local so the whole call uses one reader. The license is
			// checked before the lock, so a license failure never leaves the lock held.
			if (disposed) {
				throw new ObjectDisposedException("REST");
			}
			
			ContentReader o = this.obj;
			if (o == null) {
				throw new ObjectDisposedException("REST");
			}
			RTKCheck();
			// May complete with false. In that case the key is not acquired and the token is not
			// installed, but the call still goes ahead.
			bool enteredRegion = await objLock.WaitForLockAsync( cancellationToken );
			if(enteredRegion) objLock.AcquireKey();

			try {
				// The token is installed on the reader only for calls that entered the lock, so
				// one call cannot overwrite the token of a call that holds it.
				if(enteredRegion) o.SetCancellationToken(cancellationToken);
				await o.SetCookieAsync(cookieName,cookieValue);
			} catch(MailException e) {
				// Cancellation escapes as TaskCanceledException. Every other MailException is
				// wrapped in an IPWorksException.
				CheckCancelException(e);
				throw new IPWorksException(e, "REST");
			} finally {
				// The token is reset to None so it does not carry over into the next call. After
				// disposal the reader is left alone.
				if(enteredRegion && !disposed) {
					o.SetCancellationToken(CancellationToken.None);
				}
				// The flag tells the lock whether this call actually acquired a key, so the lock
				// is released only by a call that took it.
				objLock.ReleaseCurrentKey(enteredRegion);
			}
		}

		/// <summary>
		/// Answers from the current element, so a document must already have been parsed and an
		/// element selected.
		/// </summary>
		public Task<string> Attr(string attrName) {
			return Attr(attrName, CancellationToken.None);
		}
		
		/// <summary>This method returns the value of the named attribute of the current element.</summary>
		/// <returns>The value of the requested attribute.</returns>
		/// <param name="attrName">The name of the XML attribute within the current element</param> 
		/// <exception cref="ObjectDisposedException">An attempt was made to access the component or its data members after it has been disposed.</exception>
		/// <exception cref="TaskCanceledException">The operation was canceled.</exception>
		/// <exception cref="IPWorksException">This method throws the IPWorksException in the event of a failure of any kind. The exception object contains the error code and message corresponding to the error that was encountered.</exception>
		public async Task<string> Attr(string attrName, CancellationToken cancellationToken) {
			if (disposed) {
				throw new ObjectDisposedException("REST");
			}
			
			ContentReader o = this.obj;
			if (o == null) {
				throw new ObjectDisposedException("REST");
			}
			RTKCheck();
			bool enteredRegion = await objLock.WaitForLockAsync( cancellationToken );
			if(enteredRegion) objLock.AcquireKey();

			try {
				if(enteredRegion) o.SetCancellationToken(cancellationToken);
				return await o.ReadTextAsync(attrName);
			} catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "REST");
			} finally {
				if(enteredRegion && !disposed) {
					o.SetCancellationToken(CancellationToken.None);
				}
				objLock.ReleaseCurrentKey(enteredRegion);
			}
		}

		public Task<string> Config(string configurationString) {
			return Config(configurationString, CancellationToken.None);
		}
		
		/// <summary>Sets or retrieves a configuration setting.</summary>
		/// <returns>The requested configuration setting when the call is a query.</returns>
		/// <param name="configurationString">ConfigurationString contains the configuration setting being queried or assigned. This parameter is in the form "PropertyName=Value". If the equal sign '=' is not present it denotes a query, and the value of the property is returned by the method.</param> 
		/// <exception cref="ObjectDisposedException">An attempt was made to access the component or its data members after it has been disposed.</exception>
		/// <exception cref="TaskCanceledException">The operation was canceled.</exception>
		/// <exception cref="IPWorksException">This method throws the IPWorksException in the event of a failure of any kind. The exception object contains the error code and message corresponding to the error that was encountered.</exception>
		public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
			if (disposed) {
				throw new ObjectDisposedException("REST");
			}
			
			ContentReader o = this.obj;
			if (o == null) {
				throw new ObjectDisposedException("REST");
			}
			// These queries are answered locally, before the license check and the lock, so they
			// still work when another call holds the lock. The comparisons are exact and
			// case-sensitive: "nodeid", or "NodeID" with spaces around it, is passed on to the
			// reader instead.
			if(configurationString == "NodeID") return NodeIdProvider.GetNodeId();
			if(configurationString == "BuildInfo") return "26.0.9785";
			if(configurationString == "MajorVersion") return "26";
			if(configurationString == "LicenseInfo") return LicenseHelper.GetLicenseInfo(34, typeof(REST), rtk, "");
			// The check applies only to assignments. After Trim the string must start with the
			// setting name, ignoring case under the current culture, and must contain '=' after
			// its first character. For example, "usefipscompliantapi=true" enables it, while a
			// bare "UseFIPSCompliantAPI" query does not. The string is still passed to the reader
			// afterwards. A null string skips this check.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				LicenseHelper.EnableFips(rtk);
			}
			RTKCheck();
			bool enteredRegion = await objLock.WaitForLockAsync( cancellationToken );
			if(enteredRegion) objLock.AcquireKey();

			try {
				if(enteredRegion) o.SetCancellationToken(cancellationToken);
				// Returns the value for a query. The result for an assignment comes from the
				// reader.
				return await o.ConfigAsync(configurationString);
			} catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "REST");
			} finally {
				if(enteredRegion && !disposed) {
					o.SetCancellationToken(CancellationToken.None);
				}
				objLock.ReleaseCurrentKey(enteredRegion);
			}
		}

		public Task Delete(string URL) {
			return Delete(URL, CancellationToken.None);
		}
		
		/// <summary>This method uploads information using an HTTP delete process.</summary>
		/// <param name="URL">This parameter includes the document URL, including the protocol and the host address, as well as a port if one is needed, specified after the host name.</param> 
		/// <exception cref="ObjectDisposedException">An attempt was made to access the component or its data members after it has been disposed.</exception>
		/// <exception cref="TaskCanceledException">The operation was canceled.</exception>
		/// <exception cref="IPWorksException">This method throws the IPWorksException in the event of a failure of any kind. The exception object contains the error code and message corresponding to the error that was encountered.</exception>
		public async Task Delete(string URL, CancellationToken cancellationToken) {
			if (disposed) {
				throw new ObjectDisposedException("REST");
			}
			
			ContentReader o = this.obj;
			if (o == null) {
				throw new ObjectDisposedException("REST");
			}
			RTKCheck();
			bool enteredRegion = await objLock.WaitForLockAsync( cancellationToken );
			if(enteredRegion) objLock.AcquireKey();

			try {
				if(enteredRegion) o.SetCancellationToken(cancellationToken);
				await o.SendRequestAsync(URL);
			} catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "REST");
			} finally {
				if(enteredRegion && !disposed) {
					o.SetCancellationToken(CancellationToken.None);
				}
				objLock.ReleaseCurrentKey(enteredRegion);
			}
		}

		/// <summary>
		/// Goes through the same lock as the other methods, so queued events are processed in order
		/// with calls made on this instance.
		/// </summary>
		public Task DoEvents() {
			return DoEvents(CancellationToken.None);
		}
		
		/// <summary>This method processes events in the internal message queue.</summary>
		/// <exception cref="ObjectDisposedException">An attempt was made to access the component or its data members after it has been disposed.</exception>
		/// <exception cref="TaskCanceledException">The operation was canceled.</exception>
		/// <exception cref="IPWorksException">This method throws the IPWorksException in the event of a failure of any kind. The exception object contains the error code and message corresponding to the error that was encountered.</exception>
		public async Task DoEvents(CancellationToken cancellationToken) {
			if (disposed) {
				throw new ObjectDisposedException("REST");
			}
			
			ContentReader o = this.obj;
			if (o == null) {
				throw new ObjectDisposedException("REST");
			}
			RTKCheck();
			bool enteredRegion = await objLock.WaitForLockAsync( cancellationToken );
			if(enteredRegion) objLock.AcquireKey();

			try {
				if(enteredRegion) o.SetCancellationToken(cancellationToken);
				await o.DoEventsAsync();
			} catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "REST");
			} finally {
				if(enteredRegion && !disposed) {
					o.SetCancellationToken(CancellationToken.None);
				}
				objLock.ReleaseCurrentKey(enteredRegion);
			}
		}

		public Task Get(string URL) {
			return Get(URL, CancellationToken.None);
		}
		
		/// <summary>This method downloads information using an HTTP get process.</summary>
		/// <param name="URL">This parameter includes the document URL, including the protocol and the host address, as well as a port if one is needed, specified after the host name.</param> 
		/// <exception cref="ObjectDisposedException">An attempt was made to access the component or its data members after it has been disposed.</exception>
		/// <exception cref="TaskCanceledException">The operation was canceled.</exception>
		/// <exception cref="IPWorksException">This method throws the IPWorksException in the event of a failure of any kind. The exception object contains the error code and message corresponding to the error that was encountered.</exception>
		public async Task Get(string URL, CancellationToken cancellationToken) {
			if (disposed) {
				throw new ObjectDisposedException("REST");
			}
			
			ContentReader o = this.obj;
			if (o == null) {
				throw new ObjectDisposedException("REST");
			}
			RTKCheck();
			bool enteredRegion = await objLock.WaitForLockAsync( cancellationToken );
			if(enteredRegion) objLock.AcquireKey();

			try {
				if(enteredRegion) o.SetCancellationToken(cancellationToken);
				await o.FetchAsync(URL);
			} catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "REST");
			} finally {
				if(enteredRegion && !disposed) {
					o.SetCancellationToken(CancellationToken.None);
				}
				objLock.ReleaseCurrentKey(enteredRegion);
			}
		}

		/// <summary>
		/// Checks the path without any state change visible from this class.
		/// </summary>
		public Task<bool> HasXPath(string XPath) {
			return HasXPath(XPath, CancellationToken.None);
		}
		
		/// <summary>This method checks whether the given XPath exists in the document.</summary>
		/// <returns>True if XPath exists, False otherwise.</returns>
		/// <param name="XPath">This parameter includes the XPath to the desired child element.</param> 
		/// <exception cref="ObjectDisposedException">An attempt was made to access the component or its data members after it has been disposed.</exception>
		/// <exception cref="TaskCanceledException">The operation was canceled.</exception>
		/// <exception cref="IPWorksException">This method throws the IPWorksException in the event of a failure of any kind. The exception object contains the error code and message corresponding to the error that was encountered.</exception>
		public async Task<bool> HasXPath(string XPath, CancellationToken cancellationToken) {
			if (disposed) {
				throw new ObjectDisposedException("REST");
			}
			
			ContentReader o = this.obj;
			if (o == null) {
				throw new ObjectDisposedException("REST");
			}
			RTKCheck();
			bool enteredRegion = await objLock.WaitForLockAsync( cancellationToken );
			if(enteredRegion) objLock.AcquireKey();

			try {
				if(enteredRegion) o.SetCancellationToken(cancellationToken);
				return await o.IsValidAsync(XPath);
			} catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "REST");
			} finally {
				if(enteredRegion && !disposed) {
					o.SetCancellationToken(CancellationToken.None);
				}
				objLock.ReleaseCurrentKey(enteredRegion);
			}
		}

		/// <summary>
		/// Takes the same lock and token steps as every other method.
		/// </summary>
		public Task Interrupt() {
			return Interrupt(CancellationToken.None);
		}
		
		/// <summary>This method interrupts the current method.</summary>
		/// <exception cref="ObjectDisposedException">An attempt was made to access the component or its data members after it has been disposed.</exception>
		/// <exception cref="TaskCanceledException">The operation was canceled.</exception>
		/// <exception cref="IPWorksException">This method throws the IPWorksException in the event of a failure of any kind. The exception object contains the error code and message corresponding to the error that was encountered.</exception>
		public async Task Interrupt(CancellationToken cancellationToken) {
			if (disposed) {
				throw new ObjectDisposedException("REST");
			}
			
			ContentReader o = this.obj;
			if (o == null) {
				throw new ObjectDisposedException("REST");
			}
			RTKCheck();
			bool enteredRegion = await objLock.WaitForLockAsync( cancellationToken );
			if(enteredRegion) objLock.AcquireKey();

			try {
				if(enteredRegion) o.SetCancellationToken(cancellationToken);
				await o.CloseAsync2();
			} catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "REST");
			} finally {
				if(enteredRegion && !disposed) {
					o.SetCancellationToken(CancellationToken.None);
				}
				objLock.ReleaseCurrentKey(enteredRegion);
			}
		}

		public Task Patch(string URL) {
			return Patch(URL, CancellationToken.None);
		}
		
		/// <summary>This method uploads information using an HTTP patch process.</summary>
		/// <param name="URL">This parameter includes the document URL, including the protocol and the host address, as well as a port if one is needed, specified after the host name.</param> 
		/// <exception cref="ObjectDisposedException">An attempt was made to access the component or its data members after it has been disposed.</exception>
		/// <exception cref="TaskCanceledException">The operation was canceled.</exception>
		/// <exception cref="IPWorksException">This method throws the IPWorksException in the event of a failure of any kind. The exception object contains the error code and message corresponding to the error that was encountered.</exception>
		public async Task Patch(string URL, CancellationToken cancellationToken) {
			if (disposed) {
				throw new ObjectDisposedException("REST");
			}
			
			ContentReader o = this.obj;
			if (o == null) {
				throw new ObjectDisposedException("REST");
			}
			RTKCheck();
			bool enteredRegion = await objLock.WaitForLockAsync( cancellationToken );
			if(enteredRegion) objLock.AcquireKey();

			try {
				if(enteredRegion) o.SetCancellationToken(cancellationToken);
				await o.HeadAsync(URL);
			} catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "REST");
			} finally {
				if(enteredRegion && !disposed) {
					o.SetCancellationToken(CancellationToken.None);
				}
				objLock.ReleaseCurrentKey(enteredRegion);
			}
		}

		public Task Post(string URL) {
			return Post(URL, CancellationToken.None);
		}
		
		/// <summary>This method uploads information using an HTTP post process.</summary>
		/// <param name="URL">This parameter includes the document URL, including the protocol and the host address, as well as a port if one is needed, specified after the host name.</param> 
		/// <exception cref="ObjectDisposedException">An attempt was made to access the component or its data members after it has been disposed.</exception>
		/// <exception cref="TaskCanceledException">The operation was canceled.</exception>
		/// <exception cref="IPWorksException">This method throws the IPWorksException in the event of a failure of any kind. The exception object contains the error code and message corresponding to the error that was encountered.</exception>
		public async Task Post(string URL, CancellationToken cancellationToken) {
			if (disposed) {
				throw new ObjectDisposedException("REST");
			}
			
			ContentReader o = this.obj;
			if (o == null) {
				throw new ObjectDisposedException("REST");
			}
			RTKCheck();
			bool enteredRegion = await objLock.WaitForLockAsync( cancellationToken );
			if(enteredRegion) objLock.AcquireKey();

			try {
				if(enteredRegion) o.SetCancellationToken(cancellationToken);
				await o.PutAsync(URL);
			} catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "REST");
			} finally {
				if(enteredRegion && !disposed) {
					o.SetCancellationToken(CancellationToken.None);
				}
				objLock.ReleaseCurrentKey(enteredRegion);
			}
		}

		public Task Put(string URL) {
			return Put(URL, CancellationToken.None);
		}
		
		/// <summary>This method uploads information using an HTTP put process.</summary>
		/// <param name="URL">This parameter includes the document URL, including the protocol and the host address, as well as a port if one is needed, specified after the host name.</param> 
		/// <exception cref="ObjectDisposedException">An attempt was made to access the component or its data members after it has been disposed.</exception>
		/// <exception cref="TaskCanceledException">The operation was canceled.</exception>
		/// <exception cref="IPWorksException">This method throws the IPWorksException in the event of a failure of any kind. The exception object contains the error code and message corresponding to the error that was encountered.</exception>
		public async Task Put(string URL, CancellationToken cancellationToken) {
			if (disposed) {
				throw new ObjectDisposedException("REST");
			}
			
			ContentReader o = this.obj;
			if (o == null) {
				throw new ObjectDisposedException("REST");
			}
			RTKCheck();
			bool enteredRegion = await objLock.WaitForLockAsync( cancellationToken );
			if(enteredRegion) objLock.AcquireKey();

			try {
				if(enteredRegion) o.SetCancellationToken(cancellationToken);
				await o.DeleteAsync(URL);
			} catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "REST");
			} finally {
				if(enteredRegion && !disposed) {
					o.SetCancellationToken(CancellationToken.None);
				}
				objLock.ReleaseCurrentKey(enteredRegion);
			}
		}

		public Task Query(string URL) {
			return Query(URL, CancellationToken.None);
		}
		
		/// <summary>This method uploads information using an HTTP query process (i.e. an HTTP request that uses the QUERY method).</summary>
		/// <param name="URL">This parameter includes the document URL, including the protocol and the host address, as well as a port if one is needed, specified after the host name.</param> 
		/// <exception cref="ObjectDisposedException">An attempt was made to access the component or its data members after it has been disposed.</exception>
		/// <exception cref="TaskCanceledException">The operation was canceled.</exception>
		/// <exception cref="IPWorksException">This method throws the IPWorksException in the event of a failure of any kind. The exception object contains the error code and message corresponding to the error that was encountered.</exception>
		public async Task Query(string URL, CancellationToken cancellationToken) {
			if (disposed) {
				throw new ObjectDisposedException("REST");
			}
			
			ContentReader o = this.obj;
			if (o == null) {
				throw new ObjectDisposedException("REST");
			}
			RTKCheck();
			bool enteredRegion = await objLock.WaitForLockAsync( cancellationToken );
			if(enteredRegion) objLock.AcquireKey();

			try {
				if(enteredRegion) o.SetCancellationToken(cancellationToken);
				await o.OptionsAsync(URL);
			} catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "REST");
			} finally {
				if(enteredRegion && !disposed) {
					o.SetCancellationToken(CancellationToken.None);
				}
				objLock.ReleaseCurrentKey(enteredRegion);
			}
		}

		/// <summary>
		/// Resets the reader's state but not the disposed flag or the license state held by this
		/// class.
		/// </summary>
		public Task Reset() {
			return Reset(CancellationToken.None);
		}
		
		/// <summary>This method resets the component to the initial state.</summary>
		/// <exception cref="ObjectDisposedException">An attempt was made to access the component or its data members after it has been disposed.</exception>
		/// <exception cref="TaskCanceledException">The operation was canceled.</exception>
		/// <exception cref="IPWorksException">This method throws the IPWorksException in the event of a failure of any kind. The exception object contains the error code and message corresponding to the error that was encountered.</exception>
		public async Task Reset(CancellationToken cancellationToken) {
			if (disposed) {
				throw new ObjectDisposedException("REST");
			}
			
			ContentReader o = this.obj;
			if (o == null) {
				throw new ObjectDisposedException("REST");
			}
			RTKCheck();
			bool enteredRegion = await objLock.WaitForLockAsync( cancellationToken );
			if(enteredRegion) objLock.AcquireKey();

			try {
				if(enteredRegion) o.SetCancellationToken(cancellationToken);
				await o.InterruptAsync();
			} catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "REST");
			} finally {
				if(enteredRegion && !disposed) {
					o.SetCancellationToken(CancellationToken.None);
				}
				objLock.ReleaseCurrentKey(enteredRegion);
			}
		}

		/// <summary>
		/// Returns false rather than throwing when the path does not resolve. Other failures still
		/// surface as IPWorksException.
		/// </summary>
		public Task<bool> TryXPath(string xpath) {
			return TryXPath(xpath, CancellationToken.None);
		}
		
		/// <summary>This method tries to move to the given XPath and reports whether it succeeded.</summary>
		/// <returns>True if XPath is valid within the node's subtree, False otherwise.</returns>
		/// <param name="xpath">This parameter includes the XPath to the desired child element.</param> 
		/// <exception cref="ObjectDisposedException">An attempt was made to access the component or its data members after it has been disposed.</exception>
		/// <exception cref="TaskCanceledException">The operation was canceled.</exception>
		/// <exception cref="IPWorksException">This method throws the IPWorksException in the event of a failure of any kind. The exception object contains the error code and message corresponding to the error that was encountered.</exception>
		public async Task<bool> TryXPath(string xpath, CancellationToken cancellationToken) {
			if (disposed) {
				throw new ObjectDisposedException("REST");
			}
			
			ContentReader o = this.obj;
			if (o == null) {
				throw new ObjectDisposedException("REST");
			}
			RTKCheck();
			bool enteredRegion = await objLock.WaitForLockAsync( cancellationToken );
			if(enteredRegion) objLock.AcquireKey();

			try {
				if(enteredRegion) o.SetCancellationToken(cancellationToken);
				return await o.HasEntryAsync(xpath);
			} catch(MailException e) {
				CheckCancelException(e);
				throw new IPWorksException(e, "REST");
			} finally {
				if(enteredRegion && !disposed) {
					o.SetCancellationToken(CancellationToken.None);
				}
				objLock.ReleaseCurrentKey(enteredRegion);
			}
		}


		#endregion

	}

}
