#pragma warning disable CS1591,CS0169,CS0067,CS0219,CS1574,CS1570,CS0618,CS0675,CS0465,CS0693

using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using XmlEncryption;

namespace nsoftware.IPWorksEncrypt {
	///<summary>
	///  The AESFile component encrypts and decrypts files and messages.
	///</summary>
	///
	///<remarks>
	///  AESFile is used to encrypt and decrypt files, although the component can also encrypt
	///  and decrypt message strings by using the InputMessage and OutputMessage properties, or
	///  streams by using SetInputStream and SetOutputStream. The key is derived from the Password,
	///  and optionally from the Salt and GlobalSalt properties. The Version property selects the
	///  file format version.<br/>
	///</remarks>

	[DefaultEvent("OnProgress"), LicenseProviderAttribute(typeof(AESFileExtraValues))]
	public class AESFile : System.ComponentModel.Component, XmlEncryption.IAuditEvents {

		private XmlEncryption.EncryptionEngine m_AESFile;
		private readonly object m_iSyncObject;
		
		internal string m_rtk;

		private License license = null;

		#region Public Methods

		static Object httpCtx = null;
		private static Object GetHttpContext()
		{
			try { return httpCtx ?? GetHttpContextBase(); } catch { return null; }	
		}
		private static Object GetHttpContextBase()
		{
			return null;
		}

		///<summary>AESFile Component constructor.</summary>
		public AESFile() : this(null, null) {}

		///<summary>AESFile Component constructor.</summary>
		public AESFile(string rtk) : this(null, rtk) {}

		///<summary>AESFile Component constructor.</summary>
		public AESFile(IContainer container) : this(container, null) { }
		/// <summary>
		/// Set after the first successful license check. Later public calls skip the check, so
		/// changing RuntimeLicense afterwards has no effect on this instance.
		/// </summary>
		private bool rtk_pass = false;

		public AESFile(IContainer container, string rtk)
		{
			if (container != null)
				container.Add(this);


			// Every property starts empty, with Overwrite false and Version 1, matching the
			// DefaultValue attributes used by the designer. Engine errors during this setup are
			// ignored so that licensing still runs.
			try { m_iSyncObject = new Object(); m_AESFile = new XmlEncryption.EncryptionEngine(this, m_iSyncObject);
				((XmlEncryption.CharsetProvider)m_AESFile).SetProductName("IPWorksEncrypt");
				m_AESFile.SetBuildNumber("9149");
				m_AESFile.SetGlobalSalt(new byte[] { });
				m_AESFile.SetInputFile("");
				m_AESFile.SetInputMessage(new byte[] { });
				m_AESFile.SetOutputFile("");
				m_AESFile.SetOverwrite(false);
				m_AESFile.SetPassword("");
				m_AESFile.SetSalt(new byte[] { });
				m_AESFile.SetVersion(1);

			} catch (XmlEncryption.EngineException ) { }
		

			// An explicit runtime key is checked immediately. The LicenseManager path is skipped
			// entirely, so no License object is held for disposal.
			if(rtk != null) 
			{
				this.m_rtk = rtk;
				RTKCheck(); //check if rtk is valid
	    	}
			else 
			{
				// In a web context with a runtime usage mode, validation runs under a temporary
				// runtime license context. The lock on the LicenseManager type serialises this
				// swap across instances.
				if (GetHttpContext() != null  && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) //if in ASP.NET then we can't use static variables. Each invocation gets a new instance.
				{
					lock (typeof(LicenseManager))
					{
						LicenseContext licenseCtx = LicenseManager.CurrentContext;
						try
						{
							// The swapped context is locked so no other code can replace it during
							// Validate.
							LicenseManager.CurrentContext = new XmlEncryption.RuntimeLicenseContext();
							LicenseManager.LockContext(licenseManagerLock);
							LicenseManager.Validate(typeof(AESFile), this);
						}
						catch(Exception ) {}
						finally
						{
							LicenseManager.UnlockContext(licenseManagerLock);
							LicenseManager.CurrentContext = licenseCtx;
						}
					}
				}
				else
					license = LicenseManager.Validate(typeof(AESFile), this);
			}
		}

