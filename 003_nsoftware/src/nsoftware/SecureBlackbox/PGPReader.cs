using System;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace nsoftware.SecureBlackbox {
  /// <summary>
/// The PGPReader component implements a subset of the PGP protocol: decryption and verification.
/// </summary>
#if !WEBAPI_CONVERTER
/// <remarks>
/// The component offers several methods of operation, allowing as to specify the 
/// source input from an array in memory, file or a stream, and the target output 
/// from an array in memory, file, or a stream. As an example, 
///  
/// 1) After doing component configuration, assign
/// the InputStream and the OutputStream, then call DecryptAndVerify to
/// perform the actual work
/// 
/// 2) Assign the InputFile and OutputFile properties, then call DecryptAndVerify to
/// perform the actual work
/// 
/// 3) Assign the InputBytes, then call DecryptAndVerify, then access output via OutputBytes.
/// 
/// The component is not thread-safe. Do not share a component instance among multiple
/// execution threads in the application.
/// </remarks>
#endif
  public class PGPReader : IDisposable, Core.IDecryptionEvents2, Core.ISupercoreEvents {
    private Core.PgpReaderComponent obj;
    private object syncObj;    
    private string rtk;
    private bool rtk_pass;
    private License lob = null;

#region HTTPContext_support
    private static object httpCtx = null;
    private static object GetHttpContextBase() {
      return null;
    }

    private static object GetHttpContext() {
      try {
        object result;
        result = httpCtx != null ? httpCtx : GetHttpContextBase();
        return result;
      }
      catch (Exception ) {
        return null;
      }
    }
#endregion
  
#region Constructors and Destructors

    public PGPReader() : this(null, null) {
    }

    public PGPReader(String rtk) : this(null, rtk) {
    }

    public PGPReader(IContainer container) : this(container, null) {
    }

    private string asyncMethodName = "";

    public PGPReader(IContainer container, String rtk) {
      if (container != null) {
        container.Add(new ContainerHandle(this));
      }
      
      
      Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
      try {
        syncObj = new Object();
        obj = new Core.PgpReaderComponent(this, syncObj);
        
        obj.SetDataFileName("");
        
        obj.SetDirty(false);
        
        obj.SetInputFileName("");
        
        obj.SetKeyPassphrase("");
        
        obj.SetOutputFileName("");
        
        obj.SetPassphrase("");
        
        obj.SetOpaqueSetting("");
        
      }
      catch (Core.SecureBlackboxErrorBase) {
      }

      if (Core.FeatureFlags.IsSupported()) {
        rtk_pass = true;
        return;
      }
      if (rtk != null) {
        this.rtk = rtk;
        Core.RuntimeKeyStore.ValidateRuntimeKey(517, typeof(PGPReader), rtk);
        rtk_pass = true;
        Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        return;
      }
    }


    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) {
        obj.Dispose();
      }
    }

    private static readonly object licenseManagerLock = new object();

    #if !WEBAPI_CONVERTER
