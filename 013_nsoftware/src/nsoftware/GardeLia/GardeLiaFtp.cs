/*
 * Exposes an FtpSession engine object as a designer-friendly component. Each public property and
 * method forwards to one session call and rethrows any EngineException2 as GardeLiaFtpException.
 * Methods, unlike properties, first run RTKCheck so a runtime license key is registered once
 * before use. The session calls back into the Fire methods, which build an event-args object with
 * the session's charset. They call the handler directly or, when InvokeThrough holds a context
 * other than the current one, marshal it through InvokeEvent and wait. A handler's exception
 * becomes an EngineException2, goes to OnError through ReportEventError (except from OnError
 * itself), and then reaches the session's RaiseError.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using FtpClient;


		namespace nsoftware.GardeLia {
	/// <summary>
	/// LicenseProvider ties the LicenseManager.Validate calls in the constructor to FtpExtraValues,
	/// and DefaultEvent makes OnTransfer the event a designer opens by default.
	/// </summary>
	[LicenseProvider(typeof(FtpExtraValues))]
	[DefaultEvent("OnTransfer")]
	public class Ftp : System.ComponentModel.Component, IEngineHost, IComponentControl
	{
		//facilitate SyncRoot
		FtpSession myobj;
		/// <summary>
		/// Lock object handed to the session when it is built. InvokeEvent holds it while a
		/// marshalled handler runs and passes it to ThreadWaiter2.Wait.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// License returned by LicenseManager.Validate on the plain validation path. It stays null
		/// when a key is passed or the HTTP-context path is taken, and MyDispose disposes and
		/// clears it.
		/// </summary>
		License lob;

		/// <summary>
		/// Returns httpCtx when it is set, else GetHttpContextBase's result. Any exception yields
		/// null, which sends the constructor to its plain LicenseManager.Validate path.
		/// </summary>
		private static object GetHttpContext()
		{
		  try
		  {
			return httpCtx ?? GetHttpContextBase();
		  }
		  catch
		  {
			// purposely ignored
			return null;
		  }
		}

		private static object GetHttpContextBase()
		{
			return null;
		}
		/// <summary>
		/// The three shorter constructors all chain to the (container, rtk) constructor, passing
		/// null for whatever they omit.
		/// </summary>
		public Ftp() : this(null, null) {}
		/// <summary>
		/// Runtime license key. It is set by the constructor or the RuntimeLicense setter, filled
		/// lazily by the RuntimeLicense getter, and read by RTKCheck and Config.
		/// </summary>
		string rtk;
		public Ftp(string rtk) : this(null, rtk) {}
		public Ftp(IContainer container) : this(container, null) {}

		/// <summary>
		/// Set by RTKCheck after its first registration, so later calls skip LicenseHelper2
		/// whatever rtk holds by then.
		/// </summary>
		bool rtk_pass;
		/// <summary>
		/// Order matters here: join the container, build the session and push its defaults, then
		/// validate the license by one of three paths chosen by rtk and the HTTP context.
		/// </summary>
		public Ftp(IContainer container, string rtk)
		{
			if (container != null) container.Add(this);

			// Any EngineException2 while setting defaults is swallowed. The component is still
			// built, keeping whatever settings were applied before the failing call.
			try
			{
				// syncObj has to exist before the session is created, because the session receives
				// it as its lock.
				syncObj = new object();
				myobj = new FtpSession(this, syncObj);
				myobj.SetProductCode("GardeLia");
				myobj.SetBuildNumber("8648");
				myobj.SetAccount("");
				// LocalFile starts empty through the same ClearLocalFileCache call that the
				// LocalFile setter uses.
				myobj.ClearLocalFileCache("");
				myobj.SetOverwriteLocalFile(false);
				// Passive mode on and a timeout of 60 match the DefaultValue attributes on Passive
				// and Timeout, so a designer treats the starting values as defaults.
				myobj.SetPassiveMode(true);
				myobj.SetPassword("");
				myobj.SetRemoteFileName("");
				myobj.SetUrl("");
				myobj.SetCurrentDirectory("");
				myobj.SetSslProvider(0);
				myobj.SetSslStartMode(0);
				myobj.SetTimeout(60);
				myobj.SetTransferType(0);
				myobj.SetUserName("");
			}
			catch (EngineException2)
			{
			}
			// A key passed in bypasses LicenseManager. It is stored and registered at once through
			// RTKCheck, and lob stays null.
			if (rtk != null) 
			{
				this.rtk = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Runs only at runtime with an HTTP context. Under a lock on the LicenseManager
				// type it swaps in a fresh RuntimeLicenseContext, locks it with
				// licenseManagerLock, and validates. The finally block then unlocks and restores
				// the original context so other components see it again. Validation failures on
				// this path are swallowed.
				lock (typeof(LicenseManager)) {
					LicenseContext origContext = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Ftp), this);
					}
					catch (Exception) {
					}
					finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = origContext;
					}
				}
			}
			else 
			{
				// Plain path: LicenseManager.Validate throws LicenseException when no valid
				// license is found, so construction fails. The returned license is kept for
				// MyDispose.
				this.lob = LicenseManager.Validate(typeof(Ftp), this);
			}
		}

	/// <summary>
	/// Designer-only display property. The getter returns a fixed string and the setter ignores its
	/// value, so designer code assigning it has no effect.
	/// </summary>
	[Description("Information about the component. Click to visit the product web page.")]
	[ParenthesizePropertyName(true)]
	[DefaultValue("GardeLia 2022 - www.componentvendor.example")]
	[Editor("nsoftware.GardeLia.AboutFtpTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	public string About
	{
		get { return "GardeLia 2022 [Build 8648]"; }
		set { }
	}

	
	[Browsable(false)]
		[DefaultValue("")]
		[Category("FTP")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("Runtime license key (derived automatically from the development license).")]
	public string RuntimeLicense 
	{
		// A stored non-empty key is returned as is. Otherwise LicenseHelper2 derives one using the
		// same constant 17 every license call here passes, and the result is cached in rtk.
		// Failure or a null key returns an empty string.
		get 
		{
			if (rtk != null && rtk.Length > 0) return rtk;
			try 
			{
				int lk_type = 0;
				rtk = LicenseHelper2.GetLicenseKey(17, typeof(Ftp), ref lk_type);
			}
			catch (Exception ) 
			{
			}

			return rtk ?? "";
		}
		// Null or empty leaves rtk unchanged. "-" is first stored and then replaced by null, so
		// the next get derives a key again. Setting a key does not register it; that only happens
		// in RTKCheck.
		set 
		{
			if (value != null && value.Length > 0) {
				rtk = value;
			}
			if (value == "-") rtk = null;
		}
	}
	

	/// <summary>
	/// Registers rtk with LicenseHelper2 only on the first call, even when rtk is null. Every
	/// public method calls it first; Config does so only after its fixed keys are checked.
	/// </summary>
	void RTKCheck() 
	{
		if (!rtk_pass) 
		{	
			LicenseHelper2.UseLicenseKey(17, typeof(Ftp), rtk);
			rtk_pass = true;
		}
	}

	/// <summary>
	/// The license goes first, then the session. lob is nulled so a repeated Dispose skips it,
	/// while myobj keeps its reference, so each Dispose call reaches the session's Dispose.
	/// </summary>
	private void MyDispose()
	{
		if (lob != null)
		{
			lob.Dispose();
			lob = null;
		}
		if (myobj != null) myobj.Dispose();
	}

	/// <summary>
	/// The finally block makes sure Component's own dispose work, such as leaving its container and
	/// raising Disposed, runs even when releasing the license or session throws.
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
#region Events


	
	
	
	/// <summary>
	/// Each event below follows one pattern: a public event, its delegate type, and a Fire method
	/// the session calls. The Fire method returns at once when no handler is attached, so no args
	/// object is built.
	/// </summary>
	[Description("This event is fired to indicate changes in the connection state.")]
	public event OnConnectionStatusHandler OnConnectionStatus;
	public delegate void OnConnectionStatusHandler(object sender, FtpConnectionStatusEventArgs e);
	
	/// <summary>
	/// Builds the args with the session's charset, then calls the handler on the current thread.
	/// When InvokeThrough holds a different context, InvokeEvent posts the call there and blocks
	/// until it completes.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
	{
		if (OnConnectionStatus == null) return;
		FtpConnectionStatusEventArgs e = new FtpConnectionStatusEventArgs();
		e.Charset = ((ISyncRootProvider)myobj).GetCharset();
		e._ConnectionEvent = connectionEvent;
		e._StatusCode = statusCode;
		e._Description = description;
		try
		{
			if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
				InvokeEvent(OnConnectionStatus, e);
			}
			else OnConnectionStatus(this, e);
		}
		catch (Exception ee)
		{
			// bubble client errors up to the control
			EngineException2 xe = new EngineException2(ee, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ee.Message);
			// A throwing handler is reported to OnError handlers first, then passed to the session
			// through RaiseError with code -1 and the handler's message appended.
			ReportEventError(xe);
			myobj.RaiseError(xe);
		}
		
	}

	
	
	
	
	[Description("This event is fired when a directory entry is received.")]
	public event OnDirListHandler OnDirList;
	public delegate void OnDirListHandler(object sender, FtpDirListEventArgs e);
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime)
	{
		if (OnDirList == null) return;
		FtpDirListEventArgs e = new FtpDirListEventArgs();
		e.Charset = ((ISyncRootProvider)myobj).GetCharset();
		e._DirEntry = dirEntry;
		e._FileName = fileName;
		e._IsDir = isDir;
		e._FileSize = fileSize;
		e._FileTime = fileTime;
		try
		{
			if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
				InvokeEvent(OnDirList, e);
			}
			else OnDirList(this, e);
		}
		catch (Exception ee)
		{
			// bubble client errors up to the control
			EngineException2 xe = new EngineException2(ee, -1, "An unhandled error occurred in the DirList event handler: " + ee.Message);
			ReportEventError(xe);
			myobj.RaiseError(xe);
		}
		
	}

	
	
	
	
	[Description("This event is fired when a file finishes downloading or uploading.")]
	public event OnEndTransferHandler OnEndTransfer;
	public delegate void OnEndTransferHandler(object sender, FtpEndTransferEventArgs e);
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireEndTransfer(int direction)
	{
		if (OnEndTransfer == null) return;
		FtpEndTransferEventArgs e = new FtpEndTransferEventArgs();
		e.Charset = ((ISyncRootProvider)myobj).GetCharset();
		e._Direction = direction;
		try
		{
			if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
				InvokeEvent(OnEndTransfer, e);
			}
			else OnEndTransfer(this, e);
		}
		catch (Exception ee)
		{
			// bubble client errors up to the control
			EngineException2 xe = new EngineException2(ee, -1, "An unhandled error occurred in the EndTransfer event handler: " + ee.Message);
			ReportEventError(xe);
			myobj.RaiseError(xe);
		}
		
	}

	
	
	
	
	[Description("Information about errors during data delivery.")]
	public event OnErrorHandler OnError;
	public delegate void OnErrorHandler(object sender, FtpErrorEventArgs e);
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description)
	{
		// With no OnError handler attached, errors reported here are dropped silently.
		if (OnError == null) return;
		FtpErrorEventArgs e = new FtpErrorEventArgs();
		e.Charset = ((ISyncRootProvider)myobj).GetCharset();
		e._ErrorCode = errorCode;
		e._Description = description;
		try
		{
			if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
				InvokeEvent(OnError, e);
			}
			else OnError(this, e);
		}
		catch (Exception ee)
		{
			// bubble client errors up to the control
			EngineException2 xe = new EngineException2(ee, -1, "An unhandled error occurred in the Error event handler: " + ee.Message);
			// Unlike the other Fire methods, this catch skips ReportEventError, which would call
			// the same failing OnError handler again, and goes straight to RaiseError.
			myobj.RaiseError(xe);
		}
		
	}

	
	
	
	
	[Description("This event traces the commands sent to the server, and the respective replies.")]
	public event OnPITrailHandler OnPITrail;
	public delegate void OnPITrailHandler(object sender, FtpPITrailEventArgs e);
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FirePITrail(int direction, string message)
	{
		if (OnPITrail == null) return;
		FtpPITrailEventArgs e = new FtpPITrailEventArgs();
		e.Charset = ((ISyncRootProvider)myobj).GetCharset();
		e._Direction = direction;
		e._Message = message;
		try
		{
			if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
				InvokeEvent(OnPITrail, e);
			}
			else OnPITrail(this, e);
		}
		catch (Exception ee)
		{
			// bubble client errors up to the control
			EngineException2 xe = new EngineException2(ee, -1, "An unhandled error occurred in the PITrail event handler: " + ee.Message);
			ReportEventError(xe);
			myobj.RaiseError(xe);
		}
		
	}

	
	
	
	
	[Description("Fired after the server presents its certificate to the client.")]
	public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
	public delegate void OnSSLServerAuthenticationHandler(object sender, FtpSSLServerAuthenticationEventArgs e);
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
	{
		if (OnSSLServerAuthentication == null) return;
		FtpSSLServerAuthenticationEventArgs e = new FtpSSLServerAuthenticationEventArgs();
		e.Charset = ((ISyncRootProvider)myobj).GetCharset();
		if (certEncoded != null) e._CertEncodedB = certEncoded;
		e._CertSubject = certSubject;
		e._CertIssuer = certIssuer;
		e._Status = status;
		e._Accept = accept[0];
		try
		{
			if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
				InvokeEvent(OnSSLServerAuthentication, e);
			}
			else OnSSLServerAuthentication(this, e);
		}
		catch (Exception ee)
		{
			// bubble client errors up to the control
			EngineException2 xe = new EngineException2(ee, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ee.Message);
			ReportEventError(xe);
			myobj.RaiseError(xe);
		}
		// Copied back after the try/catch, so a value the handler set before throwing still
		// counts. With no handler, the early return leaves accept[0] as it was.
		accept[0] = e._Accept;
	}

	
	
	
	
	[Description("Shows the progress of the secure connection.")]
	public event OnSSLStatusHandler OnSSLStatus;
	public delegate void OnSSLStatusHandler(object sender, FtpSSLStatusEventArgs e);
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSSLStatus(string message)
	{
		if (OnSSLStatus == null) return;
		FtpSSLStatusEventArgs e = new FtpSSLStatusEventArgs();
		e.Charset = ((ISyncRootProvider)myobj).GetCharset();
		e._Message = message;
		try
		{
			if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
				InvokeEvent(OnSSLStatus, e);
			}
			else OnSSLStatus(this, e);
		}
		catch (Exception ee)
		{
			// bubble client errors up to the control
			EngineException2 xe = new EngineException2(ee, -1, "An unhandled error occurred in the SSLStatus event handler: " + ee.Message);
			ReportEventError(xe);
			myobj.RaiseError(xe);
		}
		
	}

	
	
	
	
	[Description("This event fires when a file starts downloading or uploading.")]
	public event OnStartTransferHandler OnStartTransfer;
	public delegate void OnStartTransferHandler(object sender, FtpStartTransferEventArgs e);
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireStartTransfer(int direction)
	{
		if (OnStartTransfer == null) return;
		FtpStartTransferEventArgs e = new FtpStartTransferEventArgs();
		e.Charset = ((ISyncRootProvider)myobj).GetCharset();
		e._Direction = direction;
		try
		{
			if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
				InvokeEvent(OnStartTransfer, e);
			}
			else OnStartTransfer(this, e);
		}
		catch (Exception ee)
		{
			// bubble client errors up to the control
			EngineException2 xe = new EngineException2(ee, -1, "An unhandled error occurred in the StartTransfer event handler: " + ee.Message);
			ReportEventError(xe);
			myobj.RaiseError(xe);
		}
		
	}

	
	
	
	
	[Description("This event is fired during the file download or upload.")]
	public event OnTransferHandler OnTransfer;
	public delegate void OnTransferHandler(object sender, FtpTransferEventArgs e);
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
	{
		if (OnTransfer == null) return;
		FtpTransferEventArgs e = new FtpTransferEventArgs();
		e.Charset = ((ISyncRootProvider)myobj).GetCharset();
		e._Direction = direction;
		e._BytesTransferred = bytesTransferred;
		e._PercentDone = percentDone;
		if (text != null) e._TextB = text;
		try
		{
			if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
				InvokeEvent(OnTransfer, e);
			}
			else OnTransfer(this, e);
		}
		catch (Exception ee)
		{
			// bubble client errors up to the control
			EngineException2 xe = new EngineException2(ee, -1, "An unhandled error occurred in the Transfer event handler: " + ee.Message);
			ReportEventError(xe);
			myobj.RaiseError(xe);
		}
		
	}

	#endregion

	
	/// <summary>
	/// Calls OnError handlers on the calling thread without InvokeThrough, without a charset, and
	/// without a guard. An exception thrown by OnError here leaves the Fire method's catch block
	/// before RaiseError runs.
	/// </summary>
	private void ReportEventError(EngineException2 ce) 
	{
		if (OnError == null) return;
		FtpErrorEventArgs e = new FtpErrorEventArgs();
		e._ErrorCode = ce.GetCode();
		e._Description = ce.GetDescription();
		OnError(this, e);
	}

	
	/// <summary>
	/// With null, the default, every handler runs on the thread that fires the event. With a
	/// context set, Fire methods called from any other context marshal the handler onto it.
	/// </summary>
	[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
	public SynchronizationContext InvokeThrough
	{
		get { return invoker; }
		set { invoker = value; }
	}
	SynchronizationContext invoker;

	//to facilitate InvokeThrough & SyncLock
	private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) 
	{ 
		// Holding syncObj across the whole call lets only one marshalled event be in flight at a
		// time; other threads firing events wait at this lock.
		lock (syncObj) 
		{
			bool finished = false;

			//this only posts - blocks simultaneous events
			System.Exception handlerError = null;
			// Post returns without waiting, so completion is signalled through the captured
			// finished flag and a handler failure through handlerError.
			invoker.Post(obj => {
				try 
				{
					// DynamicInvoke wraps a handler's exception in TargetInvocationException, so
					// the catch keeps the InnerException to rethrow the handler's own exception.
					onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs}); 
				}
				catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
				finally 
				{
					finished = true;
				}
			}, null);

			//spin-lock until invoked thread is finished
			while (!finished) 
			{
				// The firing thread stays in this loop, re-checking finished after each
				// ThreadWaiter2.Wait on syncObj, until the target context runs the posted
				// delegate.
				ThreadWaiter2.Wait(syncObj, 10);
			}
			// Rethrown on the firing thread, where the calling Fire method's catch turns it into
			// an EngineException2.
			if (handlerError != null) throw handlerError;
		}
	}

	
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	public object SyncRoot {
		// Both accessors go straight to the session with no EngineException2 wrapping, unlike the
		// properties below.
		get { return ((ISyncRootProvider)myobj).GetSyncRoot(); }
		set { myobj.SetSyncRoot(value); }
	}


	[Browsable(true)]
		[Category("FTP")]
		[Description("The property includes the user account needed to log in.")]
		
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string Account
	{

		// Every property from here on forwards to one session call and rethrows EngineException2
		// as GardeLiaFtpException. None of them runs RTKCheck, and other exception types pass
		// through unwrapped.
		get
		{
			try
			{
				
				return myobj.Account();

			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
		set
		{
			try
			{
				
				myobj.SetAccount(value);
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    

	[Browsable(false)]
		[Category("FTP")]
		[Description("Used to send additional commands directly to the server.")]
		
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Obsolete("Please use the SendCommand method instead.")]
	public string Command
	{

		get
		{
			try
			{
				
				// Reading always gives an empty string, because the setter passes the value on
				// instead of storing it.
				return "";
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
		set
		{
			try
			{
				
				// The value is queued on the session as a custom command; compare SendCommand,
				// which calls SendCustomCommand.
				myobj.QueueCustomCommand(value);
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    

	[Browsable(false)]
		[Category("FTP")]
		[Description("This shows whether the component is connected.")]
		
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool Connected
	{

		get
		{
			try
			{
				
				return ((IConnectionControl)myobj).IsConnected();

			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
		set
		{
			try
			{
				
				// Assigning true or false hands the requested state to SetConnectionState, so
				// writing this property acts on the connection rather than just storing a flag.
				myobj.SetConnectionState(value);
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    
	[Browsable(false)]
		[Category("FTP")]
		[Description("This is a collection of entries resulting in the last directory listing.")]
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public DirEntryList DirList
	{

		get
		{
			try
			{
				
				// Each read wraps the session's current entries in a new DirEntryList, so code
				// iterating it should read the property once.
				return new DirEntryList(myobj.GetDirectoryEntries(), true);
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

	
	[Browsable(false)]
		[Category("FTP")]
		[Description("This property returns True if the file specified by RemoteFile exists on the remote server.")]
		
		[DefaultValue(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Obsolete("Please use the CheckFileExists method instead.")]
	public bool FileExists
	{

		get
		{
			try
			{
				
				// Reads call the session's ListDirectory, whereas CheckFileExists calls
				// TryListDirectory, so the two are not interchangeable without checking both
				// session methods.
				return myobj.ListDirectory();

			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    
	[Browsable(false)]
		[Category("FTP")]
		[Description("This is the size of the file pointed to by RemoteFile .")]
		
		[DefaultValue(0L)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Obsolete("Please use the QueryFileSize method instead.")]
	public long FileSize
	{

		get
		{
			try
			{
				
				// Reads TryGetRemoteFileSize, whereas QueryFileSize calls GetRemoteFileSize.
				return myobj.TryGetRemoteFileSize();

			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    
	[Browsable(false)]
		[Category("FTP")]
		[Description("This is the last modification time of the file pointed to by RemoteFile .")]
		
		[DefaultValue("")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Obsolete("Please use the QueryFileTime method instead.")]
	public string FileTime
	{

		get
		{
			try
			{
				
				// Reads TryGetRemoteFileTime, whereas QueryFileTime calls GetRemoteFileTime.
				return myobj.TryGetRemoteFileTime();
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    

	[Browsable(true)]
	[Category("FTP")]
	[Description("A set of properties related to firewall access.")]
	
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public Firewall Firewall
	{

		get
		{
			try
			{
				
				FirewallSettings val = myobj.GetFirewall();
				// Each read wraps a new Firewall around the session's settings, or returns null
				// when the session has none.
				return val == null ? null : new Firewall(val);
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
		set
		{
			try
			{
				
				// The wrapper is unwrapped before reaching the session, and null is passed through
				// as null.
				myobj.SetFirewall((value == null) ? null : value.Unwrap());
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    
		
	/// <summary>
	/// The designer finds this by name and writes Firewall into generated code only while the
	/// session has settings.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeFirewall() {return this.Firewall != null;} 

	[Browsable(true)]
		[Category("FTP")]
		[Description("The current status of the component.")]
		
		[DefaultValue(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool Idle
	{

		get
		{
			try
			{
				
				return myobj.IsIdle();

			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    
	[Browsable(true)]
		[Category("FTP")]
		[Description("The last reply from the server.")]
		
		[DefaultValue("")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string LastReply
	{

		get
		{
			try
			{
				
				return myobj.GetLastReply();
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    
	[Browsable(true)]
		[Category("FTP")]
		[Description("This is the path to a local file for download or upload. If the file exists, it is overwritten.")]
		
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string LocalFile
	{

		get
		{
			try
			{
				
				// Read through a ConnectionBase cast, while the setter goes through
				// ClearLocalFileCache, the same call the constructor uses to start it empty.
				return ((ConnectionBase)myobj).GetLocalFile();
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
		set
		{
			try
			{
				
				myobj.ClearLocalFileCache(value);
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    
	[Browsable(true)]
		[Category("FTP")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string LocalHost
	{

		get
		{
			try
			{
				
				return ((IConnectionControl)myobj).GetLocalHost();

			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
		set
		{
			try
			{
				
				myobj.SetLocalHost(value);
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    
	[Browsable(true)]
		[Category("FTP")]
		[Description("This indicates whether or not the component should overwrite files during transfer.")]
		
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public bool Overwrite
	{

		get
		{
			try
			{
				
				return myobj.IsOverwriteLocalFile();

			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
		set
		{
			try
			{
				
				myobj.SetOverwriteLocalFile(value);
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    
	[Browsable(true)]
		[Category("FTP")]
		[Description("This controls whether or not to direct the server into a passive mode. It is recommended if behind a firewall.")]
		
		[DefaultValue(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public bool Passive
	{

		get
		{
			try
			{
				
				return myobj.IsPassiveMode();

			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
		set
		{
			try
			{
				
				myobj.SetPassiveMode(value);
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    
	[Browsable(true)]
		[Category("FTP")]
		[Description("This is the password used to log in.")]
		
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string Password
	{

		get
		{
			try
			{
				
				return myobj.Password();

			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
		set
		{
			try
			{
				
				myobj.SetPassword(value);
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    
	[Browsable(true)]
		[Category("FTP")]
		[Description("This is the name of the remote file for uploading, downloading, and performing other operations.")]
		
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string RemoteFile
	{

		get
		{
			try
			{
				
				return myobj.RemoteFileName();

			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
		set
		{
			try
			{
				
				myobj.SetRemoteFileName(value);
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    
	[Browsable(true)]
		[Category("FTP")]
		[Description("This is the domain name or IP address of the FTP server.")]
		
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string RemoteHost
	{

		get
		{
			try
			{
				
				return myobj.GetRemoteHost();
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
		set
		{
			try
			{
				
				// The setter goes to SetUrl while the getter reads GetRemoteHost, so the value
				// read back comes from the session rather than being the string assigned.
				myobj.SetUrl(value);
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    
	[Browsable(true)]
		[Category("FTP")]
		[Description("This is the current path in the FTP server.")]
		
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Obsolete("Please use the QueryRemotePath method or the ChangeRemotePath method instead.")]
	public string RemotePath
	{

		get
		{
			try
			{
				
				// The getter calls FetchCurrentDirectory and the setter SetCurrentDirectory.
				// QueryRemotePath and ChangeRemotePath use CurrentDirectory and ChangeDirectory
				// instead.
				return myobj.FetchCurrentDirectory();
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
		set
		{
			try
			{
				
				myobj.SetCurrentDirectory(value);
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    
	[Browsable(false)]
		[Category("FTP")]
		[Description("This is the port for the FTP service (default is 21).")]
		
		[DefaultValue(21)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public int RemotePort
	{

		get
		{
			try
			{
				
				return myobj.GetRemotePort();

			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
		set
		{
			try
			{
				
				myobj.SetRemotePort(value);
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    

	[Browsable(true)]
	[Category("FTP")]
	[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
	
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	public Certificate SSLAcceptServerCert
	{

		get
		{
			try
			{
				
				CertificateHandle val = myobj.GetSslAcceptServerCert();
				// Same wrapping as Firewall: each read builds a new Certificate around the
				// session's handle, or returns null.
				return val == null ? null : new Certificate(val);
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
		set
		{
			try
			{
				
				myobj.SetSslAcceptServerCert((value == null) ? null : value.Unwrap());
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    
	/// <summary>
	/// Serialized into designer code only while a certificate is set.
	/// </summary>
	[EditorBrowsable( EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLAcceptServerCert() {return SSLAcceptServerCert != null;} 

	[Browsable(true)]
	[Category("FTP")]
	[Description("The certificate to be used during SSL negotiation.")]
	
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	public Certificate SSLCert
	{

		get
		{
			try
			{
				
				CertificateHandle val = myobj.GetSslCert();
				return val == null ? null : new Certificate(val);
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
		set
		{
			try
			{
				
				myobj.SetSslCert((value == null) ? null : value.Unwrap());
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    
	[EditorBrowsable( EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLCert() {return SSLCert != null;} 

	[Browsable(true)]
		[Category("FTP")]
		[Description("This specifies the SSL/TLS implementation to use.")]
		
		[DefaultValue(FtpSSLProviders.sslpAutomatic)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public FtpSSLProviders SSLProvider
	{

		get
		{
			try
			{
				
				// The enum is a plain cast from the session's int, so an int with no matching
				// member comes back as an unnamed enum value instead of failing.
				return (FtpSSLProviders)myobj.GetSslProvider();

			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
		set
		{
			try
			{
				
				myobj.SetSslProvider((int)value);
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    

	[Browsable(true)]
	[Category("FTP")]
	[Description("The server certificate for the last established connection.")]
	
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public Certificate SSLServerCert
	{

		get
		{
			try
			{
				
				CertificateHandle val = myobj.GetSslServerCert();
				return val == null ? null : new Certificate(val);
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    
	/// <summary>
	/// Always false: the server certificate is state from the last connection, never something to
	/// write into designer code.
	/// </summary>
	[EditorBrowsable( EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLServerCert() {return false;} 

	[Browsable(true)]
		[Category("FTP")]
		[Description("Determines how the component starts the SSL negotiation.")]
		
		[DefaultValue(FtpSSLStartModes.sslAutomatic)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public FtpSSLStartModes SSLStartMode
	{

		get
		{
			try
			{
				
				return (FtpSSLStartModes)myobj.GetSslStartMode();

			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
		set
		{
			try
			{
				
				myobj.SetSslStartMode((int)value);
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    
	[Browsable(false)]
		[Category("FTP")]
		[Description("This is the byte index in RemoteFile and LocalFile from which to start a transmission.")]
		
		[DefaultValue("0")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string StartByte
	{

		get
		{
			try
			{
				
				// Kept as a string in both directions; no parsing or range check happens here.
				return myobj.GetStartByte();
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
		set
		{
			try
			{
				
				myobj.SetStartByte(value);
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    

	[Browsable(true)]
		[Category("FTP")]
		[Description("A timeout for the component.")]
		
		[DefaultValue(60)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public int Timeout
	{

		get
		{
			try
			{
				
				return ((ITimeoutControl)myobj).GetTimeout();

			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
		set
		{
			try
			{
				
				myobj.SetTimeout(value);
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    
	[Browsable(true)]
	[Category("FTP")]
	[Description("This property includes the transfer mode (ASCII or binary). If the value is 0 (default), the initial server mode will be used.")]
	
	[DefaultValue(FtpTransferModes.tmDefault)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public FtpTransferModes TransferMode
	{

		get
		{
			try
			{
				
				// Cast from the session's int like SSLProvider; ChangeTransferMode takes the raw
				// int instead of the enum.
				return (FtpTransferModes)myobj.TransferType();

			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
		set
		{
			try
			{
				
				myobj.SetTransferType((int)value);
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    
	[Browsable(true)]
		[Category("FTP")]
		[Description("This property contains the user identifier to use to log in.")]
		
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string User
	{

		get
		{
			try
			{
				
				return myobj.UserName();
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
		set
		{
			try
			{
				
				myobj.SetUserName(value);
			}
			catch (EngineException2 ex)
			{
				throw new GardeLiaFtpException(ex);
			}
		}
	}

    
	#region Methods
	
	


	
	public  void Abort()
	{
		// Each method below calls RTKCheck first, then forwards to one session call, rethrowing
		// EngineException2 as GardeLiaFtpException.
		RTKCheck();
		try
		{
			
			// Calls AbortTransfer, whereas Interrupt calls StopAndWait.
			myobj.AbortTransfer();
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}

		
	public  void Append()
	{
		RTKCheck();
		try
		{
			
			myobj.AppendUpload();
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}

		
	public  void ChangeRemotePath(string remotePath)
	{
		RTKCheck();
		try
		{
			
			myobj.ChangeDirectory(remotePath);
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}

		
	public  void ChangeTransferMode(int transferMode)
	{
		RTKCheck();
		try
		{
			
			myobj.ChangeTransferType(transferMode);
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}

		
	public  bool CheckFileExists()
	{
		RTKCheck();
		try
		{
			
			// Uses TryListDirectory, unlike the FileExists property, which calls ListDirectory.
			return myobj.TryListDirectory();
				
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}

		
	public  string Config(string configurationString)
	{
		// Four exact, case-sensitive keys are answered locally, before RTKCheck and without the
		// session. All other strings, null included, go on to the session's Config.
		if (configurationString == "NodeID")
			return NodeIdentity.GetNodeId();
		if (configurationString == "BuildInfo")
			return "22.0.8648";
		if (configurationString == "MajorVersion")
			return "22";
		if (configurationString == "LicenseInfo")
			return LicenseHelper2.GetLicenseInfo(17, typeof(Ftp), rtk, "");

		// Any string starting with UseFIPSCompliantAPI, ignoring case and leading spaces, with an
		// '=' after its first character switches LicenseHelper2 to FIPS mode whatever the value.
		// For example, "UseFIPSCompliantAPI=false" has '=' at index 19, so EnableFipsMode still
		// runs before the string reaches the session.
		if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) 
		{
			LicenseHelper2.EnableFipsMode(rtk);
		}
		RTKCheck();
		try
		{
			
			return myobj.Config(configurationString);
				
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}

		
	public  void Connect()
	{
		RTKCheck();
		try
		{
			
			// Calls EnsureConnected, whereas Logon calls the session's Connect.
			myobj.EnsureConnected();
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}

		
	public  void DeleteFile(string fileName)
	{
		RTKCheck();
		try
		{
			
			myobj.DeleteRemoteFile(fileName);
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}

		
	public  void Disconnect()
	{
		RTKCheck();
		try
		{
			
			((IConnectionControl)myobj).CloseConnection();
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}

		
	public  void DoEvents()
	{
		RTKCheck();
		try
		{
			
			((ITimeoutControl)myobj).DoEvents();
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}

		
	public  void Download()
	{
		RTKCheck();
		try
		{
			
			myobj.DownloadFile();
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}

		
	public  void Interrupt()
	{
		RTKCheck();
		try
		{
			
			myobj.StopAndWait();
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}

		
	public  void ListDirectory()
	{
		RTKCheck();
		try
		{
			
			// Calls ListNames, while ListDirectoryLong calls ListDetails.
			myobj.ListNames();
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}

		
	public  void ListDirectoryLong()
	{
		RTKCheck();
		try
		{
			
			myobj.ListDetails();
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}

		
	public  void Logoff()
	{
		RTKCheck();
		try
		{
			
			myobj.Disconnect();
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}

		
	public  void Logon()
	{
		RTKCheck();
		try
		{
			
			myobj.Connect();
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}

		
	public  void MakeDirectory(string newDir)
	{
		RTKCheck();
		try
		{
			
			myobj.CreateDirectory(newDir);
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}

		
	public  long QueryFileSize()
	{
		RTKCheck();
		try
		{
			
			return myobj.GetRemoteFileSize();
				
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}

		
	public  string QueryFileTime()
	{
		RTKCheck();
		try
		{
			
			return myobj.GetRemoteFileTime();
				
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}

		
	public  string QueryRemotePath()
	{
		RTKCheck();
		try
		{
			
			// Calls CurrentDirectory, whereas the RemotePath getter calls FetchCurrentDirectory.
			return myobj.CurrentDirectory();
				
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}

		
	public  void RemoveDirectory(string dirName)
	{
		RTKCheck();
		try
		{
			
			myobj.RemoveDirectory(dirName);
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}

		
	public  void RenameFile(string newName)
	{
		RTKCheck();
		try
		{
			
			myobj.RenameFile(newName);
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}

		
	public  void Reset()
	{
		RTKCheck();
		try
		{
			
			myobj.Reset();
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}

		
	public  void SendCommand(string command)
	{
		RTKCheck();
		try
		{
			
			// Sent at once through SendCustomCommand, while the Command setter only queues the
			// text.
			myobj.SendCustomCommand(command);
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}
	
	public void SetDownloadStream(Stream downloadStream) {
		// A null stream casts without error and reaches SetPrivateStream as null.
		RTKCheck();
		try {
			
			// The stream must actually be a MessageStream. Any other Stream throws
			// InvalidCastException, which is not wrapped in GardeLiaFtpException.
			myobj.SetPrivateStream((MessageStream)downloadStream);
		}
		catch (EngineException2 ex) {
			throw new GardeLiaFtpException(ex);
		}
	}

		
		
	public void SetUploadStream(Stream uploadStream) {
		RTKCheck();
		try {
			
			// Same cast rule as SetDownloadStream: any non-MessageStream throws
			// InvalidCastException unwrapped, and null passes through as null.
			myobj.SetSecureStream((MessageStream)uploadStream);
		}
		catch (EngineException2 ex) {
			throw new GardeLiaFtpException(ex);
		}
	}
	
	public  void StoreUnique()
	{
		RTKCheck();
		try
		{
			
			myobj.UploadUnique();
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}

		
	public  void Upload()
	{
		RTKCheck();
		try
		{
			
			myobj.UploadFile();
		}
		catch (EngineException2 ex)
		{
			throw new GardeLiaFtpException(ex);
		}
				
	}

		
	
	#endregion


		/// <summary>
		/// Static token for LockContext and UnlockContext. Only code holding this same object can
		/// unlock the LicenseManager context while the constructor's runtime-context validation
		/// runs.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Checked first by GetHttpContext; while null, GetHttpContextBase decides.
		/// </summary>
		private static object httpCtx = null;

	}
}
