/*
 * Wraps a core decryption object in a designer-friendly component. The constructor creates the
 * core with this instance as its event sink and a shared lock object, then settles licensing once.
 * Every property and method forwards to the core and turns its internal exceptions into public
 * ones. The core calls back through the Fire methods, which copy arguments into event-args objects
 * and run the subscribed handlers, either directly or marshalled onto the InvokeThrough control.
 * Handler failures are routed to the Error event and back to the core. Settings go to the core
 * through the properties before a method runs, and results are read back through the read-only
 * properties.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

using System.IO;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// The component is the event sink and host for its own core object, so the core's callbacks
	/// arrive in the Fire methods below.
	/// </summary>
	[LicenseProvider(typeof(MessagedecryptorExtraValues))]
	[DefaultEvent("OnRecipientFound")]
	public class Messagedecryptor : Component, IDisposable, sbx220w.IMessagedecryptorEventSink, sbx220w.IComponentHost {
		/// <summary>
		/// Core object that does the work and holds all property state; every property and method
		/// here delegates to it, and MyDispose disposes it.
		/// </summary>
		private sbx220w.MessagedecryptorCore obj;
		/// <summary>
		/// Lock shared with the core at construction; the Fire methods hold it while waiting for a
		/// marshalled handler to finish.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime license string, taken from the constructor, the RuntimeLicense setter or the
		/// getter's lookup; reused by the deferred license check in each method.
		/// </summary>
		private string rtk;
		/// <summary>
		/// License object returned by LicenseManager.Validate on the design-time path; kept only so
		/// MyDispose can release it.
		/// </summary>
		private License lob;
		
		/// <summary>
		/// Multicast delegates behind the public events; they are written only through the
		/// compare-and-swap loops in the event accessors.
		/// </summary>
		OnSupercoreInterceptHandler supercoreInterceptHandler;
		OnErrorHandler errorHandler;
		OnExternalDecryptHandler externalDecryptHandler;
		OnNotificationHandler notificationHandler;
		OnRecipientFoundHandler recipientFoundHandler;
		/// <summary>
		/// Optional control used to marshal handler calls onto its thread; null means handlers run
		/// on the calling thread.
		/// </summary>
		Control invoker;
		/// <summary>
		/// Token passed to LicenseManager.LockContext/UnlockContext, so only this class can undo
		/// the temporary context swap in the constructor.
		/// </summary>
		static readonly object licenseManagerLock = new object();
		static object httpCtx = null;
		static object GetHttpContextBase() {
			return null;
		}
		/// <summary>
		/// Returns httpCtx when it is set, otherwise the result of GetHttpContextBase, which is
		/// null here; any exception also yields null, so callers only test for null.
		/// </summary>
		static object GetHttpContext() {
			try {
				object ctx = httpCtx as object;
				return (ctx != null) ? ctx : GetHttpContextBase();
			} catch {
				return null;
			}
		}
		/// <summary>
		/// The parameterless, string and container constructors all chain to the two-argument
		/// constructor, passing null for whatever is not given.
		/// </summary>
		public Messagedecryptor()
			: this((IContainer)null) {
		}
		public Messagedecryptor(string rtk)
			: this((IContainer)null, rtk) {
		}
		public Messagedecryptor(IContainer container)
			: this(container, null) {
		}
		
		/// <summary>
		/// Set once a license check has succeeded; the public methods run the check themselves only
		/// while this is still false.
		/// </summary>
		bool rtk_pass = false;
		/// <summary>
		/// Order matters: the runtime is initialised before the core is built, and the core exists
		/// before licensing runs, so a license failure still leaves a disposable core.
		/// </summary>
		public Messagedecryptor(IContainer container, string rtk) {
			if (container != null) {
				container.Add(this);
			}

			// Must run before any sbx220w type is used; the core constructor below depends on it.
			sbx220w.Runtime.Initialize();

			try {
				syncObj = new object();
				// The core gets this component as sink and host and the same syncObj, so its
				// callbacks and the Fire methods share one lock.
				obj = new sbx220w.MessagedecryptorCore(this, syncObj);
				// Starts from FIPS mode off and empty input and output file paths, matching the
				// DefaultValue attributes on those properties.
				obj.SetFIPSMode(false);
				obj.SetInputFile("");
				obj.SetOutputFile("");
			} catch (sbx220w.SecureBlackboxInternalException ex) { 				
			}
			
			// Three cases: a global unlock needs no further check; an explicit key is validated
			// and installed; otherwise the standard LicenseManager route is used.
			if (sbx220w.LicenseState.IsUnlocked()) {
				rtk_pass = true;
			} else {
				if (rtk != null) {
					this.rtk = rtk;
					// Validate must return before rtk_pass is set and the key is installed for the
					// runtime.
					sbx220w.LicenseChecker.Validate(280, typeof(Messagedecryptor), rtk);
					rtk_pass = true;
					sbx220w.Runtime.SetRuntimeLicense(rtk);
				} else {
					// When an HTTP context object exists at run time, validation runs under a
					// temporary license context instead of the current one.
					if ((GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
						bool intLockTaken = false;
						Type intType = null;
						try {
							// Locks on typeof(LicenseManager) with the lockTaken flag, so the
							// finally block below exits the monitor only if it was actually
							// entered.
							System.Threading.Monitor.Enter(intType = typeof(LicenseManager), ref intLockTaken);
							LicenseContext intLicCtx = LicenseManager.CurrentContext;
							try {
								// Swaps in a runtime license context and locks it, so no other
								// code can change the context during Validate; the finally block
								// unlocks and restores the previous context in reverse order.
								LicenseManager.CurrentContext = new sbx220w.RuntimeLicenseContext();
								LicenseManager.LockContext(licenseManagerLock);
								LicenseManager.Validate(typeof(Messagedecryptor), this);
							} catch (Exception e) {
							} finally {
								LicenseManager.UnlockContext(licenseManagerLock);
								LicenseManager.CurrentContext = intLicCtx;
							}
						} finally {
							if (intLockTaken) System.Threading.Monitor.Exit(intType);
						}
					} else {
						// Design-time or non-HTTP path; the returned license is stored in lob and
						// released in MyDispose.
						lob = LicenseManager.Validate(typeof(Messagedecryptor), this);
					}
				}
			}
			
		}
		
		/// <summary>
		/// Releases the license object first and clears lob, so a second call does not dispose it
		/// again; the core is then disposed whenever it exists.
		/// </summary>
		void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}		
			if (obj != null) obj.Dispose();
		}
		

		[Description ("Runtime license key (derived automatically from the development license).")]
		[Browsable (false)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		[DefaultValue ("")]
		[Category ("MessageDecryptor")]
		public string RuntimeLicense {
			// Returns a stored non-empty key at once. Otherwise it asks the license checker for
			// one, installs it for the runtime if found, and returns "" rather than null when none
			// could be obtained.
			get {
				if ((rtk != null) && (rtk.Length > 0)) return rtk;
				try {
					int extntfo = 0;
					rtk = sbx220w.LicenseChecker.GetRuntimeLicense(280, typeof(Messagedecryptor), ref extntfo);
				} catch (Exception ex) {
				} 
				if (!string.IsNullOrEmpty(rtk)) {
					sbx220w.Runtime.SetRuntimeLicense(rtk);
				}			
				return rtk == null ? "" : rtk;
			}
			// "-" clears the stored key and installs an empty runtime license; null or "" is
			// ignored, leaving the current key in place.
			set {
				if (value == "-") {
					rtk = null;
					sbx220w.Runtime.SetRuntimeLicense("");
					return;
				}
				if ((value != null) && (value.Length > 0)) {
					rtk = value;
					sbx220w.Runtime.SetRuntimeLicense(rtk);
				}
			}
		}

		
		/// <summary>
		/// Component cleanup runs in finally, so base disposal happens even when MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}
		[Description ("Information about the component. Click to visit the product web page.")]
		[Editor (typeof (AboutMessagedecryptorTypeEditor), typeof (System.Drawing.Design.UITypeEditor))]
		[DefaultValue ("SecureBlackbox 2022 - www.nsoftware.com")]
		[ParenthesizePropertyName (true)]
		public string About {
			// Fixed text shown in the designer; the setter accepts and discards any value, so
			// designer serialization of the property has no effect.
			get {
				return "SecureBlackbox 2022 [Build 8874]";
			}
			set {
			}
		}
		
		[Description ("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept {
			// Lock-free subscribe: read the current delegate, combine, and publish with
			// CompareExchange only if the field is unchanged, otherwise retry. Example: two
			// threads adding at once both read A; one publishes A+X, the other's exchange fails,
			// so it rereads A+X and publishes A+X+Y. The same loop serves every add and remove
			// accessor below.
			add {
				OnSupercoreInterceptHandler intInitial;
				OnSupercoreInterceptHandler intExchanged;
				
				do {
					intInitial = this.supercoreInterceptHandler;					
					OnSupercoreInterceptHandler intNew = (OnSupercoreInterceptHandler) Delegate.Combine(intInitial, value);					
					intExchanged = Interlocked.CompareExchange(ref this.supercoreInterceptHandler, intNew, intInitial);
				} while (intExchanged != intInitial);
			}
			// Same retry loop using Delegate.Remove; removing a handler that is not subscribed
			// leaves the delegate unchanged.
			remove {
				OnSupercoreInterceptHandler intInitial;
				OnSupercoreInterceptHandler intExchanged;
				
				do {
					intInitial = this.supercoreInterceptHandler;
					OnSupercoreInterceptHandler intNew = (OnSupercoreInterceptHandler) Delegate.Remove(intInitial, value);					
					intExchanged = Interlocked.CompareExchange(ref this.supercoreInterceptHandler, intNew, intInitial);
				} while (intExchanged != intInitial);
				
			}
		}
		[Description ("Information about errors during PKCS#7 message decryption.")]
		public event OnErrorHandler OnError {
			add {
				OnErrorHandler intInitial;
				OnErrorHandler intExchanged;
				
				do {
					intInitial = this.errorHandler;					
					OnErrorHandler intNew = (OnErrorHandler) Delegate.Combine(intInitial, value);					
					intExchanged = Interlocked.CompareExchange(ref this.errorHandler, intNew, intInitial);
				} while (intExchanged != intInitial);
			}
			remove {
				OnErrorHandler intInitial;
				OnErrorHandler intExchanged;
				
				do {
					intInitial = this.errorHandler;
					OnErrorHandler intNew = (OnErrorHandler) Delegate.Remove(intInitial, value);					
					intExchanged = Interlocked.CompareExchange(ref this.errorHandler, intNew, intInitial);
				} while (intExchanged != intInitial);
				
			}
		}
		[Description ("Handles remote or external decryption.")]
		public event OnExternalDecryptHandler OnExternalDecrypt {
			add {
				OnExternalDecryptHandler intInitial;
				OnExternalDecryptHandler intExchanged;
				
				do {
					intInitial = this.externalDecryptHandler;					
					OnExternalDecryptHandler intNew = (OnExternalDecryptHandler) Delegate.Combine(intInitial, value);					
					intExchanged = Interlocked.CompareExchange(ref this.externalDecryptHandler, intNew, intInitial);
				} while (intExchanged != intInitial);
			}
			remove {
				OnExternalDecryptHandler intInitial;
				OnExternalDecryptHandler intExchanged;
				
				do {
					intInitial = this.externalDecryptHandler;
					OnExternalDecryptHandler intNew = (OnExternalDecryptHandler) Delegate.Remove(intInitial, value);					
					intExchanged = Interlocked.CompareExchange(ref this.externalDecryptHandler, intNew, intInitial);
				} while (intExchanged != intInitial);
				
			}
		}
		[Description ("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification {
			add {
				OnNotificationHandler intInitial;
				OnNotificationHandler intExchanged;
				
				do {
					intInitial = this.notificationHandler;					
					OnNotificationHandler intNew = (OnNotificationHandler) Delegate.Combine(intInitial, value);					
					intExchanged = Interlocked.CompareExchange(ref this.notificationHandler, intNew, intInitial);
				} while (intExchanged != intInitial);
			}
			remove {
				OnNotificationHandler intInitial;
				OnNotificationHandler intExchanged;
				
				do {
					intInitial = this.notificationHandler;
					OnNotificationHandler intNew = (OnNotificationHandler) Delegate.Remove(intInitial, value);					
					intExchanged = Interlocked.CompareExchange(ref this.notificationHandler, intNew, intInitial);
				} while (intExchanged != intInitial);
				
			}
		}
		[Description ("Fires to report a message addressee parameters.")]
		public event OnRecipientFoundHandler OnRecipientFound {
			add {
				OnRecipientFoundHandler intInitial;
				OnRecipientFoundHandler intExchanged;
				
				do {
					intInitial = this.recipientFoundHandler;					
					OnRecipientFoundHandler intNew = (OnRecipientFoundHandler) Delegate.Combine(intInitial, value);					
					intExchanged = Interlocked.CompareExchange(ref this.recipientFoundHandler, intNew, intInitial);
				} while (intExchanged != intInitial);
			}
			remove {
				OnRecipientFoundHandler intInitial;
				OnRecipientFoundHandler intExchanged;
				
				do {
					intInitial = this.recipientFoundHandler;
					OnRecipientFoundHandler intNew = (OnRecipientFoundHandler) Delegate.Remove(intInitial, value);					
					intExchanged = Interlocked.CompareExchange(ref this.recipientFoundHandler, intNew, intInitial);
				} while (intExchanged != intInitial);
				
			}
		}

		/// <summary>
		/// Read by every Fire method on each call, so changing it takes effect for the next event.
		/// </summary>
		[DefaultValue (null)]
		[Browsable (true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public Control InvokeThrough {
			get { return this.invoker; }
			set { this.invoker = value; }
		}		
		
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Browsable (false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Passed straight through to the core; syncObj, used by the Fire methods, is not
			// affected by the setter.
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}
		
		

		#region Event Dispatchers

		/// <summary>
		/// Called by the core. Args are built only when a handler is subscribed, so with no
		/// subscriber the event costs nothing. Every Fire method below has the same shape: fill
		/// args, call directly or through the invoker, and on an exception notify Error and report
		/// to the core.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (supercoreInterceptHandler != null) {
				MessagedecryptorSupercoreInterceptEventArgs e = new MessagedecryptorSupercoreInterceptEventArgs();
				e.Charset = obj.GetCharset();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					// Marshalling is used only when the control says the current thread is not its
					// own. BeginInvoke queues the call, the loop waits on syncObj in 10 ms slices
					// until it completes, and EndInvoke rethrows any exception the handler raised
					// so the catch below sees it.
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock(syncObj) {
						IAsyncResult result = 
							invoker.BeginInvoke(supercoreInterceptHandler, new object[] { this, e });
						while (!result.IsCompleted)
							sbx220w.SyncHelper.Wait(syncObj, 10);
						invoker.EndInvoke(result);
						}
					} else {
						supercoreInterceptHandler(this, e);
					}
				} catch (Exception ex) {
					sbx220w.SecureBlackboxInternalException err = new sbx220w.SecureBlackboxInternalException(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					if (errorHandler != null) {
						MessagedecryptorErrorEventArgs err_e = new MessagedecryptorErrorEventArgs();
						err_e._ErrorCode = err.GetCode();
						err_e._Description = err.GetMessage();
						errorHandler(this, err_e);
					}
					obj.ReportError(err);
				}
			}
		}
		
		[EditorBrowsable (EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (errorHandler != null) {
				MessagedecryptorErrorEventArgs e = new MessagedecryptorErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock(syncObj) {
						IAsyncResult result = 
							invoker.BeginInvoke(errorHandler, new object[] { this, e });
						while (!result.IsCompleted)
							sbx220w.SyncHelper.Wait(syncObj, 10);
						invoker.EndInvoke(result);
						}
					} else {
						errorHandler(this, e);
					}
				} catch (Exception ex) {
					sbx220w.SecureBlackboxInternalException err = new sbx220w.SecureBlackboxInternalException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.ReportError(err);
				}
			}
		}
		
		[EditorBrowsable (EditorBrowsableState.Never)]
		public void FireExternalDecrypt(string operationId, string algorithm, string pars, string encryptedData, string[] data) {
			if (externalDecryptHandler != null) {
				MessagedecryptorExternalDecryptEventArgs e = new MessagedecryptorExternalDecryptEventArgs();
				e.Charset = obj.GetCharset();
				e._OperationId = operationId;
				e._Algorithm = algorithm;
				e._Pars = pars;
				e._EncryptedData = encryptedData;
				e._Data = data[0];
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock(syncObj) {
						IAsyncResult result = 
							invoker.BeginInvoke(externalDecryptHandler, new object[] { this, e });
						while (!result.IsCompleted)
							sbx220w.SyncHelper.Wait(syncObj, 10);
						invoker.EndInvoke(result);
						}
					} else {
						externalDecryptHandler(this, e);
					}
				} catch (Exception ex) {
					sbx220w.SecureBlackboxInternalException err = new sbx220w.SecureBlackboxInternalException(ex, -1, "An unhandled error occurred in the ExternalDecrypt event handler: " + ex.Message);
					if (errorHandler != null) {
						MessagedecryptorErrorEventArgs err_e = new MessagedecryptorErrorEventArgs();
						err_e._ErrorCode = err.GetCode();
						err_e._Description = err.GetMessage();
						errorHandler(this, err_e);
					}
					obj.ReportError(err);
				}
				// Runs after the catch as well, so a value set by a handler that later threw is
				// still returned to the core.
				data[0] = e._Data;
			}
		}
		
		[EditorBrowsable (EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (notificationHandler != null) {
				MessagedecryptorNotificationEventArgs e = new MessagedecryptorNotificationEventArgs();
				e.Charset = obj.GetCharset();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock(syncObj) {
						IAsyncResult result = 
							invoker.BeginInvoke(notificationHandler, new object[] { this, e });
						while (!result.IsCompleted)
							sbx220w.SyncHelper.Wait(syncObj, 10);
						invoker.EndInvoke(result);
						}
					} else {
						notificationHandler(this, e);
					}
				} catch (Exception ex) {
					sbx220w.SecureBlackboxInternalException err = new sbx220w.SecureBlackboxInternalException(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (errorHandler != null) {
						MessagedecryptorErrorEventArgs err_e = new MessagedecryptorErrorEventArgs();
						err_e._ErrorCode = err.GetCode();
						err_e._Description = err.GetMessage();
						errorHandler(this, err_e);
					}
					obj.ReportError(err);
				}
			}
		}
		
		[EditorBrowsable (EditorBrowsableState.Never)]
		public void FireRecipientFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound) {
			if (recipientFoundHandler != null) {
				MessagedecryptorRecipientFoundEventArgs e = new MessagedecryptorRecipientFoundEventArgs();
				e.Charset = obj.GetCharset();
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._CertFound = certFound;
				try {
					if ((invoker != null) && (invoker.InvokeRequired)) {
						lock(syncObj) {
						IAsyncResult result = 
							invoker.BeginInvoke(recipientFoundHandler, new object[] { this, e });
						while (!result.IsCompleted)
							sbx220w.SyncHelper.Wait(syncObj, 10);
						invoker.EndInvoke(result);
						}
					} else {
						recipientFoundHandler(this, e);
					}
				} catch (Exception ex) {
					sbx220w.SecureBlackboxInternalException err = new sbx220w.SecureBlackboxInternalException(ex, -1, "An unhandled error occurred in the RecipientFound event handler: " + ex.Message);
					if (errorHandler != null) {
						MessagedecryptorErrorEventArgs err_e = new MessagedecryptorErrorEventArgs();
						err_e._ErrorCode = err.GetCode();
						err_e._Description = err.GetMessage();
						errorHandler(this, err_e);
					}
					obj.ReportError(err);
				}
			}
		}
		#endregion
		
		#region Event Handler Delegates
		/// <summary>
		/// Handler signatures for the five events; each receives this component as sender and an
		/// args object filled by the matching Fire method.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(object sender, MessagedecryptorSupercoreInterceptEventArgs e);
		public delegate void OnErrorHandler(object sender, MessagedecryptorErrorEventArgs e);
		public delegate void OnExternalDecryptHandler(object sender, MessagedecryptorExternalDecryptEventArgs e);
		public delegate void OnNotificationHandler(object sender, MessagedecryptorNotificationEventArgs e);
		public delegate void OnRecipientFoundHandler(object sender, MessagedecryptorRecipientFoundEventArgs e);
		#endregion

		#region PropertyMethods
		
		[Category ("MessageDecryptor")]
		[Description("The certificate that was used to decrypt the message.")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Browsable (false)]
		[ReadOnly (true)]
		public Certificate Certificate {
			// Builds a new wrapper on every read, so two reads give distinct objects over the same
			// core data; null passes through as null.
			get { try { sbx220w.CertificateImpl value = this.obj.GetCertificate(); return (value != null) ? new Certificate(value) : (Certificate) null; } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxMessagedecryptorException(ex); } }
		}
		
		/// <summary>
		/// Returning false stops the designer from writing this property into generated code.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Never)]
		bool ShouldSerializeCertificate() {	return false;	}
		
		[Category ("MessageDecryptor")]
		[Description("A collection of certificates that can be used for message decryption.")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		[Browsable (false)]
		public CertificateList Certificates {
			// Wraps the core's list on each read; this property converts failures to the general
			// exception type rather than the component-specific one.
			get { try { sbx220w.CertificateListImpl value = this.obj.GetCertificates(); return (value != null) ? new CertificateList(value, false, 0) : (CertificateList) null; } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxException(ex); } }
			// Hands the list's underlying core object to the core; null clears it.
			set { try { this.obj.SetCertificates((value != null) ? (sbx220w.CertificateListImpl) value.GetUnderlyingObject() : null); } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxException(ex); } }
		}
		
		[Category ("MessageDecryptor")]
		[Description("Provides access to external signing and DC parameters.")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		[Browsable (true)]
		[ReadOnly (true)]
		public ExternalCrypto ExternalCrypto {
			get { try { sbx220w.ExternalCryptoImpl value = this.obj.GetExternalCrypto(); return (value != null) ? new ExternalCrypto(value) : (ExternalCrypto) null; } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxMessagedecryptorException(ex); } }
		}
		
		[EditorBrowsable (EditorBrowsableState.Never)]
		bool ShouldSerializeExternalCrypto() {	return false;	}
		
		[Category ("MessageDecryptor")]
		[Description("Custom signature attributes that are covered by the electronic signature.")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[Browsable (false)]
		public SignatureAttributeList SignedAttributes {
			// Read-only from here; a new wrapper is created over the core's attribute list on each
			// read.
			get { try { sbx220w.SignatureAttributeListImpl value = this.obj.GetSignedAttributes(); return (value != null) ? new SignatureAttributeList(value, true, 0) : (SignatureAttributeList) null; } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxException(ex); } }
		}
		
		[Category ("MessageDecryptor")]
		[Description("Custom unsigned attributes included in the electronic signature.")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
		[Browsable (false)]
		public SignatureAttributeList UnsignedAttributes {
			get { try { sbx220w.SignatureAttributeListImpl value = this.obj.GetUnsignedAttributes(); return (value != null) ? new SignatureAttributeList(value, true, 0) : (SignatureAttributeList) null; } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxException(ex); } }
		}
		
		[Category ("MessageDecryptor")]
		[DefaultValue ("")]
		[Description("The symmetric cipher that was used to encrypt the data.")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Browsable (false)]
		[ReadOnly (true)]
		public string EncryptionAlgorithm {
			get { try { return this.obj.GetEncryptionAlgorithm(); } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxMessagedecryptorException(ex); } }
		}
		
		[Category ("MessageDecryptor")]
		[DefaultValue (MessagedecryptorEncryptionTypes.metUnknown)]
		[Description("Specifies the kind of encrypted message to create.")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Browsable (true)]
		[ReadOnly (true)]
		public MessagedecryptorEncryptionTypes EncryptionType {
			// The core returns an integer that is cast directly to the enum, so an undefined value
			// is passed on unchanged.
			get { try { return (MessagedecryptorEncryptionTypes)this.obj.GetEncryptionType(); } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxMessagedecryptorException(ex); } }
		}
		
		[Category ("MessageDecryptor")]
		[DefaultValue (false)]
		[Description("Reserved.")]
		[Browsable (true)]
		public bool FIPSMode {
			get { try { return ((sbx220w.IComponentCore)this.obj).GetFIPSMode(); } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxMessagedecryptorException(ex); } }
			// Same setter the constructor calls to start with FIPS mode off.
			set { try { this.obj.SetFIPSMode(value);; } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxMessagedecryptorException(ex); } }
		}
		
		[Category ("MessageDecryptor")]
		[Description("Use this property to pass the input to component in the byte array form.")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Browsable (false)]
		public byte[] InputBytes {
			get { try { return this.obj.GetInputBytes(); } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxMessagedecryptorException(ex); } }
			// Clones the array before passing it on, so later changes to the caller's array do not
			// reach the core; null is forwarded as null.
			set { try { this.obj.SetInputBytes((value != null) ? (byte[]) value.Clone() : null); } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxMessagedecryptorException(ex); } }
		}
		
		[Category ("MessageDecryptor")]
		[DefaultValue ("")]
		[Description("Path to the file containing the encrypted message.")]
		[Browsable (true)]
		public string InputFile {
			get { try { return this.obj.GetInputFile(); } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxMessagedecryptorException(ex); } }
			// The constructor sets this to "", which matches its DefaultValue.
			set { try { this.obj.SetInputFile(value);; } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxMessagedecryptorException(ex); } }
		}
		
		[Category ("MessageDecryptor")]
		[DefaultValue (null)]
		[Description("The stream containing the encrypted message.")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Browsable (false)]
		public Stream InputStream {
			get { try { return this.obj.GetInputStream(); } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxMessagedecryptorException(ex); } }
			// The stream is passed through without copying, so the caller keeps ownership of it.
			set { try { this.obj.SetInputStream(value);; } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxMessagedecryptorException(ex); } }
		}
		
		[Category ("MessageDecryptor")]
		[Description("The symmetric key to use for decryption.")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Browsable (false)]
		public byte[] Key {
			get { try { return this.obj.GetKey(); } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxMessagedecryptorException(ex); } }
			// Cloned like InputBytes, so clearing the caller's array afterwards does not alter the
			// key held by the core.
			set { try { this.obj.SetKey((value != null) ? (byte[]) value.Clone() : null); } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxMessagedecryptorException(ex); } }
		}
		
		[Category ("MessageDecryptor")]
		[Description("Use this property to read the output the component object has produced.")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Browsable (false)]
		[ReadOnly (true)]
		public byte[] OutputBytes {
			// Returns whatever array the core gives back, with no copy made here.
			get { try { return this.obj.GetOutputBytes(); } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxMessagedecryptorException(ex); } }
		}
		
		[Category ("MessageDecryptor")]
		[DefaultValue ("")]
		[Description("Path to the file to save the decrypted data to.")]
		[Browsable (true)]
		public string OutputFile {
			get { try { return this.obj.GetOutputFile(); } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxMessagedecryptorException(ex); } }
			set { try { this.obj.SetOutputFile(value);; } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxMessagedecryptorException(ex); } }
		}
		
		[Category ("MessageDecryptor")]
		[DefaultValue (null)]
		[Description("The stream to save the decrypted data to.")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		[Browsable (false)]
		public Stream OutputStream {
			get { try { return this.obj.GetOutputStream(); } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxMessagedecryptorException(ex); } }
			set { try { this.obj.SetOutputStream(value);; } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxMessagedecryptorException(ex); } }
		}
		#endregion
		
		#region Methods
		
		/// <summary>
		/// Deferred license check shared by all four methods: if construction did not pass,
		/// validation runs now with the stored key, and rtk_pass is set only after it returns, so a
		/// failed check is tried again on the next call.
		/// </summary>
		public int CheckEncryptionType() {
			if (!rtk_pass) {
				sbx220w.LicenseChecker.Validate(280, typeof(Messagedecryptor), rtk);
				rtk_pass = true;
			}
			try { return this.obj.CheckEncryptionType(); } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxMessagedecryptorException(ex); }
		}
		
		public string Config(string configurationString) {
			if (!rtk_pass) {
				sbx220w.LicenseChecker.Validate(280, typeof(Messagedecryptor), rtk);
				rtk_pass = true;
			}
			// "NodeID" is answered locally and never reaches the core; every other string goes to
			// the core's Config.
			if (configurationString == "NodeID") {
			return sbx220w.NodeInfo.GetNodeId();
			}
			try { return ((sbx220w.IComponentCore)this.obj).Config(configurationString); } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxMessagedecryptorException(ex); }
		}

		/// <summary>
		/// Runs the decryption on the core with the properties set so far; core failures come back
		/// as the component-specific exception.
		/// </summary>
		public void Decrypt() {
			if (!rtk_pass) {
				sbx220w.LicenseChecker.Validate(280, typeof(Messagedecryptor), rtk);
				rtk_pass = true;
			}
			try { this.obj.Decrypt(); } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxMessagedecryptorException(ex); }
		}
		
		/// <summary>
		/// Both strings are forwarded unchanged, and the core's reply is returned as is.
		/// </summary>
		public string DoAction(string actionID, string actionParams) {
			if (!rtk_pass) {
				sbx220w.LicenseChecker.Validate(280, typeof(Messagedecryptor), rtk);
				rtk_pass = true;
			}
			try { return this.obj.DoAction(actionID, actionParams); } catch (sbx220w.SecureBlackboxInternalException ex) { throw new SecureBlackboxMessagedecryptorException(ex); }
		}
		
		#endregion

	}
}
