namespace nsoftware.InPay {
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using PaymentGateway;

	/// <summary>
	///   The Check21 component is used to generate an ANSI X9.37 image replacement exchange file.
	/// </summary>
	/// <remarks>
	///   <para>
	///   The Check21 control is used to create and upload check image replacement exchange files.
	///   In check21, the check itself is replaced with an image of the check. This image is agreed
	///   by institutions a check will pass through as an acceptable replacement for the original check.
	///   The way check data is exchanged by institutions using an image replacement model is primarily
	///   through the ANSI X9.37 file structure.
	///   </para>
	///   <para>
	///   The ANSI X9.37 file is structured such that it has a file header and control trailer that
	///   contain information about the file itself. Within the file are cash letters that are groups
	///   of like transactions. Cash letters contain bundles which are groups of individual checks that
	///   contain specific details about individual transactions such as; transit routing numbers, amount,
	///   serial number, and payee. Finally, bundles contain the images associated with each check detail.
	///   </para>
	///   <para>
	///   This component allows developers to easily prepare X9.37 files by setting file header and
	///   bundle properties. It also allows the developer to add individual checks as Check objects, each
	///   of which has both an image front and image back Image. The component provides functionality to
	///   upload the create image replacement exchange file to banks, using a variety of protocols.
	///   </para>
	///   <para>
	///   <b>Get Started Guide</b>
	///   </para>
	///   <para>
	///   To utilize Check21 component first set Origin and Destination properties of the component; used
	///   to describe information about the file originator and destination. Next, set CashLetterId to a
	///   unique identifier, CollectionType, DocumentationType, and RecordType. Now, for each check in the
	///   cash letter instantiate a Check object, set all required fields, and embed check images inside
	///   the specific ImageView. For manipulating images refer to the Image component documentation.
	///   Finally, append checks to the cash letter by using the Checks.Add method. When finished call
	///   the BuildFile method to create the image replacement exchange file.
	///   </para>
	///   <para>
	///   <i>Uploading a file.</i> Developers upload ANSI X9.37 files to banks in two ways using the
	///   Check21 component. First, developers can call the BuildAndUpload method after configuring
	///   upload settings in the FTP property for FTP or FTPS servers. Second, developers can call the
	///   BuildFile method to write the contents of the file to the FileData property as a string, or to
	///   the FileDataB property in binary format. Then developers can write the binary file to disk using
	///   the file components.
	///   </para>
	/// </remarks>
	[LicenseProvider(typeof(Check21ExtraValues))]
	[DefaultEvent("OnStatus")]
	public class Check21 : System.ComponentModel.Component, ILicensedComponent, IComponentSettings {
		/// <summary>
		/// Shared by every instance: LockContext and UnlockContext in the constructor must be given
		/// this same object so that one instance's lock can be released by the matching unlock.
		/// </summary>
		private static readonly object licenseManagerLock = new Object();

		private static object httpCtx = null;

		/// <summary>
		/// Returns httpCtx when it is set, otherwise the base lookup. Any exception becomes null,
		/// which sends the constructor to the plain LicenseManager.Validate branch instead of the
		/// context-swapping one.
		/// </summary>
		private static object GetHttpContext() {
            try
            {
                return httpCtx ?? GetHttpContextBase();
            }
            catch (Exception)
            {
                return null;
            }
		}

		/// <summary>
		/// Always null here, so GetHttpContext is non-null only when httpCtx has been assigned.
		/// </summary>
		private static object GetHttpContextBase() { 
				return null;
		}

		private X9FileBuilder obj;
		/// <summary>
		/// Passed to the builder and locked in InvokeEvent, so builder work and marshalled event
		/// delivery share one monitor.
		/// </summary>
		private Object syncObj; //for syncing async calls

		private String rtk;

		private System.ComponentModel.License lob = null;

		#region Event Declarations
		private OnErrorHandler onError;
		private OnSSLServerAuthenticationHandler onSSLServerAuthentication;
		private OnSSLStatusHandler onSSLStatus;
		private OnStatusHandler onStatus;
		#endregion

