using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
/// <summary>
///    The exception thrown when an error occurs using the SecureBlackbox Psuedo-Random Number Generator control.
/// </summary>
    [System.Serializable]	// Allow this class to be serialized according to system rules (if need be).
    public class SecureBlackboxRndException : SecureBlackboxException {

        /// <summary>
        ///    Creates an instance of the SecureBlackboxRndException class.
        /// </summary>
        public SecureBlackboxRndException() : base() {
        }

        /// <summary>
        ///    Creates an instance of the SecureBlackboxRndException class by specifying an error message.
        /// </summary>
        /// <param name="msg">A message describing the error that occurred. </param>
        public SecureBlackboxRndException(String msg) : base(msg) {
        }

        /// <summary>
        ///    Creates an instance of the SecureBlackboxRndException class by specifying an error message and
        ///    nested BasicException instance.
        /// </summary>
        /// <param name="msg">A message describing the error that occurred.</param>
        /// <param name="e">The original exception.</param>
        public SecureBlackboxRndException(String msg,System.Exception e) : base(msg, e) {
        }

        /// <summary>
        /// Wraps a core exception so that callers of Rnd only see SecureBlackboxRndException.
        /// </summary>
        internal SecureBlackboxRndException(Core.SecureBlackboxException2 e) : base(e) {
        }
    } // SecureBlackboxRndException

    /// <summary>
    /// Event data for SupercoreIntercept. The fields are internal, so only this assembly fills them
    /// in; handlers can read them and can change only Charset.
    /// </summary>
    public class RndSupercoreInterceptEventArgs : System.EventArgs {

   		internal string _charset;
        internal int _opId;
		/// <summary>
		/// The last intercepted operation id.
		/// </summary>
        public int OpId { 
            get { return _opId; } 
        }

        internal string _id;
		/// <summary>
		/// The supplementary object description.
		/// </summary>
        public string Id { 
            get { return _id; } 
        }

        internal object _obj;
		/// <summary>
		/// The SBB object.
		/// </summary>
        public object Obj { 
            get { return _obj; } 
        }
        /// <summary>
        /// The event character set.
        /// </summary>
   		public string Charset {
   			get { return _charset; }
   			set { _charset = value; }
   		}
    }

    /// <summary>
    /// Event data for Error. Code and description are read-only for handlers.
    /// </summary>
    public class RndErrorEventArgs : System.EventArgs {
   		internal string Charset;

        internal int _ErrorCode;
		/// <summary>
		/// The SecureBlackbox error code that occurred.
		/// </summary>
        public int ErrorCode { 
            get { return _ErrorCode; } 
        }

        internal string _Description;
		/// <summary>
		/// The textual description of the error.
		/// </summary>
        public string Description { 
            get { return _Description; } 
        }
    }

    public class RndNotificationEventArgs : System.EventArgs {
   		internal string Charset;

        internal string _EventID;
		/// <summary>
		/// The notification identifier.
		/// </summary>
        public string EventID { 
            get { return _EventID; } 
        }

        internal string _EventParam;
		/// <summary>
		/// Additional event parameters.
		/// </summary>
        public string EventParam { 
            get { return _EventParam; } 
        }
    }
    /// <summary>
    ///   The SecureBlackbox Psuedo-Random Number Generator control.
    /// </summary>
    public class Rnd : System.IDisposable, Core.IBasicErrorEvents, Core.ISupercoreEvents
	{
        /// <summary>
        /// Not used by any code in this class.
        /// </summary>
        private static readonly Object licenseManagerLock = new Object();

		/// <summary>
		/// Stores the HttpContext object reference; can be supplied by an end-user via the <c>httpCtx</c> parameter during a license key generation.
		/// </summary>
        private static Object httpCtx = null;

        /// <summary>
        /// Gets the HttpContextBase object.
        /// </summary>
        /// <returns>Always null.</returns>
        private static Object GetHttpContextBase()
        {
            return null;
        } // GetHttpContextBase

        /// <summary>
        /// Gets the HttpContext object.
        /// </summary>
        /// <returns>An HttpContext object.</returns>
        private static Object GetHttpContext()
        {
            // Lookup failures are swallowed and give null. When no context was supplied,
            // GetHttpContextBase returns null, so the result is null in that case as well.
            try
            {
                if (httpCtx == null)
                    return GetHttpContextBase();
                else
                    return httpCtx;
            }
            catch
            { }
            return null;
        } // GetHttpContext


		/// <summary>
		/// Creates a new instance of the Rnd control. 
		/// </summary>
		public Rnd() 
				: this(null, (String) null) {
		} // Rnd

		/// <summary>
		/// Creates a new instance of the Rnd control. If the runtime license is not set in the design time, 
		/// a runtime license could be supplied to the control instance at runtime 
		/// by using the overloaded constructor to pass a valid value to the rtk parameter.
		/// </summary>
		/// <param name="rtk">A runtime license key.</param>
		public Rnd(String rtk) : 
				this(null, rtk) {
		} // Rnd

		/// <summary>
		/// Creates a new instance of the Rnd control by registering it in an IContainer implementor. 
		/// </summary>
		/// <param name="container">An IContainer implementor.</param>
		public Rnd(IContainer container)
				: this(container, (String) null) {
		} // Rnd
	
		/// <summary>
		/// Creates a new instance of the Rnd control by registering it in an IContainer implementor. 
		/// The overloaded constructor that takes rtk (Runtime Key) parameter could be used to pass a valid value if a Runtime key was not set in the design time.
		/// </summary>
		/// <param name="container">An IContainer implementor.</param>
		/// <param name="rtk">A Runtime license key.</param>
		public Rnd(IContainer container, String rtk)
		{
			// Required for Windows.Forms Class Composition Designer support
			if (container != null) 
				container.Add(new ContainerHandle(this));

            // Connects before the core object is built, so the core can rely on the endpoint being
            // connected during construction.
            Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

			// A core exception during setup is swallowed. obj may then be null, and later calls
			// that use obj will throw NullReferenceException instead of a
			// SecureBlackboxRndException.
			try
			{
				this.syncObj = new Object();
				obj = new Core.RandomCore(this, this.syncObj);
				// Perform any other protocol-specific steps on instance initialization.
				obj.SetAlphabet("");
				obj.SetDirty(false);
				// SetSource writes process-wide flags, so every new Rnd resets the source for all
				// instances.
				obj.SetSource(3);
			}
			catch(Core.SecureBlackboxException2) {
			}

			// When the licence checker reports support, the rtk argument is ignored and no runtime
			// key is stored.
			if (Core.LicenseChecker.IsSupported()) {
				rtk_pass = true;
				return;
			}

			// try to set runtime license key from input parameter
			if (rtk != null) {
				this.rtk = rtk;
			    // The key is registered once here; rtk_pass set to true stops the public methods
			    // from registering it again.
			    Core.RuntimeLicenseStore.SetRuntimeKey(407, typeof(Rnd), rtk);
				rtk_pass = true;
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				return;
			}
		} // Rnd
	
		/// <summary>
		/// lob is cleared after disposal, but obj is left set, so a second dispose disposes obj
		/// again.
		/// </summary>
		void MyDispose()
		{
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) {
				obj.Dispose();
			}
		} // MyDispose

		/// <summary>
		/// A runtime license (derived automatically from the development license if not set).
		/// </summary>
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DefaultValue("")]
		[Category("Rnd")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense 
		{
			get
			{
				// A cached non-empty key is returned without looking in the store again.
				if (rtk != null && rtk.Length > 0)
					return rtk;

				// A failed store lookup leaves rtk unchanged and is ignored; the getter then
				// returns the empty string if nothing is cached.
				try
				{
					int regHKey = 0;
					rtk = Core.RuntimeLicenseStore.GetRuntimeKey(407, typeof(Rnd), ref regHKey);
				}
				catch (System.Exception E)
				{
				}

                if (!string.IsNullOrEmpty(rtk))
                    Neo.NeoOuterLayerEndpoint.SetRtk(rtk);

				if (rtk != null) 
					return rtk;
				else
					return "";
			}
			set
			{
				// "-" is a sentinel meaning clear the key. A null or empty value is ignored and
				// leaves the current key in place.
				if (value == "-")
                {
                    this.rtk = null;
                    Neo.NeoOuterLayerEndpoint.SetRtk("");
                }
				else if (value != null && value.Length > 0)
                { 
                    rtk = value;
                    Neo.NeoOuterLayerEndpoint.SetRtk(rtk);                    
                }
					
			}
		}

		/// <summary>
		/// Releases the resources held by this object when <paramref name="disposing"/> is true.
		/// @exclude
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing) 
			{
				MyDispose();
			}
		} // Dispose

		/// <summary>
		/// Releases the resources associated with this object.
		/// </summary>
		public void  Dispose() 
		{ //Implements IDisposable's Dispose method.
			Dispose(true);
			// Take yourself off the Finalization queue
			System.GC.SuppressFinalize(this);
		} // Dispose

        public delegate void OnSupercoreInterceptHandler(object sender, RndSupercoreInterceptEventArgs e);
        /// <summary>
        ///   The SupercoreIntercept event is fired when user supplementary code has to be executed.
        /// </summary>
        /// 
        ///<remarks>
        ///
        /// The SDK uses this event to notify the application about internal control flow events.
        ///
        /// </remarks>
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;

        public delegate void OnErrorHandler(object sender, RndErrorEventArgs e);
        /// <summary>
        ///   The Error event is fired when an error is encountered during cryptographic operations.
        /// </summary>
        /// 
        ///<remarks>
        ///
        /// The Error event allows the 
        /// application to handle exceptional situations occurring during cryptographic operations.
        ///
        /// </remarks>
        [Description("Informs about errors during cryptographic operations.")]
        public event OnErrorHandler OnError;

        public delegate void OnNotificationHandler(object sender, RndNotificationEventArgs e);
        /// <summary>
        ///   The Notification event is fired to notify the application about an internal event.
        /// </summary>
        /// 
        ///<remarks>
        ///
        /// The SDK uses this event to notify the application about internal control flow events. 
        ///
        /// </remarks>
        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;

		/// <summary>
		/// Represents a SyncRoot object handle.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public Object SyncRoot {
			// Delegates to the core, so it throws NullReferenceException if core construction
			// failed in the constructor.
			get { return obj.GetContext(); }
			set { obj.SetContext(value); }
		}

		/// <summary>
		/// rtk_pass records whether the runtime key has been registered. It is set to true even
		/// when rtk is null, so registration is tried at most once per instance.
		/// </summary>
		private string rtk;
		private bool rtk_pass = false;
        private Core.RandomCore obj;
        
        readonly private Object syncObj;
		License lob;

        /// <summary>
        /// Invoked by RandomCore to fire the unified event SupercoreIntercept
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
            if (OnSupercoreIntercept != null) {
                RndSupercoreInterceptEventArgs event_ = new RndSupercoreInterceptEventArgs();
    	        event_.Charset = obj.GetName();
				event_._opId = opId;		
				event_._id = id;		
				event_._obj = sbbObj;		
					
				try {
						// Exceptions thrown here are caught below and not passed back to the
						// caller.
						OnSupercoreIntercept(this, event_); // invoke the event handler in the controlling application
				}
				catch(System.Exception ex) {
					Core.SecureBlackboxException2 exception = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					if (OnError != null) {
						RndErrorEventArgs eventErr = new RndErrorEventArgs();
    	        		eventErr._ErrorCode = exception.GetErrorCode();
    	        		eventErr._Description = exception.GetDescription();
						// OnError handler exceptions raised here are not caught and will propagate
						// out of this method.
						OnError(this, eventErr);
					}
					obj.SetError(exception);
				}
            }
        }

        /// <summary>
        /// Invoked by RandomCore to fire the unified event Error
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            if (OnError != null) {
                RndErrorEventArgs event_ = new RndErrorEventArgs();
    	        event_.Charset = obj.GetName();
    	        event_._ErrorCode = errorCode;
    	        event_._Description = description;
					
				try {
						OnError(this, event_); // invoke the event handler in the controlling application
				}
				catch(System.Exception ex) {
						Core.SecureBlackboxException2 exception = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
						obj.SetError(exception);
				}
            }
        }

        /// <summary>
        /// Invoked by RandomCore to fire the unified event Notification
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam) {
            if (OnNotification != null) {
                RndNotificationEventArgs event_ = new RndNotificationEventArgs();
    	        event_.Charset = obj.GetName();
    	        event_._EventID = eventID;
    	        event_._EventParam = eventParam;
					
				try {
						OnNotification(this, event_); // invoke the event handler in the controlling application
				}
				catch(System.Exception ex) {
					Core.SecureBlackboxException2 exception = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null) {
						RndErrorEventArgs eventErr = new RndErrorEventArgs();
    	        		eventErr._ErrorCode = exception.GetErrorCode();
    	        		eventErr._Description = exception.GetDescription();
						OnError(this, eventErr);
					}
					obj.SetError(exception);
				}
            }
        }

		/// <summary>
		/// Alphabet to use for string generation.
		/// </summary>
        [Description("Alphabet to use for random string generation.")]
        [Browsable(true)]
        [DefaultValue("")]
        [Category("Rnd")]
		public string Alphabet {
			get {
				try {
					return obj.GetAlphabet();
				}
				catch(Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxRndException(ex);
				}
			}
			set {
				try {
					obj.SetAlphabet(value);
				}
				catch(Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxRndException(ex);
				}
			}
		}

		/// <summary>
		/// A value that indicates whether the cryptographic operations should be performed in a FIPS-compliant fashion.
		/// </summary>
        [Description("Reserved.")]
        [Browsable(true)]
        [Category("Rnd")]
        [DefaultValue(false)]
		public bool FIPSMode {
			get {
				try {
					return obj.GetDirty();
				}
				catch(Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxRndException(ex);
				}
			}
			set {
				try {
					obj.SetDirty(value);
				}
				catch(Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxRndException(ex);
				}
			}
		}

		/// <summary>
		/// The source of random data.
		/// </summary>
        [Description("Sets the source of random data.")]
        [Browsable(true)]
        [Category("Rnd")]
        [DefaultValue(RndSources.rndBoth)]
		public RndSources Source {
			get {
				try {
					return (RndSources)(obj.GetSource());
				}
				catch(Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxRndException(ex);
				}
			}
			set {
				try {
					obj.SetSource((int) value);
				}
				catch(Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxRndException(ex);
				}
			}
		}
		
		/// <summary>
		/// Generates random bytes.
		/// </summary>
		/// <param name="len">Number of bytes to generate.</param>
		/// <returns>An array of randomly generated bytes.</returns>
		public byte[] NextBytes(int len) {
			// This lazy registration block repeats in every public method. It passes rtk even when
			// rtk is null.
			if (!rtk_pass) {
				// try from supplied value
    			Core.RuntimeLicenseStore.SetRuntimeKey(407, typeof(Rnd), rtk);
				rtk_pass = true;
			}
			try {
				return obj.NextBytes(len);
			}
			catch(Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxRndException(ex);
			}
		} // NextBytes
		/// <summary>
		/// Generates a random integer value.
		/// </summary>
		/// <returns>Random integer value.</returns>
		public int NextInt() {
			if (!rtk_pass) {
				// try from supplied value
    			Core.RuntimeLicenseStore.SetRuntimeKey(407, typeof(Rnd), rtk);
				rtk_pass = true;
			}
			try {
				return obj.NextInt();
			}
			catch(Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxRndException(ex);
			}
		} // NextInt
		/// <summary>
		/// Generates a nice-looking password.
		/// </summary>
		/// <param name="lowercase">Whether to include lowercase letters.</param>
		/// <param name="uppercase">Whether to include uppercase letters.</param>
		/// <param name="digits">Whether to include digits.</param>
		/// <param name="specials">Whether to include non-alphanumeric characters.</param>
		/// <param name="len">Length of password.</param>
		/// <returns>Randomly generated password string.</returns>
		public string NextPass(bool lowercase, bool uppercase, bool digits, bool specials, int len) {
			if (!rtk_pass) {
				// try from supplied value
    			Core.RuntimeLicenseStore.SetRuntimeKey(407, typeof(Rnd), rtk);
				rtk_pass = true;
			}
			try {
				return obj.NextPass(lowercase, uppercase, digits, specials, len);
			}
			catch(Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxRndException(ex);
			}
		} // NextPass
		/// <summary>
		/// Generates a random string.
		/// </summary>
		/// <param name="len">The length of the new random string.</param>
		/// <returns>Randomly generated string</returns>
		public string NextString(int len) {
			if (!rtk_pass) {
				// try from supplied value
    			Core.RuntimeLicenseStore.SetRuntimeKey(407, typeof(Rnd), rtk);
				rtk_pass = true;
			}
			try {
				return obj.NextString(len);
			}
			catch(Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxRndException(ex);
			}
		} // NextString
		/// <summary>
		/// Seeds the generator using the current time.
		/// </summary>
		public void Randomize() {
			if (!rtk_pass) {
				// try from supplied value
    			Core.RuntimeLicenseStore.SetRuntimeKey(407, typeof(Rnd), rtk);
				rtk_pass = true;
			}
			try {
				obj.Randomize();
			}
			catch(Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxRndException(ex);
			}
		} // Randomize
		/// <summary>
		/// Resets the number generator.
		/// </summary>
		public void Reset() {
			if (!rtk_pass) {
				// try from supplied value
    			Core.RuntimeLicenseStore.SetRuntimeKey(407, typeof(Rnd), rtk);
				rtk_pass = true;
			}
			try {
				obj.Reset();
			}
			catch(Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxRndException(ex);
			}
		} // Reset
		/// <summary>
		/// Seeds the generator using a byte array.
		/// </summary>
		/// <param name="value">Seed data.</param>
		public void SeedBytes(byte[] value) {
			if (!rtk_pass) {
				// try from supplied value
    			Core.RuntimeLicenseStore.SetRuntimeKey(407, typeof(Rnd), rtk);
				rtk_pass = true;
			}
			try {
				obj.SeedBytes(value);
			}
			catch(Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxRndException(ex);
			}
		} // SeedBytes
		/// <summary>
		/// Seeds the generator using an integer value.
		/// </summary>
		/// <param name="intValue">Seed data.</param>
		public void SeedInt(int intValue) {
			if (!rtk_pass) {
				// try from supplied value
    			Core.RuntimeLicenseStore.SetRuntimeKey(407, typeof(Rnd), rtk);
				rtk_pass = true;
			}
			try {
				obj.SeedInt(intValue);
			}
			catch(Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxRndException(ex);
			}
		} // SeedInt
		/// <summary>
		/// Seeds the generator using a string value.
		/// </summary>
		/// <param name="strValue">Seed data.</param>
		public void SeedString(string strValue) {
			if (!rtk_pass) {
				// try from supplied value
    			Core.RuntimeLicenseStore.SetRuntimeKey(407, typeof(Rnd), rtk);
				rtk_pass = true;
			}
			try {
				obj.SeedString(strValue);
			}
			catch(Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxRndException(ex);
			}
		} // SeedString
		/// <summary>
		/// Seeds the generator using the current time.
		/// </summary>
		public void SeedTime() {
			if (!rtk_pass) {
				// try from supplied value
    			Core.RuntimeLicenseStore.SetRuntimeKey(407, typeof(Rnd), rtk);
				rtk_pass = true;
			}
			try {
				obj.SeedTime();
			}
			catch(Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxRndException(ex);
			}
		} // SeedTime

		/// <summary>
		/// Queries the supercore object.
		/// </summary>
		/// <param name="configurationString">The request to be sent to the Supercore.</param>
		/// @exclude
		public string Config(string configurationString) {
			if (!rtk_pass) {
				// try from supplied value
    			Core.RuntimeLicenseStore.SetRuntimeKey(407, typeof(Rnd), rtk);
				rtk_pass = true;
			}
			// The "NodeID" query is answered locally and never reaches the core.
			if (configurationString == "NodeID") {
				return NodeInfo.NodeIdentityProvider.GetNodeId();
			}
			try {
				return obj.HandleConfig(configurationString);
			}
			catch(Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxRndException(ex);
			}
		} // Config
		/// <summary>
		/// Performs an arbitrary action with the supercore.
		/// </summary>
		/// <param name="actionID">The identifier of the action to be performed.</param>
		/// <param name="actionParams">The parameters of the action.</param>
		/// @exclude
		public string DoAction(string actionID, string actionParams) {
			if (!rtk_pass) {
				// try from supplied value
    			Core.RuntimeLicenseStore.SetRuntimeKey(407, typeof(Rnd), rtk);
				rtk_pass = true;
			}
			try {
				return obj.DoAction(actionID, actionParams);
			}
			catch(Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxRndException(ex);
			}
		} // DoAction
		
	} // class Rnd
}
