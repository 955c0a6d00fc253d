/*
 * Wraps a TElSimpleSFTPClient in a component that checks arguments, resolves remote paths against
 * a tracked current directory, and rethrows library failures with its own codes and messages.
 * InitializeClient builds a fresh client, attaches every library callback to a handler here, and
 * resets the settings objects, keys and defaults; both the constructor and ClearState go through
 * it. Connect copies the stored key, authentication, proxy, socket, algorithm and version settings
 * onto the client just before opening, so changes made while disconnected apply at the next
 * connect. Library callbacks go to the IFileTransferEvents sink given at construction, and ref
 * flags travel in packed arrays that are read back after the call. Each remote operation calls
 * EnsureConnected, raises a named intercept carrying the client, then calls the client; GetConfig
 * and SetConfig expose further settings and server queries by name.
 */
using System;
using System.IO;
using SBSftp;
using SBStrUtils;
using SBUtils;
using SBSSHConstants;
using SBSSHCommon;
using SBTypes;
using SBSftpCommon;
using SBStreams;
using SBStringList;
using SBSSHKeyStorage;
using SBSimpleSftp;
using SBSSHBaseClient;
using SBSocket;
using SBBufferUtils;
using SBLists;

namespace Core {
/// <summary>
/// Holds exactly one library client at a time in FClient, and replaces it rather than reusing it
/// whenever the component is reset.
/// </summary>
[TypeInfoAttribute("SFTPClient", 1281, "")]
public class SftpComponent : ProviderSettings
{
	#region Events

	/// <summary>
	/// Backing field for Progress: add and remove combine handlers into it with Delegate.Combine
	/// and Delegate.Remove, so it is null when no handler is attached. Every event in this region
	/// follows the same pattern with its own field.
	/// </summary>
	protected internal ProgressEvent2 ProgressDelegate;
	[EventInfoAttribute("Progress")]
	public event ProgressEvent2 Progress
	{
		add
		{
			ProgressDelegate = Delegate.Combine( ProgressDelegate, value ) as ProgressEvent2;
		}
		remove
		{
			ProgressDelegate = Delegate.Remove( ProgressDelegate, value ) as ProgressEvent2;
		}
	}

	protected internal FileOperationEvent FileOperationDelegate;
	[EventInfoAttribute("FileOperation")]
	public event FileOperationEvent FileOperation
	{
		add
		{
			FileOperationDelegate = Delegate.Combine( FileOperationDelegate, value ) as FileOperationEvent;
		}
		remove
		{
			FileOperationDelegate = Delegate.Remove( FileOperationDelegate, value ) as FileOperationEvent;
		}
	}

	protected internal FileOperationErrorEvent FileOperationResultDelegate;
	[EventInfoAttribute("FileOperationResult")]
	public event FileOperationErrorEvent FileOperationResult
	{
		add
		{
			FileOperationResultDelegate = Delegate.Combine( FileOperationResultDelegate, value ) as FileOperationErrorEvent;
		}
		remove
		{
			FileOperationResultDelegate = Delegate.Remove( FileOperationResultDelegate, value ) as FileOperationErrorEvent;
		}
	}

	protected internal FileEventHandler ListEntryDelegate;
	[EventInfoAttribute("ListEntry")]
	public event FileEventHandler ListEntry
	{
		add
		{
			ListEntryDelegate = Delegate.Combine( ListEntryDelegate, value ) as FileEventHandler;
		}
		remove
		{
			ListEntryDelegate = Delegate.Remove( ListEntryDelegate, value ) as FileEventHandler;
		}
	}

	protected internal KeyAlgorithmEvent KnownKeyDelegate;
	[EventInfoAttribute("KnownKeyReceived")]
	public event KeyAlgorithmEvent KnownKeyReceived
	{
		add
		{
			KnownKeyDelegate = Delegate.Combine( KnownKeyDelegate, value ) as KeyAlgorithmEvent;
		}
		remove
		{
			KnownKeyDelegate = Delegate.Remove( KnownKeyDelegate, value ) as KeyAlgorithmEvent;
		}
	}

	protected internal KeyFingerprintEvent UnknownKeyDelegate;
	[EventInfoAttribute("UnknownKeyReceived")]
	public event KeyFingerprintEvent UnknownKeyReceived
	{
		add
		{
			UnknownKeyDelegate = Delegate.Combine( UnknownKeyDelegate, value ) as KeyFingerprintEvent;
		}
		remove
		{
			UnknownKeyDelegate = Delegate.Remove( UnknownKeyDelegate, value ) as KeyFingerprintEvent;
		}
	}

	protected internal AuthenticationTypeEvent AuthFailedDelegate;
	[EventInfoAttribute("AuthFailed")]
	public event AuthenticationTypeEvent AuthFailed
	{
		add
		{
			AuthFailedDelegate = Delegate.Combine( AuthFailedDelegate, value ) as AuthenticationTypeEvent;
		}
		remove
		{
			AuthFailedDelegate = Delegate.Remove( AuthFailedDelegate, value ) as AuthenticationTypeEvent;
		}
	}

	protected internal SimpleEventHandler AuthSucceededDelegate;
	[EventInfoAttribute("AuthSucceeded")]
	public event SimpleEventHandler AuthSucceeded
	{
		add
		{
			AuthSucceededDelegate = Delegate.Combine( AuthSucceededDelegate, value ) as SimpleEventHandler;
		}
		remove
		{
			AuthSucceededDelegate = Delegate.Remove( AuthSucceededDelegate, value ) as SimpleEventHandler;
		}
	}

	protected internal AuthTypeEvent AuthAttemptDelegate;
	[EventInfoAttribute("AuthAttempt")]
	public event AuthTypeEvent AuthAttempt
	{
		add
		{
			AuthAttemptDelegate = Delegate.Combine( AuthAttemptDelegate, value ) as AuthTypeEvent;
		}
		remove
		{
			AuthAttemptDelegate = Delegate.Remove( AuthAttemptDelegate, value ) as AuthTypeEvent;
		}
	}

	protected internal TextLanguageEvent BannerDelegate;
	[EventInfoAttribute("Banner")]
	public event TextLanguageEvent Banner
	{
		add
		{
			BannerDelegate = Delegate.Combine( BannerDelegate, value ) as TextLanguageEvent;
		}
		remove
		{
			BannerDelegate = Delegate.Remove( BannerDelegate, value ) as TextLanguageEvent;
		}
	}

	protected internal PasswordPromptEvent PasswordChangeDelegate;
	[EventInfoAttribute("PasswordChangeRequest")]
	public event PasswordPromptEvent PasswordChangeRequest
	{
		add
		{
			PasswordChangeDelegate = Delegate.Combine( PasswordChangeDelegate, value ) as PasswordPromptEvent;
		}
		remove
		{
			PasswordChangeDelegate = Delegate.Remove( PasswordChangeDelegate, value ) as PasswordPromptEvent;
		}
	}

	protected internal SkipEvent PrivateKeyDelegate;
	[EventInfoAttribute("PrivateKeyNeeded")]
	public event SkipEvent PrivateKeyNeeded
	{
		add
		{
			PrivateKeyDelegate = Delegate.Combine( PrivateKeyDelegate, value ) as SkipEvent;
		}
		remove
		{
			PrivateKeyDelegate = Delegate.Remove( PrivateKeyDelegate, value ) as SkipEvent;
		}
	}

	protected internal CloseReasonEvent CloseConnectionDelegate;
	[EventInfoAttribute("CloseConnection")]
	public event CloseReasonEvent CloseConnection
	{
		add
		{
			CloseConnectionDelegate = Delegate.Combine( CloseConnectionDelegate, value ) as CloseReasonEvent;
		}
		remove
		{
			CloseConnectionDelegate = Delegate.Remove( CloseConnectionDelegate, value ) as CloseReasonEvent;
		}
	}

	#endregion

		/// <summary>
		/// Set only in the constructor, and only when the first constructor argument implements
		/// IFileTransferEvents. When it is null, every callback below returns without raising
		/// anything, and ListDir builds no list entries.
		/// </summary>
		protected internal IFileTransferEvents EventSink;

		/// <summary>
		/// Replaced, not reset, by InitializeClient. Other members use it without a null check; it
		/// is non-null from construction until DisposeManaged.
		/// </summary>
		protected internal SBSimpleSftp.TElSimpleSFTPClient FClient;

		/// <summary>
		/// Given to FClient as its KeyStorage. Connect clears it and then adds the private key, if
		/// one is held, so during a connection it holds at most that one client key.
		/// </summary>
		protected internal SBSSHKeyStorage.TElSSHMemoryKeyStorage FKeyStorage;

		/// <summary>
		/// Created once in the constructor and afterwards only reset in place by InitializeClient.
		/// References handed out by the getters therefore stay valid across ClearState.
		/// </summary>
		protected internal ProxyOptions ProxyConfiguration;

		protected internal SocketSettingsStore SocketConfiguration;

		protected internal SshSettings AlgorithmConfiguration;

		/// <summary>
		/// Filled during the handshake by tsshKexInitReceivedEventCallback, OnAuthStart,
		/// OnAuthAttempt and the key check. Through its InfoUpdated event it asks GetTransferTotals
		/// for byte counts.
		/// </summary>
		protected internal ConnectionInfoData SessionData;

		/// <summary>
		/// Non-null only while ListDir is inside a FireListEntry call; the entry is disposed right
		/// after the handler returns.
		/// </summary>
		protected internal FtpListEntryData CurrentListEntry;

		/// <summary>
		/// Path of the trusted server keys file, read and possibly appended by
		/// tsshKeyValidateEventCallback. An empty value means no file is read and accepted keys are
		/// not saved.
		/// </summary>
		protected internal string TrustedKeysFile;

		/// <summary>
		/// Directory that ResolveRemotePath joins relative paths to. It starts as '/', becomes the
		/// server's absolute form of '.' after Connect, and is changed afterwards only by ChangeDir
		/// and GetCurrentDir.
		/// </summary>
		protected internal string CurrentDirectory;

		/// <summary>
		/// Client key owned by this component. SetPrivateKey loads into it instead of keeping the
		/// caller's object, and tsshPrivateKeyNeededEventCallback reuses it to pass a key to the
		/// handler.
		/// </summary>
		protected internal SshKey PrivateKeyHolder;

		/// <summary>
		/// Receives the key the server presented at the last key check. Connect and
		/// InitializeClient dispose it so that ServerKey never reports a key from an earlier
		/// connection.
		/// </summary>
		protected internal SshKey ServerKeyHolder;

		protected internal ExternalCryptoSettings TransferCounters;

		/// <summary>
		/// Lower end of the version range that Connect passes to BuildBitMask; the upper end is
		/// MaxSftpVersion.
		/// </summary>
		protected internal int MinSftpVersion;

		protected internal int MaxSftpVersion;

		/// <summary>
		/// Written by OnSftpError for the last protocol error, and readable or overwritable through
		/// the ErrorOrigin and ErrorSeverity config keys.
		/// </summary>
		protected internal int ErrorOriginCode;

		protected internal int ErrorSeverityCode;

		/// <summary>
		/// Conflict mode used for transfers. Stream and byte transfers refuse three of its values,
		/// and SuppressAuxTransferOps makes single-item transfers leave it out.
		/// </summary>
		protected internal SBTypes.TSBFileTransferMode FMode;

		protected internal SBTypes.TSBFileCopyMode FCopyMode;

		/// <summary>
		/// Passed to UploadFiles and DownloadFiles. It is set only through the CaseSensitive config
		/// key, and InitializeClient does not reset it, so its value survives ClearState.
		/// </summary>
		protected internal bool CaseSensitive;

		protected internal SBTypes.TSBCaseConversion FCaseConversion;

		/// <summary>
		/// When true, ExecuteSSHCommand uses the one-argument call. When false, it also collects
		/// the command's error stream into StdErrData.
		/// </summary>
		protected internal bool RedirectStdErr;

		protected internal byte[] StdErrData;

		/// <summary>
		/// Outputs of SplitFileMask. UploadFiles and DownloadFiles read them right after the split;
		/// they hold only the result of the last split.
		/// </summary>
		protected internal string FileMaskDirectory;

		protected internal string FileMaskPattern;

		protected internal string TempPath;

		/// <summary>
		/// When empty, GetRemoteFileHash uses its fallback id. Otherwise the name is converted with
		/// CryptoHelpers.GetHashAlgorithmId.
		/// </summary>
		protected internal string HashAlgorithmName;

		/// <summary>
		/// When true, single-item transfers call the three-argument overloads with true instead of
		/// passing FMode and -1.
		/// </summary>
		protected internal bool SuppressAuxTransferOps;

		/// <summary>
		/// Decides in Connect whether authentication flags 4 and 16 are added or removed.
		/// </summary>
		protected internal bool TryPasswordAuth;

		/// <summary>
		/// Passed to FClient.Close by Disconnect.
		/// </summary>
		protected internal bool CloseQuietly;

		/// <summary>
		/// Rebuilds the client and puts every setting back to its default; it is called by the
		/// constructor and by ClearState. The settings objects must already exist, because they are
		/// reset here rather than created.
		/// </summary>
		internal void InitializeClient()
		{
			SftpComponent a;

			a = this;
			// The storage is cleared before the old client is disposed; the same storage object is
			// then attached to the new client.
			FKeyStorage.Clear();
			if (FClient != null)
			{
				// DisposeAndNull takes an object reference, so the field is copied out, passed in,
				// and the returned value cast back into the field. The same copy, release and
				// cast-back pattern recurs throughout the class.
				object tempObject_0 = FClient;
				ValueUtilities.DisposeAndNull( ref tempObject_0 ) ;
				FClient = ( TElSimpleSFTPClient ) tempObject_0;
			}

			// Every library callback must be attached here. ClearState comes through this method
			// and creates a new client, so a handler attached anywhere else would be lost on
			// reset.
			FClient = new SBSimpleSftp.TElSimpleSFTPClient();
			FClient.KeyStorage = FKeyStorage;
			FClient.OnError += new SBUtils.TSBErrorEvent(OnSftpError);
			FClient.OnProgress += new SBTypes.TSBProgressEvent(OnTransferProgress);
			FClient.OnFileOperation += new SBSftpCommon.TSBSftpFileOperationEvent(tsbSftpFileOperationEventCallback);
			FClient.OnFileOperationResult += new SBSftpCommon.TSBSftpFileOperationResultEvent(tsbSftpFileOperationResultEventCallback);
			FClient.OnKeyValidate += new SBSSHCommon.TSSHKeyValidateEvent(tsshKeyValidateEventCallback);
			// ObribeMexationFailed, ObribeMexationSuccess, ObribeMexationAttempt and
			// ObribeMexationStart are the client events that feed OnAuthFailed, OnAuthSucceeded,
			// OnAuthAttempt and OnAuthStart.
			FClient.ObribeMexationFailed += new SBSSHCommon.TSSHAuthenticationFailedEvent(OnAuthFailed);
			FClient.ObribeMexationSuccess += new SBTypes.TNotifyEvent(OnAuthSucceeded);
			FClient.ObribeMexationAttempt += new SBSSHCommon.TSSHAuthenticationAttemptEvent(OnAuthAttempt);
			FClient.OnBanner += new SBSSHCommon.TSSHBannerEvent(OnBanner);
			FClient.OnPasswordChangeRequest += new SBSSHCommon.TSSHPasswordChangeRequestEvent(OnPasswordChangeRequest);
			FClient.OnPrivateKeyNeeded += new SBSSHCommon.TSSHPrivateKeyNeededEvent(tsshPrivateKeyNeededEventCallback);
			FClient.ObribeMexationStart += new SBSSHCommon.TSSHAuthenticationStartEvent(OnAuthStart);
			FClient.OnKexInitReceived += new SBSSHCommon.TSSHKexInitReceivedEvent(tsshKexInitReceivedEventCallback);
			FClient.OnCloseConnection += new SBUtils.TSBCloseConnectionEvent(tsbCloseConnectionEventCallback);
			FClient.OnFileNameChangeNeeded += new SBSftpCommon.TSBSftpFileNameChangeNeededEvent(OnFileNameChangeNeeded);
			FClient.OnSocketStatus += new SBSocket.TSBSocketStatusEvent(OnSocketStatus);
			// The settings objects are reset in place rather than recreated, so objects callers
			// already hold see the defaults.
			ProxyConfiguration.ResetDefaults();
			SocketConfiguration.ResetDefaults();
			AlgorithmConfiguration.ResetDefaults();
			SessionData.SetDefaults();
			TransferCounters.ResetDefaults();
			// Passing null disposes any held private key.
			a.SetPrivateKey(null);
			if (ServerKeyHolder != null)
			{
				object tempObject_1 = ServerKeyHolder;
				ValueUtilities.DisposeAndNull( ref tempObject_1 ) ;
				ServerKeyHolder = ( SshKey ) tempObject_1;
			}

			// Starting directory until Connect asks the server for the absolute form of '.'.
			CurrentDirectory = new string('/', 1);
			MinSftpVersion = 0;
			// 0 to 6 is the whole range that GetSftpVersion can report.
			MaxSftpVersion = 6;
			RedirectStdErr = true;
			TempPath = "";
			TrustedKeysFile = "";
			FileMaskDirectory = "";
			FileMaskPattern = "";
			HashAlgorithmName = "";
			TryPasswordAuth = true;
			// Default transfer behaviour after a reset: overwrite, plain copy, and no case
			// conversion.
			FMode = SBTypes.TSBFileTransferMode.ftmOverwrite;
			FCopyMode = SBTypes.TSBFileCopyMode.fcmCopy;
			FCaseConversion = SBTypes.TSBCaseConversion.sccNone;
			SuppressAuxTransferOps = false;
			CloseQuietly = true;
		}

