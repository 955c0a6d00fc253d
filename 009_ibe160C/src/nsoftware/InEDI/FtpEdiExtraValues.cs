/*
 * Wraps an internal EDI writing engine, ibe160C.EdiWriterEngine, as a .NET Component named
 * Ediwriter. Every public property and method forwards to the engine held in obj and rethrows
 * engine failures as InEDIEdiwriterException. FireError, FireOutput and FireWarning fill
 * event-args objects and call subscribers, either directly or marshalled through a Windows Forms
 * control. The constructor runs the license check through LicenseManager and the
 * EdiwriterExtraValues provider, and if that check does not set rtk_pass, the first public method
 * call registers the runtime key instead. A matching license provider and About editor for
 * Edireader, and exception and event-args types for an Ftp component, are declared alongside.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;

namespace nsoftware.InEDI {

/// <summary>
/// License provider for Edireader. A null context returns null. At runtime a saved key becomes an
/// ibe160C.Y built from the key's bytes and is also copied into the instance's RuntimeLicense.
/// Otherwise a key is fetched from ibe160C.n.E with 11 and saved into the context, and a license
/// built with a null ibe160C.b is returned.
/// </summary>
internal sealed class EdireaderExtraValues : LicenseProvider {
	public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
		// Passed by ref to ibe160C.n.E, and its value is not read afterwards.
		int m = 0;
		// Set only when a saved key is found, and in that case the runtime branch returns it at
		// once, so lob is still null whenever the check below is reached.
		ibe160C.Y lob = null;
		String text = null;
		if(context == null)
			return null;
		if(context.UsageMode == LicenseUsageMode.Runtime) {
			text = null;
			try {
				// A SecurityException leaves text null, so control falls through to the
				// key-fetching path below.
				text = context.GetSavedLicenseKey(type, null); }
			catch(System.Security.SecurityException) {}
			if(text != null) {
				// A trailing NUL is appended before the Encoding.Default conversion, so a
				// three-character ASCII key such as "ABC" becomes 4 bytes.
				lob = new ibe160C.Y(System.Text.Encoding.Default.GetBytes(text + "\0"));
				((Edireader) instance).RuntimeLicense = text; }
			if(lob != null)
				return lob; }
		if(lob == null) {
			text = null;
			try {
				// Any exception leaves text null, and then nothing is saved into the context.
				text = ibe160C.n.E(11,  type, ref m); }
			catch(Exception) {}
			if(text != null)
				context.SetSavedLicenseKey(type, text); }
		// Reached whenever no saved runtime key was returned. The result does not depend on
		// whether a key was fetched and saved above.
		return new ibe160C.Y((ibe160C.b) null); }
}

[ComVisible(false)]
	public class AboutEdireaderTypeEditor : ibe160C.I {
		public AboutEdireaderTypeEditor() {}
		public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
			return be(11, context, provider, value); }
	}



/// <summary>
/// Public exception type for Ediwriter failures. All constructors chain to InEDIException, and the
/// protected serialization constructor lets [Serializable] deserialization rebuild it.
/// </summary>
[Serializable()]
public class
InEDIEdiwriterException : InEDIException {
    public
    InEDIEdiwriterException() : base() { }

    public
    InEDIEdiwriterException(String msg) : base(msg) { }

    public
    InEDIEdiwriterException(String msg, Exception e) : base(msg, e) { }

    protected
    InEDIEdiwriterException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        : base(info, context) { }

    /// <summary>
    /// Adds no fields of its own. It only forwards to the base, under a demand for
    /// serialization-formatter permission.
    /// </summary>
    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
	public override void
		GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
		base.GetObjectData(info, context); }

    /// <summary>
    /// Wraps the internal error type so public callers never catch ibe160C.EdiEngineException directly.
    /// </summary>
    internal
    InEDIEdiwriterException(ibe160C.EdiEngineException e) : base(e) { }
}

/// <summary>
/// Arguments for OnError. The fields are internal, so only this assembly fills them, and
/// subscribers read them through get-only properties.
/// </summary>
public class
EdiwriterErrorEventArgs : EventArgs {
	internal String Charset = null;
	
	internal int _ErrorCode = 0;
	public int ErrorCode {
		get { return _ErrorCode; }
	}
	internal String _Description = null;
	public String Description {
		get { return _Description; }
	}
}

/// <summary>
/// Arguments for OnOutput. They hold the raw bytes of the completed segment and the engine's
/// charset at the time of firing.
/// </summary>
public class
EdiwriterOutputEventArgs : EventArgs {
	internal String Charset = null;
	
	internal byte[] _OutputDataB = null;
	public byte[] OutputDataB {
		get { return _OutputDataB; }
	}
	/// <summary>
	/// Computed on every read by passing _OutputDataB and Charset to ibe160C.Kb.U. Nothing is
	/// cached, so repeated reads repeat the work.
	/// </summary>
	public String OutputData {
		get { return ibe160C.Kb.U(_OutputDataB, Charset); }
	}
}

/// <summary>
/// Arguments for OnWarning. They describe a validation warning by code, message, segment number and
/// tag, segment and element error codes, and element position. Fields not set stay 0 or null.
/// </summary>
public class
EdiwriterWarningEventArgs : EventArgs {
	internal String Charset = null;
	
	internal int _WarnCode = 0;
	public int WarnCode {
		get { return _WarnCode; }
	}
	internal String _Message = null;
	public String Message {
		get { return _Message; }
	}
	internal int _SegmentNumber = 0;
	public int SegmentNumber {
		get { return _SegmentNumber; }
	}
	internal String _SegmentTag = null;
	public String SegmentTag {
		get { return _SegmentTag; }
	}
	internal String _SegmentErrorCode = null;
	public String SegmentErrorCode {
		get { return _SegmentErrorCode; }
	}
	internal String _ElementErrorCode = null;
	public String ElementErrorCode {
		get { return _ElementErrorCode; }
	}
	internal int _ElementPosition = 0;
	public int ElementPosition {
		get { return _ElementPosition; }
	}
}

/// <summary>
/// The LicenseProvider attribute makes LicenseManager.Validate(typeof(Ediwriter), ...) use
/// EdiwriterExtraValues. The class also implements ibe160C.Ivt, and the constructor passes this
/// instance to the engine.
/// </summary>
[LicenseProvider(typeof(EdiwriterExtraValues))]
[System.ComponentModel.DefaultEvent("OnWarning")]
public class
Ediwriter
	 : System.ComponentModel.Component, ibe160C.Ivt {

    public delegate void
    OnErrorHandler(object sender, EdiwriterErrorEventArgs e);
  
    public delegate void
    OnOutputHandler(object sender, EdiwriterOutputEventArgs e);
  
    public delegate void
    OnWarningHandler(object sender, EdiwriterWarningEventArgs e);
  
	/// <summary>
	/// The engine every member forwards to. It is built with this component and syncObj, and it can
	/// be null if its constructor threw inside the swallowed try block.
	/// </summary>
	private ibe160C.EdiWriterEngine obj;

	/// <summary>
	/// Lock shared with the engine. The Fire methods hold it while they wait for a handler
	/// marshalled through invoker.
	/// </summary>
	private object syncObj;

	/// <summary>
	/// When set and InvokeRequired is true, event handlers run on this control's thread through
	/// BeginInvoke instead of on the calling thread.
	/// </summary>
	private System.Windows.Forms.Control invoker;

	/// <summary>
	/// Static key for LockContext and UnlockContext, so every Ediwriter instance uses the same key
	/// while it swaps the license context.
	/// </summary>
	private static readonly Object licenseManagerLock = new object();

	private static Object httpCtx = null;

	private static Object GetHttpContextBase() {
		return null; }

	/// <summary>
	/// Because GetHttpContextBase returns null, this returns httpCtx when that is non-null and null
	/// otherwise. Any exception also yields null.
	/// </summary>
	private static Object GetHttpContext() {
		try { return (Object) ((httpCtx != null) ? httpCtx : GetHttpContextBase()); }
		catch { return (Object) null; } }

	/// <summary>
	/// The three shorter constructors all chain to the container-and-key constructor, passing null
	/// for the part they omit.
	/// </summary>
	public Ediwriter() : this(null, null) { }

	public Ediwriter(String rtk) : this(null, rtk) { }

	public Ediwriter(System.ComponentModel.IContainer container) : this(container, null) { }

	/// <summary>
	/// After the engine is set up, licensing follows the first matching case. If ibe160C.um.T() is
	/// true, rtk_pass is set. If a key is given, it is registered and the flag is set. In an HTTP
	/// context at runtime, validation runs under a temporary context and its failures are
	/// swallowed, leaving lob null and rtk_pass false. Otherwise Validate's result is kept in lob,
	/// and an invalid license throws LicenseException out of the constructor.
	/// </summary>
	public Ediwriter(System.ComponentModel.IContainer container, String rtk) {
		if(container != null)
			container.Add(this);
		// Seeds the default settings: the standard, write mode and schema format are 0 and the
		// output file is empty. A EdiEngineException thrown here is swallowed, so obj can be set but only partly
		// initialised, or stay null if the EdiWriterEngine constructor itself throws.
		try {
			syncObj = new System.Object();
			obj = new ibe160C.EdiWriterEngine(this, syncObj);
			obj.SetEDIStandard(0);
			obj.SetFileWriteMode(0);
			obj.SetOutputFile("");
			obj.SetSchemaFormat(0); }
		catch(ibe160C.EdiEngineException) {
			}
		if(ibe160C.um.T()) {
			rtk_pass = true; }
		else if(rtk != null) {
			// Registers the caller's key with ibe160C.n.s using 19, the value this class uses in
			// every call of that kind.
			this.rtk = rtk; ibe160C.n.s(19,  typeof(Ediwriter), rtk); rtk_pass = true; }
		else if((GetHttpContext() != null) && (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
			// Locking on the LicenseManager type serializes the process-wide CurrentContext swap
			// across threads. tmpctx is restored in finally, so the replacement ibe160C.f context
			// never outlives this block, even when Validate throws.
			lock(typeof(System.ComponentModel.LicenseManager)) {
				System.ComponentModel.LicenseContext tmpctx = System.ComponentModel.LicenseManager.CurrentContext;
				try {
					System.ComponentModel.LicenseManager.CurrentContext = new ibe160C.f();
					// LockContext stops other code from changing CurrentContext until the matching
					// UnlockContext in finally.
					System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
					System.ComponentModel.LicenseManager.Validate(typeof(Ediwriter), this); }
				catch (Exception) {
				}
				finally {
					System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
					System.ComponentModel.LicenseManager.CurrentContext = tmpctx; } } }
		else {
			lob = System.ComponentModel.LicenseManager.Validate(typeof(Ediwriter), this); } }

    /// <summary>
    /// Disposes the license and then the engine. lob is nulled so a repeated call skips it, but obj
    /// is not nulled, so a second Dispose calls obj.Dispose again.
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
	/// Runtime key given to the constructor, set through RuntimeLicense, or fetched by the
	/// RuntimeLicense getter. The rtk_pass checks register it.
	/// </summary>
	private String rtk = null;

	/// <summary>
	/// Becomes true once the constructor's license case or a first public call has registered the
	/// key. After that, every public method skips registration.
	/// </summary>
	private bool rtk_pass = false;

    [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
	[System.ComponentModel.Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[System.ComponentModel.Category("EDIWriter")]
	[System.ComponentModel.DefaultValue("")]
    public String RuntimeLicense {
        // Returns the cached key when it is non-empty. Otherwise it stores whatever
        // ibe160C.n.E(19, ...) returns, including null. An exception leaves rtk as it was, and
        // null is reported as "".
        get {
			if(rtk != null && rtk.Length > 0) return rtk;
			try {
				int m = 0;
				rtk = ibe160C.n.E(19,  typeof(Ediwriter), ref m); }
			catch(Exception) {}
            return (rtk == null) ? ("") : (rtk); }
		// Null or empty values are ignored, so assigning "" keeps the previous key. Assigning "-"
		// first stores "-" and then the next line nulls it, clearing the key.
		set {
			if(value != null && value.Length > 0) rtk = value;
			if(value == "-") rtk = null; }
      }

    /// <summary>
    /// MyDispose runs first, and base.Dispose sits in finally so Component cleanup still happens if
    /// disposing the license or engine throws.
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
	/// Holds the license only from the constructor's final LicenseManager.Validate branch. It stays
	/// null on the other branches.
	/// </summary>
	private License lob = null;

	[System.ComponentModel.Editor(typeof(AboutEdiwriterTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
	[System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
	[System.ComponentModel.DefaultValue("EDI Integrator 2016 - www.componentvendor.example")]
	[System.ComponentModel.ParenthesizePropertyName(true)]
	public String About {
		// The getter returns a fixed text, and the setter discards every assignment, so the
		// property only serves as the hook for the About editor.
		get { return "EDI Integrator 2016 [Build 7259]"; }
		set { }
	}

	[System.ComponentModel.Description("Information about errors during data delivery.")]
	public 

	event OnErrorHandler OnError {
		// MethodImplOptions.Synchronized locks the instance during add and remove, so concurrent
		// subscribers do not lose each other's delegates.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add { onErrorHandler += value; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove { onErrorHandler -= value; }
	}

	private OnErrorHandler onErrorHandler = null;

	[System.ComponentModel.Description("Fires whenever a segment is complete.")]
	public 

	event OnOutputHandler OnOutput {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add { onOutputHandler += value; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove { onOutputHandler -= value; }
	}

	private OnOutputHandler onOutputHandler = null;

	[System.ComponentModel.Description("Fires whenever a validation warning is encountered.")]
	public 

	event OnWarningHandler OnWarning {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add { onWarningHandler += value; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove { onWarningHandler -= value; }
	}

	private OnWarningHandler onWarningHandler = null;

	/// <summary>
	/// Null by default. With it null, every handler runs synchronously on whichever thread calls a
	/// Fire method.
	/// </summary>
	[
	System.ComponentModel.DefaultValue((string)null),
	System.ComponentModel.Browsable(true),
	System.ComponentModel.Description("If set to a valid Control, all event calls are synchronized through it.")]
	public System.Windows.Forms.Control InvokeThrough {
		get { return invoker; }
		set { invoker = value; }
	}

	[
	System.ComponentModel.Browsable(false),
	System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component."),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public object SyncRoot {
		// Both accessors cast obj to ibe160C.um. The getter returns GetSyncRoot(), and the setter
		// passes the value to P.
		get { return ((ibe160C.um) obj).GetSyncRoot(); }
		set { ((ibe160C.um) obj).P(value); }
	}



    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireError(int errorCode, String description) {
		if(onErrorHandler != null) {
  			EdiwriterErrorEventArgs e = new EdiwriterErrorEventArgs();
			e.Charset = ((ibe160C.um) obj).GetCharset();
			e._ErrorCode = errorCode;
			e._Description = description;
			try {
				if(invoker != null && invoker.InvokeRequired) {
                    lock(syncObj) {
                        // syncObj is held for the whole marshalled call. The loop polls
                        // IsCompleted and calls ibe160C.wx.J with syncObj and 10 between checks.
                        IAsyncResult asyncResult = invoker.BeginInvoke(onErrorHandler, new object[] {this, e});
					    while (!asyncResult.IsCompleted) ibe160C.wx.J(syncObj, 10); 
					    // EndInvoke rethrows any exception the handler raised on the control's
					    // thread, so that exception reaches the catch below like a direct call's
					    // would.
					    invoker.EndInvoke(asyncResult);
                        }
				} else
					onErrorHandler(this, e);
			}
			catch (Exception ex) {
				ibe160C.EdiEngineException error = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message); 
				obj.z(error); } } } 
    
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireOutput(byte[] outputData) {
		// Same flow as FireError. The args get the engine's charset, so OutputData on the args is
		// computed with it.
		if(onOutputHandler != null) {
  			EdiwriterOutputEventArgs e = new EdiwriterOutputEventArgs();
			e.Charset = ((ibe160C.um) obj).GetCharset();
			e._OutputDataB = outputData;
			try {
				if(invoker != null && invoker.InvokeRequired) {
                    lock(syncObj) {
                        IAsyncResult asyncResult = invoker.BeginInvoke(onOutputHandler, new object[] {this, e});
					    while (!asyncResult.IsCompleted) ibe160C.wx.J(syncObj, 10); 
					    invoker.EndInvoke(asyncResult);
                        }
				} else
					onOutputHandler(this, e);
			}
			catch (Exception ex) {
				ibe160C.EdiEngineException error = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message); 
				// The follow-up OnError call runs on the current thread, not through invoker, and
				// its args are left with a null Charset. Any exception it throws escapes before
				// obj.z is reached.
				if(onErrorHandler != null) {
					EdiwriterErrorEventArgs e2 = new EdiwriterErrorEventArgs();
					e2._ErrorCode = error.U();
					e2._Description = error.w();
					onErrorHandler(this, e2); }
				// Runs after any OnError subscriber has seen the error, so a handler failure is
				// reported both to subscribers and to the engine.
				obj.z(error); } } } 
    
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireWarning(int warnCode, String message, int segmentNumber, String segmentTag, String segmentErrorCode, String elementErrorCode, int elementPosition) {
		// Same pattern as FireOutput. All seven warning values are copied into the args before the
		// handler runs.
		if(onWarningHandler != null) {
  			EdiwriterWarningEventArgs e = new EdiwriterWarningEventArgs();
			e.Charset = ((ibe160C.um) obj).GetCharset();
			e._WarnCode = warnCode;
			e._Message = message;
			e._SegmentNumber = segmentNumber;
			e._SegmentTag = segmentTag;
			e._SegmentErrorCode = segmentErrorCode;
			e._ElementErrorCode = elementErrorCode;
			e._ElementPosition = elementPosition;
			try {
				if(invoker != null && invoker.InvokeRequired) {
                    lock(syncObj) {
                        IAsyncResult asyncResult = invoker.BeginInvoke(onWarningHandler, new object[] {this, e});
					    while (!asyncResult.IsCompleted) ibe160C.wx.J(syncObj, 10); 
					    invoker.EndInvoke(asyncResult);
                        }
				} else
					onWarningHandler(this, e);
			}
			catch (Exception ex) {
				ibe160C.EdiEngineException error = new ibe160C.EdiEngineException(ex, -1, "External application error: " + ex.Message); 
				if(onErrorHandler != null) {
					EdiwriterErrorEventArgs e2 = new EdiwriterErrorEventArgs();
					e2._ErrorCode = error.U();
					e2._Description = error.w();
					onErrorHandler(this, e2); }
				obj.z(error); } } } 
    

    [System.ComponentModel.DefaultValue(EdiwriterEDIStandards.esX12)]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("EDIWriter")]
    [System.ComponentModel.Description("The document format.")]
	public EdiwriterEDIStandards EDIStandard  {
        get {
			try {
	    		// Each property wraps the worker's EdiEngineException in InEDIEdiwriterException, so callers see
	    		// one exception type. The integer from the worker is cast to the enum unchecked,
	    		// so values outside it pass through.
	    		return (EdiwriterEDIStandards) ((ibe160C.Ivq) obj).GetEDIStandard(); } 
			catch(ibe160C.EdiEngineException pae) {
		    	throw new InEDIEdiwriterException(pae); } } 
        set {
			try {
				// The enum goes to the engine as an int with no range check here, so any rejection
				// comes from the engine and surfaces as InEDIEdiwriterException.
				obj.SetEDIStandard((int)value); }
			catch(ibe160C.EdiEngineException pae) {
		    	throw new InEDIEdiwriterException(pae); } } } 

    [System.ComponentModel.DefaultValue(EdiwriterFileWriteModes.fwmCreate)]
    [System.ComponentModel.Description("Controls how the output file is opened.")]
    [System.ComponentModel.Category("EDIWriter")]
    [System.ComponentModel.Browsable(true)]
	public EdiwriterFileWriteModes FileWriteMode  {
        get {
			try {
	    		// Same unchecked enum cast as EDIStandard. Failures are wrapped in the same way.
	    		return (EdiwriterFileWriteModes) obj.GetFileWriteMode(); } 
			catch(ibe160C.EdiEngineException pae) {
		    	throw new InEDIEdiwriterException(pae); } } 
        set {
			try {
				obj.SetFileWriteMode((int)value); }
			catch(ibe160C.EdiEngineException pae) {
		    	throw new InEDIEdiwriterException(pae); } } } 

    [System.ComponentModel.Category("EDIWriter")]
    [System.ComponentModel.ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Description("Contains the output data.")]
	public byte[] OutputDataB  {
        get {
			try {
	    		// Returns the array from GetOutputDataB as given by the engine. Having no setter
	    		// makes this property read-only here.
	    		return (byte[]) obj.GetOutputDataB(); } 
			catch(ibe160C.EdiEngineException pae) {
		    	throw new InEDIEdiwriterException(pae); } } } 

    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Description("Contains the output data.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Category("EDIWriter")]
	public String OutputData  {
        get {
			try {
	    		// Built on each read from the engine's current bytes and charset through
	    		// ibe160C.Kb.U, so its value follows later writes.
	    		return (String) ibe160C.Kb.U(obj.GetOutputDataB(), ((ibe160C.um) obj).GetCharset()); } 
			catch(ibe160C.EdiEngineException pae) {
		    	throw new InEDIEdiwriterException(pae); } } } 


    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Description("Specifies the name of the EDI file to write to.")]
    [System.ComponentModel.Category("EDIWriter")]
    [System.ComponentModel.Browsable(true)]
	public String OutputFile  {
        get {
			try {
	    		return (String) obj.GetOutputFile(); } 
			catch(ibe160C.EdiEngineException pae) {
		    	throw new InEDIEdiwriterException(pae); } } 
        set {
			try {
				// Any value, including null or "", goes straight to the engine. The constructor
				// itself seeds "".
				obj.SetOutputFile((String) value); }
			catch(ibe160C.EdiEngineException pae) {
		    	throw new InEDIEdiwriterException(pae); } } } 

    [System.ComponentModel.Description("The format of the schema file.")]
    [System.ComponentModel.DefaultValue(EdiwriterSchemaFormats.schemaAutomatic)]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("EDIWriter")]
	public EdiwriterSchemaFormats SchemaFormat  {
        get {
			try {
	    		return (EdiwriterSchemaFormats) ((ibe160C.Ivq) obj).GetSchemaFormat(); } 
			catch(ibe160C.EdiEngineException pae) {
		    	throw new InEDIEdiwriterException(pae); } } 
        set {
			try {
				// The enum goes to the engine as an int, with the same unchecked casts and
				// wrapping as the other enum properties.
				obj.SetSchemaFormat((int)value); }
			catch(ibe160C.EdiEngineException pae) {
		    	throw new InEDIEdiwriterException(pae); } } } 

    [System.ComponentModel.Description("What to append after each segment delimiter.")]
    [System.ComponentModel.DefaultValue(EdiwriterSuffixes.suffixNone)]
    [System.ComponentModel.Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Category("EDIWriter")]
	public EdiwriterSuffixes Suffix  {
        // Browsable(false) together with Hidden means the designer neither shows nor serializes
        // this property. It can only be set in code.
        get {
			try {
	    		return (EdiwriterSuffixes) obj.GetSuffix(); } 
			catch(ibe160C.EdiEngineException pae) {
		    	throw new InEDIEdiwriterException(pae); } } 
        set {
			try {
				obj.SetSuffix((int)value); }
			catch(ibe160C.EdiEngineException pae) {
		    	throw new InEDIEdiwriterException(pae); } } } 

public void
	CompileSchema(String xsdSchema, String binSchema) {
		// Same guard as every public method. On the first call without rtk_pass, it registers rtk,
		// which may be null, and then sets the flag. The guard sits outside the try block, so an
		// exception from ibe160C.n.s is not wrapped and leaves the flag false, and the next call
		// retries the registration.
		if(!rtk_pass) { ibe160C.n.s(19,  typeof(Ediwriter), rtk); rtk_pass = true; }		try {
			obj.CompileSchema(xsdSchema, binSchema); } 
		catch(ibe160C.EdiEngineException pae) {
		    throw new InEDIEdiwriterException(pae); } } 

public String
	Config(String configurationString) {
		if(!rtk_pass) { ibe160C.n.s(19,  typeof(Ediwriter), rtk); rtk_pass = true; }
		// "NodeID" is answered locally and never reaches obj.Config. It is still subject to the key
		// registration above.
		if(configurationString == "NodeID") return ibe160C.J.m();
		// The "NodeID" test is an exact, case-sensitive comparison, so a string such as "nodeid"
		// is forwarded to the engine.
		try {
			return obj.Config(configurationString); } 
		catch(ibe160C.EdiEngineException pae) {
		    throw new InEDIEdiwriterException(pae); } } 

public void
	CreateFunctionalGroupFooter() {
		// The header, footer and segment methods forward with no argument or ordering checks in
		// this class, so any sequencing rule is enforced only by what the engine throws.
		if(!rtk_pass) { ibe160C.n.s(19,  typeof(Ediwriter), rtk); rtk_pass = true; }		try {
			obj.CreateFunctionalGroupFooter(); } 
		catch(ibe160C.EdiEngineException pae) {
		    throw new InEDIEdiwriterException(pae); } } 

public void
	CreateInterchangeFooter() {
		if(!rtk_pass) { ibe160C.n.s(19,  typeof(Ediwriter), rtk); rtk_pass = true; }		try {
			obj.CreateInterchangeFooter(); } 
		catch(ibe160C.EdiEngineException pae) {
		    throw new InEDIEdiwriterException(pae); } } 

public void
	CreateTransactionFooter() {
		if(!rtk_pass) { ibe160C.n.s(19,  typeof(Ediwriter), rtk); rtk_pass = true; }		try {
			obj.CreateTransactionFooter(); } 
		catch(ibe160C.EdiEngineException pae) {
		    throw new InEDIEdiwriterException(pae); } } 

public String
	DisplaySchemaInfo() {
		if(!rtk_pass) { ibe160C.n.s(19,  typeof(Ediwriter), rtk); rtk_pass = true; }		try {
			return obj.DisplaySchemaInfo(); } 
		catch(ibe160C.EdiEngineException pae) {
		    throw new InEDIEdiwriterException(pae); } } 

public void
	EndElement() {
		if(!rtk_pass) { ibe160C.n.s(19,  typeof(Ediwriter), rtk); rtk_pass = true; }		try {
			obj.EndElement(); } 
		catch(ibe160C.EdiEngineException pae) {
		    throw new InEDIEdiwriterException(pae); } } 

public void
	EndSegment() {
		if(!rtk_pass) { ibe160C.n.s(19,  typeof(Ediwriter), rtk); rtk_pass = true; }		try {
			obj.EndSegment(); } 
		catch(ibe160C.EdiEngineException pae) {
		    throw new InEDIEdiwriterException(pae); } } 

public void
	Flush() {
		if(!rtk_pass) { ibe160C.n.s(19,  typeof(Ediwriter), rtk); rtk_pass = true; }		try {
			obj.Flush(); } 
		catch(ibe160C.EdiEngineException pae) {
		    throw new InEDIEdiwriterException(pae); } } 

public void
	LoadSchema(String fileName) {
		if(!rtk_pass) { ibe160C.n.s(19,  typeof(Ediwriter), rtk); rtk_pass = true; }		try {
			obj.LoadSchema(fileName); } 
		catch(ibe160C.EdiEngineException pae) {
		    throw new InEDIEdiwriterException(pae); } } 

public void
	LoadSchemaStream(System.IO.Stream schemaStream) {
		if(!rtk_pass) { ibe160C.n.s(19,  typeof(Ediwriter), rtk); rtk_pass = true; }		try {
			// A cast from Stream to ibe160C.EngineStream. A stream that is not that type throws
			// InvalidCastException, which is not wrapped in InEDIEdiwriterException.
			obj.LoadSchemaStream((ibe160C.EngineStream) schemaStream); } 
		catch(ibe160C.EdiEngineException pae) {
		    throw new InEDIEdiwriterException(pae); } } 

public void
	RepeatElement() {
		if(!rtk_pass) { ibe160C.n.s(19,  typeof(Ediwriter), rtk); rtk_pass = true; }		try {
			obj.RepeatElement(); } 
		catch(ibe160C.EdiEngineException pae) {
		    throw new InEDIEdiwriterException(pae); } } 

public void
	Reset() {
		if(!rtk_pass) { ibe160C.n.s(19,  typeof(Ediwriter), rtk); rtk_pass = true; }		try {
			// The public Reset maps onto the engine's DoReset. Only its exceptions are wrapped.
			obj.DoReset(); } 
		catch(ibe160C.EdiEngineException pae) {
		    throw new InEDIEdiwriterException(pae); } } 

public void
	SetOutputStream(System.IO.Stream outputStream) {
		if(!rtk_pass) { ibe160C.n.s(19,  typeof(Ediwriter), rtk); rtk_pass = true; }		try {
			// Same cast as LoadSchemaStream. Only EngineStream instances are accepted without an
			// InvalidCastException.
			obj.SetOutputStream((ibe160C.EngineStream) outputStream); } 
		catch(ibe160C.EdiEngineException pae) {
		    throw new InEDIEdiwriterException(pae); } } 

public void
	SkipComponent() {
		if(!rtk_pass) { ibe160C.n.s(19,  typeof(Ediwriter), rtk); rtk_pass = true; }		try {
			obj.SkipComponent(); } 
		catch(ibe160C.EdiEngineException pae) {
		    throw new InEDIEdiwriterException(pae); } } 

public void
	SkipElement() {
		if(!rtk_pass) { ibe160C.n.s(19,  typeof(Ediwriter), rtk); rtk_pass = true; }		try {
			obj.SkipElement(); } 
		catch(ibe160C.EdiEngineException pae) {
		    throw new InEDIEdiwriterException(pae); } } 

public void
	StartElement() {
		if(!rtk_pass) { ibe160C.n.s(19,  typeof(Ediwriter), rtk); rtk_pass = true; }		try {
			obj.StartElement(); } 
		catch(ibe160C.EdiEngineException pae) {
		    throw new InEDIEdiwriterException(pae); } } 

public void
	StartFunctionalGroupHeader() {
		if(!rtk_pass) { ibe160C.n.s(19,  typeof(Ediwriter), rtk); rtk_pass = true; }		try {
			obj.StartFunctionalGroupHeader(); } 
		catch(ibe160C.EdiEngineException pae) {
		    throw new InEDIEdiwriterException(pae); } } 

public void
	StartInterchangeHeader(String version) {
		if(!rtk_pass) { ibe160C.n.s(19,  typeof(Ediwriter), rtk); rtk_pass = true; }		try {
			// version is passed unchanged, with no null or format check here.
			obj.StartInterchangeHeader(version); } 
		catch(ibe160C.EdiEngineException pae) {
		    throw new InEDIEdiwriterException(pae); } } 

public void
	StartSegment(String segmentType) {
		if(!rtk_pass) { ibe160C.n.s(19,  typeof(Ediwriter), rtk); rtk_pass = true; }		try {
			// segmentType is passed unchanged, with no null or format check here.
			obj.StartSegment(segmentType); } 
		catch(ibe160C.EdiEngineException pae) {
		    throw new InEDIEdiwriterException(pae); } } 

public void
	StartTransactionHeader(String code) {
		if(!rtk_pass) { ibe160C.n.s(19,  typeof(Ediwriter), rtk); rtk_pass = true; }		try {
			obj.StartTransactionHeader(code); } 
		catch(ibe160C.EdiEngineException pae) {
		    throw new InEDIEdiwriterException(pae); } } 

public void
	WriteComponentString(String value) {
		if(!rtk_pass) { ibe160C.n.s(19,  typeof(Ediwriter), rtk); rtk_pass = true; }		try {
			// value is forwarded unchanged, and an empty or null string is left to the engine to
			// handle.
			obj.WriteComponentString(value); } 
		catch(ibe160C.EdiEngineException pae) {
		    throw new InEDIEdiwriterException(pae); } } 

public void
	WriteElementString(String value) {
		if(!rtk_pass) { ibe160C.n.s(19,  typeof(Ediwriter), rtk); rtk_pass = true; }		try {
			obj.WriteElementString(value); } 
		catch(ibe160C.EdiEngineException pae) {
		    throw new InEDIEdiwriterException(pae); } } 

public void
	WriteTransaction(String value) {
		if(!rtk_pass) { ibe160C.n.s(19,  typeof(Ediwriter), rtk); rtk_pass = true; }		try {
			// The whole value goes to the engine in one call. Exceptions surface wrapped like
			// those of the element-level methods.
			obj.WriteTransaction(value); } 
		catch(ibe160C.EdiEngineException pae) {
		    throw new InEDIEdiwriterException(pae); } } } 


/// <summary>
/// Same flow as EdireaderExtraValues, but with 19 and a cast to Ediwriter. A saved key of "-"
/// passes through the RuntimeLicense setter, which clears it, so rtk ends up null even though a
/// license is returned.
/// </summary>
internal sealed class EdiwriterExtraValues : LicenseProvider {
	public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
		int m = 0;
		ibe160C.Y lob = null;
		String text = null;
		if(context == null)
			return null;
		if(context.UsageMode == LicenseUsageMode.Runtime) {
			text = null;
			try {
				text = context.GetSavedLicenseKey(type, null); }
			catch(System.Security.SecurityException) {}
			if(text != null) {
				lob = new ibe160C.Y(System.Text.Encoding.Default.GetBytes(text + "\0"));
				((Ediwriter) instance).RuntimeLicense = text; }
			if(lob != null)
				return lob; }
		if(lob == null) {
			text = null;
			try {
				text = ibe160C.n.E(19,  type, ref m); }
			catch(Exception) {}
			if(text != null)
				context.SetSavedLicenseKey(type, text); }
		return new ibe160C.Y((ibe160C.b) null); }
}

/// <summary>
/// Design-time editor for Ediwriter's About property. It passes 19 to the inherited be, matching
/// the value Ediwriter uses for ibe160C.n.
/// </summary>
[ComVisible(false)]
	public class AboutEdiwriterTypeEditor : ibe160C.I {
		public AboutEdiwriterTypeEditor() {}
		public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
			return be(19, context, provider, value); }
	}



/// <summary>
/// Public exception type for the Ftp component. It follows the same constructor set as
/// InEDIEdiwriterException, including the internal constructor that wraps an engine exception.
/// </summary>
[Serializable()]
public class
InEDIFtpException : InEDIException {
    public
    InEDIFtpException() : base() { }

    public
    InEDIFtpException(String msg) : base(msg) { }

    public
    InEDIFtpException(String msg, Exception e) : base(msg, e) { }

    protected
    InEDIFtpException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        : base(info, context) { }

    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
	public override void
		GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
		base.GetObjectData(info, context); }

    internal
    InEDIFtpException(ibe160C.EdiEngineException e) : base(e) { }
}

/// <summary>
/// Arguments for an Ftp connection-status event. They expose the event text, a status code and a
/// description, which stay null or 0 unless filled in.
/// </summary>
public class
FtpConnectionStatusEventArgs : EventArgs {
	internal String Charset = null;
	
	internal String _ConnectionEvent = null;
	public String ConnectionEvent {
		get { return _ConnectionEvent; }
	}
	internal int _StatusCode = 0;
	public int StatusCode {
		get { return _StatusCode; }
	}
	internal String _Description = null;
	public String Description {
		get { return _Description; }
	}
}

}
