using System;
using System.ComponentModel;
using System.Runtime;
using System.Threading;
using System.Threading.Tasks;

namespace nsoftware.@async.IPWorks {

  using Common;
  using TlsHandshake;

	/// <summary>
	///		The IPMonitor component captures and analyzes IP packets over your network.
	/// </summary>
	/// <remarks>
	///		<para><b>Overview</b></para>
	///		<para>The <b>IPMonitor</b> component monitors your internet connection and lets you view all the IP packets being received by the LocalHost.</para>
	///		<para>The IP addresses defined on this host can be listed using the <b>ListIPAddresses</b> method. Previously captured packets can be read from a file using the <b>ParsePcapFile</b> method.</para>
	/// </remarks>
	[DefaultEvent("OnIPPacket")]
#pragma warning disable 1591
	[LicenseProviderAttribute(typeof(IPMonitorExtraValues))]
#pragma warning restore 1591

	public class IPMonitor : System.ComponentModel.Component, CaptureEventSink {

		private static readonly object licenseManagerLock = new object();

		private static Object httpCtx = null;

		private static Object GetHttpContext() {
		  try {
		    return httpCtx ?? GetHttpContextBase();
		  }
		  catch {
		    return null;
		  }
		}

		private static Object GetHttpContextBase() {

		  return null;
		}


    private void CheckCancelException (Exception e)
    {
      while (e != null) {
        if (e is System.Threading.Tasks.TaskCanceledException) {
          throw e;
        }
        e = e.InnerException;
      }
    }

	  /// <summary>
		///		The DNS or IP address of this host.
		/// </summary>
		/// <remarks>You should set it to a specific IP address to ensure the packets are captured
    /// from the correct interface. All IP addresses on this host can be retrieved using the <b>ListIPAddresses</b> method.</remarks>
		[Category("IPMonitor")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost {
			get {
			  try {
			    return obj.GetLocalHost();
			  }
			  catch (MailException __ex) {
			    throw new IPWorksException(__ex, "IPMonitor");
			  }
			}
			set {
			  try {
			    obj.SetLocalHost(value);
			  }
			  catch (MailException __ex) {
			   throw new IPWorksException(__ex, "IPMonitor");
			  }
			}
		}

		/// <summary>
		///		This indicates whether the component is currently active.
		/// </summary>
		/// <remarks>
		///		This property indicates whether the component has been activated using the <b>Activate</b> method.
		/// </remarks>
		[Category("IPMonitor")]
		[Description("This property indicates whether the component is active.")]
		[DefaultValue(false)]
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Active {
			get {
			  try {
			    return obj.IsActive();
			  }
			  catch (MailException __ex) {
			    throw new IPWorksException(__ex, "IPMonitor");
			  }
			}
		}

		/// <summary>
		///		This indicates whether the data acceptance state is currently enabled.
		/// </summary>
		/// <remarks>
		///		This property indicates whether the component has been enabled to accept incoming data. By default, 
		///		AcceptData is set to true.
		/// </remarks>
		[Category("IPMonitor")]
		[Description("This property indicates whether data reception is currently enabled.")]
		[DefaultValue(true)]
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool AcceptData {
			get {
			  try {
			    return obj.IsReceiving();
			  }
			  catch (MailException __ex) {
			    throw new IPWorksException(__ex, "IPMonitor");
			  }
			}
		}

		/// <summary>
		///		The packet as a text string.
		/// </summary>
		/// <remarks>
		///		This property contains the contents of the current packet.
		/// </remarks>
		[Description("This property includes the contents of the current packet.")]
		[Category("IPMonitor")]
		[DefaultValue("")]
		[Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string IPPacket {
			get {
			  try {
			    return TextCodec.DecodeText(obj.GetPacketData(), obj.GetCharset());
			  }
			  catch (MailException __ex) {
			    throw new IPWorksException(__ex, "IPMonitor");
			  }
			}
		}

		/// <summary>
		///		The packet as a byte array.
		/// </summary>
		/// <remarks>
		///		This property contains the contents of the current packet.
		/// </remarks>
		[Category("IPMonitor")]
		[Description("This property includes the contents of the current packet.")]
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public byte[] IPPacketB {
			get {
			  try {
			    return obj.GetPacketData();
			  }
			  catch (MailException __ex) {
			    throw new IPWorksException(__ex, "IPMonitor");
			  }
			}
		}

		private PacketSniffer obj;
    private EventCallRunner syncObj;
    private bool disposed = false;

    private string rtk;
    private bool rtk_pass;

    private readonly AsyncReentrantLock objLock = new AsyncReentrantLock();

		private System.ComponentModel.License lob;

		/// <summary>
    ///   Creates an instance of IPMonitor.
		/// </summary>
		public IPMonitor() : this(null, null) { }
    /// <summary>
    ///   Creates an instance of IPMonitor.
    /// </summary>
    public IPMonitor(string rtk) : this(null, rtk) { }

    /// <summary>
		///		Creates a new instance of IPMonitor.
		///	</summary>
    /// <param name='container'> An IContainer that represents the container for the component.</param>
		public IPMonitor(System.ComponentModel.IContainer container)  : this(container, null) { }
    ///<summary>
    ///  Creates a new instance of IPMonitor.
    ///</summary>
    /// <param name='container'> An IContainer that represents the container for the component.</param>
    /// <param name='rtk'> The runtime license key.</param>
    public IPMonitor(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) {
				container.Add(this);
			}
			try {
			  syncObj = new EventCallRunner(objLock);
			  obj = new PacketSniffer(this, syncObj);
        syncObj.Context = obj;
			  obj.SetProductName("IPWorks");
        obj.SetBuildNumber("9785");
			}
			catch (MailException) {
			}
      if (LicenseChecker.HasGlobalLicense()) {
        rtk_pass = true;
      } else {
        if (rtk != null) {
          this.rtk = rtk;
          RTKCheck();
        } else {
     			if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
            lock (typeof(System.ComponentModel.LicenseManager)) {
            	var ctx = System.ComponentModel.LicenseManager.CurrentContext;
            	try {
              	System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
                System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                System.ComponentModel.LicenseManager.Validate(typeof(IPMonitor), this);
              }
              catch (Exception) {
                return;
              } finally {
              	System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
              	System.ComponentModel.LicenseManager.CurrentContext = ctx;
              }
            }
   			  } else {
        	  lob = System.ComponentModel.LicenseManager.Validate(typeof(IPMonitor), this);
          }
        }
      }
    }

