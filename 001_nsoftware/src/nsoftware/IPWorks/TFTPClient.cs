using System.ComponentModel;
using System.ComponentModel.Design;
using System.Text;
using System.Threading;
using System.Xml.Serialization;

namespace nsoftware.IPWorks {
  using Asn1Support;
  using CertificateTools;
  using System;
  using System.Security;
  using System.IO;
  using System.Linq;
  
  
  
  /// <summary>The TFTPClient component exchanges files with a TFTP server (RFC 1350 specification).</summary>
  [DefaultEvent("OnTransfer")]
  [LicenseProvider(typeof(TFTPClientExtraValues))]
  public class TFTPClient
: System.ComponentModel.Component, IFileTransferEvents {
    
    /// <summary>This event is fired when a file finishes downloading or uploading.</summary>
    public delegate void OnEndTransferHandler (
		object sender, TFTPClientEndTransferEventArgs e);
    
    /// <summary>Fired when information is available about errors during data delivery.</summary>
    public delegate void OnErrorHandler (
		object sender, TFTPClientErrorEventArgs e);
    
    /// <summary>This event fires when a file starts downloading or uploading.</summary>
    public delegate void OnStartTransferHandler (
		object sender, TFTPClientStartTransferEventArgs e);
    
    /// <summary>This event is fired during the file download or upload.</summary>
    public delegate void OnTransferHandler (
		object sender, TFTPClientTransferEventArgs e);

    /// <summary>This event is fired when a file finishes downloading or uploading.</summary>
    [Description("This event is fired when a file finishes downloading or uploading.")]
    public event OnEndTransferHandler OnEndTransfer;
    /// <summary>Fired when information is available about errors during data delivery.</summary>
    [Description("Fired when information is available about errors during data delivery.")]
    public event OnErrorHandler OnError;
    /// <summary>This event fires when a file starts downloading or uploading.</summary>
    [Description("This event fires when a file starts downloading or uploading.")]
    public event OnStartTransferHandler OnStartTransfer;
    /// <summary>This event is fired during the file download or upload.</summary>
    [Description("This event is fired during the file download or upload.")]
    public event OnTransferHandler OnTransfer;
    
    private TftpClient obj;
    
    private object syncObj;
    
    /// <summary>Runtime key set explicitly via the RuntimeLicense property.</summary>
    private string rtk;
    
    /// <summary>Whether license precheck for runtime key has been done.</summary>
    private bool rtk_pass;
    
    private License lob;
    
    /// <summary>Gets or sets an object that can be used to synchronize access to this (entire) component.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      get {
        return obj.GetSyncRoot();
      }
      set {
        obj.SetSyncRoot(value);
      }
    }
    
    #region ExportedMethods
    
    /// <summary>Creates a new instance of TFTPClient.</summary>
    public TFTPClient() : this((IContainer) null) {
    }
    
    /// <summary>Creates a new instance of TFTPClient with the given runtime license.</summary>
    public TFTPClient(string rtk) : this((IContainer) null, rtk) {
    }
    
    /// <summary>Creates a new instance of TFTPClient.</summary>
    public TFTPClient(IContainer container) : this(container, null) {
    }
    
    /// <summary>Creates a new instance of TFTPClient with the given runtime license.</summary>
    public TFTPClient(IContainer container, string rtk) {
      if (container != null)
        container.Add(this);
      try {
        this.syncObj = new object();
        this.obj = new TftpClient(this, this.syncObj);
        this.obj.SetProductName("IPWorks");
        this.obj.SetBuildNumber("9785");
        this.obj.SetLocalFileName("");
        this.obj.SetRetryCount(3);
        this.obj.SetRemoteFileName("");
        this.obj.SetTimeoutSeconds(5);
        this.obj.ConnectTo("");
        this.obj.SetTimeout(60);
      }
      catch (NativeException) {
      }
      if ((rtk != null)) {
        this.rtk = rtk;
        this.RTKCheck();
        return;
      }
    
    #region Web Sync Code
      if (TFTPClient.GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
 
        lock (typeof(LicenseManager))
        {
          LicenseContext licenseContext = LicenseManager.CurrentContext;
          try
          {
            LicenseManager.CurrentContext = new RuntimeLicenseContext ();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(TFTPClient), this);
            return;
          }
          catch(Exception)
          {
            return;
          }
          finally
          {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = licenseContext;
          }
        }
      }
    #endregion

      lob = LicenseManager.Validate(typeof(TFTPClient), this);
    }
    
    /// <summary>A string that identifies the respective component.</summary>
    [Editor("nsoftware.IPWorks.AboutTFTPClientTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [ParenthesizePropertyName(true)]
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("IPWorks 2026 - www.nsoftware.com")]
    public string About {
      get {
        return "IPWorks 2026 [Build 9785]";
      }
      set {}
    }
    
    /// <summary>Runtime license key (derived automatically from the development license).</summary>
    [DefaultValue("")]
    [Category("TFTPClient")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      get {
        if ((this.rtk != null && this.rtk.Length > 0))
          return this.rtk;
        try {
          int status = 0;
          this.rtk = LicenseHelper.GetRuntimeKey(46, typeof(TFTPClient), ref status);
        }
        catch (Exception) {
        }
        return (this.rtk != null ? this.rtk : "");
      }
      set {
        if (value != null && value.Length > 0) this.rtk = value;
        if (value == "-") this.rtk = null;
      }
    }

    private void RTKCheck() {
      if (!this.rtk_pass) {
        LicenseHelper.CheckRuntimeKey(46, typeof(TFTPClient), this.rtk);
        this.rtk_pass = true;
      }
    }
    
    /// <summary>Interrupts the current operation.</summary>
    public void Interrupt() {
      RTKCheck();
      try {
        obj.Interrupt();
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "TFTPClient");
      }
    }
    
    /// <summary>The current status of the component.</summary>
    [Category("TFTPClient")]
    [Description("The current status of the component.")]
    [DefaultValue(true)]
    [ReadOnly(true)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Idle {
      get {
        try {
          return obj.IsIdle();
        }
        catch (NativeException ex) {
          throw new IPWorksException(ex, "TFTPClient");
        }
      }
    }
    
    /// <summary>This property includes a file on the local host to transfer the data to or from.</summary>
    [Category("TFTPClient")]
    [Description("This property includes a file on the local host to transfer the data to or from.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string LocalFile {
      get {
        try {
          return obj.GetLocalFileName();
        }
        catch (NativeException ex) {
          throw new IPWorksException(ex, "TFTPClient");
        }
      }
      set {
        try {
          obj.SetLocalFileName(value);
        }
        catch (NativeException ex) {
          throw new IPWorksException(ex, "TFTPClient");
        }
      }
    }
    
    /// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
    [Category("TFTPClient")]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string LocalHost {
      get {
        try {
          return obj.GetLocalHost();
        }
        catch (NativeException ex) {
          throw new IPWorksException(ex, "TFTPClient");
        }
      }
      set {
        try {
          obj.SetLocalHost(value);
        }
        catch (NativeException ex) {
          throw new IPWorksException(ex, "TFTPClient");
        }
      }
    }
    
    /// <summary>This property specifies the number of times to retry sending a failed packet before disconnecting.</summary>
    [Category("TFTPClient")]
    [Description("This property specifies the number of times to retry sending a failed packet before disconnecting.")]
    [DefaultValue(3)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int MaxRetransmits {
      get {
        try {
          return obj.GetRetryCount();
        }
        catch (NativeException ex) {
          throw new IPWorksException(ex, "TFTPClient");
        }
      }
      set {
        try {
          obj.SetRetryCount(value);
        }
        catch (NativeException ex) {
          throw new IPWorksException(ex, "TFTPClient");
        }
      }
    }
    
    /// <summary>The timeout for the component.</summary>
    /// <remarks>
    /// This property governs all of the component's IO calls (read/write), broadly speaking. Reading,  and writing the component's sockets are IO calls it governs. Typically
    /// it governs any call that could result in a blocking operation.
    /// 
    /// A call to a method will not timeout until all IO has been completed. As an example, if you are sending
    /// data to a client and the client stops receiving data, you cannot expect the TCP/IP stack to immediately throw an error
    /// indicating the client is not responding. Instead, the data will build up in the local buffer of the stack and it will
    /// notify the component that the buffer is full, thus causing the component to block any further sending operations it
    /// performs. At this point, if the component does not receive the ability to send more data for an extended period of
    /// time, it will eventually timeout and throw an error.
    /// 
    /// Another situation where a timeout may occur is during the connect phase if a remote host does not acknowledge your request
    /// to open a connection. You can also raise the limit on the timeout if you wish (since it defaults to 60 seconds) or in
    /// fact set it to an infinite time.
    /// </remarks>
    [Category("TFTPClient")]
    [Description("The timeout for the component.")]
    [DefaultValue(60)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int Timeout {
      get {
        try {
          return obj.GetTimeout();
        }
        catch (NativeException ex) {
          throw new IPWorksException(ex, "TFTPClient");
        }
      }
      set {
        try {
          obj.SetTimeout(value);
        }
        catch (NativeException ex) {
          throw new IPWorksException(ex, "TFTPClient");
        }
      }
    }
    
    /// <summary>This property includes the file on the remote host.</summary>
    [Category("TFTPClient")]
    [Description("This property includes the file on the remote host.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string RemoteFile {
      get {
        try {
          return obj.GetRemoteFileName();
        }
        catch (NativeException ex) {
          throw new IPWorksException(ex, "TFTPClient");
        }
      }
      set {
        try {
          obj.SetRemoteFileName(value);
        }
        catch (NativeException ex) {
          throw new IPWorksException(ex, "TFTPClient");
        }
      }
    }
    
    /// <summary>This property includes the maximum time in seconds to wait for a reply packet from the server before retransmitting the last packet.</summary>
    [Category("TFTPClient")]
    [Description("This property includes the maximum time in seconds to wait for a reply packet from the server before retransmitting the last packet.")]
    [DefaultValue(5)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int RetransmitTimeout {
      get {
        try {
          return obj.GetTimeoutSeconds();
        }
        catch (NativeException ex) {
          throw new IPWorksException(ex, "TFTPClient");
        }
      }
      set {
        try {
          obj.SetTimeoutSeconds(value);
        }
        catch (NativeException ex) {
          throw new IPWorksException(ex, "TFTPClient");
        }
      }
    }
    
    /// <summary>This property specifies the User Datagram Protocol (UDP) port where the remote TFTP server is listening.</summary>
    [Category("TFTPClient")]
    [Description("This property specifies the User Datagram Protocol (UDP) port where the remote TFTP server is listening.")]
    [DefaultValue(69)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int TFTPPort {
      get {
        try {
          return obj.GetPort();
        }
        catch (NativeException ex) {
          throw new IPWorksException(ex, "TFTPClient");
        }
      }
      set {
        try {
          obj.SetPort(value);
        }
        catch (NativeException ex) {
          throw new IPWorksException(ex, "TFTPClient");
        }
      }
    }
    
    /// <summary>This property includes the address of the TFTP server to exchange files with.</summary>
    [Category("TFTPClient")]
    [Description("This property includes the address of the TFTP server to exchange files with.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string TFTPServer {
      get {
        try {
          return obj.GetHost();
        }
        catch (NativeException ex) {
          throw new IPWorksException(ex, "TFTPClient");
        }
      }
      set {
        try {
          obj.ConnectTo(value);
        }
        catch (NativeException ex) {
          throw new IPWorksException(ex, "TFTPClient");
        }
      }
    }
    
    /// <summary>Sets or retrieves a configuration setting.</summary>
    /// <remarks>
    /// Using this method, you can set or retrieve the value of a configuration setting. See the list of configuration settings valid for this component.
    /// </remarks>
    public string Config(string configurationString) {
      if (configurationString == "NodeID") return NodeIdProvider.GetNodeId();
      if (configurationString == "BuildInfo") return "26.0.9785";
      if (configurationString == "MajorVersion") return "26";
      if (configurationString == "LicenseInfo") return LicenseHelper.GetLicenseInfo(46, typeof(TFTPClient), this.rtk, "");
      if (configurationString.StartsWith("SetEditionAndPlat=", System.StringComparison.InvariantCulture)) {
        LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
        return "";
      }
      if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", System.StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) LicenseHelper.EnableFipsMode(this.rtk);
      RTKCheck();
      try {
        return obj.Config(configurationString);
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "TFTPClient");
      }
    }
    
    /// <summary>Processes events from the internal message queue.</summary>
    public void DoEvents() {
      RTKCheck();
      try {
        obj.DoEvents();
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "TFTPClient");
      }
    }
    

    /// <summary>GetFile downloads a file from the remote host or throws an exception if an error is encountered.</summary>
    /// <remarks>
    /// If there are any outstanding requests, an exception will be thrown.
    /// This method will complete when either the transfer finishes or an error occurs. 
    /// Use Interrupt to cancel the transfer without an exception being thrown. 
    /// The OnStartTransfer and OnEndTransfer events will fire when this method starts and finishes respectively. 
    /// </remarks>
    public void GetFile() {
      RTKCheck();
      try {
        obj.Download();
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "TFTPClient");
      }
    }

    /// <summary>PutFile transfers a local file to the remote host, throws an exception if an error occurs.</summary>
    /// <remarks>
    /// If there are any outstanding requests that have not completed, an exception will be thrown.
    /// This method will complete when either the transfer finishes or an error occurs. 
    /// Use Interrupt to cancel the transfer without an exception being thrown. 
    /// The OnStartTransfer and OnEndTransfer events will fire when this method starts and finishes respectively. 
    /// </remarks>
    public void PutFile() {
      RTKCheck();
      try {
        obj.Upload();
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "TFTPClient");
      }
    }
    
    /// <summary>Reset is a method that returns the object to its initial state.</summary>
    public void Reset() {
      RTKCheck();
      try {
        obj.ResetState();
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "TFTPClient");
      }
    }
    
    /// <summary>Sets the download stream. The stream must have a public accessor.</summary>
    public void SetDownloadStream(System.IO.Stream downloadStream) {
      RTKCheck();
      try {
        obj.SetOutputStream(ByteStream.FromStream(downloadStream));
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "TFTPClient");
      }
    }
    

    /// <summary>Sets the upload stream. The stream must have a public accessor.</summary>
    public void SetUploadStream(System.IO.Stream uploadStream) {
      RTKCheck();
      try {
        obj.SetInputStream(ByteStream.FromStream(uploadStream));
      }
      catch (NativeException ex) {
        throw new IPWorksException(ex, "TFTPClient");
      }
    }

    #endregion

    #region Runtime Licensing
    void MyDispose() {
      if (this.lob != null) {
        this.lob.Dispose();
        this.lob = null;
      }
      if (this.obj != null) obj.Dispose();
    }
    
    
    protected override void Dispose(bool disposing) {
    # if !ipworks_platform_maui
      try {
    # endif
        this.MyDispose();
    # if !ipworks_platform_maui
      }
      finally {
        base.Dispose(disposing);
      }
    # endif
    }
    #endregion
    private void ReportEventError(NativeException ce)
    {
      if (this.OnError != null)
      {
        TFTPClientErrorEventArgs e = new TFTPClientErrorEventArgs();
        e._ErrorCode = ce.GetCode();
        e._Description = ce.GetDescription();
        this.OnError(this, e);
      }
    }
    
    # region Events

    /// <summary>This event is fired when a file finishes downloading or uploading.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer(int direction) {
      if (this.OnEndTransfer != null) {
        TFTPClientEndTransferEventArgs e = new TFTPClientEndTransferEventArgs();
        e.Charset = obj.GetCharset();
        e._Direction = direction;
        try {
          if(this.invoker != null && this.invoker != SynchronizationContext.Current)
            this.InvokeEvent(this.OnEndTransfer, e);
          else
            this.OnEndTransfer(this, e);
        }
        catch(System.Exception ex) {
          NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " +ex.Message);
          this.ReportEventError(ce);
          obj.RaiseError(ce);
        }
      }  
    }

    /// <summary>Fired when information is available about errors during data delivery.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (this.OnError != null) {
        TFTPClientErrorEventArgs e = new TFTPClientErrorEventArgs();
        e.Charset = obj.GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if(this.invoker != null && this.invoker != SynchronizationContext.Current)
            this.InvokeEvent(this.OnError, e);
          else
            this.OnError(this, e);
        }
        catch(System.Exception ex) {
          NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Error event handler: " +ex.Message);
          obj.RaiseError(ce);
        }
      }  
    }

    /// <summary>This event fires when a file starts downloading or uploading.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer(int direction) {
      if (this.OnStartTransfer != null) {
        TFTPClientStartTransferEventArgs e = new TFTPClientStartTransferEventArgs();
        e.Charset = obj.GetCharset();
        e._Direction = direction;
        try {
          if(this.invoker != null && this.invoker != SynchronizationContext.Current)
            this.InvokeEvent(this.OnStartTransfer, e);
          else
            this.OnStartTransfer(this, e);
        }
        catch(System.Exception ex) {
          NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " +ex.Message);
          this.ReportEventError(ce);
          obj.RaiseError(ce);
        }
      }  
    }

    /// <summary>This event is fired during the file download or upload.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
      if (this.OnTransfer != null) {
        TFTPClientTransferEventArgs e = new TFTPClientTransferEventArgs();
        e.Charset = obj.GetCharset();
        e._Direction = direction;
        e._BytesTransferred = bytesTransferred;
        e._PercentDone = percentDone;
        e._TextB = text;
        try {
          if(this.invoker != null && this.invoker != SynchronizationContext.Current)
            this.InvokeEvent(this.OnTransfer, e);
          else
            this.OnTransfer(this, e);
        }
        catch(System.Exception ex) {
          NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Transfer event handler: " +ex.Message);
          this.ReportEventError(ce);
          obj.RaiseError(ce);
        }
      }  
    }
    #endregion
    #region Web Sync Code
    
    private static readonly object licenseManagerLock = new object();
    static object httpCtx = null;
    
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }
    
    private static object GetHttpContextBase() {
      return null;
    }
    #endregion
    
    private SynchronizationContext invoker;

    /// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
    [DefaultValue(null)]
    [Browsable(true)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public SynchronizationContext InvokeThrough 
    {
      get { throw new IPWorksException("InvokeThrough is not supported in net6.0",null, "TFTPClient"); }
      set { throw new IPWorksException("InvokeThrough is not supported in net6.0",null, "TFTPClient"); }
    }

    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs)
    {
      lock (this.syncObj)
      {
        var finished = false;
        System.Exception handlerError = null;
        this.invoker.Post(delegate(object state)
        {
          try
          {
            onEventDelegate.DynamicInvoke(this, onEventArgs);
          }
          catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
          finally
          {
            finished = true;
          }
       }, null);
        while (!finished)
          ThreadWaiter.Wait(this.syncObj, 10);
        if (handlerError != null) throw handlerError;
      }
    }

  }
  
}
namespace nsoftware.IPWorks {
	using System;
	using System.ComponentModel;
	using CertificateTools;

	internal class TFTPClientExtraValues : LicenseProvider {
		
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			ComponentLicense license;
			license = null;
			if ((context == null)) {
				return null;
			}
			if ((context.UsageMode == LicenseUsageMode.Runtime)) {
				string savedKey;
				savedKey = null;
				try {
					savedKey = context.GetSavedLicenseKey(type, null);
				}
				catch (System.Exception) {
				}
				if ((savedKey != null)) {
					license = new ComponentLicense(System.Text.Encoding.Default.GetBytes((savedKey + "\0")));
					((TFTPClient)(instance)).RuntimeLicense = savedKey;
				}
				if ((license != null)) {
					return license;
				}
			}
			if ((license == null)) {
				string runtimeKey;
				runtimeKey = null;
				int status;
				status = 0;
				try {
					runtimeKey = LicenseHelper.GetRuntimeKey(46, type, ref status);
				}
				catch (System.Exception) {
				}
				if ((runtimeKey != null)) {
					context.SetSavedLicenseKey(type, runtimeKey);
				}
			}
			return new ComponentLicense(null);
		}
	}
}
