using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using System.Windows.Forms;
using sbx220w;


namespace nsoftware.SecureBlackbox
{
	/// <summary>   The CRLManager class is a component that can be used to manipulate X.509 Certificate Revocation Lists (CRLs).   </summary>
	[DefaultEvent("OnNotification"), LicenseProvider(typeof(CrlmanagerExtraValues))]
	public class Crlmanager : System.ComponentModel.Component, IDisposable, sbx220w.Lx, sbx220w.za
	{
        public delegate void OnErrorHandler(object sender, CrlmanagerErrorEventArgs e);
        public delegate void OnExternalSignHandler(object sender, CrlmanagerExternalSignEventArgs e);
        public delegate void OnNotificationHandler(object sender, CrlmanagerNotificationEventArgs e);
        public delegate void OnSupercoreInterceptHandler(object sender, CrlmanagerSupercoreInterceptEventArgs e);

        /// <summary>
        /// obj shares syncObj with this class, and the Fire methods lock that same object while
        /// they wait for a marshalled handler.
        /// </summary>
        private sbx220w.Li obj;
        private string rtk;
        private object syncObj;
        private System.ComponentModel.License lob;

        //Event related declarations
        private OnSupercoreInterceptHandler onSupercoreIntercept;
        private OnErrorHandler onError;
        private OnExternalSignHandler onExternalSign;
        private OnNotificationHandler onNotification;

        private Control invoker = null;
        /// <summary>
        /// This lock object is static, so all instances use the same object for locking the license
        /// context.
        /// </summary>
        private static readonly object licenseManagerLock = new object();
        private static object httpCtx = null;

        	/// <summary>   Default class constructor.  </summary>
        public Crlmanager() : this((IContainer)null, (string)null)
        {
        }

        	/// <summary>   Class constructor with a runtime license key parameter.  </summary>
        /// <param name="rtk">   Runtime license key.   </param>
        public Crlmanager(string rtk) : this((IContainer)null, rtk)
        {
        }

        	/// <summary>   Class constructor with IContainer parameter.  </summary>
        /// <param name="container">   IContainer instance.   </param>
        public Crlmanager(IContainer container) : this(container, (string)null)
        {
        }

        /// <summary>
        /// This flag is false when the license came from LicenseManager. Each public method then
        /// makes the f.L call once, with rtk possibly null, and sets the flag, so the call is not
        /// repeated.
        /// </summary>
        private bool rtk_pass = false;

        /// <summary>   Class constructor with IContainer and runtime license key parameters.  </summary>
        /// <param name="container">   IContainer instance.   </param>
        /// <param name="rtk">   Runtime license key.   </param>
        public Crlmanager( IContainer container,  string rtk) 
        {
            // The component joins the container before any licensing runs, so it is already
            // registered if LicenseManager.Validate later throws.
            if (container != null) container.Add(this);

            sbx220w.c.L();
            try
            {
                syncObj = new object();
                obj = new sbx220w.Li(this, syncObj);
                // This starts the component with FIPSMode off, matching that property's
                // DefaultValue(false), since the FIPSMode setter calls the same obj.d.
                obj.d(false);
            }
            catch (sbx220w.zi) { }

            // The license is settled in this order: the check on Qyy.H first, then an explicitly
            // supplied key, then validation under a temporary context when an HTTP context exists
            // at runtime, and finally plain LicenseManager validation. Only the first two branches
            // set rtk_pass.
            if (sbx220w.Qyy.H())
            {
                rtk_pass = true;
            }
            else if (rtk != null)
            {
                this.rtk = rtk;
                sbx220w.f.L(266, typeof(Crlmanager), rtk);
                rtk_pass = true;
                sbx220w.c.A(rtk);
            }
            else if ((GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime))
            {
                bool lockTaken = false;
                try
                {
                    // The ref lockTaken form lets the outer finally release the type lock only if
                    // it was actually acquired. Locking on the LicenseManager type serialises this
                    // context swap with other code that locks the same type.
                    Monitor.Enter(typeof(LicenseManager), ref lockTaken);
                    LicenseContext licenseContext = LicenseManager.CurrentContext;
                    try
                    {
                        // The temporary context is installed before the lock is taken, for the
                        // same reason. Any failure in validation is swallowed, so this branch
                        // never stops construction, and lob stays null.
                        LicenseManager.CurrentContext = new sbx220w.O();
                        LicenseManager.LockContext(licenseManagerLock);
                        LicenseManager.Validate(typeof(Crlmanager), this);
                    }
                    catch (System.Exception) { }
                    finally
                    {
                      // The context lock is released before the previous context is restored.
                      // LicenseManager refuses to change CurrentContext while it is locked, so
                      // reversing these two lines would make the restore throw.
                      LicenseManager.UnlockContext(licenseManagerLock);
                      LicenseManager.CurrentContext = licenseContext;
                    }
                }
                finally { if (lockTaken) Monitor.Exit(typeof(LicenseManager)); }
            }
            else
            {
                // LicenseManager.Validate throws LicenseException when no license can be granted,
                // so construction fails here. A granted license is kept in lob until MyDispose
                // disposes it.
                lob = LicenseManager.Validate(typeof(Crlmanager), this);
            }
        }

