/*
 * Wraps an AS2 receiving engine held in obj as a designer-usable component: every public property
 * and method forwards to that engine and rethrows EdiEngineException as InEDIAs2receiverException,
 * or as InEDIException for the collection properties. The engine gets this component and the
 * shared syncObj at construction, and the Fire methods raise the matching events. Each Fire method
 * builds an event-args object, copies the parameters in, invokes the handler (marshalled through
 * InvokeThrough when that control needs it), and sends handler exceptions to OnError and obj.z.
 * The constructor chooses one of four license paths. Each public method calls n.s once while
 * rtk_pass is still false.
 */
namespace nsoftware.InEDI {
	using System;
	using System.ComponentModel;
	using System.Web;
	using System.Windows.Forms;

	using ibe160C;



	/// <summary>
	/// DefaultEvent makes OnSSLStatus the event the designer opens by default. LicenseProvider
	/// names the provider that LicenseManager.Validate consults in the constructor's runtime
	/// branches.
	/// </summary>
	[ DefaultEvent("OnSSLStatus"),
	LicenseProvider(typeof(As2receiverExtraValues))
	]

	public class As2receiver :
		System.ComponentModel.Component, Iuw , JS {

		/// <summary>
		/// Engine that holds all receiver state; every property accessor and public method
		/// dereferences it, so it must be non-null for any of them to work.
		/// </summary>
		private As2ReceiverEngine obj;
		/// <summary>
		/// Lock object shared with the engine. Each Fire method holds it while it waits for a
		/// marshalled handler to finish, and passes it to wx.J on each wait step.
		/// </summary>
		private Object syncObj;

		/// <summary>
		/// One static key is used for both LockContext and UnlockContext, because LicenseManager
		/// only unlocks the context with the same object that locked it.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		
		private static Object httpCtx = null;
		private static Object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Returns httpCtx when it is set and otherwise the base lookup. Any exception becomes
		/// null, so the constructor's branch test cannot throw from here.
		/// </summary>
		private static Object GetHttpContext() {
			
			
			try {
				return httpCtx ?? As2receiver.GetHttpContextBase();
			} catch { return null; }
		}

		/// <summary>
		/// The shorter constructors pass null for the container or key they lack, so all setup
		/// happens in the four-argument constructor.
		/// </summary>
		public As2receiver() : this(null, null) {}
		public As2receiver(String rtk) : this(null, rtk) {}
		public As2receiver(System.ComponentModel.IContainer container) : this(container, null) {}
		
		/// <summary>
		/// Becomes true once a license step has run. Each public method checks it and calls n.s
		/// with rtk the first time it finds it false.
		/// </summary>
		private bool rtk_pass = false;
		
		/// <summary>
		/// Order matters: the engine is built and given empty directory and header values before
		/// licensing, so properties work even when the later license step runs lazily from a public
		/// method.
		/// </summary>
		public As2receiver(System.ComponentModel.IContainer container, String rtk) {
			// Adding to the container means disposing the container disposes this component, which
			// reaches MyDispose through Dispose(bool).
			if (container != null) container.Add(this);
			LicenseContext ctxt;
			try {
				syncObj = new Object();
				obj = new As2ReceiverEngine(this, syncObj);
				// Empty values set the incoming, log and restart directories and the raw header
				// string to a known starting state. A EdiEngineException thrown while building obj is swallowed,
				// so obj can be null afterwards and later calls would fail on it.
				obj.SetIncomingDirectory("");
				obj.SetLogDirectory("");
				obj.SetRequestHeadersString("");
				obj.SetRestartDirectory("");
			} catch (EdiEngineException) {}
			// When um.T() is true, no license call runs here and rtk_pass is set, so later public
			// methods skip n.s as well.
			if (um.T()) { //designmode
				rtk_pass = true;
			}
			else {
				// A key passed in is kept in rtk, so RuntimeLicense returns it, and it is handed
				// to n.s at once; rtk_pass is then true.
				if (rtk != null) {
					this.rtk = rtk;
					n.s(92, typeof(As2receiver), rtk);
					rtk_pass = true;
				}
				else if ((As2receiver.GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
					// CurrentContext is process-wide, so the swap is done under a lock on the
					// LicenseManager type. The finally block always restores the saved ctxt and
					// releases licenseManagerLock, even when Validate throws. rtk_pass stays false
					// here, so the first public method call still runs n.s.
					lock(typeof(LicenseManager)) {
						ctxt = LicenseManager.CurrentContext;
						try
						{
							// The context is replaced with a new f for the duration of Validate
							// only.
							LicenseManager.CurrentContext = new f();
							LicenseManager.LockContext(licenseManagerLock);
	
							LicenseManager.Validate(typeof(As2receiver), this);
						}
						catch (Exception) { }
						finally
						{
							LicenseManager.UnlockContext(licenseManagerLock);
							LicenseManager.CurrentContext = ctxt;
						}
					}
				}
				else {
					// In this fallback, Validate's result is kept in lob so MyDispose can release
					// it. An exception from Validate is not caught and leaves the constructor.
					// rtk_pass stays false, so n.s also runs on the first public method call.
					lob = LicenseManager.Validate(typeof(As2receiver), this);
				}
				
			}
		}
		
		/// <summary>
		/// Releases the license first, then the engine. lob is set to null so a second call does
		/// not dispose it again.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		#region Properties
		
		/// <summary>
		/// Runtime key, either passed to the constructor or set through RuntimeLicense; n.s
		/// receives it from the public methods.
		/// </summary>
		String rtk;

		[DefaultValue(""), Category("AS2Receiver"), Description("Runtime license key (derived automatically from the development license)."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public String RuntimeLicense {
			// An empty or null rtk is filled from n.E and cached, so later reads return the same
			// key without calling n.E again. A failure is swallowed and the getter returns ""
			// rather than null. The day count that n.E fills through ref is not used.
			get { 
				if ((rtk == null) || (rtk.Length <= 0)) {
					try {
						int nRuntimeDays = 0;
						rtk = n.E(92, typeof(As2receiver), ref nRuntimeDays);
					}
					catch (Exception) {}
					return (rtk == null) ? "" : rtk;
				}
				else return rtk;
			}
			// A null or empty value leaves the current key unchanged. "-" is stored first and then
			// cleared to null, so the next get asks n.E again. Example: set "ABC" gives "ABC"; set
			// "" still gives "ABC"; set "-" then get returns n.E's result, or "" if it fails.
			set {
				if ((value != null) && (value.Length > 0)) rtk = value;
				if (value == "-") rtk = null;
			}
		}
		#endregion
		
		/// <summary>
		/// License object from the fallback Validate path; it is null on every other path and after
		/// MyDispose.
		/// </summary>
		License lob;

		/// <summary>
		/// The try/finally ensures base.Dispose runs even when releasing the license or the engine
		/// throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
	                
		}

        /// <summary>
        /// The getter returns fixed text. The setter ignores its value so that designer code
        /// assigning the property has no effect.
        /// </summary>
        [DefaultValue("EDI Integrator 2016 - www.nsoftware.com"), Description("Information about the component. Click to visit the product web page."), ParenthesizePropertyName(true), Editor(typeof(AboutAs2receiverTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public String About {
            get { return "EDI Integrator 2016 [Build 7259]"; }
            set { /* do nothing */ }
        }



        #region Events

        /// <summary>
        /// Each event below is raised only from its Fire method, with this component as sender.
        /// </summary>
        public delegate void OnCEMRequestHandler(object sender, As2receiverCEMRequestEventArgs e);
		[Description("Fired when a Certificate Exchange Messaging (CEM) request is received.")]
		public event OnCEMRequestHandler OnCEMRequest;

		public delegate void OnCEMResponseHandler(object sender, As2receiverCEMResponseEventArgs e);
		[Description("Fired when a Certificate Exchange Messaging (CEM) response is received.")]
		public event OnCEMResponseHandler OnCEMResponse;

		public delegate void OnEDIDataInfoHandler(object sender, As2receiverEDIDataInfoEventArgs e);
		[Description("Fired when processing an incoming message.")]
		public event OnEDIDataInfoHandler OnEDIDataInfo;

		public delegate void OnErrorHandler(object sender, As2receiverErrorEventArgs e);
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;

		public delegate void OnLogHandler(object sender, As2receiverLogEventArgs e);
		[Description("Fires with log information during processing.")]
		public event OnLogHandler OnLog;

		public delegate void OnRecipientInfoHandler(object sender, As2receiverRecipientInfoEventArgs e);
		[Description("Fired for each recipient certificate of the encrypted message.")]
		public event OnRecipientInfoHandler OnRecipientInfo;

		public delegate void OnSignerCertInfoHandler(object sender, As2receiverSignerCertInfoEventArgs e);
		[Description("Fired during verification of the signed message.")]
		public event OnSignerCertInfoHandler OnSignerCertInfo;

		public delegate void OnSSLServerAuthenticationHandler(object sender, As2receiverSSLServerAuthenticationEventArgs e);
		[Description("For asynchronous HTTPS MDNs, fired after the server presents its certificate.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

		public delegate void OnSSLStatusHandler(object sender, As2receiverSSLStatusEventArgs e);
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;

		#endregion

		#region Runtime Properties
		

		/// <summary>
		/// Control used to marshal event handlers onto its thread; when null, handlers run on
		/// whatever thread called the Fire method.
		/// </summary>
		Control invoker = null;

		/// <summary>
		/// When set, a Fire method called off the control's thread runs the handler through
		/// BeginInvoke and waits for it. Called on the control's thread, the handler runs directly.
		/// </summary>
		[ Description("If set to a valid Control, all event calls are synchronized through it."), DefaultValue(null), Browsable(true) ]
		public Control InvokeThrough {
			get {
				return invoker;
			}
			set {
				invoker = value;
			}
		}

		[ Description("Gets or sets an object that can be used to synchronize access to this component."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
		public object SyncRoot {
            get {
                return obj.GetEncryptionAlgorithm();
            }
            set {
                obj.P(value);
            }
        }
		#endregion

		/// <summary>
		/// Raises OnCEMRequest. Like every Fire method here, it does nothing when no handler is
		/// attached. A handler exception does not propagate: it is reported to OnError and to
		/// obj.z.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCEMRequest(string requestId, string as2From)  {
			if (OnCEMRequest != null) {
				As2receiverCEMRequestEventArgs arg = new As2receiverCEMRequestEventArgs();
				arg.Charset = obj.GetAS2From();
				// assign parameter properties to event args
				arg._RequestId = requestId;
				arg._As2From = as2From;
				// Marshalled path: BeginInvoke queues the handler, then the loop calls
				// wx.J(syncObj, 10) until IsCompleted. EndInvoke then rethrows any handler
				// exception on this thread, so the catch below sees it in both paths.
				try {
					if (invoker != null) {
						if (invoker.InvokeRequired) {
							lock(syncObj) {
								IAsyncResult ar = invoker.BeginInvoke(OnCEMRequest, new object[]{this, arg});
								while (!ar.IsCompleted) {
									wx.J(syncObj, 10);
								}
								invoker.EndInvoke(ar);
							}
						}
						else OnCEMRequest(this, arg);
					}
					else OnCEMRequest(this, arg);
				}
				catch (Exception ec) {
					// The handler's exception is wrapped with code -1 and a prefixed message.
					// OnError is raised directly on the current thread, without InvokeThrough
					// marshalling, and then pex is passed to obj.z.
					EdiEngineException pex = new EdiEngineException(ec, -1, "External application error: " + ec.Message);
					if(OnError != null) {
						As2receiverErrorEventArgs errarg = new As2receiverErrorEventArgs();
						errarg._ErrorCode = pex.U();
						errarg._Description = pex.w();
						OnError(this, errarg);
					}
					obj.z(pex);
				}
        	}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCEMResponse(string requestId, string as2From)  {
			if (OnCEMResponse != null) {
				As2receiverCEMResponseEventArgs arg = new As2receiverCEMResponseEventArgs();
				arg.Charset = obj.GetAS2From();
				// assign parameter properties to event args
				arg._RequestId = requestId;
				arg._As2From = as2From;
				try {
					if (invoker != null) {
						if (invoker.InvokeRequired) {
							lock(syncObj) {
								IAsyncResult ar = invoker.BeginInvoke(OnCEMResponse, new object[]{this, arg});
								while (!ar.IsCompleted) {
									wx.J(syncObj, 10);
								}
								invoker.EndInvoke(ar);
							}
						}
						else OnCEMResponse(this, arg);
					}
					else OnCEMResponse(this, arg);
				}
				catch (Exception ec) {
					EdiEngineException pex = new EdiEngineException(ec, -1, "External application error: " + ec.Message);
					if(OnError != null) {
						As2receiverErrorEventArgs errarg = new As2receiverErrorEventArgs();
						errarg._ErrorCode = pex.U();
						errarg._Description = pex.w();
						OnError(this, errarg);
					}
					obj.z(pex);
				}
        	}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEDIDataInfo(string name, string dataType, bool[] duplicate)  {
			if (OnEDIDataInfo != null) {
				As2receiverEDIDataInfoEventArgs arg = new As2receiverEDIDataInfoEventArgs();
				arg.Charset = obj.GetAS2From();
				// assign parameter properties to event args
				arg._Name = name;
				arg._DataType = dataType;
				arg._Duplicate = duplicate[0];
				try {
					if (invoker != null) {
						if (invoker.InvokeRequired) {
							lock(syncObj) {
								IAsyncResult ar = invoker.BeginInvoke(OnEDIDataInfo, new object[]{this, arg});
								while (!ar.IsCompleted) {
									wx.J(syncObj, 10);
								}
								invoker.EndInvoke(ar);
							}
						}
						else OnEDIDataInfo(this, arg);
					}
					else OnEDIDataInfo(this, arg);
				}
				catch (Exception ec) {
					EdiEngineException pex = new EdiEngineException(ec, -1, "External application error: " + ec.Message);
					if(OnError != null) {
						As2receiverErrorEventArgs errarg = new As2receiverErrorEventArgs();
						errarg._ErrorCode = pex.U();
						errarg._Description = pex.w();
						OnError(this, errarg);
					}
					obj.z(pex);
				}
				// Copy-back reached after success or a caught failure. Example: the engine passes
				// {false} and the handler sets Duplicate true, so duplicate[0] is true on return.
				// With no handler attached, this line is skipped and the array is left as it was.
				duplicate[0] = arg._Duplicate;
        	}
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)  {
			if (OnError != null) {
				As2receiverErrorEventArgs arg = new As2receiverErrorEventArgs();
				arg.Charset = obj.GetAS2From();
				// assign parameter properties to event args
				arg._ErrorCode = errorCode;
				arg._Description = description;
				try {
					if (invoker != null) {
						if (invoker.InvokeRequired) {
							lock(syncObj) {
								IAsyncResult ar = invoker.BeginInvoke(OnError, new object[]{this, arg});
								while (!ar.IsCompleted) {
									wx.J(syncObj, 10);
								}
								invoker.EndInvoke(ar);
							}
						}
						else OnError(this, arg);
					}
					else OnError(this, arg);
				}
				catch (Exception ec) {
					EdiEngineException pex = new EdiEngineException(ec, -1, "External application error: " + ec.Message);
					obj.z(pex);
				}
        	}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(string logType, byte[] logMessage)  {
			if (OnLog != null) {
				As2receiverLogEventArgs arg = new As2receiverLogEventArgs();
				arg.Charset = obj.GetAS2From();
				// assign parameter properties to event args
				arg._LogType = logType;
				arg._LogMessageB = logMessage;
				try {
					if (invoker != null) {
						if (invoker.InvokeRequired) {
							lock(syncObj) {
								IAsyncResult ar = invoker.BeginInvoke(OnLog, new object[]{this, arg});
								while (!ar.IsCompleted) {
									wx.J(syncObj, 10);
								}
								invoker.EndInvoke(ar);
							}
						}
						else OnLog(this, arg);
					}
					else OnLog(this, arg);
				}
				catch (Exception ec) {
					EdiEngineException pex = new EdiEngineException(ec, -1, "External application error: " + ec.Message);
					if(OnError != null) {
						As2receiverErrorEventArgs errarg = new As2receiverErrorEventArgs();
						errarg._ErrorCode = pex.U();
						errarg._Description = pex.w();
						OnError(this, errarg);
					}
					obj.z(pex);
				}
        	}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRecipientInfo(string issuer, string serialNumber, string encryptionAlgorithm)  {
			if (OnRecipientInfo != null) {
				As2receiverRecipientInfoEventArgs arg = new As2receiverRecipientInfoEventArgs();
				arg.Charset = obj.GetAS2From();
				// assign parameter properties to event args
				arg._Issuer = issuer;
				arg._SerialNumber = serialNumber;
				arg._EncryptionAlgorithm = encryptionAlgorithm;
				try {
					if (invoker != null) {
						if (invoker.InvokeRequired) {
							lock(syncObj) {
								IAsyncResult ar = invoker.BeginInvoke(OnRecipientInfo, new object[]{this, arg});
								while (!ar.IsCompleted) {
									wx.J(syncObj, 10);
								}
								invoker.EndInvoke(ar);
							}
						}
						else OnRecipientInfo(this, arg);
					}
					else OnRecipientInfo(this, arg);
				}
				catch (Exception ec) {
					EdiEngineException pex = new EdiEngineException(ec, -1, "External application error: " + ec.Message);
					if(OnError != null) {
						As2receiverErrorEventArgs errarg = new As2receiverErrorEventArgs();
						errarg._ErrorCode = pex.U();
						errarg._Description = pex.w();
						OnError(this, errarg);
					}
					obj.z(pex);
				}
        	}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignerCertInfo(string issuer, string serialNumber)  {
			if (OnSignerCertInfo != null) {
				As2receiverSignerCertInfoEventArgs arg = new As2receiverSignerCertInfoEventArgs();
				arg.Charset = obj.GetAS2From();
				// assign parameter properties to event args
				arg._Issuer = issuer;
				arg._SerialNumber = serialNumber;
				try {
					if (invoker != null) {
						if (invoker.InvokeRequired) {
							lock(syncObj) {
								IAsyncResult ar = invoker.BeginInvoke(OnSignerCertInfo, new object[]{this, arg});
								while (!ar.IsCompleted) {
									wx.J(syncObj, 10);
								}
								invoker.EndInvoke(ar);
							}
						}
						else OnSignerCertInfo(this, arg);
					}
					else OnSignerCertInfo(this, arg);
				}
				catch (Exception ec) {
					EdiEngineException pex = new EdiEngineException(ec, -1, "External application error: " + ec.Message);
					if(OnError != null) {
						As2receiverErrorEventArgs errarg = new As2receiverErrorEventArgs();
						errarg._ErrorCode = pex.U();
						errarg._Description = pex.w();
						OnError(this, errarg);
					}
					obj.z(pex);
				}
        	}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)  {
			if (OnSSLServerAuthentication != null) {
				As2receiverSSLServerAuthenticationEventArgs arg = new As2receiverSSLServerAuthenticationEventArgs();
				arg.Charset = obj.GetAS2From();
				// assign parameter properties to event args
				arg._CertEncodedB = certEncoded;
				arg._CertSubject = certSubject;
				arg._CertIssuer = certIssuer;
				arg._Status = status;
				arg._Accept = accept[0];
				try {
					if (invoker != null) {
						if (invoker.InvokeRequired) {
							lock(syncObj) {
								IAsyncResult ar = invoker.BeginInvoke(OnSSLServerAuthentication, new object[]{this, arg});
								while (!ar.IsCompleted) {
									wx.J(syncObj, 10);
								}
								invoker.EndInvoke(ar);
							}
						}
						else OnSSLServerAuthentication(this, arg);
					}
					else OnSSLServerAuthentication(this, arg);
				}
				catch (Exception ec) {
					EdiEngineException pex = new EdiEngineException(ec, -1, "External application error: " + ec.Message);
					if(OnError != null) {
						As2receiverErrorEventArgs errarg = new As2receiverErrorEventArgs();
						errarg._ErrorCode = pex.U();
						errarg._Description = pex.w();
						OnError(this, errarg);
					}
					obj.z(pex);
				}
				// Example: the engine passes {false} and the handler sets Accept true, so
				// accept[0] is true on return. With no handler attached, the array is left as it
				// was.
				accept[0] = arg._Accept;
        	}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message)  {
			if (OnSSLStatus != null) {
				As2receiverSSLStatusEventArgs arg = new As2receiverSSLStatusEventArgs();
				arg.Charset = obj.GetAS2From();
				// assign parameter properties to event args
				arg._Message = message;
				try {
					if (invoker != null) {
						if (invoker.InvokeRequired) {
							lock(syncObj) {
								IAsyncResult ar = invoker.BeginInvoke(OnSSLStatus, new object[]{this, arg});
								while (!ar.IsCompleted) {
									wx.J(syncObj, 10);
								}
								invoker.EndInvoke(ar);
							}
						}
						else OnSSLStatus(this, arg);
					}
					else OnSSLStatus(this, arg);
				}
				catch (Exception ec) {
					EdiEngineException pex = new EdiEngineException(ec, -1, "External application error: " + ec.Message);
					if(OnError != null) {
						As2receiverErrorEventArgs errarg = new As2receiverErrorEventArgs();
						errarg._ErrorCode = pex.U();
						errarg._Description = pex.w();
						OnError(this, errarg);
					}
					obj.z(pex);
				}
        	}
		}
		#region Public Properties
		/// <summary>
		/// Each get builds a new list over the engine's attachments. Engine errors surface as
		/// InEDIException here, not as the receiver-specific exception type.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Description("Collection of files attached to the current message."), Category("AS2Receiver")]
		public EDIAttachmentList Attachments {
			get {
				try {
					return new EDIAttachmentList(obj.GetAttachments(), true);
				}
				catch (EdiEngineException e) {
					throw new InEDIException(e);
				}
			}
		}

		[Description("A collection of Certificate Exchange Messaging (CEM) details."), Category("AS2Receiver"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CEMDetailList CEMDetails {
			get {
				try {
					return new CEMDetailList(obj.GetCEMDetails(), false);
				}
				catch (EdiEngineException e) {
					throw new InEDIException(e);
				}
			}
		}

		/// <summary>
		/// The getter wraps the engine's certificate object, or returns null when the engine has
		/// none. The setter unwraps its value, and null passes to the engine as null.
		/// </summary>
		[Description("The decryption and receipt signing certificate."), Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), Category("AS2Receiver")]
		public Certificate Certificate {
			get {
				try {
					ibe160C.CertificateObject temp = obj.GetCertificate();
					return (temp != null) ? new Certificate(temp) : null;
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
			set {
				try {
					obj.SetCertificate((value != null) ? value.Unwrap(): null);
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCertificate() {
			return this.Certificate != null;
		}

		[Browsable(true), Description("The EDI data sent in Request ."), ReadOnly(true), Category("AS2Receiver"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public EDIData EDIData {
			get {
				try {
					ibe160C.Ivx temp = obj.GetEDIData();
					return (temp != null) ? new EDIData(temp) : null;
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeEDIData() {
			return false;
		}

		[Description("A set of properties related to firewall access."), Category("AS2Receiver"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Firewall Firewall {
			get {
				try {
					ibe160C.FirewallSettings temp = obj.GetFirewall();
					return (temp != null) ? new Firewall(temp) : null;
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
			set {
				try {
					obj.SetFirewall((value != null) ? value.Unwrap(): null);
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return this.Firewall != null;
		}

		[Browsable(true), Description("The MDN-based receipt generated by the component."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("AS2Receiver")]
		public MDNReceipt MDNReceipt {
			get {
				try {
					ibe160C.Ilx temp = obj.GetMDNReceipt();
					return (temp != null) ? new MDNReceipt(temp) : null;
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
			set {
				try {
					obj.SetMDNReceipt((value != null) ? value.Unwrap(): null);
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeMDNReceipt() {
			return this.MDNReceipt != null;
		}

		[Description("The HTTP headers in the AS2 request."), Browsable(true), Category("AS2Receiver"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public HeaderList RequestHeaders {
			get {
				try {
					return new HeaderList(obj.GetRequestHeaders(), false);
				}
				catch (EdiEngineException e) {
					throw new InEDIException(e);
				}
			}
		}

		[Description("The rollover decryption and receipt signing certificate."), Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("AS2Receiver"), Browsable(true)]
		public Certificate RolloverCertificate {
			get {
				try {
					ibe160C.CertificateObject temp = obj.GetRolloverCertificate();
					return (temp != null) ? new Certificate(temp) : null;
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
			set {
				try {
					obj.SetRolloverCertificate((value != null) ? value.Unwrap(): null);
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRolloverCertificate() {
			return this.RolloverCertificate != null;
		}

		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor)), Description("Your trading partner's certificate."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("AS2Receiver")]
		public Certificate SignerCert {
			get {
				try {
					ibe160C.CertificateObject temp = obj.GetSignerCert();
					return (temp != null) ? new Certificate(temp) : null;
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
			set {
				try {
					obj.SetSignerCert((value != null) ? value.Unwrap(): null);
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSignerCert() {
			return this.SignerCert != null;
		}

		[Description("For sending HTTPS asynchronous MDNs, a server certificate to unconditionally accept."), Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), Category("AS2Receiver")]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					ibe160C.CertificateObject temp = obj.GetSSLAcceptServerCert();
					return (temp != null) ? new Certificate(temp) : null;
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
			set {
				try {
					obj.SetSSLAcceptServerCert((value != null) ? value.Unwrap(): null);
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return this.SSLAcceptServerCert != null;
		}

		[Description("The certificate used for client authentication."), Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("AS2Receiver"), Browsable(true)]
		public Certificate SSLCert {
			get {
				try {
					ibe160C.CertificateObject temp = obj.GetSSLCert();
					return (temp != null) ? new Certificate(temp) : null;
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
			set {
				try {
					obj.SetSSLCert((value != null) ? value.Unwrap(): null);
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return this.SSLCert != null;
		}

		[DefaultValue(""), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), Description("The AS2 Identifier of the sending system."), Category("AS2Receiver")]
		public string AS2From {
			get {
				try {
					return obj.GetAS2From();
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
		}

		[DefaultValue(""), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), Description("The AS2 Identifier of the receiving system."), Category("AS2Receiver")]
		public string AS2To {
			get {
				try {
					return obj.GetAS2To();
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
		}

		[DefaultValue(As2receiverCompressionFormats.cfNone), ReadOnly(true), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The compression format used on the incoming message."), Category("AS2Receiver")]
		public As2receiverCompressionFormats CompressionFormat {
			get {
				try {
					// The engine value is cast to the enum. A value with no named member passes
					// through the cast unchanged rather than failing.
					return (As2receiverCompressionFormats) obj.GetCompressionFormat();
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
		}

		[DefaultValue(""), Category("AS2Receiver"), Browsable(true), Description("The directory to be used to store incoming messages.")]
		public string IncomingDirectory {
			get {
				try {
					return obj.GetIncomingDirectory();
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
			set {
				try {
					obj.SetIncomingDirectory( value);
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
		}

		[DefaultValue(""), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted."), Category("AS2Receiver")]
		public string LocalHost {
			get {
				try {
					return obj.GetLocalHost();
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
			set {
				try {
					obj.SetLocalHost( value);
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
		}

		[DefaultValue(""), Category("AS2Receiver"), Browsable(true), Description("The path to a directory for logging.")]
		public string LogDirectory {
			get {
				try {
					return obj.GetLogDirectory();
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
			set {
				try {
					obj.SetLogDirectory( value);
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
		}

		[DefaultValue(""), Category("AS2Receiver"), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The log file written."), Browsable(true)]
		public string LogFile {
			get {
				try {
					return obj.GetLogFile();
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
		}

		[DefaultValue(""), Category("AS2Receiver"), ReadOnly(true), Browsable(true), Description("The recipient for the Message Disposition Notification (MDN)."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MDNTo {
			get {
				try {
					return obj.GetMDNTo();
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
		}

		[DefaultValue(""), Category("AS2Receiver"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), Browsable(true), Description("The message ID of the incoming message.")]
		public string MessageId {
			get {
				try {
					return obj.GetMessageId();
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
		}

		[DefaultValue(""), Category("AS2Receiver"), Description("A URL indicating how the receipt is to be delivered."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), Browsable(true)]
		public string ReceiptDeliveryOption {
			get {
				try {
					return obj.GetReceiptDeliveryOption();
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
		}

		[Browsable(false), Description("The HTTP request to be processed."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("AS2Receiver")]
		public byte[] RequestB {
			get {
				try {
					return obj.GetRequestB();
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
			set {
				try {
					obj.SetRequestB(((value == null) ? (byte[])null : (byte[])value.Clone()));
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
		}

		[Browsable(false), Description("The HTTP request to be processed."), Category("AS2Receiver"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue("")]
		public string Request {
			get {
				try {
					// The text view converts the stored request bytes using the value from
					// obj.GetAS2From(). A string set and read back can therefore differ if that conversion
					// cannot represent every character.
					return ibe160C.Kb.U(obj.GetRequestB(), obj.GetAS2From());
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
			// The setter converts the string with Kb.b, using the same GetAS2From argument as the
			// getter, and stores the result as the request bytes.
			set {
				try {
					
		            obj.SetRequestB(ibe160C.Kb.b(value, obj.GetAS2From()));
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
		}
		
        /// <summary>
        /// Sets the request from part of an array. Pb.o receives the array, offset and length, and
        /// its result becomes the request bytes.
        /// </summary>
        public void SetRequest(byte[] value, int offset, int length) {
            try {
                obj.SetRequestB(ibe160C.Pb.o(value, offset, length));
            }
			catch (EdiEngineException e) {
				throw new InEDIAs2receiverException(e);
			}
        }

		[Category("AS2Receiver"), Description("The HTTP headers in the AS2 request."), DefaultValue(""), Browsable(true)]
		public string RequestHeadersString {
			get {
				try {
					return obj.GetRequestHeadersString();
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
			set {
				try {
					obj.SetRequestHeadersString( value);
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
		}

		[Description("The directory to log cached files when using AS2 restart functionality."), Browsable(true), DefaultValue(""), Category("AS2Receiver")]
		public string RestartDirectory {
			get {
				try {
					return obj.GetRestartDirectory();
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
			set {
				try {
					obj.SetRestartDirectory( value);
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
		}

		[Category("AS2Receiver"), Description("The result of invoking ParseRequest ."), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(0), Browsable(true)]
		public int ScanResult {
			get {
				try {
					return obj.GetScanResult();
				}
				catch (EdiEngineException e) {
					throw new InEDIAs2receiverException(e);
				}
			}
		}

		#endregion
		#region Public Methods
/// <summary>
/// Each public method first runs the n.s step if rtk_pass is false. That call sits outside the try,
/// so its exceptions are not wrapped. If it throws, rtk_pass stays false and the next call tries
/// again.
/// </summary>
public void AckRequest() {
	if (!rtk_pass) { n.s(92, typeof(As2receiver), rtk); rtk_pass = true; }
	try {
		obj.AckRequest();
	}
	catch (EdiEngineException e) {
		throw new InEDIAs2receiverException(e);
	}
}

/// <summary>
/// Apart from "NodeID", the string reaches the engine through its um view, and engine errors are
/// wrapped like the other methods.
/// </summary>
public string Config(string configurationString) {
	if (!rtk_pass) { n.s(92, typeof(As2receiver), rtk); rtk_pass = true; }
	// "NodeID" is answered locally by J.m and never reaches obj.Config.
	if (configurationString == "NodeID") {
		return J.m();
	}
	try {
		return ((um)obj).Config(configurationString);
	}
	catch (EdiEngineException e) {
		throw new InEDIAs2receiverException(e);
	}
}

/// <summary>
/// All three strings are passed to the engine unchanged; errors are wrapped as
/// InEDIAs2receiverException.
/// </summary>
public void CreateMDNReceipt(string headers, string MDN, string message) {
	if (!rtk_pass) { n.s(92, typeof(As2receiver), rtk); rtk_pass = true; }
	try {
		obj.CreateMDNReceipt(headers, MDN, message);
	}
	catch (EdiEngineException e) {
		throw new InEDIAs2receiverException(e);
	}
}

/// <summary>
/// Pass-through to the engine's ParseRequest; ScanResult exposes the engine's result value.
/// </summary>
public void ParseRequest() {
	if (!rtk_pass) { n.s(92, typeof(As2receiver), rtk); rtk_pass = true; }
	try {
		obj.ParseRequest();
	}
	catch (EdiEngineException e) {
		throw new InEDIAs2receiverException(e);
	}
}

/// <summary>
/// Pass-through; Fire methods may run on the calling thread during this call, or through
/// InvokeThrough.
/// </summary>
public void ProcessRequest() {
	if (!rtk_pass) { n.s(92, typeof(As2receiver), rtk); rtk_pass = true; }
	try {
		obj.ProcessRequest();
	}
	catch (EdiEngineException e) {
		throw new InEDIAs2receiverException(e);
	}
}

/// <summary>
/// Pass-through to the engine's restart handling; RestartDirectory is the engine setting for cached
/// files.
/// </summary>
public void ProcessRestartRequest() {
	if (!rtk_pass) { n.s(92, typeof(As2receiver), rtk); rtk_pass = true; }
	try {
		obj.ProcessRestartRequest();
	}
	catch (EdiEngineException e) {
		throw new InEDIAs2receiverException(e);
	}
}

/// <summary>
/// Pass-through; the engine receives no argument, so any request it reads comes from its own state.
/// </summary>
public void ReadRequest() {
	if (!rtk_pass) { n.s(92, typeof(As2receiver), rtk); rtk_pass = true; }
	try {
		obj.ReadRequest();
	}
	catch (EdiEngineException e) {
		throw new InEDIAs2receiverException(e);
	}
}

/// <summary>
/// Pass-through. It does not touch rtk, lob, invoker or rtk_pass, which live in this wrapper.
/// </summary>
public void Reset() {
	if (!rtk_pass) { n.s(92, typeof(As2receiver), rtk); rtk_pass = true; }
	try {
		obj.Reset();
	}
	catch (EdiEngineException e) {
		throw new InEDIAs2receiverException(e);
	}
}

/// <summary>
/// The receipt bytes and headers are forwarded without a copy step here, unlike the RequestB
/// setter.
/// </summary>
public void SendAsyncMDN(string remoteURL, byte[] MDNReceipt, string MDNReceiptHeaders) {
	if (!rtk_pass) { n.s(92, typeof(As2receiver), rtk); rtk_pass = true; }
	try {
		obj.SendAsyncMDN(remoteURL, MDNReceipt, MDNReceiptHeaders);
	}
	catch (EdiEngineException e) {
		throw new InEDIAs2receiverException(e);
	}
}

/// <summary>
/// Pass-through to the engine's SendResponse.
/// </summary>
public void SendResponse() {
	if (!rtk_pass) { n.s(92, typeof(As2receiver), rtk); rtk_pass = true; }
	try {
		obj.SendResponse();
	}
	catch (EdiEngineException e) {
		throw new InEDIAs2receiverException(e);
	}
}

/// <summary>
/// The stream is handed to the engine as given. Its position and disposal are left to the caller
/// and the engine.
/// </summary>
public void SetRequestStream(System.IO.Stream inputStream) {
	if (!rtk_pass) { n.s(92, typeof(As2receiver), rtk); rtk_pass = true; }
	try {
		obj.SetRequestStream(inputStream);
	}
	catch (EdiEngineException e) {
		throw new InEDIAs2receiverException(e);
	}
}

/// <summary>
/// The profile string is forwarded to the engine unchanged.
/// </summary>
public void SetTPInfo(string profile) {
	if (!rtk_pass) { n.s(92, typeof(As2receiver), rtk); rtk_pass = true; }
	try {
		obj.SetTPInfo(profile);
	}
	catch (EdiEngineException e) {
		throw new InEDIAs2receiverException(e);
	}
}
		#endregion
	}
}
