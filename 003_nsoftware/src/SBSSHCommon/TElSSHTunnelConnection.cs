// Written from its callers: TElSSHTunnelConnection, the channel of an SSH connection, is absent from the first
// commit. Only the members TElSSHServer and the client's TElSSHClientTunnelConnection (which overrides its virtual
// accessors and calls them through base) name: the owning transport, channel numbers and states, window and packet sizes,
// exit status/signal/message, the close type, the data/extended-data/close/window events, and its class reference.
namespace SBSSHCommon
{
	public partial class TElSSHTunnelConnection : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElSSHClass FParent;
		protected internal int FLocalChannel, FRemoteChannel, FLocalWindowSize, FMaxPacketSize, FInternalType, FInternalState;
		protected internal uint FWindowSize;
		protected internal bool FLocalChannelClosed, FRemoteChannelClosed, FCloseWhenDataIsSent, FSendEOFWhenDataIsSent;
		protected internal bool EOFSent, EOFReceived, FDirtyFlag, FLockFlag;
		protected internal TSSHCloseType FCloseType;
		protected internal int FExitStatus;
		protected internal string FExitSignal, FExitMessage;
		protected internal byte[] FWindowBuffer;
		protected internal int FWindowBufferLength;
		protected internal object FData;
		protected internal TSSHDataEvent FOnData, FOnExtendedData;
		protected internal TSSHChannelCloseEvent FOnClose;
		protected internal TSSHWindowChangedEvent FOnWindowChanged;

		public int ExitStatus { get { return FExitStatus; } set { SetExitStatus(value); } }
		public string ExitSignal { get { return FExitSignal; } set { SetExitSignal(value); } }
		public string ExitMessage { get { return FExitMessage; } set { SetExitMessage(value); } }
		public TElSSHClass Parent { get { return GetParent(); } }
		public int LocalChannel { get { return GetLocalChannel(); } }
		public int RemoteChannel { get { return GetRemoteChannel(); } }
		public bool LocalChannelClosed { get { return GetLocalChannelClosed(); } set { SetLocalChannelClosed(value); } }
		public bool RemoteChannelClosed { get { return GetRemoteChannelClosed(); } }
		public object Data { get { return FData; } set { FData = value; } }
		public TSSHDataEvent OnData { get { return FOnData; } set { FOnData = value; } }
		public TSSHDataEvent OnExtendedData { get { return FOnExtendedData; } set { FOnExtendedData = value; } }
		public TSSHChannelCloseEvent OnClose { get { return FOnClose; } set { FOnClose = value; } }

		protected internal virtual TElSSHClass GetParent() { return FParent; }
		protected internal virtual void SetParent(TElSSHClass Value) { FParent = Value; }
		protected internal virtual int GetLocalChannel() { return FLocalChannel; }
		protected internal virtual void SetLocalChannel(int Value) { FLocalChannel = Value; }
		protected internal virtual int GetRemoteChannel() { return FRemoteChannel; }
		protected internal virtual void SetRemoteChannel(int Value) { FRemoteChannel = Value; }
		protected internal virtual bool GetLocalChannelClosed() { return FLocalChannelClosed; }
		protected internal virtual void SetLocalChannelClosed(bool Value) { FLocalChannelClosed = Value; }
		protected internal virtual bool GetRemoteChannelClosed() { return FRemoteChannelClosed; }
		protected internal virtual void SetRemoteChannelClosed(bool Value) { FRemoteChannelClosed = Value; }
		protected internal virtual int GetInternalType() { return FInternalType; }
		protected internal virtual void SetInternalType(int Value) { FInternalType = Value; }
		protected internal virtual int GetInternalState() { return FInternalState; }
		protected internal virtual void SetInternalState(int Value) { FInternalState = Value; }
		protected internal virtual uint GetWindowSize() { return FWindowSize; }
		protected internal virtual void SetWindowSize(uint Value) { FWindowSize = Value; }
		protected internal virtual int GetLocalWindowSize() { return FLocalWindowSize; }
		protected internal virtual void SetLocalWindowSize(int Value) { FLocalWindowSize = Value; }
		protected internal virtual int GetMaxPacketSize() { return FMaxPacketSize; }
		protected internal virtual void SetMaxPacketSize(int Value) { FMaxPacketSize = Value; }
		protected internal virtual TSSHCloseType GetCloseType() { return FCloseType; }
		protected internal virtual void SetCloseType(TSSHCloseType Value) { FCloseType = Value; }
		protected internal virtual bool GetCloseWhenDataIsSent() { return FCloseWhenDataIsSent; }
		protected internal virtual void SetCloseWhenDataIsSent(bool Value) { FCloseWhenDataIsSent = Value; }
		protected internal virtual bool GetSendEOFWhenDataIsSent() { return FSendEOFWhenDataIsSent; }
		protected internal virtual void SetSendEOFWhenDataIsSent(bool Value) { FSendEOFWhenDataIsSent = Value; }
		protected internal virtual void SetExitStatus(int Value) { FExitStatus = Value; }
		protected internal virtual void SetExitSignal(string Value) { FExitSignal = Value; }
		protected internal virtual void SetExitMessage(string Value) { FExitMessage = Value; }
		protected internal virtual bool GetHasUnsentData() { return GetWindowBufferLength() > 0; }

		/// <summary>Bytes held back until the peer's window has room.</summary>
		public virtual int GetWindowBufferLength() { return FWindowBufferLength; }

		protected internal virtual void SetWindowBufferLength(int NewLength)
		{
			if (FWindowBuffer == null || FWindowBuffer.Length < NewLength)
				System.Array.Resize(ref FWindowBuffer, NewLength);
			FWindowBufferLength = NewLength;
		}

		public virtual void SendData(byte[] Buffer) { }
		public virtual void SendData(byte[] Buffer, int Offset, int Size) { }
		public virtual void SendData(byte[] Buffer1, int Offset1, int Size1, byte[] Buffer2, int Offset2, int Size2) { }
		public virtual void SendExtendedData(byte[] Buffer) { }
		public virtual void SendExtendedData(byte[] Buffer, int Offset, int Size) { }
		public virtual bool CanSend() { return !FLocalChannelClosed && !FRemoteChannelClosed && !EOFSent; }

		public void Close(bool FlushCachedData = false)
		{
			FParent.CloseTunnel(this, FlushCachedData);
		}

		protected internal virtual void DoData(byte[] Buffer)
		{
			if (FOnData != null)
				FOnData(this, Buffer);
		}

		protected internal virtual void DoExtendedData(byte[] Buffer)
		{
			if (FOnExtendedData != null)
				FOnExtendedData(this, Buffer);
		}

		protected internal virtual void DoClose(TSSHCloseType CloseType)
		{
			if (FOnClose != null)
				FOnClose(this, CloseType);
		}

		protected internal virtual void DoWindowChanged(int Cols, int Rows, int Width, int Height)
		{
			if (FOnWindowChanged != null)
				FOnWindowChanged(this, Cols, Rows, Width, Height);
		}

		public virtual MetaClass GetMetaClass() { return MetaClass.Instance; }

		/// <summary>Class reference: creates instances of the connection class it stands for.</summary>
		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass() { }

			public virtual System.Type ActualType() { return typeof(TElSSHTunnelConnection); }

			public virtual object @new() { return new TElSSHTunnelConnection(); }
		}
	}
}
