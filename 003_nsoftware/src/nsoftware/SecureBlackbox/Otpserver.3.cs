/*
 * Wraps a Qvp instance, created in the constructor and held in obj, as a designer-friendly
 * component whose public methods take password inputs (a key secret with counter or time interval,
 * or a user name) and return bool results from that instance. Construction settles licensing
 * first, and every public method repeats the f.L call once if rtk_pass is still false at that
 * point. Failures of type zi coming back from obj are rethrown as SecureBlackbox exception types.
 * Calls back into the component arrive through the Fire methods, which raise the events, marshal
 * them through InvokeThrough when that control requires it, and hand handler failures to OnError
 * and then to obj.f.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using sbx220w;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// The OTPServer class allows to check HOTP and TOTP passwords.
    /// </summary>
	[DefaultEvent("OnNotification")]
	[LicenseProvider(typeof(OtpserverExtraValues))]
	public class Otpserver : Component, IDisposable, QvH, za {

        #region Standard Interface

        /// <summary>
        /// Every property and method forwards to this instance; it stays null if its construction
        /// throws zi, which MyDispose allows for.
        /// </summary>
        private Qvp obj;
        /// <summary>
        /// Shared with obj at construction and used as the lock by each Fire method; setting
        /// SyncRoot does not replace this field.
        /// </summary>
        private object syncObj;

        /// <summary>
        /// Passed to LockContext and UnlockContext so the temporary license context is locked and
        /// released with the same key.
        /// </summary>
        static private readonly object licenseManagerLock = new object();
        static private object httpCtx = null;
        static private object GetHttpContextBase() {
            return null;
        }
        /// <summary>
        /// Returns httpCtx when set, otherwise the result of GetHttpContextBase; any exception from
        /// either path yields null.
        /// </summary>
        static private object GetHttpContext()
        {
            try
            {
                return httpCtx ?? GetHttpContextBase();
            }
            catch
            {
                return null;
            }
        }
        public Otpserver() : this(null, (string) null)
        {
        }
        public Otpserver(string rtk) : this(null, (string) rtk)
        {
        }
        public Otpserver(IContainer container) : this(container, (string) null)
        {
        }
        /// <summary>
        /// Set once a license path has been taken; the public methods test it to call f.L at most
        /// once more.
        /// </summary>
        bool rtk_pass = false;
        /// <summary>
        /// Licensing takes the first matching branch: Qyy.H() true, then a non-null rtk, then a
        /// non-null HTTP context at runtime, and otherwise a plain LicenseManager.Validate whose
        /// returned License is kept in lob.
        /// </summary>
        public Otpserver(IContainer container, string rtk)
        {

            // Adding to the container lets the container dispose this component along with its
            // other members.
            if (container != null)
                container.Add(this);

            c.L();
            try
            {
                syncObj = new object();
                obj = new Qvp(this, syncObj);

                // Sets FIPSMode off on the new instance, the same value the property reports as
                // its default.
                obj.d(false);

            }
            catch (zi)
            {
            }


            if (Qyy.H())
            {
                rtk_pass = true;
            }
            else if (rtk != null)
            {
                // The supplied key is stored first so RuntimeLicense returns it without calling
                // f.S.
                this.rtk = rtk;
                f.L(202, typeof(Otpserver), rtk);
                rtk_pass = true;

                c.A(rtk);
            }
            else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
            {
               // Holding this lock keeps two threads from interleaving the swap and restore of the
               // process-wide CurrentContext.
               lock (typeof(LicenseManager))
                {
                    LicenseContext cxt = LicenseManager.CurrentContext;
                    try
                    {
                        LicenseManager.CurrentContext = new O();
                        LicenseManager.LockContext(licenseManagerLock);
                        // Any exception from validation here is swallowed, so the constructor
                        // finishes and lob stays null on this path.
                        LicenseManager.Validate(typeof(Otpserver), this);
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                          // Runs even when validation throws, so the context is unlocked and the
                          // previous one restored before the lock is released.
                          LicenseManager.UnlockContext(licenseManagerLock);
                          LicenseManager.CurrentContext = cxt;
                    }
                }
            }else
                lob = LicenseManager.Validate(typeof(Otpserver), this);

        }
        void MyDispose()
        {
            // lob is nulled after disposal so a second call does not dispose it again; obj is not
            // nulled, so a second call reaches obj.Dispose again.
            if (lob != null)
            {
                lob.Dispose();
                lob = null;
            }
            if (obj != null)
                obj.Dispose();
        }
        [Browsable(false)]
		[DefaultValue("")]
		[Category("OTPServer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			// A non-empty stored key is returned at once; otherwise f.S is tried, its exceptions
			// are ignored, and a null result is reported as an empty string.
			get {
				if (rtk != null && rtk.Length > 0)
					return rtk;

				try
				{
				 int ik = 0;
                  rtk = f.S(202, typeof(Otpserver),ref ik);
				}catch(Exception){}


                if (!string.IsNullOrEmpty(rtk))
                {
                    c.A(rtk);
                }

                return rtk != null ? rtk : "";
			}
			set {
				// "-" clears the stored key and passes an empty string to c.A; null or empty
				// values leave the key unchanged.
				if (value == "-")
				{
				    rtk = null;
			      	c.A("");
				}
				else if (value != null && value.Length > 0)
				{
					rtk = value;
					c.A(rtk);
				}
			}
		}

		string rtk;
		private License lob;

		#endregion

		#region Destructor

		/// <summary>
		/// The finally block makes sure base.Dispose runs even if MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
                MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		#endregion

        #region Properties

		[Description("Information about the component. Click to visit the product web page.")]
		[Editor(typeof(AboutOtpserverTypeEditor), typeof(UITypeEditor))]
		[ParenthesizePropertyName(true)]
        [DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
		public string About {
			// The setter discards any value, so the getter always returns this fixed text.
			get { return "SecureBlackbox 2022 [Build 8874]"; }
			set { }
		}

        #endregion

		#region Events

        public delegate void OnErrorHandler(object sender, OtpserverErrorEventArgs e);

        [Description("Information about errors during one-time password (OTP) processing.")]
        public event OnErrorHandler OnError;
        public delegate void OnNotificationHandler(object sender, OtpserverNotificationEventArgs e);

        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;
        public delegate void OnSupercoreInterceptHandler(object sender, OtpserverSupercoreInterceptEventArgs e);

        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		#endregion

        #region Runtime Properties

        /// <summary>
        /// If set to a valid Control, all event calls are synchronized through it.
        /// </summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public System.Windows.Forms.Control InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}
        /// <summary>
        /// Consulted by each Fire method; when null or when InvokeRequired is false, handlers run
        /// on the calling thread.
        /// </summary>
        System.Windows.Forms.Control invoker;

        /// <summary>
        /// Gets or sets an object that can be used to synchronize access to this component.
        /// </summary>
		[Browsable(false)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
            get { return ((Qvp) obj).O(); }
            set {  ((Qvp)obj).a(value); }
		}

		#endregion

        #region Event Wrappers
        /// <summary>
        /// Arguments are built only when a handler is attached, so with no subscriber the call does
        /// nothing.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj)
        {
            object __syncObj = null;

            if (OnSupercoreIntercept != null)
            {
                OtpserverSupercoreInterceptEventArgs args = new OtpserverSupercoreInterceptEventArgs();

                args.Charset = ((Qvp) obj).IP();

                args._opId = opId;

                args._id = id;

                args._obj = sbbObj;

                try {
                    // When marshalling is needed, the call is queued with BeginInvoke and the loop
                    // keeps calling zz.H with syncObj and 10 until IsCompleted is true, then
                    // EndInvoke completes it.
                    if (invoker != null && invoker.InvokeRequired)
                    {
                        lock ((__syncObj = syncObj))
                        {
                            IAsyncResult iar = invoker.BeginInvoke(OnSupercoreIntercept, new object[] { this, args });
                            while (!iar.IsCompleted) {
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(iar);
                        }
                    }
                    else
                    {
                        OnSupercoreIntercept(this, args);
                    }

                }
                catch (Exception ex)
                {
                    // The handler's exception is wrapped with code -1; OnError is raised directly,
                    // without the invoker, and obj.f receives the wrapped exception whether or not
                    // OnError has a handler.
                    zi ex1 = new zi(ex, -1,
                    "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        OtpserverErrorEventArgs args1 = new OtpserverErrorEventArgs();
                        args1._ErrorCode = ex1.p();
                        args1._Description = ex1.W();
                        OnError(this, args1);
                    }
                    ((Qvp)obj).f(ex1);
                }
            }
        }
        /// <summary>
        /// Unlike the other Fire methods, a failing handler here is not reported back to OnError,
        /// which would call the same failing handler again; the wrapped exception goes only to
        /// obj.f.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
        {
            object __syncObj = null;

            if (OnError != null)
            {
                OtpserverErrorEventArgs args = new OtpserverErrorEventArgs();

                args.Charset = ((Qvp) obj).IP();

                args._ErrorCode = errorCode;

                args._Description = description;

                try {
                    if (invoker != null && invoker.InvokeRequired)
                    {
                        lock ((__syncObj = syncObj))
                        {
                            IAsyncResult iar = invoker.BeginInvoke(OnError, new object[] { this, args });
                            while (!iar.IsCompleted) {
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(iar);
                        }
                    }
                    else
                    {
                        OnError(this, args);
                    }

                }
                catch (Exception ex)
                {
                    zi ex1 = new zi(ex, -1,
                    "An unhandled error occurred in the Error event handler: " + ex.Message);
                    ((Qvp)obj).f(ex1);
                }
            }
        }
        /// <summary>
        /// Same pattern as FireSupercoreIntercept: marshal when needed, then on failure raise
        /// OnError with the wrapped code and description and pass the exception to obj.f.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam)
        {
            object __syncObj = null;

            if (OnNotification != null)
            {
                OtpserverNotificationEventArgs args = new OtpserverNotificationEventArgs();

                args.Charset = ((Qvp) obj).IP();

                args._EventID = eventID;

                args._EventParam = eventParam;

                try {
                    if (invoker != null && invoker.InvokeRequired)
                    {
                        lock ((__syncObj = syncObj))
                        {
                            IAsyncResult iar = invoker.BeginInvoke(OnNotification, new object[] { this, args });
                            while (!iar.IsCompleted) {
                                zz.H(syncObj, 10);
                            }
                            invoker.EndInvoke(iar);
                        }
                    }
                    else
                    {
                        OnNotification(this, args);
                    }

                }
                catch (Exception ex)
                {
                    zi ex1 = new zi(ex, -1,
                    "An unhandled error occurred in the Notification event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        OtpserverErrorEventArgs args1 = new OtpserverErrorEventArgs();
                        args1._ErrorCode = ex1.p();
                        args1._Description = ex1.W();
                        OnError(this, args1);
                    }
                    ((Qvp)obj).f(ex1);
                }
            }
        }
        #endregion

        #region Properties
		[Category("OTPServer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
		[Description("A database of users containing all the per-user password settings.")]
		public UserAccountList Users
		{
			get
			{
				try
				{
				    // A null result from obj yields null; otherwise a new UserAccountList wrapper
				    // is created on each get, passing false and 0 to its constructor.
				    QJs retVal_ = ((Qvp)obj).l();
				    return retVal_ != null ? new UserAccountList(retVal_, false, 0) : null;
				}
				catch (zi ex)
				{
					// Users failures surface as SecureBlackboxException, while the other members
					// use SecureBlackboxOtpserverException.
					throw new SecureBlackboxException((zi)ex);
				}
			}
			set
			{
				try
				{
					((Qvp) obj).S(value != null ? (QJs) value.GetUnderlyingObject() : null);
				}
				catch (zi ex)
				{
					throw new SecureBlackboxException((zi)ex);
				}
			}
		}

		[Browsable(true)]
		[Category("OTPServer")]
		[DefaultValue(false)]
		[Description("Reserved.")]
		public bool FIPSMode
		{
			get
			{
				try
				{
					return ((Qvp) obj)
						.d();
				}
				catch (zi ex)
				{
					throw new SecureBlackboxOtpserverException((zi) ex);
				}
			}
			set
			{
				try
				{
					((Qvp) obj)
						.d(value);
				}
				catch (zi ex)
				{
					throw new SecureBlackboxOtpserverException((zi) ex);
				}
			}
		}

		#endregion

        #region Methods
		/// <summary>
		/// "NodeID" is answered by r.A() without reaching obj; any other string goes to S on obj
		/// cast to zp.
		/// </summary>
		public string Config(string configurationString)
		{
          // Runs f.L once when the constructor took no license path; later calls skip it because
          // rtk_pass is then true.
          if (!rtk_pass)
				{
                    f.L(202, typeof(Otpserver), rtk);
                    rtk_pass = true;
                }
			if (configurationString == "NodeID")
			{
					return r.A();
			}
			else
			{
				try
				{
					return ((zp) obj)
						.S(configurationString);
				}
				catch (zi ex)
				{
					throw new SecureBlackboxOtpserverException((zi) ex);
				}
			}
		}

		public string DoAction(string actionID, string actionParams)
		{
          if (!rtk_pass)
				{
                    f.L(202, typeof(Otpserver), rtk);
                    rtk_pass = true;
                }
			try
			{
				// Both strings are passed to obj unchanged and its string result is returned as
				// is.
				return ((Qvp) obj).kA(actionID, actionParams);
			}
			catch (zi ex)
			{
				throw new SecureBlackboxOtpserverException((zi) ex);
			}
		}
		/// <summary>
		/// Forwards to the four-argument V overload; the caller supplies the counter value to check
		/// against.
		/// </summary>
		public bool IsHOTPPasswordValid(byte[] keySecret, int passwordLength, int counter, string password)
		{
          if (!rtk_pass)
				{
                    f.L(202, typeof(Otpserver), rtk);
                    rtk_pass = true;
                }
			try
			{
				return ((Qvp) obj).V(keySecret, passwordLength, counter, password);
			}
			catch (zi ex)
			{
				throw new SecureBlackboxOtpserverException((zi) ex);
			}
		}
		public bool IsPasswordValid(string username, string password)
		{
          if (!rtk_pass)
				{
                    f.L(202, typeof(Otpserver), rtk);
                    rtk_pass = true;
                }
			try
			{
				// Uses the per-user settings held by obj, as exposed through Users, rather than
				// explicit key parameters.
				return ((Qvp) obj).H(username, password);
			}
			catch (zi ex)
			{
				throw new SecureBlackboxOtpserverException((zi) ex);
			}
		}
		/// <summary>
		/// Forwards to the five-argument V overload, which takes the time interval and hash
		/// algorithm name in place of a counter.
		/// </summary>
		public bool IsTOTPPasswordValid(byte[] keySecret, int passwordLength, int timeInterval, string hashAlgorithm, string password)
		{
          if (!rtk_pass)
				{
                    f.L(202, typeof(Otpserver), rtk);
                    rtk_pass = true;
                }
			try
			{
				return ((Qvp) obj).V(keySecret, passwordLength, timeInterval, hashAlgorithm, password);
			}
			catch (zi ex)
			{
				throw new SecureBlackboxOtpserverException((zi) ex);
			}
		}

		#endregion

	}
}
