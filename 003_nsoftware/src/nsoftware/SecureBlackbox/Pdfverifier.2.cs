/*
 * Exposes PDF signature verification as a Windows Forms component by forwarding every property and
 * method to one wrapped object, obj, which is created in the constructor together with the lock
 * syncObj. Getters wrap what obj returns in public types and setters unwrap public types back into
 * obj. Any sbx220w.zi thrown by obj is rethrown as SecureBlackboxException for list-valued
 * properties, or as SecureBlackboxPdfverifierException everywhere else. The public Fire methods
 * fill an event-args object, run the subscribed handler either directly or through the
 * InvokeThrough control, and copy any answer back through one-element arrays. Licensing is settled
 * partly in the constructor and partly on the first call of an operation method, and rtk_pass
 * records which.
 */
using System;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;

#pragma warning disable 1591

namespace nsoftware.SecureBlackbox {
	using sbx220w;

	/// <summary>
	///   Verifies signatures in PDF documents.
	/// </summary>
	[System.ComponentModel.LicenseProvider(typeof(PdfverifierExtraValues))]
	[DefaultEvent("OnTLSShutdown")]
	public class Pdfverifier : System.ComponentModel.Component, System.IDisposable, sbx220w.QKH, sbx220w.za  {

		/// <summary>
		/// Always yields null, so GetHttpContext can only return non-null when the static httpCtx
		/// field holds a value.
		/// </summary>
		static private object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Returns httpCtx when it is set and otherwise the null from GetHttpContextBase. Any
		/// exception on the way is swallowed and also becomes null. The constructor uses a non-null
		/// result to pick the licensing branch that validates under a temporary license context.
		/// </summary>
		static private object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch {
				return null;
			}
		}

		/// <summary>
		/// Nearly every member of this class delegates to this object, sometimes through casts to
		/// sbx220w.zp, sbx220w.QKJ or sbx220w.QKO to reach a particular member. It is created once,
		/// in the constructor, and receives this component and syncObj.
		/// </summary>
		private sbx220w.QKp obj;
		/// <summary>
		/// Created before obj and handed to it. The Fire methods hold it while they wait for a
		/// handler marshalled to the InvokeThrough control. It never changes after construction,
		/// even when SyncRoot is assigned.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Comes from the constructor argument, from the RuntimeLicense setter, or lazily from the
		/// RuntimeLicense getter. Null or empty means no key is known.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Each operation method checks this first and calls sbx220w.f.L only while it is false;
		/// the constructor sets it on two of its four licensing paths.
		/// </summary>
		bool rtk_pass = false;

		/// <summary>
		/// Static, so every instance locks and unlocks the process-wide license context with the
		/// same key object.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Read by GetHttpContext; within this class it is only initialised to null and read.
		/// </summary>
		private static object httpCtx = null;
		/// <summary>
		/// Holds the License returned by LicenseManager.Validate on the constructor's last branch.
		/// It stays null on the other branches and is disposed and cleared by MyDispose.
		/// </summary>
		private System.ComponentModel.License lob;

