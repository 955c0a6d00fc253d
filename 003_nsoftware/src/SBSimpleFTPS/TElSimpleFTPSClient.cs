/*
 * Implements an FTP client that can wrap its control channel and its data channel in SSL/TLS. The
 * control connection uses FSocket and, for TLS, FClient. Each transfer builds a new FDataSocket,
 * either by connecting out with ConnectDataViaProxy or by listening with BindData and then
 * ListenData. TuneSecureData then layers a new FDataClient over that socket, copying the control
 * client's TLS settings and optionally resuming its session. Outgoing bytes go through SendEnc,
 * which either writes to the socket directly through SendViaProxy or hands them to the matching
 * TLS client. CloseDataConnection tears down the data pair after a transfer.
 */
using System;
using System.Threading;
using System.Runtime.CompilerServices;
using System.IO;
using System.Text;
using System.Linq;
namespace SBSimpleFTPS
{
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElSimpleFTPSClient : SBSocketClient.TElBaseSocketClient
	{
		/// <summary>
		/// TLS engine for the control channel. TuneSecureData copies its settings onto each new
		/// data-channel client, and SendEnc routes control data through it once FState is non-zero.
		/// </summary>
		protected internal SBSSLClient.TElSSLClient FClient;
		/// <summary>
		/// TLS engine for the current data connection. TuneSecureData rebuilds it for every
		/// connection and CloseDataConnection frees it; it is enabled only when both UseSSL and
		/// FEncryptDataChannel are true.
		/// </summary>
		protected internal SBSSLClient.TElSSLClient FDataClient;
		/// <summary>
		/// Socket of the current data connection. ConnectDataViaProxy creates it for outbound
		/// connections and BindData for listening ones; the speed-limit setters also update it
		/// whenever it exists.
		/// </summary>
		protected internal SBSocket.TElSocket FDataSocket;
		protected internal short FFTPState;
		protected internal short FAuthCmd;
		protected internal SBSSLCommon.TSBSSLMode FSSLMode;
		protected internal int FFTPBufferSize;
		protected internal int FFTPTextBufferSize;
		protected internal int FFTPWriteBufferSize;
		protected internal bool FUseSSL;
		protected internal bool FModeZSupported;
		protected internal bool FModeZ;
		protected internal bool FModeZSet;
		protected internal bool FModeZFinalize;
		protected internal byte FZCompressionLevel;
		protected internal SBZlib.TZlibContext FZSendContext;
		protected internal SBZlib.TZlibContext FZReceiveContext;
		protected internal bool FZSendContextInitialized;
		protected internal bool FZReceiveContextInitialized;
		protected internal byte[] FZTextBuffer;
		protected internal int FZTextBufferLen;
		/// <summary>
		/// Together with FUseSSL, decides in SendEnc and TuneSecureData whether data-channel bytes
		/// go through FDataClient or straight to the socket.
		/// </summary>
		protected internal bool FEncryptDataChannel;
		protected internal bool FPassiveMode;
		protected internal string FPassword;
		protected internal string FUsername;
		protected internal string FAccountInfo;
		protected internal bool FActive;
		protected internal string FVHostName;
		protected internal short FTransferType;
		protected internal SBTypes.TSBParamQuoteMode FParamQuoteMode;
		protected internal char FParamQuoteChar;
		protected internal TElFTPProxySettings FProxySettings;
		/// <summary>
		/// Supplies the outgoing local binding in ConnectDataViaProxy and the listen port and port
		/// range in BindData.
		/// </summary>
		protected internal SBSocket.TElClientSocketBinding FDataSocketBinding;
		protected internal bool FPreserveExistingFileTimes;
		protected internal TSBFTPSTextDataEvent FOnTextDataLine;
		protected internal TSBFTPSTextDataAsStringEvent FOnTextDataLineAsString;
		protected internal TSBFTPSBinaryDataEvent FOnBinaryData;
		protected internal TSBFTPSTextDataEvent FOnControlSend;
		protected internal TSBFTPSTextDataEvent FOnControlReceive;
		protected internal TSBFTPSTextDataAsStringEvent FOnControlSendAsString;
		protected internal TSBFTPSTextDataAsStringEvent FOnControlReceiveAsString;
		protected internal SBUtils.TSBErrorEvent FOnSSLError;
		protected internal SBX509.TSBCertificateValidateEvent FOnCertificateValidate;
		protected internal SBSSLClient.TSBCertificateNeededExEvent FOnCertificateNeededEx;
		protected internal SBTypes.TSBProgressEvent FOnProgress;
		protected internal SBTypes.TSBProgressEvent FOnProgressInternal;
		protected internal TSBFTPSDataChannelSetupEvent FOnDataChannelSetup;
		protected internal SBSSLClient.TSBCertificateStatusEvent FOnCertificateStatus;
		protected internal SBSSLCommon.TSBExtensionsReceivedEvent FOnExtensionsReceived;
		protected internal SBSSLCommon.TSBExtensionsPreparedEvent FOnExtensionsPrepared;
		protected internal SBSSLClient.TSBClientKeyNeededEvent FOnKeyNeeded;
		protected internal TSBFTPSRenegotiationRequestEvent FOnRenegotiationRequest;
		protected internal TSBFTPSRemoteSignEvent FOnRemoteSign;
		protected internal SBSSLClient.TSBSSLCertValidatorPreparedEvent FOnCertValidatorPrepared;
		protected internal SBSSLClient.TSBSSLCertValidatorFinishedEvent FOnCertValidatorFinished;
		protected internal TSBFTPFileOperationEvent FOnFileOperation;
		protected internal TSBFTPFileOperationResultEvent FOnFileOperationResult;
		protected internal TSBFTPSFileNameChangeNeededEvent FOnFileNameChangeNeeded;
		protected internal TSBFTPSBeforeParseFileListEntry FOnBeforeParseFileListEntry;
		protected internal TSBFTPSAfterParseFileListEntry FOnAfterParseFileListEntry;
		protected internal SBSSLCommon.TSBTLSPrepareEvent FOnTLSPrepare;
		protected internal SBSSLCommon.TSBTLSEstablishedEvent FOnTLSEstablished;
		protected internal SBSSLCommon.TSBTLSShutdownEvent FOnTLSShutdown;
		protected internal int FListenTimeout;
		protected internal int FTransferTimeout;
		protected internal int FCtlPollInterval;
		protected internal string FLastGotString;
		protected internal string FPasvHost;
		protected internal int FPasvPort;
		protected internal bool FUseSIZECmd;
		protected internal bool FUseFEATCmd;
		protected internal bool FUseIPv6;
		protected internal System.IO.Stream FRecvStream;
		/// <summary>
		/// While this is zero, SendEnc writes control-channel bytes without TLS.
		/// </summary>
		protected internal short FState;
		protected internal byte[] FRecvBufferC;
		protected internal byte[] FRecvBufferD;
		/// <summary>
		/// The handshake wait loop in TuneSecureData stops as soon as FErrorOccuredD or
		/// FEODOccuredD becomes true; TuneSecureData clears both flags before opening the data
		/// client.
		/// </summary>
		protected internal bool FErrorOccuredC;
		protected internal bool FErrorOccuredD;
		protected internal bool FEODOccuredD;
		protected internal bool FSSLClosedGracefullyD;
		protected internal bool FIgnoreSSLClose;
		protected internal int FLastTLSError;
		/// <summary>
		/// Reply codes that ConnectDataViaProxy copies from its AcceptCodes argument before
		/// connecting; ListenData empties the list before it handles a control reply.
		/// </summary>
		protected internal short[] FAsyncCodes;
		/// <summary>
		/// Both data-connection methods zero this before the step that may record a server reply,
		/// so a non-zero value afterwards belongs to that step.
		/// </summary>
		protected internal int FAsyncReply;
		protected internal byte[] FInBuffer;
		protected internal bool FExtSIZESupported;
		protected internal bool FExtRESTSupported;
		protected internal bool FExtMLSTSupported;
		protected internal bool FExtMDTMSupported;
		protected internal bool FExtMFMTSupported;
		protected internal bool FExtXCRCSupported;
		protected internal bool FExtXMD5Supported;
		protected internal bool FExtXSHA1Supported;
		protected internal bool FExtHOSTSupported;
		protected internal bool FExtOPTSUTF8Supported;
		protected internal bool FAdjustPasvAddress;
		protected internal byte[] FZlibSpool;
		/// <summary>
		/// The data client joins and resumes the control TLS session only when this is set, both
		/// clients are enabled and the control client is active; otherwise it opens a fresh
		/// handshake.
		/// </summary>
		protected internal bool FUseSSLSessionResumption;
		protected internal byte[] FLocalNewLineConvention;
		protected internal int FTransferKeepAliveInterval;
		protected internal bool FCopyEmptyDirs;
		protected internal bool FDeleteFailedDownloads;
		protected internal bool FOpCriteriaNotMet;
		protected internal string FRemoteCharset;
		protected internal SBChSConv.TPlConverter FRemoteEncodingToLocal;
		protected internal SBChSConv.TPlConverter FRemoteEncodingFromLocal;
		protected internal bool FUsingUTF8;
		protected internal int FConcurrentConnections;
		protected internal bool FForceSingleConnection;
		protected internal long FMinSizeForConcurrentDownload;
		protected internal TElFTPSTransferManager FTransferManager;
		protected internal TSBFTPSInnerClientEvent FOnInnerClientCreated;
		protected internal TSBFTPSInnerClientEvent FOnInnerClientLoggedIn;
		protected internal TSBFTPSInnerClientEvent FOnInnerClientDestroyed;
		protected internal int FOptions;
		protected internal bool FIgnoreSSLCloseNotifyOnInput;
		protected internal bool FUseUTF8IfAvailable;
		/// <summary>
		/// When set, ConnectDataViaProxy copies the proxy settings onto the outbound data socket;
		/// otherwise the data socket connects directly.
		/// </summary>
		protected internal bool FUseProxySettingsForDataChannel;
		/// <summary>
		/// SendViaProxy adds a buffer's length to the control counter or to the data counter only
		/// after the whole buffer has been written.
		/// </summary>
		protected internal long FTotalBytesSent;
		protected internal long FTotalBytesReceived;
		protected internal long FTotalDataBytesSent;
		protected internal long FTotalDataBytesReceived;
		/// <summary>
		/// CurrentFSAdapter falls back to this adapter when FFileSystemAdapter is null.
		/// </summary>
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter FDefaultFSAdapter;
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter FFileSystemAdapter;
		protected internal SBTypes.TSBOperationErrorHandling FOperationErrorHandling;
		protected internal SBStringList.TElStringList FCreatedPaths;
		protected internal bool FEvtOriginatesFromDataChannel;

		/// <summary>
		/// Reports the FActive flag, not the live state of either socket.
		/// </summary>
		protected internal override bool GetActive()
		{
			bool result = default(bool);
			result = FActive;
			return result;
		}

		/// <summary>
		/// Applies the limit to the base control connection and also to a data socket that is
		/// already open, so a change made during a transfer takes effect at once.
		/// </summary>
		protected internal override void SetIncomingSpeedLimit(int Value)
		{
			base.SetIncomingSpeedLimit(Value);
			if (FDataSocket != null)
				FDataSocket.IncomingSpeedLimit = Value;
		}

		protected internal override void SetOutgoingSpeedLimit(int Value)
		{
			base.SetOutgoingSpeedLimit(Value);
			if (FDataSocket != null)
				FDataSocket.OutgoingSpeedLimit = Value;
		}

		/// <summary>
		/// Attaches the handler to the control TLS client FClient only.
		/// </summary>
		protected internal void AddOnCiphersNegotiated(SBSSLCommon.TSBCiphersNegotiatedEvent Value)
		{
			FClient.OnCiphersNegotiated += Value;
		}

		protected internal void RemoveOnCiphersNegotiated(SBSSLCommon.TSBCiphersNegotiatedEvent Value)
		{
			FClient.OnCiphersNegotiated -= Value;
		}

		/// <summary>
		/// Returns the user-set adapter when there is one, else the default adapter.
		/// </summary>
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter CurrentFSAdapter()
		{
			SBCustomFSAdapter.TElCustomFileSystemAdapter result = default(SBCustomFSAdapter.TElCustomFileSystemAdapter);
			if (FFileSystemAdapter == null)
				result = FDefaultFSAdapter;
			else
				result = FFileSystemAdapter;
			return result;
		}

		/// <summary>
		/// The control socket is pointed at the proxy only when a proxy type is set and its host is
		/// non-empty. For example, a non-zero ProxyType with an empty Host falls back to the base
		/// address setup.
		/// </summary>
		protected internal override void SetupSocketAddress()
		{
			TElSimpleFTPSClient self = this;
			if ((self.ProxySettings.ProxyType != 0) && (String.IsNullOrEmpty(self.ProxySettings.Host) == false))
			{
				FSocket.Address = self.ProxySettings.Host;
				FSocket.Port = self.ProxySettings.Port;
			}
			else
			{
				base.SetupSocketAddress();
			}
		}

		/// <summary>
		/// Runs only when the internal socket is used. If Client.Options includes the flag value
		/// 16, the server-name extension is enabled and rebuilt to hold exactly one host-name
		/// entry, set to Address. The remote host and IP are then copied onto the TLS client.
		/// </summary>
		protected internal void PrepareCtlClient(SBSSLClient.TElSSLClient Client)
		{
			TElSimpleFTPSClient self = this;
			if (FDoUseInternalSocket)
			{
				if ((16 & Client.Options) == 16)
				{
					Client.Extensions.ServerName.Enabled = true;
					// Clearing before Add keeps a single entry at index 0 even when this is called
					// again on the same client.
					Client.Extensions.ServerName.Clear();
					Client.Extensions.ServerName.Add();
					Client.Extensions.ServerName[0].Name = Address;
					Client.Extensions.ServerName[0].NameType = SBSSLCommon.TSBSSLServerNameType.ntHostName;
				}
				Client.RemoteHost = self.RemoteHost;
				Client.RemoteIP = self.RemoteIP;
			}
		}

		/// <summary>
		/// Sets the address, then the proxy, then opens the socket; that order is needed because
		/// the proxy settings use the address already set up. In implicit mode the TLS handshake
		/// runs straight after the socket opens, before any FTP exchange, and a failed handshake is
		/// raised through RaiseTLSDrivenError.
		/// </summary>
		protected internal void ConnectViaProxy()
		{
			TElSimpleFTPSClient self = this;
			SetupSocketAddress();
			SetupSocketProxy();
			OpenSocket();
			if ((FUseSSL) && (FSSLMode == SBSSLCommon.TSBSSLMode.smImplicit))
			{
				// Dumper output is written only when a dumper exists and its level is not ddlNone;
				// the same guard wraps every dump call in this class.
				if (SBDumper.__Global.Dumper() != null)
				{
					if (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper().WriteString((SBDumper.TSBDumperDetailLevel)((int)SBDumper.TSBDumperDetailLevel.ddlDebug), self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ConnectViaProxy", "Calling EstablishImplicitSession");
					}
				}
				if (self.EstablishImplicitSession() == false)
				{
					self.RaiseTLSDrivenError("Server cannot perform SSL/TLS negotiation");
				}
			}
		}

		/// <summary>
		/// Builds a new TLS client over the already connected FDataSocket and drives its handshake.
		/// While waiting it keeps reading the control channel, so server replies are not left
		/// unread during the handshake. It returns without error once the handshake completes or a
		/// control reply sets idle. Otherwise it throws a timeout error or a TLS error.
		/// </summary>
		protected internal void TuneSecureData()
		{
			TElSimpleFTPSClient self = this;
			short i = 0;
			uint C = 0;
			bool idle = false;
			bool error = false;
			object obj = null;
			// Any previous data TLS client is freed first, so each data connection starts from a
			// fresh engine.
			if (FDataClient != null)
			{
				obj = FDataClient;
				SBUtils.__Global.FreeAndNil(ref obj);
				FDataClient = obj as SBSSLClient.TElSSLClient;
			}
			// The D-suffixed handlers deal with this client's own I/O and connection events; the
			// other handlers are shared with the control client.
			FDataClient = new SBSSLClient.TElSSLClient(null);
			FDataClient.OnSend += HandleSecureClientSendD;
			FDataClient.OnReceive += HandleSecureClientReceiveD;
			FDataClient.OnData += HandleSecureClientDataD;
			FDataClient.OnOpenConnection += HandleSecureClientOpenConnectionD;
			FDataClient.OnCloseConnection += HandleSecureClientCloseConnectionD;
			FDataClient.OnCertificateValidate += HandleSecureClientCertificateValidateD;
			FDataClient.OnCertificateNeededEx += HandleSecureClientCertificateNeededExD;
			FDataClient.OnError += HandleSecureClientError;
			FDataClient.OnCertificateStatus += DoCertificateStatus;
			FDataClient.OnKeyNeeded += DoKeyNeeded;
			FDataClient.OnExtensionsReceived += DoExtensionsReceived;
			FDataClient.OnExtensionsPrepared += DoExtensionsPrepared;
			FDataClient.OnRenegotiationRequest += DoRenegotiationRequest;
			FDataClient.OnRemoteSign += DoRemoteSign;
			FDataClient.OnCertValidatorPrepared += DoCertValidatorPrepared;
			FDataClient.OnCertValidatorFinished += DoCertValidatorFinished;
			FDataClient.OnInitSession += DoInitSession;
			FDataClient.OnOpenSession += DoOpenSession;
			FDataClient.OnCloseSession += DoCloseSession;
			// The data client gets the same protocol versions, cipher flags and priorities for
			// indexes 0 to 241, curves 1 to 30, certificate storage, signing parameters and
			// validation settings as the control client, so both channels negotiate alike.
			FDataClient.Versions = self.Versions;
			FDataClient.RenegotiationAttackPreventionMode = FClient.RenegotiationAttackPreventionMode;
			for (i = 0; i <= 241; i++)
			{
				FDataClient[i] = self[i];
				FDataClient.set_CipherSuitePriorities(i, self.get_CipherSuitePriorities(i));
			}
			for (i = 1; i <= 30; i++)
			{
				FDataClient.set_ECCurves(i, self.get_ECCurves(i));
			}
			FDataClient.ClientCertStorage = FClient.ClientCertStorage;
			FDataClient.RemoteSigningParams.Assign(FClient.RemoteSigningParams);
			FDataClient.AutoValidateCertificates = FClient.AutoValidateCertificates;
			FDataClient.UseExtendedMasterSecret = FClient.UseExtendedMasterSecret;
			// These flags must be cleared before Open or Resume, because the wait loop below reads
			// them and a value left over from an earlier transfer would end it at once.
			FErrorOccuredD = false;
			FEODOccuredD = false;
			FSSLClosedGracefullyD = false;
			FDataClient.Enabled = (self.UseSSL && FEncryptDataChannel);
			// Session resumption needs an active control session to join; without one, a full Open
			// is done.
			if ((FUseSSLSessionResumption && FDataClient.Enabled && FClient.Enabled) && (FClient.Active))
			{
				FDataClient.Join(FClient);
				FDataClient.Resume();
			} 
			else {
				FDataClient.Open();
			}
			error = false;
			// The deadline applies only when TransferTimeout is positive. With 10000, for example,
			// the loop gives up once at least 10000 ms have passed, roughly 20 passes of the 500
			// ms wait on the data socket. Each pass first polls the control socket without
			// waiting.
			C = SBDateUtils.__Global.GetTickCount();
			while (((FDataClient.Active == false) && !FErrorOccuredD) && !FEODOccuredD)
			{
				if ((self.TransferTimeout > 0) && SBDateUtils.__Global.TickDiff(C, SBDateUtils.__Global.GetTickCount()) >= self.TransferTimeout)
				{
					error = true;
					break;
				}
				if (FSocket.CanReceive(0))
				{
					idle = false;
					// If the control reply handler sets idle, the method returns at once without
					// checking whether the data handshake finished.
					self.HandleCtlSocketReply(this, FSocket, 0, ref idle);
					if (idle)
					{
						return;
					}
				}
				if (FDataSocket.CanReceive(500))
				{
					// Incoming handshake bytes are passed to the TLS engine only when the data
					// socket reports readable data within 500 ms.
					FDataClient.DataAvailable();
				}
			}
			// After a failed handshake, the data socket is closed only when its State equals 4.
			// The timeout path throws error 73730; any other failure is raised as a TLS-driven
			// error.
			if (FDataClient.Active == false)
			{
				if (FDataSocket.State == 4)
				{
					FDataSocket.Close(true);
				}
				if (error)
				{
					throw (new EElFTPSError(73730, "Timeout occured while establishing SSL/TLS data connection"));
				}
				else
				{
					self.RaiseTLSDrivenError("Error occured while establishing SSL/TLS data connection");
				}
			}
		}

		/// <summary>
		/// Opens an outbound data connection to AHost:APort and returns -1 unless a server reply
		/// was recorded in FAsyncReply during Connect. In that case it returns the reply code, and
		/// it closes the socket when the socket State is not 4 or CheckReply rejects the code. The
		/// caller must inspect the returned value, because a rejected reply is returned rather than
		/// thrown.
		/// </summary>
		protected internal int ConnectDataViaProxy(string AHost, int APort, short[] AcceptCodes, bool Outbound)
		{
			TElSimpleFTPSClient self = this;
			int i = 0;
			bool tun = false;
			string tmp = "";
			if (SBDumper.__Global.Dumper() != null)
			{
				if (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper().WriteString((SBDumper.TSBDumperDetailLevel)((int)SBDumper.TSBDumperDetailLevel.ddlDebug), self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ConnectDataViaProxy", "Host: " + AHost);
					SBDumper.__Global.Dumper().WriteString((SBDumper.TSBDumperDetailLevel)((int)SBDumper.TSBDumperDetailLevel.ddlDebug), self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ConnectDataViaProxy", "Port: " + SBStrUtils.__Global.IntToStr(APort));
					if ((AcceptCodes != null) && (AcceptCodes.Length > 0))
					{
						// The codes are joined with ", " and no trailing separator; for example
						// {150, 125} is logged as "AcceptCodes: 150, 125".
						tmp = "AcceptCodes: ";
						for (i = 0; i < AcceptCodes.Length - 1; i++)
						{
							tmp += SBStrUtils.__Global.IntToStr((int)(AcceptCodes[i])) + ", ";
						}
						tmp += SBStrUtils.__Global.IntToStr((int)AcceptCodes[((short[])AcceptCodes).Length - 1]);
						SBDumper.__Global.Dumper().WriteString((SBDumper.TSBDumperDetailLevel)((int)SBDumper.TSBDumperDetailLevel.ddlDebug), self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ConnectDataViaProxy", tmp);
					}
					else {
						SBDumper.__Global.Dumper().WriteString((SBDumper.TSBDumperDetailLevel)((int)SBDumper.TSBDumperDetailLevel.ddlDebug), self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ConnectDataViaProxy", "AcceptCodes: empty");
					}
					SBDumper.__Global.Dumper().WriteString((SBDumper.TSBDumperDetailLevel)((int)SBDumper.TSBDumperDetailLevel.ddlDebug), self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ConnectDataViaProxy", "Outbound: " + SBUtils.__Global.SBBoolToStr(Outbound));
				}
			}
			int result = -1;
			FAsyncReply = 0;
			FDataSocket = new SBSocket.TElSocket();
			FDataSocket.SocketType = 0;
			FDataSocket.Address = AHost;
			FDataSocket.Port = APort;
			// The data socket takes IPv6 use, DNS settings, speed limits, socket settings and
			// local binding from the control connection and the client's settings.
			FDataSocket.UseIPv6 = self.UsingIPv6;
			FDataSocket.DNS.Assign(FSocket.DNS);
			if (FUseProxySettingsForDataChannel)
				self.CopyProxySettings(FDataSocket);
			FDataSocket.IncomingSpeedLimit = FIncomingSpeedLimit;
			FDataSocket.OutgoingSpeedLimit = FOutgoingSpeedLimit;
			FDataSocket.ApplySettings(FSocketSettings);
			FDataSocket.OutgoingLocalBinding.Assign(FDataSocketBinding);
			tun = (FDataSocket.UseSocks || FDataSocket.UseWebTunneling);
			// A null AcceptCodes gives an empty FAsyncCodes, and the copy loop then does not run.
			SBUtils.__Global.SetLength(ref FAsyncCodes, AcceptCodes != null ? AcceptCodes.Length : 0);
			for (i = 0; (AcceptCodes != null) && (i < AcceptCodes.Length); i++)
			{
				FAsyncCodes[i] = (short)AcceptCodes[i];
			}
			FDataSocket.Connect(self.TransferTimeout);
			if (FAsyncReply != 0)
			{
				result = FAsyncReply;
				if ((FDataSocket.State != 4) || !self.CheckReply((short)result, AcceptCodes))
				{
					// A failure while closing goes to DefaultExceptionHandler and is rethrown only
					// when that handler returns true; otherwise the reply code is still returned.
					try
					{
						FDataSocket.Close(true);
					}
					catch (System.Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID))
						{
							throw;
						}
					}
					return result;
				}
			}
			return result;
		}

		/// <summary>
		/// Creates the listening socket on the control socket's bound local address, using the port
		/// and port range from FDataSocketBinding. Listen is called only when Bind returned 0 and
		/// the State is 3. Any non-zero error, or a final State other than 5, throws; in the second
		/// case the exception carries error 0.
		/// </summary>
		protected internal void BindData()
		{
			TElSimpleFTPSClient self = this;
			FDataSocket = new SBSocket.TElSocket();
			FDataSocket.SocketType = 0;
			FDataSocket.ListenBinding.LocalIntfAddress = FSocket.BoundAddress;
			FDataSocket.ListenBinding.Port = FDataSocketBinding.Port;
			FDataSocket.ListenBinding.PortRangeFrom = FDataSocketBinding.PortRangeFrom;
			FDataSocket.ListenBinding.PortRangeTo = FDataSocketBinding.PortRangeTo;
			FDataSocket.ListenBinding.PortRangeFilter = FDataSocketBinding.PortRangeFilter;
			FDataSocket.ApplySettings(FSocketSettings);
			FDataSocket.UseIPv6 = self.UsingIPv6;
			int error = FDataSocket.Bind();
			if ((error == 0) && (FDataSocket.State == 3))
			{
				error = FDataSocket.Listen();
			}
			if ((error != 0) || (FDataSocket.State != 5))
			{
				throw (new EElFTPSError(error, "Can't establish data connection due to error %d", error));
			}
		}

		/// <summary>
		/// Waits for the server to connect to the listening data socket. Each pass waits up to 500
		/// ms for an incoming connection, then polls the control channel without waiting. A
		/// ListenTimeout of -1 means the wait has no deadline; otherwise passing the deadline ends
		/// it with code 10060. A successful accept continues into TuneSecureData.
		/// </summary>
		protected internal void ListenData()
		{
			TElSimpleFTPSClient self = this;
			int c = 0;
			uint H = 0;
			bool idle = false;
			c = 0;
			H = SBDateUtils.__Global.GetTickCount();
			while (true)
			{
				if (FDataSocket.CanAccept(500))
				{
					// The value Accept returns becomes c; a non-zero value is thrown below as a
					// socket error.
					c = FDataSocket.Accept(0);
					break;
				}
				if (FSocket.CanReceive(0))
				{
					// The reply state is reset before each control message, so a reply checked
					// below comes from this message only.
					FAsyncReply = 0;
					SBUtils.__Global.SetLength(ref FAsyncCodes, 0);
					self.HandleCtlSocketReply(this, FSocket, 0, ref idle);
					// A reply listed in ActiveModeFailCodes counts the same as an idle signal: the
					// listener is closed and the wait ends.
					if (FAsyncReply != 0 && (__Global.ActiveModeFailCodes != null))
					{
						for (int i = 0; i < (__Global.ActiveModeFailCodes).Length; i++)
						{
							if (FAsyncReply == __Global.ActiveModeFailCodes[i])
							{
								idle = true;
								break;
							}
						}
					}
					if (idle)
					{
						FDataSocket.Close(true);
						break;
					}
				}
				if ((self.ListenTimeout != -1) && SBDateUtils.__Global.TickDiff(H, SBDateUtils.__Global.GetTickCount()) > self.ListenTimeout)
				{
					c = 10060;
					break;
				}
			}
			// An idle exit with c still 0 throws error 115713 carrying the server reply; a
			// non-zero c is thrown as a socket error.
			if (c == 0)
			{
				if (!idle)
				{
					self.TuneSecureData();
				}
				else
				{
					throw (new EElFTPSError(115713, FAsyncReply, "Can't establish data connection due to unexpected response code %d", FAsyncReply));
				}
			}
			else
			{
				throw (new EElFTPSError(c, "Socket error %d", c));
			}
		}

		/// <summary>
		/// Does nothing unless FDataSocket is alive. It closes and frees the TLS client first, then
		/// closes the socket with a 500 ms wait. The finally block frees the socket even when a
		/// close throws. Socket and FTPS errors are logged and swallowed; any other exception
		/// propagates.
		/// </summary>
		protected internal void CloseDataConnection()
		{
			TElSimpleFTPSClient self = this;
			try
			{
				if (SBUtils.__Global.IsAlive(FDataSocket))
				{
					object obj = null;
					try
					{
						if (SBUtils.__Global.IsAlive(FDataClient))
						{
							FDataClient.Close(false);
							obj = FDataClient;
							SBUtils.__Global.FreeAndNil(ref obj);
							FDataClient = obj as SBSSLClient.TElSSLClient;
						}
						FDataSocket.Close(false, 500);
					}
					finally
					{
						obj = FDataSocket;
						SBUtils.__Global.FreeAndNil(ref obj);
						FDataSocket = obj as SBSocket.TElSocket;
					}
				}
			}
			catch (SBSocket.EElSocketError E)
			{
				if (SBDumper.__Global.Dumper() != null)
				{
					if (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper().WriteException((SBDumper.TSBDumperDetailLevel)((int)SBDumper.TSBDumperDetailLevel.ddlDebug), self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "CloseDataConnection", E);
					}
				}
			}
			catch (EElFTPSError E)
			{
				if (SBDumper.__Global.Dumper() != null)
				{
					if (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper().WriteException((SBDumper.TSBDumperDetailLevel)((int)SBDumper.TSBDumperDetailLevel.ddlDebug), self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "CloseDataConnection", E);
					}
				}
			}
		}

		/// <summary>
		/// Compares the first five bytes with "PASS " without regard to case; for example "pass
		/// secret" returns true. A null buffer or one shorter than five bytes returns false. The
		/// senders use it to keep password commands out of the binary dump.
		/// </summary>
		private static bool IsPasswordCommand(byte[] Data)
		{
			if ((Data == null) || (Data.Length < 5))
				return false;
			return Encoding.ASCII.GetString(Data, 0, 5).ToUpperInvariant() == "PASS ";
		}

		/// <summary>
		/// Writes Data in full, without TLS, to the control socket or the data socket. It waits
		/// once for the socket to become writable, then sends in chunks until everything is
		/// written. A zero TransferTimeout is passed to CanSend as -1. A null Data counts as zero
		/// bytes, so nothing is sent and the counters grow by zero.
		/// </summary>
		protected internal void SendViaProxy(bool Control, byte[] Data)
		{
			TElSimpleFTPSClient self = this;
			int written = 0;
			if (SBDumper.__Global.Dumper() != null)
			{
				if (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					if (Control)
					{
						SBDumper.__Global.Dumper().WriteString((SBDumper.TSBDumperDetailLevel)((int)SBDumper.TSBDumperDetailLevel.ddlDebug), self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "SendViaProxy", "Data:");
						if (!IsPasswordCommand(Data))
							SBDumper.__Global.Dumper().WriteBinary((SBDumper.TSBDumperDetailLevel)((int)SBDumper.TSBDumperDetailLevel.ddlDebug), self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "SendViaProxy", Data, 0, ((byte[])Data)!=null ? ((byte[])Data).Length : 0);
					}
				}
			}
			SBSocket.TElSocket Sock = null;

			if (Control == true)
			{
				Sock = FSocket;
			}
			else
			{
				Sock = FDataSocket;
			}

			try
			{
				if (!Sock.CanSend(self.TransferTimeout == 0 ? -1 : self.TransferTimeout))
				{
					throw (new EElFTPSError(10060, "Timeout occured"));
				}
				int pos = 0;
				int res = 0;
				while (pos < (((byte[])Data)!=null ? ((byte[])Data).Length : 0))
				{
					// Each Send reports how many bytes it wrote, and pos advances by that amount.
					// For example, a 10-byte buffer written as 6 and then 4 bytes takes two
					// passes. Any non-zero result throws a control-channel or data-channel error
					// with that code.
					res = Sock.Send(Data, pos, (((byte[])Data)!=null ? ((byte[])Data).Length : 0) - pos, self.SocketTimeout, ref written);
					if (res != 0)
					{
						if (Control)
						{
							throw (new EElFTPSError(res, "Control channel transfer error %d", res));
						}
						else
						{
							throw (new EElFTPSError(res, "Data channel transfer error %d", res));
						}
					}
					else
					{
						pos += written;
					}
				}
			}
			finally
			{
				Sock = null;
			}
			// This point is reached only after the whole buffer was written, because a failure
			// throws first.
			if (Control == true)
			{
				FTotalBytesSent += ((byte[])Data)!=null ? ((byte[])Data).Length : 0;
			}
			else
			{
				FTotalDataBytesSent += ((byte[])Data)!=null ? ((byte[])Data).Length : 0;
			}
		}

		/// <summary>
		/// Chooses the route for outgoing bytes. Control data goes raw while FState is 0 and
		/// through FClient after that. Data-channel bytes go raw unless both FEncryptDataChannel
		/// and FUseSSL are set, and otherwise go through FDataClient. For example, with UseSSL on
		/// and FEncryptDataChannel off, commands are encrypted once FState is non-zero but file
		/// data is sent in clear.
		/// </summary>
		protected internal void SendEnc(bool Control, byte[] Data)
		{
			TElSimpleFTPSClient self = this;
			if (SBDumper.__Global.Dumper() != null)
			{
				if (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					if (Control)
					{
						SBDumper.__Global.Dumper().WriteString((SBDumper.TSBDumperDetailLevel)((int)SBDumper.TSBDumperDetailLevel.ddlDebug), self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "SendEnc", "Data:");
						if (!IsPasswordCommand(Data))
							SBDumper.__Global.Dumper().WriteBinary((SBDumper.TSBDumperDetailLevel)((int)SBDumper.TSBDumperDetailLevel.ddlDebug), self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "SendEnc", Data, 0, ((byte[])Data)!=null ? ((byte[])Data).Length : 0);
					}
				}
			}
			if (((FState == 0) && (Control == true)) || ((Control == false) && ((FEncryptDataChannel == false) || (FUseSSL == false))))
			{
				self.SendViaProxy(Control, Data);
			}
			else {
				if (Control == true)
				{
					FClient.SendData(Data);
				}
				else
				{
					FDataClient.SendData(Data);
				}
			}
		}
	}
}
