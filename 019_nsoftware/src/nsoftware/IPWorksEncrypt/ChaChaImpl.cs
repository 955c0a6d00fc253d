using XmlEncryption;
#if WindowsCE
using ItemList = System.Collections.CollectionBase;
#else
using ItemList = System.Collections.Generic.List<object>;
#endif
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.IO;
using System.Threading;
using System.Text;
using nsoftware.IPWorksEncrypt;


namespace nsoftware.IPWorksEncrypt {
	#region ChaChaExtraValues
	/// <summary>
	/// Provides design-time licensing.  It is responsible for ensuring that the end-user
	///  has purchased the appropriate license.
	/// </summary>
	sealed class ChaChaExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, 
			object instance, bool allowExceptions) {
			License license = null;
			if (context == null) {
				return null;
			}
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				String key = null;
				try	{
					key = (String)context.GetSavedLicenseKey(type, null);
				}
				catch (Exception) {}
				if (key != null) {
					license = new XmlEncryption.EmbeddedLicense(System.Text.Encoding.Default.GetBytes(key + '\0'));
					ChaCha control = (ChaCha)instance;
					control.RuntimeLicense = key;
				}
				if (license != null) {
					return license;
				}


			}
			if (license == null) {
				String key = null;
				int pass = 0;
				try	{
					key = XmlEncryption.LicenseHelper.GetLicenseKey(81, type, ref pass);
				}
				catch (Exception) {}
				if (key != null) {
					context.SetSavedLicenseKey(type, key);
				}

			}
			return new XmlEncryption.EmbeddedLicense(null);
		}
	}

	#endregion


	/// <summary>
	/// The ChaCha component implements the ChaCha20 stream cipher.
	/// </summary>
	[LicenseProviderAttribute(typeof(ChaChaExtraValues))]
	[DefaultEvent("OnProgress")]
	

	public class ChaCha : Component, XmlEncryption.IKeyEvents, XmlEncryption.IChaChaEventSink {
    private static readonly object licenseManagerLock = new object();

		XmlEncryption.ChaChaEngine obj;					// The wrapper object.
		object syncObj;						// A value enabling synchronization with the message queue.

		// **  Code for properties.

		#region Runtime License

		private string rtk;
    private static object httpCtx = null;
		private static object GetHttpContext() {
     try {
       return httpCtx ?? GetHttpContextBase();
     } catch { 
       return null;
     }
    }

		private static object GetHttpContextBase() {
			return null;
		}

		License lob = null;
		public ChaCha() : this(null, null) {}

		public ChaCha(string rtk) : this(null, rtk) {}

		public ChaCha(IContainer container) : this(container, null) {}
		private bool rtk_pass = false;

		public ChaCha(IContainer container, string rtk) {
			if (container != null) container.Add(this);
			try {
				syncObj = new object();
				obj = new XmlEncryption.ChaChaEngine(this, syncObj);
				obj.SetProductName("IPWorksEncrypt");
				obj.SetBuildNumber("9149");
				obj.SetAdditionalAuthData(new byte[0]);
				obj.SetAuthTag(new byte[0]);
				obj.SetInputFile("");
				obj.SetInputMessage(new byte[0]);
				obj.SetIV(new byte[0]);
				obj.SetKey(new byte[0]);
				obj.SetKeyPassword("");
				obj.SetOutputFile("");
				obj.SetOverwrite(false);
				obj.SetUseAEAD(false);
				obj.SetUseHex(false);
			}
			catch(XmlEncryption.EngineException) { }

			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				lock (typeof(LicenseManager)) {
					LicenseContext previousCtx = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new XmlEncryption.RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(ChaCha), this);
					}
					catch (Exception) {
					} finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = previousCtx;
					}

				}
			}
			else {
				lob = LicenseManager.Validate(typeof(ChaCha), this);
			}
		}
		#endregion

		[Browsable(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks Encrypt 2024 - www.vendor.example")]
		[Editor(typeof(AboutChachaTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[ParenthesizePropertyName(true)]
		public string About {
		get { return "IPWorks Encrypt 2024 [Build 9149]"; }
		set { }
		}

		

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("ChaCha")]
		[DefaultValue("")]
    public string RuntimeLicense { 
      get { 
        if (rtk != null && rtk.Length > 0) {
          return rtk;
        }
        else {
          try {
            int p = 0;
            rtk = XmlEncryption.LicenseHelper.GetLicenseKey(81, typeof(ChaCha), ref p);
          }
          catch (System.Exception) { }
          return rtk == null ? "" : rtk;
        }
      } 
      set { 
        if (value != null && value.Length > 0) {
          rtk = value;
        }
        if (value == "-") rtk = null;
      } 
    }

    private void RTKCheck() {
      if (!rtk_pass) {
        XmlEncryption.LicenseHelper.ValidateRuntimeLicense(81, typeof(ChaCha), rtk);
        rtk_pass = true;
      }
    }

		private void MyDispose() {
			if (this.lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		// **  Code for events.


		#region Events

		public delegate void OnErrorHandler(object sender, ChaChaErrorEventArgs e);

		public delegate void OnProgressHandler(object sender, ChaChaProgressEventArgs e);

		/// <summary>
		/// Fired when information is available about errors during data delivery.
		/// </summary>
		/// <remarks>
		/// The EventArgs object has the following properties:
		/// 
		/// Description is a text description of the error.
		/// 
		/// ErrorCode contains an error code.
		/// </remarks>
		[Description("Fired when information is available about errors during data delivery.")]
		public event ChaCha.OnErrorHandler OnError;

		// **  Method that fires the event.
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				ChaChaErrorEventArgs eventArgs = new ChaChaErrorEventArgs();
				
				eventArgs.Charset = this.obj.GetCharset();

				eventArgs._ErrorCode = errorCode;
				eventArgs._Description = description;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						 InvokeEvent(OnError, eventArgs);
					} else OnError(this, eventArgs);
				}
				catch (Exception e) {
					XmlEncryption.EngineException ce = new XmlEncryption.EngineException(e, -1, "An unhandled error occurred in the Error event handler: " + e.Message);
					this.obj.ReportError(ce);
				}
			}
		}

		/// <summary>
		/// Fired as progress is made.
		/// </summary>
		[Description("Fired as progress is made.")]
		public event ChaCha.OnProgressHandler OnProgress;

		// **  Method that fires the event.
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(long bytesProcessed, int percentProcessed) {
			if (OnProgress != null) {
				ChaChaProgressEventArgs eventArgs = new ChaChaProgressEventArgs();
				
				eventArgs.Charset = this.obj.GetCharset();

				eventArgs._BytesProcessed = bytesProcessed;
				eventArgs._PercentProcessed = percentProcessed;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						 InvokeEvent(OnProgress, eventArgs);
					} else OnProgress(this, eventArgs);
				}
				catch (Exception e) {
					XmlEncryption.EngineException ce = new XmlEncryption.EngineException(e, -1, "An unhandled error occurred in the Progress event handler: " + e.Message);
					ReportEventError(ce);
					this.obj.ReportError(ce);
				}
			}
		}

		private void ReportEventError(XmlEncryption.EngineException ce) {
			if(OnError != null) {
				ChaChaErrorEventArgs eventArgs = new ChaChaErrorEventArgs();
				eventArgs._ErrorCode = ce.GetCode();
				eventArgs._Description = ce.GetDescription();
				OnError(this, eventArgs);
			}
		}
		#endregion

		// ***  Code for properties of PropertyName type.



		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}
		private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
			lock (syncObj) {
				bool finished = false;
				Exception handlerError = null;
				invoker.Post((object obj) => {
					try {
						onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
					}
					catch (Exception ex) { handlerError = ex.InnerException ?? ex; }
					finally { finished = true; }
				}, null);
				while (!finished) {
					XmlEncryption.ThreadWaiter.Wait(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}
		SynchronizationContext invoker;

		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}

		/// <summary>
		/// Additional Authentication Data (AAD) used when UseAEAD is True.
		/// </summary>
		/// <remarks>
		/// Use this setting to pass additional authentication data to be included in the AEAD computation.
		/// </remarks>
		[Description("Additional Authentication Data (AAD) used when UseAEAD is True.")]
		[Category("ChaCha")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] AdditionalAuthDataB {
			get {
				try {
					return obj.GetAdditionalAuthData();
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
			set {
				try {
					obj.SetAdditionalAuthData(value != null ? (byte[])value.Clone() : null);
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
		}

		/// <summary>
		/// Additional Authentication Data (AAD) used when UseAEAD is True.
		/// </summary>
		/// <remarks>
		/// Use this setting to pass additional authentication data to be included in the AEAD computation.
		/// </remarks>
		[Description("Additional Authentication Data (AAD) used when UseAEAD is True.")]
		[Category("ChaCha")]
		[Browsable(true)]
		[DefaultValue("")]
		public string AdditionalAuthData {
			get {
				try {
					return XmlEncryption.StringCodec.Decode(obj.GetAdditionalAuthData(), obj.GetCharset());
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
			set {
				try {
					obj.SetAdditionalAuthData(XmlEncryption.StringCodec.Encode(value, obj.GetCharset()));
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
		}
		public void SetAdditionalAuthData(byte[] value, int offset, int length) {
			try {
				obj.SetAdditionalAuthData(XmlEncryption.ByteArrayHelper.Slice(value, offset, length));
			}
			catch(XmlEncryption.EngineException e) {
				throw new IPWorksEncryptException(e, "ChaCha");
			}
		}

		/// <summary>
		/// The authentication tag used when UseAEAD is set to True.
		/// </summary>
		/// <remarks>
		/// When using AEAD, the authentication tag will be computed during encryption and must be set when decrypting.
		/// </remarks>
		[Description("The authentication tag used when UseAEAD is set to True.")]
		[Category("ChaCha")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] AuthTagB {
			get {
				try {
					return obj.GetAuthTag();
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
			set {
				try {
					obj.SetAuthTag(value != null ? (byte[])value.Clone() : null);
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
		}

		/// <summary>
		/// The authentication tag used when UseAEAD is set to True.
		/// </summary>
		/// <remarks>
		/// When using AEAD, the authentication tag will be computed during encryption and must be set when decrypting.
		/// </remarks>
		[Description("The authentication tag used when UseAEAD is set to True.")]
		[Category("ChaCha")]
		[Browsable(true)]
		[DefaultValue("")]
		public string AuthTag {
			get {
				try {
					return XmlEncryption.StringCodec.Decode(obj.GetAuthTag(), obj.GetCharset());
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
			set {
				try {
					obj.SetAuthTag(XmlEncryption.StringCodec.Encode(value, obj.GetCharset()));
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
		}
		public void SetAuthTag(byte[] value, int offset, int length) {
			try {
				obj.SetAuthTag(XmlEncryption.ByteArrayHelper.Slice(value, offset, length));
			}
			catch(XmlEncryption.EngineException e) {
				throw new IPWorksEncryptException(e, "ChaCha");
			}
		}

		/// <summary>
		/// The file to process.
		/// </summary>
		/// <remarks>
		/// Use this setting to specify the path to the input file.
		/// The input file will be processed when either the Encrypt or Decrypt methods are called.
		/// </remarks>
		[Description("The file to process.")]
		[Category("ChaCha")]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string InputFile {
			get {
				try {
					return obj.GetInputFile();
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
			set {
				try {
					obj.SetInputFile(value);
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
		}

		/// <summary>
		/// The message to process.
		/// </summary>
		/// <remarks>
		/// Use this setting to specify the message to process.
		/// </remarks>
		[Description("The message to process.")]
		[Category("ChaCha")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] InputMessageB {
			get {
				try {
					return obj.GetInputMessage();
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
			set {
				try {
					obj.SetInputMessage(value != null ? (byte[])value.Clone() : null);
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
		}

		/// <summary>
		/// The message to process.
		/// </summary>
		/// <remarks>
		/// Use this setting to specify the message to process.
		/// </remarks>
		[Description("The message to process.")]
		[Category("ChaCha")]
		[Browsable(true)]
		[DefaultValue("")]
		public string InputMessage {
			get {
				try {
					return XmlEncryption.StringCodec.Decode(obj.GetInputMessage(), obj.GetCharset());
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
			set {
				try {
					obj.SetInputMessage(XmlEncryption.StringCodec.Encode(value, obj.GetCharset()));
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
		}
		public void SetInputMessage(byte[] value, int offset, int length) {
			try {
				obj.SetInputMessage(XmlEncryption.ByteArrayHelper.Slice(value, offset, length));
			}
			catch(XmlEncryption.EngineException e) {
				throw new IPWorksEncryptException(e, "ChaCha");
			}
		}

		/// <summary>
		/// The initialization vector (IV).
		/// </summary>
		[Description("The initialization vector (IV).")]
		[Category("ChaCha")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] IVB {
			get {
				try {
					return obj.GetIV();
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
			set {
				try {
					obj.SetIV(value != null ? (byte[])value.Clone() : null);
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
		}

		/// <summary>
		/// The initialization vector (IV).
		/// </summary>
		[Description("The initialization vector (IV).")]
		[Category("ChaCha")]
		[Browsable(true)]
		[DefaultValue("")]
		public string IV {
			get {
				try {
					return XmlEncryption.StringCodec.Decode(obj.GetIV(), obj.GetCharset());
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
			set {
				try {
					obj.SetIV(XmlEncryption.StringCodec.Encode(value, obj.GetCharset()));
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
		}
		public void SetIV(byte[] value, int offset, int length) {
			try {
				obj.SetIV(XmlEncryption.ByteArrayHelper.Slice(value, offset, length));
			}
			catch(XmlEncryption.EngineException e) {
				throw new IPWorksEncryptException(e, "ChaCha");
			}
		}

		/// <summary>
		/// The secret key for the symmetric algorithm.
		/// </summary>
		[Description("The secret key for the symmetric algorithm.")]
		[Category("ChaCha")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] KeyB {
			get {
				try {
					return obj.GetKey();
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
			set {
				try {
					obj.SetKey(value != null ? (byte[])value.Clone() : null);
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
		}

		/// <summary>
		/// The secret key for the symmetric algorithm.
		/// </summary>
		[Description("The secret key for the symmetric algorithm.")]
		[Category("ChaCha")]
		[Browsable(true)]
		[DefaultValue("")]
		public string Key {
			get {
				try {
					return XmlEncryption.StringCodec.Decode(obj.GetKey(), obj.GetCharset());
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
			set {
				try {
					obj.SetKey(XmlEncryption.StringCodec.Encode(value, obj.GetCharset()));
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
		}
		public void SetKey(byte[] value, int offset, int length) {
			try {
				obj.SetKey(XmlEncryption.ByteArrayHelper.Slice(value, offset, length));
			}
			catch(XmlEncryption.EngineException e) {
				throw new IPWorksEncryptException(e, "ChaCha");
			}
		}

		/// <summary>
		/// A password to generate the Key and IV .
		/// </summary>
		[Description("A password to generate the Key and IV .")]
		[Category("ChaCha")]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string KeyPassword {
			get {
				try {
					return obj.GetKeyPassword();
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
			set {
				try {
					obj.SetKeyPassword(value);
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
		}

		/// <summary>
		/// The output file when encrypting or decrypting.
		/// </summary>
		/// <remarks>
		/// Use this setting to specify the path to the output file.
		/// </remarks>
		[Description("The output file when encrypting or decrypting.")]
		[Category("ChaCha")]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string OutputFile {
			get {
				try {
					return obj.GetOutputFile();
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
			set {
				try {
					obj.SetOutputFile(value);
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
		}

		/// <summary>
		/// The output message after processing.
		/// </summary>
		/// <remarks>
		/// This property contains the output message after processing.
		/// </remarks>
		[Description("The output message after processing.")]
		[Category("ChaCha")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] OutputMessageB {
			get {
				try {
					return obj.GetOutputMessage();
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
		}

		/// <summary>
		/// The output message after processing.
		/// </summary>
		/// <remarks>
		/// This property contains the output message after processing.
		/// </remarks>
		[Description("The output message after processing.")]
		[Category("ChaCha")]
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OutputMessage {
			get {
				try {
					return XmlEncryption.StringCodec.Decode(obj.GetOutputMessage(), obj.GetCharset());
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
		}

		/// <summary>
		/// Indicates whether or not the component should overwrite files.
		/// </summary>
		[Description("Indicates whether or not the component should overwrite files.")]
		[Category("ChaCha")]
		[Browsable(true)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool Overwrite {
			get {
				try {
					return obj.GetOverwrite();
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
			set {
				try {
					obj.SetOverwrite(value);
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
		}

		/// <summary>
		/// Whether to use AEAD (Authenticated Encryption with Additional Data).
		/// </summary>
		[Description("Whether to use AEAD (Authenticated Encryption with Additional Data).")]
		[Category("ChaCha")]
		[Browsable(true)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool UseAEAD {
			get {
				try {
					return obj.GetUseAEAD();
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
			set {
				try {
					obj.SetUseAEAD(value);
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
		}

		/// <summary>
		/// Whether input or output is hex encoded.
		/// </summary>
		[Description("Whether input or output is hex encoded.")]
		[Category("ChaCha")]
		[Browsable(true)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool UseHex {
			get {
				try {
					return obj.GetUseHex();
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
			set {
				try {
					obj.SetUseHex(value);
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "ChaCha");
				}
			}
		}


		// ***  Code for methods.

		/// <summary>
		/// Sets or retrieves a configuration setting.
		/// </summary>

		public string Config(string configurationString) {
      if (configurationString == "NodeID") return XmlEncryption.NodeIdProvider.GetNodeId();
			else if (configurationString == "BuildInfo") return "24.0.9149";
			else if (configurationString == "MajorVersion") return "24";
			else if (configurationString == "LicenseInfo") return XmlEncryption.LicenseHelper.GetLicenseInfo(81, typeof(ChaCha), rtk, "");
      else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
        XmlEncryption.LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
        return "";
      }
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
        XmlEncryption.LicenseHelper.EnableFips(rtk);
      }
      RTKCheck();
			try {
				return this.obj.Config(configurationString);
			}
			catch(XmlEncryption.EngineException e) {
				throw new IPWorksEncryptException(e, "ChaCha");
			}
		}

		/// <summary>
		/// Decrypts an input message or file.
		/// </summary>
		/// <remarks>
		/// This method decrypts an input message or file.
		/// 
		/// To decrypt a block of data in memory, set InputMessageB to the data being decrypted, then call Decrypt. The original data will now be available in OutputMessageB.
		/// 
		/// To decrypt a file, set InputFile to the name of the encrypted file, and OutputFile to the name of the file to hold the original data.
		/// </remarks>

		public void Decrypt() {
      RTKCheck();
			try {
				this.obj.Decrypt();
			}
			catch(XmlEncryption.EngineException e) {
				throw new IPWorksEncryptException(e, "ChaCha");
			}

		}

		/// <summary>
		/// Decrypts a block of bytes in memory.
		/// </summary>
		/// <remarks>
		/// The decrypted data is returned as a byte array.
		/// </remarks>

		public byte[] DecryptBlock(byte[] inputBuffer, bool lastBlock) {
      RTKCheck();
			try {
				byte[] retVal = this.obj.DecryptBlock(inputBuffer, lastBlock);
				return retVal;
			}
			catch(XmlEncryption.EngineException e) {
				throw new IPWorksEncryptException(e, "ChaCha");
			}

		}

		/// <summary>
		/// Encrypts an input message or file.
		/// </summary>
		/// <remarks>
		/// This method encrypts an input message or file.
		/// 
		/// To encrypt a block of data in memory, set InputMessageB to the data to be encrypted, then call Encrypt.
		/// The encrypted data will now be available in OutputMessageB.
		/// 
		/// To encrypt a file, set InputFile to the name of the file being encrypted, and OutputFile to the name of the file to hold the encrypted data.
		/// </remarks>

		public void Encrypt() {
      RTKCheck();
			try {
				this.obj.Encrypt();
			}
			catch(XmlEncryption.EngineException e) {
				throw new IPWorksEncryptException(e, "ChaCha");
			}

		}

		/// <summary>
		/// Encrypts a block of bytes in memory.
		/// </summary>
		/// <remarks>
		/// The encrypted data is returned as a byte array.
		/// </remarks>

		public byte[] EncryptBlock(byte[] inputBuffer, bool lastBlock) {
      RTKCheck();
			try {
				byte[] retVal = this.obj.EncryptBlock(inputBuffer, lastBlock);
				return retVal;
			}
			catch(XmlEncryption.EngineException e) {
				throw new IPWorksEncryptException(e, "ChaCha");
			}
		}

		/// <summary>
		/// Clears all properties to their default values.
		/// </summary>
		/// <remarks>
		/// This method clears all properties to their default values.
		/// </remarks>

		public void Reset() {
      RTKCheck();
			try {
				this.obj.Reset();
			}
			catch(XmlEncryption.EngineException e) {
				throw new IPWorksEncryptException(e, "ChaCha");
			}

		}

		/// <summary>
		/// Set a stream or file to read input from.
		/// </summary>
		/// <remarks>
		/// Use this method to set the input from a stream instead of a file (see <see cref="ChaCha.InputFile">InputFile</see>).
		/// </remarks>

		public void SetInputStream(Stream inputStream) {
      RTKCheck();
			try {
				this.obj.SetInputStream(inputStream == null ? null : new XmlEncryption.StreamAdapter(inputStream));
			}
			catch(XmlEncryption.EngineException e) {
				throw new IPWorksEncryptException(e, "ChaCha");
			}

		}

		/// <summary>
		/// Set a stream or file to write output to.
		/// </summary>
		/// <remarks>
		/// Use this method to set the output to a stream instead of a file (see <see cref="ChaCha.OutputFile">OutputFile</see>).
		/// </remarks>

		public void SetOutputStream(Stream outputStream) {
      RTKCheck();
			try {
				this.obj.SetOutputStream(outputStream == null ? null : new XmlEncryption.StreamAdapter(outputStream));
			}
			catch(XmlEncryption.EngineException e) {
				throw new IPWorksEncryptException(e, "ChaCha");
			}

		}

	}
}
