/*
 * Exposes an SNMP trap and inform receiver as a Windows Forms designer component, and forwards
 * every property and method to the one SnmpEventDispatcher held in obj. Dispatcher errors are
 * rethrown as IPWorksSSNMPSnmptrapmgrException, or as IPWorksSSNMPException for Objects. The
 * dispatcher calls back into the public Fire* methods. Each one builds an event-args object, runs
 * the user handler inline or on the InvokeThrough control's thread, and copies the fields a
 * handler may edit back into one-element arrays. A handler that throws is reported through OnError
 * and then passed to the dispatcher's HandleError. License validation starts in the constructor;
 * if that leaves rtk_pass false, the first call into the Methods region checks again with rtk.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using nsoftware.IPWorksSSNMP;
using MibParsing;

namespace nsoftware.IPWorksSSNMP {
  /// <summary>
  /// LicenseManager.Validate in the constructor uses the provider named here, and DefaultEvent
  /// makes OnTrap the event a designer selects by default.
  /// </summary>
  [LicenseProvider(typeof(nsoftware.IPWorksSSNMP.SnmptrapmgrExtraValues))]
  [DefaultEvent("OnTrap")]
  public class Snmptrapmgr: System.ComponentModel.Component, ISnmpComponent2 {
    
    #region Private Members
    
        /// <summary>
        /// Does all protocol and socket work for this component. It gets this component and syncObj
        /// when it is constructed, and every property, method and Fire* callback goes through it.
        /// </summary>
        private SnmpEventDispatcher obj;
    /// <summary>
    /// The same object is given to the dispatcher and is locked by every Fire* method while it
    /// waits for a marshaled handler, so marshaled events from this component run one at a time.
    /// </summary>
    private object syncObj; // for synchronization of events
    /// <summary>
    /// Token passed to LicenseManager.LockContext and UnlockContext, so only code holding this
    /// object can unlock the temporary runtime context set during validation.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Runtime key from the constructor or from RuntimeLicense, with null meaning none. The lazy
    /// checks in the Methods region pass it to LicenseHelper.CheckLicense.
    /// </summary>
    private string rtk;
    /// <summary>
    /// License returned by LicenseManager.Validate on the constructor's ordinary path; MyDispose
    /// disposes it and clears it.
    /// </summary>
    private System.ComponentModel.License lob;
    private static object httpCtx = null;
    
    private static object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// Returns httpCtx when it is set and otherwise GetHttpContextBase. Any exception becomes null,
    /// so choosing the constructor's license branch cannot throw here.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      }
      catch {
        return null;
      }
      
    }    
  
    #endregion

    #region Constructors and Destructor

    /// <summary>
    /// Delegates to the full constructor with no container and no runtime key, so validation goes
    /// through LicenseManager.
    /// </summary>
    public Snmptrapmgr() : 
        
        this(null, null) {
    }
    
    /// <summary>
    /// Passing a key makes the full constructor check it with LicenseHelper.CheckLicense instead of
    /// LicenseManager.Validate.
    /// </summary>
    public Snmptrapmgr(string rtk) : 
        
        this(null, rtk) {
    }
    
    /// <summary>
    /// Adds the component to the given container, which disposes its components when it is itself
    /// disposed; no runtime key is passed.
    /// </summary>
    public Snmptrapmgr(System.ComponentModel.IContainer container): 
        
        this(container, null) {    }
    
    /// <summary>
    /// True once a license check has passed or was skipped. While it is false, each method in the
    /// Methods region runs LicenseHelper.CheckLicense first, so the check repeats until one
    /// succeeds.
    /// </summary>
    bool rtk_pass = false;
    public Snmptrapmgr(System.ComponentModel.IContainer container, string rtk) : base() {
      // Registration happens before any license step, so the container holds the component even if
      // a later check throws.
      if (container != null) {
        container.Add(this);
      }
      
      // The dispatcher is set up before the license logic. An SnmpException raised during setup is
      // caught here, so the license steps below still run.
      try{
        syncObj = new object(); 

        // The dispatcher gets this component and the same syncObj the Fire* methods lock, so
        // callbacks and marshaling share one lock.
        obj = new SnmpEventDispatcher(this, syncObj);

        // Starts with an empty engine id and port 162, which is the standard SNMP trap port and
        // matches the LocalPort DefaultValue.
        obj.SetLocalEngineId(new byte[] {});
        ((UdpChannel)obj).SetLocalPort(162);
      }catch(SnmpException){
      }
      
      // When FipsSettings reports the check as skipped, rtk_pass is set and the constructor
      // returns. Neither the key check nor LicenseManager validation runs, and no method checks
      // later.
      if (FipsSettings.IsLicenseCheckSkipped()) {
        rtk_pass = true;
        
        return;
      }
      
      // An explicit key is stored and checked right away. If CheckLicense throws, construction
      // fails; otherwise rtk_pass spares every later method the lazy check.
      if (rtk != null) {
        this.rtk = rtk;
        LicenseHelper.CheckLicense(75, typeof(Snmptrapmgr), rtk);
        rtk_pass = true;
        return;
      }
      
      // Taken only when GetHttpContext returns an object and LicenseManager is in runtime mode.
      // Validation then runs under a temporary RuntimeLicenseContext instead of the current one.
      if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // Locking the LicenseManager type serializes this context swap with any other code that
        // locks the same type.
        lock(typeof(System.ComponentModel.LicenseManager)) {
          
          // The previous context is kept so the finally block can restore it whether Validate
          // passes or throws.
          System.ComponentModel.LicenseContext prev = System.ComponentModel.LicenseManager.CurrentContext;
          
          try {
            System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
            // Keeps other code from replacing the context while Validate runs. The finally block
            // undoes it with the same token.
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            // Its result is discarded and any exception is caught, so on this path lob stays null
            // and rtk_pass stays false. The first method call then does the check with rtk.
            System.ComponentModel.LicenseManager.Validate(typeof(Snmptrapmgr), this);
          }
          catch(System.Exception) {
          }
          finally {
            // Unlocking must come before restoring prev, because LicenseManager refuses to change
            // CurrentContext while the context is locked.
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = prev;
          }
        }
      }
      else {
        // Validate throws a LicenseException when no valid license is found, and that aborts
        // construction. rtk_pass stays false here, so methods still run their lazy check once.
        lob = System.ComponentModel.LicenseManager.Validate(typeof(Snmptrapmgr), this);    
      }
    }

    
    
    /// <summary>
    /// Dispose calls it whatever the disposing flag is. The license is released first and lob is
    /// set to null so a repeated call skips it; then the dispatcher is disposed.
    /// </summary>
    private void MyDispose() {
      if(lob != null) {
        lob.Dispose();
        lob = null;
      }
      
      if(obj != null) obj.Dispose();
    }
    
    #endregion
    
    [Browsable(false)]
    [Category("SNMPTrapMgr")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [DefaultValue("")]
    [Description("Runtime license key (derived automatically from the development license).")]
    public string RuntimeLicense {
      get {
        // A non-empty stored key is returned as is; only a null or empty rtk triggers a lookup.
        if (!(rtk == null || rtk.Length <= 0)) return rtk;      
        try {     
          int retval = 0;
          // Asks LicenseHelper for a key and caches the result in rtk, so later reads skip the
          // lookup while it is non-empty.
          rtk = LicenseHelper.GetRuntimeKey(75, typeof(Snmptrapmgr), ref retval);         
        }
        catch (Exception){}
        return (rtk == null)?"":rtk;
      }
      set {
        // Null or empty values leave the stored key unchanged, so assigning "" cannot erase a key.
        if (value != null && value.Length > 0) rtk = value;
        
        // "-" clears the key. It first passes the length check above and is stored, then this line
        // replaces it with null. For example, setting "-" after "ABC" leaves rtk null, and the
        // next get asks GetRuntimeKey again.
        if (value == "-") rtk = null;
      }
    }
    
    /// <summary>
    /// MyDispose runs inside try, so base.Dispose still runs if releasing the license or the
    /// dispatcher throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      }
      finally {
        base.Dispose(disposing);
      }
    }
    
    #region Properties
    
    [Description("Information about the component. Click to visit the product web page.")]
     [ParenthesizePropertyName(true)]
     [Editor(typeof(nsoftware.IPWorksSSNMP.AboutSnmptrapmgrTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
     [DefaultValue("IP*Works! S/SNMP V9 - www.componentvendor.example")]
     public string About {
      // Returns a fixed build string, and the empty setter drops any assigned value, so a
      // designer-serialized value has no effect.
      get {
        return "IP*Works! S/SNMP V9 [Build 6160]";
      }
      set {}
    }
    
    [Browsable(true)]
     [Category("SNMPTrapMgr")]
     [Description("The objects in the current request.")]
     
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    
    
    public SNMPObjectList Objects {
      get {
        try {
            
            // Wraps the dispatcher's current objects in a new SNMPObjectList on every read.
            // Failures are wrapped as IPWorksSSNMPException, not the component-specific exception
            // the other members use.
            return new SNMPObjectList(obj.GetObjects(), false);
                      
        }
        catch(SnmpException be) {
          throw (new IPWorksSSNMPException(be));
        }
      }
    }
    
    #endregion
    
    #region Events
    
    #region OnBadPacket
    [Description("Fired for erroneous and/or malformed messages.")]
    public event OnBadPacketHandler OnBadPacket;
    public delegate void OnBadPacketHandler(object sender, SnmptrapmgrBadPacketEventArgs e);

    /// <summary>
    /// Called by the dispatcher for an erroneous packet. report is a one-element in/out array: its
    /// value seeds e.Report, and the handler's final value is copied back after the call, even when
    /// the handler threw.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBadPacket(byte[] packet, string sourceAddress, int sourcePort, int errorCode, string errorDescription, bool[] report) {
      // With no handler attached, no args are built and report keeps the value the dispatcher
      // passed in.
      if (OnBadPacket != null) {
        SnmptrapmgrBadPacketEventArgs e = new SnmptrapmgrBadPacketEventArgs();
        // Event args get the same charset that LocalEngineId uses for its TextCodec conversions.
        e.Charset = ((FipsSettings)obj).GetCharset();
        e._PacketB = packet;
        e._SourceAddress = sourceAddress;
        e._SourcePort = sourcePort;
        e._ErrorCode = errorCode;
        e._ErrorDescription = errorDescription;
        e._Report = report[0];
        
        try {
          // Marshals only when InvokeThrough is set and this thread is not the control's thread.
          // Otherwise the handler runs inline on the dispatcher's calling thread.
          if ( invoker != null && invoker.InvokeRequired ) {
            // Holding syncObj during the wait keeps other Fire* calls on this component from
            // marshaling at the same time.
            lock(syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnBadPacket, new object[] { this, e} );
              
              // Polls for completion and calls DictionaryHelper.Wait on syncObj with 10 between
              // checks, until the control's thread has run the handler.
              while(!ar.IsCompleted)
                DictionaryHelper.Wait(syncObj, 10);
              
              // EndInvoke rethrows an exception raised by the handler on the control's thread, so
              // it reaches the catch below just as an inline failure does.
              invoker.EndInvoke(ar);
            }
          }
          else
            OnBadPacket(this, e);
        }
        catch(Exception ex) {
          // Any handler failure becomes an SnmpException with code -1 and a prefixed message. For
          // example, an exception with message "bad" becomes "External application error: bad".
          SnmpException ex1 = new SnmpException(ex, 
              -1, "External application error: " + ex.Message);
          // OnError is raised directly on this thread without the marshaling above, and only
          // afterwards does the dispatcher's HandleError receive the exception.
          if (OnError != null) {
            nsoftware.IPWorksSSNMP.SnmptrapmgrErrorEventArgs e2 = new SnmptrapmgrErrorEventArgs();
            
            e2._ErrorCode = ex1.GetCode();
            e2._Description = ex1.GetMessage();
            
            OnError(this, e2);
          }
          // If HandleError throws, the write-back below is skipped and the exception leaves this
          // method.
          obj.HandleError(ex1);
        }
        // Returns the handler's decision to the dispatcher through the shared array.
        report[0] = e._Report;
      }
    }
    #endregion
    
    #region OnCacheEntry
    [Description("Shows engines and users in the internal cache.")]
    public event OnCacheEntryHandler OnCacheEntry;
    public delegate void OnCacheEntryHandler(object sender, SnmptrapmgrCacheEntryEventArgs e);

    /// <summary>
    /// Informational event with no in/out arrays, so nothing is copied back. It follows the same
    /// marshaling and error path as FireBadPacket.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCacheEntry(byte[] engineId, int engineBoots, int engineTime, string user, string authenticationProtocol, string authenticationPassword, string encryptionAlgorithm, string encryptionPassword) {
      if (OnCacheEntry != null) {
        SnmptrapmgrCacheEntryEventArgs e = new SnmptrapmgrCacheEntryEventArgs();
        e.Charset = ((FipsSettings)obj).GetCharset();
        e._EngineIdB = engineId;
        e._EngineBoots = engineBoots;
        e._EngineTime = engineTime;
        e._User = user;
        e._AuthenticationProtocol = authenticationProtocol;
        e._AuthenticationPassword = authenticationPassword;
        e._EncryptionAlgorithm = encryptionAlgorithm;
        e._EncryptionPassword = encryptionPassword;
        
        try {
          if ( invoker != null && invoker.InvokeRequired ) {
            lock(syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnCacheEntry, new object[] { this, e} );
              
              while(!ar.IsCompleted)
                DictionaryHelper.Wait(syncObj, 10);
              
              invoker.EndInvoke(ar);
            }
          }
          else
            OnCacheEntry(this, e);
          
        }
        catch(Exception ex) {
          SnmpException ex1 = new SnmpException(ex, 
              -1, "External application error: " + ex.Message);
          if (OnError != null) {
            nsoftware.IPWorksSSNMP.SnmptrapmgrErrorEventArgs e2 = new SnmptrapmgrErrorEventArgs();
            
            e2._ErrorCode = ex1.GetCode();
            e2._Description = ex1.GetMessage();
            
            OnError(this, e2);
          }
          obj.HandleError(ex1);
        }
      }
    }
    #endregion
    
    #region OnCheckEngine
    [Description("Fired to check engine parameters (timeliness, etc.).")]
    public event OnCheckEngineHandler OnCheckEngine;
    public delegate void OnCheckEngineHandler(object sender, SnmptrapmgrCheckEngineEventArgs e);

    /// <summary>
    /// accept[0] seeds e.Accept, and whatever the handler leaves there is written back, so the
    /// dispatcher reads the verdict from the array after the call.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCheckEngine(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string remoteAddress, int remotePort, bool isNew, bool[] accept) {
      if (OnCheckEngine != null) {
        SnmptrapmgrCheckEngineEventArgs e = new SnmptrapmgrCheckEngineEventArgs();
        e.Charset = ((FipsSettings)obj).GetCharset();
        e._EngineIdB = engineId;
        e._EngineBoots = engineBoots;
        e._EngineTime = engineTime;
        e._User = user;
        e._SecurityLevel = securityLevel;
        e._RemoteAddress = remoteAddress;
        e._RemotePort = remotePort;
        e._IsNew = isNew;
        // Starting from the dispatcher's value means a handler that does not touch Accept keeps
        // the dispatcher's default.
        e._Accept = accept[0];
        
        try {
          if ( invoker != null && invoker.InvokeRequired ) {
            lock(syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnCheckEngine, new object[] { this, e} );
              
              while(!ar.IsCompleted)
                DictionaryHelper.Wait(syncObj, 10);
              
              invoker.EndInvoke(ar);
            }
          }
          else
            OnCheckEngine(this, e);
        }
        catch(Exception ex) {
          SnmpException ex1 = new SnmpException(ex, 
              -1, "External application error: " + ex.Message);
          if (OnError != null) {
            nsoftware.IPWorksSSNMP.SnmptrapmgrErrorEventArgs e2 = new SnmptrapmgrErrorEventArgs();
            
            e2._ErrorCode = ex1.GetCode();
            e2._Description = ex1.GetMessage();
            
            OnError(this, e2);
          }
          obj.HandleError(ex1);
        }
        // Runs after the try/catch, so a handler that set Accept before throwing still has its
        // value returned, unless HandleError threw.
        accept[0] = e._Accept;
      }
    }
    #endregion
    
    #region OnDiscoveryRequest
    [Description("Fired when an SNMPv3 discovery packet is received.")]
    public event OnDiscoveryRequestHandler OnDiscoveryRequest;
    public delegate void OnDiscoveryRequestHandler(object sender, SnmptrapmgrDiscoveryRequestEventArgs e);

    /// <summary>
    /// respond[0] is an in/out flag seeded from the dispatcher and written back after the handler
    /// has run.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDiscoveryRequest(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string sourceAddress, int sourcePort, bool[] respond) {
      if (OnDiscoveryRequest != null) {
        SnmptrapmgrDiscoveryRequestEventArgs e = new SnmptrapmgrDiscoveryRequestEventArgs();
        e.Charset = ((FipsSettings)obj).GetCharset();
        e._EngineIdB = engineId;
        e._EngineBoots = engineBoots;
        e._EngineTime = engineTime;
        e._User = user;
        e._SecurityLevel = securityLevel;
        e._SourceAddress = sourceAddress;
        e._SourcePort = sourcePort;
        e._Respond = respond[0];
        
        try {
          if ( invoker != null && invoker.InvokeRequired ) {
            lock(syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnDiscoveryRequest, new object[] { this, e} );
              
              while(!ar.IsCompleted)
                DictionaryHelper.Wait(syncObj, 10);
              
              invoker.EndInvoke(ar);
            }
          }
          else
            OnDiscoveryRequest(this, e);
        }
        catch(Exception ex) {
          SnmpException ex1 = new SnmpException(ex, 
              -1, "External application error: " + ex.Message);
          if (OnError != null) {
            nsoftware.IPWorksSSNMP.SnmptrapmgrErrorEventArgs e2 = new SnmptrapmgrErrorEventArgs();
            
            e2._ErrorCode = ex1.GetCode();
            e2._Description = ex1.GetMessage();
            
            OnError(this, e2);
          }
          obj.HandleError(ex1);
        }
        // Copies the handler's choice back for the dispatcher to act on.
        respond[0] = e._Respond;
      }
    }
    #endregion
    
    #region OnError
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;
    public delegate void OnErrorHandler(object sender, SnmptrapmgrErrorEventArgs e);

    /// <summary>
    /// Unlike the other Fire* methods, a failing OnError handler is not reported to OnError again,
    /// which would call the same failing handler once more. The failure goes only to HandleError.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        SnmptrapmgrErrorEventArgs e = new SnmptrapmgrErrorEventArgs();
        e.Charset = ((FipsSettings)obj).GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;
        
        try {
          if ( invoker != null && invoker.InvokeRequired ) {
            lock(syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnError, new object[] { this, e} );
              
              while(!ar.IsCompleted)
                DictionaryHelper.Wait(syncObj, 10);
              
              invoker.EndInvoke(ar);
            }
          }
          else
            OnError(this, e);
          
        }
        catch(Exception ex) {
          SnmpException ex1 = new SnmpException(ex, 
              -1, "External application error: " + ex.Message);
          obj.HandleError(ex1);
        }
      }
    }
    #endregion
    
    #region OnGetUserPassword
    [Description("Retrieves a password associated with a user.")]
    public event OnGetUserPasswordHandler OnGetUserPassword;
    public delegate void OnGetUserPasswordHandler(object sender, SnmptrapmgrGetUserPasswordEventArgs e);

    /// <summary>
    /// password[0] and encryptionAlgorithm[0] are both in/out values. The handler can supply or
    /// change them, and both are copied back after it returns.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireGetUserPassword(int passwordType, string user, byte[] engineId, string[] password, int[] encryptionAlgorithm) {
      if (OnGetUserPassword != null) {
        SnmptrapmgrGetUserPasswordEventArgs e = new SnmptrapmgrGetUserPasswordEventArgs();
        e.Charset = ((FipsSettings)obj).GetCharset();
        e._PasswordType = passwordType;
        e._User = user;
        e._EngineIdB = engineId;
        e._Password = password[0];
        e._EncryptionAlgorithm = encryptionAlgorithm[0];
        
        try {
          if ( invoker != null && invoker.InvokeRequired ) {
            lock(syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnGetUserPassword, new object[] { this, e} );
              
              while(!ar.IsCompleted)
                DictionaryHelper.Wait(syncObj, 10);
              
              invoker.EndInvoke(ar);
            }
          }
          else
            OnGetUserPassword(this, e);
        }
        catch(Exception ex) {
          SnmpException ex1 = new SnmpException(ex, 
              -1, "External application error: " + ex.Message);
          if (OnError != null) {
            nsoftware.IPWorksSSNMP.SnmptrapmgrErrorEventArgs e2 = new SnmptrapmgrErrorEventArgs();
            
            e2._ErrorCode = ex1.GetCode();
            e2._Description = ex1.GetMessage();
            
            OnError(this, e2);
          }
          obj.HandleError(ex1);
        }
        // Both slots are always rewritten, even with unchanged values, so the dispatcher can read
        // the arrays after every call.
        password[0] = e._Password;
        encryptionAlgorithm[0] = e._EncryptionAlgorithm;
      }
    }
    #endregion
    
    #region OnGetUserSecurityLevel
    [Description("Sets the security level for an incoming packet.")]
    public event OnGetUserSecurityLevelHandler OnGetUserSecurityLevel;
    public delegate void OnGetUserSecurityLevelHandler(object sender, SnmptrapmgrGetUserSecurityLevelEventArgs e);

    /// <summary>
    /// securityLevel[0] seeds e.SecurityLevel, and the handler's value is written back for the
    /// dispatcher to apply.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireGetUserSecurityLevel(string user, byte[] engineId, int[] securityLevel) {
      if (OnGetUserSecurityLevel != null) {
        SnmptrapmgrGetUserSecurityLevelEventArgs e = new SnmptrapmgrGetUserSecurityLevelEventArgs();
        e.Charset = ((FipsSettings)obj).GetCharset();
        e._User = user;
        e._EngineIdB = engineId;
        e._SecurityLevel = securityLevel[0];
        
        try {
          if ( invoker != null && invoker.InvokeRequired ) {
            lock(syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnGetUserSecurityLevel, new object[] { this, e} );
              
              while(!ar.IsCompleted)
                DictionaryHelper.Wait(syncObj, 10);
              
              invoker.EndInvoke(ar);
            }
          }
          else
            OnGetUserSecurityLevel(this, e);
        }
        catch(Exception ex) {
          SnmpException ex1 = new SnmpException(ex, 
              -1, "External application error: " + ex.Message);
          if (OnError != null) {
            nsoftware.IPWorksSSNMP.SnmptrapmgrErrorEventArgs e2 = new SnmptrapmgrErrorEventArgs();
            
            e2._ErrorCode = ex1.GetCode();
            e2._Description = ex1.GetMessage();
            
            OnError(this, e2);
          }
          obj.HandleError(ex1);
        }
        securityLevel[0] = e._SecurityLevel;
      }
    }
    #endregion
    
    #region OnHashPassword
    [Description("Fired before and after a password is hashed.")]
    public event OnHashPasswordHandler OnHashPassword;
    public delegate void OnHashPasswordHandler(object sender, SnmptrapmgrHashPasswordEventArgs e);

    /// <summary>
    /// hash[0] is in/out: the current hash seeds e.Hash, and the value the handler leaves is copied
    /// back.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireHashPassword(string password, int authAlgorithm, string[] hash) {
      if (OnHashPassword != null) {
        SnmptrapmgrHashPasswordEventArgs e = new SnmptrapmgrHashPasswordEventArgs();
        e.Charset = ((FipsSettings)obj).GetCharset();
        e._Password = password;
        e._AuthAlgorithm = authAlgorithm;
        e._Hash = hash[0];
        
        try {
          if ( invoker != null && invoker.InvokeRequired ) {
            lock(syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnHashPassword, new object[] { this, e} );
              
              while(!ar.IsCompleted)
                DictionaryHelper.Wait(syncObj, 10);
              
              invoker.EndInvoke(ar);
            }
          }
          else
            OnHashPassword(this, e);
        }
        catch(Exception ex) {
          SnmpException ex1 = new SnmpException(ex, 
              -1, "External application error: " + ex.Message);
          if (OnError != null) {
            nsoftware.IPWorksSSNMP.SnmptrapmgrErrorEventArgs e2 = new SnmptrapmgrErrorEventArgs();
            
            e2._ErrorCode = ex1.GetCode();
            e2._Description = ex1.GetMessage();
            
            OnError(this, e2);
          }
          obj.HandleError(ex1);
        }
        hash[0] = e._Hash;
      }
    }
    #endregion
    
    #region OnInformRequest
    [Description("Fired when an InformRequest packet is received.")]
    public event OnInformRequestHandler OnInformRequest;
    public delegate void OnInformRequestHandler(object sender, SnmptrapmgrInformRequestEventArgs e);

    /// <summary>
    /// errorIndex, errorStatus and respond are in/out through one-element arrays. errorDescription
    /// is passed in only, so a handler's change to it is not returned.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireInformRequest(int requestId, int SNMPVersion, string community, string user, int securityLevel, string sourceAddress, int sourcePort, int[] errorIndex, int[] errorStatus, string errorDescription, bool[] respond) {
      if (OnInformRequest != null) {
        SnmptrapmgrInformRequestEventArgs e = new SnmptrapmgrInformRequestEventArgs();
        e.Charset = ((FipsSettings)obj).GetCharset();
        e._RequestId = requestId;
        e._SNMPVersion = SNMPVersion;
        e._Community = community;
        e._User = user;
        e._SecurityLevel = securityLevel;
        e._SourceAddress = sourceAddress;
        e._SourcePort = sourcePort;
        e._ErrorIndex = errorIndex[0];
        e._ErrorStatus = errorStatus[0];
        e._ErrorDescription = errorDescription;
        e._Respond = respond[0];
        
        try {
          if ( invoker != null && invoker.InvokeRequired ) {
            lock(syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnInformRequest, new object[] { this, e} );
              
              while(!ar.IsCompleted)
                DictionaryHelper.Wait(syncObj, 10);
              
              invoker.EndInvoke(ar);
            }
          }
          else
            OnInformRequest(this, e);
        }
        catch(Exception ex) {
          SnmpException ex1 = new SnmpException(ex, 
              -1, "External application error: " + ex.Message);
          if (OnError != null) {
            nsoftware.IPWorksSSNMP.SnmptrapmgrErrorEventArgs e2 = new SnmptrapmgrErrorEventArgs();
            
            e2._ErrorCode = ex1.GetCode();
            e2._Description = ex1.GetMessage();
            
            OnError(this, e2);
          }
          obj.HandleError(ex1);
        }
        // The three write-backs run in this order after the handler, or after error handling when
        // HandleError returns.
        errorIndex[0] = e._ErrorIndex;
        errorStatus[0] = e._ErrorStatus;
        respond[0] = e._Respond;
      }
    }
    #endregion
    
    #region OnPacketTrace
    [Description("Fired for every packet sent or received.")]
    public event OnPacketTraceHandler OnPacketTrace;
    public delegate void OnPacketTraceHandler(object sender, SnmptrapmgrPacketTraceEventArgs e);

    /// <summary>
    /// Trace-only event with no in/out arrays; direction and address are passed to the handler
    /// unchanged.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePacketTrace(byte[] packet, int direction, string packetAddress, int packetPort) {
      if (OnPacketTrace != null) {
        SnmptrapmgrPacketTraceEventArgs e = new SnmptrapmgrPacketTraceEventArgs();
        e.Charset = ((FipsSettings)obj).GetCharset();
        e._PacketB = packet;
        e._Direction = direction;
        e._PacketAddress = packetAddress;
        e._PacketPort = packetPort;
        
        try {
          if ( invoker != null && invoker.InvokeRequired ) {
            lock(syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnPacketTrace, new object[] { this, e} );
              
              while(!ar.IsCompleted)
                DictionaryHelper.Wait(syncObj, 10);
              
              invoker.EndInvoke(ar);
            }
          }
          else
            OnPacketTrace(this, e);
          
        }
        catch(Exception ex) {
          SnmpException ex1 = new SnmpException(ex, 
              -1, "External application error: " + ex.Message);
          if (OnError != null) {
            nsoftware.IPWorksSSNMP.SnmptrapmgrErrorEventArgs e2 = new SnmptrapmgrErrorEventArgs();
            
            e2._ErrorCode = ex1.GetCode();
            e2._Description = ex1.GetMessage();
            
            OnError(this, e2);
          }
          obj.HandleError(ex1);
        }
      }
    }
    #endregion
    
    #region OnTrap
    [Description("Fired when a SNMP trap packet is received.")]
    public event OnTrapHandler OnTrap;
    public delegate void OnTrapHandler(object sender, SnmptrapmgrTrapEventArgs e);

    /// <summary>
    /// No in/out arrays, so the handler only observes the trap. The timestamp stays a long end to
    /// end.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTrap(int requestId, int SNMPVersion, string community, string user, int securityLevel, string trapOID, long timeStamp, string agentAddress, string sourceAddress, int sourcePort) {
      if (OnTrap != null) {
        SnmptrapmgrTrapEventArgs e = new SnmptrapmgrTrapEventArgs();
        e.Charset = ((FipsSettings)obj).GetCharset();
        e._RequestId = requestId;
        e._SNMPVersion = SNMPVersion;
        e._Community = community;
        e._User = user;
        e._SecurityLevel = securityLevel;
        e._TrapOID = trapOID;
        e._TimeStamp = timeStamp;
        e._AgentAddress = agentAddress;
        e._SourceAddress = sourceAddress;
        e._SourcePort = sourcePort;
        
        try {
          if ( invoker != null && invoker.InvokeRequired ) {
            lock(syncObj) {
              IAsyncResult ar = invoker.BeginInvoke(OnTrap, new object[] { this, e} );
              
              while(!ar.IsCompleted)
                DictionaryHelper.Wait(syncObj, 10);
              
              invoker.EndInvoke(ar);
            }
          }
          else
            OnTrap(this, e);
          
        }
        catch(Exception ex) {
          SnmpException ex1 = new SnmpException(ex, 
              -1, "External application error: " + ex.Message);
          if (OnError != null) {
            nsoftware.IPWorksSSNMP.SnmptrapmgrErrorEventArgs e2 = new SnmptrapmgrErrorEventArgs();
            
            e2._ErrorCode = ex1.GetCode();
            e2._Description = ex1.GetMessage();
            
            OnError(this, e2);
          }
          obj.HandleError(ex1);
        }
      }
    }
    #endregion
    
    /// <summary>
    /// When non-null, every Fire* method checks InvokeRequired on this control for each event. Null
    /// means handlers run on whatever thread the dispatcher uses to fire them.
    /// </summary>
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [DefaultValue(null)]
    [Browsable(true)]
    public Control InvokeThrough {
      get {
        return invoker;
      }
      set {
        invoker = value;
      }
    }
	
	/// <summary>
	/// Read by each Fire* method without a lock, so a change takes effect from the next event
	/// onward.
	/// </summary>
	private Control invoker;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
    public object SyncRoot
    {
      // Delegates both directions to the dispatcher through its FipsSettings view; this component
      // stores no separate value.
      get{
        return ((FipsSettings)obj).GetSyncRoot();
      }
      set{
        ((FipsSettings)obj).SetSyncRoot(value);
      }
    }
    
    #endregion
    
    #region Runtime
    [Category("SNMPTrapMgr")]
     [Description("Enables or disables data reception.")]
     
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    
    
    [DefaultValue(true)]
    [Browsable(false)]
    public bool AcceptData {
      get {
        try {
          // Reads the dispatcher's receive flag, which is separate from the listening state behind
          // Active.
          return obj.GetReceiveEnabled();
        }
        catch(SnmpException be) {
          throw (new IPWorksSSNMPSnmptrapmgrException(be));
        }
      }
      set {
        try {
          obj.SetReceiveEnabled(value);
        }
        catch(SnmpException be) {
          throw (new IPWorksSSNMPSnmptrapmgrException(be));
        }
      }
    }
    
    [Category("SNMPTrapMgr")]
     [Description("Enables or disables sending and receiving of SNMP packets.")]
     
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    
    
    [DefaultValue(false)]
    [Browsable(false)]
    public bool Active {
      get {
        try {
          // Getter and setter use different dispatcher calls: IsActive on the UDP channel for
          // reading, and SetListening for writing.
          return ((UdpChannel)obj).IsActive();
        }
        catch(SnmpException be) {
          throw (new IPWorksSSNMPSnmptrapmgrException(be));
        }
      }
      set {
        try {
          obj.SetListening(value);
        }
        catch(SnmpException be) {
          throw (new IPWorksSSNMPSnmptrapmgrException(be));
        }
      }
    }
    
    [Category("SNMPTrapMgr")]
     [Description("The Engine Id (for SNMPv3).")]
     
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    
    
    [Browsable(false)]
    public byte[] LocalEngineIdB {
      get {
        try {
          // Returns the dispatcher's engine id array as it comes back from GetLocalEngineId.
          return obj.GetLocalEngineId();
        }
        catch(SnmpException be) {
          throw (new IPWorksSSNMPSnmptrapmgrException(be));
        }
      }
      set {
        try {
          // The clone means later changes to the caller's array do not reach the stored engine id;
          // null is passed on as null.
          obj.SetLocalEngineId(value != null ? (byte[])value.Clone() : null);
        }
        catch(SnmpException be) {
          throw (new IPWorksSSNMPSnmptrapmgrException(be));
        }
      }
    }
    
    [Category("SNMPTrapMgr")]
     [Description("The Engine Id (for SNMPv3).")]
     
    [DefaultValue("")]
    [Browsable(true)]
    public string LocalEngineId {
      get {
        try {
          // String view of the same engine id, converted with TextCodec using the component
          // charset, so it changes together with LocalEngineIdB.
          return TextCodec.GetString(obj.GetLocalEngineId(), ((FipsSettings)obj).GetCharset());
        }
        catch(SnmpException be) {
          throw (new IPWorksSSNMPSnmptrapmgrException(be));
        }
      }
      set {
        try {
          // Encodes the string with the same charset the getter decodes with, so a set followed by
          // a get gives back the same text for that charset.
          obj.SetLocalEngineId(TextCodec.GetBytes(value, ((FipsSettings)obj).GetCharset()));
        }
        catch(SnmpException be) {
          throw (new IPWorksSSNMPSnmptrapmgrException(be));
        }
      }
    }
    /// <summary>
    /// Passes value, offset and length to EngineIdBuilder.SetBytes and stores what it returns as
    /// the engine id.
    /// </summary>
    public void SetLocalEngineId(byte[] value, int offset, int length) {
      try {
        obj.SetLocalEngineId(EngineIdBuilder.SetBytes(value, offset, length));
      }
      catch(SnmpException be) {
        throw (new IPWorksSSNMPSnmptrapmgrException(be));
      }
    }
    
    [Category("SNMPTrapMgr")]
     [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
     
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    
    
    [DefaultValue("")]
    [Browsable(true)]
    public string LocalHost {
      get {
        try {
          // Reads through GetLocalAddressString, while the setter calls SetLocalHost, so the two
          // directions use different dispatcher calls.
          return obj.GetLocalAddressString();
        }
        catch(SnmpException be) {
          throw (new IPWorksSSNMPSnmptrapmgrException(be));
        }
      }
      set {
        try {
          obj.SetLocalHost(value);
        }
        catch(SnmpException be) {
          throw (new IPWorksSSNMPSnmptrapmgrException(be));
        }
      }
    }
    
    [Category("SNMPTrapMgr")]
     [Description("The UDP port in the local host where the component is bound to.")]
     
    [DefaultValue(162)]
    [Browsable(true)]
    public int LocalPort {
      get {
        try {
          // The constructor sets this to 162 before any caller can change it.
          return obj.GetLocalPort();
        }
        catch(SnmpException be) {
          throw (new IPWorksSSNMPSnmptrapmgrException(be));
        }
      }
      set {
        try {
          ((UdpChannel)obj).SetLocalPort(value);
        }
        catch(SnmpException be) {
          throw (new IPWorksSSNMPSnmptrapmgrException(be));
        }
      }
    }
    
    [Category("SNMPTrapMgr")]
     [Description("The request-id to mark outgoing packets with.")]
     
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    
    
    [DefaultValue(1)]
    [Browsable(false)]
    public int RequestId {
      get {
        try {
          // Forwarded to the dispatcher's request id without checking its range here.
          return obj.GetRequestId();
        }
        catch(SnmpException be) {
          throw (new IPWorksSSNMPSnmptrapmgrException(be));
        }
      }
      set {
        try {
          obj.SetRequestId(value);
        }
        catch(SnmpException be) {
          throw (new IPWorksSSNMPSnmptrapmgrException(be));
        }
      }
    }
    
    #endregion
    
    #region Methods
    /// <summary>
    /// Each method in this region starts with the same lazy check. While rtk_pass is false,
    /// LicenseHelper.CheckLicense runs with the current rtk, and rtk_pass is set only after it
    /// returns, so a check that fails runs again on the next call.
    /// </summary>
    public void AddEngine(byte[] engineId, int engineBoots, int engineTime) {
      if (!rtk_pass) {
        LicenseHelper.CheckLicense(75, typeof(Snmptrapmgr), rtk);
        rtk_pass = true;
      }
      try {
        obj.AddEngine(engineId, engineBoots, engineTime);
      }
      catch(SnmpException be) {
        throw (new IPWorksSSNMPSnmptrapmgrException(be));
      }
    
    }
    
    /// <summary>
    /// Passes all six values unchanged to the dispatcher's user table after the license check.
    /// </summary>
    public void AddUser(string user, byte[] engineId, int authenticationProtocol, string authenticationPassword, int encryptionAlgorithm, string encryptionPassword) {
      if (!rtk_pass) {
        LicenseHelper.CheckLicense(75, typeof(Snmptrapmgr), rtk);
        rtk_pass = true;
      }
      try {
        obj.AddUser(user, engineId, authenticationProtocol, authenticationPassword, encryptionAlgorithm, encryptionPassword);
      }
      catch(SnmpException be) {
        throw (new IPWorksSSNMPSnmptrapmgrException(be));
      }
    
    }
    
    /// <summary>
    /// License check first, then the dispatcher clears its cache; an SnmpException is rewrapped as
    /// the component exception.
    /// </summary>
    public void ClearCache() {
      if (!rtk_pass) {
        LicenseHelper.CheckLicense(75, typeof(Snmptrapmgr), rtk);
        rtk_pass = true;
      }
      try {
        obj.ClearCache();
      }
      catch(SnmpException be) {
        throw (new IPWorksSSNMPSnmptrapmgrException(be));
      }
    
    }
    
    /// <summary>
    /// The license check runs before the "NodeID" special case, so even that query needs a passing
    /// check.
    /// </summary>
    public string Config(string configurationString) {
      if (!rtk_pass) {
        LicenseHelper.CheckLicense(75, typeof(Snmptrapmgr), rtk);
        rtk_pass = true;
      }
      // "NodeID" is answered by NodeIdProvider and never reaches the dispatcher. The comparison is
      // exact, so a different casing goes to the dispatcher's Config.
      if (configurationString == "NodeID") {
        return NodeIdProvider.GetNodeId();
      }
      try {
        return ((FipsSettings)obj).Config(configurationString);
      }
      catch(SnmpException be) {
        throw (new IPWorksSSNMPSnmptrapmgrException(be));
      }
    }
    
    /// <summary>
    /// After the license check, forwards to the dispatcher's DoEvents on the calling thread.
    /// </summary>
    public void DoEvents() {
      if (!rtk_pass) {
        LicenseHelper.CheckLicense(75, typeof(Snmptrapmgr), rtk);
        rtk_pass = true;
      }
      try {
        obj.DoEvents();
      }
      catch(SnmpException be) {
        throw (new IPWorksSSNMPSnmptrapmgrException(be));
      }
    
    }
    
    /// <summary>
    /// Forwards to the dispatcher after the license check, with nothing passed and nothing
    /// returned.
    /// </summary>
    public void HashPasswords() {
      if (!rtk_pass) {
        LicenseHelper.CheckLicense(75, typeof(Snmptrapmgr), rtk);
        rtk_pass = true;
      }
      try {
        obj.HashPasswords();
      }
      catch(SnmpException be) {
        throw (new IPWorksSSNMPSnmptrapmgrException(be));
      }
    
    }
    
    /// <summary>
    /// Forwards only the engine id; the license check and exception wrapping follow the same
    /// pattern as AddEngine.
    /// </summary>
    public void RemoveEngine(byte[] engineId) {
      if (!rtk_pass) {
        LicenseHelper.CheckLicense(75, typeof(Snmptrapmgr), rtk);
        rtk_pass = true;
      }
      try {
        obj.RemoveEngine(engineId);
      }
      catch(SnmpException be) {
        throw (new IPWorksSSNMPSnmptrapmgrException(be));
      }
    
    }
    
    /// <summary>
    /// User and engine id are passed on unchanged to the dispatcher's RemoveUser.
    /// </summary>
    public void RemoveUser(string user, byte[] engineId) {
      if (!rtk_pass) {
        LicenseHelper.CheckLicense(75, typeof(Snmptrapmgr), rtk);
        rtk_pass = true;
      }
      try {
        obj.RemoveUser(user, engineId);
      }
      catch(SnmpException be) {
        throw (new IPWorksSSNMPSnmptrapmgrException(be));
      }
    
    }
    
    /// <summary>
    /// Resets the dispatcher after the license check; this component's own fields, rtk_pass
    /// included, are left untouched.
    /// </summary>
    public void Reset() {
      if (!rtk_pass) {
        LicenseHelper.CheckLicense(75, typeof(Snmptrapmgr), rtk);
        rtk_pass = true;
      }
      try {
        obj.Reset();
      }
      catch(SnmpException be) {
        throw (new IPWorksSSNMPSnmptrapmgrException(be));
      }
    
    }
    
    /// <summary>
    /// Forwards to the dispatcher's ShowCache after the license check.
    /// </summary>
    public void ShowCache() {
      if (!rtk_pass) {
        LicenseHelper.CheckLicense(75, typeof(Snmptrapmgr), rtk);
        rtk_pass = true;
      }
      try {
        obj.ShowCache();
      }
      catch(SnmpException be) {
        throw (new IPWorksSSNMPSnmptrapmgrException(be));
      }
    
    }
    
    /// <summary>
    /// Looks the OID up through the dispatcher's GetValue and returns its string unchanged,
    /// rewrapping any SnmpException.
    /// </summary>
    public string Value(string OID) {
      if (!rtk_pass) {
        LicenseHelper.CheckLicense(75, typeof(Snmptrapmgr), rtk);
        rtk_pass = true;
      }
      try {
        return obj.GetValue(OID);
      }
      catch(SnmpException be) {
        throw (new IPWorksSSNMPSnmptrapmgrException(be));
      }
    
    }
    
    #endregion
    
  }
  

}
