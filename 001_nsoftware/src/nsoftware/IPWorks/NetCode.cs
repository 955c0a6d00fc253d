using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Linq;

using CertificateTools;
using Asn1Support;
using NetCodeFormats = nsoftware.@async.IPWorks.NetCodeFormats;

namespace nsoftware.IPWorks{
	#region MessageTypes

	/// <summary>
	///   The arguments to the OnError event.
	/// </summary>
	public class NetCodeErrorEventArgs : EventArgs {
		/// <summary>
		/// FireError and FireProgress overwrite this with obj's charset. Only args built by
		/// ReportEventError keep this default.
		/// </summary>
		internal string Charset = "ISO-8859-1";

		internal int _ErrorCode;
		public int ErrorCode { get { return _ErrorCode; } }

		internal string _Description;
		public string Description { get { return _Description; } }
	}

	/// <summary>
	///   The arguments to the OnProgress event.
	/// </summary>
	public class NetCodeProgressEventArgs : EventArgs {
		internal string Charset = "ISO-8859-1";

		internal int _PercentDone;
		public int PercentDone { get { return _PercentDone; } }
	}

	#endregion

	/// <summary><para>The NetCode component encodes and decodes data that follows the specifications of MIME (RFC 2045), yEncode, UUEncode, or XXE.</para>
	/// <para>The most frequent use of the encode and decode capabilities of this component is within e-mail messages.  MIME (Multipurpose Internet Mail Extensions) encapsulates any kind of file within an e-mail message as text and presents the data as an attachment for the recipient to save.  Since MIME is not widely used outside of e-mail applications, NetCode was developed to take advantage of this increasingly-popular standard within any application.  NetCode is particularly useful for encoding binary data for safe transmission though 8-bit gateways, which can only distinguish a limited set of character codes.  </para>
	/// <para><b>Usage</b></para>
	/// <para>To encode a file, the name of the file must be set in EncodedFile, and the format must be set in Format.  By assigning the file name to DecodedFile, the source data will also be read from the specified file; otherwise the data must be supplied through DecodedData.  The encoded result can then be retrieved from EncodedData, or saved as another file by assigning the file name to EncodedFile.</para>
	/// <para>The process to decode data is reversed.  To decode a file, the name of the encoded file must be specified in EncodedFile, as well as the destination file in FileName.  Alternatively, the encoded data can be set in EncodedData, and decoded data will be set in DecodedData after decoding finishes.  In any case, corresponding Format properties must be set before Decode is called.</para>
	/// </summary>
	[DefaultEvent("OnProgress")]
	[LicenseProvider(typeof(NetCodeExtraValues))]
	public class NetCode : System.ComponentModel.Component, CertificateTools.IProgressErrorListener {
	private static readonly object licenseManagerLock = new object();
		private CertificateTools.AuthBuffer obj;
		private object syncObj;

		private string rtk;
		private bool rtk_pass;
		private static object httpCtx = null;

		private System.ComponentModel.License lob;

		private SynchronizationContext invoker;

		/// <summary>
		/// Any exception while looking up the context counts as no context, which sends the
		/// constructor to the plain LicenseManager.Validate branch.
		/// </summary>
		static object GetHttpContext() {
      		try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}			
		}

