/*
 * Wraps a BlockCipherWrapper engine in a designer-visible component that encrypts and decrypts
 * data with a Salsa20-family cipher. Properties read and write the engine's algorithm, key, IV,
 * password, input and output settings. Engine EngineExceptions are rethrown as
 * IPWorksEncryptException. Config, Encrypt, Decrypt, the block methods, Reset and the stream
 * setters first pass a per-instance runtime license check. The component hands itself to the
 * engine; FireError and FireProgress raise OnError and OnProgress directly, or on the
 * InvokeThrough SynchronizationContext while the firing thread waits. Licensing state is kept in
 * rtk, rtk_pass and lob, filled by the constructor, RuntimeLicense and the Salsa20ExtraValues
 * provider.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.IO;
using System.Drawing.Design;
using System.Threading;
using XmlEncryption;
namespace nsoftware.IPWorksEncrypt{
	//<summary>The Salsa20 component can be used to encrypt and decrypt data.</summary>
[DefaultEvent("OnProgress")]
[LicenseProvider(typeof(Salsa20ExtraValues))]
public class Salsa20 : System.ComponentModel.Component, ICipherEvents, IKeyEvents
{
/// <summary>
/// Read by GetHttpContext; while it is null, GetHttpContextBase is asked instead.
/// </summary>
private static object httpCtx = null;
/// <summary>
/// Any exception is turned into null, so the constructor's license branch treats a failure as
/// having no context.
/// </summary>
private static object GetHttpContext()
{
	try
	{
		return httpCtx != null ? httpCtx : GetHttpContextBase();
	}
	catch(Exception){ return null; }
}
private static object GetHttpContextBase()
{
	return null;
}

/// <summary>
/// Multicast delegates behind OnError and OnProgress; add and remove lock on this so concurrent
/// subscriptions don't lose handlers.
/// </summary>
private Salsa20.OnErrorHandler errorHandlers;
private Salsa20.OnProgressHandler progressHandlers;

//<summary>Fires when information is available about errors during data delivery.</summary>
[Description("Fired when information is available about errors during data delivery.")]
public event Salsa20.OnErrorHandler OnError{
	add{ lock(this)
	{
		errorHandlers += value;
	}}
	remove{ lock(this)
	{
		errorHandlers -= value;
	}}}

public delegate void OnErrorHandler(object sender, Salsa20ErrorEventArgs e);

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireError(int errorCode, string description)
{
	
	// With no subscriber the error is dropped and no event args are built.
	if (errorHandlers != null)
	{
		Salsa20ErrorEventArgs e = 
			new Salsa20ErrorEventArgs();
		
		// Charset is copied from the engine on each firing.
		e.Charset = obj.S();
	e._ErrorCode = errorCode;
	e._Description = description;
		try
		{
			// Events are marshalled only when a context is set and the caller is not already on
			// it; otherwise the handlers run synchronously on the firing thread, in subscription
			// order.
			if (invoker != null & invoker != SynchronizationContext.Current)
			{
				InvokeEvent(errorHandlers, e);
			} else errorHandlers(this, e);
		}
		catch (Exception ex)
		{
			// eat exception in case can't handle error
			EngineException iwee = new EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
			// A failing Error handler is not reported back through OnError, which could fail the
			// same way again. It is handed to obj.SetHandlerError instead.
			obj.SetHandlerError(iwee);
		}
	}
}

//<summary>Fired as progress is made.</summary>
[Description("Fired as progress is made.")]
public event Salsa20.OnProgressHandler OnProgress{
	add{ lock(this)
	{
		progressHandlers += value;
	}}
	remove{ lock(this)
	{
		progressHandlers -= value;
	}}}

public delegate void OnProgressHandler(object sender, Salsa20ProgressEventArgs e);

[EditorBrowsable(EditorBrowsableState.Never)]
public void FireProgress(long bytesProcessed, int percentProcessed)
{
	
	// As in FireError, progress with no subscriber is dropped.
	if (progressHandlers != null)
	{
		Salsa20ProgressEventArgs e = 
			new Salsa20ProgressEventArgs();
		
		e.Charset = obj.S();
	e._BytesProcessed = bytesProcessed;
	e._PercentProcessed = percentProcessed;
		try
		{
			if (invoker != null & invoker != SynchronizationContext.Current)
			{
				InvokeEvent(progressHandlers, e);
			} else progressHandlers(this, e);
		}
		catch (Exception ex)
		{
			// eat exception in case can't handle error
			EngineException iwee = new EngineException(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
			// A failing Progress handler is first reported through OnError and then handed to
			// obj.SetHandlerError.
			ReportEventError(iwee);
			obj.SetHandlerError(iwee);
		}
	}
}

/// <summary>
/// Raises OnError directly, with no InvokeThrough and no try, using ce.S() and ce.c() for code and
/// description; unlike FireError it leaves Charset null.
/// </summary>
private void ReportEventError(EngineException ce)
{
  if (errorHandlers != null) 
  {	
  	Salsa20ErrorEventArgs e_err = 
  	new Salsa20ErrorEventArgs();		
  e_err._ErrorCode = ce.S();
  e_err._Description = ce.c();
    errorHandlers(this, e_err);
  }
}

/// <summary>
/// Created in the constructor before obj and passed to it; InvokeEvent locks it, so at most one
/// marshalled event per instance is waiting at a time.
/// </summary>
private object syncObj;
//<summary>If set to a valid <see cref="System.Threading.SynchronizationContext"/>, all event calls are sent through it.</summary>
[Browsable(true)]
[DefaultValue(null)]
[Description("If set to a valid Control, all event calls are synchronized through it.")]
public System.Threading.SynchronizationContext InvokeThrough{
  get { return invoker; }
  set { invoker = value; }
}
/// <summary>
/// Posts the handler call to InvokeThrough and blocks the firing thread until it has run. A handler
/// exception is kept and rethrown here, so the Fire methods' catch blocks see it.
/// </summary>
private void InvokeEvent(Delegate onEventDelegate, object onEventArgs)
{
	lock (syncObj)
	{
		bool finished = false;
		Exception handlerError = null;
		invoker.Post(
			delegate(object obj)
			{
				try {
					onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
				} catch (Exception ex) {
					// DynamicInvoke wraps a handler's exception in a TargetInvocationException, so
					// the inner one is kept and the Fire methods report the handler's own message.
					handlerError = ex.InnerException ?? ex;
				} finally {
					finished = true;
				}
			}
		, null);

		// Each pass calls ThreadWaiter.a with syncObj and 10. The loop ends only after the posted
		// callback has set finished, so the context must run that callback on a thread other than
		// this one.
		while (!finished) { ThreadWaiter.a(syncObj, 10); }
		if (handlerError != null) throw handlerError;
	}
}

/// <summary>
/// Holds the cipher state; the setting properties and the operation methods all forward to it.
/// </summary>
private BlockCipherWrapper obj;
//<summary>An object that can be used to synchronize access to this component.</summary>
[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[Description("Gets or sets an object that can be used to synchronize access to this component.")]
public Object SyncRoot
{
	get{ return obj.p(); }
	set{ obj.CB(value); }
}

//<summary>The Salsa20 algorithm.</summary>
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
[DefaultValue(Salsa20Algorithms.saXSALSA20)]
[Category("Salsa20")]
[Description("The Salsa20 algorithm.")]
public Salsa20Algorithms Algorithm {
	// Stored in the engine as a plain int; the getter casts it back, so an int with no named
	// member comes back as an unnamed enum value.
	get{
		try
		{
			return (Salsa20Algorithms) obj.GetParameter();
		}
				catch(EngineException ex)
		{
			// Only EngineException is wrapped, tagged with the component name; other exceptions
			// pass through unchanged. The setting accessors below use the same pattern.
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
	set{
		try
		{
			obj.SetParameter((int) value);
		}
				catch(EngineException ex)
		{
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
}

//<summary>The file to process.</summary>
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
[DefaultValue("")]
[Category("Salsa20")]
[Description("The file to process.")]
public string InputFile {
	get{
		try
		{
			return obj.GetInputFileName();
		}
				catch(EngineException ex)
		{
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
	// The setter goes through the CryptoCipher view of obj, unlike the getter.
	set{
		try
		{
			((CryptoCipher)obj).SetInputFileName(value);
		}
				catch(EngineException ex)
		{
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
}

//<summary>The message to process.</summary>
[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[Category("Salsa20")]
[Description("The message to process.")]
public byte[] InputMessageB {
	get{
		try
		{
			return obj.GetInputData();
		}
				catch(EngineException ex)
		{
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
	set{
		try
		{
			// The caller's array is cloned, so changing it afterwards doesn't alter the stored
			// input; null is passed on as null.
			obj.SetInputData(value == null ? null : (byte[])value.Clone());
		}
				catch(EngineException ex)
		{
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
}
/// <summary>
/// Same stored input as InputMessageB, shown as text: StringCodec converts using obj.S(), so
/// setting either property changes what the other returns.
/// </summary>
[Browsable(true)]
[DefaultValue("")]
[Description("The message to process.")]
[Category("Salsa20")]
public string InputMessage {
	get{
		try
		{
			return StringCodec.k(obj.GetInputData(), obj.S());
		}
				catch(EngineException ex)
		{
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
	set{
		try
		{
			obj.SetInputData(StringCodec.S(value, obj.S()));
		}
				catch(EngineException ex)
		{
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
}
/// <summary>
/// The array, offset and length go to ByteArrayHelper.p, and its result replaces the input data.
/// </summary>
public void SetInputMessage(byte[] value, int offset, int length)
{
	try
	{
		obj.SetInputData(ByteArrayHelper.p(value, offset, length));
	}
	catch (EngineException ex)
	{
		throw new IPWorksEncryptException(ex, "Salsa20");
	}
}

//<summary>The initialization vector (IV).</summary>
[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[Category("Salsa20")]
[Description("The initialization vector (IV).")]
public byte[] IVB {
	get{
		try
		{
			return obj.GetIv();
		}
				catch(EngineException ex)
		{
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
	set{
		try
		{
			// Cloned on the way in, as for InputMessageB.
			obj.SetIv(value == null ? null : (byte[])value.Clone());
		}
				catch(EngineException ex)
		{
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
}
/// <summary>
/// Text view of the same IV bytes as IVB, converted as in InputMessage.
/// </summary>
[Browsable(true)]
[DefaultValue("")]
[Description("The initialization vector (IV).")]
[Category("Salsa20")]
public string IV {
	get{
		try
		{
			return StringCodec.k(obj.GetIv(), obj.S());
		}
				catch(EngineException ex)
		{
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
	set{
		try
		{
			obj.SetIv(StringCodec.S(value, obj.S()));
		}
				catch(EngineException ex)
		{
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
}
public void SetIV(byte[] value, int offset, int length)
{
	try
	{
		// As in SetInputMessage, the result of ByteArrayHelper.p becomes the IV.
		obj.SetIv(ByteArrayHelper.p(value, offset, length));
	}
	catch (EngineException ex)
	{
		throw new IPWorksEncryptException(ex, "Salsa20");
	}
}

//<summary>The secret key for the symmetric algorithm.</summary>
[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[Category("Salsa20")]
[Description("The secret key for the symmetric algorithm.")]
public byte[] KeyB {
	get{
		try
		{
			return obj.GetKey();
		}
				catch(EngineException ex)
		{
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
	set{
		try
		{
			// Cloned on the way in, as for InputMessageB.
			obj.SetKey(value == null ? null : (byte[])value.Clone());
		}
				catch(EngineException ex)
		{
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
}
/// <summary>
/// Text view of the same key bytes as KeyB, converted as in InputMessage.
/// </summary>
[DefaultValue("")]
[Browsable(true)]
[Description("The secret key for the symmetric algorithm.")]
[Category("Salsa20")]
public string Key {
	get{
		try
		{
			return StringCodec.k(obj.GetKey(), obj.S());
		}
				catch(EngineException ex)
		{
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
	set{
		try
		{
			obj.SetKey(StringCodec.S(value, obj.S()));
		}
				catch(EngineException ex)
		{
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
}
public void SetKey(byte[] value, int offset, int length)
{
	try
	{
		obj.SetKey(ByteArrayHelper.p(value, offset, length));
	}
	catch (EngineException ex)
	{
		throw new IPWorksEncryptException(ex, "Salsa20");
	}
}

//<summary>A password to generate the Key and IV .</summary>
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
[DefaultValue("")]
[Category("Salsa20")]
[Description("A password to generate the Key and IV .")]
public string KeyPassword {
	get{
		try
		{
			return obj.GetKeyPassword();
		}
				catch(EngineException ex)
		{
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
	set{
		try
		{
			obj.SetKeyPassword(value);
		}
				catch(EngineException ex)
		{
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
}

//<summary>The output file when encrypting or decrypting.</summary>
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
[DefaultValue("")]
[Category("Salsa20")]
[Description("The output file when encrypting or decrypting.")]
public string OutputFile {
	get{
		try
		{
			return obj.GetOutputFileName();
		}
				catch(EngineException ex)
		{
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
	set{
		try
		{
			obj.SetOutputFileName(value);
		}
				catch(EngineException ex)
		{
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
}

//<summary>The output message after processing.</summary>
[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[ReadOnly(true)]
[Category("Salsa20")]
[Description("The output message after processing.")]
public byte[] OutputMessageB {
	get{
		try
		{
			return obj.GetOutput();
		}
				catch(EngineException ex)
		{
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
}
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[Browsable(false)]
[Description("The output message after processing.")]
[Category("Salsa20")]
[DefaultValue("")]
public string OutputMessage {
	// Text view of OutputMessageB's bytes, converted as in InputMessage.
	get{
		try
		{
			return StringCodec.k(obj.GetOutput(), obj.S());
		}
				catch(EngineException ex)
		{
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
}

//<summary>Indicates whether or not the component should overwrite files.</summary>
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
[DefaultValue(false)]
[Category("Salsa20")]
[Description("Indicates whether or not the component should overwrite files.")]
public bool Overwrite {
	get{
		try
		{
			return obj.GetOverwriteOutput();
		}
				catch(EngineException ex)
		{
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
	set{
		try
		{
			obj.SetOverwriteOutput(value);
		}
				catch(EngineException ex)
		{
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
}

//<summary>Whether input or output is hex encoded.</summary>
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
[DefaultValue(false)]
[Category("Salsa20")]
[Description("Whether input or output is hex encoded.")]
public bool UseHex {
	get{
		try
		{
			return obj.IsTextEncoded();
		}
				catch(EngineException ex)
		{
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
	set{
		try
		{
			obj.SetTextEncoded(value);
		}
				catch(EngineException ex)
		{
			throw new IPWorksEncryptException(ex, "Salsa20");
		}
	}
}




//<summary>Sets or retrieves a configuration setting.</summary>
public string Config(string configurationString) {
	
	
	// Four fixed keys are answered here without the license check or the engine; the match is
	// exact and case-sensitive.
	if (configurationString == "NodeID") return NodeIdProvider.W();
	else if (configurationString == "BuildInfo") return "24.0.9149"; 
	else if (configurationString == "MajorVersion") return "24"; 
	else if (configurationString == "LicenseInfo") return LicenseHelper.S(85, typeof(Salsa20), rtk, "");
	
	else if (configurationString.StartsWith("SetEditionAndPlat=", System.StringComparison.InvariantCulture))
	{
		LicenseHelper.H(configurationString.Substring("SetEditionAndPlat=".Length /*18*/));
		return "";
	}

	// This setting is not consumed here. When an '=' follows its first character, LicenseHelper.Y
	// runs with rtk, and the string still goes on to the engine below.
	if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase))
	{
		if (configurationString.IndexOf('=') > 0)
		{
			LicenseHelper.Y(rtk);
		}
	}

	// All other keys, gets and sets alike, need the license check to pass first.
	RTKCheck();
	try	
	{
		return obj.GetOrSetSetting(configurationString);
	}
	catch(EngineException ex)
	{
		throw new IPWorksEncryptException(ex, "Salsa20");
	}
}



