/*
 * Wraps an inner VVd object in a designer-friendly Component whose properties name encoded and
 * decoded data, files, a format, a mode and a progress step, and whose methods run encode, decode
 * and reset steps. Almost every property and method forwards to obj and rethrows a VOw as the
 * component's public exception type; Config and the public methods first run RTKCheck once. The
 * constructor gives obj the same starting values the property setters would, then gets a license
 * in one of three ways. Events raised during work reach handlers through FireError and
 * FireProgress, marshalled through InvokeThrough when it is set. The file also holds the
 * LicenseProvider used by LicenseManager, a Netdial exception type and Netdial event argument
 * classes.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using System.Runtime.Serialization;
using System.Security;
using norviNor;

namespace nsoftware.IPWorks {
/// <summary>
/// Marks OnProgress as the default event and points LicenseManager at NetcodeExtraValues when
/// Validate is called for this type.
/// </summary>
[DefaultEvent("OnProgress")]
[LicenseProviderAttribute(typeof(NetcodeExtraValues))]
  public class Netcode : System.ComponentModel.Component, VlG {
    /// <summary>
    /// Holds the component's state; properties and methods forward to it, and it is disposed
    /// together with the component.
    /// </summary>
    private VVd obj;
    /// <summary>
    /// Lock shared with obj from construction onward, and held by InvokeEvent while it waits for a
    /// posted handler to finish.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Runtime license key; when null or empty, the RuntimeLicense getter tries to get one through
    /// XTi.P.
    /// </summary>
    private string rtk;
    /// <summary>
    /// License returned by LicenseManager.Validate on the constructor's last path; MyDispose
    /// releases it.
    /// </summary>
    private System.ComponentModel.License lob = null;
    /// <summary>
    /// Key given to LicenseManager.LockContext and UnlockContext, so the swapped context stays in
    /// place until this class restores it.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;

    /// <summary>
    /// Returns httpCtx when set, else the result of GetHttpContextBase; any exception gives null,
    /// which sends the constructor to the plain Validate path.
    /// </summary>
    private static object GetHttpContext ()
    {
      try 
      {
        return httpCtx ?? GetHttpContextBase();
      }
      catch 
      {
        return null;
      }
    }
    
    private static object GetHttpContextBase ()
    {
      return null; 
    }

    public Netcode() : this(null, null) { // pass through to real constructor
    }

    public Netcode(string rtk) : this(null, rtk) { // pass through to real constructor
    }

    public Netcode(IContainer container) : this(container, null) { // pass through to real constructor
    }

    /// <summary>
    /// Becomes true only after XTi.v returns, so the key check in RTKCheck runs at most once per
    /// instance once it has succeeded.
    /// </summary>
    private bool rtk_pass = false;
    public Netcode(System.ComponentModel.IContainer container, string rtk) { // parameterized constructor
      // When a container is given, the component is added to it, so the container disposes it.
      if (container != null) container.Add(this);
    
      try {
        syncObj = new object();
        obj = new VVd(this, syncObj);
        
        obj.SD("IPWorks");
        obj.l("8668");
        // Each call from here on uses a method that a setter below also uses (DecodedFile,
        // EncodedFile, FileName, Format, Mode, Overwrite, then ProgressStep at obj.l(1)), so the
        // component starts with empty file names, format 0, mode 0755, no overwrite and a step of
        // 1.
        obj.i("");
        obj.F("");
        obj.d("");
        obj.El(0);
        obj.Es("0755");
        obj.Y(false);
      
        obj.l(1);
      }
      catch (VOw e) {
      }

      // An explicit key skips LicenseManager altogether: it is stored and checked at once by
      // RTKCheck, and lob stays null.
      if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // Locks on the LicenseManager type, swaps in an XTm context, locks it and validates, then
        // unlocks and restores the previous context in finally even if Validate throws; the
        // license is not kept, so lob stays null.
        lock (typeof(LicenseManager)) {
          LicenseContext currentContext = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new XTm();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(Netcode), this);
          }
          catch (Exception e) {
          }
          finally {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = currentContext;
          }
        }
      }
      else
        lob = LicenseManager.Validate(typeof(Netcode), this);
    }

    [DefaultValue("IPWorks 2022 - www.nsoftware.com")]
    [ParenthesizePropertyName(true)]
    [Description("Information about the component. Click to visit the product web page.")]
    [Editor("nsoftware.IPWorks.AboutNetcodeTypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public string About {
      // Fixed text; the setter discards whatever is assigned.
      get { return "IPWorks 2022 [Build 8668]"; }
      set {  }
    }

    [Browsable(false)]
    [DefaultValue("")]
    [Category("NetCode")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      // Returns the stored key when it is non-empty; otherwise asks XTi.P for one, caches it in
      // rtk and returns it, or returns an empty string when nothing came back or the call threw.
      get {
        if (this.rtk != null && this.rtk.Length > 0) return this.rtk;
    
        try {
          int lic_ret = 0;
          this.rtk = XTi.P(14, typeof(Netcode), ref lic_ret);
        }
        catch (Exception e) {
        }
        return this.rtk == null ? "" : this.rtk;
      }
    
      // A null or empty value leaves the key unchanged; the value "-" is first stored and then
      // cleared to null, so the next getter call tries XTi.P again.
      set {
        if (value != null && value.Length > 0)
          this.rtk = value;
        if (value == "-") this.rtk = null;
      }
    }

    /// <summary>
    /// Called by Config and by each public method before it forwards; if XTi.v throws, the flag
    /// stays false and the check is repeated on the next call.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        XTi.v(14, typeof(Netcode), rtk);
        rtk_pass = true;
      }
    }

    /// <summary>
    /// lob is set to null so a second dispose does not release it again; obj is disposed but the
    /// reference is kept.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }

    /// <summary>
    /// The finally block makes base disposal, including leaving a container, run even when
    /// MyDispose throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      }
      finally {
        base.Dispose(disposing);
      }
    }


    #region Events


    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;
    public delegate void OnErrorHandler(object sender, NetcodeErrorEventArgs e);

    /// <summary>
    /// Does nothing without subscribers. Charset comes from obj.ue(), the same value the string
    /// properties use for conversion. When InvokeThrough is set to a context other than the current
    /// one, the handler runs through InvokeEvent; otherwise it runs on the calling thread. A
    /// handler exception is wrapped in a VOw with code -1 and given to obj.uM instead of reaching
    /// the caller.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        NetcodeErrorEventArgs e = new NetcodeErrorEventArgs();
        e.Charset = obj.ue();
        e._ErrorCode = errorCode; e._Description = description;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnError, e);
          }
          else OnError(this, e);
        }
        catch (Exception exc) {
          VOw ex = new VOw(exc, -1, "An unhandled error occurred in the Error event handler: " + exc.Message);
          obj.uM(ex);
        }
      }
    }

    [Description("This event occurs when PercentDone of the input is read.")]
    public event OnProgressHandler OnProgress;
    public delegate void OnProgressHandler(object sender, NetcodeProgressEventArgs e);

    /// <summary>
    /// Dispatches like FireError, but a handler exception is also reported to OnError through
    /// ReportEventError before it goes to obj.uM.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireProgress(int percentDone) {
      if (OnProgress != null) {
        NetcodeProgressEventArgs e = new NetcodeProgressEventArgs();
        e.Charset = obj.ue();
        e._PercentDone = percentDone;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnProgress, e);
          }
          else OnProgress(this, e);
        }
        catch (Exception exc) {
          VOw ex = new VOw(exc, -1, "An unhandled error occurred in the Progress event handler: " + exc.Message);
          ReportEventError(ex);
          obj.uM(ex);
        }
      }
    }

    /// <summary>
    /// Raises OnError directly on the current thread, bypassing InvokeThrough, with code and
    /// description taken from the VOw; Charset is not set on these arguments.
    /// </summary>
    private void ReportEventError(VOw ce) {
      if(OnError != null) {
        NetcodeErrorEventArgs e = new NetcodeErrorEventArgs();
        e._ErrorCode = ce.P();
        e._Description = ce.h();
        OnError(this, e);
      }
    }


    #endregion


    #region MultiThreading
    /// <summary>
    /// When null, handlers run on the thread that raises the event.
    /// </summary>
    private SynchronizationContext invoker;

    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [Browsable(true)]
    [DefaultValue(null)]
    public SynchronizationContext InvokeThrough {
      get {
        return this.invoker;
      }
      set {
        this.invoker = value;
      }
    }

    /// <summary>
    /// SynchronizationContext.Post returns at once, so the loop blocks the caller, calling VOl.g
    /// with syncObj and 10 on each pass, until the posted delegate's finally sets finished.
    /// DynamicInvoke wraps a handler's error in an outer exception, so the inner one is captured
    /// and rethrown on the waiting thread, where the calling Fire method catches it.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      lock (syncObj) {
        bool finished = false;
        System.Exception handlerError = null;
        invoker.Post((object obj) => {
          try {
            onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
          } catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
            finished = true;
          }
        }, null);
        while (!finished)
        {
          VOl.g(syncObj, 10);
        }
        if (handlerError != null) throw handlerError;
      }
    }
    #endregion

    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
      // Both accessors forward to obj; the getter goes through a cast to VOn.
      get { return ((VOn)obj).E(); }
      set { obj.pT(value); }
    }


    #region Netcode Properties


    [Browsable(false)]
    [Category("NetCode")]
    [Description("This property includes the decoded data.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public byte[] DecodedDataB {
      // Returns whatever obj.uH yields; DecodedData and SetDecodedData read and write this same
      // storage.
      get {
        try {
          return obj.uH();
        }
        catch (VOw e) {
          throw new IPWorksNetcodeException(e);
        }
      }
      set {
        try {
          // obj gets a clone, so later changes to the caller's array don't reach the component;
          // null is passed as null.
          obj.Q((value == null) ? ((byte[])null) : ((byte[])value.Clone()));
        }
        catch(VOw e) {
          throw new IPWorksNetcodeException(e);
        }
      }
    }
    [Browsable(false)]
    [DefaultValue("")]
    [Category("NetCode")]
    [Description("This property includes the decoded data.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string DecodedData {
      // Turns the stored bytes into text and back with the charset from obj.ue(), so both views
      // show the same data.
      get {
        try {
          return Vhs.P(obj.uH(), obj.ue());
        }
        catch (VOw e) {
          throw new IPWorksNetcodeException(e);
        }
      }
      set {
        try {
          obj.Q(Vhs.A(value, obj.ue()));
        }
        catch(VOw e) {
          throw new IPWorksNetcodeException(e);
        }
      }
    }
    /// <summary>
    /// Gives the result of VOf.F over the array, offset and length to the same setter that
    /// DecodedDataB uses.
    /// </summary>
    public void SetDecodedData(byte[] value, int offset, int length) {
      try {
        obj.Q(VOf.F(value, offset, length));
      }
      catch(VOw e) {
        throw new IPWorksNetcodeException(e);
      }
    }
    [Browsable(true)]
    [DefaultValue("")]
    [Category("NetCode")]
    [Description("This property includes the filename of the decoded data.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string DecodedFile {
      get {
        try {
          return obj.uJ();
        }
        catch (VOw e) {
          throw new IPWorksNetcodeException(e);
        }
      }
      set {
        try {
          obj.i(value);
        }
        catch(VOw e) {
          throw new IPWorksNetcodeException(e);
        }
      }
    }
    [Browsable(false)]
    [Category("NetCode")]
    [Description("This property includes the encoded data.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public byte[] EncodedDataB {
      // Byte view of the encoded data, like DecodedDataB; EncodedData and SetEncodedData share its
      // storage.
      get {
        try {
          return obj.uI();
        }
        catch (VOw e) {
          throw new IPWorksNetcodeException(e);
        }
      }
      set {
        try {
          // Clones the caller's array before storing it, as DecodedDataB does.
          obj.s((value == null) ? ((byte[])null) : ((byte[])value.Clone()));
        }
        catch(VOw e) {
          throw new IPWorksNetcodeException(e);
        }
      }
    }
    [Browsable(false)]
    [DefaultValue("")]
    [Category("NetCode")]
    [Description("This property includes the encoded data.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string EncodedData {
      get {
        try {
          return Vhs.P(obj.uI(), obj.ue());
        }
        catch (VOw e) {
          throw new IPWorksNetcodeException(e);
        }
      }
      set {
        try {
          obj.s(Vhs.A(value, obj.ue()));
        }
        catch(VOw e) {
          throw new IPWorksNetcodeException(e);
        }
      }
    }
    /// <summary>
    /// Stores the result of VOf.F over the array, offset and length through the same setter as
    /// EncodedDataB.
    /// </summary>
    public void SetEncodedData(byte[] value, int offset, int length) {
      try {
        obj.s(VOf.F(value, offset, length));
      }
      catch(VOw e) {
        throw new IPWorksNetcodeException(e);
      }
    }
    [Browsable(true)]
    [DefaultValue("")]
    [Category("NetCode")]
    [Description("This property includes the filename of the encoded data.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string EncodedFile {
      get {
        try {
          return obj.uT();
        }
        catch (VOw e) {
          throw new IPWorksNetcodeException(e);
        }
      }
      set {
        try {
          obj.F(value);
        }
        catch(VOw e) {
          throw new IPWorksNetcodeException(e);
        }
      }
    }
    [Browsable(true)]
    [DefaultValue(0)]
    [Category("NetCode")]
    [Description("This property shows the number of encoded files the component has read from or written into.")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int FileCnt {
      // Read-only; the value comes from obj.pr().
      get {
        try {
          return obj.pr();
        }
        catch (VOw e) {
          throw new IPWorksNetcodeException(e);
        }
      }
    }
    [Browsable(true)]
    [DefaultValue("")]
    [Category("NetCode")]
    [Description("This property includes the destination filename for the encoded data.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string FileName {
      get {
        try {
          return obj.un();
        }
        catch (VOw e) {
          throw new IPWorksNetcodeException(e);
        }
      }
      set {
        try {
          obj.d(value);
        }
        catch(VOw e) {
          throw new IPWorksNetcodeException(e);
        }
      }
    }
    [Browsable(true)]
    [DefaultValue(NetcodeFormats.fmtUUEncode)]
    [Category("NetCode")]
    [Description("This property includes the type of encoding to be used.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public NetcodeFormats Format {
      // Stored in obj as an int; the cast back to NetcodeFormats does not check that the number is
      // a defined member.
      get {
        try {
          return (NetcodeFormats)obj.up();
        }
        catch (VOw e) {
          throw new IPWorksNetcodeException(e);
        }
      }
      set {
        try {
          obj.El((int)value);
        }
        catch(VOw e) {
          throw new IPWorksNetcodeException(e);
        }
      }
    }
    [Browsable(true)]
    [DefaultValue("0755")]
    [Category("NetCode")]
    [Description("This property includes the UNIX-style filemode when uuencoding and uudecoding.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string Mode {
      // The string is passed through as given; the constructor starts it at 0755.
      get {
        try {
          return obj.uK();
        }
        catch (VOw e) {
          throw new IPWorksNetcodeException(e);
        }
      }
      set {
        try {
          obj.Es(value);
        }
        catch(VOw e) {
          throw new IPWorksNetcodeException(e);
        }
      }
    }
    [Browsable(true)]
    [DefaultValue(false)]
    [Category("NetCode")]
    [Description("This property controls whether created file(s) should overwrite already existing file(s).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool Overwrite {
      get {
        try {
          return obj.uu();
        }
        catch (VOw e) {
          throw new IPWorksNetcodeException(e);
        }
      }
      set {
        try {
          obj.Y(value);
        }
        catch(VOw e) {
          throw new IPWorksNetcodeException(e);
        }
      }
    }
    [Browsable(true)]
    [DefaultValue(1)]
    [Category("NetCode")]
    [Description("This property controls the granularity at which the Progress event is fired. Values are 0-100.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int ProgressStep {
      get {
        try {
          return obj.uW();
        }
        catch (VOw e) {
          throw new IPWorksNetcodeException(e);
        }
      }
      // The value is forwarded as given; no range check happens here.
      set {
        try {
          obj.l(value);
        }
        catch(VOw e) {
          throw new IPWorksNetcodeException(e);
        }
      }
    }


    #endregion


    #region Netcode Methods
    /// <summary>
    /// NodeID, BuildInfo, MajorVersion and LicenseInfo are matched exactly, case included, and
    /// answered here without RTKCheck or obj. Any other string, null included, passes through
    /// RTKCheck to obj.TV.
    /// </summary>
    public string Config(string configurationString) {
      if ((configurationString == "NodeID")) {
        return Xec.g();
      }
      if ((configurationString == "BuildInfo")) {
        return "22.0.8668";
      }
      if ((configurationString == "MajorVersion")) {
        return "22";
      }
      if ((configurationString == "LicenseInfo")) {
        return XTi.i(14, typeof(Netcode), rtk, "");
      }
      // After leading whitespace, a setting that starts with UseFIPSCompliantAPI in any case and
      // has '=' after its first character also passes rtk to XTi.Y; for example "
      // usefipscompliantapi=true" matches, while "UseFIPSCompliantAPI" with no '=' does not.
      if ((configurationString != null) && configurationString.TrimStart(System.Array.Empty<char>()).StartsWith("UseFIPSCompliantAPI", System.StringComparison.CurrentCultureIgnoreCase) && (configurationString.IndexOf('=') > 0)) {
        XTi.Y(rtk);
      }
      RTKCheck();
      try {
        return obj.TV(configurationString);
      }
      catch(VOw e) {
        throw new IPWorksNetcodeException(e);
      }
    }

    /// <summary>
    /// Like every method in this region, runs the license check once, then forwards, turning a VOw
    /// into the public exception type.
    /// </summary>
    public void Decode() {
      RTKCheck();
      try {
        obj.uB();
      }
      catch(VOw e) {
        throw new IPWorksNetcodeException(e);
      }
    }
    public void Encode() {
      RTKCheck();
      try {
        obj.uG();
      }
      catch(VOw e) {
        throw new IPWorksNetcodeException(e);
      }
    }
    public void Reset() {
      RTKCheck();
      try {
        obj.uf();
      }
      catch(VOw e) {
        throw new IPWorksNetcodeException(e);
      }
    }
    public void ResetData() {
      RTKCheck();
      try {
        obj.uM();
      }
      catch(VOw e) {
        throw new IPWorksNetcodeException(e);
      }
    }
    public void SetInputStream(Stream inputStream) {
      RTKCheck();
      try {
        // The stream reaches obj through an explicit cast to Vhl.
        obj.m((Vhl)inputStream);
      }
      catch(VOw e) {
        throw new IPWorksNetcodeException(e);
      }
    }
    public void SetOutputStream(Stream outputStream) {
      RTKCheck();
      try {
        obj.U((Vhl)outputStream);
      }
      catch(VOw e) {
        throw new IPWorksNetcodeException(e);
      }
    }

    #endregion



  }


	/// <summary>
	/// Supplies licenses for Netcode when LicenseManager.Validate is called for that type.
	/// </summary>
	internal sealed class NetcodeExtraValues : LicenseProvider
	{
	    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
	    {
	      XTf disclic = null;

	      // A null context gives no license.
	      if (context == null) return null;

	      // At runtime a key saved in the context is used first. It becomes an XTf built from its
	      // Default-encoding bytes with a trailing NUL, is copied into the instance's
	      // RuntimeLicense (so instance must be a Netcode) and is returned. A SecurityException
	      // while reading counts as no key.
	      if (context.UsageMode == LicenseUsageMode.Runtime) {
          string licfromctx = null;
          try {
	          licfromctx = context.GetSavedLicenseKey(type, null);
          }
          catch (System.Security.SecurityException) {
          }
	        if (licfromctx != null) {
		        disclic = new XTf(System.Text.Encoding.Default.GetBytes(licfromctx + "\0"));

	          // copy the embedded key to the instance
            Netcode c = (Netcode)instance;
            c.RuntimeLicense = licfromctx;
	        }
	        if (disclic != null) return disclic;
	      }
	      
	      // Reached at design time, or at runtime when no key was saved, so disclic is always null
	      // here. Any key from XTi.P is saved into the context, and an XTf built from null is
	      // returned either way.
	      if (disclic == null) {
          string lic = null;
          int lic_ret = 0;
		      try {
			      lic = XTi.P(14, type, ref lic_ret);
		      }
          catch (Exception e) {
          }
		      if (lic != null)
			      context.SetSavedLicenseKey(type, lic);
        }
      
        return new XTf(null);
	    }
	  }

    /// <summary>
    /// Serializable exception type; the internal constructor lets code in this assembly wrap a VOw
    /// failure in it.
    /// </summary>
    [Serializable]
    public class IPWorksNetdialException : IPWorksException {
  
      // Exception constructors
  
      public IPWorksNetdialException() { }
  
      public IPWorksNetdialException(string msg) : 
        base(msg) { }
  
      public IPWorksNetdialException(string msg, Exception e): 
        base(msg, e) { }
  
      protected IPWorksNetdialException (SerializationInfo info, StreamingContext context) : 
        base(info, context) { }
  
  
      /// <summary>
      /// Adds nothing beyond what the base class stores.
      /// </summary>
      [SecurityCritical]
      public override void GetObjectData(SerializationInfo info, StreamingContext context) {
        base.GetObjectData(info, context);
      }
  
      internal IPWorksNetdialException(VOw e) : base (e) { }
    }

	/// <summary>
	/// Event data whose values are set through the internal fields by code in this assembly;
	/// Charset stays null unless set.
	/// </summary>
	public class NetdialConnectedEntryEventArgs : System.EventArgs {
	internal string Charset = null;
	/// <summary>The handle of the phonebook entry.</summary>
    public object Handle {
      get { return _Handle; }
    }
	/// <summary>The name of the phonebook entry.</summary>
    public string Entry {
      get { return _Entry; }
    }
	/// <summary>The name of the RAS device.</summary>
    public string DeviceName {
      get { return _DeviceName; }
    }
	/// <summary>The type of the RAS device.</summary>
    public string DeviceType {
      get { return _DeviceType; }
    }
	/// <summary>The description of the connection state.</summary>
    public string StatusDescription {
      get { return _StatusDescription; }
    }
	/// <summary>
	/// Handle starts as a boxed int zero, so it is not null before being set.
	/// </summary>
	internal object _Handle = (object)0;
	internal string _Entry = null;
	internal string _DeviceName = null;
	internal string _DeviceType = null;
	internal string _StatusDescription = null;
	}

	/// <summary>
	/// Device data for an event; both fields stay null unless set from within the assembly.
	/// </summary>
	public class NetdialDeviceEventArgs : System.EventArgs {
	internal string Charset = null;
	/// <summary>The name of the RAS device.</summary>
    public string DeviceName {
      get { return _DeviceName; }
    }
	/// <summary>The type of the RAS device, such as modem.</summary>
    public string DeviceType {
      get { return _DeviceType; }
    }
	internal string _DeviceName = null;
	internal string _DeviceType = null;
	}

	/// <summary>
	/// ErrorCode starts at 0 and Description at null until filled from within the assembly.
	/// </summary>
	public class NetdialErrorEventArgs : System.EventArgs {
	internal string Charset = null;
	/// <summary>The RAS error code of the error. The list is available <a href="https://docs.microsoft.com/en-us/windows/desktop/Rras/ras-return-codes">here</a>.</summary>
    public int ErrorCode {
      get { return _ErrorCode; }
    }
	/// <summary>A description of the error.</summary>
    public string Description {
      get { return _Description; }
    }
	internal int _ErrorCode = 0;
	internal string _Description = null;
	}

	/// <summary>
	/// Carries one entry name, null until set.
	/// </summary>
	public class NetdialPhonebookEntryEventArgs : System.EventArgs {
	internal string Charset = null;
	/// <summary>The name of the phonebook entry.</summary>
    public string Entry {
      get { return _Entry; }
    }
	internal string _Entry = null;
	}

	public class NetdialStatusEventArgs : System.EventArgs {
	internal string Charset = null;

	/// <summary>
	///  An integer specifying the status operation. Allowed values are defined in the <a target = "_blank" href= "https://docs.microsoft.com/en-us/windows/win32/rras/ras-dialog-status-callback">RAS_CONNECT_ event constants in the RAS dialog status callback</a> article.
	/// </summary>
	public int Operation  {
	  get { return _Operation; }
	}

	/// <summary>
	///  An integer specifying the status code. Allowed values are defined in the RAS return codes as provided in the <a target = "_blank" href= "https://docs.microsoft.com/en-us/windows/win32/rras/ras-return-codes">RAS Error return codes</a> article.
	/// </summary>
	public int StatusCode {
	  get { return _StatusCode; }
	}

	/// <summary>
	///  A description of the status operation progress.
	/// </summary>
	public string OperationDescription {
	  get { return _OperationDescription; }
	}

	/// <summary>
	///  A description of the status operation result. Allowed values are defined in the RAS return codes as provided in the <a target = "_blank" href= "https://docs.microsoft.com/en-us/windows/win32/rras/ras-return-codes">RAS Error return codes</a> article.
	/// </summary>
	public string StatusDescription {
	  get { return _StatusDescription; }
	}

	/// <summary>
	/// All four fields keep their defaults of 0 or null until set from within the assembly.
	/// </summary>
	internal int _Operation = 0;
	internal int _StatusCode = 0;
	internal string _OperationDescription = null;
	internal string _StatusDescription = null;
	}
}
