/*
 * A designer-friendly component that wraps an SBComponentBase engine. Every property, event
 * argument charset and operation is forwarded to that engine, and any SBException it raises is
 * rethrown as SecureBlackboxMessagecompressorException. The constructor sets the engine's defaults
 * and then resolves a runtime license by one of three routes. Compress, Config and DoAction
 * register the stored key first if none of those routes succeeded. The engine calls the Fire*
 * methods to raise events; when InvokeThrough is set, those calls are marshaled onto that
 * control's thread. The input bytes, file or stream and the output file or stream are held on the
 * engine, and Compress runs on them.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Security.Permissions;
using System.Windows.Forms;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox{
  /// <summary>
  ///   The Messagecompressor component compresses an input file or a stream according to the PKCS #7 specification.
  /// </summary>
  ///
  /// <remarks>
  ///   The component takes an input buffer, file, or stream with arbitrary data, and compresses it
  ///   according to the PKCS #7 standard. The resulting set of bytes can be accessed as the output
  ///   buffer, written to a file, or written to a stream.
  /// </remarks>

  [DefaultEvent("OnNotification")]
  [LicenseProvider(typeof(MessagecompressorExtraValues))]
  public class Messagecompressor : Component, IDisposable, ISBComponentEvents, ISBComponentHost {
    #region Basic
    /// <summary>
    /// Returns httpCtx when it is set and otherwise asks GetHttpContextBase. Any exception is
    /// swallowed and turned into null, so the constructor treats a failure the same as having no
    /// HTTP context.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }

    /// <summary>
    /// Key passed to LicenseManager.LockContext and UnlockContext, so that only this class can
    /// change the global license context while it is locked.
    /// </summary>
    static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Static and shared by all instances; when it is non-null, GetHttpContext returns it without
    /// calling GetHttpContextBase.
    /// </summary>
    static object httpCtx = null;

    /// <summary>
    /// The engine that every property, event and method delegates to. It is created in the
    /// constructor and disposed in MyDispose.
    /// </summary>
    private SBComponentBase @base;
    /// <summary>
    /// Handed to the engine at construction. The Fire* methods lock it and pass it to DoEvents
    /// while they wait for a marshaled handler.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Runtime license key, filled by the constructor, by the RuntimeLicense getter's lookup or by
    /// its setter.
    /// </summary>
    private string rtk;
    /// <summary>
    /// License returned by LicenseManager.Validate on the non-ASP.NET path. It is held only so
    /// MyDispose can release it.
    /// </summary>
    private License lob;

    
		/// <summary>
		/// Returns null here, so GetHttpContext yields a value only when httpCtx has been set.
		/// </summary>
		private static object GetHttpContextBase() {
      return null;
		}

    public Messagecompressor() : this(null, null) {
    }

		public Messagecompressor(String rtk) : this(null, rtk) {}
    /// <summary>
    ///   A constructor needed for Visual C# designer support.    
    ///   No special code is required for this constructor.
    /// </summary>
    /// 
    /// <param name="container">The design container.  This is required for Visual C# designer support.</param>

    public Messagecompressor(IContainer container) : this(container, null) {}

    /// <summary>
    /// Becomes true once a runtime license exists or has been registered. While it is false,
    /// Compress, Config and DoAction register rtk themselves before doing any work.
    /// </summary>
    private bool rtk_pass = false;

    /// <summary>
    /// Main constructor; every other constructor chains here. It joins the container if one is
    /// given, configures the library, creates the engine with defaults, and then resolves the
    /// license.
    /// </summary>
    public Messagecompressor(IContainer container, String rtk) {
      if (container != null) {
        container.Add(this);
      }

      SecureBlackboxConfigurator.Configure();

      // An SBException during engine setup is caught and ignored, so construction goes on. If
      // SBComponentBase itself threw, @base stays null, which MyDispose checks for.
      try {
        syncObj = new Object();
        @base = new SBComponentBase(this, syncObj);
        // These defaults (level 6, FIPS off, empty paths) match the DefaultValue attributes on the
        // properties, so the designer does not serialize untouched values.
        @base.set_CompressionLevel(6);
        @base.set_FIPSMode(false);
        @base.set_InputFile("");
        @base.set_OutputFile("");
      } catch (SBException ex) {
        
      }


      // License order: an already-present runtime license wins. Otherwise an explicit key is
      // registered and pushed to the configurator. Otherwise LicenseManager validates, either
      // inside a temporary HTTP context or directly.
      if (SBLicenseManager.HasRuntimeLicense()) {
        rtk_pass = true;
      } else {
        if (rtk != null) {
          this.rtk = rtk;
          SBLicenseManager.AddLicense(275, typeof(Messagecompressor), rtk);
          rtk_pass = true;
          SecureBlackboxConfigurator.SetRuntime(rtk);
        } else {

          // special case: this component is used from asp.net at runtime, design-time support is not needed.
          if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
            // Locking the LicenseManager type serializes the swap of the process-wide
            // CurrentContext. The previous context is saved and restored in finally, so other code
            // never keeps NewHttpContext. Validation errors are ignored on this path, and lob
            // stays null.
            lock(typeof(LicenseManager)) {
              LicenseContext prev = LicenseManager.CurrentContext;
              try { 
                LicenseManager.CurrentContext = new NewHttpContext();
                LicenseManager.LockContext(licenseManagerLock);
                LicenseManager.Validate(typeof (Messagecompressor), this);
              } catch (Exception ) {
              } finally {
                LicenseManager.UnlockContext(licenseManagerLock);
                LicenseManager.CurrentContext = prev;
              }
            }
          } else {
             // LicenseManager.Validate throws LicenseException when no license can be granted, so
             // on this path construction fails without a valid license.
             lob = LicenseManager.Validate(typeof (Messagecompressor), this);
          }
        }
      }
    }

    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      
      if (@base != null) 
        @base.Dispose();
    }

    [Browsable(false)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [DefaultValue("")]
    [Category("MessageCompressor")]
    public String RuntimeLicense {
      // A cached non-empty key is returned as is. Otherwise the key is looked up (the ref counter
      // is not used afterwards), lookup exceptions are swallowed, and a non-empty result is also
      // pushed to the configurator. Null comes back as "".
      get {
        if (rtk != null && rtk.Length > 0) {
          return rtk;
        }



        try {
          int i = 0; 
          rtk = SBLicenseManager.LookupRuntimeLicense(275, typeof(Messagecompressor), ref i);
        } catch (Exception ) {
        }

        if (!string.IsNullOrEmpty(rtk)) {
          SecureBlackboxConfigurator.SetRuntime(rtk);
        }


        return (rtk == null) ? "" : rtk;
      }
      set {
        // "-" clears the key and sets the configurator's runtime to "". A null or empty value is
        // ignored, so the current key is kept.
        if (value == "-") {
          rtk = null;
          SecureBlackboxConfigurator.SetRuntime("");
        } else if (value != null && value.Length > 0) {
          rtk = value;
          SecureBlackboxConfigurator.SetRuntime(rtk);
        }
      }
    }

    /// <summary>
    /// MyDispose runs whatever the disposing flag is. The finally block makes sure
    /// Component.Dispose still runs if releasing the license or the engine throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      } finally {
        base.Dispose(disposing);
      }
    }

    #endregion

    #region Accessors

    [ParenthesizePropertyName(true)]
    [DefaultValue("SecureBlackbox 2022 - www.vendor.example")]
    [Description("Information about the component. Click to visit the product web page.")]
    [Editor(typeof(AboutMessagecompressorTypeEditor), typeof(UITypeEditor))]
    public string About {
      // The getter returns a constant string and the setter discards its value.
      get { return "SecureBlackbox 2022 [Build 8874]"; }
      set { }
    }

    #endregion

    #region Events
  
    /// <summary>
    /// Raised by FireSupercoreIntercept with the operation id, string id and engine object passed
    /// in by the caller.
    /// </summary>
    public delegate void OnSupercoreInterceptHandler(object sender, MessagecompressorSupercoreInterceptEventArgs e);

    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;

    /// <summary>
    ///   Information about errors during PKCS#7 message encryption.
    /// </summary>
    /// 
    /// <param name="sender">The event source.</param>
    /// <param name="e">Event parameters.</param>
    public delegate void OnErrorHandler(object sender, MessagecompressorErrorEventArgs e);

    [Description("Information about errors during PKCS#7 message encryption.")]
    public event OnErrorHandler OnError;

    /// <summary>
    ///   This event notifies the application about an underlying control flow event.
    /// </summary>
    /// 
    /// <remarks>
    ///  Enables the user to trace the execution of the component.
    /// </remarks>
    /// 
    /// <param name="sender">The event source.</param>
    /// <param name="e">Event parameters.</param>
    public delegate void OnNotificationHandler(object sender, MessagecompressorNotificationEventArgs e);

    /// <summary>
    ///   This event notifies the application about an underlying control flow event.
    /// </summary>
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;


		/// <summary>
		/// When it is set and InvokeRequired is true on the calling thread, each Fire* method runs
		/// its handler through this control instead of calling it directly.
		/// </summary>
		private Control invoker;

		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Windows.Forms.Control InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Reads and writes the engine's sync root; this component keeps no copy of it.
			get { return @base.get_SyncRoot(); }
			set { @base.set_SyncRoot(value); }
		}

    /// <summary>
    /// Returns at once when there are no subscribers, so no arguments are built. A handler
    /// exception is wrapped in an SBException with code -1, reported directly (not marshaled) to
    /// OnError if it has subscribers, and stored as the engine's last error. It is not rethrown to
    /// the engine.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, String id,  Object sbbObj) {
      if (OnSupercoreIntercept == null) return;
      MessagecompressorSupercoreInterceptEventArgs e_ = new MessagecompressorSupercoreInterceptEventArgs();
      e_.Charset = @base.get_Charset();
      e_._opId = opId ;
      e_._id = id ;
      e_._obj = sbbObj ;

      try {

        // check invoker
        if (invoker != null && invoker.InvokeRequired) {
          lock (syncObj) {
            // BeginInvoke queues the handler on the control's thread. The loop pumps DoEvents in
            // 10-unit steps until it completes, and EndInvoke rethrows any handler exception so
            // the catch below sees it. syncObj stays locked for the whole wait.
            IAsyncResult ar = invoker.BeginInvoke(OnSupercoreIntercept, new object[] { this,  e_});
            while (!ar.IsCompleted) SecureBlackbox.SBUtils.DoEvents(syncObj, 10);
            invoker.EndInvoke(ar);
          }
        } else OnSupercoreIntercept(this, e_);
      } catch (Exception ex) {
        SBException ex_ = new SBException(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: "+ex.Message);
				if (OnError != null) {
         MessagecompressorErrorEventArgs err_e_ = new MessagecompressorErrorEventArgs();
         err_e_._ErrorCode = ex_.Code;
         err_e_._Description = ex_.Message;
         OnError(this, err_e_);
        }
        @base.set_LastError(ex_);
      }
    }

    /// <summary>
    /// Same flow as FireSupercoreIntercept, except that a failing Error handler is only stored as
    /// the last error. It is not raised again through OnError, which would re-enter this same
    /// handler.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, String description) {
      if (OnError == null) return;
      MessagecompressorErrorEventArgs e_ = new MessagecompressorErrorEventArgs();
      e_.Charset = @base.get_Charset();
      e_._ErrorCode = errorCode ;
      e_._Description = description ;

      try {

        // check invoker
        if (invoker != null && invoker.InvokeRequired) {
          lock (syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnError, new object[] { this,  e_});
            while (!ar.IsCompleted) SecureBlackbox.SBUtils.DoEvents(syncObj, 10);
            invoker.EndInvoke(ar);
          }
        } else OnError(this, e_);
      } catch (Exception ex) {
        SBException ex_ = new SBException(ex, -1, "An unhandled error occurred in the Error event handler: "+ex.Message);
        @base.set_LastError(ex_);
      }
    }

    /// <summary>
    /// Same flow as FireSupercoreIntercept: a failing Notification handler is reported to OnError
    /// and then stored as the last error.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(String eventID, String eventParam) {
      if (OnNotification == null) return;
      MessagecompressorNotificationEventArgs e_ = new MessagecompressorNotificationEventArgs();
      e_.Charset = @base.get_Charset();
      e_._EventID = eventID ;
      e_._EventParam = eventParam ;

      try {

        // check invoker
        if (invoker != null && invoker.InvokeRequired) {
          lock (syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnNotification, new object[] { this,  e_});
            while (!ar.IsCompleted) SecureBlackbox.SBUtils.DoEvents(syncObj, 10);
            invoker.EndInvoke(ar);
          }
        } else OnNotification(this, e_);
      } catch (Exception ex) {
        SBException ex_ = new SBException(ex, -1, "An unhandled error occurred in the Notification event handler: "+ex.Message);
				if (OnError != null) {
         MessagecompressorErrorEventArgs err_e_ = new MessagecompressorErrorEventArgs();
         err_e_._ErrorCode = ex_.Code;
         err_e_._Description = ex_.Message;
         OnError(this, err_e_);
        }
        @base.set_LastError(ex_);
      }
    } 

    #endregion

    #region Properties

      ///<summary>
      ///Compression level to apply (1-9).
      ///</summary>
      [Description("Compression level to apply (1-9).")]
      [Browsable(true)]
      [DefaultValue(6)]
      [Category("MessageCompressor")]
      public int CompressionLevel {
        // The value comes straight from the engine. Any range check on 1-9 is the engine's, and
        // its SBException surfaces as SecureBlackboxMessagecompressorException.
        get {
          try {
            return @base.get_CompressionLevel();
          } catch(SBException ex) {
            throw (new SecureBlackboxMessagecompressorException(ex));
          }
        }
          set {
            try {
              @base.set_CompressionLevel(value);
            } catch(SBException ex) {
              throw (new SecureBlackboxMessagecompressorException(ex));
            }
          }
      }

      ///<summary>
      ///Reserved.
      ///</summary>
      [Browsable(true)]
      [DefaultValue(false)]
      [Category("MessageCompressor")]
      [Description("Reserved.")]
      public bool FIPSMode {
        get {
          try {
            return @base.get_FIPSMode();
          } catch(SBException ex) {
            throw (new SecureBlackboxMessagecompressorException(ex));
          }
        }
          set {
            try {
              @base.set_FIPSMode(value);
            } catch(SBException ex) {
              throw (new SecureBlackboxMessagecompressorException(ex));
            }
          }
      }

      ///<summary>
      ///Use this property to pass the input to component in the byte array form.
      ///</summary>
      [Description("Use this property to pass the input to component in the byte array form.")]
      [Category("MessageCompressor")]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public byte[] InputBytes {
        get {
          try {
            return @base.get_InputBytes();
          } catch(SBException ex) {
            throw (new SecureBlackboxMessagecompressorException(ex));
          }
        }
          set {
            try {
              // The array is cloned before it is stored, so later changes to the caller's array do
              // not alter the pending input. Null is passed through as null.
              @base.set_InputBytes((((value == null) ? null : (byte[])value.Clone())));
            } catch(SBException ex) {
              throw (new SecureBlackboxMessagecompressorException(ex));
            }
          }
      }

      ///<summary>
      ///Path to the source (uncompressed) file.
      ///</summary>
      [Description("Path to the source (uncompressed) file.")]
      [Category("MessageCompressor")]
      [DefaultValue("")]
      [Browsable(true)]
      public string InputFile {
        get {
          try {
            return @base.get_InputFile();
          } catch(SBException ex) {
            throw (new SecureBlackboxMessagecompressorException(ex));
          }
        }
          set {
            try {
              @base.set_InputFile((value));
            } catch(SBException ex) {
              throw (new SecureBlackboxMessagecompressorException(ex));
            }
          }
      }

      ///<summary>
      ///A stream containing the source data.
      ///</summary>
      [DefaultValue(null)]
      [Description("A stream containing the source data.")]
      [Category("MessageCompressor")]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public System.IO.Stream InputStream {
        get {
          try {
            return @base.get_InputStream();
          } catch(SBException ex) {
            throw (new SecureBlackboxMessagecompressorException(ex));
          }
        }
          set {
            try {
              @base.set_InputStream(value);
            } catch(SBException ex) {
              throw (new SecureBlackboxMessagecompressorException(ex));
            }
          }
      }

      ///<summary>
      ///Use this property to read the output the component object has produced.
      ///</summary>
      [Description("Use this property to read the output the component object has produced.")]
      [Category("MessageCompressor")]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      [ReadOnly(true)]
      public byte[] OutputBytes {
        get {
          try {
            // Returns whatever the engine holds after the last operation; the property has no
            // setter.
            return @base.get_OutputBytes();
          } catch(SBException ex) {
            throw (new SecureBlackboxMessagecompressorException(ex));
          }
        }
      }

      ///<summary>
      ///Path to the destination (compressed) file.
      ///</summary>
      [DefaultValue("")]
      [Description("Path to the destination (compressed) file.")]
      [Category("MessageCompressor")]
      [Browsable(true)]
      public string OutputFile {
        get {
          try {
            return @base.get_OutputFile();
          } catch(SBException ex) {
            throw (new SecureBlackboxMessagecompressorException(ex));
          }
        }
          set {
            try {
              @base.set_OutputFile((value));
            } catch(SBException ex) {
              throw (new SecureBlackboxMessagecompressorException(ex));
            }
          }
      }

      ///<summary>
      ///A stream to save the compressed data.
      ///</summary>
      [DefaultValue(null)]
      [Description("A stream to save the compressed data.")]
      [Category("MessageCompressor")]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public System.IO.Stream OutputStream {
        get {
          try {
            return @base.get_OutputStream();
          } catch(SBException ex) {
            throw (new SecureBlackboxMessagecompressorException(ex));
          }
        }
          set {
            try {
              @base.set_OutputStream(value);
            } catch(SBException ex) {
              throw (new SecureBlackboxMessagecompressorException(ex));
            }
          }
      }

    #endregion


    #region Methods
    
    /// <summary>
    /// Registers the stored key (which may be null) once, if the constructor did not settle
    /// licensing, and then runs the engine's compression on the configured input and output.
    /// </summary>
    public void Compress() {
      if (!rtk_pass) {
        SBLicenseManager.AddLicense(275, typeof(Messagecompressor), rtk);
        rtk_pass = true;
      }
      try {
        @base.do_Compress();
      } catch(SBException ex) {
        throw (new SecureBlackboxMessagecompressorException(ex));
      }
    }

		public string Config(String configurationString) {
      if (!rtk_pass) {
        SBLicenseManager.AddLicense(275, typeof(Messagecompressor), rtk);
        rtk_pass = true;
      }
      // "NodeID" is answered by the license manager without touching the engine. Every other
      // string goes to the engine's Config through a cast to SBComponentBaseP.
      if (configurationString == "NodeID") {
        return SBLicenseManager.get_NodeID();
      }

      try {
        return ((SBComponentBaseP) @base).do_Config(configurationString);
      } catch(SBException ex) {
        throw (new SecureBlackboxMessagecompressorException(ex));
      }
    }

    /// <summary>
    /// Same license step as Compress. The action id and its parameters are passed to the engine
    /// unchanged, and its string result is returned.
    /// </summary>
    public string DoAction(String actionID, String actionParams) {
      if (!rtk_pass) {
        SBLicenseManager.AddLicense(275, typeof(Messagecompressor), rtk);
        rtk_pass = true;
      }
      try {
        return @base.do_DoAction(actionID, actionParams);
      } catch(SBException ex) {
        throw (new SecureBlackboxMessagecompressorException(ex));
      }
    }


    #endregion
}
}
