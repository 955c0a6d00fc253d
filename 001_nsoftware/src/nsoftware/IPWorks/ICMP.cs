using System;
using System.ComponentModel;
using System.Data;
using System.Threading;
using CertificateTools;
using System.Text;


namespace nsoftware.IPWorks{
	///<summary>
	///  The ICMP component is used to send and receive user-defined ICMP messages.
	///</summary>
	///<remarks>
	///  <para>
	///  The ICMP component gives you flexibility to send and receive ICMP messages. You can achieve functionality like ICMP Echo (PING), ICMP Router Discovery, ICMP Time Stamp, ICMP Informational Messages, and others, using the raw ICMP messages from the ICMP component.
	///  </para>
	///
	///  <para>
	///  To connect the ICMP component to a remote host, first specify the RemoteHost. Next, if a specific interface or local address is to be used, the LocalHost should be specified. Finally, invoke the Activate method to activate the component. The MessageType property may need to be set to specify the type of the ICMP message to be sent. (For more information regarding the possible values of this property, see the MessageType property.)
	///  </para>
	///
	///  <para><b>Sending messages</b></para>
	///
	///  <para>
	///  To send data, simply call the SendText or SendBytes methods after setting the MessageSubType property. Closing the connection is not required in most cases. However, it may be explicitly done using the Deactivate method.
	///  </para>
	///
	///  <para><b>Receiving messages</b></para>
	///
	///  <para>
	///  To receive messages you must activate the component, then call DoEvents in a loop until you receive a DataIn event.
	///  </para>
	///
	///  <para><b>Socket errors</b></para>
	///
	///  <para>
	///  Socket errors are reported in the Error event.
	///  </para>
	///</remarks>
	[DefaultEvent("OnReadyToSend")]
	[LicenseProviderAttribute(typeof(ICMPExtraValues))]
	public class ICMP : Component, IRuntimeHost, IMessageReceiver {
		///<summary>Fires when a new ICMP messages come in.</summary>
		///<remarks>
		///When a new ICMP message comes in, this event will fire to report the received values.
		///<para></para>
		///The MessageType, MessageSubType, and MessageDataB parameters report user-defined values for the ICMP message. The SourceAddress parameter reports the address of the device that sent the message.
		///<para></para>
		///The Checksum parameter reports the value of the checksum for the ICMP message that includes message header and payload if present.
		///</remarks>
		public delegate void OnDataInHandler(object sender, ICMPDataInEventArgs e);

		///<summary>Fired when information is available about errors during data delivery.</summary>
		public delegate void OnErrorHandler(object sender, ICMPErrorEventArgs e);

		///<summary>Fired when the component is ready to send data.</summary>
		public delegate void OnReadyToSendHandler(object sender, ICMPReadyToSendEventArgs e);

		/// <summary>
		/// Returns httpCtx when set, else the base lookup. Any exception becomes null, so a failed
		/// lookup sends the constructor down the direct Validate path.
		/// </summary>
		static private object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch {
				return null;
			}
		}

		static private object GetHttpContextBase() {
			return null;
		}

     /// <summary>
     /// Every property and method forwards to this socket. It shares syncObj with InvokeEvent.
     /// </summary>
     private LegacyRawSocket obj;
     private object syncObj;
                                                                                         
     private static readonly object licenseManagerLock = new object();     

     /// <summary>
     /// Runtime key. Null or empty means not yet known; the RuntimeLicense getter fills it on
     /// demand.
     /// </summary>
     private string rtk;
       /// <summary>
       /// Becomes true after the first CheckRuntimeKey call that does not throw, so later calls
       /// skip the check.
       /// </summary>
       private bool rtk_pass;
       private static object httpCtx = null;
                 		/// <summary>
                 		/// Licence from LicenseManager.Validate, kept only so MyDispose can release
                 		/// it.
                 		/// </summary>
                 		private System.ComponentModel.License lob;

		/// <summary>
		/// When set and not the current context, Fire methods marshal handlers through InvokeEvent
		/// instead of calling them directly.
		/// </summary>
		private System.Threading.SynchronizationContext invoker;
		#region Constructors and Destructor
		public ICMP() : this((System.ComponentModel.IContainer)null, (System.String)null) {}