		private Control invoker = null;

		public delegate void OnErrorHandler(object sender, Check21ErrorEventArgs e);
		public delegate void OnSSLServerAuthenticationHandler(object sender, Check21SSLServerAuthenticationEventArgs e);
		public delegate void OnSSLStatusHandler(object sender, Check21SSLStatusEventArgs e);
		public delegate void OnStatusHandler(object sender, Check21StatusEventArgs e);


		/// <summary>
		/// The default constructor.
		/// </summary>
		public Check21() : this(null, null) {

		}

		public Check21(String rtk) : this(null, rtk) {

		}

		public Check21(System.ComponentModel.IContainer container) : this(container, null) {

		}

		private bool rtk_pass = false;
		/// <summary>
		/// Order matters. The component joins the container first, then the builder is created and
		/// seeded with defaults, then licensing runs. A GatewayException while seeding is
		/// swallowed, so a half-seeded builder still reaches the licensing step.
		/// </summary>
		public Check21(System.ComponentModel.IContainer container, String rtk) {
			if (container != null) container.Add(this);
			try {
			syncObj = new Object();
			obj = new X9FileBuilder(this, syncObj);


		// Seed values pushed into the builder. The DefaultValue attributes on the matching
		// properties tell the designer what counts as unchanged, so a change here needs the
		// attribute changed too.
		obj.SetBusinessDate("");

		obj.SetCashLetterId("");

		obj.SetCollectionType(1);

		obj.SetCycleNumber("");

		obj.SetDestinationName("");

		obj.SetDestinationRouting("");

		obj.SetDocumentationType("");

		obj.SetFileName("");

		obj.SetRecordType(0);

		obj.SetReturnRoutingNumber("");

		obj.SetSettlementDate("");

		obj.SetSSLStartMode(3);

			} catch (GatewayException ce) { }
			// When the license check is skipped, rtk_pass is set so that every later RTKCheck
			// returns at once.
			if (StringHelper.IsLicenseCheckSkipped()) {
				rtk_pass = true;
				return;
			}
			// An explicit runtime key is validated now. Once it passes, rtk_pass stops later
			// method calls from validating it again.
			if (rtk != null) {
				this.rtk = rtk;
				this.RTKCheck();
				return;
			}
			// This path runs only at runtime when an HTTP context was found; otherwise Validate is
			// called directly and its License is kept in lob for disposal.
			if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				// LicenseManager.CurrentContext is process-wide, so the type lock keeps other
				// threads in this process from swapping it at the same moment.
				lock(typeof(System.ComponentModel.LicenseManager)) {
				System.ComponentModel.LicenseContext prevContext = System.ComponentModel.LicenseManager.CurrentContext;
				try {
					// A RuntimeLicenseContext is installed just for this Validate call. The
					// finally block restores the previous context and unlocks it even if Validate
					// throws, so other components never see the temporary one. A failure here
					// leaves lob null.
					System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
					System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
					System.ComponentModel.LicenseManager.Validate(typeof(Check21), this);
				} catch (Exception ex) {
				} finally {
					System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
					System.ComponentModel.LicenseManager.CurrentContext = prevContext;
				}
				}
			}
			else	lob = System.ComponentModel.LicenseManager.Validate(typeof(Check21), this);
		}

		#region Licensing


		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("E-Payment Integrator 2020 - www.vendor.example")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutCheck21TypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string About {
			get {
				// The setter discards its value, so whatever the designer serializes for About
				// never changes what the getter returns.
				return "E-Payment Integrator 2020 [Build 7877]";
			}
			set { }
		}

