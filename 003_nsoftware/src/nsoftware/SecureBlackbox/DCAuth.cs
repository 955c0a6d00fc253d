/*
 * Wraps one Core.SigningService in a public component that processes signing requests: callers set
 * Input, InputEncoding, the key and output settings, then call ProcessRequest or
 * ProcessRequestAsync and read Output. The service is built with this instance and a private lock
 * object. The hidden Fire methods turn each callback into a .NET event, copying arguments into a
 * fresh args object and writing handler-changed values back through single-element arrays.
 * Properties and methods forward to the service and turn its SecureBlackboxErrorBase into the
 * public exception types. A runtime key is checked once, either in the constructor or on the first
 * Config, DoAction, ProcessRequest, ProcessRequestAsync or Reset call, and the rtk_pass flag
 * records that the check is done.
 */
namespace nsoftware.SecureBlackbox {
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.ComponentModel.Design.Serialization;

/// <summary>
/// Holds a single service instance in obj. Most members dereference it, so it has to be created by
/// the constructor before any property or method is used.
/// </summary>
public class DCAuth:IDisposable, Core.ISigningEvents, Core.ISupercoreEvents {
    /// <summary>
    /// The wrapped service. The constructor creates it and MyDispose disposes it.
    /// </summary>
    private Core.SigningService obj;
    /// <summary>
    /// Lock object created in the constructor and handed to the service together with this
    /// instance.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Cached runtime key. It is set from the constructor argument, from the RuntimeLicense setter,
    /// or by a lookup in the getter. Null means no key is known yet.
    /// </summary>
    private string rtk;
    /// <summary>
    /// True once the key check is satisfied. While it is false, the next Config, DoAction,
    /// ProcessRequest, ProcessRequestAsync or Reset call validates rtk first.
    /// </summary>
    private bool rtk_pass;
    /// <summary>
    /// Always returns null, so the fallback in GetHttpContext yields nothing.
    /// </summary>
    private static object GetHttpContextBase() {
        return null;
    }
    /// <summary>
    /// Returns the static httpCtx when it is set and otherwise falls back to GetHttpContextBase.
    /// Any exception on the way is swallowed and reported as null.
    /// </summary>
    private static object GetHttpContext() {
		try {
			object hctxb = httpCtx != null ? httpCtx : GetHttpContextBase();
			if(hctxb != null) return hctxb;
		} catch {
		}
		return null;
    }

    [Category ("DCAuth")]
    [DefaultValue ("")]
    [Browsable (false)]
    [Description ("Runtime license key (derived automatically from the development license).")]
            [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
    	// A cached non-empty key is returned at once. Otherwise RuntimeKeyStore is asked on every
    	// read, so a missing or empty key causes a new lookup each time the property is read.
    	get {
					if (rtk != null && rtk.Length > 0) 
						return rtk; 

                    try {
                        // Index passed by reference to the lookup. The value it holds afterwards
                        // is not read.
                        int fInd = 0;
                        // A failing lookup is swallowed, so rtk keeps its previous value and the
                        // getter does not throw.
                        rtk = Core.RuntimeKeyStore.GetRuntimeKey (999, typeof (DCAuth), ref fInd);
                    } catch (Exception) {}
                    // Only a non-empty key is forwarded to the endpoint. An empty lookup result is
                    // cached but not pushed.
                    if(!String.IsNullOrEmpty(rtk))
	                    Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
					
	                // An empty string from the lookup is returned as is. Only null falls through
	                // to the empty string below, so both cases look the same to callers.
	                if (rtk != null) 
						return rtk; 


			return "";
    	}
    	set {
						// The string "-" acts as a reset. It drops the cached key and pushes an
						// empty key to the endpoint, so the next getter read does a fresh lookup.
						if (value == "-") {
							rtk = null;
							Neo.NeoOuterLayerEndpoint.SetRtk("");
							return;					
						}
			
						// Null or empty values are ignored and the previous key stays. Any other
						// string replaces the cache and is pushed to the endpoint. Setting a key
						// here does not set rtk_pass, so the deferred check still runs on the next
						// method call.
						if (value != null && value.Length > 0) {
							rtk = value;			
							Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
						} 
    	}
    }
    /// <summary>
    /// Chains to the full constructor with no container and no key. The key check is therefore
    /// deferred to first use, unless FeatureFlags reports support.
    /// </summary>
    public DCAuth():this((System.ComponentModel.IContainer)null,(string)null) {
    }
	
    /// <summary>
    /// Supplying a key here makes the full constructor validate it during construction instead of
    /// on first use.
    /// </summary>
    public DCAuth(string rtk):this((System.ComponentModel.IContainer)null,rtk) {
	}
	
    /// <summary>
    /// Registers with the container but supplies no key, so validation is deferred as with the
    /// parameterless overload.
    /// </summary>
    public DCAuth(System.ComponentModel.IContainer container):this(container, (string)null) {
    }

