/*
 * Exposes an XML encryption engine as a component, with a wrapped object holding every setting and
 * doing the work. Each property forwards its getter and setter to that object and converts the
 * engine's exception type into a component exception. The constructor seeds the object with
 * defaults, then runs a license step and records in rtk_pass whether one has run, so that Config,
 * DoAction and Encrypt can run a deferred step before calling into the engine. The public Fire
 * methods build event arguments and raise the matching event, either directly or through a Windows
 * Forms control. They report handler exceptions to OnError and pass them to the wrapped object.
 * Input comes from InputFile, InputStream or InputBytes, output goes to OutputFile, OutputStream
 * or OutputBytes, and Encrypt is the operation call.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// The XMLEncryptor class provides functionality for encrypting all or parts of an XML document.
	/// </summary>
	[LicenseProvider(typeof(XmlencryptorExtraValues))]
	[DefaultEvent("OnNotification")]
	public class Xmlencryptor : System.ComponentModel.Component, sbx220w.QKi, sbx220w.za
	{

		/// <summary>
		/// Wrapped object that every property, the Fire methods and Config, DoAction and Encrypt
		/// delegate to. It is created once in the constructor and disposed in MyDispose.
		/// </summary>
		private sbx220w.QKx obj;
		/// <summary>
		/// Returns null, so GetHttpContext yields null whenever httpCtx is null.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Returns httpCtx when set, otherwise the base lookup. Any exception yields null, so the
		/// constructor's branch choice cannot throw from here.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}
		/// <summary>
		/// Key for LicenseManager.LockContext and UnlockContext. The same static object must be
		/// passed to both, because UnlockContext only releases a lock taken with the same key.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// When non-null and the usage mode is Runtime, the constructor validates under a temporary
		/// license context instead of calling Validate directly.
		/// </summary>
		private static object httpCtx = null;
		/// <summary>
		/// Per-instance lock object handed to the wrapped object. The Fire methods hold it while
		/// waiting for a marshalled handler to finish.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime license string. Null means none was supplied, and the RuntimeLicense getter may
		/// fill it later.
		/// </summary>
		private string rtk;

		/// <summary>
		/// Each shorter constructor forwards to the (container, rtk) constructor, passing null for
		/// whatever it lacks.
		/// </summary>
		public Xmlencryptor() : this(null, null) {
		}

		public Xmlencryptor(string rtk) : this(null, rtk) {
		}

		public Xmlencryptor(System.ComponentModel.IContainer container) : this(container, (string)null) {
		}

		/// <summary>
		/// Becomes true once a license step has run and is never reset. Config, DoAction and
		/// Encrypt check it and, while false, run the deferred call with rtk first, so that call
		/// happens at most once per instance through those methods.
		/// </summary>
		private bool rtk_pass = false;

		public Xmlencryptor(System.ComponentModel.IContainer container, string rtk) : base() {
			// Registering with a designer container lets the container's disposal also dispose
			// this component.
			if (container != null) {
				container.Add(this);
			}

			sbx220w.c.L();

			// An exception of the engine's type anywhere in this block is swallowed, so any
			// defaults after the failing call are left unapplied.
			try {
				syncObj = new object();
				// The wrapped object receives this instance and syncObj, so it shares the lock
				// object used by the Fire methods.
				obj = new sbx220w.QKx(this, syncObj);
				// Seeds defaults. Each string and bool value here matches the DefaultValue of the
				// property whose setter calls the same member. For example, Encoding's setter
				// calls l with default "", EncryptionMethod's calls DP with "AES256", and
				// KeyWrapMethod's calls Dm with "Camellia256".
				obj.l("");
				obj.i((int)0);
				obj.DP("AES256");
				obj.Dy(false);
				obj.d(false);
				obj.n("");
				obj.Dn((int)0);
				obj.Dr((int)0);
				obj.Dm("Camellia256");
				obj.J("");
				obj.DD(false);
				obj.W("");
			} catch (sbx220w.zi) {
			}

			// When this check passes, neither a key nor LicenseManager validation is used, and the
			// deferred step in the operation methods is skipped.
			if (sbx220w.Qyy.H()) {
				rtk_pass = true;
			} else {
				// An explicit runtime key is stored, passed to the license call along with the
				// class type, and marks the instance as checked.
				if (rtk != null) {
					this.rtk = rtk;
					sbx220w.f.L(785, typeof(Xmlencryptor), rtk);
					rtk_pass = true;
					sbx220w.c.A(rtk);
				} else {
					// With an HTTP context at runtime, validation runs under a temporary license
					// context. Otherwise LicenseManager.Validate is called directly, which throws
					// LicenseException when no license is granted and so aborts construction.
					if (Xmlencryptor.GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
						bool __lockTaken = false;
						// A Monitor on the LicenseManager type serializes this swap of the
						// process-wide CurrentContext across instances. __lockTaken ensures Exit
						// runs only if Enter succeeded.
						System.Threading.Monitor.Enter(typeof(System.ComponentModel.LicenseManager), ref __lockTaken);
						try {
							// The previous context is saved so the finally block restores it even
							// when validation throws.
							System.ComponentModel.LicenseContext stash = System.ComponentModel.LicenseManager.CurrentContext;
							try {
								try {
									System.ComponentModel.LicenseManager.CurrentContext = new sbx220w.O();
									// Locking after CurrentContext is set keeps other code from
									// replacing the context during Validate. On this path the
									// returned license is not kept in lob, and any exception is
									// ignored.
									System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
									System.ComponentModel.LicenseManager.Validate(typeof(Xmlencryptor), this);
								} catch (Exception) {
								}
							} finally {
								// Unlocking must come before restoring CurrentContext, because
								// assigning CurrentContext while it is locked throws.
								System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
								System.ComponentModel.LicenseManager.CurrentContext = stash;
							}
						} finally {
							if (__lockTaken) System.Threading.Monitor.Exit(typeof(System.ComponentModel.LicenseManager));
						}
					} else {
						// The granted license is kept so MyDispose can release it.
						lob = System.ComponentModel.LicenseManager.Validate(typeof(Xmlencryptor), this);
					}
				}
			}
		}

		/// <summary>
		/// License from direct validation. It stays null on the other constructor branches.
		/// </summary>
		private System.ComponentModel.License lob;

		/// <summary>
		///  Runtime License. Set this property to the empty string to discard the previously provided value.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false), DefaultValue(""), Category("XMLEncryptor"), Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			get {
				// A stored non-empty key is returned as is. Otherwise the key is fetched through
				// the license call, and an exception there leaves rtk unchanged.
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int c = 0;
					rtk = sbx220w.f.S(785, typeof(Xmlencryptor), ref c);
				} catch (Exception) {
				}
				// A non-empty fetched key is passed on. A null key is returned to callers as the
				// empty string.
				if (!String.IsNullOrEmpty(rtk)) {
					sbx220w.c.A(rtk);
				}
				return rtk == null ? "" : rtk;
			}
			set {
				// The value "-" clears the key and passes an empty string on. Null and the empty
				// string leave the current key unchanged.
				if (value == "-") {
					rtk = null;
					sbx220w.c.A("");
				} else if (value != null && value.Length > 0) {
					rtk = value;
					sbx220w.c.A(rtk);
				}
			}
		}

		/// <summary>
		/// Releases the license before the wrapped object. lob is set to null so a second call
		/// skips it.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}

			if (obj != null) obj.Dispose();

		}

		/// <summary>
		/// The finally block makes the base Component disposal run even if MyDispose throws.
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
		/// Information about the component. Click to visit the product web page.
		///</summary>
		[ParenthesizePropertyName(true), DefaultValue("SecureBlackbox 2022 - www.nsoftware.com"), Description("Information about the component. Click to visit the product web page."), Editor(typeof(AboutXmlencryptorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string About {
			// Fixed text. The setter ignores any assigned value.
			get {
				return "SecureBlackbox 2022 [Build 8874]";
			}
			set {
			}
		}

		/// <summary>
		///  Allows to work with underlying SBB component.
		///</summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		public delegate void OnSupercoreInterceptHandler(object sender, XmlencryptorSupercoreInterceptEventArgs e);

		/// <summary>
		///  Information about errors during signing.
		///</summary>
		[Description("Information about errors during signing.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, XmlencryptorErrorEventArgs e);

		/// <summary>
		///  Reports the XML element that is currently being processed.
		///</summary>
		[Description("Reports the XML element that is currently being processed.")]
		public event OnFormatElementHandler OnFormatElement;
		public delegate void OnFormatElementHandler(object sender, XmlencryptorFormatElementEventArgs e);

		/// <summary>
		///  Reports XML text that is currently being processed.
		///</summary>
		[Description("Reports XML text that is currently being processed.")]
		public event OnFormatTextHandler OnFormatText;
		public delegate void OnFormatTextHandler(object sender, XmlencryptorFormatTextEventArgs e);

		/// <summary>
		///  This event notifies the application about an underlying control flow event.
		///</summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		public delegate void OnNotificationHandler(object sender, XmlencryptorNotificationEventArgs e);

		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		///</summary>		
		[Browsable(true), DefaultValue(null), Description("If set to a valid Control, all event calls are synchronized through it.")]
		public Control InvokeThrough {
			get {
				return invoker;
			}
			set {
				invoker = value;
			}
		}
		/// <summary>
		/// When set and InvokeRequired is true on the calling thread, each Fire method runs its
		/// handler on the control's thread via BeginInvoke.
		/// </summary>
		private Control invoker;

		/// <summary>
		///  Gets or sets an object that can be used to synchronize access to this component.
		///</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Reads and writes go to the wrapped object, not to the syncObj field, so assigning
			// SyncRoot does not change the lock the Fire methods take.
			get {
				return obj.O();
			}
			set {
				obj.a(value);
			}
		}

		/// <summary>
		///  Fires the SupercoreIntercept event.
		///</summary>		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			// Nothing is built or raised when no handler is attached.
			if (OnSupercoreIntercept != null) {
				XmlencryptorSupercoreInterceptEventArgs e = new XmlencryptorSupercoreInterceptEventArgs();
				e.Charset = obj.IP();
				e._opId=opId;
				e._id=id;
				e._obj=sbbObj;
				try {
					// On the marshalled path the handler is queued with BeginInvoke while syncObj
					// is held. The loop calls zz.H with syncObj and 10 until IsCompleted is true,
					// and EndInvoke then finishes the asynchronous call.
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnSupercoreIntercept, new object[2] {this, e});
							while (!ar.IsCompleted) {
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					} else {
						OnSupercoreIntercept(this, e);
					}
				} catch (Exception e2) {
					// A handler exception is wrapped with code -1 and a message naming the event.
					// It is reported to OnError if attached (called directly, not through invoker)
					// and then handed to the wrapped object.
					sbx220w.zi e3 = new sbx220w.zi(e2, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + e2.Message);
					if (OnError != null) {
						XmlencryptorErrorEventArgs ex = new XmlencryptorErrorEventArgs();
						ex._ErrorCode = e3.p();
						ex._Description = e3.W();
						OnError(this, ex);
					}
					obj.f(e3);
				}
			}
		}

		/// <summary>
		///  Fires the Error event.
		///</summary>		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// Same structure as FireSupercoreIntercept with one difference: a failing Error
			// handler is not reported to OnError again, which would re-enter the same handler. The
			// wrapped error only goes to the wrapped object.
			if (OnError != null) {
				XmlencryptorErrorEventArgs e = new XmlencryptorErrorEventArgs();
				e.Charset = obj.IP();
				e._ErrorCode=errorCode;
				e._Description=description;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnError, new object[2] {this, e});
							while (!ar.IsCompleted) {
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					} else {
						OnError(this, e);
					}
				} catch (Exception e2) {
					sbx220w.zi e3 = new sbx220w.zi(e2, -1, "An unhandled error occurred in the Error event handler: " + e2.Message);
					obj.f(e3);
				}
			}
		}

		/// <summary>
		///  Fires the FormatElement event.
		///</summary>		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFormatElement(string[] startTagWhitespace, string[] endTagWhitespace, int level, string path, bool hasChildElements) {
			if (OnFormatElement != null) {
				XmlencryptorFormatElementEventArgs e = new XmlencryptorFormatElementEventArgs();
				e.Charset = obj.IP();
				// The whitespace arrays act as one-element in/out slots. Index 0 is copied into
				// the args, and after the handler runs the args values are written back to index
				// 0.
				e._StartTagWhitespace=startTagWhitespace[0];
				e._EndTagWhitespace=endTagWhitespace[0];
				e._Level=level;
				e._Path=path;
				e._HasChildElements=hasChildElements;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnFormatElement, new object[2] {this, e});
							while (!ar.IsCompleted) {
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					} else {
						OnFormatElement(this, e);
					}
				} catch (Exception e2) {
					sbx220w.zi e3 = new sbx220w.zi(e2, -1, "An unhandled error occurred in the FormatElement event handler: " + e2.Message);
					if (OnError != null) {
						XmlencryptorErrorEventArgs ex = new XmlencryptorErrorEventArgs();
						ex._ErrorCode = e3.p();
						ex._Description = e3.W();
						OnError(this, ex);
					}
					obj.f(e3);
				}
				// The write-back also runs after a handler exception, giving the caller whatever
				// the args held at that point. Unchanged args return the original strings.
				startTagWhitespace[0] = e._StartTagWhitespace;
				endTagWhitespace[0] = e._EndTagWhitespace;
			}
		}

		/// <summary>
		///  Fires the FormatText event.
		///</summary>		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFormatText(string[] text, int textType, int level, string path) {
			if (OnFormatText != null) {
				XmlencryptorFormatTextEventArgs e = new XmlencryptorFormatTextEventArgs();
				e.Charset = obj.IP();
				// text is a one-element in/out slot. text[0] goes into the args and is replaced by
				// the args value after the handler, even if the handler threw.
				e._Text=text[0];
				e._TextType=textType;
				e._Level=level;
				e._Path=path;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnFormatText, new object[2] {this, e});
							while (!ar.IsCompleted) {
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					} else {
						OnFormatText(this, e);
					}
				} catch (Exception e2) {
					sbx220w.zi e3 = new sbx220w.zi(e2, -1, "An unhandled error occurred in the FormatText event handler: " + e2.Message);
					if (OnError != null) {
						XmlencryptorErrorEventArgs ex = new XmlencryptorErrorEventArgs();
						ex._ErrorCode = e3.p();
						ex._Description = e3.W();
						OnError(this, ex);
					}
					obj.f(e3);
				}
				text[0] = e._Text;
			}
		}

		/// <summary>
		///  Fires the Notification event.
		///</summary>		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			// Same dispatch and error handling as FireSupercoreIntercept, with no values written
			// back to the caller.
			if (OnNotification != null) {
				XmlencryptorNotificationEventArgs e = new XmlencryptorNotificationEventArgs();
				e.Charset = obj.IP();
				e._EventID=eventID;
				e._EventParam=eventParam;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnNotification, new object[2] {this, e});
							while (!ar.IsCompleted) {
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					} else {
						OnNotification(this, e);
					}
				} catch (Exception e2) {
					sbx220w.zi e3 = new sbx220w.zi(e2, -1, "An unhandled error occurred in the Notification event handler: " + e2.Message);
					if (OnError != null) {
						XmlencryptorErrorEventArgs ex = new XmlencryptorErrorEventArgs();
						ex._ErrorCode = e3.p();
						ex._Description = e3.W();
						OnError(this, ex);
					}
					obj.f(e3);
				}
			}
		}


		/// <summary>
		/// The certificate used to encrypt a session key.		
		///</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The certificate used to encrypt a session key."), Category("XMLEncryptor")]
		public Certificate KeyEncryptionCertificate {
			get {
				try {
					// Each read wraps the returned object in a new Certificate, so two reads give
					// distinct wrapper instances. A null result stays null.
					sbx220w.Qnc val = obj.oo();
					return val == null ? null : new Certificate(val);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
			set {
				try {
					// The setter passes the underlying object from Unwrap, or null to clear.
					obj.DC(value == null ? null : value.Unwrap());
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
		}
		/// <summary>
		/// Designer hook deciding whether to serialize the certificate. It reads the property, so
		/// it can throw the same exception as the getter.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeKeyEncryptionCertificate() {
			return KeyEncryptionCertificate != null;
		}

		/// <summary>
		/// Specifies namespaces for XPath expression.		
		///</summary>
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Specifies namespaces for XPath expression."), Category("XMLEncryptor")]
		public XMLNamespaceList XPathNamespaces {
			get {
				try {
					// Failures here raise the general SecureBlackboxException, not the
					// component-specific type the other properties use. Each read builds a new
					// list wrapper.
					sbx220w.QGU val = obj.W();
					return val == null ? null : new XMLNamespaceList(val, false, 0);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.E(value == null ? null : (sbx220w.QGU)value.GetUnderlyingObject());
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Specifies XML encoding.		
		///</summary>
		[Browsable(true), DefaultValue(""), Description("Specifies XML encoding."), Category("XMLEncryptor")]
		public string Encoding {
			get {
				try {
					return obj.g();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
			set {
				try {
					obj.l(value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
		}

		/// <summary>
		/// Specifies the type of the data being encrypted.		
		///</summary>
		[Browsable(true), DefaultValue(XmlencryptorEncryptedDataTypes.cxedtElement), Description("Specifies the type of the data being encrypted."), Category("XMLEncryptor")]
		public XmlencryptorEncryptedDataTypes EncryptedDataType {
			get {
				try {
					// The integer is cast to the enum without a range check, so a value with no
					// named member comes back as an unnamed enum value.
					return (XmlencryptorEncryptedDataTypes)obj.x();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
			set {
				try {
					obj.i((int)value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
		}

		/// <summary>
		/// The symmetric (session) key used to encrypt the data.		
		///</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The symmetric (session) key used to encrypt the data."), Category("XMLEncryptor")]
		public byte[] EncryptionKey {
			get {
				try {
					return obj.oS();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
			set {
				try {
					// The setter stores a clone, so later changes to the caller's array do not
					// reach the wrapped object. The getter returns the wrapped object's array
					// without cloning it here.
					obj.DJ((byte[])(value == null ? null : value.Clone()));
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
		}

		/// <summary>
		/// The encryption method used to encrypt the document.		
		///</summary>
		[Browsable(true), DefaultValue("AES256"), Description("The encryption method used to encrypt the document."), Category("XMLEncryptor")]
		public string EncryptionMethod {
			get {
				try {
					return obj.p();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
			set {
				try {
					obj.DP(value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
		}

		/// <summary>
		/// Specifies if the encryption key is encrypted.		
		///</summary>
		[Browsable(true), DefaultValue(false), Description("Specifies if the encryption key is encrypted."), Category("XMLEncryptor")]
		public bool EncryptKey {
			get {
				try {
					return obj.Q();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
			set {
				try {
					obj.Dy(value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
		}

		/// <summary>
		/// The data that should be encrypted.		
		///</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The data that should be encrypted."), Category("XMLEncryptor")]
		public byte[] ExternalData {
			get {
				try {
					return obj.U();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
			set {
				try {
					// Cloned on set as with EncryptionKey, and null passes through as null.
					obj.U((byte[])(value == null ? null : value.Clone()));
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
		}

		/// <summary>
		/// Reserved.		
		///</summary>
		[Browsable(true), DefaultValue(false), Description("Reserved."), Category("XMLEncryptor")]
		public bool FIPSMode {
			get {
				try {
					// The cast selects that type's d() member, since calling d() directly on obj
					// is what OutputStream reads.
					return ((sbx220w.zp)obj).d();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
			set {
				try {
					obj.d(value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
		}

		/// <summary>
		/// Use this property to pass the input to component in the byte array form.		
		///</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Use this property to pass the input to component in the byte array form."), Category("XMLEncryptor")]
		public byte[] InputBytes {
			get {
				try {
					return obj.M();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
			set {
				try {
					// Cloned on set as with EncryptionKey. A null value is passed on as null
					// rather than as an empty array.
					obj.V((byte[])(value == null ? null : value.Clone()));
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
		}

		/// <summary>
		/// The XML document to be encrypted.		
		///</summary>
		[Browsable(true), DefaultValue(""), Description("The XML document to be encrypted."), Category("XMLEncryptor")]
		public string InputFile {
			get {
				try {
					return obj.S();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
			set {
				try {
					obj.n(value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
		}

		/// <summary>
		/// Stream containing the XML document.		
		///</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue((string)null), Description("Stream containing the XML document."), Category("XMLEncryptor")]
		public System.IO.Stream InputStream {
			get {
				try {
					return obj.f();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
			set {
				try {
					obj.C(value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
		}

		/// <summary>
		/// The symmetric key used to encrypt a session key.		
		///</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The symmetric key used to encrypt a session key."), Category("XMLEncryptor")]
		public byte[] KeyEncryptionKey {
			get {
				try {
					return obj.oa();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
			set {
				try {
					// Cloned on set as with EncryptionKey.
					obj.DG((byte[])(value == null ? null : value.Clone()));
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
		}

		/// <summary>
		/// Specifies how the session key is encrypted.		
		///</summary>
		[Browsable(true), DefaultValue(XmlencryptorKeyEncryptionTypes.cxetKeyTransport), Description("Specifies how the session key is encrypted."), Category("XMLEncryptor")]
		public XmlencryptorKeyEncryptionTypes KeyEncryptionType {
			get {
				try {
					// Cast without range check, as with EncryptedDataType.
					return (XmlencryptorKeyEncryptionTypes)obj.V();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
			set {
				try {
					obj.Dn((int)value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
		}

		/// <summary>
		/// Specifies how the session key is encrypted.		
		///</summary>
		[Browsable(true), DefaultValue(XmlencryptorKeyTransportMethods.cxktRSA15), Description("Specifies how the session key is encrypted."), Category("XMLEncryptor")]
		public XmlencryptorKeyTransportMethods KeyTransportMethod {
			get {
				try {
					// Cast without range check, as with EncryptedDataType.
					return (XmlencryptorKeyTransportMethods)obj.i();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
			set {
				try {
					obj.Dr((int)value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
		}

		/// <summary>
		/// The key wrap method used to encrypt the session key.		
		///</summary>
		[Browsable(true), DefaultValue("Camellia256"), Description("The key wrap method used to encrypt the session key."), Category("XMLEncryptor")]
		public string KeyWrapMethod {
			get {
				try {
					return obj.Z();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
			set {
				try {
					obj.Dm(value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
		}

		/// <summary>
		/// Use this property to read the output the component object has produced.		
		///</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), Description("Use this property to read the output the component object has produced."), Category("XMLEncryptor")]
		public byte[] OutputBytes {
			get {
				try {
					// Read-only: there is no setter, and the getter does not copy the array here.
					return obj.H();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
		}

		/// <summary>
		/// Defines where to save the encrypted XML document.		
		///</summary>
		[Browsable(true), DefaultValue(""), Description("Defines where to save the encrypted XML document."), Category("XMLEncryptor")]
		public string OutputFile {
			get {
				try {
					return obj.a();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
			set {
				try {
					obj.J(value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
		}

		/// <summary>
		/// A stream where the encrypted XML document can be written to.		
		///</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue((string)null), Description("A stream where the encrypted XML document can be written to."), Category("XMLEncryptor")]
		public System.IO.Stream OutputStream {
			get {
				try {
					return obj.d();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
			set {
				try {
					obj.K(value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
		}

		/// <summary>
		/// Specifies if GCM mode is enabled.		
		///</summary>
		[Browsable(true), DefaultValue(false), Description("Specifies if GCM mode is enabled."), Category("XMLEncryptor")]
		public bool UseGCM {
			get {
				try {
					return obj.C();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
			set {
				try {
					obj.DD(value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
		}

		/// <summary>
		/// Defines the XML element to encrypt.		
		///</summary>
		[Browsable(true), DefaultValue(""), Description("Defines the XML element to encrypt."), Category("XMLEncryptor")]
		public string XMLNode {
			get {
				try {
					return obj.Y();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
			set {
				try {
					obj.W(value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
		}


		public string Config(string configurationString) {
			// Deferred license step, run once if the constructor did not mark the instance as
			// checked. The same guard appears in DoAction and Encrypt.
			if (!rtk_pass) {
				sbx220w.f.L(785, typeof(Xmlencryptor), rtk);
				rtk_pass = true;
			}
			// "NodeID" is answered without the wrapped object. Every other string goes to it
			// through the same cast that FIPSMode uses.
			if (configurationString == "NodeID") {
				return sbx220w.r.A();
			} else {
				try {
					return ((sbx220w.zp)obj).S(configurationString);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxXmlencryptorException(e);
				}
			}
		}

		public string DoAction(string actionID, string actionParams) {
			if (!rtk_pass) {
				sbx220w.f.L(785, typeof(Xmlencryptor), rtk);
				rtk_pass = true;
			}
			try {
				// The action ID and parameters pass through unchanged. Engine errors become
				// SecureBlackboxXmlencryptorException.
				return obj.kA(actionID, actionParams);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
		

		public void Encrypt() {
			if (!rtk_pass) {
				sbx220w.f.L(785, typeof(Xmlencryptor), rtk);
				rtk_pass = true;
			}
			try {
				// Runs the operation with whatever input, key and output settings are current on
				// the wrapped object. Engine errors become SecureBlackboxXmlencryptorException.
				obj.oL();
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
	}
}
