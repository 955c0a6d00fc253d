using System;
using System.ComponentModel;


using nsoftware.Async;
using sbx220w = nsoftware.Async.swig_SecureBlackboxw22;

namespace nsoftware.SecureBlackbox {

  /// <summary>This component is the high-level tool for implementing WebDAV-based servers.</summary>
  [DefaultEvent("OnWriteObject")]
  [LicenseProvider(typeof(nsoftware.SecureBlackbox.WebdavserverExtraValues))]
  public partial class Webdavserver : System.ComponentModel.Component, IDisposable, sbx220w.Qwp, sbx220w.QOH, sbx220w.za {
    private sbx220w.Qwm obj;
    private object syncObj;
    
    private string rtk;
    private System.ComponentModel.License lob;
    
    private System.Windows.Forms.Control invoker;
    
    private static object GetHttpContextBase() { return null; }
    /// <summary>
    /// GetHttpContextBase always returns null, so this yields the httpCtx field when it is set and
    /// null otherwise. Any exception also gives null.
    /// </summary>
    private static object GetHttpContext() { try { return (nsoftware.SecureBlackbox.Webdavserver.httpCtx ?? nsoftware.SecureBlackbox.Webdavserver.GetHttpContextBase()); } catch(Exception) { return null; } }
    
    
    
    /// <summary>Creates a new instance of Webdavserver.</summary>
    public Webdavserver() : this(null, null) {
    }

    /// <summary> Creates a new instance of Webdavserver.</summary>
    public Webdavserver(string rtk) : this(null, rtk) {
    }
    
    /// <summary>Creates a new instance of Webdavserver.</summary>
    public Webdavserver(IContainer container) : this(container, null) {
    }

    bool rtk_pass = false;

    /// <summary> Creates a new instance of Webdavserver.</summary>
    public Webdavserver(IContainer container, string rtk) : base() {
      if (container != null) {
        container.Add(this);
      }
      


      
      sbx220w.c.L();
      
      try {
        // The sync object must exist first because it is passed into the inner object's
        // constructor.
        syncObj = new object();  //initialize the sync object before anything else
        obj = new sbx220w.Qwm(this, syncObj); obj.J(false); obj.Y(false); obj.n(20); obj.i("SecureBlackbox"); obj.x(0); obj.f(""); obj.d(false); obj.n(""); obj.S(600); obj.M(""); obj.f(80); obj.K(0); obj.J(0); obj.O("SecureBlackbox");
      }
      catch(sbx220w.zi _e) {
      }
      
      if (sbx220w.Qyy.H())
        rtk_pass = true;
      else {
        // A key passed to the constructor is used as given, so no LicenseManager validation runs
        // on this path.
        if (rtk != null) {
          this.rtk = rtk;
          sbx220w.f.L(699, typeof(nsoftware.SecureBlackbox.Webdavserver), rtk);
          rtk_pass = true;
          sbx220w.c.A(rtk);
        }
        else if ((nsoftware.SecureBlackbox.Webdavserver.GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
          var lockTaken = false;
          try
          {
            // The ref overload sets lockTaken only once the monitor is held, so the outer finally
            // releases it only when it was actually acquired. Locking on the LicenseManager type
            // serialises the swap of its static context across instances.
            System.Threading.Monitor.Enter(typeof(LicenseManager), ref lockTaken);
            // CurrentContext is static and shared by the whole process, so the caller's context is
            // kept here and put back in the inner finally on every path.
            System.ComponentModel.LicenseContext currentContext = LicenseManager.CurrentContext;
            try {
              LicenseManager.CurrentContext = new sbx220w.O();
              // The context is locked so no other code can replace the process-wide
              // LicenseManager.CurrentContext while this type is validated against the substituted
              // context.
              LicenseManager.LockContext(licenseManagerLock);
              LicenseManager.Validate(typeof(nsoftware.SecureBlackbox.Webdavserver), this);
            } catch (System.Exception ) {
            } finally {
              // Unlocking must come before restoring, because LicenseManager rejects a change to
              // CurrentContext while the context is locked.
              LicenseManager.UnlockContext(licenseManagerLock);
              LicenseManager.CurrentContext = currentContext;
            }
          } finally {
            if (lockTaken)
              System.Threading.Monitor.Exit(typeof(LicenseManager));
          }
        
        }
        else {
          // The returned licence is kept so that MyDispose can release it.
          lob = LicenseManager.Validate(typeof(Webdavserver), this);
        }
      }
      



    }
    
    private void MyDispose()
    {
        // The licence is released once and set to null, so a second Dispose call does not release
        // it again.
        if(lob != null) {
          lob.Dispose();
          lob = null;
        }



      // obj stays null if its constructor threw, since that exception is caught in the
      // constructor.
      if(obj != null){
        obj.Dispose();
      }

      }
    

    [DefaultValue("")]
    [Category("WebDAVServer")]
    [Browsable(false)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {

      get {
        // A key that is already cached and non-empty is returned without another lookup.
        if ((this.rtk != null) && (this.rtk.Length > 0))
          return this.rtk;
        else {
          try {
            int status = 0;
            this.rtk = sbx220w.f.S(699, typeof(nsoftware.SecureBlackbox.Webdavserver), ref status);
          } catch (System.Exception ) {
          }

          if (!string.IsNullOrEmpty(this.rtk)) {
            sbx220w.c.A(this.rtk);
          }
          // The getter never returns null; a missing key is reported as an empty string.
          return this.rtk != null ? this.rtk : "";
        }

      }

      set {
        // The value "-" clears the key. A null or empty value is ignored, so the previous key is
        // kept.
        if (value == "-") {
          rtk = null;
          sbx220w.c.A("");
        } else {
          if ((value != null) && (value.Length > 0)) {
            rtk = value;
            sbx220w.c.A(rtk);
          }
        }
      }

    }

    /// <summary>Resets Webdavserver and optionally releases the managed resources.</summary>
    /// <param name="disposing">Indicates whether to release the managed resources.</param>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();



      } finally {
        // The base class is disposed even when MyDispose throws.
        base.Dispose(disposing);
      }
    }

