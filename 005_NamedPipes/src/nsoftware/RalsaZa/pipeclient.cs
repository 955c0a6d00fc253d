/*
 * PipeClient is a designer-friendly component that hands all named-pipe work to one inner
 * PipeClient2 object, built in the constructor with this instance and a shared lock object. Its
 * properties and methods forward to that object and rethrow any ServiceException as
 * RalsaZaException tagged "PipeClient". The Fire methods raise the public events; an exception
 * thrown by a handler is turned into a ServiceException and passed both to Error subscribers and
 * to the inner object's RaiseError. Licensing is settled when the object is built, either from a
 * supplied runtime key or through LicenseManager and the PipeClientExtraValues provider, and most
 * public methods call RTKCheck before doing any work.
 */
namespace nsoftware.RalsaZa {
   using System;
   using System.Text;
   using System.ComponentModel;

   using System.Threading;
   using System.Runtime.InteropServices.ComTypes;

   using nsoftware.RalsaZa;
   using AeadCipher;
   using Transport.Streams;

   /// <include file='PipeClient.xml' path='docs/doc[@for="PipeClient"]/*' />
   [System.ComponentModel.DefaultEvent("OnReadyToSend")]
   [System.ComponentModel.LicenseProviderAttribute(typeof(PipeClientExtraValues))]
   public class PipeClient : System.ComponentModel.Component, IErrorNotifier {
	  /// <summary>
	  /// The inner object that holds the pipe state; every property and method below reads or
	  /// changes that state through it. It stays null only if the PipeClient2 constructor throws a
	  /// ServiceException, which the constructor swallows.
	  /// </summary>
	  private PipeClient2 obj = null;
      /// <summary>
      /// The lock object handed to the inner object; InvokeEvent also holds it and waits on it
      /// while a marshalled handler runs.
      /// </summary>
      private object syncObj;
      /// <summary>
      /// The runtime key, set by the constructor, by the RuntimeLicense setter or lazily by the
      /// RuntimeLicense getter; the value "-" resets it to null.
      /// </summary>
      private string rtk;
      /// <summary>
      /// Becomes true after the first RTKCheck that does not throw, so
      /// LicenseHelper.CheckRuntimeKey runs at most once per instance; a throwing check leaves it
      /// false, and the next call checks again.
      /// </summary>
      private bool rtk_pass;
      /// <summary>
      /// The license returned by LicenseManager.Validate on the design-time path; MyDispose
      /// disposes it.
      /// </summary>
      private License lob;
      /// <summary>
      /// A shared key passed to LicenseManager.LockContext and UnlockContext while the runtime
      /// license context is temporarily swapped.
      /// </summary>
      private static readonly Object licenseManagerLock = new Object();
      /// <summary>
      /// When non-null and not the current thread's context, each Fire method delivers its event
      /// through InvokeEvent; otherwise handlers run inline on the calling thread.
      /// </summary>
      private System.Threading.SynchronizationContext invoker;

      private static object httpCtx = null;
      /// <summary>
      /// Returns the cached httpCtx, or GetHttpContextBase when that is null; any exception yields
      /// null, so the constructor simply takes its non-HTTP licensing branch.
      /// </summary>
      static object GetHttpContext() {
        try { 
          return httpCtx == null ? GetHttpContextBase() : httpCtx; 
        }  catch (Exception) { 
          return null; 
        }
      }

      /// <summary>
      /// Returns null unconditionally, so while httpCtx is null GetHttpContext also returns null.
      /// </summary>
      static object GetHttpContextBase() {
        return null;
      }

      /// <summary>
		/// PipeClient Constructors.
		/// <summary>