		/// <summary>
		/// Guard called by each remote operation before its intercept; it throws code 1048579 while
		/// the client is inactive.
		/// </summary>
		protected internal void EnsureConnected()
		{
			if (! FClient.Active)
			{
				ValueUtilities.ThrowWithCode( 1048579, "The client is not connected" ) ;
			}

		}

		/// <summary>
		/// Passes the library's operation ordinal through unchanged for 0 to 3 and throws for any
		/// other value. A new operation kind therefore fails inside the file operation callbacks
		/// instead of reaching the sink as an unknown number.
		/// </summary>
		protected internal int GetOperationValue(SBSftpCommon.TSBSftpFileOperation Operation)
		{
			int Result;
			SBSftpCommon.TSBSftpFileOperation enumVar_0000;

			enumVar_0000 = Operation;
			switch ((int) (enumVar_0000))
			{
				case 0:
				{
					Result = 0;
					break;
				}

				case 1:
				{
					Result = 1;
					break;
				}

				case 2:
				{
					Result = 2;
					break;
				}

				case 3:
				{
					Result = 3;
					break;
				}

				default:
				{
					// Result is assigned here because the compiler does not treat ThrowWithCode as
					// ending the method, and Result must be definitely assigned on this path.
					Result = -1;
					ValueUtilities.ThrowWithCode( 31457281, "Unsupported file operation" ) ;
					break;
				}

			}
			return Result;
		}

		/// <summary>
		/// A path starting with '/' is returned unchanged. Any other path is appended to
		/// CurrentDirectory, with '/' inserted unless the directory already ends in one of the
		/// endings tested below. Example: directory '/home/u' with 'a.txt' gives '/home/u/a.txt',
		/// and directory '/' with 'a.txt' gives '/a.txt'. A null or empty CurrentDirectory takes
		/// the first branch, and string.Concat treats null as empty, so the result is '/a.txt'.
		/// </summary>
		protected internal string ResolveRemotePath(string a)
		{
			string Result;

			if (SBStrUtils.__Global.StringStartsWith(a, new string('/', 1)))
			{
				Result = a;
			}
			else
			{
				string tempStr_0000;
				int tempInt_0000;
				tempStr_0000 = CurrentDirectory;
				if (tempStr_0000 != null)
				{
					tempInt_0000 = tempStr_0000.Length;
				}

				else
				{
					tempInt_0000 = 0;
				}

				if (tempInt_0000 == 0 || !(SBStrUtils.__Global.StringEndsWith(CurrentDirectory, "\\\\") || SBStrUtils.__Global.StringEndsWith(CurrentDirectory, new string('/', 1))))
				{
					Result = string.Concat(CurrentDirectory, "/", a);
				}
				else
				{
					Result = string.Concat(CurrentDirectory, a);
				}

			}

			return Result;

		}

		/// <summary>
		/// Applies credentials in one call: b and c go to the client as username and password, d
		/// becomes TrustedKeysFile, and e becomes the attempt limit.
		/// </summary>
		protected internal void SetCredentials(object a, string b, string c, string d, int e)
		{
			FClient.Username = b;
			FClient.Password = c;
			TrustedKeysFile = d;
			FClient.AuthAttempts = e;

		}

		/// <summary>
		/// Handler for SessionData.InfoUpdated, attached in the constructor. It fills the ref
		/// arguments with the client's running sent and received totals and the server's close
		/// reason whenever SessionData asks.
		/// </summary>
		protected internal void GetTransferTotals(object a, ref long b, ref long c, ref string d)
		{
			b = FClient.TotalBytesSent;
			c = FClient.TotalBytesReceived;
			d = FClient.ServerCloseReason;

		}

		/// <summary>
		/// Returns true when the server's attributes for the path lack the directory flag.
		/// DownloadFiles passes this result to SplitFileMask, so a single file path gets split into
		/// folder and name. Only attribute 1024 is requested. Library errors 119810 and 119818 give
		/// false, so the path is used whole with the '*' pattern; any other SFTP error propagates
		/// to the caller.
		/// </summary>
		protected internal bool IsRemoteDirectory(string a)
		{
			bool Result;

			try
			{
				SBSftpCommon.TElSftpFileAttributes tempObj_0;
				tempObj_0 = new TElSftpFileAttributes();

				try
				{
					tempObj_0.IncludedAttributes = 1024;
					FClient.RequestAttributes(a, true, tempObj_0);
					Result = !tempObj_0.Directory;
				}
				finally
				{
					// The attribute object is released whether the request succeeds or throws.
					object tempObject_1 = tempObj_0;
					ValueUtilities.DisposeAndNull( ref tempObject_1 ) ;
					tempObj_0 = ( TElSftpFileAttributes ) tempObject_1;
				}

			}
			catch (SBSftpCommon.EElSFTPError exception_0)
			{
				if (exception_0.ErrorCode == 119810 || exception_0.ErrorCode == 119818)
				{
					Result = false;
				}
				else
				{
					throw;
				}

			}

			return Result;

		}

		protected internal void SplitFileMask(string a, bool b, char c)
		{
			if (SBStrUtils.__Global.StringIndexOf(a, '*') >= 0 || SBStrUtils.__Global.StringIndexOf(a, '?') >= 0 || b)
			{
				int tempInt_0000;
				tempInt_0000 = SBStrUtils.__Global.StringLastIndexOf(a, c);
				if (tempInt_0000 >= 0)
				{
					FileMaskDirectory = SBStrUtils.__Global.StringSubstring(a, 0, tempInt_0000 + 1);
					FileMaskPattern = SBStrUtils.__Global.StringSubstring(a, tempInt_0000 + 1);
				}
				else
				{
					FileMaskDirectory = "";
					FileMaskPattern = a;
				}

			}
			else
			{
				FileMaskDirectory = a;
				FileMaskPattern = new string('*', 1);
			}

		}

		/// <summary>
		/// c true maps to severity 2 and false to 1; d true maps to origin 1 and false to 0. Both
		/// are stored before the sink is told, so a handler reading the ErrorOrigin and
		/// ErrorSeverity config keys sees this error's values.
		/// </summary>
		protected internal void OnSftpError(object a, int b, bool c, bool d)
		{
			if (c)
			{
				ErrorSeverityCode = 2;
			}
			else
			{
				ErrorSeverityCode = 1;
			}

			if (d)
			{
				ErrorOriginCode = 1;
			}
			else
			{
				ErrorOriginCode = 0;
			}

			if (EventSink != null)
			{
				EventSink.FireError(b, "SFTP protocol error");
			}

		}

		/// <summary>
		/// b and c are passed on as the two progress counts. The ref flag d is packed into an array
		/// for the sink and unpacked afterwards, so a handler's change reaches the client.
		/// </summary>
		protected internal void OnTransferProgress(object a, long b, long c, ref bool d)
		{
			if (EventSink != null)
			{
				bool[] tempRef_0000 = ValueUtilities.PackBool( d );
				EventSink.FireProgress(b, c, tempRef_0000);
				d = ValueUtilities.UnpackBool( tempRef_0000 );
			}

		}

		/// <summary>
		/// Forwards the operation as its number from GetOperationValue. Skip and Cancel are packed
		/// before the call and copied back after it, so the handler's choices are returned to the
		/// library.
		/// </summary>
		protected internal void tsbSftpFileOperationEventCallback(object Sender, SBSftpCommon.TSBSftpFileOperation Operation, string RemotePath, string LocalPath, ref bool Skip, ref bool Cancel)
		{
			SftpComponent a = this;
			if (EventSink != null)
			{
				bool[] ref_000 = ValueUtilities.PackBool( Skip );
				bool[] ref_110 = ValueUtilities.PackBool( Cancel );
				EventSink.FireFileOperation(a.GetOperationValue(Operation), RemotePath, LocalPath, ref_000, ref_110);
				Skip = ValueUtilities.UnpackBool( ref_000 );
				Cancel = ValueUtilities.UnpackBool( ref_110 );
			}

		}

		/// <summary>
		/// Same forwarding as above, plus the library's error code and comment; only Cancel can be
		/// changed by the handler.
		/// </summary>
		protected internal void tsbSftpFileOperationResultEventCallback(object Sender, SBSftpCommon.TSBSftpFileOperation Operation, string RemotePath, string LocalPath, int ErrorCode, string Comment, ref bool Cancel)
		{
			SftpComponent a = this;
			if (EventSink != null)
			{
				bool[] tempRef_0000 = ValueUtilities.PackBool( Cancel );
				EventSink.FireFileOperationResult(a.GetOperationValue(Operation), RemotePath, LocalPath, ErrorCode, Comment, tempRef_0000);
				Cancel = ValueUtilities.UnpackBool( tempRef_0000 );
			}

		}

		/// <summary>
		/// Decides whether the library accepts the server's host key. Validate starts false and
		/// becomes true only when the key is in the trusted keys file, or when the sink answers 1
		/// or 2. With no sink, any key not in the file is rejected.
		/// </summary>
		protected internal void tsshKeyValidateEventCallback(object Sender, SBSSHKeyStorage.TElSSHKey ServerKey, ref bool Validate)
		{
			int j;
			bool KeyFound;
			SBSSHKeyStorage.TElSSHMemoryKeyStorage TrustedKeys;
			SftpComponent a = this;
			Validate = false;
			// The presented key is recorded before any decision, so ServerKey and the SHA-256
			// fingerprint and size in SessionData are available to handlers, and also after a
			// rejection.
			if (ServerKeyHolder == null)
			{
				ServerKeyHolder = new SshKey();
			}

			ServerKeyHolder.AssignKey(ServerKey);
			SessionData.ServerKeyFingerprint = ServerKey.FingerprintSHA256String;
			SessionData.ServerKeyBits = ServerKey.Bits;

			// A fresh temporary storage is filled from the file on every check and disposed in the
			// finally.
			TrustedKeys = new TElSSHMemoryKeyStorage((SBBaseClasses.Component) null);
			try
			{
				KeyFound = false;
				// A missing file or an empty path leaves the list empty, which sends every key
				// down the unknown-key path. A file that exists but fails to load is rethrown as
				// code 34603009.
				if (! ValueUtilities.IsNullOrEmptyString( TrustedKeysFile ) && File.Exists( TrustedKeysFile ))
				{
					try
					{
						TrustedKeys.LoadPublic(TrustedKeysFile);
					}
					catch (Exception)
					{
						ValueUtilities.ThrowWithCode( 34603009, "Failed to loaded the trusted keys" ) ;
					}

				}

				// Linear scan: an entry matches when both its algorithm and its SHA-1 fingerprint
				// string equal the server key's. The do-while with the incremented bound runs j
				// from 0 to Count-1 and is skipped entirely for an empty list.
				int tempLoopVar_0000;
				tempLoopVar_0000 = TrustedKeys.Count - 1;
				j = 0;
				if (j <= tempLoopVar_0000)
				{
					tempLoopVar_0000++;

					do 
					{
						if (TrustedKeys[j].Algorithm == ServerKey.Algorithm && SBStrUtils.__Global.StringEquals(TrustedKeys[j].FingerprintSHA1String, ServerKey.FingerprintSHA1String))
						{
							KeyFound = true;
							break;
						}

						j++;

					}
					while (j != tempLoopVar_0000);

				}

				if (KeyFound)
				{
					if (EventSink != null)
					{
						// Known keys are reported with the SHA-256 fingerprint string, while the
						// match above compared SHA-1 strings.
						EventSink.FireKnownKeyReceived(KeyAlgorithmMapper.GetKeyAlgorithmName(ServerKey.Algorithm), ServerKey.Bits, ServerKey.FingerprintSHA256String);
					}

					Validate = true;
				}
				else if (EventSink != null)
				{
					// The answer offered to the handler starts as 1 when legacy algorithms are
					// enabled in the algorithm settings, and as 3 otherwise; the handler may
					// change it.
					int scVar_0;
					if (a.GetAlgorithmConfig().GetLegacyAlgorithmsEnabled())
					{
						scVar_0 = 1;
					}
					else
					{
						scVar_0 = 3;
					}

					int[] tempRef_0000;
					tempRef_0000 = ValueUtilities.PackInt( scVar_0 );
					EventSink.FireUnknownKeyReceived(KeyAlgorithmMapper.GetKeyAlgorithmName(ServerKey.Algorithm), ServerKey.Bits, ServerKey.FingerprintSHA256String, tempRef_0000);
					scVar_0 = ValueUtilities.UnpackInt( tempRef_0000 );

					// 1 accepts the key without saving it. 2 accepts it and, when a file path is
					// set, appends it to the file. Any other value, including the starting 3,
					// leaves Validate false.
					switch (scVar_0)
					{
						case 1:
						{
							Validate = true;
							break;
						}

						case 2:
						{
							if (! ValueUtilities.IsNullOrEmptyString( TrustedKeysFile ))
							{
								// The new entry's comment is blanked, and SavePublic then writes
								// the whole list back, including the entries just loaded from the
								// file.
								TrustedKeys.Add(ServerKey);
								TrustedKeys[TrustedKeys.Count - 1].Comment = "";
								TrustedKeys.SavePublic(TrustedKeysFile);
							}

							Validate = true;
							break;
						}

					}

				}
				
			}
			finally
			{
				object tempObject_0 = TrustedKeys;
				ValueUtilities.DisposeAndNull( ref tempObject_0 ) ;
				TrustedKeys = ( TElSSHMemoryKeyStorage ) tempObject_0;
			}

		}

		/// <summary>
		/// Passes the failed authentication type to the sink unchanged.
		/// </summary>
		protected internal void OnAuthFailed(object a, int b)
		{
			if (EventSink != null)
			{
				EventSink.FireAuthFailed(b);
			}

		}

		protected internal void OnAuthSucceeded(object a)
		{
			if (EventSink != null)
			{
				EventSink.FireAuthSucceeded();
			}

		}

		/// <summary>
		/// When b is 2, the flag Connect adds to AuthenticationTypes while a private key is held,
		/// the held key's algorithm, SHA-256 fingerprint and size are recorded in SessionData
		/// before the sink hears of the attempt. ValidateAuthType converts b for the sink.
		/// </summary>
		protected internal void OnAuthAttempt(object a, int b, object c)
		{
			if (b == 2 && PrivateKeyHolder != null)
			{
				SessionData.ClientKeyAlgorithm = PrivateKeyHolder.AlgorithmName;
				SessionData.ClientKeyFingerprint = PrivateKeyHolder.FingerprintSha256;
				SessionData.ClientKeyBits = PrivateKeyHolder.Bits;
			}

			if (EventSink != null)
			{
				EventSink.FireAuthAttempt(AuthenticationHelper.ValidateAuthType(b));
			}

		}

		/// <summary>
		/// Passes both byte arrays to the sink unchanged.
		/// </summary>
		protected internal void OnBanner(object a, byte[] b, byte[] c)
		{
			if (EventSink != null)
			{
				EventSink.FireBanner(b, c);
			}

		}

		/// <summary>
		/// Forwards b and lets the handler replace c and d. Both are packed before the call and
		/// unpacked after it.
		/// </summary>
		protected internal void OnPasswordChangeRequest(object a, string b, ref string c, ref bool d)
		{
			if (EventSink != null)
			{
				string[] tempRef_0000 = ValueUtilities.PackString( c );
				bool[] tempRef_0001 = ValueUtilities.PackBool( d );
				EventSink.FirePasswordChangeRequest(b, tempRef_0000, tempRef_0001);
				c = ValueUtilities.UnpackString( tempRef_0000 );
				d = ValueUtilities.UnpackBool( tempRef_0001 );
			}

		}

