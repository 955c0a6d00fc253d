using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using nsoftware.InEDI;
using ibe160C;
namespace nsoftware.InEDI {
  /// <summary>
  /// The Edireader component is used to read and   validate EDI ANSI and EDIFACT documents.
  /// </summary>
  /// <remarks>
  /// <para>
  /// Use this component to parse and validate   EDI documents. This control checks   EDI documents against a
  /// schema,   confirming the correct   placement and number of transaction sets, functional   groups, loops, and
  /// segments. While being parsed, this control fires   events to notify the user of warnings in validation,
  /// errors,   and when the parser encounters a new segment, loop, transaction,   etc.
  /// </para>
  /// <para>
  /// If a schema cannot be found for the transaction set, the component fires   a
  /// <B>ResolveSchema</B>
  /// event,   providing the user the chance to provide the necessary information   that the component needs to
  /// determine a schema. If no schema is provided to handle   the transaction set, the parser will attempt to
  /// continue on to the remaining transaction sets within the functional group.
  /// </para>
  /// <para>
  /// Document format is usually detected automatically when a schema is loaded, but may be set manually using
  /// the
  /// <code>EDIStandard</code>
  /// and
  /// <code>SchemaFormat</code>
  /// properties. The
  /// <B>EDIStandardVersion</B>
  /// property   may be queried to determine the version of the EDI specification   being employed.
  /// </para>
  /// <para>
  /// Use this component to construct an internal   <b>DOM</b> (Document Object Model) of the EDI document. When   <b>BuildDOM</b> is set to
  /// <code>True</code>
  /// , an internal   representation of the EDI document is created. This internal   representation of the EDI document has a list of Interchanges.   Each
  /// <B>Interchange</B>
  /// has a list of   FunctionalGroups. Each
  /// <B>FunctionalGroup</B>
  /// has   a list of Transactions. Each
  /// <B>Transaction</B>
  /// has a list   of Loops. Each
  /// <B>Loop</B>
  /// has a list of Segments   and sub Loops. Each
  /// <B>Segment</B>
  /// has a list of Elements   and Composites.
  /// </para>
  /// </remarks>
  /// <remarks>
  /// <b>Note:</b> Always call the
  /// <b>Dispose</b>
  /// method   of the control when you are finished using it, in order to   ensure that any OS resources it may be holding are immediately   freed. Failing to call
  /// <b>Dispose</b>
  /// could   result in out of memory exceptions.
  /// </remarks>
  [DefaultEvent("OnWarning")]
  [LicenseProvider(typeof(EdireaderExtraValues))]
  public class Edireader : System.ComponentModel.Component, ibe160C.Ium {
    private ibe160C.EdiReaderEngine obj;

    // Licensing instance variables
    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;
    private static object GetHttpContextBase() { return null; }

    /// <summary>
    /// GetHttpContextBase always returns null here, so this returns null unless httpCtx has been
    /// set; any exception also yields null, which sends the constructor down the non-web license
    /// path.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      }
      catch (Exception) {
        return null;
      }
    }
    public Edireader() : this((System.ComponentModel.IContainer)(null), (String) (null)) {
    }

    public Edireader(String rtk) : this((System.ComponentModel.IContainer)(null), rtk) {
    }

    public Edireader(System.ComponentModel.IContainer container) : this(container, (String) (null)) {
    }
    private bool rtk_pass = false;

