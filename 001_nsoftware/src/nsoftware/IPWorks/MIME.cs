using nsoftware.BribeNex;
using System;
using System.ComponentModel;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
	/// <summary>
	/// The LicenseProvider attribute makes LicenseManager.Validate(typeof(MIME), ...) consult
	/// MIMEExtraValues.GetLicense below. DefaultEvent makes OnProgress the event the designer opens
	/// by default.
	/// </summary>
	[DefaultEvent("OnProgress")]
		[LicenseProvider(typeof(MIMEExtraValues))]
		public class MIME : System.ComponentModel.Component, CertificateTools.IMimePartListener {
		/// <summary>
		/// Holds all message state. Every public property and method forwards to it, and a
		/// NativeException from it is rethrown as an IPWorksException tagged "MIME".
		/// </summary>
		private CertificateTools.MimeEngine obj;
		/// <summary>
		/// Created before the engine and handed to it, then reused as the lock in InvokeEvent.
		/// </summary>
		private System.Object syncObj;
		/// <summary>
		/// When set and different from the calling thread's context, Fire methods post handlers to
		/// it and wait. Otherwise handlers run inline.
		/// </summary>
		private System.Threading.SynchronizationContext invoker;

		private static readonly object licenseManagerLock = new object();

		private static object httpCtx = null;

		/// <summary>
		/// Any failure in the lookup counts as no HTTP context, so the constructor falls through to
		/// the plain LicenseManager.Validate path.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch {
				return null;
			}
		}

		private static object GetHttpContextBase() {
				return null;
		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		public MIME() : this((IContainer) null, null) { }

		/// <summary>
		/// Trial version constructor.
		/// </summary>
		public MIME(string rtk) : this((IContainer) null, rtk) { }

		/// <summary>
		/// Design-Time constructor.
		/// </summary>
		public MIME(IContainer container) : this(container, null) { }

		/// <summary>
		/// Design-Time, Trial version constructor.
		/// </summary>
		public MIME(IContainer container, string rtk)
		{
			if (container != null) container.Add(this);

			try {
				syncObj = new System.Object();
				obj = new CertificateTools.MimeEngine(this, syncObj);
				obj._FhA("IPWorks");
				obj._6mc("9785");
				// Starts Boundary, ContentType, ContentTypeAttr and MessageHeadersString empty
				// through their own setters, matching their DefaultValue("").
				obj._vHb("");
				obj._yyj("");
				obj._GSc("");
				obj._YaG("");
			}
			catch(CertificateTools.NativeException ex) {
			}


			// An explicit key bypasses LicenseManager entirely and leaves lob null. If RTKCheck
			// throws, construction fails.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
				return;
			}

			// Runtime use with an HTTP context validates under a temporary runtime license context
			// instead of the ambient one.
			if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) { 
				// Taking this lock serializes the context swap among instances that lock the same
				// object.
				lock (typeof(LicenseManager)) { 
					LicenseContext oldContext = LicenseManager.CurrentContext; 
					try { 
						LicenseManager.CurrentContext = new CertificateTools.RuntimeLicenseContext();
						// LockContext stops other code from replacing CurrentContext until it is
						// unlocked with the same object.
						LicenseManager.LockContext(licenseManagerLock); 
						LicenseManager.Validate(typeof(MIME), this); 
						return;
					} 
					catch (Exception e) { 
						// A failed validation in this branch ends construction without throwing,
						// and lob stays null.
						return; 
					} 
					finally { 
						// Unlocking must come before restoring the old context, because assigning
						// CurrentContext while it is locked throws InvalidOperationException.
						LicenseManager.UnlockContext(licenseManagerLock); 
						LicenseManager.CurrentContext = oldContext; 
					} 
				}
			}

			// Throws LicenseException when no license is granted, which with MIMEExtraValues
			// happens only for a null context. The license is kept so MyDispose can release it.
			lob = LicenseManager.Validate(typeof(MIME), this);
		}
		private License lob;


		#region Properties


		
		/// <summary>
		/// Information about the component.
		/// </summary>
		/// <remarks>
		/// Information about the current version of the component.
		/// </remarks>
		[Editor("nsoftware.IPWorks.AboutMIMETypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks 2026 - www.component-vendor.example"), ParenthesizePropertyName(true)]
		public string About {
			get {
				return "IPWorks 2026 [Build 9785]";
			}
			// Assignments are ignored, so designer-serialized or property-grid values never change
			// the reported text.
			set { }
		}

	/// <summary>
	/// Null means no key has been supplied or derived yet. Both RuntimeLicense and RTKCheck read
	/// it.
	/// </summary>
	internal string rtk = null;
	/// <summary>
	/// Set only after a successful check, so RTKCheck performs the license check at most once per
	/// instance.
	/// </summary>
	internal bool rtk_pass = false;
		/// <summary>
		/// Runtime license key (derived automatically from the development license).
		/// </summary>
		/// <remarks>
		/// Set this property if another runtime license file (RTK) has been issued to you.
		/// </remarks>
		[DefaultValue("")]
		[Category("MIME")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]		
		
		public string RuntimeLicense {
			get { 
				// A non-empty key is returned as is. Otherwise derivation is retried on every read
				// until a non-empty key is cached.
				if (rtk != null && rtk.Length > 0) return (rtk);
				// A derivation failure is ignored and leaves rtk unchanged, so the getter then
				// returns an empty string rather than null.
				try {
					int num = 0;
					rtk = CertificateTools.LicenseHelper._4Th(28, typeof(MIME), ref num);
				}
				catch (Exception ex) { } return rtk?? ""; }
			// Null and empty values are ignored and cannot clear a key, while "-" does. For
			// example, setting "" keeps "ABC". Setting "-" first stores "-" and then resets rtk to
			// null.
			set { if (value != null && value.Length > 0) rtk = value; if (value == "-") rtk = null;}
		}

		private void RTKCheck() {
			// rtk_pass is set only after the check returns, so a check that throws is repeated on
			// the next call rather than skipped.
			if (!rtk_pass) {
				CertificateTools.LicenseHelper._8Ci(28, typeof(MIME), rtk);
				rtk_pass = true;
			}
		}

		#endregion // Properties



		/// <summary>
		/// Clean up resources.
		/// </summary>
		private void MyDispose() {
			// lob is cleared after disposal, so a second Dispose call does not dispose it again.
			if (lob!= null) {
				lob.Dispose();
				lob = null;
			}

			if (obj != null) {
				obj.Dispose();
			}
		}
		protected override void Dispose(bool disposing) {
			// finally guarantees base.Dispose runs even if engine disposal throws. That call
			// removes the component from its container and raises Disposed.
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}



		#region Events


		
		
		// OnError
		/// <summary>
		/// Fired when information is available about errors during data delivery.
		/// </summary>
		[Description("Fired when information is available about errors during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, MIMEErrorEventArgs e);
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				MIMEErrorEventArgs e = new MIMEErrorEventArgs();
				// Charset is read from the engine at fire time, so handlers see the value in
				// effect when the event was raised.
				e.Charset = obj._gEb();
				
				e._ErrorCode = errorCode;
				e._Description = description;

				try {
					// Handlers are marshalled only when an invoker exists and this thread is not
					// already on it. With no invoker they run inline on the calling thread.
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnError, e);
					}
					else {
						OnError(this, e);
					}
				}
				catch(Exception _ex) {
					// A throwing Error handler is not routed through ReportEventError, because
					// that would raise OnError again and re-enter the same handler. The failure
					// goes only to the engine, with code -1.
					CertificateTools.NativeException _cex = new CertificateTools.NativeException(_ex, -1, "An unhandled error occurred in the Error event handler: " + _ex.Message);
					obj._N0G(_cex);
				}
			}
		}

		// OnHeader
		/// <summary>
		/// This event is fired every time a header is parsed.
		/// </summary>
		[Description("This event is fired every time a header is parsed.")]
		public event OnHeaderHandler OnHeader;
		public delegate void OnHeaderHandler(object sender, MIMEHeaderEventArgs e);
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(int partIndex, string field, byte[] value) {
			if (OnHeader != null) {
				MIMEHeaderEventArgs e = new MIMEHeaderEventArgs();
				e.Charset = obj._gEb();
				
				e._PartIndex = partIndex;
				e._Field = field;
				// The array is stored as passed, not copied, so a handler that changes it changes
				// the caller's buffer.
				e._ValueB = value;

				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnHeader, e);
					}
					else {
						OnHeader(this, e);
					}
				}
				catch(Exception _ex) {
					CertificateTools.NativeException _cex = new CertificateTools.NativeException(_ex, -1, "An unhandled error occurred in the Header event handler: " + _ex.Message);
					// A Header handler failure is raised as an Error event first and then handed
					// to the engine.
					ReportEventError(_cex);
					obj._N0G(_cex);
				}
			}
		}

		// OnProgress
		/// <summary>
		/// This event shows the progress of decoding or encoding the input data.
		/// </summary>
		[Description("This event shows the progress of decoding or encoding the input data.")]
		public event OnProgressHandler OnProgress;
		public delegate void OnProgressHandler(object sender, MIMEProgressEventArgs e);
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(int percentDone) {
			if (OnProgress != null) {
				MIMEProgressEventArgs e = new MIMEProgressEventArgs();
				e.Charset = obj._gEb();
				
				e._PercentDone = percentDone;

				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnProgress, e);
					}
					else {
						OnProgress(this, e);
					}
				}
				catch(Exception _ex) {
					CertificateTools.NativeException _cex = new CertificateTools.NativeException(_ex, -1, "An unhandled error occurred in the Progress event handler: " + _ex.Message);
					// A Progress handler failure is raised as an Error event first and then handed
					// to the engine.
					ReportEventError(_cex);
					obj._N0G(_cex);
				}
			}
		}


		#pragma warning disable CS0169
		#pragma warning disable CS0414
		#pragma warning disable CS0067
		#pragma warning disable CS0649
		#pragma warning disable CS1591
		#pragma warning disable CS0168
		#pragma warning disable CS1573
		#pragma warning disable CS3021

		/// <summary>
		/// Raises OnError synchronously on the current thread, without going through invoker. Code
		/// and text come from the exception, and Charset is left unset.
		/// </summary>
		private void ReportEventError(CertificateTools.NativeException ce) {
			if (OnError != null)
			{
				MIMEErrorEventArgs e = new MIMEErrorEventArgs();

				e._ErrorCode = (int) ce._DpE();
				e._Description = ce._UFE();

				OnError(this, e);
			}
		}

		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it. 
		/// </summary>
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		public SynchronizationContext InvokeThrough {
			get {
				// Throws on both get and set in this build, so it cannot be used to assign a
				// synchronization context.
				throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "MIME");
			}
			set {
				throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "MIME");
			}
		}

		/// <summary>
		/// Blocks the firing thread until the posted handler has run. Anything a handler writes
		/// into the event args is therefore visible when the Fire method returns.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			bool finished;
			System.Exception handlerError = null;
			// Holding syncObj for the whole wait serializes marshalled events from this instance.
			lock (syncObj) {
				finished = false;
				invoker.Post(delegate(object state) {
					try {
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
					}
					catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
					finally {
						// Set in finally, so a handler that throws still ends the wait. The
						// exception itself is kept and rethrown here.
						finished = true;
					}
				}, null);
				// finished is a captured local shared with the posted callback, polled in waits of
				// 10 until the callback flips it.
				while (!finished) {
					CertificateTools.ThreadWaiter._4me(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}

		#endregion // Events


		#region Public Methods

		public string Config(string configurationString) {
			// These fixed keys are answered before RTKCheck, so they work even when the license
			// check would fail.
			if (configurationString == "NodeID") return CertificateTools.NodeIdProvider._3Hj();
			if (configurationString == "BuildInfo") return "26.0.9785";
			if (configurationString == "MajorVersion") return "26";
			if (configurationString == "LicenseInfo") return CertificateTools.LicenseHelper._zVD(28, typeof(MIME), rtk, "");
			// A null string throws NullReferenceException here. For example, "SetEditionAndPlat=X"
			// passes "X" and returns "" without reaching the engine.
			if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
				CertificateTools.LicenseHelper._fIg(configurationString.Substring("SetEditionAndPlat=".Length));
				return "";
			}
			// Matches after trimming and ignoring case, provided the untrimmed string has '=' past
			// position 0. For example, " usefipscompliantapi=true" qualifies. Unlike the keys
			// above, the string is still forwarded to the engine afterwards.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				CertificateTools.LicenseHelper._GoB(rtk);
			}
			// All remaining keys need the license check before the engine sees them.
			RTKCheck();
			try {
				return obj._sjA(configurationString);
			}
			catch(CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "MIME");
			}
		}

		/// <summary>
		/// Begins decoding from the file specified in MessageB.
		/// </summary>
		/// <remarks>
		/// This method decodes the MIME message at the file location specified in MessageB. Use DecodeToString to decode a string.
		/// 
		/// MIME provides the capability to read input data from a file by setting MessageB to the path name of a file.  Use this method to start decoding and read the data from the file.  Use DecodeToString to decode from a String.
		/// 
		/// MIME processes data using an event model.  Calling this method starts the decoding process.
		/// 
		/// During the decoding process, the component fires several events:
		/// 
		/// <i>1</i>The <i>Header</i> event fires every time a piece of the header is parsed.
		/// <i>2</i>The <i>Progress</i> event fires as the decoding progresses.
		/// 
		/// See <b>Receiving Data</b> in the control's User Guide for more information about receiving data from a data source.
		/// </remarks>
		public void DecodeFromFile() {
			// Each operation runs the license check first, so an unlicensed instance fails before
			// the engine does any work. Property accessors skip this check.
			RTKCheck();
			try {
				obj._Xph();
			}
			catch(CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "MIME");
			}
		}

		/// <summary>
		/// Begins decoding from the stream specified.
		/// </summary>
		/// <remarks>
		/// This method decodes the MIME message from the stream. Use DecodeToString to decode from MessageB.
		/// 
		/// MIME provides the capability to read input data from a stream.  Use this method to start decoding and read the data from the stream.  Use DecodeToString to decode from MessageB.
		/// 
		/// MIME processes data using an event model.  Calling this method starts the decoding process.
		/// 
		/// During the decoding process, the component fires several events:
		/// 
		/// <i>1</i>The <i>Header</i> event fires every time a piece of the header is parsed.
		/// <i>2</i>The <i>Progress</i> event fires as the decoding progresses.
		/// 
		/// See <b>Receiving Data</b> in the control's User Guide for more information about receiving data from a data source.
		/// </remarks>
		/// <param name="inputStream">
		/// Input stream.
		/// </param>
		public void DecodeFromStream(System.IO.Stream inputStream) {
			RTKCheck();
			try {
				obj._neg(Asn1Support.ByteStream.FromStream(inputStream));
			}
			catch(CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "MIME");
			}
		}

		/// <summary>
		/// Begins decoding from the string in object memory.
		/// </summary>
		/// <remarks>
		/// This method decodes the MIME message. To decode from a file, use DecodeFromFile. To decode from a stream, use DecodeFromStream.
		/// 
		/// MIME provides the capability to read input data from a file or memory.  Use this method to start decoding and read the data from memory.  Use DecodeFromStream or DecodeFromFile to read data from another source.
		/// 
		/// MIME processes data using an event model.  Calling this method starts the decoding process.
		/// 
		/// During the decoding process, the component fires several events:
		/// 
		/// <i>1</i>The <i>Header</i> event fires every time a piece of the header is parsed.
		/// <i>2</i>The <i>Progress</i> event fires as the decoding progresses.
		/// 
		/// See <b>Receiving Data</b> in the control's User Guide for more information about receiving data from a data source.
		/// </remarks>
		public void DecodeFromString() {
			RTKCheck();
			try {
				obj._amc();
			}
			catch(CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "MIME");
			}
		}

		/// <summary>
		/// Decodes the specified MIME part into memory.
		/// </summary>
		/// <param name="index">
		/// The index of the part to be decoded.
		/// </param>
		/// <returns>
		/// Decoded contents of the part.
		/// </returns>
		public byte[] DecodePart(int index) {
			RTKCheck();
			try {
				return obj._MDd(index);
			}
			catch(CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "MIME");
			}
		}

		/// <summary>
		/// Decodes the specified MIME part into the specified file.
		/// </summary>
		/// <param name="index">
		/// The index of the part to be decoded.
		/// </param>
		public string DecodePartToFile(int index) {
			RTKCheck();
			try {
				return obj._FoB(index);
			}
			catch(CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "MIME");
			}
		}

		/// <summary>
		/// Decodes the specified MIME part into the provided stream.
		/// </summary>
		/// <param name="index">
		/// The index of the part to be decoded.
		/// </param>
		/// <param name="outputStream">
		/// Output stream.
		/// </param>
		public void DecodePartToStream(int index, System.IO.Stream outputStream) {
			RTKCheck();
			try {
				obj._oki(index, Asn1Support.ByteStream.FromStream(outputStream));
			}
			catch(CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "MIME");
			}
		}

		/// <summary>
		/// Begins encoding into the file specified in MessageB.
		/// </summary>
		/// <remarks>
		/// This method encodes the message. To encode a message from a string, use EncodeToString.
		/// 
		/// MIME provides the capability to write output output to a file.  Use this method to start encoding and write the data to the file.  Use EncodeToString to encode to a String.
		/// 
		/// During the encoding process, the component fires the Progress event as the decoding progresses.
		/// </remarks>
		public void EncodeToFile() {
			RTKCheck();
			try {
				obj._KeF();
			}
			catch(CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "MIME");
			}
		}

		/// <summary>
		/// Begins encoding into the provided stream.
		/// </summary>
		/// <param name="outputStream">
		/// Output stream.
		/// </param>
		/// <remarks>
		/// This method encodes a MIME message from the current MIME part objects and headers and writes the output to the specified stream. To encode a message from a string, use EncodeToString; to encode a message to a file, use EncodeToFile.
		/// 
		/// During the encoding process, the component fires the Progress event as the encoding progresses.
		/// </remarks>
		public void EncodeToStream(System.IO.Stream outputStream) {
			RTKCheck();
			try {
				obj._a3j(Asn1Support.ByteStream.FromStream(outputStream));
			}
			catch(CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "MIME");
			}
		}

		/// <summary>
		/// Begins encoding from the string in the object.
		/// </summary>
		/// <remarks>
		/// This method encodes the message. To encode to a file, use EncodeToFile. To encode to a stream, use EncodeToStream.
		/// 
		/// MIME provides the capability to write output output to a file or memory.  Use this method to start encoding and write the data to memory.  Use EncodeToFile to encode to a file or EncodeToStream to encode to a stream.
		/// 
		/// During the encoding process, the component fires the Progress event as the decoding progresses.
		/// </remarks>
		public void EncodeToString() {
			RTKCheck();
			try {
				obj._zde();
			}
			catch(CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "MIME");
			}
		}

		/// <summary>
		/// Resets the component.
		/// </summary>
		public void Reset() {
			RTKCheck();
			try {
				obj._wqD();
			}
			catch(CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "MIME");
			}
		}

		/// <summary>
		/// Resets the component.
		/// </summary>
		public void ResetData() {
			RTKCheck();
			try {
				obj._rqb();
			}
			catch(CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "MIME");
			}
		}

		#endregion // Public Methods


		#region Public Properties
		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		/// <remarks>
		/// Use this property to share synchronization between multiple components.
		/// </remarks>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Object SyncRoot {
			get {
				// Reads and writes go straight to the engine, without the NativeException
				// translation the other properties apply.
				return obj._1IC();
			}
			set {
				obj._aZI(value);
			}
		}

		/// <summary>
		/// This property includes the boundary separating the MIME parts.
		/// </summary>
		/// <remarks>
		/// This property contains the boundary that separates the parts of a multi-part MIME message.  It has a maximum length of 80 bytes.
		/// 
		/// This property is usually automatically set during the decoding process (DecodeFromFile) to the boundary value found in the content-type header.  When encoding, the component will generate a boundary automatically if one has not already been provided.  This property can be used to specify the value of the boundary before encoding if needed.
		/// 
		/// See <b>Receiving Data</b> in the control's User Guide for more information about receiving data from a data source.
		/// </remarks>
		[Browsable(true)]
		[Category("MIME")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes the boundary separating the MIME parts. It has a maximum length of 80 bytes.")]
		public string Boundary {
			get {
				try {
					return obj._KxG();
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "MIME");
				}
			}
			set {
				try {
					obj._vHb(value);
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "MIME");
				}
			}
		}

	/// <summary>
		/// This property includes the value of the content-type header of the message that was encoded/decoded.
		/// </summary>
		/// <remarks>
		/// This property specifies the value of the content-type header associated with a MIME message.
		/// 
		/// When decoding, this property will be set to indicate the content-type of the decoded message.  When encoding, the component uses this property to determine how to encode the message appropriately.  If not set it will generate a value based on the content of the message.  If the content includes attachments, the content-type will typically be set to multipart/mixed.
		/// 
		/// New MIME applications should make sure this field is set appropriately after encoding.
		/// </remarks>
		[Browsable(true)]
		[Category("MIME")]
		[DefaultValue("")]
		[Description("This property includes the value of the content-type header of the message that was encoded/decoded.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ContentType {
			get {
				try {
					return obj._Zui();
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "MIME");
				}
			}
			set {
				try {
					obj._yyj(value);
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "MIME");
				}
			}
		}

		/// <summary>
		/// This property includes the attributes of the content-type header of the message that was encoded or decoded.
		/// </summary>
		/// <remarks>
		/// This property specifies the attributes of the content type header.  This property can contain one or more [name]=[value] pairs delimited by semicolons.
		/// 
		/// Typically, this property is automatically set when decoding content to indicate the attributes on the content-type header of the message.  For example, when decoding a message with a content type of a message/partial, this property can be accessed to set headers on the individual parts of a received set.  When encoding, this property is used to specify the attributes of content-type headers for one or more MIME parts.  ContentType can be used to specify the value of the content-type header.  These must be set appropriately based on the type of content being encoded.
		/// 
		/// For example, for encoding a plain text message, ContentType must be set to text/plain.  To send an HTML message, the ContentType must be set to text/html.
		/// </remarks>
		[Browsable(true)]
		[Category("MIME")]
		[DefaultValue("")]
		[Description("This property includes the attributes of the content-type header of the message that was encoded or decoded.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ContentTypeAttr {
			get {
				try {
					return obj._jvj();
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "MIME");
				}
			}
			set {
				try {
					obj._GSc(value);
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "MIME");
				}
			}
		}

		/// <summary>
		/// This property contains the encoded message text or a path to a file that contains the encoded message text.
		/// </summary>
		/// <remarks>
		/// This property contains the buffered message.  This may either be a path to an encoded file or the encoded message itself.  The InputIsFile configuration parameter determines how this property is treated.
		/// 
		/// If you wish to encode a file, multipart object, or other larger piece of data we suggest that you specify EncodeToFile for the particular encode operation to avoid reading the entire file to memory first.  You can also use the EncodeToStream method to read and encode the file in blocks.
		/// 
		/// See <b>Sending Data</b> in the control's User Guide for more information about sending data to a data source.
		/// </remarks>
		[Category("MIME")]
		[Description("This property contains the encoded message text or a path to a file that contains the encoded message text.")]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]		
		public byte[] MessageB {
			get {
				try {
					return obj._oC();
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "MIME");
				}
			}
			set {
				try {
					// The array is cloned, so later changes to the caller's buffer do not alter
					// the stored message. Null is passed through.
					obj._Oli(value != null ? (byte[]) value.Clone() : null);
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "MIME");
				}
			}
		}