    /// <summary>
    /// Name of the async call in flight, with empty meaning none. ProcessRequestAsync refuses to
    /// start while it is set, and clears it when its task ends.
    /// </summary>
    private string asyncMethodName = "";
        /// <summary>
        /// The single constructor that does the work: container registration, endpoint connection,
        /// service creation with initial settings, then the key decision.
        /// </summary>
        public DCAuth(System.ComponentModel.IContainer container,string rtk) {
        // This class is not an IComponent, so a handle is added; disposing the container disposes
        // this instance.
        if (container != null) container.Add(new ContainerHandle(this));

        // Runs for every constructor overload, before the service exists.
        Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
		    
        try {
            // The lock object must exist before the service, because the service constructor
            // receives it together with this instance.
            syncObj = new object();
            // Ten settings are set to a known starting state: strings empty, both encodings 0 and
            // the flag behind FIPSMode false. A service error anywhere in this block is swallowed
            // and construction continues. If the error comes from the SigningService constructor,
            // obj remains null.
            obj = new Core.SigningService (this, syncObj);
            { obj.SetSigningTime(""); obj.SetDirty(false); obj.SetInputData(""); obj.SetInputEncoding(0); obj.SetPskKeyId(""); obj.SetPskKeySecret(""); obj.SetOutputEncoding(0); obj.SetAdditionalOptions(""); obj.SetStorageUrl(""); obj.SetTspUrl(""); };
        } catch (Core.SecureBlackboxErrorBase) {}

		    // When FeatureFlags reports support, the check counts as passed at once. A key passed
		    // in is then neither stored in rtk nor forwarded to the endpoint.
		    if (Core.FeatureFlags.IsSupported()) {	
				    rtk_pass = true;
				    return;
		    }

		    // With a key, the constructor stores it, validates it immediately, marks the check
		    // passed and forwards it to the endpoint. An exception from validation leaves the
		    // constructor, because this call is outside any try. With no key, rtk_pass stays false
		    // and the first later method call does the check.
		    if (rtk != null) {		
				    this.rtk = rtk;
				    Core.RuntimeKeyStore.ValidateRuntimeKey (999, typeof (DCAuth), rtk);
				    rtk_pass = true;
				    Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				    return;		
		    }
		

    }

    /// <summary>
    /// Disposes the license object first and nulls it, so a repeated call skips it, then disposes
    /// the service if it exists.
    /// </summary>
    private void MyDispose() {if (lob != null) {lob.Dispose(); lob = null;} if (obj != null) obj.Dispose();}

    /// <summary>
    /// Standard dispose pattern: resources are released only on the explicit path where disposing
    /// is true.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
        if (disposing)
            MyDispose();
    }

    public void Dispose() {
        Dispose(true);
        // Tells the runtime not to finalize this instance, since its resources have already been
        // released.
        System.GC.SuppressFinalize(this);
    }

