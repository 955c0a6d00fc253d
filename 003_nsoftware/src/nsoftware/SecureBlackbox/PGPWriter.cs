/*
 * Wraps a Core.PgpFileWriter (obj) so .NET code can encrypt, sign, encrypt-and-sign or clear-text
 * sign data through component properties, events and blocking or Task-based methods. Each property
 * forwards to a matching getter or setter on obj and turns Core.SecureBlackboxErrorBase into a
 * wrapper exception. obj receives this instance when it is built and calls back through the Fire
 * methods. Those methods raise the public events and copy handler answers back through
 * single-element arrays. Every operation first runs the rtk check guarded by rtk_pass. The async
 * variants share asyncMethodName, so only one can be in flight per instance.
 */
using System;
using System.ComponentModel;
using Core;
using System.Threading.Tasks;

namespace nsoftware.SecureBlackbox {
/// <summary>
/// Implements the two Core event interfaces and hands itself to the PgpFileWriter constructor. That
/// gives obj a reference back to this wrapper for its callbacks. IDisposable releases obj through
/// MyDispose.
/// </summary>
public class PGPWriter : IDisposable, Core.IKeyPassphraseEvents2, Core.ISupercoreEvents
{

	/// <summary>
	/// Holds all writer state; nearly every property and method here only delegates to it. It is
	/// created once in the constructor and never replaced.
	/// </summary>
	private Core.PgpFileWriter obj;
	/// <summary>
	/// Passed to the PgpFileWriter constructor alongside this instance; nothing else in this class
	/// reads it.
	/// </summary>
	private object syncObj;
	/// <summary>
	/// Set from the constructor argument or the RuntimeLicense setter, or filled lazily by the
	/// RuntimeLicense getter. It is also what the per-operation ValidateKey calls receive.
	/// </summary>
	private string rtk;
	/// <summary>
	/// Becomes true once the check has passed or been skipped. After that, operations stop calling
	/// ValidateKey.
	/// </summary>
	private bool rtk_pass;
	private System.ComponentModel.License lob;

	#region Constructors and destructors
	public PGPWriter() : this(null, null) {}

	public PGPWriter(string rtk) : this(null, rtk) {}

	public PGPWriter(IContainer container) : this(container, null) {}

	
	/// <summary>
	/// Name of the async operation currently running, or empty when none is. It is set before a
	/// task starts and cleared in that task's finally block. That is how a second async call gets
	/// rejected while one is running.
	/// </summary>
	string asyncMethodName = "";
	/// <summary>
	/// All other constructors chain here with null for the arguments they lack, so this is the only
	/// place the writer is set up.
	/// </summary>
	public PGPWriter(IContainer container, string rtk)
    {

		// With a container given, a ContainerHandle wrapping this instance is added so the
		// container tracks it; a null container skips this.
		if (container != null) container.Add(new ContainerHandle(this));

		// Runs on every construction, before the Core writer exists.
		Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
		

		try
		{
			this.syncObj = new object();
			// Both this instance and syncObj go to the Core writer; the defaults below can only be
			// applied once it exists.
			this.obj = new Core.PgpFileWriter(this, this.syncObj);
			// These values match the DefaultValue attributes on the properties below, for example
			// false for Armor, "Uncompressed" for CompressionAlgorithm and "AES128" for
			// EncryptionAlgorithm. The designer treats a property equal to its DefaultValue as
			// unchanged, so the real starting state has to agree with the attributes.
			this.obj.SetArmor( false);
			this.obj.SetArmorBoundary( "");
			this.obj.SetArmorHeaders( "");
			this.obj.SetCompress( false);
			this.obj.SetCompressionAlgorithm( "Uncompressed");
			this.obj.SetCompressionLevel( 0);
			this.obj.SetSymmetricKeyAlgorithm( "AES128");
			this.obj.SetFilename( "");
			this.obj.SetDirty( false);
			this.obj.SetHashAlgorithm( "");
			this.obj.SetInputFileName( "");
			this.obj.SetInputIsText( false);
			this.obj.SetOutputFileName( "");
			this.obj.SetPassphrase( "");
			this.obj.SetLabel( "");
			this.obj.SetProtectionType( 0);
			this.obj.SetTimestamp( "");
		}
		catch (Core.SecureBlackboxErrorBase _e)
		{
			//ignore;
		}

		#region Custom Initializer 

		// When FeatureFlags.IsSupported is true, rtk_pass is set with no validation and rtk stays
		// null. Otherwise only a non-null rtk argument is validated here. With null, rtk_pass
		// stays false and the first operation performs the check.
		if (Core.FeatureFlags.IsSupported())
		{
			rtk_pass = true;
		} else {
			if ((rtk != null))
			{
				this.rtk = rtk;
				// rtk_pass is set only after ValidateKey returns, and SetRtk is called only after
				// that.
				Core.RuntimeKeyStore.ValidateKey( 516, typeof(PGPWriter), rtk);
				rtk_pass = true;
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
			} 
		}
		#endregion
	}



