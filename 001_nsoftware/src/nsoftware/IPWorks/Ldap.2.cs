/*
 * Wraps an LdapCore engine as a designer-friendly component for LDAP directory work: connecting,
 * binding, searching, and adding, modifying, moving or deleting entries. Construction creates the
 * core with this object as its event owner and a shared lock, sets default settings, then runs a
 * license validation. Every public operation runs RTKCheck first, then forwards to the core and
 * rethrows any CoreException as IPWorksLdapException. The core reports back through the public
 * Fire* methods, which build event arguments and call user handlers, optionally marshalled onto
 * the InvokeThrough context. Handler exceptions are routed to OnError and back to the core.
 */
using System;
using System.ComponentModel;
using nsoftware.IPWorks.Internal;

namespace nsoftware.IPWorks {
  /// <summary>
  ///   The Ldap component is used to manage directory information with LDAP (Lightweight Directory Access Protocol) V3.
  /// </summary>
  [LicenseProviderAttribute(typeof(LdapExtraValues))]
  [DefaultEvent("OnUserList")]
  public class Ldap : System.ComponentModel.Component, ILdapEvents, ICoreOwner {
    /// <summary>
    /// The engine that does all protocol work; every property and method on this class forwards to
    /// it, so it must exist before any member is used.
    /// </summary>
    private LdapCore obj;
    /// <summary>
    /// Lock object shared with the core at construction and taken by InvokeEvent while it waits for
    /// a marshalled handler; replacing it after construction would leave the two sides locking
    /// different objects.
    /// </summary>
    private object syncObj;

/// <summary>
/// Runtime license key; set by the constructor, the RuntimeLicense setter, or lazily by the
/// RuntimeLicense getter, and passed to RTKCheck, Config's license queries and the FIPS check.
/// </summary>
private string rtk;
/// <summary>
/// License object returned by LicenseManager.Validate in the design-time path; held only so
/// MyDispose can release it.
/// </summary>
private System.ComponentModel.License lob;
private static readonly object licenseManagerLock = new object();
/// <summary>
/// Becomes true only after CheckRuntimeLicense returns normally, so the license check runs at most
/// once per instance on success and is retried on every call after a failure.
/// </summary>
private bool rtk_pass = false;
    private static object httpCtx = null;
    private static object GetHttpContext() {
      try { return httpCtx ?? GetHttpContextBase(); }
      catch { return null; }
    }
    private static object GetHttpContextBase() { return null; }

    //default constructor
    public Ldap() : this(null, null) {}

    public Ldap(string rtk) : this(null, rtk) {}

    public Ldap(System.ComponentModel.IContainer container) : this(container, null) {}