		public ICMP(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {}

		public ICMP(System.ComponentModel.IContainer container) : this(container, (System.String)null) {}

		/// <summary>
		/// Order matters: join the container, configure the socket, then license. A caller-supplied
		/// key is checked at once and LicenseManager is never consulted.
		/// </summary>
		public ICMP(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) 
				container.Add(this);
			try {
				syncObj = new object();
				obj = new LegacyRawSocket(this, syncObj);
				obj.SetProductName("IPWorks");
				obj.SetBuildNumber("9785");
				// Starting values are type 0, subtype 0, an empty remote host and timeout 0.
				obj.SetIcmpCode(0);
				obj.SetIcmpType(0);
				obj.SetRemoteHost("");
				obj.SetTimeout(0);
			}
			catch (NativeException ex) {
			}
			this.rtk = rtk;
			if(rtk != null){
				RTKCheck();
				return;
			}
			// With an HTTP context at runtime, validation runs under a temporary
			// RuntimeLicenseContext and lob is not assigned.
			if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// CurrentContext is process-wide, so this lock keeps instances from swapping it
				// concurrently.
				lock (typeof(LicenseManager))
				{
					LicenseContext old = LicenseManager.CurrentContext;
					try
					{
						LicenseManager.CurrentContext = new RuntimeLicenseContext();
						// While locked, other code cannot replace CurrentContext during Validate.
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(ICMP), this);
					} 
					catch (System.Exception)
					{
					} finally {
						// Unlock must come before restoring the old context, because setting
						// CurrentContext while it is locked throws.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = old;
					}
				}
				return;
			}

			// Validate throws LicenseException when no valid licence is found. The result is kept
			// for disposal.
			lob = System.ComponentModel.LicenseManager.Validate(typeof(ICMP), this);
		}

		[DescriptionAttribute("Information about the component. Click to visit the product web page.")]
      [DefaultValue("IPWorks 2026 - www.vendor.example")]
      [ParenthesizePropertyName(true)]
                  [Editor(@"nsoftware.IPWorks.AboutICMPTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
                public string About {
            // A fixed string. The setter discards any value, so designer round-trips never change
            // it.
            get {
                  return "IPWorks 2026 [Build 9785]";
            }
            set {}
      }

								[CategoryAttribute("ICMP"), DefaultValueAttribute(""),
DescriptionAttribute("Runtime license key (derived automatically from the development license)."),
BrowsableAttribute(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
                public string RuntimeLicense {
					// A cached non-empty key wins. Otherwise a key is derived; a failure leaves
					// rtk as it was and returns "" when it is null.
					get{
						if(rtk != null && rtk.Length > 0) return rtk;
						try
						{
							int kPos = 0;
							rtk = LicenseHelper.GetRuntimeKey(16, typeof(ICMP), ref kPos);
						} catch (System.Exception ex) {}
						return rtk ?? "";
					}
					// Null or empty values are ignored. "-" is first stored, then cleared, so it
					// resets the key to null.
					set{
						if(value != null && value.Length > 0){
							rtk = value;
						}
						if(value == "-"){
							rtk = null;
						}
					}
				}
				/// <summary>
				/// If CheckRuntimeKey throws, rtk_pass stays false and the next public call checks
				/// again.
				/// </summary>
				private void RTKCheck() {
					if(!rtk_pass){
						LicenseHelper.CheckRuntimeKey(16, typeof(ICMP), rtk);
						rtk_pass = true;
					}
				}

         /// <summary>
         /// The licence is disposed before the socket. lob is nulled, so a second call skips it.
         /// </summary>
         private void MyDispose() {
         	if (lob != null) {
     			lob.Dispose();
				lob = null;
     		}
			
            if(obj != null){
               obj.Dispose();
            }
         }
         /// <summary>
         /// finally makes sure base.Dispose runs even if the socket's Dispose throws.
         /// </summary>
         protected override void Dispose(bool disposing) {
            try { 
               MyDispose();
            } finally {
               base.Dispose(disposing);
            }
         }
		#endregion




#region Methods



#endregion




    #region Events

    
    


		///<summary>This event is fired when a new ICMP messages come in.</summary>
    [Description("This event is fired when a new ICMP messages come in.")]
    public event OnDataInHandler OnDataIn;
    /// <summary>
    /// Called by the socket. Without subscribers nothing is built. Charset comes from the socket so
    /// MessageData decodes consistently.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public new void FireDataIn(int messageType, int messageSubType, byte[] messageData, int checksum, string sourceAddress) {
      if (OnDataIn != null) {
        ICMPDataInEventArgs e = new ICMPDataInEventArgs();
        e.Charset = obj.GetCharset();
e._MessageType = messageType;
e._MessageSubType = messageSubType;
e._MessageDataB = messageData;
e._Checksum = checksum;
e._SourceAddress = sourceAddress;

        try {
          if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnDataIn, e); 
          } else {
               OnDataIn(this, e);
          }
        } catch (System.Exception ex) {
          NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the DataIn event handler: " + ex.Message);
          ReportEventError(ce);
          obj.ReportError(ce);
        
                    }      

      }
    }
    


		///<summary>Fired when information is available about errors during data delivery.</summary>
    [Description("Fired when information is available about errors during data delivery.")]
    public event OnErrorHandler OnError;
    /// <summary>
    /// A handler exception here goes only to the socket, not ReportEventError, so a failing Error
    /// handler is not fired again by its own fault.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public new void FireError(int errorCode, string description) {
      if (OnError != null) {
        ICMPErrorEventArgs e = new ICMPErrorEventArgs();
        e.Charset = obj.GetCharset();
e._ErrorCode = errorCode;
e._Description = description;

        try {
          if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnError, e); 
          } else {
               OnError(this, e);
          }
        } catch (System.Exception ex) {
          NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.ReportError(ce);
        }      

      }
    }
    


		///<summary>This event is fired when the component is ready to send data.</summary>
    [Description("This event is fired when the component is ready to send data.")]
    public event OnReadyToSendHandler OnReadyToSend;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public new void FireReadyToSend() {
      if (OnReadyToSend != null) {
        ICMPReadyToSendEventArgs e = new ICMPReadyToSendEventArgs();
        e.Charset = obj.GetCharset();


        try {
          if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnReadyToSend, e); 
          } else {
               OnReadyToSend(this, e);
          }
        } catch (System.Exception ex) {
          NativeException ce = new NativeException(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
          ReportEventError(ce);
          obj.ReportError(ce);
        
                    }      

      }
    }
    

		/// <summary>
		/// Fires OnError synchronously on the current thread without marshalling. Charset is left
		/// unset, and an exception from the handler leaves the calling catch block.
		/// </summary>
		private void ReportEventError(NativeException ce) {
			if (OnError != null) {
				ICMPErrorEventArgs e = new ICMPErrorEventArgs();
				e._ErrorCode = ce.GetCode();
				e._Description = ce.GetDescription();
				OnError(this, e);
			}
		}
    #endregion

    #region Public Properties

/// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public System.Threading.SynchronizationContext InvokeThrough {
			// Both accessors always throw on this target, so the property cannot be read or set.
			get {
				throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "ICMP");
			}
			set {
				throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "ICMP");
			}
		}

	/// <summary>
	/// Posts the handler to invoker and polls syncObj every 10 ms until it finishes. finished is
	/// set in finally so the wait ends even when the handler throws. It must not run on invoker's
	/// own thread, hence the callers' check against SynchronizationContext.Current.
	/// </summary>
	private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
		lock (syncObj) { 
			bool finished = false;
			System.Exception handlerError = null;
			invoker.Post (
				delegate(object obj) {
					try {
						onEventDelegate.DynamicInvoke(new object[]{this, onEventArgs});
					} catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
						finished = true;
					}
				},
				null
			);
			while (!finished) ThreadWaiter.Wait(syncObj, 10);
			if (handlerError != null) throw handlerError;
		}
	}

        /// <summary>
        /// Forwarded to the socket, which keeps the actual object.
        /// </summary>
        [Description("Gets or sets an object that can be used to synchronize access to this component."),
        BrowsableAttribute(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SyncRoot {
        	  get {
        	  	return obj.GetSyncRoot();
        	  }
        	  set {
        	  	obj.SetSyncRoot(value);
        	  }
        }

		/// <summary>
		/// Like the properties below, this turns a NativeException from the socket into an
		/// IPWorksException tagged "ICMP".
		/// </summary>
		[CategoryAttribute("ICMP"), DefaultValueAttribute(true),
		ReadOnlyAttribute(true), DescriptionAttribute("This property indicates whether data reception is currently enabled."),
		BrowsableAttribute(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AcceptData {
			get {
				try{
					return obj.GetAcceptData();
				}catch(NativeException e){
					throw new IPWorksException(e, "ICMP");
				}
			}
		}

		[CategoryAttribute("ICMP"), DefaultValueAttribute(false),
		ReadOnlyAttribute(true), DescriptionAttribute("This property indicates whether the component is active."),
		BrowsableAttribute(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Active {
			get {
				try{
					return obj.GetActive();
				}catch(NativeException e){
					throw new IPWorksException(e, "ICMP");
				}
			}
		}

		[CategoryAttribute("ICMP"), DefaultValueAttribute(false),
		DescriptionAttribute("If this property is set to True, it forces the socket to send data directly to the interface (no routing)."),
		BrowsableAttribute(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool DontRoute {
			get {
				try{
					return obj.GetDontRoute();
				}catch(NativeException e){
					throw new IPWorksException(e, "ICMP");
				}
			}
			set {
				try{
					obj.SetDontRoute(value);
				}catch(NativeException e){
					throw new IPWorksException(e, "ICMP");
				}
			}
		}

		[CategoryAttribute("ICMP"), DefaultValueAttribute(""),
		DescriptionAttribute("The name of the local host or user-assigned IP interface through which connections are initiated or accepted."),
		BrowsableAttribute(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost {
			get {
				try{
					return obj.GetLocalHost();
				}catch(NativeException e){
					throw new IPWorksException(e, "ICMP");
				}
			}
			set {
				try{
					obj.SetLocalHost(value);
				}catch(NativeException e){
					throw new IPWorksException(e, "ICMP");
				}
			}
		}

		/// <summary>
		/// Maps to the socket's ICMP code field; the constructor starts it at 0.
		/// </summary>
		[CategoryAttribute("ICMP"), DefaultValueAttribute(0),
		DescriptionAttribute("This property is the subtype of the ICMP message (part of the ICMP header)."),
		BrowsableAttribute(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int MessageSubType {
			get {
				try{
					return obj.GetIcmpCode();
				}catch(NativeException e){
					throw new IPWorksException(e, "ICMP");
				}
			}
			set {
				try{
					obj.SetIcmpCode(value);
				}catch(NativeException e){
					throw new IPWorksException(e, "ICMP");
				}
			}
		}

		/// <summary>
		/// Maps to the socket's ICMP type field; the constructor starts it at 0.
		/// </summary>
		[CategoryAttribute("ICMP"), DefaultValueAttribute(0),
		DescriptionAttribute("This property includes the type of the ICMP message (part of the ICMP header)."),
		BrowsableAttribute(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int MessageType {
			get {
				try{
					return obj.GetIcmpType();
				}catch(NativeException e){
					throw new IPWorksException(e, "ICMP");
				}
			}
			set {
				try{
					obj.SetIcmpType(value);
				}catch(NativeException e){
					throw new IPWorksException(e, "ICMP");
				}
			}
		}

		[CategoryAttribute("ICMP"), DefaultValueAttribute(""),
		DescriptionAttribute("This property includes the address of the RemoteHost. Domain names are resolved to IP addresses."),
		BrowsableAttribute(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string RemoteHost {
			get {
				try{
					return obj.GetRemoteHost();
				}catch(NativeException e){
					throw new IPWorksException(e, "ICMP");
				}
			}
			set {
				try{
					obj.SetRemoteHost(value);
				}catch(NativeException e){
					throw new IPWorksException(e, "ICMP");
				}
			}
		}

		/// <summary>
		/// The constructor sets 0 on the socket, matching the DefaultValue.
		/// </summary>
		[CategoryAttribute("ICMP"), DefaultValueAttribute(0),
		DescriptionAttribute("This property specifies the timeout for the component."),
		BrowsableAttribute(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int Timeout {
			get {
				try{
					return obj.GetTimeout();
				}catch(NativeException e){
					throw new IPWorksException(e, "ICMP");
				}
			}
			set {
				try{
					obj.SetTimeout(value);
				}catch(NativeException e){
					throw new IPWorksException(e, "ICMP");
				}
			}
		}

		[CategoryAttribute("ICMP"), DefaultValueAttribute(0),
		DescriptionAttribute("This property includes the time-to-live (TTL) value for the ICMP packets sent by the component."),
		BrowsableAttribute(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int TimeToLive {
			get {
				try{
					return obj.GetTimeToLive();
				}catch(NativeException e){
					throw new IPWorksException(e, "ICMP");
				}
			}
			set {
				try{
					obj.SetTimeToLive(value);
				}catch(NativeException e){
					throw new IPWorksException(e, "ICMP");
				}
			}
		}


    #endregion



    #region Public Methods





      ///<summary>
      ///Enables the component.
      ///</summary>
      public void Activate() {
         // The licence check runs before the socket is touched, so a failure throws before
         // activation.
         RTKCheck();
         try {
            obj.Activate();
         }catch(NativeException e){
            throw new IPWorksException(e, "ICMP");
         }
      }
              ///<summary>
      ///Sets or retrieves a configuration setting.
      ///</summary>
      public string Config(string configurationString) {
               // These keys are answered locally with no licence check and never reach the socket.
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
      return LicenseHelper.GetLicenseInfo(16, typeof(ICMP), this.rtk, "");
      }
      // The prefix match is culture-invariant and case-sensitive. The rest of the string is passed
      // on, and "" is returned without calling the socket.
      if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
        LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
      return "";
      }
      // Matches ignoring case after trimming, and only when an '=' follows the first character,
      // e.g. " usefipscompliantapi=true". It applies the setting and still falls through to the
      // socket.
      if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
        LicenseHelper.ApplyFipsSetting(this.rtk);
      }
            // Every key not handled above passes the licence check before reaching the socket.
            RTKCheck();
                  try {
         return obj.Config(configurationString);
      }catch(NativeException e){
         throw new IPWorksException(e, "ICMP");
      }

      }
        
      ///<summary>
      ///Tears down an active connection.
      ///</summary>
      public void Deactivate() {
         RTKCheck();
         try {
            obj.Deactivate();
         }catch(NativeException e){
            throw new IPWorksException(e, "ICMP");
         }
      }
              ///<summary>
      ///Processes events from the internal message queue.
      ///</summary>
      public void DoEvents() {
         RTKCheck();
         try {
            obj.DoEvents();
         }catch(NativeException e){
            throw new IPWorksException(e, "ICMP");
         }
      }
              ///<summary>
      ///Pauses data reception.
      ///</summary>
      public void PauseData() {
         RTKCheck();
         try {
            obj.PauseData();
         }catch(NativeException e){
            throw new IPWorksException(e, "ICMP");
         }
      }
              ///<summary>
      ///Processes data from the internal queue.
      ///</summary>
      public void ProcessData() {
         RTKCheck();
         try {
            obj.ProcessData();
         }catch(NativeException e){
            throw new IPWorksException(e, "ICMP");
         }
      }
              ///<summary>
      ///Resets the component's state.
      ///</summary>
      public void Reset() {
         RTKCheck();
         try {
            obj.Reset();
         }catch(NativeException e){
            throw new IPWorksException(e, "ICMP");
         }
      }
              ///<summary>
      ///Resolves RemoteHost to the proper IP address.
      ///</summary>
      public void ResolveRemoteHost() {
         RTKCheck();
         try {
            obj.ResolveRemoteHost();
         }catch(NativeException e){
            throw new IPWorksException(e, "ICMP");
         }
      }
        
      ///<summary>
      ///Sends a message with the supplied text as the message body.
      ///</summary>
      public void Send(byte[] text) {
         RTKCheck();
         try {
            obj.Send(text);
         }catch(NativeException e){
            throw new IPWorksException(e, "ICMP");
         }
      }
              ///<summary>
      ///Sends bytes from a byte array to the remote host.
      ///</summary>
      public void SendBytes(byte[] data) {
         RTKCheck();
         try {
            obj.SendBytes(data);
         }catch(NativeException e){
            throw new IPWorksException(e, "ICMP");
         }
      }

      /// <summary>
      /// Only the slice chosen by offset and lenData is handed to the socket as a new array.
      /// </summary>
      public void SendBytes(byte[] data, int offset, int lenData) {
         RTKCheck();
         try {
            obj.SendBytes(StringUtil.SubArray(data, offset, lenData));
         }catch(NativeException e){
            throw new IPWorksException(e, "ICMP");
         }
      }

      ///<summary>
      ///Sends a message with the supplied text as the message body.
      ///</summary>
      public void SendText(string text) {
         RTKCheck();
         try {
            obj.SendText(text);
         }catch(NativeException e){
            throw new IPWorksException(e, "ICMP");
         }
      }
      

  #endregion
	}

	/// <summary>
	/// Same flow as the HTTP provider, but casts the instance to ICMP and uses its own derivation
	/// argument.
	/// </summary>
	class ICMPExtraValues : 
		System.ComponentModel.LicenseProvider 
	{
		public override 
		System.ComponentModel.License 
		GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			ComponentLicense lic = null;
			if (context == null)
			{
				// A null context yields no licence at all.
				return null;
			}
			if (context.UsageMode == LicenseUsageMode.Runtime)
			{
				string key = null;
				try
				{
					key = context.GetSavedLicenseKey(type, null);
				} catch (System.Exception ex) {}
				if (key != null)
				{
					// Writing the saved key into RuntimeLicense lets later RTKCheck calls verify
					// that key.
					lic = new ComponentLicense(System.Text.Encoding.Default.GetBytes(key + '\u0000'));
					((ICMP)instance).RuntimeLicense = key;
				}
				if (lic != null)
				{
					return lic;
				}
			}
			if (lic == null)
			{
				string rtKey = null;
				int kPos = 0;
				try
				{
					rtKey = LicenseHelper.GetRuntimeKey(16, type, ref kPos);
				} catch (System.Exception ex) {}
				if (rtKey != null)
				{
					context.SetSavedLicenseKey(type, rtKey);
				}
			}
			// Design time, and runtime without a saved key, both end here with an empty licence.
			return new ComponentLicense(null);
		}		
	}
}