/// <remarks>
/// Use this property to include the license line(s) produced during development of your application.
/// This value does not affect component's performance in any way.
/// </remarks>
    #endif
    [Browsable(false)]
    #if !WEBAPI_CONVERTER
    [DefaultValue("")]
    #endif
    [Category("PGPReader")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Runtime license key (derived automatically from the development license).")]
    public string RuntimeLicense {
      get {
        if (rtk != null && rtk.Length > 0) {
          return rtk;
        }
        try {
          int anount = 0;
          rtk = Core.RuntimeKeyStore.GetRuntimeKey(517, typeof(PGPReader), ref anount);
        }
        catch (Exception) {}
        if (!String.IsNullOrEmpty(rtk)) {
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }
        if (rtk != null) {
          return rtk;
        }
        
        return "";
      }
      set {
        if (value == "-") {
          rtk = null;
          Neo.NeoOuterLayerEndpoint.SetRtk("");
          return;
        }
        if (value != null && value.Length > 0) {
          rtk = value;
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }
      }
    }

    #if !WEBAPI_CONVERTER
/// <remarks>
/// Releases the resources associated with the object.
/// </remarks>
    #endif
    protected virtual void Dispose(Boolean disposing) {
      if (disposing) {
        MyDispose();
      }
    }

    #if !WEBAPI_CONVERTER
/// <remarks>
/// Releases the resources associated with the object.
/// </remarks>
    #endif
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

#endregion

#region Events


    #if !WEBAPI_CONVERTER
/// <remarks>
/// Fires when underlying SBB component intercepts a call to a Supercore endpoint. For internal use.
/// </remarks>
    #endif
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;

    #if !WEBAPI_CONVERTER
/// <remarks>
/// Gives the early information about encryption parameters.
/// </remarks>
    #endif
    [Description("Reports early information on encryption parameters.")]
    public event OnEncryptionInfoHandler OnEncryptionInfo;

    #if !WEBAPI_CONVERTER
/// <remarks>
/// Information about errors during PGP decryption/verification.
/// </remarks>
    #endif
    [Description("Information about errors during PGP decryption/verification.")]
    public event OnErrorHandler OnError;

    #if !WEBAPI_CONVERTER
/// <remarks>
/// The event fires when the component requires decryption of remote data.
/// </remarks>
    #endif
    [Description("Handles remote or external decryption.")]
    public event OnExternalDecryptHandler OnExternalDecrypt;

    #if !WEBAPI_CONVERTER
/// <remarks>
/// This event is fired when the file extraction process is successfully finished.
/// </remarks>
    #endif
    [Description("Reports the ending of file extraction process.")]
    public event OnFileExtractionFinishHandler OnFileExtractionFinish;

    #if !WEBAPI_CONVERTER
/// <remarks>
/// This event is fired when the file extraction process begins.
/// </remarks>
    #endif
    [Description("Reports the beginning of file extraction process.")]
    public event OnFileExtractionStartHandler OnFileExtractionStart;

    #if !WEBAPI_CONVERTER
/// <remarks>
/// This event fires when the component requires a
///  a protection passphrase of a key to do its job.
/// </remarks>
    #endif
    [Description("Requests a key protection password from the application.")]
    public event OnKeyPassphraseNeededHandler OnKeyPassphraseNeeded;

    #if !WEBAPI_CONVERTER
/// <remarks>
/// This event is fired if the message contains multiple parts.
/// </remarks>
    #endif
    [Description("Fires if the PGP message is recognized to contain multiple files.")]
    public event OnMultipleFilesFoundHandler OnMultipleFilesFound;

    #if !WEBAPI_CONVERTER
/// <remarks>
/// Reports events occurring within underlying objects.
/// </remarks>
    #endif
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;

    #if !WEBAPI_CONVERTER
/// <remarks>
/// This event fires when the component needs a valid passphrase
/// to decrypt the data.
/// </remarks>
    #endif
    [Description("Requests a data protection password from the application.")]
    public event OnPassphraseNeededHandler OnPassphraseNeeded;

    #if !WEBAPI_CONVERTER
/// <remarks>
/// This event is fired to report on the progress of the decryption operation.
/// </remarks>
    #endif
    [Description("Reports the progress of the decryption operation.")]
    public event OnProgressHandler OnProgress;

    #if !WEBAPI_CONVERTER
/// <remarks>
/// This event indicates that a new signature has been found in the message.
/// </remarks>
    #endif
    [Description("Notifies the application about a signed message.")]
    public event OnSignedHandler OnSigned;
    public event OnDecryptAndVerifyCompletedHandler DecryptAndVerifyCompleted;
    public event OnVerifyDetachedCompletedHandler VerifyDetachedCompleted;
    #if !WEBAPI_CONVERTER
/// <remarks>
/// An object to be synchronized with.
/// </remarks>
    #endif
    [Browsable(false)]
    #if !WEBAPI_CONVERTER
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    #endif
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      get {
  return obj.GetContext();

      }
      set {
  obj.SetContext(value);

      }
    }

    #if !WEBAPI_CONVERTER
    [EditorBrowsable(EditorBrowsableState.Never)]
    #endif
    public void FireSupercoreIntercept(int opId, String id, object sbbObj) {
      if (OnSupercoreIntercept != null) {
        
        PGPReaderSupercoreInterceptEventArgs shortDefParams = new PGPReaderSupercoreInterceptEventArgs();
        
        shortDefParams.Charset = obj.GetName();
        
        shortDefParams._opId = opId;
        shortDefParams._id = id;
        shortDefParams._obj = sbbObj;
        try {
          OnSupercoreIntercept(this,shortDefParams);
        } catch (Exception e) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(e, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + e.Message);
          if (OnError != null) {
            PGPReaderErrorEventArgs errParams = new PGPReaderErrorEventArgs();
            errParams._ErrorCode = ex.GetErrorCode();
            errParams._Description = ex.GetDescription();
            OnError(this, errParams);
          }
          obj.SetError(ex);
        }
        
      }
    }

    #if !WEBAPI_CONVERTER
    [EditorBrowsable(EditorBrowsableState.Never)]
    #endif
    public void FireEncryptionInfo(String keyIDs, int encryptedProtection, bool passphraseUsed) {
      if (OnEncryptionInfo != null) {
        
        PGPReaderEncryptionInfoEventArgs shortDefParams = new PGPReaderEncryptionInfoEventArgs();
        
        shortDefParams.Charset = obj.GetName();
        
        shortDefParams._KeyIDs = keyIDs;
        shortDefParams._EncryptedProtection = encryptedProtection;
        shortDefParams._PassphraseUsed = passphraseUsed;
        try {
          OnEncryptionInfo(this,shortDefParams);
        } catch (Exception e) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(e, -1, "An unhandled error occurred in the EncryptionInfo event handler: " + e.Message);
          if (OnError != null) {
            PGPReaderErrorEventArgs errParams = new PGPReaderErrorEventArgs();
            errParams._ErrorCode = ex.GetErrorCode();
            errParams._Description = ex.GetDescription();
            OnError(this, errParams);
          }
          obj.SetError(ex);
        }
        
      }
    }

    #if !WEBAPI_CONVERTER
    [EditorBrowsable(EditorBrowsableState.Never)]
    #endif
    public void FireError(int errorCode, String description) {
      if (OnError != null) {
        
        PGPReaderErrorEventArgs shortDefParams = new PGPReaderErrorEventArgs();
        
        shortDefParams.Charset = obj.GetName();
        
        shortDefParams._ErrorCode = errorCode;
        shortDefParams._Description = description;
        try {
          OnError(this,shortDefParams);
        } catch (Exception e) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(e, -1, "An unhandled error occurred in the Error event handler: " + e.Message);
          obj.SetError(ex);
        }
        
      }
    }

    #if !WEBAPI_CONVERTER
    [EditorBrowsable(EditorBrowsableState.Never)]
    #endif
    public void FireExternalDecrypt(String operationId, String algorithm, String pars, String encryptedData, String[] data) {
      if (OnExternalDecrypt != null) {
        
        PGPReaderExternalDecryptEventArgs shortDefParams = new PGPReaderExternalDecryptEventArgs();
        
        shortDefParams.Charset = obj.GetName();
        
        shortDefParams._OperationId = operationId;
        shortDefParams._Algorithm = algorithm;
        shortDefParams._Pars = pars;
        shortDefParams._EncryptedData = encryptedData;
        shortDefParams._Data = data[0];
        
        try {
          OnExternalDecrypt(this,shortDefParams);
        } catch (Exception e) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(e, -1, "An unhandled error occurred in the ExternalDecrypt event handler: " + e.Message);
          if (OnError != null) {
            PGPReaderErrorEventArgs errParams = new PGPReaderErrorEventArgs();
            errParams._ErrorCode = ex.GetErrorCode();
            errParams._Description = ex.GetDescription();
            OnError(this, errParams);
          }
          obj.SetError(ex);
        }
        
        data[0] = shortDefParams._Data;
        
      }
    }

    #if !WEBAPI_CONVERTER
    [EditorBrowsable(EditorBrowsableState.Never)]
    #endif
    public void FireFileExtractionFinish(String fileName, String timestamp) {
      if (OnFileExtractionFinish != null) {
        
        PGPReaderFileExtractionFinishEventArgs shortDefParams = new PGPReaderFileExtractionFinishEventArgs();
        
        shortDefParams.Charset = obj.GetName();
        
        shortDefParams._FileName = fileName;
        shortDefParams._Timestamp = timestamp;
        try {
          OnFileExtractionFinish(this,shortDefParams);
        } catch (Exception e) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(e, -1, "An unhandled error occurred in the FileExtractionFinish event handler: " + e.Message);
          if (OnError != null) {
            PGPReaderErrorEventArgs errParams = new PGPReaderErrorEventArgs();
            errParams._ErrorCode = ex.GetErrorCode();
            errParams._Description = ex.GetDescription();
            OnError(this, errParams);
          }
          obj.SetError(ex);
        }
        
      }
    }

    #if !WEBAPI_CONVERTER
    [EditorBrowsable(EditorBrowsableState.Never)]
    #endif
    public void FireFileExtractionStart(String fileName, String timestamp, bool[] skip) {
      if (OnFileExtractionStart != null) {
        
        PGPReaderFileExtractionStartEventArgs shortDefParams = new PGPReaderFileExtractionStartEventArgs();
        
        shortDefParams.Charset = obj.GetName();
        
        shortDefParams._FileName = fileName;
        shortDefParams._Timestamp = timestamp;
        shortDefParams._Skip = skip[0];
        try {
          OnFileExtractionStart(this,shortDefParams);
        } catch (Exception e) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(e, -1, "An unhandled error occurred in the FileExtractionStart event handler: " + e.Message);
          if (OnError != null) {
            PGPReaderErrorEventArgs errParams = new PGPReaderErrorEventArgs();
            errParams._ErrorCode = ex.GetErrorCode();
            errParams._Description = ex.GetDescription();
            OnError(this, errParams);
          }
          obj.SetError(ex);
        }
        
        skip[0] = shortDefParams._Skip;
        
      }
    }

    #if !WEBAPI_CONVERTER
    [EditorBrowsable(EditorBrowsableState.Never)]
    #endif
    public void FireKeyPassphraseNeeded(String keyID, String userID, bool mainKey, String[] passphrase, bool[] skip) {
      if (OnKeyPassphraseNeeded != null) {
        
        PGPReaderKeyPassphraseNeededEventArgs shortDefParams = new PGPReaderKeyPassphraseNeededEventArgs();
        
        shortDefParams.Charset = obj.GetName();
        
        shortDefParams._KeyID = keyID;
        shortDefParams._UserID = userID;
        shortDefParams._MainKey = mainKey;
        shortDefParams._Passphrase = passphrase[0];
        shortDefParams._Skip = skip[0];
        
        try {
          OnKeyPassphraseNeeded(this,shortDefParams);
        } catch (Exception e) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(e, -1, "An unhandled error occurred in the KeyPassphraseNeeded event handler: " + e.Message);
          if (OnError != null) {
            PGPReaderErrorEventArgs errParams = new PGPReaderErrorEventArgs();
            errParams._ErrorCode = ex.GetErrorCode();
            errParams._Description = ex.GetDescription();
            OnError(this, errParams);
          }
          obj.SetError(ex);
        }
        
        passphrase[0] = shortDefParams._Passphrase;
        skip[0] = shortDefParams._Skip;
        
      }
    }

    #if !WEBAPI_CONVERTER
    [EditorBrowsable(EditorBrowsableState.Never)]
    #endif
    public void FireMultipleFilesFound(String tarFileName, bool[] proceed) {
      if (OnMultipleFilesFound != null) {
        
        PGPReaderMultipleFilesFoundEventArgs shortDefParams = new PGPReaderMultipleFilesFoundEventArgs();
        
        shortDefParams.Charset = obj.GetName();
        
        shortDefParams._TarFileName = tarFileName;
        shortDefParams._Proceed = proceed[0];
        try {
          OnMultipleFilesFound(this,shortDefParams);
        } catch (Exception e) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(e, -1, "An unhandled error occurred in the MultipleFilesFound event handler: " + e.Message);
          if (OnError != null) {
            PGPReaderErrorEventArgs errParams = new PGPReaderErrorEventArgs();
            errParams._ErrorCode = ex.GetErrorCode();
            errParams._Description = ex.GetDescription();
            OnError(this, errParams);
          }
          obj.SetError(ex);
        }
        
        proceed[0] = shortDefParams._Proceed;
        
      }
    }

    #if !WEBAPI_CONVERTER
    [EditorBrowsable(EditorBrowsableState.Never)]
    #endif
    public void FireNotification(String eventID, String eventParam) {
      if (OnNotification != null) {
        
        PGPReaderNotificationEventArgs shortDefParams = new PGPReaderNotificationEventArgs();
        
        shortDefParams.Charset = obj.GetName();
        
        shortDefParams._EventID = eventID;
        shortDefParams._EventParam = eventParam;
        try {
          OnNotification(this,shortDefParams);
        } catch (Exception e) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(e, -1, "An unhandled error occurred in the Notification event handler: " + e.Message);
          if (OnError != null) {
            PGPReaderErrorEventArgs errParams = new PGPReaderErrorEventArgs();
            errParams._ErrorCode = ex.GetErrorCode();
            errParams._Description = ex.GetDescription();
            OnError(this, errParams);
          }
          obj.SetError(ex);
        }
        
      }
    }

    #if !WEBAPI_CONVERTER
    [EditorBrowsable(EditorBrowsableState.Never)]
    #endif
    public void FirePassphraseNeeded(String[] passphrase, bool[] skip) {
      if (OnPassphraseNeeded != null) {
        
        PGPReaderPassphraseNeededEventArgs shortDefParams = new PGPReaderPassphraseNeededEventArgs();
        
        shortDefParams.Charset = obj.GetName();
        
        shortDefParams._Passphrase = passphrase[0];
        shortDefParams._Skip = skip[0];
        
        try {
          OnPassphraseNeeded(this,shortDefParams);
        } catch (Exception e) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(e, -1, "An unhandled error occurred in the PassphraseNeeded event handler: " + e.Message);
          if (OnError != null) {
            PGPReaderErrorEventArgs errParams = new PGPReaderErrorEventArgs();
            errParams._ErrorCode = ex.GetErrorCode();
            errParams._Description = ex.GetDescription();
            OnError(this, errParams);
          }
          obj.SetError(ex);
        }
        
        passphrase[0] = shortDefParams._Passphrase;
        skip[0] = shortDefParams._Skip;
        
      }
    }

    #if !WEBAPI_CONVERTER
    [EditorBrowsable(EditorBrowsableState.Never)]
    #endif
    public void FireProgress(Int64 current, Int64 total, bool[] cancel) {
      if (OnProgress != null) {
        
        PGPReaderProgressEventArgs shortDefParams = new PGPReaderProgressEventArgs();
        
        shortDefParams.Charset = obj.GetName();
        
        shortDefParams._Current = current;
        shortDefParams._Total = total;
        shortDefParams._Cancel = cancel[0];
        
        try {
          OnProgress(this,shortDefParams);
        } catch (Exception e) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(e, -1, "An unhandled error occurred in the Progress event handler: " + e.Message);
          if (OnError != null) {
            PGPReaderErrorEventArgs errParams = new PGPReaderErrorEventArgs();
            errParams._ErrorCode = ex.GetErrorCode();
            errParams._Description = ex.GetDescription();
            OnError(this, errParams);
          }
          obj.SetError(ex);
        }
        
        cancel[0] = shortDefParams._Cancel;
        
      }
    }

    #if !WEBAPI_CONVERTER
    [EditorBrowsable(EditorBrowsableState.Never)]
    #endif
    public void FireSigned(String keyIDs, int signatureType) {
      if (OnSigned != null) {
        
        PGPReaderSignedEventArgs shortDefParams = new PGPReaderSignedEventArgs();
        
        shortDefParams.Charset = obj.GetName();
        
        shortDefParams._KeyIDs = keyIDs;
        shortDefParams._SignatureType = signatureType;
        try {
          OnSigned(this,shortDefParams);
        } catch (Exception e) {
          Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(e, -1, "An unhandled error occurred in the Signed event handler: " + e.Message);
          if (OnError != null) {
            PGPReaderErrorEventArgs errParams = new PGPReaderErrorEventArgs();
            errParams._ErrorCode = ex.GetErrorCode();
            errParams._Description = ex.GetDescription();
            OnError(this, errParams);
          }
          obj.SetError(ex);
        }
        
      }
    }