		///<summary>This will reset all the properties to default values.</summary>
		///<remarks>This method will reset the component to its initial state; all properties will be reset to the default values.</remarks>
		public void Reset() {

			// The license check runs before any engine work. A rejected key throws here rather
			// than as IPWorksEncryptException.
			RTKCheck();

			try {
				m_AESFile.Reset();
			}catch (XmlEncryption.EngineException  e) {	
				// Engine errors are rewrapped so callers see only IPWorksEncryptException, tagged
				// with the component name.
				throw new IPWorksEncryptException(e, "AESFile");
			}
		}

		///<summary>Decrypts an AESFile formatted file.</summary>
		///<remarks>The simplest way to use AESFile to decrypt a file is simply to set the InputFile, OutputFile, and Password
		///  properties, and call this method.<br/>
		///  <br/>
		///  The password set should be the same one that was used to encrypt the file. If additional 
		///  random data ("salt") was used, the same salt must be specified in the Salt property.</remarks>
		public void Decrypt() {

			RTKCheck();

			try {
				m_AESFile.Decrypt();
			}catch (XmlEncryption.EngineException  e) {	
				throw new IPWorksEncryptException(e, "AESFile");
			}
		}

		///<summary>Encrypts file into AESFile format.</summary>
		///<remarks>The simplest way to use AESFile to encrypt a file is simply to set the InputFile, OutputFile, and Password
		///  properties, and call this method.<br/>
		///  <br/>
		///  Optionally, the Salt and GlobalSalt properties can be used to supply the encryption engine with additional
		///  random data that the key will be based on.</remarks>
		public void Encrypt() {

			RTKCheck();

			try {
				m_AESFile.Encrypt();
			}catch (XmlEncryption.EngineException  e) {	
				throw new IPWorksEncryptException(e, "AESFile");
			}
		}

		///<summary>Changes the encryption password used to encrypt an AESFile formatted file.</summary>
		///<remarks> This method can be used to change the password used to encrypt the given file passed 
		///  in the Path parameter. This method requires knowledge of the old or currently used password.</remarks>
		///<param name='path'>The path to the AESF file whose encryption password will be changed.</param>
		///<param name='oldPassword'>The password that was used to encrypt the files originally.</param>
		///<param name='newPassword'>The password that will be used to encrypt the file.</param>
		public void ChangePassword(string path, string oldPassword, string newPassword) {

			RTKCheck();
			try {
				// The old password must be the one the file was encrypted with, since the engine
				// re-keys the file at the given path.
				m_AESFile.ChangePassword(path, oldPassword, newPassword);
			}catch (XmlEncryption.EngineException  e) {	
				throw new IPWorksEncryptException(e, "AESFile");
			}
		}

		/// <summary>Sets the message to process from a part of a byte array.</summary>
		/// 
		/// <param name="value"> The array holding the message</param>
		/// <param name="offset"> The start of the message in the array</param> 
		/// <param name="length"> The number of bytes to take from the array</param>
		public void SetInputMessage(byte[] value, int offset, int length)
		{
			try
			{
				// Only the range starting at offset with the given length is copied. Later changes
				// to the caller's array do not reach the engine.
				m_AESFile.SetInputMessage(XmlEncryption.ByteArrayHelper.Copy(value, offset, length));
			} catch (XmlEncryption.EngineException  e) {	
				throw new IPWorksEncryptException(e, "AESFile");
			}
		}

		/// <summary>Sets the stream to which the output is written.</summary>
		/// <param name="outputStream"> The output stream to set for output</param> 
		public void SetOutputStream(Stream outputStream)
		{
			RTKCheck();
			try
			{
			  // Any Stream is wrapped in a StreamAdapter before it is handed to the engine; null stays null.
			  m_AESFile.SetOutputStream(outputStream == null ? null : new XmlEncryption.StreamAdapter(outputStream));
			} catch (XmlEncryption.EngineException  e) {	
				throw new IPWorksEncryptException(e, "AESFile");
			}
		}

		/// <summary>Sets the stream from which the input is read.</summary>
		/// <param name="inputStream"> The input stream to set for input</param> 
		public void SetInputStream(Stream inputStream)
		{
			RTKCheck();
			try
			{
			  // As with the output stream, the given Stream is wrapped in a StreamAdapter.
			  m_AESFile.SetInputStream(inputStream == null ? null : new XmlEncryption.StreamAdapter(inputStream));
			} catch (XmlEncryption.EngineException  e) {	
				throw new IPWorksEncryptException(e, "AESFile");
			}
		}
		
