/*
 * Exposes a JWE encrypt, decrypt and parse component that forwards nearly all state and work to a
 * ProcessingEngine created in the constructor. The constructor seeds the engine with defaults and
 * then runs a license check along one of three paths; later operations repeat a one-time runtime
 * key check. Property accessors pass values to and from the engine and rewrap EngineException as
 * IPWorksEncryptException. The engine calls back into the Fire methods, which raise events either
 * on the calling thread or through a SynchronizationContext, blocking until the handler finishes.
 * A LicenseProvider subclass and three JWS event-argument classes complete the file.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.IO;
using System.Text;
using System.Threading;

using XmlEncryption;
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.IPWorksEncrypt {
  /// <summary>
  /// The JWE component processes JWE messages.
  /// </summary>
  [DefaultEvent("OnRecipientInfo")]
  [LicenseProvider(typeof(JWEExtraValues))]
  public class JWE : System.ComponentModel.Component, IRecipientEvents { 
    /// <summary>
    /// Static, so every instance shares one token for LockContext and UnlockContext during the
    /// temporary runtime-context validation in the constructor.
    /// </summary>
    private static readonly object licenseManagerLock = new object ();
	private static object httpCtx = null;
	/// <summary>
	/// Returns the cached httpCtx, or else GetHttpContextBase's result, and turns any exception
	/// into null. Both sources yield null here, so the constructor's second license branch is not
	/// taken and it falls through to the plain Validate call.
	/// </summary>
	private static object GetHttpContext() {
	  try {
		return httpCtx ?? (GetHttpContextBase());
	  } catch { }
	  return null;
	}

	//stubbing the HttpContextBase class
	private static object GetHttpContextBase() { return null; }

    /// <summary>
    /// All property values live in this engine; apart from the license, the runtime key and the
    /// invoker, the component keeps no state of its own.
    /// </summary>
    private ProcessingEngine obj;
    /// <summary>
    /// This lock object is handed to the engine and is also the monitor that InvokeEvent locks and
    /// waits on, so event marshalling and the engine share it.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Runtime key; null means none has been supplied or derived yet.
    /// </summary>
    private string rtk;

    // these constructors are here for design-time licensing
    public JWE() : this(null, null) {}
    public JWE(String rtk) : this(null, rtk) {}
    public JWE(IContainer container) : this(container, null) {}

    /// <summary>
    /// Set only after CheckRuntimeKey returns, so a check that throws leaves it false and is tried
    /// again on the next call.
    /// </summary>
    private bool rtk_pass = false;
    /// <summary>
    /// The component is added to the container first, so the container disposes it. The engine
    /// setup runs in one try block: if any setter throws EngineException, the rest are skipped and
    /// the exception is swallowed.
    /// </summary>
    public JWE(IContainer container, String rtk) {
      if (container != null) container.Add(this);
      try {
        syncObj = new object();
        obj = new ProcessingEngine(this, syncObj);
        obj.SetRuntimeLicense("IPWorksEncrypt");
        obj.SetJDKVersion("9149");
        obj.SetContentEncryptionAlgorithm(0);
        obj.SetEncryptionAlgorithm(0);
        obj.SetInputFile("");
        obj.SetInputMessageB(new byte[0]);
        obj.SetKeyB(new byte[0]);
        obj.SetKeyId("");
        obj.SetKeyPassword("");
        obj.SetOutputFile("");
        obj.SetOverwrite(false);
      } catch (EngineException) {
      }
		// With an explicit key the check runs at once and has no try, so any exception from it
		// propagates out of the constructor.
		if (rtk != null) {
		  this.rtk = rtk;
		  RTKCheck();
		} else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
			// Locking on the LicenseManager type serializes the context swap across all instances
			// in the process.
			lock (typeof(LicenseManager)) {
        LicenseContext currentContext = LicenseManager.CurrentContext;
				try {
          LicenseManager.CurrentContext = new RuntimeLicenseContext();
          LicenseManager.LockContext(licenseManagerLock);
          LicenseManager.Validate(typeof(JWE), this);
				} catch (System.Exception) {
				} finally {
          LicenseManager.UnlockContext(licenseManagerLock);
          LicenseManager.CurrentContext = currentContext;
				}
			}
		} else {
		  // The license is kept so MyDispose can release it; any exception from Validate
		  // propagates out of the constructor.
		  lob = LicenseManager.Validate(typeof(JWE), this);
		}
    }

    /// <summary>
    /// Returns information about the assembly.
    /// </summary>
    [ DefaultValue("IPWorks Encrypt 2024 - www.vendor.example")]
    [ Description("Information about the component. Click to visit the product web page.")]
    [ ParenthesizePropertyName(true)]
    [ Editor(typeof(AboutJweTypeEditor), typeof(UITypeEditor)) ]
    public string About { 
      // The getter returns a fixed string, and the empty setter lets the designer assign the
      // property without any effect.
      get { return "IPWorks Encrypt 2024 [Build 9149]"; }
      set {}
    }

    [ Browsable(false) ]
    [ Category("JWE") ]
    [ Description("Runtime license key (derived automatically from the development license).")]
    [ DesignerSerializationVisibility(DesignerSerializationVisibility.Content) ]
    [ DefaultValue("") ]
    public string RuntimeLicense {
		// Returns a non-empty stored key as is; otherwise it asks LicenseHelper and caches the
		// result. A failure or null result returns "" and leaves rtk null, so the next read asks
		// again.
		get {
		  if (rtk != null && rtk.Length > 0) return rtk;
		  try {
			int runtimestate = 0;
			rtk = LicenseHelper.GetRuntimeKey(59, typeof(JWE), ref runtimestate);
		  }
		  catch (System.Exception) { }
		  return rtk ?? "";
		}
		// Null and empty values are ignored, so setting "" keeps the previous key. "-" is first
		// stored and then cleared to null, which makes the getter derive the key again.
		set { 
		  if (value != null && value.Length > 0) {
			rtk = value;
		  }
		  if (value == "-") rtk = null;
		}
	}

	/// <summary>
	/// Runs the helper check at most once per instance after a success. If rtk is still null, null
	/// is passed to the helper.
	/// </summary>
	private void RTKCheck() {
	  if (!rtk_pass) { 
	    LicenseHelper.CheckRuntimeKey(59, typeof(JWE), rtk);
		rtk_pass = true;
	  }
	}

    private License lob;
    /// <summary>
    /// The license is nulled after disposal, so a repeated Dispose does not release it twice. obj
    /// is not cleared, so each call reaches the engine's Dispose.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }

    /// <summary>
    /// finally makes sure base disposal runs even if releasing the license or the engine throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {MyDispose();}
      finally { base.Dispose(disposing); }
    }

    #region Events

    /// <summary>
    /// Fired when information is available about errors during data delivery.
    /// </summary>
    [Description("Fired when information is available about errors during data delivery.")]
    public event OnErrorHandler OnError;

    /// <summary>
    /// Called by the engine. Nothing is built without subscribers. Handlers are marshalled only
    /// when an invoker is set that is not the current context. A handler exception is stored as the
    /// engine's last error but is not passed to ReportEventError, which would raise OnError again.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        JWEErrorEventArgs e = new JWEErrorEventArgs();
        e.Charset = obj.GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;
		try {
			if (invoker != null && invoker != SynchronizationContext.Current) {
				InvokeEvent(OnError, e);
			} else OnError(this, e);
		}
        catch (Exception e2) {
          // The wrapped exception keeps the handler's exception as its cause, uses code -1, and
          // prefixes the message.
          EngineException exception = new EngineException(e2, -1, "An unhandled error occurred in the Error event handler: " + e2.Message);
          obj.SetLastError(exception);
        }
      }
    }

    /// <summary>
    /// Fires once for each JOSE header parameter.
    /// </summary>
    [Description("Fires once for each JOSE header parameter.")]
    public event OnHeaderParamHandler OnHeaderParam;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireHeaderParam(string name, string value, int dataType) {
      if (OnHeaderParam != null) {
        JWEHeaderParamEventArgs e = new JWEHeaderParamEventArgs();
        e.Charset = obj.GetCharset();
        e._Name = name;
        e._Value = value;
        e._DataType = dataType;
        try {
			if (invoker != null && invoker != SynchronizationContext.Current) {
				InvokeEvent(OnHeaderParam, e);
			} else OnHeaderParam(this, e);
		}
        catch (Exception e2) {
          EngineException exception = new EngineException(e2, -1, "An unhandled error occurred in the HeaderParam event handler: " + e2.Message);
		  ReportEventError(exception);
          obj.SetLastError(exception);
        }
      }
    }

    /// <summary>
    /// Fired with information about the recipient key of the encrypted message.
    /// </summary>
    [Description("Fired with information about the recipient key of the encrypted message.")]
    public event OnRecipientInfoHandler OnRecipientInfo;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRecipientInfo(string keyId, string algorithm) {
      if (OnRecipientInfo != null) {
        JWERecipientInfoEventArgs e = new JWERecipientInfoEventArgs();
        e.Charset = obj.GetCharset();
        e._KeyId = keyId;
        e._Algorithm = algorithm;
        try {
			if (invoker != null && invoker != SynchronizationContext.Current) {
				InvokeEvent(OnRecipientInfo, e);
			} else OnRecipientInfo(this, e);
		}
        catch (Exception e2) {
          EngineException exception = new EngineException(e2, -1, "An unhandled error occurred in the RecipientInfo event handler: " + e2.Message);
		  ReportEventError(exception);
          obj.SetLastError(exception);
        }
      }
    }

    #endregion
    // *** Event Helpers.
    private void ReportEventError(EngineException ce) {
        // Raises OnError directly on the current thread, never through the invoker, with Charset
        // left null. An exception from this handler escapes the Fire method's catch block before
        // SetLastError runs.
        if (OnError != null) {
            JWEErrorEventArgs errorEvent = new JWEErrorEventArgs();
            errorEvent._ErrorCode = ce.GetErrorCode();
            errorEvent._Description = ce.GetDescription();
            OnError(this, errorEvent);
        }
    }

    /// <summary>
    /// Null means event handlers run synchronously on whichever thread the engine raises them from.
    /// </summary>
    private SynchronizationContext invoker = null;

	/// <summary>
	/// If set to a valid Control, all event calls are synchronized through it.
	/// </summary>
	[ DefaultValue(null) ]
	[ Description("If set to a valid Control, all event calls are synchronized through it.")]
    [ Browsable(true) ]
	public SynchronizationContext InvokeThrough {
		get { return invoker; }
		set { invoker = value; }
	}
	
    /// <summary>
    /// Posts the handler to the invoker and polls every 10 ms under syncObj until the callback has
    /// run, so Post behaves like a blocking send. The Fire methods skip this when the invoker is
    /// the current context, because waiting there could stall a context that runs its callbacks on
    /// this same thread.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, Object onEventArgs) {
        lock(syncObj) {
            bool retVal = false;
            Exception handlerError = null;
            // retVal is set in finally, so the wait loop ends whether the handler returns or
            // throws. InnerException unwraps the TargetInvocationException that DynamicInvoke
            // adds.
            SendOrPostCallback eventCallback = delegate {
                try {
                    onEventDelegate.DynamicInvoke(new Object[] {this, onEventArgs});
                } catch (Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
                    retVal = true;
                }
            };

            invoker.Post(eventCallback, null);

            while(!retVal)
                ThreadWaiter.Wait(syncObj, 10);
            // The handler's exception is rethrown on the engine's thread, where the calling Fire
            // method's catch turns it into an EngineException.
            if (handlerError != null) throw handlerError;
        }       
    }

    #region Properties

    /// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
    [ Browsable(false) ]
    [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
    [ Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      // Reads and replaces the engine's sync object. InvokeEvent keeps locking the syncObj field
      // regardless of what is set here.
      get { return obj.GetSyncObject(); }
      set { obj.SetSyncObject(value); }
    }

    /// <summary>
    /// The certificate used for encryption or decryption.
    /// </summary>
	[Browsable(true)]
    [ Category("JWE") ]
    [ Description("The certificate used for encryption or decryption.")]
    [ DesignerSerializationVisibility(DesignerSerializationVisibility.Content) ]
    [ Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor)) ]
    public Certificate Certificate {
      // Builds a new Certificate wrapper around the engine's handle on every read, or returns null
      // when the engine has none.
      get {
        try {
          CertificateHandle sPtr = obj.GetCertificate();
          return sPtr == null ? null : new Certificate(sPtr);
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
      set {
        try {
          // Passes the unwrapped handle down; null clears the engine's certificate.
          obj.SetCertificate(value == null ? null : value.Unwrap());
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
    }

    /// <summary>
    /// Makes the designer serialize Certificate only when one is set, since no DefaultValue can
    /// describe a certificate.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeCertificate() { 
      return this.Certificate != null;    
    }

    /// <summary>
    /// The algorithm used to encrypt the content.
    /// </summary>
    [Browsable(true)]
    [ DefaultValue(JWEContentEncryptionAlgorithms.ceaA128CBC_HS256) ]
    [ Category("JWE") ]
    [ Description("The algorithm used to encrypt the content.")]
    [ DesignerSerializationVisibility(DesignerSerializationVisibility.Visible) ]
    public JWEContentEncryptionAlgorithms ContentEncryptionAlgorithm {
      // The engine's integer is cast straight to the enum with no range check; the setter below
      // sends the enum's integer value.
      get {
        try {
          return (JWEContentEncryptionAlgorithms)obj.GetContentEncryptionAlgorithm();
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
      set {
        try {
          obj.SetContentEncryptionAlgorithm((int)value);
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
    }

    /// <summary>
    /// The key encryption algorithm.
    /// </summary>
    [Browsable(true)]
    [ DefaultValue(JWEEncryptionAlgorithms.eaRSA1_5) ]
    [ Category("JWE") ]
    [ Description("The key encryption algorithm.")]
    [ DesignerSerializationVisibility(DesignerSerializationVisibility.Visible) ]
    public JWEEncryptionAlgorithms EncryptionAlgorithm {
      get {
        try {
          return (JWEEncryptionAlgorithms)obj.GetEncryptionAlgorithm();
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
      set {
        try {
          obj.SetEncryptionAlgorithm((int)value);
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
    }

    /// <summary>
    /// The JOSE header parameters.
    /// </summary>
    [Browsable(false)]
    [ Category("JWE") ]
    [ Description("The JOSE header parameters.")]
    [ DesignerSerializationVisibility(DesignerSerializationVisibility.Content) ]
    public HeaderParamList HeaderParams {
      get {
        try {
          // Each read returns a new list wrapper over the engine's current header parameter
          // collection.
          return new HeaderParamList(obj.GetHeaderParams(), false);
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
    }

    /// <summary>
    /// The file to process.
    /// </summary>
    [Browsable(true)]
    [ DefaultValue("") ]
    [ Category("JWE") ]
    [ Description("The file to process.")]
    [ DesignerSerializationVisibility(DesignerSerializationVisibility.Visible) ]
    public string InputFile {
      get {
        try {
          return obj.GetInputFile();
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
      set {
        try {
          obj.SetInputFile(value);
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
    }

    /// <summary>
    /// The message to process.
    /// </summary>
    [Browsable(false)]
    [ Category("JWE") ]
    [ Description("The message to process.")]
    [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
    public byte[] InputMessageB {
      get {
        try {
          return obj.GetInputMessageB();
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
      // The array is cloned, so later changes by the caller to its own array do not reach the
      // engine; null passes through.
      set {
        try {
          obj.SetInputMessageB((byte[])(value == null ? null : ((byte[])((byte[])value).Clone())));
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
    }

    /// <summary>
    /// The message to process.
    /// </summary>
    [Browsable(true)]
    [ DefaultValue("") ]
    [ Category("JWE") ]
    [ Description("The message to process.")]
    public string InputMessage {
      // Text is decoded and encoded with the engine's charset, so a round trip keeps only the
      // characters that charset can represent.
      get {
        try {
          return StringCodec.Decode(obj.GetInputMessageB(), obj.GetCharset());
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
      set {
        try {
          obj.SetInputMessageB(StringCodec.Encode(value, obj.GetCharset()));
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
    }

    /// <summary>
    /// The message to process.
    /// </summary>
    /// <param name="value"></param>
    /// <param name="offset"></param>
    /// <param name="length"></param>
    public void SetInputMessage(byte[] value, int offset, int length) {
      try {
        // Copies a slice: offset 2 and length 3 of a 10-byte array store bytes 2, 3 and 4.
        obj.SetInputMessageB(ByteArrayHelper.CopyBytes(value, offset, length));
      } catch (EngineException ex) {
        throw new IPWorksEncryptException(ex, "JWE");
      }
    }

    /// <summary>
    /// The secret key for the AES algorithm.
    /// </summary>
    [Browsable(false)]
    [ Category("JWE") ]
    [ Description("The secret key for the AES algorithm.")]
    [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
    public byte[] KeyB {
      get {
        try {
          return obj.GetKeyB();
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
      set {
        try {
          // Cloned for the same reason as InputMessageB, so the engine's key does not change when
          // the caller reuses its buffer.
          obj.SetKeyB((byte[])(value == null ? null : ((byte[])((byte[])value).Clone())));
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
    }

    /// <summary>
    /// The secret key for the AES algorithm.
    /// </summary>
    [Browsable(true)]
    [ DefaultValue("") ]
    [ Category("JWE") ]
    [ Description("The secret key for the AES algorithm.")]
    public string Key {
      get {
        try {
          return StringCodec.Decode(obj.GetKeyB(), obj.GetCharset());
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
      set {
        try {
          // The key text is turned into bytes with the engine's charset, so the same string gives
          // different key bytes under different charsets.
          obj.SetKeyB(StringCodec.Encode(value, obj.GetCharset()));
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
    }

    /// <summary>
    /// The secret key for the AES algorithm.
    /// </summary>
    /// <param name="value"></param>
    /// <param name="offset"></param>
    /// <param name="length"></param>
    public void SetKey(byte[] value, int offset, int length) {
      try {
        // Stores only the given slice of the buffer as the key bytes.
        obj.SetKeyB(ByteArrayHelper.CopyBytes(value, offset, length));
      } catch (EngineException ex) {
        throw new IPWorksEncryptException(ex, "JWE");
      }
    }

    /// <summary>
    /// The Id of the key used to encrypt the message.
    /// </summary>
	[Browsable(true)]
	[ DefaultValue("") ]
    [ Category("JWE") ]
    [ Description("The Id of the key used to encrypt the message.")]
    [ DesignerSerializationVisibility(DesignerSerializationVisibility.Visible) ]
    public string KeyId {
      get {
        try {
          return obj.GetKeyId();
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
      set {
        try {
          obj.SetKeyId(value);
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
    }

	[Browsable(true)]
	[ DefaultValue("") ]
    [ Category("JWE") ]
    [ Description("The key password used in the PBES algorithm.")]
    [ DesignerSerializationVisibility(DesignerSerializationVisibility.Visible) ]
    public string KeyPassword {
      get {
        try {
          return obj.GetKeyPassword();
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
      set {
        try {
          obj.SetKeyPassword(value);
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
    }

    /// <summary>
    /// The output file when encrypting or decrypting.
    /// </summary>
    [Browsable(true)]
    [ DefaultValue("") ]
    [ DesignerSerializationVisibility(DesignerSerializationVisibility.Visible) ]
    [ Category("JWE") ]
    [ Description("The output file when encrypting or decrypting.")]
    public string OutputFile {
      get {
        try {
          return obj.GetOutputFile();
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
      set {
        try {
          obj.SetOutputFile(value);
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
    }

    /// <summary>
    /// The output message after processing.
    /// </summary>
    [Browsable(false)]
    [ Category("JWE") ]
    [ Description("The output message after processing.")]
    [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
    [ ReadOnly(true) ]
    public byte[] OutputMessageB {
      // There is no setter; the value is whatever the engine holds after processing.
      get {
        try {
          return obj.GetOutputMessageB();
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
    }

    /// <summary>
    /// The output message after processing.
    /// </summary>
    [Browsable(false)]
    [ DefaultValue("") ]
    [ Category("JWE") ]
    [ Description("The output message after processing.")]
    [ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
    public string OutputMessage {
      // Decoded with the same engine charset as InputMessage; the property is read-only despite
      // its DefaultValue attribute.
      get {
        try {
          return StringCodec.Decode(obj.GetOutputMessageB(), obj.GetCharset());
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
    }

    /// <summary>
    /// Indicates whether or not the component should overwrite files.
    /// </summary>
    [Browsable(true)]
    [ DefaultValue(false) ]
    [ Category("JWE") ]
    [ Description("Indicates whether or not the component should overwrite files.")]
    [ DesignerSerializationVisibility(DesignerSerializationVisibility.Visible) ]
    public bool Overwrite {
      get {
        try {
          return obj.GetOverwrite();
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
      set {
        try {
          obj.SetOverwrite(value);
        } catch (EngineException ex) {
          throw new IPWorksEncryptException(ex, "JWE");
        }
      }
    }

    #endregion

    #region Methods

    /// <summary>
    ///  Adds a new header parameter and value.
    /// </summary>
    /// <param name="name">The parameter name.</param>
    /// <param name="value">The parameter value.</param>
    /// <param name="dataType">The data type of the parameter value.</param>
    public void AddHeaderParam(string name, string value, int dataType) {
		// The license check sits outside the try, so its exceptions reach the caller without being
		// wrapped as IPWorksEncryptException.
		RTKCheck();
      try {
        obj.AddHeaderParam(name, value, dataType);
      } catch (EngineException ex) {
        throw new IPWorksEncryptException(ex, "JWE");
      }
    }

    /// <summary>
    /// NodeID, BuildInfo, MajorVersion, LicenseInfo and the SetEditionAndPlat= prefix are answered
    /// here without the license check or the engine. A trimmed string that starts with
    /// UseFIPSCompliantAPI, in any case, and has '=' after its first character, such as
    /// "UseFIPSCompliantAPI=true", first enables FIPS mode and then still goes to the engine.
    /// </summary>
    public string Config(string configurationString) {
      if (configurationString == "NodeID") return NodeIdProvider.GetMachineNodeID();
      else if (configurationString == "BuildInfo") return "24.0.9149";
      else if (configurationString == "MajorVersion") return "24";
      else if (configurationString == "LicenseInfo") return LicenseHelper.GetLicenseInfo(59, typeof(JWE), rtk, "");
      else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) { LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length)); return ""; }
      else if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=')>0) {
        LicenseHelper.EnableFipsMode(rtk);
      }
      // Every other setting, the FIPS one included, passes the license check before the engine
      // parses it and returns its result.
      RTKCheck();
        try { return obj.SetConfig(configurationString); }
        catch (EngineException ex) { throw new IPWorksEncryptException(ex, "JWE"); }
    }


    /// <summary>
    /// Decrypt and (optionally) authenticate the given message.
    /// </summary>
    public void Decrypt() {
		// Checks the license, then lets the engine decrypt; any events it raises arrive through
		// the Fire methods.
		RTKCheck();
      try {
        obj.Decrypt();
      } catch (EngineException ex) {
        throw new IPWorksEncryptException(ex, "JWE");
      }
    }

    /// <summary>
    /// Encrypt the input content into a JWE content using the specified encryption and content encryption algorithms.
    /// </summary>
    public void Encrypt() {
		// Checks the license, then lets the engine encrypt with the algorithms set on the
		// component.
		RTKCheck();
      try {
        obj.Encrypt();
      } catch (EngineException ex) {
        throw new IPWorksEncryptException(ex, "JWE");
      }
    }

    /// <summary>
    /// Parse the given JOSE content and fire the OnHeaderParam event for each header parameter found.
    /// </summary>
    public void Parse() {
		// Checks the license, then lets the engine parse; header parameters come back one by one
		// through FireHeaderParam.
		RTKCheck();
      try {
        obj.Parse();
      } catch (EngineException ex) {
        throw new IPWorksEncryptException(ex, "JWE");
      }
    }
    
    /// <summary>
    ///  Resets all the properties of the JWE component to their default values.
    /// </summary>
    public void Reset() {
		// Checks the license, then resets the engine's state; the invoker and the stored runtime
		// key live in this class and are left as they are.
		RTKCheck();
      try {
        obj.Reset();
      } catch (EngineException ex) {
        throw new IPWorksEncryptException(ex, "JWE");
      }
    }

    /// <summary>
    /// Specify a stream containing the input data to decrypt or encrypt.
    /// </summary>
    /// <param name="inputStream"> The input stream that contains the data to process.</param>
    public void SetInputStream(System.IO.Stream inputStream) {
		// A non-null stream is wrapped in a StreamAdapter before it reaches the engine; null is
		// passed on as null.
		RTKCheck();
      try {
        // The Stream is wrapped in a StreamAdapter; any failure outside EngineException is not wrapped.
        obj.SetInputStream(inputStream == null ? null : new StreamAdapter(inputStream));
      } catch (EngineException ex) {
        throw new IPWorksEncryptException(ex, "JWE");
      }
    }

    /// <summary>
    /// Specifies a stream for storing output data processed (decrypted or encrypted) by the component.
    /// </summary>
    /// <param name="outputStream">The output stream to should be used to write data processed by the component.</param>
    public void SetOutputStream(System.IO.Stream outputStream) {
		RTKCheck();
      try {
        // The same wrapping as SetInputStream, applied to the output side.
        obj.SetOutputStream(outputStream == null ? null : new StreamAdapter(outputStream));
      } catch (EngineException ex) {
        throw new IPWorksEncryptException(ex, "JWE");
      }
    }

    #endregion
 
	#region PublicDelegates

	/// <summary>
	/// These handler types are nested in JWE, so outside code names them as
	/// JWE.OnHeaderParamHandler and so on.
	/// </summary>
	public delegate void OnHeaderParamHandler(object sender, JWEHeaderParamEventArgs e);
	public delegate void OnRecipientInfoHandler(object sender, JWERecipientInfoEventArgs e);
	public delegate void OnErrorHandler(object sender, JWEErrorEventArgs e);
	#endregion
  }

  

  /// <summary>
  /// Supplies licenses for LicenseManager.Validate. At runtime a saved key is copied into the
  /// instance's RuntimeLicense and returned as an embedded license. Otherwise a key is derived and
  /// saved into the context, and an empty embedded license is returned.
  /// </summary>
  internal sealed class JWEExtraValues : LicenseProvider {

    public override License GetLicense(LicenseContext context, Type type, object
      instance, bool allowExceptions) {
      EmbeddedLicense rv = null;

      // don't do anything if there is no context
      if (context == null) return null;

      // do a quick check of the savedlicensekey
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string savedLicenseKey = null;
        try {
          savedLicenseKey = context.GetSavedLicenseKey(type, null);
        } catch (System.Exception) {
        }

        if (savedLicenseKey != null) {
          // The key is encoded with the platform default encoding and given a trailing NUL byte.
          // The cast assumes the instance being licensed is a JWE.
          rv = new EmbeddedLicense(System.Text.Encoding.Default.GetBytes(savedLicenseKey + "\0"));			 
          JWE p = (JWE)instance;
          p.RuntimeLicense = savedLicenseKey;
        }

        // if we have something then we can just return here
        if (rv != null) return rv;
      }

      // Reached in design-time mode, or at runtime when no saved key was found.
      if (rv == null) {
        string licenseKey = null;
        int runtimestate = 0;
        try {
          licenseKey = LicenseHelper.GetRuntimeKey(59, type, ref runtimestate);
        } catch (System.Exception) { }

        // Saving the derived key in the context is what gives later runtime checks a saved key to
        // read back.
        if (licenseKey != null) context.SetSavedLicenseKey(type, licenseKey);
      }

      // On this path the license returned carries no key bytes, whether or not a key was saved.
      return new EmbeddedLicense(null);
    }
  }

  /// <summary>
  /// Holds an error code and description. Code in this assembly fills the internal fields; nothing
  /// in this file constructs it.
  /// </summary>
  public class JWSErrorEventArgs : System.EventArgs {

    public int ErrorCode {
		get {return _ErrorCode;}
	}

    public string Description {
		get {return _Description;}
	}

    /// <summary>
    /// The charset is internal only; no public member of this class reads it.
    /// </summary>
    internal string Charset = null;
    internal int    _ErrorCode = 0;
    internal string _Description = null;

	public JWSErrorEventArgs() { }

  }

  /// <summary>
  /// Holds one header parameter's name, value and data type, filled through the internal fields.
  /// </summary>
  public class JWSHeaderParamEventArgs : System.EventArgs {

    public string Name {
		get {return _Name;}
	}

    public string Value {
		get {return _Value;}
	}

    public int DataType {
		get {return _DataType;}
	}

    internal string Charset = null;
    internal string _Name;
    internal string _Value;
    internal int    _DataType;

	public JWSHeaderParamEventArgs() { }

  }

  /// <summary>
  /// Holds a key id and an algorithm, filled through the internal fields.
  /// </summary>
  public class JWSSignerInfoEventArgs : System.EventArgs {

    public string KeyId {
		get {return _KeyId;}
	}

    public string Algorithm {
		get {return _Algorithm;}
	}

    internal string Charset = null;
    internal string _KeyId  = null;
    internal string _Algorithm = null;

	public JWSSignerInfoEventArgs() { }

  }

} //end namespace
