/*
 * Wraps an internal OFTP client engine as a Windows Forms component. The constructor builds the
 * engine, passes it this object as its event sink along with a shared lock object, sets starting
 * property values and settles licensing. Properties and methods delegate to the engine and rethrow
 * its internal exceptions as component exceptions. When the engine raises an event, it calls a
 * Fire method here. That method fills an event-args object, runs the user's handler (marshalled
 * through InvokeThrough when needed), and copies handler-editable fields back into the one-element
 * arrays the engine passed in.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.IO;
using System.IO.Compression;
using System.Net.Mail;
using System.Xml.Serialization;
using nsoftware.InEDI;

namespace nsoftware.InEDI {
	/// <include file="Docs.xml" path='docs/members[@name="Oftpclient"]/Oftpclient/*' />
	[DefaultEvent("OnTransfer")]
	[LicenseProvider(typeof(nsoftware.InEDI.OftpclientExtraValues))]
	
	public class Oftpclient : System.ComponentModel.Component, nsoftware.InEDIInt.Constants.IOftpclient, nsoftware.InEDIInt.IEventSink {

	    /// <summary>
	    /// Static token for LicenseManager.LockContext and UnlockContext. UnlockContext must be
	    /// given the same object that locked the context, and this field pairs the two calls.
	    /// </summary>
	    private static readonly Object licenseManagerLock = new Object();
		/// <summary>
		/// Read by GetHttpContext. While it is null, the lookup falls through to
		/// GetHttpContextBase.
		/// </summary>
		private static Object httpCtx = null;

		private static Object GetHttpContextBase()
		{
			
			// Returns null, so GetHttpContext also yields null whenever httpCtx is null.
			return null;
		}

		private static Object GetHttpContext()
		{
            // Any exception during the lookup counts as having no context. The method returns
            // null, so the constructor's runtime-context branch test is false.
            try
            {
                return httpCtx ?? GetHttpContextBase();
            }
            catch
            {
                return null;
            }
		}
		
		// Member variables.
		private nsoftware.InEDIInt.Oftpclient obj;
		/// <summary>
		/// Lock object shared with the engine, which receives it in its constructor. Each Fire
		/// method also holds it while waiting for a handler marshalled to another thread.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime key. The constructor or the RuntimeLicense setter sets it, the RuntimeLicense
		/// getter fills it lazily, and each public method passes it to LoadLicense on first use
		/// when no license is loaded yet.
		/// </summary>
		private string rtk;
		/// <summary>
		/// License object returned by LicenseManager.Validate in the constructor's final branch.
		/// MyDispose releases it.
		/// </summary>
		private System.ComponentModel.License lob;
		/// <summary>
		/// Control whose thread event handlers are marshalled to. When it is null, handlers run on
		/// whatever thread the engine fires from.
		/// </summary>
		private System.Windows.Forms.Control invoker;

		/// <include file="Docs.xml" path='docs/object type="nsoftware.InEDI.Oftpclient"/Oftpclient/*' />
		public Oftpclient() : this(null, null)
        {
        }
        
        /// <summary>
        /// Becomes true once a key is found embedded or loaded. While it is false, the first public
        /// method call loads the license with rtk before doing its own work.
        /// </summary>
        private bool rtk_pass = false;
        
        /// <include file="Docs.xml" path='docs/object type="nsoftware.InEDI.Oftpclient"/Oftpclient/*' />
		public Oftpclient(string rtk) : this(null, rtk)
		{
		}
		
		/// <include file="Docs.xml" path='docs/object type="nsoftware.InEDI.Oftpclient"/Oftpclient/*' />
		public Oftpclient(System.ComponentModel.IContainer container) : this(container, null)
		{
		}
		
		// Component constructor with container and license params.
		/// <include file="Docs.xml" path='docs/object type="nsoftware.InEDI.Oftpclient"/Oftpclient/*' />
		public Oftpclient(System.ComponentModel.IContainer container, string rtk)
		{
			// Joins the designer container before anything else, so the container owns and
			// disposes this component even if engine setup below throws an InEDIException and is
			// swallowed.
			if(container != null) container.Add(this);
	
			// InEDIException during construction or setup is swallowed. If the engine constructor
			// itself throws, obj stays null; if a setter throws, the setters after it are skipped.
			try {
	            this.syncObj = new object();
	            // Passing this as the event sink is how the engine reaches the Fire methods below.
	            // It also gets the same syncObj those methods lock.
	            this.obj = new nsoftware.InEDIInt.Oftpclient(this, this.syncObj);
	            // The starting strings, numbers and booleans here equal the DefaultValue
	            // attributes of the matching properties. The Properties window therefore treats
	            // them as unchanged and the designer does not write them out.
	            this.obj.set_ClientPassword("");
	            this.obj.set_ClientSFIDCode("");
	            this.obj.set_ClientSSIDCode("");
	            this.obj.set_DownloadDirectory("./");
	            this.obj.set_MaxRecordSize(0);
	            this.obj.set_Overwrite(false);
	            this.obj.set_RemoteHost("");
	            this.obj.set_ServerPassword("");
	            this.obj.set_ServerSFIDCode("");
	            this.obj.set_ServerSSIDCode("");
	            this.obj.set_Timeout(60);
	            this.obj.set_Version(3);
	            this.obj.set_VirtualFileDate("");
			}
			catch(nsoftware.InEDIInt.InEDIException) {
			}
	
			// Manage license key input.
			if (nsoftware.InEDIInt.AddonManager.get_LicenseKeyExists())
			{
				// Key is embedded in the code.
				rtk_pass = true;
			}
			else if (rtk != null)
			{
				// Key is passed to the constructor.
				this.rtk = rtk;
				// Loads the supplied key at once and marks it loaded, so the public methods skip
				// their lazy load.
				nsoftware.InEDIInt.AddonManager.LoadLicense(88, typeof(nsoftware.InEDI.Oftpclient), rtk);
				rtk_pass = true;
			}
			else if ((GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime))
			{
				// Validate the license within a runtime license context.
				lock(typeof(LicenseManager)) {
					// CurrentContext is process-wide. Keeping the old one lets the finally block
					// restore it, so later validations by other components are not run against the
					// temporary context.
					LicenseContext lc2 = LicenseManager.CurrentContext;
					try{
						// Installs a runtime context for this single validation. It is then locked
						// so no other code can replace CurrentContext until the matching
						// UnlockContext.
						LicenseManager.CurrentContext = new nsoftware.InEDIInt.RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
	
						// The returned License is dropped and any validation exception is
						// swallowed. rtk_pass stays false, so the first method call falls back to
						// the lazy LoadLicense.
						LicenseManager.Validate(typeof(nsoftware.InEDI.Oftpclient), this);
					}
					catch(System.Exception) {
					}
					finally {
						// Unlocking must come before restoring CurrentContext, because
						// LicenseManager refuses to set CurrentContext while the context is
						// locked.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = lc2;
					}
				}
			}
			else
			{
				// Validate the license.
				this.lob = LicenseManager.Validate(typeof(nsoftware.InEDI.Oftpclient), this);
			}
		}

		/// <summary>
		/// Releases the license object and clears lob, so a repeated call skips it, then disposes
		/// the engine.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="RuntimeLicense"/Oftpclient/RuntimeLicense/*' />
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("OFTPClient")]
		public string RuntimeLicense
		{
			get {
				// A cached non-empty key is returned as is. Null or an empty string both count as
				// no key and trigger a lookup.
				if (!(this.rtk == null || this.rtk.Length <= 0)) return this.rtk;
				else {
					try {
						int lError = 0;
						// lError receives an error code from the lookup, but it is not examined. A
						// thrown exception is swallowed, so a failed lookup leaves rtk unchanged.
						this.rtk = nsoftware.InEDIInt.AddonManager.get_RuntimeLicense(88, typeof(nsoftware.InEDI.Oftpclient), ref lError);
					}
					catch (System.Exception) {
					}
					// Never returns null: a missing key reads as an empty string.
					return (this.rtk == null) ? "" : this.rtk;
				}
			}
			set {
				// Null and empty assignments are ignored and keep any current key. Assigning the
				// empty-string default therefore cannot clear a key.
				if(value != null && value.Length > 0) this.rtk = value;
				// A lone hyphen clears the key. The line above first stores "-", then this line
				// sets rtk to null, so the next get performs a fresh lookup.
				if(value == "-") this.rtk = null;
			}
		}

		/// <include file="Docs.xml" path='docs/reserved type="protected System.Void" name="Dispose(System.Boolean)"/Oftpclient/Dispose/*' />
		protected override void Dispose(bool disposing)
		{
			// base.Dispose runs in finally, so removal from the container and the Disposed event
			// still happen if MyDispose throws.
			try {
				MyDispose();
			}
			finally {
			    base.Dispose(disposing);
			}
		}
		
		
		/// <summary>
		/// <para>The About property displays the about box for this component.</para>
		/// </summary>
		[DefaultValue("EDI Integrator 2016 - www.edi-vendor.example")]
		[Editor(typeof(AboutOftpclientTypeEditor),typeof(System.Drawing.Design.UITypeEditor))]
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About
		{
			// Returns a fixed build string. The empty setter lets the About editor and the
			// designer assign the property without effect.
			get{ return "EDI Integrator 2016 [Build 7259]"; }
			set { }
		}
		
		#region Events
		
		/*
		 *  Events
		 */
		
		// Delegate declarations.
		/// <include file="Docs.xml" path='docs/eventargs type="nsoftware.InEDI.Oftpclient" name="OnAcceptFile"/Oftpclient/OnAcceptFile/*' />
		public delegate void OnAcceptFileHandler(object sender, OftpclientAcceptFileEventArgs e);
		
		/// <summary>
		/// Handlers may change the args' Accept, Filename, Overwrite, ErrorCode and
		/// ErrorDescription. FireAcceptFile returns all five to the engine after the handlers
		/// finish.
		/// </summary>
		[Description("Fired when the client receives a file.")]
		public event OnAcceptFileHandler OnAcceptFile;
		
		// Delegate declarations.
		/// <include file="Docs.xml" path='docs/eventargs type="nsoftware.InEDI.Oftpclient" name="OnCertificateReceived"/Oftpclient/OnCertificateReceived/*' />
		public delegate void OnCertificateReceivedHandler(object sender, OftpclientCertificateReceivedEventArgs e);
		
		/// <summary>
		/// Notification only. FireCertificateReceived copies nothing back after handlers run.
		/// </summary>
		[Description("Fired when a certificate is received from the remote host.")]
		public event OnCertificateReceivedHandler OnCertificateReceived;
		
		// Delegate declarations.
		/// <include file="Docs.xml" path='docs/eventargs type="nsoftware.InEDI.Oftpclient" name="OnEndResponse"/Oftpclient/OnEndResponse/*' />
		public delegate void OnEndResponseHandler(object sender, OftpclientEndResponseEventArgs e);
		
		/// <summary>
		/// FileHash is the only field FireEndResponse copies back to the engine.
		/// </summary>
		[Description("Fired every time an end response is received from the server.")]
		public event OnEndResponseHandler OnEndResponse;
		
		// Delegate declarations.
		/// <include file="Docs.xml" path='docs/eventargs type="nsoftware.InEDI.Oftpclient" name="OnEndTransfer"/Oftpclient/OnEndTransfer/*' />
		public delegate void OnEndTransferHandler(object sender, OftpclientEndTransferEventArgs e);
		
		/// <summary>
		/// Handlers may change SendEndResponse, and FireEndTransfer returns it to the engine.
		/// </summary>
		[Description("Fired when a file finishes transferring.")]
		public event OnEndTransferHandler OnEndTransfer;
		
		// Delegate declarations.
		/// <include file="Docs.xml" path='docs/eventargs type="nsoftware.InEDI.Oftpclient" name="OnError"/Oftpclient/OnError/*' />
		public delegate void OnErrorHandler(object sender, OftpclientErrorEventArgs e);
		
		/// <summary>
		/// Besides FireError, the other Fire methods call this event directly when a handler
		/// throws.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		
		// Delegate declarations.
		/// <include file="Docs.xml" path='docs/eventargs type="nsoftware.InEDI.Oftpclient" name="OnPITrail"/Oftpclient/OnPITrail/*' />
		public delegate void OnPITrailHandler(object sender, OftpclientPITrailEventArgs e);
		
		/// <summary>
		/// Carries raw protocol bytes with a command id and description. Nothing is copied back.
		/// </summary>
		[Description("Fired when any protocol level communication occurs.")]
		public event OnPITrailHandler OnPITrail;
		
		// Delegate declarations.
		/// <include file="Docs.xml" path='docs/eventargs type="nsoftware.InEDI.Oftpclient" name="OnSSLServerAuthentication"/Oftpclient/OnSSLServerAuthentication/*' />
		public delegate void OnSSLServerAuthenticationHandler(object sender, OftpclientSSLServerAuthenticationEventArgs e);
		
		/// <summary>
		/// An Accept value set by a handler is returned to the engine by
		/// FireSSLServerAuthentication.
		/// </summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		
		// Delegate declarations.
		/// <include file="Docs.xml" path='docs/eventargs type="nsoftware.InEDI.Oftpclient" name="OnSSLStatus"/Oftpclient/OnSSLStatus/*' />
		public delegate void OnSSLStatusHandler(object sender, OftpclientSSLStatusEventArgs e);
		
		/// <summary>
		/// Status text only; FireSSLStatus copies nothing back.
		/// </summary>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		
		// Delegate declarations.
		/// <include file="Docs.xml" path='docs/eventargs type="nsoftware.InEDI.Oftpclient" name="OnStartTransfer"/Oftpclient/OnStartTransfer/*' />
		public delegate void OnStartTransferHandler(object sender, OftpclientStartTransferEventArgs e);
		
		/// <summary>
		/// A LocalFile value set by a handler is written into the engine's one-element array by
		/// FireStartTransfer.
		/// </summary>
		[Description("Fired when a document starts transferring.")]
		public event OnStartTransferHandler OnStartTransfer;
		
		// Delegate declarations.
		/// <include file="Docs.xml" path='docs/eventargs type="nsoftware.InEDI.Oftpclient" name="OnTransfer"/Oftpclient/OnTransfer/*' />
		public delegate void OnTransferHandler(object sender, OftpclientTransferEventArgs e);
		
		/// <summary>
		/// The class's DefaultEvent, so double-clicking the component in the designer creates a
		/// handler for this event. FireTransfer copies nothing back.
		/// </summary>
		[Description("Fired while a document transfers (delivers document).")]
		public event OnTransferHandler OnTransfer;
		#endregion
		
		// Design-time support.
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="InvokeThrough"/Oftpclient/InvokeThrough/*' />
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public System.Windows.Forms.Control InvokeThrough
		{
			// Each Fire method reads this field when its event fires.
			get { return invoker; }
			// No check is made here. InvokeRequired is false for a control whose handle is not yet
			// created, so handlers then run on the calling thread.
			set { invoker = value; }
		}
		
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="SyncRoot"/Oftpclient/SyncRoot/*' />
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot
		{
			// Delegates to the engine's sync root. The Fire methods lock the syncObj field, which
			// this setter does not change.
			get { return obj.get_SyncRoot(); }
			set { obj.set_SyncRoot(value); }
		}
		
		#region Fire<Event> methods
/// <include file="Docs.xml" path='docs/members[@name="AcceptFile(virtualFileName,virtualFileDate,destination,originator,accept,filename,overwrite,errorCode,errorDescription)"]/Oftpclient/FireAcceptFile/*' />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAcceptFile(string virtualFileName, string virtualFileDate, string destination, string originator, bool[] accept, string[] filename, bool[] overwrite, int[] errorCode, string[] errorDescription)
		{
			// With no handler attached, nothing runs and the engine's arrays keep their incoming
			// values.
			if (OnAcceptFile != null)
			{
				// Each in/out argument arrives as a one-element array. Index 0 seeds the args here
				// and receives the handler's value afterwards. For example, accept[0] comes in
				// false, a handler sets Accept to true, and accept[0] is true when the engine
				// resumes.
				OftpclientAcceptFileEventArgs e =  new OftpclientAcceptFileEventArgs();
				// Charset is copied from the engine as the event fires, so the args carry the
				// engine's current character set.
				e.Charset = obj.get_Charset();
				e._VirtualFileName = virtualFileName;
				e._VirtualFileDate = virtualFileDate;
				e._Destination = destination;
				e._Originator = originator;
				e._Accept = accept[0];
				e._Filename = filename[0];
				e._Overwrite = overwrite[0];
				e._ErrorCode = errorCode[0];
				e._ErrorDescription = errorDescription[0];
				
				try {
					// When the InvokeThrough control's thread differs from this one, the handler
					// is queued there with BeginInvoke. This thread then holds syncObj and waits
					// in short Waiter.Wait calls until IsCompleted turns true. Otherwise the
					// handler runs inline.
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							System.IAsyncResult ar = invoker.BeginInvoke(OnAcceptFile, new object[]{this, e});
							while(!ar.IsCompleted) nsoftware.InEDIInt.Waiter.Wait(syncObj, 10);
							// EndInvoke completes the asynchronous call once the wait loop sees
							// IsCompleted.
							invoker.EndInvoke(ar);
						}
					}
					else {
						OnAcceptFile(this, e);
					}
				}
				catch(System.Exception ex)
				{
					// A handler exception is wrapped as an engine exception with code -1 and an
					// "External application error: " prefix. It does not propagate out of this
					// method.
					nsoftware.InEDIInt.InEDIException excep = new nsoftware.InEDIInt.InEDIException(ex, -1, "External application error: " + ex.Message);
					// OnError is called directly on the current thread here, not through
					// InvokeThrough, and receives the wrapped code and message.
					if (OnError != null)
					{
						OftpclientErrorEventArgs ee =  new OftpclientErrorEventArgs();
						ee._ErrorCode = excep.get_ErrorCode();
						ee._Description = excep.get_Message();
						OnError(this, ee);
					}
					
					// The engine is told of the failure too, whether or not OnError has a handler.
					obj.FireError(excep);
				}
				// Write-back runs after success and after a caught exception alike, so values a
				// handler set before throwing still reach the engine.
				accept[0] = e._Accept;
				filename[0] = e._Filename;
				overwrite[0] = e._Overwrite;
				errorCode[0] = e._ErrorCode;
				errorDescription[0] = e._ErrorDescription;
				
			}
		}

/// <include file="Docs.xml" path='docs/members[@name="CertificateReceived(certificateFileName,certificateExchangeType)"]/Oftpclient/FireCertificateReceived/*' />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCertificateReceived(string certificateFileName, int certificateExchangeType)
		{
			// Only a notification: both arguments are read-only for handlers.
			if (OnCertificateReceived != null)
			{
				OftpclientCertificateReceivedEventArgs e =  new OftpclientCertificateReceivedEventArgs();
				e.Charset = obj.get_Charset();
				e._CertificateFileName = certificateFileName;
				e._CertificateExchangeType = certificateExchangeType;
				
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							// Same marshalling as FireAcceptFile: the handler is queued to the
							// InvokeThrough thread while this thread holds syncObj and waits.
							System.IAsyncResult ar = invoker.BeginInvoke(OnCertificateReceived, new object[]{this, e});
							while(!ar.IsCompleted) nsoftware.InEDIInt.Waiter.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else {
						OnCertificateReceived(this, e);
					}
				}
				catch(System.Exception ex)
				{
					// Handler failures take the same path as in FireAcceptFile: OnError first,
					// then the engine's FireError.
					nsoftware.InEDIInt.InEDIException excep = new nsoftware.InEDIInt.InEDIException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null)
					{
						OftpclientErrorEventArgs ee =  new OftpclientErrorEventArgs();
						ee._ErrorCode = excep.get_ErrorCode();
						ee._Description = excep.get_Message();
						OnError(this, ee);
					}
					
					obj.FireError(excep);
				}
			}
		}

/// <include file="Docs.xml" path='docs/members[@name="EndResponse(virtualFileName,virtualFileDate,destination,originator,creator,reasonCode,reasonText,fileHash,signature,direction)"]/Oftpclient/FireEndResponse/*' />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndResponse(string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int reasonCode, string reasonText, string[] fileHash, string signature, int direction)
		{
			// The handler-less case skips everything, including the fileHash write-back.
			if (OnEndResponse != null)
			{
				OftpclientEndResponseEventArgs e =  new OftpclientEndResponseEventArgs();
				e.Charset = obj.get_Charset();
				e._VirtualFileName = virtualFileName;
				e._VirtualFileDate = virtualFileDate;
				e._Destination = destination;
				e._Originator = originator;
				e._Creator = creator;
				e._ReasonCode = reasonCode;
				e._ReasonText = reasonText;
				// fileHash is the only in/out argument; the other nine values are read-only
				// copies.
				e._FileHash = fileHash[0];
				e._Signature = signature;
				e._Direction = direction;
				
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							// Marshalled through InvokeThrough when required, the same way as the
							// other Fire methods.
							System.IAsyncResult ar = invoker.BeginInvoke(OnEndResponse, new object[]{this, e});
							while(!ar.IsCompleted) nsoftware.InEDIInt.Waiter.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else {
						OnEndResponse(this, e);
					}
				}
				catch(System.Exception ex)
				{
					// A thrown handler is reported through OnError and the engine, and the
					// write-back below still runs.
					nsoftware.InEDIInt.InEDIException excep = new nsoftware.InEDIInt.InEDIException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null)
					{
						OftpclientErrorEventArgs ee =  new OftpclientErrorEventArgs();
						ee._ErrorCode = excep.get_ErrorCode();
						ee._Description = excep.get_Message();
						OnError(this, ee);
					}
					
					obj.FireError(excep);
				}
				// Returns the hash as the handler left it. If the handler did not touch it, the
				// incoming value goes back unchanged.
				fileHash[0] = e._FileHash;
				
			}
		}

/// <include file="Docs.xml" path='docs/members[@name="EndTransfer(direction,localFile,virtualFileName,virtualFileDate,destination,originator,reasonCode,reasonText,fileSize,fileHash,sendEndResponse)"]/Oftpclient/FireEndTransfer/*' />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, int reasonCode, string reasonText, long fileSize, string fileHash, bool[] sendEndResponse)
		{
			if (OnEndTransfer != null)
			{
				// fileHash is a plain string here, read-only for handlers, unlike FireEndResponse
				// where it is an in/out array.
				OftpclientEndTransferEventArgs e =  new OftpclientEndTransferEventArgs();
				e.Charset = obj.get_Charset();
				e._Direction = direction;
				e._LocalFile = localFile;
				e._VirtualFileName = virtualFileName;
				e._VirtualFileDate = virtualFileDate;
				e._Destination = destination;
				e._Originator = originator;
				e._ReasonCode = reasonCode;
				e._ReasonText = reasonText;
				e._FileSize = fileSize;
				e._FileHash = fileHash;
				// sendEndResponse[0] seeds the args. For example, it comes in true and a handler
				// sets it to false, and the engine sees false after the call.
				e._SendEndResponse = sendEndResponse[0];
				
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							// Same BeginInvoke and wait loop as the other Fire methods, while
							// holding syncObj.
							System.IAsyncResult ar = invoker.BeginInvoke(OnEndTransfer, new object[]{this, e});
							while(!ar.IsCompleted) nsoftware.InEDIInt.Waiter.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else {
						OnEndTransfer(this, e);
					}
				}
				catch(System.Exception ex)
				{
					// Handler exceptions become code -1 engine errors, reported through OnError
					// and then the engine.
					nsoftware.InEDIInt.InEDIException excep = new nsoftware.InEDIInt.InEDIException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null)
					{
						OftpclientErrorEventArgs ee =  new OftpclientErrorEventArgs();
						ee._ErrorCode = excep.get_ErrorCode();
						ee._Description = excep.get_Message();
						OnError(this, ee);
					}
					
					obj.FireError(excep);
				}
				// Runs after both normal completion and a caught handler exception.
				sendEndResponse[0] = e._SendEndResponse;
				
			}
		}

/// <include file="Docs.xml" path='docs/members[@name="Error(errorCode,description)"]/Oftpclient/FireError/*' />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			// Raised by the engine for delivery errors, and called directly by the other Fire
			// methods' catch blocks.
			if (OnError != null)
			{
				OftpclientErrorEventArgs e =  new OftpclientErrorEventArgs();
				e.Charset = obj.get_Charset();
				e._ErrorCode = errorCode;
				e._Description = description;
				
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							// Marshalled through InvokeThrough like every other event when its
							// thread differs from the current one.
							System.IAsyncResult ar = invoker.BeginInvoke(OnError, new object[]{this, e});
							while(!ar.IsCompleted) nsoftware.InEDIInt.Waiter.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else {
						OnError(this, e);
					}
				}
				catch(System.Exception ex)
				{
					// A throwing OnError handler is not passed back into OnError, which would
					// recurse. The wrapped exception goes only to the engine.
					nsoftware.InEDIInt.InEDIException excep = new nsoftware.InEDIInt.InEDIException(ex, -1, "External application error: " + ex.Message);
					obj.FireError(excep);
				}
			}
		}

/// <include file="Docs.xml" path='docs/members[@name="PITrail(direction,data,commandId,commandDescription)"]/Oftpclient/FirePITrail/*' />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePITrail(int direction, byte[] data, int commandId, string commandDescription)
		{
			// Fires for protocol-level traffic in either direction. Nothing is written back.
			if (OnPITrail != null)
			{
				OftpclientPITrailEventArgs e =  new OftpclientPITrailEventArgs();
				e.Charset = obj.get_Charset();
				e._Direction = direction;
				// The byte array is stored in the args as given.
				e._DataB = data;
				e._CommandId = commandId;
				e._CommandDescription = commandDescription;
				
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							// Waits for the marshalled handler in the same loop while holding
							// syncObj.
							System.IAsyncResult ar = invoker.BeginInvoke(OnPITrail, new object[]{this, e});
							while(!ar.IsCompleted) nsoftware.InEDIInt.Waiter.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else {
						OnPITrail(this, e);
					}
				}
				catch(System.Exception ex)
				{
					// Handler failures go to OnError and then to the engine, as in the other Fire
					// methods.
					nsoftware.InEDIInt.InEDIException excep = new nsoftware.InEDIInt.InEDIException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null)
					{
						OftpclientErrorEventArgs ee =  new OftpclientErrorEventArgs();
						ee._ErrorCode = excep.get_ErrorCode();
						ee._Description = excep.get_Message();
						OnError(this, ee);
					}
					
					obj.FireError(excep);
				}
			}
		}

/// <include file="Docs.xml" path='docs/members[@name="SSLServerAuthentication(certEncoded,certSubject,certIssuer,status,accept)"]/Oftpclient/FireSSLServerAuthentication/*' />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			// If no handler is attached, accept[0] keeps the engine's own decision.
			if (OnSSLServerAuthentication != null)
			{
				OftpclientSSLServerAuthenticationEventArgs e =  new OftpclientSSLServerAuthenticationEventArgs();
				e.Charset = obj.get_Charset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							// Marshalled through InvokeThrough when required.
							System.IAsyncResult ar = invoker.BeginInvoke(OnSSLServerAuthentication, new object[]{this, e});
							while(!ar.IsCompleted) nsoftware.InEDIInt.Waiter.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else {
						OnSSLServerAuthentication(this, e);
					}
				}
				catch(System.Exception ex)
				{
					// A throwing handler does not stop the write-back of Accept below.
					nsoftware.InEDIInt.InEDIException excep = new nsoftware.InEDIInt.InEDIException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null)
					{
						OftpclientErrorEventArgs ee =  new OftpclientErrorEventArgs();
						ee._ErrorCode = excep.get_ErrorCode();
						ee._Description = excep.get_Message();
						OnError(this, ee);
					}
					
					obj.FireError(excep);
				}
				// Runs whether the handler returned normally or threw.
				accept[0] = e._Accept;
				
			}
		}

/// <include file="Docs.xml" path='docs/members[@name="SSLStatus(message)"]/Oftpclient/FireSSLStatus/*' />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message)
		{
			// Status messages only; nothing flows back.
			if (OnSSLStatus != null)
			{
				OftpclientSSLStatusEventArgs e =  new OftpclientSSLStatusEventArgs();
				e.Charset = obj.get_Charset();
				e._Message = message;
				
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							// Same BeginInvoke and wait loop while holding syncObj.
							System.IAsyncResult ar = invoker.BeginInvoke(OnSSLStatus, new object[]{this, e});
							while(!ar.IsCompleted) nsoftware.InEDIInt.Waiter.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else {
						OnSSLStatus(this, e);
					}
				}
				catch(System.Exception ex)
				{
					// Handler exceptions go to OnError and then the engine's FireError.
					nsoftware.InEDIInt.InEDIException excep = new nsoftware.InEDIInt.InEDIException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null)
					{
						OftpclientErrorEventArgs ee =  new OftpclientErrorEventArgs();
						ee._ErrorCode = excep.get_ErrorCode();
						ee._Description = excep.get_Message();
						OnError(this, ee);
					}
					
					obj.FireError(excep);
				}
			}
		}

/// <include file="Docs.xml" path='docs/members[@name="StartTransfer(direction,localFile,virtualFileName,virtualFileDate,destination,originator)"]/Oftpclient/FireStartTransfer/*' />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction, string[] localFile, string virtualFileName, string virtualFileDate, string destination, string originator)
		{
			// With no handler, localFile[0] keeps the engine's path.
			if (OnStartTransfer != null)
			{
				OftpclientStartTransferEventArgs e =  new OftpclientStartTransferEventArgs();
				e.Charset = obj.get_Charset();
				e._Direction = direction;
				e._LocalFile = localFile[0];
				e._VirtualFileName = virtualFileName;
				e._VirtualFileDate = virtualFileDate;
				e._Destination = destination;
				e._Originator = originator;
				
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							// Marshalled through InvokeThrough when required.
							System.IAsyncResult ar = invoker.BeginInvoke(OnStartTransfer, new object[]{this, e});
							while(!ar.IsCompleted) nsoftware.InEDIInt.Waiter.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else {
						OnStartTransfer(this, e);
					}
				}
				catch(System.Exception ex)
				{
					// A thrown handler is reported, and the localFile write-back still follows.
					nsoftware.InEDIInt.InEDIException excep = new nsoftware.InEDIInt.InEDIException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null)
					{
						OftpclientErrorEventArgs ee =  new OftpclientErrorEventArgs();
						ee._ErrorCode = excep.get_ErrorCode();
						ee._Description = excep.get_Message();
						OnError(this, ee);
					}
					
					obj.FireError(excep);
				}
				// Runs after both success and a caught exception.
				localFile[0] = e._LocalFile;
				
			}
		}

/// <include file="Docs.xml" path='docs/members[@name="Transfer(direction,localFile,virtualFileName,virtualFileDate,destination,originator,bytesTransferred,text)"]/Oftpclient/FireTransfer/*' />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, long bytesTransferred, byte[] text)
		{
			// Progress notification. It has no in/out arrays, so nothing is written back.
			if (OnTransfer != null)
			{
				OftpclientTransferEventArgs e =  new OftpclientTransferEventArgs();
				e.Charset = obj.get_Charset();
				e._Direction = direction;
				e._LocalFile = localFile;
				e._VirtualFileName = virtualFileName;
				e._VirtualFileDate = virtualFileDate;
				e._Destination = destination;
				e._Originator = originator;
				// bytesTransferred and the text bytes are passed as the engine supplied them.
				e._BytesTransferred = bytesTransferred;
				e._TextB = text;
				
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							// Same marshalling and wait loop as the other Fire methods.
							System.IAsyncResult ar = invoker.BeginInvoke(OnTransfer, new object[]{this, e});
							while(!ar.IsCompleted) nsoftware.InEDIInt.Waiter.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else {
						OnTransfer(this, e);
					}
				}
				catch(System.Exception ex)
				{
					// Handler failures are reported through OnError and the engine.
					nsoftware.InEDIInt.InEDIException excep = new nsoftware.InEDIInt.InEDIException(ex, -1, "External application error: " + ex.Message);
					if (OnError != null)
					{
						OftpclientErrorEventArgs ee =  new OftpclientErrorEventArgs();
						ee._ErrorCode = excep.get_ErrorCode();
						ee._Description = excep.get_Message();
						OnError(this, ee);
					}
					
					obj.FireError(excep);
				}
				
			}
		}
		#endregion
		
		#region Properties
		
				/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="Certificate"/Oftpclient/Certificate/*' />
		[Editor(typeof(CertificateUITypeEditor),typeof(System.Drawing.Design.UITypeEditor))]
		[Browsable(true)]
		[Category("OFTPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The current selected certificate.")]
		public Certificate Certificate {
			// Each read builds a new Certificate wrapper around the engine's object, so two reads
			// return different wrapper instances. A null engine value reads as null.
			get {
				try {
					nsoftware.InEDIInt.Certificate val = obj.get_Certificate();
					return val != null ? new Certificate(val) : null;
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					// Engine exceptions are rethrown as InEDIOftpclientException, the pattern
					// followed by most members here.
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					// Null clears the engine's certificate. Otherwise the wrapper's inner object
					// is unwrapped and stored.
					obj.set_Certificate(value != null ? value.Unwrap() : null);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <summary>
		/// The Windows Forms designer calls ShouldSerializeCertificate to decide whether to emit
		/// the property. It writes the property only when the certificate is not null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCertificate() { return this.Certificate != null; }
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="Firewall"/Oftpclient/Firewall/*' />
		[Browsable(true)]
		[Category("OFTPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A set of properties related to firewall access.")]
		public Firewall Firewall {
			get {
				try {
					// Same wrapping as Certificate: a fresh Firewall wrapper per read, and null
					// stays null.
					nsoftware.InEDIInt.Firewall val = obj.get_Firewall();
					return val != null ? new Firewall(val) : null;
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					// Null clears the engine's firewall settings; otherwise the unwrapped inner
					// object is stored.
					obj.set_Firewall(value != null ? value.Unwrap() : null);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <summary>
		/// Designer hook: Firewall is written only when the read returns non-null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() { return this.Firewall != null; }
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="RecipientCert"/Oftpclient/RecipientCert/*' />
		[Editor(typeof(CertificateUITypeEditor),typeof(System.Drawing.Design.UITypeEditor))]
		[Browsable(false)]
		[Category("OFTPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The recipient certificate of the message.")]
		public Certificate RecipientCert {
			get {
				try {
					// Same wrapping as Certificate, with a new wrapper on each read.
					nsoftware.InEDIInt.Certificate val = obj.get_RecipientCert();
					return val != null ? new Certificate(val) : null;
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					// Null is passed to the engine as null; otherwise the inner object is
					// unwrapped.
					obj.set_RecipientCert(value != null ? value.Unwrap() : null);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <summary>
		/// Designer hook that reports RecipientCert as worth serializing only when non-null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRecipientCert() { return this.RecipientCert != null; }

		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="SSLAcceptServerCert"/Oftpclient/SSLAcceptServerCert/*' />
		[Editor(typeof(CertificateUITypeEditor),typeof(System.Drawing.Design.UITypeEditor))]
		[Browsable(true)]
		[Category("OFTPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]	
		public Certificate SSLAcceptServerCert {
			get {
				try {
					// A fresh wrapper per read, with null passed through.
					nsoftware.InEDIInt.Certificate val = obj.get_SSLAcceptServerCert();
					return val != null ? new Certificate(val) : null;
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					// Null clears the engine's value; otherwise the inner certificate is stored.
					obj.set_SSLAcceptServerCert(value != null ? value.Unwrap() : null);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <summary>
		/// Designer hook: serialized only when non-null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() { return this.SSLAcceptServerCert != null; }
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="SSLCert"/Oftpclient/SSLCert/*' />
		[Editor(typeof(CertificateUITypeEditor),typeof(System.Drawing.Design.UITypeEditor))]
		[Browsable(true)]
		[Category("OFTPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The certificate to be used during SSL negotiation.")]
		public Certificate SSLCert {
			get {
				try {
					// A fresh wrapper per read; null reads as null.
					nsoftware.InEDIInt.Certificate val = obj.get_SSLCert();
					return val != null ? new Certificate(val) : null;
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					// Null clears; otherwise the unwrapped certificate goes to the engine.
					obj.set_SSLCert(value != null ? value.Unwrap() : null);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <summary>
		/// Designer hook: serialized only when non-null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() { return this.SSLCert != null; }
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="TrustedCerts"/Oftpclient/TrustedCerts/*' />
		[Category("OFTPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A collection of trusted CA certificates.")]
		[Browsable(false)]
		public CertificateList TrustedCerts {
			get { 
				try {
					// A new CertificateList is built around the engine's trusted-certificate
					// collection on each read. The false argument is passed to its constructor.
					return new CertificateList(obj.get_TrustedCerts(), false);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					// Unlike most members here, engine errors surface as InEDIException.
					throw new InEDIException(ex);				}
			}
		}

		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="ClientPassword"/Oftpclient/ClientPassword/*' />
		[DefaultValue("")]
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("The client\'s password.")]
		public string ClientPassword {
			get {
				try {
					// The value lives in the engine; the wrapper keeps no copy. The constructor
					// seeds it with an empty string.
					return obj.get_ClientPassword();
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.set_ClientPassword(value);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="ClientSFIDCode"/Oftpclient/ClientSFIDCode/*' />
		[DefaultValue("")]
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("Client's SFID code.")]
		public string ClientSFIDCode {
			get {
				try {
					// Seeded with an empty string by the constructor.
					return obj.get_ClientSFIDCode();
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.set_ClientSFIDCode(value);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="ClientSSIDCode"/Oftpclient/ClientSSIDCode/*' />
		[DefaultValue("")]
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("The client\'s SSID code.")]
		public string ClientSSIDCode {
			get {
				try {
					// Seeded with an empty string by the constructor.
					return obj.get_ClientSSIDCode();
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.set_ClientSSIDCode(value);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}

		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="Compress"/Oftpclient/Compress/*' />
		[DefaultValue(false)]
		[Browsable(false)]
		[Category("OFTPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Whether or not to compress the outgoing file.")]
		public bool Compress {
			get {
				try {
					// Not seeded by the constructor, so the first read returns the engine's own
					// starting value.
					return obj.get_Compress();
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.set_Compress(value);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="Connected"/Oftpclient/Connected/*' />
		[DefaultValue(false)]
		[Browsable(false)]
		[Category("OFTPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Shows whether the component is connected.")]
		public bool Connected {
			get {
				try {
					// Read straight from the engine on every access.
					return obj.get_Connected();
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					// The value is handed to the engine like any other setting.
					obj.set_Connected(value);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="DownloadDirectory"/Oftpclient/DownloadDirectory/*' />
		[DefaultValue("./")]
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("Download directory.")]
		public string DownloadDirectory {
			get {
				try {
					// Seeded with "./" by the constructor, matching its DefaultValue.
					return obj.get_DownloadDirectory();
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.set_DownloadDirectory(value);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="EncryptionAlgorithm"/Oftpclient/EncryptionAlgorithm/*' />
		[DefaultValue(OftpclientEncryptionAlgorithms.encra3DES)]
		[Browsable(false)]
		[Category("OFTPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The encryption algorithm.")]
		public OftpclientEncryptionAlgorithms EncryptionAlgorithm {
			get {
				try {
					// Enum properties cast the engine's int directly with no range check, so an
					// int outside the named members becomes an unnamed enum value.
					return (OftpclientEncryptionAlgorithms) obj.get_EncryptionAlgorithm();
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					// The cast passes the enum's underlying integer to the engine unchanged.
					obj.set_EncryptionAlgorithm((int) value);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="LocalHost"/Oftpclient/LocalHost/*' />
		[DefaultValue("")]
		[Browsable(true)]
		[Category("OFTPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		public string LocalHost {
			get {
				try {
					// Not seeded by the constructor; the engine supplies the starting value.
					return obj.get_LocalHost();
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.set_LocalHost(value);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="MaxRecordSize"/Oftpclient/MaxRecordSize/*' />
		[DefaultValue(0)]
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("The maximum length of a given record.")]
		public int MaxRecordSize {
			get {
				try {
					// Seeded with 0 by the constructor.
					return obj.get_MaxRecordSize();
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.set_MaxRecordSize(value);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="Overwrite"/Oftpclient/Overwrite/*' />
		[DefaultValue(false)]
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("Whether or not the component should overwrite files during transfer.")]
		public bool Overwrite {
			get {
				try {
					// Seeded with false by the constructor.
					return obj.get_Overwrite();
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.set_Overwrite(value);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="RemoteHost"/Oftpclient/RemoteHost/*' />
		[DefaultValue("")]
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("The domain name or IP address of the OFTP server.")]
		public string RemoteHost {
			get {
				try {
					// Seeded with an empty string by the constructor.
					return obj.get_RemoteHost();
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.set_RemoteHost(value);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="RemotePort"/Oftpclient/RemotePort/*' />
		[DefaultValue(3305)]
		[Browsable(false)]
		[Category("OFTPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The port for the OFTP service (default is 3305).")]
		public int RemotePort {
			get {
				try {
					// Not seeded by the constructor, so its starting value is the engine's own
					// rather than the DefaultValue attribute.
					return obj.get_RemotePort();
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.set_RemotePort(value);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="SecureAuthentication"/Oftpclient/SecureAuthentication/*' />
		[DefaultValue(false)]
		[Browsable(false)]
		[Category("OFTPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Whether or not the component should perform secure Odette authentication.")]
		public bool SecureAuthentication {
			get {
				try {
					// Read straight from the engine; not seeded by the constructor.
					return obj.get_SecureAuthentication();
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.set_SecureAuthentication(value);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="ServerPassword"/Oftpclient/ServerPassword/*' />
		[DefaultValue("")]
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("The server\'s password.")]
		public string ServerPassword {
			get {
				try {
					// Seeded with an empty string by the constructor.
					return obj.get_ServerPassword();
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.set_ServerPassword(value);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="ServerSFIDCode"/Oftpclient/ServerSFIDCode/*' />
		[DefaultValue("")]
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("Server's SFID code.")]
		public string ServerSFIDCode {
			get {
				try {
					// Seeded with an empty string by the constructor.
					return obj.get_ServerSFIDCode();
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.set_ServerSFIDCode(value);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="ServerSSIDCode"/Oftpclient/ServerSSIDCode/*' />
		[DefaultValue("")]
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("The server\'s SSID code.")]
		public string ServerSSIDCode {
			get {
				try {
					// Seeded with an empty string by the constructor.
					return obj.get_ServerSSIDCode();
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.set_ServerSSIDCode(value);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="SignedReceipt"/Oftpclient/SignedReceipt/*' />
		[DefaultValue(false)]
		[Browsable(false)]
		[Category("OFTPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Whether or not to require signed receipts.")]
		public bool SignedReceipt {
			get {
				try {
					// Not seeded by the constructor.
					return obj.get_SignedReceipt();
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.set_SignedReceipt(value);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="Timeout"/Oftpclient/Timeout/*' />
		[DefaultValue(60)]
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("A timeout for the component.")]
		public int Timeout {
			get {
				try {
					// Seeded with 60 by the constructor, matching its DefaultValue.
					return obj.get_Timeout();
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.set_Timeout(value);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="UseSSL"/Oftpclient/UseSSL/*' />
		[DefaultValue(false)]
		[Browsable(false)]
		[Category("OFTPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Use SSL to access the RemoteHost .")]
		public bool UseSSL {
			get {
				try {
					// Not seeded by the constructor.
					return obj.get_UseSSL();
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.set_UseSSL(value);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="Version"/Oftpclient/Version/*' />
		[DefaultValue(OftpclientVersions.oftpVer20)]
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("Which version of the OFTP protocol the component is using.")]
		public OftpclientVersions Version {
			get {
				try {
					// The engine's int is cast to the enum without checking. The constructor seeds
					// the engine with the integer 3.
					return (OftpclientVersions) obj.get_Version();
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					// The enum's underlying integer goes to the engine as is.
					obj.set_Version((int) value);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="VirtualFileDate"/Oftpclient/VirtualFileDate/*' />
		[DefaultValue("")]
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("The date/time stamp for the virtual file.")]
		public string VirtualFileDate {
			get {
				try {
					// Seeded with an empty string by the constructor.
					return obj.get_VirtualFileDate();
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.set_VirtualFileDate(value);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="VirtualFileFormat"/Oftpclient/VirtualFileFormat/*' />
		[DefaultValue(OftpclientVirtualFileFormats.ffUnstructured)]
		[Browsable(false)]
		[Category("OFTPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The structure of the outgoing file.")]
		public OftpclientVirtualFileFormats VirtualFileFormat {
			get {
				try {
					// Cast from the engine's int without a range check.
					return (OftpclientVirtualFileFormats) obj.get_VirtualFileFormat();
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					// The enum's underlying integer is passed through.
					obj.set_VirtualFileFormat((int) value);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}
		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="VirtualFileSecurityLevel"/Oftpclient/VirtualFileSecurityLevel/*' />
		[DefaultValue(OftpclientVirtualFileSecurityLevels.slNone)]
		[Browsable(false)]
		[Category("OFTPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The level of security for the file.")]
		public OftpclientVirtualFileSecurityLevels VirtualFileSecurityLevel {
			get {
				try {
					// Cast from the engine's int without a range check.
					return (OftpclientVirtualFileSecurityLevels) obj.get_VirtualFileSecurityLevel();
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {
					throw new InEDIOftpclientException(ex);
				}
			}
			set {
				try {
					// The enum's underlying integer is passed through.
					obj.set_VirtualFileSecurityLevel((int) value);
				}
				catch(nsoftware.InEDIInt.InEDIException ex) {					throw new InEDIOftpclientException(ex);}
			}
		}

		/// <include file="Docs.xml" path='docs/prop type="nsoftware.InEDI.Oftpclient" name="Config"/Oftpclient/Config(configurationString)/*' />
		public string Config(string configurationString) {
			// Lazy license load, done once per instance when the constructor did not load or find
			// a key. If LoadLicense throws, rtk_pass stays false and the next call tries again.
			if(!rtk_pass) {
				nsoftware.InEDIInt.AddonManager.LoadLicense(88, typeof(nsoftware.InEDI.Oftpclient), this.rtk);
				rtk_pass = true;
			}
			// NodeID is answered with the machine ID and never reaches the engine. The match is
			// exact and case-sensitive, so "nodeid" goes to the engine.
			if (configurationString == "NodeID") {
				return nsoftware.InEDIInt.AddonManager.get_MachineID();
			}
			try {
				// Any other setting string goes to the engine, and its reply is returned as is.
				return obj.Config(configurationString);
			}
			catch(nsoftware.InEDIInt.InEDIException ex) {
				throw new InEDIOftpclientException(ex);
			}
		}

		/// <include file="Docs.xml" path='docs/members[@name="DoEvents()"]/Oftpclient/DoEvents/*' />
		public void DoEvents() {
			// Same lazy license load as Config, then the call goes to the engine.
			if(!rtk_pass) {
				nsoftware.InEDIInt.AddonManager.LoadLicense(88, typeof(nsoftware.InEDI.Oftpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				obj.DoEvents();
			}
			catch(nsoftware.InEDIInt.InEDIException ex) {
				throw new InEDIOftpclientException(ex);
			}
		}

		/// <include file="Docs.xml" path='docs/members[@name="ExchangeCertificate(certificateStore,certificateExchangeType)"]/Oftpclient/ExchangeCertificate/*' />
		public void ExchangeCertificate(string certificateStore, int certificateExchangeType) {
			// Lazy license load before delegating.
			if(!rtk_pass) {
				nsoftware.InEDIInt.AddonManager.LoadLicense(88, typeof(nsoftware.InEDI.Oftpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				// Both arguments go to the engine unchanged.
				obj.ExchangeCertificate(certificateStore, certificateExchangeType);
			}
			catch(nsoftware.InEDIInt.InEDIException ex) {
				throw new InEDIOftpclientException(ex);
			}
		}

		/// <include file="Docs.xml" path='docs/members[@name="ImportTrustedCerts()"]/Oftpclient/ImportTrustedCerts/*' />
		public void ImportTrustedCerts() {
			// Lazy license load before delegating.
			if(!rtk_pass) {
				nsoftware.InEDIInt.AddonManager.LoadLicense(88, typeof(nsoftware.InEDI.Oftpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				obj.ImportTrustedCerts();
			}
			catch(nsoftware.InEDIInt.InEDIException ex) {
				throw new InEDIOftpclientException(ex);
			}
		}

		/// <include file="Docs.xml" path='docs/members[@name="Interrupt()"]/Oftpclient/Interrupt/*' />
		public void Interrupt() {
			// Lazy license load, then the engine call, even when only interrupting.
			if(!rtk_pass) {
				nsoftware.InEDIInt.AddonManager.LoadLicense(88, typeof(nsoftware.InEDI.Oftpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				obj.Interrupt();
			}
			catch(nsoftware.InEDIInt.InEDIException ex) {
				throw new InEDIOftpclientException(ex);
			}
		}

		/// <include file="Docs.xml" path='docs/members[@name="Logoff()"]/Oftpclient/Logoff/*' />
		public void Logoff() {
			// Lazy license load before delegating.
			if(!rtk_pass) {
				nsoftware.InEDIInt.AddonManager.LoadLicense(88, typeof(nsoftware.InEDI.Oftpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				obj.Logoff();
			}
			catch(nsoftware.InEDIInt.InEDIException ex) {
				throw new InEDIOftpclientException(ex);
			}
		}

		/// <include file="Docs.xml" path='docs/members[@name="Logon()"]/Oftpclient/Logon/*' />
		public void Logon() {
			// Lazy license load before delegating.
			if(!rtk_pass) {
				nsoftware.InEDIInt.AddonManager.LoadLicense(88, typeof(nsoftware.InEDI.Oftpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				obj.Logon();
			}
			catch(nsoftware.InEDIInt.InEDIException ex) {
				throw new InEDIOftpclientException(ex);
			}
		}

		/// <include file="Docs.xml" path='docs/members[@name="ReceiveFiles()"]/Oftpclient/ReceiveFiles/*' />
		public void ReceiveFiles() {
			// Lazy license load before delegating.
			if(!rtk_pass) {
				nsoftware.InEDIInt.AddonManager.LoadLicense(88, typeof(nsoftware.InEDI.Oftpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				obj.ReceiveFiles();
			}
			catch(nsoftware.InEDIInt.InEDIException ex) {
				throw new InEDIOftpclientException(ex);
			}
		}

		/// <include file="Docs.xml" path='docs/members[@name="Reset()"]/Oftpclient/Reset/*' />
		public void Reset() {
			// Lazy license load before delegating.
			if(!rtk_pass) {
				nsoftware.InEDIInt.AddonManager.LoadLicense(88, typeof(nsoftware.InEDI.Oftpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				obj.Reset();
			}
			catch(nsoftware.InEDIInt.InEDIException ex) {
				throw new InEDIOftpclientException(ex);
			}
		}

		/// <include file="Docs.xml" path='docs/members[@name="SendEndResponse(virtualFileName,virtualFileDate,destination,originator,creator,reasonCode,reasonText,fileHash,signature)"]/Oftpclient/SendEndResponse/*' />
		public void SendEndResponse(string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int reasonCode, string reasonText, string fileHash, string signature) {
			// Lazy license load before delegating.
			if(!rtk_pass) {
				nsoftware.InEDIInt.AddonManager.LoadLicense(88, typeof(nsoftware.InEDI.Oftpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				// fileHash is a plain string here, unlike FireEndResponse, where the engine passes
				// it as a one-element array.
				obj.SendEndResponse(virtualFileName, virtualFileDate, destination, originator, creator, reasonCode, reasonText, fileHash, signature);
			}
			catch(nsoftware.InEDIInt.InEDIException ex) {
				throw new InEDIOftpclientException(ex);
			}
		}

		/// <include file="Docs.xml" path='docs/members[@name="SendFile(localFile,virtualFileName)"]/Oftpclient/SendFile/*' />
		public void SendFile(string localFile, string virtualFileName) {
			// Lazy license load before delegating.
			if(!rtk_pass) {
				nsoftware.InEDIInt.AddonManager.LoadLicense(88, typeof(nsoftware.InEDI.Oftpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				obj.SendFile(localFile, virtualFileName);
			}
			catch(nsoftware.InEDIInt.InEDIException ex) {
				throw new InEDIOftpclientException(ex);
			}
		}

		/// <include file="Docs.xml" path='docs/members[@name="SetUploadStream(uploadStream)"]/Oftpclient/SetUploadStream/*' />
		public void SetUploadStream(System.IO.Stream uploadStream) {
			// Lazy license load before delegating.
			if(!rtk_pass) {
				nsoftware.InEDIInt.AddonManager.LoadLicense(88, typeof(nsoftware.InEDI.Oftpclient), this.rtk);
				rtk_pass = true;
			}
			try {
				// The stream goes to the engine untouched; this wrapper does not open, read or
				// dispose it.
				obj.SetUploadStream(uploadStream);
			}
			catch(nsoftware.InEDIInt.InEDIException ex) {
				throw new InEDIOftpclientException(ex);
			}
		}

		#endregion
	}
}