	/// <summary>
	/// Releases the license object if one is held and disposes obj. Dispose(bool) calls this only
	/// on the disposing path.
	/// </summary>
	private void MyDispose() {
		if (lob != null) {
			lob.Dispose();
			lob = null;
		}
		if (this.obj != null) {
			this.obj.Dispose();
		}
	}

	#endregion
		
	#region Public properties

	[DefaultValue("")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("PGPWriter")]
	[Description("Runtime license key (derived automatically from the development license).")]
	public string RuntimeLicense
	{
		// A non-empty cached rtk is returned at once. Otherwise the key store is asked, and any
		// exception from that lookup is swallowed.
		get
		{
			if ((rtk != null) && (rtk.Length > 0))
			{
				return rtk;
			}
			try	{
				int x = 0; 
				// x is only a ref argument required by GetKey; its value afterwards is not used.
				rtk = Core.RuntimeKeyStore.GetKey(516, typeof(PGPWriter), ref x);
			} catch {}
			// Only a non-empty key is pushed to SetRtk, so a failed or empty lookup leaves the
			// endpoint untouched.
			if (!string.IsNullOrEmpty(rtk)) {
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
			}
			// Callers never see null: a missing key comes back as an empty string.
			return (rtk == null) ? "" : rtk;
		}
		set
		{
		    // The single character "-" clears rtk and passes an empty key to SetRtk. A later get
		    // then falls back to the key-store lookup.
		    if ((value != null) && (value == "-"))
			{
				rtk = null;
				Neo.NeoOuterLayerEndpoint.SetRtk("");
				return;
			}
			// Null or empty values are ignored, so assigning them keeps the previous key rather
			// than clearing it. Only "-" clears.
			if ((value != null) && (value.Length > 0))
			{
				rtk = value;
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
			}
		}
	}

	#endregion
	
	#region Public methods

	/// <summary>
	/// Standard dispose pattern: with disposing false nothing is released here.
	/// </summary>
	protected virtual void Dispose( bool disposing )
	{
		if( disposing ) {
			MyDispose();
		}
	}

	/// <summary>
	/// Suppresses finalization after releasing resources, so the object is not queued for
	/// finalization afterwards.
	/// </summary>
	public void Dispose()
	{
		Dispose( true );
		GC.SuppressFinalize( this );
	}

	#endregion
	
	#region Events

	/// <summary>
	/// Event handlers declared below are raised only from the matching Fire methods. Each Fire
	/// method does nothing when no handler is attached.
	/// </summary>
	[Description("Allows to work with underlying SBB component.")]
	public event OnSupercoreInterceptHandler OnSupercoreIntercept;

	[Description("Information about errors during PGP encryption.")]
	public event OnErrorHandler OnError;