	  public PipeClient() : this(null, null) {}
      /// <summary>
      /// Each shorter constructor passes null for the container, the key, or both, into the full
      /// constructor.
      /// </summary>
      public PipeClient(string rtk) : this(null, rtk) {}
	  public PipeClient(System.ComponentModel.IContainer container) : this(container, null) {}
      /// <summary>
      /// Registers with the container first, then builds the inner object with its defaults, then
      /// licenses. A non-null key is checked at once and skips LicenseManager, and an exception
      /// from that check leaves the constructor.
      /// </summary>
      public PipeClient(System.ComponentModel.IContainer container, string rtk) {
		if (container != null)
        	container.Add(this);

		try {
		    syncObj = new Object();
			obj = new PipeClient2(this, syncObj);
		    obj.SetProductName("RalsaZa");

		    obj.SetBuildNumber("9716");
		    
		    // An empty terminator, which is the default that the EOL property reports as "".
		    obj.SetTerminator(new byte[0]);
		    // An empty pipe name, matching the PipeName DefaultValue of "".
		    obj.SetPipeName("");
			// The Timeout property reads and writes this same timeout, so 60 here is the
			// default Timeout.
			obj.SetTimeout(60);
		}  catch (ServiceException) {}
        // With an explicit key the LicenseManager path is not used, so lob stays null.
        if (rtk != null) {
          this.rtk = rtk;
          RTKCheck();
          return;
        }

        // Taken only when a context object exists at runtime: under a lock on
        // typeof(LicenseManager), a RuntimeLicenseContext is installed for the validation, any
        // failure is ignored, and the earlier context is put back in finally. The result is not
        // kept in lob.
        if (PipeClient.GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
          lock(typeof(LicenseManager)) { 
             LicenseContext prevCtx = System.ComponentModel.LicenseManager.CurrentContext; 
             try { 
                System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
                System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);  
                System.ComponentModel.LicenseManager.Validate(typeof(PipeClient), this);
             } catch (Exception) { 
             } finally { 
                System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                System.ComponentModel.LicenseManager.CurrentContext = prevCtx;
             }
          }
        } else {
          // At design time, or with no context object, Validate's result is kept in lob, and a
          // failed validation throws from the constructor.
          lob = System.ComponentModel.LicenseManager.Validate(typeof(PipeClient), this);
        }
      }

