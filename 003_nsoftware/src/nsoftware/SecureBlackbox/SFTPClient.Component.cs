using System;
using Core;
using System.ComponentModel;
namespace nsoftware.SecureBlackbox {
/// 
/// The SFTPClient class provides the functionality of an SFTP client.
/// 
/// 
///SFTPClient is a fully-featured client for SSH File Transfer Protocol. It connects to a remote server, authenticates the user and provides methods for secure file transfer.
/// 
/// 
/// 
///       To generate the client key run the  method, specifying the location to store the key and providing its parameters. As the method completes, it generates the user's key pair and saves it to the given file. The  property value is automatically updated when the method has finished its execution.
///       To specify the list of authorized servers the client can connect to, set the  property to the path to the file containing the list of trusted public keys. You may also trust individual keys by using the  method.
///       Once configured, use the  method to connect the client to a server. You may set the  property to use formal client authentication, as an alternative or to complement the password.
///       After the connection has been established, all of its parameters are available in the  object. Use the other properties of SFTPClient to configure the SSH engine of the server, if required.
///       Once connected, you can use the methods of the class to navigate the remote server, and to download and upload files.
///       You can use the  method to list contents of the current remote path. The  method returns the information for each item under the current path.
///       To download a file, use the method. To delete a file, use the method. You can rename any file using the method.
///       To disconnect from the server, call the  method.
/// 
/// 
/// 
/// 
/// 
/// 
/// 
/// 
/// 
/// SFTP Client
/// 
/// Class
/// SecureBlackbox.SFTPClient
/// 
/// 
/// Procedures (ordered by function)
/// 
/// 
/// Function
/// Description
/// 
/// 
/// Config
/// Sets or retrieves a configuration setting.
/// 
/// 
/// 
/// 
/// 
/// Events (alphabetically)
/// 
/// 
/// Event
/// Description
/// 
/// 
/// 
/// AbsolutePathCompleted
/// This event fires when the AbsolutePathAsync method completes its execution.
/// 
/// 
/// ChangeDirCompleted
/// This event fires when the ChangeDirAsync method completes its execution.
/// 
/// 
/// ConnectCompleted
/// This event fires when the ConnectAsync method completes its execution.
/// 
/// 
/// CreateLinkCompleted
/// This event fires when the CreateLinkAsync method completes its execution.
/// 
/// 
/// DeleteDirCompleted
/// This event fires when the DeleteDirAsync method completes its execution.
/// 
/// 
/// DeleteFileCompleted
/// This event fires when the DeleteFileAsync method completes its execution.
/// 
/// 
/// DeleteFilesCompleted
/// This event fires when the DeleteFilesAsync method completes its execution.
/// 
/// 
/// DirExistsCompleted
/// This event fires when the DirExistsAsync method completes its execution.
/// 
/// 
/// DisconnectCompleted
/// This event fires when the DisconnectAsync method completes its execution.
/// 
/// 
/// DownloadBytesCompleted
/// This event fires when the DownloadBytesAsync method completes its execution.
/// 
/// 
/// DownloadFileCompleted
/// This event fires when the DownloadFileAsync method completes its execution.
/// 
/// 
/// DownloadFilesCompleted
/// This event fires when the DownloadFilesAsync method completes its execution.
/// 
/// 
/// DownloadStreamCompleted
/// This event fires when the DownloadStreamAsync method completes its execution.
/// 
/// 
/// ExecuteSSHCommandCompleted
/// This event fires when the ExecuteSSHCommandAsync method completes its execution.
/// 
/// 
/// ExtensionCmdCompleted
/// This event fires when the ExtensionCmdAsync method completes its execution.
/// 
/// 
/// FileExistsCompleted
/// This event fires when the FileExistsAsync method completes its execution.
/// 
/// 
/// GetCurrentDirCompleted
/// This event fires when the GetCurrentDirAsync method completes its execution.
/// 
/// 
/// GetFileSizeCompleted
/// This event fires when the GetFileSizeAsync method completes its execution.
/// 
/// 
/// ListDirCompleted
/// This event fires when the ListDirAsync method completes its execution.
/// 
/// 
/// MakeDirCompleted
/// This event fires when the MakeDirAsync method completes its execution.
/// 
/// 
/// RenameFileCompleted
/// This event fires when the RenameFileAsync method completes its execution.
/// 
/// 
/// RequestAttributesCompleted
/// This event fires when the RequestAttributesAsync method completes its execution.
/// 
/// 
/// SetAttributesCompleted
/// This event fires when the SetAttributesAsync method completes its execution.
/// 
/// 
/// SupercoreIntercept
/// Allows to work with underlying SBB component.
/// 
/// 
/// UploadBytesCompleted
/// This event fires when the UploadBytesAsync method completes its execution.
/// 
/// 
/// UploadFileCompleted
/// This event fires when the UploadFileAsync method completes its execution.
/// 
/// 
/// UploadFilesCompleted
/// This event fires when the UploadFilesAsync method completes its execution.
/// 
/// 
/// UploadStreamCompleted
/// This event fires when the UploadStreamAsync method completes its execution.
/// 
/// 
/// AuthAttempt
/// Fires when an authentication attempt is performed.
/// 
/// 
/// AuthFailed
/// Fires if an authentication attempt fails.
/// 
/// 
/// AuthSucceeded
/// Reports a successful authentication.
/// 
/// 
/// Banner
/// Reports the receipt of the Welcome message from the server.
/// 
/// 
/// Disconnect
/// Reports SFTP connection closure.
/// 
/// 
/// Error
/// Information about errors during SFTP connection.
/// 
/// 
/// ExternalSign
/// Handles remote or external signing initiated by the SignExternal method or other source.
/// 
/// 
/// FileNameChangeNeeded
/// Asks the application for a new file name.
/// 
/// 
/// FileOperation
/// Signifies the start of a file transfer operation.
/// 
/// 
/// FileOperationResult
/// Signifies the completion of a file transfer operation.
/// 
/// 
/// KnownKeyReceived
/// Signals that the server has introduced itself with a known key.
/// 
/// 
/// ListEntry
/// Reports a directory listing entry to the application.
/// 
/// 
/// Notification
/// This event notifies the application about an underlying control flow event.
/// 
/// 
/// PasswordChangeRequest
/// Signals that the server requests a password change.
/// 
/// 
/// PrivateKeyNeeded
/// Asks the application for the client's private key.
/// 
/// 
/// Progress
/// Fires periodically during the data transfer.
/// 
/// 
/// UnknownKeyReceived
/// Signals that the server has introduced itself with an unknown key.
/// 
/// 
/// 
/// 
/// 
/// Configuration Settings (unordered by function)
/// 
/// 
/// Config Settings
/// Description
/// 
/// 
/// AuthAttempts
/// Specifies the number of SSH authentication attempts.
/// 
/// 
/// AutoAdjustTransferBlock
/// Specifies whether to adjust the send and receive buffer sizes automatically.
/// 
/// 
/// ConflictResolutionMode
/// Defines the approach that should be used to resolve various conflicts during batch processing.
/// 
/// 
/// DownloadBlockSize
/// The download block size in bytes.
/// 
/// 
/// ExternalCrypto
/// Provides access to external signing and DC parameters.
/// 
/// 
/// FIPSMode
/// Reserved.
/// 
/// 
/// ForceCompression
/// Enforces compression for the SSH layer.
/// 
/// 
/// Key
/// Contains the client's SSH key.
/// 
/// 
/// MaxSFTPVersion
/// Higher SFTP version to support.
/// 
/// 
/// MinSFTPVersion
/// Lower SFTP version to support.
/// 
/// 
/// Password
/// Specifies user's authentication password.
/// 
/// 
/// PipelineLength
/// The number of parallelized transfer requests.
/// 
/// 
/// Proxy
/// The proxy server settings.
/// 
/// 
/// ServerKey
/// Returns the server's public key.
/// 
/// 
/// SocketSettings
/// Manages network connection settings.
/// 
/// 
/// SSHSettings
/// The SSH connection settings.
/// 
/// 
/// TrustedKeysFile
/// A file containing the keys of authorized servers.
/// 
/// 
/// UploadBlockSize
/// The upload block size in bytes.
/// 
/// 
/// Username
/// The client's username to authenticate to the server.
/// 
/// 
/// UseUTF8
/// Enables UTF8 for all string content.
/// 
/// 
/// Version
/// The SFTP version negotiated.
/// 
/// 
/// 
/// 
/// 
public class SFTPClient : IDisposable , IFileTransferEvents , ISupercoreEvents
{	

	#region Shared

	private static readonly object licenseManagerLock = new object();
	
	
	private static object httpCtx = null;

	/// <summary>
	/// This always returns null. The catch only keeps the signature safe to call.
	/// </summary>
	private static object GetHttpContextBase()
	{
		try
		{
			
			return null;
		}
		catch
		{
			return null;
		}
	}
	
	/// <summary>
	/// A value assigned to httpCtx takes priority over GetHttpContextBase. Either way, any failure
	/// yields null.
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
	#endregion

	SftpComponent obj;
	/// <summary>
	/// This object is handed to obj at construction as its lock context. SyncRoot can later replace
	/// it through obj.SetContext.
	/// </summary>
	object syncObj;
	string rtk;
	bool rtk_pass;
	private System.ComponentModel.License lob = null;
	/// <summary>
	/// An empty string means no Async call is running. The non-empty name is used in the busy
	/// message.
	/// </summary>
	private string asyncMethodName = "";

  /// 
  /// Creates an instance of SFTPClient uninitialized.
  /// 
	public SFTPClient() : this((System.ComponentModel.IContainer) null,null) {}

  /// 
  /// Creates an instance of SFTPClient uninitialized, using the specified RuntimeLicense with the component.
  /// 
  /// 
 /// A valid run-time license key.
 /// <related doc="runtime_licenses"/>
 /// 
	public SFTPClient(string rtk) : this((System.ComponentModel.IContainer) null,rtk) {}
	/// 
  /// Creates an instance of SFTPClient with the specified container.
  /// 
  /// 
 /// An IContainer that represents the container for this instance of the component.
 /// The component adds itself to this container.
 /// 
 /// 
 /// The IContainer interface is defined in the System.ComponentModel namespace.
 /// Using the IContainer interface, designers (such as Microsoft(R) Visual Studio.NET(R)) can provide
 /// Integrated Development Environments (IDE's) with full design-time support for components.<br/>
 /// <br/>
 /// To use the designer to edit components in the IDE, the IDE must have
 /// access to the project assembly (dll). If you receive errors when adding components to the Toolbox:<br/>
 /// <br/>
 /// - Save the solution before adding components to the Toolbox<br/>
 /// - Make sure that the solution builds the component dll to folder <i>bin\<Anycpu, x86, x64>\<(Debug|Release|etc)>\</i> of the project<br/>
 /// - Check that the project is not signed and that '<i>Sign the assembly</i>' is <b>not</b> checked under the project's Signing properties. This step is required for use with Visual Studio Forms Designer<br/>
 /// 
 /// 
	public SFTPClient(System.ComponentModel.IContainer container) : this(container,null) {}
	
	
	/// 
  /// Creates an instance of SFTPClient with the specified container, using the provided RuntimeLicense.
  /// 
  /// 
		/// An IContainer that represents the container for this instance of the component.
		/// The component adds itself to this container.
		/// 
		/// 
		/// 
		/// The IContainer interface is defined in the System.ComponentModel namespace.
		/// Using the IContainer interface, designers (such as Microsoft(R) Visual Studio.NET(R)) can provide
		/// Integrated Development Environments (IDE's) with full design-time support for components.<br/>
		/// <br/>
		/// To use the designer to edit components in the IDE, the IDE must have
		/// access to the project assembly (dll). If you receive errors when adding components to the Toolbox:<br/>
		/// <br/>
		/// - Save the solution before adding components to the Toolbox<br/>
		/// - Make sure that the solution builds the component dll to folder <i>bin\<Anycpu, x86, x64>\<(Debug|Release|etc)>\</i> of the project<br/>
		/// - Check that the project is not signed and that '<i>Sign the assembly</i>' is <b>not</b> checked under the project's Signing properties. This step is required for use with Visual Studio Forms Designer<br/>
		/// 
		/// A valid run-time license key.
	/// <related doc="runtime_licenses"/>
 	/// 
		public SFTPClient(System.ComponentModel.IContainer container, string rtk)
	{
		// Adding a handle to the container before any other setup lets the container dispose this
		// instance even if later steps fail.
		if (container != null) container.Add(new ContainerHandle(this));
		
		// This runs before obj is created, outside the try block, so any failure here aborts
		// construction.
		Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
		
		try
		{
			syncObj = new Object();
			obj = new SftpComponent(this, syncObj);
			
			// These initial values match the DefaultValue attributes on the properties: 1 attempt,
			// a 65536-byte download block, a 32256-byte upload block, a pipeline of 32, and SFTP
			// versions 0 to 6. Change both places together, or designer serialization will
			// disagree with runtime defaults.
			obj.SetAuthAttempts(1);
			obj.SetAutoAdjustTransferBlock(true);
			obj.SetTransferMode(0);
			obj.SetDownloadBlockSize(65536);
			obj.SetDirty(false);
			obj.SetForceCompression(false);
			obj.SetMaxVersion(6);
			obj.SetMinVersion(0);
			obj.SetPassword("");
			obj.SetPipelineLength(32);
			obj.SetTrustedKeysPath("");
			obj.SetUploadBlockSize(32256);
			obj.SetUsername("");
			obj.SetUseUtf8(false);
		}
		catch(SecureBlackboxErrorBase)
		{
		}
		
		// When this check passes, the run-time key check is skipped and every later method call
		// goes straight to obj.
		if (FeatureFlags.IsSupported())
		{
			rtk_pass = true;
			return ;
		}
 
		// A null key leaves rtk_pass false, so the license is checked on the first method call
		// instead.
		if (rtk != null)
		{
		
			this.rtk = rtk;
			
			// Any failure of this check propagates from the constructor, and rtk_pass stays false.
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;

			
			// The key is passed on only after the check above has returned without throwing.
			Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
			
		}
		
		return ;
	}

