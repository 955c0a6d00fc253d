using nsoftware.BribeNex;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

using nsoftware.IPWorks;
using CertificateTools;
using Asn1Support;
namespace nsoftware.IPWorks {
  /// <summary>
  /// The instance hands itself to Pop3Client in the constructor. The Fire methods are public but
  /// hidden from editors by EditorBrowsable(Never). DefaultEvent makes OnTransfer the event a
  /// designer wires first, and LicenseProvider makes LicenseManager.Validate use POPExtraValues for
  /// this type.
  /// </summary>
  [DefaultEvent("OnTransfer")]
  [LicenseProvider(typeof(IPWorks.POPExtraValues))]
  public class POP : Component, IPop3EventListener, ISslEventListener {

    /***** Property Declarations *****/

    private Pop3Client obj;
    /// <summary>
    /// The same instance is passed to Pop3Client at construction and locked by InvokeEvent.
    /// </summary>
    private object syncObj;
    
    // Runtime license key password provided on construction
    private string rtk;
    /// <summary>
    /// Becomes true only after CheckRuntimeKey returns without throwing. A failed check leaves it
    /// false, so the next call checks again.
    /// </summary>
    private bool rtk_pass;

    /// <summary>
    /// Key for LicenseManager.LockContext and UnlockContext; both calls must receive this same
    /// object. It is static, so every POP instance shares one key.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// The License returned by LicenseManager.Validate on the last branch of the constructor. It
    /// stays null when a key is passed in, and is disposed in MyDispose.
    /// </summary>
    private License lob;

    private SynchronizationContext invoker;

    private static object httpCtx = null;
    private static object GetHttpContext() {
      try { return httpCtx ?? GetHttpContextBase(); }
      catch { return null; }
    }
    private static object GetHttpContextBase() {
      return null;
    }

    public POP() : this(null, null) {
    }

    public POP(string rtk) : this(null, rtk) {
    }

    public POP(IContainer container) : this(container, null) {
    }