//<summary>Decrypts the file.</summary>
public void Decrypt() {
	
	// RTKCheck sits outside the try, so its exception reaches the caller unwrapped and the engine
	// is not touched.
	RTKCheck();
	try	
	{
		obj.DecryptStreams();
	}
	catch(EngineException ex)
	{
		throw new IPWorksEncryptException(ex, "Salsa20");
	}
}


//<summary>Decrypts one block of data.</summary>
public byte[] DecryptBlock(byte[] inputBuffer) {
	
	RTKCheck();
	try	
	{
		return obj.TransformInverse(inputBuffer);
	}
	catch(EngineException ex)
	{
		throw new IPWorksEncryptException(ex, "Salsa20");
	}
}


//<summary>Encrypts the file.</summary>
public void Encrypt() {
	
	RTKCheck();
	try	
	{
		obj.EncryptStreams();
	}
	catch(EngineException ex)
	{
		throw new IPWorksEncryptException(ex, "Salsa20");
	}
}


//<summary>Encrypts one block of data.</summary>
public byte[] EncryptBlock(byte[] inputBuffer) {
	
	RTKCheck();
	try	
	{
		return obj.TransformForward(inputBuffer);
	}
	catch(EngineException ex)
	{
		throw new IPWorksEncryptException(ex, "Salsa20");
	}
}