		/// <summary>
		/// The three shorter constructors all forward to the two-argument form, passing null for
		/// whichever of container and rtk they lack.
		/// </summary>
		public Pdfverifier() : this(null, null) { }
		public Pdfverifier(string rtk) : this(null, rtk) { }
		public Pdfverifier(System.ComponentModel.IContainer container) : this(container, null) { }
		/// <summary>
		/// Registers with the container, configures obj with its default settings, and then settles
		/// licensing, in that order.
		/// </summary>
		public Pdfverifier(System.ComponentModel.IContainer container, string rtk) {
			// Adding to the container comes first, so a later exception from license validation
			// still leaves the component registered with the container that was passed in.
			if (container != null) container.Add(this);
			sbx220w.c.L();
			// Any sbx220w.zi raised while creating or configuring obj is caught and dropped, so
			// the constructor continues to the licensing step either way.
			try {
				syncObj = new object();
				// Passing this gives obj a reference to the component, whose Fire methods raise
				// the public events, along with the same syncObj that those methods lock.
				obj = new sbx220w.QKp(this, syncObj);
				// These calls use the same obj members as the property setters, so they set the
				// defaults. AutoValidateSignatures becomes true. FIPSMode,
				// IgnoreChainValidationErrors and OfflineMode become false. InputFile, OutputFile,
				// Password, Profile and ValidationMoment become empty, and RevocationCheck becomes
				// 1. The bool and string values match the DefaultValue attributes on those
				// properties, so the designer treats a fresh component as unchanged.
				obj.Q(true);
				((sbx220w.zp)obj).d(false);
				obj.H(false);
				obj.Y("");
				obj.d(false);
				obj.W("");
				obj.Q("");
				obj.C("");
				// RevocationCheck's setter writes through this same int overload, and its getter
				// casts the stored value to PdfverifierRevocationChecks.
				obj.M(1);
				obj.M("");
			} catch (sbx220w.zi e) { }

			// Four licensing paths are tried in order. If sbx220w.Qyy.H() is true, licensing
			// counts as done. Otherwise a caller-supplied key is stored, passed to sbx220w.f.L
			// with the constant 792 and this type, and then passed to sbx220w.c.A. Otherwise, when
			// an HTTP context exists at run time, LicenseManager.Validate runs under a temporary
			// context and its outcome is ignored. Otherwise the standard LicenseManager.Validate
			// runs, and it throws LicenseException when no valid license is found, which stops
			// construction. Only the first two paths set rtk_pass.
			if (sbx220w.Qyy.H()) { rtk_pass = true; }
			else if (rtk != null) {
				this.rtk = rtk;
				// If this call throws, the exception leaves the constructor before rtk_pass or
				// sbx220w.c.A are reached.
				sbx220w.f.L(792, typeof(Pdfverifier), rtk);
				rtk_pass = true;
				sbx220w.c.A(rtk);
			}
			else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				// Locking the LicenseManager type object serialises this swap of the process-wide
				// CurrentContext with any other code that locks the same type, so two constructors
				// cannot interleave their swaps.
				lock (typeof(System.ComponentModel.LicenseManager)) {
					// Saved so the finally block can put the process-wide context back whatever
					// Validate does.
					System.ComponentModel.LicenseContext prev = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						// The context must be replaced before LockContext, because the
						// CurrentContext setter throws InvalidOperationException while the context
						// is locked.
						System.ComponentModel.LicenseManager.CurrentContext = new sbx220w.O();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						// The returned License is discarded and any exception is swallowed, so on
						// this path lob stays null and construction never fails on licensing.
						System.ComponentModel.LicenseManager.Validate(typeof(Pdfverifier), this);
					} catch (System.Exception) { }
					finally {
						// Unlocking has to come before restoring prev, for the same reason the
						// swap preceded LockContext. In the reverse order the restore would throw
						// and leave both the lock and the temporary context in place.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = prev;
					}
				}
			}
			else lob = System.ComponentModel.LicenseManager.Validate(typeof(Pdfverifier), this);
		}

		/// <summary>
		/// Releases the license first and then the wrapped object. lob is cleared, so a second call
		/// skips it, while obj is disposed on every call where it is non-null.
		/// </summary>
		private void MyDispose() {
			if (lob != null) { lob.Dispose(); lob = null; }
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		///   Runtime license key (derived automatically from the development license).
		/// </summary>
		[Browsable(false)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("PDFVerifier")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// A stored non-empty key wins. Otherwise the getter asks sbx220w.f.S for one; an
			// exception there leaves rtk as it was. A key that is found is also handed to
			// sbx220w.c.A, and null is returned as "". Example: with nothing stored and f.S
			// throwing, the getter returns "" and the next read tries f.S again.
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				else {
					try {
						// Passed by ref to sbx220w.f.S; its updated value is not used afterwards.
						int RTKUseCounter = 0;
						rtk = sbx220w.f.S(792, typeof(Pdfverifier), ref RTKUseCounter);
					} catch (System.Exception e) { }
					if (!string.IsNullOrEmpty(rtk)) { sbx220w.c.A(rtk); }
					return (rtk == null ? "" : rtk);
				}
			}
			// "-" clears the key and passes "" to sbx220w.c.A. Null or "" is ignored and the
			// previous key stays. Anything else replaces the key. Example: after setting "ABC" and
			// then "", the getter still returns "ABC"; after "-", it falls back to sbx220w.f.S.
			// rtk_pass is untouched, so a key set after an operation method has already run is not
			// passed to sbx220w.f.L.
			set {
				if (value == "-") { rtk = null; sbx220w.c.A(""); } else if (value != null && value.Length > 0) { rtk = value; sbx220w.c.A(rtk); }
			}
		}

		/// <summary>
		/// disposing is not checked before MyDispose, so the license and obj are released on the
		/// finalizer path as well. The finally block makes sure Component.Dispose still runs when
		/// MyDispose throws.
		/// </summary>
		override protected void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		/// <summary>
		///   Information about the component. Click to visit the product web page.
		/// </summary>
		[DefaultValue("SecureBlackbox 2022 - www.componentvendor.example")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutPdfverifierTypeEditor), typeof(UITypeEditor))]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About {
			// Returns a fixed product string; the empty setter accepts and discards any assigned
			// value.
			get { return "SecureBlackbox 2022 [Build 8874]"; }
			set {}
		}

		/// <summary>
		///   Allows to work with underlying SBB component.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		/// <summary>
		/// FireSupercoreIntercept passes this component as sender, and the args carry the operation
		/// id, the string id and the object it was given.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(object sender, PdfverifierSupercoreInterceptEventArgs e);

		/// <summary>
		///   Fires when there is a need to download a chain element from an online source.
		/// </summary>
		[Description("Fires when there is a need to download a chain element from an online source.")]
		public event OnChainElementDownloadHandler OnChainElementDownload;
		/// <summary>
		/// Whatever the args hold in _Action after the handler is copied back into the caller's
		/// action array.
		/// </summary>
		public delegate void OnChainElementDownloadHandler(object sender, PdfverifierChainElementDownloadEventArgs e);

		/// <summary>
		///   Fires when an element required to validate the chain was not located.
		/// </summary>
		[Description("Fires when an element required to validate the chain was not located.")]
		public event OnChainElementNeededHandler OnChainElementNeeded;
		/// <summary>
		/// FireChainElementNeeded reads nothing back, so changes a handler makes to these args are
		/// lost.
		/// </summary>
		public delegate void OnChainElementNeededHandler(object sender, PdfverifierChainElementNeededEventArgs e);

		/// <summary>
		///   Reports the completion of a certificate chain validation.
		/// </summary>
		[Description("Reports the completion of a certificate chain validation.")]
		public event OnChainValidatedHandler OnChainValidated;
		/// <summary>
		/// Used only for reporting an index, a subject RDN and two integers; nothing flows back to
		/// the caller.
		/// </summary>
		public delegate void OnChainValidatedHandler(object sender, PdfverifierChainValidatedEventArgs e);

		/// <summary>
		///   This event is fired multiple times during chain validation to report various stages of the validation procedure.
		/// </summary>
		[Description("This event is fired multiple times during chain validation to report various stages of the validation procedure.")]
		public event OnChainValidationProgressHandler OnChainValidationProgress;
		/// <summary>
		/// _Action is copied back to the caller, as with ChainElementDownload.
		/// </summary>
		public delegate void OnChainValidationProgressHandler(object sender, PdfverifierChainValidationProgressEventArgs e);

		/// <summary>
		///   This event is fired when the document has been loaded into memory.
		/// </summary>
		[Description("This event is fired when the document has been loaded into memory.")]
		public event OnDocumentLoadedHandler OnDocumentLoaded;
		/// <summary>
		/// _Cancel is copied back into cancel[0] after the handler.
		/// </summary>
		public delegate void OnDocumentLoadedHandler(object sender, PdfverifierDocumentLoadedEventArgs e);

		/// <summary>
		///   Notifies the application that the document is encrypted and provides recipient certificate details if asymmetric encryption was used to encrypt the document.
		/// </summary>
		[Description("Notifies the application that the document is encrypted and provides recipient certificate details if asymmetric encryption was used to encrypt the document.")]
		public event OnEncryptedHandler OnEncrypted;
		/// <summary>
		/// _SkipThis is copied back into skipThis[0] after the handler.
		/// </summary>
		public delegate void OnEncryptedHandler(object sender, PdfverifierEncryptedEventArgs e);

		/// <summary>
		///   Information about errors during signing/validation.
		/// </summary>
		[Description("Information about errors during signing/validation.")]
		public event OnErrorHandler OnError;
		/// <summary>
		/// Also raised by every other Fire method when that method's own handler throws.
		/// </summary>
		public delegate void OnErrorHandler(object sender, PdfverifierErrorEventArgs e);

		/// <summary>
		///   This event notifies the application about an underlying control flow event.
		/// </summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		/// <summary>
		/// Carries an event ID and a parameter string; nothing is read back.
		/// </summary>
		public delegate void OnNotificationHandler(object sender, PdfverifierNotificationEventArgs e);

		/// <summary>
		///   Signifies the start of signature validation.
		/// </summary>
		[Description("Signifies the start of signature validation.")]
		public event OnSignatureFoundHandler OnSignatureFound;
		/// <summary>
		/// Both _ValidateSignature and _ValidateChain are copied back to the caller's arrays.
		/// </summary>
		public delegate void OnSignatureFoundHandler(object sender, PdfverifierSignatureFoundEventArgs e);

		/// <summary>
		///   Marks the completion of the signature validation routine.
		/// </summary>
		[Description("Marks the completion of the signature validation routine.")]
		public event OnSignatureValidatedHandler OnSignatureValidated;
		/// <summary>
		/// Used only for reporting; nothing is read back.
		/// </summary>
		public delegate void OnSignatureValidatedHandler(object sender, PdfverifierSignatureValidatedEventArgs e);

		/// <summary>
		///   Signifies the start of a timestamp validation routine.
		/// </summary>
		[Description("Signifies the start of a timestamp validation routine.")]
		public event OnTimestampFoundHandler OnTimestampFound;
		/// <summary>
		/// Both _ValidateTimestamp and _ValidateChain are copied back to the caller's arrays.
		/// </summary>
		public delegate void OnTimestampFoundHandler(object sender, PdfverifierTimestampFoundEventArgs e);

		/// <summary>
		///   Reports the completion of the timestamp validation routine.
		/// </summary>
		[Description("Reports the completion of the timestamp validation routine.")]
		public event OnTimestampValidatedHandler OnTimestampValidated;
		/// <summary>
		/// Used only for reporting, including the time string and the chain results.
		/// </summary>
		public delegate void OnTimestampValidatedHandler(object sender, PdfverifierTimestampValidatedEventArgs e);

		/// <summary>
		///   Fires when a remote TLS party requests a client certificate.
		/// </summary>
		[Description("Fires when a remote TLS party requests a client certificate.")]
		public event OnTLSCertNeededHandler OnTLSCertNeeded;
		/// <summary>
		/// FireTLSCertNeeded copies nothing back from these args.
		/// </summary>
		public delegate void OnTLSCertNeededHandler(object sender, PdfverifierTLSCertNeededEventArgs e);

		/// <summary>
		///   This event is fired upon receipt of the TLS server&apos;s certificate, allowing the user to control its acceptance.
		/// </summary>
		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;
		/// <summary>
		/// _Accept is copied back into accept[0].
		/// </summary>
		public delegate void OnTLSCertValidateHandler(object sender, PdfverifierTLSCertValidateEventArgs e);

		/// <summary>
		///   Fires when a TLS handshake with Host successfully completes.
		/// </summary>
		[Description("Fires when a TLS handshake with Host successfully completes.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;
		/// <summary>
		/// _Abort is copied back into abort[0].
		/// </summary>
		public delegate void OnTLSEstablishedHandler(object sender, PdfverifierTLSEstablishedEventArgs e);

		/// <summary>
		///   Fires when a new TLS handshake is initiated, before the handshake commences.
		/// </summary>
		[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;
		/// <summary>
		/// _Abort is copied back into abort[0].
		/// </summary>
		public delegate void OnTLSHandshakeHandler(object sender, PdfverifierTLSHandshakeEventArgs e);

		/// <summary>
		///   Reports the graceful closure of a TLS connection.
		/// </summary>
		[Description("Reports the graceful closure of a TLS connection.")]
		public event OnTLSShutdownHandler OnTLSShutdown;
		/// <summary>
		/// Carries only the host.
		/// </summary>
		public delegate void OnTLSShutdownHandler(object sender, PdfverifierTLSShutdownEventArgs e);

		/// <summary>
		///   If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[DefaultValue(null)]
		[Browsable(true), Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Windows.Forms.Control InvokeThrough {
			// When the control's InvokeRequired is true at the moment an event fires, the Fire
			// methods marshal the handler through it. Otherwise handlers run on the thread that
			// called the Fire method.
			get { return invoker; }
			set { invoker = value; }
		}
		/// <summary>
		/// Null by default, which makes every Fire method call its handler directly.
		/// </summary>
		private System.Windows.Forms.Control invoker = null;

		/// <summary>
		///   Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot { 
			// Read from and written to obj. The Fire methods keep locking the syncObj field
			// captured at construction, whatever is assigned here.
			get { return ((sbx220w.zp)obj).O(); }
			set { obj.a(value); }
		}

		/// <summary>
		/// Shows the shape that all the Fire methods share. Nothing happens when no handler is
		/// subscribed. Otherwise an args object is filled, including Charset from obj.IP(), and the
		/// handler runs. A handler exception is wrapped in an sbx220w.zi with code -1 and a message
		/// naming the event, reported through OnError, and passed to obj through the sbx220w.zp
		/// cast instead of being rethrown to the caller.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept != null) {
				// A fresh args object per call, so state left by one handler invocation never
				// carries into the next event.
				PdfverifierSupercoreInterceptEventArgs e = new PdfverifierSupercoreInterceptEventArgs();
				e.Charset = obj.IP();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					// Marshalling happens only when the current thread is not the control's own.
					// Calling BeginInvoke and then waiting from the UI thread itself would wait
					// for a message that the same thread has to process.
					if (invoker != null && invoker.InvokeRequired) {
						// syncObj is held for the whole wait, so other code locking it waits until
						// the UI thread has finished the handler.
						lock (syncObj) {
							// Queues the handler on the control's thread with this component and
							// the args. The loop below then calls sbx220w.zz.H with syncObj and 10
							// until the queued call reports completion.
							IAsyncResult ar = invoker.BeginInvoke(OnSupercoreIntercept, new object[] {this,e});
							while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							// EndInvoke rethrows an exception thrown by the handler on the UI
							// thread, so marshalled and direct calls both end up in the same catch
							// block.
							invoker.EndInvoke(ar);
						}
					} else	OnSupercoreIntercept(this, e);
				} catch (System.Exception ex2) {
					// The -1 code and the message prefix identify a failure inside a user handler
					// rather than one reported by obj.
					sbx220w.zi ex = new sbx220w.zi(ex2, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex2.Message);  
					// OnError is invoked directly here, not through InvokeThrough, so with a
					// control set it runs on the calling thread. An exception it throws leaves
					// this method before obj is told.
					if (OnError != null) { 
						PdfverifierErrorEventArgs ex1 = new PdfverifierErrorEventArgs();
						ex1._ErrorCode = ex.p();
						ex1._Description = ex.W();
						OnError(this, ex1);
					}
					((sbx220w.zp)obj).f(ex);
				} 
			}
		}
		/// <summary>
		/// action is an in/out parameter. action[0] seeds the args, and the args' _Action is
		/// written back after the try. A subscribed handler requires a non-null array with at least
		/// one element; with no subscriber the array is not touched. Example: if _Action holds 2
		/// after the handler, action[0] is 2 on return.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementDownload(int kind, string certRDN, string CACertRDN, string location, int[] action) {
			if (OnChainElementDownload != null) {
				PdfverifierChainElementDownloadEventArgs e = new PdfverifierChainElementDownloadEventArgs();
				e.Charset = obj.IP();
				e._Kind = kind;
				e._CertRDN = certRDN;
				e._CACertRDN = CACertRDN;
				e._Location = location;
				e._Action = action[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnChainElementDownload, new object[] {this,e});
							while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else	OnChainElementDownload(this, e);
				} catch (System.Exception ex2) {
					sbx220w.zi ex = new sbx220w.zi(ex2, -1, "An unhandled error occurred in the ChainElementDownload event handler: " + ex2.Message);  
					if (OnError != null) { 
						PdfverifierErrorEventArgs ex1 = new PdfverifierErrorEventArgs();
						ex1._ErrorCode = ex.p();
						ex1._Description = ex.W();
						OnError(this, ex1);
					}
					((sbx220w.zp)obj).f(ex);
				} 
				// Runs after the catch, so the value is written back whether the handler returned
				// normally or threw.
				action[0] = e._Action;
			}
		}
		/// <summary>
		/// A pure notification: the kind and the two RDNs go to the handler and nothing is read
		/// back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementNeeded(int kind, string certRDN, string CACertRDN) {
			if (OnChainElementNeeded != null) {
				PdfverifierChainElementNeededEventArgs e = new PdfverifierChainElementNeededEventArgs();
				e.Charset = obj.IP();
				e._Kind = kind;
				e._CertRDN = certRDN;
				e._CACertRDN = CACertRDN;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnChainElementNeeded, new object[] {this,e});
							while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else	OnChainElementNeeded(this, e);
				} catch (System.Exception ex2) {
					sbx220w.zi ex = new sbx220w.zi(ex2, -1, "An unhandled error occurred in the ChainElementNeeded event handler: " + ex2.Message);  
					if (OnError != null) { 
						PdfverifierErrorEventArgs ex1 = new PdfverifierErrorEventArgs();
						ex1._ErrorCode = ex.p();
						ex1._Description = ex.W();
						OnError(this, ex1);
					}
					((sbx220w.zp)obj).f(ex);
				} 
			}
		}
		/// <summary>
		/// Reports one validated chain as an index, a subject RDN and the result and details
		/// integers; there is no output.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainValidated(int index, string subjectRDN, int validationResult, int validationDetails) {
			if (OnChainValidated != null) {
				PdfverifierChainValidatedEventArgs e = new PdfverifierChainValidatedEventArgs();
				e.Charset = obj.IP();
				e._Index = index;
				e._SubjectRDN = subjectRDN;
				e._ValidationResult = validationResult;
				e._ValidationDetails = validationDetails;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnChainValidated, new object[] {this,e});
							while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else	OnChainValidated(this, e);
				} catch (System.Exception ex2) {
					sbx220w.zi ex = new sbx220w.zi(ex2, -1, "An unhandled error occurred in the ChainValidated event handler: " + ex2.Message);  
					if (OnError != null) { 
						PdfverifierErrorEventArgs ex1 = new PdfverifierErrorEventArgs();
						ex1._ErrorCode = ex.p();
						ex1._Description = ex.W();
						OnError(this, ex1);
					}
					((sbx220w.zp)obj).f(ex);
				} 
			}
		}
		/// <summary>
		/// Same in/out contract as FireChainElementDownload, except that the kind arrives as the
		/// string eventKind rather than an integer.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainValidationProgress(string eventKind, string certRDN, string CACertRDN, int[] action) {
			if (OnChainValidationProgress != null) {
				PdfverifierChainValidationProgressEventArgs e = new PdfverifierChainValidationProgressEventArgs();
				e.Charset = obj.IP();
				e._EventKind = eventKind;
				e._CertRDN = certRDN;
				e._CACertRDN = CACertRDN;
				e._Action = action[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnChainValidationProgress, new object[] {this,e});
							while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else	OnChainValidationProgress(this, e);
				} catch (System.Exception ex2) {
					sbx220w.zi ex = new sbx220w.zi(ex2, -1, "An unhandled error occurred in the ChainValidationProgress event handler: " + ex2.Message);  
					if (OnError != null) { 
						PdfverifierErrorEventArgs ex1 = new PdfverifierErrorEventArgs();
						ex1._ErrorCode = ex.p();
						ex1._Description = ex.W();
						OnError(this, ex1);
					}
					((sbx220w.zp)obj).f(ex);
				} 
				// Written back after the catch, like the other in/out copies, so a handler that
				// throws still returns its change.
				action[0] = e._Action;
			}
		}
		/// <summary>
		/// cancel carries one flag both ways. cancel[0] seeds _Cancel and receives its value after
		/// the handler, so the caller sees the handler's choice in the same array.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDocumentLoaded(bool[] cancel) {
			if (OnDocumentLoaded != null) {
				PdfverifierDocumentLoadedEventArgs e = new PdfverifierDocumentLoadedEventArgs();
				e.Charset = obj.IP();
				e._Cancel = cancel[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnDocumentLoaded, new object[] {this,e});
							while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else	OnDocumentLoaded(this, e);
				} catch (System.Exception ex2) {
					sbx220w.zi ex = new sbx220w.zi(ex2, -1, "An unhandled error occurred in the DocumentLoaded event handler: " + ex2.Message);  
					if (OnError != null) { 
						PdfverifierErrorEventArgs ex1 = new PdfverifierErrorEventArgs();
						ex1._ErrorCode = ex.p();
						ex1._Description = ex.W();
						OnError(this, ex1);
					}
					((sbx220w.zp)obj).f(ex);
				} 
				cancel[0] = e._Cancel;
			}
		}
		/// <summary>
		/// Only skipThis is in/out: it is seeded from skipThis[0] and overwritten afterwards, while
		/// the certificate details go one way. Example: skipThis {false} and args left with
		/// _SkipThis true give skipThis[0] true on return.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEncrypted(bool certUsed, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool needCredential, bool[] skipThis) {
			if (OnEncrypted != null) {
				PdfverifierEncryptedEventArgs e = new PdfverifierEncryptedEventArgs();
				e.Charset = obj.IP();
				e._CertUsed = certUsed;
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._NeedCredential = needCredential;
				e._SkipThis = skipThis[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnEncrypted, new object[] {this,e});
							while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else	OnEncrypted(this, e);
				} catch (System.Exception ex2) {
					sbx220w.zi ex = new sbx220w.zi(ex2, -1, "An unhandled error occurred in the Encrypted event handler: " + ex2.Message);  
					if (OnError != null) { 
						PdfverifierErrorEventArgs ex1 = new PdfverifierErrorEventArgs();
						ex1._ErrorCode = ex.p();
						ex1._Description = ex.W();
						OnError(this, ex1);
					}
					((sbx220w.zp)obj).f(ex);
				} 
				skipThis[0] = e._SkipThis;
			}
		}
		/// <summary>
		/// Unlike the other Fire methods, its catch does not raise OnError, because the failing
		/// handler is OnError itself and raising it again would call it once more. The wrapped
		/// exception goes straight to obj.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				PdfverifierErrorEventArgs e = new PdfverifierErrorEventArgs();
				e.Charset = obj.IP();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnError, new object[] {this,e});
							while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else	OnError(this, e);
				} catch (System.Exception ex2) {
					sbx220w.zi ex = new sbx220w.zi(ex2, -1, "An unhandled error occurred in the Error event handler: " + ex2.Message);  
					((sbx220w.zp)obj).f(ex);
				} 
			}
		}
		/// <summary>
		/// Forwards an event ID and parameter string; nothing comes back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				PdfverifierNotificationEventArgs e = new PdfverifierNotificationEventArgs();
				e.Charset = obj.IP();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnNotification, new object[] {this,e});
							while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else	OnNotification(this, e);
				} catch (System.Exception ex2) {
					sbx220w.zi ex = new sbx220w.zi(ex2, -1, "An unhandled error occurred in the Notification event handler: " + ex2.Message);  
					if (OnError != null) { 
						PdfverifierErrorEventArgs ex1 = new PdfverifierErrorEventArgs();
						ex1._ErrorCode = ex.p();
						ex1._Description = ex.W();
						OnError(this, ex1);
					}
					((sbx220w.zp)obj).f(ex);
				} 
			}
		}
		/// <summary>
		/// Two independent in/out flags. validateSignature[0] and validateChain[0] seed the args
		/// and both are overwritten afterwards. Both arrays need at least one element whenever a
		/// handler is subscribed, because they are indexed before the try.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureFound(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain) {
			if (OnSignatureFound != null) {
				PdfverifierSignatureFoundEventArgs e = new PdfverifierSignatureFoundEventArgs();
				e.Charset = obj.IP();
				e._Index = index;
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._CertFound = certFound;
				e._ValidateSignature = validateSignature[0];
				e._ValidateChain = validateChain[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnSignatureFound, new object[] {this,e});
							while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else	OnSignatureFound(this, e);
				} catch (System.Exception ex2) {
					sbx220w.zi ex = new sbx220w.zi(ex2, -1, "An unhandled error occurred in the SignatureFound event handler: " + ex2.Message);  
					if (OnError != null) { 
						PdfverifierErrorEventArgs ex1 = new PdfverifierErrorEventArgs();
						ex1._ErrorCode = ex.p();
						ex1._Description = ex.W();
						OnError(this, ex1);
					}
					((sbx220w.zp)obj).f(ex);
				} 
				validateSignature[0] = e._ValidateSignature;
				validateChain[0] = e._ValidateChain;
			}
		}
		/// <summary>
		/// Reports a signature's index, issuer, serial number, subject key ID and integer result;
		/// there is no output.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureValidated(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult) {
			if (OnSignatureValidated != null) {
				PdfverifierSignatureValidatedEventArgs e = new PdfverifierSignatureValidatedEventArgs();
				e.Charset = obj.IP();
				e._Index = index;
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._ValidationResult = validationResult;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnSignatureValidated, new object[] {this,e});
							while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else	OnSignatureValidated(this, e);
				} catch (System.Exception ex2) {
					sbx220w.zi ex = new sbx220w.zi(ex2, -1, "An unhandled error occurred in the SignatureValidated event handler: " + ex2.Message);  
					if (OnError != null) { 
						PdfverifierErrorEventArgs ex1 = new PdfverifierErrorEventArgs();
						ex1._ErrorCode = ex.p();
						ex1._Description = ex.W();
						OnError(this, ex1);
					}
					((sbx220w.zp)obj).f(ex);
				} 
			}
		}
		/// <summary>
		/// Mirrors FireSignatureFound, with validateTimestamp in place of validateSignature; both
		/// arrays are copied back after the catch.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampFound(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain) {
			if (OnTimestampFound != null) {
				PdfverifierTimestampFoundEventArgs e = new PdfverifierTimestampFoundEventArgs();
				e.Charset = obj.IP();
				e._Index = index;
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._CertFound = certFound;
				e._ValidateTimestamp = validateTimestamp[0];
				e._ValidateChain = validateChain[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnTimestampFound, new object[] {this,e});
							while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else	OnTimestampFound(this, e);
				} catch (System.Exception ex2) {
					sbx220w.zi ex = new sbx220w.zi(ex2, -1, "An unhandled error occurred in the TimestampFound event handler: " + ex2.Message);  
					if (OnError != null) { 
						PdfverifierErrorEventArgs ex1 = new PdfverifierErrorEventArgs();
						ex1._ErrorCode = ex.p();
						ex1._Description = ex.W();
						OnError(this, ex1);
					}
					((sbx220w.zp)obj).f(ex);
				} 
				validateTimestamp[0] = e._ValidateTimestamp;
				validateChain[0] = e._ValidateChain;
			}
		}
		/// <summary>
		/// Used only for reporting: the time as a string plus the timestamp result and the chain's
		/// result and details.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampValidated(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails) {
			if (OnTimestampValidated != null) {
				PdfverifierTimestampValidatedEventArgs e = new PdfverifierTimestampValidatedEventArgs();
				e.Charset = obj.IP();
				e._Index = index;
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._Time = time;
				e._ValidationResult = validationResult;
				e._ChainValidationResult = chainValidationResult;
				e._ChainValidationDetails = chainValidationDetails;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnTimestampValidated, new object[] {this,e});
							while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else	OnTimestampValidated(this, e);
				} catch (System.Exception ex2) {
					sbx220w.zi ex = new sbx220w.zi(ex2, -1, "An unhandled error occurred in the TimestampValidated event handler: " + ex2.Message);  
					if (OnError != null) { 
						PdfverifierErrorEventArgs ex1 = new PdfverifierErrorEventArgs();
						ex1._ErrorCode = ex.p();
						ex1._Description = ex.W();
						OnError(this, ex1);
					}
					((sbx220w.zp)obj).f(ex);
				} 
			}
		}
		/// <summary>
		/// Passes the host and CA names; nothing is read back from the args in this method.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(string host, string CANames) {
			if (OnTLSCertNeeded != null) {
				PdfverifierTLSCertNeededEventArgs e = new PdfverifierTLSCertNeededEventArgs();
				e.Charset = obj.IP();
				e._Host = host;
				e._CANames = CANames;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnTLSCertNeeded, new object[] {this,e});
							while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else	OnTLSCertNeeded(this, e);
				} catch (System.Exception ex2) {
					sbx220w.zi ex = new sbx220w.zi(ex2, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex2.Message);  
					if (OnError != null) { 
						PdfverifierErrorEventArgs ex1 = new PdfverifierErrorEventArgs();
						ex1._ErrorCode = ex.p();
						ex1._Description = ex.W();
						OnError(this, ex1);
					}
					((sbx220w.zp)obj).f(ex);
				} 
			}
		}
		/// <summary>
		/// accept[0] is both the starting decision and, after the handler, the value the caller
		/// reads back. Example: accept {false} and args left with _Accept true give accept[0] true.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
			if (OnTLSCertValidate != null) {
				PdfverifierTLSCertValidateEventArgs e = new PdfverifierTLSCertValidateEventArgs();
				e.Charset = obj.IP();
				e._ServerHost = serverHost;
				e._ServerIP = serverIP;
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnTLSCertValidate, new object[] {this,e});
							while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else	OnTLSCertValidate(this, e);
				} catch (System.Exception ex2) {
					sbx220w.zi ex = new sbx220w.zi(ex2, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex2.Message);  
					if (OnError != null) { 
						PdfverifierErrorEventArgs ex1 = new PdfverifierErrorEventArgs();
						ex1._ErrorCode = ex.p();
						ex1._Description = ex.W();
						OnError(this, ex1);
					}
					((sbx220w.zp)obj).f(ex);
				} 
				accept[0] = e._Accept;
			}
		}
		/// <summary>
		/// Connection details go one way; the abort flag is copied in from abort[0] and back out
		/// after the handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
			if (OnTLSEstablished != null) {
				PdfverifierTLSEstablishedEventArgs e = new PdfverifierTLSEstablishedEventArgs();
				e.Charset = obj.IP();
				e._Host = host;
				e._Version = version;
				e._Ciphersuite = ciphersuite;
				e._ConnectionId = connectionId;
				e._Abort = abort[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnTLSEstablished, new object[] {this,e});
							while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else	OnTLSEstablished(this, e);
				} catch (System.Exception ex2) {
					sbx220w.zi ex = new sbx220w.zi(ex2, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex2.Message);  
					if (OnError != null) { 
						PdfverifierErrorEventArgs ex1 = new PdfverifierErrorEventArgs();
						ex1._ErrorCode = ex.p();
						ex1._Description = ex.W();
						OnError(this, ex1);
					}
					((sbx220w.zp)obj).f(ex);
				} 
				abort[0] = e._Abort;
			}
		}
		/// <summary>
		/// Only the host and abort; abort follows the same in/out copy as in FireTLSEstablished.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(string host, bool[] abort) {
			if (OnTLSHandshake != null) {
				PdfverifierTLSHandshakeEventArgs e = new PdfverifierTLSHandshakeEventArgs();
				e.Charset = obj.IP();
				e._Host = host;
				e._Abort = abort[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnTLSHandshake, new object[] {this,e});
							while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else	OnTLSHandshake(this, e);
				} catch (System.Exception ex2) {
					sbx220w.zi ex = new sbx220w.zi(ex2, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex2.Message);  
					if (OnError != null) { 
						PdfverifierErrorEventArgs ex1 = new PdfverifierErrorEventArgs();
						ex1._ErrorCode = ex.p();
						ex1._Description = ex.W();
						OnError(this, ex1);
					}
					((sbx220w.zp)obj).f(ex);
				} 
				abort[0] = e._Abort;
			}
		}
		/// <summary>
		/// Reports the host; nothing is read back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(string host) {
			if (OnTLSShutdown != null) {
				PdfverifierTLSShutdownEventArgs e = new PdfverifierTLSShutdownEventArgs();
				e.Charset = obj.IP();
				e._Host = host;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnTLSShutdown, new object[] {this,e});
							while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else	OnTLSShutdown(this, e);
				} catch (System.Exception ex2) {
					sbx220w.zi ex = new sbx220w.zi(ex2, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex2.Message);  
					if (OnError != null) { 
						PdfverifierErrorEventArgs ex1 = new PdfverifierErrorEventArgs();
						ex1._ErrorCode = ex.p();
						ex1._Description = ex.W();
						OnError(this, ex1);
					}
					((sbx220w.zp)obj).f(ex);
				} 
			}
		}

		/// <summary>
		///   Provides details of all attached files found in the PDF document.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Description("Provides details of all attached files found in the PDF document.")]
		[Category("PDFVerifier")]
		public MailAttachmentList AttachedFiles {
			// Each read builds a new MailAttachmentList around obj.iR(), or returns null when that
			// is null. Read-only collections in this class pass true as the wrapper's second
			// argument and settable ones pass false.
			get {
				try {
					sbx220w.Qwx ret = obj.iR();
					return ret == null ? null : new MailAttachmentList(ret, true, 0);
				} catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		///   The certificates that must be rejected as trust anchors.
		/// </summary>
		[Category("PDFVerifier")]
		[Description("The certificates that must be rejected as trust anchors.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public CertificateList BlockedCertificates {
			// Wrapped with false, like every other list here that also has a setter.
			get {
				try {
					sbx220w.QnT ret = obj.g();
					return ret == null ? null : new CertificateList(ret, false, 0);
				} catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }
			}
			// Passes the wrapper's underlying list to obj, and null as null. Only sbx220w.zi is
			// caught, so a failing cast to sbx220w.QnT surfaces as InvalidCastException.
			set {
				try {
					obj.Y(value == null ? null : (sbx220w.QnT) value.@GetUnderlyingObject());
				} catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		///   A collection of certificates included in the electronic signature.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Description("A collection of certificates included in the electronic signature.")]
		[Category("PDFVerifier")]
		public CertificateList Certificates {
			// Reached through the sbx220w.QKJ cast; it is read-only, so it is wrapped with true.
			get {
				try {
					sbx220w.QnT ret = ((sbx220w.QKJ)obj).E();
					return ret == null ? null : new CertificateList(ret, true, 0);
				} catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		///   A collection of certificate revocation lists embedded into the signature by the signer.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Description("A collection of certificate revocation lists embedded into the signature by the signer.")]
		[Category("PDFVerifier")]
		public CRLList CRLs {
			// Read-only and wrapped with true; the exception comes back as SecureBlackboxException
			// like the other list properties.
			get {
				try {
					sbx220w.Qnv ret = obj.i();
					return ret == null ? null : new CRLList(ret, true, 0);
				} catch (sbx220w.zi e) { throw new SecureBlackboxException(e);}
			}
		}

		/// <summary>
		///   A decryption certificate.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("A decryption certificate.")]
		[Category("PDFVerifier")]
		public Certificate DecryptionCertificate {
			// Wraps a single certificate, so failures come back as
			// SecureBlackboxPdfverifierException, unlike the list properties.
			get {
				try {
					sbx220w.Qnc ret = obj.W();
					return ret == null ? null : new Certificate(ret);
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
			set {
				try {
					// Null is passed to obj as null; otherwise Unwrap supplies the underlying
					// certificate.
					obj.f(value == null ? null : value.Unwrap());
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
		}
		/// <summary>
		/// Lets the designer write DecryptionCertificate only when it is non-null. Evaluating it
		/// runs the getter, so an error from obj surfaces here as well.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeDecryptionCertificate() {
			return !(DecryptionCertificate == null);
		}

		/// <summary>
		///   Contains information of the document properties.
		/// </summary>
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("PDFVerifier")]
		[Description("Contains information of the document properties.")]
		[Browsable(false)]
		public PDFDocumentInfo DocumentInfo {
			// A new PDFDocumentInfo wrapper is created on every read.
			get {
				try {
					sbx220w.QKG ret = obj.iV();
					return ret == null ? null : new PDFDocumentInfo(ret);
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
		}
		/// <summary>
		/// Always false, so designer serialization never writes DocumentInfo.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeDocumentInfo() {
			return false;
		}

		/// <summary>
		///   Additional certificates for chain validation.
		/// </summary>
		[ Category("PDFVerifier")
		, DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		, Description("Additional certificates for chain validation.")
		, Browsable(false)
		]
		public CertificateList KnownCertificates {
			// A new wrapper is built on each read, while the setter replaces the list held by obj.
			get {
				try {
					sbx220w.QnT ret = obj.S();
					return ret == null ? null : new CertificateList(ret, false, 0);
				} catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }
			}
			set {
				try {
					obj.g(value == null ? null : (sbx220w.QnT) value.@GetUnderlyingObject());
				} catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		///   Additional CRLs for chain validation.
		/// </summary>
		[Category("PDFVerifier")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Additional CRLs for chain validation.")]
		[Browsable(false)]
		public CRLList KnownCRLs {
			// Same get and set pattern as KnownCertificates, using sbx220w.Qnv lists.
			get {
				try {
					sbx220w.Qnv ret = obj.H();
					return ret == null ? null : new CRLList(ret, false, 0);
				} catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }
			}
			set {
				try {
					obj.W(value == null ? null : (sbx220w.Qnv) value.@GetUnderlyingObject());
				} catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		///   Additional OCSP responses for chain validation.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Additional OCSP responses for chain validation.")]
		[Browsable(false)]
		[Category("PDFVerifier")]
		public OCSPResponseList KnownOCSPs {
			// Same get and set pattern as KnownCertificates, using sbx220w.QnH lists.
			get {
				try {
					sbx220w.QnH ret = obj.l();
					return ret == null ? null : new OCSPResponseList(ret, false, 0);
				} catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }
			}
			set {
				try {
					obj.x(value == null ? null : (sbx220w.QnH) value.@GetUnderlyingObject());
				} catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		///   A collection of OCSP responses embedded into the signature.
		/// </summary>
		[Browsable(false)]
		[Description("A collection of OCSP responses embedded into the signature.")]
		[Category("PDFVerifier")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public OCSPResponseList OCSPs {
			// Read-only, so it is wrapped with true.
			get {
				try {
					sbx220w.QnH ret = obj.DP();
					return ret == null ? null : new OCSPResponseList(ret, true, 0);
				} catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		///   A list of pages contained in the document.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Description("A list of pages contained in the document.")]
		[Category("PDFVerifier")]
		public PDFPageList Pages {
			// Read-only, wrapped with true around obj.ih().
			get {
				try {
					sbx220w.QKf ret = obj.ih();
					return ret == null ? null : new PDFPageList(ret, true, 0);
				} catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		///   The proxy server settings.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Description("The proxy server settings.")]
		[Category("PDFVerifier")]
		public ProxySettings Proxy {
			// No setter; each read wraps what obj.E() returns.
			get {
				try {
					sbx220w.Dv ret = obj.E();
					return ret == null ? null : new ProxySettings(ret);
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
		}
		/// <summary>
		/// Always false, so designer serialization skips Proxy.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return false;
		}

		/// <summary>
		///   Provides details of all signatures found in the PDF document.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Provides details of all signatures found in the PDF document.")]
		[Browsable(false)]
		[Category("PDFVerifier")]
		public PDFSignatureList Signatures {
			// Read-only list, wrapped with true around obj.DD().
			get {
				try {
					sbx220w.QKT ret = obj.DD();
					return ret == null ? null : new PDFSignatureList(ret, true, 0);
				} catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		///   Manages network connection settings.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("PDFVerifier")]
		[Browsable(true)]
		[Description("Manages network connection settings.")]
		[ReadOnly(true)]
		public SocketSettings SocketSettings {
			// No setter; each read wraps what obj.O() returns.
			get {
				try {
					sbx220w.Db ret = obj.O();
					return ret == null ? null : new SocketSettings(ret);
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
		}
		/// <summary>
		/// Always false, so designer serialization skips SocketSettings.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() {
			return false;
		}

		/// <summary>
		///   Contains a collection of timestamps for the processed document.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("PDFVerifier")]
		[Description("Contains a collection of timestamps for the processed document.")]
		public TimestampInfoList Timestamps {
			// The underlying type is written @in because in is a C# keyword.
			get {
				try {
					sbx220w.@in ret = obj.Dy();
					return ret == null ? null : new TimestampInfoList(ret, true, 0);
				} catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		///   The TLS client certificate chain.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("PDFVerifier")]
		[Description("The TLS client certificate chain.")]
		public CertificateList TLSClientChain {
			// Settable, so it is wrapped with false; the setter hands obj the underlying
			// sbx220w.QnT or null.
			get {
				try {
					sbx220w.QnT ret = obj.Z();
					return ret == null ? null : new CertificateList(ret, false, 0);
				} catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }
			}
			set {
				try {
					obj.p(value == null ? null : (sbx220w.QnT) value.@GetUnderlyingObject());
				} catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		///   The TLS server&apos;s certificate chain.
		/// </summary>
		[Browsable(false)]
		[Description("The TLS server's certificate chain.")]
		[Category("PDFVerifier")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public CertificateList TLSServerChain {
			// Read-only, wrapped with true.
			get {
				try {
					sbx220w.QnT ret = obj.VB();
					return ret == null ? null : new CertificateList(ret, true, 0);
				} catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		///   Manages TLS layer settings.
		/// </summary>
		[ Description("Manages TLS layer settings.")
		, Browsable(true)
		, DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		, Category("PDFVerifier")
		, ReadOnly(true)
		]
		public TLSSettings TLSSettings {
			// No setter; each read wraps what obj.f() returns.
			get {
				try {
					sbx220w.zQ ret = obj.f();
					return ret == null ? null : new TLSSettings(ret);
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
		}
		/// <summary>
		/// Always false, so designer serialization skips TLSSettings.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() {
			return false;
		}

		/// <summary>
		///   A list of trusted certificates for chain validation.
		/// </summary>
		[ Description("A list of trusted certificates for chain validation.")
		, Browsable(false)
		, Category("PDFVerifier")
		, DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public CertificateList TrustedCertificates {
			// Same get and set pattern as the other settable certificate lists.
			get {
				try {
					sbx220w.QnT ret = obj.K();
					return ret == null ? null : new CertificateList(ret, false, 0);
				} catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }
			}
			set {
				try {
					obj.U(value == null ? null : (sbx220w.QnT) value.@GetUnderlyingObject());
				} catch (sbx220w.zi e) { throw new SecureBlackboxException(e); }
			}
		}

		/// <summary>
		///   The cumulative validity of all signatures.
		/// </summary>
		[ Category("PDFVerifier")
		, Description("The cumulative validity of all signatures.")
		, DefaultValue(false)
		, Browsable(false)
		, DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		, ReadOnly(true)
		]
		public bool AllSignaturesValid {
			get {
				try {
					// Read from obj.p() on every access; nothing is cached in this class.
					return obj.p();
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
		}

		/// <summary>
		///   Specifies whether PDFVerifier should validate any present signatures when the document is opened.
		/// </summary>
		[DefaultValue(true)]
		[Category("PDFVerifier")]
		[Browsable(true)]
		[Description("Specifies whether PDFVerifier should validate any present signatures when the document is opened.")]
		public bool AutoValidateSignatures {
			// The constructor already applied true through obj.Q(true), matching the DefaultValue.
			get {
				try {
					return obj.VR();
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
			set {
				try {
					obj.Q(value);
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
		}

		/// <summary>
		///   Reserved.
		/// </summary>
		[Browsable(true)]
		[Category("PDFVerifier")]
		[Description("Reserved.")]
		[DefaultValue(false)]
		public bool FIPSMode {
			// The getter uses obj.d(), while the setter goes through the sbx220w.zp cast, as the
			// constructor does when it applies false.
			get {
				try {
					return obj.d();
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
			set {
				try {
					((sbx220w.zp)obj).d(value);
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
		}

		/// <summary>
		///   Makes the component tolerant to chain validation errors.
		/// </summary>
		[DefaultValue(false)]
		[Browsable(true)]
		[Category("PDFVerifier")]
		[Description("Makes the component tolerant to chain validation errors.")]
		public bool IgnoreChainValidationErrors {
			// The constructor applies false through obj.H(false).
			get {
				try {
					return obj.Y();
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
			set {
				try {
					obj.H(value);
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
		}

		/// <summary>
		///   Use this property to pass the input to component in the byte array form.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("PDFVerifier")]
		[Description("Use this property to pass the input to component in the byte array form.")]
		public byte[] InputBytes {
			// Read through the sbx220w.QKO cast.
			get {
				try {
					return ((sbx220w.QKO)obj).E();
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
			set {
				// The caller's array is cloned, so later changes to it do not reach obj; null is
				// passed through.
				try { 
					obj.f(value == null ? null : (byte[]) value.Clone()); 
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}		
		}

		/// <summary>
		///   A path to the signed PDF file.
		/// </summary>
		[DefaultValue("")]
		[Category("PDFVerifier")]
		[Browsable(true)]
		[Description("A path to the signed PDF file.")]
		public string InputFile {
			get {
				try {
					// InputFile is forwarded with no check here; the constructor starts it as "".
					return obj.a();
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
			set {
				try {
					obj.Y(value);
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
		}

		/// <summary>
		///   A stream containing the PDF document to be verified.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("A stream containing the PDF document to be verified.")]
		[DefaultValue(null)]
		[Category("PDFVerifier")]
		[Browsable(false)]
		public Stream InputStream {
			get {
				try {
					// The stream is returned as obj holds it.
					return obj.x();
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
			set {
				try {
					obj.p(value);
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
		}

		/// <summary>
		///   Switches the component to the offline mode.
		/// </summary>
		[Category("PDFVerifier")]
		[Browsable(true)]
		[Description("Switches the component to the offline mode.")]
		[DefaultValue(false)]
		public bool OfflineMode {
			get {
				try {
					// Shares the obj.d name with the OutputStream setter; C# picks the overload by
					// the bool or Stream argument.
					return obj.R();
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
			set {
				try {
					obj.d(value);
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
		}

		/// <summary>
		///   Use this property to read the output the component object has produced.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("PDFVerifier")]
		[ReadOnly(true)]
		[Description("Use this property to read the output the component object has produced.")]
		public byte[] OutputBytes {
			get {
				try {
					// No setter; the bytes come from obj.iP().
					return obj.iP();
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
		}

		/// <summary>
		///   The file to save the signed or updated document to.
		/// </summary>
		[Category("PDFVerifier")]
		[DefaultValue("")]
		[Description("The file to save the signed or updated document to.")]
		[Browsable(true)]
		public string OutputFile {
			get {
				try {
					// @if is used because if is a C# keyword.
					return obj.@if();
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
			set {
				try {
					obj.W(value);
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
		}

		/// <summary>
		///   The stream to write the signed document to.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("PDFVerifier")]
		[DefaultValue(null)]
		[Description("The stream to write the signed document to.")]
		public Stream OutputStream {
			get {
				try {
					return obj.ii();
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
			set {
				try {
					// Resolves to the Stream overload of obj.d, not the bool one used by
					// OfflineMode.
					obj.d(value);
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
		}

		/// <summary>
		///   The decryption password.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[Description("The decryption password.")]
		[Category("PDFVerifier")]
		public string Password {
			get {
				try {
					// The getter goes through the sbx220w.QKJ cast, while the setter uses the
					// string overload of obj.Q.
					return ((sbx220w.QKJ)obj).l();
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
			set {
				try {
					obj.Q(value);
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
		}

		/// <summary>
		///   Specifies a pre-defined profile to apply when creating the signature.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Description("Specifies a pre-defined profile to apply when creating the signature.")]
		[Category("PDFVerifier")]
		public string Profile {
			get {
				try {
					// Profile starts as "" from the constructor.
					return obj.VV();
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
			set {
				try {
					obj.C(value);
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
		}

		/// <summary>
		///   Specifies the kind(s) of revocation check to perform.
		/// </summary>
		[ Description("Specifies the kind(s) of revocation check to perform.")
		, DefaultValue(PdfverifierRevocationChecks.crcAuto)
		, Category("PDFVerifier")
		, Browsable(true)
		]
		public PdfverifierRevocationChecks RevocationCheck {
			get {
				try {
					// Casting an int to an enum performs no range check, so a value outside the
					// defined members comes back as an undefined enum value rather than an error.
					return (PdfverifierRevocationChecks) obj.J();
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
			set {
				try {
					obj.M((int) value);
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
		}

		/// <summary>
		///   The time point at which signature validity is to be established.
		/// </summary>
		[Description("The time point at which signature validity is to be established.")]
		[Category("PDFVerifier")]
		[DefaultValue("")]
		[Browsable(true)]
		public string ValidationMoment {
			get {
				try {
					// Shares the obj.M name with RevocationCheck's setter; here the string
					// overload is chosen.
					return obj.Dn();
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
			set {
				try {
					obj.M(value);
				} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
			}
		}

		/// <summary>
		///   Closes the opened PDF file, saving the changes if required.
		/// </summary>
		public void Close(bool saveChanges) {
			// The license gate shared by every operation method. While rtk_pass is false it calls
			// sbx220w.f.L with 792, this type and rtk, which may be null, and then sets rtk_pass
			// so later calls skip it. The gate sits outside the try, so its exceptions pass
			// through untranslated and leave rtk_pass false.
			if (!rtk_pass) { sbx220w.f.L(792, typeof(Pdfverifier), rtk); ; rtk_pass = true; }
			try {
				// saveChanges is forwarded unchanged.
				obj.Z(saveChanges);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxPdfverifierException(e);
			}
		}

		/// <summary>
		///   Sets or retrieves a configuration setting.
		/// </summary>
		public string Config(string configurationString) {
			// "NodeID" is matched exactly and case-sensitively and is answered by sbx220w.r.A()
			// without consulting obj. Every other string, including "nodeid", goes to obj through
			// the sbx220w.zp cast.
			if (rtk_pass == false) { sbx220w.f.L(792, typeof(Pdfverifier), rtk); ; rtk_pass = true; }
			if (configurationString == "NodeID") { return sbx220w.r.A(); }
			try {
				return ((sbx220w.zp)obj).S(configurationString);
			} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
		}

		/// <summary>
		///   Internal method for invoking additional feature support in the component. Do not call this method directly.
		/// </summary>
		public string DoAction(string actionID, string actionParams) {
			if (!rtk_pass) { sbx220w.f.L(792, typeof(Pdfverifier), rtk); ; rtk_pass = true; }
			try {
				// Both strings are forwarded unchanged and obj's string result is returned.
				return obj.kA(actionID, actionParams);
			} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e);}
		}

		/// <summary>
		///   Returns the contents of an attached file as a byte array.
		/// </summary>
		///
		/// <param name="index">The index of the file to extract.</param>
		public byte[] GetAttachedBytes(int index) {
			if (!rtk_pass) { sbx220w.f.L(792, typeof(Pdfverifier), rtk); ; rtk_pass = true; }
			try {
				// The index is passed to obj as given; nothing here checks its range.
				return obj.g(index);
			} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
		}

		/// <summary>
		///   Saves an attached file to the file with a specified path.
		/// </summary>
		///
		/// <param name="index">The index of the file to extract.</param>
		///
		/// <param name="path">The path to the extracted file.</param>
		public void GetAttachedFile(int index, string path) {
			if (!rtk_pass) { sbx220w.f.L(792, typeof(Pdfverifier), rtk); ; rtk_pass = true; }
			try {
				// The index and path go to obj as given.
				obj.Y(index, path);
			} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
		}

		/// <summary>
		///   Extracts an attached file and writes its contents to the specified stream.
		/// </summary>
		///
		/// <param name="index">The index of the file to extract.</param>
		///
		/// <param name="stream">The stream to write the decrypted content to.</param>
		public void GetAttachedStream(int index, Stream stream) {
			if (!rtk_pass) { sbx220w.f.L(792, typeof(Pdfverifier), rtk); ; rtk_pass = true; }
			try {
				// The index and stream go to obj as given.
				obj.d(index, stream);
			} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
		}

		/// <summary>
		///   Retrieves the document version as signed by a particular signature.
		/// </summary>
		///
		/// <param name="sigIndex">The index of the signature to get the document version for.</param>
		public void GetSignedVersion(int sigIndex) {
			if (!rtk_pass) { sbx220w.f.L(792, typeof(Pdfverifier), rtk); ; rtk_pass = true; }
			try {
				// Returns nothing; obj.V receives the signature index.
				obj.V(sigIndex);
			} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
		}

		/// <summary>
		///   Opens the document.
		/// </summary>
		///
		/// <param name="editMode">
		///   Whether the document is opened in edit mode or read-only mode.
		/// </param>
		public void Open(bool editMode) {
			if (!rtk_pass) { sbx220w.f.L(792, typeof(Pdfverifier), rtk); ; rtk_pass = true; }
			try {
				// editMode is forwarded unchanged.
				obj.i(editMode);
			} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
		}

		/// <summary>
		///   Revalidates the target signature.
		/// </summary>
		///
		/// <param name="index">The index of the signature to use in the operation.</param>
		public void Revalidate(int index) {
			if (!rtk_pass) { sbx220w.f.L(792, typeof(Pdfverifier), rtk); ; rtk_pass = true; }
			try {
				// The index is forwarded to obj unchanged.
				obj.oS(index);
			} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
		}

		/// <summary>
		///   Removes a particular portion of a digital signature from the document.
		/// </summary>
		///
		/// <param name="sigIndex">The index of the signature to use in the operation.</param>
		///
		/// <param name="unsignKind">The part of the signature to be removed.</param>
		public void Unsign(int sigIndex, int unsignKind) {
			if (!rtk_pass) { sbx220w.f.L(792, typeof(Pdfverifier), rtk); ; rtk_pass = true; }
			try {
				// Both integers are forwarded unchanged; nothing here validates unsignKind.
				obj.Q(sigIndex, unsignKind);
			} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
		}

		/// <summary>
		///   Validates the combined status of all signatures located in the document.
		/// </summary>
		public void Verify() {
			if (!rtk_pass) { sbx220w.f.L(792, typeof(Pdfverifier), rtk); ; rtk_pass = true; }
			try {
				// Returns nothing; callers read the resulting state back from obj through the
				// properties.
				obj.VI();
			} catch (sbx220w.zi e) { throw new SecureBlackboxPdfverifierException(e); }
		}

	}
}

#pragma warning restore 1591
