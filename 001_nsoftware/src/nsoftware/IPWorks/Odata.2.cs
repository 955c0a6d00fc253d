#pragma warning disable 0168

using System;
using System.Text;
using System.Threading;
using System.ComponentModel;
using System.Runtime.InteropServices;

using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
  [LicenseProvider(typeof(OdataExtraValues))]
  [DefaultEvent("OnTransfer")]
  public class Odata : System.ComponentModel.Component {
    #region Constructors

    public Odata() : this((System.ComponentModel.IContainer)null, (string)null) {}
    public Odata(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {}
    public Odata(System.ComponentModel.IContainer container) : this(container, (string)null) {}

  #if !WindowsCE
    private bool rtk_pass = false;

    public Odata(System.ComponentModel.IContainer container, string rtk) {
      if (container != null)
        container.Add(this);
      try {
        syncObj = new object();
        obj = new Advanced.TIPWorksOdata(this, syncObj);
        obj.SetOwnerName("IPWorks");
        obj.SetRuntimeLicense("8668");
        obj.set_AuthorizationInternal("");
        obj.set_AuthSchemeInternal(0);
        obj.set_PasswordInternal("");
        obj.set_SSLProviderInternal(0);
        obj.set_TimeoutInternal(60);
        obj.set_UserInternal("");

      }
      catch( Advanced.TIPWorksOdataException ex) {}

      if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        lock(typeof(LicenseManager)) {
          LicenseContext currentContext = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new IPWOdataLicenseContext();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(Odata), this);
          }
          catch (Exception e) {
          }
          finally {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = currentContext;
          }
        }
      }
      else {
        lob = LicenseManager.Validate(typeof(Odata), this);
      }

    }
  #endif
    #endregion

    #region Properties

    /// <summary>
    /// Information about the component. Click to visit the product web page.
    /// </summary>
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    [Editor("nsoftware.IPWorks.AboutOdataTypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [DefaultValue("IPWorks 2022 - www.nsoftware.com")]
    public string About {
      get { return "IPWorks 2022 [Build 8668]"; }
      set { }
    }

    private string rtk;

    /// <summary>
    /// Runtime license key (derived automatically from the development license).
    /// </summary>
    [DefaultValue("")]
    [Category("OData")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      get {
        if (rtk != null && rtk.Length > 0)
          return rtk;
        try {
          int encryptionInProgress = 0;
          rtk = IPWorksCrypto.Decrypt(81, typeof(Odata), ref encryptionInProgress);
        }
        catch (Exception ex) {
          // Expected if RTK not defined.
        }
         return rtk != null ? rtk : "";
      }
      set {
        if (value != null && value.Length > 0) {
          rtk = value;
        }
        if (value == "-")
          rtk = null;
      }
    }

    private void RTKCheck() {
      if (!rtk_pass) {
        IPWorksCrypto.Validate(81, typeof(Odata), rtk);
        rtk_pass = true;
      }
    }

    #endregion

    #region EventHandlers

    public delegate void OnConnectedHandler(object sender, OdataConnectedEventArgs e);
    /// <summary>
    /// This event is fired immediately after a connection completes (or fails).
    /// </summary>
    [Description("This event is fired immediately after a connection completes (or fails).")]
    public event OnConnectedHandler OnConnected;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(int statusCode, string description) {
      if (OnConnected != null) {
        OdataConnectedEventArgs e = new OdataConnectedEventArgs();
        e.Charset = obj.get_CharsetInternal();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnConnected, e);
        } else OnConnected(this, e);
        }
        catch (Exception ex) {
          Advanced.TIPWorksOdataException exception = new Advanced.TIPWorksOdataException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
          ReportEventError(exception);
          obj.FireErrorInternal(exception);
        }
      }
    }

    public delegate void OnDisconnectedHandler(object sender, OdataDisconnectedEventArgs e);
    /// <summary>
    /// This event is fired when a connection is closed.
    /// </summary>
    [Description("This event is fired when a connection is closed.")]
    public event OnDisconnectedHandler OnDisconnected;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnected(int statusCode, string description) {
      if (OnDisconnected != null) {
        OdataDisconnectedEventArgs e = new OdataDisconnectedEventArgs();
        e.Charset = obj.get_CharsetInternal();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnDisconnected, e);
        } else OnDisconnected(this, e);
        }
        catch (Exception ex) {
          Advanced.TIPWorksOdataException exception = new Advanced.TIPWorksOdataException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
          ReportEventError(exception);
          obj.FireErrorInternal(exception);
        }
      }
    }

    public delegate void OnEndTransferHandler(object sender, OdataEndTransferEventArgs e);
    /// <summary>
    /// This event fires when a document finishes transferring.
    /// </summary>
    [Description("This event fires when a document finishes transferring.")]
    public event OnEndTransferHandler OnEndTransfer;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer(int direction) {
      if (OnEndTransfer != null) {
        OdataEndTransferEventArgs e = new OdataEndTransferEventArgs();
        e.Charset = obj.get_CharsetInternal();
        e._Direction = direction;
        try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnEndTransfer, e);
        } else OnEndTransfer(this, e);
        }
        catch (Exception ex) {
          Advanced.TIPWorksOdataException exception = new Advanced.TIPWorksOdataException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
          ReportEventError(exception);
          obj.FireErrorInternal(exception);
        }
      }
    }

    public delegate void OnEntityHandler(object sender, OdataEntityEventArgs e);
    /// <summary>
    /// This event is fired once for each entity retrieved.
    /// </summary>
    [Description("This event is fired once for each entity retrieved.")]
    public event OnEntityHandler OnEntity;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEntity(string name) {
      if (OnEntity != null) {
        OdataEntityEventArgs e = new OdataEntityEventArgs();
        e.Charset = obj.get_CharsetInternal();
        e._Name = name;
        try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnEntity, e);
        } else OnEntity(this, e);
        }
        catch (Exception ex) {
          Advanced.TIPWorksOdataException exception = new Advanced.TIPWorksOdataException(ex, -1, "An unhandled error occurred in the Entity event handler: " + ex.Message);
          ReportEventError(exception);
          obj.FireErrorInternal(exception);
        }
      }
    }

    public delegate void OnEntryHandler(object sender, OdataEntryEventArgs e);
    /// <summary>
    /// This event is fired once for each entry retrieved.
    /// </summary>
    [Description("This event is fired once for each entry retrieved.")]
    public event OnEntryHandler OnEntry;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEntry(string id, string title, string summary, string ETag) {
      if (OnEntry != null) {
        OdataEntryEventArgs e = new OdataEntryEventArgs();
        e.Charset = obj.get_CharsetInternal();
        e._Id = id;
        e._Title = title;
        e._Summary = summary;
        e._ETag = ETag;
        try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnEntry, e);
        } else OnEntry(this, e);
        }
        catch (Exception ex) {
          Advanced.TIPWorksOdataException exception = new Advanced.TIPWorksOdataException(ex, -1, "An unhandled error occurred in the Entry event handler: " + ex.Message);
          ReportEventError(exception);
          obj.FireErrorInternal(exception);
        }
      }
    }

    public delegate void OnErrorHandler(object sender, OdataErrorEventArgs e);
    /// <summary>
    /// Information about errors during data delivery.
    /// </summary>
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        OdataErrorEventArgs e = new OdataErrorEventArgs();
        e.Charset = obj.get_CharsetInternal();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnError, e);
        } else OnError(this, e);
        }
        catch (Exception ex) {
          Advanced.TIPWorksOdataException exception = new Advanced.TIPWorksOdataException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.FireErrorInternal(exception);
        }
      }
    }

    public delegate void OnHeaderHandler(object sender, OdataHeaderEventArgs e);
    /// <summary>
    /// This event is fired every time a header line comes in.
    /// </summary>
    [Description("This event is fired every time a header line comes in.")]
    public event OnHeaderHandler OnHeader;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireHeader(string field, string value) {
      if (OnHeader != null) {
        OdataHeaderEventArgs e = new OdataHeaderEventArgs();
        e.Charset = obj.get_CharsetInternal();
        e._Field = field;
        e._Value = value;
        try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnHeader, e);
        } else OnHeader(this, e);
        }
        catch (Exception ex) {
          Advanced.TIPWorksOdataException exception = new Advanced.TIPWorksOdataException(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
          ReportEventError(exception);
          obj.FireErrorInternal(exception);
        }
      }
    }

    public delegate void OnLogHandler(object sender, OdataLogEventArgs e);
    /// <summary>
    /// This event fires once for each log message.
    /// </summary>
    [Description("This event fires once for each log message.")]
    public event OnLogHandler OnLog;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireLog(int logLevel, string message, string logType) {
      if (OnLog != null) {
        OdataLogEventArgs e = new OdataLogEventArgs();
        e.Charset = obj.get_CharsetInternal();
        e._LogLevel = logLevel;
        e._Message = message;
        e._LogType = logType;
        try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnLog, e);
        } else OnLog(this, e);
        }
        catch (Exception ex) {
          Advanced.TIPWorksOdataException exception = new Advanced.TIPWorksOdataException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
          ReportEventError(exception);
          obj.FireErrorInternal(exception);
        }
      }
    }

    public delegate void OnPropertyHandler(object sender, OdataPropertyEventArgs e);
    /// <summary>
    /// This event is fired once for each property found within an entity.
    /// </summary>
    [Description("This event is fired once for each property found within an entity.")]
    public event OnPropertyHandler OnProperty;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireProperty(string name, string typeName, bool nullable) {
      if (OnProperty != null) {
        OdataPropertyEventArgs e = new OdataPropertyEventArgs();
        e.Charset = obj.get_CharsetInternal();
        e._Name = name;
        e._TypeName = typeName;
        e._Nullable = nullable;
        try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnProperty, e);
        } else OnProperty(this, e);
        }
        catch (Exception ex) {
          Advanced.TIPWorksOdataException exception = new Advanced.TIPWorksOdataException(ex, -1, "An unhandled error occurred in the Property event handler: " + ex.Message);
          ReportEventError(exception);
          obj.FireErrorInternal(exception);
        }
      }
    }

    public delegate void OnSetCookieHandler(object sender, OdataSetCookieEventArgs e);
    /// <summary>
    /// This event is fired for every cookie set by the server.
    /// </summary>
    [Description("This event is fired for every cookie set by the server.")]
    public event OnSetCookieHandler OnSetCookie;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
      if (OnSetCookie != null) {
        OdataSetCookieEventArgs e = new OdataSetCookieEventArgs();
        e.Charset = obj.get_CharsetInternal();
        e._Name = name;
        e._Value = value;
        e._Expires = expires;
        e._Domain = domain;
        e._Path = path;
        e._Secure = secure;
        try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnSetCookie, e);
        } else OnSetCookie(this, e);
        }
        catch (Exception ex) {
          Advanced.TIPWorksOdataException exception = new Advanced.TIPWorksOdataException(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
          ReportEventError(exception);
          obj.FireErrorInternal(exception);
        }
      }
    }

    public delegate void OnSSLServerAuthenticationHandler(object sender, OdataSSLServerAuthenticationEventArgs e);
    /// <summary>
    /// Fired after the server presents its certificate to the client.
    /// </summary>
    [Description("Fired after the server presents its certificate to the client.")]
    public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if (OnSSLServerAuthentication != null) {
        OdataSSLServerAuthenticationEventArgs e = new OdataSSLServerAuthenticationEventArgs();
        e.Charset = obj.get_CharsetInternal();
        e._CertEncodedB = certEncoded;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
        e._Accept = accept[0];
        try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnSSLServerAuthentication, e);
        } else OnSSLServerAuthentication(this, e);
        }
        catch (Exception ex) {
          Advanced.TIPWorksOdataException exception = new Advanced.TIPWorksOdataException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
          ReportEventError(exception);
          obj.FireErrorInternal(exception);
        }
        accept[0] = e._Accept;
      }
    }

    public delegate void OnSSLStatusHandler(object sender, OdataSSLStatusEventArgs e);
    /// <summary>
    /// Shows the progress of the secure connection.
    /// </summary>
    [Description("Shows the progress of the secure connection.")]
    public event OnSSLStatusHandler OnSSLStatus;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(string message) {
      if (OnSSLStatus != null) {
        OdataSSLStatusEventArgs e = new OdataSSLStatusEventArgs();
        e.Charset = obj.get_CharsetInternal();
        e._Message = message;
        try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnSSLStatus, e);
        } else OnSSLStatus(this, e);
        }
        catch (Exception ex) {
          Advanced.TIPWorksOdataException exception = new Advanced.TIPWorksOdataException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
          ReportEventError(exception);
          obj.FireErrorInternal(exception);
        }
      }
    }

    public delegate void OnStartTransferHandler(object sender, OdataStartTransferEventArgs e);
    /// <summary>
    /// This event fires when a document starts transferring (after the headers).
    /// </summary>
    [Description("This event fires when a document starts transferring (after the headers).")]
    public event OnStartTransferHandler OnStartTransfer;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer(int direction) {
      if (OnStartTransfer != null) {
        OdataStartTransferEventArgs e = new OdataStartTransferEventArgs();
        e.Charset = obj.get_CharsetInternal();
        e._Direction = direction;
        try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnStartTransfer, e);
        } else OnStartTransfer(this, e);
        }
        catch (Exception ex) {
          Advanced.TIPWorksOdataException exception = new Advanced.TIPWorksOdataException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
          ReportEventError(exception);
          obj.FireErrorInternal(exception);
        }
      }
    }

    public delegate void OnStatusHandler(object sender, OdataStatusEventArgs e);
    /// <summary>
    /// This event is fired when the HTTP status line is received from the server.
    /// </summary>
    [Description("This event is fired when the HTTP status line is received from the server.")]
    public event OnStatusHandler OnStatus;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStatus(string HTTPVersion, int statusCode, string description) {
      if (OnStatus != null) {
        OdataStatusEventArgs e = new OdataStatusEventArgs();
        e.Charset = obj.get_CharsetInternal();
        e._HTTPVersion = HTTPVersion;
        e._StatusCode = statusCode;
        e._Description = description;
        try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnStatus, e);
        } else OnStatus(this, e);
        }
        catch (Exception ex) {
          Advanced.TIPWorksOdataException exception = new Advanced.TIPWorksOdataException(ex, -1, "An unhandled error occurred in the Status event handler: " + ex.Message);
          ReportEventError(exception);
          obj.FireErrorInternal(exception);
        }
      }
    }

    public delegate void OnTransferHandler(object sender, OdataTransferEventArgs e);
    /// <summary>
    /// This event is fired while a document transfers (delivers document).
    /// </summary>
    [Description("This event is fired while a document transfers (delivers document).")]
    public event OnTransferHandler OnTransfer;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
      if (OnTransfer != null) {
        OdataTransferEventArgs e = new OdataTransferEventArgs();
        e.Charset = obj.get_CharsetInternal();
        e._Direction = direction;
        e._BytesTransferred = bytesTransferred;
        e._PercentDone = percentDone;
        e._TextB = text;
        try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnTransfer, e);
        } else OnTransfer(this, e);
        }
        catch (Exception ex) {
          Advanced.TIPWorksOdataException exception = new Advanced.TIPWorksOdataException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
          ReportEventError(exception);
          obj.FireErrorInternal(exception);
        }
      }
    }

    void ReportEventError(Advanced.TIPWorksOdataException exception) {
      if (OnError != null) {
        OdataErrorEventArgs e = new OdataErrorEventArgs();
        e._ErrorCode = exception.Code;
        e._Description = exception.Message;
        OnError(this, e);
      }
    }

    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [Browsable(true)]
    public SynchronizationContext InvokeThrough {
      get { return invoker; }
      set { invoker = value; }
    }

    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
        lock(syncObj) {
            bool finished = false;
            System.Exception handlerError = null;
            invoker.Post(new SendOrPostCallback(
            delegate(object _) {
              try {
                onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
              }
              catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
              finally {
                finished = true;
              }
            }
            ), null);
            while(!finished) {
              ipworksOdataGC.MonoWorkaround.PumpEvents(syncObj, 10);
            }
            if (handlerError != null) throw handlerError;
        }
    }

    #endregion

    #region Connection Settings

    /// <summary>
    /// Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      get { return ((Trappable)obj).SyncRoot; }
      set { obj.SetSyncRoot(value); }
    }

    /// <summary>
    /// This property includes the Authorization string to be sent to the server.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the Authorization string to be sent to the server.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string Authorization {
      get {
        try {
          return obj.get_AuthorizationInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_AuthorizationInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// The authentication scheme to use when server authentication is required.
    /// </summary>
    [DefaultValue(OdataAuthSchemes.authBasic)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [Category("OData")]
    [Description("The authentication scheme to use when server authentication is required.")]
    public OdataAuthSchemes AuthScheme {
      get {
        try {
          return (OdataAuthSchemes) obj.get_AuthSchemeInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_AuthSchemeInternal((int)value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This includes the feed elements of a feed.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Category("OData")]
    [Description("This includes the feed elements of a feed.")]
    public AtomChannel Channel {
      get {
        try {
          TIPWorksOdataChannel retval = obj.GetChannel();
          return (retval == null) ? null : new AtomChannel(retval);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.SetChannel((value == null) ? null : value.Unwrap());
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeChannel() {
      return Channel != null;
    }

    /// <summary>
    /// This property includes a collection of cookies.
    /// </summary>
    /// <remarks>
    /// Use this collection to set the cookies which accompany the request.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Category("OData")]
    [Description("This property includes a collection of cookies.")]
    public HTTPCookieList Cookies {
      get {
        try {
          return new HTTPCookieList(obj.get_CookiesInternal(), false);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the author of the current entry in an OData feed.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the author of the current entry in an OData feed.")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string EntryAuthor {
      get {
        try {
          return obj.get_EntryAuthorInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_EntryAuthorInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the number of entries contained within an OData feed.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the number of entries contained within an OData feed.")]
    [DefaultValue(0)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public int EntryCount {
      get {
        try {
          return obj.get_EntryCountInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the ETag of the current entry in an OData feed.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the ETag of the current entry in an OData feed.")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string EntryETag {
      get {
        try {
          return obj.get_EntryETagInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_EntryETagInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the Id of the current entry in an OData feed.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the Id of the current entry in an OData feed.")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string EntryId {
      get {
        try {
          return obj.get_EntryIdInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_EntryIdInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the index of the current entry in an OData feed.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the index of the current entry in an OData feed.")]
    [DefaultValue(-1)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int EntryIndex {
      get {
        try {
          return obj.get_EntryIndexInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_EntryIndexInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes a collection of links in the current OData entry.
    /// </summary>
    [Category("OData")]
    [Description("This property includes a collection of links in the current OData entry.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    public ODataEntryLinkList EntryLinks {
      get {
        try {
          return new ODataEntryLinkList(obj.get_EntryLinksInternal(), false);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes a collection of elements in the current OData entry.
    /// </summary>
    [Category("OData")]
    [Description("This property includes a collection of elements in the current OData entry.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    public ODataEntryPropertyList EntryProperties {
      get {
        try {
          return new ODataEntryPropertyList(obj.get_EntryPropertiesInternal(), false);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes a summary of the current entry in an OData feed.
    /// </summary>
    [Category("OData")]
    [Description("This property includes a summary of the current entry in an OData feed.")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string EntrySummary {
      get {
        try {
          return obj.get_EntrySummaryInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_EntrySummaryInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the title of the current entry in an OData feed.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the title of the current entry in an OData feed.")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string EntryTitle {
      get {
        try {
          return obj.get_EntryTitleInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_EntryTitleInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the entry category or type.
    /// </summary>
    /// <remarks>
    /// This property includes the category or type of the current entry in an OData feed.
    /// </remarks>
    [Category("OData")]
    [Description("This property includes the entry category or type.")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string EntryType {
      get {
        try {
          return obj.get_EntryTypeInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_EntryTypeInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the date-time when a current entry in an OData feed was updated.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the date-time when a current entry in an OData feed was updated.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string EntryUpdated {
      get {
        try {
          return obj.get_EntryUpdatedInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the raw XML of the current entry in an OData feed.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the raw XML of the current entry in an OData feed.")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string EntryXML {
      get {
        try {
          return obj.get_EntryXMLInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_EntryXMLInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// A set of properties related to firewall access.
    /// </summary>
    /// <remarks>
    /// This collection includes properties related to firewall access including the host name, port, type, and credentials.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Category("OData")]
    [Description("A set of properties related to firewall access.")]
    public Firewall Firewall {
      get {
        try {
          TIPWorksOdataFirewall retval = obj.GetFirewall();
          return (retval == null) ? null : new Firewall(retval);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.SetFirewall((value == null) ? null : value.Unwrap());
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() {
      return Firewall != null;
    }

    /// <summary>
    /// The current status of the component.
    /// </summary>
    /// <remarks>
    /// This property indicates whether the component is busy or idle. If the component is busy, a call is in progress; if the component is idle, no mechanism is in use and the caller may interact with the component or close it down if desired.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("OData")]
    [Description("The current status of the component.")]
    [DefaultValue(true)]
    [ReadOnly(true)]
    public bool Idle {
      get {
        try {
          return obj.get_IdleInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
    /// </summary>
    /// <remarks>
    /// This property contains the name of the local host or IP interface to connect through. If an empty string (the default) is specified, the TCP/IP stack will select an interface.
    /// 
    /// Under ordinary circumstances, the user should not set this value and the TCP/IP stack will select the interface. To specify an interface, specify the hostname.
    /// 
    /// Note that on Mac operating systems this property cannot be set, and must be "any".
    /// </remarks>
    [Category("OData")]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string LocalHost {
      get {
        try {
          return obj.get_LocalHostInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_LocalHostInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the OData version.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the OData version.")]
    [DefaultValue(OdataODataVersions.odAuto)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public OdataODataVersions ODataVersion {
      get {
        try {
          return (OdataODataVersions) obj.get_ODataVersionInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_ODataVersionInternal((int)value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes other headers as determined by the user (optional).
    /// </summary>
    /// <remarks>
    /// Other headers to be sent to the remote HTTP server, separated by a carriage return and line feed. Other headers set here will have no effect when posting a file.
    /// </remarks>
    [Category("OData")]
    [Description("This property includes other headers as determined by the user (optional).")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string OtherHeaders {
      get {
        try {
          return obj.get_OtherHeadersInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_OtherHeadersInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes additional query options to be used when querying a service.
    /// </summary>
    /// <remarks>
    /// Additional query options that will be appended to the request URI when performed QueryService(). The query options can be defined in a token=value format separated by ampersands.
    /// </remarks>
    [Category("OData")]
    [Description("This property includes additional query options to be used when querying a service.")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string OtherQueryOptions {
      get {
        try {
          return obj.get_OtherQueryOptionsInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_OtherQueryOptionsInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes a collection of headers returned from the last request.
    /// </summary>
    [Category("OData")]
    [Description("This property includes a collection of headers returned from the last request.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    public HeaderList ParsedHeaders {
      get {
        try {
          return new HeaderList(obj.get_ParsedHeadersInternal(), true);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes a password if authentication is to be used.
    /// </summary>
    [Category("OData")]
    [Description("This property includes a password if authentication is to be used.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string Password {
      get {
        try {
          return obj.get_PasswordInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_PasswordInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes a set of properties related to proxy access.
    /// </summary>
    /// <remarks>
    /// This collection includes all of the related properties for configuring proxy access. These include its ability to be set, turn it off, and user credentials for authentication to use it.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Category("OData")]
    [Description("This property includes a set of properties related to proxy access.")]
    public Proxy Proxy {
      get {
        try {
          TIPWorksOdataProxy retval = obj.GetProxy();
          return (retval == null) ? null : new Proxy(retval);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.SetProxy((value == null) ? null : value.Unwrap());
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeProxy() {
      return Proxy != null;
    }

    /// <summary>
    /// This property selects only the entries that satisfy the specified filter (expression).
    /// </summary>
    /// <remarks>
    /// If specified the result set that is returned when QueryService() is called then only the entries specified by the filter expression is returned. The supported filter operations can be seen in the OData documentation.
    /// 
    /// http://www.odata.org/developers/protocols/uri-conventions
    /// </remarks>
    [Category("OData")]
    [Description("This property selects only the entries that satisfy the specified filter (expression).")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string QueryFilter {
      get {
        try {
          return obj.get_QueryFilterInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_QueryFilterInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the value used to order entries when querying a service.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the value used to order entries when querying a service.")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string QueryOrderBy {
      get {
        try {
          return obj.get_QueryOrderByInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_QueryOrderByInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property selects only the specified properties to be returned in an entry when querying a service.
    /// </summary>
    /// <remarks>
    /// If specified the result set that is returned when QueryService() is called then only the properties from the entry specified is returned.
    /// </remarks>
    [Category("OData")]
    [Description("This property selects only the specified properties to be returned in an entry when querying a service.")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string QuerySelect {
      get {
        try {
          return obj.get_QuerySelectInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_QuerySelectInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the number of entries to skip when querying a service.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the number of entries to skip when querying a service.")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string QuerySkip {
      get {
        try {
          return obj.get_QuerySkipInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_QuerySkipInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the token given by an OData server when the last query result collection is too large.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the token given by an OData server when the last query result collection is too large.")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string QuerySkipToken {
      get {
        try {
          return obj.get_QuerySkipTokenInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_QuerySkipTokenInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property selects the first N entries when querying a service.
    /// </summary>
    [Category("OData")]
    [Description("This property selects the first N entries when querying a service.")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string QueryTop {
      get {
        try {
          return obj.get_QueryTopInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_QueryTopInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the resource path of an OData service.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the resource path of an OData service.")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string ResourcePath {
      get {
        try {
          return obj.get_ResourcePathInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_ResourcePathInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the navigation properties and their corresponding associations contained within an entity of a service schema.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the navigation properties and their corresponding associations contained within an entity of a service schema.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [ReadOnly(true)]
    public ODataSchemaAssociation SchemaAssociation {
      get {
        try {
          TIPWorksOdataODataSchemaAssociation retval = obj.get_SchemaAssociationInternal();
          return (retval == null) ? null : new ODataSchemaAssociation(retval);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSchemaAssociation() {
     return false;
    }

    /// <summary>
    /// This property includes the number of navigation properties contained within an OData schema entity.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the number of navigation properties contained within an OData schema entity.")]
    [DefaultValue(0)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public int SchemaAssociationCount {
      get {
        try {
          return obj.get_SchemaAssociationCountInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the index of the current navigation property in an OData schema entity.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the index of the current navigation property in an OData schema entity.")]
    [DefaultValue(0)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int SchemaAssociationIndex {
      get {
        try {
          return obj.get_SchemaAssociationIndexInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_SchemaAssociationIndexInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the entities contained within a service schema.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the entities contained within a service schema.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [ReadOnly(true)]
    public ODataSchemaEntity SchemaEntity {
      get {
        try {
          TIPWorksOdataODataSchemaEntity retval = obj.get_SchemaEntityInternal();
          return (retval == null) ? null : new ODataSchemaEntity(retval);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSchemaEntity() {
     return false;
    }

    /// <summary>
    /// This property includes the number of entities contained within an OData schema.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the number of entities contained within an OData schema.")]
    [DefaultValue(0)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public int SchemaEntityCount {
      get {
        try {
          return obj.get_SchemaEntityCountInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the index of the current entity in an OData schema.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the index of the current entity in an OData schema.")]
    [DefaultValue(0)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int SchemaEntityIndex {
      get {
        try {
          return obj.get_SchemaEntityIndexInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_SchemaEntityIndexInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the keys for a schema entity.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the keys for a schema entity.")]
    [DefaultValue(null)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public String[] SchemaKeys {
      get {
        try {
          return obj.get_SchemaKeysInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the properties contained within an entity of a service schema.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the properties contained within an entity of a service schema.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [ReadOnly(true)]
    public ODataSchemaProperty SchemaProperty {
      get {
        try {
          TIPWorksOdataODataSchemaProperty retval = obj.get_SchemaPropertyInternal();
          return (retval == null) ? null : new ODataSchemaProperty(retval);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSchemaProperty() {
     return false;
    }

    /// <summary>
    /// This property includes the number of properties contained within an OData schema entity.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the number of properties contained within an OData schema entity.")]
    [DefaultValue(0)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public int SchemaPropertyCount {
      get {
        try {
          return obj.get_SchemaPropertyCountInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the index of the current property in an OData schema entity.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the index of the current property in an OData schema entity.")]
    [DefaultValue(0)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int SchemaPropertyIndex {
      get {
        try {
          return obj.get_SchemaPropertyIndexInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_SchemaPropertyIndexInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the fields (properties) contained within a complex type.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the fields (properties) contained within a complex type.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [ReadOnly(true)]
    public ODataSchemaProperty SchemaTypeField {
      get {
        try {
          TIPWorksOdataODataSchemaProperty retval = obj.get_SchemaTypeFieldInternal();
          return (retval == null) ? null : new ODataSchemaProperty(retval);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSchemaTypeField() {
     return false;
    }

    /// <summary>
    /// This property includes the number of properties contained within an OData schema complex type.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the number of properties contained within an OData schema complex type.")]
    [DefaultValue(0)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public int SchemaTypeFieldCount {
      get {
        try {
          return obj.get_SchemaTypeFieldCountInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the index of the current field (property) in an OData schema complex type.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the index of the current field (property) in an OData schema complex type.")]
    [DefaultValue(0)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int SchemaTypeFieldIndex {
      get {
        try {
          return obj.get_SchemaTypeFieldIndexInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_SchemaTypeFieldIndexInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the root URI of an OData service.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the root URI of an OData service.")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string ServiceRootURI {
      get {
        try {
          return obj.get_ServiceRootURIInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_ServiceRootURIInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
    /// </summary>
    /// <remarks>
    /// To unconditionally accept a certificate, specify the certificate here. This property is a Certificate type, which exposes its properties to allow loading a certificate from a file or store. Methods are also provided to allow loading from a buffer.
    /// 
    /// If the component receives a server certificate that does not match this certificate, the certificate will be evaluated by the SSLServerAuthentication event, which may choose to accept or refuse it.
    /// </remarks>
    [Category("OData")]
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLAcceptServerCert {
      get {
        try {
          TIPWorksOdataCertificate retval = obj.GetSSLAcceptServerCert();
          return (retval == null) ? null : new Certificate(retval);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.SetSSLAcceptServerCert((value == null) ? null : value.Unwrap());
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLAcceptServerCert() {
      return SSLAcceptServerCert != null;
    }

    /// <summary>
    /// The certificate to be used during SSL negotiation.
    /// </summary>
    /// <remarks>
    /// This property is a Certificate type, which exposes its properties to allow loading a certificate from a file or store. Methods are also provided to allow loading from a buffer.
    /// </remarks>
    [Category("OData")]
    [Description("The certificate to be used during SSL negotiation.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLCert {
      get {
        try {
          TIPWorksOdataCertificate retval = obj.GetSSLCert();
          return (retval == null) ? null : new Certificate(retval);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.SetSSLCert((value == null) ? null : value.Unwrap());
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLCert() {
      return SSLCert != null;
    }

    /// <summary>
    /// This specifies the SSL/TLS implementation to use.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This specifies the SSL/TLS implementation to use.")]
    [DefaultValue(OdataSSLProviders.sslpAutomatic)]
    [Category("OData")]
    public OdataSSLProviders SSLProvider {
      get {
        try {
          return (OdataSSLProviders) obj.get_SSLProviderInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_SSLProviderInternal((int)value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// The server certificate for the last established connection.
    /// </summary>
    /// <remarks>
    /// This property is a Certificate type, which exposes its properties to allow regular certificate properties to be accessed.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Category("OData")]
    [Description("The server certificate for the last established connection.")]
    [ReadOnly(true)]
    public Certificate SSLServerCert {
      get {
        try {
          TIPWorksOdataCertificate retval = obj.get_SSLServerCertInternal();
          return (retval == null) ? null : new Certificate(retval);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLServerCert() {
     return false;
    }

    /// <summary>
    /// A timeout for the component.
    /// </summary>
    /// <remarks>
    /// This property indicates when the component should timeout.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("A timeout for the component.")]
    [DefaultValue(60)]
    [Browsable(true)]
    [Category("OData")]
    public int Timeout {
      get {
        try {
          return obj.get_TimeoutInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_TimeoutInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the contents of the last response from the server.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the contents of the last response from the server.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public byte[] TransferredDataB {
      get {
        try {
          return obj.get_TransferredDataInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes the contents of the last response from the server.
    /// </summary>
    [Category("OData")]
    [Description("This property includes the contents of the last response from the server.")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string TransferredData {
      get {
        try {
          return System.Text.Encoding.GetEncoding(obj.get_CharsetInternal()).GetString(obj.get_TransferredDataInternal(), 0, obj.get_TransferredDataInternal().Length);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    /// <summary>
    /// This property includes a user name if authentication is to be used.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [DefaultValue("")]
    [Category("OData")]
    [Description("This property includes a user name if authentication is to be used.")]
    public string User {
      get {
        try {
          return obj.get_UserInternal();
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
      set {
        try {
          obj.set_UserInternal(value);
        } catch (Advanced.TIPWorksOdataException ex) {
          throw new IPWorksOdataException(ex);
        }
      }
    }

    #endregion
    #region Methods

    public string Config(string configurationString) {
      if (configurationString == "NodeID") return IPWorksOdataGG.NodeID;
      if (configurationString == "BuildInfo") return "22.0.8668";
      if (configurationString == "MajorVersion") return "22";
      if (configurationString == "LicenseInfo") return IPWorksCrypto.License(81, typeof(Odata), rtk, "");
  #if !WindowsCE
      if (configurationString != null && configurationString.TrimStart(new char[]{}).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
        IPWorksCrypto.Decrypt(rtk);
  #endif
      RTKCheck();
      try {
        return obj.Config(configurationString);
      } catch (Advanced.TIPWorksOdataException ex) {
        throw new IPWorksOdataException(ex);
      }
    }

    public void CreateEntry() {
      RTKCheck();
      try {
        obj.CreateEntry();
      } catch (Advanced.TIPWorksOdataException ex) {
        throw new IPWorksOdataException(ex);
      }
    }

    public void CustomRequest(string HTTPMethod, string URL, string postData) {
      RTKCheck();
      try {
        obj.CustomRequest(HTTPMethod, URL, postData);
      } catch (Advanced.TIPWorksOdataException ex) {
        throw new IPWorksOdataException(ex);
      }
    }

    public void DeleteEntry() {
      RTKCheck();
      try {
        obj.DeleteEntry();
      } catch (Advanced.TIPWorksOdataException ex) {
        throw new IPWorksOdataException(ex);
      }
    }

    public string GetEntryProperty(string XPath) {
      RTKCheck();
      try {
        return obj.GetEntryProperty(XPath);
      } catch (Advanced.TIPWorksOdataException ex) {
        throw new IPWorksOdataException(ex);
      }
    }

    public void GetSchema() {
      RTKCheck();
      try {
        obj.GetSchema();
      } catch (Advanced.TIPWorksOdataException ex) {
        throw new IPWorksOdataException(ex);
      }
    }

    public bool HasXPath(string XPath) {
      RTKCheck();
      try {
        return obj.HasXPath(XPath);
      } catch (Advanced.TIPWorksOdataException ex) {
        throw new IPWorksOdataException(ex);
      }
    }

    public void QueryService() {
      RTKCheck();
      try {
        obj.QueryService();
      } catch (Advanced.TIPWorksOdataException ex) {
        throw new IPWorksOdataException(ex);
      }
    }

    public void Reset() {
      RTKCheck();
      try {
        obj.Reset();
      } catch (Advanced.TIPWorksOdataException ex) {
        throw new IPWorksOdataException(ex);
      }
    }

    public void SetEntryProperty(string XPath, string value) {
      RTKCheck();
      try {
        obj.SetEntryProperty(XPath, value);
      } catch (Advanced.TIPWorksOdataException ex) {
        throw new IPWorksOdataException(ex);
      }
    }

    public void SetSchemaEntity(string name) {
      RTKCheck();
      try {
        obj.SetSchemaEntity(name);
      } catch (Advanced.TIPWorksOdataException ex) {
        throw new IPWorksOdataException(ex);
      }
    }

    public void SetSchemaProperty(string name) {
      RTKCheck();
      try {
        obj.SetSchemaProperty(name);
      } catch (Advanced.TIPWorksOdataException ex) {
        throw new IPWorksOdataException(ex);
      }
    }

    public void SetSchemaType(string name) {
      RTKCheck();
      try {
        obj.SetSchemaType(name);
      } catch (Advanced.TIPWorksOdataException ex) {
        throw new IPWorksOdataException(ex);
      }
    }

    public void UpdateEntry() {
      RTKCheck();
      try {
        obj.UpdateEntry();
      } catch (Advanced.TIPWorksOdataException ex) {
        throw new IPWorksOdataException(ex);
      }
    }

    public void UpdateProperty(string XPath, string value) {
      RTKCheck();
      try {
        obj.UpdateProperty(XPath, value);
      } catch (Advanced.TIPWorksOdataException ex) {
        throw new IPWorksOdataException(ex);
      }
    }
    #endregion

    #region Member Variables

    Advanced.TIPWorksOdata obj;
    SynchronizationContext invoker;
    object syncObj;
    License lob;

    #endregion

    #region Cleanup

    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      }
      finally {
	base.Dispose(disposing);
      }
    }

    private void MyDispose() {
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }


      if (obj != null)
      obj.Dispose();
    }



    #endregion

    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;

    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      }
      catch {
        return null;
      }
    }

    private static object GetHttpContextBase() {
      return null;
    }
  }
}