    [Description ("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
      if(OnSupercoreIntercept != null) {
        DCAuthSupercoreInterceptEventArgs e = new DCAuthSupercoreInterceptEventArgs();
        e.Charset = obj.GetName();
        e._opId = opId;
        e._id = id;
        e._obj = sbbObj;

        try {
          OnSupercoreIntercept(this, e);
        }catch (Exception ex) {
          // A handler exception is wrapped with error code -1 and a message naming the event. It
          // is offered to OnError if that has a handler, then stored on the service with SetError
          // instead of being rethrown.
          Core.SecureBlackboxErrorBase nre = new Core.SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
          if (OnError != null) {
            DCAuthErrorEventArgs err_ev = new DCAuthErrorEventArgs();
            err_ev._ErrorCode = nre.GetErrorCode();
            err_ev._Description = nre.GetDescription();
            OnError(this, err_ev);
          }
          obj.SetError(nre);
        }
      }
    }
    [Description ("Passes custom request parameters to the application.")]
    public event OnCustomParametersReceivedHandler OnCustomParametersReceived;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCustomParametersReceived(string value) {
      if(OnCustomParametersReceived != null) {
        DCAuthCustomParametersReceivedEventArgs e = new DCAuthCustomParametersReceivedEventArgs();
        e.Charset = obj.GetName();
        e._Value = value;

        try {
          OnCustomParametersReceived(this, e);
        }catch (Exception ex) {
          Core.SecureBlackboxErrorBase nre = new Core.SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the CustomParametersReceived event handler: " + ex.Message);
          if (OnError != null) {
            DCAuthErrorEventArgs err_ev = new DCAuthErrorEventArgs();
            err_ev._ErrorCode = nre.GetErrorCode();
            err_ev._Description = nre.GetDescription();
            OnError(this, err_ev);
          }
          obj.SetError(nre);
        }
      }
    }
    [Description ("Reports information about errors during request processing or signing.")]
    public event OnErrorHandler OnError;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if(OnError != null) {
        DCAuthErrorEventArgs e = new DCAuthErrorEventArgs();
        e.Charset = obj.GetName();
        e._ErrorCode = errorCode;
        e._Description = description;

        try {
          OnError(this, e);
        }catch (Exception ex) {
          Core.SecureBlackboxErrorBase nre = new Core.SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.SetError(nre);
        }
      }
    }
    [Description ("Handles remote or external signing initiated by the SignExternal method or other source.")]
    public event OnExternalSignHandler OnExternalSign;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string methodPars, string data, string[] signedData) {
      if(OnExternalSign != null) {
        DCAuthExternalSignEventArgs e = new DCAuthExternalSignEventArgs();
        e.Charset = obj.GetName();
        e._OperationId = operationId;
        e._HashAlgorithm = hashAlgorithm;
        e._Pars = pars;
        e._MethodPars = methodPars;
        e._Data = data;
        e._SignedData = signedData[0];

        try {
          OnExternalSign(this, e);
        }catch (Exception ex) {
          Core.SecureBlackboxErrorBase nre = new Core.SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
          if (OnError != null) {
            DCAuthErrorEventArgs err_ev = new DCAuthErrorEventArgs();
            err_ev._ErrorCode = nre.GetErrorCode();
            err_ev._Description = nre.GetDescription();
            OnError(this, err_ev);
          }
          obj.SetError(nre);
        }
        
        // The write-back comes after the try/catch, so it happens even when the handler threw. The
        // caller then gets whatever value the args held at the moment of the exception.
        signedData[0] = e._SignedData;
      }
    }
    [Description ("Requests the key secret from the application.")]
    public event OnKeySecretNeededHandler OnKeySecretNeeded;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireKeySecretNeeded(string keyId, string[] keySecret) {
      if(OnKeySecretNeeded != null) {
        DCAuthKeySecretNeededEventArgs e = new DCAuthKeySecretNeededEventArgs();
        e.Charset = obj.GetName();
        e._KeyId = keyId;
        e._KeySecret = keySecret[0];

        try {
          OnKeySecretNeeded(this, e);
        }catch (Exception ex) {
          Core.SecureBlackboxErrorBase nre = new Core.SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the KeySecretNeeded event handler: " + ex.Message);
          if (OnError != null) {
            DCAuthErrorEventArgs err_ev = new DCAuthErrorEventArgs();
            err_ev._ErrorCode = nre.GetErrorCode();
            err_ev._Description = nre.GetDescription();
            OnError(this, err_ev);
          }
          obj.SetError(nre);
        }
        
        // Copied back unconditionally, so a handler that leaves the value alone returns the secret
        // that was passed in.
        keySecret[0] = e._KeySecret;
      }
    }
    [Description ("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      if(OnNotification != null) {
        DCAuthNotificationEventArgs e = new DCAuthNotificationEventArgs();
        e.Charset = obj.GetName();
        e._EventID = eventID;
        e._EventParam = eventParam;

        try {
          OnNotification(this, e);
        }catch (Exception ex) {
          Core.SecureBlackboxErrorBase nre = new Core.SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the Notification event handler: " + ex.Message);
          if (OnError != null) {
            DCAuthErrorEventArgs err_ev = new DCAuthErrorEventArgs();
            err_ev._ErrorCode = nre.GetErrorCode();
            err_ev._Description = nre.GetDescription();
            OnError(this, err_ev);
          }
          obj.SetError(nre);
        }
      }
    }
    [Description ("Passes a standard request parameter to the user code.")]
    public event OnParameterReceivedHandler OnParameterReceived;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireParameterReceived(string name, string value) {
      if(OnParameterReceived != null) {
        DCAuthParameterReceivedEventArgs e = new DCAuthParameterReceivedEventArgs();
        e.Charset = obj.GetName();
        e._Name = name;
        e._Value = value;

        try {
          OnParameterReceived(this, e);
        }catch (Exception ex) {
          Core.SecureBlackboxErrorBase nre = new Core.SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the ParameterReceived event handler: " + ex.Message);
          if (OnError != null) {
            DCAuthErrorEventArgs err_ev = new DCAuthErrorEventArgs();
            err_ev._ErrorCode = nre.GetErrorCode();
            err_ev._Description = nre.GetDescription();
            OnError(this, err_ev);
          }
          obj.SetError(nre);
        }
      }
    }
    [Description ("This event signifies the processing of an atomic signing request.")]
    public event OnSignRequestHandler OnSignRequest;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSignRequest(int method, string hashAlgorithm, byte[] hash, string keyID, string pars, string methodPars, bool[] allow) {
      if(OnSignRequest != null) {
        DCAuthSignRequestEventArgs e = new DCAuthSignRequestEventArgs();
        e.Charset = obj.GetName();
        e._Method = method;
        e._HashAlgorithm = hashAlgorithm;
        e._Hash = hash;
        e._KeyID = keyID;
        e._Pars = pars;
        e._MethodPars = methodPars;
        e._Allow = allow[0];

        try {
          OnSignRequest(this, e);
        }catch (Exception ex) {
          Core.SecureBlackboxErrorBase nre = new Core.SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the SignRequest event handler: " + ex.Message);
          if (OnError != null) {
            DCAuthErrorEventArgs err_ev = new DCAuthErrorEventArgs();
            err_ev._ErrorCode = nre.GetErrorCode();
            err_ev._Description = nre.GetDescription();
            OnError(this, err_ev);
          }
          obj.SetError(nre);
        }
        
        // Written back even if the handler threw, so a decision made before the exception is kept.
        allow[0] = e._Allow;
      }
    }
    [Description ("This event signifies completion of the processing of an atomic signing request.")]
    public event OnSignRequestCompletedHandler OnSignRequestCompleted;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSignRequestCompleted(int method, string hashAlgorithm, byte[] hash, string keyID, string pars, string methodPars, byte[] signature) {
      if(OnSignRequestCompleted != null) {
        DCAuthSignRequestCompletedEventArgs e = new DCAuthSignRequestCompletedEventArgs();
        e.Charset = obj.GetName();
        e._Method = method;
        e._HashAlgorithm = hashAlgorithm;
        e._Hash = hash;
        e._KeyID = keyID;
        e._Pars = pars;
        e._MethodPars = methodPars;
        e._Signature = signature;

        try {
          OnSignRequestCompleted(this, e);
        }catch (Exception ex) {
          Core.SecureBlackboxErrorBase nre = new Core.SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the SignRequestCompleted event handler: " + ex.Message);
          if (OnError != null) {
            DCAuthErrorEventArgs err_ev = new DCAuthErrorEventArgs();
            err_ev._ErrorCode = nre.GetErrorCode();
            err_ev._Description = nre.GetDescription();
            OnError(this, err_ev);
          }
          obj.SetError(nre);
        }
      }
    }
    [Description ("Fires when the component is ready to request a timestamp from an external TSA.")]
    public event OnTimestampRequestHandler OnTimestampRequest;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTimestampRequest(string TSA, string timestampRequest, string[] timestampResponse, bool[] suppressDefault) {
      if(OnTimestampRequest != null) {
        DCAuthTimestampRequestEventArgs e = new DCAuthTimestampRequestEventArgs();
        e.Charset = obj.GetName();
        e._TSA = TSA;
        e._TimestampRequest = timestampRequest;
        e._TimestampResponse = timestampResponse[0];
        e._SuppressDefault = suppressDefault[0];

        try {
          OnTimestampRequest(this, e);
        }catch (Exception ex) {
          Core.SecureBlackboxErrorBase nre = new Core.SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the TimestampRequest event handler: " + ex.Message);
          if (OnError != null) {
            DCAuthErrorEventArgs err_ev = new DCAuthErrorEventArgs();
            err_ev._ErrorCode = nre.GetErrorCode();
            err_ev._Description = nre.GetDescription();
            OnError(this, err_ev);
          }
          obj.SetError(nre);
        }
        
        // Both values are copied back after the try/catch, so they reflect the args even when the
        // handler failed part-way.
        timestampResponse[0] = e._TimestampResponse;
        suppressDefault[0] = e._SuppressDefault;
      }
    }
    [Description ("Fires when a remote TLS party requests a client certificate.")]
    public event OnTLSCertNeededHandler OnTLSCertNeeded;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertNeeded(string host, string CANames) {
      if(OnTLSCertNeeded != null) {
        DCAuthTLSCertNeededEventArgs e = new DCAuthTLSCertNeededEventArgs();
        e.Charset = obj.GetName();
        e._Host = host;
        e._CANames = CANames;

        try {
          OnTLSCertNeeded(this, e);
        }catch (Exception ex) {
          Core.SecureBlackboxErrorBase nre = new Core.SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
          if (OnError != null) {
            DCAuthErrorEventArgs err_ev = new DCAuthErrorEventArgs();
            err_ev._ErrorCode = nre.GetErrorCode();
            err_ev._Description = nre.GetDescription();
            OnError(this, err_ev);
          }
          obj.SetError(nre);
        }
      }
    }
    [Description ("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
    public event OnTLSCertValidateHandler OnTLSCertValidate;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
      if(OnTLSCertValidate != null) {
        DCAuthTLSCertValidateEventArgs e = new DCAuthTLSCertValidateEventArgs();
        e.Charset = obj.GetName();
        e._ServerHost = serverHost;
        e._ServerIP = serverIP;
        e._Accept = accept[0];

        try {
          OnTLSCertValidate(this, e);
        }catch (Exception ex) {
          Core.SecureBlackboxErrorBase nre = new Core.SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
          if (OnError != null) {
            DCAuthErrorEventArgs err_ev = new DCAuthErrorEventArgs();
            err_ev._ErrorCode = nre.GetErrorCode();
            err_ev._Description = nre.GetDescription();
            OnError(this, err_ev);
          }
          obj.SetError(nre);
        }
        
        accept[0] = e._Accept;
      }
    }
    [Description ("Fires when a TLS handshake with Host successfully completes.")]
    public event OnTLSEstablishedHandler OnTLSEstablished;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
      if(OnTLSEstablished != null) {
        DCAuthTLSEstablishedEventArgs e = new DCAuthTLSEstablishedEventArgs();
        e.Charset = obj.GetName();
        e._Host = host;
        e._Version = version;
        e._Ciphersuite = ciphersuite;
        e._ConnectionId = connectionId;
        e._Abort = abort[0];

        try {
          OnTLSEstablished(this, e);
        }catch (Exception ex) {
          Core.SecureBlackboxErrorBase nre = new Core.SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
          if (OnError != null) {
            DCAuthErrorEventArgs err_ev = new DCAuthErrorEventArgs();
            err_ev._ErrorCode = nre.GetErrorCode();
            err_ev._Description = nre.GetDescription();
            OnError(this, err_ev);
          }
          obj.SetError(nre);
        }
        
        abort[0] = e._Abort;
      }
    }
    [Description ("Fires when a new TLS handshake is initiated, before the handshake commences.")]
    public event OnTLSHandshakeHandler OnTLSHandshake;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSHandshake(string host, bool[] abort) {
      if(OnTLSHandshake != null) {
        DCAuthTLSHandshakeEventArgs e = new DCAuthTLSHandshakeEventArgs();
        e.Charset = obj.GetName();
        e._Host = host;
        e._Abort = abort[0];

        try {
          OnTLSHandshake(this, e);
        }catch (Exception ex) {
          Core.SecureBlackboxErrorBase nre = new Core.SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
          if (OnError != null) {
            DCAuthErrorEventArgs err_ev = new DCAuthErrorEventArgs();
            err_ev._ErrorCode = nre.GetErrorCode();
            err_ev._Description = nre.GetDescription();
            OnError(this, err_ev);
          }
          obj.SetError(nre);
        }
        
        abort[0] = e._Abort;
      }
    }
    [Description ("Reports the graceful closure of a TLS connection.")]
    public event OnTLSShutdownHandler OnTLSShutdown;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSShutdown(string host) {
      if(OnTLSShutdown != null) {
        DCAuthTLSShutdownEventArgs e = new DCAuthTLSShutdownEventArgs();
        e.Charset = obj.GetName();
        e._Host = host;

        try {
          OnTLSShutdown(this, e);
        }catch (Exception ex) {
          Core.SecureBlackboxErrorBase nre = new Core.SecureBlackboxErrorBase(ex, -1,"An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
          if (OnError != null) {
            DCAuthErrorEventArgs err_ev = new DCAuthErrorEventArgs();
            err_ev._ErrorCode = nre.GetErrorCode();
            err_ev._Description = nre.GetDescription();
            OnError(this, err_ev);
          }
          obj.SetError(nre);
        }
      }
    }
    [Browsable (true)]
    [ReadOnly (true)]
    [Category ("DCAuth")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description ("Provides access to external signing and DC parameters.")]
    public ExternalCrypto ExternalCrypto {
      // Each read builds a new wrapper around the service's current settings object, so two reads
      // return different wrapper instances. A null from the service comes back as null.
      get {
        try {
          Core.ExternalCryptoSettings ret37 = obj.GetSettings();
          return ret37 == null ? null : new ExternalCrypto(ret37); 
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
    }
		[EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto() { return false; }
    [Browsable (true)]
    [ReadOnly (true)]
    [Category ("DCAuth")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description ("The proxy server settings.")]
    public ProxySettings Proxy {
      // Same wrapping as ExternalCrypto: a new wrapper on each read, and null passes through.
      get {
        try {
          Core.ProxyOptions ret38 = obj.GetClientConfig();
          return ret38 == null ? null : new ProxySettings(ret38); 
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
    }
		[EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeProxy() { return false; }
    [Browsable (false)]
    [Category ("DCAuth")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description ("The certificate to be used for signing.")]
    public Certificate SigningCertificate {
      get {
        try {
          // Wraps the service's current certificate entry in a new Certificate on each read, or
          // returns null when none is set.
          Core.CertificateEntry ret34 = obj.GetSigningCertificate();
          return ret34 == null ? null : new Certificate(ret34); 
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
      set {
        try {
          // Null is passed through and clears the certificate. Otherwise the wrapper's inner entry
          // is handed to the service via Unwrap.
          obj.SetSigningCertificate(value == null ? null : value.Unwrap());
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
    }
		[EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSigningCertificate() { return SigningCertificate != null; }
    [Browsable (false)]
    [Category ("DCAuth")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description ("The signing certificate chain.")]
    public CertificateList SigningChain {
      get {
        try {
          // The chain properties turn service errors into SecureBlackboxException rather than
          // SecureBlackboxDCAuthException, so catch blocks for the latter alone do not see these.
          Core.CertificateList2 ret0 = obj.GetCertificates();
          return ret0 == null ? null : new CertificateList(ret0, false, 0); 
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxException(ex));
        }
      }
      set {
        try {
          // Null clears the chain. Otherwise the list's underlying object is handed to the
          // service.
          obj.SetCertificates(value == null ? null : (Core.CertificateList2)value.GetUnderlyingObject());
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxException(ex));
        }
      }
    }
    [Browsable (true)]
    [ReadOnly (true)]
    [Category ("DCAuth")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description ("Manages network connection settings.")]
    public SocketSettings SocketSettings {
      get {
        try {
          // New SocketSettings wrapper on each read. Like the other settings objects it is
          // read-only here and skipped by the designer serializer.
          Core.SocketSettingsStore ret9 = obj.GetHttpSettings();
          return ret9 == null ? null : new SocketSettings(ret9); 
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
    }
		[EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSocketSettings() { return false; }
    [Browsable (false)]
    [Category ("DCAuth")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description ("The TLS client certificate chain.")]
    public CertificateList TLSClientChain {
      get {
        try {
          // Read and written through the service's TLS client chain, with the same null handling
          // as SigningChain.
          Core.CertificateList2 ret27 = obj.GetTlsClientChain();
          return ret27 == null ? null : new CertificateList(ret27, false, 0); 
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxException(ex));
        }
      }
      set {
        try {
          obj.SetTlsClientChain(value == null ? null : (Core.CertificateList2)value.GetUnderlyingObject());
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxException(ex));
        }
      }
    }
    [Browsable (false)]
    [Category ("DCAuth")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description ("The TLS server's certificate chain.")]
    public CertificateList TLSServerChain {
      get {
        try {
          // Read-only. It is built from obj.GetCollectedCertificates and, unlike the other chain
          // properties, passes true as the second CertificateList argument.
          Core.CertificateList2 ret28 = obj.GetCollectedCertificates();
          return ret28 == null ? null : new CertificateList(ret28, true, 0); 
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxException(ex));
        }
      }
    }
    [Browsable (true)]
    [ReadOnly (true)]
    [Category ("DCAuth")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description ("Manages TLS layer settings.")]
    public TLSSettings TLSSettings {
      get {
        try {
          // New TLSSettings wrapper on each read, backed by the service's validation settings
          // object.
          Core.TlsSettingsData ret29 = obj.GetValidationSettings();
          return ret29 == null ? null : new TLSSettings(ret29); 
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
    }
		[EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTLSSettings() { return false; }
    [Browsable (true)]
    [Category ("DCAuth")]
    [DefaultValue ("")]
    [Description ("The signing time from the signer's computer.")]
    public string ClaimedSigningTime {
      get {
        try {
          // The value is passed through as a string with no parsing here. The constructor starts
          // it empty.
          return obj.GetSigningTime();
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
      set {
        try {
          obj.SetSigningTime(value);
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
    }
    [Browsable (true)]
    [Category ("DCAuth")]
    [DefaultValue (false)]
    [Description ("Reserved.")]
    public bool FIPSMode {
      get {
        try {
          // Backed by the service's GetDirty/SetDirty pair. The constructor starts it false.
          return obj.GetDirty();
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
      set {
        try {
          obj.SetDirty(value);
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
    }
    [Browsable (true)]
    [Category ("DCAuth")]
    [DefaultValue ("")]
    [Description ("Contains the signing request to process.")]
    public string Input {
      get {
        try {
          // Plain string pass-through. The constructor clears it, and ProcessRequest consumes it
          // together with InputEncoding.
          return obj.GetInputData();
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
      set {
        try {
          obj.SetInputData(value);
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
    }
    [Browsable (true)]
    [Category ("DCAuth")]
    [DefaultValue (DCAuthInputEncodings.encNone)]
    [Description ("Specifies request encoding.")]
    public DCAuthInputEncodings InputEncoding {
      get {
        try {
          // The integer from the service is cast without a range check, so a value with no
          // matching name comes back as an unnamed enum value.
          return (DCAuthInputEncodings) obj.GetInputEncoding();
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
      set {
        try {
          // The enum is sent to the service as its underlying integer. The constructor starts the
          // service at 0.
          obj.SetInputEncoding((int)value);
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
    }
    [Browsable (true)]
    [Category ("DCAuth")]
    [DefaultValue ("")]
    [Description ("Specifies the KeyID of the pre-shared authentication key.")]
    public string KeyId {
      get {
        try {
          // Forwarded to the service's pre-shared key id. The constructor starts it empty.
          return obj.GetPskKeyId();
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
      set {
        try {
          obj.SetPskKeyId(value);
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
    }
    [Browsable (true)]
    [Category ("DCAuth")]
    [DefaultValue ("")]
    [Description ("The pre-shared authentication key.")]
    public string KeySecret {
      get {
        try {
          // Forwarded to the service's pre-shared key secret. The constructor starts it empty.
          return obj.GetPskKeySecret();
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
      set {
        try {
          obj.SetPskKeySecret(value);
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
    }
    [Browsable (true)]
    [Category ("DCAuth")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue ("")]
    [ReadOnly (true)]
    [Description ("Contains the output of the request processing.")]
    public string Output {
      get {
        try {
          // Read on each access from obj.GetOutputData, with no setter here. The constructor does
          // not initialise it, unlike the other string settings.
          return obj.GetOutputData();
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
    }
    [Browsable (true)]
    [Category ("DCAuth")]
    [DefaultValue (DCAuthOutputEncodings.encNone)]
    [Description ("Specifies response encoding.")]
    public DCAuthOutputEncodings OutputEncoding {
      get {
        try {
          // The value is read into a temporary and then cast without a range check, as in
          // InputEncoding.
          int ret17 = obj.GetOutputEncoding();
		      return (DCAuthOutputEncodings) ret17;
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
      set {
        try {
          obj.SetOutputEncoding((int)value);
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
    }
    [Browsable (false)]
    [Category ("DCAuth")]
    [DefaultValue (0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description ("Specifies the policies to use when processing requests.")]
    public int Policies {
      get {
        try {
          // Raw integer flags forwarded unchanged, with no bits checked here. This is not among
          // the settings the constructor resets.
          return obj.GetSigningFlags();
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
      set {
        try {
          obj.SetSigningFlags(value);
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
    }
    [Browsable (true)]
    [Category ("DCAuth")]
    [DefaultValue ("")]
    [Description ("Specifies a pre-defined profile to apply when creating the signature.")]
    public string Profile {
      get {
        try {
          // Stored through the service's additional-options field and passed through as text. The
          // constructor starts it empty.
          return obj.GetAdditionalOptions();
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
      set {
        try {
          obj.SetAdditionalOptions(value);
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
    }
    [Browsable (true)]
    [Category ("DCAuth")]
    [DefaultValue ("")]
    [Description ("Specifies the signing certificate residing in an alternative location.")]
    public string StorageId {
      get {
        try {
          // Stored through the service's storage URL field. The constructor starts it empty.
          return obj.GetStorageUrl();
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
      set {
        try {
          obj.SetStorageUrl(value);
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
    }
    [Browsable (true)]
    [Category ("DCAuth")]
    [DefaultValue ("")]
    [Description ("The address of the timestamping server.")]
    public string TimestampServer {
      get {
        try {
          // Stored through the service's TSP URL field. The constructor starts it empty.
          return obj.GetTspUrl();
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
      set {
        try {
          obj.SetTspUrl(value);
        } catch (Core.SecureBlackboxErrorBase ex) {
          throw(new SecureBlackboxDCAuthException(ex));
        }
      }
    }
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	public object SyncRoot {
		get {
			// Reads and writes the service context directly. Unlike the other properties, service
			// errors are not translated here.
			return obj.GetContext();
		}
		set {
			obj.SetContext(value);
		}
	}
    public string Config(string configurationString) {
      // Runs the deferred key check on first use. The check is outside the try, so its exceptions
      // are not translated. Once it succeeds, rtk_pass skips it on later calls.
      if (!rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey (999, typeof (DCAuth), rtk);
        rtk_pass = true;
      }

      // The exact, case-sensitive string "NodeID" is answered locally and never reaches the
      // service. Every other string goes to HandleConfig.
      if (configurationString == "NodeID") {			
        return NodeInfo.NodeIdentity.GetNodeId();
      }

      try {
        return obj.HandleConfig(configurationString);
      } catch (Core.SecureBlackboxErrorBase ex) {
        throw(new SecureBlackboxDCAuthException(ex));
      }
    }
    public string DoAction(string actionID, string actionParams) {
      // Same deferred key check as Config, then the action id and parameters go to the service
      // unchanged.
      if (!rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey (999, typeof (DCAuth), rtk);
        rtk_pass = true;
      }


      try {
        return obj.DoAction(actionID, actionParams);
      } catch (Core.SecureBlackboxErrorBase ex) {
        throw(new SecureBlackboxDCAuthException(ex));
      }
    }
    public void ProcessRequest() {
      // Synchronous: the request is processed on the caller's thread, and the call returns when
      // obj.ProcessRequest finishes.
      if (!rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey (999, typeof (DCAuth), rtk);
        rtk_pass = true;
      }


      try {
        obj.ProcessRequest();
      } catch (Core.SecureBlackboxErrorBase ex) {
        throw(new SecureBlackboxDCAuthException(ex));
      }
    }
    /// <summary>
    /// Raised from the task started by ProcessRequestAsync, on a thread-pool thread and not on the
    /// caller's thread.
    /// </summary>
    public event OnProcessRequestCompletedHandler ProcessRequestCompleted;
    public Task ProcessRequestAsync() {
      // The key check runs on the calling thread before the task starts. A validation failure
      // therefore throws from this call instead of faulting the returned task.
      if (!rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey (999, typeof (DCAuth), rtk);
        rtk_pass = true;
      }

      // Only one async call may be outstanding. A second call while the name is set throws
      // InvalidOperationException naming the pending method.
      if (!String.IsNullOrEmpty(asyncMethodName)) throw(new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."));
      asyncMethodName = "ProcessRequestAsync";
      // The work runs on a thread-pool task. Service errors are caught and passed on through the
      // completion event when a handler is attached, so the returned task does not fault for them;
      // with no handler they fault it. Any other exception type still faults it.
      Task resultTask = Task.Factory.StartNew(() => {
	      Core.SecureBlackboxErrorBase taskEx = null;
	      try {
            obj.ProcessRequest();
        } catch(Core.SecureBlackboxErrorBase ex) {
	      	taskEx = ex;
	      	if (ProcessRequestCompleted == null) throw new SecureBlackboxDCAuthException(ex);
        }finally {
			// Cleared in finally before the completion handler runs, so a handler may start
			// another async call, and the guard is released whether the request succeeded or
			// failed.
			asyncMethodName = "";
			if(ProcessRequestCompleted != null) {
				DCAuthAsyncCompletedEventArgs e = new DCAuthAsyncCompletedEventArgs();
				// On success the args keep their default error fields. On a service error they
				// carry its code and description.
				if(taskEx != null) {
					e._ErrorCode = taskEx.GetErrorCode();
					e._Description = taskEx.GetDescription();
				}
				ProcessRequestCompleted(this, e);
			}
        }
      });
      return resultTask;
    }
    public void Reset() {
      // Same deferred key check, then the service's Reset is called. It is not shown here which
      // settings that clears.
      if (!rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey (999, typeof (DCAuth), rtk);
        rtk_pass = true;
      }


      try {
        obj.Reset();
      } catch (Core.SecureBlackboxErrorBase ex) {
        throw(new SecureBlackboxDCAuthException(ex));
      }
    }
    
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// License object released and cleared by MyDispose when set.
    /// </summary>
    private System.ComponentModel.License lob;
    
    /// <summary>
    /// Static and shared by all instances. GetHttpContext prefers it over the base lookup.
    /// </summary>
    private static object httpCtx = null;

    /// <summary>
    /// Each delegate has the (sender, args) shape. When the Fire methods raise an event, the sender
    /// is this component.
    /// </summary>
    public delegate void OnCustomParametersReceivedHandler(object sender, DCAuthCustomParametersReceivedEventArgs e);
    public delegate void OnErrorHandler(object sender, DCAuthErrorEventArgs e);
    public delegate void OnExternalSignHandler(object sender, DCAuthExternalSignEventArgs e);
    public delegate void OnKeySecretNeededHandler(object sender, DCAuthKeySecretNeededEventArgs e);
    public delegate void OnNotificationHandler(object sender, DCAuthNotificationEventArgs e);
    public delegate void OnParameterReceivedHandler(object sender, DCAuthParameterReceivedEventArgs e);
    public delegate void OnProcessRequestCompletedHandler(object sender, DCAuthAsyncCompletedEventArgs e);
    public delegate void OnSignRequestCompletedHandler(object sender, DCAuthSignRequestCompletedEventArgs e);
    public delegate void OnSignRequestHandler(object sender, DCAuthSignRequestEventArgs e);
    public delegate void OnSupercoreInterceptHandler(object sender, DCAuthSupercoreInterceptEventArgs e);
    public delegate void OnTLSCertNeededHandler(object sender, DCAuthTLSCertNeededEventArgs e);
    public delegate void OnTLSCertValidateHandler(object sender, DCAuthTLSCertValidateEventArgs e);
    public delegate void OnTLSEstablishedHandler(object sender, DCAuthTLSEstablishedEventArgs e);
    public delegate void OnTLSHandshakeHandler(object sender, DCAuthTLSHandshakeEventArgs e);
    public delegate void OnTLSShutdownHandler(object sender, DCAuthTLSShutdownEventArgs e);
    public delegate void OnTimestampRequestHandler(object sender, DCAuthTimestampRequestEventArgs e);
}
}