    /// <summary>Information about the component. Click to visit the product web page.</summary>
    [System.ComponentModel.DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
    [System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
    [System.ComponentModel.ParenthesizePropertyName(true)]
    [System.ComponentModel.Editor(typeof(AboutWebdavserverTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string About {
      get {
        return "SecureBlackbox 2022 [Build 8874]";
      }

      // Assigned values are discarded; the getter always returns the fixed text.
      set { }
    }

    /// <summary>Allows to work with underlying SBB component.</summary>
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;
    /// <summary>Reports an incoming connection.</summary>
    [Description("Reports an incoming connection.")]
    public event OnAcceptHandler OnAccept;
    /// <summary>WebDAVServer uses this event to notify the application about the completion of the browsing operation.</summary>
    [Description("WebDAVServer uses this event to notify the application about the completion of the browsing operation.")]
    public event OnAfterBrowseHandler OnAfterBrowse;
    /// <summary>This event notifies the application about the completion of the copy operation.</summary>
    [Description("This event notifies the application about the completion of the copy operation.")]
    public event OnAfterCopyObjectHandler OnAfterCopyObject;
    /// <summary>This event reports the completion of calendar creation request.</summary>
    [Description("This event reports the completion of calendar creation request.")]
    public event OnAfterCreateCalendarHandler OnAfterCreateCalendar;
    /// <summary>WebDAVServer uses this event to report completion of the collection creation operation.</summary>
    [Description("WebDAVServer uses this event to report completion of the collection creation operation.")]
    public event OnAfterCreateCollectionHandler OnAfterCreateCollection;
    /// <summary>This event reports the completion of the custom request.</summary>
    [Description("This event reports the completion of the custom request.")]
    public event OnAfterCustomRequestHandler OnAfterCustomRequest;
    /// <summary>Reports the completion of the object locking operation.</summary>
    [Description("Reports the completion of the object locking operation.")]
    public event OnAfterLockObjectHandler OnAfterLockObject;
    /// <summary>Reports the completion of the lock refresh operation.</summary>
    [Description("Reports the completion of the lock refresh operation.")]
    public event OnAfterRefreshLockHandler OnAfterRefreshLock;
    /// <summary>This event notifies the application about the completion of object deletion operation.</summary>
    [Description("This event notifies the application about the completion of object deletion operation.")]
    public event OnAfterRemoveObjectHandler OnAfterRemoveObject;
    /// <summary>The component uses this event to notify the application about the completion of the object rename operation.</summary>
    [Description("The component uses this event to notify the application about the completion of the object rename operation.")]
    public event OnAfterRenameObjectHandler OnAfterRenameObject;
    /// <summary>WebDAVServer fires this event to notify the application of the completion of the attribute assignment operation.</summary>
    [Description("WebDAVServer fires this event to notify the application of the completion of the attribute assignment operation.")]
    public event OnAfterSetAttributesHandler OnAfterSetAttributes;
    /// <summary>Notifies the application about the completion of the object unlocking operation.</summary>
    [Description("Notifies the application about the completion of the object unlocking operation.")]
    public event OnAfterUnlockObjectHandler OnAfterUnlockObject;
    /// <summary>Fires when a connected client makes an authentication attempt.</summary>
    [Description("Fires when a connected client makes an authentication attempt.")]
    public event OnAuthAttemptHandler OnAuthAttempt;
    /// <summary>Fires when a Browse request is received.</summary>
    [Description("Fires when a Browse request is received.")]
    public event OnBeforeBrowseHandler OnBeforeBrowse;
    /// <summary>Fires when a Copy Object request is received.</summary>
    [Description("Fires when a Copy Object request is received.")]
    public event OnBeforeCopyObjectHandler OnBeforeCopyObject;
    /// <summary>Fires when a Create Calendar request is received from a client.</summary>
    [Description("Fires when a Create Calendar request is received from a client.")]
    public event OnBeforeCreateCalendarHandler OnBeforeCreateCalendar;

  }

}