		static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		///   Runtime license key.
		/// </summary>
		   [Category("NetCode")]
		   [Description("Runtime license key (derived automatically from the development license).")]
		   [DefaultValue("")]
		   [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		   [Browsable(false)]
		   public string RuntimeLicense {
		   // A cached non-empty key is returned first; otherwise a key is derived and cached. Any
		   // failure while deriving is swallowed, and the getter returns "" rather than null.
		   get {
			   if (rtk != null && rtk.Length > 0)
				   return rtk;
			   try {
				   int ret_code = 0;
				   rtk = LicenseHelper.GetRuntimeKey(14, typeof(NetCode), ref ret_code);
			   }
			   catch (Exception) {
			   }

			   return rtk == null? "" : rtk;
		   }
		   set {
			   // A null or empty value leaves the current key unchanged. "-" is first stored and
			   // then cleared to null, so the next get derives a key again.
			   if (value != null && value.Length > 0) {
				   rtk = value;
			   }
			   if (value == "-")
				   rtk = null;
		   }
	}
	/// <summary>
		///   Parameterless constructor.
		/// </summary>
		public NetCode() : this(null, null)
		{}
		
		/// <summary>
		///   Runtime key to access other component constructors.
		/// </summary>
		public NetCode(string rtk) : this(null, rtk)
		{}

		/// <summary>
		///   Constructor to accept a Container (for Windows Forms support).
		/// </summary>
		public NetCode(IContainer container)
		  : this(container, null)
		{}

		/// <summary>
		///   Constructor to accept a Container (for Windows Forms support) and runtime key.
		/// </summary>
		public NetCode(IContainer container, string rtk)
		{
			//Required for Windows.Forms Class Composition Designer support
			if (container != null)
				container.Add(this);

			// These defaults match the DefaultValue attributes on the properties (Mode "0755",
			// Overwrite false, ProgressStep 1). A NativeException is swallowed, which leaves the
			// remaining defaults unset. If the AuthBuffer constructor itself throws, obj stays
			// null.
			try {
				syncObj = new object();
				obj = new CertificateTools.AuthBuffer(this, syncObj);
				obj.SetProductName("IPWorks");
				obj.SetBuildNumber("9785");
				obj.SetDecodedFile("");
				obj.SetEncodedFile("");
				obj.SetFileName("");
				obj.SetFormat((int)0);
				obj.SetMode("0755");
				obj.SetOverwrite(false);
				obj.SetProgressStep((int)1);
			}
			catch(CertificateTools.NativeException) { }

			// An explicit key bypasses LicenseManager and is checked at once. Any exception from
			// that check propagates out of the constructor.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() !=  null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// CurrentContext is process-wide, so this lock keeps other constructors from
				// validating against the swapped context at the same time. A failed validation in
				// this branch is swallowed and does not stop construction.
				lock(typeof(LicenseManager)) {
					LicenseContext oldContext = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new CertificateTools.RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
				LicenseManager.Validate(typeof(NetCode), this);
					}
					catch (Exception) {
					}
					finally {
						// The context is unlocked before it is restored because LicenseManager
						// refuses to change CurrentContext while it is locked. Reversing these two
						// steps would leave the swapped context in place.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = oldContext;
					}
				}
			}
			else {
				// LicenseManager.Validate throws LicenseException when the provider returns no
				// license. The returned license is kept so MyDispose can release it.
				lob = LicenseManager.Validate(typeof(NetCode), this);
			}
		}

		// IDE Designer
   		[ParenthesizePropertyName(true)]
    	[Description("Information about the component. Click to visit the product web page.")]
    	[Editor("nsoftware.IPWorks.AboutNetCodeTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    	[DefaultValue("IPWorks 2026 - www.nsoftware.example")]
    	public string About {
    		get { return "IPWorks 2026 [Build 9785]"; }
    		// The setter ignores the value; it exists so designers treat About as a property while
    		// the text stays fixed.
    		set {}
    	}

			// MyDispose performs object cleanup.
			private void MyDispose()
			{
				// lob is nulled after disposal so a second Dispose does not release it twice. obj
				// is not nulled, so repeated disposal calls obj.Dispose again.
				if(lob != null) {
					lob.Dispose();
					lob = null;
				}

				if (obj != null) {
					obj.Dispose();
				}
			}

		/// <summary>
		///   Dispose the component.
		/// </summary>
		protected override void Dispose(bool disposing)
		{			
			try {
				// base.Dispose runs even if releasing lob or obj throws.
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		private void RTKCheck() {
			// rtk_pass is set only after CheckRuntimeKey returns. A failing check therefore runs
			// again on the next call, while a passing check runs once per instance.
			if (rtk_pass == false) {
				LicenseHelper.CheckRuntimeKey(14, typeof(NetCode), rtk);
				rtk_pass = true;
			}
		}



		#region Events
		/// <summary>
		///   This event is fired when information is available about errors during data delivery.
		/// </summary>
		[Description("Fired when information is available about errors during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, NetCodeErrorEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				NetCodeErrorEventArgs e = new NetCodeErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					// Events are marshalled through invoker only when called from a thread outside
					// that context. On the context's own thread the handler runs directly, so it
					// does not post to itself and then wait.
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnError, e);
					else
						OnError(this, e);
				} catch (Exception ex) {
					// Only RaiseEventError is used here, because routing this failure through
					// OnError again would re-enter the handler that just threw.
					CertificateTools.NativeException handlerError = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.RaiseEventError(handlerError);
				}
			}
		}

			/// <summary>
			///   This event is fired every time PercentDone is read.
			/// </summary>
		[Description("This event occurs when PercentDone of the input is read.")]
		public event OnProgressHandler OnProgress;
		public delegate void OnProgressHandler(object sender, NetCodeProgressEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(int percentDone) {
			if (OnProgress != null) {
				NetCodeProgressEventArgs e = new NetCodeProgressEventArgs();
				e.Charset = obj.GetCharset();
				e._PercentDone = percentDone;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnProgress, e);
					else
						OnProgress(this, e);
				} catch (Exception ex) {
					// The Error event is raised here directly, bypassing invoker, and its args
					// keep the default charset. FireError does not do this, since there the
					// failing handler is the Error handler itself.
					CertificateTools.NativeException handlerError = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
					ReportEventError(handlerError);
					obj.RaiseEventError(handlerError);
				}
			}
		}
		/// <summary>
		/// OnError is called directly and without a catch. An exception from that handler
		/// propagates out of FireProgress's catch block before obj.RaiseEventError is reached.
		/// </summary>
		private void ReportEventError(CertificateTools.NativeException ce) {
			if (OnError != null) {
				NetCodeErrorEventArgs e = new NetCodeErrorEventArgs();
				e._ErrorCode = ce.GetErrorCode();
				e._Description = ce.GetDescription();
				OnError(this, e);
			}
		}


		/// <summary>
		///   Event synchronization through a context is not supported on this platform;
		///   reading or setting this property throws an exception.
		/// </summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public SynchronizationContext InvokeThrough {
			// Both accessors throw, so invoker cannot be set through this property.
			get { throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "NetCode"); }
			set {  throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "NetCode"); }
		}

		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock(syncObj) {
				bool finished = false;
				System.Exception handlerError = null;
				// The finally block sets finished even when the handler throws, so the wait loop
				// below still ends. Such an exception is kept and
				// rethrown on this thread.
				invoker.Post( (objectState) => { try { onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs}); } catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally { finished = true; } }, null);
				// The calling thread blocks here, polling every 10 ms, until the posted handler
				// has run.
				while (!finished) {
					CertificateTools.ThreadWaiter.Wait(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}
		#endregion

		#region Properties
		/// <summary>
		///   Provides access to the underlying object this component uses to implement
		///   its functionality.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}

		/// <summary>
		///   This property includes the decoded data.
		/// </summary>
		[Browsable(false)]
		[Category("NetCode")]
		[Description("This property includes the decoded data.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] DecodedDataB {
			get {
				try {
					return obj.GetDecodedData();
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "NetCode");
				}
			}

			set {				
				try {
					// A copy is stored, so later changes to the caller's array do not alter the
					// component's data. Null is passed through as null.
					obj.SetDecodedData((byte[])(value == null ? (byte[])null : ((byte[])value.Clone())));
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "NetCode");
				}
			}
		}


		/// <summary>
		///   This property includes the decoded data.
		/// </summary>
		[Category("NetCode")]
		[Description("This property includes the decoded data.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string DecodedData {
			get {
				try {
					// Text is converted to and from bytes with the charset reported by obj.
					// Setting DecodedData and then reading DecodedDataB gives the string's bytes
					// in that charset.
					return EncodingHelper.ToText(obj.GetDecodedData(), obj.GetCharset());
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "NetCode");
				}
			}

			set {				
				try {
					obj.SetDecodedData(EncodingHelper.ToBytes(value, obj.GetCharset()));
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "NetCode");
				}
			}
		}

		public void SetDecodedData(byte[] value, int offset, int length)
		{					
			try {
				// Only the bytes from offset up to offset plus length are copied into the
				// component. Like the property setters, this makes no runtime key check.
				obj.SetDecodedData(CertificateTools.StringUtil.CopyRange(value, offset, length));
			}
			catch(CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "NetCode");
			}
		}



		/// <summary>
		///   This property includes the filename of the decoded data.
		/// </summary>
		[Category("NetCode")]
		[Description("This property includes the filename of the decoded data.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string DecodedFile {
			get {
				try {
					return obj.GetDecodedFile();
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "NetCode");
				}
			}

			set {				
				try {
					obj.SetDecodedFile(value);
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "NetCode");
				}
			}
		}


		/// <summary>
		///   This property includes the encoded data.
		/// </summary>
		[Browsable(false)]
		[Category("NetCode")]
		[Description("This property includes the encoded data.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] EncodedDataB {
			get {
				try {
					return obj.GetEncodedData();
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "NetCode");
				}
			}

			set {				
				try {
					obj.SetEncodedData((byte[])(value == null ? (byte[])null : ((byte[])value.Clone())));
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "NetCode");
				}
			}
		}


		/// <summary>
		///   This property includes the encoded data.
		/// </summary>
		[Category("NetCode")]
		[Description("This property includes the encoded data.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string EncodedData {
			get {
				try {
					return EncodingHelper.ToText(obj.GetEncodedData(), obj.GetCharset());
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "NetCode");
				}
			}

			set {				
				try {
					obj.SetEncodedData(EncodingHelper.ToBytes(value, obj.GetCharset()));
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "NetCode");
				}
			}
		}

		public void SetEncodedData(byte[] value, int offset, int length)
		{					
			try {
				obj.SetEncodedData(CertificateTools.StringUtil.CopyRange(value, offset, length));
			}
			catch(CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "NetCode");
			}
		}



		/// <summary>
		///   This property includes the filename of the encoded data.
		/// </summary>
		[Category("NetCode")]
		[Description("This property includes the filename of the encoded data.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string EncodedFile {
			get {
				try {
					return obj.GetEncodedFile();
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "NetCode");
				}
			}

			set {				
				try {
					obj.SetEncodedFile(value);
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "NetCode");
				}
			}
		}


		/// <summary>
		///   This property shows the number of encoded files the component has read from or written into.
		/// </summary>
		[Category("NetCode")]
		[Description("This property shows the number of encoded files the component has read from or written into.")]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(true)]
		public int FileCnt {
			get {
				try {
					return obj.GetFileCount();
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "NetCode");
				}
			}
		}

		/// <summary>
		///   This property includes the destination filename for the encoded data.
		/// </summary>
		[Category("NetCode")]
		[Description("This property includes the destination filename for the encoded data.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string FileName {
			get {
				try {
					return obj.GetFileName();
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "NetCode");
				}
			}

			set {				
				try {
					obj.SetFileName(value);
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "NetCode");
				}
			}
		}


		/// <summary>
		///   This property includes the type of encoding to be used.
		/// </summary>
		[Category("NetCode")]
		[Description("This property includes the type of encoding to be used.")]
		[DefaultValue(NetCodeFormats.fmtUUEncode)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public NetCodeFormats Format {
			get {
				try {
					return (NetCodeFormats) (obj.GetFormat());
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "NetCode");
				}
			}

			set {				
				try {
					obj.SetFormat( (int) value);
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "NetCode");
				}
			}
		}


		/// <summary>
		///   This property includes the UNIX-style filemode when uuencoding and uudecoding.
		/// </summary>
		[Category("NetCode")]
		[Description("This property includes the UNIX-style filemode when uuencoding and uudecoding.")]
		[DefaultValue("0755")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string Mode {
			get {
				try {
					return obj.GetMode();
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "NetCode");
				}
			}

			set {				
				try {
					obj.SetMode(value);
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "NetCode");
				}
			}
		}


		/// <summary>
		///   This property controls whether created file(s) should overwrite already existing file(s).
		/// </summary>
		[Category("NetCode")]
		[Description("This property controls whether created file(s) should overwrite already existing file(s).")]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public bool Overwrite {
			get {
				try {
					return obj.GetOverwrite();
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "NetCode");
				}
			}

			set {				
				try {
					obj.SetOverwrite(value);
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "NetCode");
				}
			}
		}


		/// <summary>
		///   This property controls the granularity at which the Progress event is fired. Values are 0-100.
		/// </summary>
		[Category("NetCode")]
		[Description("This property controls the granularity at which the Progress event is fired. Values are 0-100.")]
		[DefaultValue(1)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public int ProgressStep {
			get {
				try {
					return obj.GetProgressStep();
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "NetCode");
				}
			}

			set {				
				try {
					obj.SetProgressStep(value);
				}
				catch(CertificateTools.NativeException ex) {
					throw new IPWorksException(ex, "NetCode");
				}
			}
		}
		#endregion


		#region Methods
		/// <summary>
		///   Set or retrieve a configuration setting.
		/// </summary>
		public string Config(string configurationString)
		{
			// These keys are answered before RTKCheck, so they need no runtime key check. A null
			// configurationString passes these equality tests and then throws
			// NullReferenceException at the StartsWith call below.
			if(configurationString == "NodeID")
				return NodeIdProvider.GetNodeId();
			if(configurationString == "BuildInfo")
				return "26.0.9785";
			if(configurationString == "MajorVersion")
				return "26";
			if (configurationString == "LicenseInfo")
				return LicenseHelper.GetLicenseInfo(14, typeof(NetCode), rtk, "");
			if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.OrdinalIgnoreCase))
			{
				// Everything after the prefix is passed on, and the prefix match ignores case. For
				// example, "setEditionAndPlat=X" passes "X".
				LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
				return "";
			}
			// This needs an '=' after the first character, and leading whitespace is ignored. The
			// string still goes on to obj.Config afterwards.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.OrdinalIgnoreCase) && configurationString.IndexOf('=') > 0)
				LicenseHelper.EnableFips(rtk);
			RTKCheck();
			try {
				return obj.Config(configurationString);
			}
			catch(CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "NetCode");
			}
		}



		/// <summary>
		///   Decodes an encoded file.
		/// </summary>
		public void Decode()
		{
			RTKCheck();
			try {
				obj.Decode();
			}
			catch(CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "NetCode");
			}
		}

		/// <summary>
		///   Encodes a file.
		/// </summary>
		public void Encode()
		{
			RTKCheck();
			try {
				obj.Encode();
			}
			catch(CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "NetCode");
			}
		}

		/// <summary>
		///   Resets the component.
		/// </summary>
		public void Reset()
		{
			RTKCheck();
			try {
				obj.Reset();
			}
			catch(CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "NetCode");
			}
		}

		/// <summary>
		///   Clears saved data including DecodedData, EncodedData and FileCnt.
		/// </summary>
		public void ResetData()
		{
			RTKCheck();
			try {
				obj.ResetData();
			}
			catch(CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "NetCode");
			}
		}

		/// <summary>
		///   Sets an external input source for the component.
		/// </summary>
		/// <param name="inputStream">Stream from which the component will read input data.</param>
		public void SetInputStream(System.IO.Stream inputStream)
		{
			RTKCheck();
			try {
				obj.SetInputStream(ByteStream.FromStream(inputStream));
			}
			catch(CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "NetCode");
			}

		}


		/// <summary>
		///    Set an external output target for the component.
		/// </summary>
		/// <param name="outputStream">Stream in which the component will write decoded or encoded output data.</param>
		public void SetOutputStream(System.IO.Stream outputStream)
		{
			RTKCheck();
			try {
				obj.SetOutputStream(ByteStream.FromStream(outputStream));
			}
			catch(CertificateTools.NativeException ex) {
				throw new IPWorksException(ex, "NetCode");
			}
		}


		#endregion

	}

	class NetCodeExtraValues : LicenseProvider {
		public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			CertificateTools.ComponentLicense retval_extra = null;	
			if (context == null) {
					return null;
			}	
			// At design time a key saved in the context is used directly and also copied into the
			// instance's RuntimeLicense. The cast requires instance to be a NetCode.
			if (context.UsageMode == LicenseUsageMode.Designtime) {
					string key_androth = null;
					// try/catch needed for .NET Standard (SaveLicenseKey functionality not supported)
					try {
						// This returns null when no key is saved. Exceptions from contexts that do
						// not support saved keys are ignored.
						key_androth = context.GetSavedLicenseKey(type, null);
					} catch (Exception) {
					}
					if (key_androth != null) {
						// The key is stored with a trailing NUL byte, encoded with
						// Encoding.Default, which is UTF-8 on .NET 6.
						retval_extra = new CertificateTools.ComponentLicense(System.Text.Encoding.Default.GetBytes(key_androth + '\0'));
						((NetCode)instance).RuntimeLicense = key_androth;    
					}
					if (retval_extra != null) {
						return retval_extra; // have key from context, use it
					}
			}	
			
			// no key in context, have instance validate itself using cached key
			if (retval_extra == null) {
					string key_verify = null;
					int ret_verify = 0;
					try {
						key_verify = CertificateTools.LicenseHelper.GetRuntimeKey(14, type, ref ret_verify);
					} catch (Exception) {
					}
					if (key_verify != null) {
						// try/catch needed for .NET Standard (SaveLicenseKey functionality not supported)
						try {
							context.SetSavedLicenseKey(type, key_verify);
						} catch (Exception) {
						}
					}	
			}
			
			// A non-null license is always returned here, so LicenseManager.Validate does not
			// throw for this provider. Only a null context yields null, which makes Validate throw
			// LicenseException.
			return new CertificateTools.ComponentLicense(null); // no extra license info available
	}
	}

	public class OAuthConnectedEventArgs : EventArgs {
		
		internal string Charset;

		internal int _StatusCode;
		public int StatusCode { get { return _StatusCode; } }

		internal string _Description;
		public string Description { get { return _Description; } }

	}

	public class OAuthConnectionStatusEventArgs : EventArgs {
		
		internal string Charset;

		internal string _ConnectionEvent;
		public string ConnectionEvent { get { return _ConnectionEvent; } }

		internal int _StatusCode;
		public int StatusCode { get { return _StatusCode; } }

		internal string _Description;
		public string Description { get { return _Description; } }

	}

	public class OAuthDisconnectedEventArgs : EventArgs {
		
		internal string Charset;

		internal int _StatusCode;
		public int StatusCode { get { return _StatusCode; } }

		internal string _Description;
		public string Description { get { return _Description; } }

	}

	public class OAuthEndTransferEventArgs : EventArgs {
		
		internal string Charset;

		internal int _Direction;
		public int Direction { get { return _Direction; } }


	}

	public class OAuthErrorEventArgs : EventArgs {
		
		internal string Charset;

		internal int _ErrorCode;
		public int ErrorCode { get { return _ErrorCode; } }

		internal string _Description;
		public string Description { get { return _Description; } }

	}

	public class OAuthHeaderEventArgs : EventArgs {
		
		internal string Charset;

		internal string _Field;
		public string Field { get { return _Field; } }

		internal string _Value;
		public string Value { get { return _Value; } }

	}

	public class OAuthLaunchBrowserEventArgs : EventArgs {
		
		internal string Charset;

		internal string _URL;
		/// <summary>
		/// URL and Command are writable so a handler can change what is used after the event
		/// returns.
		/// </summary>
		public string URL {
			get { return _URL; }
			set { _URL = value; }
		}

		internal string _Command;
		public string Command {
			get { return _Command; }
			set { _Command = value; }
		}

	}

	public class OAuthLogEventArgs : EventArgs {
		
		internal string Charset;

		internal int _LogLevel;
		public int LogLevel { get { return _LogLevel; } }

		internal string _Message;
		public string Message { get { return _Message; } }

		internal string _LogType;
		public string LogType { get { return _LogType; } }

	}

	public class OAuthRedirectEventArgs : EventArgs {
		
		internal string Charset;

		internal string _Location;
		public string Location { get { return _Location; } }

		internal bool _Accept;
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}

	}

	public class OAuthReturnURLEventArgs : EventArgs {
		
		internal string Charset;

		internal string _URLPath;
		public string URLPath { get { return _URLPath; } }

		internal string _QueryString;
		public string QueryString { get { return _QueryString; } }

		internal string _ResponseHeaders;
		public string ResponseHeaders {
			get { return _ResponseHeaders; }
			set { _ResponseHeaders = value; }
		}

		internal string _ResponseBody;
		public string ResponseBody {
			get { return _ResponseBody; }
			set { _ResponseBody = value; }
		}

	}

	public class OAuthSetCookieEventArgs : EventArgs {
		
		internal string Charset;

		internal string _Name;
		public string Name { get { return _Name; } }

		internal string _Value;
		public string Value { get { return _Value; } }

		internal string _Expires;
		public string Expires { get { return _Expires; } }

		internal string _Domain;
		public string Domain { get { return _Domain; } }

		internal string _Path;
		public string Path { get { return _Path; } }

		internal bool _Secure;
		public bool Secure { get { return _Secure; } }

	}

	public class OAuthSSLServerAuthenticationEventArgs : EventArgs {

		internal string Charset;

		internal byte[] _CertEncodedB;
		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		/// <summary>
		/// CertEncodedB is decoded with Charset, which stays null unless it is set when the args
		/// are built.
		/// </summary>
		public string CertEncoded { get { return EncodingHelper.ToText(CertEncodedB, Charset); } }

		internal string _CertSubject;
		public string CertSubject { get { return _CertSubject; } }

		internal string _CertIssuer;
		public string CertIssuer { get { return _CertIssuer; } }

		internal string _Status;
		public string Status { get { return _Status; } }

		/// <summary>
		/// Accept is writable so a handler can pass its decision back to the code that raised the
		/// event.
		/// </summary>
		internal bool _Accept;
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}

	}

	public class OAuthSSLStatusEventArgs : EventArgs {
		
		internal string Charset;

		internal string _Message;
		public string Message { get { return _Message; } }

	}

	public class OAuthStartTransferEventArgs : EventArgs {
		
		internal string Charset;

		internal int _Direction;
		public int Direction { get { return _Direction; } }


	}

	public class OAuthStatusEventArgs : EventArgs {
		
		internal string Charset;

		internal string _HTTPVersion;
		public string HTTPVersion { get { return _HTTPVersion; } }

		internal int _StatusCode;
		public int StatusCode { get { return _StatusCode; } }

		internal string _Description;
		public string Description { get { return _Description; } }

	}

	public class OAuthTransferEventArgs : EventArgs {
		
		internal string Charset;

		internal int _Direction;
		public int Direction { get { return _Direction; } }

		internal long _BytesTransferred;
		public long BytesTransferred { get { return _BytesTransferred; } }

		internal int _PercentDone;
		public int PercentDone { get { return _PercentDone; } }

		internal byte[] _TextB;
		public byte[] TextB { get { return _TextB; } }
		public string Text { get { return EncodingHelper.ToText(TextB, Charset); } }

	}
}