    /// <summary>
    /// All constructors end here. A null container leaves the component unsited, and a null rtk
    /// selects validation through LicenseManager.
    /// </summary>
    public POP(IContainer container, string rtk) {

      // This line is required to create the design-time license.
      if (container != null) container.Add(this);

      // If any setter here throws NativeException, the rest of the block is skipped and
      // construction continues to the licensing step.
      try {
        syncObj = new object();

        obj = new Pop3Client(this, syncObj);

        // set up component strings
        obj.SetProductName("IPWorks");
        // The same build number appears in About ("Build 9785") and in Config("BuildInfo")
        // ("26.0.9785"); keep all three in step.
        obj.SetBuildNumber("9785");
        // This is the same call the AuthMechanism setter makes, so it applies amUserPassword as
        // the starting mechanism.
        obj.OnNotification((int)POPAuthMechanisms.amUserPassword);
        obj.SetIncludeHeaders(false);
        obj.SetLocalFile("");
        obj.SetHost("");
        obj.SetTopLineCount(0);
        // Message indexes are 1-based, so 1 selects the first message.
        obj.SetMessageIndex(1);
        obj.SetOverwrite(false);
        obj.SetPassword("");
        obj.SetSslProviderIndex((int)POPSSLProviders.sslpAutomatic);
        obj.SetSslStartMode((int)POPSSLStartModes.sslNone);
        obj.SetTimeout(60);
        obj.SetUserName("");    
      }
      catch (NativeException) {
      }

      // Any non-null key, including "", takes this branch. The key is checked at once,
      // LicenseManager is not consulted and lob stays null.
      if (rtk != null) {
        // Instance specific runtime license key is set
        this.rtk = rtk;
        RTKCheck();
        // No need to validate
      } else if(GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // Temporarily set context to Runtime while validating
        // Locking to ensure behavior is deterministic in cases where the client is multithreaded
        lock(typeof(LicenseManager)) {
          LicenseContext savedLicenseContext = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new RuntimeLicenseContext();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(POP), this);
          }
          catch(System.Exception) {
            return;
          }
          finally {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = savedLicenseContext;
          }
        }
      } else {
        // both design-time and runtime licenses
        lob = LicenseManager.Validate(typeof(POP), this);
      }
    }

    #region Properties

    [Editor("nsoftware.IPWorks.AboutPOPTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"), ParenthesizePropertyName(true), Description("Information about the component. Click to visit the product web page."), DefaultValue("IPWorks 2026 - www.vendor.example")]
    public string About
    {
      // Fixed text. The empty setter lets the property be assigned, as a designer may do, without
      // changing what is shown.
      get { return "IPWorks 2026 [Build 9785]"; }
      set { }
    }

    [Browsable(false)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("POP")]
    public string RuntimeLicense {
       // Returns the cached key when it is non-empty. Otherwise it derives a key and stores it in
       // rtk, so later RTKCheck and Config("LicenseInfo") calls use the derived value. Any
       // exception from derivation is swallowed and the getter returns "" rather than null.
       get {
          if((rtk != null) && (rtk.Length > 0))
            return rtk;
          try {
            int cs = 0;
            // cs is required by the call's signature; the value written back to it is not used.
            rtk = LicenseHelper.GetRuntimeKey(24, typeof(POP), ref cs);
          } catch (Exception) {
          }
          return (rtk == null) ? "" : rtk;
       }
       // null and "" leave the current key untouched. Assigning "-" first stores "-", because its
       // length of 1 passes the test above, and then clears rtk to null. The next read of
       // RuntimeLicense then derives a key again.
       set {
         if((value != null) && (value.Length > 0)) {
           rtk = value;
         }
         if (value == "-") rtk = null;
       }
    }

    /// <summary>
    /// Only one successful check is made per instance. Once rtk_pass is true, later changes to rtk
    /// through RuntimeLicense reach the client without another check.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        LicenseHelper.CheckRuntimeKey(24, typeof(POP), rtk);
        rtk_pass = true;
      }
    }
    #endregion

    #region Methods
    /// <summary>
    /// lob is set to null after disposal so a repeated Dispose skips it.
    /// </summary>
    private void MyDispose() {
      if (lob != null) lob.Dispose();
      lob = null;
      if (obj != null) obj.Dispose();
    }

    /// <summary>
    /// The finally keeps base.Dispose running even if native cleanup throws. The component is then
    /// still removed from its container and Disposed is still raised.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      }
      finally {
        base.Dispose(disposing);
      }
    }
    #endregion

    // Event handlers.


    /// <summary>
    /// Fired to indicate changes in the connection state.
    /// </summary>
    /// <remarks>
    /// The POP class will fire the ConnectionStatus event to indicate changes in the state of the connection with.
    /// 
    /// ConnectionEvent is a string that describes the event taking place.  The element StatusCode is an integer.  0 (zero) represents no error.  Positive values are called "informational messages" and indicate that a particular event has taken place.  Negative values are called "error messages" and indicate that there was some kind of problem with the connection or the incoming data.
    /// 
    /// The full list of ConnectionEvent messages is:
    /// <ul>
    /// <li> host-resolved: Fires when the provided MailServer host name is resolved. The Description parameter includes the IP address.</li>
    /// <li> connected: Fires after connect is established with the POP mail server.</li>
    /// <li> authenticated: Fires after each successful authentication attempt.</li>
    /// <li> mailbox-status: Fires to indicate how many messages the mailbox contains.</li>
    /// <li> signing-off: Fires prior to a call to [[POP.Disconnect]].</li>
    /// <li> disconnected: Fires after the connection with the POP mail server is closed.</li>
    /// <li> connected-tls/connected-ssl: Fires after the appropriate TLS or SSL handshake successfully completes with the server.</li>
    /// <li> connected-ssl: Fires after SSL handshake successfully completes with the POP mail server.</li>
    /// </ul>
    /// </remarks>
    [Description("Fired to indicate changes in the connection state.")]
    public event OnConnectionStatusHandler OnConnectionStatus;

    /// <summary>
    /// This event is fired when the message completes transferring.
    /// </summary>
    /// <remarks>
    /// This event is fired when the transfer of a message has completed.
    /// 
    /// For each StartTransfer event there will be exactly one EndTransfer event.
    /// </remarks>
    [Description("This event is fired when the message completes transferring.")]
    public event OnEndTransferHandler OnEndTransfer;

    /// <summary>
    /// Fired when information is available about errors during data delivery.
    /// </summary>
    /// <remarks>
    /// The POP class fires the Error event when exceptional conditions occur.
    /// </remarks>
    [Description("Fired when information is available about errors during data delivery.")]
    public event OnErrorHandler OnError;

    /// <summary>
    /// This event is fired for every message header being retrieved.
    /// </summary>
    /// <remarks>
    /// This event is fired as each message header is retrieved while the message is being transferred.
    /// </remarks>
    [Description("This event is fired for every message header being retrieved.")]
    public event OnHeaderHandler OnHeader;

    /// <summary>
    /// Fires before launching a browser with the authorization URL.
    /// </summary>
    /// <remarks>
    /// This event is fired if additional authorization is needed before issuing any requests.
    /// 
    /// The {@link POP#getOAuth getOAuth} property specifies the URL to redirect the user to iff a redirectURL is not specified.
    /// 
    /// If the redirectURL was specified, then the URL must be the same as the redirectURL.
    /// 
    /// @see POP#getOAuth
    /// </remarks>
    [Description("Fires before launching a browser with the authorization URL.")]
    public event OnLaunchBrowserHandler OnLaunchBrowser;

    /// <summary>
    /// Fired once for each log message.
    /// </summary>
    /// <remarks>
    /// This event provides information, warning, and diagnostic messages depending on the value of the Log.Level property. The LoggingLevels enumeration specifies what logging levels are available.
    /// </remarks>
    [Description("Fired once for each log message.")]
    public event OnLogHandler OnLog;

    /// <summary>
    /// This event is fired for every message listed by ListMessageSizes  and/or ListMessageUIDs .
    /// </summary>
    /// <remarks>
    /// This event is fired once per message in the mailbox when using the ListMessageSizes or  ListMessageUIDs  methods.
    /// </remarks>
    [Description("This event is fired for every message listed by ListMessageSizes and/or ListMessageUIDs .")]
    public event OnMessageListHandler OnMessageList;

    /// <summary>
    /// This event traces the commands sent to the mail server, and the respective replies.
    /// </summary>
    /// <remarks>
    /// The POP class fires this event to trace the commands being transferred to the POP server, as well as the replies coming back from the server.
    /// 
    /// Event information is provided through the direction parameter. A value of 0 (protocol outgoing) indicates that the message specifies a command being sent to the server.  A value of 1 (protocol incoming) reports a reply from the server.  A "control message", originating from within the class (such as connection messages, etc.), is signaled by a direction value of 2.
    /// 
    /// The message parameter is a string representing the line of information as it is being transferred across the communications channel.  It can be easily matched against the POP4 protocol specification.  Bytes that could not be represented faithfully in the string (such as NULLs, line feeds and carriage returns) are represented as "C", where C is the actual character.
    /// </remarks>
    [Description("This event traces the commands sent to the mail server, and the respective replies.")]
    public event OnPITrailHandler OnPITrail;

    /// <summary>
    /// Fired after the server presents its certificate to the client.
    /// </summary>
    /// <remarks>
    /// This event is fired after the server presents its certificate to the client.
    /// 
    /// The CertEncoded parameter (byte array) holds the complete certificate in PEM or base64-encoded DER format, which can optionally be parsed using the [[Certificate]] class. The CertSubject and CertIssuer parameters hold the fully-qualified subject (DN) and issuer (CN) of the certificate, respectively.
    /// 
    /// The client may examine this certificate and decide whether to accept it or to shut down the connection. If the CertStatus parameter indicates a problem, the Accept parameter should be set to false; the connection may then be terminated by throwing an exception.
    /// 
    /// Depending on security policy, the client may decide to continue in some cases where certain certificate validation failures are reported by CertStatus. For example, certificates often include the hostname of the server to which they apply.  When this hostname does not match the server, CertStatus will report a value of 48 (bad cert name).  However, the client may still wish to continue in these cases, such as if it is connecting by IP address or to a local hostname.
    /// 
    /// The server certificates must satisfy the requirements of the chosen SSLProvider. For example, when using the internal provider, the server key should at minimum be 512 bit and the certificate must be signed by a certificate authority that the internal provider recognizes.
    /// </remarks>
    [Description("Fired after the server presents its certificate to the client.")]
    public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

    /// <summary>
    /// Fired when secure connection progress messages are available.
    /// </summary>
    [Description("Fired when secure connection progress messages are available.")]
    public event OnSSLStatusHandler OnSSLStatus;

    /// <summary>
    /// This event is fired when the message starts transferring.
    /// </summary>
    /// <remarks>
    /// This event is fired when the transfer of a message has started.
    /// </remarks>
    [Description("This event is fired when the message starts transferring.")]
    public event OnStartTransferHandler OnStartTransfer;

    /// <summary>
    /// This event is fired when the message is transferred from MailServer .
    /// </summary>
    /// <remarks>
    /// This event will be fired repeatedly during a message transfer as an incoming message is being retrieved.
    /// 
    /// The client may examine each part of the incoming message and slow down the transfer by checking the PercentDone and BytesTransferred parameters, or cancel the transfer entirely by setting the Cancel parameter to true.
    /// </remarks>
    [Description("This event is fired when the message is transferred from MailServer .")]
    public event OnTransferHandler OnTransfer;

    /// <summary>
    /// If set to a valid Control, all event calls are synchronized through it.
    /// </summary>
    [Browsable(true)]
    [DefaultValue((string)null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public SynchronizationContext InvokeThrough
    {
      // Both accessors throw on this target, so InvokeThrough can be neither read nor set.
      get { throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "POP"); }
      set { throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "POP"); }
    }

    /// <summary>
    /// Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot
    {
      // Forwarded to Pop3Client, which received syncObj at construction.
      get { return obj.GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }

    /// <summary>
    /// This property includes the authentication mechanism to be used when connecting to the mail server.
    /// </summary>
    /// <remarks>
    /// This property includes the authorization method to be used when connecting to the mail server.
    /// 
    /// Valid values are as follows:
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(POPAuthMechanisms.amUserPassword)]
    [Category("POP")]
    [Description("This property includes the authentication mechanism to be used when connecting to the mail server.")]
    public POPAuthMechanisms AuthMechanism
    {
      // Every wrapped property follows this pattern: only NativeException is converted, into
      // IPWorksException tagged "POP", and other exception types pass through unchanged. The
      // native int is cast to the enum without a range check, so an unknown value yields an
      // unnamed enum value.
      get {
        try {
          return (POPAuthMechanisms) this.obj.GetAuthMechanism();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
      set {
        try {
          this.obj.OnNotification( (int) value);
        } catch(NativeException e) {
          throw new IPWorksException(e ,"POP");
        }
      }
    }

    /// <summary>
    /// Whether the component is connected.
    /// </summary>
    /// <remarks>
    /// Once the connection is established, this property will be True.  If the connection is dropped, because Disconnect  is called or by the server, this property will be False.
    /// </remarks>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Description("Whether the component is connected.")]
    [DefaultValue(false)]
    [Category("POP")]
    public bool Connected {
      get {
        try {
          return this.obj.IsConnected();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
    }

    /// <summary>
    /// A set of properties related to firewall access.
    /// </summary>
    /// <remarks>
    /// This property includes a set of parameters related to Firewall access.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("POP")]
    [Description("A set of properties related to firewall access.")]
    public Firewall Firewall {
      // Each read builds a new Firewall wrapper around the current settings, and returns null when
      // the client holds none.
      get {
        try {
          FirewallSettings c = this.obj.GetFirewall();
          return c != null ? new Firewall(c) : null;
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
      set {
        try {
          // null is forwarded as null; otherwise the unwrapped settings object is handed over.
          this.obj.SetFirewall((value != null ? value.Unwrap() : null));
        } catch(NativeException e) {
          throw new IPWorksException(e ,"POP");
        }
      }
    }
    /// <summary>
    /// Designer hook, found by the ShouldSerialize-plus-property-name convention. It reads the
    /// getter, so a native failure surfaces as IPWorksException during serialization.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() { return this.Firewall != null; }

    /// <summary>
    /// The current status of the component.
    /// </summary>
    /// <remarks>
    /// If the component is busy performing an operation this property returns false, otherwise true.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Description("The current status of the component.")]
    [DefaultValue(true)]
    [Category("POP")]
    public bool Idle {
      get {
        try {
          return this.obj.IsIdle();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
    }

    /// <summary>
    /// This property instructs the component to include the headers in the MessageText and LocalFile.
    /// </summary>
    /// <remarks>
    /// If True, the retrieved message headers become part of the MessageText and LocalFile. 
    /// 
    /// When a message is being retrieved this property controls whether the message headers are included in the MessageText, LocalFile and in the OnTransfer   event. If it is false, only the body of the message is included. 
    /// 
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This property instructs the component to include the headers in the MessageText and LocalFile.")]
    [DefaultValue(false)]
    [Category("POP")]
    public bool IncludeHeaders {
      get {
        try {
          return this.obj.GetIncludeHeaders();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
      set {
        try {
          this.obj.SetIncludeHeaders(value);
        } catch(NativeException e) {
          throw new IPWorksException(e ,"POP");
        }
      }
    }

    /// <summary>
    /// This property indicates the last reply received from the server.
    /// </summary>
    /// <remarks>
    /// This property is a string that contains the last response code and description received from the POP server.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Description("This property indicates the last reply received from the server.")]
    [DefaultValue("")]
    [Category("POP")]
    public string LastReply {
      get {
        try {
          return this.obj.GetLastReply();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
    }

    /// <summary>
    /// This property includes the path to a local file to download the message body (optional).
    /// </summary>
    /// <remarks>
    /// When a message is being retrieved (i.e., RetrieveHeaders  or Retrieve  is being used), this property determines whether the message body will be transferred into memory or to a local file.
    /// 
    /// If this property is set to "" (empty string), the message will be transferred into the POP.MessageText  (in string format) only. If this property is set to a valid path then the message text will be written to the file rather than retrieved into POP.MessageText.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This property includes the path to a local file to download the message body (optional).")]
    [DefaultValue("")]
    [Category("POP")]
    public string LocalFile {
      get {
        try {
          return this.obj.GetLocalFile();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
      set {
        try {
          this.obj.SetLocalFile(value);
        } catch(NativeException e) {
          throw new IPWorksException(e ,"POP");
        }
      }
    }

    /// <summary>
    /// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
    /// </summary>
    /// <remarks>
    /// This property can be used to set the name of the local host or user-assigned IP interface through which connections are established.
    /// 
    /// This is useful only in situations where there are multiple interfaces and you wish to specify one in particular. The name can be a host name or an IP address, for example, "localhost" or "192.168.0.24".
    /// 
    /// This property is useful for bypassing source-based routing and for specifying VPN interfaces in multi-homed machines.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [DefaultValue("")]
    [Category("POP")]
    public string LocalHost {
      get {
        try {
          return this.obj.GetLocalHost();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
      set {
        try {
          this.obj.SetLocalHost(value);
        } catch(NativeException e) {
          throw new IPWorksException(e ,"POP");
        }
      }
    }

    /// <summary>
    /// This property includes the server port for POP (default 110).
    /// </summary>
    /// <remarks>
    /// This property specifies the port to be connected to on the POP mail server.
    /// 
    /// The default value for this property is 110, the standard POP mail server port.
    /// </remarks>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property includes the server port for POP (default 110).")]
    [DefaultValue(110)]
    [Category("POP")]
    public int MailPort {
      get {
        try {
          return this.obj.GetPort();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
      set {
        try {
          this.obj.SetPort(value);
        } catch(NativeException e) {
          throw new IPWorksException(e ,"POP");
        }
      }
    }

    /// <summary>
    /// This property includes the name or address of a mail server (internet post office server).
    /// </summary>
    /// <remarks>
    /// This is the POP email server from which email will be retrieved.  You may use either an IP address, or a hostname; for example, "ftp.example.com".
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This property includes the name or address of a mail server (internet post office server).")]
    [DefaultValue("")]
    [Category("POP")]
    public string MailServer {
      get {
        try {
          return this.obj.GetHostName();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
      set {
        try {
          this.obj.SetHost(value);
        } catch(NativeException e) {
          throw new IPWorksException(e ,"POP");
        }
      }
    }

    /// <summary>
    /// This property includes the maximum number of message lines other than headers to retrieve.
    /// </summary>
    /// <remarks>
    /// This property determines how many lines of the message body will be retrieved and made accessible.  If this value is 0 (zero), then all lines will be retrieved.
    /// 
    /// The behavior changes however, if the Overwrite property is set to True.  In this case, the value of MaxLines refers to the maximum number of lines to be written to the file, as opposed to those placed in the MessageText property.
    /// 
    /// This functionality can be used as a sort of Preview feature.  i.e. retrieve the first "Maxlines" of the message.  Preview is also successful for attachments, as well as for "inline" attachments.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This property includes the maximum number of message lines other than headers to retrieve.")]
    [DefaultValue(0)]
    [Category("POP")]
    public int MaxLines {
      get {
        try {
          return this.obj.GetTopLineCount();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
      set {
        try {
          this.obj.SetTopLineCount(value);
        } catch(NativeException e) {
          throw new IPWorksException(e ,"POP");
        }
      }
    }

    /// <summary>
    /// This property provides the raw message content.
    /// </summary>
    /// <remarks>
    /// This property contain both the message header and body text. The Message is formatted according to RFC 2822. The LocalFile contains the full path to a local file that will contain this information and the Overwrite property indicates whether or not this file will be overwritten.
    /// 
    /// 
    /// If the Overwrite property is True the file will be overwritten, otherwise this information will be appended to the end of the file.
    /// </remarks>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Description("This property provides the raw message content.")]
    [Category("POP")]
    public byte[] MessageB {
      get {
        try {
          // Raw bytes with no decoding; Message below decodes the same bytes.
          return this.obj.GetMessageBytes();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
    }
/// <summary>
    /// This property provides the raw message content.
    /// </summary>
    /// <remarks>
    /// MessageText contain both the message header and body text. The Message is formatted according to RFC 822. The LocalFile contains the full path to a local file that will contain this information and the Overwrite property indicates whether or not this file will be overwritten. 
    /// 
    /// The POPMessageText method takes a single required parameter: a integer that corresponds to the index of the message you would like to retrieve, with the first message starting at 1.
    /// </remarks>
    [Browsable(false)]
    [Description("This property provides the raw message content.")]
    [DefaultValue("")]
    [Category("POP")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string Message {
      get {
        try {
          // Decoded on every read with the charset the client reports at that moment, so the text
          // follows any later charset change.
          return EncodingHelper.ToText(this.obj.GetMessageBytes(), this.obj.GetCharset()); 
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
    }

    /// <summary>
    /// This property includes the value of the CC header of the last retrieved message.
    /// </summary>
    /// <remarks>
    /// This property is used to retrieve the value of the cc header.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Description("This property includes the value of the CC header of the last retrieved message.")]
    [DefaultValue("")]
    [Category("POP")]
    public string MessageCc {
      get {
        try {
          return this.obj.GetCc();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
    }

    /// <summary>
    /// This property includes the number of messages in the mailbox.
    /// </summary>
    /// <remarks>
    /// This property contains the number of messages in the current mailbox.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Description("This property includes the number of messages in the mailbox.")]
    [DefaultValue(0)]
    [Category("POP")]
    public int MessageCount {
      get {
        try {
          return this.obj.GetMessageCount();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
    }

    /// <summary>
    /// This property includes the value of the date header of the last retrieved message.
    /// </summary>
    /// <remarks>
    /// This property indicates the date of the message.  It corresponds to the DATE heading in the message header.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Description("This property includes the value of the date header of the last retrieved message.")]
    [DefaultValue("")]
    [Category("POP")]
    public string MessageDate {
      get {
        try {
          return this.obj.GetDate();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
    }

    /// <summary>
    /// This property includes the value of the from header of the last retrieved message.
    /// </summary>
    /// <remarks>
    /// This property is used to retrieve the from header of the message.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Description("This property includes the value of the from header of the last retrieved message.")]
    [DefaultValue("")]
    [Category("POP")]
    public string MessageFrom {
      get {
        try {
          return this.obj.GetFrom();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
    }

    /// <summary>
    /// This property includes a collection of the message headers as retrieved from the server.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This property includes a collection of the message headers as retrieved from the server.")]
    [Category("POP")]
    public HeaderList MessageHeaders {
      get {
        try {
          // A new HeaderList is built from the client's current headers on each read.
          return new HeaderList(this.obj.GetHeaders(), true);
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
    }

    /// <summary>
    /// This property includes a string representation of the full headers of the message as retrieved from the server.
    /// </summary>
    /// <remarks>
    /// This property includes the following RFC 822 headers:
    /// <p>
    /// <ul>
    ///      <li> Subject:</li>
    ///      <li> Date:</li>
    ///      <li> To:      </li>
    ///      <li> From:      </li>
    ///      <li> Cc:      </li>
    ///      <li> Reply-To:    </li>
    ///  </ul>
    ///  </p>
    ///  This will be a concatenation of the headers delimited by "\r\n".
    ///</remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Description("This property includes a string representation of the full headers of the message as retrieved from the server.")]
    [DefaultValue("")]
    [Category("POP")]
    public string MessageHeadersString {
      get {
        try {
          return this.obj.GetHeaderText();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
    }

    /// <summary>
    /// This property includes the current (selected) message.
    /// </summary>
    /// <remarks>
    /// This property contains the index of the message to be perated on.
    /// 
    /// To select a message, simply assign the appropriate value to this property (1-based index). Headers will be populated automatically. This is equivalent to calling the RetrieveHeaders method with the index specified in this parameter.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This property includes the current (selected) message.")]
    [DefaultValue(1)]
    [Category("POP")]
    public int MessageNumber {
      get {
        try {
          // 1-based; the constructor sets it to 1.
          return this.obj.GetMessageIndex();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
      set {
        try {
          this.obj.SetMessageIndex(value);
        } catch(NativeException e) {
          throw new IPWorksException(e ,"POP");
        }
      }
    }


    /// <summary>
    /// This property includes a collection of recipients for the current message.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This property includes a collection of recipients for the current message.")]
    [Category("POP")]
    public MessageRecipientList MessageRecipients {
      get {
        try {
          // A new MessageRecipientList is built on each read.
          return new MessageRecipientList(this.obj.GetRecipients(), true);
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
    }

    /// <summary>
    /// This property includes the value of the Reply-To header of the last retrieved message.
    /// </summary>
    /// <remarks>
    /// This property is used to retrieve the value of the reply-to header.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Description("This property includes the value of the Reply-To header of the last retrieved message.")]
    [DefaultValue("")]
    [Category("POP")]
    public string MessageReplyTo {
      get {
        try {
          return this.obj.GetReplyTo();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
    }

    /// <summary>
    /// This property includes the value of the Subject header of the last retrieved message.
    /// </summary>
    /// <remarks>
    /// This property is used to retrieve the subject of the message.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Description("This property includes the value of the Subject header of the last retrieved message.")]
    [DefaultValue("")]
    [Category("POP")]
    public string MessageSubject {
      get {
        try {
          return this.obj.GetSubject();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
    }

    /// <summary>
    /// This property includes the full text of the message as retrieved from the server.
    /// </summary>
    /// <remarks>
    /// This property includes the message body and if IncludeHeaders is True, the message headers as well.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Description("This property includes the full text of the message as retrieved from the server.")]
    [DefaultValue("")]
    [Category("POP")]
    public string MessageText {
      get {
        try {
          return this.obj.GetMessageText();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
    }

    /// <summary>
    /// This property includes the value of the To header of the last retrieved message.
    /// </summary>
    /// <remarks>
    /// This property is used to retrieve the to header of the message.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Description("This property includes the value of the To header of the last retrieved message.")]
    [DefaultValue("")]
    [Category("POP")]
    public string MessageTo {
      get {
        try {
          return this.obj.GetTo();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
    }

    /// <summary>
    /// The OAuth settings.
    /// </summary>
    /// <remarks>
    /// This property includes the OAuth settings.
    /// </remarks>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The OAuth settings.")]
    [ReadOnly(true)]
    [Category("POP")]
    public MailOAuthSettings OAuth {
      get {
        try {
          // A new wrapper is built on each read, and null is returned when the client holds no
          // OAuth state.
          OAuthTokens c = this.obj.GetOAuthState();
          return c != null ? new MailOAuthSettings(c) : null;
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
    }
    /// <summary>
    /// Never persisted by designers, since the property is read-only.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeOAuth() { return false; }

    /// <summary>
    /// This property indicates whether or not the component should overwrite files during transfer.
    /// </summary>
    /// <remarks>
    /// This property indicates whether or not the component should overwrite files during transfer. If False, the LocalFile and FileStream will not be overwritten but appended to.  This action can be useful in some cases for preview-like functionality where you want to look at one more more lines of the message before committing.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This property indicates whether or not the component should overwrite files during transfer.")]
    [DefaultValue(false)]
    [Category("POP")]
    public bool Overwrite {
      get {
        try {
          return this.obj.GetOverwrite();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
      set {
        try {
          this.obj.SetOverwrite(value);
        } catch(NativeException e) {
          throw new IPWorksException(e ,"POP");
        }
      }
    }

    /// <summary>
    /// This property includes the password for the mailbox user.
    /// </summary>
    /// <remarks>
    /// This property specifies the password for the selected mailbox.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This property includes the password for the mailbox user.")]
    [DefaultValue("")]
    [Category("POP")]
    public string Password
    {
      get {
        try {
          return this.obj.GetPassword();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
      set {
        try {
          this.obj.SetPassword(value);
        } catch(NativeException e) {
          throw new IPWorksException(e ,"POP");
        }
      }
    }

    /// <summary>
    /// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
    /// </summary>
    /// <remarks>
    /// This property allows the server certificate to be unconditionally accepted during the Secure Sockets Layer (SSL) exchange by supplying a matching certificate.
    /// 
    /// This should be considered a security risk, as it defeats the entire purpose of using certificates to verify identity. It should only be used when it is known that the server will be supplying the specified pre-approved certificate.
    /// 
    /// When this property is not set (which is the default), the component proceeds normally through the Secure Sockets Layer (SSL) exchange, firing the ServerSSLAuthentication  event with the certificate for verification.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    [Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Category("POP")]
    public Certificate SSLAcceptServerCert
    {
      get {
        try {
          Certificate2 c = this.obj.GetAcceptServerCert();
          return c != null ? new Certificate(c) : null;
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
      set {
        try {
          this.obj.SetAcceptServerCert((value != null ? value.Unwrap() : null));
        } catch(NativeException e) {
          throw new IPWorksException(e ,"POP");
        }
      }
    }
    /// <summary>
    /// Persisted only when a certificate is set. It reads the getter, so a native failure surfaces
    /// here too.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }

    /// <summary>
    /// The certificate to be used during Secure Sockets Layer (SSL) negotiation.
    /// </summary>
    /// <remarks>
    /// The certificate to be used during SSL negotiation.
    /// 
    /// If the SSLCert property is specified, the component attempts to locate the client certificate in the user certificate store.  If the certificate is used, it is used by the security layer in all communications with the remote host.
    /// 
    /// This property contains the public key of the client.  To enable operation, ensure that the private key is installed into your system's certificate store.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
    [Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Category("POP")]
    public Certificate SSLCert
    {
      get {
        try {
          Certificate2 c = this.obj.GetSslCert();
          return c != null ? new Certificate(c) : null;
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
      set {
        try {
          this.obj.SetSslCert((value != null ? value.Unwrap() : null));
        } catch(NativeException e) {
          throw new IPWorksException(e ,"POP");
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLCert() { return SSLCert != null; }

    /// <summary>
    /// This property indicates whether Transport Layer Security/Secure Sockets Layer (TLS/SSL) is enabled.
    /// </summary>
    /// <remarks>
    /// This property indicates whether security is in effect for this connection.
    /// 
    /// When SSLEnabled is True, it indicates that SSL or TLS is in effect for this connection, and that security is being provided transparently by the security layer. If False, SSL and TLS are not enabled.
    /// </remarks>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property indicates whether Transport Layer Security/Secure Sockets Layer (TLS/SSL) is enabled.")]
    [DefaultValue(false)]
    [Category("POP")]
    public bool SSLEnabled {
      get {
        try {
          return this.obj.GetSslEnabled();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
      set {
        try {
          this.obj.SetSslEnabled(value);
        } catch(NativeException e) {
          throw new IPWorksException(e ,"POP");
        }
      }
    }

    /// <summary>
    /// The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.
    /// </summary>
    /// <remarks>
    /// This property indicates the Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use. Select "Auto" to automatically select an implementation (not available in the Java edition, where this property must be set explicitly by the user). "System" is the default engine, and uses the security libraries provided by the Operating System. "Internal" provides an internal implementation that is provided by the framework. Third-party implementations such as BouncyCastle may be used as well.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
    [DefaultValue(POPSSLProviders.sslpAutomatic)]
    [Category("POP")]
    public POPSSLProviders SSLProvider
    {
      get {
        try {
          return (POPSSLProviders) this.obj.GetSslProviderIndex();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
      set {
        try {
          this.obj.SetSslProviderIndex( (int) value);
        } catch(NativeException e) {
          throw new IPWorksException(e ,"POP");
        }
      }
    }

    /// <summary>
    /// The server certificate for the last established connection.
    /// </summary>
    /// <remarks>
    /// This property includes the server certificate for the last established connection.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("The server certificate for the last established connection.")]
    [ReadOnly(true)]
    [Category("POP")]
    public Certificate SSLServerCert {
      get {
        try {
          Certificate2 c = this.obj.GetServerCert();
          return c != null ? new Certificate(c) : null;
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
    }
    /// <summary>
    /// Never persisted, since the value comes from the last connection.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLServerCert() { return false; }

    /// <summary>
    /// This property determines how the component starts the Secure Sockets Layer (SSL) negotiation.
    /// </summary>
    /// <remarks>
    /// This property determines whether the component starts security negotiation (Implicit), or uses the STARTTLS command prior to SSL negotiation.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This property determines how the component starts the Secure Sockets Layer (SSL) negotiation.")]
    [DefaultValue(POPSSLStartModes.sslNone)]
    [Category("POP")]
    public POPSSLStartModes SSLStartMode
    {
      get {
        try {
          return (POPSSLStartModes) this.obj.GetSslStartMode();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
      set {
        try {
          this.obj.SetSslStartMode( (int) value);
        } catch(NativeException e) {
          throw new IPWorksException(e ,"POP");
        }
      }
    }

    /// <summary>
    /// The timeout for the component.
    /// </summary>
    /// <remarks>
    /// This property includes a timeout for the component. The default value for the Timeout property is 60 seconds. The component will wait for the duration of the Timeout for an operation to complete. If the timeout expires and the operation has not yet completed, the component fires an error event.
    /// 
    /// If Timeout is set to 0 (zero), the component is set to non-blocking mode. This means that all operations will be executed immediately and will return an error if they cannot be executed at once. The Idle property may be checked to determine the status of the component (i.e. whether or not an operation is in progress). If Timeout is set to a positive value, all operations will wait until completion or until the specified amount of time passes.
    /// 
    /// While the component is waiting, events from the underlying control may fire. If Timeout is set to Infinite, the component will never time out, and all operations will block until completion.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("The timeout for the component.")]
    [DefaultValue(60)]
    [Category("POP")]
    public int Timeout
    {
      get {
        try {
          return this.obj.GetTimeout();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
      set {
        try {
          this.obj.SetTimeout(value);
        } catch(NativeException e) {
          throw new IPWorksException(e ,"POP");
        }
      }
    }

    /// <summary>
    /// This property includes the user identifier for the mailbox.
    /// </summary>
    /// <remarks>
    /// This property specifies the user ID of the mailbox being accessed.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This property includes the user identifier for the mailbox.")]
    [DefaultValue("")]
    [Category("POP")]
    public string User
    {
      get {
        try {
          return this.obj.GetUserName();
        }
        catch(NativeException e) {
          throw new IPWorksException(e, "POP");
        }
      }
      set {
        try {
          this.obj.SetUserName(value);
        } catch(NativeException e) {
          throw new IPWorksException(e ,"POP");
        }
      }
    }


    /// <summary>
    /// NodeID, BuildInfo, MajorVersion, LicenseInfo and the SetEditionAndPlat= prefix are answered
    /// before RTKCheck, so they work without a passed runtime key. Every other string goes through
    /// RTKCheck and then to the client. The exact keys compare with ==, which is case-sensitive,
    /// while the two prefixes below compare case-insensitively.
    /// </summary>
    public string Config(string configurationString) {
      if (configurationString == "NodeID") {
        return NodeIdProvider.GetNodeId();
      }
      if (configurationString == "BuildInfo") {
        return "26.0.9785";
      }
      if (configurationString == "MajorVersion") {
        return "26";
      }
      if (configurationString == "LicenseInfo") {
        return LicenseHelper.GetLicenseInfo(24, typeof(POP), rtk, "");
      }
      // Example: "SetEditionAndPlat=ABC" gives Substring(18) = "ABC", where 18 is the length of
      // the prefix. This key returns "" and is never passed on to obj.Config.
      if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.OrdinalIgnoreCase)) {
        LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
        return "";
      }
      // Surrounding spaces are trimmed for this test only, and '=' must appear after the first
      // character. The value after '=' is not read here. FIPS mode is enabled and the whole string
      // still falls through to obj.Config below.
      if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.OrdinalIgnoreCase) && configurationString.IndexOf('=') > 0) {
        LicenseHelper.EnableFipsMode(rtk);
      }

      RTKCheck();
      try {
        return obj.Config(configurationString);
      } catch(NativeException ex) {
        throw new IPWorksException(ex, "POP");
      }
    }

    #region Methods
    /// <summary>
    /// Every public method below runs RTKCheck before calling into the client, and converts
    /// NativeException into IPWorksException tagged "POP".
    /// </summary>
    public void Connect() {
      RTKCheck();
      try {
        this.obj.Login();
      }
      catch(NativeException e) {
        throw new IPWorksException(e, "POP");
      }
    }
    public void Delete() {
      RTKCheck();
      try {
        this.obj.DeleteMessage();
      }
      catch(NativeException e) {
        throw new IPWorksException(e, "POP");
      }
    }
    public void Disconnect() {
      RTKCheck();
      try {
        this.obj.Logout();
      }
      catch(NativeException e) {
        throw new IPWorksException(e, "POP");
      }
    }
    public void DoEvents() {
      RTKCheck();
      try {
        this.obj.DoEvents();
      }
      catch(NativeException e) {
        throw new IPWorksException(e, "POP");
      }
    }
    public void Interrupt() {
      RTKCheck();
      try {
        this.obj.Cancel();
      }
      catch(NativeException e) {
        throw new IPWorksException(e, "POP");
      }
    }
    public void ListMessageSizes() {
      RTKCheck();
      try {
        this.obj.ListMessages();
      }
      catch(NativeException e) {
        throw new IPWorksException(e, "POP");
      }
    }
    public void ListMessageUIDs() {
      RTKCheck();
      try {
        this.obj.ListUniqueIds();
      }
      catch(NativeException e) {
        throw new IPWorksException(e, "POP");
      }
    }
    public string LocalizeDate(string dateTime) {
      RTKCheck();
      try {
        return this.obj.Localize(dateTime);
      }
      catch(NativeException e) {
        throw new IPWorksException(e, "POP");
      }
    }
    public long QueryMessageSize() {
      RTKCheck();
      try {
        return this.obj.GetMessageSize();
      }
      catch(NativeException e) {
        throw new IPWorksException(e, "POP");
      }
    }
    public string QueryMessageUID() {
      RTKCheck();
      try {
        return this.obj.GetUniqueId();
      }
      catch(NativeException e) {
        throw new IPWorksException(e, "POP");
      }
    }
    public long QueryTotalSize() {
      RTKCheck();
      try {
        return this.obj.GetMailboxSize();
      }
      catch(NativeException e) {
        throw new IPWorksException(e, "POP");
      }
    }
    /// <summary>
    /// Reset maps to the client's Reset, while ResetState below maps to RollbackDeletes.
    /// </summary>
    public void Reset() {
      RTKCheck();
      try {
        this.obj.Reset();
      }
      catch(NativeException e) {
        throw new IPWorksException(e, "POP");
      }
    }
    public void ResetState() {
      RTKCheck();
      try {
        this.obj.RollbackDeletes();
      }
      catch(NativeException e) {
        throw new IPWorksException(e, "POP");
      }
    }
    public void Retrieve() {
      RTKCheck();
      try {
        this.obj.RetrieveMessage();
      }
      catch(NativeException e) {
        throw new IPWorksException(e, "POP");
      }
    }
    /// <summary>
    /// RetrieveHeaders maps to the client's RetrieveComplete.
    /// </summary>
    public void RetrieveHeaders() {
      RTKCheck();
      try {
        this.obj.RetrieveComplete();
      }
      catch(NativeException e) {
        throw new IPWorksException(e, "POP");
      }
    }
    public void SendCommand(string command) {
      RTKCheck();
      try {
        this.obj.SendCustomCommand(command);
      }
      catch(NativeException e) {
        throw new IPWorksException(e, "POP");
      }
    }
    /// <summary>
    /// The stream is wrapped by ByteStream.FromStream before being handed to
    /// ApplyConnectionSettings.
    /// </summary>
    public void SetMessageStream(System.IO.Stream messageStream) {
      RTKCheck();
      try {
        this.obj.ApplyConnectionSettings(ByteStream.FromStream(messageStream));
      }
      catch(NativeException e) {
        throw new IPWorksException(e, "POP");
      }
    }
    #endregion


    #region Event Firing Methods
    /// <summary>
    /// Fired to indicate changes in the connection state.
    /// </summary>
    /// <remarks>
    /// The POP class will fire the ConnectionStatus event to indicate changes in the state of the connection with.
    /// 
    /// ConnectionEvent is a string that describes the event taking place.  The element StatusCode is an integer.  0 (zero) represents no error.  Positive values are called "informational messages" and indicate that a particular event has taken place.  Negative values are called "error messages" and indicate that there was some kind of problem with the connection or the incoming data.
    /// 
    /// The full list of ConnectionEvent messages is:
    /// <ul>
    /// <li> host-resolved: Fires when the provided MailServer host name is resolved. The Description parameter includes the IP address.</li>
    /// <li> connected: Fires after connect is established with the POP mail server.</li>
    /// <li> authenticated: Fires after each successful authentication attempt.</li>
    /// <li> mailbox-status: Fires to indicate how many messages the mailbox contains.</li>
    /// <li> signing-off: Fires prior to a call to [[POP.Disconnect]].</li>
    /// <li> disconnected: Fires after the connection with the POP mail server is closed.</li>
    /// <li> connected-tls/connected-ssl: Fires after the appropriate TLS or SSL handshake successfully completes with the server.</li>
    /// <li> connected-ssl: Fires after SSL handshake successfully completes with the POP mail server.</li>
    /// </ul>
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
      // The args are built only when a handler is subscribed, and they carry the client's current
      // charset. A handler exception is caught, raised again through OnError and then stored with
      // SetEventError, so it never leaves this method. Every Fire method below except FireError
      // follows this shape.
      if (OnConnectionStatus != null) {
        POPConnectionStatusEventArgs e = new POPConnectionStatusEventArgs();
        e.Charset = this.obj.GetCharset();
        e._ConnectionEvent = connectionEvent;
        e._StatusCode = statusCode;
        e._Description = description;
        try {
                  // When invoker is set and is not the current context, the handler runs through
                  // InvokeEvent. Otherwise it runs on the calling thread.
                  if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnConnectionStatus, e);
        }
        else {
          OnConnectionStatus(this, e);
        }
        }
        catch (Exception ex) {
          NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
          ReportEventError(ce);
          this.obj.SetEventError(ce);
        }
      }
    }

    /// <summary>
    /// This event is fired when the message completes transferring.
    /// </summary>
    /// <remarks>
    /// This event is fired when the transfer of a message has completed.
    /// 
    /// For each StartTransfer event there will be exactly one EndTransfer event.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer(int direction) {
      if (OnEndTransfer != null) {
        POPEndTransferEventArgs e = new POPEndTransferEventArgs();
        e.Charset = this.obj.GetCharset();
        e._Direction = direction;
        try {
                  if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnEndTransfer, e);
        }
        else {
          OnEndTransfer(this, e);
        }
        }
        catch (Exception ex) {
          NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
          ReportEventError(ce);
          this.obj.SetEventError(ce);
        }
      }
    }

    /// <summary>
    /// Fired when information is available about errors during data delivery.
    /// </summary>
    /// <remarks>
    /// The POP class fires the Error event when exceptional conditions occur.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      // Unlike the other Fire methods, there is no ReportEventError call here. ReportEventError
      // raises OnError, so calling it would re-enter the OnError handler that has just thrown. The
      // failure is only stored on the client.
      if (OnError != null) {
        POPErrorEventArgs e = new POPErrorEventArgs();
        e.Charset = this.obj.GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
                  if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnError, e);
        }
        else {
          OnError(this, e);
        }
        }
        catch (Exception ex) {
          NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          this.obj.SetEventError(ce);
        }
      }
    }

    /// <summary>
    /// This event is fired for every message header being retrieved.
    /// </summary>
    /// <remarks>
    /// This event is fired as each message header is retrieved while the message is being transferred.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireHeader(string field, string value) {
      if (OnHeader != null) {
        POPHeaderEventArgs e = new POPHeaderEventArgs();
        e.Charset = this.obj.GetCharset();
        e._Field = field;
        e._Value = value;
        try {
                  if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnHeader, e);
        }
        else {
          OnHeader(this, e);
        }
        }
        catch (Exception ex) {
          NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
          ReportEventError(ce);
          this.obj.SetEventError(ce);
        }
      }
    }

    /// <summary>
    /// Fires before launching a browser with the authorization URL.
    /// </summary>
    /// <remarks>
    /// This event is fired if additional authorization is needed before issuing any requests.
    /// 
    /// The {@link POP#getOAuth getOAuth} property specifies the URL to redirect the user to iff a redirectURL is not specified.
    /// 
    /// If the redirectURL was specified, then the URL must be the same as the redirectURL.
    /// 
    /// @see POP#getOAuth
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireLaunchBrowser(string[] URL, string[] command) {
      if (OnLaunchBrowser != null) {
        POPLaunchBrowserEventArgs e = new POPLaunchBrowserEventArgs();
        e.Charset = this.obj.GetCharset();
        // URL and command are one-element in/out arrays; element 0 must exist on entry.
        e._URL = URL[0];
        e._Command = command[0];
        try {
                  if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnLaunchBrowser, e);
        }
        else {
          OnLaunchBrowser(this, e);
        }
        }
        catch (Exception ex) {
          NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the LaunchBrowser event handler: " + ex.Message);
          ReportEventError(ce);
          this.obj.SetEventError(ce);
        }
        // These are copied back after the catch, so edits the handler made before throwing still
        // reach the caller.
        URL[0] = e._URL;
        command[0] = e._Command;
      }
    }

    /// <summary>
    /// Fired once for each log message.
    /// </summary>
    /// <remarks>
    /// This event provides information, warning, and diagnostic messages depending on the value of the Log.Level property. The LoggingLevels enumeration specifies what logging levels are available.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireLog(int logLevel, string message, string logType) {
      if (OnLog != null) {
        POPLogEventArgs e = new POPLogEventArgs();
        e.Charset = this.obj.GetCharset();
        e._LogLevel = logLevel;
        e._Message = message;
        e._LogType = logType;
        try {
                  if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnLog, e);
        }
        else {
          OnLog(this, e);
        }
        }
        catch (Exception ex) {
          NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
          ReportEventError(ce);
          this.obj.SetEventError(ce);
        }
      }
    }

    /// <summary>
    /// This event is fired for every message listed by ListMessageSizes  and/or ListMessageUIDs .
    /// </summary>
    /// <remarks>
    /// This event is fired once per message in the mailbox when using the ListMessageSizes or  ListMessageUIDs  methods.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireMessageList(int messageNumber, string messageUID, int messageSize) {
      if (OnMessageList != null) {
        POPMessageListEventArgs e = new POPMessageListEventArgs();
        e.Charset = this.obj.GetCharset();
        e._MessageNumber = messageNumber;
        e._MessageUID = messageUID;
        e._MessageSize = messageSize;
        try {
                  if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnMessageList, e);
        }
        else {
          OnMessageList(this, e);
        }
        }
        catch (Exception ex) {
          NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the MessageList event handler: " + ex.Message);
          ReportEventError(ce);
          this.obj.SetEventError(ce);
        }
      }
    }

    /// <summary>
    /// This event traces the commands sent to the mail server, and the respective replies.
    /// </summary>
    /// <remarks>
    /// The POP class fires this event to trace the commands being transferred to the POP server, as well as the replies coming back from the server.
    /// 
    /// Event information is provided through the direction parameter. A value of 0 (protocol outgoing) indicates that the message specifies a command being sent to the server.  A value of 1 (protocol incoming) reports a reply from the server.  A "control message", originating from within the class (such as connection messages, etc.), is signaled by a direction value of 2.
    /// 
    /// The message parameter is a string representing the line of information as it is being transferred across the communications channel.  It can be easily matched against the POP4 protocol specification.  Bytes that could not be represented faithfully in the string (such as NULLs, line feeds and carriage returns) are represented as "C", where C is the actual character.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePITrail(int direction, string message) {
      if (OnPITrail != null) {
        POPPITrailEventArgs e = new POPPITrailEventArgs();
        e.Charset = this.obj.GetCharset();
        e._Direction = direction;
        e._Message = message;
        try {
                  if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnPITrail, e);
        }
        else {
          OnPITrail(this, e);
        }
        }
        catch (Exception ex) {
          NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the PITrail event handler: " + ex.Message);
          ReportEventError(ce);
          this.obj.SetEventError(ce);
        }
      }
    }

    /// <summary>
    /// Fired after the server presents its certificate to the client.
    /// </summary>
    /// <remarks>
    /// This event is fired after the server presents its certificate to the client.
    /// 
    /// The CertEncoded parameter (byte array) holds the complete certificate in PEM or base64-encoded DER format, which can optionally be parsed using the [[Certificate]] class. The CertSubject and CertIssuer parameters hold the fully-qualified subject (DN) and issuer (CN) of the certificate, respectively.
    /// 
    /// The client may examine this certificate and decide whether to accept it or to shut down the connection. If the CertStatus parameter indicates a problem, the Accept parameter should be set to false; the connection may then be terminated by throwing an exception.
    /// 
    /// Depending on security policy, the client may decide to continue in some cases where certain certificate validation failures are reported by CertStatus. For example, certificates often include the hostname of the server to which they apply.  When this hostname does not match the server, CertStatus will report a value of 48 (bad cert name).  However, the client may still wish to continue in these cases, such as if it is connecting by IP address or to a local hostname.
    /// 
    /// The server certificates must satisfy the requirements of the chosen SSLProvider. For example, when using the internal provider, the server key should at minimum be 512 bit and the certificate must be signed by a certificate authority that the internal provider recognizes.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if (OnSSLServerAuthentication != null) {
        POPSSLServerAuthenticationEventArgs e = new POPSSLServerAuthenticationEventArgs();
        e.Charset = this.obj.GetCharset();
        e._CertEncodedB = certEncoded;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
        // accept[0] carries the current decision in and the handler's decision out. With no
        // subscriber it is left as passed.
        e._Accept = accept[0];
        try {
                  if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnSSLServerAuthentication, e);
        }
        else {
          OnSSLServerAuthentication(this, e);
        }
        }
        catch (Exception ex) {
          NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
          ReportEventError(ce);
          this.obj.SetEventError(ce);
        }
        // Copied back even if the handler threw, after the error has been reported.
        accept[0] = e._Accept;
      }
    }

    /// <summary>
    /// Fired when secure connection progress messages are available.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(string message) {
      if (OnSSLStatus != null) {
        POPSSLStatusEventArgs e = new POPSSLStatusEventArgs();
        e.Charset = this.obj.GetCharset();
        e._Message = message;
        try {
                  if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnSSLStatus, e);
        }
        else {
          OnSSLStatus(this, e);
        }
        }
        catch (Exception ex) {
          NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
          ReportEventError(ce);
          this.obj.SetEventError(ce);
        }
      }
    }

    /// <summary>
    /// This event is fired when the message starts transferring.
    /// </summary>
    /// <remarks>
    /// This event is fired when the transfer of a message has started.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer(int direction) {
      if (OnStartTransfer != null) {
        POPStartTransferEventArgs e = new POPStartTransferEventArgs();
        e.Charset = this.obj.GetCharset();
        e._Direction = direction;
        try {
                  if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnStartTransfer, e);
        }
        else {
          OnStartTransfer(this, e);
        }
        }
        catch (Exception ex) {
          NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
          ReportEventError(ce);
          this.obj.SetEventError(ce);
        }
      }
    }

    /// <summary>
    /// This event is fired when the message is transferred from MailServer .
    /// </summary>
    /// <remarks>
    /// This event will be fired repeatedly during a message transfer as an incoming message is being retrieved.
    /// 
    /// The client may examine each part of the incoming message and slow down the transfer by checking the PercentDone and BytesTransferred parameters, or cancel the transfer entirely by setting the Cancel parameter to true.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool EOL) {
      if (OnTransfer != null) {
        POPTransferEventArgs e = new POPTransferEventArgs();
        e.Charset = this.obj.GetCharset();
        e._Direction = direction;
        e._BytesTransferred = bytesTransferred;
        e._PercentDone = percentDone;
        e._TextB = text;
        e._EOL = EOL;
        try {
                  if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnTransfer, e);
        }
        else {
          OnTransfer(this, e);
        }
        }
        catch (Exception ex) {
          NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
          ReportEventError(ce);
          this.obj.SetEventError(ce);
        }
      }
    }

    /// <summary>
    /// Raises OnError directly, without the invoker check and without setting Charset on the args.
    /// </summary>
    private void ReportEventError(NativeException ce) {
      if (OnError != null) {
        POPErrorEventArgs e = new POPErrorEventArgs();
        e._ErrorCode = ce.GetCode();
        e._Description = ce.GetDescription();
        OnError(this, e);
      }
    }

    /// <summary>
    /// Posts the handler to invoker and blocks until it has run, re-checking the flag in 10 ms
    /// steps. The lock on syncObj is held for the whole wait.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      bool finished;
      System.Exception handlerError = null;
      lock (syncObj) {
        finished = false;
        invoker.Post(new SendOrPostCallback(state => {
          try {
            onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
          }
          catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
          finally {
            // The finally sets the flag even when the handler throws. Without it the wait loop
            // below would never end.
            finished = true;
          }
        }), null);
        while (!finished) {
          ThreadWaiter.Wait(syncObj, 10);
        }
        if (handlerError != null) throw handlerError;
      }
    }

    #endregion
    // Delegate declarations.

    public delegate void OnConnectionStatusHandler(object sender, POPConnectionStatusEventArgs e);

    public delegate void OnEndTransferHandler(object sender, POPEndTransferEventArgs e);

    public delegate void OnErrorHandler(object sender, POPErrorEventArgs e);

    public delegate void OnHeaderHandler(object sender, POPHeaderEventArgs e);

    public delegate void OnLaunchBrowserHandler(object sender, POPLaunchBrowserEventArgs e);

    public delegate void OnLogHandler(object sender, POPLogEventArgs e);

    public delegate void OnMessageListHandler(object sender, POPMessageListEventArgs e);

    public delegate void OnPITrailHandler(object sender, POPPITrailEventArgs e);

    public delegate void OnSSLServerAuthenticationHandler(object sender, POPSSLServerAuthenticationEventArgs e);

    public delegate void OnSSLStatusHandler(object sender, POPSSLStatusEventArgs e);

    public delegate void OnStartTransferHandler(object sender, POPStartTransferEventArgs e);

    public delegate void OnTransferHandler(object sender, POPTransferEventArgs e);
  }
}
