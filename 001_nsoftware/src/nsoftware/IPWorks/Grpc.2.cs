namespace nsoftware.IPWorks {
	using System;
	using System.ComponentModel;
	using nsoftware.IPWorksInternal;

	[LicenseProvider(typeof(GrpcExtraValues))]
	[DefaultEvent("OnTransfer")]
	public class Grpc : System.ComponentModel.Component
		, IPWorksInternal.IGrpc, IPWorksInternal.IEventSink
	
	{
		static readonly object licenseManagerLock = new object();
		private static object GetHttpContext()
		{
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}
		static object httpCtx = null;
		private static object GetHttpContextBase() {
			return null;
		}

		#region Member Fields 

		GrpcI obj;
		object syncObj;
		string rtk;
		System.ComponentModel.License lob = null;

		event OnConnectedHandler som;
		event OnConnectionStatusHandler son;
		event OnDisconnectedHandler soo;
		event OnEndTransferHandler sop;
		event OnErrorHandler soq;
		event OnLogHandler sor;
		event OnMessageInHandler sos;
		event OnRedirectHandler sot;
		event OnSSLServerAuthenticationHandler sou;
		event OnSSLStatusHandler sov;
		event OnStartTransferHandler sow;
		event OnStatusHandler sox;
		event OnTransferHandler soy;

		#endregion Member Fields 

		#region Component Registration 

		System.Threading.SynchronizationContext invoker = null;

		#endregion Component Registration 

		#region Constructors 

		public Grpc() : this(null, null)
		{
		}

		public Grpc(string rtk) : this(null, rtk)
		{
		}

		public Grpc(System.ComponentModel.IContainer container) : this(container, null)
		{
		}

		bool rtk_pass = false;
		public Grpc(System.ComponentModel.IContainer container, string rtk) 
		{
			if (container != null)
                container.Add(this);

			try {
				syncObj = new object();
				obj = new GrpcI(this, syncObj);
							obj.SetActiveMethodPrefix("IPWorks");
							obj.SetActiveProductID("8668");
							obj.SetAuthorization("");
							obj.SetFollowRedirects((int) GrpcFollowRedirects.frNever);
							obj.SetGRPCTimeout(0);
							obj.SetSSLProvider((int) GrpcSSLProviders.sslpAutomatic);
							obj.SetTimeout(60);
							obj.SetTransferredDataLimit(0);
							obj.SetURL("");
							obj.SetXPath("");
			} catch (IPWorksInternal.ipwException) { 
			}


			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null &&
                LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
			{
                lock (typeof(LicenseManager))
                {
                    LicenseContext f = LicenseManager.CurrentContext;
                    try
                    {
                        LicenseManager.CurrentContext = new InternalLicenseManager();
                        LicenseManager.LockContext(licenseManagerLock);
                        LicenseManager.Validate(typeof(Grpc), this);
                    }
                    catch (System.Exception) { }
                    finally
                    {
                        LicenseManager.UnlockContext(licenseManagerLock);
                        LicenseManager.CurrentContext = f;
                    }
                }
			} else {
				lob = LicenseManager.Validate(typeof(nsoftware.IPWorks.Grpc), this);
			}
		}

		#endregion Constructors 

		#region Public Properties 

				[Browsable(false)]
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
				[Description("Gets or sets an object that can be used to synchronize access to this component.")]
				public object SyncRoot {
					get { return ((IIPWorks)obj).GetSyncObject(); }
					set { obj.SetSyncObject(value); }
				}

				/// <summary>
				/// This is the authorization string to be sent to the server.
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
				[DefaultValue("")]
				[Browsable(true)]
				[Category("GRPC")]
				[Description("This is the authorization string to be sent to the server.")]
				public string Authorization {
					get {
						try {
							return obj.GetAuthorization();
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
					set {
						try {
							obj.SetAuthorization(value);
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}

				/// <summary>
				/// This property shows whether the component is connected.
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
				[DefaultValue(false)]
				[Browsable(false)]
				[Category("GRPC")]
				[Description("This property shows whether the component is connected.")]
				public bool Connected {
					get {
						try {
							return obj.GetConnected();
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
					set {
						try {
							obj.SetConnected(value);
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}

				/// <summary>
				/// A set of properties related to firewall access.
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
				[Browsable(true)]
				[Category("GRPC")]
				[Description("A set of properties related to firewall access.")]
				public Firewall Firewall {
					get {
						try {
							var __ptr = obj.GetFirewall();
							Firewall __val = __ptr == null ? null : new Firewall(__ptr);
							return __val;
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
					set {
						try {
							obj.SetFirewall(value == null ? null : value.Unwrap());
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}
				[EditorBrowsable(EditorBrowsableState.Never)]
				bool ShouldSerializeFirewall() { return this.Firewall != null; }
				/// <summary>
				/// This property determines what happens when the server issues a redirect.
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
				[DefaultValue(GrpcFollowRedirects.frNever)]
				[Browsable(true)]
				[Category("GRPC")]
				[Description("This property determines what happens when the server issues a redirect.")]
				public GrpcFollowRedirects FollowRedirects {
					get {
						try {
							return (GrpcFollowRedirects) obj.GetFollowRedirects();
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
					set {
						try {
							obj.SetFollowRedirects((int) value);
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}

				/// <summary>
				/// The gRPC timeout.
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
				[DefaultValue(0)]
				[Browsable(true)]
				[Category("GRPC")]
				[Description("The gRPC timeout.")]
				public int GRPCTimeout {
					get {
						try {
							return obj.GetGRPCTimeout();
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
					set {
						try {
							obj.SetGRPCTimeout(value);
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}

				/// <summary>
				/// This is true if the component is Idle - and false otherwise.
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
				[DefaultValue(true)]
				[ReadOnly(true)]
				[Browsable(true)]
				[Category("GRPC")]
				[Description("The current status of the component.")]
				public bool Idle {
					get {
						try {
							return obj.GetIdle();
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}

				/// <summary>
				/// This property contains the message in a raw format.
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
				[ReadOnly(true)]
				[Browsable(false)]
				[Category("GRPC")]
				[Description("This property contains the message in a raw format.")]
				public byte[] MessageDataB {
					get {
						try {
							return obj.GetMessageDataB();
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}

				/// <summary>
				/// This property contains the message in a raw format.
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
				[DefaultValue("")]
				[Browsable(true)]
				[Category("GRPC")]
				[Description("This property contains the message in a raw format.")]
				public string MessageData {
					get {
						try {
							return StringUtilities.Decode(obj.GetMessageDataB(), obj.GetCharset());
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}

				/// <summary>
				/// This property includes other headers as determined by the user (optional).
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
				[DefaultValue("")]
				[Browsable(false)]
				[Category("GRPC")]
				[Description("This property includes other headers as determined by the user (optional).")]
				public string OtherHeaders {
					get {
						try {
							return obj.GetOtherHeaders();
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
					set {
						try {
							obj.SetOtherHeaders(value);
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}

				/// <summary>
				/// This property includes a collection of headers returned from the last request.
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
				[Browsable(false)]
				[Category("GRPC")]
				[Description("This property includes a collection of headers returned from the last request.")]
				public HeaderList ParsedHeaders {
					get {
						try {
							HeaderList __val = new HeaderList(obj.GetParsedHeaders(), true);
							return __val;
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}
				/// <summary>
				/// This property includes a set of properties related to proxy access.
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
				[Browsable(true)]
				[Category("GRPC")]
				[Description("This property includes a set of properties related to proxy access.")]
				public Proxy Proxy {
					get {
						try {
							var __ptr = obj.GetProxy();
							Proxy __val = __ptr == null ? null : new Proxy(__ptr);
							return __val;
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
					set {
						try {
							obj.SetProxy(value == null ? null : value.Unwrap());
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}
				[EditorBrowsable(EditorBrowsableState.Never)]
				bool ShouldSerializeProxy() { return this.Proxy != null; }
				/// <summary>
				/// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
				[Browsable(true)]
				[Category("GRPC")]
				[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
				[Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
				public Certificate SSLAcceptServerCert {
					get {
						try {
							var __ptr = obj.GetSSLAcceptServerCert();
							Certificate __val = __ptr == null ? null : new Certificate(__ptr);
							return __val;
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
					set {
						try {
							obj.SetSSLAcceptServerCert(value == null ? null : value.Unwrap());
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}
				[EditorBrowsable(EditorBrowsableState.Never)]
				bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }
				/// <summary>
				/// The certificate to be used during SSL negotiation.
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
				[Browsable(true)]
				[Category("GRPC")]
				[Description("The certificate to be used during SSL negotiation.")]
				[Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
				public Certificate SSLCert {
					get {
						try {
							var __ptr = obj.GetSSLCert();
							Certificate __val = __ptr == null ? null : new Certificate(__ptr);
							return __val;
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
					set {
						try {
							obj.SetSSLCert(value == null ? null : value.Unwrap());
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}
				[EditorBrowsable(EditorBrowsableState.Never)]
				bool ShouldSerializeSSLCert() { return SSLCert != null; }
				/// <summary>
				/// This specifies the SSL/TLS implementation to use.
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
				[DefaultValue(GrpcSSLProviders.sslpAutomatic)]
				[Browsable(true)]
				[Category("GRPC")]
				[Description("This specifies the SSL/TLS implementation to use.")]
				public GrpcSSLProviders SSLProvider {
					get {
						try {
							return (GrpcSSLProviders) obj.GetSSLProvider();
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
					set {
						try {
							obj.SetSSLProvider((int) value);
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}

				/// <summary>
				/// This is the server certificate for the last established connection.
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
				[ReadOnly(true)]
				[Browsable(true)]
				[Category("GRPC")]
				[Description("The server certificate for the last established connection.")]
				public Certificate SSLServerCert {
					get {
						try {
							var __ptr = obj.GetSSLServerCert();
							Certificate __val = __ptr == null ? null : new Certificate(__ptr);
							return __val;
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}
				[EditorBrowsable(EditorBrowsableState.Never)]
				bool ShouldSerializeSSLServerCert() { return false; }
				/// <summary>
				/// This property includes the gRPC status code.
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
				[DefaultValue("")]
				[ReadOnly(true)]
				[Browsable(true)]
				[Category("GRPC")]
				[Description("This property includes the gRPC status code.")]
				public string Status {
					get {
						try {
							return obj.GetStatus();
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}

				/// <summary>
				/// This property includes a unicode string description of an error, which is physically encoded as UTF-8 followed by percent-encoding.
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
				[DefaultValue("")]
				[ReadOnly(true)]
				[Browsable(true)]
				[Category("GRPC")]
				[Description("This property includes a unicode string description of an error, which is physically encoded as UTF-8 followed by percent-encoding.")]
				public string StatusDescription {
					get {
						try {
							return obj.GetStatusDescription();
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}

				/// <summary>
				/// This is the first line of the last server response.
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
				[DefaultValue("")]
				[ReadOnly(true)]
				[Browsable(false)]
				[Category("GRPC")]
				[Description("This property is the first line of the last server response.")]
				public string StatusLine {
					get {
						try {
							return obj.GetStatusLine();
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}

				/// <summary>
				/// A timeout for the component.
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
				[DefaultValue(60)]
				[Browsable(true)]
				[Category("GRPC")]
				[Description("A timeout for the component.")]
				public int Timeout {
					get {
						try {
							return ((IXchange)obj).GetTimeout();
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
					set {
						try {
							obj.SetTimeout(value);
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}
				/// <summary>
				/// This property includes the contents of the last response from the server.
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
				[ReadOnly(true)]
				[Browsable(false)]
				[Category("GRPC")]
				[Description("This property includes the contents of the last response from the server.")]
				public byte[] TransferredDataB {
					get {
						try {
							return obj.GetTransferredDataB();
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}

				/// <summary>
				/// This property includes the contents of the last response from the server.
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
				[DefaultValue("")]
				[Browsable(false)]
				[Category("GRPC")]
				[Description("This property includes the contents of the last response from the server.")]
				public string TransferredData {
					get {
						try {
							return StringUtilities.Decode(obj.GetTransferredDataB(), obj.GetCharset());
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}

				/// <summary>
				/// This property specifies the the maximum amount of data to be transferred.
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
				[DefaultValue(0L)]
				[Browsable(true)]
				[Category("GRPC")]
				[Description("This property specifies the the maximum amount of data to be transferred.")]
				public long TransferredDataLimit {
					get {
						try {
							return obj.GetTransferredDataLimit();
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
					set {
						try {
							obj.SetTransferredDataLimit(value);
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}

				/// <summary>
				/// This property includes the complete set of headers as received from the server.
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
				[DefaultValue("")]
				[ReadOnly(true)]
				[Browsable(false)]
				[Category("GRPC")]
				[Description("This property includes the complete set of headers as received from the server.")]
				public string TransferredHeaders {
					get {
						try {
							return obj.GetTransferredHeaders();
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}

				/// <summary>
				/// This property includes the URL to post.
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
				[DefaultValue("")]
				[Browsable(true)]
				[Category("GRPC")]
				[Description("This property includes the URL to post.")]
				public string URL {
					get {
						try {
							return obj.GetURL();
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
					set {
						try {
							obj.SetURL(value);
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}

				/// <summary>
				/// This property includes the number of packed fields or instances of the field specified by XPath .
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
				[DefaultValue(0)]
				[ReadOnly(true)]
				[Browsable(true)]
				[Category("GRPC")]
				[Description("This property includes the number of packed fields or instances of the field specified by XPath .")]
				public int XCount {
					get {
						try {
							return obj.GetXCount();
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}

				/// <summary>
				/// This property provides a way to point to a specific field in the message.
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
				[DefaultValue("")]
				[Browsable(true)]
				[Category("GRPC")]
				[Description("This property provides a way to point to a specific field in the message.")]
				public string XPath {
					get {
						try {
							return obj.GetXPath();
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
					set {
						try {
							obj.SetXPath(value);
						}
						catch(IPWorksInternal.ipwException e) {
							throw new IPWorksGrpcException(e);
						}
					}
				}






		#endregion Public Properties 

		#region About 

		/// <summary>
		/// An (optionally) editable property that gives the about information for component.
		/// </summary>
		#if !__MonoCS__
		[Editor("nsoftware.IPWorks.AboutGrpcTypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		#endif
		[DefaultValue("IPWorks 2022 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About {
			get {
				return "IPWorks 2022 [Build 8668]";
			}
			set { }
		}
		#endregion //About


		#region Public Methods 

		public void BeginReadMessage() {
			RTKCheck();
			try {
				obj.DoBeginReadMessage();
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public int BeginReadPacked(int wireType) {
			RTKCheck();
			try {
				return obj.DoBeginReadPacked(wireType);
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public void BeginWriteMessage() {
			RTKCheck();
			try {
				obj.DoBeginWriteMessage();
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public void BeginWritePacked() {
			RTKCheck();
			try {
				obj.DoBeginWritePacked();
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public void CalcAuthorization() {
			RTKCheck();
			try {
				obj.DoCalcAuthorization();
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public string Config(string configurationString) {
			if (configurationString == "NodeID")
				return IPWorksInternal.Platform.GetNodeID();
			else if (configurationString == "BuildInfo")
				return "22.0.8668";
			else if (configurationString == "MajorVersion")
				return "22";
			else if (configurationString == "LicenseInfo")
				return IPWorksInternal.Internal.License(35, typeof(Grpc), rtk, "");
			if(configurationString != null && configurationString.TrimStart(new char[] {}).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
				IPWorksInternal.Internal.FIPSMode(rtk);
			RTKCheck();
			try {
				return obj.DoConfig(configurationString);
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public void DoEvents() {
			RTKCheck();
			try {
				((IXchange)obj).DoEvents();
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public void EndReadMessage() {
			RTKCheck();
			try {
				obj.DoEndReadMessage();
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public void EndReadPacked() {
			RTKCheck();
			try {
				obj.DoEndReadPacked();
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public void EndWriteMessage() {
			RTKCheck();
			try {
				obj.DoEndWriteMessage();
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public void EndWritePacked() {
			RTKCheck();
			try {
				obj.DoEndWritePacked();
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public bool HasXPath(string XPath) {
			RTKCheck();
			try {
				return obj.DoHasXPath(XPath);
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public void Interrupt() {
			RTKCheck();
			try {
				obj.DoInterrupt();
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public void Post(string URL) {
			RTKCheck();
			try {
				obj.DoPost(URL);
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public bool ReadBool() {
			RTKCheck();
			try {
				return obj.DoReadBool();
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public byte[] ReadBytes() {
			RTKCheck();
			try {
				return obj.DoReadBytes();
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public string ReadDouble() {
			RTKCheck();
			try {
				return obj.DoReadDouble();
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public int ReadFieldNumber() {
			RTKCheck();
			try {
				return obj.DoReadFieldNumber();
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public int ReadFixed32() {
			RTKCheck();
			try {
				return obj.DoReadFixed32();
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public long ReadFixed64() {
			RTKCheck();
			try {
				return obj.DoReadFixed64();
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public string ReadFloat() {
			RTKCheck();
			try {
				return obj.DoReadFloat();
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public int ReadInt32() {
			RTKCheck();
			try {
				return obj.DoReadInt32();
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public long ReadInt64() {
			RTKCheck();
			try {
				return obj.DoReadInt64();
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public int ReadSint32() {
			RTKCheck();
			try {
				return obj.DoReadSint32();
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public long ReadSint64() {
			RTKCheck();
			try {
				return obj.DoReadSint64();
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public void ReadSkip() {
			RTKCheck();
			try {
				obj.DoReadSkip();
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public string ReadString() {
			RTKCheck();
			try {
				return obj.DoReadString();
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public void Reset() {
			RTKCheck();
			try {
				obj.DoReset();
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public bool TryXPath(string xpath) {
			RTKCheck();
			try {
				return obj.DoTryXPath(xpath);
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public void WriteBool(bool value) {
			RTKCheck();
			try {
				obj.DoWriteBool(value);
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public void WriteBytes(byte[] value) {
			RTKCheck();
			try {
				obj.DoWriteBytes(value);
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public void WriteDouble(string value) {
			RTKCheck();
			try {
				obj.DoWriteDouble(value);
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public void WriteFieldNumber(int value) {
			RTKCheck();
			try {
				obj.DoWriteFieldNumber(value);
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public void WriteFixed32(int value) {
			RTKCheck();
			try {
				obj.DoWriteFixed32(value);
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public void WriteFixed64(long value) {
			RTKCheck();
			try {
				obj.DoWriteFixed64(value);
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public void WriteFloat(string value) {
			RTKCheck();
			try {
				obj.DoWriteFloat(value);
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public void WriteInt32(int value) {
			RTKCheck();
			try {
				obj.DoWriteInt32(value);
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public void WriteInt64(long value) {
			RTKCheck();
			try {
				obj.DoWriteInt64(value);
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public void WriteSint32(int value) {
			RTKCheck();
			try {
				obj.DoWriteSint32(value);
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public void WriteSint64(long value) {
			RTKCheck();
			try {
				obj.DoWriteSint64(value);
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		public void WriteString(string value) {
			RTKCheck();
			try {
				obj.DoWriteString(value);
			}
			catch(IPWorksInternal.ipwException e) {
				throw new IPWorksGrpcException(e);
			}
		}

		#endregion Public Methods 

		#region Runtime License 

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Category("GRPC")]
		[Browsable(false)]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			get {
				if (rtk != null && rtk.Length > 0)
					return rtk;
				try {
					int pid = 0;
					rtk = IPWorksInternal.Internal.License(35, typeof(nsoftware.IPWorks.Grpc), ref pid);
				} catch (System.Exception) { }
				return rtk == null ? "" : rtk;
			}
			set {
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				if (value == "-")
					rtk = null;
			}
		}
		void RTKCheck() {
			if (!rtk_pass) {
				IPWorksInternal.Internal.Validate(35, typeof(Grpc), rtk);
				rtk_pass = true;
			}
		}
		#endregion Runtime License

		#region Component Registration and Cleanup 

		void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
            if (obj != null) obj.Dispose();
		}

		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		#endregion Component Registration and Cleanup	

		#region Events 

		/// <summary>
		/// This event is fired immediately after a connection completes (or fails).
		/// </summary>
		[Description("This event is fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected { 
			add { som += value; }
			remove { som -= value; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description) {
			if (som != null) {
				GrpcConnectedEventArgs e = new GrpcConnectedEventArgs(statusCode, description);
				e.Charset = obj.GetCharset();
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(som, e);
					}
					else som(this, e);
				}
				catch (Exception exc) {
					nsoftware.IPWorksInternal.ipwException err = new nsoftware.IPWorksInternal.ipwException(exc, -1, "An unhandled error occurred in the Connected event handler: " + exc.Message);
					ReportEventError(err);
					obj.FireException(err);
				}
			}
		}

		/// <summary>
		/// This event is fired to indicate changes in the connection state.
		/// </summary>
		[Description("This event is fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus { 
			add { son += value; }
			remove { son -= value; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (son != null) {
				GrpcConnectionStatusEventArgs e = new GrpcConnectionStatusEventArgs(connectionEvent, statusCode, description);
				e.Charset = obj.GetCharset();
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(son, e);
					}
					else son(this, e);
				}
				catch (Exception exc) {
					nsoftware.IPWorksInternal.ipwException err = new nsoftware.IPWorksInternal.ipwException(exc, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + exc.Message);
					ReportEventError(err);
					obj.FireException(err);
				}
			}
		}

		/// <summary>
		/// This event is fired when a connection is closed.
		/// </summary>
		[Description("This event is fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected { 
			add { soo += value; }
			remove { soo -= value; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description) {
			if (soo != null) {
				GrpcDisconnectedEventArgs e = new GrpcDisconnectedEventArgs(statusCode, description);
				e.Charset = obj.GetCharset();
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(soo, e);
					}
					else soo(this, e);
				}
				catch (Exception exc) {
					nsoftware.IPWorksInternal.ipwException err = new nsoftware.IPWorksInternal.ipwException(exc, -1, "An unhandled error occurred in the Disconnected event handler: " + exc.Message);
					ReportEventError(err);
					obj.FireException(err);
				}
			}
		}

		/// <summary>
		/// This event is fired when a document finishes transferring.
		/// </summary>
		[Description("This event is fired when a document finishes transferring.")]
		public event OnEndTransferHandler OnEndTransfer { 
			add { sop += value; }
			remove { sop -= value; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction) {
			if (sop != null) {
				GrpcEndTransferEventArgs e = new GrpcEndTransferEventArgs(direction);
				e.Charset = obj.GetCharset();
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(sop, e);
					}
					else sop(this, e);
				}
				catch (Exception exc) {
					nsoftware.IPWorksInternal.ipwException err = new nsoftware.IPWorksInternal.ipwException(exc, -1, "An unhandled error occurred in the EndTransfer event handler: " + exc.Message);
					ReportEventError(err);
					obj.FireException(err);
				}
			}
		}

		/// <summary>
		/// Information about errors during data delivery.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError { 
			add { soq += value; }
			remove { soq -= value; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (soq != null) {
				GrpcErrorEventArgs e = new GrpcErrorEventArgs(errorCode, description);
				e.Charset = obj.GetCharset();
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(soq, e);
					}
					else soq(this, e);
				}
				catch (Exception exc) {
					nsoftware.IPWorksInternal.ipwException err = new nsoftware.IPWorksInternal.ipwException(exc, -1, "An unhandled error occurred in the Error event handler: " + exc.Message);
					obj.FireException(err);
				}
			}
		}

		/// <summary>
		/// This event fires once for each log message.
		/// </summary>
		[Description("This event fires once for each log message.")]
		public event OnLogHandler OnLog { 
			add { sor += value; }
			remove { sor -= value; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(int logLevel, string message, string logType) {
			if (sor != null) {
				GrpcLogEventArgs e = new GrpcLogEventArgs(logLevel, message, logType);
				e.Charset = obj.GetCharset();
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(sor, e);
					}
					else sor(this, e);
				}
				catch (Exception exc) {
					nsoftware.IPWorksInternal.ipwException err = new nsoftware.IPWorksInternal.ipwException(exc, -1, "An unhandled error occurred in the Log event handler: " + exc.Message);
					ReportEventError(err);
					obj.FireException(err);
				}
			}
		}

		/// <summary>
		/// This event fires when a message response is sent by the server.
		/// </summary>
		[Description("This event fires when a message response is sent by the server.")]
		public event OnMessageInHandler OnMessageIn { 
			add { sos += value; }
			remove { sos -= value; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireMessageIn(bool compressed, int messageLength) {
			if (sos != null) {
				GrpcMessageInEventArgs e = new GrpcMessageInEventArgs(compressed, messageLength);
				e.Charset = obj.GetCharset();
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(sos, e);
					}
					else sos(this, e);
				}
				catch (Exception exc) {
					nsoftware.IPWorksInternal.ipwException err = new nsoftware.IPWorksInternal.ipwException(exc, -1, "An unhandled error occurred in the MessageIn event handler: " + exc.Message);
					ReportEventError(err);
					obj.FireException(err);
				}
			}
		}

		/// <summary>
		/// This event is fired when a redirection is received from the server.
		/// </summary>
		[Description("This event is fired when a redirection is received from the server.")]
		public event OnRedirectHandler OnRedirect { 
			add { sot += value; }
			remove { sot -= value; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRedirect(string location, bool[] accept) {
			if (sot != null) {
				GrpcRedirectEventArgs e = new GrpcRedirectEventArgs(location, accept[0]);
				e.Charset = obj.GetCharset();
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(sot, e);
					}
					else sot(this, e);
				}
				catch (Exception exc) {
					nsoftware.IPWorksInternal.ipwException err = new nsoftware.IPWorksInternal.ipwException(exc, -1, "An unhandled error occurred in the Redirect event handler: " + exc.Message);
					ReportEventError(err);
					obj.FireException(err);
				}
				accept[0] = e.Accept;
			}
		}

		/// <summary>
		/// Fired after the server presents its certificate to the client.
		/// </summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication { 
			add { sou += value; }
			remove { sou -= value; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (sou != null) {
				GrpcSSLServerAuthenticationEventArgs e = new GrpcSSLServerAuthenticationEventArgs(certEncoded, certSubject, certIssuer, status, accept[0]);
				e.Charset = obj.GetCharset();
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(sou, e);
					}
					else sou(this, e);
				}
				catch (Exception exc) {
					nsoftware.IPWorksInternal.ipwException err = new nsoftware.IPWorksInternal.ipwException(exc, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + exc.Message);
					ReportEventError(err);
					obj.FireException(err);
				}
				accept[0] = e.Accept;
			}
		}

		/// <summary>
		/// Shows the progress of the secure connection.
		/// </summary>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus { 
			add { sov += value; }
			remove { sov -= value; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (sov != null) {
				GrpcSSLStatusEventArgs e = new GrpcSSLStatusEventArgs(message);
				e.Charset = obj.GetCharset();
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(sov, e);
					}
					else sov(this, e);
				}
				catch (Exception exc) {
					nsoftware.IPWorksInternal.ipwException err = new nsoftware.IPWorksInternal.ipwException(exc, -1, "An unhandled error occurred in the SSLStatus event handler: " + exc.Message);
					ReportEventError(err);
					obj.FireException(err);
				}
			}
		}

		/// <summary>
		/// This event is fired when a document starts transferring (after the headers).
		/// </summary>
		[Description("This event is fired when a document starts transferring (after the headers).")]
		public event OnStartTransferHandler OnStartTransfer { 
			add { sow += value; }
			remove { sow -= value; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction) {
			if (sow != null) {
				GrpcStartTransferEventArgs e = new GrpcStartTransferEventArgs(direction);
				e.Charset = obj.GetCharset();
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(sow, e);
					}
					else sow(this, e);
				}
				catch (Exception exc) {
					nsoftware.IPWorksInternal.ipwException err = new nsoftware.IPWorksInternal.ipwException(exc, -1, "An unhandled error occurred in the StartTransfer event handler: " + exc.Message);
					ReportEventError(err);
					obj.FireException(err);
				}
			}
		}

		/// <summary>
		/// This event is fired when the HTTP status line is received from the server.
		/// </summary>
		[Description("This event is fired when the HTTP status line is received from the server.")]
		public event OnStatusHandler OnStatus { 
			add { sox += value; }
			remove { sox -= value; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStatus(string HTTPVersion, int statusCode, string description) {
			if (sox != null) {
				GrpcStatusEventArgs e = new GrpcStatusEventArgs(HTTPVersion, statusCode, description);
				e.Charset = obj.GetCharset();
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(sox, e);
					}
					else sox(this, e);
				}
				catch (Exception exc) {
					nsoftware.IPWorksInternal.ipwException err = new nsoftware.IPWorksInternal.ipwException(exc, -1, "An unhandled error occurred in the Status event handler: " + exc.Message);
					ReportEventError(err);
					obj.FireException(err);
				}
			}
		}

		/// <summary>
		/// This event is fired while a document transfers (delivers document).
		/// </summary>
		[Description("This event is fired while a document transfers (delivers document).")]
		public event OnTransferHandler OnTransfer { 
			add { soy += value; }
			remove { soy -= value; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (soy != null) {
				GrpcTransferEventArgs e = new GrpcTransferEventArgs(direction, bytesTransferred, percentDone, text);
				e.Charset = obj.GetCharset();
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(soy, e);
					}
					else soy(this, e);
				}
				catch (Exception exc) {
					nsoftware.IPWorksInternal.ipwException err = new nsoftware.IPWorksInternal.ipwException(exc, -1, "An unhandled error occurred in the Transfer event handler: " + exc.Message);
					ReportEventError(err);
					obj.FireException(err);
				}
			}
		}


		private void ReportEventError(IPWorksInternal.ipwException ce) {
			if (soq != null) {
				GrpcErrorEventArgs e = new GrpcErrorEventArgs();
				e._ErrorCode = ce.Code;
				e._Description = ce.Message;
				soq(this, e);
			}
		}




		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		[DefaultValue(null)]
		public System.Threading.SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}
		void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock(syncObj) {
				bool finished = false;
				System.Exception handlerError = null;
				invoker.Post((object obj) => {
					try {
						onEventDelegate.DynamicInvoke(this, onEventArgs);
					} catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
						finished = true;
					}
				}, null);

				while(!finished) {
					IPWorksInternal.Internal.IPWEvents.ProcessMessages(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}
		#endregion

		public delegate void OnConnectedHandler(object sender, GrpcConnectedEventArgs e);
		public delegate void OnConnectionStatusHandler(object sender, GrpcConnectionStatusEventArgs e);
		public delegate void OnDisconnectedHandler(object sender, GrpcDisconnectedEventArgs e);
		public delegate void OnEndTransferHandler(object sender, GrpcEndTransferEventArgs e);
		public delegate void OnErrorHandler(object sender, GrpcErrorEventArgs e);
		public delegate void OnLogHandler(object sender, GrpcLogEventArgs e);
		public delegate void OnMessageInHandler(object sender, GrpcMessageInEventArgs e);
		public delegate void OnRedirectHandler(object sender, GrpcRedirectEventArgs e);
		public delegate void OnSSLServerAuthenticationHandler(object sender, GrpcSSLServerAuthenticationEventArgs e);
		public delegate void OnSSLStatusHandler(object sender, GrpcSSLStatusEventArgs e);
		public delegate void OnStartTransferHandler(object sender, GrpcStartTransferEventArgs e);
		public delegate void OnStatusHandler(object sender, GrpcStatusEventArgs e);
		public delegate void OnTransferHandler(object sender, GrpcTransferEventArgs e);

	}
}
