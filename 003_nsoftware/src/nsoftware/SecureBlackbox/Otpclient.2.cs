using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing.Design;
using static sbx220w.c;
using static sbx220w.r;
using static sbx220w.f;
using static sbx220w.k;

namespace nsoftware.SecureBlackbox{
	///<summary>
    ///Generates one-time passwords.
    ///</summary>
    ///<remarks>
    ///The Otpclient component generates HMAC-based and time-based One-Time Passwords (OTPs) for applications.
    ///</remarks>
	[DefaultEvent("OnNotification")]
	[LicenseProvider(typeof(OtpclientExtraValues))]
	public class Otpclient: System.ComponentModel.Component, System.IDisposable, sbx220w.Qvv,sbx220w.za {
		#region Inner Interceptors 
		#endregion
		#region Attributes and Methods
		#region Attributes

		sbx220w.Qva obj;
    	object syncObj;
    	private string rtk;
    	private System.ComponentModel.License lob;
    	private static readonly object licenseManagerLock = new object();
			
		private static Object httpCtx = null;
    	private static Object GetHttpContextBase() {
 			return null;
    	}

    	private static Object GetHttpContext() {
  			try {
   				// Any exception while finding a context counts as no context (null).
   				return httpCtx ?? GetHttpContextBase();
  			} catch {
   				return null;
  			}
    	}


		#endregion Attributes
		#region Constructors and Destructors	
		
		
		///<summary>
		///Default constructor.
		///</summary>
		public Otpclient() : this(null, null) {}
		
		///<summary>
		///Constructor that takes a runtilekey.
		///</summary>
		public Otpclient(string rtk) : this(null, rtk) {}
			
		///<summary>
		///Constructor that takes a container.
		///</summary>
		public Otpclient(IContainer container) : this(container, null) {}
			
		private bool rtk_pass = false; 
		///<summary>
		///Constructor that takes a container and a runtilekey.
		///</summary>
		public Otpclient(IContainer container, string rtk) {
			// The component joins the container first, so it is still added even if a later step
			// of the constructor throws.
			if (container != null) container.Add(this);
			sbx220w.c.L();
			// A zi failure while creating obj is ignored and construction continues; obj can then
			// stay null, which MyDispose checks for.
			try {
				syncObj = new object();
				obj = new sbx220w.Qva(this, syncObj);
				// These defaults must match the DefaultValue attributes on FIPSMode (false) and
				// PasswordLength (8). The designer omits a property from generated code when it
				// equals its DefaultValue.
				obj.d(false);
				obj.Is(8);
			}
			catch(sbx220w.zi ex__) {
				;
			}
			// The first two branches set rtk_pass to true. The others leave it false, and the
			// first call to Config, DoAction or a Generate method then runs L once.
			if (sbx220w.Qyy.H())
				rtk_pass = true;
			else if (rtk != null) {
				this.rtk = rtk;
				L(201, typeof(Otpclient), rtk);
				rtk_pass = true;
				sbx220w.c.A(rtk);
			} else if (GetHttpContext() != null && 
                       System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Both the global LicenseManager.CurrentContext swap and its restore happen under
				// a Monitor on typeof(LicenseManager), so two constructors in this branch cannot
				// interleave and restore the wrong context.
				bool lockWasTaken = false;
        		Type contextTypeLock = typeof(LicenseManager);
        		try {
            		System.Threading.Monitor.Enter(contextTypeLock, ref lockWasTaken);
            		LicenseContext tmp1 = LicenseManager.CurrentContext;
            		try {
		    			LicenseManager.CurrentContext = new sbx220w.O();
		    			// Until UnlockContext is called with the same key, LicenseManager refuses
		    			// other changes to CurrentContext, so the substituted context stays in
		    			// place for Validate.
		    			LicenseManager.LockContext(licenseManagerLock);
                    	// Exceptions from Validate are swallowed here, so lob stays null in this
                    	// branch and construction still succeeds.
                    	LicenseManager.Validate(typeof(Otpclient), this);
					} catch(Exception ex__1) {;} finally {
						// Unlock comes before the restore, because CurrentContext cannot be set
						// while the context is locked.
						LicenseManager.UnlockContext(licenseManagerLock);
                    	LicenseManager.CurrentContext = tmp1;
					}
        		} finally {
            		if(lockWasTaken) System.Threading.Monitor.Exit(contextTypeLock);
        		}
			} else 
				lob = LicenseManager.Validate(typeof(Otpclient), this);
		}
			