		/// <summary>
		/// Lets the handler supply or change a key. The library's key is loaded into
		/// PrivateKeyHolder, the sink is fired, and the holder's native key is then copied back
		/// into Key through the ref parameter. With no sink, neither copy happens and Skip keeps
		/// its value.
		/// </summary>
		protected internal void tsshPrivateKeyNeededEventCallback(object Sender, SBSSHKeyStorage.TElSSHKey Key, ref bool Skip)
		{
			if (EventSink != null)
			{
				bool[] tempRef_0000 = ValueUtilities.PackBool( Skip );
				if (PrivateKeyHolder == null)
				{
					PrivateKeyHolder = new SshKey();
				}

				PrivateKeyHolder.AssignKey(Key);
				EventSink.FirePrivateKeyNeeded(tempRef_0000);
				PrivateKeyHolder.NativeKey.Copy(ref Key);
				Skip = ValueUtilities.UnpackBool( tempRef_0000 );
			}

		}

		/// <summary>
		/// Snapshots the negotiated algorithms into SessionData for both directions: ciphers, MACs,
		/// compression, key exchange and host key algorithm. Cipher key sizes come from
		/// SSH2CipherKeyLengths, indexed by each direction's algorithm code, and KexBits is reset
		/// to 0.
		/// </summary>
		protected internal void OnAuthStart(object a, int b)
		{
			SessionData.SetEncryptionOutboundByCode(FClient.EncryptionAlgorithmClientToServer);
			SessionData.OutboundKeyBits = SBSSHConstants.__Global.SSH2CipherKeyLengths[(int) (FClient.EncryptionAlgorithmClientToServer)];
			SessionData.SetEncryptionInboundByCode(FClient.EncryptionAlgorithmServerToClient);
			SessionData.InboundKeyBits = SBSSHConstants.__Global.SSH2CipherKeyLengths[(int) (FClient.EncryptionAlgorithmServerToClient)];
			SessionData.SetMacOutboundByCode(FClient.MacAlgorithmClientToServer);
			SessionData.SetMacInboundByCode(FClient.MacAlgorithmServerToClient);
			SessionData.SetCompressionOutboundByCode(FClient.CompressionAlgorithmClientToServer);
			SessionData.SetCompressionInboundByCode(FClient.CompressionAlgorithmServerToClient);
			SessionData.SetKexAlgorithmByCode(FClient.KexAlgorithm);
			SessionData.KexBits = 0;
			SessionData.SetPublicKeyAlgorithmByCode(FClient.PublicKeyAlgorithm);
			
		}

		/// <summary>
		/// Saves the server's key exchange lines as one text, along with the server software name
		/// reported by the client.
		/// </summary>
		protected internal void tsshKexInitReceivedEventCallback(object Sender, SBStringList.TElStringList KexLines)
		{
			SessionData.KexLines = KexLines.Text;
			SessionData.ServerSoftwareName = FClient.ServerSoftwareName;
		}

		/// <summary>
		/// crError is reported as 0 and crClose as 1; any other close reason raises nothing.
		/// </summary>
		protected internal void tsbCloseConnectionEventCallback(object Sender, SBUtils.TSBCloseReason CloseReason)
		{
			if (EventSink != null)
			{
				SBUtils.TSBCloseReason enumVar_0000;
				enumVar_0000 = CloseReason;
				switch (enumVar_0000)
				{
					case SBUtils.TSBCloseReason.crError:
					{
						EventSink.FireDisconnect(0);
						break;
					}

					case SBUtils.TSBCloseReason.crClose:
					{
						EventSink.FireDisconnect(1);
						break;
					}

				}

			}

		}

		/// <summary>
		/// The handler may replace the file name b and the flag c; both are packed before the call
		/// and read back after it.
		/// </summary>
		protected internal void OnFileNameChangeNeeded(object a, ref string b, ref bool c)
		{
			if (EventSink != null)
			{
				bool[] ref_000;
				string[] tempRef_0000 = ValueUtilities.PackString( b );
				ref_000 = ValueUtilities.PackBool( c );
				EventSink.FireFileNameChangeNeeded(tempRef_0000, ref_000);
				b = ValueUtilities.UnpackString( tempRef_0000 );
				c = ValueUtilities.UnpackBool( ref_000 );
			}

		}

		/// <summary>
		/// Status 2 raises the SocketInitialized intercept and status 1 the SocketStateChanged
		/// intercept, each carrying the internal socket of the sending client; other statuses are
		/// ignored. InitializeClient attaches this handler only to FClient, so the sender is that
		/// client.
		/// </summary>
		protected internal void OnSocketStatus(object a, int b, string c)
		{
			SftpComponent d = this;
			if (b == 2)
			{
				d.RaiseIntercept(0, "SFTPClient.SocketInitialized.Socket", ((TElSSHBaseClient) (a as TElSimpleSFTPClient)).InternalSocket);
			}
			else if (b == 1)
			{
				d.RaiseIntercept(0, "SFTPClient.SocketStateChanged.Socket", ((TElSSHBaseClient) (a as TElSimpleSFTPClient)).InternalSocket);
			}

		}

		/// <summary>
		/// Serves the FileHash config query. The remote path comes from
		/// CommonHelpers.ExtractParenthesizedText applied to the key, and an empty result throws
		/// code 1048577. The path is sent as extracted, without ResolveRemotePath. Only the first
		/// returned hash is hex-encoded; a reply with no hashes gives ''.
		/// </summary>
		protected internal string GetRemoteFileHash(string a)
		{
			string Result = default(string);
			string tempStr_0000;
			int tempInt_0000;
			SBSftpCommon.TElSftpCheckFileReply tempObj_0;
			tempStr_0000 = CommonHelpers.ExtractParenthesizedText(a);
			if (tempStr_0000 != null)
			{
				tempInt_0000 = tempStr_0000.Length;
			}
			else
			{
				tempInt_0000 = 0;
			}

			if (tempInt_0000 > 0)
			{
				string tempStr_0001;
				int tempInt_0002;
				int tempInt_0003;
				tempStr_0001 = HashAlgorithmName;
				if (tempStr_0001 != null)
				{
					tempInt_0002 = tempStr_0001.Length;
				}
				else
				{
					tempInt_0002 = 0;
				}

				if (tempInt_0002 > 0)
				{
					tempInt_0003 = CryptoHelpers.GetHashAlgorithmId(HashAlgorithmName);
				}
				else
				{
					// Fallback id used when the HashAlgorithm config key is empty.
					tempInt_0003 = 28932;
				}

				tempObj_0 = new TElSftpCheckFileReply();

				try
				{
					FClient.RequestFileHash(tempStr_0000, tempInt_0003, tempObj_0);
					if (tempObj_0.Hashes.Count > 0)
					{
						// Offset 0 with the full length, or 0 for a null entry, encodes the whole
						// first hash.
						int ref_110 = 0;
						byte[] tempRef_0000 = tempObj_0.Hashes[0];
						int tempInt_0004;
						if (tempRef_0000 != null)
						{
							tempInt_0004 = tempRef_0000.Length;
						}
						else
						{
							tempInt_0004 = 0;
						}

						Result = ValueUtilities.BytesToHex(tempRef_0000, ref_110, tempInt_0004);
					}
					else
					{
						Result = "";
					}

				}
				finally
				{
					object tempObject_1 = tempObj_0;
					ValueUtilities.DisposeAndNull( ref tempObject_1 ) ;
					tempObj_0 = ( TElSftpCheckFileReply ) tempObject_1;
				}

			}
			else
			{
				ValueUtilities.ThrowWithCode( 1048577, "The remote filename is empty" ) ;
			}

			return Result;

		}

		/// <summary>
		/// Serves the AvailableSpace query; an empty or missing path becomes '.', and the path is
		/// not passed through ResolveRemotePath. The result is ';'-separated name=value pairs with
		/// no trailing separator, for example
		/// 'BytesOnDevice=100;UnusedBytesOnDevice=40;BytesAvailableToUser=90;UnusedBytesAvailableToUser=30;BytesPerAllocationUnit=4096'.
		/// </summary>
		protected internal string GetSpaceAvailable(string a)
		{
			string Result;
			string tempStr_0000;
			int tempInt_0000;
			SBSftpCommon.TElSftpSpaceAvailableReply tempObj_0;
			tempStr_0000 = CommonHelpers.ExtractParenthesizedText(a);
			if (tempStr_0000 != null)
			{
				tempInt_0000 = tempStr_0000.Length;
			}
			else
			{
				tempInt_0000 = 0;
			}

			if (tempInt_0000 == 0)
			{
				tempStr_0000 = new string('.', 1);
			}


			tempObj_0 = new SBSftpCommon.TElSftpSpaceAvailableReply();

			try
			{
				FClient.QueryAvailableSpace(tempStr_0000, tempObj_0);
				Result = "";
				Result = string.Concat(Result, "BytesOnDevice=", ValueUtilities.LongToString(tempObj_0.BytesOnDevice), ";");
				Result = string.Concat(Result, "UnusedBytesOnDevice=", ValueUtilities.LongToString(tempObj_0.UnusedBytesOnDevice), ";");
				Result = string.Concat(Result, "BytesAvailableToUser=", ValueUtilities.LongToString(tempObj_0.BytesAvailableToUser), ";");
				Result = string.Concat(Result, "UnusedBytesAvailableToUser=", ValueUtilities.LongToString(tempObj_0.UnusedBytesAvailableToUser), ";");
				Result = string.Concat(Result, "BytesPerAllocationUnit=", ValueUtilities.LongToString((long) tempObj_0.BytesPerAllocationUnit));
			}
			finally
			{
				// The reply object is disposed even when the query throws.
				object tempObject_0 = tempObj_0;
				ValueUtilities.DisposeAndNull( ref tempObject_0 ) ;
				tempObj_0 = ( TElSftpSpaceAvailableReply ) tempObject_0;
			}

			return Result;

		}

		/// <summary>
		/// Serves the StatVFS query with the same path handling as GetSpaceAvailable. Each ';' is
		/// placed before the next name, so the result runs from 'BSize=...' to ';Namemax=...' with
		/// no trailing separator.
		/// </summary>
		protected internal string GetStatVfs(string a)
		{
			string Result;
			string tempStr_0000;
			int tempInt_0000;
			SBSftpCommon.TElSftpStatVFSReply tempObj_0;
			tempStr_0000 = CommonHelpers.ExtractParenthesizedText(a);
			if (tempStr_0000 != null)
			{
				tempInt_0000 = tempStr_0000.Length;
			}
			else
			{
				tempInt_0000 = 0;
			}

			if (tempInt_0000 == 0)
			{
				tempStr_0000 = new string('.', 1);
			}


			tempObj_0 = new SBSftpCommon.TElSftpStatVFSReply();

			try
			{
				FClient.QueryStatVFS(tempStr_0000, tempObj_0);
				Result = "";
				Result = Result + "BSize=" + ValueUtilities.LongToString((long) tempObj_0.BSize);
				Result = Result + ";FRSize=" + ValueUtilities.LongToString((long) tempObj_0.FRSize);
				Result = Result + ";Blocks=" + ValueUtilities.LongToString((long) tempObj_0.Blocks);
				Result = Result + ";BFree=" + ValueUtilities.LongToString((long) tempObj_0.BFree);
				Result = Result + ";BAvail=" + ValueUtilities.LongToString((long) tempObj_0.BAvail);
				Result = Result + ";Files=" + ValueUtilities.LongToString((long) tempObj_0.Files);
				Result = Result + ";FFree=" + ValueUtilities.LongToString((long) tempObj_0.FFree);
				Result = Result + ";FAvail=" + ValueUtilities.LongToString((long) tempObj_0.FAvail);
				Result = Result + ";FSid=" + ValueUtilities.LongToString((long) tempObj_0.FSid);
				Result = Result + ";Flag=" + ValueUtilities.LongToString((long) tempObj_0.Flag);
				Result = Result + ";Namemax=" + ValueUtilities.LongToString((long) tempObj_0.Namemax);
			}
			finally
			{
				object tempObject_0 = tempObj_0;
				ValueUtilities.DisposeAndNull( ref tempObject_0 ) ;
				tempObj_0 = ( TElSftpStatVFSReply ) tempObject_0;
			}

			return Result;

		}

		/// <summary>
		/// Serves the HomeDir query. The extracted text, which may be empty, is sent as is. Of
		/// Path, Name and LongName, the first that is non-empty is returned, and LongName is
		/// returned even when it is empty.
		/// </summary>
		protected internal string GetHomeDirectory(string a)
		{
			string Result;
			string tempStr_0000;
			int tempInt_0000;
			string tempStr_0001;
			int tempInt_0001;
			SBSftpCommon.TElSftpFileInfo tempObj_0;
			tempStr_0000 = CommonHelpers.ExtractParenthesizedText(a);
			tempObj_0 = new SBSftpCommon.TElSftpFileInfo();

			try
			{
				FClient.QueryHomeDirectory(tempStr_0000, tempObj_0);
				tempStr_0001 = tempObj_0.Path;
				if (tempStr_0001 != null)
				{
					tempInt_0000 = tempStr_0001.Length;
				}
				else
				{
					tempInt_0000 = 0;
				}

				if (tempInt_0000 > 0)
				{
					Result = tempObj_0.Path;
				}
				else
				{
					tempStr_0001 = tempObj_0.Name;
					if (tempStr_0001 != null)
					{
						tempInt_0001 = tempStr_0001.Length;
					}
					else
					{
						tempInt_0001 = 0;
					}

					if (tempInt_0001 > 0)
					{
						Result = tempObj_0.Name;
					}
					else
					{
						Result = tempObj_0.LongName;
					}

				}

			}
			finally
			{
				object tempObject_0 = tempObj_0;
				ValueUtilities.DisposeAndNull( ref tempObject_0 ) ;
				tempObj_0 = ( TElSftpFileInfo ) tempObject_0;
			}

			return Result;

		}

		/// <summary>
		/// Same fallback order as GetHomeDirectory; the text of the config key is not used in the
		/// request.
		/// </summary>
		protected internal string GetTempFolder(string a)
		{
			string Result;
			int tempInt_0000;
			string tempStr_0001;
			int tempInt_0001;
			SBSftpCommon.TElSftpFileInfo tempObj_0;
			tempObj_0 = new SBSftpCommon.TElSftpFileInfo();

			try
			{
				FClient.RequestTempFolder(tempObj_0);
				tempStr_0001 = tempObj_0.Path;
				if (tempStr_0001 != null)
				{
					tempInt_0000 = tempStr_0001.Length;
				}
				else
				{
					tempInt_0000 = 0;
				}

				if (tempInt_0000 > 0)
				{
					Result = tempObj_0.Path;
				}
				else
				{
					tempStr_0001 = tempObj_0.Name;
					if (tempStr_0001 != null)
					{
						tempInt_0001 = tempStr_0001.Length;
					}
					else
					{
						tempInt_0001 = 0;
					}

					if (tempInt_0001 > 0)
					{
						Result = tempObj_0.Name;
					}
					else
					{
						Result = tempObj_0.LongName;
					}

				}

			}
			finally
			{
				object tempObject_0 = tempObj_0;
				ValueUtilities.DisposeAndNull( ref tempObject_0 ) ;
				tempObj_0 = ( TElSftpFileInfo ) tempObject_0;
			}

			return Result;

		}

		/// <summary>Username for authentication.</summary>
		public string GetUsername()
		{
			string Result;
			Result = FClient.Username;
			return Result;
		}

		/// <summary>Username for authentication.</summary>
		public void SetUsername(string a)
		{
			FClient.Username = a;
		}

		/// <summary>Password for authentication.</summary>
		public string GetPassword()
		{
			string Result;
			Result = FClient.Password;
			return Result;
		}

		/// <summary>Password for authentication.</summary>
		public void SetPassword(string a)
		{
			FClient.Password = a;
		}

		/// <summary>The key (if any) to use for public key authentication.</summary>
		public SshKey GetPrivateKey()
		{
			SshKey Result;
			Result = PrivateKeyHolder;
			return Result;
		}

		/// <summary>
		/// Null disposes the held key. Otherwise AssignKey loads the caller's native key into a
		/// holder owned by this component, creating the holder on first use. The key takes effect
		/// at the next Connect, which adds it to the key storage.
		/// </summary>
		public void SetPrivateKey(SshKey a)
		{
			if (a == null)
			{
				if (PrivateKeyHolder != null)
				{
					object tempObject_0 = PrivateKeyHolder;
					ValueUtilities.DisposeAndNull( ref tempObject_0 ) ;
					PrivateKeyHolder = ( SshKey ) tempObject_0;
				}

			}
			else
			{
				if (PrivateKeyHolder == null)
				{
					PrivateKeyHolder = new SshKey();
				}

				PrivateKeyHolder.AssignKey(a.NativeKey);
			}

		}

		/// <summary>The key provided by the server.</summary>
		public SshKey GetServerKey()
		{
			SshKey Result;
			Result = ServerKeyHolder;
			return Result;
		}

