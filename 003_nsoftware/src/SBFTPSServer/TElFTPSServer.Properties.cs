using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SBConstants;
using SBMessages;
using SBStrUtils;
using SBSocket;
using SBTypes;
using SBX509;


using SBSSLServer;
using SBSessionPool;
using SBSSLCommon;
using SBSSLConstants;
using SBCustomCertStorage;


using SBUtils;
using SBSharedResource;

using SBPublicKeyCrypto;
using SBBaseClasses;

namespace SBFTPSServer
{
	public partial class TElFTPSServer : TSBControlBase
	{
		/* manual publics:begin */
		/// <summary>
		/// Causes FTP server to process received data and send responses to clients.
		/// </summary>
		public void DataAvailable()
		{
			// The local alias refers to this instance, so calls made through it are ordinary
			// instance calls on the same object and share all of its fields.
			TElFTPSServer self = this;
			// Guard for an inactive server: nothing is read, processed or sent, and the caller
			// gets EElFTPSServerError instead of a silent no-op.
			if (!FActive)
			{
				throw new EElFTPSServerError("Server is not opened");
			}

			// The three steps run in this fixed order on every call, so processing sees the
			// command data read in the same pass, and reply data is sent only after processing has
			// run.
			self.ReadCommandData();
			self.ProcessCommandData();
			self.SendReplyData();
			// PerformTransfer runs only while an upload or download flag is set. When neither is
			// set, the pass ends after the replies, and no data-channel work is done. These flags
			// are read directly here rather than through TransferInProgress.
			if (FUploadInProgress || FDownloadInProgress)
				self.PerformTransfer();
		}

		/// <summary>
		/// Sends an arbitrary reply to the client.
		/// </summary>
		/// <param name="Code">Specifies code to send.</param>
		/// <param name="Reply">Specifies reply text to send.</param>
		public void SendCustomReply(Int32 Code, String Reply)
		{
			// SendCustomReply lets host code answer the current command with its own code and text
			// instead of, or in addition to, the built-in reply.
			TElFTPSServer self = this;

			// FReplySent is left false before the reply goes out. The test only avoids writing a
			// field that is already false, so the result is the same as an unconditional reset.
			if (FReplySent)
			{
				FReplySent = false;
			}

			// The reply is associated with FLastCommand, the most recently received command, and
			// the final argument is passed as false.
			self.SendReply(Code, Reply, FLastCommand, false);
		}

		/// <summary>
		/// Assigns server SSL settings from the template.
		/// </summary>
		/// <param name="Tpl">The template server</param>
		public void AssignTLSParamsFromTemplate(TElSSLServer Tpl)
		{
			// The TLS settings are copied into FTplServer, the template server owned by this
			// instance, not applied to Tpl itself. Tpl stays unchanged by this call as far as this
			// method is concerned.
			FTplServer.AssignFromTemplate(Tpl);
		}

		/// <summary>
		/// Configures the server SSL parameters using predefined configurations.
		/// </summary>
		/// <param name="Configuration">The predefined configuration</param>
		public void ConfigureTLS(TSBSSLPredefinedConfiguration Configuration)
		{
			// This writes into the same FTplServer as AssignTLSParamsFromTemplate, so calling one
			// after the other may change settings the earlier call set.
			FTplServer.Configure(Configuration);
		}
		/* manual publics:end */



		/* manual properties:begin */
		public Boolean Active
		{
			// Read-only, and there is no setter here. FActive is also the flag DataAvailable
			// checks before doing any work.
			get
			{
				return FActive;
			}
		}

		public Boolean ASCIIMode
		{
			get
			{
				return FASCIIMode;
			}
		}

		/// <summary>
		/// Unlike the other session flags, Authenticated has a setter. Host code can therefore
		/// change the authentication state directly, and no check is made on the new value.
		/// </summary>
		public Boolean Authenticated
		{
			get
			{
				return FAuthenticated;

			}
			set
			{
				FAuthenticated = value;
			}
		}

