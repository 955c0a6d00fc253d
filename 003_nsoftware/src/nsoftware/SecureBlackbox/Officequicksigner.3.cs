using System;
using System.ComponentModel;
using System.IO;
using System.Drawing.Design;
using System.Windows.Forms;
namespace nsoftware.SecureBlackbox {
	/// <summary>
    /// Provides methods to quick sign Office documents.
	/// </summary>
	[DefaultEvent("OnNotification")]
	[LicenseProvider(typeof(OfficequicksignerExtraValues))]
	public class Officequicksigner : System.ComponentModel.Component, IDisposable, SecureBlackbox.Base.IOfficeQuickSignerSink, SecureBlackbox.Base.ISink {

		private SecureBlackbox.Base.SBOfficeQuickSignerOST obj;
		private object syncObj;
		private string rtk;
		private Control invoker;

		#region Event declarations

		public delegate void OnSupercoreInterceptHandler (object sender, OfficequicksignerSupercoreInterceptEventArgs e);
		/// <summary>
		/// Allows to work with underlying SBB component.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		public delegate void OnErrorHandler (object sender, OfficequicksignerErrorEventArgs e);
		/// <summary>
		/// Information about errors during signing.
		/// </summary>
		[Description("Information about errors during signing.")]
		public event OnErrorHandler OnError;
		public delegate void OnExternalSignHandler (object sender, OfficequicksignerExternalSignEventArgs e);
		/// <summary>
		/// Handles remote or external signing initiated by the SignExternal method or other source.
		/// </summary>
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;
		public delegate void OnNotificationHandler (object sender, OfficequicksignerNotificationEventArgs e);
		/// <summary>
		/// This event notifies the application about an underlying control flow event.
		/// </summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		#endregion

		#region Event firing methods