		/// <summary>
		///	Dispose
		/// </summary>
        private void MyDispose()
        {
            if (lob != null)
            {
                lob.Dispose();
                // lob is set to null so a repeated Dispose does not dispose the license twice.
                lob = null;
            }
            if (obj != null) obj.Dispose();
        }

        /// <summary>    Runtime license key (derived automatically from the development license).  </summary>
        /// 
        /// <value>    The runtime key.  </value>
		[DefaultValue(""), Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("CRLManager")]
		public string RuntimeLicense
		{
            get 
            {
                // A non-empty key that is already stored is returned without consulting f.S again.
                if (this.rtk != null && this.rtk.Length > 0) return this.rtk;
                try
                {
                    int __valResult = 0;
                    // Failures while deriving the key are ignored. The getter then returns ""
                    // rather than null.
                    this.rtk = sbx220w.f.S(266, typeof(Crlmanager), ref __valResult);
                }
                catch (System.Exception) { }

                // Only a non-empty key is passed to c.A.
                if (!String.IsNullOrEmpty(this.rtk))
                { 
                    sbx220w.c.A(this.rtk);
                }

                return (this.rtk == null) ? "" : this.rtk;
            }
            set
            {
                // "-" is a reset value: it drops the stored key and passes "" to c.A. A null or
                // empty value is ignored, so the current key is kept.
                if (value == "-") {
                    this.rtk = null;
                    sbx220w.c.A("");
                    return;
                }
                if (value != null && value.Length > 0)
                {
                    this.rtk = value;
                    sbx220w.c.A(this.rtk);
                }
            }
		}

		/// <summary>   Dispose pattern implementation.   </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // MyDispose runs inside try so that base.Dispose still runs if it throws.
                MyDispose();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>   Information about the component. Click to visit the product web page.   </summary>
        /// 
        /// <remarks>
        /// Information about the component. Click to visit the product web page.
        /// </remarks>
        [Editor(typeof(AboutCrlmanagerTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[ParenthesizePropertyName(true), Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("SecureBlackbox 2022 - www.vendor.example")]
		public string About 
		{ 
			get 	
			{ 
				return "SecureBlackbox 2022 [Build 8874]";   
			} 
			// The setter discards any value, so a serialized About value has no effect and the
			// getter always returns the fixed text.
			set {} 
		}

		// Events

        /// <summary>   Allows to work with underlying SBB component.   </summary>
        [Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept
        {
            add
            {
                // Add and remove avoid locking: the combined delegate is swapped in only if the
                // field still holds the value it was built from, and otherwise the loop retries
                // with the newer value. A concurrent subscriber is therefore never lost.
                OnSupercoreInterceptHandler current = this.onSupercoreIntercept;
                OnSupercoreInterceptHandler previous;
                do
                {
                    previous = current;
                    OnSupercoreInterceptHandler combined = (OnSupercoreInterceptHandler)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.onSupercoreIntercept, combined, previous);
                } while ((object)current != (object)previous);
            }
            remove
            {
                OnSupercoreInterceptHandler current = this.onSupercoreIntercept;
                OnSupercoreInterceptHandler previous;
                do
                {
                    previous = current;
                    OnSupercoreInterceptHandler combined = (OnSupercoreInterceptHandler)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.onSupercoreIntercept, combined, previous);
                } while ((object)current != (object)previous);
    		}
		}

        /// <summary>   Information about errors during CRL management.   </summary>
        [Description("Information about errors during CRL management.")]
		public event OnErrorHandler OnError
        {
            add
            {
                OnErrorHandler current = this.onError;
                OnErrorHandler previous;
                do
                {
                    previous = current;
                    OnErrorHandler combined = (OnErrorHandler)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.onError, combined, previous);
                } while ((object)current != (object)previous);
            }
            remove
            {
                OnErrorHandler current = this.onError;
                OnErrorHandler previous;
                do
                {
                    previous = current;
                    OnErrorHandler combined = (OnErrorHandler)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.onError, combined, previous);
                } while ((object)current != (object)previous);
    		}
		}