	[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
	public event OnExternalSignHandler OnExternalSign;

	[Description("Requests a key protection password from the application.")]
	public event OnKeyPassphraseNeededHandler OnKeyPassphraseNeeded;

	[Description("This event notifies the application about an underlying control flow event.")]
	public event OnNotificationHandler OnNotification;

	[Description("Reports the progress of the decryption operation.")]
	public event OnProgressHandler OnProgress;


	/// <summary>
	/// These four completion events are raised from the finally block of the matching async
	/// method's task, on that task's thread. Whether one is attached also decides if a failure
	/// faults the returned task.
	/// </summary>
	public event OnClearTextSignCompletedHandler ClearTextSignCompleted;
	public event OnEncryptCompletedHandler EncryptCompleted;
	public event OnEncryptAndSignCompletedHandler EncryptAndSignCompleted;
	public event OnSignCompletedHandler SignCompleted;




	#region Event Handlers

	/// <summary>
	/// Reads and writes the context stored on obj; the wrapper keeps no copy of its own.
	/// </summary>
	[Browsable(false)]
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public object SyncRoot
	{
		get
		{
			return this.obj.GetContext();
		}
		set
		{
			this.obj.SetContext( value);
		}
	}

    [EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSupercoreIntercept(int opId, string id, object sbbObj)
	{
		if (this.OnSupercoreIntercept != null) {
			PGPWriterSupercoreInterceptEventArgs e = new PGPWriterSupercoreInterceptEventArgs();
			e.Charset = this.obj.GetName(); 
			e._opId = opId;
			e._id = id;
			e._obj = sbbObj;
			// An exception from the handler does not escape. It is wrapped with error code -1,
			// reported through OnError if attached, then recorded on obj with SetError.
			try {
				this.OnSupercoreIntercept(this, e);
			} catch (System.Exception _e) {
				Core.SecureBlackboxErrorBase _ex = new Core.SecureBlackboxErrorBase(_e, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + _e.Message);
	
				if (this.OnError != null) {
					PGPWriterErrorEventArgs _eventArgs = new PGPWriterErrorEventArgs(); 
					_eventArgs._ErrorCode = _ex.GetErrorCode();
					_eventArgs._Description = _ex.GetDescription();
					this.OnError(this, _eventArgs);
				}
				this.obj.SetError(_ex);
			}
			
		}
	}

    [EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description)
	{
		if (this.OnError != null) {
			PGPWriterErrorEventArgs e = new PGPWriterErrorEventArgs();
			e.Charset = this.obj.GetName(); 
			e._ErrorCode = errorCode;
			e._Description = description;
			try {
				this.OnError(this, e);
			} catch (System.Exception _e) {
				Core.SecureBlackboxErrorBase _ex = new Core.SecureBlackboxErrorBase(_e, -1, "An unhandled error occurred in the Error event handler: " + _e.Message);
	
				this.obj.SetError(_ex);
			}
			
		}
	}

    [EditorBrowsable(EditorBrowsableState.Never)]
	public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
	{
		if (this.OnExternalSign != null) {
			PGPWriterExternalSignEventArgs e = new PGPWriterExternalSignEventArgs();
			e.Charset = this.obj.GetName(); 
			e._OperationId = operationId;
			e._HashAlgorithm = hashAlgorithm;
			e._Pars = pars;
			e._Data = data;
			e._SignedData = signedData[0];
			try {
				this.OnExternalSign(this, e);
			} catch (System.Exception _e) {
				Core.SecureBlackboxErrorBase _ex = new Core.SecureBlackboxErrorBase(_e, -1, "An unhandled error occurred in the ExternalSign event handler: " + _e.Message);
	
				if (this.OnError != null) {
					PGPWriterErrorEventArgs _eventArgs = new PGPWriterErrorEventArgs(); 
					_eventArgs._ErrorCode = _ex.GetErrorCode();
					_eventArgs._Description = _ex.GetDescription();
					this.OnError(this, _eventArgs);
				}
				this.obj.SetError(_ex);
			}
			// The write-back runs even when the handler threw, so the caller gets whatever
			// e._SignedData held at that point.
			signedData[0] = e._SignedData;
		}
	}

    [EditorBrowsable(EditorBrowsableState.Never)]
	public void FireKeyPassphraseNeeded(string keyID, string userID, bool mainKey, string[] passphrase, bool[] skip)
	{
		if (this.OnKeyPassphraseNeeded != null) {
			PGPWriterKeyPassphraseNeededEventArgs e = new PGPWriterKeyPassphraseNeededEventArgs();
			e.Charset = this.obj.GetName(); 
			e._KeyID = keyID;
			e._UserID = userID;
			e._MainKey = mainKey;
			e._Passphrase = passphrase[0];
			e._Skip = skip[0];
			try {
				this.OnKeyPassphraseNeeded(this, e);
			} catch (System.Exception _e) {
				Core.SecureBlackboxErrorBase _ex = new Core.SecureBlackboxErrorBase(_e, -1, "An unhandled error occurred in the KeyPassphraseNeeded event handler: " + _e.Message);
	
				if (this.OnError != null) {
					PGPWriterErrorEventArgs _eventArgs = new PGPWriterErrorEventArgs(); 
					_eventArgs._ErrorCode = _ex.GetErrorCode();
					_eventArgs._Description = _ex.GetDescription();
					this.OnError(this, _eventArgs);
				}
				this.obj.SetError(_ex);
			}
			// Copied back after the try/catch, so a handler that set a passphrase and then threw
			// still passes it on.
			passphrase[0] = e._Passphrase;
			skip[0] = e._Skip;
		}
	}

    [EditorBrowsable(EditorBrowsableState.Never)]
	public void FireNotification(string eventID, string eventParam)
	{
		if (this.OnNotification != null) {
			PGPWriterNotificationEventArgs e = new PGPWriterNotificationEventArgs();
			e.Charset = this.obj.GetName(); 
			e._EventID = eventID;
			e._EventParam = eventParam;
			try {
				this.OnNotification(this, e);
			} catch (System.Exception _e) {
				Core.SecureBlackboxErrorBase _ex = new Core.SecureBlackboxErrorBase(_e, -1, "An unhandled error occurred in the Notification event handler: " + _e.Message);
	
				if (this.OnError != null) {
					PGPWriterErrorEventArgs _eventArgs = new PGPWriterErrorEventArgs(); 
					_eventArgs._ErrorCode = _ex.GetErrorCode();
					_eventArgs._Description = _ex.GetDescription();
					this.OnError(this, _eventArgs);
				}
				this.obj.SetError(_ex);
			}
			
		}
	}

    [EditorBrowsable(EditorBrowsableState.Never)]
	public void FireProgress(long current, long total, bool[] cancel)
	{
		if (this.OnProgress != null) {
			PGPWriterProgressEventArgs e = new PGPWriterProgressEventArgs();
			e.Charset = this.obj.GetName(); 
			e._Current = current;
			e._Total = total;
			e._Cancel = cancel[0];
			try {
				this.OnProgress(this, e);
			} catch (System.Exception _e) {
				Core.SecureBlackboxErrorBase _ex = new Core.SecureBlackboxErrorBase(_e, -1, "An unhandled error occurred in the Progress event handler: " + _e.Message);
	
				if (this.OnError != null) {
					PGPWriterErrorEventArgs _eventArgs = new PGPWriterErrorEventArgs(); 
					_eventArgs._ErrorCode = _ex.GetErrorCode();
					_eventArgs._Description = _ex.GetDescription();
					this.OnError(this, _eventArgs);
				}
				this.obj.SetError(_ex);
			}
			cancel[0] = e._Cancel;
		}
	}



	#endregion

	#endregion
	
	#region Public customization
	
[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
[Category("PGPWriter")]
[Description("The keys to be used for data encryption.")]
	public PGPKeyList EncryptingKeys
	{
		get
		{
			try {
				// A new PGPKeyList is built around the Core collection on every read; a null
				// collection yields null.
				Core.PgpKeyCollection _retVal = this.obj.GetEncryptingKeys();
				if (_retVal != null)
					return new PGPKeyList(_retVal, false, 0);
				else return null;
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);			}
		}
		set
		{
			try {
				// Only the collection underlying the given PGPKeyList is passed to obj; null
				// clears it.
				this.obj.SetEncryptingKeys( (value != null) ? (Core.PgpKeyCollection) value.GetUnderlyingObject() : null);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);			}
		}
	}

[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
[Category("PGPWriter")]
[ReadOnly(true)]
[Description("Provides access to external signing and DC parameters.")]
	public ExternalCrypto ExternalCrypto
	{
		get
		{
			try {
				// Read-only: a fresh ExternalCrypto wraps obj's settings object on each get, and
				// null passes through as null.
				Core.ExternalCryptoSettings _retVal = this.obj.GetState();
				if (_retVal != null)
					return new ExternalCrypto(_retVal);
				else return null;
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
	}
    /// <summary>
    /// By the designer's ShouldSerialize naming rule, returning false keeps ExternalCrypto out of
    /// generated designer code even though it is browsable.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeExternalCrypto() {
		return false;
	}
[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
[Category("PGPWriter")]
[Description("The keys to be used for signing.")]
	public PGPKeyList SigningKeys
	{
		get
		{
			try {
				// Built the same way as EncryptingKeys: a new wrapper per read, null passed
				// through.
				Core.PgpKeyCollection _retVal = this.obj.GetSigningKeys();
				if (_retVal != null)
					return new PGPKeyList(_retVal, false, 0);
				else return null;
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);			}
		}
		set
		{
			try {
				this.obj.SetSigningKeys( (value != null) ? (Core.PgpKeyCollection) value.GetUnderlyingObject() : null);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxException(_ex);			}
		}
	}

/// <summary>
/// The simple properties from here down each forward one value to a single obj getter or setter. A
/// Core error becomes a SecureBlackboxPGPWriterException.
/// </summary>
[Browsable(true)]
[DefaultValue(false)]
[Category("PGPWriter")]
[Description("Specifies whether the data should be armored.")]
	public bool Armor
	{
		get
		{
			try {
				return this.obj.GetArmor();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
		set
		{
			try {
				this.obj.SetArmor( value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
	}

[Browsable(true)]
[DefaultValue("")]
[Category("PGPWriter")]
[Description("A boundary to put around the base64 armor.")]
	public string ArmorBoundary
	{
		get
		{
			try {
				return this.obj.GetArmorBoundary();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
		set
		{
			try {
				this.obj.SetArmorBoundary( value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
	}

[Browsable(true)]
[DefaultValue("")]
[Category("PGPWriter")]
[Description("Additional headers to include with the armored message.")]
	public string ArmorHeaders
	{
		get
		{
			try {
				return this.obj.GetArmorHeaders();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
		set
		{
			try {
				this.obj.SetArmorHeaders( value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
	}

[Browsable(true)]
[DefaultValue(false)]
[Category("PGPWriter")]
[Description("Whether to compress the data before encrypting it.")]
	public bool Compress
	{
		get
		{
			try {
				return this.obj.GetCompress();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
		set
		{
			try {
				this.obj.SetCompress( value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
	}

[Browsable(true)]
[DefaultValue("Uncompressed")]
[Category("PGPWriter")]
[Description("The compression algorithm to use.")]
	public string CompressionAlgorithm
	{
		get
		{
			try {
				return this.obj.GetCompressionAlgorithm();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
		set
		{
			try {
				this.obj.SetCompressionAlgorithm( value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
	}

[Browsable(true)]
[DefaultValue(0)]
[Category("PGPWriter")]
[Description("The compression level to use.")]
	public int CompressionLevel
	{
		get
		{
			try {
				return this.obj.GetCompressionLevel();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
		set
		{
			try {
				this.obj.SetCompressionLevel( value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
	}

[Browsable(true)]
[DefaultValue("AES128")]
[Category("PGPWriter")]
[Description("A symmetric algorithm to use for data encryption.")]
	public string EncryptionAlgorithm
	{
		get
		{
			try {
				// EncryptionAlgorithm reads and writes obj's symmetric key algorithm; its default
				// "AES128" is set in the constructor.
				return this.obj.GetSymmetricKeyAlgorithm();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
		set
		{
			try {
				this.obj.SetSymmetricKeyAlgorithm( value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
	}

[Browsable(true)]
[DefaultValue("")]
[Category("PGPWriter")]
[Description("Specifies the name of the file being protected.")]
	public string FileName
	{
		get
		{
			try {
				return this.obj.GetFilename();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
		set
		{
			try {
				this.obj.SetFilename( value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
	}

[Browsable(true)]
[DefaultValue(false)]
[Category("PGPWriter")]
[Description("Reserved.")]
	public bool FIPSMode
	{
		get
		{
			try {
				return this.obj.GetDirty();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
		set
		{
			try {
				this.obj.SetDirty( value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
	}

[Browsable(true)]
[DefaultValue("")]
[Category("PGPWriter")]
[Description("The hash algorithm to use for signing.")]
	public string HashAlgorithm
	{
		get
		{
			try {
				return this.obj.GetHashAlgorithm();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
		set
		{
			try {
				this.obj.SetHashAlgorithm( value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
	}

[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[Category("PGPWriter")]
[Description("Use this property to pass the input to component in byte array form.")]
	public byte[] InputBytes
	{
		get
		{
			try {
				// The getter returns whatever array obj holds.
				return this.obj.GetInputData();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
		set
		{
			try {
				// The setter hands obj a clone, so a caller changing its own array later does not
				// alter the stored input; null is passed as null.
				this.obj.SetInputData( (value != null) ? (byte[]) value.Clone() : null);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
	}

[Browsable(true)]
[DefaultValue("")]
[Category("PGPWriter")]
[Description("Provides a filename of a file to process.")]
	public string InputFile
	{
		get
		{
			try {
				return this.obj.GetInputFileName();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
		set
		{
			try {
				this.obj.SetInputFileName( value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
	}

[Browsable(true)]
[DefaultValue(false)]
[Category("PGPWriter")]
[Description("Whether the input data is text.")]
	public bool InputIsText
	{
		get
		{
			try {
				return this.obj.GetInputIsText();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
		set
		{
			try {
				this.obj.SetInputIsText( value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
	}

[Browsable(false)]
[DefaultValue(null)]
[Category("PGPWriter")]
[Description("A stream containing the input to process.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public System.IO.Stream InputStream
	{
		get
		{
			try {
				return this.obj.GetInputStream();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
		set
		{
			try {
				this.obj.SetInputStream( value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
	}

[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[ReadOnly(true)]
[Category("PGPWriter")]
[Description("Use this property to read the output the component object has produced.")]
	public byte[] OutputBytes
	{
		get
		{
			try {
				// Read-only; the bytes come from obj.
				return this.obj.GetOutputBytes();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
	}

[Browsable(true)]
[DefaultValue("")]
[Category("PGPWriter")]
[Description("The file where the encrypted and/or signed data will be saved.")]
	public string OutputFile
	{
		get
		{
			try {
				return this.obj.GetOutputFileName();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
		set
		{
			try {
				this.obj.SetOutputFileName( value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
	}

[Browsable(false)]
[DefaultValue(null)]
[Category("PGPWriter")]
[Description("The stream where the encrypted and/or signed data will be saved.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public System.IO.Stream OutputStream
	{
		get
		{
			try {
				return this.obj.GetOutputStream();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
		set
		{
			try {
				this.obj.SetOutputStream( value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
	}

[Browsable(true)]
[DefaultValue("")]
[Category("PGPWriter")]
[Description("The encryption password.")]
	public string Passphrase
	{
		get
		{
			try {
				return this.obj.GetPassphrase();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
		set
		{
			try {
				this.obj.SetPassphrase( value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
	}

[Browsable(true)]
[DefaultValue("")]
[Category("PGPWriter")]
[Description("Specifies a pre-defined profile to apply when creating the signature.")]
	public string Profile
	{
		get
		{
			try {
				return this.obj.GetLabel();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
		set
		{
			try {
				this.obj.SetLabel( value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
	}

[Browsable(true)]
[DefaultValue(PGPWriterProtections.pptNone)]
[Category("PGPWriter")]
[Description("Specifies a password protection level.")]
	public PGPWriterProtections Protection
	{
		get
		{
			try {
				// Converts between the enum and obj's integer protection type by plain cast, with
				// no range check here. Any integer obj returns becomes a PGPWriterProtections
				// value.
				return (PGPWriterProtections)this.obj.GetProtectionType();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
		set
		{
			try {
				this.obj.SetProtectionType( (int)value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
	}

[Browsable(true)]
[DefaultValue("")]
[Category("PGPWriter")]
[Description("The date and time of the last modification of the protected data file (in UTC).")]
	public string Timestamp
	{
		get
		{
			try {
				return this.obj.GetTimestamp();
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
		set
		{
			try {
				this.obj.SetTimestamp( value);
			} catch (Core.SecureBlackboxErrorBase _ex) {
				throw new SecureBlackboxPGPWriterException(_ex);			}
		}
	}


	/// <summary>
	/// Blocking variant: runs the operation on the calling thread and rethrows Core errors as
	/// SecureBlackboxPGPWriterException. It does not look at asyncMethodName.
	/// </summary>
	public void ClearTextSign()
	{
        // The same once-only check opens every public operation: it runs while rtk_pass is false,
        // and rtk_pass is set only after ValidateKey returns.
        if(!rtk_pass) {
            Core.RuntimeKeyStore.ValidateKey( 516, typeof(PGPWriter), rtk);
            rtk_pass = true;
        }
		try	{
			this.obj.ClearTextSign();
		} catch (Core.SecureBlackboxErrorBase _ex) {
			throw new SecureBlackboxPGPWriterException(_ex);
		}
	}

	public Task ClearTextSignAsync()
	{
		if(!rtk_pass) {
            Core.RuntimeKeyStore.ValidateKey( 516, typeof(PGPWriter), rtk);
            rtk_pass = true;
        }
		// Allows one async operation per instance: a second call while asyncMethodName is set
		// fails at once, before any task is created.
		if (!string.IsNullOrEmpty(asyncMethodName))
		{
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "ClearTextSignAsync";
		// The operation runs on a task started with Task.Factory.StartNew; the property values it
		// uses are whatever obj holds when the task runs.
		return Task.Factory.StartNew(() =>
		{
            Core.SecureBlackboxErrorBase exception = null;
			try
			{
this.obj.ClearTextSign();
				return;
            }
			catch (Core.SecureBlackboxErrorBase _ex)
			{
				// The error is captured for the completion event args (ErrorCode and
				// Description). With no ClearTextSignCompleted handler attached it is rethrown, so
				// the returned task faults.
				exception = _ex;
				if (ClearTextSignCompleted == null) throw new SecureBlackboxPGPWriterException(_ex);
				return;
            }

			finally
			{
				// Cleared before the completion event is raised, so a completion handler can start
				// the next async call without being rejected.
				asyncMethodName = "";
				if (this.ClearTextSignCompleted != null) {
					// On success the args carry no error code or description; they are filled only
					// when an exception was captured.
					PGPWriterAsyncCompletedEventArgs e = new PGPWriterAsyncCompletedEventArgs();
					if (exception != null) {
						e._ErrorCode = exception.GetErrorCode();
						e._Description = exception.GetDescription();
					}
					this.ClearTextSignCompleted(this, e);
				}
			}
		});
	}

	/// <summary>
	/// Returns obj's answer to a configuration string, after the same rtk check.
	/// </summary>
	public string Config(string configurationString)
	{
		if(!rtk_pass) {
            Core.RuntimeKeyStore.ValidateKey( 516, typeof(PGPWriter), rtk);
            rtk_pass = true;
        }
        // The exact string "NodeID" is answered locally from NodeInfo and never reaches obj.
        if(configurationString == "NodeID") {
            return NodeInfo.NodeIdentity.GetNodeId();
        }
		try	{
			return this.obj.HandleConfig( configurationString);
		} catch (Core.SecureBlackboxErrorBase _ex) {
			throw new SecureBlackboxPGPWriterException(_ex);
		}
	}

	/// <summary>
	/// Passes an action id and parameters through to obj and returns its string result unchanged.
	/// </summary>
	public string DoAction(string actionID, string actionParams)
	{
        if(!rtk_pass) {
            Core.RuntimeKeyStore.ValidateKey( 516, typeof(PGPWriter), rtk);
            rtk_pass = true;
        }
		try	{
			return this.obj.DoAction( actionID, actionParams);
		} catch (Core.SecureBlackboxErrorBase _ex) {
			throw new SecureBlackboxPGPWriterException(_ex);
		}
	}

	/// <summary>
	/// Blocking encryption; errors surface as SecureBlackboxPGPWriterException.
	/// </summary>
	public void Encrypt()
	{
        if(!rtk_pass) {
            Core.RuntimeKeyStore.ValidateKey( 516, typeof(PGPWriter), rtk);
            rtk_pass = true;
        }
		try	{
			this.obj.Encrypt();
		} catch (Core.SecureBlackboxErrorBase _ex) {
			throw new SecureBlackboxPGPWriterException(_ex);
		}
	}

	/// <summary>
	/// Follows the same pattern as ClearTextSignAsync: guard, StartNew, and completion reporting in
	/// finally.
	/// </summary>
	public Task EncryptAsync()
	{
		if(!rtk_pass) {
            Core.RuntimeKeyStore.ValidateKey( 516, typeof(PGPWriter), rtk);
            rtk_pass = true;
        }
		if (!string.IsNullOrEmpty(asyncMethodName))
		{
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "EncryptAsync";
		return Task.Factory.StartNew(() =>
		{
            Core.SecureBlackboxErrorBase exception = null;
			try
			{
this.obj.Encrypt();
				return;
            }
			catch (Core.SecureBlackboxErrorBase _ex)
			{
				exception = _ex;
				// With an EncryptCompleted handler attached, the failure goes only to that handler
				// and the task completes normally. Without one, the task faults.
				if (EncryptCompleted == null) throw new SecureBlackboxPGPWriterException(_ex);
				return;
            }

			finally
			{
				asyncMethodName = "";
				if (this.EncryptCompleted != null) {
					PGPWriterAsyncCompletedEventArgs e = new PGPWriterAsyncCompletedEventArgs();
					if (exception != null) {
						e._ErrorCode = exception.GetErrorCode();
						e._Description = exception.GetDescription();
					}
					this.EncryptCompleted(this, e);
				}
			}
		});
	}

	/// <summary>
	/// Blocking combined encryption and signing, with the same error wrapping as the other
	/// operations.
	/// </summary>
	public void EncryptAndSign()
	{
        if(!rtk_pass) {
            Core.RuntimeKeyStore.ValidateKey( 516, typeof(PGPWriter), rtk);
            rtk_pass = true;
        }
		try	{
			this.obj.EncryptAndSign();
		} catch (Core.SecureBlackboxErrorBase _ex) {
			throw new SecureBlackboxPGPWriterException(_ex);
		}
	}

	/// <summary>
	/// Shares asyncMethodName with the other async methods, so it is rejected while any of them is
	/// running, not only another EncryptAndSignAsync.
	/// </summary>
	public Task EncryptAndSignAsync()
	{
		if(!rtk_pass) {
            Core.RuntimeKeyStore.ValidateKey( 516, typeof(PGPWriter), rtk);
            rtk_pass = true;
        }
		if (!string.IsNullOrEmpty(asyncMethodName))
		{
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "EncryptAndSignAsync";
		return Task.Factory.StartNew(() =>
		{
            Core.SecureBlackboxErrorBase exception = null;
			try
			{
this.obj.EncryptAndSign();
				return;
            }
			catch (Core.SecureBlackboxErrorBase _ex)
			{
				exception = _ex;
				// The failure reaches either the task or EncryptAndSignCompleted, never both.
				if (EncryptAndSignCompleted == null) throw new SecureBlackboxPGPWriterException(_ex);
				return;
            }

			finally
			{
				asyncMethodName = "";
				if (this.EncryptAndSignCompleted != null) {
					PGPWriterAsyncCompletedEventArgs e = new PGPWriterAsyncCompletedEventArgs();
					if (exception != null) {
						e._ErrorCode = exception.GetErrorCode();
						e._Description = exception.GetDescription();
					}
					this.EncryptAndSignCompleted(this, e);
				}
			}
		});
	}

	/// <summary>
	/// Calls obj.Reset after the rtk check; what gets reset is decided by obj.
	/// </summary>
	public void Reset()
	{
        if(!rtk_pass) {
            Core.RuntimeKeyStore.ValidateKey( 516, typeof(PGPWriter), rtk);
            rtk_pass = true;
        }
		try	{
			this.obj.Reset();
		} catch (Core.SecureBlackboxErrorBase _ex) {
			throw new SecureBlackboxPGPWriterException(_ex);
		}
	}

	/// <summary>
	/// detached is passed to obj unchanged.
	/// </summary>
	public void Sign(bool detached)
	{
        if(!rtk_pass) {
            Core.RuntimeKeyStore.ValidateKey( 516, typeof(PGPWriter), rtk);
            rtk_pass = true;
        }
		try	{
			this.obj.Sign( detached);
		} catch (Core.SecureBlackboxErrorBase _ex) {
			throw new SecureBlackboxPGPWriterException(_ex);
		}
	}

	/// <summary>
	/// detached is captured by the task's lambda, so the value given at call time is used when the
	/// task runs.
	/// </summary>
	public Task SignAsync(bool detached)
	{
		if(!rtk_pass) {
            Core.RuntimeKeyStore.ValidateKey( 516, typeof(PGPWriter), rtk);
            rtk_pass = true;
        }
		if (!string.IsNullOrEmpty(asyncMethodName))
		{
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "SignAsync";
		return Task.Factory.StartNew(() =>
		{
            Core.SecureBlackboxErrorBase exception = null;
			try
			{
this.obj.Sign( detached);
				return;
            }
			catch (Core.SecureBlackboxErrorBase _ex)
			{
				exception = _ex;
				// As in the other async methods, an attached SignCompleted handler takes the place
				// of a faulted task.
				if (SignCompleted == null) throw new SecureBlackboxPGPWriterException(_ex);
				return;
            }

			finally
			{
				asyncMethodName = "";
				if (this.SignCompleted != null) {
					PGPWriterAsyncCompletedEventArgs e = new PGPWriterAsyncCompletedEventArgs();
					if (exception != null) {
						e._ErrorCode = exception.GetErrorCode();
						e._Description = exception.GetDescription();
					}
					this.SignCompleted(this, e);
				}
			}
		});
	}

	#endregion

	#region Event Handlers arguments

	/// <summary>
	/// Delegate types for the public events. Each gets the sender and a PGPWriter-specific event
	/// args object that the Fire methods fill.
	/// </summary>
	public delegate void OnSupercoreInterceptHandler(object sender, PGPWriterSupercoreInterceptEventArgs e);

	public delegate void OnErrorHandler(object sender, PGPWriterErrorEventArgs e);

	public delegate void OnExternalSignHandler(object sender, PGPWriterExternalSignEventArgs e);

	public delegate void OnKeyPassphraseNeededHandler(object sender, PGPWriterKeyPassphraseNeededEventArgs e);

	public delegate void OnNotificationHandler(object sender, PGPWriterNotificationEventArgs e);

	public delegate void OnProgressHandler(object sender, PGPWriterProgressEventArgs e);

	/// <summary>
	/// The four completion delegates share one args type, which carries an error code and
	/// description only when the operation failed.
	/// </summary>
	public delegate void OnClearTextSignCompletedHandler(object sender, PGPWriterAsyncCompletedEventArgs e);

	public delegate void OnEncryptCompletedHandler(object sender, PGPWriterAsyncCompletedEventArgs e);

	public delegate void OnEncryptAndSignCompletedHandler(object sender, PGPWriterAsyncCompletedEventArgs e);

	public delegate void OnSignCompletedHandler(object sender, PGPWriterAsyncCompletedEventArgs e);

	#endregion

}

} // namespace 
