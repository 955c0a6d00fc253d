
using System;







namespace Core
{
	#pragma warning disable 1591

	/// <summary>
	///   The FTPClient class implements a simple FTP client.
	/// </summary>
	/// <remarks>
	///   <para> The class provides all the necessary operations for upload / download, directory listing and management, file renaming / removing. </para>
	///   <para> FTPS connectivity is also supported, through either explicit or implicit mode. The configuration is set via standard properties such as <b>SSLMode</b> and <b>Port</b>.</para>
	/// </remarks>
	[TypeInfoAttribute("FTPClient", 1025, "")]
	public class SecureFtpClient : TlsClientSettingsBase
	{

		protected internal ProgressEventHandler progressHandlers;
		protected internal TextLineEventHandler controlSendHandlers;
		protected internal TextLineEventHandler redirectionHandlers;
		protected internal AcceptRequestEvent certificateValidateHandlers;
		protected internal FilenameEvent2 listEntryHandlers;
		protected internal TextLineEventHandler textDataLineHandlers;
		protected internal FileOperationEvent2 fileOperationHandlers;
		protected internal FileOperationEventHandler fileOperationResultHandlers;

		protected internal IFileTransferEvents2 eventSink;
		#region Constructors

		public class SecureFtpClientFactory : TlsClientSettingsBase.ClientHelper
		{
			/// <summary>
			/// This single factory instance also serves as the value converter for this class.
			/// </summary>
			public static readonly SecureFtpClientFactory Instance15 = new SecureFtpClient.SecureFtpClientFactory();
			protected internal SecureFtpClientFactory() : base()
			{
			}

			public override Type GetComponentType()
			{
				return typeof(SecureFtpClient);
			}

			public override object CreateComponent(object owner, object context)
			{
				return new SecureFtpClient(owner, context);
			}

			public override void Open2()
			{
				// Opening this factory opens the shared base helper.
				SecureFtpClient.RegisterDescriptor(this);
			}

			public override void Close2()
			{
				SecureFtpClient.UnregisterDescriptor(this);
			}

		}

		public SecureFtpClient(object owner, object context) : base(owner, context)
		{
			SecureFtpClient _here = this;
			// Host events are raised only when the owner implements IFileTransferEvents2.
			// Otherwise every notification below is skipped.
			if (owner is IFileTransferEvents2)
			{
				eventSink = (IFileTransferEvents2)owner;
			}
			FClient = null;
			// The byte counters query FClient when they are read, so they follow whichever native
			// instance is current after a reinit.
			HandshakeData.SentBytesCounter += new SenderLengthHandler(GetTotalBytesSent);
			HandshakeData.ReceivedBytesCounter += new SenderLengthHandler(GetTotalBytesReceived);
			// The data connection info is created before InitializeClient, because that method
			// calls Initialize on it.
			dataConnectionInfo = new ConnectionInfoCore();
			dataConnectionInfo.SentBytesCounter += new SenderLengthHandler(GetTotalDataBytesSent);
			dataConnectionInfo.ReceivedBytesCounter += new SenderLengthHandler(GetTotalDataBytesReceived);
			_here.InitializeClient();
		}
		#endregion

		#region Internal Implementation

		internal void InitializeClient()
		{
			SecureFtpClient _here = this;
			// The old native client is disposed before a new one is created, so reinitialising
			// does not keep two connections alive.
			if (FClient != null)
			{
				object temp = FClient;
				ValueUtilities.DisposeAndNull(ref temp);
				FClient = (SBSimpleFTPS.TElSimpleFTPSClient)temp;
			}
			FClient = new SBSimpleFTPS.TElSimpleFTPSClient();
			// Events are wired to the new instance only. Handlers on the disposed instance are not
			// moved over.
			_here.SetupFTPClientEvents(FClient);
			FClient.OnSSLError += new SBUtils.TSBErrorEvent(OnSslError);
			FClient.OnProgress += new SBTypes.TSBProgressEvent(OnProgress);
			FClient.OnControlSendAsString += new SBSimpleFTPS.TSBFTPSTextDataAsStringEvent(OnControlSend);
			FClient.OnControlReceiveAsString += new SBSimpleFTPS.TSBFTPSTextDataAsStringEvent(OnControlReceive);
			FClient.OnTextDataLineAsString += new SBSimpleFTPS.TSBFTPSTextDataAsStringEvent(OnTextDataLine);
			FClient.OnFileOperation += new SBSimpleFTPS.TSBFTPFileOperationEvent(HandleFileOperation);
			FClient.OnFileOperationResult += new SBSimpleFTPS.TSBFTPFileOperationResultEvent(HandleFileOperationResult);
			FClient.OnFileNameChangeNeeded += new SBSimpleFTPS.TSBFTPSFileNameChangeNeededEvent(OnFileNameChangeNeeded);
			// Passive mode and an encrypted data channel are the defaults after every reset.
			FClient.PassiveMode = true;
			FClient.EncryptDataChannel = true;
			dataConnectionInfo.Initialize();
			// Transfer, copy and case settings return to their defaults each time InitializeClient
			// runs, including through ClearState.
			FMode = SBTypes.TSBFileTransferMode.ftmOverwrite;
			FCopyMode = SBTypes.TSBFileCopyMode.fcmCopy;
			caseSensitive = false;
			FCaseConversion = SBTypes.TSBCaseConversion.sccNone;
			// -1 means no restart offset. Any other value is passed to the next single-file
			// transfer and then reset.
			restartOffset = -1;
			remoteDirectory = "";
			remoteMask = "";
			tempPath = "";
			closeQuietly = false;
			controlChannelLog = "";
		}

		protected internal void SplitRemotePath(string path, bool splitName, char separator)
		{
			if (!(SBStrUtils.__Global.StringIndexOf(path, '*') < 0 ? SBStrUtils.__Global.StringIndexOf(path, '?') >= 0 : true) ? splitName : true)
			{
				int position;
				position = SBStrUtils.__Global.StringLastIndexOf(path, separator);
				// The directory part keeps its trailing separator (position + 1), so "a/b/c.txt"
				// splits into "a/b/" and "c.txt".
				if (position >= 0)
				{
					remoteDirectory = SBStrUtils.__Global.StringSubstring(path, 0, position + 1);
					remoteMask = SBStrUtils.__Global.StringSubstring(path, position + 1);
				}
				else
				{
					// With no separator the whole string is the mask and the directory is empty,
					// so "*.log" matches against the server's current directory.
					remoteDirectory = "";
					remoteMask = path;
				}
			}
			else
			{
				remoteDirectory = path;
				// A single "*" mask selects every entry of the directory named by the path.
				remoteMask = new string('*', 1);
			}
		}

		protected internal int GetOperationValue(SBSimpleFTPS.TSBFtpFileOperation Operation)
		{
			int result;
			switch (Operation)
			{
				case SBSimpleFTPS.TSBFtpFileOperation.ffoDownloadFile:
				{
					result = 0;
					break;
				}
				case SBSimpleFTPS.TSBFtpFileOperation.ffoUploadFile:
				{
					result = 1;
					break;
				}
				case SBSimpleFTPS.TSBFtpFileOperation.ffoDeleteFile:
				{
					result = 2;
					break;
				}
				case SBSimpleFTPS.TSBFtpFileOperation.ffoMakeDir:
				{
					result = 3;
					break;
				}
				default:
				{
					// -1 is assigned only to satisfy definite assignment, because the throw below
					// always leaves the method.
					result = -1;
					ValueUtilities.ThrowWithCode(0x1200001, "Unsupported file operation");
					break;
				}
			}
			return result;
		}

		protected internal void ResetTransferState()
		{
			SecureFtpClient _here = this;
			// The certificate cursor and the received certificates are reset before each
			// operation, so validation data does not carry over from the previous call.
			CertificateCursor = 0;
			ReceivedStore.Clear();
			// The stores are copied into the native client for the operation. FinishOperation
			// clears them again.
			_here.CopyStoresToNative();
		}

		protected internal void FinishOperation()
		{
			SecureFtpClient _here = this;
			_here.ClearNativeStores();
		}

		protected internal void UploadFileInternal(string localFile, string remoteFile, bool append)
		{
			SecureFtpClient _here = this;
			if (SBStrUtils.__Global.StringIsEmpty(localFile))
			{
				ValueUtilities.ThrowWithCode(0x100001, "Local filename is empty");
			}
			if (SBStrUtils.__Global.StringIsEmpty(remoteFile))
			{
				ValueUtilities.ThrowWithCode(0x100001, "The remote filename is empty");
			}
			if (!FClient.Active)
			{
				ValueUtilities.ThrowWithCode(0x100003, "The client is not connected");
			}
			// The transfer state is reset only after all argument checks pass, so an invalid call
			// does not touch the certificate stores.
			_here.ResetTransferState();
			try
			{
				// The intercept hook runs before the native call and receives the native client,
				// so it can adjust that client for this call only.
				_here.RaiseIntercept((int)(0), "FTPClient.BeforeUploadFile.FTPClient", FClient);
				if (append)
				{
					FClient.UploadFile(localFile, remoteFile, SBTypes.TSBFileTransferMode.ftmAppendToEnd, restartOffset);
				}
				else
				{
					FClient.UploadFile(localFile, remoteFile, SBTypes.TSBFileTransferMode.ftmOverwrite, restartOffset);
				}
				// The restart offset is reset to -1 only on success. After a failure the same
				// offset stays set for a retry.
				restartOffset = -1;
			}
			catch (Exception error)
			{
				// The native exception is rethrown with a message that includes the FTP reply
				// description when there is one.
				StreamUtils.ThrowWithMessage(error, _here.BuildErrorMessage(error, "Failed to upload the file"));
			}
			finally
			{
				// The native stores are cleared after every transfer, whether it succeeded or
				// failed.
				_here.FinishOperation();
			}
		}

		protected internal void UploadStreamInternal(System.IO.Stream localStream, string remoteFile, bool append)
		{
			SecureFtpClient _here = this;
			if (localStream == null)
			{
				ValueUtilities.ThrowWithCode(0x100001, "No local stream has been provided");
			}
			if (SBStrUtils.__Global.StringIsEmpty(remoteFile))
			{
				ValueUtilities.ThrowWithCode(0x100001, "The remote filename is empty");
			}
			if (!FClient.Active)
			{
				ValueUtilities.ThrowWithCode(0x100003, "The client is not connected");
			}
			_here.ResetTransferState();
			try
			{
				try
				{
					_here.RaiseIntercept((int)(0), "FTPClient.BeforeUploadStream.FTPClient", FClient);
					if (append)
					{
						FClient.UploadStream(localStream, remoteFile, SBTypes.TSBFileTransferMode.ftmAppendToEnd, restartOffset);
					}
					else
					{
						FClient.UploadStream(localStream, remoteFile, SBTypes.TSBFileTransferMode.ftmOverwrite, restartOffset);
					}
					restartOffset = -1;
				}
				catch (Exception error)
				{
					StreamUtils.ThrowWithMessage(error, _here.BuildErrorMessage(error, "Failed to upload the file"));
				}
			}
			finally
			{
				_here.FinishOperation();
			}
		}

		protected internal override void RequestSignature(string operationId, string hashAlgorithm, string parameters, string data, string[] signedData)
		{
			if (eventSink != null)
			{
				eventSink.FireExternalSign(operationId, hashAlgorithm, parameters, data, signedData);
			}
		}

		protected internal override void ReportCertificateValidation(string serverHost, string serverAddress, bool[] accept)
		{
			if (eventSink != null)
			{
				eventSink.FireTLSCertValidate(serverHost, serverAddress, accept);
			}
		}

		protected internal override void RequestClientCertificate(string host, string authorities)
		{
			if (eventSink != null)
			{
				eventSink.FireTLSCertNeeded(host, authorities);
			}
		}

		protected internal override void ReportPskIdentity(string host, string hint)
		{
			if (eventSink != null)
			{
				eventSink.FireTLSPSK(host, hint);
			}
		}

		protected internal override void ReportSessionInit(string host, bool[] abort)
		{
			if (eventSink != null)
			{
				eventSink.FireTLSHandshake(host, abort);
			}
		}

		protected internal override void ReportHandshakeEstablished(string host, string version, string cipherSuite, byte[] connectionId, bool[] abort)
		{
			if (eventSink != null)
			{
				eventSink.FireTLSEstablished(host, version, cipherSuite, connectionId, abort);
			}
		}