    /// <summary>
		///		Package name and version - WARNING: Do not edit this property. The value is used in licensing at design-time.
		/// </summary>
		[Editor("nsoftware.async.IPWorks.AboutIPMonitorTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks 2026 - www.component-vendor.example")]
		public string About {
			get { return "IPWorks 2026 [Build 9785]"; }
			set {}
		}

    ///<summary>Runtime license key (derived automatically from the development license).</summary>
    [Category("IPMonitor")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [DefaultValue("")]
    public string RuntimeLicense {
      get { 
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int lrstate = 0;
          rtk = LicenseHelper.GetRuntimeKey(60, typeof(IPMonitor), ref lrstate);
        } catch (Exception){}
        return rtk != null ? rtk : "";
      }
      set { 
        if (value != null && value.Length > 0) rtk = value;
        if (value == "-") rtk = null;
      }
    }

    private void RTKCheck() {
      if (!rtk_pass) {
        LicenseHelper.ValidateRuntimeKey(60, typeof(IPMonitor), rtk);
        rtk_pass = true;
      }
    }

    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null)
      {
        obj.Dispose();
      }
    }

    /// <summary>
    ///    Cleans up unmanaged resources associated with this instance of IPMonitor.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        this.MyDispose();
        if (!this.disposed) {
          this.disposed = true;
        }
      } finally {
        base.Dispose(disposing);
      }
    }

    /// <summary>
		///		Information about errors during data delivery. 
		/// </summary>
		/// <remarks>
		///		<para>The event is an information-only event and returns information about errors that occur during the reception of data. The parameters <i>ErrorCode</i> and <i>Description</i> describe the error.</para>
		///		<para>The <i>ErrorCode</i> parameter is the error code and <i>Description</i> is the error message.</para>
		/// </remarks>
		[Description("Fired when information is available about errors during data delivery.")]
		public event AsyncEventHandler<IPMonitorErrorEventArgs> OnError;
    /// <summary><para>Fires when an error occurs during delivery.</para></summary>
    /// <remarks><para>The FireError event raises the OnError event with the given error code and description.</para></remarks>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public async Task FireError(int errorCode, String description, CancellationToken cancellationToken) {
      if ((OnError != null)) {
        IPMonitorErrorEventArgs __e = new IPMonitorErrorEventArgs(cancellationToken){ Charset = obj.GetCharset(), _ErrorCode = errorCode, _Description = description};
        objLock.IncrementActive();
        try {
        foreach (AsyncEventHandler<IPMonitorErrorEventArgs> __d in OnError.GetInvocationList()) {
          __e.CancellationToken.ThrowIfCancellationRequested();
          await InvokeHandler(() => __d(this, __e));
        }
        } catch (Exception e) {
          MailException _ce = new MailException(e, -1, "An unhandled error occurred in the Error event handler: " + e.Message);
          obj.ReportError(_ce);
        } finally {
          objLock.DecrementActive();
        }
      }
    }

    /// <summary>
		///		Fired for each valid IP address on this host. 
		/// </summary>
		/// <remarks>
		///		<para>The event is fired for each IP address when the ListIPAddresses method is called.</para>
		///		<para>An event is fired for each IP address that the machine has defined. The <i>IpAddress</i> parameter is that IP address as a string.</para>
		/// </remarks>
		[Description("This event is fired for each valid IP address on this host.")]
		public event AsyncEventHandler<IPMonitorIPAddressEventArgs> OnIPAddress;
    /// <summary><para>This event is fired for each valid IP address on this host.</para></summary>
    /// <remarks><para>Each IPAddress event is fired once for every IP address that <B>ListIPAddresses</B> returns.</para></remarks>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public async Task FireIPAddress(String ipAddress, CancellationToken cancellationToken) {
      if ((OnIPAddress != null)) {
        IPMonitorIPAddressEventArgs __e = new IPMonitorIPAddressEventArgs(cancellationToken){ Charset = obj.GetCharset(), _IpAddress = ipAddress};
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<IPMonitorIPAddressEventArgs> __d in OnIPAddress.GetInvocationList()) {
            __e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => __d(this, __e));
          }
        } catch (Exception e) {
          MailException _ce = new MailException(e, -1, "An unhandled error occurred in the IPAddress event handler: " + e.Message);
          await ReportEventError(_ce, cancellationToken);
          obj.ReportError(_ce);
        } finally {
          objLock.DecrementActive();
        }
      }
    }

    /// <summary>
		///		Fired when the packet is delivered. 
		/// </summary>
		/// <remarks>
		///		<para>The event is fired for each individual IP packet returned by the source.</para>
		///		<para>One event is fired for each IP packet received. The parameters returns the information about the IP packet.</para>
		///		<para>The parameters are as follows: <i>SourceAddress</i> is the IP address of the originator of the packet; <i>SourcePort</i> is the source port; <i>DestinationAddress</i> is the IP address of the destination of the packet; <i>DestinationPort</i> is the destination port; <i>IPVersion</i> is the version of IP; <i>TOS</i> is the value of the ToS field of the IP header (where applicable); <i>Id</i> is the ID of the IP packet; <i>Flags</i> is the value of the Flags field from the IP header; <i>Offset</i> is the value of the Fragment Offset field from the IP header; <i>TTL</i> is the value of the TTL field of the IP header; <i>Checksum</i> is the value of the Checksum field of the IP header; <i>IPProtocol</i> is the value of the Protocol field in the IP header (where applicable); <i>Payload</i> is the payload of the IP packet; and <i>Timestamp</i> is the timestamp of when the packet was captured.</para>
		/// </remarks>
		[Description("This event is fired whenever a packet is received.")]
		public event AsyncEventHandler<IPMonitorIPPacketEventArgs> OnIPPacket;
    /// <summary>
    /// The FireIPPacket event is fired when an IP packet is received on the network.
    /// </summary>
    /// <remarks>
    /// The FireIPPacket event is fired when the component receives an IP packet.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public async Task FireIPPacket(String sourceAddress, int sourcePort, String destinationAddress, int destinationPort, int IPVersion, int TOS, int id, int flags, int offset, int TTL, int checksum, int IPProtocol, Byte[] payload, long timestamp, CancellationToken cancellationToken) {
      if ((OnIPPacket != null)) {
        IPMonitorIPPacketEventArgs __e = new IPMonitorIPPacketEventArgs(cancellationToken){ Charset = obj.GetCharset(), _SourceAddress = sourceAddress, _SourcePort = sourcePort, _DestinationAddress = destinationAddress, _DestinationPort = destinationPort, _IPVersion = IPVersion, _TOS = TOS, _Id = id, _Flags = flags, _Offset = offset, _TTL = TTL, _Checksum = checksum, _IPProtocol = IPProtocol, _PayloadB = payload, _Timestamp = timestamp};
        objLock.IncrementActive();
        try {
          foreach (AsyncEventHandler<IPMonitorIPPacketEventArgs> __d in OnIPPacket.GetInvocationList()) {
            __e.CancellationToken.ThrowIfCancellationRequested();
            await InvokeHandler(() => __d(this, __e));
          }
        } catch (Exception e) {
          MailException _ce = new MailException(e, -1, "An unhandled error occurred in the IPPacket event handler: " + e.Message);
          await ReportEventError(_ce, cancellationToken);
          obj.ReportError(_ce);
        } finally {
          objLock.DecrementActive();
        }
      }
    }

    async Task ReportEventError (MailException _ce, CancellationToken cancellationToken)
    {
      if (OnError != null) {
        IPMonitorErrorEventArgs args = new IPMonitorErrorEventArgs (cancellationToken);
        args._ErrorCode = _ce.GetErrorCode ();
        args._Description = _ce.GetErrorMessage ();
        try {
          foreach (AsyncEventHandler<IPMonitorErrorEventArgs> d in OnError.GetInvocationList ()) {
            await InvokeHandler (() => d (this, args));
          }
        } catch (Exception) {
        }
      }
    }



    /// <summary>
    /// If set to a valid synchronization context, all event calls are synchronized through it.
    ///
    /// </summary>
    /// <remarks>
    /// Indicates whether all events should be synchronized through this context. If set,
    /// event calls will be dispatched through the synchronization context before being dispatched to the
    /// associated event delegate. If set to null, no synchronization will occur. 
    /// </remarks>
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [DefaultValue(null)]
    [Browsable(true)]
    public SynchronizationContext InvokeThrough { get { return invoker; } set { invoker = value; } }
    SynchronizationContext invoker;

    async Task InvokeHandler (Func<Task> invoke) //private
    {
      SynchronizationContext ctx = invoker;
      if (ctx != null && ctx != SynchronizationContext.Current) {
        var posted = new System.Threading.Tasks.TaskCompletionSource<Task> (System.Threading.Tasks.TaskCreationOptions.RunContinuationsAsynchronously);
        ctx.Post ((object state) => {
            try {
              posted.TrySetResult(invoke());
            } catch (Exception e) {
              posted.TrySetException(e);
            }
          },
          null);
        await await posted.Task;
      } else {
        await invoke();
      }
    }

    /// <summary>
		///		Gets or sets an object used to synchronize access to this component.
		/// </summary>
		/// <remarks>
		///		<para>SyncRoot is used to synchronize access to this component, primarily by background threads.</para>
		///		<para>When multiple clients are using this component SyncRoot can be used to ensure member calls are not interlaced. It is the developers responsibility to synchronize on SyncRoot before making certain member calls. If interlacing is not a problem to your application then SyncRoot is not necessary.</para>
		/// </remarks>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Object SyncRoot {
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}

		/// <summary>
		///		Activates IPMonitor.
		/// </summary>
		/// <remarks>
		///		Activate causes the component to initialize activity.
		/// </remarks>
		public Task Activate() {
      return Activate(CancellationToken.None);
    }

    public async Task Activate(CancellationToken cancellationToken) {
      if (disposed) throw new ObjectDisposedException("IPMonitor");
			PacketSniffer localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("IPMonitor");
      RTKCheck();
      Boolean entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.ActivateAsync();
      } catch (MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "IPMonitor");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None); //set the cancellationToken to None, because we don't interrupt libary cleanup 
        objLock.ReleaseCurrentKey(entered);
      }
		}

    /// <summary>
		///		Assigns a configuration setting for IPMonitor. Returns the current value of the setting if no new value is specified.
		/// </summary>
		/// <remarks>
		///		<para>The Config method is a generic method used to set configuration settings for the IPMonitor component. It can also be used to return current values of these settings.</para>
		///		<para>The setting is specified by the "ConfigurationString" parameter. If setting a value, the "ConfigurationString" parameter should be equal to the string representing the setting. If retrieving the value of a setting, the "ConfigurationString" should be equal to the string representing the setting, followed by an equal sign ('=').</para>
		/// </remarks>
		public Task<String> Config(String configurationString) {
      return Config(configurationString, CancellationToken.None);
    }

    public async Task<String> Config(String configurationString, CancellationToken cancellationToken) {
      if (disposed) throw new ObjectDisposedException("IPMonitor");
			PacketSniffer localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("IPMonitor");
      if (configurationString == "NodeID") return NodeIdProvider.GetNodeId();
      if (configurationString == "BuildInfo") return "26.0.9785";
      if (configurationString == "MajorVersion") return "26";
      if (configurationString == ("LicenseInfo")) return LicenseHelper.GetLicenseInfo(60, typeof(IPMonitor), rtk, "");
      if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.OrdinalIgnoreCase) && configurationString.IndexOf('=') > 0) LicenseHelper.EnableFips(rtk);

      RTKCheck();
      Boolean entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        return await localObj.ConfigAsync(configurationString);
      } catch (MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "IPMonitor");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None); //set the cancellationToken to None, because we don't interrupt libary cleanup 
        objLock.ReleaseCurrentKey(entered);
      }
		}

		/// <summary>
		///		Deactivates IPMonitor.
		/// </summary>
		/// <remarks>
		///		Deactivate causes the component to halt all current activity.
		/// </remarks>
		public Task Deactivate() {
      return Deactivate(CancellationToken.None);
    }

    public async Task Deactivate(CancellationToken cancellationToken) {
      if (disposed) throw new ObjectDisposedException("IPMonitor");
			PacketSniffer localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("IPMonitor");
      RTKCheck();
      Boolean entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.DeactivateAsync();
      } catch (MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "IPMonitor");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None); //set the cancellationToken to None, because we don't interrupt libary cleanup 
        objLock.ReleaseCurrentKey(entered);
      }
		}

		/// <summary>
		///		This method processes events in the events queue.
		/// </summary>
		/// <remarks>
		///		<para>DoEvents causes the component to process events in the EventQueue. When you call DoEvents, any events that have occurred are processed as though those events is now firing.</para>
		///	</remarks>
		public Task DoEvents() {
      return DoEvents(CancellationToken.None);
    }

    public async Task DoEvents(CancellationToken cancellationToken) {
      if (disposed) throw new ObjectDisposedException("IPMonitor");
			PacketSniffer localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("IPMonitor");
      RTKCheck();
      Boolean entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.StopAsync();
      } catch (MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "IPMonitor");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None); //set the cancellationToken to None, because we don't interrupt libary cleanup 
        objLock.ReleaseCurrentKey(entered);
      }
		}

		/// <summary>
		///		This method is used to list IP Addresses.
		/// </summary>
		/// <remarks>
		///		<para>ListIPAddresses is used to list the IP addresses defined on this host. It fires the IPAddress event for each identified IP Address</para>
		///		<para>This method lists all the IP addresses defined on this host. It fires the IPAddress event for each identified IP Address.</para>
		/// </remarks>
		public Task ListIPAddresses() {
      return ListIPAddresses(CancellationToken.None);
    }

    public async Task ListIPAddresses(CancellationToken cancellationToken) {
      if (disposed) throw new ObjectDisposedException("IPMonitor");
			PacketSniffer localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("IPMonitor");
      RTKCheck();
      Boolean entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.ResolveAddressesAsync();
      } catch (MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "IPMonitor");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None); //set the cancellationToken to None, because we don't interrupt libary cleanup 
        objLock.ReleaseCurrentKey(entered);
      }
		}

    /// <summary>
		///		Reads a packet capture file and parses its contents.
		/// </summary>
		/// <remarks>
		///		<para>ParsePcapFile is used to read a packet file and parse its contents.</para>
		///		<para>This method reads a previously captured packet file from its location specified by <i>FileName</i>, and parses it. For each packet contained in the file an <b>IPPacket</b> event is fired.</para>
		/// </remarks>
		public Task ParsePcapFile(String fileName) {
      return ParsePcapFile(fileName, CancellationToken.None);
    }

    public async Task ParsePcapFile(String fileName, CancellationToken cancellationToken) {
      if (disposed) throw new ObjectDisposedException("IPMonitor");
			PacketSniffer localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("IPMonitor");
      RTKCheck();
      Boolean entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.ReadPcapFileAsync(fileName);
      } catch (MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "IPMonitor");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None); //set the cancellationToken to None, because we don't interrupt libary cleanup 
        objLock.ReleaseCurrentKey(entered);
      }
		}

		/// <summary>
		///		This method disables data acceptance.
		/// </summary>
		/// <remarks>
		///		The effect of this method is to set the value of the AcceptData property to false.
		/// </remarks>
		public Task PauseData() {
      return PauseData(CancellationToken.None);
    }

    public async Task PauseData(CancellationToken cancellationToken) {
      if (disposed) throw new ObjectDisposedException("IPMonitor");
			PacketSniffer localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("IPMonitor");
      RTKCheck();
      Boolean entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.StopReceivingAsync();
      } catch (MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "IPMonitor");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None); //set the cancellationToken to None, because we don't interrupt libary cleanup 
        objLock.ReleaseCurrentKey(entered);
      }
		}

    /// <summary>
		///		Start listening for packets.
		/// </summary>
		/// <remarks>
		///		This method starts listening for packets. 
    /// </remarks>
		public Task ProcessData() {
      return ProcessData(CancellationToken.None);
    }

    public async Task ProcessData(CancellationToken cancellationToken) {
      if (disposed) throw new ObjectDisposedException("IPMonitor");
			PacketSniffer localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("IPMonitor");
      RTKCheck();
      Boolean entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.StartReceivingAsync();
      } catch (MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "IPMonitor");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None); //set the cancellationToken to None, because we don't interrupt libary cleanup 
        objLock.ReleaseCurrentKey(entered);
      }
		}

		/// <summary>
		///		Resets the IPMonitor component settings. 
		/// </summary>
		/// <remarks>
		///		Reset will reset the IPMonitor component to its original settings.
		/// </remarks>
		public Task Reset() {
      return Reset(CancellationToken.None);
    }

    public async Task Reset(CancellationToken cancellationToken) {
      if (disposed) throw new ObjectDisposedException("IPMonitor");
			PacketSniffer localObj = obj;
      if (localObj == null) throw new ObjectDisposedException("IPMonitor");
      RTKCheck();
      Boolean entered = await objLock.WaitForLockAsync(cancellationToken);
      if (entered) objLock.AcquireKey();
      try {
        if (entered) localObj.SetCancellationToken(cancellationToken);
        await localObj.PrepareAsync();
      } catch (MailException e) {
        CheckCancelException(e);
        throw new IPWorksException(e, "IPMonitor");
      } finally {
        if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None); //set the cancellationToken to None, because we don't interrupt libary cleanup 
        objLock.ReleaseCurrentKey(entered);
      }
		}

    /// <summary>
    ///   A delegate used with IPMonitor's asynchronous event handlers.
    /// </summary>
    /// <param name='sender'> The sender.</param>
    /// <param name='e'> Event data.</param>
    public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);

  }

#pragma warning disable 1591
	internal class IPMonitorExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
			ProductLicense license = null;
			if (context == null) return null;
			if(context.UsageMode == LicenseUsageMode.Runtime){
				String key = null;
			
        try{
          key = context.GetSavedLicenseKey(type, null);
        } catch(Exception){}
				if(key != null){
				  license = new ProductLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
				  ((@async.IPWorks.IPMonitor)instance).RuntimeLicense = key;
				}
				if(license != null) return license;
			}
			if(license == null){
        String lic = null;
        int lrstate = 0;
        try{
        lic = LicenseHelper.GetRuntimeKey(60, type, ref lrstate);
      } catch(Exception) {}
      if(lic != null) context.SetSavedLicenseKey(type, lic);
			}
			return new ProductLicense(null);
		}
	}
#pragma warning restore 1591
}