/// <summary>
		/// This property contains the encoded message text or a path to a file that contains the encoded message text.
		/// </summary>
		/// <remarks>
		/// This property contains the buffered message.  This may either be a path to an encoded file or the encoded message itself.  The InputIsFile configuration parameter determines how this property is treated.
		/// 
		/// If you wish to encode a file, multipart object, or other larger piece of data we suggest that you specify EncodeToFile for the particular encode operation to avoid reading the entire file to memory first.  You can also use the EncodeToStream method to read and encode the file in blocks.
		/// 
		/// See <b>Sending Data</b> in the control's User Guide for more information about sending data to a data source.
		/// </remarks>
		[Category("MIME")]
		[DefaultValue("")]
		[Description("This property contains the encoded message text or a path to a file that contains the encoded message text.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string Message {
			get {
				try {
					// Message and MessageB share one store. Text is converted on every read and
					// write using the same value the Fire methods put in Charset, so changing it
					// between a write and a read can change the text returned.
					return Asn1Support.EncodingHelper.ToText(obj._oC(), obj._gEb());
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "MIME");
				}
			}
			set {
				try {
					obj._Oli(Asn1Support.EncodingHelper.ToBytes(value, obj._gEb()));
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "MIME");
				}
			}
		}

		public void SetMessage(byte[] value, int offset, int length) {
			try {
				// Writes the same store as Message and MessageB, replacing whatever they held.
				// Like the other setters, it skips RTKCheck.
				obj._Oli(CertificateTools.StringUtil._cQj(value, offset, length));
			}
			catch(CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "MIME");
			}
		}

		/// <summary>
		/// This property includes the headers of the MIME message.
		/// </summary>
		/// <remarks>
		/// This collection contains top level headers of a MIME message.
		/// 
		/// If the Message property contains a valid MIME message, you can access this collection to retrieve a single header or to iterate through all headers of the message.
		/// 
		/// New headers can be specified via this collection before encoding operations.  Specify the desired field name and value of the header in this collection.  The header(s) will then be encoded when using EncodeToString or EncodeToFile.
		/// 
		/// Modifying this collection does not modify the value of the Message property.
		/// 
		/// Use the MessageHeadersString property to access these headers as a string delimited by CRLF.
		/// </remarks>
		[Browsable(true)]
		[Category("MIME")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("This property includes the headers of the MIME message.")]
		public HeaderList MessageHeaders {
			get {
				try {
					// Each read builds a new HeaderList over the engine's list, so two reads do
					// not return the same object.
					return new HeaderList(obj._LMD(), false);
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "MIME");
				}
			}
		}

		/// <summary>
		/// This property includes the string version of the MIME message headers.
		/// </summary>
		/// <remarks>
		/// This property contains a copy of the headers present in the current MIME message.  If included during an encoding operation, these will be used instead of auto generated headers.
		/// 
		/// This allows specialized headers to be set for the top part of a MIME object before encoding has occurred.  You may also use the MessageHeaders collection to specify headers.
		/// 
		/// This property is read/write and can be manipulated before encoding text.  This will alter the headers for the current MIME object directly but will not effect any current message being decoded.
		/// </remarks>
		[Browsable(true)]
		[Category("MIME")]
		[DefaultValue("")]
		[Description("This property includes the string version of the MIME message headers.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string MessageHeadersString {
			get {
				try {
					return obj._zxE();
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "MIME");
				}
			}
			set {
				try {
					obj._YaG(value);
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "MIME");
				}
			}
		}

		/// <summary>
		/// This property contains information about all parts of a MIME message.
		/// </summary>
		/// <remarks>
		/// This collection is populated after a MIME message has been decoded.  When sending a MIME Message you may specify a list of MIMEPart objects to encode as a multipart MIME message.
		/// 
		/// After a successful decoding operation, this collection will be populated with the list of the parts contained in the message.
		/// 
		/// You may also modify parts within this collection to specify alternate encoding parameters, headers, and if necessary, include raw data to be encoded. 
		/// 
		/// When parts are added, they are not associated with the Message property.  To encode the message ensure all parts are added to this collection prior to encoding. 
		/// </remarks>
		[Browsable(true)]
		[Category("MIME")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("This property contains information about all parts of a MIME message.")]
		public MIMEPartList Parts {
			get {
				try {
					// Each read builds a new MIMEPartList over the engine's list, so two reads do
					// not return the same object.
					return new MIMEPartList(obj._cJc(), false);
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "MIME");
				}
			}
		}
		#endregion // Public Properties
	}

	class MIMEExtraValues : LicenseProvider {
		/// <summary>
		/// Returns null only for a null context, which makes LicenseManager.Validate throw. Every
		/// other path returns a license.
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			CertificateTools.ComponentLicense decisionTrigger = null;
			if (context == null) return null; 

			// At runtime, a key saved earlier in the license context takes priority.
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string savedKey = null; 
				try {
					// Errors reading the saved key are ignored and treated as no key.
					savedKey = context.GetSavedLicenseKey(type, null);
				}
				catch (Exception ex) {
				}

				if (savedKey != null) {
					// The key is encoded with Encoding.Default (UTF-8 on .NET 6) plus a
					// terminating NUL, so "K" becomes the bytes 0x4B 0x00. The cast assumes the
					// instance is a MIME, and an empty key leaves its RuntimeLicense unchanged.
					decisionTrigger = new CertificateTools.ComponentLicense(System.Text.Encoding.Default.GetBytes(savedKey + "\0"));
					((MIME)instance).RuntimeLicense = savedKey;
				}

				if (decisionTrigger != null) {
					return decisionTrigger;
				}
			}

			// At design time, or at runtime with no saved key, a key is derived and saved in the
			// context so a later runtime lookup can find it.
			if (decisionTrigger == null) { 
				string licenseKey = null; 
				int num = 0;
				try {
					licenseKey = CertificateTools.LicenseHelper._4Th(28, type, ref num);
				}
				catch (Exception ex) {
				}

				// Nothing is saved when derivation fails. The license returned below carries no
				// key either way.
				if (licenseKey != null) {
					context.SetSavedLicenseKey(type, licenseKey);
				}
			}
			return new CertificateTools.ComponentLicense(null);
		}
	}
}