		protected internal override void ReportSessionClosed(string host)
		{
			if (eventSink != null)
			{
				eventSink.FireTLSShutdown(host);
			}
		}

		protected internal override void ReportOcspStatus(string host, string status)
		{
			if (eventSink != null)
			{
				// The OCSP status is sent as one notification in the form "host;status".
				eventSink.FireNotification("TLSExtensions.CertificateStatus", host + ";" + status);
			}
		}

		protected internal long GetTotalBytesSent(object sender)
		{
			long result;
			result = FClient.TotalBytesSent;
			return result;
		}

		protected internal long GetTotalBytesReceived(object sender)
		{
			long result;
			result = FClient.TotalBytesReceived;
			return result;
		}

		protected internal long GetTotalDataBytesSent(object sender)
		{
			long result;
			result = FClient.TotalDataBytesSent;
			return result;
		}

		protected internal long GetTotalDataBytesReceived(object sender)
		{
			long result;
			result = FClient.TotalDataBytesReceived;
			return result;
		}

		protected internal void OnControlSend(object Sender, string text)
		{
			// The password is masked only in the stored log. The ControlSend event below still
			// receives the unmasked text.
			if (SBStrUtils.__Global.StringStartsWith(text, "PASS "))
			{
				// Outgoing lines are prefixed "< " and end with CRLF, so the log alternates "< "
				// for client lines and "> " for server lines.
				controlChannelLog = controlChannelLog + "< " + "PASS ************" + "\r\n";
			}
			else
			{
				controlChannelLog = controlChannelLog + "< " + text + "\r\n";
			}
			if (eventSink != null)
			{
				eventSink.FireControlSend(text);
			}
		}

		protected internal void OnControlReceive(object Sender, string text)
		{
			string indented;
			// Every inner CRLF of a multi-line reply is followed by "> ", so each line carries the
			// marker. For example, "220-a\r\n220 b" is logged as "> 220-a\r\n> 220 b\r\n".
			indented = SBStrUtils.__Global.StringReplace(text, "\r\n", "\r\n> ");
			controlChannelLog = controlChannelLog + "> " + indented + "\r\n";
			if (eventSink != null)
			{
				eventSink.FireControlReceive(text);
			}
		}

		protected internal void OnSslError(object Sender, int errorCode, bool fatal, bool remote)
		{
			// Severity is 2 for fatal and 1 otherwise. Origin is 1 for remote and 0 for local.
			// Both can be read back through the ErrorOrigin and ErrorSeverity config settings.
			if (fatal)
			{
				errorSeverity = (int)(2);
			}
			else
			{
				errorSeverity = (int)(1);
			}
			if (remote)
			{
				errorOrigin = (int)(1);
			}
			else
			{
				errorOrigin = (int)(0);
			}
			if (eventSink != null)
			{
				// The error event carries only the code. The description is passed as an empty
				// string.
				eventSink.FireError(errorCode, "");
			}
		}

		protected internal void OnProgress(object sender, long total, long current, ref bool cancel)
		{
			if (eventSink != null)
			{
				bool[] cancelBox;
				// The ref flag is packed into a one-element array so the host can change it, then
				// copied back. Without a sink, cancel keeps the value it came in with.
				cancelBox = ValueUtilities.PackBool(cancel);
				eventSink.FireProgress(total, current, cancelBox);
				cancel = ValueUtilities.UnpackBool(cancelBox);
			}
		}

		protected internal void OnDataSslConnected(object Sender)
		{
			// Data channel info is loaded only after the data channel has a TLS client.
			if (FClient.DataSSLClient != null)
			{
				dataConnectionInfo.Load(FClient.DataSSLClient.ConnectionInfo);
			}
		}

		protected internal void OnTextDataLine(object Sender, string line)
		{
			if (eventSink != null)
			{
				eventSink.FireTextDataLine(line);
			}
		}

		protected internal void HandleFileOperation(object Sender, SBSimpleFTPS.TSBFtpFileOperation Operation, string RemotePath, string LocalPath, ref bool Skip, ref bool Cancel)
		{
			SecureFtpClient _here = this;
			if (eventSink != null)
			{
				bool[] skipBox;
				bool[] cancelBox;
				// Skip and Cancel are boxed separately, so the host can set either one alone.
				skipBox = ValueUtilities.PackBool(Skip);
				cancelBox = ValueUtilities.PackBool(Cancel);
				// The native operation enum is mapped to 0..3 before the host sees it. Any other
				// value throws.
				eventSink.FireFileOperation(_here.GetOperationValue(Operation), RemotePath, LocalPath, skipBox, cancelBox);
				Skip = ValueUtilities.UnpackBool(skipBox);
				Cancel = ValueUtilities.UnpackBool(cancelBox);
			}
		}

		protected internal void HandleFileOperationResult(object Sender, SBSimpleFTPS.TSBFtpFileOperation Operation, string RemotePath, string LocalPath, int ErrorCode, string Comment, ref bool Cancel)
		{
			SecureFtpClient _here = this;
			if (eventSink != null)
			{
				bool[] cancelBox;
				cancelBox = ValueUtilities.PackBool(Cancel);
				eventSink.FireFileOperationResult(_here.GetOperationValue(Operation), RemotePath, LocalPath, ErrorCode, Comment, cancelBox);
				Cancel = ValueUtilities.UnpackBool(cancelBox);
			}
		}

		protected internal void OnFileNameChangeNeeded(object Sender, ref string fileName, ref bool confirm)
		{
			if (eventSink != null)
			{
				string[] nameBox;
				bool[] confirmBox;
				nameBox = ValueUtilities.PackString(fileName);
				confirmBox = ValueUtilities.PackBool(confirm);
				// The host may replace the file name and confirm it. Both values are written back
				// to the native ref parameters.
				eventSink.FireFileNameChangeNeeded(nameBox, confirmBox);
				fileName = ValueUtilities.UnpackString(nameBox);
				confirm = ValueUtilities.UnpackBool(confirmBox);
			}
		}

		protected internal string BuildErrorMessage(Exception error, string message)
		{
			int replyCode;
			string description;
			string result;
			result = message;
			description = "";
			Exception current = error;
			// Only unaccepted-reply errors get a description. Every other exception leaves the
			// message unchanged. For example, a 550 reply during upload yields "Failed to upload
			// the file: Action not taken due to file access error".
			if (current is SBSimpleFTPS.EElFTPSUnacceptedReplyError)
			{
				SBSimpleFTPS.EElFTPSUnacceptedReplyError replyError = (SBSimpleFTPS.EElFTPSUnacceptedReplyError)current;
				// SupplErrorCode carries the numeric FTP reply code. Codes not listed below add no
				// suffix.
				replyCode = replyError.SupplErrorCode;
				switch (replyCode)
				{
					case 500:
					case 501:
					{
						description = "Bad command syntax";
						break;
					}
					case 502:
					case 504:
					// A 202 reply is grouped with 502 and 504 as an unsupported command.
					case 202:
					{
						description = "Command not supported by the server";
						break;
					}
					case 421:
					{
						description = "Service not available";
						break;
					}
					case 425:
					{
						description = "Server could not open data connection";
						break;
					}
					case 426:
					{
						description = "Transfer aborted";
						break;
					}
					case 530:
					{
						description = "User not logged in";
						break;
					}
					case 532:
					{
						description = "Need account for storing files";
						break;
					}
					case 450:
					// A 450 (temporary) reply and a 550 (permanent) reply get the same text.
					case 550:
					{
						description = "Action not taken due to file access error";
						break;
					}
				}
			}
			// The ": description" suffix is added only when a reply code matched above.
			if ((description != null ? description.Length : 0) > 0)
			{
				result = result + ": " + description;
			}
			return result;
		}

		#endregion

		#region Properties

		/// <summary>
		///   Username. 
		/// </summary>
		/// <remarks>
		///   <para> Determines the username that will be used when logging into the remote host.</para>
		///   <para> See also Password property on how to log in anonymously.</para>
		/// </remarks>
		public string GetUsername()
		{
			string result;
			result = FClient.Username;
			return result;
		}

		/// <summary>
		///   Username. 
		/// </summary>
		/// <remarks>
		///   <para> Determines the username that will be used when logging into the remote host.</para>
		///   <para> See also Password property on how to log in anonymously.</para>
		/// </remarks>
		public void SetUsername(string value)
		{
			FClient.Username = value;
		}

		/// <summary>
		///   User password. 
		/// </summary>
		/// <remarks>
		///   <para>The value is used to log in when communicating with a remote host.</para>
		///   <para>When anonymous userid is used which in most cases needs the userid in a form e-mail address, 
		///   the <b>password must contain valid e-mail address</b> (valid form is enough, although it is recommended to be a real one).</para>
		/// </remarks>
		public string GetPassword()
		{
			string result;
			result = FClient.Password;
			return result;
		}

		/// <summary>
		///   User password. 
		/// </summary>
		/// <remarks>
		///   <para>The value is used to log in when communicating with a remote host.</para>
		///   <para>When anonymous userid is used which in most cases needs the userid in a form e-mail address, 
		///   the <b>password must contain valid e-mail address</b> (valid form is enough, although it is recommended to be a real one).</para>
		/// </remarks>
		public void SetPassword(string value)
		{
			FClient.Password = value;
		}

		/// <summary>
		///   Controls whether passive or active data transfer mode is used. 
		/// </summary>
		/// <remarks>
		/// <para>Setting this property to <b>true</b> (default) will make the class use passive mode data transfer. 
		/// 	This is the preferred mode of data transfer for most FTP clients, since it works through firewalls better. 
		/// 	If the passive mode does not work, active data transfer mode can be tried as an alternative by setting this property to <b>false</b> (active mode).</para> 
		///   <para>In either mode, all data is transferred on a different TCP connection than the one used
		/// 	for commands. Typically, in the active mode, the client will listen on some random TCP port, then tells the server to connect to that port and send data.
		///   In the passive mode, the server will listen on a random TCP port and wait for the client to connect.
		/// 	In the latter case, it is assumed that the client will be able to connect to any other TCP port on the server, as in the case of active mode.</para>
		///   <para>Some servers may only support one of the two modes. Enabling passive mode can decrease performance in certain cases, depending on the server type.</para>
		/// </remarks>
		public bool GetPassiveMode()
		{
			bool result;
			result = FClient.PassiveMode;
			return result;
		}

		/// <summary>
		///   Controls whether passive or active data transfer mode is used. 
		/// </summary>
		/// <remarks>
		/// <para>Setting this property to <b>true</b> (default) will make the class use passive mode data transfer. 
		/// 	This is the preferred mode of data transfer for most FTP clients, since it works through firewalls better. 
		/// 	If the passive mode does not work, active data transfer mode can be tried as an alternative by setting this property to <b>false</b> (active mode).</para> 
		///   <para>In either mode, all data is transferred on a different TCP connection than the one used
		/// 	for commands. Typically, in the active mode, the client will listen on some random TCP port, then tells the server to connect to that port and send data.
		///   In the passive mode, the server will listen on a random TCP port and wait for the client to connect.
		/// 	In the latter case, it is assumed that the client will be able to connect to any other TCP port on the server, as in the case of active mode.</para>
		///   <para>Some servers may only support one of the two modes. Enabling passive mode can decrease performance in certain cases, depending on the server type.</para>
		/// </remarks>
		public void SetPassiveMode(bool value)
		{
			FClient.PassiveMode = value;
		}

		/// <summary>
		///   The description of the remote host's control channel. 
		/// </summary>
		/// <remarks>
		///   The description of the remote host's control channel.
		/// </remarks>
		public ConnectionInfoCore GetControlConnectionInfo()
		{
			ConnectionInfoCore result;
			result = HandshakeData;
			return result;
		}

		/// <summary>
		///   The description of the remote host's data channel. 
		/// </summary>
		/// <remarks>
		///   The description of the remote host's data channel.
		/// </remarks>
		public ConnectionInfoCore GetDataConnectionInfo()
		{
			ConnectionInfoCore result;
			result = dataConnectionInfo;
			return result;
		}

