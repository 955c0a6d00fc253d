/*
 * Wraps an inner object, obj, as a designer-aware component. Each property getter and setter
 * forwards to obj and rethrows any sbx220w.zi as this component's exception type. Config, DoAction
 * and Encrypt first call sbx220w.f.L if no licensing path has set rtk_pass yet. The constructor
 * gives obj its starting values, then settles licensing through a runtime key, a swapped license
 * context when an HTTP context exists, or a plain LicenseManager.Validate. The Fire methods raise
 * the matching events, optionally on the InvokeThrough control's thread, and turn handler
 * exceptions into faults handed back to obj.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing.Design;
using System.IO;
using System.Threading;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	using sbx220w;

	#region AboutOfficeencryptorTypeEditor
	/// <summary>
	/// The About property below uses this editor; EditValue forwards its arguments to the inherited
	/// X with the number 815 and returns X's result unchanged.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutOfficeencryptorTypeEditor : sbx220w.n {
		public override object EditValue(ITypeDescriptorContext context, 
				System.IServiceProvider provider, object value) {
					return base.X(815, context, provider, value);
		}
	}
	#endregion
	
	#region Officeencryptor
	[DefaultEvent("OnNotification")]
	[LicenseProvider(typeof(nsoftware.SecureBlackbox.OfficeencryptorExtraValues))]
	public class Officeencryptor : Component, IDisposable, sbx220w.QUa, sbx220w.za {
		public delegate void OnErrorHandler(object sender, OfficeencryptorErrorEventArgs e);
		public delegate void OnNotificationHandler(object sender, OfficeencryptorNotificationEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, OfficeencryptorSupercoreInterceptEventArgs e);
		/// <summary>
		/// Every property, action and licensing step works through this object; it is built with
		/// this component and syncObj.
		/// </summary>
		private sbx220w.QUH obj;
		/// <summary>
		/// Private lock object; the Fire methods hold it while they wait for a marshalled handler,
		/// and obj also receives it at construction.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Null means no key has been supplied or derived yet; the RuntimeLicense getter caches a
		/// derived key here.
		/// </summary>
		private string rtk = null;
		/// <summary>
		/// Holds the license returned by the plain Validate call in the constructor; MyDispose
		/// disposes it and clears the field.
		/// </summary>
		private Object lob;
		
		/// <summary>
		/// Shared by all instances; GetHttpContext returns it in preference to GetHttpContextBase
		/// whenever it is non-null.
		/// </summary>
		static object httpCtx = null;
	
		/// <summary>
		/// The (string) cast is required because a bare null converts to both string and
		/// IContainer, which would make the constructor call ambiguous.
		/// </summary>
		public Officeencryptor() : this((string)null) {
		}
		public Officeencryptor(string rtk) : this(null, rtk) {
		}
		public Officeencryptor(System.ComponentModel.IContainer container) : this(container, null) {
		}
		
		/// <summary>
		/// Set once a licensing path has been settled, either in the constructor or by the first
		/// Config, DoAction or Encrypt call; while it is false, those calls run sbx220w.f.L before
		/// doing their work.
		/// </summary>
		private bool rtk_pass = false;
		public Officeencryptor(System.ComponentModel.IContainer container, string rtk) {
			// Adding the component to the container lets the container dispose it along with its
			// other components.
			if (container != null)
				container.Add(this);
		 	sbx220w.c.L();
			// If any of these steps throws sbx220w.zi, the exception is swallowed and the
			// remaining steps in the block are skipped, but construction still goes on to
			// licensing.
			try {
				this.syncObj = new Object();
				this.obj = new sbx220w.QUH(this, syncObj);
				// These steps call the same setters that EncryptionAlgorithm, EncryptionType,
				// FIPSMode, InputFile, OutputFile and Password use. The component therefore starts
				// with algorithm "Default", type 0, FIPSMode off, and an empty input file, output
				// file and password.
				this.obj.U("Default");
				this.obj.f(0);
				this.obj.d(false);
			 	((sbx220w.QUn) this.obj).Q("");
				this.obj.Q("");
				this.obj.O("");
			}
			catch(sbx220w.zi) {
			}
			// When sbx220w.Qyy.H() is true, no further check runs and no later call to f.L
			// happens. Otherwise an explicit key is used if one was given, or else LicenseManager
			// validates the type.
			if (sbx220w.Qyy.H()) {
				this.rtk_pass = true;
			}
			else {
				if (rtk != null) {
					//no need to init ctx
					this.rtk = rtk;
					sbx220w.f.L(815, typeof(Officeencryptor), rtk);
					this.rtk_pass = true;
					sbx220w.c.A(rtk);
				} else {
					// The swapped context is used only when an HTTP context object is found and
					// LicenseManager is in runtime mode rather than designer mode; in every other
					// case the plain Validate below runs.
					if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
						//we are in ASP.NET RT
						Monitor.Enter(typeof(System.ComponentModel.LicenseManager));
						System.ComponentModel.LicenseContext oldValue = System.ComponentModel.LicenseManager.CurrentContext;
						try {
							//set asp license context
							System.ComponentModel.LicenseManager.CurrentContext = (System.ComponentModel.LicenseContext) new sbx220w.O();
							// LockContext stops other code from replacing CurrentContext while
							// Validate runs; UnlockContext must later receive this same lock
							// object.
							System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
							// The returned license is dropped and any failure is swallowed, so on
							// this path rtk_pass stays false and lob stays null.
							System.ComponentModel.LicenseManager.Validate(typeof(Officeencryptor), this);
						} catch(System.Exception) {
						} finally {
							System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
							System.ComponentModel.LicenseManager.CurrentContext = oldValue;
							Monitor.Exit(typeof(System.ComponentModel.LicenseManager));
						}
					} else {
						// If validation fails here, Validate throws LicenseException out of the
						// constructor; a successful result is kept in lob so it can be disposed.
						this.lob = System.ComponentModel.LicenseManager.Validate(typeof(Officeencryptor), this);
					}
				}
			}
		}
	
		/// <summary>
		/// Releases the license from the plain Validate path, then obj; clearing lob means a second
		/// call skips that Dispose.
		/// </summary>
		private void MyDispose() {
			if (this.lob != null) {
				((System.IDisposable)this.lob).Dispose();
				this.lob = null;
			}
			if (this.obj != null) 
				this.obj.Dispose();
		}
		
		[Browsable(false)]
		[Category("OfficeEncryptor")]
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			get {
				// A key that is already held and non-empty is returned without deriving a new one.
				if (this.rtk != null && this.rtk.Length > 0) {	
					return this.rtk;
				 }
				
				// The derived key is stored in the rtk field, so later reads take the first
				// branch. A failure here is ignored and leaves rtk unchanged.
				try {
					int state = 0;
					rtk = sbx220w.f.S(815, typeof(Officeencryptor), ref state);
				} catch (Exception) {
				}
		
				if (!String.IsNullOrEmpty(rtk)) {
					//rtk setter not triggering
					sbx220w.c.A(rtk);
				}
				// Null is returned as "", matching the designer's DefaultValue.
				return this.rtk == null ? "" : this.rtk;
			} 
			set {
				// The value "-" clears the key and passes "" to sbx220w.c.A. A null or "" value is
				// ignored, so writing "" leaves an existing key in place. Any other string becomes
				// the new key.
				if (value == "-") {
					this.rtk = null;
					sbx220w.c.A("");
				} else if (value != null && value.Length > 0) {
					this.rtk = value;
					sbx220w.c.A(this.rtk);
				}
			} 
		}

		/// <summary>
		/// Static, so every instance locks and unlocks the LicenseManager context with the same
		/// object.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// MyDispose runs inside the try block so base.Dispose is still reached if releasing lob or
		/// obj throws.
		/// </summary>
		protected override void Dispose(System.Boolean disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}
		[Editor(typeof(nsoftware.SecureBlackbox.AboutOfficeencryptorTypeEditor), typeof(UITypeEditor))]
[ParenthesizePropertyName(true)]		[DefaultValue("SecureBlackbox 2022 - www.nsoftware.example")]
		
		[Description("Information about the component. Click to visit the product web page.")]
		public string About {
			// The getter returns a fixed string and the setter discards whatever it is given.
			get {
				return "SecureBlackbox 2022 [Build 8874]";
			}
			set { }
		}
		
		/// <summary>
		/// Delegate fields behind the three events; null means there are no subscribers, and each
		/// Fire method checks for that before building any event arguments.
		/// </summary>
		private OnSupercoreInterceptHandler supercoreInterceptHandler = null;
		private OnErrorHandler errorHandler = null;
		private OnNotificationHandler notificationHandler = null;
	

		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept {
			// The add accessor takes a snapshot of the field, combines value into it, and stores
			// the result only if the field still equals the snapshot; otherwise it retries with
			// the newer value that CompareExchange returned. For example, if threads adding A and
			// B to an empty field both combine from null, one stores A, and the other sees A
			// returned and recombines to get A+B.
			add {
				OnSupercoreInterceptHandler handler2;
				OnSupercoreInterceptHandler comparand = this.supercoreInterceptHandler;
				do {
					handler2 = comparand;
					OnSupercoreInterceptHandler handler3 = (OnSupercoreInterceptHandler) Delegate.Combine(handler2, value);
					comparand = Interlocked.CompareExchange<OnSupercoreInterceptHandler>(ref this.supercoreInterceptHandler, handler3, handler2);
				}while (comparand != handler2);
			}
			// Uses the same retry loop with Delegate.Remove; removing a handler that is not
			// subscribed leaves the field as it was, and removing the last handler sets the field
			// back to null.
			remove {
				OnSupercoreInterceptHandler handler2;
				OnSupercoreInterceptHandler source = this.supercoreInterceptHandler;
				do {
					handler2 = source;
					OnSupercoreInterceptHandler handler3 = (OnSupercoreInterceptHandler) Delegate.Remove(handler2, value);
					source = Interlocked.CompareExchange<OnSupercoreInterceptHandler>(ref this.supercoreInterceptHandler, handler3, handler2);
				}while (source != handler2);
			}
		}
	
		[Description("Information about errors during signing.")]
		public event OnErrorHandler OnError {
			// Uses the same compare-exchange retry as OnSupercoreIntercept, so subscribers can
			// change from several threads without a lock.
			add {
				OnErrorHandler handler2;
				OnErrorHandler comparand = this.errorHandler;
				do {
					handler2 = comparand;
					OnErrorHandler handler3 = (OnErrorHandler) Delegate.Combine(handler2, value);
					comparand = Interlocked.CompareExchange<OnErrorHandler>(ref this.errorHandler, handler3, handler2);
				} while (comparand != handler2);
			}
			remove {
				OnErrorHandler handler2;
				OnErrorHandler source = this.errorHandler;
				do {
					handler2 = source;
					OnErrorHandler handler3 = (OnErrorHandler) Delegate.Remove(handler2, value);
					source = Interlocked.CompareExchange<OnErrorHandler>(ref this.errorHandler, handler3, handler2);
				} while (source != handler2);
			}
		}
		
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification {
			// Uses the same compare-exchange retry as the other two events.
			add {
				OnNotificationHandler handler2;
				OnNotificationHandler comparand = this.notificationHandler;
				do {
					handler2 = comparand;
					OnNotificationHandler handler3 = (OnNotificationHandler) Delegate.Combine(handler2, value);
					comparand = Interlocked.CompareExchange<OnNotificationHandler>(ref this.notificationHandler, handler3, handler2);
				} while (comparand != handler2);
			}
			remove {
				OnNotificationHandler handler2;
				OnNotificationHandler source = this.notificationHandler;
				do {
					handler2 = source;
					OnNotificationHandler handler3 = (OnNotificationHandler) Delegate.Remove(handler2, value);
					source = Interlocked.CompareExchange<OnNotificationHandler>(ref this.notificationHandler, handler3, handler2);
				} while (source != handler2);
			}
		}
		
        private System.Windows.Forms.Control invoker = null;

        /// <summary>
        /// When this control is set and reports InvokeRequired, each Fire method queues its handler
        /// on the control's thread and waits for it to finish. When the control is null, or the
        /// caller is already on its thread, handlers run directly on the calling thread.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(null)]
        [Description("If set to a valid Control, all event calls are synchronized through it.")] 
        public System.Windows.Forms.Control InvokeThrough {
            get {
                return invoker;
            }
            set {
                this.invoker = value;
            }
        }
        
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")] 
		public Object SyncRoot {
			// Unlike the other properties, SyncRoot has no try/catch, so a sbx220w.zi thrown here
			// reaches the caller unconverted.
			get {
				return this.obj.O();
			}
			set {
				this.obj.a(value);
			}
		}
	    
	    private static object GetHttpContextBase() {
	      return null;
	    }
	    	  
	    /// <summary>
	    /// Any exception yields null, which the constructor treats as having no HTTP context.
	    /// </summary>
	    private static object GetHttpContext() {
	      try {
	        return httpCtx ?? GetHttpContextBase();
	      }
	      catch  {
	        return null;
	      }
	    }
	    
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
            if (supercoreInterceptHandler == null)
                return;
            OfficeencryptorSupercoreInterceptEventArgs e = new OfficeencryptorSupercoreInterceptEventArgs();
				e.Charset = this.obj.IP();
			e._opId = opId;
			e._id = id;
			e._obj = sbbObj;
            try {
                // BeginInvoke queues the handler on the control's thread. This thread holds
                // syncObj and calls zz.H(syncObj, 10) until the call completes. EndInvoke then
                // rethrows any exception the handler raised, so the catch below sees it.
                if (this.invoker != null && this.invoker.InvokeRequired) {
                	lock(syncObj) {
						IAsyncResult res = this.invoker.BeginInvoke(this.supercoreInterceptHandler, new object[] {this, e});
						while (!res.IsCompleted)
							zz.H(syncObj, 10);
						invoker.EndInvoke(res);
					}
				} else {
					supercoreInterceptHandler(this, e);
				}
            } catch(Exception ex) {
                // The handler's failure becomes a sbx220w.zi with code -1 whose message includes
                // the original text. OnError subscribers receive its code and description, then
                // the fault is handed to obj through f. An exception thrown by the OnError handler
                // itself is not caught here, so it propagates before obj.f runs.
                sbx220w.zi fault = new sbx220w.zi(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
                if (errorHandler != null) {
                    OfficeencryptorErrorEventArgs e2 = new OfficeencryptorErrorEventArgs();
					e2._ErrorCode = fault.p();
					e2._Description = fault.W();
					errorHandler(this, e2);
                }
                this.obj.f(fault);
            }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            // A failure in the OnError handler is handed to obj as a fault but is not reported
            // through OnError again, which would call the handler that just failed.
            if (errorHandler == null)
                return;
            OfficeencryptorErrorEventArgs e = new OfficeencryptorErrorEventArgs();
				e.Charset = this.obj.IP();
			e._ErrorCode = errorCode;
			e._Description = description;
            try {
                if (this.invoker != null && this.invoker.InvokeRequired) {
                	lock(syncObj) {
						IAsyncResult res = this.invoker.BeginInvoke(this.errorHandler, new object[] {this, e});
						while (!res.IsCompleted)
							zz.H(syncObj, 10);
						invoker.EndInvoke(res);
					}
				} else {
					errorHandler(this, e);
				}
            } catch(Exception ex) {
                sbx220w.zi fault = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                this.obj.f(fault);
            }
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam) {
            // Follows the same flow as FireSupercoreIntercept, carrying an event id and a
            // parameter string.
            if (notificationHandler == null)
                return;
            OfficeencryptorNotificationEventArgs e = new OfficeencryptorNotificationEventArgs();
				e.Charset = this.obj.IP();
			e._EventID = eventID;
			e._EventParam = eventParam;
            try {
                if (this.invoker != null && this.invoker.InvokeRequired) {
                	lock(syncObj) {
						IAsyncResult res = this.invoker.BeginInvoke(this.notificationHandler, new object[] {this, e});
						while (!res.IsCompleted)
							zz.H(syncObj, 10);
						invoker.EndInvoke(res);
					}
				} else {
					notificationHandler(this, e);
				}
            } catch(Exception ex) {
                sbx220w.zi fault = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
                if (errorHandler != null) {
                    OfficeencryptorErrorEventArgs e2 = new OfficeencryptorErrorEventArgs();
					e2._ErrorCode = fault.p();
					e2._Description = fault.W();
					errorHandler(this, e2);
                }
                this.obj.f(fault);
			}
        }
		
		[Category("OfficeEncryptor")]
		
       	[Description("Defines the format of the Office document.")]
		[ReadOnly(true), Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(OfficeencryptorDocumentFormats.odfUnknown)]
		public OfficeencryptorDocumentFormats DocumentFormat { get { 
            try {
                // The number from obj.J() is cast directly to the enum, so a value with no named
                // member comes through as a bare number.
                return (OfficeencryptorDocumentFormats) this.obj.J();
            } catch (sbx220w.zi _ex) {
                throw new SecureBlackboxOfficeencryptorException(_ex);
            }
		} }
		
		[Category("OfficeEncryptor")]
	
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Browsable(false)]
		[ReadOnly(true)]
		[Description("Defines the type of the Office document.")]

		public string DocumentType { get { 
            try {
                // Read-only; it reports whatever obj returns through the sbx220w.QUn cast.
                return ((sbx220w.QUn) this.obj).Y();
            } catch (sbx220w.zi _ex) {
                throw new SecureBlackboxOfficeencryptorException(_ex);
            }
		} }
	
		[Category("OfficeEncryptor")]
		[DefaultValue("Default")]
       	[Description("The encryption algorithm used to encrypt the document.")]
		[Browsable(true)]

		public string EncryptionAlgorithm { 
			get { 
				try {
					return this.obj.U();
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxOfficeencryptorException(_ex);
				}
			}			
			set { 
				try {
					this.obj.U(value);
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxOfficeencryptorException(_ex);
				}
			}
		}
	
		[Category("OfficeEncryptor")]
		[DefaultValue(OfficeencryptorEncryptionTypes.oetDefault)]
       	[Description("The encryption type used to encrypt the document.")]
		[Browsable(true)]

		public OfficeencryptorEncryptionTypes EncryptionType { 
			get { 
				try {
					// The value is kept in obj as an int: the getter casts it back to the enum and
					// the setter casts the enum to int, so any value, named or not, passes through
					// unchecked here.
					return (OfficeencryptorEncryptionTypes) this.obj.H();
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxOfficeencryptorException(_ex);
				}
			}			
			set { 
				try {
					this.obj.f((int) value);
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxOfficeencryptorException(_ex);
				}
			}
		}
		
		[Category("OfficeEncryptor")]
		[DefaultValue(false)]
		
		[Description("Reserved.")]
		[Browsable(true)]
		public bool FIPSMode { 
			get { 
				try {
					// The getter reads through the sbx220w.zp cast, while the setter calls d on
					// obj directly.
					return ((sbx220w.zp) this.obj).d();
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxOfficeencryptorException(_ex);
				}
			}			
			set { 
				try {
					this.obj.d(value);
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxOfficeencryptorException(_ex);
				}
			}
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("OfficeEncryptor")]
		[Description("Use this property to pass the input to component in the byte array form.")]
		public byte[] InputBytes { 
			get { 
				try {
					return this.obj.i();
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxOfficeencryptorException(_ex);
				}
			}			
			set { 
				try {
					// The setter stores a clone, so later changes to the caller's array do not
					// reach the stored copy; a null value is passed on as null.
					this.obj.O((value != null) ? ((byte[]) value.Clone()) : null);
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxOfficeencryptorException(_ex);
				}
			}
		}

		[Browsable(true)]
		[Category("OfficeEncryptor")]
		[Description("The Office file to be encrypted.")]
		[DefaultValue("")]

		public string InputFile { 
			get { 
				try {
					// This property is read and written through the sbx220w.QUn cast of obj,
					// whereas OutputFile calls Q on obj without the cast.
					return ((sbx220w.QUn) this.obj).f();
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxOfficeencryptorException(_ex);
				}
			}			
			set { 
				try {
					((sbx220w.QUn) this.obj).Q(value);
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxOfficeencryptorException(_ex);
				}
			}
		}

		[Browsable(false)]
		
		[Description("Stream containing the Office document.")]
		[Category("OfficeEncryptor")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(null)]
		public System.IO.Stream InputStream { 
			get { 
				try {
					// Uses M and n through the sbx220w.QUn cast, while OutputStream calls f and n
					// on obj directly.
					return ((sbx220w.QUn) this.obj).M();
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxOfficeencryptorException(_ex);
				}
			}			
			set { 
				try {
					((sbx220w.QUn) this.obj).n(value);
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxOfficeencryptorException(_ex);
				}
			}
		}
		
		[Browsable(false)]
		[Description("Use this property to read the output the component object has produced.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		
		[Category("OfficeEncryptor")]
		[ReadOnly(true)]
		public byte[] OutputBytes { get { 
            try {
                // Read-only; it returns obj.d() as is, and no copy is made here.
                return this.obj.d();
            } catch (sbx220w.zi _ex) {
                throw new SecureBlackboxOfficeencryptorException(_ex);
            }
		} }

		[Browsable(true)]
		[Category("OfficeEncryptor")]
		[Description("Defines where to save the encrypted document.")]
		[DefaultValue("")]

		public string OutputFile { 
			get { 
				try {
					return this.obj.a();
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxOfficeencryptorException(_ex);
				}
			}			
			set { 
				try {
					this.obj.Q(value);
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxOfficeencryptorException(_ex);
				}
			}
		}
		
		[Browsable(false)]
		[Description("The stream where the encrypted document would be saved.")]
		
		[Category("OfficeEncryptor")]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.IO.Stream OutputStream { 
			get { 
				try {
					return this.obj.f();
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxOfficeencryptorException(_ex);
				}
			}			
			set { 
				try {
					this.obj.n(value);
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxOfficeencryptorException(_ex);
				}
			}
		}
	
		[Category("OfficeEncryptor")]
		[Browsable(true)]
		[Description("The password used for decryption.")]
		[DefaultValue("")]

		public string Password { 
			get { 
				try {
					return this.obj.M();
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxOfficeencryptorException(_ex);
				}
			}			
			set { 
				try {
					this.obj.O(value);
				} catch (sbx220w.zi _ex) {
					throw new SecureBlackboxOfficeencryptorException(_ex);
				}
			}
		}

		public string Config(string configurationString) {
	    	// While rtk_pass is false, the first of Config, DoAction or Encrypt runs sbx220w.f.L
	    	// with the current rtk, which may still be null; the flag then stops the call from
	    	// repeating on this instance.
	    	if (!rtk_pass) {
				sbx220w.f.L(815, typeof(Officeencryptor), rtk);
				this.rtk_pass = true;
			}
			// Only the exact, case-sensitive string "NodeID" is answered by sbx220w.r.A(), without
			// reaching obj and without the exception conversion below; every other string goes to
			// obj through the sbx220w.zp cast.
			if (configurationString == "NodeID")
				return sbx220w.r.A();
			try {
				return ((sbx220w.zp) this.obj).S(configurationString);
			} catch (sbx220w.zi _ex) {
				throw new SecureBlackboxOfficeencryptorException(_ex);
			}
		} 
	    public string DoAction(string actionID, string actionParams) { 
			// Same license guard as Config; the action id and parameters then go to obj.kA, and
			// its string result is returned.
			if (!this.rtk_pass) {
				sbx220w.f.L(815, typeof(Officeencryptor), rtk);
				this.rtk_pass = true;
			}
			try {
				return this.obj.kA(actionID, actionParams);
			} catch (sbx220w.zi _ex) {
				throw new SecureBlackboxOfficeencryptorException(_ex);
			}
		} 
		
						public void Encrypt() { 
			// Same license guard as Config before obj.g() runs; a sbx220w.zi becomes this
			// component's exception type, and any other exception passes through unchanged.
			if (!this.rtk_pass) {
				sbx220w.f.L(815, typeof(Officeencryptor), rtk);
				this.rtk_pass = true;
			}
			try {
				this.obj.g();
			} catch (sbx220w.zi _ex) {
				throw new SecureBlackboxOfficeencryptorException(_ex);
			}
		} 
		
	}
	#endregion

}