		/// <summary>Proxy attributes.</summary>
		public ProxyOptions GetProxyConfig()
		{
			ProxyOptions Result;
			Result = ProxyConfiguration;
			return Result;
		}

		/// <summary>Socket-related attributes.</summary>
		public SocketSettingsStore GetSocketConfig()
		{
			SocketSettingsStore Result;
			Result = SocketConfiguration;
			return Result;
		}

		/// <summary>SSH algorithm attributes.</summary>
		public SshSettings GetAlgorithmConfig()
		{
			SshSettings Result;
			Result = AlgorithmConfiguration;
			return Result;
		}

		/// <summary>Information about the current session.</summary>
		public ConnectionInfoData GetSessionData()
		{
			ConnectionInfoData Result;
			Result = SessionData;
			return Result;
		}

		/// <summary>The lowest SFTP protocol version this client will accept.</summary>
		public int GetMinVersion()
		{
			int Result;
			Result = MinSftpVersion;
			return Result;
		}

		/// <summary>The lowest SFTP protocol version this client will accept.</summary>
		public void SetMinVersion(int a)
		{
			MinSftpVersion = a;
		}

		/// <summary>The highest SFTP protocol version this client will accept.</summary>
		public int GetMaxVersion()
		{
			int Result;
			Result = MaxSftpVersion;
			return Result;
		}

		/// <summary>The highest SFTP protocol version this client will accept.</summary>
		public void SetMaxVersion(int a)
		{
			MaxSftpVersion = a;
		}

		/// <summary>Whether the client should decrease the maximal read/write packet size if a corresponding SSH error is received.</summary>
		public bool GetAutoAdjustTransferBlock()
		{
			bool Result;
			Result = FClient.AutoAdjustTransferBlock;
			return Result;
		}

		/// <summary>Whether the client should decrease the maximal read/write packet size if a corresponding SSH error is received.</summary>
		public void SetAutoAdjustTransferBlock(bool a)
		{
			FClient.AutoAdjustTransferBlock = a;
		}

		/// <summary>Number of simultaneous requests issued during transfers.</summary>
		public int GetPipelineLength()
		{
			int Result;
			Result = FClient.PipelineLength;
			return Result;
		}

		/// <summary>Number of simultaneous requests issued during transfers.</summary>
		public void SetPipelineLength(int a)
		{
			FClient.PipelineLength = a;
		}

		/// <summary>Maximal packet size for uploading files.</summary>
		public int GetUploadBlockSize()
		{
			int Result;
			Result = FClient.UploadBlockSize;
			return Result;
		}

		/// <summary>Maximal packet size for uploading files.</summary>
		public void SetUploadBlockSize(int a)
		{
			FClient.UploadBlockSize = a;
		}

		/// <summary>Maximal packet size for downloading files.</summary>
		public int GetDownloadBlockSize()
		{
			int Result;
			Result = FClient.DownloadBlockSize;
			return Result;
		}

		/// <summary>Maximal packet size for downloading files.</summary>
		public void SetDownloadBlockSize(int a)
		{
			FClient.DownloadBlockSize = a;
		}

		/// <summary>Whether the session will be compressed.</summary>
		public bool GetForceCompression()
		{
			bool Result;
			Result = FClient.ForceCompression;
			return Result;
		}

		/// <summary>Whether the session will be compressed.</summary>
		public void SetForceCompression(bool a)
		{
			FClient.ForceCompression = a;
		}

		/// <summary>Whether the SFTPv3 client should use UTF8 for filenames and other attributes.</summary>
		public bool GetUseUtf8()
		{
			bool Result;
			Result = FClient.UseUTF8;
			return Result;
		}

		/// <summary>Whether the SFTPv3 client should use UTF8 for filenames and other attributes.</summary>
		public void SetUseUtf8(bool a)
		{
			FClient.UseUTF8 = a;
		}

		/// <summary>Allowed number of authentication attempts.</summary>
		public int GetAuthAttempts()
		{
			int Result;
			Result = FClient.AuthAttempts;
			return Result;
		}

		/// <summary>Allowed number of authentication attempts.</summary>
		public void SetAuthAttempts(int a)
		{
			FClient.AuthAttempts = a;
		}

		/// <summary>Currently used SFTP protocol version.</summary>
		public int GetSftpVersion()
		{
			int Result;
			short enumVar_0000;

			// FClient.Version holds one bit per version. Each single bit 1, 2, 4 up to 64 maps to
			// 0 through 6; for example 8 gives 3. Zero, a combination of bits, or any other value
			// also gives 0.
			enumVar_0000 = FClient.Version;
			switch ((int) (enumVar_0000))
			{
				case 1:
				{
					Result = 0;
					break;
				}

				case 2:
				{
					Result = 1;
					break;
				}

				case 4:
				{
					Result = 2;
					break;
				}

				case 8:
				{
					Result = 3;
					break;
				}

				case 16:
				{
					Result = 4;
					break;
				}

				case 32:
				{
					Result = 5;
					break;
				}

				case 64:
				{
					Result = 6;
					break;
				}

				default:
				{
					Result = 0;
					break;
				}

			}
			return Result;
		}

		/// <summary>Info about the last listing entry received via the ListEntry event.</summary>
		public FtpListEntryData GetLastListEntry()
		{
			FtpListEntryData Result;
			Result = CurrentListEntry;
			return Result;
		}

		/// <summary>Whether the client is connected.</summary>
		public bool IsConnected()
		{
			bool Result;
			Result = FClient.Active;
			return Result;
		}

		/// <summary>Full path to the known hosts file.</summary>
		public string GetTrustedKeysPath()
		{
			string Result;
			Result = TrustedKeysFile;
			return Result;
		}

		/// <summary>Full path to the known hosts file.</summary>
		public void SetTrustedKeysPath(string a)
		{
			TrustedKeysFile = a;
		}

		/// <summary>
		/// Returns FMode's ordinal for 0 to 6 and 0 for anything else; SetTransferMode accepts the
		/// same numbers.
		/// </summary>
		public int GetTransferMode()
		{
			int Result;
			switch ((int) (FMode))
			{
				case 0:
				{
					Result = 0;
					break;
				}

				case 1:
				{
					Result = 1;
					break;
				}

				case 2:
				{
					Result = 2;
					break;
				}

				case 3:
				{
					Result = 3;
					break;
				}

				case 4:
				{
					Result = 4;
					break;
				}

				case 5:
				{
					Result = 5;
					break;
				}

				case 6:
				{
					Result = 6;
					break;
				}

				default:
				{
					Result = 0;
					break;
				}

			}
			return Result;
		}

		/// <summary>The mode used for file transfers.</summary>
		public void SetTransferMode([LabelAttribute("FileTransferMode")] int FileTransferMode)
		{
			// A number outside 0 to 6 throws 1048577 and FMode keeps its previous value. Values 4
			// to 6 are the modes that stream and byte transfers refuse.
			switch (FileTransferMode)
			{
				case 0:
				{
					FMode = SBTypes.TSBFileTransferMode.ftmOverwrite;
					break;
				}

				case 1:
				{
					FMode = SBTypes.TSBFileTransferMode.ftmSkip;
					break;
				}

				case 2:
				{
					FMode = SBTypes.TSBFileTransferMode.ftmAppendToEnd;
					break;
				}

				case 3:
				{
					FMode = SBTypes.TSBFileTransferMode.ftmResume;
					break;
				}

				case 4:
				{
					FMode = SBTypes.TSBFileTransferMode.ftmOverwriteIfDiffSize;
					break;
				}

				case 5:
				{
					FMode = SBTypes.TSBFileTransferMode.ftmSaveWithNewName;
					break;
				}

				case 6:
				{
					FMode = SBTypes.TSBFileTransferMode.ftmRenameExistingTarget;
					break;
				}

				default:
				{
					ValueUtilities.ThrowWithCode( 1048577, "Unsupported transfer mode" ) ;
					break;
				}

			}

		}

		/// <summary>
		/// Returns FCopyMode's ordinal for 0 to 2 and 0 for anything else.
		/// </summary>
		public int GetCopyMode()
		{
			int Result;
			switch ((int) (FCopyMode))
			{
				case 0:
				{
					Result = 0;
					break;
				}

				case 1:
				{
					Result = 1;
					break;
				}

				case 2:
				{
					Result = 2;
					break;
				}

				default:
				{
					Result = 0;
					break;
				}

			}
			return Result;
		}

		/// <summary>The mode used for remote-to-remote file copying.</summary>
		public void SetCopyMode([LabelAttribute("FileCopyMode")] int FileCopyMode)
		{
			// A number outside 0 to 2 throws and FCopyMode keeps its value; the CopyMode config
			// key also goes through this check.
			switch (FileCopyMode)
			{
				case 0:
				{
					FCopyMode = SBTypes.TSBFileCopyMode.fcmCopy;
					break;
				}

				case 1:
				{
					FCopyMode = SBTypes.TSBFileCopyMode.fcmCopyAndDeleteImmediate;
					break;
				}

				case 2:
				{
					FCopyMode = SBTypes.TSBFileCopyMode.fcmCopyAndDeleteOnCompletion;
					break;
				}

				default:
				{
					ValueUtilities.ThrowWithCode( 1048577, "Unsupported copy mode" ) ;
					break;
				}

			}

		}

		/// <summary>
		/// Returns FCaseConversion's ordinal for 0 to 2 and 0 for anything else.
		/// </summary>
		public int GetCaseConversion()
		{
			int Result;
			switch ((int) (FCaseConversion))
			{
				case 0:
				{
					Result = 0;
					break;
				}

				case 1:
				{
					Result = 1;
					break;
				}

				case 2:
				{
					Result = 2;
					break;
				}

				default:
				{
					Result = 0;
					break;
				}

			}
			return Result;
		}

		/// <summary>The type of case conversion used for remote to local file transfer.</summary>
		public void SetCaseConversion([LabelAttribute("CaseConversionType")] int CaseConversionType)
		{
			// A number outside 0 to 2 throws code 1048580 and FCaseConversion keeps its value; the
			// CaseConversion config key also comes here.
			switch (CaseConversionType)
			{
				case 0:
				{
					FCaseConversion = SBTypes.TSBCaseConversion.sccNone;
					break;
				}

				case 1:
				{
					FCaseConversion = SBTypes.TSBCaseConversion.sccLower;
					break;
				}

				case 2:
				{
					FCaseConversion = SBTypes.TSBCaseConversion.sccUpper;
					break;
				}

				default:
				{
					ValueUtilities.ThrowWithCode( 1048580, "Unsupported case conversion" ) ;
					break;
				}

			}

		}

		/// <summary>
		/// Returns the counters object created in the constructor, which InitializeClient resets in
		/// place.
		/// </summary>
		public ExternalCryptoSettings GetTransferStatus()
		{
			ExternalCryptoSettings Result;
			Result = TransferCounters;
			return Result;
		}