		/// <summary>
		///   This property list the available transfer types for the FTP client. 
		/// </summary>
		/// <remarks>
		///   <para> This property determines the way in which the data is transferred over the wire.</para>
		///   <para>Possible values:</para>
		///   <list  type="table">
		///	<listheader>
		///		<term>Types</term>
		///		<description>Description</description>
		///	</listheader>
		///	<item>
		///		<term>ftDefault = 0</term>
		///		<description>Default transfer type.</description>
		///	</item>
		///	<item>	
		///		<term>ftBinary = 1</term>
		///		<description>Binary transfer.</description>
		///	</item>
		///   </list>
		/// </remarks>
		public int GetTransferType()
		{
			int result;
			// Any native type other than the two known ones is reported as 1.
			switch (FClient.TransferType)
			{
				case SBSimpleFTPS.TSBFtpTransferType.ftDefault:
				{
					result = (int)(0);
					break;
				}
				case SBSimpleFTPS.TSBFtpTransferType.ftBinary:
				{
					result = (int)(1);
					break;
				}
				default:
				{
					result = (int)(1);
					break;
				}
			}
			return result;
		}

		/// <summary>
		///   This property list the available transfer types for the FTP client. 
		/// </summary>
		/// <remarks>
		///   <para> This property determines the way in which the data is transferred over the wire.</para>
		///   <para>Possible values:</para>
		///   <list  type="table">
		///	<listheader>
		///		<term>Types</term>
		///		<description>Description</description>
		///	</listheader>
		///	<item>
		///		<term>ftDefault = 0</term>
		///		<description>Default transfer type.</description>
		///	</item>
		///	<item>	
		///		<term>ftBinary = 1</term>
		///		<description>Binary transfer.</description>
		///	</item>
		///   </list>
		/// </remarks>
		public void SetTransferType([LabelAttribute("FtpTransferType")]  int value)
		{
			int mode;
			mode = value;
			switch (mode)
			{
				case 0:
				{
					FClient.TransferType = SBSimpleFTPS.TSBFtpTransferType.ftDefault;
					break;
				}
				case 1:
				{
					FClient.TransferType = SBSimpleFTPS.TSBFtpTransferType.ftBinary;
					break;
				}
				default:
				{
					ValueUtilities.ThrowWithCode(0x100004, "Unsupported transfer type");
					break;
				}
			}
		}

		/// <summary>
		///   Controls whether subsequent data connections are to be encrypted. 
		/// </summary>
		/// <remarks>
		///   Setting this property to <b>true</b> will make the class use an encrypted connection for subsequent data transfers.
		/// </remarks>
		public bool GetEncryptDataChannel()
		{
			bool result;
			result = FClient.EncryptDataChannel;
			return result;
		}

		/// <summary>
		///   Controls whether subsequent data connections are to be encrypted. 
		/// </summary>
		/// <remarks>
		///   Setting this property to <b>true</b> will make the class use an encrypted connection for subsequent data transfers.
		/// </remarks>
		public void SetEncryptDataChannel(bool value)
		{
			FClient.EncryptDataChannel = value;
		}

		/// <summary>
		///   Specifies whether class should adjust incorrect passive mode IP addresses. 
		/// </summary>
		/// <remarks>
		///   In PASV mode it is possible that the IP address returned by the server is incorrect.
		/// 	This may occur if the server is behind NAT.
		/// 	Setting this property to <b>true</b> will make the class replace the wrong server IP address with that of the one specified in  the <b>Address</b> property.
		/// </remarks>
		public bool GetAdjustPasvAddress()
		{
			bool result;
			result = FClient.AdjustPasvAddress;
			return result;
		}

		/// <summary>
		///   Specifies whether class should adjust incorrect passive mode IP addresses. 
		/// </summary>
		/// <remarks>
		///   In PASV mode it is possible that the IP address returned by the server is incorrect.
		/// 	This may occur if the server is behind NAT.
		/// 	Setting this property to <b>true</b> will make the class replace the wrong server IP address with that of the one specified in  the <b>Address</b> property.
		/// </remarks>
		public void SetAdjustPasvAddress(bool value)
		{
			FClient.AdjustPasvAddress = value;
		}

		/// <summary>
		///   Current file offset (in bytes), used for resuming file transfers 
		/// </summary>
		/// <remarks>
		///   Current file offset (in bytes), used for resuming file transfers. 
		/// </remarks>
		public long GetRestartOffset()
		{
			long result;
			result = restartOffset;
			return result;
		}

		/// <summary>
		///   Current file offset (in bytes), used for resuming file transfers 
		/// </summary>
		/// <remarks>
		///   Current file offset (in bytes), used for resuming file transfers. 
		/// </remarks>
		public void SetRestartOffset(long value)
		{
			restartOffset = value;
		}

		/// <summary>
		///   Value of ACCT command sent to server. 
		/// </summary>
		public string GetAccountInfo()
		{
			string result;
			result = FClient.AccountInfo;
			return result;
		}

		/// <summary>
		///   Value of ACCT command sent to server. 
		/// </summary>
		public void SetAccountInfo(string value)
		{
			FClient.AccountInfo = value;
		}

		/// <summary>
		///   Specifies whether MODE Z or NOOP command is used to keep idle connection alive. 
		/// </summary>
		/// <remarks>
		/// <para>This property specifies the command that is used to keep an idle TLS connection from shutting down by timeout. If this command is not supported by the server, an error will be reported. </para>
		///   	   <para>This property applies to both control and data channels that are secured with TLS. </para>
		/// </remarks>
		public bool GetModeZ()
		{
			bool result;
			result = FClient.ModeZ;
			return result;
		}

		/// <summary>
		///   Specifies whether MODE Z or NOOP command is used to keep idle connection alive. 
		/// </summary>
		/// <remarks>
		/// <para>This property specifies the command that is used to keep an idle TLS connection from shutting down by timeout. If this command is not supported by the server, an error will be reported. </para>
		///   	   <para>This property applies to both control and data channels that are secured with TLS. </para>
		/// </remarks>
		public void SetModeZ(bool value)
		{
			FClient.ModeZ = value;
		}

		/// <summary>
		///   Displays the logged information for the control channel. 
		/// </summary>
		/// <remarks>
		///   <para> This property displays the logged information for the control channel.</para>
		/// </remarks>
		public string GetControlChannelLog()
		{
			string result;
			result = controlChannelLog;
			return result;
		}

		/// <summary>
		///   The last returned entry from the LIST operation. 
		/// </summary>
		public FtpListEntryData GetLastListEntry()
		{
			FtpListEntryData result;
			result = lastListEntry;
			return result;
		}

		/// <summary>
		///   This property displays whether the component is connected to the remote host. 
		/// </summary>
		/// <remarks>
		///   <para> To connect to a remote host, call the <b>Connect()</b> method, specifying the hostname and port of the remote host. If desired, the SSL mode can be specified by setting the <b>SSLMode</b> property. Once the connection is opened, the <b>Active</b> property will return true.</para>
		///   <para> To close the connection and the data channel, if open, call the <b>Disconnect()</b> method. The <b>Active</b> property will then return false.</para>
		///   <para> While connected, you can issue any commands supported by the remote host, for file upload/download and management.</para>
		/// </remarks>
		public bool GetActive()
		{
			bool result;
			result = FClient.Active;
			return result;
		}

		/// <summary>
		///   The way the writing to already existing target file is handled. 
		/// </summary>
		/// <remarks>
		///   <para> This property determines what to do when the file to write to already exists.</para>
		///   <para>Possible values:</para>
		///   <list  type="table">
		///	<listheader>
		///		<term>Modes</term>
		///		<description>Description</description>
		///	</listheader>
		///	<item>
		///		<term>fmOverwrite = 0</term>
		///		<description>Default mode, overwrites the file without any warning or dismay.</description>
		///	</item>
		///	<item>	
		///		<term>fmSkip = 1</term>
		///		<description>Skip the existing file, no further actions are to be taken.</description>
		///	</item>
		///	<item>	
		///		<term>fmAppendToEnd = 2</term>
		///		<description>Append to existing file.</description>
		///	</item>
		///	<item>	
		///		<term>fmResume = 3</term>
		///		<description>Resume file transfer from the point of the last stall. Note that the granularity of a single
		///transfer is one file - that is, if some of the files made it, these will not be
		///downloaded or overwritten.</description>
		///	</item>
		///	<item>	
		///		<term>fmOverwriteIfDiffSize = 4</term>
		///		<description>Overwrites the file, if the size of the file to be saved is different from the size of the existing file.</description>
		///	</item>
		///	<item>	
		///		<term>fmSaveWithNewName = 5</term>
		///		<description>Saves the file with a new name.</description>
		///	</item>
		///	<item>	
		///		<term>fmRenameExistingTarget = 6</term>
		///		<description>Renames the existing target file.</description>
		///	</item>
		///   </list>
		/// </remarks>
		public int GetFileTransferMode()
		{
			int result;
			switch (FMode)
			{
				case SBTypes.TSBFileTransferMode.ftmOverwrite:
				{
					result = (int)(0);
					break;
				}
				case SBTypes.TSBFileTransferMode.ftmSkip:
				{
					result = (int)(1);
					break;
				}
				case SBTypes.TSBFileTransferMode.ftmAppendToEnd:
				{
					result = (int)(2);
					break;
				}
				case SBTypes.TSBFileTransferMode.ftmResume:
				{
					result = (int)(3);
					break;
				}
				case SBTypes.TSBFileTransferMode.ftmOverwriteIfDiffSize:
				{
					result = (int)(4);
					break;
				}
				case SBTypes.TSBFileTransferMode.ftmSaveWithNewName:
				{
					result = (int)(5);
					break;
				}
				case SBTypes.TSBFileTransferMode.ftmRenameExistingTarget:
				{
					result = (int)(6);
					break;
				}
				default:
				{
					// An unrecognised native mode is reported as 0.
					result = (int)(0);
					break;
				}
			}
			return result;
		}