		/// <summary>
		/// PassiveMode and ExtPassiveOnly are read-only views of fields changed elsewhere in the
		/// class.
		/// </summary>
		public Boolean PassiveMode
		{
			get
			{
				return FPassiveMode;
			}
		}

		public Boolean ExtPassiveOnly
		{
			get
			{
				return FExtPassiveOnly;
			}
		}

		/// <summary>
		/// The setter stores any value as given, including null; no validation or copy is made
		/// here.
		/// </summary>
		public TElFTPSServerMessageTable MessageTable
		{
			get
			{
				return FMessageTable;

			}
			set
			{
				FMessageTable = value;
			}
		}

		public String LastCommand
		{
			get
			{
				return FLastCommand;
			}
		}

		/// <summary>
		/// LastTransferCommand is kept apart from LastCommand, so it can still name the transfer
		/// command after other commands have arrived.
		/// </summary>
		public String LastTransferCommand
		{
			get
			{
				return FLastTransferCommand;
			}
		}

		public Boolean TransferInProgress
		{
			// This value is computed by GetTransferInProgress rather than read from a field,
			// unlike most flags here.
			get
			{
				TElFTPSServer self = this;
				return self.GetTransferInProgress();
			}
		}

		public Boolean ControlChannelEncrypted
		{
			get
			{
				return FControlChannelEncrypted;
			}
		}

		public Boolean DataChannelEncrypted
		{
			get
			{
				return FDataChannelEncrypted;
			}
		}

