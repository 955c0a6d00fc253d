/*
 * Exposes a Web Connector SOAP session as a designer component whose events let the host
 * application answer each step of the session. The protocol work is delegated to a
 * QbwcSoapHandler, which receives this component and a shared lock object when it is built. The
 * public Fire methods pass values in and out through single-element arrays. Each one copies the
 * array values into an event-args object, runs the subscribed handler (through InvokeThrough if a
 * Control is set), routes any handler exception to OnError and the handler object, and then writes
 * the args back into the arrays. Properties and methods forward to the handler object and rethrow
 * its NativeException as ZenviRioQbwcserverException. A license check runs in the constructor, or
 * else on the first call to any public method.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Web;
using System.Windows.Forms;
using App.Transactions;

namespace nsoftware.ZenviRio {
	[LicenseProvider(typeof(QbwcserverExtraValues))]
	[DefaultEvent("OnServerVersion")]
	public class Qbwcserver : System.ComponentModel.Component, IConnectorEvents {
	  /// <summary>
	  /// Static token given to LicenseManager.LockContext and UnlockContext; unlocking needs this
	  /// same object, so it is shared across all instances.
	  /// </summary>
	  private static readonly object licenseManagerLock = new object();

   /// <summary>
   /// Every handler takes the component as sender plus a typed args object; the Fire methods read
   /// back any args fields that carry out-values after the handler returns.
   /// </summary>
   public delegate void ObribeMexateHandler(object sender, QbwcserverAuthenticateEventArgs e);
   public delegate void OnClientVersionHandler(object sender, QbwcserverClientVersionEventArgs e);
   public delegate void OnCloseConnectionHandler(object sender, QbwcserverCloseConnectionEventArgs e);
   public delegate void OnConnectionErrorHandler(object sender, QbwcserverConnectionErrorEventArgs e);
   public delegate void OnErrorHandler(object sender, QbwcserverErrorEventArgs e);
   public delegate void OnGetInteractiveURLHandler(object sender, QbwcserverGetInteractiveURLEventArgs e);
   public delegate void OnGetLastErrorHandler(object sender, QbwcserverGetLastErrorEventArgs e);
   public delegate void OnInteractiveDoneHandler(object sender, QbwcserverInteractiveDoneEventArgs e);
   public delegate void OnInteractiveRejectedHandler(object sender, QbwcserverInteractiveRejectedEventArgs e);
   public delegate void OnReceiveResponseHandler(object sender, QbwcserverReceiveResponseEventArgs e);
   public delegate void OnSendRequestHandler(object sender, QbwcserverSendRequestEventArgs e);
   public delegate void OnServerVersionHandler(object sender, QbwcserverServerVersionEventArgs e);







	  /// <summary>
	  /// Handler object that does all protocol and file work; every property and method below
	  /// forwards to it, so it stays null only if its construction threw NativeException.
	  /// </summary>
	  private QbwcSoapHandler obj;
	  /// <summary>
	  /// Passed to the handler object and locked while a marshalled event call is pending, so both
	  /// sides coordinate on one monitor.
	  /// </summary>
	  private Object syncObj; // for synchronizing access between events and main thread

	  /// <summary>
	  /// Runtime license key: it is set through the constructor or RuntimeLicense, and otherwise
	  /// filled in lazily by the RuntimeLicense getter.
	  /// </summary>
	  private string rtk;

	  /// <summary>
	  /// License returned by LicenseManager.Validate in the design-time branch of the constructor;
	  /// it is released in MyDispose.
	  /// </summary>
	  private System.ComponentModel.License lob = null;

   /// <summary>
   /// Backing delegates for the events; the Fire methods invoke them directly and do nothing when
   /// they are null.
   /// </summary>
   private ObribeMexateHandler authenticateHandler = null;
   private OnClientVersionHandler clientVersionHandler = null;
   private OnCloseConnectionHandler closeConnectionHandler = null;
   private OnConnectionErrorHandler connectionErrorHandler = null;
   private OnErrorHandler errorHandler = null;
   private OnGetInteractiveURLHandler getInteractiveURLHandler = null;
   private OnGetLastErrorHandler getLastErrorHandler = null;
   private OnInteractiveDoneHandler interactiveDoneHandler = null;
   private OnInteractiveRejectedHandler interactiveRejectedHandler = null;
   private OnReceiveResponseHandler receiveResponseHandler = null;
   private OnSendRequestHandler sendRequestHandler = null;
   private OnServerVersionHandler serverVersionHandler = null;

	  /// <summary>
	  /// When non-null and called from another thread, events are marshalled onto this control's
	  /// thread.
	  /// </summary>
	  private Control invoker = null;

	  private static Object GetHttpContextBase() {
		return null;
	  }

	  private static Object httpCtx = null;

	  /// <summary>
	  /// Returns httpCtx when set, otherwise GetHttpContextBase's result, which is null; any
	  /// exception while doing so also yields null.
	  /// </summary>
	  private static Object GetHttpContext() {
		try {
			return (httpCtx != null) ? httpCtx : GetHttpContextBase();
		} catch {
			return null;
		}
	  }

	  /// <summary>
	  /// The three convenience constructors all funnel into the two-argument constructor with null
	  /// for whatever is omitted.
	  /// </summary>
	  public Qbwcserver() : this(null, null) {
	  }
	
	  public Qbwcserver(String rtk) : this(null, rtk) {
	  }
	
	  public Qbwcserver(System.ComponentModel.IContainer container) : this(container, null) {
	  }
	
	  
	
	  /// <summary>
	  /// Set once a license path has succeeded; while false, each public method runs the key check
	  /// before doing its work.
	  /// </summary>
	  private bool rtk_pass = false;
	 	
		  /// <summary>
		  /// Registers with the container first, then builds the handler object and then picks a
		  /// license path. At most one of the four license branches runs.
		  /// </summary>
		  public Qbwcserver(IContainer container, String rtk)
	  {
		if (container != null)
		  container.Add(this);

		// A NativeException here is swallowed, leaving obj null; MyDispose tolerates that, but the
		// properties and methods that use obj would throw NullReferenceException.
		try {
		  syncObj = new object();
		  obj = new QbwcSoapHandler(this, syncObj);
		  // New instances start with Overwrite off, which matches the property's
		  // DefaultValue(false).
		  obj.SetOverwriteExisting(false);
		}
		catch (NativeException) {
		}

		// Branch order matters: the static check wins over a supplied key, a supplied key skips
		// LicenseManager entirely, and only the last branch stores a License object in lob.
		if (ISessionCommands.P()) 
				rtk_pass = true;
	  
		  else if (rtk != null) {
			this.rtk = rtk;
			
			// The supplied key is passed to LicenseKeyGenerator.K with this type before rtk_pass
			// is set, so if K throws the constructor fails and no instance is returned.
			LicenseKeyGenerator.K(95, typeof(Qbwcserver), rtk);
			rtk_pass = true;
		  
		  }
		  else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
			// For Runtime license in ASP.NET, no license files should be needed
			lock (typeof(System.ComponentModel.LicenseManager)) {
			  // The current context is saved so that the finally block can restore it even when
			  // Validate throws. Here failures are swallowed and rtk_pass stays false, so the
			  // check is retried on the first method call.
			  System.ComponentModel.LicenseContext savedContext = System.ComponentModel.LicenseManager.CurrentContext;

			  try {
				System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
				// LockContext stops other code from replacing CurrentContext while the temporary
				// runtime context is in place.
				System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
				System.ComponentModel.LicenseManager.Validate(typeof(Qbwcserver), this);
			  } catch (Exception) {
			  } finally {
				System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
				System.ComponentModel.LicenseManager.CurrentContext = savedContext;
			  }
			}
		  }
		  else {
			// LicenseManager.Validate throws LicenseException when no valid license is found, so
			// construction fails in that case.
			lob = System.ComponentModel.LicenseManager.Validate(typeof(Qbwcserver), this);
		  }
	  }
		

	
	  /// <summary>
	  /// lob is nulled after disposal so a second Dispose does not dispose it again; obj is not
	  /// nulled and is disposed on each call.
	  /// </summary>
	  private void MyDispose() {
		if (lob != null) {
		  lob.Dispose();
		  lob = null;
		}
		if (obj != null)
		  obj.Dispose();
	  }
  
	
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("QBWCServer")]
		public
		String RuntimeLicense
		{
			get
			{
				// A cached non-empty key is returned as is; only a null or empty key triggers
				// generation.
				if (rtk != null && rtk.Length > 0)
					return rtk;

				try {
					int __ret = 0;
					// Generation failures are swallowed, which leaves rtk unchanged; the ref
					// result code is ignored.
					rtk = LicenseKeyGenerator.B(95, typeof(Qbwcserver), ref __ret);
				} catch (Exception) {
				}

				// Callers never get null: for example, when rtk is null and generation throws, the
				// getter returns "".
				return (rtk == null) ? "" : rtk;
			}
			set
			{
				// Null or empty values are ignored, so assigning "" keeps the current key.
				if (value != null && value.Length > 0)
					rtk = value;

				// "-" clears the key. It is first stored by the line above and then replaced with
				// null here, so the next get regenerates the key.
				if (value == "-")
					rtk = null;
			}
		}
	
	
	  /// <summary>
	  /// The finally block makes sure base.Dispose runs even when releasing the license or the
	  /// handler object throws.
	  /// </summary>
	  protected override void Dispose(bool disposing) {
		try {
		  MyDispose();
		} finally {
		  base.Dispose(disposing);
		}
	  }
	
	
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("QuickBooks Integrator 2016 - www.vendor.example")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutQbwcserverTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public String About {
			// The setter does nothing, so the designer can show this property without it being
			// changed.
			get { return "QuickBooks Integrator 2016 [Build " + "7240" + "]"; }
			set  {}
		}

		// Events

		[Description("Fired when the QuickBooks Web Connector authenticates.")]
		public event ObribeMexateHandler ObribeMexate
		{
		  // Synchronized add and remove lock on the instance; the Fire methods read the delegate
		  // fields without taking that lock.
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { authenticateHandler += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  remove { authenticateHandler -= value; }
		}
		[Description("Provides the QuickBooks Web Connector version information.")]
		public event OnClientVersionHandler OnClientVersion
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { clientVersionHandler += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  remove { clientVersionHandler -= value; }
		}
		[Description("Fires when the update session completes.")]
		public event OnCloseConnectionHandler OnCloseConnection
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { closeConnectionHandler += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  remove { closeConnectionHandler -= value; }
		}
		[Description("Fires when QuickBooks Web Connector is unable to connect to QuickBooks.")]
		public event OnConnectionErrorHandler OnConnectionError
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { connectionErrorHandler += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  remove { connectionErrorHandler -= value; }
		}
		
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { errorHandler += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  remove { errorHandler -= value; }
		}

		[Description("Fires when the URL for an interactive session is needed.")]
		public event OnGetInteractiveURLHandler OnGetInteractiveURL
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { getInteractiveURLHandler += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  remove { getInteractiveURLHandler -= value; }
		}
		[Description("Fires when QuickBooks Web Connector checks for error information.")]
		public event OnGetLastErrorHandler OnGetLastError
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { getLastErrorHandler += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  remove { getLastErrorHandler -= value; }
		}
		[Description("This event fires when QuickBooks Web Connector checks to see if the interactive session is finished.")]
		public event OnInteractiveDoneHandler OnInteractiveDone
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { interactiveDoneHandler += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  remove { interactiveDoneHandler -= value; }
		}
		[Description("This event fires after a user rejects an interactive session.")]
		public event OnInteractiveRejectedHandler OnInteractiveRejected
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { interactiveRejectedHandler += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  remove { interactiveRejectedHandler -= value; }
		}
		[Description("Fires when a response is received.")]
		public event OnReceiveResponseHandler OnReceiveResponse
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { receiveResponseHandler += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  remove { receiveResponseHandler -= value; }
		}
		[Description("Fires when QuickBooks Web Connector asks for a request.")]
		public event OnSendRequestHandler OnSendRequest
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { sendRequestHandler += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  remove { sendRequestHandler -= value; }
		}
		[Description("Fires when QuickBooks Web Connector requests the version of your application.")]
		public event OnServerVersionHandler OnServerVersion
		{
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  add { serverVersionHandler += value; }
		  [MethodImpl(MethodImplOptions.Synchronized)]
		  remove { serverVersionHandler -= value; }
		}

		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		public Control InvokeThrough {
		  get { return invoker; }
		  set { invoker = value; }
		}

		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			// Both accessors forward to the handler object; the setter goes through its
			// ISessionCommands interface.
			get { return obj.GetSyncRoot(); }
			set { ((ISessionCommands)obj).SetSyncRoot(value);	}
		}


		// Event dispatcher methods.
	
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		  public void FireAuthenticate
		  (String user, String password, bool[] accept, bool[] busy, bool[] noWork, String[] sessionTicket, String[] companyFile, int[] updateDelay, int[] updateInterval) 
		  {
			// With no subscriber, the out-arrays are left exactly as the caller passed them.
			if (authenticateHandler != null) {
			  QbwcserverAuthenticateEventArgs _e = new QbwcserverAuthenticateEventArgs();
			  
			  // Every Fire method stamps the handler object's current charset onto the args before
			  // raising the event.
			  _e.Charset = ((ISessionCommands)obj).GetCharset();
			  
			  
			  _e._User = user;
		
			  
			  
			  _e._Password = password;
		
			  
			  
			  // Each in/out array is read at index 0, so the caller must pass arrays of length at
			  // least one.
			  _e._Accept = accept[0];
		
			  
			  
			  _e._Busy = busy[0];
		
			  
			  
			  _e._NoWork = noWork[0];
		
			  
			  
			  _e._SessionTicket = sessionTicket[0];
		
			  
			  
			  _e._CompanyFile = companyFile[0];
		
			  
			  
			  _e._UpdateDelay = updateDelay[0];
		
			  
			  
			  _e._UpdateInterval = updateInterval[0];
		
			  
			  try {
				  // InvokeRequired is true only off the control's thread; on its thread, or with
				  // no control set, the handler is called synchronously.
				  if (invoker != null && invoker.InvokeRequired) {
					  lock (syncObj) {
						  // syncObj stays locked while the loop calls SyncUtility.h with it and 10
						  // until the async call completes, so other code locking syncObj waits
						  // for the UI-thread handler.
						  IAsyncResult ar = invoker.BeginInvoke(
							  authenticateHandler,
							  new object[] { this, _e });
					  
						  while (!ar.IsCompleted) SyncUtility.h(syncObj, 10);
				  
						  // EndInvoke rethrows any exception the marshalled handler threw, so it
						  // reaches the same catch as a direct call.
						  invoker.EndInvoke(ar);
					  }
				  }
				  else
					  authenticateHandler(this, _e);
			  } catch (Exception _e2) {
				  // Handler failures are wrapped with code -1 and a prefixed message; the session
				  // keeps running instead of propagating the exception to the caller.
				  NativeException _ex2 = new NativeException(_e2, -1, "External application error: " + _e2.Message);
				  if (errorHandler != null) {
					QbwcserverErrorEventArgs _ex_args = new QbwcserverErrorEventArgs();
					
					_ex_args._ErrorCode = _ex2.G();
					
					
					_ex_args._Description = _ex2.A();
					
					  // An exception thrown by the error handler here escapes the Fire method,
					  // skipping ReportError and the copy-back below.
					  errorHandler(this, _ex_args);
				  }
				  // Reported to the handler object whether or not an OnError subscriber exists.
				  obj.ReportError(_ex2);
			
			  
			  }
	  
			  // The copy-back runs even after a caught handler exception, so any fields the
			  // handler set before failing are returned.
			  accept[0] = _e._Accept;
			  busy[0] = _e._Busy;
			  noWork[0] = _e._NoWork;
			  sessionTicket[0] = _e._SessionTicket;
			  companyFile[0] = _e._CompanyFile;
			  updateDelay[0] = _e._UpdateDelay;
			  updateInterval[0] = _e._UpdateInterval;
	  
			}
		  }
  
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		  public void FireClientVersion
		  (String clientVersion, String[] requiredVersion, String[] errorMessage, String[] warningMessage) 
		  {
			// Same pattern as FireAuthenticate: the version string is input only, while the three
			// message arrays are in/out.
			if (clientVersionHandler != null) {
			  QbwcserverClientVersionEventArgs _e = new QbwcserverClientVersionEventArgs();
			  
			  _e.Charset = ((ISessionCommands)obj).GetCharset();
			  
			  
			  _e._ClientVersion = clientVersion;
		
			  
			  
			  _e._RequiredVersion = requiredVersion[0];
		
			  
			  
			  _e._ErrorMessage = errorMessage[0];
		
			  
			  
			  _e._WarningMessage = warningMessage[0];
		
			  
			  try {
				  if (invoker != null && invoker.InvokeRequired) {
					  lock (syncObj) {
						  IAsyncResult ar = invoker.BeginInvoke(
							  clientVersionHandler,
							  new object[] { this, _e });
					  
						  while (!ar.IsCompleted) SyncUtility.h(syncObj, 10);
				  
						  invoker.EndInvoke(ar);
					  }
				  }
				  else
					  clientVersionHandler(this, _e);
			  } catch (Exception _e2) {
				  NativeException _ex2 = new NativeException(_e2, -1, "External application error: " + _e2.Message);
				  if (errorHandler != null) {
					QbwcserverErrorEventArgs _ex_args = new QbwcserverErrorEventArgs();
					
					_ex_args._ErrorCode = _ex2.G();
					
					
					_ex_args._Description = _ex2.A();
					
					  errorHandler(this, _ex_args);
				  }
				  obj.ReportError(_ex2);
			
			  
			  }
	  
			  // These are the values that go back to the caller, for example an empty string left
			  // in errorMessage[0] when the handler did not change it.
			  requiredVersion[0] = _e._RequiredVersion;
			  errorMessage[0] = _e._ErrorMessage;
			  warningMessage[0] = _e._WarningMessage;
	  
			}
		  }
  
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		  public void FireCloseConnection
		  (String sessionTicket, String[] responseMessage) 
		  {
			// The session ticket is input only; the handler may replace responseMessage[0].
			if (closeConnectionHandler != null) {
			  QbwcserverCloseConnectionEventArgs _e = new QbwcserverCloseConnectionEventArgs();
			  
			  _e.Charset = ((ISessionCommands)obj).GetCharset();
			  
			  
			  _e._SessionTicket = sessionTicket;
		
			  
			  
			  _e._ResponseMessage = responseMessage[0];
		
			  
			  try {
				  if (invoker != null && invoker.InvokeRequired) {
					  lock (syncObj) {
						  IAsyncResult ar = invoker.BeginInvoke(
							  closeConnectionHandler,
							  new object[] { this, _e });
					  
						  while (!ar.IsCompleted) SyncUtility.h(syncObj, 10);
				  
						  invoker.EndInvoke(ar);
					  }
				  }
				  else
					  closeConnectionHandler(this, _e);
			  } catch (Exception _e2) {
				  NativeException _ex2 = new NativeException(_e2, -1, "External application error: " + _e2.Message);
				  if (errorHandler != null) {
					QbwcserverErrorEventArgs _ex_args = new QbwcserverErrorEventArgs();
					
					_ex_args._ErrorCode = _ex2.G();
					
					
					_ex_args._Description = _ex2.A();
					
					  errorHandler(this, _ex_args);
				  }
				  obj.ReportError(_ex2);
			
			  
			  }
	  
			  responseMessage[0] = _e._ResponseMessage;
	  
			}
		  }
  
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		  public void FireConnectionError
		  (String sessionTicket, String errorCode, String errorMessage, String[] companyFile) 
		  {
			// errorCode and errorMessage arrive as strings, unlike the integer code used by
			// OnError; only companyFile is returned.
			if (connectionErrorHandler != null) {
			  QbwcserverConnectionErrorEventArgs _e = new QbwcserverConnectionErrorEventArgs();
			  
			  _e.Charset = ((ISessionCommands)obj).GetCharset();
			  
			  
			  _e._SessionTicket = sessionTicket;
		
			  
			  
			  _e._ErrorCode = errorCode;
		
			  
			  
			  _e._ErrorMessage = errorMessage;
		
			  
			  
			  _e._CompanyFile = companyFile[0];
		
			  
			  try {
				  if (invoker != null && invoker.InvokeRequired) {
					  lock (syncObj) {
						  IAsyncResult ar = invoker.BeginInvoke(
							  connectionErrorHandler,
							  new object[] { this, _e });
					  
						  while (!ar.IsCompleted) SyncUtility.h(syncObj, 10);
				  
						  invoker.EndInvoke(ar);
					  }
				  }
				  else
					  connectionErrorHandler(this, _e);
			  } catch (Exception _e2) {
				  NativeException _ex2 = new NativeException(_e2, -1, "External application error: " + _e2.Message);
				  if (errorHandler != null) {
					QbwcserverErrorEventArgs _ex_args = new QbwcserverErrorEventArgs();
					
					_ex_args._ErrorCode = _ex2.G();
					
					
					_ex_args._Description = _ex2.A();
					
					  errorHandler(this, _ex_args);
				  }
				  obj.ReportError(_ex2);
			
			  
			  }
	  
			  companyFile[0] = _e._CompanyFile;
	  
			}
		  }
  
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		  public void FireError
		  (int errorCode, String description) 
		  {
			// Raises OnError itself with the code and description supplied by the handler object.
			if (errorHandler != null) {
			  QbwcserverErrorEventArgs _e = new QbwcserverErrorEventArgs();
			  
			  _e.Charset = ((ISessionCommands)obj).GetCharset();
			  
			  
			  _e._ErrorCode = errorCode;
		
			  
			  
			  _e._Description = description;
		
			  
			  try {
				  if (invoker != null && invoker.InvokeRequired) {
					  lock (syncObj) {
						  IAsyncResult ar = invoker.BeginInvoke(
							  errorHandler,
							  new object[] { this, _e });
					  
						  while (!ar.IsCompleted) SyncUtility.h(syncObj, 10);
				  
						  invoker.EndInvoke(ar);
					  }
				  }
				  else
					  errorHandler(this, _e);
			  } catch (Exception _e2) {
				  // A failing error handler is not invoked again; its exception is only wrapped
				  // and passed to ReportError.
				  NativeException _ex2 = new NativeException(_e2, -1, "External application error: " + _e2.Message);
				  obj.ReportError(_ex2);
			
			  
			  }
	  
			}
		  }
  
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		  public void FireGetInteractiveURL
		  (String sessionTicket, String[] URL) 
		  {
			// The handler supplies the URL through args, which is copied back into URL[0].
			if (getInteractiveURLHandler != null) {
			  QbwcserverGetInteractiveURLEventArgs _e = new QbwcserverGetInteractiveURLEventArgs();
			  
			  _e.Charset = ((ISessionCommands)obj).GetCharset();
			  
			  
			  _e._SessionTicket = sessionTicket;
		
			  
			  
			  _e._URL = URL[0];
		
			  
			  try {
				  if (invoker != null && invoker.InvokeRequired) {
					  lock (syncObj) {
						  IAsyncResult ar = invoker.BeginInvoke(
							  getInteractiveURLHandler,
							  new object[] { this, _e });
					  
						  while (!ar.IsCompleted) SyncUtility.h(syncObj, 10);
				  
						  invoker.EndInvoke(ar);
					  }
				  }
				  else
					  getInteractiveURLHandler(this, _e);
			  } catch (Exception _e2) {
				  NativeException _ex2 = new NativeException(_e2, -1, "External application error: " + _e2.Message);
				  if (errorHandler != null) {
					QbwcserverErrorEventArgs _ex_args = new QbwcserverErrorEventArgs();
					
					_ex_args._ErrorCode = _ex2.G();
					
					
					_ex_args._Description = _ex2.A();
					
					  errorHandler(this, _ex_args);
				  }
				  obj.ReportError(_ex2);
			
			  
			  }
	  
			  URL[0] = _e._URL;
	  
			}
		  }
  
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		  public void FireGetLastError
		  (String sessionTicket, bool[] pause, bool[] interactiveMode, String[] errorMessage) 
		  {
			// Three values go back: pause, interactiveMode and errorMessage, each read from and
			// written to index 0.
			if (getLastErrorHandler != null) {
			  QbwcserverGetLastErrorEventArgs _e = new QbwcserverGetLastErrorEventArgs();
			  
			  _e.Charset = ((ISessionCommands)obj).GetCharset();
			  
			  
			  _e._SessionTicket = sessionTicket;
		
			  
			  
			  _e._Pause = pause[0];
		
			  
			  
			  _e._InteractiveMode = interactiveMode[0];
		
			  
			  
			  _e._ErrorMessage = errorMessage[0];
		
			  
			  try {
				  if (invoker != null && invoker.InvokeRequired) {
					  lock (syncObj) {
						  IAsyncResult ar = invoker.BeginInvoke(
							  getLastErrorHandler,
							  new object[] { this, _e });
					  
						  while (!ar.IsCompleted) SyncUtility.h(syncObj, 10);
				  
						  invoker.EndInvoke(ar);
					  }
				  }
				  else
					  getLastErrorHandler(this, _e);
			  } catch (Exception _e2) {
				  NativeException _ex2 = new NativeException(_e2, -1, "External application error: " + _e2.Message);
				  if (errorHandler != null) {
					QbwcserverErrorEventArgs _ex_args = new QbwcserverErrorEventArgs();
					
					_ex_args._ErrorCode = _ex2.G();
					
					
					_ex_args._Description = _ex2.A();
					
					  errorHandler(this, _ex_args);
				  }
				  obj.ReportError(_ex2);
			
			  
			  }
	  
			  pause[0] = _e._Pause;
			  interactiveMode[0] = _e._InteractiveMode;
			  errorMessage[0] = _e._ErrorMessage;
	  
			}
		  }
  
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		  public void FireInteractiveDone
		  (String sessionTicket, String[] response) 
		  {
			// Only response is in/out; the ticket is input only.
			if (interactiveDoneHandler != null) {
			  QbwcserverInteractiveDoneEventArgs _e = new QbwcserverInteractiveDoneEventArgs();
			  
			  _e.Charset = ((ISessionCommands)obj).GetCharset();
			  
			  
			  _e._SessionTicket = sessionTicket;
		
			  
			  
			  _e._Response = response[0];
		
			  
			  try {
				  if (invoker != null && invoker.InvokeRequired) {
					  lock (syncObj) {
						  IAsyncResult ar = invoker.BeginInvoke(
							  interactiveDoneHandler,
							  new object[] { this, _e });
					  
						  while (!ar.IsCompleted) SyncUtility.h(syncObj, 10);
				  
						  invoker.EndInvoke(ar);
					  }
				  }
				  else
					  interactiveDoneHandler(this, _e);
			  } catch (Exception _e2) {
				  NativeException _ex2 = new NativeException(_e2, -1, "External application error: " + _e2.Message);
				  if (errorHandler != null) {
					QbwcserverErrorEventArgs _ex_args = new QbwcserverErrorEventArgs();
					
					_ex_args._ErrorCode = _ex2.G();
					
					
					_ex_args._Description = _ex2.A();
					
					  errorHandler(this, _ex_args);
				  }
				  obj.ReportError(_ex2);
			
			  
			  }
	  
			  response[0] = _e._Response;
	  
			}
		  }
  
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		  public void FireInteractiveRejected
		  (String sessionTicket, String reasonMessage, String[] responseMessage) 
		  {
			// reasonMessage is input only; the handler may set responseMessage.
			if (interactiveRejectedHandler != null) {
			  QbwcserverInteractiveRejectedEventArgs _e = new QbwcserverInteractiveRejectedEventArgs();
			  
			  _e.Charset = ((ISessionCommands)obj).GetCharset();
			  
			  
			  _e._SessionTicket = sessionTicket;
		
			  
			  
			  _e._ReasonMessage = reasonMessage;
		
			  
			  
			  _e._ResponseMessage = responseMessage[0];
		
			  
			  try {
				  if (invoker != null && invoker.InvokeRequired) {
					  lock (syncObj) {
						  IAsyncResult ar = invoker.BeginInvoke(
							  interactiveRejectedHandler,
							  new object[] { this, _e });
					  
						  while (!ar.IsCompleted) SyncUtility.h(syncObj, 10);
				  
						  invoker.EndInvoke(ar);
					  }
				  }
				  else
					  interactiveRejectedHandler(this, _e);
			  } catch (Exception _e2) {
				  NativeException _ex2 = new NativeException(_e2, -1, "External application error: " + _e2.Message);
				  if (errorHandler != null) {
					QbwcserverErrorEventArgs _ex_args = new QbwcserverErrorEventArgs();
					
					_ex_args._ErrorCode = _ex2.G();
					
					
					_ex_args._Description = _ex2.A();
					
					  errorHandler(this, _ex_args);
				  }
				  obj.ReportError(_ex2);
			
			  
			  }
	  
			  responseMessage[0] = _e._ResponseMessage;
	  
			}
		  }
  
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		  public void FireReceiveResponse
		  (String sessionTicket, String response, String errorCode, String errorMessage, bool success, int[] percentDone) 
		  {
			// All inputs are scalars except percentDone, which the handler may update; for
			// example, a handler setting 100 leaves percentDone[0] at 100.
			if (receiveResponseHandler != null) {
			  QbwcserverReceiveResponseEventArgs _e = new QbwcserverReceiveResponseEventArgs();
			  
			  _e.Charset = ((ISessionCommands)obj).GetCharset();
			  
			  
			  _e._SessionTicket = sessionTicket;
		
			  
			  
			  _e._Response = response;
		
			  
			  
			  _e._ErrorCode = errorCode;
		
			  
			  
			  _e._ErrorMessage = errorMessage;
		
			  
			  
			  _e._Success = success;
		
			  
			  
			  // The incoming percentDone[0] is the initial value that handlers see.
			  _e._PercentDone = percentDone[0];
		
			  
			  try {
				  if (invoker != null && invoker.InvokeRequired) {
					  lock (syncObj) {
						  IAsyncResult ar = invoker.BeginInvoke(
							  receiveResponseHandler,
							  new object[] { this, _e });
					  
						  while (!ar.IsCompleted) SyncUtility.h(syncObj, 10);
				  
						  invoker.EndInvoke(ar);
					  }
				  }
				  else
					  receiveResponseHandler(this, _e);
			  } catch (Exception _e2) {
				  NativeException _ex2 = new NativeException(_e2, -1, "External application error: " + _e2.Message);
				  if (errorHandler != null) {
					QbwcserverErrorEventArgs _ex_args = new QbwcserverErrorEventArgs();
					
					_ex_args._ErrorCode = _ex2.G();
					
					
					_ex_args._Description = _ex2.A();
					
					  errorHandler(this, _ex_args);
				  }
				  obj.ReportError(_ex2);
			
			  
			  }
	  
			  percentDone[0] = _e._PercentDone;
	  
			}
		  }
  
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		  public void FireSendRequest
		  (String sessionTicket, String companyResponse, String hostResponse, String prefsResponse, String companyFile, String QBXMLCountry, int QBXMLMajorVersion, int QBXMLMinorVersion, String[] request) 
		  {
			// Provides the company, host and preferences responses plus the XML country and
			// version; only request is returned, through request[0].
			if (sendRequestHandler != null) {
			  QbwcserverSendRequestEventArgs _e = new QbwcserverSendRequestEventArgs();
			  
			  _e.Charset = ((ISessionCommands)obj).GetCharset();
			  
			  
			  _e._SessionTicket = sessionTicket;
		
			  
			  
			  _e._CompanyResponse = companyResponse;
		
			  
			  
			  _e._HostResponse = hostResponse;
		
			  
			  
			  _e._PrefsResponse = prefsResponse;
		
			  
			  
			  _e._CompanyFile = companyFile;
		
			  
			  
			  _e._QBXMLCountry = QBXMLCountry;
		
			  
			  
			  _e._QBXMLMajorVersion = QBXMLMajorVersion;
		
			  
			  
			  _e._QBXMLMinorVersion = QBXMLMinorVersion;
		
			  
			  
			  // If the handler does not set it, the caller's original request[0] is written back
			  // unchanged.
			  _e._Request = request[0];
		
			  
			  try {
				  if (invoker != null && invoker.InvokeRequired) {
					  lock (syncObj) {
						  IAsyncResult ar = invoker.BeginInvoke(
							  sendRequestHandler,
							  new object[] { this, _e });
					  
						  while (!ar.IsCompleted) SyncUtility.h(syncObj, 10);
				  
						  invoker.EndInvoke(ar);
					  }
				  }
				  else
					  sendRequestHandler(this, _e);
			  } catch (Exception _e2) {
				  NativeException _ex2 = new NativeException(_e2, -1, "External application error: " + _e2.Message);
				  if (errorHandler != null) {
					QbwcserverErrorEventArgs _ex_args = new QbwcserverErrorEventArgs();
					
					_ex_args._ErrorCode = _ex2.G();
					
					
					_ex_args._Description = _ex2.A();
					
					  errorHandler(this, _ex_args);
				  }
				  obj.ReportError(_ex2);
			
			  
			  }
	  
			  request[0] = _e._Request;
	  
			}
		  }
  
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		  public void FireServerVersion
		  (String[] version) 
		  {
			// The simplest dispatcher: one in/out string and no other inputs.
			if (serverVersionHandler != null) {
			  QbwcserverServerVersionEventArgs _e = new QbwcserverServerVersionEventArgs();
			  
			  _e.Charset = ((ISessionCommands)obj).GetCharset();
			  
			  
			  _e._Version = version[0];
		
			  
			  try {
				  if (invoker != null && invoker.InvokeRequired) {
					  lock (syncObj) {
						  IAsyncResult ar = invoker.BeginInvoke(
							  serverVersionHandler,
							  new object[] { this, _e });
					  
						  while (!ar.IsCompleted) SyncUtility.h(syncObj, 10);
				  
						  invoker.EndInvoke(ar);
					  }
				  }
				  else
					  serverVersionHandler(this, _e);
			  } catch (Exception _e2) {
				  NativeException _ex2 = new NativeException(_e2, -1, "External application error: " + _e2.Message);
				  if (errorHandler != null) {
					QbwcserverErrorEventArgs _ex_args = new QbwcserverErrorEventArgs();
					
					_ex_args._ErrorCode = _ex2.G();
					
					
					_ex_args._Description = _ex2.A();
					
					  errorHandler(this, _ex_args);
				  }
				  obj.ReportError(_ex2);
			
			  
			  }
	  
			  version[0] = _e._Version;
	  
			}
		  }
  	
		
			[Description("Specifies the specific requirements for the QWC file.")]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			[Browsable(true)]
			[Category("QBWCServer")]
			public QWCFileInfo QWCFileInfo
			{
				get {
					try {
						// The handler object's QwcFileInfo is wrapped in a new QWCFileInfo on each
						// get, so edits to the returned object must be assigned back to take
						// effect.
						QwcFileInfo __ret = obj.GetQwcInfo();
						return (__ret != null) ? new QWCFileInfo(__ret) : null;
					}
					catch (NativeException _ex) {
						throw new ZenviRioQbwcserverException(_ex);
					}
				}
				set {
					try {
						// null is passed through as null; otherwise the wrapper's Unwrap result is
						// stored.
						obj.SetQwcInfo((value != null) ? value.Unwrap() : null);
					}
					catch (NativeException _ex) {
						throw new ZenviRioQbwcserverException(_ex);
					}
				}
			}
			/// <summary>
			/// The designer writes QWCFileInfo into generated code only when it is non-null; this
			/// calls the getter, which can throw ZenviRioQbwcserverException.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Never)]
			private bool ShouldSerializeQWCFileInfo() {
				return (this.QWCFileInfo != null);
			}
	
			[Browsable(true)]
			[DefaultValue(false)]
			[Category("QBWCServer")]
			[Description("Whether to overwrite QWC files.")]
			public bool Overwrite
			{
				get {
					try {
						// NativeException from the handler object is rethrown as
						// ZenviRioQbwcserverException. Other exception types propagate unchanged.
						// Every property and method below follows this rule.
						return obj.GetOverwriteExisting();
					}
					catch (NativeException _ex) {
						throw new ZenviRioQbwcserverException(_ex);
					}
				}
				set {
					try {
						obj.SetOverwriteExisting(value);
					}
					catch (NativeException _ex) {
						throw new ZenviRioQbwcserverException(_ex);
					}
				}
			}
	
			[Browsable(false)]
			[DefaultValue("")]
			[Description("The request data to process.")]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
			[Category("QBWCServer")]
			public string RequestData
			{
				get {
					try {
						return obj.GetRequestXml();
					}
					catch (NativeException _ex) {
						throw new ZenviRioQbwcserverException(_ex);
					}
				}
				set {
					try {
						obj.SetRequestXml(value);
					}
					catch (NativeException _ex) {
						throw new ZenviRioQbwcserverException(_ex);
					}
				}
			}
	
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
			[DefaultValue("")]
			[Description("The response data.")]
			[Browsable(false)]
			[Category("QBWCServer")]
			public string ResponseData
			{
				get {
					try {
						return obj.GetResponseXml();
					}
					catch (NativeException _ex) {
						throw new ZenviRioQbwcserverException(_ex);
					}
				}
				set {
					try {
						obj.SetResponseXml(value);
					}
					catch (NativeException _ex) {
						throw new ZenviRioQbwcserverException(_ex);
					}
				}
			}
	
  	
		public
		  String Config(
			String configurationString) 
		{
		  	// Every public method begins with this guard: LicenseKeyGenerator.K runs with the
		  	// stored key, which may be null, and rtk_pass is set only if K returns, so a throw
		  	// here leaves the guard armed for the next call.
		  	if (!(rtk_pass)) {
			  LicenseKeyGenerator.K(95, typeof(Qbwcserver), rtk);
			  rtk_pass = true;
			}
		// "NodeID" is answered by ConfigDefaults.x without going through the handler object; every
		// other string is forwarded to obj.x.
		if (configurationString == "NodeID") return ConfigDefaults.x();
		try {
			return obj.x(configurationString);
		}
		catch (NativeException _ex) {
			throw new ZenviRioQbwcserverException(_ex);
		}
		}
	
		public
		  void CreateQWCFile(
			String filePath) 
		{
		  	if (!(rtk_pass)) {
			  LicenseKeyGenerator.K(95, typeof(Qbwcserver), rtk);
			  rtk_pass = true;
			}
		try {
			// Writes the file from the current QWCFileInfo and Overwrite settings held by the
			// handler object.
			obj.WriteQwcFile(filePath);
		}
		catch (NativeException _ex) {
			throw new ZenviRioQbwcserverException(_ex);
		}
		}
	
		public
		  void ProcessRequest() 
		{
		  	if (!(rtk_pass)) {
			  LicenseKeyGenerator.K(95, typeof(Qbwcserver), rtk);
			  rtk_pass = true;
			}
		try {
			// Forwards to ReadRequestStream on the handler object, which is given this component
			// as its event target.
			obj.ReadRequestStream();
		}
		catch (NativeException _ex) {
			throw new ZenviRioQbwcserverException(_ex);
		}
		}
	
		public
		  void ReadRequest() 
		{
		  	if (!(rtk_pass)) {
			  LicenseKeyGenerator.K(95, typeof(Qbwcserver), rtk);
			  rtk_pass = true;
			}
		try {
			// Forwards to AcquireHttpInputStream; any NativeException is rethrown as
			// ZenviRioQbwcserverException.
			obj.AcquireHttpInputStream();
		}
		catch (NativeException _ex) {
			throw new ZenviRioQbwcserverException(_ex);
		}
		}
	
		public
		  void SendResponse() 
		{
		  	if (!(rtk_pass)) {
			  LicenseKeyGenerator.K(95, typeof(Qbwcserver), rtk);
			  rtk_pass = true;
			}
		try {
			// Forwards to the handler object's SendResponse, wrapping any NativeException.
			obj.SendResponse();
		}
		catch (NativeException _ex) {
			throw new ZenviRioQbwcserverException(_ex);
		}
		}
	
		public
		  void SetRequestStream(
			Stream requestStream) 
		{
		  	if (!(rtk_pass)) {
			  LicenseKeyGenerator.K(95, typeof(Qbwcserver), rtk);
			  rtk_pass = true;
			}
		try {
			// The cast means a stream that is not an HttpStream throws InvalidCastException, which
			// is not caught here; null passes through as null.
			obj.SetInputStream((HttpStream)requestStream);
		}
		catch (NativeException _ex) {
			throw new ZenviRioQbwcserverException(_ex);
		}
		}
	
		public
		  void SetResponseStream(
			Stream responseStream) 
		{
		  	if (!(rtk_pass)) {
			  LicenseKeyGenerator.K(95, typeof(Qbwcserver), rtk);
			  rtk_pass = true;
			}
		try {
			// Same cast rule as SetRequestStream: only HttpStream instances or null are accepted.
			obj.SetOutputStream((HttpStream)responseStream);
		}
		catch (NativeException _ex) {
			throw new ZenviRioQbwcserverException(_ex);
		}
		}
	}
}