		/// <summary>
		///   The way the writing to already existing target file is handled. 
		/// </summary>
		/// <remarks>
		///   <para> This property determines what to do when the file to write to already exists.</para>
		///   <para>Possible values:</para>
		///   <list  type="table">
		///	<listheader>
		///		<term>Modes</term>
		///		<description>Description</description>
		///	</listheader>
		///	<item>
		///		<term>fmOverwrite = 0</term>
		///		<description>Default mode, overwrites the file without any warning or dismay.</description>
		///	</item>
		///	<item>	
		///		<term>fmSkip = 1</term>
		///		<description>Skip the existing file, no further actions are to be taken.</description>
		///	</item>
		///	<item>	
		///		<term>fmAppendToEnd = 2</term>
		///		<description>Append to existing file.</description>
		///	</item>
		///	<item>	
		///		<term>fmResume = 3</term>
		///		<description>Resume file transfer from the point of the last stall. Note that the granularity of a single
		///transfer is one file - that is, if some of the files made it, these will not be
		///downloaded or overwritten.</description>
		///	</item>
		///	<item>	
		///		<term>fmOverwriteIfDiffSize = 4</term>
		///		<description>Overwrites the file, if the size of the file to be saved is different from the size of the existing file.</description>
		///	</item>
		///	<item>	
		///		<term>fmSaveWithNewName = 5</term>
		///		<description>Saves the file with a new name.</description>
		///	</item>
		///	<item>	
		///		<term>fmRenameExistingTarget = 6</term>
		///		<description>Renames the existing target file.</description>
		///	</item>
		///   </list>
		/// </remarks>
		public void SetFileTransferMode([LabelAttribute("FileTransferMode")]  int value)
		{
			int mode;
			mode = value;
			switch (mode)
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
					// Values outside 0..6 throw, and the current mode is left as it was.
					ValueUtilities.ThrowWithCode(0x100004, "Unsupported transfer mode");
					break;
				}
			}
		}

		/// <summary>
		///   Determines whether files will be only copied or completely moved to the destination. 
		/// </summary>
		/// <remarks>
		/// <para>Determines whether files will be only copied or completely moved to the destination.</para>
		///   	   <para>Possible values:</para>
		///   <list  type="table">
		///	<listheader>
		///		<term>Modes</term>
		///		<description>Description</description>
		///	</listheader>
		///	<item>
		///		<term>fcmCopy = 0</term>
		///		<description>Default mode, simply copy the file (do not remove original)</description>
		///	</item>
		///	<item>    
		///		<term>fcmCopyAndDeleteImmediate = 1</term>
		///		<description>Copy the file and the source file immediately after the completion of the transfer operation, do not reserve the file in the temporal folder</description>
		///	</item>
		///	<item>    
		///		<term>fcmCopyAndDeleteOnCompletion = 2</term>
		///		<description>Copy the file and delete the source file on completion of the whole operation (if all files have been downloaded or uploaded successfully). Reserve the original file or directory in the temporal folder.</description>
		///	</item>
		///   </list>
		/// </remarks>
		public int GetFileCopyMode()
		{
			int result;
			switch (FCopyMode)
			{
				case SBTypes.TSBFileCopyMode.fcmCopy:
				{
					result = (int)(0);
					break;
				}
				case SBTypes.TSBFileCopyMode.fcmCopyAndDeleteImmediate:
				{
					result = (int)(1);
					break;
				}
				case SBTypes.TSBFileCopyMode.fcmCopyAndDeleteOnCompletion:
				{
					result = (int)(2);
					break;
				}
				default:
				{
					// An unrecognised native copy mode is reported as 0.
					result = (int)(0);
					break;
				}
			}
			return result;
		}

		/// <summary>
		///   Determines whether files will be only copied or completely moved to the destination. 
		/// </summary>
		/// <remarks>
		/// <para>Determines whether files will be only copied or completely moved to the destination.</para>
		///   	   <para>Possible values:</para>
		///   <list  type="table">
		///	<listheader>
		///		<term>Modes</term>
		///		<description>Description</description>
		///	</listheader>
		///	<item>
		///		<term>fcmCopy = 0</term>
		///		<description>Default mode, simply copy the file (do not remove original)</description>
		///	</item>
		///	<item>    
		///		<term>fcmCopyAndDeleteImmediate = 1</term>
		///		<description>Copy the file and the source file immediately after the completion of the transfer operation, do not reserve the file in the temporal folder</description>
		///	</item>
		///	<item>    
		///		<term>fcmCopyAndDeleteOnCompletion = 2</term>
		///		<description>Copy the file and delete the source file on completion of the whole operation (if all files have been downloaded or uploaded successfully). Reserve the original file or directory in the temporal folder.</description>
		///	</item>
		///   </list>
		/// </remarks>
		public void SetFileCopyMode([LabelAttribute("FileCopyMode")]  int value)
		{
			int mode;
			mode = value;
			switch (mode)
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
					ValueUtilities.ThrowWithCode(0x100004, "Unsupported copy mode");
					break;
				}
			}
		}

		/// <summary>
		///   Determines whether names conversion is applicable, and if so, specifies the case of the letters in names, that will be applied for all files with no regard to the nomenclature on the remote and local side (if applicable). 
		/// </summary>
		/// <remarks>
		///   <para> Determines whether names conversion is applicable, and if so, specifies the case of the letters in names, that will be applied for all files with no regard to the nomenclature on the remote and local side (if applicable).</para>
		///   <para> Possible values:</para>
		///   <list  type="table">
		///	<listheader>
		///		<term>Modes</term>
		///		<description>Description</description>
		///	</listheader>
		///	<item>
		///		<term>sccNone = 0</term>
		///		<description>Default mode, no special conversion.</description>
		///	</item>
		///	<item>    
		///		<term>sccLower = 1</term>
		///		<description>All the names should be in lower-case.</description>
		///	</item>
		///	<item>    
		///		<term>sccUpper = 2</term>
		///		<description>All the names should be in upper-case.</description>
		///	</item>
		///   </list>
		/// </remarks>
		public int GetCaseConversion()
		{
			int result;
			switch (FCaseConversion)
			{
				case SBTypes.TSBCaseConversion.sccNone:
				{
					result = (int)(0);
					break;
				}
				case SBTypes.TSBCaseConversion.sccLower:
				{
					result = (int)(1);
					break;
				}
				case SBTypes.TSBCaseConversion.sccUpper:
				{
					result = (int)(2);
					break;
				}
				default:
				{
					// An unrecognised native conversion is reported as 0.
					result = (int)(0);
					break;
				}
			}
			return result;
		}

		/// <summary>
		///   Determines whether names conversion is applicable, and if so, specifies the case of the letters in names, that will be applied for all files with no regard to the nomenclature on the remote and local side (if applicable). 
		/// </summary>
		/// <remarks>
		///   <para> Determines whether names conversion is applicable, and if so, specifies the case of the letters in names, that will be applied for all files with no regard to the nomenclature on the remote and local side (if applicable).</para>
		///   <para> Possible values:</para>
		///   <list  type="table">
		///	<listheader>
		///		<term>Modes</term>
		///		<description>Description</description>
		///	</listheader>
		///	<item>
		///		<term>sccNone = 0</term>
		///		<description>Default mode, no special conversion.</description>
		///	</item>
		///	<item>    
		///		<term>sccLower = 1</term>
		///		<description>All the names should be in lower-case.</description>
		///	</item>
		///	<item>    
		///		<term>sccUpper = 2</term>
		///		<description>All the names should be in upper-case.</description>
		///	</item>
		///   </list>
		/// </remarks>
		public void SetCaseConversion([LabelAttribute("CaseConversionType")]  int value)
		{
			int mode;
			mode = value;
			switch (mode)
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
					ValueUtilities.ThrowWithCode(0x100004, "Unsupported case conversion");
					break;
				}
			}
		}

		/// <summary>
		///   The AUTH command to use when explicit SSL mode is used. 
		/// </summary>
		/// <remarks>
		///   <para> This property determines which AUTH command is sent to the remote server if explicit SSL is used.</para>
		///   <para> Possible values:</para>
		///   <list  type="table">
		///	<listheader>
		///		<term>Commands</term>
		///		<description>Description</description>
		///	</listheader>
		///	<item>
		///		<term>acAuthAuto = 0</term>
		///		<description>Auto select mode.</description>
		///	</item>
		///	<item>    
		///		<term>acAuthTLS = 1</term>
		///		<description>Sends "AUTH TLS" command.</description>
		///	</item>
		///	<item>    
		///		<term>acAuthSSL = 2</term>
		///		<description>Sends "AUTH SSL" command.</description>
		///	</item>
		///	<item>    
		///		<term>acAuthTLSP = 3</term>
		///		<description>Sends "AUTH TLS-P" command.</description>
		///	</item>
		///	<item>    
		///		<term>acAuthTLSC = 4</term>
		///		<description>Sends "AUTH TLS-C" command.</description>
		///	</item>
		///   </list>
		/// </remarks>
		public int GetAuthCmd()
		{
			int result;
			switch (FClient.AuthCmd)
			{
				case SBSimpleFTPS.TSBFtpAuthCmd.acAuthAuto:
				{
					result = (int)(0);
					break;
				}
				case SBSimpleFTPS.TSBFtpAuthCmd.acAuthTLS:
				{
					result = (int)(1);
					break;
				}
				case SBSimpleFTPS.TSBFtpAuthCmd.acAuthSSL:
				{
					result = (int)(2);
					break;
				}
				case SBSimpleFTPS.TSBFtpAuthCmd.acAuthTLSP:
				{
					result = (int)(3);
					break;
				}
				case SBSimpleFTPS.TSBFtpAuthCmd.acAuthTLSC:
				{
					result = (int)(4);
					break;
				}
				default:
				{
					// An unrecognised native auth command is reported as 0.
					result = (int)(0);
					break;
				}
			}
			return result;
		}

		/// <summary>
		///   The AUTH command to use when explicit SSL mode is used. 
		/// </summary>
		/// <remarks>
		///   <para> This property determines which AUTH command is sent to the remote server if explicit SSL is used.</para>
		///   <para> Possible values:</para>
		///   <list  type="table">
		///	<listheader>
		///		<term>Commands</term>
		///		<description>Description</description>
		///	</listheader>
		///	<item>
		///		<term>acAuthAuto = 0</term>
		///		<description>Auto select mode.</description>
		///	</item>
		///	<item>    
		///		<term>acAuthTLS = 1</term>
		///		<description>Sends "AUTH TLS" command.</description>
		///	</item>
		///	<item>    
		///		<term>acAuthSSL = 2</term>
		///		<description>Sends "AUTH SSL" command.</description>
		///	</item>
		///	<item>    
		///		<term>acAuthTLSP = 3</term>
		///		<description>Sends "AUTH TLS-P" command.</description>
		///	</item>
		///	<item>    
		///		<term>acAuthTLSC = 4</term>
		///		<description>Sends "AUTH TLS-C" command.</description>
		///	</item>
		///   </list>
		/// </remarks>
		public void SetAuthCmd([LabelAttribute("FtpAuthCmd")]  int value)
		{
			int command;
			command = value;
			switch (command)
			{
				case 0:
				{
					FClient.AuthCmd = SBSimpleFTPS.TSBFtpAuthCmd.acAuthAuto;
					break;
				}
				case 1:
				{
					FClient.AuthCmd = SBSimpleFTPS.TSBFtpAuthCmd.acAuthTLS;
					break;
				}
				case 2:
				{
					FClient.AuthCmd = SBSimpleFTPS.TSBFtpAuthCmd.acAuthSSL;
					break;
				}
				case 3:
				{
					FClient.AuthCmd = SBSimpleFTPS.TSBFtpAuthCmd.acAuthTLSP;
					break;
				}
				case 4:
				{
					FClient.AuthCmd = SBSimpleFTPS.TSBFtpAuthCmd.acAuthTLSC;
					break;
				}
				default:
				{
					ValueUtilities.ThrowWithCode(0x100004, "Unsupported auth command");
					break;
				}
			}
		}

		public int GetOptions()
		{
			int result;
			result = FClient.Options;
			return result;
		}

		public void SetOptions(int value)
		{
			// Only the low five option bits (1, 2, 4, 8, 16) are passed through. For example, 0x23
			// becomes 0x03.
			short options;
			options = (short)(0);
			if ((value & 1) == 1)
			{
				options = (short)(options | 1);
			}
			if ((value & 2) == 2)
			{
				options = (short)(options | 0x02);
			}
			if ((value & 4) == 4)
			{
				options = (short)(options | 0x04);
			}
			if ((value & 8) == 8)
			{
				options = (short)(options | 0x08);
			}
			if ((value & 16) == 16)
			{
				options = (short)(options | 0x10);
			}
			// This replaces all native options, so bit 0x20 (TLSLayerKeepAlives) is cleared by any
			// Options write. TLSLayerKeepAlives must be set after Options.
			FClient.Options = options;
		}

		public ConnectionInfoCore ControlConnectionInfo
		{
			get
			{
				SecureFtpClient _here = this;
				return _here.GetControlConnectionInfo();
			}
		}

		public string AccountInfo
		{
			get
			{
				SecureFtpClient _here = this;
				return _here.GetAccountInfo();
			}
			set
			{
				SecureFtpClient _here = this;
				_here.SetAccountInfo(value);
			}
		}

		public bool ModeZ
		{
			get
			{
				SecureFtpClient _here = this;
				return _here.GetModeZ();
			}
			set
			{
				SecureFtpClient _here = this;
				_here.SetModeZ(value);
			}
		}

		protected internal override string GetConfig(string name)
		{
			SecureFtpClient _here = this;
			string result;
			if (ValueUtilities.EqualsIgnoreCase(name, "ErrorOrigin"))
			{
				result = GetConverter().FormatLong(errorOrigin);
			}
			else
			{
				if (ValueUtilities.EqualsIgnoreCase(name, "ErrorSeverity"))
				{
					result = GetConverter().FormatLong(errorSeverity);
				}
				else
				{
					if (ValueUtilities.EqualsIgnoreCase(name, "CopyMode"))
					{
						result = GetConverter().FormatLong(_here.GetFileCopyMode());
					}
					else
					{
						if (ValueUtilities.EqualsIgnoreCase(name, "CaseSensitive"))
						{
							result = GetConverter().FormatBool(caseSensitive);
						}
						else
						{
							if (ValueUtilities.EqualsIgnoreCase(name, "CaseConversion"))
							{
								result = GetConverter().FormatLong(_here.GetCaseConversion());
							}
							else
							{
								if (ValueUtilities.EqualsIgnoreCase(name, "ExtMLSTSupported"))
								{
									result = GetConverter().FormatBool(FClient.ExtMLSTSupported);
								}
								else
								{
									if (ValueUtilities.EqualsIgnoreCase(name, "ExtMDTMSupported"))
									{
										result = GetConverter().FormatBool(FClient.ExtMDTMSupported);
									}
									else
									{
										if (ValueUtilities.EqualsIgnoreCase(name, "ExtMFMTSupported"))
										{
											result = GetConverter().FormatBool(FClient.ExtMFMTSupported);
										}
										else
										{
											if (ValueUtilities.EqualsIgnoreCase(name, "ExtSIZESupported"))
											{
												result = GetConverter().FormatBool(FClient.ExtSIZESupported);
											}
											else
											{
												if (ValueUtilities.EqualsIgnoreCase(name, "ExtRESTSupported"))
												{
													result = GetConverter().FormatBool(FClient.ExtRESTSupported);
												}
												else
												{
													if (ValueUtilities.EqualsIgnoreCase(name, "ExtXCRCSupported"))
													{
														result = GetConverter().FormatBool(FClient.ExtXCRCSupported);
													}
													else
													{
														if (ValueUtilities.EqualsIgnoreCase(name, "ExtXMD5Supported"))
														{
															result = GetConverter().FormatBool(FClient.ExtXMD5Supported);
														}
														else
														{
															if (ValueUtilities.EqualsIgnoreCase(name, "ExtXSHA1Supported"))
															{
																result = GetConverter().FormatBool(FClient.ExtXSHA1Supported);
															}
															else
															{
																if (ValueUtilities.EqualsIgnoreCase(name, "ExtOPTSUTF8Supported"))
																{
																	result = GetConverter().FormatBool(FClient.ExtOPTSUTF8Supported);
																}
																else
																{
																	if (ValueUtilities.EqualsIgnoreCase(name, "ExtHOSTSupported"))
																	{
																		result = GetConverter().FormatBool(FClient.ExtHOSTSupported);
																	}
																	else
																	{
																		if (ValueUtilities.EqualsIgnoreCase(name, "LocalNewLineConvention"))
																		{
																			result = GetConverter().FormatBytes(FClient.LocalNewLineConvention);
																		}
																		else
																		{
																			if (ValueUtilities.EqualsIgnoreCase(name, "AuthCmd"))
																			{
																				result = GetConverter().FormatLong(_here.GetAuthCmd());
																			}
																			else
																			{
																				if (ValueUtilities.EqualsIgnoreCase(name, "AccountInfo"))
																				{
																					result = GetConverter().FormatString(_here.AccountInfo);
																				}
																				else
																				{
																					if (ValueUtilities.EqualsIgnoreCase(name, "ModeZ"))
																					{
																						result = GetConverter().FormatBool(_here.ModeZ);
																					}
																					else
																					{
																						if (ValueUtilities.EqualsIgnoreCase(name, "FTPBufferSize"))
																						{
																							result = GetConverter().FormatLong(FClient.FTPBufferSize);
																						}
																						else
																						{
																							if (ValueUtilities.EqualsIgnoreCase(name, "FTPTextBufferSize"))
																							{
																								result = GetConverter().FormatLong(FClient.FTPTextBufferSize);
																							}
																							else
																							{
																								if (ValueUtilities.EqualsIgnoreCase(name, "ListenTimeout"))
																								{
																									result = GetConverter().FormatLong(FClient.ListenTimeout);
																								}
																								else
																								{
																									if (ValueUtilities.EqualsIgnoreCase(name, "TransferTimeout"))
																									{
																										result = GetConverter().FormatLong(FClient.TransferTimeout);
																									}
																									else
																									{
																										if (ValueUtilities.EqualsIgnoreCase(name, "TransferKeepAliveInterval"))
																										{
																											result = GetConverter().FormatLong(FClient.TransferKeepAliveInterval);
																										}
																										else
																										{
																											if (ValueUtilities.EqualsIgnoreCase(name, "TLSLayerKeepAlives"))
																											{
																												// TLSLayerKeepAlives has no field of its own. It is
																												// read from bit 0x20 of the native Options.
																												result = GetConverter().FormatBool((FClient.Options & 0x20) == 0x20);
																											}
																											else
																											{
																												if (ValueUtilities.EqualsIgnoreCase(name, "ConcurrentConnections"))
																												{
																													result = GetConverter().FormatLong(FClient.ConcurrentConnections);
																												}
																												else
																												{
																													if (ValueUtilities.EqualsIgnoreCase(name, "MinSizeForConcurrentDownload"))
																													{
																														result = GetConverter().FormatLong(FClient.MinSizeForConcurrentDownload);
																													}
																													else
																													{
																														if (ValueUtilities.EqualsIgnoreCase(name, "Options"))
																														{
																															result = GetConverter().FormatLong(_here.GetOptions());
																														}
																														else
																														{
																															if (ValueUtilities.EqualsIgnoreCase(name, "UseProxySettingsForDataChannel"))
																															{
																																result = GetConverter().FormatBool(FClient.UseProxySettingsForDataChannel);
																															}
																															else
																															{
																																if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
																																{
																																	result = GetConverter().FormatString(tempPath);
																																}
																																else
																																{
																																	if (ValueUtilities.EqualsIgnoreCase(name, "CloseQuietly"))
																																	{
																																		result = GetConverter().FormatBool(closeQuietly);
																																	}
																																	else
																																	{
																																		if (ValueUtilities.EqualsIgnoreCase(name, "EventOrigin"))
																																		{
																																			// EventOrigin is 0 when there is no native client, 2
																																			// when the current event comes from the data
																																			// channel, and 1 when it comes from the control
																																			// channel.
																																			if (FClient != null)
																																			{
																																				if (FClient.EvtOriginatesFromDataChannel)
																																				{
																																					result = GetConverter().FormatLong(2);
																																				}
																																				else
																																				{
																																					result = GetConverter().FormatLong(1);
																																				}
																																			}
																																			else
																																			{
																																				result = GetConverter().FormatLong(0);
																																			}
																																		}
																																		else
																																		{
																																			if (ValueUtilities.EqualsIgnoreCase(name, "ControlChannelLog"))
																																			{
																																				result = GetConverter().FormatString(controlChannelLog);
																																			}
																																			else
																																			{
																																				if (ValueUtilities.EqualsIgnoreCase(name, "UseUTF8IfAvailable"))
																																				{
																																					result = GetConverter().FormatBool(FClient.UseUTF8IfAvailable);
																																				}
																																				else
																																				{
																																					if (ValueUtilities.EqualsIgnoreCase(name, "DataPort"))
																																					{
																																						result = GetConverter().FormatLong(FClient.DataSocketBinding.Port);
																																					}
																																					else
																																					{
																																						if (ValueUtilities.EqualsIgnoreCase(name, "DataPortRangeFrom"))
																																						{
																																							result = GetConverter().FormatLong(FClient.DataSocketBinding.PortRangeFrom);
																																						}
																																						else
																																						{
																																							if (ValueUtilities.EqualsIgnoreCase(name, "DataPortRangeTo"))
																																							{
																																								result = GetConverter().FormatLong(FClient.DataSocketBinding.PortRangeTo);
																																							}
																																							else
																																							{
																																								if (ValueUtilities.EqualsIgnoreCase(name, "DataPortRangeFilter"))
																																								{
																																									result = GetConverter().FormatString(FClient.DataSocketBinding.PortRangeFilter);
																																								}
																																								else
																																								{
																																									// Names not handled here fall through to the base
																																									// settings class, so shared TLS and proxy settings
																																									// are still reachable.
																																									result = base.GetConfig(name);
																																								}
																																							}
																																						}
																																					}
																																				}
																																			}
																																		}
																																	}
																																}
																															}
																														}
																													}
																												}
																											}
																										}
																									}
																								}
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		protected internal override void SetConfig(string name, string value)
		{
			SecureFtpClient _here = this;
			if (ValueUtilities.EqualsIgnoreCase(name, "ErrorOrigin"))
			{
				errorOrigin = GetConverter().ParseIntValue(value);
			}
			else
			{
				if (ValueUtilities.EqualsIgnoreCase(name, "ErrorSeverity"))
				{
					errorSeverity = GetConverter().ParseIntValue(value);
				}
				else
				{
					if (ValueUtilities.EqualsIgnoreCase(name, "CopyMode"))
					{
						// CopyMode, CaseConversion and AuthCmd go through the typed setters, so
						// out-of-range values throw here just as they do through the properties.
						_here.SetFileCopyMode(GetConverter().ParseIntValue(value));
					}
					else
					{
						if (ValueUtilities.EqualsIgnoreCase(name, "CaseSensitive"))
						{
							caseSensitive = GetConverter().ParseBoolValue(value);
						}
						else
						{
							if (ValueUtilities.EqualsIgnoreCase(name, "CaseConversion"))
							{
								_here.SetCaseConversion(GetConverter().ParseIntValue(value));
							}
							else
							{
								if (ValueUtilities.EqualsIgnoreCase(name, "LocalNewLineConvention"))
								{
									FClient.LocalNewLineConvention = GetConverter().ParseBytesValue(value);
								}
								else
								{
									if (ValueUtilities.EqualsIgnoreCase(name, "AuthCmd"))
									{
										_here.SetAuthCmd(GetConverter().ParseIntValue(value));
									}
									else
									{
										if (ValueUtilities.EqualsIgnoreCase(name, "AccountInfo"))
										{
											// AccountInfo and TempPath store the raw string
											// without parsing, so the value is taken as given.
											_here.AccountInfo = GetConverter().FormatRaw(value);
										}
										else
										{
											if (ValueUtilities.EqualsIgnoreCase(name, "ModeZ"))
											{
												_here.ModeZ = GetConverter().ParseBoolValue(value);
											}
											else
											{
												if (ValueUtilities.EqualsIgnoreCase(name, "FTPBufferSize"))
												{
													FClient.FTPBufferSize = GetConverter().ParseIntValue(value);
												}
												else
												{
													if (ValueUtilities.EqualsIgnoreCase(name, "FTPTextBufferSize"))
													{
														FClient.FTPTextBufferSize = GetConverter().ParseIntValue(value);
													}
													else
													{
														if (ValueUtilities.EqualsIgnoreCase(name, "ListenTimeout"))
														{
															FClient.ListenTimeout = GetConverter().ParseIntValue(value);
														}
														else
														{
															if (ValueUtilities.EqualsIgnoreCase(name, "TransferTimeout"))
															{
																FClient.TransferTimeout = GetConverter().ParseIntValue(value);
															}
															else
															{
																if (ValueUtilities.EqualsIgnoreCase(name, "TransferKeepAliveInterval"))
																{
																	FClient.TransferKeepAliveInterval = GetConverter().ParseIntValue(value);
																}
																else
																{
																	if (ValueUtilities.EqualsIgnoreCase(name, "TLSLayerKeepAlives"))
																	{
																		// A value that cannot be parsed counts as false and
																		// clears the bit. The other option bits are kept.
																		if (GetConverter().ParseBoolValueOr(value, false))
																		{
																			FClient.Options = FClient.Options | 0x20;
																		}
																		else
																		{
																			FClient.Options = FClient.Options & ~0x20;
																		}
																	}
																	else
																	{
																		if (ValueUtilities.EqualsIgnoreCase(name, "ConcurrentConnections"))
																		{
																			FClient.ConcurrentConnections = GetConverter().ParseIntValue(value);
																		}
																		else
																		{
																			if (ValueUtilities.EqualsIgnoreCase(name, "MinSizeForConcurrentDownload"))
																			{
																				FClient.MinSizeForConcurrentDownload = GetConverter().ParseIntValue(value);
																			}
																			else
																			{
																				if (ValueUtilities.EqualsIgnoreCase(name, "Options"))
																				{
																					_here.SetOptions(GetConverter().ParseIntValue(value));
																				}
																				else
																				{
																					if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
																					{
																						tempPath = GetConverter().FormatRaw(value);
																					}
																					else
																					{
																						if (ValueUtilities.EqualsIgnoreCase(name, "UseProxySettingsForDataChannel"))
																						{
																							FClient.UseProxySettingsForDataChannel = GetConverter().ParseBoolValue(value);
																						}
																						else
																						{
																							if (ValueUtilities.EqualsIgnoreCase(name, "CloseQuietly"))
																							{
																								closeQuietly = GetConverter().ParseBoolValue(value);
																							}
																							else
																							{
																								if (ValueUtilities.EqualsIgnoreCase(name, "UseUTF8IfAvailable"))
																								{
																									FClient.UseUTF8IfAvailable = GetConverter().ParseBoolValue(value);
																								}
																								else
																								{
																									if (ValueUtilities.EqualsIgnoreCase(name, "DataPort"))
																									{
																										FClient.DataSocketBinding.Port = GetConverter().ParseIntValue(value);
																									}
																									else
																									{
																										if (ValueUtilities.EqualsIgnoreCase(name, "DataPortRangeFrom"))
																										{
																											FClient.DataSocketBinding.PortRangeFrom = GetConverter().ParseIntValue(value);
																										}
																										else
																										{
																											if (ValueUtilities.EqualsIgnoreCase(name, "DataPortRangeTo"))
																											{
																												FClient.DataSocketBinding.PortRangeTo = GetConverter().ParseIntValue(value);
																											}
																											else
																											{
																												if (ValueUtilities.EqualsIgnoreCase(name, "DataPortRangeFilter"))
																												{
																													FClient.DataSocketBinding.PortRangeFilter = GetConverter().FormatRaw(value);
																												}
																												else
																												{
																													// Unknown names go to the base class, which handles
																													// the shared settings.
																													base.SetConfig(name, value);
																												}
																											}
																										}
																									}
																								}
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		#endregion

		#region Unsorted

		protected internal override void ClearState()
		{
			SecureFtpClient _here = this;
			// The base state is cleared first, and then the native client is rebuilt with its
			// defaults.
			base.ClearState();
			// initialize internal FTP object
			_here.InitializeClient();
		}

		public override void DisposeManaged()
		{
			object temp;
			// The native client and the data info are released before the base cleanup runs.
			temp = FClient;
			ValueUtilities.DisposeAndNull(ref temp);
			FClient = (SBSimpleFTPS.TElSimpleFTPSClient)temp;
			temp = dataConnectionInfo;
			ValueUtilities.DisposeAndNull(ref temp);
			dataConnectionInfo = (ConnectionInfoCore)temp;
			base.DisposeManaged();
		}

		public static void RegisterComponent()
		{
			RegisterDescriptor(SecureFtpClientFactory.Instance15);
		}

		public static void UnregisterComponent()
		{
			UnregisterDescriptor(SecureFtpClientFactory.Instance15);
		}

		[MethodInfoAttribute("Connect")]
		public void Connect(string address, int port)
		{
			SecureFtpClient _here = this;
			if (SBStrUtils.__Global.StringIsEmpty(address))
			{
				ValueUtilities.ThrowWithCode(0x100001, "No address specified");
			}
			if (FClient.Active)
			{
				ValueUtilities.ThrowWithCode(0x100003, "The component is already connected");
			}
			// Settings and certificate stores are copied into the native client before the SSL
			// mode and address are applied, and before Open is called.
			_here.ApplyFTPClientSettings(FClient);
			_here.CopyStoresToNative();
			switch (SessionState.TlsModeValue)
			{
				case 1:
				{
					FClient.UseSSL = false;
					break;
				}
				// smImplicitThenExplicit is not passed to the native client. It connects without
				// TLS here, the same as smNone.
				case 4:
				{
					FClient.UseSSL = false;
					break;
				}
				case 3:
				{
					FClient.UseSSL = true;
					FClient.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
					break;
				}
				case 2:
				{
					FClient.UseSSL = true;
					FClient.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
					break;
				}
				default:
				{
					FClient.UseSSL = false;
					break;
				}
			}
			// set remote address
			FClient.Address = address;
			// Port 0 means pick the default: 990 for implicit TLS, and 21 for explicit TLS or
			// plain FTP.
			if (port == 0)
			{
				if (FClient.UseSSL)
				{
					if (FClient.SSLMode == SBSSLCommon.TSBSSLMode.smImplicit)
					{
						FClient.Port = (int)(990);
					}
					else
					{
						FClient.Port = (int)(21);
					}
				}
				else
				{
					FClient.Port = (int)(21);
				}
			}
			else
			{
				FClient.Port = port;
			}
			// The log is cleared at each Connect, so it holds only the exchange of the current
			// session. InitializeClient also clears it.
			controlChannelLog = "";
			try
			{
				// connecting
				_here.RaiseIntercept((int)(0), "FTPClient.BeforeOpenConnection.FTPClient", FClient);
				FClient.Open();
				// Connection info is loaded right after Open, so it is already filled while Login
				// runs. It is loaded again in finally.
				_here.ControlConnectionInfo.Load(FClient.ControlConnectionInfo);

				FClient.Login();
				// Certificates received during the handshake are dropped once the login succeeds.
				ReceivedStore.Clear();
			}
			catch (Exception error)
			{
				// close the connection before reporting the failure
				string message;
				// The message is built from the original error before Close is called, so a
				// failure while closing cannot replace it.
				message = _here.BuildErrorMessage(error, "Connection failed");
				try
				{
					// Errors from the forced close are swallowed, so the caller always sees the
					// connect or login failure rather than a cleanup error.
					FClient.Close(true);
				}
				catch (Exception)
				{
				}
				StreamUtils.ThrowWithMessage(error, message);
			}
			finally
			{
				// The tunnel response and connection info are refreshed in finally, so they are
				// available even after a failed connect.
				if (ProtocolState.proxyType == 3)
				{
					ProtocolState.responseHeaders = FClient.WebTunnelResponseHeaders.Text;
					ProtocolState.responseBody = FClient.WebTunnelResponseBody;
				}
				_here.ControlConnectionInfo.Load(FClient.ControlConnectionInfo);
			}

		}

		[MethodInfoAttribute("Disconnect")]
		public void Disconnect()
		{
			if (FClient.Active)
			{
				try
				{
					// closeQuietly comes from the CloseQuietly config setting. Disconnect does
					// nothing when the client is not active.
					FClient.Close(closeQuietly);
				}
				catch (Exception error)
				{
					StreamUtils.ThrowWithMessage(error, "Disconnect failed");
				}
			}
		}

		/// <summary>
		///   Sends an upload file request. 
		/// </summary>
		/// <remarks>
		///  Sends an upload file request to upload local file to the remote host. 
		/// </remarks>
		[MethodInfoAttribute("UploadFile")]
		public void UploadFile(string localFile, string remoteFile)
		{
			SecureFtpClient _here = this;
			_here.UploadFileInternal(localFile, remoteFile, false);
		}

		/// <summary>
		///   Sends an upload stream request. 
		/// </summary>
		/// <remarks>
		///  Sends an upload stream request to upload the data from the local stream to the remote host. 
		/// </remarks>
		[MethodInfoAttribute("UploadStream")]
		public void UploadStream(System.IO.Stream localStream, string remoteFile)
		{
			SecureFtpClient _here = this;
			_here.UploadStreamInternal(localStream, remoteFile, false);
		}

		/// <summary>
		///   Sends an upload bytes request. 
		/// </summary>
		/// <remarks>
		///  Sends an upload bytes request to upload the contents of the specified buffer to the remote host. 
		/// </remarks>
		[MethodInfoAttribute("UploadBytes")]
		public void UploadBytes(byte[] bytes, string remoteFile)
		{
			SecureFtpClient _here = this;
			System.IO.Stream stream;
			// The wrapped stream is disposed even when the upload throws.
			stream = StreamUtils.WrapBytesAsStream(bytes);
			try
			{
				_here.UploadStreamInternal(stream, remoteFile, false);
			}
			finally
			{
				object temp = stream;
				ValueUtilities.DisposeAndNull(ref temp);
				stream = (System.IO.Stream)temp;
			}

		}

		/// <summary>
		///   Sends an upload files request. 
		/// </summary>
		/// <remarks>
		///   Uploads files from the local host to the remote host.  
		/// </remarks>
		[MethodInfoAttribute("UploadFiles")]
		public void UploadFiles(string localPath, string remoteDir, bool recursive, int errorHandling)
		{
			SecureFtpClient _here = this;
			if (SBStrUtils.__Global.StringIsEmpty(localPath))
			{
				ValueUtilities.ThrowWithCode(0x100001, "Local path is empty");
			}
			if (SBStrUtils.__Global.StringIsEmpty(remoteDir))
			{
				ValueUtilities.ThrowWithCode(0x100001, "The remote directory is empty");
			}
			if (!FClient.Active)
			{
				ValueUtilities.ThrowWithCode(0x100003, "The client is not connected");
			}
			_here.ResetTransferState();
			try
			{
				// A local path that names an existing file is split into folder and file name,
				// with '\\' as separator. A folder path is uploaded whole under the "*" mask,
				// unless it holds wildcards.
				_here.SplitRemotePath(localPath, System.IO.File.Exists(localPath), '\\');
				FClient.OperationErrorHandling = StreamUtils.ConvertOperationErrorHandling(errorHandling);
				try
				{
					_here.RaiseIntercept((int)(0), "FTPClient.BeforeUploadFiles.FTPClient", FClient);
					FClient.UploadFiles(remoteDirectory, remoteMask, remoteDir, FMode, FCopyMode, caseSensitive, FCaseConversion, recursive);
				}
				catch (Exception error)
				{
					StreamUtils.ThrowWithMessage(error, _here.BuildErrorMessage(error, "Failed to upload the files"));
				}
			}
			finally
			{
				_here.FinishOperation();
			}
		}

		/// <summary>
		///   Sends an upload file request. 
		/// </summary>
		/// <remarks>
		///  Sends an upload file request to append local file to the remote file. 
		/// </remarks>
		[MethodInfoAttribute("AppendFile")]
		public void AppendFile(string localFile, string remoteFile)
		{
			SecureFtpClient _here = this;
			_here.UploadFileInternal(localFile, remoteFile, true);
		}

		/// <summary>
		///   Sends an upload stream request. 
		/// </summary>
		/// <remarks>
		///  Sends an upload stream request to append the data from the local stream to the remote file. 
		/// </remarks>
		[MethodInfoAttribute("AppendStream")]
		public void AppendStream(System.IO.Stream localStream, string remoteFile)
		{
			SecureFtpClient _here = this;
			_here.UploadStreamInternal(localStream, remoteFile, true);
		}

		/// <summary>
		///   Sends an upload bytes request. 
		/// </summary>
		/// <remarks>
		///  Sends an upload bytes request to append the contents of the specified buffer to the remote file. 
		/// </remarks>
		[MethodInfoAttribute("AppendBytes")]
		public void AppendBytes(byte[] bytes, string remoteFile)
		{
			SecureFtpClient _here = this;
			System.IO.Stream stream;
			stream = StreamUtils.WrapBytesAsStream(bytes);
			try
			{
				_here.UploadStreamInternal(stream, remoteFile, true);
			}
			finally
			{
				object temp = stream;
				ValueUtilities.DisposeAndNull(ref temp);
				stream = (System.IO.Stream)temp;
			}

		}

		/// <summary>
		///   Sends a download file request. 
		/// </summary>
		/// <remarks>
		///  Sends a download file request to download remote file from the remote host. 
		/// </remarks>
		[MethodInfoAttribute("DownloadFile")]
		public void DownloadFile(string remoteFile, string localFile)
		{
			SecureFtpClient _here = this;
			if (SBStrUtils.__Global.StringIsEmpty(localFile))
			{
				ValueUtilities.ThrowWithCode(0x100001, "Local filename is empty");
			}
			if (SBStrUtils.__Global.StringIsEmpty(remoteFile))
			{
				ValueUtilities.ThrowWithCode(0x100001, "The remote filename is empty");
			}
			if (!FClient.Active)
			{
				ValueUtilities.ThrowWithCode(0x100003, "The client is not connected");
			}
			_here.ResetTransferState();
			try
			{
				_here.RaiseIntercept((int)(0), "FTPClient.BeforeDownloadFile.FTPClient", FClient);
				// The single-file download always overwrites, whatever FileTransferMode is set to.
				// Only the restart offset changes its behaviour.
				FClient.DownloadFile(remoteFile, localFile, SBTypes.TSBFileTransferMode.ftmOverwrite, restartOffset);
				restartOffset = -1;
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, _here.BuildErrorMessage(error, "Failed to download the file"));
			}
			finally
			{
				_here.FinishOperation();
			}
		}

		/// <summary>
		///   Sends a download stream request. 
		/// </summary>
		/// <remarks>
		///  Sends a download stream request to download the remote file from the remote host into the local stream. 
		/// </remarks>
		[MethodInfoAttribute("DownloadStream")]
		public void DownloadStream(string remoteFile, System.IO.Stream localStream)
		{
			SecureFtpClient _here = this;
			if (localStream == null)
			{
				ValueUtilities.ThrowWithCode(0x100001, "No local stream has been provided");
			}
			if (SBStrUtils.__Global.StringIsEmpty(remoteFile))
			{
				ValueUtilities.ThrowWithCode(0x100001, "The remote filename is empty");
			}
			if (!FClient.Active)
			{
				ValueUtilities.ThrowWithCode(0x100003, "The client is not connected");
			}
			_here.ResetTransferState();
			try
			{
				try
				{
					_here.RaiseIntercept((int)(0), "FTPClient.BeforeDownloadFile.FTPClient", FClient);
					FClient.DownloadStream(remoteFile, localStream, SBTypes.TSBFileTransferMode.ftmOverwrite, restartOffset);
					restartOffset = -1;
				}
				catch (Exception error)
				{
					StreamUtils.ThrowWithMessage(error, _here.BuildErrorMessage(error, "Failed to download the file"));
				}
			}
			finally
			{
				_here.FinishOperation();
			}
		}

		/// <summary>
		///   Sends a download bytes request. 
		/// </summary>
		/// <remarks>
		///  Sends a download bytes request and returns the contents of the remote file. 
		/// </remarks>
		[MethodInfoAttribute("DownloadBytes")]
		public byte[] DownloadBytes(string remoteFile)
		{
			SecureFtpClient _here = this;
			if (SBStrUtils.__Global.StringIsEmpty(remoteFile))
			{
				ValueUtilities.ThrowWithCode(0x100001, "The remote filename is empty");
			}
			if (!FClient.Active)
			{
				ValueUtilities.ThrowWithCode(0x100003, "The client is not connected");
			}
			_here.ResetTransferState();
			System.IO.Stream stream;
			byte[] result = default(byte[]);
			try
			{
				// The download is buffered in memory and copied to an array. Its size is bounded
				// only by available memory.
				stream = new System.IO.MemoryStream();
				try
				{
					try
					{
						_here.RaiseIntercept((int)(0), "FTPClient.BeforeDownloadFile.FTPClient", FClient);
						FClient.DownloadStream(remoteFile, stream, SBTypes.TSBFileTransferMode.ftmOverwrite, restartOffset);
						// The buffer is read only after DownloadStream returns. A failed download
						// throws before this, so no partial array is returned.
						result = StreamUtils.ReadAllBytes(stream);
						restartOffset = -1;
					}
					catch (Exception error)
					{
						StreamUtils.ThrowWithMessage(error, _here.BuildErrorMessage(error, "Failed to download the file"));
					}
				}
				finally
				{
					object temp = stream;
					ValueUtilities.DisposeAndNull(ref temp);
					stream = (System.IO.Stream)temp;
				}
			}
			finally
			{
				_here.FinishOperation();
			}
			return result;
		}

		/// <summary>
		///   Sends an download files request. 
		/// </summary>
		/// <remarks>
		///   Downloads files from the remote host to the local host.  
		/// </remarks>
		[MethodInfoAttribute("DownloadFiles")]
		public void DownloadFiles(string remotePath, string localDir, bool recursive, int errorHandling)
		{
			SecureFtpClient _here = this;
			if (SBStrUtils.__Global.StringIsEmpty(localDir))
			{
				ValueUtilities.ThrowWithCode(0x100001, "Local directory name is empty");
			}
			if (SBStrUtils.__Global.StringIsEmpty(remotePath))
			{
				ValueUtilities.ThrowWithCode(0x100001, "The remote path is empty");
			}
			if (!FClient.Active)
			{
				ValueUtilities.ThrowWithCode(0x100003, "The client is not connected");
			}
			_here.ResetTransferState();
			try
			{
				SBSimpleFTPS.TElFTPFileInfo info;
				bool splitName;
				try
				{
					info = new SBSimpleFTPS.TElFTPFileInfo();
					try
					{
						// MLST decides how the remote path is split. Only a successful MLST that
						// reports the ftVFolder type sets splitName to true.
						splitName = FClient.MLST(remotePath, info);
						if (splitName)
						{
							// An ftVFolder type is what turns splitName on.
							splitName = info.FileType == (int)SBSimpleFTPS.TSBFtpLineType.ftVFolder;
						}
					}
					finally
					{
						object temp = info;
						ValueUtilities.DisposeAndNull(ref temp);
						info = (SBSimpleFTPS.TElFTPFileInfo)temp;
					}
				}
				catch (Exception)
				{
					// Any MLST failure, including a server without MLST, falls back to splitName
					// false. In that case only wildcards in the path cause it to be split.
					splitName = false;
				}
				// Error handling is set on the native client before the transfer starts, because
				// it governs how per-file failures are treated inside DownloadFiles.
				FClient.OperationErrorHandling = StreamUtils.ConvertOperationErrorHandling(errorHandling);
				// The split uses '/' because remote paths follow FTP syntax, not the local Windows
				// separator used by UploadFiles.
				_here.SplitRemotePath(remotePath, splitName, '/');
				try
				{
					_here.RaiseIntercept((int)(0), "FTPClient.BeforeDownloadFiles.FTPClient", FClient);
					// Only the multi-file transfers pass FMode, FCopyMode, caseSensitive and
					// FCaseConversion. The single-file download calls always pass ftmOverwrite.
					FClient.DownloadFiles(remoteDirectory, remoteMask, localDir, FMode, FCopyMode, caseSensitive, FCaseConversion, recursive);
				}
				catch (Exception error)
				{
					StreamUtils.ThrowWithMessage(error, _here.BuildErrorMessage(error, "Failed to download the files"));
				}
			}
			finally
			{
				_here.FinishOperation();
			}
		}

		/// <summary>
		///   Sets current working directory on remote host. 
		/// </summary>
		/// <remarks>
		///   This method changes the current working directory on the remote server. 
		/// </remarks>
		[MethodInfoAttribute("ChangeDir")]
		public void ChangeDir(string remoteDir)
		{
			SecureFtpClient _here = this;
			if (!FClient.Active)
			{
				ValueUtilities.ThrowWithCode(0x100003, "The client is not connected");
			}
			try
			{
				_here.RaiseIntercept((int)(0), "FTPClient.BeforeChangeDir.FTPClient", FClient);
				// An empty directory is not rejected here, so it goes to the native Cwd call as it
				// is.
				FClient.Cwd(remoteDir);
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, _here.BuildErrorMessage(error, "Change directory operation failed"));
			}
		}

		/// <summary>
		///   Removes the specified file. 
		/// </summary>
		/// <remarks>
		///   This method removes the specified file from the remote host. 
		/// </remarks>
		[MethodInfoAttribute("DeleteFile")]
		public void DeleteFile(string remoteFile)
		{
			SecureFtpClient _here = this;
			if (SBStrUtils.__Global.StringIsEmpty(remoteFile))
			{
				ValueUtilities.ThrowWithCode(0x100001, "The remote filename is empty");
			}
			if (!FClient.Active)
			{
				ValueUtilities.ThrowWithCode(0x100003, "The client is not connected");
			}
			try
			{
				_here.RaiseIntercept((int)(0), "FTPClient.BeforeDeleteFile.FTPClient", FClient);
				FClient.Delete(remoteFile);
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, _here.BuildErrorMessage(error, "Delete file operation failed"));
			}
		}

		/// <summary>
		///   Removes the specified directory. 
		/// </summary>
		/// <remarks>
		///    This method removes the specified directory from the remote host.
		/// </remarks>
		[MethodInfoAttribute("DeleteDir")]
		public void DeleteDir(string remoteDir)
		{
			SecureFtpClient _here = this;
			if (SBStrUtils.__Global.StringIsEmpty(remoteDir))
			{
				ValueUtilities.ThrowWithCode(0x100001, "The remote directory is empty");
			}
			if (!FClient.Active)
			{
				ValueUtilities.ThrowWithCode(0x100003, "The client is not connected");
			}
			try
			{
				_here.RaiseIntercept((int)(0), "FTPClient.BeforeDeleteDir.FTPClient", FClient);
				FClient.RemoveDir(remoteDir);
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, _here.BuildErrorMessage(error, "Delete directory operation failed"));
			}
		}

		/// <summary>
		///   Returns current working directory of the remote host. 
		/// </summary>
		[MethodInfoAttribute("GetCurrentDir")]
		public string GetCurrentDir()
		{
			SecureFtpClient _here = this;
			if (!FClient.Active)
			{
				ValueUtilities.ThrowWithCode(0x100003, "The client is not connected");
			}
			string result = default(string);
			try
			{
				_here.RaiseIntercept((int)(0), "FTPClient.BeforeGetCurrentDir.FTPClient", FClient);
				result = FClient.GetCurrentDir();
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, _here.BuildErrorMessage(error, "Get current directory operation failed"));
			}
			return result;
		}

		/// <summary>
		///   Checks a directory that exists on the server side. 
		/// </summary>
		/// <remarks>
		///   This method is used to check whether a certain directory exists on the remote host. 
		/// </remarks>
		[MethodInfoAttribute("DirExists")]
		public bool DirExists(string remoteDir)
		{
			SecureFtpClient _here = this;
			if (SBStrUtils.__Global.StringIsEmpty(remoteDir))
			{
				ValueUtilities.ThrowWithCode(0x100001, "The remote directory is empty");
			}
			if (!FClient.Active)
			{
				ValueUtilities.ThrowWithCode(0x100003, "The client is not connected");
			}
			_here.ResetTransferState();
			bool result;
			try
			{
				try
				{
					_here.RaiseIntercept((int)(0), "FTPClient.BeforeDirExists.FTPClient", FClient);
					result = FClient.DirectoryExists(remoteDir);
				}
				catch (Exception error)
				{
					// false is assigned only for definite assignment, because the error is
					// rethrown on the next line.
					result = false;
					StreamUtils.ThrowWithMessage(error, _here.BuildErrorMessage(error, "Directory exists operation failed"));
				}
			}
			finally
			{
				_here.FinishOperation();
			}
			return result;
		}

		/// <summary>
		///   Checks whether the specified file exists. 
		/// </summary>
		/// <remarks>
		///   This method is used to check whether the specified file exists on the remote host. The method will return True if the file with the supplied name was found, and False otherwise.
		/// </remarks>
		[MethodInfoAttribute("FileExists")]
		public bool FileExists(string remoteFile)
		{
			SecureFtpClient _here = this;
			if (SBStrUtils.__Global.StringIsEmpty(remoteFile))
			{
				ValueUtilities.ThrowWithCode(0x100001, "The remote filename is empty");
			}
			if (!FClient.Active)
			{
				ValueUtilities.ThrowWithCode(0x100003, "The client is not connected");
			}
			_here.ResetTransferState();
			bool result;
			try
			{
				try
				{
					_here.RaiseIntercept((int)(0), "FTPClient.BeforeFileExists.FTPClient", FClient);
					result = FClient.FileExists(remoteFile);
				}
				catch (Exception error)
				{
					result = false;
					StreamUtils.ThrowWithMessage(error, _here.BuildErrorMessage(error, "File exists operation failed"));
				}
			}
			finally
			{
				_here.FinishOperation();
			}
			return result;
		}

		/// <summary>
		///   Returns the size (in bytes) of the remote file. 
		/// </summary>
		/// <remarks>
		///   This method returns the size (in bytes) of the remote file. 
		/// </remarks>
		[MethodInfoAttribute("GetFileSize")]
		public long GetFileSize(string remoteFile)
		{
			SecureFtpClient _here = this;
			if (SBStrUtils.__Global.StringIsEmpty(remoteFile))
			{
				ValueUtilities.ThrowWithCode(0x100001, "The remote filename is empty");
			}
			if (!FClient.Active)
			{
				ValueUtilities.ThrowWithCode(0x100003, "The client is not connected");
			}
			_here.ResetTransferState();
			long result;
			try
			{
				try
				{
					_here.RaiseIntercept((int)(0), "FTPClient.BeforeGetFileSize.FTPClient", FClient);
					result = FClient.GetFileSize(remoteFile);
				}
				catch (Exception error)
				{
					// -1 is never returned, because the exception is rethrown right after.
					result = -1;
					StreamUtils.ThrowWithMessage(error, _here.BuildErrorMessage(error, "Get file size operation failed"));
				}
			}
			finally
			{
				_here.FinishOperation();
			}
			return result;
		}

		/// <summary>
		///   Lists the current directory's contents. 
		/// </summary>
		/// <remarks>
		///   Lists the current directory's contents.
		///   <para>This method returns the list of file and directory names in the current directory on the remote host.</para>
		/// </remarks>
		[MethodInfoAttribute("ListDir")]
		public string ListDir(bool includeFiles, bool includeDirectories)
		{
			SecureFtpClient _here = this;
			if (!FClient.Active)
			{
				ValueUtilities.ThrowWithCode(0x100003, "The client is not connected");
			}
			_here.ResetTransferState();
			SBLists.ArrayList entries;
			string result = "";
			SBSimpleFTPS.TElFTPFileInfo info;
			entries = new SBLists.ArrayList();
			int index;
			object temp;
			try
			{
				_here.RaiseIntercept((int)(0), "FTPClient.BeforeListDirectory.FTPClient", FClient);
				// Only the current directory is listed, with mask "*", and the listing is not
				// recursive.
				FClient.ListDirectory("", entries, new string('*', 1), false, includeFiles, includeDirectories);
				for (index = 0; index <= entries.Count - 1; index++)
				{
					info = entries[(index)] as SBSimpleFTPS.TElFTPFileInfo;
					// Names are joined with CRLF and there is no trailing separator. An empty
					// directory gives "".
					result = result + info.Name;
					if (index < entries.Count - 1)
					{
						result = result + "\r\n";
					}
					if (eventSink != null)
					{
						// The full entry exists only while the host's ListEntry callback runs. It
						// is released right after, so GetLastListEntry holds it only during that
						// callback.
						lastListEntry = new FtpListEntryData(info.Name, info.Path, info.Size, info.FileType, info.CreationDate, info.ModificationDate, info.AccessDate, info.EntryFormat, info.RawData);
						try
						{
							eventSink.FireListEntry(lastListEntry.Name);
						}
						finally
						{
							temp = lastListEntry;
							ValueUtilities.DisposeAndNull(ref temp);
							lastListEntry = (FtpListEntryData)temp;
						}
					}
				}
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, _here.BuildErrorMessage(error, "List directory operation failed"));
			}
			finally
			{
				temp = entries;
				// The native entry list is released and the stores are cleared, even when listing
				// fails.
				ValueUtilities.DisposeAndNull(ref temp);
				entries = (SBLists.ArrayList)temp;
				_here.FinishOperation();
			}
			return result;
		}

		/// <summary>
		///   Makes the specified directory. 
		/// </summary>
		/// <remarks>
		///   This method makes the specified directory on the remote host.
		/// </remarks>
		[MethodInfoAttribute("MakeDir")]
		public void MakeDir(string remoteDir)
		{
			SecureFtpClient _here = this;
			if (SBStrUtils.__Global.StringIsEmpty(remoteDir))
			{
				ValueUtilities.ThrowWithCode(0x100001, "The remote directory is empty");
			}
			if (!FClient.Active)
			{
				ValueUtilities.ThrowWithCode(0x100003, "The client is not connected");
			}
			try
			{
				_here.RaiseIntercept((int)(0), "FTPClient.BeforeMakeDir.FTPClient", FClient);
				FClient.MakeDir(remoteDir);
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, _here.BuildErrorMessage(error, "Make directory operation failed"));
			}
		}

		/// <summary>
		///   Aborts current data transfer. 
		/// </summary>
		/// <remarks>
		///   This method aborts the current data transfer (if it is allowed by the server).
		/// </remarks>
		[MethodInfoAttribute("Abort")]
		public void Abort()
		{
			SecureFtpClient _here = this;
			if (!FClient.Active)
			{
				ValueUtilities.ThrowWithCode(0x100003, "The client is not connected");
			}
			try
			{
				_here.RaiseIntercept((int)(0), "FTPClient.BeforeAbort.FTPClient", FClient);
				FClient.Abort();
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, _here.BuildErrorMessage(error, "Abort operation failed"));
			}
		}

		/// <summary>
		///   Sends ACCT command. 
		/// </summary>
		/// <remarks>
		///   This method sends ACCT command with the supplied account information.
		/// </remarks>
		[MethodInfoAttribute("Acct")]
		public void Acct(string accountInfo)
		{
			SecureFtpClient _here = this;
			if (!FClient.Active)
			{
				ValueUtilities.ThrowWithCode(0x100003, "The client is not connected");
			}
			try
			{
				_here.RaiseIntercept((int)(0), "FTPClient.BeforeAcct.FTPClient", FClient);
				// The account string is passed on without an emptiness check.
				FClient.Acct(accountInfo);
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, _here.BuildErrorMessage(error, "Acct operation failed"));
			}
		}

		/// <summary>
		///   Clears command channel. 
		/// </summary>
		/// <remarks>
		///   <para>This method clears encryption for the FTP command channel. </para>
		///   <para>Typically, this method is used after secure FTP data transmission (if control channel clearance has been specified in <b>Options</b> property of the object).</para>
		/// </remarks>
		[MethodInfoAttribute("ClearCommandChannel")]
		public void ClearCommandChannel(bool graceful)
		{
			SecureFtpClient _here = this;
			if (!FClient.Active)
			{
				ValueUtilities.ThrowWithCode(0x100003, "The client is not connected");
			}
			try
			{
				_here.RaiseIntercept((int)(0), "FTPClient.BeforeClearCommandChannel.FTPClient", FClient);
				FClient.ClearCommandChannel(graceful);
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, _here.BuildErrorMessage(error, "CCC operation failed"));
			}
		}

		/// <summary>
		///   This method sends NOOP command to the remote host to prevent the server from shutting down the connection because of idle timeout.
		/// </summary>
		[MethodInfoAttribute("Noop")]
		public void Noop()
		{
			SecureFtpClient _here = this;
			if (!FClient.Active)
			{
				ValueUtilities.ThrowWithCode(0x100003, "The client is not connected");
			}
			try
			{
				_here.RaiseIntercept((int)(0), "FTPClient.BeforeNoop.FTPClient", FClient);
				FClient.NOOP();
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, _here.BuildErrorMessage(error, "NOOP operation failed"));
			}
		}

		/// <summary>
		///   This method changes the name of the file on the remote host from SourceFileName to DestFileName.
		/// </summary>
		[MethodInfoAttribute("Rename")]
		public void Rename(string sourceFile, string destFile)
		{
			SecureFtpClient _here = this;
			if (SBStrUtils.__Global.StringIsEmpty(sourceFile))
			{
				ValueUtilities.ThrowWithCode(0x100001, "The source filename is empty");
			}
			if (SBStrUtils.__Global.StringIsEmpty(destFile))
			{
				ValueUtilities.ThrowWithCode(0x100001, "The destination filename is not set");
			}
			if (!FClient.Active)
			{
				ValueUtilities.ThrowWithCode(0x100003, "The client is not connected");
			}
			try
			{
				_here.RaiseIntercept((int)(0), "FTPClient.BeforeRenameFile.FTPClient", FClient);
				FClient.Rename(sourceFile, destFile);
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, _here.BuildErrorMessage(error, "Rename operation failed"));
			}
		}

		/// <summary>
		///   This method sends supplied command to the remote host. 
		/// </summary>
		/// <remarks>
		///   This method sends the supplied command to the remote host. The reply code of the remote host will be returned in the method's return value. 
		/// </remarks>
		[MethodInfoAttribute("SendCommand")]
		public int SendCommand(string command)
		{
			SecureFtpClient _here = this;
			if (SBStrUtils.__Global.StringIsEmpty(command))
			{
				ValueUtilities.ThrowWithCode(0x100001, "No command was supplied");
			}
			if (!FClient.Active)
			{
				ValueUtilities.ThrowWithCode(0x100003, "The client is not connected");
			}
			int result;
			try
			{
				_here.RaiseIntercept((int)(0), "FTPClient.BeforeSendCommand.FTPClient", FClient);
				// The empty array passes no accepted reply codes. The reply code is returned to
				// the caller.
				result = FClient.SendCmd(command, new short[0]);
			}
			catch (Exception error)
			{
				// -1 satisfies definite assignment. The error is rethrown.
				result = -1;
				StreamUtils.ThrowWithMessage(error, _here.BuildErrorMessage(error, "Operation failed"));
			}
			return result;
		}

		#endregion

		#region Events

		[EventInfoAttribute("Progress")]
		public event ProgressEventHandler Progress
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			add
			{
				progressHandlers = System.Delegate.Combine(progressHandlers, value) as ProgressEventHandler;
			}
            
			[System.Diagnostics.DebuggerNonUserCode()]
			remove
			{
				progressHandlers = System.Delegate.Remove(progressHandlers, value) as ProgressEventHandler;
			}
		}

		[EventInfoAttribute("ControlSend")]
		public event TextLineEventHandler ControlSend
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			add
			{
				controlSendHandlers = System.Delegate.Combine(controlSendHandlers, value) as TextLineEventHandler;
			}
            
			[System.Diagnostics.DebuggerNonUserCode()]
			remove
			{
				controlSendHandlers = System.Delegate.Remove(controlSendHandlers, value) as TextLineEventHandler;
			}
		}

		[EventInfoAttribute("Redirection")]
		public event TextLineEventHandler Redirection
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			add
			{
				redirectionHandlers = System.Delegate.Combine(redirectionHandlers, value) as TextLineEventHandler;
			}
        
			[System.Diagnostics.DebuggerNonUserCode()]
			remove
			{
				redirectionHandlers = System.Delegate.Remove(redirectionHandlers, value) as TextLineEventHandler;
			}
		}

		[EventInfoAttribute("CertificateValidate")]
		public event AcceptRequestEvent CertificateValidate
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			add
			{
				certificateValidateHandlers = System.Delegate.Combine(certificateValidateHandlers, value) as AcceptRequestEvent;
			}
			[System.Diagnostics.DebuggerNonUserCode()]
			remove
			{
				certificateValidateHandlers = System.Delegate.Remove(certificateValidateHandlers, value) as AcceptRequestEvent;
			}
		}

		[EventInfoAttribute("ListEntry")]
		public event FilenameEvent2 ListEntry
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			add
			{
				listEntryHandlers = System.Delegate.Combine(listEntryHandlers, value) as FilenameEvent2;
			}
            
			[System.Diagnostics.DebuggerNonUserCode()]
			remove
			{
				listEntryHandlers = System.Delegate.Remove(listEntryHandlers, value) as FilenameEvent2;
			}
		}

		[EventInfoAttribute("TextDataLine")]
		public event TextLineEventHandler TextDataLine
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			add
			{
				textDataLineHandlers = System.Delegate.Combine(textDataLineHandlers, value) as TextLineEventHandler;
			}
            
			[System.Diagnostics.DebuggerNonUserCode()]
			remove
			{
				textDataLineHandlers = System.Delegate.Remove(textDataLineHandlers, value) as TextLineEventHandler;
			}
		}

		[EventInfoAttribute("FileOperation")]
		public event FileOperationEvent2 FileOperation
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			add
			{
				fileOperationHandlers = System.Delegate.Combine(fileOperationHandlers, value) as FileOperationEvent2;
			}
            
			[System.Diagnostics.DebuggerNonUserCode()]
			remove
			{
				fileOperationHandlers = System.Delegate.Remove(fileOperationHandlers, value) as FileOperationEvent2;
			}
		}

		[EventInfoAttribute("FileOperationResult")]
		public event FileOperationEventHandler FileOperationResult
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			add
			{
				fileOperationResultHandlers = System.Delegate.Combine(fileOperationResultHandlers, value) as FileOperationEventHandler;
			}
            
			[System.Diagnostics.DebuggerNonUserCode()]
			remove
			{
				fileOperationResultHandlers = System.Delegate.Remove(fileOperationResultHandlers, value) as FileOperationEventHandler;
			}
		}

		#endregion
		#region Unsorted

		protected internal SBSimpleFTPS.TElSimpleFTPSClient FClient;
		protected internal FtpListEntryData lastListEntry;
		protected internal int errorOrigin;
		protected internal int errorSeverity;
		protected internal SBTypes.TSBFileTransferMode FMode;
		protected internal SBTypes.TSBFileCopyMode FCopyMode;
		protected internal bool caseSensitive;
		protected internal SBTypes.TSBCaseConversion FCaseConversion;
		protected internal long restartOffset;
		protected internal ConnectionInfoCore dataConnectionInfo;
		protected internal string remoteDirectory;
		protected internal string remoteMask;
		protected internal string tempPath;
		protected internal bool closeQuietly;
		protected internal string controlChannelLog;

		public override ComponentBase.ValueConverter GetConverter()
		{
			// All config parsing and formatting goes through the shared factory instance.
			return SecureFtpClientFactory.Instance15;
		}

		public static void RegisterDescriptor(ComponentBase.ValueConverter descriptor)
		{
			// The descriptor argument is not used. The base helper is opened in every case.
			TlsClientSettingsBase.ClientHelper.Instance2.Open2();
		}

		public static void UnregisterDescriptor(ComponentBase.ValueConverter descriptor)
		{
			TlsClientSettingsBase.ClientHelper.Instance2.Close2();
		}
		#endregion
	}

	#pragma warning restore 1591
}