#endregion

#region Configuration Settings
    #if !WEBAPI_CONVERTER
/// <remarks>
/// A collection of keys to be used for decryption.
/// </remarks>
    #endif
    [Category("PGPReader")]
    #if !WEBAPI_CONVERTER
    [Description("A collection of keys to be used for decryption.")]
    [Browsable(false)]
    #endif
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public PGPKeyList DecryptingKeys {
      get {
  try {
          Core.PgpKeyCollection valLocal = obj.GetDecryptingKeys();
          return valLocal != null ? new PGPKeyList(valLocal, false, 0) : null;
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxException(e);
  }

      }
      set {
  try {
          obj.SetDecryptingKeys(value != null ? (Core.PgpKeyCollection) value.GetUnderlyingObject() : null);
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxException(e);
  }

      }
    }

    #if !WEBAPI_CONVERTER
/// <remarks>
/// Provides access to external signing and DC parameters.
/// </remarks>
    #endif
    [Category("PGPReader")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Provides access to external signing and DC parameters.")]
    [ReadOnly(true)]
    [Browsable(true)]
    public ExternalCrypto ExternalCrypto {
      get {
  try {
          Core.ExternalCryptoSettings valLocal = obj.GetSessionState();
          return valLocal != null ? new ExternalCrypto(valLocal) : null;
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
    }

    #if !WEBAPI_CONVERTER
    [EditorBrowsable(EditorBrowsableState.Never)]
    #endif
    private bool ShouldSerializeExternalCrypto() {
    	return false;
    }

    #if !WEBAPI_CONVERTER
/// <remarks>
/// Contains signatures that were included in the protected message.
/// </remarks>
    #endif
    [Category("PGPReader")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("Contains signatures that were included in the protected message.")]
    [Browsable(false)]
    public PGPSignatureList Signatures {
      get {
  try {
          Core.NativeSignatureList valLocal = obj.GetSignatureResults();
          return valLocal != null ? new PGPSignatureList(valLocal, true, 0) : null;
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxException(e);
  }

      }
    }

    #if !WEBAPI_CONVERTER
/// <remarks>
/// A collection of keys to be used for signature verification.
/// </remarks>
    #endif
    [Category("PGPReader")]
    #if !WEBAPI_CONVERTER
    [Description("A collection of keys to be used for signature verification.")]
    [Browsable(false)]
    #endif
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public PGPKeyList VerifyingKeys {
      get {
  try {
          Core.PgpKeyCollection valLocal = obj.GetVerifyingKeys();
          return valLocal != null ? new PGPKeyList(valLocal, false, 0) : null;
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxException(e);
  }

      }
      set {
  try {
          obj.SetVerifyingKeys(value != null ? (Core.PgpKeyCollection) value.GetUnderlyingObject() : null);
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxException(e);
  }

      }
    }
    #if !WEBAPI_CONVERTER
/// <remarks>
/// This property is set to True if the PGP message has been base64-encoded additionally (armored), and False otherwise.
/// </remarks>
    #endif
    [Category("PGPReader")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Indicates if the processed message had been base64-armored.")]
    [ReadOnly(true)]
    [Browsable(false)]
    #if !WEBAPI_CONVERTER
    [DefaultValue(false)]
    #endif
    public bool Armored {
      get {
  try {
          return obj.CheckProtected();
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
    }

    #if !WEBAPI_CONVERTER
/// <remarks>
/// This property is set to True if the PGP message has been compressed, and False otherwise.
/// </remarks>
    #endif
    [Category("PGPReader")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Indicates if the processed message had been compressed.")]
    [ReadOnly(true)]
    [Browsable(false)]
    #if !WEBAPI_CONVERTER
    [DefaultValue(false)]
    #endif
    public bool Compressed {
      get {
  try {
          return obj.CheckCompressed();
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
    }

    #if !WEBAPI_CONVERTER
/// <remarks>
/// This property can be used to pass the original signed data to the component in the byte array form.
/// </remarks>
    #endif
    [Category("PGPReader")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Use this property to pass the original signed data to component in the byte array form.")]
    [Browsable(false)]
    public byte[] DataBytes {
      get {
  try {
          return obj.GetDataBytes();
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
      set {
  try {
          obj.SetDataBytes(value != null ? (byte[]) value.Clone() : null);
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
    }

    #if !WEBAPI_CONVERTER
/// <remarks>
/// The name of the file containing the originally signed data.
/// </remarks>
    #endif
    [Category("PGPReader")]
    #if !WEBAPI_CONVERTER
    [DefaultValue("")]
    #endif
    [Description("The name of the file containing the original signed data.")]
    [Browsable(true)]
    public string DataFile {
      get {
  try {
          return obj.GetDataFileName();
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
      set {
  try {
          obj.SetDataFileName(value);
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
    }

    #if !WEBAPI_CONVERTER
/// <remarks>
/// This stream contains the originally signed data.
/// </remarks>
    #endif
    [Category("PGPReader")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    #if !WEBAPI_CONVERTER
    [DefaultValue(null)]
    #endif
    [Description("A stream containing the originally signed data.")]
    [Browsable(false)]
    public Stream DataStream {
      get {
  try {
          return obj.GetDataStream();
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
      set {
  try {
          obj.SetDataStream(value);
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
    }

    #if !WEBAPI_CONVERTER
/// <remarks>
/// Reserved.
/// </remarks>
    #endif
    [Category("PGPReader")]
    #if !WEBAPI_CONVERTER
    [DefaultValue(false)]
    #endif
    [Description("Reserved.")]
    [Browsable(true)]
    public bool FIPSMode {
      get {
  try {
          return obj.GetDirty();
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
      set {
  try {
          obj.SetDirty(value);
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
    }

    #if !WEBAPI_CONVERTER
/// <remarks>
/// This property can be used to pass the input to component in the byte array form.
/// </remarks>
    #endif
    [Category("PGPReader")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Use this property to pass the input to component in byte array form.")]
    [Browsable(false)]
    public byte[] InputBytes {
      get {
  try {
          return obj.GetInputBytes();
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
      set {
  try {
          obj.SetInputBytes(value != null ? (byte[]) value.Clone() : null);
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
    }

    #if !WEBAPI_CONVERTER
/// <remarks>
/// This property is used to provide the name of file to process.
/// </remarks>
    #endif
    [Category("PGPReader")]
    #if !WEBAPI_CONVERTER
    [DefaultValue("")]
    #endif
    [Description("Provides a filename of a file to process.")]
    [Browsable(true)]
    public string InputFile {
      get {
  try {
          return obj.GetInputFileName();
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
      set {
  try {
          obj.SetInputFileName(value);
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
    }

    #if !WEBAPI_CONVERTER
/// <remarks>
/// This property is used to specify the stream containing an input.
/// </remarks>
    #endif
    [Category("PGPReader")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("A stream containing the input to process.")]
    [Browsable(false)]
    #if !WEBAPI_CONVERTER
    [DefaultValue(null)]
    #endif
    public Stream InputStream {
      get {
  try {
          return obj.GetInputStream();
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
      set {
  try {
          obj.SetInputStream(value);
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
    }

    #if !WEBAPI_CONVERTER
/// <remarks>
/// This passphrase protects the private key being used for decryption.
/// </remarks>
    #endif
    [Category("PGPReader")]
    #if !WEBAPI_CONVERTER
    [DefaultValue("")]
    #endif
    [Description("Specifies a passphrase for the decryption key.")]
    [Browsable(true)]
    public string KeyPassphrase {
      get {
  try {
          return obj.GetKeyPassphrase();
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
      set {
  try {
          obj.SetKeyPassphrase(value);
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
    }

    #if !WEBAPI_CONVERTER
/// <remarks>
/// This property is used to read the output the component object has produced.
/// </remarks>
    #endif
    [Category("PGPReader")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Use this property to read the output the component object has produced.")]
    [ReadOnly(true)]
    [Browsable(false)]
    public byte[] OutputBytes {
      get {
  try {
          return obj.GetOutputBytes();
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
    }

    #if !WEBAPI_CONVERTER
/// <remarks>
/// This property is used to set a file for the output.
/// </remarks>
    #endif
    [Category("PGPReader")]
    [Browsable(true)]
    #if !WEBAPI_CONVERTER
    [DefaultValue("")]
    #endif
    [Description("The file where the encrypted and/or signed data will be saved.")]
    public string OutputFile {
      get {
  try {
          return obj.GetOutputFileName();
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
      set {
  try {
          obj.SetOutputFileName(value);
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
    }

    #if !WEBAPI_CONVERTER
/// <remarks>
/// This property is used to set a stream for the output.
/// </remarks>
    #endif
    [Category("PGPReader")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    #if !WEBAPI_CONVERTER
    [DefaultValue(null)]
    #endif
    [Description("The stream where the encrypted and/or signed data will be saved.")]
    [Browsable(false)]
    public Stream OutputStream {
      get {
  try {
          return obj.GetOutputStream();
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
      set {
  try {
          obj.SetOutputStream(value);
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
    }

    #if !WEBAPI_CONVERTER
/// <remarks>
/// This passphrase protects the data being decrypted.
/// </remarks>
    #endif
    [Category("PGPReader")]
    [Browsable(true)]
    #if !WEBAPI_CONVERTER
    [DefaultValue("")]
    #endif
    [Description("Specifies a message decryption password.")]
    public string Passphrase {
      get {
  try {
          return obj.GetPassphrase();
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
      set {
  try {
          obj.SetPassphrase(value);
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
    }

    #if !WEBAPI_CONVERTER
/// <remarks>
/// This property reports the number of bytes processed.
/// </remarks>
    #endif
    [Category("PGPReader")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Reports the number of bytes processed.")]
    [ReadOnly(true)]
    [Browsable(false)]
    #if !WEBAPI_CONVERTER
    [DefaultValue(0L)]
    #endif
    public Int64 ProcessedLength {
      get {
  try {
          return obj.ReadProcessedLength();
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
    }

    #if !WEBAPI_CONVERTER
/// <remarks>
/// A profile identifier to be used when creating a signature.
/// </remarks>
    #endif
    [Category("PGPReader")]
    #if !WEBAPI_CONVERTER
    [DefaultValue("")]
    #endif
    [Description("Specifies a pre-defined profile to apply when creating the signature.")]
    [Browsable(true)]
    public string Profile {
      get {
  try {
          return obj.GetOpaqueSetting();
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
      set {
  try {
          obj.SetOpaqueSetting(value);
  }
  catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
  }

      }
    }

#endregion

#region Configuration and Actions

    #if !WEBAPI_CONVERTER
/// <remarks>
/// Sets and retrieves configuration settings.
/// </remarks>
    #endif
    public String Config(String configurationString) {
        if (!rtk_pass) {
          Core.RuntimeKeyStore.ValidateRuntimeKey(517, typeof(PGPReader), rtk);
          rtk_pass = true;
        }
        if (configurationString == "NodeID") {
          return NodeInfo.NodeIdentity.GetNodeId();
        }
 try {
      return obj.HandleConfig(configurationString);
 }
 catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
 }

    }

    #if !WEBAPI_CONVERTER
/// <remarks>
/// This method is used to perform the PGP decryption and signature verification.
/// </remarks>
    #endif
    public void DecryptAndVerify() {
        if (!rtk_pass) {
          Core.RuntimeKeyStore.ValidateRuntimeKey(517, typeof(PGPReader), rtk);
          rtk_pass = true;
        }
        try {
      obj.DecryptAndVerify();
        }
        catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
    }



      }

    #if !WEBAPI_CONVERTER
    [BrowsableAttribute(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    #endif
    public Task DecryptAndVerifyAsync() {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey(517, typeof(PGPReader), rtk);
        rtk_pass = true;
      }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "DecryptAndVerifyAsync";
      return Task.Factory.StartNew(() => {
        Core.SecureBlackboxErrorBase exToFire = null;
        try {
          obj.DecryptAndVerify();
        }
        catch (Core.SecureBlackboxErrorBase e) {
          exToFire = e;
          if (DecryptAndVerifyCompleted == null) throw new SecureBlackboxPGPReaderException(e);
        }
        finally {
          asyncMethodName = "";
          if (DecryptAndVerifyCompleted != null) {
            PGPReaderAsyncCompletedEventArgs args = new PGPReaderAsyncCompletedEventArgs();
            if (exToFire != null) {
              args._ErrorCode = exToFire.GetErrorCode();
              args._Description = exToFire.GetDescription();
            }
            DecryptAndVerifyCompleted(this, args);
          }
        }
      });
    }

    #if !WEBAPI_CONVERTER
/// <remarks>
/// Lets the application perform a custom configuration action.
/// </remarks>
    #endif
    public String DoAction(String actionID, String actionParams) {
        if (!rtk_pass) {
          Core.RuntimeKeyStore.ValidateRuntimeKey(517, typeof(PGPReader), rtk);
          rtk_pass = true;
        }
        try {
      return obj.DoAction(actionID, actionParams);
        }
        catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
    }



      }

    #if !WEBAPI_CONVERTER
/// <remarks>
/// Resets the component to its initial state.
/// </remarks>
    #endif
    public void Reset() {
        if (!rtk_pass) {
          Core.RuntimeKeyStore.ValidateRuntimeKey(517, typeof(PGPReader), rtk);
          rtk_pass = true;
        }
        try {
      obj.Reset();
        }
        catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
    }



      }

    #if !WEBAPI_CONVERTER
/// <remarks>
/// This method is used to verify a detached PGP signature over the data given in DataFile, DataStream or DataBytes.
/// </remarks>
    #endif
    public void VerifyDetached() {
        if (!rtk_pass) {
          Core.RuntimeKeyStore.ValidateRuntimeKey(517, typeof(PGPReader), rtk);
          rtk_pass = true;
        }
        try {
      obj.VerifyDetached();
        }
        catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxPGPReaderException(e);
    }



      }

    #if !WEBAPI_CONVERTER
    [BrowsableAttribute(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    #endif
    public Task VerifyDetachedAsync() {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.ValidateRuntimeKey(517, typeof(PGPReader), rtk);
        rtk_pass = true;
      }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "VerifyDetachedAsync";
      return Task.Factory.StartNew(() => {
        Core.SecureBlackboxErrorBase exToFire = null;
        try {
          obj.VerifyDetached();
        }
        catch (Core.SecureBlackboxErrorBase e) {
          exToFire = e;
          if (VerifyDetachedCompleted == null) throw new SecureBlackboxPGPReaderException(e);
        }
        finally {
          asyncMethodName = "";
          if (VerifyDetachedCompleted != null) {
            PGPReaderAsyncCompletedEventArgs args = new PGPReaderAsyncCompletedEventArgs();
            if (exToFire != null) {
              args._ErrorCode = exToFire.GetErrorCode();
              args._Description = exToFire.GetDescription();
            }
            VerifyDetachedCompleted(this, args);
          }
        }
      });
    }

#endregion

#region Delegates

    public delegate void OnDecryptAndVerifyCompletedHandler(object sender, PGPReaderAsyncCompletedEventArgs e);
    public delegate void OnEncryptionInfoHandler(object sender, PGPReaderEncryptionInfoEventArgs e);
    public delegate void OnErrorHandler(object sender, PGPReaderErrorEventArgs e);
    public delegate void OnExternalDecryptHandler(object sender, PGPReaderExternalDecryptEventArgs e);
    public delegate void OnFileExtractionFinishHandler(object sender, PGPReaderFileExtractionFinishEventArgs e);
    public delegate void OnFileExtractionStartHandler(object sender, PGPReaderFileExtractionStartEventArgs e);
    public delegate void OnKeyPassphraseNeededHandler(object sender, PGPReaderKeyPassphraseNeededEventArgs e);
    public delegate void OnMultipleFilesFoundHandler(object sender, PGPReaderMultipleFilesFoundEventArgs e);
    public delegate void OnNotificationHandler(object sender, PGPReaderNotificationEventArgs e);
    public delegate void OnPassphraseNeededHandler(object sender, PGPReaderPassphraseNeededEventArgs e);
    public delegate void OnProgressHandler(object sender, PGPReaderProgressEventArgs e);
    public delegate void OnSignedHandler(object sender, PGPReaderSignedEventArgs e);
    public delegate void OnSupercoreInterceptHandler(object sender, PGPReaderSupercoreInterceptEventArgs e);
    public delegate void OnVerifyDetachedCompletedHandler(object sender, PGPReaderAsyncCompletedEventArgs e);

#endregion

  }
}
