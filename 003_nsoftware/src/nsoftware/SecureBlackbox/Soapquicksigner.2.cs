/*
 * Exposes a SOAP message signer as a Windows Forms designer component by forwarding every property
 * and method to one wrapped obj instance and turning its zi exceptions into public exception
 * types. The constructor creates obj with a shared lock object, applies starting settings through
 * the same calls the property setters below use, and then resolves a runtime key or a
 * LicenseManager license. Before delegating, each public method makes a one-time f.L call guarded
 * by the rtk_pass flag. The Fire methods build event args, run subscribed handlers directly or on
 * the InvokeThrough control's thread, and copy any handler edits back through one-element arrays.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using sbx220w;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// The default event is the one the forms designer opens when the component is double-clicked.
	/// LicenseProvider names the provider that the LicenseManager.Validate calls in the constructor
	/// use for this type.
	/// </summary>
	[DefaultEvent("OnResolveReference")]
	[LicenseProvider(typeof(SoapquicksignerExtraValues))]
	public class Soapquicksigner : Component, IDisposable, QJK
, za
 {
		/// <summary>
		/// Every property getter and setter and every public method forwards to this instance. It
		/// is created in the constructor with this component and syncObj, and MyDispose disposes
		/// it.
		/// </summary>
		QJc obj;
		/// <summary>
		/// Shared with obj at construction. The Fire methods hold this lock while they wait for a
		/// handler marshalled to the InvokeThrough control.
		/// </summary>
		object syncObj;
		/// <summary>
		/// Runtime key. It is set by the string constructor or the RuntimeLicense setter, or
		/// fetched lazily by the RuntimeLicense getter. It stays null when none is known.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Holds the license returned by LicenseManager.Validate in the non-HTTP constructor path.
		/// MyDispose disposes it and clears it to null.
		/// </summary>
		private License lob;

		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Returns httpCtx when it is non-null, otherwise the result of GetHttpContextBase, which
		/// returns null. Any exception also yields null, so callers only ever test for null.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// The same object must be passed to both LockContext and UnlockContext, or the unlock
		/// throws and the license context stays locked.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		private static object httpCtx = null;

		public Soapquicksigner() : this(null, null) {}

		public Soapquicksigner(string rtk) : this(null, rtk) {}

		public Soapquicksigner(System.ComponentModel.IContainer container) : this(container, null) {}

		/// <summary>
		/// Tracks whether the one-time f.L call has already been made. It is set either in the
		/// constructor or by the first public method call, whichever comes first.
		/// </summary>
		bool rtk_pass = false;

		/// <summary>
		/// Adds the component to the container first, so disposing the container disposes this
		/// component. It then sets defaults on obj and finally settles the key or license.
		/// </summary>
		public Soapquicksigner(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) {
				container.Add(this);
			}
			c.L();

			try {
				// syncObj must exist before obj is built because it is handed to obj's
				// constructor. Each following call matches a property setter below:
				// CanonicalizationMethod, EmbedCertificateMethod, Encoding, FIPSMode,
				// HashAlgorithm, InputFile, OutputFile, SecurityHeaderIndex and SignatureType.
				syncObj = new object();
				obj = new QJc(this, syncObj);
				obj.U(1);
				obj.H(1);
				((xn)obj).R("");
				obj.d(false);
				obj.K("SHA256");
				((xr)obj).b("");
				obj.Qy("");
				obj.C(-1);
				obj.Q(1);
			} catch (zi) {
			}

			// When Qyy.H() returns true, the constructor returns here with rtk still null and
			// rtk_pass set. No key or license handling runs in that case, and later methods skip
			// the f.L call.
			if (Qyy.H()) {
				rtk_pass = true;
				return;
			}

			// With an explicit key, the key is stored and f.L is called with it once. Setting
			// rtk_pass means the public methods will not repeat that call.
			if (rtk != null) {
				this.rtk = rtk;
				f.L(921, typeof(Soapquicksigner), rtk);
				rtk_pass = true;
				c.A(rtk);
			} else {
				// This path runs only when GetHttpContext is non-null and LicenseManager reports
				// Runtime mode. It swaps in a new O context, locks it, validates, and then in
				// finally unlocks and restores the saved context. Any validation exception is
				// swallowed, so lob stays null here.
				if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
					lock (typeof(LicenseManager)) {
						LicenseContext chnL = LicenseManager.CurrentContext;
						try {
							LicenseManager.CurrentContext = new O();
							LicenseManager.LockContext(licenseManagerLock);
							LicenseManager.Validate(typeof(Soapquicksigner), this);
						} catch (Exception) {
						} finally {
							LicenseManager.UnlockContext(licenseManagerLock);
							LicenseManager.CurrentContext = chnL;
						}
					}
				} else {
					// LicenseManager.Validate throws a LicenseException when no valid license is
					// granted. In this path, that exception propagates out of the constructor.
					lob = LicenseManager.Validate(typeof(Soapquicksigner), this);
				}
			}
		}

		/// <summary>
		/// Disposes the license and clears lob, so a repeated call skips the license. It then
		/// disposes obj.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}


		[DefaultValue(""),
		Description("Runtime license key (derived automatically from the development license)."),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Category("SOAPQuickSigner")]
		public string RuntimeLicense {
			// A non-empty stored key is returned as is. Otherwise the key is fetched through f.S,
			// and any exception from that fetch is ignored. A non-empty result is also passed to
			// c.A, and a null result is returned as "".
			get {
				if ((rtk != null) && (rtk.Length > 0)) return rtk;

				try {
					int r = 0;
					rtk = f.S(921, typeof(Soapquicksigner), ref r);
				} catch (Exception) {
				}
				if (!String.IsNullOrEmpty(rtk)) {
					c.A(rtk);
				}
				return rtk == null ? "" : rtk;
			}
			// The value "-" clears the key and calls c.A with "". A null or empty value is ignored
			// and the previous key is kept. Any other value replaces the key and is passed to c.A.
			set {
				if (value == "-") {
					rtk = null;
					c.A("");
				} else {
					if ((value != null) && (value.Length > 0)) {
						rtk = value;
						c.A(rtk);
					}
				}
			}
		}

		/// <summary>
		/// base.Dispose runs in finally, so the component is still detached from its container even
		/// if MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}


		[Editor (typeof (AboutSoapquicksignerTypeEditor), typeof (System.Drawing.Design.UITypeEditor)),
		ParenthesizePropertyName (true),
		DefaultValue ("SecureBlackbox 2022 - www.nsoftware.com"),
		Description ("Information about the component. Click to visit the product web page.")]
		public string About {
			// The getter always returns a fixed string and the setter discards its value, so a
			// value written by the designer has no effect.
			get {
				return "SecureBlackbox 2022 [Build 8874]";
			} set { }
		}

		/// <summary>
		/// Allows to work with underlying SBB component.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		/// <summary>
		/// Information about errors during signing.
		/// </summary>
		[Description("Information about errors during signing.")]
		public event OnErrorHandler OnError;

		/// <summary>
		/// Handles remote or external signing initiated by the SignExternal method or other source.
		/// </summary>
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;

		/// <summary>
		/// Reports the XML element that is currently being processed.
		/// </summary>
		[Description("Reports the XML element that is currently being processed.")]
		public event OnFormatElementHandler OnFormatElement;

		/// <summary>
		/// Reports XML text that is currently being processed.
		/// </summary>
		[Description("Reports XML text that is currently being processed.")]
		public event OnFormatTextHandler OnFormatText;

		/// <summary>
		/// This event notifies the application about an underlying control flow event.
		/// </summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		/// <summary>
		/// Asks the application to resolve a reference.
		/// </summary>
		[Description("Asks the application to resolve a reference.")]
		public event OnResolveReferenceHandler OnResolveReference;

		/// <summary>
		/// When null, handlers run on whatever thread calls the Fire method.
		/// </summary>
		Control invoker = null;

		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[DefaultValue(null), Browsable(true),
		Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Windows.Forms.Control InvokeThrough {
			get {
				return invoker;
			}
			set {
				this.invoker = value;
			}
		}

		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Reads and writes go straight to obj through its zp view; this component keeps no
			// copy of its own.
			get { return ((zp)obj).O(); }
			set { ((zp)obj).a(value); }
		}

		/// <summary>
		/// Passes the operation id, id and underlying object to handlers. Like the other Fire
		/// methods, it does nothing at all when there are no subscribers.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept != null) {
				SoapquicksignerSupercoreInterceptEventArgs e = new SoapquicksignerSupercoreInterceptEventArgs();
				e.Charset = obj.IP();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					// When the control needs marshalling, the handler is queued with BeginInvoke
					// while syncObj is held. The loop then calls zz.H(syncObj, 10) until the call
					// completes, and EndInvoke rethrows any exception the handler raised.
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnSupercoreIntercept, new object[] { this, e });
							while (!ar.IsCompleted) { zz.H(syncObj, 10); }
							invoker.EndInvoke(ar);
						}
					} else OnSupercoreIntercept(this, e);
				} catch (Exception ex) {
					// A handler exception is wrapped with error code -1 and the handler's message.
					// It is first reported to OnError handlers, which run directly on this thread
					// without InvokeThrough, and then passed to obj.f.
					zi c = new sbx220w.zi(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					if (OnError != null) {
						SoapquicksignerErrorEventArgs errorEvent = new SoapquicksignerErrorEventArgs();
						errorEvent._ErrorCode = c.p();
						errorEvent._Description = c.W();
						OnError(this, errorEvent);
					}
					obj.f(c);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				SoapquicksignerErrorEventArgs e = new SoapquicksignerErrorEventArgs();
				e.Charset = obj.IP();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnError, new object[] { this, e });
							while (!ar.IsCompleted) { zz.H(syncObj, 10); }
							invoker.EndInvoke(ar);
						}
					} else OnError(this, e);
				} catch (Exception ex) {
					zi c = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.f(c);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign != null) {
				SoapquicksignerExternalSignEventArgs e = new SoapquicksignerExternalSignEventArgs();
				e.Charset = obj.IP();
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				e._SignedData = signedData[0];
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnExternalSign, new object[] { this, e });
							while (!ar.IsCompleted) { zz.H(syncObj, 10); }
							invoker.EndInvoke(ar);
						}
					} else OnExternalSign(this, e);
				} catch (Exception ex) {
					zi c = new sbx220w.zi(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
					if (OnError != null) {
						SoapquicksignerErrorEventArgs errorEvent = new SoapquicksignerErrorEventArgs();
						errorEvent._ErrorCode = c.p();
						errorEvent._Description = c.W();
						OnError(this, errorEvent);
					}
					obj.f(c);
				}
				// The write-back happens after the catch, so it runs even when the handler threw.
				// For example, if a handler sets SignedData to "abc" before throwing,
				// signedData[0] is still "abc" afterwards.
				signedData[0] = e._SignedData;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFormatElement(string[] startTagWhitespace, string[] endTagWhitespace, int level, string path, bool hasChildElements) {
			if (OnFormatElement != null) {
				SoapquicksignerFormatElementEventArgs e = new SoapquicksignerFormatElementEventArgs();
				e.Charset = obj.IP();
				e._StartTagWhitespace = startTagWhitespace[0];
				e._EndTagWhitespace = endTagWhitespace[0];
				e._Level = level;
				e._Path = path;
				e._HasChildElements = hasChildElements;
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnFormatElement, new object[] { this, e });
							while (!ar.IsCompleted) { zz.H(syncObj, 10); }
							invoker.EndInvoke(ar);
						}
					} else OnFormatElement(this, e);
				} catch (Exception ex) {
					zi c = new sbx220w.zi(ex, -1, "An unhandled error occurred in the FormatElement event handler: " + ex.Message);
					if (OnError != null) {
						SoapquicksignerErrorEventArgs errorEvent = new SoapquicksignerErrorEventArgs();
						errorEvent._ErrorCode = c.p();
						errorEvent._Description = c.W();
						OnError(this, errorEvent);
					}
					obj.f(c);
				}
				// Unchanged args fields write back the original strings, so callers see a
				// difference only when a handler assigned new values.
				startTagWhitespace[0] = e._StartTagWhitespace;
				endTagWhitespace[0] = e._EndTagWhitespace;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFormatText(string[] text, int textType, int level, string path) {
			if (OnFormatText != null) {
				SoapquicksignerFormatTextEventArgs e = new SoapquicksignerFormatTextEventArgs();
				e.Charset = obj.IP();
				e._Text = text[0];
				e._TextType = textType;
				e._Level = level;
				e._Path = path;
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnFormatText, new object[] { this, e });
							while (!ar.IsCompleted) { zz.H(syncObj, 10); }
							invoker.EndInvoke(ar);
						}
					} else OnFormatText(this, e);
				} catch (Exception ex) {
					zi c = new sbx220w.zi(ex, -1, "An unhandled error occurred in the FormatText event handler: " + ex.Message);
					if (OnError != null) {
						SoapquicksignerErrorEventArgs errorEvent = new SoapquicksignerErrorEventArgs();
						errorEvent._ErrorCode = c.p();
						errorEvent._Description = c.W();
						OnError(this, errorEvent);
					}
					obj.f(c);
				}
				text[0] = e._Text;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				SoapquicksignerNotificationEventArgs e = new SoapquicksignerNotificationEventArgs();
				e.Charset = obj.IP();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnNotification, new object[] { this, e });
							while (!ar.IsCompleted) { zz.H(syncObj, 10); }
							invoker.EndInvoke(ar);
						}
					} else OnNotification(this, e);
				} catch (Exception ex) {
					zi c = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null) {
						SoapquicksignerErrorEventArgs errorEvent = new SoapquicksignerErrorEventArgs();
						errorEvent._ErrorCode = c.p();
						errorEvent._Description = c.W();
						OnError(this, errorEvent);
					}
					obj.f(c);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResolveReference(int referenceIndex, string URI) {
			if (OnResolveReference != null) {
				SoapquicksignerResolveReferenceEventArgs e = new SoapquicksignerResolveReferenceEventArgs();
				e.Charset = obj.IP();
				e._ReferenceIndex = referenceIndex;
				e._URI = URI;
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnResolveReference, new object[] { this, e });
							while (!ar.IsCompleted) { zz.H(syncObj, 10); }
							invoker.EndInvoke(ar);
						}
					} else OnResolveReference(this, e);
				} catch (Exception ex) {
					zi c = new sbx220w.zi(ex, -1, "An unhandled error occurred in the ResolveReference event handler: " + ex.Message);
					if (OnError != null) {
						SoapquicksignerErrorEventArgs errorEvent = new SoapquicksignerErrorEventArgs();
						errorEvent._ErrorCode = c.p();
						errorEvent._Description = c.W();
						OnError(this, errorEvent);
					}
					obj.f(c);
				}
			}
		}

		#region Properties

		[Browsable(true), Category("SOAPQuickSigner"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), ReadOnly(true),
		Description("Provides access to external signing and DC parameters.")]
		public ExternalCrypto ExternalCrypto {
			// A null underlying object yields null; otherwise a new ExternalCrypto wrapper is
			// built on every read. A zi from obj becomes a SecureBlackboxSoapquicksignerException.
			get {
				try {
					sbx220w.QOQ retVal = obj.iT();
					return retVal != null ? new ExternalCrypto(retVal) : null;
				} catch (zi e) {
					throw new SecureBlackboxSoapquicksignerException(e);
				}
			}
		}

		/// <summary>
		/// Returning false tells the designer never to persist this property.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() { return false; }

		/// <summary>
		/// A list of references to the data to be signed.
		/// </summary>
		[Browsable(false), Category("SOAPQuickSigner"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Description("A list of references to the data to be signed.")]
		public XMLReferenceList References {
			// The collection getters and setters map zi to the general SecureBlackboxException
			// rather than the component-specific type. A null value is passed to obj as null.
			get {
				try {
					sbx220w.QGc retVal = obj.d();
					return retVal != null ? new XMLReferenceList(retVal, false, 0) : null;
				} catch (zi e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.C(value != null ? (sbx220w.QGc)value.GetUnderlyingObject() : null);
				} catch (zi e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// The certificate to be used for signing.
		/// </summary>
		[Browsable(false), Category("SOAPQuickSigner"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Description("The certificate to be used for signing.")]
		public Certificate SigningCertificate {
			get {
				try {
					sbx220w.Qnc retVal = obj.ig();
					return retVal != null ? new Certificate(retVal) : null;
				} catch (zi e) {
					throw new SecureBlackboxSoapquicksignerException(e);
				}
			}
			set {
				try {
					obj.Qf(value != null ? value.Unwrap() : null);
				} catch (zi e) {
					throw new SecureBlackboxSoapquicksignerException(e);
				}
			}
		}

		/// <summary>
		/// The designer persists the certificate only while one is set, and each check reads
		/// through the getter above.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCertificate() { return SigningCertificate != null; }

		/// <summary>
		/// The signing certificate chain.
		/// </summary>
		[Browsable(false), Category("SOAPQuickSigner"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Description("The signing certificate chain.")]
		public CertificateList SigningChain {
			get {
				try {
					// A new CertificateList wrapper is built around obj's list on every read. The
					// setter hands obj the list's underlying object.
					sbx220w.QnT retVal = obj.iy();
					return retVal != null ? new CertificateList(retVal, false, 0) : null;
				} catch (zi e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.QU(value != null ? (sbx220w.QnT)value.GetUnderlyingObject() : null);
				} catch (zi e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[Browsable(false), Category("SOAPQuickSigner"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Description("Specifies namespaces for XPath expression.")]
		public XMLNamespaceList XPathNamespaces {
			get {
				try {
					// Namespaces for XPath expressions are read through obj's xn view. The setter
					// calls S on obj directly.
					sbx220w.QGU retVal = ((xn)obj) . S();
					return retVal != null ? new XMLNamespaceList(retVal, false, 0) : null;
				} catch (zi e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.S(value != null ? (sbx220w.QGU)value.GetUnderlyingObject() : null);
				} catch (zi e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Specifies XML canonicalization method to use.
		/// </summary>
		[Browsable(true), Category("SOAPQuickSigner"), DefaultValue(SoapquicksignerCanonicalizationMethods.cxcmCanon),
		Description("Specifies XML canonicalization method to use.")]
		public SoapquicksignerCanonicalizationMethods CanonicalizationMethod {
			get {
				try {
					// The raw integer from obj is cast to the enum without a range check. An
					// unknown number therefore yields an enum value with no name.
					return (SoapquicksignerCanonicalizationMethods) obj.K();
				} catch (zi e) {
					throw new SecureBlackboxSoapquicksignerException(e);
				}
			}
			set {
				try {
					obj.U((int)value);
				} catch (zi e) {
					throw new SecureBlackboxSoapquicksignerException(e);
				}
			}
		}

		/// <summary>
		/// Controls the certificate disposition within the signature.
		/// </summary>
		[Browsable(true), Category("SOAPQuickSigner"), DefaultValue(SoapquicksignerEmbedCertificateMethods.cwecInBinarySecurityToken),
		Description("Controls the certificate disposition within the signature.")]
		public SoapquicksignerEmbedCertificateMethods EmbedCertificateMethod {
			get {
				try {
					// The integer is cast to the enum unchecked, the same way as
					// CanonicalizationMethod.
					return (SoapquicksignerEmbedCertificateMethods) obj.O();
				} catch (zi e) {
					throw new SecureBlackboxSoapquicksignerException(e);
				}
			}
			set {
				try {
					obj.H((int)value);
				} catch (zi e) {
					throw new SecureBlackboxSoapquicksignerException(e);
				}
			}
		}

		/// <summary>
		/// Specifies XML encoding.
		/// </summary>
		[Browsable(true), Category("SOAPQuickSigner"), DefaultValue(""),
		Description("Specifies XML encoding.")]
		public string Encoding {
			get {
				try {
					// Encoding is read and written through obj's xn view. The constructor sets
					// this value to "".
					return ((xn)obj) . E();
				} catch (zi e) {
					throw new SecureBlackboxSoapquicksignerException(e);
				}
			}
			set {
				try {
					((xn)obj) . R(value);
				} catch (zi e) {
					throw new SecureBlackboxSoapquicksignerException(e);
				}
			}
		}

		/// <summary>
		/// Reserved.
		/// </summary>
		[Browsable(true), Category("SOAPQuickSigner"), DefaultValue(false),
		Description("Reserved.")]
		public bool FIPSMode {
			get {
				try {
					// The value is read through the zp view and written through obj.d. The
					// constructor sets it to false.
					return ((zp)obj).d();
				} catch (zi e) {
					throw new SecureBlackboxSoapquicksignerException(e);
				}
			}
			set {
				try {
					obj.d(value);
				} catch (zi e) {
					throw new SecureBlackboxSoapquicksignerException(e);
				}
			}
		}

		/// <summary>
		/// Specifies the hash algorithm to be used.
		/// </summary>
		[Browsable(true), Category("SOAPQuickSigner"), DefaultValue("SHA256"),
		Description("Specifies the hash algorithm to be used.")]
		public string HashAlgorithm {
			get {
				try {
					// The value is passed to obj unchanged and is not checked here. The
					// constructor sets it to "SHA256".
					return obj.J();
				} catch (zi e) {
					throw new SecureBlackboxSoapquicksignerException(e);
				}
			}
			set {
				try {
					obj.K(value);
				} catch (zi e) {
					throw new SecureBlackboxSoapquicksignerException(e);
				}
			}
		}

		/// <summary>
		/// Specifies the SOAP message to be signed.
		/// </summary>
		[Browsable(true), Category("SOAPQuickSigner"), DefaultValue(""),
		Description("Specifies the SOAP message to be signed.")]
		public string InputFile {
			get {
				try {
					// The file path is read and written through obj's xr view. The constructor
					// sets it to "".
					return ((xr)obj) . C();
				} catch (zi e) {
					throw new SecureBlackboxSoapquicksignerException(e);
				}
			}
			set {
				try {
					((xr)obj) . b(value);
				} catch (zi e) {
					throw new SecureBlackboxSoapquicksignerException(e);
				}
			}
		}

		/// <summary>
		/// A stream containing the SOAP message to be signed.
		/// </summary>
		[Browsable(false), Category("SOAPQuickSigner"), DefaultValue(null), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Description("A stream containing the SOAP message to be signed.")]
		public System.IO.Stream InputStream {
			get {
				try {
					// The stream is read through the xr view but set through obj.i. It is neither
					// copied nor opened here.
					return ((xr)obj) . Q();
				} catch (zi e) {
					throw new SecureBlackboxSoapquicksignerException(e);
				}
			}
			set {
				try {
					obj.i(value);
				} catch (zi e) {
					throw new SecureBlackboxSoapquicksignerException(e);
				}
			}
		}

		/// <summary>
		/// A file where the signed SOAP message will be saved.
		/// </summary>
		[Browsable(true), Category("SOAPQuickSigner"), DefaultValue(""),
		Description("A file where the signed SOAP message will be saved.")]
		public string OutputFile {
			get {
				try {
					// The path is read through the xr view and set through obj.Qy. The constructor
					// sets it to "".
					return ((xr)obj) . a();
				} catch (zi e) {
					throw new SecureBlackboxSoapquicksignerException(e);
				}
			}
			set {
				try {
					obj.Qy(value);
				} catch (zi e) {
					throw new SecureBlackboxSoapquicksignerException(e);
				}
			}
		}

		/// <summary>
		/// A stream to write the signed SOAP message to.
		/// </summary>
		[Browsable(false), Category("SOAPQuickSigner"), DefaultValue(null), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Description("A stream to write the signed SOAP message to.")]
		public System.IO.Stream OutputStream {
			get {
				try {
					// The stream is handed to obj as given. This component does not dispose it.
					return obj.x();
				} catch (zi e) {
					throw new SecureBlackboxSoapquicksignerException(e);
				}
			}
			set {
				try {
					obj.QQ(value);
				} catch (zi e) {
					throw new SecureBlackboxSoapquicksignerException(e);
				}
			}
		}

		/// <summary>
		/// Specifies the SecurityHeader index.
		/// </summary>
		[Browsable(true), Category("SOAPQuickSigner"), DefaultValue(-1),
		Description("Specifies the SecurityHeader index.")]
		public int SecurityHeaderIndex {
			get {
				try {
					// The constructor sets this value to -1, which matches the DefaultValue
					// attribute.
					return obj.f();
				} catch (zi e) {
					throw new SecureBlackboxSoapquicksignerException(e);
				}
			}
			set {
				try {
					obj.C(value);
				} catch (zi e) {
					throw new SecureBlackboxSoapquicksignerException(e);
				}
			}
		}

		/// <summary>
		/// The SOAP signature type to use.
		/// </summary>
		[Browsable(true), Category("SOAPQuickSigner"), DefaultValue(SoapquicksignerSignatureTypes.sstWSSSignature),
		Description("The SOAP signature type to use.")]
		public SoapquicksignerSignatureTypes SignatureType {
			get {
				try {
					// The integer is cast to the enum unchecked. The constructor sets it to 1.
					return (SoapquicksignerSignatureTypes) obj.U();
				} catch (zi e) {
					throw new SecureBlackboxSoapquicksignerException(e);
				}
			}
			set {
				try {
					obj.Q((int)value);
				} catch (zi e) {
					throw new SecureBlackboxSoapquicksignerException(e);
				}
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Each public method below first makes the f.L call with the current rtk if rtk_pass is
		/// still false, then sets the flag. It then delegates to obj and rethrows any zi as a
		/// SecureBlackboxSoapquicksignerException. The integer result here is whatever obj.H
		/// returns.
		/// </summary>
		public int AddBodyReference(string customId, bool autoGenerateId) {
			if (!rtk_pass) {
				f.L(921, typeof(Soapquicksigner), rtk);
				rtk_pass = true;
			}
			try {
				return obj.H(customId, autoGenerateId);
			} catch (zi e) {
				throw new SecureBlackboxSoapquicksignerException(e);
			}
		}

		/// <summary>
		/// The data bytes and URI are passed to obj as given, and the integer obj.M returns is
		/// handed back.
		/// </summary>
		public int AddDataReference(string dataURI, byte[] data) {
			if (!rtk_pass) {
				f.L(921, typeof(Soapquicksigner), rtk);
				rtk_pass = true;
			}
			try {
				return obj.M(dataURI, data);
			} catch (zi e) {
				throw new SecureBlackboxSoapquicksignerException(e);
			}
		}

		/// <summary>
		/// The target element string, custom id and auto-id flag go to obj.S, and its integer
		/// result is returned.
		/// </summary>
		public int AddReference(string targetXmlElement, string customId, bool autoGenerateId) {
			if (!rtk_pass) {
				f.L(921, typeof(Soapquicksigner), rtk);
				rtk_pass = true;
			}
			try {
				return obj.S(targetXmlElement, customId, autoGenerateId);
			} catch (zi e) {
				throw new SecureBlackboxSoapquicksignerException(e);
			}
		}

		/// <summary>
		/// The exact, case-sensitive string "NodeID" is answered by r.A() without reaching obj.
		/// Every other string is passed to obj through its zp view.
		/// </summary>
		public string Config(string configurationString) {
			if (!rtk_pass) {
				f.L(921, typeof(Soapquicksigner), rtk);
				rtk_pass = true;
			}
			if (configurationString == "NodeID") { return r.A(); }
			try {
				return ((zp)obj).S(configurationString);
			} catch (zi e) {
				throw new SecureBlackboxSoapquicksignerException(e);
			}
		}

		/// <summary>
		/// Both strings are forwarded to obj.kA, and its string result is returned unchanged.
		/// </summary>
		public string DoAction(string actionID, string actionParams) {
			if (!rtk_pass) {
				f.L(921, typeof(Soapquicksigner), rtk);
				rtk_pass = true;
			}
			try {
				return obj.kA(actionID, actionParams);
			} catch (zi e) {
				throw new SecureBlackboxSoapquicksignerException(e);
			}
		}

		/// <summary>
		/// The reply string is forwarded to obj.E, and its string result is returned.
		/// </summary>
		public string ExtractAsyncData(string asyncReply) {
			if (!rtk_pass) {
				f.L(921, typeof(Soapquicksigner), rtk);
				rtk_pass = true;
			}
			try {
				return obj.E(asyncReply);
			} catch (zi e) {
				throw new SecureBlackboxSoapquicksignerException(e);
			}
		}

		/// <summary>
		/// The three XPath getters call obj.a, obj.J and obj.H respectively, and each returns a
		/// string.
		/// </summary>
		public string GetInnerXML(string XPath) {
			if (!rtk_pass) {
				f.L(921, typeof(Soapquicksigner), rtk);
				rtk_pass = true;
			}
			try {
				return obj.a(XPath);
			} catch (zi e) {
				throw new SecureBlackboxSoapquicksignerException(e);
			}
		}

		public string GetOuterXML(string XPath) {
			if (!rtk_pass) {
				f.L(921, typeof(Soapquicksigner), rtk);
				rtk_pass = true;
			}
			try {
				return obj.J(XPath);
			} catch (zi e) {
				throw new SecureBlackboxSoapquicksignerException(e);
			}
		}

		public string GetTextContent(string XPath) {
			if (!rtk_pass) {
				f.L(921, typeof(Soapquicksigner), rtk);
				rtk_pass = true;
			}
			try {
				return obj.H(XPath);
			} catch (zi e) {
				throw new SecureBlackboxSoapquicksignerException(e);
			}
		}

		/// <summary>
		/// The two XPath setters forward the path and value to obj.Q and obj.f and return nothing.
		/// </summary>
		public void SetInnerXML(string XPath, string value) {
			if (!rtk_pass) {
				f.L(921, typeof(Soapquicksigner), rtk);
				rtk_pass = true;
			}
			try {
				obj.Q(XPath, value);
			} catch (zi e) {
				throw new SecureBlackboxSoapquicksignerException(e);
			}
		}

		public void SetTextContent(string XPath, string value) {
			if (!rtk_pass) {
				f.L(921, typeof(Soapquicksigner), rtk);
				rtk_pass = true;
			}
			try {
				obj.f(XPath, value);
			} catch (zi e) {
				throw new SecureBlackboxSoapquicksignerException(e);
			}
		}

		/// <summary>
		/// Signing reads from the input and writes to the output that are set on obj through the
		/// properties above.
		/// </summary>
		public void Sign() {
			if (!rtk_pass) {
				f.L(921, typeof(Soapquicksigner), rtk);
				rtk_pass = true;
			}
			try {
				obj.a();
			} catch (zi e) {
				throw new SecureBlackboxSoapquicksignerException(e);
			}
		}

		/// <summary>
		/// Returns the string produced by obj.p. SignAsyncEnd and ExtractAsyncData each take a
		/// reply string and forward it to obj.
		/// </summary>
		public string SignAsyncBegin() {
			if (!rtk_pass) {
				f.L(921, typeof(Soapquicksigner), rtk);
				rtk_pass = true;
			}
			try {
				return obj.p();
			} catch (zi e) {
				throw new SecureBlackboxSoapquicksignerException(e);
			}
		}

		public void SignAsyncEnd(string asyncReply) {
			if (!rtk_pass) {
				f.L(921, typeof(Soapquicksigner), rtk);
				rtk_pass = true;
			}
			try {
				obj.b(asyncReply);
			} catch (zi e) {
				throw new SecureBlackboxSoapquicksignerException(e);
			}
		}

		/// <summary>
		/// Runs obj.H with no arguments. Any handler work happens through the Fire methods, with
		/// the ExternalSign args copied back through their array slots.
		/// </summary>
		public void SignExternal() {
			if (!rtk_pass) {
				f.L(921, typeof(Soapquicksigner), rtk);
				rtk_pass = true;
			}
			try {
				obj.H();
			} catch (zi e) {
				throw new SecureBlackboxSoapquicksignerException(e);
			}
		}
		#endregion

		#region Event handler delegates

		/// <summary>
		/// Each handler receives the component as sender, because every Fire method passes this.
		/// </summary>
		public delegate void OnErrorHandler(object sender, SoapquicksignerErrorEventArgs e);

		public delegate void OnExternalSignHandler(object sender, SoapquicksignerExternalSignEventArgs e);

		public delegate void OnFormatElementHandler(object sender, SoapquicksignerFormatElementEventArgs e);

		public delegate void OnFormatTextHandler(object sender, SoapquicksignerFormatTextEventArgs e);

		public delegate void OnNotificationHandler(object sender, SoapquicksignerNotificationEventArgs e);

		public delegate void OnResolveReferenceHandler(object sender, SoapquicksignerResolveReferenceEventArgs e);

		public delegate void OnSupercoreInterceptHandler(object sender, SoapquicksignerSupercoreInterceptEventArgs e);

		#endregion
	}
}