    /// <summary>
    /// Construction order: the inner object gets syncObj before any property is touched, then the
    /// defaults are set (entire-document DOM, X12, empty input, automatic schema format, empty
    /// XPath) so they match the DefaultValue attributes on the matching properties.
    /// </summary>
    public Edireader(System.ComponentModel.IContainer container, String rtk) {      if (container != null) {
        container.Add(this);
      }
      try {
        // syncObj is created here and never null afterwards, so the lock statements in the firing
        // methods can always take it.
        syncObj = new Object();
        obj = new ibe160C.EdiReaderEngine(this, syncObj);
        obj.SetBuildDOM(0);
        obj.SetEDIStandard(0);
        obj.SetInputData("");
        obj.SetSchemaFormat(0);
        obj.SetXPath("");
      } catch (ibe160C.EdiEngineException) {
        // Ignore exceptions when setting initial state
      }      if (ibe160C.um.T()) {
        rtk_pass = true;
      }
      else if (rtk != null) {
        // A runtime key passed to the constructor is stored so RuntimeLicense returns it later
        // instead of deriving one.
        this.rtk = rtk;
    
      ibe160C.n.s(11, typeof(Edireader), rtk);
      rtk_pass = true;}
      else if (GetHttpContext() != null &&
          (LicenseManager.CurrentContext.UsageMode ==
          LicenseUsageMode.Runtime)) {
        // LicenseManager.CurrentContext is process-wide state, so the swap happens under a lock on
        // the LicenseManager type and the previous context is always put back in the finally
        // block, even if validation throws.
        lock(typeof(LicenseManager)) {
          LicenseContext prevCtx = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new ibe160C.f();
            // LockContext stops other code from changing CurrentContext while the temporary
            // context is in use; UnlockContext below must use the same lock object.
            LicenseManager.LockContext(licenseManagerLock);
        
            LicenseManager.Validate(typeof(Edireader), (this));
        
         }
          catch (Exception) { }
          finally {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = prevCtx;
          }
        }
      }
      else {
        // The returned License is kept in lob so that MyDispose can release it.
        this.lob = LicenseManager.Validate(typeof(Edireader), (this));
    }
    }

    private string rtk;

    #region Runtime key property and exclusion vars

    /// <summary>
    /// Runtime license key (derived automatically from the development license).
    /// </summary>
    /// <remarks>
    /// Setting this value to a valid runtime key for this component will pass validation; this is intended for
    /// server-side (e.g. Web) use when the design-time license may not be present.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("EDIReader")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DefaultValue("")]
    [Browsable(false)]
    public string RuntimeLicense {
      // A non-empty stored key is returned unchanged; otherwise a key is derived once and cached
      // in rtk.
      get {
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int rtidx = 0;
    
          // rtidx is passed by reference for the derivation call; its value afterwards is not
          // used.
          rtk = ibe160C.n.E(11, typeof(Edireader), ref rtidx);
        }
        catch (Exception) {
        }
        return rtk == null ? "" : rtk;
      }
      // Null or empty values are ignored, so the current key is kept; the value "-" is stored
      // first and then cleared, so the next get derives a key again.
      set { if (value != null && value.Length > 0) rtk = value; if (value == "-") rtk = null; }
    }
    #endregion

    private System.ComponentModel.License lob;

    /// <summary>
    /// The License is disposed and set to null so a second Dispose call does not release it twice;
    /// obj is not set to null, so its Dispose can run again on a repeated call.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }

    /// <summary>
    /// base.Dispose runs in finally so the component is still removed from its container even if
    /// releasing the license or the inner object throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      }
      finally {
        base.Dispose(disposing);
      }
    }
    #region Design-Time Properties

    [ParenthesizePropertyName(true)]
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("EDI Integrator 2016 - www.componentvendor.example")]
    [Editor(typeof(AboutEdireaderTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string About {
      get {
        return "EDI Integrator 2016 [Build 7259]";
      }
      // The setter ignores any value, so the About text is fixed. It is writable only so the
      // designer can show the property with its editor.
      set { }
    }
    #endregion
    #region OnEndFunctionalGroup Event

    /// <summary>
    /// Information about end of functional group.
    /// </summary>
    /// <remarks>
    /// Occurs when a control segment is read that marks the end of a functional group.
    /// </remarks>
    [Description("Fires whenever a control segment is read that marks the end of an interchange.")]
    public event OnEndFunctionalGroupHandler OnEndFunctionalGroup;
    /// <summary>
    /// This is a delegate for the OnEndFunctionalGroup event.
    /// </summary>
    public delegate void OnEndFunctionalGroupHandler(
        object sender, 
        EdireaderEndFunctionalGroupEventArgs e
        );
    #endregion
    #region OnEndInterchange Event

    /// <summary>
    /// Information about end of interchange.
    /// </summary>
    /// <remarks>
    /// Occurs when a control segment is read that marks the end of an interchange.
    /// </remarks>
    [Description("Fires whenever a control segment is read that marks the end of an interchange.")]
    public event OnEndInterchangeHandler OnEndInterchange;
    /// <summary>
    /// This is a delegate for the OnEndInterchange event.
    /// </summary>
    public delegate void OnEndInterchangeHandler(
        object sender, 
        EdireaderEndInterchangeEventArgs e
        );
    #endregion
    #region OnEndLoop Event

    /// <summary>
    /// Information about the end of a loop.
    /// </summary>
    /// <remarks>
    /// Occurs when the specified loop is detected as one of the possible following segments in the current
    /// schema.
    /// </remarks>
    [Description("Fires when the end of a loop is detected in a transaction set.")]
    public event OnEndLoopHandler OnEndLoop;
    /// <summary>
    /// This is a delegate for the OnEndLoop event.
    /// </summary>
    public delegate void OnEndLoopHandler(
        object sender, 
        EdireaderEndLoopEventArgs e
        );
    #endregion
    #region OnEndTransaction Event

    /// <summary>
    /// Information about end of transaction.
    /// </summary>
    /// <remarks>
    /// Occurs when a control segment is read that marks the end of a transaction.
    /// </remarks>
    [Description("Fires whenever a control segment is read that marks the end of a transaction.")]
    public event OnEndTransactionHandler OnEndTransaction;
    /// <summary>
    /// This is a delegate for the OnEndTransaction event.
    /// </summary>
    public delegate void OnEndTransactionHandler(
        object sender, 
        EdireaderEndTransactionEventArgs e
        );
    #endregion
    #region OnError Event

    /// <summary>
    /// Information about errors during data delivery.
    /// </summary>
    /// <remarks>
    /// The OnError event is fired in case of exceptions. If the <i>errorCode</i> is
    /// <i>0</i>
    /// or positive, it is
    /// an EDI specific error code. If <i>errorCode</i> is negative, it is a platform-specific error. Error codes
    /// smaller than -7000 directly relate to the native SDK that this edireader is using. Error codes between -7000 and -8000
    /// that have not been described here indicate internal errors.
    /// 
    /// EDI specific error codes are as follows:
    /// 
    /// @129    Unexpected message
    /// @130    Unexpected segment
    /// @131    Unexpected composite data element
    /// @132    Unexpected simple element (data element)
    /// @133    Repeated element
    /// @134    Invalid character set in element
    /// @115    Repeated segment
    /// @135    Too many repetitions of element
    /// @137    Element length too long
    /// @138    Element length too short
    /// @140    Required simple element was not present
    /// @142    Required composite data element missing
    /// @143    Required segment missing
    /// @146    Required ASN message missing
    /// 
    /// During the use of Edireader, erroneous use of the component will
    /// mostly result in platform-specific errors.
    /// 
    /// Many of the platform-specific errors that Edireader returns as the <i>errorCode</i>
    /// are identical to those of the native SDK it uses. Error codes smaller than
    /// -7000 are error codes of this native SDK. Please refer to its specific documentation for error codes.
    /// Error codes between -7000 and -8000 not described here are SDK internal errors.
    /// 
    /// Error code 	Message	Explanation
    /// -1	Invalid input specified	You have provided an invalid input.
    /// -2	Real Time Key is null	
    /// -5	EDI Infrastructure Internal Error	
    /// -6	Required input not specified	Required parameters such as filepaths are not specified.
    /// -9	No such member: '<i>string</i>'	You have attempted to read an XPath that does not exist or have not
    /// parsed the data to read from.
    /// -10	Invalid Schema File	The given schema file is not valid or is in an unrecognized format.
    /// -11	Unknown Schema file type	The given schema file is not recognized as an xsd or bin file.
    /// -12	Internal Error: Cannot read given schema file	You may not have enough permissions to read the given file.
    /// -13	Internal Error: System ran out of memory resources	The system ran out of memory. Try increasing your
    /// available memory.
    /// -18	Internal Error: Cannot create file	File could not be opened. Check the root of the path provided, since
    /// some file paths get passed through SetCurrentDirectory().
    /// -40	Unable to get the Data Element Value	You may be trying to use a 'common knowledge' variable value (such as
    /// segment names,
    /// i.e. ST) while the value is not currently loaded in by the program. If you parse a new document, the old document's
    /// variable values are cleared.
    /// -41	Component has not been initialized. Use CompileSchema or LoadSchema to initialize the component	
    /// -4001	Syntax Error: InterchangeTagExpected	
    /// -4010	Syntax Error: FunctionalGroupGetTag	
    /// -4011	Syntax Error: FunctionalGroupTagExpected	
    /// -4017	Syntax Error: TransactionTagExpected	
    /// -4020	Syntax Error: TransactionTrailerExpected	
    /// -4021	Syntax Error: TransactionTrailFlag	
    /// -4022	Syntax Error: TransactionTrailerTag	
    /// -4023	Syntax Error: FunctionalGroupTrailerExpected	
    /// -4024	Syntax Error: FunctionalGroupTrailerTag	
    /// -4025	Syntax Error: InterChangeTrailerExpected	
    /// -4026	Syntax Error: InterChangeTrailerTag	
    /// -4030	Syntax Error: ConvertData	
    /// -4031	Syntax Error: Normalize	
    /// -4035	Syntax Error: ValidateData	
    /// -4040	Structural Error: FunctionalGroup	
    /// -4041	Structural Error: Transaction	
    /// -4042	Structural Error: Loop	
    /// -4043	Structural Error: LoopOutOfOrder	
    /// -4044	Structural Error: LoopOverflow	
    /// -4045	Structural Error: LoopOverflowLength	
    /// -4046	Structural Error: RepeatingSegments	
    /// -4050	Data Element Error: MissingElement	
    /// -4051	Data Element Error: InsufficientElements	
    /// -4052	Data Element Error: PatternMatch	
    /// -4053	Data Element Error: TooLongOrTooShort	
    /// -4054	Data Element Error: TooShort	
    /// -4055	Data Element Error: TooLong	
    /// -4056	Data Element Error: SegmentTrailer	
    /// -4057	Data Element Error: MissingConditionalElement
    /// </remarks>
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;
    /// <summary>
    /// This is a delegate for the OnError event.
    /// </summary>
    public delegate void OnErrorHandler(
        object sender, 
        EdireaderErrorEventArgs e
        );
    #endregion
    #region OnResolveSchema Event

    /// <summary>
    /// Information about new Transaction Set.
    /// </summary>
    /// <remarks>
    /// Occurs when a new transaction set is encountered and the Component does not recognize the version and does
    /// not have an appropriate schema loaded.
    /// </remarks>
    [Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
    public event OnResolveSchemaHandler OnResolveSchema;
    /// <summary>
    /// This is a delegate for the OnResolveSchema event.
    /// </summary>
    public delegate void OnResolveSchemaHandler(
        object sender, 
        EdireaderResolveSchemaEventArgs e
        );
    #endregion
    #region OnSegment Event

    /// <summary>
    /// The Segment Event.
    /// </summary>
    /// <remarks>
    /// Fires whenever a data segment in a transaction set is read.
    /// </remarks>
    [Description("Fires whenever a data segment in a transaction set is read.")]
    public event OnSegmentHandler OnSegment;
    /// <summary>
    /// This is a delegate for the OnSegment event.
    /// </summary>
    public delegate void OnSegmentHandler(
        object sender, 
        EdireaderSegmentEventArgs e
        );
    #endregion
    #region OnStartFunctionalGroup Event

    /// <summary>
    /// Information about start of functional group.
    /// </summary>
    /// <remarks>
    /// Occurs when a control segment is read that marks the start of a functional group.
    /// </remarks>
    [Description("Fires whenever a control segment is read that marks the start of a functional group.")]
    public event OnStartFunctionalGroupHandler OnStartFunctionalGroup;
    /// <summary>
    /// This is a delegate for the OnStartFunctionalGroup event.
    /// </summary>
    public delegate void OnStartFunctionalGroupHandler(
        object sender, 
        EdireaderStartFunctionalGroupEventArgs e
        );
    #endregion
    #region OnStartInterchange Event

    /// <summary>
    /// Information about start of interchange.
    /// </summary>
    /// <remarks>
    /// Occurs when a control segment is read that marks the start of an interchange.
    /// </remarks>
    [Description("Fires whenever a control segment is read that marks the start of an interchange.")]
    public event OnStartInterchangeHandler OnStartInterchange;
    /// <summary>
    /// This is a delegate for the OnStartInterchange event.
    /// </summary>
    public delegate void OnStartInterchangeHandler(
        object sender, 
        EdireaderStartInterchangeEventArgs e
        );
    #endregion
    #region OnStartLoop Event

    /// <summary>
    /// Information about the start of a loop.
    /// </summary>
    /// <remarks>
    /// Occurs when the specified loop is detected as one of the possible following segments in the current
    /// schema.
    /// </remarks>
    [Description("Fires when the starting of a loop is detected in a transaction set.")]
    public event OnStartLoopHandler OnStartLoop;
    /// <summary>
    /// This is a delegate for the OnStartLoop event.
    /// </summary>
    public delegate void OnStartLoopHandler(
        object sender, 
        EdireaderStartLoopEventArgs e
        );
    #endregion
    #region OnStartTransaction Event

    /// <summary>
    /// Information about start of transaction.
    /// </summary>
    /// <remarks>
    /// Occurs when a control segment is read that marks the start of a transaction.
    /// </remarks>
    [Description("Fires whenever a control segment is read that marks the start of a transaction.")]
    public event OnStartTransactionHandler OnStartTransaction;
    /// <summary>
    /// This is a delegate for the OnStartTransaction event.
    /// </summary>
    public delegate void OnStartTransactionHandler(
        object sender, 
        EdireaderStartTransactionEventArgs e
        );
    #endregion
    #region OnWarning Event

    /// <summary>
    /// Information about a validation warning.
    /// </summary>
    /// <remarks>
    /// Occurs when a validation warning is encountered.
    /// 
    /// Common warnings are :
    /// 
    /// 116   'Loop not valid in this position'
    /// 128   'Data element repeated more times than permitted'
    /// 130   'Data segment unexpected or not in valid sequence'
    /// 135   'Loop repeated more times than permitted'
    /// 140   'Required Data Element Missing'
    /// 199   'Miscellaneous warning'
    /// 285   'Data element was too short'
    /// 286   'Data element was too long'
    /// 288   'Element data character is not in the standard character set'
    /// 363   'Alpha characters codes are not valid'
    /// 364   'Numeric character codes are not valid'
    /// </remarks>
    [Description("Fires whenever a validation warning is encountered.")]
    public event OnWarningHandler OnWarning;
    /// <summary>
    /// This is a delegate for the OnWarning event.
    /// </summary>
    public delegate void OnWarningHandler(
        object sender, 
        EdireaderWarningEventArgs e
        );
    #endregion
    #region Control Invoke Support

    private Control invoker;

    /// <summary>
    /// If set to a valid Control, all event calls are synchronized through it.
    /// </summary>
    /// <remarks>
    /// If your GUI application is multithreaded, please set this property to a form or control, and all GUI calls will be
    /// synchronized through this control's message
    /// queue. This can be especially helpful for database applications, to ensure mutual concurrency control.
    /// 
    /// For more details see the \ref threading topic in the user guide.
    /// 
    /// If you are creating multiple instances of a multithreaded GUI component,
    /// you should consider the use of a single InvokeControl to synchronize
    /// all of these component instances.
    /// </remarks>
    [Browsable(true)]
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public System.Windows.Forms.Control InvokeThrough {
      get {
        return invoker;
    
      }
      set {
        // The control is used as it is; InvokeRequired is checked on every event, so setting null
        // or a control on the same thread makes events run directly.
        invoker = value;
    }
    }
    #endregion
    #region SyncRoot Property

    private object syncObj;

    /// <summary>
    /// Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    /// <remarks>
    /// With the default of null, component methods and events will not be synchronized.  If your system makes concurrent
    /// calls into the component instance, you should consider performing
    /// synchronization at a higher level, or in cases where the component is able to directly synchronize internally, set
    /// SyncRoot to an instance of Object.  Component code has been designed to hold list
    /// locks for mimimal durations, even during high activity use cases, so the impact of lock contention is considered
    /// very low.
    /// 
    /// Alternately, multiple instances of components can be activated with a same object Reference to ensure
    /// synchronization between them.
    /// </remarks>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      get {
        // SyncRoot is kept by the inner object, not in the syncObj field; the firing methods
        // always lock syncObj, whatever value is set here.
        return ((ibe160C.um)obj).GetSyncRoot();
    
      }
      set {
        ((ibe160C.um)obj).P(value);
    }
    }
    #endregion
    #region Event Firing Methods

    /// <summary>
    /// This method raises the OnEndFunctionalGroup event.
    /// </summary>
    /// <remarks>
    /// Information about end of functional group.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndFunctionalGroup(
        string tag, 
        string controlNumber, 
        int count, 
        string fullSegment
        ) {
      EdireaderEndFunctionalGroupEventArgs e = null;
      // The args are built only when a handler is attached, so firing an event that has no
      // subscribers costs nothing beyond this check.
      if (OnEndFunctionalGroup != null) {
        e = new EdireaderEndFunctionalGroupEventArgs();
        // Every firing method copies the inner object's current charset into the event args before
        // raising the event.
        e.Charset = ((ibe160C.um)obj).GetCharset();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._Count = count;
        e._FullSegment = fullSegment;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
            // The handler is queued on the invoking control's thread, and this thread then waits
            // on syncObj in 10 ms slices until it completes. Holding the lock here means any other
            // firing path that also locks syncObj waits until this handler has finished, so
            // handlers run one at a time even when several threads are parsing.
            IAsyncResult ar = invoker.BeginInvoke(OnEndFunctionalGroup, new object[]{this, e});
            // BeginInvoke is used instead of Invoke so the calling thread keeps polling on syncObj
            // rather than blocking outright; EndInvoke afterwards rethrows any exception the
            // handler threw, which then lands in the catch below.
            while (!ar.IsCompleted)
              ibe160C.wx.J(syncObj, 10);
            invoker.EndInvoke(ar);
          }
          }
          else
            OnEndFunctionalGroup(this, e);
        }
        catch (Exception oException) {
          // Any exception from a caller's handler is wrapped with code -1 and the prefix "External
          // application error: " so it is reported the same way as the parser's own errors.
          ibe160C.EdiEngineException ex = new ibe160C.EdiEngineException(oException, -1, "External application error: " + oException.Message);
          // OnError is raised directly here, not through FireError, so this report never goes
          // through the invoking control.
          if (OnError != null) {
            EdireaderErrorEventArgs f = new EdireaderErrorEventArgs();
            f._ErrorCode = ex.U();
            f._Description = ex.w();
            OnError(this, f);
          }
          // The wrapped exception is always passed back to the inner parser, whether or not an
          // OnError handler exists; the handler's exception is never rethrown to the caller of
          // this method.
          obj.z(ex);
        }
      }
    }

    /// <summary>
    /// This method raises the OnEndInterchange event.
    /// </summary>
    /// <remarks>
    /// Information about end of interchange.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndInterchange(
        string tag, 
        string controlNumber, 
        string fullSegment
        ) {
      EdireaderEndInterchangeEventArgs e = null;
      if (OnEndInterchange != null) {
        e = new EdireaderEndInterchangeEventArgs();
        e.Charset = ((ibe160C.um)obj).GetCharset();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._FullSegment = fullSegment;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnEndInterchange, new object[]{this, e});
            while (!ar.IsCompleted)
              ibe160C.wx.J(syncObj, 10);
            invoker.EndInvoke(ar);
          }
          }
          else
            OnEndInterchange(this, e);
        }
        catch (Exception oException) {
          ibe160C.EdiEngineException ex = new ibe160C.EdiEngineException(oException, -1, "External application error: " + oException.Message);
          if (OnError != null) {
            EdireaderErrorEventArgs f = new EdireaderErrorEventArgs();
            f._ErrorCode = ex.U();
            f._Description = ex.w();
            OnError(this, f);
          }
          obj.z(ex);
        }
      }
    }

    /// <summary>
    /// This method raises the OnEndLoop event.
    /// </summary>
    /// <remarks>
    /// Information about the end of a loop.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndLoop(
        ) {
      EdireaderEndLoopEventArgs e = null;
      if (OnEndLoop != null) {
        e = new EdireaderEndLoopEventArgs();
        e.Charset = ((ibe160C.um)obj).GetCharset();
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnEndLoop, new object[]{this, e});
            while (!ar.IsCompleted)
              ibe160C.wx.J(syncObj, 10);
            invoker.EndInvoke(ar);
    
          }
          }
          else
            OnEndLoop(this, e);
        }
        catch (Exception oException) {
          ibe160C.EdiEngineException ex = new ibe160C.EdiEngineException(oException, -1, "External application error: " + oException.Message);
          if (OnError != null) {
            EdireaderErrorEventArgs f = new EdireaderErrorEventArgs();
            f._ErrorCode = ex.U();
            f._Description = ex.w();
            OnError(this, f);
          }
          obj.z(ex);
        }
      }
    }

    /// <summary>
    /// This method raises the OnEndTransaction event.
    /// </summary>
    /// <remarks>
    /// Information about end of transaction.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransaction(
        string tag, 
        string controlNumber, 
        int count, 
        string fullSegment
        ) {
      EdireaderEndTransactionEventArgs e = null;
      if (OnEndTransaction != null) {
        e = new EdireaderEndTransactionEventArgs();
        e.Charset = ((ibe160C.um)obj).GetCharset();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._Count = count;
        e._FullSegment = fullSegment;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnEndTransaction, new object[]{this, e});
            while (!ar.IsCompleted)
              ibe160C.wx.J(syncObj, 10);
            invoker.EndInvoke(ar);
    
          }
          }
          else
            OnEndTransaction(this, e);
        }
        catch (Exception oException) {
          ibe160C.EdiEngineException ex = new ibe160C.EdiEngineException(oException, -1, "External application error: " + oException.Message);
          if (OnError != null) {
            EdireaderErrorEventArgs f = new EdireaderErrorEventArgs();
            f._ErrorCode = ex.U();
            f._Description = ex.w();
            OnError(this, f);
          }
          obj.z(ex);
        }
      }
    }

    /// <summary>
    /// This method raises the OnError event.
    /// </summary>
    /// <remarks>
    /// Information about errors during data delivery.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(
        int errorCode, 
        string description
        ) {
      EdireaderErrorEventArgs e = null;
      if (OnError != null) {
        e = new EdireaderErrorEventArgs();
        e.Charset = ((ibe160C.um)obj).GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnError, new object[]{this, e});
            while (!ar.IsCompleted)
              ibe160C.wx.J(syncObj, 10);
            invoker.EndInvoke(ar);
    
          }
          }
          else
            OnError(this, e);
        }
        catch (Exception oException) {
          // Unlike the other firing methods, a failure inside the OnError handler itself is not
          // reported again through OnError, which would recurse; it only goes to the inner parser.
          ibe160C.EdiEngineException ex = new ibe160C.EdiEngineException(oException, -1, "External application error: " + oException.Message);
          obj.z(ex);
        }
      }
    }

    /// <summary>
    /// This method raises the OnResolveSchema event.
    /// </summary>
    /// <remarks>
    /// Information about new Transaction Set.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireResolveSchema(
        string transactionCode, 
        string standardVersion
        ) {
      EdireaderResolveSchemaEventArgs e = null;
      if (OnResolveSchema != null) {
        e = new EdireaderResolveSchemaEventArgs();
        e.Charset = ((ibe160C.um)obj).GetCharset();
        e._TransactionCode = transactionCode;
        e._StandardVersion = standardVersion;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnResolveSchema, new object[]{this, e});
            while (!ar.IsCompleted)
              ibe160C.wx.J(syncObj, 10);
            invoker.EndInvoke(ar);
          }
          }
          else
            OnResolveSchema(this, e);
        }
        catch (Exception oException) {
          ibe160C.EdiEngineException ex = new ibe160C.EdiEngineException(oException, -1, "External application error: " + oException.Message);
          if (OnError != null) {
            EdireaderErrorEventArgs f = new EdireaderErrorEventArgs();
            f._ErrorCode = ex.U();
            f._Description = ex.w();
            OnError(this, f);
          }
          obj.z(ex);
        }
      }
    }

    /// <summary>
    /// This method raises the OnSegment event.
    /// </summary>
    /// <remarks>
    /// The Segment Event.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSegment(
        string tag, 
        string name, 
        string loopName, 
        string fullSegment
        ) {
      EdireaderSegmentEventArgs e = null;
      if (OnSegment != null) {
        e = new EdireaderSegmentEventArgs();
        e.Charset = ((ibe160C.um)obj).GetCharset();
        e._Tag = tag;
        e._Name = name;
        e._LoopName = loopName;
        e._FullSegment = fullSegment;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnSegment, new object[]{this, e});
            while (!ar.IsCompleted)
              ibe160C.wx.J(syncObj, 10);
            invoker.EndInvoke(ar);
          }
          }
          else
            OnSegment(this, e);
        }
        catch (Exception oException) {
          ibe160C.EdiEngineException ex = new ibe160C.EdiEngineException(oException, -1, "External application error: " + oException.Message);
          if (OnError != null) {
            EdireaderErrorEventArgs f = new EdireaderErrorEventArgs();
            f._ErrorCode = ex.U();
            f._Description = ex.w();
            OnError(this, f);
          }
          obj.z(ex);
        }
      }
    }

    /// <summary>
    /// This method raises the OnStartFunctionalGroup event.
    /// </summary>
    /// <remarks>
    /// Information about start of functional group.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartFunctionalGroup(
        string tag, 
        string controlNumber, 
        string fullSegment
        ) {
      EdireaderStartFunctionalGroupEventArgs e = null;
      if (OnStartFunctionalGroup != null) {
        e = new EdireaderStartFunctionalGroupEventArgs();
        e.Charset = ((ibe160C.um)obj).GetCharset();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._FullSegment = fullSegment;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnStartFunctionalGroup, new object[]{this, e});
            while (!ar.IsCompleted)
              ibe160C.wx.J(syncObj, 10);
            invoker.EndInvoke(ar);
          }
          }
          else
            OnStartFunctionalGroup(this, e);
        }
        catch (Exception oException) {
          ibe160C.EdiEngineException ex = new ibe160C.EdiEngineException(oException, -1, "External application error: " + oException.Message);
          if (OnError != null) {
            EdireaderErrorEventArgs f = new EdireaderErrorEventArgs();
            f._ErrorCode = ex.U();
            f._Description = ex.w();
            OnError(this, f);
          }
          obj.z(ex);
        }
      }
    }

    /// <summary>
    /// This method raises the OnStartInterchange event.
    /// </summary>
    /// <remarks>
    /// Information about start of interchange.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartInterchange(
        string tag, 
        string controlNumber, 
        string fullSegment
        ) {
      EdireaderStartInterchangeEventArgs e = null;
      if (OnStartInterchange != null) {
        e = new EdireaderStartInterchangeEventArgs();
        e.Charset = ((ibe160C.um)obj).GetCharset();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._FullSegment = fullSegment;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnStartInterchange, new object[]{this, e});
            while (!ar.IsCompleted)
              ibe160C.wx.J(syncObj, 10);
            invoker.EndInvoke(ar);
    
          }
          }
          else
            OnStartInterchange(this, e);
        }
        catch (Exception oException) {
          ibe160C.EdiEngineException ex = new ibe160C.EdiEngineException(oException, -1, "External application error: " + oException.Message);
          if (OnError != null) {
            EdireaderErrorEventArgs f = new EdireaderErrorEventArgs();
            f._ErrorCode = ex.U();
            f._Description = ex.w();
            OnError(this, f);
          }
          obj.z(ex);
        }
      }
    }

    /// <summary>
    /// This method raises the OnStartLoop event.
    /// </summary>
    /// <remarks>
    /// Information about the start of a loop.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartLoop(
        string name
        ) {
      EdireaderStartLoopEventArgs e = null;
      if (OnStartLoop != null) {
        e = new EdireaderStartLoopEventArgs();
        e.Charset = ((ibe160C.um)obj).GetCharset();
        e._Name = name;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnStartLoop, new object[]{this, e});
            while (!ar.IsCompleted)
              ibe160C.wx.J(syncObj, 10);
            invoker.EndInvoke(ar);
    
          }
          }
          else
            OnStartLoop(this, e);
        }
        catch (Exception oException) {
          ibe160C.EdiEngineException ex = new ibe160C.EdiEngineException(oException, -1, "External application error: " + oException.Message);
          if (OnError != null) {
            EdireaderErrorEventArgs f = new EdireaderErrorEventArgs();
            f._ErrorCode = ex.U();
            f._Description = ex.w();
            OnError(this, f);
          }
          obj.z(ex);
        }
      }
    }

    /// <summary>
    /// This method raises the OnStartTransaction event.
    /// </summary>
    /// <remarks>
    /// Information about start of transaction.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransaction(
        string tag, 
        string controlNumber, 
        string code, 
        string fullSegment
        ) {
      EdireaderStartTransactionEventArgs e = null;
      if (OnStartTransaction != null) {
        e = new EdireaderStartTransactionEventArgs();
        e.Charset = ((ibe160C.um)obj).GetCharset();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._Code = code;
        e._FullSegment = fullSegment;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnStartTransaction, new object[]{this, e});
            while (!ar.IsCompleted)
              ibe160C.wx.J(syncObj, 10);
            invoker.EndInvoke(ar);
          }
          }
          else
            OnStartTransaction(this, e);
        }
        catch (Exception oException) {
          ibe160C.EdiEngineException ex = new ibe160C.EdiEngineException(oException, -1, "External application error: " + oException.Message);
          if (OnError != null) {
            EdireaderErrorEventArgs f = new EdireaderErrorEventArgs();
            f._ErrorCode = ex.U();
            f._Description = ex.w();
            OnError(this, f);
          }
          obj.z(ex);
        }
      }
    }

    /// <summary>
    /// This method raises the OnWarning event.
    /// </summary>
    /// <remarks>
    /// Information about a validation warning.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireWarning(
        int warnCode, 
        string message, 
        int segmentNumber, 
        string segmentTag, 
        string technicalErrorCode, 
        string segmentErrorCode, 
        string elementErrorCode, 
        int elementPosition
        ) {
      EdireaderWarningEventArgs e = null;
      if (OnWarning != null) {
        e = new EdireaderWarningEventArgs();
        e.Charset = ((ibe160C.um)obj).GetCharset();
        e._WarnCode = warnCode;
        e._Message = message;
        e._SegmentNumber = segmentNumber;
        e._SegmentTag = segmentTag;
        e._TechnicalErrorCode = technicalErrorCode;
        e._SegmentErrorCode = segmentErrorCode;
        e._ElementErrorCode = elementErrorCode;
        e._ElementPosition = elementPosition;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnWarning, new object[]{this, e});
            while (!ar.IsCompleted)
              ibe160C.wx.J(syncObj, 10);
            invoker.EndInvoke(ar);
          }
          }
          else
            OnWarning(this, e);
        }
        catch (Exception oException) {
          ibe160C.EdiEngineException ex = new ibe160C.EdiEngineException(oException, -1, "External application error: " + oException.Message);
          if (OnError != null) {
            EdireaderErrorEventArgs f = new EdireaderErrorEventArgs();
            f._ErrorCode = ex.U();
            f._Description = ex.w();
            OnError(this, f);
          }
          obj.z(ex);
        }
      }
    }
    #endregion
    #region Component Properties

    /// <summary>
    /// Collection of elements in the current EDI segment.
    /// </summary>
    /// <remarks>
    /// This collection contains all the child elements of the current EDI segment.
    /// </remarks>
    [Browsable(false)]
    [Category("EDIReader")]
    [Description("Collection of elements in the current EDI segment.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public EDIElementList XElements {
      get {
        try {
          // A new list wrapper is built on every read, so keep the result in a local variable when
          // going through many elements. This getter throws InEDIException, while the other
          // properties throw InEDIEdireaderException.
          return new EDIElementList(obj.GetXElements(), true);
    }
        catch (ibe160C.EdiEngineException e) {
          throw new InEDIException(e);
        }
    }
    }

    /// <summary>
    /// The type of DOM to build.
    /// </summary>
    /// <remarks>
    /// When <b>BuildDOM</b> is set to
    /// <code>True</code>
    /// , an internal representation of the EDI document is
    /// created. When <b>Child_Build_DOM_Feature</b> is Enabled or Disabled, the child DOM can be built. This is requiring that the
    /// DOM has been built for the Interchange. If Interchange DOM is not built, the child DOM can not be built.
    /// </remarks>
    [Browsable(true)]
    [Category("EDIReader")]
    [Description("When True, an internal object model of the EDI document is created.")]
    [DefaultValue(EdireaderBuildDOMs.bdEntireDocument)]
    public EdireaderBuildDOMs BuildDOM {
      get {
        try {
          // The integer from the inner object is cast to the enum without a range check; a value
          // that has no named member still comes back as that number.
          return (EdireaderBuildDOMs) obj.GetBuildDOM();
    }
        catch (ibe160C.EdiEngineException e) {
          throw new InEDIEdireaderException(e);
        }
    }
      set {
        try {
          // Enum values are passed to the inner object as their integer values, so the order of
          // the enum members must match what the inner object expects.
          obj.SetBuildDOM((int) value);
        }
        catch (ibe160C.EdiEngineException e) {
          throw new InEDIEdireaderException(e);
        }
    }
    }

    /// <summary>
    /// The EDI standard used by the component.
    /// </summary>
    /// <remarks>
    /// Document format is usually detected automatically when a schema is
    /// loaded, but may be set manually using
    /// <code>EDIStandard</code>
    /// and
    /// <code>SchemaFormat</code>
    /// properties.
    /// 
    /// The
    /// <b>EDIStandardVersion</b>
    /// property may be queried to   determine the version of the EDI specification being used by   the component.
    /// </remarks>
    [Browsable(true)]
    [Category("EDIReader")]
    [Description("The document format.")]
    [DefaultValue(EdireaderEDIStandards.esX12)]
    public EdireaderEDIStandards EDIStandard {
      get {
        try {
          // The getter reads through the Ivq interface, while the setter writes through obj
          // directly.
          return (EdireaderEDIStandards) ((ibe160C.Ivq) obj).GetEDIStandard();
    }
        catch (ibe160C.EdiEngineException e) {
          throw new InEDIEdireaderException(e);
        }
    }
      set {
        try {
          obj.SetEDIStandard((int) value);
        }
        catch (ibe160C.EdiEngineException e) {
          throw new InEDIEdireaderException(e);
        }
    }
    }

    /// <summary>
    /// The EDI standard version used by the component.
    /// </summary>
    /// <remarks>
    /// The EDI standard version that the data is  encoded in.
    /// </remarks>
    [Browsable(false)]
    [Category("EDIReader")]
    [Description("The version of the EDI specification.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string EDIStandardVersion {
      get {
        try {
          return obj.GetEDIStandardVersion();
    }
        catch (ibe160C.EdiEngineException e) {
          throw new InEDIEdireaderException(e);
        }
    }
    }

    /// <summary>
    /// Data not parsed by control.
    /// </summary>
    /// <remarks>
    /// This property contains the extra data received have yet to be parsed by the   control. Extra data is
    /// returned when a schema is not found   for a specific transaction set, and the parser moves on to other   transaction
    /// sets.
    /// </remarks>
    [Browsable(false)]
    [Category("EDIReader")]
    [Description("Extra data that has not been parsed by the component.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string ExtraData {
      get {
        try {
          return obj.GetExtraData();
    }
        catch (ibe160C.EdiEngineException e) {
          throw new InEDIEdireaderException(e);
        }
    }
    }

    /// <summary>
    /// The data to parse.
    /// </summary>
    /// <remarks>
    /// Use this property to set the data to parse.
    /// </remarks>
    [Browsable(true)]
    [Category("EDIReader")]
    [Description("The data to parse.")]
    [DefaultValue("")]
    public string InputData {
      get {
        try {
          return obj.GetInputData();
    }
        catch (ibe160C.EdiEngineException e) {
          throw new InEDIEdireaderException(e);
        }
    }
      set {
        try {
          obj.SetInputData(value);
        }
        catch (ibe160C.EdiEngineException e) {
          throw new InEDIEdireaderException(e);
        }
    }
    }

    /// <summary>
    /// A file that consists of previously parsed data.
    /// </summary>
    /// <remarks>
    /// A file that consists of previously parsed data. This file can be parsed in through the InputFile property instead of setting the InputData property to a string.
    ///
    /// The parser will take the file to be as one entire file and parse all the data. If you wish to parse pieces, you will have to extract the pieces on your own.
    /// </remarks>
    [Browsable(false)]
    [Category("EDIReader")]
    [Description("The file to parse.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string InputFile {
      get {
        try {
          return obj.GetInputFile();
    }
        catch (ibe160C.EdiEngineException e) {
          throw new InEDIEdireaderException(e);
        }
    }
      set {
        try {
          obj.SetInputFile(value);
        }
        catch (ibe160C.EdiEngineException e) {
          throw new InEDIEdireaderException(e);
        }
    }
    }

    /// <summary>
    /// Current offset of the document being parsed.
    /// </summary>
    /// <remarks>
    /// This property contains the offset of the document being parsed.
    /// This property can be used to show the progress of the Edireader as it parses.
    /// </remarks>
    [Browsable(false)]
    [Category("EDIReader")]
    [Description("Current offset of the document being parsed.")]
    [DefaultValue(0L)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public long Offset {
      get {
        try {
          return obj.GetOffset();
    }
        catch (ibe160C.EdiEngineException e) {
          throw new InEDIEdireaderException(e);
        }
    }
    }

    /// <summary>
    /// The schema format for current schema.
    /// </summary>
    /// <remarks>
    /// This property is inferred using automatic detection of the schema   format. Use this property to specify the
    /// schema format if it cannot   be detected
    /// and validation is desired.
    /// </remarks>
    [Browsable(true)]
    [Category("EDIReader")]
    [Description("The format of the schema file.")]
    [DefaultValue(EdireaderSchemaFormats.schemaAutomatic)]
    public EdireaderSchemaFormats SchemaFormat {
      get {
        try {
          return (EdireaderSchemaFormats) ((ibe160C.Ivq) obj).GetSchemaFormat();
    }
        catch (ibe160C.EdiEngineException e) {
          throw new InEDIEdireaderException(e);
        }
    }
      set {
        try {
          obj.SetSchemaFormat((int) value);
        }
        catch (ibe160C.EdiEngineException e) {
          throw new InEDIEdireaderException(e);
        }
    }
    }

    /// <summary>
    /// The total number of child elements the current segment has.
    /// </summary>
    /// <remarks>
    /// This property returns the total number of child elements the current segment has.
    /// </remarks>
    [Browsable(false)]
    [Category("EDIReader")]
    [Description("Number of child elements of the current segment.")]
    [DefaultValue(0)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public int XChildren {
      get {
        try {
          return obj.GetXChildren();
    }
        catch (ibe160C.EdiEngineException e) {
          throw new InEDIEdireaderException(e);
        }
    }
    }

    /// <summary>
    /// The XPath to the segment to query.
    /// </summary>
    /// <remarks>
    /// Use this property to point to a specific segment in the document. You
    /// will then have access to the segment's children, as well as the segment's
    /// tag, transaction code, name, segment type, element information, etc.
    /// 
    /// You can either use a XPath that is relevant to the absolute root of the document,
    /// or a relative Xpath that is relevant to the previous value set for this property.
    /// </remarks>
    [Browsable(true)]
    [Category("EDIReader")]
    [Description("Provides a way to point to a specific segment in the document.")]
    [DefaultValue("")]
    public string XPath {
      get {
        try {
          return obj.GetXPath();
    }
        catch (ibe160C.EdiEngineException e) {
          throw new InEDIEdireaderException(e);
        }
    }
      set {
        try {
          // A relative path is resolved against the value set before, so the result depends on the
          // order in which XPath is assigned.
          obj.SetXPath(value);
        }
        catch (ibe160C.EdiEngineException e) {
          throw new InEDIEdireaderException(e);
        }
    }
    }

    /// <summary>
    /// The name of the current segment.
    /// </summary>
    /// <remarks>
    /// This property returns the name of the current segment.
    /// </remarks>
    [Browsable(false)]
    [Category("EDIReader")]
    [Description("The name of the current segment.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string XSegment {
      get {
        try {
          return obj.GetXSegment();
    }
        catch (ibe160C.EdiEngineException e) {
          throw new InEDIEdireaderException(e);
        }
    }
    }

    /// <summary>
    /// The number of the current segment.
    /// </summary>
    /// <remarks>
    /// This property returns the number of the current segment.
    /// </remarks>
    [Browsable(false)]
    [Category("EDIReader")]
    [Description("The number of the current segment.")]
    [DefaultValue(0)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public int XSegmentNumber {
      get {
        try {
          return obj.GetXSegmentNumber();
    }
        catch (ibe160C.EdiEngineException e) {
          throw new InEDIEdireaderException(e);
        }
    }
    }

    /// <summary>
    /// The type of the current segment.
    /// </summary>
    /// <remarks>
    /// This property returns the type of the current segment.
    /// </remarks>
    [Browsable(false)]
    [Category("EDIReader")]
    [Description("Indicates the current segment type.")]
    [DefaultValue(EdireaderXSegmentTypes.stNone)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public EdireaderXSegmentTypes XSegmentType {
      get {
        try {
          return (EdireaderXSegmentTypes) obj.GetXSegmentType();
    }
        catch (ibe160C.EdiEngineException e) {
          throw new InEDIEdireaderException(e);
        }
    }
    }

    /// <summary>
    /// The tag of the current segment.
    /// </summary>
    /// <remarks>
    /// This property returns the tag of the current segment.
    /// </remarks>
    [Browsable(false)]
    [Category("EDIReader")]
    [Description("The tag of the current segment.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string XTag {
      get {
        try {
          return obj.GetXTag();
    }
        catch (ibe160C.EdiEngineException e) {
          throw new InEDIEdireaderException(e);
        }
    }
    }

    /// <summary>
    /// The transaction code of the current segment.
    /// </summary>
    /// <remarks>
    /// This property returns the transaction code of the current segment.
    /// </remarks>
    [Browsable(false)]
    [Category("EDIReader")]
    [Description("The transaction code of the current segment.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string XTransactionCode {
      get {
        try {
          return obj.GetXTransactionCode();
    }
        catch (ibe160C.EdiEngineException e) {
          throw new InEDIEdireaderException(e);
        }
    }
    }
    #endregion
    #region Component Methods

    /// <summary>
    /// Conmpiles a schema in the EDX format.
    /// </summary>
    /// <remarks>
    /// Creating several components that use the same schema may take much time.
    /// You can use this method to create a binary EDX schema, which is more efficient than
    /// the XSD schema format. EDX schemas will also parse faster than their XSD counterparts
    /// as it contains the schema validation information within the binary structure.
    /// </remarks>
    public void CompileSchema(string xsdSchema, string binSchema
        ) {
      // Every public method runs the runtime key check once, on its first call, if the constructor
      // did not pass it; after that rtk_pass stays true for the life of the instance.
      if (!rtk_pass) {
        ibe160C.n.s(11, typeof(Edireader), rtk);
        rtk_pass = true;
      }
      try {
        // The XSD file is read from the first path and the compiled schema is written to the
        // second.
        obj.CompileSchema(xsdSchema, binSchema);
      }
      catch (ibe160C.EdiEngineException e) {
        throw new InEDIEdireaderException(e);
      }
    }

    /// <summary>
    /// Set or reset a specific configuration setting.
    /// </summary>
    /// <remarks>
    /// You can use this method to set or reset specific configuration settings. To set a configuration setting, pass a specifically formatted input string in the 'configurationString' parameter. To reset a configuration setting use the same format as setting the configuration setting, but prepend a '/' to the configuration string. Check the Configuration page for a list of failry common configuration settings.
    ///
    /// You can also use this method to read the current value of a configuration setting. To do that, pass the configuration string to this method but do not provide a parameter. Please note that the return string is inconsistent between configuration types.
    /// </remarks>
    public string Config(string configurationString
        ) {
      if (!rtk_pass) {
        ibe160C.n.s(11, typeof(Edireader), rtk);
        rtk_pass = true;
      }
      // "NodeID" is answered before the inner object is asked, so this setting works even when the
      // parser has no schema loaded.
      if (configurationString == "NodeID") {
        return ibe160C.J.m();
    }
      try {
        return obj.Config(configurationString);
      }
      catch (ibe160C.EdiEngineException e) {
        throw new InEDIEdireaderException(e);
      }
    }

    /// <summary>
    /// Displays all the schema (.EDX) information.
    /// </summary>
    /// <remarks>
    /// This method is used for debugging schemas. It displays in XML the information about the schema. This is useful
    /// for information about the schema to another application that may alter the schema.
    /// 
    /// Alteration of the schema requires knowledge of several flags for the Edireader. Setting invalid flags
    /// will seriously disrupt the schema and may render it inoperable.  Please see the SCH File Structure topic for
    /// more information.
    /// </remarks>
    public string DisplaySchemaInfo(
        ) {
      if (!rtk_pass) {
        ibe160C.n.s(11, typeof(Edireader), rtk);
        rtk_pass = true;
      }
      try {
        return ((ibe160C.Ivq) obj).DisplaySchemaInfo();
      }
      catch (ibe160C.EdiEngineException e) {
        throw new InEDIEdireaderException(e);
      }
    }

    /// <summary>
    /// Returns an XML string representing the current parsing state.
    /// </summary>
    public string DisplayXMLInfo(
        ) {
      if (!rtk_pass) {
        ibe160C.n.s(11, typeof(Edireader), rtk);
        rtk_pass = true;
      }
      try {
        return obj.DisplayXMLInfo();
      }
      catch (ibe160C.EdiEngineException e) {
        throw new InEDIEdireaderException(e);
      }
    }

    /// <summary>
    /// Ends file transfer.
    /// </summary>
    /// <remarks>
    /// Flushes any remaining data and ends the data transfer.
    /// In most cases you will not need to use Flush as the Parse method essentially calls this method at the end of a transfer.
    /// </remarks>
    public void Flush(
        ) {
      if (!rtk_pass) {
        ibe160C.n.s(11, typeof(Edireader), rtk);
        rtk_pass = true;
      }
      try {
        obj.Flush();
      }
      catch (ibe160C.EdiEngineException e) {
        throw new InEDIEdireaderException(e);
      }
    }

    /// <summary>
    /// Checks if an XPath is in the document.
    /// </summary>
    /// <remarks>
    /// This method accepts an XPath and tries to confirm whether that XPath exists in the document. You may use this method to tell whether an XPath will work before actually going through the file step by step and reading the segments.
    /// </remarks>
    public bool HasXPath(
        string XPath
        ) {
      if (!rtk_pass) {
        ibe160C.n.s(11, typeof(Edireader), rtk);
        rtk_pass = true;
      }
      try {
        return obj.HasXPath(XPath);
    }
      catch (ibe160C.EdiEngineException e) {
        throw new InEDIEdireaderException(e);
      }
    }

    /// <summary>
    /// Loads an external schema.
    /// </summary>
    /// <remarks>
    /// Schemas must be loaded before you can use the edireader to read EDI
    /// documents.
    /// </remarks>
    public void LoadSchema(
        string fileName
        ) {
      if (!rtk_pass) {
        ibe160C.n.s(11, typeof(Edireader), rtk);
        rtk_pass = true;
      }
      try {
        obj.LoadSchema(fileName);
      }
      catch (ibe160C.EdiEngineException e) {
        throw new InEDIEdireaderException(e);
      }
    }

    /// <summary>
    /// Loads an external schema from stream.
    /// </summary>
    /// <remarks>
    /// Use this method to the Edireader an EDI schema from a stream.
    /// If you are using .NET framework you can <B>LoadSchema</B>
    /// procedure for consistency.
    /// </remarks>
    public void LoadSchemaStream(
        System.IO.Stream schemaStream
        ) {
      if (!rtk_pass) {
        ibe160C.n.s(11, typeof(Edireader), rtk);
        rtk_pass = true;
      }
      try {
        // The stream is cast straight to the inner stream type; a stream of another type makes the
        // cast throw InvalidCastException, which the catch below does not handle because it only
        // catches EdiEngineException.
        obj.LoadSchemaStream((ibe160C.EngineStream)schemaStream);
      }
      catch (ibe160C.EdiEngineException e) {
        throw new InEDIEdireaderException(e);
      }
    }

    /// <summary>
    /// Parses the currently set InputData.
    /// </summary>
    /// <remarks>
    /// Use the <b>Parse</b> method to parse
    /// the currently set InputData. The <b>Input</b> must be set first. When the Parse method is called, the component will remove
    /// all parsed data to the ExtraData property and reset the internal parser.
    /// The current implementation is that when Parse has been executed once, it will be unable to execute Parse again unless
    /// Reset has been called.
    /// </remarks>
    public void Parse(
        ) {
      if (!rtk_pass) {
        ibe160C.n.s(11, typeof(Edireader), rtk);
        rtk_pass = true;
      }
      try {
        // The inner parser raises the Fire methods above while it runs, so handlers run during
        // this call, on this thread unless InvokeThrough is set.
        obj.Parse();
      }
      catch (ibe160C.EdiEngineException e) {
        throw new InEDIEdireaderException(e);
      }
    }

    /// <summary>
    /// Resets internal data structures and parser progress.
    /// </summary>
    /// <remarks>
    /// Use the Reset method to reset Edireader to its initial values. This method will not unload any schemas. If you
    /// wish to unload a schema, you need to create a new Edireader control.
    /// </remarks>
    public void Reset(
        ) {
      if (!rtk_pass) {
        ibe160C.n.s(11, typeof(Edireader), rtk);
        rtk_pass = true;
      }
      try {
        // Loaded schemas stay loaded after this call; only the parse state and progress are
        // cleared.
        obj.Reset();
      }
      catch (ibe160C.EdiEngineException e) {
        throw new InEDIEdireaderException(e);
      }
    }

    /// <summary>
    /// Parses the EDI data from an input stream.
    /// </summary>
    /// <remarks>
    /// Use this method to read and parse the EDI data from an input stream.
    /// The InputData and InputFile configuration settings are ignored.
    /// </remarks>
    public void SetInputStream(
        System.IO.Stream inputStream
        ) {
      if (!rtk_pass) {
        ibe160C.n.s(11, typeof(Edireader), rtk);
        rtk_pass = true;
      }
      try {
        // The same direct cast as in LoadSchemaStream applies: only streams of the inner stream
        // type are accepted without an InvalidCastException.
        obj.SetInputStream((ibe160C.EngineStream)inputStream);
      }
      catch (ibe160C.EdiEngineException e) {
        throw new InEDIEdireaderException(e);
      }
    }

    /// <summary>
    /// Tries to go to the specified XPath.
    /// </summary>
    /// <remarks>
    /// This method is similar to HasXPath in that it currently determines whether the XPath within the document exists. However, it switches the XPath to the path provided, so that the rest of the properties are relevant to the data in that XPath.
    /// </remarks>
    public bool TryXPath(
        string xpath
        ) {
      if (!rtk_pass) {
        ibe160C.n.s(11, typeof(Edireader), rtk);
        rtk_pass = true;
      }
      try {
        // Unlike HasXPath, this call changes the current XPath when it succeeds, so the
        // X-properties read afterwards describe the new segment.
        return obj.TryXPath(xpath);
      }
      catch (ibe160C.EdiEngineException e) {
        throw new InEDIEdireaderException(e);
      }
    }
    #endregion
  }
}
