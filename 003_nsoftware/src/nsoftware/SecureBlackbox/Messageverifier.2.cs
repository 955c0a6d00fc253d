/*
 * Wraps a message-verification engine, held in the private obj field, as a designer-friendly
 * Component. Public properties forward reads and writes to that engine and rethrow its zi failures
 * as SecureBlackbox exceptions. The public Fire methods build typed event arguments and run
 * subscribed handlers, either directly or marshalled onto the InvokeThrough control's thread.
 * Exceptions thrown by a handler are reported to Error subscribers and to the engine. The
 * constructor picks one of four licensing paths and records in rtk_pass whether the keyed step is
 * done; otherwise each operation method does that step itself before forwarding.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.IO;
using sbx220w;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Names the provider that LicenseManager consults when the constructor calls Validate for this
	/// type.
	/// </summary>
	[LicenseProvider(typeof(MessageverifierExtraValues))]
	[DefaultEvent("OnTimestampValidated")]
	public class Messageverifier : Component, IDisposable, Ez, za {
		/// <summary>
		/// Engine object that every property and operation forwards to; the constructor creates it
		/// with this component and syncObj.
		/// </summary>
		private by obj;
		/// <summary>
		/// Shared lock: the engine gets it at construction, and each Fire method holds it while
		/// waiting for a handler marshalled to InvokeThrough.
		/// </summary>
		private object syncObj = new object();
		/// <summary>
		/// Static key for LockContext and UnlockContext, so the temporary license context cannot be
		/// changed by other code until this type unlocks it with the same object.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Static cache read first by GetHttpContext; while it is null the value comes from
		/// GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// Runtime license key: set from the constructor argument or the RuntimeLicense setter, or
		/// filled in lazily by the RuntimeLicense getter.
		/// </summary>
		private string rtk = null;
		/// <summary>
		/// License returned by LicenseManager.Validate in the constructor's last branch; stays null
		/// on every other branch and is disposed in MyDispose.
		/// </summary>
		private License lob = null;
		/// <summary>
		/// Backing delegates for the eight events, changed only through the compare-exchange
		/// accessors below; a null field means no subscriber, and the matching Fire method then
		/// returns at once.
		/// </summary>
		private OnSupercoreInterceptHandler supercoreInterceptEvent = null;
		private OnErrorHandler errorEvent = null;
		private OnNotificationHandler notificationEvent = null;
		private OnRecipientFoundHandler recipientFoundEvent = null;
		private OnSignatureFoundHandler signatureFoundEvent = null;
		private OnSignatureValidatedHandler signatureValidatedEvent = null;
		private OnTimestampFoundHandler timestampFoundEvent = null;
		private OnTimestampValidatedHandler timestampValidatedEvent = null;
		/// <summary>
		/// Control chosen through InvokeThrough; when set, handlers may be marshalled to its
		/// thread.
		/// </summary>
		private Control invoker = null;
		
		/// <summary>
		/// One delegate type per event, each receiving the component as sender and its own
		/// event-argument class.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(object sender, MessageverifierSupercoreInterceptEventArgs e);
		public delegate void OnErrorHandler(object sender, MessageverifierErrorEventArgs e);
		public delegate void OnNotificationHandler(object sender, MessageverifierNotificationEventArgs e);
		public delegate void OnRecipientFoundHandler(object sender, MessageverifierRecipientFoundEventArgs e);
		public delegate void OnSignatureFoundHandler(object sender, MessageverifierSignatureFoundEventArgs e);
		public delegate void OnSignatureValidatedHandler(object sender, MessageverifierSignatureValidatedEventArgs e);
		public delegate void OnTimestampFoundHandler(object sender, MessageverifierTimestampFoundEventArgs e);
		public delegate void OnTimestampValidatedHandler(object sender, MessageverifierTimestampValidatedEventArgs e);
		
		/// <summary>
		/// Always yields null here, so GetHttpContext returns null unless httpCtx holds a value.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}
		
		/// <summary>
		/// Any exception is mapped to null, so the constructor treats a failure the same as having
		/// no context and moves to its final branch.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

        /// <summary>
        /// Becomes true once the keyed licensing step is done. The constructor sets it on its first
        /// two branches; otherwise the first operation method performs sbx220w.f.L itself and sets
        /// it, so that call is made at most once per instance on a single thread.
        /// </summary>
        private bool rtk_pass = false;

		/// <summary>
		/// Convenience constructors chain to the full one, passing null for whichever of container
		/// or key is not given.
		/// </summary>
		public Messageverifier() : this(null, null) {
		}

		public Messageverifier(String rtk) : this(null, rtk) {
		}
		
		public Messageverifier(IContainer container) : this(container, null) {
		}
		
		/// <summary>
		/// Full constructor: registers with the container, creates and seeds the engine, then
		/// selects a licensing path.
		/// </summary>
		public Messageverifier(IContainer container, String rtk) {
			// Adding to the container makes the container's disposal dispose this component too; a
			// null container skips registration.
			if(container != null) {
				container.Add(this);
			}
		
			// Called before the engine exists, so this step does not depend on obj.
			sbx220w.c.L();
			try {
				// The engine receives this component and the same lock object that the Fire
				// methods use.
				obj = new by(this, syncObj);
				// These calls use the setters behind DataFile, FIPSMode, HashAlgorithm, InputFile
				// and OutputFile, so those start as empty strings and false, matching their
				// DefaultValue attributes; a zi thrown here is caught and ignored.
				obj.K("");
				obj.d(false);
				obj.O("");
				obj.f("");
				obj.U("");
			} catch(zi ex) {
			}

			// Licensing choice in order: Qyy.H() true, then an explicit key, then a non-null
			// context at runtime, then standard LicenseManager validation. Only the first two set
			// rtk_pass here.
			if(Qyy.H()) {
				rtk_pass = true;
			} else if(rtk != null) {
				this.rtk = rtk;
				sbx220w.f.L(278, typeof(Messageverifier), rtk);
				rtk_pass = true;
				sbx220w.c.A(rtk);
			} else if(GetHttpContext() != null 
			          && LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				// CurrentContext is process-wide, so swapping it is done under a lock on the
				// LicenseManager type, keeping other code that locks the same object from
				// interleaving.
				lock(typeof(LicenseManager)) {
					// Saved so the finally block can put back whatever context was active before.
					LicenseContext __curLicCtx = LicenseManager.CurrentContext;
					try {
						// A temporary sbx220w.O context is installed and then locked with
						// licenseManagerLock, so it stays in place for the Validate call.
						LicenseManager.CurrentContext = new sbx220w.O();
						LicenseManager.LockContext(licenseManagerLock);
						// The returned license is discarded and any exception is swallowed, so lob
						// stays null and rtk_pass stays false; the first operation method will
						// then do the keyed step.
						LicenseManager.Validate(typeof(Messageverifier), this);
					} catch(Exception) {
					} finally {
						// Unlocking must come before restoring, because LicenseManager rejects a
						// change to CurrentContext while the context is locked.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = __curLicCtx;
					}
				}
			} else {
				// Standard .NET validation, which throws LicenseException when no valid license is
				// found, so construction fails on this path; the license object is kept in lob for
				// disposal.
				lob = LicenseManager.Validate(typeof(Messageverifier), this);
			}
		}
		
		[DefaultValue("")]
		[Browsable(false)]
		[Category("MessageVerifier")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public String RuntimeLicense {
			get {
				// A non-empty cached key is returned without asking again.
				if(rtk != null && rtk.Length > 0) return rtk;
				try {
					// Otherwise the key comes from sbx220w.f.S with the same constant and type
					// used elsewhere; n is required by the signature and then ignored, and any
					// failure leaves rtk as it was.
					int n = 0; rtk = sbx220w.f.S(278, typeof(Messageverifier), ref n);
				} catch(Exception ex) {
				}
				// Only a non-empty key is passed on to sbx220w.c.A.
				if(!String.IsNullOrEmpty(rtk)) {
					sbx220w.c.A(rtk);
				}
				// Never returns null: a missing key is reported as an empty string.
				return rtk == null ? "" : rtk;
			}
			set {
				// The value "-" clears the stored key and passes an empty string to sbx220w.c.A;
				// null or empty assignments are ignored and keep the previous key. Neither case
				// changes rtk_pass.
				if(value == "-") {
					rtk = null;
					sbx220w.c.A("");
				} else if(value != null && value.Length > 0) {
					rtk = value;
					sbx220w.c.A(rtk);
				}
			}
		}

		/// <summary>
		/// Releases the license first and clears lob, so a repeated call does not dispose it twice;
		/// the engine is disposed whenever obj is non-null.
		/// </summary>
		private void MyDispose() {
			if(lob != null) {
				lob.Dispose();
				lob = null;
			}
			if(obj != null) obj.Dispose();
		}

		/// <summary>
		/// The try/finally makes sure Component's own disposal, such as leaving its container,
		/// still runs if releasing the license or engine throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try { MyDispose(); } finally { base.Dispose(disposing); }
		}

		/// <summary>
		/// The getter returns a fixed product and build string; the empty setter lets the designer
		/// show and "edit" the property through the About editor without storing anything.
		/// </summary>
		[Editor(typeof(AboutMessageverifierTypeEditor), typeof(UITypeEditor))]
		[ParenthesizePropertyName(true)]
		[DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About {
			get {
				return "SecureBlackbox 2022 [Build 8874]";
			}
			set {
			}
		}

		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept {
			// Lock-free subscribe: read the current delegate, combine the new handler into a copy,
			// and swap it in with CompareExchange only if the field still holds what was read; if
			// another thread changed it in between, retry with the newer value.
			add { OnSupercoreInterceptHandler tmp = supercoreInterceptEvent, tmp2; do { tmp2 = tmp; tmp = System.Threading.Interlocked.CompareExchange<OnSupercoreInterceptHandler> (ref supercoreInterceptEvent, (OnSupercoreInterceptHandler) Delegate.Combine (tmp2, value), tmp2); } while (tmp != tmp2); }
			// Unsubscribe uses the same retry loop with Delegate.Remove; removing a handler that
			// was never added leaves the list unchanged, and removing the last one sets the field
			// back to null.
			remove { OnSupercoreInterceptHandler tmp = supercoreInterceptEvent, tmp2; do { tmp2 = tmp; tmp = System.Threading.Interlocked.CompareExchange<OnSupercoreInterceptHandler> (ref supercoreInterceptEvent, (OnSupercoreInterceptHandler) Delegate.Remove (tmp2, value), tmp2); } while (tmp != tmp2); }
		}

		/// <summary>
		/// Besides errors the engine reports through FireError, this event also receives wrapped
		/// exceptions thrown by the handlers of the other events.
		/// </summary>
		[Description("Information about errors during PKCS#7 message verification.")]
		public event OnErrorHandler OnError {
			add { OnErrorHandler tmp = errorEvent, tmp2; do { tmp2 = tmp; tmp = System.Threading.Interlocked.CompareExchange<OnErrorHandler> (ref errorEvent, (OnErrorHandler) Delegate.Combine (tmp2, value), tmp2); } while (tmp != tmp2); }
			remove { OnErrorHandler tmp = errorEvent, tmp2; do { tmp2 = tmp; tmp = System.Threading.Interlocked.CompareExchange<OnErrorHandler> (ref errorEvent, (OnErrorHandler) Delegate.Remove (tmp2, value), tmp2); } while (tmp != tmp2); }
		}

		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification {
			add { OnNotificationHandler tmp = notificationEvent, tmp2; do { tmp2 = tmp; tmp = System.Threading.Interlocked.CompareExchange<OnNotificationHandler> (ref notificationEvent, (OnNotificationHandler) Delegate.Combine (tmp2, value), tmp2); } while (tmp != tmp2); }
			remove { OnNotificationHandler tmp = notificationEvent, tmp2; do { tmp2 = tmp; tmp = System.Threading.Interlocked.CompareExchange<OnNotificationHandler> (ref notificationEvent, (OnNotificationHandler) Delegate.Remove (tmp2, value), tmp2); } while (tmp != tmp2); }
		}

		[Description("Fires to report a message addressee parameters.")]
		public event OnRecipientFoundHandler OnRecipientFound {
			add { OnRecipientFoundHandler tmp = recipientFoundEvent, tmp2; do { tmp2 = tmp; tmp = System.Threading.Interlocked.CompareExchange<OnRecipientFoundHandler> (ref recipientFoundEvent, (OnRecipientFoundHandler) Delegate.Combine (tmp2, value), tmp2); } while (tmp != tmp2); }
			remove { OnRecipientFoundHandler tmp = recipientFoundEvent, tmp2; do { tmp2 = tmp; tmp = System.Threading.Interlocked.CompareExchange<OnRecipientFoundHandler> (ref recipientFoundEvent, (OnRecipientFoundHandler) Delegate.Remove (tmp2, value), tmp2); } while (tmp != tmp2); }
		}

		[Description("Signifies the start of signature validation.")]
		public event OnSignatureFoundHandler OnSignatureFound {
			add { OnSignatureFoundHandler tmp = signatureFoundEvent, tmp2; do { tmp2 = tmp; tmp = System.Threading.Interlocked.CompareExchange<OnSignatureFoundHandler> (ref signatureFoundEvent, (OnSignatureFoundHandler) Delegate.Combine (tmp2, value), tmp2); } while (tmp != tmp2); }
			remove { OnSignatureFoundHandler tmp = signatureFoundEvent, tmp2; do { tmp2 = tmp; tmp = System.Threading.Interlocked.CompareExchange<OnSignatureFoundHandler> (ref signatureFoundEvent, (OnSignatureFoundHandler) Delegate.Remove (tmp2, value), tmp2); } while (tmp != tmp2); }
		}

		[Description("Marks the completion of the signature validation routine.")]
		public event OnSignatureValidatedHandler OnSignatureValidated {
			add { OnSignatureValidatedHandler tmp = signatureValidatedEvent, tmp2; do { tmp2 = tmp; tmp = System.Threading.Interlocked.CompareExchange<OnSignatureValidatedHandler> (ref signatureValidatedEvent, (OnSignatureValidatedHandler) Delegate.Combine (tmp2, value), tmp2); } while (tmp != tmp2); }
			remove { OnSignatureValidatedHandler tmp = signatureValidatedEvent, tmp2; do { tmp2 = tmp; tmp = System.Threading.Interlocked.CompareExchange<OnSignatureValidatedHandler> (ref signatureValidatedEvent, (OnSignatureValidatedHandler) Delegate.Remove (tmp2, value), tmp2); } while (tmp != tmp2); }
		}

		[Description("Signifies the start of a timestamp validation routine.")]
		public event OnTimestampFoundHandler OnTimestampFound {
			add { OnTimestampFoundHandler tmp = timestampFoundEvent, tmp2; do { tmp2 = tmp; tmp = System.Threading.Interlocked.CompareExchange<OnTimestampFoundHandler> (ref timestampFoundEvent, (OnTimestampFoundHandler) Delegate.Combine (tmp2, value), tmp2); } while (tmp != tmp2); }
			remove { OnTimestampFoundHandler tmp = timestampFoundEvent, tmp2; do { tmp2 = tmp; tmp = System.Threading.Interlocked.CompareExchange<OnTimestampFoundHandler> (ref timestampFoundEvent, (OnTimestampFoundHandler) Delegate.Remove (tmp2, value), tmp2); } while (tmp != tmp2); }
		}

		[Description("Reports the completion of the timestamp validation routine.")]
		public event OnTimestampValidatedHandler OnTimestampValidated {
			add { OnTimestampValidatedHandler tmp = timestampValidatedEvent, tmp2; do { tmp2 = tmp; tmp = System.Threading.Interlocked.CompareExchange<OnTimestampValidatedHandler> (ref timestampValidatedEvent, (OnTimestampValidatedHandler) Delegate.Combine (tmp2, value), tmp2); } while (tmp != tmp2); }
			remove { OnTimestampValidatedHandler tmp = timestampValidatedEvent, tmp2; do { tmp2 = tmp; tmp = System.Threading.Interlocked.CompareExchange<OnTimestampValidatedHandler> (ref timestampValidatedEvent, (OnTimestampValidatedHandler) Delegate.Remove (tmp2, value), tmp2); } while (tmp != tmp2); }
		}

		/// <summary>
		/// When set, a Fire method called on a thread other than this control's own thread runs the
		/// handler on the control's thread; when null, handlers run on whatever thread calls Fire.
		/// </summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		[DefaultValue(null)]
		public Control InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Both directions go to the engine; the setter reaches it through the zp cast.
			get { return obj.O(); }
			set { ((zp)obj).a(value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, String id, Object sbbObj) {
			if(supercoreInterceptEvent != null) {
				MessageverifierSupercoreInterceptEventArgs e = new MessageverifierSupercoreInterceptEventArgs();
				// Each args object takes its Charset from the engine's IP() before the handler
				// sees it.
				e.Charset = ((zp)obj).IP();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					// Marshalling happens only when a control is set and the current thread is not
					// the control's thread; otherwise the handler runs directly on the current
					// thread.
					if(invoker != null && invoker.InvokeRequired) {
						// The lock is held through the whole wait, so a second Fire on another
						// thread that also needs marshalling waits until this handler finishes.
						lock(syncObj) {
							// The handler is posted with BeginInvoke, and the loop below calls
							// zz.H with syncObj and 10 until the posted call reports completion.
							IAsyncResult iar = invoker.BeginInvoke(supercoreInterceptEvent, new Object[] {this, e});
							while(!iar.IsCompleted) zz.H(syncObj, 10);
							// EndInvoke rethrows an exception raised by the handler on the
							// control's thread, so it reaches the catch below just as a direct
							// call's exception would.
							invoker.EndInvoke(iar);
						}
					} else {
						supercoreInterceptEvent(this, e);
					}
				} catch(Exception ex1) {
					// The handler's exception is wrapped with code -1 and a message naming this
					// event; Error subscribers are called directly on this thread, without
					// InvokeThrough marshalling, before the zi goes to obj.f.
					zi ex2 = new zi(ex1, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex1.Message);
					if(errorEvent != null) {
						MessageverifierErrorEventArgs e2 = new MessageverifierErrorEventArgs();
						e2._ErrorCode = ex2.p();
						e2._Description = ex2.W();
						errorEvent(this, e2);
					}
					obj.f(ex2);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(Int32 errorCode, String description) {
			if(errorEvent != null) {
				MessageverifierErrorEventArgs e = new MessageverifierErrorEventArgs();
				e.Charset = ((zp)obj).IP();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if(invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult iar = invoker.BeginInvoke(errorEvent, new Object[] {this, e});
							while(!iar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(iar);
						}
					} else {
						errorEvent(this, e);
					}
				} catch(Exception ex1) {
					zi ex2 = new zi(ex1, -1, "An unhandled error occurred in the Error event handler: " + ex1.Message);
					obj.f(ex2);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(String eventID, String eventParam) {
			if(notificationEvent != null) {
				MessageverifierNotificationEventArgs e = new MessageverifierNotificationEventArgs();
				e.Charset = ((zp)obj).IP();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					if(invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult iar = invoker.BeginInvoke(notificationEvent, new Object[] {this, e});
							while(!iar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(iar);
						}
					} else {
						notificationEvent(this, e);
					}
				} catch(Exception ex1) {
					zi ex2 = new zi(ex1, -1, "An unhandled error occurred in the Notification event handler: " + ex1.Message);
					if(errorEvent != null) {
						MessageverifierErrorEventArgs e2 = new MessageverifierErrorEventArgs();
						e2._ErrorCode = ex2.p();
						e2._Description = ex2.W();
						errorEvent(this, e2);
					}
					obj.f(ex2);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRecipientFound(String issuerRDN, Byte[] serialNumber, Byte[] subjectKeyID, Boolean certFound) {
			if(recipientFoundEvent != null) {
				MessageverifierRecipientFoundEventArgs e = new MessageverifierRecipientFoundEventArgs();
				e.Charset = ((zp)obj).IP();
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._CertFound = certFound;
				try {
					if(invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult iar = invoker.BeginInvoke(recipientFoundEvent, new Object[] {this, e});
							while(!iar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(iar);
						}
					} else {
						recipientFoundEvent(this, e);
					}
				} catch(Exception ex1) {
					zi ex2 = new zi(ex1, -1, "An unhandled error occurred in the RecipientFound event handler: " + ex1.Message);
					if(errorEvent != null) {
						MessageverifierErrorEventArgs e2 = new MessageverifierErrorEventArgs();
						e2._ErrorCode = ex2.p();
						e2._Description = ex2.W();
						errorEvent(this, e2);
					}
					obj.f(ex2);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureFound(String issuerRDN, Byte[] serialNumber, Byte[] subjectKeyID, Boolean certFound, Boolean[] validateSignature, Boolean[] validateChain) {
			if(signatureFoundEvent != null) {
				MessageverifierSignatureFoundEventArgs e = new MessageverifierSignatureFoundEventArgs();
				e.Charset = ((zp)obj).IP();
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._CertFound = certFound;
				e._ValidateSignature = validateSignature[0];
				e._ValidateChain = validateChain[0];
				try {
					if(invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult iar = invoker.BeginInvoke(signatureFoundEvent, new Object[] {this, e});
							while(!iar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(iar);
						}
					} else {
						signatureFoundEvent(this, e);
					}
				} catch(Exception ex1) {
					zi ex2 = new zi(ex1, -1, "An unhandled error occurred in the SignatureFound event handler: " + ex1.Message);
					if(errorEvent != null) {
						MessageverifierErrorEventArgs e2 = new MessageverifierErrorEventArgs();
						e2._ErrorCode = ex2.p();
						e2._Description = ex2.W();
						errorEvent(this, e2);
					}
					obj.f(ex2);
				}
				// Runs after the catch, so whatever the handler set before any exception is still
				// written back to the caller.
				validateSignature[0] = e._ValidateSignature;
				validateChain[0] = e._ValidateChain;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureValidated(String issuerRDN, Byte[] serialNumber, Byte[] subjectKeyID, Int32 validationResult) {
			if(signatureValidatedEvent != null) {
				MessageverifierSignatureValidatedEventArgs e = new MessageverifierSignatureValidatedEventArgs();
				e.Charset = ((zp)obj).IP();
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._ValidationResult = validationResult;
				try {
					if(invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult iar = invoker.BeginInvoke(signatureValidatedEvent, new Object[] {this, e});
							while(!iar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(iar);
						}
					} else {
						signatureValidatedEvent(this, e);
					}
				} catch(Exception ex1) {
					zi ex2 = new zi(ex1, -1, "An unhandled error occurred in the SignatureValidated event handler: " + ex1.Message);
					if(errorEvent != null) {
						MessageverifierErrorEventArgs e2 = new MessageverifierErrorEventArgs();
						e2._ErrorCode = ex2.p();
						e2._Description = ex2.W();
						errorEvent(this, e2);
					}
					obj.f(ex2);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampFound(String issuerRDN, Byte[] serialNumber, Byte[] subjectKeyID, Boolean certFound, Boolean[] validateTimestamp, Boolean[] validateChain) {
			if(timestampFoundEvent != null) {
				MessageverifierTimestampFoundEventArgs e = new MessageverifierTimestampFoundEventArgs();
				e.Charset = ((zp)obj).IP();
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._CertFound = certFound;
				e._ValidateTimestamp = validateTimestamp[0];
				e._ValidateChain = validateChain[0];
				try {
					if(invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult iar = invoker.BeginInvoke(timestampFoundEvent, new Object[] {this, e});
							while(!iar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(iar);
						}
					} else {
						timestampFoundEvent(this, e);
					}
				} catch(Exception ex1) {
					zi ex2 = new zi(ex1, -1, "An unhandled error occurred in the TimestampFound event handler: " + ex1.Message);
					if(errorEvent != null) {
						MessageverifierErrorEventArgs e2 = new MessageverifierErrorEventArgs();
						e2._ErrorCode = ex2.p();
						e2._Description = ex2.W();
						errorEvent(this, e2);
					}
					obj.f(ex2);
				}
				// Written back even when the handler threw, as in FireSignatureFound.
				validateTimestamp[0] = e._ValidateTimestamp;
				validateChain[0] = e._ValidateChain;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampValidated(String issuerRDN, Byte[] serialNumber, Byte[] subjectKeyID, String time, Int32 validationResult, Int32 chainValidationResult, Int32 chainValidationDetails) {
			if(timestampValidatedEvent != null) {
				MessageverifierTimestampValidatedEventArgs e = new MessageverifierTimestampValidatedEventArgs();
				e.Charset = ((zp)obj).IP();
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._Time = time;
				e._ValidationResult = validationResult;
				e._ChainValidationResult = chainValidationResult;
				e._ChainValidationDetails = chainValidationDetails;
				try {
					if(invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult iar = invoker.BeginInvoke(timestampValidatedEvent, new Object[] {this, e});
							while(!iar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(iar);
						}
					} else {
						timestampValidatedEvent(this, e);
					}
				} catch(Exception ex1) {
					zi ex2 = new zi(ex1, -1, "An unhandled error occurred in the TimestampValidated event handler: " + ex1.Message);
					if(errorEvent != null) {
						MessageverifierErrorEventArgs e2 = new MessageverifierErrorEventArgs();
						e2._ErrorCode = ex2.p();
						e2._Description = ex2.W();
						errorEvent(this, e2);
					}
					obj.f(ex2);
				}
			}
		}

		[Browsable(false)]
		[Category("MessageVerifier")]
		[Description("A collection of certificates included in the electronic signature.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public CertificateList Certificates {
			// Each read wraps the engine's list in a new CertificateList, passing true and 0; a
			// null list stays null. Failures become SecureBlackboxException, not the
			// Messageverifier-specific type used by most other members here.
			get {
				try{
					QnT r = ((by)obj).Im();
					return r != null ? new CertificateList(r, true, 0) : null;
				} catch(zi ex1) {
					throw new SecureBlackboxException(ex1);
				}
			}
		}


		[Browsable(false)]
		[Category("MessageVerifier")]
		[Description("Additional certificates for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList KnownCertificates {
			// Wrapped like Certificates, but with false as the second constructor argument.
			get {
				try{
					QnT r = ((by)obj).Dv();
					return r != null ? new CertificateList(r, false, 0) : null;
				} catch(zi ex1) {
					throw new SecureBlackboxException(ex1);
				}
			}
			// The CertificateList's underlying object itself is passed to the engine, not a copy;
			// assigning null passes null.
			set {
				try{
					((by)obj).b(value != null ? (QnT) value.GetUnderlyingObject() : null);
				} catch(zi ex1) {
					throw new SecureBlackboxException(ex1);
				}
			}
		}


		[Browsable(false)]
		[Category("MessageVerifier")]
		[Description("Custom signature attributes that are covered by the electronic signature.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public SignatureAttributeList SignedAttributes {
			// A new wrapper is built on each read from the engine's attribute list; null stays
			// null.
			get {
				try{
					Ei r = ((by)obj).Io();
					return r != null ? new SignatureAttributeList(r, true, 0) : null;
				} catch(zi ex1) {
					throw new SecureBlackboxException(ex1);
				}
			}
		}


		[Browsable(false)]
		[Category("MessageVerifier")]
		[Description("The certificate that was used to create the signature.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public Certificate SigningCertificate {
			// Each read builds a new Certificate wrapper, so two reads give different wrapper
			// objects; null when the engine returns none.
			get {
				try{
					Qnc r = ((by)obj).DT();
					return r != null ? new Certificate(r) : null;
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCertificate() { 
			return false;
		}

		[Browsable(false)]
		[Category("MessageVerifier")]
		[Description("Contains the timestamp which is being validated.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public TimestampInfo Timestamp {
			// Wrapped in a new TimestampInfo on each read; null when the engine returns none.
			get {
				try{
					iQ r = ((by)obj).Dw();
					return r != null ? new TimestampInfo(r) : null;
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTimestamp() { 
			return false;
		}

		[Browsable(false)]
		[Category("MessageVerifier")]
		[Description("The certificate of the Time Stamping Authority.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public Certificate TSACertificate {
			// Same wrapping as SigningCertificate, but read from a different engine member.
			get {
				try{
					Qnc r = ((by)obj).Dh();
					return r != null ? new Certificate(r) : null;
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTSACertificate() { 
			return false;
		}

		[Browsable(false)]
		[Category("MessageVerifier")]
		[Description("Custom unsigned attributes included in the electronic signature.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public SignatureAttributeList UnsignedAttributes {
			// Same construction as SignedAttributes, using the engine's other attribute list.
			get {
				try{
					Ei r = ((by)obj).Iu();
					return r != null ? new SignatureAttributeList(r, true, 0) : null;
				} catch(zi ex1) {
					throw new SecureBlackboxException(ex1);
				}
			}
		}


		[Browsable(false)]
		[Category("MessageVerifier")]
		[DefaultValue("")]
		[Description("Returns a signature's claimed signing time.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public String ClaimedSigningTime {
			// The string comes straight from the engine, with no parsing here.
			get {
				try{
					return ((by)obj).Ic();
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
		}


		[Browsable(false)]
		[Category("MessageVerifier")]
		[DefaultValue("")]
		[Description("A content type property of the signed message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public String ContentType {
			get {
				try{
					return ((by)obj).Ij();
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
		}


		[Browsable(false)]
		[Category("MessageVerifier")]
		[Description("Use this property to pass the original signed data to component in the byte array form.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] DataBytes {
			// Returns the engine's array as given; only the setter makes a copy.
			get {
				try{
					return ((by)obj).DX();
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
			// The setter hands the engine a clone, so later changes to the caller's array do not
			// reach it; null is passed through as null.
			set {
				try{
					((by)obj).E((value != null) ? (byte[]) value.Clone() : (null));
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
		}

		[Browsable(true)]
		[Category("MessageVerifier")]
		[DefaultValue("")]
		[Description("The name of the file containing the original signed data.")]
		public String DataFile {
			// DataFile uses the same engine setter the constructor calls with an empty string.
			get {
				try{
					return ((by)obj).Dk();
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
			set {
				try{
					((by)obj).K(value);
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
		}

		[Browsable(false)]
		[Category("MessageVerifier")]
		[DefaultValue(null)]
		[Description("A stream containing the originally signed data.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Stream DataStream {
			get {
				try{
					return ((by)obj).DD();
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
			// The stream object is handed to the engine as is.
			set {
				try{
					((by)obj).H(value);
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
		}

		[Browsable(true)]
		[Category("MessageVerifier")]
		[DefaultValue(false)]
		[Description("Reserved.")]
		public bool FIPSMode {
			// FIPSMode maps to the engine's d() getter and d(bool) setter, which the constructor
			// sets to false.
			get {
				try{
					return ((by)obj).d();
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
			set {
				try{
					((by)obj).d(value);
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
		}

		[Browsable(true)]
		[Category("MessageVerifier")]
		[DefaultValue("")]
		[Description("Hash algorithm which was used to calculate the signature.")]
		public String HashAlgorithm {
			// The getter and setter use different engine members: Iy() to read and O(value) to
			// write.
			get {
				try{
					return ((by)obj).Iy();
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
			set {
				try{
					((by)obj).O(value);
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
		}

		[Browsable(false)]
		[Category("MessageVerifier")]
		[Description("Use this property to pass the input to component in the byte array form.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] InputBytes {
			get {
				try{
					return ((by)obj).DB();
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
			// Same cloning as DataBytes, so the engine keeps its own copy of the input.
			set {
				try{
					((by)obj).p((value != null) ? (byte[]) value.Clone() : (null));
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
		}

		[Browsable(true)]
		[Category("MessageVerifier")]
		[DefaultValue("")]
		[Description("Path to the file containing the signed message.")]
		public String InputFile {
			get {
				try{
					return ((by)obj).Iz();
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
			set {
				try{
					((by)obj).f(value);
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
		}

		[Browsable(false)]
		[Category("MessageVerifier")]
		[DefaultValue(false)]
		[Description("Specifies whether the input source contains the hash of the data or the actual data.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool InputIsHash {
			get {
				try{
					return ((by)obj).De();
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
			// The flag goes straight to the engine's i(value); nothing here checks it against the
			// other inputs.
			set {
				try{
					((by)obj).i(value);
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
		}

		[Browsable(false)]
		[Category("MessageVerifier")]
		[DefaultValue(null)]
		[Description("The stream containing the signed message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Stream InputStream {
			get {
				try{
					return ((by)obj).DL();
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
			set {
				try{
					((by)obj).J(value);
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
		}

		/// <summary>
		/// Read-only here; the "SHA256" DefaultValue is only a designer hint, and the actual value
		/// always comes from the engine.
		/// </summary>
		[Browsable(true)]
		[Category("MessageVerifier")]
		[DefaultValue("SHA256")]
		[Description("Specifies the hash algorithm to be used.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public String MACAlgorithm {
			get {
				try{
					return ((by)obj).Ir();
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
		}

		[Browsable(false)]
		[Category("MessageVerifier")]
		[Description("Use this property to read the output the component object has produced.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public byte[] OutputBytes {
			// The engine's output array is returned as it comes.
			get {
				try{
					return ((by)obj).DN();
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
		}

		[Browsable(true)]
		[Category("MessageVerifier")]
		[DefaultValue("")]
		[Description("Path to the file to save the extracted data to.")]
		public String OutputFile {
			get {
				try{
					return ((by)obj).DF();
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
			set {
				// Uses the same engine setter the constructor seeds with an empty string.
				try{
					((by)obj).U(value);
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
		}

		[Browsable(false)]
		[Category("MessageVerifier")]
		[DefaultValue(null)]
		[Description("The stream to save the extracted data to.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Stream OutputStream {
			get {
				try{
					return ((by)obj).DI();
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
			// The stream object is handed to the engine unchanged, like DataStream and
			// InputStream.
			set {
				try{
					((by)obj).a(value);
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
		}

		[Browsable(false)]
		[Category("MessageVerifier")]
		[DefaultValue(MessageverifierSignatureTypes.stUnknown)]
		[Description("The type of the processed signature.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public MessageverifierSignatureTypes SignatureType {
			// The engine's integer is cast to the enum; a value with no matching member passes
			// through unchanged instead of throwing.
			get {
				try{
					return (MessageverifierSignatureTypes) ((by)obj).DP();
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
		}

		[Browsable(false)]
		[Category("MessageVerifier")]
		[DefaultValue(MessageverifierSignatureValidationResults.svtValid)]
		[Description("The signature validation result.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public MessageverifierSignatureValidationResults SignatureValidationResult {
			// Same unchecked cast as SignatureType; the DefaultValue is only a designer hint.
			get {
				try{
					return (MessageverifierSignatureValidationResults) ((by)obj).IA();
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
		}

		[Browsable(false)]
		[Category("MessageVerifier")]
		[DefaultValue(false)]
		[Description("Indicates whether or not the signature is timestamped.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public bool Timestamped {
			// Read directly from the engine; this class does not cache it.
			get {
				try{
					return ((by)obj).Ds();
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
		}

		[Browsable(false)]
		[Category("MessageVerifier")]
		[DefaultValue("")]
		[Description("Contains the certified signing time.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public String ValidatedSigningTime {
			// Returned as the engine's string, separate from ClaimedSigningTime.
			get {
				try{
					return ((by)obj).Iq();
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
		}


		/// <summary>
		/// Each operation first does the deferred keyed licensing call if the constructor did not,
		/// passing rtk, which may still be null, and then forwards to the engine.
		/// </summary>
		public Int32 CheckSignatureType() {
			if(!rtk_pass) { 
				sbx220w.f.L(278, typeof(Messageverifier), rtk);
				rtk_pass = true; 
			} 
			try{
				return ((by)obj).Dm();
			} catch(zi ex1) {
				throw new SecureBlackboxMessageverifierException(ex1);
			}
		}
		public String Config(String configurationString) {
			if(!rtk_pass) { 
				sbx220w.f.L(278, typeof(Messageverifier), rtk);
				rtk_pass = true; 
			} 
			// The exact, case-sensitive string "NodeID" is answered by sbx220w.r.A() without
			// touching the engine; any other string goes to the engine through its zp view.
			if(configurationString == "NodeID") { 
				return sbx220w.r.A();
			} else { 
				try{
					return ((zp)obj).S(configurationString);
				} catch(zi ex1) {
					throw new SecureBlackboxMessageverifierException(ex1);
				}
			}
		}
		/// <summary>
		/// Both strings go to the engine unchanged, and its string result is returned.
		/// </summary>
		public String DoAction(String actionID, String actionParams) {
			if(!rtk_pass) { 
				sbx220w.f.L(278, typeof(Messageverifier), rtk);
				rtk_pass = true; 
			} 
			try{
				return ((by)obj).kA(actionID, actionParams);
			} catch(zi ex1) {
				throw new SecureBlackboxMessageverifierException(ex1);
			}
		}
		/// <summary>
		/// Verify and VerifyDetached differ only in the engine member they call: DG() here and DA()
		/// below. Results are read afterwards through properties such as SignatureValidationResult.
		/// </summary>
		public void Verify() {
			if(!rtk_pass) { 
				sbx220w.f.L(278, typeof(Messageverifier), rtk);
				rtk_pass = true; 
			} 
			try{
				((by)obj).DG();
			} catch(zi ex1) {
				throw new SecureBlackboxMessageverifierException(ex1);
			}
		}
		/// <summary>
		/// Calls the engine's DA() after the same deferred licensing step, wrapping zi failures the
		/// same way as Verify.
		/// </summary>
		public void VerifyDetached() {
			if(!rtk_pass) { 
				sbx220w.f.L(278, typeof(Messageverifier), rtk);
				rtk_pass = true; 
			} 
			try{
				((by)obj).DA();
			} catch(zi ex1) {
				throw new SecureBlackboxMessageverifierException(ex1);
			}
		}
	}
}