	/// <summary>
	/// lob is released and set to null, but obj is disposed without being cleared, so calls after
	/// Dispose still reach the disposed obj.
	/// </summary>
	private void MyDispose()
	{
		if (lob != null)
		{
			lob.Dispose();
			lob = null;
		}
		if (obj != null)
		{
			obj.Dispose();
		}
	}
	
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[System.ComponentModel.Category("SFTPClient")]
	[System.ComponentModel.Browsable(false)]
	[Description("Runtime license key (derived automatically from the development license).")]
	public string RuntimeLicense
	{
		get {
		
			// A non-empty key, set explicitly or found earlier, is returned without another
			// lookup.
			if (rtk != null && rtk.Length > 0) return rtk;
			
			
			// Lookup failures are ignored. The getter then returns an empty string rather than
			// throwing.
			try
		        {
		        	int licenseFlags = 0;
				rtk = RuntimeKeyStore.GetRuntimeLicense(801, typeof(SFTPClient), ref licenseFlags);
				
		        }
		        catch (System.Exception)
		        {
		        }
		        // A key found by lookup is passed on in the same way as a key set through the
		        // setter.
		        if (!String.IsNullOrEmpty(rtk))
		        {
		       
		        	Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
		        	
		        }
		        
		        
			if (rtk != null) return (string) rtk;
			return "";
		}
		set { 
			// The value "-" is a reset command. It clears the stored key and passes an empty key
			// on.
			if (value == "-")
			{
				rtk = null;
				Neo.NeoOuterLayerEndpoint.SetRtk("");
				return;
			}
			// Null or empty values are ignored, so they cannot clear a key; use "-" for that.
			if (value != null && value.Length > 0)
			{
				rtk = value;
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
			}
		}
	}

	/// <summary>
	/// Resources are released only when disposing is true. The finalizer path has nothing to free.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		
		if (disposing)
		{
			MyDispose();
		}
	}

	public void Dispose() 
	{
		Dispose(true);
		// There is no finalizer work, so finalization is suppressed once Dispose has run.
		System.GC.SuppressFinalize(this);
	}

  /// 
  /// Allows to work with underlying SBB component.
  /// 
  /// 
  /// 
		/// This event is provided merely for support purposes.
		/// Signals about every callback coming from SBB/Remote SBB component and provides low-level data behind the callback. Use with caution.
  /// 
	[Description("Allows to work with underlying SBB component.")]
	public event OnSupercoreInterceptHandler OnSupercoreIntercept;
	
	public delegate void OnSupercoreInterceptHandler(object sender, SFTPClientSupercoreInterceptEventArgs e);

  /// 
  /// Fires when an authentication attempt is performed.
  /// 
  /// 
  /// 
/// This event fires for every authentication attempt done by SFTPClient (for example <i>Password</i> based authentication or <i>PublicKey</i> based authentication etc.).
  /// 
	[Description("Fires when an authentication attempt is performed.")]
	public event OnAuthAttemptHandler OnAuthAttempt;
	
	public delegate void OnAuthAttemptHandler(object sender, SFTPClientAuthAttemptEventArgs e);

  /// 
  /// Fires if an authentication attempt fails.
  /// 
  /// 
  /// 
/// This event fires when SFTPClient authentication attempt fails.
  /// 
	[Description("Fires if an authentication attempt fails.")]
	public event OnAuthFailedHandler OnAuthFailed;
	
	public delegate void OnAuthFailedHandler(object sender, SFTPClientAuthFailedEventArgs e);

  /// 
  /// Reports a successful authentication.
  /// 
  /// 
  /// 
/// This event fires after a successful authentication on the SFTP server.
  /// 
	[Description("Reports a successful authentication.")]
	public event OnAuthSucceededHandler OnAuthSucceeded;
	
	public delegate void OnAuthSucceededHandler(object sender, SFTPClientAuthSucceededEventArgs e);

  /// 
  /// Reports the receipt of the Welcome message from the server.
  /// 
  /// 
  /// 
  /// 
  /// When the welcome message is received from the SSH server, the SFTPClient component will fire the Banner event with the contents of the welcome message in the text parameter.
  /// 
  /// 
  /// You may ignore this event if no welcome message is expected, or if the handling of the welcome message is performed at a later stage, when first data is received from the server.
  /// 
  /// 
  /// The SSH specification prescribes the UTF-8 encoding for the welcome message, and thus the text data has been decoded from UTF-8 and converted to Unicode.
  /// 
  /// 
  /// SSH banners are typically short and should fit into one line of text. However, if the client application expects the server to send back a longer text, they should be prepared to accept it in full. Likewise, if the higher-level protocol is capable of sending multi-line banners as per the respective specifications, the client machine should be configured to continuously accept data from each banner line until the last empty line is received.
  /// 
  /// 
  /// To better illustrate these requirements, consider an example of the SSH protocol, which allows the server to send any number of Welcome packets to the client before the channel is established. A properly configured component will accept at least one packet, possibly all that have been sent. Being notified with the contents of the message, the client application can then request its console/viewer to print it.
  /// 
  /// 
  /// In the event that the client wishes to disconnect forcibly in response to the welcome, the disconnect may be initiated immediately from within the event handler, before the control is returned to the caller. The subsequent behavior will depend on the underlying protocol.
  /// 
  /// 
/// SSCORE returns the welcome message as an array of bytes encoded in UTF-8. In order to convert it to a readable string, a conversion might need to be made based on the data contained in the array.
  /// 
	[Description("Reports the receipt of the Welcome message from the server.")]
	public event OnBannerHandler OnBanner;
	
	public delegate void OnBannerHandler(object sender, SFTPClientBannerEventArgs e);

  /// 
  /// Reports SFTP connection closure.
  /// 
  /// 
  /// 
  /// Normally when no more data is expected from the server and all buffers have been flushed, the SFTPClient component fires the Disconnect event with argument argClosingReason equal to 0. This is the end of the session.
  /// 
  /// 
  /// In need, the client may initiate immediate disconnect from the event handler. It will be performed as soon as the control is returned to the caller.
  /// 
  /// 
  /// If, however, the component is configured for SSL or TLS connection, the disconnect might be made with error codes different from 0. Some well-known non-zero values have specific associated meanings. The full list of known codes includes the following values:
  /// 
  /// 
  /// 
  /// <b>Protocol specific codes:</b>
  /// 
  /// 
  /// Code
  /// Description
  /// 
  /// 
  /// 301
  /// (EPROTO_GRACEFUL_CLOSURE) The peer sent the close alert.
  /// 
  /// 
  /// 302
  /// (EPROTO_ABRUPT_CLOSURE) The peer closed connection without sending the close alert.
  /// 
  /// 
  /// 303
  /// (EPROTO_CONNECTION_RESET) The session has been reset.
  /// 
  /// 
  /// 304
  /// (EPROTO_CONNECTION_TIMEOUT) A connection timeout occurred.
  /// 
  /// 
  /// 
  /// 
  /// 
  /// The component may disconnect with various error codes generated by the underlying OS or a network component. In this case the code values are specific to the code source and an additional description will be given.
  /// 
  /// 
  /// You may also see zero error code in cases, when the connection has ended forcibly, for example if the peer lost the connection, reset or closed it without leaving a proper closure sequence.
  /// 
  /// 
  /// When the connection is closed without a proper protocol sequence or otherwise not as anticipated by the component, you may additionally see the Error event.
  /// 
	[Description("Reports SFTP connection closure.")]
	public event OnDisconnectHandler OnDisconnect;
	
	public delegate void OnDisconnectHandler(object sender, SFTPClientDisconnectEventArgs e);

  /// 
  /// Information about errors during SFTP connection.
  /// 
  /// 
  /// 
  /// 
  /// Information about errors during SFTP connection is provided through this event.
  /// 
  /// 
  /// 
  /// <B>Note: </B>Please note, that the throwable exceptions are getting fired and thrown only from our <B>.NET</B> wrappers.
  /// 
	[Description("Information about errors during SFTP connection.")]
	public event OnErrorHandler OnError;
	
	public delegate void OnErrorHandler(object sender, SFTPClientErrorEventArgs e);

