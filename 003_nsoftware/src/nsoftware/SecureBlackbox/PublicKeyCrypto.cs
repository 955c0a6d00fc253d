/*
 * Wraps a core crypto function object (obj) as a .NET component that encrypts, decrypts, signs and
 * verifies byte arrays, files and streams with a configured key. The constructor builds the core
 * object, seeds its defaults, and then decides whether the runtime key check has already passed.
 * Each operation method repeats that check lazily before delegating to the core object, and turns
 * core library errors into SecureBlackboxPublicKeyCryptoException. Each Async variant runs the
 * same core call on a task. A single asyncMethodName field allows one pending async call per
 * instance, and each async call reports through its own Completed event. The Fire methods turn
 * calls into the public OnError, OnNotification and OnSupercoreIntercept events, and route handler
 * exceptions back to the core object through SetError.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Implements IDisposable so the core object gets released. The two Core event interfaces make
	/// this instance a callback target, and it is handed to the core object at construction.
	/// </summary>
	public class PublicKeyCrypto : System.IDisposable, Core.IMessageEvents, Core.ISupercoreEvents
	{
	    private static readonly Object licenseManagerLock = new Object();

		/// <summary>
		/// Core object behind nearly every property and method here. It is created once in the
		/// constructor and released in MyDispose.
		/// </summary>
		private Core.PublicKeyCryptoFunction obj;
		/// <summary>
		/// A fresh lock object per instance, created before the core object and passed to its
		/// constructor.
		/// </summary>
		private Object syncObj;
		private String rtk;
		/// <summary>
		/// Once true, every operation method skips ValidateKey. It becomes true in the constructor,
		/// either when the feature check succeeds or when a key is passed in, or in the first
		/// operation whose validation returns normally.
		/// </summary>
		private bool rtk_pass;

		/// <summary>
		/// Released and cleared in MyDispose when it is non-null.
		/// </summary>
		System.ComponentModel.License lob;

	    /// <summary>
	    /// Static and shared by all instances. GetHttpContext prefers it over GetHttpContextBase.
	    /// </summary>
	    private static object httpCtx = null;

        private static object GetHttpContextBase()
        {
            return null;
        }

        /// <summary>
        /// Returns httpCtx when it is set, otherwise whatever GetHttpContextBase gives, which is
        /// null here. Any exception on the way also yields null, so callers only ever see an object
        /// or null.
        /// </summary>
        private static object GetHttpContext()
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

 		/// <summary>
 		/// The IContainer cast is needed because a bare null would match both the String and the
 		/// IContainer single-argument overloads. The call then chains on with a null key.
 		/// </summary>
 		public PublicKeyCrypto() : this((IContainer) null)
 		{
		}

		/// <summary>
		/// Supplies a key with no container. Because the key is non-null, it is validated during
		/// construction unless the feature check succeeds first.
		/// </summary>
		public PublicKeyCrypto(String rtk) : this(null, rtk)
		{
		}

		/// <summary>
		/// Container-only form. The key stays null, so validation waits until the first operation
		/// or a RuntimeLicense assignment.
		/// </summary>
		public PublicKeyCrypto(IContainer container) : this(container, null)
		{
		}

		/// <summary>
		/// Empty while no async call is pending. Otherwise it holds the name of the running Async
		/// method, which goes into the InvalidOperationException message. The worker task resets it
		/// in its finally block.
		/// </summary>
		string asyncMethodName = "";

		/// <summary>
		/// All other constructors end here. Order matters: container registration, then endpoint
		/// connection, then creating and configuring the core object, and only then the key
		/// decision.
		/// </summary>
		public PublicKeyCrypto(IContainer container, String rtk)
		{
			// Only when a container is supplied is this instance wrapped in a ContainerHandle and
			// added. Passing null skips registration entirely.
			if (container != null)
				container.Add(new ContainerHandle(this));

			// Runs before the core object exists, so the connection is in place by the time
			// PublicKeyCryptoFunction is constructed.
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

			// A SecureBlackboxErrorBase thrown anywhere in this block is swallowed. Construction
			// then continues, and every setter after the failing call is skipped.
			try
			{
		      syncObj = new Object();

			  obj = new Core.PublicKeyCryptoFunction(this, syncObj);
		      // SetDirty is the store behind FIPSMode. Seeding false and "SHA256" makes the
		      // starting values match the DefaultValue attributes on FIPSMode and HashAlgorithm,
		      // which the designer uses to decide what to serialize.
		      obj.SetDirty(false);
		      obj.SetHashAlgorithm("SHA256");
		      // Both encodings start as integer 0 and Scheme and SchemeParams start empty, giving
		      // each property a known initial value before any user assignment.
		      obj.SetInputEncoding(0);
		      obj.SetOutputEncoding(0);
		      obj.SetScheme("");
		      obj.SetSchemeParams("");
			}
			catch (Core.SecureBlackboxErrorBase) {}

			// When the feature check succeeds, the key is neither stored nor validated, and no
			// operation will ever call ValidateKey for this instance.
			if (Core.FeatureFlags.IsSupported())
			{
				rtk_pass = true;
				return;
			}

			// The key is validated at once. rtk_pass is set only after ValidateKey returns, so an
			// exception from it leaves the flag false and escapes the constructor. With a null key
			// and a failed feature check, the constructor ends with rtk null and rtk_pass false.
			if (rtk != null)
			{
				this.rtk = rtk;
				Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
				rtk_pass = true;
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);

				return;
			}
		}
 
		[DefaultValue("")]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[Browsable (false)]
		[Category("PublicKeyCrypto")]
		[Description ("Runtime license key (derived automatically from the development license).")]
		public String RuntimeLicense
		{
			// Resolves the key in this order: the cached rtk when non-empty, then RetrieveKey. Any
			// exception from retrieval is swallowed, so the getter itself never throws from that
			// step.
			get
			{
				if ((rtk != null) && (rtk.Length > 0))
					return rtk;

				try
				{
					// j is only the ref argument that RetrieveKey requires; its value after the
					// call is not used here.
					int j = 0;
					rtk = Core.RuntimeKeyStore.RetrieveKey(405, typeof(PublicKeyCrypto), ref j);
				}

				catch (Exception)
				{
				}

				// Only a non-empty retrieved key is pushed to the endpoint. An empty or null
				// result leaves the endpoint as it was.
				if (!String.IsNullOrEmpty(rtk))
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);

				// Never returns null. For example, when rtk is null and RetrieveKey throws, rtk
				// stays null and the getter returns "".
				if (rtk != null) return rtk;
				return "";
			}
			// The setter does not touch rtk_pass. A key assigned before the first operation is
			// validated there, but one assigned after a successful check is not validated again.
			set
			{
				// "-" is the one value that clears the key: it nulls rtk and sends the endpoint an
				// empty string.
				if (value == "-")
				{
					rtk = null;
					Neo.NeoOuterLayerEndpoint.SetRtk("");
					return;
				}

				// Null or empty values are ignored, leaving both rtk and the endpoint unchanged.
				// Any other string replaces rtk and is forwarded as is.
				if ((value != null) && (value.Length > 0))
				{
					rtk = (String) value;

				    Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
			}
		}

		[Description ("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		[Description ("Reports error information during a crypto operation.")]
		public event OnErrorHandler OnError;
		[Description ("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		/// <summary>
		/// Each Completed event is raised inside the worker task of its matching Async method, so
		/// handlers run on that task's thread rather than the caller's. Whether a handler is
		/// attached also decides if core errors fault the task.
		/// </summary>
		public event OnDecryptCompletedHandler DecryptCompleted;
		public event OnDecryptFileCompletedHandler DecryptFileCompleted;
		public event OnDecryptStreamCompletedHandler DecryptStreamCompleted;
		public event OnEncryptCompletedHandler EncryptCompleted;
		public event OnEncryptFileCompletedHandler EncryptFileCompleted;
		public event OnEncryptStreamCompletedHandler EncryptStreamCompleted;
		public event OnSignCompletedHandler SignCompleted;
		public event OnSignFileCompletedHandler SignFileCompleted;
		public event OnSignStreamCompletedHandler SignStreamCompleted;
		public event OnVerifyCompletedHandler VerifyCompleted;
		public event OnVerifyDetachedCompletedHandler VerifyDetachedCompleted;
		public event OnVerifyDetachedFileCompletedHandler VerifyDetachedFileCompleted;
		public event OnVerifyDetachedStreamCompletedHandler VerifyDetachedStreamCompleted;
		public event OnVerifyFileCompletedHandler VerifyFileCompleted;
		public event OnVerifyStreamCompletedHandler VerifyStreamCompleted;

		[Browsable (false)]
		[DesignerSerializationVisibilityAttribute (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[Description ("Gets or sets an object that can be used to synchronize access to this component.")]
		public Object SyncRoot
		{
			// Not stored in this class: both accessors go straight to the core object's context.
			get
			{
				return obj.GetContext();
			}
			set
			{
				obj.SetContext(value);
			}
		}

		#region Internal Event Handlers
		
		/// <summary>
		/// Builds the event args only when there is a subscriber. Charset comes from the core
		/// object's GetName.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, String id, Object sbbObj)
		{
			if (OnSupercoreIntercept != null)
			{
				PublicKeyCryptoSupercoreInterceptEventArgs e = new PublicKeyCryptoSupercoreInterceptEventArgs();
				e.Charset = (String) obj.GetName();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				// An exception from the handler is wrapped with error code -1 and offered to
				// OnError, then recorded on the core object with SetError. The exception does not
				// propagate out of this method.
				try
				{
					OnSupercoreIntercept(this, e);
				}
				catch (Exception ee2)
				{
					Core.SecureBlackboxErrorBase e2 = new Core.SecureBlackboxErrorBase(ee2,-1,"An unhandled error occurred in the SupercoreIntercept event handler: " + ee2.Message);
					if (OnError != null)
					{
						PublicKeyCryptoErrorEventArgs e4 = new PublicKeyCryptoErrorEventArgs();
						e4._ErrorCode = e2.GetErrorCode();
						e4._Description = (String) e2.GetDescription();
						OnError(this, e4);
					}
					obj.SetError(e2);
				}
			}
	   }
		
	   /// <summary>
	   /// Same shape as the intercept path, except that a failing Error handler is not sent back to
	   /// OnError. That would only call the same failing handler again. The wrapped error is just
	   /// stored with SetError.
	   /// </summary>
	   [EditorBrowsable(EditorBrowsableState.Never)]
	   public void FireError(int errorCode, String description)
	   {
			if (OnError != null)
			{
				PublicKeyCryptoErrorEventArgs e = new PublicKeyCryptoErrorEventArgs();
				e.Charset = (String) obj.GetName();
				e._ErrorCode = errorCode;
				e._Description = description;
				try
				{
					OnError(this, e);
				}
				catch (Exception ee2)
				{
					Core.SecureBlackboxErrorBase e2 = new Core.SecureBlackboxErrorBase(ee2,-1,"An unhandled error occurred in the Error event handler: " + ee2.Message);
					obj.SetError(e2);
				}
			}
	   }
		
		/// <summary>
		/// Forwards an event ID and parameter string unchanged. A handler exception is wrapped with
		/// code -1, reported through OnError when subscribed, and stored with SetError.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(String eventID, String eventParam)
		{
			if (OnNotification != null)
			{
				PublicKeyCryptoNotificationEventArgs e = new PublicKeyCryptoNotificationEventArgs();
				e.Charset = (String) obj.GetName();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try
				{
					OnNotification(this, e);
				}
				catch (Exception ee2)
				{
					Core.SecureBlackboxErrorBase e2 = new Core.SecureBlackboxErrorBase(ee2,-1,"An unhandled error occurred in the Notification event handler: " + ee2.Message);
					if (OnError != null)
					{
						PublicKeyCryptoErrorEventArgs e4 = new PublicKeyCryptoErrorEventArgs();
						e4._ErrorCode = e2.GetErrorCode();
						e4._Description = (String) e2.GetDescription();
						OnError(this, e4);
					}
					obj.SetError(e2);
				}
			}
		}
		
		#endregion

		#region Properties

		[Browsable (true)]
		[Category("PublicKeyCrypto")]
		[Description ("Provides a container for JSON settings.")]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public JWSettings JsonDetails
		{
			// Each read builds a new JWSettings wrapper around the core headers object. It returns
			// null when the core object has none.
			get
			{
				try
				{
					Core.JwsSettingsStore jsonObj = (Core.JwsSettingsStore) obj.GetHeaders();
					return jsonObj != null ? new JWSettings(jsonObj) : null;
				}
				catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); }
			}
		}
		
		/// <summary>
		/// Always false, so the designer never writes JsonDetails even though its visibility is set
		/// to Content.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeJsonDetails() 
		{
		    return false;
	    }
		
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[Browsable (false)]
		[Category("PublicKeyCrypto")]
		[Description ("The key to employ for the crypto operation.")]
		public CryptoKey Key
		{
			// Each read wraps the core key in a new CryptoKey. A null core key gives null.
			get
			{
				try
				{
					Core.CryptoKey2 jsonObj = (Core.CryptoKey2) obj.GetKey();
					return jsonObj != null ? new CryptoKey(jsonObj) : null;
				}
				catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); }
			}
			// Assigning null passes null to SetKey. Otherwise the wrapper is unwrapped and the
			// core key object is handed over.
			set
			{
				try
				{  obj.SetKey(value != null ? value.Unwrap() : null);  }
				catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
			}
		}
		
		/// <summary>
		/// The key is serialized only while one is set. This goes through the Key getter, which
		/// builds a wrapper and can throw the converted exception.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeKey() 
		{
		    return Key != null;
	    }
		
		[ReadOnly(true)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[Browsable (false)]
		[Category("PublicKeyCrypto")]
		[Description ("Returns true if the crypto object can be used for encryption.")]
		public bool CanEncrypt
		{
			// Asks the core object on every read, so the answer follows the current Key, Scheme
			// and related settings.
			get
			{
				try
				{  return (bool)obj.CanEncrypt();  }
				catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); }
			}
		}
		
		
		[ReadOnly(true)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[Browsable (false)]
		[Category("PublicKeyCrypto")]
		[Description ("Returns true if the crypto object is capable of data signing.")]
		public bool CanSign
		{
			// Evaluated by the core object on every read, like CanEncrypt.
			get
			{
				try
				{  return (bool)obj.CanSign();  }
				catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); }
			}
		}
		
		[DefaultValue(false)]
		[Browsable (true)]
		[Category("PublicKeyCrypto")]
		[Description ("Reserved.")]
		public bool FIPSMode
		{
			// Stored in the core object through GetDirty/SetDirty, the same setter the constructor
			// seeds with false.
			get
			{
				try
				{  return (bool)obj.GetDirty();  }
				catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); }
			}
			set
			{
				try
				{  obj.SetDirty(value);  }
				catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
			}
		}
		
		[DefaultValue("SHA256")]
		[Browsable (true)]
		[Category("PublicKeyCrypto")]
		[Description ("The hash algorithm to be used during the crypto operation.")]
		public String HashAlgorithm
		{
			// Pass-through to the core object. The string is not checked here, so the core object
			// handles any name it does not support.
			get
			{
				try
				{  return (String)obj.GetHashAlgorithm();  }
				catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); }
			}
			set
			{
				try
				{  obj.SetHashAlgorithm((String) value);  }
				catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
			}
		}
		
		
		[DefaultValue(PublicKeyCryptoInputEncodings.cetDefault)]
		[Browsable (true)]
		[Category("PublicKeyCrypto")]
		[Description ("The encoding to apply to the input data.")]
		public PublicKeyCryptoInputEncodings InputEncoding
		{
			// The core integer is cast straight to the enum. C# does not check enum casts, so a
			// core value with no matching member (say 7) would come back as
			// (PublicKeyCryptoInputEncodings)7.
			get
			{
				try
				{  return (PublicKeyCryptoInputEncodings)(int) obj.GetInputEncoding();  }
				catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); }
			}
			set
			{
				// The enum goes to the core object as its underlying int.
				try
				{  obj.SetInputEncoding((int) value);  }
				catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
			}
		}
		
		[DefaultValue(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[Browsable (false)]
		[Category("PublicKeyCrypto")]
		[Description ("Indicates whether the input data contains the hash or the actual data.")]
		public bool InputIsHash
		{
			// Plain pass-through of the core flag.
			get
			{
				try
				{  return (bool)obj.GetInputIsHash();  }
				catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); }
			}
			set
			{
				try
				{  obj.SetInputIsHash((bool) value);  }
				catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
			}
		}
		
		
		[DefaultValue(PublicKeyCryptoOutputEncodings.cetDefault)]
		[Browsable (true)]
		[Category("PublicKeyCrypto")]
		[Description ("The encoding type to apply to the output data.")]
		public PublicKeyCryptoOutputEncodings OutputEncoding
		{
			// Same unchecked int-to-enum conversion as InputEncoding, applied to the output side.
			get
			{
				try
				{  return (PublicKeyCryptoOutputEncodings)(int) obj.GetOutputEncoding();  }
				catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); }
			}
			set
			{
				try
				{  obj.SetOutputEncoding((int) value);  }
				catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
			}
		}
		
		[DefaultValue("")]
		[Browsable (true)]
		[Category("PublicKeyCrypto")]
		[Description ("The algorithm scheme to use.")]
		public String Scheme
		{
			// Scheme and SchemeParams start empty from the constructor and are sent to the core
			// object unchanged on assignment.
			get
			{
				try
				{  return (String)obj.GetScheme();  }
				catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); }
			}
			set
			{
				try
				{  obj.SetScheme((String) value);  }
				catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
			}
		}
		
		[DefaultValue("")]
		[Browsable (true)]
		[Category("PublicKeyCrypto")]
		[Description ("The algorithm scheme parameters to employ.")]
		public String SchemeParams
		{
			get
			{
				try
				{  return (String)obj.GetSchemeParams();  }
				catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); }
			}
			set
			{
				try
				{  obj.SetSchemeParams((String) value);  }
				catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
			}
		}
		
		[ReadOnly(true)]
		[DefaultValue(PublicKeyCryptoSignatureValidationResults.svtValid)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[Browsable (false)]
		[Category("PublicKeyCrypto")]
		[Description ("The signature validation result.")]
		public PublicKeyCryptoSignatureValidationResults SignatureValidationResult
		{
			// Read-only. The core integer is cast without a range check, in the same way as the
			// encodings.
			get
			{
				try
				{  return (PublicKeyCryptoSignatureValidationResults)(int) obj.GetValidationResult();  }
				catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); }
			}
		}
		#endregion

		/* Methods */

		public String Config(String configurationString)
		{
		    // Every operation method opens with this lazy check, validating whatever rtk holds at
		    // call time. When ValidateKey throws, rtk_pass stays false, so the next call tries
		    // again.
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }
		// "NodeID" is answered locally with an exact, case-sensitive match and never reaches
		// HandleConfig. For example, "nodeid" is passed to the core object.
		if (configurationString == "NodeID") {
			return NodeInfo.NodeIdentity.GetNodeId();
		}
		
			// Every other configuration string is sent to HandleConfig, and its result is returned
			// as a string.
			try
			{  return (String) obj.HandleConfig((String) configurationString);  }
			catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
		}

		public byte[] Decrypt(byte[] buffer)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }
		
			// Synchronous form. It runs on the caller's thread and does not look at
			// asyncMethodName, so it does not wait for a pending async call on the same core
			// object.
			try
			{  return (byte[]) obj.Decrypt((byte[]) buffer);  }
			catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
		}

		public System.Threading.Tasks.Task<byte[]> DecryptAsync(byte[] buffer)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }

			// The name is claimed before the task is started. A second Async call made right after
			// this one, from any method, therefore fails with InvalidOperationException until the
			// first task's finally block runs.
			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

			asyncMethodName = "DecryptAsync";

			// Task.Factory.StartNew queues the lambda on the default scheduler. buffer is captured
			// by reference, so changes the caller makes to it before the task runs are seen by
			// Decrypt.
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxErrorBase exception = null;
				byte[] retVal = null;

				try
				{
					retVal = (byte[]) obj.Decrypt((byte[]) buffer);
				}
				catch (Core.SecureBlackboxErrorBase e)
				{
					// Library errors are recorded here for the completion event; without a
					// completion handler they are rethrown, so the returned task faults. Any other
					// exception type also escapes the lambda and faults the task.
					exception = e; 
					if (DecryptCompleted == null) throw new SecureBlackboxPublicKeyCryptoException(e);
				} finally {
					// The name is cleared before the Completed event is raised, so a handler can
					// start the next async call from inside the event.
					asyncMethodName = "";
					if (DecryptCompleted != null)
					{
						PublicKeyCryptoAsyncCompletedEventArgs p = new PublicKeyCryptoAsyncCompletedEventArgs();
						// On success ErrorCode and Description keep their defaults. Only a caught
						// core error fills them in.
						if (exception != null)
						{
							p._ErrorCode = exception.GetErrorCode();
							p._Description = exception.GetDescription();
						}
						DecryptCompleted(this, p);
					}
				}

				// When a handler is attached and the core call failed, retVal is still null, so
				// the task completes normally with null instead of faulting.
				return retVal;
			});
		}

		/// <summary>
		/// Synchronous file form. Both paths go to the core object unchanged.
		/// </summary>
		public void DecryptFile(String sourceFile, String destFile)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }
		
			try
			{  obj.DecryptFile((String) sourceFile, (String) destFile);  }
			catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
		}

		/// <summary>
		/// Same single-pending-call rule and error routing as DecryptAsync, but the task carries no
		/// result.
		/// </summary>
		public System.Threading.Tasks.Task DecryptFileAsync(String sourceFile, String destFile)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }

			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

			asyncMethodName = "DecryptFileAsync";

			// With DecryptFileCompleted attached, a core error does not fault the task. The error
			// code and description go into the event args instead.
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxErrorBase exception = null;

				try
				{
					obj.DecryptFile((String) sourceFile, (String) destFile);
				}
				catch (Core.SecureBlackboxErrorBase e)
				{
					exception = e; 
					if (DecryptFileCompleted == null) throw new SecureBlackboxPublicKeyCryptoException(e);
				} finally {
					asyncMethodName = "";
					if (DecryptFileCompleted != null)
					{
						PublicKeyCryptoAsyncCompletedEventArgs p = new PublicKeyCryptoAsyncCompletedEventArgs();
						if (exception != null)
						{
							p._ErrorCode = exception.GetErrorCode();
							p._Description = exception.GetDescription();
						}
						DecryptFileCompleted(this, p);
					}
				}
			});
		}

		/// <summary>
		/// The streams are passed through as given. Their position and ownership stay with the
		/// caller and the core object.
		/// </summary>
		public void DecryptStream(Stream sourceStream, Stream destStream)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }
		
			try
			{  obj.DecryptStream((Stream) sourceStream, (Stream) destStream);  }
			catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
		}

		/// <summary>
		/// Stream variant of the async pattern. Both streams must stay usable until the task has
		/// finished, because they are used on the worker thread.
		/// </summary>
		public System.Threading.Tasks.Task DecryptStreamAsync(Stream sourceStream, Stream destStream)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }

			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

			asyncMethodName = "DecryptStreamAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxErrorBase exception = null;

				try
				{
					obj.DecryptStream((Stream) sourceStream, (Stream) destStream);
				}
				catch (Core.SecureBlackboxErrorBase e)
				{
					exception = e; 
					if (DecryptStreamCompleted == null) throw new SecureBlackboxPublicKeyCryptoException(e);
				} finally {
					asyncMethodName = "";
					if (DecryptStreamCompleted != null)
					{
						PublicKeyCryptoAsyncCompletedEventArgs p = new PublicKeyCryptoAsyncCompletedEventArgs();
						if (exception != null)
						{
							p._ErrorCode = exception.GetErrorCode();
							p._Description = exception.GetDescription();
						}
						DecryptStreamCompleted(this, p);
					}
				}
			});
		}

		/// <summary>
		/// Generic action entry point. Both strings go to the core object unchanged and its string
		/// result is returned.
		/// </summary>
		public String DoAction(String actionID, String actionParams)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }
		
			try
			{  return (String) obj.DoAction((String) actionID, (String) actionParams);  }
			catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
		}

		/// <summary>
		/// Synchronous encryption of an in-memory buffer. The result comes straight from the core
		/// object.
		/// </summary>
		public byte[] Encrypt(byte[] buffer)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }
		
			try
			{  return (byte[]) obj.Encrypt((byte[]) buffer);  }
			catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
		}

		/// <summary>
		/// Same flow as DecryptAsync. When EncryptCompleted is attached and the core call fails,
		/// the task resolves to null.
		/// </summary>
		public System.Threading.Tasks.Task<byte[]> EncryptAsync(byte[] buffer)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }

			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

			asyncMethodName = "EncryptAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxErrorBase exception = null;
				byte[] retVal = null;

				try
				{
					retVal = (byte[]) obj.Encrypt((byte[]) buffer);
				}
				catch (Core.SecureBlackboxErrorBase e)
				{
					exception = e; 
					if (EncryptCompleted == null) throw new SecureBlackboxPublicKeyCryptoException(e);
				} finally {
					asyncMethodName = "";
					if (EncryptCompleted != null)
					{
						PublicKeyCryptoAsyncCompletedEventArgs p = new PublicKeyCryptoAsyncCompletedEventArgs();
						if (exception != null)
						{
							p._ErrorCode = exception.GetErrorCode();
							p._Description = exception.GetDescription();
						}
						EncryptCompleted(this, p);
					}
				}

				return retVal;
			});
		}

		/// <summary>
		/// File form of Encrypt with source and destination paths passed straight through.
		/// </summary>
		public void EncryptFile(String sourceFile, String destFile)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }
		
			try
			{  obj.EncryptFile((String) sourceFile, (String) destFile);  }
			catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
		}

		/// <summary>
		/// Only one Async call of any kind can be pending per instance, so this fails while, for
		/// example, a DecryptStreamAsync is still running.
		/// </summary>
		public System.Threading.Tasks.Task EncryptFileAsync(String sourceFile, String destFile)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }

			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

			asyncMethodName = "EncryptFileAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxErrorBase exception = null;

				try
				{
					obj.EncryptFile((String) sourceFile, (String) destFile);
				}
				catch (Core.SecureBlackboxErrorBase e)
				{
					exception = e; 
					if (EncryptFileCompleted == null) throw new SecureBlackboxPublicKeyCryptoException(e);
				} finally {
					asyncMethodName = "";
					if (EncryptFileCompleted != null)
					{
						PublicKeyCryptoAsyncCompletedEventArgs p = new PublicKeyCryptoAsyncCompletedEventArgs();
						if (exception != null)
						{
							p._ErrorCode = exception.GetErrorCode();
							p._Description = exception.GetDescription();
						}
						EncryptFileCompleted(this, p);
					}
				}
			});
		}

		/// <summary>
		/// Stream form of Encrypt.
		/// </summary>
		public void EncryptStream(Stream sourceStream, Stream destStream)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }
		
			try
			{  obj.EncryptStream((Stream) sourceStream, (Stream) destStream);  }
			catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
		}

		/// <summary>
		/// EncryptStreamCompleted fires from the worker thread after asyncMethodName is cleared, on
		/// both success and failure.
		/// </summary>
		public System.Threading.Tasks.Task EncryptStreamAsync(Stream sourceStream, Stream destStream)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }

			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

			asyncMethodName = "EncryptStreamAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxErrorBase exception = null;

				try
				{
					obj.EncryptStream((Stream) sourceStream, (Stream) destStream);
				}
				catch (Core.SecureBlackboxErrorBase e)
				{
					exception = e; 
					if (EncryptStreamCompleted == null) throw new SecureBlackboxPublicKeyCryptoException(e);
				} finally {
					asyncMethodName = "";
					if (EncryptStreamCompleted != null)
					{
						PublicKeyCryptoAsyncCompletedEventArgs p = new PublicKeyCryptoAsyncCompletedEventArgs();
						if (exception != null)
						{
							p._ErrorCode = exception.GetErrorCode();
							p._Description = exception.GetDescription();
						}
						EncryptStreamCompleted(this, p);
					}
				}
			});
		}

		/// <summary>
		/// Delegates to the core Reset. It does not touch asyncMethodName, rtk or rtk_pass.
		/// </summary>
		public void Reset()
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }
		
			try
			{  obj.Reset();  }
			catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
		}

		/// <summary>
		/// detached is forwarded as given. The returned bytes are whatever the core signing
		/// produces for that mode.
		/// </summary>
		public byte[] Sign(byte[] buffer, bool detached)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }
		
			try
			{  return (byte[]) obj.Sign((byte[]) buffer, (bool) detached);  }
			catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
		}

		/// <summary>
		/// Same pattern as the other buffer-returning Async methods. The task result is null when a
		/// handler is attached and the core call fails.
		/// </summary>
		public System.Threading.Tasks.Task<byte[]> SignAsync(byte[] buffer, bool detached)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }

			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

			asyncMethodName = "SignAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxErrorBase exception = null;
				byte[] retVal = null;

				try
				{
					retVal = (byte[]) obj.Sign((byte[]) buffer, (bool) detached);
				}
				catch (Core.SecureBlackboxErrorBase e)
				{
					exception = e; 
					if (SignCompleted == null) throw new SecureBlackboxPublicKeyCryptoException(e);
				} finally {
					asyncMethodName = "";
					if (SignCompleted != null)
					{
						PublicKeyCryptoAsyncCompletedEventArgs p = new PublicKeyCryptoAsyncCompletedEventArgs();
						if (exception != null)
						{
							p._ErrorCode = exception.GetErrorCode();
							p._Description = exception.GetDescription();
						}
						SignCompleted(this, p);
					}
				}

				return retVal;
			});
		}

		/// <summary>
		/// detached is passed through with the two paths.
		/// </summary>
		public void SignFile(String sourceFile, String destFile, bool detached)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }
		
			try
			{  obj.SignFile((String) sourceFile, (String) destFile, (bool) detached);  }
			catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
		}

		/// <summary>
		/// File signing on a worker task, reporting through SignFileCompleted.
		/// </summary>
		public System.Threading.Tasks.Task SignFileAsync(String sourceFile, String destFile, bool detached)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }

			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

			asyncMethodName = "SignFileAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxErrorBase exception = null;

				try
				{
					obj.SignFile((String) sourceFile, (String) destFile, (bool) detached);
				}
				catch (Core.SecureBlackboxErrorBase e)
				{
					exception = e; 
					if (SignFileCompleted == null) throw new SecureBlackboxPublicKeyCryptoException(e);
				} finally {
					asyncMethodName = "";
					if (SignFileCompleted != null)
					{
						PublicKeyCryptoAsyncCompletedEventArgs p = new PublicKeyCryptoAsyncCompletedEventArgs();
						if (exception != null)
						{
							p._ErrorCode = exception.GetErrorCode();
							p._Description = exception.GetDescription();
						}
						SignFileCompleted(this, p);
					}
				}
			});
		}

		/// <summary>
		/// Stream signing. The detached flag is forwarded unchanged.
		/// </summary>
		public void SignStream(Stream sourceStream, Stream destStream, bool detached)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }
		
			try
			{  obj.SignStream((Stream) sourceStream, (Stream) destStream, (bool) detached);  }
			catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
		}

		/// <summary>
		/// Stream signing on a worker task. Both streams stay in use until SignStreamCompleted
		/// fires or the task faults.
		/// </summary>
		public System.Threading.Tasks.Task SignStreamAsync(Stream sourceStream, Stream destStream, bool detached)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }

			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

			asyncMethodName = "SignStreamAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxErrorBase exception = null;

				try
				{
					obj.SignStream((Stream) sourceStream, (Stream) destStream, (bool) detached);
				}
				catch (Core.SecureBlackboxErrorBase e)
				{
					exception = e; 
					if (SignStreamCompleted == null) throw new SecureBlackboxPublicKeyCryptoException(e);
				} finally {
					asyncMethodName = "";
					if (SignStreamCompleted != null)
					{
						PublicKeyCryptoAsyncCompletedEventArgs p = new PublicKeyCryptoAsyncCompletedEventArgs();
						if (exception != null)
						{
							p._ErrorCode = exception.GetErrorCode();
							p._Description = exception.GetDescription();
						}
						SignStreamCompleted(this, p);
					}
				}
			});
		}

		/// <summary>
		/// Returns the byte array the core Verify gives back for the supplied buffer.
		/// </summary>
		public byte[] Verify(byte[] buffer)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }
		
			try
			{  return (byte[]) obj.Verify((byte[]) buffer);  }
			catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
		}

		/// <summary>
		/// Buffer-returning async verification. A failed core call with VerifyCompleted attached
		/// resolves the task to null.
		/// </summary>
		public System.Threading.Tasks.Task<byte[]> VerifyAsync(byte[] buffer)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }

			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

			asyncMethodName = "VerifyAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxErrorBase exception = null;
				byte[] retVal = null;

				try
				{
					retVal = (byte[]) obj.Verify((byte[]) buffer);
				}
				catch (Core.SecureBlackboxErrorBase e)
				{
					exception = e; 
					if (VerifyCompleted == null) throw new SecureBlackboxPublicKeyCryptoException(e);
				} finally {
					asyncMethodName = "";
					if (VerifyCompleted != null)
					{
						PublicKeyCryptoAsyncCompletedEventArgs p = new PublicKeyCryptoAsyncCompletedEventArgs();
						if (exception != null)
						{
							p._ErrorCode = exception.GetErrorCode();
							p._Description = exception.GetDescription();
						}
						VerifyCompleted(this, p);
					}
				}

				return retVal;
			});
		}

		/// <summary>
		/// Returns nothing. Any result has to be read back from the component afterwards, and a
		/// core error surfaces as the converted exception.
		/// </summary>
		public void VerifyDetached(byte[] signedData, byte[] signature)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }
		
			try
			{  obj.VerifyDetached((byte[]) signedData, (byte[]) signature);  }
			catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
		}

		/// <summary>
		/// Async form of VerifyDetached. Both arrays are captured by reference for the worker task.
		/// </summary>
		public System.Threading.Tasks.Task VerifyDetachedAsync(byte[] signedData, byte[] signature)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }

			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

			asyncMethodName = "VerifyDetachedAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxErrorBase exception = null;

				try
				{
					obj.VerifyDetached((byte[]) signedData, (byte[]) signature);
				}
				catch (Core.SecureBlackboxErrorBase e)
				{
					exception = e; 
					if (VerifyDetachedCompleted == null) throw new SecureBlackboxPublicKeyCryptoException(e);
				} finally {
					asyncMethodName = "";
					if (VerifyDetachedCompleted != null)
					{
						PublicKeyCryptoAsyncCompletedEventArgs p = new PublicKeyCryptoAsyncCompletedEventArgs();
						if (exception != null)
						{
							p._ErrorCode = exception.GetErrorCode();
							p._Description = exception.GetDescription();
						}
						VerifyDetachedCompleted(this, p);
					}
				}
			});
		}

		/// <summary>
		/// The signed data and the signature come from two separate files.
		/// </summary>
		public void VerifyDetachedFile(String signedDataFile, String signatureFile)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }
		
			try
			{  obj.VerifyDetachedFile((String) signedDataFile, (String) signatureFile);  }
			catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
		}

		/// <summary>
		/// Reports through VerifyDetachedFileCompleted on the worker thread.
		/// </summary>
		public System.Threading.Tasks.Task VerifyDetachedFileAsync(String signedDataFile, String signatureFile)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }

			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

			asyncMethodName = "VerifyDetachedFileAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxErrorBase exception = null;

				try
				{
					obj.VerifyDetachedFile((String) signedDataFile, (String) signatureFile);
				}
				catch (Core.SecureBlackboxErrorBase e)
				{
					exception = e; 
					if (VerifyDetachedFileCompleted == null) throw new SecureBlackboxPublicKeyCryptoException(e);
				} finally {
					asyncMethodName = "";
					if (VerifyDetachedFileCompleted != null)
					{
						PublicKeyCryptoAsyncCompletedEventArgs p = new PublicKeyCryptoAsyncCompletedEventArgs();
						if (exception != null)
						{
							p._ErrorCode = exception.GetErrorCode();
							p._Description = exception.GetDescription();
						}
						VerifyDetachedFileCompleted(this, p);
					}
				}
			});
		}

		/// <summary>
		/// Two-stream form of VerifyDetached.
		/// </summary>
		public void VerifyDetachedStream(Stream signedDataStream, Stream signatureStream)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }
		
			try
			{  obj.VerifyDetachedStream((Stream) signedDataStream, (Stream) signatureStream);  }
			catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
		}

		/// <summary>
		/// Both streams are read on the worker thread until the task finishes.
		/// </summary>
		public System.Threading.Tasks.Task VerifyDetachedStreamAsync(Stream signedDataStream, Stream signatureStream)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }

			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

			asyncMethodName = "VerifyDetachedStreamAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxErrorBase exception = null;

				try
				{
					obj.VerifyDetachedStream((Stream) signedDataStream, (Stream) signatureStream);
				}
				catch (Core.SecureBlackboxErrorBase e)
				{
					exception = e; 
					if (VerifyDetachedStreamCompleted == null) throw new SecureBlackboxPublicKeyCryptoException(e);
				} finally {
					asyncMethodName = "";
					if (VerifyDetachedStreamCompleted != null)
					{
						PublicKeyCryptoAsyncCompletedEventArgs p = new PublicKeyCryptoAsyncCompletedEventArgs();
						if (exception != null)
						{
							p._ErrorCode = exception.GetErrorCode();
							p._Description = exception.GetDescription();
						}
						VerifyDetachedStreamCompleted(this, p);
					}
				}
			});
		}

		/// <summary>
		/// Takes a source and a destination path and hands both to the core VerifyFile.
		/// </summary>
		public void VerifyFile(String sourceFile, String destFile)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }
		
			try
			{  obj.VerifyFile((String) sourceFile, (String) destFile);  }
			catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
		}

		/// <summary>
		/// Same single-pending-call guard and Completed-event error routing as the other Async
		/// methods.
		/// </summary>
		public System.Threading.Tasks.Task VerifyFileAsync(String sourceFile, String destFile)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }

			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

			asyncMethodName = "VerifyFileAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxErrorBase exception = null;

				try
				{
					obj.VerifyFile((String) sourceFile, (String) destFile);
				}
				catch (Core.SecureBlackboxErrorBase e)
				{
					exception = e; 
					if (VerifyFileCompleted == null) throw new SecureBlackboxPublicKeyCryptoException(e);
				} finally {
					asyncMethodName = "";
					if (VerifyFileCompleted != null)
					{
						PublicKeyCryptoAsyncCompletedEventArgs p = new PublicKeyCryptoAsyncCompletedEventArgs();
						if (exception != null)
						{
							p._ErrorCode = exception.GetErrorCode();
							p._Description = exception.GetDescription();
						}
						VerifyFileCompleted(this, p);
					}
				}
			});
		}

		/// <summary>
		/// Stream form of Verify with source and destination streams.
		/// </summary>
		public void VerifyStream(Stream sourceStream, Stream destStream)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }
		
			try
			{  obj.VerifyStream((Stream) sourceStream, (Stream) destStream);  }
			catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxPublicKeyCryptoException(e); } 
		}

		/// <summary>
		/// This async method reports through VerifyStreamCompleted, the same way as the other async
		/// methods.
		/// </summary>
		public System.Threading.Tasks.Task VerifyStreamAsync(Stream sourceStream, Stream destStream)
		{
		    if (!rtk_pass)
		    {
		       Core.RuntimeKeyStore.ValidateKey(405, typeof(PublicKeyCrypto), rtk);
		       rtk_pass = true;
		    }

			if (!string.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

			asyncMethodName = "VerifyStreamAsync";

			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxErrorBase exception = null;

				try
				{
					obj.VerifyStream((Stream) sourceStream, (Stream) destStream);
				}
				catch (Core.SecureBlackboxErrorBase e)
				{
					exception = e; 
					if (VerifyStreamCompleted == null) throw new SecureBlackboxPublicKeyCryptoException(e);
				} finally {
					asyncMethodName = "";
					if (VerifyStreamCompleted != null)
					{
						PublicKeyCryptoAsyncCompletedEventArgs p = new PublicKeyCryptoAsyncCompletedEventArgs();
						if (exception != null)
						{
							p._ErrorCode = exception.GetErrorCode();
							p._Description = exception.GetDescription();
						}
						VerifyStreamCompleted(this, p);
					}
				}
			});
		}


		#region  IDisposable
		/// <summary>
		/// Cleanup runs only when disposing is true; a false argument does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				 MyDispose();
			}
		}

		/// <summary>
		/// lob is disposed and cleared, so a repeat call skips it. obj is not cleared, so every
		/// Dispose call reaches obj.Dispose.
		/// </summary>
		void MyDispose()
		{
			if (lob != null)
	        {
	            lob.Dispose();
	            lob = null;
	        }

			if (obj != null) obj.Dispose();
		}

		public void Dispose()
		{
			Dispose(true);
			// SuppressFinalize tells the runtime that cleanup is already done, so no finalizer
			// pass is needed for this object.
			GC.SuppressFinalize(this);
		}
		
		#endregion

		#region Delegates
		/// <summary>
		/// Every async completion delegate shares PublicKeyCryptoAsyncCompletedEventArgs, which
		/// carries the error code and description when the core call failed.
		/// </summary>
		public delegate void OnDecryptCompletedHandler(object sender, PublicKeyCryptoAsyncCompletedEventArgs e);
		public delegate void OnDecryptFileCompletedHandler(object sender, PublicKeyCryptoAsyncCompletedEventArgs e);
		public delegate void OnDecryptStreamCompletedHandler(object sender, PublicKeyCryptoAsyncCompletedEventArgs e);
		public delegate void OnEncryptCompletedHandler(object sender, PublicKeyCryptoAsyncCompletedEventArgs e);
		public delegate void OnEncryptFileCompletedHandler(object sender, PublicKeyCryptoAsyncCompletedEventArgs e);
		public delegate void OnEncryptStreamCompletedHandler(object sender, PublicKeyCryptoAsyncCompletedEventArgs e);
		/// <summary>
		/// OnErrorHandler and OnNotificationHandler are used by the Fire methods, not by the async
		/// completion path.
		/// </summary>
		public delegate void OnErrorHandler(object sender, PublicKeyCryptoErrorEventArgs e);
		public delegate void OnNotificationHandler(object sender, PublicKeyCryptoNotificationEventArgs e);
		public delegate void OnSignCompletedHandler(object sender, PublicKeyCryptoAsyncCompletedEventArgs e);
		public delegate void OnSignFileCompletedHandler(object sender, PublicKeyCryptoAsyncCompletedEventArgs e);
		public delegate void OnSignStreamCompletedHandler(object sender, PublicKeyCryptoAsyncCompletedEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, PublicKeyCryptoSupercoreInterceptEventArgs e);
		public delegate void OnVerifyCompletedHandler(object sender, PublicKeyCryptoAsyncCompletedEventArgs e);
		public delegate void OnVerifyDetachedCompletedHandler(object sender, PublicKeyCryptoAsyncCompletedEventArgs e);
		public delegate void OnVerifyDetachedFileCompletedHandler(object sender, PublicKeyCryptoAsyncCompletedEventArgs e);
		public delegate void OnVerifyDetachedStreamCompletedHandler(object sender, PublicKeyCryptoAsyncCompletedEventArgs e);
		public delegate void OnVerifyFileCompletedHandler(object sender, PublicKeyCryptoAsyncCompletedEventArgs e);
		public delegate void OnVerifyStreamCompletedHandler(object sender, PublicKeyCryptoAsyncCompletedEventArgs e);
		#endregion
	}
}
