// Written from its callers (the first-commit TElSimpleSSHClient derives from it): TElSSHBaseClient, absent from
// the first commit. It owns the SSH client TElSSHClient (FClient) and its tunnel list, and carries its traffic over a TCP
// socket (SBSocket.TElSocket) to Address:Port: FClient's OnSend writes to the socket, OnReceive reads from it (at most SocketTimeout ms), and
// DoMessageLoop lets FClient analyse what arrives. Errors of FClient end the message loop (FErrorCode). The server's host
// key goes to OnKeyValidate; with no handler it is refused (error 503, SOnKeyValidateNotAssigned). Channel data of the
// tunnel is collected by the derived class (FDataBuf/FDataLen).
using System;
using SBSSHCommon;

namespace SBSSHBaseClient
{
	public partial class TElSSHBaseClient : SBBaseClasses.TSBControlBase
	{
		protected internal SBSSHClient.TElSSHClient FClient;
		protected internal TElCustomSSHTunnel FTunnel;
		protected internal TElSSHTunnelList FTunnelList;
		protected internal SBSocket.TElSocket FSocket;
		protected internal byte[] FDataBuf;
		protected internal int FDataLen;
		protected internal int FErrorCode;
		protected internal uint FLastOpTick;
		protected internal bool FSocketSilentClose;
		protected internal bool FDoUseInternalSocket = true;
		protected internal string FAddress = "";
		protected internal int FPort = 22;
		protected internal int FSocketTimeout = 60000;
		protected internal int FCommandTimeout;
		protected internal string FKbdIntName = "", FKbdIntInstruction = "";
		protected internal TSSHKeyValidateEvent FOnKeyValidate;
		protected internal TSSHErrorEvent FOnError;

		public TElSSHBaseClient()
		{
			FClient = new SBSSHClient.TElSSHClient();
			FTunnelList = new SBSSHClient.TElSSHClientTunnelList();
			FClient.TunnelList = FTunnelList;
			FClient.OnSend = (Sender, Buffer) =>
			{
				int Written = 0;
				if (FSocket == null || FSocket.Send(Buffer, 0, Buffer.Length, FSocketTimeout, ref Written) != 0)
					DoError(this, SBSSHConstants.__Global.ERROR_SSH_CONNECTION_LOST);
			};
			FClient.OnReceive = (object Sender, ref byte[] Buffer, int MaxSize, out int Written) =>
			{
				Written = 0;
				if (FSocket == null || FSocket.Receive(ref Buffer, MaxSize, FSocketTimeout, ref Written) != 0 || Written == 0)
					DoError(this, SBSSHConstants.__Global.ERROR_SSH_CONNECTION_LOST);
			};
			FClient.OnError = (Sender, ErrorCode) => DoError(this, ErrorCode);
			// The session ended (closed by either side): the socket is closed too, at once when asked to close silently.
			FClient.OnCloseConnection = Sender =>
			{
				if (FSocket != null)
					FSocket.Close(FSocketSilentClose);
				FSocket = null;
				DoCloseConnection();
			};
			FClient.OnKeyValidate += (object Sender, SBSSHKeyStorage.TElSSHKey Key, ref bool Validate) =>
			{
				if (FOnKeyValidate == null)
				{
					Validate = false;
					DoError(this, SBSSHConstants.__Global.ERROR_SSH_ONKEYVALIDATE_NOT_ASSIGNED);
				}
				else
					FOnKeyValidate(this, Key, ref Validate);
			};
		}

		public virtual string Address { get { return FAddress; } set { SetAddress(value); } }
		public virtual int Port { get { return FPort; } set { SetPortValue(value); } }
		public int SocketTimeout { get { return FSocketTimeout; } set { FSocketTimeout = value; } }
		public int CommandTimeout { get { return FCommandTimeout; } set { FCommandTimeout = value; } }
		public System.Text.Encoding CustomEncoding { get; set; }
		public string Username { get { return FClient.UserName; } set { FClient.UserName = value; } }
		public string Password { get { return FClient.Password; } set { FClient.Password = value; } }
		public SBSSHKeyStorage.TElSSHCustomKeyStorage KeyStorage { get { return FClient.KeyStorage; } set { FClient.KeyStorage = value; } }
		public TSSHKeyValidateEvent OnKeyValidate { get { return FOnKeyValidate; } set { FOnKeyValidate = value; } }
		public TSSHErrorEvent OnError { get { return FOnError; } set { FOnError = value; } }
		public bool Active { get { return GetActive(); } }
		public SBSocket.TElSocket InternalSocket { get { return FSocket; } }

		protected internal void SetAddress(string Value) { FAddress = Value; }
		protected internal void SetPortValue(int Value) { FPort = Value; }
		protected internal virtual bool GetActive() { return FClient.Active; }
		protected internal virtual bool DataAreInBuffers() { return FDataLen > 0; }
		protected internal virtual int GetCheckWaitTimeForReceive() { return FSocketTimeout; }
		protected internal virtual int GetCheckWaitTimeForSend() { return FSocketTimeout; }

		/// <summary>Connects the socket to Address:Port (the SSH session itself is started by the derived class).</summary>
		public virtual void Open()
		{
			FErrorCode = 0;
			FDataLen = 0;
			FSocket = new SBSocket.TElSocket();
			FSocket.Address = FAddress;
			FSocket.Port = FPort;
			ApplySocketSettings();
			int Res = FSocket.Connect(FSocketTimeout);
			if (Res != 0)
			{
				FSocket = null;
				throw new SBBaseClasses.ESecureBlackboxError(Res, __Global.SConnFailed + " " + Res);
			}
			FLastOpTick = SBDateUtils.__Global.GetTickCount();
		}

		/// <summary>
		/// One turn of the message loop; false once the connection failed. WaitOnly (the callers that read from FClient
		/// themselves next): waits until data arrives (at most SocketTimeout); otherwise FClient reads and analyses it.
		/// </summary>
		protected internal bool DoMessageLoop(bool WaitOnly)
		{
			if (FSocket == null || FErrorCode != 0)
				return false;
			if (WaitOnly)
				return FSocket.CanReceive(FSocketTimeout);
			FClient.DataAvailable();
			return FErrorCode == 0;
		}

		/// <summary>Whether data arrives within Timeout ms (or is buffered already).</summary>
		public virtual bool CanReceive(int Timeout)
		{
			return DataAreInBuffers() || (FSocket != null && FSocket.CanReceive(Timeout));
		}

		/// <summary>An error of the session: it is kept (the message loop ends) and offered to OnError.</summary>
		protected internal void DoError(object Sender, int ErrorCode)
		{
			if (FErrorCode == 0)
				FErrorCode = ErrorCode;
			if (FOnError != null)
				FOnError(this, ErrorCode);
		}
	}
}