		/// <summary>
		/// Matches a config name case-insensitively and formats the value with this component's
		/// converter; unknown names fall through to the base class. The query keys FileHash,
		/// AvailableSpace, StatVFS, HomeDir and TempFolder are matched by case-sensitive prefix and
		/// carry a remote path, so reading them contacts the server. SetConfig has no branch for
		/// these keys.
		/// </summary>
		protected internal override string GetConfig(string a)
		{
			SftpComponent d = this;
			SBStringList.TElStringList b;
			string Result = default(string);
			if (ValueUtilities.EqualsIgnoreCase( a, "ErrorOrigin" ))
			{
				Result = GetConverter().FormatLong(ErrorOriginCode);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "ErrorSeverity" ))
			{
				Result = GetConverter().FormatLong(ErrorSeverityCode);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "CopyMode" ))
			{
				Result = GetConverter().FormatLong(d.GetCopyMode());
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "CaseSensitive" ))
			{
				Result = GetConverter().FormatBool(CaseSensitive);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "CaseConversion" ))
			{
				Result = GetConverter().FormatLong(d.GetCaseConversion());
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "RedirectStdErr" ))
			{
				Result = GetConverter().FormatBool(RedirectStdErr);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "StdErrData" ))
			{
				Result = GetConverter().FormatBytes(StdErrData);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "NewLineConvention" ))
			{
				Result = GetConverter().FormatBytes(FClient.NewLineConvention);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "LocalNewLineConvention" ))
			{
				Result = GetConverter().FormatBytes(FClient.LocalNewLineConvention);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "ASCIIMode" ))
			{
				Result = GetConverter().FormatBool(FClient.ASCIIMode);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "SFTPBufferSize" ))
			{
				Result = GetConverter().FormatLong(FClient.SftpBufferSize);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "UseUTF8OnV3" ))
			{
				Result = GetConverter().FormatBool(FClient.UseUTF8OnV3);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "LocalCharset" ))
			{
				// LocalCharset is rejected through ThrowPropertyMissing for both reading and
				// writing.
				ValueUtilities.ThrowPropertyMissing();
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "RemoteCharset" ))
			{
				Result = GetConverter().FormatString(FClient.RemoteCharset);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "IncomingSpeedLimit" ))
			{
				Result = GetConverter().FormatLong(FClient.IncomingSpeedLimit);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "OutgoingSpeedLimit" ))
			{
				Result = GetConverter().FormatLong(FClient.OutgoingSpeedLimit);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "KeepAlivePeriod" ))
			{
				Result = GetConverter().FormatLong(FClient.KeepAlivePeriod);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "AdjustFileTimes" ))
			{
				Result = GetConverter().FormatBool(FClient.AdjustFileTimes);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "PreserveExistingFileTimes" ))
			{
				Result = GetConverter().FormatBool(FClient.PreserveExistingFileTimes);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "UseTruncateFlagOnUpload" ))
			{
				Result = GetConverter().FormatBool(FClient.UseTruncateFlagOnUpload);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "TreatZeroSizeAsUndefined" ))
			{
				Result = GetConverter().FormatBool(FClient.TreatZeroSizeAsUndefined);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "SFTPServerExecutableLocations" ))
			{
				Result = GetConverter().FormatString(FClient.SFTPServerExecutableLocations.Text);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "CommandTimeout" ))
			{
				Result = GetConverter().FormatLong(FClient.CommandTimeout);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "TempPath" ))
			{
				Result = GetConverter().FormatString(TempPath);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "DisablePacketFragmentation" ))
			{
				// These two keys read statics in SBSftp.__Global rather than this instance's
				// client.
				Result = GetConverter().FormatBool(SBSftp.__Global.G_DisablePacketFragmentation);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "DefOutboundBlockSize" ))
			{
				Result = GetConverter().FormatLong(SBSftp.__Global.G_DefOutboundBlockSize);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "EarlyIdString" ))
			{
				Result = GetConverter().FormatBool(FClient.EarlyIdString);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "SuppressAuxTransferOps" ))
			{
				Result = GetConverter().FormatBool(SuppressAuxTransferOps);
			}
			else if (SBStrUtils.__Global.StringStartsWith(a, "FileHash"))
			{
				// The whole key is handed to the helper, which takes the path out of it with
				// ExtractParenthesizedText.
				Result = GetConverter().FormatString(d.GetRemoteFileHash(a));
			}
			else if (SBStrUtils.__Global.StringStartsWith(a, "AvailableSpace"))
			{
				Result = GetConverter().FormatString(d.GetSpaceAvailable(a));
			}
			else if (SBStrUtils.__Global.StringStartsWith(a, "StatVFS"))
			{
				Result = GetConverter().FormatString(d.GetStatVfs(a));
			}
			else if (SBStrUtils.__Global.StringStartsWith(a, "HomeDir"))
			{
				Result = GetConverter().FormatString(d.GetHomeDirectory(a));
			}
			else if (SBStrUtils.__Global.StringStartsWith(a, "TempFolder"))
			{
				Result = GetConverter().FormatString(d.GetTempFolder(a));
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "HashAlgorithm" ))
			{
				Result = GetConverter().FormatString(HashAlgorithmName);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "DefaultTransferBlock" ))
			{
				Result = GetConverter().FormatLong(FClient.DefaultTransferBlock);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "KexAlgorithms" ))
			{
				// Each algorithm key asks SshSettings for one category's client-side algorithm
				// list, with the category chosen by the number passed.
				Result = GetConverter().FormatString(AlgorithmConfiguration.GetClientAlgorithmString(true, 0));
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "PublicKeyAlgorithms" ))
			{
				Result = GetConverter().FormatString(AlgorithmConfiguration.GetClientAlgorithmString(true, 1));
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "EncryptionAlgorithms" ))
			{
				Result = GetConverter().FormatString(AlgorithmConfiguration.GetClientAlgorithmString(true, 2));
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "MacAlgorithms" ))
			{
				Result = GetConverter().FormatString(AlgorithmConfiguration.GetClientAlgorithmString(true, 4));
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "CompressionAlgorithms" ))
			{
				Result = GetConverter().FormatString(AlgorithmConfiguration.GetClientAlgorithmString(true, 6));
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "AllAlgorithms" ))
			{
				// Fills a temporary string list with every category, returns its text, and
				// disposes the list in the finally.
				b = new TElStringList();
				try
				{
					AlgorithmConfiguration.GetAlgorithmStrings(true, b);
					Result = GetConverter().FormatString(b.Text);
				}
				finally
				{
					object tempObject_0 = b;
					ValueUtilities.DisposeAndNull( ref tempObject_0 ) ;
					b = ( TElStringList ) tempObject_0;
				}

			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "UseStrictKeyExchange" ))
			{
				Result = GetConverter().FormatLong(KeyAlgorithmMapper.ConvertStrictKexMode(FClient.StrictKexMode));
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "TryPasswordAuth" ))
			{
				Result = GetConverter().FormatBool(TryPasswordAuth);
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "SocketSendBufferSize" ))
			{
				// Both socket buffer sizes always read as '-1', and SetConfig ignores writes to
				// them.
				Result = "-1";
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "SocketRecvBufferSize" ))
			{
				Result = "-1";
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "CloseQuietly" ))
			{
				Result = GetConverter().FormatBool(CloseQuietly);
			}
			else
			{
				Result = base.GetConfig(a);
			}

			return Result;
		}

		/// <summary>
		/// Mirror of GetConfig: values are parsed with the converter and stored on this object, on
		/// FClient, or on SBSftp.__Global; unlisted names go to the base class. CopyMode and
		/// CaseConversion go through their setters, so out-of-range numbers throw.
		/// </summary>
		protected internal override void SetConfig(string a, string b)
		{
			SftpComponent c = this;
			if (ValueUtilities.EqualsIgnoreCase( a, "ErrorOrigin" ))
			{
				ErrorOriginCode = GetConverter().ParseIntValue( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "ErrorSeverity" ))
			{
				ErrorSeverityCode = GetConverter().ParseIntValue( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "CopyMode" ))
			{
				c.SetCopyMode(GetConverter().ParseIntValue( b ));
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "CaseSensitive" ))
			{
				CaseSensitive = GetConverter().ParseBoolValue( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "CaseConversion" ))
			{
				c.SetCaseConversion(GetConverter().ParseIntValue( b ));
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "RedirectStdErr" ))
			{
				RedirectStdErr = GetConverter().ParseBoolValue( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "StdErrData" ))
			{
				StdErrData = GetConverter().ParseBytesValue( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "NewLineConvention" ))
			{
				FClient.NewLineConvention = GetConverter().ParseBytesValue( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "LocalNewLineConvention" ))
			{
				FClient.LocalNewLineConvention = GetConverter().ParseBytesValue( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "ASCIIMode" ))
			{
				FClient.ASCIIMode = GetConverter().ParseBoolValue( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "SFTPBufferSize" ))
			{
				FClient.SftpBufferSize = GetConverter().ParseIntValue( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "UseUTF8OnV3" ))
			{
				FClient.UseUTF8OnV3 = GetConverter().ParseBoolValue( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "LocalCharset" ))
			{
				ValueUtilities.ThrowPropertyMissing();
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "RemoteCharset" ))
			{
				FClient.RemoteCharset = GetConverter().FormatRaw( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "IncomingSpeedLimit" ))
			{
				// Connect overwrites both speed limits with the values in SocketSettings, so
				// values set here last only until the next connect.
				FClient.IncomingSpeedLimit = GetConverter().ParseIntValue( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "OutgoingSpeedLimit" ))
			{
				FClient.OutgoingSpeedLimit = GetConverter().ParseIntValue( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "KeepAlivePeriod" ))
			{
				FClient.KeepAlivePeriod = GetConverter().ParseIntValue( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "AdjustFileTimes" ))
			{
				FClient.AdjustFileTimes = GetConverter().ParseBoolValue( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "PreserveExistingFileTimes" ))
			{
				FClient.PreserveExistingFileTimes = GetConverter().ParseBoolValue( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "UseTruncateFlagOnUpload" ))
			{
				FClient.UseTruncateFlagOnUpload = GetConverter().ParseBoolValue( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "TreatZeroSizeAsUndefined" ))
			{
				FClient.TreatZeroSizeAsUndefined = GetConverter().ParseBoolValue( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "SFTPServerExecutableLocations" ))
			{
				FClient.SFTPServerExecutableLocations.Text = GetConverter().FormatRaw( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "CommandTimeout" ))
			{
				FClient.CommandTimeout = GetConverter().ParseIntValue( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "TempPath" ))
			{
				TempPath = GetConverter().FormatRaw( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "DisablePacketFragmentation" ))
			{
				// Writes a process-wide static, so it affects every client in the process, not
				// only this instance. DefOutboundBlockSize below does the same.
				SBSftp.__Global.G_DisablePacketFragmentation = GetConverter().ParseBoolValue( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "DefOutboundBlockSize" ))
			{
				SBSftp.__Global.G_DefOutboundBlockSize = GetConverter().ParseIntValue( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "EarlyIdString" ))
			{
				FClient.EarlyIdString = GetConverter().ParseBoolValue( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "SuppressAuxTransferOps" ))
			{
				SuppressAuxTransferOps = GetConverter().ParseBoolValue( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "HashAlgorithm" ))
			{
				HashAlgorithmName = GetConverter().FormatRaw( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "DefaultTransferBlock" ))
			{
				FClient.DefaultTransferBlock = GetConverter().ParseIntValue( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "UseStrictKeyExchange" ))
			{
				// The number is converted to the client's strict key exchange mode by
				// KeyAlgorithmMapper; GetConfig converts it back with the same helper.
				FClient.StrictKexMode = KeyAlgorithmMapper.ConvertStrictKexMode(GetConverter().ParseIntValue( b ));
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "TryPasswordAuth" ))
			{
				TryPasswordAuth = GetConverter().ParseBoolValue( b );
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "SocketSendBufferSize" ))
			{
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "SocketRecvBufferSize" ))
			{
			}
			else if (ValueUtilities.EqualsIgnoreCase( a, "CloseQuietly" ))
			{
				CloseQuietly = GetConverter().ParseBoolValue( b );
			}
			else
			{
				base.SetConfig(a, b);
			}

		}

		/// <summary>
		/// Resets the base state first, then InitializeClient replaces FClient with a new,
		/// unconnected client carrying default settings.
		/// </summary>
		protected internal override void ClearState()
		{
			SftpComponent a = this;
			base.ClearState();
			a.InitializeClient();
		}

		/// <summary>
		/// Handles the RenegotiateCiphers action, which only works while the session is active and
		/// raises an error otherwise. It returns '' for that action and the base result for every
		/// other name.
		/// </summary>
		protected internal override string ResetCache(string a, StringNameValuePairCollection b)
		{
			string Result = "";
			if (ValueUtilities.EqualsIgnoreCase(a, "RenegotiateCiphers"))
			{
				if (FClient.Active)
				{
					FClient.RenegotiateCiphers();
				}
				else
				{
					ValueUtilities.ThrowError("Cannot renegotiate: the session is not active");
				}

			}
			else
			{
				Result = base.ResetCache(a, b);
			}

			return Result;
		}

		/// <summary>
		/// The first argument becomes the event sink when it implements IFileTransferEvents. Every
		/// helper object is created before InitializeClient, which resets them and clears
		/// FKeyStorage; FClient starts null so there is no old client to dispose.
		/// </summary>
		public SftpComponent(object a, object b) : base(a, b)
		{
			SftpComponent c = this;
			if (a is IFileTransferEvents)
			{
				EventSink = (IFileTransferEvents) a;
			}

			FKeyStorage = new SBSSHKeyStorage.TElSSHMemoryKeyStorage((SBBaseClasses.Component) null);
			FClient = null;
			ProxyConfiguration = new ProxyOptions();
			SocketConfiguration = new SocketSettingsStore();
			AlgorithmConfiguration = new SshSettings();
			SessionData = new ConnectionInfoData();
			// SessionData gets byte totals and the close reason from this component through
			// GetTransferTotals.
			SessionData.InfoUpdated += new ConnectionStatsEvent(GetTransferTotals);
			TransferCounters = new ExternalCryptoSettings();
			PrivateKeyHolder = null;
			ServerKeyHolder = null;
			c.InitializeClient();
		}

		/// <summary>
		/// Releases the client before the key storage it refers to, then the settings objects, the
		/// keys and the counters, and finally the base class.
		/// </summary>
		public override void DisposeManaged()
		{
			object tempObject_0;
			tempObject_0 = FClient;
			ValueUtilities.DisposeAndNull( ref tempObject_0 ) ;
			FClient = ( TElSimpleSFTPClient ) tempObject_0;
			tempObject_0 = FKeyStorage;
			ValueUtilities.DisposeAndNull( ref tempObject_0 ) ;
			FKeyStorage = ( TElSSHMemoryKeyStorage ) tempObject_0;
			tempObject_0 = ProxyConfiguration;
			ValueUtilities.DisposeAndNull( ref tempObject_0 ) ;
			ProxyConfiguration = ( ProxyOptions ) tempObject_0;
			tempObject_0 = SocketConfiguration;
			ValueUtilities.DisposeAndNull( ref tempObject_0 ) ;
			SocketConfiguration = ( SocketSettingsStore ) tempObject_0;
			tempObject_0 = AlgorithmConfiguration;
			ValueUtilities.DisposeAndNull( ref tempObject_0 ) ;
			AlgorithmConfiguration = ( SshSettings ) tempObject_0;
			tempObject_0 = SessionData;
			ValueUtilities.DisposeAndNull( ref tempObject_0 ) ;
			SessionData = ( ConnectionInfoData ) tempObject_0;
			if (ServerKeyHolder != null)
			{
				tempObject_0 = ServerKeyHolder;
				ValueUtilities.DisposeAndNull( ref tempObject_0 ) ;
				ServerKeyHolder = ( SshKey ) tempObject_0;
			}

			if (PrivateKeyHolder != null)
			{
				tempObject_0 = PrivateKeyHolder;
				ValueUtilities.DisposeAndNull( ref tempObject_0 ) ;
				PrivateKeyHolder = ( SshKey ) tempObject_0;
			}

			tempObject_0 = TransferCounters;
			ValueUtilities.DisposeAndNull( ref tempObject_0 ) ;
			TransferCounters = ( ExternalCryptoSettings ) tempObject_0;
			base.DisposeManaged();
		}

		public static void RegisterComponent()
		{
			// Registration goes through the single factory instance, Instance41.
			RegisterDescriptor(SftpComponent.SftpComponentFactory.Instance41);
		}

		public static void UnregisterComponent()
		{
			UnregisterDescriptor(SftpComponent.SftpComponentFactory.Instance41);
		}

		public override ComponentBase.ValueConverter GetConverter()
		{
			return SftpComponent.SftpComponentFactory.Instance41;
		}

		public static void RegisterDescriptor(ComponentBase.ValueConverter a)
		{
			ProviderSettings.ProviderFactory.Instance.Open2();
		}

		public static void UnregisterDescriptor(ComponentBase.ValueConverter a)
		{
			ProviderSettings.ProviderFactory.Instance.Close2();
		}

		/// <summary>
		/// Factory with a single instance created by the static constructor. GetConverter returns
		/// that same instance, and CreateComponent builds components with the two arguments the
		/// component constructor takes.
		/// </summary>
		public class SftpComponentFactory : ProviderSettings.ProviderFactory
		{
		public static readonly SftpComponent.SftpComponentFactory Instance41;

		protected internal SftpComponentFactory()
		{
		}

		static SftpComponentFactory()
		{
			Instance41 = new SftpComponent.SftpComponentFactory();
		}

		public override Type GetComponentType()
		{
			return typeof(SftpComponent);
		}

		public override object CreateComponent(object a, object b)
		{
			return new SftpComponent(a, b);
		}

		public override void Open2()
		{
			SftpComponent.RegisterDescriptor(this);
		}

		public override void Close2()
		{
			SftpComponent.UnregisterDescriptor(this);
		}

	}

	/// <summary>Connects to an SFTP server.</summary>
	[MethodInfoAttribute("Connect")]
	public void Connect(string a, int b)
	{
		// Validates, then copies every stored setting onto FClient, so settings changed since the
		// last connect apply now. The address must be non-empty and the client must not already be
		// active; port 0 means 22.
		SftpComponent h = this;
		if (ValueUtilities.IsNullOrEmptyString( a ))
		{
			ValueUtilities.ThrowWithCode( 1048577, "No address specified" ) ;
		}

		if (FClient.Active)
		{
			ValueUtilities.ThrowWithCode( 1048579, "The component is already connected" ) ;
		}

		// The previous server's key is dropped so that ServerKey reflects only this connection.
		if (ServerKeyHolder != null)
		{
			object tempObject_0 = ServerKeyHolder;
			ValueUtilities.DisposeAndNull( ref tempObject_0 ) ;
			ServerKeyHolder = ( SshKey ) tempObject_0;
		}

		// The key storage is rebuilt on each connect: it is cleared here and then given the
		// private key if one is held.
		FKeyStorage.Clear();
		AlgorithmConfiguration.Apply(FClient.InternalClient);
		FClient.Address = a;
		if (b == 0)
		{
			FClient.Port = 22;
		}
		else
		{
			FClient.Port = b;
		}

		if (PrivateKeyHolder != null)
		{
			FKeyStorage.Add(PrivateKeyHolder.NativeKey);
			// Flag 2 is added when a key is held and cleared otherwise. 65533 has every one of the
			// low 16 bits set except 2, so the and removes only that flag.
			FClient.AuthenticationTypes = FClient.AuthenticationTypes | 2 ;
		}
		else
		{
			FClient.AuthenticationTypes = FClient.AuthenticationTypes & 65533 ;
		}

		// TryPasswordAuth adds or removes flags 4 and 16 together; 65531 and 65519 clear bits 4
		// and 16 the same way 65533 clears 2.
		if (TryPasswordAuth)
		{
			FClient.AuthenticationTypes = FClient.AuthenticationTypes | 4  | 16 ;
		}
		else
		{
			FClient.AuthenticationTypes = FClient.AuthenticationTypes & 65531  & 65519 ;
		}

		// If these steps leave no flag at all, 20 (that is 4 plus 16) is used, so a connect with
		// no key and TryPasswordAuth false still tries those two.
		if (FClient.AuthenticationTypes == 0)
		{
			FClient.AuthenticationTypes = 20;
		}

		// Proxy type 4 is refused. Types 1 and 2 use SOCKS, with SocksVersion 1 for type 2 and 0
		// for type 1. Type 3 uses web tunnelling, and any other type clears both the SOCKS and the
		// tunnel settings. SOCKS authentication is 1 only when a proxy username is set.
		switch (ProxyConfiguration.ProxyType)
		{
			case 4:
			{
				ValueUtilities.ThrowWithCode( 1048578, "Cannot use the HTTP proxy server" ) ;
				break;
			}

			case 1:
			case 2:
			{
				FClient.UseSocks = true;
				FClient.SocksUserCode = ProxyConfiguration.Username;
				FClient.SocksPassword = ProxyConfiguration.Password;
				FClient.SocksServer = ProxyConfiguration.Address;
				FClient.SocksPort = ProxyConfiguration.Port;
				if (! ValueUtilities.IsNullOrEmptyString( ProxyConfiguration.Username ))
				{
					FClient.SocksAuthentication = 1;
				}
				else
				{
					FClient.SocksAuthentication = 0;
				}

				FClient.SocksUseIPv6 = ProxyConfiguration.UseIPv6;
				if (ProxyConfiguration.ProxyType == 2)
				{
					FClient.SocksVersion = 1;
				}
				else
				{
					FClient.SocksVersion = 0;
				}

				break;
			}

			case 3:
			{
				FClient.UseWebTunneling = true;
				FClient.WebTunnelUserId = ProxyConfiguration.Username;
				FClient.WebTunnelPassword = ProxyConfiguration.Password;
				FClient.WebTunnelAddress = ProxyConfiguration.Address;
				FClient.WebTunnelPort = ProxyConfiguration.Port;
				FClient.WebTunnelRequestHeaders.Text = ProxyConfiguration.RequestHeaders;
				FClient.WebTunnelAuthentication = ProxyConfiguration.AuthenticationMode;
				break;
			}

			default:
			{
				FClient.UseSocks = false;
				FClient.SocksUserCode = "";
				FClient.SocksPassword = "";
				FClient.SocksServer = "";
				FClient.SocksPort = 0;
				FClient.SocksAuthentication = 0;
				FClient.SocksUseIPv6 = false;
				FClient.UseWebTunneling = false;
				FClient.WebTunnelUserId = "";
				FClient.WebTunnelPassword = "";
				FClient.WebTunnelAddress = "";
				FClient.WebTunnelPort = 0;
				FClient.WebTunnelRequestHeaders.Text = "";
				FClient.WebTunnelResponseHeaders.Text = "";
				FClient.WebTunnelAuthentication = 0;
				break;
			}

		}

		// The socket settings replace any speed limits set earlier through SetConfig.
		FClient.LocalAddress = SocketConfiguration.LocalAddress;
		FClient.LocalPort = SocketConfiguration.LocalPort;
		FClient.SocketTimeout = SocketConfiguration.Timeout;
		FClient.IncomingSpeedLimit = SocketConfiguration.IncomingSpeedLimit;
		FClient.OutgoingSpeedLimit = SocketConfiguration.OutgoingSpeedLimit;
		FClient.UseIPv6 = SocketConfiguration.UseIPv6;
		// The version range becomes a bit mask; GetSftpVersion later reads the negotiated version
		// back as a single bit.
		FClient.Versions = AuthenticationHelper.BuildBitMask(MinSftpVersion, MaxSftpVersion);

		try
		{
			// The intercept sees the fully configured client before Open.
			h.RaiseIntercept(0, "SFTPClient.BeforeOpenConnection.SFTPClient", FClient);
			FClient.Open();
			try
			{
				// The starting directory is the server's absolute form of '.'. If the server
				// cannot resolve it, '.' is kept so that relative paths can still be formed.
				CurrentDirectory = FClient.RequestAbsolutePath(new string('.', 1));
			}
			catch (Exception)
			{
				CurrentDirectory = new string('.', 1);
			}

		}
		catch (Exception exception2)
		{
			// Any failure from the intercept or from Open is rethrown through ThrowWithMessage
			// with 'Connection failed'.
			StreamUtils.ThrowWithMessage(exception2, "Connection failed");
		}
		finally
		{
			// Runs on success and on failure, so the tunnel's response headers and body are stored
			// in the proxy settings even when the connection is refused.
			if (ProxyConfiguration.ProxyType == 3)
			{
				ProxyConfiguration.ResponseHeaders = FClient.WebTunnelResponseHeaders.Text;
				ProxyConfiguration.ResponseBody = FClient.WebTunnelResponseBody;
			}

		}

	}

	/// <summary>Disconnects from the SFTP server.</summary>
	[MethodInfoAttribute("Disconnect")]
	public void Disconnect()
	{
		// An active session is closed with CloseQuietly. Otherwise any internal socket the client
		// still holds is closed and errors are ignored, so calling this on a closed component does
		// not throw.
		if (FClient.Active)
		{
			try
			{
				FClient.Close(CloseQuietly);
			}
			catch (Exception exception_0)
			{
				StreamUtils.ThrowWithMessage(exception_0, "Disconnect failed");
			}

		}
		else
		{
			try
			{
				if (((TElSSHBaseClient) FClient).InternalSocket != null)
				{
					((TElSSHBaseClient) FClient).InternalSocket.Close(true);
				}

			}
			catch (Exception)
			{
			}

		}

	}

	/// <summary>Uploads a file to the SFTP server.</summary>
	[MethodInfoAttribute("UploadFile")]
	public void UploadFile(string a, string b)
	{
		// Checks both names, requires a connection, raises the intercept, then uploads to the
		// resolved remote path. With SuppressAuxTransferOps the three-argument overload is called
		// with true and FMode is left out; otherwise FMode goes with -1L. Every failure is
		// rewrapped as 'Failed to upload the file'.
		SftpComponent e = this;
		if (ValueUtilities.IsNullOrEmptyString( a ))
		{
			ValueUtilities.ThrowWithCode( 1048577, "Local filename is empty" ) ;
		}

		if (ValueUtilities.IsNullOrEmptyString( b ))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The remote filename is empty" ) ;
		}

		e.EnsureConnected();
		try
		{
			e.RaiseIntercept(0, "SFTPClient.BeforeUploadFile.SFTPClient", FClient);
			if (SuppressAuxTransferOps)
			{
				FClient.UploadFile(a, e.ResolveRemotePath(b), true);
			}
			else
			{
				FClient.UploadFile(a, e.ResolveRemotePath(b), FMode, -1L);
			}

		}
		catch (Exception exception_0)
		{
			StreamUtils.ThrowWithMessage(exception_0, "Failed to upload the file");
		}

	}

	/// <summary>Uploads the contents of a stream to an SFTP server.</summary>
	[MethodInfoAttribute("UploadStream")]
	public void UploadStream(System.IO.Stream a, string b)
	{
		// Same flow as UploadFile, except that the stream must be non-null and three conflict
		// modes are refused before the connection is checked. This method does not dispose the
		// caller's stream.
		SftpComponent g = this;
		if (a == null)
		{
			ValueUtilities.ThrowWithCode( 1048577, "No local stream has been provided" ) ;
		}

		if (ValueUtilities.IsNullOrEmptyString( b ))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The remote filename is empty" ) ;
		}

		// The negated conjunction is true exactly when FMode is OverwriteIfDiffSize,
		// SaveWithNewName or RenameExistingTarget. The check runs even when SuppressAuxTransferOps
		// would leave FMode out.
		if (! (FMode != SBTypes.TSBFileTransferMode.ftmOverwriteIfDiffSize && FMode != SBTypes.TSBFileTransferMode.ftmSaveWithNewName && FMode != SBTypes.TSBFileTransferMode.ftmRenameExistingTarget))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The selected conflict resolution mode is not supported by this operation" ) ;
		}

		g.EnsureConnected();
		try
		{
			g.RaiseIntercept(0, "SFTPClient.BeforeUploadFile.SFTPClient", FClient);
			if (SuppressAuxTransferOps)
			{
				FClient.UploadStream(a, g.ResolveRemotePath(b), true);
			}
			else
			{
				FClient.UploadStream(a, g.ResolveRemotePath(b), FMode, -1L);
			}

		}
		catch (Exception exception_0)
		{
			StreamUtils.ThrowWithMessage(exception_0, "Failed to upload the file");
		}
		finally
		{
		}

	}

	/// <summary>Uploads the contents of a byte array to an SFTP server.</summary>
	[MethodInfoAttribute("UploadBytes")]
	public void UploadBytes(byte[] a, string b)
	{
		// Wraps the array in a stream from CreateMemoryStream and disposes that stream in the
		// finally, whether the upload succeeds or not.
		SftpComponent i = this;
		if (ValueUtilities.IsNullOrEmptyString( b ))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The remote filename is empty" ) ;
		}

		if (! (FMode != SBTypes.TSBFileTransferMode.ftmOverwriteIfDiffSize && FMode != SBTypes.TSBFileTransferMode.ftmSaveWithNewName && FMode != SBTypes.TSBFileTransferMode.ftmRenameExistingTarget))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The selected conflict resolution mode is not supported by this operation" ) ;
		}

		i.EnsureConnected();
		System.IO.Stream c =  StreamUtils.CreateMemoryStream(a);
		try
		{
			i.RaiseIntercept(0, "SFTPClient.BeforeUploadFile.SFTPClient", FClient);
			if (SuppressAuxTransferOps)
			{
				FClient.UploadStream(c, i.ResolveRemotePath(b), true);
			}
			else
			{
				FClient.UploadStream(c, i.ResolveRemotePath(b), FMode, -1L);
			}

		}
		catch (Exception exception_0)
		{
			StreamUtils.ThrowWithMessage(exception_0, "Failed to upload the file");
		}
		finally
		{
			object tempObject_0 = c;
			ValueUtilities.DisposeAndNull( ref tempObject_0 ) ;
			c = ( Stream ) tempObject_0;
		}

	}

	/// <summary>Uploads several files from the local machine to an SFTP server.</summary>
	[MethodInfoAttribute("UploadFiles")]
	public void UploadFiles(string a, string b, bool c, int d)
	{
		// a is a local path or mask and b the remote directory. Both must be non-empty, the
		// connection is checked, and the error-handling mode d is converted and set on the client
		// before the intercept.
		SftpComponent g = this;
		if (ValueUtilities.IsNullOrEmptyString( a ))
		{
			ValueUtilities.ThrowWithCode( 1048577, "Local path is empty" ) ;
		}

		if (ValueUtilities.IsNullOrEmptyString( b ))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The remote directory is empty" ) ;
		}

		g.EnsureConnected();
		// Local masks split at the local path separator; an existing file path is split into its folder and its own
		// name.
		g.SplitFileMask(a, File.Exists(a), Path.DirectorySeparatorChar);
		FClient.OperationErrorHandling =  StreamUtils.ConvertOperationErrorHandling(d);
		try
		{
			g.RaiseIntercept(0, "SFTPClient.BeforeUploadFiles.SFTPClient", FClient);
			// Sends the split directory and pattern together with the transfer mode, copy mode,
			// case settings and c.
			FClient.UploadFiles(FileMaskDirectory, FileMaskPattern, g.ResolveRemotePath(b), FMode, FCopyMode, CaseSensitive, FCaseConversion, c);
		}
		catch (Exception exception_0)
		{
			StreamUtils.ThrowWithMessage(exception_0, "Failed to upload the files");
		}

	}

	/// <summary>Downloads a file from an SFTP server.</summary>
	[MethodInfoAttribute("DownloadFile")]
	public void DownloadFile(string a, string b)
	{
		// Mirror of UploadFile: the remote name is resolved, the local name is used as given, and
		// the same SuppressAuxTransferOps choice applies.
		SftpComponent e = this;
		if (ValueUtilities.IsNullOrEmptyString( a ))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The remote filename is empty" ) ;
		}

		if (ValueUtilities.IsNullOrEmptyString( b ))
		{
			ValueUtilities.ThrowWithCode( 1048577, "Local filename is empty" ) ;
		}

		e.EnsureConnected();
		try
		{
			e.RaiseIntercept(0, "SFTPClient.BeforeDownloadFile.SFTPClient", FClient);
			if (SuppressAuxTransferOps)
			{
				FClient.DownloadFile(e.ResolveRemotePath(a), b, true);
			}
			else
			{
				FClient.DownloadFile(e.ResolveRemotePath(a), b, FMode, -1L);
			}

		}
		catch (Exception exception_0)
		{
			StreamUtils.ThrowWithMessage(exception_0, "Failed to download the file");
		}

	}

	/// <summary>Downloads a file from an SFTP server into a stream.</summary>
	[MethodInfoAttribute("DownloadStream")]
	public void DownloadStream(string a, System.IO.Stream b)
	{
		// Same refusal of three conflict modes as the upload variants; the caller's stream is
		// written to and left open.
		SftpComponent g = this;
		if (b == null)
		{
			ValueUtilities.ThrowWithCode( 1048577, "No local stream has been provided" ) ;
		}

		if (ValueUtilities.IsNullOrEmptyString( a ))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The remote filename is empty" ) ;
		}

		if (! (FMode != SBTypes.TSBFileTransferMode.ftmOverwriteIfDiffSize && FMode != SBTypes.TSBFileTransferMode.ftmSaveWithNewName && FMode != SBTypes.TSBFileTransferMode.ftmRenameExistingTarget))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The selected conflict resolution mode is not supported by this operation" ) ;
		}

		g.EnsureConnected();
		try
		{
			g.RaiseIntercept(0, "SFTPClient.BeforeDownloadStream.SFTPClient", FClient);
			if (SuppressAuxTransferOps)
			{
				FClient.DownloadStream(g.ResolveRemotePath(a), b, true);
			}
			else
			{
				FClient.DownloadStream(g.ResolveRemotePath(a), b, FMode, -1L);
			}

		}
		catch (Exception exception_0)
		{
			StreamUtils.ThrowWithMessage(exception_0, "Failed to download the file");
		}
		finally
		{
		}

	}

	/// <summary>Downloads an array of bytes from an SFTP server.</summary>
	[MethodInfoAttribute("DownloadBytes")]
	public byte[] DownloadBytes(string a)
	{
		// Downloads into a private MemoryStream, reads all of it with ReadAllBytes, and disposes
		// the stream in the finally. Result is preset to null so that it is definitely assigned on
		// the failure path.
		byte[] Result;
		System.IO.Stream b;
		SftpComponent i = this;
		if (ValueUtilities.IsNullOrEmptyString( a ))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The remote filename is empty" ) ;
		}

		if (! (FMode != SBTypes.TSBFileTransferMode.ftmOverwriteIfDiffSize && FMode != SBTypes.TSBFileTransferMode.ftmSaveWithNewName && FMode != SBTypes.TSBFileTransferMode.ftmRenameExistingTarget))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The selected conflict resolution mode is not supported by this operation" ) ;
		}

		i.EnsureConnected();
		b = new MemoryStream();
		Result = null;
		try
		{
			i.RaiseIntercept(0, "SFTPClient.BeforeDownloadStream.SFTPClient", FClient);
			if (SuppressAuxTransferOps)
			{
				FClient.DownloadStream(i.ResolveRemotePath(a), b, true);
			}
			else
			{
				FClient.DownloadStream(i.ResolveRemotePath(a), b, FMode, -1L);
			}

			Result = StreamUtils.ReadAllBytes( b );
		}
		catch (Exception exception_0)
		{
			StreamUtils.ThrowWithMessage(exception_0, "Failed to download the file");
		}
		finally
		{
			object tempObject_0 = b;
			ValueUtilities.DisposeAndNull( ref tempObject_0 ) ;
			b = ( Stream ) tempObject_0;
		}

		return Result;

	}

	/// <summary>Downloads several files from an SFTP server.</summary>
	[MethodInfoAttribute("DownloadFiles")]
	public void DownloadFiles(string a, string b, bool c, int d)
	{
		SftpComponent g = this;
		if (ValueUtilities.IsNullOrEmptyString( b ))
		{
			ValueUtilities.ThrowWithCode( 1048577, "Local directory name is empty" ) ;
		}

		if (ValueUtilities.IsNullOrEmptyString( a ))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The remote path is empty" ) ;
		}

		g.EnsureConnected();
		FClient.OperationErrorHandling =  StreamUtils.ConvertOperationErrorHandling(d);
		// This line is outside the try, so attribute errors other than the two codes
		// IsRemoteDirectory handles reach the caller without the 'Failed to download the files'
		// wrapping.
		g.SplitFileMask(g.ResolveRemotePath(a), g.IsRemoteDirectory( g.ResolveRemotePath( a ) ), '/');
		try
		{
			g.RaiseIntercept(0, "SFTPClient.BeforeDownloadFiles.SFTPClient", FClient);
			FClient.DownloadFiles(FileMaskDirectory, FileMaskPattern, b, FMode, FCopyMode, CaseSensitive, FCaseConversion, c);
		}
		catch (Exception exception_0)
		{
			StreamUtils.ThrowWithMessage(exception_0, "Failed to download the files");
		}

	}

	/// <summary>Changes current path on the SFTP server.</summary>
	[MethodInfoAttribute("ChangeDir")]
	public void ChangeDir(string a)
	{
		// The directory must open before CurrentDirectory changes, and a failure to close the
		// handle is ignored. If the open or the path request fails, CurrentDirectory keeps its old
		// value and the error is rewrapped as 'Operation failed'.
		byte[] tempArray_0;
		SftpComponent f = this;
		f.EnsureConnected();
		try
		{
			f.RaiseIntercept(0, "SFTPClient.BeforeChangeDir.SFTPClient", FClient);
			tempArray_0 = FClient.OpenDirectory(f.ResolveRemotePath(a));
			try
			{
				FClient.CloseHandle(tempArray_0);
			}
			catch (Exception)
			{
			}

			// Stores the path the server returns rather than the joined string, so later relative
			// paths resolve against that.
			CurrentDirectory = FClient.RequestAbsolutePath(f.ResolveRemotePath(a));
		}
		catch (Exception exception_1)
		{
			StreamUtils.ThrowWithMessage(exception_1, "Operation failed");
		}

	}

	/// <summary>Removes a file on an SFTP server.</summary>
	[MethodInfoAttribute("DeleteFile")]
	public void DeleteFile(string a)
	{
		// Removes one file at the resolved path; every failure is rewrapped as 'Operation failed'.
		SftpComponent d = this;
		if (ValueUtilities.IsNullOrEmptyString( a ))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The remote filename is empty" ) ;
		}

		d.EnsureConnected();
		try
		{
			d.RaiseIntercept(0, "SFTPClient.BeforeDeleteFile.SFTPClient", FClient);
			FClient.RemoveFile(d.ResolveRemotePath(a));
		}
		catch (Exception exception_0)
		{
			StreamUtils.ThrowWithMessage(exception_0, "Operation failed");
		}

	}

	/// <summary>Removes several files named according to a mask from an SFTP server.</summary>
	[MethodInfoAttribute("DeleteFiles")]
	public void DeleteFiles(string a, string b, bool c, bool d, int e)
	{
		// a is resolved, and b, c and d pass to RemoveFiles unchanged. The error-handling mode e
		// is set inside the try, so a failure converting it is also rewrapped.
		SftpComponent h = this;
		if (ValueUtilities.IsNullOrEmptyString( a ))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The remote path is empty" ) ;
		}

		h.EnsureConnected();
		try
		{
			FClient.OperationErrorHandling =  StreamUtils.ConvertOperationErrorHandling(e);
			h.RaiseIntercept(0, "SFTPClient.BeforeDeleteFiles.SFTPClient", FClient);
			FClient.RemoveFiles(h.ResolveRemotePath(a), b, c, d);
		}
		catch (Exception exception_0)
		{
			StreamUtils.ThrowWithMessage(exception_0, "Operation failed");
		}

	}

	/// <summary>Removes a directory on an SFTP server.</summary>
	[MethodInfoAttribute("DeleteDir")]
	public void DeleteDir(string a)
	{
		// Removes one directory at the resolved path; every failure is rewrapped as 'Operation
		// failed'.
		SftpComponent d = this;
		if (ValueUtilities.IsNullOrEmptyString( a ))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The remote directory is empty" ) ;
		}

		d.EnsureConnected();
		try
		{
			d.RaiseIntercept(0, "SFTPClient.BeforeDeleteDir.SFTPClient", FClient);
			FClient.RemoveDirectory(d.ResolveRemotePath(a));
		}
		catch (Exception exception_0)
		{
			StreamUtils.ThrowWithMessage(exception_0, "Operation failed");
		}

	}

	/// <summary>Queries the current path on the server.</summary>
	[MethodInfoAttribute("GetCurrentDir")]
	public string GetCurrentDir()
	{
		// Asks the server to resolve the stored directory. On any error it falls back to '.' and
		// returns that instead of throwing, and later relative paths then start from '.'.
		string Result;
		SftpComponent c = this;
		c.EnsureConnected();
		try
		{
			c.RaiseIntercept(0, "SFTPClient.BeforeGetCurrentDir.SFTPClient", FClient);
			CurrentDirectory = FClient.RequestAbsolutePath(CurrentDirectory);
		}
		catch (Exception)
		{
			CurrentDirectory = new string('.', 1);
		}

		Result = CurrentDirectory;
		return Result;

	}

	/// <summary>Converts remote relative path to absolute path.</summary>
	[MethodInfoAttribute("AbsolutePath")]
	public string AbsolutePath(string a)
	{
		// Returns the server's absolute form of the resolved path without changing
		// CurrentDirectory; Result is preset to null so it is definitely assigned on the failure
		// path.
		string Result;
		SftpComponent e = this;
		if (ValueUtilities.IsNullOrEmptyString( a ))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The remote path is empty" ) ;
		}

		e.EnsureConnected();
		Result = null;
		try
		{
			e.RaiseIntercept(0, "SFTPClient.BeforeAbsolutePath.SFTPClient", FClient);
			Result = FClient.RequestAbsolutePath(e.ResolveRemotePath(a));
		}
		catch (Exception exception_0)
		{
			StreamUtils.ThrowWithMessage(exception_0, "Operation failed");
		}

		return Result;

	}

	/// <summary>Checks whether a remote directory exists.</summary>
	[MethodInfoAttribute("DirExists")]
	public bool DirExists(string a)
	{
		// Result is set in the catch only so that it is definitely assigned, since the compiler
		// does not treat ThrowWithMessage as leaving the method. FileExists and GetFileSize, with
		// -1, use the same pattern.
		bool Result;
		SftpComponent e = this;
		if (ValueUtilities.IsNullOrEmptyString( a ))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The remote directory is empty" ) ;
		}

		e.EnsureConnected();
		try
		{
			e.RaiseIntercept(0, "SFTPClient.BeforeDirExists.SFTPClient", FClient);
			Result = FClient.DirExists(e.ResolveRemotePath(a));
		}
		catch (Exception exception_0)
		{
			Result = false;
			StreamUtils.ThrowWithMessage(exception_0, "Operation failed");
		}

		return Result;

	}

	/// <summary>Checks whether a remote file exists.</summary>
	[MethodInfoAttribute("FileExists")]
	public bool FileExists(string a)
	{
		// Returns the client's answer for the resolved path; an error is rewrapped as 'Operation
		// failed' rather than reported as false.
		bool Result;
		SftpComponent e = this;
		if (ValueUtilities.IsNullOrEmptyString( a ))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The remote filename is empty" ) ;
		}

		e.EnsureConnected();
		try
		{
			e.RaiseIntercept(0, "SFTPClient.BeforeFileExists.SFTPClient", FClient);
			Result = FClient.FileExists(e.ResolveRemotePath(a));
		}
		catch (Exception exception_0)
		{
			Result = false;
			StreamUtils.ThrowWithMessage(exception_0, "Operation failed");
		}

		return Result;

	}

	/// <summary>Returns the size of a remote file.</summary>
	[MethodInfoAttribute("GetFileSize")]
	public long GetFileSize(string a)
	{
		// Returns the size the client reports for the resolved path; -1 is only the placeholder
		// assigned on the error path.
		long Result;
		SftpComponent e = this;
		if (ValueUtilities.IsNullOrEmptyString( a ))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The remote filename is empty" ) ;
		}

		e.EnsureConnected();
		try
		{
			e.RaiseIntercept(0, "SFTPClient.BeforeGetFileSize.SFTPClient", FClient);
			Result = FClient.GetFileSize(e.ResolveRemotePath(a));
		}
		catch (Exception exception_0)
		{
			Result = -1L;
			StreamUtils.ThrowWithMessage(exception_0, "Operation failed");
		}

		return Result;

	}

	/// <summary>Lists files and folders in the current remote directory.</summary>
	[MethodInfoAttribute("ListDir")]
	public string ListDir(bool a, bool b)
	{
		// Lists CurrentDirectory with mask '*', since no path is taken, and returns the names
		// joined by CRLF with no trailing break, for example 'a.txt\r\nb'. An empty directory
		// gives ''. Flags a and b go to ListDirectory unchanged.
		string Result;
		SftpComponent k = this;
		int i;
		SBLists.ArrayList d;
		SBSftpCommon.TElSftpFileInfo e;
		Result = "";
		k.EnsureConnected();
		d = new SBLists.ArrayList();
		try
		{
			k.RaiseIntercept(0, "SFTPClient.BeforeListDir.SFTPClient", FClient);
			FClient.ListDirectory(CurrentDirectory, d, new string('*', 1), false, a, b);
			int tempLoopVar_0004;
			// Same counted do-while as the trusted key scan: i runs from 0 to Count-1, and the
			// body is skipped when the list is empty.
			tempLoopVar_0004 = d.Count - 1;
			i = 0;
			if (i <= tempLoopVar_0004)
			{
				tempLoopVar_0004++;

				do 
				{
					e = (TElSftpFileInfo) d[i];
					Result += e.Name;
					if (i < d.Count - 1)
					{
						Result += "\r\n";
					}

					// Each entry is copied into CurrentListEntry, the sink is given its name, and
					// the copy is disposed in the finally. LastListEntry therefore holds the entry
					// only while the ListEntry handler runs.
					if (EventSink != null)
					{
						CurrentListEntry = new FtpListEntryData(e.Name, e.LongName, e.Path, e.Attributes.Size, e.Attributes.FileType, e.Attributes.Owner, e.Attributes.CTime, e.Attributes.ATime, e.Attributes.MTime, e.Attributes.UserRead, e.Attributes.UserWrite, e.Attributes.UserExecute, e.Attributes.GroupRead, e.Attributes.GroupWrite, e.Attributes.GroupExecute, e.Attributes.OtherRead, e.Attributes.OtherWrite, e.Attributes.OtherExecute, e.Attributes.Directory);
						try
						{
							EventSink.FireListEntry(CurrentListEntry.Name);
						}
						finally
						{
							object tempObject_0 = CurrentListEntry;
							ValueUtilities.DisposeAndNull( ref tempObject_0 ) ;
							CurrentListEntry = ( FtpListEntryData ) tempObject_0;
						}

					}

					i++;

				}
				while (i != tempLoopVar_0004);

			}

		}
		catch (Exception exception_0)
		{
			StreamUtils.ThrowWithMessage(exception_0, "Operation failed");
		}
		finally
		{
			// The list is disposed even when listing or a handler fails.
			object tempObject_1 = d;
			ValueUtilities.DisposeAndNull( ref tempObject_1 ) ;
			d = ( SBLists.ArrayList ) tempObject_1;
		}

		return Result;

	}

	/// <summary>Creates a new directory on an SFTP server.</summary>
	[MethodInfoAttribute("MakeDir")]
	public void MakeDir(string a)
	{
		// Creates the resolved directory, passing null attributes to MakeDirectory.
		SftpComponent d = this;
		if (ValueUtilities.IsNullOrEmptyString( a ))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The remote directory is empty" ) ;
		}

		d.EnsureConnected();
		try
		{
			d.RaiseIntercept(0, "SFTPClient.BeforeMakeDir.SFTPClient", FClient);
			FClient.MakeDirectory(d.ResolveRemotePath(a), null);
		}
		catch (Exception exception_0)
		{
			StreamUtils.ThrowWithMessage(exception_0, "Operation failed");
		}

	}

	/// <summary>Executes an SSH shell command.</summary>
	[MethodInfoAttribute("ExecuteSSHCommand")]
	public byte[] ExecuteSSHCommand(string a)
	{
		// Returns the command output from the client. With RedirectStdErr false, the error stream
		// comes back separately through b and is cloned into StdErrData, which the StdErrData
		// config key reads; with it true, StdErrData keeps its earlier value.
		byte[] Result;
		SftpComponent f = this;
		byte[] b;
		b = null;
		f.EnsureConnected();
		Result = null;
		try
		{
			f.RaiseIntercept(0, "SFTPClient.BeforeExecuteSSHCommand.SFTPClient", FClient);
			if (RedirectStdErr)
			{
				Result = FClient.ExecuteSSHCommand(a);
			}
			else
			{
				Result = FClient.ExecuteSSHCommand(a, ref b);
				StdErrData = SBBufferUtils.__Global.CloneArray(b);
			}

		}
		catch (Exception exception_0)
		{
			StreamUtils.ThrowWithMessage(exception_0, "Operation failed");
		}

		return Result;

	}

	/// <summary>Creates a link on the SSH server.</summary>
	[MethodInfoAttribute("CreateLink")]
	public void CreateLink(string a, string b, bool c)
	{
		// c true creates a hard link and false a symbolic link. Both a and b go through
		// ResolveRemotePath, so a relative target is sent as a path under CurrentDirectory.
		SftpComponent f = this;
		if (SBStrUtils.__Global.StringIsEmpty(a))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The link path is empty" ) ;
		}

		if (SBStrUtils.__Global.StringIsEmpty(b))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The target path is empty" ) ;
		}

		f.EnsureConnected();
		try
		{
			f.RaiseIntercept(0, "SFTPClient.BeforeCreateLink.SFTPClient", FClient);
			if (c)
			{
				FClient.CreateHardLink(f.ResolveRemotePath(a), f.ResolveRemotePath(b));
			}
			else
			{
				FClient.CreateSymLink(f.ResolveRemotePath(a), f.ResolveRemotePath(b));
			}

		}
		catch (Exception exception_0)
		{
			StreamUtils.ThrowWithMessage(exception_0, "Operation failed");
		}

	}

	/// <summary>Renames a file or directory on an SFTP server.</summary>
	[MethodInfoAttribute("RenameFile")]
	public void RenameFile(string a, string b)
	{
		// Both names are resolved against CurrentDirectory before RenameFile, so a bare
		// destination name stays in the current directory.
		SftpComponent e = this;
		if (SBStrUtils.__Global.StringIsEmpty(a))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The source filename is empty" ) ;
		}

		if (SBStrUtils.__Global.StringIsEmpty(b))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The destination filename is not set" ) ;
		}

		e.EnsureConnected();
		try
		{
			e.RaiseIntercept(0, "SFTPClient.BeforeRenameFile.SFTPClient", FClient);
			FClient.RenameFile(e.ResolveRemotePath(a), e.ResolveRemotePath(b));
		}
		catch (Exception exception_0)
		{
			StreamUtils.ThrowWithMessage(exception_0, "Operation failed");
		}

	}

	/// <summary>Sends an SSH extension and receives a response.</summary>
	[MethodInfoAttribute("ExtensionCmd")]
	public byte[] ExtensionCmd(string a, byte[] b)
	{
		// Sends extension a with payload b and collects the reply into a temporary MemoryStream.
		// The reply is read in full with StreamReadAll, and the stream is disposed in the inner
		// finally before any error is rewrapped.
		byte[] Result;
		System.IO.Stream c;
		SftpComponent h = this;
		h.EnsureConnected();
		Result = null;
		try
		{
			h.RaiseIntercept(0, "SFTPClient.BeforeRenameFile.SFTPClient", FClient);
			c = new System.IO.MemoryStream();
			try
			{
				FClient.ExtensionCmd(a, b, c);
				Result = SBStreams.__Global.StreamReadAll(c);
			}
			finally
			{
				object tempObject_0 = c;
				ValueUtilities.DisposeAndNull( ref tempObject_0 ) ;
				c = ( Stream ) tempObject_0;
			}

		}
		catch (Exception exception_0)
		{
			StreamUtils.ThrowWithMessage(exception_0, "Operation failed");
		}

		return Result;

	}

	/// <summary>Requests a list of extended attributes of a file.</summary>
	[MethodInfoAttribute("RequestAttributes")]
	public string RequestAttributes(string a, bool b)
	{
		// Builds 'Name=value' pairs, in a fixed order, for each attribute flag the reply includes,
		// then drops the final ';'. A reply with Size 10 and UID 1000 gives 'Size=10;UID=1000',
		// and one with no flags gives ''. Owner and Group bytes are decoded as UTF-8, times go
		// through FormatDateTime, and b goes to RequestAttributes unchanged.
		string Result;
		SftpComponent l = this;
		SBSftpCommon.TElSftpFileAttributes c;
		Result = "";
		if (SBStrUtils.__Global.StringIsEmpty(a))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The remote path is empty" ) ;
		}

		l.EnsureConnected();
		try
		{
			l.RaiseIntercept(0, "SFTPClient.BeforeRequestAttributes.SFTPClient", FClient);
			c = new SBSftpCommon.TElSftpFileAttributes();
			try
			{
				FClient.RequestAttributes(l.ResolveRemotePath(a), b, c);
				if (c.IsAttributeIncluded( 1 ))
				{
					Result = Result + "Size=" + ValueUtilities.LongToString(c.Size) + ";";
				}

				if (c.IsAttributeIncluded( 2 ))
				{
					Result = Result + "Owner=" + SBStrUtils.__Global.UTF8ToStr(c.Owner) + ";";
				}

				if (c.IsAttributeIncluded( 4 ))
				{
					Result = Result + "Group=" + SBStrUtils.__Global.UTF8ToStr(c.Group) + ";";
				}

				if (c.IsAttributeIncluded( 8 ))
				{
					Result = Result + "UID=" + ValueUtilities.IntToString(c.UID) + ";";
				}

				if (c.IsAttributeIncluded( 16 ))
				{
					Result = Result + "GID=" + ValueUtilities.IntToString(c.GID) + ";";
				}

				if (c.IsAttributeIncluded( 32 ))
				{
					Result = Result + "Permissions=" + ValueUtilities.LongToString((long) c.Permissions) + ";";
				}

				if (c.IsAttributeIncluded( 64 ))
				{
					Result = Result + "ATime=" + ValueUtilities.FormatDateTime(c.ATime) + ";";
				}

				if (c.IsAttributeIncluded( 128 ))
				{
					Result = Result + "MTime=" + ValueUtilities.FormatDateTime(c.MTime) + ";";
				}

				if (c.IsAttributeIncluded( 256 ))
				{
					Result = Result + "CTime=" + ValueUtilities.FormatDateTime(c.CTime) + ";";
				}

				if (c.IsAttributeIncluded( 8192 ))
				{
					Result = Result + "CATime=" + ValueUtilities.FormatDateTime(c.CATime) + ";";
				}

				if (c.IsAttributeIncluded( 1024 ))
				{
					Result = Result + "AttribBits=" + ValueUtilities.LongToString((long) c.AttribBits) + ";";
				}

				if (c.IsAttributeIncluded( 16384 ))
				{
					Result = Result + "AllocationSize=" + ValueUtilities.LongToString(c.AllocationSize) + ";";
				}

				// 32768 (0x8000) is the text-hint flag; hints outside 0..3 are left out.
				if (c.IsAttributeIncluded( 32768 ))
				{
					switch ((int) (c.TextHint))
					{
						case 0:
						{
							Result += "TextHint=0;";
							break;
						}

						case 1:
						{
							Result += "TextHint=1;";
							break;
						}

						case 2:
						{
							Result += "TextHint=2;";
							break;
						}

						case 3:
						{
							Result += "TextHint=3;";
							break;
						}

					}

				}

				if (c.IsAttributeIncluded( 65536 ))
				{
					Result = Result + "MimeType=" + c.MimeType + ";";
				}

				if (c.IsAttributeIncluded( 131072 ))
				{
					Result = Result + "LinkCount=" + ValueUtilities.LongToString((long) c.LinkCount) + ";";
				}

				if (c.IsAttributeIncluded( 262144 ))
				{
					Result = Result + "UntranslatedName=" + c.UntranslatedName + ";";
				}

				// Removes the trailing separator by cutting from index Length-1.
				if (! SBStrUtils.__Global.StringIsEmpty(Result))
				{
					string tempStr_0000;
					tempStr_0000 = Result;
					string tempStr_0001;
					int tempInt_0000;
					tempStr_0001 = Result;
					if (tempStr_0001 != null)
					{
						tempInt_0000 = tempStr_0001.Length;
					}
					else
					{
						tempInt_0000 = 0;
					}

					Result = SBStrUtils.__Global.StringRemove(tempStr_0000, tempInt_0000 - 1);
				}

			}
			finally
			{
				// The attribute object is released before any error reaches the outer catch.
				object tempObject_0 = c;
				ValueUtilities.DisposeAndNull( ref tempObject_0 ) ;
				c = ( TElSftpFileAttributes ) tempObject_0;
			}

		}
		catch (Exception exception_0)
		{
			StreamUtils.ThrowWithMessage(exception_0, "Operation failed");
		}

		return Result;

	}

	/// <summary>Sets extended attributes of a file.</summary>
	[MethodInfoAttribute("SetAttributes")]
	public void SetAttributes(string a, string b)
	{
		// Parses b as ';'-separated 'Name=value' items, fills an attribute object, sets one flag
		// per recognised name, and sends everything in one SetAttributes call. Names match
		// case-insensitively, and ASize and UName are accepted aliases. An unknown name or an
		// unparseable number throws before anything is sent.
		int i;
		string[] tempArray_0;
		string c;
		string d;
		SftpComponent y = this;
		if (SBStrUtils.__Global.StringIsEmpty(a))
		{
			ValueUtilities.ThrowWithCode( 1048577, "The remote path is empty" ) ;
		}

		y.EnsureConnected();
		tempArray_0 = SBStrUtils.__Global.StringSplit(b, ';', true);
		SBSftpCommon.TElSftpFileAttributes e = new SBSftpCommon.TElSftpFileAttributes();
		try
		{
			int f;
			f = 0;
			if (tempArray_0 != null)
			{
				for (i = 0; i < tempArray_0.Length; i++)
				{
					// An item without '=' becomes a name with an empty value, which numeric names
					// then reject and text names such as Owner accept.
					if (! SBStrUtils.__Global.StringSplitPV(tempArray_0[i], out c, out d, '='))
					{
						c = tempArray_0[i];
						d = "";
					}

					// A repeated name overwrites the earlier value, and its flag is the same bit
					// either way.
					if (SBStrUtils.__Global.StringEquals(c, "Size", true))
					{
						try
						{
							e.Size = SBStrUtils.__Global.StrToInt64(d);
						}
						catch (Exception)
						{
							ValueUtilities.ThrowWithCode(1048580, "Invalid Size value");
						}

						f |=  1 ;
					}
					else if (SBStrUtils.__Global.StringEquals(c, "Owner", true))
					{
						e.Owner = SBStrUtils.__Global.StrToUTF8(d);
						f |=  2 ;
					}
					else if (SBStrUtils.__Global.StringEquals(c, "Group", true))
					{
						e.Group = SBStrUtils.__Global.StrToUTF8(d);
						f |=  4 ;
					}
					else if (SBStrUtils.__Global.StringEquals(c, "UID", true))
					{
						try
						{
							e.UID = (int) (SBStrUtils.__Global.StrToInt(d));
						}
						catch (Exception)
						{
							ValueUtilities.ThrowWithCode(1048580, "Invalid UID value");
						}

						f |=  8 ;
					}
					else if (SBStrUtils.__Global.StringEquals(c, "GID", true))
					{
						try
						{
							e.GID = (int) (SBStrUtils.__Global.StrToInt(d));
						}
						catch (Exception)
						{
							ValueUtilities.ThrowWithCode(1048580, "Invalid GID value");
						}

						f |=  16 ;
					}
					else if (SBStrUtils.__Global.StringEquals(c, "Permissions", true))
					{
						try
						{
							e.Permissions = (uint) (SBStrUtils.__Global.StrToInt64(d));
						}
						catch (Exception)
						{
							ValueUtilities.ThrowWithCode(1048580, "Invalid Permissions value");
						}

						f |=  32 ;
					}
					else if (SBStrUtils.__Global.StringEquals(c, "ATime", true))
					{
						// 'now', in any case, sets the current UTC time; any other text goes to
						// ParseDateTime. MTime, CTime and CATime below follow the same rule.
						if (SBStrUtils.__Global.StringEquals(d, "now", true))
						{
							e.ATime = SBDateUtils.__Global.DateTimeUtcNow();
						}
						else
						{
							e.ATime = ValueUtilities.ParseDateTime(d);
						}

						f |=  64 ;
					}
					else if (SBStrUtils.__Global.StringEquals(c, "MTime", true))
					{
						if (SBStrUtils.__Global.StringEquals(d, "now", true))
						{
							e.MTime = SBDateUtils.__Global.DateTimeUtcNow();
						}
						else
						{
							e.MTime = ValueUtilities.ParseDateTime(d);
						}

						f |=  128 ;
					}
					else if (SBStrUtils.__Global.StringEquals(c, "CTime", true))
					{
						if (SBStrUtils.__Global.StringEquals(d, "now", true))
						{
							e.CTime = SBDateUtils.__Global.DateTimeUtcNow();
						}
						else
						{
							e.CTime = ValueUtilities.ParseDateTime(d);
						}

						f |=  256 ;
					}
					else if (SBStrUtils.__Global.StringEquals(c, "CATime", true))
					{
						if (SBStrUtils.__Global.StringEquals(d, "now", true))
						{
							e.CATime = SBDateUtils.__Global.DateTimeUtcNow();
						}
						else
						{
							e.CATime = ValueUtilities.ParseDateTime(d);
						}

						f |=  8192 ;
					}
					else if (SBStrUtils.__Global.StringEquals(c, "AttribBits", true))
					{
						try
						{
							e.AttribBits = (uint) (SBStrUtils.__Global.StrToInt64(d));
						}
						catch (Exception)
						{
							ValueUtilities.ThrowWithCode(1048580, "Invalid AttribBits value");
						}

						f |=  1024 ;
					}
					else if (SBStrUtils.__Global.StringEquals(c, "ASize", true) || SBStrUtils.__Global.StringEquals(c, "AllocationSize", true))
					{
						try
						{
							e.AllocationSize = SBStrUtils.__Global.StrToInt64(d);
						}
						catch (Exception)
						{
							ValueUtilities.ThrowWithCode(1048580, "Invalid AllocationSize value");
						}

						f |=  16384 ;
					}
					else if (SBStrUtils.__Global.StringEquals(c, "TextHint", true))
					{
						// Each hint is accepted either as its digit 0 to 3 or as its name,
						// matching the digits RequestAttributes writes.
						if (SBStrUtils.__Global.StringEquals(d, new string('0', 1), true) || SBStrUtils.__Global.StringEquals(d, "KnownText", true))
						{
							e.TextHint = SBSftpCommon.TSBSftpTextHint.thKnownText;
						}
						else if (SBStrUtils.__Global.StringEquals(d, new string('1', 1), true) || SBStrUtils.__Global.StringEquals(d, "GuessedText", true))
						{
							e.TextHint = SBSftpCommon.TSBSftpTextHint.thGuessedText;
						}
						else if (SBStrUtils.__Global.StringEquals(d, new string('2', 1), true) || SBStrUtils.__Global.StringEquals(d, "KnownBinary", true))
						{
							e.TextHint = SBSftpCommon.TSBSftpTextHint.thKnownBinary;
						}
						else if (SBStrUtils.__Global.StringEquals(d, new string('3', 1), true) || SBStrUtils.__Global.StringEquals(d, "GuessedBinary", true))
						{
							e.TextHint = SBSftpCommon.TSBSftpTextHint.thGuessedBinary;
						}
						else
						{
							ValueUtilities.ThrowWithCode(1048580, "Invalid TextHint value");
						}

						// The text-hint flag, 0x8000.
						f |=  32768 ;
					}
					else if (SBStrUtils.__Global.StringEquals(c, "MimeType", true))
					{
						e.MimeType = d;
						f |=  65536 ;
					}
					else if (SBStrUtils.__Global.StringEquals(c, "LinkCount", true))
					{
						try
						{
							e.LinkCount = (uint) (SBStrUtils.__Global.StrToInt64(d));
						}
						catch (Exception)
						{
							ValueUtilities.ThrowWithCode(1048580, "Invalid LinkCount value");
						}

						f |=  131072 ;
					}
					else if (SBStrUtils.__Global.StringEquals(c, "UName", true) || SBStrUtils.__Global.StringEquals(c, "UntranslatedName", true))
					{
						e.UntranslatedName = d;
						f |=  262144 ;
					}
					else
					{
						ValueUtilities.ThrowWithCode(1048577, "Unsupported attribute name");
					}

				}

			}

			// With no recognised item there is nothing to send, and the method throws. Otherwise
			// flag 512 is added to the collected flags: 'Size=0;Permissions=420' gives 1|32 = 33,
			// sent as 545.
			if (f != 0)
			{
				f |=  512 ;
				e.IncludedAttributes = f;
				try
				{
					y.RaiseIntercept(0, "SFTPClient.BeforeSetAttributes.SFTPClient", FClient);
					// Only this call is rewrapped as 'Operation failed'; parse errors above keep
					// their own codes and messages.
					FClient.SetAttributes(y.ResolveRemotePath(a), e);
				}
				catch (Exception exception_7)
				{
					StreamUtils.ThrowWithMessage(exception_7, "Operation failed");
				}

			}
			else
			{
				ValueUtilities.ThrowWithCode( 1048577, "Attributes not set" ) ;
			}

		}
		finally
		{
			// The attribute object is disposed whether parsing, sending or neither failed.
			object tempObject_0 = e;
			ValueUtilities.DisposeAndNull( ref tempObject_0 ) ;
			e = ( TElSftpFileAttributes ) tempObject_0;
		}

	}

	/// <summary>Username for authentication.</summary>
	public string Username
	{
		// Each property below forwards to its Get or Set method, so any check or side effect lives
		// in that method.
		get
		{
			SftpComponent a = this;
			return a.GetUsername();
		}

		set
		{
			SftpComponent a = this;
			a.SetUsername(value);
		}

	}

	/// <summary>Password for authentication.</summary>
	public string Password
	{
		get
		{
			SftpComponent a = this;
			return a.GetPassword();
		}

		set
		{
			SftpComponent a = this;
			a.SetPassword(value);
		}

	}

	/// <summary>The key (if any) to use for public key authentication.</summary>
	public SshKey PrivateKey
	{
		get
		{
			SftpComponent a = this;
			return a.GetPrivateKey();
		}

		// Assigning null disposes the held key through SetPrivateKey.
		set
		{
			SftpComponent a = this;
			a.SetPrivateKey(value);
		}

	}

	/// <summary>The key provided by the server.</summary>
	public SshKey ServerKey
	{
		// Read-only; null until a server key has been checked on the current connection.
		get
		{
			SftpComponent a = this;
			return a.GetServerKey();
		}
	}

	/// <summary>Proxy attributes.</summary>
	public ProxyOptions ProxySettings
	{
		// Returns the same object for the component's lifetime, as do the settings and session
		// properties below; InitializeClient resets them in place.
		get
		{
			SftpComponent a = this;
			return a.GetProxyConfig();
		}
	}

	/// <summary>Socket-related attributes.</summary>
	public SocketSettingsStore SocketSettings
	{
		get
		{
			SftpComponent a = this;
			return a.GetSocketConfig();
		}
	}

	/// <summary>SSH algorithm attributes.</summary>
	public SshSettings AlgorithmSettings
	{
		get
		{
			SftpComponent a = this;
			return a.GetAlgorithmConfig();
		}
	}

	/// <summary>Information about the current session.</summary>
	public ConnectionInfoData SessionInfo
	{
		get
		{
			SftpComponent a = this;
			return a.GetSessionData();
		}
	}

	/// <summary>The lowest SFTP protocol version this client will accept.</summary>
	public int MinVersion
	{
		get
		{
			SftpComponent a = this;
			return a.GetMinVersion();
		}

		set
		{
			SftpComponent a = this;
			a.SetMinVersion(value);
		}

	}

	/// <summary>The highest SFTP protocol version this client will accept.</summary>
	public int MaxVersion
	{
		get
		{
			SftpComponent a = this;
			return a.GetMaxVersion();
		}

		set
		{
			SftpComponent a = this;
			a.SetMaxVersion(value);
		}

	}

	/// <summary>Whether the client should decrease the maximal read/write packet size if a corresponding SSH error is received.</summary>
	public bool AutoAdjustTransferBlock
	{
		get
		{
			SftpComponent a = this;
			return a.GetAutoAdjustTransferBlock();
		}

		set
		{
			SftpComponent a = this;
			a.SetAutoAdjustTransferBlock(value);
		}

	}

	/// <summary>Number of simultaneous requests issued during transfers.</summary>
	public int PipelineLength
	{
		get
		{
			SftpComponent a = this;
			return a.GetPipelineLength();
		}

		set
		{
			SftpComponent a = this;
			a.SetPipelineLength(value);
		}

	}

	/// <summary>Maximal packet size for uploading files.</summary>
	public int UploadBlockSize
	{
		get
		{
			SftpComponent a = this;
			return a.GetUploadBlockSize();
		}

		set
		{
			SftpComponent a = this;
			a.SetUploadBlockSize(value);
		}

	}

	/// <summary>Maximal packet size for downloading files.</summary>
	public int DownloadBlockSize
	{
		get
		{
			SftpComponent a = this;
			return a.GetDownloadBlockSize();
		}

		set
		{
			SftpComponent a = this;
			a.SetDownloadBlockSize(value);
		}

	}

	/// <summary>Whether the session will be compressed.</summary>
	public bool ForceCompression
	{
		get
		{
			SftpComponent a = this;
			return a.GetForceCompression();
		}

		set
		{
			SftpComponent a = this;
			a.SetForceCompression(value);
		}

	}

	/// <summary>Whether the SFTPv3 client should use UTF8 for filenames and other attributes.</summary>
	public bool UseUtf8
	{
		get
		{
			SftpComponent a = this;
			return a.GetUseUtf8();
		}

		set
		{
			SftpComponent a = this;
			a.SetUseUtf8(value);
		}

	}

	/// <summary>Allowed number of authentication attempts.</summary>
	public int AuthAttempts
	{
		get
		{
			SftpComponent a = this;
			return a.GetAuthAttempts();
		}

		set
		{
			SftpComponent a = this;
			a.SetAuthAttempts(value);
		}

	}

	/// <summary>Currently used SFTP protocol version.</summary>
	public int SftpVersion
	{
		// Reports 0 both for version 0 and when the client's version value is not a single known
		// bit.
		get
		{
			SftpComponent a = this;
			return a.GetSftpVersion();
		}
	}

	/// <summary>Info about the last listing entry received via the ListEntry event.</summary>
	public FtpListEntryData LastListEntry
	{
		// Meaningful only inside a ListEntry handler, because ListDir disposes the entry
		// afterwards.
		get
		{
			SftpComponent a = this;
			return a.GetLastListEntry();
		}
	}

	/// <summary>Whether the client is connected.</summary>
	public bool Active
	{
		// Reflects FClient.Active directly, which EnsureConnected also checks.
		get
		{
			SftpComponent a = this;
			return a.IsConnected();
		}
	}

	/// <summary>Full path to the known hosts file.</summary>
	public string TrustedKeysPath
	{
		get
		{
			SftpComponent a = this;
			return a.GetTrustedKeysPath();
		}

		// Takes effect at the next key check; the file is read on every check rather than kept in
		// memory.
		set
		{
			SftpComponent a = this;
			a.SetTrustedKeysPath(value);
		}

	}

	/// <summary>
	/// Returns the counters object that InitializeClient resets.
	/// </summary>
	public ExternalCryptoSettings TransferState
	{
		get
		{
			SftpComponent a = this;
			return a.GetTransferStatus();
		}
	}

}
}
