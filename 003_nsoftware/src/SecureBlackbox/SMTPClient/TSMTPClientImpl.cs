/*
 * Wraps a TElSMTPClient behind a setting-driven component for connecting, authenticating and
 * sending mail. Connect builds a fresh client in ConnectToServer, copying the stored settings into
 * it, then opens the connection and logs in when a username is set. The send methods need that
 * live client. Clear closes and frees it, so Connect can be called again. Settings arrive as
 * strings through SetValueFromInd. Client events are forwarded to the owning component, while
 * FLastCommandString, FExpectingData and FExpectingStreamData track whether outgoing bytes are a
 * command or message data.
 */
namespace SecureBlackbox.SMTPClient
{
	using System;

	using SBSASL;
	using SBSMTPClient;
	using SBSSLCommon;

	public class TSMTPClientImpl : TTLSClientImpl
	{
		private const int ERROR_INVALID_PARAMETER = 1048577;
		private const int ERROR_NO_MESSAGE = 1048578;
		private const int ERROR_INVALID_STATE = 1048579;

		/// <summary>
		/// Owning component that receives the forwarded events. It is null when the owner passed to
		/// the constructor is of another type, and then every handler does nothing.
		/// </summary>
		protected TSMTPClientComponent FOwner;
		protected string FMailDomain;
		protected string FLastCommandString;
		protected bool FExpectingData;
		protected bool FExpectingStreamData;
		protected TSBMailMessage FInputMessage;
		protected string FPassword;
		protected TSMTPResponseInfo FLastServerEnhancedResponse;
		protected string FUsername;
		protected string FAuthMechs;
		protected int FBinaryChunkSize;
		protected bool FAllowBinaryMode;
		protected bool FForceLogin;
		protected bool FRemoveBCC;
		protected int FSendBufferSize;
		protected string FTempPath;
		/// <summary>
		/// Live protocol client. It is non-null only between ConnectToServer and Clear, and every
		/// "is connected" check tests it.
		/// </summary>
		protected TElSMTPClient FClient;
		/// <summary>
		/// For proxy type 3, the web tunnel's response headers and body are copied into the proxy
		/// settings before the connection info is refreshed from the client.
		/// </summary>
		protected void UpdateConnectionInfo()
		{
			if (FProxy.ProxyType == 3)
			{
				FProxy.SetResponseHeaders(FClient.WebTunnelResponseHeaders.Text);
				FProxy.SetResponseBody(FClient.WebTunnelResponseBody);
			}
			ConnInfoUtils.UpdateFromClient(this.FClient, this.FConnInfo);
		}
		/// <summary>
		/// Turns the ordered FAuthMechs list into descending priorities, so earlier names win. With
		/// the default "LOGIN,PLAIN,DIGEST-MD5,CRAM-MD5,NTLM" the count is 5, so LOGIN gets 5,
		/// PLAIN 4, DIGEST-MD5 3, CRAM-MD5 2 and NTLM 1. AuthSASLPriority takes the first SASL
		/// value, here 3. All priorities are zeroed first, so a mechanism missing from the list
		/// stays disabled.
		/// </summary>
		protected void InitSMTPProtocol()
		{
			if (this.FClient == null)
				return;

			this.FClient.AuthPlainPriority = 0;
			this.FClient.AuthLoginPriority = 0;
			this.FClient.AuthSASLPriority = 0;
			this.FClient.ClearSASLMechanisms();

			string[] mechs = SBStrUtils.__Global.StringSplit(FAuthMechs, ',');
			int mechsLength = (mechs == null) ? 0 : mechs.Length;
			int cnt = mechsLength;
			int i = 0;
			int last = mechsLength - 1;
			if (i <= last)
			{
				last++;
				do
				{
					string mech = mechs[i];
					// The comparison is case-sensitive. GetAuthMechs stores names uppercased, so
					// settings made through it match.
					if (SBStrUtils.__Global.StringEquals(mech, "PLAIN"))
						this.FClient.AuthPlainPriority = cnt - i;
					else
						if (SBStrUtils.__Global.StringEquals(mech, "LOGIN"))
							this.FClient.AuthLoginPriority = cnt - i;
						else
						{
							if (this.FClient.AuthSASLPriority == 0)
								this.FClient.AuthSASLPriority = cnt - i;
							this.FClient[mech] = true;
							this.FClient.set_SASLMechanismPriorities(mech, cnt - i);
						}
					i++;
				}
				while (!(i == last));
			}
		}
		/// <summary>
		/// Creates a new client each time and clears the command-tracking state. FAuthMechs, binary
		/// mode, chunk size, BCC removal and buffer size are copied only here, so changing those
		/// settings affects the next connection, not an open one.
		/// </summary>
		protected void ConnectToServer(string address, int port)
		{
			TSMTPClientImpl self = this;
			this.FLastCommandString = CoreUtils.EmptyStr();
			FExpectingData = false;
			FExpectingStreamData = false;
			this.FClient = new TElSMTPClient();
			self.FillSimpleSSLParams(this.FClient);
			this.FClient.OnError += new SBUtils.TSBErrorEvent(FClient_OnError);
			this.FClient.OnProgress += new SBTypes.TSBProgressEvent(FClient_OnProgress);
			this.FClient.OnReceived += new SBUtils.TSBReceivedTextDataEvent(FClient_OnTextDataReceived);
			this.FClient.OnSent += new SBUtils.TSBSentTextDataEvent(FClient_OnTextDataSent);
			this.FClient.Address = address;
			this.FClient.AllowBinaryMode = FAllowBinaryMode;
			this.FClient.BinaryChunkSize = FBinaryChunkSize;
			this.FClient.Domain = FMailDomain;
			this.FClient.Port = port;
			this.FClient.RemoveBCC = FRemoveBCC;
			this.FClient.SendBufferSize = this.FSendBufferSize;
			self.FillSimpleSSLParamsPlus(this.FClient);
			// TLS modes 0 and 1 both connect without SSL, 2 uses explicit and 3 implicit SSL. Any
			// other value leaves UseSSL as the client already had it.
			switch (FTLSSettings.TLSMode)
			{
				case 0:
					FClient.UseSSL = false;
					break;
				case 1:
					FClient.UseSSL = false;
					break;
				case 2:
					FClient.UseSSL = true;
					FClient.SSLMode = TSBSSLMode.smExplicit;
					break;
				case 3:
					FClient.UseSSL = true;
					FClient.SSLMode = TSBSSLMode.smImplicit;
					break;
			}
			// Runs after the client exists, because InitSMTPProtocol returns at once while FClient
			// is null.
			self.InitSMTPProtocol();
			self.FinishClientSetup();
		}
		protected void ExceptionOnNotConnected()
		{
			if (FClient == null)
				CoreUtils.RaiseError(ERROR_INVALID_STATE, "The client is not connected");
		}
		/// <summary>
		/// The accept array is passed through unchanged so the owner's handler can write its
		/// decision into it.
		/// </summary>
		protected override void DoCertificateValidate(string serverHost, bool[] accept)
		{
			if (this.FOwner != null)
				this.FOwner.FireCertificateValidate(serverHost, accept);
		}
		protected override void DoExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
		{
			if (this.FOwner != null)
				this.FOwner.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
		}
		/// <summary>
		/// Byte-count callbacks registered with the connection info. They report 0 whenever no
		/// client exists.
		/// </summary>
		protected long GetTotalBytesSent(object sender)
		{
			if (this.FClient == null)
				return 0;
			else
				return this.FClient.TotalBytesSent;
		}
		protected long GetTotalBytesReceived(object sender)
		{
			if (this.FClient == null)
				return 0;
			else
				return this.FClient.TotalBytesReceived;
		}
		/// <summary>
		/// The ref flag is wrapped in an array for the owner's FireProgress, and whatever the owner
		/// leaves there is copied back into Cancel.
		/// </summary>
		protected void FClient_OnProgress(object Sender, long Total, long Current, ref bool Cancel)
		{
			if (this.FOwner == null) return;
			bool[] pbCancel = CoreUtils.ToBoolArray(Cancel);
			FOwner.FireProgress(Total, Current, pbCancel);
			Cancel = CoreUtils.FromBoolArray(pbCancel);
		}
		/// <summary>
		/// Only the status code is forwarded, with an empty message. The Critical and Recoverable
		/// flags are not passed on.
		/// </summary>
		protected void FClient_OnError(System.Object Sender, int Status, bool Critical, bool Recoverable)
		{
			if (this.FOwner != null)
				FOwner.FireError(Status, "");
		}
		/// <summary>
		/// A reply ends data mode only when one reply has already arrived since the command. After
		/// "DATA" is sent, the 354 reply just marks FExpectingStreamData; the reply that follows
		/// the message body then clears FExpectingData. A trailing CRLF is cut before forwarding,
		/// so "250 OK\r\n" becomes "250 OK".
		/// </summary>
		protected void FClient_OnTextDataReceived(object sender, byte[] buf)
		{
			if (this.FOwner == null) return;
			if ((FExpectingData) && (FExpectingStreamData))
				FExpectingData = false;
			FExpectingStreamData = true;

			string s = SBUtils.__Global.StringOfBytes(buf);
			if (SBStrUtils.__Global.StringEndsWith(s, "\r\n"))
				s = SBStrUtils.__Global.StringSubstring(s, CoreUtils.StrStartIndex(), ((s != null) ? s.Length : 0) - 2);
			FOwner.FireCommandReply(FLastCommandString, s);
		}
		/// <summary>
		/// In data mode, sent bytes are reported as data for the last command. Otherwise they
		/// become the new last command, without its CRLF, and sending "DATA" or a "BDAT " command
		/// switches data mode on for the bytes that follow.
		/// </summary>
		protected void FClient_OnTextDataSent(object sender, byte[] buf)
		{
			if (this.FOwner == null) return;
			if (FExpectingData)
				this.FOwner.FireCommandData(this.FLastCommandString, SBUtils.__Global.StringOfBytes(buf));
			else
			{
				this.FLastCommandString = SBUtils.__Global.StringOfBytes(buf);
				if (SBStrUtils.__Global.StringEndsWith(this.FLastCommandString, "\r\n"))
				{
					TSMTPClientImpl self = this;
					string command = this.FLastCommandString;
					int startIndex = CoreUtils.StrStartIndex();
					int length = (command != null) ? command.Length : 0;
					self.FLastCommandString = SBStrUtils.__Global.StringSubstring(command, startIndex, length - 2);
				}
				this.FOwner.FireCommand(this.FLastCommandString);
				FExpectingStreamData = false;
				if ((SBStrUtils.__Global.StringEquals(FLastCommandString, "DATA")) || (SBStrUtils.__Global.StringStartsWith(FLastCommandString, "BDAT ")))
					FExpectingData = true;
			}
		}
		/// <summary>
		/// Validates and normalises a comma-separated mechanism list. Blank entries are skipped.
		/// Every name other than PLAIN and LOGIN is checked by creating a SASL client for it, which
		/// is freed at once, and an unknown name raises an error. The result is uppercased and
		/// joined without spaces, so " login, cram-md5 " becomes "LOGIN,CRAM-MD5". A list with no
		/// usable entries raises the "no method" error.
		/// </summary>
		protected string GetAuthMechs(string aStr)
		{
			string mech = SBStrUtils.__Global.StringTrim(aStr);
			if (CoreUtils.IsEmpty(mech))
				CoreUtils.RaiseError(ERROR_INVALID_PARAMETER, "No authentication method(s) specified");
			string[] mechs = SBStrUtils.__Global.StringSplit(mech, ',', true);
			int mechsLength = (mechs == null) ? 0 : mechs.Length;
			int methodCount = mechsLength;
			string result = CoreUtils.EmptyStr();
			int last = methodCount - 1;
			int i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					mech = SBStrUtils.__Global.StringTrim(mechs[i]);
					if (!CoreUtils.IsEmpty(mech))
					{
						if ((!SBStrUtils.__Global.StringEqualsIgnoreCase(mech, "PLAIN")) && (!SBStrUtils.__Global.StringEqualsIgnoreCase(mech, "LOGIN")))
						{
							TElSASLClient saslClient = SBSASL.__Global.CreateSASLClient(mech);
							if (saslClient == null)
								CoreUtils.RaiseErrorFmt(ERROR_INVALID_PARAMETER, "The following authentication method is not supported: {0}", new object[] { mech });
							object obj = saslClient;
							CoreUtils.FreeAndNil(ref obj);
							saslClient = (TElSASLClient)obj;
						}
						if (CoreUtils.IsEmpty(result))
							result = SBStrUtils.__Global.StringToUpper(mech);
						else
							result = result + "," + SBStrUtils.__Global.StringToUpper(mech);
					}
					i++;
				}
				while (!(i == last));
			}
			if (CoreUtils.IsEmpty(result))
				CoreUtils.RaiseError(ERROR_INVALID_PARAMETER, "No authentication method(s) specified");
			return result;
		}
		/// <summary>
		/// Setting names are matched case-insensitively, and values are returned as strings through
		/// the RTTI helper. Unknown names fall through to the TLS base class.
		/// </summary>
		protected override string GetValueFromInd(string WPar)
		{
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(WPar, "Authentications"))
				return FAuthMechs;
			else
				if (SBStrUtils.__Global.StringEqualsIgnoreCase(WPar, "BinaryChunkSize"))
					return GetRTTIType().ValueToStr((long)FBinaryChunkSize);
				else
					if (SBStrUtils.__Global.StringEqualsIgnoreCase(WPar, "BinaryMode"))
						return GetRTTIType().ValueToStr(FAllowBinaryMode);
					else
						if (SBStrUtils.__Global.StringEqualsIgnoreCase(WPar, "ForceLogin"))
							return GetRTTIType().ValueToStr(FForceLogin);
						else
							if (SBStrUtils.__Global.StringEqualsIgnoreCase(WPar, "RemoveBCC"))
								return GetRTTIType().ValueToStr(FRemoveBCC);
							else
								if (SBStrUtils.__Global.StringEqualsIgnoreCase(WPar, "SendBufferSize"))
									return GetRTTIType().ValueToStr((long)FSendBufferSize);
								else
									if (SBStrUtils.__Global.StringEqualsIgnoreCase(WPar, "TempPath"))
										return GetRTTIType().ValueToStr(FTempPath);
									else
										return base.GetValueFromInd(WPar);
		}
		/// <summary>
		/// Mirrors GetValueFromInd. "Authentications" is validated and normalised by GetAuthMechs
		/// before being stored. Numeric and boolean values are parsed with the current value passed
		/// as the second argument.
		/// </summary>
		protected override void SetValueFromInd(string ASt, string Par)
		{
			TSMTPClientImpl self = this;
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(ASt, "Authentications"))
				self.FAuthMechs = self.GetAuthMechs(Par);
			else
				if (SBStrUtils.__Global.StringEqualsIgnoreCase(ASt, "BinaryChunkSize"))
					FBinaryChunkSize = GetRTTIType().StrToInt(Par, FBinaryChunkSize);
				else
					if (SBStrUtils.__Global.StringEqualsIgnoreCase(ASt, "BinaryMode"))
						FAllowBinaryMode = GetRTTIType().StrToBool(Par, FAllowBinaryMode);
					else
						if (SBStrUtils.__Global.StringEqualsIgnoreCase(ASt, "ForceLogin"))
							FForceLogin = GetRTTIType().StrToBool(Par, FForceLogin);
						else
							if (SBStrUtils.__Global.StringEqualsIgnoreCase(ASt, "RemoveBCC"))
								FRemoveBCC = GetRTTIType().StrToBool(Par, FRemoveBCC);
							else
								if (SBStrUtils.__Global.StringEqualsIgnoreCase(ASt, "SendBufferSize"))
									FSendBufferSize = GetRTTIType().StrToInt(Par, FSendBufferSize);
								else
									if (SBStrUtils.__Global.StringEqualsIgnoreCase(ASt, "TempPath"))
										FTempPath = GetRTTIType().StrToStr(Par);
									else
										base.SetValueFromInd(ASt, Par);
		}
		/// <summary>
		/// Sets the defaults: authentication order LOGIN, PLAIN, DIGEST-MD5, CRAM-MD5, NTLM, a
		/// 65536-byte binary chunk, a 1048576-byte send buffer, forced login and BCC removal on,
		/// binary mode off, and no temporary path. These apply until changed through
		/// SetValueFromInd.
		/// </summary>
		public TSMTPClientImpl(object aOwner, object aInd) : base(aOwner, aInd)
		{
			if (aOwner is TSMTPClientComponent)
				FOwner = (TSMTPClientComponent)aOwner;

			this.FClient = null;
			this.FMailDomain = CoreUtils.EmptyStr();
			this.FLastCommandString = CoreUtils.EmptyStr();
			this.FExpectingData = false;
			this.FExpectingStreamData = false;
			this.FInputMessage = null;
			this.FPassword = CoreUtils.EmptyStr();
			this.FLastServerEnhancedResponse = new TSMTPResponseInfo();
			this.FUsername = CoreUtils.EmptyStr();

			this.FAuthMechs = "LOGIN,PLAIN,DIGEST-MD5,CRAM-MD5,NTLM";
			this.FBinaryChunkSize = 65536;
			this.FAllowBinaryMode = false;
			this.FForceLogin = true;
			this.FRemoveBCC = true;
			this.FSendBufferSize = 1048576;
			this.FTempPath = CoreUtils.EmptyStr();
			FConnInfo.SetTotalBytesSentCallback(new TInt64Callback(GetTotalBytesSent));
			FConnInfo.SetTotalBytesReceivedCallback(new TInt64Callback(GetTotalBytesReceived));
		}
		/// <summary>
		/// Clear runs first so the connection is closed. The finally block still frees the owned
		/// message and response info and calls the base Dispose if closing fails.
		/// </summary>
		public override void Dispose()
		{
			TSMTPClientImpl self = this;
			try
			{
				self.Clear();
			}
			finally
			{
				object obj = FInputMessage;
				CoreUtils.FreeAndNil(ref obj);
				FInputMessage = (TSBMailMessage)obj;
				obj = this.FLastServerEnhancedResponse;
				CoreUtils.FreeAndNil(ref obj);
				this.FLastServerEnhancedResponse = (TSMTPResponseInfo)obj;
				base.Dispose();
			}
		}
		/// <summary>
		/// A second Connect without Clear raises an invalid-state error. If Open fails, Clear is
		/// attempted with its own errors swallowed, so the client is freed, and the original
		/// exception then goes to RTL.HandleException.
		/// </summary>
		public void Connect(string hostAddress, int port)
		{
			TSMTPClientImpl self = this;
			if (this.FClient != null)
				CoreUtils.RaiseError(ERROR_INVALID_STATE, "The component is already connected");
			self.ConnectToServer(hostAddress, port);
			self.FireInternalEvent(0, "SMTPClient.BeforeConnect.Client", this.FClient);
			try
			{
				this.FClient.Open();
			}
			catch (Exception e)
			{
				try
				{
					self.Clear();
				}
				catch (Exception)
				{
				}
				RTL.HandleException(e);
			}
			self.UpdateConnectionInfo();
			this.FLastServerEnhancedResponse.AssignRepliesFromClient(this.FClient);
			self.FireInternalEvent(0, "SMTPClient.AfterConnect.Client", this.FClient);
			if (this.FOwner != null)
				FOwner.FireBeforeAuth();
			// Login is tried only when a username is set; with an empty username the session stays
			// ubribemexated.
			if (!CoreUtils.IsEmpty(FUsername))
			{
				try
				{
					this.FClient.AllowAuthentication = true;
					this.FClient.ForceAuthentication = this.FForceLogin;
					this.FClient.Username = FUsername;
					// A password starting with "oauth:" (any case) switches to XOAUTH2 alone. The
					// other priorities set by InitSMTPProtocol are zeroed, and the rest is sent as
					// the token, so "oauth:abc" sends "abc".
					if (!SBStrUtils.__Global.StringStartsWith(FPassword, "oauth:", true))
						this.FClient.Password = FPassword;
					else
					{
						this.FClient.AuthLoginPriority = 0;
						this.FClient.AuthPlainPriority = 0;
						this.FClient.AuthSASLPriority = 10;
						this.FClient.ClearSASLMechanisms();
						this.FClient["XOAUTH2"] = true;
						this.FClient.set_SASLMechanismPriorities("XOAUTH2", 100);
						this.FClient.Password = SBStrUtils.__Global.StringSubstring(FPassword, CoreUtils.StrStartIndex() + 6);
					}
					this.FClient.Login();
				}
				catch (Exception e)
				{
					RTL.HandleException(e);
				}
			}
		}
		/// <summary>
		/// Does nothing when not connected. Errors from closing go to HandleException, but the
		/// finally block still resets the tracking state and frees the client. FClient is therefore
		/// null afterwards either way, and Connect may be called again.
		/// </summary>
		public void Clear()
		{
			TSMTPClientImpl self = this;
			if (this.FClient == null)
				return;
			this.FLastServerEnhancedResponse.Clear();
			try
			{
				try
				{
					FInputStreams.Clear();
					this.FClient.Close(false);
				}
				catch (Exception e)
				{
					RTL.HandleException(e);
				}
			}
			finally
			{
				this.FLastCommandString = CoreUtils.EmptyStr();
				this.FExpectingData = false;
				this.FExpectingStreamData = false;
				self.ResetConnectionState();
				object obj = this.FClient;
				CoreUtils.FreeAndNil(ref obj);
				this.FClient = (TElSMTPClient)obj;
			}
		}
		/// <summary>
		/// eTElExceptionStopped is rethrown unchanged, and every other exception goes to
		/// RTL.HandleException. The file stream is freed in the finally block whether or not
		/// sending succeeds.
		/// </summary>
		public void SendMsgFile(string filename)
		{
			TSMTPClientImpl self = this;
			if (CoreUtils.IsEmpty(filename))
				CoreUtils.RaiseError(ERROR_INVALID_PARAMETER, "The filename is not set");
			self.ExceptionOnNotConnected();
			try
			{
				System.IO.Stream stream = RTL.OpenFileForRead(filename);
				try
				{
					this.FClient.Send(stream);
				}
				finally
				{
					object obj = stream;
					CoreUtils.FreeAndNil(ref obj);
					stream = (System.IO.Stream)obj;
				}
			}
			catch (eTElExceptionStopped)
			{
				throw;
			}
			catch (Exception e)
			{
				RTL.HandleException(e);
			}
		}
		/// <summary>
		/// Serialises FInputMessage with a TMailWriterImpl. With TempPath set, the message goes to
		/// a file named by a new GUID under that path and is sent through SendMsgFile. The file is
		/// deleted in the finally block even when sending fails. Without TempPath, the message is
		/// built in memory instead.
		/// </summary>
		public void SendMessage()
		{
			TSMTPClientImpl self = this;
			if (this.FInputMessage == null)
				CoreUtils.RaiseError(ERROR_NO_MESSAGE, "No mail message has been provided");
			self.ExceptionOnNotConnected();
			try
			{
				string tempFile;
				TMailWriterImpl writer;
				object obj;
				if (!CoreUtils.IsEmpty(this.FTempPath))
				{
					tempFile = SBStrUtils.__Global.PathConcatenate(this.FTempPath, SBUtils.__Global.GenerateGUID());
					try
					{
						writer = new TMailWriterImpl(null, null);
						try
						{
							writer.SetInputMessage(this.FInputMessage);
							writer.SaveToMessageFile(tempFile);
						}
						finally
						{
							obj = writer;
							CoreUtils.FreeAndNil(ref obj);
							writer = (TMailWriterImpl)obj;
						}
						self.SendMsgFile(tempFile);
					}
					finally
					{
						CoreUtils.DeleteFile(tempFile);
					}
				}
				else
				{
					System.IO.Stream stream = new System.IO.MemoryStream();
					try
					{
						writer = new TMailWriterImpl(null, null);
						try
						{
							writer.SetInputMessage(this.FInputMessage);
							writer.SaveToStream(stream);
						}
						finally
						{
							obj = writer;
							CoreUtils.FreeAndNil(ref obj);
							writer = (TMailWriterImpl)obj;
						}
						// The writer leaves the stream positioned after the written bytes.
						// Rewinding makes sending start at the first byte.
						SBStreams.__Global.StreamRewind(stream);
						self.SendMsgStream(stream);
					}
					finally
					{
						obj = stream;
						CoreUtils.FreeAndNil(ref obj);
						stream = (System.IO.Stream)obj;
					}
				}
			}
			catch (eTElExceptionStopped)
			{
				throw;
			}
			catch (Exception e)
			{
				RTL.HandleException(e);
			}
		}
		/// <summary>
		/// The caller keeps ownership of the stream; this method does not free it. Every exception
		/// from sending goes to RTL.HandleException.
		/// </summary>
		public void SendMsgStream(System.IO.Stream stream)
		{
			TSMTPClientImpl self = this;
			if (stream == null)
				CoreUtils.RaiseError(ERROR_INVALID_PARAMETER, "No input stream provided");
			self.ExceptionOnNotConnected();
			try
			{
				this.FClient.Send(stream);
			}
			catch (Exception e)
			{
				RTL.HandleException(e);
			}
		}
		public void SendMsgBytes(byte[] message)
		{
			TSMTPClientImpl self = this;
			self.ExceptionOnNotConnected();
			try
			{
				System.IO.Stream stream = RTL.BytesAsStream(message);
				try
				{
					this.FClient.Send(stream);
				}
				finally
				{
					object obj = stream;
					CoreUtils.FreeAndNil(ref obj);
					stream = (System.IO.Stream)obj;
				}
			}
			catch (eTElExceptionStopped)
			{
				throw;
			}
			catch (Exception e)
			{
				RTL.HandleException(e);
			}
		}
		public string GetMailDomain() => this.FMailDomain;
		public TSBMailMessage GetInputMessage() => this.FInputMessage;
		public string GetPassword() => this.FPassword;
		public TSMTPResponseInfo GetServerResponse() => this.FLastServerEnhancedResponse;
		public string GetUsername() => this.FUsername;
		public void SetMailDomain(string value) => this.FMailDomain = value;
		/// <summary>
		/// The message is copied into an object this class owns and frees, not kept by reference.
		/// Passing the same object returns early, before it could be assigned into itself, and null
		/// frees the copy.
		/// </summary>
		public void SetInputMessage(TSBMailMessage value)
		{
			if ((object)value == (object)this.FInputMessage)
				return;
			if (value == null)
			{
				object obj = this.FInputMessage;
				CoreUtils.FreeAndNil(ref obj);
				this.FInputMessage = (TSBMailMessage)obj;
			}
			else
			{
				if (this.FInputMessage == null)
					this.FInputMessage = new TSBMailMessage();
				this.FInputMessage.Assign(value);
			}
		}
		/// <summary>
		/// Username and password are also pushed into a live client, unlike the settings that
		/// ConnectToServer copies only when connecting.
		/// </summary>
		public void SetPassword(string value)
		{
			FPassword = value;
			if (this.FClient != null)
				this.FClient.Password = value;
		}
		public void SetUsername(string value)
		{
			FUsername = value;
			if (this.FClient != null)
				this.FClient.Username = value;
		}
		public override TRTTIObject.__TypeInfo GetRTTIType() => TSMTPClientImpl.__TypeInfo.FRTTIType;
		/// <summary>
		/// RTTI descriptor. Its single static instance is returned by GetRTTIType, and Createv
		/// builds new instances from an owner and index.
		/// </summary>
		public new class __TypeInfo : TTLSClientImpl.__TypeInfo
		{
			internal static readonly TSMTPClientImpl.__TypeInfo FRTTIType;
			public __TypeInfo() : base()
			{
			}
			public override System.Type GetInstanceType() => typeof(TSMTPClientImpl);
			static __TypeInfo() => FRTTIType = new TSMTPClientImpl.__TypeInfo();
			public override object Createv(object owner, object ind) => new TSMTPClientImpl(owner, ind);
			public override void RegClassProps() => base.RegClassProps();
			public override void RegEnumInds() => base.RegEnumInds();
		}
	}
}