		/// <summary>Sets the global salt from a part of a byte array.</summary> 
		/// <param name="value">The global salt to become the active salt value</param> 
		/// <param name="offset">Offset to read into Value byte array</param> 
		/// <param name="length"> The amount to read into input from Value</param> 
		public void SetGlobalSalt(byte[] value, int offset, int length)
		{
			try
			{
				m_AESFile.SetGlobalSalt(XmlEncryption.ByteArrayHelper.Copy(value, offset, length));
			} catch (XmlEncryption.EngineException  e) {	
				throw new IPWorksEncryptException(e, "AESFile");
			}
		}
		
		/// <summary>Sets the salt from a part of a byte array.</summary> 
		/// <param name="value">The Salt value to become the active salt value</param> 
		/// <param name="offset">Offset to read into Value byte array</param> 
		/// <param name="length"> The amount to read into input from Value</param> 
		public void SetSalt(byte[] value, int offset, int length)
		{
			
			try
			{
				m_AESFile.SetSalt(XmlEncryption.ByteArrayHelper.Copy(value, offset, length));
			} catch (XmlEncryption.EngineException  e) {	
				throw new IPWorksEncryptException(e, "AESFile");
			}

		}
		#endregion
		
		#region Properties
		

		#region About
		/// <summary>
		/// Information about the component. Click to visit the product web page.
		/// </summary>
		[Description("Information about the component. Click to visit the product web page."),
		DefaultValue("IPWorks Encrypt 2024 - www.nsoftware.com"), ParenthesizePropertyName(true), Editor(typeof(AboutAESFileTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string About
		{
			// The setter is empty so the designer can show this value without it ever changing.
			get { return "IPWorks Encrypt 2024 [Build 9149]"; }
			set { }
		}
		#endregion

		#region RuntimeLicense
		/// <summary>
		/// Runtime license key (derived automatically from the development license).
		/// </summary>
		[Description("Runtime license key (derived automatically from the development license)."),
		DefaultValue(""), Category("AESFile"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense
		{
			// A non-empty cached key wins. Otherwise a key is derived once and cached, and any
			// failure while deriving it yields an empty string rather than an exception.
			get { 
				if((m_rtk!=null) && m_rtk.Length > 0)
					return m_rtk;

				try
				{
					int i = 0;
					m_rtk = XmlEncryption.LicenseHelper.GetRuntimeLicense(89, typeof(AESFile), ref i);
				}
				catch(Exception ) {}

				return m_rtk == null ? "" : m_rtk; 
			}
			set
			{
				// Null and empty values are ignored, so the only way to clear the cached key is
				// the "-" value below.
				if (value != null && value.Length > 0)
				{;
					m_rtk = value;
				}
				
				// "-" is first stored as the key by the branch above and then replaced here with
				// null.
				if(value == "-")
					m_rtk = null;
			}
		}
		
		/// <summary>
		/// Throws from the license helper when the key is rejected. The flag is set only after
		/// success, so a failed check is repeated on the next call.
		/// </summary>
		private void RTKCheck()
		{
			if (rtk_pass) return;
			XmlEncryption.LicenseHelper.CheckRuntimeLicense(89, typeof(AESFile), m_rtk);
			rtk_pass = true;
		}
		#endregion


		/// <summary>
		/// The license is released once and nulled, so a repeated Dispose does not release it
		/// again.
		/// </summary>
		private void MyDispose()
		{
			if(license != null)
			{
				license.Dispose();
				license = null;
			}
			if (m_AESFile != null) m_AESFile.Dispose();
		}

		
		protected override void Dispose(bool disposing) 
		{
			  // base.Dispose runs even when releasing the engine throws, so container removal and
			  // the Disposed event still happen.
			  try {
				MyDispose();
			  } finally {
				base.Dispose(disposing);
			  }
		}

		#region Events
		#region OnError
	///<summary>Fired when information is available about errors during data delivery.</summary> 
	///<remarks>
	///  ErrorCode and Description return the error information.
	///</remarks>
	///
		[Description("Fired when information is available about errors during data delivery.")]
		public event OnErrorHandler OnError;

		public delegate void OnErrorHandler(object sender, AESFileErrorEventArgs e);

		///<exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {	
			// Nothing is built or raised when there are no subscribers.
			if (OnError != null) {
				AESFileErrorEventArgs e = new AESFileErrorEventArgs();
				e.Charset = ((XmlEncryption.CharsetProvider)m_AESFile).GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;

				try {
					// Handlers run directly when no context is set, or when the firing thread
					// already runs on that context. Posting to the current context and waiting
					// would never let the handler run.
					if ( (invoker != null) && (!invoker.Equals(SynchronizationContext.Current)) ) {
						InvokeEvent(OnError, e);
					} else { OnError(this, e); }
				} catch ( System.Exception _ex ) {
					XmlEncryption.EngineException iex = new XmlEncryption.EngineException(_ex, -1, "An unhandled error occurred in the Error event handler: " + _ex.Message);
					m_AESFile.ReportError(iex);
				}
			}
		}
		#endregion
		#region OnLog
	///<summary>Fires with log information during processing.</summary> 
	///<remarks>
	///  This event fires to provide log information provided by the underlying component engine.
	///</remarks>
	///
		[Description("Fires with log information during processing.")]
		public event OnLogHandler OnLog;

		public delegate void OnLogHandler(object sender, AESFileLogEventArgs e);

		///<exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(int logLevel, string message, string logType) {	
			if (OnLog != null) {
				AESFileLogEventArgs e = new AESFileLogEventArgs();
				e.Charset = ((XmlEncryption.CharsetProvider)m_AESFile).GetCharset();
				e._LogLevel = logLevel;
				e._Message = message;
				e._LogType = logType;

				try {
					if ( (invoker != null) && (!invoker.Equals(SynchronizationContext.Current)) ) {
						InvokeEvent(OnLog, e);
					} else { OnLog(this, e); }
				} catch ( System.Exception _ex ) {
					XmlEncryption.EngineException iex = new XmlEncryption.EngineException(_ex, -1, "An unhandled error occurred in the Log event handler: " + _ex.Message);
					// The same handler failure is first raised as OnError, then reported to the
					// engine. OnError itself has no such guard in ReportEventError, so an
					// exception thrown there propagates.
					ReportEventError(iex);
					m_AESFile.ReportError(iex);
				}
			}
		}
		#endregion
		#region OnProgress
	///<summary>Fired as progress is made.</summary> 
	///<remarks>
	///  OnProgress reports the data processed, the name of the file, the number of bytes processed and the percentage completed.
	///</remarks>
	///
		[Description("Fired as progress is made.")]
		public event OnProgressHandler OnProgress;

		public delegate void OnProgressHandler(object sender, AESFileProgressEventArgs e);

		///<exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(byte[] data, string filename, long bytesProcessed, int percentProcessed) {	
			if (OnProgress != null) {
				AESFileProgressEventArgs e = new AESFileProgressEventArgs();
				e.Charset = ((XmlEncryption.CharsetProvider)m_AESFile).GetCharset();
				e._DataB = data;
				e._Filename = filename;
				e._BytesProcessed = bytesProcessed;
				e._PercentProcessed = percentProcessed;

				try {
					if ( (invoker != null) && (!invoker.Equals(SynchronizationContext.Current)) ) {
						InvokeEvent(OnProgress, e);
					} else { OnProgress(this, e); }
				} catch ( System.Exception _ex ) {
					XmlEncryption.EngineException iex = new XmlEncryption.EngineException(_ex, -1, "An unhandled error occurred in the Progress event handler: " + _ex.Message);
					ReportEventError(iex);
					m_AESFile.ReportError(iex);
				}
			}
		}
		#endregion

		/// <summary>
		/// Raises OnError directly on the calling thread, with no InvokeThrough marshalling and no
		/// Charset set on the arguments.
		/// </summary>
		private void ReportEventError(XmlEncryption.EngineException ce) {
			if (OnError != null) {
				AESFileErrorEventArgs e = new AESFileErrorEventArgs();
				e._ErrorCode = ce.GetCode();
				e._Description = ce.GetDescription();
				OnError(this, e);
			}
		}

		#endregion
		/// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
		///<remarks>This property makes it possible for the component to fire events through the given synchronization context,
		///which may belong to a different thread.</remarks>
		[DefaultValue(null), Description("If set to a valid Control, all event calls are synchronized through it."), Browsable(true)]
		public System.Threading.SynchronizationContext InvokeThrough
		{
			get { return this.invoker; }
			set { this.invoker = value; }
		}
		private System.Threading.SynchronizationContext invoker;

		/// <summary>
		/// Runs an event handler on the InvokeThrough context and waits for it to finish. Callers
		/// use this only when that context is not the current one.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate,object onEventArgs) {
			// Holding the sync object means only one marshalled event can be in flight at a time,
			// and events from different threads are raised in order.
			lock(m_iSyncObject)
			{
				bool finished = false;
				System.Exception handlerError = null;
				// Post is asynchronous, so the finally block is the only signal that the handler
				// has run. Setting the flag there releases the wait even when the handler throws.
				invoker.Post((obj) =>
				{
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
			
				// Blocks the firing thread, polling every 10 ms, until the posted handler has run.
				// Handler exceptions and their effect on the event arguments therefore reach the
				// engine as though the handler ran inline.
				while(!finished) { XmlEncryption.ThreadWaiter.Wait(m_iSyncObject, 10); }
				if (handlerError != null) throw handlerError;
			}
		}


		#region Config Settings (Advanced Users Only)
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
		public object SyncRoot {
			get {
				// Reads and writes go to the engine, so replacing SyncRoot changes the object the
				// engine locks on, not m_iSyncObject used for event marshalling.
				return ((XmlEncryption.CharsetProvider)m_AESFile).GetSyncRoot();
			}
			set {
				m_AESFile.SetSyncRoot(value);
			}
		}

		#endregion
		

		#region AESFile Specific
#region GlobalSalt
	/// <summary>
	/// The additional random data to compute encryption keys..
	/// </summary>
	[Description("The additional random data to compute encryption keys."), 
	Category("AESFile"), 
	DefaultValue(""), 
	Browsable(true)]public string GlobalSalt {
			get {
				try {
					// The string form decodes the raw bytes using the engine's charset. Bytes that
					// are not valid text in that charset may not round-trip through this property;
					// GlobalSaltB keeps them exact.
					return XmlEncryption.StringCodec.Decode(m_AESFile.GetGlobalSalt(), ((XmlEncryption.CharsetProvider)m_AESFile).GetCharset());
				} catch (XmlEncryption.EngineException  e) {	
					throw new IPWorksEncryptException(e, "AESFile");
				}
			}
			set {
				try {
				m_AESFile.SetGlobalSalt(XmlEncryption.StringCodec.Encode(value, ((XmlEncryption.CharsetProvider)m_AESFile).GetCharset()));
				} catch (XmlEncryption.EngineException  e) {	
					throw new IPWorksEncryptException(e, "AESFile");
				}
			}
		}
	/// <summary>
	/// The additional random data to compute encryption keys..
	/// </summary>
	[Description("The additional random data to compute encryption keys."), 
	Category("AESFile"), 
	Browsable(false), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]public byte[] GlobalSaltB {
	get {
try {
		return m_AESFile.GetGlobalSalt();
	} catch (XmlEncryption.EngineException  e) {	
		throw new IPWorksEncryptException(e, "AESFile");
	}
}
	set {
		try {
	// The array is cloned so later caller edits do not alter the salt. Null is passed through
	// unchanged.
	m_AESFile.SetGlobalSalt(value == null ? null : (byte[])value.Clone());
	} catch (XmlEncryption.EngineException  e) {	
		throw new IPWorksEncryptException(e, "AESFile");
	}
}
}

#endregion
#region InputFile
	/// <summary>
	/// The file to process..
	/// </summary>
	[Description("The file to process."), 
	Category("AESFile"), 
	DefaultValue(""), 
	Browsable(true), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]public string InputFile {
	get {
try {
		return m_AESFile.GetInputFile();
	} catch (XmlEncryption.EngineException  e) {	
		throw new IPWorksEncryptException(e, "AESFile");
	}
}
	set {
		try {
	m_AESFile.SetInputFile(value);
	} catch (XmlEncryption.EngineException  e) {	
		throw new IPWorksEncryptException(e, "AESFile");
	}
}
}

#endregion
#region InputMessage
	/// <summary>
	/// The message to process..
	/// </summary>
	[Description("The message to process."), 
	Category("AESFile"), 
	DefaultValue(""), 
	Browsable(true)]public string InputMessage {
	get {
try {
		return XmlEncryption.StringCodec.Decode(m_AESFile.GetInputMessage(), ((XmlEncryption.CharsetProvider)m_AESFile).GetCharset());
	} catch (XmlEncryption.EngineException  e) {	
		throw new IPWorksEncryptException(e, "AESFile");
	}
}
	set {
		try {
	m_AESFile.SetInputMessage(XmlEncryption.StringCodec.Encode(value, ((XmlEncryption.CharsetProvider)m_AESFile).GetCharset()));
	} catch (XmlEncryption.EngineException  e) {	
		throw new IPWorksEncryptException(e, "AESFile");
	}
}
}

	/// <summary>
	/// The message to process..
	/// </summary>
	[Description("The message to process."), 
	Category("AESFile"), 
	Browsable(false), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]public byte[] InputMessageB {
	get {
try {
		return m_AESFile.GetInputMessage();
	} catch (XmlEncryption.EngineException  e) {	
		throw new IPWorksEncryptException(e, "AESFile");
	}
}
	set {
		try {
	// Cloned for the same reason as the salts, so the message cannot change between setting it and
	// Encrypt or Decrypt.
	m_AESFile.SetInputMessage(value == null ? null : (byte[])value.Clone());
	} catch (XmlEncryption.EngineException  e) {	
		throw new IPWorksEncryptException(e, "AESFile");
	}
}
}

#endregion
#region OutputFile
	/// <summary>
	/// The output file when encrypting or decrypting.
	/// </summary>
	[Description("The output file when encrypting or decrypting."), 
	Category("AESFile"), 
	DefaultValue(""), 
	Browsable(true), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]public string OutputFile {
	get {
try {
		return m_AESFile.GetOutputFile();
	} catch (XmlEncryption.EngineException  e) {	
		throw new IPWorksEncryptException(e, "AESFile");
	}
}
	set {
		try {
	m_AESFile.SetOutputFile(value);
	} catch (XmlEncryption.EngineException  e) {	
		throw new IPWorksEncryptException(e, "AESFile");
	}
}
}

#endregion
#region OutputMessage
	/// <summary>
	/// The output message after processing.
	/// </summary>
	[Description("The output message after processing."), 
	Category("AESFile"), 
	DefaultValue(""), 
	Browsable(false), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]public string OutputMessage {
	get {
try {
		return XmlEncryption.StringCodec.Decode(m_AESFile.GetOutputMessage(), ((XmlEncryption.CharsetProvider)m_AESFile).GetCharset());
	} catch (XmlEncryption.EngineException  e) {	
		throw new IPWorksEncryptException(e, "AESFile");
	}
}
}

	/// <summary>
	/// The output message after processing.
	/// </summary>
	[Description("The output message after processing."), 
	Category("AESFile"), 
	Browsable(false), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)][ReadOnly(true)]public byte[] OutputMessageB {
	get {
try {
		return m_AESFile.GetOutputMessage();
	} catch (XmlEncryption.EngineException  e) {	
		throw new IPWorksEncryptException(e, "AESFile");
	}
}
}

#endregion
#region Overwrite
	/// <summary>
	/// Indicates whether or not the component should overwrite files..
	/// </summary>
	[Description("Indicates whether or not the component should overwrite files."), 
	Category("AESFile"), 
	DefaultValue(false), 
	Browsable(true), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]public bool Overwrite {
	get {
try {
		return m_AESFile.GetOverwrite();
	} catch (XmlEncryption.EngineException  e) {	
		throw new IPWorksEncryptException(e, "AESFile");
	}
}
	set {
		try {
	m_AESFile.SetOverwrite(value);
	} catch (XmlEncryption.EngineException  e) {	
		throw new IPWorksEncryptException(e, "AESFile");
	}
}
}

#endregion
#region Password
	/// <summary>
	/// The password to be used to calculate encryption and decryption keys..
	/// </summary>
	[Description("The password to be used to calculate encryption and decryption keys."), 
	Category("AESFile"), 
	DefaultValue(""), 
	Browsable(true), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]public string Password {
	get {
try {
		return m_AESFile.GetPassword();
	} catch (XmlEncryption.EngineException  e) {	
		throw new IPWorksEncryptException(e, "AESFile");
	}
}
	set {
		try {
	m_AESFile.SetPassword(value);
	} catch (XmlEncryption.EngineException  e) {	
		throw new IPWorksEncryptException(e, "AESFile");
	}
}
}

#endregion
#region Salt
	/// <summary>
	/// The additional random data included in the file header..
	/// </summary>
	[Description("The additional random data included in the file header."), 
	Category("AESFile"), 
	DefaultValue(""), 
	Browsable(true)]public string Salt {
	get {
try {
		return XmlEncryption.StringCodec.Decode(m_AESFile.GetSalt(), ((XmlEncryption.CharsetProvider)m_AESFile).GetCharset());
	} catch (XmlEncryption.EngineException  e) {	
		throw new IPWorksEncryptException(e, "AESFile");
	}
}
	set {
		try {
	m_AESFile.SetSalt(XmlEncryption.StringCodec.Encode(value, ((XmlEncryption.CharsetProvider)m_AESFile).GetCharset()));
	} catch (XmlEncryption.EngineException  e) {	
		throw new IPWorksEncryptException(e, "AESFile");
	}
}
}

	/// <summary>
	/// The additional random data included in the file header..
	/// </summary>
	[Description("The additional random data included in the file header."), 
	Category("AESFile"), 
	Browsable(false), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]public byte[] SaltB {
	get {
try {
		return m_AESFile.GetSalt();
	} catch (XmlEncryption.EngineException  e) {	
		throw new IPWorksEncryptException(e, "AESFile");
	}
}
	set {
		try {
	m_AESFile.SetSalt(value == null ? null : (byte[])value.Clone());
	} catch (XmlEncryption.EngineException  e) {	
		throw new IPWorksEncryptException(e, "AESFile");
	}
}
}

#endregion
#region Version
	/// <summary>
	/// The AESF file format version number.
	/// </summary>
	[Description("The AESF file format version number."), 
	Category("AESFile"), 
	DefaultValue(1), 
	Browsable(true), 
	DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]public int Version {
	get {
try {
		return m_AESFile.GetVersion();
	} catch (XmlEncryption.EngineException  e) {	
		throw new IPWorksEncryptException(e, "AESFile");
	}
}
	set {
		try {
	m_AESFile.SetVersion(value);
	} catch (XmlEncryption.EngineException  e) {	
		throw new IPWorksEncryptException(e, "AESFile");
	}
}
}

#endregion

		#endregion

		#endregion

		#region Methods
		///<summary>Sends a configuration setting to the component's internals.</summary> 
		///<remarks>NodeID, BuildInfo, MajorVersion and LicenseInfo return information about the component; all other
		///  settings are passed on to the component's engine.</remarks>
		public string Config(string configurationString){
			
				
				// These queries answer locally before RTKCheck, so they work even without a valid
				// runtime license.
				if(configurationString == "NodeID") return XmlEncryption.NodeIdProvider.GetNodeId(); //return the "nodeid" value to be used for nodelocked licenses
				if(configurationString == "BuildInfo") return "24.0.9149";
				if (configurationString == "MajorVersion") return "24";
				if (configurationString == "LicenseInfo") return XmlEncryption.LicenseHelper.GetLicenseInfo(89, typeof(AESFile), m_rtk, "");
				// This prefix returns before the null test below. A null configurationString
				// throws NullReferenceException at this StartsWith call.
				if(configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture))
				{
					XmlEncryption.LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
					return "";
				}
				// Only a setting of the form "UseFIPSCompliantAPI=..." switches FIPS mode here.
				// The same string is still passed to the engine afterwards.
				if(configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
				{
					XmlEncryption.LicenseHelper.ApplyFipsMode(m_rtk);
				}
			
				RTKCheck();
				
				try	{
					return m_AESFile.Config(configurationString);
				}catch (XmlEncryption.EngineException  e) {	
					throw new IPWorksEncryptException(e, "AESFile");
				}
		}
		#endregion

		private static readonly object licenseManagerLock=new object();
	}
}

#pragma warning restore CS1591,CS0169,CS0067,CS0219,CS1574,CS1570,CS0618,CS0675,CS0465,CS0693