//<summary>Resets the component.</summary>
public void Reset() {
	
	RTKCheck();
	try	
	{
		obj.Reset();
	}
	catch(EngineException ex)
	{
		throw new IPWorksEncryptException(ex, "Salsa20");
	}
}


//<summary>Sets the input stream.</summary>
public void SetInputStream(Stream inputStream) {
	
	RTKCheck();
	try	
	{
		// A non-null Stream is wrapped in a new StreamAdapter; null is passed on as null.
		obj.SetInputStream(inputStream == null ? null : new StreamAdapter(inputStream));
	}
	catch(EngineException ex)
	{
		throw new IPWorksEncryptException(ex, "Salsa20");
	}
}


//<summary>Sets the output stream.</summary>
public void SetOutputStream(Stream outputStream) {
	
	RTKCheck();
	try	
	{
		obj.SetOutputStream(outputStream == null ? null : new StreamAdapter(outputStream));
	}
	catch(EngineException ex)
	{
		throw new IPWorksEncryptException(ex, "Salsa20");
	}
}

	/// <summary>
	/// Shared by all instances as the LockContext key, since UnlockContext must receive the same
	/// object that locked the context.
	/// </summary>
	private static readonly object licenseManagerLock = new object();
	/// <summary>
	/// Set by the constructor argument, the RuntimeLicense setter or Salsa20ExtraValues, and passed
	/// to LicenseHelper.k by RTKCheck.
	/// </summary>
	private string rtk;
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DefaultValue("")]
    [Category("Salsa20")]
    public string RuntimeLicense
    {
	      get{
	      	  // A non-empty cached key is returned. Otherwise LicenseHelper.p is asked on each
	      	  // call and any exception from it is swallowed. Its result is cached, and "" is
	      	  // returned when it gave nothing.
	      	  if(rtk != null && rtk.Length > 0) return rtk;
		      int retVal = 0;
		      try{ rtk = LicenseHelper.p(85, typeof(Salsa20), ref retVal);} catch (Exception){}
		      return rtk == null ? "" : rtk;
      }
	      set{
	      	// Null and empty values are ignored. "-" is stored and then cleared by the next line,
	      	// so setting "-" resets rtk to null. A key set after RTKCheck has passed is not
	      	// checked again, since rtk_pass stays true.
	      	if(value != null && value.Length > 0) {
	      	rtk = value;
	      }
	      	if(value == "-") rtk = null;
	      }
    }
    /// <summary>
    /// License returned by LicenseManager.Validate in the constructor's last branch; disposed and
    /// cleared in MyDispose.
    /// </summary>
    private License lob;
	private bool rtk_pass = false;
	/// <summary>
	/// rtk_pass is set only after LicenseHelper.k returns, so a check that throws is retried by the
	/// next operation, and a passed one never runs again.
	/// </summary>
	private void RTKCheck()
	{
		if(rtk_pass) return;
		LicenseHelper.k(85, typeof(Salsa20), rtk);
		rtk_pass = true;
	}

    //<summary>Creates a new Salsa20 instance.</summary>
    public Salsa20() : this(null, null)
    {}

    //<summary>Creates a new Salsa20 instance.</summary>
    public Salsa20(string rtk) : this(null, rtk)
    {}

    //<summary>Creates a new Salsa20 instance.</summary>
    public Salsa20(System.ComponentModel.IContainer container) : this(container, null)
    {}

    
    public Salsa20(System.ComponentModel.IContainer container, string rtk)
    {
    	if (container != null) container.Add(this);
        
        try
        {
	        // syncObj must exist before obj, which receives it.
	        syncObj = new object();
	        obj = new BlockCipherWrapper(this, syncObj);
    		// Seeds each engine setting in turn. An EngineException swallowed here leaves the
    		// remaining settings unset, and construction continues.
    		obj.p("IPWorksEncrypt");obj.xz("9149");obj.SetParameter(1);((CryptoCipher)obj).SetInputFileName("");obj.SetInputData(new byte[0]);obj.SetIv(new byte[0]);obj.SetKey(new byte[0]);obj.SetKeyPassword("");obj.SetOutputFileName(""); obj.SetOverwriteOutput(false); obj.SetTextEncoded(false);
        }catch(EngineException) {}


        
        // An explicit key is checked at once, so a rejected key makes the constructor itself
        // throw.
        if(rtk != null)
        {
        	this.rtk = rtk;
        	RTKCheck();
        }
        
        else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode != LicenseUsageMode.Designtime)
        {
	      // The global LicenseManager context is swapped to a RuntimeLicenseContext, locked, used
	      // for Validate and restored in finally. Locking typeof(LicenseManager) keeps two
	      // instances from interleaving the swap. Validation errors are swallowed and lob stays
	      // null.
	      lock (typeof(LicenseManager))
	      {
		      LicenseContext currentContext = LicenseManager.CurrentContext;
		      try
		      {
		      	    LicenseManager.CurrentContext = new RuntimeLicenseContext();
			        LicenseManager.LockContext(licenseManagerLock);
			        LicenseManager.Validate(typeof(Salsa20), this);
		      }
		      catch (Exception){}
		      finally
		      {
			        LicenseManager.UnlockContext(licenseManagerLock);
			        LicenseManager.CurrentContext = currentContext;
		      }
	      }
	    }
        else
        {
          // Validate calls Salsa20ExtraValues.GetLicense and throws a LicenseException if that
          // returns null, which happens only for a null context.
          lob = LicenseManager.Validate(typeof(Salsa20), this);
        }
        
        
    }
    
    /// <summary>
    /// lob is nulled after disposal so a repeated Dispose skips it; obj is disposed whenever it is
    /// set.
    /// </summary>
    private void MyDispose()
	{
	    if (lob != null)
	    {
	      lob.Dispose();
	      lob = null;
	    }
	    if (obj != null) obj.Dispose();
	}

    /// <summary>
    /// base.Dispose sits in finally, so it still runs if MyDispose throws; MyDispose runs whatever
    /// the disposing flag.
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

    
    
    /// <summary>
    /// The setter discards its value and the getter returns a fixed string.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("IPWorks Encrypt 2024 - www.component-vendor.example")]
    [ParenthesizePropertyName(true)]
    [Editor(typeof(AboutSalsa20TypeEditor), typeof(UITypeEditor))] 
    public string About
    {
	      get{ return "IPWorks Encrypt 2024 [Build 9149]"; }
	      set{  }
    }

    
    /// <summary>
    /// InvokeThrough's backing field; while null, every event runs on the firing thread.
    /// </summary>
    private SynchronizationContext invoker;
}

