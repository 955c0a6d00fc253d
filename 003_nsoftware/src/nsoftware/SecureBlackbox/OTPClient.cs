/*
 * Public OTP component that wraps an OTPClientEngine and exposes its settings, password generation
 * and events, together with the exception and event-argument types they use. The constructor
 * creates the engine with the component itself as owner, so the engine can reach it through its
 * IBasicEvents2 Owner field. Every property and method delegates to the engine and converts a
 * SecureBlackboxErrorBase into a SecureBlackboxOTPClientException. Methods run the runtime key
 * check the first time unless rtk_pass is already set. The Fire methods catch handler exceptions
 * and store them on the engine with SetError rather than letting them reach the caller.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

using Core;

namespace nsoftware.SecureBlackbox
{

	[Serializable()]
	public class SecureBlackboxOTPClientException : SecureBlackboxException
	{
		public SecureBlackboxOTPClientException()
			:base()
		{}

		public SecureBlackboxOTPClientException(string msg)
			:base(msg)
		{}

		public SecureBlackboxOTPClientException(string msg, Exception e)
			:base(msg, e)
		{}

		/// <summary>
		/// Used by every wrapper member below to turn a core error into this public exception type.
		/// </summary>
		internal SecureBlackboxOTPClientException(Core.SecureBlackboxErrorBase e)
			:base(e)
		{}
	}

	/// <summary>
	/// Fields are filled only inside this assembly by FireSupercoreIntercept; handlers read them
	/// through getters, and Charset is the only member they can set.
	/// </summary>
	public class OTPClientSupercoreInterceptEventArgs: EventArgs
	{
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;
		public int OpId{get{return _opId;}}

		public string Id{get{return _id;}}

		public object Obj{get{return _obj;}}

		public string Charset {
            get { return _charset; }
            set { _charset = value; }
        }
	}

	/// <summary>
	/// Filled by FireError, and also by FireSupercoreIntercept and FireNotification when their own
	/// handler throws.
	/// </summary>
	public class OTPClientErrorEventArgs : EventArgs
	{
	    internal string Charset;
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode{get{return _ErrorCode;}}

		public string Description{get{return _Description;}}
	}

	public class OTPClientNotificationEventArgs: EventArgs
	{
	    internal string Charset;
		internal string _EventID;
		internal string _EventParam;
		public string EventID{get{return _EventID;}}

		public string EventParam{get{return _EventParam;}}
	}

	public class OTPClient : IDisposable, IBasicEvents2, ISupercoreEvents
	{
        private OTPClientEngine obj;
		private object syncObj;
		/// <summary>
		/// rtk holds the runtime key from the constructor or RuntimeLicense. rtk_pass records that
		/// the check has run or that FeatureFlags made it unnecessary, so later calls skip it.
		/// </summary>
		private string rtk;
		private bool rtk_pass;
		
		private System.ComponentModel.License lob;

		public OTPClient() : this(null, null){}

		public OTPClient(string rtk) : this(null, rtk){}

		public OTPClient(IContainer container) : this (container, null)
		{
			
		}

		public OTPClient(IContainer container, string rtk)
		{
			// When a container is given, it receives a ContainerHandle that wraps this component.
			if (container != null)
				container.Add(new ContainerHandle(this));
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
			// Sets the base time, the FIPSMode flag and a length of 8 explicitly. A
			// SecureBlackboxErrorBase raised here is caught and construction goes on.
			try
			{
				syncObj = new object();
				obj = new OTPClientEngine(this, syncObj);
				obj.SetBaseTime("");
				obj.SetDirty(false);
				obj.SetPasswordLength(8);
			}
			catch (SecureBlackboxErrorBase)
			{
			}
			
			// When FeatureFlags.IsSupported returns true, no runtime key check is made for this
			// instance.
			if (FeatureFlags.IsSupported())
			{
				rtk_pass = true;
				return;
			}

			// A key given here is checked at once. With none, rtk_pass stays false and the check
			// runs on the first Config, DoAction, Generate or Reset call with whatever rtk holds
			// by then.
			if (rtk != null)
			{
				this.rtk = rtk;
				RuntimeKeyStore.CheckRuntimeKey(201, typeof(OTPClient), rtk);
				rtk_pass = true;
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				return;
			}
		}

		/// <summary>
		/// Disposes the license object and the engine; the engine field itself is not cleared.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null)
				obj.Dispose();
		}
		
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]		
		[Category("OTPClient")]
		public string RuntimeLicense
		{
		    get
		    {
				// A non-empty stored key is returned as is. Otherwise one is fetched from
				// RuntimeKeyStore, any exception is ignored, and the result is kept in rtk.
				if(rtk != null && rtk.Length > 0)
					return rtk;

			    try
				{
					int outLen = 0;				
					rtk = RuntimeKeyStore.GetRuntimeKey(201, typeof(OTPClient), ref outLen);
				}
				catch (Exception){}
				
			    if (!String.IsNullOrEmpty(rtk))
			    {
			        Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
			    }
                // Never returns null: when the fetch yields nothing, "" is returned.
                if(rtk != null)
					return rtk;

				return "";
		    }
		    set
		    {
				// "-" clears the stored key and sets an empty key on the endpoint; a null or empty
				// value changes nothing.
				if(value == "-")
				{
					rtk = null;
					Neo.NeoOuterLayerEndpoint.SetRtk("");
					return;
				}

				if(value != null && value.Length > 0)
                {
                    rtk = value;
                    Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
                }
		    }
		}
		
		protected virtual void Dispose(bool disposing)
		{
			if (disposing) 
			{
				MyDispose();
			}
		}
		
		public void Dispose()
		{
			//the parameterless Dispose cannot be virtual, otherwise inheritors not calling it will break
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#region OnSupercoreIntercept

		[Description("Allows to work with underlying SBB component.")]
		public event OTPClient.OnSupercoreInterceptHandler OnSupercoreIntercept;

		#endregion

		#region OnError

		[Description("Reports errors during one-time password (OTP) generation.")]
		public event OTPClient.OnErrorHandler OnError;

		#endregion

		#region OnNotification

		[Description("This event notifies the application about an underlying control flow event.")]
		public event OTPClient.OnNotificationHandler OnNotification;
		
		#endregion
		#region SyncRoot

        /// <summary>
        /// Gets or sets an object that can be used to synchronize access to this component.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public object SyncRoot
        {
            get
            {
                // Reads and writes the engine's context rather than the syncObj field.
                return this.obj.GetContext();
            }
            set 
            {
                this.obj.SetContext(value);
            }
        }
        #endregion

		#region FireSupercoreIntercept
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj)
		{
			// Arguments are built only when a handler is attached; Charset starts as the engine's
			// GetName value and the handler may change it.
			if (OnSupercoreIntercept != null)
			{
				OTPClientSupercoreInterceptEventArgs e = new OTPClientSupercoreInterceptEventArgs();
				
				
				//Default(s) of Charset
				e.Charset = obj.GetName();
				
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				
				try
				{
					OnSupercoreIntercept(this, e);
					
				}
				catch (Exception exc)
				{
					// A throwing handler is reported through OnError when it has subscribers and
					// is recorded on the engine with SetError; the exception does not reach the
					// caller.
					SecureBlackboxErrorBase oe = new SecureBlackboxErrorBase(exc, -1, "An unhandled error occurred in the SupercoreIntercept event handler: "+exc.Message);
					if (OnError != null)
					{
					    OTPClientErrorEventArgs err = new OTPClientErrorEventArgs();
                        err._ErrorCode = oe.GetErrorCode();
        		        err._Description = oe.GetDescription();
						OnError(this, err);
					}
                    obj.SetError(oe);
				}
			}
		}
		#endregion
		#region FireError
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			if (OnError != null)
			{
				OTPClientErrorEventArgs e = new OTPClientErrorEventArgs();
				
				
				//Default(s) of Charset
				e.Charset = obj.GetName();
				
				e._ErrorCode = errorCode;
				e._Description = description;
				
				try
				{
					OnError(this, e);
					
				}
				catch (Exception exc)
				{
					// Unlike the other Fire methods, a failing error handler is only recorded with
					// SetError, and OnError is not raised a second time.
					SecureBlackboxErrorBase oe = new SecureBlackboxErrorBase(exc, -1, "An unhandled error occurred in the Error event handler: "+exc.Message);
                    obj.SetError(oe);
				}
			}
		}
		#endregion
		#region FireNotification
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam)
		{
			if (OnNotification != null)
			{
				OTPClientNotificationEventArgs e = new OTPClientNotificationEventArgs();
				
				
				//Default(s) of Charset
				e.Charset = obj.GetName();
				
				e._EventID = eventID;
				e._EventParam = eventParam;
				
				try
				{
					OnNotification(this, e);
					
				}
				catch (Exception exc)
				{
					// Handled as in FireSupercoreIntercept: reported through OnError when
					// subscribed, then recorded with SetError.
					SecureBlackboxErrorBase oe = new SecureBlackboxErrorBase(exc, -1, "An unhandled error occurred in the Notification event handler: "+exc.Message);
					if (OnError != null)
					{
					    OTPClientErrorEventArgs err = new OTPClientErrorEventArgs();
                        err._ErrorCode = oe.GetErrorCode();
        		        err._Description = oe.GetDescription();
						OnError(this, err);
					}
                    obj.SetError(oe);
				}
			}
		}
		#endregion
		#region Properties
				
		#region BaseTime
		/// <summary>
        ///The TOTP client's base time.
        /// </summary>
		/// <remarks>
        ///Specifies the TOTP client's base time.
        /// </remarks>

		[Description("Specifies the TOTP client's base time.")]
		[Category("OTPClient")]
		[Browsable(true)]
		[DefaultValue("")]
		public string BaseTime
		{
		  get
		  {
			  try
			  {
		        return obj.GetBaseTime();
			  }
			  catch(SecureBlackboxErrorBase oe)
			  {
				throw new SecureBlackboxOTPClientException(oe);
			  }
		  }
		  set
		  {
			  try
			  {
		        obj.SetBaseTime(value);
			  }
			  catch(SecureBlackboxErrorBase oe)
			  {
				throw new SecureBlackboxOTPClientException(oe);
			  }
		  }
		}

		#endregion

		#region FIPSMode
		/// <summary>
        ///Reserved.
        /// </summary>
		/// <remarks>
        ///Reserved for future use.
        /// </remarks>

		[Browsable(true)]
		[Category("OTPClient")]
		[Description("Reserved.")]
		[DefaultValue(false)]
		public bool FIPSMode
		{
		  get
		  {
			  try
			  {
		        // FIPSMode is stored through the engine's GetDirty and SetDirty pair.
		        return obj.GetDirty();
			  }
			  catch(SecureBlackboxErrorBase oe)
			  {
				throw new SecureBlackboxOTPClientException(oe);
			  }
		  }
		  set
		  {
			  try
			  {
		        obj.SetDirty(value);
			  }
			  catch(SecureBlackboxErrorBase oe)
			  {
				throw new SecureBlackboxOTPClientException(oe);
			  }
		  }
		}

		#endregion

		#region KeySecret
		/// <summary>
        ///The OTP key secret.
        /// </summary>
		/// <remarks>
        ///Specifies the OTP key secret.
        /// </remarks>

		[Category("OTPClient")]
		[Description("The OTP key secret.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public byte[] KeySecret
		{
		  get
		  {
			  try
			  {
		        // Returns the engine's stored array itself, so changing its bytes changes the key
		        // used for later passwords.
		        return obj.GetKeySecret();
			  }
			  catch(SecureBlackboxErrorBase oe)
			  {
				throw new SecureBlackboxOTPClientException(oe);
			  }
		  }
		  set
		  {
			  try
			  {
		        // A null stays null; otherwise Array.Clone gives the engine its own array, so
		        // later edits to the caller's array do not reach the key.
		        obj.SetKeySecret((value == null) ? null : ((byte[])value.Clone()));
			  }
			  catch(SecureBlackboxErrorBase oe)
			  {
				throw new SecureBlackboxOTPClientException(oe);
			  }
		  }
		}

		#endregion

		#region PasswordLength
		/// <summary>
        ///Specifies the length of the password to generate.
        /// </summary>
		/// <remarks>
        ///Specifies the length of the password to be generated.
        /// </remarks>

		[Browsable(true)]
		[Category("OTPClient")]
		[Description("Specifies the length of the password to generate.")]
		[DefaultValue(8)]
		public int PasswordLength
		{
		  get
		  {
			  try
			  {
		        // Values of zero or below are accepted here, but the engine's Generate methods
		        // reject them.
		        return obj.GetPasswordLength();
			  }
			  catch(SecureBlackboxErrorBase oe)
			  {
				throw new SecureBlackboxOTPClientException(oe);
			  }
		  }
		  set
		  {
			  try
			  {
		        obj.SetPasswordLength(value);
			  }
			  catch(SecureBlackboxErrorBase oe)
			  {
				throw new SecureBlackboxOTPClientException(oe);
			  }
		  }
		}

		#endregion

		#endregion

		#region Methods
		#region Config
		public string Config(string configurationString)
		{
			// Runs the runtime key check at most once per instance; the same guard opens every
			// method in this region.
			if(!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(201, typeof(OTPClient), rtk);
				rtk_pass = true;
			}

		    // "NodeID" is answered from NodeInfo and never reaches the engine.
		    if (configurationString == "NodeID")
		        return NodeInfo.NodeIdentity.GetNodeId();

		    try
		        {
			        return obj.HandleConfig(configurationString);
		        }
		        catch(SecureBlackboxErrorBase oe)
		        {
                        throw new SecureBlackboxOTPClientException(oe);
		        }
		}
		#endregion
		#region DoAction
		public string DoAction(string actionID, string actionParams)
		{
			if(!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(201, typeof(OTPClient), rtk);
				rtk_pass = true;
			}
		
			try
			{
				return obj.DoAction(actionID, actionParams);
			}
			catch(SecureBlackboxErrorBase oe)
			{
					throw new SecureBlackboxOTPClientException(oe);
			}
		}
		#endregion
		#region GenerateHOTPPassword
		/// <summary>
        ///Generates an HMAC-based one-time password (HOTP).
        /// </summary>
		/// <remarks>
        ///This method generates an HMAC-based one-time password (HOTP). The key is taken from KeySecret, and the
        ///counter is set to the specified value.
        ///</remarks>
		/// <param name = "counter">Specifies the password's counter.</param>
		public string GenerateHOTPPassword(int counter)
		{
			if(!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(201, typeof(OTPClient), rtk);
				rtk_pass = true;
			}
		
			try
			{
				return obj.GenerateHOTPPassword(counter);
			}
			catch(SecureBlackboxErrorBase oe)
			{
					throw new SecureBlackboxOTPClientException(oe);
			}
		}
		#endregion
		#region GenerateTOTPPassword
		/// <summary>
        ///Generates a time-based one-time password (TOTP).
        /// </summary>
		/// <remarks>
        ///This method generates a time-based one-time password (TOTP) using the specified key value, the HOTP time
        ///interval and base time.
        ///</remarks>
		/// <param name = "timeInterval">Specifies the password's time interval.</param>
		/// <param name = "hashAlgorithm">Specifies the underlying hashing algorithm.</param>
		public string GenerateTOTPPassword(int timeInterval, string hashAlgorithm)
		{
			if(!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(201, typeof(OTPClient), rtk);
				rtk_pass = true;
			}
		
			try
			{
				// The interval and hash name are passed on unchanged; an empty BaseTime makes the
				// engine call the no-argument GetPassword.
				return obj.GenerateTOTPPassword(timeInterval, hashAlgorithm);
			}
			catch(SecureBlackboxErrorBase oe)
			{
					throw new SecureBlackboxOTPClientException(oe);
			}
		}
		#endregion
		#region Reset
		/// <summary>
        ///Resets the OTP client to initial state.
        /// </summary>
		/// <remarks>
        ///This method resets the OTP client. A call to this method commits the current changes and resets all settable
        ///properties to their default values.
        ///</remarks>
		public void Reset()
		{
			if(!rtk_pass)
			{
				RuntimeKeyStore.CheckRuntimeKey(201, typeof(OTPClient), rtk);
				rtk_pass = true;
			}
		
			try
			{
				obj.Reset();
			}
			catch(SecureBlackboxErrorBase oe)
			{
					throw new SecureBlackboxOTPClientException(oe);
			}
		}
		#endregion

		#endregion

		/// <summary>
		/// Delegates for the three events; every Fire method passes this component as the sender.
		/// </summary>
		public delegate void OnErrorHandler(object sender, OTPClientErrorEventArgs e);
		public delegate void OnNotificationHandler(object sender, OTPClientNotificationEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, OTPClientSupercoreInterceptEventArgs e);
	}
}