		/// <summary>
		/// This method raises the OnSupercoreIntercept event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept != null) {
				OfficequicksignerSupercoreInterceptEventArgs e = new OfficequicksignerSupercoreInterceptEventArgs();
				e.Charset = obj.getCharset();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					if ((invoker != null) && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnSupercoreIntercept, new object[]{this, e});
							while (!ar.IsCompleted) {
								SecureBlackbox.Base.SBThreadUtils.Wait(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					} else {
						OnSupercoreIntercept(this, e);
					}
				} catch (Exception e2) {
					SecureBlackbox.Base.SBException ex = new SecureBlackbox.Base.SBException(e2, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + e2.Message);
					if (OnError != null) {
						OfficequicksignerErrorEventArgs errArgs = new OfficequicksignerErrorEventArgs();
						errArgs._ErrorCode = ex.Code;
						errArgs._Description = ex.Message;
						OnError(this, errArgs);
					}
					obj.NotifyError(ex);
				}
			}
		}

		/// <summary>
		/// This method raises the Error event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				OfficequicksignerErrorEventArgs e = new OfficequicksignerErrorEventArgs();
				e.Charset = obj.getCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if ((invoker != null) && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnError, new object[]{this, e});
							while (!ar.IsCompleted) {
								SecureBlackbox.Base.SBThreadUtils.Wait(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					} else {
						OnError(this, e);
					}
				} catch (Exception e2) {
					SecureBlackbox.Base.SBException ex = new SecureBlackbox.Base.SBException(e2, -1, "An unhandled error occurred in the Error event handler: " + e2.Message);
					obj.NotifyError(ex);
				}
			}
		}

		/// <summary>
		/// This method raises the ExternalSign event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign != null) {
				OfficequicksignerExternalSignEventArgs e = new OfficequicksignerExternalSignEventArgs();
				e.Charset = obj.getCharset();
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				e._SignedData = signedData[0];
				try {
					if ((invoker != null) && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnExternalSign, new object[]{this, e});
							while (!ar.IsCompleted) {
								SecureBlackbox.Base.SBThreadUtils.Wait(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					} else {
						OnExternalSign(this, e);
					}
				} catch (Exception e2) {
					SecureBlackbox.Base.SBException ex = new SecureBlackbox.Base.SBException(e2, -1, "An unhandled error occurred in the ExternalSign event handler: " + e2.Message);
					if (OnError != null) {
						OfficequicksignerErrorEventArgs errArgs = new OfficequicksignerErrorEventArgs();
						errArgs._ErrorCode = ex.Code;
						errArgs._Description = ex.Message;
						OnError(this, errArgs);
					}
					obj.NotifyError(ex);
				}
				signedData[0] = e._SignedData;
			}
		}

		/// <summary>
		/// This method raises the Notification event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				OfficequicksignerNotificationEventArgs e = new OfficequicksignerNotificationEventArgs();
				e.Charset = obj.getCharset();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					if ((invoker != null) && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnNotification, new object[]{this, e});
							while (!ar.IsCompleted) {
								SecureBlackbox.Base.SBThreadUtils.Wait(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					} else {
						OnNotification(this, e);
					}
				} catch (Exception e2) {
					SecureBlackbox.Base.SBException ex = new SecureBlackbox.Base.SBException(e2, -1, "An unhandled error occurred in the Notification event handler: " + e2.Message);
					if (OnError != null) {
						OfficequicksignerErrorEventArgs errArgs = new OfficequicksignerErrorEventArgs();
						errArgs._ErrorCode = ex.Code;
						errArgs._Description = ex.Message;
						OnError(this, errArgs);
					}
					obj.NotifyError(ex);
				}
			}
		}
		#endregion

		#region Constructors

		//called by license manager
		private static readonly object licenseManagerLock = new object();

		//http context for ASP.NET
		static object httpCtx = null;
		private static object GetHttpContextBase()
		{
			return null;
		}
		private static object GetHttpContext()
		{
			try {
				if (httpCtx != null) {
					return httpCtx;
				}
				return GetHttpContextBase();
			} catch { return null; }
		}


		/// <summary>
		/// Default constructor.
		///
		/// Once the instance of the class is created, set the appropriate properties and/or
		/// event handlers, and call methods as needed. See the individual property, event, and
		/// method topics for a detailed description of class usage.
		/// </summary>
		public Officequicksigner() : this((IContainer)null, (string)null) {
		}

		/// <summary>
		/// Constructor with a quoted runtime key.
		/// </summary>
		public Officequicksigner(string rtk) : this((IContainer)null, rtk) {
		}

		/// <summary>
		/// Constructor with container.
		///
		/// This constructor allows the component to be placed inside a container, such as a Form.
		/// </summary>
		/// <param name="container">The System.ComponentModel.IContainer to hold the component.</param>
		public Officequicksigner(IContainer container) : this(container, (string)null) {
		}

		/// <summary>
		/// The license that is used.
		/// </summary>
		private License lob;
		private bool rtk_pass = false;

		/// <summary>
		/// Constructor with container and runtime key.
		/// </summary>
		public Officequicksigner(IContainer container, string rtk) {
			if (container != null) {
				container.Add(this);
			}
			SecureBlackbox.Initialize();

			try {
				syncObj = new object();
				obj = new SecureBlackbox.Base.SBOfficeQuickSignerOST(this, syncObj);
				obj.setFIPSMode(false);
				obj.setHashAlgorithm("SHA256");
				obj.setInputFile("");
				obj.setOutputFile("");
				obj.setSignatureType(0);
				obj.setSignCoreProperties(false);
				obj.setSignDocument(true);
				obj.setSignSignatureOrigin(false);
			} catch (SecureBlackbox.Base.SBException) {
			}
			#if keyNotSet==false


			if (SecureBlackboxKeyManager.FoundFd) {
				rtk_pass = true;
			} else {
				if (rtk != null) {
					this.rtk = rtk;
					SBFactory.InvokeStaticMethod (813, typeof(nsoftware.SecureBlackbox.Officequicksigner), rtk);
					rtk_pass = true;
					SecureBlackbox.Initialize (rtk);
				} else {
				if (GetHttpContext() != null && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
					lock (typeof(LicenseManager)) {
						LicenseContext ctx = LicenseManager.CurrentContext;
						try
						{
							LicenseManager.CurrentContext = new licensingContext();
							LicenseManager.LockContext(licenseManagerLock);

							LicenseManager.Validate(typeof(Officequicksigner), this);
						}
						catch (System.Exception)
						{
							// ignore exception
						}
						finally
						{
							LicenseManager.UnlockContext(licenseManagerLock);
							LicenseManager.CurrentContext = ctx;
						}

					}
				} else {
					lob = LicenseManager.Validate(typeof(Officequicksigner), this);
				}
				}
			}
			#endif

		}

		#endregion


		private void MyDispose() {
			#if keyNotSet==false
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			#endif

			if (obj != null)
				obj.Dispose();
		}
		#region IDisposable implementation

		/// <summary>
		/// Disposes of resources allocated for this instance of the class.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		#endregion
		#region RuntimeLicense

		/// <summary>
		/// Gets and sets the SecureBlackbox runtime license key.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("OfficeQuickSigner")]
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			get {
				if ((rtk != null) && (rtk.Length > 0))
					return rtk;

				try {
					Int32 cfg = 0;
					this.rtk = SBFactory.InvokeStaticMethod(813, typeof(nsoftware.SecureBlackbox.Officequicksigner), ref cfg);
				} catch (Exception) {
				}
				if (!String.IsNullOrEmpty(rtk))
				{
					SecureBlackbox.Initialize(rtk);
				}
				return (rtk == null) ? "" : rtk; 
			}
			set {
				if (value == "-") {
					this.rtk = null;
					SecureBlackbox.Initialize("");
					return;
				}

				if ((value != null) && (value.Length > 0)) {
					this.rtk = value;
					SecureBlackbox.Initialize(rtk);
				}
			}
		}

		#endregion

		/// <summary>
		/// The object ID.
		/// </summary>
		[Editor(typeof(AboutOfficequicksignerTypeEditor), typeof(UITypeEditor))]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		public String About {
			get { return "SecureBlackbox 2022 [Build 8874]";  }
			set {}
		}

		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it. By default it is null and events arrive in a thread that does not belong to the form.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public Control InvokeThrough {
			set {
				invoker = value;
			}

			get {
				return invoker;
			}
		}

		/// <summary>
		/// This property provides access to an object that can be used to synchronize access to the component in multi-threaded situations.
		/// Note that this property is only used in multi-threaded situations. See the Programming with the Visual Studio .NET tools help
		/// topic for details.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			set {
				obj.setSyncRoot(value);
			}

			get {
				return obj.getSyncRoot();
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() { return false; }

		/// <summary>
		/// Provides access to external signing and DC parameters.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Category("OfficeQuickSigner")]
		[Description("Provides access to external signing and DC parameters.")]
		public ExternalCrypto ExternalCrypto {
			get {
				try {
					SecureBlackbox.Base.ExternalCrypto val = obj.getExternalCrypto();
					return (val == null) ? null : new ExternalCrypto(val);
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCertificate() { return (SigningCertificate != null); }

		/// <summary>
		/// The certificate to be used for signing.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("OfficeQuickSigner")]
		[Description("The certificate to be used for signing.")]
		public Certificate SigningCertificate {
			get {
				try {
					SecureBlackbox.Base.Certificate val = obj.getSigningCertificate();
					return (val == null) ? null : new Certificate(val);
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
			set {
				try {
					obj.setSigningCertificate(value == null ? null : value.Unwrap());
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
		}

		/// <summary>
		/// The signing certificate chain.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("OfficeQuickSigner")]
		[Description("The signing certificate chain.")]
		public CertificateList SigningChain {
			get {
				try {
					SecureBlackbox.Base.CertificateList val = obj.getSigningChain();
					return (val == null) ? null : new CertificateList(val, false, 0);
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.setSigningChain(value == null ? null : (SecureBlackbox.Base.CertificateList)value.GetUnderlyingObject());
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Defines the format of the Office document.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("OfficeQuickSigner")]
		[DefaultValue(OfficequicksignerDocumentFormats.odfUnknown)]
		[ReadOnly(true)]
		[Description("Defines the format of the Office document.")]
		public OfficequicksignerDocumentFormats DocumentFormat {
			get {
				try {
					return (OfficequicksignerDocumentFormats) obj.getDocumentFormat();
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
		}

		/// <summary>
		/// Defines the type of the Office document.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("OfficeQuickSigner")]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Description("Defines the type of the Office document.")]
		public string DocumentType {
			get {
				try {
					return obj.getDocumentType();
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
		}

		/// <summary>
		/// Reserved.
		/// </summary>
		[Browsable(true)]
		[Category("OfficeQuickSigner")]
		[DefaultValue(false)]
		[Description("Reserved.")]
		public bool FIPSMode {
			get {
				try {
					return obj.getFIPSMode();
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
			set {
				try {
					obj.setFIPSMode(value);
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
		}

		/// <summary>
		/// Specifies the hash algorithm to be used.
		/// </summary>
		[Browsable(true)]
		[Category("OfficeQuickSigner")]
		[DefaultValue("SHA256")]
		[Description("Specifies the hash algorithm to be used.")]
		public string HashAlgorithm {
			get {
				try {
					return obj.getHashAlgorithm();
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
			set {
				try {
					obj.setHashAlgorithm(value);
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
		}

		/// <summary>
		/// Use this property to pass the input to component in the byte array form.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("OfficeQuickSigner")]
		[Description("Use this property to pass the input to component in the byte array form.")]
		public byte[] InputBytes {
			get {
				try {
					return obj.getInputBytes();
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
			set {
				try {
					obj.setInputBytes((value == null) ? null : (byte[])value.Clone());
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
		}

		/// <summary>
		/// The file to be signed.
		/// </summary>
		[Browsable(true)]
		[Category("OfficeQuickSigner")]
		[DefaultValue("")]
		[Description("The file to be signed.")]
		public string InputFile {
			get {
				try {
					return obj.getInputFile();
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
			set {
				try {
					obj.setInputFile(value);
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
		}

		/// <summary>
		/// Stream containing the Office document.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("OfficeQuickSigner")]
		[DefaultValue(null)]
		[Description("Stream containing the Office document.")]
		public Stream InputStream {
			get {
				try {
					return obj.getInputStream();
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
			set {
				try {
					obj.setInputStream(value);
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
		}

		/// <summary>
		/// Use this property to read the output the component object has produced.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("OfficeQuickSigner")]
		[Description("Use this property to read the output the component object has produced.")]
		public byte[] OutputBytes {
			get {
				try {
					return obj.getOutputBytes();
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
		}

		/// <summary>
		/// Defines where to save the signed document.
		/// </summary>
		[Browsable(true)]
		[Category("OfficeQuickSigner")]
		[DefaultValue("")]
		[Description("Defines where to save the signed document.")]
		public string OutputFile {
			get {
				try {
					return obj.getOutputFile();
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
			set {
				try {
					obj.setOutputFile(value);
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
		}

		/// <summary>
		/// The stream where the signed document would be saved.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("OfficeQuickSigner")]
		[DefaultValue(null)]
		[Description("The stream where the signed document would be saved.")]
		public Stream OutputStream {
			get {
				try {
					return obj.getOutputStream();
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
			set {
				try {
					obj.setOutputStream(value);
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
		}

		/// <summary>
		/// Specifies the type of the signature to be made.
		/// </summary>
		[Browsable(true)]
		[Category("OfficeQuickSigner")]
		[DefaultValue(OfficequicksignerSignatureTypes.ostDefault)]
		[Description("Specifies the type of the signature to be made.")]
		public OfficequicksignerSignatureTypes SignatureType {
			get {
				try {
					return (OfficequicksignerSignatureTypes) obj.getSignatureType();
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
			set {
				try {
					obj.setSignatureType((Int32)value);
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
		}

		/// <summary>
		/// Whether to sign the core properties of the document.
		/// </summary>
		[Browsable(true)]
		[Category("OfficeQuickSigner")]
		[DefaultValue(false)]
		[Description("Whether to sign the core properties of the document.")]
		public bool SignCoreProperties {
			get {
				try {
					return obj.getSignCoreProperties();
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
			set {
				try {
					obj.setSignCoreProperties(value);
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
		}

		/// <summary>
		/// Whether to sign the document itself.
		/// </summary>
		[Browsable(true)]
		[Category("OfficeQuickSigner")]
		[DefaultValue(true)]
		[Description("Whether to sign the document itself.")]
		public bool SignDocument {
			get {
				try {
					return obj.getSignDocument();
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
			set {
				try {
					obj.setSignDocument(value);
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
		}

		/// <summary>
		/// Whether to sign the signature origin.
		/// </summary>
		[Browsable(true)]
		[Category("OfficeQuickSigner")]
		[DefaultValue(false)]
		[Description("Whether to sign the signature origin.")]
		public bool SignSignatureOrigin {
			get {
				try {
					return obj.getSignSignatureOrigin();
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
			set {
				try {
					obj.setSignSignatureOrigin(value);
				} catch(SecureBlackbox.Base.SBException e) {
					throw new SecureBlackboxOfficequicksignerException(e);
				}
			}
		}

		#region Methods

		public string Config(string configurationString) {
			if (rtk_pass == false) {
				SBFactory.InvokeStaticMethod (813, typeof(nsoftware.SecureBlackbox.Officequicksigner), rtk);
				rtk_pass = true;
			}
			if (configurationString == "NodeID")
				return SecureBlackboxKeyManager.Id;

			try {
				return obj.get_Config(configurationString);
			} catch(SecureBlackbox.Base.SBException e) {
				throw new SecureBlackboxOfficequicksignerException(e);
			}
		}

		public string DoAction(string actionID, string actionParams) {
			if (rtk_pass == false) {
				SBFactory.InvokeStaticMethod (813, typeof(nsoftware.SecureBlackbox.Officequicksigner), rtk);
				rtk_pass = true;
			}
			try {
				return obj.DoAction(actionID, actionParams);
			} catch(SecureBlackbox.Base.SBException e) {
				throw new SecureBlackboxOfficequicksignerException(e);
			}
		}

		public string ExtractAsyncData(string asyncReply) {
			if (rtk_pass == false) {
				SBFactory.InvokeStaticMethod (813, typeof(nsoftware.SecureBlackbox.Officequicksigner), rtk);
				rtk_pass = true;
			}
			try {
				return obj.extractAsyncData(asyncReply);
			} catch(SecureBlackbox.Base.SBException e) {
				throw new SecureBlackboxOfficequicksignerException(e);
			}
		}

		/// <summary>
		/// Signs the document with the parameters previously set.
		/// </summary>
		public void Sign() {
			if (rtk_pass == false) {
				SBFactory.InvokeStaticMethod (813, typeof(nsoftware.SecureBlackbox.Officequicksigner), rtk);
				rtk_pass = true;
			}
			try {
				obj.Sign();
			} catch(SecureBlackbox.Base.SBException e) {
				throw new SecureBlackboxOfficequicksignerException(e);
			}
		}

		/// <summary>
		/// Runs the data preparation step of asynchronous signing.
		/// </summary>
		public string SignAsyncBegin() {
			if (rtk_pass == false) {
				SBFactory.InvokeStaticMethod (813, typeof(nsoftware.SecureBlackbox.Officequicksigner), rtk);
				rtk_pass = true;
			}
			try {
				return obj.SignAsyncBegin();
			} catch(SecureBlackbox.Base.SBException e) {
				throw new SecureBlackboxOfficequicksignerException(e);
			}
		}

		/// <summary>
		/// Runs the monitoring step of asynchronous signing.
		/// </summary>
		public void SignAsyncEnd(string asyncReply) {
			if (rtk_pass == false) {
				SBFactory.InvokeStaticMethod (813, typeof(nsoftware.SecureBlackbox.Officequicksigner), rtk);
				rtk_pass = true;
			}
			try {
				obj.signAsyncEnd(asyncReply);
			} catch(SecureBlackbox.Base.SBException e) {
				throw new SecureBlackboxOfficequicksignerException(e);
			}
		}

		/// <summary>
		/// Initiates remote signing.
		/// </summary>
		public void SignExternal() {
			if (rtk_pass == false) {
				SBFactory.InvokeStaticMethod (813, typeof(nsoftware.SecureBlackbox.Officequicksigner), rtk);
				rtk_pass = true;
			}
			try {
				obj.SignExternal();
			} catch(SecureBlackbox.Base.SBException e) {
				throw new SecureBlackboxOfficequicksignerException(e);
			}
		}

		#endregion

	}

}