    /// <summary>
    /// Every other constructor funnels into this one; adding to the container first ties the
    /// component's disposal to the container even if later setup throws.
    /// </summary>
    public Ldap(System.ComponentModel.IContainer container, string rtk) {
      if(container != null) container.Add(this);
      
      try {
        // The lock is created before the core so the same object can be handed to it and later
        // used by InvokeEvent.
        syncObj = new object();
        // Passing this makes the component the core's owner, which is how the core's events reach
        // the Fire* methods below.
        obj = new LdapCore(this, syncObj);
        obj.SetRuntimeLicense("IPWorks");
        obj.SetSourceIdentity("8668");
        // These starting values are what a fresh component reports; designers compare a property
        // with its DefaultValue attribute to decide whether to serialize it, so a change here goes
        // together with the matching attribute.
        obj.SetAuthMechanism(0);
        obj.SetDN("");
        obj.SetPageSize(0);
        obj.SetSearchDerefAliases(0);
        obj.SetSearchReturnValues(true);
        obj.SetSearchScope(2);
        obj.SetSearchSizeLimit(0);
        obj.SetSearchTimeLimit(0);
        obj.SetServerName("");
        obj.SetSortAttributes("");
        obj.SetSSLProvider(0);
        // Any CoreException from one of these setters ends the sequence at that point and
        // construction goes on, so later settings keep whatever value the core started with.
        obj.SetSSLStartMode(3);
        obj.SetTimeout(60);
      } catch (CoreException) {
        
      }

      // An explicit key is checked immediately, so whatever CheckRuntimeLicense throws comes out
      // of the constructor rather than from the first method call.
      if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        lock (typeof(System.ComponentModel.LicenseManager)) {
          System.ComponentModel.LicenseContext licenseContext = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            System.ComponentModel.LicenseManager.CurrentContext = new AspLicenseContext();
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.Validate(typeof(Ldap), this);
          } catch (System.Exception) {
            
          }
          finally {
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = licenseContext;
          }
        }
      }
      else {
        // Without an explicit key, the standard LicenseManager route validates the type through
        // its LicenseProvider attribute; the returned license is kept so it can be disposed with
        // the component.
        lob = System.ComponentModel.LicenseManager.Validate(typeof(Ldap), this);
      }
    }

    [Description("Information about the component. Click to visit the product web page.")]
    [System.ComponentModel.Editor("nsoftware.IPWorks.AboutLdapTypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [System.ComponentModel.ParenthesizePropertyName(true)]
    [DefaultValue("IPWorks 2022 - www.nsoftware.example")]
    public string About {
      get {
        // The getter returns a fixed build string and the setter discards its value, so the
        // property shows in a designer grid without ever changing state.
        return "IPWorks 2022 [Build 8668]";
      }

      set{}
    }

    [Category("LDAP")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [DefaultValue("")]
    public string RuntimeLicense
    {
      get {
        // A non-empty stored key short-circuits the lookup, so once a key is set or found it is
        // returned unchanged on later reads.
        if (this.rtk != null && this.rtk.Length > 0) {
          return this.rtk;
        }else {
          
          try {
            Int32 runtimeIndex = 0;
            // The looked-up key is cached in rtk; if the lookup throws, rtk keeps its old value
            // and the getter falls through to return an empty string instead of null.
            this.rtk = LicenseHelper.GetRuntimeLicense(33, typeof(Ldap), ref runtimeIndex);
          }catch (System.Exception) {
            
          }
          return (this.rtk == null ? "" : this.rtk);
        }
      }
      set {
        // Null and empty values are ignored, so assigning "" does not clear a stored key.
        if (value != null && value.Length > 0) {
          this.rtk = value;
        }
        // The single dash is the only value that clears the stored key, which lets the next getter
        // call look the key up again.
        if (value == "-") this.rtk = null;        
      }
    }

    private void RTKCheck() {
      if (!rtk_pass) {
        // rtk may still be null here when no key was supplied; CheckRuntimeLicense receives it as
        // it is.
        LicenseHelper.CheckRuntimeLicense(33, typeof(Ldap), this.rtk);
        rtk_pass = true;
      }
    }

    private void MyDispose() {
      // The license is nulled after disposal so a second Dispose call skips it.
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      // The core is disposed but the field is kept, so members reached after disposal still call
      // into the disposed core.
      if (obj != null) obj.Dispose();
    }


    protected override void Dispose(bool disposing) {
      try {
        // The finally guarantees base.Dispose runs, and with it removal from any container, even
        // if releasing the license or core throws.
        MyDispose();
      }
      finally {
        base.Dispose(disposing);
      }
    }

#region Events

    /// <summary>
    ///   Fires when search results are being processed.
    /// </summary>
    [Description("This event is fired for each computer entry returned.")]
    public event OnComputerListHandler OnComputerList;
    /// <summary>
    /// Each event below is paired with its own delegate type taking a specific EventArgs subclass;
    /// the matching Fire* method is the only place these events are raised.
    /// </summary>
    public delegate void OnComputerListHandler(object sender, LdapComputerListEventArgs e);

    /// <summary>
    ///   Fires immediately after a connection completes (or fails).
    /// </summary>
    [Description("This event is fired immediately after a connection completes (or fails).")]
    public event OnConnectedHandler OnConnected;
    public delegate void OnConnectedHandler(object sender, LdapConnectedEventArgs e);

    /// <summary>
    ///   Fires to indicate changes in the connection state.
    /// </summary>
    [Description("This event is fired to indicate changes in the connection state.")]
    public event OnConnectionStatusHandler OnConnectionStatus;
    public delegate void OnConnectionStatusHandler(object sender, LdapConnectionStatusEventArgs e);

    /// <summary>
    ///   Fires when a connection is closed.
    /// </summary>
    [Description("This event is fired when a connection is closed.")]
    public event OnDisconnectedHandler OnDisconnected;
    public delegate void OnDisconnectedHandler(object sender, LdapDisconnectedEventArgs e);

    /// <summary>
    ///   Information about errors during data delivery.
    /// </summary>
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;
    public delegate void OnErrorHandler(object sender, LdapErrorEventArgs e);

    /// <summary>
    ///   Fires for LDAP V3 extended responses.
    /// </summary>
    [Description("This event is fired for Lightweight Directory Access Protocol (LDAP) V3 extended responses.")]
    public event OnExtendedResponseHandler OnExtendedResponse;
    public delegate void OnExtendedResponseHandler(object sender, LdapExtendedResponseEventArgs e);

    /// <summary>
    ///   Fires for each group entry returned.
    /// </summary>
    [Description("This event is fired for each group entry returned.")]
    public event OnGroupListHandler OnGroupList;
    public delegate void OnGroupListHandler(object sender, LdapGroupListEventArgs e);

    /// <summary>
    ///   This event provides detailed information about the interaction with the server.
    /// </summary>
    [Description("This event provides detailed information about the interaction with the server.")]
    public event OnPITrailHandler OnPITrail;
    public delegate void OnPITrailHandler(object sender, LdapPITrailEventArgs e);

    /// <summary>
    ///   Fires for every server response, except for search responses.
    /// </summary>
    [Description("This event is fired for every server response, except for search responses.")]
    public event OnResultHandler OnResult;
    public delegate void OnResultHandler(object sender, LdapResultEventArgs e);

    /// <summary>
    ///   Fired after the server presents its certificate to the client.
    /// </summary>
    [Description("Fired after the server presents its certificate to the client.")]
    public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
    public delegate void OnSSLServerAuthenticationHandler(object sender, LdapSSLServerAuthenticationEventArgs e);

    /// <summary>
    ///   Shows the progress of the secure connection.
    /// </summary>
    [Description("Shows the progress of the secure connection.")]
    public event OnSSLStatusHandler OnSSLStatus;
    public delegate void OnSSLStatusHandler(object sender, LdapSSLStatusEventArgs e);

    /// <summary>
    ///   Fires upon completion of a search operation.
    /// </summary>
    [Description("This event is fired upon completion of a search operation.")]
    public event OnSearchCompleteHandler OnSearchComplete;
    public delegate void OnSearchCompleteHandler(object sender, LdapSearchCompleteEventArgs e);

    /// <summary>
    ///   Fires for every page returned from a search operation.
    /// </summary>
    [Description("This event is fired for every page returned from a search operation.")]
    public event OnSearchPageHandler OnSearchPage;
    public delegate void OnSearchPageHandler(object sender, LdapSearchPageEventArgs e);

    /// <summary>
    ///   Fires for every entry returned from a search operation.
    /// </summary>
    [Description("This event is fired for every entry returned from a search operation.")]
    public event OnSearchResultHandler OnSearchResult;
    public delegate void OnSearchResultHandler(object sender, LdapSearchResultEventArgs e);

    /// <summary>
    ///   Fires for every result reference returned from a search operation.
    /// </summary>
    [Description("This event is fired for every result reference returned from a search operation.")]
    public event OnSearchResultReferenceHandler OnSearchResultReference;
    public delegate void OnSearchResultReferenceHandler(object sender, LdapSearchResultReferenceEventArgs e);

    /// <summary>
    ///   This event is fired once for each user entry returned.
    /// </summary>
    [Description("This event is fired once for each user entry returned.")]
    public event OnUserListHandler OnUserList;
    public delegate void OnUserListHandler(object sender, LdapUserListEventArgs e);

    /// <summary>
    /// Target context for raising events; null means handlers run on whatever thread the core calls
    /// the Fire* method from.
    /// </summary>
    System.Threading.SynchronizationContext invoker;

    /// <summary>
    /// Turns a handler failure into an OnError notification using the CoreException's code and
    /// message; it does nothing when no OnError handler is attached and does not marshal through
    /// the invoker.
    /// </summary>
    private void ReportEventError(CoreException ipwe) {
      if (this.OnError != null) {
        LdapErrorEventArgs errArgs = new LdapErrorEventArgs();
        errArgs._ErrorCode = ipwe.GetCode();
        errArgs._Description = ipwe.GetMessage();
        this.OnError(this, errArgs);
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireComputerList(string name, string operatingSystem, string lastLogon, int logonCount, string dn) {
      if(this.OnComputerList != null) {
        LdapComputerListEventArgs e = new LdapComputerListEventArgs();
        // Each argument object is stamped with the core's current charset before the fields are
        // filled.
        e.Charset = obj.GetCharset();
        e._name = name;
        e._operatingSystem = operatingSystem;
        e._lastLogon = lastLogon;
        e._logonCount = logonCount;
        e._dn = dn;
        try {
          // Marshalling happens only when an invoker is set and differs from the calling thread's
          // context; when they match, posting to that single-threaded context would queue work
          // behind the very thread that is blocked waiting for it, so the handler is called
          // directly instead.
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(this.OnComputerList, e);
          } else OnComputerList(this, e);
        }
        catch (System.Exception ex) {
          // The handler's exception is wrapped with code -1 and a message naming the event, for
          // example a handler throwing "boom" yields "An unhandled error occurred in the
          // ComputerList event handler: boom".
          CoreException ipwe = new CoreException(ex, -1, "An unhandled error occurred in the ComputerList event handler: " + ex.Message);
          // Order matters: OnError handlers see the failure first, then the core receives it
          // through FireException and decides how the running operation proceeds.
          ReportEventError(ipwe);
          obj.FireException(ipwe);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(int statusCode, string description) {
      if(this.OnConnected != null) {
        LdapConnectedEventArgs e = new LdapConnectedEventArgs();
        e.Charset = obj.GetCharset();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(this.OnConnected, e);
          } else OnConnected(this, e);
        }
        catch (System.Exception ex) {
          // Same wrapping as the other Fire* methods, so a failing OnConnected handler is reported
          // to OnError and then to the core instead of escaping into the core's call.
          CoreException ipwe = new CoreException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
          ReportEventError(ipwe);
          obj.FireException(ipwe);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
      if(this.OnConnectionStatus != null) {
        LdapConnectionStatusEventArgs e = new LdapConnectionStatusEventArgs();
        e.Charset = obj.GetCharset();
        e._ConnectionEvent = connectionEvent;
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(this.OnConnectionStatus, e);
          } else OnConnectionStatus(this, e);
        }
        catch (System.Exception ex) {
          CoreException ipwe = new CoreException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
          ReportEventError(ipwe);
          obj.FireException(ipwe);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnected(int statusCode, string description) {
      if(this.OnDisconnected != null) {
        LdapDisconnectedEventArgs e = new LdapDisconnectedEventArgs();
        e.Charset = obj.GetCharset();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(this.OnDisconnected, e);
          } else OnDisconnected(this, e);
        }
        catch (System.Exception ex) {
          CoreException ipwe = new CoreException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
          ReportEventError(ipwe);
          obj.FireException(ipwe);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if(this.OnError != null) {
        LdapErrorEventArgs e = new LdapErrorEventArgs();
        e.Charset = obj.GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(this.OnError, e);
          } else OnError(this, e);
        }
        catch (System.Exception ex) {
          // Don't wrap this exception and report via the OnError event.
          // That could get us into an infinite loop!
          CoreException ipwe = new CoreException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          // Only the core hears about a failure here, unlike the other Fire* methods, which also
          // call ReportEventError.
          obj.FireException(ipwe);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExtendedResponse(int messageId, string DN, int resultCode, string resultDescription, string responseName, byte[] responseValue) {
      if(this.OnExtendedResponse != null) {
        LdapExtendedResponseEventArgs e = new LdapExtendedResponseEventArgs();
        e.Charset = obj.GetCharset();
        e._MessageId = messageId;
        e._DN = DN;
        e._ResultCode = resultCode;
        e._ResultDescription = resultDescription;
        e._ResponseName = responseName;
        // The array reference is handed to the handler as it is, so a handler that changes it
        // changes the same array the core passed in.
        e._ResponseValueB = responseValue;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(this.OnExtendedResponse, e);
          } else OnExtendedResponse(this, e);
        }
        catch (System.Exception ex) {
          CoreException ipwe = new CoreException(ex, -1, "An unhandled error occurred in the ExtendedResponse event handler: " + ex.Message);
          ReportEventError(ipwe);
          obj.FireException(ipwe);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireGroupList(string name, string description, string dn) {
      if(this.OnGroupList != null) {
        LdapGroupListEventArgs e = new LdapGroupListEventArgs();
        e.Charset = obj.GetCharset();
        e._name = name;
        e._description = description;
        e._dn = dn;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(this.OnGroupList, e);
          } else OnGroupList(this, e);
        }
        catch (System.Exception ex) {
          CoreException ipwe = new CoreException(ex, -1, "An unhandled error occurred in the GroupList event handler: " + ex.Message);
          ReportEventError(ipwe);
          obj.FireException(ipwe);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePITrail(int direction, string description, string message) {
      if(this.OnPITrail != null) {
        LdapPITrailEventArgs e = new LdapPITrailEventArgs();
        e.Charset = obj.GetCharset();
        e._Direction = direction;
        e._Description = description;
        e._Message = message;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(this.OnPITrail, e);
          } else OnPITrail(this, e);
        }
        catch (System.Exception ex) {
          CoreException ipwe = new CoreException(ex, -1, "An unhandled error occurred in the PITrail event handler: " + ex.Message);
          ReportEventError(ipwe);
          obj.FireException(ipwe);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireResult(int messageId, string DN, int resultCode, string resultDescription) {
      if(this.OnResult != null) {
        LdapResultEventArgs e = new LdapResultEventArgs();
        e.Charset = obj.GetCharset();
        e._MessageId = messageId;
        e._DN = DN;
        e._ResultCode = resultCode;
        e._ResultDescription = resultDescription;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(this.OnResult, e);
          } else OnResult(this, e);
        }
        catch (System.Exception ex) {
          CoreException ipwe = new CoreException(ex, -1, "An unhandled error occurred in the Result event handler: " + ex.Message);
          ReportEventError(ipwe);
          obj.FireException(ipwe);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if(this.OnSSLServerAuthentication != null) {
        LdapSSLServerAuthenticationEventArgs e = new LdapSSLServerAuthenticationEventArgs();
        e.Charset = obj.GetCharset();
        e._CertEncodedB = certEncoded;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
        // Only index 0 is read or written, so the core must pass an array with at least one
        // element.
        e._Accept = accept[0];
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(this.OnSSLServerAuthentication, e);
          } else OnSSLServerAuthentication(this, e);
        }
        catch (System.Exception ex) {
          CoreException ipwe = new CoreException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
          ReportEventError(ipwe);
          obj.FireException(ipwe);
        }
        // The write-back runs after the catch as well, so a decision changed before a handler
        // threw still reaches the core; for example {false} comes in, the handler sets the accept
        // value to true, and accept[0] leaves as true.
        accept[0] = e._Accept;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(string message) {
      if(this.OnSSLStatus != null) {
        LdapSSLStatusEventArgs e = new LdapSSLStatusEventArgs();
        e.Charset = obj.GetCharset();
        e._Message = message;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(this.OnSSLStatus, e);
          } else OnSSLStatus(this, e);
        }
        catch (System.Exception ex) {
          CoreException ipwe = new CoreException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
          ReportEventError(ipwe);
          obj.FireException(ipwe);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSearchComplete(int messageId, string DN, int resultCode, string resultDescription) {
      if(this.OnSearchComplete != null) {
        LdapSearchCompleteEventArgs e = new LdapSearchCompleteEventArgs();
        e.Charset = obj.GetCharset();
        e._MessageId = messageId;
        e._DN = DN;
        e._ResultCode = resultCode;
        e._ResultDescription = resultDescription;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(this.OnSearchComplete, e);
          } else OnSearchComplete(this, e);
        }
        catch (System.Exception ex) {
          CoreException ipwe = new CoreException(ex, -1, "An unhandled error occurred in the SearchComplete event handler: " + ex.Message);
          ReportEventError(ipwe);
          obj.FireException(ipwe);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSearchPage(int messageId, string DN, int resultCode, string resultDescription, bool[] cancelSearch) {
      if(this.OnSearchPage != null) {
        LdapSearchPageEventArgs e = new LdapSearchPageEventArgs();
        e.Charset = obj.GetCharset();
        e._MessageId = messageId;
        e._DN = DN;
        e._ResultCode = resultCode;
        e._ResultDescription = resultDescription;
        e._CancelSearch = cancelSearch[0];
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(this.OnSearchPage, e);
          } else OnSearchPage(this, e);
        }
        catch (System.Exception ex) {
          CoreException ipwe = new CoreException(ex, -1, "An unhandled error occurred in the SearchPage event handler: " + ex.Message);
          ReportEventError(ipwe);
          obj.FireException(ipwe);
        }
        // Runs whether or not the handler threw, so a cancel request set before an exception is
        // still returned to the core.
        cancelSearch[0] = e._CancelSearch;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSearchResult(int messageId, string DN) {
      if(this.OnSearchResult != null) {
        LdapSearchResultEventArgs e = new LdapSearchResultEventArgs();
        e.Charset = obj.GetCharset();
        e._MessageId = messageId;
        e._DN = DN;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(this.OnSearchResult, e);
          } else OnSearchResult(this, e);
        }
        catch (System.Exception ex) {
          CoreException ipwe = new CoreException(ex, -1, "An unhandled error occurred in the SearchResult event handler: " + ex.Message);
          ReportEventError(ipwe);
          obj.FireException(ipwe);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSearchResultReference(int messageId, string ldapUrl) {
      if(this.OnSearchResultReference != null) {
        LdapSearchResultReferenceEventArgs e = new LdapSearchResultReferenceEventArgs();
        e.Charset = obj.GetCharset();
        e._MessageId = messageId;
        e._LdapUrl = ldapUrl;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(this.OnSearchResultReference, e);
          } else OnSearchResultReference(this, e);
        }
        catch (System.Exception ex) {
          CoreException ipwe = new CoreException(ex, -1, "An unhandled error occurred in the SearchResultReference event handler: " + ex.Message);
          ReportEventError(ipwe);
          obj.FireException(ipwe);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireUserList(string name, string description, string lastLogon, string memberOf, string dn) {
      if(this.OnUserList != null) {
        LdapUserListEventArgs e = new LdapUserListEventArgs();
        e.Charset = obj.GetCharset();
        e._name = name;
        e._description = description;
        e._lastLogon = lastLogon;
        e._memberOf = memberOf;
        e._dn = dn;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(this.OnUserList, e);
          } else OnUserList(this, e);
        }
        catch (System.Exception ex) {
          CoreException ipwe = new CoreException(ex, -1, "An unhandled error occurred in the UserList event handler: " + ex.Message);
          ReportEventError(ipwe);
          obj.FireException(ipwe);
        }
      }
    }
#endregion

    /// <summary>
    ///   Used to synchronize events.
    /// </summary>
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [Browsable(true)]
    public System.Threading.SynchronizationContext InvokeThrough {
      // A plain field accessor; the value is read on every event, so changing it takes effect from
      // the next Fire* call.
      get { return this.invoker; }
      set { this.invoker = value; }
    }

    /// <summary>
    /// Runs a handler on the invoker's context and blocks the caller until it has finished, so the
    /// Fire* methods can read in/out values from the arguments afterwards.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      // Holding syncObj serialises marshalled events, so a second event cannot be posted while the
      // first is still waiting.
      lock (syncObj) {
        bool finished = false;
        System.Exception handlerError = null;
        invoker.Post(new System.Threading.SendOrPostCallback(
            (object obj) => {
                try {
                    // DynamicInvoke wraps a handler's exception in a TargetInvocationException,
                    // which is why the catch keeps the InnerException when there is one.
                    onEventDelegate.DynamicInvoke(this, onEventArgs);
                } catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
                    // Set in finally so the waiting loop ends whether the handler returned or
                    // threw.
                    finished = true;
                }
            }), null);
        // Polls the flag in steps of 10 through SyncHelper.Wait on the same lock until the posted
        // callback has run; there is no upper limit, so a context that never runs its queue keeps
        // the caller here.
        while (!finished) {
            SyncHelper.Wait(syncObj, 10);
        }
        // The handler's exception is rethrown on the calling thread, where the Fire* method's
        // catch turns it into a CoreException report.
        if (handlerError != null) throw handlerError;
      }
    }

    /// <summary>
    ///   An object or synchronization.
    /// </summary>
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public object SyncRoot {
      // Passes straight through to the core's sync root; this is separate from the syncObj used
      // for event marshalling.
      get { return obj.GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }

    /// <summary>
    ///   This property enables or disables data reception from the server.
    /// </summary>
    [DefaultValue(true)]
    [Description("This property enables or disables data reception from the server.")]
    [Category("LDAP")]
    [Browsable(false)]
    [DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public bool AcceptData {
      get {
        try {
          // Every property below follows this shape: read from or write to the core and rethrow a
          // CoreException as IPWorksLdapException, so callers only ever see the component's own
          // exception type.
          return obj.GetAcceptData();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
      set {
        try {
          obj.SetAcceptData(value);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   This property includes the attributes for the current entry.
    /// </summary>
    [Description("This property includes the attributes for the current entry.")]
    [Category("LDAP")]
    [Browsable(false)]
    [DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
    public LDAPAttributeList Attributes {
      get {
        try {
          // A new list wrapper is built on every read around the core's current attributes; the
          // false argument differs from the one References passes, so the two wrappers are not
          // built the same way.
          return new LDAPAttributeList(obj.GetAttributes(), false);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   This property is the authentication mechanism to be used when connecting to the Lightweight Directory Access Protocol (LDAP) server.
    /// </summary>
    [DefaultValue(LdapAuthMechanisms.lamSimple)]
    [Description("This property is the authentication mechanism to be used when connecting to the Lightweight Directory Access Protocol (LDAP) server.")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
    [Category("LDAP")]
    [Browsable(true)]
    public LdapAuthMechanisms AuthMechanism {
      get {
        try {
          // The core's integer is cast straight to the enum; C# allows a value with no named
          // member, so an unknown mechanism comes back as a bare number instead of failing.
          return (LdapAuthMechanisms)obj.GetAuthMechanism();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
        }
      set {
        try {
          // The enum is passed as its integer value, so enum members must keep the numbers the
          // core expects.
          obj.SetAuthMechanism((int)value);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
        }
    }

    /// <summary>
    ///   This shows whether the component is connected.
    /// </summary>
    [DefaultValue(false)]
    [Description("This shows whether the component is connected.")]
    [Category("LDAP")]
    [DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public bool Connected {
      get {
        try {
          // Reading asks the core for its live state; writing hands the requested state to the
          // core.
          return obj.GetConnected();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
      set {
        try {
          obj.SetConnected(value);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   This property controls whether the old RDN (Relative Distinguished Name) should be deleted.
    /// </summary>
    [Description("This property controls whether the old RDN (Relative Distinguished Name) should be deleted.")]
    [Category("LDAP")]
    [DefaultValue(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool DeleteOldRDN {
      get { 
        try {
          // Read by the core when ModifyRDN runs, so it must be set before that call to have
          // effect.
          return obj.GetDeleteOldRDN();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
      set {
        try {
          obj.SetDeleteOldRDN(value);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   This property includes the distinguished name used as the base for Lightweight Directory Access Protocol (LDAP) operations.
    /// </summary>
    [Category("LDAP")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Description("This property includes the distinguished name used as the base for Lightweight Directory Access Protocol (LDAP) operations.")]
    public string DN {
      get {
        try {
          // Base distinguished name that operations such as Add, Delete, Modify and Search work
          // against in the core; it starts as the empty string set in the constructor.
          return obj.GetDN();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
      set {
        try {
          obj.SetDN(value);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   A set of properties related to firewall access.
    /// </summary>
    [Category("LDAP")]
    [Browsable(true)]
    [Description("A set of properties related to firewall access.")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
    public Firewall Firewall {
      get {
        try {
          // The local variable hides the field, which is why the core is reached through this.obj;
          // a null core firewall yields a null wrapper instead of an empty one.
          CoreFirewall obj = this.obj.GetFirewall();
          return (obj == null) ? null : new Firewall(obj);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
      set {
      try {
        // Setting null is passed to the core as null; otherwise the wrapper's underlying core
        // object is passed, not a copy made here.
        obj.SetFirewall(value != null ? value.Unwrap() : null);
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() {
      // Designer serialization convention: the Firewall property is written out only when the
      // getter returns non-null, and each call builds a fresh wrapper just to test it.
      return this.Firewall != null;
    }

    /// <summary>
    ///   The current status of the component.
    /// </summary>
    [Browsable(true)]
    [DefaultValue(true)]
    [ReadOnly(true)]
    [Category("LDAP")]
    [Description("The current status of the component.")]
    [DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public bool Idle {
      get {
        try {
          // Read-only here; there is no setter, so idle state changes only inside the core.
          return obj.GetIdle();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   The version of the Lightweight Directory Access Protocol (LDAP) used.
    /// </summary>
    [DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("LDAP")]
    [DefaultValue(3)]
    [Description("The version of the Lightweight Directory Access Protocol (LDAP) used.")]
    public int LDAPVersion {
      get {
        try {
          // The constructor does not set this, so its starting value is whatever the core uses.
          return obj.GetLDAPVersion();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
      set {
        try {
          obj.SetLDAPVersion(value);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
    /// </summary>
    [DefaultValue("")]
    [Browsable(true)]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [Category("LDAP")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string LocalHost {
      get {
        try {
          // Forwarded unchanged; any check on the host value happens in the core.
          return obj.GetLocalHost();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
      set {
        try {
          obj.SetLocalHost(value);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   This property includes the message identifier for the next Lightweight Directory Access Protocol (LDAP) request.
    /// </summary>
    [Category("LDAP")]
    [Browsable(false)]
    [DefaultValue(1)]
    [Description("This property includes the message identifier for the next Lightweight Directory Access Protocol (LDAP) request.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int MessageId {
      get {
        try {
          // Forwarded unchanged; the core decides how this value relates to outgoing requests.
          return obj.GetMessageId();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
      set {
        try {
          obj.SetMessageId(value);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   This property includes the maximum number of results per page for the Search method.
    /// </summary>
    [Category("LDAP")]
    [Browsable(true)]
    [DefaultValue(0)]
    [Description("This property includes the maximum number of results per page for the Search method.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int PageSize {
      get {
        try {
          // The constructor sets 0; this value is forwarded to the core unchanged.
          return obj.GetPageSize();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
      set {
        try {
          obj.SetPageSize(value);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   This property includes the password used to authenticate to the Lightweight Directory Access Protocol (LDAP) server.
    /// </summary>
    [DefaultValue("")]
    [Description("This property includes the password used to authenticate to the Lightweight Directory Access Protocol (LDAP) server.")]
    [Category("LDAP")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public string Password {
      get {
        try {
          // Hidden from the designer and not serialized, so it never ends up in generated designer
          // code.
          return obj.GetPassword();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
      set {
        try {
          obj.SetPassword(value);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   This property includes a collection of references returned from the server.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    [Category("LDAP")]
    [Description("This property includes a collection of references returned from the server.")]
    public LDAPReferenceList References {
      get {
        try {
          // Like Attributes, a new wrapper is created on each read, here with true as the second
          // argument.
          return new LDAPReferenceList(obj.GetReferences(), true);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   This property includes the result code returned in the last server response.
    /// </summary>
    [ReadOnly(true)]
    [Browsable(true)]
    [DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [Category("LDAP")]
    [Description("This property includes the result code returned in the last server response.")]
    [DefaultValue(0)]
    public int ResultCode {
      get {
        try {
          // Reflects whatever the core recorded for the last response; the value comes straight
          // from the core.
          return obj.GetResultCode();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   This property includes the descriptive text returned in the last server response (if any).
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [Description("This property includes the descriptive text returned in the last server response (if any).")]
    [Category("LDAP")]
    [DefaultValue("")]
    [ReadOnly(true)]
    public string ResultDescription {
      get {
        try {
          // Text companion to ResultCode, read from the core on each access.
          return obj.GetResultDescription();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   This property includes the distinguished name returned in the last server response (if any).
    /// </summary>
    [Category("LDAP")]
    [DefaultValue("")]
    [Browsable(true)]
    [ReadOnly(true)]
    [Description("This property includes the distinguished name returned in the last server response (if any).")]
    [DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public string ResultDN {
      get {
        try {
          // Distinguished name from the last response, read from the core on each access.
          return obj.GetResultDN();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   This property controls alias dereferencing during searching.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    [Description("This property controls alias dereferencing during searching.")]
    [DefaultValue(LdapSearchDerefAliases.sdaNever)]
    [Category("Search")]
    public LdapSearchDerefAliases SearchDerefAliases {
      get {
        try {
          // Integer from the core cast to the enum; the constructor starts it at 0.
          return (LdapSearchDerefAliases)obj.GetSearchDerefAliases();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
      set {
        try {
          obj.SetSearchDerefAliases((int)value);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   This property controls whether the search operation returns values of  attributes or only types.
    /// </summary>
    [Category("Search")]
    [Browsable(true)]
    [DefaultValue(true)]
    [Description("This property controls whether the search operation returns values of  attributes or only types.")]
    [DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    public bool SearchReturnValues {
      get {
        try {
          // The constructor starts this at true; the value is passed to the core as it is.
          return obj.GetSearchReturnValues();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
      set {
        try {
          obj.SetSearchReturnValues(value);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   This property controls the scope of Lightweight Directory Access Protocol (LDAP) search operations.
    /// </summary>
    [Category("Search")]
    [Browsable(true)]
    [DefaultValue(LdapSearchScopes.ssWholeSubtree)]
    [DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    [Description("This property controls the scope of Lightweight Directory Access Protocol (LDAP) search operations.")]
    public LdapSearchScopes SearchScope {
      get {
        try {
          // The constructor starts this at 2; the cast maps that number to the enum member with
          // the same value.
          return (LdapSearchScopes)obj.GetSearchScope();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
      set {
        try {
          obj.SetSearchScope((int)value);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   This property includes the maximum number of entries that can be returned by the next search  operation.
    /// </summary>
    [Browsable(true)]
    [Category("Search")]
    [DefaultValue(0)]
    [DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    [Description("This property includes the maximum number of entries that can be returned by the next search  operation.")]
    public int SearchSizeLimit {
      get {
        try {
          // The constructor starts this at 0; forwarded to the core without range checks here.
          return obj.GetSearchSizeLimit();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
      set {
        try {
          obj.SetSearchSizeLimit(value);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   This property includes a time limit for the next search operation (in seconds).
    /// </summary>
    [Category("Search")]
    [Browsable(true)]
    [Description("This property includes a time limit for the next search operation (in seconds).")]
    [DefaultValue(0)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int SearchTimeLimit {
      get {
        try {
          // The constructor starts this at 0; forwarded unchanged, so any unit handling happens in
          // the core.
          return obj.GetSearchTimeLimit();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
      set {
        try {
          obj.SetSearchTimeLimit(value);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   This property includes the name or address of the Lightweight Directory Access Protocol (LDAP) server.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This property includes the name or address of the Lightweight Directory Access Protocol (LDAP) server.")]
    [DefaultValue("")]
    [Category("LDAP")]
    public string ServerName {
      get {
        try {
          // The constructor starts this as the empty string; a host must be set here before the
          // core can connect anywhere.
          return obj.GetServerName();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
      set {
        try {
          obj.SetServerName(value);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   This property includes the server port for the Lightweight Directory Access Protocol (LDAP) connection (the default is 389).
    /// </summary>
    [Category("LDAP")]
    [Browsable(false)]
    [Description("This property includes the server port for the Lightweight Directory Access Protocol (LDAP) connection (the default is 389).")]
    [DefaultValue(389)]
    [DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public int ServerPort {
      get {
        try {
          // The constructor does not set the port, so the reported value is the core's own
          // starting value.
          return obj.GetServerPort();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
      set {
        try {
          obj.SetServerPort(value);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   This property includes a string of attribute names to sort on with optional relative matching rules.
    /// </summary>
    [Category("LDAP")]
    [Browsable(true)]
    [DefaultValue("")]
    [Description("This property includes a string of attribute names to sort on with optional relative matching rules.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string SortAttributes {
      get {
        try {
          // The constructor starts this as the empty string; the text is passed to the core
          // without parsing here.
          return obj.GetSortAttributes();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
      set {
        try {
          obj.SetSortAttributes(value);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
    /// </summary>
    [Browsable(true)]
    [Category("LDAP")]
    [DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    [Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLAcceptServerCert {
      get {
        try {
          // Same shape as Firewall: the local hides the field, and a null core certificate becomes
          // a null wrapper.
          CoreCertificate obj = this.obj.GetSSLAcceptServerCert();
          return (obj == null) ? null : new Certificate(obj);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
      set {
      try {
        // Null is forwarded as null; otherwise the core receives the wrapper's underlying
        // certificate object.
        obj.SetSSLAcceptServerCert(value != null ? value.Unwrap() : null);
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLAcceptServerCert() {
      // The certificate is serialized only when one is set, which means the getter runs and
      // allocates a wrapper on every check.
      return SSLAcceptServerCert != null;
    }

    /// <summary>
    ///   The certificate to be used during SSL negotiation.
    /// </summary>
    [Browsable(true)]
    [Category("LDAP")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("The certificate to be used during SSL negotiation.")]
    [Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLCert {
      get {
        try {
          // Certificate presented by this side during negotiation; wrapped on read like
          // SSLAcceptServerCert.
          CoreCertificate obj = this.obj.GetSSLCert();
          return (obj == null) ? null : new Certificate(obj);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
      set {
      try {
        // Same unwrap rule as the other certificate setters.
        obj.SetSSLCert(value != null ? value.Unwrap() : null);
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLCert() {
      // Same rule as ShouldSerializeSSLAcceptServerCert, applied to SSLCert.
      return SSLCert != null;
    }

    /// <summary>
    ///   Whether TLS/SSL is enabled.
    /// </summary>
    [DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [Category("LDAP")]
    [Browsable(false)]
    [Description("Whether TLS/SSL is enabled.")]
    [DefaultValue(false)]
    public bool SSLEnabled {
      get {
        try {
          // Hidden and not serialized; the core holds the value.
          return obj.GetSSLEnabled();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
      set {
        try {
          obj.SetSSLEnabled(value);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   This specifies the SSL/TLS implementation to use.
    /// </summary>
    [Browsable(true)]
    [Description("This specifies the SSL/TLS implementation to use.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(LdapSSLProviders.sslpAutomatic)]
    [Category("LDAP")]
    public LdapSSLProviders SSLProvider {
      get {
        try {
          // The constructor starts this at 0; stored in the core as an integer.
          return (LdapSSLProviders) obj.GetSSLProvider();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
      set {
        try {
          obj.SetSSLProvider((int) value);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   The server certificate for the last established connection.
    /// </summary>
    [Category("LDAP")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Description("The server certificate for the last established connection.")]
    public Certificate SSLServerCert {
      get {
        try {
          // Read-only and filled by the core after a handshake; it is null until a certificate is
          // available.
          CoreCertificate obj = this.obj.GetSSLServerCert();
          return (obj == null) ? null : new Certificate(obj);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLServerCert() {
      // Always false because the value belongs to the live connection and cannot be assigned in a
      // designer.
      return false;
    }

    /// <summary>
    ///   Determines how the component starts the SSL negotiation.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("LDAP")]
    [DefaultValue(LdapSSLStartModes.sslNone)]
    [Browsable(true)]
    [Description("Determines how the component starts the SSL negotiation.")]
    public LdapSSLStartModes SSLStartMode {
      get {
        try {
          // The constructor starts this at 3; the integer from the core is cast back to the enum
          // on read.
          return (LdapSSLStartModes)obj.GetSSLStartMode();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
      set {
        try {
          obj.SetSSLStartMode((int)value);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   A timeout for the component.
    /// </summary>
    [DefaultValue(60)]
    [Description("A timeout for the component.")]
    [Category("LDAP")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    public int Timeout {
      get {
        try {
          // The constructor sets 60; the value goes to the core without checks here.
          return obj.GetTimeout();
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
      set {
        try {
          obj.SetTimeout(value);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   This method abandons a previously submitted LDAP operation.
    /// </summary>
    public void Abandon(int messageId) {
      // RTKCheck sits outside the try, so its exceptions reach the caller as they are and are not
      // wrapped as IPWorksLdapException; every method below keeps this order.
      RTKCheck();
      try {
        obj.Abandon(messageId);
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
    }

    /// <summary>
    ///   This method adds a new entry to the LDAP directory with all of the specified attributes.
    /// </summary>
    public void Add() {
      // The core builds the request from its current state, such as DN and attributes, since no
      // arguments are passed.
      RTKCheck();
      try {
      obj.Add();
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
    }

    /// <summary>
    ///   This method returns the attribute values of the LDAPAttribute object with the specified type descriptions.
    /// </summary>
    public string Attr(string attrType) {
      // The attribute type is passed through and the core's string is returned unchanged; a core
      // failure becomes IPWorksLdapException.
      RTKCheck();
      try {
      return obj.Attr(attrType);
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
    }

    /// <summary>
    ///   This method performs an LDAP bind function.
    /// </summary>
    public void Bind() {
      // Takes no arguments; the credentials and mechanism are the ones already set through the
      // properties.
      RTKCheck();
      try {
      obj.Bind();
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
    }

    /// <summary>
    ///   This method changes the password of a specified user.
    /// </summary>
    public void ChangePassword(string user, string oldPassword, string newPassword) {
      // All three strings go to the core unchanged; nothing here checks them for null or empty.
      RTKCheck();
      try {
      obj.ChangePassword(user, oldPassword, newPassword);
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
    }

    /// <summary>
    ///   This method compares an entry in the directory with an attribute type value pair supplied by the method.
    /// </summary>
    public void Compare() {
      // Like Add, the comparison is built from state already on the core.
      RTKCheck();
      try {
      obj.Compare();
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
    }

    /// <summary>
    ///   Sets or retrieves a configuration setting.
    /// </summary>
    public string Config(string configurationString) {
      // These four keys are answered here without RTKCheck or any core call, and the match is
      // exact and case-sensitive, so "buildinfo" falls through to the core.
      if (configurationString == "NodeID")
        return SystemInfo.GetNodeId();
      else if (configurationString == "BuildInfo")
        return "22.0.8668";
      else if (configurationString == "MajorVersion")
        return "22";
      else if (configurationString == "LicenseInfo")
        return LicenseHelper.GetLicenseInfo(33, typeof(Ldap), this.rtk, "");
      else {
        // TrimStart with an empty array strips leading whitespace, and the match is
        // case-insensitive, so "  usefipscompliantapi=true" triggers the check while
        // "UseFIPSCompliantAPI" alone, with no '=', does not.
        if (configurationString != null && configurationString.TrimStart(new char[]{}).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
        {
          // Runs before RTKCheck and before the value reaches the core, so a rejected key stops
          // the setting from being applied.
          LicenseHelper.CheckFIPSAPIWhitelist(rtk);
        }
        RTKCheck();
        try {
          // Everything else, both reads and writes, goes to the core's configuration handler.
          return obj.Config(configurationString);
        }
        catch(CoreException ex) {
          throw new IPWorksLdapException(ex);
        }
      }
    }

    /// <summary>
    ///   This method establishes an LDAP connection with the directory (LDAP) server.
    /// </summary>
    public void Connect() {
      RTKCheck();
      try {
      // Connection settings such as ServerName and the SSL properties must already be set, because
      // the call passes no arguments.
      obj.Connect();
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
    }

    /// <summary>
    ///   This method performs an LDAP delete request.
    /// </summary>
    public void Delete() {
      RTKCheck();
      try {
      // Acts on state held by the core; nothing is passed.
      obj.Delete();
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
    }

    /// <summary>
    ///   This method processes events in its event queue.
    /// </summary>
    public void DoEvents() {
      RTKCheck();
      try {
      // Gives the core a chance to process its event queue, so Fire* callbacks can run during this
      // call on the calling thread.
      obj.DoEvents();
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
    }

    /// <summary>
    ///   This method performs the Lightweight Directory Access Protocol (LDAP) V3 Extended Request request.
    /// </summary>
    public void ExtendedRequest(string requestName, byte[] requestValue) {
      RTKCheck();
      try {
      // The request value array is passed by reference as it is; any reply arrives through
      // FireExtendedResponse.
      obj.ExtendedRequest(requestName, requestValue);
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
    }

    /// <summary>
    ///   This method interrupts the current method.
    /// </summary>
    public void Interrupt() {
      RTKCheck();
      try {
      // Also subject to RTKCheck, so an unlicensed instance cannot interrupt either.
      obj.Interrupt();
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
    }

    /// <summary>
    ///   This methods lists computers of the currently connected account.
    /// </summary>
    public void ListComputers() {
      RTKCheck();
      try {
      // Entries reach the caller through FireComputerList once per computer, not as a return
      // value.
      obj.ListComputers();
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
    }

    /// <summary>
    ///   This methods lists members of the specified group.
    /// </summary>
    public void ListGroupMembers(string group) {
      RTKCheck();
      try {
      // The group string goes to the core as it is.
      obj.ListGroupMembers(group);
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
    }

    /// <summary>
    ///   This methods lists groupsof the currently connected account.
    /// </summary>
    public void ListGroups() {
      RTKCheck();
      try {
      // Entries come back through FireGroupList.
      obj.ListGroups();
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
    }

    /// <summary>
    ///   This methods lists user groups of the specified member.
    /// </summary>
    public void ListUserGroups(string user) {
      RTKCheck();
      try {
      // The user string goes to the core unchanged.
      obj.ListUserGroups(user);
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
    }

    /// <summary>
    ///   This methods modifies an entry in the directory.
    /// </summary>
    public void Modify() {
      RTKCheck();
      try {
      // The modification set comes from the core's current state, as with Add.
      obj.Modify();
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
    }

    /// <summary>
    ///   This method changes the leaf entry's relative distinguished name (RDN) without changing the parent entry (see the DeleteOldRDN property as well).
    /// </summary>
    public void ModifyRDN(string newRDN) {
      RTKCheck();
      try {
      // The new RDN goes to the core, which also reads DeleteOldRDN for this operation.
      obj.ModifyRDN(newRDN);
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
    }

    /// <summary>
    ///   This method moves an existing LDAP entry and changes the parent entry.
    /// </summary>
    public void MoveToDN(string newSuperior) {
      RTKCheck();
      try {
      // The new parent DN goes to the core unchanged.
      obj.MoveToDN(newSuperior);
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
    }

    /// <summary>
    ///   This method pauses incoming data from the server.
    /// </summary>
    public void PauseData() {
      RTKCheck();
      try {
      // Paired with ProcessData below; both only forward to the core.
      obj.PauseData();
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
    }

    /// <summary>
    ///   This method processes incoming data from the server.
    /// </summary>
    public void ProcessData() {
      RTKCheck();
      try {
      // Forwarded to the core with no extra state kept here.
      obj.ProcessData();
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
    }

    /// <summary>
    ///   This method reinitializes the control to its start-up state.
    /// </summary>
    public void Reset() {
      RTKCheck();
      try {
      // Resets the core; the component's own fields, such as the license key, invoker and event
      // handlers, are left as they are.
      obj.Reset();
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
    }

    /// <summary>
    ///   This method performs a search in the current directory context.
    /// </summary>
    public void Search(string searchFilter) {
      RTKCheck();
      try {
      // The filter string is passed as it is; results are reported through the search Fire*
      // methods, not returned.
      obj.Search(searchFilter);
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
    }

    /// <summary>
    ///   This method closes the LDAP connection.
    /// </summary>
    public void Unbind() {
      RTKCheck();
      try {
      // Like every method here, a core failure surfaces as IPWorksLdapException.
      obj.Unbind();
      }
      catch(CoreException ex) {
        throw new IPWorksLdapException(ex);
      }
    }
  }
}