	  /// <summary>
        /// Information about the component. Click to visit the product web page.
		///
		/// <summary>
      [Editor("nsoftware.RalsaZa.AboutPipeClientTypeEditor, nsoftware.RalsaZa.Design, Version=24.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
      [ParenthesizePropertyName(true)]
      [Description("Information about the component. Click to visit the product web page.")]
      [DefaultValue("RalsaZa 2024 - www.nsoftware.com")]
      public string About {
         // A fixed string; the setter ignores its value, so a serialized About has no effect.
         get { return "RalsaZa 2024 [Build 9716]"; }
		 set { }
      }

	  /// <summary>
		/// Runtime license key (derived automatically from the development license).
		/// <summary>
		[Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      [DefaultValue("")]
      [Category("PipeClient")]
      [Description("Runtime license key (derived automatically from the development license).")]
      public string RuntimeLicense {
        // Returns a stored non-empty key as is; otherwise asks LicenseHelper for a key, ignores
        // its error code f and any exception, caches the result in rtk, and returns "" rather than
        // null.
        get {
          if (rtk != null && rtk.Length > 0) {
             return rtk;
          }
          try {
             int f = 0;
             rtk = LicenseHelper.GetRuntimeKey(11, typeof(PipeClient), ref f);
          } catch(Exception) {
          }
          return rtk == null ? "" : rtk;
        } set {
            // A null or empty value leaves the key unchanged. "-" first passes this test and is
            // stored, then the next test clears rtk to null, so the getter derives a new key on
            // its next read.
            if (value != null && value.Length > 0) {
                rtk = value;
                
            }

            if (value == "-") {
                rtk = null;
            }
        }
      }

      /// <summary>
      /// The gate called before most operations; only the first call that does not throw does any
      /// work.
      /// </summary>
      private void RTKCheck() {
        if (!rtk_pass) {
          LicenseHelper.CheckRuntimeKey(11, typeof(PipeClient), rtk);
          rtk_pass = true;
        }
      }
      /// <summary>
      /// Disposes lob and clears it, then disposes the inner object; obj itself is not reset to
      /// null.
      /// </summary>
      private void MyDispose() {
        
        if (lob != null) { 
          lob.Dispose();
          lob = null;
        }
		if (obj != null) { 
			obj.Dispose();
		}
      }

      /// <summary>
      /// The finally ensures Component.Dispose runs even when disposing the license or the inner
      /// object throws.
      /// </summary>
      protected override void Dispose(bool disposing) {
        try { MyDispose(); } finally { base.Dispose(disposing); }
      }

      public delegate void OnConnectedHandler(object sender, PipeClientConnectedEventArgs e);
      /// <summary>
      /// Each event keeps its handlers in a private delegate field, combined and removed by hand in
      /// the add and remove accessors.
      /// </summary>
      OnConnectedHandler onConnectedDelegate;
      /// <summary>
        /// Fired immediately after a connection completes.
		/// <summary>
      [Description("Fired immediately after a connection completes.")]
      public event OnConnectedHandler OnConnected {
        add { onConnectedDelegate = (OnConnectedHandler) System.Delegate.Combine(onConnectedDelegate, value); }
        remove { onConnectedDelegate = (OnConnectedHandler) System.Delegate.Remove(onConnectedDelegate, value); }
      }

	  /// <include file='PipeClient.xml' path='docs/event/eventsub[@name="FireConnected"]/*' />
      [EditorBrowsable(EditorBrowsableState.Never)]
      public void FireConnected() {
         if (onConnectedDelegate != null) {
            PipeClientConnectedEventArgs e = new PipeClientConnectedEventArgs();
            e.Charset = obj.GetCharset();
            try {
            // Marshals to invoker only when one is set and differs from the current context; in
            // all other cases handlers run on this thread.
            if (invoker!=null & invoker!=System.Threading.SynchronizationContext.Current) {
              InvokeEvent(onConnectedDelegate, e);
            }
            else {
              onConnectedDelegate(this, e);
            }
            }catch (Exception exc) {ServiceException err = new ServiceException(exc, -1, "An unhandled error occurred in the Connected event handler: " + exc.Message); ReportEventError(err); obj.RaiseError(err);}
         }
      }

      public delegate void OnDataInHandler(object sender, PipeClientDataInEventArgs e);
      OnDataInHandler onDataInDelegate;
      /// <summary>
        /// This event is fired when data (complete lines) come in.
		/// <summary>
      [Description("This event is fired when data (complete lines) come in.")]
      public event OnDataInHandler OnDataIn {
        add { onDataInDelegate = (OnDataInHandler) System.Delegate.Combine(onDataInDelegate, value); }
        remove { onDataInDelegate = (OnDataInHandler) System.Delegate.Remove(onDataInDelegate, value); }
      }

	  /// <include file='PipeClient.xml' path='docs/event/eventsub[@name="FireDataIn"]/*' />
      [EditorBrowsable(EditorBrowsableState.Never)]
      public void FireDataIn(byte[] text, bool EOL) {
         if (onDataInDelegate != null) {
            PipeClientDataInEventArgs e = new PipeClientDataInEventArgs();
            e.Charset = obj.GetCharset();
            e._TextB = text;
            e._EOL = EOL;
            try {
            // The same marshalling choice as in FireConnected; a handler exception is reported to
            // Error subscribers and then to the inner object.
            if (invoker!=null & invoker!=System.Threading.SynchronizationContext.Current) {
              InvokeEvent(onDataInDelegate, e);
            }
            else {
              onDataInDelegate(this, e);
            }
            }catch (Exception exc) {ServiceException err = new ServiceException(exc, -1, "An unhandled error occurred in the DataIn event handler: " + exc.Message); ReportEventError(err); obj.RaiseError(err);}
         }
      }

      public delegate void OnDisconnectedHandler(object sender, PipeClientDisconnectedEventArgs e);
      OnDisconnectedHandler onDisconnectedDelegate;
      /// <summary>
        /// Fired when a connection is closed.
		/// <summary>
      [Description("Fired when a connection is closed.")]
      public event OnDisconnectedHandler OnDisconnected {
        add { onDisconnectedDelegate = (OnDisconnectedHandler) System.Delegate.Combine(onDisconnectedDelegate, value); }
        remove { onDisconnectedDelegate = (OnDisconnectedHandler) System.Delegate.Remove(onDisconnectedDelegate, value); }
      }

	  /// <include file='PipeClient.xml' path='docs/event/eventsub[@name="FireDisconnected"]/*' />
      [EditorBrowsable(EditorBrowsableState.Never)]
      public void FireDisconnected() {
         if (onDisconnectedDelegate != null) {
            PipeClientDisconnectedEventArgs e = new PipeClientDisconnectedEventArgs();
            e.Charset = obj.GetCharset();
            try {
            if (invoker!=null & invoker!=System.Threading.SynchronizationContext.Current) {
              InvokeEvent(onDisconnectedDelegate, e);
            }
            else {
              onDisconnectedDelegate(this, e);
            }
            }catch (Exception exc) {ServiceException err = new ServiceException(exc, -1, "An unhandled error occurred in the Disconnected event handler: " + exc.Message); ReportEventError(err); obj.RaiseError(err);}
         }
      }

      public delegate void OnErrorHandler(object sender, PipeClientErrorEventArgs e);
      OnErrorHandler onErrorDelegate;
      /// <summary>
        /// Fired when information is available about errors during data delivery.
		/// <summary>
      [Description("Fired when information is available about errors during data delivery.")]
      public event OnErrorHandler OnError {
        add { onErrorDelegate = (OnErrorHandler) System.Delegate.Combine(onErrorDelegate, value); }
        remove { onErrorDelegate = (OnErrorHandler) System.Delegate.Remove(onErrorDelegate, value); }
      }

	  /// <include file='PipeClient.xml' path='docs/event/eventsub[@name="FireError"]/*' />
      [EditorBrowsable(EditorBrowsableState.Never)]
      public void FireError(int errorCode, string description) {
         if (onErrorDelegate != null) {
            PipeClientErrorEventArgs e = new PipeClientErrorEventArgs();
            e.Charset = obj.GetCharset();
            e._ErrorCode = errorCode;
            e._Description = description;
            try {
            if (invoker!=null & invoker!=System.Threading.SynchronizationContext.Current) {
              InvokeEvent(onErrorDelegate, e);
            }
            else {
              onErrorDelegate(this, e);
            }
            }catch (Exception exc) {ServiceException err = new ServiceException(exc, -1, "An unhandled error occurred in the Error event handler: " + exc.Message); obj.RaiseError(err);}
         }
      }

      public delegate void OnReadyToSendHandler(object sender, PipeClientReadyToSendEventArgs e);
      OnReadyToSendHandler onReadyToSendDelegate;
      /// <summary>
        /// Fired when the component is ready to send data.
		/// <summary>
      [Description("Fired when the component is ready to send data.")]
      public event OnReadyToSendHandler OnReadyToSend {
        add { onReadyToSendDelegate = (OnReadyToSendHandler) System.Delegate.Combine(onReadyToSendDelegate, value); }
        remove { onReadyToSendDelegate = (OnReadyToSendHandler) System.Delegate.Remove(onReadyToSendDelegate, value); }
      }

	  /// <include file='PipeClient.xml' path='docs/event/eventsub[@name="FireReadyToSend"]/*' />
      [EditorBrowsable(EditorBrowsableState.Never)]
      public void FireReadyToSend() {
         if (onReadyToSendDelegate != null) {
            PipeClientReadyToSendEventArgs e = new PipeClientReadyToSendEventArgs();
            e.Charset = obj.GetCharset();
            try {
            if (invoker!=null & invoker!=System.Threading.SynchronizationContext.Current) {
              InvokeEvent(onReadyToSendDelegate, e);
            }
            else {
              onReadyToSendDelegate(this, e);
            }
            }catch (Exception exc) {ServiceException err = new ServiceException(exc, -1, "An unhandled error occurred in the ReadyToSend event handler: " + exc.Message); ReportEventError(err); obj.RaiseError(err);}
         }
      }

      /// <summary>
      /// Calls Error handlers directly on the current thread, bypassing invoker, with the code and
      /// message of the wrapped exception; Charset is left unset in these args.
      /// </summary>
      private void ReportEventError(ServiceException ce) {
        if (onErrorDelegate != null) {
          PipeClientErrorEventArgs e = new PipeClientErrorEventArgs();
          e._ErrorCode = ce.GetErrorCode();
          e._Description = ce.BuildMessage();
          onErrorDelegate(this, e);
        }
      }

	  /// <summary>
        /// If set to a valid Control, all event calls are synchronized through it.
		///
		/// <summary>
	  [DefaultValue(null)]
      [Description("If set to a valid Control, all event calls are synchronized through it.")]
      [Browsable(true)]
      public SynchronizationContext InvokeThrough {
        // Both accessors throw on this target, so the property can be neither read nor written.
        get { throw new RalsaZaException("InvokeThrough is not supported in net6.0", null, "PipeClient"); }
        set { throw new RalsaZaException("InvokeThrough is not supported in net6.0", null, "PipeClient"); }
      }

      /// <summary>
      /// Holds syncObj, posts the handler call to invoker, then polls every 10 ms until the posted
      /// callback's finally sets finished. The Fire method therefore returns only after the handler
      /// has run on the target context.
      /// </summary>
      private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
        bool finished;
        lock (syncObj) {
          finished=false;
          invoker.Post((object obj) => {
            try {
              onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
            } finally {
              finished = true;
            }
          }, null);
          while (!finished) {
            PlatformHelper.WaitTimed(syncObj, 10);
          }
        }
      }

			/// <summary>
				/// Gets or sets an object that can be used to synchronize access to this component.
				/// <summary>
				/// 
			  [Browsable(false)]
			  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
			  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
			  public object SyncRoot {
					get {
						// Passes straight through to the inner object's sync root.
						return obj.GetSyncRoot();
					}
					set {
				    	obj.SetSyncRoot(value);
					}
			  }

        /// <summary>
        /// This property indicates whether data reception is currently enabled.
		///
		/// <summary>
    	[Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(true)]
    [Category("PipeClient")]
    [Description("This property indicates whether data reception is currently enabled.")]
    [ReadOnly(true)]
    public bool AcceptData {
      get {
        try {
          // Reports whether the inner object currently has reading enabled.
          return obj.IsReadingEnabled();
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
      }
    }

        /// <summary>
        /// This property includes the number of bytes actually sent after a call to the SendBytes method.
		///
		/// <summary>
    	[Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(0)]
    [Category("PipeClient")]
    [Description("This property includes the number of bytes actually sent after a call to the SendBytes method.")]
    [ReadOnly(true)]
    public int BytesSent {
      get {
        try {
          // The inner object's count of bytes transferred.
          return obj.GetTransferredCount();
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
      }
    }

        /// <summary>
        /// Triggers a connection or disconnection.
		///
		/// <summary>
    	[Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(false)]
    [Category("PipeClient")]
    [Description("Triggers a connection or disconnection.")]
    public bool Connected {
      // Reading reports the inner connection state; writing first checks the key, then asks the
      // inner object to connect or disconnect.
      get {
        try {
          return obj.IsConnected();
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
      } set {
        RTKCheck();
        try {
          obj.SetConnected(value);
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
      }
    }

      /// <summary>
/// This property is used to break the incoming data stream into chunks separated by EOL .
///
/// <summary>
[Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property is used to break the incoming data stream into chunks separated by EOL .")]
    [Category("PipeClient")]
    
    public byte[] EOLB {
      get {
        try {
          // The getter returns the inner object's terminator array itself, with no copy.
          return obj.GetTerminator();
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
      }
      set {
        try {
          // Clones the value, so later changes to the caller's array do not alter the terminator;
          // null is passed on unchanged.
          obj.SetTerminator(value != null ? (byte[])value.Clone() : null);
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
      }
    }
        /// <summary>
        /// This property is used to break the incoming data stream into chunks separated by EOL .
		///
		/// <summary>
		      [Description("This property is used to break the incoming data stream into chunks separated by EOL .")]
      [Category("PipeClient")]
      [DefaultValue("")]
      [Browsable(true)]
      public string EOL {
        // Converts between text and terminator bytes with the inner object's current charset. For
        // example, "\r\n" under UTF-8 is stored as the two bytes 13 and 10.
        get {
          try {
            return TextCodec.Decode(obj.GetTerminator(), obj.GetCharset());
          } catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
        }
        set {
          try {
            obj.SetTerminator(TextCodec.Encode(value, obj.GetCharset()));
          } catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
        }
      }

        /// <summary>
        /// Stores the slice that BufferHelper.CopyRange takes from value at offset for length
        /// bytes; unlike the other public methods, it does not call RTKCheck.
        /// </summary>
        public void SetEOL(byte[] value, int offset, int length) {
            try {
                obj.SetTerminator(BufferHelper.CopyRange(value, offset, length));
            } catch (ServiceException e) {
                throw new RalsaZaException(e, "PipeClient");
            }
        }

          /// <summary>
        /// The name of the pipe.
		///
		/// <summary>
      	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      [Description("The name of the pipe.")]
      [DefaultValue("")]
      [Category("PipeClient")]
      [Browsable(true)]
      public string PipeName {
        get {
          try {
            // Forwarded unchanged to the inner object.
            return obj.GetPipeName();
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
        }
        set {
          
          try {
            obj.SetPipeName(value);
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
        }
      }

        /// <summary>
        /// The length of received data records.
		///
		/// <summary>
        [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    
    [Description("The length of received data records.")]
    [DefaultValue(0)]
    [Category("PipeClient")]
    public int RecordLength {
      get {
        try {
          // Maps to the inner object's frame size.
          return obj.GetFrameSize();
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
      } set {
        try {
          obj.SetFrameSize(value);
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
      }
    }

        /// <summary>
        /// This property includes a special mode for line-oriented protocols.
		///
		/// <summary>
        [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    
    [Description("This property includes a special mode for line-oriented protocols.")]
    [DefaultValue(false)]
    [Category("PipeClient")]
    public bool SingleLineMode {
      get {
        try {
          // Reads line mode straight from the inner object.
          return obj.IsLineMode();
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
      } set {
        try {
          // The value is forwarded to SetSingleLineMode, not straight to SetLineMode, so the getter and
          // setter reach different inner members.
          obj.SetSingleLineMode(value);
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
      }
    }

        /// <summary>
        /// This property includes the timeout for the component.
		///
		/// <summary>
      [Description("This property includes the timeout for the component.")]
      [Category("PipeClient")]
      [DefaultValue(60)]
      [Browsable(true)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      public int Timeout {
        get {
          try {
            // Forwarded to the inner object; the constructor sets its starting value.
            return obj.GetTimeout();
          } catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
        }
        set {
          try {
            obj.SetTimeout(value);
          } catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
        }
      }

	  /// <summary>Sets or retrieves component configuration settings.</summary>
	  /// <remarks>
		/// This function can be used to retrieve or set configuration settings.
      /// </remarks>
	  public string Config(string configurationString) {
         // NodeID, BuildInfo, MajorVersion and LicenseInfo are answered here, before RTKCheck. A
         // "SetEditionAndPlat=" prefix changes the edition and returns "". Every other string,
         // null included, passes the key check and goes to the inner object's Config.
         if (configurationString == "NodeID") {
            return MachineIdentity.GetNodeId();
		 }
         if (configurationString== "BuildInfo") {
            return "24.0.9716";
         }
		 if (configurationString == "MajorVersion") {
            return "24";
         }
         if (configurationString == "LicenseInfo") {
            return LicenseHelper.GetLicenseInfo(11, typeof(PipeClient), this.rtk, "");
         }
         if (configurationString != null && configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
             LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
             return "";
         }
         // Matches after trimming and ignoring case, and only when '=' comes after position 0; for
         // example " usefipscompliantapi=true" applies the FIPS setting, which is then also
         // forwarded to the inner object below.
         if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
             LicenseHelper.ApplyFipsSetting(this.rtk);
         }
         RTKCheck();
		 try {
            return obj.Config(configurationString);
		 } catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
	  }

  	  /// <summary>Connect to the pipe server.</summary>
	  /// <remarks>
		/// This method will connect to a remote pipe.
      /// </remarks>
	  public void Connect() {
	    RTKCheck();
	    try {
		 // Opens the connection to the pipe named by PipeName.
		 obj.ConnectPipe();
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
	  }

  	  /// <summary>Closes the connection.</summary>
	  public void Disconnect() {
	    RTKCheck();
	    try {
		 // Closes the connection through the inner object.
		 obj.Disconnect();
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
	  }

  	  /// <summary>Processes events from the internal message queue.</summary>
	  public void DoEvents() {
	    RTKCheck();
	    try {
		 // Waits briefly on the inner object so that queued events can be processed.
		 obj.WaitBriefly();
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
	  }

  	  /// <summary>Returns a line of text.</summary>
	  public string GetLine() {
	    RTKCheck();
	    try {
		 // Returns the next response line read by the inner object.
		 return obj.ReadResponse();
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
	  }

  	  /// <summary>Stops an operation in process.</summary>
	  public void Interrupt() {
	    RTKCheck();
	    try {
		 // Asks the inner object to stop the operation in progress.
		 obj.Interrupt();
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
	  }

  	  /// <summary>Separates and fires incoming data.</summary>
	  public void ProcessData() {
	    RTKCheck();
	    try {
		 // Restarts reading, so buffered incoming data is split and raised again.
		 obj.StartReading();
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
	  }

  	  /// <summary>Sends a text block.</summary>
	  public void Send(byte[] text) {
	    RTKCheck();
	    try {
		 // Writes the bytes as given, with no terminator added.
		 obj.WriteBytes(text);
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
	  }

  	  /// <summary>Sends binary data.</summary>
	  public void SendBytes(byte[] data) {
	    RTKCheck();
	    try {
		 // Sends the whole array through the inner object's SendBytes2.
		 obj.SendBytes2(data);
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
	  }

  	  /// <summary>Sends binary data.</summary>
	  public void SendBytes(byte[] data, int offset, int lenData) {
	    RTKCheck();
	    try {
		 // Sends only the slice of data that starts at offset and runs lenData bytes.
		 obj.SendBytes2(BufferHelper.CopyRange(data, offset, lenData));
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
	  }

  	  /// <summary>Sends the contents of a local file to the server.</summary>
	  /// <remarks>
		/// This method sends the contents of the file specified by <i>fileName</i> to
      /// the server.
	  /// </remarks>
	  public void SendFile(string fileName) {
	    RTKCheck();
	    try {
		 // The inner object attaches the file to send.
		 obj.AttachFile(fileName);
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
	  }

  	  /// <summary>Sends text with the EOL appended to the end.</summary>
	  public void SendLine(string text) {
	    RTKCheck();
	    try {
		 // Sends the text followed by the EOL terminator.
		 obj.SendLine(text);
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
	  }

  	  /// <summary>Sends text.</summary>
	  public void SendText(string text) {
	    RTKCheck();
	    try {
		 // Sends the text with no terminator.
		 obj.SendText(text);
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
	  }

  	  /// <summary>Sets the stream that the component uses as its data source.</summary>
	  public void SetReceiveStream(System.IO.Stream receiveStream) {
	    RTKCheck();
	    try {
		 // Wraps the caller's stream in ChunkStream before giving it to the inner object.
		 obj.SetReceiveStream(ChunkStream.Wrap(receiveStream));
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
	  }

  	  /// <summary>Sends the content of a stream.</summary>
	  public void SetSendStream(System.IO.Stream sendStream) {
	    RTKCheck();
	    try {
		 // The send stream is wrapped the same way as the receive stream.
		 obj.SetSendStream(ChunkStream.Wrap(sendStream));
		} catch(ServiceException e) { throw new RalsaZaException(e, "PipeClient"); }
	  }
   }

   /// <include file='PipeClient.xml' path='docs/cls[@name="PipeClientExtraValues"]/*' />
   internal class PipeClientExtraValues : LicenseProvider {
      /// <summary>
      /// Returns null for a null context. At runtime, a saved key becomes a ValidatedLicense built
      /// from its default-encoded bytes plus a trailing NUL, and the key is copied into the
      /// instance, which must be a PipeClient. Otherwise a key is derived and, when one is found,
      /// saved into the context.
      /// </summary>
      public override License GetLicense(LicenseContext context, System.Type type, object instance, bool allowExceptions) {
         ValidatedLicense lob = null;
		 if (context == null)
			return null;

         if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
            string savedLic = null;
            try {
              savedLic = context.GetSavedLicenseKey(type, null);
            } catch (Exception) {}

            if (savedLic != null) {
               lob = new ValidatedLicense(Encoding.Default.GetBytes(savedLic + '\x00'));
               ((PipeClient)instance).RuntimeLicense = savedLic;
            }

            if (lob != null) { return lob; }
         }

         // lob is always null here, because a non-null lob has already been returned above.
         if (lob == null) {
           string rtk = null;
           int rtkErrCode = 0;
           try {
             rtk = LicenseHelper.GetRuntimeKey(11, type, ref rtkErrCode);
           } catch (Exception) {}
           if (rtk != null) {
             context.SetSavedLicenseKey(type, rtk);
           }
         }

         // Reached in every non-null-context case that had no saved runtime key, whether or not a
         // key was derived.
         return new ValidatedLicense(null);
      }
   }
}
