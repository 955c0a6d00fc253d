/*
 * Bridges the FTPS server's control and data channels to two SSL server objects and holds the TLS
 * settings and lifecycle. Each SSL event handler checks whether the sender is the control-channel
 * or the data-channel SSL server and routes bytes into different spools. Decrypted control data
 * goes to FCommandSpool and encrypted control output to FReplySpool. Data-channel traffic moves
 * through FDataInSpool, FDataInSSLSpool and FDataOutSSLSpool, each with a separate used-length
 * counter. TLS options are stored on the template FTplServer, which Open hands to the
 * control-channel SSL server. Open must succeed before Close, and Close frees both SSL servers and
 * raises OnClose.
 */
using System;

using SBX509;
using SBSSLCommon;
using SBPublicKeyCrypto;
using SBUtils;
using SBBaseClasses;
using SBStrUtils;
using SBBufferUtils;
using SBSessionPool;
using SBRandom;
namespace SBFTPSServer
{
	public partial class TElFTPSServer : SBBaseClasses.TSBControlBase
	{
		/// <summary>
		/// Receives decrypted bytes from an SSL server. A null Buffer counts as zero bytes
		/// throughout. Control data grows FCommandSpool by exactly the new length. Data-channel
		/// bytes are appended after the used part of FDataInSpool.
		/// </summary>
		protected internal void HandleSSLServerData(object Sender, byte[] Buffer)
		{
			int OldLength;
			int SavedLength;
			if (Sender == FCmdSSLServer)
			{
				if (((SBDumper.__Global.Dumper() != null)) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				{
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerData", "Buffer:");
					SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerData", Buffer, 0, (Buffer != null) ? (Buffer.Length) : (0));
				}
				// FCommandSpool has no separate length counter, so its array length is its used
				// size. The new bytes go at offset OldLength, e.g. 10 spooled plus 5 new gives
				// length 15 and a copy at offset 10.
				OldLength = (FCommandSpool != null) ? (FCommandSpool.Length) : (0);
				SavedLength = (int)(OldLength + ((Buffer != null) ? (Buffer.Length) : (0)));
				SBUtils.__Global.SetLength(ref FCommandSpool, SavedLength);
				SBBufferUtils.__Global.SBMove(Buffer, 0, FCommandSpool, SavedLength - ((Buffer != null) ? (Buffer.Length) : (0)),
					((Buffer != null) ? (Buffer.Length) : (0)));
			}
			else
				if (Sender == FDataSSLServer)
			{
				if (((SBDumper.__Global.Dumper() != null)) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				{
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerData", "Buffer:");
					SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerData", Buffer, 0, (Buffer != null) ? (Buffer.Length) : (0));
				}
				// FDataInSpool is over-allocated, and FDataInSpoolLen marks how much of it is in
				// use. Example: used 100, buffer 50, capacity 263168 gives SavedLength 150, no
				// growth, and a copy at offset 100.
				SavedLength = (int)(FDataInSpoolLen + ((Buffer != null) ? (Buffer.Length) : (0)));
				// The array only grows when the data would not fit. It grows to whichever is
				// larger: the needed size, or the old size plus 16384. Example: capacity 200 and
				// need 300 grows it to max(300, 16584) = 16584.
				if (((FDataInSpool != null) ? (FDataInSpool.Length) : (0)) < SavedLength)
					SBUtils.__Global.SetLength(ref FDataInSpool, (int)SBUtils.__Global.Max(SavedLength, ((FDataInSpool != null) ? (FDataInSpool.Length) : (0)) + 16384));
				FDataInSpoolLen = SavedLength;
				SBBufferUtils.__Global.SBMove(Buffer, 0, FDataInSpool, SavedLength - ((Buffer != null) ? (Buffer.Length) : (0)),
					((Buffer != null) ? (Buffer.Length) : (0)));
			}
		}

		/// <summary>
		/// Supplies raw bytes for an SSL server to decrypt. Control bytes come straight from the
		/// user's FOnCmdReceive handler, capped at MaxSize. Data-channel bytes are taken from
		/// FDataInSSLSpool. For any other sender, Written is 0.
		/// </summary>
		protected internal void HandleSSLServerReceive(object Sender, ref byte[] Buffer, int MaxSize, out int Written)
		{
			int Count;
			if (Sender == FCmdSSLServer)
			{
				Count = MaxSize;
				FOnCmdReceive(this, ref Buffer, Count, out Written);
				if (((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) &&
					(Count > 0))
				{
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerReceive", "Received raw (SSL) CMD data: " + SBStrUtils.__Global.IntToStr(Count) + " bytes");
					SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerReceive", Buffer, 0, Count);
				}
			}
			else
				if (Sender == FDataSSLServer)
			{
				// Takes at most MaxSize bytes. Example: 1000 spooled and MaxSize 300 gives Count
				// 300, and the remaining 700 bytes move to the front.
				if (MaxSize > FDataInSSLSpoolLen)
					Count = FDataInSSLSpoolLen;
				else
					Count = MaxSize;
				SBBufferUtils.__Global.SBMove(FDataInSSLSpool, 0, Buffer, 0, Count);
				// The leftover bytes are shifted to offset 0, so the next call always reads from
				// the start of the spool. When everything was taken, no move is needed.
				if (Count < FDataInSSLSpoolLen)
					SBBufferUtils.__Global.SBMove(FDataInSSLSpool, Count, FDataInSSLSpool, 0, FDataInSSLSpoolLen - Count);
				FDataInSSLSpoolLen -= Count;
				Written = Count;
			}
			else
			{
				Written = 0;
			}
		}

		/// <summary>
		/// Collects encrypted output from an SSL server. Control output is appended to FReplySpool,
		/// growing it by exactly the new length. Data output is appended after the used part of
		/// FDataOutSSLSpool, with the same grow rule of the larger of the need or old size plus
		/// 16384.
		/// </summary>
		protected internal void HandleSSLServerSend(object Sender, byte[] Buffer)
		{
			int OldLength;
			int SavedLength;
			if (Sender == FCmdSSLServer)
			{
				if (((SBDumper.__Global.Dumper() != null)) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				{
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerSend", "Buffer:");
					SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerSend", Buffer, 0, (Buffer != null) ? (Buffer.Length) : (0));
				}
				// As with FCommandSpool, the array length of FReplySpool is its used size, so new
				// bytes always land at its old end.
				OldLength = (FReplySpool != null) ? (FReplySpool.Length) : (0);
				SavedLength = (int)(OldLength + ((Buffer != null) ? (Buffer.Length) : (0)));
				SBUtils.__Global.SetLength(ref FReplySpool, SavedLength);
				SBBufferUtils.__Global.SBMove(Buffer, 0, FReplySpool, SavedLength - ((Buffer != null) ? (Buffer.Length) : (0)),
					((Buffer != null) ? (Buffer.Length) : (0)));
			}
			else if (Sender == FDataSSLServer)
			{
				if (((SBDumper.__Global.Dumper() != null)) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				{
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerSend", "Buffer:");
					SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerSend", Buffer, 0, (Buffer != null) ? (Buffer.Length) : (0));
				}
				// FDataOutSSLSpoolLen is only raised after the copy. SavedLength already holds the
				// end offset, so the destination is SavedLength minus the buffer length.
				SavedLength = (int)(FDataOutSSLSpoolLen + ((Buffer != null) ? (Buffer.Length) : (0)));
				if (((FDataOutSSLSpool != null) ? (FDataOutSSLSpool.Length) : (0)) < SavedLength)
					SBUtils.__Global.SetLength(ref FDataOutSSLSpool, (int)SBUtils.__Global.Max(SavedLength, ((FDataOutSSLSpool != null) ? (FDataOutSSLSpool.Length) : (0)) + 16384));
				SBBufferUtils.__Global.SBMove(Buffer, 0, FDataOutSSLSpool, SavedLength - ((Buffer != null) ? (Buffer.Length) : (0)),
					((Buffer != null) ? (Buffer.Length) : (0)));
				FDataOutSSLSpoolLen = SavedLength;
			}
		}

		/// <summary>
		/// Runs when an SSL handshake completes. For the control channel, anything already in
		/// FReplySSLSpool is pushed through the SSL server and the spool is emptied. For the data
		/// channel, the data-channel status is marked connected.
		/// </summary>
		protected internal void HandleSSLServerOpenConnection(object Sender)
		{
			// The control branch needs a non-empty FReplySSLSpool. A control connection with
			// nothing spooled falls through to the data test, which fails, so nothing happens.
			if ((Sender == FCmdSSLServer) && (((FReplySSLSpool != null) ? (FReplySSLSpool.Length) : (0)) > 0))
			{
				if (((SBDumper.__Global.Dumper() != null)) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerOpenConnection", "SSL connection for CMD established, spooled data " + SBStrUtils.__Global.IntToStr(((FReplySSLSpool != null) ? (FReplySSLSpool.Length) : (0))));
				FCmdSSLServer.SendData(FReplySSLSpool);
				// The spool is emptied after SendData, so the same bytes are not sent again on a
				// later open event.
				SBUtils.__Global.SetLength(ref FReplySSLSpool, 0);
			}
			else
				if (Sender == FDataSSLServer)
			{
				if (((SBDumper.__Global.Dumper() != null)) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerOpenConnection", "SSL connection for CMD established");
				FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisConnected;
			}
		}

		/// <summary>
		/// Records SSL shutdowns. A control-channel close sets FControlChannelClosed unless
		/// FClearingControlChannel is set. A data-channel close only changes the status while
		/// encrypted output is still pending in FDataOutSSLSpool. With nothing pending, the status
		/// is left as it was.
		/// </summary>
		protected internal void HandleSSLServerCloseConnection(object Sender, SBUtils.TSBCloseReason CloseReason)
		{
			if (Sender == FCmdSSLServer)
			{
				if (((SBDumper.__Global.Dumper() != null)) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerCloseConnection", "SSL connection for CMD closed");
				if (!FClearingControlChannel)
					FControlChannelClosed = true;
			}
			else
				if (Sender == FDataSSLServer && (FDataOutSSLSpoolLen > 0))
			{
				if (((SBDumper.__Global.Dumper() != null)) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerCloseConnection", "SSL connection for Data closed");
				FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisShuttingDownSSL;
			}
		}

		/// <summary>
		/// Control-channel certificate check. It forwards to FOnCertificateValidate with false as
		/// the third argument. With no handler assigned, it throws error 73740, so a client
		/// certificate is never accepted silently.
		/// </summary>
		protected internal void HandleSSLServerCertificateValidate(object Sender, SBX509.TElX509Certificate X509Certificate,
			ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			if (FOnCertificateValidate != null)
				FOnCertificateValidate(Sender, X509Certificate, false, ref Validity, ref Reason);
			else
				throw new SBSSLCommon.EElSecureServerError(73740,
					"Certificate validation handler is not assigned. Please handle the OnCertificateValidate event and implement proper certificate validation code there.");
		}

		/// <summary>
		/// Same as the control-channel version, but it passes true as the third argument, so a
		/// single user handler can tell the two channels apart.
		/// </summary>
		protected internal void HandleDataSSLServerCertificateValidate(object Sender, SBX509.TElX509Certificate X509Certificate,
			ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			if (FOnCertificateValidate != null)
				FOnCertificateValidate(Sender, X509Certificate, true, ref Validity, ref Reason);
			else
				throw new SBSSLCommon.EElSecureServerError(73740,
					"Certificate validation handler is not assigned. Please handle the OnCertificateValidate event and implement proper certificate validation code there.");
		}

		/// <summary>
		/// Forwards a remote signing request with this FTPS server as the sender instead of the SSL
		/// server. With no handler, SignedHash is left unchanged.
		/// </summary>
		protected internal void HandleSSLServerRemoteSign(object Sender, SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial,
			SBPublicKeyCrypto.TElPublicKeyCrypto Crypto, byte[] Hash, ref byte[] SignedHash)
		{
			if (FOnRemoteSign != null)
				FOnRemoteSign(this, KeyMaterial, Crypto, Hash, ref SignedHash);
		}

		/// <summary>
		/// Forwards a remote decryption request with this FTPS server as the sender. With no
		/// handler, DecryptedData is left unchanged.
		/// </summary>
		protected internal void HandleSSLServerRemoteDecrypt(object Sender, SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial,
			SBPublicKeyCrypto.TElPublicKeyCrypto Crypto, byte[] Data, ref byte[] DecryptedData)
		{
			if (FOnRemoteDecrypt != null)
				FOnRemoteDecrypt(this, KeyMaterial, Crypto, Data, ref DecryptedData);
		}

		/// <summary>
		/// Maps a file-system result code to an FTP reply code: 0 becomes 250 (success), listed
		/// codes become 5xx (permanent) or 450 (transient), and any unlisted code becomes 450.
		/// Example: 103504 gives 553, and an unknown 999 gives 450.
		/// </summary>
		protected internal int VFSCodeToFTPCode(int Code)
		{
			switch (Code)
			{
				case 0:
					return 250;
				case 103426:
					return 550;
				case 103427:
					return 550;
				case 103429:
					return 550;
				case 103443:
					return 450;
				case 103447:
					return 450;
				case 103474:
					return 450;
				case 103511:
					return 504;
				case 104536:
					return 450;
				case 104448:
					return 450;
				case 103504:
					return 553;
				default:
					return 450;
			}
		}

		/// <summary>
		/// The cipher-suite, compression, version and authentication accessors below all read or
		/// write the template FTplServer, not a live connection. Open passes that template to
		/// AssignFromTemplate when it creates the control-channel SSL server.
		/// </summary>
		public bool GetCipherSuite(short Index)
		{
			return FTplServer[Index];
		}

		public void SetCipherSuite(short Index, bool Value)
		{
			FTplServer[Index] = Value;
		}

		public int GetCipherSuitePriority(short Index)
		{
			return FTplServer.get_CipherSuitePriorities(Index);
		}

		public void SetCipherSuitePriority(short Index, int Value)
		{
			FTplServer.set_CipherSuitePriorities(Index, Value);
		}

		public bool GetCompressionAlgorithms(short Index)
		{
			return FTplServer.get_CompressionAlgorithms(Index);
		}

		public void SetCompressionAlgorithms(short Index, bool Value)
		{
			FTplServer.set_CompressionAlgorithms(Index, Value);
		}

		public short GetVersions()
		{
			return FTplServer.Versions;
		}

		public void SetVersions(short Value)
		{
			FTplServer.Versions = Value;
		}

		public bool GetClientAuthentication()
		{
			return FTplServer.ClientAuthentication;
		}

		public void SetClientAuthentication(bool Value)
		{
			FTplServer.ClientAuthentication = Value;
		}

		public SBSSLServer.TSBAuthenticationLevel GetAuthenticationLevel()
		{
			return FTplServer.AuthenticationLevel;
		}

		public void SetAuthenticationLevel(SBSSLServer.TSBAuthenticationLevel Value)
		{
			FTplServer.AuthenticationLevel = Value;
		}

		public bool GetForceCertificateChain()
		{
			return FTplServer.ForceCertificateChain;
		}

		public void SetForceCertificateChain(bool Value)
		{
			FTplServer.ForceCertificateChain = Value;
		}

		public SBCustomCertStorage.TElCustomCertStorage GetCertStorage()
		{
			return FTplServer.CertStorage;
		}

		public void SetCertStorage(SBCustomCertStorage.TElCustomCertStorage Value)
		{
			FTplServer.CertStorage = Value;
		}

		public SBCustomCertStorage.TElCustomCertStorage GetClientCertStorage()
		{
			return FTplServer.ClientCertStorage;
		}

		public void SetClientCertStorage(SBCustomCertStorage.TElCustomCertStorage Value)
		{
			FTplServer.ClientCertStorage = Value;
		}

		public SBSessionPool.TElSessionPool GetSessionPool()
		{
			return FTplServer.SessionPool;
		}

		public void SetSessionPool(SBSessionPool.TElSessionPool Value)
		{
			FTplServer.SessionPool = Value;
		}

		/// <summary>
		/// There is only a getter. Callers change the remote signing settings on the returned
		/// object itself, and Open reads its CertificateIndex.
		/// </summary>
		public SBSSLCommon.TElSSLRemoteSigningParams GetRemoteSigningParams()
		{
			return FTplServer.RemoteSigningParams;
		}

		/// <summary>
		/// The live control-channel values come from FCmdSSLServer. When it does not exist, the
		/// fallback is 0, or 1 for the version, or null for connection info.
		/// </summary>
		public short GetControlChannelSSLCompressionAlgorithm()
		{
			return (FCmdSSLServer != null) ? (FCmdSSLServer.CompressionAlgorithm) : ((short)0);
		}

		public short GetControlChannelSSLCipherSuite()
		{
			return (FCmdSSLServer != null) ? (FCmdSSLServer.CipherSuite) : ((short)0);
		}

		public short GetControlChannelSSLVersion()
		{
			return (FCmdSSLServer != null) ? (FCmdSSLServer.CurrentVersion) : ((short)1);
		}

		public SBSSLCommon.TElSSLConnectionInfo GetControlChannelSSLConnectionInfo()
		{
			return (FCmdSSLServer != null) ? (FCmdSSLServer.ConnectionInfo) : (null);
		}

		/// <summary>
		/// The live data-channel values come from FDataSSLServer, with the same fallbacks as the
		/// control-channel getters when it is null.
		/// </summary>
		public short GetDataChannelSSLCompressionAlgorithm()
		{
			return (FDataSSLServer != null) ? (FDataSSLServer.CompressionAlgorithm) : ((short)0);
		}

		public short GetDataChannelSSLCipherSuite()
		{
			return (FDataSSLServer != null) ? (FDataSSLServer.CipherSuite) : ((short)0);
		}

		public short GetDataChannelSSLVersion()
		{
			return (FDataSSLServer != null) ? (FDataSSLServer.CurrentVersion) : ((short)1);
		}

		public SBSSLCommon.TElSSLConnectionInfo GetDataChannelSSLConnectionInfo()
		{
			return (FDataSSLServer != null) ? (FDataSSLServer.ConnectionInfo) : (null);
		}

		/// <summary>
		/// Sets every field to its starting state. AOwner is not used in the body. The four SSL and
		/// plain data spools and FTransferSpool start at 262144 + 1024 = 263168 bytes. FTmpBuffer
		/// and FDataBlock start at 262144, which matches FTransferBlockSize. The command and reply
		/// spools start empty.
		/// </summary>
		public TElFTPSServer(SBBaseClasses.TSBComponentBase AOwner)
		{
			FDisposed = false;
			FActive = false;
			FPassiveMode = false;
			FExtPassiveOnly = false;
			SBUtils.__Global.SetLength(ref FCommandSpool, 0);
			SBUtils.__Global.SetLength(ref FReplySpool, 0);
			SBUtils.__Global.SetLength(ref FDataInSpool, 262144 + 1024);
			FDataInSpoolLen = 0;
			SBUtils.__Global.SetLength(ref FDataOutSpool, 262144 + 1024);
			FDataOutSpoolLen = 0;
			SBUtils.__Global.SetLength(ref FDataInSSLSpool, 262144 + 1024);
			FDataInSSLSpoolLen = 0;
			SBUtils.__Global.SetLength(ref FDataOutSSLSpool, 262144 + 1024);
			FDataOutSSLSpoolLen = 0;
			SBUtils.__Global.SetLength(ref FTransferSpool, 262144 + 1024);
			FTransferSpoolLen = 0;
			SBUtils.__Global.SetLength(ref FTmpBuffer, 262144);
			SBUtils.__Global.SetLength(ref FDataBlock, 262144);
			FUsername = "";
			FSystemType = "WINDOWS";
			FLastCommand = "";
			FLastTransferCommand = "";
			FRenameFrom = "";
			FASCIIMode = true;
			FDownloadInProgress = false;
			FUploadInProgress = false;
			FTransferBlockSize = 262144;
			FTransferListItems = 64;
			FWasRNFR = false;
			FImplicitSSL = false;
			// 63 has the bit with value 2 set, which is the bit Open tests before starting
			// implicit SSL on the control channel.
			FSecurityOptions = 63;
			FControlChannelEncrypted = false;
			FClearingControlChannel = false;
			FDataChannelEncrypted = false;
			FEncryptDataChannel = false;
			FControlChannelClosed = false;
			FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisNotConnected;
			FCmdSSLServer = null;
			FDataSSLServer = null;
			FMLSDFileAttributes = 31;
			FTemporaryFileInfo = new TElFTPSServerFileInfo();
			// The temporary file info object takes the same attribute mask as FMLSDFileAttributes
			// from the start.
			FTemporaryFileInfo.IncludedAttributes = FMLSDFileAttributes;
			FUseUTF8 = true;
			FOnOpen = null;
			FOnCmdReceive = null;
			FOnCmdSend = null;
			FOnDataReceive = null;
			FOnDataSend = null;
			FOnTransferDataNeeded = null;
			FOnTransferDataAvailable = null;
			FOnTransferProgress = null;
			FOnAbortTransfer = null;
			FOnClose = null;
			FOnCommandReceived = null;
			FOnCommandUnhandled = null;
			FOnCommandProcessed = null;
			FOnUsernameReceived = null;
			FOnBeforeSendReply = null;
			FOnWorkingDirectoryRequest = null;
			FOnMakeDirectoryRequest = null;
			FOnRemoveDirectoryRequest = null;
			FOnRestartTransferRequest = null;
			FOnChangeDirectoryRequest = null;
			FOnDataPortChange = null;
			FOnPassiveModeRequest = null;
			FOnDataConnectionNeeded = null;
			FOnDataConnectionClose = null;
			FOnFileListRequest = null;
			FOnFileListItemRequest = null;
			FOnFileListCompleted = null;
			FOnFileRetrieveRequest = null;
			FOnFileStoreRequest = null;
			FOnFileAppendRequest = null;
			FOnFileInfoNeeded = null;
			FOnFileRemoveRequest = null;
			FOnFileRenameRequest = null;
			FOnTransferCompleted = null;
			FOnStatusRequest = null;
			FOnEstablishSecureConnection = null;
			FMessageTable = null;
			FAllocateSize = 0;
			// FTplServer is created last. It is the template that every TLS accessor relies on, so
			// those accessors need a constructed instance.
			FTplServer = new SBSSLServer.TElSSLServer();
		}

		public TElFTPSServer() : this(null)
		{
		}

		/// <summary>
		/// Closes an active session first, because Close frees the per-channel SSL servers and
		/// raises OnClose. After that, the file info object and the template are freed. FreeAndNil
		/// takes an object by ref, so each field goes through Obj and is then cast back.
		/// </summary>
		public override void Destroy()
		{
			if (FActive)
				Close();
			object Obj = FTemporaryFileInfo;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FTemporaryFileInfo = (TElFTPSServerFileInfo)Obj;
			Obj = FTplServer;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FTplServer = (SBSSLServer.TElSSLServer)Obj;
			base.Destroy();
		}

		/// <summary>
		/// Starts a session. The checks run in order: license, then the six transport and transfer
		/// handlers, then the message table, then that the session is not already active. Any
		/// failure throws before any state changes. State is then reset, implicit SSL is started if
		/// enabled, and a 220 greeting is sent.
		/// </summary>
		public void Open()
		{
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && (!(SBUtils.__Global.SwSPackageIncluded(10))))
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			if (((SBDumper.__Global.Dumper() != null)) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "Open", "Opening connection");
			if (FOnCmdReceive == null || FOnCmdSend == null)
				throw new EElFTPSServerError("Receive or send handler not set");
			if (FOnDataReceive == null || FOnDataSend == null)
				throw new EElFTPSServerError("Receive or send handler not set");
			if (FOnTransferDataNeeded == null || FOnTransferDataAvailable == null)
				throw new EElFTPSServerError("Receive or send handler not set");
			if (FMessageTable == null)
				throw new EElFTPSServerError("No message table assigned");
			if (FActive)
				throw new EElFTPSServerError("Server is already open");
			// The random generator is seeded with an empty array before any SSL server is created.
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			FControlChannelEncrypted = false;
			FClearingControlChannel = false;
			FDataChannelEncrypted = false;
			FEncryptDataChannel = false;
			FControlChannelClosed = false;
			FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisNotConnected;
			FPassiveMode = false;
			FExtPassiveOnly = false;
			SBUtils.__Global.SetLength(ref FCommandSpool, 0);
			SBUtils.__Global.SetLength(ref FReplySpool, 0);
			SBUtils.__Global.SetLength(ref FReplySSLSpool, 0);
			FDataInSpoolLen = 0;
			FDataOutSpoolLen = 0;
			FReplySent = false;
			FWasRNFR = false;
			// FActive is set before the SSL server opens and before SendReply. An exception after
			// this point leaves the session marked active, so Close is needed to reset it.
			FActive = true;
			if (((SBDumper.__Global.Dumper() != null)) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "Open", "ImplicitSSL: " + SBUtils.__Global.SBBoolToStr(FImplicitSSL));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "Open", "Encryption in SecurityOptions: " + SBUtils.__Global.SBBoolToStr(((2 & FSecurityOptions) != 0)));
			}
			// Implicit SSL starts only when FImplicitSSL is true and the bit with value 2 of
			// FSecurityOptions is set. Otherwise the control channel begins in plain text and
			// FCmdSSLServer stays null.
			if (FImplicitSSL && ((2 & FSecurityOptions) != 0))
			{
				FCmdSSLServer = new SBSSLServer.TElSSLServer(null);
				// The control-channel SSL server takes its settings from FTplServer before any
				// handlers are attached.
				FCmdSSLServer.AssignFromTemplate(FTplServer);
				FCmdSSLServer.OnReceive += new SBUtils.TSBReceiveEvent(HandleSSLServerReceive);
				FCmdSSLServer.OnSend += new SBUtils.TSBSendEvent(HandleSSLServerSend);
				FCmdSSLServer.OnData += new SBUtils.TSBDataEvent(HandleSSLServerData);
				FCmdSSLServer.OnOpenConnection += new SBUtils.TSBOpenConnectionEvent(HandleSSLServerOpenConnection);
				FCmdSSLServer.OnCloseConnection += new SBUtils.TSBCloseConnectionEvent(HandleSSLServerCloseConnection);
				FCmdSSLServer.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(HandleSSLServerCertificateValidate);
				// Remote signing is wired only when a certificate index is set and FOnRemoteSign
				// exists. The decrypt hook is attached under the same test, and its handler checks
				// FOnRemoteDecrypt for null itself.
				if ((RemoteSigningParams.CertificateIndex >= 0) && (FOnRemoteSign != null))
				{
					FCmdSSLServer.OnRemoteSign += new SBSSLCommon.TSBSSLRemoteSignEvent(HandleSSLServerRemoteSign);
					FCmdSSLServer.OnRemoteDecrypt += new SBSSLCommon.TSBSSLRemoteDecryptEvent(HandleSSLServerRemoteDecrypt);
				}
				// The user callback runs before Open, so it can still adjust this SSL server
				// instance before the handshake begins.
				if (FOnEstablishSecureConnection != null)
					FOnEstablishSecureConnection(this, FCmdSSLServer);
				FCmdSSLServer.Open();
				// The channel is marked encrypted as soon as the SSL server is opened.
				// HandleSSLServerOpenConnection later sends any data spooled in FReplySSLSpool
				// once the handshake ends.
				FControlChannelEncrypted = true;
			}
			// When GetTimeLen returns anything other than 1, the greeting in the message table is
			// overwritten with a notice that shows the remaining days.
			if (1u != SBUtils.__Global.GetTimeLen())
				FMessageTable.Greeting = string.Format("Welcome to SecureBlackbox FTP server (this is a TIME-LIMITED version that will expire in {0} days)", SBUtils.__Global.GetRemainingDays());
			if (((SBDumper.__Global.Dumper() != null)) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "Open", "Calling SendReply");
			SendReply(220, FMessageTable.Greeting, "", false);
		}

		/// <summary>
		/// Ends the session. It throws if the session was never opened. A transfer in progress is
		/// aborted and its data connection is closed first. Both SSL servers are then freed and
		/// OnClose fires last, so the handler sees the session already inactive.
		/// </summary>
		public void Close()
		{
			if (((SBDumper.__Global.Dumper() != null)) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "Close", "Closing connection");
			if (!FActive)
				throw new EElFTPSServerError("Server is not opened");
			if (TransferInProgress)
			{
				AbortTransfer();
				DataConnectionClosed(true);
			}
			FActive = false;
			FAuthenticated = false;
			object Obj;
			if (FCmdSSLServer != null)
			{
				Obj = FCmdSSLServer;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FCmdSSLServer = (SBSSLServer.TElSSLServer)Obj;
			}
			if (FDataSSLServer != null)
			{
				Obj = FDataSSLServer;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FDataSSLServer = (SBSSLServer.TElSSLServer)Obj;
			}
			if (FOnClose != null)
				FOnClose(this);
		}

		/// <summary>
		/// Asks for the data connection to end. A channel that was never connected stays
		/// fcisNotConnected, and any other status becomes fcisDisconnected. FTransferFinished is
		/// set in both cases.
		/// </summary>
		public void CloseDataConnection()
		{
			if (FDataChannelStatus != TSBFTPSInternalConnectionStatus.fcisNotConnected)
				FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisDisconnected;
			FTransferFinished = true;
		}

		/// <summary>
		/// Marks outgoing transfer data as complete. ProcessTransferData(true) runs first, and
		/// FTransferSize is then taken from FTransferProgress. That makes the size known and equal
		/// to whatever that call had counted.
		/// </summary>
		public void TransferDataFinished()
		{
			ProcessTransferData(true);
			FTransferSize = FTransferProgress;
			FTransferSizeKnown = true;
			FTransferDataFinished = true;
		}
	}
}