        /// <summary>   Handles remote or external signing initiated by the SignExternal method or other source.   </summary>
        [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign
        {
            add
            {
                OnExternalSignHandler current = this.onExternalSign;
                OnExternalSignHandler previous;
                do
                {
                    previous = current;
                    OnExternalSignHandler combined = (OnExternalSignHandler)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.onExternalSign, combined, previous);
                } while ((object)current != (object)previous);
            }
            remove
            {
                OnExternalSignHandler current = this.onExternalSign;
                OnExternalSignHandler previous;
                do
                {
                    previous = current;
                    OnExternalSignHandler combined = (OnExternalSignHandler)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.onExternalSign, combined, previous);
                } while ((object)current != (object)previous);
    		}
		}

        /// <summary>   This event notifies the application about an underlying control flow event.   </summary>
        [Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification
        {
            add
            {
                OnNotificationHandler current = this.onNotification;
                OnNotificationHandler previous;
                do
                {
                    previous = current;
                    OnNotificationHandler combined = (OnNotificationHandler)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.onNotification, combined, previous);
                } while ((object)current != (object)previous);
            }
            remove
            {
                OnNotificationHandler current = this.onNotification;
                OnNotificationHandler previous;
                do
                {
                    previous = current;
                    OnNotificationHandler combined = (OnNotificationHandler)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.onNotification, combined, previous);
                } while ((object)current != (object)previous);
    		}
		}


		/// <summary>
		/// Leaving this null makes every handler run on the thread that raises the event.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(null)]
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
		public Control InvokeThrough 
		{
			set {invoker = value;}
			get {return invoker;}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Description("Gets or sets an object that can be used to synchronize access to this component."),
		Browsable(false)]
		public object SyncRoot
		{
			// Both accessors are forwarded to obj, which makes it the authority for the
			// synchronisation object.
			get { return obj.O(); }
			set { obj.a(value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj)
        {
            object __sync;

            // With no handler attached, the method returns before building event args, so nothing
            // is queued and no error can come from raising it.
            if (onSupercoreIntercept == null) return;

            CrlmanagerSupercoreInterceptEventArgs __ea = new CrlmanagerSupercoreInterceptEventArgs();
            // The args take their Charset from obj each time the event is raised.
            __ea.Charset = ((sbx220w.zp)(obj)).IP();
            __ea._opId = opId;
            __ea._id = id;
            __ea._obj = sbbObj;

            try
            {
                // With InvokeThrough set and the caller off the control's thread, the handler is
                // queued on the control's thread while this thread holds syncObj and waits for it
                // to finish. Because of that wait, the handler is done before this method returns,
                // as it is when called directly.
                if (invoker != null && invoker.InvokeRequired)
                    lock (__sync = syncObj)
                    {
                        IAsyncResult __result = invoker.BeginInvoke(onSupercoreIntercept, new object[] {this, __ea});
                        while (!__result.IsCompleted)
                        {
                            // Allow for querying properties from within the callback
                            sbx220w.zz.H(syncObj, 10);
                        }
                        invoker.EndInvoke(__result);
                    }
                else onSupercoreIntercept(this, __ea);
            }
            catch (System.Exception __ex)
            {
                // A handler exception is wrapped with error code -1 and is not rethrown to the
                // caller. OnError is raised directly on this thread, not through InvokeThrough,
                // and the error is then passed to obj.f.
                sbx220w.zi __err = new sbx220w.zi(__ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + __ex.Message);
                if (onError != null)
                {
                    CrlmanagerErrorEventArgs __eea = new CrlmanagerErrorEventArgs();
                    __eea._ErrorCode = __err.p();
                    __eea._Description = __err.W();
                    onError(this, __eea);
                }
                obj.f(__err);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description)
        {
            object __sync;

            if (onError == null) return;

            CrlmanagerErrorEventArgs __ea = new CrlmanagerErrorEventArgs();
            __ea.Charset = ((sbx220w.zp)(obj)).IP();
            __ea._ErrorCode = errorCode;
            __ea._Description = description;

            try
            {
                if (invoker != null && invoker.InvokeRequired)
                    lock (__sync = syncObj)
                    {
                        IAsyncResult __result = invoker.BeginInvoke(onError, new object[] {this, __ea});
                        while (!__result.IsCompleted)
                        {
                            // Allow for querying properties from within the callback
                            sbx220w.zz.H(syncObj, 10);
                        }
                        invoker.EndInvoke(__result);
                    }
                else onError(this, __ea);
            }
            catch (System.Exception __ex)
            {
                // An exception from an OnError handler is not reported through OnError again, so a
                // failing error handler cannot trigger itself in a loop. It only reaches obj.f.
                sbx220w.zi __err = new sbx220w.zi(__ex, -1, "An unhandled error occurred in the Error event handler: " + __ex.Message);
                obj.f(__err);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
        {
            object __sync;

            if (onExternalSign == null) return;

            CrlmanagerExternalSignEventArgs __ea = new CrlmanagerExternalSignEventArgs();
            __ea.Charset = ((sbx220w.zp)(obj)).IP();
            __ea._OperationId = operationId;
            __ea._HashAlgorithm = hashAlgorithm;
            __ea._Pars = pars;
            __ea._Data = data;
            // signedData must be non-null with at least one element, because element 0 is read
            // here. The array serves as a one-slot in/out value that the handler can replace
            // through the event args.
            __ea._SignedData = signedData[0];

            try
            {
                if (invoker != null && invoker.InvokeRequired)
                    lock (__sync = syncObj)
                    {
                        IAsyncResult __result = invoker.BeginInvoke(onExternalSign, new object[] {this, __ea});
                        while (!__result.IsCompleted)
                        {
                            // Allow for querying properties from within the callback
                            sbx220w.zz.H(syncObj, 10);
                        }
                        invoker.EndInvoke(__result);
                    }
                else onExternalSign(this, __ea);
            }
            catch (System.Exception __ex)
            {
                sbx220w.zi __err = new sbx220w.zi(__ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + __ex.Message);
                if (onError != null)
                {
                    CrlmanagerErrorEventArgs __eea = new CrlmanagerErrorEventArgs();
                    __eea._ErrorCode = __err.p();
                    __eea._Description = __err.W();
                    onError(this, __eea);
                }
                obj.f(__err);
            }
            // signedData[0] is written back even when the handler threw, so the caller gets
            // whatever the handler had set before the failure. With no handler attached, the early
            // return leaves signedData untouched.
            signedData[0] = __ea._SignedData;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam)
        {
            object __sync;

            if (onNotification == null) return;

            CrlmanagerNotificationEventArgs __ea = new CrlmanagerNotificationEventArgs();
            __ea.Charset = ((sbx220w.zp)(obj)).IP();
            __ea._EventID = eventID;
            __ea._EventParam = eventParam;

            try
            {
                if (invoker != null && invoker.InvokeRequired)
                    lock (__sync = syncObj)
                    {
                        IAsyncResult __result = invoker.BeginInvoke(onNotification, new object[] {this, __ea});
                        while (!__result.IsCompleted)
                        {
                            // Allow for querying properties from within the callback
                            sbx220w.zz.H(syncObj, 10);
                        }
                        invoker.EndInvoke(__result);
                    }
                else onNotification(this, __ea);
            }
            catch (System.Exception __ex)
            {
                sbx220w.zi __err = new sbx220w.zi(__ex, -1, "An unhandled error occurred in the Notification event handler: " + __ex.Message);
                if (onError != null)
                {
                    CrlmanagerErrorEventArgs __eea = new CrlmanagerErrorEventArgs();
                    __eea._ErrorCode = __err.p();
                    __eea._Description = __err.W();
                    onError(this, __eea);
                }
                obj.f(__err);
            }
        }

        /// <summary>   The CA certificate that issues this CRL.   </summary>
		[Category("CRLManager")]
		[Description("The CA certificate that issues this CRL.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public nsoftware.SecureBlackbox.Certificate CACertificate
		{
			get 
			{
				try
				{			
					sbx220w.Qnc __result = obj.Ih();

                    // Each read creates a new wrapper, so two reads return different instances
                    // over the same underlying certificate. A null from obj is passed through as
                    // null.
                    return (__result == null) ? null : new nsoftware.SecureBlackbox.Certificate(__result);
                }
                catch (sbx220w.zi __ex)
                {
					throw new SecureBlackboxCrlmanagerException(__ex);
				}
			}
			set
			{
				try
				{
					// Assigning null clears the CA certificate. Otherwise the unwrapped inner
					// object is what obj receives.
					obj.V((value == null)? null : value.Unwrap());
                }
                catch (sbx220w.zi __ex)
                {
                    throw new SecureBlackboxCrlmanagerException(__ex);
                }
			}
		}
		
		/// <summary>
		/// The designer writes CACertificate only when it is set. EntryInfo and ExternalCrypto are
		/// never serialised.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCACertificate()
		  { return !(CACertificate == null); }


        /// <summary>   Provides access to general properties of the CRL.   </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("CRLManager")]
		[Description("Provides access to general properties of the CRL.")]
		[Browsable(false)]
		public nsoftware.SecureBlackbox.CRL CRL
		{
			get 
			{
				try
				{			
					sbx220w.QnJ __result = obj.Is();

                    return (__result == null) ? null : new nsoftware.SecureBlackbox.CRL(__result);
                }
                catch (sbx220w.zi __ex)
                {
					throw new SecureBlackboxCrlmanagerException(__ex);
				}
			}
			set
			{
				try
				{
					obj.R((value == null)? null : value.Unwrap());
                }
                catch (sbx220w.zi __ex)
                {
                    throw new SecureBlackboxCrlmanagerException(__ex);
                }
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCRL()
		  { return !(this.CRL == null); }


        /// <summary>   Revocation details of the selected certificate status entry.   </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[ReadOnly(true)]
		[Category("CRLManager")]
		[Description("Revocation details of the selected certificate status entry.")]
		public nsoftware.SecureBlackbox.CRLEntryInfo EntryInfo
		{
			get 
			{
				try
				{			
					sbx220w.bp __result = obj.Ie();

                    return (__result == null) ? null : new nsoftware.SecureBlackbox.CRLEntryInfo(__result);
                }
                catch (sbx220w.zi __ex)
                {
					throw new SecureBlackboxCrlmanagerException(__ex);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeEntryInfo()
		  { return false; }

        		[Category("CRLManager"), Browsable(true), Description("Provides access to external signing and DC parameters."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content), ReadOnly(true)]
		public nsoftware.SecureBlackbox.ExternalCrypto ExternalCrypto
		{
			get 
			{
				try
				{			
					sbx220w.QOQ __result = obj.IP();

                    return (__result == null) ? null : new nsoftware.SecureBlackbox.ExternalCrypto(__result);
                }
                catch (sbx220w.zi __ex)
                {
					throw new SecureBlackboxCrlmanagerException(__ex);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto()
		  { return false; }


        /// <summary>   The number of items in the CRL.   </summary>
        [Category("CRLManager")]
		[Browsable(true), ReadOnly(true), DefaultValue(0), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The number of items in the CRL.")]
		public int EntryCount
        {
			get 
			{
				try
				{			
					// Valid entry indices run from 0 to EntryCount - 1. For example, an EntryCount
					// of 3 allows the indices 0, 1 and 2.
					return obj.Iw();
                }
                catch (sbx220w.zi __ex)
                {
					throw new SecureBlackboxCrlmanagerException(__ex);
				}
			}
		}
        		/// <summary>   Reserved.   </summary>
        [DefaultValue(false), Browsable(true)]
		[Category("CRLManager")]
		[Description("Reserved.")]
		public bool FIPSMode
		{
			get 
			{
				try
				{			
					return obj.d();
                }
                catch (sbx220w.zi __ex)
                {
					throw new SecureBlackboxCrlmanagerException(__ex);
				}
			}
			set 
			{
				try
				{
					obj.d(value);
                }
                catch (sbx220w.zi __ex)
                {
                    throw new SecureBlackboxCrlmanagerException(__ex);
                }
			}
		}		
		/// <summary>   Add an entry to the CRL.   </summary>
        /// 
        /// <remarks>   This method adds a new entry to the CRL. Entry data, such as serial number, revocation date, and revocation reason are passed in as parameters.  </remarks>
		public int Add(byte[] serialNumber, string revocationDate, int revocationReason)
        {
            if (!rtk_pass)
            {
                sbx220w.f.L(266, typeof(Crlmanager), rtk);
                rtk_pass = true;
            }
            try
            {
                return obj.H(serialNumber, revocationDate, revocationReason);
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxCrlmanagerException(__ex);
            }
        }

        /// <summary>   Clears all CRL entries.   </summary>
        /// 
        /// <remarks>   This method clears all entries in the CRL, without destroying it entirely. You can then save the empty CRL and later reuse it again with other data.  </remarks>
		public void Clear()
        {
            if (!rtk_pass)
            {
                sbx220w.f.L(266, typeof(Crlmanager), rtk);
                rtk_pass = true;
            }
            try
            {
                obj.IG();
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxCrlmanagerException(__ex);
            }
        }

        /// <summary>   This method is used as a shortcut to set and retrieve component's properties.   </summary>
        /// <param name="configurationString">   A string that specifies the property name and value for the operation. Format: PropertyName=PropertyValue   </param>
        /// <returns>   The property setting or data.   </returns>
        /// 
        /// <remarks>This method is used to set and get properties at runtime. The configurationString accepts a string which indicates the property name and associated value. Each property is represented by a unique numeric value. In order to set a property value, use the PropertyName=PropertyValue format. If PropertyName is read-only, calling Config will return the property value. If PropertyName is write-only, calling Config will have no effect.</remarks>
		public string Config(string configurationString)
        {
            if (!rtk_pass)
            {
                sbx220w.f.L(266, typeof(Crlmanager), rtk);
                rtk_pass = true;
            }
			// "NodeID" is handled here and never reaches obj. The match is exact and
			// case-sensitive, so other spellings go to obj.
			if (configurationString == "NodeID")
			{
				return sbx220w.r.A();
			}
			try
			{
				// Only zi is converted to the component's exception type. Any other exception type
				// reaches the caller unchanged, in this and every other wrapper below.
				return ((sbx220w.zp)(obj)).S(configurationString);
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxCrlmanagerException(__ex);
            }
        }
		/// <summary>   This method is used to execute custom actions on the component.   </summary>
        /// <param name="actionID">   The ID of the action that is being performed.   </param>
        /// <param name="actionParams">   A string of semicolon-separated key-value pairs that specify the parameters of the action being performed. For example: "operation=test; param1=true".   </param>
        /// <returns>   A string of semicolon-separated key-value pairs containing the result of the action.   </returns>
		public string DoAction(string actionID, string actionParams)
        {
            if (!rtk_pass)
            {
                sbx220w.f.L(266, typeof(Crlmanager), rtk);
                rtk_pass = true;
            }
            try
            {
                return obj.kA(actionID, actionParams);
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxCrlmanagerException(__ex);
            }
        }

        /// <summary>   Downloads the CRL from the specified HTTP URL.   </summary>
        /// 
        /// <remarks>   This method downloads CRL data from the specified URL. Please pay attention that despite its name, this method does not actually save the downloaded CRL anywhere. It just moves it into the component's internal memory so that you can work with it afterwards.  </remarks>
		public void Download(string URL)
        {
            if (!rtk_pass)
            {
                sbx220w.f.L(266, typeof(Crlmanager), rtk);
                rtk_pass = true;
            }
            try
            {
                obj.Y(URL);
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxCrlmanagerException(__ex);
            }
        }

        /// <summary>   Finds the index of an entry in the CRL by the specified serial number.   </summary>
        /// 
        /// <remarks>   This method locates the entry with a certain serial number in the loaded CRL. If the entry cannot be found, this method returns -1.  </remarks>
		public int GetCertEntryIndex(byte[] serialNumber)
        {
            if (!rtk_pass)
            {
                sbx220w.f.L(266, typeof(Crlmanager), rtk);
                rtk_pass = true;
            }
            try
            {
                return obj.K(serialNumber);
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxCrlmanagerException(__ex);
            }
        }

        /// <summary>   Gets the CRL extension value by its object identifier (OID).   </summary>
        /// <param name="OID">   Extension OID.   </param>
        /// 
        /// <remarks>   OID specifies the object identifier of the extension of interest. OIDs are long strings of numbers, e.g. "1.2.840.113549.1.1.5".  </remarks>
		public byte[] GetExtensionData(string OID)
        {
            if (!rtk_pass)
            {
                sbx220w.f.L(266, typeof(Crlmanager), rtk);
                rtk_pass = true;
            }
            try
            {
                return obj.O(OID);
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxCrlmanagerException(__ex);
            }
        }

        /// <summary>   Checks the extension state.   </summary>
        /// <param name="OID">   Extension OID.   </param>
        /// 
        /// <remarks>   OID specifies the object identifier of the extension of interest. OIDs are long strings of numbers, e.g. "1.2.840.113549.1.1.5". This method checks the current state of a specified extension. This method returns either -1 (if the extension is not set), or 0 (if the extension is not critical), or 1 (if the extension is critical).  </remarks>
		public int GetExtensionState(string OID)
        {
            if (!rtk_pass)
            {
                sbx220w.f.L(266, typeof(Crlmanager), rtk);
                rtk_pass = true;
            }
            try
            {
                return obj.f(OID);
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxCrlmanagerException(__ex);
            }
        }

        /// <summary>   Returns a list of extensions in the CRL.   </summary>
        /// 
        /// <remarks>   This method returns a list of all extensions in the CRL. List items are separated with the CrLf characters. For each item, the OID of the extension, its criticality flag, and its data length are returned.   You can then use the GetExtensionData method to read the value of any extension in the given CRL.  </remarks>
		public string ListExtensions()
        {
            if (!rtk_pass)
            {
                sbx220w.f.L(266, typeof(Crlmanager), rtk);
                rtk_pass = true;
            }
            try
            {
                return obj.Io();
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxCrlmanagerException(__ex);
            }
        }

        /// <summary>   Loads the CRL from a byte vector.   </summary>
        /// <param name="bytes">   The CRL data.   </param>
        /// 
        /// <remarks>   This method loads the CRL from a byte vector.  </remarks>
		public void Load(byte[] bytes)
        {
            if (!rtk_pass)
            {
                sbx220w.f.L(266, typeof(Crlmanager), rtk);
                rtk_pass = true;
            }
            try
            {
                obj.l(bytes);
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxCrlmanagerException(__ex);
            }
        }

        /// <summary>   Loads the CRL from the specified file.   </summary>
        /// <param name="path">   The path to the file containing the CRL data.   </param>
        /// 
        /// <remarks>   This method loads the CRL from the specified file.  </remarks>
		public void LoadFromFile(string path)
        {
            if (!rtk_pass)
            {
                sbx220w.f.L(266, typeof(Crlmanager), rtk);
                rtk_pass = true;
            }
            try
            {
                obj.g(path);
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxCrlmanagerException(__ex);
            }
        }

        /// <summary>   Loads the CRL from a stream.   </summary>
        /// <param name="stream">   Input stream.   </param>
        /// 
        /// <remarks>   This method loads the CRL from an IO stream (e.g., a FileStream object) that was opened by the application.  </remarks>
		public void LoadFromStream(System.IO.Stream stream)
        {
            if (!rtk_pass)
            {
                sbx220w.f.L(266, typeof(Crlmanager), rtk);
                rtk_pass = true;
            }
            try
            {
                obj.H(stream);
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxCrlmanagerException(__ex);
            }
        }

        /// <summary>   Removes an entry from the CRL.   </summary>
        /// <param name="index">   The zero-based index of the entry to remove.   </param>
        /// 
        /// <remarks>   This method removes an entry from the CRL by its zero-based index. Use the EntryCount property to find out the number of entries in the CRL.  </remarks>
		public void Remove(int index)
        {
            if (!rtk_pass)
            {
                sbx220w.f.L(266, typeof(Crlmanager), rtk);
                rtk_pass = true;
            }
            try
            {
                obj.J(index);
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxCrlmanagerException(__ex);
            }
        }

        /// <summary>   Saves the CRL to a byte vector.   </summary>
        /// <returns>   The CRL data.   </returns>
        /// 
        /// <remarks>   This method saves the CRL to a byte vector.  </remarks>
		public byte[] Save()
        {
            if (!rtk_pass)
            {
                sbx220w.f.L(266, typeof(Crlmanager), rtk);
                rtk_pass = true;
            }
            try
            {
                return obj.IA();
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxCrlmanagerException(__ex);
            }
        }

        /// <summary>   Saves the CRL to the specified file.   </summary>
        /// <param name="path">   The path to the file.   </param>
        /// 
        /// <remarks>   This method saves the CRL to the specified file.  </remarks>
		public void SaveToFile(string path)
        {
            if (!rtk_pass)
            {
                sbx220w.f.L(266, typeof(Crlmanager), rtk);
                rtk_pass = true;
            }
            try
            {
                obj.p(path);
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxCrlmanagerException(__ex);
            }
        }

        /// <summary>   Saves the CRL to a stream.   </summary>
        /// <param name="stream">   Output stream.   </param>
        /// 
        /// <remarks>   This method saves the CRL to an IO stream (e.g., a FileStream object). You are responsible for opening and closing the stream.  </remarks>
		public void SaveToStream(System.IO.Stream stream)
        {
            if (!rtk_pass)
            {
                sbx220w.f.L(266, typeof(Crlmanager), rtk);
                rtk_pass = true;
            }
            try
            {
                obj.E(stream);
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxCrlmanagerException(__ex);
            }
        }

        /// <summary>   Selects an entry in CRL.   </summary>
        /// <param name="index">   Running index of an entry.   </param>
        /// 
        /// <remarks>   This method selects an entry in the CRL and prepares it for further manipulation. The index must lie in the range 0 to (the number of entries minus 1).  </remarks>
		public void SelectEntry(int index)
        {
            if (!rtk_pass)
            {
                sbx220w.f.L(266, typeof(Crlmanager), rtk);
                rtk_pass = true;
            }
            try
            {
                obj.S(index);
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxCrlmanagerException(__ex);
            }
        }

        /// <summary>   Sets the CRL extension value by its object identifier (OID).   </summary>
        /// <param name="OID">   Extension OID.   </param>
        /// <param name="value">   Extension value.   </param>
        /// 
        /// <remarks>   This method sets the extension value for the specified extension. Extension is identified by the OID, which is a long string of numbers (OIDs) separated with dots.  </remarks>
		public void SetExtensionData(string OID, byte[] value)
        {
            if (!rtk_pass)
            {
                sbx220w.f.L(266, typeof(Crlmanager), rtk);
                rtk_pass = true;
            }
            try
            {
                obj.O(OID, value);
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxCrlmanagerException(__ex);
            }
        }

        /// <summary>   Sets the criticality flag for a CRL extension.   </summary>
        /// <param name="OID">   Extension OID.   </param>
        /// <param name="state">   Extension state.   </param>
        /// 
        /// <remarks>   This method sets the criticality flag for a CRL extension, identifying whether the extension is considered critical by a CRL consumer. If the extension is marked critical, and the software does not understand the semantics of the given extension, the CRL will be considered invalid.  </remarks>
		public void SetExtensionState(string OID, int state)
        {
            if (!rtk_pass)
            {
                sbx220w.f.L(266, typeof(Crlmanager), rtk);
                rtk_pass = true;
            }
            try
            {
                obj.H(OID, state);
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxCrlmanagerException(__ex);
            }
        }

        /// <summary>   Validates the CRL.   </summary>
		public int Validate()
        {
            if (!rtk_pass)
            {
                sbx220w.f.L(266, typeof(Crlmanager), rtk);
                rtk_pass = true;
            }
            try
            {
                return obj.Im();
            }
            catch (sbx220w.zi __ex)
            {
                throw new SecureBlackboxCrlmanagerException(__ex);
            }
        }

        #region HttpContext Base
        private static Object  GetHttpContextBase()
        {
            return null;
        }
        #endregion

        #region HttpContext
        private static Object  GetHttpContext()
        {
            try
            {
                // A stored httpCtx takes priority. Any exception here is reported as null, which
                // sends the constructor to its final licensing branch.
                return httpCtx ?? GetHttpContextBase();
            }
            catch
            {
                return null;
            }
        }
        #endregion
    }

    /// <summary>  Used internally </summary>
    [ComVisible(false)]
	public class AboutCrlmanagerTypeEditor : sbx220w.n
	{
		public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
        {
            // The editor passes the same 266 identifier that the licensing calls in Crlmanager
            // use.
            return X(266, context, provider, value);
		}
	}

}