		/// <summary>
		/// IndexerName makes this indexer appear under the name CipherSuites to other .NET
		/// languages. It maps an Int16 suite index to a Boolean through GetCipherSuite and
		/// SetCipherSuite.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CipherSuites")]
		public Boolean this[Int16 Index]
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetCipherSuite(Index);

			}
			set
			{
				TElFTPSServer self = this;
				self.SetCipherSuite(Index, value);
			}
		}

		/// <summary>
		/// Written as explicit get_/set_ methods because a second C# indexer with the same Int16
		/// parameter would clash with the CipherSuites indexer. The Int32 priority per suite index
		/// comes from GetCipherSuitePriority.
		/// </summary>
		public Int32 get_CipherSuitePriorities(Int16 Index)
		{
			TElFTPSServer self = this;
			return self.GetCipherSuitePriority(Index);
		}

		/// <summary>
		/// The setter side of the priority pair; the index and value are passed unchanged to
		/// SetCipherSuitePriority.
		/// </summary>
		public void set_CipherSuitePriorities(Int16 Index, Int32 value)
		{
			TElFTPSServer self = this;
			self.SetCipherSuitePriority(Index, value);
		}

		/// <summary>
		/// Same explicit-method pattern for compression algorithms: a Boolean per Int16 index, read
		/// through GetCompressionAlgorithms.
		/// </summary>
		public Boolean get_CompressionAlgorithms(Int16 Index)
		{
			TElFTPSServer self = this;
			return self.GetCompressionAlgorithms(Index);
		}

		/// <summary>
		/// Passes the index and Boolean value unchanged to SetCompressionAlgorithms.
		/// </summary>
		public void set_CompressionAlgorithms(Int16 Index, Boolean value)
		{
			TElFTPSServer self = this;
			self.SetCompressionAlgorithms(Index, value);
		}

		/// <summary>
		/// Versions is a single Int16 value, read and written only through GetVersions and
		/// SetVersions.
		/// </summary>
		public Int16 Versions
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetVersions();

			}
			set
			{
				TElFTPSServer self = this;
				self.SetVersions(value);
			}
		}

		public Boolean ClientAuthentication
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetClientAuthentication();

			}
			set
			{
				TElFTPSServer self = this;
				self.SetClientAuthentication(value);
			}
		}

		public TSBAuthenticationLevel AuthenticationLevel
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetAuthenticationLevel();

			}
			set
			{
				TElFTPSServer self = this;
				self.SetAuthenticationLevel(value);
			}
		}

		public Boolean ForceCertificateChain
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetForceCertificateChain();

			}
			set
			{
				TElFTPSServer self = this;
				self.SetForceCertificateChain(value);
			}
		}

		/// <summary>
		/// The control-channel members from here through ControlChannelSSLConnectionInfo are
		/// read-only. They report what the Get*ControlChannel* helpers return, so there is nothing
		/// to set.
		/// </summary>
		public Int16 ControlChannelCipherSuite
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetControlChannelSSLCipherSuite();
			}
		}

		public Int16 ControlChannelSSLVersion
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetControlChannelSSLVersion();
			}
		}

		public Int16 ControlChannelSSLCompressionAlgorithm
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetControlChannelSSLCompressionAlgorithm();
			}
		}

		public TElSSLConnectionInfo ControlChannelSSLConnectionInfo
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetControlChannelSSLConnectionInfo();
			}
		}

		/// <summary>
		/// Data-channel counterparts of the control-channel members above. They are also read-only
		/// and come from separate Get*DataChannel* helpers, so the two channels can report
		/// different suites or versions.
		/// </summary>
		public Int16 DataChannelCipherSuite
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetDataChannelSSLCipherSuite();
			}
		}

		public Int16 DataChannelSSLVersion
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetDataChannelSSLVersion();
			}
		}

		public Int16 DataChannelSSLCompressionAlgorithm
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetDataChannelSSLCompressionAlgorithm();
			}
		}

		public TElSSLConnectionInfo DataChannelSSLConnectionInfo
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetDataChannelSSLConnectionInfo();
			}
		}

		/// <summary>
		/// CertStorage, SessionPool and ClientCertStorage pass values straight to their Set*
		/// helpers. Any checks or ownership rules live in those helpers, not in these accessors.
		/// </summary>
		public TElCustomCertStorage CertStorage
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetCertStorage();

			}
			set
			{
				TElFTPSServer self = this;
				self.SetCertStorage(value);
			}
		}

		public TElSessionPool SessionPool
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetSessionPool();

			}
			set
			{
				TElFTPSServer self = this;
				self.SetSessionPool(value);
			}
		}

		public TElCustomCertStorage ClientCertStorage
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetClientCertStorage();

			}
			set
			{
				TElFTPSServer self = this;
				self.SetClientCertStorage(value);
			}
		}

		/// <summary>
		/// Read-only here. The returned object comes from GetRemoteSigningParams, and there is no
		/// setter to replace it.
		/// </summary>
		public SBSSLCommon.TElSSLRemoteSigningParams RemoteSigningParams
		{
			get
			{
				TElFTPSServer self = this;
				return self.GetRemoteSigningParams();
			}
		}

		/// <summary>
		/// SystemType is a plain field with no validation, so null and empty strings are stored as
		/// given.
		/// </summary>
		public String SystemType
		{
			get
			{
				return FSystemType;

			}
			set
			{
				FSystemType = value;
			}
		}

		/// <summary>
		/// ImplicitSSL is stored as given; the setter itself does not react to the change.
		/// </summary>
		public Boolean ImplicitSSL
		{
			get
			{
				return FImplicitSSL;

			}
			set
			{
				FImplicitSSL = value;
			}
		}

		/// <summary>
		/// SecurityOptions is an Int32 stored without checks; no bit or range validation happens in
		/// this accessor.
		/// </summary>
		public Int32 SecurityOptions
		{
			get
			{
				return FSecurityOptions;

			}
			set
			{
				FSecurityOptions = value;
			}
		}

		/// <summary>
		/// UseUTF8 is stored as a plain flag. The setter does no other work.
		/// </summary>
		public Boolean UseUTF8
		{
			get
			{
				return FUseUTF8;

			}
			set
			{
				FUseUTF8 = value;
			}
		}

		/// <summary>
		/// TransferBlockSize is stored without a range check, so zero or negative values are
		/// accepted here unchanged.
		/// </summary>
		public Int32 TransferBlockSize
		{
			get
			{
				return FTransferBlockSize;

			}
			set
			{
				FTransferBlockSize = value;
			}
		}







		/// <summary>
		/// Every event below follows this pattern. Delegate.Combine appends the handler to the
		/// stored delegate, or returns the handler alone when the field is null. Delegate.Remove
		/// drops the last matching occurrence and yields null once no handlers remain.
		/// </summary>
		public event TNotifyEvent OnOpen
		{
			add
			{
				FOnOpen = (TNotifyEvent)Delegate.Combine(FOnOpen, value);
			}
			remove
			{
				FOnOpen = (TNotifyEvent)Delegate.Remove(FOnOpen, value);
			}
		}

		/// <summary>
		/// OnCmdReceive and OnCmdSend are separate from OnDataReceive and OnDataSend. Each pair has
		/// its own backing field, so handlers for the control and data streams are registered
		/// independently.
		/// </summary>
		public event TSBReceiveEvent OnCmdReceive
		{
			add
			{
				FOnCmdReceive = (TSBReceiveEvent)Delegate.Combine(FOnCmdReceive, value);
			}
			remove
			{
				FOnCmdReceive = (TSBReceiveEvent)Delegate.Remove(FOnCmdReceive, value);
			}
		}

		public event TSBSendEvent OnCmdSend
		{
			add
			{
				FOnCmdSend = (TSBSendEvent)Delegate.Combine(FOnCmdSend, value);
			}
			remove
			{
				FOnCmdSend = (TSBSendEvent)Delegate.Remove(FOnCmdSend, value);
			}
		}

		public event TSBReceiveEvent OnDataReceive
		{
			add
			{
				FOnDataReceive = (TSBReceiveEvent)Delegate.Combine(FOnDataReceive, value);
			}
			remove
			{
				FOnDataReceive = (TSBReceiveEvent)Delegate.Remove(FOnDataReceive, value);
			}
		}

		public event TSBSendEvent OnDataSend
		{
			add
			{
				FOnDataSend = (TSBSendEvent)Delegate.Combine(FOnDataSend, value);
			}
			remove
			{
				FOnDataSend = (TSBSendEvent)Delegate.Remove(FOnDataSend, value);
			}
		}

		/// <summary>
		/// OnTransferDataNeeded reuses the receive delegate type and OnTransferDataAvailable reuses
		/// the send delegate type. They do not use the transfer-specific event types.
		/// </summary>
		public event TSBReceiveEvent OnTransferDataNeeded
		{
			add
			{
				FOnTransferDataNeeded = (TSBReceiveEvent)Delegate.Combine(FOnTransferDataNeeded, value);
			}
			remove
			{
				FOnTransferDataNeeded = (TSBReceiveEvent)Delegate.Remove(FOnTransferDataNeeded, value);
			}
		}

		public event TSBSendEvent OnTransferDataAvailable
		{
			add
			{
				FOnTransferDataAvailable = (TSBSendEvent)Delegate.Combine(FOnTransferDataAvailable, value);
			}
			remove
			{
				FOnTransferDataAvailable = (TSBSendEvent)Delegate.Remove(FOnTransferDataAvailable, value);
			}
		}

		public event TSBFTPSServerTransferProgressEvent OnTransferProgress
		{
			add
			{
				FOnTransferProgress = (TSBFTPSServerTransferProgressEvent)Delegate.Combine(FOnTransferProgress, value);
			}
			remove
			{
				FOnTransferProgress = (TSBFTPSServerTransferProgressEvent)Delegate.Remove(FOnTransferProgress, value);
			}
		}

		/// <summary>
		/// OnTransferCompleted, OnAbortTransfer and OnClose are plain TNotifyEvent events, each
		/// with its own field.
		/// </summary>
		public event TNotifyEvent OnTransferCompleted
		{
			add
			{
				FOnTransferCompleted = (TNotifyEvent)Delegate.Combine(FOnTransferCompleted, value);
			}
			remove
			{
				FOnTransferCompleted = (TNotifyEvent)Delegate.Remove(FOnTransferCompleted, value);
			}
		}

		public event TNotifyEvent OnAbortTransfer
		{
			add
			{
				FOnAbortTransfer = (TNotifyEvent)Delegate.Combine(FOnAbortTransfer, value);
			}
			remove
			{
				FOnAbortTransfer = (TNotifyEvent)Delegate.Remove(FOnAbortTransfer, value);
			}
		}

		public event TNotifyEvent OnClose
		{
			add
			{
				FOnClose = (TNotifyEvent)Delegate.Combine(FOnClose, value);
			}
			remove
			{
				FOnClose = (TNotifyEvent)Delegate.Remove(FOnClose, value);
			}
		}

		/// <summary>
		/// These three command events have distinct delegate types and fields: one for receiving a
		/// command, one for an unhandled command, and one for a processed command.
		/// </summary>
		public event TSBFTPSServerCommandReceivedEvent OnCommandReceived
		{
			add
			{
				FOnCommandReceived = (TSBFTPSServerCommandReceivedEvent)Delegate.Combine(FOnCommandReceived, value);
			}
			remove
			{
				FOnCommandReceived = (TSBFTPSServerCommandReceivedEvent)Delegate.Remove(FOnCommandReceived, value);
			}
		}

		public event TSBFTPSServerCommandUnhandledEvent OnCommandUnhandled
		{
			add
			{
				FOnCommandUnhandled = (TSBFTPSServerCommandUnhandledEvent)Delegate.Combine(FOnCommandUnhandled, value);
			}
			remove
			{
				FOnCommandUnhandled = (TSBFTPSServerCommandUnhandledEvent)Delegate.Remove(FOnCommandUnhandled, value);
			}
		}

		public event TSBFTPSServerCommandProcessedEvent OnCommandProcessed
		{
			add
			{
				FOnCommandProcessed = (TSBFTPSServerCommandProcessedEvent)Delegate.Combine(FOnCommandProcessed, value);
			}
			remove
			{
				FOnCommandProcessed = (TSBFTPSServerCommandProcessedEvent)Delegate.Remove(FOnCommandProcessed, value);
			}
		}

		public event TSBFTPSServerBeforeSendReplyEvent OnBeforeSendReply
		{
			add
			{
				FOnBeforeSendReply = (TSBFTPSServerBeforeSendReplyEvent)Delegate.Combine(FOnBeforeSendReply, value);
			}
			remove
			{
				FOnBeforeSendReply = (TSBFTPSServerBeforeSendReplyEvent)Delegate.Remove(FOnBeforeSendReply, value);
			}
		}

		public event TSBFTPSServerUsernameReceivedEvent OnUsernameReceived
		{
			add
			{
				FOnUsernameReceived = (TSBFTPSServerUsernameReceivedEvent)Delegate.Combine(FOnUsernameReceived, value);
			}
			remove
			{
				FOnUsernameReceived = (TSBFTPSServerUsernameReceivedEvent)Delegate.Remove(FOnUsernameReceived, value);
			}
		}

		public event TSBFTPSServerPasswordAuthEvent OnPasswordAuth
		{
			add
			{
				FOnPasswordAuth = (TSBFTPSServerPasswordAuthEvent)Delegate.Combine(FOnPasswordAuth, value);
			}
			remove
			{
				FOnPasswordAuth = (TSBFTPSServerPasswordAuthEvent)Delegate.Remove(FOnPasswordAuth, value);
			}
		}

		/// <summary>
		/// OnWorkingDirectoryRequest, OnMakeDirectoryRequest, OnRemoveDirectoryRequest,
		/// OnChangeDirectoryRequest and OnFileListRequest share TSBFTPSServerDirectoryRequestEvent
		/// but keep separate fields. A handler added to one is not called for the others.
		/// </summary>
		public event TSBFTPSServerDirectoryRequestEvent OnWorkingDirectoryRequest
		{
			add
			{
				FOnWorkingDirectoryRequest = (TSBFTPSServerDirectoryRequestEvent)Delegate.Combine(FOnWorkingDirectoryRequest, value);
			}
			remove
			{
				FOnWorkingDirectoryRequest = (TSBFTPSServerDirectoryRequestEvent)Delegate.Remove(FOnWorkingDirectoryRequest, value);
			}
		}

		public event TSBFTPSServerDirectoryRequestEvent OnMakeDirectoryRequest
		{
			add
			{
				FOnMakeDirectoryRequest = (TSBFTPSServerDirectoryRequestEvent)Delegate.Combine(FOnMakeDirectoryRequest, value);
			}
			remove
			{
				FOnMakeDirectoryRequest = (TSBFTPSServerDirectoryRequestEvent)Delegate.Remove(FOnMakeDirectoryRequest, value);
			}
		}

		public event TSBFTPSServerDirectoryRequestEvent OnRemoveDirectoryRequest
		{
			add
			{
				FOnRemoveDirectoryRequest = (TSBFTPSServerDirectoryRequestEvent)Delegate.Combine(FOnRemoveDirectoryRequest, value);
			}
			remove
			{
				FOnRemoveDirectoryRequest = (TSBFTPSServerDirectoryRequestEvent)Delegate.Remove(FOnRemoveDirectoryRequest, value);
			}
		}

		public event TSBFTPSServerRestartTransferRequestEvent OnRestartTransferRequest
		{
			add
			{
				FOnRestartTransferRequest = (TSBFTPSServerRestartTransferRequestEvent)Delegate.Combine(FOnRestartTransferRequest, value);
			}
			remove
			{
				FOnRestartTransferRequest = (TSBFTPSServerRestartTransferRequestEvent)Delegate.Remove(FOnRestartTransferRequest, value);
			}
		}

		public event TSBFTPSServerDirectoryRequestEvent OnChangeDirectoryRequest
		{
			add
			{
				FOnChangeDirectoryRequest = (TSBFTPSServerDirectoryRequestEvent)Delegate.Combine(FOnChangeDirectoryRequest, value);
			}
			remove
			{
				FOnChangeDirectoryRequest = (TSBFTPSServerDirectoryRequestEvent)Delegate.Remove(FOnChangeDirectoryRequest, value);
			}
		}

		public event TSBFTPSServerDataPortChangeEvent OnDataPortChange
		{
			add
			{
				FOnDataPortChange = (TSBFTPSServerDataPortChangeEvent)Delegate.Combine(FOnDataPortChange, value);
			}
			remove
			{
				FOnDataPortChange = (TSBFTPSServerDataPortChangeEvent)Delegate.Remove(FOnDataPortChange, value);
			}
		}

		public event TSBFTPSServerPassiveModeRequestEvent OnPassiveModeRequest
		{
			add
			{
				FOnPassiveModeRequest = (TSBFTPSServerPassiveModeRequestEvent)Delegate.Combine(FOnPassiveModeRequest, value);
			}
			remove
			{
				FOnPassiveModeRequest = (TSBFTPSServerPassiveModeRequestEvent)Delegate.Remove(FOnPassiveModeRequest, value);
			}
		}

		public event TSBFTPSServerDataConnectionNeededEvent OnDataConnectionNeeded
		{
			add
			{
				FOnDataConnectionNeeded = (TSBFTPSServerDataConnectionNeededEvent)Delegate.Combine(FOnDataConnectionNeeded, value);
			}
			remove
			{
				FOnDataConnectionNeeded = (TSBFTPSServerDataConnectionNeededEvent)Delegate.Remove(FOnDataConnectionNeeded, value);
			}
		}

		public event TSBFTPSServerDataConnectionCloseEvent OnDataConnectionClose
		{
			add
			{
				FOnDataConnectionClose = (TSBFTPSServerDataConnectionCloseEvent)Delegate.Combine(FOnDataConnectionClose, value);
			}
			remove
			{
				FOnDataConnectionClose = (TSBFTPSServerDataConnectionCloseEvent)Delegate.Remove(FOnDataConnectionClose, value);
			}
		}

		public event TSBFTPSServerDirectoryRequestEvent OnFileListRequest
		{
			add
			{
				FOnFileListRequest = (TSBFTPSServerDirectoryRequestEvent)Delegate.Combine(FOnFileListRequest, value);
			}
			remove
			{
				FOnFileListRequest = (TSBFTPSServerDirectoryRequestEvent)Delegate.Remove(FOnFileListRequest, value);
			}
		}

		public event TSBFTPSServerFileListItemRequestEvent OnFileListItemRequest
		{
			add
			{
				FOnFileListItemRequest = (TSBFTPSServerFileListItemRequestEvent)Delegate.Combine(FOnFileListItemRequest, value);
			}
			remove
			{
				FOnFileListItemRequest = (TSBFTPSServerFileListItemRequestEvent)Delegate.Remove(FOnFileListItemRequest, value);
			}
		}

		public event TNotifyEvent OnFileListCompleted
		{
			add
			{
				FOnFileListCompleted = (TNotifyEvent)Delegate.Combine(FOnFileListCompleted, value);
			}
			remove
			{
				FOnFileListCompleted = (TNotifyEvent)Delegate.Remove(FOnFileListCompleted, value);
			}
		}

		/// <summary>
		/// OnFileRetrieveRequest, OnFileStoreRequest, OnFileAppendRequest and OnFileRemoveRequest
		/// share TSBFTPSServerFileRequestEvent, each with its own backing field.
		/// </summary>
		public event TSBFTPSServerFileRequestEvent OnFileRetrieveRequest
		{
			add
			{
				FOnFileRetrieveRequest = (TSBFTPSServerFileRequestEvent)Delegate.Combine(FOnFileRetrieveRequest, value);
			}
			remove
			{
				FOnFileRetrieveRequest = (TSBFTPSServerFileRequestEvent)Delegate.Remove(FOnFileRetrieveRequest, value);
			}
		}

		public event TSBFTPSServerFileAllocateEvent OnFileAllocate
		{
			add
			{
				FOnFileAllocate = (TSBFTPSServerFileAllocateEvent)Delegate.Combine(FOnFileAllocate, value);
			}
			remove
			{
				FOnFileAllocate = (TSBFTPSServerFileAllocateEvent)Delegate.Remove(FOnFileAllocate, value);
			}
		}

		public event TSBFTPSServerFileRequestEvent OnFileStoreRequest
		{
			add
			{
				FOnFileStoreRequest = (TSBFTPSServerFileRequestEvent)Delegate.Combine(FOnFileStoreRequest, value);
			}
			remove
			{
				FOnFileStoreRequest = (TSBFTPSServerFileRequestEvent)Delegate.Remove(FOnFileStoreRequest, value);
			}
		}

		public event TSBFTPSServerFileRequestEvent OnFileAppendRequest
		{
			add
			{
				FOnFileAppendRequest = (TSBFTPSServerFileRequestEvent)Delegate.Combine(FOnFileAppendRequest, value);
			}
			remove
			{
				FOnFileAppendRequest = (TSBFTPSServerFileRequestEvent)Delegate.Remove(FOnFileAppendRequest, value);
			}
		}

		public event TSBFTPSServerFileInfoNeededEvent OnFileInfoNeeded
		{
			add
			{
				FOnFileInfoNeeded = (TSBFTPSServerFileInfoNeededEvent)Delegate.Combine(FOnFileInfoNeeded, value);
			}
			remove
			{
				FOnFileInfoNeeded = (TSBFTPSServerFileInfoNeededEvent)Delegate.Remove(FOnFileInfoNeeded, value);
			}
		}

		public event TSBFTPSServerFileRequestEvent OnFileRemoveRequest
		{
			add
			{
				FOnFileRemoveRequest = (TSBFTPSServerFileRequestEvent)Delegate.Combine(FOnFileRemoveRequest, value);
			}
			remove
			{
				FOnFileRemoveRequest = (TSBFTPSServerFileRequestEvent)Delegate.Remove(FOnFileRemoveRequest, value);
			}
		}

		public event TSBFTPSServerFileRenameRequestEvent OnFileRenameRequest
		{
			add
			{
				FOnFileRenameRequest = (TSBFTPSServerFileRenameRequestEvent)Delegate.Combine(FOnFileRenameRequest, value);
			}
			remove
			{
				FOnFileRenameRequest = (TSBFTPSServerFileRenameRequestEvent)Delegate.Remove(FOnFileRenameRequest, value);
			}
		}

		public event TSBFTPSServerInformationRequestEvent OnStatusRequest
		{
			add
			{
				FOnStatusRequest = (TSBFTPSServerInformationRequestEvent)Delegate.Combine(FOnStatusRequest, value);
			}
			remove
			{
				FOnStatusRequest = (TSBFTPSServerInformationRequestEvent)Delegate.Remove(FOnStatusRequest, value);
			}
		}

		/// <summary>
		/// The public event name and its backing field differ here: OnVirtualHostRequest stores its
		/// handlers in FOnHostRequest.
		/// </summary>
		public event TSBFTPSServerHostRequestEvent OnVirtualHostRequest
		{
			add
			{
				FOnHostRequest = (TSBFTPSServerHostRequestEvent)Delegate.Combine(FOnHostRequest, value);
			}
			remove
			{
				FOnHostRequest = (TSBFTPSServerHostRequestEvent)Delegate.Remove(FOnHostRequest, value);
			}
		}

		public event TSBFTPSServerEstablishSecureConnectionEvent OnEstablishSecureConnection
		{
			add
			{
				FOnEstablishSecureConnection = (TSBFTPSServerEstablishSecureConnectionEvent)Delegate.Combine(FOnEstablishSecureConnection, value);
			}
			remove
			{
				FOnEstablishSecureConnection = (TSBFTPSServerEstablishSecureConnectionEvent)Delegate.Remove(FOnEstablishSecureConnection, value);
			}
		}

		public event TSBFTPSServerExtPassiveModeRequestEvent OnExtPassiveModeRequest
		{
			add
			{
				FOnExtPassiveModeRequest = (TSBFTPSServerExtPassiveModeRequestEvent)Delegate.Combine(FOnExtPassiveModeRequest, value);
			}
			remove
			{
				FOnExtPassiveModeRequest = (TSBFTPSServerExtPassiveModeRequestEvent)Delegate.Remove(FOnExtPassiveModeRequest, value);
			}
		}

		public event TSBFTPSServerSiteCommandEvent OnSiteCommand
		{
			add
			{
				FOnSiteCommand = (TSBFTPSServerSiteCommandEvent)Delegate.Combine(FOnSiteCommand, value);
			}
			remove
			{
				FOnSiteCommand = (TSBFTPSServerSiteCommandEvent)Delegate.Remove(FOnSiteCommand, value);
			}
		}

		public event TSBFTPSServerCertificateValidateEvent OnCertificateValidate
		{
			add
			{
				FOnCertificateValidate = (TSBFTPSServerCertificateValidateEvent)Delegate.Combine(FOnCertificateValidate, value);
			}
			remove
			{
				FOnCertificateValidate = (TSBFTPSServerCertificateValidateEvent)Delegate.Remove(FOnCertificateValidate, value);
			}
		}

		/// <summary>
		/// OnRemoteSign and OnRemoteDecrypt use delegate types from SBSSLCommon rather than
		/// FTPS-specific ones, and follow the same Combine/Remove pattern.
		/// </summary>
		public event TSBSSLRemoteSignEvent OnRemoteSign
		{
			add
			{
				FOnRemoteSign = (TSBSSLRemoteSignEvent)Delegate.Combine(FOnRemoteSign, value);
			}
			remove
			{
				FOnRemoteSign = (TSBSSLRemoteSignEvent)Delegate.Remove(FOnRemoteSign, value);
			}
		}

		public event TSBSSLRemoteDecryptEvent OnRemoteDecrypt
		{
			add
			{
				FOnRemoteDecrypt = (TSBSSLRemoteDecryptEvent)Delegate.Combine(FOnRemoteDecrypt, value);
			}
			remove
			{
				FOnRemoteDecrypt = (TSBSSLRemoteDecryptEvent)Delegate.Remove(FOnRemoteDecrypt, value);
			}
		}
		/* manual properties:end */
	}
}