/// <summary>
/// License provider named by Salsa20's LicenseProvider attribute, called through
/// LicenseManager.Validate.
/// </summary>
internal sealed class Salsa20ExtraValues : LicenseProvider
{
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
  {
  	License licToReturn = null;
  	// A null context yields null, which makes LicenseManager.Validate throw.
  	if (context == null) return null;
  	// At runtime a saved key is wrapped as Encoding.Default bytes plus a trailing NUL and returned
  	// at once.
  	if(context.UsageMode == LicenseUsageMode.Runtime)
  	{
  		string rtk = null;
  		try{ rtk = context.GetSavedLicenseKey(type, null);}catch (Exception){}
  		if(rtk != null)
  		{
  			licToReturn = new EmbeddedLicense(System.Text.Encoding.Default.GetBytes(rtk+"\0"));
  			// instance must be a Salsa20; the key is pushed into RuntimeLicense so RTKCheck passes
  			// it to LicenseHelper.k.
  			Salsa20 c = (Salsa20)instance; ((Salsa20)c).RuntimeLicense = rtk;
  		}	
  		if(licToReturn != null) return licToReturn;
 	}
 	// Reached at design time or when no key was saved; a key from LicenseHelper.p is saved into
 	// the context when found.
 	if(licToReturn == null) 
 	{
  		string rtk = null;
		int retVal = 0;
		try{ rtk = LicenseHelper.p(85, type, ref retVal);} catch (Exception){}
  		if(rtk != null) context.SetSavedLicenseKey(type, rtk);
  	}
  	// An empty EmbeddedLicense is returned either way, so validation doesn't fail here.
  	return new EmbeddedLicense(null);
  }
}
//<summary>Provides event data for the Salsa20Error event.</summary>
public class Salsa20ErrorEventArgs : EventArgs
{
	//<summary>The error code.</summary>
	public int ErrorCode {
		get{ 
		return _ErrorCode;
		}
	}
	//<summary>The error description.</summary>
	public string Description {
		get{ 
		return _Description;
		}
	}

  /// <summary>
  /// Set by FireError from obj.S(); internal, so handlers outside the assembly cannot read it.
  /// </summary>
  internal string Charset = null;

	/// <summary>
	/// Written only inside the assembly; the public getters expose them read-only, defaulting to 0
	/// and null.
	/// </summary>
	internal int _ErrorCode = 0;
	internal string _Description = null;
}
//<summary>Provides event data for the Salsa20Progress event.</summary>
public class Salsa20ProgressEventArgs : EventArgs
{
	//<summary>The number of bytes processed.</summary>
	public long BytesProcessed {
		get{ 
		return _BytesProcessed;
		}
	}
	//<summary>The percentage of the file that has been processed.</summary>
	public int PercentProcessed {
		get{ 
		return _PercentProcessed;
		}
	}

  /// <summary>
  /// Set by FireProgress from obj.S(); internal like the error args' Charset.
  /// </summary>
  internal string Charset = null;

	/// <summary>
	/// Filled by FireProgress and exposed read-only; both default to 0.
	/// </summary>
	internal long _BytesProcessed = 0;
	internal int _PercentProcessed = 0;
}
}