		/// <summary>
		/// lob is set to null after disposal, so a second Dispose call skips it.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}
					
		///<summary>
		///Dispose method.
		///</summary>		
		#pragma warning disable 1591
		protected override void Dispose(bool disposing) {
			// base.Dispose runs in finally, so the component is still removed from its container
			// and Disposed is raised even if MyDispose throws.
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}
		
		#endregion Constructors and Destructors

		#region Configuration Properties
		#region RuntimeLicense Property
		/// <summary>
		/// Runtime license key (derived automatically from the development license).
		/// </summary>
		/// <remarks>
		/// The control can be activated at runtime using a runtime license key.
		/// Setting the value to &quot;-&quot; clears the key.
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("OTPClient")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		public string RuntimeLicense { 
        	get { 
                // Only a non-empty cached key skips the lookup. A null or empty key is looked up
                // again on every read.
                if (rtk != null && rtk.Length > 0) return rtk;
                try {
                	int trueonfalse = 0;
					// A failed lookup is ignored, and the getter then returns "" rather than null.
					rtk = sbx220w.f.S(201, typeof(Otpclient), ref trueonfalse);
				} catch (Exception ex__) {;}
                if (!string.IsNullOrEmpty(rtk)) {
                    sbx220w.c.A(rtk);
                }
				return rtk == null? "" : rtk;
			} 
			set {
				// "-" clears the key, while null or "" are ignored and keep the current key. For
				// example, setting "" after "ABC" still leaves "ABC".
				if (value == "-") { rtk = null; sbx220w.c.A(""); }
				else if (value != null && value.Length > 0) { rtk = value; sbx220w.c.A(rtk); }
			}
		}
		#endregion
		#endregion

		#region AboutProperties
		/// <summary>
		/// Information about the component. Click to visit the product web page.
		/// </summary>
		/// <remarks>    
		///<b>Note:</b> This property is available at design time.
		/// </remarks>
		[EditorAttribute(typeof(AboutOtpclientTypeEditor), typeof(UITypeEditor))]
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("SecureBlackbox 2022 - www.componentvendor.example")]
		public string About {  get { return "SecureBlackbox 2022 [Build 8874]";  }  set {  }  }
		#endregion
		#region TypeEditors
		#pragma warning restore 1591		
		#endregion TypeEditors
		#region Events and Event Handlers
	  	#region SupercoreIntercept Event
		/// <summary>
		/// Allows to work with underlying SBB component.
		/// </summary>
		/// <remarks>
		/// This event fires whenever one of the underlying components returns control
		/// to the Otpclient component. The <c>sbbObj</c> parameter may contain a reference 
		/// to an instance of the underlying component, and <c>id</c> may contain 
		/// the ID of the event being served.
		/// </remarks>
		
		public delegate void OnSupercoreInterceptHandler(object sender, OtpclientSupercoreInterceptEventArgs e);
		
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		#endregion
		#region Error Event
		/// <summary>
		/// Reports errors during one-time password (OTP) generation.
		/// </summary>
		/// <remarks>
		/// Information about errors during data processing is delivered to the
		/// application via the Error event. The event parameters indicate the error
		/// code (<c>errorCode</c>) and provide a textual description of the error
		/// (<c>description</c>).
		/// </remarks>
		public delegate void OnErrorHandler(object sender, OtpclientErrorEventArgs e);