		/// <summary>
		///   Runtime license key (derived automatically from the development license).
		/// </summary>
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Check21")]
		public string RuntimeLicense {
			get {
				// The key is derived lazily on first read. If derivation throws or yields null,
				// the field stays null and the getter returns an empty string rather than null.
				if ((rtk == null) || (rtk.Length <= 0)) {
					try {
						int status = 0;
						rtk = LicenseHelper.GetRuntimeKey(33, typeof(Check21), ref status);
					} catch (Exception exception) {
					}
				}
				return rtk ?? "";
			}
			set {
				// Null or empty assignments are ignored so that a serialized empty value cannot
				// wipe a key. The literal "-" is the one way to clear it: it is first stored, then
				// replaced by null.
				if ((value != null) && (value.Length > 0)) {
					rtk = value;
				}
				if (value == "-") {
					rtk = null;
				}
			}
		}

		/// <summary>
		/// Every public method below calls this first. After one success it is a flag test only, so
		/// the key is checked at most once per instance.
		/// </summary>
		private void RTKCheck() {
			if (rtk_pass) {
				return;
			}
			LicenseHelper.ValidateRuntimeKey(33, typeof(Check21), rtk);
			rtk_pass = true;
		}

		#endregion

		/// <summary>
		/// lob is nulled after disposal so a second Dispose skips it. obj is not nulled, so its
		/// Dispose can be reached again on a repeated call.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) {
				obj.Dispose();
			}
		}

		/// <summary>
		/// Shuts down any threads associated with this instance of the component.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// base.Dispose runs even when MyDispose throws, so container removal still happens.
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}


		#region Events
		/// <summary>
		///   Information about non-fatal errors encountered during file construction.
		/// </summary>
		[Description("Information about non-fatal errors encountered during file construction.")]
		public event OnErrorHandler OnError {
			// Handlers are kept in a private field combined by hand so the Fire methods can test
			// it and call it directly. Removing the last handler leaves null, which those tests
			// rely on.
			add { onError = (OnErrorHandler) System.Delegate.Combine(onError, value); }
			remove { onError = (OnErrorHandler) System.Delegate.Remove(onError, value); }
		}

		/// <summary>
		/// This event is fired to report error information. This is done for informational
		/// purposes only; the component will still throw an exception in error situations.
		/// </summary>
		/// <param name="errorCode">Code for this error.</param>
		/// <param name="description">Textual description of the error.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// Nothing is built or raised when no one is subscribed.
			if (onError != null) {
				Check21ErrorEventArgs e = new Check21ErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					// With InvokeThrough set and called from another thread, the handler runs on
					// that control's thread and this call waits for it to finish.
					if (invoker != null && invoker.InvokeRequired) InvokeEvent(onError, e);
					else onError(this, e);
				} catch (Exception ex) {
					// A throwing Error handler is turned into a GatewayException with code -1 and
					// raised through the builder. Unlike the other events it is not passed to
					// ReportEventError, which would call the same Error handler again.
					GatewayException ce = new GatewayException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.RaiseError(ce);
				}
			}
		}

		/// <summary>
		///   Fired after the server presents its certificate to the client.
		/// </summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
			add { onSSLServerAuthentication = (OnSSLServerAuthenticationHandler) System.Delegate.Combine(onSSLServerAuthentication, value); }
			remove { onSSLServerAuthentication = (OnSSLServerAuthenticationHandler) System.Delegate.Remove(onSSLServerAuthentication, value); }
		}

		/// <summary>
		/// Fired when the server authentication takes place.
		/// </summary>
		/// <param name="certEncoded">The server certificate (PEM/Base64 encoded).</param>
		/// <param name="certSubject">The server certificate's subject (distinguished name).</param>
		/// <param name="certIssuer">The server certificate's issuer (distinguished name).</param>
		/// <param name="status">Contains "OK" if the server certificate was successfully validated. This is currently the only status sent.</param>
		/// <param name="accept">Can be changed by the user to signal either an acceptance or rejection of the server certificate. A certificate that fails validation should not be accepted unless the user is certain that it is authentic.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (onSSLServerAuthentication != null) {
				Check21SSLServerAuthenticationEventArgs e = new Check21SSLServerAuthenticationEventArgs();
				e.Charset = obj.GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// accept is a one-element array used as an in/out slot. The handler sees the
				// incoming decision and may change it.
				e._Accept = accept[ 0 ];
				try {
					if ((invoker != null) && invoker.InvokeRequired) {
						InvokeEvent(onSSLServerAuthentication, e);
					}
					else {
						onSSLServerAuthentication(this, e);
					}
				} catch (Exception exception) {
					// The handler's failure is reported to Error subscribers before the builder
					// raises it. If RaiseError throws, the copy back into accept below is never
					// reached.
					GatewayException ce = new GatewayException(exception, -1, ("An unhandled error occurred in the SSLServerAuthentication event handler: " + exception.Message));
					ReportEventError(ce);
					obj.RaiseError(ce);
				}
				// The handler's decision is copied out so the caller reads it from the same array
				// it passed in.
				accept[ 0 ] = e._Accept;
			}
		}

		/// <summary>
		///   Shows the progress of the secure connection.
		/// </summary>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus {
			add { onSSLStatus = (OnSSLStatusHandler) System.Delegate.Combine(onSSLStatus, value); }
			remove { onSSLStatus = (OnSSLStatusHandler) System.Delegate.Remove(onSSLStatus, value); }
		}

		/// <summary>
		/// Fires when secure connection progress messages are available.
		/// </summary>
		/// <param name="message">The human-readable message.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (onSSLStatus != null) {
				Check21SSLStatusEventArgs e = new Check21SSLStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) InvokeEvent(onSSLStatus, e);
					else onSSLStatus(this, e);
				} catch (Exception ex) {
					GatewayException ce = new GatewayException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					ReportEventError(ce);
					obj.RaiseError(ce);
				}
			}
		}

		/// <summary>
		///   Traces the commands sent to the server, and the respective replies.
		/// </summary>
		[Description("Traces the commands sent to the server, and the respective replies.")]
		public event OnStatusHandler OnStatus {
			add { onStatus = (OnStatusHandler) System.Delegate.Combine(onStatus, value); }
			remove { onStatus = (OnStatusHandler) System.Delegate.Remove(onStatus, value); }
		}

		/// <summary>
		/// This event reports status information (such as upload progress).
		/// </summary>
		/// <param name="message">Status or progress message text.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStatus(string message) {
			if (onStatus != null) {
				Check21StatusEventArgs e = new Check21StatusEventArgs();
				e.Charset = obj.GetCharset();
				e._Message = message;
				try {
					if (invoker != null && invoker.InvokeRequired) InvokeEvent(onStatus, e);
					else onStatus(this, e);
				} catch (Exception ex) {
					GatewayException ce = new GatewayException(ex, -1, "An unhandled error occurred in the Status event handler: " + ex.Message);
					ReportEventError(ce);
					obj.RaiseError(ce);
				}
			}
		}

		/// <summary>
		/// Calls Error subscribers directly on the current thread, without InvokeThrough
		/// marshalling and without setting Charset. An exception thrown here escapes to the caller
		/// of the catch block.
		/// </summary>
		private void ReportEventError(GatewayException ce) {
			if (onError != null) {
				Check21ErrorEventArgs e = new Check21ErrorEventArgs();
				e._ErrorCode = ce.GetCode();
				e._Description = ce.GetMessage();
				onError(this, e);
			}
		}

		#endregion

		/// <summary>
		/// Used only when a handler is present and InvokeRequired is true. Null means handlers run
		/// on whatever thread fires the event.
		/// </summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public Control InvokeThrough {
			get {
				return invoker;
			}
			set {
				invoker = value;
			}
		}

		/// <summary>
		/// Holding syncObj for the whole round trip serializes marshalled events. BeginInvoke plus
		/// polling every 10 ms is used instead of Invoke. EndInvoke rethrows any handler exception,
		/// so the Fire method's catch still sees it.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock (syncObj) {
				IAsyncResult result = invoker.BeginInvoke(onEventDelegate, new object[] { this, onEventArgs });
				while (!result.IsCompleted) {
					// yield the remainder of the timeslice
					ThreadWaiter.Wait(syncObj, 10);
				}
				invoker.EndInvoke(result);
			}
		}


		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Delegated to the builder, so the object returned is whatever the builder holds, not
			// a field of this class.
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}
		///<summary>
		///  The year, month, and day that designates the business date at the Bank of First Deposit.
		///</summary>
		[Category("Check21")]
		[DefaultValue("")]
		[Description("The year, month, and day that designates the business date at the Bank of First Deposit.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string BusinessDate {
			get {
				try {
					return obj.GetBusinessDate();
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}
			set {
				try {
					obj.SetBusinessDate(value);
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}}


		///<summary>
		///  A code used to uniquely identify the cash letter inside the file.
		///</summary>
		[Category("Check21")]
		[DefaultValue("")]
		[Description("A code used to uniquely identify the cash letter inside the file.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string CashLetterId {
			get {
				try {
					return obj.GetCashLetterId();
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}
			set {
				try {
					obj.SetCashLetterId(value);
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}}


		///<summary>
		///  Collection of checks to be written to the file.
		///</summary>
		[Category("Check21")]
		[Description("Collection of checks to be written to the file.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public CheckDetailList Checks {
			get {
				try {
					// Each read wraps the builder's current bundles in a new list object, so keep
					// the result rather than reading Checks repeatedly in a loop.
					return new CheckDetailList(obj.GetBundles(), false);
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}
		}

		///<summary>
		///  A code that indicates the type of cash letter and bundle contained in the file.
		///</summary>
		[Category("Check21")]
		[DefaultValue(Check21CollectionTypes.ctForwardInfo)]
		[Description("A code that indicates the type of cash letter and bundle contained in the file.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public Check21CollectionTypes CollectionType {
			get {
				try {
					return (Check21CollectionTypes) obj.GetCollectionType();
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}
			set {
				try {
					obj.SetCollectionType((int) value);
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}}


		///<summary>
		///  Denotes the cycle under which the file is created.
		///</summary>
		[Category("Check21")]
		[DefaultValue("")]
		[Description("Denotes the cycle under which the file is created.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string CycleNumber {
			get {
				try {
					return obj.GetCycleNumber();
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}
			set {
				try {
					obj.SetCycleNumber(value);
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}}


		///<summary>
		///  The short name that identifies the institution that receives the file.
		///</summary>
		[Category("Check21")]
		[DefaultValue("")]
		[Description("The short name that identifies the institution that receives the file.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string DestinationName {
			get {
				try {
					return obj.GetDestinationName();
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}
			set {
				try {
					obj.SetDestinationName(value);
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}}


		///<summary>
		///  This number identifies the institution that receives the file.
		///</summary>
		[Category("Check21")]
		[DefaultValue("")]
		[Description("This number identifies the institution that receives the file.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string DestinationRoutingNumber {
			get {
				try {
					return obj.GetDestinationRouting();
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}
			set {
				try {
					obj.SetDestinationRouting(value);
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}}


		///<summary>
		///  A code that indicates the type of documentation that supports all Checks records in the file.
		///</summary>
		[Category("Check21")]
		[DefaultValue("")]
		[Description("A code that indicates the type of documentation that supports all Checks records in the file.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string DocumentationType {
			get {
				try {
					return obj.GetDocumentationType();
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}
			set {
				try {
					obj.SetDocumentationType(value);
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}}


		///<summary>
		///  Contains the binary contents of the X9.37 file created by the BuildFile method.
		///</summary>
		[Category("Check21")]
		[Description("Contains the binary contents of the X9.37 file created by the BuildFile method.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[ReadOnly(true)]
		public byte[] FileDataB {
			get {
				try {
					// Holds whatever the builder produced most recently; before any build it
					// reflects the builder's initial state.
					return obj.GetImageData();
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}
		}
		///<summary>
		///  Contains the binary contents of the X9.37 file created by the BuildFile method.
		///</summary>
		[Category("Check21")]
		[DefaultValue("")]
		[Description("Contains the binary contents of the X9.37 file created by the BuildFile method.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		public string FileData {
			get {
				try {
					// The same bytes as FileDataB, turned into text with the component charset.
					// Image records are binary, so FileDataB is the form to write to disk.
					return BytesDecoder.Decode(obj.GetImageData(), obj.GetCharset());
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}
		}

		///<summary>
		///  Path and name of the file to be written to disk by the BuildFile method.
		///</summary>
		[Category("Check21")]
		[DefaultValue("")]
		[Description("Path and name of the file to be written to disk by the BuildFile method.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string Filename {
			get {
				try {
					return obj.GetFileName();
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}
			set {
				try {
					obj.SetFileName(value);
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}}


		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFTP() { 
			// Designer hook that serializes FTP only when settings exist.
			return this.FTP!=null;
		}
		
		///<summary>
		///  Information about the FTP or FTPS server you're uploading to.
		///</summary>
		[Category("Check21")]
		[Description("Information about the FTP or FTPS server you're uploading to.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public FTPSettings FTP {
			get {
				try {
					DeviceConfiguration val2 = obj.GetFileOptions();
					// A null from the builder maps to a null property and back, so assigning null
					// clears the FTP settings.
					return (val2!=null) ? new FTPSettings(val2) : null;
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}
			set {
				try {
					obj.SetFileOptions(((value!=null) ? value.Unwrap() : null));
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}}


		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeOrigin() { 
			// Designer hook that serializes Origin only when a header exists.
			return this.Origin!=null;
		}
		
		///<summary>
		///  Contains information about the originator of this file and the checks contained within.
		///</summary>
		[Category("Check21")]
		[Description("Contains information about the originator of this file and the checks contained within.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Origin Origin {
			get {
				try {
					StringSlots val2 = obj.GetFileHeader();
					return (val2!=null) ? new Origin(val2) : null;
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}
			set {
				try {
					obj.SetFileHeader(((value!=null) ? value.Unwrap() : null));
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}}


		///<summary>
		///  A code that indicates the type of records contained in this file.
		///</summary>
		[Category("Check21")]
		[DefaultValue(Check21RecordTypes.rtNoChecks)]
		[Description("A code that indicates the type of records contained in this file.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public Check21RecordTypes RecordType {
			get {
				try {
					return (Check21RecordTypes) obj.GetRecordType();
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}
			set {
				try {
					obj.SetRecordType((int) value);
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}}


		///<summary>
		///  A routing number indicating the location to which returns and return notifications should be sent.
		///</summary>
		[Category("Check21")]
		[DefaultValue("")]
		[Description("A routing number indicating the location to which returns and return notifications should be sent.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string ReturnRoutingNumber {
			get {
				try {
					return obj.GetReturnRoutingNumber();
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}
			set {
				try {
					obj.SetReturnRoutingNumber(value);
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}}


		///<summary>
		///  The date that the institution that created the file expects settlement.
		///</summary>
		[Category("Check21")]
		[DefaultValue("")]
		[Description("The date that the institution that created the file expects settlement.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string SettlementDate {
			get {
				try {
					return obj.GetSettlementDate();
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}
			set {
				try {
					obj.SetSettlementDate(value);
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}}


		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() { 
			// Designer hook that serializes the accepted certificate only when one is set.
			return this.SSLAcceptServerCert!=null;
		}
		
		///<summary>
		///  Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		///</summary>
		[Category("Check21")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					CertificateData val2 = obj.GetSSLAcceptServerCert();
					return (val2!=null) ? new Certificate(val2) : null;
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}
			set {
				try {
					obj.SetSSLAcceptServerCert(((value!=null) ? value.Unwrap() : null));
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}}


		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() { 
			// Designer hook that serializes the client certificate only when one is set.
			return this.SSLCert!=null;
		}
		
		///<summary>
		///  The certificate to be used during SSL negotiation.
		///</summary>
		[Category("Check21")]
		[Description("The certificate to be used during SSL negotiation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Certificate SSLCert {
			get {
				try {
					CertificateData val2 = obj.GetSSLCert();
					return (val2!=null) ? new Certificate(val2) : null;
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}
			set {
				try {
					obj.SetSSLCert(((value!=null) ? value.Unwrap() : null));
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}}


		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() { 
			// Never serialized: the value describes the last connection and the property is
			// read-only.
			return false;
		}
		
		///<summary>
		///  The server certificate for the last established connection.
		///</summary>
		[Category("Check21")]
		[Description("The server certificate for the last established connection.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[ReadOnly(true)]
		public Certificate SSLServerCert {
			get {
				try {
					CertificateData val2 = obj.GetSSLServerCert();
					return (val2!=null) ? new Certificate(val2) : null;
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}
		}

		///<summary>
		///  Determines how the component starts the SSL negotiation.
		///</summary>
		[Category("Check21")]
		[DefaultValue(Check21SSLStartModes.sslNone)]
		[Description("Determines how the component starts the SSL negotiation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public Check21SSLStartModes SSLStartMode {
			get {
				try {
					return (Check21SSLStartModes) obj.GetSSLStartMode();
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}
			set {
				try {
					obj.SetSSLStartMode((int) value);
				}
				catch(GatewayException ex) {
					throw new InPayCheck21Exception(ex);
				}
			}}


		/// <summary>
		/// Aggregates all checks into an ANSI X9.37 file and uploads it to an institution's drop spot.
		/// </summary>
		public void BuildAndUploadFile() {
			// License check before any work. Build errors surface as InPayCheck21Exception, and
			// the method's work is done by obj.SaveFile.
			this.RTKCheck();
			try {
				obj.SaveFile();
			}
			catch(GatewayException ex) {
				throw new InPayCheck21Exception(ex);
			}
		}

		/// <summary>
		/// Builds the image replacement exchange file.
		/// </summary>
		public void BuildFile() {
			// Same license check; the result is read afterwards through FileData or FileDataB.
			this.RTKCheck();
			try {
				obj.BuildFile();
			}
			catch(GatewayException ex) {
				throw new InPayCheck21Exception(ex);
			}
		}

		/// <summary>
		/// Sets or retrieves a configuration setting.
		/// </summary>
		public string Config(string configurationString) {
			// These three keys are answered before RTKCheck, so they work without a valid runtime
			// key. LicenseInfo also works while rtk is still null. Every other key goes to the
			// builder.
			if (configurationString == "NodeID") return BuildInfo.GetNodeId();
			if (configurationString == "BuildInfo") return "20.0.7877";
			if (configurationString == "LicenseInfo") return LicenseHelper.GetLicenseInfo(33, typeof(Check21), rtk, "");
			this.RTKCheck();
			try {
				return obj.Config(configurationString);
			}
			catch(GatewayException ex) {
				throw new InPayCheck21Exception(ex);
			}
		}

		/// <summary>
		/// This method processes events (such as Status) during perform the Check21 operations.
		/// </summary>
		public void DoEvents() {
			// Each control method below checks the license first and converts builder errors into
			// InPayCheck21Exception.
			this.RTKCheck();
			try {
				obj.DoEvents();
			}
			catch(GatewayException ex) {
				throw new InPayCheck21Exception(ex);
			}
		}

		/// <summary>
		/// Interrupts the current method.
		/// </summary>
		public void Interrupt() {
			this.RTKCheck();
			try {
				obj.Interrupt();
			}
			catch(GatewayException ex) {
				throw new InPayCheck21Exception(ex);
			}
		}

		/// <summary>
		/// Reset the component.
		/// </summary>
		public void Reset() {
			this.RTKCheck();
			try {
				obj.Reset();
			}
			catch(GatewayException ex) {
				throw new InPayCheck21Exception(ex);
			}
		}
	}
}