  /// 
  /// Handles remote or external signing initiated by the SignExternal method or other source.
  /// 
  /// 
  /// 
  /// The event is fired in the following (and possibly other) cases: during the SSH authentication, if the component is configured for public key authentication; when signing data with external means by calling SignExternal or other method that accepts external signature. In either case, the event parameters reflect the context where the signing is initiated by the component.
  /// 
  /// 
  /// Consider the following settings of the parameters:
  /// 
  /// 
  /// HashAlgorithm (algorithm used for hashing data prior to creating the signature; currently only "SHA-256" is supported);
  /// 
  /// Pars (describes the format of the exchanged data; possible values are "SSH" (SSH-specific format; default) and "Plain"; in case of remote crypto, may also include other algorithm-specific parameters, for example salt or length).
  /// 
  /// 
  /// 
  /// With the default settings, data in parameter Data is delivered as a Base64-encoded, properly formatted and structured SSH-specific data blob for signing. It consists of two parts: the first part contains a randomly chosen SSH session ID, the second part has the structure as outlined in RFC 4252, Section 7 and includes the description of the desired signing algorithm, the SSH user name, and the public key.
  /// 
  /// 
  /// The resulting signature must be returned in the SignedData parameter. The component will do the final assembly of the signing result and convert it to an SSH-specific format.
  /// 
  /// 
/// With other settings of HashAlgorithm and Pars, data in the Data parameter is delivered in hex encoding. Such usage is primarily intended to support remote signing (or remote decryption) via third-party services. In these cases, the resulting signature must be returned in the SignedData parameter in hex encoding again. The signing result should be final, as no post-processing will be made on it. Please refer to the ExternalSign Event section to obtain more information on external cryptography.
  /// 
  /// 
  /// Please see the event parameter details for more information about the event arguments.
  /// 
	[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
	public event OnExternalSignHandler OnExternalSign;
	
	public delegate void OnExternalSignHandler(object sender, SFTPClientExternalSignEventArgs e);

  /// 
  /// Asks the application for a new file name.
  /// 
  /// 
  /// 
/// This event fires when SFTPClient encounters a file which already exists on the target side. It passes the name of the file, the original path for the file, and the destination path. The application may alter the name of the file; if it is different from the original name, the component will rename the target file to match this name.
  /// 
	[Description("Asks the application for a new file name.")]
	public event OnFileNameChangeNeededHandler OnFileNameChangeNeeded;
	
	public delegate void OnFileNameChangeNeededHandler(object sender, SFTPClientFileNameChangeNeededEventArgs e);

  /// 
  /// Signifies the start of a file transfer operation.
  /// 
  /// 
  /// 
/// This event fires when an I/O operation starts. It passes the operation number, remote and local paths, and the boolean members that control whether the entire folder in the path should be skipped from the transfer, as well as whether the entire data transfer operation should be canceled.
  /// 
	[Description("Signifies the start of a file transfer operation.")]
	public event OnFileOperationHandler OnFileOperation;
	
	public delegate void OnFileOperationHandler(object sender, SFTPClientFileOperationEventArgs e);

  /// 
  /// Signifies the completion of a file transfer operation.
  /// 
  /// 
  /// 
/// This event fires when an I/O operation completes. It passes the operation number, remote and local paths, the error code and a comment for the code, as well as the boolean variable that controls whether the entire data transfer operation should be canceled.
  /// 
	[Description("Signifies the completion of a file transfer operation.")]
	public event OnFileOperationResultHandler OnFileOperationResult;
	
	public delegate void OnFileOperationResultHandler(object sender, SFTPClientFileOperationResultEventArgs e);

  /// 
  /// Signals that the server has introduced itself with a known key.
  /// 
  /// 
  /// 
  /// The SFTPClient component fires KnownKeyReceived when the server has introduced itself with a known key, i.e. the key is already in TrustedKeysFile.
  /// 
  /// 
  /// You may ignore the event and the client will continue handshake. If you need to cancel the entire connection sequence, raise an exception or use the Disconnect method.
  /// 
  /// 
  /// The algorithm, bits and fingerprintSHA256 parameters contain the description and fingerprint of the key.
  /// 
	[Description("Signals that the server has introduced itself with a known key.")]
	public event OnKnownKeyReceivedHandler OnKnownKeyReceived;
	
	public delegate void OnKnownKeyReceivedHandler(object sender, SFTPClientKnownKeyReceivedEventArgs e);

  /// 
  /// Reports a directory listing entry to the application.
  /// 
  /// 
  /// 
  /// This event fires when fetching entry data from the current directory listing, returned by the ListDirBegin method. For each directory entry, fileName will contain its name.
  /// 
	[Description("Reports a directory listing entry to the application.")]
	public event OnListEntryHandler OnListEntry;
	
	public delegate void OnListEntryHandler(object sender, SFTPClientListEntryEventArgs e);

  /// 
  /// This event notifies the application about an underlying control flow event.
  /// 
  /// 
  /// 
		/// eventID provides the event ID code. The list of possible codes depends on the component; see the respective class for more information.
		/// 
		/// 
		/// eventParam provides the event parameter.
		/// 
		/// 
		/// The parameter's meaning depends on the event ID.
		/// 
  /// 
	[Description("This event notifies the application about an underlying control flow event.")]
	public event OnNotificationHandler OnNotification;
	
	public delegate void OnNotificationHandler(object sender, SFTPClientNotificationEventArgs e);

  /// 
  /// Signals that the server requests a password change.
  /// 
  /// 
  /// 
  /// The SFTPClient component fires PasswordChangeRequest when the server requests a password change. The prompt will contain the message string sent by the server. The server may supply the message in plain text, in which case Unicode will be stored in the component, or the message may be sent in a binary encoding. Consult the protocol description for more information.
  /// 
  /// 
  /// The application must specify the new password desired by the user in the newPassword parameter.
  /// 
  /// 
  /// If the application doesn't support password updates, the Cancel parameter may be set to true. This will prevent the component from sending the request. You may also ignore the event and wait until the server asks for the new password.
  /// 
	[Description("Signals that the server requests a password change.")]
	public event OnPasswordChangeRequestHandler OnPasswordChangeRequest;
	
	public delegate void OnPasswordChangeRequestHandler(object sender, SFTPClientPasswordChangeRequestEventArgs e);

  /// 
  /// Asks the application for the client's private key.
  /// 
  /// 
  /// 
  /// Use this event to load the local private key. This event is fired only if no private key has been loaded either using the Key config setting or by calling one of the key loading methods prior to performing the connection.
  /// 
  /// 
  /// 
  /// If client authentication is enabled but no key is available from the event handler, the component will proceed to SSH handshake and abort if the server responds with an authentication challenge.
  /// 
  /// 
  /// 
  /// Setting Skip to true specifies that no key is available. Note, that in such case the negotiation will continue following the SSH specification, and possibly failing, if the authentication with a key was required by the server.
  /// 
	[Description("Asks the application for the client's private key.")]
	public event OnPrivateKeyNeededHandler OnPrivateKeyNeeded;
	
	public delegate void OnPrivateKeyNeededHandler(object sender, SFTPClientPrivateKeyNeededEventArgs e);

  /// 
  /// Fires periodically during the data transfer.
  /// 
  /// 
  /// 
  /// Warning:  Please note that this event is <i>not</i> guaranteed to be delivered after transfer has finished. This is an expected behavior.
  /// 
  /// 
/// SFTPClient fires the Progress event during the data transfer at intervals specified in the SFTPClient DataTransferInterval config setting. The arguments total and current are size indicators. Set the cancel parameter to True to interrupt the operation.
  /// 
	[Description("Fires periodically during the data transfer.")]
	public event OnProgressHandler OnProgress;
	
	public delegate void OnProgressHandler(object sender, SFTPClientProgressEventArgs e);

  /// 
  /// Signals that the server has introduced itself with an unknown key.
  /// 
  /// 
  /// 
  /// The SFTPClient component fires UnknownKeyReceived when the server has introduced itself with an unknown key, i.e. the key is not in TrustedKeysFile.
  /// 
  /// 
  /// To continue negotiation, return TKA_ACCEPT in the action parameter and SFTPClient will proceed with handshake.
  /// 
  /// 
  /// To instruct SFTPClient to add the key permanently to the list of trusted, return TKA_REMEMBER in the action parameter and also set the Trusted parameter to true. In this case, the key will be stored in TrustedKeysFile after successful negotiation. Unless TrustedKeysFile config setting is directed to a writable file, the action will cancel and SFTPClient will raise an exception.
  /// 
  /// 
  /// If the server key is invalid (e.g. has expired) return TKA_ACCEPT if the event is just informational and SFTPClient should continue with the handshake, TKA_REMEMBER if SFTPClient should add the key to the trusted keys file and continue handshake, or TKA_CANCEL if SFTPClient should cancel the connection. Connection cancellation is recommended unless the server key is confirmed to be the same as expected. 
  /// 
  /// 
/// The algorithm, bits and fingerprintSHA256 parameters contain the description and fingerprint of the key.
  /// 
	[Description("Signals that the server has introduced itself with an unknown key.")]
	public event OnUnknownKeyReceivedHandler OnUnknownKeyReceived;
	
	public delegate void OnUnknownKeyReceivedHandler(object sender, SFTPClientUnknownKeyReceivedEventArgs e);

	
	public delegate void OnAbsolutePathCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnAbsolutePathCompletedHandler AbsolutePathCompleted;
	
	public delegate void OnChangeDirCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnChangeDirCompletedHandler ChangeDirCompleted;
	
	public delegate void OnConnectCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnConnectCompletedHandler ConnectCompleted;
	
	public delegate void OnCreateLinkCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnCreateLinkCompletedHandler CreateLinkCompleted;
	
	public delegate void OnDeleteDirCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnDeleteDirCompletedHandler DeleteDirCompleted;
	
	public delegate void OnDeleteFileCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnDeleteFileCompletedHandler DeleteFileCompleted;
	
	public delegate void OnDeleteFilesCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnDeleteFilesCompletedHandler DeleteFilesCompleted;
	
	public delegate void OnDirExistsCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnDirExistsCompletedHandler DirExistsCompleted;
	
	public delegate void OnDisconnectCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnDisconnectCompletedHandler DisconnectCompleted;
	
	public delegate void OnDownloadBytesCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnDownloadBytesCompletedHandler DownloadBytesCompleted;
	
	public delegate void OnDownloadFileCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnDownloadFileCompletedHandler DownloadFileCompleted;
	
	public delegate void OnDownloadFilesCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnDownloadFilesCompletedHandler DownloadFilesCompleted;
	
	public delegate void OnDownloadStreamCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnDownloadStreamCompletedHandler DownloadStreamCompleted;
	
	public delegate void OnExecuteSSHCommandCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnExecuteSSHCommandCompletedHandler ExecuteSSHCommandCompleted;
	
	public delegate void OnExtensionCmdCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnExtensionCmdCompletedHandler ExtensionCmdCompleted;
	
	public delegate void OnFileExistsCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnFileExistsCompletedHandler FileExistsCompleted;
	
	public delegate void OnGetCurrentDirCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnGetCurrentDirCompletedHandler GetCurrentDirCompleted;
	
	public delegate void OnGetFileSizeCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnGetFileSizeCompletedHandler GetFileSizeCompleted;
	
	public delegate void OnListDirCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnListDirCompletedHandler ListDirCompleted;
	
	public delegate void OnMakeDirCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnMakeDirCompletedHandler MakeDirCompleted;
	
	public delegate void OnRenameFileCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnRenameFileCompletedHandler RenameFileCompleted;
	
	public delegate void OnRequestAttributesCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnRequestAttributesCompletedHandler RequestAttributesCompleted;
	
	public delegate void OnSetAttributesCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnSetAttributesCompletedHandler SetAttributesCompleted;
	
	public delegate void OnUploadBytesCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnUploadBytesCompletedHandler UploadBytesCompleted;
	
	public delegate void OnUploadFileCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnUploadFileCompletedHandler UploadFileCompleted;
	
	public delegate void OnUploadFilesCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnUploadFilesCompletedHandler UploadFilesCompleted;
	
	public delegate void OnUploadStreamCompletedHandler(object sender, SFTPClientAsyncCompletedEventArgs e);
	
	public event OnUploadStreamCompletedHandler UploadStreamCompleted;
	

  /// 
  /// Gets or sets an object that can be used to synchronize access to this component.
  /// 
	///
	/// Synchronizing access to methods
	/// 
	///
	/// [ C# example ]
	/// 
	///   using nsoftware.SecureBlackbox;
	/// 
	///   SFTPClient component = new SFTPClient();
	///   lock (component.SyncRoot) {
	///     // Perform synchronized operations on component, such as:
	///     // component.Config(...);
	///     // component.Method1(...);
	///     // component.Method2(...);
	///     // component.Prop1 = ...;
	///   }
	///   component.Dispose();
	/// 
	///   
	/// 
	/// [ VB.NET example ]
	/// 
	///   Imports nsoftware.SecureBlackbox
	/// 
	///   Dim component As New SFTPClient()
	///   SyncLock (component.SyncRoot)
	///     ' Perform synchronized operations on component, such as:
	///     ' component.Config(...)
	///     ' component.Method1(...)
	///     ' component.Method2(...)
	///     ' component.Prop1 = ...
	///   End SyncLock
	///   component.Dispose()
  /// 
  /// 
  /// 
	[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	[System.ComponentModel.Browsable(false)]
	public object SyncRoot { get { return obj.GetContext(); } set { obj.SetContext(value); } }

	/// <summary>
	/// These Fire methods are public so obj can raise events through the interfaces. They are
	/// hidden from IntelliSense and are not meant for callers.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSupercoreIntercept(int opId, string id, object sbbObj)
	{
		// If no handler is attached, nothing happens and any in/out arrays keep the caller's
		// values.
		if (OnSupercoreIntercept != null)
		{
			SFTPClientSupercoreInterceptEventArgs e = new SFTPClientSupercoreInterceptEventArgs();
			// Every event argument receives obj's name as its Charset before the handler runs.
			e.Charset = obj.GetName();
			e._opId = opId;
			e._id = id;
			e._obj = sbbObj;
			try
			{
				OnSupercoreIntercept(this, e);
			}
			catch(System.Exception ex)
			{
				// An exception from a user handler is not allowed to propagate into obj. It is
				// wrapped with code -1, reported through OnError if attached, and then stored with
				// obj.SetError.
				SecureBlackboxErrorBase __ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
				if(OnError != null)
				{
					SFTPClientErrorEventArgs err = new SFTPClientErrorEventArgs();
					err._ErrorCode = __ex.GetErrorCode();
					err._Description = __ex.GetDescription();
					OnError(this, err);
				}
				
				
				// The error is stored in obj even when OnError is attached, so obj can fail the
				// running operation after the handler returns.
				obj.SetError(__ex);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireAuthAttempt(int authType)
	{
		if (OnAuthAttempt != null)
		{
			SFTPClientAuthAttemptEventArgs e = new SFTPClientAuthAttemptEventArgs();
			e.Charset = obj.GetName();
			e._AuthType = authType;
			try
			{
				OnAuthAttempt(this, e);
			}
			catch(System.Exception ex)
			{
				SecureBlackboxErrorBase __ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AuthAttempt event handler: " + ex.Message);
				if(OnError != null)
				{
					SFTPClientErrorEventArgs err = new SFTPClientErrorEventArgs();
					err._ErrorCode = __ex.GetErrorCode();
					err._Description = __ex.GetDescription();
					OnError(this, err);
				}
				
				
				obj.SetError(__ex);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireAuthFailed(int authType)
	{
		if (OnAuthFailed != null)
		{
			SFTPClientAuthFailedEventArgs e = new SFTPClientAuthFailedEventArgs();
			e.Charset = obj.GetName();
			e._AuthType = authType;
			try
			{
				OnAuthFailed(this, e);
			}
			catch(System.Exception ex)
			{
				SecureBlackboxErrorBase __ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AuthFailed event handler: " + ex.Message);
				if(OnError != null)
				{
					SFTPClientErrorEventArgs err = new SFTPClientErrorEventArgs();
					err._ErrorCode = __ex.GetErrorCode();
					err._Description = __ex.GetDescription();
					OnError(this, err);
				}
				
				
				obj.SetError(__ex);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireAuthSucceeded()
	{
		if (OnAuthSucceeded != null)
		{
			SFTPClientAuthSucceededEventArgs e = new SFTPClientAuthSucceededEventArgs();
			e.Charset = obj.GetName();
			try
			{
				OnAuthSucceeded(this, e);
			}
			catch(System.Exception ex)
			{
				SecureBlackboxErrorBase __ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AuthSucceeded event handler: " + ex.Message);
				if(OnError != null)
				{
					SFTPClientErrorEventArgs err = new SFTPClientErrorEventArgs();
					err._ErrorCode = __ex.GetErrorCode();
					err._Description = __ex.GetDescription();
					OnError(this, err);
				}
				
				
				obj.SetError(__ex);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireBanner(byte[] text, byte[] language)
	{
		if (OnBanner != null)
		{
			SFTPClientBannerEventArgs e = new SFTPClientBannerEventArgs();
			e.Charset = obj.GetName();
			e._Text = text;
			e._Language = language;
			try
			{
				OnBanner(this, e);
			}
			catch(System.Exception ex)
			{
				SecureBlackboxErrorBase __ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Banner event handler: " + ex.Message);
				if(OnError != null)
				{
					SFTPClientErrorEventArgs err = new SFTPClientErrorEventArgs();
					err._ErrorCode = __ex.GetErrorCode();
					err._Description = __ex.GetDescription();
					OnError(this, err);
				}
				
				
				obj.SetError(__ex);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireDisconnect(int closeReason)
	{
		if (OnDisconnect != null)
		{
			SFTPClientDisconnectEventArgs e = new SFTPClientDisconnectEventArgs();
			e.Charset = obj.GetName();
			e._CloseReason = closeReason;
			try
			{
				OnDisconnect(this, e);
			}
			catch(System.Exception ex)
			{
				SecureBlackboxErrorBase __ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Disconnect event handler: " + ex.Message);
				if(OnError != null)
				{
					SFTPClientErrorEventArgs err = new SFTPClientErrorEventArgs();
					err._ErrorCode = __ex.GetErrorCode();
					err._Description = __ex.GetDescription();
					OnError(this, err);
				}
				
				
				obj.SetError(__ex);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description)
	{
		// Only this Fire method calls OnError directly with the caller's code and description.
		if (OnError != null)
		{
			SFTPClientErrorEventArgs e = new SFTPClientErrorEventArgs();
			e.Charset = obj.GetName();
			e._ErrorCode = errorCode;
			e._Description = description;
			try
			{
				OnError(this, e);
			}
			catch(System.Exception ex)
			{
				// There is no OnError call here, because OnError itself is what threw and calling
				// it again could recurse.
				SecureBlackboxErrorBase __ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				
				
				// A throwing Error handler is only recorded in obj and is not reported again.
				obj.SetError(__ex);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
	{
		if (OnExternalSign != null)
		{
			SFTPClientExternalSignEventArgs e = new SFTPClientExternalSignEventArgs();
			e.Charset = obj.GetName();
			e._OperationId = operationId;
			e._HashAlgorithm = hashAlgorithm;
			e._Pars = pars;
			e._Data = data;
			// Each single-element array is an in/out slot: slot 0 seeds the event argument, and
			// after the handler it receives what the handler left there.
			e._SignedData = signedData[0];
			try
			{
				OnExternalSign(this, e);
			}
			catch(System.Exception ex)
			{
				SecureBlackboxErrorBase __ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
				if(OnError != null)
				{
					SFTPClientErrorEventArgs err = new SFTPClientErrorEventArgs();
					err._ErrorCode = __ex.GetErrorCode();
					err._Description = __ex.GetDescription();
					OnError(this, err);
				}
				
				
				obj.SetError(__ex);
			}
			// The handler's result is copied back into the one-element array after the handler
			// runs, even if it threw. The caller reads slot 0 as an out value.
			signedData[0] = e._SignedData;
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireFileNameChangeNeeded(string[] fileName, bool[] force)
	{
		if (OnFileNameChangeNeeded != null)
		{
			SFTPClientFileNameChangeNeededEventArgs e = new SFTPClientFileNameChangeNeededEventArgs();
			e.Charset = obj.GetName();
			e._FileName = fileName[0];
			e._Force = force[0];
			try
			{
				OnFileNameChangeNeeded(this, e);
			}
			catch(System.Exception ex)
			{
				SecureBlackboxErrorBase __ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the FileNameChangeNeeded event handler: " + ex.Message);
				if(OnError != null)
				{
					SFTPClientErrorEventArgs err = new SFTPClientErrorEventArgs();
					err._ErrorCode = __ex.GetErrorCode();
					err._Description = __ex.GetDescription();
					OnError(this, err);
				}
				
				
				obj.SetError(__ex);
			}
			// Both slots are written back after the handler returns or throws, so a partly updated
			// name can be returned.
			fileName[0] = e._FileName;
			force[0] = e._Force;
		}
	}
	

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireFileOperation(int operation, string remotePath, string localPath, bool[] skip, bool[] cancel)
	{
		if (OnFileOperation != null)
		{
			SFTPClientFileOperationEventArgs e = new SFTPClientFileOperationEventArgs();
			e.Charset = obj.GetName();
			e._Operation = operation;
			e._RemotePath = remotePath;
			e._LocalPath = localPath;
			e._Skip = skip[0];
			e._Cancel = cancel[0];
			try
			{
				OnFileOperation(this, e);
			}
			catch(System.Exception ex)
			{
				SecureBlackboxErrorBase __ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the FileOperation event handler: " + ex.Message);
				if(OnError != null)
				{
					SFTPClientErrorEventArgs err = new SFTPClientErrorEventArgs();
					err._ErrorCode = __ex.GetErrorCode();
					err._Description = __ex.GetDescription();
					OnError(this, err);
				}
				
				
				obj.SetError(__ex);
			}
			// Skip and Cancel are returned through the caller's arrays. An exception in the
			// handler does not stop the write-back.
			skip[0] = e._Skip;
			cancel[0] = e._Cancel;
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireFileOperationResult(int operation, string remotePath, string localPath, int errorCode, string comment, bool[] cancel)
	{
		if (OnFileOperationResult != null)
		{
			SFTPClientFileOperationResultEventArgs e = new SFTPClientFileOperationResultEventArgs();
			e.Charset = obj.GetName();
			e._Operation = operation;
			e._RemotePath = remotePath;
			e._LocalPath = localPath;
			e._ErrorCode = errorCode;
			e._Comment = comment;
			e._Cancel = cancel[0];
			try
			{
				OnFileOperationResult(this, e);
			}
			catch(System.Exception ex)
			{
				SecureBlackboxErrorBase __ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the FileOperationResult event handler: " + ex.Message);
				if(OnError != null)
				{
					SFTPClientErrorEventArgs err = new SFTPClientErrorEventArgs();
					err._ErrorCode = __ex.GetErrorCode();
					err._Description = __ex.GetDescription();
					OnError(this, err);
				}
				
				
				obj.SetError(__ex);
			}
			// Cancel is returned through the array whether or not the handler succeeded.
			cancel[0] = e._Cancel;
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireKnownKeyReceived(string algorithm, int bits, string fingerprintSHA256)
	{
		if (OnKnownKeyReceived != null)
		{
			SFTPClientKnownKeyReceivedEventArgs e = new SFTPClientKnownKeyReceivedEventArgs();
			e.Charset = obj.GetName();
			e._Algorithm = algorithm;
			e._Bits = bits;
			e._FingerprintSHA256 = fingerprintSHA256;
			try
			{
				OnKnownKeyReceived(this, e);
			}
			catch(System.Exception ex)
			{
				SecureBlackboxErrorBase __ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the KnownKeyReceived event handler: " + ex.Message);
				if(OnError != null)
				{
					SFTPClientErrorEventArgs err = new SFTPClientErrorEventArgs();
					err._ErrorCode = __ex.GetErrorCode();
					err._Description = __ex.GetDescription();
					OnError(this, err);
				}
				
				
				obj.SetError(__ex);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireListEntry(string fileName)
	{
		if (OnListEntry != null)
		{
			SFTPClientListEntryEventArgs e = new SFTPClientListEntryEventArgs();
			e.Charset = obj.GetName();
			e._FileName = fileName;
			try
			{
				OnListEntry(this, e);
			}
			catch(System.Exception ex)
			{
				SecureBlackboxErrorBase __ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ListEntry event handler: " + ex.Message);
				if(OnError != null)
				{
					SFTPClientErrorEventArgs err = new SFTPClientErrorEventArgs();
					err._ErrorCode = __ex.GetErrorCode();
					err._Description = __ex.GetDescription();
					OnError(this, err);
				}
				
				
				obj.SetError(__ex);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireNotification(string eventID, string eventParam)
	{
		if (OnNotification != null)
		{
			SFTPClientNotificationEventArgs e = new SFTPClientNotificationEventArgs();
			e.Charset = obj.GetName();
			e._EventID = eventID;
			e._EventParam = eventParam;
			try
			{
				OnNotification(this, e);
			}
			catch(System.Exception ex)
			{
				SecureBlackboxErrorBase __ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
				if(OnError != null)
				{
					SFTPClientErrorEventArgs err = new SFTPClientErrorEventArgs();
					err._ErrorCode = __ex.GetErrorCode();
					err._Description = __ex.GetDescription();
					OnError(this, err);
				}
				
				
				obj.SetError(__ex);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FirePasswordChangeRequest(string prompt, string[] newPassword, bool[] cancel)
	{
		if (OnPasswordChangeRequest != null)
		{
			SFTPClientPasswordChangeRequestEventArgs e = new SFTPClientPasswordChangeRequestEventArgs();
			e.Charset = obj.GetName();
			e._Prompt = prompt;
			e._NewPassword = newPassword[0];
			e._Cancel = cancel[0];
			try
			{
				OnPasswordChangeRequest(this, e);
			}
			catch(System.Exception ex)
			{
				SecureBlackboxErrorBase __ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the PasswordChangeRequest event handler: " + ex.Message);
				if(OnError != null)
				{
					SFTPClientErrorEventArgs err = new SFTPClientErrorEventArgs();
					err._ErrorCode = __ex.GetErrorCode();
					err._Description = __ex.GetDescription();
					OnError(this, err);
				}
				
				
				obj.SetError(__ex);
			}
			// The new password and the Cancel flag are returned even if the handler threw.
			newPassword[0] = e._NewPassword;
			cancel[0] = e._Cancel;
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FirePrivateKeyNeeded(bool[] skip)
	{
		if (OnPrivateKeyNeeded != null)
		{
			SFTPClientPrivateKeyNeededEventArgs e = new SFTPClientPrivateKeyNeededEventArgs();
			e.Charset = obj.GetName();
			e._Skip = skip[0];
			try
			{
				OnPrivateKeyNeeded(this, e);
			}
			catch(System.Exception ex)
			{
				SecureBlackboxErrorBase __ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the PrivateKeyNeeded event handler: " + ex.Message);
				if(OnError != null)
				{
					SFTPClientErrorEventArgs err = new SFTPClientErrorEventArgs();
					err._ErrorCode = __ex.GetErrorCode();
					err._Description = __ex.GetDescription();
					OnError(this, err);
				}
				
				
				obj.SetError(__ex);
			}
			// With no handler attached, skip[0] is left unchanged, so the caller's initial value
			// decides.
			skip[0] = e._Skip;
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireProgress(long total, long current, bool[] cancel)
	{
		if (OnProgress != null)
		{
			SFTPClientProgressEventArgs e = new SFTPClientProgressEventArgs();
			e.Charset = obj.GetName();
			e._Total = total;
			e._Current = current;
			e._Cancel = cancel[0];
			try
			{
				OnProgress(this, e);
			}
			catch(System.Exception ex)
			{
				SecureBlackboxErrorBase __ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
				if(OnError != null)
				{
					SFTPClientErrorEventArgs err = new SFTPClientErrorEventArgs();
					err._ErrorCode = __ex.GetErrorCode();
					err._Description = __ex.GetDescription();
					OnError(this, err);
				}
				
				
				obj.SetError(__ex);
			}
			// The handler sets Cancel to stop a transfer, and the caller reads it from slot 0.
			cancel[0] = e._Cancel;
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireUnknownKeyReceived(string algorithm, int bits, string fingerprintSHA256, int[] action)
	{
		if (OnUnknownKeyReceived != null)
		{
			SFTPClientUnknownKeyReceivedEventArgs e = new SFTPClientUnknownKeyReceivedEventArgs();
			e.Charset = obj.GetName();
			e._Algorithm = algorithm;
			e._Bits = bits;
			e._FingerprintSHA256 = fingerprintSHA256;
			e._Action = action[0];
			try
			{
				OnUnknownKeyReceived(this, e);
			}
			catch(System.Exception ex)
			{
				SecureBlackboxErrorBase __ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the UnknownKeyReceived event handler: " + ex.Message);
				if(OnError != null)
				{
					SFTPClientErrorEventArgs err = new SFTPClientErrorEventArgs();
					err._ErrorCode = __ex.GetErrorCode();
					err._Description = __ex.GetDescription();
					OnError(this, err);
				}
				
				
				obj.SetError(__ex);
			}
			// The action chosen by the handler is written back to slot 0. If no handler is
			// attached, the slot keeps the value the caller supplied.
			action[0] = e._Action;
		}
	}
	[System.ComponentModel.Browsable(false)]
	[System.ComponentModel.Category("SFTPClient")]
	[Description("Contains the secure connection info.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[ReadOnly(true)]
	public SSHConnectionInfo ConnectionInfo
	{
		get {
			// A new wrapper is created on every read, so two reads give different objects over the
			// same obj data. A null value from obj comes back as null.
			try { ConnectionInfoData tv = obj.GetSessionData(); return tv == null ? null : new SSHConnectionInfo(tv); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
	}
	
	/// <summary>
	/// Returns true if the ConnectionInfo property should be persisted at design-time.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeConnectionInfo()
	{
		// Runtime-only state is never written into designer-generated code.
		return false;
	}
		

	[System.ComponentModel.Browsable(false)]
	[System.ComponentModel.Category("SFTPClient")]
	[Description("Contains the current entry returned by ListDir ."  )]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[ReadOnly(true)]
	public FTPListEntry CurrentListEntry
	{
		get {
			// This reflects the entry most recently produced by ListDir and changes as listing
			// proceeds.
			try { FtpListEntryData tv = obj.GetLastListEntry(); return tv == null ? null : new FTPListEntry(tv); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
	}
	
	/// <summary>
	/// Returns true if the CurrentListEntry property should be persisted at design-time.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeCurrentListEntry()
	{
		return false;
	}
		

	[System.ComponentModel.Category("SFTPClient")]
	[System.ComponentModel.Browsable(true)]
	[Description("Provides access to external signing and DC parameters.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[ReadOnly(true)]
	public ExternalCrypto ExternalCrypto
	{
		get {
			// The ExternalCrypto wrapper is built from obj.GetTransferStatus. It is read-only, but
			// its contents can be changed through the returned wrapper.
			try { ExternalCryptoSettings tv = obj.GetTransferStatus(); return tv == null ? null : new ExternalCrypto(tv); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
	}
	
	/// <summary>
	/// Returns true if the ExternalCrypto property should be persisted at design-time.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeExternalCrypto()
	{
		return false;
	}
		

	[System.ComponentModel.Browsable(false)]
	[System.ComponentModel.Category("SFTPClient")]
	[Description("Contains the client's SSH key."  )]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public SSHKey Key
	{
		get {
			// Reading Key wraps the key held by obj. Writing Key stores the unwrapped object, and
			// writing null clears it.
			try { SshKey tv = obj.GetPrivateKey(); return tv == null ? null : new SSHKey(tv); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
		set {
			try { obj.SetPrivateKey(value == null ? null : value.Unwrap()); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
	}
	
	/// <summary>
	/// Returns true if the Key property should be persisted at design-time.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeKey()
	{
		// A key is serialized at design time only when one is set.
		return Key != null;
	}
		

	[System.ComponentModel.Category("SFTPClient")]
	[System.ComponentModel.Browsable(true)]
	[Description("The proxy server settings.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[ReadOnly(true)]
	public ProxySettings Proxy
	{
		get {
			// Proxy, SocketSettings and SSHSettings are read-only references. They are configured
			// by changing the returned wrapper, not by assigning a new one.
			try { ProxyOptions tv = obj.GetProxyConfig(); return tv == null ? null : new ProxySettings(tv); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
	}
	
	/// <summary>
	/// Returns true if the Proxy property should be persisted at design-time.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeProxy()
	{
		return false;
	}
		

	[System.ComponentModel.Browsable(false)]
	[System.ComponentModel.Category("SFTPClient")]
	[Description("Returns the server's public key." )]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[ReadOnly(true)]
	public SSHKey ServerKey
	{
		get {
			// This stays null until a server has presented its key.
			try { SshKey tv = obj.GetServerKey(); return tv == null ? null : new SSHKey(tv); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
	}
	
	/// <summary>
	/// Returns true if the ServerKey property should be persisted at design-time.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeServerKey()
	{
		return false;
	}
		

	[System.ComponentModel.Category("SFTPClient")]
	[System.ComponentModel.Browsable(true)]
	[Description("Manages network connection settings.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[ReadOnly(true)]
	public SocketSettings SocketSettings
	{
		get {
			try { SocketSettingsStore tv = obj.GetSocketConfig(); return tv == null ? null : new SocketSettings(tv); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
	}
	
	/// <summary>
	/// Returns true if the SocketSettings property should be persisted at design-time.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSocketSettings()
	{
		return false;
	}
		

	[System.ComponentModel.Category("SFTPClient")]
	[System.ComponentModel.Browsable(true)]
	[Description("The SSH connection settings.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[ReadOnly(true)]
	public SSHSettings SSHSettings
	{
		get {
			try { SshSettings tv = obj.GetAlgorithmConfig(); return tv == null ? null : new SSHSettings(tv); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
	}
	
	/// <summary>
	/// Returns true if the SSHSettings property should be persisted at design-time.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSHSettings()
	{
		return false;
	}
		

	[System.ComponentModel.Browsable(true)]
	[System.ComponentModel.Category("SFTPClient")]
	[DefaultValue(1)]
	[Description("Specifies the number of SSH authentication attempts.")]
	public int AuthAttempts
	{
		get {
			// Every accessor converts SecureBlackboxErrorBase into
			// SecureBlackboxSFTPClientException, so callers see only the class-specific exception
			// type.
			try { return obj.GetAuthAttempts(); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
		set {
			try { obj.SetAuthAttempts(value); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
	}

	[System.ComponentModel.Browsable(true)]
	[System.ComponentModel.Category("SFTPClient")]
	[DefaultValue(true)]
	[Description("Specifies whether to adjust the send and receive buffer sizes automatically.")]
	public bool AutoAdjustTransferBlock
	{
		get {
			try { return obj.GetAutoAdjustTransferBlock(); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
		set {
			try { obj.SetAutoAdjustTransferBlock(value); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
	}

	[System.ComponentModel.Browsable(true)]
	[System.ComponentModel.Category("SFTPClient")]
	[DefaultValue(SFTPClientConflictResolutionModes.cftmOverwrite)]
	[Description("Defines the approach that should be used to resolve various conflicts during batch processing.")]
	public SFTPClientConflictResolutionModes ConflictResolutionMode
	{
		get {
			// The enum is stored in obj as a plain int. Values outside the enum survive the round
			// trip unchanged.
			try { return (SFTPClientConflictResolutionModes) obj.GetTransferMode(); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
		set {
			try { obj.SetTransferMode((int) value); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
	}

	[System.ComponentModel.Browsable(false)]
	[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[System.ComponentModel.Category("SFTPClient")]
	[System.ComponentModel.ReadOnly(true)]
	[System.ComponentModel.DefaultValue(false)]
	[Description("Indicates if the client is connected to the SFTP server.")]
	
	public bool Connected
	{
		get {
			// This asks obj each time and is not cached.
			try { return obj.IsConnected(); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
	}
	
	[System.ComponentModel.DefaultValue(65536)]
	[System.ComponentModel.Category("SFTPClient")]
	[System.ComponentModel.Browsable(true)]
	[Description("The download block size in bytes.")]
	public int DownloadBlockSize
	{
		get {
			try { return obj.GetDownloadBlockSize(); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
		set {
			try { obj.SetDownloadBlockSize(value); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
	}
	

	[System.ComponentModel.DefaultValue(false)]
	[System.ComponentModel.Browsable(true)]
	[Description("Reserved."  )]
	[System.ComponentModel.Category("SFTPClient")]
	public bool FIPSMode
	{
		get {
			// FIPSMode is stored through obj's Dirty accessors, so reading it returns whatever
			// SetDirty last stored.
			try { return obj.GetDirty(); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
		set {
			try { obj.SetDirty(value); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
	}
	

	[System.ComponentModel.DefaultValue(false)]
	[System.ComponentModel.Browsable(true)]
	[System.ComponentModel.Category("SFTPClient")]
	[Description("Enforces compression for the SSH layer.")]
	public bool ForceCompression
	{
		get {
			try { return obj.GetForceCompression(); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
		set {
			try { obj.SetForceCompression(value); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
	}

	[System.ComponentModel.Browsable(true)]
	[System.ComponentModel.Category("SFTPClient")]
	[DefaultValue(6)]
	[Description("Higher SFTP version to support.")]
	public int MaxSFTPVersion
	{
		get {
			try { return obj.GetMaxVersion(); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
		set {
			try { obj.SetMaxVersion(value); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
	}

	[DefaultValue(0)]
	[System.ComponentModel.Browsable(true)]
	[System.ComponentModel.Category("SFTPClient")]
	[Description("Lower SFTP version to support."  )]
	public int MinSFTPVersion
	{
		get {
			try { return obj.GetMinVersion(); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
		set {
			try { obj.SetMinVersion(value); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
	}

	[System.ComponentModel.Browsable(true)]
	[System.ComponentModel.Category("SFTPClient")]
	[DefaultValue("")]
	[Description("Specifies user's authentication password.")]
	public string Password
	{
		get {
			try { return obj.GetPassword(); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
		set {
			try { obj.SetPassword(value); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
	}
	
	[System.ComponentModel.Category("SFTPClient")]
	[System.ComponentModel.DefaultValue(32)]
	[System.ComponentModel.Browsable(true)]
	[Description("The number of parallelized transfer requests.")]
	public int PipelineLength
	{
		get {
			try { return obj.GetPipelineLength(); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
		set {
			try { obj.SetPipelineLength(value); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
	}

	[System.ComponentModel.Browsable(true)]
	[System.ComponentModel.Category("SFTPClient")]
	[DefaultValue("")]
	[Description("A file containing the keys of authorized servers.")]
	public string TrustedKeysFile
	{
		get {
			try { return obj.GetTrustedKeysPath(); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
		set {
			try { obj.SetTrustedKeysPath(value); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
	}
	
	[System.ComponentModel.DefaultValue(32256)]
	[System.ComponentModel.Browsable(true)]
	[System.ComponentModel.Category("SFTPClient")]
	[Description("The upload block size in bytes.")]
	public int UploadBlockSize
	{
		get {
			try { return obj.GetUploadBlockSize(); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
		set {
			try { obj.SetUploadBlockSize(value); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
	}

	[System.ComponentModel.Browsable(true)]
	[System.ComponentModel.Category("SFTPClient")]
	[DefaultValue("")]
	[Description("The client's username to authenticate to the server.")]
	public string Username
	{
		get {
			try { return obj.GetUsername(); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
		set {
			try { obj.SetUsername(value); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
	}

	[System.ComponentModel.Browsable(true)]
	[System.ComponentModel.Category("SFTPClient")]
	[DefaultValue(false)]
	[Description("Enables UTF8 for all string content.")]
	public bool UseUTF8
	{
		get {
			try { return obj.GetUseUtf8(); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
		set {
			try { obj.SetUseUtf8(value); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
	}

	[System.ComponentModel.DefaultValue(0)]
	[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[System.ComponentModel.Browsable(true)]
	[System.ComponentModel.Category("SFTPClient")]
	[System.ComponentModel.ReadOnly(true)]
	[Description("The SFTP version negotiated.")]
	public int Version
	{
		get {
			// The value comes from obj, and its DefaultValue is 0.
			try { return obj.GetSftpVersion(); }
			catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
		}
	}
	



  /// 
  /// Returns the absolute file or directory name for a relative path.
  /// 
  /// The full filename of the local file to upload.
  /// 
  /// 
  /// 
  /// 
  /// Use this method to obtain the full path to a file or directory. The method will return a pointer to a non-empty string on success.
  /// 
  /// 
  /// This method requires that the remote path exists.
  /// 
  /// 
  /// Warning: This method is available in or above the Professional and Starter editions.
  /// 
  /// 
 /// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public string AbsolutePath(string remotePath)
	{
		// Every public method repeats this lazy check once. After it passes, rtk_pass stays true
		// for the lifetime of the instance.
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		// Synchronous methods let obj's exceptions surface as SecureBlackboxSFTPClientException.
		// Their Async versions report the same errors through the Completed event instead.
		try { return obj.AbsolutePath(remotePath); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// Returns the absolute file or directory name for a relative path.
  /// 
  /// The full filename of the local file to upload.
  /// 
  /// 
  /// 
  /// 
  /// Use this method to obtain the full path to a file or directory. The method will return a pointer to a non-empty string on success.
  /// 
  /// 
  /// This method requires that the remote path exists.
  /// 
  /// 
  /// Warning: This method is available in or above the Professional and Starter editions.
  /// 
  /// 
 /// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task<string> AbsolutePathAsync(string remotePath)
	{
		if (!rtk_pass) {
			// The license check runs on the caller's thread before the task is created, so a
			// license failure throws directly instead of being reported through the event.
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		// Only one Async call may run at a time per instance. The name of the running call marks
		// the slot as busy, and a second call throws before any task is started. The check and the
		// assignment are not done under a lock.
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "AbsolutePathAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			string retval = null;
			try {
				retval = obj.AbsolutePath(remotePath);
			}
			catch (SecureBlackboxErrorBase eex) {
				// A SecureBlackboxErrorBase faults the task when no Completed handler is attached.
				// With one, the task still completes normally and returns the default value (null
				// here), and the error reaches the caller through the ErrorCode and Description of
				// the Completed event arguments.
				ex = eex;
				if (AbsolutePathCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				// The busy mark is cleared in finally, before the Completed event is raised. A
				// handler may therefore start the next Async call from inside the event. The mark
				// is also cleared if a non-SecureBlackboxErrorBase exception escapes and faults
				// the task.
				asyncMethodName = "";
				// The Completed event is raised on the thread-pool thread that ran the task, not
				// on the caller's thread. When there is no error, the arguments keep their default
				// error code and description.
				if (AbsolutePathCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					AbsolutePathCompleted(this, args);
				}
			}
			// On failure this is still null, so a null result means failure only if the Completed
			// event reports an error.
			return retval;
		});
	}
	

  /// 
  /// Changes the current working directory on the SFTP server.
  /// 
  /// The new path as an absolute path or a relative path to the current path in UNIX format.
  /// 
  /// 
  /// 
  /// The method changes the current working directory on the remote host to the given path.
  /// 
  /// 
  /// 
  /// If the destination path is absolute, it should be formatted with a leading forward slash.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public void ChangeDir(string remoteDir)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		try { obj.ChangeDir(remoteDir); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// Changes the current working directory on the SFTP server.
  /// 
  /// The new path as an absolute path or a relative path to the current path in UNIX format.
  /// 
  /// 
  /// 
  /// The method changes the current working directory on the remote host to the given path.
  /// 
  /// 
  /// 
  /// If the destination path is absolute, it should be formatted with a leading forward slash.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task ChangeDirAsync(string remoteDir)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "ChangeDirAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			try {
				obj.ChangeDir(remoteDir);
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (ChangeDirCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (ChangeDirCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					ChangeDirCompleted(this, args);
				}
			}
		});
	}
	
  /// 
  /// Sets or retrieves a configuration setting.
  /// 
  /// A string containing the configuration command.
  /// A string containing the results of the command, if any.
  /// 
  /// 
  /// 
  /// 
  /// SecureBlackbox components offer an advanced run-time configuration system. This method provides a means to specify and receive configuration commands that are not otherwise exposed by the component's interface. The configuration commands are hierarchical in nature, and follow the pattern:<br/>
  /// <br/>
  ///    PropertyName[PropertyParams] = Value<br/>
  /// <br/>
  /// <br/>
  /// Where PropertyName is the name of the configuration setting, PropertyParams is optional information about the setting (such as an array index), and Value is the value that should be assigned to the setting. The Config method is unique in that it acts both as a "getter" and a "setter" depending on the value of the configuration command string passed to it.<br/>
  /// <br/>
  /// <br/>
  /// With regards to a server component, SetupXXX parameters are used to directly access the configuration engine of a client component instantiated as a part of the server activity. For example, SetupProxyServer parameter is used to set the address of the proxy server the client component instantiated as a part of the server should use.<br/>
  /// <br/>
  /// <br/>
  /// Special commands: NodeID and Version
  /// <br/>
  /// <br/>
  /// Retrieves the unique key of the component.
  /// <br/>
  ///    Id = Component.Config("NodeID")
  /// <br/>
  ///  To retrieve the component version, use ComponentVersion configuration.
  /// 
  /// Read-write.
  /// 
  /// 
  /// 
 /// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public string Config(string configurationString)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		// "NodeID" is answered locally and never reaches obj, so obj cannot override it.
		if( configurationString == "NodeID" ) { return NodeInfo.NodeIdentity.GetNodeId(); }
		// Every other string is passed to obj unchanged, and obj decides whether it acts as a
		// getter or a setter.
		try { return obj.HandleConfig(configurationString); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}

  /// 
  /// Establishes an SFTP connection to a remote server.
  /// 
  /// The name or IP address of the remote server.
  /// The port of the remote service (defaults to 22).
  /// 
  /// 
  /// 
  /// Use this method to connect to the remote SFTP server. Please set the correct authentication information in the Username and Password properties before connecting as required by the server prior to calling this method.
  /// 
  /// 
  /// Username: The username to log in with. Required.
  /// 
  /// 
  /// Password: The password to log in with. Optional depending on the server.
  /// 
  /// 
  /// To close or abort a connection, use Disconnect.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public void Connect(string address, int port)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		// This blocks until obj finishes connecting. Authentication and key events fire on this
		// thread while it waits.
		try { obj.Connect(address, port); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// Establishes an SFTP connection to a remote server.
  /// 
  /// The name or IP address of the remote server.
  /// The port of the remote service (defaults to 22).
  /// 
  /// 
  /// 
  /// Use this method to connect to the remote SFTP server. Please set the correct authentication information in the Username and Password properties before connecting as required by the server prior to calling this method.
  /// 
  /// 
  /// Username: The username to log in with. Required.
  /// 
  /// 
  /// Password: The password to log in with. Optional depending on the server.
  /// 
  /// 
  /// To close or abort a connection, use Disconnect.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task ConnectAsync(string address, int port)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "ConnectAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			try {
				// address and port are captured by the task and used on a thread-pool thread.
				// Events raised while connecting run on that thread too.
				obj.Connect(address, port);
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (ConnectCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (ConnectCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					ConnectCompleted(this, args);
				}
			}
		});
	}
	

  /// 
  /// Creates a new symbolic or hard link on the remote server.
  /// 
  /// The link path.
  /// The target path.
  /// Planned to support only symlinks. hardLink parameter is ignored.
  /// 
  /// 
  /// 
/// The CreateLink method creates a symbolic or a hard link.
  /// 
  /// 
  /// 
/// Use this method to create symbolic links on remote server.
  /// 
  /// 
  /// To obtain information about a remote file or a directory, use RequestAttributes method, and to change the attributes, use the SetAttributes method.
  /// 
  /// 
  /// 
/// For more information about symlinks and hardlinks, please refer to the SFTP specifications.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public void CreateLink(string linkPath, string targetPath, bool hardLink)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		// hardLink is passed through unchanged, and obj decides whether it is honoured.
		try { obj.CreateLink(linkPath, targetPath, hardLink); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// Creates a new symbolic or hard link on the remote server.
  /// 
  /// The link path.
  /// The target path.
  /// Planned to support only symlinks. hardLink parameter is ignored.
  /// 
  /// 
  /// 
/// The CreateLink method creates a symbolic or a hard link.
  /// 
  /// 
  /// 
/// Use this method to create symbolic links on remote server.
  /// 
  /// 
  /// To obtain information about a remote file or a directory, use RequestAttributes method, and to change the attributes, use the SetAttributes method.
  /// 
  /// 
  /// 
/// For more information about symlinks and hardlinks, please refer to the SFTP specifications.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task CreateLinkAsync(string linkPath, string targetPath, bool hardLink)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "CreateLinkAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			try {
				obj.CreateLink(linkPath, targetPath, hardLink);
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (CreateLinkCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (CreateLinkCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					CreateLinkCompleted(this, args);
				}
			}
		});
	}
	

  /// 
  /// Removes a directory from the given path.
  /// 
  /// The file or directory to be deleted.
  /// 
  /// 
  /// 
  /// The DeleteDir method removes a directory from the given remote path.
  /// 
  /// 
  /// 
/// The directory must be empty before it can be deleted.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public void DeleteDir(string remoteDir)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		try { obj.DeleteDir(remoteDir); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// Removes a directory from the given path.
  /// 
  /// The file or directory to be deleted.
  /// 
  /// 
  /// 
  /// The DeleteDir method removes a directory from the given remote path.
  /// 
  /// 
  /// 
/// The directory must be empty before it can be deleted.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task DeleteDirAsync(string remoteDir)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "DeleteDirAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			try {
				obj.DeleteDir(remoteDir);
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (DeleteDirCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (DeleteDirCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					DeleteDirCompleted(this, args);
				}
			}
		});
	}
	

  /// 
  /// Removes a file from the remote server.
  /// 
  /// The name or path of the file to be deleted.
  /// 
  /// 
  /// 
/// The DeleteFile method removes a file from the remote server.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public void DeleteFile(string remoteFile)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		try { obj.DeleteFile(remoteFile); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// Removes a file from the remote server.
  /// 
  /// The name or path of the file to be deleted.
  /// 
  /// 
  /// 
/// The DeleteFile method removes a file from the remote server.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task DeleteFileAsync(string remoteFile)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "DeleteFileAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			try {
				obj.DeleteFile(remoteFile);
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (DeleteFileCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (DeleteFileCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					DeleteFileCompleted(this, args);
				}
			}
		});
	}
	

  /// 
  /// Removes multiple files on the remote server based on a filter mask.
  /// 
  /// The directory where the files will be deleted. Specifying the root path will remove all matching files.
  /// The filter mask, e.g. *.txt.
  /// Determines whether the search will be case sensitive or not.
  /// Determines whether matching local files in subdirectories should be deleted.
  /// How to handle operation errors.
  /// 
  /// 
  /// 
  /// This method removes a set of files from the given remote server path, based on the mask.
  /// 
  /// 
  /// 
  /// Care should be taken when utilizing this method as it might remove many files on the remote server.
  /// 
  /// 
  /// To remove a single remote file, use DeleteFile.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public void DeleteFiles(string remotePath, string mask, bool caseSensitive, bool recursive, int errorHandling)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		// errorHandling is an int passed straight to obj. This class does not check its range.
		try { obj.DeleteFiles(remotePath, mask, caseSensitive, recursive, errorHandling); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// Removes multiple files on the remote server based on a filter mask.
  /// 
  /// The directory where the files will be deleted. Specifying the root path will remove all matching files.
  /// The filter mask, e.g. *.txt.
  /// Determines whether the search will be case sensitive or not.
  /// Determines whether matching local files in subdirectories should be deleted.
  /// How to handle operation errors.
  /// 
  /// 
  /// 
  /// This method removes a set of files from the given remote server path, based on the mask.
  /// 
  /// 
  /// 
  /// Care should be taken when utilizing this method as it might remove many files on the remote server.
  /// 
  /// 
  /// To remove a single remote file, use DeleteFile.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task DeleteFilesAsync(string remotePath, string mask, bool caseSensitive, bool recursive, int errorHandling)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "DeleteFilesAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			try {
				obj.DeleteFiles(remotePath, mask, caseSensitive, recursive, errorHandling);
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (DeleteFilesCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (DeleteFilesCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					DeleteFilesCompleted(this, args);
				}
			}
		});
	}
	

  /// 
  /// 
  /// 
  /// The path to test.
  /// 
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public bool DirExists(string remoteDir)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		try { return obj.DirExists(remoteDir); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// 
  /// 
  /// The path to test.
  /// 
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task<bool> DirExistsAsync(string remoteDir)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "DirExistsAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			// Left false when the call fails, so a false result does not by itself mean the
			// directory is missing; check the Completed event's error code.
			bool retval = false;
			try {
				retval = obj.DirExists(remoteDir);
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (DirExistsCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (DirExistsCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					DirExistsCompleted(this, args);
				}
			}
			return retval;
		});
	}
	

  /// 
  /// Disconnects from the SFTP server.
  /// 
  /// 
  /// 
/// Call Disconnect to terminate the current SFTP connection.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public void Disconnect()
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		try { obj.Disconnect(); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// Disconnects from the SFTP server.
  /// 
  /// 
  /// 
/// Call Disconnect to terminate the current SFTP connection.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task DisconnectAsync()
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "DisconnectAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			try {
				// A DisconnectAsync is refused while another Async call holds the busy mark, so a
				// stalled call cannot be interrupted through this path.
				obj.Disconnect();
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (DisconnectCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (DisconnectCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					DisconnectCompleted(this, args);
				}
			}
		});
	}
	

  /// 
  /// Invokes @lang SecureBlackbox notification mechanism.
  /// 
  /// A string that identifies the notification type.
  /// An object containing parameters of the notification.
  /// A string containing unloading instructions.
  /// 
 /// 
 /// The ActionID parameter determines the type of action to be taken, and actionParams provides the appropriate set of notification parameters.
 /// 
 /// 
 /// The following is the list of the supported commands:
 /// 
 /// 
 /// ActionID
 /// Description
 /// 
 /// 
 /// isConnected
 /// Checks if the connection is active. Empty actionParams, returns
 /// "true" or "false".
 /// 
 /// 
 /// getConnectedClientAddress
 /// Returns the address of the client connected to the specified listening socket. actionParams is the socket handle and must be non-zero.
 /// 
 /// 
 /// listDirectory
 /// Returns the directory listing for the specified path, where the actionParams determines the remote directory whose contents should be listed.
 /// 
 /// 
 /// deleteFile
 /// Deletes the specified remote file. The actionParams determines the full remote filename for the command.
 /// 
 /// 
 /// doDirect
 /// Only for internal use.
 /// 
 /// 
 /// makeDirectory
 /// Creates the specified remote directory. The actionParams determines the full remote path for the command.
 /// 
 /// 
 /// removeDirectory
 /// Removes the specified directory and all its contents.
 /// 
 /// 
 /// renameFile
 /// Renames or moves a remote file or directory. The actionParams string is directly appended to the rename command sent to the server.
 /// 
 /// 
 /// setInputModeFile
 /// Not supported. 
 /// 
 /// 
 /// setInputModeStream
 /// Not supported.
 /// 
 /// 
 /// setOutputModeFile
 /// Not supported. 
 /// 
 /// 
 /// setOutputModeStream
 /// Not supported.
 /// 
 /// 
 /// 
 /// 
 /// Please note that not all actions might be supported, depending on the context. Consult SBB team in case of doubt.
 /// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public string DoAction(string actionID, string actionParams)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		// Both strings go to obj unchanged, and obj decides whether an action is supported.
		try { return obj.DoAction(actionID, actionParams); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
	

  /// 
  /// Downloads a remote file to an array of bytes.
  /// 
  /// The remote file to download.
  /// The contents of the local file.
  /// 
  /// 
  /// 
  /// The DownloadBytes  method downloads a remote file to an array of bytes, while preserving binary format.
  /// 
  /// 
  /// 
  /// The full remote filename must be specified.
  /// 
  /// 
  /// To obtain a handle to a file or an item in a server directory, use the GetFileItemInfo method.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public byte[] DownloadBytes(string remoteFile)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		try { return obj.DownloadBytes(remoteFile); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// Downloads a remote file to an array of bytes.
  /// 
  /// The remote file to download.
  /// The contents of the local file.
  /// 
  /// 
  /// 
  /// The DownloadBytes  method downloads a remote file to an array of bytes, while preserving binary format.
  /// 
  /// 
  /// 
  /// The full remote filename must be specified.
  /// 
  /// 
  /// To obtain a handle to a file or an item in a server directory, use the GetFileItemInfo method.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task<byte[]> DownloadBytesAsync(string remoteFile)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "DownloadBytesAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			byte[] retval = null;
			try {
				retval = obj.DownloadBytes(remoteFile);
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (DownloadBytesCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (DownloadBytesCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					DownloadBytesCompleted(this, args);
				}
			}
			return retval;
		});
	}
	

  /// 
  /// Downloads a remote file.
  /// 
  /// The name and path of the file to retrieve.
  /// The name and path of the file to store.
  /// 
  /// 
  /// 
/// This method downloads the specified remote file to a local file. Progress and result events are triggered after receiving the file.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public void DownloadFile(string remoteFile, string localFile)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		try { obj.DownloadFile(remoteFile, localFile); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// Downloads a remote file.
  /// 
  /// The name and path of the file to retrieve.
  /// The name and path of the file to store.
  /// 
  /// 
  /// 
/// This method downloads the specified remote file to a local file. Progress and result events are triggered after receiving the file.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task DownloadFileAsync(string remoteFile, string localFile)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "DownloadFileAsync";
		// Failures from the local file path are reported only if they surface as
		// SecureBlackboxErrorBase. Other exceptions fault the task instead.
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			try {
				obj.DownloadFile(remoteFile, localFile);
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (DownloadFileCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (DownloadFileCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					DownloadFileCompleted(this, args);
				}
			}
		});
	}
	

  /// 
  /// Downloads multiple files on the remote server based on a filter mask.
  /// 
  /// The directory to download. Specifying the root path will download all contents of the remote SFTP directory.
  /// The local directory where the files will be stored.
  /// Determines whether matching local files in subdirectories should be included.
  /// How to handle I/O errors.
  /// 
  /// 
  /// 
  /// This method downloads multiple files from the remote server based on the mask.
  /// 
  /// 
  /// 
  /// It is advised to utilize this method with caution as it might download many files to the local host.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public void DownloadFiles(string remotePath, string localDir, bool recursive, int errorHandling)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		try { obj.DownloadFiles(remotePath, localDir, recursive, errorHandling); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// Downloads multiple files on the remote server based on a filter mask.
  /// 
  /// The directory to download. Specifying the root path will download all contents of the remote SFTP directory.
  /// The local directory where the files will be stored.
  /// Determines whether matching local files in subdirectories should be included.
  /// How to handle I/O errors.
  /// 
  /// 
  /// 
  /// This method downloads multiple files from the remote server based on the mask.
  /// 
  /// 
  /// 
  /// It is advised to utilize this method with caution as it might download many files to the local host.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task DownloadFilesAsync(string remotePath, string localDir, bool recursive, int errorHandling)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "DownloadFilesAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			try {
				obj.DownloadFiles(remotePath, localDir, recursive, errorHandling);
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (DownloadFilesCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (DownloadFilesCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					DownloadFilesCompleted(this, args);
				}
			}
		});
	}
	

  /// 
  /// Downloads a remote file to a .NET Stream.
  /// 
  /// The remote file to download.
  /// The local stream.
  /// 
  /// 
  /// 
/// This method downloads the specified file to a local TStream. See the DownloadFile method for more details.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public void DownloadStream(string remoteFile, System.IO.Stream localStream)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		// The caller keeps ownership of localStream. It is not opened, rewound or disposed here.
		try { obj.DownloadStream(remoteFile, localStream); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// Downloads a remote file to a .NET Stream.
  /// 
  /// The remote file to download.
  /// The local stream.
  /// 
  /// 
  /// 
/// This method downloads the specified file to a local TStream. See the DownloadFile method for more details.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task DownloadStreamAsync(string remoteFile, System.IO.Stream localStream)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "DownloadStreamAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			try {
				// The stream is used on a thread-pool thread. The caller must not touch it until
				// the Completed event fires or the task ends.
				obj.DownloadStream(remoteFile, localStream);
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (DownloadStreamCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (DownloadStreamCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					DownloadStreamCompleted(this, args);
				}
			}
		});
	}
	

  /// 
  /// 
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public byte[] ExecuteSSHCommand(string command)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		try { return obj.ExecuteSSHCommand(command); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// 
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task<byte[]> ExecuteSSHCommandAsync(string command)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		// A command started here blocks the single Async slot until it returns, so long-running
		// commands delay every other Async method.
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "ExecuteSSHCommandAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			byte[] retval = null;
			try {
				retval = obj.ExecuteSSHCommand(command);
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (ExecuteSSHCommandCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (ExecuteSSHCommandCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					ExecuteSSHCommandCompleted(this, args);
				}
			}
			return retval;
		});
	}
	

  /// 
  /// Executes a command implemented by an SFTP extension.
  /// 
  /// The name of the command.
  /// The arguments of the command.
  /// The response of the command.
  /// 
  /// 
  /// 
  /// The ExtensionCmd method is used to execute SFTP extensions implemented both by the client and the server. It validates communication between the SecureBlackbox client and an extension and delivers the data arguments to the extension. The reply, encoded in binary format, is stored in the dataBuffer argument as an array of bytes.
  /// 
  /// 
  /// Normally, custom SFTP tools provide the list of commands as well as syntax and other details. Please consult the tool documentation for more information.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public byte[] ExtensionCmd(string extn, byte[] dataBuffer)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		// dataBuffer is passed as given, and the reply comes back as the return value.
		try { return obj.ExtensionCmd(extn, dataBuffer); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// Executes a command implemented by an SFTP extension.
  /// 
  /// The name of the command.
  /// The arguments of the command.
  /// The response of the command.
  /// 
  /// 
  /// 
  /// The ExtensionCmd method is used to execute SFTP extensions implemented both by the client and the server. It validates communication between the SecureBlackbox client and an extension and delivers the data arguments to the extension. The reply, encoded in binary format, is stored in the dataBuffer argument as an array of bytes.
  /// 
  /// 
  /// Normally, custom SFTP tools provide the list of commands as well as syntax and other details. Please consult the tool documentation for more information.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task<byte[]> ExtensionCmdAsync(string extn, byte[] dataBuffer)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "ExtensionCmdAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			byte[] retval = null;
			try {
				retval = obj.ExtensionCmd(extn, dataBuffer);
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (ExtensionCmdCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (ExtensionCmdCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					ExtensionCmdCompleted(this, args);
				}
			}
			return retval;
		});
	}
	

  /// 
  /// Checks for the existence of a remote file.
  /// 
  /// The path to test.
  /// True if the file exists, False otherwise.
  /// 
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public bool FileExists(string remoteFile)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		try { return obj.FileExists(remoteFile); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// Checks for the existence of a remote file.
  /// 
  /// The path to test.
  /// True if the file exists, False otherwise.
  /// 
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task<bool> FileExistsAsync(string remoteFile)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "FileExistsAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			bool retval = false;
			try {
				retval = obj.FileExists(remoteFile);
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (FileExistsCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (FileExistsCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					FileExistsCompleted(this, args);
				}
			}
			return retval;
		});
	}
	

  /// 
  /// Retrieves the current directory on the SFTP server.
  /// 
  /// The current directory, as an absolute path in UNIX format.
  /// 
  /// 
  /// 
/// The method retrieves the current working directory on the remote host.
  /// 
  /// 
  /// 
/// The path is absolute, and always contains a leading forward slash.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public string GetCurrentDir()
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		try { return obj.GetCurrentDir(); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// Retrieves the current directory on the SFTP server.
  /// 
  /// The current directory, as an absolute path in UNIX format.
  /// 
  /// 
  /// 
/// The method retrieves the current working directory on the remote host.
  /// 
  /// 
  /// 
/// The path is absolute, and always contains a leading forward slash.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task<string> GetCurrentDirAsync()
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "GetCurrentDirAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			string retval = null;
			try {
				retval = obj.GetCurrentDir();
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (GetCurrentDirCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (GetCurrentDirCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					GetCurrentDirCompleted(this, args);
				}
			}
			return retval;
		});
	}
	

  /// 
  /// Returns the size of the file on the server.
  /// 
  /// 
  /// 
  /// -1 if the file does not exist.
  /// 
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public long GetFileSize(string remoteFile)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		// The size comes directly from obj. Per the documentation above, -1 marks a missing file.
		try { return obj.GetFileSize(remoteFile); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// Returns the size of the file on the server.
  /// 
  /// 
  /// 
  /// -1 if the file does not exist.
  /// 
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task<long> GetFileSizeAsync(string remoteFile)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "GetFileSizeAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			// Left 0 when the call fails, which differs from a failed lookup that returns a size
			// from obj.
			long retval = 0;
			try {
				retval = obj.GetFileSize(remoteFile);
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (GetFileSizeCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (GetFileSizeCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					GetFileSizeCompleted(this, args);
				}
			}
			return retval;
		});
	}
	

  /// 
  /// Lists files and a directory on the remote host.
  /// 
  /// Specifies whether to return files in the listing.
  /// Specifies whether to return directories in the listing.
  /// 
  /// 
  /// 
  /// ListDir lists files and directories available on the remote host. The method updates the CurrentListEntry member.
  /// 
  /// 
  /// 
  /// Use this method to obtain an overview of the structure of the remote filesystem.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public string ListDir(bool includeFiles, bool includeDirectories)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		// Entries are also reported through the ListEntry event while this call runs.
		try { return obj.ListDir(includeFiles, includeDirectories); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// Lists files and a directory on the remote host.
  /// 
  /// Specifies whether to return files in the listing.
  /// Specifies whether to return directories in the listing.
  /// 
  /// 
  /// 
  /// ListDir lists files and directories available on the remote host. The method updates the CurrentListEntry member.
  /// 
  /// 
  /// 
  /// Use this method to obtain an overview of the structure of the remote filesystem.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task<string> ListDirAsync(bool includeFiles, bool includeDirectories)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "ListDirAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			string retval = null;
			try {
				retval = obj.ListDir(includeFiles, includeDirectories);
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (ListDirCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (ListDirCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					ListDirCompleted(this, args);
				}
			}
			return retval;
		});
	}
	

  /// 
  /// Creates a directory on the remote SFTP server.
  /// 
  /// The path of the folder to be created.
  /// 
  /// 
  /// 
/// The MakeDir method creates a directory on the remote host.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public void MakeDir(string remoteDir)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		try { obj.MakeDir(remoteDir); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// Creates a directory on the remote SFTP server.
  /// 
  /// The path of the folder to be created.
  /// 
  /// 
  /// 
/// The MakeDir method creates a directory on the remote host.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task MakeDirAsync(string remoteDir)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "MakeDirAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			try {
				obj.MakeDir(remoteDir);
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (MakeDirCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (MakeDirCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					MakeDirCompleted(this, args);
				}
			}
		});
	}
	

  /// 
  /// Renames the specified file.
  /// 
  /// The path to the file to be renamed.
  /// The new name for the file.
  /// 
  /// 
  /// 
/// The RenameFile method renames the specified file on the remote host.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public void RenameFile(string sourceFile, string destFile)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		try { obj.RenameFile(sourceFile, destFile); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// Renames the specified file.
  /// 
  /// The path to the file to be renamed.
  /// The new name for the file.
  /// 
  /// 
  /// 
/// The RenameFile method renames the specified file on the remote host.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task RenameFileAsync(string sourceFile, string destFile)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "RenameFileAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			try {
				obj.RenameFile(sourceFile, destFile);
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (RenameFileCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (RenameFileCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					RenameFileCompleted(this, args);
				}
			}
		});
	}
	

  /// 
  /// Reads the attributes of a file or directory.
  /// 
  /// The path of the remote file for which to retrieve attributes, or an empty string to retrieve the attributes of the currently opened file or directory.
  /// 
  /// Specifies whether to request attributes of the file or the symlink itself, if the path points to a symlink.
  /// 
  /// 
  /// 
  /// 
  /// The RequestAttributes method obtains the attributes of the entry with the given path. The result is returned in the form of a string and is protocol-specific. The component does not obtain or store the complete information about the path, with the exception of the total size in bytes.
  /// 
  /// 
  /// 
  /// If remotePath is an empty string, RequestAttributes uses the handle of the currently opened file or directory. If no such handle exists, the method throws an exception.
  /// 
  /// 
  /// The returned item is given in a platform-independent string format and is fully configurable. Use More Information/Configuration Settings/Attribute..., attr settings to configure the structure of the contents.
  /// 
  /// 
  /// 
  /// To change file attributes, use SetAttributes method.
  /// 
  /// 
  /// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public string RequestAttributes(string remotePath, bool followSymLinks)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		try { return obj.RequestAttributes(remotePath, followSymLinks); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// Reads the attributes of a file or directory.
  /// 
  /// The path of the remote file for which to retrieve attributes, or an empty string to retrieve the attributes of the currently opened file or directory.
  /// 
  /// Specifies whether to request attributes of the file or the symlink itself, if the path points to a symlink.
  /// 
  /// 
  /// 
  /// 
  /// The RequestAttributes method obtains the attributes of the entry with the given path. The result is returned in the form of a string and is protocol-specific. The component does not obtain or store the complete information about the path, with the exception of the total size in bytes.
  /// 
  /// 
  /// 
  /// If remotePath is an empty string, RequestAttributes uses the handle of the currently opened file or directory. If no such handle exists, the method throws an exception.
  /// 
  /// 
  /// The returned item is given in a platform-independent string format and is fully configurable. Use More Information/Configuration Settings/Attribute..., attr settings to configure the structure of the contents.
  /// 
  /// 
  /// 
  /// To change file attributes, use SetAttributes method.
  /// 
  /// 
  /// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task<string> RequestAttributesAsync(string remotePath, bool followSymLinks)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "RequestAttributesAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			string retval = null;
			try {
				retval = obj.RequestAttributes(remotePath, followSymLinks);
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (RequestAttributesCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (RequestAttributesCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					RequestAttributesCompleted(this, args);
				}
			}
			return retval;
		});
	}
	
  /// 
  /// Resets the SFTP client and sets all the properties to their default values.
  /// 
  /// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public void Reset()
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		// This resets obj only. Event subscriptions and the license state of this wrapper are
		// kept.
		try { obj.Reset(); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}

  /// 
  /// Changes the attributes of a file or directory.
  /// 
  /// The path of the remote file for which to set attributes, or an empty string to change the attributes of the currently opened file or directory.
  /// 
  /// The new attribute list, or the attribute/value pair that should be changed. See the SetAttributes method for information on the supported attributes.
  /// 
  /// 
  /// 
  /// 
  /// The SetAttributes method changes the attributes of the entry with the given path.
  /// 
  /// 
  /// 
  /// If remotePath is an empty string, SetAttributes uses the handle of the currently opened file or directory. If no such handle exists, the method throws an exception.
  /// 
  /// 
  /// Use the attributes format described under in Configuration Settings/Attribute... to access specific file attributes. Each line of the attributes string describes an attribute to read, in the form attrname=value, and separated by newline. When a setting is invoked without the =value part, the attribute value is retrieved and remains on the stack.
  /// 
  /// 
  /// Attributes specified in the format given above are read-write. Other attributes are read-only and will be ignored during the SetAttributes call.
  /// 
  /// 
  /// 
  /// To retrieve current attributes, use RequestAttributes method.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public void SetAttributes(string remotePath, string attributes)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		try { obj.SetAttributes(remotePath, attributes); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// Changes the attributes of a file or directory.
  /// 
  /// The path of the remote file for which to set attributes, or an empty string to change the attributes of the currently opened file or directory.
  /// 
  /// The new attribute list, or the attribute/value pair that should be changed. See the SetAttributes method for information on the supported attributes.
  /// 
  /// 
  /// 
  /// 
  /// The SetAttributes method changes the attributes of the entry with the given path.
  /// 
  /// 
  /// 
  /// If remotePath is an empty string, SetAttributes uses the handle of the currently opened file or directory. If no such handle exists, the method throws an exception.
  /// 
  /// 
  /// Use the attributes format described under in Configuration Settings/Attribute... to access specific file attributes. Each line of the attributes string describes an attribute to read, in the form attrname=value, and separated by newline. When a setting is invoked without the =value part, the attribute value is retrieved and remains on the stack.
  /// 
  /// 
  /// Attributes specified in the format given above are read-write. Other attributes are read-only and will be ignored during the SetAttributes call.
  /// 
  /// 
  /// 
  /// To retrieve current attributes, use RequestAttributes method.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task SetAttributesAsync(string remotePath, string attributes)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "SetAttributesAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			try {
				obj.SetAttributes(remotePath, attributes);
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (SetAttributesCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (SetAttributesCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					SetAttributesCompleted(this, args);
				}
			}
		});
	}
	

  /// 
  /// Uploads a byte array to the remote server.
  /// 
  /// The byte array to upload.
  /// The remote file to create.
  /// 
  /// 
  /// 
/// This method uploads an array of bytes to the remote server side.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public void UploadBytes(byte[] bytes, string remoteFile)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		try { obj.UploadBytes(bytes, remoteFile); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// Uploads a byte array to the remote server.
  /// 
  /// The byte array to upload.
  /// The remote file to create.
  /// 
  /// 
  /// 
/// This method uploads an array of bytes to the remote server side.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task UploadBytesAsync(byte[] bytes, string remoteFile)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "UploadBytesAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			try {
				// The byte array is used after this method returns. Changing it before completion
				// changes what is uploaded.
				obj.UploadBytes(bytes, remoteFile);
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (UploadBytesCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (UploadBytesCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					UploadBytesCompleted(this, args);
				}
			}
		});
	}
	

  /// 
  /// Uploads a file to the remote server.
  /// 
  /// The local file to upload.
  /// The remote file to create.
  /// 
  /// 
  /// 
/// This method uploads a local file to the remote server. Progress and result events are triggered after the file has been sent.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public void UploadFile(string localFile, string remoteFile)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		try { obj.UploadFile(localFile, remoteFile); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// Uploads a file to the remote server.
  /// 
  /// The local file to upload.
  /// The remote file to create.
  /// 
  /// 
  /// 
/// This method uploads a local file to the remote server. Progress and result events are triggered after the file has been sent.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task UploadFileAsync(string localFile, string remoteFile)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "UploadFileAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			try {
				obj.UploadFile(localFile, remoteFile);
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (UploadFileCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (UploadFileCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					UploadFileCompleted(this, args);
				}
			}
		});
	}
	

  /// 
  /// Uploads multiple files to the remote SFTP server based on a filter mask.
  /// 
  /// The local directory containing the files to upload. Specifying the root path (e.g. "linux /" or "windows C:\\") will upload all contents.
  /// The remote directory where the files will be uploaded.
  /// Determines whether matching subdirectories should be included.
  /// How to handle I/O errors.
  /// 
  /// 
  /// 
  /// This method uploads multiple local files to the remote server based on a filter mask.
  /// 
  /// 
  /// 
  /// Use this method with caution as it might upload many files.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public void UploadFiles(string localPath, string remoteDir, bool recursive, int errorHandling)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		try { obj.UploadFiles(localPath, remoteDir, recursive, errorHandling); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// Uploads multiple files to the remote SFTP server based on a filter mask.
  /// 
  /// The local directory containing the files to upload. Specifying the root path (e.g. "linux /" or "windows C:\\") will upload all contents.
  /// The remote directory where the files will be uploaded.
  /// Determines whether matching subdirectories should be included.
  /// How to handle I/O errors.
  /// 
  /// 
  /// 
  /// This method uploads multiple local files to the remote server based on a filter mask.
  /// 
  /// 
  /// 
  /// Use this method with caution as it might upload many files.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task UploadFilesAsync(string localPath, string remoteDir, bool recursive, int errorHandling)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "UploadFilesAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			try {
				obj.UploadFiles(localPath, remoteDir, recursive, errorHandling);
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (UploadFilesCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (UploadFilesCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					UploadFilesCompleted(this, args);
				}
			}
		});
	}
	

  /// 
  /// Uploads a .NET Stream to the remote server.
  /// 
  /// The stream to upload.
  /// The remote file to create.
  /// 
  /// 
  /// 
/// This method uploads the local TStream to the remote server. SeeUploadFile method for more details.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public void UploadStream(System.IO.Stream localStream, string remoteFile)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		// The caller keeps ownership of localStream, which is read from its current position by
		// obj.
		try { obj.UploadStream(localStream, remoteFile); }
		catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxSFTPClientException(e); }
	}
  /// 
  /// Uploads a .NET Stream to the remote server.
  /// 
  /// The stream to upload.
  /// The remote file to create.
  /// 
  /// 
  /// 
/// This method uploads the local TStream to the remote server. SeeUploadFile method for more details.
  /// 
  /// 
/// <related doc="trials_and_registration" anchor="_runtime_license_errors"/>
 /// 
  public System.Threading.Tasks.Task UploadStreamAsync(System.IO.Stream localStream, string remoteFile)
	{
		if (!rtk_pass) {
			RuntimeKeyStore.CheckRuntimeLicense(801, typeof(SFTPClient), rtk);
			rtk_pass = true;
		}
		if(!string.IsNullOrEmpty(asyncMethodName)) {
			throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
		}
		asyncMethodName = "UploadStreamAsync";
		return System.Threading.Tasks.Task.Factory.StartNew(() =>
		{
			SecureBlackboxErrorBase ex = null;
			try {
				// The stream is read on a thread-pool thread. It must stay open and untouched
				// until the task completes.
				obj.UploadStream(localStream, remoteFile);
			}
			catch (SecureBlackboxErrorBase eex) {
				ex = eex;
				if (UploadStreamCompleted == null) throw new SecureBlackboxSFTPClientException(eex);
				
			}
			finally {
				asyncMethodName = "";
				if (UploadStreamCompleted != null) {
					SFTPClientAsyncCompletedEventArgs args = new SFTPClientAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					UploadStreamCompleted(this, args);
				}
			}
		});
	}
	
}
}