		[Description("Reports errors during one-time password (OTP) generation.")]
		public event OnErrorHandler OnError;
		#endregion
		#region Notification Event
		/// <summary>
		/// This event notifies the application about an underlying control flow event.
		/// </summary>
		/// <remarks>
		/// This event is a generic notification mechanism that allows the control
		/// to inform the application about events as they happen. 
		/// </remarks>
		public delegate void OnNotificationHandler(object sender, OtpclientNotificationEventArgs e);

		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		#endregion
		
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public Control InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}
		private Control invoker;
	
		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// SyncRoot reads and writes through obj. Setting it does not change the syncObj field
			// that the Fire methods lock on.
			get { return obj.O(); }
			set { obj.a(value); }
		}
					
		#region FireEvents override methods
		
		/// <summary>
		///  Fires OnSupercoreInterceptEvent event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept != null) {
				OtpclientSupercoreInterceptEventArgs args__ = new OtpclientSupercoreInterceptEventArgs();
				args__.Charset = obj.IP();
				args__._opId = opId;
				args__._id = id;
				args__._obj = sbbObj;
				try {
					// Events are marshalled only when InvokeThrough is set and the caller is on
					// another thread. Otherwise they are raised on the calling thread.
					if (invoker != null && invoker.InvokeRequired) {
						bool lockWasTaken = false;
        				object invokeTypeLock = null;
        				try {
            				// The lock on syncObj stays held until the handler has finished on the
            				// control's thread, so the event is still synchronous for the caller.
            				// Control.EndInvoke rethrows any exception from the handler, which
            				// lets the catch below report it.
            				System.Threading.Monitor.Enter(invokeTypeLock = syncObj, ref lockWasTaken);
							System.IAsyncResult ar = invoker.BeginInvoke(OnSupercoreIntercept, new object[]{this, args__});
							while (!ar.IsCompleted) {
								sbx220w.zz.H(syncObj, 10); // perform blocking wait while event is being dispatched, allowing it to initiate callbacks to any method of the component
							}
							invoker.EndInvoke(ar);
						} finally {
							if (lockWasTaken) System.Threading.Monitor.Exit(invokeTypeLock);
						}
					} else
					OnSupercoreIntercept(this, args__);
				} catch (Exception ex__) {
					// The failure goes to OnError directly on the current thread, not through
					// InvokeThrough.
					sbx220w.zi ex = new sbx220w.zi(ex__, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex__.Message);
					if (OnError != null) {
						OtpclientErrorEventArgs args_ = new OtpclientErrorEventArgs();
						args_._ErrorCode = ex.p();
						args_._Description = ex.W();
						OnError(this, args_);
					}
					obj.f(ex);
				}
			}
		}
		
		
		/// <summary>
		///  Fires OnErrorEvent event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				OtpclientErrorEventArgs args__ = new OtpclientErrorEventArgs();
				args__.Charset = obj.IP();
				args__._ErrorCode = errorCode;
				args__._Description = description;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						bool lockWasTaken = false;
        				object invokeTypeLock = null;
        				try {
            				// Same locking and wait as in FireSupercoreIntercept.
            				System.Threading.Monitor.Enter(invokeTypeLock = syncObj, ref lockWasTaken);
							System.IAsyncResult ar = invoker.BeginInvoke(OnError, new object[]{this, args__});
							while (!ar.IsCompleted) {
								sbx220w.zz.H(syncObj, 10); // perform blocking wait while event is being dispatched, allowing it to initiate callbacks to any method of the component
							}
							invoker.EndInvoke(ar);
						} finally {
							if (lockWasTaken) System.Threading.Monitor.Exit(invokeTypeLock);
						}
					} else
					OnError(this, args__);
				} catch (Exception ex__) {
					// A failing Error handler is not reported through OnError again, so it cannot
					// call itself in a loop.
					sbx220w.zi ex = new sbx220w.zi(ex__, -1, "An unhandled error occurred in the Error event handler: " + ex__.Message);
					obj.f(ex);
				}
			}
		}
		
		
		/// <summary>
		///  Fires OnNotificationEvent event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				OtpclientNotificationEventArgs args__ = new OtpclientNotificationEventArgs();
				args__.Charset = obj.IP();
				args__._EventID = eventID;
				args__._EventParam = eventParam;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						bool lockWasTaken = false;
        				object invokeTypeLock = null;
        				try {
            				// Same locking and wait as in FireSupercoreIntercept.
            				System.Threading.Monitor.Enter(invokeTypeLock = syncObj, ref lockWasTaken);
							System.IAsyncResult ar = invoker.BeginInvoke(OnNotification, new object[]{this, args__});
							while (!ar.IsCompleted) {
								sbx220w.zz.H(syncObj, 10); // perform blocking wait while event is being dispatched, allowing it to initiate callbacks to any method of the component
							}
							invoker.EndInvoke(ar);
						} finally {
							if (lockWasTaken) System.Threading.Monitor.Exit(invokeTypeLock);
						}
					} else
					OnNotification(this, args__);
				} catch (Exception ex__) {
					// As in FireSupercoreIntercept, OnError is called directly on the current
					// thread.
					sbx220w.zi ex = new sbx220w.zi(ex__, -1, "An unhandled error occurred in the Notification event handler: " + ex__.Message);
					if (OnError != null) {
						OtpclientErrorEventArgs args_ = new OtpclientErrorEventArgs();
						args_._ErrorCode = ex.p();
						args_._Description = ex.W();
						OnError(this, args_);
					}
					obj.f(ex);
				}
			}
		}
		
		
		#endregion
		#endregion
		
		#region Properties
		
		
		#region FIPSMode Property (Otpclient Class)
		/// <summary>
		///  Reserved.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(false)]
		[Category("OTPClient")]
		[Description("Reserved.")]
		public bool FIPSMode {
			get {
				try {
		    		return obj.d();
				}
				catch(sbx220w.zi ex__) {
					throw new SecureBlackboxOtpclientException(ex__);
				}
        	}
			
			set {
				try {
		    		obj.d(value);
				}
				catch(sbx220w.zi ex__) {
					throw new SecureBlackboxOtpclientException(ex__);
				}
			}
		}
		#endregion
        
		#region KeySecret Property (Otpclient Class)
		/// <summary>
		///  The OTP key secret.
		/// </summary>
		/// <remarks>
		/// This property contains the secret key used to generate all the One-time Passwords
		/// (OTPs) used by this class. The key must be kept secret; only the class instance
		/// and the application should know about it.
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("OTPClient")]
		[Description("The OTP key secret.")]
		public byte[] KeySecret {
			get {
				try {
		    		return obj.V();
				}
				catch(sbx220w.zi ex__) {
					throw new SecureBlackboxOtpclientException(ex__);
				}
        	}
			
			set {
				try {
		    		// The array is cloned, so later changes to the caller's array do not reach the
		    		// stored secret. A null value is passed on as null.
		    		obj.Ih( value != null ? (byte[])value.Clone() : null );
				}
				catch(sbx220w.zi ex__) {
					throw new SecureBlackboxOtpclientException(ex__);
				}
			}
		}
		#endregion
        
		#region PasswordLength Property (Otpclient Class)
		/// <summary>
		///  Specifies the length of the password to generate.
		/// </summary>
		/// <remarks>
		/// The Otpclient class can generate passwords with variable lengths. The
		/// PasswordLength  setting controls password length. Longer passwords offer better
		/// security, but are more difficult to send and type.
		/// </remarks>
		[Browsable(true)]
		[DefaultValue(8)]
		[Category("OTPClient")]
		[Description("Specifies the length of the password to generate.")]
		public int PasswordLength {
			get {
				try {
		    		return obj.R();
				}
				catch(sbx220w.zi ex__) {
					throw new SecureBlackboxOtpclientException(ex__);
				}
        	}
			
			set {
				try {
		    		obj.Is(value);
				}
				catch(sbx220w.zi ex__) {
					throw new SecureBlackboxOtpclientException(ex__);
				}
			}
		}
		#endregion
        
		#endregion
		
		#region Methods
		public string Config(string configurationString) {
			// The runtime license check is deferred to the first call of any public method when
			// the constructor did not complete it.
			if (!rtk_pass) {
				L(201, typeof(Otpclient), rtk);
				rtk_pass = true;
			}
			// "NodeID" is answered without calling obj.
			if (configurationString == "NodeID")
				return sbx220w.r.A();
			try {
				return ((sbx220w.zp)obj).S(configurationString);
			}
			catch(sbx220w.zi ex__) {
				throw new SecureBlackboxOtpclientException(ex__);
			}
		}
        
		#pragma warning disable 1591
		///<summary>
		///Processes an action for a wizard.
		///</summary>
		public string DoAction(string actionID, string actionParams) {
			// Same deferred license check as in Config.
			if (!rtk_pass) {
				L(201, typeof(Otpclient), rtk);
				rtk_pass = true;
			}
			try { return obj.kA(actionID, actionParams); }
			catch(sbx220w.zi ex__) { throw new SecureBlackboxOtpclientException(ex__); }
		}
		#pragma warning restore 1591
		
		/// <summary>
		///  Generates an HMAC-based one-time password.
		/// </summary>
		/// <remarks>
		/// This method generates a new password and returns it in the return value.
		/// </remarks>
		/// <remarks>
		/// <para>
		///<b>Parameters:</b>
		/// </para>
		/// <para>
		/// <i>counter</i>: The counter value used for password generation.
		/// </para>
		/// </remarks>
		/// <remarks>
		/// <para>
		///<b>Return value:</b>
		/// </para>
		/// <para>
		/// The generated password is returned in the function&apos;s return value.
		/// </para>
		/// </remarks>
		public string GenerateHOTPPassword(int counter) {
			// Same deferred license check as in Config.
			if (!rtk_pass) {
				L(201, typeof(Otpclient), rtk);
				rtk_pass = true;
			}
			try { return obj.Iw( counter ); } 
			catch(sbx220w.zi ex__) { throw new SecureBlackboxOtpclientException(ex__); }
		}
        		
		/// <summary>
		///  Generates a time-based one-time password.
		/// </summary>
		/// <remarks>
		/// This method generates a new password and returns it in the return value.
		/// </remarks>
		/// <remarks>
		/// <para>
		///<b>Parameters:</b>
		/// </para>
		/// <para>
		/// <i>timeInterval</i>: Specifies the time interval (in seconds) for password generation.
		/// </para>
		/// <para>
		/// <i>hashAlgorithm</i>: This parameter specifies the hash algorithm used for password generation.
		/// </para>
		/// </remarks>
		/// <remarks>
		/// <para>
		///<b>Return value:</b>
		/// </para>
		/// <para>
		/// The generated password is returned in the function&apos;s return value.
		/// </para>
		/// </remarks>
		public string GenerateTOTPPassword(int timeInterval, string hashAlgorithm) {
			// Same deferred license check as in Config.
			if (!rtk_pass) {
				L(201, typeof(Otpclient), rtk);
				rtk_pass = true;
			}
			try { return obj.V( timeInterval, hashAlgorithm ); } 
			catch(sbx220w.zi ex__) { throw new SecureBlackboxOtpclientException(ex__); }
		}
        		
		#endregion
		#endregion
	}
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutOtpclientTypeEditor: sbx220w.n {
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// 201 is the same value Otpclient passes to L and S.
			return X(201, context, provider, value);
		}
	}	
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutOfficeverifierTypeEditor: sbx220w.n {
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return X(812, context, provider, value);
		}
	}	
}
